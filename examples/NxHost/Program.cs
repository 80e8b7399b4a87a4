/*
 * The native host's part, and no more: creates the storage object for a service, sizes its
 * sign-in panel on a window of its own, checks each folder, prints what the host reads back and
 * closes the object.
 * Usage: NxHost SERVICE FOLDER...  (SERVICE: Dropbox, GoogleDrive, SkyDrive, Box, HiDrive, WebDav,
 * WebDav2, WebDav3 or WebDav4)
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

internal static unsafe class Program
{
	private static int Main(string[] args)
	{
		if (!Enum.TryParse("NX_CLOUDSTORAGE_" + args[0], true, out tagNX_CLOUDSTORAGE service))
		{
			service = (tagNX_CLOUDSTORAGE)(-1);
		}
		void* handle;
		Console.WriteLine("create {0}: result {1}", args[0], Module1.NxCloudStorageCreate(service, &handle));
		if (handle == null)
		{
			return 1;
		}
		CNxStorageBase* storage = (CNxStorageBase*)handle;
		using (Form window = new Form())
		{
			Module1.StorageInitAuthPanel(storage, (HWND__*)window.Handle);
		}
		foreach (string folder in args.Skip(1))
		{
			try
			{
				fixed (char* pszFolder = folder)
				{
					Module1.StorageCheckFolder(storage, pszFolder);
				}
				Console.WriteLine("folder {0}: found", folder);
			}
			catch (Win32Exception ex)
			{
				Console.WriteLine("folder {0}: refused with {1}", folder, ex.NativeErrorCode);
			}
		}
		int connected;
		Module1.StorageIsConnected(storage, &connected);
		Console.WriteLine("connected {0}", connected);
		Console.WriteLine("last result {0}", Module1.StorageGetLastResult(storage));
		// A standalone CString lives in 8 zeroed bytes.
		ulong slot = 0;
		Module1.StringConstruct((CString*)&slot);
		Module1.NxCloudStorageGetErrorText(handle, (CString*)&slot);
		Console.WriteLine("error text \"{0}\"", new string(Module1.SimpleStringGetString((ag*)&slot)));
		Module1.StringDestruct((CString*)&slot);
		Module1.StorageClose(storage);
		Module1.StorageIsConnected(storage, &connected);
		Console.WriteLine("connected after close {0}", connected);
		return 0;
	}
}
