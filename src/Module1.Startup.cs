using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Module start-up and tear-down.
internal partial class Module1
{
    [FixedAddressValueType]
    internal static uint __native_dllmain_reason = uint.MaxValue;
    [FixedAddressValueType]
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    [FixedAddressValueType]
    internal static __enative_startup_state __native_startup_state;
    [FixedAddressValueType]
    internal static bool perProcessInitialized;
    [FixedAddressValueType]
    internal static bool nativeInitialized;
    [FixedAddressValueType]
    internal static bool moduleInitialized;
    [FixedAddressValueType]
    internal static int initializedDomainCount;
    [FixedAddressValueType]
    internal static bool cexitPending;
    // Mono cannot compile code that touches a pointer to a function pointer, the type of
    // __onexitbegin_app_domain and __onexitend_app_domain, so both exit lists keep their entries
    // as void* in these fields.
    [FixedAddressValueType]
    internal static unsafe void** __onexit_app_domain_first;
    [FixedAddressValueType]
    internal static unsafe void** __onexit_app_domain_last;
    [FixedAddressValueType]
    internal static unsafe void** __onexit_process_first;
    [FixedAddressValueType]
    internal static unsafe void** __onexit_process_last;
    [FixedAddressValueType]
    internal static ulong __exit_list_size_process;
    [FixedAddressValueType]
    internal static unsafe type_info* chaspTypeInfo;
    [FixedAddressValueType]
    internal static unsafe type_info* chaspFileTypeInfo;
    [FixedAddressValueType]
    internal static unsafe type_info* chaspLegacyTypeInfo;

    /// <summary>
    /// The LanguageSupport object is destroyed in finally, even when Initialize throws.
    /// </summary>
    static unsafe Module1()
    {
        b.LanguageSupport languageSupport;
        LanguageSupportConstruct(&languageSupport);
        try
        {
            Initialize(&languageSupport);
        }
        finally
        {
            LanguageSupportDestruct(&languageSupport);
        }
    }

    internal static unsafe void InitializeModule(b.LanguageSupport* self)
    {
        // Every state flag is reset before anything is built, so start-up begins from known
        // values.
        ResetExitCallbackRegistered();
        ResetExitCallbackInvoked();
        ResetDefaultDomain();
        ResetVtablesState();
        ResetPerProcessState();
        ResetPerAppDomainState();
        ResetNativeState();
        isDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
        fixed (b.HandleHolder* domain = &currentDomain)
        {
            HandleHolderConstruct(domain, AppDomain.CurrentDomain);
        }

        // Each stage stores its own failure message before it starts, so the message in place
        // names the stage that was running.
        GcRootAssign((GcRoot*)self, "The C++ module failed to load during vtable initialization.\n");
        vtablesState = b.Progress.State.Started;
        chaspTypeInfo = TypeInfoConstruct("class Chasp");
        chaspFileTypeInfo = TypeInfoConstruct("class ChaspFile");
        chaspLegacyTypeInfo = TypeInfoConstruct("class ChaspLegacy");
        // The type_info blocks are freed by the app-domain exit list, not the process one.
        RegisterExitCallback(ref __onexit_app_domain_first, ref __onexit_app_domain_last, ref __exit_list_size_app_domain, &TypeInfoRelease);
        vtablesState = b.Progress.State.Finished;

        GcRootAssign((GcRoot*)self, "The C++ module failed to load during native initialization.\n");
        nativeState = b.Progress.State.Started;
        if (NeedsInitialization())
        {
            TryRunInitializer();
        }
        nativeState = b.Progress.State.Finished;

        GcRootAssign((GcRoot*)self, "The C++ module failed to load during process initialization.\n");
        perProcessState = b.Progress.State.Started;
        // The module has no per-process initialisers to run.
        perProcessInitialized = true;
        perProcessState = b.Progress.State.Finished;

        GcRootAssign((GcRoot*)self, "The C++ module failed to load during appdomain initialization.\n");
        perAppDomainState = b.Progress.State.Started;
        perAppDomainState = b.Progress.State.Finished;

        RegisterUnloadEvents(self);
        // moduleInitialized is set last, so RunTerminator acts only on a module that finished
        // every stage.
        exitCallbackRegistered = 1;
        moduleInitialized = true;
    }

    internal static unsafe type_info* TypeInfoConstruct(string name)
    {
        // The class name is kept in the same allocation, right after the 16 bytes of the type_info.
        type_info* result = (type_info*)@new((ulong)name.Length + 17ul);
        // For example, "class Chasp" has 11 characters, so 16 + 11 + 1 for the NUL = 28 bytes.
        // Each character is narrowed to one byte, so names must be ASCII.
        sbyte* text = (sbyte*)result + 16;
        for (int i = 0; i < name.Length; i++)
        {
            text[i] = (sbyte)name[i];
        }
        text[name.Length] = 0;
        *(long*)result = 0L;
        *(sbyte**)((byte*)result + 8) = text;
        return result;
    }

    internal static unsafe void TypeInfoRelease()
    {
        // The pointers are nulled after the delete, so any later read finds null and not freed
        // blocks.
        delete(chaspTypeInfo);
        delete(chaspFileTypeInfo);
        delete(chaspLegacyTypeInfo);
        chaspTypeInfo = null;
        chaspFileTypeInfo = null;
        chaspLegacyTypeInfo = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNativeStartup()
    {
        // The key map is this module's native start-up.
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPerProcessInitializers()
    {
        return false;
    }

    internal static unsafe void RunInitializer()
    {
        __native_startup_state = __enative_startup_state.__initializing;
        MapImplInstance();
        __native_startup_state = __enative_startup_state.__initialized;
        nativeInitialized = true;
        cexitPending = true;
    }

    internal static unsafe void RunTerminator()
    {
        // Only a module that was entered has native state to tear down.
        if (moduleInitialized)
        {
            NativeExitCallback(null);
            moduleInitialized = false;
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void HandleHolderAssign(b.HandleHolder* self, object value)
    {
        // An empty slot gets a new GCHandle. Later assignments retarget the existing handle and do
        // not allocate another.
        if (0L == *(long*)self)
        {
            *(long*)self = (long)GCHandle.ToIntPtr(GCHandle.Alloc(value));
        }
        else
        {
            GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)self));
            handle.Target = value;
        }
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(ref __onexit_app_domain_first, ref __onexit_app_domain_last, ref __exit_list_size_app_domain);
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(ref __onexit_process_first, ref __onexit_process_last, ref __exit_list_size_process);
    }

    internal static unsafe void RunExitList(ref void** begin, ref void** end, ref ulong size)
    {
        // After the run the storage is freed and the fields are reset, so a second call does
        // nothing.
        void** first = begin;
        if (first != null)
        {
            // The last registered runs first.
            for (void** entry = end; entry != first; )
            {
                entry--;
                ((delegate*<void>)*entry)();
            }
            delete(first);
            begin = null;
            end = null;
            size = 0ul;
        }
    }

    internal static unsafe void RegisterExitCallback(ref void** begin, ref void** end, ref ulong size, delegate*<void> callback)
    {
        // For example, the first registration allocates 8 entries (64 bytes), the ninth grows the
        // list to 16, and the seventeenth to 32.
        ulong count = (ulong)(end - begin);
        if (count == size)
        {
            // A full list grows by its own size, from eight entries at first.
            ulong grown = size + (size != 0ul ? size : 8ul);
            void** list = (void**)@new(grown * 8ul);
            if (begin != null)
            {
                // Only the count entries in use are copied; later registrations fill the rest of
                // the block.
                memmove_s(list, grown * 8ul, begin, count * 8ul);
                delete(begin);
            }
            begin = list;
            end = list + count;
            size = grown;
        }
        *end = callback;
        end++;
    }
}
