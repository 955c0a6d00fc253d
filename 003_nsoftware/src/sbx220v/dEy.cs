/*
 * Builds one SAML protocol message from settings kept on this object and writes it out as XML or
 * through a SAML binding. Callers fill in the settings through the accessor methods, or by name
 * through Cw and z, and then call Jk with an output type. Jk recreates the signature and
 * encryption handlers and builds the matching request or status response, using FillSubject,
 * FillRequest and FillResponse. For a Response or an authorization decision query, iu can then add
 * assertions built by CreateAssertion and FillAssertion from the current assertion settings. Jh,
 * Jx, iw and iy serialize the result, going through SaveBinding when a binding type is set.
 */
using System;
using System.Text;
using System.IO;
using sbridge;using SBUtils;
using SBStrUtils;
using SBMath;
using SBBinaryTreeUtils;
using SBTypedList;
using System.Collections;
using System.Security.Cryptography;
#pragma warning disable 0162
#pragma warning disable 0168
#pragma warning disable 0219

namespace sbx220v
{
    /// <summary>
    /// A class the contains all additional information required to create and sign a 
    /// SAML message.
    /// </summary>
    public class dEy : dEQ
    {
        /// <summary>
        /// Set in the constructor only when the component passed in is a dEo; for any other
        /// component it stays null.
        /// </summary>
        protected dEo owner;
        /// <summary>
        /// Jk assigns request for output types 1 to 10 and response for type 11.
        /// CheckDocumentCreated, the save methods and the final step of Jk test request first.
        /// </summary>
        protected SBXMLSAMLProtocol.TElSAMLRequestAbstractType request;
        protected SBXMLSAMLProtocol.TElSAMLStatusResponseType response;
        /// <summary>
        /// Recreated on every Jk call. It is passed to the calls that fill names, subjects,
        /// attributes, statements and the specific request parts, and it becomes the Handler of
        /// encrypted assertions in CreateAssertion.
        /// </summary>
        protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler;
        /// <summary>
        /// Null until the first Jk call, which creates a TElSAMLSignatureHandler. The
        /// signature-setting accessors Jf, Jb, Ja and JD only act when this field holds that type,
        /// so anything set through them before Jk is dropped.
        /// </summary>
        protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler;
        /// <summary>
        /// Holds the ArrayList returned by GetAssertions of the current Response element or of an
        /// authorization decision query's Evidence. Jk resets it to null before building, and it
        /// stays null for the other output types, so iu, JM, JG and T throw in those cases.
        /// </summary>
        protected System.Collections.ArrayList assertions;
        /// <summary>
        /// Built by Jk only when the signing chain list has entries. The next Jk call and sG both
        /// hand it to ZS.sh.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
        protected Boolean saveAsDocument;
        protected String inResponseTo;
        /// <summary>
        /// Each collection setting comes as a pair. The field ending in List is the internal list
        /// that the constructor creates and the fill code reads. The plain field is what the getter
        /// returns: that same internal list, or null after its setter received null.
        /// </summary>
        protected dEH conditionList;
        protected dEH conditions;
        protected dGR redirectBinding;
        protected String destination;
        protected dGM assertionSubject;
        protected dEL statementList;
        protected dEL statements;
        protected dEE subjectConfirmationList;
        protected dEE subjectConfirmations;
        protected dEG idpEntryList;
        protected dEG idpEntries;
        protected dGM issuer;
        protected dVk signingCertificate;
        protected dVF signingChainList;
        protected dVF signingChain;
        protected dGE manageNameIDRequest;
        protected dEE assertionSubjectConfirmationList;
        protected dEE assertionSubjectConfirmations;
        /// <summary>
        /// Used as the IssueInstant through ZS.sk when ZS.sf rejects it. Otherwise FillRequest and
        /// FillResponse use the current UTC time. messageID follows the same rule with GenerateID.
        /// </summary>
        protected String issueInstant;
        protected dGu assertionIDRequest;
        protected String consent;
        protected String version;
        protected dEn queryAttributeList;
        protected dEn queryAttributes;
        protected dEH authnConditionList;
        protected dEH authnConditions;
        protected dGW logoutRequest;
        protected String messageID;
        protected dGG authnQuery;
        protected String artifact;
        protected dGM assertionIssuer;
        /// <summary>
        /// Starts at 0, which Jk rejects. SaveBinding treats 11 as a response and calls
        /// SaveResponse; any other value makes it call SaveRequest.
        /// </summary>
        protected int outputType;
        /// <summary>
        /// 0 writes plain XML. Otherwise SaveBinding uses 1 for SOAP, 3 for redirect, 4 for POST,
        /// and 5 for redirect carrying an artifact.
        /// </summary>
        protected int bindingType;
        protected dGt assertionSettings;
        protected dGC nameIDMappingRequest;
        protected dGB authzDecisionQuery;
        protected dGi artifactSettings;
        protected dVk bindingCertificate;
        protected dGH responseSettings;
        protected dGQ authnRequestSettings;
        /// <summary>
        /// Copied onto the request or response by FillRequest and FillResponse. Assertions take
        /// their own flag from assertionSettings.dn().
        /// </summary>
        protected Boolean signed;
        protected dGZ postBinding;
        protected dEn assertionAttributeList;
        protected dEn assertionAttributes;
        protected dVk encryptionCertificate;
        protected dGM subject;
        /// <summary>
        /// When saving, protocolPrefix goes on the request or response element. samlPrefix is set
        /// on each assertion of a Response element just before SaveToXML.
        /// </summary>
        protected String protocolPrefix;
        protected String samlPrefix;
        /// <summary>
        /// Applied as BodyOnly only when the built message is a TElSAMLResponseElement; other
        /// message types ignore it.
        /// </summary>
        protected Boolean bodyOnly;
        /// <summary>
        /// HandleSignerPrepared reads this to choose the IncludeDataParams bits of X509 key data.
        /// It is written by name through z under "KeyDataElements".
        /// </summary>
        protected String keyDataElements;



        /// <summary>
        /// Guards Jh and Jx. Until Jk has built a request or a response, both fields are null, and
        /// saving throws Zt instead of writing an empty document.
        /// </summary>
        protected void CheckDocumentCreated()
        {
            if ((this.request == null)&&(response == null))
                throw new Zt(30408711, "New document is not created");
        }


        /// <summary>
        /// Copies the fields shared by every request type onto message. Jk calls it after the
        /// type-specific part is built, so the consent, destination, version, ID, issue instant and
        /// issuer written here are what the saved request carries.
        /// </summary>
        protected void FillRequest(SBXMLSAMLProtocol.TElSAMLRequestAbstractType message)
        {
            message.Consent = consent;
            message.Destination = destination;
            message.Version = version;			
            // When ZS.sf(messageID) is true, a new ID comes from GenerateID on each call.
            // Otherwise messageID is used as given.
            if (ZS.sf(messageID))
                message.ID = SBXMLSAMLCore.__Global.GenerateID();
            else
                message.ID = messageID;			
            if (ZS.sf(issueInstant))
                message.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
            else
                message.IssueInstant = ZS.sk(issueInstant);
            // A fresh Issuer element is created whether or not issuer was configured; issuer.d
            // then fills it using encryptionHandler.
            message.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
            issuer.d(message.Issuer, encryptionHandler);
            message.Signed = signed;
            // The signature handler is attached only when signed is true; an unsigned message gets
            // no handler assignment here.
            if (signed) 
                message.Handler = signatureHandler;
        }


        /// <summary>
        /// Does the same as FillRequest for status responses, and additionally writes InResponseTo
        /// from the inResponseTo setting, which the constructor sets to "".
        /// </summary>
        protected void FillResponse(SBXMLSAMLProtocol.TElSAMLStatusResponseType message)
        {
            message.Consent = consent;
            message.Destination = destination;
            message.Version = version;
            message.InResponseTo = inResponseTo;			
            if (ZS.sf(messageID))
                message.ID = SBXMLSAMLCore.__Global.GenerateID();
            else
                message.ID = messageID;
            if (ZS.sf(issueInstant))
                message.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
            else
                message.IssueInstant = ZS.sk(issueInstant);
            message.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
            issuer.d(message.Issuer, encryptionHandler);
            message.Signed = signed;
            if (signed) 
                message.Handler = signatureHandler;
        }


        /// <summary>
        /// Fills subjectElement in two steps. A NameID element is created and filled only when
        /// nameID.Jk() returns false. Then one SubjectConfirmation is appended for each entry of
        /// confirmations, in list order, and each is filled by the entry's L method with
        /// encryptionHandler.
        /// </summary>
        protected void FillSubject(dGM nameID, ZC confirmations, SBXMLSAMLCore.TElSAMLSubjectElement subjectElement)
        {
            if (!nameID.Jk())
            {
                subjectElement.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
                nameID.d(subjectElement.ID, encryptionHandler);
            }			
            // This counting idiom recurs throughout the class. last starts at Count-1, the body
            // runs only when that is not negative, and last is then raised to Count to act as the
            // stop value. For example, with 3 entries last goes from 2 to 3 and index takes the
            // values 0, 1 and 2. With no entries last is -1 and nothing is added.
            int last = confirmations.get_Count()- 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    // AddSubjectConfirmation returns the index of the new element, which is used
                    // to fetch that element back so it can be filled.
                    int added = subjectElement.AddSubjectConfirmation();
                    // Each entry must be a dGX. For any other type, the as-cast yields null and
                    // the L call throws NullReferenceException.
                    SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation = subjectElement[added];
                    (confirmations.Q(index) as dGX).L(confirmation, encryptionHandler);
                    index++;
                }
                while (index != last);
            }
        }


        /// <summary>
        /// Fills an assertion element from assertionSettings and the assertion lists: ID, issue
        /// instant, optional Conditions, version, signing, the required Issuer, an optional
        /// Subject, and then the statements with their attributes. CreateAssertion calls it for
        /// both plain and encrypted assertions.
        /// </summary>
        protected void FillAssertion(SBXMLSAMLCore.TElSAMLAssertionElement assertion)
        {
            dEy self = this;
            // The ID and issue instant follow the same rule as in FillRequest, but read their
            // values from assertionSettings.dH() and dF() rather than from the message settings.
            if (ZS.sf(assertionSettings.dH()))
                assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
            else
                assertion.ID = assertionSettings.dH();			
            if (ZS.sf(assertionSettings.dF()))
                assertion.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
            else
                assertion.IssueInstant = ZS.sk(assertionSettings.dF());
            // A Conditions element is written when at least one condition is listed or when
            // NotBefore or NotOnOrAfter is set.
            if (this.conditionList .get_Count()> 0 || !ZS.sf(assertionSettings.dG()) || !ZS.sf(assertionSettings.da()))
            {				
                // FillConditions clears the new element and adds every listed condition. NotBefore
                // (dG) and NotOnOrAfter (da) are then set only when their setting passes the ZS.sf
                // test. For example, with no conditions listed and only NotBefore set, the element
                // carries just NotBefore.
                assertion.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
                self.FillConditions(this.conditionList, assertion.Conditions);
                if (!ZS.sf(assertionSettings.dG()))
                    assertion.Conditions.NotBefore = ZS.sk(assertionSettings.dG());
                if (!ZS.sf(assertionSettings.da()))
                    assertion.Conditions.NotOnOrAfter = ZS.sk(assertionSettings.da());
            }
            // The version and signed flag come from assertionSettings and are independent of the
            // message-level version and signed fields.
            assertion.Version = assertionSettings.dJ();
            assertion.Signed = assertionSettings.dn();
            // TElSAMLEncryptedAssertionElement derives from TElSAMLAssertionElement, since
            // CreateAssertion passes one to this method. The type test lets an encrypted assertion
            // keep the encryptionHandler that CreateAssertion set, instead of having it replaced
            // by the signature handler.
            if (assertion.Signed && !(assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)) 
                assertion.Handler = signatureHandler;			
            // Unlike the message issuer, the assertion issuer is mandatory. When
            // assertionIssuer.Jk() returns true, Zt is thrown and the assertion is left partly
            // filled.
            if (!assertionIssuer.Jk())
            {
                assertion.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
                assertionIssuer.d(assertion.Issuer, encryptionHandler);
            }
            else
                throw new Zt(30408708, "Assertion issuer is not set");			
            // The subject is optional. assertionSubjectConfirmationList is read only inside this
            // branch, so confirmations set without a subject are not written.
            if (!assertionSubject.Jk())
            {
                assertion.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                self.FillSubject(assertionSubject, this.assertionSubjectConfirmationList , assertion.Subject);
            }
            // Statements are added in list order. index also serves as the statement's position,
            // which attributes use below to pick their statement.
            int last = statementList.get_Count()- 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    dGJ statementInfo = statementList.Q(index) as dGJ;
                    // W builds the statement object from the list entry, and the statement is
                    // attached to the assertion before its attributes are added.
                    SBXMLSAMLCore.TElSAMLStatementAbstractType statement = statementInfo.W(encryptionHandler); 
                    assertion.AddStatement(statement);					
					// When Ws() is 1, the statement is treated as an attribute statement and
					// cleared first. Its contents then come only from assertionAttributeList, not
					// from whatever W produced.
					if (statementInfo.Ws()== 1)
                    {
                        (statement as SBXMLSAMLCore.TElSAMLAttributeStatementElement).Clear();
                        int lastAttr = assertionAttributeList.get_Count()- 1;
                        int attrIndex = 0;
                        if (attrIndex <= lastAttr)
                        {
                            lastAttr++;
                            do
                            {
                                dGp attributeInfo = assertionAttributeList.Q(attrIndex) as dGp;
                                // An attribute goes into the statement whose position in
                                // statementList equals its V(). For example, with statements whose
                                // Ws() values are 0, 1 and 1, attributes with V()==1 land in the
                                // first attribute statement and V()==2 in the second. An attribute
                                // with V()==0 or V()==5 is not written at all.
                                if (attributeInfo.V()== index)
                                {
                                    SBXMLSAMLCore.TElSAMLAttributeElement attribute = new SBXMLSAMLCore.TElSAMLAttributeElement();
                                    attributeInfo.d(attribute, encryptionHandler);
                                    (statement as SBXMLSAMLCore.TElSAMLAttributeStatementElement).AddAttribute(attribute);
                                }
                                attrIndex++;
                            }
                            while (attrIndex != lastAttr);
                        }
                    }
					index++;
                }
                while (index != last);
            }
        }


        /// <summary>
        /// Clears target and appends one condition per source entry in order. Each entry must be a
        /// dGa, whose m() supplies the element. An empty source leaves target empty.
        /// </summary>
        protected void FillConditions(dEH source, SBXMLSAMLCore.TElSAMLConditionsElement target)
        {
            target.Clear();
            int last = source.get_Count()- 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    dGa condition = source.Q(index) as dGa;
                    target.AddCondition(condition.m());
                    index++;
                }
                while (index != last);
            }
        }


        /// <summary>
        /// Chooses the assertion form from assertionSettings.dk(). The value 0 gives an ID
        /// reference with value dS(), 1 a URI reference with value di(), 2 a filled assertion, and
        /// 3 a filled encrypted assertion. Any other value throws Zt.
        /// </summary>
        protected SBXMLSAMLCore.TElSAMLAssertionType CreateAssertion()
        {
            dEy self = this;
            SBXMLSAMLCore.TElSAMLAssertionType result;
            // Only forms 2 and 3 read the assertion lists and settings through FillAssertion; the
            // two reference forms carry just their single value.
            if (assertionSettings.dk()== 0)
            {
                result = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
                (result as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value = assertionSettings.dS();
            }
            else if (assertionSettings.dk()== 1)
            {
                result = new SBXMLSAMLCore.TElSAMLAssertionURIRefElement();
                (result as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value = assertionSettings.di();
            }
            else if (assertionSettings.dk()== 2)
            {
                result = new SBXMLSAMLCore.TElSAMLAssertionElement();
                self.FillAssertion(result as SBXMLSAMLCore.TElSAMLAssertionElement);
            }
            else if (assertionSettings.dk()== 3)
            {
                result = new SBXMLSAMLCore.TElSAMLEncryptedAssertionElement();
                // The encryption handler is set before FillAssertion, which does not replace it
                // for encrypted assertions.
                result.Handler = encryptionHandler;
                self.FillAssertion(result as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement);
            }
            else
                throw new Zt(30408708, "Invalid assertion type");
            return result;
        }


        /// <summary>
        /// Creates or truncates fileName and writes data to it. Other readers may open the file
        /// while it is being written. The stream is closed even when Write throws.
        /// </summary>
        protected void WriteFile(String fileName, byte[] data)
        {
            System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
            try
            {
                // A null or zero-length data array still produces the file, which is then zero
                // bytes long.
                if ((data != null)&&(data.Length != 0))
                    stream.Write(data, (int)0, (int)data.Length );
            }
            finally
            {
                stream.Close();
            }
        }


        /// <summary>
        /// Wraps the built DOM document in the binding chosen by bindingType and returns the
        /// binding's string output as UTF-8 bytes. Both Jh and Jx use it whenever bindingType is
        /// not 0.
        /// </summary>
        protected byte[] SaveBinding(SBXMLCore.TElXMLDOMDocument document)
        {
            byte[] artifactData = null;
            SBXMLSAMLBind.TElSAMLArtifact samlArtifact = null;
            SBXMLSAMLBind.TElSAMLBinding binding = null;
            try
            {
                // Types 3 and 5 both use the redirect binding. Type 5 also builds an artifact
                // below and returns that instead of the message.
                if ((bindingType == 3)||(bindingType == 5))
                {
                    binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
                    (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).URL = redirectBinding.Rt();
                    (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState = redirectBinding.m();
                    (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).ForceSign = redirectBinding.RR();
                    // SignatureAlg and Encoding are assigned only when the setting is non-null and
                    // non-empty, so an unset value leaves the binding's own value in place.
                    string signatureAlg = redirectBinding.L();
                    int signatureAlgLength;
                    if (signatureAlg != null)
                        signatureAlgLength = signatureAlg.Length;
                    else
                    {
                        signatureAlgLength = 0;
                    }
                    if (signatureAlgLength > 0)
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).SignatureAlg = redirectBinding.L();
                    string encoding = redirectBinding.S();
                    int encodingLength;
                    if (encoding != null)
                        encodingLength = encoding.Length;
                    else
                    {
                        encodingLength = 0;
                    }
                    if (encodingLength > 0)
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).Encoding = redirectBinding.S();
                    // Key material for signing the redirect is taken from bindingCertificate only
                    // when redirectBinding.RE() is true and a certificate has been set through JJ.
                    if ((redirectBinding.RE())&&(bindingCertificate != null))
                        (binding as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = bindingCertificate.J.KeyMaterial;					
                    if (bindingType == 5)
                    {
                        samlArtifact = new SBXMLSAMLBind.TElSAMLArtifact();
                        samlArtifact.Initialize(artifactSettings.gr());
                        // The cast to ushort keeps the low 16 bits. For example, an O() of 65536
                        // becomes an EndPointIndex of 0, and 65537 becomes 1.
                        samlArtifact.EndPointIndex = (ushort)artifactSettings.O();
                        samlArtifact.SourceID = artifactSettings.gg();
                        // SaveToBuffer runs twice. The first call, with an empty array, sets size.
                        // The array is then replaced by ZS.U(artifactData, size), and the second
                        // call writes into that array.
                        int size = 0;
                        artifactData = SBUtils.__Global.EmptyArray();
                        samlArtifact.SaveToBuffer(ref artifactData, ref size);
                        artifactData = ZS.U(artifactData, size);
                        samlArtifact.SaveToBuffer(ref artifactData, ref size);
                    }
                }
                else if (bindingType == 4)
                {
                    binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).URL = postBinding.d();
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = dSd.gX(postBinding.F());
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState = postBinding.X();
                    (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).Body = postBinding.O();
                    string formTemplate = postBinding.U();
                    int formTemplateLength;
                    if (formTemplate != null)
                        formTemplateLength = formTemplate.Length;
                    else
                    {
                        formTemplateLength = 0;
                    }
                    if (formTemplateLength > 0)
                        (binding as SBXMLSAMLBind.TElSAMLPOSTBinding).FormTemplate = postBinding.U();
                }
                else if (bindingType == 1)
                    binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
                else
                    ZS.j(30408706, "Invalid SAML binding type: ");
                // The artifact path ignores document entirely. Otherwise, outputType 11 selects
                // SaveResponse and every other output type selects SaveRequest.
                if (bindingType == 5)
                    return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactData));
                else if (outputType == 11)
                    return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
                else
                    return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
            }
            finally
            {
                // The artifact and the binding are handed to ZS.sh whether the method returns
                // normally or throws.
                System.Object obj;
                if (samlArtifact != null)
                {
                    obj = samlArtifact;
                    ZS.sh(ref obj);
                    samlArtifact = (SBXMLSAMLBind.TElSAMLArtifact)obj;
                }
                if (binding != null)
                {
                    obj = binding;
                    ZS.sh(ref obj);
                    binding = (SBXMLSAMLBind.TElSAMLBinding)obj;
                }
            }
        }


        /// <summary>
        /// Handles the signature handler's OnSignerPrepared event, which Jk subscribes. For X509
        /// key data with a non-empty keyDataElements setting, it rebuilds IncludeDataParams from
        /// scratch. In every other case it leaves the signer untouched.
        /// </summary>
        protected void HandleSignerPrepared(System.Object sender, ref SBXMLSig.TElXMLSigner signer)
        {
            Boolean includeParams = false;
            if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
            {
                string elements = keyDataElements;
                int length;
                if (elements != null)
                    length = elements.Length;
                else
                {
                    length = 0;
                }
                if (length > 0)
                { includeParams = true; }
                else { includeParams = false; };
            }
            else { includeParams = false; };
            // The value is reset to 0 and then gets one bit per name whose ZS.e test passes:
            // IssuerSerial 1, SKI 2, SubjectName 4, Certificate 8, CRL 16. For example, if only
            // IssuerSerial and Certificate pass, the result is 1|8 = 9.
            if (includeParams)
            {
                (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)(0);
                if (ZS.e(keyDataElements, "IssuerSerial") >= ZS.m())
                    (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams =  (short)((signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 1 );
                if (ZS.e(keyDataElements, "SKI") >= ZS.m())
                    (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 2  );
                if (ZS.e(keyDataElements, "SubjectName") >= ZS.m())
                    (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 4  );
                if (ZS.e(keyDataElements, "Certificate") >= ZS.m())
                    (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams | 8 );
                if (ZS.e(keyDataElements, "CRL") >= ZS.m())
                    (signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams = (short)((signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data).IncludeDataParams  | 16);
            }
        }


        public String O()
        {
            return inResponseTo;
        }


        public void rt(String value)
        {
            inResponseTo = value;
        }


        public dEH Q()
        {
            return conditions;
        }


        /// <summary>
        /// Setting the same object that the getter returned does nothing. Any other non-null value
        /// is passed to conditionList.CG, and the getter then returns conditionList rather than the
        /// caller's object. Null clears conditionList and makes the getter return null, while
        /// FillAssertion keeps reading the now-empty conditionList. The other collection setters in
        /// this class follow the same pattern.
        /// </summary>
        public void rf(dEH value)
        {
            if (value != conditions)
            {
                if (value != null)
                {                    
                    conditionList.CG(value);
                    conditions = conditionList;
                }else
                {
                    conditionList.Clear();
                    conditions = null;
                }
            }
        }


        public dGR H()
        {
            return redirectBinding;
        }


        public String m()
        {
            return destination;
        }


        public void rb(String value)
        {
            destination = value;
        }


        /// <summary>
        /// Returns the text form of assertionSubject. ra writes into that same dGM object through
        /// the dEQ.FB from si(), without replacing the field.
        /// </summary>
        public String d()
        {
            return assertionSubject.ToString();
        }


        public void ra(String value)
        {
            (this .si () as dEQ.FB).W(value, assertionSubject);
        }


        public dEL X()
        {
            return statements;
        }


        public void rD(dEL value)
        {
            if (value != statements)
            {
                if (value != null)
                {                    
                    statementList.CG(value);
                    statements = statementList;
                }
                else
                {
                    statementList.Clear();
                    statements = null;
                }
            }
        }


        public dEE c()
        {
            return subjectConfirmations;
        }


        public void rk(dEE value)
        {
            if (value != subjectConfirmations)
            {
                if (value != null)
                {                    
                    subjectConfirmationList.CG(value);
                    subjectConfirmations = subjectConfirmationList;
                }
                else
                {
                    subjectConfirmationList.Clear();
                    subjectConfirmations = null;
                }
            }
        }


        public dEG V()
        {
            return idpEntries;
        }


        public void rh(dEG value)
        {
            if (value != idpEntries)
            {
                if (value != null)
                {                    
                    idpEntryList.CG(value);
                    idpEntries = idpEntryList;
                }
                else
                {
                    idpEntryList.Clear();
                    idpEntries = null;
                }
            }
        }


        /// <summary>
        /// issuer, subject and assertionIssuer follow the same pattern: their getters return
        /// ToString of a dGM created in the constructor, and their setters pass the string and the
        /// existing object to W.
        /// </summary>
        public String y()
        {
            return issuer.ToString();
        }


        public String Z()
        {
            return subject.ToString();
        }


        public void rx(String value)
        {
            (this .si () as dEQ.FB).W(value, subject);
        }


        public void rw(String value)
        {
            (this .si () as dEQ.FB).W(value, issuer);
        }


        public dVk sP()
        {
            return signingCertificate;
        }


        /// <summary>
        /// The certificate held so far is handed to ZS.sh first. A non-null value then gets a new
        /// dVk that CM is called on, so the field never holds the caller's object. With null, the
        /// field keeps what ZS.sh leaves in the reference. Jr, JJ and JY use the same sequence.
        /// </summary>
        public void rM(dVk value)
        {
            System.Object obj = signingCertificate;
            ZS.sh(ref obj);
            signingCertificate = (dVk)obj;
			if (value != null)
            {
                signingCertificate = new dVk();
                signingCertificate.CM(value);
            }
        }


        public dGE sT()
        {
            return manageNameIDRequest;
        }


        public dEE sO()
        {
            return assertionSubjectConfirmations;
        }


        /// <summary>
        /// Sets the subject confirmations used only for an assertion's Subject, which are kept
        /// separate from subjectConfirmationList used by query and request subjects.
        /// </summary>
        public void rG(dEE value)
        {
            if (value != assertionSubjectConfirmations)
            {
                if (value != null)
                {                    
                    assertionSubjectConfirmationList.CG(value);
                    assertionSubjectConfirmations = assertionSubjectConfirmationList;
                }
                else
                {
                    assertionSubjectConfirmationList.Clear();
                    assertionSubjectConfirmations = null;
                }
            }
        }


        public String sQ()
        {
            return issueInstant;
        }


        public void ri(String value)
        {
            issueInstant = value;
        }


        public dGu sH()
        {
            return assertionIDRequest;
        }


        public String sm()
        {
            return consent;
        }


        public void rn(String value)
        {
            consent = value;
        }


        public String sd()
        {
            return version;
        }


        public void rp(String value)
        {
            version = value;
        }


        public dEn sX()
        {
            return queryAttributes;
        }


        public void rl(dEn value)
        {
            if (value != queryAttributes)
            {
                if (value != null)
                {                    
                    queryAttributeList.CG(value);
                    queryAttributes = queryAttributeList;
                }
                else
                {
                    queryAttributeList.Clear();
                    queryAttributes = null;
                }
            }
        }


        public dEH sc()
        {
            return authnConditions;
        }


        public void rv(dEH value)
        {
            if (value != authnConditions)
            {
                if (value != null)
                {                    
                    authnConditionList.CG(value);
                    authnConditions = authnConditionList;
                }
                else
                {
                    authnConditionList.Clear();
                    authnConditions = null;
                }
            }
        }


        public dGW sV()
        {
            return logoutRequest;
        }


        public String sy()
        {
            return messageID;
        }


        public void rz(String value)
        {
            messageID = value;
        }


        public dGG sZ()
        {
            return authnQuery;
        }


        public String ib()
        {			
            return this.artifact;
        }


        public void Jq(String value)
        {
            this.artifact = value;
        }


        public String @is()
        {
            return assertionIssuer.ToString();
        }


        public void JC(String value)
        {
            (this .si () as dEQ.FB).W(value, assertionIssuer);
        }


        public int ii()
        {
            return outputType;
        }


        public int ia()
        {
            return bindingType;
        }


        public void Js(int value)
        {
			bindingType = value;
        }


        public dGt iE()
        {
            return assertionSettings;
        }


        public dGC iJ()
        {
            return nameIDMappingRequest;
        }


        public dGB iP()
        {
            return authzDecisionQuery;
        }


        public dGi iT()
        {
            return artifactSettings;
        }


        public void Jr(dGi value)
        {
            System.Object obj = artifactSettings;
            ZS.sh(ref obj);
            artifactSettings = (dGi)obj;
			if (value != null)
            {
                artifactSettings = new dGi();
                artifactSettings.CM(value);
            }
        }


        public dVk ik()
        {
            return bindingCertificate;
        }


        public void JJ(dVk value)
        {
            System.Object obj = bindingCertificate;
            ZS.sh(ref obj);
            bindingCertificate = (dVk)obj;
			if (value != null)
            {
                bindingCertificate = new dVk();
                bindingCertificate.CM(value);
            }
        }


        public dGH iO()
        {
            return responseSettings;
        }


        public dGQ @if()
        {
            return authnRequestSettings;
        }


        public Boolean @in()
        {
            return signed;
        }


        public void Jo(Boolean value)
		{
			signed = value;
        }


        public dGZ iQ()
        {
            return postBinding;
        }


        public dEn iH()
        {
            return assertionAttributes;
        }


        public void Ju(dEn value)
        {
            if (value != assertionAttributes)
            {
                if (value != null)
                {                    
                    assertionAttributeList.CG(value);
                    assertionAttributes = assertionAttributeList;
                }
                else
                {
                    assertionAttributeList.Clear();
                    assertionAttributes = null;
                }
            }
        }


        /// <summary>
        /// Reports how many assertions the built message holds through this object. It is 0 before
        /// Jk and for output types that carry no assertion list, rather than an error.
        /// </summary>
        public int im()
        {
            if (assertions != null)
                return assertions.Count;
            else
                return 0;
        }


        public dVk il()
        {
            return encryptionCertificate;
        }


        public void JY(dVk value)
        {
            System.Object obj = encryptionCertificate;
            ZS.sh(ref obj);
            encryptionCertificate = (dVk)obj;
			if (value != null)
            {
                encryptionCertificate = new dVk();
                encryptionCertificate.CM(value);
            }
        }


        public Boolean id()
        {
            return saveAsDocument;
        }


        public void JE(Boolean value)
        {
			saveAsDocument = value;
        }


        public dVF iX()
        {
            return signingChain;
        }


        /// <summary>
        /// Controls whether Jk builds a certificate store for the signature. After this setter
        /// receives null, signingChain is null and Jk skips the store even if entries are later
        /// added to signingChainList.
        /// </summary>
        public void Jt(dVF value)
        {
            if (value != signingChain)
            {
                if (value != null)
                {                    
                    signingChainList.CG(value);
                    signingChain = signingChainList;
                }
                else
                {
                    signingChainList.Clear();
                    signingChain = null;
                }
            }
        }


        /// <summary>
        /// Returns "" until Jk has created the signature handler. After that it returns the URI of
        /// the handler's current canonicalization method.
        /// </summary>
        public String iG()
        {
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
                return SBXMLUtils.__Global.CanonicalizationMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).CanonicalizationMethod);
            else
                return "";
        }


        /// <summary>
        /// Applies only a non-null, non-empty URI, and only once Jk has created a
        /// TElSAMLSignatureHandler. Each Jk call creates a new handler, so this must be called
        /// again after every Jk to take effect. Ja and JD below follow the same rule for the
        /// signature and digest methods.
        /// </summary>
        public void Jf(String value)
        {
            Boolean apply;
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string text = value;
                int length;
                if (value != null)
                    length = text.Length;
                else
                {
                    length = 0;
                }
                if (length > 0)
                { apply = true; }
                else { apply = false; };
            }
            else { apply = false; };
            if (apply)
                ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(value);
        }


        /// <summary>
        /// Returns true before Jk has run. After that it returns the handler's SignatureAfterIssuer
        /// flag.
        /// </summary>
        public Boolean ir()
        {
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
                return ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).SignatureAfterIssuer;
            else
                return true;
        }


        /// <summary>
        /// Has no effect before Jk; once the handler exists, the flag is written straight to it.
        /// </summary>
        public void Jb(Boolean value)
        {
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
                ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).SignatureAfterIssuer = value;
        }


        public String ic()
        {
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
                return SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).SignatureMethod);
            else
                return "";
        }


        public void Ja(String value)
        {
            Boolean apply;
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string text = value;
                int length;
                if (value != null)
                    length = text.Length;
                else
                {
                    length = 0;
                }
                if (length > 0)
                { apply = true; }
                else { apply = false; };
            }
            else { apply = false; };
            if (apply)
                ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(value);
        }


        public String iV()
        {
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
                return SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).DigestMethod);
            else
                return "";
        }


        public void JD(String value)
        {
            Boolean apply;
            if (signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
            {
                string text = value;
                int length;
                if (value != null)
                    length = text.Length;
                else
                {
                    length = 0;
                }
                if (length > 0)
                { apply = true; }
                else { apply = false; };
            }
            else { apply = false; };
            if (apply)
                ((SBXMLSAMLCore.TElSAMLSignatureHandler)signatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(value);
        }


        /// <summary>
        /// Returns a setting by name, with each value converted to text through si().so. Names it
        /// does not list fall through to the base class. The signature names go through iG, ir, ic
        /// and iV, so they read as "" (or true for SigAfterIssuer) until Jk has run.
        /// </summary>
        protected override String Cw(String name)
        {
            dEy self = this;
            String result;
            if (ZS.H(name, "SigCanonicalizationMethod"))
                result = this.si().so(self.iG());
            else if (ZS.H(name, "SigAfterIssuer"))
                result = this.si().so(self.ir());
            else if (ZS.H(name, "SigMethod"))
                result = this.si().so(self.ic());
            else if (ZS.H(name, "SigDigestMethod"))
                result = this.si().so(self.iV());
            else if (ZS.H(name, "TimeZoneOffset"))
                result = this.si().so((long)SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
            else if (ZS.H(name, "DateTimeFormat"))
            {

                // Maps the library-wide date format to a pattern string. Any format not listed,
                // including xdfDateTimeWithSeconds, reads back as "yyyy-mm-ddthh:mm:sstzd".
                switch (SBXMLSAMLCore.__Global.G_SamlDateTimeFormat)
                {
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfYear:
                        result = "yyyy";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth:
                        result = "yyyy-mm";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate:
                        result = "yyyy-mm-dd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes:
                        result = "yyyy-mm-ddthh:mmtzd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction:
                        result = "yyyy-mm-ddthh:mm:ss.stzd";
                        break;
                    case SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime:
                        result = "yyyy-mm-ddthh:mm:ss.ssstzd";
                        break;
                    default:
                        result = "yyyy-mm-ddthh:mm:sstzd";
                        break;
                }
            }
            else if (ZS.H(name, "SAMLPrefix"))
                result = this.si().so(samlPrefix);
            else if (ZS.H(name, "SAMLProtocolPrefix"))
                result = this.si().so(protocolPrefix);
            else if (ZS.H(name, "BodyOnly"))
                result = this.si().so(bodyOnly);
            else if (ZS.H(name, "KeyDataElements"))
                result = this.si().so(keyDataElements);
            else
                result = base.Cw(name);
            return result;
        }


        /// <summary>
        /// Writes a setting by name, converting the text through the si() helpers, and hands
        /// unknown names to the base class. TimeZoneOffset and DateTimeFormat are stored in static
        /// fields of SBXMLSAMLCore.__Global, so they change the behaviour of every instance in the
        /// process, not just this one.
        /// </summary>
        protected override void z(String name, String value)
        {
            dEy self = this;
            if (ZS.H(name, "SigCanonicalizationMethod"))
                self.Jf(this.si().X(value));
            else if (ZS.H(name, "SigAfterIssuer"))
                self.Jb(this.si().g(value));
            else if (ZS.H(name, "SigMethod"))
                self.Ja(this.si().X(value));
            else if (ZS.H(name, "SigDigestMethod"))
                self.JD(this.si().X(value));
            else if (ZS.H(name, "TimeZoneOffset"))
                SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = this.si().K(value);
            else if (ZS.H(name, "DateTimeFormat"))
            {
                // The input is lowercased and must match a pattern exactly. For example,
                // "YYYY-MM-DD" becomes "yyyy-mm-dd" and selects xdfFullDate. Any unmatched text,
                // including a pattern with extra spaces, selects xdfDateTimeWithSeconds, which Cw
                // reports as "yyyy-mm-ddthh:mm:sstzd".
                string format = SBStrUtils.__Global.StringToLower(value);
                if (ZS.H(format, "yyyy"))
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYear;
                else if (ZS.H(format, "yyyy-mm"))
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfYearMonth;
                else if (ZS.H(format, "yyyy-mm-dd"))
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDate;
                else if (ZS.H(format, "yyyy-mm-ddthh:mmtzd"))
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateHoursMinutes;
                else if (ZS.H(format, "yyyy-mm-ddthh:mm:ss.stzd"))
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
                else if (ZS.H(format, "yyyy-mm-ddthh:mm:ss.ssstzd"))
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfFullDateTime;
                else
                    SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = SBXMLUtils.TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
            }
            else if (ZS.H(name, "SAMLPrefix"))
                samlPrefix = this.si().X(value);
            else if (ZS.H(name, "SAMLProtocolPrefix"))
                protocolPrefix = this.si().X(value);
            else if (ZS.H(name, "BodyOnly"))
                bodyOnly = this.si().g(value);
            else if (ZS.H(name, "KeyDataElements"))
                keyDataElements = this.si().X(value);
            else
                base.z(name, value);
        }


        /// <summary>
        /// Creates every settings object and list up front, so the fill code can read them without
        /// null checks. Certificates, handlers, the store and the message stay null until they are
        /// set or Jk runs.
        /// </summary>
        public dEy(Object component, Object context):base(component, context)
        {
            if (component is dEo)
                owner = (dEo)component;
            inResponseTo = "";
            conditionList = new dEH();
            conditions = conditionList;
            redirectBinding = new dGR();
            destination = "";
            assertionSubject = new dGM();
            statementList = new dEL();
            statements = statementList;
            subjectConfirmationList = new dEE();
            subjectConfirmations = subjectConfirmationList;
            idpEntryList = new dEG();
            idpEntries = idpEntryList;
            issuer = new dGM();
            signingCertificate = null;
            manageNameIDRequest = new dGE();
            assertionSubjectConfirmationList = new dEE();
            assertionSubjectConfirmations = assertionSubjectConfirmationList;
            issueInstant = "";
            subject = new dGM();
            assertionIDRequest = new dGu();
            consent = "";
            // The protocol version defaults to "2.0" and is copied into every request and response
            // by FillRequest and FillResponse.
            version = "2.0";
            queryAttributeList = new dEn();
            queryAttributes = queryAttributeList;
            authnConditionList = new dEH();
            authnConditions = authnConditionList;
            logoutRequest = new dGW();
            messageID = "";
            authnQuery = new dGG();
            artifact = "";
            assertionIssuer = new dGM();
            // An outputType of 0 means no document has been built yet; Jk rejects 0 as a target.
            outputType = 0;
            assertionSettings = new dGt();
            nameIDMappingRequest = new dGC();
            authzDecisionQuery = new dGB();
            artifactSettings = new dGi();
            bindingCertificate = null;
            responseSettings = new dGH();
            authnRequestSettings = new dGQ();
            signed = false;
            postBinding = new dGZ();
            assertionAttributeList = new dEn();
            assertionAttributes = assertionAttributeList;
            encryptionCertificate = null;
            saveAsDocument = false;
            fkz = "";
            certStorage = null;
            signingChainList = new dVF();
            signingChain = signingChainList;
            encryptionHandler = null;
            signatureHandler = null;
            request = null;
            response = null;
            samlPrefix = "";
            protocolPrefix = "";
            bodyOnly = false;
            keyDataElements = "";
        }


        /// <summary>
        /// Hands every owned object to ZS.sh, covering settings lists, certificates, the cert
        /// store, both handlers, the request and the response, and finally calls the base sG. The
        /// assertions list is not passed here.
        /// </summary>
        public override void sG()
        {
            Object obj = conditionList;
            ZS.sh(ref obj);
            conditionList = (dEH)obj;
			obj = redirectBinding;
			ZS.sh(ref obj);
			redirectBinding = (dGR)obj;
			obj = assertionSubject;
			ZS.sh(ref obj);
			assertionSubject = (dGM)obj;
			obj = statementList;
			ZS.sh(ref obj);
			statementList = (dEL)obj;
			obj = subjectConfirmationList;
			ZS.sh(ref obj);
			subjectConfirmationList = (dEE)obj;
			obj = idpEntryList;
			ZS.sh(ref obj);
			idpEntryList = (dEG)obj;
			obj = issuer;
			ZS.sh(ref obj);
			issuer = (dGM)obj;
			obj = signingCertificate;
			ZS.sh(ref obj);
			signingCertificate = (dVk)obj;
			obj = manageNameIDRequest;
			ZS.sh(ref obj);
			manageNameIDRequest = (dGE)obj;
			obj = assertionSubjectConfirmationList;
			ZS.sh(ref obj);
			assertionSubjectConfirmationList = (dEE)obj;
			obj = subject;
			ZS.sh(ref obj);
			subject = (dGM)obj;
			obj = assertionIDRequest;
			ZS.sh(ref obj);
			assertionIDRequest = (dGu)obj;
			obj = queryAttributeList;
			ZS.sh(ref obj);
			queryAttributeList = (dEn)obj;
			obj = authnConditionList;
			ZS.sh(ref obj);
			authnConditionList = (dEH)obj;
			obj = logoutRequest;
			ZS.sh(ref obj);
			logoutRequest = (dGW)obj;
			obj = authnQuery;
			ZS.sh(ref obj);
			authnQuery = (dGG)obj;
			obj = assertionIssuer;
			ZS.sh(ref obj);
			assertionIssuer = (dGM)obj;
			obj = assertionSettings;
			ZS.sh(ref obj);
			assertionSettings = (dGt)obj;
			obj = nameIDMappingRequest;
			ZS.sh(ref obj);
			nameIDMappingRequest = (dGC)obj;
			obj = authzDecisionQuery;
			ZS.sh(ref obj);
			authzDecisionQuery = (dGB)obj;
			obj = artifactSettings;
			ZS.sh(ref obj);
			artifactSettings = (dGi)obj;
			obj = bindingCertificate;
			ZS.sh(ref obj);
			bindingCertificate = (dVk)obj;
			obj = responseSettings;
			ZS.sh(ref obj);
			responseSettings = (dGH)obj;
			obj = authnRequestSettings;
			ZS.sh(ref obj);
			authnRequestSettings = (dGQ)obj;
			obj = postBinding;
			ZS.sh(ref obj);
			postBinding = (dGZ)obj;
			obj = assertionAttributeList;
			ZS.sh(ref obj);
			assertionAttributeList = (dEn)obj;
			obj = encryptionCertificate;
			ZS.sh(ref obj);
			encryptionCertificate = (dVk)obj;
			obj = signingChainList;
			ZS.sh(ref obj);
			signingChainList = (dVF)obj;
			obj = certStorage;
			ZS.sh(ref obj);
			certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = encryptionHandler;
			ZS.sh(ref obj);
			encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
			obj = signatureHandler;
			ZS.sh(ref obj);
			signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
			obj = request;
			ZS.sh(ref obj);
			request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
			obj = response;
			ZS.sh(ref obj);
			response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
			base.sG();
        }


        /// <summary>
        /// Builds the message for output type type and must come before iu, the save methods and
        /// the signature-setting accessors. It clears assertions, hands the previous handlers,
        /// message and store to ZS.sh, creates new handlers, and builds one of eleven element types
        /// from the current settings. It then calls FillRequest or FillResponse. Types outside 1 to
        /// 11 throw Zt.
        /// </summary>
        public void Jk(int type)
        {
            dEy self = this;
            // 0 is rejected before any state changes. Other invalid values are only detected after
            // the old handlers have been replaced.
            if (type == 0)
                throw new Zt(30408708, "Invalid output content type");
            outputType = type;
            assertions = null;
            Object obj = encryptionHandler;
            ZS.sh(ref obj);
            encryptionHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
            obj = signatureHandler;
            ZS.sh(ref obj);
            signatureHandler = (SBXMLSAMLCore.TElSAMLSecurityHandler)obj;
            obj = request;
            ZS.sh(ref obj);
            request = (SBXMLSAMLProtocol.TElSAMLRequestAbstractType)obj;
            obj = response;
            ZS.sh(ref obj);
            response = (SBXMLSAMLProtocol.TElSAMLStatusResponseType)obj;
            obj = certStorage;
            ZS.sh(ref obj);
            certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            // A certificate is attached to the encryption handler only when one was set through
            // JY.
            encryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
            if (encryptionCertificate != null)
                (encryptionHandler as SBXMLSAMLCore.TElSAMLEncryptionHandler).Certificate = encryptionCertificate.J;			
            // The new handler is wired to HandleSignerPrepared so that keyDataElements shapes the
            // key info. ValidateReferences is turned on, and the signing certificate is attached
            // when one was set through rM.
            signatureHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
            (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent( this.HandleSignerPrepared);
            (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateReferences = true;
            if (signingCertificate != null)
                (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = signingCertificate.J;			
            // A chain store is built only when the chain list has entries. The store is kept until
            // the next call here or destroy.
            if ((signingChain != null)&&(signingChainList .get_Count()> 0))
            {
                // The store is created without an owner component. The chain list and the store
                // are passed to dnV.e, and the handler keeps the store as its CertStorage.
                certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
                dnV.e(signingChainList, certStorage, true);                
                (signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler).CertStorage = certStorage;
            }
            // Types 1 to 10 build requests from their settings objects; type 11 builds a response.
            if (outputType == 1)
            {
                request = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
                assertionIDRequest.d(request as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement);
            }
            else if (outputType == 2)
            {
                request = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();
                // A Subject is added only when subject.Jk() returns false or subject confirmations
                // exist. This means confirmations alone still produce a Subject, with no NameID.
                if ((!subject.Jk())||(this.subjectConfirmationList .get_Count()> 0))
                {
                    (request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    self.FillSubject(subject, subjectConfirmationList, (request as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject);
                }
            }
            else if (outputType == 3)
            {
                request = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
                if ((!subject.Jk())||(this.subjectConfirmationList .get_Count()> 0))
                {
                    (request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                    self.FillSubject(subject, subjectConfirmationList, (request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement).Subject);
                }
                // The query-specific parts are filled after the Subject has been attached.
                authnQuery.N(request as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement);
            }
            else
            {
                int last, index, added;
                if (outputType == 4)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();
                    if ((!subject.Jk())||(this.subjectConfirmationList .get_Count()> 0))
                    {
                        (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                        self.FillSubject(subject, subjectConfirmationList, (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).Subject);
                    }
                    // One attribute is appended per queryAttributeList entry, in order. Each entry
                    // must be a dGp, and AddAttribute's returned index is used to fill the new
                    // element.
                    last = queryAttributeList.get_Count()- 1;
                    index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            added = (request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement).AddAttribute();
                            (queryAttributeList.Q(index) as dGp).d((request as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)[added], encryptionHandler);
                            index++;
                        }
                        while (index != last);
                    }
                }
                else if (outputType == 5)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
                    if ((!subject.Jk())||(this.subjectConfirmationList .get_Count()> 0))
                    {
                        (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                        self.FillSubject(subject, subjectConfirmationList, (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Subject);
                    }
                    authzDecisionQuery.N(request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement);
                }
                else if (outputType == 6)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();
                    if ((!subject.Jk())||(this.subjectConfirmationList .get_Count()> 0))
                    {
                        (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
                        self.FillSubject(subject, subjectConfirmationList, (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Subject);
                    }
                    // The Scoping and IDPList elements are created when the first IDP entry is
                    // added. With no entries, the AuthnRequest gets no Scoping at all.
                    last = idpEntryList .get_Count()- 1;
                    index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            if ((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping == null)
                            {
                                (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                                (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                            }
                            added = (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
                            (idpEntryList.Q(index) as dGS).L((request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Scoping.IDPList[added]);
                            index++;
                        }
                        while (index != last);
                    }
                    // authnRequestSettings.V runs first with the condition list and the request.
                    // The loop then appends each listed condition to the request's Conditions as V
                    // left it.
                    authnRequestSettings.V(authnConditionList, request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement);
                    last = authnConditionList .get_Count()- 1;
                    index = 0;
                    if (index <= last)
                    {
                        last++;
                        do
                        {
                            (request as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).Conditions.AddCondition((authnConditionList.Q(index) as dGa).m());
                            index++;
                        }
                        while (index != last);
                    }
                }
                else if (outputType == 7)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
                    manageNameIDRequest.I(request as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, encryptionHandler);
                }
                else if (outputType == 8)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
                    logoutRequest.N(request as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, encryptionHandler);
                }
                else if (outputType == 9)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
                    nameIDMappingRequest.I(request as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, encryptionHandler);
                }
                else if (outputType == 10)
                {
                    request = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
                    (request as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact = this.artifact;
                }
                else if (outputType == 11)
                {
                    // V() values 0, 1 and 2 select a Response, an ArtifactResponse and a
                    // ManageNameIDResponse; y then fills whichever was chosen.
                    if (responseSettings.V()== 0)
                        response = new SBXMLSAMLProtocol.TElSAMLResponseElement();
                    else if (responseSettings.V()== 1)
                        response = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
                    else if (responseSettings.V()== 2)
                        response = new SBXMLSAMLProtocol.TElSAMLManageNameIDResponseElement();
                    responseSettings.y(response, encryptionHandler);
                }
                else
                    throw new Zt(30408708, "Invalid output content type");
            }
            // The shared fields are written last, after the type-specific parts. Assertions become
            // available for an authorization decision query that already has Evidence, and for a
            // plain Response. ArtifactResponse and ManageNameIDResponse leave assertions null.
            if (request != null)
            {
                self.FillRequest(request);
                if ((request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)&& ((request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence != null))
                    assertions = (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
            }
            else if (response != null)
            {
                self.FillResponse (response);
                if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
                    assertions = (response as SBXMLSAMLProtocol.TElSAMLResponseElement) .GetAssertions();
            }
            else
                throw new Zt (30408706, "Invalid output content type");
        }


        /// <summary>
        /// Serializes the built message into stream. It builds a new DOM document, applies the
        /// prefixes, and then writes plain XML when bindingType is 0 or the SaveBinding output
        /// otherwise. The DOM document is handed to ZS.sh even when writing fails.
        /// </summary>
        public void Jh(System.IO.Stream stream)
        {
            dEy self = this;
            byte[] data = null;
            self.CheckDocumentCreated();
            SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument ();


            try
            {
                SBXMLCore.TElXMLDOMElement root;
                if (request != null)
                {
                    request.CustomPrefix = protocolPrefix;
                    root = request.SaveToXML(document);
                }
                else if (response != null)
                {
                    response.CustomPrefix = protocolPrefix;
                    // For a Response element, BodyOnly and each assertion's prefix are set just
                    // before SaveToXML, so changes made through z after Jk still take effect.
                    if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
                    {
                        (response as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = bodyOnly;
                        int last = (response as SBXMLSAMLProtocol.TElSAMLResponseElement).AssertionCount - 1;
                        int index = 0;
                        if (index <= last)
                        {
                            last++;
                            do
                            {
                                (response as SBXMLSAMLProtocol.TElSAMLResponseElement)[index].CustomPrefix = samlPrefix;
                                index++;
                            }
                            while (index != last);
                        }
                    }
                    root = response.SaveToXML(document);
                }
                else
                    root = null;
                // Before appending, root comes from SaveToXML of the message that
                // CheckDocumentCreated confirmed exists.
                document.AppendChild(root);
                if (bindingType == 0)
                {
                    // When saveAsDocument is false, only the root element's OuterXML is written as
                    // UTF-8. When it is true, the whole document goes through SaveToStream.
                    if (!saveAsDocument)
                    {
						string  xml = document.DocumentElement.OuterXML;
                        data = SBStrUtils.__Global.StrToUTF8(xml);
                    }
                    if (saveAsDocument)
                        document.SaveToStream(stream);
                    else
                        SBStreams.__Global.StreamWrite(stream, data);
                }
                else
                {
                    data = self.SaveBinding(document);
                    SBStreams.__Global.StreamWrite(stream, data);
                }
            }
            finally
            {
                System.Object obj = document;
                ZS.sh(ref obj);
                document = (SBXMLCore.TElXMLDOMDocument)obj;
            }
        }


        /// <summary>
        /// Does the same work as Jh but targets a file. Without a binding and without
        /// saveAsDocument, it writes GetOuterXMLCanonical(1) of the root through WriteFile, rather
        /// than the OuterXML that Jh writes. With saveAsDocument it uses SaveToFile.
        /// </summary>
        public void Jx(String fileName)
        {
            dEy self = this;
            self.CheckDocumentCreated();
            SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument ();

            try
            {
                SBXMLCore.TElXMLDOMElement root;
                if (request != null)
                {
                    request.CustomPrefix = protocolPrefix;
                    root = request.SaveToXML(document);
                }
                else if (response != null)
                {
                    response.CustomPrefix = protocolPrefix;
                    if (response is SBXMLSAMLProtocol.TElSAMLResponseElement)
                    {
                        (response as SBXMLSAMLProtocol.TElSAMLResponseElement).BodyOnly = bodyOnly;
                        int last = (response as SBXMLSAMLProtocol.TElSAMLResponseElement).AssertionCount- 1;
                        int index = 0;
                        if (index <= last)
                        {
                            last++;
                            do
                            {
                                (response as SBXMLSAMLProtocol.TElSAMLResponseElement)[index].CustomPrefix = samlPrefix;
                                index++;
                            }
                            while (index != last);
                        }
                    }
                    root = response.SaveToXML(document);
                }
                else
                    root = null;
                document.AppendChild(root);
                if (bindingType == 0)
                {
                    if (!saveAsDocument)
                    {
                        string xml = document.DocumentElement.GetOuterXMLCanonical((short)(1));
                        byte[] data = SBStrUtils.__Global.StrToUTF8(xml);
                        self.WriteFile(fileName, data);
                    }
                    else
                        document.SaveToFile(fileName);
                }
                else
                {
                    // Binding output goes through WriteFile, so it creates or truncates fileName
                    // just like the plain XML path.
                    byte[] data = self.SaveBinding(document);
                    self.WriteFile(fileName, data);
                }
            }
            finally
            {
                System.Object obj = document;
                ZS.sh(ref obj);
                document = (SBXMLCore.TElXMLDOMDocument)obj;
            }
        }


        /// <summary>
        /// Runs Jh into an in-memory stream, rewinds to position 0 and returns every byte written,
        /// so the result matches Jh's output exactly.
        /// </summary>
        public byte[] iw()
        {
            dEy self = this;
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            try
            {
                self.Jh(stream);
                SBStreams.__Global.StreamSetPosition(stream, 0);
                return SBStreams.__Global.StreamReadAll(stream);
            }
            finally
            {
                System.Object obj = stream;
                ZS.sh(ref obj);
                stream = (System.IO.MemoryStream)obj;
            }
        }


        /// <summary>
        /// Decodes the bytes from iw as UTF-8. Binding output and plain XML are both produced as
        /// UTF-8, so they come back as text unchanged.
        /// </summary>
        public String iy()
        {
            dEy self = this;
            return SBStrUtils.__Global.UTF8ToStr(self.iw());
        }


        /// <summary>
        /// Appends one assertion built by CreateAssertion from the current assertion settings, and
        /// returns its index from ArrayList.Add. For an authorization decision query without
        /// Evidence, the Evidence element is created first and assertions points at its list. With
        /// no list, Zt is thrown.
        /// </summary>
        public int iu()
        {
            dEy self = this;
            if ((request != null)&&(request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)&& ((request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence == null))
            {
                (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
                assertions = (request as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
            }
            if (assertions == null)
                throw new Zt(30408711, "Document not created or assertions are not supported for selected output type");
            return assertions.Add(self.CreateAssertion());
        }


        /// <summary>
        /// Resets the assertion settings, issuer, subject and the assertion-side lists. This lets
        /// the next iu call build an assertion without carrying over the previous one's conditions,
        /// statements or attributes.
        /// </summary>
        public void iZ()
        {
            assertionSettings.y();
            assertionIssuer.JY();
            assertionSubject.JY();
            assertionSubjectConfirmationList.Clear();
            conditionList.Clear();
            statementList.Clear();
            assertionAttributeList.Clear();
        }


        /// <summary>
        /// Hands the assertion at index to ZS.sh and removes it from the list. Unlike iu, JM, JG
        /// and T, it returns quietly when there is no assertion list.
        /// </summary>
        public void Jw(int index)
        {
            if (assertions == null)
                return;
            if ((index < 0)||(index >= assertions.Count))
                ZS.Q(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            Object obj = assertion;
            ZS.sh(ref obj);
            assertion = (SBXMLSAMLCore.TElSAMLAssertionType)obj;
            assertions.RemoveAt(index);
        }


        /// <summary>
        /// Hands each assertion to ZS.sh and then empties the list. A null or empty list returns at
        /// once.
        /// </summary>
        public void ab()
        {
            if ((assertions == null)||(assertions .Count == 0))
                return;
            int last = assertions.Count- 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
                    Object obj = assertion;
                    ZS.sh(ref obj);
                    assertion = (SBXMLSAMLCore.TElSAMLAssertionType)obj;
                    index++;
                }
                while (index != last);
            }
            assertions.Clear();
        }


        /// <summary>
        /// Adds an assertion built from the current settings to the Advice of the assertion at
        /// index, creating the Advice when it is missing. It returns the index within that Advice.
        /// For an ID or URI reference, nothing is added and -1 is returned.
        /// </summary>
        public int JM(int index)
        {
            dEy self = this;
            int result = -1;
            if (assertions == null)
                throw new Zt(30408711, "Document not created or assertions are not supported for selected output type");
            if ((index < 0)||(index >= assertions.Count))
                ZS.Q(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                if ((assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice == null)
                    (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice = new SBXMLSAMLCore.TElSAMLAdviceElement();
                result = (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice.AddAssertion(self.CreateAssertion());
            }
            return result;
        }


        /// <summary>
        /// Drops the whole Advice of the assertion at index, handing it to ZS.sh and setting the
        /// property to null. Reference assertions are left as they are.
        /// </summary>
        public void JG(int index)
        {
            if (assertions == null)
                throw new Zt(30408711, "Document not created or assertions are not supported for selected output type");
            if ((index < 0)||(index >= assertions.Count))
                ZS.Q(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                SBXMLSAMLCore.TElSAMLAdviceElement advice = (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice;
                Object obj = advice;
                ZS.sh(ref obj);
                advice = (SBXMLSAMLCore.TElSAMLAdviceElement)obj;
                (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice = null;
            }
        }


        /// <summary>
        /// Removes one advice assertion at adviceIndex from the assertion at index. When that
        /// leaves the Advice with a count of 0, the Advice is handed to ZS.sh and removed, so the
        /// saved assertion carries no empty Advice element.
        /// </summary>
        public void T(int index, int adviceIndex)
        {
            if (assertions == null)
                throw new Zt(30408711, "Document not created or assertions are not supported for selected output type");
            if ((index < 0)||(index >= assertions.Count))
                ZS.Q(index, "Assertion index is out of bounds");
            SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
            if (assertion is SBXMLSAMLCore.TElSAMLAssertionElement)
            {
                if ((adviceIndex < 0)||(adviceIndex >= (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice.AssertionCount))
                    ZS.Q(index, "Advice assertion index is out of bounds");
                SBXMLSAMLCore.TElSAMLAdviceElement advice = (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice;
                advice.RemoveAssertion(adviceIndex);
                if (advice.AssertionCount == 0)
                {
                    Object obj = advice;
                    ZS.sh(ref obj);
                    advice = (SBXMLSAMLCore.TElSAMLAdviceElement)obj;
                    (assertion as SBXMLSAMLCore.TElSAMLAssertionElement).Advice = null;
                }
            }
        }


        /// <summary>
        /// Returns the shared Fo instance, which the name-based setters and the string accessors
        /// call through.
        /// </summary>
        public override ZE.LR si()
        {
            return dEy.Fo.Instance;
        }

        /// <summary>
        /// Shared factory for this class. sn reports typeof(dEy), Cq creates a new dEy for a
        /// component and context, and a single Instance is built by the static constructor.
        /// </summary>
        public class Fo : dEQ.FB
        {
            static internal readonly dEy.Fo Instance;
            public Fo()
            {
            }
            public override Type sn()
            {
                return typeof(dEy);
            }
            static Fo()
            {
                Instance = new dEy.Fo();
            }
            public override Object Cq(Object component, Object context)
            {
                return new dEy(component, context);
            }
        }
    }
}
