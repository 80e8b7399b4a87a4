/*
 * Stand-ins for the six cloud connectors. Each serves its own folder under NXSTUB_ROOT in place
 * of the remote service; WebDav serves one folder per server number it is given.
 */
namespace NxCloud.Dropbox
{
	public sealed class Dropbox : Base.FolderStorage
	{
		public Dropbox() : base("Dropbox")
		{
		}
	}
}

namespace NxCloud.GoogleDrive
{
	public sealed class GoogleDrive : Base.FolderStorage
	{
		public GoogleDrive() : base("GoogleDrive")
		{
		}
	}
}

namespace NxCloud.SkyDrive
{
	public sealed class SkyDrive : Base.FolderStorage
	{
		public SkyDrive() : base("SkyDrive")
		{
		}
	}
}

namespace NxCloud.Box
{
	public sealed class BoxDrive : Base.FolderStorage
	{
		public BoxDrive() : base("Box")
		{
		}
	}
}

namespace NxCloud.HiDrive
{
	public sealed class HiDrive : Base.FolderStorage
	{
		public HiDrive() : base("HiDrive")
		{
		}
	}
}

namespace NxCloud.WebDav
{
	public sealed class WebDav : Base.FolderStorage
	{
		public WebDav(int server) : base("WebDav" + server)
		{
		}
	}
}
