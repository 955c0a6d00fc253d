/*
 * Two list types and an XAdESSignature entry type each have factory overrides that return new
 * instances, and both lists create XAdESSignature entries. Ya and YB check the source's runtime
 * type, calling Qe.Q() on a mismatch, before passing it to the base.
 */
using System.Collections;
namespace sbx240K
{
    [aO("XMLSignatureList", "XMLSignature")]
    public class XMLSignatureList : vu, IList
    {
        public override QC vn()
        {
            // The plain XMLSignature list hands out its own list type and XAdES entries, so generic
            // code always builds the XAdES entry variant.
            return new XMLSignatureList();
        }
        public override Qm vU()
        {
            return new XAdESSignature();
        }
        public dGC GetSignature(int index)
        {
            XMLSignatureList list = this;
            // Entries created by vU are XAdESSignature, a dGC subclass, so they pass this cast.
            return (dGC)list.Q(index);
        }
        public override void Ya(QC source)
        {
            // XAdESSignatureList derives from this type, so its instances pass this check too.
            if (!(source is XMLSignatureList)) Qe.Q();
            base.Ya(source);
        }
    }
    [ap("XAdESSignature", 1804, "")]
    public class XAdESSignature : dGC
    {
        public override Qm vS()
        {
            return new XAdESSignature();
        }
        public override void YB(Qm source)
        {
            if (!(source is XAdESSignature)) Qe.Q();
            base.YB(source);
        }
    }
    [aO("XAdESSignatureList", "XAdESSignature")]
    public class XAdESSignatureList : XMLSignatureList
    {
        public override QC vn()
        {
            return new XAdESSignatureList();
        }
        public override Qm vU()
        {
            return new XAdESSignature();
        }
        public XAdESSignature GetXAdESSignature(int index)
        {
            XAdESSignatureList list = this;
            // A dGC entry that is not an XAdESSignature makes this cast throw
            // InvalidCastException.
            return (XAdESSignature)list.Q(index);
        }
        public override void Ya(QC source)
        {
            // A source that passes here also passes the base check, since XAdESSignatureList
            // derives from XMLSignatureList.
            if (!(source is XAdESSignatureList)) Qe.Q();
            base.Ya(source);
        }
    }
}
