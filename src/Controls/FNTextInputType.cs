using System;
using System.Xml.Serialization;
using IxlaRel.OpenGL.UI.Settings;
using OpenTK;
#if __ANDROID__
using IxlaRel.OpenGL.UI.Renderers;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Text;
using Android.Views.InputMethods;
#elif __IOS__
using GLKit;
using UIKit;
using OpenTK.Platform.iPhoneOS;
using IxlaRel.OpenGL.Input;
using IxlaRel.OpenGL.UI.States;
using IxlaRel.OpenGL.UI.Renderers;
#elif __MACOS__
using OpenTK;
using AppKit;
using IxlaRel.OpenGL.UI.States;
using IxlaRel.OpenGL.UI.Renderers;
#endif
#if __ANDROID__
using OutputType = System.String;
#elif __IOS__ || __MACOS__
using OutputType = System.String;
#endif

namespace IxlaRel.OpenGL.UI.Controls
{
	#region Enumerations

	/// <summary>
	/// Input types.
	/// </summary>
	public enum FNTextInputType
	{
		Text,
		SignedInt,
		UnsignedInt
	}

	#endregion
}
