/*
 * The native blocks that Module1 reads and writes through pointers, declared with the sizes of
 * the host's 32-bit build. Most are opaque: the code only passes pointers to them on, or reads
 * their fields by byte offset.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// A CString: a 4-byte slot holding the address of its first character.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CString
{
}

/// <summary>
/// The simple-string views of a CString slot, as the CSimpleStringT calls see it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ag
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct aw
{
}

/// <summary>
/// A scoped write buffer over a CString: the string, the writable pointer and the release length.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct CStrBuf
{
}

/// <summary>
/// GCHandle slots: each holds a handle value as a 4-byte int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct h
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct i
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct j
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct l
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct m
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct ai
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct aj
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct al
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct at
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct bf
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct bh
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct cv
{
}

/// <summary>
/// An object whose path CString sits at +12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct PathObject
{
}

/// <summary>
/// A COM smart pointer: the interface pointer in its first 4 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct _com_ptr_t
{
}

/// <summary>
/// The storage object: 96 bytes, laid out as NxCloudStorageCreate and the Storage* methods read it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxStorageBase
{
	/// <summary>
	/// Bound to one storage object; each method hands a connector or panel event on to the
	/// Storage* handler of that object.
	/// </summary>
	internal sealed unsafe class delegate_proxy_type
	{
		private readonly CNxStorageBase* m_p;

		internal delegate_proxy_type(CNxStorageBase* pNativeTarget)
		{
			m_p = pNativeTarget;
		}

		internal void OnConnecting(object pSender, ref bool fHandled)
		{
			Module1.StorageOnConnecting(m_p, pSender, ref fHandled);
		}

		internal void OnConnected(object pSender, ref bool fHandled)
		{
			Module1.StorageOnConnected(m_p, pSender, ref fHandled);
		}

		internal void OnOperationStarted(object pSender)
		{
			Module1.StorageOnOperationStarted(m_p, pSender);
		}

		internal void OnOperationFinished(object pSender)
		{
			Module1.StorageOnOperationFinished(m_p, pSender);
		}

		internal void OnRequestStarting(object pSender, NxCloud.Base.HttpRequestContext pRequestContext, ref bool fHandled)
		{
			Module1.StorageOnRequestStarting(m_p, pSender, pRequestContext, ref fHandled);
		}

		internal void OnRequestCompleted(object pSender, NxCloud.Base.HttpRequestContext pRequestContext)
		{
			Module1.StorageOnRequestCompleted(m_p, pSender, pRequestContext);
		}

		internal void OnNavigating(object pSender, string strUrl)
		{
			Module1.StorageOnNavigating(m_p, pSender, strUrl);
		}

		internal void OnNavigated(object pSender, string strUrl)
		{
			Module1.StorageOnNavigated(m_p, pSender, strUrl);
		}
	}
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxDropbox
{
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxGoogleDrive
{
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxSkyDrive
{
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxBoxDrive
{
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxHiDrive
{
}

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CNxWebDav
{
}

/// <summary>
/// Win32, MFC and CRT types that the code only passes by pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HDC__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HINSTANCE__
{
}

[StructLayout(LayoutKind.Sequential, Size = 592)]
[NativeCppClass]
internal struct _WIN32_FIND_DATAW
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _GUID
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct AFX_MODULE_STATE
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CDumpContext
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CArchive
{
}

/// <summary>
/// The services NxCloudStorageCreate builds, in the order of its switch.
/// </summary>
internal enum tagNX_CLOUDSTORAGE
{
	NX_CLOUDSTORAGE_DROPBOX,
	NX_CLOUDSTORAGE_GOOGLEDRIVE,
	NX_CLOUDSTORAGE_SKYDRIVE,
	NX_CLOUDSTORAGE_BOX,
	NX_CLOUDSTORAGE_HIDRIVE,
	NX_CLOUDSTORAGE_WEBDAV,
	NX_CLOUDSTORAGE_WEBDAV2,
	NX_CLOUDSTORAGE_WEBDAV3,
	NX_CLOUDSTORAGE_WEBDAV4
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

namespace ATL
{
	/// <summary>
	/// The 16-byte header before a CString's characters: manager, data length, allocated length
	/// and reference count.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct CStringData
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct IAtlStringMgr
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	[NativeCppClass]
	internal struct CFixedStringMgr
	{
	}

	/// <summary>
	/// The module's ATL COM block; its size field is set while it is constructed.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	[NativeCppClass]
	internal struct CAtlComModule
	{
	}
}

namespace std
{
	/// <summary>
	/// A std::string: short text in place or a heap pointer at 0, length at +16, capacity at +20.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	internal struct basic_string
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct error_category
	{
	}

	/// <summary>
	/// A value at 0 and its category pointer at +4; error_condition is laid out the same.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct error_code
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct error_condition
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct locale
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[NativeCppClass]
		internal struct id
		{
		}
	}
}

namespace msclr.delegate_map.@internal
{
	/// <summary>
	/// The holder of a delegate-proxy slot, which sits 4 bytes past its start.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct delegate_proxy_factory
	{
	}
}
