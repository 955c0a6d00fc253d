/*
 * Loads an XML signature element, either an XML-DSig Signature or an EBICS AuthSignature, and then
 * checks it. Load must run first: it canonicalizes SignedInfo into FSignedInfo, maps the
 * SignatureMethod URI to the method codes, binds each reference to its target node and sets the
 * FSignatureType bits. ValidateSignature checks the signature value against FSignedInfo, using
 * either the HMAC key or public key material. If no key was supplied, it tries candidate keys in
 * turn. ValidateReference and ValidateReferences recompute reference digests, and RemoveSignature
 * uses the FSignatureType bits to decide how to detach the signature from its document.
 */
using System;
using SBXMLDefs;
using SBXMLCore;
using SBXMLUtils;
using SBXMLSig;
using SBXMLAdESIntf;
using SBASN1Tree;
using SBASN1;
using SBUtils;
using SBXMLSec;
using SBX509;
using SBStrUtils;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBBaseClasses;
using SBConstants;
using SBRDN;
using SBBufferUtils;
namespace SBXMLSig
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElXMLVerifier : TElXMLSigProcessor
	{
		/// <summary>
		/// Optional XAdES verifier; when set, Load passes this verifier to it after the references
		/// are assigned.
		/// </summary>
		protected internal TElXAdESVerifier FXAdESProcessor;
		/// <summary>
		/// Key used only when SignatureMethodType is 1 (an HMAC method); for every other method it
		/// is ignored.
		/// </summary>
		protected internal TElXMLKeyInfoHMACData FHMACKey;
		/// <summary>
		/// Bit set built by Load: 4 for a whole-document or out-of-subtree reference, 2 for a
		/// reference found inside the signature element, or exactly 1 when nothing is referenced
		/// and the signature's parent is the document node.
		/// </summary>
		protected internal short FSignatureType;
		/// <summary>
		/// Set by InternalValidateSignature when no key, or a key of the wrong kind, was available
		/// for the loaded method.
		/// </summary>
		protected internal bool FKeyDataNeeded;
		/// <summary>
		/// Name of a custom ID attribute; when non-empty, ValidateReference looks up "#id"
		/// references by it. Load does not use it.
		/// </summary>
		protected internal string FIDAttrName;
		/// <summary>
		/// Resets all per-signature state so Load can reuse the instance. The reference list is
		/// freed only when this object owns it; otherwise it belongs to the signature and is just
		/// dropped.
		/// </summary>
		protected internal void Clear()
		{
			dynamic obj;
			if (FOwnReferences)
			{
				obj = FReferences;
				SBUtils.__Global.FreeAndNil(ref obj);
				FReferences = obj;
			}
			else
			{
				FReferences = null;
			}
			FOwnReferences = false;
			FKeyName = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FSignedInfo, 0);
			obj = FSignature;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSignature = obj;
			ClearSignatureMethodParameters();
			FSignatureType = 0;
			FKeyDataNeeded = false;
			FIDAttrName = "";
		}

		/// <summary>
		/// Checks SignatureValue against the canonical SignedInfo bytes with the currently
		/// available key and returns false on any mismatch. A missing or empty signature, or empty
		/// SignedInfo, returns false without setting FKeyDataNeeded. A missing or wrongly typed key
		/// returns false and sets FKeyDataNeeded, which callers use to tell "no key" apart from
		/// "bad signature".
		/// </summary>
		protected internal bool InternalValidateSignature()
		{
			byte[] hmac = null;
			bool result = false;
			FKeyDataNeeded = false;
			if (FSignature == null || FSignedInfo == null || FSignedInfo.Length == 0 || Signature.SignatureValue.Value == null || Signature.SignatureValue.Value.Length == 0)
			{
				return result;
			}
			try
			{
				// Type 1 marks the HMAC methods mapped in Load; everything else goes through
				// public key material.
				if (FSignatureMethodType == 1)
				{
					if (FHMACKey == null)
					{
						FKeyDataNeeded = true;
						return result;
					}
					hmac = CalculateHMAC(FSignedInfo, FHMACKey.Key, FMACMethod);
					// A positive HMACOutputLength means the signature holds a truncated MAC. For
					// HMAC-SHA256 (32 bytes = 256 bits) it must be at least 80, at least 128 (half
					// of 256) and at most 256. With 160, the first 20 bytes (160 >> 3) are
					// compared.
					if (Signature.SignedInfo.SignatureMethod.HMACOutputLength > 0)
					{
						int hmacBits = (hmac == null) ? 0 : (hmac.Length << 3);
						if (Signature.SignedInfo.SignatureMethod.HMACOutputLength < 80 || Signature.SignedInfo.SignatureMethod.HMACOutputLength < (hmacBits >> 1) || Signature.SignedInfo.SignatureMethod.HMACOutputLength > hmacBits)
						{
							return result;
						}
						result = SBBufferUtils.__Global.CompareMem(Signature.SignatureValue.FValue, 0, hmac, 0, Signature.SignedInfo.SignatureMethod.HMACOutputLength >> 3);
					}
					else
					{
						// With no output length given, the whole computed MAC must equal the
						// stored value.
						result = SBBufferUtils.__Global.CompareMem(Signature.SignatureValue.FValue, hmac);
					}
				}
				else
				{
					// Called before FKeyMaterial is read, so the checks below see the key material
					// for the current key data.
					UpdateKeyMaterial(false, null);
					// Codes 0 and 12 are the DSA URIs; the method's code decides which key
					// material class is required.
					if (FSignatureMethod == 0 || FSignatureMethod == 12)
					{
						if (FKeyMaterial == null || !(FKeyMaterial is TElDSAKeyMaterial))
						{
							FKeyDataNeeded = true;
							return result;
						}
						result = VerifyDsaSignature(FSignedInfo, Signature.SignatureValue.FValue, FKeyMaterial as TElDSAKeyMaterial, FSignatureMethod) == TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					else if (FSignatureMethod == 8 || FSignatureMethod == 9)
					{
						if (FKeyMaterial == null || (FSignatureMethod == 8 && !(FKeyMaterial is TElGOST94KeyMaterial)) || (FSignatureMethod == 9 && !(FKeyMaterial is TElGOST2001KeyMaterial)))
						{
							FKeyDataNeeded = true;
							return result;
						}
						result = VerifyGostSignature(FSignedInfo, Signature.SignatureValue.FValue, FKeyMaterial, FSignatureMethod, FSignatureMethodParameters) == TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					else if (FSignatureMethod == 7 || FSignatureMethod == 13 || FSignatureMethod == 14 || FSignatureMethod == 15 || FSignatureMethod == 16 || FSignatureMethod == 17 || FSignatureMethod == 18)
					{
						if (FKeyMaterial == null || !(FKeyMaterial is TElECKeyMaterial))
						{
							FKeyDataNeeded = true;
							return result;
						}
						result = VerifyEcdsaSignature(FSignedInfo, Signature.SignatureValue.FValue, FKeyMaterial as TElECKeyMaterial, FSignatureMethod) == TSBPublicKeyVerificationResult.pkvrSuccess;
					}
					else
					{
						if (FKeyMaterial == null || !(FKeyMaterial is TElRSAKeyMaterial))
						{
							FKeyDataNeeded = true;
							return result;
						}
						result = VerifyRsaSignature(FSignedInfo, Signature.SignatureValue.FValue, FKeyMaterial as TElRSAKeyMaterial, FSignatureMethod) == TSBPublicKeyVerificationResult.pkvrSuccess;
					}

				}

			}
			finally
			{
				// The computed MAC is released on every path, including the early returns.
				SBUtils.__Global.ReleaseArray(ref hmac);
			}
			return result;
		}

		/// <summary>
		/// Starts with no HMAC key, no XAdES processor and an empty ID attribute name; Load fills
		/// in the signature state.
		/// </summary>
		public TElXMLVerifier(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			FHMACKey = null;
			FSignatureType = 0;
			FKeyDataNeeded = false;
			FXAdESProcessor = null;
			FIDAttrName = "";
		}

		public TElXMLVerifier() : this((SBBaseClasses.Component) null)
		{
		}

		/// <summary>
		/// Only drops the HMAC key and XAdES processor fields; the objects themselves are not freed
		/// here.
		/// </summary>
		public override void Destroy()
		{
			FHMACKey = null;
			FXAdESProcessor = null;
			base.Destroy();
		}

		public TElXMLKeyInfoHMACData HMACKey
		{
			get
			{
				return FHMACKey;
			}

			set
			{
				FHMACKey = value;
			}
		}

		/// <summary>
		/// Finds the signature element, parses it and prepares all state that the validation
		/// methods read. Clear runs first, so a failed Load leaves no state from an earlier
		/// signature behind.
		/// </summary>
		public void Load(TElXMLDOMElement Element)
		{
			Clear();
			if (Element == null)
			{
				throw new EElXMLSecurityError(725003, "No XML element available.");
			}
			
			TElXMLDOMElement node;
			// The element is taken as is when it is named Signature and either has the XML-DSig
			// namespace or the "ds" prefix. Otherwise the first Signature descendant in that
			// namespace is searched for.
			if ((Element.LocalName != "Signature") || (Element.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#" && Element.Prefix != "ds"))
			{
				node = SBXMLUtils.__Global.FindElementByName(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
				if (node != null)
				{
					Element = node;
				}
				else if ((Element.LocalName != "AuthSignature") || (Element.NamespaceURI != "http://www.ebics.org/H003" && !SBStrUtils.__Global.StringStartsWith(Element.NamespaceURI, "urn:org:ebics:")))
				{
					node = SBXMLUtils.__Global.FindElementByName(Element, "AuthSignature", "http://www.ebics.org/H003");
					if (node == null)
					{
						node = SBXMLUtils.__Global.FindElementByName(Element, "AuthSignature", "urn:org:ebics:H004");
					}
					if (node == null)
					{
						node = SBXMLUtils.__Global.FindElementByName(Element, "AuthSignature", "urn:org:ebics:H005");
					}
					if (node == null)
					{
						// Last resort: any AuthSignature, accepted only when the element passed in
						// has a namespace starting with "urn:org:ebics:".
						node = (TElXMLDOMElement) (Element.FindNode("AuthSignature", true));
						if (node != null && !SBStrUtils.__Global.StringStartsWith(Element.NamespaceURI, "urn:org:ebics:"))
						{
							node = null;
						}
					}
					if (node != null)
					{
						Element = node;
					}
					else
					{
						throw new EElXMLSecurityError(725009, "Invalid XML element.");
					}
				}
			}
			// From here on Element is the signature element itself.
			Signature.LoadFromXML(Element);
			FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(Signature.SignedInfo.CanonicalizationMethod);
			FInclNSPrefixList = Signature.SignedInfo.InclusiveNamespacesPrefixList;
			FSignatureCompliance = Signature.SignatureCompliance;
			TElXMLReference reference;
			string text = default(string);
			try
			{
				// SignedInfo is serialized with the canonicalization method named in the document.
				// These UTF-8 bytes are exactly what InternalValidateSignature verifies. If
				// SignedInfo is absent, FSignedInfo stays empty and validation returns false.
				node = SBXMLSec.__Global.FindChildElementSig(Element, "SignedInfo");
				if (node != null)
				{
					text = node.GetOuterXMLCanonical(FCanonicalizationMethod, FInclNSPrefixList);
					FSignedInfo = SBStrUtils.__Global.StrToUTF8(text);
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel) 5, InternalObjectID, "XML", "SBXMLSig", "TElXMLVerifier", "Load", "Canonicalized SignedInfo (" + SBStrUtils.__Global.IntToStr((FSignedInfo == null) ? 0 : (FSignedInfo.Length)) + " bytes)");
						SBDumper.__Global.Dumper().WriteBinary((SBDumper.TSBDumperDetailLevel) 6, InternalObjectID, "XML", "SBXMLSig", "TElXMLVerifier", "Load", FSignedInfo, 0, (FSignedInfo == null) ? 0 : (FSignedInfo.Length));
					}
				}
				// Each supported URI sets SignatureMethodType to 1 (HMAC, with MACMethod) or 0
				// (public key, with SignatureMethod). Any other URI throws 725780.
				text = Signature.SignedInfo.SignatureMethod.Algorithm;
				if (text == "http://www.w3.org/2001/04/xmldsig-more#hmac-md5")
				{
					FSignatureMethodType = 1;
					FMACMethod = 0;
				}
				else if (text == "http://www.w3.org/2000/09/xmldsig#hmac-sha1")
				{
					FSignatureMethodType = 1;
					FMACMethod = 1;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224")
				{
					FSignatureMethodType = 1;
					FMACMethod = 2;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256")
				{
					FSignatureMethodType = 1;
					FMACMethod = 3;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384")
				{
					FSignatureMethodType = 1;
					FMACMethod = 4;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512")
				{
					FSignatureMethodType = 1;
					FMACMethod = 5;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160")
				{
					FSignatureMethodType = 1;
					FMACMethod = 6;
				}
				else if (text == "http://www.w3.org/2000/09/xmldsig#dsa-sha1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 0;
				}
				else if (text == "http://www.w3.org/2000/09/xmldsig#rsa-sha1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 2;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#rsa-md5")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 1;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 10;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 3;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 4;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 5;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160" || text == "http://www.w3.org/2001/04/xmldsig-more/rsa-ripemd160")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 6;
				}
				else if (SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.IsEqual(text))
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 8;
				}
				else if (SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.IsEqual(text))
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 9;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 11;
				}
				else if (text == "http://www.w3.org/2009/xmldsig11#dsa-sha256")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 12;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 7;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 13;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 14;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 15;
				}
				else if (text == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 16;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 17;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 18;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#rsa-pss")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 19;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 20;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 21;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 22;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 23;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 24;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 25;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 26;
				}
				else if (text == "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1")
				{
					FSignatureMethodType = 0;
					FSignatureMethod = 27;
				}
				else
				{
					throw new EElXMLSecurityError(725780, "Unsupported signature algorithm.");
				}
				// The parameters are cloned and marked as owned, so this object keeps its own copy
				// apart from the signature's.
				if (Signature.SignedInfo.SignatureMethod.Parameters != null)
				{
					FSignatureMethodParameters = Signature.SignedInfo.SignatureMethod.Parameters.Clone();
					FOwnSignatureMethodParameters = true;
				}
				FKeyName = Signature.KeyInfo.KeyName;
				// The list is borrowed from the signature, so FOwnReferences stays false and Clear
				// will not free it.
				FReferences = Signature.SignedInfo.References;
				FOwnReferences = false;
				if (FXAdESProcessor != null)
				{
					FXAdESProcessor.Load(this);
				}
				FSignatureType = 0;
				int i;
				bool dataReferenced = false;
				if (FReferences != null)
				{
					int stop = (FReferences.Count) - 1;
					i = 0;
					if (i <= stop)
					{
						stop++;
						do
						{
							reference = FReferences[i];
							// Digest processing of every reference is routed through this object's
							// handler.
							reference.OnProcessData += new SBXMLSec.TSBXMLReferenceProcessDataEvent(this.HandleReferenceProcessData);
							// URI="" (present but empty) refers to the whole document, so the
							// reference is bound to the document element.
							if ((reference.URI == null || (reference.URI.Length) == 0) && reference.HasURI)
							{
								dataReferenced = true;
								FSignatureType |= 4;
								reference.URINode = Element.OwnerDocument.DocumentElement;
							}
							else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(reference.URI,  out text) && ((text == null ? 0 : (text.Length)) > 0))
							{
								// A "#id" reference is first looked for inside the signature
								// element.
								reference.URINode = SBXMLUtils.__Global.FindElementById(Element, text);
								// References to Manifest, SignatureProperties or XAdES
								// SignedProperties are signature metadata. They still get a
								// URINode but do not count as signed data or change the type bits.
								if (reference.RefType != "http://www.w3.org/2000/09/xmldsig#Manifest" && reference.RefType != "http://www.w3.org/2000/09/xmldsig#SignatureProperties" && reference.RefType != "http://www.w3.org/2000/02/xmldsig#SignatureProperty" && reference.RefType != "http://uri.etsi.org/01903/v1.1.1#SignedProperties" && reference.RefType != "http://uri.etsi.org/01903/v1.2.2#SignedProperties" && reference.RefType != "http://uri.etsi.org/01903#SignedProperties")
								{
									dataReferenced = true;
									if (reference.URINode != null)
									{
										// Target found inside the signature element, so the data
										// is carried by the signature itself.
										FSignatureType |= 2;
									}
									else
									{
										FSignatureType |= 4;
										// Target lies outside the signature: "#xpointer(/)" means
										// the whole document, and any other id is searched for
										// across the document.
										if (SBStrUtils.__Global.StringEquals(reference.URI, "#xpointer(/)"))
										{
											reference.URINode = Element.OwnerDocument.DocumentElement;
										}
										else
										{
											reference.URINode = SBXMLUtils.__Global.FindElementById(Element.OwnerDocument.DocumentElement, text);
										}
									}
								}
							}

							i++;
						}
						while (i != stop);
					}
				}
				// No data reference at all, and the signature element is the document's root, so
				// the type is set to exactly 1 and any other bits are replaced.
				if (!dataReferenced && (Element.ParentNode is TElXMLDOMDocument))
				{
					FSignatureType = 1;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref text);
			}
		}

		public bool ValidateSignature()
		{
			// Same as passing no certificate storage: only the current key and the certificates
			// and key data in KeyInfo are tried.
			bool result = ValidateSignature((SBCustomCertStorage.TElCustomCertStorage) null);
			return result;
		}

		/// <summary>
		/// Tries keys in a fixed order and stops at the first one that verifies. First the current
		/// key; then each certificate in KnownCertificates; then each certificate extracted from
		/// KeyInfo; then each non-X509 KeyInfo item.
		/// </summary>
		public bool ValidateSignature(TElCustomCertStorage KnownCertificates)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(4))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1u)
			{
				SBXMLSec.__Global.TickCounter();
			}
			int i;
			bool result = InternalValidateSignature();
			// Fallback searching is skipped when the first attempt succeeded, when the caller
			// supplied key data themselves, or for HMAC methods, whose key can only come from
			// HMACKey.
			if (result || FKeyData != null || FSignatureMethodType == 1)
			{
				return result;
			}
			// One temporary X509 key-data object is reused, with its Certificate swapped for each
			// candidate.
			TElXMLKeyInfoX509Data x509Data = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FKeyData = x509Data;
			int last;
			object obj;
			try
			{
				if (KnownCertificates != null)
				{
					last = (KnownCertificates.Count) - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							x509Data.Certificate = KnownCertificates[i];
							result = InternalValidateSignature();
							if (result)
							{
								// Returning here still runs both finally blocks, so the temporary
								// storage and key data are always freed.
								return result;
							}

							i++;
						}
						while (i != last);
					}
				}
				TElMemoryCertStorage certStorage = new TElMemoryCertStorage(null);
				try
				{
					// Candidate certificates are copied out of the signature's KeyInfo into a
					// private memory storage that is freed below.
					FSignature.KeyInfo.ExtractAllCertificates(certStorage);
					last = (certStorage.Count) - 1;
					i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							x509Data.Certificate = certStorage[i];
							result = InternalValidateSignature();
							if (result)
							{
								return result;
							}

							i++;
						}
						while (i != last);
					}
				}
				finally
				{
					obj = certStorage;
					SBUtils.__Global.FreeAndNil(ref obj);
					certStorage = (TElMemoryCertStorage)obj;
				}
			}
			finally
			{
				obj = x509Data;
				SBUtils.__Global.FreeAndNil(ref obj);
				x509Data = (TElXMLKeyInfoX509Data)obj;
				// FKeyData and FSignerKeyData are cleared so they do not refer to the freed
				// temporary object.
				FKeyData = null;
				FSignerKeyData = null;
			}
			last = (FSignature.KeyInfo.Count) - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					// Each non-X509 key item, such as raw key values, is tried directly. FKeyData
					// is cleared after each attempt, success included.
					if ((FSignature.KeyInfo.get_ItemsDefault(i) is TElXMLKeyInfoData) && (!(FSignature.KeyInfo.get_ItemsDefault(i) is TElXMLKeyInfoX509Data)))
					{
						FKeyData = FSignature.KeyInfo.get_ItemsDefault(i) as TElXMLKeyInfoData;
						result = InternalValidateSignature();
						FKeyData = null;
						if (result)
						{
							return result;
						}
					}


					i++;
				}
				while (i != last);
			}
			return result;
		}

		/// <summary>
		/// Checks one reference by recomputing its digest, or every reference when Reference is
		/// null. An unresolved reference is bound first: URI="" goes to the document element, and
		/// "#id" is searched for inside the signature and then in the whole document.
		/// </summary>
		public bool ValidateReference(TElXMLReference Reference)
		{
			byte[] originalDigest = null;
			string id = null;
			int i;
			bool result = false;
			if (SBUtils.__Global.GetTimeLen() != 1u)
			{
				SBXMLSec.__Global.TickCounter();
			}
			try
			{
				if (Reference != null)
				{
					if (!(Reference.IsURIResolved()))
					{
						if ((Reference.URI == null || (Reference.URI.Length) == 0) && Reference.HasURI)
						{
							Reference.URINode = Signature.XMLElement.OwnerDocument.DocumentElement;
						}
						else if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(Reference.URI,  out id)) && ((id == null ? 0 : (id.Length)) > 0))
						{
							// With IDAttrName empty, the default ID lookup is used; otherwise the
							// element must carry the id in the named attribute.
							if ((FIDAttrName == null ? 0 : (FIDAttrName.Length)) == 0)
							{
								Reference.URINode = SBXMLUtils.__Global.FindElementById(Signature.XMLElement, id);
								if (Reference.URINode == null)
								{
									Reference.URINode = SBXMLUtils.__Global.FindElementById(Signature.XMLElement.OwnerDocument.DocumentElement, id);
								}
							}
							else
							{
								Reference.URINode = SBXMLUtils.__Global.FindElementById(Signature.XMLElement, id, FIDAttrName, "");
								if (Reference.URINode == null)
								{
									Reference.URINode = SBXMLUtils.__Global.FindElementById(Signature.XMLElement.OwnerDocument.DocumentElement, id, FIDAttrName, "");
								}
							}
						}
					}
					// Only references still unresolved are handed to the ResolveReference event,
					// giving the caller a chance to supply detached data.
					if (FOnResolveReference != null && !(Reference.IsURIResolved()))
					{
						FOnResolveReference(this, Reference.URI, Reference);
					}
					// UpdateDigestValue overwrites DigestValue, so the value read from the
					// document is kept here for comparison and restored in the finally block.
					originalDigest = Reference.DigestValue;
					try
					{
						Reference.UpdateDigestValue(FCryptoProviderManager, null);
						result = SBBufferUtils.__Global.CompareMem(originalDigest, Reference.DigestValue);
						// On a mismatch the digest is recomputed with modes 1 and then 2. The
						// first mode that matches makes the result true.
						if (!result)
						{
							Reference.UpdateDigestValue(1, FCryptoProviderManager, null);
							result = SBBufferUtils.__Global.CompareMem(originalDigest, Reference.DigestValue);
							if (!result)
							{
								Reference.UpdateDigestValue(2, FCryptoProviderManager, null);
								result = SBBufferUtils.__Global.CompareMem(originalDigest, Reference.DigestValue);
							}
						}
					}
					catch (Exception ex)
					{
						// The default handler decides whether the exception propagates; if it is
						// swallowed, the result stays false.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
					}
					finally
					{
						Reference.DigestValue = originalDigest;
					}
				}
				else
				{
					// Validates all references and stops at the first failure. An empty or missing
					// list gives true, and a null entry leaves the previous result unchanged.
					result = true;
					if (References != null)
					{
						int stop = (References.Count) - 1;
						i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								if (References[i] != null)
								{
									result = ValidateReference(References[i]);
								}
								if (!result)
								{
									break;
								}

								i++;
							}
							while (i != stop);
						}
					}
				}

			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref originalDigest);
				SBUtils.__Global.ReleaseString(ref id);
			}
			return result;
		}

		/// <summary>
		/// Same as ValidateReference(null): true only if every non-null reference digest matches.
		/// </summary>
		public bool ValidateReferences()
		{
			bool result = ValidateReference(null);
			return result;
		}

		/// <summary>
		/// Takes the loaded signature out of its document and frees it, so a second call throws
		/// 725785. Without bit 2 (no data inside the signature), the signature element is simply
		/// removed.
		/// </summary>
		public void RemoveSignature()
		{
			if (FSignature == null || FSignature.XMLElement == null)
			{
				throw new EElXMLSecurityError(725785, "Signature not loaded or already removed.");
			}
			
			TElXMLDOMNode parent, node;
			TElXMLObject xmlObject;
			int i, j;
			if ((FSignatureType & 2) == 0)
			{
				parent = FSignature.XMLElement.ParentNode;
				parent.RemoveChild(FSignature.XMLElement);
			}
			else
			{
				// With bit 2 set, the signed content lives in the signature's Object elements.
				// Each DOM node there is deep-cloned in front of the signature before the
				// signature is removed, so the content stays in the document.
				parent = FSignature.XMLElement.ParentNode;
				int stop = (Signature.Objects.Count) - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						xmlObject = Signature.Objects[i];
						int stop1 = (xmlObject.DataList.Count) - 1;
						j = 0;
						if (j <= stop1)
						{
							stop1++;
							do
							{
								if (xmlObject.DataList[j] is TElXMLDOMNode)
								{
									node = xmlObject.DataList[j] as TElXMLDOMNode;
									// Element nodes named QualifyingProperties or
									// QualifyingPropertiesReferences are signature metadata and
									// are not copied out; all other nodes, text included, are.
									if (node.NodeType != 1 || (node.LocalName != "QualifyingProperties" && node.LocalName != "QualifyingPropertiesReferences"))
									{
										parent.InsertBefore(node.CloneNode(true), FSignature.XMLElement);
									}
								}

								j++;
							}
							while (j != stop1);
						}

						i++;
					}
					while (i != stop);
				}
				parent.RemoveChild(FSignature.XMLElement);
			}
			dynamic signature = FSignature;
			SBUtils.__Global.FreeAndNil(ref signature);
			FSignature = signature;
		}

		public TElXMLReferenceList References
		{
			get
			{
				return FReferences;
			}
		}

		/// <summary>
		/// Used only by ValidateReference to look up "#id" targets.
		/// </summary>
		public string IDAttrName
		{
			get
			{
				return FIDAttrName;
			}

			set
			{
				FIDAttrName = value;
			}
		}

		public short CanonicalizationMethod
		{
			get
			{
				return FCanonicalizationMethod;
			}
		}

		public string InclusiveNamespacesPrefixList
		{
			get
			{
				return FInclNSPrefixList;
			}
		}

		/// <summary>
		/// The bits computed by Load; RemoveSignature tests bit 2.
		/// </summary>
		public short SignatureType
		{
			get
			{
				return FSignatureType;
			}
		}

		public short SignatureCompliance
		{
			get
			{
				return FSignatureCompliance;
			}
		}

		public short SignatureMethodType
		{
			get
			{
				return FSignatureMethodType;
			}
		}

		public short MACMethod
		{
			get
			{
				return FMACMethod;
			}
		}

		public short SignatureMethod
		{
			get
			{
				return FSignatureMethod;
			}
		}

		/// <summary>
		/// Valid after a validation call: true when the last attempt had no suitable key for the
		/// loaded method.
		/// </summary>
		public bool KeyDataNeeded
		{
			get
			{
				return FKeyDataNeeded;
			}
		}

		public string KeyName
		{
			get
			{
				return FKeyName;
			}
		}

		public TElX509Certificate SignerCertificate
		{
			get
			{
				return FSignerCertificate;
			}
		}

		public TElXMLKeyInfoData SignerKeyData
		{
			get
			{
				return FSignerKeyData;
			}
		}

		public TElXAdESVerifier XAdESProcessor
		{
			get
			{
				return FXAdESProcessor;
			}

			set
			{
				FXAdESProcessor = value;
			}
		}

		/// <summary>
		/// Hashes Buf with digest method 8 and the signature method parameters, then verifies Sig
		/// against that hash. Code 8 uses the GOST 94 engine; any other code uses the GOST 2001
		/// engine.
		/// </summary>
		internal TSBPublicKeyVerificationResult VerifyGostSignature(byte[] Buf, byte[] Sig, TElPublicKeyMaterial KeyMaterial, short AMethod, TElXMLAlgorithmParameters Parameters)
		{
			TElPublicKeyCrypto crypto;
			byte[] digest = SBXMLSec.__Global.CalculateDigest(Buf, 8, Parameters, FCryptoProviderManager, null);
			if (AMethod == 8)
			{
				crypto = new TElGOST94PublicKeyCrypto(FCryptoProviderManager, null);
			}
			else
			{
				crypto = new TElGOST2001PublicKeyCrypto(FCryptoProviderManager, null);
			}
			try
			{
				crypto.KeyMaterial = KeyMaterial;
				crypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				crypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				// The input is already a hash, so the engine verifies it without hashing again.
				crypto.InputIsHash = true;
				crypto.HashAlgorithm = 28940;
				return crypto.VerifyDetached(digest, 0, (digest == null) ? 0 : (digest.Length), Sig, 0, (Sig == null) ? 0 : (Sig.Length));
			}
			finally
			{
				// The engine and the digest are released whether verification succeeds, fails or
				// throws.
				dynamic obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				crypto = obj;
				SBUtils.__Global.ReleaseArray(ref digest);
			}
		}

		/// <summary>
		/// Hashes Buf with the digest method derived from the signature code, then verifies Sig as
		/// a PKCS#1 or PSS signature over that hash.
		/// </summary>
		internal TSBPublicKeyVerificationResult VerifyRsaSignature(byte[] Buf, byte[] Sig, TElRSAKeyMaterial KeyMaterial, short AMethod)
		{
			TElRSAPublicKeyCrypto crypto;
			byte[] digest;
			short digestMethod = SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(AMethod);
			// For code 19 (generic rsa-pss) the hash comes from the key material's HashAlgorithm,
			// not from the URI.
			if (AMethod == 19)
			{
				digestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(KeyMaterial.HashAlgorithm);
			}
			digest = SBXMLSec.__Global.CalculateDigest(Buf, digestMethod, FCryptoProviderManager, null);
			int cryptoType;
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
					cryptoType = 0;
					break;
				case 19:
				case 20:
				case 21:
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
				case 27:
					cryptoType = 11;
					break;
				// Codes outside both lists, such as DSA or ECDSA codes, cannot be checked with an
				// RSA key and throw 725779.
				default:
					throw new EElXMLSecurityError(725779, "Signature method not supported for this type of the certificate.");
			}
			crypto = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
			try
			{
				crypto.KeyMaterial = KeyMaterial;
				crypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				crypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				crypto.InputIsHash = true;
				// InputIsHash with an algorithm prefix means the digest is checked together with
				// its hash-algorithm identifier, taken from HashAlgorithm set below.
				crypto.UseAlgorithmPrefix = true;
				if (cryptoType == 11)
				{
					crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
				}
				else
				{
					crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
				}
				crypto.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(digestMethod);
				return crypto.VerifyDetached(digest, 0, (digest == null) ? 0 : (digest.Length), Sig, 0, (Sig == null) ? 0 : (Sig.Length));
			}
			finally
			{
				dynamic obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				crypto = obj;
				SBUtils.__Global.ReleaseArray(ref digest);
			}
		}
	}
}
