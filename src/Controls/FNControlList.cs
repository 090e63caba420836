using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Typed list of controls. A list made with an owner is the owner's list of children: adding
    /// a control makes the owner its Parent, removing it clears the Parent. A list without an owner
    /// leaves Parent alone.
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
            if (owner != null) control.Parent = owner;
        }

        public new void Insert(int index, FNControl control)
        {
            base.Insert(index, control);
            if (owner != null) control.Parent = owner;
        }

        public new bool Remove(FNControl control)
        {
            var removed = base.Remove(control);
            if (removed && owner != null && control.Parent == owner) control.Parent = null;
            return removed;
        }

        public new void RemoveAt(int index)
        {
            var control = this[index];
            base.RemoveAt(index);
            if (owner != null && control.Parent == owner) control.Parent = null;
        }

        public new void Clear()
        {
            if (owner != null) foreach (var control in this) if (control.Parent == owner) control.Parent = null;
            base.Clear();
        }

        /// <summary>
        /// Moves the control to the end of the list, so it is drawn last and hit first.
        /// </summary>
        public void BringToFront(FNControl control)
        {
            if (base.Remove(control)) base.Add(control);
        }
    }
}
