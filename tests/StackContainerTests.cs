/*
 * Exercises a stack container that shows one screen at a time under a 50-pixel title bar and
 * slides screens in and out as they are pushed and popped. Each test builds a 400x300 stack on the
 * shared canvas with Stack and pushes coloured Screen controls. It steps the canvas clock with
 * AdvanceFrame to move or finish slides, then checks frames, focus, visibility, title-bar
 * contents, voice commands, drawn pixels and raised events. Tap drives the stack through touch
 * input, and TitleLabel reads the title label that is showing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    /// <summary>
    /// All classes in the xUnit "Canvas" collection share one CanvasFixture and run one after
    /// another, so every test here works on the same canvas and has to leave it settled.
    /// </summary>
    [Collection("Canvas")]
    public class StackContainerTests
    {
        /// <summary>
        /// Supplied by xUnit from the collection; it provides the canvas plus Run, Draw, Pixel and
        /// Tap.
        /// </summary>
        private readonly CanvasFixture fixture;

        public StackContainerTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Built with FromArgb rather than named colours because System.Drawing.Color equality also
        /// compares the known-colour name, so a named Color.Red would not equal an ARGB pixel value
        /// of the same red.
        /// </summary>
        private static readonly Color Red = Color.FromArgb(255, 255, 0, 0), Blue = Color.FromArgb(255, 0, 0, 255);

        private FNCanvas Canvas => fixture.Canvas;

        // Ends the slides even when an assertion fails, before the fixture disposes the stack.
        private void Run(System.Action body)
        {
            // The finally block advances the frame whether or not body throws, and a thrown
            // assertion still propagates afterwards; 10 is well past the single time unit the
            // tests use to finish a slide.
            fixture.Run(() => { try { body(); } finally { Canvas.AdvanceFrame(10); } });
        }

        private FNStackContainer Stack()
        {
            var stack = new FNStackContainer(Canvas, "stack");
            Canvas.RootControl.Add(stack);
            // The stack is added to the root before its frame is set; with a 50-pixel title bar
            // this leaves screens the area (0, 50, 400, 250).
            stack.Frame = new Rectangle(0, 0, 400, 300);
            return stack;
        }

        private FNControl Screen(string title, Color color)
        {
            // Screens start with an empty frame because the stack sets it on push. CanFocus lets
            // the tests check that the top screen takes focus, and ContainerInfo.Title is the text
            // the title bar shows for the screen.
            var screen = new FNControl(Canvas, title, Rectangle.Empty, color) { CanFocus = true };
            screen.ContainerInfo.Title = title;
            return screen;
        }

        private FNButton Button(string name, int width) => new FNButton(Canvas, name, name) { Size = new Size(width, 30) };

        /// <summary>
        /// With no text this finds the one visible title label. With text it finds a label by its
        /// text, which matters mid-slide when the outgoing and incoming labels are both present.
        /// Single throws unless exactly one label matches, so the lookup doubles as an assertion.
        /// </summary>
        private static FNLabel TitleLabel(FNStackContainer stack, string text = null) =>
            stack.TitleBar.Controls.OfType<FNLabel>().Single(l => text == null ? l.Visible : l.Text == text);

        private void Tap(FNControl control)
        {
            // Taps the control's centre in canvas coordinates through the fixture's touch path, so
            // hit testing is exercised as well as the handler.
            var p = Canvas.CanvasLocation(control);
            fixture.Tap(p.X + control.Width / 2, p.Y + control.Height / 2);
        }

        [Fact]
        public void PushesTwoScreensAndPopsBackWithTheBackButton()
        {
            Run(() =>
            {
                var stack = Stack();
                // With CapitalizeTitle set, the title "Home" is shown as "HOME".
                stack.CapitalizeTitle = true;
                var home = Screen("Home", Color.Red);
                // The back-button title comes from the screen underneath: once Details is on top,
                // the back button reads "Start".
                home.ContainerInfo.BackButtonTitle = "Start";
                stack.Push(home);
                Assert.Equal(new Rectangle(0, 50, 400, 250), home.Frame);
                Assert.True(home.HasFocus);
                Assert.False(stack.BackButton.Visible);
                Assert.Equal(Red, fixture.Draw(200, 200));
                Assert.Equal("HOME", TitleLabel(stack).Text);

                var details = Screen("Details", Color.Blue);
                stack.Push(details);
                // Halfway through the push both screens are in view: the red one still reaches x =
                // 150 and the blue one is already at x = 250. The incoming title is still right of
                // the centre, x = 200.
                Canvas.AdvanceFrame(FNStackContainer.DefaultAnimationTime / 2);
                Assert.Equal(Red, fixture.Draw(150, 200));
                Assert.Equal(Blue, fixture.Pixel(250, 200));
                var incoming = TitleLabel(stack, "DETAILS");
                Assert.True(incoming.Visible && incoming.X > 200, "incoming title at " + incoming.X);
                // Advancing a whole animation time more leaves the slide finished, whatever
                // fraction of it was left.
                Canvas.AdvanceFrame(FNStackContainer.DefaultAnimationTime);
                Assert.Equal(new Rectangle(0, 50, 400, 250), details.Frame);
                Assert.False(home.Visible);
                Assert.True(details.HasFocus);
                Assert.True(stack.BackButton.Visible);
                Assert.Equal("Start", stack.BackButton.Title);
                Assert.Equal("DETAILS", TitleLabel(stack).Text);

                Tap(stack.BackButton);
                // The pop slide shows the same split halfway through, now moving the other way.
                Canvas.AdvanceFrame(FNStackContainer.DefaultAnimationTime / 2);
                Assert.Equal(Red, fixture.Draw(150, 200));
                Assert.Equal(Blue, fixture.Pixel(250, 200));
                Canvas.AdvanceFrame(FNStackContainer.DefaultAnimationTime);
                Assert.Equal(new Rectangle(0, 50, 400, 250), home.Frame);
                Assert.True(home.Visible && home.HasFocus);
                // Popping detaches the screen from the stack; red at x = 390 shows that Home spans
                // the full width again.
                Assert.Null(details.Parent);
                Assert.False(stack.BackButton.Visible);
                Assert.Equal(Red, fixture.Draw(390, 200));
                Assert.Equal("HOME", TitleLabel(stack).Text);
            });
        }

        [Fact]
        public void TitleBarPlacesTheTopScreensControlsAndFitsItsTitle()
        {
            Run(() =>
            {
                var stack = Stack();
                var home = Screen("Home", Color.Red);
                FNButton a = Button("a", 60), b = Button("b", 60), c = Button("c", 60), r = Button("r", 80);
                b.Visible = false;
                home.ContainerInfo.LeftControls.AddRange(new[] { a, b, c });
                home.ContainerInfo.RightControls.Add(r);
                stack.Push(home);
                fixture.Draw(0, 0);
                // Left controls start at x = 2 with a 2-pixel gap between them, and hidden b is
                // skipped, so c sits at 2 + 60 + 2 = 64. Controls are centred in the 50-pixel bar
                // at y = (50 - 30) / 2 = 10, and r sits at 400 - 2 - 80 = 318.
                Assert.Equal(new Point(2, 10), a.Location);
                Assert.Equal(new Point(64, 10), c.Location);
                Assert.Equal(new Point(318, 10), r.Location);
                var title = TitleLabel(stack);
                // A title that fits is centred on the bar's middle, x = 200.
                Assert.Equal((int)(200 - title.Width / 2f), title.X);
                // hidden b takes no number: c is item two, registered for the stack
                Assert.Equal(new[] { 1, 2, 3 }, new[] { a.Tooltip.Number, c.Tooltip.Number, r.Tooltip.Number });
                Assert.Contains(Canvas.VoiceCommandReceiver.Commands, v => v.RootControl == stack && v.CommandControl == c && v.Command == "item two");

                // free area 126..316: a centred long title would overlap the left controls
                home.ContainerInfo.Title = "Wider Title Text";
                // Refresh(true) follows each title change so the bar lays out again before the
                // label is read.
                stack.Refresh(true);
                // The left controls end at 64 + 60 = 124, so the free area starts at 126. A
                // centred title would overlap those controls, so it is placed at 126 + 2 = 128
                // instead.
                Assert.Equal(128, title.X);
                home.ContainerInfo.Title = "Somewhat Longer Title Text";
                stack.Refresh(true);
                // The free width is 316 - 126 = 190. This title fits that width only in a font
                // other than the default bold title font, so the label's font changes to keep the
                // measured width within 190.
                Assert.True(title.Font.StringSize(title.Text).Width <= 190 && title.Font != Canvas.GetFont(FNFont.DefaultTitleFontSize, true));
                home.ContainerInfo.Title = "A Title Much Too Long To Fit Into The Free Space";
                stack.Refresh(true);
                // When no font fits, the text is cut and ends in an ellipsis.
                Assert.EndsWith("...", title.Text);

                var next = Screen("Next Screen Title", Color.Blue);
                next.ContainerInfo.NoBackButton = true;
                var wide = Button("wide", 150);
                next.ContainerInfo.RightControls.Add(wide);
                // Pushing without animation rebuilds the bar at once: the new screen's controls
                // replace the old screen's, and with NoBackButton the back button stays hidden.
                stack.Push(next, false);
                fixture.Draw(0, 0);
                Assert.False(stack.BackButton.Visible);
                Assert.DoesNotContain(a, stack.TitleBar.Controls);
                Assert.Contains(Canvas.VoiceCommandReceiver.Commands, v => v.RootControl == stack && v.CommandControl == wide);
                // free area 2..246: centred, the title would overlap the right control
                title = TitleLabel(stack);
                // wide sits at 400 - 2 - 150 = 248, so the free area ends at 246. A centred title
                // would reach under wide, so the title is right-aligned with a 2-pixel gap, X =
                // 246 - Width - 2.
                Assert.Equal(246 - title.Width - 2, title.X);
                // Popping without animation restores Home's left controls and removes wide
                // together with its voice command.
                stack.Pop(false);
                Assert.Contains(a, stack.TitleBar.Controls);
                Assert.DoesNotContain(wide, stack.TitleBar.Controls);
                Assert.DoesNotContain(Canvas.VoiceCommandReceiver.Commands, v => v.CommandControl == wide);
            });
        }

        [Fact]
        public void NoTitleBarGivesTheScreenTheWholeHeight()
        {
            Run(() =>
            {
                var stack = Stack();
                var root = Screen("Root", Color.Red);
                root.ContainerInfo.NoTitleBar = true;
                stack.Push(root);
                // With NoTitleBar the bar is not removed but moved to y = -50, its own height
                // above the stack, and the screen gets all 300 pixels.
                Assert.Equal(new Rectangle(0, -50, 400, 50), stack.TitleBar.Frame);
                Assert.Equal(new Rectangle(0, 0, 400, 300), root.Frame);
                var second = Screen("Second", Color.Blue);
                stack.Push(second);
                // One time unit lets the push slide finish, and the bar comes back to y = 0 for a
                // screen that has one.
                Canvas.AdvanceFrame(1);
                Assert.Equal(new Rectangle(0, 0, 400, 50), stack.TitleBar.Frame);
                Assert.Equal(new Rectangle(0, 50, 400, 250), second.Frame);
                var third = Screen("Third", Color.Green);
                third.ContainerInfo.NoTitleBar = true;
                stack.Push(third);
                Canvas.AdvanceFrame(1);
                Assert.Equal(new Rectangle(0, 0, 400, 300), third.Frame);
                // Popping from a bar-less screen to one with a bar has to leave the bar shown and
                // in place.
                stack.Pop(false);
                Assert.True(stack.TitleBar.Visible, "the slide out hid the bar for good");
                Assert.Equal(new Rectangle(0, 0, 400, 50), stack.TitleBar.Frame);
                stack.Push(Screen("Fourth", Color.Green), false);

                // PopToRoot removes Fourth and Second and returns to the bar-less root, so the bar
                // goes back above the stack and the back button is hidden.
                stack.PopToRoot();
                Assert.Equal(new Rectangle(0, 0, 400, 300), root.Frame);
                Assert.Equal(new Rectangle(0, -50, 400, 50), stack.TitleBar.Frame);
                Assert.False(stack.BackButton.Visible);
            });
        }

        [Fact]
        public void PushAndPopRaiseTheirEventsInOrder()
        {
            Run(() =>
            {
                var stack = Stack();
                var log = new List<string>();
                // Names a control in the log: "-" for no control, and "disposed" once its Canvas
                // has been cleared, so the log shows whether a screen was still alive when an
                // event fired.
                string N(FNControl control) => control == null ? "-" : control.Canvas == null ? "disposed" : control.Name;
                // Each entry reads "event from>to", for example "pushing A>B".
                FNStackEventHandler Log(string what) => (s, e) => log.Add(what + " " + N(e.FromControl) + ">" + N(e.ToControl));
                stack.Pushing += Log("pushing");
                stack.Pushed += Log("pushed");
                stack.Popping += Log("popping");
                stack.Popped += Log("popped");
                var cancel = false;
                // The handler sets e.Cancel from the captured flag, so the test can cancel one
                // back tap and allow the next.
                stack.BackButtonTapped += (s, e) => { log.Add("back"); e.Cancel = cancel; };
                FNControl a = Screen("A", Color.Red), b = Screen("B", Color.Blue);
                b.ContainerInfo.DisposeOnClose = true;
                stack.Push(a);
                stack.Push(b);
                // The first push has no screen to slide from, so pushed follows pushing at once.
                // For B, pushing is raised immediately but pushed only when the slide ends.
                Assert.Equal(new[] { "pushing ->A", "pushed ->A", "pushing A>B" }, log);
                Canvas.AdvanceFrame(1);
                Assert.Equal("pushed A>B", log.Last());

                log.Clear();
                cancel = true;
                stack.BackButton.Tap();
                // A cancelled back tap leaves both screens on the stack and raises no popping.
                Assert.Equal(2, stack.Count);
                cancel = false;
                stack.BackButton.Tap();
                Assert.Equal(new[] { "back", "back", "popping B>A" }, log);
                Canvas.AdvanceFrame(1);
                Assert.Equal("popped B>A", log.Last());
                // The popped entry still logged "B", so Popped is raised before DisposeOnClose
                // disposes B; afterwards B's Canvas is null.
                Assert.Null(b.Canvas);

                // Back tapped again while the first pop still slides: each slide's end reports
                // and disposes its own screen
                FNControl m = Screen("M", Color.Green), t = Screen("T", Color.Green);
                m.ContainerInfo.DisposeOnClose = t.ContainerInfo.DisposeOnClose = true;
                stack.Push(m, false);
                stack.Push(t, false);
                log.Clear();
                stack.BackButton.Tap();
                // Only a tenth of a time unit passes, so T's slide is still under way at the
                // second tap.
                Canvas.AdvanceFrame(0.1);
                stack.BackButton.Tap();
                Canvas.AdvanceFrame(1);
                // Each slide's end raises its own popped event, in the order the slides began,
                // with the stack's top A as the target.
                Assert.Equal(new[] { "back", "popping T>M", "back", "popping M>A", "popped T>A", "popped M>A" }, log);
                Assert.Null(t.Canvas);
                Assert.Null(m.Canvas);

                log.Clear();
                stack.Push(Screen("C", Color.Green), false);
                stack.Push(Screen("D", Color.Green), false);
                stack.PopToRoot();
                stack.Push(Screen("E", Color.Green), false);
                stack.PopAll();
                // PopToRoot and PopAll finish their pops without any frame advance, raising a
                // popping/popped pair for each screen from the top down. PopAll also pops the
                // root, whose target is logged as "-".
                Assert.Equal(new[] { "pushing A>C", "pushed A>C", "pushing C>D", "pushed C>D",
                    "popping D>C", "popped D>C", "popping C>A", "popped C>A",
                    "pushing A>E", "pushed A>E", "popping E>A", "popped E>A", "popping A>-", "popped A>-" }, log);
                Assert.Null(stack.Top);
                // After PopAll the stack is empty and the root screen is detached.
                Assert.Null(a.Parent);
            });
        }

        [Fact]
        public void PopSlidesTheTitleInAndResizeAndKeysFollowTheTop()
        {
            Run(() =>
            {
                var stack = Stack();
                var home = Screen("A Much Longer Title", Color.Red);
                var keys = new List<FNKeyCode>();
                // The handler records each key and marks it handled, so the test can tell whether
                // Escape reached the screen.
                home.KeyInput += (s, e) => { keys.Add(((FNKeyInput)e.Input).Key); e.Input.Handled = true; };
                stack.Push(home);
                stack.Push(Screen("B", Color.Blue));
                Canvas.AdvanceFrame(1);

                stack.Pop();
                var incoming = TitleLabel(stack, "A Much Longer Title");
                // A title coming back on pop slides in from the left, starting wholly left of the
                // bar (Right <= 0).
                Assert.True(incoming.Right <= 0, "incoming title starts at " + incoming.X);
                Canvas.AdvanceFrame(0.1);
                // The stack is resized while the pop slide runs; once the slide ends, the top
                // screen fills the new size below the bar, 300 x (200 - 50).
                stack.Size = new Size(300, 200);
                Canvas.AdvanceFrame(1);
                Assert.Equal(new Rectangle(0, 50, 300, 150), home.Frame);

                Canvas.FocusControl = stack.TitleBar;
                var input = new FNKeyInput(FNKeyCode.Escape, FNKeyModifiers.None);
                // With focus on the title bar, key input still reaches the top screen: Escape is
                // handled there exactly once.
                Canvas.HandleKeyInput(input);
                Assert.True(input.Handled);
                Assert.Equal(FNKeyCode.Escape, Assert.Single(keys));
            });
        }
    }
}
