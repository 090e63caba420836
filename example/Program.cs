/*
 * Builds the example UI before the window is shown. Main fills a stack container with a tab
 * container, whose tabs come from CreateTab and CreateTree, and gives it a title bar button that
 * pushes new screens. It then starts a reader thread that hands each input line to the speech
 * client, makes the canvas visible and runs it. LinesControl adds drawing of its own by overriding
 * DrawUnder.
 */
using System;
using System.Drawing;
using System.Threading;
using Com.Vuzix.Sdk.Speechrecognitionservice;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;

namespace Example
{
    /// <summary>
    /// Opens a canvas with a stack of screens: "Home" holds a tree tab and a lines tab, and its
    /// title bar button pushes "Details". Each line typed on standard input is heard as a phrase.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The using block disposes the canvas when Main leaves it, which is after Run returns.
            using (var canvas = new FNCanvas(800, 600, "IxlaRel.OpenGL.UI example"))
            {
                var stack = new FNStackContainer(canvas, "stack");
                canvas.RootControl.Add(stack);
                // The stack gets the root's frame now and again on every root resize, so it keeps
                // filling the root.
                stack.Frame = canvas.RootControl.Frame;
                canvas.RootControl.Resized += (sender, e) => stack.Frame = canvas.RootControl.Frame;
                canvas.TooltipView = FNTooltipView.Number;

                var tabs = new FNTabContainer(canvas, "tabs") { BackgroundColor = Color.White };
                tabs.ContainerInfo.Title = "Home";
                tabs.AddTab(CreateTab(canvas, tabs, "Tree", CreateTree(canvas)));
                tabs.AddTab(CreateTab(canvas, tabs, "Lines", new LinesControl(canvas)));

                var detailsButton = new FNButton(canvas, "detailsButton", "Details");
                // Each tap makes a fresh control, so repeated taps push separate screens rather
                // than one shared screen.
                detailsButton.Tapped += (sender, e) =>
                {
                    var details = new FNControl(canvas, "details", Rectangle.Empty, Color.Lavender);
                    details.ContainerInfo.Title = "Details";
                    details.ContainerInfo.DisposeOnClose = true;
                    stack.Push(details);
                };
                // The button is placed among the tabs' right controls before the tabs are pushed
                // onto the stack.
                tabs.ContainerInfo.RightControls.Add(detailsButton);
                stack.Push(tabs);

                canvas.VoiceCommandReceiver.Activity = new Android.App.Activity();
                // Marking the thread as a background thread keeps it from holding the process open
                // once Main returns. ReadLine returns null at the end of input, which ends the
                // loop.
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        // phrase is declared inside the loop, so each queued lambda captures its
                        // own copy and is not affected by the lines read after it.
                        var phrase = line.Trim();
                        // Hear is called inside the delegate passed to canvas.Invoke, not directly
                        // on this reader thread.
                        canvas.Invoke(new Action(() => Console.WriteLine("heard \"{0}\": {1}", phrase, VuzixSpeechClient.Current.Hear(phrase))));
                    }
                }) { IsBackground = true }.Start();

                canvas.Visible = true;
                canvas.Run(30, 30);
            }
        }

        /// <summary>
        /// The tab's name is the title plus "Tab", so "Tree" gives "TreeTab".
        /// </summary>
        private static FNTab CreateTab(FNCanvas canvas, FNTabContainer tabs, string title, FNControl content)
        {
            var tab = new FNTab(canvas, title + "Tab", tabs, content, Color.LightGray, Color.DarkGray, Color.Gainsboro);
            tab.Title = title;
            return tab;
        }

        /// <summary>
        /// Three top-level nodes are created, and Fruit is the only one with children: three of
        /// them. Fruit is also the only node created with Expanded set.
        /// </summary>
        private static FNTree CreateTree(FNCanvas canvas)
        {
            var tree = new FNTree(canvas, "tree");
            var fruit = new FNTreeNode("Fruit") { Expanded = true };
            fruit.Nodes.Add(new FNTreeNode("Apple"));
            fruit.Nodes.Add(new FNTreeNode("Pear"));
            fruit.Nodes.Add(new FNTreeNode("Plum"));
            tree.Nodes.Add(fruit);
            tree.Nodes.Add(new FNTreeNode("Bread"));
            tree.Nodes.Add(new FNTreeNode("Cheese"));
            return tree;
        }

        /// <summary>
        /// Draws three lines, one with each cap.
        /// </summary>
        private class LinesControl : FNControl
        {
            /// <summary>
            /// All three lines run from x 60 to 400 and are 16 wide, with one line every 70 pixels
            /// from y 60 down. Each line uses the same cap at both ends, in the order Butt, Square,
            /// Round.
            /// </summary>
            private readonly FNLineList lines = new FNLineList
            {
                new FNLine(new Point(60, 60), new Point(400, 60), 16, Color.Firebrick, FNLineCap.Butt, FNLineCap.Butt),
                new FNLine(new Point(60, 130), new Point(400, 130), 16, Color.SeaGreen, FNLineCap.Square, FNLineCap.Square),
                new FNLine(new Point(60, 200), new Point(400, 200), 16, Color.RoyalBlue, FNLineCap.Round, FNLineCap.Round)
            };

            public LinesControl(FNCanvas canvas) : base(canvas, "lines", Rectangle.Empty, Color.White)
            {
            }

            public override void DrawUnder(FNDrawState drawState)
            {
                // base.DrawUnder runs first, so the lines are drawn after whatever the base
                // control draws.
                base.DrawUnder(drawState);
                foreach (var line in lines) line.Draw(canvas.ModelViewMatrix);
            }
        }
    }
}
