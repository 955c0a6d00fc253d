/*
 * Holds a list of Jkc signatures under the OfficeSignatureList name. xy creates an empty list, xg
 * a new Jkc, and kC casts the item at an index. Ep calls aT.c for any source that is not a JkT
 * before the base copy runs.
 */
using aN;
namespace velsaNo
{
    [ad("OfficeSignatureList","OfficeSignature")]
    public class JkT : Gr, System.Collections.IList
    {
        public override ac xy()
        {
            return new JkT();
        }
        public override aw xg()
        {
            return new Jkc();
        }
        public Jkc kC(int d)
        {
            JkT list=this;
            return (Jkc)list.c(d);
        }
        public JkT()
        {
        }
        public override void xC()
        {
            base.xC();
        }
        public override void Ep(ac d)
        {
            if (!(d is JkT)) aT.c();
            base.Ep(d);
        }
    }
}
