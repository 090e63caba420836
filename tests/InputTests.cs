/*
 * Drives input into the shared canvas and checks which controls receive it, in what order and with
 * what effect. Mouse, wheel and window keyboard events are passed by reflection to FNCanvas's
 * non-public handlers, as OpenTK would call them, while touch and key input go through
 * HandleTouchInput and HandleKeyInput. Each test adds controls inside fixture.Run, logs events
 * into lists and compares whole lists, so order matters. Timed gestures move time only through
 * Canvas.AdvanceFrame, since the fixture's loop advances by zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using OpenTK;
using OpenTK.Input;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    [Collection("Canvas")]
    public class InputTests
    {
        private readonly CanvasFixture fixture;

        public InputTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        private FNCanvas Canvas { get { return fixture.Canvas; } }

        // the window's events, as OpenTK hands them to the canvas's overrides
        private void Window(string handler, EventArgs e)
        {
            // Looks the handler up by name among FNCanvas's non-public instance methods and calls
            // it with the single event argument; the name must match one such method.
            typeof(FNCanvas).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Canvas, new object[] { e });
        }

        /// <summary>
        /// The last argument marks the button as pressed; Release passes false.
        /// </summary>
        private void Press(int x, int y, MouseButton button = MouseButton.Left) { Window("OnMouseDown", new MouseButtonEventArgs(x, y, button, true)); }
        /// <summary>
        /// Reports only the new position, with zero movement deltas.
        /// </summary>
        private void Move(int x, int y) { Window("OnMouseMove", new MouseMoveEventArgs(x, y, 0, 0)); }
        private void Release(int x, int y, MouseButton button = MouseButton.Left) { Window("OnMouseUp", new MouseButtonEventArgs(x, y, button, false)); }
        /// <summary>
        /// Press and release at one point with no move between; Drag adds one move to the end point
        /// before releasing there.
        /// </summary>
        private void Click(int x, int y) { Press(x, y); Release(x, y); }
        private void Drag(int x1, int y1, int x2, int y2) { Press(x1, y1); Move(x2, y2); Release(x2, y2); }
        private void Wheel(int x, int y, int notches) { Window("OnMouseWheel", new MouseWheelEventArgs(x, y, 0, notches)); }
        /// <summary>
        /// Each point is one finger, so two points describe a two-finger touch.
        /// </summary>
        private void Touch(FNInputAction action, params Point[] points) { Canvas.HandleTouchInput(new FNTouchInput(action, points)); }
        private void Key(FNKeyCode key, FNKeyModifiers modifiers = FNKeyModifiers.None) { Canvas.HandleKeyInput(new FNKeyInput(key, modifiers)); }

        private FNControl Add(string name, int x, int y, int width, int height, FNControl parent = null)
        {
            var control = new FNControl(Canvas, name, new Rectangle(x, y, width, height), Color.Gray);
            (parent ?? Canvas.RootControl).Add(control);
            return control;
        }

        private FNButton Button(FNControl parent, string name, int x, int y, List<string> taps)
        {
            // The button's text is its name, and each tap adds the name to the given list; tests
            // that ignore taps pass a list they never check.
            var button = new FNButton(Canvas, name, name) { Location = new Point(x, y) };
            button.Tapped += (s, e) => taps.Add(name);
            parent.Add(button);
            return button;
        }

        [Fact]
        public void ClickTapsOnceOnlyWhenStillSingleAndReleasedInside()
        {
            fixture.Run(() =>
            {
                var control = Add("control", 100, 100, 50, 50);
                var taps = 0;
                control.Tapped += (s, e) => taps++;

                Click(120, 120);
                Assert.Equal(1, taps);
                // moved beyond DefaultMaxTouchDistance inside; released outside within it; a second finger
                Drag(105, 120, 140, 120);
                // Ends at 152, two pixels past the right edge at 150, after a 7-pixel move.
                Drag(145, 120, 152, 120);
                // One finger down, a second joins, both lift, then the first; with two fingers
                // down no tap is expected.
                Touch(FNInputAction.Down, new Point(120, 120));
                Touch(FNInputAction.Down, new Point(120, 120), new Point(130, 130));
                Touch(FNInputAction.Up, new Point(120, 120), new Point(130, 130));
                Touch(FNInputAction.Up, new Point(120, 120));
                Assert.Equal(1, taps);
            });
        }

        [Fact]
        public void TouchGoesToTopmostEnabledHitOrVisibleModalAndStaysWithIt()
        {
            fixture.Run(() =>
            {
                // In canvas terms under covers (30, 30) to (90, 90), top (50, 50) to (110, 110)
                // above it, and other (250, 10) to (300, 60); (55, 55) hits panel, under and top.
                var panel = Add("panel", 10, 10, 200, 100);
                var under = Add("under", 20, 20, 60, 60, panel);
                var top = Add("top", 40, 40, 60, 60, panel);
                var other = Add("other", 250, 10, 50, 50);
                var seen = new List<string>();
                foreach (var control in new[] { panel, under, top, other })
                    control.TouchInput += (s, e) =>
                    {
                        var touch = (FNTouchInput)e.Input;
                        // The expected list shows the location relative to the receiving control.
                        seen.Add(((FNControl)s).Name + " " + touch.Action + " " + touch.Location.X + "," + touch.Location.Y);
                    };

                // Only top, the last added of the hits, is expected to log; the move and release
                // outside it still go to top, at 260 − 50 = 210 and 20 − 50 = −30.
                Press(55, 55);
                Move(260, 20);
                Release(260, 20);
                // A visible modal takes the click from where it lands: other logs (55 − 250, 55 −
                // 10) = (−195, 45).
                Canvas.ModalControl = other;
                Click(55, 55);
                // Hidden, the modal no longer takes input and top gets the click again.
                other.Visible = false;
                Click(55, 55);
                // With top disabled the expected list gains nothing from this click, not even from
                // under beneath it.
                top.Enabled = false;
                Click(55, 55);
                Assert.Equal(new[] { "top Down 5,5", "top Move 210,-30", "top Up 210,-30", "other Down -195,45", "other Up -195,45",
                    "top Down 5,5", "top Up 5,5" }, seen);
            });
        }

        [Fact]
        public void DoubleTapDelaysTheTapAndLongPressTakesIt()
        {
            fixture.Run(() =>
            {
                var taps = new List<string>();
                // first and second listen for double taps, held only for taps and long presses.
                var first = Add("first", 0, 0, 50, 50);
                var second = Add("second", 100, 0, 50, 50);
                var held = Add("held", 0, 100, 50, 50);
                foreach (var control in new[] { first, second, held })
                {
                    var name = control.Name;
                    control.Tapped += (s, e) => taps.Add(name);
                    if (control != held) control.DoubleTapped += (s, e) => taps.Add(name + " double");
                }
                held.LongPressed += (s, e) => taps.Add("held long");

                // With a double-tap handler the single tap waits: nothing after 0.4 s, then
                // "first" once 0.6 s have passed.
                Click(10, 10);
                Canvas.AdvanceFrame(0.4);
                Assert.Empty(taps);
                Canvas.AdvanceFrame(0.2);
                // Two clicks 0.3 s apart give "first double" and no single tap.
                Click(10, 10);
                Canvas.AdvanceFrame(0.3);
                Click(10, 10);
                Canvas.AdvanceFrame(1);
                // a quick click on another control is a single click on each
                Click(10, 10);
                Canvas.AdvanceFrame(0.2);
                Click(110, 10);
                Canvas.AdvanceFrame(1);
                // a double click whose release is dragged away leaves the next click a tap
                Click(10, 10);
                Drag(10, 10, 40, 10);
                Canvas.AdvanceFrame(1);
                Click(10, 10);
                Canvas.AdvanceFrame(1);
                // In order: the delayed single tap, the double tap, the two quick clicks on
                // different controls, the double tap from the click and drag, and the last click.
                Assert.Equal(new[] { "first", "first double", "first", "second", "first double", "first" }, taps);

                taps.Clear();
                // held has no double-tap handler, so a 1 s press gives "held long" with no delay
                // to wait out.
                Press(10, 110);
                Canvas.AdvanceFrame(1);
                Release(10, 110);
                held.GenerateTapAfterLongPress = true;
                Press(10, 110);
                Canvas.AdvanceFrame(1);
                Release(10, 110);
                // not held still
                Press(10, 110);
                Move(30, 110);
                Canvas.AdvanceFrame(1);
                Release(30, 110);
                Assert.Equal(new[] { "held long", "held long", "held" }, taps);
            });
        }

        [Fact]
        public void WheelZoomsAndRightDragPansWithinLimits()
        {
            fixture.Run(() =>
            {
                var view = Add("view", 0, 0, 200, 100);
                view.ZoomEnabled = true;
                view.MinZoom = 0.5f;
                view.MaxZoom = 2;
                Add("child", 0, 0, 20, 20, view);
                var mouse = 0;
                view.MouseInput += (s, e) => mouse++;

                // One notch up at (50, 50) is expected to give a zoom of 1.1.
                Wheel(50, 50, 1);
                Assert.Equal(1.1f, view.Zoom, 4);
                // over a child that does not zoom
                Wheel(10, 10, -10);
                // -10 notches would pass MinZoom, so the zoom stops at 0.5; 20 notches likewise
                // stop at MaxZoom.
                Assert.Equal(0.5f, view.Zoom);
                Wheel(50, 50, 20);
                Assert.Equal(2f, view.Zoom);

                // The 40 by 10 right drag at zoom 2 is expected to pan 20 by 5, half the mouse
                // distance.
                Press(50, 50, MouseButton.Right);
                Move(90, 60);
                Assert.Equal(new Size(20, 5), view.Pan);
                // Released 200 by 200 from the start, which would pan 100 by 100; MaxPan at zoom 2
                // on a 200 by 100 view holds it to 50 by 25.
                Release(250, 250, MouseButton.Right);
                Assert.Equal(new Size(50, 25), view.Pan);
                // Three wheel events plus the press, move and release reached the view's
                // MouseInput handler.
                Assert.Equal(6, mouse);
            });
        }

        [Fact]
        public void TabMovesFocusThroughItsGroupAndScrollsItIntoView()
        {
            fixture.Run(() =>
            {
                var none = new List<string>();
                // group is a tab group, so Tab moves focus among its descendants; the scroll area
                // inside is also marked Tab.
                var group = Add("group", 0, 0, 300, 200);
                group.InputTypes = FNInputType.Tab;
                var first = Button(group, "first", 0, 0, none);
                // The disabled, hidden and read-only controls are expected to be skipped.
                Button(group, "disabled", 60, 0, none).Enabled = false;
                Button(group, "hidden", 120, 0, none).Visible = false;
                group.Add(new FNTextInput(Canvas, "readOnly") { Frame = new Rectangle(0, 40, 50, 20), ReadOnly = true });
                // 50 high with content 300 high, so inner at y 200 starts out of view.
                var scroll = new FNScrollArea(Canvas, "scroll") { Frame = new Rectangle(0, 80, 100, 50), InputTypes = FNInputType.Tab };
                scroll.ContentSize = new Size(50, 300);
                group.Add(scroll);
                var inner = Button(scroll, "inner", 0, 200, none);
                Button(group, "last", 150, 0, none);

                first.HasFocus = true;
                var order = new List<string>();
                for (var ii = 0; ii < 3; ii++)
                {
                    Key(FNKeyCode.Tab);
                    order.Add(Canvas.FocusControl.Name);
                    // After the first Tab the whole of inner is visible, so focusing it scrolled
                    // it into view.
                    if (ii == 0) Assert.Equal(inner.Size, Canvas.VisibleControlRect(inner).Size);
                }
                Key(FNKeyCode.Tab, FNKeyModifiers.Shift);
                order.Add(Canvas.FocusControl.Name);
                // Tab wraps from last back to first, and Shift+Tab from first back to last.
                Assert.Equal(new[] { "inner", "last", "first", "last" }, order);
            });
        }

        [Fact]
        public void EnterAndEscapeTapTheirButtons()
        {
            fixture.Run(() =>
            {
                var taps = new List<string>();
                var dialog = Add("dialog", 0, 0, 300, 200);
                dialog.InputTypes = FNInputType.Tab;
                Button(dialog, "other", 0, 0, taps);
                // Run clears the focus, so no control has it when Enter and Escape arrive.
                Button(dialog, "ok", 0, 40, taps).EnterHandler = true;
                Button(dialog, "cancel", 0, 80, taps).EscapeHandler = true;

                var enter = new KeyboardKeyEventArgs();
                // Key is set by reflection on an event object built empty.
                typeof(KeyboardKeyEventArgs).GetProperty("Key").SetValue(enter, OpenTK.Input.Key.Enter);
                Window("OnKeyDown", enter);
                Key(FNKeyCode.Escape);
                // Triggered directly, the escape handler returns true and taps cancel a second
                // time.
                Assert.True(dialog.TriggerEscapeHandler());
                Assert.Equal(new[] { "ok", "cancel", "cancel" }, taps);
            });
        }

        [Fact]
        public void KeysAndCharactersGoUpFromTheFocusUntilHandled()
        {
            fixture.Run(() =>
            {
                var seen = new List<string>();
                var outer = Add("outer", 0, 0, 300, 200);
                var inner = Add("inner", 0, 0, 200, 100, outer);
                var leaf = Button(inner, "leaf", 0, 0, seen);
                foreach (var control in new[] { outer, inner, leaf })
                {
                    // Only inner marks the input handled, so leaf and inner log it and outer never
                    // does.
                    control.KeyInput += (s, e) => { seen.Add(control.Name + " " + ((FNKeyInput)e.Input).Key); e.Input.Handled = control == inner; };
                    control.CharInput += (s, e) => { seen.Add(control.Name + " " + ((FNCharInput)e.Input).Chr); e.Input.Handled = control == inner; };
                }

                leaf.HasFocus = true;
                // A character through the window handler reaches CharInput at leaf first, then
                // inner.
                Window("OnKeyPress", new KeyPressEventArgs('a'));
                Key(FNKeyCode.Home);
                Assert.Equal(new[] { "leaf a", "inner a", "leaf Home", "inner Home" }, seen);
            });
        }

        [Fact]
        public void GestureRecognizersSeeTheirControlsTouches()
        {
            fixture.Run(() =>
            {
                var seen = new List<string>();
                // pad covers canvas (50, 50) to (250, 200).
                var pad = Add("pad", 50, 50, 200, 150);
                // The recognisers attach to pad when constructed and are not kept; the first, with
                // no direction set, is expected to report left swipes.
                new FNSwipeGestureRecognizer(pad, (s, e) => seen.Add("left"));
                new FNSwipeGestureRecognizer(pad, (s, e) => seen.Add("up")) { Direction = FNSwipeDirection.Up };
                new FNPressAndTapGestureRecognizer(pad, (s, e) => seen.Add("press and tap"));

                // A 100-pixel drag left is a left swipe, the same drag right matches neither
                // swipe, a 120-pixel drag up is an up swipe, and a 20-pixel drag left and a click
                // match none.
                Drag(200, 100, 100, 100);
                Drag(100, 100, 200, 100);
                Drag(150, 180, 150, 60);
                Drag(200, 100, 180, 100);
                Click(100, 100);
                // Holding one finger while a second taps gives a press and tap.
                Touch(FNInputAction.Down, new Point(100, 100));
                Touch(FNInputAction.Down, new Point(100, 100), new Point(150, 120));
                Touch(FNInputAction.Up, new Point(100, 100), new Point(150, 120));
                // a second tap of the second finger while the first is still held
                Touch(FNInputAction.Down, new Point(100, 100), new Point(150, 120));
                Touch(FNInputAction.Up, new Point(100, 100), new Point(150, 120));
                Touch(FNInputAction.Up, new Point(100, 100));
                Assert.Equal(new[] { "left", "up", "press and tap", "press and tap" }, seen);
            });
        }
    }
}
