using System.Drawing;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    [Collection("Canvas")]
    public class DrawingTests
    {
        private readonly CanvasFixture fixture;

        public DrawingTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void DrawsBackgroundsImagesAndText()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var panel = new FNControl(canvas, "panel", new Rectangle(10, 10, 200, 100), Color.Red);
                canvas.RootControl.Add(panel);
                var child = new FNControl(canvas, "child", new Rectangle(20, 20, 40, 40), Color.Blue);
                panel.Add(child);
                var label = FNUtils.CreateLabel(canvas, "label", "Hello");
                label.TextColor = Color.White;
                label.Location = new Point(100, 20);
                panel.Add(label);

                Assert.Equal(Color.FromArgb(255, 255, 0, 0), fixture.Draw(15, 15));
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), fixture.Pixel(40, 40));
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), fixture.Pixel(300, 200));
                var white = 0;
                for (var x = 110; x < 110 + label.Width; x++)
                    for (var y = 30; y < 30 + label.Height; y++)
                        if (fixture.Pixel(x, y).G > 200) white++;
                Assert.True(white > 20, "text pixels: " + white);
            });
        }
    }
}
