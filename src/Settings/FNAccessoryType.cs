using System.Xml.Serialization;
using IxlaRel.OpenGL.UI.Controls;
using OpenTK;
#if __ANDROID__
using Android.Graphics;
using Android.Views;
#elif __MACOS__
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
#endif

namespace IxlaRel.OpenGL.UI.Settings
{
	#region Enumerations

	/// <summary>
	/// Item accessory type.
	/// </summary>
	public enum FNAccessoryType
	{
		None,
		Check,
		Chevron,
		Delete,
		Edit,
		Settings,
		Add,
		Copy,
		Custom
	}

	#endregion
}
