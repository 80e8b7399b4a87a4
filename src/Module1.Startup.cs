/*
 * Module1's start and unload: the static constructor that the host's first call sets going, the
 * load sequence behind LanguageSupportInitialize, the at-exit lists it keeps and the lock object
 * that guards them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

using ATL;
using CrtImplementationDetails;

internal partial class Module1 {
	/// <summary>
	/// Counts the domains that have run the load sequence; LanguageSupportInitialize raises it,
	/// DomainUnload and CleanupAfterFailure lower it.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainCount;

	/// <summary>
	/// Capacity in entries of the per-process at-exit list, and its begin and end in EncodePointer
	/// form, as _initatexit_m sets them.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_m;

	[FixedAddressValueType]
	internal static unsafe void** __onexitbegin_m;

	[FixedAddressValueType]
	internal static unsafe void** __onexitend_m;

	/// <summary>
	/// Per-process start-up done, native start-up done, native start-up done by this start and
	/// native start-up initialized.
	/// </summary>
	[FixedAddressValueType]
	internal static bool perProcessDone;

	[FixedAddressValueType]
	internal static bool nativeDone;

	[FixedAddressValueType]
	internal static bool nativeDoneByStart;

	[FixedAddressValueType]
	internal static bool nativeInitialized;

	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// uint.MaxValue while no DllMain reason is recorded; no DllMain runs here.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __native_dllmain_reason = uint.MaxValue;

	/// <summary>
	/// The module's ATL COM block: constructed in the per-process stage, destroyed by
	/// DestroyAtlComModule from the per-process at-exit list.
	/// </summary>
	[FixedAddressValueType]
	internal static CAtlComModule atlComModule;

	/// <summary>
	/// The start: runs the load sequence on a LanguageSupport on the stack, and frees its message
	/// slot whether or not the load succeeded.
	/// </summary>
	[SecuritySafeCritical]
	static unsafe Module1()
	{
		LanguageSupport languageSupport;
		LanguageSupportConstruct(&languageSupport);
		try
		{
			LanguageSupportInitialize(&languageSupport);
		}
		finally
		{
			LanguageSupportDestruct(&languageSupport);
		}
	}

	/// <summary>
	/// The load sequence: resets the domain's state, starts the default domain when native
	/// start-up is due, runs the vtable, native, per-process and per-domain stages, each going
	/// from Started to Completed, and registers DomainUnload.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void RunLoadSequence(LanguageSupport* p)
	{
		ResetDomainInitialized();
		ResetDomainUninitialized();
		ResetIsDefaultDomain();
		ResetVtablesState();
		ResetNativeState();
		ResetPerProcessState();
		ResetPerDomainState();
		isDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();
		if (ShouldInitializeNative())
		{
			InitializeDefaultDomain(p);
		}
		// The vtables need no fix-up here.
		vtablesState = Progress.State.Started;
		vtablesState = Progress.State.Completed;
		nativeState = Progress.State.Started;
		if (HasNativeStartup() && __native_startup_state == __enative_startup_state.__uninitialized)
		{
			__native_startup_state = __enative_startup_state.__initializing;
			__native_startup_state = __enative_startup_state.__initialized;
			nativeDoneByStart = true;
			nativeDone = true;
			nativeInitialized = true;
		}
		nativeState = Progress.State.Completed;
		perProcessState = Progress.State.Started;
		if (HasPerProcessStartup() && !perProcessDone)
		{
			_initatexit_m();
			fixed (CAtlComModule* module = &atlComModule)
			{
				AtlComModuleConstruct(module);
			}
			RegisterExitHandler();
			perProcessDone = true;
		}
		perProcessState = Progress.State.Completed;
		perDomainState = Progress.State.Started;
		_initatexit_app_domain();
		perDomainState = Progress.State.Completed;
		domainInitialized = 1;
		RegisterUnloadEvents(p);
	}

	/// <summary>
	/// Whether the module has per-process and native start-up work; it has both.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasPerProcessStartup()
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasNativeStartup()
	{
		return true;
	}

	/// <summary>
	/// Runs KeepAliveCallback in the default domain, which is the current one.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void RunInDefaultDomain()
	{
		KeepAliveCallback(null);
	}

	/// <summary>
	/// Runs NativeExitCallback while the default domain still has per-process or native start-up
	/// done.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void UninitializeDefaultDomain()
	{
		if (perProcessDone || nativeDone)
		{
			NativeExitCallback(null);
		}
	}

	/// <summary>
	/// Runs the per-process at-exit list; RunExitList says how.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void _exit_callback()
	{
		fixed (void*** begin = &__onexitbegin_m, end = &__onexitend_m)
		{
			RunExitList(begin, end);
		}
	}

	/// <summary>
	/// Runs the per-domain at-exit list; RunExitList says how.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void _app_exit_callback()
	{
		fixed (void*** begin = &__onexitbegin_app_domain, end = &__onexitend_app_domain)
		{
			RunExitList(begin, end);
		}
	}

	/// <summary>
	/// Decodes an at-exit list, calls its functions last registered first, frees its block, clears
	/// both ends and gives back the lock reference taken when the list was made. A list that was
	/// never made, or is already freed, is left alone.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void RunExitList(void*** __ponexitbegin_e, void*** __ponexitend_e)
	{
		if (*__ponexitbegin_e == null)
		{
			return;
		}
		void** begin = (void**)DecodePointer(*__ponexitbegin_e);
		void** end = (void**)DecodePointer(*__ponexitend_e);
		while (end > begin)
		{
			end--;
			((delegate*<void>)*end)();
		}
		Marshal.FreeHGlobal((IntPtr)begin);
		*__ponexitbegin_e = null;
		*__ponexitend_e = null;
		FreeGlobalLock();
	}

	/// <summary>
	/// Adds func to the per-process at-exit list; returns 0 once it is stored, else -1.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int _atexit_m(delegate*<void> func)
	{
		fixed (uint* size = &__exit_list_size_m)
		fixed (void*** end = &__onexitend_m, begin = &__onexitbegin_m)
		{
			return _atexit_helper(func, size, end, begin);
		}
	}

	/// <summary>
	/// Destroys the module's ATL COM block; RegisterExitHandler puts it on the per-process list.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void DestroyAtlComModule()
	{
		fixed (CAtlComModule* module = &atlComModule)
		{
			AtlComModuleDestruct(module);
		}
	}

	/// <summary>
	/// Keeps value alive behind a new GCHandle whose value is stored in lockHandle.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void AllocLockHandle(object value)
	{
		lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	/// <summary>
	/// The lock object, or null when there is none.
	/// </summary>
	[SecuritySafeCritical]
	internal static object GetLockObject()
	{
		ValueType handle = GetLockHandle();
		return (handle == null) ? null : ((GCHandle)handle).Target;
	}

	/// <summary>
	/// Frees the lock's handle and clears lockHandle, so IsLockInitialized gives false.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void FreeLockHandle()
	{
		((GCHandle)GetLockHandle()).Free();
		lockHandle = null;
	}
}
