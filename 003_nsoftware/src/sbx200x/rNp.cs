/*
 * Reads a SAML protocol message from a string, stream, byte array or file and exposes its header,
 * its typed content, signature check results and its assertions through accessor methods. All
 * entry points lead to yo, which resets per-load state, builds an encryption handler and, when
 * verifySignatures is set, a signature handler wired to this object's event methods. It can unwrap
 * a redirect, POST or SOAP binding, then parses the XML, decides request or response, and loads
 * the element twice: once for the header, once with the signature handler for the full content.
 * After a load, yu or j picks one top-level or advice assertion, and ProcessAssertion refills the
 * shared assertion fields, overwriting whatever the previous pick left there.
 */
using System;
using System.Collections;
using System.Text;

namespace sbx200x
{
  /// <summary>
  /// Holds the state of the most recently loaded message. The collections are created once in the
  /// constructor and refilled in place on every load or assertion pick.
  /// </summary>
  public class rNp : rtC
  {
    /// <summary>
    /// Returns the single static Wv instance, so every rNp reports the same descriptor object.
    /// </summary>
    public override kp.kS NG() { return rNp.Wv.w; }

    /// <summary>
    /// Descriptor for rNp: NQ reports the rNp type and d builds a new rNp from an owner and a
    /// context.
    /// </summary>
    public new class Wv : rtC.WA
    {
      public override System.Type NQ() { return typeof(rNp); }

      /// <summary>
      /// The one shared descriptor instance returned by NG.
      /// </summary>
      internal static readonly rNp.Wv w = new rNp.Wv();

      /// <summary>
      /// Passes owner and context straight to the rNp constructor, which keeps the owner only when
      /// it is an rtm.
      /// </summary>
      public override object d(object owner, object context) { return new rNp(owner, context); }
    }

    /// <summary>
    /// Target for forwarded signature events. It stays null when the constructor's owner is not an
    /// rtm, and then HandleSignatureFound and HandleSignatureValidated forward nothing.
    /// </summary>
    protected rtm owner = null;

    /// <summary>
    /// Maps the library's signature validity value to an integer code: valid 0, unknown 1,
    /// corrupted 2, untrusted 3, untrusted root 4, certificate missing 5. Any value not listed
    /// falls to the default and also gives 1, the same code as unknown. The result is stored either
    /// in signatureValidationResult or in assertionInfo through gu.
    /// </summary>
    protected int ConvertSignatureValidity(SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
    {
      switch (validity)
      {
        case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svValid:
          return 0;
        case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svCorrupted:
          return 2;
        case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svUntrusted:
          return 3;
        case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svUntrustedRoot:
          return 4;
        case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svUnknown:
          return 1;
        case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svCertificateMissing:
          return 5;
        default:
          return 1;
      }
    }

    /// <summary>
    /// Resets subjectId and confirmations before reading anything, so a null subject element leaves
    /// both empty instead of keeping data from an earlier message or assertion. Each confirmation
    /// is read into its own new rNe and added to the list, and the finally block runs even when r
    /// throws partway through.
    /// </summary>
    protected void LoadSubject(SBXMLSAMLCore.TElSAMLSubjectElement subjectElement, rNm subjectId, rts confirmations)
    {
      subjectId.F();
      confirmations.Clear();
      if (subjectElement != null)
      {
        subjectId.V(subjectElement.ID, encryptionHandler);
        // The count is cast to int and reduced by one, so a subject with no confirmations gives
        // last = -1 and the loop body never runs.
        int last = (int)subjectElement.SubjectConfirmationCount - 1;
        for (int index = 0;index <= last;index++)
        {
          rNe confirmation = new rNe();
          try
          {
            // The encryption handler is passed along so confirmation content can be read with the
            // current load's handler.
            confirmation.r(subjectElement[index], encryptionHandler);
            confirmations.Add(confirmation);
          }
          finally
          {
            Object item = confirmation;
            kB.s(ref item);
            confirmation = (rNe) item;
          }
        }
      }
    }

    /// <summary>
    /// Only a full response element or an evidence element can supply assertions; any other element
    /// type throws kX with code 30408709. The count is cached in assertionCount, and yu and j check
    /// their index against that cached value.
    /// </summary>
    protected void LoadAssertionList(SBXMLSAMLCore.TElSAMLElement element)
    {
      if (element is SBXMLSAMLProtocol.TElSAMLResponseElement)
        assertions = (element as SBXMLSAMLProtocol.TElSAMLResponseElement).GetAssertions();
      else
      if (element is SBXMLSAMLCore.TElSAMLEvidenceElement)
        assertions = (element as SBXMLSAMLCore.TElSAMLEvidenceElement).GetAssertions();
      else
        throw new kX(30408709, "Invalid input data");
      assertionCount = assertions.Count;
    }

    /// <summary>
    /// Fills assertionInfo and the assertion-scoped fields from one plain assertion element.
    /// ProcessAssertion has already cleared those fields, so only values found here remain
    /// afterwards.
    /// </summary>
    protected void LoadAssertion(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
    {
      rNp self = this;
      assertionInfo.gc(assertion.Signed);
      // Signature details are recorded only when the assertion carries a handler. The handler is
      // cast to the signature handler type for each of the values read.
      if (assertion.Handler != null)
      {
        assertionInfo.gu(self.ConvertSignatureValidity((assertion.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult));
        assertionInfo.gL(zw.r((assertion.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertValidity));
        assertionInfo.gm(zw.g((assertion.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertValidityReason));
        assertionInfo.gQ((assertion.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidationLog);
        // Uses the same yw as LoadMessage, so the signer of the selected assertion replaces the
        // message signer that O() returns.
        self.yw((assertion.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate);
      }
      assertionInfo.gA(assertion.Version);
      assertionInfo.gy(assertion.ID);
      assertionInfo.go(kB.F(assertion.IssueInstant));
      // Conditions are optional, so their times are read only when the element is present.
      if (assertion.Conditions != null)
      {
        // Both times are read only from the Conditions element checked just above. Without it, gp
        // and gh are not called here and keep whatever state ProcessAssertion's c() call left.
        assertionInfo.gp(kB.F(assertion.Conditions.NotBefore));
        assertionInfo.gh(kB.F(assertion.Conditions.NotOnOrAfter));
      }
      // The issuer, subject and conditions are each reset by the method that loads them, so a
      // missing subject or missing conditions ends up as an empty value or list.
      assertionIssuer.V(assertion.Issuer, encryptionHandler);
      self.LoadSubject(assertion.Subject, assertionSubject, assertionSubjectConfirmations);
      self.LoadConditions(assertion.Conditions, assertionConditions);
      // The advice count is first set to 0 and replaced only when an Advice element exists. An
      // assertion without advice therefore reports 0 rather than a stale count.
      assertionInfo.gw(0);
      if (assertion.Advice != null)
        assertionInfo.gw((int)assertion.Advice.AssertionCount);
      // Walks every statement. Each one gets a new rNg that is filled, added to
      // assertionStatements, and then passed through kB.s in the finally block, even when F or the
      // attribute loop throws.
      int lastStatement = (int)assertion.StatementCount - 1;
      for (int statementIndex = 0;statementIndex <= lastStatement;statementIndex++)
      {
        rNg statementInfo = new rNg();
        try
        {
          SBXMLSAMLCore.TElSAMLStatementAbstractType statement = assertion[statementIndex];
          statementInfo.F(statement, encryptionHandler);
          assertionStatements.Add(statementInfo);
          // When uI() returns 1, the statement is cast to an attribute statement and its
          // attributes are also collected into the flat assertionAttributes list.
          if (statementInfo.uI() == 1)
          {
            SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement = statement as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
            // The statement's text is reset to empty and then built up by appending each
            // attribute's b() text followed by CRLF. For two attributes whose b() values are "x"
            // and "y", the text becomes "x\r\ny\r\n".
            statementInfo.Rn("");
            int lastAttribute = (int)attributeStatement.AttributeCount - 1;
            for (int attributeIndex = 0;attributeIndex <= lastAttribute;attributeIndex++)
            {
              SBXMLSAMLCore.TElSAMLAttributeElement attributeElement = attributeStatement[attributeIndex] as SBXMLSAMLCore.TElSAMLAttributeElement;
              rNr attribute = new rNr();
              try
              {
                // Stores the index of the owning statement on the attribute. Attributes from every
                // statement share one list, and this index tells which statement each came from.
                attribute.c(statementIndex);
                attribute.M(attributeElement, encryptionHandler);
                assertionAttributes.Add(attribute);
                statementInfo.Rn(statementInfo.uw() + attribute.b() + "\r\n");
              }
              finally
              {
                Object item = attribute;
                kB.s(ref item);
                attribute = (rNr) item;
              }
            }
          }
        }
        finally
        {
          Object item = statementInfo;
          kB.s(ref item);
          statementInfo = (rNg) item;
        }
      }
    }

    /// <summary>
    /// Clears entries first, so a null IDP list leaves the list empty rather than keeping entries
    /// from a previous message.
    /// </summary>
    protected void LoadIDPList(SBXMLSAMLProtocol.TElSAMLIDPListElement list, rtv entries)
    {
      entries.Clear();
      if (list == null)
        return ;
      // With IDPEntryCount 0, last is -1 and no entries are added.
      int last = (int)list.IDPEntryCount - 1;
      for (int index = 0;index <= last;index++)
      {
        rNH entry = new rNH();
        try
        {
          entry.n(list[index]);
          entries.Add(entry);
        }
        finally
        {
          Object item = entry;
          kB.s(ref item);
          entry = (rNH) item;
        }
      }
    }

    /// <summary>
    /// Clears entries before the null check, so an assertion or request without Conditions exposes
    /// an empty condition list.
    /// </summary>
    protected void LoadConditions(SBXMLSAMLCore.TElSAMLConditionsElement conditions, rtN entries)
    {
      entries.Clear();
      if (conditions == null)
        return ;
      int last = (int)conditions.ConditionCount - 1;
      for (int index = 0;index <= last;index++)
      {
        rNw condition = new rNw();
        try
        {
          condition.A(conditions[index]);
          entries.Add(condition);
        }
        finally
        {
          Object item = condition;
          kB.s(ref item);
          condition = (rNw) item;
        }
      }
    }

    /// <summary>
    /// First pass over the element, made before the signature handler is attached. It copies the
    /// common header fields from either a request or a status response, and only the response
    /// branch sets inResponseTo. Any other element type throws kX with code 30408709.
    /// </summary>
    protected void LoadHeader(SBXMLSAMLCore.TElSAMLElement element)
    {
      if (element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
      {
        SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = element as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
        signed = request.Signed;
        consent = request.Consent;
        destination = request.Destination;
        id = request.ID;
        issueInstant = kB.F(request.IssueInstant);
        version = request.Version;
        // The issuer is read through the encryption handler created for this load in yo.
        issuer.V(request.Issuer, encryptionHandler);
      }
      else
      if (element is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
      {
        SBXMLSAMLProtocol.TElSAMLStatusResponseType response = element as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
        signed = response.Signed;
        consent = response.Consent;
        destination = response.Destination;
        id = response.ID;
        issueInstant = kB.F(response.IssueInstant);
        version = response.Version;
        inResponseTo = response.InResponseTo;
        issuer.V(response.Issuer, encryptionHandler);
      }
      else
        throw new kX(30408709, "Invalid input data");
    }

    /// <summary>
    /// Second pass over the element, made after the signature handler may have been attached. It
    /// records the signature outcome and header again, then sets messageContentType to 1 through 10
    /// for the listed request kinds or 11 for any status response, and loads the matching content
    /// object. The type checks run in the order written and the first match wins. A request of an
    /// unlisted kind throws.
    /// </summary>
    protected void LoadMessage(SBXMLSAMLCore.TElSAMLElement element)
    {
      rNp self = this;
      if (element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
      {
        SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = element as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
        signed = request.Signed;
        // The handler is present only when yo attached the signature handler, which it does only
        // while verifySignatures is true.
        if (request.Handler != null)
        {
          signatureValidationResult = self.ConvertSignatureValidity((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult);
          validationHelper.wq(zw.r((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertValidity));
          validationHelper.ww(zw.g((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertValidityReason));
          validationHelper.wa((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidationLog);
          self.yw((request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate);
        }
        consent = request.Consent;
        destination = request.Destination;
        id = request.ID;
        issueInstant = kB.F(request.IssueInstant);
        version = request.Version;
        issuer.V(request.Issuer, encryptionHandler);
        // Picks the content loader by the concrete request type. Subject-bearing queries refill
        // the shared subject and subjectConfirmations through LoadSubject.
        if (element is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)
        {
          messageContentType = 1;
          assertionIDRequest.D(element as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)
        {
          messageContentType = 2;
          self.LoadSubject((element as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject, subject, subjectConfirmations);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)
        {
          messageContentType = 3;
          SBXMLSAMLProtocol.TElSAMLAuthnQueryElement authnQueryElement = element as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement;
          self.LoadSubject(authnQueryElement.Subject, subject, subjectConfirmations);
          authnQuery.w(authnQueryElement);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)
        {
          messageContentType = 4;
          SBXMLSAMLProtocol.TElSAMLAttributeQueryElement attributeQuery = element as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement;
          self.LoadSubject(attributeQuery.Subject, subject, subjectConfirmations);
          // Query attributes are cleared before refilling, so the list holds only this query's
          // attributes. An empty query leaves it empty.
          queryAttributes.Clear();
          int last = (int)attributeQuery.AttributeCount - 1;
          for (int index = 0;index <= last;index++)
          {
            rNr attribute = new rNr();
            try
            {
              attribute.M(attributeQuery[index], encryptionHandler);
              queryAttributes.Add(attribute);
            }
            finally
            {
              Object item = attribute;
              kB.s(ref item);
              attribute = (rNr) item;
            }
          }
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
        {
          messageContentType = 5;
          SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement authzQuery = element as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement;
          self.LoadSubject(authzQuery.Subject, subject, subjectConfirmations);
          authzDecisionQuery.A(authzQuery);
          // Evidence assertions go into the same assertions list that yu and j index. Without
          // evidence the list stays null and assertionCount stays 0, as reset by yo, so yu reports
          // that data is not loaded.
          if (authzQuery.Evidence != null)
            self.LoadAssertionList(authzQuery.Evidence);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
        {
          // An AuthnRequest fills its own condition list, authnRequestConditions, which is
          // separate from the assertion conditions.
          messageContentType = 6;
          SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authnRequestElement = element as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement;
          self.LoadSubject(authnRequestElement.Subject, subject, subjectConfirmations);
          self.LoadConditions(authnRequestElement.Conditions, authnRequestConditions);
          // Without Scoping the IDP list is cleared, so nothing from an earlier load remains in
          // it.
          if (authnRequestElement.Scoping != null)
            self.LoadIDPList(authnRequestElement.Scoping.IDPList, idpList);
          else
            idpList.Clear();
          authnRequest.e(authnRequestElement);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)
        {
          messageContentType = 7;
          manageNameIDRequest.D(element as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, encryptionHandler);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
        {
          messageContentType = 8;
          logoutRequest.i(element as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, encryptionHandler);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)
        {
          messageContentType = 9;
          nameIDMappingRequest.r(element as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, encryptionHandler);
        }
        else
        if (element is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
        {
          messageContentType = 10;
          // For ArtifactResolve only the artifact string is kept. RS() returns it.
          artifactValue = (element as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact;
        }
        else
          throw new kX(30408709, "Invalid input data");
      }
      else
      if (element is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
      {
        // Every status response gets the value 11 whatever its concrete type. Only a full Response
        // element goes on to load assertions; other responses leave assertionCount at 0.
        messageContentType = 11;
        SBXMLSAMLProtocol.TElSAMLStatusResponseType response = element as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
        signed = response.Signed;
        if (response.Handler != null)
        {
          signatureValidationResult = self.ConvertSignatureValidity((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult);
          validationHelper.wq(zw.r((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertValidity));
          validationHelper.ww(zw.g((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertValidityReason));
          validationHelper.wa((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidationLog);
          self.yw((response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate);
        }
        consent = response.Consent;
        destination = response.Destination;
        id = response.ID;
        issueInstant = kB.F(response.IssueInstant);
        version = response.Version;
        inResponseTo = response.InResponseTo;
        issuer.V(response.Issuer, encryptionHandler);
        // The status is read from the response together with the encryption handler.
        status.M(response, encryptionHandler);
        if (element is SBXMLSAMLProtocol.TElSAMLResponseElement)
          self.LoadAssertionList(element);
      }
      else
        throw new kX(30408709, "Invalid input data");
    }

    /// <summary>
    /// Names recognised by validationHelper.CB are answered by the helper, and all other names go
    /// to the base class. E routes writes the same way.
    /// </summary>
    protected override string CT(string name)
    {
      if (validationHelper.CB(name))
        return validationHelper.Ck(name);
      else
        return base.CT(name);
    }

    protected override void E(string name, string value)
    {
      if (validationHelper.CB(name))
        validationHelper.CN(name, value);
      else
        base.E(name, value);
    }

    /// <summary>
    /// Clears every assertion-scoped field before anything else, so nothing from the previously
    /// selected assertion survives. Then it decrypts if needed and records the assertion kind
    /// through gx: 0 for an ID reference, 1 for a URI reference, 2 for a plain assertion, 3 for an
    /// encrypted one. Only the last two load full content through LoadAssertion. A type that
    /// matches no branch leaves just the cleared state.
    /// </summary>
    protected void ProcessAssertion(SBXMLSAMLCore.TElSAMLAssertionType assertion)
    {
      rNp self = this;
      assertionInfo.c();
      assertionIssuer.F();
      assertionSubject.F();
      assertionSubjectConfirmations.Clear();
      assertionConditions.Clear();
      assertionStatements.Clear();
      assertionAttributes.Clear();

      // The encrypted text is saved through gR first. The element is then given this load's
      // encryption handler, which holds the decryption certificate if yj set one, and decrypted in
      // place before the type checks run.
      if (assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
      {
        assertionInfo.gR((assertion as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement).EncryptedElement.TextValue);
        (assertion as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement).EncryptedElement.Handler = encryptionHandler;
        (assertion as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement).Decrypt();
      }

      if (assertion is SBXMLSAMLCore.TElSAMLAssertionIDRefElement)
      {
        assertionInfo.gx(0);
        assertionInfo.gE((assertion as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value);
      }
      else
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionURIRefElement)
      {
        assertionInfo.gx(1);
        assertionInfo.gB((assertion as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value);
      }
      else
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
      {
        // The value 3 is reachable only for an encrypted assertion that also passes the
        // TElSAMLAssertionElement test above.
        if (assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
          assertionInfo.gx(3);
        else
          assertionInfo.gx(2);
        self.LoadAssertion(assertion as SBXMLSAMLCore.TElSAMLAssertionElement);
      }
    }

    /// <summary>
    /// Called by yo before the load starts; EndValidation is its counterpart.
    /// </summary>
    protected void BeginValidation()
    {
      validationHelper.V();
    }

    /// <summary>
    /// Called from the finally block around the DOM load in yo, so it also runs when parsing or
    /// LoadMessage throws.
    /// </summary>
    protected void EndValidation()
    {
      validationHelper.Nz();
    }

    /// <summary>
    /// Runs when the signature handler has prepared a certificate validator. It hands that
    /// validator to validationHelper and to the object returned by validationHelper.X() through O.
    /// </summary>
    protected void HandleValidatorPrepared(Object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
    {
      validationHelper.F(validator);
      validationHelper.X().O(validator);
    }

    /// <summary>
    /// Runs when certificate validation ends. It passes the finished validator to
    /// validationHelper.X() through h; the validity and reason arguments are not used here.
    /// </summary>
    protected void HandleValidatorFinished(Object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
    {
      validationHelper.X().h(validator);
    }

    /// <summary>
    /// Forwards the found-signature event to the owner. The two ref flags are wrapped in
    /// one-element arrays so the owner's FireSignatureFound can change them, and the array values
    /// are then written back to the library's ref arguments. For example, if the owner sets
    /// validateChainRef[0] to false, the chain check is switched off for this signature. Without an
    /// owner, both flags stay as the library passed them.
    /// </summary>
    protected void HandleSignatureFound(Object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain)
    {
      if (owner != null)
      {
        bool[] validateSignatureRef = new bool[1]{validateSignature};
        bool[] validateChainRef = new bool[1]{validateChain};
        owner.FireSignatureFound(issuerRDN, serialNumber, subjectKeyID, certFound, validateSignatureRef, validateChainRef);
        validateSignature = validateSignatureRef[0];
        validateChain = validateChainRef[0];
      }
    }

    /// <summary>
    /// Passes the raw integer validation result on to the owner unchanged; nothing is forwarded
    /// without an owner.
    /// </summary>
    protected void HandleSignatureValidated(Object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
    {
      if (owner != null)
        owner.FireSignatureValidated(issuerRDN, serialNumber, subjectKeyID, validationResult);
    }

    /// <summary>
    /// Created in the constructor. The accessors from qn to yd read from or write to it directly
    /// rather than keeping copies in this class.
    /// </summary>
    protected Bk validationHelper = null;
    /// <summary>
    /// Like the other exposed* accessors, this returns the same list instance the loaders refill,
    /// because the constructor points both fields at one object. A reference obtained earlier
    /// therefore shows the contents of the latest load.
    /// </summary>
    public rts X() { return exposedSubjectConfirmations; }
    public String n() { return subject.ToString(); }
    public String A() { return inResponseTo; }
    public String c() { return destination; }
    public String h() { return rootElementName; }
    public String g() { return issuer.ToString(); }
    public Bv O() { return signingCertificate; }
    public rNs y() { return manageNameIDRequest; }

    /// <summary>
    /// The raw text passed to the most recent yo call, kept before any binding is unwrapped.
    /// </summary>
    protected string inputData = "";
    protected string detectedInfo = "";
    /// <summary>
    /// Set from rer.D of the detected data type when a binding is used, and to 0 for raw XML input.
    /// </summary>
    protected int dataType = 0;
    /// <summary>
    /// The bytes given to the XML parser. For an artifact it holds the artifact bytes instead, and
    /// no XML is parsed.
    /// </summary>
    protected byte[] messageData = null;

    protected string inResponseTo = "";
    protected string destination = "";
    /// <summary>
    /// Local name of the parsed document's root element; it is reset to empty at the start of each
    /// yo call.
    /// </summary>
    protected string rootElementName = "";
    /// <summary>
    /// Reset to 0 by yo and set to 1 through 11 by LoadMessage. It stays 0 after an artifact load,
    /// because that path returns before LoadMessage runs.
    /// </summary>
    protected int messageContentType = 0;
    protected rts subjectConfirmations = null;
    protected rts exposedSubjectConfirmations = null;
    protected rNm issuer = null;
    protected Bv signingCertificate = null;
    protected rNs manageNameIDRequest = null;
    public rts i() { return exposedAssertionSubjectConfirmations; }
    public String t() { return assertionSubject.ToString(); }
    public String Z() { return issueInstant; }
    public rtN RF() { return exposedAssertionConditions; }
    public rNj RR() { return assertionIDRequest; }
    public String Rq() { return consent; }
    public String RX() { return version; }
    public rNk Rn() { return exposedQueryAttributes; }
    public rNq Rd() { return exposedAssertionStatements; }
    public rtN RA() { return exposedAuthnRequestConditions; }
    public rNB Rk() { return logoutRequest; }
    public String RE() { return id; }

    protected rts assertionSubjectConfirmations = null;
    protected rts exposedAssertionSubjectConfirmations = null;
    protected rNm assertionSubject = null;
    protected string issueInstant = "";
    /// <summary>
    /// The document, the SAML element and both handlers belong to a single load: yo passes the
    /// previous ones through kB.s and nulls them before creating new ones.
    /// </summary>
    protected SBXMLCore.TElXMLDOMDocument document = null;
    protected SBXMLSAMLCore.TElSAMLElement samlElement = null;
    /// <summary>
    /// Filled by LoadAssertionList and indexed by yu and j. yo sets it back to null at the start of
    /// each load.
    /// </summary>
    protected System.Collections.ArrayList assertions = null;
    protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler = null;
    protected rtN assertionConditions = null;
    protected rtN exposedAssertionConditions = null;
    protected rNm subject = null;
    protected rNj assertionIDRequest = null;
    protected String consent = "";
    protected String version = "";
    protected rNk queryAttributes = null;
    protected rNk exposedQueryAttributes = null;
    protected rNq assertionStatements = null;
    protected rNq exposedAssertionStatements = null;
    protected rtN authnRequestConditions = null;
    protected rtN exposedAuthnRequestConditions = null;
    protected rNB logoutRequest = null;
    protected string id = "";
    /// <summary>
    /// Created in yo only while verifySignatures is true, and attached to the SAML element for the
    /// second parsing pass.
    /// </summary>
    protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler = null;

    /// <summary>
    /// Defaults to true. When false, no signature handler is built, the SAML element keeps a null
    /// handler, and LoadMessage records no signature details.
    /// </summary>
    protected bool verifySignatures = true;
    public bool Rc() { return verifySignatures; }

    protected rNv authnQuery = null;
    public rNv RJ() { return authnQuery; }

    protected string artifactValue = "";
    /// <summary>
    /// Set from rer.n of the binding kind when a binding was detected, and to 0 for raw XML input.
    /// </summary>
    protected int bindingType = 0;
    protected rNt nameIDMappingRequest = null;

    protected bool signed = false;
    protected rNy authzDecisionQuery = null;
    protected rNf artifact = null;

    public String RS() { return artifactValue; }
    public int Rh() { return bindingType; }
    public rNt Rg() { return nameIDMappingRequest; }
    public bool RO() { return signed; }
    public rNy RU() { return authzDecisionQuery; }
    public rNf Rv() { return artifact; }

    protected rNN status = null;
    protected rNC authnRequest = null;
    protected rNL assertionInfo = null;

    public rNN RL() { return status; }
    public rNC RB() { return authnRequest; }
    public rNL Ry() { return assertionInfo; }

    /// <summary>
    /// Cached size of the assertions list; both yu and j require it to be greater than 0.
    /// </summary>
    protected int assertionCount = 0;
    protected Bv decryptionCertificate = null;
    protected rNk assertionAttributes = null;
    protected rNk exposedAssertionAttributes = null;
    protected rNm assertionIssuer = null;
    protected rtv idpList = null;
    protected rtv exposedIdpList = null;
    /// <summary>
    /// When false, yo treats the input as raw SAML XML and skips binding detection entirely.
    /// </summary>
    protected bool useBinding = false;
    protected Bv bindingVerificationCertificate = null;
    protected rNa redirectBinding = null;
    protected rNi postBinding = null;
    protected int signatureValidationResult = 0;
    /// <summary>
    /// Initialised from kB.j() in the constructor. yo gives it to the signature handler only when
    /// kB.e returns false for it.
    /// </summary>
    protected System.DateTime validationMoment;

    public int RW() { return assertionCount; }
    public Bv Ri() { return decryptionCertificate; }
    public rNk Rp() { return exposedAssertionAttributes; }
    public String Rt() { return assertionIssuer.ToString(); }
    public rtv Rm() { return exposedIdpList; }
    public bool RZ() { return useBinding; }
    public Bv qF() { return bindingVerificationCertificate; }
    public rNa qR() { return redirectBinding; }
    public rNi qq() { return postBinding; }
    public int qX() { return messageContentType; }
    /// <summary>
    /// These accessors simply relay the validationHelper's values; reads and writes take effect on
    /// the helper itself.
    /// </summary>
    public int qn() { return validationHelper.Ql(); }
    public int qd() { return validationHelper.Qg(); }
    public int qA() { return signatureValidationResult; }
    public String qk() { return validationHelper.QF(); }
    public ud qE() { return validationHelper.QJ(); }
    public ua qc() { return validationHelper.Qw(); }
    public dg qJ() { return validationHelper.QD(); }
    public Bw qS() { return validationHelper.Z(); }
    public void q(Bw Value) { validationHelper.D(Value); }
    public Bw qh() { return validationHelper.QQ(); }
    public void u(Bw Value) { validationHelper.P(Value); }
    public Bw qg() { return validationHelper.Qk(); }
    public void e(Bw Value) { validationHelper.c(Value); }
    public BL qO() { return validationHelper.QC(); }
    public void F(BL Value) { validationHelper.r(Value); }
    public Bm qU() { return validationHelper.Qr(); }
    public void t(Bm Value) { validationHelper.O(Value); }
    /// <summary>
    /// The validation moment is exposed and set as a string, converted through kB.F and kB.b.
    /// </summary>
    public String qv() { return kB.F(validationMoment); }
    public void n(String Value) { validationMoment = kB.b(Value); }
    public bool qL() { return validationHelper.QV(); }
    public void Z(bool Value) { validationHelper.n(Value); }
    public bool qB() { return validationHelper.Qe(); }
    public void yd(bool Value) { validationHelper.i(Value); }

    /// <summary>
    /// Passes the old certificate through kB.s first, so a null value leaves the field holding
    /// whatever kB.s left there. A non-null value is stored as a new Bv filled by CY, not as the
    /// caller's object. yo uses it to verify redirect-binding signatures.
    /// </summary>
    public void yy(Bv value)
    {
      Object item = bindingVerificationCertificate;
      kB.s(ref item);
      bindingVerificationCertificate = (Bv) item;
      if (value != null)
      {
        bindingVerificationCertificate = new Bv();
        bindingVerificationCertificate.CY(value);
      }
    }

    public void yC(bool value)
    {
      useBinding = value;
    }

    /// <summary>
    /// Read at the start of each yo call, so the new value applies from the next load onward.
    /// </summary>
    public void yX(bool value)
    {
      verifySignatures = value;
    }

    /// <summary>
    /// Same replacement pattern as yy. yo passes the H of this certificate to each new encryption
    /// handler when it is set.
    /// </summary>
    public void yj(Bv value)
    {
      Object item = decryptionCertificate;
      kB.s(ref item);
      decryptionCertificate = (Bv) item;
      if (value != null)
      {
        decryptionCertificate = new Bv();
        decryptionCertificate.CY(value);
      }
    }

    /// <summary>
    /// The old signing certificate is passed through kB.s and replaced with a new Bv into whose H
    /// the certificate is cloned. Both LoadMessage and LoadAssertion call this, so the latest
    /// signed element loaded decides what O() returns.
    /// </summary>
    public void yw(SBX509.TElX509Certificate certificate)
    {
      Object item = signingCertificate;
      kB.s(ref item);
      signingCertificate = (Bv) item;
      if (certificate != null)
      {
        signingCertificate = new Bv();
        certificate.Clone((SBX509.TElX509Certificate) signingCertificate.H, false);
      }
    }

    /// <summary>
    /// Creates every content object and collection and points each exposed* field at the same
    /// instance as its working field, an aliasing the accessors depend on. It also runs the SAML
    /// library's global Initialize and zs.s().F() before any load.
    /// </summary>
    public rNp(Object owner, Object context) : base(owner, context)
    {
      if (owner is rtm)
        this.owner = (rtm)owner;
      validationHelper = new Bk();
      inResponseTo = "";
      destination = "";
      rootElementName = "";
      issuer = new rNm();
      signingCertificate = null;
      manageNameIDRequest = new rNs();
      assertionSubjectConfirmations = new rts();
      exposedAssertionSubjectConfirmations = assertionSubjectConfirmations;
      assertionSubject = new rNm();
      issueInstant = "";
      assertionConditions = new rtN();
      exposedAssertionConditions = assertionConditions;
      subject = new rNm();
      assertionIDRequest = new rNj();
      consent = "";
      version = "";
      queryAttributes = new rNk();
      exposedQueryAttributes = queryAttributes;
      assertionStatements = new rNq();
      exposedAssertionStatements = assertionStatements;
      authnRequestConditions = new rtN();
      exposedAuthnRequestConditions = authnRequestConditions;
      logoutRequest = new rNB();
      id = "";
      verifySignatures = true;
      authnQuery = new rNv();
      artifactValue = "";
      nameIDMappingRequest = new rNt();
      signed = false;
      authzDecisionQuery = new rNy();
      artifact = new rNf();
      subjectConfirmations = new rts();
      exposedSubjectConfirmations = subjectConfirmations;
      status = new rNN();
      authnRequest = new rNC();
      assertionInfo = new rNL();
      assertionCount = 0;
      decryptionCertificate = null;
      assertionAttributes = new rNk();
      exposedAssertionAttributes = assertionAttributes;
      assertionIssuer = new rNm();
      idpList = new rtv();
      exposedIdpList = idpList;
      useBinding = false;
      bindingVerificationCertificate = null;
      redirectBinding = new rNa();
      postBinding = new rNi();
      signatureValidationResult = 0;
      ehd = "";
      encryptionHandler = null;
      signatureHandler = null;
      document = null;
      samlElement = null;
      // The default validation moment comes from kB.j().
      validationMoment = kB.j();
      SBXMLSAMLCore.__Global.Initialize();
      zs.s().F();
    }

    /// <summary>
    /// Passes every owned object field through kB.s and stores the result back, then calls base.NR
    /// last. The exposed* fields are not passed separately because they refer to the same objects
    /// as the working fields handled here.
    /// </summary>
    public override void NR()
    {
      Object item = postBinding;
      kB.s(ref item);
      postBinding = (rNi) item;
      item = redirectBinding;
      kB.s(ref item);
      redirectBinding = (rNa) item;
      item = issuer;
      kB.s(ref item);
      issuer = (rNm) item;
      item = signingCertificate;
      kB.s(ref item);
      signingCertificate = (Bv) item;
      item = manageNameIDRequest;
      kB.s(ref item);
      manageNameIDRequest = (rNs) item;
      item = assertionSubjectConfirmations;
      kB.s(ref item);
      assertionSubjectConfirmations = (rts) item;
      item = assertionSubject;
      kB.s(ref item);
      assertionSubject = (rNm) item;
      item = assertionConditions;
      kB.s(ref item);
      assertionConditions = (rtN) item;
      item = assertionIDRequest;
      kB.s(ref item);
      assertionIDRequest = (rNj) item;
      item = queryAttributes;
      kB.s(ref item);
      queryAttributes = (rNk) item;
      item = assertionStatements;
      kB.s(ref item);
      assertionStatements = (rNq) item;
      item = authnRequestConditions;
      kB.s(ref item);
      authnRequestConditions = (rtN) item;
      item = logoutRequest;
      kB.s(ref item);
      logoutRequest = (rNB) item;
      item = authnQuery;
      kB.s(ref item);
      authnQuery = (rNv) item;
      item = nameIDMappingRequest;
      kB.s(ref item);
      nameIDMappingRequest = (rNt) item;
      item = authzDecisionQuery;
      kB.s(ref item);
      authzDecisionQuery = (rNy) item;
      item = artifact;
      kB.s(ref item);
      artifact = (rNf) item;
      item = status;
      kB.s(ref item);
      status = (rNN) item;
      item = authnRequest;
      kB.s(ref item);
      authnRequest = (rNC) item;
      item = assertionInfo;
      kB.s(ref item);
      assertionInfo = (rNL) item;
      item = decryptionCertificate;
      kB.s(ref item);
      decryptionCertificate = (Bv) item;
      item = assertionAttributes;
      kB.s(ref item);
      assertionAttributes = (rNk) item;
      item = assertionIssuer;
      kB.s(ref item);
      assertionIssuer = (rNm) item;
      item = subjectConfirmations;
      kB.s(ref item);
      subjectConfirmations = (rts) item;
      item = subject;
      kB.s(ref item);
      subject = (rNm) item;
      item = idpList;
      kB.s(ref item);
      idpList = (rtv) item;
      item = bindingVerificationCertificate;
      kB.s(ref item);
      bindingVerificationCertificate = (Bv) item;
      item = encryptionHandler;
      kB.s(ref item);
      encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler) item;
      item = samlElement;
      kB.s(ref item);
      samlElement = (SBXMLSAMLCore.TElSAMLElement) item;
      item = document;
      kB.s(ref item);
      document = (SBXMLCore.TElXMLDOMDocument) item;
      item = signatureHandler;
      kB.s(ref item);
      signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler) item;
      item = validationHelper;
      kB.s(ref item);
      validationHelper = (Bk) item;
      base.NR();
    }

    /// <summary>
    /// Reads the whole stream, decodes the bytes as UTF-8 and loads the resulting text through yo.
    /// </summary>
    public void ys(System.IO.Stream stream)
    {
      rNp self = this;
      String text = "";
      byte[] bytes = SBStreams.__Global.StreamReadAll(stream);
      text = SBStrUtils.__Global.UTF8ToStr(bytes);
      self.yo(text);
    }

    /// <summary>
    /// Central load. It resets per-load state and builds the handlers, optionally detects and
    /// unwraps a binding, then parses the XML, sorts the root into request or response and runs
    /// LoadHeader and LoadMessage. Any exception is wrapped in kX after the partly loaded element
    /// and document are discarded.
    /// </summary>
    public void yo(String data)
    {
      rNp self = this;
      inputData = data;
      String message = null;
      byte[] artifactData = null;
      // Fields that describe the current message are reset before the load starts, so a failed
      // load leaves no type or root name from the previous message.
      messageContentType = 0;
      rootElementName = "";
      SBXMLSAMLBind.TSBSAMLDataType detectedType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
      // The value 1 is only a starting value: every path that reaches rer.n first replaces it with
      // 8, 16 or 2, or throws because no binding was found.
      short bindingKind = 1;
      assertionCount = 0;
      assertions = null;
      SBXMLSAMLBind.TElSAMLBinding binding = null;

      // The previous load's handlers, element and document are passed through kB.s and then nulled
      // before any new object is created.
      Object item = encryptionHandler;
      kB.s(ref item);
      encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler) item;
      item = signatureHandler;
      kB.s(ref item);
      signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler) item;
      item = samlElement;
      kB.s(ref item);
      samlElement = (SBXMLSAMLCore.TElSAMLElement) item;
      item = document;
      kB.s(ref item);
      document = (SBXMLCore.TElXMLDOMDocument) item;

      encryptionHandler = null;
      signatureHandler = null;
      samlElement = null;
      document = null;

      // Called before the try block. The matching EndValidation is in the finally block around the
      // XML load.
      self.BeginValidation();
      try
      {
        // An encryption handler is created on every load, even without a decryption certificate,
        // because every loader method receives it.
        encryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
        if (decryptionCertificate != null)
          (encryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = decryptionCertificate.H;
        // The signature handler checks references and the certificate but does not throw on
        // failure. LoadMessage and LoadAssertion read the outcome back from its result properties,
        // and its four events are routed to the Handle* methods of this object.
        if (verifySignatures)
        {
          signatureHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateReferences = true;
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateCertificate = true;
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ThrowExceptionOnFailure = false;
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OfflineMode = validationHelper.QV();
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).KnownCertStorage = validationHelper.F();
          // The handler receives the validation moment only when kB.e returns false for it.
          if (!kB.e(validationMoment))
            (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidationMoment = validationMoment;
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnValidatorPrepared += new SBXMLSAMLCore.TSBSAMLCertValidatorPreparedEvent(HandleValidatorPrepared);
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnValidatorFinished += new SBXMLSAMLCore.TSBSAMLCertValidatorFinishedEvent(HandleValidatorFinished);
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
          (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(HandleSignatureValidated);
        }
        // Binding detection is tried in a fixed order: redirect, then POST, then SOAP, and the
        // first result other than sdtNone wins. Redirect and SOAP detection take the text, while
        // POST detection takes its UTF-8 bytes.
        if (useBinding)
        {
          String info;
          detectedType = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(inputData, out info);
          if (detectedType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
          {
            binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
            bindingKind = 8;
            (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).VerifySignatures = (redirectBinding.uS() && (bindingVerificationCertificate != null));
            if ((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).VerifySignatures)
              (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = bindingVerificationCertificate.H.KeyMaterial;
          }
          else
          {
            detectedType = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(inputData), out info);
            if (detectedType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
            {
              binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
              bindingKind = 16;
              (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = rer.e(postBinding.D());
            }
            else
            {
              detectedType = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect(inputData, out info);
              if (detectedType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
              {
                binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
                bindingKind = 2;
              }
            }
          }

          // With useBinding on, input that no binding recognises fails with code 30408706 rather
          // than being parsed as raw XML.
          if (binding == null)
            throw new kX(30408706, "Invalid binding type");

          // Requests and responses produce message text, while artifacts produce bytes. For an
          // artifact, message stays null.
          if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
            message = binding.LoadRequest(inputData);
          else
          if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
            message = binding.LoadResponse(inputData);
          else
          if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
            artifactData = binding.LoadArtifact(inputData);

          // Values the binding extracted are copied into the matching wrapper object. A SOAP
          // binding has no wrapper here, so nothing is copied for it.
          if (binding is SBXMLSAMLBind.TElSAMLRedirectBinding)
          {
            redirectBinding.X((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).URL);
            redirectBinding.e((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).Encoding);
            redirectBinding.O((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState);
            redirectBinding.y((binding as SBXMLSAMLBind.TElSAMLRedirectBinding).SignatureAlg);
          }
          else
          if (binding is SBXMLSAMLBind.TElSAMLPOSTBinding)
          {
            postBinding.y((binding as SBXMLSAMLBind.TElSAMLPOSTBinding).URL);
            postBinding.j((binding as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState);
            postBinding.t((binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Body);
          }
          bindingType = rer.n(bindingKind);
          dataType = rer.D(detectedType);
          detectedInfo = info;

          // Artifact path: the bytes are kept in messageData and parsed into the artifact object,
          // and the method then returns. No XML document is built, so messageContentType stays 0.
          if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
          {
            messageData = artifactData;
            SBXMLSAMLBind.TElSAMLArtifact artifactElement = new SBXMLSAMLBind.TElSAMLArtifact();
            try
            {
              artifactElement.LoadFromBuffer(artifactData);
              artifact.LL(artifactElement);
            }
            finally
            {
              item = artifactElement;
              kB.s(ref item);
              artifactElement = (SBXMLSAMLBind.TElSAMLArtifact) item;
            }
            return ;
          }
          else
            messageData = SBStrUtils.__Global.StrToUTF8(message);
        }
        else
        {
          bindingType = 0;
          dataType = 0;
          detectedInfo = "";
          messageData = SBStrUtils.__Global.StrToUTF8(inputData);
        }

        document = new SBXMLCore.TElXMLDOMDocument();
        try
        {
          // The bytes are written to a memory stream that is rewound to position 0 so
          // LoadFromStream reads from the start. A null messageData writes zero bytes.
          System.IO.MemoryStream stream = new System.IO.MemoryStream();
          try
          {
            stream.Write(messageData, 0, (messageData == null) ? 0 : messageData.Length);
            stream.Position = 0;
            document.LoadFromStream(stream);
          }
          finally
          {
            item = stream;
            kB.s(ref item);
            stream = (System.IO.MemoryStream) item;
          }
          // Only the local name is compared, so any namespace prefix on the root element does not
          // affect detection.
          rootElementName = document.DocumentElement.LocalName;
          // Without a binding, the request or response type is inferred from the root name. For
          // example, root "LogoutResponse" is treated as a response, while root "Assertion"
          // matches neither list and throws code 30408709.
          if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
          {
            if (SBStrUtils.__Global.StringEquals(rootElementName, "AssertionIDRequest") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "SubjectQuery") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "AuthnQuery") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "AttributeQuery") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "AuthzDecisionQuery") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "AuthnRequest") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "ManageNameIDRequest") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "NameIDMappingRequest") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "LogoutRequest") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "ArtifactResolve"))
              detectedType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
            else
            if (SBStrUtils.__Global.StringEquals(rootElementName, "Response") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "LogoutResponse") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "ArtifactResponse") ||
            SBStrUtils.__Global.StringEquals(rootElementName, "NameIDMappingResponse"))
              detectedType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
            else
              throw new kX(30408709, "Invalid input data");
          }

          // Requests go through the request GetInstance; every other case, including
          // binding-detected responses, goes through TElSAMLResponseElement.GetInstance.
          if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
          {
            SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance(document);
            samlElement = request;
          }
          else
          {
            SBXMLSAMLProtocol.TElSAMLStatusResponseType response = SBXMLSAMLProtocol.TElSAMLResponseElement.GetInstance(document);
            samlElement = response;
          }

          if (samlElement == null)
            throw new kX(30408709, "Invalid input data");

          // The element is parsed once with no handler so LoadHeader can read the header. It is
          // then cleared and parsed again with the signature handler attached, when
          // verifySignatures is on, and LoadMessage reads the result of that second pass.
          samlElement.Handler = null;
          samlElement.LoadFromXML(document.DocumentElement);
          self.LoadHeader(samlElement);
          if (verifySignatures)
            samlElement.Handler = signatureHandler;
          samlElement.Clear();
          samlElement.LoadFromXML(document.DocumentElement);
          self.LoadMessage(samlElement);
        }
        finally
        {
          self.EndValidation();
        }
      }
      catch (System.Exception error)
      {
        // On any failure the partly loaded element and document are passed through kB.s, and the
        // original exception is rethrown wrapped in kX. The handlers built for this load stay in
        // their fields.
        item = samlElement;
        kB.s(ref item);
        samlElement = (SBXMLSAMLCore.TElSAMLElement) item;
        item = document;
        kB.s(ref item);
        document = (SBXMLCore.TElXMLDOMDocument) item;
        throw new kX(error);
      }
    }

    /// <summary>
    /// Copies the bytes into a memory stream, rewinds it to position 0 and loads it through ys.
    /// </summary>
    public void yl(byte[] data)
    {
      rNp self = this;
      System.IO.MemoryStream stream = new System.IO.MemoryStream();
      try
      {
        SBStreams.__Global.StreamWrite(stream, data);
        SBStreams.__Global.StreamSetPosition(stream, 0);
        self.ys(stream);
      }
      finally
      {
        Object item = stream;
        kB.s(ref item);
        stream = (System.IO.MemoryStream) item;
      }
    }

    /// <summary>
    /// Opens the file through kB.em and loads it through ys. The finally block passes the stream
    /// through kB.s even when loading throws.
    /// </summary>
    public void yq(String fileName)
    {
      rNp self = this;
      System.IO.Stream stream = kB.em(fileName);
      try
      {
        self.ys(stream);
      }
      finally
      {
        Object item = stream;
        kB.s(ref item);
        stream = (System.IO.Stream) item;
      }
    }

    /// <summary>
    /// Selects one top-level assertion and loads it into the assertion fields. It needs a loaded
    /// SAML element with at least one assertion. An index outside 0 to assertionCount - 1 is handed
    /// to kB.X; for example, with 2 assertions, index 2 is out of range.
    /// </summary>
    public void yu(int index)
    {
      rNp self = this;
      if ((samlElement == null) || (assertionCount == 0))
        throw new kX(30408710, "Data is not loaded");
      if ((index < 0) || (index >= assertionCount))
        kB.X(index, "Assertion index is out of bounds");
      SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      self.ProcessAssertion(assertion);
    }

    /// <summary>
    /// Selects the advice assertion at adviceIndex inside top-level assertion index. Bounds are
    /// checked like yu, with the advice bound taken from that assertion's Advice count; with 3
    /// advice assertions, 0 to 2 are accepted. A top-level entry that is not a plain assertion
    /// element leaves every field unchanged.
    /// </summary>
    public void j(int index, int adviceIndex)
    {
      rNp self = this;
      if ((samlElement == null) || (assertionCount == 0))
        throw new kX(30408710, "Data is not loaded");
      if ((index < 0) || (index >= assertionCount))
        kB.X(index, "Assertion index is out of bounds");
      SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
      if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
      {
        if ((adviceIndex < 0) || (adviceIndex >= (int)((assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice.AssertionCount)))
          kB.X(adviceIndex, "Advice assertion index is out of bounds");
        assertion = (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice[adviceIndex];
        self.ProcessAssertion(assertion);
      }
    }
  }
}
