/*
 * Module1's storage-object constructors, the folder listing behind StorageCheckFolder, and the
 * string helpers that the CString and std::string members call.
 */
using System;

using NxCloud.Authentication;
using NxCloud.Base;
using NxCloud.GoogleDrive;
using NxCloud.SkyDrive;
using std;
using msclr.delegate_map.@internal;

internal partial class Module1 {
	/// <summary>
	/// The base constructor behind the per-service constructors below: lays out the storage object
	/// around the service's connector, creates the sign-in panel and subscribes each connector and
	/// panel event to the object's delegate proxy. Returns the block as the base pointer.
	/// </summary>
	internal static unsafe CNxStorageBase* StorageConstruct(CNxStorageBase* p, ICloudStorage storage)
	{
		*(int*)p = 0;
		AllocDelegateProxyHandle((m*)((byte*)p + 4));
		*(int*)((byte*)p + 8) = 0;
		*(int*)((byte*)p + 12) = 0;
		StringConstruct((CString*)((byte*)p + 16));
		StringConstruct((CString*)((byte*)p + 20));
		SetStorage(AllocStorageHandle((h*)((byte*)p + 60)), storage);
		OAuthWinformsPanel panel = new OAuthWinformsPanel();
		SetAuthPanel(AllocAuthPanelHandle((i*)((byte*)p + 64)), panel);
		CNxStorageBase.delegate_proxy_type proxy = GetDelegateProxy((delegate_proxy_factory*)p, p);
		storage.Connecting += proxy.OnConnecting;
		storage.Connected += proxy.OnConnected;
		storage.OperationStarted += proxy.OnOperationStarted;
		storage.OperationFinished += proxy.OnOperationFinished;
		storage.RequestStarting += proxy.OnRequestStarting;
		storage.RequestCompleted += proxy.OnRequestCompleted;
		panel.Navigating += proxy.OnNavigating;
		panel.Navigated += proxy.OnNavigated;
		return p;
	}

	/// <summary>
	/// The per-service constructors: each keeps its connector in its own typed slot at offset 68
	/// as well as in the storage slot.
	/// </summary>
	internal static unsafe CNxStorageBase* DropboxConstruct(CNxDropbox* p)
	{
		NxCloud.Dropbox.Dropbox storage = new NxCloud.Dropbox.Dropbox();
		SetDropbox(AllocDropboxHandle((bf*)((byte*)p + 68)), storage);
		return StorageConstruct((CNxStorageBase*)p, storage);
	}

	internal static unsafe CNxStorageBase* GoogleDriveConstruct(CNxGoogleDrive* p)
	{
		GoogleDrive storage = new GoogleDrive();
		SetGoogleDrive(AllocGoogleDriveHandle((ai*)((byte*)p + 68)), storage);
		return StorageConstruct((CNxStorageBase*)p, storage);
	}

	internal static unsafe CNxStorageBase* SkyDriveConstruct(CNxSkyDrive* p)
	{
		SkyDrive storage = new SkyDrive();
		SetSkyDrive(AllocSkyDriveHandle((al*)((byte*)p + 68)), storage);
		return StorageConstruct((CNxStorageBase*)p, storage);
	}

	internal static unsafe CNxStorageBase* BoxDriveConstruct(CNxBoxDrive* p)
	{
		NxCloud.Box.BoxDrive storage = new NxCloud.Box.BoxDrive();
		SetBoxDrive(AllocBoxDriveHandle((l*)((byte*)p + 68)), storage);
		return StorageConstruct((CNxStorageBase*)p, storage);
	}

	internal static unsafe CNxStorageBase* HiDriveConstruct(CNxHiDrive* p)
	{
		NxCloud.HiDrive.HiDrive storage = new NxCloud.HiDrive.HiDrive();
		SetHiDrive(AllocHiDriveHandle((aj*)((byte*)p + 68)), storage);
		return StorageConstruct((CNxStorageBase*)p, storage);
	}

	/// <summary>
	/// The WebDAV connector is given the service value, so each of the four WebDAV values has a
	/// server of its own.
	/// </summary>
	internal static unsafe CNxStorageBase* WebDavConstruct(CNxWebDav* p, tagNX_CLOUDSTORAGE eStorage)
	{
		NxCloud.WebDav.WebDav storage = new NxCloud.WebDav.WebDav((int)eStorage);
		SetWebDav(AllocWebDavHandle((bh*)((byte*)p + 68)), storage);
		return StorageConstruct((CNxStorageBase*)p, storage);
	}

	/// <summary>
	/// Asks the connector in the storage slot for the folder's items and puts them in i; returns 1
	/// when the folder is there and 0 when it is not.
	/// </summary>
	internal static unsafe int StorageGetFolderItems(CNxStorageBase* p, char* pszFolder, ref ICloudStorageItemCollection i)
	{
		i = GetStorage((h*)((byte*)p + 60)).GetFolderItems(new string(pszFolder));
		return (i != null) ? 1 : 0;
	}

	/// <summary>
	/// Unwind helper of NxCloudStorageCreate: hands the block to the deleter.
	/// </summary>
	internal static unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> pDelete, void* pObject)
	{
		pDelete(pObject);
	}

	/// <summary>
	/// Gives a shared string a buffer of its own of nLength characters (StringFork), or grows an
	/// unshared one to nLength (StringReallocate); the native Preallocate does both and keeps the
	/// text.
	/// </summary>
	internal static unsafe void StringFork(aw* p, int nLength)
	{
		SimpleStringPreallocate((ag*)p, nLength);
	}

	internal static unsafe void StringReallocate(aw* p, int nLength)
	{
		SimpleStringPreallocate((ag*)p, nLength);
	}

	/// <summary>
	/// A writable buffer of at least nLength characters with the string's length set to nLength.
	/// </summary>
	internal static unsafe char* StringGetBufferSetLength(aw* p, int nLength)
	{
		char* buffer = SimpleStringGetBufferOfLength((ag*)p, nLength);
		SimpleStringReleaseBuffer((ag*)p, nLength);
		return buffer;
	}

	/// <summary>
	/// Releases the write buffer with nLength, or with the length up to the terminator for -1.
	/// </summary>
	internal static unsafe void StringReleaseBuffer(aw* p, int nLength)
	{
		SimpleStringReleaseBuffer((ag*)p, nLength);
	}

	/// <summary>
	/// Returns the std::string to short form: a heap buffer is freed when built is set, its first
	/// newSize characters kept in place; the capacity becomes 15 and the length newSize.
	/// </summary>
	internal static unsafe void StdStringTidy(basic_string* p, bool built, uint newSize)
	{
		if (built && *(uint*)((byte*)p + 20) > 15U)
		{
			sbyte* heap = *(sbyte**)p;
			Buffer.MemoryCopy(heap, p, 16, newSize);
			delete(heap);
		}
		*(uint*)((byte*)p + 20) = 15U;
		*(uint*)((byte*)p + 16) = newSize;
		*((sbyte*)p + newSize) = 0;
	}

	/// <summary>
	/// Assigns count characters of _Ptr: in place up to 15, past that in a heap buffer of count
	/// characters and a terminator.
	/// </summary>
	internal static unsafe basic_string* StdStringAssign(basic_string* p, sbyte* _Ptr, uint count)
	{
		if (count > *(uint*)((byte*)p + 20))
		{
			StdStringTidy(p, true, 0U);
			*(sbyte**)p = (sbyte*)@new(count + 1U);
			*(uint*)((byte*)p + 20) = count;
		}
		sbyte* text = (*(uint*)((byte*)p + 20) > 15U) ? *(sbyte**)p : (sbyte*)p;
		Buffer.MemoryCopy(_Ptr, text, count, count);
		text[count] = 0;
		*(uint*)((byte*)p + 16) = count;
		return p;
	}
}
