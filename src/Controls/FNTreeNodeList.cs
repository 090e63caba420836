using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Typed list of tree nodes: the children of its owner node, whose Owner it sets.
    /// </summary>
    public class FNTreeNodeList : List<FNTreeNode>
    {
        private readonly FNTreeNode owner;

        public FNTreeNodeList(FNTreeNode owner)
        {
            this.owner = owner;
        }

        public new void Add(FNTreeNode node)
        {
            base.Add(node);
            node.Owner = owner;
        }

        public new void Insert(int index, FNTreeNode node)
        {
            base.Insert(index, node);
            node.Owner = owner;
        }

        public new bool Remove(FNTreeNode node)
        {
            var removed = base.Remove(node);
            if (removed && node.Owner == owner) node.Owner = null;
            return removed;
        }
    }
}
