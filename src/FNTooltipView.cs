using System;

namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// What the canvas's tooltips show.
	/// </summary>
	[Flags]
	public enum FNTooltipView
	{
		None = 0,
		Number = 1,
		Text = 2,
		NumberText = Number | Text
	}

	#endregion
}
