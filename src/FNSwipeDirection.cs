namespace IxlaRel.OpenGL.UI
{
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
}
