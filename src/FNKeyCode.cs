namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Keys the controls act on.
	/// </summary>
	public enum FNKeyCode
	{
		None,
		Tab,
		Enter,
		Escape,
		Home,
		End,
		PageUp,
		PageDown,
		Left,
		Up,
		Right,
		Down
	}

	#endregion
}
