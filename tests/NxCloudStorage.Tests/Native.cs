using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

/// <summary>
/// What the tests do in the host's place: standalone CStrings, and storage objects created over a
/// stand-in root where each service folder holds one entry named after that folder.
/// </summary>
internal static unsafe class Native
{
	internal static readonly string[] ServiceFolders = { "Dropbox", "GoogleDrive", "SkyDrive", "Box", "HiDrive", "WebDav5", "WebDav6", "WebDav7", "WebDav8" };

	static Native()
	{
		string root = Path.Combine(Path.GetTempPath(), "nxstub-" + Guid.NewGuid().ToString("N"));
		foreach (string folder in ServiceFolders)
		{
			Directory.CreateDirectory(Path.Combine(root, folder, folder));
		}
		Environment.SetEnvironmentVariable("NXSTUB_ROOT", root);
	}

	internal static CNxStorageBase* Create(tagNX_CLOUDSTORAGE service)
	{
		void* handle;
		Assert.Equal(0, Module1.NxCloudStorageCreate(service, &handle));
		return (CNxStorageBase*)handle;
	}

	/// <summary>
	/// A standalone CString lives in 8 zeroed bytes.
	/// </summary>
	internal static CString* NewString(string text)
	{
		CString* s = (CString*)Marshal.AllocHGlobal(8);
		*(long*)s = 0;
		return Assign(Module1.StringConstruct(s), text);
	}

	internal static CString* Assign(CString* s, string text)
	{
		fixed (char* t = text)
		{
			return Module1.StringAssign(s, t);
		}
	}

	internal static string Text(void* s)
	{
		return new string(Module1.SimpleStringGetString((ag*)s));
	}

	internal static int Length(void* s)
	{
		return Module1.SimpleStringGetLength((ag*)s);
	}

	/// <summary>
	/// A header field of the string's data: allocated length at -8, reference count at -4.
	/// </summary>
	internal static int Header(void* s, int offset)
	{
		return *(int*)(*(byte**)s + offset);
	}
}
