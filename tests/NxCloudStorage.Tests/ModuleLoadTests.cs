/*
 * Drives the module's load and unload lifecycle by calling its static constructor, domain-unload
 * handler, uninitializer and exit-list helper directly. Each test then checks the shared statics
 * these leave behind: domain count, startup states, encoded exit lists, lock count and the ATL
 * module's first field. Since every test touches these statics, the collection turns off parallel
 * runs. Each test starts with Reload, and those that unload the module leave it loaded again.
 * s_calls records the order in which exit functions run.
 */
using System;
using System.Threading;
using CrtImplementationDetails;
using Xunit;

[CollectionDefinition("module state", DisableParallelization = true)]
public class ModuleState
{
}

[Collection("module state")]
public unsafe class ModuleLoadTests
{
	private static string s_calls = "";
	private static bool s_thrown;

	private static int AtlSize
	{
		get
		{
			// The first int of the ATL module reads 40 while the module is loaded and 0 after
			// uninitialization.
			fixed (ATL.CAtlComModule* module = &Module1.atlComModule)
			{
				return *(int*)module;
			}
		}
	}

	private static void DomainExit() => s_calls += "domain ";

	private static void ProcessExit() => s_calls += "process(atl " + AtlSize + ") ";

	private static void ThrowOnce()
	{
		if (!s_thrown)
		{
			s_thrown = true;
			throw new InvalidOperationException("exit function");
		}
	}

	private static void Nothing()
	{
	}

	/// <summary>
	/// Unloads the module and starts it again through its own static constructor.
	/// </summary>
	private static void Reload()
	{
		// The module is unloaded first so the type initializer finds it unloaded and performs a
		// full start.
		Module1.DomainUnload(null, EventArgs.Empty);
		typeof(Module1).TypeInitializer.Invoke(null, null);
	}

	private static int AddDomainExit(delegate*<void> func)
	{
		// The size and both encoded list ends are passed by address so the helper can grow and
		// move the per-domain list.
		fixed (uint* size = &Module1.__exit_list_size_app_domain)
		fixed (void*** end = &Module1.__onexitend_app_domain, begin = &Module1.__onexitbegin_app_domain)
		{
			return Module1._atexit_helper(func, size, end, begin);
		}
	}

	[Fact]
	public void StartLoadsTheModuleAndTheUninitializerUnloadsItOnce()
	{
		Reload();
		Assert.Equal(1, Module1.domainCount);
		Assert.All(new[] { Module1.vtablesState, Module1.nativeState, Module1.perProcessState, Module1.perDomainState }, state => Assert.Equal(Progress.State.Completed, state));
		Assert.Equal(1, Module1.domainInitialized);
		Assert.True(Module1.__onexitbegin_m != null && Module1.__onexitend_m != null && Module1.__onexitbegin_app_domain != null);
		Assert.Equal(32U, Module1.__exit_list_size_m);
		Assert.Equal(2, Module1.lockRefCount);
		Assert.True(Module1.IsLockInitialized());
		Assert.Equal(40, AtlSize);
		Assert.False(Module1.ShouldInitializeNative());
		s_calls = "";
		// Uninitialize runs domain exits before process exits, and the ATL module still reports 40
		// when the process exit runs.
		Assert.Equal(0, AddDomainExit(&DomainExit));
		Assert.Equal(0, Module1._atexit_m(&ProcessExit));

		ModuleUninitializer._ModuleUninitializer.Uninitialize(null, EventArgs.Empty);
		Assert.Equal("domain process(atl 40) ", s_calls);
		Assert.Equal(0, AtlSize);
		Assert.Equal(0, Module1.domainCount);
		Assert.False(Module1.perProcessDone || Module1.nativeDone || Module1.nativeDoneByStart);
		Assert.Equal(__enative_startup_state.__uninitialized, Module1.__native_startup_state);
		Assert.True(Module1.__onexitbegin_m == null && Module1.__onexitend_m == null && Module1.__onexitbegin_app_domain == null && Module1.__onexitend_app_domain == null);
		Assert.Equal(0, Module1.lockRefCount);
		Assert.False(Module1.IsLockInitialized());
		Assert.True(Module1.ShouldInitializeNative());
		// A second DomainUnload after full uninitialization changes nothing: the count stays 0 and
		// no exit function runs again.
		Module1.DomainUnload(null, EventArgs.Empty);
		Assert.Equal(0, Module1.domainCount);
		Assert.Equal("domain process(atl 40) ", s_calls);
		typeof(Module1).TypeInitializer.Invoke(null, null);
	}

	[Fact]
	public void AtExitHelperGrowsAFullBlockAndRefusesWithoutFunctionOrLock()
	{
		Reload();
		uint size = 32;
		// The helper expects the list ends in encoded form, so begin is encoded here and decoded
		// later to walk the entries.
		void** begin = (void**)Module1.EncodePointer((void*)System.Runtime.InteropServices.Marshal.AllocHGlobal(128));
		void** end = begin;
		// Entries are 8 bytes here, so the 128-byte block is full at 16 and grows on the 17th.
		for (int n = 1; n <= 33; n++)
		{
			Assert.Equal(0, Module1._atexit_helper(&Nothing, &size, &end, &begin));
			// The size doubles from 32 to 64 on the 17th entry and from 64 to 128 on the 33rd.
			Assert.Equal(n <= 16 ? 32U : n <= 32 ? 64U : 128U, size);
		}
		void** first = (void**)Module1.DecodePointer(begin);
		void** last = (void**)Module1.DecodePointer(end);
		Assert.Equal(33, last - first);
		for (void** entry = first; entry < last; entry++)
		{
			Assert.True(*entry == (void*)(delegate*<void>)&Nothing);
		}
		// A null function and a null lock handle both return -1 without adding an entry, so the
		// count stays at 33.
		Assert.Equal(-1, Module1._atexit_helper(null, &size, &end, &begin));
		void* lockHandle = Module1.lockHandle;
		Module1.lockHandle = null;
		Assert.Equal(-1, Module1._atexit_helper(&Nothing, &size, &end, &begin));
		Module1.lockHandle = lockHandle;
		Assert.Equal(33, (void**)Module1.DecodePointer(end) - (void**)Module1.DecodePointer(begin));
	}

	[Fact]
	public void LoadFailureRestoresTheCountAndNamesItsStage()
	{
		Reload();
		// With the module unloaded and the uninitializer cleared, registering for unload events
		// fails with NullReferenceException. The load exception names that stage, and the domain
		// count and lock are rolled back.
		Module1.DomainUnload(null, EventArgs.Empty);
		ModuleUninitializer uninitializer = ModuleUninitializer._ModuleUninitializer;
		ModuleUninitializer._ModuleUninitializer = null;
		LanguageSupport support;
		LanguageSupport* p = Module1.LanguageSupportConstruct(&support);
		try
		{
			ModuleLoadException ex = Assert.Throws<ModuleLoadException>(() => Module1.LanguageSupportInitialize(p));
			Assert.Equal("The C++ module failed to load during registration for the unload events.\n", ex.Message);
			Assert.IsType<NullReferenceException>(ex.InnerException);
			Assert.Equal(0, Module1.domainCount);
			Assert.False(Module1.IsLockInitialized());
		}
		finally
		{
			// Restoring in finally keeps later tests working even when an assertion fails.
			ModuleUninitializer._ModuleUninitializer = uninitializer;
			Module1.LanguageSupportDestruct(p);
		}
		typeof(Module1).TypeInitializer.Invoke(null, null);
	}

	[Fact]
	public void FailedCleanupCarriesBothFailures()
	{
		Reload();
		// The count is raised by hand to 2, and the failure cleanup brings it back to 1. ThrowOnce
		// fails during cleanup, so the handler exception carries the load failure as inner and the
		// exit failure as nested.
		Interlocked.Increment(ref Module1.domainCount);
		s_thrown = false;
		Assert.Equal(0, AddDomainExit(&ThrowOnce));
		Exception load = new TimeoutException();
		ModuleLoadExceptionHandlerException ex = Assert.Throws<ModuleLoadExceptionHandlerException>(() => Module1.CleanupAfterFailure(null, load));
		Assert.Same(load, ex.InnerException);
		Assert.Equal("exit function", ex.NestedException.Message);
		Assert.Equal(1, Module1.domainCount);
		Reload();
	}
}
