/*
 * Signs SOAP messages, either as WS-Security signatures (signatureType 1) or as SOAP-SEC
 * signatures (signatureType 2), using a certificate, an HMAC key, an external signing callback or
 * a two-step asynchronous flow. Every signing call goes through InternalSign, which loads the
 * input through LoadMessage, attaches a signature handler to the message and hooks that handler's
 * prepare, before-sign and after-sign events. It signs and then writes the result through
 * SaveMessage. During signing, the handler callbacks read shared state from the fields:
 * certStorage, currentHandler, formatter and the references list. Most configuration is set
 * through the public accessor methods, or by name through yW and K, and must be in place before a
 * signing call starts. The SignAsyncBegin and SignAsyncEnd pair passes a serialized async state
 * between the two calls, with the document reloaded from the input each time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SBUtils;
using SBStrUtils;
using SBStreams;
using SBDC;
using SBDCJSONEnc;
using SBDCXMLEnc;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBX509;
using SBXMLCore;
using SBXMLAdESIntf;
using SBXMLSec;
using SBXMLSig;
using SBXMLSOAP;
using SBXMLSOAPSecurity;
using SBXMLWSSCore;
using SBXMLUtils;
using SBDCSec;
using SBMessages;

namespace sbx200D {
	// #Region "SOAP_SIGNER"
	[rr("SOAPQuickSigner", 921, "")]
	public class dQg : rL {
		// #Region "SOAP_SIGNER_PROPERTRIES"
		protected dQa owner;
		/// <summary>
		/// Parsed DOM of the input, filled by LoadMessage and written back by SaveMessage; message
		/// is built from it, so both must refer to the same load.
		/// </summary>
		protected TElXMLDOMDocument document;
		protected TElXMLSOAPMessage message;
		/// <summary>
		/// Handler created by the current InternalSign run; HandleResolveReference and
		/// HandleBeforeSign read it from inside handler events, and uC only clears it rather than
		/// releasing it.
		/// </summary>
		protected TElXMLSOAPBaseSignatureHandler currentHandler;
		protected string inputFile;
		protected string outputFile;
		/// <summary>
		/// Input may come from inputFile, inputStream or inputBytes; InternalSign and BX check that
		/// a file name and a stream are not both given.
		/// </summary>
		protected Stream inputStream;
		protected Stream outputStream;
		/// <summary>
		/// Used only when no input stream is set; LoadMessage wraps it in a temporary stream that
		/// it releases afterwards.
		/// </summary>
		protected byte[] inputBytes;
		/// <summary>
		/// Filled only when output goes to neither a file nor a caller stream; InternalSign resets
		/// it before each run.
		/// </summary>
		protected byte[] outputBytes;
		protected string encoding;
		/// <summary>
		/// namespaces is the owned prefix map passed to reference resolution; namespacesValue is
		/// what the getter returns, either the same object or null after it is cleared through g.
		/// </summary>
		protected yP namespaces;
		protected yP namespacesValue;
		/// <summary>
		/// 1 selects the WS-Security handler, 2 the SOAP-SEC handler, and 0 is reported by
		/// InternalSign as "No signature type is specified".
		/// </summary>
		protected int signatureType;
		protected TSBXMLWSSEmbedCertificate embedCertificate;
		protected IZ signingCertificate;
		/// <summary>
		/// Same owned-object and public-view pairing as namespaces and namespacesValue; N copies
		/// into signingChain rather than keeping the caller's object.
		/// </summary>
		protected SQ signingChain;
		protected SQ signingChainValue;
		/// <summary>
		/// Created fresh in every InternalSign run and released in its finally block, so it is
		/// valid only while signing; HandlePrepareSignature reads it to choose the signature
		/// method.
		/// </summary>
		protected TElCustomCertStorage certStorage;
		protected ya references;
		/// <summary>
		/// Reference definitions added through AddReference, AddDataReference and AddBodyReference;
		/// an empty list makes InternalSign sign only the envelope Body.
		/// </summary>
		protected ya referencesValue;
		protected short canonicalizationMethod;
		protected string inclusiveNamespacesPrefixList;
		protected string hashAlgorithm;
		protected byte[] hmacKey;
		/// <summary>
		/// -1 means unset; HandleBeforeSign writes HMACOutputLength only when this is 0 or more.
		/// </summary>
		protected int hmacOutputLength;
		protected bool useHMACSigning;
		protected bool usePSS;
		protected string asyncDocumentID;
		/// <summary>
		/// Index into the message's security headers; a negative or out-of-range value leaves the
		/// WSS handler's own choice of header in place.
		/// </summary>
		protected int securityHeaderIndex;
		protected bool includeKey;
		protected bool includeKeyValue;
		protected short keyInfoDetails;
		protected string keyName;
		protected string signatureID;
		protected string signedInfoID;
		protected string signatureValueID;
		protected string keyInfoID;
		protected string keyInfoCustomXML;
		protected string prependCustomXML;
		protected string binarySecurityTokenID;
		protected string securityTokenReferenceID;
		protected string signaturePrefix;
		/// <summary>
		/// Formatting helper shared by the format callbacks; HandleBeforeSign gives it the parent
		/// node that the new signature is inserted under.
		/// </summary>
		protected yg formatter;
		protected string tempPath;
		protected Zd externalCrypto;
		/// <summary>
		/// Set at the start of every InternalSign run; when it is true, HandlePrepareSignature
		/// routes signing through HandleRemoteSign.
		/// </summary>
		protected bool externalSigning;

		/// <summary>
		/// Passes the value by reference through TP.d and returns whatever that leaves in the
		/// variable, so callers assign the result back, as in certStorage = Release(certStorage).
		/// </summary>
		private static T Release<T>(T value) {
			object obj = value;
			TP.d(ref obj);
			return (T) obj;
		}

		/// <summary>
		/// Keeps the owner only when it is a dQa; otherwise owner stays null, and then ExternalSign
		/// returns TP.r() and the format and resolve callbacks skip their owner events.
		/// </summary>
		protected virtual void uG(object source) {
			if (source is dQa) owner = (dQa) source;
		}

		protected yK NewReference() {
			yK reference = new yK();
			reference.Xp(hashAlgorithm);

			if (signatureType == 2) reference.I = (byte) 1;
			else if (signatureType == 1) reference.I = (byte) 3;

			return reference;
		}

		/// <summary>
		/// Type 1 gets the WS-Security handler; every other value, including 2, gets the SOAP-SEC
		/// handler, because InternalSign has already reported type 0 before this runs.
		/// </summary>
		protected TElXMLSOAPBaseSignatureHandler CreateSignatureHandler() {
			TElXMLSOAPBaseSignatureHandler handler;
			if (signatureType == 1) {
				TElXMLWSSSignatureHandler wssHandler = new TElXMLWSSSignatureHandler(null);
				handler = wssHandler;
			} else {
				TElXMLSOAPSignatureHandler soapHandler = new TElXMLSOAPSignatureHandler(null);
				handler = soapHandler;
			}

			handler.KeyName = keyName;
			return handler;
		}

		/// <summary>
		/// Overridable hook that supplies the XAdES processor given to the handler; null here means
		/// no XAdES processing.
		/// </summary>
		protected virtual TElXAdESSigner BC() => null;

		/// <summary>
		/// Hooks uI, ue, uZ and OL are called with the signer at fixed points: ue at the end of
		/// preparation, uI first in HandleBeforeSign, uZ last in HandleBeforeSign, and OL after
		/// signing.
		/// </summary>
		protected virtual void uI(TElXMLSigner signer) {
		}

		protected virtual void ue(TElXMLSigner signer) {
		}

		protected virtual void uZ(TElXMLSigner signer) {
		}

		protected virtual void OL(TElXMLSigner signer) {
		}

		/// <summary>
		/// Called in InternalSign's finally block after certStorage is released, whether or not
		/// signing succeeded.
		/// </summary>
		protected virtual void Bm() {
		}

		// #EndRegion "SOAP_SIGNER_PROPERTRIES"
		// #Region "FUNCTIONS"
		protected void LoadMessage() {
			// Chooses the file branch when TP.X(inputFile) is false, and otherwise loads from
			// inputStream or from a stream over inputBytes. The document is loaded first and the
			// SOAP message is then built from it, with an event between the two steps.
			dQg self = this;
			try {
				if (!TP.X(inputFile)) {
					document.LoadFromFile(inputFile, encoding, true);
					self.c(0, "SOAPSigner.AfterLoadDocument.XMLDocument", document);
					message.LoadFromXML(document);
				} else {
					Stream stream;
					if (inputStream == null) stream = rw.X(inputBytes);
					else stream = inputStream;
					try {
						document.LoadFromStream(stream, encoding, true);
						self.c(0, "SOAPSigner.AfterLoadDocument.XMLDocument", document);
						message.LoadFromXML(document);
					} finally {
						// Only a stream created here is released; a caller-supplied inputStream is
						// left open for its owner.
						if (stream != null && stream != inputStream) Release(stream);
					}
				}

				self.c(0, "SOAPSigner.AfterLoadMessage.SOAPMessage", message);
			} catch (Exception ex) {
				rw.H(ex, "Failed to load the message");
			}
		}

		/// <summary>
		/// Raises the two before-save events, then writes the document to outputFile, to
		/// outputStream, or to a temporary memory stream whose bytes become outputBytes.
		/// </summary>
		protected void SaveMessage() {
			dQg self = this;
			try {
				self.c(0, "SOAPSigner.BeforeSaveMessage.SOAPMessage", message);
				self.c(0, "SOAPSigner.BeforeSaveDocument.XMLDocument", document);
				if (!TP.X(outputFile)) document.SaveToFile(outputFile, 0, encoding);
				else {
					Stream stream;
					if (outputStream == null) stream = new MemoryStream();
					else stream = outputStream;
					try {
						document.SaveToStream(stream, 0, encoding);
						// Bytes are captured only for the internal memory stream; when a caller
						// stream is used, outputBytes keeps the value set by InternalSign.
						if (outputStream == null) outputBytes = rw.U(stream);
					} finally {
						if (stream != outputStream) Release(stream);
					}
				}
			} catch (Exception ex) {
				rw.H(ex, "Failed to save the message");
			}
		}

		/// <summary>
		/// Core of Sign, SignExternal and SignAsyncBegin. It validates the inputs, loads the
		/// message, builds and hooks the handler, adds references and certificates, and then signs
		/// (or starts an async sign) before saving. It returns the async state only in asynchronous
		/// mode; otherwise state stays null.
		/// </summary>
		protected TElDCAsyncState InternalSign(bool external, bool asynchronous) {
			dQg self = this;
			TElDCAsyncState state = null;
			currentHandler = null;
			externalSigning = external;
			// These checks run before any loading; they compare inputFile, inputStream and
			// inputBytes, so a non-empty inputBytes is enough input when neither a file nor a
			// stream is given.
			if (TP.X(inputFile) && inputStream == null && (inputBytes == null ? 0 : inputBytes.Length) == 0) TP.d(1048578, "Neither input filename nor an input stream have been provided");
			if (!TP.X(inputFile) && inputStream != null) TP.d(1048578, "Either input filename or input stream should be specified, but not both");
			if (!TP.X(inputFile) && !File.Exists(inputFile)) TP.d(33554433, "The input file does not exist");
			if (!TP.X(outputFile) && outputStream != null) TP.d(1048578, "Either output filename or output stream should be specified, but not both");
			if (signatureType == 0) TP.d(1048578, "No signature type is specified");
			// The certificate and private-key checks are skipped for external, asynchronous and
			// HMAC signing, since none of these uses a local private key from signingCertificate.
			if (!(external || asynchronous) && !useHMACSigning) {
				if (signingCertificate == null || signingCertificate.K == null) TP.d(1048578, "No signing certificate is provided");
				if (!signingCertificate.K.PrivateKeyExists) TP.d(1048581, "The certificate does not have an associated private key");
			}

			outputBytes = TP.r();
			self.LoadMessage();
			// currentHandler must be set before Sign is called, because HandleResolveReference and
			// HandleBeforeSign read it from inside the handler's events.
			TElXMLSOAPBaseSignatureHandler handler = self.CreateSignatureHandler();
			currentHandler = handler;
			certStorage = new TElMemoryCertStorage(null);
			try {
				// The signature is added before the events are hooked; the prepare, before-sign
				// and after-sign events fire later, from the Sign or InitiateAsyncSign calls
				// below.
				message.AddSignature(handler, true);
				handler.OnPrepareSignature += new TSBXMLSOAPPrepareSignatureEvent(HandlePrepareSignature);
				handler.OnBeforeSign += new TSBXMLSOAPBeforeSignEvent(HandleBeforeSign);
				handler.OnAfterSign += new TSBXMLSOAPAfterSignEvent(HandleAfterSign);
				// The chosen header is applied only for a WSS handler with securityHeaderIndex
				// inside 0 to SecurityHeaderCount-1; the default of -1 skips this.
				if (handler is TElXMLWSSSignatureHandler && !(securityHeaderIndex < 0) && securityHeaderIndex < message.SecurityHeaderCount) (handler as TElXMLWSSSignatureHandler).SecurityHeader = message.get_SecurityHeaders(securityHeaderIndex);
				string idNamespaceURI;
				// With user references, each one is resolved against the document using the WSS
				// utility namespace for type 1 or the SOAP-SEC namespace otherwise; with none, the
				// Body alone is referenced.
				if (references.get_Count() > 0) {
					if (signatureType == 1) idNamespaceURI = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
					else idNamespaceURI = "http://schemas.xmlsoap.org/soap/security/2000-12";
					// A temporary soap_cur_ver prefix is mapped to the loaded envelope's
					// namespace, so XPaths such as the one used by AddBodyReference resolve
					// against whichever SOAP version the message uses.
					namespaces.s(new yw("soap_cur_ver", message.Envelope.NamespaceURI));
					try {
						yy.B(references, handler.References, document, TP.r(), namespaces, "", idNamespaceURI, "");
					} finally {
						// In finally, the last entry of namespaces is removed, so the caller's
						// prefix map does not keep soap_cur_ver after resolution.
						namespaces.RemoveAt(namespaces.get_Count() - 1);
					}
				} else handler.AddReference(message.Envelope.Body, true);
				// The signing certificate goes into the storage first, so index 0 is the signer,
				// and the chain follows through SS.F.
				if (signingCertificate != null && signingCertificate.K != null) certStorage.Add(signingCertificate.K, true);
				SS.F(signingChain, certStorage, false);
				handler.OwnXAdESProcessor = true;
				handler.XAdESProcessor = BC();
				self.c(0, "SOAPSigner.BeforeSign.SignatureHandler", handler);
				try {
					// The async path only supports the method for which externalCrypto.WR()
					// returns 0. Any other value is reported as unsupported before parameters are
					// built.
					if (asynchronous) {
						TSBDCAsyncSignMethod signMethod = TSBDCAsyncSignMethod.asmPKCS1;
						if (externalCrypto.WR() == 0) signMethod = TSBDCAsyncSignMethod.asmPKCS1;
						else TP.d(1048578, "Unsupported async sign method");
						TElDCClientPSKRequestSignatureHandler pskHandler = new TElDCClientPSKRequestSignatureHandler();
						try {
							TElDCParameters parameters = new TElDCParameters();
							try {
								// The extra parameter is added only when externalCrypto.djk is
								// non-empty, with both key and value sent as UTF-8.
								if ((externalCrypto.djk ?? "").Length > 0) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.djk), 0);
								pskHandler.KeyID = externalCrypto.q();
								pskHandler.KeySecret = externalCrypto.k();
								parameters.AsyncSignMethod = signMethod;
								parameters.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
								parameters.SecurityParameters.SignatureHandler = pskHandler;
								parameters.SecurityParameters.UseAuthenticatedRequests = true;
								parameters.SecurityParameters.HashAlgorithm = externalCrypto.djh;
								parameters.PublicKeyAlgorithm = externalCrypto.x;
								parameters.DocumentID = asyncDocumentID;
								// With exactly one certificate in storage, the token is X509v3
								// with that certificate; with several, the whole storage is sent
								// as a PKCS7 token. For example, a signer plus two chain
								// certificates gives Count 3 and therefore PKCS7.
								if (signatureType == 1) {
									if (certStorage.Count == 1) state = (handler as TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, certStorage[0], embedCertificate, TSBXMLWSSETokenType.X509v3, binarySecurityTokenID, SBStrUtils.__Global.StrToUTF8(externalCrypto.WW()));
									else state = (handler as TElXMLWSSSignatureHandler).InitiateAsyncSign(parameters, certStorage, embedCertificate, TSBXMLWSSETokenType.PKCS7, binarySecurityTokenID, SBStrUtils.__Global.StrToUTF8(externalCrypto.WW()));
								} else state = (handler as TElXMLSOAPSignatureHandler).InitiateAsyncSign(parameters, certStorage, includeKey, includeKeyValue, keyInfoDetails, SBStrUtils.__Global.StrToUTF8(externalCrypto.WW()));
							} finally {
								Release(parameters);
							}
						} finally {
							Release(pskHandler);
						}
					} else if (signatureType == 1) {
						// The HMAC key is cloned into the key data, so releasing keyData
						// afterwards does not touch hmacKey.
						if (useHMACSigning) {
							TElXMLKeyInfoHMACData keyData = new TElXMLKeyInfoHMACData(true);
							try {
								keyData.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
								(handler as TElXMLWSSSignatureHandler).Sign(keyData, (short) 3, false);
							} finally {
								Release(keyData);
							}
						} else if (certStorage.Count == 1) (handler as TElXMLWSSSignatureHandler).Sign(certStorage[0], embedCertificate, TSBXMLWSSETokenType.X509v3, binarySecurityTokenID);
						else (handler as TElXMLWSSSignatureHandler).Sign(certStorage, embedCertificate, TSBXMLWSSETokenType.PKCS7, binarySecurityTokenID);
					} else (handler as TElXMLSOAPSignatureHandler).Sign(certStorage, includeKey, includeKeyValue, keyInfoDetails);
				} catch (Exception ex) {
					rw.H(ex, "Failed to sign the message");
				}
			} finally {
				// certStorage is released here, after all handler events have run, so
				// HandlePrepareSignature always sees the populated storage.
				certStorage = Release(certStorage);
				Bm();
			}

			// The message is saved even if the sign step reported a failure through rw.H, provided
			// execution reaches this line.
			self.SaveMessage();
			return state;
		}

		/// <summary>
		/// Event adapter for remote signing: the signer is passed on only when the sender is a
		/// TElXMLSigner, and otherwise null, which makes ExternalSign skip the hash and scheme
		/// parameters.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] data, ref byte[] signature) {
			dQg self = this;
			TElXMLSigner signer;
			if (sender is TElXMLSigner) signer = sender as TElXMLSigner;
			else signer = null;
			signature = self.ExternalSign(signer, data);
		}

		/// <summary>
		/// The formatter adjusts the text first, then the owner may replace it. The text goes out
		/// in an array built by TP.Xc and is read back with TP.XU.
		/// </summary>
		protected void HandleFormatText(object sender, ref string text, short textType, int level, string path) {
			formatter.F(ref text, textType, level, path);
			if (owner != null) {
				string[] textRef = TP.Xc(text);
				owner.FireFormatText(textRef, textType, level, path);
				text = TP.XU(textRef);
			}
		}

		/// <summary>
		/// For the top-level Signature element, custom KeyInfo XML and prepended nodes are added
		/// before normal formatting. After formatting and the owner's event, whitespace is placed
		/// inside the parent that the formatter tracks.
		/// </summary>
		protected void HandleFormatElement(object sender, TElXMLDOMElement element, int level, string path, ref string startTagWhitespace, ref string endTagWhitespace) {
			if (level == 1 && element.LocalName == "Signature") {
				if (!TP.X(keyInfoCustomXML)) yy.yh(element, keyInfoCustomXML);
				// Prepended nodes go into the element returned by formatter.F(), which is the
				// parent node set in HandleBeforeSign, and only when that is an element.
				if (!TP.X(prependCustomXML) && formatter.F() is TElXMLDOMElement) {
					TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(prependCustomXML, element.OwnerDocument);
					if (nodes != null) {
						TElXMLDOMNode node;
						// NodeType 3 is a DOM text node. When the parent's last child is a text
						// node that passes the TP.X(TP.w(...)) check, the nodes are inserted
						// before it so that node stays last; otherwise they are appended.
						if (formatter.F().LastChild != null && formatter.F().LastChild.NodeType == 3 && TP.X(TP.w(formatter.F().LastChild.NodeValue))) {
							node = nodes.GetFirstNode();
							while (node != null) {
								// Each parsed node is deep-cloned before insertion, so the parsed
								// list can be walked with GetNextNode while the document changes.
								formatter.F().InsertBefore(node.CloneNode(true), formatter.F().LastChild);
								node = nodes.GetNextNode(node);
							}
						} else {
							node = nodes.GetFirstNode();
							while (node != null) {
								formatter.F().AppendChild(node.CloneNode(true));
								node = nodes.GetNextNode(node);
							}
						}
					}
				}
			}

			formatter.A(element, level, path, ref startTagWhitespace, ref endTagWhitespace);
			if (owner != null) {
				string[] startRef = TP.Xc(startTagWhitespace);
				string[] endRef = TP.Xc(endTagWhitespace);
				// The owner can rewrite both whitespace strings; the element is passed as the
				// string built by yy.jf(element).
				owner.FireFormatElement(startRef, endRef, level, path, yy.jf(element));
				startTagWhitespace = TP.XU(startRef);
				endTagWhitespace = TP.XU(endRef);
			}

			// For the top-level element, the start-tag whitespace is also written into the parent,
			// when formatter.l(true) agrees, so the inserted signature is indented like its
			// siblings.
			if (level == 1 && (startTagWhitespace ?? "").Length > 0 && formatter.l(true) && formatter.F() is TElXMLDOMElement) {
				// Same rule as for prepended nodes: insert before a trailing text node that passes
				// the check; otherwise append the whitespace followed by a newline and
				// formatter.t(0).
				if (formatter.F().LastChild != null && formatter.F().LastChild.NodeType == 3 && TP.X(TP.w(formatter.F().LastChild.NodeValue))) SBXMLUtils.__Global.InsertTextBeforeXMLElement(startTagWhitespace, formatter.F() as TElXMLDOMElement, formatter.F().LastChild);
				else {
					SBXMLUtils.__Global.AddTextToXMLElement(startTagWhitespace, formatter.F() as TElXMLDOMElement);
					SBXMLUtils.__Global.AddTextToXMLElement("\n" + formatter.t(0), formatter.F() as TElXMLDOMElement);
				}
			}
		}

		/// <summary>
		/// Maps the library's reference object back to the user's definition by position. It finds
		/// the reference's index in currentHandler.References by identity and reads entry i of
		/// references. For example, the second handler reference uses references.t(1).
		/// </summary>
		protected void HandleResolveReference(object sender, string uri, TElXMLReference reference) {
			if (currentHandler == null) return;
			int index = -1;
			int count = currentHandler.References.Count;
			for (int i = 0; i < count; i++) {
				if (currentHandler.References[i] == reference) {
					index = i;
					break;
				}
			}

			// A reference with no matching entry, such as the Body reference added when references
			// is empty, leaves the library's own resolution in place.
			if (index < 0 || index >= references.get_Count()) return;
			if (owner != null) owner.FireResolveReference(uri, index);
			// The count is checked again after FireResolveReference, so t(index) is not read past
			// the end if the list changed during the event.
			if (index >= references.get_Count()) return;
			yK entry = references.t(index);
			// One branch points URINode at the element found by yy.U and, if that element has no
			// id per GetElementId, gives it entry.QO(). The other branch copies entry.Qc() into
			// URIData when it is non-empty.
			if (!TP.X(entry.QP())) {
				TElXMLDOMElement target = yy.U(document, entry.QP(), namespaces);
				if (target != null) {
					reference.URINode = target;
					if (!TP.X(entry.QO()) && TP.X(SBXMLUtils.__Global.GetElementId(target))) SBXMLUtils.__Global.SetElementId(target, entry.QO());
				}
			} else {
				byte[] data = entry.Qc();
				if ((data == null ? 0 : data.Length) > 0) reference.URIData = SBUtils.__Global.CloneArray(entry.Qc());
			}
		}

		/// <summary>
		/// Sets up the signer just before signing. HMAC uses method type 1 with a MAC method
		/// derived from hashAlgorithm; otherwise type 0 uses a method chosen by yy.Q from
		/// certStorage and the usePSS flag.
		/// </summary>
		protected void HandlePrepareSignature(object sender, TElXMLSigner signer) {
			dQg self = this;
			if (useHMACSigning) {
				signer.SignatureMethodType = 1;
				signer.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(hashAlgorithm)));
			} else {
				signer.SignatureMethodType = 0;
				signer.SignatureMethod = yy.Q(certStorage, ZQ.HX(hashAlgorithm), usePSS, false);
			}

			signer.CanonicalizationMethod = canonicalizationMethod;
			// The inclusive prefix list is passed only for canonicalization values 3 and 4; any
			// other method ignores inclusiveNamespacesPrefixList.
			if (canonicalizationMethod == 3 || canonicalizationMethod == 4) signer.InclusiveNamespacesPrefixList = inclusiveNamespacesPrefixList;
			signer.OnFormatText += new TSBXMLFormatTextEvent(HandleFormatText);
			signer.OnFormatElement += new TSBXMLFormatElementEvent(HandleFormatElement);
			signer.OnResolveReference += new TSBXMLResolveReferenceEvent(HandleResolveReference);
			if (externalSigning) {
				// External signing supports only the case where xk().WR() returns 0, mapped to
				// PKCS1 remote signatures; the remote sign event then supplies the signature
				// value.
				if (self.xk().WR() == 0) signer.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstPKCS1;
				else TP.d(1048578, "Unsupported async sign method");
				signer.RemoteSigningParams.ExternalHashCalculation = externalCrypto.Wi();
				signer.OnRemoteSign += new TSBXMLRemoteSignEvent(HandleRemoteSign);
			}

			ue(signer);
		}

		/// <summary>
		/// Applies the configured ids and prefix to the signature objects, then picks the parent
		/// node the formatter uses. The signatureID, when set, is also used as the XAdES
		/// QualifyingProperties target in the form "#" plus the id.
		/// </summary>
		protected void HandleBeforeSign(object sender, TElXMLSigner signer) {
			uI(signer);
			signer.Signature.SignaturePrefix = yy.jl(signaturePrefix);
			if (!TP.X(signatureID)) {
				signer.Signature.ID = signatureID;
				if (signer.XAdESProcessor != null && signer.XAdESProcessor.QualifyingProperties != null) signer.XAdESProcessor.QualifyingProperties.Target = "#" + signatureID;
			}

			if (!TP.X(signedInfoID)) signer.Signature.SignedInfo.ID = signedInfoID;
			if (!TP.X(signatureValueID)) signer.Signature.SignatureValue.ID = signatureValueID;
			if (!TP.X(keyInfoID)) signer.Signature.KeyInfo.ID = keyInfoID;
			// Only the first SecurityTokenReference found in KeyInfo receives
			// securityTokenReferenceID, and the loop stops there.
			if (!TP.X(securityTokenReferenceID)) {
				int count = signer.Signature.KeyInfo.Count;
				for (int i = 0; i < count; i++) {
					if (signer.Signature.KeyInfo[i] is TElXMLWSSESecurityTokenReference) {
						(signer.Signature.KeyInfo[i] as TElXMLWSSESecurityTokenReference).ID = securityTokenReferenceID;
						break;
					}
				}
			}

			if (useHMACSigning && hmacOutputLength >= 0) signer.Signature.SignedInfo.SignatureMethod.HMACOutputLength = hmacOutputLength;
			TElXMLDOMNode parentNode = null;
			// For WSS, the parent is the selected security header's element. For SOAP-SEC, the
			// header's children are scanned from last to first for a Signature element in the
			// SOAP-SEC namespace, and parentNode stays null if none is found.
			if (currentHandler is TElXMLWSSSignatureHandler) {
				if ((currentHandler as TElXMLWSSSignatureHandler).SecurityHeader != null) parentNode = (currentHandler as TElXMLWSSSignatureHandler).SecurityHeader.XMLElement;
			} else if (currentHandler is TElXMLSOAPSignatureHandler) {
				parentNode = message.Envelope.Header.XMLElement;
				if (parentNode != null) {
					parentNode = parentNode.LastChild;
					while (parentNode != null) {
						if (parentNode.NodeType == 1 && parentNode.LocalName == "Signature" && parentNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12") break;
						parentNode = parentNode.PreviousSibling;
					}
				}
			}

			// Must run before signing, because HandleFormatElement reads the parent back through
			// formatter.F().
			formatter.F(parentNode, null);
			uZ(signer);
		}

		protected void HandleAfterSign(object sender, TElXMLSigner signer) => OL(signer);

		/// <summary>
		/// Builds the request for the owner's ExternalSign event and decodes its reply. With no
		/// owner, or on any exception, it returns TP.r() instead of a signature.
		/// </summary>
		protected byte[] ExternalSign(TElXMLSigner signer, byte[] data) {
			byte[] result;
			if (owner == null) {
				result = TP.r();
				return result;
			}

			try {
				string pars = "";
				string hashAlg = "";
				TElX509Certificate certificate;
				TElXMLKeyInfoX509Data x509Data;
				int certIndex;
				if (signer != null) {
					hashAlg = hashAlgorithm;
					// With ExternalHashCalculation true, pars starts as "InputIsHash=0", and
					// otherwise as "InputIsHash=1". A PKCS1-type request without PSS then becomes,
					// for example, "InputIsHash=1;Scheme=PKCS1".
					if (signer.RemoteSigningParams.ExternalHashCalculation) pars = "InputIsHash=0";
					else pars = "InputIsHash=1";
					if (signer.RemoteSigningParams.SignatureType == TSBRemoteSignatureType.rstPKCS1) {
						if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod)) {
							pars += ";Scheme=PSS";
							certificate = null;
							if (signer.KeyData is TElXMLKeyInfoX509Data) {
								x509Data = signer.KeyData as TElXMLKeyInfoX509Data;
								// CertificateIndex is used only when it is above 0; otherwise
								// index 0 is used. The certificate is taken only if the storage
								// holds that index, so a short storage passes null to ZQ.Hu.
								if (signer.RemoteSigningParams.CertificateIndex > 0) certIndex = signer.RemoteSigningParams.CertificateIndex;
								else certIndex = 0;
								if (!(certIndex < 0 || x509Data.CertStorage == null) && x509Data.CertStorage.Count > certIndex) certificate = x509Data.CertStorage[certIndex];
							}

							pars += ZQ.Hu(certificate);
						} else pars += ";Scheme=PKCS1";
					}
				}

				string dataText;
				// For externalCrypto.We() values 3 and 4, outgoing data is wrapped through ZQ.o
				// and the reply is unwrapped through ZQ.E; other values pass the TP.I form through
				// directly.
				if (externalCrypto.We() == 3 || externalCrypto.We() == 4) dataText = ZQ.o(externalCrypto, "", hashAlg, pars, TP.I(data, 0, data == null ? 0 : data.Length));
				else dataText = TP.I(data, 0, data == null ? 0 : data.Length);
				string[] signedRef = TP.Xc("");
				owner.FireExternalSign("", hashAlg, pars, dataText, signedRef);
				if (externalCrypto.We() == 3 || externalCrypto.We() == 4) result = TP.Xa(ZQ.E(externalCrypto, TP.XU(signedRef)));
				else result = TP.Xa(TP.XU(signedRef));
			} catch (Exception) {
				result = TP.r();
			}

			return result;
		}

		// #EndRegion "FUNCTIONS"
		// #Region "METHODS AND PROPERTIES"
		public string i() => inputFile;

		/// <summary>
		/// File, stream and byte accessors only store values; the mutual-exclusion rules are
		/// enforced later, in InternalSign and BX.
		/// </summary>
		public void o(string value) => inputFile = value;

		public string N() => outputFile;

		public void t(string value) => outputFile = value;

		public Stream a() => inputStream;

		public void w(Stream value) => inputStream = value;

		public Stream k() => outputStream;

		public void M(Stream value) => outputStream = value;

		public byte[] d() => inputBytes;

		/// <summary>
		/// Input bytes are stored as the result of TP.Xr(value), not as the caller's array
		/// reference.
		/// </summary>
		public void r(byte[] value) => inputBytes = TP.Xr(value);

		public byte[] s() => outputBytes;

		public string c() => encoding;

		public void E(string value) => encoding = value;

		public yP H() => namespacesValue;

		/// <summary>
		/// A non-null value is copied into the owned namespaces map through yR, and namespacesValue
		/// then points at that map; null clears the map and makes the getter return null.
		/// </summary>
		public void g(yP value) {
			if (value != namespacesValue) {
				if (value != null) {
					namespaces.yR(value);
					namespacesValue = namespaces;
				} else {
					namespaces.Clear();
					namespacesValue = null;
				}
			}
		}

		public int E() => signatureType;

		/// <summary>
		/// Setting type 1 or 2 also resets canonicalizationMethod, to 3 and 1 respectively, so the
		/// signature type must be set before R or v, or the chosen method is overwritten. Any other
		/// value stores 0 and leaves the method unchanged. Repeating the current type changes
		/// nothing.
		/// </summary>
		public void X( [TQ("SOAPSignatureType")] int value) {
			if (signatureType == value) return;
			if (value == 1) {
				canonicalizationMethod = 3;
				signatureType = value;
			} else if (value == 2) {
				canonicalizationMethod = 1;
				signatureType = value;
			} else signatureType = 0;
		}

		/// <summary>
		/// Maps the embed mode to 0 to 4 in declaration order; any unlisted value reads as 1, which
		/// matches the setter's default.
		/// </summary>
		public int U() {
			switch ((int) embedCertificate) {
				case (int) TSBXMLWSSEmbedCertificate.InSignature:
					return 0;
				case (int) TSBXMLWSSEmbedCertificate.InBinarySecurityToken:
					return 1;
				case (int) TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken:
					return 2;
				case (int) TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature:
					return 3;
				case (int) TSBXMLWSSEmbedCertificate.None:
					return 4;
				default:
					return 1;
			}
		}

		/// <summary>
		/// Inverse of U: 0 to 4 select the five modes, and any other number falls back to
		/// InBinarySecurityToken.
		/// </summary>
		public void H( [TQ("WSSEmbedCertificateMethod")] int value) {
			switch (value) {
				case 0:
					embedCertificate = TSBXMLWSSEmbedCertificate.InSignature;
					break;
				case 1:
					embedCertificate = TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
					break;
				case 2:
					embedCertificate = TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
					break;
				case 3:
					embedCertificate = TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
					break;
				case 4:
					embedCertificate = TSBXMLWSSEmbedCertificate.None;
					break;
				default:
					embedCertificate = TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
					break;
			}
		}

		public IZ q() => signingCertificate;

		/// <summary>
		/// The previous certificate is released first. A non-null value is cloned into a new
		/// holder, so later changes to the caller's object do not affect signing.
		/// </summary>
		public void J(IZ value) {
			signingCertificate = Release(signingCertificate);
			if (value != null) {
				signingCertificate = new IZ();
				value.K.Clone(signingCertificate.K, true);
			}
		}

		public SQ o() => signingChainValue;

		/// <summary>
		/// Same copy-in pattern as g: the chain is copied into the owned signingChain, and null
		/// clears it and makes the getter return null.
		/// </summary>
		public void N(SQ value) {
			if (value != signingChainValue) {
				if (value != null) {
					signingChain.yR(value);
					signingChainValue = signingChain;
				} else {
					signingChain.Clear();
					signingChainValue = null;
				}
			}
		}

		/// <summary>
		/// The stored canonicalization code is converted through yy.q on read and through yy.b on
		/// write, so the public number and the stored short may differ.
		/// </summary>
		public int J() => yy.q(canonicalizationMethod);

		public void v( [TQ("XMLCanonicalizationMethod")] int value) => canonicalizationMethod = yy.b(value);

		public string z() => hashAlgorithm;

		/// <summary>
		/// A value that passes TP.X becomes "SHA256". Any other value is checked by converting it
		/// to a digest method, and only then stored as given; a conversion exception is reported as
		/// an unsupported hash algorithm.
		/// </summary>
		public void z(string value) {
			try {
				if (TP.X(value)) hashAlgorithm = "SHA256";
				else {
					SBXMLSec.__Global.HashAlgorithmToDigestMethod(ZQ.HX(value));
					hashAlgorithm = value;
				}
			} catch (Exception) {
				TP.d(1048580, "Unsupported hash algorithm");
			}
		}

		/// <summary>
		/// These protected properties only forward to the public accessor methods below; yW and K
		/// use them when reading and writing settings by name.
		/// </summary>
		[TX]
		protected bool IncludeKey {
			get {
				dQg self = this;
				return self.bx();
			}
			set {
				dQg self = this;
				self.Bt(value);
			}
		}

		[TX]
		protected bool IncludeKeyValue {
			get {
				dQg self = this;
				return self.bM();
			}
			set {
				dQg self = this;
				self.BD(value);
			}
		}

		[TX]
		protected string KeyInfoDetails {
			get {
				dQg self = this;
				return self.bL();
			}
			set {
				dQg self = this;
				self.Bu(value);
			}
		}

		[TX]
		protected string KeyName {
			get {
				dQg self = this;
				return self.bR();
			}
			set {
				dQg self = this;
				self.BS(value);
			}
		}

		[TX]
		protected string SignatureID {
			get {
				dQg self = this;
				return self.bY();
			}
			set {
				dQg self = this;
				self.Bw(value);
			}
		}

		[TX]
		protected string SignedInfoID {
			get {
				dQg self = this;
				return self.bi();
			}
			set {
				dQg self = this;
				self.BL(value);
			}
		}

		[TX]
		protected string SignatureValueID {
			get {
				dQg self = this;
				return self.bf();
			}
			set {
				dQg self = this;
				self.BM(value);
			}
		}

		[TX]
		protected string KeyInfoID {
			get {
				dQg self = this;
				return self.bp();
			}
			set {
				dQg self = this;
				self.BK(value);
			}
		}

		[TX]
		protected string SignaturePrefix {
			get {
				dQg self = this;
				return self.bN();
			}
			set {
				dQg self = this;
				self.Br(value);
			}
		}

		[TX]
		protected string InclusiveNamespacesPrefixList {
			get {
				dQg self = this;
				return self.ba();
			}
			set {
				dQg self = this;
				self.BQ(value);
			}
		}

		[TX]
		protected int SecurityHeaderIndex {
			get {
				dQg self = this;
				return self.bk();
			}
			set {
				dQg self = this;
				self.Bp(value);
			}
		}

		/// <summary>
		/// usePSS affects both the method chosen in HandlePrepareSignature and the PSS scheme text
		/// in ExternalSign.
		/// </summary>
		public bool bt() => usePSS;

		public void Bo(bool value) => usePSS = value;

		[TX]
		protected bool WriteBOM {
			get {
				dQg self = this;
				return self.bc();
			}
			set {
				dQg self = this;
				self.Bg(value);
			}
		}

		[TX]
		protected string TempPath {
			get {
				dQg self = this;
				return self.bd();
			}
			set {
				dQg self = this;
				self.BC(value);
			}
		}

		[TX]
		protected string AsyncDocumentID {
			get {
				dQg self = this;
				return self.bs();
			}
			set {
				dQg self = this;
				self.BE(value);
			}
		}

		/// <summary>
		/// Same copy-in pattern for the reference list: BB copies into the owned references, and
		/// null clears it and makes bb() return null.
		/// </summary>
		public ya bb() => referencesValue;

		public void BB(ya value) {
			if (value != referencesValue) {
				if (value != null) {
					references.yR(value);
					referencesValue = references;
				} else {
					references.Clear();
					referencesValue = null;
				}
			}
		}

		public bool bx() => includeKey;

		public void Bt(bool value) => includeKey = value;

		public bool bM() => includeKeyValue;

		public void BD(bool value) => includeKeyValue = value;

		/// <summary>
		/// keyInfoDetails is stored as a short and exposed as text through yy.H; Bu passes the
		/// current value to yy.yS along with the new text.
		/// </summary>
		public string bL() => yy.H(keyInfoDetails);

		public void Bu(string value) => keyInfoDetails = yy.yS(value, keyInfoDetails);

		public string bR() => keyName;

		public void BS(string value) => keyName = value;

		public string bY() => signatureID;

		public void Bw(string value) => signatureID = value;

		public string bi() => signedInfoID;

		public void BL(string value) => signedInfoID = value;

		public string bf() => signatureValueID;

		public void BM(string value) => signatureValueID = value;

		public string bp() => keyInfoID;

		public void BK(string value) => keyInfoID = value;

		public string bN() => signaturePrefix;

		public void Br(string value) => signaturePrefix = value;

		public string ba() => inclusiveNamespacesPrefixList;

		public void BQ(string value) => inclusiveNamespacesPrefixList = value;

		public int bk() => securityHeaderIndex;

		public void Bp(int value) => securityHeaderIndex = value;

		public string bd() => tempPath;

		public void BC(string value) => tempPath = value;

		public string bs() => asyncDocumentID;

		public void BE(string value) => asyncDocumentID = value;

		/// <summary>
		/// Without a document, the getter reports true and the setter does nothing, since the flag
		/// lives on the document.
		/// </summary>
		public bool bc() => document == null ? true : document.WriteBOM;

		public void Bg(bool value) {
			if (document != null) document.WriteBOM = value;
		}

		public Zd bH() => externalCrypto;

		[To("AddReference")]
		public int t(string targetXPath, string id, bool autoGenerateId) {
			dQg self = this;
			yK reference = self.NewReference();
			reference.XC(targetXPath);
			reference.XM(id);
			reference.Xh(autoGenerateId);
			return references.s(reference);
		}

		[To("AddDataReference")]
		public int k(string uri, byte[] data) {
			yK reference = new yK();
			reference.Xp(hashAlgorithm);
			reference.XS(uri);
			reference.Xj(data);
			return references.s(reference);
		}

		/// <summary>
		/// Uses the soap_cur_ver prefix, which InternalSign maps to the loaded envelope's namespace
		/// only while references are being resolved.
		/// </summary>
		[To("AddBodyReference")]
		public int F(string id, bool autoGenerateId) {
			dQg self = this;
			return self.t("/soap_cur_ver:Envelope/soap_cur_ver:Body", id, autoGenerateId);
		}

		/// <summary>
		/// Synchronous sign with a local key or HMAC; any async state is discarded.
		/// </summary>
		[To("Sign")]
		public void bE() {
			dQg self = this;
			self.InternalSign(false, false);
		}

		/// <summary>
		/// Sign with the signature value supplied through HandleRemoteSign and the owner's
		/// ExternalSign event; the certificate checks are skipped.
		/// </summary>
		[To("SignExternal")]
		public void bV() {
			dQg self = this;
			self.InternalSign(true, false);
		}

		/// <summary>
		/// Starts async signing and returns the state as text, JSON when externalCrypto.We() is 4
		/// and XML otherwise, read back as UTF-8. The partly signed message is also saved by
		/// InternalSign.
		/// </summary>
		[To("SignAsyncBegin")]
		public string bW() {
			dQg self = this;
			TElDCAsyncState state = null;
			MemoryStream stream;
			try {
				state = self.InternalSign(false, true);
				stream = new MemoryStream();
				try {
					if (externalCrypto.We() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
				} finally {
					Release(stream);
				}
			} finally {
				Release(state);
			}
		}

		/// <summary>
		/// Completes async signing. It reloads the input, which must be the output saved by
		/// SignAsyncBegin, parses the reply with asyncDocumentID, and finishes the last signature
		/// handler in the message before saving.
		/// </summary>
		[To("SignAsyncEnd")]
		public void BX(string asyncReply) {
			dQg self = this;
			if (TP.X(inputFile) && inputStream == null && (inputBytes == null ? 0 : inputBytes.Length) == 0) TP.d(1048578, "Neither input filename nor an input stream have been provided");
			if (!TP.X(inputFile) && inputStream != null) TP.d(1048578, "Either input filename or input stream should be specified, but not both");
			if (!TP.X(inputFile) && !File.Exists(inputFile)) TP.d(33554433, "The input file does not exist");
			if (!TP.X(outputFile) && outputStream != null) TP.d(1048578, "Either output filename or output stream should be specified, but not both");
			self.LoadMessage();
			// A message with no signature handlers cannot be completed; the last handler is
			// assumed to be the one started by SignAsyncBegin.
			if (message.SignatureHandlerCount <= 0) TP.d(33554435, "No signature found to complete the asynchronous signing");
			TElDCAsyncState state = ZH.x(asyncReply, asyncDocumentID, externalCrypto.We() == 4);
			try {
				try {
					TElXMLSOAPCustomSignatureHandler handler = message[message.SignatureHandlerCount - 1];
					self.c(0, "SOAPSigner.BeforeCompleteAsyncSign.SignatureHandler", handler);
					if (handler is TElXMLSOAPBaseSignatureHandler) {
						TElXMLSOAPBaseSignatureHandler baseHandler = handler as TElXMLSOAPBaseSignatureHandler;
						baseHandler.OwnXAdESProcessor = true;
						baseHandler.XAdESProcessor = BC();
					}

					message.CompleteAsyncSign(handler, state);
				} catch (Exception ex) {
					rw.H(ex, "Failed to sign the message");
				}
			} finally {
				Release(state);
			}

			self.SaveMessage();
		}

		/// <summary>
		/// Parses an async reply the same way as BX and returns its additional data decoded as
		/// UTF-8, without loading or changing any message.
		/// </summary>
		[To("ExtractAsyncData")]
		public string BH(string asyncReply) {
			dQg self = this;
			TElDCAsyncState state = ZH.x(asyncReply, asyncDocumentID, externalCrypto.We() == 4);
			try {
				self.c(0, "SOAPSigner.BeforeExtractAsyncData.AsyncState", state);
				byte[] data = TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(data);
			} finally {
				Release(state);
			}
		}

		/// <summary>
		/// xa and tK are further aliases for the usePSS accessors; K routes the UsePSS setting
		/// through tK.
		/// </summary>
		public bool xa() {
			dQg self = this;
			return self.bt();
		}

		public void tK(bool value) {
			dQg self = this;
			self.Bo(value);
		}

		/// <summary>
		/// Returns the same externalCrypto object as bH, and HandlePrepareSignature reads WR()
		/// through it.
		/// </summary>
		public Zd xk() {
			dQg self = this;
			return self.bH();
		}
		// #EndRegion "METHODS AND PROPERTIES"
		// #Region "INITIALIZE AND FINALIZE"
		public dQg(object ownerObject, object parameter) : base(ownerObject, parameter) {
			// Defaults: WSS type 1 with canonicalization 3 (the same pairing as X(1)), SHA256,
			// security header index -1, HMAC output length -1 and prefix "ds". Owned collections
			// are created here and exposed through their matching value fields.
			uG(ownerObject);
			inputFile = "";
			outputFile = "";
			inputStream = null;
			outputStream = null;
			tempPath = "";
			encoding = "";
			namespaces = new yP();
			namespacesValue = namespaces;
			signingCertificate = null;
			signingChain = new SQ();
			signingChainValue = signingChain;
			certStorage = null;
			references = new ya();
			referencesValue = references;
			signatureType = 1;
			canonicalizationMethod = 3;
			inclusiveNamespacesPrefixList = TP.J();
			hashAlgorithm = "SHA256";
			hmacKey = TP.r();
			hmacOutputLength = -1;
			useHMACSigning = false;
			usePSS = false;
			keyName = TP.J();
			includeKey = true;
			includeKeyValue = true;
			keyInfoDetails = 8;
			embedCertificate = TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
			securityHeaderIndex = -1;
			signatureID = "";
			signedInfoID = "";
			signatureValueID = "";
			keyInfoID = "";
			keyInfoCustomXML = "";
			prependCustomXML = "";
			binarySecurityTokenID = "";
			securityTokenReferenceID = "";
			signaturePrefix = "ds";
			document = new TElXMLDOMDocument();
			message = new TElXMLSOAPMessage(null);
			externalCrypto = new Zd();
			externalSigning = false;
			currentHandler = null;
			asyncDocumentID = "";
			formatter = new yg();
			Zo.Oe().OI();
			SBXMLSOAPSecurity.__Global.Initialize();
		}

		/// <summary>
		/// Releases every owned object. currentHandler is only cleared, since the message, which is
		/// released here, holds the handler added through AddSignature.
		/// </summary>
		public override void uC() {
			externalCrypto = Release(externalCrypto);
			signingChain = Release(signingChain);
			signingCertificate = Release(signingCertificate);
			certStorage = Release(certStorage);
			message = Release(message);
			document = Release(document);
			references = Release(references);
			namespaces = Release(namespaces);
			formatter = Release(formatter);
			currentHandler = null;
			base.uC();
		}

		// #EndRegion "INITIALIZE AND FINALIZE"
		// #Region "REGISTERING"
		public override Te.CQ um() => ap.Instance;

		/// <summary>
		/// Reads a setting by name and formats it through um(). HMACKey is returned as base64, and
		/// names not listed fall through to the base class.
		/// </summary>
		protected override string yW(string name) {
			dQg self = this;
			if (SBStrUtils.__Global.StringEquals(name, "IncludeKey", true)) return um().yZ(self.IncludeKey);
			else if (SBStrUtils.__Global.StringEquals(name, "IncludeKeyValue", true)) return um().yZ(self.IncludeKeyValue);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoDetails", true)) return um().yZ(self.KeyInfoDetails);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyName", true)) return um().yZ(self.KeyName);
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true)) return um().yZ(self.SignatureID);
			else if (SBStrUtils.__Global.StringEquals(name, "SignedInfoID", true)) return um().yZ(self.SignedInfoID);
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureValueID", true)) return um().yZ(self.SignatureValueID);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoID", true)) return um().yZ(self.KeyInfoID);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoCustomXML", true)) return um().yZ(keyInfoCustomXML);
			else if (SBStrUtils.__Global.StringEquals(name, "PrependCustomXML", true)) return um().yZ(prependCustomXML);
			else if (SBStrUtils.__Global.StringEquals(name, "BinarySecurityTokenID", true)) return um().yZ(binarySecurityTokenID);
			else if (SBStrUtils.__Global.StringEquals(name, "SecurityTokenReferenceID", true)) return um().yZ(securityTokenReferenceID);
			else if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true)) return um().yZ(self.SignaturePrefix);
			else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true)) return um().yZ(self.InclusiveNamespacesPrefixList);
			else if (SBStrUtils.__Global.StringEquals(name, "SecurityHeaderIndex", true)) return um().yZ((long) self.SecurityHeaderIndex);
			else if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true)) return um().yZ(formatter.i());
			else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true)) return um().yZ(self.WriteBOM);
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) return um().yZ(self.TempPath);
			else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true)) return um().yZ(self.xa());
			else if (SBStrUtils.__Global.StringEquals(name, "UseHMACSigning", true)) return um().yZ(useHMACSigning);
			else if (SBStrUtils.__Global.StringEquals(name, "HMACKey", true)) return um().yZ(SBXMLUtils.__Global.ConvertToBase64String(hmacKey));
			else if (SBStrUtils.__Global.StringEquals(name, "HMACOutputLength", true)) return um().yZ((long) hmacOutputLength);
			else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true)) return um().yZ(asyncDocumentID);
			else return base.yW(name);
		}

		/// <summary>
		/// Writes a setting by name; boolean and integer parsers receive the current or default
		/// value as the fallback. Setting XMLFormatting configures formatter through b, and names
		/// not listed go to the base class.
		/// </summary>
		protected override void K(string name, string value) {
			dQg self = this;
			if (SBStrUtils.__Global.StringEquals(name, "IncludeKey", true)) self.IncludeKey = um().t(value, self.IncludeKey);
			else if (SBStrUtils.__Global.StringEquals(name, "IncludeKeyValue", true)) self.IncludeKeyValue = um().t(value, self.IncludeKeyValue);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoDetails", true)) self.KeyInfoDetails = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyName", true)) self.KeyName = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureID", true)) self.SignatureID = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "SignedInfoID", true)) self.SignedInfoID = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "SignatureValueID", true)) self.SignatureValueID = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoID", true)) self.KeyInfoID = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "KeyInfoCustomXML", true)) keyInfoCustomXML = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "PrependCustomXML", true)) prependCustomXML = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "BinarySecurityTokenID", true)) binarySecurityTokenID = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "SecurityTokenReferenceID", true)) securityTokenReferenceID = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "SignaturePrefix", true)) self.SignaturePrefix = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "InclusiveNamespacesPrefixList", true)) self.InclusiveNamespacesPrefixList = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "SecurityHeaderIndex", true)) self.SecurityHeaderIndex = um().yS(value, self.SecurityHeaderIndex);
			else if (SBStrUtils.__Global.StringEquals(name, "XMLFormatting", true)) formatter.b(um().q(value));
			else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true)) self.WriteBOM = um().t(value, self.WriteBOM);
			else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) self.TempPath = um().q(value);
			else if (SBStrUtils.__Global.StringEquals(name, "UsePSS", true)) self.tK(um().t(value, false));
			else if (SBStrUtils.__Global.StringEquals(name, "UseHMACSigning", true)) useHMACSigning = um().t(value, false);
			else if (SBStrUtils.__Global.StringEquals(name, "HMACKey", true)) hmacKey = um().b(value, TP.r());
			else if (SBStrUtils.__Global.StringEquals(name, "HMACOutputLength", true)) hmacOutputLength = um().yS(value, -1);
			else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true)) asyncDocumentID = um().q(value);
			else base.K(name, value);
		}
		// #EndRegion "REGISTERING"
		// #Region "TOBJECTEXPLORER"
		public class ap : rL.CK {
			/// <summary>
			/// Single shared registration instance, created in the static constructor and returned
			/// by um().
			/// </summary>
			internal static readonly ap Instance;
			public ap() {}

			public override Type up() => typeof(dQg);

			static ap() => Instance = new ap();
			/// <summary>
			/// Factory used by the registration to build a new dQg with the given owner and
			/// parameter.
			/// </summary>
			public override object x(object ownerObject, object parameter) => new dQg(ownerObject, parameter);

			public override void uh() => base.uh();

			public override void un() => base.un();
		}
		// #EndRegion "TOBJECTEXPLORER"
		[TQ("SOAPSignatureType")]
		public int e {
			// Public integer view of the signature type; setting it goes through X, so it also
			// resets the canonicalization method.
			get {
				dQg self = this;
				return self.E();
			}
			set {
				dQg self = this;
				self.X(value);
			}
		}

		/// <summary>
		/// Public integer view of the certificate embedding mode, using the 0 to 4 mapping in U and
		/// H.
		/// </summary>
		[TQ("WSSEmbedCertificateMethod")]
		public int fv_ {
			get {
				dQg self = this;
				return self.U();
			}
			set {
				dQg self = this;
				self.H(value);
			}
		}

		/// <summary>
		/// Public canonicalization setting, converted through yy.q and yy.b; it is overwritten if
		/// the signature type is set to a different value afterwards.
		/// </summary>
		[TQ("XMLCanonicalizationMethod")]
		public int R {
			get {
				dQg self = this;
				return self.J();
			}
			set {
				dQg self = this;
				self.v(value);
			}
		}
	}

	// #EndRegion "SOAP_SIGNER"
}
