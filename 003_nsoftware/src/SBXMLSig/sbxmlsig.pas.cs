/*
 * Builds XML signatures. The signer gathers algorithm choices, references and key data, produces a
 * ds:Signature and writes it into a DOM as an enveloped, enveloping or detached signature.
 * InternalGenerateSignature fills the in-memory Signature object. InternalSaveSignature turns it
 * into DOM nodes and digests the references. Save then canonicalizes SignedInfo, computes the
 * value, swaps in the SignatureValue element and adds XAdES timestamps. The asynchronous path
 * splits this work: InitiateAsyncSign saves a signature with an empty value and builds a sign
 * request from the SignedInfo digest, and CompleteAsyncSign later finds that empty ds:Signature in
 * the document and writes the returned value into it.
 */
using System;
namespace SBXMLSig
{                                          
// *type TElXMLSigner
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElXMLSigner : TElXMLSigProcessor
    {
	/// <summary>
	/// XAdES helper. Its qualifying properties and references are copied into the signature during
	/// generation, and it is asked for timestamps after saving. Destroy only drops this reference
	/// and does not free it.
	/// </summary>
	protected internal SBXMLAdESIntf.TElXAdESSigner FXAdESProcessor;
	/// <summary>
	/// Placement mode read by InternalSaveSignature. With 2, the target node is wrapped in an
	/// Object and replaced by the signature. With 4, and with other values such as the 1 that
	/// SaveDetached sets, the signature is placed inside the given node, or in a new document when
	/// there is none.
	/// </summary>
	protected internal short FSignatureType;
	/// <summary>
	/// When true and key data exists, the key goes into ds:KeyInfo during generation, and again on
	/// async completion if KeyInfo is still empty. It is also passed to the async sign request.
	/// </summary>
	protected internal bool FIncludeKey;
	protected internal SBXMLSec.TSBXMLFormatElementEvent FOnFormatElement;
	protected internal SBXMLSec.TSBXMLFormatTextEvent FOnFormatText;
	/// <summary>
	/// Remote-sign callback. When set, the Compute*SignatureValue methods hand it the digest, or
	/// the raw SignedInfo bytes when external hashing is on, instead of signing locally; an empty
	/// reply raises an error. It also lifts the key-data requirement in generation.
	/// </summary>
	protected internal TSBXMLRemoteSignEvent FOnRemoteSign;
	/// <summary>
	/// Created only on the first read of RemoteSigningParams and freed in Destroy. While it is
	/// null, the external-hash checks count as off.
	/// </summary>
	protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
	/// <summary>
	/// ID, Encoding and MimeType for the ds:Object that wraps the target node in mode 2. All three
	/// start as SBXMLDefs' EmptyXMLString.
	/// </summary>
	protected internal string FEnvelopingObjectID;
	protected internal string FEnvelopingObjectEncoding;
	protected internal string FEnvelopingObjectMimeType;
	/// <summary>
	/// Node inside the target before which the signature is inserted. Clear resets it, and
	/// generation calls Clear, so a value set before the signature is generated is lost.
	/// </summary>
	protected internal SBXMLCore.TElXMLDOMNode FInsertBeforeNode;

	// unit sbxmlsig, function TElXMLSigner.Clear
	protected internal void Clear()
	{
		// FreeAndNil takes an object by ref, so the field goes through a temporary and is cast
		// back, leaving FSignature null.
		object tempVar = FSignature;
		SBUtils.__Global.FreeAndNil(ref tempVar);
		FSignature = (TElXMLSignature)tempVar;
		// Drops the canonical SignedInfo bytes left by an earlier Save or InitiateAsyncSign.
		SBUtils.__Global.SetLength(ref FSignedInfo, 0);
		// The insertion point applies to one signature only, so it is forgotten along with it.
		FInsertBeforeNode = null;
	}

	// unit sbxmlsig, function TElXMLSigner.CreateFormatter
	protected internal SBXMLCore.TElXMLCustomFormatter CreateFormatter()
	{
		SBXMLCore.TElXMLCustomFormatter result;
		// A formatter is built only when at least one formatting event is assigned. Otherwise null
		// is returned and the static TElXMLCustomFormatter helpers receive null, so every caller
		// must accept a null Formatter; callers free whatever comes back.
		if ((FOnFormatText != null) || (FOnFormatElement != null))
		{
			result = new SBXMLSec.TElXMLFormatter();
			(result as SBXMLSec.TElXMLFormatter).OnFormatElement = FOnFormatElement;
			(result as SBXMLSec.TElXMLFormatter).OnFormatText = FOnFormatText;
		}
		else
		{
			result = null;
		}
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.InternalGenerateSignature
	protected internal void InternalGenerateSignature(bool AsyncMode)
	{
		// License checks run before Clear, so a refused call leaves any earlier signature
		// untouched.
		SBUtils.__Global.CheckLicenseKey();
		if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(4)))
		{
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		}
		if ((uint)(1U - SBUtils.__Global.GetTimeLen()) != 0)
			SBXMLSec.__Global.TickCounter();
		// Discards the earlier signature, so each generation starts from an empty Signature; it
		// also forgets InsertBeforeNode.
		Clear();
		// Async generation is refused for HMAC (method type other than 0) and for signature
		// methods 8 and 9.
		if (AsyncMode && ((FSignatureMethodType != 0) || (FSignatureMethod == 8) || (FSignatureMethod == 9)))
		{
			throw new SBXMLDefs.EElXMLSecurityError(725783, "Async mode is not supported for this signature method type.");
		}
		// Synchronous signing needs either local key data or a remote-sign callback. Async mode
		// skips this check because the value arrives later through CompleteAsyncSign.
		if ((!AsyncMode) && (FOnRemoteSign == null) && (FKeyData == null))
		{
			throw new SBXMLDefs.EElXMLSecurityError(725770, "No key data available.");
		}
		// Canonicalization settings are copied onto SignedInfo so the serialized element declares
		// the same method and prefix list that Save later uses to canonicalize it.
		Signature.SignedInfo.CanonicalizationMethod = SBXMLUtils.__Global.CanonicalizationMethodToURI(FCanonicalizationMethod);
		Signature.SignedInfo.InclusiveNamespacesPrefixList = FInclNSPrefixList;
		Signature.SignatureCompliance = FSignatureCompliance;
		// Any non-zero compliance mode strips the namespace prefix from the signature elements.
		// With 0, the signature keeps its own prefix setting.
		if (FSignatureCompliance != 0)
		{
			Signature.SignaturePrefix = "";
		}
		SBXMLSec.TElXMLReference reference;
		string SignatureMethodURI = default(string);
		try
		{
			// Type 1 selects HMAC and maps MACMethod 0 to 6 onto a URI. Every other type maps
			// SignatureMethod instead. An unknown code throws before anything is set on
			// SignatureMethod.
			if (FSignatureMethodType == 1)
			{
				switch (FMACMethod)
				{
					case 0:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#hmac-md5";
						break;
					case 1:
						SignatureMethodURI = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
						break;
					case 2:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224";
						break;
					case 3:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
						break;
					case 4:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384";
						break;
					case 5:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512";
						break;
					case 6:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160";
						break;
					default:
						throw new SBXMLDefs.EElXMLSecurityError(725778, "HMAC method not supported.");
				}
				Signature.SignedInfo.SignatureMethod.Algorithm = SignatureMethodURI;
				// The declared output length comes from a table indexed by the same MACMethod,
				// already known to be 0 to 6 here. ComputeSignatureValue later trims the MAC to
				// this length.
				Signature.SignedInfo.SignatureMethod.HMACOutputLength = __Global.HMACOutputLengthes[FMACMethod];
			}
			else
			{
				// Every code from 0 to 27 has a URI, and anything else throws. Codes 8 and 9 take
				// their URIs from SBXMLDefs defaults rather than literal strings.
				switch (FSignatureMethod)
				{
					case 0:
						SignatureMethodURI = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
						break;
					case 2:
						SignatureMethodURI = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
						break;
					case 1:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
						break;
					case 3:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
						break;
					case 4:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
						break;
					case 5:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
						break;
					case 6:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
						break;
					case 8:
						SignatureMethodURI = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.DefaultVersion;
						break;
					case 9:
						SignatureMethodURI = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.DefaultVersion;
						break;
					case 10:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
						break;
					case 11:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";
						break;
					case 12:
						SignatureMethodURI = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
						break;
					case 7:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
						break;
					case 13:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
						break;
					case 14:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
						break;
					case 15:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
						break;
					case 16:
						SignatureMethodURI = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
						break;
					case 17:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160";
						break;
					case 18:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool";
						break;
					case 19:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#rsa-pss";
						break;
					case 20:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1";
						break;
					case 21:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
						break;
					case 22:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1";
						break;
					case 23:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
						break;
					case 24:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
						break;
					case 25:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
						break;
					case 26:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1";
						break;
					case 27:
						SignatureMethodURI = "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1";
						break;
					default:
						throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported.");
				}
				Signature.SignedInfo.SignatureMethod.Algorithm = SignatureMethodURI;
			}
			// The parameters are cloned, so later changes to FSignatureMethodParameters do not
			// reach this signature.
			if (FSignatureMethodParameters != null)
			{
				Signature.SignedInfo.SignatureMethod.Parameters = FSignatureMethodParameters.Clone();
			}
			// SignedInfo uses the signer's reference list. Digests for these references are filled
			// in later by InternalSaveSignature.
			Signature.SignedInfo.References = FReferences;
			if (FXAdESProcessor != null)
			{
				Signature.QualifyingProperties = FXAdESProcessor.QualifyingProperties;
				Signature.QualifyingPropertiesReferences = FXAdESProcessor.QualifyingPropertiesReferences;
				Signature.SetSignaturePropertiesReference();
				// Check is QualifyingProperties such as SP or USP or USUP is included.
				if (Signature.SignedInfo.SigPropRef != null)
				{
					// The SignedProperties reference takes the digest method and position chosen
					// on the XAdES processor. InternalTimestamp later uses that index to slot a
					// copy of this reference into FReferences.
					Signature.SignedInfo.SigPropRef.DigestMethod = FXAdESProcessor.SignedPropertiesReferenceDigestMethod;
					Signature.SignedInfo.FSigPropRefIndex = FXAdESProcessor.SignedPropertiesReferenceIndex;
				}
			}
			// Local synchronous signing refreshes key material from the key data (public-key types
			// only) and validates it against the chosen method. Remote or async signing only
			// refreshes it with FRemoteSigningParams, which may still be null.
			if ((!AsyncMode) && (FOnRemoteSign == null))
			{
				// Set signer's public key from key data
				if (FSignatureMethodType == 0)
					UpdateKeyMaterial(true, null);
				// Check key data validity which are changed by method(Signer/Verifier)
				ValidateKeyMaterial();
			}
			else if (FSignatureMethodType == 0)
				UpdateKeyMaterial(false, FRemoteSigningParams);
			// Generate ds:KeyInfo element
			if (FIncludeKey && (KeyData != null))
				Signature.KeyInfo.SetKeyData(KeyData);
			Signature.KeyInfo.KeyName = FKeyName;
			// Generate ID attributes
			if ((FSignature.FQualifyingProperties != null) && ((FSignature.FQualifyingProperties.XAdESVersion == 1) || (FSignature.FQualifyingProperties.XAdESVersion == 2)))
			{
				// For XAdES versions 1 and 2, SignedInfo, every reference and the SignedProperties
				// reference each get an ID if they lack one. The ID is a prefix plus a random
				// integer, for example "Ref-" and 48213 give "Ref-48213". IDs that are already set
				// are never replaced.
				if (string.IsNullOrEmpty(FSignature.SignedInfo.ID))
					FSignature.SignedInfo.ID = "SignedInfo-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
				if (FReferences != null)
				{
					int for1end = FReferences.Count - 1;
					for (int i = 0; i <= for1end; i++)
					{
						reference = FReferences[i];
						if (string.IsNullOrEmpty(reference.ID))
							reference.ID = "Ref-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
					}
				}
				if ((!FSignature.QualifyingProperties.SignedProperties.IsEmpty()) && string.IsNullOrEmpty(FSignature.SignedInfo.FSigPropRef.ID))
					FSignature.SignedInfo.FSigPropRef.ID = "Ref-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
			}
			if ((FSignature.FQualifyingProperties != null) && (!FSignature.QualifyingProperties.SignedProperties.IsEmpty()))
			{
				// Only XAdES version 1 puts IDs on the SignedSignatureProperties and
				// SignedDataObjectProperties containers, and only on containers that are not
				// empty.
				if ((FSignature.FQualifyingProperties.XAdESVersion == 1) && (!FSignature.FQualifyingProperties.SignedProperties.SignedSignatureProperties.IsEmpty()))
				{
					if (string.IsNullOrEmpty(FSignature.FQualifyingProperties.SignedProperties.SignedSignatureProperties.ID))
						FSignature.FQualifyingProperties.SignedProperties.SignedSignatureProperties.ID = "SignedSignatureProperties-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
				}
				if ((FSignature.FQualifyingProperties.XAdESVersion == 1) && (!FSignature.FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IsEmpty()))
				{
					if (string.IsNullOrEmpty(FSignature.FQualifyingProperties.SignedProperties.SignedDataObjectProperties.ID))
						FSignature.FQualifyingProperties.SignedProperties.SignedDataObjectProperties.ID = "SignedDataObjectProperties-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
				}
			}
			// SignatureValue gets a generated ID only when the XAdES processor has a TSP client
			// and no ID is set yet.
			if ((FXAdESProcessor != null) && (FXAdESProcessor.TSPClient != null) && string.IsNullOrEmpty(FSignature.SignatureValue.ID))
				FSignature.SignatureValue.ID = "SignatureValue-" + SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647));
		}
		finally
		{
			// Clears the local URI string even when an unknown method code has thrown.
			SBUtils.__Global.ReleaseString(ref SignatureMethodURI);
		}
	}

	// unit sbxmlsig, function TElXMLSigner.InternalSaveSignature
	protected internal void InternalSaveSignature(ref SBXMLCore.TElXMLDOMNode Node, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMDocument doc;
		SBXMLCore.TElXMLDOMElement root;
		SBXMLCore.TElXMLDOMElement SigValue;
		SBXMLCore.TElXMLDOMNode node;
		TElXMLObject Obj;
		SBXMLSec.TElXMLReference ref_;
		int i;
		string tempStr = null;
		byte[] tempArray = null;
		try
		{
			// New nodes must belong to the document that will hold them. That is the target's own
			// document, the target itself when it is a document, or a fresh document when no
			// target is given.
			if (Node != null)
			{
				if (Node is SBXMLCore.TElXMLDOMDocument)
					doc = Node as SBXMLCore.TElXMLDOMDocument;
				else
					doc = Node.OwnerDocument;
			}
			else
			{
				doc = new SBXMLCore.TElXMLDOMDocument();
			}
			int RefIndex;
			int ObjIndex;
			int for1end;
			if (Node != null)
			{
				// Mode 2 refuses a document as target, because the target must be replaceable by
				// the signature element.
				if (this.SignatureType == 2)
				{
					if (Node is SBXMLCore.TElXMLDOMDocument)
					{
						throw new SBXMLDefs.EElXMLSecurityError(725009, "Invalid XML element.");
					}
					Obj = new TElXMLObject();
					Obj.ID = FEnvelopingObjectID;
					Obj.Encoding = FEnvelopingObjectEncoding;
					Obj.MimeType = FEnvelopingObjectMimeType;
					// A target still attached to a parent is deep-cloned into the Object so the
					// original can be swapped out. References that pointed at the original are
					// retargeted to the clone, so their digests are taken over the copy inside the
					// signature.
					if (Node.ParentNode != null)
					{
						node = Node.CloneNode(true);
						Obj.DataList.Add(node);
						if (FReferences != null)
						{
							for1end = FReferences.Count - 1;
							for (RefIndex = 0; RefIndex <= for1end; RefIndex++)
							{
								ref_ = FReferences[RefIndex];
								if (ref_.URINode == Node)
								{
									ref_.URINode = node;
								}
							}
						}
					}
					else
					{
						Obj.DataList.Add(Node);
					}
					// The Object is added only long enough to be serialized. Once AppendElement
					// has built the XML, the entry is deleted at the recorded index, so repeated
					// saves do not pile up Objects.
					ObjIndex = Signature.Objects.Add(Obj);
					root = SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, Signature, doc);
					if (Node.ParentNode != null)
					{
						// The signature element takes the target's place in its parent. Node is
						// set to the signature through the ref parameter, so the caller gets back
						// the signature.
						Node.ParentNode.ReplaceChild(root, Node);
					}
					Node = root;
					Signature.Objects.Delete(ObjIndex);
				}
				else
				{
					// The signature is placed inside Node. It goes before InsertBeforeNode when
					// that is set. Otherwise it goes before a trailing text node (NodeType 3) that
					// holds only whitespace, which keeps the closing indentation last. Otherwise
					// it becomes the last child.
					root = SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, Signature, doc);
					if (FInsertBeforeNode != null)
					{
						Node.InsertBefore(root, FInsertBeforeNode);
					}
					else if (Node.LastChild != null && Node.LastChild.NodeType == 3 && string.IsNullOrEmpty(SBStrUtils.__Global.StringTrim(Node.LastChild.NodeValue)))
					{
						Node.InsertBefore(root, Node.LastChild);
					}
					else
					{
						Node.AppendChild(root);
					}
				}
			}
			else
			{
				// Without a target, modes 2 and 4 fail. Other modes make the signature the root of
				// a new document and return it through Node.
				if ((this.SignatureType == 2) || (this.SignatureType == 4))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725006, "No XML element available.");
				}
				root = SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, Signature, doc);
				doc.AppendChild(root);
				Node = root;
			}
			// The variable named SigValue holds the SignedInfo element here. If it is missing,
			// AppendElement built no SignedInfo, which is reported as an internal error.
			SigValue = SBXMLSec.__Global.FindChildElementSig(root, "SignedInfo");
			if (SigValue == null)
			{
				throw new SBXMLDefs.EElXMLSecurityError(724993, "Internal error");
			}
			if (FReferences != null)
			{
				for1end = FReferences.Count - 1;
				for (RefIndex = 0; RefIndex <= for1end; RefIndex++)
				{
					ref_ = FReferences[RefIndex];
					ref_.OnProcessData += HandleReferenceProcessData;
					node = null;
					// A reference with no digest and no resolved target is resolved against the
					// DOM. An empty URI with HasURI means the document element. A "#id" URI is
					// looked up first inside the new signature, so enveloped Objects are found,
					// and then in the whole document.
					if (((ref_.DigestValue == null) || (ref_.DigestValue.Length == 0)) && (!ref_.IsURIResolved()))
					{
						if (string.IsNullOrEmpty(ref_.URI) && ref_.HasURI)
						{
							ref_.URINode = doc.DocumentElement;
						}
						else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(ref_.URI, out tempStr) && !string.IsNullOrEmpty(tempStr))
						{
							ref_.URINode = SBXMLUtils.__Global.FindElementById(root, tempStr);
							if (ref_.URINode == null)
							{
								ref_.URINode = SBXMLUtils.__Global.FindElementById(doc.DocumentElement, tempStr);
							}
						}
					}
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(ref_.URI, out tempStr) && !string.IsNullOrEmpty(tempStr))
					{
						node = SBXMLUtils.__Global.FindElementById(root, tempStr);
					}
					// After resolving, or asking OnResolveReference about anything still
					// unresolved, the digest is recomputed. The Reference element already under
					// SignedInfo is then replaced with a fresh serialization, because the old one
					// holds the old or empty DigestValue.
					if ((ref_.DigestValue == null) || (ref_.DigestValue.Length == 0) || (node != null))
					{
						if (node != null)
						{
							ref_.URINode = node;
						}
						else if ((FOnResolveReference != null) && !ref_.IsURIResolved())
						{
							FOnResolveReference(this, ref_.URI, ref_);
						}
						ref_.UpdateDigestValue(FCryptoProviderManager, null);
						node = ref_.XMLElement;
						// Pushing the signature root and SignedInfo gives the formatter the
						// ancestor context for the new element. Clear resets that stack so the
						// next sequence of pushes starts empty.
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, root);
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SigValue);
						SigValue.ReplaceChild(SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, null, ref_, doc), node);
						SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
					}
				}
			}
			// With XAdES present and its QualifyingProperties serialized, data-object timestamps
			// are taken now, after the reference digests exist. The formatter is first given the
			// chain of elements from Signature down to UnsignedSignatureProperties.
			if (FXAdESProcessor != null && FSignature.QualifyingProperties != null && (FSignature.QualifyingProperties.XMLElement != null))
			{
				if (Formatter != null)
				{
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.XMLElement);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.XMLElement.ParentNode as SBXMLCore.TElXMLDOMElement);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.XMLElement);
					if (FSignature.QualifyingProperties.UnsignedProperties.XMLElement != null)
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.UnsignedProperties.XMLElement);
					if (FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement != null)
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement);
				}
				i = FXAdESProcessor.TimestampDataObjects(FReferences, Formatter);
				// A non-zero return from the timestamp step becomes an error carrying that code.
				if (i != 0)
				{
					throw new SBXMLDefs.EElXMLSecurityError(725784, i, "Timestamp failed ({0}).", i);
				}
				SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
			}
			// After timestamping, the SignedProperties reference digest is recomputed and compared
			// with the previous bytes. Only if they differ is the DigestValue element emptied and
			// given the new Base64 text, with the formatter holding an ancestor chain for that
			// text. An unchanged digest leaves the DOM as it is.
			if ((FSignature.FQualifyingProperties != null) && (!FSignature.QualifyingProperties.SignedProperties.IsEmpty()))
			{
				tempArray = FSignature.SignedInfo.SigPropRef.DigestValue;
				FSignature.SignedInfo.SigPropRef.UpdateDigestValue(FCryptoProviderManager, null);
				if (!SBBufferUtils.__Global.CompareMem(tempArray, FSignature.SignedInfo.SigPropRef.DigestValue))
				{
					SigValue = SBXMLSec.__Global.FindChildElementSig(FSignature.SignedInfo.SigPropRef.XMLElement, "DigestValue");
					while (SigValue.LastChild != null)
						SigValue.RemoveChild(SigValue.LastChild);
					tempStr = SBXMLUtils.__Global.ConvertToBase64String(FSignature.SignedInfo.SigPropRef.DigestValue);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, null);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, root);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SigValue);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SigValue.ParentNode as SBXMLCore.TElXMLDOMElement);
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, SigValue);
					SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, SigValue, tempStr, 1);
					SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
				}
			}
		}
		finally
		{
			// The saved digest buffer and the temporary string are released whether or not an
			// error was raised.
			SBUtils.__Global.ReleaseArray(ref tempArray);
			SBUtils.__Global.ReleaseString(ref tempStr);
		}
	}

	// unit sbxmlsig, function TElXMLSigner.InternalTimestamp
	protected internal void InternalTimestamp(SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		// Needs a signature already written to the DOM. Otherwise it fails with the timestamp
		// error and code 0.
		if ((FSignature == null) || (!(FSignature.XMLElement != null)))
		{
			throw new SBXMLDefs.EElXMLSecurityError(725784, "Timestamp failed ({0}).", 0);
		}
		int Ret;
		// Does nothing unless an XAdES processor is set and QualifyingProperties has been
		// serialized.
		if ((FXAdESProcessor != null && FSignature.QualifyingProperties != null && (FSignature.QualifyingProperties.XMLElement != null)))
		{
			if (Formatter != null)
			{
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.XMLElement);
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.XMLElement.ParentNode as SBXMLCore.TElXMLDOMElement);
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.XMLElement);
				if (FSignature.QualifyingProperties.UnsignedProperties.XMLElement != null)
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.UnsignedProperties.XMLElement);
				if (FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement != null)
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement);
			}
			// When the signer's list is empty but the loaded SignedInfo has several references, as
			// after CompleteAsyncSign loads a signature from XML, the SignedInfo list is passed as
			// it is.
			if ((FReferences.Count == 0) && (FSignature.SignedInfo.References.Count > 1))
			{
				Ret = FXAdESProcessor.AddUnsignedObjects(Signature.SignedInfo.XMLElement, Signature.SignatureValue.XMLElement, Signature.KeyInfo, FSignature.SignedInfo.References, Signature.Objects, Formatter);
			}
			else
			{
				// Otherwise a clone of the SignedProperties reference goes into FReferences so the
				// list mirrors SignedInfo: at FSigPropRefIndex when that index is in range,
				// appended otherwise. With 2 references and index 1, the clone lands at position 1
				// and the list has 3. With index 5 it is appended at position 2.
				int EmbeddedSPRef = 0;
				if (FSignature.SignedInfo.FSigPropRef != null)
				{
					if ((FSignature.SignedInfo.FSigPropRefIndex < 0) || (FSignature.SignedInfo.FSigPropRefIndex >= FReferences.Count))
					{
						EmbeddedSPRef = FReferences.Add(FSignature.SignedInfo.FSigPropRef.Clone());
					}
					else
					{
						EmbeddedSPRef = FSignature.SignedInfo.FSigPropRefIndex;
						FReferences.Insert(EmbeddedSPRef, FSignature.SignedInfo.FSigPropRef.Clone());
					}
				}
				try
				{
					Ret = FXAdESProcessor.AddUnsignedObjects(Signature.SignedInfo.XMLElement, Signature.SignatureValue.XMLElement, Signature.KeyInfo, FReferences, Signature.Objects, Formatter);
				}
				finally
				{
					// The clone is removed again at the same index, so FReferences returns to its
					// earlier contents even if AddUnsignedObjects throws.
					if (FSignature.SignedInfo.FSigPropRef != null)
					{
						FReferences.Delete(EmbeddedSPRef);
					}
				}
			}
			// A non-zero result from AddUnsignedObjects is raised with that code.
			if (Ret != 0)
			{
				throw new SBXMLDefs.EElXMLSecurityError(725784, Ret, "Timestamp failed ({0}).", Ret);
			}
			// Resets the ancestor chain pushed above.
			SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
		}
	}

	// unit sbxmlsig, function TElXMLSigner.ReplaceSignatureValue
	protected internal void ReplaceSignatureValue(SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		// Works only after the signature is in the DOM. The current SignatureValue element is
		// re-serialized from the in-memory value and swapped in at the same position among its
		// siblings.
		SBXMLCore.TElXMLDOMElement oldValue = FSignature.SignatureValue.XMLElement;
		if (oldValue == null)
		{
			throw new SBXMLDefs.EElXMLSecurityError(724993, "Internal error");
		}
		
		SBXMLCore.TElXMLCustomFormatter.Push(Formatter, null);
		SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.XMLElement);
		FSignature.XMLElement.ReplaceChild(FSignature.SignatureValue.SaveToXML(oldValue.OwnerDocument, Formatter), oldValue);
		
		SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
	}

	// unit sbxmlsig, function TElXMLSigner.GetRemoteSigningParams
	protected internal SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams()
	{
		// Lazily created on first access and owned by the signer until Destroy.
		if (FRemoteSigningParams == null)
		{
			FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
		}
		SBPublicKeyCrypto.TElRemoteSigningParams result = FRemoteSigningParams;
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.SetReferences
	protected internal void SetReferences(SBXMLSec.TElXMLReferenceList Value)
	{
		// Assigning the same list does nothing. Without this check, an owned list would be freed
		// and then kept.
		if (Value == FReferences)
		{
			return;
		}
		// Only the list the constructor created is freed. An assigned list is never owned, so the
		// caller stays responsible for freeing it.
		if (FOwnReferences)
		{
			object tempVar = FReferences;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FReferences = (SBXMLSec.TElXMLReferenceList)tempVar;
		}
		FOwnReferences = false;
		FReferences = Value;
	}

	// unit sbxmlsig, function TElXMLSigner.SetCanonicalizationMethod
	protected internal void SetCanonicalizationMethod(short Value)
	{
		// Code 0 is rejected outright.
		if (Value == 0)
		{
			throw new SBXMLDefs.EElXMLSecurityError(725058, "No canonicalization method used.");
		}
		FCanonicalizationMethod = Value;
		// Only codes 3 and 4 keep a prefix list. Switching to any other code clears it, so set the
		// method before the list.
		if ((FCanonicalizationMethod != 3) && (FCanonicalizationMethod != 4))
		{
			FInclNSPrefixList = "";
		}
	}

	// unit sbxmlsig, function TElXMLSigner.SetInclusiveNamespacesPrefixList
	protected internal void SetInclusiveNamespacesPrefixList(string Value)
	{
		// The list is accepted only while the current method is 3 or 4; otherwise an error is
		// raised.
		if ((this.CanonicalizationMethod == 3) || (this.CanonicalizationMethod == 4))
		{
			FInclNSPrefixList = Value;
		}
		else
		{
			throw new SBXMLDefs.EElXMLError(724996, "Canonicalization method doesn't support InclusiveNamespaces PrefixList.");
		}
	}
	/// <summary>
	/// Starts in mode 4 with key inclusion on and an owned, empty reference list, which
	/// SetReferences frees if another list is assigned.
	/// </summary>
	public TElXMLSigner(SBBaseClasses.Component AOwner) : base(AOwner)
	{
		FSignatureType = 4;
		FIncludeKey = true;
		FReferences = new SBXMLSec.TElXMLReferenceList();
		FOwnReferences = true;
		FRemoteSigningParams = null;
		FEnvelopingObjectID = SBXMLDefs.__Global.EmptyXMLString;
		FEnvelopingObjectEncoding = SBXMLDefs.__Global.EmptyXMLString;
		FEnvelopingObjectMimeType = SBXMLDefs.__Global.EmptyXMLString;
		
		FXAdESProcessor = null;
		FInsertBeforeNode = null;
	}
	public TElXMLSigner() : this(null) { }
// unit sbxmlsig, function TElXMLSigner.Destroy
	public override void Destroy()
	{
		// Clear frees the signature and the owned remote parameters are freed. The XAdES processor
		// is only forgotten, since the signer does not own it.
		Clear();
		SBUtils.__Global.ReleaseString(ref FEnvelopingObjectID);
		SBUtils.__Global.ReleaseString(ref FEnvelopingObjectEncoding);
		SBUtils.__Global.ReleaseString(ref FEnvelopingObjectMimeType);
		object tempVar = FRemoteSigningParams;
		SBUtils.__Global.FreeAndNil(ref tempVar);
		FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams)tempVar;
		FXAdESProcessor = null;
		base.Destroy();
	}

	// unit sbxmlsig, function TElXMLSigner.CompleteAsyncSign
	public void CompleteAsyncSign(SBXMLCore.TElXMLDOMDocument Document, SBDC.TElDCAsyncState State)
	{
		// The state must carry an operation response. Its OperationResult bytes become the
		// signature value.
		SBDC.TElDCBaseMessage Msg = State.FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
		if (Msg == null)
		{
			throw new SBXMLDefs.EElXMLSecurityError(725781, "Bad asynchronous operation state");
		}
		byte[] OperationResult = (Msg as SBDC.TElDCOperationResponseMessage).OperationResult;
		SBXMLCore.TElXMLCustomFormatter Formatter;
		SBXMLCore.TElXMLNodeSet Signatures = null;
		Formatter = this.CreateFormatter();
		SBXMLCore.TElXMLNamespaceMap nsmap;
		SBXMLSec.TElXMLReference ref_;
		SBXMLCore.TElXMLDOMNode sigValue;
		string nodeID;
		int i, RefIndex;
		bool SigFound;
		object tempObj;
		object tempObj2;
		try
		{
			// The namespace map is needed only for the query and is freed right after it.
			nsmap = new SBXMLCore.TElXMLNamespaceMap();
			nsmap.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
			try
			{
				Signatures = Document.SelectNodes("//ds:Signature", nsmap);
			}
			finally
			{
				tempObj = nsmap;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				nsmap = (SBXMLCore.TElXMLNamespaceMap)tempObj;
			}
			// Walks every ds:Signature in document order and completes the first one whose value
			// is empty, which is how the signature saved by InitiateAsyncSign is recognised. Each
			// candidate is loaded into Signature, replacing the signer's in-memory signature.
			SigFound = false;
			int for1end = Signatures.Count - 1;
			for (i = 0; i <= for1end; i++)
			{
				if (!(Signatures.get_NodeDefault(i) is SBXMLCore.TElXMLDOMElement))
					continue;
				this.Signature.LoadFromXML(Signatures.get_NodeDefault(i) as SBXMLCore.TElXMLDOMElement);
				// check if signature has been already pre-signed (sign with some invalid data)
				if ((this.Signature.SignatureValue.Value != null) && (this.Signature.SignatureValue.Value.Length > 0))
				{
					continue;
				}
				SigFound = true;
				// The value goes into the Signature object first, and ReplaceSignatureValue then
				// writes it into the DOM.
				this.Signature.SignatureValue.Value = OperationResult;
				ReplaceSignatureValue(Formatter);
				// If the key should be included and the loaded KeyInfo is empty, KeyInfo is
				// written after SignatureValue. The walk skips siblings that are not elements
				// (NodeType 1 is element) and inserts before the next element, such as a following
				// ds:Object. With no element after SignatureValue, KeyInfo is appended to the
				// signature.
				if (IncludeKey && (KeyData != null) && this.Signature.KeyInfo.IsEmpty())
				{
					this.Signature.KeyInfo.SetKeyData(KeyData);
					if (!this.Signature.KeyInfo.IsEmpty())
					{
						sigValue = FSignature.SignatureValue.XMLElement;
						while ((sigValue.NextSibling != null) && (sigValue.NextSibling.NodeType != 1))
							sigValue = sigValue.NextSibling;
						sigValue = sigValue.NextSibling;
						SBXMLCore.TElXMLCustomFormatter.Push(Formatter, null);
						if (sigValue != null)
						{
							SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FSignature.XMLElement);
							FSignature.XMLElement.InsertBefore(FSignature.KeyInfo.SaveToXML(Document, Formatter), sigValue);
						}
						else
						{
							SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FSignature.XMLElement, FSignature.KeyInfo, Document);
						}
						SBXMLCore.TElXMLCustomFormatter.Clear(Formatter);
					}
				}
				// With XAdES, the processor is re-bound to the loaded qualifying properties and
				// version. The loaded references are resolved against this document (empty URI to
				// the document element, "#id" to the element with that ID), and then
				// InternalTimestamp runs.
				if (this.XAdESProcessor != null && this.Signature.QualifyingProperties != null)
				{
					this.XAdESProcessor.QualifyingProperties = this.Signature.QualifyingProperties;
					this.XAdESProcessor.XAdESVersion = this.Signature.QualifyingProperties.XAdESVersion;
					if (FSignature.SignedInfo.References != null)
					{
						int for2end = FSignature.SignedInfo.References.Count - 1;
						for (RefIndex = 0; RefIndex <= for2end; RefIndex++)
						{
							ref_ = FSignature.SignedInfo.References[RefIndex];
							ref_.OnProcessData += HandleReferenceProcessData;
							if (!ref_.IsURIResolved())
							{
								if (string.IsNullOrEmpty(ref_.URI) && ref_.HasURI)
								{
									ref_.URINode = Document.DocumentElement;
								}
								else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(ref_.URI, out nodeID) && !string.IsNullOrEmpty(nodeID))
								{
									ref_.URINode = SBXMLUtils.__Global.FindElementById(Document.DocumentElement, nodeID);
								}
							}
						}
					}
					InternalTimestamp(Formatter);
				}
				// Only one signature is completed per call.
				break;
			}
			// Raised when every ds:Signature in the document already has a value, or there is
			// none.
			if (!SigFound)
			{
				throw new SBXMLDefs.EElXMLSecurityError(725782, "Pre-signed Signature element not found");
			}
		}
		finally
		{
			// The formatter and the node set are freed and the response bytes released on every
			// exit.
			tempObj2 = Formatter;
			SBUtils.__Global.FreeAndNil(ref tempObj2);
			Formatter = (SBXMLCore.TElXMLCustomFormatter)tempObj2;
			tempObj = Signatures;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			Signatures = (SBXMLCore.TElXMLNodeSet)tempObj;
			SBUtils.__Global.ReleaseArray(ref OperationResult);
		}
	}

	// unit sbxmlsig, function TElXMLSigner.InitiateAsyncSign
	public SBDC.TElDCAsyncState InitiateAsyncSign(ref SBXMLCore.TElXMLDOMNode Node)
	{
		// Shorthand that passes no DC parameters and empty additional data.
		SBDC.TElDCAsyncState result = this.InitiateAsyncSign(null, ref Node, SBUtils.__Global.EmptyArray());
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.InitiateAsyncSign
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, ref SBXMLCore.TElXMLDOMNode Node)
	{
		// Shorthand that passes empty additional data.
		SBDC.TElDCAsyncState result = this.InitiateAsyncSign(Pars, ref Node, SBUtils.__Global.EmptyArray());
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.InitiateAsyncSign
	public SBDC.TElDCAsyncState InitiateAsyncSign(ref SBXMLCore.TElXMLDOMNode Node, byte[] AdditionalData)
	{
		// Shorthand that passes no DC parameters.
		SBDC.TElDCAsyncState result = this.InitiateAsyncSign(null, ref Node, AdditionalData);
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.InitiateAsyncSign
	public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, ref SBXMLCore.TElXMLDOMNode Node, byte[] AdditionalData)
	{
		SBDCDef.TElDCX509SignParameters SignPars;
		SBXMLCore.TElXMLCustomFormatter Formatter = null;
		byte[] canonicalizedSI = default(byte[]);
		byte[] digestValue = default(byte[]);
		string canonicalizedSISt = default(string);
		short HashAlg;
		string delegatedKeyInfo = null;
		// Builds the signature in async mode if none exists yet. That mode refuses HMAC and
		// methods 8 and 9.
		if (FSignature == null)
		{
			this.GenerateSignatureAsync();
		}
		// Only RSA, RSA-PSS, DSA and ECDSA methods can be turned into a delegated sign request.
		if (!SBXMLSec.__Global.IsRSASignatureMethod(FSignatureMethod) && !SBXMLSec.__Global.IsRSAPSSSignatureMethod(FSignatureMethod) && !SBXMLSec.__Global.IsDSASignatureMethod(FSignatureMethod) && !SBXMLSec.__Global.IsECDSASignatureMethod(FSignatureMethod))
		{
			throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
		}

		Formatter = this.CreateFormatter();
		SBDC.TElDCAsyncState result;
		object tempObj;
		try
		{
			// Writes the signature into the DOM with an empty SignatureValue. CompleteAsyncSign
			// relies on that empty value to find it.
			this.InternalSaveSignature(ref Node, Formatter);

			// Canonicalized with the same method and prefix list as in Save, encoded as UTF-8 and
			// kept in FSignedInfo. Its digest is what gets signed remotely.
			canonicalizedSISt = FSignature.SignedInfo.XMLElement.GetOuterXMLCanonical(FCanonicalizationMethod, FInclNSPrefixList);
			canonicalizedSI = SBStrUtils.__Global.StrToUTF8(canonicalizedSISt);
			FSignedInfo = canonicalizedSI;
			HashAlg = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(FSignatureMethod);
			// For method 19 with RSA key material, the hash comes from the key material instead of
			// the method, as in ComputeRsaSignatureValue.
			if ((FSignatureMethod == 19) && (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
			{
				HashAlg = SBXMLSec.__Global.HashAlgorithmToDigestMethod((FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).HashAlgorithm);
			}
			digestValue = SBXMLSec.__Global.CalculateDigest(canonicalizedSI, HashAlg, FCryptoProviderManager, null);
			SignPars = new SBDCDef.TElDCX509SignParameters();
			try
			{
				// Each family sets its own algorithm constant. For PSS, salt, MGF and trailer come
				// from RSA-PSS method parameters when given, else from RSA key material, else keep
				// their defaults. DSA and ECDSA request signatures in raw format.
				if (SBXMLSec.__Global.IsRSASignatureMethod(FSignatureMethod) || SBXMLSec.__Global.IsRSAPSSSignatureMethod(FSignatureMethod))
				{
					SignPars.SignatureAlgorithm = 29697;
					SignPars.UsePSS = SBXMLSec.__Global.IsRSAPSSSignatureMethod(FSignatureMethod);
					if (SignPars.UsePSS)
					{
						SignPars.FixedPSSParams = true;
						if (FSignatureMethodParameters is SBXMLSec.TElXMLRSAPSSParameters)
						{
							SignPars.SaltSize = (FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters).SaltLength;
							SignPars.MGFAlgorithm = (FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters).MaskGenerationFunction;
							SignPars.TrailerField = (FSignatureMethodParameters as SBXMLSec.TElXMLRSAPSSParameters).TrailerField;
						}
						else if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
						{
							SignPars.SaltSize = (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
							SignPars.MGFAlgorithm = (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm;
							SignPars.TrailerField = (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField;
						}
					}
				}
				else if (SBXMLSec.__Global.IsDSASignatureMethod(FSignatureMethod))
				{
					SignPars.SignatureAlgorithm = 29698;
					SignPars.DSASignatureRawFormat = true;
				}
				else if (SBXMLSec.__Global.IsECDSASignatureMethod(FSignatureMethod))
				{
					SignPars.SignatureAlgorithm = 29702;
					SignPars.DSASignatureRawFormat = true;
				}
				// The request carries the digest and the name of its hash algorithm rather than
				// the canonical bytes, along with the key-inclusion flag and the additional data.
				result = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", digestValue, SBXMLSec.__Global.DigestMethodToHashAlgorithm(HashAlg), SignPars, FIncludeKey, AdditionalData, Pars, ref delegatedKeyInfo);
			}
			finally
			{
				tempObj = SignPars;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				SignPars = (SBDCDef.TElDCX509SignParameters)tempObj;
			}
		}
		finally
		{
			// The formatter, the canonical bytes, the digest and the string are released even if
			// building the request fails.
			tempObj = Formatter;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			Formatter = (SBXMLCore.TElXMLCustomFormatter)tempObj;
			SBUtils.__Global.ReleaseArray(ref canonicalizedSI);
			SBUtils.__Global.ReleaseArray(ref digestValue);
			SBUtils.__Global.ReleaseString(ref canonicalizedSISt);
		}
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.GenerateSignature
	public void GenerateSignature()
	{
		// Synchronous generation, which requires key data or an OnRemoteSign handler.
		this.InternalGenerateSignature(false);
	}

	// unit sbxmlsig, function TElXMLSigner.GenerateSignatureAsync
	public void GenerateSignatureAsync()
	{
		// Generation for the two-step flow, with no key required yet.
		this.InternalGenerateSignature(true);
	}

	// unit sbxmlsig, procedure TElXMLSigner.Sign
	[Obsolete("TElXMLSigner.Sign() method is deprecated. Use GenerateSignature() or GenerateSignatureAsync() method instead.", false)]
	public void Sign()
	{
		// Behaves exactly like GenerateSignature.
		this.InternalGenerateSignature(false);
	}

	// unit sbxmlsig, procedure TElXMLSigner.Save
	public void Save(ref SBXMLCore.TElXMLDOMNode Node)
	{
		// A signature is generated synchronously if none exists. That also clears InsertBeforeNode
		// through Clear.
		if (FSignature == null)
		{
			this.GenerateSignature();
		}
		SBXMLCore.TElXMLCustomFormatter Formatter;
		byte[] canonicalizedSI;
		string canonicalizedSISt = default(string);
		Formatter = this.CreateFormatter();
		object tempObj;
		try
		{
			// Saving comes first so the reference digests are final inside SignedInfo's DOM
			// element. Only then is that element canonicalized into the bytes that get signed.
			this.InternalSaveSignature(ref Node, Formatter);
			canonicalizedSISt = FSignature.SignedInfo.XMLElement.GetOuterXMLCanonical(FCanonicalizationMethod, FInclNSPrefixList);
			canonicalizedSI = SBStrUtils.__Global.StrToUTF8(canonicalizedSISt);
			FSignedInfo = canonicalizedSI;
			// When a dumper is active, the byte count and the canonical bytes are logged at levels
			// 5 and 6.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)(5), InternalObjectID, "XML", "SBXMLSig", "TElXMLSigner", "Save", "Canonicalized SignedInfo (" + SBStrUtils.__Global.IntToStr(((FSignedInfo != null) ? ((System.Array)FSignedInfo).Length : 0)) + " bytes)");
				SBDumper.__Global.Dumper().WriteBinary((SBDumper.TSBDumperDetailLevel)(6), InternalObjectID, "XML", "SBXMLSig", "TElXMLSigner", "Save", FSignedInfo, 0, FSignedInfo != null ? ((System.Array)FSignedInfo).Length : 0);
			}
			// Writes the value into the in-memory Signature.
			ComputeSignatureValue(FSignedInfo);
			// Copies the new value into the DOM. InternalTimestamp reads the SignatureValue
			// element, so it must run after this.
			this.ReplaceSignatureValue(Formatter);
			this.InternalTimestamp(Formatter);
		}
		finally
		{
			tempObj = Formatter;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			Formatter = (SBXMLCore.TElXMLCustomFormatter)tempObj;
			SBUtils.__Global.ReleaseString(ref canonicalizedSISt);
		}
	}

	// unit sbxmlsig, function TElXMLSigner.SaveDetached
	public SBXMLCore.TElXMLDOMDocument SaveDetached()
	{
		SBXMLCore.TElXMLDOMDocument result;
		SBXMLCore.TElXMLDOMNode tmp;
		object tempObj;
		// The new document is the save target and goes to the caller on success. On any error it
		// is freed and the exception is rethrown.
		result = new SBXMLCore.TElXMLDOMDocument();
		try
		{
			tmp = result;
			// Mode 1 stays set on the signer after this call.
			FSignatureType = 1;
			this.Save(ref tmp);
		}
		catch (Exception)
		{
			tempObj = result;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			result = (SBXMLCore.TElXMLDOMDocument)tempObj;
			throw;
		}
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.SaveEnveloped
	public SBXMLCore.TElXMLDOMElement SaveEnveloped(SBXMLCore.TElXMLDOMElement ParentElement)
	{
		// Mode 4 stays set. The result is the signature element placed inside ParentElement.
		FSignatureType = 4;
		SBXMLCore.TElXMLDOMNode tmp = ParentElement;
		Save(ref tmp);
		SBXMLCore.TElXMLDOMElement result = FSignature.XMLElement;
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.SaveEnveloping
	public SBXMLCore.TElXMLDOMElement SaveEnveloping(SBXMLCore.TElXMLDOMNode EnvelopingNode)
	{
		// Mode 2 stays set. The target is replaced in its parent by the returned signature
		// element, which holds the node or its clone in an Object.
		FSignatureType = 2;
		SBXMLCore.TElXMLDOMNode tmp = EnvelopingNode;
		Save(ref tmp);
		SBXMLCore.TElXMLDOMElement result = FSignature.XMLElement;
		return result;
	}

	// unit sbxmlsig, function TElXMLSigner.UpdateReferencesDigest
	public void UpdateReferencesDigest()
	{
		// A missing list means there is nothing to do.
		if (FReferences == null)
		{
			return;
		}
		SBXMLSec.TElXMLReference Ref;
		int i;
		
		int for1end = FReferences.Count - 1;
		for (i = 0; i <= for1end; i++)
		{
			Ref = FReferences[i];
			// Only references with a resolved target are rehashed. Unresolved ones keep their
			// current digest.
			if (Ref.IsURIResolved())
			{
				Ref.UpdateDigestValue(FCryptoProviderManager, null);
			}
		}
	}

	// unit sbxmlsig, variable TElXMLSigner.References
	public SBXMLSec.TElXMLReferenceList References
	{
	  get
	  {
		// Returns the live list, so changes made through it affect the next generation and save.
		return FReferences;
	  }

	  set
	  {
		// Ownership rules are in SetReferences.
		SetReferences(value);
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.RemoteSigningParams
	public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
	{
	  get
	  { // getter
		// Reading this creates the parameters object, and after that the remote-sign paths see it.
		return GetRemoteSigningParams();
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.XAdESProcessor
	public SBXMLAdESIntf.TElXAdESSigner XAdESProcessor
	{
	  get
	  {
		return FXAdESProcessor;
	  }

	  set
	  {
		// Not owned; the caller keeps it alive for as long as the signer uses it.
		FXAdESProcessor = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.CanonicalizationMethod
	public short CanonicalizationMethod
	{
	  get
	  {
		return FCanonicalizationMethod;
	  }

	  set
	  {
		// Validated: 0 is rejected, and the prefix list is cleared for codes other than 3 and 4.
		SetCanonicalizationMethod(value);
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.InclusiveNamespacesPrefixList
	public string InclusiveNamespacesPrefixList
	{
	  get
	  {
		return FInclNSPrefixList;
	  }

	  set
	  {
		// Validated against the current canonicalization method.
		SetInclusiveNamespacesPrefixList(value);
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.SignatureType
	public short SignatureType
	{
	  get
	  {
		return FSignatureType;
	  }

	  set
	  {
		// The Save* methods overwrite this value.
		FSignatureType = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.SignatureCompliance
	public short SignatureCompliance
	{
	  get
	  {
		return FSignatureCompliance;
	  }

	  set
	  {
		FSignatureCompliance = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.SignatureMethodType
	public short SignatureMethodType
	{
	  get
	  {
		return FSignatureMethodType;
	  }

	  set
	  {
		FSignatureMethodType = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.MACMethod
	public short MACMethod
	{
	  get
	  {
		return FMACMethod;
	  }

	  set
	  {
		FMACMethod = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.SignatureMethod
	public short SignatureMethod
	{
	  get
	  {
		return FSignatureMethod;
	  }

	  set
	  {
		// Every value from 0 to 27 maps to a URI during generation.
		FSignatureMethod = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.IncludeKey
	public bool IncludeKey
	{
	  get
	  {
		return FIncludeKey;
	  }

	  set
	  {
		FIncludeKey = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.KeyName
	public string KeyName
	{
	  get
	  {
		return FKeyName;
	  }

	  set
	  {
		FKeyName = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.EnvelopingObjectID
	public string EnvelopingObjectID
	{
	  get
	  {
		return FEnvelopingObjectID;
	  }

	  set
	  {
		FEnvelopingObjectID = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.EnvelopingObjectEncoding
	public string EnvelopingObjectEncoding
	{
	  get
	  {
		return FEnvelopingObjectEncoding;
	  }

	  set
	  {
		FEnvelopingObjectEncoding = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.EnvelopingObjectMimeType
	public string EnvelopingObjectMimeType
	{
	  get
	  {
		return FEnvelopingObjectMimeType;
	  }

	  set
	  {
		FEnvelopingObjectMimeType = value;
	  }
	}

	// unit sbxmlsig, variable TElXMLSigner.InsertBeforeNode
	public SBXMLCore.TElXMLDOMNode InsertBeforeNode
	{
	  get
	  {
		return FInsertBeforeNode;
	  }

	  set
	  {
		// Must be a child of the node given to Save, because the signature is inserted among that
		// node's children.
		FInsertBeforeNode = value;
	  }
	}

	/// <summary>
	/// Assigning this or OnFormatText makes CreateFormatter build a formatter for every save.
	/// </summary>
	public event SBXMLSec.TSBXMLFormatElementEvent OnFormatElement
	{
	  add
	  {
		FOnFormatElement = (SBXMLSec.TSBXMLFormatElementEvent)System.Delegate.Combine(FOnFormatElement, value);
	  }

	  remove
	  {
		FOnFormatElement = (SBXMLSec.TSBXMLFormatElementEvent)System.Delegate.Remove(FOnFormatElement, value);
	  }
	}

	public event SBXMLSec.TSBXMLFormatTextEvent OnFormatText
	{
	  add
	  {
		FOnFormatText = (SBXMLSec.TSBXMLFormatTextEvent)System.Delegate.Combine(FOnFormatText, value);
	  }

	  remove
	  {
		FOnFormatText = (SBXMLSec.TSBXMLFormatTextEvent)System.Delegate.Remove(FOnFormatText, value);
	  }
	}

	/// <summary>
	/// Once assigned, signing goes through this handler instead of local key material.
	/// </summary>
	public event TSBXMLRemoteSignEvent OnRemoteSign
	{
	  add
	  {
		FOnRemoteSign = (TSBXMLRemoteSignEvent)System.Delegate.Combine(FOnRemoteSign, value);
	  }

	  remove
	  {
		FOnRemoteSign = (TSBXMLRemoteSignEvent)System.Delegate.Remove(FOnRemoteSign, value);
	  }
	}

	/// <summary>
	/// Called only for local synchronous signing during generation. HMAC checks the key-data type
	/// and a MAC code from 0 to 6; the other types check the key material by method family.
	/// </summary>
	internal void ValidateKeyMaterial()
	{
		if (FSignatureMethodType == 1)
		{
			if (!(KeyData is SBXMLSec.TElXMLKeyInfoHMACData))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725771, "HMAC key data expected.");
			}
			if ((FMACMethod != 0) && (FMACMethod != 1) && (FMACMethod != 2) && (FMACMethod != 3) && (FMACMethod != 4) && (FMACMethod != 5) && (FMACMethod != 6))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725778, "HMAC method not supported.");
			}
		}
		else if ((FSignatureMethod == 0) || (FSignatureMethod == 12))
		{
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725772, "DSA key data expected.");
			}
		}
		else if (FSignatureMethod == 8)
		{
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725775, "GOST R 34.10-94 key data expected.");
			}
		}
		else if (FSignatureMethod == 9)
		{
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725776, "GOST R 34.10-2001 key data expected.");
			}
		}
		else if ((FSignatureMethod == 7) || (FSignatureMethod == 13) || (FSignatureMethod == 14) || (FSignatureMethod == 15) || (FSignatureMethod == 16) || (FSignatureMethod == 17) || (FSignatureMethod == 18))
		{
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725774, "ECDSA key data expected");
			}
		}
		else
		{
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725773, "RSA key data expected.");
			}
			// A certificate whose public key algorithm is 11 allows only methods 19 to 27. Any
			// other RSA key also allows the PKCS#1 methods 1 to 6, 10 and 11. Any code outside
			// these lists fails, for example 28.
			if (FSignerCertificate != null && FSignerCertificate.PublicKeyAlgorithm == 11)
			{
				// RSA-PSS
				if ((FSignatureMethod != 19) && (FSignatureMethod != 20) && (FSignatureMethod != 21) && (FSignatureMethod != 22) && (FSignatureMethod != 23) && (FSignatureMethod != 24) && (FSignatureMethod != 25) && (FSignatureMethod != 26) && (FSignatureMethod != 27))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
				}
			}
			else
			{
				// Ordinary RSA cert
				if ((FSignatureMethod != 2) && (FSignatureMethod != 1) && (FSignatureMethod != 3) && (FSignatureMethod != 4) && (FSignatureMethod != 5) && (FSignatureMethod != 6) && (FSignatureMethod != 10) && (FSignatureMethod != 11) && (FSignatureMethod != 19) && (FSignatureMethod != 20) && (FSignatureMethod != 21) && (FSignatureMethod != 22) && (FSignatureMethod != 23) && (FSignatureMethod != 24) && (FSignatureMethod != 25) && (FSignatureMethod != 26) && (FSignatureMethod != 27))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
				}
			}
		}
	}

	internal byte[] ComputeGostSignatureValue(byte[] Buf, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, short AMethod, SBXMLSec.TElXMLAlgorithmParameters Parameters)
	{
		SBPublicKeyCrypto.TElPublicKeyCrypto PKI;
		byte[] HashedBuf;
		int Len;
		byte[] result = default(byte[]);
		SBUtils.__Global.SetLength(ref result, 0);
		
		// With remote signing and external hash calculation, the raw bytes go to the callback
		// unhashed. Otherwise they are hashed with digest method 8 and the GOST parameters.
		if (FOnRemoteSign != null && FRemoteSigningParams != null && FRemoteSigningParams.ExternalHashCalculation)
		{
			HashedBuf = Buf;
		}
		else
		{
			HashedBuf = SBXMLSec.__Global.CalculateDigest(Buf, (short)8, Parameters, FCryptoProviderManager, null);
		}
		try
		{
			// The remote path requires a non-empty reply.
			if (FOnRemoteSign != null)
			{
				FOnRemoteSign(this, HashedBuf, ref result);
				if (((result != null) ? result.Length : 0) == 0)
				{
					throw new SBXMLDefs.EElXMLSecurityError(725792, "Remote signing failed");
				}
			}
			else
			{
				// Method 8 uses the 94 crypto class. Every other value uses the 2001 class.
				if (AMethod == 8)
				{
					PKI = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto(FCryptoProviderManager, null);
				}
				else
				{
					PKI = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto(FCryptoProviderManager, null);
				}
				try
				{
					PKI.KeyMaterial = KeyMaterial;
					PKI.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					PKI.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					// The input is already hashed, so the hash algorithm constant only labels it.
					PKI.InputIsHash = true;
					PKI.HashAlgorithm = 28940;
					// Two calls: the first, with an empty buffer and Len 0, reports the needed
					// size in Len. The buffer is then sized, signed into, and trimmed to the
					// length written.
					Len = 0;
					PKI.SignDetached(HashedBuf, 0, HashedBuf != null ? HashedBuf.Length : 0, ref result, 0, ref Len);
					SBUtils.__Global.SetLength(ref result, Len);
					PKI.SignDetached(HashedBuf, 0, HashedBuf != null ? HashedBuf.Length : 0, ref result, 0, ref Len);
					SBUtils.__Global.SetLength(ref result, Len);
				}
				finally
				{
					// The crypto object is freed even if signing throws.
					object tempObj = PKI;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					PKI = (SBPublicKeyCrypto.TElPublicKeyCrypto)tempObj;
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref HashedBuf);
		}
		return result;
	}

	internal byte[] ComputeRsaSignatureValue(byte[] Buf, SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial, short AMethod)
	{
		SBPublicKeyCrypto.TElRSAPublicKeyCrypto PKI;
		byte[] HashedBuf;
		short DigestMethod;
		int HashAlg;
		int CryptoType;
		int Len;
		byte[] result = default(byte[]);
		SBUtils.__Global.SetLength(ref result, 0);
		
		// The digest comes from the method and is then mapped to a hash algorithm.
		DigestMethod = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AMethod);
		HashAlg = SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod);
		// Methods 1 to 6, 10 and 11 use PKCS#1. Method 19 uses PSS with the key material's hash,
		// overriding the method's digest. Methods 20 to 27 use PSS with the method's own digest.
		// Anything else is rejected.
		switch (AMethod)
		{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 10:
			case 11:
				CryptoType = 0;
				break;
			case 19:
				CryptoType = 11;
				HashAlg = KeyMaterial.HashAlgorithm;
				DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(HashAlg);
				break;
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 25:
			case 26:
			case 27:
				CryptoType = 11;
				break;
			default:
				throw new SBXMLDefs.EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
		}
		// The same external-hash rule as the GOST path: the callback may receive the raw
		// SignedInfo bytes instead of their digest.
		if (FOnRemoteSign != null && FRemoteSigningParams != null && FRemoteSigningParams.ExternalHashCalculation)
		{
			HashedBuf = Buf;
		}
		else
		{
			HashedBuf = SBXMLSec.__Global.CalculateDigest(Buf, DigestMethod, FCryptoProviderManager, null);
		}
		try
		{
			if (FOnRemoteSign != null)
			{
				FOnRemoteSign(this, HashedBuf, ref result);
				if (((result != null) ? result.Length : 0) == 0)
				{
					throw new SBXMLDefs.EElXMLSecurityError(725792, "Remote signing failed");
				}
			}
			else
			{
				PKI = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(CryptoType, FCryptoProviderManager, null);
				try
				{
					PKI.KeyMaterial = KeyMaterial;
					PKI.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					PKI.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					PKI.InputIsHash = true;
					PKI.HashAlgorithm = HashAlg;
					PKI.UseAlgorithmPrefix = true;
					// PSS salt size, MGF and trailer field come from the RSA key material.
					if (CryptoType == 11)
					{
						PKI.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
						PKI.SaltSize = KeyMaterial.SaltSize;
						PKI.MGFAlgorithm = KeyMaterial.MGFAlgorithm;
						PKI.TrailerField = KeyMaterial.TrailerField;
					}
					else
					{
						PKI.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					}
					// The same two-call sizing as the GOST path.
					Len = 0;
					PKI.SignDetached(HashedBuf, 0, HashedBuf != null ? HashedBuf.Length : 0, ref result, 0, ref Len);
					SBUtils.__Global.SetLength(ref result, Len);
					PKI.SignDetached(HashedBuf, 0, HashedBuf != null ? HashedBuf.Length : 0, ref result, 0, ref Len);
					SBUtils.__Global.SetLength(ref result, Len);
				}
				finally
				{
					object tempObj = PKI;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					PKI = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)tempObj;
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref HashedBuf);
		}
		return result;
	}

	/// <summary>
	/// Dispatches on the method type and method, storing the result in Signature.SignatureValue.
	/// </summary>
	internal void ComputeSignatureValue(byte[] Buf)
	{
		if (FSignatureMethodType == 1)
		{
			if (!(this.KeyData is SBXMLSec.TElXMLKeyInfoHMACData))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725771, "HMAC key data expected.");
			}
			this.Signature.SignatureValue.Value = this.CalculateHMAC(Buf, (this.KeyData as SBXMLSec.TElXMLKeyInfoHMACData).Key, FMACMethod);
			// A positive declared length in bits trims the MAC to whole bytes, rounded up: 160
			// gives (160+7)>>3 = 20 bytes, and 100 gives 107>>3 = 13. A length of 0 keeps the full
			// MAC.
			if (this.Signature.SignedInfo.SignatureMethod.HMACOutputLength > 0)
			{
				SBUtils.__Global.SetLength(ref this.Signature.SignatureValue.FValue, this.Signature.SignedInfo.SignatureMethod.HMACOutputLength + 7 >> 3);
			}
		}
		else if ((FSignatureMethod == 0) || (FSignatureMethod == 12))
		{
			// With OnRemoteSign set and no key material, the type check is skipped so the callback
			// can sign without a local key. Key material of the wrong type still fails.
			if (((FOnRemoteSign == null) || (FKeyMaterial != null)) && !(FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725772, "DSA key data expected.");
			}
			this.Signature.SignatureValue.Value = this.ComputeDsaSignatureValue(Buf, (FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial), FSignatureMethod);
		}
		else if ((FSignatureMethod == 8) || (FSignatureMethod == 9))
		{
			// Without a callback the GOST key type must match the method. With a callback, only
			// key material that is present but of the wrong type fails.
			if (FOnRemoteSign == null)
			{
				if ((FSignatureMethod == 8) && !(FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725775, "GOST R 34.10-94 key data expected.");
				}
				if ((FSignatureMethod == 9) && !(FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725776, "GOST R 34.10-2001 key data expected.");
				}
			}
			else
			{
				if ((FSignatureMethod == 8) && (FKeyMaterial != null) && !(FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725775, "GOST R 34.10-94 key data expected.");
				}
				if ((FSignatureMethod == 9) && (FKeyMaterial != null) && !(FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial))
				{
					throw new SBXMLDefs.EElXMLSecurityError(725776, "GOST R 34.10-2001 key data expected.");
				}
			}
			this.Signature.SignatureValue.Value = this.ComputeGostSignatureValue(Buf, FKeyMaterial, FSignatureMethod, FSignatureMethodParameters);
		}
		else if ((FSignatureMethod == 7) || (FSignatureMethod == 13) || (FSignatureMethod == 14) || (FSignatureMethod == 15) || (FSignatureMethod == 16) || (FSignatureMethod == 17) || (FSignatureMethod == 18))
		{
			if (((FOnRemoteSign == null) || (FKeyMaterial != null)) && !(FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725774, "ECDSA key data expected");
			}
			// Same rule as DSA: a missing key is allowed only when a callback signs.
			this.Signature.SignatureValue.Value = this.ComputeEcdsaSignatureValue(Buf, (FKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial), FSignatureMethod);
		}
		else
		{
			// Every other method is treated as RSA, and ComputeRsaSignatureValue rejects codes it
			// does not know.
			if (((FOnRemoteSign == null) || (FKeyMaterial != null)) && !(FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
			{
				throw new SBXMLDefs.EElXMLSecurityError(725773, "RSA key data expected.");
			}
			this.Signature.SignatureValue.Value = this.ComputeRsaSignatureValue(Buf, (FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial), FSignatureMethod);
		}
	}

    } // TElXMLSigner
} // SBXMLSig
