/*
 * A reusable row control that FNTree points at different nodes as it scrolls. Refresh lays out,
 * left to right, an expand button, an optional checkbox, the node's icon and a text label, each
 * centered vertically in FNTree.DefaultHeight, and colors them from the node's selected state and
 * the row's Enabled state. Button taps and checkbox changes are re-raised as row events with the
 * row as sender. The checkbox value is written into the node first, so FNTree's handler sees it.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNTreeRow : FNControl
    {
        private FNImageButton expandButton;
        private FNImage iconImage;
        private FNCheckbox checkbox;
        private FNLabel textLabel;
        /// <summary>
        /// Assigned by FNTree during layout; Refresh does nothing while it is null.
        /// </summary>
        FNTreeNode node;

        #region Constructor

        public FNTreeRow(FNCanvas canvas, string name) : base(canvas, name)
        {
            CanFocus = true;

            expandButton = new FNImageButton(canvas, "expandButton", FNTree.DefaultCollapsedIcon, FNTree.DefaultCollapsedIcon, FNTree.DefaultCollapsedIconDisabled);
            expandButton.Tapped += HandleExpandButtonTapped;
            Add(expandButton);

            iconImage = new FNImage(canvas, "iconImage");
            Add(iconImage);

            checkbox = new FNCheckbox(canvas, "checkbox", null, FNCheckboxType.Check);
            checkbox.ValueChanged += HandleCheckboxValueChanged;
            Add(checkbox);

            textLabel = FNUtils.CreateLabel(canvas, "textLabel");
            Add(textLabel);

            Height = FNTree.DefaultHeight;
            Tooltip.Position = FNTooltipPosition.MiddleRight;
        }
        #endregion

        #region Overrides

        public override void Refresh(bool force = false)
        {
            if ((needsRefresh || force) && textLabel != null && node != null)
            {
                // let base class refresh
                base.Refresh(force);

                // set the background
                BackgroundColor = node.Selected ? FNTree.DefaultSelectedBackgroundColor : FNTree.DefaultBackgroundColor;

                // set the expanded button
                int columnX = FNTree.DefaultSpacing;

                // Only nodes with children show the button, but columnX still advances by its
                // width below, so leaf labels line up with their siblings. For example, spacing 5
                // and button width 20 put the next column at 30.
                expandButton.Visible = node.Nodes.Count > 0;
                if (expandButton.Visible)
                {
                    expandButton.Location = new Point(columnX, (FNTree.DefaultHeight - expandButton.Height) / 2);
                    // The button's images switch between the expanded and collapsed icons on every
                    // refresh.
                    if (node.Expanded)
                    {
                        expandButton.SetImages(FNTree.DefaultExpandedIcon, FNTree.DefaultExpandedIcon, FNTree.DefaultExpandedIconDisabled);
                    }
                    else
                    {
                        expandButton.SetImages(FNTree.DefaultCollapsedIcon, FNTree.DefaultCollapsedIcon, FNTree.DefaultCollapsedIconDisabled);
                    }
                }
                columnX += expandButton.Width + FNTree.DefaultSpacing;

                // set the checkbox
                checkbox.Visible = IsCheckable;
                if (IsCheckable)
                {
                    checkbox.Checked = node.IsChecked;
                    checkbox.Location = new Point(columnX, (FNTree.DefaultHeight - checkbox.Height) / 2);
                    columnX += checkbox.Width + FNTree.DefaultSpacing;
                }

                // set the icon
                iconImage.Image = (Enabled ? (node.Selected ? node.SelectedIcon : node.Icon) : node.DisabledIcon);
                if (iconImage.Image != null)
                {
                    // The icon column is skipped entirely when the node has no image for the
                    // current state.
                    iconImage.Location = new Point(columnX, (FNTree.DefaultHeight - iconImage.Height) / 2);
                    columnX += iconImage.Width + FNTree.DefaultSpacing;
                }

                // set the label
                textLabel.Text = node.Text;
                textLabel.TextColor = (Enabled ? (node.Selected ? FNTree.DefaultSelectedTextColor : FNTree.DefaultTextColor) : FNTree.DefaultDisabledTextColor);
                textLabel.Location = new Point(columnX, (FNTree.DefaultHeight - textLabel.Height) / 2);
            }
        }
        #endregion

        #region Events

        public event EventHandler ExpandButtonTapped;
        public event EventHandler CheckValueChanged;

        #endregion

        #region Properties

        public FNTreeNode Node
        {
            get { return node; }
            set
            {
                node = value;
                SetNeedsRefresh();
            }
        }

        public bool IsCheckable { get; set; }

        #endregion

        #region Utilities

        /// <summary>
        /// Measures with the label's font, so FNTree can size content without laying out a row.
        /// </summary>
        public int TextWidth(string text)
        {
            return textLabel.Font.StringSize(text).Width;
        }

        public int CheckboxWidth()
        {
            return checkbox.Width;
        }
        #endregion

        #region Handle Events

        private void HandleExpandButtonTapped(object sender, EventArgs e)
        {
            if (ExpandButtonTapped != null)
            {
                ExpandButtonTapped(this, EventArgs.Empty);
            }
        }

        private void HandleCheckboxValueChanged(object sender, EventArgs e)
        {
            // Node must be set. The value is stored before CheckValueChanged fires, and FNTree
            // then cascades it.
            Node.IsChecked = checkbox.Checked;

            if (CheckValueChanged != null)
            {
                CheckValueChanged(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
