using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.ES20;
using OpenTK.Input;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Automation;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// The GL view in which the controls are drawn. It holds the root control, sized to the view,
    /// runs the frame loop (timers, animations, redraw when dirty), and turns the window's mouse and
    /// keyboard into the controls' touch, mouse, key and character input.
    /// </summary>
    public class FNCanvas : GameViewBase
    {
        public static Color DefaultModalOverlayColor = Color.FromArgb(128, Color.Black);
        public static Color DefaultBackgroundColor = Color.Black;

        /// <summary>
        /// A second click within this many seconds also sends a DoubleTap.
        /// </summary>
        public static double DoubleTapTime = 0.5;

        protected FNControl rootControl;
        protected FNControl focusControl;
        protected readonly List<FNAnimation> animations = new List<FNAnimation>();
        protected readonly Dictionary<string, FNFont> fonts = new Dictionary<string, FNFont>();
        protected double time;
        protected double lastClickTime = double.MinValue;
        protected bool leftButtonDown, rightButtonDown;
        protected FNControl mouseControl;
        protected FNControl lastClickControl;
        protected bool automationEnabled;

        public FNCanvas(int width, int height, string title) : base(width, height, title)
        {
            rootControl = new FNControl(this, "root", new Rectangle(Point.Empty, Size), DefaultBackgroundColor);
            rootControl.InputTypes = FNInputType.Key | FNInputType.Tab;
            SoftInput = new FNSoftInput();
            VoiceCommandReceiver = new FNVoiceCommandReceiver(this);
        }

        /// <summary>
        /// Pixel size for a size given at the design scale, which is 1 on the desktop.
        /// </summary>
        public static int Scale(int value)
        {
            return value;
        }

        #region Properties

        public FNControl RootControl
        {
            get { return rootControl; }
        }

        /// <summary>
        /// The control that takes every touch while it is visible.
        /// </summary>
        public FNControl ModalControl { get; set; }

        /// <summary>
        /// The control that gets key and character input first.
        /// </summary>
        public FNControl FocusControl
        {
            get { return focusControl; }
            set
            {
                if (value != focusControl)
                {
                    var oldFocusControl = focusControl;
                    focusControl = value;
                    if (oldFocusControl != null)
                    {
                        oldFocusControl.SetNeedsRefresh();
                        oldFocusControl.FireFocusChanged();
                    }
                    focusControl?.FireFocusChanged();
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The control that took the current touch; it gets the touch's moves and release.
        /// </summary>
        public FNControl TouchControl { get; set; }

        /// <summary>
        /// True when the view must be drawn again.
        /// </summary>
        public bool IsDirty { get; set; } = true;

        /// <summary>
        /// When set, controls made on this canvas get virtual views for automation.
        /// </summary>
        public bool AutomationEnabled
        {
            get { return automationEnabled; }
            set
            {
                automationEnabled = value;
                // the root control, made before this could be set, gets its view too
                if (value && rootControl.VirtualView == null) rootControl.VirtualView = new FNVirtualViewGroup(rootControl);
            }
        }

        /// <summary>
        /// The model view matrix of what is being drawn; the shaders multiply it by the projection.
        /// </summary>
        public Matrix4 ModelViewMatrix { get; set; } = Matrix4.Identity;

        public FNTooltipView TooltipView { get; set; }

        public FNVoiceCommandReceiver VoiceCommandReceiver { get; }

        public FNSoftInput SoftInput { get; }

        #endregion

        #region Frame loop

        /// <summary>
        /// Advances the frame by the given seconds: runs the delegates other threads queued, ticks
        /// the timers and steps the animations.
        /// </summary>
        public void AdvanceFrame(double seconds)
        {
            RunPendingInvokes();
            time += seconds;
            FNTimer.AdvanceAll(seconds);
            foreach (var animation in animations.ToArray())
            {
                if (animation.Advance(seconds))
                {
                    animations.Remove(animation);
                    animation.End();
                }
            }
        }

        /// <summary>
        /// Refreshes and draws the controls and their tooltips if anything changed since the last
        /// draw; returns whether it drew.
        /// </summary>
        public bool Render()
        {
            if (!IsDirty) return false;
            IsDirty = false;
            rootControl.RefreshAll();

            GL.Viewport(0, 0, Size.Width, Size.Height);
            GL.Disable(EnableCap.ScissorTest);
            GL.ClearColor(0, 0, 0, 1);
            GL.Clear(ClearBufferMask.ColorBufferBit);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Enable(EnableCap.ScissorTest);
            FNShader.ProjectionMatrix = Matrix4.CreateOrthographicOffCenter(0, Size.Width, Size.Height, 0, -1, 1);

            rootControl.DrawControl(rootControl, new FNDrawState(this));
            // tooltips are laid out in canvas coordinates and drawn over every control
            rootControl.DrawTooltips(new FNDrawState(this));
            GL.Disable(EnableCap.ScissorTest);
            return true;
        }

        protected override void OnUpdateFrame(FrameEventArgs e)
        {
            base.OnUpdateFrame(e);
            AdvanceFrame(e.Time);
        }

        protected override void OnRenderFrame(FrameEventArgs e)
        {
            base.OnRenderFrame(e);
            if (Render()) SwapBuffers();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            rootControl.Size = Size;
            IsDirty = true;
        }

        protected override void OnContextSet(EventArgs e)
        {
            base.OnContextSet(e);
            FNShader.Recontext();
            // every bitmap and glyph atlas, shown by a live control or not, is uploaded again
            FNBitmap.RecontextAll();
            FNControl.RecontextAll();
            IsDirty = true;
        }

        /// <summary>
        /// Redraws; with force, every control is refreshed first.
        /// </summary>
        public void Refresh(bool force)
        {
            rootControl.RefreshAll(force);
            IsDirty = true;
        }

        #endregion

        #region Animations

        /// <summary>
        /// Starts the animation; the frame update advances it.
        /// </summary>
        public void Animate(FNAnimation animation)
        {
            animations.Add(animation);
            animation.Begin();
            IsDirty = true;
        }

        public bool IsControlBeingAnimated(FNControl control)
        {
            foreach (var animation in animations)
                if (animation.control == control) return true;
            return false;
        }

        #endregion

        #region Fonts

        /// <summary>
        /// A font of the given pixel size, made once for each combination of arguments.
        /// </summary>
        public FNFont GetFont(int size, bool bold = false, bool italic = false, bool underline = false, bool shadow = false)
        {
            var key = string.Format("{0} {1} {2} {3} {4}", size, bold, italic, underline, shadow);
            FNFont font;
            if (!fonts.TryGetValue(key, out font))
            {
                font = new FNFont(size, bold, italic, underline, shadow);
                fonts[key] = font;
            }
            return font;
        }

        #endregion

        #region Locations

        /// <summary>
        /// The control's location on the canvas, through its ancestors' locations and scroll offsets.
        /// </summary>
        public Point CanvasLocation(FNControl control)
        {
            var location = Point.Empty;
            for (var c = control; c != null; c = c.Parent)
            {
                var offset = FNScrollArea.ChildOffset(c);
                location.X += c.X - offset.X;
                location.Y += c.Y - offset.Y;
            }
            return location;
        }

        /// <summary>
        /// The part of the control that its ancestors leave visible, in canvas coordinates.
        /// </summary>
        public Rectangle VisibleControlRect(FNControl control)
        {
            var rect = new Rectangle(CanvasLocation(control), control.Size);
            for (var c = control.Parent; c != null; c = c.Parent)
                rect.Intersect(new Rectangle(CanvasLocation(c), c.Size));
            return rect;
        }

        #endregion

        #region Focus

        /// <summary>
        /// Shows the soft keyboard while an editable text input has focus for editing.
        /// </summary>
        public void SetFocusControlForEditing(bool editing)
        {
            var textInput = focusControl as FNTextInput;
            if (editing && textInput != null && !textInput.ReadOnly)
                SoftInput.ShowKeyboard();
            else
                SoftInput.HideKeyboard();
        }

        #endregion

        #region Input

        /// <summary>
        /// Sends a touch to the topmost control under it (Down) or to the control that took the
        /// touch (any other action), in that control's coordinates, and to its gesture recognizers.
        /// A disabled control gets no touch.
        /// </summary>
        public void HandleTouchInput(FNTouchInput input)
        {
            var target = input.Action == FNInputAction.Down ? HitTest(input.Location) : TouchControl;
            if (target == null || !target.Enabled) return;
            var origin = CanvasLocation(target);
            var locations = new Point[input.NumTouches];
            for (var ii = 0; ii < locations.Length; ii++)
                locations[ii] = new Point(input.Locations[ii].X - origin.X, input.Locations[ii].Y - origin.Y);
            var local = new FNTouchInput(input.Action, locations);
            target.HandleTouchInput(local);
            var recognizers = target.Recognizers;
            if (recognizers != null)
                foreach (var recognizer in recognizers.ToArray()) recognizer.HandleTouchInput(local);
            input.Handled = local.Handled;
        }

        /// <summary>
        /// Sends a mouse input to the control under it (Down and Wheel) or to the control that took
        /// the press, then up through the parents until one handles it.
        /// </summary>
        public void HandleMouseInput(FNMouseInput input)
        {
            var target = input.Action == FNInputAction.Move || input.Action == FNInputAction.Up ? mouseControl : HitTest(input.Location);
            for (var control = target; control != null && !input.Handled; control = control.Parent)
            {
                var origin = CanvasLocation(control);
                var local = new FNMouseInput(input.Action, input.Button, new Point(input.Location.X - origin.X, input.Location.Y - origin.Y),
                    input.Clicks, input.Delta, input.Modifiers);
                control.HandleMouseInput(local);
                if (local.Handled)
                {
                    input.Handled = true;
                    if (input.Action == FNInputAction.Down) mouseControl = control;
                }
            }
            if (input.Action == FNInputAction.Up) mouseControl = null;
        }

        /// <summary>
        /// Sends a key to the focused control (or the root), then up through its parents until one
        /// handles it.
        /// </summary>
        public void HandleKeyInput(FNKeyInput input)
        {
            for (var control = focusControl ?? rootControl; control != null && !input.Handled; control = control.Parent)
                control.HandleKeyInput(input);
        }

        /// <summary>
        /// Sends a character to the focused control (or the root), then up through its parents
        /// until one handles it.
        /// </summary>
        public void HandleCharInput(FNCharInput input)
        {
            for (var control = focusControl ?? rootControl; control != null && !input.Handled; control = control.Parent)
                control.HandleCharInput(input);
        }

        /// <summary>
        /// The topmost control at the canvas location; a visible modal control takes every location.
        /// </summary>
        protected FNControl HitTest(Point location)
        {
            var modal = ModalControl;
            if (modal != null && modal.Visible)
            {
                var origin = modal.Parent != null ? CanvasLocation(modal.Parent) : Point.Empty;
                return modal.HitTest(new Point(location.X - origin.X, location.Y - origin.Y)) ?? modal;
            }
            return rootControl.HitTest(location);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            var location = new Point(e.X, e.Y);
            if (e.Button == MouseButton.Left)
            {
                leftButtonDown = true;
                HandleTouchInput(new FNTouchInput(FNInputAction.Down, location));
                // only a second click on the control that took the first is a double tap
                if (time - lastClickTime <= DoubleTapTime && TouchControl == lastClickControl)
                {
                    HandleTouchInput(new FNTouchInput(FNInputAction.DoubleTap, location));
                    lastClickTime = double.MinValue;
                }
                else
                {
                    lastClickTime = time;
                    lastClickControl = TouchControl;
                }
            }
            else if (e.Button == MouseButton.Right)
            {
                rightButtonDown = true;
                HandleMouseInput(new FNMouseInput(FNInputAction.Down, FNMouseButton.Right, location, 1, 0, FNKeyModifiers.None));
            }
        }

        protected override void OnMouseMove(MouseMoveEventArgs e)
        {
            base.OnMouseMove(e);
            var location = new Point(e.X, e.Y);
            if (leftButtonDown) HandleTouchInput(new FNTouchInput(FNInputAction.Move, location));
            if (rightButtonDown) HandleMouseInput(new FNMouseInput(FNInputAction.Move, FNMouseButton.Right, location, 0, 0, FNKeyModifiers.None));
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            var location = new Point(e.X, e.Y);
            if (e.Button == MouseButton.Left && leftButtonDown)
            {
                leftButtonDown = false;
                HandleTouchInput(new FNTouchInput(FNInputAction.Up, location));
            }
            else if (e.Button == MouseButton.Right && rightButtonDown)
            {
                rightButtonDown = false;
                HandleMouseInput(new FNMouseInput(FNInputAction.Up, FNMouseButton.Right, location, 1, 0, FNKeyModifiers.None));
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // FNControl takes 120 a notch
            HandleMouseInput(new FNMouseInput(FNInputAction.Wheel, FNMouseButton.Left, new Point(e.X, e.Y), 0, e.Delta * 120, FNKeyModifiers.None));
        }

        protected override void OnKeyDown(KeyboardKeyEventArgs e)
        {
            base.OnKeyDown(e);
            FNKeyCode key;
            if (!keyCodes.TryGetValue(e.Key, out key)) return;
            var modifiers = FNKeyModifiers.None;
            if (e.Shift) modifiers |= FNKeyModifiers.Shift;
            if (e.Control) modifiers |= FNKeyModifiers.Control;
            if (e.Alt) modifiers |= FNKeyModifiers.Alt;
            HandleKeyInput(new FNKeyInput(key, modifiers));
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // the shift that typed a character is part of the character
            if (!char.IsControl(e.KeyChar)) HandleCharInput(new FNCharInput(e.KeyChar, FNKeyModifiers.None));
        }

        private static readonly Dictionary<Key, FNKeyCode> keyCodes = new Dictionary<Key, FNKeyCode>
        {
            { Key.Tab, FNKeyCode.Tab }, { Key.Enter, FNKeyCode.Enter }, { Key.KeypadEnter, FNKeyCode.Enter },
            { Key.Escape, FNKeyCode.Escape }, { Key.Home, FNKeyCode.Home }, { Key.End, FNKeyCode.End },
            { Key.PageUp, FNKeyCode.PageUp }, { Key.PageDown, FNKeyCode.PageDown }, { Key.Left, FNKeyCode.Left },
            { Key.Up, FNKeyCode.Up }, { Key.Right, FNKeyCode.Right }, { Key.Down, FNKeyCode.Down }
        };

        #endregion
    }
}
