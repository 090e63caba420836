/*
 * Drives the tree control through a canvas shared with the other tests of the Canvas collection,
 * feeding it taps, keys and characters and checking selection, expansion, scrolling, events and
 * drawn pixels. The helpers draw before each tap so that it lands on the rows now laid out, and
 * they find rows by node text among the visible row controls. Touch positions follow the geometry
 * noted at AddTree: 32-pixel rows, indented 25 a level.
 */
using System.Drawing;
using System.Linq;
using IxlaRel.OpenGL.Res;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    [Collection("Canvas")]
    public class TreeTests
    {
        private readonly CanvasFixture fixture;

        public TreeTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        // rows are 32 high; a row's expand button is at 5-25, its checkbox (if any) at 30-50
        private FNTree AddTree(int height, int count = 0)
        {
            var tree = new FNTree(fixture.Canvas, "tree");
            for (var i = 0; i < count; i++) tree.Nodes.Add(new FNTreeNode("Node " + i));
            fixture.Canvas.RootControl.Add(tree);
            tree.Frame = new Rectangle(0, 0, 200, height);
            return tree;
        }

        // on what was drawn last
        private void Touch(int x, int y)
        {
            // Draw lays out and renders the canvas, so the tap hits the current rows; the pixel
            // colour it returns is ignored here.
            fixture.Draw(0, 0);
            fixture.Tap(x, y);
        }

        private void Key(FNKeyCode key)
        {
            fixture.Canvas.HandleKeyInput(new FNKeyInput(key, FNKeyModifiers.None));
        }

        private void Char(char chr)
        {
            fixture.Canvas.HandleCharInput(new FNCharInput(chr, FNKeyModifiers.None));
        }

        private FNTreeRow Row(FNTree tree, string text)
        {
            // Only visible rows count, because row controls are reused as the view scrolls; a node
            // with no row in view gives null.
            return tree.Controls.OfType<FNTreeRow>().FirstOrDefault(r => r.Visible && r.Node.Text == text);
        }

        [Fact]
        public void ExpandsANodeAndSelectsWithTheKeys()
        {
            fixture.Run(() =>
            {
                var tree = AddTree(200);
                var fruit = new FNTreeNode("Fruit");
                fruit.Nodes.Add(new FNTreeNode("Apple", FNRes.Icon.CheckboxPlus));
                fruit.Nodes.Add(new FNTreeNode("Pear"));
                tree.Nodes.Add(fruit);
                tree.Nodes.Add(new FNTreeNode("Bread"));

                // Row 0 (y 0-32) is Fruit, and x 15 is on its expand button, so Apple and Pear
                // then take rows 1 and 2 and Bread row 3.
                Touch(15, 16);
                Assert.True(fruit.Expanded);
                // on Apple's icon, then on Pear's text
                Touch(65, 48);
                Assert.Equal("Apple", tree.SelectedNode.Text);
                Key(FNKeyCode.Down);
                Key(FNKeyCode.Down);
                Assert.Equal("Bread", tree.SelectedNode.Text);
                // y 112 lies in Bread's row (96-128), which is expected to be drawn pure blue now
                // that it is selected.
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), fixture.Draw(150, 112));
                Touch(70, 80);
                Assert.Equal("Pear", tree.SelectedNode.Text);
                Key(FNKeyCode.Home);
                Assert.Same(fruit, tree.SelectedNode);
            });
        }

        [Fact]
        public void KeysExpandAndCollapseThroughTheEvents()
        {
            fixture.Run(() =>
            {
                var tree = AddTree(150);
                var parent = new FNTreeNode("Parent");
                parent.Nodes.Add(new FNTreeNode("Hidden") { Visible = false });
                parent.Nodes.Add(new FNTreeNode("Child"));
                tree.Nodes.Add(parent);
                for (var i = 0; i < 10; i++) tree.Nodes.Add(new FNTreeNode("Node " + i));
                // Each event appends a tag, so the order of the calls can be checked as one
                // string, and cancel lets BeforeCollapse refuse a collapse.
                var events = "";
                var cancel = false;
                tree.BeforeExpand += (s, e) => events += "b+ ";
                tree.AfterExpand += (s, e) => events += "a+ ";
                tree.BeforeCollapse += (s, e) => { events += "b- "; e.Cancel = cancel; };
                tree.AfterCollapse += (s, e) => events += "a- ";
                fixture.Draw(0, 0);
                fixture.Canvas.FocusControl = tree;
                tree.SelectedNode = parent;

                // Right and '+' expand a node whose row is scrolled out of view
                tree.ContentOffset = new Point(0, 200);
                fixture.Draw(0, 0);
                // Parent's row (0-32) is above the offset of 200, yet Right still expands it and
                // fires b+ a+.
                Key(FNKeyCode.Right);
                Assert.True(parent.Expanded);
                // On an expanded node, Right moves to its first visible child, passing over
                // Hidden, and raises no event.
                Key(FNKeyCode.Right);
                Assert.Equal("Child", tree.SelectedNode.Text);
                Key(FNKeyCode.Left);
                Assert.Same(parent, tree.SelectedNode);
                cancel = true;
                // The Left and the '-' attempts both fire BeforeCollapse, which cancels them, so
                // no a- follows and the node stays open.
                Key(FNKeyCode.Left);
                Char('-');
                Assert.True(parent.Expanded);
                cancel = false;
                Char('-');
                Assert.False(parent.Expanded);
                tree.ContentOffset = new Point(0, 200);
                fixture.Draw(0, 0);
                Char('+');
                Assert.True(parent.Expanded);
                // Trace: the first Right gives b+ a+; the second Right and the first Left give
                // nothing; the two refused tries give b- b-; '-' gives b- a-; '+' gives b+ a+.
                Assert.Equal("b+ a+ b- b- b- a- b+ a+ ", events);

                // the expand button goes through the same events
                cancel = true;
                tree.ContentOffset = Point.Empty;
                // A tap on the open Parent's expand button tries a collapse, and the refusal adds
                // only b-.
                Touch(15, 16);
                Assert.True(parent.Expanded);
                Assert.EndsWith("a+ b- ", events);
            });
        }

        [Fact]
        public void KeysMoveOverEnabledNodesAndScrollThemIntoView()
        {
            fixture.Run(() =>
            {
                var tree = AddTree(150, 12);
                // The hidden node at 0 shifts the indices by one, so Nodes[5] is Node 4 and
                // Nodes[11] is Node 10.
                tree.Nodes.Insert(0, new FNTreeNode("Hidden") { Visible = false });
                // Node 4 is disabled and a BeforeSelect handler refuses Node 2
                tree.Nodes[5].Enabled = false;
                var mid = new FNTreeNode("Mid");
                mid.Nodes.Add(new FNTreeNode("Deep"));
                tree.Nodes[11].Nodes.Add(mid);
                var selected = "";
                tree.BeforeSelect += (s, e) => e.Cancel = ((FNTreeNode)s).Text == "Node 2";
                tree.AfterSelect += (s, e) => selected += ((FNTreeNode)s).Text + ", ";
                fixture.Draw(0, 0);
                fixture.Canvas.FocusControl = tree;

                // End selects Node 11, the last visible row, since Node 10 is collapsed; 12 rows
                // make 384 pixels, so the bottom-aligned offset is 384 - 150 = 234.
                Key(FNKeyCode.End);
                Assert.Equal(12 * 32 - 150, tree.ContentOffset.Y);
                Key(FNKeyCode.Home);
                Assert.Equal(0, tree.ContentOffset.Y);
                // PageDown from Node 0 lands on Node 5, past the disabled Node 4, and Up goes back
                // past it to Node 3. The next Up is refused at Node 2, so Node 3 stays selected
                // and Down reaches Node 5 again.
                Key(FNKeyCode.PageDown);
                Key(FNKeyCode.Up);
                Key(FNKeyCode.Up);
                Key(FNKeyCode.Down);
                Key(FNKeyCode.PageUp);
                Assert.Equal("Node 11, Node 0, Node 5, Node 3, Node 5, Node 1, ", selected);

                // the hidden node above is not counted
                tree.SelectedNode = tree.Nodes[9];
                tree.ShowSelectedNode();
                fixture.Draw(0, 0);
                Assert.Equal(150 - 32, Row(tree, "Node 8").Y - tree.ContentOffset.Y);

                // Deep sits under two collapsed ancestors, and ShowSelectedNode opens both before
                // scrolling Deep's row wholly into view.
                tree.SelectedNode = mid.Nodes[0];
                tree.ShowSelectedNode();
                fixture.Draw(0, 0);
                Assert.True(tree.Nodes[11].Expanded && mid.Expanded);
                Assert.InRange(Row(tree, "Deep").Y - tree.ContentOffset.Y, 0, 150 - 32);
            });
        }

        [Fact]
        public void RowsAreReboundAsTheViewScrolls()
        {
            fixture.Run(() =>
            {
                var tree = AddTree(150, 20);
                var changed = 0;
                tree.VerticalScrollBar.PositionChanged += (s, e) => changed++;
                fixture.Draw(0, 0);
                // Only enough rows for the 150-high view are made, six when rows are cut at both
                // edges, not one per node.
                Assert.Equal(6, tree.Controls.OfType<FNTreeRow>().Count());
                // 20 rows of 32 give a height of 640, and the width of 190 leaves 10 of the 200
                // for the vertical bar that the drag below touches at x 195.
                Assert.Equal(new Size(190, 640), tree.ContentSize);
                Assert.Equal(new Size(190, 150), tree.VisibleContentSize);

                tree.ContentOffset = new Point(0, 40);
                fixture.Draw(0, 0);
                Assert.Null(Row(tree, "Node 0"));
                // With the offset at 40, screen y 10 is content y 50, inside Node 1's row (32-64).
                Touch(100, 10);
                Assert.Equal("Node 1", tree.SelectedNode.Text);
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), fixture.Draw(150, 10));

                // dragging the bar's thumb rebinds the rows at each move
                fixture.Canvas.HandleTouchInput(new FNTouchInput(FNInputAction.Down, new Point(195, 20)));
                fixture.Canvas.HandleTouchInput(new FNTouchInput(FNInputAction.Move, new Point(195, 70)));
                Assert.True(tree.ContentOffset.Y > 200);
                Assert.NotNull(Row(tree, "Node 9"));
                Assert.Equal(0, changed);
                fixture.Canvas.HandleTouchInput(new FNTouchInput(FNInputAction.Up, new Point(195, 70)));
                Assert.Equal(1, changed);

                // ScrollTo moves the least it can: the last row ends bottom-aligned at 640 - 150 =
                // 490, and Node 2, above the view, ends top-aligned at 2 * 32 = 64.
                tree.ScrollTo(tree.Nodes[19]);
                Assert.Equal(640 - 150, tree.ContentOffset.Y);
                tree.ScrollTo(tree.Nodes[2]);
                Assert.Equal(64, tree.ContentOffset.Y);
            });
        }

        [Fact]
        public void TickingANodeTicksItsDescendantsAndSetsItsAncestors()
        {
            fixture.Run(() =>
            {
                var tree = AddTree(200);
                var a = new FNTreeNode("A") { Expanded = true };
                var b = new FNTreeNode("B") { Expanded = true };
                b.Nodes.Add(new FNTreeNode("B1"));
                b.Nodes.Add(new FNTreeNode("B2"));
                a.Nodes.Add(b);
                a.Nodes.Add(new FNTreeNode("C"));
                tree.Nodes.Add(a);
                // nodes are plain data: this refreshes the rows, as adding nodes does not
                tree.IsCheckable = true;
                var nodes = new[] { a, b, b.Nodes[0], b.Nodes[1], a.Nodes[1] };
                // One mark per node, in the order A, B, B1, B2, C, with x for ticked.
                string Ticks() => string.Concat(nodes.Select(n => n.IsChecked ? "x" : "-"));

                // the checkboxes of B, C, B1 and A, rows indented by 25 a level
                Touch(25 + 40, 32 + 16);
                // The rows are A 0, B 1, B1 2, B2 3 and C 4. Ticking B ticks B1 and B2, but A
                // stays unticked while C is not ticked.
                Assert.Equal("-xxx-", Ticks());
                // Ticking C completes A's children, so A becomes ticked as well.
                Touch(25 + 40, 128 + 16);
                Assert.Equal("xxxxx", Ticks());
                // Unticking B1, two levels down, clears B and A and leaves B2 and C ticked.
                Touch(50 + 40, 64 + 16);
                Assert.Equal("---xx", Ticks());
                Touch(40, 16);
                Assert.Equal("xxxxx", Ticks());
                // B1's box is drawn ticked again
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), fixture.Draw(50 + 40, 64 + 16));
            });
        }
    }
}
