namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Mouse buttons.
    /// </summary>
    public enum FNMouseButton
    {
        Left,
        Right
    }
}
