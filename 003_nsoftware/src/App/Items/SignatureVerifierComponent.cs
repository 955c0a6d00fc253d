/*
 * Verifies the XML signatures found in a loaded document. The document comes from a file, a stream
 * or a byte buffer. Every signature element gets a verifier in FVerifiers and a result record in
 * _R2B, added in the same step so that index i in one list matches index i in the other. Public
 * operations run between BeginOperation and EndOperation, which share the nesting counter _vtB.
 * The outermost Begin loads the document and its signatures. The last End saves only when the
 * operation changed the document. ValidateVerifier checks one signature, and can first resolve
 * detached references against a separate data document or raw data bytes.
 */
using System;
using System.IO;

namespace App.Items {
	/// <summary>
	/// FVerifiers and the result list stay parallel by index. The Data* fields, DetachedUri and the
	/// ID attribute settings describe where detached references are looked up.
	/// </summary>
	public class SignatureVerifierComponent : ComponentBase5 {
		/// <summary>
		/// FVerifiers must exist before ResetState runs, because ResetState calls ClearVerifiers,
		/// which reads FVerifiers.Count. FDataDocument starts as null so that ResetState has no old
		/// document to release.
		/// </summary>
		public SignatureVerifierComponent(object AOwner, object ANativeOwner) : base (AOwner, ANativeOwner) {
			FVerifiers = new SBLists.ArrayList();
			FDataDocument = null;
			ResetState();
		}
		/// <summary>
		/// Verifiers are cleared first, which also releases each verifier's XAdES processor. Then
		/// the list and the data document are passed to _UAC and nulled, and only after that does
		/// the base class release its resources.
		/// </summary>
		public override void ReleaseResources() {
			ClearVerifiers();
			object disposable = FVerifiers;
			ApiHelper._UAC(ref disposable);
			FVerifiers = (SBLists.ArrayList) disposable;
			FVerifiers = null;
			disposable = FDataDocument;
			ApiHelper._UAC(ref disposable);
			FDataDocument = (SBXMLCore.TElXMLDOMDocument) disposable;
			FDataDocument = null;
			base.ReleaseResources();
		}
		public static void RegisterComponent() {
			RegisterComponentType(SignatureComponentRegistry.Instance);
		}
		public static void UnregisterComponent() {
			UnregisterComponentType(SignatureComponentRegistry.Instance);
		}
		/// <summary>
		/// Releases any existing data document and installs a fresh empty one, so FDataDocument is
		/// never null after this call. Also clears every data source and URI setting. DataType goes
		/// back to "XML", so detached data is parsed as XML until it is changed.
		/// </summary>
		internal void ResetState() {
			if (FDataDocument != null) {
				object disposable = FDataDocument;
				ApiHelper._UAC(ref disposable);
				FDataDocument = (SBXMLCore.TElXMLDOMDocument) disposable;
			}
			FDataDocument = new SBXMLCore.TElXMLDOMDocument();
			DataStream = null;
			ClearVerifiers();
			IdAttributeName = "";
			IdAttributeNamespaceUri = "";
			DetachedUri = "";
			InsertBeforeElementName = "";
			DataFilePath = "";
			DataBytes = ApiHelper._4Ic();
			DataType = "XML";
		}
		/// <summary>
		/// Hooked to each verifier by PrepareVerifier. It finds the signature id by matching Sender
		/// against FVerifiers; a signer gets an empty id. It then finds the position of Reference,
		/// raises ResolveReference, and applies the matching _ijB entry. Example: with Reference
		/// third in the list, referenceIndex is 2; if _ijB.Count is 2, the method returns before
		/// raising the event.
		/// </summary>
		protected internal void tsbXMLResolveReferenceEventCallback(object Sender, string URI, SBXMLSec.TElXMLReference Reference) {
			ReferenceInfo referenceInfo;
			SBXMLSec.TElXMLReferenceList references;
			SBXMLCore.TElXMLDOMElement element;
			string signatureId;
			int referenceIndex;
			int count;
			if (Sender is SBXMLSig.TElXMLSigner) {
				references = (Sender as SBXMLSig.TElXMLSigner).References;
				signatureId = "";
			} else {
				references = ((SBXMLSig.TElXMLVerifier) Sender).References;
				signatureId = "";
				// A verifier's position in FVerifiers equals its record's position in _R2B, so the
				// loop index picks that record's _68c id.
				count = FVerifiers.Count;
				for (int i = 0; i < count; i++) {
					if (FVerifiers[i] == Sender) {
						signatureId = _R2B._u4B(i)._68c;
						break;
					}
				}
			}
			_CjA();
			_r1(signatureId, 131072);
			referenceIndex = -1;
			count = references.Count;
			for (int i = 0; i < count; i++) {
				if (references[i] == Reference) {
					referenceIndex = i;
					break;
				}
			}
			// An index of -1 means Reference is not in the list. An index past _ijB means there is
			// no entry to apply. Either way the reference is left untouched.
			if ((referenceIndex < 0) || (referenceIndex >= _ijB.Count)) {
				return ;
			}
			RaiseResolveReference(referenceIndex, URI);
			// The count is checked again because the event handler runs between the two checks.
			if (referenceIndex >= _ijB.Count) {
				return ;
			}
			referenceInfo = _ijB._wm(referenceIndex);
			// Unless _IbB holds for _q7c, _q7c is used as an element path in FXMLDocument.
			// Otherwise the reference is fed from raw bytes in _LSc or from the empty-data flag.
			if (!ApiHelper._IbB(referenceInfo._q7c)) {
				element = XmlHelper.FindXMLElement(FXMLDocument, referenceInfo._q7c, _l9);
				// The missing-element error is raised only when signatureId passes _IbB, which is
				// what the signer case with its empty id produces. For a verifier, URINode may end
				// up null.
				if ((ApiHelper._IbB(signatureId) && (element == null))) {
					ApiHelper._fMA(39845896, ("XML element not found: " + referenceInfo._q7c));
				}
				Reference.URINode = element;
				// Writes _buA as the element's ID only when the element has no ID yet under the
				// configured attribute name and namespace, so an existing ID is never overwritten.
				if (((ApiHelper._IbB(signatureId) && !ApiHelper._IbB(referenceInfo._buA)) && ApiHelper._IbB(XmlHelper.GetElementId(element, IdAttributeName, IdAttributeNamespaceUri)))) {
					XmlHelper.SetElementId(element, referenceInfo._buA, IdAttributeName, IdAttributeNamespaceUri);
				}
			}
			else {
				// A null or zero-length _LSc counts as no data. Non-empty bytes are copied with
				// CloneArray, so the reference gets its own array.
				if (((referenceInfo._LSc) != null) ? ((referenceInfo._LSc).Length > 0) : false) {
					Reference.URIData = SBBufferUtils.__Global.CloneArray(referenceInfo._LSc);
				}
				else {
					// EmptyURIData is copied only when it is true, so a value already set on
					// Reference is not cleared.
					if (referenceInfo.NativeReference.EmptyURIData) {
						Reference.EmptyURIData = referenceInfo.NativeReference.EmptyURIData;
					}
				}
			}
		}
		/// <summary>
		/// Forwards to the _ZCb event sink only when one is set. The bool array made by _OaC
		/// carries the cancel flag both ways.
		/// </summary>
		protected internal virtual void RaiseDocumentLoaded(bool[] cancel) {
			if (_ZCb != null) {
				((object) _ZCb as IMarkupBaseEvents).FireDocumentLoaded(cancel);
			}
		}
		/// <summary>
		/// Does nothing when no _ZCb sink is attached, so the callback still resolves references
		/// without a listener.
		/// </summary>
		protected internal virtual void RaiseResolveReference(int referenceIndex, string uri) {
			if (_ZCb != null) {
				((object) _ZCb as IMarkupBaseEvents).FireResolveReference(referenceIndex, uri);
			}
		}
		/// <summary>
		/// referenceIndex may be -1 when the verifier has more references than the record lists in
		/// _2nc.
		/// </summary>
		protected internal virtual void RaiseReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid) {
			if (_ZCb != null) {
				((object) _ZCb as IMarkupBaseEvents).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
			}
		}
		/// <summary>
		/// _iUB is called before listeners are asked. If a handler sets the flag, _QpB reads it
		/// back and the load is aborted through _fMA.
		/// </summary>
		protected internal void NotifyDocumentLoaded() {
			_iUB("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelFlag = ApiHelper._OaC(cancel);
			RaiseDocumentLoaded(cancelFlag);
			cancel = ApiHelper._QpB(cancelFlag);
			if (cancel) {
				ApiHelper._fMA(1048582, "Cancelled by the user");
			}
		}
		/// <summary>
		/// Refuses to run while an operation is open (_vtB &gt; 0). It then needs exactly one
		/// input: file _n8B, stream _FM, or bytes _63c. The file must exist, and the output may not
		/// name both a file and a stream. The output check runs here so that a misconfigured output
		/// fails before any loading work is done.
		/// </summary>
		protected internal void LoadInputDocument() {
			if (_vtB > 0) {
				ApiHelper._fMA(1048579, "Invalid component state");
			}
			// Example: an empty file name, a null stream and a zero-length _63c buffer all
			// together raise this error. Any one of them alone is enough to continue.
			if ((ApiHelper._IbB(_n8B) && (_FM == null)) && ((_63c) == null || (_63c).Length == 0)) {
				ApiHelper._fMA(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!ApiHelper._IbB(_n8B) && !(_FM == null)) {
				ApiHelper._fMA(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ApiHelper._IbB(_n8B) && !File.Exists(_n8B)) {
				ApiHelper._fMA(39845889, "The input file does not exist");
			}
			if (!ApiHelper._IbB(_pLB) && !(_wVB == null)) {
				ApiHelper._fMA(1048578, "Either output filename or output stream should be specified, but not both");
			}
			try {
				// _ZIA is called with a name built from _gBC before the load and again after it.
				_ZIA(0, (_gBC + ".BeforeOpenDocument.XMLDocument"), FXMLDocument);
				if (!ApiHelper._IbB(_n8B)) {
					FXMLDocument.LoadFromFile(_n8B, _jZB, _6Pb);
				} else {
					Stream inputStream;
					// A buffer is wrapped in a stream by _NzA only when no caller stream is given.
					if (_FM == null) {
						inputStream = ErrorHandler2._NzA(_63c);
					} else {
						inputStream = _FM;
					}
					try {
						FXMLDocument.LoadFromStream(inputStream, _jZB, _6Pb);
					}
					finally {
						// Only the stream created here from _63c is released. A caller-supplied
						// _FM is left open for the caller.
						if (inputStream != _FM) {
							object disposable = inputStream;
							ApiHelper._UAC(ref disposable);
							inputStream = (System.IO.Stream) disposable;
						}
					}
				}
				_ZIA(0, (_gBC + ".AfterLoadDocument.XMLDocument"), FXMLDocument);
				// Whitespace is stripped only when _u9A is set, and after the load hook has run.
				if (_u9A) {
					XmlHelper.StripWhitespace(FXMLDocument);
				}
			} catch (AbortException) {
				throw ;
			} catch (Exception ex) {
				ErrorHandler2._ylb(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// Writes FXMLDocument to file _pLB or stream _wVB. When neither is given, it writes into
		/// memory and keeps the bytes in _zYc.
		/// </summary>
		protected internal void SaveOutputDocument() {
			if (_vtB > 0) {
				ApiHelper._fMA(1048579, "Invalid component state");
			}
			if (!ApiHelper._IbB(_pLB) && !(_wVB == null)) {
				ApiHelper._fMA(1048578, "Either output filename or output stream should be specified, but not both");
			}
			try {
				// WriteBOM is set before the save hook, so the hook sees the final setting.
				FXMLDocument.WriteBOM = _S2c;
				_ZIA(0, (_gBC + ".BeforeSaveDocument.XMLDocument"), FXMLDocument);
				if (!ApiHelper._IbB(_pLB)) {
					FXMLDocument.SaveToFile(_pLB, (short) 0, _jZB);
				} else {
					Stream outputStream;
					if (_wVB == null) {
						outputStream = new MemoryStream();
					} else {
						outputStream = _wVB;
					}
					try {
						FXMLDocument.SaveToStream(outputStream, (short) 0, _jZB);
						// _zYc is filled only in the memory case. A caller stream receives the
						// bytes directly.
						if (_wVB == null) {
							_zYc = ErrorHandler2._4CA(outputStream);
						}
					}
					finally {
						// Only the MemoryStream created here is released. A caller stream stays
						// open.
						if (outputStream != _wVB) {
							object disposable = outputStream;
							ApiHelper._UAC(ref disposable);
							outputStream = (System.IO.Stream) disposable;
						}
					}
				}
			} catch (AbortException) {
				throw ;
			} catch (Exception ex) {
				ErrorHandler2._ylb(ex, "Failed to save the file");
			}
		}
		/// <summary>
		/// Only the outermost call (_vtB == 0) loads the document and signatures and fires
		/// DocumentLoaded. When _SIc is set and signatures exist, it also validates them all
		/// without detached resolution. The counter goes up only after loading succeeds. Callers
		/// call EndOperation only after this returns, so a failure here leaves _vtB unchanged.
		/// </summary>
		protected internal void BeginOperation() {
			if (_vtB == 0) {
				LoadInputDocument();
				try {
					LoadSignatures();
					NotifyDocumentLoaded();
					if (_SIc && (FVerifiers.Count > 0)) {
						ValidateAllSignatures(false);
					}
				} catch (AbortException) {
					throw ;
				} catch (Exception ex) {
					ErrorHandler2._ylb(ex, "Failed to load the file");
				}
			}
			_vtB++;
		}
		/// <summary>
		/// Example: two nested Begins give _vtB = 2. The first EndOperation(true) drops it to 1 and
		/// does not save; the second drops it to 0 and saves. The clamp keeps an unmatched End from
		/// leaving the counter below zero.
		/// </summary>
		protected internal void EndOperation(bool save) {
			_vtB--;
			if ((_vtB == 0) && save) {
				SaveOutputDocument();
			}
			if (_vtB < 0) {
				_vtB = 0;
			}
		}
		/// <summary>
		/// Routes this verifier's reference resolution through tsbXMLResolveReferenceEventCallback,
		/// which depends on the verifier being held in FVerifiers.
		/// </summary>
		protected internal virtual void PrepareVerifier(SBXMLSig.TElXMLVerifier AVerifier) {
			AVerifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(tsbXMLResolveReferenceEventCallback);
		}
		/// <summary>
		/// Each verifier's XAdES processor is detached before either object is released, and the
		/// processor is released first. The slots are nulled and then the list is emptied.
		/// </summary>
		protected internal void ClearVerifiers() {
			SBXMLSig.TElXMLVerifier verifier;
			SBXMLAdESIntf.TElXAdESProcessor processor;
			int count = FVerifiers.Count;
			for (int i = 0; i < count; i++) {
				verifier = FVerifiers[i] as SBXMLSig.TElXMLVerifier;
				processor = verifier.XAdESProcessor;
				verifier.XAdESProcessor = null;
				FVerifiers[i] = null;
				object disposable = processor;
				ApiHelper._UAC(ref disposable);
				processor = (SBXMLAdESIntf.TElXAdESProcessor) disposable;
				disposable = verifier;
				ApiHelper._UAC(ref disposable);
				verifier = (SBXMLSig.TElXMLVerifier) disposable;
			}
			FVerifiers.Clear();
		}
		/// <summary>
		/// The verifier is added to FVerifiers before it loads, so verifierIndex matches the record
		/// that _eX adds to _R2B. A load failure goes through _ylb. The new record gets the owner
		/// id of any counter-signature that contains this element, plus the element's XPointer.
		/// </summary>
		protected internal void ExtractSignature(SBXMLCore.TElXMLDOMElement Element) {
			VerifierContext context = default(VerifierContext);
			SBXMLSig.TElXMLVerifier verifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
			SignatureBase signature;
			int verifierIndex;
			context.Owner = this;
			context.Element = Element;
			verifier = new SBXMLSig.TElXMLVerifier(null);
			verifierIndex = FVerifiers.Add(verifier);
			try {
				PrepareVerifier(verifier);
				verifier.Load(context.Element);
			} catch (Exception ex) {
				ErrorHandler2._ylb(ex, "Failed to load signature data");
			}
			signature = new XAdESSignature();
			// The search covers every verifier added so far, including this one, so an outer
			// signature already loaded can be named as the owner.
			signature._tQ = FindCounterSignatureOwnerId(ref context);
			signature._3X = this;
			_R2B._eX(signature);
			signature._qYA = XmlHelper.GetElementXPointer(context.Element, _l9);
			if (verifier != null) {
				ExtractXMLInfo(verifier, signature);
				ExtractReferences(signature, verifier.References);
				signature.FObjects = verifier.Signature.Objects;
				signature._jtB = verifier.SignatureCompliance;
				signature._C8c = 0;
				// Bit 2 is tested before bit 1. Example: SignatureType 3 gives _C8c = 2,
				// SignatureType 1 gives 1, and 0 gives 4.
				if ((2 & verifier.SignatureType) > 0) {
					signature._C8c = 2;
				}
				else {
					if ((1 & verifier.SignatureType) > 0) {
						signature._C8c = 1;
					}
					else {
						signature._C8c = 4;
					}
				}
			}
			// The XAdES data, revocation info and timestamps are read only when the loaded
			// signature has an XAdES processor. Timestamps are keyed by verifierIndex.
			xadesVerifier = verifier.XAdESProcessor;
			if (xadesVerifier != null) {
				SetupXAdESVerifierEvents(xadesVerifier);
				ExtractXAdESInfo(xadesVerifier, signature);
				ExtractRevInfo(xadesVerifier, signature);
				ExtractTimestamps(verifierIndex, xadesVerifier);
				ExtractRuntimeXAdESInfo(xadesVerifier, signature);
			}
		}
		/// <summary>
		/// Clears every per-document list and the verifiers, and resets _hec to _lF. It then
		/// extracts each signature element found in FXMLDocument. The node set is released even if
		/// extraction fails. _AqB is left false; only ValidateAllSignatures sets it back to true.
		/// </summary>
		protected internal void LoadSignatures() {
			_CjA();
			_j2.Clear();
			_H4b.Clear();
			_PJc.Clear();
			_R2B.Clear();
			_hec = _lF;
			_LCc.Clear();
			ClearVerifiers();
			SBXMLCore.TElXMLNodeSet signatureNodes = XmlHelper.FindAllSignatures(FXMLDocument);
			try {
				if (signatureNodes != null) {
					int count = signatureNodes.Count;
					for (int i = 0; i < count; i++) {
						SBXMLCore.TElXMLDOMNode node = signatureNodes[i];
						// Non-element nodes in the result set are skipped.
						if (node is SBXMLCore.TElXMLDOMElement) {
							ExtractSignature(node as SBXMLCore.TElXMLDOMElement);
						}
					}
				}
			}
			finally {
				object disposable = signatureNodes;
				ApiHelper._UAC(ref disposable);
				signatureNodes = (SBXMLCore.TElXMLNodeSet) disposable;
			}
			_AqB = false;
			_iUB("SignaturesLoaded", "");
		}
		/// <summary>
		/// Re-reads the XAdES info, revocation info and timestamps for one signature. Old _LCc
		/// entries owned by the same signature id are removed first so that ExtractTimestamps does
		/// not add duplicates.
		/// </summary>
		protected internal void RefreshVerifier(int index) {
			if ((index < 0) || (index >= FVerifiers.Count)) {
				ApiHelper._Iqc("Index out of bounds");
			}
			SBXMLSig.TElXMLVerifier verifier = FVerifiers[index] as SBXMLSig.TElXMLVerifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			if (xadesVerifier != null) {
				SignatureBase signature = VerifierResults.GetSignature(index);
				ExtractXAdESInfo(xadesVerifier, signature);
				ExtractRevInfo(xadesVerifier, signature);
				string signatureId = signature._68c;
				// The loop runs backwards so that RemoveAt does not shift entries still to be
				// checked. Example: removing entry 3 leaves entries 0 to 2 in place.
				for (int i = _LCc.Count - 1; i >= 0; i--) {
					if (SBStrUtils.__Global.StringEquals(_LCc._9jc(i)._WKB, signatureId)) {
						_LCc.RemoveAt(i);
					}
				}
				ExtractTimestamps(index, xadesVerifier);
				ExtractRuntimeXAdESInfo(xadesVerifier, signature);
			}
		}
		/// <summary>
		/// Checks one signature and writes the outcome to the record's _pXA. The code sets 0 when
		/// the signature is valid and 2 when it is not, 4 when validation throws, and 5 when a
		/// reference fails. It sets 1 or 3 when the _f1b handler declines. The signer certificate
		/// is taken from XAdES, then from KeyInfo, then from a lookup. Detached and local
		/// references are resolved before validation. _AqB is cleared on any failure.
		/// </summary>
		protected internal void ValidateVerifier(int index, bool resolveDetached) {
			SignatureBase signature;
			SBXMLSig.TElXMLVerifier verifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
			int i;
			int count;
			int certIndex;
			int referenceIndex;
			SBCustomCertStorage.TElCertificateLookup lookup;
			SBXMLSec.TElXMLKeyInfoX509Data x509Data;
			SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
			verifier = FVerifiers[index] as SBXMLSig.TElXMLVerifier;
			xadesVerifier = verifier.XAdESProcessor;
			// The record at the same index as the verifier is fetched, and _hec points at it
			// during validation. Callers reset _hec to _lF afterwards.
			signature = ((SignatureListBase)(object) _R2B)._lTb(index);
			_hec = signature;
			signature._3OB();
			_CjA();
			_r1(signature._68c, 131072);
			SBX509.TElX509Certificate certificate;
			CachedItem certEntry = null;
			x509Data = null;
			certificate = null;
			// The XAdES signer certificate is preferred. RegisterEmbeddedCertificate returns its
			// index into _j2, whose cached entry supplies the record fields.
			if ((((verifier.XAdESProcessor != null) && (verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier)) && (verifier.XAdESProcessor).IsEnabled)) {
				certificate = verifier.XAdESProcessor.GetSignerCertificate();
				if (certificate != null) {
					signature._HsA = RegisterEmbeddedCertificate(certificate);
					certEntry = _j2[signature._HsA];
				}
			}
			SBCustomCertStorage.TElMemoryCertStorage certStorage;
			SBXMLSec.TElXMLReference reference;
			string relativeUri;
			string elementId;
			bool[] cancelFlag;
			bool valid;
			bool proceed;
			bool validateChain;
			bool[] proceedFlag;
			bool[] validateChainFlag;
			// Only the first X509Data item in KeyInfo is used.
			count = verifier.Signature.KeyInfo.Count;
			for (i = 0; i < count; i++) {
				if (verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data) {
					x509Data = verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
					break;
				}
			}
			// The KeyInfo certificate is consulted only when XAdES produced no cache entry.
			if ((x509Data != null) && !(certEntry != null))
			{
				if (x509Data.Certificate != null) {
					certificate = x509Data.Certificate;
				}
				else if ((x509Data.CertStorage != null) && (x509Data.CertStorage.Count > 0)) {
					if (x509Data.CertStorage.ChainCount > 0) {
						certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
					}
					else {
						certificate = x509Data.CertStorage[0];
					}
				}
				// A certificate is registered only when its PublicKeyAlgorithm is none of the
				// listed values. In every other case the known certificates are searched, while
				// certificate keeps its value and is still tried at validation.
				if ((certificate != null) && (certificate.PublicKeyAlgorithm != 0) && (certificate.PublicKeyAlgorithm != 12) && (certificate.PublicKeyAlgorithm != 11) && (certificate.PublicKeyAlgorithm != 4) && (certificate.PublicKeyAlgorithm != 23) && (certificate.PublicKeyAlgorithm != 25) && (certificate.PublicKeyAlgorithm != 24) && (certificate.PublicKeyAlgorithm != 26) && (certificate.PublicKeyAlgorithm != 21)) {
					signature._HsA = RegisterEmbeddedCertificate(certificate);
					certEntry = _j2[signature._HsA];
				}
				else {
					lookup = new SBCustomCertStorage.TElCertificateLookup(null);
					try {
						// Issuer and serial number are tried before the subject key identifier.
						// _aFA runs before each FindFirst, and the index found selects the _Smb
						// entry. The lookup object is released in the finally block.
						if (x509Data.IssuerSerialCount > 0) {
							lookup.Criteria = 1025;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = 3;
							_aFA();
							certIndex = FNativeKnownCertificates.FindFirst(lookup);
							certEntry = _Smb[certIndex];
						}
						else if (x509Data.SKICount > 0) {
							lookup.Criteria = 128;
							lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							lookup.Options = 3;
							_aFA();
							certIndex = FNativeKnownCertificates.FindFirst(lookup);
							certEntry = _Smb[certIndex];
						}
					}
					finally {
						object disposable = lookup;
						ApiHelper._UAC(ref disposable);
						lookup = (SBCustomCertStorage.TElCertificateLookup) disposable;
					}
				}
			}
			// A cache entry found by any path fills the record's certificate fields before the
			// handler is asked.
			if (certEntry != null) {
				signature._pUB = certEntry._HPb;
				signature._reA = certEntry._j4b;
				signature._i5B = certEntry._2bA;
				signature._rAc = certEntry._VMB;
			}
			// proceed defaults to true. validateChain is true only when a XAdES processor exists.
			// Both travel in arrays so that the _f1b handler can change them.
			proceed = true;
			validateChain = verifier.XAdESProcessor != null;
			proceedFlag = ApiHelper._OaC(proceed);
			validateChainFlag = ApiHelper._OaC(validateChain);
			if (certEntry != null) {
				_f1b(index, signature._68c, signature._t5B, signature._Yic, signature._SdC, certEntry != null, proceedFlag, validateChainFlag);
			}
			else {
				// Without a cache entry, the handler gets whatever identifies the certificate: the
				// issuer DN and serial, or the SKI, or empty values.
				if (x509Data == null) {
					_f1b(index, signature._68c, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, validateChainFlag);
				}
				else if (x509Data.IssuerSerialCount > 0) {
					_f1b(index, signature._68c, x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, proceedFlag, validateChainFlag);
				}
				else if (x509Data.SKICount > 0) {
					_f1b(index, signature._68c, "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedFlag, validateChainFlag);
				}
				else {
					_f1b(index, signature._68c, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, validateChainFlag);
				}
			}
			proceed = ApiHelper._QpB(proceedFlag);
			validateChain = ApiHelper._QpB(validateChainFlag);
			// When the handler declines, _pXA becomes 3 if no certificate entry is known and 1 if
			// one is. The method returns before any validation.
			if (!proceed) {
				if (certEntry == null) {
					signature._pXA = 3;
				}
				else {
					signature._pXA = 1;
				}
				_AqB = false;
				return ;
			}
			// Detached resolution needs exactly one of DataFilePath, DataStream or non-empty
			// DataBytes, and the data file must exist.
			if (resolveDetached) {
				bool noDataSource;
				if (ApiHelper._IbB(DataFilePath) && (DataStream == null)) {
					noDataSource = (DataBytes == null) || (DataBytes.Length == 0);
				}
				else {
					noDataSource = false;
				}
				if (noDataSource) {
					ApiHelper._fMA(1048578, "Neither data filename nor a data stream have been provided");
				}
				if (!ApiHelper._IbB(DataFilePath) && !(DataStream == null)) {
					ApiHelper._fMA(1048578, "Either data filename or data stream should be specified, but not both");
				}
				if (!ApiHelper._IbB(DataFilePath) && !File.Exists(DataFilePath)) {
					ApiHelper._fMA(39845890, "Data file does not exist");
				}
				// For non-XML data, FDataDocument is replaced with an empty document, so its
				// DocumentElement is null and empty URIs fall back to raw bytes. Bytes are read
				// only when a file or stream is set; otherwise the DataBytes already given are
				// used.
				if (IsXmlDataType()) {
					LoadDataDocument();
				}
				else {
					object disposable = FDataDocument;
					ApiHelper._UAC(ref disposable);
					FDataDocument = (SBXMLCore.TElXMLDOMDocument) disposable;
					FDataDocument = new SBXMLCore.TElXMLDOMDocument();
					if (!ApiHelper._IbB(DataFilePath) || (DataStream != null)) {
						LoadDataBytes();
					}
				}
				count = verifier.References.Count;
				for (i = 0; i < count; i++) {
					reference = verifier.References[i];
					// Already resolved references are skipped, except one with an empty URI on a
					// signature whose parent is the document itself when DetachedUri is empty.
					// Such a reference is pointed at the data instead.
					if (reference.IsURIResolved() && !((verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument) && ApiHelper._IbB(DetachedUri) && ApiHelper._IbB(reference.URI))) {
						continue;
					}
					// With DetachedUri set, only references that start with it are handled, and
					// the prefix is cut off. Example: DetachedUri "urn:x/" and URI "urn:x/#part"
					// leave "#part" to be passed to ExtractIdFromLocalURI.
					if ((!ApiHelper._IbB(DetachedUri) && !SBStrUtils.__Global.StringStartsWith(reference.URI, DetachedUri))) {
						continue;
					}
					if (!ApiHelper._IbB(DetachedUri)) {
						relativeUri = SBStrUtils.__Global.StringSubstring(reference.URI, (0) + (DetachedUri != null ? (DetachedUri).Length : 0), (reference.URI != null ? (reference.URI).Length : 0) - (DetachedUri != null ? (DetachedUri).Length : 0));
					}
					else {
						relativeUri = reference.URI;
					}
					// An empty relative URI refers to the whole data document element. When there
					// is none, it refers to a copy of DataBytes.
					if (SBStrUtils.__Global.StringIsEmpty(relativeUri)) {
						if (FDataDocument.DocumentElement != null) {
							reference.URINode = FDataDocument.DocumentElement;
						}
						else {
							reference.URIData = SBBufferUtils.__Global.CloneArray(DataBytes);
						}
					}
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(relativeUri, out elementId)) {
						reference.URINode = SBXMLUtils.__Global.FindElementById(FDataDocument.DocumentElement, elementId, IdAttributeName, IdAttributeNamespaceUri);
						if (reference.URINode == null) {
							reference.URINode = SBXMLUtils.__Global.FindElementById(FDataDocument.DocumentElement, elementId);
							if (reference.URINode == null) {
								reference.URINode = SBXMLUtils.__Global.FindElementById(FDataDocument.DocumentElement, elementId, "*");
							}
						}
					}
				}
			}
			// Local references still unresolved are resolved against FXMLDocument with the same
			// three-step ID lookup. References under DetachedUri are left to the detached pass.
			count = verifier.References.Count;
			for (i = 0; i < count; i++) {
				reference = verifier.References[i];
				if (reference.IsURIResolved()) {
					continue;
				}
				if ((resolveDetached && !ApiHelper._IbB(DetachedUri)) && SBStrUtils.__Global.StringStartsWith(reference.URI, DetachedUri)) {
					continue;
				}
				relativeUri = reference.URI;
				if (SBStrUtils.__Global.StringIsEmpty(relativeUri)) {
					reference.URINode = FXMLDocument.DocumentElement;
				}
				else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(relativeUri, out elementId)) {
					reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLDocument.DocumentElement, elementId, IdAttributeName, IdAttributeNamespaceUri);
					if (reference.URINode == null) {
						reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLDocument.DocumentElement, elementId);
						if (reference.URINode == null) {
							reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLDocument.DocumentElement, elementId, "*");
						}
					}
				}
			}
			// Bytes loaded from a file or stream are dropped after resolution. DataBytes supplied
			// directly by the caller are kept.
			if (resolveDetached && (!ApiHelper._IbB(DataFilePath) || (DataStream != null))) {
				DataBytes = ApiHelper._4Ic();
			}
			// An HMAC signature (SignatureMethodType 1) gets a key copied from _k9. The key data
			// is detached and released again after validation.
			if (verifier.SignatureMethodType == 1) {
				hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(_k9);
				verifier.KeyData = hmacData;
			}
			try {
				_ZIA(0, (_gBC + ".BeforeValidateSignature.XMLVerifier"), verifier);
				valid = false;
				// The chosen certificate is tried alone in a temporary one-entry storage. If that
				// fails, validation falls back to FNativeKnownCertificates, which _aFA prepares
				// first.
				if (certificate != null) {
					certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
					try {
						certStorage.Add(certificate, false);
						valid = verifier.ValidateSignature(certStorage);
					}
					finally {
						object disposable = certStorage;
						ApiHelper._UAC(ref disposable);
						certStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
					}
				}
				if (!valid) {
					_aFA();
					valid = verifier.ValidateSignature(FNativeKnownCertificates);
				}
				if (valid) {
					signature._pXA = 0;
				}
				else {
					signature._pXA = 2;
				}
			} catch (Exception) {
				signature._pXA = 4;
			}
			if (verifier.SignatureMethodType == 1) {
				verifier.KeyData = null;
				object disposable = hmacData;
				ApiHelper._UAC(ref disposable);
				hmacData = (SBXMLSec.TElXMLKeyInfoHMACData) disposable;
			}
			// The signer certificate reported by the verifier after validation replaces the
			// earlier fields. Without one, _HsA becomes -1 and the other fields are emptied.
			if (verifier.SignerCertificate != null) {
				signature._HsA = RegisterEmbeddedCertificate(verifier.SignerCertificate);
				certEntry = _j2[signature._HsA];
				signature._pUB = certEntry._HPb;
				signature._reA = certEntry._j4b;
				signature._i5B = certEntry._2bA;
				signature._rAc = certEntry._VMB;
			}
			else {
				signature._HsA = -1;
				signature._pUB = "";
				signature._reA = "";
				signature._i5B = ApiHelper._4Ic();
				signature._rAc = ApiHelper._4Ic();
			}
			// References are checked only after the signature itself passed. A failing reference
			// sets _pXA to 5, but the loop keeps going so that every reference is reported.
			// referenceIndex becomes -1 when the record lists fewer references than the verifier.
			if (signature._pXA == 0) {
				_ZIA(0, (_gBC + ".BeforeValidateReference.XMLVerifier"), verifier);
				count = verifier.References.Count;
				for (i = 0; i < count; i++) {
					if (verifier.References[i] != null) {
						referenceIndex = i;
						if (referenceIndex >= signature._2nc.Count) {
							referenceIndex = -1;
						}
						_CjA();
						_r1(signature._68c, 131072);
						valid = verifier.ValidateReference(verifier.References[i]);
						if (!valid) {
							signature._pXA = 5;
						}
						if (referenceIndex >= 0) {
							signature._2nc._wm(referenceIndex)._utc = valid;
						}
						RaiseReferenceValidated(referenceIndex, verifier.References[i].ID, verifier.References[i].URI, verifier.References[i].RefType, valid);
					}
				}
			}
			// XAdES properties are verified early, without chain checks, only when the signature
			// passed and _VnB accepts _X5. A failure ORs 16 into _Y8.
			if (xadesVerifier != null) {
				_ZIA(0, (_gBC + ".AfterPrepareVerifier.XAdESVerifier"), xadesVerifier);
				if (signature._pXA == 0) {
					ExtractXAdESInfo(xadesVerifier, signature);
					if (CertificateHelper._VnB(signature._X5)) {
						if (!VerifyXAdES(xadesVerifier, index, signature, false, false)) {
							signature._Y8 = signature._Y8 | 16;
						}
					}
				}
			}
			else {
				ExtractXAdESInfo(xadesVerifier, signature);
			}
			_CjA();
			_r1(signature._68c, 131072);
			// The _hVA handler receives the final _pXA. If it sets the flag,
			// CertificateHelper._5Xb is called.
			cancelFlag = ApiHelper._OaC(false);
			_hVA(index, signature._68c, signature._t5B, signature._Yic, signature._SdC, signature._pXA, cancelFlag);
			if (ApiHelper._QpB(cancelFlag)) {
				CertificateHelper._5Xb();
			}
			_CjA();
			_r1(signature._68c, 131072);
			if (signature._pXA == 0) {
				// Chain validation on a valid signature is refused when _gBC is "XMLVerifier".
				if (validateChain && (_gBC == "XMLVerifier")) {
					ApiHelper._fMA(1048578, "Certificate chain validation is not supported");
				}
				// Signatures accepted by _VnB go through full XAdES verification. Otherwise, and
				// only if validateChain is set, the certificates in KeyInfo form the chain for
				// VerifyChain. Both paths are bracketed by _KIc and _frb.
				if (CertificateHelper._VnB(signature._X5)) {
					_ZIA(0, (_gBC + ".BeforeVerifyXAdES.XMLVerifier"), verifier);
					_ZIA(0, (_gBC + ".BeforeVerifyXAdES.XAdESVerifier"), xadesVerifier);
					_KIc();
					try {
						VerifyXAdES(xadesVerifier, index, signature, validateChain, true);
					}
					finally {
						_frb();
					}
				}
				else {
					if (validateChain) {
						_KIc();
						certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
						try {
							verifier.Signature.KeyInfo.ExtractAllCertificates(certStorage);
							VerifyChain(index, signature, verifier.SignerCertificate, certStorage);
						}
						finally {
							object disposable = certStorage;
							ApiHelper._UAC(ref disposable);
							certStorage = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
							_frb();
						}
					}
				}
			}
			// Any signature that is not valid, or whose _Eec is non-zero, clears the overall _AqB flag
			// that ValidateAllSignatures set.
			if ((signature._pXA != 0) || (signature._Eec != 0)) {
				_AqB = false;
			}
		}
		/// <summary>
		/// _AqB starts out true, and any failing ValidateVerifier clears it. One validator is
		/// shared by every signature through FCertificateValidator. It is attached and configured
		/// first, with CRL lookup by name enabled, and is detached and released in the finally
		/// block along with the reset of _hec.
		/// </summary>
		protected internal void ValidateAllSignatures(bool resolveDetached) {
			_AqB = true;
			FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try {
				ValidatorRegistry.Attach(FCertificateValidator);
				ApplyCertValidatorSettings(FCertificateValidator);
				FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
				int count = FVerifiers.Count;
				for (int i = 0; i < count; i++) {
					ValidateVerifier(i, resolveDetached);
				}
			}
			finally {
				_hec = _lF;
				ValidatorRegistry.Detach(FCertificateValidator);
				object disposable = FCertificateValidator;
				ApiHelper._UAC(ref disposable);
				FCertificateValidator = (SBCertValidator.TElX509CertificateValidator) disposable;
				_CjA();
			}
		}
		/// <summary>
		/// Works like LoadInputDocument but for the detached data. The source is DataFilePath, then
		/// DataStream, then DataBytes wrapped by _NzA. Only the wrapper stream is released; the
		/// caller's DataStream stays open.
		/// </summary>
		protected internal void LoadDataDocument() {
			try {
				_ZIA(0, (_gBC + ".BeforeLoadDocument.DataDocument"), FDataDocument);
				if (!ApiHelper._IbB(DataFilePath)) {
					FDataDocument.LoadFromFile(DataFilePath, _jZB, _6Pb);
				} else {
					Stream dataStream;
					if (DataStream == null) {
						dataStream = ErrorHandler2._NzA(DataBytes);
					} else {
						dataStream = DataStream;
					}
					try {
						FDataDocument.LoadFromStream(dataStream, _jZB, _6Pb);
					}
					finally {
						if (dataStream != DataStream) {
							object disposable = dataStream;
							ApiHelper._UAC(ref disposable);
							dataStream = (System.IO.Stream) disposable;
						}
					}
				}
				_ZIA(0, (_gBC + ".AfterLoadDocument.DataDocument"), FDataDocument);
				if (_u9A) {
					XmlHelper.StripWhitespace(FDataDocument);
				}
			} catch (AbortException) {
				throw ;
			} catch (Exception ex) {
				ErrorHandler2._ylb(ex, "Failed to load data");
			}
		}
		/// <summary>
		/// A data file is read fully and closed. A caller stream is read but not closed. With
		/// neither, DataBytes stays as it was. The "base64" type, in any case, decodes whatever
		/// DataBytes then holds.
		/// </summary>
		protected internal void LoadDataBytes() {
			try {
				Stream dataStream;
				if (!ApiHelper._IbB(DataFilePath)) {
					dataStream = ErrorHandler2._mSb(DataFilePath);
					try {
						DataBytes = ErrorHandler2._4CA(dataStream);
					}
					finally {
						object disposable = dataStream;
						ApiHelper._UAC(ref disposable);
						dataStream = (System.IO.Stream) disposable;
					}
				} else if (DataStream != null) {
					dataStream = DataStream;
					DataBytes = ErrorHandler2._4CA(dataStream);
				}
				if (SBStrUtils.__Global.StringEquals(DataType, "base64", true)) {
					DataBytes = SBEncoding.__Global.Base64DecodeBinary(DataBytes);
				}
			} catch (AbortException) {
				throw ;
			} catch (Exception ex) {
				ErrorHandler2._ylb(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// The comparison ignores case, so "XML" and "xml" both count as XML data.
		/// </summary>
		protected internal bool IsXmlDataType() {
			bool result = SBStrUtils.__Global.StringEquals(DataType, "xml", true);
			return result;
		}
		/// <summary>
		/// Only "xml", "data" or "base64" (any case) are kept as given. Anything else becomes "XML".
		/// </summary>
		protected internal void SetDataType(string value) {
			if (SBStrUtils.__Global.StringEquals(value, "xml", true)) {
				DataType = value;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "data", true)) {
				DataType = value;
			}
			else if (SBStrUtils.__Global.StringEquals(value, "base64", true)) {
				DataType = value;
			}
			else {
				DataType = "XML";
			}
		}
		/// <summary>
		/// Reads the format code of the record in _hec. Codes 1 to 4 map to EBICS variants; 0 and
		/// any other code give "XML-DSig".
		/// </summary>
		protected internal string GetSignatureFormatName() {
			string result;
			switch (((SignatureBase)(object) _hec)._jtB) {
				case 1 : 
					result = "EBICS";
					break;
				case 2 : 
					result = "EBICS_H3";
					break;
				case 3 : 
					result = "EBICS_H4";
					break;
				case 4 : 
					result = "EBICS_H5";
					break;
				case 0 : 
					result = "XML-DSig";
					break;
				default :
					result = "XML-DSig";
					break;
			}
			return result;
		}
		/// <summary>
		/// Result records for this component are held in an XAdESSignatureList, which
		/// GetVerifierResults casts back to.
		/// </summary>
		protected internal override global::SignatureListBase CreateComponentState() {
			global::SignatureListBase result = new XAdESSignatureList();
			return result;
		}
		public string GetDataFilePath() {
			string result = DataFilePath;
			return result;
		}
		public void SetDataFilePath(string value) {
			DataFilePath = value;
		}
		public System.IO.Stream GetDataStream() {
			System.IO.Stream result = DataStream;
			return result;
		}
		public void SetDataStream(System.IO.Stream value) {
			DataStream = value;
		}
		public byte[] GetDataBytes() {
			byte[] result = DataBytes;
			return result;
		}
		/// <summary>
		/// The value is passed through _cCA before being stored.
		/// </summary>
		public void SetDataBytes(byte[] value) {
			DataBytes = ApiHelper._cCA(value);
		}
		/// <summary>
		/// Example: "BASE64" gives 2, "Data" gives 1, and "xml" or any other text gives 0.
		/// </summary>
		public int GetDataTypeCode() {
			int result;
			if (SBStrUtils.__Global.StringEquals(DataType, "data", true)) {
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(DataType, "base64", true)) {
				result = 2;
			}
			else {
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Codes 1 and 2 write "Data" and "Base64"; any other code writes "XML".
		/// </summary>
		public void SetDataTypeCode(int value) {
			if (value == 1) {
				DataType = "Data";
			}
			else {
				if (value == 2) {
					DataType = "Base64";
				}
				else {
					DataType = "XML";
				}
			}
		}
		public string GetDetachedUri() {
			string result = DetachedUri;
			return result;
		}
		public void SetDetachedUri(string value) {
			DetachedUri = value;
		}
		/// <summary>
		/// Returns _jH cast to XAdESSignatureList, the type that CreateComponentState creates.
		/// </summary>
		public XAdESSignatureList GetVerifierResults() {
			XAdESSignatureList result = (XAdESSignatureList)(object) _jH;
			return result;
		}
		/// <summary>
		/// Each listed setting name returns its field through the identity's _rxB. Unknown names
		/// are passed to the base class.
		/// </summary>
		protected internal override string GetStringSetting(string name) {
			string result;
			if (ApiHelper._8ac(name, "IDAttributeName")) {
				result = GetComponentIdentity()._rxB(IdAttributeName);
			}
			else if (ApiHelper._8ac(name, "IDAttributeNamespaceURI")) {
				result = GetComponentIdentity()._rxB(IdAttributeNamespaceUri);
			}
			else if (ApiHelper._8ac(name, "DetachedResourceURI")) {
				result = GetComponentIdentity()._rxB(DetachedUri);
			}
			else if (ApiHelper._8ac(name, "DataType")) {
				result = GetComponentIdentity()._rxB(DataType);
			}
			else if (ApiHelper._8ac(name, "InsertBeforeXMLElement")) {
				result = GetComponentIdentity()._rxB(InsertBeforeElementName);
			}
			else {
				result = base.GetStringSetting(name);
			}
			return result;
		}
		/// <summary>
		/// Values pass through _B8. DataType goes through SetDataType, so an unrecognised type
		/// falls back to "XML".
		/// </summary>
		protected internal override void SetStringSetting(string name, string value) {
			if (ApiHelper._8ac(name, "IDAttributeName")) {
				IdAttributeName = GetComponentIdentity()._B8(value);
			}
			else if (ApiHelper._8ac(name, "IDAttributeNamespaceURI")) {
				IdAttributeNamespaceUri = GetComponentIdentity()._B8(value);
			}
			else if (ApiHelper._8ac(name, "DetachedResourceURI")) {
				DetachedUri = GetComponentIdentity()._B8(value);
			}
			else if (ApiHelper._8ac(name, "DataType")) {
				SetDataType(GetComponentIdentity()._B8(value));
			}
			else if (ApiHelper._8ac(name, "InsertBeforeXMLElement")) {
				InsertBeforeElementName = GetComponentIdentity()._B8(value);
			}
			else {
				base.SetStringSetting(name, value);
			}
		}
		/// <summary>
		/// The base reset runs before ResetState, so the data document and data settings are
		/// cleared last.
		/// </summary>
		protected internal override void ResetComponent() {
			base.ResetComponent();
			ResetState();
		}
		/// <summary>
		/// One TElXMLVerifier per extracted signature, in the same order as the result records.
		/// </summary>
		protected internal SBLists.ArrayList FVerifiers;
		/// <summary>
		/// Target for detached XML data. It is replaced with an empty document when the data is not
		/// XML.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument FDataDocument;
		protected internal string DataFilePath;
		protected internal System.IO.Stream DataStream;
		/// <summary>
		/// Either supplied by the caller or filled by LoadDataBytes. Filled bytes are dropped after
		/// detached resolution.
		/// </summary>
		protected internal byte[] DataBytes;
		protected internal string DataType;
		/// <summary>
		/// Prefix that marks a reference URI as detached. It is cut off before the ID lookup.
		/// </summary>
		protected internal string DetachedUri;
		protected internal string InsertBeforeElementName;
		protected internal string IdAttributeName;
		protected internal string IdAttributeNamespaceUri;

		/// <summary>
		/// Singleton factory, created in the static constructor, that creates
		/// SignatureVerifierComponent instances and reports their type.
		/// </summary>
		public class SignatureComponentRegistry : ComponentBase5.ComponentFactory {
			public static readonly SignatureComponentRegistry Instance;

			protected internal SignatureComponentRegistry() {
			}

			static SignatureComponentRegistry() {
				Instance = new SignatureComponentRegistry();
			}

			public override System.Type GetComponentType() {
				return typeof(SignatureVerifierComponent);
			}

			public override object CreateComponent(object owner, object nativeOwner) {
				return new SignatureVerifierComponent(owner, nativeOwner);
			}

			public override void RegisterInstance() { SignatureVerifierComponent.RegisterComponentType(this); }
			public override void UnregisterInstance() { SignatureVerifierComponent.UnregisterComponentType(this); }
		}

		/// <summary>
		/// Pairs the component with the signature element being extracted, so
		/// FindCounterSignatureOwnerId can search that component's verifiers.
		/// </summary>
		internal struct VerifierContext { 
			public SignatureVerifierComponent Owner;
			public SBXMLCore.TElXMLDOMElement Element;
		}

		/// <summary>
		/// Checks one signature again by id. An unknown id goes to _Dhb. OldBehavior is passed on
		/// as the resolveDetached flag. The operation never saves the document, and _hec is reset
		/// afterwards.
		/// </summary>
		[Operation("Revalidate")]
		public void Revalidate(string signatureId, bool OldBehavior) {
			_zYc = ApiHelper._4Ic();
			try {
				BeginOperation();
				try {
					int index = _R2B._boc(CertificateHelper._yxB(signatureId));
					if (index < 0) {
						CertificateHelper._Dhb();
					}
					ValidateVerifier(index, OldBehavior);
				}
				finally {
					_hec = _lF;
					EndOperation(false);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// The element path is resolved in FXMLDocument with _l9, and a missing element raises
		/// "Invalid value". EndOperation(false) means the document is never saved.
		/// </summary>
		[Operation("GetOuterXML")]
		public string GetOuterXML(string elementPath) {
			_zYc = ApiHelper._4Ic();
			SBXMLCore.TElXMLDOMElement element;
			string result = default(string);
			try {
				BeginOperation();
				try {
					element = XmlHelper.FindXMLElement(FXMLDocument, elementPath, _l9);
					if (element == null) {
						ApiHelper._fMA(1048580, "Invalid value");
					}
					result = SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
				}
				finally {
					EndOperation(false);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// Same lookup as GetOuterXML, but returns the element's inner markup. The document is
		/// never saved.
		/// </summary>
		[Operation("GetInnerXML")]
		public string GetInnerXML(string elementPath) {
			_zYc = ApiHelper._4Ic();
			SBXMLCore.TElXMLDOMElement element;
			string result = default(string);
			try {
				BeginOperation();
				try {
					element = XmlHelper.FindXMLElement(FXMLDocument, elementPath, _l9);
					if (element == null) {
						ApiHelper._fMA(1048580, "Invalid value");
					}
					result = SBXMLUtils.__Global.XMLStringToString(element.InnerXML);
				}
				finally {
					EndOperation(false);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// modified becomes true only after the edit succeeds, so a failed edit is not saved.
		/// Signatures are reloaded only when nested (_vtB &gt; 1). At depth 1 the following End
		/// saves, and the next operation reloads from the input.
		/// </summary>
		[Operation("SetInnerXML")]
		public void SetInnerXML(string elementPath, string NewValue) {
			_zYc = ApiHelper._4Ic();
			try {
				SBXMLCore.TElXMLDOMElement element;
				bool modified = false;
				BeginOperation();
				try {
					element = XmlHelper.FindXMLElement(FXMLDocument, elementPath, _l9);
					if (element == null) {
						ApiHelper._fMA(1048580, "Invalid value");
					}
					element.InnerXML = SBXMLUtils.__Global.StringToXMLString(NewValue);
					if (_vtB > 1) {
						LoadSignatures();
					}
					modified = true;
				}
				finally {
					EndOperation(modified);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// Returns the element's text converted with XMLStringToString, and never saves.
		/// </summary>
		[Operation("GetTextContent")]
		public string GetTextContent(string elementPath) {
			_zYc = ApiHelper._4Ic();
			SBXMLCore.TElXMLDOMElement element;
			string result = default(string);
			try {
				BeginOperation();
				try {
					element = XmlHelper.FindXMLElement(FXMLDocument, elementPath, _l9);
					if (element == null) {
						ApiHelper._fMA(1048580, "Invalid value");
					}
					result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
				}
				finally {
					EndOperation(false);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// Uses the same save-on-success and reload-when-nested rules as SetInnerXML.
		/// </summary>
		[Operation("SetTextContent")]
		public void SetTextContent(string elementPath, string NewValue) {
			_zYc = ApiHelper._4Ic();
			try {
				SBXMLCore.TElXMLDOMElement element;
				bool modified = false;
				BeginOperation();
				try {
					element = XmlHelper.FindXMLElement(FXMLDocument, elementPath, _l9);
					if (element == null) {
						ApiHelper._fMA(1048580, "Invalid value");
					}
					element.TextContent = SBXMLUtils.__Global.StringToXMLString(NewValue);
					if (_vtB > 1) {
						LoadSignatures();
					}
					modified = true;
				}
				finally {
					EndOperation(modified);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}
		
		/// <summary>
		/// Writes the data of the given reference of one signature through _kHB to the output file,
		/// the output stream or _XZA, and keeps the result in _zYc. The reference index must lie
		/// within the verifier's References.
		/// </summary>
		[Operation("GetSignedData")]
		public void GetSignedData(string signatureId, int referenceIndex) {
			_zYc = ApiHelper._4Ic();
			try {
				BeginOperation();
				try {
					SBXMLSig.TElXMLVerifier verifier;
					SBXMLSec.TElXMLReference reference;
					int index = _R2B._boc(CertificateHelper._yxB(signatureId));
					if (index < 0) {
						CertificateHelper._Dhb();
					}
					verifier = FVerifiers[index] as SBXMLSig.TElXMLVerifier;
					if ((referenceIndex < 0) || (referenceIndex >= (verifier).References.Count)) {
						ApiHelper._Iqc("Index out of bounds");
					}
					reference = (verifier).References[referenceIndex];
					_zYc = ErrorHandler2._kHB(reference.GetReferencedData(1), _pLB, _wVB, _XZA);
				}
				finally {
					_hec = _lF;
					EndOperation(false);
				}
			}
			catch(AbortException) { throw; }
			catch(Exception ex) {
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Read-only view of the result records, one per signature in document order.
		/// </summary>
		public XAdESSignatureList VerifierResults { get { return (GetVerifierResults()); } }
		
		public string DataFileName { get { return (GetDataFilePath()); } set { SetDataFilePath(value); } }
		
		public System.IO.Stream DataStreamSource { get { return (GetDataStream()); } set { SetDataStream(value); } }
		
		public byte[] DataContent { get { return (GetDataBytes()); } set { SetDataBytes(value); } }
		
		public int DataTypeCode { get { return (GetDataTypeCode()); } set { SetDataTypeCode(value); } }
		
		public string DetachedResourceUri { get { return (GetDetachedUri()); } set { SetDetachedUri(value); } }

		public override Components.ComponentDescriptor GetComponentIdentity() { return SignatureComponentRegistry.Instance; }

		/// <summary>
		/// Both methods forward to the factory held in ComponentBase5.ComponentFactory._gf.
		/// </summary>
		public static void RegisterComponentType(Components.ComponentDescriptor descriptor) { ((ComponentBase2.ComponentFactoryBase) ComponentBase5.ComponentFactory._gf).RegisterInstance(); }
		public static void UnregisterComponentType(Components.ComponentDescriptor descriptor) { ((ComponentBase2.ComponentFactoryBase) ComponentBase5.ComponentFactory._gf).UnregisterInstance(); }

		/// <summary>
		/// Scans each verifier that has a XAdES processor for a counter-signature matching the
		/// element. A match is either the same signature element, or a counter-signature with no
		/// Signature whose element is the element's parent. It returns the _68c id of the record at
		/// the first matching verifier's index, or "" when none matches.
		/// </summary>
		internal static string FindCounterSignatureOwnerId(ref VerifierContext context) {
			SBXMLSig.TElXMLVerifier verifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
			SBXMLAdES.TElXMLCounterSignatureList counterSignatures;
			SBXMLAdES.TElXMLCounterSignature counterSignature;
			bool found;
			string result = "";
			int verifierCount = context.Owner.FVerifiers.Count;
			for (int i = 0; i < verifierCount; i++) {
				verifier = context.Owner.FVerifiers[i] as SBXMLSig.TElXMLVerifier;
				if (verifier.XAdESProcessor != null) {
					found = false;
					xadesVerifier = (verifier).XAdESProcessor;
					counterSignatures = xadesVerifier.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CounterSignatures;
					int counterSignatureCount = counterSignatures.Count;
					for (int j = 0; j < counterSignatureCount; j++) {
						counterSignature = counterSignatures[j];
						if ((counterSignature.Signature == context.Element) || ((counterSignature.Signature == null) && (counterSignature.XMLElement == context.Element.ParentNode))) {
							found = true;
							break;
						}
					}
					if (found) {
						result = context.Owner.GetVerifierResults().GetSignature(i)._68c;
						break;
					}
				}
			}
			return (result);
		}
	}
}
