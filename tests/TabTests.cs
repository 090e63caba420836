/*
 * Exercises a tab container whose tabs sit in a strip along one edge, with the selected tab's
 * content in the rest of the container. Build sets up two 200-wide tabs on a 400x300 container
 * with red and green content. The tests then tap, touch or change properties and read drawn pixels
 * to check selection, borders, separators, strip side, two-line titles, badges, and the colours or
 * images of each state. Opaque turns library colours into the fully opaque values read back from
 * the canvas.
 */
using System.Drawing;
using System.Linq;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    /// <summary>
    /// Shares the one canvas of the "Canvas" collection, so these tests run one after another with
    /// the other canvas tests.
    /// </summary>
    [Collection("Canvas")]
    public class TabTests
    {
        /// <summary>
        /// The expected border pixel, with alpha forced to 255 to match drawn pixels.
        /// </summary>
        private static readonly Color Border = Opaque(FNTabContainer.DefaultButtonBorderColor);
        /// <summary>
        /// Navy is the first of the three colours ColourTab gives each tab, the one drawn for a tab
        /// in its normal state.
        /// </summary>
        private static readonly Color Tab = Opaque(Color.Navy);
        private readonly CanvasFixture fixture;

        public TabTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        private static Color Opaque(Color color)
        {
            // Rebuilding from ARGB with alpha 255 also drops any known-colour name, since
            // System.Drawing.Color equality compares that name as well as the value.
            return Color.FromArgb(255, color.R, color.G, color.B);
        }

        /// <summary>
        /// A 400x300 container filling the canvas with a "One" tab (red content) and a "Two" tab
        /// (green content), made with colours as the example makes them; each tab is 200 wide.
        /// </summary>
        private FNTabContainer Build(out FNTab one, out FNTab two)
        {
            var canvas = fixture.Canvas;
            var tabs = new FNTabContainer(canvas, "tabs") { Frame = new Rectangle(0, 0, 400, 300) };
            canvas.RootControl.Add(tabs);
            one = ColourTab(tabs, "One", Color.Red);
            two = ColourTab(tabs, "Two", Color.Green);
            // Tabs are laid out in the order they are added, One over x 0..199 and Two over x
            // 200..399. The first one added starts selected, as the red content shows.
            tabs.AddTab(one);
            tabs.AddTab(two);
            return tabs;
        }

        private FNTab ColourTab(FNTabContainer tabs, string title, Color content)
        {
            var canvas = fixture.Canvas;
            // As the state test shows, the three colours are the normal, pressed and disabled
            // backgrounds. The content starts with an empty frame for the container to size.
            return new FNTab(canvas, title, tabs, new FNControl(canvas, title + "Content", Rectangle.Empty, content),
                Color.Navy, Color.Maroon, Color.Olive) { Title = title };
        }

        private void Touch(FNInputAction action, int x, int y)
        {
            // Sends a single raw touch action, so a test can look at the pressed state between
            // Down and Up.
            fixture.Canvas.HandleTouchInput(new FNTouchInput(action, new Point(x, y)));
        }

        /// <summary>
        /// Pixels of the text colour in rows y0..y1 across the first tab.
        /// </summary>
        private int TextPixels(int y0, int y1)
        {
            var count = 0;
            for (var y = y0; y <= y1; y++)
                for (var x = 2; x < 198; x++)
                    if (fixture.Pixel(x, y).R > 200) count++;
            return count;
        }

        [Fact]
        public void TappingTheSecondTabShowsItsContent()
        {
            fixture.Run(() =>
            {
                var tabs = Build(out var one, out var two);
                Assert.Equal(Opaque(Color.Red), fixture.Draw(100, 150));

                // (300, 20) lies in the second tab's half of the strip.
                fixture.Tap(300, 20);

                Assert.Same(two, tabs.SelectedTab);
                Assert.True(two.Selected);
                Assert.False(one.Selected);
                Assert.Equal(Opaque(Color.Green), fixture.Draw(100, 150));
                // the tabs come before the contents, so tooltips number the tabs first
                Assert.Equal(new FNControl[] { one, two, one.Control, two.Control }, tabs.Controls.ToArray());
            });
        }

        [Fact]
        public void BordersFollowSelectionSeparatorAndTabSide()
        {
            fixture.Run(() =>
            {
                var tabs = Build(out var one, out var two);
                // selected "One": both sides and the top, away from the content
                Assert.Equal(Border, fixture.Draw(100, 0));
                Assert.Equal(Border, fixture.Pixel(0, 20));
                Assert.Equal(Border, fixture.Pixel(199, 20));
                // Row 43, the strip's last row, keeps the tab colour under the selected tab,
                // leaving it open to the content.
                Assert.Equal(Tab, fixture.Pixel(100, 43));
                // unselected "Two": only the bottom, toward the content
                Assert.Equal(Tab, fixture.Pixel(300, 0));
                Assert.Equal(Tab, fixture.Pixel(200, 20));
                Assert.Equal(Tab, fixture.Pixel(399, 20));
                Assert.Equal(Border, fixture.Pixel(300, 43));

                // a short left separator next to the content
                two.DrawLeftSeparator = true;
                // The separator is drawn on x = 200 near the content (y = 30) but not near the
                // outer edge (y = 10).
                Assert.Equal(Border, fixture.Draw(200, 30));
                Assert.Equal(Tab, fixture.Pixel(200, 10));

                // tabs at the bottom: the content above them, the edges turned over
                tabs.TabsOnTop = false;
                Assert.Equal(Opaque(Color.Red), fixture.Draw(100, 100));
                Assert.Equal(Border, fixture.Pixel(100, 299));
                // With the strip along the bottom it covers rows 256..299: row 299 is now the
                // outer edge and row 256 the edge toward the content.
                Assert.Equal(Tab, fixture.Pixel(100, 256));
                Assert.Equal(Border, fixture.Pixel(300, 256));
                Assert.Equal(Tab, fixture.Pixel(300, 299));
                Assert.Equal(Border, fixture.Pixel(200, 260));
                Assert.Equal(Tab, fixture.Pixel(200, 290));
            });
        }

        [Fact]
        public void TitlesBreakIntoTwoLinesOnlyAtInnerSpaces()
        {
            fixture.Run(() =>
            {
                // "One" unselected, so its text is white
                Build(out var one, out var two).SelectedTab = two;
                one.Title = " Home ";
                // The title is trimmed, and a single word has no inner space to break at, so a
                // request for a multi-line title is refused.
                Assert.Equal("Home", one.Title);
                Assert.False(one.HasMultiLineTitle);
                one.UseMultiLineTitle = true;
                Assert.False(one.UseMultiLineTitle);

                one.Title = "My Home";
                fixture.Draw(0, 0);
                // On one line the text leaves rows 2..12 and 32..41 empty.
                Assert.Equal(0, TextPixels(2, 12) + TextPixels(32, 41));
                one.UseMultiLineTitle = true;
                Assert.True(one.UseMultiLineTitle);
                // Turning the option on replaces the inner space with a newline, which puts text
                // in both bands; turning it off puts the space back.
                Assert.Equal("My\nHome", one.Title);
                fixture.Draw(0, 0);
                Assert.True(TextPixels(2, 12) > 10, "upper line");
                Assert.True(TextPixels(32, 41) > 10, "lower line");
                one.UseMultiLineTitle = false;
                Assert.Equal("My Home", one.Title);
            });
        }

        [Fact]
        public void BadgeShowsChangesAndGoes()
        {
            fixture.Run(() =>
            {
                var tabs = Build(out var one, out var two);
                two.BadgeText = "3";
                var badge = two.Controls.OfType<FNBadge>().Single();
                fixture.Draw(0, 0);
                // The badge sits 10 pixels in from the tab's right and top edges. Canvas pixels
                // add 200 because Two starts at x = 200.
                Assert.Equal(new Point(two.Width - badge.Width - 10, 10), badge.Location);
                Assert.Equal(Opaque(FNBadge.DefaultColor), fixture.Pixel(200 + badge.X + badge.Width / 2, badge.Y + 1));

                two.BadgeText = "123";
                // New text reuses the same badge. The badge grows, so its location is worked out
                // again, and its colour is then sampled 3 pixels in from its left edge.
                Assert.Same(badge, two.Controls.OfType<FNBadge>().Single());
                fixture.Draw(0, 0);
                Assert.Equal("123", badge.Text);
                Assert.Equal(new Point(two.Width - badge.Width - 10, 10), badge.Location);
                Assert.Equal(Opaque(FNBadge.DefaultColor), fixture.Pixel(200 + badge.X + 3, badge.Y + badge.Height / 2));
                // a tap on the badge reaches its tab
                fixture.Tap(200 + badge.X + badge.Width / 2, badge.Y + badge.Height / 2);
                Assert.Same(two, tabs.SelectedTab);

                // The sample point is kept before the badge goes. Empty text removes and disposes
                // the badge, leaving the tab colour where it was.
                var x = 200 + badge.X + badge.Width / 2;
                two.BadgeText = "";
                Assert.Empty(two.Controls.OfType<FNBadge>());
                Assert.Null(badge.Canvas);
                Assert.Equal(Tab, fixture.Draw(x, 11));
            });
        }

        [Fact]
        public void StatesShowInColoursAndImages()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var tabs = new FNTabContainer(canvas, "tabs") { Frame = new Rectangle(0, 0, 400, 300) };
                canvas.RootControl.Add(tabs);
                var one = ColourTab(tabs, "One", Color.Red);
                // Two uses three bitmaps instead of colours for its normal, pressed and disabled
                // backgrounds.
                var two = new FNTab(canvas, "Two", tabs, new FNControl(canvas, "TwoContent", Rectangle.Empty, Color.Green),
                    Image(Color.Teal), Image(Color.Purple), Image(Color.Gray)) { Title = "Two" };
                tabs.AddTab(one);
                tabs.AddTab(two);

                Assert.Equal(Tab, fixture.Draw(20, 20));
                Assert.Equal(Opaque(Color.Teal), fixture.Pixel(220, 20));
                // At the start One is selected: it draws navy like an unselected tab, but its
                // label uses the pressed text colour.
                Assert.Equal(FNTab.DefaultPressedTextColor, one.TitleLabel.TextColor);
                Assert.Equal(FNTab.DefaultTextColor, two.TitleLabel.TextColor);

                Touch(FNInputAction.Down, 220, 20);
                // While touched down, Two shows its pressed image and the pressed text colour.
                Assert.Equal(Opaque(Color.Purple), fixture.Draw(220, 20));
                Assert.Equal(FNTab.DefaultPressedTextColor, two.TitleLabel.TextColor);
                Touch(FNInputAction.Up, 220, 20);

                one.Enabled = false;
                // Disabled tabs draw their third background and the disabled text colour.
                Assert.Equal(Opaque(Color.Olive), fixture.Draw(20, 20));
                Assert.Equal(FNTab.DefaultDisabledTextColor, one.TitleLabel.TextColor);
                two.Enabled = false;
                Assert.Equal(Opaque(Color.Gray), fixture.Draw(220, 20));

                var content = new FNControl(canvas, "content");
                var tab = new FNTab(canvas, "tab", tabs, content, Color.Navy, Color.Maroon, Color.Olive) { BadgeText = "1" };
                var badge = tab.Controls.OfType<FNBadge>().Single();
                // A tab that was never added still owns its content and its badge: disposing the
                // tab clears the Canvas of both.
                tab.Dispose();
                Assert.Null(content.Canvas);
                Assert.Null(badge.Canvas);
            });
        }

        private static FNBitmap Image(Color color)
        {
            // An 8x8 bitmap filled with one colour, so a pixel sampled inside the tab reads that
            // colour.
            var bitmap = new Bitmap(8, 8);
            using (var graphics = Graphics.FromImage(bitmap)) graphics.Clear(color);
            return new FNBitmap(bitmap);
        }
    }
}
