/*
 * Typed list of dmL capability entries; vU creates dmL elements and vn creates new dmO lists.
 */
using System.Collections;
using SBSMTPClient;

namespace sbx240K
{
    public class dmO : QC, IList
    {
        public override QC vn()
        {
            return new dmO();
        }
        public override Qm vU()
        {
            return new dmL();
        }
        public dmO()
        {
        }
        public override void vo()
        {
            base.vo();
        }
    }
}
