namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// How an FNLine ends: flat at the point, extended by half the width, or rounded.
	/// </summary>
	public enum FNLineCap
	{
		Butt,
		Square,
		Round
	}

	#endregion
}
