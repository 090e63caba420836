/*
 * Checks that each control's automation virtual view follows the control: its place among its
 * parent's children, its bounds, visibility, name and pressed state, and that layout events wait
 * until an animation ends. Each test runs its body through the shared canvas fixture with
 * automation switched on, so the controls made inside get views. The last test reads a view's
 * screen origin from the test's own thread after the body has returned. Tests in the "Canvas"
 * collection share one fixture, and xUnit does not run tests of one collection in parallel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IxlaRel.OpenGL.UI.Automation;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    [Collection("Canvas")]
    public class AutomationTests
    {
        private readonly CanvasFixture fixture;

        public AutomationTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Runs the body with automation on, so that the controls it makes get virtual views.
        /// </summary>
        private void RunWithAutomation(Action body)
        {
            // The finally turns automation off even when an assert in the body throws, so the next
            // test on the shared canvas starts with it off.
            fixture.Run(() =>
            {
                fixture.Canvas.AutomationEnabled = true;
                try
                {
                    body();
                }
                finally
                {
                    fixture.Canvas.AutomationEnabled = false;
                }
            });
        }

        [Fact]
        public void VirtualViewsFollowTheControls()
        {
            RunWithAutomation(() =>
            {
                var canvas = fixture.Canvas;
                var panel = new FNControl(canvas, "panel", new Rectangle(10, 10, 200, 100));
                var first = new FNControl(canvas, "first", new Rectangle(0, 0, 20, 20));
                var second = new FNButton(canvas, "second", "Second");
                panel.Add(first);
                panel.Add(second);
                canvas.RootControl.Add(panel);

                // A control with children has an FNVirtualViewGroup as its view; the cast throws
                // otherwise.
                var group = (FNVirtualViewGroup)panel.VirtualView;
                Assert.Equal(new[] { first.VirtualView, second.VirtualView }, group.Children);
                Assert.Same(group, second.VirtualView.Parent);

                var events = new List<string>();
                var view = second.VirtualView;
                view.LayoutChanged += (sender, e) => events.Add("layout");
                view.VisibilityChanged += (sender, e) => events.Add("visibility");
                view.NameChanged += (sender, e) => events.Add("name " + view.Name);
                view.PressedChanged += (sender, e) => events.Add("pressed " + second.Touching);
                group.LayoutChanged += (sender, e) => events.Add("panel layout");

                panel.Location = new Point(30, 40);
                second.Location = new Point(50, 5);
                // The panel at (30,40) plus the button's offset of (50,5) puts the view at (80,45)
                // in canvas coordinates.
                Assert.Equal(new Rectangle(80, 45, second.Width, second.Height), view.BoundingRectangle);
                // (85,50) lies 5 pixels inside the button's corner, so the tap presses and then
                // releases it, giving "pressed True" and then "pressed False".
                fixture.Tap(85, 50);
                second.Visible = false;
                second.Name = "renamed";
                second.AutomationId = "secondButton";

                // The panel's move raises the panel's layout event first, then the child's.
                // Setting AutomationId raises NameChanged with Name already reading the id.
                Assert.Equal(new[] { "panel layout", "layout", "layout", "pressed True", "pressed False", "visibility",
                    "name renamed", "name secondButton" }, events);
                // A hidden control's view reports an empty bounding rectangle.
                Assert.Equal(Rectangle.Empty, view.BoundingRectangle);
            });
        }

        [Fact]
        public void ChildrenKeepTheControlsOrderAndRecycledViewsLeave()
        {
            RunWithAutomation(() =>
            {
                var canvas = fixture.Canvas;
                var panel = new FNControl(canvas, "panel");
                var other = new FNControl(canvas, "other");
                var a = new FNControl(canvas, "a");
                var b = new FNControl(canvas, "b");
                var c = new FNControl(canvas, "c");
                panel.Add(a);
                panel.Add(c);
                // Inserting at index 1 puts b between a and c, so the children follow the
                // controls' order, not the order they were added in.
                panel.Insert(1, b);
                var group = (FNVirtualViewGroup)panel.VirtualView;
                Assert.Equal(new[] { a.VirtualView, b.VirtualView, c.VirtualView }, group.Children);

                // moved to another parent, the view follows
                panel.Remove(b);
                other.Add(b);
                Assert.Equal(new[] { a.VirtualView, c.VirtualView }, group.Children);
                Assert.Same(other.VirtualView, b.VirtualView.Parent);

                // a disposed control's view, and a replaced view, are detached
                var aView = a.VirtualView;
                panel.Remove(a);
                // Removing a and adding it again moves it to the end, so its view is attached when
                // Dispose runs.
                panel.Add(a);
                a.Dispose();
                Assert.Equal(new[] { c.VirtualView }, group.Children);
                Assert.Null(aView.Control);
                var cView = c.VirtualView;
                // Giving c a new view detaches the old one: the group loses it and its Parent
                // becomes null.
                c.VirtualView = new FNVirtualView(c);
                Assert.Empty(group.Children);
                Assert.Null(cView.Parent);

                // the root has a view with the top-level controls' in order, and a stack's views
                // follow its title bar to the front at each push
                var stack = new FNStackContainer(canvas, "stack") { Frame = new Rectangle(0, 0, 200, 100) };
                canvas.RootControl.Add(panel);
                canvas.RootControl.Add(stack);
                Assert.Equal(new[] { panel.VirtualView, stack.VirtualView }, ((FNVirtualViewGroup)canvas.RootControl.VirtualView).Children);
                stack.Push(new FNControl(canvas, "one"), false);
                stack.Push(new FNControl(canvas, "two"), false);
                // After each push the stack's children must match its Controls in the same order.
                Assert.Equal(stack.Controls.Select((control) => control.VirtualView), ((FNVirtualViewGroup)stack.VirtualView).Children);
            });
        }

        [Fact]
        public void LayoutIsNotRaisedWhileAnimating()
        {
            RunWithAutomation(() =>
            {
                var canvas = fixture.Canvas;
                var panel = new FNControl(canvas, "panel", new Rectangle(0, 0, 100, 100));
                var child = new FNControl(canvas, "child", new Rectangle(0, 0, 10, 10));
                panel.Add(child);
                canvas.RootControl.Add(panel);
                var layouts = 0;
                child.VirtualView.LayoutChanged += (sender, e) => layouts++;
                // Over a length of 1, the panel moves from x 0 to 100; AdvanceFrame uses the same
                // units, as the check after 0.5 shows.
                canvas.Animate(new FNControlAnimation(1, panel, FNAnimationFlags.None, panel.Frame, new Rectangle(100, 0, 100, 100)));
                canvas.AdvanceFrame(0.5);
                Assert.Equal(50, panel.X);
                Assert.Equal(0, layouts);
                // 0.5 plus 0.6 runs past the end, so the panel stops at 100 and the child's single
                // layout event comes only then.
                canvas.AdvanceFrame(0.6);
                Assert.Equal(100, panel.X);
                Assert.Equal(1, layouts);
            });
        }

        [Fact]
        public void CanvasScreenOriginIsAskedOnTheCanvasThread()
        {
            // Both are set inside the lambda and read after RunWithAutomation returns, outside the
            // fixture's Run.
            FNVirtualView view = null;
            var expected = Point.Empty;
            RunWithAutomation(() =>
            {
                var control = new FNControl(fixture.Canvas, "control");
                fixture.Canvas.RootControl.Add(control);
                view = control.VirtualView;
                expected = fixture.Canvas.PointToScreen(Point.Empty);
            });
            // from the test's own thread, so the canvas must run it through Invoke
            Assert.Equal(expected, view.CanvasScreenOrigin);
        }
    }
}
