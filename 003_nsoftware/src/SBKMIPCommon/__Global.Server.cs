using SBSymmetricCrypto;
using C = SBConstants.__Global;

// Written from their callers (the KMIP simple and built-in servers, the KMIP crypto provider): the conversions from KMIP
// values (KMIP specification codes) to the library's algorithm, mode, padding and curve codes, the inverses of the
// KMIP* conversions in __Global.cs, and the KMIP constants the servers name. Values without a library counterpart raise
// EElKMIPError.
namespace SBKMIPCommon
{
	public partial class __Global
	{
		public const int KMIP_STATUS_SUCCESS = 0;
		public const int KMIP_OBJTYPE_CERTIFICATE = 1, KMIP_OBJTYPE_SYM_KEY = 2, KMIP_OBJTYPE_PUBLIC_KEY = 3, KMIP_OBJTYPE_PRIVATE_KEY = 4;
		// Storage Status Mask bits.
		public const int KMIP_SSM_ONLINE = 1, KMIP_SSM_ARCHIVED = 2;
		// Cryptographic Algorithm values.
		public const int KMIP_CRYPTOALG_ECDSA = 6, KMIP_CRYPTOALG_ECDH = 0x0E, KMIP_CRYPTOALG_EC = 0x1A;

		const int SB_ALGORITHM_PK_RSA = 29697, SB_ALGORITHM_PK_EC = 29701, SB_ALGORITHM_PK_ECDSA = 29702;
		const int SB_ALGORITHM_MAC_HMACMD5 = 29446;

		static SBKMIPConstants.EElKMIPError Unsupported(string What)
		{
			return new SBKMIPConstants.EElKMIPError("Unsupported " + What);
		}

		/// <summary>The KMIP Cryptographic Algorithm of a symmetric algorithm (DES 1, 3DES 2, AES 3, RC2 21).</summary>
		public static int KMIPSymmetricKeyAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case C.SB_ALGORITHM_CNT_DES: return 1;
				case C.SB_ALGORITHM_CNT_3DES: return 2;
				case C.SB_ALGORITHM_CNT_AES128:
				case C.SB_ALGORITHM_CNT_AES192:
				case C.SB_ALGORITHM_CNT_AES256: return 3;
				case C.SB_ALGORITHM_CNT_RC2: return 21;
			}
			throw Unsupported("symmetric algorithm");
		}

		/// <summary>The symmetric algorithm of a KMIP Cryptographic Algorithm; AES takes its variant from Bits (0: AES-256).</summary>
		public static int SymmetricKeyAlgorithmFromKMIP(int Algorithm, ref int Bits)
		{
			switch (Algorithm)
			{
				case 1: Bits = 64; return C.SB_ALGORITHM_CNT_DES;
				case 2: Bits = 192; return C.SB_ALGORITHM_CNT_3DES;
				case 3:
					if (Bits == 128) return C.SB_ALGORITHM_CNT_AES128;
					if (Bits == 192) return C.SB_ALGORITHM_CNT_AES192;
					Bits = 256;
					return C.SB_ALGORITHM_CNT_AES256;
				case 21: return C.SB_ALGORITHM_CNT_RC2;
			}
			throw Unsupported("symmetric algorithm");
		}

		/// <summary>The public key algorithm of a KMIP Cryptographic Algorithm (RSA 4, ECDSA 6, ECDH 14, EC 26).</summary>
		public static int PublicKeyAlgorithmFromKMIP(int Algorithm)
		{
			switch (Algorithm)
			{
				case 4: return SB_ALGORITHM_PK_RSA;
				case KMIP_CRYPTOALG_ECDSA: return SB_ALGORITHM_PK_ECDSA;
				case KMIP_CRYPTOALG_ECDH:
				case KMIP_CRYPTOALG_EC: return SB_ALGORITHM_PK_EC;
			}
			throw Unsupported("public key algorithm");
		}

		/// <summary>The digest algorithm of a KMIP Hashing Algorithm (inverse of KMIPHashAlgorithm).</summary>
		public static int HashAlgorithmFromKMIP(int Algorithm)
		{
			switch (Algorithm)
			{
				case 1: return C.SB_ALGORITHM_DGST_MD2;
				case 3: return C.SB_ALGORITHM_DGST_MD5;
				case 4: return C.SB_ALGORITHM_DGST_SHA1;
				case 5: return C.SB_ALGORITHM_DGST_SHA224;
				case 6: return C.SB_ALGORITHM_DGST_SHA256;
				case 7: return C.SB_ALGORITHM_DGST_SHA384;
				case 8: return C.SB_ALGORITHM_DGST_SHA512;
				case 9: return C.SB_ALGORITHM_DGST_RIPEMD160;
				case 11: return C.SB_ALGORITHM_DGST_WHIRLPOOL;
				case 14: return C.SB_ALGORITHM_DGST_SHA3_224;
				case 15: return C.SB_ALGORITHM_DGST_SHA3_256;
				case 16: return C.SB_ALGORITHM_DGST_SHA3_384;
				case 17: return C.SB_ALGORITHM_DGST_SHA3_512;
			}
			throw Unsupported("hash algorithm");
		}

		/// <summary>The MAC algorithm of a KMIP HMAC Cryptographic Algorithm (HMAC-SHA1 7 ... HMAC-SHA512 11, HMAC-MD5 12).</summary>
		public static int HMACAlgorithmFromKMIP(int Algorithm)
		{
			switch (Algorithm)
			{
				case 7: return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1;
				case 8: return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA224;
				case 9: return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA256;
				case 10: return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA384;
				case 11: return SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA512;
				case 12: return SB_ALGORITHM_MAC_HMACMD5;
			}
			throw Unsupported("HMAC algorithm");
		}

		/// <summary>
		/// The public key and digest algorithms of a KMIP Digital Signature Algorithm (MD2/MD5/SHA-1/SHA-2 with RSA 1-7,
		/// ECDSA with SHA-1/SHA-2 12-16).
		/// </summary>
		public static void PublicAndHashAlgorithmFromKMIP(int Algorithm, ref int PublicKeyAlgorithm, ref int HashAlgorithm)
		{
			int[] RSAHashes = { C.SB_ALGORITHM_DGST_MD2, C.SB_ALGORITHM_DGST_MD5, C.SB_ALGORITHM_DGST_SHA1, C.SB_ALGORITHM_DGST_SHA224,
				C.SB_ALGORITHM_DGST_SHA256, C.SB_ALGORITHM_DGST_SHA384, C.SB_ALGORITHM_DGST_SHA512 };
			int[] ECDSAHashes = { C.SB_ALGORITHM_DGST_SHA1, C.SB_ALGORITHM_DGST_SHA224, C.SB_ALGORITHM_DGST_SHA256,
				C.SB_ALGORITHM_DGST_SHA384, C.SB_ALGORITHM_DGST_SHA512 };
			if (Algorithm >= 1 && Algorithm <= 7)
			{
				PublicKeyAlgorithm = SB_ALGORITHM_PK_RSA;
				HashAlgorithm = RSAHashes[Algorithm - 1];
			}
			else if (Algorithm >= 12 && Algorithm <= 16)
			{
				PublicKeyAlgorithm = SB_ALGORITHM_PK_ECDSA;
				HashAlgorithm = ECDSAHashes[Algorithm - 12];
			}
			else
				throw Unsupported("digital signature algorithm");
		}

		/// <summary>The cipher mode of a KMIP Block Cipher Mode (CBC 1, ECB 2, OFB 5, CTR 6, CCM 8, GCM 9, XTS 11); others: the default mode.</summary>
		public static TSBSymmetricCryptoMode SymmetricCryptoModeFromKMIP(int Mode)
		{
			switch (Mode)
			{
				case 1: return TSBSymmetricCryptoMode.cmCBC;
				case 2: return TSBSymmetricCryptoMode.cmECB;
				case 5: return TSBSymmetricCryptoMode.cmOFB;
				case 6: return TSBSymmetricCryptoMode.cmCTR;
				case 8: return TSBSymmetricCryptoMode.cmCCM;
				case 9: return TSBSymmetricCryptoMode.cmGCM;
				case 11: return TSBSymmetricCryptoMode.cmXTS;
			}
			return TSBSymmetricCryptoMode.cmDefault;
		}

		/// <summary>The padding of a KMIP Padding Method (None 1, PKCS5 3, Zeros 5, ANSI X9.23 6); others keep Default.</summary>
		public static TSBSymmetricCipherPadding SymmetricCipherPaddingFromKMIP(int Method, TSBSymmetricCipherPadding Default)
		{
			switch (Method)
			{
				case 1: return TSBSymmetricCipherPadding.cpNone;
				case 3: return TSBSymmetricCipherPadding.cpPKCS5;
				case 5: return TSBSymmetricCipherPadding.cpZeroes;
				case 6: return TSBSymmetricCipherPadding.cpANSIX923;
			}
			return Default;
		}

		/// <summary>The curve code of a KMIP Recommended Curve (inverse of KMIPEllipticCurve).</summary>
		public static int EllipticCurveFromKMIP(int Curve)
		{
			string[] Names = { "secp192r1", "sect163k1", "sect163r2", "secp224r1", "sect233k1", "sect233r1", "secp256r1", "sect283k1",
				"sect283r1", "secp384r1", "sect409k1", "sect409r1", "secp521r1", "sect571k1", "sect571r1" };
			if (Curve < 1 || Curve > Names.Length)
				throw Unsupported("elliptic curve");
			Org.BouncyCastle.Asn1.DerObjectIdentifier Oid = Org.BouncyCastle.Asn1.Sec.SecNamedCurves.GetOid(Names[Curve - 1]);
			return SBECCommon.__Global.GetCurveByOID(SBStrUtils.__Global.StrToOID(Oid.Id));
		}

		/// <summary>Sets a certificate's key usage from a KMIP Cryptographic Usage Mask (inverse of GetCertificateKeyUsage).</summary>
		public static void SetCertificateKeyUsage(int Usage, SBX509.TElX509Certificate Certificate)
		{
			SBX509Ext.TElKeyUsageExtension KU = Certificate.Extensions.KeyUsage;
			KU.DigitalSignature = (Usage & (1 | 2)) != 0;
			KU.NonRepudiation = (Usage & 0x400) != 0;
			KU.KeyEncipherment = (Usage & (0x10 | 0x20)) != 0;
			KU.DataEncipherment = (Usage & (4 | 8)) != 0;
			KU.KeyAgreement = (Usage & 0x800) != 0;
			KU.KeyCertSign = (Usage & 0x1000) != 0;
			KU.CRLSign = (Usage & 0x2000) != 0;
			Certificate.Extensions.Included |= 4;
		}
	}
}
