using System;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Modifier keys held with a key or character.
    /// </summary>
    [Flags]
    public enum FNKeyModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4
    }
}
