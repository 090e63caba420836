using System.Xml.Serialization;
using OpenTK;
#if __ANDROID__
using Android.App;
using Android.Graphics;
#elif __IOS__
using UIKit;
#elif __MACOS__
using AppKit;
using MonoMac.CoreGraphics;
#endif

namespace IxlaRel.OpenGL.UI.Controls
{
	#region Enumerations

	/// <summary>
	/// Zoom types.
	/// </summary>
	public enum FNZoomType
	{
		None = 0,
		Fit = 1,
		Fill = 2
	}

	#endregion
}
