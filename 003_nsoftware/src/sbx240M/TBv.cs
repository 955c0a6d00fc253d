/*
 * Builds outgoing SAML protocol messages. AV creates a request or response element for the chosen
 * content type. The adders (q, b, x, Iz, B, J, I) fill shared lists of conditions, IDP entries,
 * subject confirmations, statements and attributes, and Iy turns those lists into an assertion.
 * AG, Au, IB and IU serialize the message: each first checks that AV has run, then UpdateDocument
 * reapplies encryption, signing and list contents before the XML is built. Output is either plain
 * XML or, when a binding is set, the result of ApplyBinding. Named options are read and written
 * through the iU and b overrides, and Reset returns all state to empty.
 */
namespace sbx240M
{
	using System;
	using System.IO;
	using SBXMLCore;
	using SBXMLSAMLBind;
	using SBXMLSAMLCore;
	using SBXMLSAMLProtocol;
	using SBXMLUtils;

	/// <summary>
	/// Holds the state for one message at a time. The *List fields are the working stores that
	/// every Fill method reads, and the matching public fields either point at the same list or are
	/// null. Because assertions are built from the same shared lists, callers fill the lists, call
	/// Iy, then call IO before describing the next assertion.
	/// </summary>
	public class TBv : TBn
	{
		 /// <summary>
		 /// Set only when the constructor's ownerObject is a TBJ; otherwise it stays null.
		 /// </summary>
		 protected TBJ owner;

		 /// <summary>
		 /// At most one of request and response is filled by AV. CheckDocumentCreated and the save
		 /// methods test request first, so a non-null request wins.
		 /// </summary>
		 protected TElSAMLRequestAbstractType request;

		 protected TElSAMLStatusResponseType response;

		 /// <summary>
		 /// Created as a TElSAMLEncryptionHandler in AV; SetupEncryption casts it to that type. The
		 /// same handler is passed to every element-filling call and becomes the Handler of
		 /// encrypted assertions.
		 /// </summary>
		 protected TElSAMLSecurityHandler securityHandler;

		 /// <summary>
		 /// Live assertion list taken from the current response or from the Evidence of an
		 /// authorization decision query. It stays null for other content types, which makes Iy
		 /// throw.
		 /// </summary>
		 protected System.Collections.ArrayList assertions;

		 /// <summary>
		 /// Every assertion added through Iy, in order, so that a later assertion can name an
		 /// earlier one as its parent by index.
		 /// </summary>
		 protected System.Collections.ArrayList addedAssertions;

		 /// <summary>
		 /// Signer for the message itself. Its handler goes into the header when message.Z() is
		 /// true.
		 /// </summary>
		 protected TBi documentSigner;

		 /// <summary>
		 /// Holds one signer per signed, non-encrypted assertion, so that each assertion's handler
		 /// stays referenced until the signers are cleared.
		 /// </summary>
		 protected System.Collections.ArrayList assertionSigners;

		 protected TBg message;

		 /// <summary>
		 /// conditionsList is what FillAssertion and authnRequest.w read; conditions is what R
		 /// returns, either the same list or null after G(null). The statement, subject
		 /// confirmation, IDP entry, attribute and certificate pairs below follow the same rule.
		 /// </summary>
		 protected TBP conditionsList;

		 protected TBP conditions;

		 protected TBL statementsList;

		 protected TBL statements;

		 protected TBo subjectConfirmationsList;

		 protected TBo subjectConfirmations;

		 protected TBs idpEntriesList;

		 protected TBs idpEntries;

		 /// <summary>
		 /// Owned copy made by P; the caller's object is not kept.
		 /// </summary>
		 protected TwL signingCertificate;

		 protected TwB certificatesList;

		 protected TwB certificates;

		 protected TLP manageNameIDRequest;

		 protected TLu assertionInfo;

		 /// <summary>
		 /// Text that Tfw.B splits into the references written into an assertion ID request.
		 /// </summary>
		 protected string assertionIDRequestRefs;

		 protected TBT logoutRequest;

		 protected TLo authnQuery;

		 protected string artifact;

		 protected TLe nameIDMappingRequest;

		 protected TBw authzDecisionQuery;

		 protected TLs artifactInfo;

		 protected Pr signingKey;

		 protected TLa responseInfo;

		 protected TLi authnRequest;

		 protected TBy bindingInfo;

		 protected TBM attributesList;

		 protected TBM attributes;

		 protected TwL encryptionCertificate;

		 /// <summary>
		 /// Custom prefixes applied at save time, protocolPrefix on the request or response and
		 /// assertionPrefix on each assertion inside a response.
		 /// </summary>
		 protected string protocolPrefix;

		 protected string assertionPrefix;

		 /// <summary>
		 /// Copied onto a TElSAMLResponseElement in AG and Au; AV sets it to true for content type
		 /// 12.
		 /// </summary>
		 protected bool bodyOnly;

		 /// <summary>
		 /// When non-empty, overrides the key data list that SetupSignatureHandler would otherwise
		 /// build from fzi.H() bits.
		 /// </summary>
		 protected string keyDataElements;

		 /// <summary>
		 /// Clears every list and signer, calls the reset method of each helper object, and empties
		 /// the string options and bodyOnly. AA, P and Z are given null, so they create no new
		 /// copies. securityHandler, request and response are passed to Jx.xg and take whatever it
		 /// returns. Runs at the end of the constructor and from xp.
		 /// </summary>
		 private void Reset()
		 {
			 this.message.S();
			 conditionsList.Clear();
			 this.statementsList.Clear();
			 subjectConfirmationsList.Clear();
			 idpEntriesList.Clear();
			 attributesList.Clear();
			 certificatesList.Clear();
			 documentSigner.G();
			 assertionSigners.Clear();
			 addedAssertions.Clear();
			 this.manageNameIDRequest.S();
			 logoutRequest.n();
			 authnQuery.oL();
			 assertionInfo.S();
			 nameIDMappingRequest.q();
			 authzDecisionQuery.I();
			 artifactInfo.q();
			 responseInfo.B();
			 authnRequest.y();
			 bindingInfo.oL();
			 AA(null);
			 P(null);
			 Z(null);
			 object obj = securityHandler;
			 Jx.xg(ref obj);
			 securityHandler = (TElSAMLSecurityHandler)obj;
			 obj = request;
			 Jx.xg(ref obj);
			 request = (TElSAMLRequestAbstractType)obj;
			 obj = response;
			 Jx.xg(ref obj);
			 response = (TElSAMLStatusResponseType)obj;
			 assertionIDRequestRefs = "";
			 artifact = "";
			 fzh = "";
			 assertionPrefix = "";
			 protocolPrefix = "";
			 bodyOnly = (bool)false;
			 this.keyDataElements = "";
		 }

		 protected void CheckDocumentCreated()
		 {
			 // Throws only when neither a request nor a response element exists. AV is the only
			 // method here that creates one, so every save path must come after AV.
			 if (request != null ? false : response == null)
			 {
				 throw new Ju(30408711, "New document is not created");
			 }

		 }

		 /// <summary>
		 /// Copies the header values held in message onto a request element. Both AV and
		 /// UpdateDocument call it, so the header is rewritten on each save.
		 /// </summary>
		 protected void FillRequestHeader(TElSAMLRequestAbstractType target)
		 {
			 target.Consent = this.message.cw();
			 target.Destination = this.message.ck();
			 target.Version = this.message.cc();
			 // When Jx.xY is true for message.cq(), a fresh ID is generated and passed to
			 // message.Tg. Otherwise the stored value is used as is.
			 if (Jx.xY(this.message.cq()))
			 {
				 target.ID = SBXMLSAMLCore.__Global.GenerateID();
				 this.message.Tg(target.ID);
			 }
			 else
			 {
				 target.ID = this.message.cq();
			 }

			 // Same choice for the timestamp: the current UTC time, whose Jx.xF form is passed to
			 // message.Tw, or Jx.xm applied to message.cS().
			 if (Jx.xY(this.message.cS()))
			 {
				 target.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
				 this.message.Tw(Jx.xF(target.IssueInstant));
			 }
			 else
			 {
				 target.IssueInstant = Jx.xm(this.message.cS());
			 }

			 // An existing Issuer element is reused, so repeated saves refill the same element
			 // instead of replacing it.
			 if (target.Issuer == null)
			 {
				 target.Issuer = new TElSAMLIssuerElement();
			 }

			 this.message.cY().k(target.Issuer, securityHandler);
			 // Only a signed header gets documentSigner's handler. Setting null otherwise keeps a
			 // handler from an earlier signed save from being applied.
			 target.Signed = this.message.Z();
			 if (this.message.Z())
			 {
				 target.Handler = documentSigner.A;
			 }
			 else
			 {
				 target.Handler = null;
			 }

		 }

		 /// <summary>
		 /// Same steps as FillRequestHeader, with InResponseTo also copied for responses.
		 /// </summary>
		 protected void FillResponseHeader(TElSAMLStatusResponseType target)
		 {
			 target.Consent = this.message.cw();
			 target.Destination = this.message.ck();
			 target.Version = this.message.cc();
			 target.InResponseTo = this.message.cF();
			 if (Jx.xY(this.message.cq()))
			 {
				 target.ID = SBXMLSAMLCore.__Global.GenerateID();
				 this.message.Tg(target.ID);
			 }
			 else
			 {
				 target.ID = this.message.cq();
			 }

			 if (Jx.xY(this.message.cS()))
			 {
				 target.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
				 this.message.Tw(Jx.xF(target.IssueInstant));
			 }
			 else
			 {
				 target.IssueInstant = Jx.xm(this.message.cS());
			 }

			 if (target.Issuer == null)
			 {
				 target.Issuer = new TElSAMLIssuerElement();
			 }

			 this.message.cY().k(target.Issuer, securityHandler);
			 target.Signed = this.message.Z();
			 if (this.message.Z())
			 {
				 target.Handler = documentSigner.A;
			 }
			 else
			 {
				 target.Handler = null;
			 }

		 }

		 /// <summary>
		 /// Rebuilds subject from scratch, starting with Clear. The name ID element is written
		 /// through nameID.k unless nameID.op() is true, in which case ID is set to null. Then one
		 /// confirmation element is added for each entry in confirmations, in list order.
		 /// </summary>
		 protected void FillSubject(TLJ nameID, Je confirmations, TElSAMLSubjectElement subject)
		 {
			 subject.Clear();
			 if (!nameID.op())
			 {
				 if (subject.ID == null)
				 {
					 subject.ID = new TElSAMLNameIDElement();
				 }

				 nameID.k(subject.ID, securityHandler);
			 }
			 else
			 {
				 subject.ID = null;
			 }

			 // The loop runs index from 0 to Count-1 by pre-incrementing last. With three
			 // confirmations, last goes 2 to 3 and indices 0, 1, 2 are visited. With none, last is
			 // -1 and the body never runs.
			 int last = confirmations.get_Count() - 1;
			 int index = 0;
			 if (index <= last)
			 {
				 last++;
				 do
				 {
					 int confirmationIndex = subject.AddSubjectConfirmation();
					 TElSAMLSubjectConfirmationElement confirmation = subject[confirmationIndex];
					 (confirmations.J(index) as TLk).w(confirmation, securityHandler);
					 index++;
				 }	while (index != last);
			 }

		 }

		 /// <summary>
		 /// Fills one assertion element from assertionInfo and the shared lists. Unlike the message
		 /// header, a generated ID or instant is not stored back into assertionInfo.
		 /// </summary>
		 protected void FillAssertion(TElSAMLAssertionElement target)
		 {
			 if (Jx.xY(assertionInfo.ck()))
			 {
				 target.ID = SBXMLSAMLCore.__Global.GenerateID();
			 }
			 else
			 {
				 target.ID = assertionInfo.ck();
			 }

			 if (Jx.xY(assertionInfo.cS()))
			 {
				 target.IssueInstant = SBDateUtils.__Global.DateTimeUtcNow();
			 }
			 else
			 {
				 target.IssueInstant = Jx.xm(assertionInfo.cS());
			 }

			 // The Conditions element is created only when at least one condition exists, so an
			 // empty list leaves Conditions absent.
			 if (conditionsList.get_Count() > 0)
			 {
				 target.Conditions = new TElSAMLConditionsElement();
				 FillConditions(conditionsList, target.Conditions);
			 }

			 target.Version = assertionInfo.cc();
			 target.Signed = assertionInfo.R();
			 TBi signer;
			 // Encrypted assertions get no signer of their own here. CreateAssertion has already
			 // set their Handler to securityHandler, and this step leaves it untouched.
			 if (target.Signed && !(target is TElSAMLEncryptedAssertionElement))
			 {
				 signer = new TBi();
				 SetupSignatureHandler(true, signer);
				 target.Handler = signer.A;
				 assertionSigners.Add((object)signer);
			 }

			 // An issuer is required: if assertionInfo.cE().op() is true, the method throws before
			 // any subject or statements are added.
			 if (!assertionInfo.cE().op())
			 {
				 target.Issuer = new TElSAMLIssuerElement();
				 assertionInfo.cE().k(target.Issuer, securityHandler);
			 }
			 else
			 {
				 throw new Ju(30408708, "Assertion issuer is not set");
			 }

			 // The subject uses the shared subjectConfirmationsList. IO does not clear that list,
			 // so confirmations carry over to later assertions.
			 if (!assertionInfo.cu().op())
			 {
				 target.Subject = new TElSAMLSubjectElement();
				 FillSubject(assertionInfo.cu(), subjectConfirmationsList, target.Subject);
			 }

			 // Each statement's element comes from TLD.WD and is added in list order.
			 int last = this.statementsList.get_Count() - 1;
			 int index = 0;
			 if (index <= last)
			 {
				 last++;
				 do
				 {
					 TLD statement = this.statementsList.J(index) as TLD;
					 TElSAMLStatementAbstractType element = statement.WD(securityHandler);
					 target.AddStatement(element);
					 // Kind 1 statements are treated as attribute statements. They receive every
					 // attribute whose X() equals the statement's position. Example: with
					 // statements [kind 0, kind 1] and attributes with X() values 0, 1, 1,
					 // statement 1 gets the last two, and the first attribute is dropped because
					 // statement 0 is not kind 1.
					 if (statement.qM() == 1)
					 {
						 (element as TElSAMLAttributeStatementElement).Clear();
						 int lastAttribute = attributesList.get_Count() - 1;
						 int attributeIndex = 0;
						 if (attributeIndex <= lastAttribute)
						 {
							 lastAttribute++;
							 do
							 {
								 TLh attribute = attributesList.J(attributeIndex) as TLh;
								 if (attribute.X() == index)
								 {
									 TElSAMLAttributeElement attributeElement = new TElSAMLAttributeElement();
									 attribute.xi(attributeElement, securityHandler);
									 (element as TElSAMLAttributeStatementElement).AddAttribute(attributeElement);
								 }

								 attributeIndex++;
							 }						 while (attributeIndex != lastAttribute);
						 }

					 }

					 index++;
				 }				 while (index != last);
			 }

		 }

		 /// <summary>
		 /// Conditions of type 3 and 4 become the element's NotBefore and NotOnOrAfter attributes.
		 /// Every other type is added as a child condition through condition.k(). If several
		 /// entries have type 3, the last one wins.
		 /// </summary>
		 protected void FillConditions(TBP source, TElSAMLConditionsElement target)
		 {
			 target.Clear();
			 int last = source.get_Count() - 1;
			 int index = 0;
			 if (index <= last)
			 {
				 last++;
				 do
				 {
					 TLn condition = source.J(index) as TLn;
					 if (condition.d() == 3)
					 {
						 target.NotBefore = Jx.xm(condition.a());
					 }
					 else
					 {
						 if (condition.d() == 4)
						 {
							 target.NotOnOrAfter = Jx.xm(condition.a());
						 }
						 else
						 {
							 target.AddCondition(condition.k());
						 }

					 }

					 index++;
				 }				 while (index != last);
			 }

		 }

		 /// <summary>
		 /// Chooses the assertion form from assertionInfo.Z(): 0 an ID reference (value cq()), 1 a
		 /// URI reference (value cw()), 2 a full assertion, 3 an encrypted assertion. Any other
		 /// value throws.
		 /// </summary>
		 protected TElSAMLAssertionType CreateAssertion()
		 {
			 TElSAMLAssertionType result;
			 if (assertionInfo.Z() == 0)
			 {
				 result = new TElSAMLAssertionIDRefElement();
				 (result as TElSAMLAssertionIDRefElement).Value = assertionInfo.cq();
			 }
			 else
			 {
				 if (assertionInfo.Z() == 1)
				 {
					 result = new TElSAMLAssertionURIRefElement();
					 (result as TElSAMLAssertionURIRefElement).Value = assertionInfo.cw();
				 }
				 else
				 {
					 if (assertionInfo.Z() == 2)
					 {
						 result = new TElSAMLAssertionElement();
						 FillAssertion(result as TElSAMLAssertionElement);
					 }
					 else
					 {
						 if (assertionInfo.Z() == 3)
						 {
							 // The handler is set before FillAssertion, which is how the encrypted
							 // branch there keeps securityHandler instead of a signer.
							 result = new TElSAMLEncryptedAssertionElement();
							 result.Handler = securityHandler;
							 FillAssertion(result as TElSAMLEncryptedAssertionElement);
						 }
						 else
						 {
							 throw new Ju(30408708, "Invalid assertion type");
						 }

					 }

				 }

			 }

			 return result;
		 }

		 /// <summary>
		 /// FileMode.Create creates or truncates the file, so the old content is gone even when
		 /// nothing is written. FileShare.Read lets other readers open it meanwhile.
		 /// </summary>
		 protected void WriteFile(string fileName, byte[] data)
		 {
			 Stream stream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			 try
			 {
				 // Null and zero-length data are both skipped, which leaves an empty file.
				 if (data != null ? !(((System.Array)data).Length == 0) : false)
				 {
					 stream.Write(data, 0, ((System.Array)data).Length);
				 }

			 }
			 finally
			 {
				 stream.Close();
			 }

		 }

		 /// <summary>
		 /// Wraps the saved XML document in the binding chosen by bindingInfo.sc(): 3 and 5 use
		 /// redirect, 4 POST, 1 SOAP. Any other value goes to Jx.w. The result is the binding's
		 /// output text as UTF-8 bytes, and the artifact and binding objects are passed to Jx.xg in
		 /// the finally block on every exit.
		 /// </summary>
		 protected byte[] ApplyBinding(TElXMLDOMDocument document)
		 {
			 byte[] artifactData = null;
			 TElSAMLArtifact samlArtifact = null;
			 TElSAMLBinding binding = null;
			 try
			 {
				 // Optional redirect settings such as signature algorithm and encoding are applied
				 // only when their text is non-empty. Null and "" both leave the binding's own
				 // defaults.
				 if (bindingInfo.sc() != 3 ? bindingInfo.sc() == 5 : true)
				 {
					 binding = new TElSAMLRedirectBinding();
					 (binding as TElSAMLRedirectBinding).URL = bindingInfo.st();
					 (binding as TElSAMLRedirectBinding).RelayState = bindingInfo.sW();
					 (binding as TElSAMLRedirectBinding).ForceSign = bindingInfo.sK();
					 string signatureAlg = bindingInfo.se();
					 int signatureAlgLength;
					 if ((object)signatureAlg != null)
					 {
						 signatureAlgLength = signatureAlg.Length;
					 }
					 else
					 {
						 signatureAlgLength = 0;
					 }

					 if (signatureAlgLength > 0)
					 {
						 (binding as TElSAMLRedirectBinding).SignatureAlg = bindingInfo.se();
					 }

					 string encoding = bindingInfo.sA();
					 int encodingLength;
					 if ((object)encoding != null)
					 {
						 encodingLength = encoding.Length;
					 }
					 else
					 {
						 encodingLength = 0;
					 }

					 if (encodingLength > 0)
					 {
						 (binding as TElSAMLRedirectBinding).Encoding = bindingInfo.sA();
					 }

					 // A key is handed to the redirect binding only when bindingInfo.sN() is true,
					 // signingKey exists, and signingKey.A is public key material. Any other kind
					 // of key is ignored.
					 if (bindingInfo.sN() && signingKey != null ? (signingKey.A) is SBPublicKeyCrypto.TElPublicKeyMaterial : false)
					 {
						 (binding as TElSAMLRedirectBinding).KeyMaterial = signingKey.A as SBPublicKeyCrypto.TElPublicKeyMaterial;
					 }

					 // sc() value 5 also builds an artifact from artifactInfo. SaveToBuffer runs
					 // twice: once with an empty array and size 0, then again after Jx.f has been
					 // applied to the array with the size from the first call.
					 if (bindingInfo.sc() == 5)
					 {
						 samlArtifact = new TElSAMLArtifact();
						 samlArtifact.Initialize(artifactInfo.qg());
						 samlArtifact.EndPointIndex = (ushort)artifactInfo.V();
						 samlArtifact.SourceID = artifactInfo.Z();
						 int size = 0;
						 artifactData = SBUtils.__Global.EmptyArray();
						 samlArtifact.SaveToBuffer(ref artifactData, ref size);
						 artifactData = Jx.f(artifactData, size);
						 samlArtifact.SaveToBuffer(ref artifactData, ref size);
					 }

				 }
				 else
				 {
					 if (bindingInfo.sc() == 4)
					 {
						 binding = new TElSAMLPOSTBinding();
						 (binding as TElSAMLPOSTBinding).URL = bindingInfo.st();
						 (binding as TElSAMLPOSTBinding).Mode = Tfw.M(bindingInfo.ss());
						 (binding as TElSAMLPOSTBinding).RelayState = bindingInfo.sW();
						 (binding as TElSAMLPOSTBinding).Body = bindingInfo.sr();
						 string formTemplate = bindingInfo.so();
						 int formTemplateLength;
						 if ((object)formTemplate != null)
						 {
							 formTemplateLength = formTemplate.Length;
						 }
						 else
						 {
							 formTemplateLength = 0;
						 }

						 if (formTemplateLength > 0)
						 {
							 (binding as TElSAMLPOSTBinding).FormTemplate = bindingInfo.so();
						 }

					 }
					 else
					 {
						 if (bindingInfo.sc() == 1)
						 {
							 binding = new TElSAMLSOAPBinding();
						 }
						 else
						 {
							 Jx.w(30408706, "Invalid SAML binding type");
						 }

					 }

				 }

				 // Artifact output encodes only the artifact bytes. Otherwise content types 11 and
				 // 12 are written as responses and every other type as a request.
				 if (bindingInfo.sc() == 5)
				 {
					 return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactData));
				 }
				 else
				 {
					 if (this.message.cM() != 11 ? this.message.cM() == 12 : true)
					 {
						 return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
					 }
					 else
					 {
						 return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
					 }

				 }

			 }
			 finally
			 {
				 object obj;
				 if (samlArtifact != null)
				 {
					 obj = samlArtifact;
					 Jx.xg(ref obj);
					 samlArtifact = (TElSAMLArtifact)obj;
				 }

				 if (binding != null)
				 {
					 obj = binding;
					 Jx.xg(ref obj);
					 binding = (TElSAMLBinding)obj;
				 }

			 }

		 }

		 /// <summary>
		 /// The document signer receives full signature settings only when message.Z() is true;
		 /// certificates and key data are set on it either way.
		 /// </summary>
		 protected void SetupSigner()
		 {
			 SetupSignatureHandler(this.message.Z(), documentSigner);
		 }

		 /// <summary>
		 /// Expects securityHandler to be a TElSAMLEncryptionHandler, which AV creates. The
		 /// certificate is refreshed from encryptionCertificate on every call, so clearing it
		 /// through AA(null) before a save drops encryption settings.
		 /// </summary>
		 protected void SetupEncryption()
		 {
			 if (encryptionCertificate != null)
			 {
				 (securityHandler as TElSAMLEncryptionHandler).Certificate = encryptionCertificate.dE();
			 }
			 else
			 {
				 (securityHandler as TElSAMLEncryptionHandler).Certificate = null;
			 }

			 if ((securityHandler as TElSAMLEncryptionHandler).Certificate != null)
			 {
				 TBZ algorithmInfo = new TBZ();
				 try
				 {
					 // The algorithm name from fzi.J() is looked up through Toa.R. On success the
					 // method and key size come from algorithmInfo.A and .G. On failure Jx.w
					 // receives a message that includes the name.
					 if (Toa.R(fzi.J(), algorithmInfo))
					 {
						 (securityHandler as TElSAMLEncryptionHandler).EncryptionMethod = (short)algorithmInfo.A;
						 (securityHandler as TElSAMLEncryptionHandler).KeyBits = algorithmInfo.G;
					 }
					 else
					 {
						 Jx.w(1048584, "Unsupported encryption algorithm: " + fzi.J());
					 }

				 }
				 finally
				 {
					 object obj = algorithmInfo;
					 Jx.xg(ref obj);
					 algorithmInfo = (TBZ)obj;
				 }

			 }

		 }

		 /// <summary>
		 /// Configures one signer, either the document signer or a per-assertion one. Reference
		 /// validation is always switched on, and certificate and storage are copied into the
		 /// signer's own fzj and fzk objects instead of being shared with this class.
		 /// </summary>
		 protected void SetupSignatureHandler(bool signDocument, TBi signer)
		 {
			 (signer.A as TElSAMLSignatureHandler).ValidateReferences = (bool)true;
			 if (signingCertificate != null)
			 {
				 signingCertificate.dE().Clone(signer.fzj, (bool)true);
				 (signer.A as TElSAMLSignatureHandler).Certificate = signer.fzj;
			 }
			 else
			 {
				 (signer.A as TElSAMLSignatureHandler).Certificate = null;
			 }

			 // The cert storage is used only when the certificates field is non-null and the list
			 // holds at least one entry. After Aw(null) the storage is dropped even if
			 // certificatesList was filled earlier.
			 if (certificates != null ? certificatesList.get_Count() > 0 : false)
			 {
				 TTg.n(certificatesList, signer.fzk, (bool)true);
				 (signer.A as TElSAMLSignatureHandler).CertStorage = signer.fzk;
			 }
			 else
			 {
				 (signer.A as TElSAMLSignatureHandler).CertStorage = null;
			 }

			 // Algorithm settings apply only when signing. Bit 1 of fzi.H() sets
			 // SignatureAfterIssuer and bit 2 sets SignatureBeforeDescriptor. Example: H() = 3
			 // sets both, H() = 2 only the second.
			 if (signDocument)
			 {
				 string canonicalizationMethod = fzi.u();
				 int canonicalizationMethodLength;
				 if ((object)canonicalizationMethod != null)
				 {
					 canonicalizationMethodLength = canonicalizationMethod.Length;
				 }
				 else
				 {
					 canonicalizationMethodLength = 0;
				 }

				 if (canonicalizationMethodLength > 0)
				 {
					 (signer.A as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(fzi.u());
				 }

				 string signatureMethod = fzi.P();
				 int signatureMethodLength;
				 if ((object)signatureMethod != null)
				 {
					 signatureMethodLength = signatureMethod.Length;
				 }
				 else
				 {
					 signatureMethodLength = 0;
				 }

				 if (signatureMethodLength > 0)
				 {
					 (signer.A as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(fzi.P());
				 }
				 else
				 {
					 // With no signature method configured, an EC key in the signing certificate
					 // selects the ECDSA-SHA256 URI. Other keys keep the handler's default.
					 if (signer.fzj != null ? (signer.fzj.KeyMaterial) is SBPublicKeyCrypto.TElECKeyMaterial : false)
					 {
						 (signer.A as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod("http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
					 }

				 }

				 string digestMethod = fzi.O();
				 int digestMethodLength;
				 if ((object)digestMethod != null)
				 {
					 digestMethodLength = digestMethod.Length;
				 }
				 else
				 {
					 digestMethodLength = 0;
				 }

				 // A digest value that does not start with "http" is passed through Tfw.I, and the
				 // result is written back with fzi.G before the URI lookup, so the stored setting
				 // changes after the first signed save.
				 if (digestMethodLength > 0)
				 {
					 if (!SBStrUtils.__Global.StringStartsWith(fzi.O(), "http", (bool)true))
					 {
						 fzi.G(Tfw.I(fzi.O(), (bool)true));
					 }

					 (signer.A as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(fzi.O());
				 }

				 (signer.A as TElSAMLSignatureHandler).SignatureAfterIssuer = (bool)((fzi.H() & 1) == 1);
				 (signer.A as TElSAMLSignatureHandler).SignatureBeforeDescriptor = (bool)((fzi.H() & 2) == 2);
			 }

			 string keyData = this.keyDataElements;
			 int keyDataLength;
			 if ((object)keyData != null)
			 {
				 keyDataLength = keyData.Length;
			 }
			 else
			 {
				 keyDataLength = 0;
			 }

			 // keyDataElements, when non-empty, is used verbatim. Otherwise bits 4, 8, 16, 32 and
			 // 64 of fzi.H() each add a name followed by a comma. Example: H() = 36 gives
			 // "IssuerSerial,Certificate,", trailing comma included.
			 if (keyDataLength > 0)
			 {
				 signer.fzl = this.keyDataElements;
			 }
			 else
			 {
				 string elements = "";
				 if ((fzi.H() & 4) == 4)
				 {
					 elements += "IssuerSerial,";
				 }

				 if ((fzi.H() & 8) == 8)
				 {
					 elements += "SKI,";
				 }

				 if ((fzi.H() & 16) == 16)
				 {
					 elements += "SubjectName,";
				 }

				 if ((fzi.H() & 32) == 32)
				 {
					 elements += "Certificate,";
				 }

				 if ((fzi.H() & 64) == 64)
				 {
					 elements += "CRL,";
				 }

				 string elementsValue = elements;
				 int elementsLength;
				 if ((object)elements != null)
				 {
					 elementsLength = elementsValue.Length;
				 }
				 else
				 {
					 elementsLength = 0;
				 }

				 // With no bits set the string stays empty and fzl is left as it was.
				 if (elementsLength > 0)
				 {
					 signer.fzl = elements;
				 }

			 }

		 }

		 protected void ClearAssertionSigners()
		 {
			 assertionSigners.Clear();
		 }

		 public TBP R()
		 {
			 return conditions;
		 }

		 /// <summary>
		 /// Setting the same reference does nothing. A non-null value is passed to
		 /// conditionsList.ib, and conditions then points back at the internal list, so R returns
		 /// that list, never the caller's object. Null clears the list and makes R return null. u,
		 /// k, B(TBs), An and Aw follow the same rule for their lists.
		 /// </summary>
		 public void G(TBP value)
		 {
			 if ((object)value != (object)conditions)
			 {
				 if (value != null)
				 {
					 conditionsList.ib(value);
					 conditions = conditionsList;
				 }
				 else
				 {
					 conditionsList.Clear();
					 conditions = null;
				 }

			 }

		 }

		 public TBL l()
		 {
			 return statements;
		 }
		 public void u(TBL value)
		 {
			 if ((object)value != (object)statements)
			 {
				 if (value != null)
				 {
					 this.statementsList.ib(value);
					 statements = this.statementsList;
				 }
				 else
				 {
					 this.statementsList.Clear();
					 statements = null;
				 }

			 }

		 }

		 public TBo P()
		 {
			 return subjectConfirmations;
		 }

		 public void k(TBo value)
		 {
			 if ((object)value != (object)subjectConfirmations)
			 {
				 if (value != null)
				 {
					 subjectConfirmationsList.ib(value);
					 subjectConfirmations = subjectConfirmationsList;
				 }
				 else
				 {
					 subjectConfirmationsList.Clear();
					 subjectConfirmations = null;
				 }

			 }

		 }

		 public TBs a()
		 {
			 return idpEntries;
		 }

		 public void B(TBs value)
		 {
			 if ((object)value != (object)idpEntries)
			 {
				 if (value != null)
				 {
					 idpEntriesList.ib(value);
					 idpEntries = idpEntriesList;
				 }
				 else
				 {
					 idpEntriesList.Clear();
					 idpEntries = null;
				 }

			 }

		 }

		 public TwL B()
		 {
			 return signingCertificate;
		 }

		 /// <summary>
		 /// The old copy is passed to Jx.xg first. A non-null value is then copied into a new TwL
		 /// through ig; null leaves the field as Jx.xg returned it. R, Z and AA follow the same
		 /// pattern.
		 /// </summary>
		 public void P(TwL value)
		 {
			 object obj = signingCertificate;
			 Jx.xg(ref obj);
			 signingCertificate = (TwL)obj;
			 if (value != null)
			 {
				 signingCertificate = new TwL();
				 signingCertificate.ig(value);
			 }

		 }

		 public TLP O()
		 {
			 return this.manageNameIDRequest;
		 }

		 public string y()
		 {
			 return assertionIDRequestRefs;
		 }

		 public void O(string value)
		 {
			 assertionIDRequestRefs = value;
		 }

		 public TBT Ic()
		 {
			 return logoutRequest;
		 }

		 public TLo II()
		 {
			 return authnQuery;
		 }

		 public string ID()
		 {
			 return artifact;
		 }

		 public void X(string value)
		 {
			 artifact = value;
		 }

		 public TLu IM()
		 {
			 return assertionInfo;
		 }

		 public TLe IK()
		 {
			 return nameIDMappingRequest;
		 }

		 public TBw IF()
		 {
			 return authzDecisionQuery;
		 }

		 public TLs Iw()
		 {
			 return artifactInfo;
		 }

		 public void R(TLs value)
		 {
			 object obj = artifactInfo;
			 Jx.xg(ref obj);
			 artifactInfo = (TLs)obj;
			 if (value != null)
			 {
				 artifactInfo = new TLs();
				 artifactInfo.ig(value);
			 }

		 }

		 public Pr IG()
		 {
			 return signingKey;
		 }

		 public void Z(Pr value)
		 {
			 object obj = signingKey;
			 Jx.xg(ref obj);
			 signingKey = (Pr)obj;
			 if (value != null)
			 {
				 signingKey = new Pr();
				 signingKey.ig(value);
			 }

		 }

		 public TLa Ij()
		 {
			 return responseInfo;
		 }

		 public TLi IE()
		 {
			 return authnRequest;
		 }

		 public TBy IS()
		 {
			 return bindingInfo;
		 }

		 public TBg IQ()
		 {
			 return this.message;
		 }

		 public TBM IR()
		 {
			 return attributes;
		 }

		 public void An(TBM value)
		 {
			 if ((object)value != (object)attributes)
			 {
				 if (value != null)
				 {
					 attributesList.ib(value);
					 attributes = attributesList;
				 }
				 else
				 {
					 attributesList.Clear();
					 attributes = null;
				 }

			 }

		 }

		 /// <summary>
		 /// Reports the size of the live assertion list, or 0 before AV or for content types that
		 /// carry none.
		 /// </summary>
		 public int Ix()
		 {
			 if (assertions != null)
			 {
				 return assertions.Count;
			 }
			 else
			 {
				 return 0;
			 }

		 }

		 public TwL Il()
		 {
			 return encryptionCertificate;
		 }

		 public void AA(TwL value)
		 {
			 object obj = encryptionCertificate;
			 Jx.xg(ref obj);
			 encryptionCertificate = (TwL)obj;
			 if (value != null)
			 {
				 encryptionCertificate = new TwL();
				 encryptionCertificate.ig(value);
			 }

		 }

		 public TwB IN()
		 {
			 return certificates;
		 }

		 public void Aw(TwB value)
		 {
			 if ((object)value != (object)certificates)
			 {
				 if (value != null)
				 {
					 certificatesList.ib(value);
					 certificates = certificatesList;
				 }
				 else
				 {
					 certificatesList.Clear();
					 certificates = null;
				 }

			 }

		 }

		 public string IP()
		 {
			 return fzi.u();
		 }

		 public void Ai(string value)
		 {
			 fzi.O(value);
		 }

		 /// <summary>
		 /// Reads bit 1 of fzi.H(), the same bit SetupSignatureHandler uses for
		 /// SignatureAfterIssuer.
		 /// </summary>
		 public bool Ia()
		 {
			 return (fzi.H() & 1) == 1;
		 }

		 /// <summary>
		 /// Sets or clears only bit 1 and keeps the others. -2 masks out the lowest bit. Example:
		 /// H() = 5 becomes 4 with false; H() = 4 becomes 5 with true.
		 /// </summary>
		 public void AD(bool value)
		 {
			 if (value)
			 {
				 fzi.q(fzi.H() | 1);
			 }
			 else
			 {
				 fzi.q(fzi.H() & -2);
			 }

		 }

		 public string Ih()
		 {
			 return fzi.P();
		 }

		 public void AC(string value)
		 {
			 fzi.C(value);
		 }

		 public string It()
		 {
			 return fzi.O();
		 }

		 public void AQ(string value)
		 {
			 fzi.G(value);
		 }

		 /// <summary>
		 /// Resolves named options that this class adds on top of the base class and passes any
		 /// other name to base.iU. Most values go through xh().xe. DateTimeFormat instead returns a
		 /// pattern text chosen from the global SAML date format.
		 /// </summary>
		 protected override string iU(string name)
		 {
			 string result;
			 if (Jx.P(name, "SigCanonicalizationMethod"))
			 {
				 result = this.xh().xe(IP());
			 }
			 else
			 {
				 if (Jx.P(name, "SigAfterIssuer"))
				 {
					 result = this.xh().xe(Ia());
				 }
				 else
				 {
					 if (Jx.P(name, "SigMethod"))
					 {
						 result = this.xh().xe(Ih());
					 }
					 else
					 {
						 if (Jx.P(name, "SigDigestMethod"))
						 {
							 result = this.xh().xe(It());
						 }
						 else
						 {
							 if (Jx.P(name, "TimeZoneOffset"))
							 {
								 // Reads a static field of SBXMLSAMLCore.__Global, so the value is
								 // shared by every user of that library in the process and is not
								 // per instance.
								 result = this.xh().xe((long)SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset);
							 }
							 else
							 {
								 if (Jx.P(name, "DateTimeFormat"))
								 {
									 // Any format without its own case, including
									 // xdfDateTimeWithSeconds, is reported as
									 // "yyyy-mm-ddthh:mm:sstzd".
									 switch (SBXMLSAMLCore.__Global.G_SamlDateTimeFormat)
									 {
										 case TSBXMLDateTimeFormat.xdfYear:
											 result = "yyyy";
											 break;
										 case TSBXMLDateTimeFormat.xdfYearMonth:
											 result = "yyyy-mm";
											 break;
										 case TSBXMLDateTimeFormat.xdfFullDate:
											 result = "yyyy-mm-dd";
											 break;
										 case TSBXMLDateTimeFormat.xdfDateHoursMinutes:
											 result = "yyyy-mm-ddthh:mmtzd";
											 break;
										 case TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction:
											 result = "yyyy-mm-ddthh:mm:ss.stzd";
											 break;
										 case TSBXMLDateTimeFormat.xdfFullDateTime:
											 result = "yyyy-mm-ddthh:mm:ss.ssstzd";
											 break;
										 default:
											 result = "yyyy-mm-ddthh:mm:sstzd";
											 break;
									 }

								 }
								 else
								 {
									 if (Jx.P(name, "SAMLPrefix"))
									 {
										 result = this.xh().xe(assertionPrefix);
									 }
									 else
									 {
										 if (Jx.P(name, "SAMLProtocolPrefix"))
										 {
											 result = this.xh().xe(protocolPrefix);
										 }
										 else
										 {
											 if (Jx.P(name, "BodyOnly"))
											 {
												 result = this.xh().xe(bodyOnly);
											 }
											 else
											 {
												 if (Jx.P(name, "KeyDataElements"))
												 {
													 result = this.xh().xe(this.keyDataElements);
												 }
												 else
												 {
													 result = base.iU(name);
												 }

											 }

										 }

									 }

								 }

							 }

						 }

					 }

				 }

			 }

			 return result;
		 }

		 /// <summary>
		 /// Mirror of iU for writing: each known name is converted through xh() and stored, and
		 /// unknown names go to base.b.
		 /// </summary>
		 protected override void b(string name, string value)
		 {
			 if (Jx.P(name, "SigCanonicalizationMethod"))
			 {
				 Ai(this.xh().xN(value));
			 }
			 else
			 {
				 if (Jx.P(name, "SigAfterIssuer"))
				 {
					 AD(this.xh().xK(value));
				 }
				 else
				 {
					 if (Jx.P(name, "SigMethod"))
					 {
						 AC(this.xh().xN(value));
					 }
					 else
					 {
						 if (Jx.P(name, "SigDigestMethod"))
						 {
							 AQ(this.xh().xN(value));
						 }
						 else
						 {
							 if (Jx.P(name, "TimeZoneOffset"))
							 {
								 // Writes the process-wide global, so changing it here affects
								 // SAML time values produced anywhere, not just this message.
								 SBXMLSAMLCore.__Global.G_SamlTimeZoneOffset = this.xh().xj(value);
							 }
							 else
							 {
								 if (Jx.P(name, "DateTimeFormat"))
								 {
									 // The value is lower-cased first, so "YYYY-MM-DD" matches the
									 // full-date case.
									 string format = SBStrUtils.__Global.StringToLower(value);
									 if (Jx.P(format, "yyyy"))
									 {
										 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfYear;
									 }
									 else
									 {
										 if (Jx.P(format, "yyyy-mm"))
										 {
											 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfYearMonth;
										 }
										 else
										 {
											 if (Jx.P(format, "yyyy-mm-dd"))
											 {
												 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfFullDate;
											 }
											 else
											 {
												 if (Jx.P(format, "yyyy-mm-ddthh:mmtzd"))
												 {
													 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfDateHoursMinutes;
												 }
												 else
												 {
													 if (Jx.P(format, "yyyy-mm-ddthh:mm:ss.stzd"))
													 {
														 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
													 }
													 else
													 {
														 if (Jx.P(format, "yyyy-mm-ddthh:mm:ss.ssstzd"))
														 {
															 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfFullDateTime;
														 }
														 else
														 {
															 // Any unrecognized text, including empty, selects
															 // xdfDateTimeWithSeconds, which is the same pattern
															 // iU reports in its default case.
															 SBXMLSAMLCore.__Global.G_SamlDateTimeFormat = TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
														 }

													 }

												 }

											 }

										 }

									 }

								 }
								 else
								 {
									 if (Jx.P(name, "SAMLPrefix"))
									 {
										 assertionPrefix = this.xh().xN(value);
									 }
									 else
									 {
										 if (Jx.P(name, "SAMLProtocolPrefix"))
										 {
											 protocolPrefix = this.xh().xN(value);
										 }
										 else
										 {
											 if (Jx.P(name, "BodyOnly"))
											 {
												 bodyOnly = this.xh().xK(value);
											 }
											 else
											 {
												 if (Jx.P(name, "KeyDataElements"))
												 {
													 this.keyDataElements = this.xh().xN(value);
												 }
												 else
												 {
													 base.b(name, value);
												 }

											 }

										 }

									 }

								 }

							 }

						 }

					 }

				 }

			 }

		 }

		 /// <summary>
		 /// Runs the base class's own reset first, then clears this class's message state.
		 /// </summary>
		 protected override void xp()
		 {
			 base.xp();
			 Reset();
		 }

		 /// <summary>
		 /// Refreshes the element AV created, using the current settings and lists. It runs before
		 /// every save, so changes made after AV are picked up. Unlike AV it creates no new
		 /// top-level element and casts request to the type implied by message.cM().
		 /// </summary>
		 protected void UpdateDocument()
		 {
			 SetupEncryption();
			 SetupSigner();
			 string[] refs;
			 int last;
			 int index;
			 int itemIndex;
			 // Each run rebuilds the reference list from assertionIDRequestRefs after clearing it,
			 // so the element never keeps references from an earlier save.
			 if (this.message.cM() == 1)
			 {
				 refs = Tfw.B(assertionIDRequestRefs);
				 (request as TElSAMLAssertionIDRequestElement).Clear();
				 string[] refsCopy = refs;
				 int refsLength;
				 if (refs != null)
				 {
					 refsLength = ((System.Array)refsCopy).Length;
				 }
				 else
				 {
					 refsLength = 0;
				 }

				 last = refsLength - 1;
				 index = 0;
				 if (index <= last)
				 {
					 last++;
					 do
					 {
						 itemIndex = (request as TElSAMLAssertionIDRequestElement).AddReference();
						 TElSAMLAssertionIDRefElement reference = (request as TElSAMLAssertionIDRequestElement)[itemIndex];
						 reference.Value = refs[index];
						 index++;
					 }					 while (index != last);
				 }

			 }
			 else
			 {
				 if (this.message.cM() == 2)
				 {
					 // The subject is filled unless message.cE().op() is true and there are no
					 // subject confirmations. This rule is the same for content types 2 to 6, here
					 // and in AV.
					 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
					 {
						 if ((request as TElSAMLSubjectQueryElement).Subject == null)
						 {
							 (request as TElSAMLSubjectQueryElement).Subject = new TElSAMLSubjectElement();
						 }

						 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLSubjectQueryElement).Subject);
					 }

				 }
				 else
				 {
					 if (this.message.cM() == 3)
					 {
						 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
						 {
							 if ((request as TElSAMLAuthnQueryElement).Subject == null)
							 {
								 (request as TElSAMLAuthnQueryElement).Subject = new TElSAMLSubjectElement();
							 }

							 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAuthnQueryElement).Subject);
						 }

						 authnQuery.k(request as TElSAMLAuthnQueryElement);
					 }
					 else
					 {
						 if (this.message.cM() == 4)
						 {
							 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
							 {
								 if ((request as TElSAMLAttributeQueryElement).Subject == null)
								 {
									 (request as TElSAMLAttributeQueryElement).Subject = new TElSAMLSubjectElement();
								 }

								 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAttributeQueryElement).Subject);
							 }

							 (request as TElSAMLAttributeQueryElement).ClearAttributes();
							 // Attributes are cleared and re-added so the query matches
							 // attributesList exactly on every save.
							 last = attributesList.get_Count() - 1;
							 index = 0;
							 if (index <= last)
							 {
								 last++;
								 do
								 {
									 itemIndex = (request as TElSAMLAttributeQueryElement).AddAttribute();
									 (attributesList.J(index) as TLh).xi((request as TElSAMLAttributeQueryElement)[itemIndex], securityHandler);
									 index++;
								 }								 while (index != last);
							 }

						 }
						 else
						 {
							 if (this.message.cM() == 5)
							 {
								 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
								 {
									 if ((request as TElSAMLAuthzDecisionQueryElement).Subject == null)
									 {
										 (request as TElSAMLAuthzDecisionQueryElement).Subject = new TElSAMLSubjectElement();
									 }

									 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAuthzDecisionQueryElement).Subject);
								 }

								 authzDecisionQuery.k(request as TElSAMLAuthzDecisionQueryElement);
							 }
							 else
							 {
								 if (this.message.cM() == 6)
								 {
									 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
									 {
										 if ((request as TElSAMLAuthnRequestElement).Subject == null)
										 {
											 (request as TElSAMLAuthnRequestElement).Subject = new TElSAMLSubjectElement();
										 }

										 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAuthnRequestElement).Subject);
									 }

									 // With IDP entries present, the scoping element is created if
									 // needed and its entries are rebuilt. With none, any existing
									 // Scoping is removed.
									 if (idpEntriesList.get_Count() > 0)
									 {
										 if ((request as TElSAMLAuthnRequestElement).Scoping == null)
										 {
											 (request as TElSAMLAuthnRequestElement).Scoping = new TElSAMLScopingElement();
											 (request as TElSAMLAuthnRequestElement).Scoping.IDPList = new TElSAMLIDPListElement();
										 }

										 (request as TElSAMLAuthnRequestElement).Scoping.IDPList.ClearIDPEntries();
										 last = idpEntriesList.get_Count() - 1;
										 index = 0;
										 if (index <= last)
										 {
											 last++;
											 do
											 {
												 itemIndex = (request as TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
												 (idpEntriesList.J(index) as TLx).k((request as TElSAMLAuthnRequestElement).Scoping.IDPList[itemIndex]);
												 index++;
											 }											 while (index != last);
										 }

									 }
									 else
									 {
										 (request as TElSAMLAuthnRequestElement).Scoping = null;
									 }

									 // Existing conditions are cleared before authnRequest.w
									 // writes conditionsList into the request again.
									 if ((request as TElSAMLAuthnRequestElement).Conditions != null)
									 {
										 (request as TElSAMLAuthnRequestElement).Conditions.ClearConditions();
									 }

									 authnRequest.w(conditionsList, request as TElSAMLAuthnRequestElement);
								 }
								 else
								 {
									 if (this.message.cM() == 7)
									 {
										 // Passes false where AV passes true for the same call.
										 this.manageNameIDRequest.G(request as TElSAMLManageNameIDRequestElement, securityHandler, (bool)false);
									 }
									 else
									 {
										 if (this.message.cM() == 8)
										 {
											 logoutRequest.k(request as TElSAMLLogoutRequestElement, securityHandler);
										 }
										 else
										 {
											 if (this.message.cM() == 9)
											 {
												 nameIDMappingRequest.w(request as TElSAMLNameIDMappingRequestElement, securityHandler);
											 }
											 else
											 {
												 if (this.message.cM() == 10)
												 {
													 (request as TElSAMLArtifactResolveElement).Artifact = artifact;
												 }
												 else
												 {
													 // For responses only responseInfo.xi is rerun.
													 // Assertions already added through Iy stay in place.
													 if (this.message.cM() != 11 ? this.message.cM() == 12 : true)
													 {
														 responseInfo.xi(response, securityHandler);
													 }
													 else
													 {
														 throw new Ju(30408708, "Invalid output content type");
													 }

												 }

											 }

										 }

									 }

								 }

							 }

						 }

					 }

				 }

			 }

			 // Header values are applied last, after the body, through the same fill methods AV
			 // uses.
			 if (request != null)
			 {
				 FillRequestHeader(request);
			 }
			 else
			 {
				 if (response != null)
				 {
					 FillResponseHeader(response);
				 }
				 else
				 {
					 throw new Ju(30408706, "Invalid output content type");
				 }

			 }

		 }

		 /// <summary>
		 /// Each list/field pair starts out pointing at the same new object, the helper objects are
		 /// created, and Reset runs so a new instance starts in the same state as one that went
		 /// through xp.
		 /// </summary>
		 public TBv(object ownerObject, object extra) : base(ownerObject, extra)
		 {
			 if (ownerObject is TBJ)
			 {
				 owner = (TBJ)ownerObject;
			 }

			 this.message = new TBg();
			 conditionsList = new TBP();
			 conditions = conditionsList;
			 this.statementsList = new TBL();
			 statements = this.statementsList;
			 subjectConfirmationsList = new TBo();
			 subjectConfirmations = subjectConfirmationsList;
			 idpEntriesList = new TBs();
			 idpEntries = idpEntriesList;
			 this.manageNameIDRequest = new TLP();
			 logoutRequest = new TBT();
			 authnQuery = new TLo();
			 assertionInfo = new TLu();
			 nameIDMappingRequest = new TLe();
			 authzDecisionQuery = new TBw();
			 artifactInfo = new TLs();
			 responseInfo = new TLa();
			 authnRequest = new TLi();
			 bindingInfo = new TBy();
			 attributesList = new TBM();
			 attributes = attributesList;
			 certificatesList = new TwB();
			 certificates = certificatesList;
			 documentSigner = new TBi();
			 assertionSigners = new System.Collections.ArrayList();
			 addedAssertions = new System.Collections.ArrayList();
			 signingCertificate = null;
			 signingKey = null;
			 encryptionCertificate = null;
			 securityHandler = null;
			 request = null;
			 response = null;
			 Reset();
		 }

		 /// <summary>
		 /// Passes every owned object to Jx.xg and stores the result, then calls base.xg last. The
		 /// assertion signer list is cleared before it is passed on.
		 /// </summary>
		 public override void xg()
		 {
			 object obj = conditionsList;
			 Jx.xg(ref obj);
			 conditionsList = (TBP)obj;
			 obj = this.statementsList;
			 Jx.xg(ref obj);
			 this.statementsList = (TBL)obj;
			 obj = subjectConfirmationsList;
			 Jx.xg(ref obj);
			 subjectConfirmationsList = (TBo)obj;
			 obj = idpEntriesList;
			 Jx.xg(ref obj);
			 idpEntriesList = (TBs)obj;
			 obj = signingCertificate;
			 Jx.xg(ref obj);
			 signingCertificate = (TwL)obj;
			 obj = this.manageNameIDRequest;
			 Jx.xg(ref obj);
			 this.manageNameIDRequest = (TLP)obj;
			 obj = logoutRequest;
			 Jx.xg(ref obj);
			 logoutRequest = (TBT)obj;
			 obj = authnQuery;
			 Jx.xg(ref obj);
			 authnQuery = (TLo)obj;
			 obj = assertionInfo;
			 Jx.xg(ref obj);
			 assertionInfo = (TLu)obj;
			 obj = nameIDMappingRequest;
			 Jx.xg(ref obj);
			 nameIDMappingRequest = (TLe)obj;
			 obj = authzDecisionQuery;
			 Jx.xg(ref obj);
			 authzDecisionQuery = (TBw)obj;
			 obj = artifactInfo;
			 Jx.xg(ref obj);
			 artifactInfo = (TLs)obj;
			 obj = signingKey;
			 Jx.xg(ref obj);
			 signingKey = (Pr)obj;
			 obj = responseInfo;
			 Jx.xg(ref obj);
			 responseInfo = (TLa)obj;
			 obj = authnRequest;
			 Jx.xg(ref obj);
			 authnRequest = (TLi)obj;
			 obj = bindingInfo;
			 Jx.xg(ref obj);
			 bindingInfo = (TBy)obj;
			 obj = attributesList;
			 Jx.xg(ref obj);
			 attributesList = (TBM)obj;
			 obj = encryptionCertificate;
			 Jx.xg(ref obj);
			 encryptionCertificate = (TwL)obj;
			 obj = certificatesList;
			 Jx.xg(ref obj);
			 certificatesList = (TwB)obj;
			 obj = securityHandler;
			 Jx.xg(ref obj);
			 securityHandler = (TElSAMLSecurityHandler)obj;
			 obj = request;
			 Jx.xg(ref obj);
			 request = (TElSAMLRequestAbstractType)obj;
			 obj = response;
			 Jx.xg(ref obj);
			 response = (TElSAMLStatusResponseType)obj;
			 obj = this.message;
			 Jx.xg(ref obj);
			 this.message = (TBg)obj;
			 obj = addedAssertions;
			 Jx.xg(ref obj);
			 addedAssertions = (System.Collections.ArrayList)obj;
			 ClearAssertionSigners();
			 obj = assertionSigners;
			 Jx.xg(ref obj);
			 assertionSigners = (System.Collections.ArrayList)obj;
			 obj = documentSigner;
			 Jx.xg(ref obj);
			 documentSigner = (TBi)obj;
			 base.xg();
		 }

		 /// <summary>
		 /// Starts a new message of the given content type. Throws on 0. Drops the previous
		 /// assertion tracking and signers, passes the old handler, request and response to Jx.xg,
		 /// creates a fresh encryption handler, and builds a new top-level element filled from the
		 /// current lists. It must run before Iy and before any save.
		 /// </summary>
		 public void AV(int contentType)
		 {
			 if (contentType == 0)
			 {
				 throw new Ju(30408708, "Invalid output content type");
			 }

			 this.message.Tr(contentType);
			 // Only the response and authorization decision query branches below set assertions
			 // again, so for any other type Iy will throw.
			 assertions = (System.Collections.ArrayList)null;
			 addedAssertions.Clear();
			 ClearAssertionSigners();
			 documentSigner.G();
			 object obj = securityHandler;
			 Jx.xg(ref obj);
			 securityHandler = (TElSAMLSecurityHandler)obj;
			 obj = request;
			 Jx.xg(ref obj);
			 request = (TElSAMLRequestAbstractType)obj;
			 obj = response;
			 Jx.xg(ref obj);
			 response = (TElSAMLStatusResponseType)obj;
			 // The handler must exist before SetupEncryption, which casts it, and before the fill
			 // calls below, which receive it.
			 securityHandler = new TElSAMLEncryptionHandler();
			 SetupEncryption();
			 SetupSigner();
			 string[] refs;
			 int last;
			 int index;
			 int itemIndex;
			 // Branches on message.cM(): 1 assertion ID request, 2 subject query, 3 authn query, 4
			 // attribute query, 5 authorization decision query, 6 authn request, 7 manage name ID,
			 // 8 logout, 9 name ID mapping, 10 artifact resolve, 11 and 12 responses.
			 if (this.message.cM() == 1)
			 {
				 request = new TElSAMLAssertionIDRequestElement();
				 refs = Tfw.B(assertionIDRequestRefs);
				 (request as TElSAMLAssertionIDRequestElement).Clear();
				 string[] refsCopy = refs;
				 int refsLength;
				 if (refs != null)
				 {
					 refsLength = ((System.Array)refsCopy).Length;
				 }
				 else
				 {
					 refsLength = 0;
				 }

				 last = refsLength - 1;
				 index = 0;
				 if (index <= last)
				 {
					 last++;
					 do
					 {
						 itemIndex = (request as TElSAMLAssertionIDRequestElement).AddReference();
						 TElSAMLAssertionIDRefElement reference = (request as TElSAMLAssertionIDRequestElement)[itemIndex];
						 reference.Value = refs[index];
						 index++;
					 }					 while (index != last);
				 }

			 }
			 else
			 {
				 if (this.message.cM() == 2)
				 {
					 request = new TElSAMLSubjectQueryElement();
					 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
					 {
						 (request as TElSAMLSubjectQueryElement).Subject = new TElSAMLSubjectElement();
						 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLSubjectQueryElement).Subject);
					 }

				 }
				 else
				 {
					 if (this.message.cM() == 3)
					 {
						 request = new TElSAMLAuthnQueryElement();
						 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
						 {
							 (request as TElSAMLAuthnQueryElement).Subject = new TElSAMLSubjectElement();
							 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAuthnQueryElement).Subject);
						 }

						 authnQuery.k(request as TElSAMLAuthnQueryElement);
					 }
					 else
					 {
						 if (this.message.cM() == 4)
						 {
							 request = new TElSAMLAttributeQueryElement();
							 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
							 {
								 (request as TElSAMLAttributeQueryElement).Subject = new TElSAMLSubjectElement();
								 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAttributeQueryElement).Subject);
							 }

							 last = attributesList.get_Count() - 1;
							 index = 0;
							 if (index <= last)
							 {
								 last++;
								 do
								 {
									 itemIndex = (request as TElSAMLAttributeQueryElement).AddAttribute();
									 (attributesList.J(index) as TLh).xi((request as TElSAMLAttributeQueryElement)[itemIndex], securityHandler);
									 index++;
								 }								 while (index != last);
							 }

						 }
						 else
						 {
							 if (this.message.cM() == 5)
							 {
								 request = new TElSAMLAuthzDecisionQueryElement();
								 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
								 {
									 (request as TElSAMLAuthzDecisionQueryElement).Subject = new TElSAMLSubjectElement();
									 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAuthzDecisionQueryElement).Subject);
								 }

								 authzDecisionQuery.k(request as TElSAMLAuthzDecisionQueryElement);
							 }
							 else
							 {
								 if (this.message.cM() == 6)
								 {
									 request = new TElSAMLAuthnRequestElement();
									 if (this.message.cE().op() ? subjectConfirmationsList.get_Count() > 0 : true)
									 {
										 (request as TElSAMLAuthnRequestElement).Subject = new TElSAMLSubjectElement();
										 FillSubject(this.message.cE(), subjectConfirmationsList, (request as TElSAMLAuthnRequestElement).Subject);
									 }

									 // Scoping is created lazily inside the loop, so with no IDP
									 // entries the new request has no Scoping element at all.
									 last = idpEntriesList.get_Count() - 1;
									 index = 0;
									 if (index <= last)
									 {
										 last++;
										 do
										 {
											 if ((request as TElSAMLAuthnRequestElement).Scoping == null)
											 {
												 (request as TElSAMLAuthnRequestElement).Scoping = new TElSAMLScopingElement();
												 (request as TElSAMLAuthnRequestElement).Scoping.IDPList = new TElSAMLIDPListElement();
											 }

											 itemIndex = (request as TElSAMLAuthnRequestElement).Scoping.IDPList.AddIDPEntry();
											 (idpEntriesList.J(index) as TLx).k((request as TElSAMLAuthnRequestElement).Scoping.IDPList[itemIndex]);
											 index++;
										 }										 while (index != last);
									 }

									 authnRequest.w(conditionsList, request as TElSAMLAuthnRequestElement);
								 }
								 else
								 {
									 if (this.message.cM() == 7)
									 {
										 request = new TElSAMLManageNameIDRequestElement();
										 this.manageNameIDRequest.G(request as TElSAMLManageNameIDRequestElement, securityHandler, (bool)true);
									 }
									 else
									 {
										 if (this.message.cM() == 8)
										 {
											 request = new TElSAMLLogoutRequestElement();
											 logoutRequest.k(request as TElSAMLLogoutRequestElement, securityHandler);
										 }
										 else
										 {
											 if (this.message.cM() == 9)
											 {
												 request = new TElSAMLNameIDMappingRequestElement();
												 nameIDMappingRequest.w(request as TElSAMLNameIDMappingRequestElement, securityHandler);
											 }
											 else
											 {
												 if (this.message.cM() == 10)
												 {
													 request = new TElSAMLArtifactResolveElement();
													 (request as TElSAMLArtifactResolveElement).Artifact = artifact;
												 }
												 else
												 {
													 // responseInfo.X() chooses the response class: 0
													 // Response, 1 ArtifactResponse, 2
													 // ManageNameIDResponse.
													 if (this.message.cM() == 11)
													 {
														 if (responseInfo.X() == 0)
														 {
															 response = new TElSAMLResponseElement();
														 }
														 else
														 {
															 if (responseInfo.X() == 1)
															 {
																 response = new TElSAMLArtifactResponseElement();
															 }
															 else
															 {
																 if (responseInfo.X() == 2)
																 {
																	 response = new TElSAMLManageNameIDResponseElement();
																 }

															 }

														 }

														 responseInfo.xi(response, securityHandler);
													 }
													 else
													 {
														 // Type 12 is a Response with BodyOnly forced on.
														 // bodyOnly is also set so that AG and Au, which copy
														 // that field onto the element, keep it on.
														 if (this.message.cM() == 12)
														 {
															 response = new TElSAMLResponseElement();
															 (response as TElSAMLResponseElement).BodyOnly = (bool)true;
															 bodyOnly = (bool)true;
															 responseInfo.xi(response, securityHandler);
														 }
														 else
														 {
															 throw new Ju(30408708, "Invalid output content type");
														 }

													 }

												 }

											 }

										 }

									 }

								 }

							 }

						 }

					 }

				 }

			 }

			 if (request != null)
			 {
				 FillRequestHeader(request);
				 // Only an authorization decision query that already has Evidence exposes an
				 // assertion list here. Iy creates the Evidence on demand otherwise.
				 if (!(request is TElSAMLAuthzDecisionQueryElement) ? false : !((request as TElSAMLAuthzDecisionQueryElement).Evidence == null))
				 {
					 assertions = (request as TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
				 }

			 }
			 else
			 {
				 if (response != null)
				 {
					 FillResponseHeader(response);
					 // Only a plain Response carries assertions; artifact and manage-name-ID
					 // responses leave assertions null.
					 if (response is TElSAMLResponseElement)
					 {
						 assertions = (response as TElSAMLResponseElement).GetAssertions();
					 }

				 }
				 else
				 {
					 throw new Ju(30408706, "Invalid output content type");
				 }

			 }

		 }

		 /// <summary>
		 /// Writes the message to stream. It checks that AV ran, refreshes the element with
		 /// UpdateDocument, saves it into a new DOM document, and then writes either plain XML or
		 /// the output of ApplyBinding. The DOM document is passed to Jx.xg in the finally block,
		 /// including when a step throws.
		 /// </summary>
		 public void AG(Stream stream)
		 {
			 byte[] data = null;
			 CheckDocumentCreated();
			 UpdateDocument();
			 TElXMLDOMDocument document = new TElXMLDOMDocument();
			 try
			 {
				 TElXMLDOMElement root;
				 if (request != null)
				 {
					 request.CustomPrefix = protocolPrefix;
					 root = request.SaveToXML(document);
				 }
				 else
				 {
					 if (response != null)
					 {
						 response.CustomPrefix = protocolPrefix;
						 // Prefix and BodyOnly are applied just before saving, so changes made
						 // through b after AV still take effect. The loop sets assertionPrefix on
						 // each assertion of the response.
						 if (response is TElSAMLResponseElement)
						 {
							 (response as TElSAMLResponseElement).BodyOnly = bodyOnly;
							 int last = (response as TElSAMLResponseElement).AssertionCount - 1;
							 int index = 0;
							 if (index <= last)
							 {
								 last++;
								 do
								 {
									 (response as TElSAMLResponseElement)[index].CustomPrefix = assertionPrefix;
									 index++;
								 }								 while (index != last);
							 }

						 }

						 root = response.SaveToXML(document);
					 }
					 else
					 {
						 root = null;
					 }

				 }

				 document.AppendChild(root);
				 // bindingInfo.sc() value 0 means no binding. If message.cO() is false, the root
				 // element's OuterXML is written as UTF-8; if it is true, the whole document is
				 // written through SaveToStream.
				 if (bindingInfo.sc() == 0)
				 {
					 if (!this.message.cO())
					 {
						 string xml = document.DocumentElement.OuterXML;
						 data = SBStrUtils.__Global.StrToUTF8(xml);
					 }

					 if (this.message.cO())
					 {
						 document.SaveToStream(stream);
					 }
					 else
					 {
						 SBStreams.__Global.StreamWrite(stream, data);
					 }

				 }
				 else
				 {
					 data = ApplyBinding(document);
					 SBStreams.__Global.StreamWrite(stream, data);
				 }

			 }
			 finally
			 {
				 object obj = document;
				 Jx.xg(ref obj);
				 document = (TElXMLDOMDocument)obj;
			 }

		 }

		 /// <summary>
		 /// Same flow as AG, but the result goes to a file. In the unbound, message.cO()-false
		 /// case, the canonical form of the root element from GetOuterXMLCanonical is written
		 /// instead of plain OuterXML, so file and stream output can differ.
		 /// </summary>
		 public void Au(string fileName)
		 {
			 CheckDocumentCreated();
			 UpdateDocument();
			 TElXMLDOMDocument document = new TElXMLDOMDocument();
			 try
			 {
				 TElXMLDOMElement root;
				 int last;
				 int index;
				 if (request != null)
				 {
					 request.CustomPrefix = protocolPrefix;
					 root = request.SaveToXML(document);
				 }
				 else
				 {
					 if (response != null)
					 {
						 response.CustomPrefix = protocolPrefix;
						 if (response is TElSAMLResponseElement)
						 {
							 (response as TElSAMLResponseElement).BodyOnly = bodyOnly;
							 last = (response as TElSAMLResponseElement).AssertionCount - 1;
							 index = 0;
							 if (index <= last)
							 {
								 last++;
								 do
								 {
									 (response as TElSAMLResponseElement)[index].CustomPrefix = assertionPrefix;
									 index++;
								 }								 while (index != last);
							 }

						 }

						 root = response.SaveToXML(document);
					 }
					 else
					 {
						 root = null;
					 }

				 }

				 document.AppendChild(root);
				 string xml;
				 byte[] data;
				 if (bindingInfo.sc() == 0)
				 {
					 if (!this.message.cO())
					 {
						 xml = document.DocumentElement.GetOuterXMLCanonical((short)1);
						 data = SBStrUtils.__Global.StrToUTF8(xml);
						 WriteFile(fileName, data);
					 }
					 else
					 {
						 document.SaveToFile(fileName);
					 }

				 }
				 else
				 {
					 data = ApplyBinding(document);
					 WriteFile(fileName, data);
				 }

			 }
			 finally
			 {
				 object obj = document;
				 Jx.xg(ref obj);
				 document = (TElXMLDOMDocument)obj;
			 }

		 }

		 /// <summary>
		 /// Runs AG into a memory stream, rewinds it to position 0, and reads back every byte
		 /// written.
		 /// </summary>
		 public byte[] IB()
		 {
			 MemoryStream stream = new MemoryStream();
			 try
			 {
				 AG(stream);
				 SBStreams.__Global.StreamSetPosition(stream, 0L);
				 return SBStreams.__Global.StreamReadAll(stream);
			 }
			 finally
			 {
				 object obj = stream;
				 Jx.xg(ref obj);
				 stream = (MemoryStream)obj;
			 }

		 }

		 /// <summary>
		 /// Decodes IB's UTF-8 output into text, so it inherits all of AG's checks and exceptions.
		 /// </summary>
		 public string IU()
		 {
			 return SBStrUtils.__Global.UTF8ToStr(IB());
		 }

		 /// <summary>
		 /// Clears the per-assertion input (assertionInfo, conditions, statements, attributes)
		 /// between Iy calls. Subject confirmations, IDP entries and the message itself are left
		 /// alone.
		 /// </summary>
		 public void IO()
		 {
			 assertionInfo.S();
			 conditionsList.Clear();
			 this.statementsList.Clear();
			 attributesList.Clear();
		 }

		 /// <summary>
		 /// Builds an assertion from the current lists and adds it either to the message or inside
		 /// another assertion's Advice. Returns its index in addedAssertions, or -1 when the parent
		 /// is not a full assertion element.
		 /// </summary>
		 public int Iy()
		 {
			 int result = -1;
			 // For an authorization decision query, an Evidence element is created on first use so
			 // it can hold assertions.
			 if (!(request != null && request is TElSAMLAuthzDecisionQueryElement) ? false : (request as TElSAMLAuthzDecisionQueryElement).Evidence == null)
			 {
				 (request as TElSAMLAuthzDecisionQueryElement).Evidence = new TElSAMLEvidenceElement();
				 assertions = (request as TElSAMLAuthzDecisionQueryElement).Evidence.GetAssertions();
			 }

			 if (assertions == null)
			 {
				 throw new Ju(30408711, "Document not created or assertions are not supported for selected output type");
			 }

			 TElSAMLAssertionType parent;
			 // A negative assertionInfo.cY() adds a top-level assertion. Example: the first
			 // top-level call returns 0; setting cY() to 0 and calling again creates an assertion
			 // inside assertion 0's Advice and returns 1.
			 if (!(assertionInfo.cY() < 0))
			 {
				 // Indices at or beyond the number of added assertions are passed to Jx.X with an
				 // out-of-bounds message.
				 if (assertionInfo.cY() >= addedAssertions.Count)
				 {
					 Jx.X(assertionInfo.cY(), "Parent assertion index is out of bounds");
				 }

				 parent = addedAssertions[assertionInfo.cY()] as TElSAMLAssertionType;
				 // ID and URI references and encrypted assertions cannot hold advice, so nothing
				 // is created for them and -1 is returned.
				 if (parent is TElSAMLAssertionElement)
				 {
					 if ((parent as TElSAMLAssertionElement).Advice == null)
					 {
						 (parent as TElSAMLAssertionElement).Advice = new TElSAMLAdviceElement();
					 }

					 TElSAMLAssertionType child = CreateAssertion();
					 (parent as TElSAMLAssertionElement).Advice.AddAssertion(child);
					 result = addedAssertions.Add(child);
				 }

			 }
			 else
			 {
				 parent = CreateAssertion();
				 assertions.Add(parent);
				 result = addedAssertions.Add(parent);
			 }

			 return result;
		 }

		 /// <summary>
		 /// Adds a value for an attribute in an attribute statement and returns the attribute's
		 /// index in attributesList. A repeated name within the same statement adds another value
		 /// line to the existing entry instead of a new attribute.
		 /// </summary>
		 public int I(string name, string value, string nameFormat, string contentType, int statementIndex)
		 {
			 int result = -1;
			 int last;
			 int index;
			 // A negative statementIndex picks the last kind 1 statement, scanning from the end.
			 // Example: with three statements of kinds 0, 1, 1, the scan checks 2 first and picks
			 // it. If none is kind 1, Iz appends a new one.
			 if (statementIndex < 0)
			 {
				 last = 0;
				 index = Dc().get_Count() - 1;
				 if (index >= last)
				 {
					 last--;
					 do
					 {
						 if (Dc().Wc(index).qM() == 1)
						 {
							 statementIndex = index;
							 break;
						 }

						 index--;
					 }					 while (index != last);
				 }

				 if (statementIndex < 0)
				 {
					 statementIndex = Iz();
				 }

			 }
			 else
			 {
				 // An index past the end also appends a new statement through Iz instead of
				 // failing. An existing statement of another kind goes to Jx.w.
				 if (!(statementIndex < Dc().get_Count()))
				 {
					 statementIndex = Iz();
				 }
				 else
				 {
					 if (Dc().Wc(statementIndex).qM() != 1)
					 {
						 Jx.w(30408708, "The type of the provided statement does not match the operation");
					 }

				 }

			 }

			 string contentTypeValue = contentType;
			 int contentTypeLength;
			 if ((object)contentType != null)
			 {
				 contentTypeLength = contentTypeValue.Length;
			 }
			 else
			 {
				 contentTypeLength = 0;
			 }

			 string valueSpec;
			 // An empty or null content type defaults to xs:string. Example: value "admin" gives
			 // "ContentType=xs:string;Value=admin".
			 if (contentTypeLength == 0)
			 {
				 valueSpec = "ContentType=xs:string;Value=" + value;
			 }
			 else
			 {
				 valueSpec = "ContentType=" + contentType + ";Value=" + value;
			 }

			 TLh attribute = null;
			 last = attributesList.get_Count() - 1;
			 index = 0;
			 if (index <= last)
			 {
				 last++;
				 do
				 {
					 // The match needs both the same y() text (compared with StringEquals) and the
					 // same X() statement index, so one name may appear in several statements.
					 if (SBStrUtils.__Global.StringEquals(attributesList.Wc(index).y(), name) ? attributesList.Wc(index).X() == statementIndex : false)
					 {
						 attribute = attributesList.Wc(index);
						 result = index;
						 break;
					 }

					 index++;
				 }				 while (index != last);
			 }

			 if (attribute == null)
			 {
				 attribute = new TLh();
				 try
				 {
					 attribute.R(name);
					 attribute.V(valueSpec);
					 attribute.C(statementIndex);
					 attribute.S(nameFormat);
					 result = attributesList.H(attribute);
				 }
				 finally
				 {
					 object obj = attribute;
					 Jx.xg(ref obj);
					 attribute = (TLh)obj;
				 }

			 }
			 else
			 {
				 // Values are joined with CRLF. Example: adding "a" then "b" gives
				 // "ContentType=xs:string;Value=a", CRLF, "ContentType=xs:string;Value=b".
				 attribute.V(attribute.P() + "\r\n" + valueSpec);
			 }

			 return result;
		 }

		 public int Iz()
		 {
			 TLD statement = new TLD();
			 try
			 {
				 statement.oN(1);
				 return this.statementsList.H(statement);
			 }
			 finally
			 {
				 object obj = statement;
				 Jx.xg(ref obj);
				 statement = (TLD)obj;
			 }

		 }

		 /// <summary>
		 /// Appends a kind 0 statement carrying the four given texts and returns what
		 /// statementsList.H returns.
		 /// </summary>
		 public int B(string authnInstant, string sessionIndex, string sessionNotOnOrAfter, string contextClassRef)
		 {
			 TLD statement = new TLD();
			 try
			 {
				 statement.oN(0);
				 statement.oW(authnInstant);
				 statement.os(sessionIndex);
				 statement.ox(sessionNotOnOrAfter);
				 statement.oo(contextClassRef);
				 return this.statementsList.H(statement);
			 }
			 finally
			 {
				 object obj = statement;
				 Jx.xg(ref obj);
				 statement = (TLD)obj;
			 }

		 }

		 /// <summary>
		 /// Appends a kind 2 statement with the decision, resource, actions and evidence texts.
		 /// </summary>
		 public int J(int decision, string resource, string actions, string evidence)
		 {
			 TLD statement = new TLD();
			 try
			 {
				 statement.oN(2);
				 statement.ot(resource);
				 statement.oA(decision);
				 statement.@or(actions);
				 statement.oe(evidence);
				 return this.statementsList.H(statement);
			 }
			 finally
			 {
				 object obj = statement;
				 Jx.xg(ref obj);
				 statement = (TLD)obj;
			 }

		 }

		 /// <summary>
		 /// Appends a condition. FillConditions turns types 3 and 4 into the NotBefore and
		 /// NotOnOrAfter attributes and writes every other type as a child condition.
		 /// </summary>
		 public int q(int conditionType, string value)
		 {
			 TLn condition = new TLn();
			 try
			 {
				 condition.H(conditionType);
				 condition.E(value);
				 return conditionsList.H(condition);
			 }
			 finally
			 {
				 object obj = condition;
				 Jx.xg(ref obj);
				 condition = (TLn)obj;
			 }

		 }

		 /// <summary>
		 /// Appends an IDP entry. Both AV and UpdateDocument write the whole list into the authn
		 /// request's Scoping.
		 /// </summary>
		 public int b(string providerID, string name, string location)
		 {
			 TLx entry = new TLx();
			 try
			 {
				 entry.S(providerID);
				 entry.C(name);
				 entry.V(location);
				 return idpEntriesList.H(entry);
			 }
			 finally
			 {
				 object obj = entry;
				 Jx.xg(ref obj);
				 entry = (TLx)obj;
			 }

		 }

		 /// <summary>
		 /// Appends a subject confirmation. FillSubject writes all of them into every subject it
		 /// fills, both in queries and in assertions.
		 /// </summary>
		 public int x(string method, string address, string inResponseTo, string notBefore, string notOnOrAfter, string recipient, string dataType, string id, string data)
		 {
			 TLk confirmation = new TLk();
			 try
			 {
				 confirmation.ov(method);
				 confirmation.oW(address);
				 confirmation.Wz(inResponseTo);
				 confirmation.Wp(notBefore);
				 confirmation.Wh(notOnOrAfter);
				 confirmation.WU(recipient);
				 confirmation.WQ(dataType);
				 confirmation.oi(id);
				 confirmation.ox(data);
				 return subjectConfirmationsList.H(confirmation);
			 }
			 finally
			 {
				 object obj = confirmation;
				 Jx.xg(ref obj);
				 confirmation = (TLk)obj;
			 }

		 }

		 /// <summary>
		 /// Returns TLJ.A for the given arguments and does not touch any state of this object.
		 /// </summary>
		 public string p(string value, string format, string nameQualifier, string spNameQualifier, string spProvidedID, string idType)
		 {
			 return TLJ.A(value, format, nameQualifier, spNameQualifier, spProvidedID, idType);
		 }

		 [System.Runtime.CompilerServices.SpecialName]
		 public TBL Dc()
		 {
			 return l();
		 }

		 /// <summary>
		 /// Factory registered for TBv: xz reports the type and Q creates a new instance with the
		 /// given owner and extra objects.
		 /// </summary>
		 public class vk : TBn.vn
		 {
			 internal static readonly TBv.vk Instance;

			 public vk()
			 {
			 }

			 public override System.Type xz()
			 {
				 return typeof(TBv);
			 }

			 static vk()
			 {
				 Instance = new TBv.vk();
			 }

			 public override object Q(object ownerObject, object extra)
			 {
				 return new TBv(ownerObject, extra);
			 }

		 }

		 /// <summary>
		 /// Returns the shared vk instance. iU and b call its conversion methods for every named
		 /// option.
		 /// </summary>
		 public override JP.AX xh()
		 {
			 return vk.Instance;
		 }
	}

}
