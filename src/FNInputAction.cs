namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// What a touch or mouse input reports.
	/// </summary>
	public enum FNInputAction
	{
		None,
		Down,
		Move,
		Up,
		Cancel,
		DoubleTap,
		Wheel
	}

	#endregion
}
