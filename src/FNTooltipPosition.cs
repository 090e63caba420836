using System;

namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Where a tooltip is placed around its control: one horizontal bit (Before, After, Right,
	/// Center; none means the left edge) and one vertical bit (Above, Below, Bottom, Middle; none
	/// means the top edge).
	/// </summary>
	[Flags]
	public enum FNTooltipPosition
	{
		TopLeft = 0,
		Center = 1,
		Right = 2,
		Before = 4,
		After = 8,
		Middle = 16,
		Bottom = 32,
		Above = 64,
		Below = 128,
		TopBefore = Before,
		TopAfter = After,
		MiddleRight = Middle | Right,
		/// <summary>
		/// Leaves the position as it is.
		/// </summary>
		Default = 256
	}

	#endregion
}
