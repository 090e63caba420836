using System;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Carries the input that a control's TouchInput, MouseInput, CharInput or KeyInput event reports.
    /// </summary>
    public class InputEventArgs : EventArgs
    {
        public InputEventArgs(FNInput input)
        {
            Input = input;
        }

        public FNInput Input { get; }
    }
}
