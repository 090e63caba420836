/*
 * Exercises numbered tooltips: how a control tree is numbered, how each tooltip view builds its
 * background image, number label and title label, and where Position, Direction and Rotation place
 * them. It also checks when the canvas draws tooltips over other controls, clips them or leaves
 * them out. Show selects a view on the canvas and refreshes the root's tooltips, so their parts
 * are laid out again before a frame is drawn. Snapshot turns a drawn region into a string of dark
 * and light marks, so shapes can be compared or checked for text.
 */
using System.Drawing;
using System.Linq;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    /// <summary>
    /// Runs with the other "Canvas" tests on the one shared canvas, never in parallel with them.
    /// </summary>
    [Collection("Canvas")]
    public class TooltipTests
    {
        /// <summary>
        /// Background of the number-only view, as the drawn pixels show.
        /// </summary>
        private static readonly Color Gold = Color.FromArgb(255, 255, 215, 0);
        /// <summary>
        /// Background of any view that shows a title.
        /// </summary>
        private static readonly Color LightYellow = Color.FromArgb(255, 255, 255, 224);
        private readonly CanvasFixture fixture;

        public TooltipTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        private void Show(FNTooltipView view)
        {
            fixture.Canvas.TooltipView = view;
            // RefreshTooltips follows the view switch so every tooltip takes the new view before
            // the next draw.
            fixture.Canvas.RootControl.RefreshTooltips();
        }

        [Fact]
        public void NumbersATreeDepthFirstAndDrawsTheNumbers()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var panel = new FNControl(canvas, "panel", new Rectangle(0, 0, 400, 300), Color.Gray);
                canvas.RootControl.Add(panel);
                var ok = new FNButton(canvas, "ok", "OK") { Location = new Point(10, 10) };
                var box = new FNControl(canvas, "box", new Rectangle(100, 10, 100, 100));
                box.Tooltip.Title = "Box";
                var open = new FNMenuItem(canvas, "open", "Open");
                var wifi = new Settings.FNItem(canvas, "wifi", "Wifi");
                wifi.Tooltip.Show = true;
                var hidden = new FNButton(canvas, "hidden", "Hidden") { Visible = false };
                hidden.Add(new FNButton(canvas, "inner", "Inner"));
                var list = new FNList(canvas, "list");
                var save = new FNButton(canvas, "save", "Save");
                panel.Add(ok);
                panel.Add(box);
                box.Add(open);
                box.Add(FNUtils.CreateLabel(canvas, "label", "label"));
                box.Add(new FNImage(canvas, "image"));
                box.Add(wifi);
                box.Add(new Settings.FNItem(canvas, "plainItem", "Plain"));
                panel.Add(hidden);
                panel.Add(list);
                list.Add(save);

                var numbered = 0;
                panel.TooltipsNumbered += (sender, e) => numbered++;
                // Numbering starts at 5 and raises TooltipsNumbered once for the whole call.
                Assert.Equal(5, panel.NumberTooltips(5));
                Assert.Equal(1, numbered);

                // Numbers go depth-first: ok, then box, then box's children open and wifi, then
                // save inside the list. The label, the image and the plain settings item get no
                // number; wifi does because its Tooltip.Show is set. The hidden button, its child
                // and the list itself are skipped, while save is numbered.
                var expected = new[] { ok, box, open, wifi, save };
                Assert.Equal(Enumerable.Range(5, 5), expected.Select(c => c.Tooltip.Number));
                // Titles come from the button and item texts, or from the title set on box.
                Assert.Equal(new[] { "OK", "Box", "Open", "Wifi", "Save" }, expected.Select(c => c.Tooltip.Title));
                Assert.False(hidden.HasTooltip || list.HasTooltip || hidden.Controls[1].HasTooltip);

                Show(FNTooltipView.Number);
                // The gold number background covers ok's top-left corner, and the snapshot there
                // holds dark number text.
                Assert.Equal(Gold, fixture.Draw(11, 11));
                Assert.Contains("#", Snapshot(10, 10, 32, 32));
            });
        }

        [Fact]
        public void ViewsPositionsDirectionAndRotationPlaceTheParts()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var control = new FNControl(canvas, "control", new Rectangle(100, 100, 60, 40), Color.Gray);
                canvas.RootControl.Add(control);
                var tooltip = control.Tooltip;
                tooltip.Title = "Open";
                tooltip.Number = 3;
                var image = tooltip.Image;
                // The title label's width, captured once and used for the expected sizes below.
                var titleWidth = tooltip.TitleLabel.Width;

                Show(FNTooltipView.None);
                // With no view, the control's own grey shows.
                Assert.Equal(Color.FromArgb(255, 128, 128, 128), fixture.Draw(101, 101));
                Show(FNTooltipView.Number);
                Assert.Equal(Gold, fixture.Draw(101, 101));
                Assert.Equal(new Size(32, 32), image.Size);
                Assert.True(tooltip.NumberLabel.Visible && !tooltip.TitleLabel.Visible);
                Show(FNTooltipView.Text);
                Assert.Equal(LightYellow, fixture.Draw(101, 101));
                // The text view pads the title by 10 on each side: the image is titleWidth + 20
                // wide and the label starts at 100 + 10.
                Assert.Equal(new Rectangle(100, 100, titleWidth + 20, 32), image.Frame);
                Assert.Equal(110, tooltip.TitleLabel.X);
                Assert.True(!tooltip.NumberLabel.Visible && tooltip.TitleLabel.Visible);
                Show(FNTooltipView.NumberText);
                Assert.Equal(LightYellow, fixture.Draw(101, 101));
                // Number and text together put the 32-pixel number square in front, so the label
                // moves to 100 + 32 + 10 = 142.
                Assert.Equal(new Size(32 + titleWidth + 20, 32), image.Size);
                Assert.Equal(142, tooltip.TitleLabel.X);
                Assert.True(tooltip.NumberLabel.Visible && tooltip.TitleLabel.Visible);
                // untitled, the Text view falls back to the number, and draws it
                tooltip.Title = "";
                Show(FNTooltipView.Text);
                Assert.Contains("#", Snapshot(100, 100, 32, 32));
                tooltip.Title = "Open";

                // Number view: 32x32 background, overlap 5, control at (100,100) sized 60x40
                Show(FNTooltipView.Number);
                var positions = new[] { FNTooltipPosition.TopLeft, FNTooltipPosition.Before | FNTooltipPosition.Above,
                    FNTooltipPosition.After | FNTooltipPosition.Below, FNTooltipPosition.MiddleRight, FNTooltipPosition.Center | FNTooltipPosition.Bottom };
                // Traced with overlap 5: Before|Above gives 100 - 32 + 5 = 73 both ways;
                // After|Below gives (100 + 60 - 5, 100 + 40 - 5) = (155, 135); MiddleRight gives
                // (160 - 32, 100 + (40 - 32) / 2) = (128, 104); Center|Bottom gives (100 + (60 -
                // 32) / 2, 140 - 32) = (114, 108).
                var locations = new[] { new Point(100, 100), new Point(73, 73), new Point(155, 135), new Point(128, 104), new Point(114, 108) };
                for (var i = 0; i < positions.Length; i++)
                {
                    tooltip.Position = positions[i];
                    tooltip.Refresh();
                    Assert.Equal(locations[i], image.Location);
                }

                // Left: the number part stays on the control, the title runs to its left
                tooltip.Position = FNTooltipPosition.TopLeft;
                tooltip.Direction = FNTooltipDirection.Left;
                Show(FNTooltipView.NumberText);
                var width = image.Width;
                // The image grows leftwards by width - 32 so its number square stays at x = 100.
                // The title moves with it, and the number label is centred in that square.
                Assert.Equal(new Point(100 - (width - 32), 100), image.Location);
                Assert.Equal(110 - (width - 32), tooltip.TitleLabel.X);
                Assert.Equal(100 + (32 - tooltip.NumberLabel.Width) / 2, tooltip.NumberLabel.X);
                var left = Snapshot(40, 100, 130, 32);

                // turned by 180 a right tooltip lies as a left one, with its text upright
                tooltip.Direction = FNTooltipDirection.Right;
                tooltip.Rotation = 180;
                Show(FNTooltipView.NumberText);
                Assert.Equal(new Point(100 - (width - 32), 100), image.Location);
                // Matching the left-running tooltip pixel for pixel shows the rotated text is
                // drawn upright.
                Assert.Equal(left, Snapshot(40, 100, 130, 32));

                // turned by 90 about the number part it runs down from the control's corner
                tooltip.Rotation = 90;
                Show(FNTooltipView.NumberText);
                // Rotated by 90 the tooltip runs down: the light background reaches y = 100 +
                // width - 4 below the number square's centre, while the matching point along x
                // reads black.
                Assert.Equal(LightYellow, fixture.Draw(116, 100 + width - 4));
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), fixture.Pixel(100 + width - 4, 116));
            });
        }

        private string Snapshot(int x0, int y0, int w, int h)
        {
            // Draws a fresh frame first; each pixel then becomes "#" when dark (red below 100) and
            // "." otherwise, row by row.
            fixture.Draw(0, 0);
            var text = "";
            for (var y = y0; y < y0 + h; y++)
                for (var x = x0; x < x0 + w; x++)
                    text += fixture.Pixel(x, y).R < 100 ? "#" : ".";
            return text;
        }

        [Fact]
        public void DrawsOverControlsClippedByScrollAreasNotUnderModalOrAnimating()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var root = canvas.RootControl;
                var ok = new FNButton(canvas, "ok", "OK") { Location = new Point(10, 10) };
                root.Add(ok);
                var cover = new FNControl(canvas, "cover", new Rectangle(0, 0, 90, 90), Color.Blue);
                root.Add(cover);
                var area = new FNScrollArea(canvas, "area") { Frame = new Rectangle(100, 100, 100, 60) };
                root.Add(area);
                var inArea = new FNButton(canvas, "inArea", "In") { Location = new Point(0, 30) };
                area.Add(inArea);
                var modal = new FNControl(canvas, "modal", new Rectangle(250, 200, 100, 80), Color.White);
                root.Add(modal);
                var onModal = new FNButton(canvas, "onModal", "On") { Location = new Point(10, 10) };
                modal.Add(onModal);
                var afterModal = new FNButton(canvas, "afterModal", "After") { Location = new Point(10, 250) };
                root.Add(afterModal);
                root.NumberTooltips();
                // Hiding cover's tooltip leaves ok's number as the only one at (12, 12).
                cover.Tooltip.Show = false;
                inArea.Tooltip.Position = FNTooltipPosition.Before | FNTooltipPosition.Below;
                Show(FNTooltipView.Number);

                // over the later cover; left of the area but not below it
                Assert.Equal(Gold, fixture.Draw(12, 12));
                // inArea's tooltip lies left of the scroll area and is still drawn there, but rows
                // past the area's bottom edge at y = 160 are cut off.
                Assert.Equal(Gold, fixture.Pixel(80, 158));
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), fixture.Pixel(80, 163));

                canvas.ModalControl = modal;
                // With a modal control set, tooltips outside it are not drawn and the blue cover
                // shows again; inside the modal, onModal's number is drawn over the white.
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), fixture.Draw(12, 12));
                Assert.Equal(Color.FromArgb(255, 255, 255, 255), fixture.Pixel(252, 202));
                Assert.Equal(Gold, fixture.Pixel(262, 212));
                // nor on a control drawn after the modal
                Assert.NotEqual(Gold, fixture.Pixel(12, 252));
                canvas.ModalControl = null;

                // An animation on ok with equal start and end frames still hides ok's tooltip
                // while it runs; two time units finish it and the number returns.
                canvas.Animate(new FNControlAnimation(1, ok, FNAnimationFlags.None, ok.Frame, ok.Frame));
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), fixture.Draw(12, 12));
                canvas.AdvanceFrame(2);
                Assert.Equal(Gold, fixture.Draw(12, 12));
            });
        }

        [Fact]
        public void DisplayTitleFallsBackToTheTitle()
        {
            fixture.Run(() =>
            {
                var tooltip = new FNControl(fixture.Canvas, "control").Tooltip;
                tooltip.Title = "Save";
                // the display title falls back to the title, and clearing it shows the title again
                Assert.Equal("Save", tooltip.DisplayTitle);
                tooltip.DisplayTitle = "Keep";
                tooltip.Title = "Store";
                // The title label shows the display title in upper case.
                Assert.Equal("KEEP", tooltip.TitleLabel.Text);
                tooltip.DisplayTitle = "";
                Assert.Equal("STORE", tooltip.TitleLabel.Text);
                Assert.Equal("Store", tooltip.DisplayTitle);
            });
        }

        [Fact]
        public void TreeRowsAreNumberedWithoutGapsFromTheFirstFrame()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var tree = new FNTree(canvas, "tree") { Frame = new Rectangle(0, 0, 200, 200) };
                // Fruit starts expanded, so Apple's row is shown too.
                var fruit = new FNTreeNode("Fruit") { Expanded = true };
                fruit.Nodes.Add(new FNTreeNode("Apple"));
                tree.Nodes.Add(fruit);
                tree.Nodes.Add(new FNTreeNode("Bread"));
                canvas.RootControl.Add(tree);
                Show(FNTooltipView.Number);
                fixture.Draw(0, 0);
                // Rows are read after the first drawn frame, and only the visible ones are kept.
                var rows = tree.Controls.OfType<FNTreeRow>().Where(r => r.Visible).ToList();
                // Fruit's row, its expand button, then one number a row
                Assert.Equal(new[] { 1, 3, 4 }, rows.Select(r => r.Tooltip.Number));
            });
        }
    }
}
