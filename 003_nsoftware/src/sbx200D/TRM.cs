/*
 * Holds one signed part of an Office signature: its digest method and value, path or URI, and
 * content type, plus the canonicalization method and relationship flag for OpenXML parts. b, L and
 * P each reset the fields through V(), then fill them from an OpenXML part, a binary signed entry
 * or an OpenOffice signed entry. Cx copies another TRM, and getters and attributed properties read
 * the fields back. TRZ creates these as its list items.
 */
using SBOfficeSecurity;
namespace sbx200d
{
  [CB("OfficeSignedPart", 0x1102, "")]
  public class TRM : gH
  {
    /// <summary>
    /// o and B are set only by V() and Cx, never by b, L or P.
    /// </summary>
    public int o;
    public short q;
    public short U;
    public byte[] a;
    public string dll;
    public string S;
    public bool dlm;
    public int B;

    /// <summary>
    /// Only this filler sets q and dlm; L and P leave them at 0 and false, and P also leaves the
    /// content type S empty.
    /// </summary>
    public void b(TElOfficeOpenXMLSignedPart part)
    {
      TRM signedPart = this;
      signedPart.V();
      signedPart.q = part.CanonicalizationMethod;
      signedPart.U = part.DigestMethod;
      signedPart.a = SBUtils.__Global.CloneArray(part.DigestValue);
      signedPart.dll = part.URI;
      signedPart.S = part.ContentType;
      signedPart.dlm = part.IsRelationshipPart;
    }

    public void L(TElOfficeBinarySignedEntry entry)
    {
      TRM signedPart = this;
      signedPart.V();
      signedPart.U = entry.DigestMethod;
      signedPart.a = SBUtils.__Global.CloneArray(entry.DigestValue);
      signedPart.dll = entry.Path;
      signedPart.S = entry.ContentType;
    }

    public void P(TElOpenOfficeSignedEntry entry)
    {
      TRM signedPart = this;
      signedPart.V();
      signedPart.U = entry.DigestMethod;
      signedPart.a = SBUtils.__Global.CloneArray(entry.DigestValue);
      signedPart.dll = entry.Path;
    }

    /// <summary>
    /// Defaults: digest method 3, B 1, an empty digest array, empty strings, and zero or false for
    /// the rest.
    /// </summary>
    public void V()
    {
      this.o = 0;
      this.q = 0;
      this.U = 3;
      this.a = SBUtils.__Global.EmptyArray();
      this.dll = "";
      this.S = "";
      this.dlm = false;
      this.B = 1;
    }

    public override gH SM()
    {
      return new TRM();
    }

    /// <summary>
    /// The digest array a is assigned by reference, so the copy and the source share one array.
    /// </summary>
    public override void Cx(gH source)
    {
      if (!(source is TRM))
        ga.y();
      this.o = ((TRM)source).o;
      this.q = ((TRM)source).q;
      this.U = ((TRM)source).U;
      this.a = ((TRM)source).a;
      this.dll = ((TRM)source).dll;
      this.S = ((TRM)source).S;
      this.dlm = ((TRM)source).dlm;
      this.B = ((TRM)source).B;
    }

    public int X()
    {
      return this.o;
    }

    /// <summary>
    /// Canonicalization codes 0 to 7 are returned unchanged; any other value, such as 9, gives 0.
    /// </summary>
    public int h()
    {
      switch(this.q)
      {
        case 0:
          return 0;
        case 1:
          return 1;
        case 2:
          return 2;
        case 3:
          return 3;
        case 4:
          return 4;
        case 5:
          return 5;
        case 6:
          return 6;
        case 7:
          return 7;
      }

      return 0;
    }

    /// <summary>
    /// Turns the digest method code into an algorithm name, the same way TRC.f does.
    /// </summary>
    public string Q()
    {
      return ZR.be(SBXMLSec.__Global.DigestMethodToHashAlgorithm(this.U));
    }

    public byte[] y()
    {
      return this.a;
    }

    public string E()
    {
      return this.dll;
    }

    public string c()
    {
      return this.S;
    }

    public bool u()
    {
      return this.dlm;
    }

    public int s()
    {
      return this.B;
    }

    public TRM()
    {
      TRM signedPart = this;
      signedPart.V();
    }
    public override void SU()
    {
      base.SU();
    }

    public int b()
    {
      TRM signedPart = this;
      return signedPart.X();
    }

    /// <summary>
    /// The attributed properties map XMLCanonicalizationMethod to h() and SignatureValidity to B.
    /// </summary>
    [gu("XMLCanonicalizationMethod")]
    public int n
    {
      get
      {
        TRM signedPart = this;
        return signedPart.h();
      }
    }

    [gu("SignatureValidity")]
    public int k
    {
      get
      {
        TRM signedPart = this;
        return signedPart.s();
      }
    }
  }
}
