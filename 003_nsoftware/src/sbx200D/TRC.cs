using SBOffice;
using SBOfficeSecurity;
using System;
namespace sbx200d
{
  [CB("OfficeSignature", 0x1101, "")]
  public class TRC : gH
  {
    /// <summary>
    /// Signature kind code: 1 for binary (CryptoAPI or invalid binary), 2 for binary XML, 3 for
    /// OpenXML (valid or invalid), 4 for OpenXPS, 5 for OpenOffice; it stays 0 when no branch
    /// matches.
    /// </summary>
    public int L;
    public DateTime H;
    public short dlf;
    public bool dlg;
    public bool V;
    public bool dlh;
    public bool j;
    public string dli;
    public string S;
    public DateTime dlj;
    public DateTime dlk;
    /// <summary>
    /// v, r, t and N are set only by n() and Cx, never from a handler here.
    /// </summary>
    public string v;
    public int J;
    public int r;
    public int t;
    public string m;
    public int N;

    /// <summary>
    /// A handler takes only the first branch whose type test passes; every field that branch does
    /// not set keeps its n() value.
    /// </summary>
    public void I(TElOfficeCustomSignatureHandler handler)
    {
      TRC signature = this;
      signature.n();
      // Invalid handlers set J to 4 and copy the handler's error message into m; apart from L, all
      // other fields stay at their reset values.
      if (handler is TElOfficeOpenXMLInvalidSignatureHandler)
      {
        signature.L = 3;
        signature.J = 4;
        signature.m = ((TElOfficeOpenXMLInvalidSignatureHandler)handler).ErrorMessage;
      }
      else
      {
        if (handler is TElOfficeBinaryInvalidSignatureHandler)
        {
          signature.L = 1;
          signature.J = 4;
          signature.m = ((TElOfficeBinaryInvalidSignatureHandler)handler).ErrorMessage;
        }
        else
        {
          if (handler is TElOfficeOpenXMLBaseSignatureHandler)
          {
            // The signature time is set for every OpenXML base handler, so one that is neither the
            // OpenXML nor the OpenXPS subtype still gets H while L stays 0.
            signature.H = ((TElOfficeOpenXMLBaseSignatureHandler)handler).SignatureTime.ValueUTC;
            if (handler is TElOfficeOpenXMLSignatureHandler)
            {
              signature.L = 3;
              signature.dlf = ((TElOfficeOpenXMLSignatureHandler)handler).DigestMethod;
              signature.j = ((TElOfficeOpenXMLSignatureHandler)handler).SignatureInfoV1.Included;
              signature.dli = ((TElOfficeOpenXMLSignatureHandler)handler).SignatureInfoV1.SignatureText;
              signature.S = ((TElOfficeOpenXMLSignatureHandler)handler).SignatureInfoV1.SignatureComments;
              signature.dlg = ((TElOfficeOpenXMLSignatureHandler)handler).IsDocumentSigned();
              signature.dlh = ((TElOfficeOpenXMLSignatureHandler)handler).IsCorePropertiesSigned();
            }
            else
            {
              if (handler is TElOfficeOpenXPSSignatureHandler)
              {
                signature.L = 4;
                signature.dlf = ((TElOfficeOpenXPSSignatureHandler)handler).DigestMethod;
                signature.dlh = ((TElOfficeOpenXPSSignatureHandler)handler).IsCorePropertiesSigned();
                signature.dlg = ((TElOfficeOpenXPSSignatureHandler)handler).IsDocumentSigned();
                signature.V = ((TElOfficeOpenXPSSignatureHandler)handler).IsSignatureOriginSigned();
              }
            }
          }
          else
          {
            // The CryptoAPI branch sets only the sign and expiry times dlk and dlj, so H stays
            // empty and f() reports the algorithm for the default digest code 3.
            if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
            {
              signature.L = 1;
              signature.dlk = ((TElOfficeBinaryCryptoAPISignatureHandler)handler).SignTime;
              signature.dlj = ((TElOfficeBinaryCryptoAPISignatureHandler)handler).ExpireTime;
            }
            else
            {
              if (handler is TElOfficeBinaryXMLSignatureHandler)
              {
                signature.L = 2;
                signature.H = ((TElOfficeBinaryXMLSignatureHandler)handler).SignatureTime.ValueUTC;
                signature.dlf = ((TElOfficeBinaryXMLSignatureHandler)handler).DigestMethod;
                signature.j = ((TElOfficeBinaryXMLSignatureHandler)handler).SignatureInfoV1.Included;
                signature.dli = ((TElOfficeBinaryXMLSignatureHandler)handler).SignatureInfoV1.SignatureText;
                signature.S = ((TElOfficeBinaryXMLSignatureHandler)handler).SignatureInfoV1.SignatureComments;
              }
              else
              {
                if (handler is TElOpenOfficeSignatureHandler)
                {
                  signature.L = 5;
                  signature.H = ((TElOpenOfficeSignatureHandler)handler).SignatureTime.ValueUTC;
                  signature.dlf = ((TElOpenOfficeSignatureHandler)handler).DigestMethod;
                  signature.dlg = ((TElOpenOfficeSignatureHandler)handler).IsDocumentSigned();
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Resets to defaults: all dates to EmptyDateTime, strings empty, flags false, dlf 3, J 1, r 3,
    /// and the other numbers 0.
    /// </summary>
    public void n()
    {
      this.L = 0;
      this.H = SBUtils.__Global.EmptyDateTime();
      this.dlf = 3;
      this.dlg = false;
      this.V = false;
      this.dlh = false;
      this.j = false;
      this.dli = "";
      this.S = "";
      this.dlj = SBUtils.__Global.EmptyDateTime();
      this.dlk = SBUtils.__Global.EmptyDateTime();
      this.v = "";
      this.J = 1;
      this.r = 3;
      this.t = 0;
      this.m = "";
      this.N = 0;
    }

    public override gH SM()
    {
      return new TRC();
    }

    /// <summary>
    /// ga.y is called when the source is not a TRC; fields are then copied one by one, with strings
    /// shared by reference.
    /// </summary>
    public override void Cx(gH source)
    {
      if (!(source is TRC))
        ga.y();
      this.L = ((TRC)source).L;
      this.H = ((TRC)source).H;
      this.dlf = ((TRC)source).dlf;
      this.dlg = ((TRC)source).dlg;
      this.V = ((TRC)source).V;
      this.dlh = ((TRC)source).dlh;
      this.j = ((TRC)source).j;
      this.dli = ((TRC)source).dli;
      this.S = ((TRC)source).S;
      this.dlj = ((TRC)source).dlj;
      this.dlk = ((TRC)source).dlk;
      this.v = ((TRC)source).v;
      this.J = ((TRC)source).J;
      this.r = ((TRC)source).r;
      this.t = ((TRC)source).t;
      this.m = ((TRC)source).m;
      this.N = ((TRC)source).N;
    }

    public int b()
    {
      return this.L;
    }

    public string k()
    {
      return ga.w(this.H);
    }

    /// <summary>
    /// Converts the stored digest method code with DigestMethodToHashAlgorithm, then passes the
    /// result through ZR.be.
    /// </summary>
    public string f()
    {
      return ZR.be(SBXMLSec.__Global.DigestMethodToHashAlgorithm(this.dlf));
    }

    public bool o()
    {
      return this.dlg;
    }

    public bool u()
    {
      return this.V;
    }

    public bool y()
    {
      return this.dlh;
    }

    public bool E()
    {
      return this.j;
    }

    public string a()
    {
      return this.dli;
    }

    public string s()
    {
      return this.S;
    }

    /// <summary>
    /// Z formats the signing time dlk, while bn formats the expiry time dlj.
    /// </summary>
    public string Z()
    {
      return ga.w(this.dlk);
    }

    public string bn()
    {
      return ga.w(this.dlj);
    }

    public string bb()
    {
      return this.v;
    }

    public int bq()
    {
      return this.J;
    }

    public int bG()
    {
      return this.r;
    }

    public int bi()
    {
      return this.t;
    }

    public string bk()
    {
      return this.m;
    }

    public int bx()
    {
      return this.N;
    }

    public TRC()
    {
      TRC signature = this;
      signature.n();
    }

    public override void SU()
    {
      base.SU();
    }

    /// <summary>
    /// The attributed properties map OfficeSignatureType to L, QualifiedStatus to N,
    /// SignatureValidity to J and ChainValidity to r.
    /// </summary>
    [gu("OfficeSignatureType")]
    public int C
    {
      get
      {
        TRC signature = this;
        return signature.b();
      }
    }

    [gu("QualifiedStatus")]
    public int i
    {
      get
      {
        TRC signature = this;
        return signature.bx();
      }
    }

    [gu("SignatureValidity")]
    public int dg_
    {
      get
      {
        TRC signature = this;
        return signature.bq();
      }
    }

    [gu("ChainValidity")]
    public int dh_
    {
      get
      {
        TRC signature = this;
        return signature.bG();
      }
    }
  }
}
