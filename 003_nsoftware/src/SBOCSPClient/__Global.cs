/*
 * Builds the pieces used by OCSP: hashes that identify a certificate's issuer by name and public
 * key, DER encodings of extensions and hash algorithm identifiers, and detached signatures made
 * with a certificate's key material. It also holds shared state: a client manager and a response
 * object factory, each created on first use under SBUtils' global lock and registered as a global
 * object, and a process-wide hash algorithm code read and written without locking. Several helpers
 * call SaveToBuffer, GetPublicKeyBlob or SignDetached twice: the first call learns the needed
 * length, and the second fills a buffer resized to that length.
 */
using System;

using SBASN1Tree;
using SBPKCS7Utils;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBX509;
using SBHashFunction;
using SBASN1;
using SBUtils;
using SBTypes;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0162

namespace SBOCSPClient
{
	public class __Global
	{
		/// <summary>
		/// Bit flags that combine with OR; both options together give 1 | 2 = 3.
		/// </summary>
		public const int ocoIncludeVersion = (int)1;

		public const int ocoIncludeSupportedResponseTypes = (int)2;

		public const String SInvalidOCSPResponse = "Invalid OCSP response";

		public const String SInvalidSingleResponse = "Invalid single OCSP response";

		public const String SUnsupportedSignatureAlgorithm = "Unsupported signature algorithm";

		public const String SInternalOCSPSerializationError = "Internal OCSP serialization error";

		internal static TElOCSPClientManager G_OCSPClientManager = null;

		/// <summary>
		/// Algorithm code returned by GetOCSPHashAlgorithm until SetOCSPHashAlgorithm replaces it.
		/// </summary>
		internal static int G_OCSPHashAlgorithm = 0x7101;

		internal static TElOCSPResponseObjectFactory G_OCSPResponseObjectFactory = null;

		/// <summary>
		/// Hashes the DER encoding of cert's issuer name with the algorithm named by Hash_OID. The
		/// hash object is released in the finally block, and the tag is released after hashing.
		/// </summary>
		internal static Byte[] issuerNameHash(TElX509Certificate cert, Byte[] Hash_OID)
		{
			TElASN1ConstrainedTag Tag;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			cert.IssuerRDN.SaveToTag(Tag);
			Byte[] STmpBA = null;
			int STmpInt = 0;
			// The first call, with an empty buffer, sets STmpInt to the encoded size; the buffer
			// is then resized, and the second call writes into it.
			Tag.SaveToBuffer(ref STmpBA, ref STmpInt);
			SBUtils.__Global.SetLength(ref STmpBA, STmpInt);
			
			Tag.SaveToBuffer(ref STmpBA, ref STmpInt);
			SBUtils.__Global.SetLength(ref STmpBA, STmpInt);
			TElHashFunction hfObj = new TElHashFunction(Hash_OID, null);
			Byte[] result;
			try
			{
				hfObj.Update(STmpBA, (int)0, STmpInt);
				result = hfObj.Finish();
			}
			finally
			{
				Object tmp13 = hfObj;
				SBUtils.__Global.FreeAndNil(ref tmp13);
				hfObj = (TElHashFunction)(tmp13);
			}
			SBUtils.__Global.ReleaseArray(ref STmpBA);
			Object tmp14 = Tag;
			SBUtils.__Global.FreeAndNil(ref tmp14);
			Tag = (TElASN1ConstrainedTag)(tmp14);
			return result;
		}

		/// <summary>
		/// Hashes the certificate's public key blob, as returned by GetPublicKeyBlob, with the
		/// algorithm named by Hash_OID; a null blob passes a length of zero.
		/// </summary>
		internal static Byte[] publicKeyHash(TElX509Certificate cert, Byte[] Hash_OID)
		{
			Byte[] PKBlob;
			cert.GetPublicKeyBlob(out PKBlob);
			TElHashFunction hfObj = new TElHashFunction(Hash_OID, null);
			Byte[] result;
			try
			{
				hfObj.Update(PKBlob, (int)0, (int)((PKBlob != null) ? PKBlob.Length : 0));
				result = hfObj.Finish();
			}
			finally
			{
				Object tmp15 = hfObj;
				SBUtils.__Global.FreeAndNil(ref tmp15);
				hfObj = (TElHashFunction)(tmp15);
			}
			SBUtils.__Global.ReleaseArray(ref PKBlob);
			return result;
		}

		/// <summary>
		/// Encodes SEQUENCE { OID, value }. A nonzero valueType wraps value in a primitive element
		/// with that tag byte; zero means value is already encoded and is inserted as is.
		/// </summary>
		internal static Byte[] WriteExtension(Byte[] oid, Byte[] value, int valueType)
		{
			Byte[] result = null;
			Byte[][] toWrite = null;
			SBUtils.__Global.SetLength(ref toWrite, 2);
			toWrite[0] = SBASN1.__Global.WriteOID(oid);
			if (valueType != 0)
			{
				toWrite[1] = SBASN1.__Global.WritePrimitive((Byte)valueType, value);
			}
			else
			{
				toWrite[1] = value;
			}
			result = SBASN1.__Global.WriteArraySequence(toWrite);
			return result;
		}

		/// <summary>
		/// Encodes an algorithm identifier as SEQUENCE { hash OID, NULL }, where the NULL stands
		/// for absent parameters.
		/// </summary>
		internal static Byte[] WriteHashAlgorithm(Byte[] Hash_Oid)
		{
			Byte[] result = null;
			Byte[][] toWrite = null;
			SBUtils.__Global.SetLength(ref toWrite, 2);
			toWrite[0] = SBASN1.__Global.WriteOID(Hash_Oid);
			toWrite[1] = SBASN1.__Global.WriteNULL();
			result = SBASN1.__Global.WriteArraySequence(toWrite);
			return result;
		}

		/// <summary>
		/// Signs r with Cert's key material using algorithm SigAlg. The factory is freed as soon as
		/// it has produced the crypto object; if no live object results, an empty array is returned
		/// instead of an exception.
		/// </summary>
		internal static Byte[] CalculateSignature(Byte[] r, int SigAlg, TElX509Certificate Cert)
		{
			TElPublicKeyCrypto Crypt;
			TElPublicKeyCryptoFactory Creator;
			int SigLen = 0;
			Byte[] result = default(Byte[]);
			SBUtils.__Global.SetLength(ref result, 0);
			Creator = new TElPublicKeyCryptoFactory(null);
			try
			{
				Crypt = Creator.CreateInstance(SigAlg);
			}
			finally
			{
				Object tmp16 = Creator;
				SBUtils.__Global.FreeAndNil(ref tmp16);
				Creator = (TElPublicKeyCryptoFactory)(tmp16);
			}
			if (!SBUtils.__Global.IsAlive(Crypt))
			{
				return result;
			}
			try
			{
				// Setting InputIsHash to false means r is passed as raw data, not as a precomputed
				// digest.
				Crypt.InputIsHash = false;
				SigLen = 0;
				// Key material is assigned through the concrete class so its typed property is
				// set; the as-cast gives null when the certificate's key is of another kind.
				if (Crypt is TElRSAPublicKeyCrypto)
				{
					(Crypt as TElRSAPublicKeyCrypto).KeyMaterial = (Cert.KeyMaterial as TElRSAKeyMaterial);
					(Crypt as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				else if (Crypt is TElDSAPublicKeyCrypto)
				{
					(Crypt as TElDSAPublicKeyCrypto).KeyMaterial = (Cert.KeyMaterial as TElDSAKeyMaterial);
				}
				else if (Crypt is TElDHPublicKeyCrypto)
				{
					(Crypt as TElDHPublicKeyCrypto).KeyMaterial = (Cert.KeyMaterial as TElDHKeyMaterial);
				}
				else if (Crypt is TElECDSAPublicKeyCrypto)
				{
					(Crypt as TElECDSAPublicKeyCrypto).KeyMaterial = (Cert.KeyMaterial as TElECKeyMaterial);
				}
				else if (Crypt is TElSRPPublicKeyCrypto)
				{
					(Crypt as TElSRPPublicKeyCrypto).KeyMaterial = (Cert.KeyMaterial as TElSRPKeyMaterial);
				}
				else if (Crypt is TElElGamalPublicKeyCrypto)
				{
					(Crypt as TElElGamalPublicKeyCrypto).KeyMaterial = (Cert.KeyMaterial as TElElGamalKeyMaterial);
				}
				else
				{
					Crypt.KeyMaterial = Cert.KeyMaterial;
				}
				// Sizing call: with result empty, SigLen receives the signature length. The buffer
				// is then resized, signed into, and trimmed to the length the second call reports.
				Crypt.SignDetached(r, (int)0, (int)((r != null) ? r.Length : 0), ref result, (int)0, ref SigLen);
				SBUtils.__Global.SetLength(ref result, SigLen);
				Crypt.SignDetached(r, (int)0, (int)((r != null) ? r.Length : 0), ref result, (int)0, ref SigLen);
				SBUtils.__Global.SetLength(ref result, SigLen);
			}
			finally
			{
				Object tmp17 = Crypt;
				SBUtils.__Global.FreeAndNil(ref tmp17);
				Crypt = (TElPublicKeyCrypto)(tmp17);
			}
			return result;
		}

		/// <summary>
		/// Creates and registers the client manager under the global lock when none is alive;
		/// repeated calls leave an existing manager in place.
		/// </summary>
		internal static void InitializeOCSPClientManager()
		{
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (!SBUtils.__Global.IsAlive(G_OCSPClientManager))
				{
					G_OCSPClientManager = new TElOCSPClientManager();
					SBUtils.__Global.RegisterGlobalObject((object)G_OCSPClientManager);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		/// <summary>
		/// Double-checked creation: the unlocked IsAlive test skips the lock once the factory
		/// exists, and the locked retest keeps concurrent first callers from creating two
		/// factories.
		/// </summary>
		public static TElOCSPResponseObjectFactory OCSPResponseObjectFactory()
		{
			if (!SBUtils.__Global.IsAlive(G_OCSPResponseObjectFactory))
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (!SBUtils.__Global.IsAlive(G_OCSPResponseObjectFactory))
					{
						G_OCSPResponseObjectFactory = new TElOCSPResponseObjectFactory();
						SBUtils.__Global.RegisterGlobalObject((object)G_OCSPResponseObjectFactory, 121, (SBUtils.TSBRegisterObjectNotifyFunc)null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElOCSPResponseObjectFactory result = G_OCSPResponseObjectFactory;
			return result;
		}

		/// <summary>
		/// Returns the shared client manager and creates it on first use;
		/// InitializeOCSPClientManager repeats the alive check under the lock.
		/// </summary>
		public static TElOCSPClientManager OCSPClientManagerAddRef()
		{
			if (!SBUtils.__Global.IsAlive(G_OCSPClientManager))
			{
				InitializeOCSPClientManager();
			}
			TElOCSPClientManager result = G_OCSPClientManager;
			return result;
		}

		public static void OCSPClientManagerRelease()
		{
		}

		public static int GetOCSPHashAlgorithm()
		{
			int result = G_OCSPHashAlgorithm;
			return result;
		}

		/// <summary>
		/// Stores Value without checking it or taking the lock.
		/// </summary>
		public static void SetOCSPHashAlgorithm(int Value)
		{
			G_OCSPHashAlgorithm = Value;
		}

		
		/// <summary>
		/// Computes the two hashes of an OCSP CertID with DigestAlg. The name hash covers the DER
		/// issuer name, taken from Cert's issuer field or, when Cert is not alive, from Issuer's
		/// subject field, so at least one of the two must be alive. The key hash covers Issuer's
		/// public key blob; without a live Issuer it is an empty array rather than a hash of zero
		/// bytes.
		/// </summary>
		public static void GetOCSPCertID(TElX509Certificate Cert, TElX509Certificate Issuer, int DigestAlg, ref Byte[] aIssuerNameHash, ref Byte[] IssuerKeyHash)
		{
			TElHashFunction Hash;
			TElASN1ConstrainedTag Tag;
			int Len = 0;
			Byte[] TmpBuf = null;
			Byte[] PubKeyOid = null;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (SBUtils.__Global.IsAlive(Cert))
				{
					Cert.IssuerRDN.SaveToTag(Tag);
				}
				else
				{
					Issuer.SubjectRDN.SaveToTag(Tag);
				}
				Len = 0;
				Tag.SaveToBuffer(ref TmpBuf, ref Len);
				SBUtils.__Global.SetLength(ref TmpBuf, Len);
				Tag.SaveToBuffer(ref TmpBuf, ref Len);
				SBUtils.__Global.SetLength(ref TmpBuf, Len);
			}
			finally
			{
				Object tmp18 = Tag;
				SBUtils.__Global.FreeAndNil(ref tmp18);
				Tag = (TElASN1ConstrainedTag)(tmp18);
			}
			if (SBUtils.__Global.IsAlive(Issuer))
			{
				Len = 0;
				Issuer.GetPublicKeyBlob(ref PubKeyOid, ref Len);
				SBUtils.__Global.SetLength(ref PubKeyOid, Len);
				Issuer.GetPublicKeyBlob(ref PubKeyOid, ref Len);
				SBUtils.__Global.SetLength(ref PubKeyOid, Len);
			}
			else
			{
				SBUtils.__Global.SetLength(ref PubKeyOid, 0);
			}
			Hash = new TElHashFunction(DigestAlg, null);
			try
			{
				Hash.Update(TmpBuf, (int)0, (int)((TmpBuf != null) ? TmpBuf.Length : 0));
				aIssuerNameHash = Hash.Finish();
				// Reset lets the same hash object begin a second, independent digest for the key.
				Hash.Reset();
				if (((PubKeyOid != null) ? PubKeyOid.Length : 0) > 0)
				{
					Hash.Update(PubKeyOid, (int)0, (int)((PubKeyOid != null) ? PubKeyOid.Length : 0));
					IssuerKeyHash = Hash.Finish();
				}
				else
				{
					IssuerKeyHash = SBUtils.__Global.EmptyArray();
				}
			}
			finally
			{
				Object tmp19 = Hash;
				SBUtils.__Global.FreeAndNil(ref tmp19);
				Hash = (TElHashFunction)(tmp19);
			}
		}

		/// <summary>
		/// Performs the same computation as the certificate overload, except that the issuer name
		/// always comes from the PKCS#7 signer's Issuer field, so Signer must be non-null. Issuer
		/// still supplies the key hash, which is empty when Issuer is not alive.
		/// </summary>
		public static void GetOCSPCertID(TElPKCS7Issuer Signer, TElX509Certificate Issuer, int DigestAlg, ref Byte[] aIssuerNameHash, ref Byte[] IssuerKeyHash)
		{
			TElHashFunction Hash;
			TElASN1ConstrainedTag Tag;
			int Len = 0;
			Byte[] TmpBuf = null;
			Byte[] PubKeyOid = null;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Signer.Issuer.SaveToTag(Tag);
				Len = 0;
				Tag.SaveToBuffer(ref TmpBuf, ref Len);
				SBUtils.__Global.SetLength(ref TmpBuf, Len);
				Tag.SaveToBuffer(ref TmpBuf, ref Len);
				SBUtils.__Global.SetLength(ref TmpBuf, Len);
			}
			finally
			{
				Object tmp20 = Tag;
				SBUtils.__Global.FreeAndNil(ref tmp20);
				Tag = (TElASN1ConstrainedTag)(tmp20);
			}
			if (SBUtils.__Global.IsAlive(Issuer))
			{
				Len = 0;
				Issuer.GetPublicKeyBlob(ref PubKeyOid, ref Len);
				SBUtils.__Global.SetLength(ref PubKeyOid, Len);
				Issuer.GetPublicKeyBlob(ref PubKeyOid, ref Len);
				SBUtils.__Global.SetLength(ref PubKeyOid, Len);
			}
			else
			{
				SBUtils.__Global.SetLength(ref PubKeyOid, 0);
			}
			Hash = new TElHashFunction(DigestAlg, null);
			try
			{
				Hash.Update(TmpBuf, (int)0, (int)((TmpBuf != null) ? TmpBuf.Length : 0));
				aIssuerNameHash = Hash.Finish();
				Hash.Reset();
				if (((PubKeyOid != null) ? PubKeyOid.Length : 0) > 0)
				{
					Hash.Update(PubKeyOid, (int)0, (int)((PubKeyOid != null) ? PubKeyOid.Length : 0));
					IssuerKeyHash = Hash.Finish();
				}
				else
				{
					IssuerKeyHash = SBUtils.__Global.EmptyArray();
				}
			}
			finally
			{
				Object tmp21 = Hash;
				SBUtils.__Global.FreeAndNil(ref tmp21);
				Hash = (TElHashFunction)(tmp21);
			}
		}

	}
}
