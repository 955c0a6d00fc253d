/*
 * Parses an incoming SAML protocol message, either as raw XML or unwrapped from an HTTP Redirect,
 * POST or SOAP binding, and exposes its header, type-specific content and assertions through
 * accessor methods. The stream, byte and file loaders all end in ys, which detects the binding,
 * loads the XML twice (first without and then with the signature handler) and hands the element to
 * LoadMessageHeader and LoadMessage. Assertions are not expanded on load; xm must be called
 * afterwards to decrypt and load one of them, and it replaces the previous one's conditions,
 * statements and attributes. Decryption and signature callbacks raise events on the owner when it
 * implements xeC, and they record algorithms and certificates in shared fields. ResetState returns
 * every field to its defaults and runs from the constructor and from Fu.
 */
using System;

namespace sbx240j {
	/// <summary>
	/// Each collection field has a paired View field that its accessor returns; after construction
	/// both refer to the same object, and only yA can point the trusted-certificate view elsewhere
	/// (to null).
	/// </summary>
	public class xGL : xeu {
		/// <summary>
		/// Set only when the owner implements xeC; while null, the callbacks fire no events and
		/// fall back to their defaults.
		/// </summary>
		protected xeC events;
		protected xek messageInfo;
		protected string rawMessage;
		protected string detectedBindingInfo;
		protected int dataType;
		protected byte[] messageBody;
		protected SBXMLCore.TElXMLDOMDocument xmlDocument;
		protected SBXMLSAMLCore.TElSAMLElement samlElement;
		/// <summary>
		/// The assertion list taken from a loaded Response or Evidence element; ys sets it to null
		/// before each load, and xm indexes into it.
		/// </summary>
		protected System.Collections.ArrayList assertions;
		protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler;
		protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler;
		protected xeA subjectConfirmations;
		protected xeA subjectConfirmationsView;
		protected xDv signingCertificate;
		protected xGJ manageNameIDRequest;
		protected xeJ conditions;
		protected xeJ conditionsView;
		protected xev statements;
		protected xev statementsView;
		protected xeD logoutRequest;
		protected bool verifySignatures;
		protected xGA authnQuery;
		protected string artifact;
		protected xGI nameIDMappingRequest;
		protected xGz authzDecisionQuery;
		protected xGq artifactInfo;
		protected xGt statusInfo;
		protected xGW authnRequest;
		protected xGC assertionInfo;
		/// <summary>
		/// Mirrors assertions.Count after a load; when it is zero, xm throws "Data is not loaded".
		/// </summary>
		protected int assertionCount;
		protected xDv decryptionCertificate;
		protected xey attributes;
		protected xey attributesView;
		protected xeq idpEntries;
		protected xeq idpEntriesView;
		/// <summary>
		/// When false, ys treats the input as raw XML and skips binding detection.
		/// </summary>
		protected bool useBinding;
		protected tp bindingKey;
		protected xex bindingInfo;
		protected string assertionIDs;
		protected xDG trustedCertificates;
		protected xDG trustedCertificatesView;
		/// <summary>
		/// Rebuilt from trustedCertificates by FillKnownCertStorage before each verifying load and
		/// handed to the signature handler.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage knownCertStorage;
		/// <summary>
		/// Filled during decryption by HandleDecryptorPrepared and read back through mJ under
		/// "EncryptionCert" and "EncryptionSubjectRDN".
		/// </summary>
		protected string encryptionCertificate;
		protected string encryptionSubjectRDN;
		protected WA extraSettings;
		protected rD extraStorage;
		protected Wr extraOptions;

		/// <summary>
		/// Passes the field to Lf.W as an object by reference and casts the result back, so
		/// whatever Lf.W leaves there must be null or a T.
		/// </summary>
		private static void Release<T>(ref T item) where T : class {
			object obj = item;
			Lf.W( ref obj);
			item = (T) obj;
		}

		/// <summary>
		/// Clears every collection, resets each request and info holder, and drops the certificates
		/// and binding key through their setters so the setters' own Release runs. It then restores
		/// the scalar defaults: signatures are verified, no binding is used, and the strings are
		/// empty.
		/// </summary>
		private void ResetState() {
			messageInfo.S();
			extraSettings.cw();
			extraStorage.j();
			extraOptions.UC();
			trustedCertificates.Clear();
			knownCertStorage.Clear();
			conditions.Clear();
			statements.Clear();
			subjectConfirmations.Clear();
			attributes.Clear();
			idpEntries.Clear();
			manageNameIDRequest.d();
			logoutRequest.o();
			authnQuery.j();
			nameIDMappingRequest.K();
			authzDecisionQuery.q();
			artifactInfo.q();
			statusInfo.d();
			authnRequest.e();
			assertionInfo.o();
			bindingInfo.K();
			yJ( null);
			yH( null);
			yB( null);
			Release( ref encryptionHandler);
			encryptionHandler = null;
			Release( ref signatureHandler);
			signatureHandler = null;
			Release( ref samlElement);
			samlElement = null;
			Release( ref xmlDocument);
			xmlDocument = null;
			verifySignatures = true;
			artifact = "";
			assertionCount = 0;
			useBinding = false;
			fvs = "";
			assertionIDs = "";
			encryptionCertificate = "";
			encryptionSubjectRDN = "";
		}

		/// <summary>
		/// Copies the handler's canonicalization, signature and digest methods into fvt as URIs.
		/// The placement flags are packed into a bitmask: 1 for SignatureAfterIssuer and 2 for
		/// SignatureBeforeDescriptor, so a handler with both set stores 3.
		/// </summary>
		private void StoreSignatureSettings(SBXMLSAMLCore.TElSAMLSignatureHandler handler) {
			fvt.o( SBXMLUtils.__Global.CanonicalizationMethodToURI( handler.CanonicalizationMethod));
			// Starts from zero so that flags from an earlier signature do not carry over into this
			// one.
			fvt.f( 0);
			if( handler.SignatureAfterIssuer) fvt.f( fvt.G() | 1);
			if( handler.SignatureBeforeDescriptor) fvt.f( fvt.G() | 2);
			fvt.X( SBXMLSec.__Global.SignatureMethodToURI( handler.SignatureMethod));
			fvt.b( SBXMLSec.__Global.DigestMethodToURI( handler.DigestMethod));
		}

		/// <summary>
		/// Resets the target and the confirmation list before the null check, so a message or
		/// assertion with no subject leaves both empty. subjectConfirmations is shared between the
		/// message subject and the assertion subject, so loading an assertion replaces the
		/// message's confirmations.
		/// </summary>
		protected void LoadSubject(SBXMLSAMLCore.TElSAMLSubjectElement subject, xGr target, xeA confirmations) {
			target.xO();
			confirmations.Clear();
			if( subject != null) {
				target.G( subject.ID, encryptionHandler);
				int count = subject.SubjectConfirmationCount;
				for( int i = 0; i < count; i++) {
					xGM confirmation = new xGM();
					// The local confirmation is released in finally whether or not the conversion
					// or the Add succeeded.
					try {
						confirmation.q( subject[i], encryptionHandler);
						confirmations.Add( confirmation);
					}
					finally {
						Release( ref confirmation);
					}
				}
			}
		}

		/// <summary>
		/// Only a Response or an Evidence element carries assertions; any other element throws LC
		/// 30408709. Setting assertionCount here is what lets xm accept indexes.
		/// </summary>
		protected void LoadAssertions(SBXMLSAMLCore.TElSAMLElement element) {
			if( element is SBXMLSAMLProtocol.TElSAMLResponseElement) assertions = ( element as SBXMLSAMLProtocol.TElSAMLResponseElement).GetAssertions();
			else if( element is SBXMLSAMLCore.TElSAMLEvidenceElement) assertions = ( element as SBXMLSAMLCore.TElSAMLEvidenceElement).GetAssertions();
			else throw new LC( 30408709, "Invalid input data");
			assertionCount = assertions.Count;
		}

		/// <summary>
		/// Fills assertionInfo from a plain or already decrypted assertion: signature state,
		/// handler settings, validation result and signing certificate, then version, ID, issue
		/// instant, issuer, subject, conditions and statements. Statements and attributes are
		/// appended, so the callers clear those lists first.
		/// </summary>
		protected void LoadAssertion(SBXMLSAMLCore.TElSAMLAssertionElement assertion) {
			assertionInfo.n( assertion.Signed);
			// Handler is non-null only when a signature handler was attached during parsing, so
			// unsigned or unverified assertions keep the earlier signature settings and
			// certificate.
			if( assertion.Handler != null) {
				SBXMLSAMLCore.TElSAMLSignatureHandler handler = assertion.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
				StoreSignatureSettings( handler);
				assertionInfo.cd( xez.W( handler.ValidateSignatureDetailedResult));
				yJ( handler.Certificate);
			}
			assertionInfo.cP( assertion.Version);
			assertionInfo.cm( assertion.ID);
			assertionInfo.Z( Lf.q( assertion.IssueInstant));
			assertionInfo.xA().G( ( SBXMLSAMLCore.TElSAMLID) assertion.Issuer, encryptionHandler);
			LoadSubject( assertion.Subject, assertionInfo.xJ(), subjectConfirmations);
			LoadConditions( assertion.Conditions, conditions);
			int statementCount = assertion.StatementCount;
			for( int i = 0; i < statementCount; i++) {
				xGn statement = new xGn();
				try {
					SBXMLSAMLCore.TElSAMLStatementAbstractType element = assertion[i];
					statement.K( element, encryptionHandler);
					statements.Add( statement);
					// Statements of kind 1 are treated as attribute statements, and their
					// attributes are also flattened into the attributes list.
					if( statement.cn() == 1) {
						SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement = element as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
						int attributeCount = attributeStatement.AttributeCount;
						for( int j = 0; j < attributeCount; j++) {
							SBXMLSAMLCore.TElSAMLAttributeElement source = attributeStatement[j] as SBXMLSAMLCore.TElSAMLAttributeElement;
							xGh attribute = new xGh();
							try {
								// Tags each attribute with the index of its statement, so
								// attributes taken from statements 0 and 2 can still be told apart
								// in the flat list.
								attribute.o( i);
								attribute.j( source, encryptionHandler);
								attributes.Add( attribute);
							}
							finally {
								Release( ref attribute);
							}
						}
					}
				}
				finally {
					Release( ref statement);
				}
			}
		}

		/// <summary>
		/// Clears the entries first, so a null list leaves an empty collection rather than entries
		/// from an earlier message.
		/// </summary>
		protected void LoadIDPList(SBXMLSAMLProtocol.TElSAMLIDPListElement list, xeq entries) {
			entries.Clear();
			if( list == null) return;
			int count = list.IDPEntryCount;
			for( int i = 0; i < count; i++) {
				xGf entry = new xGf();
				try {
					entry.j( list[i]);
					entries.Add( entry);
				}
				finally {
					Release( ref entry);
				}
			}
		}

		/// <summary>
		/// Copies every child condition, then adds NotBefore and NotOnOrAfter as extra entries of
		/// type 3 and 4. For example, conditions with two children and both timestamps set yield
		/// four entries.
		/// </summary>
		protected void LoadConditions(SBXMLSAMLCore.TElSAMLConditionsElement source, xeJ target) {
			target.Clear();
			if( source == null) return;
			xGu condition;
			int count = source.ConditionCount;
			for( int i = 0; i < count; i++) {
				condition = new xGu();
				try {
					condition.G( source[i]);
					target.Add( condition);
				}
				finally {
					Release( ref condition);
				}
			}
			// Returns early when Lf.R holds for both timestamps, so no extra timestamp entry is
			// created.
			if( Lf.R( source.NotBefore) && Lf.R( source.NotOnOrAfter)) return;
			condition = new xGu();
			try {
				// Each timestamp is checked on its own, so only one of the two entries is added
				// when only one of them passes the check.
				if( !Lf.R( source.NotBefore)) {
					condition.W( 3);
					condition.t( Lf.q( source.NotBefore));
					target.Add( condition);
				}
				if( !Lf.R( source.NotOnOrAfter)) {
					condition.W( 4);
					condition.t( Lf.q( source.NotOnOrAfter));
					target.Add( condition);
				}
			}
			finally {
				Release( ref condition);
			}
		}

		/// <summary>
		/// Reads the common header fields of a request or a status response; InResponseTo exists
		/// only on responses. ys calls this after the first parse, which has no signature handler
		/// attached. Any other element throws LC 30408709.
		/// </summary>
		protected void LoadMessageHeader(SBXMLSAMLCore.TElSAMLElement element) {
			if( element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType) {
				SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = element as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
				messageInfo.bp( request.Signed);
				messageInfo.bA( request.Consent);
				messageInfo.bH( request.Destination);
				messageInfo.bC( request.ID);
				messageInfo.by( Lf.q( request.IssueInstant));
				messageInfo.bX( request.Version);
				messageInfo.cQ().G( ( SBXMLSAMLCore.TElSAMLID) request.Issuer, encryptionHandler);
			}
			else if( element is SBXMLSAMLProtocol.TElSAMLStatusResponseType) {
				SBXMLSAMLProtocol.TElSAMLStatusResponseType response = element as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
				messageInfo.bp( response.Signed);
				messageInfo.bA( response.Consent);
				messageInfo.bH( response.Destination);
				messageInfo.bC( response.ID);
				messageInfo.by( Lf.q( response.IssueInstant));
				messageInfo.bX( response.Version);
				messageInfo.bT( response.InResponseTo);
				messageInfo.cQ().G( ( SBXMLSAMLCore.TElSAMLID) response.Issuer, encryptionHandler);
			}
			else throw new LC( 30408709, "Invalid input data");
		}

		/// <summary>
		/// Runs after the second parse with the signature handler attached. It sets a message-kind
		/// code through messageInfo.bf: 1 to 10 for the request types in the order checked, 11 for
		/// any status response, with 0 left from ys. It also records the validation result and
		/// signing certificate and loads the type-specific content.
		/// </summary>
		protected void LoadMessage(SBXMLSAMLCore.TElSAMLElement element) {
			if( element is SBXMLSAMLProtocol.TElSAMLRequestAbstractType) {
				SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = element as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
				messageInfo.bp( request.Signed);
				if( request.Handler != null) {
					SBXMLSAMLCore.TElSAMLSignatureHandler handler = request.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
					messageInfo.bJ( xez.W( handler.ValidateSignatureDetailedResult));
					yJ( handler.Certificate);
				}
				messageInfo.bA( request.Consent);
				messageInfo.bH( request.Destination);
				messageInfo.bC( request.ID);
				messageInfo.by( Lf.q( request.IssueInstant));
				messageInfo.bX( request.Version);
				messageInfo.cQ().G( ( SBXMLSAMLCore.TElSAMLID) request.Issuer, encryptionHandler);
				if( element is SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement) {
					messageInfo.bf( 1);
					SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement idRequest = element as SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement;
					// Joins the referenced IDs with CRLF and no trailing separator; for example,
					// references "a", "b" and "c" give "a\r\nb\r\nc" after the starting value from
					// Lf.p().
					assertionIDs = Lf.p();
					int count = idRequest.ReferenceCount;
					for( int i = 0; i < count; i++) {
						assertionIDs += idRequest[i].Value;
						if( i < idRequest.ReferenceCount - 1) assertionIDs += "\r\n";
					}
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLSubjectQueryElement) {
					messageInfo.bf( 2);
					LoadSubject( ( element as SBXMLSAMLProtocol.TElSAMLSubjectQueryElement).Subject, messageInfo.cl(), subjectConfirmations);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLAuthnQueryElement) {
					messageInfo.bf( 3);
					SBXMLSAMLProtocol.TElSAMLAuthnQueryElement query = element as SBXMLSAMLProtocol.TElSAMLAuthnQueryElement;
					LoadSubject( query.Subject, messageInfo.cl(), subjectConfirmations);
					authnQuery.e( query);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLAttributeQueryElement) {
					messageInfo.bf( 4);
					SBXMLSAMLProtocol.TElSAMLAttributeQueryElement query = element as SBXMLSAMLProtocol.TElSAMLAttributeQueryElement;
					LoadSubject( query.Subject, messageInfo.cl(), subjectConfirmations);
					// Cleared here because the attributes loop appends and this branch does not go
					// through ProcessAssertion.
					attributes.Clear();
					int count = query.AttributeCount;
					for( int i = 0; i < count; i++) {
						xGh attribute = new xGh();
						try {
							attribute.j( query[i], encryptionHandler);
							attributes.Add( attribute);
						}
						finally {
							Release( ref attribute);
						}
					}
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement) {
					messageInfo.bf( 5);
					SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement query = element as SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement;
					LoadSubject( query.Subject, messageInfo.cl(), subjectConfirmations);
					authzDecisionQuery.K( query);
					// Evidence assertions are loaded into assertions so xm can walk them the same
					// way as a Response's.
					if( query.Evidence != null) LoadAssertions( query.Evidence);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement) {
					messageInfo.bf( 6);
					SBXMLSAMLProtocol.TElSAMLAuthnRequestElement authn = element as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement;
					LoadSubject( authn.Subject, messageInfo.cl(), subjectConfirmations);
					LoadConditions( authn.Conditions, conditions);
					// Without Scoping, idpEntries are not touched here and keep whatever they held
					// before.
					if( authn.Scoping != null) LoadIDPList( authn.Scoping.IDPList, idpEntries);
					// Must follow LoadConditions, because authnRequest is built from the
					// conditions collection that call has just filled.
					authnRequest.b( conditions, authn);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement) {
					messageInfo.bf( 7);
					manageNameIDRequest.Fg( element as SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement, encryptionHandler);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement) {
					messageInfo.bf( 8);
					logoutRequest.S( element as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement, encryptionHandler);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement) {
					messageInfo.bf( 9);
					nameIDMappingRequest.o( element as SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement, encryptionHandler);
				}
				else if( element is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement) {
					messageInfo.bf( 10);
					artifact = ( element as SBXMLSAMLProtocol.TElSAMLArtifactResolveElement).Artifact;
				}
				else throw new LC( 30408709, "Invalid input data");
			}
			else if( element is SBXMLSAMLProtocol.TElSAMLStatusResponseType) {
				messageInfo.bf( 11);
				SBXMLSAMLProtocol.TElSAMLStatusResponseType response = element as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
				messageInfo.bp( response.Signed);
				if( response.Handler != null) {
					SBXMLSAMLCore.TElSAMLSignatureHandler handler = response.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
					messageInfo.bJ( xez.W( handler.ValidateSignatureDetailedResult));
					yJ( handler.Certificate);
				}
				messageInfo.bA( response.Consent);
				messageInfo.bH( response.Destination);
				messageInfo.bC( response.ID);
				messageInfo.by( Lf.q( response.IssueInstant));
				messageInfo.bX( response.Version);
				messageInfo.bT( response.InResponseTo);
				messageInfo.cQ().G( ( SBXMLSAMLCore.TElSAMLID) response.Issuer, encryptionHandler);
				statusInfo.d( response, encryptionHandler);
				// Only a full Response carries assertions; other status responses leave
				// assertionCount at the 0 set by ys.
				if( element is SBXMLSAMLProtocol.TElSAMLResponseElement) LoadAssertions( element);
			}
			else throw new LC( 30408709, "Invalid input data");
		}

		/// <summary>
		/// Clears the per-assertion state, decrypts an encrypted assertion in place and records how
		/// it is referenced: 0 for an ID reference, 1 for a URI reference, 2 for a plain assertion
		/// and 3 for an encrypted one. Decrypting triggers HandleDecryptorPrepared, which is why
		/// the encryption certificate fields are reset just before.
		/// </summary>
		protected void ProcessAssertion(SBXMLSAMLCore.TElSAMLAssertionType assertion) {
			assertionInfo.o();
			conditions.Clear();
			statements.Clear();
			attributes.Clear();
			if( assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement) {
				SBXMLSAMLCore.TElSAMLEncryptedAssertionElement encrypted = assertion as SBXMLSAMLCore.TElSAMLEncryptedAssertionElement;
				encryptionCertificate = "";
				encryptionSubjectRDN = "";
				// The encrypted text is captured before Decrypt runs.
				assertionInfo.cI( encrypted.EncryptedElement.TextValue);
				// The encryption handler has to be attached before Decrypt, so the decryption
				// certificate and the decryptor callback are used.
				encrypted.EncryptedElement.Handler = encryptionHandler;
				encrypted.Decrypt();
			}
			if( assertion is SBXMLSAMLCore.TElSAMLAssertionIDRefElement) {
				assertionInfo.U( 0);
				assertionInfo.cA( ( assertion as SBXMLSAMLCore.TElSAMLAssertionIDRefElement).Value);
			}
			else if( assertion is SBXMLSAMLCore.TElSAMLAssertionURIRefElement) {
				assertionInfo.U( 1);
				assertionInfo.cc( ( assertion as SBXMLSAMLCore.TElSAMLAssertionURIRefElement).Value);
			}
			else if( assertion is SBXMLSAMLCore.TElSAMLAssertionElement) {
				// An encrypted assertion that reaches this branch after decryption is marked 3
				// instead of 2.
				if( assertion is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement) assertionInfo.U( 3);
				else assertionInfo.U( 2);
				LoadAssertion( assertion as SBXMLSAMLCore.TElSAMLAssertionElement);
			}
		}

		/// <summary>
		/// Rebuilds the storage from scratch so that certificates removed through yA are not kept
		/// from an earlier load.
		/// </summary>
		protected void FillKnownCertStorage() {
			knownCertStorage.Clear();
			int count = trustedCertificates.get_Count();
			for( int i = 0; i < count; i++) {
				knownCertStorage.Add( ( SBX509.TElX509Certificate) trustedCertificates.X( i).pD(), true);
			}
		}

		/// <summary>
		/// Reacts only to SAML signature handlers. Scope 1 means the message-level handler in
		/// signatureHandler and 2 means any other sender, such as an assertion's handler. The
		/// listener's answer flows back into validateSignature, and cancel is always set to false.
		/// </summary>
		protected void HandleSignatureFound(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, ref bool validateSignature, ref bool cancel) {
			if( !( sender is SBXMLSAMLCore.TElSAMLSignatureHandler)) return;
			StoreSignatureSettings( sender as SBXMLSAMLCore.TElSAMLSignatureHandler);
			if( events != null) {
				int scope;
				if( ReferenceEquals( sender, signatureHandler)) scope = 1;
				else scope = 2;
				bool[] validateRef = Lf.jx( validateSignature);
				events.FireSignatureFound( scope, issuerRDN, serialNumber, subjectKeyID, certFound, validateRef);
				validateSignature = Lf.jK( validateRef);
			}
			cancel = false;
		}

		/// <summary>
		/// Uses the same scope rule as HandleSignatureFound; the listener may replace the validity,
		/// which is converted back through xez.Z. Without events the validity passes through
		/// unchanged.
		/// </summary>
		protected void HandleSignatureValidated(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity) {
			if( events != null) {
				int scope;
				if( ReferenceEquals( sender, signatureHandler)) scope = 1;
				else scope = 2;
				int[] validityRef = Lf.jv( xez.W( validity));
				events.FireSignatureValidated( scope, issuerRDN, serialNumber, subjectKeyID, validityRef);
				validity = xez.Z( Lf.jy( validityRef));
			}
		}

		/// <summary>
		/// Records the data-encryption algorithm and digest, then walks the encrypted key's KeyInfo
		/// and uses only X509 data entries. For each entry it gathers issuer and serial, subject
		/// key ID, subject RDN and any embedded certificate bytes, checks them against the
		/// configured decryption certificate and fires Encrypted.
		/// </summary>
		protected void HandleDecryptorPrepared(object sender, ref SBXMLEnc.TElXMLDecryptor decryptor) {
			byte[] subjectKeyID = null;
			byte[] certificateData = null;
			bool fired = false;
			bool[] handled;
			fvt.S( decryptor.EncryptedData.EncryptionMethod.Algorithm);
			fvt.b( decryptor.EncryptedData.EncryptionMethod.DigestMethod);
			var keyInfo = decryptor.EncryptedData.EncryptedKey.KeyInfo;
			int count = keyInfo.Count;
			for( int i = 0; i < count; i++) {
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = keyInfo.get_ItemsDefault( i) as SBXMLSec.TElXMLKeyInfoX509Data;
				if( x509Data == null) continue;
				string issuerRDN = "";
				string subjectRDN = "";
				byte[] serialNumber = Lf.d();
				encryptionCertificate = "";
				encryptionSubjectRDN = "";
				if( x509Data.IssuerSerialCount > 0) {
					issuerRDN = x509Data[ 0].SaveToDNString();
					serialNumber = x509Data.get_SerialNumbers( 0);
				}
				if( x509Data.SKICount > 0) subjectKeyID = x509Data.get_SKIs( 0);
				if( x509Data.SubjectRDNCount > 0) subjectRDN = x509Data.get_SubjectRDNs( 0).SaveToDNString();
				if( x509Data.Certificate != null) {
					int size = 0;
					x509Data.Certificate.SaveToBuffer( ref certificateData, ref size);
					certificateData = Lf.i( certificateData, size);
					x509Data.Certificate.SaveToBuffer( ref certificateData, ref size);
					certificateData = Lf.i( certificateData, size);
				}
				if( events != null) {
					fired = true;
					// True when no decryption certificate is set or it fails CertificateMatches;
					// this call passes the same byte array for both certificate parameters.
					bool noMatchingCertificate = decryptionCertificate == null || decryptionCertificate.pD() == null || !CertificateMatches( decryptionCertificate.pD(), issuerRDN, serialNumber, subjectKeyID, subjectRDN, certificateData, certificateData);
					encryptionCertificate = Lf.b( certificateData, 0, certificateData != null ? certificateData.Length : 0);
					encryptionSubjectRDN = subjectRDN;
					handled = Lf.jx( false);
					events.FireEncrypted( issuerRDN, serialNumber, subjectKeyID, noMatchingCertificate, handled);
					// The walk stops at the first entry whose Encrypted event leaves handled
					// false.
					if( !Lf.jK( handled)) {
						break;
					}
				}
			}
			// With events but no X509 entry, Encrypted still fires once, with empty identifiers
			// and the no-match flag set.
			if( !fired && events != null) {
				handled = Lf.jx( false);
				events.FireEncrypted( "", Lf.d(), Lf.d(), true, handled);
			}
			// Supplies the configured decryption certificate to the key-encryption key data only
			// when that data has no certificate of its own.
			SBXMLSec.TElXMLKeyInfoX509Data keyData = decryptor.KeyEncryptionKeyData as SBXMLSec.TElXMLKeyInfoX509Data;
			if( keyData != null && keyData.Certificate == null && decryptionCertificate != null && decryptionCertificate.pD() != null) keyData.Certificate = decryptionCertificate.pD();
		}

		/// <summary>
		/// Handles a Redirect-binding signature, reported as scope 3. Without events the signature
		/// is always validated. The binding key is read after the event fires, so a key set during
		/// the event is the one applied to the redirect binding.
		/// </summary>
		protected bool HandleRedirectSignatureFound(object sender, string issuerRDN, string signatureAlg, string query, byte[] signature, bool certFound) {
			bool validate;
			if( events != null) {
				bool[] validateRef = Lf.jx( true);
				events.FireSignatureFound( 3, issuerRDN, Lf.d(), Lf.d(), certFound, validateRef);
				validate = Lf.jK( validateRef);
				if( bindingKey != null && (object) bindingKey.e_ is SBPublicKeyCrypto.TElPublicKeyMaterial) ( sender as SBXMLSAMLBind.TElSAMLRedirectBinding).KeyMaterial = (object) bindingKey.e_ as SBPublicKeyCrypto.TElPublicKeyMaterial;
			}
			else validate = true;
			return validate;
		}

		/// <summary>
		/// The collection accessors return the View fields, which share objects with the working
		/// collections; dQ can return null after yA(null).
		/// </summary>
		public xeA h() => subjectConfirmationsView;
		public string X() => assertionIDs;
		public xDv M() => signingCertificate;
		public xGJ j() => manageNameIDRequest;
		public xeJ R() => conditionsView;
		public xev a() => statementsView;
		public xeD G() => logoutRequest;
		public bool i() => verifySignatures;
		public xGA b() => authnQuery;
		public string S() => artifact;
		public xGI t() => nameIDMappingRequest;
		public xGz C() => authzDecisionQuery;
		public xGq f() => artifactInfo;
		public xGt n() => statusInfo;
		public xGW de() => authnRequest;
		public xGC dd() => assertionInfo;
		public int du() => assertionCount;
		public xDv dh() => decryptionCertificate;
		public xey dX() => attributesView;
		public xeq dM() => idpEntriesView;
		public bool dO() => useBinding;
		public tp dj() => bindingKey;
		public xex dR() => bindingInfo;
		public WA dy() => extraSettings;
		public rD da() => extraStorage;
		public Wr dG() => extraOptions;
		public xDG dQ() => trustedCertificatesView;
		/// <summary>
		/// Passing the current view is a no-op. A non-null set is copied into the owned collection
		/// through mE and the view points back at it. Null clears the collection and nulls the
		/// view.
		/// </summary>
		public void yA(xDG certificates) {
			if( ReferenceEquals( certificates, trustedCertificatesView)) return;
			if( certificates != null) {
				trustedCertificates.mE( ( LI) certificates);
				trustedCertificatesView = trustedCertificates;
			}
			else {
				trustedCertificates.Clear();
				trustedCertificatesView = null;
			}
		}

		/// <summary>
		/// Releases the current key first, so passing null only releases it; otherwise a new tp is
		/// built from the given key through mT.
		/// </summary>
		public void yB(tp key) {
			Release( ref bindingKey);
			if( key != null) {
				bindingKey = new tp();
				bindingKey.mT( ( Lt) key);
			}
		}

		public void yT(bool value) => useBinding = value;
		public void yE(bool value) => verifySignatures = value;
		/// <summary>
		/// Follows the same release-then-rebuild pattern as yB for the decryption certificate used
		/// by ys and HandleDecryptorPrepared.
		/// </summary>
		public void yH(xDv certificate) {
			Release( ref decryptionCertificate);
			if( certificate != null) {
				decryptionCertificate = new xDv();
				decryptionCertificate.mT( ( Lt) certificate);
			}
		}

		/// <summary>
		/// Called with each handler's certificate during loading, so the stored signing certificate
		/// is whichever signature was read most recently.
		/// </summary>
		public void yJ(SBX509.TElX509Certificate certificate) {
			Release( ref signingCertificate);
			if( certificate != null) {
				signingCertificate = new xDv();
				certificate.Clone( ( SBX509.TElX509Certificate) signingCertificate.pD(), false);
			}
		}

		public xek di() => messageInfo;
		/// <summary>
		/// "Body" gives messageBody decoded from UTF-8, which is the unwrapped XML or, for an
		/// artifact, the artifact bytes. The two encryption names return the values recorded during
		/// decryption, and any other name goes to the base class.
		/// </summary>
		protected override string mJ(string name) {
			if( Lf.b( name, "Body")) return Fs().FQ( SBStrUtils.__Global.UTF8ToStr( messageBody));
			else if( Lf.b( name, "EncryptionCert")) return Fs().FQ( encryptionCertificate);
			else if( Lf.b( name, "EncryptionSubjectRDN")) return Fs().FQ( encryptionSubjectRDN);
			else return base.mJ( name);
		}

		protected override void E(string name, string value) => base.E( name, value);
		/// <summary>
		/// The base reset runs before this class's own state is cleared.
		/// </summary>
		protected override void Fu() {
			base.Fu();
			ResetState();
		}

		/// <summary>
		/// Creates each holder, points each view at its collection and then calls ResetState, so
		/// the defaults live in one place. SAML support is initialized last.
		/// </summary>
		public xGL(object owner, object context) : base( owner, context) {
			if( owner is xeC) events = (xeC) owner;
			messageInfo = new xek();
			extraSettings = new WA();
			extraStorage = new rD();
			extraOptions = new Wr();
			trustedCertificates = new xDG();
			trustedCertificatesView = trustedCertificates;
			knownCertStorage = new SBCustomCertStorage.TElMemoryCertStorage( ( SBBaseClasses.TSBComponentBase) null);
			conditions = new xeJ();
			conditionsView = conditions;
			statements = new xev();
			statementsView = statements;
			subjectConfirmations = new xeA();
			subjectConfirmationsView = subjectConfirmations;
			attributes = new xey();
			attributesView = attributes;
			idpEntries = new xeq();
			idpEntriesView = idpEntries;
			signingCertificate = null;
			decryptionCertificate = null;
			bindingKey = null;
			encryptionHandler = null;
			signatureHandler = null;
			xmlDocument = null;
			samlElement = null;
			manageNameIDRequest = new xGJ();
			logoutRequest = new xeD();
			authnQuery = new xGA();
			nameIDMappingRequest = new xGI();
			authzDecisionQuery = new xGz();
			artifactInfo = new xGq();
			statusInfo = new xGt();
			authnRequest = new xGW();
			assertionInfo = new xGC();
			bindingInfo = new xex();
			ResetState();
			SBXMLSAMLCore.__Global.Initialize();
			xDr.V().Y();
		}

		/// <summary>
		/// Releases every owned object and then the base. The views are not released separately
		/// because they refer to these same objects or are null.
		/// </summary>
		public override void FT() {
			Release( ref bindingInfo);
			Release( ref signingCertificate);
			Release( ref manageNameIDRequest);
			Release( ref conditions);
			Release( ref statements);
			Release( ref logoutRequest);
			Release( ref authnQuery);
			Release( ref nameIDMappingRequest);
			Release( ref authzDecisionQuery);
			Release( ref artifactInfo);
			Release( ref statusInfo);
			Release( ref authnRequest);
			Release( ref assertionInfo);
			Release( ref decryptionCertificate);
			Release( ref attributes);
			Release( ref subjectConfirmations);
			Release( ref idpEntries);
			Release( ref bindingKey);
			Release( ref encryptionHandler);
			Release( ref samlElement);
			Release( ref xmlDocument);
			Release( ref signatureHandler);
			Release( ref trustedCertificates);
			Release( ref knownCertStorage);
			Release( ref extraSettings);
			Release( ref extraStorage);
			Release( ref extraOptions);
			Release( ref messageInfo);
			base.FT();
		}

		/// <summary>
		/// Reads the whole stream, decodes it as UTF-8 and parses the text with ys.
		/// </summary>
		public void yu(System.IO.Stream stream) {
			byte[] data = SBStreams.__Global.StreamReadAll( stream);
			string text = SBStrUtils.__Global.UTF8ToStr( data);
			ys( text);
		}

		/// <summary>
		/// Clears the per-message results and releases the previous document, element and handlers.
		/// A decryption handler is always created; a signature handler is created only when
		/// verifySignatures is set, and it checks references, does not validate the certificate
		/// chain, reports instead of throwing and works offline with knownCertStorage.
		/// </summary>
		public void ys(string message) {
			string xml = null;
			byte[] artifactData = null;
			rawMessage = message;
			messageInfo.bf( 0);
			messageInfo.bK( "");
			SBXMLSAMLBind.TSBSAMLDataType kind = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
			// Replaced by 8, 16 or 2 for the detected binding before it is stored in bindingInfo.
			short bindingType = 1;
			assertionCount = 0;
			assertions = null;
			SBXMLSAMLBind.TElSAMLBinding binding = null;
			Release( ref encryptionHandler);
			Release( ref signatureHandler);
			Release( ref samlElement);
			Release( ref xmlDocument);
			encryptionHandler = null;
			signatureHandler = null;
			samlElement = null;
			xmlDocument = null;
			try {
				SBXMLSAMLCore.TElSAMLEncryptionHandler decryption = new SBXMLSAMLCore.TElSAMLEncryptionHandler();
				encryptionHandler = decryption;
				decryption.OnXMLDecryptorPrepared += new SBXMLSAMLCore.TSBSAMLXMLDecryptorPreparedEvent( HandleDecryptorPrepared);
				if( decryptionCertificate != null) decryption.Certificate = decryptionCertificate.pD();
				if( verifySignatures) {
					FillKnownCertStorage();
					SBXMLSAMLCore.TElSAMLSignatureHandler verifier = new SBXMLSAMLCore.TElSAMLSignatureHandler();
					signatureHandler = verifier;
					verifier.ValidateReferences = true;
					verifier.ValidateCertificate = false;
					verifier.ThrowExceptionOnFailure = false;
					verifier.OfflineMode = true;
					verifier.KnownCertStorage = knownCertStorage;
					verifier.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent( HandleSignatureFound);
					verifier.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent( HandleSignatureValidated);
				}
				if( useBinding) {
					bindingInfo.K();
					string detected;
					// Detection order is Redirect, then POST (given the message as UTF-8 bytes),
					// then SOAP; the first kind other than sdtNone wins.
					kind = SBXMLSAMLBind.TElSAMLRedirectBinding.Detect( rawMessage, out detected);
					if( kind != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
						SBXMLSAMLBind.TElSAMLRedirectBinding redirect = new SBXMLSAMLBind.TElSAMLRedirectBinding();
						binding = redirect;
						bindingType = 8;
						redirect.FireSignatureExceptions = false;
						redirect.OnRedirectBinderSignatureFound += new SBXMLSAMLBind.TSBSAMLRedirectBinderSignatureFound( HandleRedirectSignatureFound);
						// Redirect signature checking follows bindingInfo.Uj(), independently of
						// verifySignatures.
						redirect.VerifySignatures = bindingInfo.Uj();
						if( redirect.VerifySignatures && bindingKey != null && (object) bindingKey.e_ is SBPublicKeyCrypto.TElPublicKeyMaterial) redirect.KeyMaterial = (object) bindingKey.e_ as SBPublicKeyCrypto.TElPublicKeyMaterial;
					}
					else {
						kind = SBXMLSAMLBind.TElSAMLPOSTBinding.Detect( SBStrUtils.__Global.StrToUTF8( rawMessage), out detected);
						if( kind != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
							SBXMLSAMLBind.TElSAMLPOSTBinding post = new SBXMLSAMLBind.TElSAMLPOSTBinding();
							binding = post;
							bindingType = 16;
							post.Mode = xez.p( bindingInfo.Us());
						}
						else {
							kind = SBXMLSAMLBind.TElSAMLSOAPBinding.Detect( rawMessage, out detected);
							if( kind != SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
								binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
								bindingType = 2;
							}
						}
					}
					// In binding mode, input that matches none of the three bindings throws LC
					// 30408706.
					if( binding == null) throw new LC( 30408706, "Invalid binding type");
					if( kind == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest) xml = binding.LoadRequest( rawMessage);
					else if( kind == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse) xml = binding.LoadResponse( rawMessage);
					else if( kind == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact) artifactData = binding.LoadArtifact( rawMessage);
					if( binding is SBXMLSAMLBind.TElSAMLRedirectBinding) {
						SBXMLSAMLBind.TElSAMLRedirectBinding redirectBinding = binding as SBXMLSAMLBind.TElSAMLRedirectBinding;
						bindingInfo.o( redirectBinding.URL);
						bindingInfo.bG( redirectBinding.Encoding);
						bindingInfo.K( redirectBinding.RelayState);
						bindingInfo.bb( redirectBinding.SignatureAlg);
						bindingInfo.bM( redirectBinding.Signed);
						// The redirect validation result is reported to the listener as scope 3
						// after loading, in addition to the found event fired during it.
						bindingInfo.S( xxx.yQ( redirectBinding.LastValidationResult));
						if( events != null) {
							int[] validity = Lf.jv( bindingInfo.UT());
							events.FireSignatureValidated( 3, "", Lf.d(), Lf.d(), validity);
						}
					}
					else if( binding is SBXMLSAMLBind.TElSAMLPOSTBinding) {
						SBXMLSAMLBind.TElSAMLPOSTBinding postBinding = binding as SBXMLSAMLBind.TElSAMLPOSTBinding;
						bindingInfo.o( postBinding.URL);
						bindingInfo.K( postBinding.RelayState);
						bindingInfo.a( postBinding.Body);
					}
					bindingInfo.bH( xez.S( bindingType));
					dataType = xez.a( kind);
					detectedBindingInfo = detected;
					// An artifact ends processing here: messageBody holds the artifact bytes,
					// artifactInfo is filled, and no XML is parsed, so the root name stays empty
					// and the kind code stays 0.
					if( kind == SBXMLSAMLBind.TSBSAMLDataType.sdtArtifact) {
						messageBody = artifactData;
						SBXMLSAMLBind.TElSAMLArtifact artifactObject = new SBXMLSAMLBind.TElSAMLArtifact();
						try {
							artifactObject.LoadFromBuffer( artifactData);
							artifactInfo.K( artifactObject);
						}
						finally {
							Release( ref artifactObject);
						}
						return;
					}
					messageBody = SBStrUtils.__Global.StrToUTF8( xml);
				}
				else {
					// Raw mode: no binding info, data type 0, and the whole message is parsed as
					// the XML body.
					bindingInfo.bH( 0);
					dataType = 0;
					detectedBindingInfo = "";
					messageBody = SBStrUtils.__Global.StrToUTF8( rawMessage);
				}
				xmlDocument = new SBXMLCore.TElXMLDOMDocument();
				System.IO.MemoryStream buffer = new System.IO.MemoryStream();
				try {
					buffer.Write( messageBody, 0, messageBody != null ? messageBody.Length : 0);
					buffer.Position = 0;
					xmlDocument.LoadFromStream( buffer);
				}
				finally {
					Release( ref buffer);
				}
				messageInfo.bK( xmlDocument.DocumentElement.LocalName);
				// Reached only in raw mode, since binding detection either sets the kind or
				// throws. The kind is then deduced from the root name; for example,
				// "LogoutResponse" gives a response and "Assertion" throws LC 30408709.
				if( kind == SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
					string rootName = messageInfo.ci();
					if( SBStrUtils.__Global.StringEquals( rootName, "AssertionIDRequest")
						|| SBStrUtils.__Global.StringEquals( rootName, "SubjectQuery")
						|| SBStrUtils.__Global.StringEquals( rootName, "AuthnQuery")
						|| SBStrUtils.__Global.StringEquals( rootName, "AttributeQuery")
						|| SBStrUtils.__Global.StringEquals( rootName, "AuthzDecisionQuery")
						|| SBStrUtils.__Global.StringEquals( rootName, "AuthnRequest")
						|| SBStrUtils.__Global.StringEquals( rootName, "ManageNameIDRequest")
						|| SBStrUtils.__Global.StringEquals( rootName, "NameIDMappingRequest")
						|| SBStrUtils.__Global.StringEquals( rootName, "LogoutRequest")
						|| SBStrUtils.__Global.StringEquals( rootName, "ArtifactResolve")) kind = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
					else if( SBStrUtils.__Global.StringEquals( rootName, "Response")
						|| SBStrUtils.__Global.StringEquals( rootName, "LogoutResponse")
						|| SBStrUtils.__Global.StringEquals( rootName, "ArtifactResponse")
						|| SBStrUtils.__Global.StringEquals( rootName, "NameIDMappingResponse")) kind = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
					else throw new LC( 30408709, "Invalid input data");
				}
				if( kind == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest) {
					SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = SBXMLSAMLProtocol.TElSAMLRequestAbstractType.GetInstance( xmlDocument);
					samlElement = request;
				}
				else {
					// Responses are obtained through the Response element's GetInstance but are
					// held as the general status response type.
					SBXMLSAMLProtocol.TElSAMLStatusResponseType response = SBXMLSAMLProtocol.TElSAMLResponseElement.GetInstance( xmlDocument);
					samlElement = response;
				}
				if( samlElement == null) throw new LC( 30408709, "Invalid input data");
				// The first parse has no handler, so the header is read before any signature
				// callback can run.
				samlElement.Handler = null;
				samlElement.LoadFromXML( xmlDocument.DocumentElement);
				LoadMessageHeader( samlElement);
				if( verifySignatures) samlElement.Handler = signatureHandler;
				// The element is cleared and reloaded with the signature handler attached, so
				// signature checks and their events happen during this second parse.
				samlElement.Clear();
				samlElement.LoadFromXML( xmlDocument.DocumentElement);
				LoadMessage( samlElement);
				if( messageInfo.cG() && signatureHandler != null) StoreSignatureSettings( signatureHandler as SBXMLSAMLCore.TElSAMLSignatureHandler);
			}
			catch( System.Exception error) {
				Release( ref samlElement);
				Release( ref xmlDocument);
				throw new LC( error);
			}
		}

		/// <summary>
		/// Wraps the bytes in a memory stream rewound to the start and parses it through yu.
		/// </summary>
		public void yz(byte[] data) {
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try {
				SBStreams.__Global.StreamWrite( stream, data);
				SBStreams.__Global.StreamSetPosition( stream, 0);
				yu( stream);
			}
			finally {
				Release( ref stream);
			}
		}

		/// <summary>
		/// The stream from Lf.jH is released in finally even when parsing throws.
		/// </summary>
		public void xg(string fileName) {
			System.IO.Stream stream = Lf.jH( fileName);
			try {
				yu( stream);
			}
			finally {
				Release( ref stream);
			}
		}

		/// <summary>
		/// Needs a loaded message with at least one assertion; a Response with three assertions
		/// accepts indexes 0 to 2, and any other index goes to Lf.K. The chosen assertion replaces
		/// the assertion-level state left by any earlier call.
		/// </summary>
		public void xm(int index) {
			if( samlElement == null || assertionCount == 0) throw new LC( 30408710, "Data is not loaded");
			if( index < 0 || index >= assertionCount) Lf.K( index, "Assertion index is out of bounds");
			SBXMLSAMLCore.TElSAMLAssertionType assertion = assertions[ index] as SBXMLSAMLCore.TElSAMLAssertionType;
			ProcessAssertion( assertion);
		}

		/// <summary>
		/// Returns the single shared descriptor created by the nested class's static constructor.
		/// </summary>
		public override LJ.kC Fs() => xGL.ag.K;

		/// <summary>
		/// Matching uses the strongest identifier present. Embedded certificate bytes must match in
		/// both length and content, so 1000 bytes against a 998-byte certificate fails without
		/// comparing. Without bytes, issuer and serial must both match; otherwise the subject RDN
		/// is compared. If none is present the result is false.
		/// </summary>
		private bool CertificateMatches(SBX509.TElX509Certificate certificate, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string subjectRDN, byte[] certificateData, byte[] certificateBytes) {
			int dataLength = certificateData != null ? certificateData.Length : 0;
			if( dataLength > 0) {
				return dataLength == certificate.CertificateSize && SBBufferUtils.__Global.CompareMem( certificate.CertificateBinary, 0, certificateBytes, 0, certificate.CertificateSize);
			}
			int issuerLength = issuerRDN != null ? issuerRDN.Length : 0;
			int serialLength = serialNumber != null ? serialNumber.Length : 0;
			if( issuerLength > 0 && serialLength > 0) {
				return Lf.b( issuerRDN, certificate.IssuerRDN.SaveToDNString()) && SBBufferUtils.__Global.CompareMem( serialNumber, certificate.SerialNumber);
			}
			int subjectLength = subjectRDN != null ? subjectRDN.Length : 0;
			if( subjectLength > 0) return Lf.b( subjectRDN, certificate.SubjectRDN.SaveToDNString());
			return false;
		}

		/// <summary>
		/// The descriptor for this class: K is created once in the static constructor, Fz reports
		/// xGL as the type, and H constructs a new instance for the given owner and context.
		/// </summary>
		public class ag : xeu.yt {
			internal static readonly xGL.ag K;
			public ag() {}
			public static xGL.ag xO() => K;
			public override System.Type Fz() => typeof( xGL);
			static ag() => K = new xGL.ag();
			public override object H(object owner, object context) => new xGL( owner, context);
		}
	}
}
