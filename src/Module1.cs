/*
 * Lets a native host create and drive managed cloud-storage connectors through raw pointers to
 * native objects. Each native object keeps its managed objects (connector, sign-in panel, delegate
 * proxy, regex, message text) behind GCHandles whose value sits in an int slot. For each slot the
 * Alloc, Set, Get and Free helpers must run in that order. NxCloudStorageCreate builds the
 * per-service native object, and the Storage* methods then read and write its connected flag, last
 * result and error strings at fixed byte offsets. The rest runs module startup and shutdown: a
 * reference-counted global lock guards encoded at-exit lists, LanguageSupportInitialize raises the
 * counter domainCount, and DomainUnload or CleanupAfterFailure lower it again.
 */
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Security;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using ATL;
using CrtImplementationDetails;
using NxCloud.Authentication;
using System.Text.RegularExpressions;
using std;
using msclr.delegate_map.@internal;
using NxCloud.SkyDrive;
using NxCloud.GoogleDrive;
using NxCloud.Base;

internal partial class Module1 {
	/// <summary>
	/// Set to 1 by DomainUnload through Interlocked.Exchange, so only the first unload of this
	/// domain does the exit work. ResetDomainUninitialized returns it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUninitialized;

	/// <summary>
	/// These four progress fields start a stage as NotStarted; of the code here, only the Reset
	/// helpers write them.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State vtablesState;

	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	[FixedAddressValueType]
	internal static Progress.State nativeState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so a domain whose startup never completed skips
	/// the exit callbacks.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainInitialized;

	[FixedAddressValueType]
	internal static Progress.State perProcessState;

	[FixedAddressValueType]
	internal static Progress.State perDomainState;

	/// <summary>
	/// Capacity of the per-domain at-exit list counted in entries, not bytes;
	/// _initatexit_app_domain sets it to 32 for its 128-byte block, four bytes per entry.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin and end of the per-domain at-exit list are kept only in EncodePointer form. Every
	/// reader must pass them through DecodePointer first, as _atexit_helper does.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void** __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe void** __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the global lock object, or null. GetLockHandle turns it back into a
	/// GCHandle, and SetLockObject clears it before handing the new object to AllocLockHandle.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Number of AllocGlobalLock calls not yet matched by FreeGlobalLock; when ReleaseLockRef
	/// brings it to 0 it calls FreeLockHandle.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// EncodePointer and DecodePointer are used as a pair: every at-exit list pointer is stored
	/// encoded and decoded on each read, so storing a raw pointer in those fields would be misread
	/// on the next decode.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public static extern unsafe void* DecodePointer(void* Ptr);

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* EncodePointer(void* Ptr);

	/// <summary>
	/// ThisCall imports pass the native object they work on as their first parameter, which is why
	/// each string helper below takes the string pointer first.
	/// </summary>
	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringAssign", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringAssign(CString* p0, char* p1);

	/// <summary>
	/// Supplies the string manager that the StringConstruct and SimpleStringConstruct overloads
	/// take as their last argument.
	/// </summary>
	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "AfxGetStringManager", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe IAtlStringMgr* AfxGetStringManager();

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringConstruct", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ag* SimpleStringConstruct(ag* p0, IAtlStringMgr* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringDestruct", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SimpleStringDestruct(
		ag* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringDestruct", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void StringDestruct(CString* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringAssignString", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringAssign(CString* p0, CString* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringGetString", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* SimpleStringGetString(ag* p0);

	/// <summary>
	/// U1 makes the return a one-byte native bool; the default four-byte BOOL marshalling would
	/// read the wrong width.
	/// </summary>
	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringIsEmpty", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern unsafe bool SimpleStringIsEmpty(ag* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DeleteArray", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteArray(void* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "delete", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "AfxGetModuleState", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe AFX_MODULE_STATE* AfxGetModuleState();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe HINSTANCE__* GetModuleInstance();

	[DllImport("nxnative", CallingConvention = 
		CallingConvention.ThisCall, EntryPoint = "StringCompare", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int StringCompare(CString* p0, char* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringFind", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int StringFind(CString* p0, char* p1, int p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringLeft", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringLeft(CString* p0, CString* p1, int p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringRight", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringRight(CString* p0, CString* p1, int p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringLoadString", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int StringLoadString(CString* p0, HINSTANCE__* p1, uint p2, ushort p3);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringConstructTextMgr", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe CString* StringConstruct(CString* p0, char* p1, IAtlStringMgr* p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AllocateArray", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* AllocateArray(uint p0);

	/// <summary>
	/// Returned as one UTF-16 code unit, so PathIsRoot can compare it directly with character
	/// literals.
	/// </summary>
	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringGetAt", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U2)]
	internal static extern unsafe char SimpleStringGetAt(ag* p0, int p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "_com_issue_error", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _com_issue_error(int p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringReleaseBuffer", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void SimpleStringReleaseBuffer(ag* p0, int p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "FindClose", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int FindClose(void* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "FindFirstFileW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* FindFirstFileW(char* p0, _WIN32_FIND_DATAW* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "PathIsUNCW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int PathIsUNCW(char* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringConstructTextLengthMgr", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe CString* StringConstruct(
		CString* p0, 
		char* p1, 
		int p2, 
		IAtlStringMgr* p3);

	/// <summary>
	/// ReleaseDC, GetDeviceCaps and GetDC are used together in StorageInitAuthPanel, where each
	/// device context is released right after one capability read.
	/// </summary>
	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "ReleaseDC", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetDeviceCaps", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetDeviceCaps(HDC__* p0, int p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetDC", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe HDC__* GetDC(HWND__* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "DeleteFileW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DeleteFileW(char* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "PathMatchSpecW", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int PathMatchSpecW(
		char* p0, 
		char* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "PathRemoveFileSpecW", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int PathRemoveFileSpecW(
		char* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringAsSimpleString", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe aw* StringAsSimpleString(CString* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringConstructMgr", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe CString* StringConstruct(CString* p0, IAtlStringMgr* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringPreallocate", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SimpleStringPreallocate(ag* p0, int p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcsnlen", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe uint wcsnlen(char* p0, uint p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringAppend", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringAppend(CString* p0, char* p1);

	/// <summary>
	/// Char overloads are marshalled as U2 so each passes exactly one UTF-16 code unit to the
	/// native side.
	/// </summary>
	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringFindChar", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int StringFind(
		CString* p0, 
		[MarshalAs(UnmanagedType.U2)] char p1, 
		int p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringReplace", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int StringReplace(
		CString* p0, 
		[MarshalAs(UnmanagedType.U2)] char p1, 
		[MarshalAs(UnmanagedType.U2)] char p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "InternetSetOptionW", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int InternetSetOptionW(void* p0, uint p1, void* p2, uint p3);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringConstruct", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe CString* StringConstruct(CString* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "AfxGetLangId", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern ushort AfxGetLangId();

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "AfxThrowInvalidArgException", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void AfxThrowInvalidArgException();

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringEmpty", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SimpleStringEmpty(ag* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringGetLength", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int SimpleStringGetLength(ag* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringGetBuffer", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe char* SimpleStringGetBuffer(ag* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "SimpleStringGetBufferOfLength", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe char* SimpleStringGetBufferOfLength(ag* p0, int p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringConstructText", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringConstruct(CString* p0, char* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "AfxThrowMemoryException", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void AfxThrowMemoryException();

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "AfxThrowOleException", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowOleException(int p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memcpy_s", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringConstructString", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringConstruct(CString* p0, CString* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "new", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(uint p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "StringAssignAnsi", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe CString* StringAssign(CString* p0, sbyte* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "AtlComModuleConstruct", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe CAtlComModule* AtlComModuleConstruct(CAtlComModule* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "AtlComModuleDestruct", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void AtlComModuleDestruct(CAtlComModule* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void AtlComModuleTerm(CAtlComModule* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.ThisCall, EntryPoint = "LocaleIdConstruct", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe locale.id* LocaleIdConstruct(locale.id* p0, uint p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "LocalFree", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* LocalFree(void* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxQueryExceptionSize", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxDetectRethrow", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "_CxxThrowException", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxExceptionFilter", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void free(void* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memmove", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ThrowLengthError", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowLengthError(sbyte* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ThrowOutOfRange", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe void ThrowOutOfRange(sbyte* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ThrowBadAlloc", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ThrowBadAlloc();

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSystemErrorText", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern unsafe sbyte* GetSystemErrorText(int p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetGenericErrorText", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* GetGenericErrorText(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_amsg_exit", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("nxnative", CallingConvention = CallingConvention.StdCall, EntryPoint = "Sleep", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_cexit", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void _cexit();

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__FrameUnwindFilter", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("nxnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "terminate", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Replaces the target of the GCHandle whose value is stored as an int in the first four bytes
	/// at p. The handle must already exist from AllocStorageHandle, because converting a zero value
	/// back to a GCHandle throws. Returns p so calls can be chained.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe h* SetStorage(h* p, ICloudStorage t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		h* result = p;
		return result;
	}

	/// <summary>
	/// Reads the connector back. It returns null if only AllocStorageHandle has run, since the
	/// handle starts with a null target, and the cast throws if the slot holds some other managed
	/// type.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe ICloudStorage GetStorage(h* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (ICloudStorage)gCHandle.Target;
	}

	/// <summary>
	/// Reads the same kind of slot as GetAuthPanelTarget; both return the panel stored by
	/// SetAuthPanel.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe OAuthWinformsPanel GetAuthPanel(i* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (OAuthWinformsPanel)gCHandle.Target;
	}

	/// <summary>
	/// Returns the object stored by SetAntiFreeze, or null if the handle was allocated but never
	/// set.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe NxAntiFreeze GetAntiFreeze(j* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxAntiFreeze)gCHandle.Target;
	}

	/// <summary>
	/// Lazily creates the delegate proxy. Its handle slot sits four bytes past p; a proxy bound to
	/// pNativeTarget is built only while that slot's target is null, so later calls get the same
	/// instance. AllocDelegateProxyHandle must have filled the slot first.
	/// </summary>
	internal static unsafe CNxStorageBase.delegate_proxy_type GetDelegateProxy(delegate_proxy_factory* p,
		CNxStorageBase* pNativeTarget)
	{
		// Offset 4 is the delegate-proxy slot; the four bytes at p itself are not touched here.
		delegate_proxy_factory* p2 = (delegate_proxy_factory*)((int)p + 4);
		if (GetDelegateProxyTarget((m*)p2) == null)
		{
			SetDelegateProxy((m*)p2, new CNxStorageBase.delegate_proxy_type(pNativeTarget));
		}
		// Read back from the handle on both paths, so the caller always gets what the slot holds
		// now.
		return GetDelegateProxyTarget((m*)p2);
	}

	/// <summary>
	/// Creates a normal GCHandle with a null target and writes its value into the slot as a 32-bit
	/// int. This must precede SetBoxDrive and GetBoxDrive, and FreeBoxDriveHandle must balance it
	/// or the handle stays allocated.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe l* AllocBoxDriveHandle(l* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		l* result = p;
		return result;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot, so any later Get or Free on it fails when converting
	/// the zero value instead of reaching a freed handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeBoxDriveHandle(l* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Points the existing handle at the Box connector; whatever target it held before is released
	/// by the handle and no longer kept alive through this slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe l* SetBoxDrive(l* p, NxCloud.Box.BoxDrive t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		l* result = p;
		return result;
	}

	/// <summary>
	/// GetBoxDrive and GetBoxDriveTarget read the slot in the same way and return the same object.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe NxCloud.Box.BoxDrive GetBoxDrive(l* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.Box.BoxDrive)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe NxCloud.Box.BoxDrive GetBoxDriveTarget(l* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.Box.BoxDrive)gCHandle.Target;
	}

	/// <summary>
	/// Stores a proxy in a slot that callers have already offset by four bytes, as GetDelegateProxy
	/// does.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe m* SetDelegateProxy(m* p, CNxStorageBase.delegate_proxy_type t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		m* result = p;
		return result;
	}

	/// <summary>
	/// Returns null while the slot's handle has no target, which is the test GetDelegateProxy uses
	/// to decide whether to create a proxy.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CNxStorageBase.delegate_proxy_type GetDelegateProxyTarget(m* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CNxStorageBase.delegate_proxy_type)gCHandle.Target;
	}

	/// <summary>
	/// These three bodies are empty, so dumping, validity checks and archive serialization of these
	/// objects have no effect.
	/// </summary>
	internal static unsafe void DumpObject(CObject* p, CDumpContext* dc)
	{
	}

	internal static unsafe void AssertObjectValid(CObject* p)
	{
	}

	internal static unsafe void SerializeObject(CObject* p, CArchive* ar)
	{
	}

	/// <summary>
	/// Used as the unwind deleter in NxCloudStorageCreate; it returns the raw block from
	/// AllocateStorage through the native delete and runs no destructor.
	/// </summary>
	internal static unsafe void DeleteNative(void* p)
	{
		delete(p);
	}

	/// <summary>
	/// The Google Drive slot follows the same allocate, set, get, free order as the other connector
	/// slots, with the handle value held as a 32-bit int.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe ai* AllocGoogleDriveHandle(ai* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		ai* result = p;
		return result;
	}

	/// <summary>
	/// After this the slot is 0, and AllocGoogleDriveHandle must run again before SetGoogleDrive
	/// can use it.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeGoogleDriveHandle(ai* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// The slot must hold a live handle; the Google Drive object becomes its target and is kept
	/// alive by it.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ai* SetGoogleDrive(ai* p, GoogleDrive t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		ai* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe GoogleDrive GetGoogleDrive(ai* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (GoogleDrive)gCHandle.Target;
	}

	/// <summary>
	/// Same read as GetGoogleDrive; both give null before SetGoogleDrive.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe GoogleDrive GetGoogleDriveTarget(ai* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (GoogleDrive)gCHandle.Target;
	}

	/// <summary>
	/// HiDrive slot: allocated with a null target, filled by SetHiDrive, read by either getter,
	/// released by FreeHiDriveHandle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe aj* AllocHiDriveHandle(aj* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		aj* result = p;
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeHiDriveHandle(aj* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Keeps the HiDrive object alive through the handle until the target is replaced or the handle
	/// is freed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe aj* SetHiDrive(aj* p, NxCloud.HiDrive.HiDrive t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		aj* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe NxCloud.HiDrive.HiDrive GetHiDrive(aj* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.HiDrive.HiDrive)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe NxCloud.HiDrive.HiDrive GetHiDriveTarget(aj* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.HiDrive.HiDrive)gCHandle.Target;
	}

	/// <summary>
	/// SkyDrive slot: same four-step use as the other connector slots.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe al* AllocSkyDriveHandle(al* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		al* result = p;
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeSkyDriveHandle(al* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Keeps the SkyDrive object alive through the handle until it is replaced or the handle is
	/// freed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe al* SetSkyDrive(al* p, SkyDrive t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		al* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe SkyDrive GetSkyDrive(al* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (SkyDrive)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe SkyDrive GetSkyDriveTarget(al* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (SkyDrive)gCHandle.Target;
	}

	/// <summary>
	/// Closes the connector only while the connected flag at offset 8 is nonzero. The flag is
	/// cleared before Close is called, so a repeated call, or one after Close throws, does nothing
	/// more. The connector is read from the storage slot at offset 60.
	/// </summary>
	internal static unsafe void StorageClose(CNxStorageBase* p)
	{
		bool flag = *(int*)((byte*)p + 8) != 0;
		if (flag)
		{
			*(int*)((byte*)p + 8) = 0;
			((ICloudBase)GetStorage((h*)((byte*)p + 60))).Close();
		}
	}

	/// <summary>
	/// Copies the flag at offset 8 as is: 0 until StorageOnConnected sets it to 1, and 0 again
	/// after StorageClose.
	/// </summary>
	internal static unsafe void StorageIsConnected(CNxStorageBase* p, int* fIsConnected)
	{
		*fIsConnected = *(int*)((byte*)p + 8);
	}

	/// <summary>
	/// Asks StorageGetFolderItems for the folder's items. A return of 0 counts as failure here: the
	/// fixed code is stored as the last result at offset 12 and thrown inside a Win32Exception. The
	/// collection that is filled in is not used afterwards.
	/// </summary>
	internal static unsafe void StorageCheckFolder(CNxStorageBase* p, char* pszFolder)
	{
		ICloudStorageItemCollection i = null;
		int num = StorageGetFolderItems(p, pszFolder, ref i);
		bool flag = num == 0;
		if (flag)
		{
			*(int*)((byte*)p + 12) = -2147287037;
			throw new Win32Exception(-2147287037);
		}
	}

	/// <summary>
	/// Copies the message string at offset 16 into the caller's string and always returns 0; the
	/// source string at offset 20 is not returned.
	/// </summary>
	internal static unsafe int StorageGetErrorText(CNxStorageBase* p, CString* strErrorText)
	{
		StringAssign(strErrorText, (CString*)((byte*)p + 16));
		return 0;
	}

	/// <summary>
	/// Returns the code at offset 12 as left by StorageSetError, StorageThrowError, a failed
	/// StorageCheckFolder or the login stubs; StorageClearError sets it to 0.
	/// </summary>
	internal static unsafe int StorageGetLastResult(CNxStorageBase* p)
	{
		return *(int*)((byte*)p + 12);
	}

	/// <summary>
	/// Keeps the first failure: the result at offset 12 is replaced only while it is non-negative.
	/// Example: after a stored -5, a call with 7 leaves -5; after a cleared 0, a call with 7 stores
	/// 7. The message at offset 16 and the source at offset 20 are always replaced.
	/// </summary>
	internal static unsafe void StorageSetError(CNxStorageBase* p, int hResult, char* pszErrorMessage, char* pszErrorSource)
	{
		bool flag = *(int*)((byte*)p + 12) >= 0;
		if (flag)
		{
			*(int*)((byte*)p + 12) = hResult;
		}
		StringAssign((CString*)((byte*)p + 16), pszErrorMessage);
		StringAssign((CString*)((byte*)p + 20), pszErrorSource);
	}

	/// <summary>
	/// Resets the result to 0 and empties both strings, which lets the next StorageSetError store
	/// its code again.
	/// </summary>
	internal static unsafe void StorageClearError(CNxStorageBase* p)
	{
		*(int*)((byte*)p + 12) = 0;
		SimpleStringEmpty((ag*)((byte*)p + 16));
		SimpleStringEmpty((ag*)((byte*)p + 20));
	}

	/// <summary>
	/// Sizes the sign-in panel by the parent's screen DPI and then parents it to that window. Below
	/// 120 it stays at 800 by 600 with zoom 1; from 120 it is 1000 by 750 with zoom 2, from 144 it
	/// is 1200 by 900 with zoom 3, and from 192 it is 1400 by 1000 with zoom 4. Example: a DPI of
	/// 144 fails the 192 test, passes the 144 test and gets 1200 by 900.
	/// </summary>
	internal static unsafe void StorageInitAuthPanel(CNxStorageBase* p, HWND__* hWndParent)
	{
		// The panel's handle slot is 64 bytes into the object; the pointer is only passed on as
		// that slot.
		CNxStorageBase* ptr = (CNxStorageBase*)((byte*)p + 64);
		GetAuthPanelTarget((i*)ptr).ZoomOps = 1;
		GetAuthPanelTarget((i*)ptr).Width = 800;
		GetAuthPanelTarget((i*)ptr).Height = 600;
		// The device context is released right after the one capability read, before any panel
		// property is changed.
		HDC__* ptr2 = GetDC(hWndParent);
		int deviceCaps = GetDeviceCaps(ptr2, 88);
		ReleaseDC(hWndParent, ptr2);
		// Thresholds are tested from the largest down, so each value falls into the highest band
		// it reaches.
		bool flag = deviceCaps >= 192;
		if (flag)
		{
			GetAuthPanelTarget((i*)ptr).Width = 1400;
			GetAuthPanelTarget((i*)ptr).Height = 1000;
			GetAuthPanelTarget((i*)ptr).ZoomOps = 4;
		}
		else
		{
			bool flag2 = deviceCaps >= 144;
			if (flag2)
			{
				GetAuthPanelTarget((i*)ptr).Width = 1200;
				GetAuthPanelTarget((i*)ptr).Height = 900;
				GetAuthPanelTarget((i*)ptr).ZoomOps = 3;
			}
			else
			{
				bool flag3 = deviceCaps >= 120;
				if (flag3)
				{
					GetAuthPanelTarget((i*)ptr).Width = 1000;
					GetAuthPanelTarget((i*)ptr).Height = 750;
					GetAuthPanelTarget((i*)ptr).ZoomOps = 2;
				}
			}
		}
		// The parent is assigned last, after size and zoom have their final values.
		IntPtr value = (IntPtr)(void*)hWndParent;
		GetAuthPanelTarget((i*)ptr).Parent = NativeWindow.FromHandle(value);
	}

	/// <summary>
	/// Records hResult as the last result and throws it. Unlike StorageSetError, it overwrites any
	/// earlier failure.
	/// </summary>
	internal static unsafe void StorageThrowError(CNxStorageBase* p, int hResult)
	{
		*(int*)((byte*)p + 12) = hResult;
		throw new Win32Exception(hResult);
	}

	/// <summary>
	/// The base login, password login and token entry points all store the same fixed code and
	/// throw it without reading their arguments.
	/// </summary>
	internal static unsafe void StorageLogin(CNxStorageBase* p, HWND__* hWndParent, CString* strTokens)
	{
		*(int*)((byte*)p + 12) = -2147467263;
		throw new Win32Exception(-2147467263);
	}

	internal static unsafe void StorageLoginWithPassword(CNxStorageBase* p, char* pszServer, char* pszUserName, char* pszPassword)
	{
		*(int*)((byte*)p + 12) = -2147467263;
		throw new Win32Exception(-2147467263);
	}

	internal static unsafe void StorageSetTokens(CNxStorageBase* p, CString* strTokens)
	{
		*(int*)((byte*)p + 12) = -2147467263;
		throw new Win32Exception(-2147467263);
	}

	/// <summary>
	/// Empty: the connecting notification is ignored and fHandled keeps the value the caller
	/// passed.
	/// </summary>
	internal static unsafe void StorageOnConnecting(CNxStorageBase* p, object pSender, ref bool fHandled)
	{
	}

	/// <summary>
	/// Marks the object connected; StorageClose is the counterpart that clears the flag and closes
	/// the connector.
	/// </summary>
	internal static unsafe void StorageOnConnected(CNxStorageBase* p, object pSender, ref bool fHandled)
	{
		bool flag = *(int*)((byte*)p + 8) == 0;
		if (flag)
		{
			*(int*)((byte*)p + 8) = 1;
		}
	}

	/// <summary>
	/// Zeroes the 64-bit value at offset 32 each time an operation begins.
	/// </summary>
	internal static unsafe void StorageOnOperationStarted(CNxStorageBase* p, object pSender)
	{
		*(long*)((byte*)p + 32) = 0L;
	}

	/// <summary>
	/// The finished, request and navigation notifications below are accepted and ignored.
	/// </summary>
	internal static unsafe void StorageOnOperationFinished(CNxStorageBase* p, object pSender)
	{
	}

	internal static unsafe void StorageOnRequestStarting(CNxStorageBase* p, object pSender, HttpRequestContext pRequestContext, ref bool fHandled)
	{
	}

	internal static unsafe void StorageOnRequestCompleted(CNxStorageBase* p, object pSender, HttpRequestContext pRequestContext)
	{
	}

	internal static unsafe void StorageOnNavigating(CNxStorageBase* p, object pSender, string strUrl)
	{
	}

	internal static unsafe void StorageOnNavigated(CNxStorageBase* p, object pSender, string strUrl)
	{
	}

	/// <summary>
	/// Cuts the path string at offset 12 at its last slash and returns 1 if anything was removed. A
	/// leading slash is skipped and kept. Examples: "/a/b" becomes "/a"; "/a" becomes "/"; "/a/b/"
	/// loses only its trailing slash; "ab" becomes empty; "/" is left as is and returns 0.
	/// </summary>
	internal static unsafe int PathRemoveLastSegment(PathObject* p)
	{
		PathObject* ptr = (PathObject*)((byte*)p + 12);
		// The buffer is taken at its current length so characters can be overwritten in place;
		// SimpleStringReleaseBuffer with -1 below recomputes the length from the new terminator.
		char* ptr2 = SimpleStringGetBufferOfLength((ag*)ptr, SimpleStringGetLength((ag*)ptr));
		char* ptr3 = ptr2;
		int num = 0;
		// After a leading slash the cut point starts just past it, so the root slash itself is
		// never removed.
		bool flag = *(short*)ptr2 == 47;
		if (flag)
		{
			ptr2++;
			ptr3 = ptr2;
		}
		short num2 = *(short*)ptr2;
		// Scans to the terminator and remembers the position of the last slash.
		while (num2 != 0)
		{
			bool flag2 = num2 == 47;
			if (flag2)
			{
				ptr3 = ptr2;
			}
			ptr2++;
			num2 = *(short*)ptr2;
		}
		// A cut point that is already the terminator means there is nothing to remove, so 0 is
		// returned and the path is unchanged.
		bool flag3 = *(short*)ptr3 != 0;
		if (flag3)
		{
			*(short*)ptr3 = 0;
			num = 1;
		}
		SimpleStringReleaseBuffer((ag*)ptr, -1);
		return num;
	}

	/// <summary>
	/// Creates the storage slot read by GetStorage, including the one at offset 60 that
	/// StorageClose reads.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe h* AllocStorageHandle(h* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		h* result = p;
		return result;
	}

	/// <summary>
	/// Zeroes the slot after freeing, so StorageClose on this object would then fail when
	/// converting the handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeStorageHandle(h* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Creates the panel slot that StorageInitAuthPanel reads at offset 64; SetAuthPanel must fill
	/// it before sizing.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe i* AllocAuthPanelHandle(i* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		i* result = p;
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeAuthPanelHandle(i* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe i* SetAuthPanel(i* p, OAuthWinformsPanel t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		i* result = p;
		return result;
	}

	/// <summary>
	/// StorageInitAuthPanel calls this for every property it sets; each call converts the slot
	/// again, so the panel must stay in the slot for the whole sequence.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe OAuthWinformsPanel GetAuthPanelTarget(i* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (OAuthWinformsPanel)gCHandle.Target;
	}

	/// <summary>
	/// Anti-freeze slot: allocated empty, filled by SetAntiFreeze, read by GetAntiFreeze and
	/// released by FreeAntiFreezeHandle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe j* AllocAntiFreezeHandle(j* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		j* result = p;
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeAntiFreezeHandle(j* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe j* SetAntiFreeze(j* p, NxAntiFreeze t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		j* result = p;
		return result;
	}

	/// <summary>
	/// The same handle scheme holds a Regex; GetRegex returns null until SetRegex runs.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe at* AllocRegexHandle(at* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		at* result = p;
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeRegexHandle(at* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe at* SetRegex(at* p, Regex t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		at* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe Regex GetRegex(at* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (Regex)gCHandle.Target;
	}

	/// <summary>
	/// True only when the path string at offset 12 is exactly one slash. Example: "/" gives 1,
	/// while "/a" gives 0 at the second character and "" gives 0 at the first, because the
	/// &amp;&amp; stops before index 1 is read.
	/// </summary>
	internal static unsafe int PathIsRoot(PathObject* p)
	{
		PathObject* p2 = (PathObject*)((byte*)p + 12);
		bool flag = '/' == SimpleStringGetAt((ag*)p2, 0) && '\0' == SimpleStringGetAt((ag*)p2, 1);
		int result;
		if (flag)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Must run on the slot four bytes into the object before GetDelegateProxy, which expects a
	/// live handle there.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe m* AllocDelegateProxyHandle(m* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		m* result = p;
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeDelegateProxyHandle(m* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Reads the same slot as GetDelegateProxyTarget and returns null until a proxy is stored.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CNxStorageBase.delegate_proxy_type GetDelegateProxyValue(m* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CNxStorageBase.delegate_proxy_type)gCHandle.Target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ComPtrIsNotNull(int @null, _com_ptr_t* p)
	{
		bool flag = @null != 0;
		if (flag)
		{
			_com_issue_error(-2147467261);
		}
		return *(int*)p != 0;
	}

	/// <summary>
	/// Copies at most cchToCopy characters and always terminates the result. cchDest must be at
	/// least 1; StringCchCopyW rejects 0 before calling. Example: cchDest 4 with source "abcdef"
	/// copies four characters, then backs up one and writes the terminator, leaving "abc", a count
	/// of 3 and a failure code. With source "ab" it gives "ab", a count of 2 and 0.
	/// </summary>
	internal static unsafe int StringCopyWorker(char* pszDest, uint cchDest, uint* pcchNewDestLength, char* pszSrc, uint cchToCopy)
	{
		int num = 0;
		uint num2 = 0U;
		uint num3 = cchToCopy;
		// Stops at whichever comes first: the destination is full, the copy budget is used up, or
		// the source terminator is reached.
		while (cchDest != 0U && num3 != 0U && *pszSrc != '\0')
		{
			*pszDest = *pszSrc;
			pszDest++;
			pszSrc++;
			cchDest -= 1U;
			num3 -= 1U;
			num2 += 1U;
		}
		// A full destination means the source did not fit, so the last copied character is given
		// up for the terminator and the count drops by one to match.
		bool flag = cchDest == 0U;
		if (flag)
		{
			pszDest--;
			num2 -= 1U;
			num = -2147024774;
		}
		*pszDest = '\0';
		bool flag2 = pcchNewDestLength != null;
		if (flag2)
		{
			*pcchNewDestLength = num2;
		}
		return num;
	}

	/// <summary>
	/// Accepts destination sizes from 1 to 2147483647 characters and copies with a budget of
	/// 2147483646, so only the terminator or the destination size ends the copy. A size out of that
	/// range returns a failure code, and a nonzero one also gets an empty string written.
	/// </summary>
	internal static unsafe int StringCchCopyW(char* pszDest, uint cchDest, char* pszSrc)
	{
		int num = 0;
		bool flag = cchDest == 0U || cchDest > 2147483647U;
		if (flag)
		{
			num = -2147024809;
		}
		int num2 = num;
		bool flag2 = num >= 0;
		if (flag2)
		{
			num2 = StringCopyWorker(pszDest, cchDest, null, pszSrc, 2147483646U);
		}
		else
		{
			bool flag3 = cchDest > 0U;
			if (flag3)
			{
				*pszDest = '\0';
			}
		}
		return num2;
	}

	/// <summary>
	/// Passes the code that ThrowHResult tests for, so this path raises the memory exception.
	/// </summary>
	internal static void ThrowOutOfMemory()
	{
		ThrowHResult(-2147024882);
	}

	/// <summary>
	/// Makes the string's buffer hold at least nLength characters, and never fewer than its current
	/// content.
	/// </summary>
	internal static unsafe void StringEnsureCapacity(aw* p, int nLength)
	{
		// The header sits 16 bytes before the character pointer: data length at +4, allocated
		// length at +8 and reference count at +12.
		CStringData* ptr = (CStringData*)(*(byte**)p - 16);
		int num2 = *(int*)((byte*)ptr + 4);
		// A request smaller than the current content is raised to the content length, so content
		// is never cut off.
		bool flag = num2 > nLength;
		if (flag)
		{
			nLength = num2;
		}
		// A shared buffer, with a reference count above 1, is passed to StringFork with the target
		// length instead of being grown in place.
		bool flag2 = *(int*)((byte*)ptr + 12) > 1;
		if (flag2)
		{
			StringFork(p, nLength);
		}
		else
		{
			int num3 = *(int*)((byte*)ptr + 8);
			bool flag3 = num3 < nLength;
			if (flag3)
			{
				int num4 = num3;
				// Growth above 1073741824 characters adds a fixed 1048576; below that the buffer
				// grows by half. Example: allocated 100 and needed 120 gives 150; needed 200 gives
				// 150, which is less than 200, so 200 is used.
				bool flag4 = num4 > 1073741824;
				if (flag4)
				{
					num4 += 1048576;
				}
				else
				{
					num4 = num4 / 2 + num4;
				}
				bool flag5 = num4 < nLength;
				if (flag5)
				{
					num4 = nLength;
				}
				StringReallocate(p, num4);
			}
		}
	}

	/// <summary>
	/// Returns a writable buffer of at least nLength characters. A negative length throws through
	/// ThrowHResult. A buffer that is shared or too small goes through StringEnsureCapacity first;
	/// otherwise the existing buffer is returned unchanged.
	/// </summary>
	internal static unsafe char* StringPrepareWrite(aw* p, int nLength)
	{
		bool flag = nLength < 0;
		if (flag)
		{
			ThrowHResult(-2147024809);
		}
		CStringData* ptr = (CStringData*)(*(byte**)p - 16);
		bool flag2 = *(int*)((byte*)ptr + 12) > 1 || *(int*)((byte*)ptr + 8) < nLength;
		if (flag2)
		{
			StringEnsureCapacity(p, nLength);
		}
		// The character pointer is read from p only now, so it reflects any change
		// StringEnsureCapacity made.
		return *(char**)p;
	}

	/// <summary>
	/// Sets up a scoped write buffer over str. The first pointer-sized slot keeps str, the third
	/// keeps the length used on release (-1 when flag bit 1 is set, else nMinLength), and the
	/// second keeps the writable pointer from StringGetBufferSetLength when flag bit 2 is set or
	/// from StringPrepareWrite otherwise.
	/// </summary>
	internal static unsafe CStrBuf* StringBufferConstruct(CStrBuf* p, aw* str, int nMinLength, uint dwFlags)
	{
		*(aw**)p = str;
		*(char**)((byte*)p + sizeof(void*)) = null;
		*(int*)((byte*)p + 2 * sizeof(void*)) = ((dwFlags & 1U) != 0U) ? (-1) : nMinLength;
		*(char**)((byte*)p + sizeof(void*)) = ((dwFlags & 2U) != 0U) ? StringGetBufferSetLength(str, nMinLength) : StringPrepareWrite(str, nMinLength);
		return p;
	}

	/// <summary>
	/// Passes the length saved at construction to StringReleaseBuffer, so -1 or nMinLength is
	/// decided when the buffer is created, not here.
	/// </summary>
	internal static unsafe void StringBufferDestruct(CStrBuf* p)
	{
		StringReleaseBuffer(*(aw**)p, *(int*)((byte*)p + 2 * sizeof(void*)));
	}

	/// <summary>
	/// Returns 1 when the path starts with the four characters backslash, backslash, question mark,
	/// backslash (codes 92, 92, 63, 92), and 0 for null. The &amp;&amp; chain stops at the first
	/// mismatch, so a shorter string ends at its terminator without being read past it.
	/// </summary>
	internal static unsafe int CxPathHasPrefix(char* pszPathName)
	{
		return ((pszPathName != null && 92 == pszPathName[0] && 92 == pszPathName[1] && 63 == pszPathName[2] && 92 == pszPathName[3]) ? 1 : 0);
	}

	/// <summary>
	/// Same test extended to eight characters: the four-character prefix followed by U, N, C and a
	/// backslash (85, 78, 67, 92).
	/// </summary>
	internal static unsafe int CxPathHasPrefixUnc(char* pszPathName)
	{
		return ((pszPathName != null && 92 == pszPathName[0] && 92 == pszPathName[1] && 63 == pszPathName[2] && 92 == pszPathName[3] && 85 == pszPathName[4] && 78 == pszPathName[5] && 67 == pszPathName[6] && 92 == pszPathName[7]) ? 1 : 0);
	}

	/// <summary>
	/// Reads fixed string manager fields by offset: the data block pointer at 8 and, below, the
	/// next manager at 4.
	/// </summary>
	internal static unsafe CStringData* FixedStringMgrGetData(CFixedStringMgr* p)
	{
		return *(CStringData**)((byte*)p + 8);
	}

	internal static unsafe IAtlStringMgr* FixedStringMgrGetNextMgr(CFixedStringMgr* p)
	{
		return *(IAtlStringMgr**)((byte*)p + 4);
	}

	internal static unsafe void ValidateObject(CObject* p)
	{
	}

	/// <summary>
	/// The out-of-memory code goes to AfxThrowMemoryException. Every other code, and that one too
	/// if the first call returns, goes to AfxThrowOleException with hr.
	/// </summary>
	internal static void ThrowHResult(int hr)
	{
		bool flag = hr == -2147024882;
		if (flag)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal static unsafe int NxCloudStorageCreate(tagNX_CLOUDSTORAGE eStorage, void** hStorage)
	{
		*hStorage = null;
		// The handle has already been cleared, so after any failure the caller holds null and only
		// this result says why.
		int result = 0;
		try
		{
			// The resolver handler is added on every call, before any storage object is built.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver.MyResolveEventHandler);
			CNxStorageBase* storage = null;
			switch (eStorage)
			{
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_DROPBOX:
				{
					// Each service object is a 96-byte raw native block. If its constructor
					// throws, the finally returns the block through DeleteNative; if
					// AllocateStorage returned null, storage stays null.
					CNxDropbox* dropbox = (CNxDropbox*)AllocateStorage(96U);
					bool constructed = false;
					try
					{
						// DropboxConstruct receives the raw block, and its result is kept as the
						// base pointer that the Storage* methods read by offset.
						storage = (CNxStorageBase*)((dropbox != null) ? DropboxConstruct(dropbox) : null);
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteNative), dropbox);
						}
					}
					break;
				}
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_GOOGLEDRIVE:
				{
					CNxGoogleDrive* googleDrive = (CNxGoogleDrive*)AllocateStorage(96U);
					bool constructed = false;
					try
					{
						// Same construct-or-free sequence as the Dropbox case, with
						// GoogleDriveConstruct on the Google Drive block.
						storage = (CNxStorageBase*)((googleDrive != null) ? GoogleDriveConstruct(googleDrive) : null);
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteNative), googleDrive);
						}
					}
					break;
				}
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_SKYDRIVE:
				{
					CNxSkyDrive* skyDrive = (CNxSkyDrive*)AllocateStorage(96U);
					bool constructed = false;
					try
					{
						// SkyDrive follows the same pattern through SkyDriveConstruct.
						storage = (CNxStorageBase*)((skyDrive != null) ? SkyDriveConstruct(skyDrive) : null);
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteNative), skyDrive);
						}
					}
					break;
				}
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_BOX:
				{
					CNxBoxDrive* boxDrive = (CNxBoxDrive*)AllocateStorage(96U);
					bool constructed = false;
					try
					{
						// Box follows the same pattern through BoxDriveConstruct.
						storage = (CNxStorageBase*)((boxDrive != null) ? BoxDriveConstruct(boxDrive) : null);
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteNative), boxDrive);
						}
					}
					break;
				}
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_HIDRIVE:
				{
					CNxHiDrive* hiDrive = (CNxHiDrive*)AllocateStorage(96U);
					bool constructed = false;
					try
					{
						// HiDrive follows the same pattern through HiDriveConstruct.
						storage = (CNxStorageBase*)((hiDrive != null) ? HiDriveConstruct(hiDrive) : null);
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteNative), hiDrive);
						}
					}
					break;
				}
				// All four WebDAV values share one object type; the enum value itself is passed on
				// to WebDavConstruct.
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_WEBDAV:
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_WEBDAV2:
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_WEBDAV3:
				case tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_WEBDAV4:
				{
					CNxWebDav* webDav = (CNxWebDav*)AllocateStorage(96U);
					bool constructed = false;
					try
					{
						storage = (CNxStorageBase*)((webDav != null) ? WebDavConstruct(webDav, eStorage) : null);
						constructed = true;
					}
					finally
					{
						if (!constructed)
						{
							___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteNative), webDav);
						}
					}
					break;
				}
				// An unknown service leaves the handle null and returns the same code
				// NxCloudStorageGetErrorText returns for a null handle.
				default:
					result = -2147024809;
					break;
			}
			*hStorage = storage;
		}
		catch (Exception ex)
		{
			// Any managed exception becomes its HResult. The handle is assigned only after the
			// switch, so it is still null here.
			result = ex.HResult;
		}
		return result;
	}

	internal static unsafe int NxCloudStorageGetErrorText(void* hStorage, CString* strErrorText)
	{
		// The output is emptied first, so a caller passing a null handle gets an empty message
		// rather than stale text.
		SimpleStringEmpty((ag*)strErrorText);
		if (hStorage == null)
		{
			return -2147024809;
		}
		return StorageGetErrorText((CNxStorageBase*)hStorage, strErrorText);
	}

	/// <summary>
	/// Raw allocation through the native new; no constructor runs here, and the caller builds the
	/// object in the block.
	/// </summary>
	internal static unsafe void* AllocateStorage(uint nSize)
	{
		return @new(nSize);
	}

	/// <summary>
	/// Dropbox slot: allocated with a null target and used in the same order as the other connector
	/// slots.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe bf* AllocDropboxHandle(bf* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		bf* result = p;
		return result;
	}

	/// <summary>
	/// Zeroes the slot after freeing the handle, so the Dropbox getters fail on it until it is
	/// allocated again.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeDropboxHandle(bf* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Keeps the Dropbox object alive through the handle until it is replaced or freed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe bf* SetDropbox(bf* p, NxCloud.Dropbox.Dropbox t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		bf* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe NxCloud.Dropbox.Dropbox GetDropbox(bf* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.Dropbox.Dropbox)gCHandle.Target;
	}

	/// <summary>
	/// Same read as GetDropbox; both return null before SetDropbox.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe NxCloud.Dropbox.Dropbox GetDropboxTarget(bf* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.Dropbox.Dropbox)gCHandle.Target;
	}

	/// <summary>
	/// Accepts the tokens and does nothing, so on WebDAV objects setting tokens never throws,
	/// unlike the base StorageSetTokens.
	/// </summary>
	internal static unsafe void WebDavSetTokens(CNxWebDav* p, CString* strTokens)
	{
	}

	/// <summary>
	/// WebDAV slot: allocate, set, get, free, with the handle value stored as a 32-bit int.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe bh* AllocWebDavHandle(bh* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		bh* result = p;
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeWebDavHandle(bh* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Keeps the WebDAV object alive through the handle until it is replaced or the handle is
	/// freed.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe bh* SetWebDav(bh* p, NxCloud.WebDav.WebDav t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		bh* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe NxCloud.WebDav.WebDav GetWebDav(bh* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.WebDav.WebDav)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe NxCloud.WebDav.WebDav GetWebDavTarget(bh* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (NxCloud.WebDav.WebDav)gCHandle.Target;
	}

	/// <summary>
	/// Two-pointer delete overload with an empty body; it frees nothing.
	/// </summary>
	internal static unsafe void delete(void* A_0, void* A_1)
	{
	}

	/// <summary>
	/// Registers DestroyAtlComModule on the list managed by _atexit_m.
	/// </summary>
	internal static unsafe void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)(&DestroyAtlComModule));
	}

	/// <summary>
	/// Equal only when both the category pointer at offset 4 and the value at offset 0 match, so
	/// equal numbers from different categories are not equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ErrorConditionEquals(error_condition* p, error_condition* _Right)
	{
		bool result;
		if (*(int*)((byte*)p + 4) == *(int*)((byte*)_Right + 4) && *(int*)p == *(int*)_Right)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Writes _Errval and this category into t and returns t, pairing the value with the category
	/// that produced it.
	/// </summary>
	internal static unsafe error_condition* CategoryDefaultErrorCondition(error_category* p, error_condition* t, int _Errval)
	{
		*(int*)t = _Errval;
		*(error_category**)((byte*)t + 4) = p;
		return t;
	}

	/// <summary>
	/// True when _Code belongs to this category and its value equals _Errval; codes from any other
	/// category never match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CategoryEquivalent(error_category* p, error_code* _Code, int _Errval)
	{
		bool result;
		if (p == *(error_category**)((byte*)_Code + 4) && *(int*)_Code == _Errval)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Zeroes the fields at offsets 16 and 20, calls StdStringTidy(p, false, 0), measures _Ptr up
	/// to its terminator and passes that count to StdStringAssign. Example: "abc" gives 3; an empty
	/// string skips the scan and gives 0.
	/// </summary>
	internal static unsafe basic_string* StdStringConstruct(basic_string* p, sbyte* _Ptr)
	{
		*(int*)((byte*)p + 16) = 0;
		*(int*)((byte*)p + 20) = 0;
		StdStringTidy(p, false, 0u);
		sbyte* value;
		uint num;
		if (*_Ptr == 0)
		{
			num = 0u;
		}
		else
		{
			value = _Ptr;
			while (*value != 0)
			{
				value++;
			}
			num = (uint)(value - _Ptr);
		}
		StdStringAssign(p, _Ptr, num);
		return p;
	}

	/// <summary>
	/// Calls StdStringTidy with true and 0, the counterpart of the false call made during
	/// construction.
	/// </summary>
	internal static unsafe void StdStringDestruct(basic_string* p)
	{
		StdStringTidy(p, true, 0u);
	}

	/// <summary>
	/// True when no reason has been recorded (uint.MaxValue); otherwise true only for reasons other
	/// than 0 and 1. Example: 0 or 1 give false, 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDllMainReasonValid()
	{
		int num = (__native_dllmain_reason == uint.MaxValue) ? 0 : 1;
		bool result;
		if ((byte)num == 0)
		{
			result = true;
		}
		else
		{
			int num2 = (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u) ? 1 : 0;
			result = ((byte)num2 != 0);
		}
		return result;
	}

	/// <summary>
	/// Wraps both the original load failure and the later cleanup failure, so neither is lost.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Handlers added here run at module uninitialization; RegisterUnloadEvents uses it to add
	/// DomainUnload.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the native GUID field by field: a 4-byte value, two 2-byte values and then the last
	/// eight bytes one at a time, the order the Guid constructor takes.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Guid ToManagedGuid(_GUID* guid)
	{
		Guid result = new Guid(*(uint*)guid, *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *((byte*)guid + 8), *((byte*)guid + 9), *((byte*)guid + 10), *((byte*)guid + 11), *((byte*)guid + 12), *((byte*)guid + 13), *((byte*)guid + 14), *((byte*)guid + 15));
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	/// <summary>
	/// True in either of two cases: HasPerProcessStartup() holds and perProcessDone is false, or
	/// HasNativeStartup() holds, nativeDone is false and native startup is still uninitialized.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldInitializeNative()
	{
		bool flag = (HasPerProcessStartup() && !perProcessDone) || (HasNativeStartup() && !nativeDone && __native_startup_state == __enative_startup_state.__uninitialized);
		return flag;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeInitialized()
	{
		return nativeInitialized;
	}

	/// <summary>
	/// Each Reset helper returns one field to its starting value; DomainUnload runs its exit work
	/// only while domainUninitialized is 0, so resetting it allows one more pass.
	/// </summary>
	internal static void ResetDomainInitialized()
	{
		domainInitialized = 0;
	}

	internal static void ResetDomainUninitialized()
	{
		domainUninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetPerProcessState()
	{
		perProcessState = Progress.State.NotStarted;
	}

	internal static void ResetNativeState()
	{
		nativeState = Progress.State.NotStarted;
	}

	internal static void ResetPerDomainState()
	{
		perDomainState = Progress.State.NotStarted;
	}

	internal static void ResetVtablesState()
	{
		vtablesState = Progress.State.NotStarted;
	}

	/// <summary>
	/// The message is updated before RunInDefaultDomain runs, so a load failure raised from that
	/// call reports this stage.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void InitializeDefaultDomain(LanguageSupport* p)
	{
		SetMessage((cv*)p, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		RunInDefaultDomain();
	}

	/// <summary>
	/// The message is set first, so a failure while adding DomainUnload reports the registration
	/// stage.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(LanguageSupport* p)
	{
		SetMessage((cv*)p, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callback and resets startup state: perProcessDone and nativeDone are cleared.
	/// When nativeDoneByStart is set, _cexit also runs, native startup returns to uninitialized and
	/// nativeDoneByStart is cleared, which lets ShouldInitializeNative return true again later.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int NativeExitCallback(void* cookie)
	{
		_exit_callback();
		perProcessDone = false;
		bool flag = nativeDoneByStart;
		if (flag)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			nativeDoneByStart = false;
		}
		nativeDone = false;
		return 0;
	}

	/// <summary>
	/// Acts at most once per domain, and only if the domain finished initializing. The exchange
	/// sets domainUninitialized to 1 and only a caller that saw 0 continues. It lowers domainCount
	/// by one, runs the app-domain exit callback, and calls UninitializeDefaultDomain only when
	/// domainCount reached 0.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		bool flag = domainInitialized != 0 && Interlocked.Exchange(ref domainUninitialized, 1) == 0;
		if (flag)
		{
			// The zero test uses the value returned by this decrement, so later changes to
			// domainCount do not alter the decision to call UninitializeDefaultDomain.
			bool flag2 = 0 == Interlocked.Decrement(ref domainCount);
			RunAppExitCallback();
			bool flag3 = flag2;
			if (flag3)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	/// <summary>
	/// Undoes the count taken in LanguageSupportInitialize when startup fails, with the same steps
	/// as DomainUnload. Any exception during cleanup is rethrown as a nested load exception that
	/// carries both the original and the cleanup failure.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void CleanupAfterFailure(LanguageSupport* p, Exception innerException)
	{
		try
		{
			bool lastReference = 0 == Interlocked.Decrement(ref domainCount);
			RunAppExitCallback();
			bool flag = lastReference;
			if (flag)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedModuleLoadException(innerException, ex);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Construct allocates the message handle and Destruct frees it; SetMessage and GetMessageText
	/// work only between the two.
	/// </summary>
	[SecurityCritical]
	internal static unsafe LanguageSupport* LanguageSupportConstruct(LanguageSupport* p)
	{
		AllocMessageHandle((cv*)p);
		return p;
	}

	[SecurityCritical]
	internal static unsafe void LanguageSupportDestruct(LanguageSupport* p)
	{
		FreeMessageHandle((cv*)p);
	}

	/// <summary>
	/// Counts this load in domainCount and then runs RunLoadSequence. The increment sits in the
	/// finally of an empty try inside a constrained region, so it runs together with setting flag.
	/// The catch blocks use flag to undo the count only if it was taken, then throw a module-load
	/// exception with the last stage message set.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void LanguageSupportInitialize(LanguageSupport* p)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Generic message first; later stages such as InitializeDefaultDomain and
			// RegisterUnloadEvents replace it with stage-specific text.
			SetMessage((cv*)p, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref domainCount);
				flag = true;
			}
			RunLoadSequence(p);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				CleanupAfterFailure(p, ex);
			}
			ThrowModuleLoadException(GetMessageText((cv*)p), ex);
		}
		catch
		{
			if (flag)
			{
				CleanupAfterFailure(p, null);
			}
			ThrowModuleLoadException(GetMessageText((cv*)p), null);
		}
	}

	/// <summary>
	/// Creates the slot that holds the current load-failure message; it starts with a null target.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe cv* AllocMessageHandle(cv* p)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)p = (int)intPtr.ToPointer();
		cv* result = p;
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeMessageHandle(cv* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)p = 0;
	}

	/// <summary>
	/// Replaces the stored message; the handle must have been allocated by AllocMessageHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe cv* SetMessage(cv* p, string t)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Target = t;
		cv* result = p;
		return result;
	}

	[SecuritySafeCritical]
	internal static unsafe string GetMessageText(cv* p)
	{
		IntPtr intPtr = new IntPtr(*(int*)p);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the lock's GCHandle boxed, or null when no handle value is stored.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe ValueType GetLockHandle()
	{
		bool flag = lockHandle != null;
		ValueType result;
		if (flag)
		{
			IntPtr intPtr = new IntPtr(lockHandle);
			result = (ValueType)GCHandle.FromIntPtr(intPtr);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Clears lockHandle before passing the new object to AllocLockHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void SetLockObject(object value)
	{
		lockHandle = null;
		AllocLockHandle(value);
	}

	/// <summary>
	/// Tests the result of GetLockObject(), not lockHandle directly.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		bool result;
		if (GetLockObject() == null)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// The first reference creates a new lock object and resets the count to 0 before the
	/// increment, so a fresh lock always starts at 1.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void AddLockRef()
	{
		if (!IsLockInitialized())
		{
			SetLockObject(new object());
			lockRefCount = 0;
		}
		lockRefCount = lockRefCount + 1;
	}

	/// <summary>
	/// The call that brings the count to 0 runs FreeLockHandle. Example: two AllocGlobalLock calls
	/// followed by two FreeGlobalLock calls run FreeLockHandle once, on the second free.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLockRef()
	{
		lockRefCount = lockRefCount - 1;
		if (lockRefCount == 0)
		{
			FreeLockHandle();
		}
	}

	/// <summary>
	/// EnterLock and ExitLock use the object from GetLockObject(); callers must check
	/// IsLockInitialized first, as the Try variants do.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterLock()
	{
		Monitor.Enter(GetLockObject());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLock()
	{
		Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Returns false without locking when no lock exists; _atexit_helper then skips its list update
	/// and returns -1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterGlobalLock()
	{
		bool result = false;
		bool flag = IsLockInitialized();
		if (flag)
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Exits only if a lock exists, which matches TryEnterGlobalLock as long as the lock was not
	/// released in between.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitGlobalLock()
	{
		bool result = false;
		bool flag = IsLockInitialized();
		if (flag)
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference, creating the lock on first use, and reports whether a lock now exists;
	/// each call should be matched by FreeGlobalLock.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AllocGlobalLock()
	{
		AddLockRef();
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeGlobalLock()
	{
		ReleaseLockRef();
	}

	/// <summary>
	/// Appends func to an encoded at-exit list under the global lock, growing the list's block when
	/// it is full. Returns 0 once func is stored, and -1 for a null func, a missing lock or an
	/// out-of-memory failure.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, void*** __ponexitend_e, void*** __ponexitbegin_e)
	{
		bool flag = true;
		int num2;
		delegate*<void> ptr2 = null;
		// A null function is rejected at once with -1, before the lock is touched.
		bool flag2 = func == null;
		int result;
		if (flag2)
		{
			result = -1;
		}
		else
		{
			// Without an initialized lock nothing is added, ptr2 stays null and the result is -1.
			bool flag3 = TryEnterGlobalLock() == flag;
			if (flag3)
			{
				try
				{
					// Both list ends are stored encoded and decoded here; num3 is the used length
					// in bytes, four per entry.
					void** ptr3 = (void**)DecodePointer(*__ponexitbegin_e);
					void** ptr = (void**)DecodePointer(*__ponexitend_e);
					int num3 = (int)((byte*)ptr - (byte*)ptr3);
					// Grows once the number of used entries reaches the recorded size.
					bool flag4 = *__pexit_list_size - 1U < (uint)(num3 >> 2);
					if (flag4)
					{
						try
						{
							// The block grows by its current byte size capped at 2048 bytes, and
							// the entry count by its current value capped at 512. Example: 32
							// entries are 128 bytes, so the block becomes 256 bytes and the size
							// 64; at 1000 entries, 4000 bytes grow by 2048 and the size by 512.
							uint num = *__pexit_list_size * 4U;
							bool flag5 = num < 2048U;
							uint num4;
							if (flag5)
							{
								num4 = num;
							}
							else
							{
								num4 = 2048U;
							}
							IntPtr intPtr = new IntPtr((int)(num + num4));
							IntPtr intPtr2 = new IntPtr((void*)ptr3);
							IntPtr value = Marshal.ReAllocHGlobal(intPtr2, intPtr);
							// The end pointer is rebuilt from the saved byte offset, because
							// ReAllocHGlobal may move the block and leave the old pointers
							// invalid.
							ptr = (void**)((byte*)value.ToPointer() + num3);
							ptr3 = (void**)value.ToPointer();
							num = *__pexit_list_size;
							bool flag6 = 512U < num;
							uint num5;
							if (flag6)
							{
								num5 = 512U;
							}
							else
							{
								num5 = num;
							}
							*__pexit_list_size = num + num5;
						}
						catch (OutOfMemoryException)
						{
							// If the larger growth runs out of memory, a smaller reallocation is
							// tried instead.
							IntPtr intPtr5 = new IntPtr((int)(*__pexit_list_size * 4U + 16U));
							IntPtr intPtr6 = new IntPtr((void*)ptr3);
							IntPtr value2 = Marshal.ReAllocHGlobal(intPtr6, intPtr5);
							ptr = (void**)((byte*)value2.ToPointer() + ((byte*)ptr - (byte*)ptr3));
							ptr3 = (void**)value2.ToPointer();
							*__pexit_list_size = *__pexit_list_size + 4U;
						}
					}
					*ptr = (void*)func;
					// With func stored at the old end, the end moves forward one entry, and both
					// ends are then encoded again and written back.
					ptr++;
					ptr2 = func;
					*__ponexitbegin_e = (void**)EncodePointer(ptr3);
					*__ponexitend_e = (void**)EncodePointer(ptr);
				}
				catch (OutOfMemoryException)
				{
				}
				finally
				{
					// The lock is released on every path, including an out-of-memory failure that
					// leaves the list unchanged and ptr2 null.
					TryExitGlobalLock();
				}
			}
			// ptr2 is set only after func is in the list, so it alone decides between 0 and -1.
			bool flag7 = ptr2 == null;
			if (flag7)
			{
				num2 = -1;
			}
			else
			{
				num2 = 0;
			}
			result = num2;
		}
		return result;
	}

	/// <summary>
	/// Takes a global lock reference. If a lock exists, it allocates a 128-byte block (32 four-byte
	/// entries), stores its encoded address in both __onexitbegin_m and __onexitend_m, sets
	/// __exit_list_size_m to 32 and returns 1; otherwise it allocates nothing and returns 0.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		bool flag = true;
		int num = 0;
		bool flag2 = AllocGlobalLock() == flag;
		if (flag2)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (void**)EncodePointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size_m = 32U;
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// Same setup for the per-domain list fields, with begin and end equal so the list starts
	/// empty. It returns 1 even when no lock exists, and in that case it leaves the fields as they
	/// were.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		bool flag = true;
		bool flag2 = AllocGlobalLock() == flag;
		if (flag2)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (void**)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32U;
		}
		return 1;
	}

	/// <summary>
	/// The module that contains ThisModule, against which ResolveMethodPointer resolves tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata token: it is cast to int, resolved to a method
	/// handle in this module, and that method's native entry point is returned as a function
	/// pointer.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
