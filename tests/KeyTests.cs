using System.Text;
using Aladdin.HASP;
using Xunit;

public unsafe class KeyTests
{
    private static ChaspHandle* Handle(void* hasp) => (ChaspHandle*)((byte*)hasp + 8);

    private static int References(void* hasp) => *(int*)((byte*)Module1.MapGetKey(Handle(hasp)) + 12);

    private static void Construct(Chasp* hasp, uint value)
    {
        ChaspFeature feature;
        Module1.FeatureConstruct(&feature, value);
        Module1.HaspConstruct(hasp, &feature);
    }

    private static void Text(std.v* text, string value)
    {
        fixed (byte* bytes = Encoding.ASCII.GetBytes(value + "\0"))
        {
            Module1.StringConstruct(text, (sbyte*)bytes);
        }
    }

    [Fact]
    public void FeatureIdsAndOptionsFollowTheProgrammaticForm()
    {
        ChaspFeature feature;
        Module1.FeatureConstruct(&feature, 0xFFFF4005u);
        Assert.True(Module1.FeatureIsProgNum(&feature));
        Assert.Equal(0xFFFF0005u, Module1.FeatureGetId(&feature));
        Assert.Equal(0x4000u, Module1.FeatureGetOptions(&feature));
        Assert.True(Module1.FeatureHasOption(&feature, 0x4000u));
        Assert.False(Module1.FeatureHasOption(&feature, 0x4100u));
        Assert.False(Module1.FeatureHasOption(&feature, 0u));
        // 0x4000 and 0x8000 exclude each other: adding 0x4000 drops 0x8000 from the add mask first.
        Assert.True(Module1.FeatureSetOptions(&feature, 0xC100u, 0u));
        Assert.Equal(0xFFFF4105u, Module1.FeatureToUInt(&feature));
        Assert.True(Module1.FeatureSetOptions(&feature, 0x8000u, 0u));
        Assert.Equal(0xFFFF8105u, Module1.FeatureToUInt(&feature));
        Assert.True(Module1.FeatureSetOptions(&feature, 0u, 0xFF00u));
        Assert.False(Module1.FeatureIsDefault(&feature));

        Module1.FeatureConstruct(&feature, 0xFFFF0000u);
        Assert.True(Module1.FeatureIsDefault(&feature));
        Module1.FeatureConstruct(&feature, 0x00014005u);
        Assert.False(Module1.FeatureIsProgNum(&feature));
        Assert.Equal(0x00014005u, Module1.FeatureGetId(&feature));
        Assert.Equal(0u, Module1.FeatureGetOptions(&feature));
        Assert.True(Module1.FeatureHasOption(&feature, 0u));
        Assert.False(Module1.FeatureSetOptions(&feature, 0x4000u, 0u));
        Assert.Equal(0x00014005u, Module1.FeatureGetFeature(&feature));
    }

    [Fact]
    public void HandlesCompareAllBytesAndAreNullByIndex()
    {
        int* first = stackalloc int[3];
        int* second = stackalloc int[3];
        Module1.HandleConstruct((ChaspHandle*)first);
        Module1.HandleConstruct((ChaspHandle*)second);
        Assert.True(Module1.HandleEquals((ChaspHandle*)first, (ChaspHandle*)second));
        second[2] = 1;
        Assert.True(Module1.HandleNotEquals((ChaspHandle*)first, (ChaspHandle*)second));
        Assert.True(Module1.HandleIsNull((ChaspHandle*)second));
        second[0] = 4;
        Assert.False(Module1.HandleIsNull((ChaspHandle*)second));
        Module1.HandleDestruct((ChaspHandle*)second);
        Assert.True(Module1.HandleEquals((ChaspHandle*)first, (ChaspHandle*)second));
    }

    [Fact]
    public void KeyMapSharesOneKeyPerFeatureAndFreesItWithTheLastHolder()
    {
        Chasp first, second;
        Construct(&first, 0x11u);
        Construct(&second, 0x11u);
        Assert.True(Module1.HandleEquals(Handle(&first), Handle(&second)));
        Assert.True(Module1.MapContainsHandle(Handle(&first)));
        Assert.Equal(*(uint*)Handle(&first), Module1.MapGetIndex(Module1.MapGetKey(Handle(&first))));
        Assert.Equal(2, References(&first));

        ChaspHandle stale = *Handle(&first);
        Module1.HaspDestruct(&first);
        Assert.True(Module1.HandleIsNull(Handle(&first)));
        Assert.Equal(1, References(&second));
        Module1.HaspDestruct(&second);
        Assert.False(Module1.MapContainsHandle(&stale));
        Assert.False(Module1.MapRemoveHandle(&stale));

        // A key removed from the map leaves every handle to it stale.
        Chasp third;
        Construct(&third, 0x12u);
        ChaspImpl* key = Module1.MapGetKey(Handle(&third));
        Assert.True(Module1.MapRemoveKey(key));
        Assert.False(Module1.MapContainsHandle(Handle(&third)));
        Assert.Equal(0u, Module1.MapGetIndex(key));
        Assert.False(Module1.MapRemoveKey(key));
        Assert.Equal(0ul, (ulong)Module1.MapGetKey(Handle(&third)));
        Module1.delete(key);
        Module1.HaspDestruct(&third);
    }

    [Fact]
    public void AssignmentsShareKeysAndConstructorsSetTheType()
    {
        Chasp first, second;
        Construct(&first, 0x21u);
        Construct(&second, 0x22u);
        ChaspHandle replaced = *Handle(&second);
        Module1.HaspAssign(&second, &first);
        Assert.True(Module1.HandleEquals(Handle(&first), Handle(&second)));
        Assert.False(Module1.MapContainsHandle(&replaced));
        Module1.HaspAssign(&second, (ChaspBase*)&second);
        Assert.Equal(2, References(&first));

        ChaspFile file, other;
        Module1.FileConstruct(&file, 7u, &first);
        Assert.Equal(3, References(&first));
        Assert.Equal(7u, Module1.FileGetFileId(&file));
        Module1.FileConstruct(&other, 9u, &second);
        *(uint*)((byte*)&other + 28) = 5u;
        Module1.FileAssign(&other, &file);
        Assert.Equal(7u, Module1.FileGetFileId(&other));
        Assert.Equal(0u, *(uint*)((byte*)&other + 28));

        // Legacy objects take a key only in the programmatic-number form.
        Chasp programmatic;
        Construct(&programmatic, 0xFFFF0023u);
        ChaspLegacy legacy, plain;
        Module1.LegacyConstruct(&legacy, &programmatic);
        Assert.True(Module1.HandleEquals(Handle(&legacy), Handle(&programmatic)));
        Module1.LegacyConstruct(&plain, &first);
        Assert.True(Module1.HandleIsNull(Handle(&plain)));
        Module1.LegacyAssign(&plain, &legacy);
        Assert.True(Module1.HandleEquals(Handle(&plain), Handle(&programmatic)));

        Assert.True(Module1.IsOfType((ChaspBase*)&first, Module1.chaspTypeInfo));
        Assert.False(Module1.IsOfType((ChaspBase*)&file, Module1.chaspTypeInfo));
        Assert.True(Module1.IsOfType((ChaspBase*)&file, Module1.chaspFileTypeInfo));
        Assert.True(Module1.IsOfType((ChaspBase*)&legacy, Module1.chaspLegacyTypeInfo));

        Module1.BaseDestruct((ChaspBase*)&file);
        Module1.BaseDestruct((ChaspBase*)&other);
        Module1.LegacyDestruct(&legacy);
        Module1.LegacyDestruct(&plain);
        Module1.HaspDestruct(&programmatic);
        Module1.HaspDestruct(&second);
        Assert.Equal(1, References(&first));
        Module1.HaspDestruct(&first);
    }

    [Fact]
    public void RefusedLoginLeavesTheKeyLoggedOut()
    {
        Chasp hasp;
        Construct(&hasp, 0x31u);
        std.v scope;
        Text(&scope, "<scope />");
        Assert.Equal(HaspStatus.KeyNotFound, Module1.ToHaspStatus(Module1.LoginScope(&hasp, null, &scope)));
        Assert.Equal(7, Module1.Login(&hasp, null, null));
        Assert.Equal(0, *((byte*)Module1.MapGetKey(Handle(&hasp)) + 8));
        Module1.StringDestruct(&scope);
        Module1.HaspDestruct(&hasp);
        Assert.Equal(500, Module1.Login(&hasp, null, null));
    }

    [Fact]
    public void KeyCallsNeedAKeyAndALogin()
    {
        Chasp hasp;
        Construct(&hasp, 0xFFFF0041u);
        ChaspLegacy legacy;
        Module1.LegacyConstruct(&legacy, &hasp);
        ChaspFile file;
        Module1.FileConstruct(&file, 1u, &hasp);
        std.co empty = default, data = default;
        Module1.VectorResize(&data, 8ul);
        byte value = 0;

        Assert.Equal(0, Module1.EncryptVector(&hasp, &empty));
        Assert.Equal(0, Module1.DecryptVector(&hasp, &empty));
        Assert.Equal(0, Module1.LegacyEncryptVector(&legacy, &empty));
        Assert.Equal(0, Module1.LegacyDecryptVector(&legacy, &empty));
        Assert.Equal(503, Module1.EncryptVector(&hasp, &data));
        Assert.Equal(503, Module1.DecryptVector(&hasp, &data));
        Assert.Equal(503, Module1.LegacyEncryptVector(&legacy, &data));
        Assert.Equal(503, Module1.LegacyDecryptVector(&legacy, &data));
        Assert.Equal(503, Module1.FileReadByte(&file, &value));
        Assert.Equal(503, Module1.FileWriteByte(&file, &value));
        Assert.Equal(501, Module1.EncryptString(&hasp, null));
        Assert.Equal(501, Module1.DecryptString(&hasp, null));
        Assert.Equal(501, Module1.LegacyEncryptString(&legacy, null));
        Assert.Equal(501, Module1.LegacyDecryptString(&legacy, null));

        Module1.BaseDestruct((ChaspBase*)&file);
        Module1.LegacyDestruct(&legacy);
        Module1.HaspDestruct(&hasp);
        Assert.Equal(500, Module1.EncryptVector(&hasp, &data));
        Assert.Equal(500, Module1.LegacyDecryptVector(&legacy, &data));
        Assert.Equal(500, Module1.FileWriteByte(&file, &value));
        Module1.VectorDestroy(&data);
    }

    [Fact]
    public void StringsFitAKeyFileUpTo255Characters()
    {
        std.v text;
        Module1.StringConstruct(&text);
        Module1.StringResize(&text, 255ul);
        Assert.True(Module1.CanWriteString(&text));
        Assert.Equal(256u, Module1.GetStringSize(&text));
        Module1.StringResize(&text, 256ul);
        Assert.False(Module1.CanWriteString(&text));
        Assert.Equal(0u, Module1.GetStringSize(&text));
        Module1.StringDestruct(&text);
    }

    [Fact]
    public void QueriesRejectNullArgumentsAndEmptyTheirOutput()
    {
        std.v query, output;
        Text(&query, "<scope />");
        Text(&output, "earlier output");
        Assert.Equal(7, Module1.GetInfo(&query, &query, null, &output));
        Assert.Equal(0ul, Module1.StringLength(&output));
        Assert.Equal(501, Module1.GetInfo((sbyte*)null, &query, null, &output));
        Assert.Equal(501, Module1.GetInfo(&query, (sbyte*)null, null, &output));
        Assert.Equal(7, Module1.Detach(&query, &query, null, &query, &output));
        Assert.Equal(7, Module1.Update(&query, &output));

        ChaspInfo info;
        Module1.InfoConstruct(&info);
        Assert.Equal(501, Module1.GetInfoNative(Module1.StringCStr(&query), null, null, &info));
        Assert.Equal(501, Module1.DetachNative(Module1.StringCStr(&query), Module1.StringCStr(&query), null, null, &info));
        Assert.Equal(501, Module1.Update((sbyte*)null, &info));
        Assert.Equal(7, Module1.Update(Module1.StringCStr(&query), &info));
        Assert.Equal(0ul, (ulong)Module1.InfoGetString(&info));
        Module1.InfoDestruct(&info);
        Module1.StringDestruct(&query);
        Module1.StringDestruct(&output);
    }

    [Fact]
    public void VersionsCompareEveryField()
    {
        ChaspVersion version, other;
        Assert.True(Module1.Succeeded(Module1.GetVersion(null, &version)));
        Assert.Equal(0, Module1.GetVersion(null, &other));
        Assert.True(Module1.VersionEquals(&version, &other));
        *(uint*)((byte*)&other + 12) += 1u;
        Assert.True(Module1.VersionNotEquals(&version, &other));
        Assert.True(Module1.VersionEquals(&other, &other));
    }

    [Fact]
    public void ValuesConvertAsWritten()
    {
        ChaspTime time;
        Module1.TimeConstruct(&time, 1234567890123ul);
        Assert.Equal(1234567890123ul, Module1.TimeGetValue(&time));
        ChaspBase64 base64;
        Assert.Equal(0, Module1.Base64DecodeChar(&base64, 'A'));
        Assert.Equal(26, Module1.Base64DecodeChar(&base64, 'a'));
        Assert.Equal(61, Module1.Base64DecodeChar(&base64, '9'));
        Assert.Equal(62, Module1.Base64DecodeChar(&base64, '+'));
        Assert.Equal(63, Module1.Base64DecodeChar(&base64, '/'));
        Assert.Equal(-1, Module1.Base64DecodeChar(&base64, '='));
        Assert.Equal(HaspStatus.NotLoggedIn, Module1.ToHaspStatus(503));
        Assert.Equal((HaspStatus)12345, Module1.ToHaspStatus(12345));
        Assert.True(Module1.Succeeded(0));
        Assert.False(Module1.Succeeded(501));
    }
}
