/*
 * Implements RSA signing, verification, encryption and decryption for the built-in crypto
 * provider, in PKCS#1 v1.5, SSL3, PSS and OAEP modes. A constructor or SetCryptoType picks the
 * mode and sets which operations are allowed, and SetKeyMaterial supplies the RSA key. Every
 * operation follows an Init, Update, Final order: Init checks the mode and key and clears the
 * spool, Update either feeds a hash function or appends raw input to FSpool, and Final runs the
 * RSA primitive and hands the result to WriteToOutput. Hash, salt, MGF and trailer settings come
 * from this object's properties when set, and from key properties otherwise. A nested MetaClass
 * singleton reports which algorithms are supported and creates instances.
 */
using System;
using System.Linq;
using System.Security;

using SBASN1Tree;
using SBCryptoProv;
using SBConstants;
using SBBufferUtils;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvUtils;
using SBRSA;
using SBStrUtils;
using SBUtils;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	///	<para>Provides base RSA encrypting and signing functionality.</para>
	/// </summary>
	public class TElBuiltInRSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Local copies of algorithm identifiers. Results from the SBConstants lookup helpers are
		/// compared against these values, so the numbers must match what those helpers return.
		/// </summary>
		private const int SB_ALGORITHM_UNKNOWN = 32767;
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		private const int SB_ALGORITHM_DGST_MD5 = 28930;
		private const int SB_ALGORITHM_DGST_MD2 = 28931;
		private const int SB_ALGORITHM_DGST_SHA256 = 28932;
		private const int SB_ALGORITHM_DGST_SHA384 = 28933;
		private const int SB_ALGORITHM_DGST_SHA512 = 28934;
		private const int SB_ALGORITHM_DGST_SHA224 = 28935;
		private const int SB_ALGORITHM_PK_RSA = 29697;
		private const int SB_CERT_ALGORITHM_MGF1 = 513;

		/// <summary>
		/// Certificate algorithm identifiers accepted by the integer constructor and by
		/// CheckAlgorithmSupported. The gaps between the values are identifiers this class does not
		/// handle.
		/// </summary>
		private const int SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION = 0;
		private const int SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION = 1;
		private const int SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION = 2;
		private const int SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION = 3;
		private const int SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION = 7;
		private const int SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION = 8;
		private const int SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION = 9;
		private const int SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION = 10;
		private const int SB_CERT_ALGORITHM_ID_RSAPSS = 11;
		private const int SB_CERT_ALGORITHM_ID_RSAOAEP = 12;

		/// <summary>
		/// ASN.1 tag values that RemoveAlgorithmPrefix checks while it walks the prefix structure.
		/// </summary>
		private const int SB_ASN1_OCTETSTRING = 4;
		private const int SB_ASN1_OBJECT_ID = 6;
		private const int SB_ASN1_SEQUENCE = 48;

		/// <summary>
		/// Error codes carried by the exceptions thrown below.
		/// </summary>
		private const int SB_CRYPTO_KEY_UNSUPPORTED_OPERATION = 88067;
		private const int SB_CRYPTO_KEY_BAD_MATERIAL = 88070;
		private const int SB_CRYPTO_KEY_BUFFER_TOO_SMALL = 88080;
		private const int SB_CRYPTO_KEY_UNSUPPORTED_ALGORITHM = 88081;
		private const int SB_CRYPTO_KEY_UNSUPPORTED_PROPERTY = 88083;
		private const int SB_CRYPTO_KEY_NOT_FOUND = 88098;

		/// <summary>
		/// Algorithm OID that this instance was created for. GetUsedHashFunction maps it to a
		/// digest when no hash algorithm is set explicitly.
		/// </summary>
		internal byte[] FOID;
		/// <summary>
		/// Capability flags set by the constructors and SetCryptoType. PSS clears encryption and
		/// OAEP clears signing, and every Init, Update and Final method checks the matching flag
		/// first.
		/// </summary>
		internal bool FSupportsEncryption;
		internal bool FSupportsSigning;
		/// <summary>
		/// Padding mode. It decides which branch each Final method takes and which key formats are
		/// accepted.
		/// </summary>
		internal TSBBuiltInRSAPublicKeyCryptoType FCryptoType;
		/// <summary>
		/// When true, PKCS#1 signing wraps the digest with the hash algorithm identifier, and
		/// verification expects and strips that wrapper.
		/// </summary>
		internal bool FUseAlgorithmPrefix;

		/* intermediate buffer variables */
		internal byte[] FSpool;

		/* operation variables */
		internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
		/// <summary>
		/// Set by VerifyInit. For PKCS#1 and SSL3 it holds the digest recovered from the signature;
		/// for PSS it holds the raw signature bytes.
		/// </summary>
		internal byte[] FSignature;
		/// <summary>
		/// Explicit hash OID for the signature prefix. When it is empty, GetUsedHashFunctionOID
		/// derives the OID from the hash algorithm instead.
		/// </summary>
		internal byte[] FHashFuncOID;
		/// <summary>
		/// Hash algorithm identifier. SB_ALGORITHM_UNKNOWN means "derive it from the OID or the
		/// key". VerifyInit may fill it in from the prefix it finds in the signature.
		/// </summary>
		internal int FHashAlgorithm;
		/// <summary>
		/// PSS and OAEP overrides. A value of 0 means the value is read from key properties.
		/// </summary>
		internal int FMGFAlgorithm;
		internal int FSaltSize;
		internal int FTrailerField;
		/// <summary>
		/// When true, each PKCS#1 signature is checked right after it is created, and a failed
		/// check throws.
		/// </summary>
		internal bool FAutoVerifyCreatedSignatures;

		/* property methods */
		internal int GetUsedHashFunction()
		{
			// Precedence: an explicit FHashAlgorithm wins. Otherwise non-PSS modes map FOID to a
			// digest, and PSS reads the key's hash property. For example, FOID equal to
			// SB_OID_SHA256_RSAENCRYPTION gives SB_ALGORITHM_DGST_SHA256.
			int result;
			if (FHashAlgorithm != SB_ALGORITHM_UNKNOWN)
				result = FHashAlgorithm;
			else if (this.CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
			{
				// Plain rsaEncryption has no digest of its own in its OID, so it falls back to
				// SHA-1.
				if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_SHA1;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_MD2;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_MD5;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
					SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2))
					result = SB_ALGORITHM_DGST_SHA1;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_SHA224;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_SHA256;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_SHA384;
				else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION))
					result = SB_ALGORITHM_DGST_SHA512;
				else
					result = SB_ALGORITHM_UNKNOWN;
			}
			else if (SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_RSAPSS) ||
				SBBufferUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_RSAOAEP))
			{
				// PSS and OAEP store the hash as a key property. With no key attached yet, SHA-1
				// is assumed.
				if (FKeyMaterial != null)
				{
					int alg;
					alg = SBConstants.__Global.GetHashAlgorithmByOID
						(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray()));
					result = alg;
				}
				else
					result = SB_ALGORITHM_DGST_SHA1;
			}
			else
				result = SB_ALGORITHM_UNKNOWN;
			// An unrecognised OID gives SB_ALGORITHM_UNKNOWN. Hash creation further on then
			// receives that value.
			return result;
		}

		/// <summary>
		/// Returns the OID placed in the PKCS#1 prefix and used to build the verify hash. An
		/// explicit HashFuncOID takes priority and is returned as a copy, so callers may release
		/// the result.
		/// </summary>
		internal byte[] GetUsedHashFunctionOID()
		{
			byte[] result;
			if (FHashFuncOID != null && FHashFuncOID.Length > 0)
				result = SBBufferUtils.__Global.CloneArray(FHashFuncOID);
			else
				result = SBConstants.__Global.GetOIDByHashAlgorithm(this.GetUsedHashFunction());
			
			return result;
		}

		/// <summary>
		/// Stores a copy of V, so later changes to the caller's array do not affect this object.
		/// </summary>
		internal void SetHashFuncOID(byte[] V)
		{
			FHashFuncOID = SBBufferUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Parses the decoded PKCS#1 signature block as SEQUENCE { SEQUENCE { OID [, parameters] },
		/// OCTET STRING }. It returns the octet string (the digest), sets HashAlg to the OID bytes
		/// and HashPar to the encoded parameters, or to empty when there are none.
		/// </summary>
		internal byte[] RemoveAlgorithmPrefix(byte[] Value, ref byte[] HashAlg, ref byte[] HashPar)
		{
			TElASN1ConstrainedTag Tag;
			TElASN1ConstrainedTag AlgTag;
			TElASN1CustomTag F;
			byte[] HashBuf = new byte[0];
			bool Success = false;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Any input that does not match this exact shape leaves Success false, and the
				// method throws after the tag tree has been freed.
				if (Tag.LoadFromBuffer(Value, 0, Value != null ? Value.Length : 0))
				{
					{
						// Exactly one top-level element is allowed. Trailing data after the
						// structure makes parsing fail.
						if (Tag.Count == 1 && Tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
						{
							F = Tag.GetField(0);
							if (F == null)
								throw new SBCryptoProv.EElCryptoKeyError(SB_CRYPTO_KEY_BAD_MATERIAL, "Invalid secret key");
							AlgTag = (TElASN1ConstrainedTag)F;
							{
								if (AlgTag.Count == 2 && AlgTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) &&
									AlgTag.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
								{
									HashBuf = ((TElASN1SimpleTag)AlgTag.GetField(1)).Content;
									F = AlgTag.GetField(0);
									if (F == null)
										throw new SBCryptoProv.EElCryptoKeyError(SB_CRYPTO_KEY_BAD_MATERIAL, "Invalid secret key");
									AlgTag = (TElASN1ConstrainedTag)F;
									{
										// The inner algorithm identifier may hold only the OID, or
										// the OID plus one parameter element.
										if (AlgTag.Count <= 2 && AlgTag.GetField(0).CheckType(SB_ASN1_OBJECT_ID, false))
										{
											HashAlg = ((TElASN1SimpleTag)AlgTag.GetField(0)).Content;
											if (AlgTag.Count == 2)
											{
												int TempInt = 0;
												// The first SaveToBuffer call is used only for the
												// length it leaves in TempInt. The buffer is then
												// sized to that length and the second call writes
												// the encoding.
												AlgTag.GetField(1).SaveToBuffer(ref HashPar, ref TempInt);
												SBUtils.__Global.SetLength(ref HashPar, TempInt);
												AlgTag.GetField(1).SaveToBuffer(ref HashPar, ref TempInt);
												SBUtils.__Global.SetLength(ref HashPar, TempInt);
											}
											else
												SBUtils.__Global.SetLength(ref HashPar, 0);
											Success = true;
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				// The tag tree is freed in finally, so it is released even when an exception is
				// thrown inside the parse.
				object __tmpObj__ = Tag;
				SBUtils.__Global.FreeAndNil(ref __tmpObj__);
				Tag = (TElASN1ConstrainedTag)__tmpObj__;
			}

			if (!Success)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Bad signature formatting");

			// Holds the content of the octet string. On a successful parse, this is the digest
			// that VerifyFinal compares against.
			return HashBuf;
		}

		/// <summary>
		/// Returns the key's timing-protection parameters only when four things hold: the key
		/// belongs to the built-in provider, it is a built-in RSA key, the provider option is
		/// enabled, and the parameters are initialised. Otherwise it returns null, and the RSA
		/// private-key calls run without them.
		/// </summary>
		internal TElRSAAntiTimingParams GetAntiTimingParams(TElCustomCryptoKey KM)
		{
			TElRSAAntiTimingParams result;
			if (KM.CryptoProvider is TElBuiltInCryptoProvider &&
				KM is TElBuiltInRSACryptoKey &&
				((KM.CryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UseTimingAttackProtection &&
				(KM as TElBuiltInRSACryptoKey).FAntiTimingParams.Initialized)
				result = (KM as TElBuiltInRSACryptoKey).FAntiTimingParams;
			else
				result = null;
			return result;
		}

		/// <summary>
		/// Decides whether the ciphertext or signature is left-padded with zeros to the modulus
		/// length. The key's provider options are checked first, then this object's provider. For
		/// any other provider it defaults to true.
		/// </summary>
		internal bool IsAlignmentNeeded(TElCustomCryptoKey KM)
		{
			bool result;
			if (KM != null && KM.CryptoProvider is TElBuiltInCryptoProvider)
				result = ((KM.CryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).AlignEncryptedDataToKeyLength;
			else if (FCryptoProvider is TElBuiltInCryptoProvider)
				result = ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).AlignEncryptedDataToKeyLength;
			else
				result = true;
			return result;
		}

		/* property methods */
		protected internal override bool GetSupportsEncryption()
		{
			bool result = FSupportsEncryption;
			return result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool result = FSupportsSigning;
			return result;
		}


		/* public methods */
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			// Only RSA keys are accepted. Null is allowed so the key can be cleared.
			if (Material != null && !(Material.Algorithm == SB_ALGORITHM_PK_RSA))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_BAD_MATERIAL, "Bad key material");
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Switching the mode resets both capability flags and replaces FOID with the generic OID
		/// for that mode. Any digest-specific OID is lost, so GetUsedHashFunction then falls back
		/// to its defaults.
		/// </summary>
		protected internal void SetCryptoType(TSBBuiltInRSAPublicKeyCryptoType Value)
		{
			FCryptoType = Value;
			FSupportsEncryption = true;
			FSupportsSigning = true;
			if (Value == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
			{
				FSupportsEncryption = false;
				FOID = SBConstants.__Global.SB_OID_RSAPSS;
			}
			else if (Value == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
			{
				FSupportsSigning = false;
				FOID = SBConstants.__Global.SB_OID_RSAOAEP;
			}
			else
				FOID = SBConstants.__Global.SB_OID_RSAENCRYPTION;
		}

		/// <summary>
		/// Static entry points used without an instance. They forward to the shared checks with the
		/// singleton MetaClass.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return CheckAlgorithmSupported(MetaClass.Instance, Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return CheckAlgorithmSupported(MetaClass.Instance, OID);
		}

		protected internal static string GetName()
		{
			return GetAlgorithmName(MetaClass.Instance);
		}

		protected internal static string GetDescription()
		{
			return GetAlgorithmDescription(MetaClass.Instance);
		}

		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Restores the defaults: PKCS#1 mode, prefix on, no overrides (0 or empty) and auto-verify
		/// on. FHashAlgorithm and FOID are not touched here, so the constructors set them after
		/// calling Reset.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();

			FSupportsEncryption = true;
			FSupportsSigning = true;
			FInputIsHash = false;
			FUseAlgorithmPrefix = true;
			FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
			FSaltSize = 0;
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			FMGFAlgorithm = 0;
			FTrailerField = 0;
			FAutoVerifyCreatedSignatures = true;
		}


		/* constructor/destructor */
		public TElBuiltInRSAPublicKeyCrypto(byte[] OID) : base()
		{
			// Reset runs first so that the mode-specific settings below overwrite its defaults.
			Reset();
			FHashAlgorithm = SB_ALGORITHM_UNKNOWN;
			FOID = OID;
			// Every digest-with-RSA OID and plain rsaEncryption select PKCS#1 mode, which can both
			// sign and encrypt. The hash is later taken from FOID by GetUsedHashFunction.
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSA) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION))
			{
				FSupportsSigning = true;
				FSupportsEncryption = true;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS))
			{
				FSupportsSigning = true;
				FSupportsEncryption = false;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP))
			{
				FSupportsSigning = false;
				FSupportsEncryption = true;
				FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
		}

		/// <summary>
		/// Builds the instance from a certificate algorithm identifier instead of an OID. FOID
		/// starts empty, so an identifier not handled by the switch leads to the exception at the
		/// end.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto(int Alg) : base()
		{
			Reset();
			FHashAlgorithm = SB_ALGORITHM_UNKNOWN;
			FOID = SBUtils.__Global.EmptyArray();
			switch (Alg)
			{
				case SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION:
					FSupportsSigning = true;
					FSupportsEncryption = true;
					// The public-key OID table is tried first and the signature OID table second.
					// For example, plain RSA encryption is expected to resolve in the first table
					// and a digest-specific identifier in the second.
					FOID = SBConstants.__Global.GetOIDByPKAlgorithm(Alg);
					if ((FOID != null ? FOID.Length : 0) == 0)
						FOID = SBConstants.__Global.GetOIDBySigAlgorithm(Alg);
					FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
					break;
				case SB_CERT_ALGORITHM_ID_RSAPSS:
					FSupportsSigning = true;
					FSupportsEncryption = false;
					FOID = SBConstants.__Global.SB_OID_RSAPSS;
					FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
					break;
				case SB_CERT_ALGORITHM_ID_RSAOAEP:
					FSupportsSigning = false;
					FSupportsEncryption = true;
					FOID = SBConstants.__Global.SB_OID_RSAOAEP;
					FCryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
					break;
			}
			// An empty FOID here means the identifier was unsupported, or neither table had an OID
			// for it.
			if (SBBufferUtils.__Global.CompareContent(FOID, SBUtils.__Global.EmptyArray()))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", Alg);
		}

		/// <summary>
		/// Defaults to plain RSA encryption in PKCS#1 mode, which supports both signing and
		/// encryption.
		/// </summary>
		public TElBuiltInRSAPublicKeyCrypto() : this(SBConstants.__Global.SB_OID_RSAENCRYPTION)
		{
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			FSaltSize = 0;
		}

		/// <summary>
		/// Releases the buffers that may hold signature or key-derived data, and frees any hash
		/// function left over from an unfinished operation, before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FOID);
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			SBUtils.__Global.ReleaseArray(ref FHashFuncOID);
			if (FHashFunction != null)
			{
				object __tmpObj__ = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref __tmpObj__);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)__tmpObj__;
			}
			base.Destroy();
		}

		public override void SignInit(bool Detached)
		{
			// Signing needs a private key, so a public-only key is rejected here rather than in
			// SignFinal.
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			if (!FSupportsSigning)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			if (!FKeyMaterial.IsSecret)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_BAD_MATERIAL, "Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
			
			// When the caller supplies a ready-made hash, no hash function is created; SignUpdate
			// then spools the bytes as they come in.
			if (!FInputIsHash)
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(SelfClass.GetUsedHashFunction(),
					FHardwareCryptoUsePolicy, (TElCPParameters)null, (TElCustomCryptoKey)null);
		}

		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSupportsSigning)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			/* do we have to use the hash function, or just spool the data? */
			if (FInputIsHash)
			{
				// Appends the bytes at the end of the spool. Several calls join their pieces in
				// order, so a hash may arrive in parts.
				int SpoolSize = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, SpoolSize + Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, SpoolSize, Size);
			}
			else
				FHashFunction.Update(Buffer, Index, Size);
		}

		/// <summary>
		/// Produces the signature once and caches it through WriteToOutput. With a buffer-based
		/// output, it copies the result into Buffer at StartIndex, or reports the required length
		/// in Size when Buffer is null.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			byte[] Hash = null;
			int Index;
			byte[] M;

			byte[] SEP = null;
			byte[] Signature = null;
			byte[] E = null;

			int Gen;
			int Trail;
			int MGF;

			// Default passed to the key-property lookup when the key has no salt-size property.
			byte[] salt = { 0, 0, 0, 20 };

			if (!FSupportsSigning)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			try
			{
				// FFinished keeps a second call from hashing or signing again. Later calls only
				// copy the cached output, which supports the call that asks for the size first.
				if (!FFinished)
				{
					/* do we have to finish the hash function, or just copy the hash from the spool? */
					if (FInputIsHash)
					{
						SBUtils.__Global.SetLength(ref Hash, FSpool != null ? FSpool.Length : 0);
						SBBufferUtils.__Global.SBMove(FSpool, 0, Hash, 0, Hash != null ? Hash.Length : 0);
					}
					else
					{
						// The hash function is freed right away, so FHashFunction does not survive
						// past this point.
						Hash = FHashFunction.Finish();
						object __tmpObj__ = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref __tmpObj__);
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)__tmpObj__;
					}
					int privKeyLen = 0;

					// ExportSecret is called twice. The first call, with an unsized buffer, is
					// used for the length it leaves in privKeyLen; the second fills the buffer. A
					// privKeyLen of 0 means no private key could be exported, and the code below
					// reports this as "Secret key not found".
					FKeyMaterial.ExportSecret(ref E, 0, ref privKeyLen, null);
					SBUtils.__Global.SetLength(ref E, privKeyLen);

					FKeyMaterial.ExportSecret(ref E, 0, ref privKeyLen, null);

					if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS)
					{
						// PSS accepts keys marked as plain PKCS#1 or as PSS. A key with no format
						// property counts as PKCS#1.
						SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);

						if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) &&
							!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

						Index = 0;

						if (privKeyLen > 0)
						{
							int Alg; // Hash
							// Each PSS parameter uses the object's override when it is set (not
							// UNKNOWN and not 0), and otherwise the matching key property.
							if (FHashAlgorithm != SB_ALGORITHM_UNKNOWN)
								Alg = FHashAlgorithm;
							else
								Alg = SBConstants.__Global.GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray()));
							if (FSaltSize == 0)
								Gen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, salt), 0);
							else
								Gen = FSaltSize;
							if (FTrailerField == 0)
								Trail = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, null), 0);
							else
								Trail = FTrailerField;
							if (FMGFAlgorithm == 0)
								MGF = SBConstants.__Global.GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray()), false);
							else
								MGF = FMGFAlgorithm;

							// Only a trailer value of 1 is accepted, and the MGF must agree with
							// the hash algorithm. The error message shows both values, for example
							// "2/…" for a trailer of 2.
							if (Trail != 1 || !__Global.IsConsistentMGF(MGF, Alg))
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_PROPERTY, "Unsupported property value ({0})", SBStrUtils.__Global.IntToStr(Trail) + "/" + SBStrUtils.__Global.IntToStr(MGF));

							// Sizing pass: this call is used only for the length it leaves in
							// Index. The buffer is then sized to that length, and the second call
							// produces the signature and reports success.
							SBRSA.__Global.SignPSS(Hash, 0, Hash != null ? Hash.Length : 0, Alg, Gen, E, 0, privKeyLen, ref Signature, 0, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial));
							SBUtils.__Global.SetLength(ref Signature, Index);
							
							if (!SBRSA.__Global.SignPSS(Hash, 0, Hash != null ? Hash.Length : 0, Alg, Gen, E, 0, privKeyLen, ref Signature, 0, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial)))
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
						}
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_NOT_FOUND, "Secret key not found");

						WriteToOutput(Signature, 0, Index);
					}
					else
					{
						// PKCS#1 and SSL3 signing require a key marked as PKCS#1 format.
						SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);

						if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

						// SSL3 signs the bare hash. The other modes wrap it with the hash
						// algorithm identifier unless that is disabled by the property or by the
						// global setting.
						if (SelfClass.CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3 && FUseAlgorithmPrefix && __Global.AlgorithmPrefixNeeded())
							// prepend AlgorithmID
							Hash = __Global.AddAlgorithmPrefix(Hash, SelfClass.GetUsedHashFunctionOID());

						Index = 0;
						if (privKeyLen > 0)
						{
							// Same two-pass pattern as the PSS branch: size first, then sign and
							// check the result.
							SBRSA.__Global.Sign(Hash, E, ref Signature, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial));
							SBUtils.__Global.SetLength(ref Signature, Index);

							if (!SBRSA.__Global.Sign(Hash, E, ref Signature, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial)))
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");

							// Verifies a copy trimmed to Index bytes, so any extra buffer capacity
							// is not part of the check.
							if (FAutoVerifyCreatedSignatures && !SBRSA.__Global.ValidateSignature(Hash, E, SBBufferUtils.__Global.CloneArray(Signature, 0, Index)))
								throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
						}
						else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_NOT_FOUND, "Secret key not found");

						// align the encoded data to the key length
						if (SelfClass.IsAlignmentNeeded(FKeyMaterial))
						{
							// Example: with a 256-byte modulus and a 255-byte signature, one zero
							// byte is put in front, so the output is always 256 bytes long.
							M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
							if (Index < (M != null ? M.Length : 0))
							{
								Signature = SBBufferUtils.__Global.PrefixByteArray(SBBufferUtils.__Global.CloneArray(Signature, 0, Index), (M != null ? M.Length : 0) - Index, 0);
								Index = Signature != null ? Signature.Length : 0;
							}
							WriteToOutput(Signature, 0, Index);
						}
						else
							WriteToOutput(Signature, 0, Index);
					}
					FFinished = true;
				}
				// Stream output has already been written by WriteToOutput. Only buffer output
				// needs the size query or the copy below.
				if (!FOutputIsStream)
				{
					if (Buffer == null)
					{
						// Size query: the caller gets the length and can call again with a buffer.
						// Because FFinished is set, the second call does not sign again.
						Size = FOutput != null ? FOutput.Length : 0;
					}
					else if (Size >= (FOutput != null ? FOutput.Length : 0))
					{
						Size = FOutput != null ? FOutput.Length : 0;
						SBBufferUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_BUFFER_TOO_SMALL, "Buffer too small");
				}
			}
			finally
			{
				// Release the digest, signature and exported private key, on success and on
				// failure alike.
				SBUtils.__Global.ReleaseArray(ref Hash);
				SBUtils.__Global.ReleaseArray(ref SEP);
				SBUtils.__Global.ReleaseArray(ref Signature);
				SBUtils.__Global.ReleaseArray(ref E);
			}
		}

		/// <summary>
		/// Encryption needs only the public key, so unlike DecryptInit no secret-key check is made.
		/// </summary>
		public override void EncryptInit()
		{
			if (!FSupportsEncryption)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Plaintext is collected in full before encryption, because RSA processes a single block
		/// in EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSupportsEncryption)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			int SpoolSize = FSpool != null ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, SpoolSize + Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, SpoolSize, Size);
		}

		/// <summary>
		/// Encrypts the whole spool with the public modulus and exponent taken from key properties,
		/// in OAEP or PKCS#1 padding depending on the mode.
		/// </summary>
		public override void EncryptFinal()
		{
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			int Index;
			byte[] Encrypted = null;
			byte[] OAEPLabel = null;
			byte[] SEP = null;
			byte[] M = null, E = null;

			if (!FSupportsEncryption)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			try
			{
				SBUtils.__Global.SetLength(ref OAEPLabel, 0);
				if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
				{
					// OAEP accepts keys marked PKCS#1 or OAEP. A key with no format property
					// counts as PKCS#1.
					SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);

					if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) &&
						!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

					Index = 0;

					// The OAEP label comes from the key. With no label property it is empty.
					OAEPLabel = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, SBUtils.__Global.EmptyArray());
					int HashAlgorithm;

					// With no explicit hash algorithm, the hash is derived from the key's MGF
					// algorithm.
					if (FHashAlgorithm != SB_ALGORITHM_UNKNOWN)
						HashAlgorithm = FHashAlgorithm;
					else
						HashAlgorithm = SBConstants.__Global.HashAlgorithmByMGF1(SBConstants.__Global.GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray()), false));

					M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
					E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());

					// The first call is used only for the length it leaves in Index. The second
					// call, after sizing, does the encryption and its result decides success.
					SBRSA.__Global.EncryptOAEP(FSpool, 0, FSpool != null ? FSpool.Length : 0, M, 0, M != null ? M.Length : 0, E, 0, E != null ? E.Length : 0, OAEPLabel, 0, OAEPLabel != null ? OAEPLabel.Length : 0, HashAlgorithm, Encrypted, 0, ref Index);
					SBUtils.__Global.SetLength(ref Encrypted, Index);

					if (!SBRSA.__Global.EncryptOAEP(FSpool, 0, FSpool != null ? FSpool.Length : 0, M, 0, M != null ? M.Length : 0, E, 0, E != null ? E.Length : 0, OAEPLabel, 0, OAEPLabel != null ? OAEPLabel.Length : 0, HashAlgorithm, Encrypted, 0, ref Index))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption failed");

					WriteToOutput(Encrypted, 0, Index);
				}
				else
				{
					// PKCS#1 and SSL3 encryption require a key marked as PKCS#1 format.
					SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);

					if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

					M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
					E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());

					Index = 0;

					// Same two-pass pattern: the first call gives the length, the second encrypts.
					SBRSA.__Global.Encrypt(FSpool, M, E, ref Encrypted, ref Index);
					SBUtils.__Global.SetLength(ref Encrypted, Index);

					if (!SBRSA.__Global.Encrypt(FSpool, M, E, ref Encrypted, ref Index))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption failed");

					// align the encoded data to the key length
					if (SelfClass.IsAlignmentNeeded(FKeyMaterial))
					{
						// Pads the ciphertext with leading zeros up to the modulus length, in the
						// same way SignFinal pads signatures.
						if (Index < (M != null ? M.Length : 0))
						{
							Encrypted = SBBufferUtils.__Global.PrefixByteArray(SBBufferUtils.__Global.CloneArray(Encrypted, 0, Index), (M != null ? M.Length : 0) - Index, 0);
							Index = Encrypted != null ? Encrypted.Length : 0;
						}
						WriteToOutput(Encrypted, 0, Index);
					}
					else
						WriteToOutput(Encrypted, 0, Index);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Encrypted);
				SBUtils.__Global.ReleaseArray(ref OAEPLabel);
				SBUtils.__Global.ReleaseArray(ref SEP);
				SBUtils.__Global.ReleaseArray(ref M);
				SBUtils.__Global.ReleaseArray(ref E);
			}
		}

		/// <summary>
		/// Decryption uses the private key, so public-only material is rejected here.
		/// </summary>
		public override void DecryptInit()
		{
			if (!FSupportsEncryption)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			if (!FKeyMaterial.IsSecret)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_BAD_MATERIAL, "Bad key material");

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// Collects the ciphertext across calls. DecryptFinal processes it as a single block.
		/// </summary>
		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSupportsEncryption)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			int SpoolSize = FSpool != null ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, SpoolSize + Size);
			SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, SpoolSize, Size);
		}

		/// <summary>
		/// Decrypts the spooled ciphertext with the exported private key and writes the plaintext
		/// only when it is non-empty.
		/// </summary>
		public override void DecryptFinal()
		{
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			int Index;
			byte[] Decrypted = null;
			byte[] Enc = null;
			byte[] OAEPLabel = null;
			byte[] SEP = null;
			int J;
			byte[] E = null;

			if (!FSupportsEncryption)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			try
			{
				// Works on a copy of the spool. J is the ciphertext length passed to the OAEP
				// primitive.
				SBUtils.__Global.SetLength(ref Enc, FSpool != null ? FSpool.Length : 0);
				SBBufferUtils.__Global.SBMove(FSpool, 0, Enc, 0, FSpool != null ? FSpool.Length : 0);
				J = FSpool != null ? FSpool.Length : 0;

				int privKeyLen = 0;

				// Two-pass export, as in SignFinal. A privKeyLen of 0 means no private key was
				// available.
				FKeyMaterial.ExportSecret(ref E, 0, ref privKeyLen, null);
				SBUtils.__Global.SetLength(ref E, privKeyLen);

				FKeyMaterial.ExportSecret(ref E, 0, ref privKeyLen, null);

				if (FCryptoType == TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP)
				{
					SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);

					if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) &&
						!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

					Index = 0;

					// The label property defaults to null here. A null label is passed with length
					// 0.
					OAEPLabel = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, null);
					int HashAlgorithm;
					// The hash is chosen the same way as in EncryptFinal, so both sides derive the
					// same hash from the same key.
					if (FHashAlgorithm != SB_ALGORITHM_UNKNOWN)
						HashAlgorithm = FHashAlgorithm;
					else
						HashAlgorithm = SBConstants.__Global.HashAlgorithmByMGF1(SBConstants.__Global.GetAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray()), false));

					if (privKeyLen > 0)
					{
						// Sizing call: used only for the length it leaves in Index. The second
						// call decrypts and reports whether the padding was valid.
						SBRSA.__Global.DecryptOAEP(Enc, 0, J, E, 0, privKeyLen, OAEPLabel, 0, OAEPLabel != null ? OAEPLabel.Length : 0, HashAlgorithm, ref Decrypted, 0, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial));
						SBUtils.__Global.SetLength(ref Decrypted, Index);
						
						if (!SBRSA.__Global.DecryptOAEP(Enc, 0, J, E, 0, privKeyLen, OAEPLabel, 0, OAEPLabel != null ? OAEPLabel.Length : 0, HashAlgorithm, ref Decrypted, 0, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial)))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_NOT_FOUND, "Secret key not found");

					// An empty plaintext writes nothing, so the output stays empty.
					if (Index > 0)
						WriteToOutput(Decrypted, 0, Index);
				}
				else
				{
					SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);

					if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

					Index = 0;

					if (privKeyLen > 0)
					{
						// PKCS#1 private-key decryption, with the same size-then-run order and
						// timing protection when it is available.
						SBRSA.__Global.Decrypt(Enc, E, ref Decrypted, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial));
						SBUtils.__Global.SetLength(ref Decrypted, Index);

						if (!SBRSA.__Global.Decrypt(Enc, E, ref Decrypted, ref Index, SelfClass.GetAntiTimingParams(FKeyMaterial)))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
					}
					else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_NOT_FOUND, "Secret key not found");

					if (Index > 0)
						WriteToOutput(Decrypted, 0, Index);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Decrypted);
				SBUtils.__Global.ReleaseArray(ref Enc);
				SBUtils.__Global.ReleaseArray(ref OAEPLabel);
				SBUtils.__Global.ReleaseArray(ref SEP);
				SBUtils.__Global.ReleaseArray(ref E);
			}
		}

		/// <summary>
		/// Checks the mode and key, then prepares for VerifyFinal. For PKCS#1 and SSL3 it opens the
		/// signature with the public key and keeps the recovered digest in FSignature. For PSS it
		/// keeps the raw signature. It also creates the hash function for the message, unless the
		/// input is already a hash.
		/// </summary>
		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			byte[] SEP = null;
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			byte[] Buf = null;
			byte[] OutBuf = null;
			byte[] Alg = null;
			byte[] Par = null;
			byte[] SigBuf = null;
			byte[] M = null, E = null;
			if (!FSupportsSigning)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			if (!FKeyMaterial.IsPublic)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_BAD_MATERIAL, "Bad key material");
			try
			{
				// Works on a copy of the caller's signature, so the caller's buffer is never
				// changed.
				SBUtils.__Global.SetLength(ref SigBuf, SigSize);
				SBBufferUtils.__Global.SBMove(Signature, Index, SigBuf, 0, SigSize);
				SBUtils.__Global.SetLength(ref FSpool, 0);

				SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
				switch (SelfClass.CryptoType)
				{
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1:
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3:
						if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");
						
						SBUtils.__Global.SetLength(ref Buf, SigSize);
						SBBufferUtils.__Global.SBMove(SigBuf, 0, Buf, 0, SigSize);
						Index = 0;
						M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
						E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());
						// Public-key operation on the signature: the first call gives the length
						// in Index, the second recovers the padded content and reports success. No
						// timing parameters are needed because no private key is involved.
						SBRSA.__Global.Decrypt(Buf, M, E, ref OutBuf, ref Index, (TElRSAAntiTimingParams)null);
						SBUtils.__Global.SetLength(ref OutBuf, Index);

						if (SBRSA.__Global.Decrypt(Buf, M, E, ref OutBuf, ref Index, (TElRSAAntiTimingParams)null))
						{
							SBUtils.__Global.SetLength(ref OutBuf, Index);

							if (SelfClass.CryptoType != TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3)
							{
								// The recovered block must be a DigestInfo structure. Its OID
								// tells which hash the signer used.
								if (SelfClass.UseAlgorithmPrefix)
								{
									OutBuf = SelfClass.RemoveAlgorithmPrefix(OutBuf, ref Alg, ref Par);
									// The OID may name a plain digest or a digest-with-RSA
									// algorithm. The second form is mapped to its digest through
									// the signature table.
									int H = SBConstants.__Global.GetHashAlgorithmByOID(Alg);
									if (H == SB_ALGORITHM_UNKNOWN)
									{
										H = SBConstants.__Global.GetSigAlgorithmByOID(Alg);
										if (H != SB_ALGORITHM_UNKNOWN)
											H = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(H);
									}
									// A hash that was not set is taken from the signature. A hash
									// that was set must match the signature, or verification is
									// refused before any data is hashed.
									if (FHashAlgorithm == SB_ALGORITHM_UNKNOWN)
										FHashAlgorithm = H;
									else if (FHashAlgorithm != H)
										throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(string.Format("Hash algorithm mismatch ({0})", H));
								}
								else
									Alg = SelfClass.GetUsedHashFunctionOID();
							}

							// The recovered digest is kept so that VerifyFinal can compare it with
							// the computed hash.
							SBUtils.__Global.SetLength(ref FSignature, OutBuf != null ? OutBuf.Length : 0);
							SBBufferUtils.__Global.SBMove(OutBuf, 0, FSignature, 0, OutBuf != null ? OutBuf.Length : 0);
						}
						else
						{
							// FSignature is emptied before throwing, so stale data from an earlier
							// call cannot match in VerifyFinal.
							SBUtils.__Global.SetLength(ref FSignature, 0);
							throw new SBCryptoProv.EElCryptoProviderInvalidSignatureError("Invalid signature");
						}
						break;
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
						if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) &&
							!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

						// PSS cannot be checked until the message hash is known, so the raw
						// signature is kept for VerifyPSS in VerifyFinal.
						SBUtils.__Global.SetLength(ref FSignature, SigSize);
						SBBufferUtils.__Global.SBMove(SigBuf, 0, FSignature, 0, SigSize);
						Alg = SelfClass.GetUsedHashFunctionOID();
						break;
					default:
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption type");
				}

				// The message hash algorithm is taken from Alg, which is the OID found in the
				// signature or the configured one.
				if (!FInputIsHash)
					FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(SBConstants.__Global.GetHashAlgorithmByOID(Alg), FHardwareCryptoUsePolicy, (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref OutBuf);
				SBUtils.__Global.ReleaseArray(ref Alg);
				SBUtils.__Global.ReleaseArray(ref Par);
				SBUtils.__Global.ReleaseArray(ref SigBuf);
				SBUtils.__Global.ReleaseArray(ref M);
				SBUtils.__Global.ReleaseArray(ref E);
				SBUtils.__Global.ReleaseArray(ref SEP);
			}
		}

		/// <summary>
		/// Same spool-or-hash choice as SignUpdate, set up by VerifyInit.
		/// </summary>
		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			/* do we have to use the hash function, or just spool the data? */
			if (FInputIsHash)
			{
				int SpoolSize = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, SpoolSize + Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, SpoolSize, Size);
			}
			else
				FHashFunction.Update(Buffer, Index, Size);
		}

		/// <summary>
		/// Returns 0 when the signature is valid and 1 when it is not. Errors in the mode or the
		/// key are thrown instead of returned.
		/// </summary>
		public override int VerifyFinal()
		{
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			byte[] Hash = null;
			byte[] SEP = null;

			int Alg; // Hash algorithm
			int Gen; // salt size
			int MGF;
			int Trail ;

			byte[] Buf = null;
			byte[] M = null;
			byte[] E = null;

			byte[] salt = { 0, 0, 0, 20 };

			if (!FSupportsSigning)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_OPERATION, "Unsupported operation");

			try
			{
				/* do we have to finish the hash function, or just copy the hash from the spool? */
				if (!FInputIsHash)
				{
					// The hash function is freed once its digest has been taken, so this call ends
					// the hashing part of the operation.
					Hash = FHashFunction.Finish();
					object __tmpObj__ = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref __tmpObj__);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)__tmpObj__;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Hash, FSpool != null ? FSpool.Length : 0);
					SBBufferUtils.__Global.SBMove(FSpool, 0, Hash, 0, FSpool != null ? FSpool.Length : 0);
				}

				SEP = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1);
				switch (SelfClass.CryptoType)
				{
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1:
					case TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3:
						if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

						// PKCS#1 and SSL3 check: the signature's digest must be non-empty and
						// equal to the computed hash byte for byte. Any difference in length or
						// content returns 1.
						if ((FSignature != null ? FSignature.Length : 0) > 0 && (Hash != null ? Hash.Length : 0) == (FSignature != null ? FSignature.Length : 0) && SBBufferUtils.__Global.CompareMem(Hash, 0, FSignature, 0, Hash != null ? Hash.Length : 0))
							return 0;
						else
							return 1;

					case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
						if (!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1) &&
							!SBBufferUtils.__Global.CompareContent(SEP, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Invalid key material type");

						// PSS parameters use the same precedence as in SignFinal: the override
						// first, then the key property.
						if (SelfClass.HashAlgorithm == SB_ALGORITHM_UNKNOWN)
							Alg = SBConstants.__Global.GetHashAlgorithmByOID(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray()));
						else
							Alg = SelfClass.HashAlgorithm;
						if (FSaltSize == 0)
							Gen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE, salt), 0);
						else
							Gen = FSaltSize;
						if (FMGFAlgorithm == 0)
						{
							// A missing MGF property defaults to MGF1. A missing trailer property
							// defaults to 1, so keys without PSS parameters still verify.
							Buf = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, SBUtils.__Global.EmptyArray());
							if (Buf != null && Buf.Length > 0)
								MGF = SBConstants.__Global.GetAlgorithmByOID(Buf, false);
							else
								MGF = SB_CERT_ALGORITHM_MGF1;
						}
						else
							MGF = FMGFAlgorithm;
						if (FTrailerField == 0)
						{
							Buf = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD, null);
							if (Buf != null && Buf.Length > 0)
								Trail = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Buf, 0);
							else
								Trail = 1;
						}
						else
							Trail = FTrailerField;

						// Only trailer value 1 is accepted. The error message lists trailer, MGF
						// and hash, for example "2/…/…".
						if (Trail != 1)
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_PROPERTY, "Unsupported property value ({0}): combination of PSS trailer field, MGF, and hash algorithm", SBStrUtils.__Global.IntToStr(Trail) + "/" + SBStrUtils.__Global.IntToStr(MGF) + "/" + SBStrUtils.__Global.IntToStr(Alg));
						
						M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());
						E = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E, SBUtils.__Global.EmptyArray());
						// VerifyPSS gets the public key, the computed hash, the kept signature and
						// the MGF, and its result maps to 0 or 1.
						if (SBRSA.__Global.VerifyPSS(Hash, 0, Hash != null ? Hash.Length : 0, Alg, Gen, M, 0, M != null ? M.Length : 0, E, 0, E != null ? E.Length : 0, FSignature, 0, FSignature != null ? FSignature.Length : 0, MGF))
							return 0;
						else
							return 1;
					default:
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(SB_CRYPTO_KEY_UNSUPPORTED_ALGORITHM, "Unsupported algorithm ({0})", "");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Hash);
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref M);
				SBUtils.__Global.ReleaseArray(ref E);

				SBUtils.__Global.ReleaseArray(ref SEP);
			}
		}

		/// <summary>
		/// Estimates the output size as the modulus length in bytes. Along the way it rejects cases
		/// it cannot serve: attached signing or verification in PKCS#1 and PSS modes, and inputs
		/// larger than the key allows.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			TElBuiltInRSAPublicKeyCrypto SelfClass = this;
			int Max;
			byte[] M = null;

			switch (Operation)
			{
				case TSBBuiltInPublicKeyOperation.pkoVerify:
				case TSBBuiltInPublicKeyOperation.pkoSign:
					switch (SelfClass.CryptoType)
					{
						case TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1:
						case TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS:
							// Only PKCS#1 and PSS are rejected here. SSL3 and OAEP continue to the
							// size checks below.
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Only detached signing supported");
					}
					break;
			}

			Max = (int)InSize;

			M = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M, SBUtils.__Global.EmptyArray());

			switch (Operation)
			{
				case TSBBuiltInPublicKeyOperation.pkoEncrypt:
				case TSBBuiltInPublicKeyOperation.pkoDecrypt:
					// Input longer than the modulus is refused. For example, with a 2048-bit key
					// the modulus is 256 bytes, so at most 256 bytes are accepted.
					if (Max > (M != null ? M.Length : 0))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Input too long");
					break;
			}

			// A hash signed directly must leave 11 bytes for PKCS#1 padding. With a 256-byte
			// modulus, the largest accepted hash is 245 bytes.
			if (Operation == TSBBuiltInPublicKeyOperation.pkoSign && SelfClass.InputIsHash && Max > (M != null ? M.Length : 0) - 11)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Input too long");

			// The result is the modulus length. An empty modulus property gives 0.
			long Result = M != null ? M.Length : 0;

			SBUtils.__Global.ReleaseArray(ref M);

			return Result;
		}

		/* public properties */
		public TSBBuiltInRSAPublicKeyCryptoType CryptoType
		{
			// Setting CryptoType goes through SetCryptoType, which also resets the capability
			// flags and FOID.
			get
			{
				return FCryptoType;
			}
			set
			{
				TElBuiltInRSAPublicKeyCrypto SelfClass = this;
				SelfClass.SetCryptoType(value);
			}
		}

		public bool UseAlgorithmPrefix
		{
			get
			{
				return FUseAlgorithmPrefix;
			}
			set
			{
				FUseAlgorithmPrefix = value;
			}
		}

		/// <summary>
		/// The setter stores a copy. The getter returns the stored array itself, so a caller that
		/// changes it also changes the prefix OID.
		/// </summary>
		public byte[] HashFuncOID
		{
			get
			{
				return FHashFuncOID;
			}
			set
			{
				TElBuiltInRSAPublicKeyCrypto SelfClass = this;
				SelfClass.SetHashFuncOID(value);
			}
		}

		/// <summary>
		/// SB_ALGORITHM_UNKNOWN means the hash is derived. Any other value overrides the OID and
		/// the key properties, and VerifyInit requires the signature to use it.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}

			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// 0 means the salt size is read from the key's salt-size property.
		/// </summary>
		public int SaltSize
		{
			get
			{
				return FSaltSize;
			}

			set
			{
				FSaltSize = value;
			}
		}

		/// <summary>
		/// 0 means the MGF comes from the key. During verification, a key with no MGF property then
		/// falls back to MGF1.
		/// </summary>
		public int MGFAlgorithm
		{
			get
			{
				return FMGFAlgorithm;
			}

			set
			{
				FMGFAlgorithm = value;
			}
		}

		/// <summary>
		/// 0 means the trailer comes from the key. Only the value 1 is accepted by the PSS sign and
		/// verify paths.
		/// </summary>
		public int TrailerField
		{
			get
			{
				return FTrailerField;
			}

			set
			{
				FTrailerField = value;
			}
		}

		public bool AutoVerifyCreatedSignatures
		{
			get
			{
				return FAutoVerifyCreatedSignatures;
			}

			set
			{
				FAutoVerifyCreatedSignatures = value;
			}
		}

		/// <summary>
		/// Returns the shared singleton, so all instances report the same capabilities.
		/// </summary>
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Accepts every certificate identifier handled by the integer constructor, so a supported
		/// value is not rejected there.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			return
			(Alg == SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION ||
			Alg == SB_CERT_ALGORITHM_ID_RSAPSS ||
			Alg == SB_CERT_ALGORITHM_ID_RSAOAEP);
		}

		/// <summary>
		/// OID check used by the metaclass. It lists the OIDs accepted by the OID constructor
		/// except SB_OID_SHA1_RSA, which the constructor still accepts.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			return
			(SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS) ||
			SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP));
		}

		protected internal static string GetAlgorithmName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
		{
			string result = "RSA";
			return result;
		}

		protected internal static string GetAlgorithmDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
		{
			string result = "Implements base RSA encrypting and signing functionality";
			return result;
		}

		/// <summary>
		/// Metaclass for this type. It lets the provider check algorithm support and create
		/// instances without knowing the concrete class.
		/// </summary>
		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			protected internal MetaClass() : base()
			{
			}

			/// <summary>
			/// Single shared instance, created once by the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInRSAPublicKeyCrypto);
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElBuiltInRSAPublicKeyCrypto.CheckAlgorithmSupported(this, Alg);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElBuiltInRSAPublicKeyCrypto.CheckAlgorithmSupported(this, OID);
			}

			protected internal override string GetName()
			{
				return TElBuiltInRSAPublicKeyCrypto.GetAlgorithmName(this);
			}

			protected internal override string GetDescription()
			{
				return TElBuiltInRSAPublicKeyCrypto.GetAlgorithmDescription(this);
			}

			/// <summary>
			/// The factory methods forward to the matching constructors, so an unsupported OID or
			/// identifier throws here as well.
			/// </summary>
			public override object CreateInstance(byte[] OID)
			{
				return new TElBuiltInRSAPublicKeyCrypto(OID);
			}

			public override object CreateInstance(int Alg)
			{
				return new TElBuiltInRSAPublicKeyCrypto(Alg);
			}

			public override object CreateInstance()
			{
				return new TElBuiltInRSAPublicKeyCrypto();
			}
		}

	}
}
