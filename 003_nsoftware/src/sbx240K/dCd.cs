/*
 * Typed list of dCY message entries: vU makes each new element a dCY, vn makes new lists of this
 * type, and gv returns the entry at a position, or null if it is not a dCY.
 */
using System.Collections;
using SBPOP3Client;

namespace sbx240K
{
    public class dCd : QC, System.Collections.IList
    {
        protected internal dCY gv(int index)
        {
            dCd self = this;
            return self.Q(index) as dCY;
        }
        public override QC vn()
        {
            return new dCd();
        }
        public override Qm vU()
        {
            return new dCY();
        }
        public dCd()
        {
        }
        public override void vo()
        {
            base.vo();
        }
    }
}
