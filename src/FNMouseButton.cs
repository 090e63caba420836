namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Mouse buttons.
	/// </summary>
	public enum FNMouseButton
	{
		Left,
		Right
	}

	#endregion
}
