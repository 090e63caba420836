namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Which way a tooltip's title extends from its number.
	/// </summary>
	public enum FNTooltipDirection
	{
		/// <summary>
		/// Leaves the direction as it is.
		/// </summary>
		Default,
		Right,
		Left
	}

	#endregion
}
