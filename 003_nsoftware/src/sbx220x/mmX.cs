/*
 * Wraps one certificate revocation list held in n and exposes its issuer, update times, entry
 * count, signed bytes, signature algorithm and authority key identifier. eld records the source
 * path, which v and i return. yb copies another mmX by assigning into the existing n and taking
 * its eld.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.Sockets;

namespace sbx220x
{
  [EK("CRL", 263, "")]
  public class mmX : zn
  {
    /// <summary>
    /// The path constructor stores its argument here, and yb copies it from the source.
    /// </summary>
    protected string eld;
    protected SBCRLEx.TElCertificateRevocationListEx n;

    /// <summary>
    /// Unlike mmJ, this copies into the existing n with Assign instead of creating a new object.
    /// </summary>
    public override void yb(zn source)
    {
      if (!(source is mmX))
        zQ.o();
      this.n.Assign((SBCRL.TElAbstractCRL) ((mmX) ((object) source)).n);
      this.eld = ((mmX) ((object) source)).eld;
    }

    public override zn Ec()
    {
      return (zn) new mmX();
    }

    public string v()
    {
      return this.eld;
    }

    public byte[] e()
    {
      return this.n.SaveToBuffer();
    }

    public string Q()
    {
      return this.n.Issuer.SaveToDNString();
    }

    public string S()
    {
      return mnK.T(this.n.Issuer);
    }

    public string u()
    {
      return zQ.g(this.n.ThisUpdate);
    }

    public string a()
    {
      return zQ.g(this.n.NextUpdate);
    }

    public int D()
    {
      return this.n.Count;
    }

    public byte[] h()
    {
      return this.n.TBS;
    }

    public string R()
    {
      return mnK.TB(this.n.SignatureAlgorithm);
    }

    public byte[] N()
    {
      if (((int) this.n.Extensions.Included & 1) == 1)
        return this.n.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
      return zQ.g();
    }

    /// <summary>
    /// A null or empty identifier clears the flag with a mask. Otherwise bit 1 is set and the
    /// caller's array is passed straight to KeyIdentifier, without the zF.i step that mmJ.m uses.
    /// </summary>
    public void L(byte[] keyIdentifier)
    {
      if (keyIdentifier != null && ((IList) keyIdentifier).Count > 0)
      {
        this.n.Extensions.Included = this.n.Extensions.Included | 1;
        this.n.Extensions.AuthorityKeyIdentifier.KeyIdentifier = keyIdentifier;
      }
      else
        this.n.Extensions.Included = this.n.Extensions.Included & 65534;
    }

    public mmX()
    {
      this.n = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase) null);
    }

    [EC("", true)]
    public mmX(string path)
    {
      this.n = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase) null);
      mng.L((SBCRL.TElCertificateRevocationList) this.n, path);
      this.eld = path;
    }

    [EC("", true)]
    public mmX(Stream stream)
    {
      mmX crl = this;
      this.n = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase) null);
      mng.p((SBCRL.TElCertificateRevocationList) this.n, stream);
      this.eld = crl.i();
    }

    [EC("", true)]
    public mmX(byte[] buffer, int offset, int count)
    {
      this.n = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase) null);
      mng.i((SBCRL.TElCertificateRevocationList) this.n, buffer, offset, count);
    }

    /// <summary>
    /// Passes n through zQ.T by reference and keeps the returned value before the base Es runs.
    /// </summary>
    public override void Es()
    {
      object crl = (object) this.n;
      zQ.T(ref crl);
      this.n = (SBCRLEx.TElCertificateRevocationListEx) crl;
      base.Es();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string i()
    {
      return this.v();
    }

    /// <summary>
    /// Returns the CRL object held in n itself.
    /// </summary>
    [EH(false)]
    public SBCRLEx.TElCertificateRevocationListEx y
    {
      get
      {
        return this.n;
      }
    }
  }
}
