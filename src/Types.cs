using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Native C++ types are opaque value types of the native sizes; Module1's members read them by
// offset.

[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] internal struct ChaspFeature { }
[StructLayout(LayoutKind.Sequential, Size = 12)] [NativeCppClass] internal struct ChaspHandle { }
[StructLayout(LayoutKind.Sequential, Size = 24)] [NativeCppClass] internal struct ChaspBase { }
[StructLayout(LayoutKind.Sequential, Size = 24)] [NativeCppClass] internal struct Chasp { }
[StructLayout(LayoutKind.Sequential, Size = 24)] [NativeCppClass] internal struct ChaspLegacy { }
[StructLayout(LayoutKind.Sequential, Size = 32)] [NativeCppClass] internal struct ChaspFile { }
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct ChaspImpl { }
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct ChaspMapEntry { }
[StructLayout(LayoutKind.Sequential, Size = 72)] [NativeCppClass] internal struct ChaspMapImpl { }
[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct ChaspMap { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct ChaspInfo { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct ChaspTime { }
[StructLayout(LayoutKind.Sequential, Size = 24)] [NativeCppClass] internal struct ChaspTimeHelper { }
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct ChaspVersion { }
[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct ChaspBase64 { }
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct type_info { }
[StructLayout(LayoutKind.Sequential, Size = 40)] [NativeCppClass] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct _EXCEPTION_POINTERS { }
[StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _s__ThrowInfo { }
[StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct GcRoot { }

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

namespace Aladdin.HASP
{
    // The codes this module returns itself, and the refusals of the key runtime's stand-in.
    public enum HaspStatus
    {
        Success = 0,
        KeyNotFound = 7,
        UnknownHandle = 9,
        NoKeyObject = 500,
        InvalidParameter = 501,
        AlreadyLoggedIn = 502,
        NotLoggedIn = 503
    }
}

namespace b
{
    internal static class Progress
    {
        internal enum State
        {
            NotStarted,
            Started,
            Finished
        }
    }

    // The module's anchor type.
    internal class ThisModule
    {
    }

    internal class ModuleLoadException : Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        internal ModuleLoadException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        // The failure that followed the first one, during its cleanup.
        internal Exception NestedException { get; }
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct HandleHolder { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct LanguageSupport { }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 32)] [NativeCppClass] internal struct v { }
    [StructLayout(LayoutKind.Sequential, Size = 32)] [NativeCppClass] internal struct co { }
    [StructLayout(LayoutKind.Sequential, Size = 32)] [NativeCppClass] internal struct dw { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct cz { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct cw { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct dx { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct dv { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct cv { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct dp { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] [NativeCppClass] internal struct cu { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct _Iterator_base { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct _Container_base { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct da { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct eb { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct cy { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] [NativeCppClass] internal struct _Outit { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct cp { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct dy { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct cr { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct ea { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct av { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct bb { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct aq { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct df { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct exception { }

    // Tag types carry no data.
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Int_iterator_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Scalar_ptr_iterator_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Nonscalar_ptr_iterator_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Range_checked_iterator_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Undefined_move_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Different_checked_iterator_base_type_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct _Unchanged_checked_iterator_base_type_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct random_access_iterator_tag { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] [NativeCppClass] internal struct forward_iterator_tag { }
}
