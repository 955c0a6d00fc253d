/*
 * Decrypts XML Encryption structures. One of the Load overloads parses an EncryptedData element,
 * and optionally a separate EncryptedKey; InternalLoad then maps its algorithm and type URIs onto
 * the method fields shared with the base processor. Decrypt runs InternalDecrypt, which first
 * recovers the content key from an EncryptedKey by RSA key transport or symmetric key wrap when
 * needed, then decrypts the cipher value with DecryptData. Binary plaintext stays as bytes in
 * DecryptedData, while Element and Content plaintext is also parsed into DecryptedNode or
 * DecryptedNodeList. Load must precede Decrypt; setup faults throw exceptions, decryption faults
 * come back as integer codes.
 */
using System;
using SBTypes;
using SBBaseClasses;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBSHA;
using SBXMLUtils;
using SBXMLDefs;
using SBUtils;
using SBStrUtils;
using SBBufferUtils;
using SBXMLSec;
using SBXMLCore;
namespace SBXMLEnc
{
	[PopulateAsyncMethodsAttribute(true)]
	public partial class TElXMLDecryptor : TElXMLEncProcessor
	{
		/// <summary>
		/// Result codes returned by Decrypt instead of thrown; 0 means success.
		/// </summary>
		private const int XMLDE_NO_ENCRYPTED_DATA_LOADED = 34049;
		private const int XMLDE_MALFORMED_CONTENT = 34050;
		private const int XMLDE_INCORRECT_DIGEST_METHOD = 34053;
		private const int XMLDE_KEYSIZE_NOT_SPECIFIED = 34054;
		private const int XMLDE_INCORRECT_KEYSIZE = 34055;
		private const int XMLDE_OWNER_DOCUMENT_NOT_SPECIFIED = 34056;
		private const int XMLDE_UNABLE_TO_DECRYPT = 34096;
		private const int XMLDE_NO_KEY_SPECIFIED = 34098;
		private const int XMLDE_INVALID_KEY = 34099;
		private const int XMLDE_KEY_TRANSPORT_DECRYPTION_ERROR = 34128;
		private const int XMLDE_UNABLE_TO_GET_RSA_KEY = 34130;
		private const int XMLDE_KEY_MATERIAL_NOT_SET = 34131;

		/// <summary>
		/// Error codes carried by the exceptions raised from Load, DecryptData and the key unwrap
		/// helpers.
		/// </summary>
		private const int XMLDERR_NO_XML_DOCUMENT = 725002;
		private const int XMLDERR_NO_XML_ELEMENT = 725003;
		private const int XMLDERR_INVALID_XML = 725009;
		private const int XMLDERR_ELEMENT_NOT_FOUND = 725010;
		private const int XMLDERR_NO_ENCRYPTED_DATA = 726025;
		private const int XMLDERR_INVALID_KEK_FOR_METHOD = 726028;
		private const int XMLDERR_UNSUPPORTED_ALGORITHM = 726029;
		private const int XMLDERR_UNSUPPORTED_KEK_ALGORITHM = 726031;
		private const int XMLDERR_UNKNOWN_KW_METHOD = 726033;
		private const int XMLDERR_INVALID_KEYWRAP_DATA = 726037;
		private const int XMLDERR_UNABLE_TO_DECRYPT = 726038;
		private const int XMLDERR_INVALID_WRAPPED_KEY_LENGTH = 726039;

		/// <summary>
		/// Hash identifiers assigned to the RSA key material for OAEP when the EncryptedKey names a
		/// digest method URI.
		/// </summary>
		private const int ALG_DGST_SHA1 = 28929;
		private const int ALG_DGST_MD5 = 28930;
		private const int ALG_DGST_SHA256 = 28932;
		private const int ALG_DGST_SHA384 = 28933;
		private const int ALG_DGST_SHA512 = 28934;
		private const int ALG_DGST_SHA224 = 28935;
		private const int ALG_DGST_SHA3_224 = 28943;
		private const int ALG_DGST_SHA3_384 = 28944;
		private const int ALG_DGST_SHA3_512 = 28945;
		private const int ALG_DGST_SHA3_256 = 28946;

		/// <summary>
		/// ALG_CNT_3DES builds the cipher for the 3DES key wrap; the ALG_KW_* values are passed as
		/// the first argument of KeyWrap_AES_CAMELLIA_SEED_Decrypt, chosen by KeyWrapDecrypt from
		/// the wrap method and the KEK length.
		/// </summary>
		private const int ALG_CNT_3DES = 28675;
		private const int ALG_KW_AES128 = 28677;
		private const int ALG_KW_AES192 = 28678;
		private const int ALG_KW_AES256 = 28679;
		private const int ALG_KW_CAMELLIA128 = 28697;
		private const int ALG_KW_CAMELLIA192 = 28698;
		private const int ALG_KW_CAMELLIA256 = 28699;
		private const int ALG_KW_SEED128 = 28704;

		/// <summary>
		/// AES-GCM cipher values start with a nonce of this many bytes, followed by the ciphertext
		/// and tag.
		/// </summary>
		private const int GCM_NONCE_LENGTH = 12;
		
		/// <summary>
		/// Set by InternalDecrypt when Element or Content plaintext parses to exactly one node; it
		/// is a deep clone and ClearData frees it.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMNode FDecryptedNode;
		
		/// <summary>
		/// Set instead of FDecryptedNode when Content plaintext parses to more than one top-level
		/// node.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMNodeList FDecryptedNodeList;
		
		/// <summary>
		/// Plaintext bytes of the last Decrypt, kept for every data type.
		/// </summary>
		protected internal byte[] FDecryptedData;
		
		/// <summary>
		/// True when FKeyData was created here (the unwrapped content key) and must be freed here;
		/// false when the caller supplied it through KeyData.
		/// </summary>
		protected internal bool FOwnKeyData;
		
		/// <summary>
		/// Frees the outputs of a previous Decrypt so each call starts empty; InternalDecrypt calls
		/// it first and Destroy calls it on teardown.
		/// </summary>
		protected internal void ClearData()
		{
			object TempObj;
			TempObj = FDecryptedNode;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FDecryptedNode = (SBXMLCore.TElXMLDOMNode)TempObj;
			TempObj = FDecryptedNodeList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FDecryptedNodeList = (SBXMLCore.TElXMLDOMNodeList)TempObj;
			SBUtils.__Global.SetLength(ref FDecryptedData, 0);
		}
		
		/// <summary>
		/// Validates the loaded state, obtains a symmetric content key, decrypts the cipher value
		/// and, for Element or Content data, parses the plaintext as XML created by OwnerDocument.
		/// Returns 0 or an XMLDE_* code; exceptions from crypto calls become codes unless
		/// DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		protected internal int InternalDecrypt(SBXMLCore.TElXMLDOMDocument OwnerDocument)
		{
			int Result;
			string DigestMethodS = default(string);
			byte[] KeyMaterial = null;
			int RSADigestAlgorithm;
			SBXMLCore.TElXMLDOMElement Node;
			try {
				// KeyMaterial first holds the unwrapped content key and is later reused for the
				// plaintext; the finally block releases it on every exit.
				SBUtils.__Global.SetLength(ref KeyMaterial, 0);
				ClearData();
				// -1 means no digest method was named, so the RSA key material's own hash setting
				// is left alone below.
				RSADigestAlgorithm = -1;
				if (FEncryptedData == null)
				{
					Result = XMLDE_NO_ENCRYPTED_DATA_LOADED;
					return Result;
				}
				// Parsed results are created through OwnerDocument.CreateElement, so Element and
				// Content data need a document while Binary data does not.
				if (((FEncryptedDataType == TSBXMLDataType.xdtElement) ||
				     (FEncryptedDataType == TSBXMLDataType.xdtContent)) && (OwnerDocument == null))
				{
					Result = XMLDE_OWNER_DOCUMENT_NOT_SPECIFIED;
					return Result;
				}
				// Arcfour has no fixed key length, so the EncryptionMethod must state KeySize.
				if (((FEncryptionMethod == TSBXMLEncryptionMethod.xemArcfour) && (EncryptedData.EncryptionMethod.KeySize <= 0)))
				{
					Result = XMLDE_KEYSIZE_NOT_SPECIFIED;
					return Result;
				}
				Result = 0;
				// The EncryptedKey is unwrapped when a key-encryption key is set, or when no
				// content key was supplied; if the caller set KeyData and left FKCKeyData null,
				// that key is used directly even though an EncryptedKey exists.
				if (FEncryptKey && ((FKCKeyData != null) || (FKeyData == null)))
				{
					if ((KeyEncryptionType == TSBXMLKeyEncryptionType.xketRSA) && (KeyTransportMethod == TSBXMLKeyTransportMethod.xktmOAEP))
					{
						// Maps the OAEP DigestMethod URI to a hash id; an empty URI keeps -1, and
						// any other non-empty URI not listed ends with
						// XMLDE_INCORRECT_DIGEST_METHOD.
						DigestMethodS = EncryptedData.EncryptedKey.EncryptionMethod.DigestMethod;
						if (DigestMethodS == @"http://www.w3.org/2000/09/xmldsig#sha1")
							RSADigestAlgorithm = ALG_DGST_SHA1;
						else
							if (DigestMethodS == @"http://www.w3.org/2001/04/xmldsig-more#md5")
							RSADigestAlgorithm = ALG_DGST_MD5;
						else
								if (DigestMethodS == @"http://www.w3.org/2001/04/xmldsig-more#sha224")
							RSADigestAlgorithm = ALG_DGST_SHA224;
						else
									if (DigestMethodS == @"http://www.w3.org/2001/04/xmlenc#sha256")
							RSADigestAlgorithm = ALG_DGST_SHA256;
						else
										if (DigestMethodS == @"http://www.w3.org/2001/04/xmldsig-more#sha384")
							RSADigestAlgorithm = ALG_DGST_SHA384;
						else
											if (DigestMethodS == @"http://www.w3.org/2001/04/xmlenc#sha512")
							RSADigestAlgorithm = ALG_DGST_SHA512;
						else
												if (DigestMethodS == @"http://www.w3.org/2007/05/xmldsig-more#sha3-224")
							RSADigestAlgorithm = ALG_DGST_SHA3_224;
						else
													if (DigestMethodS == @"http://www.w3.org/2007/05/xmldsig-more#sha3-256")
							RSADigestAlgorithm = ALG_DGST_SHA3_256;
						else
														if (DigestMethodS == @"http://www.w3.org/2007/05/xmldsig-more#sha3-384")
							RSADigestAlgorithm = ALG_DGST_SHA3_384;
						else
															if (DigestMethodS == @"http://www.w3.org/2007/05/xmldsig-more#sha3-512")
							RSADigestAlgorithm = ALG_DGST_SHA3_512;
						else
							if (LengthOf(DigestMethodS) > 0)
						{
							Result = XMLDE_INCORRECT_DIGEST_METHOD;
							return Result;
						}
					}
					// Also reached when neither FKCKeyData nor KeyData is set, so that case
					// reports this code rather than XMLDE_NO_KEY_SPECIFIED.
					if (FKCKeyData == null)
					{
						Result = XMLDE_UNABLE_TO_GET_RSA_KEY;
						return Result;
					}
					if (FKeyEncryptionType == TSBXMLKeyEncryptionType.xketRSA)
					{
						// The outcome of UpdateRSAKeyMaterial(true) is judged only through
						// FRSAKeyMaterial, checked next.
						UpdateRSAKeyMaterial(true);
						if ((FRSAKeyMaterial == null))
						{
							Result = XMLDE_KEY_MATERIAL_NOT_SET;
							return Result;
						}
						// The OAEP hash and label are written onto the RSA key material before
						// KeyTransportDecrypt reads them; the label is the OAEPparams bytes turned
						// into a string, which KeyTransportDecrypt turns back into bytes.
						if (KeyTransportMethod == TSBXMLKeyTransportMethod.xktmOAEP)
						{
							if (RSADigestAlgorithm > 0)
								FRSAKeyMaterial.HashAlgorithm = RSADigestAlgorithm;
							if (LengthOf(EncryptedData.EncryptedKey.EncryptionMethod.OAEPparams) > 0)
								FRSAKeyMaterial.StrLabel = SBUtils.__Global.StringOfBytes(EncryptedData.EncryptedKey.EncryptionMethod.OAEPparams);
						}
						// An RSA failure, including the exception KeyTransportDecrypt throws on a
						// false return, becomes XMLDE_KEY_TRANSPORT_DECRYPTION_ERROR unless the
						// default handler asks to rethrow.
						try {
							KeyMaterial = KeyTransportDecrypt(EncryptedData.EncryptedKey.CipherData.CipherValue, FRSAKeyMaterial,
							                              FKeyTransportMethod);
						} catch (System.Exception Ex) {
							if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, InternalObjectID))
								throw;
							Result = XMLDE_KEY_TRANSPORT_DECRYPTION_ERROR;
							return Result;
						}
					}
					else
					{
						// Every non-RSA key encryption type is a key wrap, which needs raw
						// symmetric KEK bytes.
						if (!(FKCKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData))
						{
							Result = XMLDE_KEY_MATERIAL_NOT_SET;
							return Result;
						}
						try {
							// Wrap errors such as a bad wrapped length, a KEK size that does not
							// fit the method or a failed check also map to
							// XMLDE_KEY_TRANSPORT_DECRYPTION_ERROR.
							KeyMaterial = KeyWrapDecrypt(EncryptedData.EncryptedKey.CipherData.CipherValue,
							                         (FKCKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key.Key, FKeyWrapMethod);
						} catch (System.Exception Ex) {
							if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, InternalObjectID))
								throw;
							Result = XMLDE_KEY_TRANSPORT_DECRYPTION_ERROR;
							return Result;
						}
					}
					// The unwrapped key replaces FKeyData; the old object is freed only if this
					// class created it, otherwise only the reference is dropped so the caller's
					// object survives.
					if (FOwnKeyData)
					{
						object tempObj;
						tempObj = FKeyData;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						FKeyData = (SBXMLSec.TElXMLKeyInfoData)tempObj;
					}
					else
						FKeyData = null;
					// The new key object is owned here and freed by SetKeyData, Destroy or the
					// next unwrap; after Decrypt the KeyData property therefore returns the
					// content key.
					FOwnKeyData = true;
					FKeyData = new TElXMLKeyInfoSymmetricData(true, FCryptoProviderManager, null);
					(FKeyData as SBXMLSec.TElXMLKeyInfoSymmetricData).Key.Key = KeyMaterial;
				}
				else
				{
					// Without key unwrapping, KeyData itself is the content key and must be plain
					// symmetric or derived key data.
					if (FKeyData == null)
					{
						Result = XMLDE_NO_KEY_SPECIFIED;
						return Result;
					}
					if ((!(FKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData)) && (!(FKeyData is SBXMLSec.TElXMLKeyInfoDerivedKeyData)))
					{
						Result = XMLDE_INVALID_KEY;
						return Result;
					}
				}
				// When EncryptionMethod gives a KeySize, the key byte length must equal it, e.g.
				// KeySize 16 accepts only a 16-byte key; KeySize 0 skips the check.
				if ((EncryptedData.EncryptionMethod.KeySize > 0) && (((FKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData) && (LengthOf((FKeyData as TElXMLKeyInfoSymmetricData).Key.Key) != EncryptedData.EncryptionMethod.KeySize))
				                                                   || ((FKeyData is SBXMLSec.TElXMLKeyInfoDerivedKeyData) && (LengthOf((FKeyData as TElXMLKeyInfoDerivedKeyData).Key.Key) != EncryptedData.EncryptionMethod.KeySize))))
				{
					Result = XMLDE_INCORRECT_KEYSIZE;
					return Result;
				}
				try {
					
					// Both key data kinds expose their symmetric key material through Key; the
					// branches differ only in the cast.
					if (FKeyData is SBXMLSec.TElXMLKeyInfoSymmetricData)
					{
						// An empty inline CipherValue with a CipherReference present takes the
						// bytes from the reference instead.
						if ((LengthOf(EncryptedData.CipherData.CipherValue) == 0) && (EncryptedData.CipherData.FCipherReference != null))
							KeyMaterial = DecryptData(EncryptedData.CipherData.CipherReference.CipherValue,
							                      (FKeyData as TElXMLKeyInfoSymmetricData).Key, FEncryptionMethod);
						else
							KeyMaterial = DecryptData(EncryptedData.CipherData.CipherValue, (FKeyData as TElXMLKeyInfoSymmetricData).Key,
							                      FEncryptionMethod);
					}
					else
					{
						if ((LengthOf(EncryptedData.CipherData.CipherValue) == 0) && (EncryptedData.CipherData.FCipherReference != null))
							KeyMaterial = DecryptData(EncryptedData.CipherData.CipherReference.CipherValue,
							                      (FKeyData as TElXMLKeyInfoDerivedKeyData).Key, FEncryptionMethod);
						else
							KeyMaterial = DecryptData(EncryptedData.CipherData.CipherValue,
							                      (FKeyData as TElXMLKeyInfoDerivedKeyData).Key, FEncryptionMethod);
					}
				} catch (System.Exception Ex) {
					// Any decrypt exception, from a wrong key or corrupted data, becomes
					// XMLDE_UNABLE_TO_DECRYPT unless rethrown.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, InternalObjectID))
						throw;
					Result = XMLDE_UNABLE_TO_DECRYPT;
					return Result;
				}
				// The raw plaintext is kept for every data type, so Binary results are read only
				// from DecryptedData.
				FDecryptedData = KeyMaterial;
				// Empty Content plaintext is accepted as no nodes and skips parsing; empty Element
				// plaintext goes on to parse and fails as malformed.
				if ((FEncryptedDataType != TSBXMLDataType.xdtBinary) &&
				    !((LengthOf(KeyMaterial) == 0) && (FEncryptedDataType == TSBXMLDataType.xdtContent)))
				{
					// The plaintext is read as UTF-8 and parsed as the inner XML of a scratch
					// element, so several top-level nodes can be held; DigestMethodS is reused
					// here only as a string buffer.
					DigestMethodS = SBStrUtils.__Global.UTF8ToStr(KeyMaterial);
					Node = OwnerDocument.CreateElement("none");
					Node.InnerXML = DigestMethodS;
					// No child nodes means the text held no XML node at all.
					if (!Node.HasChildNodes())
					{
						object tempObj2;
						tempObj2 = Node;
						SBUtils.__Global.FreeAndNil(ref tempObj2);
						Node = (SBXMLCore.TElXMLDOMElement)tempObj2;
						Result = XMLDE_MALFORMED_CONTENT;
						return Result;
					}
					// More than one top-level node is allowed only for Content; Element data must
					// decrypt to a single node.
					if (Node.FirstChild.NextSibling != null)
					{
						if (FEncryptedDataType == TSBXMLDataType.xdtElement)
						{
							object tempObj3;
							tempObj3 = Node;
							SBUtils.__Global.FreeAndNil(ref tempObj3);
							Node = (SBXMLCore.TElXMLDOMElement)tempObj3;
							Result = XMLDE_MALFORMED_CONTENT;
							return Result;
						}
						// The node list is built over the scratch element, which this path does
						// not free.
						FDecryptedNodeList = new SBXMLCore.TElXMLDOMNodeList(Node, true);
					}
					else
					{
						// A single node is deep-cloned and the scratch element freed, so the
						// result does not hang off the scratch parent.
						FDecryptedNode = Node.FirstChild.CloneNode(true);
						object tempObj4;
						tempObj4 = Node;
						SBUtils.__Global.FreeAndNil(ref tempObj4);
						Node = (SBXMLCore.TElXMLDOMElement)tempObj4;
					}
				}
			} finally {
				// Runs on every return path, including the early error codes.
				SBUtils.__Global.ReleaseArray(ref KeyMaterial);
				SBUtils.__Global.ReleaseString(ref DigestMethodS);
			}
			return Result;
		}
		
		/// <summary>
		/// Reads the loaded EncryptedData and fills the type, method, key flag and key name fields
		/// that InternalDecrypt relies on. Throws on missing structure or unsupported algorithms
		/// instead of returning a code.
		/// </summary>
		protected internal void InternalLoad()
		{
			string AlgorithmS = null;
			SBXMLCore.TElXMLDOMElement Node;
			int i;
			int stop;
			// Reset here so values from an earlier Load never carry into this one.
			FMIMEType = SBXMLDefs.__Global.EmptyXMLString;
			FKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FEncryptKey = false;

			if (FEncryptedData == null)
				throw new EElXMLDecryptionError(XMLDERR_NO_ENCRYPTED_DATA, "EncryptedData not loaded");
			if (EncryptedData.EncryptionMethod.IsEmpty())
				throw new EElXMLEncryptedDataStructureError(XMLDERR_ELEMENT_NOT_FOUND,"XML element '{0}' not found.","EncryptionMethod");
			// Any DataType other than the Element and Content URIs, including an empty one, is
			// treated as binary and its MimeType is kept.
			if (EncryptedData.DataType == @"http://www.w3.org/2001/04/xmlenc#Element")
				FEncryptedDataType = TSBXMLDataType.xdtElement;
			else
			{
				if (EncryptedData.DataType == @"http://www.w3.org/2001/04/xmlenc#Content")
					FEncryptedDataType = TSBXMLDataType.xdtContent;
				else
				{
					FMIMEType = EncryptedData.MimeType;
					FEncryptedDataType = TSBXMLDataType.xdtBinary;
				}
			}
			try {
				// The CBC and GCM URIs of all AES key sizes map to one method each; the key size
				// comes from the key itself at decryption time.
				AlgorithmS = EncryptedData.EncryptionMethod.Algorithm;
				if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#tripledes-cbc")
					FEncryptionMethod = TSBXMLEncryptionMethod.xem3DES;
				else if ((AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#aes128-cbc") || 
					     (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#aes192-cbc") || 
					     (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#aes256-cbc")) 
					FEncryptionMethod = TSBXMLEncryptionMethod.xemAES;
				else if ((AlgorithmS == @"http://www.w3.org/2009/xmlenc11#aes128-gcm") || 
					     (AlgorithmS == @"http://www.w3.org/2009/xmlenc11#aes192-gcm") || 
					     (AlgorithmS == @"http://www.w3.org/2009/xmlenc11#aes256-gcm"))
					FEncryptionMethod = TSBXMLEncryptionMethod.xemAESGCM;
				else
					if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#des-cbc")
					FEncryptionMethod = TSBXMLEncryptionMethod.xemDES;
				else
						if ((AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc")
						|| (AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc")
						|| (AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc"))
					FEncryptionMethod = TSBXMLEncryptionMethod.xemCamellia;
				else
							if (AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#arcfour")
					FEncryptionMethod = TSBXMLEncryptionMethod.xemArcfour;
				else
								if (AlgorithmS == @"http://www.w3.org/2007/05/xmldsig-more#seed128-cbc")
					FEncryptionMethod = TSBXMLEncryptionMethod.xemSEED;
				else
					throw new EElXMLDecryptionError(XMLDERR_UNSUPPORTED_ALGORITHM, "Unsupported algorithm");
				// With no inline EncryptedKey, the first RetrievalMethod in KeyInfo may point to
				// one elsewhere in the same document, which is then loaded in its place.
				if ((this.EncryptedData.FEncryptedKey == null) || (this.EncryptedData.EncryptedKey.IsEmpty()))
				{
					AlgorithmS = "";
					for(i = 0, stop = this.EncryptedData.KeyInfo.Count - 1; i <= stop; i++)
					{
						if (this.EncryptedData.KeyInfo[i] is TElXMLKeyInfoRetrievalMethod)
						{
							AlgorithmS = (this.EncryptedData.KeyInfo[i] as TElXMLKeyInfoRetrievalMethod).URI;
							break;
						}
					}
					// The lookup runs only when an id can be extracted from the URI and is
					// non-empty; AlgorithmS is reused to hold the URI and then the id.
					if ((SBXMLUtils.__Global.ExtractIdFromLocalURI(AlgorithmS, out AlgorithmS)) && (LengthOf(AlgorithmS) > 0))
					{
						// Searches from the root of the document owning the EncryptedData element;
						// an id that matches nothing leaves EncryptedKey unloaded without an
						// error.
						Node = SBXMLUtils.__Global.FindElementById(this.EncryptedData.XMLElement.OwnerDocument.DocumentElement, AlgorithmS);
						if (Node != null)
							this.EncryptedData.EncryptedKey.LoadFromXML(Node);
					}
				}
				// The first DerivedKeyData entry in KeyInfo becomes FKeyData, so a derived key
				// named in the document is used as the content key.
				for(i = 0, stop = this.EncryptedData.KeyInfo.Count - 1; i <= stop; i++)
				{
					if (this.EncryptedData.KeyInfo[i] is TElXMLKeyInfoDerivedKeyData)
					{
						FKeyData = this.EncryptedData.KeyInfo[i] as TElXMLKeyInfoDerivedKeyData;
						break;
					}
				}
				// An EncryptedKey's DataType may be empty or the EncryptedKey URI; anything else
				// is rejected.
				if (this.EncryptedData.FEncryptedKey != null)
				{
					if ((this.EncryptedData.EncryptedKey.DataType != @"http://www.w3.org/2001/04/xmlenc#EncryptedKey") && (LengthOf(this.EncryptedData.EncryptedKey.DataType) > 0))
						throw new EElXMLDecryptionError(XMLDERR_INVALID_XML, "Invalid XML element.");
					FEncryptKey = true;
					if (this.EncryptedData.EncryptedKey.EncryptionMethod.IsEmpty())
						throw new EElXMLEncryptedDataStructureError(XMLDERR_ELEMENT_NOT_FOUND,"XML element '{0}' not found.","EncryptedKey\\EncryptionMethod");
					AlgorithmS = this.EncryptedData.EncryptedKey.EncryptionMethod.Algorithm;
					// xketAES covers every key wrap method; only the two RSA URIs switch to key
					// transport.
					FKeyEncryptionType = TSBXMLKeyEncryptionType.xketAES;
					if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#rsa-1_5")
					{
						FKeyEncryptionType = TSBXMLKeyEncryptionType.xketRSA;
						FKeyTransportMethod = TSBXMLKeyTransportMethod.xktmPKCS1v1_5;
					}
					else
						if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")
					{
						FKeyEncryptionType = TSBXMLKeyEncryptionType.xketRSA;
						FKeyTransportMethod = TSBXMLKeyTransportMethod.xktmOAEP;
					}
					else
							if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#kw-tripledes")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkw3DES;
					else
								if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#kw-aes128")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwAES128;
					else
									if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#kw-aes192")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwAES192;
					else
										if (AlgorithmS == @"http://www.w3.org/2001/04/xmlenc#kw-aes256")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwAES256;
					else
											if (AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#kw-camellia128")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwCamellia128;
					else
												if (AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#kw-camellia192")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwCamellia192;
					else
													if (AlgorithmS == @"http://www.w3.org/2001/04/xmldsig-more#kw-camellia256")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwCamellia256;
					else
														if (AlgorithmS == @"http://www.w3.org/2007/05/xmldsig-more#kw-seed128")
						FKeyWrapMethod = TSBXMLKeyWrapMethod.xkwSEED128;
					else
						throw new EElXMLDecryptionError(XMLDERR_UNSUPPORTED_KEK_ALGORITHM, "Unsupported Key Encryption Key (KEK) algorithm");
					// The key name comes from the EncryptedKey's KeyInfo when one exists,
					// otherwise from the EncryptedData's own KeyInfo.
					FKeyName = this.EncryptedData.EncryptedKey.KeyInfo.KeyName;
				}
				else
					FKeyName = this.EncryptedData.KeyInfo.KeyName;
			} finally {
				SBUtils.__Global.ReleaseString(ref AlgorithmS);
			}
		}
		
		/// <summary>
		/// Decrypts Buf with the given key under AMethod, taking the IV or nonce from the front of
		/// Buf: 12 bytes for AES-GCM, one cipher block for block ciphers, none for stream ciphers.
		/// Throws EElXMLDecryptionError when Buf is too short or the cipher reports a negative
		/// output size.
		/// </summary>
		protected internal byte[] DecryptData(byte[] Buf, SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial, short AMethod)
		{
			byte[] Result;
			SBSymmetricCrypto.TElSymmetricCrypto Decrypter;
			byte[] IV = null;
			int OutSize;
			object TempObj;
			Result = null;
			SBUtils.__Global.SetLength(ref Result, 0);
			// The cipher is chosen from the method and the key length, e.g. xemAES with a 32-byte
			// key.
			Decrypter = GetSymmetricCrypto(AMethod, LengthOf(KeyMaterial.Key));
			try {
				if (AMethod == TSBXMLEncryptionMethod.xemAESGCM)
				{
					// A buffer holding only the nonce, with nothing after it, is treated as
					// corrupted.
					if (LengthOf(Buf) <= GCM_NONCE_LENGTH)
					{
						throw new EElXMLDecryptionError(XMLDERR_UNABLE_TO_DECRYPT, "The encrypted data is corrupted or Key is incorrect.");
					}
					Decrypter.KeyMaterial = KeyMaterial;
					SBUtils.__Global.SetLength(ref IV, GCM_NONCE_LENGTH);
					SBBufferUtils.__Global.SBMove(Buf, 0, IV, 0, LengthOf(IV));
					Decrypter.Nonce = IV;	
					OutSize = LengthOf(Buf) - LengthOf(IV);
					SBUtils.__Global.SetLength(ref Result, OutSize);
					// No associated data is passed (length 0); everything after the nonce,
					// ciphertext and tag together, goes in as one piece, and OutSize comes back as
					// the plaintext length used for trimming below.
					Decrypter.DecryptAEAD(Buf,0,0,Buf,LengthOf(IV),LengthOf(Buf) - LengthOf(IV),ref Result,0,ref OutSize);
				}
				else
				{
					// Stream ciphers have no IV prefix; the first Decrypt call with an empty
					// buffer only learns the output size, and the second fills a buffer of that
					// size.
					if (Decrypter.IsStreamCipher)
					{
						Decrypter.KeyMaterial = KeyMaterial;
						OutSize = 0;
						Decrypter.Decrypt(Buf, 0, LengthOf(Buf), ref Result, 0, ref OutSize);
						SBUtils.__Global.SetLength(ref Result, OutSize);
						Decrypter.Decrypt(Buf, 0, LengthOf(Buf), ref Result, 0, ref OutSize);
					}
					else
					{
						// Ciphertext must be whole blocks and longer than the IV block, e.g. with
						// a 16-byte block 48 bytes pass (16 IV plus 32 data) while 16 or 40 bytes
						// fail.
						if (((LengthOf(Buf) % Decrypter.BlockSize) != 0) || (LengthOf(Buf) <= Decrypter.BlockSize))
						{
							throw new EElXMLDecryptionError(XMLDERR_UNABLE_TO_DECRYPT, "The encrypted data is corrupted or Key is incorrect.");
						}
						SBUtils.__Global.SetLength(ref IV, Decrypter.BlockSize);
						SBBufferUtils.__Global.SBMove(Buf, 0, IV, 0, Decrypter.BlockSize);
						// The IV is stored on the caller's key material object before that object
						// is attached to the cipher.
						KeyMaterial.IV = IV;
						Decrypter.KeyMaterial = KeyMaterial;
						OutSize = LengthOf(Buf) - LengthOf(IV);
						SBUtils.__Global.SetLength(ref Result, OutSize);
						Decrypter.Decrypt(Buf, LengthOf(IV), LengthOf(Buf) - LengthOf(IV), ref Result, 0, ref OutSize);
						
					}
				}
				// A negative size from the cipher is reported as corrupted data or a wrong key.
				if (OutSize < 0)
				{
					throw new EElXMLDecryptionError(XMLDERR_UNABLE_TO_DECRYPT, "The encrypted data is corrupted or Key is incorrect.");
				}
				// Trims Result to the count the cipher reports, since the allocation covered the
				// whole input after the IV.
				SBUtils.__Global.SetLength(ref Result, OutSize);
			} finally {
				// The cipher is freed on every path; the caller keeps ownership of KeyMaterial.
				TempObj = Decrypter;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Decrypter = (SBSymmetricCrypto.TElSymmetricCrypto)TempObj;
				SBUtils.__Global.ReleaseArray(ref IV);
			}
			return Result;
		}
		
		/// <summary>
		/// Picks the unwrap routine for AMethod: the 3DES wrap goes to KeyWrapTripleDesDecrypt, and
		/// the AES, Camellia and SEED wraps go to KeyWrap_AES_CAMELLIA_SEED_Decrypt with an
		/// identifier chosen from the method.
		/// </summary>
		protected internal byte[] KeyWrapDecrypt(byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, short AMethod)
		{
			int wrapIV;
			byte[] Result;
			Result = null;
			if (AMethod == TSBXMLKeyWrapMethod.xkw3DES)
			{
				Result = KeyWrapTripleDesDecrypt(EncryptedWrappedKey, KeyEncryptionKey);
				return Result;
			}
			if (((AMethod == TSBXMLKeyWrapMethod.xkwAES128) || (AMethod == TSBXMLKeyWrapMethod.xkwAES192)) || ((AMethod == TSBXMLKeyWrapMethod.xkwAES256) || (AMethod == TSBXMLKeyWrapMethod.xkwCamellia128) || ((AMethod == TSBXMLKeyWrapMethod.xkwCamellia192) || ((AMethod == TSBXMLKeyWrapMethod.xkwCamellia256) || (AMethod == TSBXMLKeyWrapMethod.xkwSEED128)))))
			{
				// The KEK length must fit the method, e.g. xkwAES192 needs a 24-byte KEK, and a
				// 16-byte KEK with xkwAES192 throws XMLDERR_INVALID_KEK_FOR_METHOD.
				if (((LengthOf(KeyEncryptionKey) == 16)) && (AMethod == TSBXMLKeyWrapMethod.xkwAES128))
					wrapIV = ALG_KW_AES128;
				else
					if (((LengthOf(KeyEncryptionKey) == 24)) && (AMethod == TSBXMLKeyWrapMethod.xkwAES192))
					wrapIV = ALG_KW_AES192;
				else
						if (((LengthOf(KeyEncryptionKey) == 32)) && (AMethod == TSBXMLKeyWrapMethod.xkwAES256))
					wrapIV = ALG_KW_AES256;
				else
							if (((LengthOf(KeyEncryptionKey) == 16)) && (AMethod == TSBXMLKeyWrapMethod.xkwCamellia128))
					wrapIV = ALG_KW_CAMELLIA128;
				else
								if (((LengthOf(KeyEncryptionKey) == 24)) && (AMethod == TSBXMLKeyWrapMethod.xkwCamellia192))
					wrapIV = ALG_KW_CAMELLIA192;
				else
									if (((LengthOf(KeyEncryptionKey) == 32)) && (AMethod == TSBXMLKeyWrapMethod.xkwCamellia256))
					wrapIV = ALG_KW_CAMELLIA256;
				else
										if (((LengthOf(KeyEncryptionKey) == 16)) && (AMethod == TSBXMLKeyWrapMethod.xkwSEED128))
					wrapIV = ALG_KW_SEED128;
				else
					throw new EElXMLDecryptionError(XMLDERR_INVALID_KEK_FOR_METHOD, "The Key Wrap method is incorrect for the current Key Encryption Key (KEK).");
				Result = KeyWrap_AES_CAMELLIA_SEED_Decrypt(wrapIV, EncryptedWrappedKey, KeyEncryptionKey);
				return Result;
			}
			// Any method value outside the listed wraps ends here.
			throw new EElXMLDecryptionError(XMLDERR_UNKNOWN_KW_METHOD, "The Key Wrap method is incorrect.");
		}
		
		// Mend: the built TElRSAPublicKeyCrypto does not decrypt, so the key is decrypted by SBRSA (PKCS #1 v1.5
		// or OAEP with the key's hash and label) with the key's RSAPrivateKey blob.
		protected internal byte[] KeyTransportDecrypt(byte[] EncryptedTransportedKey, SBPublicKeyCrypto.TElRSAKeyMaterial RSAKey, short AMethod)
		{
			// Result starts as long as the ciphertext and is trimmed to the reported Size
			// afterwards; the label bytes come from the key material's StrLabel.
			byte[] Blob = null, Label = SBUtils.__Global.BytesOfString(RSAKey.StrLabel), Result = new byte[LengthOf(EncryptedTransportedKey)];
			int OutSize = 0;
			// The first SaveSecret call only reports the blob size in OutSize; the second writes
			// the blob into an array of that size.
			RSAKey.SaveSecret(ref Blob, 0, ref OutSize);
			Blob = new byte[OutSize];
			RSAKey.SaveSecret(ref Blob, 0, ref OutSize);
			int Size = Result.Length;
			// A false return from either SBRSA call becomes an exception, which InternalDecrypt
			// turns into XMLDE_KEY_TRANSPORT_DECRYPTION_ERROR.
			if (AMethod == TSBXMLKeyTransportMethod.xktmPKCS1v1_5 ? !SBRSA.__Global.Decrypt(EncryptedTransportedKey, Blob, ref Result, ref Size, null)
				: !SBRSA.__Global.DecryptOAEP(EncryptedTransportedKey, 0, LengthOf(EncryptedTransportedKey), Blob, 0, OutSize, Label, 0, Label.Length, RSAKey.HashAlgorithm, ref Result, 0, ref Size, null))
				throw new EElXMLDecryptionError(XMLDERR_UNABLE_TO_DECRYPT, "The encrypted data is corrupted or Key is incorrect.");
			SBUtils.__Global.SetLength(ref Result, Size);
			return Result;
		}
		
		/// <summary>
		/// Frees the current key only if this class owns it, then stores the caller's object as not
		/// owned, so the caller keeps responsibility for freeing it.
		/// </summary>
		protected internal void SetKeyData(SBXMLSec.TElXMLKeyInfoData Value)
		{
			object TempObj;
			if (FOwnKeyData)
			{
				TempObj = FKeyData;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyData = (SBXMLSec.TElXMLKeyInfoData)TempObj;
			}
			FOwnKeyData = false;
			FKeyData = Value;
		}

		/// <summary>
		/// Starts with no results and no owned key; FEncryptedData and the key fields belong to the
		/// base processor.
		/// </summary>
		public TElXMLDecryptor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			FDecryptedNode = null;
			FDecryptedNodeList = null;
			SBUtils.__Global.SetLength(ref FDecryptedData, 0);
			FOwnKeyData = false;
		}
		
		public TElXMLDecryptor() : this(null)
		{
		}
		
		/// <summary>
		/// Frees the decryption results, and the key data only when owned; caller-supplied key data
		/// is only dropped.
		/// </summary>
		public override void Destroy()
		{
			object TempObj;
			ClearData();
			if (FOwnKeyData)
			{
				TempObj = FKeyData;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyData = (SBXMLSec.TElXMLKeyInfoData)TempObj;
			}
			else
				FKeyData = null;
			SBUtils.__Global.ReleaseArray(ref FDecryptedData);
			base.Destroy();
		}
		
		/// <summary>
		/// Checks the license, then runs InternalDecrypt and returns its code, 0 on success;
		/// without a successful Load the code is XMLDE_NO_ENCRYPTED_DATA_LOADED.
		/// </summary>
		public int Decrypt(SBXMLCore.TElXMLDOMDocument OwnerDocument)
		{
			int Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(SBUtils.TSBProductPackage.sbppComponents))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if ((1U - SBUtils.__Global.GetTimeLen()) != 0U)
				SBXMLSec.__Global.TickCounter();
			Result = InternalDecrypt(OwnerDocument);
			return Result;
		}
		
		/// <summary>
		/// Locates the EncryptedData element in the xmlenc namespace through FindElementByName
		/// starting from Element, loads it and maps its settings. The previous EncryptedData is
		/// freed first, so a null or unmatched Element leaves nothing loaded.
		/// </summary>
		public void Load(SBXMLCore.TElXMLDOMElement Element)
		{
			object TempObj;
			TempObj = FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptedData = (SBXMLEnc.TElXMLEncryptedData)TempObj;
			if (Element == null)
				throw new EElXMLDecryptionError(XMLDERR_NO_XML_ELEMENT, "No XML element available.");
			Element = SBXMLUtils.__Global.FindElementByName(Element, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
			if (Element == null)
				throw new EElXMLDecryptionError(XMLDERR_INVALID_XML, "Invalid XML element.");
			EncryptedData.LoadFromXML(Element);
			InternalLoad();
		}
		
		/// <summary>
		/// Loads a detached EncryptedKey element into EncryptedData.EncryptedKey before
		/// InternalLoad, so InternalLoad finds the key in place; both elements are located by name
		/// and either one missing throws.
		/// </summary>
		public void Load(SBXMLCore.TElXMLDOMElement Element, SBXMLCore.TElXMLDOMElement EncryptedKeyElement)
		{
			object TempObj;
			TempObj = FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptedData = (SBXMLEnc.TElXMLEncryptedData)TempObj;
			if ((Element == null) || (EncryptedKeyElement == null))
				throw new EElXMLDecryptionError(XMLDERR_NO_XML_ELEMENT, "No XML element available.");
			Element = SBXMLUtils.__Global.FindElementByName(Element, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
			if (Element == null)
				throw new EElXMLDecryptionError(XMLDERR_INVALID_XML, "Invalid XML element.");
			EncryptedKeyElement = SBXMLUtils.__Global.FindElementByName(EncryptedKeyElement, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
			if (EncryptedKeyElement == null)
				throw new EElXMLDecryptionError(XMLDERR_INVALID_XML, "Invalid XML element.");
			EncryptedData.LoadFromXML(Element);
			EncryptedData.EncryptedKey.LoadFromXML(EncryptedKeyElement);
			InternalLoad();
		}
		
		/// <summary>
		/// Uses the document's root element as the EncryptedData without any name search.
		/// </summary>
		public void Load(SBXMLCore.TElXMLDOMDocument Document)
		{
			SBXMLCore.TElXMLDOMElement Element;
			object TempObj;
			TempObj = FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptedData = (SBXMLEnc.TElXMLEncryptedData)TempObj;
			if (Document == null)
				throw new EElXMLDecryptionError(XMLDERR_NO_XML_DOCUMENT, "No XML document available.");
			Element = Document.DocumentElement;
			if (Element == null)
				throw new EElXMLDecryptionError(XMLDERR_INVALID_XML, "Invalid XML element.");
			EncryptedData.LoadFromXML(Element);
			InternalLoad();
		}
		
		/// <summary>
		/// ClearData frees whatever node is stored here at the next Decrypt or at Destroy.
		/// </summary>
		public SBXMLCore.TElXMLDOMNode DecryptedNode
		{
			get
			{
				return FDecryptedNode;
			}
			set
			{
				FDecryptedNode = value;
			}
		}
		
		public SBXMLCore.TElXMLDOMNodeList DecryptedNodeList
		{
			get
			{
				return FDecryptedNodeList;
			}
			set
			{
				FDecryptedNodeList = value;
			}
		}
		
		/// <summary>
		/// Holds the plaintext for all data types, including Binary.
		/// </summary>
		public byte[] DecryptedData
		{
			get
			{
				return FDecryptedData;
			}
			set
			{
				FDecryptedData = value;
			}
		}
		
		public short EncryptedDataType
		{
			get
			{
				return FEncryptedDataType;
			}
		}
		
		public short EncryptionMethod
		{
			get
			{
				return FEncryptionMethod;
			}
		}
		
		public bool EncryptKey
		{
			get
			{
				return FEncryptKey;
			}
		}
		
		public string KeyName
		{
			get
			{
				return FKeyName;
			}
		}
		
		public short KeyEncryptionType
		{
			get
			{
				return FKeyEncryptionType;
			}
		}
		
		public short KeyTransportMethod
		{
			get
			{
				return FKeyTransportMethod;
			}
		}
		
		public short KeyWrapMethod
		{
			get
			{
				return FKeyWrapMethod;
			}
		}
		
		public string MimeType
		{
			get
			{
				return FMIMEType;
			}
		}
		
		/// <summary>
		/// Assignment goes through SetKeyData, so the assigned object stays owned by the caller.
		/// </summary>
		public SBXMLSec.TElXMLKeyInfoData KeyData
		{
			get
			{
				return FKeyData;
			}
			set
			{
				SetKeyData(value);
			}
		}
		
		/// <summary>
		/// Undoes the 3DES key wrap: decrypts the whole input in CBC mode with the fixed wrap IV,
		/// reverses the bytes, takes the first block as the inner IV and decrypts the rest, then
		/// checks that the last 8 bytes equal the start of the SHA-1 hash of the key. E.g. 40 input
		/// bytes give 32 unwrapped bytes: a 24-byte key and an 8-byte check.
		/// </summary>
		internal byte[] KeyWrapTripleDesDecrypt(byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey)
		{
			byte[] Result = null;
			SBSymmetricCrypto.TEl3DESSymmetricCrypto Decrypter;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial;
			byte[] Unwrapped = null;
			byte[] TempD = null;
			byte[] TempS = null;
			int Len;
			int i;
			int stop;
			int TempB;
			byte b;
			object TempObj;
			
			// Only 32, 40 or 48 bytes are accepted, giving 16, 24 or 32-byte keys once the IV
			// block and the check are removed.
			if ((LengthOf(EncryptedWrappedKey) != 32) && ((LengthOf(EncryptedWrappedKey) != 40) && (LengthOf(EncryptedWrappedKey) != 48)))
			{
				throw new EElXMLDecryptionError(XMLDERR_INVALID_WRAPPED_KEY_LENGTH, "The length of the data in Encrypted Wrapped Key is either 32, 40 or 48 bytes.");
			}
			try {
				Decrypter = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(ALG_CNT_3DES, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, FCryptoProviderManager, null);
				// No padding is used because the wrapped data is already whole 8-byte blocks.
				Decrypter.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				KeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				try {
					KeyMaterial.Key = KeyEncryptionKey;
					// The fixed wrap IV is copied into a block-sized buffer, which becomes the key
					// material's IV for the first pass.
					SBUtils.__Global.SetLength(ref TempD, Decrypter.BlockSize);
					SBBufferUtils.__Global.SBMove(SBXMLEnc.__Global.KeyWrap_TripleDES_IV, 0, TempD, 0, LengthOf(SBXMLEnc.__Global.KeyWrap_TripleDES_IV));
					KeyMaterial.IV = TempD;
					Decrypter.KeyMaterial = KeyMaterial;
					Len = LengthOf(EncryptedWrappedKey);
					SBUtils.__Global.SetLength(ref TempS, Len);
					Decrypter.Decrypt(EncryptedWrappedKey, 0, Len, ref TempS, 0, ref Len);
					TempB = LengthOf(TempS);
					// Swaps from both ends to reverse TempS in place, e.g. 40 bytes take 20 swaps.
					for(i = 0, stop = (TempB >> 1) - 1; i <= stop; i++)
					{
						TempB--;
						b = TempS[i];
						TempS[i] = TempS[TempB];
						TempS[TempB] = b;
					}
					Len = LengthOf(TempS) - Decrypter.BlockSize;
					SBUtils.__Global.SetLength(ref Unwrapped, Len);
					// The first block of the reversed data is copied into the array returned by
					// KeyMaterial.IV to serve as the IV of the second pass over the remaining Len
					// bytes.
					SBBufferUtils.__Global.SBMove(TempS, 0, KeyMaterial.IV, 0, Decrypter.BlockSize);
					Decrypter.Decrypt(TempS, Decrypter.BlockSize, Len, ref Unwrapped, 0, ref Len);
				} finally {
					TempObj = Decrypter;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Decrypter = (SBSymmetricCrypto.TEl3DESSymmetricCrypto)TempObj;
					TempObj = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)TempObj;
				}

				// The trailing 8 bytes are the check value, so the key is everything before them.
				SBUtils.__Global.SetLength(ref Result, LengthOf(Unwrapped) - 8);
				SBBufferUtils.__Global.SBMove(Unwrapped, 0, Result, 0, LengthOf(Result));
				TempD = SBBufferUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(Result));
				// Compares only the first 8 bytes of the 20-byte SHA-1 digest; any mismatch means
				// a wrong KEK or corrupted data.
				for(i = 0, stop = 7; i <= stop; i++)
				{
					if (TempD[i] != Unwrapped[LengthOf(Result) + i])
					{
						throw new EElXMLDecryptionError(XMLDERR_INVALID_KEYWRAP_DATA,
						                                "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.");
					}
				}
			} finally {
				SBUtils.__Global.ReleaseArray(ref Unwrapped);
				SBUtils.__Global.ReleaseArray(ref TempD);
				SBUtils.__Global.ReleaseArray(ref TempS);
			}
			return Result;
		}

		/// <summary>
		/// Null counts as length 0, so absent arrays and strings pass length checks without a
		/// separate null test.
		/// </summary>
		private static int LengthOf(byte[] Value)
		{
			return (Value != null) ? Value.Length : 0;
		}

		private static int LengthOf(string Value)
		{
			return (Value != null) ? Value.Length : 0;
		}
	}
}
