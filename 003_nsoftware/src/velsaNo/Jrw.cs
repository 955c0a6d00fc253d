/*
 * Parses an incoming SAML message into readable result objects and collections. The message may
 * arrive bare or wrapped in a Redirect, POST or SOAP binding. Loading starts at v, e or c, and all
 * three end in f. f sets up a decryption handler and, when verifySignatures is on, a signature
 * handler backed by knownCertStorage; it then parses the XML body and hands the element to
 * LoadMessageHeader and LoadMessage, which fill messageInfo and the request objects. Assertions in
 * a response or evidence are only listed during the load, so z(index) must be called afterwards to
 * decrypt and expand one of them. Library callbacks for signatures, validation and decryption are
 * relayed to eventTarget, whose answers can change validation and the key-info search.
 */
using System;
using System.IO;

namespace velsaNo
{
	public class Jrw : JMM
	{
		/// <summary>
		/// Set only when the constructor's owner is a JMk; while it is null every Fire call is
		/// skipped and the handlers fall back to their defaults.
		/// </summary>
		protected JMk eventTarget;
		protected Jrl messageInfo;
		protected string inputText;
		protected string bindingDetails;
		protected int inputDataType;
		/// <summary>
		/// Payload bytes of the last load: the unwrapped binding content, the raw input as UTF-8,
		/// or the artifact bytes. The "Body" setting returns it decoded.
		/// </summary>
		protected byte[] bodyData;
		protected SBXMLCore.TElXMLDOMDocument xmlDocument;
		protected SBXMLSAMLCore.TElSAMLElement samlElement;
		/// <summary>
		/// Filled by LoadAssertionList from a response or from authorization evidence; z indexes
		/// into it, bounded by assertionCount.
		/// </summary>
		protected System.Collections.ArrayList assertions;
		/// <summary>
		/// Created per load in f as a TElSAMLEncryptionHandler and passed to every element loader
		/// so that encrypted identifiers and assertions can be decrypted.
		/// </summary>
		protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler;
		/// <summary>
		/// Exists only when verifySignatures was true at load time; the signature events compare
		/// their sender against it to choose scope 1 or 2.
		/// </summary>
		protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler;
		protected JMe subjectConfirmations;
		/// <summary>
		/// Each *View field starts as the same object as its backing collection. Only
		/// knownCertificatesView can diverge, when K sets it to null.
		/// </summary>
		protected JMe subjectConfirmationsView;
		protected JJP signingCertificate;
		protected Jrs manageNameIDRequest;
		protected JMs conditions;
		protected JMs conditionsView;
		protected JrX statements;
		protected JrX statementsView;
		protected JrT logoutRequest;
		protected bool verifySignatures;
		protected Jre authnQuery;
		protected string artifactValue;
		protected JrV nameIDMappingRequest;
		protected Jrc authzDecisionQuery;
		protected Jrd artifactInfo;
		protected JrH statusResponse;
		protected JrP authnRequest;
		protected Jrk assertionInfo;
		protected int assertionCount;
		protected JJP decryptionCertificate;
		protected Jro attributes;
		protected Jro attributesView;
		protected JMd idpEntries;
		protected JMd idpEntriesView;
		protected bool useBinding;
		/// <summary>
		/// Copied in by a(Tr); its public key material, when present, is given to a redirect
		/// binding to check the query-string signature.
		/// </summary>
		protected Tr bindingKey;
		protected Jrq bindingInfo;
		protected string requestedAssertionIDs;
		protected bool validateSignatureReferences;
		protected bool opportunisticCertLookup;
		protected JJN knownCertificates;
		protected JJN knownCertificatesView;
		protected SBCustomCertStorage.TElMemoryCertStorage knownCertStorage;
		/// <summary>
		/// Set by HandleDecryptorPrepared from the key info it reports and cleared again when an
		/// encrypted assertion is selected; exposed through the "EncryptionCert" and
		/// "EncryptionSubjectRDN" settings.
		/// </summary>
		protected string encryptionCert;
		protected string encryptionSubjectRDN;
		protected XM firstExtension;
		protected Xq secondExtension;
		protected Xa thirdExtension;

		/// <summary>
		/// Passes a field by reference through aT.j and stores whatever comes back, cast to T;
		/// where a field must end up null, callers assign null themselves afterwards, as Reset
		/// does.
		/// </summary>
		static void Release<T>(ref T value) where T : class
		{
			object obj = value;
			aT.j(ref obj);
			value = (T)obj;
		}

		/// <summary>
		/// Returns the object to its freshly built state. It empties every result object and
		/// collection and drops the signing and decryption certificates and the binding key through
		/// their setters. It releases the handlers before the element and document, then restores
		/// defaults: signatures and references verified, opportunistic lookup and bindings off.
		/// </summary>
		void Reset()
		{
			messageInfo.L();
			firstExtension.kF();
			secondExtension.ki();
			thirdExtension.ki();
			knownCertificates.Clear();
			knownCertStorage.Clear();
			conditions.Clear();
			statements.Clear();
			subjectConfirmations.Clear();
			attributes.Clear();
			idpEntries.Clear();
			manageNameIDRequest.f();
			logoutRequest.U();
			authnQuery.L();
			nameIDMappingRequest.e();
			authzDecisionQuery.L();
			artifactInfo.f();
			statusResponse.f();
			authnRequest.f();
			assertionInfo.L();
			bindingInfo.K();
			R((SBX509.TElX509Certificate)null);
			n(null);
			a((Tr)null);
			Release(ref encryptionHandler);
			encryptionHandler = null;
			Release(ref signatureHandler);
			signatureHandler = null;
			Release(ref samlElement);
			samlElement = null;
			Release(ref xmlDocument);
			xmlDocument = null;
			verifySignatures = true;
			artifactValue = "";
			assertionCount = 0;
			useBinding = false;
			gas = "";
			requestedAssertionIDs = "";
			encryptionCert = "";
			encryptionSubjectRDN = "";
			validateSignatureReferences = true;
			opportunisticCertLookup = false;
		}

		/// <summary>
		/// Empties target and confirmations first, so a null subject leaves both empty rather than
		/// holding data from a previous load. Each confirmation is read with encryptionHandler so
		/// that encrypted identifiers inside it can be resolved.
		/// </summary>
		protected void LoadSubject(SBXMLSAMLCore.TElSAMLSubjectElement subject, JrN target, JMe confirmations)
		{
			target.f();
			confirmations.Clear();

			if (subject != null)
			{
				if (subject.ID != null)
					target.K(subject.ID, encryptionHandler);

				int count = subject.SubjectConfirmationCount;
				for (int index = 0; index < count; index++)
				{
					Jrr confirmation = new Jrr();
					try
					{
						confirmation.M(subject[index], encryptionHandler);
						confirmations.Add(confirmation);
					}
					finally
					{
						Release(ref confirmation);
					}
				}
			}
		}

		/// <summary>
		/// Only a full Response or an Evidence element carries an assertion list; any other element
		/// throws 30408709. assertionCount is refreshed from the new list, so z sees the new
		/// bounds.
		/// </summary>
		protected void LoadAssertionList(SBXMLSAMLCore.TElSAMLElement source)
		{
			if (source is SBXMLSAMLProtocol.TElSAMLResponseElement)
				assertions = (source as SBXMLSAMLProtocol.TElSAMLResponseElement).GetAssertions();
			else if (source is SBXMLSAMLCore.TElSAMLEvidenceElement)
				assertions = (source as SBXMLSAMLCore.TElSAMLEvidenceElement).GetAssertions();
			else
				throw new aY(30408709, "Invalid input data");

			assertionCount = assertions.Count;
		}

		/// <summary>
		/// Expands a plain assertion into assertionInfo, subjectConfirmations, conditions,
		/// statements and attributes; SelectAssertion has already emptied the assertion
		/// collections.
		/// </summary>
		protected void LoadAssertion(SBXMLSAMLCore.TElSAMLAssertionElement source)
		{
			assertionInfo.JC(source.Signed);

			// Only an assertion that carried its own signature has a handler. Its settings are
			// copied to gat and its detailed validation result to assertionInfo, and its
			// certificate becomes the signing certificate through R.
			if (source.Handler != null)
			{
				SBXMLSAMLCore.TElSAMLSignatureHandler handler = source.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
				gat.P(SBXMLUtils.__Global.CanonicalizationMethodToURI(handler.CanonicalizationMethod));
				gat.Y(0);
				// gat.Y starts at 0, and each flag is ORed into the value read back from VV: bit 1
				// for SignatureAfterIssuer and bit 2 for SignatureBeforeDescriptor.
				if (handler.SignatureAfterIssuer)
					gat.Y((gat.VV() | 1));

				if (handler.SignatureBeforeDescriptor)
					gat.Y((gat.VV() | 2));

				gat.v(SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod));
				gat.j(SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod));
				assertionInfo.JE(JPl.v(handler.ValidateSignatureDetailedResult));
				R(handler.Certificate);
			}

			assertionInfo.JM(source.Version);
			assertionInfo.Ji(source.ID);
			assertionInfo.JW(aT.U(source.IssueInstant));
			assertionInfo.Jb().K(source.Issuer, encryptionHandler);
			LoadSubject(source.Subject, assertionInfo.JO(), subjectConfirmations);
			LoadConditions(source.Conditions, conditions);

			int count = source.StatementCount;
			for (int index = 0; index < count; index++)
			{
				Jrf statement = new Jrf();

				try
				{
					SBXMLSAMLCore.TElSAMLStatementAbstractType item = source[index];
					statement.b(item, encryptionHandler);
					statements.Add(statement);
					// Kind 1 marks an attribute statement, whose attributes are also flattened
					// into the attributes collection.
					if (statement.lM() == 1)
					{
						SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement = (object)item as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
						int attributeCount = attributeStatement.AttributeCount;

						for (int attributeIndex = 0; attributeIndex < attributeCount; attributeIndex++)
						{
							SBXMLSAMLCore.TElSAMLAttributeElement attributeElement = (object)attributeStatement[attributeIndex] as SBXMLSAMLCore.TElSAMLAttributeElement;
							JrJ attribute = new JrJ();

							try
							{
								// Each attribute records the index of the statement it came from.
								// With an authentication statement at 0 and a two-attribute
								// statement at 1, both attributes get 1.
								attribute.I(index);
								attribute.U(attributeElement, encryptionHandler);
								attributes.Add(attribute);
							}
							finally
							{
								Release(ref attribute);
							}
						}
					}
				}
				finally
				{
					Release(ref statement);
				}
			}
		}

		protected void LoadIDPList(SBXMLSAMLProtocol.TElSAMLIDPListElement list, JMd entries)
		{
			entries.Clear();

			if (list == null)
				return;

			int count = list.IDPEntryCount;
			for (int index = 0; index < count; index++)
			{
				Jri entry = new Jri();
				try
				{
					entry.I(list[index]);
					entries.Add(entry);
				}
				finally
				{
					Release(ref entry);
				}
			}
		}

		/// <summary>
		/// Copies the explicit conditions and then turns the NotBefore and NotOnOrAfter times into
		/// extra entries of kind 3 and 4.
		/// </summary>
		protected void LoadConditions(SBXMLSAMLCore.TElSAMLConditionsElement source, JMs target)
		{
			target.Clear();

			if (source == null)
				return;

			int count = source.ConditionCount;
			JrM condition;
			for (int index = 0; index < count; index++)
			{
				condition = new JrM();
				try
				{
					condition.K(source[index]);
					target.Add(condition);
				}
				finally
				{
					Release(ref condition);
				}
			}

			// A time gets an entry only when aT.q returns false for it, so an element with just
			// NotBefore set adds one kind-3 entry after the copied conditions.
			if (!aT.q(source.NotBefore) || !aT.q(source.NotOnOrAfter))
			{
				// One JrM is reused for both time entries: its kind and time are set again before
				// each Add.
				condition = new JrM();
				try
				{
					if (!aT.q(source.NotBefore))
					{
						condition.c(3);
						condition.X(aT.U(source.NotBefore));
						target.Add(condition);
					}

					if (!aT.q(source.NotOnOrAfter))
					{
						condition.c(4);
						condition.X(aT.U(source.NotOnOrAfter));
						target.Add(condition);
					}
				}
				finally
				{
					Release(ref condition);
				}
			}
		}

		/// <summary>
		/// First-pass read of the common request or response header. It runs with no signature
		/// handler attached, so these fields are filled before any signature processing. Only
		/// responses carry InResponseTo; other elements throw 30408709.
		/// </summary>
		protected void LoadMessageHeader(SBXMLSAMLCore.TElSAMLElement source)
		{
			if (source is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
			{
				SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = source as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
				messageInfo.X(request.Signed);
				messageInfo.JU(request.Consent);
				messageInfo.JJ(request.Destination);
				messageInfo.Jd(request.ID);
				messageInfo.a(aT.U(request.IssueInstant));
				messageInfo.z(request.Version);
				messageInfo.JT().K(request.Issuer, encryptionHandler);
			}
			else if (source is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
			{
				SBXMLSAMLProtocol.TElSAMLStatusResponseType response = source as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
				messageInfo.X(response.Signed);
				messageInfo.JU(response.Consent);
				messageInfo.JJ(response.Destination);
				messageInfo.Jd(response.ID);
				messageInfo.a(aT.U(response.IssueInstant));
				messageInfo.z(response.Version);
				messageInfo.JH(response.InResponseTo);
				messageInfo.JT().K(response.Issuer, encryptionHandler);
			}
			else
				throw new aY(30408709, "Invalid input data");
		}

		/// <summary>
		/// Full read after the signature handler is attached. It sets messageInfo.Jf to a kind code
		/// (1 to 10 for the request types below, 11 for any status response) and fills the matching
		/// result object.
		/// </summary>
		protected void LoadMessage(SBXMLSAMLCore.TElSAMLElement source)
		{
			if (source is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
			{
				SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = source as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
				messageInfo.X(request.Signed);
				// A request that carried a signature reports its detailed validation result and
				// certificate here; unsigned requests leave both untouched.
				if (request.Handler != null)
				{
					SBXMLSAMLCore.TElSAMLSignatureHandler handler = request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
					messageInfo.Je(JPl.v(handler.ValidateSignatureDetailedResult));
					R(handler.Certificate);
				}

				messageInfo.JU(request.Consent);
				messageInfo.JJ(request.Destination);
				messageInfo.Jd(request.ID);
				messageInfo.a(aT.U(request.IssueInstant));
				messageInfo.z(request.Version);
				messageInfo.JT().K(request.Issuer, encryptionHandler);

				// The tests run in order and the first match sets the kind code; a request
				// matching none of them throws 30408709.
				if (source is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)
				{
					messageInfo.Jf(1);
					SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement idRequest = source as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement;
					requestedAssertionIDs = aT.e();

					int count = idRequest.ReferenceCount;
					// Reference values are joined with CRLF and nothing follows the last one.
					// References a, b and c append a, CRLF, b, CRLF, c after the initial aT.e()
					// value.
					for (int index = 0; index < count; index++)
					{
						requestedAssertionIDs += idRequest[index].Value;
						if (index < idRequest.ReferenceCount - 1)
							requestedAssertionIDs += "\r\n";
					}
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)
				{
					messageInfo.Jf(2);
					LoadSubject((source as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject, messageInfo.Jb(), subjectConfirmations);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)
				{
					messageInfo.Jf(3);
					SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query = source as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement;
					LoadSubject(query.Subject, messageInfo.Jb(), subjectConfirmations);
					authnQuery.e(query);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)
				{
					messageInfo.Jf(4);
					SBXMLSAMLProtocol.TElSAMLAttributeQueryElement query = source as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement;
					LoadSubject(query.Subject, messageInfo.Jb(), subjectConfirmations);

					int count = query.AttributeCount;
					for (int index = 0; index < count; index++)
					{
						JrJ attribute = new JrJ();

						try
						{
							attribute.U(query[index], encryptionHandler);
							attributes.Add(attribute);
						}
						finally
						{
							Release(ref attribute);
						}
					}
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
				{
					messageInfo.Jf(5);
					SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement query = source as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement;
					LoadSubject(query.Subject, messageInfo.Jb(), subjectConfirmations);
					authzDecisionQuery.D(query);

					// Evidence assertions go into the same list as response assertions, so z can
					// select them too.
					if (query.Evidence != null)
						LoadAssertionList(query.Evidence);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
				{
					messageInfo.Jf(6);
					SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authn = source as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement;
					LoadSubject(authn.Subject, messageInfo.Jb(), subjectConfirmations);
					LoadConditions(authn.Conditions, conditions);

					if (authn.Scoping != null)
						LoadIDPList(authn.Scoping.IDPList, idpEntries);

					// Gets the conditions collection that LoadConditions filled just above, so
					// this call must stay after it.
					authnRequest.e(conditions, authn);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)
				{
					messageInfo.Jf(7);
					manageNameIDRequest.I(source as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, encryptionHandler);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
				{
					messageInfo.Jf(8);
					logoutRequest.f(source as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, encryptionHandler);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)
				{
					messageInfo.Jf(9);
					nameIDMappingRequest.f(source as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, encryptionHandler);
				}
				else if (source is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
				{
					messageInfo.Jf(10);
					artifactValue = (source as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact;
				}
				else
					throw new aY(30408709, "Invalid input data");
			}
			else if (source is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
			{
				messageInfo.Jf(11);
				SBXMLSAMLProtocol.TElSAMLStatusResponseType response = source as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
				messageInfo.X(response.Signed);
				if (response.Handler != null)
				{
					SBXMLSAMLCore.TElSAMLSignatureHandler handler = response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
					messageInfo.Je(JPl.v(handler.ValidateSignatureDetailedResult));
					R(handler.Certificate);
				}

				messageInfo.JU(response.Consent);
				messageInfo.JJ(response.Destination);
				messageInfo.Jd(response.ID);
				messageInfo.a(aT.U(response.IssueInstant));
				messageInfo.z(response.Version);
				messageInfo.JH(response.InResponseTo);
				messageInfo.JT().K(response.Issuer, encryptionHandler);
				statusResponse.L(response, encryptionHandler);
				// Only a full Response lists assertions; other status responses leave
				// assertionCount at the 0 set in f.
				if (source is SBXMLSAMLProtocol.TElSAMLResponseElement)
					LoadAssertionList(source);
			}
			else
				throw new aY(30408709, "Invalid input data");
		}

		/// <summary>
		/// Empties the per-assertion collections and fills assertionInfo for one entry of the
		/// assertion list. The kind is 0 for an ID reference, 1 for a URI reference, 2 for a plain
		/// assertion and 3 for an encrypted one.
		/// </summary>
		protected void SelectAssertion(SBXMLSAMLCore.TElSAMLAssertionType source)
		{
			assertionInfo.L();
			conditions.Clear();
			statements.Clear();
			attributes.Clear();

			if (source is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
			{
				// Decryption runs through encryptionHandler, and its OnXMLDecryptorPrepared event
				// lands in HandleDecryptorPrepared, which sets encryptionCert again. The stale
				// values are therefore cleared first.
				SBXMLSAMLCore.TElSAMLEncryptedAssertionElement encrypted = source as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement;
				encryptionCert = "";
				encryptionSubjectRDN = "";

				assertionInfo.JF(encrypted.EncryptedElement.TextValue);
				encrypted.EncryptedElement.Handler = encryptionHandler;
				encrypted.Decrypt();
			}

			if (source is SBXMLSAMLCore.TElSAMLAssertionIDRefElement)
			{
				assertionInfo.JJ(0);
				assertionInfo.Jk((source as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value);
			}
			else if (source is SBXMLSAMLCore.TElSAMLAssertionURIRefElement)
			{
				assertionInfo.JJ(1);
				assertionInfo.Jo((source as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value);
			}
			else if (source is SBXMLSAMLCore.TElSAMLAssertionElement)
			{
				// Kind 3 applies only when an encrypted element also passes the
				// TElSAMLAssertionElement test above.
				if (source is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)
					assertionInfo.JJ(3);
				else
					assertionInfo.JJ(2);

				LoadAssertion(source as SBXMLSAMLCore.TElSAMLAssertionElement);
			}
		}

		/// <summary>
		/// Rebuilt on every load that verifies signatures, so changes made through K take effect at
		/// the next load.
		/// </summary>
		protected void FillKnownCertStorage()
		{
			knownCertStorage.Clear();
			int count = knownCertificates.get_Count();
			for (int index = 0; index < count; index++)
				knownCertStorage.Add((SBX509.TElX509Certificate)knownCertificates.Y(index).sT(), true);
		}

		/// <summary>
		/// Called by a signature handler when it meets a signature. It records the handler's
		/// algorithms on gat and lets the host decide through FireSignatureFound whether to
		/// validate. Other senders return at once and leave validateReferences untouched.
		/// </summary>
		protected void HandleSignatureFound(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validate, ref bool validateReferences)
		{
			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
				return;

			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			gat.P(SBXMLUtils.__Global.CanonicalizationMethodToURI(handler.CanonicalizationMethod));
			gat.Y(0);

			if (handler.SignatureAfterIssuer)
				gat.Y((gat.VV() | 1));

			if (handler.SignatureBeforeDescriptor)
				gat.Y((gat.VV() | 2));

			gat.v(SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod));
			gat.j(SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod));

			if (eventTarget != null)
			{
				int scope;
				// Scope 1 means the signature handler attached to the whole message; any other
				// signature handler reports scope 2. Redirect-binding signatures use 3.
				if (sender != (object)signatureHandler)
					scope = 2;
				else
					scope = 1;

				// The ref argument is boxed into a one-element array so the host can change it,
				// then unboxed back into validate.
				bool[] validateRef = aT.qg(validate);
				eventTarget.FireSignatureFound(scope, issuerRDN, serialNumber, subjectKeyID, certFound, validateRef);
				validate = aT.qm(validateRef);
			}

			// Reference validation for each signature found follows validateSignatureReferences,
			// whatever the host returned in validate.
			validateReferences = validateSignatureReferences;
		}

		/// <summary>
		/// Relays a validation result to the host with the same scope rule; the host may overwrite
		/// it, and the value read back replaces validity.
		/// </summary>
		protected void HandleSignatureValidated(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
		{
			if (eventTarget != null)
			{
				int scope;
				if (sender != (object)signatureHandler)
					scope = 2;
				else
					scope = 1;

				int[] validityRef = aT.z(JPl.v(validity));
				eventTarget.FireSignatureValidated(scope, issuerRDN, serialNumber, subjectKeyID, validityRef);
				validity = JPl.OL(aT.qa(validityRef));
			}
		}

		/// <summary>
		/// Called as decryption starts. It reports the X509 key info of the encrypted key to the
		/// host, one entry at a time, until the host stops the search, and then supplies the
		/// decryption certificate if the key data has none.
		/// </summary>
		protected void HandleDecryptorPrepared(object sender, ref SBXMLEnc.TElXMLDecryptor decryptor)
		{
			byte[] subjectKeyID = null;
			byte[] certData = null;
			bool keyInfoFound = false;

			gat.U(decryptor.EncryptedData.EncryptionMethod.Algorithm);
			gat.j(decryptor.EncryptedData.EncryptionMethod.DigestMethod);

			int count = decryptor.EncryptedData.EncryptedKey.KeyInfo.Count;
			for (int index = 0; index < count; index++)
			{
				// Key-info entries that are not X509 data are skipped, and only the first
				// issuer/serial, SKI and subject RDN of each entry are read.
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = (object)decryptor.EncryptedData.EncryptedKey.KeyInfo.get_ItemsDefault(index) as SBXMLSec.TElXMLKeyInfoX509Data;
				if (x509Data == null)
					continue;

				string issuerRDN = "";
				string subjectRDN = "";
				byte[] serialNumber = new byte[0];
				encryptionCert = "";
				encryptionSubjectRDN = "";

				if (x509Data.IssuerSerialCount > 0)
				{
					issuerRDN = x509Data[0].SaveToDNString();
					serialNumber = x509Data.get_SerialNumbers(0);
				}

				if (x509Data.SKICount > 0)
					subjectKeyID = x509Data.get_SKIs(0);

				if (x509Data.SubjectRDNCount > 0)
					subjectRDN = x509Data.get_SubjectRDNs(0).SaveToDNString();

				if (x509Data.Certificate != null)
				{
					int size = 0;
					x509Data.Certificate.SaveToBuffer(ref certData, ref size);
					certData = aT.El(certData, size);
					x509Data.Certificate.SaveToBuffer(ref certData, ref size);
					certData = aT.El(certData, size);
				}

				if (eventTarget != null)
				{
					keyInfoFound = true;
					// needCredential is true when no decryption certificate is set or when it does
					// not match this entry's key info under CertificateMatches.
					bool needCredential = decryptionCertificate != null && decryptionCertificate.sT() != null ? !CertificateMatches(decryptionCertificate.sT(), issuerRDN, serialNumber, subjectKeyID, subjectRDN, certData, certData) : true;

					encryptionCert = aT.W(certData, 0, certData != null ? certData.Length : 0);
					encryptionSubjectRDN = subjectRDN;

					// continueSearch defaults to false, so the loop stops after the first reported
					// entry unless the host sets it to true.
					bool[] continueSearch = aT.qg(false);
					eventTarget.FireEncrypted(issuerRDN, serialNumber, subjectKeyID, needCredential, continueSearch);
					if (!aT.qm(continueSearch))
					{
						break;
					}
				}
			}

			// keyInfoFound is set only inside the eventTarget branch. When no X509 entry was
			// reported, the host gets one call with empty identifiers and needCredential true.
			if (!keyInfoFound && eventTarget != null)
			{
				bool[] continueSearch = aT.qg(false);
				eventTarget.FireEncrypted("", new byte[0], new byte[0], true, continueSearch);
			}

			SBXMLSec.TElXMLKeyInfoX509Data keyData = (object)decryptor.KeyEncryptionKeyData as SBXMLSec.TElXMLKeyInfoX509Data;
			if ((keyData != null) && (keyData.Certificate == null) && (decryptionCertificate != null) && decryptionCertificate.sT() != null)
				keyData.Certificate = decryptionCertificate.sT();
		}

		/// <summary>
		/// Redirect-binding signatures use scope 3 and default to validating. With no eventTarget
		/// the signature is always validated.
		/// </summary>
		protected bool HandleRedirectSignatureFound(object sender, string issuerRDN, string signedData, string signatureAlgorithm, byte[] signature, bool certFound)
		{
			if (eventTarget != null)
			{
				bool[] validateRef = aT.qg(true);
				eventTarget.FireSignatureFound(3, issuerRDN, new byte[0], new byte[0], certFound, validateRef);
				bool result = aT.qm(validateRef);
				// Whatever the host answered, the binding key's public key material is assigned to
				// the redirect binding whenever it is present.
				if ((bindingKey != null) && ((object)bindingKey.L is SBPublicKeyCrypto.TElPublicKeyMaterial))
					(sender as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = (object)bindingKey.L as SBPublicKeyCrypto.TElPublicKeyMaterial;

				return result;
			}
			else
				return true;
		}

		/// <summary>
		/// Result getters for the last load; the collections are returned through their view
		/// fields.
		/// </summary>
		public JMe e() => subjectConfirmationsView;
		public string s() => requestedAssertionIDs;
		public JJP M() => signingCertificate;
		public Jrs P() => manageNameIDRequest;
		public JMs w() => conditionsView;
		public JrX c() => statementsView;
		public JrT q() => logoutRequest;
		public bool b() => verifySignatures;
		public Jre Y() => authnQuery;
		public string G() => artifactValue;
		public JrV o() => nameIDMappingRequest;
		public Jrc X() => authzDecisionQuery;
		public Jrd a() => artifactInfo;
		public JrH z() => statusResponse;
		public JrP JU() => authnRequest;
		public Jrk JJ() => assertionInfo;
		public int Jf() => assertionCount;
		public JJP Jd() => decryptionCertificate;
		public Jro Je() => attributesView;
		public JMd Js() => idpEntriesView;
		public bool JH() => useBinding;
		public Tr JV() => bindingKey;
		public Jrq Ji() => bindingInfo;
		public XM Jr() => firstExtension;
		public Xq JM() => secondExtension;
		public Xa Jk() => thirdExtension;
		public JJN JP() => knownCertificatesView;


		/// <summary>
		/// Passing the current view back is a no-op. When zq.ka accepts the argument, its contents
		/// go into knownCertificates through Ep and the view points at it again. Otherwise the list
		/// is emptied and the view becomes null, so JP() returns null until a later call.
		/// </summary>
		public void K(JJN certificates)
		{
			if (certificates != knownCertificatesView)
			{
				if (zq.ka(certificates))
				{
					knownCertificates.Ep(certificates);
					knownCertificatesView = knownCertificates;
				}
				else
				{
					knownCertificates.Clear();
					knownCertificatesView = null;
				}
			}
		}

		/// <summary>
		/// The previous key is released before the check, so a value that zq.ka rejects, such as
		/// the null passed by Reset, leaves bindingKey empty.
		/// </summary>
		public void a(Tr key)
		{
			Release(ref bindingKey);
			if (zq.ka(key))
			{
				bindingKey = new Tr();
				bindingKey.ES(key);
			}
		}


		public void w(bool value) => useBinding = value;
		public void G(bool value) => verifySignatures = value;

		/// <summary>
		/// Same pattern as a(Tr): the old decryption certificate is released, and a new JJP is
		/// filled through ES only when zq.ka accepts the argument.
		/// </summary>
		public void n(JJP certificate)
		{
			Release(ref decryptionCertificate);

			if (zq.ka(certificate))
			{
				decryptionCertificate = new JJP();
				decryptionCertificate.ES(certificate);
			}
		}


		/// <summary>
		/// Filled from the certificate of the handler that checked the message or assertion. The
		/// incoming certificate is cloned into the object returned by the new JJP's sT().
		/// </summary>
		public void R(SBX509.TElX509Certificate certificate)
		{
			Release(ref signingCertificate);

			if (zq.ka(certificate))
			{
				signingCertificate = new JJP();
				certificate.Clone((SBX509.TElX509Certificate)signingCertificate.sT(), false);
			}
		}


		public Jrl JN() => messageInfo;

		/// <summary>
		/// Named settings: "Body", "EncryptionCert", "EncryptionSubjectRDN",
		/// "ValidateSignatureReferences" and "OpportunisticCertLookup" are read here; every other
		/// name goes to the base class.
		/// </summary>
		protected override string EQ(string name)
		{
			if (aT.EW(name, "Body"))
				return xT().xA(SBStrUtils.__Global.UTF8ToStr(bodyData));
			else if (aT.EW(name, "EncryptionCert"))
				return xT().xA(encryptionCert);
			else if (aT.EW(name, "EncryptionSubjectRDN"))
				return xT().xA(encryptionSubjectRDN);
			else if (aT.EW(name, "ValidateSignatureReferences"))
				return xT().xA(validateSignatureReferences);
			else if (aT.EW(name, "OpportunisticCertLookup"))
				return xT().xA(opportunisticCertLookup);
			else
				return base.EQ(name);
		}


		/// <summary>
		/// Only the two boolean settings can be written; the rest are output-only and fall through
		/// to the base class.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "ValidateSignatureReferences"))
				validateSignatureReferences = xT().q(value);
			else if (aT.EW(name, "OpportunisticCertLookup"))
				opportunisticCertLookup = xT().q(value);
			else
				base.S(name, value);
		}


		protected override void xN()
		{
			base.xN();
			Reset();
		}


		/// <summary>
		/// Builds every result object once and points each view at its backing collection. Reset
		/// then applies the defaults, so field values set here are overwritten.
		/// </summary>
		public Jrw(object owner, object context) : base(owner, context)
		{
			if (owner is JMk)
				eventTarget = (JMk)owner;

			messageInfo = new Jrl();
			firstExtension = new XM();
			secondExtension = new Xq();
			thirdExtension = new Xa();
			knownCertificates = new JJN();
			knownCertificatesView = knownCertificates;
			knownCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			conditions = new JMs();
			conditionsView = conditions;
			statements = new JrX();
			statementsView = statements;
			subjectConfirmations = new JMe();
			subjectConfirmationsView = subjectConfirmations;
			attributes = new Jro();
			attributesView = attributes;
			idpEntries = new JMd();
			idpEntriesView = idpEntries;
			signingCertificate = null;
			decryptionCertificate = null;
			bindingKey = null;
			encryptionHandler = null;
			signatureHandler = null;
			xmlDocument = null;
			samlElement = null;
			manageNameIDRequest = new Jrs();
			logoutRequest = new JrT();
			authnQuery = new Jre();
			nameIDMappingRequest = new JrV();
			authzDecisionQuery = new Jrc();
			artifactInfo = new Jrd();
			statusResponse = new JrH();
			authnRequest = new JrP();
			assertionInfo = new Jrk();
			bindingInfo = new Jrq();
			Reset();
			SBXMLSAMLCore.__Global.Initialize();
			Jfd.e().X();
		}


		/// <summary>
		/// Passes every owned object through Release before the base teardown. The view fields are
		/// not released separately because they share objects with their backing collections.
		/// </summary>
		public override void xC()
		{
			Release(ref bindingInfo);
			Release(ref signingCertificate);
			Release(ref manageNameIDRequest);
			Release(ref conditions);
			Release(ref statements);
			Release(ref logoutRequest);
			Release(ref authnQuery);
			Release(ref nameIDMappingRequest);
			Release(ref authzDecisionQuery);
			Release(ref artifactInfo);
			Release(ref statusResponse);
			Release(ref authnRequest);
			Release(ref assertionInfo);
			Release(ref decryptionCertificate);
			Release(ref attributes);
			Release(ref subjectConfirmations);
			Release(ref idpEntries);
			Release(ref bindingKey);
			Release(ref encryptionHandler);
			Release(ref samlElement);
			Release(ref xmlDocument);
			Release(ref signatureHandler);
			Release(ref knownCertificates);
			Release(ref knownCertStorage);
			Release(ref firstExtension);
			Release(ref secondExtension);
			Release(ref thirdExtension);
			Release(ref messageInfo);
			base.xC();
		}

		/// <summary>
		/// Reads the whole stream and decodes it as UTF-8 text before loading it through f.
		/// </summary>
		public void v(Stream stream)
		{
			string text = "";
			byte[] data = SBStreams.__Global.StreamReadAll(stream);
			text = SBStrUtils.__Global.UTF8ToStr(data);
			f(text);
		}

		/// <summary>
		/// Loads one message from text. The handlers, document and element from the previous load
		/// are released first, and every failure inside the try is rethrown wrapped in aY after the
		/// element and document are released.
		/// </summary>
		public void f(string data)
		{
			string content = null;
			byte[] artifactData = null;
			string details = null;
			inputText = data;
			// Kind 0 and an empty root name mark the load as unfinished until LoadMessage sets the
			// real kind.
			messageInfo.Jf(0);
			messageInfo.Js("");

			SBXMLSAMLBind.TSBSAMLDataType dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
			short bindingKind = 1;

			assertionCount = 0;
			assertions = null;

			SBXMLSAMLBind.TElSAMLBinding binding = null;
			Release(ref encryptionHandler);
			Release(ref signatureHandler);
			Release(ref samlElement);
			Release(ref xmlDocument);
			encryptionHandler = null;
			signatureHandler = null;
			samlElement = null;
			xmlDocument = null;
			attributes.Clear();

			try
			{
				SBXMLSAMLCore.TElSAMLEncryptionHandler decryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
				encryptionHandler = decryptionHandler;
				// Decryption callbacks are wired before any element is loaded, because decryption
				// can run during LoadFromXML or later in SelectAssertion.
				decryptionHandler.OnXMLDecryptorPrepared += new SBXMLSAMLCore.TSBSAMLXMLDecryptorPreparedEvent(HandleDecryptorPrepared);

				if (decryptionCertificate != null)
					decryptionHandler.Certificate = decryptionCertificate.sT();

				// Certificates come only from knownCertStorage. Validation is offline, the
				// certificate chain is not checked, and failures are reported through the events
				// instead of exceptions.
				if (verifySignatures)
				{
					FillKnownCertStorage();

					SBXMLSAMLCore.TElSAMLSignatureHandler validator = new SBXMLSAMLCore.TElSAMLSignatureHandler();
					signatureHandler = validator;
					validator.ValidateReferences = validateSignatureReferences;
					validator.ValidateCertificate = false;
					validator.ThrowExceptionOnFailure = false;
					validator.OfflineMode = true;
					validator.KnownCertStorage = knownCertStorage;
					validator.OpportunisticCertLookup = opportunisticCertLookup;
					validator.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
					validator.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(HandleSignatureValidated);
				}

				if (useBinding)
				{
					bindingInfo.K();

					// Redirect is tried on the text first, then POST on its UTF-8 bytes, then SOAP
					// on the text; the first detector that reports a data type chooses the
					// binding.
					dataType = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect(inputText, out details);
					if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
					{
						SBXMLSAMLBind.TElSAMLRedirectBinding redirect = new SBXMLSAMLBind.TElSAMLRedirectBinding();
						binding = redirect;
						bindingKind = 8;
						redirect.FireSignatureExceptions = false;
						redirect.OnRedirectBinderSignatureFound += new SBXMLSAMLBind.TSBSAMLRedirectBinderSignatureFound(HandleRedirectSignatureFound);
						redirect.VerifySignatures = bindingInfo.KS();

						if (redirect.VerifySignatures && (bindingKey != null) && ((object)bindingKey.L is SBPublicKeyCrypto.TElPublicKeyMaterial))
							redirect.KeyMaterial = (object)bindingKey.L as SBPublicKeyCrypto.TElPublicKeyMaterial;
					}
					else
					{
						dataType = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect(SBStrUtils.__Global.StrToUTF8(inputText), out details);
						if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
						{
							SBXMLSAMLBind.TElSAMLPOSTBinding post = new SBXMLSAMLBind.TElSAMLPOSTBinding();
							binding = post;
							bindingKind = 16;
							post.Mode = JPl.G(bindingInfo.KL());
						}
						else
						{
							dataType = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect(inputText, out details);
							if (dataType != SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
							{
								binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
								bindingKind = 2;
							}
						}
					}

					// With bindings enabled, input that no detector recognizes throws 30408706
					// instead of being parsed as bare XML.
					if (binding == null)
						throw new aY(30408706, "Invalid binding type");

					// A request or response yields XML text in content. An artifact yields raw
					// bytes and skips XML parsing below.
					if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
						content = binding.LoadRequest(inputText);
					else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
						content = binding.LoadResponse(inputText);
					else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
						artifactData = binding.LoadArtifact(inputText);

					if (binding is SBXMLSAMLBind.TElSAMLRedirectBinding)
					{
						SBXMLSAMLBind.TElSAMLRedirectBinding redirectBinding = binding as SBXMLSAMLBind.TElSAMLRedirectBinding;
						bindingInfo.v(redirectBinding.URL);
						bindingInfo.OL(redirectBinding.Encoding);
						bindingInfo.s(redirectBinding.RelayState);
						bindingInfo.OO(redirectBinding.SignatureAlg);
						bindingInfo.OP(redirectBinding.Signed);
						// The redirect binding's own validation result is stored on bindingInfo
						// and reported to the host with scope 3 and empty identifiers.
						bindingInfo.K(JfV.kM(redirectBinding.LastValidationResult));

						if (eventTarget != null)
						{
							int[] validity = aT.z(bindingInfo.z());
							eventTarget.FireSignatureValidated(3, "", new byte[0], new byte[0], validity);
						}
					}
					else if (binding is SBXMLSAMLBind.TElSAMLPOSTBinding)
					{
						SBXMLSAMLBind.TElSAMLPOSTBinding postBinding = binding as SBXMLSAMLBind.TElSAMLPOSTBinding;
						bindingInfo.v(postBinding.URL);
						bindingInfo.s(postBinding.RelayState);
						bindingInfo.q(postBinding.Body);
					}

					// bindingKind is 8 for Redirect, 16 for POST and 2 for SOAP. The input without
					// bindings records 0.
					bindingInfo.Ox(JPl.f(bindingKind));
					inputDataType = JPl.n(dataType);
					bindingDetails = details;

					// An artifact only fills artifactInfo and returns, so messageInfo keeps kind 0
					// and the root name stays empty.
					if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact)
					{
						bodyData = artifactData;
						SBXMLSAMLBind.TElSAMLArtifact samlArtifact = new SBXMLSAMLBind.TElSAMLArtifact();
						try
						{
							samlArtifact.LoadFromBuffer(artifactData);
							artifactInfo.a(samlArtifact);
						}
						finally
						{
							Release(ref samlArtifact);
						}
						return;
					}

					bodyData = SBStrUtils.__Global.StrToUTF8(content);
				}
				else
				{
					bindingInfo.Ox(0);
					inputDataType = 0;
					bindingDetails = "";
					bodyData = SBStrUtils.__Global.StrToUTF8(inputText);
				}

				xmlDocument = new SBXMLCore.TElXMLDOMDocument();

				try
				{
					using (MemoryStream stream = new MemoryStream())
					{
						stream.Write(bodyData, 0, bodyData.Length);
						stream.Position = 0;
						xmlDocument.LoadFromStream(stream);
					}

					// The root element's local name is stored on messageInfo; the checks below
					// compare messageInfo.JO() against request and response element names.
					messageInfo.Js(xmlDocument.DocumentElement.LocalName);

					// Without a binding the data type is still unknown, so it is inferred from the
					// root name. Any name outside both lists throws 30408709.
					if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
					{
						// Check whether contained data can be mapped as SAML-P request
						if (SBStrUtils.__Global.StringEquals(messageInfo.JO(), "AssertionIDRequest") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "SubjectQuery") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "AuthnQuery") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "AttributeQuery") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "AuthzDecisionQuery") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "AuthnRequest") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "ManageNameIDRequest") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "NameIDMappingRequest") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "LogoutRequest") ||
							SBStrUtils.__Global.StringEquals(messageInfo.JO(), "ArtifactResolve"))
						{
							dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
						}
						// Check whether contained data can be mapped as SAML-P response
						else
						{
							if (SBStrUtils.__Global.StringEquals(messageInfo.JO(), "Response") || SBStrUtils.__Global.StringEquals(messageInfo.JO(), "LogoutResponse") ||
								SBStrUtils.__Global.StringEquals(messageInfo.JO(), "ArtifactResponse") || SBStrUtils.__Global.StringEquals(messageInfo.JO(), "NameIDMappingResponse"))
							{
								dataType = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
							}
							else
								throw new aY(30408709, "Invalid input data");
						}
					}

					if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
					{
						SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance(xmlDocument);
						samlElement = request;
					}
					else
					{
						SBXMLSAMLProtocol.TElSAMLStatusResponseType response = SBXMLSAMLProtocol.TElSAMLResponseElement.GetInstance(xmlDocument);
						samlElement = response;
					}

					if (samlElement == null)
						throw new aY(30408709, "Invalid input data");

					// The first pass runs with no handler and only reads the header.
					samlElement.Handler = null;
					samlElement.LoadFromXML(xmlDocument.DocumentElement);
					LoadMessageHeader(samlElement);

					if (verifySignatures)
						samlElement.Handler = signatureHandler;

					// The element is cleared and loaded again. When signatures are verified, the
					// signature handler is now attached, so its events fire during this pass and
					// its results are available to LoadMessage.
					samlElement.Clear();
					samlElement.LoadFromXML(xmlDocument.DocumentElement);
					LoadMessage(samlElement);

					// When messageInfo.c() is true and a signature handler exists, the
					// message-level algorithms are recorded on gat with the same flag bits as in
					// LoadAssertion.
					if (messageInfo.c() && (signatureHandler != null))
					{
						SBXMLSAMLCore.TElSAMLSignatureHandler handler = signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler;
						gat.P(SBXMLUtils.__Global.CanonicalizationMethodToURI(handler.CanonicalizationMethod));
						gat.Y(0);

						if (handler.SignatureAfterIssuer)
							gat.Y((gat.VV() | 1));

						if (handler.SignatureBeforeDescriptor)
							gat.Y((gat.VV() | 2));

						gat.v(SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod));
						gat.j(SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod));
					}
				}
				finally { }
			}
			catch (Exception ex)
			{
				Release(ref samlElement);
				Release(ref xmlDocument);
				throw new aY(ex);
			}
		}

		/// <summary>
		/// Copies the bytes into a memory stream, rewinds it to position 0 and loads it through v.
		/// </summary>
		public void e(byte[] data)
		{
			MemoryStream stream = new MemoryStream();
			try
			{
				SBStreams.__Global.StreamWrite(stream, data);
				SBStreams.__Global.StreamSetPosition(stream, 0L);
				v(stream);
			}
			finally
			{
				Release(ref stream);
			}
		}

		/// <summary>
		/// Opens the file through aT.qW and loads it through v; the stream is passed through
		/// Release even when loading fails.
		/// </summary>
		public void c(string fileName)
		{
			Stream stream = aT.qW(fileName);
			try
			{
				v(stream);
			}
			finally
			{
				Release(ref stream);
			}
		}

		/// <summary>
		/// Requires a loaded element with at least one listed assertion, and throws 30408710
		/// otherwise. An index outside 0 to assertionCount-1 is passed to aT.ES with a message
		/// before the lookup.
		/// </summary>
		public void z(int index)
		{
			if ((samlElement == null) || (assertionCount == 0))
				throw new aY(30408710, "Data is not loaded");

			if (index < 0 || index >= assertionCount)
				aT.ES(index, "Assertion index is out of bounds");

			SBXMLSAMLCore.TElSAMLAssertionType selected = assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
			SelectAssertion(selected);
		}

		public override aN.sd xT() => Jrw.HY.J;

		/// <summary>
		/// Match rules are tried in priority order. Full certificate bytes compare size and
		/// content. Failing that, issuer RDN and serial number are compared together, then the
		/// subject RDN alone. With none of these present, the result is false.
		/// </summary>
		bool CertificateMatches(SBX509.TElX509Certificate certificate, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string subjectRDN, byte[] certData, byte[] certBytes)
		{
			bool matches = false;
			if (certData != null && certData.Length > 0)
			{
				matches = certData.Length == certificate.CertificateSize && SBBufferUtils.__Global.CompareMem(certificate.CertificateBinary, 0, certBytes, 0, certificate.CertificateSize);
				return matches;
			}

			if ((issuerRDN != null && issuerRDN.Length > 0) && (serialNumber != null && serialNumber.Length > 0))
			{
				matches = aT.EW(issuerRDN, certificate.IssuerRDN.SaveToDNString()) && SBBufferUtils.__Global.CompareMem(serialNumber, certificate.SerialNumber);
				return matches;
			}

			if (subjectRDN != null && subjectRDN.Length > 0)
				matches = aT.EW(subjectRDN, certificate.SubjectRDN.SaveToDNString());

			return matches;
		}

		/// <summary>
		/// Factory that xT returns as a singleton: xH reports Jrw as the built type and p creates a
		/// new instance for a given owner and context.
		/// </summary>
		public class HY : JMM.HG
		{
			internal static readonly HY J = new HY();

			public static HY R() => J;

			public override System.Type xH() => typeof(Jrw);

			public override object p(object owner, object context) => new Jrw(owner, context);
		}
	}
}
