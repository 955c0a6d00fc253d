/*
 * Signs SOAP messages, either as WS-Security signatures or as plain SOAP security signatures, and
 * finishes asynchronous (remote) signing sessions. DoSign checks the input and output settings,
 * loads the message, picks a signature handler and attaches references. It then signs with a
 * certificate, an HMAC key or an async remote-signing request, and saves the result. The handler
 * calls back into PrepareSignatureHandler, FinalizeSignatureHandler and AfterSignHandler, and
 * these call virtual hooks that SOAPSigner overrides to add XAdES processing.
 * FOneSignatureHandler, FExternalSignature and FCustomizedParameters are shared across these
 * callbacks, so each must be set before the handler raises its events.
 */
using System;
using System.IO;

namespace sbx220k 
{
	[ComponentEntry("SOAPQuickSigner", 921, "")]
	public class SOAPQuickSigner : MessageSigner {

		/// <summary>
		/// Passed as the signature-method argument of the WS-Security handler's Sign overload that
		/// takes HMAC key data.
		/// </summary>
		private const short HMACSignatureMethod = 3;
		/// <summary>
		/// Compared with FExternalCrypto.GetMode(); when they match, async states are written and
		/// read as JSON, otherwise as XML.
		/// </summary>
		private const int AsyncStateFormatJSON = 4;

		/// <summary>
		/// Event sink for the Fire* calls. It is set only through SetEvents and stays null when the
		/// owner is not of the expected events type, so every forwarder checks it first.
		/// </summary>
		protected SOAPQuickSignerEvents fEvents;

		/// <summary>
		/// Controls where the WS-Security handler embeds the signing certificate. It is exposed as
		/// an integer through Get/SetWSSEmbedCertificateMethod.
		/// </summary>
		protected SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate FWSSEmbedCertificateMethod;
		/// <summary>
		/// Index into the message's security headers for the WS-Security handler. The constructor
		/// sets -1, and any value outside 0..SecurityHeaderCount-1 leaves the handler's own header
		/// choice in place.
		/// </summary>
		protected int FSecurityHeaderIndex;

		/// <summary>
		/// Raw XML text (property "PrependCustomXML") whose nodes FormatElementHandler copies into
		/// the top-level Signature element during formatting.
		/// </summary>
		protected string FCustomizedParameters;
		/// <summary>
		/// Set by DoSign before signing starts so that PrepareSignatureHandler, which runs later
		/// from a handler event, can pass it to SetupSigner.
		/// </summary>
		protected bool FExternalSignature;


		/// <summary>
		/// Keeps the owner as the event sink only when it implements the events type. Other objects
		/// leave fEvents unchanged.
		/// </summary>
		protected virtual void SetEvents(object value) 
		{
			if (value is SOAPQuickSignerEvents)
				fEvents = (SOAPQuickSignerEvents)value; 
		}

		/// <summary>
		/// Builds a reference that inherits the signature's hash algorithm and
		/// FCanonicalizationMethod. Its TargetType follows the effective signature type: 2 gives
		/// target type 1, 1 gives target type 3, and any other value keeps the ReferenceInfo
		/// default.
		/// </summary>
		protected ReferenceInfo CreateDefaultReference() {
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FSignature;
			ReferenceInfo reference = new ReferenceInfo();
			reference.SetHashAlgorithm(FSignature.GetHashAlgorithm());
			reference.SetCanonicalizationMethod(FCanonicalizationMethod);
			if (signatureInfo.EffectiveType == 2)
				reference.TargetType = 1;
			else if (signatureInfo.EffectiveType == 1)
				reference.TargetType = 3;
			return reference;
		}

		/// <summary>
		/// Creates the signature handler for the effective type. Type 1 gets a WS-Security handler
		/// and every other type gets a SOAP security handler. The KeyName is copied onto whichever
		/// handler is created.
		/// </summary>
		protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler PrepareSignatureHandler() {
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FSignature;
			SBXMLSOAPSecurity.TElXMLWSSSignatureHandler FXMLWSSHandler;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler;
			if (signatureInfo.EffectiveType == 1)
			{
				FXMLWSSHandler = new SBXMLSOAPSecurity.TElXMLWSSSignatureHandler((SBBaseClasses.TSBComponentBase)null);
				handler = FXMLWSSHandler;
			}
			else
			{
				SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler soapHandler = new SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler((SBBaseClasses.TSBComponentBase)null);
				handler = soapHandler;
			}
			handler.KeyName = signatureInfo.KeyName;
			return handler;
		}

		/// <summary>
		/// Supplies the XAdES processor for the handler. Here it returns null, so no XAdES
		/// processing takes place. SOAPSigner overrides it.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner() { return null; }

		/// <summary>
		/// Hook run from FinalizeSignatureHandler before FinalizeSigner.
		/// </summary>
		protected virtual void InitSigner(SBXMLSig.TElXMLSigner signer) {
		}

		/// <summary>
		/// Hook run at the end of PrepareSignatureHandler, after the signer is set up and its
		/// formatting and reference events are attached.
		/// </summary>
		protected virtual void DoAfterSetUpReferences(SBXMLSig.TElXMLSigner signer) {
		}

		/// <summary>
		/// Hook run at the end of FinalizeSignatureHandler, after the signature has been inserted
		/// into its target node.
		/// </summary>
		protected virtual void DoAfterSigning(SBXMLSig.TElXMLSigner signer) {
		}

		/// <summary>
		/// Hook run from AfterSignHandler once the handler reports the signature as set.
		/// </summary>
		protected virtual void DoAfterSetSignature(SBXMLSig.TElXMLSigner signer) {
		}


		/// <summary>
		/// Shared body of Sign, SignExternal and SignAsyncBegin. aSignExternal routes signing
		/// through SetupSigner's external mode. dummyAsync builds a remote-signing request instead
		/// of signing locally, and only in that case is the returned async state non-null.
		/// </summary>
		protected SBDC.TElDCAsyncState DoSign(bool aSignExternal, bool dummyAsync) {
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FSignature;
			SBDC.TElDCAsyncState localResult = null;
			// Cleared first so callbacks never see a handler left over from an earlier call.
			FOneSignatureHandler = null;
			FExternalSignature = aSignExternal;
			// Input must come from exactly one source: a file name, a stream, or a non-empty
			// stream buffer.
			if (SBHelpers.IsEmpty(FInputFile) && (FInputStream == null) && ((FInputStreamBuffer == null) || (FInputStreamBuffer.Length == 0)))
				SBHelpers.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			if (!SBHelpers.IsEmpty(FInputFile) && (FInputStream != null))
				SBHelpers.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			// Only an input file name is checked for existence. Streams are used as given.
			if (!SBHelpers.IsEmpty(FInputFile) && !File.Exists(FInputFile)) 
				SBHelpers.RaiseError(33554433, "The input file does not exist");
			if (!SBHelpers.IsEmpty(FOutputFile) && (FOutputStream != null))
				SBHelpers.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");

			if (signatureInfo.EffectiveType == 0)
				SBHelpers.RaiseError(1048578, "No signature type is specified");

			// The certificate and private-key checks apply only to local, synchronous signing with
			// a certificate. External, async and HMAC signing never need a private key here.
			if (!FExternalSignature && !dummyAsync && !signatureInfo.UseHMAC) 
			{
				if ((FSigningCertificate == null) || (FSigningCertificate.Handle == null))
					SBHelpers.RaiseError(1048578, "No signing certificate is provided");
				if (!FSigningCertificate.Handle.PrivateKeyExists)
					SBHelpers.RaiseError(1048581, "The certificate does not have an associated private key");
			}

			// A new session is created before LoadMessage, so message loading and signing share
			// it.
			FSession = SBHelpers.NewSession();
			LoadMessage();

			// The handler is stored in FOneSignatureHandler before any event can fire, because
			// FinalizeSignatureHandler and SOAPSigner's DoAfterSigning read it back.
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = PrepareSignatureHandler();
			FOneSignatureHandler = handler;

			try
			{
				PrepareSigning();

				// Existing signatures are loaded only when they are to be kept and signature infos
				// are present.
				if (FKeepExistingSignatures && (FSignatureInfos.get_Count() > 0))
					LoadExistingSignatures();

				// The handler is added to the message before its events are wired. The three
				// subscriptions route the handler's prepare, before-sign and after-sign stages
				// into the methods below.
				FSOAPMessage.AddSignature((SBXMLSOAP.TElXMLSOAPCustomSignatureHandler)handler, true);
				handler.OnPrepareSignature += new SBXMLSOAP.TSBXMLSOAPPrepareSignatureEvent(PrepareSignatureHandler);
				handler.OnBeforeSign += new SBXMLSOAP.TSBXMLSOAPBeforeSignEvent(FinalizeSignatureHandler);
				handler.OnAfterSign += new SBXMLSOAP.TSBXMLSOAPAfterSignEvent(AfterSignHandler);

				// A chosen security header is applied only to the WS-Security handler and only
				// when the index is in range. With the default of -1 this step is skipped.
				if ((handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) && (FSecurityHeaderIndex >= 0) && (FSecurityHeaderIndex < FSOAPMessage.SecurityHeaderCount))
					(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader = FSOAPMessage.get_SecurityHeaders(FSecurityHeaderIndex);
				// Explicit references replace the default whole-Body reference.
				if (FReferences.get_Count() > 0)
				{
					// Namespace passed to AddReferences, chosen by signature type: the WS-Security
					// utility namespace for type 1, the SOAP security namespace otherwise.
					String NS;
					if (signatureInfo.EffectiveType == 1)
						NS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
					else
						NS = "http://schemas.xmlsoap.org/soap/security/2000-12";
					// Temporarily maps the prefix soap_cur_ver to the loaded envelope's namespace,
					// so XPaths such as AddBodyReference's
					// "/soap_cur_ver:Envelope/soap_cur_ver:Body" resolve against either SOAP
					// version.
					FNSMappings.Add(new NamespaceMapping("soap_cur_ver", FSOAPMessage.Envelope.NamespaceURI));
					try
					{
						XMLRefUtils.AddReferences(FReferences, handler.References, FTransforms, SBHelpers.NewSession(), FNSMappings, "", NS, "");
					}
					finally
					{
						// Removes the last mapping, which is the one added just above, so repeated
						// DoSign calls do not pile up soap_cur_ver entries in FNSMappings.
						FNSMappings.RemoveAt(FNSMappings.get_Count() - 1);
					}
				}
				else
				{
					// With no references configured, only the envelope Body is referenced.
					handler.AddReference((SBXMLCore.TElXMLCustomElement)FSOAPMessage.Envelope.Body, true);
				}

				ApplySignatureSettings();
				// The handler is set to own the XAdES processor before it is assigned. A null from
				// PrepareXAdESSigner means a plain XML signature.
				handler.OwnXAdESProcessor = true;
				handler.XAdESProcessor = PrepareXAdESSigner();
				// Gives listeners a last chance to adjust the fully configured handler before
				// signing.
				NotifyObject(0, "SOAPSigner.BeforeSign.SignatureHandler", handler);

				try
				{
					// The async path only builds a signing request and returns its state. The real
					// signature is completed later by SignAsyncEnd.
					if (dummyAsync)
					{
						SBDC.TSBDCAsyncSignMethod localState;
						SBDCSec.TElDCClientPSKRequestSignatureHandler localDCHandler;
						SBDCSec.TElDCParameters tempState;
						// Only async sign method 0 is accepted and mapped to PKCS#1. Any other
						// value raises an error.
						localState = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (FExternalCrypto.GetAsyncSignMethod() == 0)
							localState = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						else
							SBHelpers.RaiseError(1048578, "Unsupported async sign method");
						localDCHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						tempState = new SBDCSec.TElDCParameters();
						try
						{
							// Custom parameters, when non-empty, are added under the key "neocps"
							// as UTF-8 bytes.
							string customParams = FExternalCrypto.CustomParams;
							if (((customParams != null) ? customParams.Length : 0) > 0)
								tempState.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(FExternalCrypto.CustomParams), 0);
							// Requests are authenticated with the external crypto key ID and
							// secret, and the full certificate chain is requested.
							localDCHandler.KeyID = FExternalCrypto.GetKeyID();
							localDCHandler.KeySecret = FExternalCrypto.GetKeySecret();
							tempState.AsyncSignMethod = localState;
							tempState.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							tempState.SecurityParameters.SignatureHandler = localDCHandler;
							tempState.SecurityParameters.UseAuthenticatedRequests = true;
							tempState.SecurityParameters.HashAlgorithm = FExternalCrypto.HashAlgorithm;
							tempState.PublicKeyAlgorithm = FExternalCrypto.PublicKeyAlgorithm;
							tempState.DocumentID = FExternalCrypto.GetAsyncDocumentID();
							if (signatureInfo.EffectiveType == 1)
							{
								// Exactly one certificate is embedded as an X509v3 token. Any
								// other count passes the whole storage as a PKCS7 token. For the
								// SOAP security handler the storage and the Sign callbacks are
								// passed instead.
								if (FCertificates.Count == 1)
									localResult = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(tempState, FCertificates[0], FWSSEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, signatureInfo.TokenOptions, SBStrUtils.__Global.StrToUTF8(FExternalCrypto.GetData()));
								else
									localResult = (handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).InitiateAsyncSign(tempState, (SBCustomCertStorage.TElCustomCertStorage)FCertificates, FWSSEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, signatureInfo.TokenOptions, SBStrUtils.__Global.StrToUTF8(FExternalCrypto.GetData()));
							}
							else
								localResult = (handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).InitiateAsyncSign(tempState, (SBCustomCertStorage.TElCustomCertStorage)FCertificates, SignFile, SignStream, SignStreamBuffer, SBStrUtils.__Global.StrToUTF8(FExternalCrypto.GetData()));
						}
						finally
						{
							// The parameters and the request handler are freed whether or not
							// InitiateAsyncSign succeeds. Only the returned state outlives this
							// block.
							object temp = tempState;
							SBHelpers.FreeAndNil(ref temp);
							temp = localDCHandler;
							SBHelpers.FreeAndNil(ref temp);
						}
					}
					else if (signatureInfo.EffectiveType == 1)
					{
						if (signatureInfo.UseHMAC)
						{
							// The HMAC key is cloned into the key-info object, so freeing
							// localData does not touch FHMACKey.
							SBXMLSec.TElXMLKeyInfoHMACData localData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
							localData.Key.Key = SBBufferUtils.__Global.CloneArray(FHMACKey);
							try
							{
								(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign((SBXMLSec.TElXMLKeyInfoData)localData, HMACSignatureMethod, false);
							}
							finally
							{
								object temp = localData;
								SBHelpers.FreeAndNil(ref temp);
							}
						}
						else if (FCertificates.Count == 1)
							(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign(FCertificates[0], FWSSEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.X509v3, signatureInfo.TokenOptions);
						else
							(handler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).Sign((SBCustomCertStorage.TElCustomCertStorage)FCertificates, FWSSEmbedCertificateMethod, SBXMLWSSCore.TSBXMLWSSETokenType.PKCS7, signatureInfo.TokenOptions);
					}
					else
						(handler as SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler).Sign((SBCustomCertStorage.TElCustomCertStorage)FCertificates, SignFile, SignStream, SignStreamBuffer);
				}
				catch (System.Exception e)
				{
					// Any signing failure is rethrown with a common message.
					SBErrors.Reraise(e, "Failed to sign the message");
				}
			}
			finally
			{
				// FinishSigning runs even after a failure. SaveMessage runs only once the try
				// block has completed.
				FinishSigning();
			}
			SaveMessage();
			// Null unless dummyAsync was set. SignAsyncBegin serializes and frees it.
			return localResult;
		}


		/// <summary>
		/// The built-in formatter runs first. The result is then handed to listeners as an array so
		/// they can replace it, and the array content is written back to Signature.
		/// </summary>
		protected void FormatTextHandler(Object Sender, ref string Signature, short Indent, int Level, string NewLine) 
		{
			FFormatter.FormatText(ref Signature, Indent, Level, NewLine);

			if (fEvents != null) 
			{
				string[] SignatureArr = SBHelpers.StringToArray(Signature);
				fEvents.FireFormatText(SignatureArr, Indent, Level, NewLine);
				Signature = SBHelpers.ArrayToString(SignatureArr);
			}
		}

		/// <summary>
		/// Runs for each element while the signature is formatted. Level 1 is the top-level
		/// Signature element, where the ID and the custom XML are applied before normal formatting.
		/// </summary>
		protected void FormatElementHandler(Object Sender, SBXMLCore.TElXMLDOMElement Element, int Level, string Indent, ref string StartTag, ref string EndTag) 
		{
			if ((Level == 1) && (Element.LocalName == "Signature"))
			{
				if (!SBHelpers.IsEmpty(FSignatureID))
					XMLRefUtils.SetIDAttribute(Element, FSignatureID);
				if (!SBHelpers.IsEmpty(FCustomizedParameters) && (FFormatter.GetSignatureNode() is SBXMLCore.TElXMLDOMElement))
				{
					// The custom XML is parsed in the context of the element's own document, so
					// the parsed nodes belong to it.
					SBXMLCore.TElXMLDOMNodeList NodeList = SBXMLUtils.__Global.ParseNodeListFromXMLString(FCustomizedParameters, Element.OwnerDocument);
					if (NodeList != null)
					{
						SBXMLCore.TElXMLDOMNode N;
						// If the signature node ends in a whitespace-only text node (type 3), the
						// copies go in front of it so the trailing indentation stays last.
						// Otherwise they are appended.
						if ((FFormatter.GetSignatureNode().LastChild != null) && (FFormatter.GetSignatureNode().LastChild.NodeType == 3) && SBHelpers.IsEmpty(SBHelpers.Trim(FFormatter.GetSignatureNode().LastChild.NodeValue)))
						{
							N = NodeList.GetFirstNode();
							while (N != null)
							{
								// Deep clones are inserted so the parsed list stays intact while
								// it is walked.
								FFormatter.GetSignatureNode().InsertBefore(N.CloneNode(true), FFormatter.GetSignatureNode().LastChild);
								N = NodeList.GetNextNode(N);
							}
						}
						else
						{
							N = NodeList.GetFirstNode();
							while (N != null)
							{
								FFormatter.GetSignatureNode().AppendChild(N.CloneNode(true));
								N = NodeList.GetNextNode(N);
							}
						}
					}
				}
			}

			FFormatter.FormatElement(Element, Level, Indent, ref StartTag, ref EndTag);

			if (fEvents != null)
			{
				// Start and end tags go to listeners as arrays, along with the element's XML path.
				// Whatever the listener leaves in the arrays becomes the new tags.
				string[] StartTagArr = SBHelpers.StringToArray(StartTag);
				string[] EndTagArr = SBHelpers.StringToArray(EndTag);
				fEvents.FireFormatElement(StartTagArr, EndTagArr, Level, Indent, XMLRefUtils.GetXMLPath(Element));
				StartTag = SBHelpers.ArrayToString(StartTagArr);
				EndTag = SBHelpers.ArrayToString(EndTagArr);
			}

			// In custom-XML mode the level-1 start tag is also written as text into the signature
			// node, again before any trailing whitespace node. When there is no such node, a
			// newline and the level-0 indent are appended after it.
			if ((Level == 1) && (((StartTag != null) ? StartTag.Length : 0) > 0) && FFormatter.UseCustomXML(true) && (FFormatter.GetSignatureNode() is SBXMLCore.TElXMLDOMElement))
			{
				if ((FFormatter.GetSignatureNode().LastChild != null) && (FFormatter.GetSignatureNode().LastChild.NodeType == 3) && SBHelpers.IsEmpty(SBHelpers.Trim(FFormatter.GetSignatureNode().LastChild.NodeValue)))
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartTag, FFormatter.GetSignatureNode() as SBXMLCore.TElXMLDOMElement, FFormatter.GetSignatureNode().LastChild);
				else
				{
					SBXMLUtils.__Global.AddTextToXMLElement(StartTag, FFormatter.GetSignatureNode() as SBXMLCore.TElXMLDOMElement);
					SBXMLUtils.__Global.AddTextToXMLElement("\n" + FFormatter.GetIndent(0), FFormatter.GetSignatureNode() as SBXMLCore.TElXMLDOMElement);
				}
			}
		}

		/// <summary>
		/// Overload fired by the handler to prepare the signer. It relies on FExternalSignature
		/// having been set by DoSign, then attaches formatting and reference-resolution callbacks
		/// before the references hook runs.
		/// </summary>
		protected void PrepareSignatureHandler(Object Sender, SBXMLSig.TElXMLSigner Signer) {
			SetupSigner(Signer, FExternalSignature);
			Signer.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(FormatTextHandler);
			Signer.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(FormatElementHandler);
			Signer.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(ResolveReferenceHandler);
			DoAfterSetUpReferences(Signer);
		}

		/// <summary>
		/// Fired before signing. It finishes the signer setup, then works out where the formatter
		/// should insert the Signature element.
		/// </summary>
		protected void FinalizeSignatureHandler(Object Sender, SBXMLSig.TElXMLSigner Signer) 
		{
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FSignature;
			InitSigner(Signer);
			FinalizeSigner(Signer);

			// When a TokenReferenceID is set, only the first SecurityTokenReference in KeyInfo
			// receives it. The loop stops at that match.
			if (!SBHelpers.IsEmpty(signatureInfo.TokenReferenceID)) {
				int LastIndex = Signer.Signature.KeyInfo.Count - 1;
				for (int I = 0; I <= LastIndex; I++)
					if (Signer.Signature.KeyInfo[I] is SBXMLWSSCore.TElXMLWSSESecurityTokenReference) {
						(Signer.Signature.KeyInfo[I] as SBXMLWSSCore.TElXMLWSSESecurityTokenReference).ID = signatureInfo.TokenReferenceID;
						break;
					}
			}
			SBXMLCore.TElXMLDOMNode TargetNode = null;
			// For WS-Security the target is the chosen security header's element, or null when no
			// header is set.
			if (FOneSignatureHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) {
				if ((FOneSignatureHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader != null)
					TargetNode = (FOneSignatureHandler as SBXMLSOAPSecurity.TElXMLWSSSignatureHandler).SecurityHeader.XMLElement;
			}
			else if (FOneSignatureHandler is SBXMLSOAPSecurity.TElXMLSOAPSignatureHandler) {
				// For SOAP security the header's children are scanned from last to first. The
				// target is the last element (type 1) named Signature in the SOAP security
				// namespace, or null when the header or such an element is absent.
				TargetNode = FSOAPMessage.Envelope.Header.XMLElement;
				if (TargetNode != null) {
					TargetNode = TargetNode.LastChild;
					while (TargetNode != null)
					{
						if ((TargetNode.NodeType == 1) && (TargetNode.LocalName == "Signature") && (TargetNode.NamespaceURI == "http://schemas.xmlsoap.org/soap/security/2000-12"))
							break;
						else
							TargetNode = TargetNode.PreviousSibling;
					}
				}
			}
			// The signature is inserted into the target node found above, which may be null.
			FFormatter.InsertSignature(TargetNode, (SBXMLCore.TElXMLDOMNode)null);

			DoAfterSigning(Signer);
		}

		protected void AfterSignHandler(Object Sender, SBXMLSig.TElXMLSigner Signer) {
			DoAfterSetSignature(Signer);
		}

		/// <summary>
		/// Each Do_Notify override forwards to the matching event only when a sink is attached.
		/// Otherwise the notification is dropped.
		/// </summary>
		protected override void Do_NotifyResolveReference(int RefType, string URI)
		{
			if (fEvents != null)
				fEvents.FireResolveReference(RefType, URI);
		}

		protected override void Do_NotifyExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, String[] SignedData)
		{
			if (fEvents != null)
				fEvents.FireExternalSign(OperationId, HashAlgorithm, Pars, Data, SignedData);
		}

		protected override void Do_NotifyNotification(string EventID, string EventDetails)
		{
			if (fEvents != null)
				fEvents.FireNotification(EventID, EventDetails);
		}


		protected override void Do_NotifyError(int ErrorCode, string ErrorDescription)
		{
			if (fEvents != null)
				fEvents.FireError(ErrorCode, ErrorDescription);
		}

		/// <summary>
		/// Maps the embed mode to its exported integer, 0 through 4. Any unlisted enum value
		/// reports 1.
		/// </summary>
		public int GetWSSEmbedCertificateMethod() {
			switch (FWSSEmbedCertificateMethod){
				case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature :
					return 0;
				case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken :
					return 1;
				case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken :
					return 2;
				case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature :
					return 3;
				case SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None :
					return 4;
				default :
					return 1;
			}
		}
		/// <summary>
		/// Inverse of the getter. Out-of-range values fall back to InBinarySecurityToken, so
		/// setting 7 reads back as 1.
		/// </summary>
		public void SetWSSEmbedCertificateMethod([ExportedName("WSSEmbedCertificateMethod")] int value) {
			switch (value) {
				case 0 :
					FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignature;
					break;
				case 1 :
					FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
					break;
				case 2 :
					FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InSignedBinarySecurityToken;
					break;
				case 3 :
					FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityTokenAndSignature;
					break;
				case 4 :
					FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.None;
					break;
				default :
					FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
					break;
			}
		}

		/// <summary>
		/// The stored index is not range-checked here. DoSign ignores values outside the header
		/// count.
		/// </summary>
		public int GetSecurityHeaderIndex() {return FSecurityHeaderIndex;}
		public void SetSecurityHeaderIndex(int value) {FSecurityHeaderIndex = value;}
		/// <summary>
		/// Signature type and canonicalization are stored on the signature info object, not on this
		/// component.
		/// </summary>
		public int GetSignatureType() {return ((SOAPSignatureInfo)FSignature).SignatureType;}
		public void SetSignatureType([ExportedName("SOAPSignatureType")] int value) {((SOAPSignatureInfo)FSignature).SignatureType = value;}

		public int GetXMLCanonicalizationMethod() {return ((SOAPSignatureInfo)FSignature).CanonicalizationMethod;}
		public void SetXMLCanonicalizationMethod([ExportedName("XMLCanonicalizationMethod")] int value) {((SOAPSignatureInfo)FSignature).CanonicalizationMethod = value;}

		public string GetHashAlgorithm() { return FSignature.GetHashAlgorithm(); }
		public void SetHashAlgorithm(string value) { FSignature.SetHashAlgorithm(value); }
		
		/// <summary>
		/// Two extra properties are encoded as octet strings: PrependCustomXML from
		/// FCustomizedParameters and SecurityHeaderIndex as a long. All other names go to the base
		/// class.
		/// </summary>
		protected override string GetInternalPropertyValue(string propName) {
			if (SBHelpers.SameText(propName, "PrependCustomXML")) {
				return Lib_GetJavaClass().ToOctetString(FCustomizedParameters);
			} else if (SBHelpers.SameText(propName, "SecurityHeaderIndex")) {
				return Lib_GetJavaClass().ToOctetString((long)FSecurityHeaderIndex);
			} else return base.GetInternalPropertyValue(propName); 
		}

		/// <summary>
		/// Mirror of GetInternalPropertyValue. Values are decoded from octet strings into
		/// FCustomizedParameters or FSecurityHeaderIndex.
		/// </summary>
		protected override void SetInternalPropertyValue(string propName, string value) {
			if (SBHelpers.SameText(propName, "PrependCustomXML")) {
				FCustomizedParameters = Lib_GetJavaClass().OctetStringToString(value);
			} else if (SBHelpers.SameText(propName, "SecurityHeaderIndex")) {
				FSecurityHeaderIndex = Lib_GetJavaClass().OctetStringToInt(value);
			} else base.SetInternalPropertyValue(propName, value);
		}

		/// <summary>
		/// SetEvents is virtual, so a SOAPSigner instance uses its own override here. Defaults:
		/// XAdES off, signature type 1, certificate embedded in a binary security token, no chosen
		/// security header, no custom XML.
		/// </summary>
		public SOAPQuickSigner(object AOwner, object param) : base(AOwner, param)
		{
			SetEvents(AOwner);
			FComponentName = "SOAPSigner";
			((SOAPSignatureInfo)FSignature).SetXAdES(false);
			((SOAPSignatureInfo)FSignature).SignatureType = 1;
			FWSSEmbedCertificateMethod = SBXMLSOAPSecurity.TSBXMLWSSEmbedCertificate.InBinarySecurityToken;
			FSecurityHeaderIndex = -1;
			FCustomizedParameters = "";
			FExternalSignature = false;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		[ExportedMethod("AddReference")]
		public int AddReference(string targetXPath, string refID, bool autoGenerateElementID) {
			ReferenceInfo reference = CreateDefaultReference();
			reference.SetTargetXPath(targetXPath);
			reference.SetID(refID);
			reference.SetAutoGenerateElementID(autoGenerateElementID);
			return FReferences.Add(reference);
		}

		[ExportedMethod("AddDataReference")]
		public int AddDataReference(string refURI, byte[] data) {
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FSignature;
			ReferenceInfo reference = new ReferenceInfo();
			reference.SetHashAlgorithm(signatureInfo.HashAlgorithm);
			reference.SetURI(refURI);
			reference.SetData(data);
			return FReferences.Add(reference);
		}

		[ExportedMethod("AddBodyReference")]
		public int AddBodyReference(string refID, bool autoGenerateElementID) {
			// This XPath resolves only while DoSign has the soap_cur_ver mapping in place.
			return AddReference("/soap_cur_ver:Envelope/soap_cur_ver:Body", refID, autoGenerateElementID);
		}

		[ExportedMethod("Sign")]
		public void Sign() {
			DoSign(false, false);
		}

		[ExportedMethod("SignExternal")]
		public void SignExternal() {
			DoSign(true, false);
		}

		[ExportedMethod("SignAsyncBegin")]
		public string SignAsyncBegin() {
			SBDC.TElDCAsyncState state = null;
			MemoryStream stream;
			object temp;
			try {
				state = DoSign(false, true);
				stream = new MemoryStream();
				try {
					if (FExternalCrypto.GetMode() == AsyncStateFormatJSON)
						state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					else
						state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
				} finally {
					temp = stream;
					SBHelpers.FreeAndNil(ref temp);
				}
			} finally {
				temp = state;
				SBHelpers.FreeAndNil(ref temp);
			}
		}

		[ExportedMethod("SignAsyncEnd")]
		public void SignAsyncEnd(string asyncReply) {
			if (SBHelpers.IsEmpty(FInputFile) && (FInputStream == null) && ((FInputStreamBuffer == null) || (FInputStreamBuffer.Length == 0)))
				SBHelpers.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			if (!SBHelpers.IsEmpty(FInputFile) && (FInputStream != null))
				SBHelpers.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			if (!SBHelpers.IsEmpty(FInputFile) && !File.Exists(FInputFile)) 
				SBHelpers.RaiseError(33554433, "The input file does not exist");
			if (!SBHelpers.IsEmpty(FOutputFile) && (FOutputStream != null))
				SBHelpers.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");

			LoadMessage();
			// Completion works on the last signature handler in the loaded message. SignAsyncBegin
			// adds its own signature after any existing ones, so the pending one is expected to be
			// last.
			if (FSOAPMessage.SignatureHandlerCount <= 0)
				SBHelpers.RaiseError(33554435, "No signature found to complete the asynchronous signing");
			SBDC.TElDCAsyncState state = AsyncStateUtils.Load(asyncReply, FExternalCrypto.GetAsyncDocumentID(), FExternalCrypto.GetMode() == AsyncStateFormatJSON);
			try {
				try {
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[FSOAPMessage.SignatureHandlerCount - 1];
					NotifyObject(0, "SOAPSigner.BeforeCompleteAsyncSign.SignatureHandler", handler);
					if (handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler) {
						SBXMLSOAP.TElXMLSOAPBaseSignatureHandler baseHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
						baseHandler.OwnXAdESProcessor = true;
						// XAdES processing is restored on completion, just as DoSign does before
						// signing.
						baseHandler.XAdESProcessor = PrepareXAdESSigner();
					}
					FSOAPMessage.CompleteAsyncSign(handler, state);
				} catch (System.Exception e) {
					SBErrors.Reraise(e, "Failed to sign the message");
				}
			} finally {
				object temp = state;
				SBHelpers.FreeAndNil(ref temp);
			}
			SaveMessage();
		}

		[ExportedMethod("ExtractAsyncData")]
		public string ExtractAsyncData(string asyncReply) {
			SBDC.TElDCAsyncState state = AsyncStateUtils.Load(asyncReply, FExternalCrypto.GetAsyncDocumentID(), FExternalCrypto.GetMode() == AsyncStateFormatJSON);
			try {
				NotifyObject(0, "SOAPSigner.BeforeExtractAsyncData.AsyncState", state);
				byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(data);
			} finally {
				object temp = state;
				SBHelpers.FreeAndNil(ref temp);
			}
		}

		[ExportedName("WSSEmbedCertificateMethod")]
		public int WSSEmbedCertificateMethod {
			get { return GetWSSEmbedCertificateMethod(); }
			set { SetWSSEmbedCertificateMethod(value); }
		}

		/// <summary>
		/// Returns the shared class object that describes and creates SOAPQuickSigner instances.
		/// </summary>
		public override SBLib.CJavaClass Lib_GetJavaClass() {
				return SOAPQuickSignerClass.Instance;
		}


		#region SOAPQuickSigner internal class
		/// <summary>
		/// Class object for the component. The static constructor builds the single Instance, and
		/// Lib_NewInstance creates a new signer for the given environment and parameter.
		/// </summary>
		public class SOAPQuickSignerClass : MessageSigner.MessageSignerClass {

			internal static readonly SOAPQuickSigner.SOAPQuickSignerClass Instance;

			public SOAPQuickSignerClass() : base() { }

			public override System.Type Lib_GetInstancesClass() {
				return typeof(SOAPQuickSigner);
			}

			static SOAPQuickSignerClass() {
				Instance = new SOAPQuickSigner.SOAPQuickSignerClass();
			}

			public override Object Lib_NewInstance(System.Object lenv, System.Object param) {
				return new SOAPQuickSigner(lenv, param);
			}

		}
		#endregion

	}

	[ComponentEntry("SOAPSigner", 923, "")]
	public class SOAPSigner : SOAPQuickSigner 
	{
		/// <summary>
		/// Accepts only SOAPSignerEvents. This makes the SOAPSignerEvents casts in the forwarders
		/// below valid whenever fEvents is non-null.
		/// </summary>
		protected override void SetEvents(object value) 
		{
			if (value is SOAPSignerEvents)
				fEvents = (SOAPSignerEvents)value; 
		}

		/// <summary>
		/// Returns null when the signature is not XAdES. Otherwise it applies the signature and
		/// XAdES settings and prepares a new XAdES signer with the signature's hash algorithm.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner() 
		{
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FSignature;
			if (!signatureInfo.IsXAdES())
				return null;

			this.ApplySignatureSettings();
			this.ApplyXAdESSettings();

			SBXMLAdESIntf.TElXAdESSigner localobj = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
			try
			{
				this.PrepareXAdES(localobj, signatureInfo.HashAlgorithm);
			}
			catch (System.Exception) 
			{
				// The half-prepared signer is freed and the original exception rethrown. On
				// success, ownership passes to the handler, which DoSign marks as owning its
				// processor.
				object temp = localobj;
				SBHelpers.FreeAndNil(ref temp);
				throw;
			}
			
			this.NotifyObject(0, FComponentName + ".AfterPrepareSigner.XAdESSigner", localobj);
			return localobj;
		}
		
		protected override void InitSigner(SBXMLSig.TElXMLSigner signer) {
			base.InitSigner(signer);
		}

		protected override void DoAfterSetUpReferences(SBXMLSig.TElXMLSigner signer) {
			base.DoAfterSetUpReferences(signer);
			// Reference configuration is applied after the base hook, once the signer's references
			// exist.
			this.ProcessReferencesConfig(signer);
		}

		protected override void DoAfterSigning(SBXMLSig.TElXMLSigner signer) {
			base.DoAfterSigning(signer);
			// Reads the XAdES signer back from the handler stored in FOneSignatureHandler. It is
			// always a TElXAdESSigner here because PrepareXAdESSigner created it.
			this.FinalizeXAdESSigning(signer);
			this.ProcessSignedElementsForXAdES(signer, (SBXMLAdESIntf.TElXAdESSigner)FOneSignatureHandler.XAdESProcessor);
		}

		protected override void DoAfterSetSignature(SBXMLSig.TElXMLSigner signer) {
			base.DoAfterSetSignature(signer);
			// XAdES initialization is tied to the after-sign stage.
			this.InitXAdES(signer);
		}

		protected override void ProcessReferenceValidated(int RefIndex, string ID, string URI, string RefType, bool DigestValid) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireReferenceValidated(RefIndex, ID, URI, RefType, DigestValid);
		}

		protected override void ProcessChainElementStore(int certType, byte[] CertificateBytes, string[] certAC) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireChainElementStore(certType, CertificateBytes, certAC);
		}

		protected override void ProcessChainElementDownload(int certType, string CRL_OCSP_URI) {
			if (fEvents != null) 
			{
				// Forwards with empty issuer strings. The action array receives whatever the
				// listener sets and is then discarded.
				int[] ActionNeed = SBHelpers.NewIntArray(0);
				((SOAPSignerEvents)fEvents).FireChainElementDownload(certType, "", "", CRL_OCSP_URI, ActionNeed);
			}
		}

		protected override void ProcessTLSCertNeeded(string Host, string Service) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTLSCertNeeded(Host, Service);
		}

		protected override void ProcessTLSCertValidate(string Host, string Service, bool[] Validate) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTLSCertValidate(Host, Service, Validate);
		}

		protected override void ProcessTLSEstablished(string Host, string Service, string Version, byte[] SessionId, bool[] Abort) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTLSEstablished(Host, Service, Version, SessionId, Abort);
		}

		protected override void ProcessTLSHandshake(string Service, bool[] Accept) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTLSHandshake(Service, Accept);
		}

		protected override void ProcessTLSShutdown(string Service) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTLSShutdown(Service);
		}

		protected override void ProcessTimestampRequest(string Service, string Algorithm, string[] Params, bool[] Cancel) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTimestampRequest(Service, Algorithm, Params, Cancel);
		}

		protected override void ProcessChainElementNeeded(int certType, string Issuer, string IssuerUriType) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireChainElementNeeded(certType, Issuer, IssuerUriType);
		}

		protected override void ProcessChainElementDownload(int certType, string Issuer, string IssuerUriType, string CRL_OCSP_URI, int [] ActionNeed) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireChainElementDownload(certType, Issuer, IssuerUriType, CRL_OCSP_URI, ActionNeed);
		}

		protected override void ProcessChainValidated(int certType, string SubjectName, int ValidationResult, int ValidationFailureReason) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireChainValidated(certType, SubjectName, ValidationResult, ValidationFailureReason);
		}

		protected override void ProcessChainValidationProgress(string EventCode, string SubjectName, string Status, int [] Percent) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireChainValidationProgress(EventCode, SubjectName, Status, Percent);
		}

		protected override void ProcessSignatureFound(int SigAlg, string EntryID, byte[] SignatureBytes, byte[] SigningChain, bool SigningChainPresent, bool [] ResumeDownload, bool [] ValidateSignature) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireSignatureFound(SigAlg, EntryID, SignatureBytes, SigningChain, SigningChainPresent, ResumeDownload, ValidateSignature);
		}

		protected override void ProcessSignatureValidated(int SigAlg, string EntryID, byte[] SignatureBytes, byte[] SigningChain, int ValidationResult) {
			if (fEvents != null) 
				((SOAPSignerEvents)fEvents).FireSignatureValidated(SigAlg, EntryID, SignatureBytes, SigningChain, ValidationResult);
		}

		protected override void ProcessTimestampFound(int SigAlg, string EntryID, byte[] TimestampBytes, byte[] SigningChain, bool SigningChainPresent, bool [] ResumeDownload, bool [] ValidateTimestamp) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTimestampFound(SigAlg, EntryID, TimestampBytes, SigningChain, SigningChainPresent, ResumeDownload, ValidateTimestamp);
		}

		protected override void ProcessTimestampValidated(int SigAlg, string EntryID, byte[] TimestampBytes, byte[] SigningChain, string TSSerialNumber, int SigningTime, int TSAccuracySecs, int ValidationResult) {
			if (fEvents != null)
				((SOAPSignerEvents)fEvents).FireTimestampValidated(SigAlg, EntryID, TimestampBytes, SigningChain, TSSerialNumber, SigningTime, TSAccuracySecs, ValidationResult);
		}

		/// <summary>
		/// Exposes the signature settings object that the getters and setters above read and write.
		/// </summary>
		public SOAPSignatureInfo GetSignatureInfo() { return (SOAPSignatureInfo)FSignature; }

		protected override string GetInternalPropertyValue(string propName) {
			return base.GetInternalPropertyValue(propName);
		}

		protected override void SetInternalPropertyValue(string propName, string value) {
			base.SetInternalPropertyValue(propName, value);
		}

		/// <summary>
		/// The base constructor has already set XAdES off, so this constructor turns it on
		/// afterwards.
		/// </summary>
		public SOAPSigner(object AOwner, object param) : base(AOwner, param) 
		{
			((SOAPSignatureInfo)FSignature).SetXAdES(true);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		[ExportedMethod("Open")]
		public void Open() {
			// Open, Close and the AddValidationData* methods are not supported by this component
			// and always raise an error.
			SBHelpers.RaiseUnsupportedMethod();
		}

		[ExportedMethod("Close")]
		public void Close(bool do_empty) {
			SBHelpers.RaiseUnsupportedMethod();
		}

		[ExportedMethod("Timestamp")]
		public void Timestamp(int sigIndex, int timestampType) {
			if (SBHelpers.IsEmpty(FInputFile) && (FInputStream == null) && ((FInputStreamBuffer == null) || (FInputStreamBuffer.Length == 0)))
				SBHelpers.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			if (!SBHelpers.IsEmpty(FInputFile) && (FInputStream != null))
				SBHelpers.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			if (!SBHelpers.IsEmpty(FInputFile) && !File.Exists(FInputFile)) 
				SBHelpers.RaiseError(33554433, "The input file does not exist");
			if (!SBHelpers.IsEmpty(FOutputFile) && (FOutputStream != null))
				SBHelpers.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");

			FSession = SBHelpers.NewSession();
			LoadMessage();

			// sigIndex must lie in 0..SignatureHandlerCount-1. FSignatureInfos is read at the same
			// index, so it is expected to match the handlers one to one.
			if ((sigIndex < 0) || (sigIndex >= FSOAPMessage.SignatureHandlerCount))
				SBHelpers.Fail("Failed to load signature data");

			FCurrentSignature = FSignatureInfos.Get(sigIndex);
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FCurrentSignature;
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[sigIndex];
			if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
				SBHelpers.RaiseError(33554436, "Unsupported signature type");
			FOneSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;

			try
			{
				// After loading, the handler's processor has to be a XAdES verifier. A missing
				// verifier fails as an unsupported signature.
				SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FOneSignatureHandler.XAdESProcessor;
				if (xadesVerifier == null)
					SBHelpers.Fail("Unsupported signature type");

				PrepareXAdESVerifier(xadesVerifier);
				LoadXAdESInfo(xadesVerifier, signatureInfo);

				// The XAdES check comes after LoadXAdESInfo because the flag is filled in from the
				// loaded signature.
				if (!signatureInfo.IsXAdES())
					SBHelpers.RaiseError(1048579, "The signature is not a XAdES signature");

				TimestampXAdES(xadesVerifier, signatureInfo, timestampType);
				if (FWriteOutput)
					SaveMessage();
			}
			finally
			{
				// FCurrentSignature is reset to FSignature and the handler cleared even on
				// failure, so later calls see the default state.
				FOneSignatureHandler = null;
				FCurrentSignature = FSignature;
			}
		}

		[ExportedMethod("Upgrade")]
		public void Upgrade(int sigIndex, int toLevel) {
			if (SBHelpers.IsEmpty(FInputFile) && (FInputStream == null) && ((FInputStreamBuffer == null) || (FInputStreamBuffer.Length == 0)))
				SBHelpers.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
			if (!SBHelpers.IsEmpty(FInputFile) && (FInputStream != null))
				SBHelpers.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
			if (!SBHelpers.IsEmpty(FInputFile) && !File.Exists(FInputFile)) 
				SBHelpers.RaiseError(33554433, "The input file does not exist");
			if (!SBHelpers.IsEmpty(FOutputFile) && (FOutputStream != null))
				SBHelpers.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");

			FSession = SBHelpers.NewSession();
			LoadMessage();

			if ((sigIndex < 0) || (sigIndex >= FSOAPMessage.SignatureHandlerCount))
				SBHelpers.Fail("Failed to load signature data");

			FCurrentSignature = FSignatureInfos.Get(sigIndex);
			SOAPSignatureInfo signatureInfo = (SOAPSignatureInfo)FCurrentSignature;
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[sigIndex];
			if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
				SBHelpers.RaiseError(33554436, "Unsupported signature type");
			FOneSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;

			try
			{
				SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FOneSignatureHandler.XAdESProcessor;
				if (xadesVerifier == null)
					SBHelpers.Fail("Unsupported signature type");

				PrepareXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)FOneSignatureHandler.XAdESProcessor);
				LoadXAdESInfo(xadesVerifier, signatureInfo);

				if (!signatureInfo.IsXAdES())
					SBHelpers.RaiseError(1048579, "The signature is not a XAdES signature");

				UpgradeXAdES(xadesVerifier, signatureInfo, toLevel);
				if (FWriteOutput)
					SaveMessage();
			}
			finally
			{
				FOneSignatureHandler = null;
				FCurrentSignature = FSignature;
			}
		}

		[ExportedMethod("AddValidationDataRefs")]
		public void AddValidationDataRefs(int level) {
			SBHelpers.RaiseUnsupportedMethod();
		}

		[ExportedMethod("AddValidationDataValues")]
		public void AddValidationDataValues(int level) {
			SBHelpers.RaiseUnsupportedMethod();
		}

		[ExportedMethod("AddTimestampValidationData")]
		public void AddTimestampValidationData(int level) {
			SBHelpers.RaiseUnsupportedMethod();
		}
	
		/// <summary>
		/// Returns the shared class object that describes and creates SOAPSigner instances.
		/// </summary>
		public override SBLib.CJavaClass Lib_GetJavaClass() {
			return SOAPSignerClass.Instance;
		}

		#region SOAPSigner internal class
		/// <summary>
		/// Same role as SOAPQuickSignerClass, but creates SOAPSigner instances.
		/// </summary>
		public class SOAPSignerClass : SOAPQuickSigner.SOAPQuickSignerClass {

			internal static readonly SOAPSigner.SOAPSignerClass Instance;

			public SOAPSignerClass() : base() { }

			public override System.Type Lib_GetInstancesClass() {
				return typeof(SOAPSigner);
			}

			static SOAPSignerClass() {
				Instance = new SOAPSigner.SOAPSignerClass();
			}

			public override Object Lib_NewInstance(System.Object lenv, System.Object param) {
				return new SOAPSigner(lenv, param);
			}

		}
		#endregion
	}

}
