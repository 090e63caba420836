using System;

namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Show makes the animated control visible when the animation starts; Hide hides it when
	/// the animation ends.
	/// </summary>
	[Flags]
	public enum FNAnimationFlags
	{
		None = 0,
		Show = 1,
		Hide = 2
	}

	#endregion
}
