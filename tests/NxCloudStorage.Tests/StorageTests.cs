/*
 * Creates a storage object per service through NxCloudStorageCreate and checks it by reading
 * fields at fixed offsets. These are the proxy at +4, the error texts at +16 and +20, the
 * connector at +60, the auth panel at +64 and the connector's GC handle at +68. Failing operations
 * record a code on the object and then raise it as Win32Exception, so tests compare the thrown
 * code with StorageGetLastResult. Listings come from the temporary root Native prepares, where
 * each service folder holds one entry named after itself.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NxCloud.Authentication;
using NxCloud.Base;
using Xunit;

public unsafe class StorageTests
{
	private const tagNX_CLOUDSTORAGE Dropbox = tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_DROPBOX;

	private static void CheckFolder(CNxStorageBase* p, string folder)
	{
		fixed (char* pszFolder = folder)
		{
			Module1.StorageCheckFolder(p, pszFolder);
		}
	}

	private static int Connected(CNxStorageBase* p)
	{
		int connected;
		// The connected flag comes back through the out pointer.
		Module1.StorageIsConnected(p, &connected);
		return connected;
	}

	[Theory]
	[InlineData(0, typeof(NxCloud.Dropbox.Dropbox))]
	[InlineData(1, typeof(NxCloud.GoogleDrive.GoogleDrive))]
	[InlineData(2, typeof(NxCloud.SkyDrive.SkyDrive))]
	[InlineData(3, typeof(NxCloud.Box.BoxDrive))]
	[InlineData(4, typeof(NxCloud.HiDrive.HiDrive))]
	[InlineData(5, typeof(NxCloud.WebDav.WebDav))]
	[InlineData(6, typeof(NxCloud.WebDav.WebDav))]
	[InlineData(7, typeof(NxCloud.WebDav.WebDav))]
	[InlineData(8, typeof(NxCloud.WebDav.WebDav))]
	public void CreateBuildsEachServiceOverItsOwnFolder(int service, Type connector)
	{
		CNxStorageBase* p = Native.Create((tagNX_CLOUDSTORAGE)service);
		ICloudStorage storage = Module1.GetStorage((h*)((byte*)p + 60));
		Assert.IsType(connector, storage);
		// The GC handle at +68 resolves to the same connector object.
		Assert.Same(storage, GCHandle.FromIntPtr((IntPtr)(*(int*)((byte*)p + 68))).Target);
		Assert.IsType<OAuthWinformsPanel>(Module1.GetAuthPanel((i*)((byte*)p + 64)));
		Assert.NotNull(Module1.GetDelegateProxyTarget((m*)((byte*)p + 4)));
		ICloudStorageItemCollection items = null;
		fixed (char* root = "/")
		{
			// Listing "/" returns 1, and the single entry is named after the service's folder.
			Assert.Equal(1, Module1.StorageGetFolderItems(p, root, ref items));
		}
		Assert.Equal(new[] { Native.ServiceFolders[service] }, items);
	}

	[Fact]
	public void UnknownServiceGivesInvalidArgumentAndNoHandle()
	{
		// The handle starts non-null so the test shows a failed create writes null.
		void* handle = &handle;
		Assert.Equal(-2147024809, Module1.NxCloudStorageCreate((tagNX_CLOUDSTORAGE)9, &handle));
		Assert.True(handle == null);
	}

	[Fact]
	public void ResolverLoadsOnlyAssembliesBesideTheLibrary()
	{
		// A name with a version resolves by its simple name. A missing assembly gives null rather
		// than throwing.
		Assert.Equal("NxCloud", AssemblyResolver.MyResolveEventHandler(null, new ResolveEventArgs("NxCloud, Version=0.0.0.0")).GetName().Name);
		Assert.Null(AssemblyResolver.MyResolveEventHandler(null, new ResolveEventArgs("NxCloud.Missing")));
	}

	[Fact]
	public void SetErrorKeepsTheFirstFailureUntilCleared()
	{
		CNxStorageBase* p = Native.Create(Dropbox);
		fixed (char* first = "first", second = "second", source = "source")
		{
			Module1.StorageSetError(p, -5, first, first);
			// The second call keeps the result -5 but replaces the text with "second" and the
			// source at +20 with "source".
			Module1.StorageSetError(p, 7, second, source);
			Assert.Equal(-5, Module1.StorageGetLastResult(p));
			CString* text = Native.NewString("stale");
			Assert.Equal(0, Module1.NxCloudStorageGetErrorText(p, text));
			Assert.Equal("second", Native.Text(text));
			Assert.Equal("source", Native.Text((byte*)p + 20));
			// Clearing empties both texts and the result, so the next error's 7 is recorded.
			Module1.StorageClearError(p);
			Assert.Equal(0, Module1.StorageGetLastResult(p));
			Assert.Equal("", Native.Text((byte*)p + 16) + Native.Text((byte*)p + 20));
			Module1.StorageSetError(p, 7, second, source);
			Assert.Equal(7, Module1.StorageGetLastResult(p));
		}
	}

	[Fact]
	public void ErrorTextOfANullHandleIsEmpty()
	{
		CString* text = Native.NewString("stale");
		// The output string is emptied even when the handle is null.
		Assert.Equal(-2147024809, Module1.NxCloudStorageGetErrorText(null, text));
		Assert.Equal("", Native.Text(text));
	}

	[Fact]
	public void ThrowErrorOverwritesTheResultAndThrowsIt()
	{
		CNxStorageBase* p = Native.Create(Dropbox);
		fixed (char* message = "message")
		{
			Module1.StorageSetError(p, -5, message, message);
		}
		// Throwing replaces the kept -5 with -7, unlike a second StorageSetError.
		Assert.Equal(-7, Assert.Throws<Win32Exception>(() => Module1.StorageThrowError(p, -7)).NativeErrorCode);
		Assert.Equal(-7, Module1.StorageGetLastResult(p));
	}

	[Fact]
	public void CheckFolderConnectsThroughTheProxyAndCloseDisconnects()
	{
		CNxStorageBase* p = Native.Create(Dropbox);
		*(long*)((byte*)p + 32) = 12345;
		CheckFolder(p, "/Dropbox");
		Assert.Equal(1, Connected(p));
		Assert.Equal(0L, *(long*)((byte*)p + 32));
		// A missing folder both throws and records its code.
		Assert.Equal(-2147287037, Assert.Throws<Win32Exception>(() => CheckFolder(p, "/missing")).NativeErrorCode);
		Assert.Equal(-2147287037, Module1.StorageGetLastResult(p));
		Module1.StorageClose(p);
		Assert.Equal(0, Connected(p));
		// Closing an already closed object is allowed and leaves it disconnected.
		Module1.StorageClose(p);
		Assert.Equal(0, Connected(p));
		// The connector was closed, so the next listing connects again.
		CheckFolder(p, "/Dropbox");
		Assert.Equal(1, Connected(p));
	}

	[Theory]
	[InlineData(119, 800, 600, 1)]
	[InlineData(120, 1000, 750, 2)]
	[InlineData(144, 1200, 900, 3)]
	[InlineData(192, 1400, 1000, 4)]
	public void AuthPanelIsSizedByTheScreenDpiAndParentedToTheWindow(int dpi, int width, int height, int zoom)
	{
		// The DPI is supplied through NXSTUB_DPI before the object is created.
		Environment.SetEnvironmentVariable("NXSTUB_DPI", dpi.ToString());
		CNxStorageBase* p = Native.Create(Dropbox);
		using (Form window = new Form())
		{
			Module1.StorageInitAuthPanel(p, (HWND__*)window.Handle);
			OAuthWinformsPanel panel = Module1.GetAuthPanel((i*)((byte*)p + 64));
			Assert.Equal(new[] { width, height, zoom }, new[] { panel.Width, panel.Height, panel.ZoomOps });
			Assert.NotNull(panel.Parent);
			// The panel's parent is the NativeWindow that wraps the form's handle.
			Assert.Same(NativeWindow.FromHandle(window.Handle), panel.Parent);
		}
	}

	[Fact]
	public void LoginsRecordAndThrowNotImplementedWhileWebDavAcceptsTokens()
	{
		CNxStorageBase* p = Native.Create(Dropbox);
		CString* tokens = Native.NewString("tokens");
		Action[] logins =
		{
			() => Module1.StorageLogin(p, null, tokens),
			() => Module1.StorageLoginWithPassword(p, null, null, null),
			() => Module1.StorageSetTokens(p, tokens),
		};
		foreach (Action login in logins)
		{
			// The error is cleared first, because otherwise the first recorded code would be kept.
			Module1.StorageClearError(p);
			Assert.Equal(-2147467263, Assert.Throws<Win32Exception>(login).NativeErrorCode);
			Assert.Equal(-2147467263, Module1.StorageGetLastResult(p));
		}
		CNxStorageBase* webDav = Native.Create(tagNX_CLOUDSTORAGE.NX_CLOUDSTORAGE_WEBDAV);
		// WebDav's own token setter succeeds and leaves the result at 0.
		Module1.WebDavSetTokens((CNxWebDav*)webDav, tokens);
		Assert.Equal(0, Module1.StorageGetLastResult(webDav));
	}
}
