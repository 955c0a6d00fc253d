/*
 * Verifies every signature in a SOAP message read from a file, a stream or a byte array, and
 * reports on the most recently processed signature. VerifyAll, reached through FB, checks the
 * input settings and calls LoadMessage to fill document and message. It then passes each signature
 * handler to VerifySignature, collects indices for RemoveSignatures when removeSignature is set,
 * and ends with SaveMessage and FinishVerification. VerifySignature leaves its handler in
 * currentHandler, which the read-only accessors and OnResolveReference consult. The protected
 * virtual steps are where a subclass plugs in; HE and T map named settings onto fields.
 */
namespace sbx200N {
	[sj("SOAPBasicVerifier", 922, "")]
	public class nWV : sT {
		/// <summary>
		/// Receives the owner passed to the constructor when it is an nWT; otherwise it stays null,
		/// and every event call below is guarded by a null check.
		/// </summary>
		protected nWT events;
		
		protected SBXMLCore.TElXMLDOMDocument document;
		
		protected SBXMLSOAP.TElXMLSOAPMessage message;
		
		/// <summary>
		/// Handler of the signature most recently passed to VerifySignature; the public accessors
		/// read it, so they describe the last signature processed and return defaults while it is
		/// null.
		/// </summary>
		protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler currentHandler;
		
		protected string inputFile;
		
		protected System.IO.Stream inputStream;
		
		protected byte[] inputBytes;
		
		protected string tempPath;
		
		protected string encoding;
		
		/// <summary>
		/// Clone of the signer certificate of the last verified signature, or null when the handler
		/// had none; ResetVerifier hands the previous one to fc.Q before each verification.
		/// </summary>
		protected mn signingCertificate;
		
		/// <summary>
		/// Used only for HMAC signatures: set through the HMACKey setting in T and copied into the
		/// verifier for the duration of one Validate call.
		/// </summary>
		protected byte[] hmacKey;
		
		/// <summary>
		/// ownNamespaces is the set this object keeps; namespaces is either that same object or
		/// null, never a caller's instance (see S(lc)).
		/// </summary>
		protected lc ownNamespaces;
		
		protected lc namespaces;
		
		/// <summary>
		/// Entries kept in the same order as currentHandler.References; OnResolveReference looks
		/// them up by that position.
		/// </summary>
		protected lQ references;
		
		/// <summary>
		/// Result of the last VerifySignature: 0 valid, 1 not validated, 2 corrupted or rejected by
		/// ValidateAdvancedForm, 3 signer not found, 4 any other status, 5 a reference failed.
		/// </summary>
		protected int signatureValidity;
		
		protected bool allSignaturesValid;
		
		protected bool validateChain;
		
		protected int signatureIndex;
		
		/// <summary>
		/// True only while VerifyAll walks the handlers; its finally block resets it.
		/// </summary>
		protected bool verifying;
		
		/// <summary>
		/// When set, VerifyAll removes every signature it has processed, valid or not, before
		/// calling SaveMessage.
		/// </summary>
		protected bool removeSignature;

		/// <summary>
		/// Called from the constructor; because it is virtual, a subclass override already runs
		/// during this base constructor.
		/// </summary>
		protected virtual void SetEventHandler(object owner) {
			if (owner is nWT) {
				events = (nWT) owner;
			}
		}
		
		/// <summary>
		/// Clears per-signature state before a signature is checked: chain validation is off until
		/// the SignatureFound event or an override turns it on, the previous signer certificate
		/// goes to fc.Q and the reference list is emptied. VerifySignature calls it after setting
		/// currentHandler.
		/// </summary>
		protected virtual void ResetVerifier() {
			validateChain = false;
			if (signingCertificate != null) {
				object disposable = signingCertificate;
				fc.Q(ref disposable);
				signingCertificate = (mn) disposable;
			}
			
			references.Clear();
		}
		
		protected virtual void FinishVerification() {
		}
		
		protected virtual bool ValidateAdvancedForm() {
			return true;
		}
		
		/// <summary>
		/// Runs only after a signature reached status svsValid; if the SignatureFound event
		/// switched validateChain on, this base version passes the not-supported code to fc.y and
		/// checks no chain.
		/// </summary>
		protected virtual void ValidateCertificateChain() {
			if (validateChain) {
				fc.y(1048578, "Certificate chain validation is not supported");
			}
		}
		
		/// <summary>
		/// The base version returns null after calling fc.I; nWf returns the storage held by its
		/// XAdES helper.
		/// </summary>
		protected virtual SBCustomCertStorage.TElCustomCertStorage GetCertificateStorage() {
			SBCustomCertStorage.TElCustomCertStorage storage = null;
			fc.I();
			return storage;
		}
		
		/// <summary>
		/// Reads document from inputFile when fc.t(inputFile) is false; otherwise it reads from
		/// inputStream, or from a stream that sr.B builds over inputBytes when no stream is set.
		/// The DOM is then parsed into message, and any exception on either path goes to sr.B with
		/// the same message.
		/// </summary>
		protected virtual void LoadMessage() {
			try {
				if (!fc.t(inputFile)) {
					document.LoadFromFile(inputFile, encoding, true);
					this.b(0, "SOAPVerifier.AfterLoadDocument.XMLDocument", document);
					message.LoadFromXML(document);
				} else {
					System.IO.Stream source;
					if (inputStream == null) {
						source = sr.B(inputBytes);
					} else {
						source = inputStream;
					}
					
					try {
						document.LoadFromStream(source, encoding, true);
						this.b(0, "SOAPVerifier.AfterLoadDocument.XMLDocument", document);
						message.LoadFromXML(document);
					} finally {
						// Only a stream created here is passed to fc.Q; a caller's inputStream is
						// left to the caller.
						if (((System.Object) (source)) != ((System.Object) (inputStream))) {
							object disposable = source;
							fc.Q(ref disposable);
							source = (System.IO.Stream) disposable;
						}
						
					}
				}
				
				this.b(0, "SOAPVerifier.AfterLoadMessage.SOAPMessage", message);
			} catch (System.Exception error) {
				sr.B(error, "Failed to load the message");
			}
		}
		
		protected virtual void SaveMessage() {
		}
		
		protected virtual void RemoveSignatures(int[] indices) {
			int count = indices != null ? indices.Length : 0;
			// VerifyAll supplies indices in ascending order. Walking backwards handles the highest
			// position first, so if a removal shifts later handlers down, the positions still to
			// be removed are unaffected. A null array removes nothing.
			for (int i = count - 1; i >= 0; i--) {
				message.RemoveSignature(indices[i]);
			}
		}
		
		/// <summary>
		/// Checks one signature and leaves the result in signatureValidity, signingCertificate and
		/// references, firing SignatureFound, ReferenceValidated and SignatureValidated when events
		/// is set. The validity starts at 1, so every early return that sets no other code reports
		/// the signature as not validated.
		/// </summary>
		protected void VerifySignature(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler) {
			SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
			signatureValidity = 1;
			// currentHandler must be set before ResetVerifier, because overrides read it there and
			// OnResolveReference uses it during Validate.
			currentHandler = handler;
			this.ResetVerifier();
			bool doValidate = true;
			// Lets references resolved during handler.Validate be served from the references list.
			handler.Verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.OnResolveReference);
			bool[] validateRef;
			bool[] chainRef;
			object disposable;
			if (events != null) {
				// When the handler already carries certificates, SignatureFound gets no issuer,
				// serial or key id and certFound true. doValidate and validateChain go into the
				// event through validateRef and chainRef and are read back afterwards, so the
				// event can switch validation or chain checking off or on.
				if (handler.Certificates.Count > 0) {
					validateRef = fc.OW(doValidate);
					chainRef = fc.OW(validateChain);
					events.FireSignatureFound("", fc.B(), fc.B(), true, validateRef, chainRef);
					doValidate = fc.OL(validateRef);
					validateChain = fc.OL(chainRef);
				} else {
					SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
					// Only the first X509Data entry in the signature's KeyInfo is used to describe
					// the signer.
					for (int keyIndex = 0; keyIndex < handler.Verifier.Signature.KeyInfo.Count; keyIndex++) {
						if (handler.Verifier.Signature.KeyInfo[keyIndex] is SBXMLSec.TElXMLKeyInfoX509Data) {
							x509Data = (handler.Verifier.Signature.KeyInfo[keyIndex] as SBXMLSec.TElXMLKeyInfoX509Data);
							break;
						}
					}
					
					bool certFound = false;
					if (x509Data != null) {
						SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup(null);
						try {
							// Issuer and serial take precedence over the subject key identifier.
							// certFound records whether FindFirst on the storage from
							// GetCertificateStorage returned a position of 0 or more.
							if (x509Data.IssuerSerialCount > 0) {
								lookup.Criteria = 1025;
								lookup.IssuerRDN.Assign(x509Data[0]);
								lookup.SerialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
								lookup.Options = 3;
								certFound = this.GetCertificateStorage().FindFirst(lookup) >= 0;
							} else if (x509Data.SKICount > 0) {
								lookup.Criteria = 128;
								lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
								lookup.Options = 3;
								certFound = this.GetCertificateStorage().FindFirst(lookup) >= 0;
							}
						} finally {
							// The lookup reaches fc.Q even when the search throws.
							disposable = lookup;
							fc.Q(ref disposable);
							lookup = (SBCustomCertStorage.TElCertificateLookup) disposable;
						}
					}
					
					validateRef = fc.OW(doValidate);
					chainRef = fc.OW(validateChain);
					// Example: an X509Data with SKIs but no issuer-serial pair fires
					// SignatureFound with an empty issuer and serial plus the first SKI. An
					// X509Data with neither passes "Invalid key type" to fc.y.
					if (x509Data == null) {
						events.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateRef, chainRef);
					} else if (x509Data.IssuerSerialCount > 0) {
						events.FireSignatureFound(x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), certFound, validateRef, chainRef);
					} else if (x509Data.SKICount > 0) {
						events.FireSignatureFound("", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), certFound, validateRef, chainRef);
					} else {
						fc.y(33554434, "Invalid key type");
					}
					
					doValidate = fc.OL(validateRef);
					validateChain = fc.OL(chainRef);
					// A declined signature whose certificate was not found reports 3; one whose
					// certificate was found falls through to the next check and reports 1.
					if (!doValidate && !certFound) {
						signatureValidity = 3;
						return;
					}
				}
			}
			
			if (!doValidate) {
				signatureValidity = 1;
				return;
			}
			
			// For HMAC the verifier gets a copy of hmacKey as key data; the finally block detaches
			// it and hands it to fc.Q whether or not Validate succeeds.
			if (handler.Verifier.SignatureMethodType == SBXMLSec.TElXMLSigMethodType.xmtHMAC) {
				hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				hmacData.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
				handler.Verifier.KeyData = hmacData;
			}
			
			// references is filled from handler.References before Validate so OnResolveReference
			// finds matching entries, and it is filled again after validation.
			lV.O(handler.References, references, true);
			SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus status;
			try {
				this.b(0, "SOAPVerifier.BeforeValidateSignature.SOAPSignatureHandler", handler);
				status = handler.Validate();
			} finally {
				if (handler.Verifier.SignatureMethodType == SBXMLSec.TElXMLSigMethodType.xmtHMAC) {
					handler.Verifier.KeyData = null;
					disposable = hmacData;
					fc.Q(ref disposable);
					hmacData = (SBXMLSec.TElXMLKeyInfoHMACData) disposable;
				}
				
			}
			// A first attempt without storage that cannot find the signer is retried against
			// GetCertificateStorage. A second failure reports 3 and returns before any
			// ReferenceValidated or SignatureValidated event.
			if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsSignerNotFound) {
				status = handler.Validate(this.GetCertificateStorage());
				if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsSignerNotFound) {
					signatureValidity = 3;
					return;
				}
			}
			
			// The signer certificate is cloned into a fresh mn rather than kept as the handler's
			// object.
			if (handler.SignerCertificate != null) {
				signingCertificate = new mn();
				handler.SignerCertificate.Clone(((SBX509.TElX509Certificate) (signingCertificate.aq_)), true);
			}
			
			lV.O(handler.References, references, true);
			// Example: svsReferenceCorrupted gives 5, and a status not listed here gives 4.
			if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsValid) {
				signatureValidity = 0;
			} else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsCorrupted) {
				signatureValidity = 2;
			} else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsReferenceCorrupted) {
				signatureValidity = 5;
			} else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsSignerNotFound) {
				signatureValidity = 3;
			} else {
				signatureValidity = 4;
			}
			
			// A signature with status svsValid drops to 2 when ValidateAdvancedForm rejects it;
			// the base version always accepts.
			if ((signatureValidity == 0) && (!ValidateAdvancedForm())) {
				signatureValidity = 2;
			}
			
			if (events != null) {
				SBXMLSec.TElXMLReference reference;
				// On svsValid every reference is reported valid. On svsReferenceCorrupted each
				// reference is checked again with ValidateReference so the event shows which ones
				// failed. Other statuses fire no per-reference event.
				if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsValid) {
					for (int refIndex = 0; refIndex < handler.References.Count; refIndex++) {
						reference = handler.References[refIndex];
						events.FireReferenceValidated(reference.ID, reference.URI, reference.RefType, refIndex, true);
					}
				} else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsReferenceCorrupted) {
					for (int refIndex = 0; refIndex < handler.References.Count; refIndex++) {
						reference = handler.References[refIndex];
						events.FireReferenceValidated(reference.ID, reference.URI, reference.RefType, refIndex, handler.Verifier.ValidateReference(reference));
					}
				}
				
				if (signingCertificate != null) {
					events.FireSignatureValidated(signingCertificate.eU(), signingCertificate.eA(), signingCertificate.hn(), signatureValidity);
				} else {
					events.FireSignatureValidated("", fc.B(), fc.B(), signatureValidity);
				}
			}
			
			// Chain checking follows the handler status, not signatureValidity, so it still runs
			// when ValidateAdvancedForm has lowered the code to 2.
			if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.svsValid) {
				ValidateCertificateChain();
			}
		}
		
		/// <summary>
		/// allSignaturesValid starts true here, so a message with no signature handlers leaves it
		/// true; any handler ending with a code other than 0 clears it.
		/// </summary>
		protected void VerifyAll() {
			int[] processed = null;
			allSignaturesValid = true;
			signatureValidity = 1;
			// At least one of file, stream or non-empty bytes is required, and file and stream
			// cannot both be set. Bytes may accompany either one and are then ignored by
			// LoadMessage. A named file must exist.
			bool noInput = fc.t(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0);
			if (noInput) {
				fc.y(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			if ((!fc.t(inputFile)) && (!(inputStream == null))) {
				fc.y(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if ((!fc.t(inputFile)) && (!System.IO.File.Exists(inputFile))) {
				fc.y(33554433, "The input file does not exist");
			}
			
			LoadMessage();
			try {
				// PrepareSignatureUpdate in nWf reads verifying. The finally block resets it and
				// runs FinishVerification even when a handler fails.
				verifying = true;
				int handlerCount = message.SignatureHandlerCount;
				for (int index = 0; index < handlerCount; index++) {
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = message[index];
					// Handlers of any other type pass the unsupported-signature code to fc.y
					// before the cast below.
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) {
						fc.y(33554436, "Unsupported signature type");
					}
					
					this.VerifySignature((handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler));
					if (signatureValidity != 0) {
						allSignaturesValid = false;
					}
					
					if (removeSignature) {
						int count = processed != null ? processed.Length : 0;
						// processed grows by one per handler and its new last slot receives the
						// index; for example, three handlers give {0, 1, 2}.
						processed = fc.O(processed, count + 1);
						processed[count] = index;
					}
				}
				
				// Removal waits until every signature has been verified, so handler positions stay
				// fixed during the loop, and it happens before SaveMessage.
				if (processed != null && processed.Length > 0) {
					this.RemoveSignatures(processed);
				}
				
				SaveMessage();
			} finally {
				verifying = false;
				this.FinishVerification();
			}
		}
		
		/// <summary>
		/// Finds reference in currentHandler.References by object identity and supplies the entry
		/// at the same position in references, either as a DOM element or as raw bytes. References
		/// not found there, or past the end of references, are left untouched.
		/// </summary>
		protected void OnResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference) {
			if (currentHandler == null) {
				return;
			}
			
			int index = -1;
			for (int i = 0; i < currentHandler.References.Count; i++) {
				if (((object) (currentHandler.References[i])) == ((object) (reference))) {
					index = i;
					break;
				}
			}
			
			if ((index < 0) || (index >= references.get_Count())) {
				return;
			}
			
			// The entry is read only after FireResolveReference returns, and its index is tested
			// against the count again.
			if (events != null) {
				events.FireResolveReference(uri, index);
			}
			
			if (index >= references.get_Count()) {
				return;
			}
			
			lu entry = references.x(index);
			// When fc.t does not reject entry.YL(), URINode becomes the element that lV.e returns
			// from document using ownNamespaces; after S(null) that set is empty, and a null
			// element leaves URINode unset. Otherwise non-empty YS() bytes are copied into
			// URIData, and null or empty bytes set nothing.
			if (!fc.t(entry.YL())) {
				SBXMLCore.TElXMLDOMElement element = lV.e(document, entry.YL(), ownNamespaces);
				if (element != null) {
					reference.URINode = element;
				}
			} else {
				byte[] data = entry.YS();
				if (data != null && data.Length > 0) {
					reference.URIData = SBUtils.__Global.CloneArray(entry.YS());
				}
			}
		}
		
		public string e() {
			return inputFile;
		}
		
		public void O(string value) {
			inputFile = value;
		}
		
		public System.IO.Stream B() {
			return inputStream;
		}
		
		public void J(System.IO.Stream value) {
			inputStream = value;
		}
		
		public byte[] D() {
			return inputBytes;
		}
		
		public void L(byte[] value) {
			inputBytes = fc.OA(value);
		}
		
		public string K() {
			return encoding;
		}
		
		public void y(string value) {
			encoding = value;
		}
		
		public mn U() {
			return signingCertificate;
		}
		
		/// <summary>
		/// 1 for a WS-Security handler; 2 for any other handler and also before any signature has
		/// been processed.
		/// </summary>
		public int S() {
			if (currentHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) {
				return 1;
			} else {
				return 2;
			}
		}
		
		/// <summary>
		/// 0 until a handler with a verifier is current.
		/// </summary>
		public int Q() {
			if ((currentHandler != null) && (currentHandler.Verifier != null)) {
				return lV.p(currentHandler.Verifier.CanonicalizationMethod);
			} else {
				return 0;
			}
		}
		
		public string h() {
			if ((currentHandler != null) && (currentHandler.Verifier != null)) {
				return currentHandler.Verifier.InclusiveNamespacesPrefixList;
			} else {
				return "";
			}
		}
		
		/// <summary>
		/// For HMAC the hash comes from the digest method tied to the MAC method; otherwise lV.h
		/// derives it from the signature method and the signer certificate. Empty without a current
		/// verifier.
		/// </summary>
		public string J() {
			if ((currentHandler != null) && (currentHandler.Verifier != null)) {
				if (currentHandler.Verifier.SignatureMethodType == SBXMLSec.TElXMLSigMethodType.xmtHMAC) {
					return zO.uH(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(currentHandler.Verifier.MACMethod)));
				} else {
					return zO.uH(lV.h(currentHandler.Verifier.SignatureMethod, currentHandler.SignerCertificate));
				}
			} else {
				return "";
			}
		}
		
		public bool G() {
			if ((currentHandler != null) && (currentHandler.Verifier != null)) {
				return SBXMLSec.__Global.IsRSAPSSSignatureMethod(currentHandler.Verifier.SignatureMethod);
			} else {
				return false;
			}
		}
		
		public bool w() {
			if ((currentHandler != null) && (currentHandler.Verifier != null)) {
				return currentHandler.Verifier.SignatureMethodType == SBXMLSec.TElXMLSigMethodType.xmtHMAC;
			} else {
				return false;
			}
		}
		
		public lQ FN() {
			return references;
		}
		
		public int FF() {
			return signatureValidity;
		}
		
		public bool Fo() {
			return allSignaturesValid;
		}
		
		public int FM() {
			return signatureIndex;
		}
		
		public void Q(int value) {
			signatureIndex = value;
		}
		
		public lc FV() {
			return namespaces;
		}
		
		/// <summary>
		/// Assigning the current namespaces object is ignored. A non-null value goes to
		/// ownNamespaces.Ho and namespaces then points at ownNamespaces, so it never refers to the
		/// caller's object; null clears ownNamespaces and sets namespaces to null. Example: S(FV())
		/// changes nothing.
		/// </summary>
		public void S(lc value) {
			if (((object) (value)) != ((object) (namespaces))) {
				if (value != null) {
					ownNamespaces.Ho(((fr) (value)));
					namespaces = ownNamespaces;
				} else {
					ownNamespaces.Clear();
					namespaces = null;
				}
				
			}
		}
		
		public string FT() {
			if (currentHandler != null) {
				return currentHandler.KeyName;
			} else {
				return "";
			}
		}
		
		public string Fe() {
			if (((currentHandler != null) && (currentHandler.Verifier != null)) && (currentHandler.Verifier.Signature != null)) {
				return currentHandler.Verifier.Signature.ID;
			} else {
				return "";
			}
		}
		
		public string FC() {
			return tempPath;
		}
		
		public void K(string value) {
			tempPath = value;
		}
		
		/// <summary>
		/// Known names return their value through Ml().Mq, with HMACKey given as Base64 of hmacKey;
		/// any other name goes to base.HE.
		/// </summary>
		protected override string HE(string name) {
			nWV self = this;
			if (SBStrUtils.__Global.StringEquals(name, "KeyName", true)) return Ml().Mq(self.KeyNameValue);
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true)) return Ml().Mq(self.SignatureIdValue);
			else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true)) return Ml().Mq(self.PrefixListValue);
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) return Ml().Mq(self.TempPathValue);
			else if (SBStrUtils.__Global.StringEquals(name, "PSSUsed", true)) return Ml().Mq(self.FY());
			else if (SBStrUtils.__Global.StringEquals(name, "HMACSigningUsed", true)) return Ml().Mq(self.w());
			else if (SBStrUtils.__Global.StringEquals(name, "HMACKey", true)) return Ml().Mq(SBXMLUtils.__Global.ConvertToBase64String(hmacKey));
			else return base.HE(name);
		}
		
		/// <summary>
		/// Only TempPath and HMACKey are writable here; other names go to base.T.
		/// </summary>
		protected override void T(string name, string value) {
			nWV self = this;
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) self.TempPathValue = Ml().D(value);
			else if (SBStrUtils.__Global.StringEquals(name, "HMACKey", true)) hmacKey = Ml().y(value, fc.B());
			else base.T(name, value);
		}
		
		/// <summary>
		/// signatureValidity 1 and allSignaturesValid false mean both read as not verified until FB
		/// runs; namespaces starts as ownNamespaces.
		/// </summary>
		public nWV(object owner, object context) : base(owner, context) {
			SetEventHandler(owner);
			inputFile = "";
			inputStream = null;
			tempPath = "";
			encoding = "";
			signingCertificate = null;
			hmacKey = fc.B();
			references = new lQ();
			ownNamespaces = new lc();
			namespaces = ownNamespaces;
			signatureValidity = 1;
			allSignaturesValid = false;
			validateChain = false;
			signatureIndex = 0;
			document = new SBXMLCore.TElXMLDOMDocument();
			message = new SBXMLSOAP.TElXMLSOAPMessage(null);
			currentHandler = null;
			verifying = false;
			removeSignature = false;
			zE.p().f();
			SBXMLSOAPSecurity.__Global.Initialize();
		}
		
		/// <summary>
		/// Passes message, document, any signer certificate, references and ownNamespaces to fc.Q
		/// and stores the results back. Clearing currentHandler makes the handler-based accessors
		/// return their defaults afterwards.
		/// </summary>
		public override void MP() {
			object disposable = message;
			fc.Q(ref disposable);
			message = (SBXMLSOAP.TElXMLSOAPMessage) disposable;
			disposable = document;
			fc.Q(ref disposable);
			document = (SBXMLCore.TElXMLDOMDocument) disposable;
			if (signingCertificate != null) {
				disposable = signingCertificate;
				fc.Q(ref disposable);
				signingCertificate = (mn) disposable;
			}
			
			disposable = references;
			fc.Q(ref disposable);
			references = (lQ) disposable;
			disposable = ownNamespaces;
			fc.Q(ref disposable);
			ownNamespaces = (lc) disposable;
			currentHandler = null;
			base.MP();
		}
		
		/// <summary>
		/// Entry point that runs VerifyAll over all signatures of the configured input.
		/// </summary>
		[fE("Verify")]
		public void FB() {
			nWV self = this;
			self.VerifyAll();
		}
		
		[fK]
		protected string KeyNameValue {
			get {
				nWV self = this;
				return self.FT();
			}
		}
		
		[fK]
		protected string SignatureIdValue {
			get {
				nWV self = this;
				return self.Fe();
			}
		}
		
		[fK]
		protected string PrefixListValue {
			get {
				nWV self = this;
				return self.h();
			}
		}
		
		[fK]
		protected string TempPathValue {
			get {
				nWV self = this;
				return self.FC();
			}
			set {
				nWV self = this;
				self.K(value);
			}
		}
		
		[fO("SOAPSignatureType")]
		public int A {
			get {
				nWV self = this;
				return self.S();
			}
		}
		
		[fO("XMLCanonicalizationMethod")]
		public int j {
			get {
				nWV self = this;
				return self.Q();
			}
		}
		
		/// <summary>
		/// Backs the PSSUsed setting in HE by returning G().
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool FY() {
			nWV self = this;
			return self.G();
		}
		
		[fO("XMLSignatureValidity")]
		public int r {
			get {
				nWV self = this;
				return self.FF();
			}
		}

		public override fY.bp Ml() {
			return nWV.Tb.P;
		}
		
		/// <summary>
		/// Descriptor for nWV: Ml returns its static instance P, Ms reports the type, and b
		/// constructs a new nWV with the given owner and context.
		/// </summary>
		public class Tb : sT.bD {
			internal static readonly nWV.Tb P;
			public Tb() {
			}
			
			public override System.Type Ms() {
				return typeof(nWV);
			}
			
			static Tb() {
				P = new nWV.Tb();
			}
			
			public override object b(object owner, object context) {
				return new nWV(owner, context);
			}
			
			public override void Mu() {
				base.Mu();
			}
			
			public override void MF() {
				base.MF();
			}
		}
	}
}
