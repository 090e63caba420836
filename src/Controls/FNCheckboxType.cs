namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Checkbox kinds.
    /// </summary>
    public enum FNCheckboxType
    {
        Check
    }
}
