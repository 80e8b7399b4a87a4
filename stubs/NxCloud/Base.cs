/*
 * Stand-in for the connector library's base types: the interfaces, event types and the shared
 * folder listing of every connector. In place of a remote service, each connector serves a folder
 * of its own under the setting NXSTUB_ROOT (the current directory when unset).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NxCloud.Base
{
	public delegate void ConnectionEventHandler(object sender, ref bool handled);

	public delegate void OperationEventHandler(object sender);

	public delegate void RequestStartingEventHandler(object sender, HttpRequestContext context, ref bool handled);

	public delegate void RequestCompletedEventHandler(object sender, HttpRequestContext context);

	public interface ICloudBase
	{
		void Close();
	}

	public interface ICloudStorage : ICloudBase
	{
		event ConnectionEventHandler Connecting;
		event ConnectionEventHandler Connected;
		event OperationEventHandler OperationStarted;
		event OperationEventHandler OperationFinished;
		event RequestStartingEventHandler RequestStarting;
		event RequestCompletedEventHandler RequestCompleted;

		/// <summary>
		/// The items of a folder, or null when the service has no such folder.
		/// </summary>
		ICloudStorageItemCollection GetFolderItems(string folderPath);
	}

	public interface ICloudStorageItemCollection : IReadOnlyCollection<string>
	{
	}

	public sealed class HttpRequestContext
	{
	}

	public sealed class NxAntiFreeze
	{
	}

	/// <summary>
	/// A connector over one folder: it connects on first use and lists folders by reading them.
	/// </summary>
	public abstract class FolderStorage : ICloudStorage
	{
		private sealed class ItemCollection : List<string>, ICloudStorageItemCollection
		{
			public ItemCollection(IEnumerable<string> items) : base(items)
			{
			}
		}

		private readonly string m_serviceFolder;
		private bool m_connected;

		protected FolderStorage(string serviceFolder)
		{
			m_serviceFolder = serviceFolder;
		}

		public event ConnectionEventHandler Connecting;
		public event ConnectionEventHandler Connected;
		public event OperationEventHandler OperationStarted;
		public event OperationEventHandler OperationFinished;
		public event RequestStartingEventHandler RequestStarting;
		public event RequestCompletedEventHandler RequestCompleted;

		public ICloudStorageItemCollection GetFolderItems(string folderPath)
		{
			if (!m_connected)
			{
				bool connectHandled = false;
				Connecting?.Invoke(this, ref connectHandled);
				m_connected = true;
				Connected?.Invoke(this, ref connectHandled);
			}
			OperationStarted?.Invoke(this);
			try
			{
				HttpRequestContext context = new HttpRequestContext();
				bool handled = false;
				RequestStarting?.Invoke(this, context, ref handled);
				string root = Environment.GetEnvironmentVariable("NXSTUB_ROOT") ?? Environment.CurrentDirectory;
				string path = Path.Combine(root, m_serviceFolder, folderPath.TrimStart('/', '\\'));
				ItemCollection items = Directory.Exists(path) ? new ItemCollection(Directory.GetFileSystemEntries(path).Select(Path.GetFileName)) : null;
				RequestCompleted?.Invoke(this, context);
				return items;
			}
			finally
			{
				OperationFinished?.Invoke(this);
			}
		}

		public void Close()
		{
			m_connected = false;
		}
	}
}
