/*
 * Holds a list of Jkq items under the OfficeSignedPartList name. xy creates an empty list, xg a
 * new item, and L casts the item at an index. Ep calls aT.c for any source that is not a JkN
 * before the base copy runs.
 */
using aN;
namespace velsaNo
{
    [ad("OfficeSignedPartList", "OfficeSignedPart")]
    public class JkN : ac, System.Collections.IList
    {
        public override ac xy()
        {
            return new JkN();
        }
        public override aw xg()
        {
            return new Jkq();
        }
        public Jkq L(int d)
        {
            JkN list=this;
            return (Jkq)list.c(d);
        }
        public JkN()
        {
        }
        public override void xC()
        {
            base.xC();
        }
        public override void Ep(ac d)
        {
            if (!(d is JkN)) aT.c();
            base.Ep(d);
        }
    }
}
