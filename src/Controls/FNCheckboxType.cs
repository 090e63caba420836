namespace IxlaRel.OpenGL.UI.Controls
{
	#region Enumerations

	/// <summary>
	/// Checkbox kinds.
	/// </summary>
	public enum FNCheckboxType
	{
		Check
	}

	#endregion
}
