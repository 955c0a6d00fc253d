/*
 * Parses an incoming SAML message, optionally unwrapping it from a Redirect, POST or SOAP binding,
 * checking its signature and decrypting encrypted assertions, and copies its fields into helper
 * objects that callers read through getter methods. Cu is the single load entry point, and CS, CX
 * and CK feed it a stream, a buffer or a file. Cu sets up the encryption handler fux and, when fvb
 * is true, the signature handler S, parses the XML into Q and M, then calls Cb and Cg, which
 * dispatch on the element type into D, A, c and CM. After a load, CW expands one assertion from g
 * through CP and CV. Signature and decryption events from the XML library come back through the v
 * and e overloads, which forward them to the owner a when one is set, and ResetState, run by the
 * constructor and fj, clears the shared helpers and strings.
 */
using System;
using System.Collections;
using System.IO;

namespace sbx240J
{
  /// <summary>
  /// Holds the state of one loaded message; the public getters return the same helper objects that
  /// ResetState and the parsing methods refill, so values a caller holds change on the next load or
  /// reset.
  /// </summary>
  public class dFR : dHL
  {
    /// <summary>
    /// Request kind codes passed to fuv.bE by Cg and Cu; None marks that nothing is loaded yet, and
    /// Response is used for every status response type, not only Response elements.
    /// </summary>
    private enum RequestType
    {
      None = 0,
      AssertionIDRequest = 1,
      SubjectQuery = 2,
      AuthnQuery = 3,
      AttributeQuery = 4,
      AuthzDecisionQuery = 5,
      AuthnRequest = 6,
      ManageNameIDRequest = 7,
      LogoutRequest = 8,
      NameIDMappingRequest = 9,
      ArtifactResolve = 10,
      Response = 11
    }

    /// <summary>
    /// Owner cast to dHo in the constructor; when it is null, every Fire* call is skipped and the
    /// event handlers keep their default answers.
    /// </summary>
    protected dHo a;
    protected dHx fuv;
    /// <summary>
    /// Raw text last passed to Cu, before any binding is removed.
    /// </summary>
    protected string fuw;
    /// <summary>
    /// Relay state reported by the binding, or empty when binding detection is off.
    /// </summary>
    protected string b;
    /// <summary>
    /// Data type code from dHE.m for the binding's detected kind; 0 when binding detection is off.
    /// </summary>
    protected int Y;
    /// <summary>
    /// Bytes the document is parsed from: the unwrapped message text as UTF-8, the raw input, or
    /// the artifact bytes; Lj exposes it as Body.
    /// </summary>
    protected byte[] I;
    /// <summary>
    /// Parsed document and, next, its root SAML element; both are passed through ap.fQ at the start
    /// of each Cu and again when a load fails.
    /// </summary>
    protected SBXMLCore.TElXMLDOMDocument Q;
    protected SBXMLSAMLCore.TElSAMLElement M;
    /// <summary>
    /// Assertions of the last Response or Evidence element, set by CM; CW indexes into it.
    /// </summary>
    protected System.Collections.ArrayList g;
    /// <summary>
    /// Encryption handler created anew on every Cu, handed to each parsing helper and set on
    /// encrypted assertions in CP.
    /// </summary>
    protected SBXMLSAMLCore.TElSAMLSecurityHandler fux;
    /// <summary>
    /// Signature handler, created only while fvb is true; v compares the event sender against it to
    /// tell kind 1 from kind 2.
    /// </summary>
    protected SBXMLSAMLCore.TElSAMLSecurityHandler S;
    protected dHk o;
    protected dHk H;
    protected dYm r;
    protected dFS fuy;
    protected dHS fuz;
    protected dHS d;
    protected dHm fva;
    protected dHm P;
    protected dFa i;
    /// <summary>
    /// Signature validation switch; ResetState sets it true.
    /// </summary>
    protected bool fvb;
    protected dFk fvc;
    protected string V;
    protected dFV fvd;
    protected dFE fve;
    protected dFw fvf;
    protected dFi fvg;
    protected dFq fvh;
    protected dFo fvi;
    /// <summary>
    /// Number of entries in g; 0 means CW has nothing to select.
    /// </summary>
    protected int fvj;
    /// <summary>
    /// Decryption certificate: given to the encryption handler, and to the decryptor's key data
    /// when that data carries no certificate.
    /// </summary>
    protected dYm fvk;
    protected dHg fvl;
    protected dHg L;
    protected dHw fvm;
    protected dHw fvn;
    /// <summary>
    /// Binding detection switch; when false, Cu treats its input as bare XML.
    /// </summary>
    protected bool j;
    /// <summary>
    /// When its a member is TElPublicKeyMaterial, it supplies the key for Redirect binding
    /// signature checks.
    /// </summary>
    protected pd fvo;
    protected dFz fvp;
    /// <summary>
    /// AssertionIDRequest reference values joined by CRLF.
    /// </summary>
    protected string X;
    /// <summary>
    /// fvq is the owned key material store; fvr is either fvq or null, see CN.
    /// </summary>
    protected dYj fvq;
    protected dYj fvr;
    /// <summary>
    /// Filled from fvq by J and used as the signature handler's known certificate store.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage fvs;
    /// <summary>
    /// Certificate text and subject RDN from the key info last reported by the decryptor event; Lj
    /// returns them.
    /// </summary>
    protected string fvt;
    protected string fvu;
    protected Rk fvv;
    protected Ra fvw;
    protected RN fvx;

    /// <summary>
    /// Clears the shared collections, calls one method on each other helper, clears the three
    /// certificates through their setters with null, and passes fux, S, M and Q through ap.fQ
    /// before setting them to null.
    /// </summary>
    private void ResetState()
    {
      fuv.e();
      fvv.p();
      fvw.z();
      fvx.SG();
      fvq.Clear();
      fvs.Clear();
      fuz.Clear();
      fva.Clear();
      o.Clear();
      fvl.Clear();
      fvm.Clear();
      fuy.o();
      i.e();
      fvc.w();
      fvd.x();
      fve.r();
      fvf.o();
      fvg.e();
      fvh.v();
      fvi.e();
      fvp.G();
      Cj(null);
      CE(null);
      Cy(null);
      object obj = this.fux;
      ap.fQ(ref obj);
      fux = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      fux = null;
      obj = S;
      ap.fQ(ref obj);
      S = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      S = null;
      obj = M;
      ap.fQ(ref obj);
      M = (SBXMLSAMLCore.TElSAMLElement)obj;
      M = null;
      obj = Q;
      ap.fQ(ref obj);
      Q = (SBXMLCore.TElXMLDOMDocument)obj;
      Q = null;
      // After every reset, signature validation is on and binding detection is off.
      fvb = true;
      V = "";
      fvj = 0;
      j = false;
      fxh = "";
      X = "";
      fvt = "";
      fvu = "";
    }

    /// <summary>
    /// Fills subjectInfo and confirmations from a SAML subject; both are emptied first, so a null
    /// subject leaves them empty rather than holding the previous message's data.
    /// </summary>
    protected void D(SBXMLSAMLCore.TElSAMLSubjectElement subject, dFN subjectInfo, dHk confirmations)
    {
      subjectInfo.dg();
      confirmations.Clear();
      if (subject == null) return;

      subjectInfo.e(subject.ID, fux);
      // Loop pattern used throughout: lastIndex is count-1 and is raised to count before the
      // do-while, so indices run 0..count-1; with count 3 the body runs for 0, 1 and 2, and with
      // count 0 the guard skips it because lastIndex is -1.
      int lastIndex = subject.SubjectConfirmationCount - 1;
      int index = 0;
      if (index <= lastIndex)
      {
        lastIndex++;
        do
        {
          // Each confirmation is built in its own dFc and added, then passed through ap.fQ in
          // finally even if D or Add throws.
          dFc confirmation = new dFc();
          try
          {
            confirmation.D(subject[index], fux);
            confirmations.Add(confirmation);
          }
          finally
          {
            object obj = confirmation;
            ap.fQ(ref obj);
            confirmation = (dFc)obj;
          }
          ++index;
        }
        while (index != lastIndex);
      }
    }

    /// <summary>
    /// Captures the assertion list and its count from a Response or an Evidence element; any other
    /// element type throws code 30408709. Cg calls it, so only those messages make CW usable.
    /// </summary>
    protected void CM(SBXMLSAMLCore.TElSAMLElement element)
    {
      if (element is SBXMLSAMLProtocol.TElSAMLResponseElement)
        g = ((SBXMLSAMLProtocol.TElSAMLResponseElement)element).GetAssertions();
      else if (element is SBXMLSAMLCore.TElSAMLEvidenceElement)
        g = ((SBXMLSAMLCore.TElSAMLEvidenceElement)element).GetAssertions();
      else
        throw new ao(30408709, "Invalid input data");
      fvj = g.Count;
    }

    /// <summary>
    /// Copies a plain assertion into fvi and the shared lists: signature details when it has a
    /// handler, then header fields, subject into fvi.Tl() and o, conditions into fuz, statements
    /// into fva, and the attributes of attribute statements into fvl. CP clears fuz, fva and fvl
    /// before the call, so these lists hold only the selected assertion.
    /// </summary>
    protected void CV(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
    {
      dFR self = this;
      fvi.o(assertion.Signed);
      if (assertion.Handler != null)
      {
        // Layout flags: fxi.H starts at 0, gains 1 for SignatureAfterIssuer and 2 for
        // SignatureBeforeDescriptor, read back through fxi.i() each time, so both set gives 3.
        fxi.v(SBXMLUtils.__Global.CanonicalizationMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).CanonicalizationMethod));
        fxi.H(0);
        if (((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).SignatureAfterIssuer)
          fxi.H(fxi.i() | 1);
        if (((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).SignatureBeforeDescriptor)
          fxi.H(fxi.i() | 2);
        fxi.D(SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).SignatureMethod));
        fxi.o(SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).DigestMethod));
        fvi.dB(dHE.z(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).ValidateSignatureDetailedResult));
        // Records the signing certificate into r, replacing any earlier one.
        self.Cj(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).Certificate);
      }
      fvi.dY(assertion.Version);
      fvi.dx(assertion.ID);
      fvi.z(ap.fN(assertion.IssueInstant));
      fvi.TJ().e(assertion.Issuer, fux);
      self.D(assertion.Subject, fvi.Tl(), o);
      self.A(assertion.Conditions, fuz);
      int lastStatement = assertion.StatementCount - 1;
      int statementIndex = 0;
      if (statementIndex <= lastStatement)
      {
        lastStatement++;
        do
        {
          dFT statement = new dFT();
          try
          {
            SBXMLSAMLCore.TElSAMLStatementAbstractType statementAbstractTypeObject = assertion[statementIndex];
            statement.fa(statementAbstractTypeObject, fux);
            fva.Add(statement);
            // A statement whose wD() is 1 is read as an attribute statement, and its attributes
            // are added to fvl too.
            if (statement.wD() == 1)
            {
              SBXMLSAMLCore.TElSAMLAttributeStatementElement statementElementObj = (object)statementAbstractTypeObject as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
              int lastAttribute = statementElementObj.AttributeCount - 1;
              int attributeIndex = 0;
              if (attributeIndex <= lastAttribute)
              {
                lastAttribute++;
                do
                {
                  SBXMLSAMLCore.TElSAMLAttributeElement attributeElementObj = (object)statementElementObj[attributeIndex] as SBXMLSAMLCore.TElSAMLAttributeElement;
                  dFH attribute = new dFH();
                  try
                  {
                    // Each attribute is tagged with the index of its statement, so with two
                    // attributes in statement 0 and three in statement 1, fvl ends with entries
                    // tagged 0, 0, 1, 1, 1.
                    attribute.J(statementIndex);
                    attribute.fa(attributeElementObj, fux);
                    fvl.Add(attribute);
                  }
                  finally
                  {
                    object obj2 = attribute;
                    ap.fQ(ref obj2);
                    attribute = (dFH)obj2;
                  }
                  ++attributeIndex;
                }
                while (attributeIndex != lastAttribute);
              }
            }
          }
          finally
          {
            object obj1 = statement;
            ap.fQ(ref obj1);
            statement = (dFT)obj1;
          }
          ++statementIndex;
        }
        while (statementIndex != lastStatement);
      }
    }

    /// <summary>
    /// Copies each IDP entry of a scoping IDP list into list; a null list leaves list empty.
    /// </summary>
    protected void c(SBXMLSAMLProtocol.TElSAMLIDPListElement idpList, dHw list)
    {
      list.Clear();
      if (idpList == null) return;

      int lastIndex = idpList.IDPEntryCount - 1;
      int index = 0;
      if (index <= lastIndex)
      {
        lastIndex++;
        do
        {
          dFp entry = new dFp();
          try
          {
            entry.D(idpList[index]);
            list.Add(entry);
          }
          finally
          {
            object obj = entry;
            ap.fQ(ref obj);
            entry = (dFp)obj;
          }
          ++index;
        }
        while (index != lastIndex);
      }
    }

    /// <summary>
    /// Copies each condition into list, then adds the NotBefore and NotOnOrAfter times as extra
    /// entries with codes 3 and 4; a null conditions element leaves list empty.
    /// </summary>
    protected void A(SBXMLSAMLCore.TElSAMLConditionsElement conditions, dHS list)
    {
      list.Clear();
      if (conditions == null) return;
      int lastIndex = conditions.ConditionCount - 1;
      int index = 0;
      dFL condition;
      object obj;
      if (index <= lastIndex)
      {
        lastIndex++;
        do
        {
          condition = new dFL();
          try
          {
            condition.CM(conditions[index]);
            list.Add(condition);
          }
          finally
          {
            obj = condition;
            ap.fQ(ref obj);
            condition = (dFL)obj;
          }
          ++index;
        }
        while (index != lastIndex);
      }
      // When ap.fg holds for both times, no time entry is created.
      if (ap.fg(conditions.NotBefore) && ap.fg(conditions.NotOnOrAfter)) return;
      condition = new dFL();
      try
      {
        // Each time is added only when ap.fg is false for that value.
        if (!ap.fg(conditions.NotBefore))
        {
          condition.Cg(3);
          condition.CP(ap.fN(conditions.NotBefore));
          list.Add(condition);
        }
        if (!ap.fg(conditions.NotOnOrAfter))
        {
          condition.Cg(4);
          condition.CP(ap.fN(conditions.NotOnOrAfter));
          list.Add(condition);
        }
      }
      finally
      {
        obj = condition;
        ap.fQ(ref obj);
        condition = (dFL)obj;
      }
    }

    /// <summary>
    /// Reads only the header fields shared by requests (signed flag, consent, destination, ID,
    /// issue instant, version, issuer) and by responses (the same plus InResponseTo); any other
    /// element throws. Cu runs it on a load made without the signature handler, before Cg repeats
    /// the work in full.
    /// </summary>
    protected void Cb(SBXMLSAMLCore.TElSAMLElement element)
    {
      if (element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
      {
        SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)element;
        fuv.bb(request.Signed);
        fuv.bo(request.Consent);
        fuv.bH(request.Destination);
        fuv.bM(request.ID);
        fuv.bV(ap.fN(request.IssueInstant));
        fuv.bX(request.Version);
        fuv.kS().e(request.Issuer, fux);
      }
      else if (element is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
      {
        SBXMLSAMLProtocol.TElSAMLStatusResponseType response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)element;
        fuv.bb(response.Signed);
        fuv.bo(response.Consent);
        fuv.bH(response.Destination);
        fuv.bM(response.ID);
        fuv.bV(ap.fN(response.IssueInstant));
        fuv.bX(response.Version);
        fuv.bR(response.InResponseTo);
        fuv.kS().e(response.Issuer, fux);
      }
      else
        throw new ao(30408709, "Invalid input data");
    }

    /// <summary>
    /// Full extraction: the header fields of Cb, plus the signature result and certificate when a
    /// handler is attached, then one branch per concrete request type that sets the RequestType
    /// code and fills the matching helper. A status response gets code Response and its status
    /// through fvg.Y. An unknown request subtype or element type throws 30408709.
    /// </summary>
    protected void Cg(SBXMLSAMLCore.TElSAMLElement element)
    {
      dFR self = this;
      if (element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
      {
        SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)element;
        fuv.bb(request.Signed);
        if (request.Handler != null)
        {
          fuv.bF(dHE.z(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).ValidateSignatureDetailedResult));
          self.Cj(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).Certificate);
        }
        fuv.bo(request.Consent);
        fuv.bH(request.Destination);
        fuv.bM(request.ID);
        fuv.bV(ap.fN(request.IssueInstant));
        fuv.bX(request.Version);
        fuv.kS().e(request.Issuer, fux);
        if (element is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)
        {
          fuv.bE((int)RequestType.AssertionIDRequest);
          // Reference values are appended to the value from ap.CX() with CRLF between them but not
          // after the last, so values a and b add a, CRLF, b.
          X = ap.CX();
          int lastIndex = ((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)element).ReferenceCount - 1;
          int index = 0;
          if (index <= lastIndex)
          {
            lastIndex++;
            do
            {
              X += ((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)element)[index].Value;
              if (index < ((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)element).ReferenceCount - 1) X += "\r\n";
              index++;
            }
            while (index != lastIndex);
          }
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)
        {
          fuv.bE((int)RequestType.SubjectQuery);
          self.D(((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)element).Subject, fuv.kO(), this.o);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)
        {
          fuv.bE((int)RequestType.AuthnQuery);
          SBXMLSAMLProtocol.TElSAMLAuthnQueryElement authnQuery = (SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)element;
          self.D(authnQuery.Subject, fuv.kO(), this.o);
          fvc.Y(authnQuery);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)
        {
          fuv.bE((int)RequestType.AttributeQuery);
          SBXMLSAMLProtocol.TElSAMLAttributeQueryElement attributeQuery = (SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)element;
          self.D(attributeQuery.Subject, fuv.kO(), this.o);
          // The query's attributes replace any left in fvl from an earlier assertion.
          fvl.Clear();
          int lastIndex = attributeQuery.AttributeCount - 1;
          int index = 0;

          if (index <= lastIndex)
          {
            lastIndex++;
            do
            {
              dFH attribute = new dFH();
              try
              {
                attribute.fa(attributeQuery[index], fux);
                fvl.Add(attribute);
              }
              finally
              {
                object localObj = attribute;
                ap.fQ(ref localObj);
                attribute = (dFH)localObj;
              }
              ++index;
            }
            while (index != lastIndex);
          }
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
        {
          fuv.bE((int)RequestType.AuthzDecisionQuery);
          SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement authzQuery = (SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)element;
          self.D(authzQuery.Subject, fuv.kO(), this.o);
          fve.v(authzQuery);
          // Evidence assertions become selectable through CW, like those of a Response.
          if (authzQuery.Evidence != null) self.CM(authzQuery.Evidence);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
        {
          fuv.bE((int)RequestType.AuthnRequest);
          SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authnRequest = (SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)element;
          self.D(authnRequest.Subject, fuv.kO(), this.o);
          self.A(authnRequest.Conditions, fuz);
          // fvm is filled only when Scoping is present.
          if (authnRequest.Scoping != null) self.c(authnRequest.Scoping.IDPList, fvm);
          // fvh receives both the conditions just read into fuz and the request itself.
          fvh.Y(fuz, authnRequest);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)
        {
          fuv.bE((int)RequestType.ManageNameIDRequest);
          fuy.e((SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)element, fux);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
        {
          fuv.bE((int)RequestType.LogoutRequest);
          this.i.e((SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)element, fux);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)
        {
          fuv.bE((int)RequestType.NameIDMappingRequest);
          fvd.e((SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)element, fux);
        }
        else if (element is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
        {
          fuv.bE((int)RequestType.ArtifactResolve);
          // The artifact string is kept in V and returned by B().
          V = ((SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)element).Artifact;
        }
        else
          throw new ao(30408709, "Invalid input data");
      }
      else if (element is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
      {
        fuv.bE((int)RequestType.Response);
        SBXMLSAMLProtocol.TElSAMLStatusResponseType response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)element;
        fuv.bb(response.Signed);
        if (response.Handler != null)
        {
          fuv.bF(dHE.z(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).ValidateSignatureDetailedResult));
          self.Cj(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).Certificate);
        }
        fuv.bo(response.Consent);
        fuv.bH(response.Destination);
        fuv.bM(response.ID);
        fuv.bV(ap.fN(response.IssueInstant));
        fuv.bX(response.Version);
        fuv.bR(response.InResponseTo);
        fuv.kS().e(response.Issuer, fux);
        fvg.Y(response, fux);
        // Only a Response element goes through CM; other status responses leave g null and fvj 0
        // as Cu set them.
        if (element is SBXMLSAMLProtocol.TElSAMLResponseElement) self.CM(element);
      }
      else
        throw new ao(30408709, "Invalid input data");
    }

    /// <summary>
    /// Selects one assertion: clears fvi and the per-assertion lists, decrypts an encrypted
    /// assertion in place through fux, then records a kind in fvi.q: 0 for an ID reference, 1 for a
    /// URI reference, 2 for a plain assertion and 3 for an encrypted assertion element, running CV
    /// for the last two.
    /// </summary>
    protected void CP(SBXMLSAMLCore.TElSAMLAssertionType assertion)
    {
      fvi.e();
      fuz.Clear();
      fva.Clear();
      fvl.Clear();
      if (assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
      {
        // fvt and fvu are emptied so that only key info reported by the decryptor event during
        // Decrypt fills them.
        fvt = "";
        fvu = "";
        // The encrypted text is stored before Decrypt runs.
        fvi.dm(((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)assertion).EncryptedElement.TextValue);
        ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)assertion).EncryptedElement.Handler = fux;
        ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)assertion).Decrypt();
      }
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionIDRefElement)
      {
        fvi.q(0);
        fvi.dg(((SBXMLSAMLCore.TElSAMLAssertionIDRefElement)assertion).Value);
      }
      else if (assertion is SBXMLSAMLCore.TElSAMLAssertionURIRefElement)
      {
        fvi.q(1);
        fvi.dd(((SBXMLSAMLCore.TElSAMLAssertionURIRefElement)assertion).Value);
      }
      else if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
      {
        if (assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
          fvi.q(3);
        else
          fvi.q(2);
        CV((SBXMLSAMLCore.TElSAMLAssertionElement)assertion);
      }
    }

    /// <summary>
    /// Rebuilds fvs from the certificates in fvq, passing true as the second argument of each Add;
    /// Cu calls it before creating S, so the known store matches the current key material.
    /// </summary>
    protected void J()
    {
      fvs.Clear();
      int num =  fvq.get_Count() - 1;
      int index =  0;
      if (index <= num)
      {
        num++;
        do
        {
          fvs.Add((SBX509.TElX509Certificate)fvq.x(index).sA(), true);
          index++;
        }
        while (index != num);
      }
    }

    /// <summary>
    /// Signature-found event: copies the handler's canonicalization, layout flags, signature and
    /// digest method URIs into fxi, then asks the owner through FireSignatureFound with kind 1 when
    /// the sender is S and 2 otherwise. The answer travels in a one-element bool array and is read
    /// back into validateSignature.
    /// </summary>
    protected void v(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateReferences)
    {
      SBXMLSAMLCore.TElSAMLSignatureHandler signatureHandlerObj = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
      // A sender that is not a signature handler is ignored, and both ref flags stay as they were.
      if (signatureHandlerObj == null) return;
      fxi.v(SBXMLUtils.__Global.CanonicalizationMethodToURI(signatureHandlerObj.CanonicalizationMethod));
      fxi.H(0);
      if (signatureHandlerObj.SignatureAfterIssuer)
        fxi.H(fxi.i() | 1);
      if (signatureHandlerObj.SignatureBeforeDescriptor)
        fxi.H(fxi.i() | 2);
      fxi.D(SBXMLSec.__Global.SignatureMethodToURI(signatureHandlerObj.SignatureMethod));
      fxi.o(SBXMLSec.__Global.DigestMethodToURI(signatureHandlerObj.DigestMethod));
      if (a != null)
      {
        int kind;
        if (sender != S)
          kind = 2;
        else
          kind = 1;
        bool[] flag1;
        flag1 = ap.Ca(validateSignature);
        a.FireSignatureFound(kind, issuerRDN, serialNumber, subjectKeyID, certFound, flag1);
        validateSignature = ap.CL(flag1);
      }
      // For a signature handler sender, reference validation is switched off whatever the owner
      // answers.
      validateReferences = false;
    }

    /// <summary>
    /// Signature-validated event: converts the validity to an int with dHE.z, lets the owner change
    /// it through a one-element array, and maps it back with dHE.dY; with no owner the validity is
    /// left as it was.
    /// </summary>
    protected void v(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
    {
      if (a != null)
      {
        int kind;
        if (sender != S)
          kind = 2;
        else
          kind = 1;
        int[] flag = ap.fK(dHE.z(validity));
        a.FireSignatureValidated(kind, issuerRDN, serialNumber, subjectKeyID, flag);
        validity = dHE.dY(ap.fW(flag));
      }
    }

    /// <summary>
    /// Decryptor-prepared event: records the encryption and digest methods, reports X509 key info
    /// items of the encrypted key to the owner through FireEncrypted, and finally gives the
    /// decryptor fvk's certificate when its key-encryption key data is X509 without one.
    /// </summary>
    protected void v(object sender, ref SBXMLEnc.TElXMLDecryptor decryptor)
    {
      dFR self = this;
      byte[] ski = null;
      byte[] certData = null;
      bool keyInfoFound = false;
      fxi.q(decryptor.EncryptedData.EncryptionMethod.Algorithm);
      fxi.o(decryptor.EncryptedData.EncryptionMethod.DigestMethod);
      int lastIndex = decryptor.EncryptedData.EncryptedKey.KeyInfo.Count - 1;
      int index = 0;
      string subjectRDN;
      string issuerRDN;
      byte[] serialNumber;
      int certSize;
      bool[] flag1;
      if (index <= lastIndex)
      {
        lastIndex++;
        do
        {
          SBXMLSec.TElXMLKeyInfoX509Data k509Data;
          k509Data = decryptor.EncryptedData.EncryptedKey.KeyInfo.get_ItemsDefault(index) as SBXMLSec.TElXMLKeyInfoX509Data;
          if (k509Data != null)
          {
            // Issuer, subject, serial, fvt and fvu are reset for each X509 item; only the first
            // issuer-serial pair, SKI and subject RDN of an item are read.
            issuerRDN = "";
            subjectRDN = "";
            serialNumber = ap.CK();
            fvt = "";
            fvu = "";
            if (k509Data.IssuerSerialCount > 0)
            {
              issuerRDN = k509Data[0].SaveToDNString();
              serialNumber =  k509Data.get_SerialNumbers(0);
            }
            if (k509Data.SKICount > 0)
              ski = k509Data.get_SKIs(0);
            if (k509Data.SubjectRDNCount > 0)
              subjectRDN = k509Data.get_SubjectRDNs(0).SaveToDNString();
            if (k509Data.Certificate != null)
            {
              certSize = 0;
              // SaveToBuffer is called, ap.LR is applied with the size it reported, and both steps
              // are repeated; the result is kept in certData.
              k509Data.Certificate.SaveToBuffer(ref certData, ref certSize);
              certData = ap.LR(certData, certSize);
              k509Data.Certificate.SaveToBuffer(ref certData, ref certSize);
              certData = ap.LR(certData, certSize);
            }
            if (this.a != null)
            {
              keyInfoFound = true;
              bool flag2;
              // The fourth FireEncrypted argument is true when there is no fvk certificate or
              // MatchingCertExists finds it does not match this key info.
              if (fvk != null && fvk.sA() != null)
                flag2 = !self.MatchingCertExists(fvk.sA(), issuerRDN, serialNumber, ski, subjectRDN, certData, certData);
              else
                flag2 = true;
              // Stores the certificate bytes as text in fvt and the subject RDN in fvu, which Lj
              // returns as EncryptionCert and EncryptionSubjectRDN.
              fvt = ap.u(certData, 0, certData?.Length ?? 0);
              fvu = subjectRDN;

              flag1 = ap.Ca(false);
              a.FireEncrypted(issuerRDN, serialNumber, ski, flag2, flag1);
              // The answer array starts false, so the loop stops after the first reported item
              // unless the owner sets it true.
              if (!ap.CL(flag1))
              {
                break;
              }
            }
          }
        }
        while (++index != lastIndex);
      }
      // When an owner exists but no X509 item was reported, it still gets one FireEncrypted call
      // with an empty issuer, the ap.CK() arrays and true.
      if (!keyInfoFound && a != null)
      {
        flag1 = ap.Ca(false);
        a.FireEncrypted("", ap.CK(), ap.CK(), true, flag1);
      }
      SBXMLSec.TElXMLKeyInfoX509Data keyInfoX509Data = decryptor.KeyEncryptionKeyData as SBXMLSec.TElXMLKeyInfoX509Data;
      if ( keyInfoX509Data != null && keyInfoX509Data.Certificate == null && fvk != null && fvk.sA() != null)
        ((SBXMLSec.TElXMLKeyInfoX509Data)decryptor.KeyEncryptionKeyData).Certificate = fvk.sA();
    }

    /// <summary>
    /// Redirect binding signature-found event: asks the owner with kind 3 and a default of true and
    /// returns its answer; with no owner it returns true. When fvo holds public key material, that
    /// material is set on the sender, which the cast takes to be a TElSAMLRedirectBinding.
    /// </summary>
    protected bool e(object sender, string issuerRDN, string extra1, string extra2, byte[] extraData, bool certFound)
    {
      bool flag2;
      bool[] flag1;
      if (this.a != null)
      {
        flag1 = ap.Ca(true);
        a.FireSignatureFound(3, issuerRDN, ap.CK(), ap.CK(), certFound, flag1);
        flag2 = ap.CL(flag1);
        if (fvo != null && fvo.a is SBPublicKeyCrypto.TElPublicKeyMaterial)
          ((SBXMLSAMLBind.TElSAMLRedirectBinding)sender).KeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)fvo.a;
      }
      else
        flag2 = true;
      return flag2;
    }

    /// <summary>
    /// Getters return the live fields, not copies; H, d, P, L, fvn and fvr are set to o, fuz, fva,
    /// fvl, fvm and fvq in the constructor.
    /// </summary>
    public dHk s() => H;

    public string e() => X;

    public dYm F() => r;

    public dFS m() => fuy;

    public dHS k() => d;

    public dHm p() => P;

    public dFa G() => i;

    public bool v() => fvb;

    public dFk U() => fvc;

    public string B() => V;

    public dFV DT() => fvd;

    public dFE DD() => fve;

    public dFw DO() => fvf;

    public dFi DJ() => fvg;

    public dFq DQ() => fvh;

    public dFo Ds() => fvi;

    public int DN() => fvj;

    public dYm Dy() => fvk;

    public dHg De() => L;

    public dHw DF() => fvn;

    public bool Dm() => j;

    public pd DI() => fvo;

    public dFz Dk() => fvp;

    public Rk DX() => fvv;

    public Ra DR() => fvw;

    public RN DC() => fvx;

    public dYj Dp() => fvr;

    /// <summary>
    /// A different non-null value is loaded into the owned fvq by Lh and fvr then points at fvq;
    /// null clears fvq and sets fvr to null; passing the current fvr does nothing.
    /// </summary>
    public void CN(dYj keyMaterial)
    {
      if (keyMaterial != fvr)
      {
        if (keyMaterial != null)
        {
          fvq.Lh(keyMaterial);
          fvr = fvq;
        }
        else
        {
          fvq.Clear();
          fvr = null;
        }
      }
    }

    /// <summary>
    /// Passes the current fvo through ap.fQ and keeps the result; a null cert stops there,
    /// otherwise a new pd is made and LQ is called with cert.
    /// </summary>
    public void Cy(pd cert)
    {
      object localObj = fvo;
      ap.fQ(ref localObj);

      fvo = (pd)localObj;
      if (cert == null) return;
      fvo = new pd();
      fvo.LQ(cert);
    }

    public void CQ(bool value) => j = value;

    public void Ch(bool value) => fvb = value;

    /// <summary>
    /// Same pattern as Cy, for the decryption certificate fvk.
    /// </summary>
    public void CE(dYm cert)
    {
      object localObj = fvk;
      ap.fQ(ref localObj);

      fvk = (dYm)localObj;
      if (cert == null) return;
      fvk = new dYm();
      fvk.LQ(cert);
    }

    /// <summary>
    /// Same pattern for r, but the new dYm is filled by cloning cert into r.sA().
    /// </summary>
    public void Cj(SBX509.TElX509Certificate cert)
    {
      object obj = r;
      ap.fQ(ref obj);
      r = (dYm)obj;
      if (cert == null) return;
      r = new dYm();
      cert.Clone(r.sA(), false);
    }

    public dHx DG() => fuv;

    protected override string Lj(string name)
    {
      if (ap.LK(name, "Body"))
        return fS().fI(SBStrUtils.__Global.UTF8ToStr(I));
      else if (ap.LK(name, "EncryptionCert"))
        return fS().fI(fvt);
      else if (ap.LK(name, "EncryptionSubjectRDN"))
        return fS().fI(fvu);
      else
        return base.Lj(name);
    }

    protected override void u(string name, string value)
    {
      base.u(name, value);
    }

    /// <summary>
    /// Runs the base reset first, then ResetState.
    /// </summary>
    protected override void fj()
    {
      dFR self = this;
      base.fj();
      self.ResetState();
    }

    /// <summary>
    /// Descriptor for this type: one static instance j, returned by D() and by dFR.fS(), that
    /// reports typeof(dFR) and creates new instances through X.
    /// </summary>
    public class vF : dHL.vn
    {
      internal static readonly dFR.vF j;
      public static dFR.vF D() => j;
      public override System.Type fu() => typeof (dFR);
      static vF() => j = new dFR.vF();
      public override object X(object owner, object parameter) => new dFR(owner, parameter);
    }

    /// <summary>
    /// Keeps the owner as a when it is a dHo, creates every helper, points the public aliases at
    /// the same objects, then runs ResetState and the two library initialization calls.
    /// </summary>
    public dFR(object owner, object parameter) : base(owner, parameter)
    {
      dFR self = this;
      if (owner is dHo) a = (dHo)owner;

      fuv = new dHx();
      fvv = new Rk();
      fvw = new Ra();
      fvx = new RN();

      fvq = new dYj();
      fvr =  fvq;
      fvs = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      fuz = new dHS();
      d =  fuz;
      fva = new dHm();
      P =  fva;
      o = new dHk();
      H =  o;
      fvl = new dHg();
      L =  fvl;
      fvm = new dHw();
      fvn =  fvm;
      r = null;
      fvk = null;
      fvo = null;
      fux = null;
      S = null;
      Q = null;
      M = null;
      fuy = new dFS();
      i = new dFa();
      fvc = new dFk();
      fvd = new dFV();
      fve = new dFE();
      fvf = new dFw();
      fvg = new dFi();
      fvh = new dFq();
      fvi = new dFo();
      fvp = new dFz();
      // ResetState calls into each helper, so it must follow their creation.
      self.ResetState();
      SBXMLSAMLCore.__Global.Initialize();
      dYN.l().k();
    }

    /// <summary>
    /// Passes every owned helper, handler and parsed object through ap.fQ, storing each result
    /// back, then calls the base fy; the alias fields are not passed separately.
    /// </summary>
    public override void fy()
    {
      object obj = fvp;
      ap.fQ(ref obj);
      fvp = (dFz)obj;
      obj = r;
      ap.fQ(ref obj);
      r = (dYm)obj;
      obj = fuy;
      ap.fQ(ref obj);
      fuy = (dFS)obj;
      obj = fuz;
      ap.fQ(ref obj);
      fuz = (dHS)obj;
      obj = fva;
      ap.fQ(ref obj);
      fva = (dHm)obj;
      obj = i;
      ap.fQ(ref obj);
      i = (dFa)obj;
      obj = fvc;
      ap.fQ(ref obj);
      fvc = (dFk)obj;
      obj = fvd;
      ap.fQ(ref obj);
      fvd = (dFV)obj;
      obj = fve;
      ap.fQ(ref obj);
      fve = (dFE)obj;
      obj = fvf;
      ap.fQ(ref obj);
      fvf = (dFw)obj;
      obj = fvg;
      ap.fQ(ref obj);
      fvg = (dFi)obj;
      obj = fvh;
      ap.fQ(ref obj);
      fvh = (dFq)obj;
      obj = fvi;
      ap.fQ(ref obj);
      fvi = (dFo)obj;
      obj = fvk;
      ap.fQ(ref obj);
      fvk = (dYm)obj;
      obj = fvl;
      ap.fQ(ref obj);
      fvl = (dHg)obj;
      obj = o;
      ap.fQ(ref obj);
      o = (dHk)obj;
      obj = fvm;
      ap.fQ(ref obj);
      fvm = (dHw)obj;
      obj = fvo;
      ap.fQ(ref obj);
      fvo = (pd)obj;
      obj = fux;
      ap.fQ(ref obj);
      fux = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      obj = M;
      ap.fQ(ref obj);
      M = (SBXMLSAMLCore.TElSAMLElement)obj;
      obj = Q;
      ap.fQ(ref obj);
      Q = (SBXMLCore.TElXMLDOMDocument)obj;
      obj = S;
      ap.fQ(ref obj);
      S = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
      obj = fvq;
      ap.fQ(ref obj);
      fvq = (dYj)obj;
      obj = fvs;
      ap.fQ(ref obj);
      fvs = (SBCustomCertStorage.TElMemoryCertStorage)obj;
      obj = fvv;
      ap.fQ(ref obj);
      fvv = (Rk)obj;
      obj = fvw;
      ap.fQ(ref obj);
      fvw = (Ra)obj;
      obj = fvx;
      ap.fQ(ref obj);
      fvx = (RN)obj;
      obj = fuv;
      ap.fQ(ref obj);
      fuv = (dHx)obj;
      base.fy();
    }

    /// <summary>
    /// Reads the whole stream, decodes it as UTF-8 and hands the text to Cu, so binary input must
    /// be UTF-8 text.
    /// </summary>
    public void CS(Stream stream)
    {
      dFR self = this;
      string text = "";
      byte[] array = SBStreams.__Global.StreamReadAll(stream);
      text = SBStrUtils.__Global.UTF8ToStr(array);
      self.Cu(text);
    }

    /// <summary>
    /// Main load: clears per-message state, builds the handlers, optionally strips a binding,
    /// parses the XML and extracts its fields. An artifact ends the call early without XML parsing.
    /// Any exception inside is rethrown wrapped in ao.
    /// </summary>
    public void Cu(string data)
    {
      dFR self = this;
      string messageText = null;
      byte[] artifactData = null;

      fuw = data;
      fuv.bE((int)RequestType.None);
      fuv.ba("");
      SBXMLSAMLBind.TSBSAMLDataType tsbsamlDataType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
      short bindingKind = 1;
      fvj = 0;
      g = null;
      SBXMLSAMLBind.TElSAMLBinding tElSAMLBinding = (SBXMLSAMLBind.TElSAMLBinding)null;

      // Objects from the previous load are passed through ap.fQ and then set to null before
      // anything new is built.
      object freed = fux;
      ap.fQ(ref freed);
      fux = (SBXMLSAMLCore.TElSAMLSecurityHandler)freed;

      freed = S;
      ap.fQ(ref freed);
      S = (SBXMLSAMLCore.TElSAMLSecurityHandler)freed;

      freed = M;
      ap.fQ(ref freed);
      M = (SBXMLSAMLCore.TElSAMLElement)freed;

      freed = Q;
      ap.fQ(ref freed);
      Q = (SBXMLCore.TElXMLDOMDocument)freed;

      fux = null;
      S = null;
      M = null;
      Q = null;

      try
      {
        // The decryptor event of the new encryption handler goes to v, and fvk's certificate is
        // set on it when present.
        fux = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
        ((SBXMLSAMLCore.TElSAMLEncryptionHandler)fux).OnXMLDecryptorPrepared += new SBXMLSAMLCore.TSBSAMLXMLDecryptorPreparedEvent(v);
        if (fvk != null)
          ((SBXMLSAMLCore.TElSAMLEncryptionHandler)fux).Certificate = fvk.sA();
        if (fvb)
        {
          // J runs before S is built, so S's known store reflects fvq; S checks references, skips
          // certificate validation, works offline, does not throw on failure and reports through
          // the two v handlers.
          self.J();
          S = new SBXMLSAMLCore.TElSAMLSignatureHandler();
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).ValidateReferences = true;
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).ValidateCertificate = false;
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).ThrowExceptionOnFailure = false;
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).OfflineMode = true;
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).KnownCertStorage = fvs;
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(v);
          ((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(v);
        }
        if (j)
        {
          fvp.G();
          string strRelayState;
          // Detection order is Redirect from the text, then POST from its UTF-8 bytes, then SOAP;
          // the first result other than sdtNone wins and sets bindingKind to 8, 16 or 2.
          tsbsamlDataType = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(fuw, out strRelayState);
          if (tsbsamlDataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
          {
            tElSAMLBinding = (SBXMLSAMLBind.TElSAMLBinding)new SBXMLSAMLBind.TElSAMLRedirectBinding();
            bindingKind = (short)8;
            ((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).FireSignatureExceptions = false;
            ((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).OnRedirectBinderSignatureFound += new SBXMLSAMLBind.TSBSAMLRedirectBinderSignatureFound(e);
            ((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).VerifySignatures = (bool)fvp.Nc();
            // fvo's key material is given to the Redirect binding only when signature verification
            // is enabled on it.
            if (((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).VerifySignatures && fvo != null && fvo.a is SBPublicKeyCrypto.TElPublicKeyMaterial)
              ((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).KeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)fvo.a;
          }
          else
          {
            tsbsamlDataType = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(fuw), out strRelayState);
            if (tsbsamlDataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
            {
              tElSAMLBinding = (SBXMLSAMLBind.TElSAMLBinding)new SBXMLSAMLBind.TElSAMLPOSTBinding();
              bindingKind = (short)16;
              ((SBXMLSAMLBind.TElSAMLPOSTBinding)tElSAMLBinding).Mode = dHE.k(fvp.NB());
            }
            else
            {
              tsbsamlDataType = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect(fuw, out strRelayState);
              if (tsbsamlDataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
              {
                tElSAMLBinding = (SBXMLSAMLBind.TElSAMLBinding)new SBXMLSAMLBind.TElSAMLSOAPBinding();
                bindingKind = (short)2;
              }
            }
          }
          // Text matching no binding throws 30408706.
          if (tElSAMLBinding == null)
            throw new ao(30408706, "Invalid binding type");
          // The data type picks the loader: request and response yield message text, artifact
          // yields bytes.
          if (tsbsamlDataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
            messageText = tElSAMLBinding.LoadRequest(fuw);
          else if (tsbsamlDataType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
            messageText = tElSAMLBinding.LoadResponse(fuw);
          else if (tsbsamlDataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
            artifactData = tElSAMLBinding.LoadArtifact(fuw);
          if (tElSAMLBinding is SBXMLSAMLBind.TElSAMLRedirectBinding)
          {
            fvp.Rc(((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).URL);
            fvp.RK(((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).Encoding);
            fvp.Rf(((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).RelayState);
            fvp.RA(((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).SignatureAlg);
            fvp.Rv(((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).Signed);
            fvp.RI(dYz.ke(((SBXMLSAMLBind.TElSAMLRedirectBinding)tElSAMLBinding).LastValidationResult));
            if (this.a != null)
            {
              int[] flag1 = ap.fK(fvp.NN());
              this.a.FireSignatureValidated(3, "", ap.CK(), ap.CK(), flag1);
            }
          }
          else if (tElSAMLBinding is SBXMLSAMLBind.TElSAMLPOSTBinding)
          {
            fvp.Rc(((SBXMLSAMLBind.TElSAMLPOSTBinding)tElSAMLBinding).URL);
            fvp.Rf(((SBXMLSAMLBind.TElSAMLPOSTBinding)tElSAMLBinding).RelayState);
            fvp.Ru(((SBXMLSAMLBind.TElSAMLPOSTBinding)tElSAMLBinding).Body);
          }
          fvp.RW(dHE.B(bindingKind));
          Y = dHE.m(tsbsamlDataType);
          b = strRelayState;
          if (tsbsamlDataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
          {
            I = artifactData;
            SBXMLSAMLBind.TElSAMLArtifact tElSAMLArtifact = new SBXMLSAMLBind.TElSAMLArtifact();
            try
            {
              tElSAMLArtifact.LoadFromBuffer(artifactData);
              fvf.Y(tElSAMLArtifact);
            }
            finally
            {
              freed = tElSAMLArtifact;
              ap.fQ(ref freed);
              tElSAMLArtifact = (SBXMLSAMLBind.TElSAMLArtifact)freed;
            }
            return;
          }
          I = SBStrUtils.__Global.StrToUTF8(messageText);
        }
        else
        {
          // Without binding detection the whole input is the XML, with binding code 0, data type 0
          // and an empty relay state.
          fvp.RW((short)0);
          Y = 0;
          b = "";
          I = SBStrUtils.__Global.StrToUTF8(fuw);
        }

        Q = new SBXMLCore.TElXMLDOMDocument();
        try
        {
          MemoryStream memoryStream = new MemoryStream();
          try
          {
            memoryStream.Write(I, 0, I?.Length ?? 0);
            memoryStream.Position = 0L;
            Q.LoadFromStream(memoryStream);
          }
          finally
          {
            freed = memoryStream;
            ap.fQ(ref freed);
            memoryStream = (MemoryStream)freed;
          }
          // The root element's local name is stored and, when no binding supplied a data type,
          // picks request or response; a root of LogoutResponse gives sdtResponse, and an unlisted
          // name throws 30408709.
          fuv.ba(Q.DocumentElement.LocalName);
          if (tsbsamlDataType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
          {
            if (SBStrUtils.__Global.StringEquals(fuv.kb(), "AssertionIDRequest") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "SubjectQuery") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "AuthnQuery") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "AttributeQuery") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "AuthzDecisionQuery") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "AuthnRequest") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "ManageNameIDRequest") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "NameIDMappingRequest") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "LogoutRequest") ||
                SBStrUtils.__Global.StringEquals(fuv.kb(), "ArtifactResolve"))
              tsbsamlDataType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
            else if (SBStrUtils.__Global.StringEquals(fuv.kb(), "Response") ||
                     SBStrUtils.__Global.StringEquals(fuv.kb(), "LogoutResponse") ||
                     SBStrUtils.__Global.StringEquals(fuv.kb(), "ArtifactResponse") ||
                     SBStrUtils.__Global.StringEquals(fuv.kb(), "NameIDMappingResponse"))
              tsbsamlDataType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;

            else
              throw new ao(30408709, "Invalid input data");
          }
          if (tsbsamlDataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
          {
            // Request types go through the request factory, and everything else through the
            // response factory; a null result throws.
            SBXMLSAMLProtocol.TElSAMLRequestAbstractType tElSAMLRequestAbstractType = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance(Q);
            M = tElSAMLRequestAbstractType;
          }
          else
          {
            SBXMLSAMLProtocol.TElSAMLStatusResponseType tElSAMLStatusResponseType = SBXMLSAMLProtocol.TElSAMLResponseElement.GetInstance(Q);
            M = tElSAMLStatusResponseType;
          }
          if (M == null)
            throw new ao(30408709, "Invalid input data");
          // The first load runs with no handler, so Cb reads header fields without signature
          // processing; when fvb is true, S is then attached, the element is cleared and reloaded,
          // and Cg extracts everything along with signature results.
          M.Handler = null;
          M.LoadFromXML(Q.DocumentElement);
          self.Cb(M);
          if (this.fvb)
            M.Handler = S;
          M.Clear();
          M.LoadFromXML(Q.DocumentElement);
          self.Cg(M);
          // When fuv.z() holds and S exists, S's settings are copied into fxi as in the v handler.
          if (this.fuv.z() && S != null)
          {
            fxi.v(SBXMLUtils.__Global.CanonicalizationMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)S).CanonicalizationMethod));
            fxi.H(0);
            if (((SBXMLSAMLCore.TElSAMLSignatureHandler)S).SignatureAfterIssuer)
              fxi.H(fxi.i() | 1);
            if (((SBXMLSAMLCore.TElSAMLSignatureHandler)S).SignatureBeforeDescriptor)
              fxi.H(fxi.i() | 2);
            fxi.D(SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)this.S).SignatureMethod));
            fxi.o(SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)S).DigestMethod));
          }
        }
        finally
        {
        }
      }
      catch (Exception ex)
      {
        // On failure M and Q are passed through ap.fQ and the error is rethrown as ao; fux and S
        // stay in place until the next load or reset.
        freed = M;
        ap.fQ(ref freed);
        M = (SBXMLSAMLCore.TElSAMLElement)freed;

        freed = Q;
        ap.fQ(ref freed);
        Q = (SBXMLCore.TElXMLDOMDocument)freed;
        throw new ao(ex);
      }
    }

    /// <summary>
    /// Copies buffer into a memory stream, rewinds it and loads through CS; the stream goes through
    /// ap.fQ afterward even if loading throws.
    /// </summary>
    public void CX(byte[] buffer)
    {
      dFR self = this;
      System.IO.MemoryStream instance = new System.IO.MemoryStream();
      try
      {
        SBStreams.__Global.StreamWrite((Stream)instance, buffer);
        SBStreams.__Global.StreamSetPosition(instance, 0L);
        self.CS(instance);
      }
      finally
      {
        object obj =  instance;
        ap.fQ(ref obj);
        instance = (System.IO.MemoryStream)obj;
      }
    }

    /// <summary>
    /// Opens fileName through ap.Cd and loads it through CS, passing the stream through ap.fQ even
    /// if loading throws.
    /// </summary>
    public void CK(string fileName)
    {
      dFR self = this;
      System.IO.Stream instance = ap.Cd(fileName);
      try
      {
        self.CS(instance);
      }
      finally
      {
        object obj =  instance;
        ap.fQ(ref obj);
        instance = (System.IO.Stream)obj;
      }
    }

    /// <summary>
    /// Selects an assertion from g after a load; throws 30408710 when nothing is loaded or the
    /// message had no assertions, and calls ap.Lu when index lies outside 0..fvj-1, for example
    /// index 2 with fvj 2.
    /// </summary>
    public void CW(int index)
    {
      dFR self = this;
      if (M == null || fvj == 0)
        throw new ao(30408710, "Data is not loaded");
      if (index < 0 || index >= fvj)
        ap.Lu(index, "Assertion index is out of bounds");
      // An entry that is not a TElSAMLAssertionType becomes null, and CP then only clears state.
      SBXMLSAMLCore.TElSAMLAssertionType assertion =  g[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      self.CP(assertion);
    }

    public override aS.XY fS() => dFR.vF.j;

    /// <summary>
    /// Compares cert with key info in three tiers, using the first that has data: full certificate
    /// bytes, then issuer DN with serial number, then subject DN; with none it returns false. For
    /// example, with no certificate bytes, issuer CN=A and a two-byte serial, only the second tier
    /// runs, and both the DN string match through ap.LK and the serial bytes must agree.
    /// </summary>
    private bool MatchingCertExists(SBX509.TElX509Certificate cert, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string subjectRDN, byte[] certData, byte[] certBuffer)
    {
      bool flag = false;
      byte[] numArray1 = certData;
      int num1;
      if (certData != null) num1 = ((Array) numArray1).Length; else {num1 = 0;}
      if (num1 > 0)
      {
        byte[] numArray2 = certData;
        int num2;
        if (certData != null)
          num2 = ((Array) numArray2).Length; else {num2 = 0;}
        // Bytes match only when certData's length equals CertificateSize and CompareMem agrees
        // over that size; the caller passes the same array as certData and certBuffer.
        flag = num2 == cert.CertificateSize &&
               SBBufferUtils.__Global.CompareMem(cert.CertificateBinary, 0, certBuffer, 0, cert.CertificateSize);
        return flag;
      }
      string local = issuerRDN;
      int length1;
      if (local != null)
        length1 = local.Length; else {length1=0;}
      bool num3;
      if (length1 > 0)
      {
        byte[] numArray = serialNumber;
        int length2;
        if (serialNumber != null) length2 = ((Array) numArray).Length; else {length2 = 0;}
        num3 = length2 > 0;
      }
      else
        num3 = false;
      if (num3)
      {
        flag = ap.LK(issuerRDN, cert.IssuerRDN.SaveToDNString()) &&
               SBBufferUtils.__Global.CompareMem(serialNumber, cert.SerialNumber);
        return flag;
      }
      string middle = subjectRDN;
      int length;
      if (middle != null)
        length = middle.Length; else {length=0;}
      // The subject DN is checked only when neither certificate bytes nor a full issuer-serial
      // pair were given.
      if (length > 0)
        flag = ap.LK(subjectRDN, cert.SubjectRDN.SaveToDNString());
      return flag;
    }
  }
}
