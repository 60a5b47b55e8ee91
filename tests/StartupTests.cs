using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class StartupTests
{
    [Fact]
    public void FirstUseStartsTheModule()
    {
        Assert.True(Module1.IsInitialized());
        Assert.Equal(b.Progress.State.Finished, Module1.vtablesState);
        Assert.Equal(b.Progress.State.Finished, Module1.nativeState);
        Assert.Equal(b.Progress.State.Finished, Module1.perProcessState);
        Assert.Equal(b.Progress.State.Finished, Module1.perAppDomainState);
        Assert.Equal(1, Module1.initializedDomainCount);
        Assert.Equal(1, Module1.exitCallbackRegistered);
        Assert.Equal(__enative_startup_state.__initialized, Module1.__native_startup_state);
        Assert.NotEqual(0ul, (ulong)Module1.keyMap);
        Assert.False(Module1.NeedsInitialization());
        fixed (b.HandleHolder* domain = &Module1.currentDomain)
        {
            Assert.Same(AppDomain.CurrentDomain, ((GCHandle)Module1.HandleHolderGet(domain)).Target);
        }
    }

    [Fact]
    public void UnloadTearsDownOnceAndTheModuleStartsAgain()
    {
        InDomain(AppDomain.CurrentDomain.BaseDirectory, InDomainTearDownAndRestart);
    }

    [Fact]
    public void MissingNativeHalfFailsTheLoadWithThePhaseMessage()
    {
        string directory = Path.Combine(Path.GetTempPath(), "module1-no-native-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        try
        {
            foreach (string assembly in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(assembly, Path.Combine(directory, Path.GetFileName(assembly)));
            }
            InDomain(directory, InDomainLoadFails);
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void FailureDuringCleanupCarriesBothExceptions()
    {
        InDomain(AppDomain.CurrentDomain.BaseDirectory, InDomainCleanupFails);
    }

    [Fact]
    public void MethodTokenResolvesToTheMethodsEntryPoint()
    {
        MethodInfo method = typeof(Module1).GetMethod("Succeeded", BindingFlags.NonPublic | BindingFlags.Static);
        delegate*<void*> pointer = Module1.ResolveFunctionPointer((delegate*<void*>)(nint)method.MetadataToken);
        Assert.Equal(method.MethodHandle.GetFunctionPointer(), (IntPtr)pointer);
        Assert.True(((delegate*<int, bool>)pointer)(0));
    }

    [Fact]
    public void ManagedStartIsSafeOutsideProcessAttachAndDetach()
    {
        uint dllMain = Module1.__native_dllmain_reason, vcclrit = Module1.__native_vcclrit_reason;
        try
        {
            Assert.True(Module1.CanInitializeManaged());
            Module1.__native_dllmain_reason = 1u;
            Assert.False(Module1.CanInitializeManaged());
            Assert.False(Module1.TryRunInitializer());
            Assert.False(Module1.TryRunTerminator());
            Module1.__native_dllmain_reason = 0u;
            Assert.False(Module1.CanInitializeManaged());
            Module1.__native_dllmain_reason = 2u;
            Assert.True(Module1.CanInitializeManaged());
            Module1.__native_dllmain_reason = 1u;
            Module1.__native_vcclrit_reason = 1u;
            Assert.True(Module1.CanInitializeManaged());
        }
        finally
        {
            Module1.__native_dllmain_reason = dllMain;
            Module1.__native_vcclrit_reason = vcclrit;
        }
        Assert.True(Module1.IsInitialized());
    }

    [Fact]
    public void NativeStartIsNeededOnlyBeforeItBegins()
    {
        Assert.False(Module1.NeedsInitialization());
        Module1.nativeInitialized = false;
        try
        {
            Assert.False(Module1.NeedsInitialization());
            Module1.__native_startup_state = __enative_startup_state.__uninitialized;
            Assert.True(Module1.NeedsInitialization());
        }
        finally
        {
            Module1.nativeInitialized = true;
            Module1.__native_startup_state = __enative_startup_state.__initialized;
        }
    }

    private static void InDomain(string directory, CrossAppDomainDelegate test)
    {
        AppDomainSetup setup = new AppDomainSetup { ApplicationBase = directory };
        AppDomain domain = AppDomain.CreateDomain("isolated module", null, setup);
        try
        {
            domain.DoCallBack(test);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static void InDomainTearDownAndRestart()
    {
        Assert.True(Module1.IsInitialized());
        Module1.OnDomainUnload(null, EventArgs.Empty);
        Assert.False(Module1.IsInitialized());
        Assert.Equal(0, Module1.initializedDomainCount);
        Assert.Equal(0ul, (ulong)Module1.keyMap);
        Assert.Equal(0ul, (ulong)Module1.chaspTypeInfo);
        Assert.True(Module1.NeedsInitialization());
        Module1.OnDomainUnload(null, EventArgs.Empty);
        Assert.Equal(0, Module1.initializedDomainCount);

        b.LanguageSupport languageSupport;
        Module1.LanguageSupportConstruct(&languageSupport);
        Module1.Initialize(&languageSupport);
        Module1.LanguageSupportDestruct(&languageSupport);
        Assert.True(Module1.IsInitialized());
        Chasp hasp;
        ChaspFeature feature;
        Module1.FeatureConstruct(&feature, 0x51u);
        Module1.HaspConstruct(&hasp, &feature);
        Assert.True(Module1.MapContainsHandle((ChaspHandle*)((byte*)&hasp + 8)));
        Module1.HaspDestruct(&hasp);
    }

    private static void InDomainLoadFails()
    {
        TypeInitializationException error = Assert.Throws<TypeInitializationException>(() => Module1.IsInitialized());
        b.ModuleLoadException load = Assert.IsType<b.ModuleLoadException>(error.InnerException);
        Assert.Equal("The C++ module failed to load during vtable initialization.\n", load.Message);
        Assert.IsType<DllNotFoundException>(load.InnerException);
    }

    private static bool thrown;

    private static void ThrowOnce()
    {
        if (!thrown)
        {
            thrown = true;
            throw new InvalidOperationException("exit callback");
        }
    }

    private static void InDomainCleanupFails()
    {
        Assert.True(Module1.IsInitialized());
        Module1.RegisterExitCallback(ref Module1.__onexit_app_domain_first, ref Module1.__onexit_app_domain_last, ref Module1.__exit_list_size_app_domain, &ThrowOnce);
        b.LanguageSupport languageSupport;
        Module1.LanguageSupportConstruct(&languageSupport);
        Exception first = new TimeoutException("first");
        b.ModuleLoadException error = null;
        try
        {
            Module1.Cleanup(&languageSupport, first);
        }
        catch (b.ModuleLoadException exception)
        {
            error = exception;
        }
        Module1.LanguageSupportDestruct(&languageSupport);
        Assert.Same(first, error.InnerException);
        Assert.Equal("exit callback", Assert.IsType<InvalidOperationException>(error.NestedException).Message);
    }
}
