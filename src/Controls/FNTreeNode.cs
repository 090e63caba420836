/*
 * Holds one tree item: its text, its icons for the normal, selected and disabled states, flags for
 * visibility, enabled state, expansion, selection and check state, and its child list, created
 * with this node passed to the list. Setters only store values and notify nothing, so FNTree reads
 * them on its next refresh. Selected is internally set and is changed by FNTree's selection logic.
 */
using System;
using System.Drawing;
using IxlaRel.OpenGL.Res;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNTreeNode
    {
        #region Private member variables
        /// <summary>
        /// Kept non-null: the Text setter stores "" for null.
        /// </summary>
        private string text = "";
        private FNTreeNode owner;
        private FNTreeNodeList nodes;
        private FNBitmap icon;
        private FNBitmap disabledIcon;
        private FNBitmap selectedIcon;
        private bool visible = true;
        private bool enabled = true;
        private bool selected;
        private bool expanded;
        private bool isChecked;

        #endregion

        #region Constructor

        public FNTreeNode()
        {
            nodes = new FNTreeNodeList(this);
        }

        public FNTreeNode(string text, FNBitmap icon = null) : this()
        {
            Text = text;
            // A null icon leaves every icon unset instead of calling SetIcons.
            if (icon != null)
            {
                Icon = icon;
            }
        }

        #endregion

        #region Properties

        public FNTreeNode Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public FNTreeNodeList Nodes
        {
            get { return nodes; }
        }

        public string Text
        {
            get { return text; }
            set { text = (value != null ? value : ""); }
        }

        public FNBitmap Icon
        {
            get { return icon; }
            set { SetIcons(value, selectedIcon, disabledIcon); }
        }

        public FNBitmap SelectedIcon
        {
            get { return selectedIcon; }
            set { SetIcons(icon, value, disabledIcon); }
        }

        public FNBitmap DisabledIcon
        {
            get { return disabledIcon; }
            set { SetIcons(icon, selectedIcon, value); }
        }

        /// <summary>
        /// Null selected or disabled icons fall back to icon. Because the fallbacks are stored as
        /// real values, setting Icon to B after SetIcons(A) leaves SelectedIcon and DisabledIcon at
        /// A.
        /// </summary>
        public void SetIcons(FNBitmap icon, FNBitmap selectedIcon = null, FNBitmap disabledIcon = null)
        {
            this.icon = icon;
            this.selectedIcon = selectedIcon ?? this.icon;
            this.disabledIcon = disabledIcon ?? this.icon;
        }

        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }

        public bool Collapsed
        {
            get { return !expanded; }
            // Collapsed is the inverse view of the same expanded field.
            set { expanded = !value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool Selected
        {
            get {  return selected; }
            // Assembly-internal, so outside code changes selection through FNTree.SelectedNode.
            internal set { selected = value; }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Virtual methods
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
