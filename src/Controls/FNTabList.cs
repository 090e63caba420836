/*
 * A plain generic list of FNTab with no added behavior.
 */
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNTabList : List<FNTab>
    {
        #region Constructor
        public FNTabList() : base()
        {
        }
        #endregion
    }
}
