using System;

namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Kinds of user input; a control's InputTypes combines them.
	/// </summary>
	[Flags]
	public enum FNInputType
	{
		None = 0,
		Touch = 1,
		Mouse = 2,
		Char = 4,
		Key = 8,
		/// <summary>
		/// Tab and Shift+Tab move the focus through the control's focusable descendants.
		/// </summary>
		Tab = 16
	}

	#endregion
}
