/*
 * Reads and writes PKCS#12 containers that hold X.509 certificates, CRLs and password-protected
 * private keys. Loading runs LoadFromBuffer, then ProcessAuthenticatedSafe, then
 * ProcessSafeContents, which either parses plain bag lists or first decrypts them through
 * ProcessEncryptedSafeBags; ProcessSafeBag then hands each bag to the certificate, CRL, key or
 * shrouded-key handler. After that an optional HMAC is checked and the decoded keys are attached
 * to matching certificates. Saving runs SaveToBuffer, then SaveAuthenticatedSafe, which encodes
 * each certificate (with its key when exportable) and each CRL as a separate ContentInfo and then
 * computes the HMAC over them. Most buffer writers follow a two-call protocol: a first call with
 * an empty buffer only reports the size needed, and a second call fills the allocated buffer.
 */
using System;
using SBHashFunction;
using SBPKCS7;
using SBASN1Tree;
using SBCustomCertStorage;
using SBCryptoProv;
using SBBufferUtils;
using SBUtils;
using SBConstants;
using SBPKCS7Utils;
using SBBaseClasses;
using SBX509;
using SBPKCS5;
using SBTypes;
using SBSymmetricCrypto;
using SBStrUtils;
using SBMD;
using SBMath;
using SBPublicKeyCrypto;
using SBSHA;
using SBCRLStorage;
using SBCRL;
using SBRandom;
using SBDateUtils;
using SBASN1;

namespace SBPKCS12
{
	/// <summary>
	/// Represents a message used to exchange certificates and private keys
	/// </summary>
	public class TElPKCS12Message : TSBDisposableBase
	{
		/// <summary>
		/// Algorithm OID, parameters and expected HMAC value read from the MacData by
		/// ProcessMACData; they are only filled while loading, and the save path in this class
		/// never reads them.
		/// </summary>
		internal byte[] FDigestAlgorithm;
		internal byte[] FDigestAlgorithmParams;
		internal byte[] FDigest;
		/// <summary>
		/// Parallel lists filled together by ProcessKeyBag and ProcessShroudedKeyBag: entry i of
		/// FPrivateKeys, FPrivateKeyParams and FPrivateKeyAlgorithms describes the same key, so any
		/// change must add or remove at the same index in all three. LoadFromBuffer clears them
		/// before parsing.
		/// </summary>
		internal SBLists.ArrayList FPrivateKeys;
		internal SBLists.ArrayList FPrivateKeyParams;
		internal SBLists.ArrayList FPrivateKeyAlgorithms;
		/// <summary>
		/// MAC salt taken from a loaded file; saving generates its own fresh 20-byte salt instead
		/// of reusing this one.
		/// </summary>
		internal byte[] FSalt;
		/// <summary>
		/// One password feeds every decryption key and MAC key while loading and every encryption
		/// key while saving; the length checks treat null and empty alike.
		/// </summary>
		internal string FPassword;
		/// <summary>
		/// Set by SaveToBuffer when the caller passes no buffer or a zero size; while it is true,
		/// the bag writers skip key derivation and encryption and only produce size estimates.
		/// </summary>
		internal bool FEstimatingSize;
		/// <summary>
		/// Iteration count for password hashing when saving. ProcessMACData overwrites it with the
		/// count found in a loaded file (or 1 when the file has none), so a load followed by a save
		/// reuses that count.
		/// </summary>
		internal int FIterations;
		internal TElMemoryCertStorage FCertificates;
		internal TElMemoryCRLStorage FCRLs;
		/// <summary>
		/// PBE algorithm ids for the three kinds of saved bags. GetOIDByPBEAlgorithm must map each
		/// to an OID or the writer fails with 7947. Any value other than 29250 must also be known
		/// to GetKeyAndIVLengths and EncryptContent.
		/// </summary>
		internal int FKeyEncryptionAlgorithm;
		internal int FCertEncryptionAlgorithm;
		internal int FCRLEncryptionAlgorithm;
		/// <summary>
		/// Counter written as the local key ID attribute. SaveToBuffer resets it, and
		/// SaveAuthenticatedSafe increments it after each certificate and each CRL, so a
		/// certificate's shrouded key bag and its cert bag carry the same ID.
		/// </summary>
		internal uint FLastKeyId;
		/// <summary>
		/// When true and the password is empty, every decrypting or MAC-checking routine tries a
		/// second key derivation in which the empty password still contributes its two-byte
		/// terminator (see DeriveKeyFromPassword).
		/// </summary>
		internal bool FUseEmptyPasswordWorkaround;
		internal TElCustomCryptoProviderManager FCryptoProviderManager;
		/// <summary>
		/// Cipher and hash handed to TElPKCS5PBE when a bag's encryption algorithm is 29250, the id
		/// labelled PBES2 in GetKeyAndIVLengths; otherwise unused.
		/// </summary>
		internal int FPBES2EncryptionAlgorithm;
		internal int FPBES2HashAlgorithm;
		/// <summary>
		/// When true, ProcessAuthenticatedSafe stops after the first ContentInfo that parses and
		/// reports 7959 instead of decoding any bag.
		/// </summary>
		internal bool FCheckFormatOnly;
		/// <summary>
		/// Parses the decoded content of the outer ContentInfo: one SEQUENCE whose elements are
		/// each a ContentInfo holding a list of bags. Each element is re-serialized, loaded as a
		/// TElPKCS7Message and handed to ProcessSafeContents; the first nonzero code stops the loop
		/// and is returned. An empty SEQUENCE yields 0 with nothing loaded. 7937 means the buffer
		/// is not exactly one ASN.1 element, and 7942 marks a malformed element or ContentInfo.
		/// </summary>
		protected internal int ProcessAuthenticatedSafe(byte[] Buffer)
		{
			int Result = default;
			TElASN1ConstrainedTag Tag, SafeBags;
			int Size;
			byte[] P = null;
			object stubVar;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!(Tag.LoadFromBuffer(Buffer)))
				{
					Result = 7937;
					return Result;
				};
				if (Tag.Count != 1)
				{
					Result = 7937;
					return Result;
				};
				// TagId 48 with IsConstrained is the SEQUENCE test that recurs throughout this
				// class, as the MacData comment below spells out.
				if (!((Tag.GetField(0).IsConstrained) && Tag.GetField(0).TagId == 48))
				{
					Result = 7942;
					return Result;
				};
				SafeBags = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(0);
				Result = 0;
				for (int i = 0, loopTo = SafeBags.Count - 1; i <= loopTo; i++)
				{
					if (!((SafeBags.GetField(i).IsConstrained) && SafeBags.GetField(i).TagId == 48))
					{
						Result = 7942;
						return Result;
					};
					// Size starts at zero so the first SaveToBuffer only reports the length
					// needed; the array is then resized, and the second call writes the element's
					// DER bytes, which TElPKCS7Message.LoadFromBuffer then parses.
					Size = 0;
					TElPKCS7Message Mes = new TElPKCS7Message();
					try
					{
						SBUtils.__Global.SetLength(ref P, Size);
						SafeBags.GetField(i).SaveToBuffer(ref P, ref Size);
						SBUtils.__Global.SetLength(ref P, Size);
						SafeBags.GetField(i).SaveToBuffer(ref P, ref Size);
						SBUtils.__Global.SetLength(ref P, Size);
						if (Mes.LoadFromBuffer(P) != 0)
						{
							Result = 7942;
							return Result;
						};
						// In format-check mode the first well-formed ContentInfo ends the loop
						// with 7959, and LoadFromBuffer returns that code as is. In this mode
						// 7959, rather than 0, is the result for input whose first ContentInfo
						// parses.
						if (FCheckFormatOnly)
						{
							Result = 7959;
						}
						else
						{
							Result = ProcessSafeContents(Mes);
						};
					}
					finally
					{
						// Each message is freed inside the loop, so only one decoded ContentInfo
						// is held at a time; whatever ProcessSafeContents extracted has already
						// gone into the key lists and storages.
						stubVar = Mes;
						SBUtils.__Global.FreeAndNil(ref stubVar);
						Mes = (TElPKCS7Message)stubVar;
					};
					if (Result != 0)
					{
						break;
					};
				};
			}
			finally
			{
				stubVar = Tag;
				SBUtils.__Global.FreeAndNil(ref stubVar);
				Tag = (TElASN1ConstrainedTag)stubVar;
				SBUtils.__Global.ReleaseArray(ref P);
			};
			return Result;
		}

		/// <summary>
		/// Verifies the MacData SEQUENCE against Buffer, the ContentInfo content that
		/// LoadFromBuffer also gave to ProcessAuthenticatedSafe. It records the algorithm, digest,
		/// salt and iteration count in the fields, derives an HMAC key of digest length with
		/// diversifier 3, and compares HMAC(Buffer) with the stored digest. Returns 0 on a match,
		/// 7943 for a malformed structure and 7953 when no key derivation reproduces the stored
		/// value.
		/// </summary>
		protected internal int ProcessMACData(TElASN1ConstrainedTag Tag, byte[] Buffer)
		{
			int Result = default;
			TElASN1ConstrainedTag DigestInfo;
			byte[] Key, Digest;
			TElHashFunction HashFunction;
			TElHMACKeyMaterial HMACKeyMaterial;
			int HashAlgorithm, DigestSize, HMACAlgorithm;
			bool[] PwdBugWorkaround = null;

			Digest = SBUtils.__Global.EmptyArray();
			Key = SBUtils.__Global.EmptyArray();
			try
			{
				/* MacData SEQUENCE contains DigestInfo, MacSalt OCTET STRING
                   and count INTEGER */
				if (Tag.TagId != 48 || Tag.Count < 2 || Tag.Count > 3)
				{
					Result = 7943;
					return Result;
				};
				/* parse DigestInfo */
				if (!((Tag.GetField(0).IsConstrained) && Tag.GetField(0).TagId == 48))
				{
					Result = 7943;
					return Result;
				};
				DigestInfo = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(0);
				if (DigestInfo.Count != 2)
				{
					Result = 7943;
					return Result;
				};
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(DigestInfo.GetField(0), ref FDigestAlgorithm, ref FDigestAlgorithmParams, false) != 0)
				{
					Result = 7943;
					return Result;
				};
				HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(FDigestAlgorithm);
				if (HashAlgorithm == 32767)
				{
					/* unknown digest algorithm: fall back to SHA-1 */
					HashAlgorithm = 28929;
				};
				// The HMAC key is as long as the digest: SHA-1's 160 bits shifted right by 3 give
				// a 20-byte key, the same length SaveMACData uses.
				DigestSize = SBUtils.__Global.GetDigestSizeBits(HashAlgorithm) >> 3;
				HMACAlgorithm = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlgorithm);
				if (!(DigestInfo.GetField(1).IsConstrained == false && DigestInfo.GetField(1).TagId == 4))
				{
					Result = 7943;
					return Result;
				};
				FDigest = ((TElASN1SimpleTag)(TElASN1CustomTag)DigestInfo.GetField(1)).Content;
				/* parse MAC salt and iteration count */
				if (!(Tag.GetField(1).IsConstrained == false && Tag.GetField(1).TagId == 4))
				{
					Result = 7943;
					return Result;
				};
				FSalt = ((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content;
				// The iteration count is optional and defaults to 1; either way the value replaces
				// FIterations, which later saves also use.
				if (Tag.Count == 3)
				{
					if (!(Tag.GetField(2).IsConstrained == false && Tag.GetField(2).TagId == 2))
					{
						Result = 7943;
						return Result;
					};
					FIterations = __Global.BufToInt(((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(2)).Content);
				}
				else
					FIterations = 1;
				/* try to derive the HMAC key */
				if ((FPassword == null ? 0 : FPassword.Length) == 0 && FUseEmptyPasswordWorkaround)
				{
					// With an empty password and the workaround on, two derivations are tried in
					// order: false (the empty password contributes nothing) and then true (it
					// contributes its terminator bytes). Otherwise only false is tried.
					SBUtils.__Global.SetLength(ref PwdBugWorkaround, 2);
					PwdBugWorkaround[0] = false;
					PwdBugWorkaround[1] = true;
				}
				else
				{
					SBUtils.__Global.SetLength(ref PwdBugWorkaround, 1);
					PwdBugWorkaround[0] = false;
				};
				// Preset failure code; only an exact length-and-content match in the loop below
				// clears it.
				Result = 7953;
				if (PwdBugWorkaround != null)
				{
					for (int i = 0; i < PwdBugWorkaround.Length; i++)
					{
						// Id 3 selects the MAC-key variant of DeriveKeyFromPassword; the cipher
						// callers pass 1 for keys and 2 for IVs.
						Key = DeriveKeyFromPassword(FPassword, FSalt, 3, HashAlgorithm, FIterations, DigestSize, PwdBugWorkaround[i]);
						HMACKeyMaterial = new TElHMACKeyMaterial(null);
						HMACKeyMaterial.Key = Key;
						HashFunction = new TElHashFunction(HMACAlgorithm, HMACKeyMaterial);
						HashFunction.Update(Buffer, 0, Buffer != null ? (Buffer.Length) : 0);
						Digest = HashFunction.Finish();
						object stubVarA3 = HashFunction;
						SBUtils.__Global.FreeAndNil(ref stubVarA3);
						HashFunction = (TElHashFunction)stubVarA3;
						object stubVarF3 = HMACKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref stubVarF3);
						HMACKeyMaterial = (TElHMACKeyMaterial)stubVarF3;
						// A digest of a different length is rejected before CompareMem looks at
						// the bytes; the first variant that matches ends the loop with 0.
						if ((Digest != null ? (Digest.Length) : 0) == (FDigest != null ? (FDigest.Length) : 0) && SBBufferUtils.__Global.CompareMem(Digest, FDigest))
						{
							Result = 0;
							break;
						};
					};
				};
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Key);
				SBUtils.__Global.ReleaseArray(ref Digest);
				SBUtils.__Global.ReleaseArray(ref PwdBugWorkaround);
			};
			return Result;
		}

		/// <summary>
		/// Parses a DER SEQUENCE of bags, either a plain ContentInfo's data or the plaintext
		/// produced by ProcessEncryptedSafeBags, and feeds each element to ProcessSafeBag. It stops
		/// at the first nonzero code and returns it. 7944 marks a buffer that is not exactly one
		/// SEQUENCE of SEQUENCEs, and an empty SEQUENCE returns 0.
		/// </summary>
		protected internal int ProcessSafeBags(byte[] P)
		{
			int Result = default;
			TElASN1ConstrainedTag TMP = TElASN1ConstrainedTag.CreateInstance();
			TElASN1ConstrainedTag SafeBags;
			try
			{
				if (!(TMP.LoadFromBuffer(P)))
				{
					Result = 7944;
					return Result;
				};
				// Exactly one top-level SEQUENCE is accepted; any extra top-level element fails
				// with 7944.
				if (TMP.Count != 1 || !TMP.GetField(0).IsConstrained || TMP.GetField(0).TagId != 48)
				{
					Result = 7944;
					return Result;
				};
				SafeBags = (TElASN1ConstrainedTag)(TElASN1CustomTag)TMP.GetField(0);
				Result = 0;
				for (int i = 0, loopTo = SafeBags.Count - 1; i <= loopTo; i++)
				{
					if (!((SafeBags.GetField(i).IsConstrained) && SafeBags.GetField(i).TagId == 48))
					{
						Result = 7944;
						return Result;
					};
					Result = ProcessSafeBag((TElASN1ConstrainedTag)(TElASN1CustomTag)SafeBags.GetField(i));
					if (Result != 0)
					{
						break;
					};
				};
			}
			finally
			{
				object stubVar = TMP;
				SBUtils.__Global.FreeAndNil(ref stubVar);
				TMP = (TElASN1ConstrainedTag)stubVar;
			};
			return Result;
		}

		/// <summary>
		/// Parses a DER PrivateKeyInfo: a SEQUENCE of version INTEGER, algorithm identifier,
		/// private key OCTET STRING and an optional fourth element that is not examined. On success
		/// the ref outputs receive the algorithm OID, the raw key octets and a copy of the
		/// algorithm parameters. Failures return 7955 when the bytes do not load as ASN.1, 7952 for
		/// a wrong shape, or the code from ProcessAlgorithmIdentifier.
		/// </summary>
		protected internal int ProcessPrivateKeyInfo(byte[] Buffer, ref byte[] Algorithm, ref byte[] PrivateKey, ref byte[] PrivateKeyParams)
		{
			int Result = default;
			TElASN1ConstrainedTag TMP, PrivateKeyInfo;
			byte[] AlgParams = null;
			/* error by default */
			Result = 7952;
			TMP = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!(TMP.LoadFromBuffer(Buffer)))
				{
					Result = 7955;
					return Result;
				};
				if (TMP.Count != 1)
				{
					return Result;
				};
				if (!((TMP.GetField(0).IsConstrained) && TMP.GetField(0).TagId == 48))
				{
					return Result;
				};
				PrivateKeyInfo = (TElASN1ConstrainedTag)(TElASN1CustomTag)TMP.GetField(0);
				if (PrivateKeyInfo.Count < 3 || PrivateKeyInfo.Count > 4)
				{
					return Result;
				};
				if (!(PrivateKeyInfo.GetField(0).IsConstrained == false && PrivateKeyInfo.GetField(0).TagId == 2))
				{
					return Result;
				};
				// The version must be encoded exactly as the single byte 0; any other content,
				// including a longer encoding of zero, is rejected with 7952.
				if (!SBBufferUtils.__Global.CompareContent(((TElASN1SimpleTag)(TElASN1CustomTag)PrivateKeyInfo.GetField(0)).Content, SBBufferUtils.__Global.GetByteArrayFromByte(0)))
				{
					return Result;
				};
				Result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PrivateKeyInfo.GetField(1), ref Algorithm, ref AlgParams, false);
				if (Result != 0)
				{
					return Result;
				};
				if (!(PrivateKeyInfo.GetField(2).IsConstrained == false && PrivateKeyInfo.GetField(2).TagId == 4))
				{
					Result = 7952;
					return Result;
				};
				// PrivateKey receives the OCTET STRING content unchanged; ComposeDSAPrivateKey may
				// later parse it as a single INTEGER.
				PrivateKey = ((TElASN1SimpleTag)(TElASN1CustomTag)PrivateKeyInfo.GetField(2)).Content;
				PrivateKeyParams = SBBufferUtils.__Global.CloneArray(AlgParams);
			}
			finally
			{
				object stubVar = TMP;
				SBUtils.__Global.FreeAndNil(ref stubVar);
				TMP = (TElASN1ConstrainedTag)stubVar;
				SBUtils.__Global.ReleaseArray(ref AlgParams);
			};
			// Reached only when the try block runs to its end; every early return above has
			// already left with its own code.
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Dispatches one decoded ContentInfo: plain data goes straight to ProcessSafeBags,
		/// encrypted data is decrypted first by ProcessEncryptedSafeBags, and any other content
		/// type yields 7944.
		/// </summary>
		protected internal int ProcessSafeContents(TElPKCS7Message Mes)
		{
			int Result = default;
			if (Mes.ContentType == TSBPKCS7ContentType.ctData)
			{
				Result = ProcessSafeBags(Mes.Data);
			}
			else if (Mes.ContentType == TSBPKCS7ContentType.ctEncryptedData)
			{
				Result = ProcessEncryptedSafeBags(Mes);
			}
			else
				Result = 7944;
			return Result;
		}

		/// <summary>
		/// Handles one bag: a SEQUENCE of type OID, a [0] wrapper and an optional attribute SET.
		/// The OID picks the handler, and each handler receives the single constructed element
		/// inside [0]. Only certificate bags receive the friendly name found here. Malformed bags
		/// return 7945, while unrecognized bag types are skipped with 0, so files that contain
		/// other bag kinds still load.
		/// </summary>
		protected internal int ProcessSafeBag(TElASN1ConstrainedTag Tag)
		{
			int Result = default;
			byte[] Oid = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag AttrSet, AttrSeq;
			string LocalName;

			if (Tag.TagId != 48)
			{
				Result = 7945;
				return Result;
			};
			if (Tag.Count < 2 || Tag.Count > 3)
			{
				Result = 7945;
				return Result;
			};
			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
			{
				Result = 7945;
				return Result;
			};
			if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 160)
			{
				Result = 7945;
				return Result;
			};
			// Bags without attributes, or without a friendly-name attribute, pass this empty name
			// on.
			LocalName = "";
			if (Tag.Count == 3)
			{
				if (Tag.GetField(2).CheckType(49, true))
				{
					AttrSet = ((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(2));
					for (int i = 0, loopTo = AttrSet.Count - 1; i <= loopTo; i++)
					{
						// An attribute qualifies only as a SEQUENCE of OID and SET whose OID
						// equals SB_OID_FRIENDLY_NAME. The loop stops at the first such attribute
						// even when its value is not a single primitive element; in that case the
						// name stays empty.
						if ((AttrSet.GetField(i).CheckType(48, true)) && ((TElASN1ConstrainedTag)(TElASN1CustomTag)AttrSet.GetField(i)).Count == 2 && ((TElASN1ConstrainedTag)(TElASN1CustomTag)AttrSet.GetField(i)).GetField(0).CheckType(6, false) && ((TElASN1ConstrainedTag)(TElASN1CustomTag)AttrSet.GetField(i)).GetField(1).CheckType(49, true) && SBBufferUtils.__Global.CompareContent(((TElASN1SimpleTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)AttrSet.GetField(i)).GetField(0)).Content, SBConstants.__Global.SB_OID_FRIENDLY_NAME))
						{
							AttrSeq = ((TElASN1ConstrainedTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)AttrSet.GetField(i)).GetField(1));
							if (AttrSeq.Count == 1 && AttrSeq.GetField(0).IsConstrained == false)
							{
								// The element's own tag is passed, so ASN1ReadString decodes the
								// value according to the string type actually stored.
								LocalName = SBASN1Tree.__Global.ASN1ReadString((TElASN1SimpleTag)(TElASN1CustomTag)AttrSeq.GetField(0), AttrSeq.GetField(0).TagId);
							};
							break;
						};
					};
				};
			};
			Oid = ((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(0)).Content;
			/* select bag type and parse it */
			if (SBBufferUtils.__Global.CompareContent(Oid, __Global.SB_OID_PKCS8_SHROUDED_KEY_BAG))
			{
				/* shrouded key bag - error if couldn't process */
				if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).Count != 1 || !((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).IsConstrained)
				{
					Result = 7945;
					return Result;
				};
				Result = ProcessShroudedKeyBag((TElASN1ConstrainedTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0));
			}
			else if (SBBufferUtils.__Global.CompareContent(Oid, __Global.SB_OID_CERT_BAG))
			{
				/* certificate bag - error if couldn't process */
				if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).Count != 1 || !((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).IsConstrained)
				{
					Result = 7945;
					return Result;
				};
				Result = ProcessCertBag((TElASN1ConstrainedTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0), LocalName);
			}
			else if (SBBufferUtils.__Global.CompareContent(Oid, __Global.SB_OID_KEY_BAG))
			{
				/* key bag - error if couldn't process */
				if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).Count != 1 || !((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).IsConstrained)
				{
					Result = 7945;
					return Result;
				};
				Result = ProcessKeyBag((TElASN1ConstrainedTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0));
			}
			else if (SBBufferUtils.__Global.CompareContent(Oid, __Global.SB_OID_CRL_BAG))
			{
				/* CRL bag - error if couldn't process */
				if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).Count != 1 || !((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).IsConstrained)
				{
					Result = 7945;
					return Result;
				};
				Result = ProcessCRLBag((TElASN1ConstrainedTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0));
			}
			else
				/* unknown bag type - skip it without reporting an error */
				Result = 0;
			return Result;
		}

		/// <summary>
		/// Decrypts an encrypted PrivateKeyInfo (a SEQUENCE of algorithm identifier and encrypted
		/// OCTET STRING) and appends the recovered key to the three key lists. PBES2 is handed to
		/// TElPKCS5PBE with the password. Every other algorithm derives key and IV with SHA-1 from
		/// the salt and count in the parameters, then calls DecryptRC4, Decrypt3DES or DecryptRC2.
		/// Codes: 7946 for bad structure, 7947 for an unknown OID, 7948 for unknown key sizes, 7949
		/// for rejected PBES2 parameters, and 7955 or a ProcessPrivateKeyInfo code when decryption
		/// or parsing fails.
		/// </summary>
		protected internal int ProcessShroudedKeyBag(TElASN1ConstrainedTag Tag)
		{
			int Result = default;
			byte[] Oid = null;
			byte[] Key = null;
			byte[] AlgorithmParams = null;
			byte[] SALT, IV;
			byte[] KeyParams = null;
			byte[] DecryptedKeyInfo = null;
			byte[] P;
			TElASN1ConstrainedTag SSDE, KeyInfo;
			int Size = 0, Iterations, AlgId, KeySize2 = 0, IVSize2 = 0, Cnt;
			bool Success;
			bool[] PwdBugWorkaround = null;
			TElPKCS5PBE PBE = null;
			object stubVar;

			IV = SBUtils.__Global.EmptyArray();
			SALT = SBUtils.__Global.EmptyArray();
			try
			{
				Result = 7946;
				if (Tag.TagId != 48)
				{
					return Result;
				};
				if (Tag.Count != 2)
				{
					return Result;
				};
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref Oid, ref AlgorithmParams, false) != 0)
				{
					return Result;
				};
				// A result of 32767, the value ProcessMACData treats as unknown, ends here with
				// 7947.
				AlgId = SBConstants.__Global.GetPBEAlgorithmByOID(Oid);
				if (AlgId == 32767)
				{
					Result = 7947;
					return Result;
				};
				// Called for PBES2 as well, so GetKeyAndIVLengths must keep its entry for 29250,
				// or PBES2 key bags would fail here with 7948.
				if (!GetKeyAndIVLengths(AlgId, ref KeySize2, ref IVSize2))
				{
					Result = 7948;
					return Result;
				};
				if (!(Tag.GetField(1).IsConstrained == false && Tag.GetField(1).TagId == 4))
				{
					return Result;
				};
				SSDE = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// For every scheme the algorithm parameters must be one SEQUENCE; for the
					// older schemes it holds the salt and iteration count read below.
					if (!(SSDE.LoadFromBuffer(AlgorithmParams)))
					{
						return Result;
					};
					if (SSDE.Count != 1)
					{
						return Result;
					};
					if (!((SSDE.GetField(0).IsConstrained) && SSDE.GetField(0).TagId == 48))
					{
						return Result;
					};
					if (AlgId == 29250)
					{
						// pkcs5PBES2
						try
						{
							PBE = new TElPKCS5PBE(Oid, AlgorithmParams);
							try
							{
								P = ((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content;
								// PBE.Decrypt gets 32 bytes of headroom and overwrites Size with
								// the plaintext length; the result is parsed after this branch, in
								// the Result == 0 block.
								Size = ((P != null) ? (P.Length) : 0) + 32;
								SBUtils.__Global.SetLength(ref DecryptedKeyInfo, Size);
								PBE.Decrypt(P, 0, P != null ? (P.Length) : 0, DecryptedKeyInfo, 0, ref Size, FPassword);
								/* decrypted, now let's parse it */
								Result = 0;
							}
							finally
							{
								stubVar = PBE;
								SBUtils.__Global.FreeAndNil(ref stubVar);
								PBE = (TElPKCS5PBE)stubVar;
							};
						}
						catch (EElPKCS5InvalidParameterError)
						{
							// Parameter and unsupported-scheme errors from TElPKCS5PBE end with
							// 7949; any other exception ends with 7955.
							Result = 7949;
							return Result;
						}
						catch (EElPKCS5UnsupportedError)
						{
							Result = 7949;
							return Result;
						}
						catch (Exception)
						{
							Result = 7955;
							return Result;
						}
					}
					else
					{
						KeyInfo = (TElASN1ConstrainedTag)(TElASN1CustomTag)SSDE.GetField(0);
						if (KeyInfo.Count != 2)
						{
							return Result;
						};
						if (KeyInfo.GetField(0).IsConstrained || KeyInfo.GetField(0).TagId != 4 || KeyInfo.GetField(1).IsConstrained || KeyInfo.GetField(1).TagId != 2)
						{
							return Result;
						};
						SALT = ((TElASN1SimpleTag)(TElASN1CustomTag)KeyInfo.GetField(0)).Content;
						Iterations = __Global.BufToInt(((TElASN1SimpleTag)(TElASN1CustomTag)KeyInfo.GetField(1)).Content);
						/* PBE decrypt key info here */
						if ((FPassword == null ? 0 : FPassword.Length) == 0 && FUseEmptyPasswordWorkaround)
						{
							SBUtils.__Global.SetLength(ref PwdBugWorkaround, 2);
							PwdBugWorkaround[0] = false;
							PwdBugWorkaround[1] = true;
						}
						else
						{
							SBUtils.__Global.SetLength(ref PwdBugWorkaround, 1);
							PwdBugWorkaround[0] = false;
						};
						Result = 7955;
						if (PwdBugWorkaround != null)
						{
							for (Cnt = 0; Cnt < PwdBugWorkaround.Length; Cnt++)
							{
								// Key and IV share salt and count but use diversifiers 1 and 2,
								// always with the SHA-1 id 28929.
								Key = DeriveKeyFromPassword(FPassword, SALT, 1, 28929, Iterations, KeySize2, PwdBugWorkaround[Cnt]);
								IV = DeriveKeyFromPassword(FPassword, SALT, 2, 28929, Iterations, IVSize2, PwdBugWorkaround[Cnt]);
								// The output buffer is sized to the ciphertext length, which is
								// enough for any plaintext of these ciphers; each decryptor
								// updates Size to the real plaintext length.
								Size = ((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content != null ? (((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content.Length) : 0;
								SBUtils.__Global.SetLength(ref DecryptedKeyInfo, Size);
								// Subtracting 29185 turns the ids into cases: 29185 and 29186
								// (RC4_128 and RC4_40) give 0 and 1, 29187 (3DES) gives 2, and
								// 29188 and 29189 (RC2_128 and RC2_40) give 3 and 4.
								switch (AlgId - 29185)
								{
									case 0:
									case 1:
										{
											Success = DecryptRC4(((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content, ref DecryptedKeyInfo, ref Size, Key);
											break;
										}

									case 2:
										{
											Success = Decrypt3DES(((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content, ref DecryptedKeyInfo, ref Size, Key, IV);
											break;
										}

									case 3:
									case 4:
										{
											Success = DecryptRC2(((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(1)).Content, ref DecryptedKeyInfo, ref Size, Key, IV);
											break;
										}

									default:
										{
											Result = 7948;
											return Result;
										}

								};
								// A failed decryption or an unparsable result falls through to the
								// next derivation variant; the first variant that yields a valid
								// PrivateKeyInfo appends the key and returns 0.
								if (Success)
								{
									/* key info decrypted, try to parse it */
									SBUtils.__Global.SetLength(ref DecryptedKeyInfo, Size);
									// Oid and Key are overwritten here, so the lists receive the
									// key's own algorithm OID and raw key octets, not the PBE OID.
									Result = ProcessPrivateKeyInfo(DecryptedKeyInfo, ref Oid, ref Key, ref KeyParams);
									if (Result == 0)
									{
										FPrivateKeys.Add(Key);
										FPrivateKeyParams.Add(KeyParams);
										FPrivateKeyAlgorithms.Add(Oid);
										return Result;
									};
								};
							};
						};
					};
					// Only the PBES2 branch reaches this point with Result 0, because the loop
					// above returns on success and otherwise leaves a nonzero code.
					if (Result == 0)
					{
						SBUtils.__Global.SetLength(ref DecryptedKeyInfo, Size);
						Result = ProcessPrivateKeyInfo(DecryptedKeyInfo, ref Oid, ref Key, ref KeyParams);
						if (Result == 0)
						{
							FPrivateKeys.Add(Key);
							FPrivateKeyParams.Add(KeyParams);
							FPrivateKeyAlgorithms.Add(Oid);
						};
					};
				}
				finally
				{
					stubVar = SSDE;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					SSDE = (TElASN1ConstrainedTag)stubVar;
				};
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Oid);
				SBUtils.__Global.ReleaseArray(ref Key);
				SBUtils.__Global.ReleaseArray(ref AlgorithmParams);
				SBUtils.__Global.ReleaseArray(ref SALT);
				SBUtils.__Global.ReleaseArray(ref IV);
				SBUtils.__Global.ReleaseArray(ref KeyParams);
				SBUtils.__Global.ReleaseArray(ref DecryptedKeyInfo);
				SBUtils.__Global.ReleaseArray(ref PwdBugWorkaround);
			};
			return Result;
		}

		/// <summary>
		/// Accepts a CertBag SEQUENCE made of the X.509 certificate type OID and a [0] wrapper
		/// around one OCTET STRING holding the DER certificate. The certificate is loaded with the
		/// message's provider manager and the given friendly name and added to FCertificates. Other
		/// certificate types return 7951 and malformed bags 7950.
		/// </summary>
		protected internal int ProcessCertBag(TElASN1ConstrainedTag Tag, string FriendlyName)
		{
			int Result = default;
			TElX509Certificate Certificate;

			Result = 7950;
			if (!(Tag.TagId == 48 && Tag.Count == 2))
			{
				return Result;
			};
			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
			{
				return Result;
			};
			if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 160)
			{
				return Result;
			};
			if (!SBBufferUtils.__Global.CompareContent(((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(0)).Content, __Global.SB_OID_CERT_TYPE_X509))
			{
				Result = 7951;
				return Result;
			};
			if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).Count != 1)
			{
				return Result;
			};
			if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).IsConstrained || ((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).TagId != 4)
			{
				return Result;
			};
			Certificate = new TElX509Certificate(null);
			Certificate.CryptoProviderManager = FCryptoProviderManager;
			Certificate.LoadFromBuffer(((TElASN1SimpleTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Content);
			Certificate.FriendlyName = FriendlyName;
			FCertificates.Add(Certificate, true);
			object stubVarC = Certificate;
			SBUtils.__Global.FreeAndNil(ref stubVarC);
			Certificate = (TElX509Certificate)stubVarC;
			Result = 0;
			return Result;
		}

		/// <summary>
		/// An unencrypted key bag holds a PrivateKeyInfo directly. The already parsed tag is
		/// serialized back to DER (size query, then write) so the same ProcessPrivateKeyInfo used
		/// for shrouded keys can parse it. On success the key, its parameters and its algorithm OID
		/// are appended together to the three parallel lists.
		/// </summary>
		protected internal int ProcessKeyBag(TElASN1ConstrainedTag Tag)
		{
			int Result = default;
			int Size;
			byte[] P = null;
			byte[] Algorithm = null, Key = null, Params = null;
			try
			{
				Size = 0;
				Tag.SaveToBuffer(ref P, ref Size);
				SBUtils.__Global.SetLength(ref P, Size);
				Tag.SaveToBuffer(ref P, ref Size);
				SBUtils.__Global.SetLength(ref P, Size);
				Result = ProcessPrivateKeyInfo(P, ref Algorithm, ref Key, ref Params);
				if (Result == 0)
				{
					FPrivateKeys.Add(Key);
					FPrivateKeyParams.Add(Params);
					FPrivateKeyAlgorithms.Add(Algorithm);
				};
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref Algorithm);
				SBUtils.__Global.ReleaseArray(ref Key);
				SBUtils.__Global.ReleaseArray(ref Params);
			};
			return Result;
		}

		/// <summary>
		/// Accepts a CRLBag SEQUENCE made of the X.509 CRL type OID and a [0] wrapper around one
		/// OCTET STRING, and adds the CRL to FCRLs when it parses. Malformed bags return 7957 and
		/// other CRL types 7958. A CRL whose content fails to load is dropped, and the method still
		/// returns 0.
		/// </summary>
		protected internal int ProcessCRLBag(TElASN1ConstrainedTag Tag)
		{
			int Result = default;
			TElCertificateRevocationList Crl;
			byte[] Buffer = SBUtils.__Global.EmptyArray();
			Result = 7957;
			if (!Tag.CheckType(48, true))
			{
				return Result;
			};
			if (Tag.Count != 2)
			{
				return Result;
			};
			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
			{
				return Result;
			};
			if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 160)
			{
				return Result;
			};
			if (!SBBufferUtils.__Global.CompareContent(((TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(0)).Content, __Global.SB_OID_CRL_TYPE_X509))
			{
				Result = 7958;
				return Result;
			};
			if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).Count != 1)
			{
				return Result;
			};
			if (((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).IsConstrained || ((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0).TagId != 4)
			{
				return Result;
			};
			Buffer = ((TElASN1SimpleTag)(TElASN1CustomTag)((TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Content;
			Crl = new TElCertificateRevocationList(null);
			try
			{
				if (Crl.LoadFromBuffer(Buffer, 0, Buffer != null ? (Buffer.Length) : 0) == 0)
				{
					FCRLs.Add(Crl);
				};
			}
			finally
			{
				object stubVarD = Crl;
				SBUtils.__Global.FreeAndNil(ref stubVarD);
				Crl = (TElCertificateRevocationList)stubVarD;
			};
			Result = 0;
			return Result;
		}

		/// <summary>
		/// Decrypts an EncryptedData ContentInfo whose plaintext is a SEQUENCE of bags and passes
		/// that plaintext to ProcessSafeBags. PBES2 goes through TElPKCS5PBE. The older schemes
		/// derive key and IV from the salt and count in the parameters and try each password
		/// variant until one decrypts to output starting with the SEQUENCE tag. 7947, 7948 and 7949
		/// are returned directly; every later failure, including errors inside the decrypted bags,
		/// becomes 7955.
		/// </summary>
		protected internal int ProcessEncryptedSafeBags(TElPKCS7Message Tag)
		{
			int Result = default;
			int Algorithm, IterationCount = 0, Cnt;
			byte[] SALT, Key, IV;
			byte[] DecryptedData = null;
			byte[] P;
			int Size = 0, KeySize2 = 0, IVSize2 = 0;
			bool Success;
			bool[] PwdBugWorkaround = null;
			TElPKCS5PBE PBE = null;
			IV = SBUtils.__Global.EmptyArray();
			SALT = SBUtils.__Global.EmptyArray();
			Key = SBUtils.__Global.EmptyArray();
			try
			{
				Algorithm = SBConstants.__Global.GetPBEAlgorithmByOID(Tag.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm);
				if (Algorithm == 32767)
				{
					Result = 7947;
					return Result;
				};
				if (Algorithm == 29250)
				{
					// pkcs5PBES2
					try
					{
						PBE = new TElPKCS5PBE(Tag.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm, Tag.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams);
						try
						{
							P = Tag.EncryptedData.EncryptedContent.EncryptedContent;
							Size = ((P != null) ? (P.Length) : 0) + 32;
							SBUtils.__Global.SetLength(ref DecryptedData, Size);
							PBE.Decrypt(P, 0, P != null ? (P.Length) : 0, DecryptedData, 0, ref Size, FPassword);
							/* decrypted, now let's parse it */
							Result = 0;
						}
						finally
						{
							object stubVarD = PBE;
							SBUtils.__Global.FreeAndNil(ref stubVarD);
							PBE = (TElPKCS5PBE)stubVarD;
						};
					}
					catch (EElPKCS5InvalidParameterError)
					{
						Result = 7949;
						return Result;
					}
					catch (EElPKCS5UnsupportedError)
					{
						Result = 7949;
						return Result;
					}
					catch (Exception)
					{
						Result = 7955;
						return Result;
					}
				}
				else
				{
					if (!__Global.ProcessPBEAlgorithmParams(Tag.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams, ref SALT, ref IterationCount))
					{
						Result = 7949;
						return Result;
					};
					if (!GetKeyAndIVLengths(Algorithm, ref KeySize2, ref IVSize2))
					{
						Result = 7948;
						return Result;
					};
					/* PBE decrypt safe bags here */
					if ((FPassword == null ? 0 : FPassword.Length) == 0 && FUseEmptyPasswordWorkaround)
					{
						SBUtils.__Global.SetLength(ref PwdBugWorkaround, 2);
						PwdBugWorkaround[0] = false;
						PwdBugWorkaround[1] = true;
					}
					else
					{
						SBUtils.__Global.SetLength(ref PwdBugWorkaround, 1);
						PwdBugWorkaround[0] = false;
					};
					Result = 7955;
					if (PwdBugWorkaround != null)
					{
						for (Cnt = 0; Cnt < PwdBugWorkaround.Length; Cnt++)
						{
							Key = DeriveKeyFromPassword(FPassword, SALT, 1, 28929, IterationCount, KeySize2, PwdBugWorkaround[Cnt]);
							IV = DeriveKeyFromPassword(FPassword, SALT, 2, 28929, IterationCount, IVSize2, PwdBugWorkaround[Cnt]);
							Size = Tag.EncryptedData.EncryptedContent.EncryptedContent != null ? (Tag.EncryptedData.EncryptedContent.EncryptedContent.Length) : 0;
							SBUtils.__Global.SetLength(ref DecryptedData, Size);
							switch (Algorithm)
							{
								case 29187:
									{
										Success = Decrypt3DES(Tag.EncryptedData.EncryptedContent.EncryptedContent, ref DecryptedData, ref Size, Key, IV);
										break;
									}

								case 29188:
								case 29189:
									{
										Success = DecryptRC2(Tag.EncryptedData.EncryptedContent.EncryptedContent, ref DecryptedData, ref Size, Key, IV);
										break;
									}

								case 29185:
								case 29186:
									{
										Success = DecryptRC4(Tag.EncryptedData.EncryptedContent.EncryptedContent, ref DecryptedData, ref Size, Key);
										break;
									}

								default:
									{
										Success = false;
										break;
									}

							};
							// RC4 has no padding that could fail, so a wrong key still decrypts.
							// Requiring the first plaintext byte to be 48, the SEQUENCE tag,
							// rejects such output so the next derivation variant can be tried.
							// Empty plaintext passes this test.
							if (Success && Size > 0 && DecryptedData[0] != 48)
							{
								Success = false;
							};
							if (Success)
							{
								Result = 0;
								break;
							};
						};
					};
				};
				// On both paths Size now holds the plaintext length, so the buffer is trimmed to
				// it before parsing.
				if (Result == 0)
				{
					SBUtils.__Global.SetLength(ref DecryptedData, Size);
					Result = ProcessSafeBags(DecryptedData);
				};
				if (Result != 0)
				{
					Result = 7955;
				};
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref SALT);
				SBUtils.__Global.ReleaseArray(ref Key);
				SBUtils.__Global.ReleaseArray(ref IV);
				SBUtils.__Global.ReleaseArray(ref DecryptedData);
				SBUtils.__Global.ReleaseArray(ref PwdBugWorkaround);
			};
			return Result;
		}

		/// <summary>
		/// Decrypts InBuffer with RC2 in CBC mode, removing PKCS#5 padding, into OutBuffer, and
		/// sets OutSize to the plaintext length. Returns true only when Decrypt completes. An
		/// exception gives false unless DefaultExceptionHandler asks for it to be rethrown.
		/// </summary>
		protected internal bool DecryptRC2(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
		{
			bool Result = false;
			TElRC2SymmetricCrypto CryptoContext;
			TElSymmetricKeyMaterial KeyMaterial;

			CryptoContext = new TElRC2SymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
			KeyMaterial = new TElSymmetricKeyMaterial(null);
			try
			{
				CryptoContext.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				KeyMaterial.Key = Key;
				KeyMaterial.IV = IV;
				CryptoContext.KeyMaterial = KeyMaterial;
				CryptoContext.Decrypt(InBuffer, 0, InBuffer != null ? (InBuffer.Length) : 0, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception e)
			{
				// A wrong key can make the padding check in Decrypt throw; returning false here is
				// what lets the callers move on to the next password variant.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
			}
			object stubVarA = CryptoContext;
			SBUtils.__Global.FreeAndNil(ref stubVarA);
			CryptoContext = (TElRC2SymmetricCrypto)stubVarA;
			object stubVarE = KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref stubVarE);
			KeyMaterial = (TElSymmetricKeyMaterial)stubVarE;
			return Result;
		}

		/// <summary>
		/// Same contract as DecryptRC2, but with 3DES in CBC mode and PKCS#5 padding; Key must be
		/// 24 bytes and IV 8 bytes, as GetKeyAndIVLengths gives for 29187.
		/// </summary>
		protected internal bool Decrypt3DES(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key, byte[] IV)
		{
			bool Result = false;
			TEl3DESSymmetricCrypto CryptoContext;
			TElSymmetricKeyMaterial KeyMaterial;

			CryptoContext = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
			KeyMaterial = new TElSymmetricKeyMaterial(null);
			try
			{
				CryptoContext.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				KeyMaterial.Key = Key;
				KeyMaterial.IV = IV;
				CryptoContext.KeyMaterial = KeyMaterial;
				CryptoContext.Decrypt(InBuffer, 0, InBuffer != null ? (InBuffer.Length) : 0, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
			}
			object stubVarA = CryptoContext;
			SBUtils.__Global.FreeAndNil(ref stubVarA);
			CryptoContext = (TEl3DESSymmetricCrypto)stubVarA;
			object stubVarE = KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref stubVarE);
			KeyMaterial = (TElSymmetricKeyMaterial)stubVarE;
			return Result;
		}

		/// <summary>
		/// Same contract as DecryptRC2 for the RC4 stream cipher: there is no IV and no padding, so
		/// the plaintext is as long as the ciphertext and the decryption itself cannot show a wrong
		/// key; the callers inspect the plaintext instead.
		/// </summary>
		protected internal bool DecryptRC4(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			bool Result = false;
			TElRC4SymmetricCrypto CryptoContext;
			TElSymmetricKeyMaterial KeyMaterial;

			CryptoContext = new TElRC4SymmetricCrypto(TSBSymmetricCryptoMode.cmDefault, null);
			KeyMaterial = new TElSymmetricKeyMaterial(null);
			try
			{
				CryptoContext.Padding = TSBSymmetricCipherPadding.cpNone;
				KeyMaterial.Key = Key;
				CryptoContext.KeyMaterial = KeyMaterial;
				CryptoContext.Decrypt(InBuffer, 0, InBuffer != null ? (InBuffer.Length) : 0, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
			}
			object stubVarA = CryptoContext;
			SBUtils.__Global.FreeAndNil(ref stubVarA);
			CryptoContext = (TElRC4SymmetricCrypto)stubVarA;
			object stubVarE = KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref stubVarE);
			KeyMaterial = (TElSymmetricKeyMaterial)stubVarE;
			return Result;
		}

		/// <summary>
		/// Encrypts InBuffer with the cipher chosen by Algorithm, using the same ids as
		/// GetKeyAndIVLengths. The IV length is used as the block size. Padding always adds at
		/// least one byte, so a block cipher needs (Size / BlockSize + 1) * BlockSize bytes: 30
		/// bytes with an 8-byte IV need 32, and 32 bytes need 40. When OutSize is too small, it is
		/// set to that figure and false is returned; unknown ids also return false.
		/// </summary>
		protected internal bool EncryptContent(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, int Algorithm, byte[] Key, byte[] IV)
		{
			bool Result = false;
			int Size, BlockSize;
			TElSymmetricCrypto CryptoContext;
			TElSymmetricKeyMaterial KeyMaterial;

			Size = InBuffer != null ? (InBuffer.Length) : 0;
			BlockSize = IV != null ? (IV.Length) : 0;

			if (BlockSize != 0 && OutSize < (Size / BlockSize + 1) * BlockSize)
			{
				OutSize = (Size / BlockSize + 1) * BlockSize;
				Result = false;
				return Result;
			};
			// An empty IV, as for RC4, needs only as many output bytes as there are input bytes.
			if (BlockSize == 0 && OutSize < Size)
			{
				OutSize = Size;
				Result = false;
				return Result;
			};
			switch (Algorithm)
			{
				case 29187:
					{
						CryptoContext = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
						break;
					}

				case 29188:
				case 29189:
					{
						CryptoContext = new TElRC2SymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
						break;
					}

				case 29185:
				case 29186:
					{
						CryptoContext = new TElRC4SymmetricCrypto(TSBSymmetricCryptoMode.cmDefault, null);
						break;
					}

				default:
					{
						Result = false;
						return Result;
					}

			};
			KeyMaterial = new TElSymmetricKeyMaterial(null);
			try
			{
				KeyMaterial.Key = Key;
				KeyMaterial.IV = IV;
				CryptoContext.KeyMaterial = KeyMaterial;
				CryptoContext.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				CryptoContext.Encrypt(InBuffer, 0, Size, ref OutBuffer, 0, ref OutSize);
				Result = true;
			}
			catch (Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					throw;
				else
					Result = false;
			}
			object stubVar52 = CryptoContext;
			SBUtils.__Global.FreeAndNil(ref stubVar52);
			CryptoContext = (TElSymmetricCrypto)stubVar52;
			object stubVar66 = KeyMaterial;
			SBUtils.__Global.FreeAndNil(ref stubVar66);
			KeyMaterial = (TElSymmetricKeyMaterial)stubVar66;
			return Result;
		}

		/// <summary>
		/// Maps a PBE algorithm id to the key and IV byte lengths used by DeriveKeyFromPassword and
		/// the ciphers. For any other id it returns false and leaves the outputs untouched. Readers
		/// use this to reject unsupported schemes with 7948; writers call it only for non-PBES2
		/// algorithms.
		/// </summary>
		protected internal bool GetKeyAndIVLengths(int AlgId, ref int KeyLen, ref int IVLen)
		{
			bool Result = true;
			switch (AlgId)
			{
				case 29187:
					{
						/* PBE3_DES */
						KeyLen = 24;
						IVLen = 8;
						break;
					}

				case 29185:
					{
						/* RC4_128 */
						KeyLen = 16;
						IVLen = 0;
						break;
					}

				case 29186:
					{
						/* RC4_40 */
						KeyLen = 5;
						IVLen = 0;
						break;
					}

				case 29188:
					{
						/* RC2_128 */
						KeyLen = 16;
						IVLen = 8;
						break;
					}

				case 29189:
					{
						/* RC2_40 */
						KeyLen = 5;
						IVLen = 8;
						break;
					}

				case 29250:
					{
						/* PBES2 */
						KeyLen = 16;
						IVLen = 16;
						break;
					}

				default:
					{
						Result = false;
						break;
					}

			};
			return Result;
		}

		/// <summary>
		/// Produces Size bytes of key material from Password and Salt. The password becomes
		/// big-endian UTF-16 plus a two-byte terminator, and salt and password are each repeated to
		/// a multiple of the block length. Each round hashes the diversifier block D followed by
		/// that material Iters times and appends HashSize bytes to the result. Between rounds,
		/// every block of the material is replaced by (block + B + 1) reduced modulo v1, where B is
		/// the hash repeated to the block length. An unknown hash id, 32767, returns an empty
		/// array.
		/// </summary>
		protected internal byte[] DeriveKeyFromPassword(string Password, byte[] Salt, byte Id, int HashAlgorithm, int Iters, int Size, bool UseEmptyPassBugWorkaround = false)
		{
			byte[] Result = null;
			byte[] A = null, B = null, C = null, D = null, I = null, P = null, Hash = null;
			byte[] Key;
			int I1, I2, Len, Rounds, TotalKeyLen, HashSize;
			TMessageDigest160 Digest160;
			TMessageDigest128 Digest128;
			Key = SBUtils.__Global.EmptyArray();
			try
			{
				/* password to big-endian wide string */
				P = SBStrUtils.__Global.UnicodeChangeEndianness(SBStrUtils.__Global.StrToWideStr(Password));
				/* append null character */
				int l = (P != null ? (P.Length) : 0);
				SBUtils.__Global.SetLength(ref P, l + 2);
				P[l + 0] = 0;
				P[l + 0 + 1] = 0;

				/* determine internal block size */
				if (SBUtils.__Global.GetDigestSizeBits(HashAlgorithm) <= 256)
				{
					// The block length follows the digest size: digests of up to 256 bits, such as
					// SHA-1 and MD5, use 64 bytes, and larger digests use 128.
					TotalKeyLen = 64;
				}
				else
				{
					TotalKeyLen = 128;
				};
				/* determine hash size */
				if (HashAlgorithm == 28929)
				{
					/* SHA-1 */
					HashSize = 20;
				}
				else if (HashAlgorithm == 28930)
				{
					/* MD5 */
					HashSize = 16;
				}
				else if (HashAlgorithm != 32767)
				{
					HashSize = SBUtils.__Global.GetDigestSizeBits(HashAlgorithm) >> 3;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Result, 0);
					return Result;
				};
				/* form the diversifier array 'Id' of appropriate length */
				SBUtils.__Global.SetLength(ref D, TotalKeyLen);
				// D is the byte Id repeated over one block; the callers in this class pass 1 for
				// cipher keys, 2 for IVs and 3 for MAC keys.
				if (D != null)
					for (int i = 0; i < D.Length; i++)
						D[i] = Id;
				/* form 'I' array by concatenating copies of 'Salt' ... */
				I1 = (Salt != null ? (Salt.Length) : 0) / TotalKeyLen;
				if (((Salt != null ? (Salt.Length) : 0) % TotalKeyLen) != 0)
					I1++;
				I1 = I1 * TotalKeyLen;
				if ((Salt != null ? (Salt.Length) : 0) > 0)
				{
					SBUtils.__Global.SetLength(ref I, I1);
					for (int i = 0; i < I1; i += (Salt != null ? (Salt.Length) : 0))
					{
						if (I1 - i >= (Salt != null ? (Salt.Length) : 0))
							SBBufferUtils.__Global.SBMove(Salt, 0, I, i, Salt != null ? (Salt.Length) : 0);
						else
							SBBufferUtils.__Global.SBMove(Salt, 0, I, i, I1 - i);
					};
				}
				else
					I = SBUtils.__Global.EmptyArray();
				/* ... and the password array of the required length */
				I2 = (P != null ? (P.Length) : 0) / TotalKeyLen;
				// The password part is built the same way: "ab" becomes 4 bytes plus the
				// terminator, 6 bytes, repeated ten times and then 4 more bytes to fill 64. An
				// empty password is left out entirely unless the workaround flag is set; in that
				// case its 2-byte terminator is repeated 32 times.
				if (((P != null ? (P.Length) : 0) % TotalKeyLen) != 0)
					I2++;
				I2 = I2 * TotalKeyLen;
				if ((Password != null ? Password.Length : 0) > 0 || UseEmptyPassBugWorkaround && (P != null ? (P.Length) : 0) > 0)
				{
					SBUtils.__Global.SetLength(ref C, I2);
					for (int i = 0; i < I2; i += (P != null ? (P.Length) : 0))
					{
						if (I2 - i >= (P != null ? (P.Length) : 0))
							SBBufferUtils.__Global.SBMove(P, 0, C, i, P != null ? (P.Length) : 0);
						else
							SBBufferUtils.__Global.SBMove(P, 0, C, i, I2 - i);
					};
				}
				else
					C = SBUtils.__Global.EmptyArray();
				/* concatenate salt and password parts */
				Key = SBBufferUtils.__Global.SBConcatArrays(I, C);
				/* establish number of hashing cycles required */
				Rounds = Size / HashSize;
				// Rounds is Size divided by HashSize, rounded up: a 24-byte 3DES key from SHA-1
				// needs 2 rounds, 40 bytes, which are trimmed to 24 at the end.
				if (Size % HashSize != 0)
					Rounds++;
				SBUtils.__Global.SetLength(ref Result, 0);
				TLInt r;
				SBMath.__Global.LCreate(out r);
				TLInt s;
				SBMath.__Global.LCreate(out s);
				TLInt t;
				SBMath.__Global.LCreate(out t);
				TLInt u;
				SBMath.__Global.LCreate(out u);
				TLInt v1;
				SBMath.__Global.LCreate(out v1);
				u.Digits[0] = 1; v1.Digits[0] = 1; // LCreate gives 0: u = 1 and v1 = 2^(8*TotalKeyLen) for I_j = (I_j + B + 1) mod 2^v
				SBMath.__Global.LShiftLeft(ref v1, (uint)(TotalKeyLen >> 2));

				for (int i = 1; i <= Rounds; i++)
				{
					// Every round hashes D followed by the current material; the previous round
					// has already altered Key, which is what makes each round's hash differ.
					B = SBBufferUtils.__Global.SBConcatArrays(D, Key);
					if (HashAlgorithm == 28929)
					{
						Digest160 = CalculateHashSHA1(B, B != null ? (B.Length) : 0, Iters);
						Hash = SBBufferUtils.__Global.DigestToByteArray160(Digest160);
					}
					else if (HashAlgorithm == 28930)
					{
						Digest128 = CalculateHashMD5(B, B != null ? (B.Length) : 0, Iters);
						Hash = SBBufferUtils.__Global.DigestToByteArray128(Digest128);
					}
					else if (HashAlgorithm != 32767)
					{
						Hash = CalculateHashOth(HashAlgorithm, B, B != null ? (B.Length) : 0, Iters);
					}
					else
						Hash = null;
					// B becomes the hash repeated to the block length: for SHA-1 with 64-byte
					// blocks, three full 20-byte copies followed by 4 bytes of a fourth.
					SBUtils.__Global.SetLength(ref B, TotalKeyLen);
					for (int k = 0; k <= TotalKeyLen / HashSize - 1; k++)
					{
						SBBufferUtils.__Global.SBMove(Hash, 0, B, k * HashSize, HashSize);
					};
					SBBufferUtils.__Global.SBMove(Hash, 0, B, TotalKeyLen / HashSize * HashSize, TotalKeyLen % HashSize);
					// Blocks is the number of block-length pieces in the material minus one, so
					// every piece of salt and password gets updated; with 64 bytes of salt and 64
					// of password the loop runs for k = 0 and k = 1.
					int Blocks = ((I != null ? (I.Length) : 0) + (C != null ? (C.Length) : 0)) / TotalKeyLen - 1;
					for (int k = 0; k <= Blocks; k++)
					{
						SBUtils.__Global.SetLength(ref A, TotalKeyLen);
						SBBufferUtils.__Global.SBMove(Key, k * TotalKeyLen, A, 0, TotalKeyLen);
						// Each piece is read as a big integer, B and 1 are added, and the sum is
						// reduced modulo v1 so any carry beyond the block is dropped; the result
						// is then written back into the same place.
						SBMath.__Global.PointerToLInt(ref r, A, TotalKeyLen);
						SBMath.__Global.PointerToLInt(ref s, B, B != null ? (B.Length) : 0);
						SBMath.__Global.LAdd(r, s, ref t);
						SBMath.__Global.LAdd(t, u, ref r);
						SBMath.__Global.LModEx(r, v1, ref s);
						Len = TotalKeyLen;
						SBMath.__Global.LIntToPointer(s, ref A, ref Len);
						SBBufferUtils.__Global.SBMove(A, 0, Key, k * TotalKeyLen, Len);
					};
					Len = Result != null ? (Result.Length) : 0;
					SBUtils.__Global.SetLength(ref Result, Len + HashSize);
					SBBufferUtils.__Global.SBMove(Hash, 0, Result, Len, HashSize);
				};
				// The concatenated hashes are trimmed to exactly Size bytes; a Size of 0 gives
				// zero rounds and an empty result.
				SBUtils.__Global.SetLength(ref Result, Size);
				SBMath.__Global.LDestroy(ref r);
				SBMath.__Global.LDestroy(ref s);
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v1);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref A);
				SBUtils.__Global.ReleaseArray(ref B);
				SBUtils.__Global.ReleaseArray(ref C);
				SBUtils.__Global.ReleaseArray(ref D);
				SBUtils.__Global.ReleaseArray(ref I);
				SBUtils.__Global.ReleaseArray(ref Key);
				SBUtils.__Global.ReleaseArray(ref P);
				SBUtils.__Global.ReleaseArray(ref Hash);
			};
			return Result;
		}

		/// <summary>
		/// Applies SHA-1 Iterations times: once to the first Size bytes of Buffer, then repeatedly
		/// to the previous 20-byte digest. Values of 1 or less still hash once, and 3 gives
		/// SHA1(SHA1(SHA1(Buffer))).
		/// </summary>
		protected internal TMessageDigest160 CalculateHashSHA1(byte[] Buffer, int Size, int Iterations)
		{
			TMessageDigest160 Result = default;
			int I;
			byte[] Temp;
			Temp = SBBufferUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(Buffer, (uint)Size));
			for (I = 0; I <= Iterations - 2; I++)
			{
				Temp = SBBufferUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(Temp, 20));
			};
			SBBufferUtils.__Global.ByteArrayToDigest160(Temp, 0, ref Result);
			SBUtils.__Global.ReleaseArray(ref Temp);
			return Result;
		}

		/// <summary>
		/// The same iteration rule as CalculateHashSHA1, but with MD5 and a 16-byte digest fed back
		/// each time.
		/// </summary>
		protected internal TMessageDigest128 CalculateHashMD5(byte[] Buffer, int Size, int Iterations)
		{
			TMessageDigest128 Result = default;
			int I;
			byte[] Temp;
			Temp = SBBufferUtils.__Global.DigestToByteArray128(SBMD.__Global.HashMD5(Buffer, (uint)Size));
			for (I = 0; I <= Iterations - 2; I++)
			{
				Temp = SBBufferUtils.__Global.DigestToByteArray128(SBMD.__Global.HashMD5(Temp, 16));
			};
			SBBufferUtils.__Global.ByteArrayToDigest128(Temp, 0, ref Result);
			SBUtils.__Global.ReleaseArray(ref Temp);
			return Result;
		}

		/// <summary>
		/// The same iteration rule for any other hash through TElHashFunction.Hash; each pass feeds
		/// back whatever length the previous call returned.
		/// </summary>
		protected internal byte[] CalculateHashOth(int HashAlg, byte[] Buffer, int Size, int Iterations)
		{
			byte[] Result = null;
			int I;
			byte[] Temp;
			Temp = TElHashFunction.Hash(HashAlg, Buffer, 0, Size);
			for (I = 0; I <= Iterations - 2; I++)
			{
				Temp = TElHashFunction.Hash(HashAlg, Temp, 0, Temp != null ? (Temp.Length) : 0);
			};
			Result = Temp;
			return Result;
		}

		/// <summary>
		/// Fills Tag with a data ContentInfo whose OCTET STRING holds a SEQUENCE of separately
		/// encoded ContentInfos: for each certificate a shrouded key bag when its key can be
		/// exported, followed by its cert bag, and then one per CRL. The same encoded SEQUENCE is
		/// what SaveMACData authenticates into MAC and what ProcessMACData checks on load. The
		/// first nonzero code from a bag writer is returned.
		/// </summary>
		protected internal int SaveAuthenticatedSafe(TElASN1ConstrainedTag Tag, TElASN1ConstrainedTag MAC)
		{
			int Result = default;
			TElASN1SimpleTag A;
			TElASN1SimpleTag B;
			TElASN1ConstrainedTag SafeBags, SafeBag;
			int U;
			byte[] Temp = null, Temp2 = null;
			try
			{
				Tag.TagId = 48;
				A = (TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(false));
				A.TagId = 6;
				A.Content = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
				SafeBags = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(true));
				SafeBags.TagId = 160;
				// A now refers to the OCTET STRING that receives the encoded bag list after all
				// bags are written; the loops use B, so this reference is kept until then.
				A = (TElASN1SimpleTag)(TElASN1CustomTag)SafeBags.GetField(SafeBags.AddField(false));
				A.TagId = 4;
				SafeBag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SafeBag.TagId = 48;
					for (int i = 0, loopTo = FCertificates.Count - 1; i <= loopTo; i++)
					{
						// A key is written only when it exists, is extractable and the
						// certificate's PublicKeyAlgorithm is not 6; the cert bag below is written
						// in every case.
						if (FCertificates[i].PrivateKeyExists && FCertificates[i].PrivateKeyExtractable && FCertificates[i].PublicKeyAlgorithm != 6)
						{
							// Two calls per bag: the first, with an empty buffer, makes the writer
							// estimate the size without encrypting; the second encrypts into a
							// buffer of that size, and the final SetLength drops the unused part
							// of the estimate.
							U = 0;
							SBUtils.__Global.SetLength(ref Temp2, U);
							SaveShroudedKeyBag(ref Temp2, ref U, FCertificates[i]);
							SBUtils.__Global.SetLength(ref Temp2, U);
							Result = SaveShroudedKeyBag(ref Temp2, ref U, FCertificates[i]);
							if (Result != 0)
							{
								return Result;
							};
							SBUtils.__Global.SetLength(ref Temp2, U);
							B = (TElASN1SimpleTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(false));
							// The content is already a complete encoded ContentInfo, so
							// WriteHeader is turned off and the bytes become an element of the
							// SEQUENCE as they are.
							B.WriteHeader = false;
							B.Content = SBBufferUtils.__Global.CloneArray(Temp2);
						};
						U = 0;
						SBUtils.__Global.SetLength(ref Temp2, U);
						SaveCertBag(FCertificates[i].CertificateBinary, ref Temp2, ref U);
						SBUtils.__Global.SetLength(ref Temp2, U);
						Result = SaveCertBag(FCertificates[i].CertificateBinary, ref Temp2, ref U);
						if (Result != 0)
						{
							return Result;
						};
						SBUtils.__Global.SetLength(ref Temp2, U);
						B = (TElASN1SimpleTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(false));
						B.WriteHeader = false;
						B.Content = SBBufferUtils.__Global.CloneArray(Temp2);
						// Incremented only after the cert bag, so a certificate's key bag and cert
						// bag share one ID and the next certificate gets a new one; CRLs also use
						// up an ID.
						FLastKeyId = FLastKeyId + 1;
					};
					for (int i = 0, loopTo1 = FCRLs.Count - 1; i <= loopTo1; i++)
					{
						U = 0;
						// The CRL is serialized with the same size-query-then-write pattern before
						// SaveCRLBag wraps it.
						FCRLs[i].SaveToBuffer(ref Temp, ref U);
						SBUtils.__Global.SetLength(ref Temp, U);
						FCRLs[i].SaveToBuffer(ref Temp, ref U);
						SBUtils.__Global.SetLength(ref Temp, U);
						U = 0;
						SBUtils.__Global.SetLength(ref Temp2, U);
						SaveCRLBag(Temp, ref Temp2, ref U);
						SBUtils.__Global.SetLength(ref Temp2, U);
						Result = SaveCRLBag(Temp, ref Temp2, ref U);
						if (Result != 0)
						{
							return Result;
						};
						SBUtils.__Global.SetLength(ref Temp2, U);
						B = (TElASN1SimpleTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(false));
						B.WriteHeader = false;
						B.Content = SBBufferUtils.__Global.CloneArray(Temp2);
						FLastKeyId = FLastKeyId + 1;
					};
					U = 0;
					SBUtils.__Global.SetLength(ref Temp2, U);
					SafeBag.SaveToBuffer(ref Temp2, ref U);
					SBUtils.__Global.SetLength(ref Temp2, U);
					SafeBag.SaveToBuffer(ref Temp2, ref U);
					SBUtils.__Global.SetLength(ref Temp2, U);
				}
				finally
				{
					object stubVar = SafeBag;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					SafeBag = (TElASN1ConstrainedTag)stubVar;
				};
				// The same bytes go into the ContentInfo and into the HMAC; any change to the
				// encoded list after this point would make MAC verification fail on load.
				A.Content = SBBufferUtils.__Global.CloneArray(Temp2);
				SaveMACData(Temp2, MAC);
				Result = 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Temp, ref Temp2);
			};
			return Result;
		}

		/// <summary>
		/// Encodes Cert's private key as a PrivateKeyInfo with a local key ID attribute, encrypts
		/// it with FKeyEncryptionAlgorithm, wraps it in a shrouded key bag carrying the same
		/// attribute, and writes that bag list as a data ContentInfo into OutBuffer. With an empty
		/// buffer or during estimation, only sizes are computed: the ciphertext field is an
		/// unfilled buffer of the expected length. Returns 7947 for an algorithm without an OID,
		/// 7948 for unknown key sizes or encryption errors, and 7951 for DH keys.
		/// </summary>
		protected internal int SaveShroudedKeyBag(ref byte[] OutBuffer, ref int OutSize, TElX509Certificate Cert)
		{
			int Result = default;
			TElPKCS7Message OuterMes;
			byte[] OID = null, EncryptedPKInfo = null, Buffer = null;
			byte[] RandomData, Key, IV;
			int KeyLen = 0, IVLen = 0, Size, Cnt;
			TElASN1ConstrainedTag Tag, SafeBag, Wrapper, Shrouded, AlgorithmTag, PrivateKeyInfo, PKInfo;
			TElASN1SimpleTag A;
			TElPKCS7Attributes Attrs;
			bool RawOutput;
			TElPKCS5PBE PBE = null;
			object stubVar;
			IV = SBUtils.__Global.EmptyArray();
			Key = SBUtils.__Global.EmptyArray();
			RandomData = SBUtils.__Global.EmptyArray();
			try
			{
				// RawOutput marks a size-query call: no buffer, an empty buffer, or a
				// whole-message estimate in progress.
				RawOutput = OutBuffer == null || (OutBuffer != null ? (OutBuffer.Length) : 0) == 0 || FEstimatingSize;
				OID = SBConstants.__Global.GetOIDByPBEAlgorithm(FKeyEncryptionAlgorithm);
				if ((OID != null ? (OID.Length) : 0) == 0)
				{
					Result = 7947;
					return Result;
				};
				Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Tag.TagId = 48;
					SafeBag = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(true));
					SafeBag.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(false));
					A.TagId = 6;
					A.Content = (byte[])__Global.SB_OID_PKCS8_SHROUDED_KEY_BAG;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(true));
					Wrapper.TagId = 160;
					Shrouded = (TElASN1ConstrainedTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(true));
					Shrouded.TagId = 48;
					AlgorithmTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(true));
					AlgorithmTag.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)AlgorithmTag.GetField(AlgorithmTag.AddField(false));
					A.TagId = 6;
					A.Content = OID;
					AlgorithmTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)AlgorithmTag.GetField(AlgorithmTag.AddField(true));
					// An 8-byte random salt is written into the algorithm parameters and reused
					// for key and IV derivation, so the reader recovers the same key from the
					// file.
					SBUtils.__Global.SetLength(ref RandomData, 8);
					SBRandom.__Global.SBRndGenerate(RandomData, 0, RandomData != null ? (RandomData.Length) : 0);
					if (FKeyEncryptionAlgorithm == 29250)
					{
						PBE = new TElPKCS5PBE(FPBES2EncryptionAlgorithm, FPBES2HashAlgorithm, true);
						__Global.SavePBEAlgorithmParams(RandomData, FIterations, AlgorithmTag, PBE);
					}
					else
						__Global.SavePBEAlgorithmParams(RandomData, FIterations, AlgorithmTag, null);
					// PBES2 takes its sizes from TElPKCS5PBE, so only the other schemes need
					// GetKeyAndIVLengths.
					if (FKeyEncryptionAlgorithm != 29250 && !GetKeyAndIVLengths(FKeyEncryptionAlgorithm, ref KeyLen, ref IVLen))
					{
						Result = 7948;
						return Result;
					};
					if (FKeyEncryptionAlgorithm != 29250 && !RawOutput)
					{
						Key = DeriveKeyFromPassword(FPassword, RandomData, 1, 28929, FIterations, KeyLen, false);
						IV = DeriveKeyFromPassword(FPassword, RandomData, 2, 28929, FIterations, IVLen, false);
					};
					PrivateKeyInfo = TElASN1ConstrainedTag.CreateInstance();
					PrivateKeyInfo.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)PrivateKeyInfo.GetField(PrivateKeyInfo.AddField(false));
					A.TagId = 2;
					A.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
					PKInfo = (TElASN1ConstrainedTag)(TElASN1CustomTag)PrivateKeyInfo.GetField(PrivateKeyInfo.AddField(true));
					PKInfo.TagId = 48;
					Cert.PublicKeyAlgorithmIdentifier.SaveToTag(PKInfo);
					// TElDSAKeyMaterial contributes only its X value as an encoded INTEGER. Other
					// key types store their SaveSecret output, with ASN1Encode and PEMEncode
					// turned off first for TElEdDSAKeyMaterial and TElMLDSAKeyMaterial.
					if (Cert.KeyMaterial is TElDSAKeyMaterial)
					{
						Buffer = SBASN1.__Global.WriteInteger((Cert.KeyMaterial as TElDSAKeyMaterial).X, 2);
					}
					else
					{
						if (Cert.KeyMaterial is TElDHKeyMaterial)
						{
							/* DH key is unsupported */
							Result = 7951;
							return Result;
						};
						if (Cert.KeyMaterial is TElEdDSAKeyMaterial)
						{
							(Cert.KeyMaterial as TElEdDSAKeyMaterial).ASN1Encode = false;
							(Cert.KeyMaterial as TElEdDSAKeyMaterial).PEMEncode = false;
						};
						if (Cert.KeyMaterial is TElMLDSAKeyMaterial)
						{
							(Cert.KeyMaterial as TElMLDSAKeyMaterial).ASN1Encode = false;
							(Cert.KeyMaterial as TElMLDSAKeyMaterial).PEMEncode = false;
						};
						// SaveSecret follows the size-query pattern: with Cnt 0 it reports the
						// length, and the second call writes the bytes.
						Cnt = 0;
						Cert.KeyMaterial.SaveSecret(ref Buffer, 0, ref Cnt);
						SBUtils.__Global.SetLength(ref Buffer, Cnt);
						Cert.KeyMaterial.SaveSecret(ref Buffer, 0, ref Cnt);
						SBUtils.__Global.SetLength(ref Buffer, Cnt);
					};
					A = (TElASN1SimpleTag)(TElASN1CustomTag)PrivateKeyInfo.GetField(PrivateKeyInfo.AddField(false));
					A.TagId = 4;
					A.Content = SBBufferUtils.__Global.CloneArray(Buffer);
					PKInfo = (TElASN1ConstrainedTag)(TElASN1CustomTag)PrivateKeyInfo.GetField(PrivateKeyInfo.AddField(true));
					Attrs = new TElPKCS7Attributes();
					try
					{
						Attrs.Count = 1;
						Attrs[0] = (byte[])__Global.SB_OID_LOCAL_KEY_ID;
						// The local key ID is FLastKeyId as four big-endian bytes behind a fixed
						// two-byte prefix; SaveCertBag builds the same value, which is how a key
						// is paired with its certificate.
						Buffer = SBBufferUtils.__Global.GetByteArrayFromDWordBE(FLastKeyId);
						Attrs.get_Values(0).Add(SBBufferUtils.__Global.SBConcatArrays(SBUtils.__Global.BytesOfString("\x04\x04"), Buffer));
						SBPKCS7Utils.__Global.SaveAttributes(PKInfo, Attrs, 49);
						PKInfo.TagId = 160 /*IMPLICIT context-specific tag id*/;
						/* now encrypt the private key info */
						Size = 0;
						SBUtils.__Global.SetLength(ref Buffer, Size);
						PrivateKeyInfo.SaveToBuffer(ref Buffer, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						PrivateKeyInfo.SaveToBuffer(ref Buffer, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						// Output room: PBES2 gets 32 bytes of headroom, and the other schemes get
						// one IV length extra, which always covers the padding block that
						// EncryptContent requires.
						if (FKeyEncryptionAlgorithm == 29250)
						{
							// PKCS#5 v. 2.0 encrypting
							Size = (Buffer != null ? (Buffer.Length) : 0) + 32;
							SBUtils.__Global.SetLength(ref EncryptedPKInfo, Size);
						}
						else
						{
							SBUtils.__Global.SetLength(ref EncryptedPKInfo, Size + IVLen);
							Size = EncryptedPKInfo != null ? (EncryptedPKInfo.Length) : 0;
						};
						/* if we are estimating output size then skip the encryption step */
						if (!RawOutput)
						{
							if (FKeyEncryptionAlgorithm == 29250)
							{
								// PKCS#5 v. 2.0 encryption
								try
								{
									PBE.Encrypt(Buffer, 0, Buffer != null ? (Buffer.Length) : 0, EncryptedPKInfo, 0, ref Size, FPassword);
								}
								catch (Exception)
								{
									Result = 7948;
									return Result;
								}
							}
							else if (!EncryptContent(Buffer, ref EncryptedPKInfo, ref Size, FKeyEncryptionAlgorithm, Key, IV))
							{
								Result = 7948 /* encryption error */;
								return Result;
							};
						};
						// Size is now the real ciphertext length after encryption, or the
						// allocated length when only estimating.
						SBUtils.__Global.SetLength(ref EncryptedPKInfo, Size);
						A = (TElASN1SimpleTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(false));
						A.TagId = 4;
						A.Content = SBBufferUtils.__Global.CloneArray(EncryptedPKInfo);
						// The attributes are written a second time, as the bag's own attribute SET
						// outside the encrypted PrivateKeyInfo.
						Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(true));
						SBPKCS7Utils.__Global.SaveAttributes(Wrapper, Attrs, 49);
					}
					finally
					{
						stubVar = Attrs;
						SBUtils.__Global.FreeAndNil(ref stubVar);
						Attrs = (TElPKCS7Attributes)stubVar;
					};
					Size = 0;
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Tag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					Tag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
				}
				finally
				{
					stubVar = PBE;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					PBE = (TElPKCS5PBE)stubVar;
					stubVar = Tag;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					Tag = (TElASN1ConstrainedTag)stubVar;
				};
				OuterMes = new TElPKCS7Message();
				try
				{
					OuterMes.ContentType = TSBPKCS7ContentType.ctData;
					// The encoded bag list becomes a plain data ContentInfo with definite lengths;
					// only the PrivateKeyInfo inside it is encrypted.
					OuterMes.Data = Buffer;
					OuterMes.UseUndefSize = false;
					if (!(OuterMes.SaveToBuffer(ref OutBuffer, ref OutSize)))
					{
						Result = 7948;
					}
					else
						Result = 0;
				}
				finally
				{
					stubVar = OuterMes;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					OuterMes = (TElPKCS7Message)stubVar;
				};
				if (RawOutput)
				{
					/* reserve for the outer tags and lengths */
					OutSize = OutSize + 64;
				};
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref OID, ref EncryptedPKInfo, ref RandomData, ref Key, ref IV, ref Buffer);
			};
			return Result;
		}

		/// <summary>
		/// Wraps a DER certificate in a cert bag with the local key ID attribute, encrypts the bag
		/// list with FCertEncryptionAlgorithm and writes it into OutBuffer as an EncryptedData
		/// ContentInfo. As in SaveShroudedKeyBag, a size-query call copies no certificate bytes,
		/// derives no key, encrypts nothing and adds 64 to OutSize. Returns 7947 for an algorithm
		/// without an OID and 7948 for key-size or encryption failures.
		/// </summary>
		protected internal int SaveCertBag(byte[] CertBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int Result = default;
			byte[] Encrypted = null, Options = null, LocalKeyId = null;
			byte[] OID = null;
			byte[] Key, IV, Salt;
			byte[] Buffer = null;
			TElPKCS7Message OuterMes;
			TElASN1ConstrainedTag SafeBag, SafeBagAttr, EncryptedSafeBag, Wrapper, Shrouded;
			TElASN1SimpleTag A;
			int KeyLen = 0;
			int IVLen = 0;
			int Size;
			TElPKCS7Attributes Attrs;
			bool RawOutput;
			TElPKCS5PBE PBE = null;
			object stubVar;
			Key = SBUtils.__Global.EmptyArray();
			IV = SBUtils.__Global.EmptyArray();
			Salt = SBUtils.__Global.EmptyArray();
			try
			{
				RawOutput = OutBuffer == null || (OutBuffer != null ? (OutBuffer.Length) : 0) == 0 || FEstimatingSize;
				OID = SBConstants.__Global.GetOIDByPBEAlgorithm(FCertEncryptionAlgorithm);
				if ((OID != null ? (OID.Length) : 0) == 0)
				{
					Result = 7947;
					return Result;
				};
				SafeBag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SafeBag.TagId = 48;
					Shrouded = (TElASN1ConstrainedTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(true));
					Shrouded.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(false));
					A.TagId = 6;
					A.Content = (byte[])__Global.SB_OID_CERT_BAG;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(true));
					Wrapper.TagId = 160;
					SafeBagAttr = (TElASN1ConstrainedTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(true));
					Attrs = new TElPKCS7Attributes();
					try
					{
						Attrs.Count = 1;
						Attrs[0] = (byte[])__Global.SB_OID_LOCAL_KEY_ID;
						// This is the same value as in the matching shrouded key bag, since
						// FLastKeyId advances only after both bags are written.
						LocalKeyId = SBBufferUtils.__Global.GetByteArrayFromDWordBE(FLastKeyId);
						Attrs.get_Values(0).Add((byte[])((TByteArrayConst)"\x04\x04" + LocalKeyId));
						SBPKCS7Utils.__Global.SaveAttributes(SafeBagAttr, Attrs, 49);
					}
					finally
					{
						stubVar = Attrs;
						SBUtils.__Global.FreeAndNil(ref stubVar);
						Attrs = (TElPKCS7Attributes)stubVar;
					};
					SafeBagAttr.TagId = 49;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(true));
					Wrapper.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(false));
					A.TagId = 6;
					A.Content = (byte[])__Global.SB_OID_CERT_TYPE_X509;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(true));
					Wrapper.TagId = 160;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(false));
					A.TagId = 4;
					// LocalKeyId is reused to hold the certificate copy; during a size query it
					// takes only the certificate's length, which is all the estimate needs.
					SBUtils.__Global.SetLength(ref LocalKeyId, CertBuffer != null ? (CertBuffer.Length) : 0);
					if (!RawOutput)
					{
						SBBufferUtils.__Global.SBMove(CertBuffer, 0, LocalKeyId, 0, CertBuffer != null ? (CertBuffer.Length) : 0);
					};
					A.Content = SBBufferUtils.__Global.CloneArray(LocalKeyId);
					Size = 0;
					SBUtils.__Global.SetLength(ref Buffer, Size);
					SafeBag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					SafeBag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
				}
				finally
				{
					stubVar = SafeBag;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					SafeBag = (TElASN1ConstrainedTag)stubVar;
				};
				EncryptedSafeBag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// An 8-byte random salt and the iteration count are written into the algorithm
					// parameters, which are then encoded into Options with the usual two-pass
					// SaveToBuffer.
					SBUtils.__Global.SetLength(ref Salt, 8);
					SBRandom.__Global.SBRndGenerate(Salt, 0, Salt != null ? (Salt.Length) : 0);
					if (FCertEncryptionAlgorithm == 29250)
					{
						PBE = new TElPKCS5PBE(FPBES2EncryptionAlgorithm, FPBES2HashAlgorithm, true);
						__Global.SavePBEAlgorithmParams(Salt, FIterations, EncryptedSafeBag, PBE);
					}
					else
						__Global.SavePBEAlgorithmParams(Salt, FIterations, EncryptedSafeBag, null);
					Size = 0;
					SBUtils.__Global.SetLength(ref Options, Size);
					EncryptedSafeBag.SaveToBuffer(ref Options, ref Size);
					SBUtils.__Global.SetLength(ref Options, Size);
					EncryptedSafeBag.SaveToBuffer(ref Options, ref Size);
					SBUtils.__Global.SetLength(ref Options, Size);
				}
				finally
				{
					stubVar = EncryptedSafeBag;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					EncryptedSafeBag = (TElASN1ConstrainedTag)stubVar;
				};
				if (FCertEncryptionAlgorithm != 29250)
				{
					/* derive the cipher secret key from password */
					if (!GetKeyAndIVLengths(FCertEncryptionAlgorithm, ref KeyLen, ref IVLen))
					{
						Result = 7948;
						return Result;
					};
					if (!RawOutput)
					{
						Key = DeriveKeyFromPassword(FPassword, Salt, 1, 28929, FIterations, KeyLen, false);
						IV = DeriveKeyFromPassword(FPassword, Salt, 2, 28929, FIterations, IVLen, false);
					};
					/* encryption */
					Size = (Buffer != null ? (Buffer.Length) : 0) + IVLen;
					// One IV length on top of the plaintext covers the padding EncryptContent
					// demands; the PBES2 branch reserves 32 bytes instead.
					SBUtils.__Global.SetLength(ref Encrypted, Size);
					if (!RawOutput && !EncryptContent(Buffer, ref Encrypted, ref Size, FCertEncryptionAlgorithm, Key, IV))
					{
						Result = 7948;
						return Result;
					};
				}
				else
				{
					try
					{
						Size = (Buffer != null ? (Buffer.Length) : 0) + 32;
						SBUtils.__Global.SetLength(ref Encrypted, Size);

						if (!RawOutput)
							PBE.Encrypt(Buffer, 0, Buffer != null ? (Buffer.Length) : 0, Encrypted, 0, ref Size, FPassword);
					}
					catch (Exception)
					{
						Result = 7948;
						return Result;
					}
				};
				SBUtils.__Global.SetLength(ref Encrypted, Size);
				OuterMes = new TElPKCS7Message();
				try
				{
					// ProcessEncryptedSafeBags later reads the algorithm, parameters and
					// ciphertext back from these same EncryptedContent properties.
					OuterMes.ContentType = TSBPKCS7ContentType.ctEncryptedData;
					OuterMes.EncryptedData.EncryptedContent.ContentType = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
					OuterMes.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm = OID;
					OuterMes.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = Options;
					OuterMes.EncryptedData.EncryptedContent.EncryptedContent = Encrypted;
					OuterMes.EncryptedData.EncryptedContent.UseImplicitContentEncoding = true;
					OuterMes.UseUndefSize = false;
					if (!(OuterMes.SaveToBuffer(ref OutBuffer, ref OutSize)))
					{
						Result = 7948;
					}
					else
						Result = 0;
				}
				finally
				{
					stubVar = OuterMes;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					OuterMes = (TElPKCS7Message)stubVar;
				};
				if (RawOutput)
				{
					/* reserve for the outer tags and lengths */
					OutSize = OutSize + 64;
				};
			}
			finally
			{
				stubVar = PBE;
				SBUtils.__Global.FreeAndNil(ref stubVar);
				PBE = (TElPKCS5PBE)stubVar;
				SBUtils.__Global.ReleaseArrays(ref OID, ref Salt, ref Options, ref Buffer, ref Encrypted);
			};
			return Result;
		}

		/// <summary>
		/// Mirrors SaveCertBag for a DER CRL: the CRL bag uses the X.509 CRL type OID, is encrypted
		/// with FCRLEncryptionAlgorithm and is written as an EncryptedData ContentInfo. It carries
		/// no attribute SET, so a CRL is not tied to a key ID even though SaveAuthenticatedSafe
		/// advances the counter for it.
		/// </summary>
		protected internal int SaveCRLBag(byte[] CRLBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int Result = default;
			byte[] Encrypted = null, Options = null, LocalKeyId = null;
			byte[] OID = null;
			byte[] Key, IV;
			byte[] Salt = null;
			byte[] Buffer = null;
			TElPKCS7Message OuterMes;
			TElASN1ConstrainedTag SafeBag, Tag, Wrapper, Shrouded;
			TElASN1SimpleTag A;
			int Size, KeyLen = 0, IVLen = 0;
			bool RawOutput;
			TElPKCS5PBE PBE = null;
			object stubVar;
			Key = SBUtils.__Global.EmptyArray();
			IV = SBUtils.__Global.EmptyArray();
			try
			{
				RawOutput = OutBuffer == null || (OutBuffer != null ? (OutBuffer.Length) : 0) == 0 || FEstimatingSize;
				OID = SBConstants.__Global.GetOIDByPBEAlgorithm(FCRLEncryptionAlgorithm);
				if ((OID != null ? (OID.Length) : 0) == 0)
				{
					Result = 7947;
					return Result;
				};
				SafeBag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SafeBag.TagId = 48;
					Shrouded = (TElASN1ConstrainedTag)(TElASN1CustomTag)SafeBag.GetField(SafeBag.AddField(true));
					Shrouded.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(false));
					A.TagId = 6;
					A.Content = (byte[])__Global.SB_OID_CRL_BAG;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)Shrouded.GetField(Shrouded.AddField(true));
					Wrapper.TagId = 160;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(true));
					Wrapper.TagId = 48;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(false));
					A.TagId = 6;
					A.Content = (byte[])__Global.SB_OID_CRL_TYPE_X509;
					Wrapper = (TElASN1ConstrainedTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(true));
					Wrapper.TagId = 160;
					A = (TElASN1SimpleTag)(TElASN1CustomTag)Wrapper.GetField(Wrapper.AddField(false));
					A.TagId = 4;
					SBUtils.__Global.SetLength(ref LocalKeyId, CRLBuffer != null ? (CRLBuffer.Length) : 0);
					if (!RawOutput)
					{
						SBBufferUtils.__Global.SBMove(CRLBuffer, 0, LocalKeyId, 0, CRLBuffer != null ? (CRLBuffer.Length) : 0);
					};
					A.Content = SBBufferUtils.__Global.CloneArray(LocalKeyId);
					Size = 0;
					SBUtils.__Global.SetLength(ref Buffer, Size);
					SafeBag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
					SafeBag.SaveToBuffer(ref Buffer, ref Size);
					SBUtils.__Global.SetLength(ref Buffer, Size);
				}
				finally
				{
					stubVar = SafeBag;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					SafeBag = (TElASN1ConstrainedTag)stubVar;
				};
				Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					SBUtils.__Global.SetLength(ref Salt, 8);
					SBRandom.__Global.SBRndGenerate(Salt, 0, Salt != null ? (Salt.Length) : 0);
					if (FCRLEncryptionAlgorithm == 29250)
					{
						PBE = new TElPKCS5PBE(FPBES2EncryptionAlgorithm, FPBES2HashAlgorithm, true);
						__Global.SavePBEAlgorithmParams(Salt, FIterations, Tag, PBE);
					}
					else
						__Global.SavePBEAlgorithmParams(Salt, FIterations, Tag, null);
					Size = 0;
					SBUtils.__Global.SetLength(ref Options, Size);
					Tag.SaveToBuffer(ref Options, ref Size);
					SBUtils.__Global.SetLength(ref Options, Size);
					Tag.SaveToBuffer(ref Options, ref Size);
					SBUtils.__Global.SetLength(ref Options, Size);
				}
				finally
				{
					stubVar = Tag;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					Tag = (TElASN1ConstrainedTag)stubVar;
				};
				/* derive the cipher secret key from password */
				if (FCRLEncryptionAlgorithm != 29250 && !GetKeyAndIVLengths(FCRLEncryptionAlgorithm, ref KeyLen, ref IVLen))
				{
					Result = 7948;
					return Result;
				};
				if (FCRLEncryptionAlgorithm != 29250 && !RawOutput)
				{
					Key = DeriveKeyFromPassword(FPassword, Salt, 1, 28929, FIterations, KeyLen, false);
					IV = DeriveKeyFromPassword(FPassword, Salt, 2, 28929, FIterations, IVLen, false);
				};
				if (FCRLEncryptionAlgorithm == 29250)
				{
					Size = (Buffer != null ? (Buffer.Length) : 0) + 32;
					SBUtils.__Global.SetLength(ref Encrypted, Size);
				}
				else
				{
					Size = (Buffer != null ? (Buffer.Length) : 0) + IVLen;
					SBUtils.__Global.SetLength(ref Encrypted, Size);
				};
				/* encryption */
				if (!RawOutput)
				{
					if (FCRLEncryptionAlgorithm == 29250)
					{
						try
						{
							PBE.Encrypt(Buffer, 0, Buffer != null ? (Buffer.Length) : 0, Encrypted, 0, ref Size, FPassword);
						}
						catch (Exception)
						{
							Result = 7948;
							return Result;
						}
					}
					else if (!EncryptContent(Buffer, ref Encrypted, ref Size, FCRLEncryptionAlgorithm, Key, IV))
					{
						Result = 7948;
						return Result;
					};
					// Trimmed only after real encryption; during a size query Encrypted keeps its
					// allocated length.
					SBUtils.__Global.SetLength(ref Encrypted, Size);
				};
				OuterMes = new TElPKCS7Message();
				try
				{
					OuterMes.ContentType = TSBPKCS7ContentType.ctEncryptedData;
					OuterMes.EncryptedData.EncryptedContent.ContentType = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;
					OuterMes.EncryptedData.EncryptedContent.ContentEncryptionAlgorithm = OID;
					OuterMes.EncryptedData.EncryptedContent.ContentEncryptionAlgorithmParams = Options;
					OuterMes.EncryptedData.EncryptedContent.EncryptedContent = Encrypted;
					OuterMes.EncryptedData.EncryptedContent.UseImplicitContentEncoding = true;
					OuterMes.UseUndefSize = false;
					if (!(OuterMes.SaveToBuffer(ref OutBuffer, ref OutSize)))
					{
						Result = 7948;
					}
					else
						Result = 0;
				}
				finally
				{
					stubVar = OuterMes;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					OuterMes = (TElPKCS7Message)stubVar;
				};
				if (RawOutput)
					/* reserve for the outer tags and lengths */
					OutSize = OutSize + 64;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref OID, ref Salt, ref Options, ref Buffer, ref Encrypted);
			};
			return Result;
		}

		/// <summary>
		/// Builds MacData into Tag: a DigestInfo naming SHA-1, a fresh 20-byte random salt and the
		/// iteration count, plus the HMAC of Buffer under a 20-byte key derived with diversifier 3.
		/// Saving never uses the empty-password variant, so a file written with an empty password
		/// verifies under the first variant ProcessMACData tries.
		/// </summary>
		protected internal int SaveMACData(byte[] Buffer, TElASN1ConstrainedTag Tag)
		{
			int Result = default;
			TElASN1ConstrainedTag DigestInfo, AlgorithmTag;
			TElASN1SimpleTag DigestTag, A;
			byte[] Salt = null, Key = null, Digest = null, Params = null;
			TElHMACKeyMaterial HMACKeyMaterial;
			TElHashFunction HashFunction;
			try
			{
				Tag.TagId = 48;
				DigestInfo = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(true));
				DigestInfo.TagId = 48;
				AlgorithmTag = (TElASN1ConstrainedTag)(TElASN1CustomTag)DigestInfo.GetField(DigestInfo.AddField(true));
				AlgorithmTag.TagId = 48;
				SBUtils.__Global.SetLength(ref Params, 0);
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgorithmTag, (byte[])SBConstants.__Global.SB_OID_SHA1, Params, 0, true);
				DigestTag = (TElASN1SimpleTag)(TElASN1CustomTag)DigestInfo.GetField(DigestInfo.AddField(false));
				DigestTag.TagId = 4;
				SBUtils.__Global.SetLength(ref Salt, 20);
				SBRandom.__Global.SBRndGenerate(Salt, 0, Salt != null ? (Salt.Length) : 0);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(false));
				A.TagId = 4;
				A.Content = SBBufferUtils.__Global.CloneArray(Salt);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(false));
				A.TagId = 2;
				A.Content = __Global.IntToBuf(FIterations);
				Key = DeriveKeyFromPassword(FPassword, Salt, 3, 28929, FIterations, 20, false);
				HMACKeyMaterial = new TElHMACKeyMaterial(null);
				HMACKeyMaterial.Key = Key;
				HashFunction = new TElHashFunction(29441, HMACKeyMaterial);
				HashFunction.Update(Buffer, 0, Buffer != null ? (Buffer.Length) : 0);
				Digest = HashFunction.Finish();
				object stubVara1 = HashFunction;
				SBUtils.__Global.FreeAndNil(ref stubVara1);
				HashFunction = (TElHashFunction)stubVara1;
				object stubVara5 = HMACKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref stubVara5);
				HMACKeyMaterial = (TElHMACKeyMaterial)stubVara5;
				DigestTag.Content = SBBufferUtils.__Global.CloneArray(Digest);
				Result = 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Salt, ref Key, ref Digest, ref Params);
			};
			return Result;
		}

		/// <summary>
		/// Builds a full DSA private key SEQUENCE of 0, p, q, g, y and x from X, an encoded INTEGER
		/// taken from a key bag, and from the parameters that Certificate provides when its
		/// PublicKeyAlgorithm is 4. Returns false when the algorithm differs, X is not a single
		/// INTEGER or any parameter is empty; otherwise it returns the result of SaveToBuffer.
		/// LoadFromBuffer therefore calls it once to learn OutSize and again to fill the buffer.
		/// </summary>
		protected internal bool ComposeDSAPrivateKey(byte[] X, TElX509Certificate Certificate, ref byte[] OutBuffer, ref int OutSize)
		{
			byte[] XValue = null;
			TElASN1ConstrainedTag DSAPrivateKey, TempKey;
			TElASN1SimpleTag A;
			byte[] P = null, Q = null, G = null, Y = null;
			int PSize, QSize, GSize, YSize;
			bool Result = false;
			if (Certificate.PublicKeyAlgorithm != 4)
			{
				return Result;
			};
			try
			{
				TempKey = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					TempKey.LoadFromBuffer(X);
					if (!(TempKey.Count == 1 && TempKey.GetField(0).IsConstrained == false && TempKey.GetField(0).TagId == 2))
					{
						return Result;
					};
					XValue = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)(TElASN1CustomTag)TempKey.GetField(0)).Content);
				}
				finally
				{
					object stubVar = TempKey;
					SBUtils.__Global.FreeAndNil(ref stubVar);
					TempKey = (TElASN1ConstrainedTag)stubVar;
				};
				// GetDSSParams follows the size-query pattern: zero sizes report the lengths, and
				// the second call fills arrays of those lengths.
				PSize = 0;
				QSize = 0;
				GSize = 0;
				YSize = 0;
				SBUtils.__Global.SetLength(ref P, PSize);
				SBUtils.__Global.SetLength(ref Q, QSize);
				SBUtils.__Global.SetLength(ref G, GSize);
				SBUtils.__Global.SetLength(ref Y, YSize);
				Certificate.GetDSSParams(ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize);
				if (PSize <= 0 || QSize <= 0 || GSize <= 0 || YSize <= 0)
				{
					return Result;
				};
				SBUtils.__Global.SetLength(ref P, PSize);
				SBUtils.__Global.SetLength(ref Q, QSize);
				SBUtils.__Global.SetLength(ref G, GSize);
				SBUtils.__Global.SetLength(ref Y, YSize);
				Certificate.GetDSSParams(ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize);
				SBUtils.__Global.SetLength(ref P, PSize);
				SBUtils.__Global.SetLength(ref Q, QSize);
				SBUtils.__Global.SetLength(ref G, GSize);
				SBUtils.__Global.SetLength(ref Y, YSize);
				DSAPrivateKey = TElASN1ConstrainedTag.CreateInstance();
				DSAPrivateKey.TagId = 48;
				A = (TElASN1SimpleTag)(TElASN1CustomTag)DSAPrivateKey.GetField(DSAPrivateKey.AddField(false));
				A.TagId = 2;
				A.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)DSAPrivateKey.GetField(DSAPrivateKey.AddField(false));
				A.TagId = 2;
				// A leading byte with its top bit set would make the INTEGER negative, so one zero
				// byte is inserted in front: 9A 3F becomes 00 9A 3F, while 7F 01 stays as it is.
				if ((P[0] & 0x80) == 0x80)
				{
					SBUtils.__Global.SetLength(ref P, (P != null ? (P.Length) : 0) + 1);
					SBBufferUtils.__Global.SBMove(P, 0, P, 1, (P != null ? (P.Length) : 0) - 1);
					P[0] = 0;
				};
				A.Content = SBBufferUtils.__Global.CloneArray(P);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)DSAPrivateKey.GetField(DSAPrivateKey.AddField(false));
				A.TagId = 2;
				if ((Q[0] & 0x80) == 0x80)
				{
					SBUtils.__Global.SetLength(ref Q, (Q != null ? (Q.Length) : 0) + 1);
					SBBufferUtils.__Global.SBMove(Q, 0, Q, 1, (Q != null ? (Q.Length) : 0) - 1);
					Q[0] = 0;
				};
				A.Content = SBBufferUtils.__Global.CloneArray(Q);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)DSAPrivateKey.GetField(DSAPrivateKey.AddField(false));
				A.TagId = 2;
				if ((G[0] & 0x80) == 0x80)
				{
					SBUtils.__Global.SetLength(ref G, (G != null ? (G.Length) : 0) + 1);
					SBBufferUtils.__Global.SBMove(G, 0, G, 1, (G != null ? (G.Length) : 0) - 1);
					G[0] = 0;
				};
				A.Content = SBBufferUtils.__Global.CloneArray(G);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)DSAPrivateKey.GetField(DSAPrivateKey.AddField(false));
				A.TagId = 2;
				if ((Y[0] & 0x80) == 0x80)
				{
					SBUtils.__Global.SetLength(ref Y, (Y != null ? (Y.Length) : 0) + 1);
					SBBufferUtils.__Global.SBMove(Y, 0, Y, 1, (Y != null ? (Y.Length) : 0) - 1);
					Y[0] = 0;
				};
				A.Content = SBBufferUtils.__Global.CloneArray(Y);
				A = (TElASN1SimpleTag)(TElASN1CustomTag)DSAPrivateKey.GetField(DSAPrivateKey.AddField(false));
				A.TagId = 2;
				if ((XValue[0] & 0x80) == 0x80)
				{
					SBUtils.__Global.SetLength(ref XValue, (XValue != null ? (XValue.Length) : 0) + 1);
					SBBufferUtils.__Global.SBMove(XValue, 0, XValue, 1, (XValue != null ? (XValue.Length) : 0) - 1);
					XValue[0] = 0;
				};
				A.Content = SBBufferUtils.__Global.CloneArray(XValue);
				Result = DSAPrivateKey.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref P, ref Q, ref G, ref Y, ref XValue);
			};
			return Result;
		}

		protected internal string GetPassword()
		{
			string Result = default;
			Result = FPassword;
			return Result;
		}

		protected internal void SetPassword(string Value)
		{
			FPassword = Value;
		}

		/// <summary>
		/// Creates empty storages and key lists and seeds the random generator used for salts. Sets
		/// the defaults: empty-password workaround on, one iteration, RC2_40 (29189) for
		/// certificates and CRLs, 3DES (29187) for keys, and SHA-1 (28929) as the PBES2 hash.
		/// </summary>
		public TElPKCS12Message()
		{
			double T;
			uint CurrentTicks;
			byte[] TempSeed = new byte[16];
			FPrivateKeys = new SBLists.ArrayList();
			FPrivateKeyParams = new SBLists.ArrayList();
			FPrivateKeyAlgorithms = new SBLists.ArrayList();
			FCertificates = new TElMemoryCertStorage(null);
			FCRLs = new TElMemoryCRLStorage();
			// The 16-byte seed is the tick count (4 bytes), the current time as an OLE Automation
			// date (8 bytes) and the tick count again (4 bytes).
			CurrentTicks = SBDateUtils.__Global.GetTickCount();
			T = SBDateUtils.__Global.DateTimeToOADate(DateTime.Now);
			SBBufferUtils.__Global.SBMove(System.BitConverter.GetBytes(CurrentTicks), 0, TempSeed, 0, 4);
			SBBufferUtils.__Global.SBMove(System.BitConverter.GetBytes(T), 0, TempSeed, 4, 8);
			SBBufferUtils.__Global.SBMove(System.BitConverter.GetBytes(CurrentTicks), 0, TempSeed, 12, 4);
			SBRandom.__Global.SBRndSeed(TempSeed);
			FDisposed = false;
			FUseEmptyPasswordWorkaround = true;
			FIterations = 1;
			FCertEncryptionAlgorithm = 29189;
			FCRLEncryptionAlgorithm = 29189;
			FKeyEncryptionAlgorithm = 29187;
			FPBES2EncryptionAlgorithm = 28679;
			FPBES2HashAlgorithm = 28929;
			FCryptoProviderManager = null;
			FCheckFormatOnly = false;
		}

		/// <summary>
		/// Frees the storages and key lists, clears the password and releases the MAC fields before
		/// the base class runs; the crypto provider manager is only dropped, not freed, because
		/// this class never creates one.
		/// </summary>
		public override void Destroy()
		{
			object stubVarA = FCertificates;
			SBUtils.__Global.FreeAndNil(ref stubVarA);
			FCertificates = (TElMemoryCertStorage)stubVarA;
			object stubVarE = FCRLs;
			SBUtils.__Global.FreeAndNil(ref stubVarE);
			FCRLs = (TElMemoryCRLStorage)stubVarE;
			object stubVar12 = FPrivateKeys;
			SBUtils.__Global.FreeAndNil(ref stubVar12);
			FPrivateKeys = (SBLists.ArrayList)stubVar12;
			object stubVar16 = FPrivateKeyParams;
			SBUtils.__Global.FreeAndNil(ref stubVar16);
			FPrivateKeyParams = (SBLists.ArrayList)stubVar16;
			object stubVar1A = FPrivateKeyAlgorithms;
			SBUtils.__Global.FreeAndNil(ref stubVar1A);
			FPrivateKeyAlgorithms = (SBLists.ArrayList)stubVar1A;
			FPassword = "";
			SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FDigest, ref FSalt, ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FDigest, ref FSalt);
			FCryptoProviderManager = null;
			base.Destroy();
		}

		/// <summary>
		/// Replaces all contents with those of a DER PFX: a SEQUENCE of version INTEGER 3, a data
		/// ContentInfo and optional MacData. ProcessAuthenticatedSafe parses the ContentInfo's
		/// content, and when MacData is present ProcessMACData authenticates the same bytes; then
		/// each certificate receives the first fitting key from FPrivateKeys. Returns 0 or the
		/// first error code, with 7937 to 7941 covering the outer structure.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer)
		{
			int Result = default;
			TElASN1ConstrainedTag Tag, Safe;
			TElASN1SimpleTag A;
			int I;
			byte[] Objectid = null;
			byte[] Message = null;
			byte[] TMP = null;
			// Certificates, CRLs and keys from any earlier load are removed first, so a failed
			// load leaves only what was parsed before the failure.
			while (FCertificates.Count > 0)
			{
				FCertificates.Remove(0);
			};
			FCRLs.Clear();
			FPrivateKeys.Clear();
			FPrivateKeyParams.Clear();
			FPrivateKeyAlgorithms.Clear();
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// LoadFromBufferSingle reads one top-level element; -1 means no valid element was
				// found.
				I = Tag.LoadFromBufferSingle(Buffer);
				if (I == -1)
				{
					Result = 7937;
					return Result;
				};
				if (Tag.Count != 1)
				{
					Result = 7938;
					return Result;
				};
				if (!((Tag.GetField(0).IsConstrained) && Tag.GetField(0).TagId == 48))
				{
					Result = 7939;
					return Result;
				};
				Safe = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(0);
				if (Safe.Count > 3 || Safe.Count < 2)
				{
					Result = 7939;
					return Result;
				};
				if (Safe.GetField(0).IsConstrained || Safe.GetField(0).TagId != 2)
				{
					Result = 7939;
					return Result;
				};
				A = (TElASN1SimpleTag)(TElASN1CustomTag)Safe.GetField(0);
				// Only the single-byte version 3 is accepted; anything else returns 7940.
				if (!SBBufferUtils.__Global.CompareContent(A.Content, SBBufferUtils.__Global.GetByteArrayFromByte(3)))
				{
					Result = 7940;
					return Result;
				};
				if (!((Safe.GetField(1).IsConstrained) && Safe.GetField(1).TagId == 48))
				{
					Result = 7939;
					return Result;
				};
				// ProcessContentInfo is called twice: with an empty TMP it reports the content
				// size in I, then it fills TMP and returns whether the ContentInfo was valid.
				I = 0;
				SBUtils.__Global.SetLength(ref TMP, I);
				SBPKCS7.__Global.ProcessContentInfo((TElASN1ConstrainedTag)(TElASN1CustomTag)Safe.GetField(1), ref TMP, ref I, ref Objectid);
				SBUtils.__Global.SetLength(ref TMP, I);
				if (!(SBPKCS7.__Global.ProcessContentInfo((TElASN1ConstrainedTag)(TElASN1CustomTag)Safe.GetField(1), ref TMP, ref I, ref Objectid)))
				{
					Result = 7941;
					return Result;
				};
				if (!(SBBufferUtils.__Global.CompareContent(Objectid, SBConstants.__Global.SB_OID_PKCS7_DATA)))
				{
					Result = 7941;
					return Result;
				};
				SBUtils.__Global.SetLength(ref TMP, I);
				Result = ProcessAuthenticatedSafe(TMP);
				if (Result != 0)
				{
					return Result;
				};
				// The MAC is checked only after the bags have been parsed, so a wrong password
				// shows up first as a decryption error from ProcessAuthenticatedSafe rather than
				// as a MAC mismatch.
				if (Safe.Count == 3)
				{
					if (!Safe.GetField(2).IsConstrained)
					{
						Result = 7939;
						return Result;
					};
					Result = ProcessMACData((TElASN1ConstrainedTag)(TElASN1CustomTag)Safe.GetField(2), TMP);
					if (Result != 0)
					{
						return Result;
					};
				};
				// Each certificate takes the first key that KeyCorresponds accepts. Keys are not
				// consumed, so one key can be loaded into several certificates. When
				// PublicKeyAlgorithm is 4, a key that does not correspond as is gets a second
				// chance after ComposeDSAPrivateKey combines it with the certificate's parameters.
				// Keys without a matching certificate stay only in the lists.
				for (int i = 0, loopTo = FCertificates.Count - 1; i <= loopTo; i++)
				{
					for (int j = 0, loopTo1 = FPrivateKeys.Count - 1; j <= loopTo1; j++)
					{
						if (FCertificates[i].KeyCorresponds(FPrivateKeys[j] as byte[]))
						{
							FCertificates[i].LoadKeyFromBuffer(FPrivateKeys[j] as byte[]);
							break;
						}
						else if (FCertificates[i].PublicKeyAlgorithm == 4)
						{
							I = 0;
							SBUtils.__Global.SetLength(ref Message, I);
							ComposeDSAPrivateKey(FPrivateKeys[j] as byte[], FCertificates[i], ref Message, ref I);
							SBUtils.__Global.SetLength(ref Message, I);
							if (ComposeDSAPrivateKey(FPrivateKeys[j] as byte[], FCertificates[i], ref Message, ref I))
							{
								SBUtils.__Global.SetLength(ref Message, I);
								FCertificates[i].LoadKeyFromBuffer(Message);
								break;
							};
						};
					};
				};
				Result = 0;
			}
			finally
			{
				object stubVar58 = Tag;
				SBUtils.__Global.FreeAndNil(ref stubVar58);
				Tag = (TElASN1ConstrainedTag)stubVar58;
				SBUtils.__Global.ReleaseArray(ref Message);
				SBUtils.__Global.ReleaseArray(ref TMP);
			};
			return Result;
		}

		/// <summary>
		/// A first call with no buffer estimates the size and returns 7956; a buffer of that size
		/// is then allocated, the message is encoded for real and the buffer is trimmed to the
		/// written length. Any other first result, including an error from a bag writer, is
		/// returned unchanged.
		/// </summary>
		public int SaveToBuffer(out byte[] Buffer)
		{
			int Size = 0;
			Buffer = null;
			int Result = SaveToBuffer(ref Buffer, ref Size);
			if (Result == 7956)
			{
				SBUtils.__Global.SetLength(ref Buffer, Size);
				Result = SaveToBuffer(ref Buffer, ref Size);
				SBUtils.__Global.SetLength(ref Buffer, Size);
				return Result;
			};
			return Result;
		}

		/// <summary>
		/// Encodes the PFX SEQUENCE of version 3, the data ContentInfo and the MacData into Buffer.
		/// When Buffer is null or empty, or Size is 0, the pass only estimates and the bag writers
		/// skip encryption. 7956 is returned whenever Tag.SaveToBuffer reports failure, and the
		/// wrapper above then allocates Size bytes and calls again. Every call rebuilds and
		/// re-encrypts everything with new random salts, so two outputs for the same contents
		/// differ.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int Result = default;
			FEstimatingSize = Buffer == null || (Buffer != null ? (Buffer.Length) : 0) == 0 || Size == 0;
			// The key ID counter restarts on every save, so the estimating pass and the real pass
			// number the bags identically.
			FLastKeyId = 0x1000001;

			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				TElASN1ConstrainedTag Safe, Safes;
				TElASN1SimpleTag A;
				Tag.TagId = 48;
				A = (TElASN1SimpleTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(false));
				A.Content = SBBufferUtils.__Global.GetByteArrayFromByte(3);
				A.TagId = 2;
				Safe = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(true));
				// Two constructed fields follow the version: the ContentInfo and the MacData, both
				// filled by SaveAuthenticatedSafe.
				Safes = (TElASN1ConstrainedTag)(TElASN1CustomTag)Tag.GetField(Tag.AddField(true));
				Result = SaveAuthenticatedSafe(Safe, Safes);
				if (Result != 0)
				{
					return Result;
				};
				if (Tag.SaveToBuffer(ref Buffer, ref Size))
				{
					Result = 0;
				}
				else
					Result = 7956;
			}
			finally
			{
				object stubVarA = Tag;
				SBUtils.__Global.FreeAndNil(ref stubVarA);
				Tag = (TElASN1ConstrainedTag)stubVarA;
			};
			return Result;
		}

		/// <summary>
		/// Iteration count for all password derivations when saving; loading a file overwrites it
		/// from the file's MacData, with 1 when no count is given.
		/// </summary>
		public int Iterations
		{
			get
			{
				return FIterations;
			}
			set
			{
				FIterations = value;
			}
		}

		/// <summary>
		/// Used unchanged for both loading and saving; it must be set before LoadFromBuffer,
		/// because decryption and MAC checks happen during that call.
		/// </summary>
		public string Password
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}
		/// <summary>
		/// Returns a reference to an internal certificate collection.
		/// </summary>
		/// <remarks>
		/// This property returns a reference to an internal certificate collection.
		/// Read data from it to get a list of imported certificates or add certificates to it
		/// to export them along with their private keys to a PKCS#12 file.
		/// </remarks>
		public TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}

		/// <summary>
		/// Filled from CRL bags by LoadFromBuffer; on save, each entry becomes its own encrypted
		/// CRL bag.
		/// </summary>
		public TElMemoryCRLStorage CRLs
		{
			get
			{
				return FCRLs;
			}
		}

		/// <summary>
		/// PBE id for private keys in SaveShroudedKeyBag; 29250 switches to TElPKCS5PBE with
		/// PBES2EncryptionAlgorithm and PBES2HashAlgorithm. Loading ignores this setting and uses
		/// whatever algorithm each bag names.
		/// </summary>
		public int KeyEncryptionAlgorithm
		{
			get
			{
				return FKeyEncryptionAlgorithm;
			}
			set
			{
				FKeyEncryptionAlgorithm = value;
			}
		}

		/// <summary>
		/// PBE id for certificate bags in SaveCertBag, with the same 29250 switch to TElPKCS5PBE;
		/// loading ignores it.
		/// </summary>
		public int CertEncryptionAlgorithm
		{
			get
			{
				return FCertEncryptionAlgorithm;
			}
			set
			{
				FCertEncryptionAlgorithm = value;
			}
		}

		/// <summary>
		/// PBE id for CRL bags in SaveCRLBag, with the same 29250 switch to TElPKCS5PBE; loading
		/// ignores it.
		/// </summary>
		public int CRLEncryptionAlgorithm
		{
			get
			{
				return FCRLEncryptionAlgorithm;
			}
			set
			{
				FCRLEncryptionAlgorithm = value;
			}
		}

		/// <summary>
		/// Consulted only when one of the three encryption settings is 29250, when
		/// SaveShroudedKeyBag, SaveCertBag or SaveCRLBag create their TElPKCS5PBE.
		/// </summary>
		public int PBES2EncryptionAlgorithm
		{
			get
			{
				return FPBES2EncryptionAlgorithm;
			}
			set
			{
				FPBES2EncryptionAlgorithm = value;
			}
		}

		public int PBES2HashAlgorithm
		{
			get
			{
				return FPBES2HashAlgorithm;
			}
			set
			{
				FPBES2HashAlgorithm = value;
			}
		}

		/// <summary>
		/// Affects only loading: with an empty password, the decryptors and ProcessMACData also try
		/// the derivation that includes the password terminator. Saving always uses the other
		/// derivation.
		/// </summary>
		public bool UseEmptyPasswordWorkaround
		{
			get
			{
				return FUseEmptyPasswordWorkaround;
			}
			set
			{
				FUseEmptyPasswordWorkaround = value;
			}
		}

		/// <summary>
		/// Specifies the cryptographic provider manager to use in the new instance of a component.
		/// </summary>
		/// <remarks>
		/// Returns the cryptographic provider manager to use in the new instance of a component.
		/// </remarks>
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		/// <summary>
		/// When set, LoadFromBuffer checks the outer structure and the first inner ContentInfo,
		/// then returns 7959 without loading any bag, key or MAC data.
		/// </summary>
		public bool CheckFormatOnly
		{
			get
			{
				return FCheckFormatOnly;
			}
			set
			{
				FCheckFormatOnly = value;
			}
		}
	}
}
