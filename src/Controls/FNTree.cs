/*
 * Shows a scrollable tree of FNTreeNode items through a small pool of reused FNTreeRow controls.
 * AfterResize keeps the pool just large enough to cover the view height. Refresh walks the node
 * hierarchy under a hidden root with SetRowControls, which computes the content size, hands rows
 * only to nodes overlapping the visible area, and records every displayed node in order in
 * visibleNodes for keyboard navigation. Selection goes through SelectedNode, and expanding or
 * collapsing goes through ToggleExpanded; each fires a cancelable Before event and an After event
 * with the node as sender. Checkbox changes cascade down to descendants and back up to ancestors,
 * and any scroll bar movement forces a full refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNTree : FNScrollArea
    {
        /// <summary>
        /// Horizontal gap between row parts and the unit in the per-level indent and node width
        /// formulas.
        /// </summary>
        public static int DefaultSpacing = FNCanvas.Scale(5);
        /// <summary>
        /// Fixed height of every row. All vertical layout, paging and scrolling math uses this
        /// value.
        /// </summary>
        public static int DefaultHeight = FNCanvas.Scale(32);
        public static Color DefaultTextColor = Color.Black;                     // normal text color
        public static Color DefaultDisabledTextColor = Color.Gray;              // disabled text color
        public static Color DefaultSelectedTextColor = Color.White;             // selected text color
        public static Color DefaultBackgroundColor = Color.White;               // background color
        public static Color DefaultSelectedBackgroundColor = Color.Blue;        // selected background color
        public static FNBitmap DefaultExpandedIcon = FNRes.Icon.CheckboxMinus;
        public static FNBitmap DefaultExpandedIconDisabled = FNRes.Icon.CheckboxMinusDisabled;
        public static FNBitmap DefaultCollapsedIcon = FNRes.Icon.CheckboxPlus;
        public static FNBitmap DefaultCollapsedIconDisabled = FNRes.Icon.CheckboxPlusDisabled;

        protected FNTreeRowList rows;
        /// <summary>
        /// Hidden, always-expanded root. Its children are the top-level nodes, drawn with no
        /// indent.
        /// </summary>
        protected FNTreeNode rootNode;
        protected FNTreeNode selectedNode;
        /// <summary>
        /// Every node on an expanded path, in display order, including those scrolled out of view.
        /// It is rebuilt on each full Refresh.
        /// </summary>
        protected List<FNTreeNode> visibleNodes;
        protected bool fastRefresh;         // if true, refresh screen without updating data (for rubberbanding)
        /// <summary>
        /// Re-entry guard so a selection handler that sets SelectedNode again is ignored.
        /// </summary>
        protected bool settingSelected;
        protected bool isCheckable;
        #region Constructor

        public FNTree(FNCanvas canvas, string name) : base(canvas, name)
        {
            CanFocus = true;
            BackgroundColor = DefaultBackgroundColor;

            // initialize paramaters
            rows = new FNTreeRowList();
            // The root is expanded so that top-level nodes are always laid out.
            rootNode = new FNTreeNode();
            rootNode.Expanded = true;
            visibleNodes = new List<FNTreeNode>();

            // handle scrollbar position changed
            HorizontalScrollBar.PositionChanged += HandleScrollbarPositionChanged;
            // Both the changing and changed notifications trigger Refresh(true), so rows are
            // reassigned while a scroll bar is dragged.
            HorizontalScrollBar.PositionChanging += HandleScrollbarPositionChanged;
            VerticalScrollBar.PositionChanged += HandleScrollbarPositionChanged;
            VerticalScrollBar.PositionChanging += HandleScrollbarPositionChanged;

            Tooltip.Show = false;
        }

        #endregion

        #region Size changes

        public override void AfterResize()
        {
            // remove or add row controls to match the height
            int numRows = Height / DefaultHeight + 1;
            // One row for each full row height, plus one for a partly shown row at each end. For
            // example, if Height is 100 and DefaultHeight is 32, then 100 / 32 + 1 = 4, and the
            // remainder 4 adds one more for 5 rows.
            if (Height % DefaultHeight != 0)
            {
                numRows++;
            }

            while (rows.Count > numRows)
            {
                // Surplus rows are detached, dropped from the pool and disposed, starting from the
                // end.
                FNTreeRow row = rows[rows.Count - 1];
                Remove(row);
                rows.RemoveAt(rows.Count - 1);
                row.Dispose();
            }

            while (rows.Count < numRows)
            {
                // New rows are wired to the tree's handlers before being added, so their events
                // reach this tree.
                FNTreeRow row = CreateRow();
                row.ExpandButtonTapped += new EventHandler(HandleExpandButtonTapped);
                row.CheckValueChanged += new EventHandler(HandleCheckboxValueChanged);
                row.TouchInput += new InputEventHandler(HandleTouchInput);
                rows.Add(row);
                Add(row);
            }

            base.AfterResize();
        }

        private void HandleTouchInput(object sender, InputEventArgs e)
        {
            FNTreeRow row = sender as FNTreeRow;
            FNTouchInput touchInput = e.Input as FNTouchInput;
            // Selection happens on a single-touch press, not on release.
            if (row != null && row.Node != null && touchInput != null && touchInput.Action == FNInputAction.Down && touchInput.NumTouches == 1)
            {
                SelectedNode = row.Node;
            }
        }
        #endregion

        #region Overrides

        public override void Refresh(bool force = false)
        {
            // don't refresh if not needed and not forced, or the width is zero, or it's a fast refresh (for rubberbanding)
            if ((needsRefresh || force) && rootNode != null && Width > 0 && !fastRefresh)
            {
                // let base class refresh
                base.Refresh(force);

                // set the content size
                int numVisibleRows = 0;
                Point loc = Point.Empty;
                visibleNodes.Clear();
                Size contentSize = SetRowControls(rootNode, loc, ref numVisibleRows);
                // When content is taller than the view a vertical scroll bar takes width, so the
                // content is widened only to the remaining width. Otherwise it is widened to the
                // full width.
                if (contentSize.Height > Height)
                {
                    // there is a vertical scrollbar
                    if (contentSize.Width < Width - VerticalScrollBarWidth)
                    {
                        contentSize.Width = Width - VerticalScrollBarWidth;
                    }
                }
                else if (contentSize.Width < Width)
                {
                    contentSize.Width = Width;
                }

                for (int i = 0; i < numVisibleRows; i++)
                {
                    // Each row stretches from its indent to the content's right edge; for example,
                    // content width 300 and row X 42 give width 258.
                    rows[i].Width = contentSize.Width - rows[i].X;
                    // laid out now, so the expand buttons and checkboxes it hides are not numbered below
                    rows[i].Refresh();
                }

                // set extra rows invisible
                for (int i = numVisibleRows; i < rows.Count; i++)
                {
                    // Pool rows beyond those used this pass are hidden rather than removed.
                    rows[i].Visible = false;
                }

                ContentSize = contentSize;

                NumberTooltips(firstTooltip);
            }
        }

        /// <summary>
        /// Recurses depth first from the given node and returns its subtree size. loc is a struct
        /// passed by value, so the caller moves its own loc.Y by the returned height. A row is
        /// assigned only when the node's band overlaps the view. For example, with offset Y 10 and
        /// Height 100, rows at Y 0, 32, 64 and 96 qualify and Y 128 does not. That gives 4 rows,
        /// within the 5-row pool AfterResize makes for that height.
        /// </summary>
        private Size SetRowControls(FNTreeNode node, Point loc, ref int numRows)
        {
            Size subtreeSize = Size.Empty;

            // set row node
            if (node != rootNode)
            {
                if (loc.Y + FNTree.DefaultHeight > ContentOffset.Y)
                {   // row is below top of the visible area
                    if (loc.Y < ContentOffset.Y + Height)
                    {   // row is above the bottom of the visible area
                        FNTreeRow row = rows[numRows++];
                        row.Node = node;
                        row.Location = loc;
                        row.Visible = true;
                        row.Enabled = node.Enabled;
                    }
                }

                // The root contributes no row, so it adds neither height nor width to the size.
                loc.Y += DefaultHeight;

                subtreeSize.Width = NodeWidth(node);
                subtreeSize.Height = DefaultHeight;

                // Every node reached here is recorded, including off-screen ones, so paging can
                // move past the visible area.
                visibleNodes.Add(node);
            }

            if (node.Expanded)
            {
                // indent the child nodes
                int indent = (node != rootNode ? DefaultCollapsedIcon.Width + DefaultSpacing : 0);
                loc.X += indent;

                // set the visible child nodes
                foreach (FNTreeNode child in node.Nodes)
                {
                    if (child.Visible)
                    {
                        Size childSize = SetRowControls(child, loc, ref numRows);
                        subtreeSize.Height += childSize.Height;
                        // Subtree width is the widest of the node itself and any child plus the
                        // indent.
                        if (childSize.Width + indent > subtreeSize.Width)
                        {
                            subtreeSize.Width = childSize.Width + indent;
                        }
                        loc.Y += childSize.Height;
                    }
                }
            }

            return subtreeSize;
        }

        /// <summary>
        /// Measures with rows[0], so AfterResize must have created the pool first. The width is the
        /// expand icon plus the text plus three spacings, plus the icon and a spacing when present,
        /// plus the checkbox and a spacing when the tree is checkable.
        /// </summary>
        private int NodeWidth(FNTreeNode node)
        {
            int width = DefaultCollapsedIcon.Width + rows[0].TextWidth(node.Text) + DefaultSpacing * 3;
            if (node.Icon != null)
            {
                width += node.Icon.Width + DefaultSpacing;
            }
            if (IsCheckable)
            {
                width += rows[0].CheckboxWidth() + DefaultSpacing;
            }
            return width;
        }

        private void HandleScrollbarPositionChanged(object sender, EventArgs e)
        {
            Refresh(true);
        }

        public override void HandleKeyInput(FNKeyInput input)
        {
            // Keys act only without modifiers and when at least one node is displayed; other keys
            // fall through to the base class.
            if (input.Modifiers == FNKeyModifiers.None && visibleNodes.Count > 0)
            {
                FNTreeNode selNode = SelectedNode;
                switch (input.Key)
                {
                    case FNKeyCode.Home:
                        // Home selects the first enabled node scanning down. End selects the last
                        // enabled node scanning up.
                        SelectEnabledNode(0, 1);
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.End:
                        SelectEnabledNode(visibleNodes.Count - 1, -1);
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.PageDown:
                        if (selNode != null)
                        {
                            // Page size is the number of whole rows that fit; for example, Height
                            // 100 gives 3, so index 5 moves to 8, capped at the last node.
                            int index = visibleNodes.IndexOf(selNode) + Height / DefaultHeight;
                            if (index >= visibleNodes.Count)
                            {
                                index = visibleNodes.Count - 1;
                            }
                            SelectEnabledNode(index, 1);
                        }
                        else
                        {
                            SelectEnabledNode(0, 1);
                        }
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.PageUp:
                        if (selNode != null)
                        {
                            int index = visibleNodes.IndexOf(selNode) - Height / DefaultHeight;
                            if (index < 0)
                            {
                                index = 0;
                            }
                            SelectEnabledNode(index, -1);
                        }
                        else
                        {
                            SelectEnabledNode(0, 1);
                        }
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.Down:
                        if (selNode != null)
                        {
                            // IndexOf gives -1 when the selected node sits under a collapsed
                            // ancestor. Down then starts from the first node, and Up does nothing.
                            int index = visibleNodes.IndexOf(selNode);
                            if (index < visibleNodes.Count - 1)
                            {
                                SelectEnabledNode(index + 1, 1);
                            }
                        }
                        else
                        {
                            SelectEnabledNode(0, 1);
                        }
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.Up:
                        if (selNode != null)
                        {
                            int index = visibleNodes.IndexOf(selNode);
                            if (index > 0)
                            {
                                SelectEnabledNode(index - 1, -1);
                            }
                        }
                        else
                        {
                            SelectEnabledNode(0, 1);
                        }
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.Left:
                        if (selNode == null)
                        {
                            SelectEnabledNode(0, 1);
                        }
                        else if (selNode.Expanded)
                        {
                            ToggleExpanded(selNode);
                        }
                        else if (selNode.Owner != rootNode)
                        {
                            SelectedNode = selNode.Owner;
                        }
                        ShowSelectedNode();
                        input.Handled = true;
                        break;

                    case FNKeyCode.Right:
                        if (selNode == null)
                        {
                            SelectEnabledNode(0, 1);
                        }
                        else if (selNode.Nodes.Count > 0)
                        {
                            if (selNode.Expanded)
                            {
                                // Right moves into an expanded node's first visible child and
                                // expands a collapsed node. It does nothing on a leaf.
                                FNTreeNode child = selNode.Nodes.Find(n => n.Visible);
                                if (child != null)
                                {
                                    SelectedNode = child;
                                }
                            }
                            else
                            {
                                ToggleExpanded(selNode);
                            }
                        }
                        ShowSelectedNode();
                        input.Handled = true;
                        break;
                }
            }

            if (!input.Handled)
            {
                base.HandleKeyInput(input);
            }
        }

        public override void HandleCharInput(FNCharInput input)
        {
            if (input.Modifiers == FNKeyModifiers.None)
            {
                FNTreeNode selNode = SelectedNode;
                // The + and - keys apply only to nodes with children, and they are consumed even
                // when the node is already in the requested state.
                if (selNode != null && selNode.Nodes.Count > 0)
                {
                    if (input.Chr == '+')
                    {
                        if (selNode.Collapsed)
                        {
                            ToggleExpanded(selNode);
                        }
                        input.Handled = true;
                    }
                    else if (input.Chr == '-')
                    {
                        if (selNode.Expanded)
                        {
                            ToggleExpanded(selNode);
                        }
                        input.Handled = true;
                    }
                }
            }

            if (!input.Handled)
            {
                base.HandleCharInput(input);
            }
        }
        #endregion

        #region Events

        // handlers that are called before and after an item is expanded or collapsed or selected
        public event CancelEventHandler BeforeExpand;
        /// <summary>
        /// Each event is raised with the FNTreeNode as sender, not the tree.
        /// </summary>
        public event EventHandler AfterExpand;
        public event CancelEventHandler BeforeCollapse;
        public event EventHandler AfterCollapse;
        public event CancelEventHandler BeforeSelect;
        public event EventHandler AfterSelect;

        #endregion

        #region Properties

        public bool IsCheckable
        {
            get { return isCheckable; }
            set
            {
                if (value != isCheckable)
                {
                    isCheckable = value;
                    // Existing rows are updated here. CreateRow copies the flag to rows built
                    // later.
                    foreach (FNTreeRow row in rows)
                        row.IsCheckable = isCheckable;
                    Refresh(true);
                }
            }
        }

        public bool FastRefresh
        {
            get { return fastRefresh; }
            set { fastRefresh = value; }
        }

        public FNTreeNodeList Nodes
        {
            get { return rootNode.Nodes; }
        }

        /// <summary>
        /// Walks from index in the increment direction to the first enabled node. If it runs off
        /// either end, the selection is left unchanged. The starting index must lie within
        /// visibleNodes.
        /// </summary>
        private void SelectEnabledNode(int index, int increment)
        {
            while (!visibleNodes[index].Enabled)
            {
                index += increment;
                if (index < 0 || index == visibleNodes.Count)
                {
                    return;
                }
            }

            SelectedNode = visibleNodes[index];
        }

        public FNTreeNode SelectedNode
        {
            get { return selectedNode; }
            set
            {
                if (value != selectedNode && !settingSelected)
                {
                    settingSelected = true;
                    // A cancel from BeforeSelect leaves the old selection in place. Otherwise the
                    // node Selected flags are moved over, which the rows read for their colors.
                    // Null clears the selection.
                    if (!FireBeforeSelect(value))
                    {
                        if (selectedNode != null)
                        {
                            selectedNode.Selected = false;
                        }
                        selectedNode = value;
                        if (selectedNode != null)
                        {
                            selectedNode.Selected = true;
                        }
                        FireAfterSelect(selectedNode);
                    }
                    settingSelected = false;
                }
            }
        }

        public void ShowSelectedNode()
        {
            if (selectedNode != null)
            {
                // Ancestors are expanded directly, without expand events. The loop follows Owner
                // links until it reaches the root, so the node must belong to this tree.
                for (FNTreeNode node = selectedNode.Owner; node != rootNode; node = node.Owner)
                {
                    node.Expanded = true;
                }
                // Refreshing before ScrollTo lays out the newly expanded ancestors. The later
                // SetNeedsRefresh redraws at the new offset.
                Refresh(true);
                ScrollTo(selectedNode);
                SetNeedsRefresh();
            }
        }
        #endregion

        #region Scrolling

        /// <summary>
        /// Scrolls as little as needed to bring the node into view. A node that is larger than the
        /// view is aligned by its top-left edge. For example, frame Y 320, view height 100 and
        /// offset 0 give 320 - 100 + 32 = 252, which puts the row at the bottom of the view.
        /// </summary>
        public void ScrollTo(FNTreeNode node)
        {
            if (node != null)
            {
                Rectangle nodeFrame = GetNodeFrame(node);
                Point newOffset = ContentOffset;

                if (nodeFrame.X < newOffset.X)
                {
                    newOffset.X = nodeFrame.X;
                }
                else if (nodeFrame.X > newOffset.X)
                {
                    if (nodeFrame.X + nodeFrame.Width > newOffset.X + VisibleContentSize.Width)
                    {
                        newOffset.X = (nodeFrame.Width > VisibleContentSize.Width ? nodeFrame.X : nodeFrame.X - VisibleContentSize.Width + nodeFrame.Width);
                    }
                }

                if (nodeFrame.Y < newOffset.Y)
                {
                    newOffset.Y = nodeFrame.Y;
                }
                else if (nodeFrame.Y > newOffset.Y)
                {
                    if (nodeFrame.Y + DefaultHeight > newOffset.Y + VisibleContentSize.Height)
                    {
                        newOffset.Y = (DefaultHeight > VisibleContentSize.Height ? nodeFrame.Y : nodeFrame.Y - VisibleContentSize.Height + DefaultHeight);
                    }
                }

                ContentOffset = newOffset;
            }
        }

        protected virtual FNTreeRow CreateRow()
        {
            // Overridable so subclasses can supply their own row type; the row inherits the
            // current IsCheckable.
            return new FNTreeRow(canvas, "treeRow") { IsCheckable = this.IsCheckable };
        }

        /// <summary>
        /// Computes the frame from the tree structure, not from visibleNodes.
        /// </summary>
        private Rectangle GetNodeFrame(FNTreeNode node)
        {
            int indent = DefaultCollapsedIcon.Width + DefaultSpacing;

            FNTreeNodeList nodelist = node.Owner.Nodes;
            // Starts from the node's offset among its siblings, then at each ancestor level adds
            // one indent, that ancestor's offset and its own row. For example, with top-level
            // nodes A collapsed and B expanded, B's second child gets 32 + 32 + 32 = 96 and one
            // indent.
            Rectangle frame = new Rectangle(0, GetNodeY(nodelist, node), Width, DefaultHeight);

            while (node.Owner != rootNode)
            {
                frame.X += indent;
                frame.Width -= indent;
                node = node.Owner;
                nodelist = node.Owner.Nodes;
                frame.Y += GetNodeY(nodelist, node) + DefaultHeight;
            }

            return frame;
        }

        private int GetNodeY(FNTreeNodeList nodes, FNTreeNode node)
        {
            int nodeY = 0;

            for (int i = 0; i < nodes.Count; i++)
            {
                // Sums the heights of visible siblings before the node; hidden siblings add
                // nothing.
                if (nodes[i] == node)
                {
                    break;
                }
                if (nodes[i].Visible)
                {
                    nodeY += GetNodeHeight(nodes[i]);
                }
            }

            return nodeY;
        }

        /// <summary>
        /// The node's own row plus all visible descendants under expanded nodes, matching how
        /// SetRowControls stacks rows.
        /// </summary>
        private int GetNodeHeight(FNTreeNode node)
        {
            int nodeHeight = DefaultHeight;

            if (node.Expanded)
            {
                foreach (FNTreeNode child in node.Nodes)
                {
                    if (child.Visible)
                    {
                        nodeHeight += GetNodeHeight(child);
                    }
                }
            }

            return nodeHeight;
        }

        #endregion

        #region Event methods

        public bool FireBeforeExpand(FNTreeNode node)
        {
            bool cancel = false;
            if (BeforeExpand != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                // Handlers can set Cancel, and the value is returned so the caller can skip the
                // change.
                BeforeExpand(node, args);
                cancel = args.Cancel;
            }
            return cancel;
        }

        public void FireAfterExpand(FNTreeNode node)
        {
            if (AfterExpand != null)
            {
                AfterExpand(node, EventArgs.Empty);
            }
        }

        public bool FireBeforeCollapse(FNTreeNode node)
        {
            bool cancel = false;
            if (BeforeCollapse != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                BeforeCollapse(node, args);
                cancel = args.Cancel;
            }
            return cancel;
        }

        public void FireAfterCollapse(FNTreeNode node)
        {
            if (AfterCollapse != null)
            {
                AfterCollapse(node, EventArgs.Empty);
            }
        }

        public bool FireBeforeSelect(FNTreeNode node)
        {
            bool cancel = false;
            if (BeforeSelect != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                BeforeSelect(node, args);
                cancel = args.Cancel;
            }
            return cancel;
        }

        public void FireAfterSelect(FNTreeNode node)
        {
            if (AfterSelect != null)
            {
                AfterSelect(node, EventArgs.Empty);
            }
            // Requests a refresh so the rows repaint the new selection colors.
            SetNeedsRefresh();
        }
        #endregion

        #region Event handlers

        internal void HandleExpandButtonTapped(object sender, EventArgs e)
        {
            // The sender is the row, which raises the event with itself.
            FNTreeRow row = sender as FNTreeRow;
            if (row != null)
            {
                ToggleExpanded(row.Node);
            }
        }

        private void ToggleExpanded(FNTreeNode node)
        {
            if (node != null)
            {
                bool cancelEvent = false;

                if (node.Expanded)
                {
                    // The Before event matches the current state: a collapse when expanded, an
                    // expand when collapsed.
                    cancelEvent = FireBeforeCollapse(node);
                }
                else
                {
                    cancelEvent = FireBeforeExpand(node);
                }

                if (!cancelEvent)
                {
                    node.Expanded = !node.Expanded;
                    // Layout is rebuilt before the After event, so handlers see the new rows and
                    // content size.
                    Refresh(true);
                    if (node.Expanded)
                    {
                        FireAfterExpand(node);
                    }
                    else
                    {
                        FireAfterCollapse(node);
                    }
                }
            }
        }

        private void HandleCheckboxValueChanged(object sender, EventArgs e)
        {
            FNTreeRow row = sender as FNTreeRow;
            if (row != null && row.Node != null)
            {
                // The row has already copied its checkbox value into node.IsChecked before raising
                // this event.
                FNTreeNode node = row.Node;

                // check descendents and ancestors
                SetDescendentsChecked(node, node.IsChecked);
                SetAncestorsChecked(node);

                Refresh(true);
            }
        }

        /// <summary>
        /// Sets the value on the node and every descendant, including hidden and collapsed ones.
        /// </summary>
        private void SetDescendentsChecked(FNTreeNode parent, bool isChecked)
        {
            parent.IsChecked = isChecked;
            foreach (FNTreeNode child in parent.Nodes)
            {
                SetDescendentsChecked(child, isChecked);
            }
        }

        private void SetAncestorsChecked(FNTreeNode node)
        {
            FNTreeNode parent = node.Owner;
            if (parent != null)
            {
                // A parent counts as checked only when all of its children are, hidden ones
                // included. The walk continues up through the hidden root, whose Owner is null.
                parent.IsChecked = parent.Nodes.TrueForAll(n => n.IsChecked);
                SetAncestorsChecked(parent);
            }
        }
        #endregion
    }
}
