/*
 * Verifier component that adds XAdES processing: after base.bb, bb attaches a new TElXAdESVerifier
 * to the verifier, passes it to h, then to d under a tag prefixed with ecw, which the constructor
 * sets to XAdESVerifier.
 */
using nsoftware.SecureBlackbox;
using SBXMLAdESIntf;
using SBXMLSig;

namespace sbx240G
{
  [YA("XAdESVerifier", 1797, "")]
  public class hAm : hqr
  {
    /// <summary>
    /// Sets t to null, then keeps the handler only when it is an hAU.
    /// </summary>
    protected override void bF(object handler)
    {
      this.t = null;
      if (!(handler is hAU))
        return;
      this.ecv = (hAU) handler;
    }

    protected override void bb(TElXMLVerifier verifier)
    {
      base.bb(verifier);
      verifier.XAdESProcessor = new TElXAdESVerifier((System.ComponentModel.Component) null);
      this.h(verifier.XAdESProcessor);
      this.d(0, this.ecw + ".AfterPrepareVerifier.XAdESVerifier", verifier.XAdESProcessor);
    }

    public hAm(object owner, object context)
      : base(owner, context)
    {
      this.ecw = "XAdESVerifier";
    }

    public override void Ft() => base.Ft();

    public override Yx.Ah FJ() => hAm.Qj.C;

    public class Qj : hqr.QB
    {
      internal static readonly hAm.Qj C;

      public Qj()
      {
      }

      public override System.Type Fz() => typeof (hAm);

      static Qj() => hAm.Qj.C = new Qj();

      public override object s(object owner, object context) => (object) new hAm(owner, context);
    }
  }
}
