/*
 * Translates the library's integer algorithm codes into three other forms: an encoded object
 * identifier taken from an SB_OID_* field, a display name, and, for signature codes, the code of
 * the digest they use. The lookups are switch statements with no state of their own.
 * GetOIDByAlgorithm reads the shared static flag G_UsePrivateSHA3OIDs for the HMAC SHA3 codes, and
 * hands any code it does not list to GetOIDBySigAlgorithm. GetAlgorithmNameByOID passes the result
 * of GetAlgorithmByOID to GetAlgorithmNameByAlgorithm, so the two directions must agree on code
 * values. Several codes share one target: for example, both 0 and 29697 give the RSA encryption
 * OID and the name "RSA".
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace SBConstants
{
#pragma warning disable
	public partial class __Global
	{
		/// <summary>
		/// Returns the OID bytes for an algorithm code by matching it against a fixed list of
		/// cases. A code with no case here, such as 3 or 11, is passed to GetOIDBySigAlgorithm, and
		/// that call's answer is returned unchanged.
		/// </summary>
		public static byte[] GetOIDByAlgorithm(int Algorithm)
		{
			// Every branch of the switch below overwrites this value, so unmatched codes do not
			// get the empty array; they get GetOIDBySigAlgorithm's result.
			byte[] a = SBUtils.__Global.EmptyArray();
			int b = Algorithm;
			switch (b)
			{
				
				// The 297xx codes name bare key types. 29697 (RSA) shares its OID with code 0
				// further down, 29698 with 4, 29703 with 6 and 29699 with 14.
				case 29697: 
				{
					a = (byte[])(SB_OID_RSAENCRYPTION);

					break;
				}
				
				case 29698: 
				{
					a = (byte[])(SB_OID_DSA);

					break;
				}
				
				case 29701: 
				{
					a = (byte[])(SB_OID_EC_KEY);

					break;
				}
				
				case 29702: 
				{
					a = (byte[])(SB_OID_ECDSA_RECOMMENDED);

					break;
				}
				
				case 29703: 
				{
					a = (byte[])(SB_OID_DH);

					break;
				}
				
				case 29699: 
				{
					a = (byte[])(SB_OID_ELGAMAL);

					break;
				}
				
				// Ed25519, Ed448 and their prehash variants (88 to 91), generic EdDSA (92) and the
				// EdDSA key type 29707 all resolve to one public key OID, so the OID alone does
				// not tell these six codes apart. Only 93 gets the separate signature OID.
				case 88: case 89: case 90: case 91: case 92: case 29707: 
				{
					a = (byte[])(SB_OID_EDDSA_PUBLIC_KEY);

					break;
				}
				
				case 93: 
				{
					a = (byte[])(SB_OID_EDDSA_SIGNATURE);

					break;
				}
				
				// The ML-DSA (96 to 98), HashML-DSA (99 to 101) and ML-KEM (102 to 104) codes each
				// map to their own parameter-set OID, one per code.
				case 96: 
				{
					a = (byte[])(SB_OID_MLDSA_44);

					break;
				}
				
				case 97: 
				{
					a = (byte[])(SB_OID_MLDSA_65);

					break;
				}
				
				case 98: 
				{
					a = (byte[])(SB_OID_MLDSA_87);

					break;
				}
				
				case 99: 
				{
					a = (byte[])(SB_OID_HASH_MLDSA_44_SHA512);

					break;
				}
				
				case 100: 
				{
					a = (byte[])(SB_OID_HASH_MLDSA_65_SHA512);

					break;
				}
				
				case 101: 
				{
					a = (byte[])(SB_OID_HASH_MLDSA_87_SHA512);

					break;
				}
				
				case 102: 
				{
					a = (byte[])(SB_OID_MLKEM_512);

					break;
				}
				
				case 103: 
				{
					a = (byte[])(SB_OID_MLKEM_768);

					break;
				}
				
				case 104: 
				{
					a = (byte[])(SB_OID_MLKEM_1024);

					break;
				}
				
				// Codes 30209 to 30213 pick the single-pass standard DH OID by KDF digest, SHA-1
				// through SHA-512 in that order. None of them has a name in
				// GetAlgorithmNameByAlgorithm, which reports 30209, for example, as "Unknown
				// (0x7601)".
				case 30209: 
				{
					a = (byte[])(SB_OID_DH_SINGLEPASS_STDDH_SHA1KDF);

					break;
				}
				
				case 30210: 
				{
					a = (byte[])(SB_OID_DH_SINGLEPASS_STDDH_SHA224KDF);

					break;
				}
				
				case 30211: 
				{
					a = (byte[])(SB_OID_DH_SINGLEPASS_STDDH_SHA256KDF);

					break;
				}
				
				case 30212: 
				{
					a = (byte[])(SB_OID_DH_SINGLEPASS_STDDH_SHA384KDF);

					break;
				}
				
				case 30213: 
				{
					a = (byte[])(SB_OID_DH_SINGLEPASS_STDDH_SHA512KDF);

					break;
				}
				
				// Codes 513 to 520 select MGF1 either as a bare OID (513) or combined with a
				// digest, in the order SHA-1, SHA-224, SHA-256, SHA-384, SHA-512, RIPEMD-160,
				// Whirlpool.
				case 513: 
				{
					a = (byte[])(SB_OID_MGF1);

					break;
				}
				
				case 514: 
				{
					a = (byte[])(SB_OID_MGF1_SHA1);

					break;
				}
				
				case 515: 
				{
					a = (byte[])(SB_OID_MGF1_SHA224);

					break;
				}
				
				case 516: 
				{
					a = (byte[])(SB_OID_MGF1_SHA256);

					break;
				}
				
				case 517: 
				{
					a = (byte[])(SB_OID_MGF1_SHA384);

					break;
				}
				
				case 518: 
				{
					a = (byte[])(SB_OID_MGF1_SHA512);

					break;
				}
				
				case 519: 
				{
					a = (byte[])(SB_OID_MGF1_RIPEMD160);

					break;
				}
				
				case 520: 
				{
					a = (byte[])(SB_OID_MGF1_WHIRLPOOL);

					break;
				}
				
				// The 287xx codes are symmetric ciphers; the AES, Camellia and Serpent codes map
				// to the CBC-mode OID for their key size. Codes such as 28690 (Camellia), 28692
				// (IDEA) and 28704 (SEED) have names but no case here, so they go to
				// GetOIDBySigAlgorithm.
				case 28673: 
				{
					a = (byte[])(SB_OID_RC4);

					break;
				}
				
				case 28676: 
				{
					a = (byte[])(SB_OID_RC2_CBC);

					break;
				}
				
				case 28675: 
				{
					a = (byte[])(SB_OID_DES_EDE3_CBC);

					break;
				}
				
				case 28674: 
				{
					a = (byte[])(SB_OID_DES_CBC);

					break;
				}
				
				case 28677: 
				{
					a = (byte[])(SB_OID_AES128_CBC);

					break;
				}
				
				case 28678: 
				{
					a = (byte[])(SB_OID_AES192_CBC);

					break;
				}
				
				case 28679: 
				{
					a = (byte[])(SB_OID_AES256_CBC);

					break;
				}
				
				case 28688: 
				{
					a = (byte[])(SB_OID_BLOWFISH_CBC);

					break;
				}
				
				case 28697: 
				{
					a = (byte[])(SB_OID_CAMELLIA128_CBC);

					break;
				}
				
				case 28698: 
				{
					a = (byte[])(SB_OID_CAMELLIA192_CBC);

					break;
				}
				
				case 28699: 
				{
					a = (byte[])(SB_OID_CAMELLIA256_CBC);

					break;
				}
				
				case 28691: 
				{
					a = (byte[])(SB_OID_CAST5_CBC);

					break;
				}
				
				case 28700: 
				{
					a = (byte[])(SB_OID_SERPENT128_CBC);

					break;
				}
				
				case 28701: 
				{
					a = (byte[])(SB_OID_SERPENT192_CBC);

					break;
				}
				
				case 28702: 
				{
					a = (byte[])(SB_OID_SERPENT256_CBC);

					break;
				}
				
				// ChaCha20 here, and the identity, Twofish and symmetric codes below, use
				// SB_OID_*_MIVAZO fields rather than the plain-named fields used for the other
				// ciphers.
				case 28708: 
				{
					a = (byte[])(SB_OID_CHACHA20_MIVAZO);

					break;
				}
				
				case 28682: 
				{
					a = (byte[])(SB_OID_IDENTITY_MIVAZO);

					break;
				}
				
				// Both 28689 (named plain "Twofish") and 28694 ("Twofish 128") give the 128-bit
				// Twofish OID, so no lookup from that OID back to a code can tell which of the two
				// was used.
				case 28689: case 28694: 
				{
					a = (byte[])(SB_OID_TWOFISH128_MIVAZO);

					break;
				}
				
				case 28696: 
				{
					a = (byte[])(SB_OID_TWOFISH256_MIVAZO);

					break;
				}
				
				case 28695: 
				{
					a = (byte[])(SB_OID_TWOFISH192_MIVAZO);

					break;
				}
				
				case 28706: 
				{
					a = (byte[])(SB_OID_SYMMETRIC_MIVAZO);

					break;
				}
				
				// The 289xx codes are digests. Their order in the switch does not follow numeric
				// order (MD5 is 28930, MD2 is 28931), so find cases by value, not by position.
				case 28929: 
				{
					a = (byte[])(SB_OID_SHA1);

					break;
				}
				
				case 28931: 
				{
					a = (byte[])(SB_OID_MD2);

					break;
				}
				
				case 28936: 
				{
					a = (byte[])(SB_OID_MD4);

					break;
				}
				
				case 28930: 
				{
					a = (byte[])(SB_OID_MD5);

					break;
				}
				
				case 28935: 
				{
					a = (byte[])(SB_OID_SHA224);

					break;
				}
				
				case 28932: 
				{
					a = (byte[])(SB_OID_SHA256);

					break;
				}
				
				case 28933: 
				{
					a = (byte[])(SB_OID_SHA384);

					break;
				}
				
				case 28934: 
				{
					a = (byte[])(SB_OID_SHA512);

					break;
				}
				
				case 28943: 
				{
					a = (byte[])(SB_OID_SHA3_224);

					break;
				}
				
				case 28946: 
				{
					a = (byte[])(SB_OID_SHA3_256);

					break;
				}
				
				case 28944: 
				{
					a = (byte[])(SB_OID_SHA3_384);

					break;
				}
				
				case 28945: 
				{
					a = (byte[])(SB_OID_SHA3_512);

					break;
				}
				
				case 28955: 
				{
					a = (byte[])(SB_OID_SHAKE_128);

					break;
				}
				
				case 28956: 
				{
					a = (byte[])(SB_OID_SHAKE_256);

					break;
				}
				
				// 28957 and 28958 are the variable-length SHAKE forms; their OIDs differ from the
				// fixed-length ones at 28955 and 28956.
				case 28957: 
				{
					a = (byte[])(SB_OID_SHAKE_128_LEN);

					break;
				}
				
				case 28958: 
				{
					a = (byte[])(SB_OID_SHAKE_256_LEN);
					
					break;
				}

				case 28947: 
				{
					a = (byte[])(SB_OID_BLAKE2S_128);
					
					break;
				}
				
				case 28948: 
				{
					a = (byte[])(SB_OID_BLAKE2S_160);
					
					break;
				}
				
				case 28949: 
				{
					a = (byte[])(SB_OID_BLAKE2S_224);
					
					break;
				}
				
				case 28950: 
				{
					a = (byte[])(SB_OID_BLAKE2S_256);
					
					break;
				}
				
				case 28951: 
				{
					a = (byte[])(SB_OID_BLAKE2B_160);
					
					break;
				}
				
				case 28952: 
				{
					a = (byte[])(SB_OID_BLAKE2B_256);
					
					break;
				}
				
				case 28953: 
				{
					a = (byte[])(SB_OID_BLAKE2B_384);
					
					break;
				}
				
				case 28954: 
				{
					a = (byte[])(SB_OID_BLAKE2B_512);

					break;
				}
				
				case 28937: 
				{
					a = (byte[])(SB_OID_RIPEMD160);

					break;
				}
				
				case 28942: 
				{
					a = (byte[])(SB_OID_POLY1305_MIVAZO);

					break;
				}
				
				case 28939: 
				{
					a = (byte[])(SB_OID_SSL3);

					break;
				}
				
				case 28941: 
				{
					a = (byte[])(SB_OID_WHIRLPOOL);

					break;
				}
				
				// 29441 to 29446 are HMAC with SHA-1, SHA-224, SHA-256, SHA-384, SHA-512 and MD5.
				// 29447 (HMAC RIPEMD) and 29448 (HMAC) have names but no case here.
				case 29446: 
				{
					a = (byte[])(SB_OID_HMACMD5);

					break;
				}
				
				case 29441: 
				{
					a = (byte[])(SB_OID_HMACSHA1);

					break;
				}
				
				case 29442: 
				{
					a = (byte[])(SB_OID_HMACSHA224);

					break;
				}
				
				case 29443: 
				{
					a = (byte[])(SB_OID_HMACSHA256);

					break;
				}
				
				case 29444: 
				{
					a = (byte[])(SB_OID_HMACSHA384);

					break;
				}
				
				case 29445: 
				{
					a = (byte[])(SB_OID_HMACSHA512);

					break;
				}
				
				// For the four HMAC SHA3 codes, 29463 to 29466, the OID depends on
				// G_UsePrivateSHA3OIDs at call time: true gives the SB_OID_MIVAZO_ALGS_* value,
				// false the SB_OID_HMACSHA3_* one. Changing the flag changes the bytes returned
				// from then on, so OIDs produced under one setting differ from those produced
				// under the other.
				case 29463: 
				{
					a = (byte[])(G_UsePrivateSHA3OIDs ? (byte[])(SB_OID_MIVAZO_ALGS_HMAC_SHA3_224) : (byte[])(SB_OID_HMACSHA3_224));

					break;
				}
				
				case 29464: 
				{
					a = (byte[])(G_UsePrivateSHA3OIDs ? (byte[])(SB_OID_MIVAZO_ALGS_HMAC_SHA3_256) : (byte[])(SB_OID_HMACSHA3_256));

					break;
				}
				
				case 29465: 
				{
					a = (byte[])(G_UsePrivateSHA3OIDs ? (byte[])(SB_OID_MIVAZO_ALGS_HMAC_SHA3_384) : (byte[])(SB_OID_HMACSHA3_384));

					break;
				}
				
				case 29466: 
				{
					a = (byte[])(G_UsePrivateSHA3OIDs ? (byte[])(SB_OID_MIVAZO_ALGS_HMAC_SHA3_512) : (byte[])(SB_OID_HMACSHA3_512));

					break;
				}

				// The HMAC BLAKE2 codes 29467 to 29474 ignore that flag and give a single OID
				// each.
				case 29467: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2S_128);
					
					break;
				}
				
				case 29468: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2S_160);
					
					break;
				}
				
				case 29469: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2S_224);
					
					break;
				}
				
				case 29470: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2S_256);
					
					break;
				}
				
				case 29471: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2B_160);
					
					break;
				}
				
				case 29472: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2B_256);
					
					break;
				}
				
				case 29473: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2B_384);
					
					break;
				}
				
				case 29474: 
				{
					a = (byte[])(SB_OID_HMACBLAKE2B_512);

					break;
				}

				// UMAC codes 29456 to 29459 are ordered by tag size, from 32 to 128 bits.
				case 29456: 
				{
					a = (byte[])(SB_OID_UMAC32);

					break;
				}
				
				case 29457: 
				{
					a = (byte[])(SB_OID_UMAC64);

					break;
				}
				
				case 29458: 
				{
					a = (byte[])(SB_OID_UMAC96);

					break;
				}
				
				case 29459: 
				{
					a = (byte[])(SB_OID_UMAC128);

					break;
				}
				
				// GOST codes are spread over the cipher (28707), MAC (29460), digest (28940) and
				// key-type (29700, 29706) ranges.
				case 28707: 
				{
					a = (byte[])(SB_OID_GOST_28147_1989);

					break;
				}
				
				case 29460: 
				{
					a = (byte[])(SB_OID_GOST_28147_1989_MAC);

					break;
				}
				
				case 28940: 
				{
					a = (byte[])(SB_OID_GOST_R3411_1994);

					break;
				}
				
				case 29700: 
				{
					a = (byte[])(SB_OID_GOST_R3410_1994);

					break;
				}
				
				case 29706: 
				{
					a = (byte[])(SB_OID_GOST_R3410_2001);

					break;
				}
				
				// AEAD codes 29953 to 29959 are ChaCha20/Poly1305, then AES GCM, then AES CCM,
				// each AES mode in key sizes 128, 192 and 256.
				case 29953: 
				{
					a = (byte[])(SB_OID_AEAD_CHACHA20_POLY1305);

					break;
				}
				
				case 29954: 
				{
					a = (byte[])(SB_OID_AES128_GCM);

					break;
				}
				
				case 29955: 
				{
					a = (byte[])(SB_OID_AES192_GCM);

					break;
				}
				
				case 29956: 
				{
					a = (byte[])(SB_OID_AES256_GCM);

					break;
				}
				
				case 29957: 
				{
					a = (byte[])(SB_OID_AES128_CCM);

					break;
				}
				
				case 29958: 
				{
					a = (byte[])(SB_OID_AES192_CCM);

					break;
				}
				
				case 29959: 
				{
					a = (byte[])(SB_OID_AES256_CCM);

					break;
				}
				
				// These low codes share OIDs with the 297xx key types above: 0 with 29697, 4 with
				// 29698, 6 with 29703 and 14 with 29699. Code 13 (RIPEMD-160 with RSA) gets its
				// signature OID here; the other RSA, DSA and ECDSA digest variants, such as 1 to 3
				// and 5, reach the default.
				case 0: 
				{
					a = (byte[])(SB_OID_RSAENCRYPTION);

					break;
				}
				case 13: 
				{
					a = (byte[])(SB_OID_RSASIGNATURE_RIPEMD160);

					break;
				}

				case 4: 
				{
					a = (byte[])(SB_OID_DSA);

					break;
				}
				
				case 6: 
				{
					a = (byte[])(SB_OID_DH);

					break;
				}
				
				case 14: 
				{
					a = (byte[])(SB_OID_ELGAMAL);
					
					break;
				}
				
				// Any code not listed above, including the RSA, DSA and ECDSA digest-signature
				// codes other than 13, is resolved by GetOIDBySigAlgorithm. This method adds no
				// fallback of its own.
				default:
				{
					a = GetOIDBySigAlgorithm(Algorithm);

					break;
				}
			}

			return a;
		}

		/// <summary>
		/// Returns a display name for an algorithm code by a fixed switch. Where a signature code
		/// and a key-type code describe the same algorithm, both get the same name; for example, 4
		/// and 29698 both give "DSA". Unlisted codes end in the nested default and produce "Unknown
		/// (0x....)", so the result is never null.
		/// </summary>
		public static string GetAlgorithmNameByAlgorithm(int Algorithm)
		{
			string a;
			int b = Algorithm;
			switch (b)
			{
				
				case 0: 
				{
					a = "RSA";

					break;
				}
				
				case 1: 
				{
					a = "MD2 with RSA encryption";

					break;
				}
				
				case 2: 
				{
					a = "MD5 with RSA encryption";

					break;
				}
				
				case 3: 
				{
					a = "SHA-1 with RSA encryption";

					break;
				}
				
				case 4: 
				{
					a = "DSA";

					break;
				}
				
				case 5: 
				{
					a = "SHA-1 with DSA";

					break;
				}

				// DSA with SHA-224 and SHA-256 (34, 35), with SHA3 (60, 61, 94, 95) and with
				// BLAKE2S (86, 87) sit outside the 1 to 33 block, so the DSA codes are not
				// contiguous.
				case 34: 
				{
					a = "SHA-224 with DSA";

					break;
				}
				
				case 35: 
				{
					a = "SHA-256 with DSA";

					break;
				}
				
				case 60: 
				{
					a = "SHA3-224 with DSA";

					break;
				}
				
				case 61: 
				{
					a = "SHA3-256 with DSA";

					break;
				}
				
				case 94: 
				{
					a = "SHA3-384 with DSA";

					break;
				}
				
				case 95: 
				{
					a = "SHA3-512 with DSA";

					break;
				}

				case 86: 
				{
					a = "BLAKE2S-224 with DSA";

					break;
				}
				
				case 87: 
				{
					a = "BLAKE2S-256 with DSA";

					break;
				}

				case 6: 
				{
					a = "DH";

					break;
				}
				
				case 7: 
				{
					a = "SHA-224 with RSA encryption";

					break;
				}
				
				case 8: 
				{
					a = "SHA-256 with RSA encryption";

					break;
				}
				
				case 9: 
				{
					a = "SHA-384 with RSA encryption";

					break;
				}
				
				case 10: 
				{
					a = "SHA-512 with RSA encryption";

					break;
				}
				
				case 48: 
				{
					a = "SHA3-224 with RSA encryption";

					break;
				}
				
				case 49: 
				{
					a = "SHA3-256 with RSA encryption";

					break;
				}
				
				case 50: 
				{
					a = "SHA3-384 with RSA encryption";

					break;
				}
				
				case 51: 
				{
					a = "SHA3-512 with RSA encryption";

					break;
				}

				case 62: 
				{
					a = "BLAKE2S-128 with RSA encryption";
					
					break;
				}
				
				case 63: 
				{
					a = "BLAKE2S-160 with RSA encryption";
					
					break;
				}
				
				case 64: 
				{
					a = "BLAKE2S-224 with RSA encryption";
					
					break;
				}
				
				case 65: 
				{
					a = "BLAKE2S-256 with RSA encryption";
					
					break;
				}
				
				case 66: 
				{
					a = "BLAKE2B-160 with RSA encryption";
					
					break;
				}
				
				case 67: 
				{
					a = "BLAKE2B-256 with RSA encryption";
					
					break;
				}
				
				case 68: 
				{
					a = "BLAKE2B-384 with RSA encryption";
					
					break;
				}
				
				case 69: 
				{
					a = "BLAKE2B-512 with RSA encryption";
					
					break;
				}

				// RSA-PSS (11) and RSA-OAEP (12) have names here but no case in GetOIDByAlgorithm,
				// which passes them to GetOIDBySigAlgorithm.
				case 11: 
				{
					a = "RSA-PSS";

					break;
				}
				
				case 12: 
				{
					a = "RSA-OAEP";

					break;
				}
				
				case 13: 
				{
					a = "RIPEMD-160 with RSA signature";

					break;
				}
				
				case 14: 
				{
					a = "ElGamal";

					break;
				}
				
				case 15: 
				{
					a = "SHA-1 with ECDSA";

					break;
				}
				
				// 16 and 22 name ECDSA forms whose digest is not fixed by the code;
				// GetHashAlgorithmBySigAlgorithm returns its unknown value for both.
				case 16: 
				{
					a = "Recommended ECDSA";

					break;
				}
				
				case 17: 
				{
					a = "SHA-224 with ECDSA";

					break;
				}
				
				case 18: 
				{
					a = "SHA-256 with ECDSA";

					break;
				}
				
				case 19: 
				{
					a = "SHA-384 with ECDSA";

					break;
				}
				
				case 20: 
				{
					a = "SHA-512 with ECDSA";

					break;
				}
				
				case 52: 
				{
					a = "SHA3-224 with ECDSA";

					break;
				}
				
				case 53: 
				{
					a = "SHA3-256 with ECDSA";

					break;
				}
				
				case 54: 
				{
					a = "SHA3-384 with ECDSA";

					break;
				}
				
				case 55: 
				{
					a = "SHA3-512 with ECDSA";

					break;
				}

				case 70: 
				{
					a = "BLAKE2S-128 with ECDSA";
					
					break;
				}
				
				case 71: 
				{
					a = "BLAKE2S-160 with ECDSA";
					
					break;
				}
				
				case 72: 
				{
					a = "BLAKE2S-224 with ECDSA";
					
					break;
				}
				
				case 73: 
				{
					a = "BLAKE2S-256 with ECDSA";
					
					break;
				}
				
				case 74: 
				{
					a = "BLAKE2B-160 with ECDSA";
					
					break;
				}
				
				case 75: 
				{
					a = "BLAKE2B-256 with ECDSA";
					
					break;
				}
				
				case 76: 
				{
					a = "BLAKE2B-384 with ECDSA";
					
					break;
				}
				
				case 77: 
				{
					a = "BLAKE2B-512 with ECDSA";
					
					break;
				}

				case 21: 
				{
					a = "EC";

					break;
				}
				
				case 22: 
				{
					a = "Specified ECDSA";

					break;
				}
				
				// Codes 25 and 26 combine the GOST digest with each signature scheme, and
				// GetHashAlgorithmBySigAlgorithm maps both to digest code 28940.
				case 23: 
				{
					a = "GOST R 34.10-94";

					break;
				}
				
				case 24: 
				{
					a = "GOST R 34.10-01";

					break;
				}
				
				case 25: 
				{
					a = "GOST R 34.11 with R 34.10-94";

					break;
				}
				
				case 26: 
				{
					a = "GOST R 34.11 with R 34.10-01";

					break;
				}
				
				case 33: 
				{
					a = "Whirlpool with RSA encryption";

					break;
				}
				
				// 88 to 92 get distinct names, although GetOIDByAlgorithm maps all five to the
				// same public key OID, so GetAlgorithmNameByOID cannot show which of them was
				// used.
				case 88: 
				{
					a = "Ed25519";

					break;
				}
				
				case 89: 
				{
					a = "Ed448";

					break;
				}
				
				case 90: 
				{
					a = "Ed25519ph";

					break;
				}
				
				case 91: 
				{
					a = "Ed448ph";

					break;
				}
				
				case 92: 
				{
					a = "EdDSA";

					break;
				}
				
				case 93: 
				{
					a = "EdDSA signature";

					break;
				}

				case 96: 
				{
					a = "ML-DSA-44";
					
					break;
				}
				
				case 97: 
				{
					a = "ML-DSA-65";
					
					break;
				}
				
				case 98: 
				{
					a = "ML-DSA-87";
					
					break;
				}
				
				case 99: 
				{
					a = "HashML-DSA-44 with SHA-512";
					
					break;
				}
				
				case 100: 
				{
					a = "HashML-DSA-65 with SHA-512";
					
					break;
				}
				
				case 101: 
				{
					a = "HashML-DSA-87 with SHA-512";
					
					break;
				}
				
				case 102: 
				{
					a = "ML-KEM-512";
					
					break;
				}
				
				case 103: 
				{
					a = "ML-KEM-768";
					
					break;
				}
				
				case 104: 
				{
					a = "ML-KEM-1024";
					
					break;
				}

				case 28673: 
				{
					a = "RC4";

					break;
				}
				
				case 28674: 
				{
					a = "DES";

					break;
				}
				
				case 28675: 
				{
					a = "Triple DES";

					break;
				}
				
				case 28676: 
				{
					a = "RC2";

					break;
				}
				
				case 28677: 
				{
					a = "AES 128";

					break;
				}
				
				case 28678: 
				{
					a = "AES 192";

					break;
				}
				
				case 28679: 
				{
					a = "AES 256";

					break;
				}
				
				case 28682: 
				{
					a = "Identity";

					break;
				}
				
				case 28688: 
				{
					a = "Blowfish";

					break;
				}
				
				// 28689 gives plain "Twofish", while 28694 to 28696 give sized names; 28689 and
				// 28694 share the 128-bit OID.
				case 28689: 
				{
					a = "Twofish";

					break;
				}
				
				case 28690: 
				{
					a = "Camellia";

					break;
				}
				
				case 28691: 
				{
					a = "CAST-128";

					break;
				}
				
				case 28692: 
				{
					a = "IDEA";

					break;
				}
				
				case 28693: 
				{
					a = "Serpent";

					break;
				}
				
				case 28694: 
				{
					a = "Twofish 128";

					break;
				}
				
				case 28695: 
				{
					a = "Twofish 192";

					break;
				}
				
				case 28696: 
				{
					a = "Twofish 256";

					break;
				}
				
				case 28697: 
				{
					a = "Camellia 128";

					break;
				}
				
				case 28698: 
				{
					a = "Camellia 192";

					break;
				}
				
				case 28699: 
				{
					a = "Camellia 256";

					break;
				}
				
				case 28700: 
				{
					a = "Serpent 128";

					break;
				}
				
				case 28701: 
				{
					a = "Serpent 192";

					break;
				}
				
				case 28702: 
				{
					a = "Serpent 256";

					break;
				}
				
				case 28704: 
				{
					a = "SEED";

					break;
				}
				
				case 28705: 
				{
					a = "Rabbit";

					break;
				}
				case 28708: 
				{
					a = "ChaCha20";
					
					break;
				}

				case 28706: 
				{
					a = "Symmetric";

					break;
				}
				
				case 28707: 
				{
					a = "GOST 28149-89";

					break;
				}
				
				case 28929: 
				{
					a = "SHA-1";

					break;
				}
				
				case 28930: 
				{
					a = "MD5";

					break;
				}
				
				case 28931: 
				{
					a = "MD2";

					break;
				}
				
				case 28932: 
				{
					a = "SHA-256";

					break;
				}
				
				case 28933: 
				{
					a = "SHA-384";

					break;
				}
				
				case 28934: 
				{
					a = "SHA-512";

					break;
				}
				
				case 28935: 
				{
					a = "SHA-224";

					break;
				}
				
				case 28946: 
				{
					a = "SHA3-256";

					break;
				}
				
				case 28944: 
				{
					a = "SHA3-384";

					break;
				}
				
				case 28945: 
				{
					a = "SHA3-512";

					break;
				}
				
				case 28943: 
				{
					a = "SHA3-224";

					break;
				}

				case 28955: 
				{
					a = "SHAKE-128";
					
					break;
				}
				
				case 28956: 
				{
					a = "SHAKE-256";
					
					break;
				}
				
				case 28957: 
				{
					a = "SHAKE-128 (variable-length)";
					
					break;
				}
				
				case 28958: 
				{
					a = "SHAKE-256 (variable-length)";
					
					break;
				}
				
				case 28947: 
				{
					a = "BLAKE2S-128";
					
					break;
				}
				
				case 28948: 
				{
					a = "BLAKE2S-160";
					
					break;
				}
				
				case 28949: 
				{
					a = "BLAKE2S-224";
					
					break;
				}
				
				case 28950: 
				{
					a = "BLAKE2S-256";
					
					break;
				}
				
				case 28951: 
				{
					a = "BLAKE2B-160";
					
					break;
				}
				
				case 28952: 
				{
					a = "BLAKE2B-256";
					
					break;
				}
				
				case 28953: 
				{
					a = "BLAKE2B-384";
					
					break;
				}
				
				case 28954: 
				{
					a = "BLAKE2B-512";
					
					break;
				}
				
				case 28936: 
				{
					a = "MD4";

					break;
				}
				
				case 28937: 
				{
					a = "RIPEMD-160";

					break;
				}
				
				// CRC-32 (28938) and CRC-32C (28959) are named here but have no OID case in
				// GetOIDByAlgorithm.
				case 28938: 
				{
					a = "CRC-32";

					break;
				}
				
				case 28959: 
				{
					a = "CRC-32C";

					break;
				}

				case 28939: 
				{
					a = "SSL 3";

					break;
				}
				
				case 28940: 
				{
					a = "GOST R 34.11-94";

					break;
				}
				
				case 28941: 
				{
					a = "Whirlpool";

					break;
				}
				
				case 28942: 
				{
					a = "Poly1305";

					break;
				}

				case 29441: 
				{
					a = "HMAC SHA-1";

					break;
				}
				
				case 29442: 
				{
					a = "HMAC SHA-224";

					break;
				}
				
				case 29443: 
				{
					a = "HMAC SHA-256";

					break;
				}
				
				case 29444: 
				{
					a = "HMAC SHA-384";

					break;
				}
				
				case 29445: 
				{
					a = "HMAC SHA-512";

					break;
				}

				// HMAC SHA3 names do not depend on G_UsePrivateSHA3OIDs, although the OIDs for
				// these codes do.
				case 29463: 
				{
					a = "HMAC SHA3-224";

					break;
				}
				
				case 29464: 
				{
					a = "HMAC SHA3-256";

					break;
				}
				
				case 29465: 
				{
					a = "HMAC SHA3-384";

					break;
				}
				
				case 29466: 
				{
					a = "HMAC SHA3-512";

					break;
				}
				
				case 29467: 
				{
					a = "HMAC BLAKE2S-128";

					break;
				}
				
				case 29468: 
				{
					a = "HMAC BLAKE2S-160";

					break;
				}
				
				case 29469: 
				{
					a = "HMAC BLAKE2S-224";

					break;
				}
				
				case 29470: 
				{
					a = "HMAC BLAKE2S-256";

					break;
				}
				
				case 29471: 
				{
					a = "HMAC BLAKE2B-160";

					break;
				}
				
				case 29472: 
				{
					a = "HMAC BLAKE2B-256";

					break;
				}
				
				case 29473: 
				{
					a = "HMAC BLAKE2B-384";

					break;
				}
				
				case 29474: 
				{
					a = "HMAC BLAKE2B-512";

					break;
				}

				case 29446: 
				{
					a = "HMAC MD5";

					break;
				}
				
				case 29447: 
				{
					a = "HMAC RIPEMD";

					break;
				}
				
				case 29448: 
				{
					a = "HMAC";

					break;
				}
				
				case 29456: 
				{
					a = "UMAC-32";

					break;
				}
				
				case 29457: 
				{
					a = "UMAC-64";

					break;
				}
				
				case 29458: 
				{
					a = "UMAC-96";

					break;
				}
				
				case 29459: 
				{
					a = "UMAC-128";

					break;
				}
				
				// 29460 is the GOST 28147-89 MAC code and 29461 is a GOST R 34.11-94 code. The
				// GOST digest code 28940 carries that same name, so the display name alone does
				// not separate 28940 from 29461.
				case 29460: 
				{
					a = "GOST 28147-89";

					break;
				}
				
				case 29461: 
				{
					a = "GOST R 34.11-94";

					break;
				}

				// The key-type block runs from 29697 to 29709. Several names repeat those of low
				// codes (29697 and 0 are both "RSA"). 29704 (SRP), 29705 (ECDH), 29708 (ML-DSA)
				// and 29709 (ML-KEM) have names only, with no OID case in GetOIDByAlgorithm.
				case 29697: 
				{
					a = "RSA";

					break;
				}
				
				case 29698: 
				{
					a = "DSA";

					break;
				}
				
				case 29699: 
				{
					a = "ElGamal";

					break;
				}
				
				case 29700: 
				{
					a = "GOST R 34.10-94";

					break;
				}
				
				case 29701: 
				{
					a = "EC";

					break;
				}
				
				case 29702: 
				{
					a = "ECDSA";

					break;
				}
				
				case 29703: 
				{
					a = "DH";

					break;
				}
				
				case 29704: 
				{
					a = "SRP";

					break;
				}
				
				case 29705: 
				{
					a = "ECDH";

					break;
				}
				
				case 29706: 
				{
					a = "GOST R 34.10-01";

					break;
				}
				
				case 29707: 
				{
					a = "EdDSA";

					break;
				}
				
				case 29708: 
				{
					a = "ML-DSA";

					break;
				}
				case 29709: 
				{
					a = "ML-KEM";

					break;
				}

				case 29953: 
				{
					a = "ChaCha20/Poly1305";

					break;
				}
				
				case 29954: 
				{
					a = "AES-128 GCM";

					break;
				}
				
				case 29955: 
				{
					a = "AES-192 GCM";

					break;
				}
				
				case 29956: 
				{
					a = "AES-256 GCM";

					break;
				}
				
				case 29957: 
				{
					a = "AES-128 CCM";

					break;
				}
				
				case 29958: 
				{
					a = "AES-192 CCM";

					break;
				}
				
				case 29959: 
				{
					a = "AES-256 CCM";

					break;
				}
				
				// Codes 29185 to 29189 and 29217 to 29222 name password-based schemes by digest
				// and cipher; none of them has a case in GetOIDByAlgorithm.
				case 29185: 
				{
					a = "SHA1-RC4-128";

					break;
				}
				
				case 29186: 
				{
					a = "SHA1-RC4-40";

					break;
				}
				
				case 29187: 
				{
					a = "SHA1-3DES";

					break;
				}
				
				case 29188: 
				{
					a = "SHA1-RC2-128";

					break;
				}
				
				case 29189: 
				{
					a = "SHA1-RC2-40";

					break;
				}
				
				case 29217: 
				{
					a = "MD2-DES";

					break;
				}
				
				case 29218: 
				{
					a = "MD2-RC2";

					break;
				}
				
				case 29219: 
				{
					a = "MD5-DES";

					break;
				}
				
				case 29220: 
				{
					a = "MD5-RC2";

					break;
				}
				
				case 29221: 
				{
					a = "SHA1-DES";

					break;
				}
				
				case 29222: 
				{
					a = "SHA1-RC2";

					break;
				}

				// Codes missing from the outer switch reach this inner switch, which covers the
				// MGF and password-based scheme codes and then produces the unknown text. An outer
				// case with the same value would take precedence over an inner one.
				default:
				{
					switch (b)
					{
						// Of the MGF1 codes 513 to 520, only 513 and 514 are named here; 515 gives
						// "Unknown (0x0203)" even though GetOIDByAlgorithm has an OID for it.
						case 513: 
						{
							a = "MGF-1";

							break;
						}
						
						case 514: 
						{
							a = "SHA-1 with MGF-1";

							break;
						}
						
						// PBES1, PBES2, PBKDF1, PBKDF2 and PBMAC1 have names only;
						// GetOIDByAlgorithm sends these codes to its default.
						case 29249: 
						{
							a = "PBES1";

							break;
						}
						
						case 29250: 
						{
							a = "PBES2";

							break;
						}
						
						case 29265: 
						{
							a = "PBKDF1";

							break;
						}
						
						case 29266: 
						{
							a = "PBKDF2";

							break;
						}
						
						case 29281: 
						{
							a = "PBMAC1";

							break;
						}
						
						default:
						{
							// X4 pads to at least four uppercase hex digits. For example, 1 gives
							// "Unknown (0x0001)", 70000 gives "Unknown (0x11170)", and -1 prints
							// its two's-complement form, "Unknown (0xFFFFFFFF)".
							a = string.Format("Unknown (0x{0:X4})", Algorithm);
							break;
						}
					}

					break;
				}
			}

			return a;
		}

		/// <summary>
		/// Maps OID bytes to a display name in two steps: GetAlgorithmByOID turns the OID into a
		/// code, then GetAlgorithmNameByAlgorithm names that code. Whatever code the first step
		/// returns for an unrecognized OID is named by the second, which always returns a string.
		/// </summary>
		public static string GetAlgorithmNameByOID(byte[] OID)
		{
			string a = GetAlgorithmNameByAlgorithm(GetAlgorithmByOID(OID, false));
			return a;
		}

		/// <summary>
		/// Returns the digest code used by a signature algorithm code, with one case per digest
		/// grouping its RSA, ECDSA, DSA and unnamed variants. Codes without a case fall to the
		/// default and yield SB_ALGORITHM_UNKNOWN, so callers must check for that value. These
		/// include 0 (RSA), 11 (RSA-PSS), 16, 22, the EdDSA codes 88 to 93 and the ML-DSA codes,
		/// among them HashML-DSA 99 to 101.
		/// </summary>
		public static int GetHashAlgorithmBySigAlgorithm(int Algorithm)
		{
			int a;
			int b = Algorithm;
			switch (b)
			{
				
				case 1: 
				{
					a = (int)(SB_ALGORITHM_DGST_MD2);

					break;
				}
				
				case 2: 
				{
					a = (int)(SB_ALGORITHM_DGST_MD5);

					break;
				}
				
				// According to GetAlgorithmNameByAlgorithm, 3, 5 and 15 are SHA-1 with RSA, DSA
				// and ECDSA. 27 has no name there and would show as "Unknown (0x001B)".
				case 3: 
				case 5: 
				case 15: 
				case 27: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA1);

					break;
				}
				
				// SHA-224 is 7 (RSA), 17 (ECDSA), 34 (DSA) and the unnamed 28. SHA-256 follows the
				// same pattern with 8, 18, 35 and 29, while SHA-384 and SHA-512 have no DSA code.
				case 7: 
				case 17: 
				case 28: 
				case 34: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA224);

					break;
				}
				
				case 8: 
				case 18: 
				case 29: 
				case 35: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA256);

					break;
				}
				
				case 9: 
				case 19: 
				case 30: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA384);

					break;
				}
				
				case 10: 
				case 20: 
				case 31: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA512);

					break;
				}
				
				// SHA3 codes come in four blocks: RSA 48 to 51, ECDSA 52 to 55, unnamed 56 to 59,
				// and DSA 60, 61, 94, 95. Each digest's case takes the code at the same offset
				// from each block; for example, SHA3-256 is 49, 53, 57 and 61.
				case 48: 
				case 52: 
				case 56: 
				case 60: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA3_224);

					break;
				}
				
				case 49: 
				case 53: 
				case 57: 
				case 61: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA3_256);

					break;
				}
				
				case 50: 
				case 54: 
				case 58: 
				case 94: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA3_384);

					break;
				}
				
				case 51: 
				case 55: 
				case 59: 
				case 95: 
				{
					a = (int)(SB_ALGORITHM_DGST_SHA3_512);

					break;
				}

				// BLAKE2 codes follow the same layout, with RSA 62 to 69, ECDSA 70 to 77 and
				// unnamed 78 to 85, each block eight codes long. Only BLAKE2S-224 and BLAKE2S-256
				// also have DSA codes (86, 87).
				case 62: 
				case 70: 
				case 78: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2S_128);
					
					break;
				}
				
				case 63: 
				case 71: 
				case 79: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2S_160);
					
					break;
				}
				
				case 64: 
				case 72: 
				case 80: 
				case 86: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2S_224);
					
					break;
				}
				
				case 65: 
				case 73: 
				case 81: 
				case 87: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2S_256);
					
					break;
				}
				
				case 66: 
				case 74: 
				case 82: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2B_160);
					
					break;
				}
				
				case 67: 
				case 75: 
				case 83: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2B_256);
					
					break;
				}
				
				case 68: 
				case 76: 
				case 84: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2B_384);
					
					break;
				}
				
				case 69: 
				case 77: 
				case 85: 
				{
					a = (int)(SB_ALGORITHM_DGST_BLAKE2B_512);
					
					break;
				}

				// 13 is RIPEMD-160 with RSA; 32 has no name in GetAlgorithmNameByAlgorithm.
				case 13: 
				case 32: 
				{
					a = (int)(SB_ALGORITHM_DGST_RIPEMD160);

					break;
				}
				
				// The GOST signature codes 25 and 26 give the literal 28940. That is the code
				// GetAlgorithmNameByAlgorithm names "GOST R 34.11-94" and GetOIDByAlgorithm maps
				// to SB_OID_GOST_R3411_1994.
				case 25: 
				case 26: 
				{
					a = 28940;

					break;
				}
				
				case 33: 
				{
					a = (int)(SB_ALGORITHM_DGST_WHIRLPOOL);

					break;
				}
					
				// Any unlisted code, including non-signature codes such as the digest code 28929
				// itself, returns SB_ALGORITHM_UNKNOWN rather than throwing.
				default:
				{
					a = (int)(SB_ALGORITHM_UNKNOWN);
					break;
				}
			}

			return a;
		}
	}
#pragma warning restore
}
