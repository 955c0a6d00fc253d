/*
 * Sets up XAdES verification on top of the base verifier handling in dGm. When gg prepares a
 * TElXMLVerifier, the base class works first; then a new TElXAdESVerifier is attached as its
 * XAdESProcessor, passed to X and announced through J. Instances come from the nested ia factory,
 * whose single shared instance vl returns, and gv keeps the owner as emh only when it is a dCm.
 */
using System.ComponentModel;
using SBConstants;
using SBXMLAdESIntf;
using SBXMLSig;

namespace sbx240K
{
    [an("XAdESVerifier", 1797, "")]
    public class dCC : dGm
    {
        protected override void gv(object owner)
        {
            fpd = null;
            if (owner is dCm)
            {
                emh = (dCm)owner;
            }
        }
        protected override void gg(TElXMLVerifier verifier)
        {
            dCC self = this;
            base.gg(verifier);
            verifier.XAdESProcessor = new TElXAdESVerifier((Component)null);
            self.X(verifier.XAdESProcessor);
            // emi is set to "XAdESVerifier" by the constructor, so the name passed here is
            // "XAdESVerifier.AfterPrepareVerifier.XAdESVerifier".
            self.J(0, emi + ".AfterPrepareVerifier." + "XAdESVerifier", verifier.XAdESProcessor);
        }
        public dCC(object owner, object context) : base(owner, context)
        {
            emi = "XAdESVerifier";
        }
        public override void vo()
        {
            base.vo();
        }
        public override QH.Xe vl()
        {
            return dCC.ia.v;
        }
        public class ia : dGm.iu
        {
            internal static readonly dCC.ia v;
            public ia()
            {
            }
            public override System.Type vf()
            {
                return typeof(dCC);
            }
            static ia()
            {
                v = new dCC.ia();
            }
            public override object w(object owner, object context)
            {
                return new dCC(owner, context);
            }
        }
    }
}
