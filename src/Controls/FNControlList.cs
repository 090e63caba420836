using System.Collections.Generic;
using IxlaRel.OpenGL.UI.Automation;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Typed list of controls. A list made with an owner is the owner's list of children: adding
    /// a control makes the owner its Parent, removing it clears the Parent, and either is drawn at
    /// the next frame. A list without an owner leaves Parent alone.
    /// </summary>
    public class FNControlList : List<FNControl>
    {
        private readonly FNControl owner;

        public FNControlList()
        {
        }

        public FNControlList(FNControl owner)
        {
            this.owner = owner;
        }

        public new void Add(FNControl control)
        {
            base.Add(control);
            Adopt(control);
        }

        public new void Insert(int index, FNControl control)
        {
            base.Insert(index, control);
            Adopt(control);
        }

        public new bool Remove(FNControl control)
        {
            var removed = base.Remove(control);
            if (removed) Release(control);
            return removed;
        }

        public new void RemoveAt(int index)
        {
            var control = this[index];
            base.RemoveAt(index);
            Release(control);
        }

        public new void Clear()
        {
            foreach (var control in this) Release(control);
            base.Clear();
        }

        private void Adopt(FNControl control)
        {
            if (owner == null) return;
            control.Parent = owner;
            control.SetNeedsRefresh();
        }

        private void Release(FNControl control)
        {
            if (owner == null || control.Parent != owner) return;
            control.Parent = null;
            if (owner.Canvas != null) owner.Canvas.IsDirty = true;
        }

        /// <summary>
        /// Moves the control to the end of the list, so it is drawn last and hit first.
        /// </summary>
        public void BringToFront(FNControl control)
        {
            if (!base.Remove(control)) return;
            base.Add(control);
            // the owner's view group keeps the controls' order
            (owner?.VirtualView as FNVirtualViewGroup)?.AddChild(control, -1);
        }
    }
}
