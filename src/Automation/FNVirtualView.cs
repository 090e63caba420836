using System;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
    /// <summary>
    /// What an automation client follows of a control: its name, place on the canvas and screen,
    /// its parent view, and events for the changes the control reports.
    /// </summary>
    public class FNVirtualView
    {
        protected FNControl control;

        /// <summary>
        /// Raised when the control's pressed (touching) state changes.
        /// </summary>
        public EventHandler PressedChanged;

        public event EventHandler NameChanged;
        public event EventHandler VisibilityChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler LayoutChanged;

        public FNVirtualView(FNControl control)
        {
            this.control = control;
        }

        /// <summary>
        /// The control, or null once the view is recycled.
        /// </summary>
        public FNControl Control
        {
            get { return control; }
        }

        public FNVirtualViewGroup Parent { get; internal set; }

        public virtual bool IsViewGroup
        {
            get { return false; }
        }

        /// <summary>
        /// The control's AutomationId, or its name when it has none.
        /// </summary>
        public string Name
        {
            get { return control == null ? null : control.AutomationId ?? control.Name; }
        }

        /// <summary>
        /// The control's rectangle on the canvas; empty when it is hidden or recycled.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get { return control == null ? Rectangle.Empty : control.BoundingRectangle; }
        }

        /// <summary>
        /// The canvas's origin on the screen, asked of the canvas on its own thread.
        /// </summary>
        public Point CanvasScreenOrigin
        {
            get { return control.GetCanvasScreenOrigin(); }
        }

        /// <summary>
        /// Detaches the view from its control and parent.
        /// </summary>
        public void Recycle()
        {
            Parent?.Children.Remove(this);
            Parent = null;
            control = null;
        }

        public void RaiseNameChange()
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseVisibilityChange()
        {
            VisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseEnabledChange()
        {
            EnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseLayoutChange()
        {
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Follows the control to its new parent's view.
        /// </summary>
        public void UpdateParent(FNControl parent)
        {
            var group = parent.VirtualView as FNVirtualViewGroup;
            if (group != Parent)
            {
                Parent?.Children.Remove(this);
                Parent = group;
            }
        }
    }
}
