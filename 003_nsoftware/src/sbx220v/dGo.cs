/*
 * Parses a SAML message and exposes its parts through getter methods. mH, mX and mC all turn their
 * input into a string for mw. mw can detect a Redirect, POST or SOAP binding, parses the XML and
 * then loads the root element twice: the first pass fills the header fields and the second, with
 * the signature handler attached, fills the type-specific fields. Assertions found in a Response
 * (or in query evidence) go into fhw. After a successful load, mU and y select one assertion,
 * which X and Q unpack into fiz and the lists behind the getters. The signature and validator
 * events are forwarded to q and to the owner object s.
 */
using System;
using System.Collections;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBX509;
using SBCertValidator;
using System.IO;
using SBXML;
using SBConstants;
using SBPublicTypes;


namespace sbx220v
{
  public class dGo : dEQ
  {
    /// <summary>
    /// Maps the detailed signature result to an integer: svValid gives 0, svInvalid gives 1, and
    /// the other four named cases give 2 to 5. Any other value falls back to 1, the same as
    /// svInvalid.
    /// </summary>
    protected int m(TSBSAMLXMLSignatureValidity f)
    {
      switch (f)
      {
        case TSBSAMLXMLSignatureValidity.svValid: return 0;
        case TSBSAMLXMLSignatureValidity.svInvalidNotSigned: return 2;
        case TSBSAMLXMLSignatureValidity.svInvalidSigOnBlocking: return 3;
        case TSBSAMLXMLSignatureValidity.svCouldNotBeValidated: return 4;
        case TSBSAMLXMLSignatureValidity.svInvalid: return 1;
        case TSBSAMLXMLSignatureValidity.svInvalidReferences: return 5;
      }
      return 1;
    }

    /// <summary>
    /// Fills h with the subject's ID and fills k with one dGX per subject confirmation. JY and
    /// Clear are called first, so a null subject leaves h and k without data from any earlier
    /// message.
    /// </summary>
    protected void m(TElSAMLSubjectElement f, dGM h, dEE k)
    {
      h.JY();
      k.Clear();
      if (f != null)
      {
        h.y(f.ID, fhx);

        // Counted loop written as do/while: with a count of 3, j becomes 2 and then 3, and i runs
        // 0, 1 and 2. A count of 0 gives j = -1, and the body is skipped.
        int j = f.SubjectConfirmationCount - 1;
        int i = 0;
        if (i <= j)
        {
          j++;
          do
          {
            dGX sc = new dGX();
            try
            {
              sc.e(f[i], fhx);
              k.Add(sc);
            }
            finally
            {
              object obj = sc;
              ZS.sh(ref obj);
              sc = (dGX)obj;
            }
            i++;
          } while (i != j);
        }
      }
    }

    /// <summary>
    /// Collects the assertions of a Response or Evidence element into fhw and stores their number
    /// in fja. That count is the bound that mU and y check indexes against. Any other element type
    /// throws.
    /// </summary>
    protected void j(TElSAMLElement f)
    {
      if (f is TElSAMLResponseElement)
        fhw = (f as TElSAMLResponseElement).GetAssertions();
      else
        if (f is TElSAMLEvidenceElement)
        fhw = (f as TElSAMLEvidenceElement).GetAssertions();
      else
        throw new Zt(30408709, "Invalid input data");
      fja = fhw.Count;
    }

    /// <summary>
    /// Copies one assertion into fiz and the per-assertion holders (fjd, W, fig, p, fio, fjc). X
    /// must clear these first, because this method only adds to the lists.
    /// </summary>
    protected void Q(TElSAMLAssertionElement f)
    {
      dGo wa = this;
      fiz.WJ((bool)(f.Signed));
      if (f.Handler != null)
      {
        // The signature result, certificate validity and reason, log and certificate are read only
        // when a handler was attached. That happens only when mw created a signature handler,
        // which requires u to be true.
        fiz.Wb((int)(this.m(((TElSAMLSignatureHandler)((f.Handler) as TElSAMLSignatureHandler)).ValidateSignatureDetailedResult)));
        fiz.WN(dVZ.j(((TElSAMLSignatureHandler)((f.Handler) as TElSAMLSignatureHandler)).CertValidity));
        fiz.WW(dVZ.g(((TElSAMLSignatureHandler)((f.Handler) as TElSAMLSignatureHandler)).CertValidityReason));
        fiz.WF(((TElSAMLSignatureHandler)((f.Handler) as TElSAMLSignatureHandler)).ValidationLog);
        wa.mA(((TElSAMLSignatureHandler)((f.Handler) as TElSAMLSignatureHandler)).Certificate);
      }
      fiz.Wl((int)(f.Version));
      fiz.WP((string)(f.ID));
      fiz.WH(ZS.sD(f.IssueInstant));
      // Conditions are optional, so their times are read only when the element is present.
      if (f.Conditions != null)
      {
        fiz.Wm(ZS.sD(f.Conditions.NotBefore));
        fiz.Wq(ZS.sD(f.Conditions.NotOnOrAfter));
      }
      fjd.y(f.Issuer, fhx);
      wa.m(f.Subject, this.W, fig);
      wa.j(f.Conditions, this.p);
      // The advice count is set to 0 first, so an assertion without Advice does not keep the count
      // from a previously selected assertion.
      fiz.Wg((int)(0));
      if (f.Advice != null)
        fiz.Wg((int)(f.Advice.AssertionCount));
      int h = f.StatementCount - 1;
      int k = 0;
      if (k <= h)
      {
        h++;
        do
        {
          dGJ stmt = new dGJ();
          try
          {
            TElSAMLStatementAbstractType s_absT = f[k];
            stmt.y(s_absT, fhx);
            fio.Add(stmt);
            // Statements for which Ws returns 1 are treated as attribute statements. Their
            // attributes are also added to the flat list fjc.
            if (stmt.Ws() == 1)
            {
              TElSAMLAttributeStatementElement attrStatement = s_absT as TElSAMLAttributeStatementElement;
              // The statement's text starts empty and gains one line per attribute. For example,
              // attributes whose m() gives "a" and "b" produce "a\r\nb\r\n".
              stmt.Wj((string)(""));
              int o = attrStatement.AttributeCount - 1;
              int i = 0;
              if (i <= o)
              {
                o++;
                do
                {
                  TElSAMLAttributeElement attrElem = (TElSAMLAttributeElement)(attrStatement[i] as TElSAMLAttributeElement);
                  dGp ae = new dGp();
                  try
                  {
                    // Tags each attribute with the index of the statement it came from, since fjc
                    // merges the attributes of all statements.
                    ae.H((int)(k));
                    ae.y(attrElem, fhx);
                    fjc.Add(ae);
                    stmt.Wj((string)(stmt.Wo() + ae.m() + "\r\n"));
                  }
                  finally
                  {
                    object obj = ae;
                    ZS.sh(ref obj);
                    ae = (dGp)obj;
                  }
                  i++;
                } while (i != o);
              }
            }
          }
          finally
          {
            object obj = stmt;
            ZS.sh(ref obj);
            stmt = (dGJ)obj;
          }
          k++;
        } while (k != h);
      }
    }

    /// <summary>
    /// Rebuilds h with one dGS per IDP entry. A null list leaves h empty.
    /// </summary>
    protected void g(TElSAMLIDPListElement f, dEG h)
    {
      h.Clear();
      if (f == null) return;

      int j = f.IDPEntryCount - 1;
      int i = 0;
      if (i <= j)
      {
        j++;
        do
        {
          dGS ip = new dGS();
          try
          {
            ip.e(f[i]);
            h.Add(ip);
          }
          finally
          {
            object obj = ip;
            ZS.sh(ref obj);
            ip = (dGS)obj;
          }
          i++;
        } while (i != j);
      }
    }

    /// <summary>
    /// Rebuilds h with one dGa per condition. A null Conditions element leaves h empty, so callers
    /// can pass optional conditions directly.
    /// </summary>
    protected void j(TElSAMLConditionsElement f, dEH h)
    {
      h.Clear();
      if (f == null) return;

      int j = f.ConditionCount - 1;
      int i = 0;
      if (i <= j)
      {
        j++;
        do
        {
          dGa cond = new dGa();
          try
          {
            cond.W(f[i]);
            h.Add(cond);
          }
          finally
          {
            object obj = cond;
            ZS.sh(ref obj);
            cond = (dGa)obj;
          }
          i++;
        } while (i != j);
      }
    }

    /// <summary>
    /// First pass of mw: reads only the header fields shared by requests and status responses
    /// (signed flag, consent, destination, ID, issue instant, version and issuer). InResponseTo is
    /// read only for responses. The element is loaded here without a security handler.
    /// </summary>
    protected void A(TElSAMLElement f)
    {
      if (f is TElSAMLRequestAbstractType)
      {
        TElSAMLRequestAbstractType r_absT = (f as TElSAMLRequestAbstractType);
        M = (bool)(r_absT.Signed);
        fil = (string)(r_absT.Consent);
        v = (string)(r_absT.Destination);
        fir = (string)(r_absT.ID);
        fii = (string)(ZS.sD(r_absT.IssueInstant));
        w = (string)(r_absT.Version);
        fid.y(r_absT.Issuer, fhx);
      }
      else
        if (f is TElSAMLStatusResponseType)
      {
        TElSAMLStatusResponseType sr = (f as TElSAMLStatusResponseType);
        M = (bool)(sr.Signed);
        fil = (string)(sr.Consent);
        v = (string)(sr.Destination);
        fir = (string)(sr.ID);
        fii = (string)(ZS.sD(sr.IssueInstant));
        w = (string)(sr.Version);
        fhy = (string)(sr.InResponseTo);
        fid.y(sr.Issuer, fhx);
      }
      else
        throw new Zt(30408709, "Invalid input data");
    }

    /// <summary>
    /// Second pass of mw: rereads the header fields, takes the signature results when a handler is
    /// attached, and sets fia to a code for the concrete message kind before filling that kind's
    /// holders. Unknown request types throw.
    /// </summary>
    protected void H(TElSAMLElement f)
    {
      dGo wa = this;
      if (f is TElSAMLRequestAbstractType)
      {
        TElSAMLRequestAbstractType r_absT = (f as TElSAMLRequestAbstractType);
        M = (bool)(r_absT.Signed);

        if (r_absT.Handler != null)
        {
          // The result is mapped through m, so fjk holds 0 for a valid signature and 1 to 5
          // otherwise.
          fjk = wa.m(((TElSAMLSignatureHandler)((r_absT.Handler) as TElSAMLSignatureHandler)).ValidateSignatureDetailedResult);
          q.ee(dVZ.j(((TElSAMLSignatureHandler)((r_absT.Handler) as TElSAMLSignatureHandler)).CertValidity));
          q.eL(dVZ.g(((TElSAMLSignatureHandler)((r_absT.Handler) as TElSAMLSignatureHandler)).CertValidityReason));
          q.eQ(((TElSAMLSignatureHandler)((r_absT.Handler) as TElSAMLSignatureHandler)).ValidationLog);
          wa.mA(((TElSAMLSignatureHandler)((r_absT.Handler) as TElSAMLSignatureHandler)).Certificate);

        }

        fil = (string)(r_absT.Consent);
        v = (string)(r_absT.Destination);
        fir = (string)(r_absT.ID);
        fii = (string)(ZS.sD(r_absT.IssueInstant));
        w = (string)(r_absT.Version);

        fid.y(r_absT.Issuer, fhx);
        // The request kinds map to fia as follows: AssertionIDRequest 1, SubjectQuery 2,
        // AuthnQuery 3, AttributeQuery 4, AuthzDecisionQuery 5, AuthnRequest 6,
        // ManageNameIDRequest 7, LogoutRequest 8, NameIDMappingRequest 9 and ArtifactResolve 10.
        // The type tests are checked in this order.
        if (f is TElSAMLAssertionIDRequestElement)
        {
          fia = (int)(1);
          fik.y(f as TElSAMLAssertionIDRequestElement);
        }
        else
          if (f is TElSAMLSubjectQueryElement)
        {
          fia = (int)(2);
          wa.m((f as TElSAMLSubjectQueryElement).Subject, this.fij, this.fib);
        }
        else
          if (f is TElSAMLAuthnQueryElement)
        {
          fia = (int)(3);
          TElSAMLAuthnQueryElement aq = (f as TElSAMLAuthnQueryElement);
          wa.m(aq.Subject, fij, fib);
          b.W((TElSAMLAuthnQueryElement)aq);
        }
        else
          if (f is TElSAMLAttributeQueryElement)
        {
          fia = (int)(4);
          TElSAMLAttributeQueryElement aq = (f as TElSAMLAttributeQueryElement);
          wa.m(aq.Subject, fij, fib);
          fim.Clear();
          int h = aq.AttributeCount - 1;
          int k = 0;
          if (k <= h)
          {
            h++;
            do
            {
              dGp a = new dGp();
              try
              {
                a.y(aq[k], fhx);
                fim.Add(a);
              }
              finally
              {
                object obj = a;
                ZS.sh(ref obj);
                a = (dGp)obj;
              }
              k++;
            } while (k != h);
          }
        }
        else
          if (f is TElSAMLAuthzDecisionQueryElement)
        {
          fia = (int)(5);
          TElSAMLAuthzDecisionQueryElement aq = (f as TElSAMLAuthzDecisionQueryElement);
          wa.m(aq.Subject, fij, fib);
          fiv.W((TElSAMLAuthzDecisionQueryElement)aq);
          // The evidence assertions go into fhw and fja, so mU and y can walk them just like the
          // assertions of a Response.
          if (aq.Evidence != null)
            wa.j((TElSAMLElement)(aq.Evidence));
        }
        else
          if (f is TElSAMLAuthnRequestElement)
        {
          fia = (int)(6);
          TElSAMLAuthnRequestElement ar = f as TElSAMLAuthnRequestElement;
          wa.m(ar.Subject, fij, fib);
          wa.j(ar.Conditions, a);

          // fje is cleared when Scoping is absent; otherwise g rebuilds it from the IDP list,
          // which also clears it when that list is null.
          if (ar.Scoping != null) wa.g(ar.Scoping.IDPList, fje);
          else fje.Clear();

          fiy.L(ar);
        }
        else
          if (f is TElSAMLManageNameIDRequestElement)
        {
          fia = (int)(7);
          fif.W((f as TElSAMLManageNameIDRequestElement), fhx);
        }
        else
          if (f is TElSAMLLogoutRequestElement)
        {
          fia = (int)(8);
          E.W((f as TElSAMLLogoutRequestElement), fhx);
        }
        else
          if (f is TElSAMLNameIDMappingRequestElement)
        {
          fia = (int)(9);
          fiu.W((f as TElSAMLNameIDMappingRequestElement), fhx);
        }
        else
          if (f is TElSAMLArtifactResolveElement)
        {
          fia = (int)(10);
          fis = (string)((f as TElSAMLArtifactResolveElement).Artifact);
        }
        else
          throw new Zt(30408709, "Invalid input data");
      }
      else
        if (f is TElSAMLStatusResponseType)
      {
        // Every status response gets fia 11. Only a full Response element also has its assertions
        // collected into fhw.
        fia = (int)(11);
        TElSAMLStatusResponseType sr = (f as TElSAMLStatusResponseType);
        M = (bool)(sr.Signed);
        if (sr.Handler != null)
        {
          fjk = wa.m(((TElSAMLSignatureHandler)((sr.Handler) as TElSAMLSignatureHandler)).ValidateSignatureDetailedResult);
          q.ee(dVZ.j(((TElSAMLSignatureHandler)((sr.Handler) as TElSAMLSignatureHandler)).CertValidity));
          q.eL(dVZ.g(((TElSAMLSignatureHandler)((sr.Handler) as TElSAMLSignatureHandler)).CertValidityReason));
          q.eQ(((TElSAMLSignatureHandler)((sr.Handler) as TElSAMLSignatureHandler)).ValidationLog);
          wa.mA(((TElSAMLSignatureHandler)((sr.Handler) as TElSAMLSignatureHandler)).Certificate);
        }

        fil = (string)(sr.Consent);
        v = (string)(sr.Destination);
        fir = (string)(sr.ID);
        fii = (string)(ZS.sD(sr.IssueInstant));
        w = (string)(sr.Version);
        fhy = (string)(sr.InResponseTo);

        fid.y(sr.Issuer, fhx);
        fix.m(sr, fhx);

        if (f is TElSAMLResponseElement) 
          wa.j(f);
      }
      else
        throw new Zt(30408709, "Invalid input data");
    }

    /// <summary>
    /// Selects one assertion: it resets all per-assertion holders, decrypts when needed, records
    /// the reference kind in fiz and, for real assertions, calls Q.
    /// </summary>
    protected void X(TElSAMLAssertionType f)
    {
      dGo wa = this;
      fiz.y();
      fjd.JY();
      W.JY();
      fig.Clear();
      p.Clear();
      fio.Clear();
      fjc.Clear();

      // The encrypted text is recorded before decryption. Decryption uses fhx, the encryption
      // handler that mw created with the fjb certificate.
      if (f is TElSAMLEncryptedAssertionElement)
      {
        fiz.Wy((string)((f as TElSAMLEncryptedAssertionElement).EncryptedElement.TextValue));

        (f as TElSAMLEncryptedAssertionElement).EncryptedElement.Handler = fhx;
        (f as TElSAMLEncryptedAssertionElement).Decrypt();
      }

      if (f is TElSAMLAssertionIDRefElement)
      {
        fiz.WI((int)(0));
        fiz.WT((string)((f as TElSAMLAssertionIDRefElement).Value));
      }
      else
        if (f is TElSAMLAssertionURIRefElement)
      {
        fiz.WI((int)(1));
        fiz.WD((string)((f as TElSAMLAssertionURIRefElement).Value));
      }
      else
        if (f is TElSAMLAssertionElement)
      {
        // An encrypted assertion reaching this branch is tagged 3 and a plain one 2. ID references
        // get 0 and URI references get 1.
        if (f is TElSAMLEncryptedAssertionElement)
          fiz.WI((int)(3));
        else
          fiz.WI((int)(2));

        wa.Q(f as TElSAMLAssertionElement);
      }
    }

    protected void X() => q.d();

    protected void g() => q.rt();

    /// <summary>
    /// Signature handler OnValidatorPrepared hook: passes the validator to q and to q.Q() before
    /// the validator runs.
    /// </summary>
    protected void j(object f, ref TElX509CertificateValidator h, TElX509Certificate k)
    {
      q.V(h);
      q.Q().sv(h);
    }

    protected void m(object f, TElX509CertificateValidator h, TElX509Certificate k, TSBCertificateValidity o, int r) => q.Q().sz(h);

    /// <summary>
    /// Signature handler OnSignatureFound hook. The ref flags are wrapped in one-element arrays so
    /// the listener in s can change them, and the results are copied back. Without a listener, the
    /// flags keep the values the handler supplied.
    /// </summary>
    protected void m(object f, string h, byte[] k, byte[] o, bool r, ref bool x, ref bool ab)
    {
      if (s != null)
      {
        bool[] v0 = new bool[] { x };
        bool[] v1 = new bool[] { ab };
        s.FireSignatureFound((string)(h), (byte[])(k), (byte[])(o), (bool)(r), v0, v1);
        x = v0[0];
        ab = v1[0];
      }
    }

    /// <summary>
    /// Signature handler OnSignatureValidated hook, forwarded to s when present.
    /// </summary>
    protected void j(object f, string h, byte[] k, byte[] o, int r)
    {
      if (s != null)
        s.FireSignatureValidated((string)(h), (byte[])(k), (byte[])(o), (int)(r));
    }

    /// <summary>
    /// fic is the same list object as fib (see the constructor), so this returns the subject
    /// confirmations filled from a request's subject.
    /// </summary>
    public dEE F() => this.fic;

    public string N() => fij.ToString();

    public string U() => fhy;

    public string K() => v;

    public string d() => fhz;

    public string O() => fid.ToString();

    public dVk V() => this.fie;

    public dGE Z() => fif;

    /// <summary>
    /// fih is the same list as fig, which holds the confirmations of the selected assertion's
    /// subject.
    /// </summary>
    public dEE gX() => this.fih;

    public string gg() => W.ToString();

    public string gr() => fii;

    public dEH gh() => this.i;

    public dGu gF() => fik;

    public string gp() => fil;

    public string gN() => w;

    public dEn gb() => fin;

    public dEL gt() => fip;

    public dEH gM() => fiq;

    public dGW gl() => E;

    public string gq() => fir;

    public bool gU() => u;

    public dGG gK() => b;

    public string gi() => fis;

    public int gw() => fit;

    public dGC gd() => fiu;

    public bool gE() => M;

    public dGB gO() => fiv;

    public dGi gC() => fiw;

    public dGH ga() => this.fix;

    public dGQ gs() => this.fiy;

    public dGt gV() => this.fiz;

    public int gJ() => this.fja;

    public dVk gY() => this.fjb;

    public dEn gZ() => this.n;

    public string rX() => this.fjd.ToString();

    public dEG rg() => this.fjf;

    public bool rF() => this.fjg;

    public dVk rN() => this.fjh;

    public dGR rU() => this.fji;

    public dGZ rK() => this.fjj;

    public int rd() => this.fia;

    public int rO() => this.q.dp();

    public int rV() => this.q.dJ();

    public int rZ() => this.fjk;

    public string hX() => this.q.di();

    public RJ hg() => this.q.dL();

    public RX hr() => this.q.dk();

    public Ru hh() => this.q.dF();

    public dVF hF() => this.q.B();

    public void U(dVF f) => this.q.B(f);

    public dVF hp() => this.q.R();

    public void F(dVF f) => this.q.m(f);

    public dVF hN() => this.q.W();

    public void O(dVF f) => this.q.T(f);

    public dVJ hb() => this.q.Z();

    public void d(dVJ f) => this.q.O(f);

    public dVG ht() => this.q.dy();

    public void e(dVG f) => this.q.F(f);

    /// <summary>
    /// The validation moment is kept as a DateTime in fjl and converted through ZS on the way in
    /// and out. mw passes it to the signature handler only when ZS.sb does not match it.
    /// </summary>
    public string hM() => ZS.sD(this.fjl);

    public void g(string f) => this.fjl = ZS.sk(f);

    public bool hl() => this.q.dV();

    public void I(bool f) => this.q.Z(f);

    public bool hq() => this.q.dn();

    public void ms(bool f) => this.q.eu(f);

    /// <summary>
    /// Replaces fjh with a copy of f made through CM. A null argument skips the copy. mw uses fjh
    /// as the key material for Redirect signature checks.
    /// </summary>
    public void mm(dVk f)
    {
      object obj = fjh;
      ZS.sh(ref obj);
      fjh = (dVk)obj;
      if (f != null)
      {
        this.fjh = new dVk();
        this.fjh.CM(f);
      }
    }

    public void mj(bool f) => fjg = f;

    public void mv(bool f) => u = f;

    /// <summary>
    /// Replaces fjb with a copy of f. mw passes fjb.J to the encryption handler as its certificate.
    /// </summary>
    public void mQ(dVk f)
    {
      object obj = fjb;
      ZS.sh(ref obj);
      fjb = (dVk)obj;
      if (f != null)
      {
        this.fjb = new dVk();
        this.fjb.CM(f);
      }
    }

    /// <summary>
    /// Replaces fie with a new holder into which the signer certificate is cloned, so the stored
    /// certificate stays separate from the handler's certificate object.
    /// </summary>
    public void mA(TElX509Certificate f)
    {
      object obj = fie;
      ZS.sh(ref obj);
      fie = (dVk)obj;
      if (f != null)
      {
        fie = new dVk();
        f.Clone((TElX509Certificate)fie.J, false);
      }
    }

    /// <summary>
    /// Named property read: names that q recognises are answered by q. "Body" returns the loaded
    /// bytes in l, decoded as UTF-8 and passed through si().so. Other names go to the base class.
    /// </summary>
    protected override string Cw(string f)
    {
      if (q.ss(f))
        return q.sr(f);
      else
        if (ZS.H(f, "Body"))
        return si().so(SBStrUtils.__Global.UTF8ToStr(l));
      else
        return base.Cw(f);

    }

    /// <summary>
    /// Named property write: names that q recognises go to q; others go to the base class.
    /// </summary>
    protected override void z(string f, string h)
    {
      if (q.ss(f))
        q.Cf(f, h);
      else
        base.z(f, h);
    }

    /// <summary>
    /// A creator of type dEM is kept in s, which receives the signature events. The constructor
    /// also creates every holder object, so the getters never return null for them before a load.
    /// </summary>
    public dGo(object f, object h) : base(f, h)
    {
      if (f is dEM) s = (dEM)(f);
      q = new dVM(); fhy = ""; v = ""; fhz = "";
      fid = new dGM();
      fie = null;
      fif = new dGE();
      fig = new dEE();
      // Pairs such as fih/fig, i/p, fin/fim, fip/fio, fiq/a, fic/fib, n/fjc and fjf/fje refer to
      // one object, so the getters see what parsing fills.
      fih = fig;
      W = new dGM();
      fii = "";
      p = new dEH();
      i = p;
      fij = new dGM();
      fik = new dGu();
      fil = ""; w = "";
      fim = new dEn();
      fin = fim;
      fio = new dEL();
      fip = fio;
      a = new dEH();
      fiq = a;
      E = new dGW();
      fir = "";
      // Signature handling starts on (u = true), and binding detection starts off (fjg = false).
      u = true;
      b = new dGG();
      fis = "";
      fiu = new dGC(); M = false;
      fiv = new dGB();
      fiw = new dGi();
      fib = new dEE();
      fic = fib;
      fix = new dGH(); fiy = new dGQ(); fiz = new dGt(); this.fja = 0;
      fjb = null;
      fjc = new dEn();
      n = fjc;
      fjd = new dGM();
      fje = new dEG();
      fjf = fje;
      fjg = false; fjh = null;
      fji = new dGR(); fjj = new dGZ(); this.fjk = 0; fkz = ""; fhx = null; C = null; J = null;
      this.Y = null;
      fjl = ZS.H();
      SBXMLSAMLCore.__Global.Initialize();
      dVB.Js().JC();
    }

    /// <summary>
    /// Passes every owned holder, handler, document and element to ZS.sh and then calls the base
    /// class. The alias fields are not passed, since they refer to the same objects.
    /// </summary>
    public override void sG()
    {
      object obj = fjj;
      ZS.sh(ref obj);
      fjj = (dGZ)obj;
      obj = fji;
      ZS.sh(ref obj);
      fji = (dGR)obj;
      obj = fid;
      ZS.sh(ref obj);
      fid = (dGM)obj;
      obj = fie;
      ZS.sh(ref obj);
      fie = (dVk)obj;
      obj = fif;
      ZS.sh(ref obj);
      fif = (dGE)obj;
      obj = fig;
      ZS.sh(ref obj);
      fig = (dEE)obj;
      obj = W;
      ZS.sh(ref obj);
      W = (dGM)obj;
      obj = p;
      ZS.sh(ref obj);
      p = (dEH)obj;
      obj = fik;
      ZS.sh(ref obj);
      fik = (dGu)obj;
      obj = fim;
      ZS.sh(ref obj);
      fim = (dEn)obj;
      obj = fio;
      ZS.sh(ref obj);
      fio = (dEL)obj;
      obj = a;
      ZS.sh(ref obj);
      a = (dEH)obj;
      obj = E;
      ZS.sh(ref obj);
      E = (dGW)obj;
      obj = b;
      ZS.sh(ref obj);
      b = (dGG)obj;
      obj = fiu;
      ZS.sh(ref obj);
      fiu = (dGC)obj;
      obj = fiv;
      ZS.sh(ref obj);
      fiv = (dGB)obj;
      obj = fiw;
      ZS.sh(ref obj);
      fiw = (dGi)obj;
      obj = fix;
      ZS.sh(ref obj);
      fix = (dGH)obj;
      obj = fiy;
      ZS.sh(ref obj);
      fiy = (dGQ)obj;
      obj = fiz;
      ZS.sh(ref obj);
      fiz = (dGt)obj;
      obj = fjb;
      ZS.sh(ref obj);
      fjb = (dVk)obj;
      obj = fjc;
      ZS.sh(ref obj);
      fjc = (dEn)obj;
      obj = fjd;
      ZS.sh(ref obj);
      fjd = (dGM)obj;
      obj = fib;
      ZS.sh(ref obj);
      fib = (dEE)obj;
      obj = fij;
      ZS.sh(ref obj);
      fij = (dGM)obj;
      obj = fje;
      ZS.sh(ref obj);
      fje = (dEG)obj;
      obj = fjh;
      ZS.sh(ref obj);
      fjh = (dVk)obj;
      obj = fhx;
      ZS.sh(ref obj);
      fhx = (TElSAMLSecurityHandler)obj;
      obj = Y;
      ZS.sh(ref obj);
      Y = (TElSAMLElement)obj;
      obj = J;
      ZS.sh(ref obj);
      J = (TElXMLDOMDocument)obj;
      obj = C;
      ZS.sh(ref obj);
      C = (TElSAMLSecurityHandler)obj;
      obj = q;
      ZS.sh(ref obj);
      q = (dVM)obj;
      base.sG();
    }

    /// <summary>
    /// Reads the whole stream, decodes it as UTF-8 and hands the text to mw.
    /// </summary>
    public void mH(System.IO.Stream f)
    {
      dGo wa = this;
      string h = "";
      byte[] k = SBStreams.__Global.StreamReadAll(f);
      h = SBStrUtils.__Global.UTF8ToStr(k);
      wa.mw((string)(h));
    }

    /// <summary>
    /// Main load routine. It resets the message state, creates the handlers, optionally unwraps a
    /// binding, parses the XML and runs A and then H. Any exception is rethrown wrapped in Zt.
    /// </summary>
    public void mw(string f)
    {
      dGo wa = this;

      fht = f;
      fia = 0;
      fhz = "";
      TSBSAMLDataType dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
      short curBinding = (short)(1);
      fja = 0;
      fhw = null;
      TElSAMLBinding samlBinding = null;
      // Handlers, the element and the document from a previous load are passed to ZS.sh and set to
      // null before new ones are created.
      object obj = fhx;
      ZS.sh(ref obj);
      fhx = (TElSAMLSecurityHandler)obj;
      obj = C;
      ZS.sh(ref obj);
      C = (TElSAMLSecurityHandler)obj;
      obj = Y;
      ZS.sh(ref obj);
      Y = (TElSAMLElement)obj;
      obj = J;
      ZS.sh(ref obj);
      J = (TElXMLDOMDocument)obj;
      fhx = null;
      C = null;
      Y = null;
      J = null;
      string xmlData = null;
      byte[] artifactData = null;

      wa.X();
      try
      {
        fhx = new TElSAMLEncryptionHandler();
        if (fjb != null) (fhx as TElSAMLEncryptionHandler).Certificate = fjb.J;
        // The signature handler is configured not to throw on failure, so validation results are
        // recorded (through H and m) instead of stopping the load.
        if (u)
        {
          C = new TElSAMLSignatureHandler();
          (C as TElSAMLSignatureHandler).ValidateReferences = true;
          (C as TElSAMLSignatureHandler).ValidateCertificate = true;
          (C as TElSAMLSignatureHandler).ThrowExceptionOnFailure = false;
          (C as TElSAMLSignatureHandler).OfflineMode = q.dV();
          (C as TElSAMLSignatureHandler).KnownCertStorage = q.H();
          if (!ZS.sb(fjl))
            (C as TElSAMLSignatureHandler).ValidationMoment = fjl;
          (C as TElSAMLSignatureHandler).OnValidatorPrepared += j;
          (C as TElSAMLSignatureHandler).OnValidatorFinished += m;
          (C as TElSAMLSignatureHandler).OnSignatureFound += m;
          (C as TElSAMLSignatureHandler).OnSignatureValidated += j;
        }
        if (fjg)
        {
          string method;
          // Bindings are tried in the order Redirect, POST (on the UTF-8 bytes) and SOAP. The
          // first one that reports a data type wins and sets curBinding to 8, 16 or 2; with no
          // binding it stays 1.
          dataType = TElSAMLRedirectBinding.Detect(fht, out method);
          if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
          {
            samlBinding = new TElSAMLRedirectBinding();
            curBinding = 8;
            (samlBinding as TElSAMLRedirectBinding).VerifySignatures = (bool)(this.fji.Rv() && fjh != null);
            // Redirect signatures are verified only when fji.Rv() is true and key material was set
            // through mm.
            if ((samlBinding as TElSAMLRedirectBinding).VerifySignatures) (samlBinding as TElSAMLRedirectBinding).KeyMaterial = ((TElSAMLRedirectBinding)(samlBinding as TElSAMLRedirectBinding)).KeyMaterial = fjh.J.KeyMaterial;
          }
          else
          {
            dataType = TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(fht), out method);
            if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
            {
              samlBinding = new TElSAMLPOSTBinding();
              curBinding = 16;
              (samlBinding as TElSAMLPOSTBinding).Mode = dSd.gX(this.fjj.F());
            }
            else
            {
              dataType = TElSAMLSOAPBinding.Detect(fht, out method);
              if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
              {
                samlBinding = new TElSAMLSOAPBinding();
                curBinding = 2;
              }
            }
          }

          // With detection enabled, input that matches no binding is rejected here rather than
          // parsed as plain XML.
          if (samlBinding == null)
            throw new Zt(30408706, "Invalid binding type");

          if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
            xmlData = samlBinding.LoadRequest(fht);
          else
            if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
            xmlData = samlBinding.LoadResponse(fht);
          else
              if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
            artifactData = samlBinding.LoadArtifact(fht);

          if (samlBinding is TElSAMLRedirectBinding)
          {
            fji.W((string)((samlBinding as TElSAMLRedirectBinding).URL));
            fji.Q((samlBinding as TElSAMLRedirectBinding).Encoding);
            fji.X((string)((samlBinding as TElSAMLRedirectBinding).RelayState));
            fji.B((string)((samlBinding as TElSAMLRedirectBinding).SignatureAlg));
          }
          else
            if (samlBinding is TElSAMLPOSTBinding)
          {
            fjj.X((string)((samlBinding as TElSAMLPOSTBinding).URL));
            fjj.H((string)((samlBinding as TElSAMLPOSTBinding).RelayState));
            fjj.S((string)((samlBinding as TElSAMLPOSTBinding).Body));
          }

          fit = dSd.U(curBinding);
          fhv = dSd.K(dataType);
          fhu = (string)(method);

          // Artifacts are not XML: the raw bytes go to l and the parsed artifact to fiw. The
          // method then returns before document parsing, so the finally block that calls g does
          // not run on this path.
          if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
          {
            l = artifactData;
            SBXMLSAMLBind.TElSAMLArtifact artifact = new SBXMLSAMLBind.TElSAMLArtifact();
            try
            {
              artifact.LoadFromBuffer(artifactData);
              fiw.m(artifact);
            }
            finally
            {
              obj = artifact;
              ZS.sh(ref obj);
              artifact = (TElSAMLArtifact)obj;
            }
            return;
          }
          else
            l = SBStrUtils.__Global.StrToUTF8(xmlData);
        }
        else
        {
          // Plain XML input: the binding fields are zeroed and the input text itself becomes the
          // document bytes.
          this.fit = 0;
          this.fhv = 0;
          this.fhu = "";
          this.l = SBStrUtils.__Global.StrToUTF8(fht);
        }

        J = new TElXMLDOMDocument();
        try
        {
          System.IO.MemoryStream ms = new System.IO.MemoryStream();
          try
          {
            // A null l writes zero bytes, so the document load itself rejects empty input.
            ms.Write(l, 0, (l != null) ? l.Length : 0);
            ms.Position = 0;
            J.LoadFromStream(ms);
          }
          finally
          {
            obj = ms;
            ZS.sh(ref obj);
            ms = (MemoryStream)obj;
          }

          // The root element's local name decides the message type when no binding set it, and is
          // kept for the d getter.
          fhz = J.DocumentElement.LocalName;

          // Without a binding, only the ten listed request roots and four response roots are
          // accepted. For example, a root named "LogoutResponse" is loaded as a response, and
          // "Assertion" throws.
          if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)

            if ((SBStrUtils.__Global.StringEquals(fhz, "AssertionIDRequest")) || (SBStrUtils.__Global.StringEquals(fhz, "SubjectQuery")) ||
                (SBStrUtils.__Global.StringEquals(fhz, "AuthnQuery")) || (SBStrUtils.__Global.StringEquals(fhz, "AttributeQuery")) ||
                (SBStrUtils.__Global.StringEquals(fhz, "AuthzDecisionQuery")) || (SBStrUtils.__Global.StringEquals(fhz, "AuthnRequest")) ||
                (SBStrUtils.__Global.StringEquals(fhz, "ManageNameIDRequest")) || (SBStrUtils.__Global.StringEquals(fhz, "NameIDMappingRequest")) ||
                (SBStrUtils.__Global.StringEquals(fhz, "LogoutRequest")) || (SBStrUtils.__Global.StringEquals(fhz, "ArtifactResolve")))

              dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
            else
              if ((SBStrUtils.__Global.StringEquals(fhz, "Response")) || (SBStrUtils.__Global.StringEquals(fhz, "LogoutResponse")) ||
                (SBStrUtils.__Global.StringEquals(fhz, "ArtifactResponse")) || (SBStrUtils.__Global.StringEquals(fhz, "NameIDMappingResponse")))
              dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
          else
              throw new Zt(30408709, "Invalid input data");

          if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
          {
            TElSAMLRequestAbstractType reqElem = TElSAMLRequestAbstractType.GetInstance(this.J);
            this.Y = reqElem;
          }
          else
          {
            TElSAMLStatusResponseType respElem = TElSAMLResponseElement.GetInstance(this.J);
            this.Y = respElem;
          }

          // GetInstance returned no element for this document, so the input is rejected.
          if (this.Y == null)
            throw new Zt(30408709, "Invalid input data");

          // The first load runs with no handler, so signature checks and their events occur only
          // in the second load below.
          this.Y.Handler = null;
          this.Y.LoadFromXML(J.DocumentElement);

          wa.A(this.Y);

          if (u) 
            this.Y.Handler = this.C;
          // The element is cleared before the reload so the second LoadFromXML does not add to the
          // content from the first pass.
          this.Y.Clear();
          this.Y.LoadFromXML(J.DocumentElement);
          wa.H(this.Y);
        }
        finally
        {
          wa.g();
        }
      }
      catch (System.Exception e)
      {
        // On failure the partial element and document are passed to ZS.sh and the error is
        // rethrown as Zt. The handlers are left as they are.
        obj = Y;
        ZS.sh(ref obj);
        this.Y = (TElSAMLElement)obj;
        obj = J;
        ZS.sh(ref obj);
        J = (TElXMLDOMDocument)obj;
        throw new Zt(e);
      }
    }

    /// <summary>
    /// Copies the bytes into a memory stream, rewinds it to position 0 so mH reads from the start,
    /// and loads it.
    /// </summary>
    public void mX(byte[] f)
    {
      dGo wa = this;
      System.IO.MemoryStream ms = new System.IO.MemoryStream();
      try
      {
        SBStreams.__Global.StreamWrite(ms, (byte[])(f));
        SBStreams.__Global.StreamSetPosition(ms, (long)(0));
        wa.mH(ms);
      }
      finally
      {
        object obj = ms;
        ZS.sh(ref obj);
        ms = (MemoryStream)obj;
      }
    }

    /// <summary>
    /// Opens the stream through ZS.rJ, loads it, and passes the stream to ZS.sh even if loading
    /// throws.
    /// </summary>
    public void mC(string f)
    {
      dGo wa = this;
      System.IO.Stream input = ZS.rJ(f);
      try
      {
        wa.mH(input);
      }
      finally
      {
        object obj = input;
        ZS.sh(ref obj);
        input = (Stream)obj;
      }
    }

    /// <summary>
    /// Selects an assertion of the loaded message by index. It requires a loaded element and at
    /// least one assertion, and a valid index runs from 0 to fja - 1.
    /// </summary>
    public void mU(int f)
    {
      dGo wa = this;
      if ((this.Y == null) || (fja == 0))
        throw new Zt(30408710, "Data is not loaded");

      if ((f < 0) || (f >= fja))
        ZS.Q((int)(f), "Assertion index is out of bounds");

      TElSAMLAssertionType assertion = (fhw[f] as TElSAMLAssertionType);
      wa.X(assertion);
    }

    /// <summary>
    /// Selects the h-th advice assertion nested in top-level assertion f. Only assertion elements
    /// are handled; references are ignored.
    /// </summary>
    public void y(int f, int h)
    {
      dGo wa = this;
      if ((this.Y == null) || (fja == 0))
        throw new Zt(30408710, "Data is not loaded");

      if ((f < 0) || (f >= fja))
        ZS.Q((int)(f), "Assertion index is out of bounds");

      TElSAMLAssertionType assertion = (fhw[f] as TElSAMLAssertionType);
      if (assertion is TElSAMLAssertionElement)
      {
        if ((h < 0) || (h >= (assertion as TElSAMLAssertionElement).Advice.AssertionCount))
          ZS.Q((int)(f), "Advice assertion index is out of bounds");

        assertion = (assertion as TElSAMLAssertionElement).Advice[h];
        wa.X(assertion);
      }
    }

    /// <summary>
    /// Returns the shared factory instance for this type.
    /// </summary>
    public override ZE.LR si() => FM.q;

    /// <summary>
    /// Factory that reports dGo as its type and creates instances with the same two arguments the
    /// constructor takes.
    /// </summary>
    public class FM : dEQ.FB
    {
      internal static readonly dGo.FM q;

      public FM()
      { }

      public override Type sn() => typeof(dGo);

      static FM()
      {
        q = new dGo.FM();
      }

      public override object Cq(object f, object h) => new dGo(f, h);
    }

    /// <summary>
    /// Owner that receives SignatureFound and SignatureValidated events; null when the creator is
    /// not a dEM.
    /// </summary>
    protected dEM s;

    /// <summary>
    /// Raw text passed to mw, used for binding detection.
    /// </summary>
    protected string fht;

    /// <summary>
    /// Method string reported by binding detection; empty for plain XML.
    /// </summary>
    protected string fhu;

    protected int fhv;

    /// <summary>
    /// Bytes of the parsed XML, or raw artifact bytes on the artifact path; also the source for the
    /// "Body" property.
    /// </summary>
    protected byte[] l;

    protected TElXMLDOMDocument J;

    protected TElSAMLElement Y;

    /// <summary>
    /// Assertions of the current Response or Evidence element; fja holds their count.
    /// </summary>
    protected ArrayList fhw;

    /// <summary>
    /// Encryption handler from mw, used by X to decrypt assertions.
    /// </summary>
    protected TElSAMLSecurityHandler fhx;

    /// <summary>
    /// Signature handler from mw, attached for the second load only when u is true.
    /// </summary>
    protected TElSAMLSecurityHandler C;

    protected string fhy;

    protected string v;

    protected string fhz;

    /// <summary>
    /// Message kind code set by H: 0 after reset, 1 to 10 for requests and 11 for status responses.
    /// </summary>
    protected int fia;

    protected dEE fib;

    protected dEE fic;

    protected dVM q;

    protected dGM fid;

    protected dVk fie;

    protected dGE fif;

    protected dEE fig;

    protected dEE fih;

    protected dGM W;

    protected string fii;

    protected dEH p;

    protected dEH i;

    protected dGM fij;

    protected dGu fik;

    protected string fil;

    protected string w;

    protected dEn fim;

    protected dEn fin;

    protected dEL fio;

    protected dEL fip;

    protected dEH a;

    protected dEH fiq;

    protected dGW E;

    protected string fir;

    protected bool u;

    protected dGG b;

    protected string fis;

    /// <summary>
    /// Binding code derived through dSd.U from curBinding; 0 for plain XML.
    /// </summary>
    protected int fit;

    protected dGC fiu;

    protected bool M;

    protected dGB fiv;

    protected dGi fiw;

    protected dGH fix;

    protected dGQ fiy;

    protected dGt fiz;

    protected int fja;

    protected dVk fjb;

    protected dEn fjc;

    protected dEn n;

    protected dGM fjd;

    protected dEG fje;

    protected dEG fjf;

    protected bool fjg;

    protected dVk fjh;

    protected dGR fji;

    protected dGZ fjj;

    /// <summary>
    /// Signature result of the message as mapped by m; 0 when valid.
    /// </summary>
    protected int fjk;

    /// <summary>
    /// Validation moment handed to the signature handler, set through the string setter g.
    /// </summary>
    protected DateTime fjl;
  }
}
