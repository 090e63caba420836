using System.Collections.Generic;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI.Automation
{
    /// <summary>
    /// The virtual view of a control with children, whose views it keeps in the controls' order.
    /// </summary>
    public class FNVirtualViewGroup : FNVirtualView
    {
        public FNVirtualViewGroup(FNControl control) : base(control)
        {
        }

        public override bool IsViewGroup
        {
            get { return true; }
        }

        public List<FNVirtualView> Children { get; } = new List<FNVirtualView>();

        /// <summary>
        /// Adds the child's view at the index, or at the end for -1.
        /// </summary>
        public void AddChild(FNControl child, int index)
        {
            var view = child.VirtualView;
            if (view == null) return;
            view.Parent?.Children.Remove(view);
            view.Parent = this;
            if (index < 0 || index > Children.Count) Children.Add(view); else Children.Insert(index, view);
        }

        public void RemoveChild(FNControl child)
        {
            var view = child.VirtualView;
            if (view != null && Children.Remove(view)) view.Parent = null;
        }
    }
}
