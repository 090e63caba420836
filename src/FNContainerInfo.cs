using System;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// What a control says about itself to the stack container that shows it: its title, the
    /// back button title for the screen above it, the title bar controls and how it is shown.
    /// </summary>
    public class FNContainerInfo : IDisposable
    {
        public FNControl Container { get; set; }
        public string Title { get; set; } = "";
        public string BackButtonTitle { get; set; } = "Back";
        public bool NoTitleBar { get; set; }
        public bool NoBackButton { get; set; }
        public bool DisposeOnClose { get; set; }
        public FNControlList LeftControls { get; } = new FNControlList();
        public FNControlList RightControls { get; } = new FNControlList();

        /// <summary>
        /// Disposes the title bar controls, which belong to the control.
        /// </summary>
        public void Dispose()
        {
            foreach (var control in LeftControls) control.Dispose();
            foreach (var control in RightControls) control.Dispose();
            LeftControls.Clear();
            RightControls.Clear();
            Container = null;
        }
    }
}
