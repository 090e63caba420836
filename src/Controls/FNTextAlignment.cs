namespace IxlaRel.OpenGL.UI.Controls
{
	#region Enumerations

	/// <summary>
	/// Where a label places its text within its frame.
	/// </summary>
	public enum FNTextAlignment
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}

	#endregion
}
