using System;
using System.Globalization;

// Uses the module the way its in-assembly callers do: a key object for one feature, a login, an
// encryption, and the info and version queries.
internal static class Program
{
    private static unsafe int Main(string[] args)
    {
        uint value = 0u;
        // Only one argument is accepted. With a 0x prefix the rest is read as hex; otherwise
        // NumberStyles.None allows plain decimal digits only, with no sign or spaces.
        bool parsed = args.Length == 1 && (args[0].StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? uint.TryParse(args[0].Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
            : uint.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out value));
        // Bad or missing input returns exit code 2 before any module call is made.
        if (!parsed)
        {
            Console.Error.WriteLine("usage: Example.exe FEATURE   (a feature number, decimal or 0x hex)");
            return 2;
        }

        ChaspFeature feature;
        Module1.FeatureConstruct(&feature, value);
        Console.WriteLine($"feature 0x{Module1.FeatureToUInt(&feature):X8}: id 0x{Module1.FeatureGetId(&feature):X8}, options 0x{Module1.FeatureGetOptions(&feature):X4}");

        Chasp hasp;
        Module1.HaspConstruct(&hasp, &feature);
        std.v scope, format, text;
        // The native strings are built from NUL-terminated ASCII bytes, and the bytes are pinned
        // only for these two calls.
        fixed (byte* scopeText = Text("<scope />"), formatText = Text("<format />"))
        {
            Module1.StringConstruct(&scope, (sbyte*)scopeText);
            Module1.StringConstruct(&format, (sbyte*)formatText);
        }
        Module1.StringConstruct(&text);

        Report("login", Module1.LoginScope(&hasp, null, &scope));

        std.co data = default;
        Module1.VectorResize(&data, 16ul);
        Report("encrypt 16 bytes", Module1.EncryptVector(&hasp, &data));
        Module1.VectorDestroy(&data);

        Report("info", Module1.GetInfo(&scope, &format, null, &text));
        Console.WriteLine($"info text: \"{new string(Module1.StringCStr(&text))}\"");

        ChaspVersion version;
        Report("version", Module1.GetVersion(null, &version));
        Console.WriteLine($"version {Module1.VersionMajor(&version)}.{Module1.VersionMinor(&version)}, server {Module1.VersionServer(&version)}, build {Module1.VersionBuild(&version)}");

        // Objects are torn down in the reverse order of construction, with the key object last.
        Module1.StringDestruct(&text);
        Module1.StringDestruct(&format);
        Module1.StringDestruct(&scope);
        Module1.HaspDestruct(&hasp);
        return 0;
    }

    private static byte[] Text(string value)
    {
        return System.Text.Encoding.ASCII.GetBytes(value + "\0");
    }

    private static void Report(string call, int status)
    {
        Console.WriteLine($"{call}: status {status} ({Module1.ToHaspStatus(status)})");
    }
}
