using System;
using System.Drawing;
using System.Threading;
using OpenTK.Graphics.ES20;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxlaRel.OpenGL.UI.Tests
{
    /// <summary>
    /// One canvas for all tests, owned by a thread of its own that runs its frame loop without
    /// advancing time; tests run their bodies on that thread through the canvas's Invoke.
    /// </summary>
    public class CanvasFixture : IDisposable
    {
        private readonly Thread thread;
        private volatile bool stop;

        public CanvasFixture()
        {
            var ready = new ManualResetEventSlim();
            Exception error = null;
            thread = new Thread(() =>
            {
                try
                {
                    Canvas = new FNCanvas(400, 300, "tests");
                    Canvas.Visible = true;
                }
                catch (Exception ex)
                {
                    error = ex;
                    return;
                }
                finally
                {
                    ready.Set();
                }
                while (!stop)
                {
                    Canvas.ProcessEvents();
                    Canvas.AdvanceFrame(0);
                    Thread.Sleep(1);
                }
                Canvas.Dispose();
            });
            thread.Start();
            ready.Wait();
            if (error != null) throw new InvalidOperationException("The test canvas could not be made", error);
        }

        public FNCanvas Canvas { get; private set; }

        /// <summary>
        /// Runs the test body on the canvas thread, after emptying the root control.
        /// </summary>
        public void Run(Action body)
        {
            Canvas.Invoke(new Action(() =>
            {
                // animations and timers left by another test run out before its controls go
                Canvas.AdvanceFrame(10);
                var root = Canvas.RootControl;
                while (root.Controls.Count > 0)
                {
                    var control = root.Controls[root.Controls.Count - 1];
                    root.Remove(control);
                    control.Dispose();
                }
                Canvas.ModalControl = null;
                Canvas.FocusControl = null;
                Canvas.TooltipView = FNTooltipView.None;
                body();
            }));
        }

        /// <summary>
        /// Draws a frame and reads the pixel at the canvas location.
        /// </summary>
        public Color Draw(int x, int y)
        {
            Canvas.IsDirty = true;
            Canvas.Render();
            return Pixel(x, y);
        }

        /// <summary>
        /// Touches down and up at the canvas location, as a tap of one finger.
        /// </summary>
        public void Tap(int x, int y)
        {
            Canvas.HandleTouchInput(new FNTouchInput(FNInputAction.Down, new Point(x, y)));
            Canvas.HandleTouchInput(new FNTouchInput(FNInputAction.Up, new Point(x, y)));
        }

        public Color Pixel(int x, int y)
        {
            var pixel = new byte[4];
            GL.ReadPixels(x, Canvas.Size.Height - 1 - y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, pixel);
            return Color.FromArgb(pixel[3], pixel[0], pixel[1], pixel[2]);
        }

        public void Dispose()
        {
            stop = true;
            thread.Join();
        }
    }

    [CollectionDefinition("Canvas")]
    public class CanvasCollection : ICollectionFixture<CanvasFixture>
    {
    }
}
