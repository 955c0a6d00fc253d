/*
 * Turns an XML document, or raw data, into an XML signature, as a component built on
 * XmlSignatureProcessor. InternalSign does the work: it checks the inputs and, when Flags is 0,
 * reloads the input and data documents. It then builds a TElXMLSigner through PrepareSigner, adds
 * references and either X.509 key info or an HMAC key, and then saves the result or starts an
 * async request. Sign, SignExternal and SignAsyncBegin are thin wrappers that only choose the
 * remote and async flags, while SignAsyncEnd builds a fresh signer and completes it from a server
 * response. FSigner is shared state: PrepareSigner creates it, the formatting and reference
 * callbacks and AddDefaultReference read it, and ReleaseSigner disposes it in a finally block, so
 * those members only work while a signing call is running. Settings kept in fields are restored by
 * ResetDefaults5 and exposed as text through GetConfig and SetConfig.
 */
using SBCustomCertStorage;
using SBDC;
using SBDCJSONEnc;
using SBDCSec;
using SBDCXMLEnc;
using SBMessages;
using SBStrUtils;
using SBUtils;
using SBXMLSec;
using SBXMLSig;
using SBXMLUtils;
using SBXMLCore;
using System;
using SBConstants;

namespace Core
{
    /// <summary>
    /// Signing component registered under the label "XMLSigner"; all signing parameters other than
    /// the fields declared here live in NewSignature (cast to XmlSignatureItem) and in inherited
    /// members.
    /// </summary>
    [TypeInfoAttribute("XMLSigner", 1794 , "")]
	public class XmlSignerComponent : XmlSignatureProcessor
	{
		#region Constructor, the destructor and overrided methods
		/// <summary>
		/// SetEventSink runs first so that events raised while defaults are applied can already
		/// reach an owner that implements IXmlReferenceEvents; FSigner is cleared before
		/// ResetDefaults5, so that call finds no signer to release.
		/// </summary>
		public XmlSignerComponent (object Owner, object Param) : base(Owner, Param) {
			SetEventSink(Owner);
			Label = "XMLSigner";
			FSigner = null;
			ResetDefaults5();
		}

		/// <exclude/>
		public override void  DisposeManaged ()
		{
			base.DisposeManaged();
		}

		/// <exclude/>
		public override ComponentBase.ValueConverter GetConverter()
		{
			// Every instance returns the same static factory object, which doubles as the
			// ValueConverter that GetConfig and SetConfig use to format and parse property text.
			return XmlSignerComponent.ComponentFactory.Instance35;
		}

		/// <summary>
		/// Exists only for the length of one signing call: PrepareSigner assigns it and
		/// ReleaseSigner disposes it and sets it to null, so any member that reads it outside that
		/// window gets null.
		/// </summary>
		protected internal SBXMLSig.TElXMLSigner FSigner;
		#endregion

		#region Class consts
		/// <exclude/>
		public class ComponentFactory : XmlSignatureProcessor.ComponentFactory
		{
			/// <exclude/>
			public static readonly XmlSignerComponent.ComponentFactory Instance35;
			
			protected internal ComponentFactory() : base() {}
			
			/// <summary>
			/// The static constructor creates the single shared factory before any member of the
			/// nested class is first used, so Instance35 is never null when GetConverter reads it.
			/// </summary>
			static ComponentFactory() 
			{
				Instance35 = new XmlSignerComponent.ComponentFactory();
			}

			/// <exclude/>
			public override System.Type GetComponentType()
			{
				return typeof(XmlSignerComponent);
			}

			/// <exclude/>
			public override object CreateComponent(object Owner, object Param)
			{
				return new XmlSignerComponent(Owner, Param);
			}
		}
		#endregion

		/// <summary>
		/// Stays null unless the owner passed to the constructor implements IXmlReferenceEvents;
		/// every Raise and Notify method checks for null, so without such an owner those events are
		/// silently dropped.
		/// </summary>
		protected internal IXmlReferenceEvents EventSink;

		/// <summary>
		/// Holds "xml", "data" or "base64" in the casing the caller used, or "XML" by default;
		/// every reader compares it case-insensitively.
		/// </summary>
		protected internal string InputType;
		/// <summary>
		/// Empty by default; when it is still empty at signing time with signature type 2,
		/// AddDefaultReference writes a random "id-" value into the signer's copy, not into this
		/// field.
		/// </summary>
		protected internal string EnvelopingObjectID;
		protected internal string EnvelopingObjectEncoding;
		protected internal string EnvelopingObjectMimeType;
		/// <summary>
		/// Empty means "include all chain certificates or none", depending on
		/// IncludeAllChainCertificates; non-empty entries are positions in SigningCertificateList,
		/// and out-of-range positions are skipped while signing.
		/// </summary>
		protected internal int[] KeyInfoX509ChainIndices;
		protected internal bool IncludeAllChainCertificates;
		/// <summary>
		/// When true, each certificate goes into its own X509Data key info element rather than one
		/// element holding the whole storage.
		/// </summary>
		protected internal bool UseMultipleX509DataNodes;

		/// <summary>
		/// Restores every setting declared in this class and disposes any signer left over from an
		/// interrupted call; the constructor and ClearState both call it.
		/// </summary>
		internal void ResetDefaults5() {
			((XmlSignatureItem)NewSignature).AdesSignatureLevels = 1;
		    InputType = "XML";
		    EnvelopingObjectID = "";
		    EnvelopingObjectEncoding = "";
		    EnvelopingObjectMimeType = "";
		    if (FSigner != null) {
		        ReleaseSigner();
		    }
		    // Resizing to zero leaves an empty array, which together with
		    // IncludeAllChainCertificates = true gives the "all" chain setting that GetConfig
		    // reports.
		    KeyInfoX509ChainIndices = ValueUtilities.ResizeInts(KeyInfoX509ChainIndices, 0);
		    IncludeAllChainCertificates = true;
		    UseMultipleX509DataNodes = false;
		}
		
		/// <summary>
		/// Adds one reference to FSigner when the caller registered none. The form of the reference
		/// depends on FSigner.SignatureType as it stands at the moment of the call, so callers that
		/// later change the type must call this first.
		/// </summary>
		protected internal void AddDefaultReference(SBXMLCore.TElXMLDOMElement SigElement) {
		    // Type 4 needs a target element; with a null element the method adds nothing rather
		    // than failing on SigElement.ParentNode below.
		    if ((FSigner.SignatureType == 4) && (!StreamUtils.IsNotNull(SigElement))) return;
		    SBXMLSec.TElXMLReference Ref = new SBXMLSec.TElXMLReference();
		    FSigner.References.Add(Ref);
		    // The digest method follows the hash algorithm named in NewSignature, so changing
		    // HashAlgorithm before signing also changes this reference's digest.
		    Ref.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(NewSignature.DigestAlgorithm));
		    if (FSigner.SignatureType == 4) {
		        string TargetURI;
		        // An element whose parent is the document itself is the root, so the reference URI
		        // is empty and the whole document is referenced; any other element is referenced
		        // through its id attribute.
		        if ((SigElement.ParentNode as SBXMLCore.TElXMLDOMDocument) != null) TargetURI = ""; else {
		            TargetURI = XmlSignatureHelper.GetElementId(SigElement, idAttributeName, idAttributeNamespaceUri);
		            if ((TargetURI == null ? 0 : TargetURI.Length) <= 0) {
		                // An element without an id receives a random one bounded by int.MaxValue,
		                // written into the element itself; for example 48213 gives the attribute
		                // "id-48213" and the URI "#id-48213".
		                TargetURI = "id-" + ValueUtilities.LongToString(SBRandom.__Global.SBRndGenerate(2147483647));
		                XmlSignatureHelper.SetElementId(SigElement, TargetURI, idAttributeName, idAttributeNamespaceUri);
		            }
		            TargetURI = "#" + TargetURI;
		        }
		        Ref.URI = TargetURI;
		        Ref.URINode = SigElement;
		        // The enveloped-signature transform keeps the signature element, which is later
		        // saved inside the referenced element, out of its own digest.
		        Ref.TransformChain.AddEnvelopedSignatureTransform();
		    } else if (FSigner.SignatureType == 2) {
		        // The generated id is stored on FSigner, so CreateEnvelopingObject and
		        // CreateEnvelopingObjectFromNodes, which read FSigner.EnvelopingObjectID, give the
		        // Object element the same id that this reference points to.
		        if ((FSigner.EnvelopingObjectID == null ? 0 : FSigner.EnvelopingObjectID.Length) == 0) FSigner.EnvelopingObjectID = "id-" + ValueUtilities.LongToString(SBRandom.__Global.SBRndGenerate(2147483647));
		        Ref.URI = "#" + FSigner.EnvelopingObjectID;
		        Ref.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
		    } else {
		        // Every other type gets detachedResourceUri; the content comes from the data
		        // document or data bytes when IsDetachedInputSpecified is true, otherwise from the
		        // input document or the input bytes.
		        Ref.URI = detachedResourceUri;
		        if (IsDetachedInputSpecified()) {
		            if (IsXmlDataType()) {
		                Ref.URINode = FDataDocument.DocumentElement;
		                // XML content is referenced as a node and needs an explicit
		                // canonicalization transform; byte content is digested as a copy of the
		                // byte array, so later changes to the caller's array do not alter it.
		                Ref.TransformChain.AddCanonicalizationTransform(1);
		            } else {
		                Ref.URIData = SBBufferUtils.__Global.CloneArray(dataBytes);
		            }
		        } else if (IsXmlInput()) {
		            Ref.URINode = FXMLDocument.DocumentElement;
		            Ref.TransformChain.AddCanonicalizationTransform(1);
		        } else {
		            Ref.URIData = SBBufferUtils.__Global.CloneArray(RawCertificate);
		        }
		    }
		}
		
		/// <summary>
		/// Core of all three signing entry points. ARemoteSign routes the signature through
		/// HandleRemoteSign, and AAsyncSign starts a request that returns a TElDCAsyncState, which
		/// is the only non-null result. Flags counts nesting: only the outer call (Flags == 0)
		/// checks input sources and reloads the documents, and only nested calls (Flags &gt; 1
		/// after the increment) extract the produced signature element.
		/// </summary>
		protected internal SBDC.TElDCAsyncState InternalSign(bool ARemoteSign, bool AAsyncSign) {
			SBDC.TElDCAsyncState ___Result = null;
		    System.Exception x;
		    // Outputs are cleared before any check can throw, so a failed call never leaves the
		    // result of an earlier signature readable.
		    SigningData = ValueUtilities.EmptyBytes();
		    XmlSignatureItem SigParams = (XmlSignatureItem)(NewSignature);
		    SigParams.ResetChainState();
		    SigParams.SignedDataBytes = ValueUtilities.EmptyBytes();
		    if (Flags == 0) {
		        // Without XML input, signature type 4 has no document to place the signature in,
		        // so it is rejected.
		        if ((!IsXmlInput()) && (SigParams.SignatureKind == 4)) ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
		        // With XML input and any signature type other than 1, an input document must come
		        // from ServerUrl, CertificateStream or RawCertificate.
		        if ((IsXmlInput() && SigParams.SignatureKind != 1 && ValueUtilities.IsNullOrEmptyString(ServerUrl)) && ((CertificateStream == null) && ((RawCertificate == null ? 0 :  RawCertificate.Length) == 0))) ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
		        if ((!ValueUtilities.IsNullOrEmptyString(ProxyHost)) && (InputStream2 != null)) ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
		    }
		    // A canonicalization method code of 0 is rejected here rather than passed on to the
		    // signer.
		    if (SigParams.CanonicalizationMethodCode == 0) ValueUtilities.ThrowWithCode(1048578, "Requires an explicit canonicalization method");
		    // A local private key is required only for ordinary synchronous signing; remote
		    // signing, async signing and HMAC signing each get their key material elsewhere.
		    if ((!ARemoteSign && !AAsyncSign) && !SigParams.HmacSigningUsed) {
		        if (!StreamUtils.IsNotNull(SigningCertificateEntry) || (!StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))) ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
		        if (!SigningCertificateEntry.NativeCertificate.PrivateKeyExists) ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
		    }
		    // Each outer call disposes the previous documents and starts from empty ones, so
		    // nothing left from an earlier Sign leaks into this one.
		    if (Flags == 0) {
		        {object tmp = FXMLDocument; ValueUtilities.DisposeAndNull(ref tmp); FXMLDocument = (SBXMLCore.TElXMLDOMDocument)tmp;};
		        FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
		        {object tmp = FDataDocument; ValueUtilities.DisposeAndNull(ref tmp); FDataDocument = (SBXMLCore.TElXMLDOMDocument)tmp;};
		        FDataDocument = new SBXMLCore.TElXMLDOMDocument();
		        if (IsXmlInput()) {
		            // XML input is parsed only when one of the three input sources is set;
		            // otherwise FXMLDocument stays an empty document. Non-XML input is read into
		            // RawCertificate by LoadInputFile, and bytes set directly in RawCertificate
		            // are used as they are.
		            if (((!ValueUtilities.IsNullOrEmptyString(ServerUrl) || StreamUtils.IsNotNull(CertificateStream)) || ((RawCertificate == null ? 0 :  RawCertificate.Length)>0))) LoadInputDocument();
		        } else if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) || StreamUtils.IsNotNull(CertificateStream)) LoadInputFile();
		        try {
		            LoadSignatures();
		            NotifyDocumentLoaded();
		            // Existing signatures are validated at load time only when Closing is set and
		            // at least one verifier was found.
		            if (Closing && (FVerifiers.Count > 0)) ValidateAllSignatures(false);
		        } catch (SecureBlackboxErrorBase) {
		            throw;
		        } catch (System.Exception ex) { x = ex;
		            StreamUtils.ThrowWithMessage(x, "Failed to load the file");
		        }
		    }
		    // _Done stays false unless the whole body completes, and EndOperation receives it in
		    // the outer finally block whether the call succeeds or throws.
		    bool _Done = false;
		    Flags ++;
		    try {
		        SBXMLCore.TElXMLDOMElement SigLocationElement = null;
		        SBXMLCore.TElXMLDOMNode XMLDocRefNode = null;
		        SBXMLSec.TElXMLKeyInfoX509Data SigKeyData = null;
		        SBXMLSec.TElXMLKeyInfoHMACData HMACKeyData = null;
		        SBXMLCore.TElXMLDOMDocument XMLDocument = null;
		        SBXMLSig.TElXMLObject EnvelopingObject = null;
		        FSigner = PrepareSigner();
		        // Data sources are loaded only for type 1 (SaveDetached) and only when at least
		        // one of the data file name, data stream or data bytes is set.
		        if ((FSigner.SignatureType == 1) && ((ValueUtilities.IsNullOrEmptyString(dataFileName) == false || dataStream != null) || ((dataBytes != null ?  dataBytes.Length : 0) > 0))) {
		            if ((ValueUtilities.IsNullOrEmptyString(dataFileName) && (dataStream == null)) && ((dataBytes != null ?  dataBytes.Length : 0) == 0)) ValueUtilities.ThrowWithCode(1048578, "Neither data filename nor a data stream have been provided");
		            if (!ValueUtilities.IsNullOrEmptyString(dataFileName) && (dataStream != null)) ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");
		            if (ValueUtilities.IsNullOrEmptyString(dataFileName) == false && !System.IO.File.Exists(dataFileName)) ValueUtilities.ThrowWithCode(39845890, "Data file does not exist");
		            // XML data is parsed into FDataDocument; other data is read into bytes only
		            // from a file or stream, and bytes set directly in dataBytes are used as they
		            // are.
		            if (IsXmlDataType()) LoadDataDocument(); else if (!ValueUtilities.IsNullOrEmptyString(dataFileName) || StreamUtils.IsNotNull(dataStream)) LoadDataBytes();
		        }
		        // Only an AsyncDocumentState.Priority of 0 is accepted, which selects PKCS#1
		        // remote signing; AsyncDocumentState.Enabled decides whether the hash is computed
		        // outside the signer.
		        if (ARemoteSign) {
		            if (AsyncDocumentState.Priority == 0) {
		                FSigner.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
		            } else ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
		            FSigner.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;
		            FSigner.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(HandleRemoteSign);
		        }
		        // Collects the certificates for the KeyInfo element and is disposed in the finally
		        // block below, on both success and failure.
		        SBCustomCertStorage.TElMemoryCertStorage SigCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
		        try {
		            string SignatureLocation = "";
		            if (FSigner.SignatureType == 4) {
		                // Type 4 needs an existing element found from IdValue (exposed as
		                // InputFileName); a lookup that finds nothing stops signing with a
		                // not-found error.
		                SigLocationElement = DoPrepareEnvelopedSignatureLocation(FXMLDocument, SigParams.IdValue, Namespaces);
		                if (!StreamUtils.IsNotNull(SigLocationElement)) ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + SigParams.IdValue);
		            } else if (FSigner.SignatureType == 2) {
		                if (IsXmlInput()) {
		                    SBXMLCore.TElXMLNodeSet NodeSet = XmlSignatureHelper.FindXMLNodeSet(FXMLDocument, SigParams.IdValue, Namespaces);
		                    try {
		                        if (StreamUtils.IsNotNull(NodeSet) == false || (NodeSet.Count == 0)) ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + SigParams.IdValue);
		                        // A single matching node keeps type 2 and marks where the
		                        // signature goes. Several nodes switch the signature to type 4:
		                        // they are moved into an Object element and the signature is
		                        // placed in the first node's parent.
		                        if (NodeSet.Count == 1) XMLDocRefNode = NodeSet[0]; else {
		                            // The default reference is added while the type is still 2, so
		                            // it points to the Object element's "#id" rather than taking
		                            // the type 4 path, which would return without a reference
		                            // because the element is null.
		                            if (DataObjects.Count == 0) AddDefaultReference(null);
		                            FSigner.SignatureType = 4;
		                            SigLocationElement = (SBXMLCore.TElXMLDOMElement)(NodeSet[0].ParentNode);
		                            EnvelopingObject = CreateEnvelopingObjectFromNodes(NodeSet);
		                        }
		                    } finally { {object tmp = NodeSet; ValueUtilities.DisposeAndNull(ref tmp); NodeSet = (SBXMLCore.TElXMLNodeSet)tmp;}}
		                } else {
		                    // Non-XML input is wrapped in an Object element with the enveloping
		                    // reference, then the signer is switched to type 1, so the signature
		                    // is saved detached into a fresh document.
		                    if (DataObjects.Count == 0) AddDefaultReference(null);
		                    FSigner.SignatureType = 1;
		                    EnvelopingObject = CreateEnvelopingObject();
		                }
		            } else {
		                // Only the type 1 path passes a location, detachedResourceUri, to the
		                // reference copying below; types 2 and 4 pass an empty string.
		                SignatureLocation = detachedResourceUri;
		            }
		            // Caller-added references replace the default one; they resolve against the
		            // data document and data bytes when detached data is given, otherwise against
		            // the input document and input bytes.
		            if (DataObjects.Count > 0) {
		                if (IsDetachedInputSpecified()) XmlSignatureHelper.CopyReferencesAndSetup(DataObjects, FSigner.References, FDataDocument, dataBytes, Namespaces, idAttributeName, idAttributeNamespaceUri, SBXMLUtils.__Global.StringToXMLString(SignatureLocation)); else XmlSignatureHelper.CopyReferencesAndSetup(DataObjects, FSigner.References, FXMLDocument, RawCertificate, Namespaces, idAttributeName, idAttributeNamespaceUri, SBXMLUtils.__Global.StringToXMLString(SignatureLocation));
		            } else if (FSigner.References.Count == 0) AddDefaultReference(SigLocationElement);
		            // The signing certificate is added first, so it sits at index 0 of the
		            // storage; the single-certificate key info below relies on that position.
		            if (StreamUtils.IsNotNull(SigningCertificateEntry) && StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate)) SigCertStorage.Add(SigningCertificateEntry.NativeCertificate, true);
		            // For example, KeyInfoX509Chain "0,2" with a two-entry SigningCertificateList
		            // adds entry 0 and skips 2, because 2 is not below Count; an empty index list
		            // adds either the whole list or nothing.
		            if ((KeyInfoX509ChainIndices == null ?  0 :  KeyInfoX509ChainIndices.Length) == 0) {
		                if (IncludeAllChainCertificates) StorageCopier.CopyCertificates(SigningCertificateList, SigCertStorage, false);
		            } else if (StreamUtils.IsNotNull(SigningCertificateList)) for (int i = 0; i < ((KeyInfoX509ChainIndices == null ?  0 :  KeyInfoX509ChainIndices.Length)); i++) {
		                if ((KeyInfoX509ChainIndices[i] >= 0) && (KeyInfoX509ChainIndices[i] < SigningCertificateList.Count)) {
		                    CertificateEntry ITem = SigningCertificateList[KeyInfoX509ChainIndices[i]];
		                    if (StreamUtils.IsNotNull(ITem.NativeCertificate)) SigCertStorage.Add(ITem.NativeCertificate, false);
		                }
		            }
		            if (SigCertStorage.Count > 0) {
		                // With multiple nodes the main key info holds only the first certificate,
		                // normally the signing one; the rest are added as separate elements after
		                // GenerateSignature.
		                if (UseMultipleX509DataNodes) {
		                    SigKeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
		                    SigKeyData.IncludeKeyValue = IncludeKeyValue;
		                    SigKeyData.IncludeDataParams = KeyInfoDetails;
		                    SigKeyData.Certificate = SigCertStorage[0];
		                    FSigner.KeyData = SigKeyData;
		                } else {
		                    SigKeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
		                    SigKeyData.IncludeKeyValue = IncludeKeyValue;
		                    SigKeyData.IncludeDataParams = KeyInfoDetails;
		                    SigKeyData.CertStorage = SigCertStorage;
		                    FSigner.KeyData = SigKeyData;
		                }
		            }
		            // HMAC key data replaces any X.509 key data assigned above, and the MAC method
		            // is derived from the digest algorithm name; otherwise the signature method is
		            // chosen from the collected certificates and the PSS setting.
		            if (SigParams.HmacSigningUsed) {
		                HMACKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
		                HMACKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(HmacKey);
		                FSigner.KeyData = HMACKeyData;
		                FSigner.SignatureMethodType = 1;
		                FSigner.MACMethod = SBXMLSec.__Global.GetMACMethodFromDigestMethod(SBXMLSec.__Global.HashAlgorithmToDigestMethod(CryptoHelpers.GetHashAlgorithmId(SigParams.DigestAlgorithmName)));
		            } else {
		                FSigner.SignatureMethodType = 0;
		                FSigner.SignatureMethod = XmlSignatureHelper.ConvertSignatureMethod(SigCertStorage, CryptoHelpers.GetHashAlgorithmId(SigParams.DigestAlgorithmName), SigParams.PssUsed, true);
		            }
		            // Order of hooks: OnPrepareSignature and the PrepareSignature intercept see
		            // the configured signer before generation; OnBeforeSign and BeforeSign see it
		            // after the objects and extra key info are added; OnAfterSign follows saving.
		            OnPrepareSignature();
		            RaiseIntercept(0, Label + ".PrepareSignature.XMLSigner", FSigner);
		            if (AAsyncSign) FSigner.GenerateSignatureAsync(); else FSigner.GenerateSignature();
		            BeforeXMLSign(FSigner);
		            // Ownership of the Object passes to the signature, and the local is set to
		            // null so the finally block does not dispose an object the signature now
		            // holds.
		            if (StreamUtils.IsNotNull(EnvelopingObject)) {
		                FSigner.Signature.Objects.Add(EnvelopingObject);
		                EnvelopingObject = null;
		            }
		            SigParams.ReferenceSet.AddObjectsTo(FSigner.Signature.Objects, FXMLDocument);
		            // Starts at 1 because index 0 is already in the main key info set up above;
		            // each extra element calls Update after its fields are filled and before it is
		            // added.
		            if (((SigCertStorage.Count > 1) && UseMultipleX509DataNodes)) {
		                for (int i = 1; i < SigCertStorage.Count; i++) {
		                    SBXMLSec.TElXMLKeyInfoX509Data ExtraKeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
		                    ExtraKeyData.IncludeKeyValue = IncludeKeyValue;
		                    ExtraKeyData.IncludeDataParams = KeyInfoDetails;
		                    ExtraKeyData.Certificate = SigCertStorage[i];
		                    ExtraKeyData.Update();
		                    FSigner.Signature.KeyInfo.Add(ExtraKeyData);
		                }
		            }
		            OnBeforeSign();
		            RaiseIntercept(0, Label + ".BeforeSign.XMLSigner", FSigner);
		            try {
		                // Tells Formatting where the signature will sit: beside the referenced
		                // node for type 2, inside the target element for type 4, and nowhere for
		                // detached output; tsbXMLFormatElementEventCallback reads this while
		                // saving.
		                if ((FSigner.SignatureType == 2) && StreamUtils.IsNotNull(XMLDocRefNode)) Formatting.SetParent(XMLDocRefNode.ParentNode, XMLDocRefNode); else if (FSigner.SignatureType == 4) Formatting.SetParent(SigLocationElement, null); else Formatting.SetParent(null, null);
		                // An insert-before element is honoured only for type 4; for every other
		                // type any earlier InsertBeforeNode is cleared.
		                if ((FSigner.SignatureType == 4) && !ValueUtilities.IsNullOrEmptyString(insertBeforeElement)) {
		                    FSigner.InsertBeforeNode = XmlSignatureHelper.FindXMLNode(FXMLDocument, insertBeforeElement, Namespaces);
		                    if (!StreamUtils.IsNotNull(FSigner.InsertBeforeNode)) ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + insertBeforeElement);
		                } else FSigner.InsertBeforeNode = null;
		                if (!AAsyncSign) {
		                    if (FSigner.SignatureType == 1) {
		                        // The detached signature becomes the new FXMLDocument, and the old
		                        // input document is disposed right away.
		                        XMLDocument = FXMLDocument;
		                        FXMLDocument = FSigner.SaveDetached();
		                        {object tmp = XMLDocument; ValueUtilities.DisposeAndNull(ref tmp); XMLDocument = (SBXMLCore.TElXMLDOMDocument)tmp;};
		                    } else if (FSigner.SignatureType == 2) {
		                        FSigner.SaveEnveloping(XMLDocRefNode);
		                    } else {
		                        FSigner.SaveEnveloped(SigLocationElement);
		                    }
		                } else {
		                    // Async type 1 swaps in a new empty document as the request's
		                    // reference node; for other types the request uses the signature
		                    // location element when there is one.
		                    if (FSigner.SignatureType == 1) {
		                        XMLDocument = FXMLDocument;
		                        FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
		                        XMLDocRefNode = FXMLDocument;
		                    } else if (StreamUtils.IsNotNull(SigLocationElement)) {
		                        XMLDocRefNode = SigLocationElement;
		                    }
		                    // As with remote signing, only AsyncDocumentState.Priority 0 is
		                    // supported, and it maps to PKCS#1.
		                    Messaging.TSBDCAsyncSignMethod AsyncSignMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
		                    if (AsyncDocumentState.Priority == 0) {
		                        AsyncSignMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
		                    } else ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
		                    SBDCSec.TElDCClientPSKRequestSignatureHandler SignatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
		                    SBDCSec.TElDCParameters SigningParams = new SBDCSec.TElDCParameters();
		                    try {
		                        // A non-empty AsyncDocumentState.Tag is sent as an extra UTF-8
		                        // parameter under the key shown; an empty or null Tag sends
		                        // nothing.
		                        if ((AsyncDocumentState.Tag == null ? 0 : AsyncDocumentState.Tag.Length) > 0) SigningParams.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
		                        // The request is authenticated with a pre-shared key whose id
		                        // comes from AsyncDocumentState.Title and whose secret comes from
		                        // AsyncDocumentState.Url; the handler and parameters are disposed
		                        // as soon as InitiateAsyncSign returns or throws.
		                        SignatureHandler.KeyID = AsyncDocumentState.Title;
		                        SignatureHandler.KeySecret = AsyncDocumentState.Url;
		                        SigningParams.AsyncSignMethod = AsyncSignMethod;
		                        SigningParams.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
		                        SigningParams.SecurityParameters.SignatureHandler = SignatureHandler;
		                        SigningParams.SecurityParameters.UseAuthenticatedRequests = true;
		                        SigningParams.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
		                        SigningParams.PublicKeyAlgorithm = AsyncDocumentState.Code;
		                        SigningParams.DocumentID = AsyncDocumentState.Notes;
		                        ___Result = FSigner.InitiateAsyncSign(SigningParams, ref XMLDocRefNode, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));
		                    } finally {
		                        {object tmp = SigningParams; ValueUtilities.DisposeAndNull(ref tmp); SigningParams = (SBDCSec.TElDCParameters)tmp;};
		                        {object tmp = SignatureHandler; ValueUtilities.DisposeAndNull(ref tmp); SignatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)tmp;};
		                    }
		                }
		            } catch (System.Exception ex) { x = ex;
		                StreamUtils.ThrowWithMessage(x, "Failed to sign data");
		            }
		            // A copy of the signature value is exposed through SignedDataBytes, so it
		            // stays valid after the signer is released below.
		            SigParams.SignedDataBytes = SBBufferUtils.__Global.CloneArray(FSigner.Signature.SignatureValue.Value);
		            OnAfterSign();
		            RaiseIntercept(0, Label + ".AfterSign.XMLSigner", FSigner);
		            // Only nested calls hand the produced Signature element to ExtractSignature.
		            if (Flags > 1) ExtractSignature(FSigner.Signature.XMLElement);
		        } finally {
		            // KeyData is cleared before the key data objects are disposed, so the signer
		            // does not keep a reference to a disposed object before it is released.
		            FSigner.KeyData = null;
		            {object tmp = SigKeyData; ValueUtilities.DisposeAndNull(ref tmp); SigKeyData = (SBXMLSec.TElXMLKeyInfoX509Data)tmp;};
		            {object tmp = HMACKeyData; ValueUtilities.DisposeAndNull(ref tmp); HMACKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)tmp;};
		            {object tmp = SigCertStorage; ValueUtilities.DisposeAndNull(ref tmp); SigCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;};
		            {object tmp = XMLDocument; ValueUtilities.DisposeAndNull(ref tmp); XMLDocument = (SBXMLCore.TElXMLDOMDocument)tmp;};
		            ReleaseSigner();
		            // Input bytes read from ServerUrl or CertificateStream are dropped after every
		            // call; bytes the caller placed in RawCertificate directly are kept.
		            if ((!ValueUtilities.IsNullOrEmptyString(ServerUrl) || StreamUtils.IsNotNull(CertificateStream))) RawCertificate = ValueUtilities.EmptyBytes();
		            {object tmp = EnvelopingObject; ValueUtilities.DisposeAndNull(ref tmp); EnvelopingObject = (SBXMLSig.TElXMLObject)tmp;};
		        }
		        _Done = true;
		    } finally {
		        EndOperation(_Done);
		    }
		    // Null for synchronous and remote signing; SignAsyncBegin serializes and disposes the
		    // returned state.
		    return ___Result;
		}
		
		/// <summary>
		/// True for type 1 when a data file, stream or bytes are set, or when no input source is
		/// set at all. For example, type 1 with only RawCertificate set gives false, so the input
		/// bytes are signed instead.
		/// </summary>
		protected internal bool IsDetachedInputSpecified() {
			return (FSigner.SignatureType == 1) && (((ValueUtilities.IsNullOrEmptyString(dataFileName) == false || dataStream != null) || (dataBytes != null ? dataBytes.Length : 0) > 0) || (ValueUtilities.IsNullOrEmptyString(ServerUrl) && ((CertificateStream == null) && ((RawCertificate == null ?  0 :  RawCertificate.Length) == 0))));
		}
		
		protected internal bool IsXmlInput() {
			bool ___Result = SBStrUtils.__Global.StringEquals(InputType, "xml", true);
			return ___Result;
		}
		
		/// <summary>
		/// The text is split into an array so event handlers can replace it in place; it is joined
		/// back after the event, so a handler's changes reach the signer's output.
		/// </summary>
		protected internal void HandleFormatText(object Sender, ref string Text, short ItemType, int ItemIndex, string ItemName) {
		    Formatting.WrapBase64Lines(ref Text, ItemType, ItemIndex, ItemName);
		    string[] TextParts = ValueUtilities.PackString(Text);
		    RaiseFormatText(TextParts, ItemType, ItemIndex, ItemName);
		    Text = ValueUtilities.UnpackString(TextParts);
		}
		
		/// <summary>
		/// Runs for each element the signer formats while saving. At Level 1 it can swap in custom
		/// KeyInfo XML and, after the formatting event, places the start-tag whitespace outside the
		/// signature element so the surrounding document stays indented.
		/// </summary>
		protected internal void tsbXMLFormatElementEventCallback(object Sender, SBXMLCore.TElXMLDOMElement Element, int Level, string Path, ref string StartTagWhitespace, ref string EndTagWhitespace) {
		    if (Level == 1 && !ValueUtilities.IsNullOrEmptyString(KeyInfoCustomXml)) XmlSignatureHelper.ReplaceKeyInfoWithCustomXML(Element, KeyInfoCustomXml);
		    Formatting.FormatElement(Element, Level, Path, ref StartTagWhitespace, ref EndTagWhitespace);
		    string[] StartWhitespaceParts = ValueUtilities.PackString(StartTagWhitespace);
		    string[] EndWhitespaceParts = ValueUtilities.PackString(EndTagWhitespace);
		    RaiseFormatElement(StartWhitespaceParts, EndWhitespaceParts, Level, Path, XmlSignatureHelper.XMLElementHasChildElements(Element));
		    StartTagWhitespace = ValueUtilities.UnpackString(StartWhitespaceParts);
		    EndTagWhitespace = ValueUtilities.UnpackString(EndWhitespaceParts);
		    // The extra whitespace is added only when there is some and Formatting agrees, which
		    // depends on whether the signature is not type 2 and no other signatures are being
		    // added.
		    if ((Level == 1 && (StartTagWhitespace == null ? 0 : StartTagWhitespace.Length) > 0) && Formatting.ShouldIndentBeforeMain(FSigner.SignatureType != 2 && NewSignatures.Count == 0)) {
		        // Detached output, or a signature with no element parent, gets the whitespace as a
		        // text node at the end of the owner document.
		        if (FSigner.SignatureType == 1 || (!(Formatting.ParentNode as SBXMLCore.TElXMLDOMElement != null))) Element.OwnerDocument.AppendChild(Element.OwnerDocument.CreateTextNode(StartTagWhitespace)); else
		            if (FSigner.SignatureType == 4) {
		            // Inside a type 4 parent whose last child is whitespace-only text, the
		            // indentation is inserted before that text; otherwise it is appended followed
		            // by a newline and level 0 indentation, so the parent's closing tag starts on
		            // its own line.
		            if (StreamUtils.IsNotNull(Formatting.ParentNode.LastChild) && Formatting.ParentNode.LastChild.NodeType == 3 && ValueUtilities.IsNullOrEmptyString(ValueUtilities.TrimOrEmpty(Formatting.ParentNode.LastChild.NodeValue)))
		                SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartTagWhitespace, Formatting.ParentNode as SBXMLCore.TElXMLDOMElement, Formatting.ParentNode.LastChild);
		            else {
		                SBXMLUtils.__Global.AddTextToXMLElement(StartTagWhitespace, Formatting.ParentNode as SBXMLCore.TElXMLDOMElement);
		                SBXMLUtils.__Global.AddTextToXMLElement("\n" + Formatting.GetIndentation(0), Formatting.ParentNode as SBXMLCore.TElXMLDOMElement);
		            }
		        } else if (StreamUtils.IsNotNull(Formatting.RefNode)) SBXMLUtils.__Global.InsertTextBeforeXMLElement(StartTagWhitespace, Formatting.ParentNode as SBXMLCore.TElXMLDOMElement, Formatting.RefNode); else
		            SBXMLUtils.__Global.AddTextToXMLElement(StartTagWhitespace, Formatting.ParentNode as SBXMLCore.TElXMLDOMElement);
		    }
		}
		
		/// <summary>
		/// Events reach only EventSink; nothing is sent to Listener here.
		/// </summary>
		protected internal virtual void RaiseFormatText(string[] TextParts, int ItemType,
				int ItemIndex, string ItemName) {
				if (EventSink != null) {
					EventSink.FireFormatText(TextParts, ItemType, ItemIndex, ItemName);
				}
		}
		
		/// <exclude/>
		/// <param name="StartWhitespaceParts"></param>
		/// <param name="EndWhitespaceParts"></param>
		/// <param name="Level"></param>
		/// <param name="Path"></param>
		/// <param name="HasChildElements"></param>
		protected internal virtual void RaiseFormatElement(string[] StartWhitespaceParts, string[] EndWhitespaceParts,
				int Level, string Path, bool HasChildElements) {
				if (EventSink != null) {
					EventSink.FireFormatElement(StartWhitespaceParts, EndWhitespaceParts, Level, Path, HasChildElements);
				}
		}
		
		/// <summary>
		/// A Listener, when present, receives the event instead of EventSink, never both; this
		/// assumes the Listener implements IReferenceValidationEvents.
		/// </summary>
		protected internal override void RaiseResolveReference(int Index, string Value) {
			if (Listener != null) {
				(Listener as IReferenceValidationEvents).FireResolveReference(Index, Value);
			} else {
				if (EventSink != null) {
					EventSink.FireResolveReference(Index, Value);
				}
			}
		}
		
		/// <summary>
		/// External-sign data always goes to EventSink, even when a Listener is set.
		/// </summary>
		protected internal override void NotifyContainerInfo(string OperationId, string HashAlgorithm, string Pars,
				string Data, string[] SignedData) {
			if (EventSink != null) {
				EventSink.FireExternalSign(OperationId, HashAlgorithm, Pars, Data, SignedData);
			}
		}

		/// <summary>
		/// Listener takes precedence over EventSink, the same routing as RaiseResolveReference.
		/// </summary>
		protected internal override void NotifyNotification(string Notification, string Data) {
			if (Listener != null) {
				Listener.FireNotification(Notification, Data);
			} else {
				if (EventSink != null) {
					EventSink.FireNotification(Notification, Data);
				}
			}
		}
		
		/// <summary>
		/// Errors follow the same routing: Listener when set, otherwise EventSink, otherwise
		/// dropped.
		/// </summary>
		protected internal override void NotifyError(int ErrorCode, string ErrorMessage) {
			if (Listener != null) {
				Listener.FireError(ErrorCode, ErrorMessage);
			} else {
				if (EventSink != null) {
					EventSink.FireError(ErrorCode, ErrorMessage);
				}
			}
		}
		
		/// <summary>
		/// An owner that does not implement the interface leaves EventSink unchanged, which is null
		/// after construction.
		/// </summary>
		protected internal virtual void SetEventSink(object Owner) {
			if (Owner is IXmlReferenceEvents) {
				EventSink = (IXmlReferenceEvents)Owner;
			}
		}
		
		/// <summary>
		/// Builds a fresh signer from NewSignature and this component's enveloping settings. It
		/// wires the three callbacks so formatting and reference resolution run back into this
		/// component, so each call's caller must dispose the result, which ReleaseSigner does.
		/// </summary>
		protected internal virtual SBXMLSig.TElXMLSigner PrepareSigner() {
		    XmlSignatureItem SigParams = (XmlSignatureItem)(NewSignature);
			SBXMLSig.TElXMLSigner ___Result = new SBXMLSig.TElXMLSigner(null);;
		    ___Result.SignatureType = SigParams.SignatureKind;
		    ___Result.CanonicalizationMethod = SigParams.CanonicalizationMethodCode;
		    // The inclusive-namespaces prefix list is passed only for canonicalization codes 3 and
		    // 4; other codes leave the signer's default.
		    if ((SigParams.CanonicalizationMethodCode == 3) || (SigParams.CanonicalizationMethodCode == 4)) ___Result.InclusiveNamespacesPrefixList = SigParams.InclusiveNamespacesPrefixes;
		    ___Result.IncludeKey = IncludeKey;
		    ___Result.KeyName = SigParams.KeyName;
		    ___Result.EnvelopingObjectID = EnvelopingObjectID;
		    ___Result.EnvelopingObjectEncoding = EnvelopingObjectEncoding;
		    ___Result.EnvelopingObjectMimeType = EnvelopingObjectMimeType;
		    ___Result.SignatureCompliance = SigParams.Revision;
		    ___Result.OnFormatText += new SBXMLSec.TSBXMLFormatTextEvent(HandleFormatText);
		    ___Result.OnFormatElement += new SBXMLSec.TSBXMLFormatElementEvent(tsbXMLFormatElementEventCallback);
		    ___Result.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(tsbXMLResolveReferenceEventCallback);
		    return ___Result;
		}
		
		/// <summary>
		/// Virtual so a subclass can choose the enveloped signature location differently; by
		/// default the XMLElement value is resolved with the given namespaces, and a null result
		/// makes InternalSign fail.
		/// </summary>
		protected internal virtual SBXMLCore.TElXMLDOMElement DoPrepareEnvelopedSignatureLocation(SBXMLCore.TElXMLDOMDocument XMLDocument, string XMLElement, NamespaceCollection XPathNamespaces) {
		    SBXMLCore.TElXMLDOMElement ___Result = XmlSignatureHelper.FindXMLElement(XMLDocument, XMLElement, XPathNamespaces);;
		    return ___Result;
		}
		
		/// <summary>
		/// Empty hook for subclasses, called after the key and signature method are set and before
		/// GenerateSignature.
		/// </summary>
		protected internal virtual void OnPrepareSignature() {
		    // Do nothing
		}
		
		/// <summary>
		/// Empty hook called after GenerateSignature and the added objects, just before the
		/// signature is saved or the async request is made.
		/// </summary>
		protected internal virtual void OnBeforeSign() {
		    // Do nothing
		}
		
		/// <summary>
		/// Empty hook called after the signature value has been copied into SignedDataBytes.
		/// </summary>
		protected internal virtual void OnAfterSign() {
		    // Do nothing
		}
		
		/// <summary>
		/// Disposes the signer and sets FSigner to null, so calling it again is harmless and the
		/// null checks in ResetDefaults5 work.
		/// </summary>
		protected internal virtual void ReleaseSigner()
		{
		    {object tmp = FSigner; ValueUtilities.DisposeAndNull(ref tmp); FSigner = (SBXMLSig.TElXMLSigner)tmp;};
		}

		/// <exclude/>
		public string GetInputFileName() { 
			// Reads IdValue, which InternalSign uses as the location expression for types 2 and 4,
			// not as a file to open.
			string ___Result = (NewSignature as XmlSignatureItem).IdValue;
			return ___Result;
		}

		/// <exclude/>
		public void SetInputFileName(string value) { 
			(NewSignature as XmlSignatureItem).IdValue = value;
		}

		/// <summary>
		/// Specifies the XML signature type.
		/// </summary>
		public int GetSignatureType(){
			// Stored on the signature parameters; InternalSign reads SignatureKind from the same
			// object when building the signer.
			int ___Result = (NewSignature as XmlSignatureItem).SignatureType;
			return ___Result;
		}

		/// <exclude/>
		public void SetSignatureType([LabelAttribute("XMLSignatureType")] int value )
		{
			(NewSignature as XmlSignatureItem).SignatureType = value;
		}

		/// <summary>
		/// Specifies the algorithm to use for XML canonicalization.
		/// </summary>
		public int GetCanonicalizationMethod()
		{
			// CanonicalizationMethod2 and AddReference read this same value.
			int ___Result = (NewSignature as XmlSignatureItem).XmlCanonicalizationMethod;
			return ___Result;
		}

		/// <exclude/>
		public void SetCanonicalizationMethod ([LabelAttribute("XMLCanonicalizationMethod")] int value) { 
			((XmlSignatureItem)(NewSignature)).XmlCanonicalizationMethod = value;
		}

		/// <summary>
		/// Specifies the hash algorithm used to generate the signature.
		/// </summary>
		public string GetHashAlgorithm ()
		{
			// NewSignature.DigestAlgorithm sets the default reference's digest and each reference
			// added by AddReference and AddDataReference.
			string ___Result = NewSignature.DigestAlgorithm;
			return ___Result;
		}

		/// <exclude/>
		public void SetHashAlgorithm(string value)
		{
			NewSignature.DigestAlgorithm = value;	
		}

		/// <summary>
		/// Specifies the expected signature tag compliance.
		/// </summary>
		public void SetSignatureCompliance(string value) {
			// Maps a name to a Revision number and keeps SignaturePrefix consistent: plain
			// XML-DSig turns "#auto" into "ds", the EBICS variants turn "ds" into "#auto". For
			// example, "ebics_h4" gives Revision 3, and a prefix of "ds" becomes "#auto"; any
			// other prefix is left as set.
			if (SBStrUtils.__Global.StringIsEmpty(value) || SBStrUtils.__Global.StringEquals(value, "XML-DSig", true)) {
				(NewSignature as XmlSignatureItem).Revision = 0;
				if (SBStrUtils.__Global.StringEquals(SignaturePrefix, "#auto")) {
					SignaturePrefix = "ds";
				}
			} else if (SBStrUtils.__Global.StringEquals(value, "EBICS", true)) {
				(NewSignature as XmlSignatureItem).Revision = 1;
				if (SBStrUtils.__Global.StringEquals(SignaturePrefix, "ds")) {
					SignaturePrefix = "#auto";
				}
			} else if (SBStrUtils.__Global.StringEquals(value, "EBICS_H3", true)) {
				(NewSignature as XmlSignatureItem).Revision = 2;
				if (SBStrUtils.__Global.StringEquals(SignaturePrefix, "ds")) {
					SignaturePrefix = "#auto";
				}
			} else if (SBStrUtils.__Global.StringEquals(value, "EBICS_H4", true)) {
				(NewSignature as XmlSignatureItem).Revision = 3;
				if (SBStrUtils.__Global.StringEquals(SignaturePrefix, "ds")) {
					SignaturePrefix = "#auto";
				}
			} else if (SBStrUtils.__Global.StringEquals(value, "EBICS_H5", true)) {
				(NewSignature as XmlSignatureItem).Revision = 4;
				if (SBStrUtils.__Global.StringEquals(SignaturePrefix, "ds")) {
					SignaturePrefix = "#auto";
				}
			} else  ValueUtilities.ThrowWithCode(1048580, "Unsupported signature compliance");
		}

		/// <summary>
		/// Specifies the expected input data format: xml, data or base64.
		/// </summary>
		public void SetInputType(string value){
			// Any value other than the three accepted names, in any casing, falls back to "XML"
			// instead of raising an error.
			if (SBStrUtils.__Global.StringEquals(value, "xml", true)) {
				InputType = value;
			} else if (SBStrUtils.__Global.StringEquals(value, "data", true)) {
				InputType = value;
			} else if (SBStrUtils.__Global.StringEquals(value, "base64", true)) {
				InputType = value;
			} else  InputType = "XML";
		}

		/// <summary>
		/// Handles this class's own configuration names case-insensitively and passes every other
		/// name to the base class; values are formatted through the shared converter.
		/// </summary>
		protected internal override string GetConfig( string PropName) {
			string ___Result;
			if (ValueUtilities.EqualsIgnoreCase(PropName, "EnvelopingObjectID")) {
				___Result = GetConverter().FormatString(EnvelopingObjectID);
			} else {
				if (ValueUtilities.EqualsIgnoreCase(PropName, "EnvelopingObjectEncoding")) {
					___Result = GetConverter().FormatString(EnvelopingObjectEncoding);
				} else {
					if (ValueUtilities.EqualsIgnoreCase(PropName, "EnvelopingObjectMimeType")) {
						___Result = GetConverter().FormatString(EnvelopingObjectMimeType);
					} else {
						if (ValueUtilities.EqualsIgnoreCase(PropName, "SignatureCompliance")) {
							___Result = GetConverter().FormatString(GetSignatureFormatName());
						} else {
							if (ValueUtilities.EqualsIgnoreCase(PropName, "InputType")) {
								___Result = GetConverter().FormatString(InputType);
							} else {
								if (ValueUtilities.EqualsIgnoreCase(PropName, "UseMultipleX509DataNodes")) {
									___Result = GetConverter().FormatBool(UseMultipleX509DataNodes);
								} else {
									// KeyInfoX509Chain reads back as "all", "none" or the index
									// list; for example, after setting "1,3" it returns that list
									// formatted by the converter.
									if (ValueUtilities.EqualsIgnoreCase(PropName, "KeyInfoX509Chain")) {
										if ((KeyInfoX509ChainIndices == null ?  0 :  KeyInfoX509ChainIndices.Length) == 0) {
											if (IncludeAllChainCertificates) {
												___Result = GetConverter().FormatString("all");
											} else {
												___Result = GetConverter().FormatString("none");
											}
										} else {
											___Result = GetConverter().FormatIntArray(KeyInfoX509ChainIndices);
										}
									} else {
										___Result = base.GetConfig(PropName);
									}
								}
							}
						}
					}
				}
			}
			return ___Result;
		}
		
		/// <summary>
		/// Mirrors GetConfig; unknown names go to the base class.
		/// </summary>
		protected internal override void SetConfig(string PropName, string Value) {
		    if (ValueUtilities.EqualsIgnoreCase(PropName, "EnvelopingObjectID")) EnvelopingObjectID = GetConverter().FormatRaw(Value); else if (ValueUtilities.EqualsIgnoreCase(PropName, "EnvelopingObjectEncoding")) EnvelopingObjectEncoding = GetConverter().FormatRaw(Value); else if (ValueUtilities.EqualsIgnoreCase(PropName, "EnvelopingObjectMimeType")) EnvelopingObjectMimeType = GetConverter().FormatRaw(Value); else if (ValueUtilities.EqualsIgnoreCase(PropName, "SignatureCompliance")) SetSignatureCompliance(GetConverter().FormatRaw(Value)); else  if (ValueUtilities.EqualsIgnoreCase(PropName, "InputType"))
		            SetInputType(GetConverter().FormatRaw(Value));
		        else
		        if (ValueUtilities.EqualsIgnoreCase(PropName, "UseMultipleX509DataNodes")) UseMultipleX509DataNodes = GetConverter().ParseBoolValue(Value); else  if (ValueUtilities.EqualsIgnoreCase(PropName, "KeyInfoX509Chain")) {
		            // The chain setting is reset to "all" first, so "all" needs no branch of its
		            // own; "none" only clears the flag, and any other text is parsed as an index
		            // list from the original Value.
		            KeyInfoX509ChainIndices = ValueUtilities.ResizeInts(KeyInfoX509ChainIndices, 0);
		            IncludeAllChainCertificates = true;
		            string Str = ValueUtilities.TrimOrEmpty(GetConverter().FormatRaw(Value));
		            if (ValueUtilities.EqualsIgnoreCase(Str, "none")) IncludeAllChainCertificates = false; else if (!ValueUtilities.EqualsIgnoreCase(Str, "all")) KeyInfoX509ChainIndices = GetConverter().ParseIntArrayValue(Value);
		        } else  base.SetConfig(PropName, Value);
		}
		
		/// <summary>
		/// Base state is cleared first, then this class's settings are restored and any live signer
		/// is released.
		/// </summary>
		protected internal override void ClearState( )
		{
			base.ClearState();
		    ResetDefaults5();
		}
		
		/// <summary>
		/// Adds a reference to the list of references to calculate the digest for.
		/// </summary>
		/// <param name="URI">URI to digest.</param>
		/// <param name="Transforms">List of transforms to be applied when validating this reference, space-delimited.</param>
		/// <param name="IncludeType">If <b>true</b>, the reference type information will be included into the signature.</param>
		[MethodInfoAttribute("AddReference")]
		public int AddReference(string URI, string Transforms, bool IncludeType)
		{
		    // Records the reference in DataObjects for InternalSign to copy. URI goes into
		    // CustomPrefix, Transforms into ValueMode and IncludeType into IsEnabled, and the
		    // current digest and canonicalization settings are captured now, so later changes to
		    // them do not affect this reference. Returns the index from AddItem.
		    int ___Result;
		    SignedXmlReference referenceInfo = new SignedXmlReference();
		    referenceInfo.DigestAlgorithm = NewSignature.DigestAlgorithm;
		    referenceInfo.ExclusivePrefix = ExclusiveCanonicalizationPrefix;
		    referenceInfo.TransformsLocked = UseCustomTransformOrder;
		    referenceInfo.CanonicalizationMethod = CanonicalizationMethod2;
		    referenceInfo.CustomPrefix = URI;
		    referenceInfo.ValueMode = Transforms;
		    referenceInfo.IsEnabled = IncludeType;
		    ___Result = DataObjects.AddItem(referenceInfo);
		    return ___Result;
		}
		
		/// <summary>
		/// Adds an external reference to the list of references to calculate the digest for.
		/// </summary>
		/// <param name="URI">URI of the external data.</param>
		/// <param name="Data">The external data itself.</param>
		[MethodInfoAttribute("AddDataReference")]
		public int AddDataReference(string URI, byte[] Data) {
		    // Like AddReference but carries the data itself; the byte array is stored as passed,
		    // and the current digest algorithm is captured at the time of the call.
		    int ___Result;
		    SignedXmlReference referenceInfo = new SignedXmlReference();
		    referenceInfo.DigestAlgorithm = NewSignature.DigestAlgorithm;
		    referenceInfo.ExclusivePrefix = ExclusiveCanonicalizationPrefix;
		    referenceInfo.TransformsLocked = UseCustomTransformOrder;
		    referenceInfo.Uri = URI;
		    referenceInfo.UriData = Data;
		    ___Result = DataObjects.AddItem(referenceInfo);
		    return ___Result;
		}

		/// <summary>
		/// Calculates an XML signature in the currently specified XML document.
		/// </summary>
		[MethodInfoAttribute("Sign")]
		public void Sign()
		{
			// Synchronous local signing; only exceptions not already of the component's own error
			// type are wrapped with "Failed to sign data".
			try {
		                InternalSign(false, false);
			} catch(SecureBlackboxErrorBase) {
		                throw;
		        } catch(System.Exception e) {
				StreamUtils.ThrowWithMessage(e, "Failed to sign data");
			}
		}

		/// <summary>
		/// Generates a signature in a remote location according to current signing parameters.
		/// </summary>
		[MethodInfoAttribute("SignExternal")]
		public void SignExternal()
		{
			// Same as Sign but routes signing through HandleRemoteSign and does not require a
			// local private key.
			try {
		                InternalSign(true, false);
			} catch(SecureBlackboxErrorBase) {
		                throw;
		        } catch(System.Exception e) {
				StreamUtils.ThrowWithMessage(e, "Failed to sign data");
			}
		}

		/// <summary>
		/// Generates an async signature request for a remote async location according to current signing parameters.
		/// </summary>
		[MethodInfoAttribute("SignAsyncBegin")]
		public string SignAsyncBegin()
		{
			// Starts async signing and returns the pending state as UTF-8 text; both the state and
			// the memory stream are disposed whether serialization succeeds or fails.
			string ___Result = default(string);
			try {
		                SBDC.TElDCAsyncState AsyncState = null;
		                try {
		                    AsyncState = InternalSign(false, true);
		                    System.IO.MemoryStream Mem = new System.IO.MemoryStream();
		                    try {
				        // A version of 4 serializes the state as JSON; every other value
				        // serializes it as XML.
				        if (AsyncDocumentState.Version == 4) {
				            AsyncState.SaveToStream(Mem, SBDCJSONEnc.__Global.DCJSONEncoding());
				        } else {
				            AsyncState.SaveToStream(Mem, SBDCXMLEnc.__Global.DCXMLEncoding());
				        }
				        ___Result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(Mem));
		                    } finally {{object tmp = Mem; ValueUtilities.DisposeAndNull(ref tmp); Mem = (System.IO.MemoryStream)tmp;}}
		                } finally {{object tmp = AsyncState; ValueUtilities.DisposeAndNull(ref tmp); AsyncState = (SBDC.TElDCAsyncState)tmp;}}
			} catch(SecureBlackboxErrorBase) {
		                throw;
		        } catch(System.Exception e) {
				StreamUtils.ThrowWithMessage(e, "Failed to sign data");
			}
		    return ___Result;
		}

		/// <summary>
		/// Completes the pending signature operation.
		/// </summary>
		/// <param name="Response">Server's response containing signature data.</param>
		[MethodInfoAttribute("SignAsyncEnd")]
		public void SignAsyncEnd(string Response)
		{
		    // Second half of async signing: it finds the pending state in Response by document id
		    // and applies it to a fresh signer. Inputs are not reloaded, so the signature is
		    // completed into whatever FXMLDocument currently holds.
		    SigningData = ValueUtilities.EmptyBytes();
		    XmlSignatureItem SigParams = (XmlSignatureItem)(NewSignature);
		    // Only XML input type is accepted here; any other InputType stops the call before
		    // BeginOperation.
		    if (!SBStrUtils.__Global.StringEquals(InputType, "xml", true)) ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
		    SigParams.SignedDataBytes = ValueUtilities.EmptyBytes();
		    try {
		        SBCustomCertStorage.TElMemoryCertStorage SigCertStorage;
		        SBXMLSec.TElXMLKeyInfoX509Data SigKeyData;
		        SBDC.TElDCAsyncState AsyncState;
		        bool _Done = false;
		        BeginOperation();
		        try {
		            FSigner = PrepareSigner();
		            SigCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
		            SigKeyData = null;
		            AsyncState = AsyncStateReplyHelper.FindStateByDocumentID(Response, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
		            try {
		                // Rebuilds the same certificate selection as InternalSign, but always as
		                // one X509Data element with the whole storage, even when
		                // UseMultipleX509DataNodes is set.
		                if (StreamUtils.IsNotNull(SigningCertificateEntry) && (StreamUtils.IsNotNull(SigningCertificateEntry.NativeCertificate))) SigCertStorage.Add(SigningCertificateEntry.NativeCertificate, true);
		                if ((KeyInfoX509ChainIndices == null ?  0 :  KeyInfoX509ChainIndices.Length) == 0) {
		                    if (IncludeAllChainCertificates) StorageCopier.CopyCertificates(SigningCertificateList, SigCertStorage, false);
		                } else if (StreamUtils.IsNotNull(SigningCertificateList)) for (int i = 0; i < ((KeyInfoX509ChainIndices == null ?  0 :  KeyInfoX509ChainIndices.Length)); i++) {
		                    if ((KeyInfoX509ChainIndices[i] >= 0) && (KeyInfoX509ChainIndices[i] < SigningCertificateList.Count)) {
		                        CertificateEntry ITem = SigningCertificateList[KeyInfoX509ChainIndices[i]];
		                        if (StreamUtils.IsNotNull(ITem.NativeCertificate)) SigCertStorage.Add(ITem.NativeCertificate, false);
		                    }
		                }
		                if (SigCertStorage.Count > 0) {
		                    SigKeyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
		                    SigKeyData.IncludeKeyValue = IncludeKeyValue;
		                    SigKeyData.IncludeDataParams = KeyInfoDetails;
		                    SigKeyData.CertStorage = SigCertStorage;
		                    FSigner.KeyData = SigKeyData;
		                }
		                RaiseIntercept(0, Label + ".BeforeCompleteAsyncSign.XMLSigner", FSigner);
		                // The intercept gets the configured signer just before CompleteAsyncSign,
		                // and the signature value is copied before everything is disposed in the
		                // finally block.
		                FSigner.CompleteAsyncSign(FXMLDocument, AsyncState);
		                SigParams.SignedDataBytes = SBBufferUtils.__Global.CloneArray(FSigner.Signature.SignatureValue.Value);
		            } finally {
		                {object tmp = AsyncState; ValueUtilities.DisposeAndNull(ref tmp); AsyncState = (SBDC.TElDCAsyncState)tmp;};
		                {object tmp = SigCertStorage; ValueUtilities.DisposeAndNull(ref tmp); SigCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp;};
		                {object tmp = SigKeyData; ValueUtilities.DisposeAndNull(ref tmp); SigKeyData = (SBXMLSec.TElXMLKeyInfoX509Data)tmp;};
		                ReleaseSigner();
		            }
		            _Done = true;
		        } finally {
		            EndOperation(_Done);
		        }
		    } catch(SecureBlackboxErrorBase) {
		                throw;
		        } catch(System.Exception e) {
		        StreamUtils.ThrowWithMessage(e, "Operation failed");
		    }
		}

		/// <summary>
		/// Extracts additional data from the previously initiated async signing operation.
		/// </summary>
		/// <param name="Response">Server's response containing signature data.</param>
		[MethodInfoAttribute("ExtractAsyncData")]
		public string ExtractAsyncData(string Response) {
			// Reads the extra data that the server placed in the async state matching
			// AsyncDocumentState.Notes and returns it decoded from UTF-8; the state is disposed
			// afterwards.
			string ___Result = default(string);
			try {
				SBDC.TElDCAsyncState AsyncState = AsyncStateReplyHelper.FindStateByDocumentID(Response, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
				try {
					RaiseIntercept(0, Label + ".BeforeExtractAsyncData.AsyncState", AsyncState);
					byte[] ExtractedData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(AsyncState);
					___Result = SBStrUtils.__Global.UTF8ToStr(ExtractedData);
				}
				finally {object tmp = AsyncState;  ValueUtilities.DisposeAndNull(ref tmp); AsyncState = (SBDC.TElDCAsyncState)tmp;}
				
			} catch(SecureBlackboxErrorBase) {
		                throw;
		        } catch(System.Exception e) {
		        StreamUtils.ThrowWithMessage(e, "Operation failed");
			}
		
			return ___Result;
		}

		/// <summary>
		/// Wraps RawCertificate as one text node: Base64-encoded for "base64" input, otherwise
		/// decoded as UTF-8 text; the Object takes its id, MIME type and encoding from the signer.
		/// </summary>
		internal SBXMLSig.TElXMLObject CreateEnvelopingObject() {
		    SBXMLSig.TElXMLObject ___Result = new SBXMLSig.TElXMLObject();
		    ___Result.ID = FSigner.EnvelopingObjectID;
		    ___Result.MimeType = FSigner.EnvelopingObjectMimeType;
		    ___Result.Encoding = FSigner.EnvelopingObjectEncoding;
		    byte[] Data = RawCertificate;
		    if (SBStrUtils.__Global.StringEquals(InputType, "base64", true)) {
		        ___Result.DataList.Add(FXMLDocument.CreateTextNode(SBXMLUtils.__Global.ConvertToBase64String(Data)));
		    } else {
		        ___Result.DataList.Add(FXMLDocument.CreateTextNode(SBStrUtils.__Global.UTF8ToStr(Data), true));
		    }
		    SBUtils.__Global.ReleaseArray(ref Data);
		    return ___Result;
		}

		/// <summary>
		/// Each node is deep-cloned into the Object and then removed from its parent, so the nodes
		/// move out of the document into the signature.
		/// </summary>
		internal SBXMLSig.TElXMLObject CreateEnvelopingObjectFromNodes(SBXMLCore.TElXMLNodeSet NodeSet) {
		    SBXMLSig.TElXMLObject ___Result = new SBXMLSig.TElXMLObject();
		    ___Result.ID = FSigner.EnvelopingObjectID;
		    ___Result.MimeType = FSigner.EnvelopingObjectMimeType;
		    ___Result.Encoding = FSigner.EnvelopingObjectEncoding;
		    int NodeCount = NodeSet.Count;
		    for (int i = 0; i < NodeCount; i++) {
		        SBXMLCore.TElXMLDOMNode Node = NodeSet[i];
		        ___Result.DataList.Add(Node.CloneNode(true));
		        Node.ParentNode.RemoveChild(Node);
		    }
		    return ___Result;
		}

		/// <summary>
		/// Reads the whole input into RawCertificate from the path in ServerUrl, or else from
		/// CertificateStream; any failure is rethrown with "Failed to load the file".
		/// </summary>
		internal void LoadInputFile() {
		    try {
		        System.IO.Stream Input;
		        if (!ValueUtilities.IsNullOrEmptyString(ServerUrl)) {
		            Input = StreamUtils.OpenReadStream(ServerUrl);
		            try {
		                RawCertificate = StreamUtils.ReadAllBytes(Input);
		            } finally {{object tmp = Input; ValueUtilities.DisposeAndNull(ref tmp); Input = (System.IO.Stream)tmp;}}
		        } else if (StreamUtils.IsNotNull(CertificateStream)) {
		            // The caller's CertificateStream is read but not disposed, unlike the stream
		            // opened from ServerUrl.
		            Input = CertificateStream;
		            RawCertificate = StreamUtils.ReadAllBytes(Input);
		        }
		    } catch (System.Exception e) {
		        StreamUtils.ThrowWithMessage(e, "Failed to load the file");
		    }
		}
		
		/// <summary>
		/// An XPath expression defining the location where the Signature or Object element should be inserted.
		/// </summary>
		public string InputFileName
		{
			// Forwards to GetInputFileName and SetInputFileName, so the value lives in
			// NewSignature.IdValue.
			get {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				return selfObj.GetInputFileName();
			}
			set {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				selfObj.SetInputFileName(value);
			}
		}
	
		/// <summary>
		/// Specifies the XML signature type.
		/// </summary>
		[LabelAttribute("XMLSignatureType")]
		public int SignatureType
		{
			get {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				return selfObj.GetSignatureType();
			}
			set {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				selfObj.SetSignatureType(value);
			}
		}
		
		/// <summary>
		/// Specifies the algorithm to use for XML canonicalization.
		/// </summary>
		[LabelAttribute("XMLCanonicalizationMethod")]
		public int CanonicalizationMethod2
		{
			// AddReference reads this property when it captures a reference's canonicalization
			// method.
			get {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				return selfObj.GetCanonicalizationMethod();
			}
			set {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				selfObj.SetCanonicalizationMethod(value);
			}
		}
		
		/// <summary>
		/// Specifies the hash algorithm used to generate the signature.
		/// </summary>
		public string HashAlgorithm
		{
			get {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				return selfObj.GetHashAlgorithm();
			}
			
			set {
				XmlSignerComponent selfObj = (XmlSignerComponent)(this);
				selfObj.SetHashAlgorithm(value);
			}
		}
	}
}
