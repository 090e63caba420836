namespace IxlaRel.OpenGL.UI
{
	#region Enumerations

	/// <summary>
	/// Direction of a swipe.
	/// </summary>
	public enum FNSwipeDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	#endregion
}
