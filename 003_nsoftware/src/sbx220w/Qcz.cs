/*
 * Parses one SAML message, given as text, a stream, a byte array or a file, and keeps what it
 * reads in fields that the External methods return. PF drives the work. When useBinding is on, it
 * first detects a redirect, POST or SOAP binding and unwraps the message or artifact from it. It
 * then parses the XML, picks a request or status-response element, reads it once without and once
 * with the signature handler, and copies its contents through LoadHeader and LoadMessage.
 * Assertions found in a Response or in Evidence stay in a list that Pw and H expand one at a time
 * into the assertion fields. Settings such as the decryption certificate, signature validation,
 * binding use and validation moment must be set before PF, because PF reads them when it builds
 * its handlers.
 */
using System;

namespace sbx220w
{
    /// <summary>
    /// Fields under Internal hold the state of the most recent load. Methods under External read
    /// that state, or set the options that the next load uses.
    /// </summary>
    public class Qcz:QTx
    {
        #region Internal

        /// <summary>
        /// Set only when the constructor's owner argument is a QTD. While it is null,
        /// HandleSignatureFound and HandleSignatureValidated forward nothing and leave the
        /// library's flags as they were.
        /// </summary>
        protected QTD owner;
        /// <summary>
        /// Receives the certificate validity, reason and validation log from a message's signature
        /// handler in LoadMessage. Many External getters and setters, and the names that km and z
        /// accept, are routed through it.
        /// </summary>
        protected QnD certHandler;
        /// <summary>
        /// The text most recently passed to PF, kept unchanged. Binding detection and the
        /// non-binding body both start from this value.
        /// </summary>
        protected string inputData;

        /// <summary>
        /// Detect info from the binding that matched. PF sets it to an empty string when useBinding
        /// is off.
        /// </summary>
        protected string bindingInfo;
        /// <summary>
        /// Holds Qar.IG of the detected data type in binding mode, and 0 when no binding is used.
        /// </summary>
        protected int dataType;
        /// <summary>
        /// Holds the UTF-8 bytes of the unwrapped message XML, the raw artifact bytes, or the UTF-8
        /// bytes of the input when no binding is used. km returns this as text for the name "Body".
        /// </summary>
        protected byte[] bodyBytes;
        /// <summary>
        /// Created anew on each PF. It is released at the start of the next load, when loading
        /// fails, and in Lu.
        /// </summary>
        protected SBXMLCore.TElXMLDOMDocument document;
        /// <summary>
        /// The request or status-response element of the last successful load. While it is null,
        /// for example after an artifact load or a failed load, Pw and H throw "Data is not
        /// loaded".
        /// </summary>
        protected SBXMLSAMLCore.TElSAMLElement samlElement;
        /// <summary>
        /// Comes from a Response or from the Evidence of an AuthzDecisionQuery. PF sets it to null
        /// on each load, and only LoadAssertionList fills it.
        /// </summary>
        protected System.Collections.ArrayList assertions;
        /// <summary>
        /// Rebuilt on every PF and given the decryption certificate when one is set. Every call
        /// that reads IDs, subjects, attributes or status receives it, and ProcessAssertion
        /// decrypts encrypted assertions through it.
        /// </summary>
        protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler;
        /// <summary>
        /// Created only when validateSignatures is true. It is attached to samlElement only for the
        /// second parse in PF, so only LoadMessage sees its results.
        /// </summary>
        protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler;
        protected string inResponseTo;
        protected string destination;
        protected string rootName;
        /// <summary>
        /// Is 0 until LoadMessage recognizes the element, and it stays 0 after an artifact load.
        /// Values 1 to 10 follow the order of the request checks in LoadMessage, and 11 stands for
        /// every status response.
        /// </summary>
        protected int messageKind;

        protected QTp subjectConfirmations;

        /// <summary>
        /// The constructor points each field ending in Ref at the same object as its partner field.
        /// The getter therefore returns the live collection that the Load methods clear and refill,
        /// and the next load or Pw call changes what an earlier caller holds.
        /// </summary>
        protected QTp subjectConfirmationsRef;

        protected QcD issuer;

        protected Qnc signingCertificate;

        protected Qcp manageNameIDRequest;

        protected QTp assertionSubjectConfirmations;

        protected QTp assertionSubjectConfirmationsRef;

        protected QcD assertionSubject;

        protected string issueInstant;

        protected QTs assertionConditions;

        protected QTs assertionConditionsRef;

        protected QcD subject;

        protected QTQ assertionIDRequest;

        protected string consent;

        protected string version;

        protected QTU queryAttributes;

        protected QTU queryAttributesRef;

        protected QTK assertionStatements;

        protected QTK assertionStatementsRef;

        protected QTs authnRequestConditions;

        protected QTs authnRequestConditionsRef;

        protected QTn logoutRequest;

        protected string id;

        /// <summary>
        /// Defaults to true in the constructor. PF reads it at the start of a load to decide
        /// whether to build signatureHandler.
        /// </summary>
        protected bool validateSignatures;

        protected QcH authnQuery;

        protected string resolvedArtifact;

        /// <summary>
        /// Holds Qar.IP of the binding kind that was found (8 redirect, 16 POST, 2 SOAP), or 0 when
        /// useBinding is off.
        /// </summary>
        protected int bindingType;

        protected Qcm nameIDMappingRequest;

        /// <summary>
        /// LoadHeader sets it from the first parse, and LoadMessage sets it again from the second
        /// parse.
        /// </summary>
        protected bool signed;

        protected QTy authzDecisionQuery;

        protected Qca artifact;

        protected Qcs status;

        protected Qcx authnRequest;

        protected Qci assertionInfo;

        protected int assertionCount;

        protected Qnc decryptionCertificate;

        protected QTU assertionAttributes;

        protected QTU assertionAttributesRef;

        protected QcD assertionIssuer;

        protected QTH idpEntries;

        protected QTH idpEntriesRef;

        /// <summary>
        /// Defaults to false. When it is false, PF treats the input as raw XML and never tries
        /// binding detection.
        /// </summary>
        protected bool useBinding;

        protected Qnc bindingCertificate;

        protected QTO redirectBinding;

        protected QTG postBinding;

        /// <summary>
        /// PF resets it to 0. It is overwritten only when the message carries a handler. Because
        /// svInvalid also maps to 0, a 0 after a load can mean either case.
        /// </summary>
        protected int signatureValidationResult;

        /// <summary>
        /// Passed to the signature handler as ValidationMoment only when zE.Q returns false for it.
        /// The constructor sets it from zE.M(), and Pq replaces it.
        /// </summary>
        protected DateTime validationMoment;

        /// <summary>
        /// Maps the library's detailed validity to the integer codes stored in
        /// signatureValidationResult and in assertion info. Invalid gives 0, error 1, signer not
        /// found 2, handler not available 3, unsupported 4 and valid 5. Any other enum value falls
        /// to 1, the same as svError.
        /// </summary>
        protected int MapSignatureValidity(SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
        {
            switch (validity)
            {
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svInvalid: { return 0; }
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svSignerNotFound: { return 2; }
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svHandlerNotAvailable: { return 3; }
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svUnsupported: { return 4; }
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svError: { return 1; }
                case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.svValid: { return 5; }
                default: { return 1; }
            }
        }

        /// <summary>
        /// Fills subjectId and confirmations from a subject element. LoadAssertion uses it for the
        /// assertion subject, and LoadMessage uses it for query and AuthnRequest subjects.
        /// </summary>
        protected void LoadSubject(SBXMLSAMLCore.TElSAMLSubjectElement subjectElement, QcD subjectId, QTp confirmations)
        {
            subjectId.l();
            confirmations.Clear();
            // The reset runs before this check, so a missing subject leaves no confirmations
            // behind from an earlier load.
            if (subjectElement == null) return;
            subjectId.Q(subjectElement.ID, encryptionHandler);
            // The loop runs inclusively to count minus 1. With a count of 3 it visits indexes 0, 1
            // and 2, and with a count of 0, last is -1 and the body never runs.
            int last = subjectElement.SubjectConfirmationCount - 1;
            for (int index = 0; index <= last; index++)
            {
                Qcb confirmation = new Qcb();
                try
                {
                    // Each child is cast to a subject confirmation element. A child of any other
                    // type raises InvalidCastException and aborts the load.
                    confirmation.O(((SBXMLSAMLCore.TElSAMLSubjectConfirmationElement)subjectElement[index]), encryptionHandler);
                    confirmations.Add(confirmation);
                }
                finally
                {
                    // The finally block runs whether or not O throws. The local then takes
                    // whatever zE.J leaves in temp, after the object has already been handed to
                    // Add.
                    Object temp = confirmation;
                    zE.J(ref temp);
                    confirmation = (Qcb)temp;
                }
            }
        }

        /// <summary>
        /// Points assertions at the list of a Response or an Evidence element. Any other element
        /// throws zi 30408709 "Invalid input data".
        /// </summary>
        protected void LoadAssertionList(SBXMLSAMLCore.TElSAMLElement element)
        {
            if (element is SBXMLSAMLProtocol.TElSAMLResponseElement) assertions = ((SBXMLSAMLProtocol.TElSAMLResponseElement)element).GetAssertions();
            else if (element is SBXMLSAMLCore.TElSAMLEvidenceElement) assertions = ((SBXMLSAMLCore.TElSAMLEvidenceElement)element).GetAssertions();
            else throw new zi(30408709, "Invalid input data");
            // Pw and H use this count both as the loaded check and as the upper index bound.
            assertionCount = assertions.Count;
        }

        /// <summary>
        /// Copies one plain or decrypted assertion into assertionInfo and the assertion-level
        /// collections. ProcessAssertion clears those collections before it calls this method.
        /// </summary>
        protected void LoadAssertion(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
        {
            assertionInfo.Z(assertion.Signed);
            // Signature details are present only when a handler is attached to the assertion.
            // Otherwise assertionInfo keeps the values it had after being reset in
            // ProcessAssertion.
            if (assertion.Handler != null)
            {
                assertionInfo.CD(MapSignatureValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).ValidateSignatureDetailedResult));
                assertionInfo.CF(QOG.d(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).CertValidity));
                assertionInfo.CH(QOG.C(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).CertValidityReason));
                assertionInfo.Cy(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).ValidationLog);
                // Ps replaces signingCertificate, so after Pw or H, S() returns the assertion's
                // signer instead of the message's signer.
                Ps(((SBXMLSAMLCore.TElSAMLSignatureHandler)assertion.Handler).Certificate);
            }
            assertionInfo.CQ(assertion.Version);
            assertionInfo.CK(assertion.ID);
            // Timestamps pass through zE.M before they are stored, the same way as the message
            // IssueInstant.
            assertionInfo.Co(zE.M(assertion.IssueInstant));
            // Conditions are optional, so their times are read only when the element is present.
            if (assertion.Conditions != null)
            {
                assertionInfo.CL(zE.M(assertion.Conditions.NotBefore));
                assertionInfo.Cm(zE.M(assertion.Conditions.NotOnOrAfter));
            }
            // The issuer is cast to TElSAMLID. An issuer of any other type throws
            // InvalidCastException.
            assertionIssuer.Q(((SBXMLSAMLCore.TElSAMLID)assertion.Issuer), encryptionHandler);
            LoadSubject(assertion.Subject, assertionSubject, assertionSubjectConfirmations);
            // Runs even when Conditions is null, because LoadConditions clears its target before
            // its own null check.
            LoadConditions(assertion.Conditions, this.assertionConditions);
            // The value passed starts at 0 and is replaced by Advice.AssertionCount only when
            // Advice exists. For example, an assertion with two advice assertions passes 2, and H
            // then accepts advice indexes 0 and 1.
            assertionInfo.CX(0);
            if (assertion.Advice != null) assertionInfo.CX(assertion.Advice.AssertionCount);
            // Every statement becomes a Qcv in assertionStatements, whatever its kind. Only
            // statements for which VX() returns 1 also feed assertionAttributes.
            int lastStatement = assertion.StatementCount - 1;
            for (int statementIndex = 0; statementIndex <= lastStatement; statementIndex++)
            {
                Qcv statementInfo = new Qcv();
                SBXMLSAMLCore.TElSAMLStatementAbstractType statement;
                SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement;
                int lastAttribute, attributeIndex;
                SBXMLSAMLCore.TElSAMLAttributeElement attributeElement;
                QcJ attribute;
                Object temp;
                try
                {
                    statement = assertion[statementIndex];
                    statementInfo.Q(statement, encryptionHandler);
                    assertionStatements.Add(statementInfo);
                    // In this branch the statement must really be a
                    // TElSAMLAttributeStatementElement. Otherwise the cast on the next line
                    // throws.
                    if (statementInfo.VX() == 1)
                    {
                        attributeStatement = (SBXMLSAMLCore.TElSAMLAttributeStatementElement)statement;
                        // The text is set to an empty string first, and then each attribute's p()
                        // value is appended with CR LF. For attribute values "a" and "b", the
                        // final text is "a\r\nb\r\n".
                        statementInfo.Z("");
                        lastAttribute = attributeStatement.AttributeCount - 1;
                        for (attributeIndex = 0; attributeIndex <= lastAttribute; attributeIndex++)
                        {
                            attributeElement = (SBXMLSAMLCore.TElSAMLAttributeElement)attributeStatement[attributeIndex];
                            attribute = new QcJ();
                            try
                            {
                                // The statement index is passed to each attribute. Attributes from
                                // statement 0 and statement 2 then stay distinguishable in the
                                // flat assertionAttributes list.
                                attribute.J(statementIndex);
                                attribute.Q(attributeElement, encryptionHandler);
                                assertionAttributes.Add(attribute);
                                statementInfo.Z(statementInfo.Vu() + attribute.p() + "\r\n");
                            }
                            finally
                            {
                                temp = attribute;
                                zE.J(ref temp);
                                attribute = (QcJ)temp;
                            }
                        }
                    }
                }
                finally
                {
                    // Runs after each statement, even when reading it or one of its attributes
                    // throws. The exception still reaches the caller.
                    temp = statementInfo;
                    zE.J(ref temp);
                    statementInfo = (Qcv)temp;
                }
            }
        }

        /// <summary>
        /// Rebuilds entries from an IDP list. A null list leaves entries empty.
        /// </summary>
        protected void LoadIDPList(SBXMLSAMLProtocol.TElSAMLIDPListElement idpList, QTH entries)
        {
            entries.Clear();
            if (idpList == null) return;
            int last = idpList.IDPEntryCount - 1;
            for (int index = 0; index <= last; index++)
            {
                QcE entry = new QcE();
                try
                {
                    entry.V(idpList[index]);
                    entries.Add(entry);
                }
                finally
                {
                    Object temp = entry;
                    zE.J(ref temp);
                    entry = (QcE)temp;
                }
            }
        }

        /// <summary>
        /// Rebuilds target from a conditions element. A null element leaves the target empty, which
        /// LoadAssertion and the AuthnRequest branch of LoadMessage rely on.
        /// </summary>
        protected void LoadConditions(SBXMLSAMLCore.TElSAMLConditionsElement conditions, QTs target)
        {
            target.Clear();
            if (conditions == null) return;
            int last = conditions.ConditionCount - 1;
            for (int index = 0; index <= last; index++)
            {
                QcL condition = new QcL();
                try
                {
                    // Each condition is passed without a cast, so QcL.Q receives whatever type the
                    // library returns for that index.
                    condition.Q(conditions[index]);
                    target.Add(condition);
                }
                finally
                {
                    Object temp = condition;
                    zE.J(ref temp);
                    condition = (QcL)temp;
                }
            }
        }

        /// <summary>
        /// Reads the common header fields from the first parse, done without the signature handler.
        /// LoadMessage later writes the same fields again. If the second parse throws, the values
        /// from this pass remain set.
        /// </summary>
        protected void LoadHeader(SBXMLSAMLCore.TElSAMLElement element)
        {
            if (element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
            {
                SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)element;
                signed = request.Signed;
                consent = request.Consent;
                destination = request.Destination;
                id = request.ID;
                issueInstant = zE.M(request.IssueInstant);
                version = request.Version;
                // Only this call receives encryptionHandler. The other header values are copied as
                // plain strings or flags.
                issuer.Q(((SBXMLSAMLCore.TElSAMLID)request.Issuer), encryptionHandler);
            }
            else if (element is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
            {
                SBXMLSAMLProtocol.TElSAMLStatusResponseType response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)element;
                signed = response.Signed;
                consent = response.Consent;
                destination = response.Destination;
                id = response.ID;
                issueInstant = zE.M(response.IssueInstant);
                version = response.Version;
                // Only status responses carry InResponseTo, so the request branch above leaves
                // this field untouched.
                inResponseTo = response.InResponseTo;
                issuer.Q(((SBXMLSAMLCore.TElSAMLID)response.Issuer), encryptionHandler);
            }
            else throw new zi(30408709, "Invalid input data");
        }

        /// <summary>
        /// Copies the full message from the second parse, done with the signature handler when
        /// validation is on. It also sets messageKind and fills the part-specific objects, and it
        /// throws zi 30408709 for an element it does not handle.
        /// </summary>
        protected void LoadMessage(SBXMLSAMLCore.TElSAMLElement element)
        {
            if (element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
            {
                SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)element;
                signed = request.Signed;
                if (request.Handler != null)
                {
                    // The results read here belong to the message's own signature. Assertion
                    // signatures are read later in LoadAssertion.
                    signatureValidationResult = MapSignatureValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).ValidateSignatureDetailedResult);
                    certHandler.YY(QOG.d(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).CertValidity));
                    certHandler.Yd(QOG.C(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).CertValidityReason));
                    certHandler.YI(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).ValidationLog);
                    // The message signer's certificate is recorded here. A later Pw or H call may
                    // replace it.
                    Ps(((SBXMLSAMLCore.TElSAMLSignatureHandler)request.Handler).Certificate);
                }
                consent = request.Consent;
                destination = request.Destination;
                id = request.ID;
                issueInstant = zE.M(request.IssueInstant);
                version = request.Version;
                issuer.Q(((SBXMLSAMLCore.TElSAMLID)request.Issuer), encryptionHandler);
                // The checks run in order, and the first match wins. An element that is also an
                // instance of an earlier type in this chain receives that earlier kind.
                if (element is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)
                {
                    messageKind = 1;
                    // Kind 1 loads no subject, so the subject fields keep their values from
                    // whatever filled them before.
                    assertionIDRequest.R(((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)element));
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)
                {
                    messageKind = 2;
                    LoadSubject(((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)element).Subject, subject, subjectConfirmations);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)
                {
                    messageKind = 3;
                    SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query = (SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)element;
                    LoadSubject(query.Subject, subject, subjectConfirmations);
                    authnQuery.Q(query);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)
                {
                    messageKind = 4;
                    SBXMLSAMLProtocol.TElSAMLAttributeQueryElement query = (SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)element;
                    LoadSubject(query.Subject, subject, subjectConfirmations);
                    // Cleared before the loop, so an attribute query with no attributes leaves the
                    // collection empty.
                    queryAttributes.Clear();
                    int last = query.AttributeCount - 1;
                    for (int index = 0; index <= last; index++)
                    {
                        QcJ attribute = new QcJ();
                        try
                        {
                            attribute.Q(((SBXMLSAMLCore.TElSAMLAttributeElement)query[index]), encryptionHandler);
                            queryAttributes.Add(attribute);
                        }
                        finally
                        {
                            Object temp = attribute;
                            zE.J(ref temp);
                            attribute = (QcJ)temp;
                        }
                    }
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
                {
                    messageKind = 5;
                    SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement query = (SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)element;
                    LoadSubject(query.Subject, subject, subjectConfirmations);
                    authzDecisionQuery.M(query);
                    // Evidence is the only source of assertions for a decision query, so Pw and H
                    // work on it here just as on a Response. Evidence is optional.
                    if (query.Evidence != null) LoadAssertionList(query.Evidence);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
                {
                    // Kind 6 fills the subject, the AuthnRequest conditions, the IDP entries and
                    // authnRequest, in that order.
                    messageKind = 6;
                    SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authn = (SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)element;
                    LoadSubject(authn.Subject, subject, subjectConfirmations);
                    // LoadConditions clears authnRequestConditions first, so an AuthnRequest
                    // without Conditions leaves it empty.
                    LoadConditions(authn.Conditions, authnRequestConditions);
                    // Scoping is optional. Without it the IDP entry list is cleared, so nothing from
                    // an earlier load remains in it.
                    if (authn.Scoping != null) LoadIDPList(authn.Scoping.IDPList, idpEntries);
                    else idpEntries.Clear();
                    // Runs after subject, conditions and scoping are loaded. A failure in any of
                    // those skips this call.
                    authnRequest.f(authn);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)
                {
                    messageKind = 7;
                    manageNameIDRequest.f(((SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)element), encryptionHandler);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
                {
                    messageKind = 8;
                    logoutRequest.H(((SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)element), encryptionHandler);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)
                {
                    messageKind = 9;
                    nameIDMappingRequest.LD(((SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)element), encryptionHandler);
                }
                else if (element is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
                {
                    messageKind = 10;
                    // The artifact string is copied as is. No resolution or parsing happens here.
                    resolvedArtifact = ((SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)element).Artifact;
                }
                else throw new zi(30408709, "Invalid input data");
            }
            else if (element is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
            {
                // Every status response type shares kind 11. Rendering its contents depends on
                // status and on the assertion list.
                messageKind = 11;
                SBXMLSAMLProtocol.TElSAMLStatusResponseType response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)element;
                signed = response.Signed;
                if (response.Handler != null)
                {
                    signatureValidationResult = MapSignatureValidity(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).ValidateSignatureDetailedResult);
                    certHandler.YY(QOG.d(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).CertValidity));
                    certHandler.Yd(QOG.C(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).CertValidityReason));
                    certHandler.YI(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).ValidationLog);
                    Ps(((SBXMLSAMLCore.TElSAMLSignatureHandler)response.Handler).Certificate);
                }
                consent = response.Consent;
                destination = response.Destination;
                id = response.ID;
                issueInstant = zE.M(response.IssueInstant);
                version = response.Version;
                inResponseTo = response.InResponseTo;
                issuer.Q(((SBXMLSAMLCore.TElSAMLID)response.Issuer), encryptionHandler);
                // Status is read for every status response, with encryptionHandler passed in.
                status.LD(response, encryptionHandler);
                // Only a plain Response loads assertions. For LogoutResponse and the other
                // response types, assertions stays null and assertionCount stays 0, as PF left
                // them.
                if (element is SBXMLSAMLProtocol.TElSAMLResponseElement) LoadAssertionList(element);
            }
            else throw new zi(30408709, "Invalid input data");
        }

        /// <summary>
        /// Resets every assertion-level output, decrypts the assertion if needed, then records its
        /// reference kind and loads its contents. With a null assertion, as Pw can pass, only the
        /// reset runs.
        /// </summary>
        protected void ProcessAssertion(SBXMLSAMLCore.TElSAMLAssertionType assertion)
        {
            assertionInfo.n();
            assertionIssuer.l();
            assertionSubject.l();
            assertionSubjectConfirmations.Clear();
            assertionConditions.Clear();
            assertionStatements.Clear();
            assertionAttributes.Clear();
            // Decryption happens in place before the type checks. The encrypted text is stored
            // first, and encryptionHandler carries the decryption certificate set before PF.
            if (assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
            {
                assertionInfo.CA(((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)assertion).EncryptedElement.TextValue);
                ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)assertion).EncryptedElement.Handler = encryptionHandler;
                ((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)assertion).Decrypt();
            }
            // Reference assertions pass 0 for an ID reference or 1 for a URI reference, together
            // with the reference value. No assertion content is loaded for them.
            if (assertion is SBXMLSAMLCore.TElSAMLAssertionIDRefElement)
            {
                assertionInfo.CC(0);
                assertionInfo.Cb(((SBXMLSAMLCore.TElSAMLAssertionIDRefElement)assertion).Value);
            }
            else if (assertion is SBXMLSAMLCore.TElSAMLAssertionURIRefElement)
            {
                assertionInfo.CC(1);
                assertionInfo.CU(((SBXMLSAMLCore.TElSAMLAssertionURIRefElement)assertion).Value);
            }
            else if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                // The value 3 is passed only for an encrypted assertion that is also a
                // TElSAMLAssertionElement. Plain assertions pass 2.
                if (assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement) assertionInfo.CC(3);
                else assertionInfo.CC(2);
                LoadAssertion(((SBXMLSAMLCore.TElSAMLAssertionElement)assertion));
            }
        }

        /// <summary>
        /// PF calls BeginValidation before its try block and calls EndValidation in the finally
        /// block around document parsing.
        /// </summary>
        protected void BeginValidation() { certHandler.O(); }

        protected void EndValidation() { certHandler.IT(); }

        /// <summary>
        /// Attached to signatureHandler in PF. It hands each validator to certHandler before the
        /// library uses it.
        /// </summary>
        protected void HandleValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
        {
            certHandler.b(validator);
            certHandler.d().H(validator);
        }

        /// <summary>
        /// Runs after a chain validation completes. Only the validator is passed on; the validity
        /// and reason arguments are not used here.
        /// </summary>
        protected void HandleValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) { certHandler.d().U(validator); }

        /// <summary>
        /// Lets the owner decide, per signature, whether to validate the signature and the chain.
        /// When owner is null, the flags keep the values the library supplied.
        /// </summary>
        protected void HandleSignatureFound(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool validateChain)
        {
            if (owner != null)
            {
                // Each ref flag is wrapped in a one-element array so FireSignatureFound can change
                // it. The possibly changed values are read back into the ref parameters
                // afterwards.
                bool[] validateSignatureRef = new bool[]{validateSignature};
                bool[] validateChainRef = new bool[]{validateChain};
                owner.FireSignatureFound(issuerRDN, serialNumber, subjectKeyID, certFound, validateSignatureRef, validateChainRef);
                validateSignature = validateSignatureRef[0];
                validateChain = validateChainRef[0];
            }
        }

        /// <summary>
        /// Forwards the raw validation result to the owner, when one is set, without mapping it.
        /// </summary>
        protected void HandleSignatureValidated(object sender, String issuerRDN, byte[] serialNumber, byte[] subjectKeyID, Int32 validationResult) 
        {
            if (owner != null) owner.FireSignatureValidated(issuerRDN, serialNumber, subjectKeyID, validationResult);
        }

        #endregion

        #region External

        /// <summary>
        /// Getters return the fields filled by the last PF or Pw. The collection getters return the
        /// live objects described at the Ref fields.
        /// </summary>
        public QTp Q() { return subjectConfirmationsRef; }

        /// <summary>
        /// Subject, issuer and assertion-subject values are returned as the ToString of the objects
        /// filled through Q.
        /// </summary>
        public string U() { return subject.ToString(); }

        public string K() { return inResponseTo; }

        public string b() { return destination; }

        public string E() { return rootName; }

        public string n() { return issuer.ToString(); }

        public Qnc S() { return signingCertificate; }

        public Qcp R() { return manageNameIDRequest; }

        public QTp p() { return assertionSubjectConfirmationsRef; }

        public string V() { return assertionSubject.ToString(); }

        public string J() { return issueInstant; }

        public QTs g() { return assertionConditionsRef; }

        public QTQ t() { return assertionIDRequest; }

        public string Z() { return this.consent; }

        public string CH() { return version; }

        public QTU CC() { return queryAttributesRef; }

        public QTK Co() { return assertionStatementsRef; }

        public QTs CF() { return authnRequestConditionsRef; }

        public QTn CQ() { return logoutRequest; }

        public string CU() { return id; }

        public bool CL() { return validateSignatures; }

        public QcH CX() { return authnQuery; }

        public string CK() { return resolvedArtifact; }

        public int CD() { return bindingType; }

        public Qcm Cb() { return nameIDMappingRequest; }

        public bool CA() { return signed; }

        public QTy Cm() { return authzDecisionQuery; }

        public Qca Cy() { return artifact; }

        public Qcs CE() { return status; }

        public Qcx CI() { return authnRequest; }

        public Qci Cn() { return assertionInfo; }

        public int CS() { return assertionCount; }

        public Qnc CR() { return decryptionCertificate; }

        public QTU Cp() { return assertionAttributesRef; }

        public string Cw() { return assertionIssuer.ToString(); }

        public QTH CV() { return idpEntriesRef; }

        public bool CJ() { return useBinding; }

        public Qnc Cg() { return bindingCertificate; }

        public QTO Ct() { return redirectBinding; }

        public QTG CZ() { return postBinding; }

        public int oH() { return messageKind; }

        /// <summary>
        /// These getters read straight from certHandler, so they reflect the state after the last
        /// validation run rather than a copy taken at load time.
        /// </summary>
        public int oC() { return certHandler.UG(); }

        public int oo() { return certHandler.Up(); }

        public int oF() { return signatureValidationResult; }

        public String oQ() { return certHandler.UL(); }

        public Dv oU() { return certHandler.UO(); }

        public Db oL() { return certHandler.Uk(); }

        public zQ oX() { return certHandler.UQ(); }

        public QnT oK() { return certHandler.n(); }

        /// <summary>
        /// Setters such as this one forward to certHandler and affect only later loads, because PF
        /// reads certHandler when it configures the signature handler.
        /// </summary>
        public void K(QnT value) { certHandler.J(value); }

        public QnT oD() { return certHandler.a(); }

        public void d(QnT value) { certHandler.p(value); }

        public QnT ob() { return certHandler.x(); }

        public void PA(QnT value) { certHandler.l(value); }

        public Qnv oA() { return certHandler.Y(); }
        
        public void PP(Qnv value) { certHandler.n(value); }

        public QnH om() { return certHandler.V(); }

        public void PV(QnH value) { certHandler.E(value); }

        /// <summary>
        /// The stored DateTime is exposed as text through zE.M, and Pq converts text back through
        /// zE.i.
        /// </summary>
        public string oy() { return zE.M(validationMoment); }

        public void Pq(string value) { validationMoment = zE.i(value); }

        /// <summary>
        /// Returns the same certHandler.Uj value that PF assigns to the signature handler's
        /// OfflineMode.
        /// </summary>
        public bool oE() { return certHandler.Uj(); }

        public void Po(bool value) { certHandler.H(value); }

        public bool oI() { return certHandler.UU(); }

        public void Ph(bool value) { certHandler.YO(value); }

        /// <summary>
        /// First hands the current binding certificate to zE.J and stores the result. When value is
        /// not null, a new Qnc is then filled from value through ko. With null, the field keeps
        /// whatever zE.J left in it.
        /// </summary>
        public void PN(Qnc value) { Object temp = bindingCertificate; zE.J(ref temp); bindingCertificate = (Qnc)temp; if (value != null) { bindingCertificate = new Qnc(); bindingCertificate.ko((zs)value); } }
                        
        public void PT(bool value) { useBinding = value; }

        public void Pb(bool value) { validateSignatures = value; }

        /// <summary>
        /// Follows the same pattern as PN. PF reads decryptionCertificate.A when it creates the
        /// encryption handler, so this must be called before loading.
        /// </summary>
        public void Pm(Qnc value) { Object temp = decryptionCertificate; zE.J(ref temp); decryptionCertificate = (Qnc)temp; if (value != null) { decryptionCertificate = new Qnc(); decryptionCertificate.ko((zs)value); } }
                        
        /// <summary>
        /// Fills signingCertificate by cloning the library certificate into a new Qnc's A. PF calls
        /// it with null to reset the field before each load.
        /// </summary>
        public void Ps(SBX509.TElX509Certificate value) { Object temp = signingCertificate; zE.J(ref temp); signingCertificate = (Qnc)temp; if (value != null) { signingCertificate = new Qnc(); value.Clone((SBX509.TElX509Certificate)signingCertificate.A, false); } }

        /// <summary>
        /// Resolves named settings. Names that certHandler.LL accepts go to certHandler, "Body"
        /// (compared through zE.K) returns bodyBytes decoded from UTF-8 and passed through Ly().LB,
        /// and all other names go to the base class.
        /// </summary>
        protected override string km(string name)
        {
            if (certHandler.LL(name)) return certHandler.LI(name);
            else if (zE.K(name, "Body")) return Ly().LB(SBStrUtils.__Global.UTF8ToStr(bodyBytes));
            else return base.km(name);

        }

        /// <summary>
        /// Writes named settings, routing certHandler names to it and all others to the base class.
        /// "Body" has no special case here.
        /// </summary>
        protected override void z(string name, string value)
        {
            if (certHandler.LL(name)) certHandler.kh(name, value);
            else base.z(name, value);
        }

        /// <summary>
        /// Sets every field to its starting value, creates the part objects and the collections,
        /// and runs the library initialization calls at the end.
        /// </summary>
        public Qcz(object owner, object context)
            : base(owner, context)
        {
            // A non-QTD owner is still passed to the base constructor but is not kept here, so
            // signature events are not forwarded for it.
            if (owner is QTD)
                this.owner = (QTD)owner;
            certHandler = new QnD();
            inResponseTo = "";
            destination = "";
            rootName = "";
            issuer = new QcD();
            signingCertificate = null;
            manageNameIDRequest = new Qcp();
            assertionSubjectConfirmations = new QTp();
            // Aliasing is set up here once. Because no code in this class assigns to the
            // collection fields apart from Lu, getters keep returning the same objects across
            // loads.
            assertionSubjectConfirmationsRef = assertionSubjectConfirmations;
            assertionSubject = new QcD();
            issueInstant = "";
            assertionConditions = new QTs();
            assertionConditionsRef = assertionConditions;
            subject = new QcD();
            assertionIDRequest = new QTQ();
            consent = "";
            version = "";
            queryAttributes = new QTU();
            queryAttributesRef = queryAttributes;
            assertionStatements = new QTK();
            assertionStatementsRef = assertionStatements;
            authnRequestConditions = new QTs();
            authnRequestConditionsRef = authnRequestConditions;
            logoutRequest = new QTn();
            id = "";
            // Signatures are validated unless Pb(false) is called before PF.
            validateSignatures = true;
            authnQuery = new QcH();
            resolvedArtifact = "";
            nameIDMappingRequest = new Qcm();
            signed = false;
            authzDecisionQuery = new QTy();
            artifact = new Qca();
            subjectConfirmations = new QTp();
            subjectConfirmationsRef = subjectConfirmations;
            status = new Qcs();
            authnRequest = new Qcx();
            assertionInfo = new Qci();
            assertionCount = 0;
            decryptionCertificate = null;
            assertionAttributes = new QTU();
            assertionAttributesRef = assertionAttributes;
            assertionIssuer = new QcD();
            idpEntries = new QTH();
            idpEntriesRef = idpEntries;
            useBinding = false;
            bindingCertificate = null;
            redirectBinding = new QTO();
            postBinding = new QTG();
            signatureValidationResult = 0;
            fgz = "";
            encryptionHandler = null;
            signatureHandler = null;
            document = null;
            samlElement = null;
            // The starting validationMoment comes from zE.M(). PF uses it only when zE.Q returns
            // false for it.
            validationMoment = zE.M();
            // Library initialization runs before any SAML object is created by PF.
            SBXMLSAMLCore.__Global.Initialize();
            QOy.f().Q();
        }

        /// <summary>
        /// Hands every owned part, handler, element and certificate to zE.J and stores the result,
        /// then calls the base Lu last.
        /// </summary>
        public override void Lu()
        {
            Object temp = postBinding; zE.J(ref temp); postBinding = (QTG)temp;
            temp = redirectBinding; zE.J(ref temp); redirectBinding = (QTO)temp;
            temp = issuer; zE.J(ref temp); issuer = (QcD)temp;
            temp = signingCertificate; zE.J(ref temp); signingCertificate = (Qnc)temp;
            temp = manageNameIDRequest; zE.J(ref temp); manageNameIDRequest = (Qcp)temp;
            temp = assertionSubjectConfirmations; zE.J(ref temp); assertionSubjectConfirmations = (QTp)temp;
            temp = assertionSubject; zE.J(ref temp); assertionSubject = (QcD)temp;
            temp = assertionConditions; zE.J(ref temp); assertionConditions = (QTs)temp;
            temp = assertionIDRequest; zE.J(ref temp); assertionIDRequest = (QTQ)temp;
            temp = queryAttributes; zE.J(ref temp); queryAttributes = (QTU)temp;
            temp = assertionStatements; zE.J(ref temp); assertionStatements = (QTK)temp;
            temp = authnRequestConditions; zE.J(ref temp); authnRequestConditions = (QTs)temp;
            temp = logoutRequest; zE.J(ref temp); logoutRequest = (QTn)temp;
            temp = authnQuery; zE.J(ref temp); authnQuery = (QcH)temp;
            temp = nameIDMappingRequest; zE.J(ref temp); nameIDMappingRequest = (Qcm)temp;
            temp = authzDecisionQuery; zE.J(ref temp); authzDecisionQuery = (QTy)temp;
            temp = artifact; zE.J(ref temp); artifact = (Qca)temp;
            temp = status; zE.J(ref temp); status = (Qcs)temp;
            temp = authnRequest; zE.J(ref temp); authnRequest = (Qcx)temp;
            temp = assertionInfo; zE.J(ref temp); assertionInfo = (Qci)temp;
            temp = decryptionCertificate; zE.J(ref temp); decryptionCertificate = (Qnc)temp;
            temp = assertionAttributes; zE.J(ref temp); assertionAttributes = (QTU)temp;
            temp = assertionIssuer; zE.J(ref temp); assertionIssuer = (QcD)temp;
            temp = subjectConfirmations; zE.J(ref temp); subjectConfirmations = (QTp)temp;
            temp = subject; zE.J(ref temp); subject = (QcD)temp;
            temp = idpEntries; zE.J(ref temp); idpEntries = (QTH)temp;
            temp = bindingCertificate; zE.J(ref temp); bindingCertificate = (Qnc)temp;
            temp = encryptionHandler; zE.J(ref temp); encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)temp;
            temp = samlElement; zE.J(ref temp); samlElement = (SBXMLSAMLCore.TElSAMLElement)temp;
            temp = document; zE.J(ref temp); document = (SBXMLCore.TElXMLDOMDocument)temp;
            temp = signatureHandler; zE.J(ref temp); signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)temp;
            temp = certHandler; zE.J(ref temp); certHandler = (QnD)temp;
            base.Lu();
        }

        /// <summary>
        /// Reads the whole stream, decodes it as UTF-8 and passes the text to PF. The stream's
        /// position is not reset first, so reading starts wherever it currently stands.
        /// </summary>
        public void Pe(System.IO.Stream stream)
        {
            string text = "";
            byte[] data = SBStreams.__Global.StreamReadAll(stream);
            text = SBStrUtils.__Global.UTF8ToStr(data);
            PF(text);
        }

        /// <summary>
        /// Loads one message. It resets per-load results, builds the encryption and signature
        /// handlers, optionally unwraps a binding, parses the XML and runs LoadHeader and
        /// LoadMessage. Any exception is rethrown wrapped in zi.
        /// </summary>
        public void PF(string data)
        {
            string messageXml = null;
            byte[] artifactData = null;
            // These resets run before any parsing, so a failed load leaves messageKind 0, no
            // signing certificate and an empty root name.
            inputData = data;
            messageKind = 0;
            signatureValidationResult = 0;
            certHandler.YY(QOG.d(SBX509.TSBCertificateValidity.cvChainUnvalidated));
            certHandler.Yd(QOG.C(0));
            Ps(null);
            rootName = "";
            SBXMLSAMLBind.TSBSAMLDataType detectedType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
            short bindingKind = 1;
            assertionCount = 0;
            // A null list, together with a count of 0, makes Pw and H report that no data is
            // loaded until a Response or Evidence is found.
            assertions = null;
            SBXMLSAMLBind.TElSAMLBinding samlBinding = null;
            // The previous load's handlers, element and document go through zE.J and are then set
            // to null, before new ones are built.
            Object temp = encryptionHandler; zE.J(ref temp); encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)temp;
            temp = signatureHandler; zE.J(ref temp); signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)temp;
            temp = samlElement; zE.J(ref temp); samlElement = (SBXMLSAMLCore.TElSAMLElement)temp;
            temp = document; zE.J(ref temp); document = (SBXMLCore.TElXMLDOMDocument)temp;
            encryptionHandler = null;
            signatureHandler = null;
            samlElement = null;
            document = null;
            BeginValidation();
            try
            {
                // Always created, even without a decryption certificate, because Q and O calls
                // throughout the loaders receive it.
                encryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
                if (decryptionCertificate != null) ((SBXMLSAMLCore.TElSAMLEncryptionHandler)encryptionHandler).Certificate = decryptionCertificate.A;
                // ThrowExceptionOnFailure is false, so failed signatures do not abort the load.
                // Their outcome is read afterwards through MapSignatureValidity and the
                // certificate validity fields.
                if (validateSignatures)
                {
                    signatureHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).ValidateReferences = true;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).ValidateCertificate = true;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).ThrowExceptionOnFailure = false;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).OfflineMode = certHandler.Uj();
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).KnownCertStorage = certHandler.R();
                    // When zE.Q returns true for validationMoment, the handler keeps its own
                    // default moment.
                    if (!zE.Q(validationMoment)) ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).ValidationMoment = validationMoment;
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).OnValidatorPrepared += new SBXMLSAMLCore.TSBSAMLCertValidatorPreparedEvent(this.HandleValidatorPrepared);
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).OnValidatorFinished += new SBXMLSAMLCore.TSBSAMLCertValidatorFinishedEvent(this.HandleValidatorFinished);
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(this.HandleSignatureFound);
                    ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(this.HandleSignatureValidated);
                }
                // Detection order is redirect, then POST, then SOAP. The first detector that
                // returns a type other than sdtNone decides the binding.
                if (useBinding)
                {
                    string detectInfo;
                    detectedType = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(inputData, out detectInfo);
                    if (detectedType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                    {
                        samlBinding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                        bindingKind = 8;
                        ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).VerifySignatures = redirectBinding.Dy() && bindingCertificate != null;
                        if (((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).VerifySignatures) ((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).KeyMaterial = bindingCertificate.A.KeyMaterial;
                    }
                    else
                    {
                        // The POST detector takes the input as UTF-8 bytes, while the redirect and
                        // SOAP detectors take the string.
                        detectedType = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(inputData), out detectInfo);
                        if (detectedType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                        {
                            samlBinding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                            bindingKind = 16;
                            ((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).Mode = Qar.Iy(postBinding.Y());
                        }
                        else
                        {
                            detectedType = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect(inputData, out detectInfo);
                            if (detectedType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) { samlBinding = new SBXMLSAMLBind.TElSAMLSOAPBinding(); bindingKind = 2; }
                        }
                    }
                    // With useBinding on, input that no detector accepts fails here with zi
                    // 30408706 rather than being parsed as plain XML.
                    if (samlBinding == null) throw new zi(30408706, "Invalid binding type");
                    // The detected type selects the unwrap call. A request or response yields
                    // message XML, and an artifact yields raw bytes.
                    if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest) messageXml = samlBinding.LoadRequest(inputData);
                    else if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse) messageXml = samlBinding.LoadResponse(inputData);
                    else if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact) artifactData = samlBinding.LoadArtifact(inputData);
                    // Binding details read from the input are copied back into the binding parts,
                    // so Ct() and CZ() show the URL, relay state and other values of the message
                    // just loaded.
                    if (samlBinding is SBXMLSAMLBind.TElSAMLRedirectBinding)
                    {
                        redirectBinding.n(((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).URL);
                        redirectBinding.l(((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).Encoding);
                        redirectBinding.J(((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).RelayState);
                        redirectBinding.p(((SBXMLSAMLBind.TElSAMLRedirectBinding)samlBinding).SignatureAlg);
                    }
                    else if (samlBinding is SBXMLSAMLBind.TElSAMLPOSTBinding)
                    {
                        postBinding.Iw(((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).URL);
                        postBinding.Ih(((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).RelayState);
                        postBinding.Is(((SBXMLSAMLBind.TElSAMLPOSTBinding)samlBinding).Body);
                    }
                    // The kind code is 8 for redirect, 16 for POST and 2 for SOAP. It is
                    // translated through Qar before it is stored.
                    bindingType = Qar.IP(bindingKind);
                    dataType = Qar.IG(detectedType);
                    bindingInfo = detectInfo;
                    // An artifact ends the load here. No document or element is created,
                    // messageKind stays 0, and Pw and H report that no data is loaded. The
                    // artifact part is filled through IB.
                    if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
                    {
                        bodyBytes = artifactData;
                        SBXMLSAMLBind.TElSAMLArtifact loadedArtifact = new SBXMLSAMLBind.TElSAMLArtifact();
                        try
                        {
                            loadedArtifact.LoadFromBuffer(artifactData);
                            artifact.IB(loadedArtifact);
                        }
                        finally
                        {
                            temp = loadedArtifact;
                            zE.J(ref temp);
                            loadedArtifact = (SBXMLSAMLBind.TElSAMLArtifact)temp;
                        }
                        return;
                    }
                    // The unwrapped XML becomes the body that is parsed below and that km returns
                    // for "Body".
                    bodyBytes = SBStrUtils.__Global.StrToUTF8(messageXml);
                }
                else
                {
                    // Without a binding, the input itself is the XML body, and the binding type
                    // and data type are both 0.
                    bindingType = 0;
                    dataType = 0;
                    bindingInfo = "";
                    bodyBytes = SBStrUtils.__Global.StrToUTF8(inputData);
                }
                // Parsing happens inside a try whose finally calls EndValidation, so the
                // validation started by BeginValidation is closed even if parsing fails.
                document = new SBXMLCore.TElXMLDOMDocument();
                try
                {
                    System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                    try
                    {
                        int length;
                        // A null body becomes length 0 here, so only the length is guarded.
                        if (bodyBytes != null) length = bodyBytes.Length; else { length = 0; }
                        buffer.Write(bodyBytes, 0, length);
                        buffer.Position = 0;
                        document.LoadFromStream((System.IO.Stream)buffer);
                    }
                    finally
                    {
                        temp = buffer;
                        zE.J(ref temp);
                        buffer = (System.IO.MemoryStream)temp;
                    }
                    // The root's local name, without any namespace prefix, is kept for E() and is
                    // used for classification below.
                    rootName = document.DocumentElement.LocalName;
                    // Runs only without a binding, because a binding has already set the type. For
                    // example, root "AuthnQuery" becomes a request, "LogoutResponse" becomes a
                    // response, and a bare "Assertion" throws zi 30408709.
                    if (detectedType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
                        if (SBStrUtils.__Global.StringEquals(rootName, "AssertionIDRequest") ||
                            SBStrUtils.__Global.StringEquals(rootName, "SubjectQuery") ||
                            SBStrUtils.__Global.StringEquals(rootName, "AuthnQuery") ||
                            SBStrUtils.__Global.StringEquals(rootName, "AttributeQuery") ||
                            SBStrUtils.__Global.StringEquals(rootName, "AuthzDecisionQuery") ||
                            SBStrUtils.__Global.StringEquals(rootName, "AuthnRequest") ||
                            SBStrUtils.__Global.StringEquals(rootName, "ManageNameIDRequest") ||
                            SBStrUtils.__Global.StringEquals(rootName, "NameIDMappingRequest") ||
                            SBStrUtils.__Global.StringEquals(rootName, "LogoutRequest") ||
                            SBStrUtils.__Global.StringEquals(rootName, "ArtifactResolve")) detectedType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
                        else if (SBStrUtils.__Global.StringEquals(rootName, "Response") ||
                            SBStrUtils.__Global.StringEquals(rootName, "LogoutResponse") ||
                            SBStrUtils.__Global.StringEquals(rootName, "ArtifactResponse") ||
                            SBStrUtils.__Global.StringEquals(rootName, "NameIDMappingResponse")) detectedType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
                        else throw new zi(30408709, "Invalid input data");
                    // Any type other than request, artifact included, falls to the response path.
                    // Artifacts never reach this point because of the early return.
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
                    // GetInstance returning null means the root is not an element the library
                    // maps, and the load fails with "Invalid input data".
                    if (samlElement == null) throw new zi(30408709, "Invalid input data");
                    // First pass: the element is read with no handler, and LoadHeader copies the
                    // header. The handler is attached only afterwards, the element is cleared and
                    // read again, and LoadMessage then sees the validation results. Reversing this
                    // order would give LoadHeader handler results it does not read.
                    samlElement.Handler = null;
                    samlElement.LoadFromXML(document.DocumentElement);
                    LoadHeader(samlElement);
                    if (validateSignatures) samlElement.Handler = signatureHandler;
                    samlElement.Clear();
                    samlElement.LoadFromXML(document.DocumentElement);
                    LoadMessage(samlElement);
                }
                finally
                {
                    EndValidation();
                }
            }
            catch (Exception error)
            {
                // After EndValidation has run, the partly built element and document go through
                // zE.J before the original exception is rethrown inside zi. Fields set by
                // LoadHeader or LoadMessage before the failure keep their values.
                temp = samlElement;
                zE.J(ref temp);
                samlElement = (SBXMLSAMLCore.TElSAMLElement)temp;
                temp = document;
                zE.J(ref temp);
                document = (SBXMLCore.TElXMLDOMDocument)temp;
                throw new zi(error);
            }
        }

        /// <summary>
        /// Copies the bytes into a memory stream, rewinds it so Pe reads from the start, and hands
        /// the stream to zE.J afterwards, even if loading fails.
        /// </summary>
        public void Pr(byte[] data)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try
            {
                SBStreams.__Global.StreamWrite(stream, data);
                SBStreams.__Global.StreamSetPosition(stream, 0);
                Pe(stream);
            }
            finally
            {
                Object temp = stream;
                zE.J(ref temp);
                stream = (System.IO.MemoryStream)temp;
            }
        }

        /// <summary>
        /// Opens the file through zE.Gk and loads it through Pe. The stream is passed to zE.J in
        /// the finally block, whether or not loading succeeds.
        /// </summary>
        public void Pc(string fileName)
        {
            System.IO.Stream stream = zE.Gk(fileName);
            try
            {
                Pe(stream);
            }
            finally
            {
                Object temp = stream;
                zE.J(ref temp);
                stream = (System.IO.Stream)temp;
            }
        }

        /// <summary>
        /// Expands the assertion at index into the assertion fields. Data must come from a Response
        /// or Evidence; otherwise it throws zi 30408710. For example, with 3 assertions, only
        /// indexes 0 to 2 are in range.
        /// </summary>
        public void Pw(int index)
        {
            if (samlElement == null || assertionCount == 0) throw new zi(30408710, "Data is not loaded");
            if (index < 0 || index >= assertionCount) zE.J(index, "Assertion index is out of bounds");
            // The as cast yields null for a list entry that is not an assertion type.
            // ProcessAssertion then only resets the assertion fields.
            SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            ProcessAssertion(assertion);
        }

        /// <summary>
        /// Expands advice assertion adviceIndex inside assertion index. It does anything only when
        /// that entry is a TElSAMLAssertionElement, whose Advice must exist. Reference entries are
        /// ignored silently.
        /// </summary>
        public void H(int index, int adviceIndex)
        {
            if (samlElement == null || assertionCount == 0) throw new zi(30408710, "Data is not loaded");
            if (index < 0 || index >= assertionCount) zE.J(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                // The upper bound is the Advice's AssertionCount. For example, with two advice
                // assertions, valid values are 0 and 1.
                if (adviceIndex < 0 || adviceIndex >= ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice.AssertionCount) zE.J(adviceIndex, "Advice assertion index is out of bounds");
                assertion = ((SBXMLSAMLCore.TElSAMLAssertionElement)assertion).Advice[adviceIndex];
                ProcessAssertion(assertion);
            }
        }

        /// <summary>
        /// Returns the shared rp instance, which names this type and creates new instances of it.
        /// </summary>
        public override zp.GL Ly() { return rp.Instance; }

        /// <summary>
        /// The factory that Ly exposes. Lr reports the Qcz type, and kF creates a Qcz from owner
        /// and context through the public constructor.
        /// </summary>
        public class rp : QTx.rm
        {
            /// <summary>
            /// A single shared instance, created once when rp's static fields are initialized and
            /// returned by every Ly call.
            /// </summary>
            internal static readonly rp Instance = new rp();

            public rp()
            {
            }

            public override Type Lr() { return typeof(Qcz); }

            public override object kF(object owner, object context) { return new Qcz(owner, context); }
        }
        #endregion
    }
}
