using System;

namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Modifier keys held with a key or character.
	/// </summary>
	[Flags]
	public enum FNKeyModifiers
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4
	}

	#endregion
}
