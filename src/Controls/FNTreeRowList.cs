/*
 * Plain generic list of FNTreeRow that FNTree uses as its row pool.
 */
using System.Collections.Generic;

namespace IxlaRel.OpenGL.UI.Controls
{
    public class FNTreeRowList : List<FNTreeRow>
    {
        #region Constructor
        public FNTreeRowList() : base()
        {
        }
        #endregion
    }
}
