using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    [FixedAddressValueType]
    internal static b.Progress.State vtablesState;
    [FixedAddressValueType]
    internal static bool isDefaultDomain;
    [FixedAddressValueType]
    internal static b.Progress.State nativeState;
    [FixedAddressValueType]
    internal static b.Progress.State perProcessState;
    [FixedAddressValueType]
    internal static int exitCallbackInvoked;
    [FixedAddressValueType]
    internal static int exitCallbackRegistered;
    [FixedAddressValueType]
    internal static b.Progress.State perAppDomainState;
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    [FixedAddressValueType]
    internal static b.HandleHolder currentDomain;

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* StringConstruct(std.v* self, std.v* other);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StringDestruct(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringCStr(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.av* awi(std.av* self, std.av* other);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.bb* awj(std.bb* self, std.bb* other);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* memory);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void awk(void* memory);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* awl(std.exception* self, std.exception* other);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void awm(std.exception* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", EntryPoint = "StringConstruct", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* StringConstruct(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", EntryPoint = "StringConstructFromText", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* StringConstruct(std.v* self, sbyte* text);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(ulong size);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* exceptionPointers);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* storage, int rethrow);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* exception, void* type, int adjectives, void* buffer);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* awl(std.exception* self, sbyte** message);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* awl(std.exception* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong awn(std.v* self, sbyte* text, ulong offset);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetupSetPlatformPathOverrideA(sbyte* platform);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* awo(std.v* self, sbyte character);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.cv* awp(std.v* self, std.cv* result);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.cv* awq(std.v* self, std.cv* result);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool awr(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memmove_s(void* destination, ulong destinationSize, void* source, ulong count);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* __RTtypeid(void* instance);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool TypeInfoEquals(type_info* self, type_info* other);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void awt(std.df* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aq* awu(std.aq* self, uint flags);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.df* awv(std.df* self, int mode, int protection);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* aww(std.df* self, std.v* result);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong StringLength(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StringResize(std.v* self, ulong count);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memset(void* destination, int value, ulong count);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memcmp(void* first, void* second, ulong count);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* StringAssign(std.v* self, sbyte* text);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.dp* awp(std.v* self, std.dp* result);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.dp* awq(std.v* self, std.dp* result);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_encrypt(uint handle, void* buffer, uint length);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_get_version(uint* majorVersion, uint* minorVersion, uint* buildServer, uint* buildNumber, void* vendorCode);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_detach(sbyte* action, sbyte* scope, void* vendorCode, sbyte* recipient, sbyte** v2c);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_get_size(uint handle, uint fileId, uint* size);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_get_rtc(uint handle, ulong* time);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_write(uint handle, uint fileId, uint offset, uint length, void* buffer);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_login(uint featureId, void* vendorCode, uint* handle);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_update(sbyte* updateData, sbyte** acknowledge);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_get_info(sbyte* scope, sbyte* format, void* vendorCode, sbyte** info);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_legacy_encrypt(uint handle, void* buffer, uint length);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int hasp_legacy_set_idletime(uint handle, ushort idleTime);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_legacy_decrypt(uint handle, void* buffer, uint length);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_decrypt(uint handle, void* buffer, uint length);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int hasp_logout(uint handle);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int hasp_legacy_set_rtc(uint handle, ulong newTime);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_login_scope(uint featureId, sbyte* scope, void* vendorCode, uint* handle);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_read(uint handle, uint fileId, uint offset, uint length, void* buffer);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_get_sessioninfo(uint handle, sbyte* format, sbyte** info);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void hasp_free(sbyte* info);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* criticalSection);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_hasptime_to_datetime(ulong time, uint* day, uint* month, uint* year, uint* hour, uint* minute, uint* second);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int hasp_datetime_to_hasptime(uint day, uint month, uint year, uint hour, uint minute, uint second, ulong* time);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.v* awo(std.v* self, sbyte* text);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong axa(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void axb(std.v* self, ulong capacity);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* axc(std.v* self);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int code);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);
    public static void ThrowModuleLoadException(string message, Exception innerException)
    {
        throw new b.ModuleLoadException(message, innerException);
    }
    public static void ThrowModuleLoadException(string message)
    {
        throw new b.ModuleLoadException(message);
    }
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void axe();
    public static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        // Both failures are kept: the one that started the cleanup and the one raised inside it.
        throw new b.ModuleLoadException("The C++ module failed to load, and a nested failure followed during its cleanup.\n", innerException, nestedException);
    }
    public static void AddUnloadHandler(EventHandler handler)
    {
        AppDomain.CurrentDomain.DomainUnload += handler;
        AppDomain.CurrentDomain.ProcessExit += handler;
    }
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* pointer);
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* pointer);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("native", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    internal static unsafe void VectorDestroy(std.co* self)
    {
        VectorFreeStorage(self);
    }

    internal static unsafe void VectorDestroyRange(std.co* self, byte* _First, byte* _Last)
    {
        DestroyRange(_First, _Last, (std.cp*)self);
    }

    internal static unsafe void AllocatorDeallocate(std.cp* self, byte* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    internal static Aladdin.HASP.HaspStatus ToHaspStatus(int status)
    {
        // The status is cast without any range check. Unknown codes become unnamed enum values.
        Aladdin.HASP.HaspStatus result = (Aladdin.HASP.HaspStatus)status;
        return result;
    }

    internal static unsafe int FileReadByte(ChaspFile* @file, byte* data)
    {
        // This reads exactly one byte through the file's read routine and returns its status
        // unchanged.
        int status = FileRead(@file, data, 1u);
        return status;
    }

    internal static unsafe int FileWriteByte(ChaspFile* @file, byte* data)
    {
        // This writes exactly one byte and returns the status unchanged.
        int status = FileWrite(@file, data, 1u);
        return status;
    }

    internal static unsafe std.cr* VectorValConstruct(std.cr* self, std.cp* _Al)
    {
        AllocatorConstruct((std.cp*)self, _Al);
        return self;
    }

    internal static unsafe std.cp* AllocatorConstruct(std.cp* self)
    {
        return self;
    }

    internal static unsafe std.cp* AllocatorConstruct(std.cp* self, std.cp* other)
    {
        return self;
    }

    internal static std._Int_iterator_tag IntIteratorTag(ref int value)
    {
        std._Int_iterator_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe std._Scalar_ptr_iterator_tag ScalarPtrCategory(byte** first, byte** last)
    {
        std._Scalar_ptr_iterator_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe void DestroyRangeScalar(byte* _First, byte* _Last, std.cp* _Al, std._Scalar_ptr_iterator_tag tag)
    {
    }

    internal static unsafe ulong VectorMaxSize(std.co* self)
    {
        ulong result = AllocatorMaxSize((std.cp*)self);
        return result;
    }

    internal static unsafe byte* AllocatorAllocate(std.cp* self, ulong _Count)
    {
        byte* result = AllocateBytes(_Count, 0L);
        return result;
    }

    internal static unsafe ulong AllocatorMaxSize(std.cp* self)
    {
        // The maximum element count of the byte allocator is ulong.MaxValue. The guard makes 1 the
        // floor, but it can never be reached here.
        ulong count = ulong.MaxValue;
        ulong limited;
        if (0ul < count)
        {
            limited = count;
        }
        else
        {
            limited = 1ul;
        }
        ulong result = limited;
        return result;
    }

    internal static unsafe void UninitFillN(byte* _First, ulong _Count, byte* _Val, std.cp* allocator, std._Scalar_ptr_iterator_tag category, std._Range_checked_iterator_tag rangeTag)
    {
        FillN(_First, _Count, _Val);
    }

    internal static unsafe std.random_access_iterator_tag* RandomAccessCategory(std.random_access_iterator_tag* category, byte** iterator)
    {
        std.random_access_iterator_tag* result = category;
        return result;
    }

    internal static unsafe byte* CheckedBase(byte** _It)
    {
        byte* result;
        std._Unchanged_checked_iterator_base_type_tag tag;
        result = CheckedBase(_It, tag);
        return result;
    }

    internal static unsafe byte* CheckedBase(byte** _It, std._Unchanged_checked_iterator_base_type_tag tag)
    {
        // An unchecked iterator is just the raw pointer held in its first eight bytes.
        byte* result = (byte*)*(long*)_It;
        return result;
    }

    internal static unsafe void LegacyDestruct(ChaspLegacy* self)
    {
        BaseDestruct((ChaspBase*)self);
    }

    internal static unsafe int EncryptVector(Chasp* hasp, std.co* vector)
    {
        int status;
        // An empty vector returns success (0) without calling the native routine. The buffer
        // address of element 0 is used only when the vector has at least one byte.
        if (VectorEmpty(vector))
        {
            status = 0;
        }
        else
        {
            // The size is narrowed to uint. A vector over 4 GiB would pass only the low 32 bits of
            // its length.
            status = Encrypt(hasp, VectorAt(vector, 0ul), (uint)VectorSize(vector));
        }
        int result = status;
        return result;
    }

    internal static unsafe int DecryptVector(Chasp* hasp, std.co* vector)
    {
        int status;
        // The same empty-vector rule applies: status 0, and no native call.
        if (VectorEmpty(vector))
        {
            status = 0;
        }
        else
        {
            status = Decrypt(hasp, VectorAt(vector, 0ul), (uint)VectorSize(vector));
        }
        int result = status;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VectorEmpty(std.co* self)
    {
        int empty;
        if (VectorSize(self) == 0ul)
        {
            empty = 1;
        }
        else
        {
            empty = 0;
        }
        bool result = empty != 0;
        return result;
    }

    internal static unsafe int LegacyEncryptVector(ChaspLegacy* hasp, std.co* vector)
    {
        int status;
        // The same rule applies on the legacy path: an empty vector succeeds without a call.
        if (VectorEmpty(vector))
        {
            status = 0;
        }
        else
        {
            status = LegacyEncrypt(hasp, VectorAt(vector, 0ul), (uint)VectorSize(vector));
        }
        int result = status;
        return result;
    }

    internal static unsafe int LegacyDecryptVector(ChaspLegacy* hasp, std.co* vector)
    {
        int status;
        // The same rule applies for legacy decryption.
        if (VectorEmpty(vector))
        {
            status = 0;
        }
        else
        {
            status = LegacyDecrypt(hasp, VectorAt(vector, 0ul), (uint)VectorSize(vector));
        }
        int result = status;
        return result;
    }

    internal static unsafe std._Iterator_base* IteratorBaseConstruct(std._Iterator_base* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    internal static unsafe std.cu* InserterConstruct(std.cu* self, std.co* _Cont)
    {
        BackInserterConstruct(self, _Cont);
        std.cu* result = self;
        return result;
    }

    internal static unsafe std._Outit* OutitConstruct(std._Outit* self)
    {
        IteratorWithBaseConstruct((std.cy*)self);
        return self;
    }

    internal static unsafe std.cy* IteratorWithBaseConstruct(std.cy* self)
    {
        IteratorBaseConstruct((std._Iterator_base*)self);
        return self;
    }

    internal static unsafe sbyte* StringIteratorCheckedBase(std.cv* _It)
    {
        sbyte* result;
        std._Different_checked_iterator_base_type_tag tag;
        result = StringIteratorCheckedBase(_It, tag);
        return result;
    }

    internal static unsafe std.forward_iterator_tag* ForwardCategory(std.forward_iterator_tag* category, std.cv* iterator, std.cu* inserter)
    {
        std.forward_iterator_tag* result = category;
        return result;
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarPtrCategory(std.cv* iterator, std.cu* inserter)
    {
        std._Nonscalar_ptr_iterator_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe std.cu* InserterDereference(std.cu* self)
    {
        std.cu* result = self;
        return result;
    }

    internal static unsafe std.cu* InserterIncrement(std.cu* self)
    {
        std.cu* result = self;
        return result;
    }

    internal static unsafe std.cw* VectorIteratorConstruct(std.cw* self, byte* _Ptr, std._Container_base* _Pvector)
    {
        ConstIteratorConstruct((std.cz*)self, _Ptr, _Pvector);
        return self;
    }

    internal static unsafe long VectorIteratorDifference(std.cw* self, std.cz* _Right)
    {
        long result = ConstIteratorDifference((std.cz*)self, _Right);
        return result;
    }

    internal static unsafe std.cw* VectorIteratorAdvance(std.cw* self, long _Off)
    {
        ConstIteratorAdvance((std.cz*)self, _Off);
        std.cw* result = self;
        return result;
    }

    internal static unsafe std.da* RanitConstruct(std.da* self)
    {
        IteratorBaseConstruct((std._Iterator_base*)self);
        return self;
    }

    internal static unsafe sbyte* StringIteratorCheckedBase(std.cv* _It, std._Different_checked_iterator_base_type_tag tag)
    {
        sbyte* result = StringIteratorPointer(_It);
        return result;
    }

    internal static unsafe byte* VectorUninitCopy(std.co* self, byte* _First, byte* _Last, byte* _Ptr)
    {
        byte* result = UninitCopy(_First, _Last, _Ptr, (std.cp*)self);
        return result;
    }

    internal static unsafe std.random_access_iterator_tag* RandomAccessCategoryPair(std.random_access_iterator_tag* category, byte** first, byte** last)
    {
        std.random_access_iterator_tag* result = category;
        return result;
    }

    internal static unsafe std._Undefined_move_tag MoveCategory(byte** iterator)
    {
        std._Undefined_move_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe byte* UninitMove(byte* _First, byte* _Last, byte* _Dest, std.cp* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
    {
        byte* result = UninitMove(_First, _Last, _Dest, _Al);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsOfType(ChaspBase* self, type_info* info)
    {
        int matches;
        // The runtime type must match exactly. A derived type does not count as a match.
        if (TypeInfoEquals((type_info*)__RTtypeid(self), info))
        {
            matches = 1;
        }
        else
        {
            matches = 0;
        }
        bool result = matches != 0;
        return result;
    }

    internal static unsafe void BaseFinalize(ChaspBase* self)
    {
    }

    internal static unsafe ChaspFeature* FeatureConstruct(ChaspFeature* self, uint ulFeature)
    {
        *((int*)self) = (int)ulFeature;
        return self;
    }

    internal static unsafe void FeatureDestruct(ChaspFeature* self)
    {
    }

    internal static unsafe uint FeatureGetFeature(ChaspFeature* self)
    {
        uint result = (uint)(*(int*)self);
        return result;
    }

    internal static unsafe uint FeatureToUInt(ChaspFeature* self)
    {
        uint result = (uint)(*(int*)self);
        return result;
    }

    internal static unsafe uint FeatureGetId(ChaspFeature* self)
    {
        int id;
        if (FeatureIsProgNum(self))
        {
            // In that form, bits 8 to 15 hold option flags and are masked out of the id. For
            // example, 0xFFFF4005 gives an id of 0xFFFF0005.
            id = *(int*)self & -65281;
        }
        else
        {
            id = *(int*)self;
        }
        uint result = (uint)id;
        return result;
    }

    internal static unsafe uint FeatureGetOptions(ChaspFeature* self)
    {
        int options;
        if (FeatureIsProgNum(self))
        {
            // Only bits 8 to 15 count as options, so the value is 0xFF00 masked. Values outside
            // the programmatic form have no options and get 0.
            options = *(int*)self & 65280;
        }
        else
        {
            // Values outside that form never carry options.
            options = 0;
        }
        uint result = (uint)options;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FeatureHasOption(ChaspFeature* self, uint ulOption)
    {
        bool matches;
        uint options;
        bool result;
        if (!FeatureIsProgNum(self))
        {
            int noOption;
            // Without the programmatic form, only a request for no options (0) can succeed.
            if (0u == ulOption)
            {
                noOption = 1;
            }
            else
            {
                noOption = 0;
            }
            result = noOption != 0;
        }
        else
        {
            options = (uint)(*(int*)self & 65280);
            if (0u == ulOption)
            {
                int noOptions;
                // Asking for 0 means "no options set". It is true only when bits 8 to 15 are all
                // clear.
                if (0u == options)
                {
                    noOptions = 1;
                }
                else
                {
                    noOptions = 0;
                }
                matches = noOptions != 0;
            }
            else
            {
                int allSet;
                // Every requested bit must be set, not just one. For example, asking for 0x0300
                // against 0x0100 returns false.
                if (ulOption == (options & ulOption))
                {
                    allSet = 1;
                }
                else
                {
                    allSet = 0;
                }
                matches = allSet != 0;
            }
            result = matches;
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FeatureIsDefault(ChaspFeature* self)
    {
        uint defaultId;
        if (FeatureIsProgNum(self))
        {
            // The default id in programmatic form is the bare prefix 0xFFFF0000 with every option
            // bit cleared. Otherwise the default is 0.
            defaultId = 4294901760u;
        }
        else
        {
            defaultId = 0u;
        }
        int isDefault;
        if (FeatureGetId(self) == defaultId)
        {
            isDefault = 1;
        }
        else
        {
            isDefault = 0;
        }
        bool result = isDefault != 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FeatureIsProgNum(ChaspFeature* self)
    {
        int isProgNum;
        // The top 16 bits are all ones when the value is in the programmatic-number form. For
        // example, 0xFFFF0005 qualifies and 0x00010005 does not.
        if (-65536 == (*(int*)self & -65536))
        {
            isProgNum = 1;
        }
        else
        {
            isProgNum = 0;
        }
        bool result = isProgNum != 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool FeatureSetOptions(ChaspFeature* self, uint ulAdd, uint ulRemove)
    {
        bool result;
        if (!FeatureIsProgNum(self))
        {
            // Options cannot be set on a value outside the programmatic form. The value stays
            // unchanged and false is returned.
            result = false;
        }
        else
        {
            // 0x4000 and 0x8000 are mutually exclusive. Adding one of them drops the other from
            // the add mask and forces the other into the remove mask.
            if (16384u == (ulAdd & 16384u))
            {
                ulAdd = ulAdd & 4294934527u;
                ulRemove = ulRemove | 32768u;
            }
            // The same rule applies in the other direction. If both were requested, the first
            // check has already dropped 0x8000, so 0x4000 stays set and 0x8000 is removed.
            if (32768u == (ulAdd & 32768u))
            {
                ulAdd = ulAdd & 4294950911u;
                ulRemove = ulRemove | 16384u;
            }
            *((int*)self) = *(int*)self | (int)ulAdd & 65280;
            *((int*)self) = *(int*)self & ~((int)ulRemove & 65280);
            result = true;
        }
        return result;
    }

    internal static unsafe ChaspFile* FileAssign(ChaspFile* self, ChaspFile* other)
    {
        // Self-assignment is skipped, so the base state is never copied onto itself.
        if (self != other)
        {
            BaseAssign((ChaspBase*)self, (ChaspBase*)other);
            // After the base part is copied, the second field is copied from the other object's
            // value.
            FileSetFileId(self, FileGetFileId(other));
        }
        ChaspFile* result = self;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CanWriteString(std.v* @string)
    {
        int fits;
        // A string fits only if its length is at most 255 (MaxStringLength). The length is
        // compared as unsigned 64-bit values.
        if ((uint)MaxStringLength() >= StringLength(@string))
        {
            fits = 1;
        }
        else
        {
            fits = 0;
        }
        bool result = fits != 0;
        return result;
    }

    internal static unsafe uint GetStringSize(std.v* @string)
    {
        uint size;
        if (CanWriteString(@string))
        {
            // The size includes one byte for the terminator. For example, a 10-character string
            // gives 11, and a 255-character string gives 256.
            size = (uint)(StringLength(@string) + 1ul);
        }
        else
        {
            // A string that is too long reports size 0 rather than a truncated size.
            size = 0u;
        }
        uint result = size;
        return result;
    }

    internal static byte MaxStringLength()
    {
        byte result = 255;
        return result;
    }

    internal static unsafe byte* VectorIteratorDereference(std.cw* self)
    {
        byte* result = ConstIteratorDereference((std.cz*)self);
        return result;
    }

    internal static unsafe std.cw* VectorIteratorIncrement(std.cw* self)
    {
        ConstIteratorIncrement((std.cz*)self);
        std.cw* result = self;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConstIteratorNotEqual(std.cz* self, std.cz* _Right)
    {
        int notEqual;
        if (!ConstIteratorEquals(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool Succeeded(int status)
    {
        int success;
        // Only status 0 counts as success. Every nonzero code, including 501, fails.
        if (0 == status)
        {
            success = 1;
        }
        else
        {
            success = 0;
        }
        bool result = success != 0;
        return result;
    }

    internal static unsafe ChaspHandle* HandleConstruct(ChaspHandle* self)
    {
        HandleClear(self);
        return self;
    }

    internal static unsafe void HandleDestruct(ChaspHandle* self)
    {
        HandleClear(self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleEquals(ChaspHandle* self, ChaspHandle* other)
    {
        int equal;
        // Handles compare equal only when all 12 bytes match. This is a raw byte comparison, so
        // every byte counts, including any padding.
        if (0 == memcmp(self, other, 12ul))
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        bool result = equal != 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleNotEquals(ChaspHandle* self, ChaspHandle* other)
    {
        int notEqual;
        if (!HandleEquals(self, other))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    internal static unsafe void HandleClear(ChaspHandle* self)
    {
        // All 12 bytes are zeroed on both construction and destruction. A cleared handle therefore
        // tests as null.
        memset(self, 0, 12ul);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HandleIsNull(ChaspHandle* self)
    {
        int isNull;
        // Only the first four bytes decide nullness. A nonzero value in the remaining bytes does
        // not make the handle non-null.
        if (0 == *(int*)self)
        {
            isNull = 1;
        }
        else
        {
            isNull = 0;
        }
        bool result = isNull != 0;
        return result;
    }

    internal static unsafe void HaspDestruct(Chasp* self)
    {
        BaseDestruct((ChaspBase*)self);
    }

    internal static unsafe Chasp* HaspAssign(Chasp* self, ChaspBase* other)
    {
        BaseAssign((ChaspBase*)self, other);
        Chasp* result = self;
        return result;
    }

    internal static unsafe Chasp* HaspAssign(Chasp* self, Chasp* other)
    {
        BaseAssign((ChaspBase*)self, (ChaspBase*)other);
        Chasp* result = self;
        return result;
    }

    internal static unsafe int EncryptString(Chasp* self, sbyte* szData)
    {
        // String encryption always returns 501 and never touches the data.
        int status = 501;
        return status;
    }

    internal static unsafe int DecryptString(Chasp* self, sbyte* szData)
    {
        // String decryption always returns 501 and never touches the data.
        int status = 501;
        return status;
    }

    internal static unsafe int GetInfo(sbyte* pszQuery, std.v* format, void* vendorCode, std.v* info)
    {
        int status = GetInfo(pszQuery, StringCStr(format), vendorCode, info);
        return status;
    }

    internal static unsafe int GetInfo(std.v* query, sbyte* pszFormat, void* vendorCode, std.v* info)
    {
        int status = GetInfo(StringCStr(query), pszFormat, vendorCode, info);
        return status;
    }

    internal static unsafe int GetInfo(std.v* query, std.v* format, void* vendorCode, std.v* info)
    {
        int status = GetInfo(StringCStr(query), StringCStr(format), vendorCode, info);
        return status;
    }

    internal static unsafe int Detach(std.v* action, std.v* scope, void* vendorCode, std.v* recipient, std.v* v2c)
    {
        int status = Detach(StringCStr(action), StringCStr(scope), vendorCode, StringCStr(recipient), v2c);
        return status;
    }

    internal static unsafe int GetVersion(void* vendorCode, ChaspVersion* version)
    {
        int status = GetVersionNative(vendorCode, version);
        return status;
    }

    internal static unsafe int LoginScope(Chasp* self, void* vendorCode, std.v* scope)
    {
        int status = Login(self, vendorCode, StringCStr(scope));
        return status;
    }

    internal static unsafe int Update(sbyte* pszUpdate, ChaspInfo* acknowledge)
    {
        int status = UpdateNative(pszUpdate, acknowledge);
        return status;
    }

    internal static unsafe int Update(std.v* update, std.v* acknowledge)
    {
        int status = Update(StringCStr(update), acknowledge);
        return status;
    }

    internal static unsafe sbyte* StringIteratorCheckedBase(std.dp* _It)
    {
        sbyte* result;
        std._Different_checked_iterator_base_type_tag tag;
        result = StringIteratorCheckedBase(_It, tag);
        return result;
    }

    internal static unsafe std.forward_iterator_tag* ForwardCategory(std.forward_iterator_tag* category, std.dp* iterator, std.cu* inserter)
    {
        std.forward_iterator_tag* result = category;
        return result;
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarPtrCategory(std.dp* iterator, std.cu* inserter)
    {
        std._Nonscalar_ptr_iterator_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe sbyte* StringIteratorCheckedBase(std.dp* _It, std._Different_checked_iterator_base_type_tag tag)
    {
        sbyte* result = StringIteratorPointer(_It);
        return result;
    }

    internal static unsafe int GetInfoNative(sbyte* pszQuery, sbyte* pszFormat, void* vendorCode, ChaspInfo* info)
    {
        // Any string the info slot already holds is released before the call, so reusing one slot
        // never leaks earlier output.
        InfoClear(info);
        int status;
        // Null query or format arguments are rejected with status 501 and the native call is
        // skipped. The slot is still left cleared.
        if (pszQuery != null && pszFormat != null)
        {
            // The info object is passed as the char** out-parameter itself, which relies on its
            // first eight bytes being the string pointer.
            status = hasp_get_info(pszQuery, pszFormat, vendorCode, (sbyte**)info);
        }
        else
        {
            status = 501;
        }
        int result = status;
        return result;
    }

    internal static unsafe int DetachNative(sbyte* pszAction, sbyte* pszScope, void* vendorCode, sbyte* pszRecipient, ChaspInfo* v2c)
    {
        // Previous output is released first, as in GetInfoNative.
        InfoClear(v2c);
        int status;
        // All three strings must be non-null. Otherwise 501 is returned and the native call is
        // skipped.
        if (pszAction != null && pszScope != null && pszRecipient != null)
        {
            status = hasp_detach(pszAction, pszScope, vendorCode, pszRecipient, (sbyte**)v2c);
        }
        else
        {
            status = 501;
        }
        int result = status;
        return result;
    }

    internal static unsafe ChaspInfo* InfoConstruct(ChaspInfo* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    internal static unsafe void InfoDestruct(ChaspInfo* self)
    {
        InfoClear(self);
    }

    internal static unsafe sbyte* InfoGetString(ChaspInfo* self)
    {
        // The returned pointer stays owned by this object. It becomes invalid after InfoClear or
        // destruction.
        sbyte* result = (sbyte*)*(long*)self;
        return result;
    }

    internal static unsafe void InfoClear(ChaspInfo* self)
    {
        // The pointer is freed only when it is nonzero, and then zeroed, so repeated clears and
        // destruction after a clear are harmless.
        if (0L != *(long*)self)
        {
            // The string was allocated by the SDK, so it goes back through hasp_free rather than
            // the C++ delete.
            hasp_free((sbyte*)*(long*)self);
            *((long*)self) = 0L;
        }
    }

    internal static unsafe sbyte* InfoToString(ChaspInfo* self)
    {
        sbyte* result = (sbyte*)*(long*)self;
        return result;
    }

    internal static unsafe ChaspLegacy* LegacyAssign(ChaspLegacy* self, Chasp* other)
    {
        // Assignment from the base type happens only when both checks pass. Otherwise self is left
        // unchanged and still returned.
        if (BaseNotEquals((ChaspBase*)self, (ChaspBase*)other) && HaspAllowsLegacy(other))
        {
            BaseAssign((ChaspBase*)self, (ChaspBase*)other);
        }
        ChaspLegacy* result = self;
        return result;
    }

    internal static unsafe ChaspLegacy* LegacyAssign(ChaspLegacy* self, ChaspLegacy* other)
    {
        BaseAssign((ChaspBase*)self, (ChaspBase*)other);
        ChaspLegacy* result = self;
        return result;
    }

    internal static unsafe int LegacyEncryptString(ChaspLegacy* self, sbyte* szData)
    {
        // Always returns 501, as in the non-legacy version.
        int status = 501;
        return status;
    }

    internal static unsafe int LegacyDecryptString(ChaspLegacy* self, sbyte* szData)
    {
        // Always returns 501, as in the non-legacy version.
        int status = 501;
        return status;
    }

    internal static unsafe int DllMain(void* module, uint reason, void* reserved)
    {
        int result = 0;
        // This always reports success (1), whatever the reason code.
        result = 1;
        return result;
    }

    internal static unsafe void* @new(ulong size, void* _Where)
    {
        // Placement form: no memory is allocated, and the supplied address is returned unchanged.
        void* result = _Where;
        return result;
    }

    internal static unsafe void MapEntryDestruct(ChaspMapEntry* self)
    {
    }

    internal static unsafe ChaspMap* MapConstruct(ChaspMap* self)
    {
        *(sbyte*)self = 0;
        *(bool*)self = MapImplLock(MapImplInstance());
        return self;
    }

    internal static unsafe void MapDestruct(ChaspMap* self)
    {
        // The release happens only if construction recorded success, so a failed acquire is never
        // paired with a release.
        if (*(byte*)self != 0)
        {
            MapImplUnlock(MapImplInstance());
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapContainsHandle(ChaspHandle* handle)
    {
        bool result = MapImplContainsHandle(MapImplInstance(), handle);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapFindFeature(uint feature, ChaspHandle* handle)
    {
        bool result = MapImplFindFeature(MapImplInstance(), feature, handle);
        return result;
    }

    internal static unsafe uint MapGetIndex(ChaspImpl* pKey)
    {
        uint result = MapImplGetIndex(MapImplInstance(), pKey);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapRemoveHandle(ChaspHandle* handle)
    {
        bool result = MapImplRemoveHandle(MapImplInstance(), handle);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapRemoveKey(ChaspImpl* pKey)
    {
        bool result = MapImplRemoveKey(MapImplInstance(), pKey);
        return result;
    }

    internal static unsafe void EntryVectorDestruct(std.dw* self)
    {
        EntryVectorFreeStorage(self);
    }

    internal static unsafe ChaspMapEntry* EntryIteratorDereference(std.dv* self)
    {
        ChaspMapEntry* result = EntryIteratorValue(self);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EntryConstIteratorNotEqual(std.dx* self, std.dx* _Right)
    {
        int notEqual;
        if (!EntryConstIteratorEquals(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    internal static unsafe ulong EntryVectorMaxSize(std.dw* self)
    {
        ulong result = EntryAllocatorMaxSize((std.dy*)self);
        return result;
    }

    internal static unsafe void EntryVectorDestroyRange(std.dw* self, ChaspMapEntry* _First, ChaspMapEntry* _Last)
    {
        DestroyRange(_First, _Last, (std.dy*)self);
    }

    internal static unsafe std.ea* EntryVectorValConstruct(std.ea* self, std.dy* _Al)
    {
        EntryAllocatorConstruct((std.dy*)self, _Al);
        return self;
    }

    internal static unsafe std.dy* EntryAllocatorConstruct(std.dy* self)
    {
        return self;
    }

    internal static unsafe std.dy* EntryAllocatorConstruct(std.dy* self, std.dy* other)
    {
        return self;
    }

    internal static unsafe void EntryAllocatorDeallocate(std.dy* self, ChaspMapEntry* _Ptr, ulong count)
    {
        delete(_Ptr);
    }

    internal static unsafe ChaspMapEntry* EntryAllocatorAllocate(std.dy* self, ulong _Count)
    {
        ChaspMapEntry* result = AllocateEntries(_Count, 0L);
        return result;
    }

    internal static unsafe std.dv* EntryIteratorConstruct(std.dv* self, ChaspMapEntry* _Ptr, std._Container_base* _Pvector)
    {
        EntryConstIteratorConstruct((std.dx*)self, _Ptr, _Pvector);
        return self;
    }

    internal static unsafe ChaspMapEntry* EntryIteratorValue(std.dv* self)
    {
        ChaspMapEntry* result = EntryConstIteratorDereference((std.dx*)self);
        return result;
    }

    internal static unsafe std.dv* EntryIteratorIncrement(std.dv* self)
    {
        EntryConstIteratorIncrement((std.dx*)self);
        std.dv* result = self;
        return result;
    }

    internal static unsafe ulong EntryAllocatorMaxSize(std.dy* self)
    {
        // The maximum element count of the entry allocator, fixed at 2^60 - 1.
        ulong count = 1152921504606846975ul;
        ulong limited;
        if (0ul < count)
        {
            limited = count;
        }
        else
        {
            limited = 1ul;
        }
        ulong result = limited;
        return result;
    }

    internal static unsafe long EntryIteratorDifference(std.dv* self, std.dx* _Right)
    {
        long result = EntryConstIteratorDifference((std.dx*)self, _Right);
        return result;
    }

    internal static unsafe std.eb* EntryRanitConstruct(std.eb* self)
    {
        IteratorBaseConstruct((std._Iterator_base*)self);
        return self;
    }

    internal static unsafe std.dv* EntryIteratorAdvance(std.dv* self, long _Off)
    {
        EntryConstIteratorAdvance((std.dx*)self, _Off);
        std.dv* result = self;
        return result;
    }

    internal static unsafe ChaspMapEntry* EntryVectorUninitCopy(std.dw* self, std.dv _First, std.dv _Last, ChaspMapEntry* _Ptr)
    {
        ChaspMapEntry* result = UninitCopy(_First, _Last, _Ptr, (std.dy*)self);
        return result;
    }

    internal static unsafe ChaspMapEntry* EntryVectorUninitMove(std.dw* self, ChaspMapEntry* _First, ChaspMapEntry* _Last, ChaspMapEntry* _Ptr)
    {
        ChaspMapEntry* result = UninitializedMove(_First, _Last, _Ptr, (std.dy*)self);
        return result;
    }

    internal static unsafe std._Nonscalar_ptr_iterator_tag NonscalarPtrCategory(ChaspMapEntry** first, ChaspMapEntry** last)
    {
        std._Nonscalar_ptr_iterator_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe ChaspMapEntry* CheckedBase(ChaspMapEntry** _It)
    {
        ChaspMapEntry* result;
        std._Unchanged_checked_iterator_base_type_tag tag;
        result = CheckedBase(_It, tag);
        return result;
    }

    internal static unsafe std.random_access_iterator_tag* RandomAccessCategoryPair(std.random_access_iterator_tag* category, ChaspMapEntry** first, ChaspMapEntry** last)
    {
        std.random_access_iterator_tag* result = category;
        return result;
    }

    internal static unsafe std._Undefined_move_tag MoveCategory(ChaspMapEntry** iterator)
    {
        std._Undefined_move_tag result, tag;
        result = tag;
        return result;
    }

    internal static unsafe void EntryAllocatorConstructValue(std.dy* self, ChaspMapEntry* _Ptr, ChaspMapEntry* _Val)
    {
        ConstructEntry(_Ptr, _Val);
    }

    internal static unsafe void EntryAllocatorDestroy(std.dy* self, ChaspMapEntry* _Ptr)
    {
        DestroyEntry(_Ptr);
    }

    internal static unsafe ChaspMapEntry* EntryIteratorCheckedBase(std.dv* _It)
    {
        ChaspMapEntry* result;
        std._Different_checked_iterator_base_type_tag tag;
        result = EntryIteratorCheckedBase(_It, tag);
        return result;
    }

    internal static unsafe ChaspMapEntry* UninitMove(ChaspMapEntry* _First, ChaspMapEntry* _Last, ChaspMapEntry* _Dest, std.dy* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag rangeTag)
    {
        ChaspMapEntry* result = UninitMove(_First, _Last, _Dest, _Al);
        return result;
    }

    internal static unsafe ChaspMapEntry* CheckedBase(ChaspMapEntry** _It, std._Unchanged_checked_iterator_base_type_tag tag)
    {
        ChaspMapEntry* result = (ChaspMapEntry*)*(long*)_It;
        return result;
    }

    internal static unsafe void DestroyEntry(ChaspMapEntry* _Ptr)
    {
        MapEntryScalarDelete(_Ptr, 0u);
    }

    internal static unsafe void* MapEntryScalarDelete(ChaspMapEntry* entry, uint flags)
    {
        MapEntryDestruct(entry);
        // Bit 0 of the flags selects freeing the memory. DestroyEntry passes 0, so it only
        // destructs the entry in place and never frees it.
        if (0u != (flags & 1u))
        {
            delete(entry);
        }
        void* result = entry;
        return result;
    }

    internal static unsafe ChaspMapEntry* EntryIteratorCheckedBase(std.dv* _It, std._Different_checked_iterator_base_type_tag tag)
    {
        ChaspMapEntry* result = EntryIteratorPointer(_It);
        return result;
    }

    internal static unsafe ChaspTimeHelper* TimeHelperConstruct(ChaspTimeHelper* self)
    {
        // All 24 bytes are zeroed on construction and again on destruction.
        memset(self, 0, 24ul);
        return self;
    }

    internal static unsafe void TimeHelperDestruct(ChaspTimeHelper* self)
    {
        memset(self, 0, 24ul);
    }

    internal static unsafe ChaspTime* TimeConstruct(ChaspTime* self, ulong time)
    {
        *((long*)self) = (long)time;
        return self;
    }

    internal static unsafe void TimeDestruct(ChaspTime* self)
    {
    }

    internal static unsafe ulong TimeGetValue(ChaspTime* self)
    {
        ulong result = (ulong)(*(long*)self);
        return result;
    }

    internal static unsafe ulong TimeToUInt64(ChaspTime* self)
    {
        ulong result = (ulong)(*(long*)self);
        return result;
    }

    internal static unsafe ChaspBase64* Base64Construct(ChaspBase64* self)
    {
        return self;
    }

    internal static unsafe void Base64Destruct(ChaspBase64* self)
    {
    }

    internal static unsafe int Base64DecodeChar(ChaspBase64* self, int nChar)
    {
        int result;
        // This maps the standard Base64 alphabet to its 6-bit value: 'A' to 'Z' give 0 to 25, 'a'
        // to 'z' give 26 to 51, '0' to '9' give 52 to 61, '+' gives 62 and '/' gives 63. For
        // example, 'a' (97) gives 97 - 97 + 26 = 26.
        if (65 <= nChar && 90 >= nChar)
        {
            result = nChar - 65;
        }
        else if (97 <= nChar && 122 >= nChar)
        {
            result = nChar - 97 + 26;
        }
        else if (48 <= nChar && 57 >= nChar)
        {
            result = nChar - 48 + 52;
        }
        else if (43 == nChar)
        {
            result = 62;
        }
        else if (47 == nChar)
        {
            result = 63;
        }
        else
        {
            // Any other character, including the padding '=', returns -1. Callers must check for
            // it before using the result as a 6-bit value.
            result = -1;
        }
        return result;
    }

    internal static unsafe void VectorResize(std.co* self, ulong _Newsize)
    {
        // Growing the vector fills the new bytes with zero.
        VectorResize(self, _Newsize, (byte)0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringIteratorNotEqual(std.cv* self, std.cv* _Right)
    {
        int notEqual;
        if (!StringIteratorEquals(self, _Right))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringIteratorLessOrEqual(std.cv* self, std.cv* _Right)
    {
        int lessOrEqual;
        // Less-or-equal is computed as "right is not less than self".
        if (!StringIteratorLess(_Right, self))
        {
            lessOrEqual = 1;
        }
        else
        {
            lessOrEqual = 0;
        }
        bool result = lessOrEqual != 0;
        return result;
    }

    internal static unsafe byte* VectorUninitCopy(std.co* self, std.cw _First, std.cw _Last, byte* _Ptr)
    {
        byte* result = UninitCopy(_First, _Last, _Ptr, (std.cp*)self);
        return result;
    }

    internal static unsafe byte* VectorIteratorCheckedBase(std.cw* _It)
    {
        byte* result;
        std._Different_checked_iterator_base_type_tag tag;
        result = VectorIteratorCheckedBase(_It, tag);
        return result;
    }

    internal static unsafe byte* VectorIteratorCheckedBase(std.cw* _It, std._Different_checked_iterator_base_type_tag tag)
    {
        byte* result = VectorIteratorPointer(_It);
        return result;
    }

    internal static unsafe void VersionDestruct(ChaspVersion* self)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VersionEquals(ChaspVersion* self, ChaspVersion* version)
    {
        int equal;
        // Identical pointers are always equal, without reading the fields. Otherwise the major
        // version and the three further fields must all match.
        if (self != version && (VersionMajor(self) != VersionMajor(version) || VersionMinor(self) != VersionMinor(version) || VersionServer(self) != VersionServer(version) || VersionBuild(self) != VersionBuild(version)))
        {
            equal = 0;
        }
        else
        {
            equal = 1;
        }
        bool result = equal != 0;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool VersionNotEquals(ChaspVersion* self, ChaspVersion* version)
    {
        int notEqual;
        if (!VersionEquals(self, version))
        {
            notEqual = 1;
        }
        else
        {
            notEqual = 0;
        }
        bool result = notEqual != 0;
        return result;
    }

    internal static unsafe uint VersionMajor(ChaspVersion* self)
    {
        // The major version is the first 32-bit field of the version object.
        uint result = (uint)(*(int*)self);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNativeDllMainReason()
    {
        int result;
        // uint.MaxValue is the unset marker. Any other value, including 0, counts as a recorded
        // reason.
        if (__native_dllmain_reason == uint.MaxValue)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return 0 != (byte)result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessAttach()
    {
        // A DllMain reason of 1 is process attach.
        return (byte)((__native_dllmain_reason == 1u) ? 1 : 0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessDetach()
    {
        // A DllMain reason of 0 is process detach. This differs from "unset", which is
        // uint.MaxValue.
        return (byte)((__native_dllmain_reason == 0u) ? 1 : 0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNativeVcclritReason()
    {
        int result;
        // uint.MaxValue is the unset marker for the vcclrit reason as well.
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return 0 != (byte)result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CanInitializeManaged()
    {
        int hasDllMainReason;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            hasDllMainReason = 0;
        }
        else
        {
            hasDllMainReason = 1;
        }
        // uint.MaxValue marks the DllMain reason as unset. With no reason recorded, initialization
        // is allowed.
        if ((byte)hasDllMainReason == 0)
        {
            return true;
        }
        int hasVcclritReason;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            hasVcclritReason = 0;
        }
        else
        {
            hasVcclritReason = 1;
        }
        // When a vcclrit reason is recorded as well, initialization is allowed whatever the
        // DllMain reason is.
        if ((byte)hasVcclritReason != 0)
        {
            return true;
        }
        int result;
        // When only the DllMain reason is set, managed initialization may proceed only if it is
        // neither process attach (1) nor process detach (0).
        if ((byte)((__native_dllmain_reason == 1u) ? 1 : 0) == 0 && (byte)((__native_dllmain_reason == 0u) ? 1 : 0) == 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return 0 != (byte)result;
    }

    internal static unsafe int NoOpDomainCallback(void* cookie)
    {
        // This does nothing except keep a trivial value alive, and it always returns 0 as a
        // success code.
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        int result;
        // Initialization is needed when the first source reports true and its done flag is still
        // false. It is also needed when the second source reports true, its done flag is false,
        // and the native startup state is still at its default value.
        if ((HasPerProcessInitializers() && !perProcessInitialized) || (HasNativeStartup() && !nativeInitialized && __native_startup_state == default(__enative_startup_state)))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return 0 != (byte)result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized()
    {
        return moduleInitialized;
    }

    internal static void ResetExitCallbackRegistered()
    {
        // This clears the registration flag. OnDomainUnload then ignores unload events until the
        // flag is set again.
        exitCallbackRegistered = 0;
    }

    internal static void ResetExitCallbackInvoked()
    {
        // This clears the invoked flag, so the next unload event can run the callbacks again.
        exitCallbackInvoked = 0;
    }

    internal static void ResetDefaultDomain()
    {
        isDefaultDomain = false;
    }

    internal static void ResetVtablesState()
    {
        vtablesState = default(b.Progress.State);
    }

    internal static void ResetPerProcessState()
    {
        perProcessState = default(b.Progress.State);
    }

    internal static void ResetPerAppDomainState()
    {
        perAppDomainState = default(b.Progress.State);
    }

    internal static void ResetNativeState()
    {
        nativeState = default(b.Progress.State);
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(b.LanguageSupport* self)
    {
        IntPtr handlePointer;
        string message = "The C++ module failed to load during registration for the unload events.\n";
        // The first eight bytes of the language-support object hold a GCHandle pointer created by
        // LanguageSupportConstruct. The handle must still be allocated when this runs.
        handlePointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)handlePointer;
        // The unload-registration failure message is stored before the handler is hooked, so a
        // failure here can be reported with it.
        handle.Target = message;
        // OnDomainUnload is registered as the domain unload handler. It only acts once
        // exitCallbackRegistered is nonzero.
        AddUnloadHandler(new EventHandler(OnDomainUnload));
    }

    internal static void InvokeAppExitCallback()
    {
        _app_exit_callback();
    }

    internal static unsafe int NativeExitCallback(void* cookie)
    {
        // Teardown order matters: the exit callbacks run first, then their done flag is cleared,
        // then the C runtime is exited. The startup state is reset to its default only after
        // _cexit has run, and only if that step was pending.
        _exit_callback();
        perProcessInitialized = false;
        // This block runs at most once per initialization, because the flag is cleared right after
        // _cexit.
        if (cexitPending)
        {
            _cexit();
            __native_startup_state = default(__enative_startup_state);
            cexitPending = false;
        }
        // The second done flag is cleared last. A later NeedsInitialization check then sees the
        // module as uninitialized again.
        nativeInitialized = false;
        return 0;
    }

    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void OnDomainUnload(object source, EventArgs arguments)
    {
        // Only the first unload notification gets through. Exchange sets the invoked flag to 1 and
        // returns the old value, so a second call sees 1 and does nothing. The flag is cleared
        // only by ResetExitCallbackInvoked.
        if (0 != exitCallbackRegistered && 0 == System.Threading.Interlocked.Exchange(ref exitCallbackInvoked, 1))
        {
            // The counter is decremented before the app exit callback runs. That way exactly one
            // caller, the one that takes it to zero, goes on to run the final teardown after its
            // own callback.
            bool isLast = System.Threading.Interlocked.Decrement(ref initializedDomainCount) == 0;
            _app_exit_callback();
            if ((byte)(isLast ? 1 : 0) != 0)
            {
                RunTerminator();
            }
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void Cleanup(b.LanguageSupport* self, Exception innerException)
    {
        try
        {
            // This mirrors OnDomainUnload: decrement first, run the per-domain exit callback, then
            // do the final teardown only if this call brought the count to zero. It must balance
            // the increment made in Initialize.
            bool isLast = System.Threading.Interlocked.Decrement(ref initializedDomainCount) == 0;
            InvokeAppExitCallback();
            if (isLast)
            {
                RunTerminator();
            }
        }
        catch (Exception nestedException)
        {
            // A failure during cleanup is reported together with the exception that triggered
            // cleanup, so the original cause is not lost.
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            // A non-CLS exception carries no Exception object, so only the original inner
            // exception is passed on.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void Initialize(b.LanguageSupport* self)
    {
        bool incremented = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The load-failure message is stored first, so any later failure in this method can
            // report it through GcRootToString.
            GcRootAssign((GcRoot*)self, "The C++ module failed to load.\n");
            // The increment sits in an empty try with a finally. Inside a constrained region, a
            // thread abort cannot land between the increment and setting the flag. The catch
            // blocks rely on that flag to decide whether a matching decrement is owed.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref initializedDomainCount);
                incremented = true;
            }
            // Initialization proper runs only after the counter has been raised. If it throws,
            // Cleanup undoes the increment before the error is rethrown with the stored message.
            InitializeModule(self);
        }
        catch (Exception exception)
        {
            // Cleanup runs only when the increment actually happened. Otherwise the counter would
            // drop below its true value and teardown could run too early for another domain.
            if (incremented)
            {
                Cleanup(self, exception);
            }
            // This reports the failure using the message stored at the start, wrapping the caught
            // exception.
            ThrowModuleLoadException(GcRootToString((GcRoot*)self), exception);
        }
        catch
        {
            if (incremented)
            {
                Cleanup(self, null);
            }
            // A non-CLS exception has no Exception object, so null is passed as the inner
            // exception.
            ThrowModuleLoadException(GcRootToString((GcRoot*)self), null);
        }
    }

    internal static unsafe b.LanguageSupport* LanguageSupportConstruct(b.LanguageSupport* self)
    {
        // A GCHandle is allocated with a null target, and its pointer is stored in the first eight
        // bytes. LanguageSupportDestruct must free it exactly once.
        IntPtr handle = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)self = (long)handle.ToPointer();
        return self;
    }

    internal static unsafe void LanguageSupportDestruct(b.LanguageSupport* self)
    {
        IntPtr handlePointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)handlePointer;
        // Freeing an already freed or zeroed handle is invalid. The slot is zeroed afterwards so a
        // stale pointer is not reused.
        handle.Free();
        *((long*)self) = 0L;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe GcRoot* GcRootConstruct(GcRoot* self)
    {
        // This is the same scheme as LanguageSupportConstruct: a null-target GCHandle whose
        // pointer lives in the first eight bytes. GcRootDestruct frees it.
        IntPtr handle = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)self = (long)handle.ToPointer();
        return self;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void GcRootDestruct(GcRoot* self)
    {
        IntPtr handlePointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)handlePointer;
        handle.Free();
        *((long*)self) = 0L;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe GcRoot* GcRootAssign(GcRoot* self, string value)
    {
        IntPtr handlePointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)handlePointer;
        // The string stays reachable through the handle until the handle is freed or reassigned.
        handle.Target = value;
        return self;
    }

    internal static unsafe string GcRootToString(GcRoot* self)
    {
        IntPtr handlePointer = new IntPtr(*(long*)self);
        GCHandle handle = (GCHandle)handlePointer;
        // This returns null if nothing has been assigned since construction.
        return (string)handle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryRunInitializer()
    {
        bool result = false;
        // The initializer runs only when the check passes. The result tells the caller whether it
        // ran.
        if (CanInitializeManaged())
        {
            RunInitializer();
            result = true;
        }
        return result;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryRunTerminator()
    {
        bool result = false;
        // The terminator is guarded the same way as the initializer.
        if (CanInitializeManaged())
        {
            RunTerminator();
            result = true;
        }
        return result;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void HandleHolderConstruct(b.HandleHolder* self, object value)
    {
        *(long*)self = 0L;
        HandleHolderAssign(self, value);
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe System.ValueType HandleHolderGet(b.HandleHolder* self)
    {
        ulong raw = (ulong)(*(long*)self);
        // A zero slot means no handle is held, so the method returns null instead of converting a
        // zero pointer.
        if (0ul != raw)
        {
            IntPtr handlePointer = new IntPtr((long)raw);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(handlePointer);
        }
        return null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        IntPtr pointer;
        RuntimeMethodHandle method;
        System.ModuleHandle module = typeof(b.ThisModule).Module.ModuleHandle;
        // The pointer argument actually carries a metadata method token. It is resolved against
        // this module, so the token must belong to it.
        method = module.ResolveMethodHandle((int)(nint)methodToken);
        pointer = method.GetFunctionPointer();
        // Resolving the token yields the method's native entry point, which the caller uses as an
        // unmanaged function pointer.
        return (delegate*<void*>)pointer.ToPointer();
    }
}
