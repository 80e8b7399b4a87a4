/*
 * Stand-in for the connector library's sign-in panel. It keeps the size, zoom and parent window
 * that the host gives it; the sign-in pages themselves are not rebuilt, so nothing navigates and
 * the navigation events are never raised.
 */
using System.Windows.Forms;

namespace NxCloud.Authentication
{
	public delegate void NavigationEventHandler(object sender, string url);

	public class OAuthWinformsPanel
	{
		public int ZoomOps { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public NativeWindow Parent { get; set; }

#pragma warning disable CS0067
		public event NavigationEventHandler Navigating;

		public event NavigationEventHandler Navigated;
#pragma warning restore CS0067
	}
}
