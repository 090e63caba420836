using System;
using System.Collections.Generic;
using System.Drawing;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
    /// <summary>
    /// Watches the touches its control gets and calls its handler when it sees its gesture: a
    /// swipe in the Direction of an FNSwipeGestureRecognizer, or, for an
    /// FNPressAndTapGestureRecognizer, a second finger that taps while the first is held. It
    /// registers itself in the control's Recognizers, which the canvas feeds.
    /// </summary>
    public class FNGestureRecognizer
    {
        /// <summary>
        /// How far a single finger must travel, mostly along one axis, to count as a swipe.
        /// </summary>
        public static int DefaultSwipeDistance = FNCanvas.Scale(50);

        protected FNControl control;
        protected EventHandler handler;
        private Point downLocation;
        private bool pressed, secondDown;

        public FNGestureRecognizer(FNControl control, EventHandler handler)
        {
            this.control = control;
            this.handler = handler;
            control.Recognizers.Add(this);
        }

        /// <summary>
        /// Takes a touch that the control got, in the control's coordinates.
        /// </summary>
        public virtual void HandleTouchInput(FNTouchInput input)
        {
            var swipe = this as FNSwipeGestureRecognizer;
            switch (input.Action)
            {
                case FNInputAction.Down:
                    if (input.NumTouches == 1)
                    {
                        pressed = true;
                        secondDown = false;
                        downLocation = input.Location;
                    }
                    else if (pressed)
                    {
                        secondDown = true;
                    }
                    break;
                case FNInputAction.Up:
                    if (swipe != null && pressed && input.NumTouches == 1)
                    {
                        var dx = input.Location.X - downLocation.X;
                        var dy = input.Location.Y - downLocation.Y;
                        if (Math.Max(Math.Abs(dx), Math.Abs(dy)) >= DefaultSwipeDistance)
                        {
                            var direction = Math.Abs(dx) > Math.Abs(dy) ? (dx < 0 ? FNSwipeDirection.Left : FNSwipeDirection.Right)
                                : (dy < 0 ? FNSwipeDirection.Up : FNSwipeDirection.Down);
                            if (direction == swipe.Direction) handler?.Invoke(control, EventArgs.Empty);
                        }
                    }
                    else if (swipe == null && secondDown && input.NumTouches == 2)
                    {
                        // the second finger lifts while the first is still down
                        handler?.Invoke(control, EventArgs.Empty);
                    }
                    // only the lift of the last finger ends the press
                    if (input.NumTouches <= 1) pressed = false;
                    secondDown = false;
                    break;
                case FNInputAction.Cancel:
                    pressed = secondDown = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Typed list of gesture recognizers.
    /// </summary>
    public class FNGestureRecognizerList : List<FNGestureRecognizer>
    {
    }
}
