using System;
using System.Xml.Serialization;
using OpenTK;
#if __ANDROID__
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Animation;
#elif __IOS__
using GLKit;
using UIKit;
using OpenTK.Platform.iPhoneOS;
using IxlaRel.OpenGL.UI.States;
#elif __MACOS__
using OpenTK;
using AppKit;
using Foundation;
using IxlaRel.OpenGL.UI.States;
#endif
using IxlaRel.OpenGL.UI.Settings;
#if __ANDROID__
using IxlaRel.OpenGL.UI.Renderers;
#endif
#if __ANDROID__
using OutputType = System.String;
#elif __IOS__ || __MACOS__
using OutputType = System.String;
#endif

namespace IxlaRel.OpenGL.UI.Controls
{
	#region Event handlers

	public delegate void InputEventHandler(object sender, InputEventArgs e);

	#endregion
}
