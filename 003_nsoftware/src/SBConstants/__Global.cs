/*
 * Converts between integer algorithm constants and OID byte arrays for signature, hash and
 * key-agreement algorithms, as part of a static partial class whose OID fields and settings are
 * declared elsewhere. Number-to-OID lookups are switch statements that return the matching OID
 * field, or the value of SBUtils.__Global.EmptyArray() for an unknown number. OID-to-number
 * lookups compare byte contents in a fixed order and return 32767 when nothing matches. The static
 * flag G_UsePrivateSHA3OIDs picks between two OID fields for several SHA-3 signature constants.
 * GetAlgorithmByOID runs OptionallyInitializeKnownOIDList before it reads the list G_KnownOIDs.
 */
using System.Net.Sockets;


namespace SBConstants
{
	public partial class __Global
	{
		#region ImplementationsConsts and Methods

		/// <summary>
		/// Maps a signature algorithm constant to its OID by a direct switch. The order of the
		/// cases does not matter, since each label is distinct. The SHA-3 cases 48 to 61 read
		/// G_UsePrivateSHA3OIDs on every call, so changing the flag changes later results for the
		/// same input. Cases 94 and 95 return one OID whatever the flag holds.
		/// </summary>
		public static byte[] GetOIDBySigAlgorithm(int Algorithm)
		{
			byte[] result;
			switch (Algorithm)
			{
				case 1:
					result = SB_OID_MD2_RSAENCRYPTION;
					break;
				case 2:
					result = SB_OID_MD5_RSAENCRYPTION;
					break;
				case 3:
					result = SB_OID_SHA1_RSAENCRYPTION;
					break;
				case 11:
					result = SB_OID_RSAPSS;
					break;
				case 12:
					result = SB_OID_RSAOAEP;
					break;
				case 5:
					result = SB_OID_SHA1_DSA;
					break;
				case 34:
					result = SB_OID_DSA_SHA224;
					break;
				case 35:
					result = SB_OID_DSA_SHA256;
					break;
				// When G_UsePrivateSHA3OIDs is set, the _INT field is returned in place of the
				// other one. The cases for 61, 48 to 51, 52 to 55 and 56 to 59 follow the same
				// pattern.
				case 60:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_DSA_SHA3_224_INT;
					else
						result = SB_OID_DSA_SHA3_224;
					break;
				case 61:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_DSA_SHA3_256_INT;
					else
						result = SB_OID_DSA_SHA3_256;
					break;
				case 94:
					result = SB_OID_DSA_SHA3_384;
					break;
				case 95:
					result = SB_OID_DSA_SHA3_512;
					break;
				case 86:
					result = SB_OID_DSA_BLAKE2S_224_INT;
					break;
				case 87:
					result = SB_OID_DSA_BLAKE2S_256_INT;
					break;
				case 7:
					result = SB_OID_SHA224_RSAENCRYPTION;
					break;
				case 8:
					result = SB_OID_SHA256_RSAENCRYPTION;
					break;
				case 9:
					result = SB_OID_SHA384_RSAENCRYPTION;
					break;
				case 10:
					result = SB_OID_SHA512_RSAENCRYPTION;
					break;
				case 48:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_SHA3_224_RSAENCRYPTION_INT;
					else
						result = SB_OID_SHA3_224_RSAENCRYPTION;
					break;
				case 49:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_SHA3_256_RSAENCRYPTION_INT;
					else
						result = SB_OID_SHA3_256_RSAENCRYPTION;
					break;
				case 50:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_SHA3_384_RSAENCRYPTION_INT;
					else
						result = SB_OID_SHA3_384_RSAENCRYPTION;
					break;
				case 51:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_SHA3_512_RSAENCRYPTION_INT;
					else
						result = SB_OID_SHA3_512_RSAENCRYPTION;
					break;
				case 62:
					result = SB_OID_BLAKE2S_128_RSAENCRYPTION_INT;
					break;
				case 63:
					result = SB_OID_BLAKE2S_160_RSAENCRYPTION_INT;
					break;
				case 64:
					result = SB_OID_BLAKE2S_224_RSAENCRYPTION_INT;
					break;
				case 65:
					result = SB_OID_BLAKE2S_256_RSAENCRYPTION_INT;
					break;
				case 66:
					result = SB_OID_BLAKE2B_160_RSAENCRYPTION_INT;
					break;
				case 67:
					result = SB_OID_BLAKE2B_256_RSAENCRYPTION_INT;
					break;
				case 68:
					result = SB_OID_BLAKE2B_384_RSAENCRYPTION_INT;
					break;
				case 69:
					result = SB_OID_BLAKE2B_512_RSAENCRYPTION_INT;
					break;
				case 13:
					result = SB_OID_RSASIGNATURE_RIPEMD160;
					break;
				case 15:
					result = SB_OID_ECDSA_SHA1;
					break;
				case 16:
				// Both 16 and 29702 return SB_OID_ECDSA_RECOMMENDED. Starting from that OID alone,
				// you cannot tell which of the two constants was passed in.
				case 29702:
					result = SB_OID_ECDSA_RECOMMENDED;
					break;
				case 17:
					result = SB_OID_ECDSA_SHA224;
					break;
				case 18:
					result = SB_OID_ECDSA_SHA256;
					break;
				case 19:
					result = SB_OID_ECDSA_SHA384;
					break;
				case 20:
					result = SB_OID_ECDSA_SHA512;
					break;
				case 52:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_SHA3_224_INT;
					else
						result = SB_OID_ECDSA_SHA3_224;
					break;
				case 53:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_SHA3_256_INT;
					else
						result = SB_OID_ECDSA_SHA3_256;
					break;
				case 54:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_SHA3_384_INT;
					else
						result = SB_OID_ECDSA_SHA3_384;
					break;
				case 55:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_SHA3_512_INT;
					else
						result = SB_OID_ECDSA_SHA3_512;
					break;
				case 70:
					result = SB_OID_ECDSA_BLAKE2S_128_INT;
					break;
				case 71:
					result = SB_OID_ECDSA_BLAKE2S_160_INT;
					break;
				case 72:
					result = SB_OID_ECDSA_BLAKE2S_224_INT;
					break;
				case 73:
					result = SB_OID_ECDSA_BLAKE2S_256_INT;
					break;
				case 74:
					result = SB_OID_ECDSA_BLAKE2B_160_INT;
					break;
				case 75:
					result = SB_OID_ECDSA_BLAKE2B_256_INT;
					break;
				case 76:
					result = SB_OID_ECDSA_BLAKE2B_384_INT;
					break;
				case 77:
					result = SB_OID_ECDSA_BLAKE2B_512_INT;
					break;
				case 22:
					result = SB_OID_ECDSA_SPECIFIED;
					break;
				case 27:
					result = SB_OID_ECDSA_PLAIN_SHA1;
					break;
				case 28:
					result = SB_OID_ECDSA_PLAIN_SHA224;
					break;
				case 29:
					result = SB_OID_ECDSA_PLAIN_SHA256;
					break;
				case 30:
					result = SB_OID_ECDSA_PLAIN_SHA384;
					break;
				case 31:
					result = SB_OID_ECDSA_PLAIN_SHA512;
					break;
				case 56:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_PLAIN_SHA3_224_INT;
					else
						result = SB_OID_ECDSA_PLAIN_SHA3_224;
					break;
				case 57:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_PLAIN_SHA3_256_INT;
					else
						result = SB_OID_ECDSA_PLAIN_SHA3_256;
					break;
				case 58:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_PLAIN_SHA3_384_INT;
					else
						result = SB_OID_ECDSA_PLAIN_SHA3_384;
					break;
				case 59:
					if (G_UsePrivateSHA3OIDs)
						result = SB_OID_ECDSA_PLAIN_SHA3_512_INT;
					else
						result = SB_OID_ECDSA_PLAIN_SHA3_512;
					break;
				case 78:
					result = SB_OID_ECDSA_PLAIN_BLAKE2S_128_INT;
					break;
				case 79:
					result = SB_OID_ECDSA_PLAIN_BLAKE2S_160_INT;
					break;
				case 80:
					result = SB_OID_ECDSA_PLAIN_BLAKE2S_224_INT;
					break;
				case 81:
					result = SB_OID_ECDSA_PLAIN_BLAKE2S_256_INT;
					break;
				case 82:
					result = SB_OID_ECDSA_PLAIN_BLAKE2B_160_INT;
					break;
				case 83:
					result = SB_OID_ECDSA_PLAIN_BLAKE2B_256_INT;
					break;
				case 84:
					result = SB_OID_ECDSA_PLAIN_BLAKE2B_384_INT;
					break;
				case 85:
					result = SB_OID_ECDSA_PLAIN_BLAKE2B_512_INT;
					break;
				case 32:
					result = SB_OID_ECDSA_PLAIN_RIPEMD160;
					break;
				case 25:
					result = SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994;
					break;
				case 26:
					result = SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001;
					break;
				case 33:
					result = SB_OID_WHIRLPOOL_RSAENCRYPTION_MIVAZO;
					break;
				case 88:
					result = SB_OID_EDDSA_ED25519;
					break;
				case 89:
					result = SB_OID_EDDSA_ED448;
					break;
				case 90:
					result = SB_OID_EDDSA_ED25519_PH;
					break;
				case 91:
					result = SB_OID_EDDSA_ED448_PH;
					break;
				case 93:
					result = SB_OID_EDDSA_SIGNATURE;
					break;
				case 96:
					result = SB_OID_MLDSA_44;
					break;
				case 97:
					result = SB_OID_MLDSA_65;
					break;
				case 98:
					result = SB_OID_MLDSA_87;
					break;
				case 99:
					result = SB_OID_HASH_MLDSA_44_SHA512;
					break;
				case 100:
					result = SB_OID_HASH_MLDSA_65_SHA512;
					break;
				case 101:
					result = SB_OID_HASH_MLDSA_87_SHA512;
					break;
				case 102:
					result = SB_OID_MLKEM_512;
					break;
				case 103:
					result = SB_OID_MLKEM_768;
					break;
				case 104:
					result = SB_OID_MLKEM_1024;
					break;
				// Unknown constants do not throw. Callers should test the length of the result,
				// not only whether it is null.
				default:
					result = SBUtils.__Global.EmptyArray();
					break;
			}
			return result;
		}

		/// <summary>
		/// Compares OID against each known hash OID in turn by content, not by reference, and the
		/// first match wins. For example, an array whose bytes equal SB_OID_SHA256 gives 28932.
		/// GetOIDByHashAlgorithm(28932) returns SB_OID_SHA256, so the 28 pairs here round-trip as
		/// long as their OID contents all differ.
		/// </summary>
		public static int GetHashAlgorithmByOID(byte[] OID)
		{
			// Each branch of the chain below assigns result, including the final else. This
			// starting value is therefore overwritten in every case, and unmatched input still
			// ends at 32767.
			int result = 32767;

			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA1))
				result = 28929;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_MD2))
				result = 28931;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_MD4))
				result = 28936;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_MD5))
				result = 28930;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA224))
				result = 28935;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA256))
				result = 28932;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA384))
				result = 28933;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA512))
				result = 28934;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA3_224))
				result = 28943;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA3_256))
				result = 28946;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA3_384))
				result = 28944;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHA3_512))
				result = 28945;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHAKE_128))
				result = 28955;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHAKE_256))
				result = 28956;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHAKE_128_LEN))
				result = 28957;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_SHAKE_256_LEN))
				result = 28958;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_128))
				result = 28947;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_160))
				result = 28948;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_224))
				result = 28949;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2S_256))
				result = 28950;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_160))
				result = 28951;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_256))
				result = 28952;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_384))
				result = 28953;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_BLAKE2B_512))
				result = 28954;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_RIPEMD160))
				result = 28937;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_GOST_R3411_1994))
				result = 28940;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_WHIRLPOOL))
				result = 28941;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_POLY1305_MIVAZO))
				result = 28942;
			else
				result = 32767;
			return result;
		}


		/// <summary>
		/// Inverse of GetHashAlgorithmByOID over the same 28 constants. If you add a hash to one of
		/// the two methods, add it to the other, or the round trip breaks. A number outside the
		/// list, such as the 32767 fallback, yields the value of EmptyArray().
		/// </summary>
		public static byte[] GetOIDByHashAlgorithm(int Algorithm)
		{
			byte[] result;
			switch (Algorithm)
			{
				case 28929:
					result = SB_OID_SHA1;
					break;
				case 28931:
					result = SB_OID_MD2;
					break;
				case 28936:
					result = SB_OID_MD4;
					break;
				case 28930:
					result = SB_OID_MD5;
					break;
				case 28935:
					result = SB_OID_SHA224;
					break;
				case 28932:
					result = SB_OID_SHA256;
					break;
				case 28933:
					result = SB_OID_SHA384;
					break;
				case 28934:
					result = SB_OID_SHA512;
					break;
				case 28943:
					result = SB_OID_SHA3_224;
					break;
				case 28946:
					result = SB_OID_SHA3_256;
					break;
				case 28944:
					result = SB_OID_SHA3_384;
					break;
				case 28945:
					result = SB_OID_SHA3_512;
					break;
				case 28955:
					result = SB_OID_SHAKE_128;
					break;
				case 28956:
					result = SB_OID_SHAKE_256;
					break;
				case 28957:
					result = SB_OID_SHAKE_128_LEN;
					break;
				case 28958:
					result = SB_OID_SHAKE_256_LEN;
					break;
				case 28947:
					result = SB_OID_BLAKE2S_128;
					break;
				case 28948:
					result = SB_OID_BLAKE2S_160;
					break;
				case 28949:
					result = SB_OID_BLAKE2S_224;
					break;
				case 28950:
					result = SB_OID_BLAKE2S_256;
					break;
				case 28951:
					result = SB_OID_BLAKE2B_160;
					break;
				case 28952:
					result = SB_OID_BLAKE2B_256;
					break;
				case 28953:
					result = SB_OID_BLAKE2B_384;
					break;
				case 28954:
					result = SB_OID_BLAKE2B_512;
					break;
				case 28937:
					result = SB_OID_RIPEMD160;
					break;
				case 28940:
					result = SB_OID_GOST_R3411_1994;
					break;
				case 28941:
					result = SB_OID_WHIRLPOOL;
					break;
				case 28942:
					result = SB_OID_POLY1305_MIVAZO;
					break;
				default:
					result = SBUtils.__Global.EmptyArray();
					break;
			}
			return result;
		}

		/// <summary>
		/// Matches OID against the five key-agreement OIDs, which map to 30209 through 30213 in
		/// order. Unlike GetHashAlgorithmByOID, there is no closing else, so an unmatched OID keeps
		/// the starting value 32767.
		/// </summary>
		public static int GetKAAlgorithmByOID(byte[] OID)
		{
			int result = 32767;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_DH_SINGLEPASS_STDDH_SHA1KDF))
				result = 30209;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_DH_SINGLEPASS_STDDH_SHA224KDF))
				result = 30210;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_DH_SINGLEPASS_STDDH_SHA256KDF))
				result = 30211;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_DH_SINGLEPASS_STDDH_SHA384KDF))
				result = 30212;
			else if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_DH_SINGLEPASS_STDDH_SHA512KDF))
				result = 30213;

			return result;
		}

		/// <summary>
		/// Inverse of GetKAAlgorithmByOID for the same five constants. Any other number, including
		/// 32767, yields the value of EmptyArray().
		/// </summary>
		public static byte[] GetOIDByKAAlgorithm(int Algorithm)
		{
			byte[] result;
			switch (Algorithm)
			{
				case 30209:
					result = SB_OID_DH_SINGLEPASS_STDDH_SHA1KDF;
					break;
				case 30210:
					result = SB_OID_DH_SINGLEPASS_STDDH_SHA224KDF;
					break;
				case 30211:
					result = SB_OID_DH_SINGLEPASS_STDDH_SHA256KDF;
					break;
				case 30212:
					result = SB_OID_DH_SINGLEPASS_STDDH_SHA384KDF;
					break;
				case 30213:
					result = SB_OID_DH_SINGLEPASS_STDDH_SHA512KDF;
					break;
				default:
					result = SBUtils.__Global.EmptyArray();
					break;
			}
			return result;
		}

		/// <summary>
		/// Gives the hash constant that goes with each key-agreement constant, using the same
		/// numbers as GetHashAlgorithmByOID. For example, 30210 gives 28935, which
		/// GetOIDByHashAlgorithm turns into SB_OID_SHA224, and 30213 gives 28934 for SB_OID_SHA512.
		/// </summary>
		public static int GetHashAlgorithmByKAAlgorithm(int Algorithm)
		{
			int result;
			switch (Algorithm)
			{
				case 30209:
					result = 28929;
					break;
				case 30210:
					result = 28935;
					break;
				case 30211:
					result = 28932;
					break;
				case 30212:
					result = 28933;
					break;
				case 30213:
					result = 28934;
					break;
				// An unknown key-agreement constant, including the 32767 fallback from
				// GetKAAlgorithmByOID, does not produce an error value here. It produces 28932,
				// the constant that GetOIDByHashAlgorithm maps to SB_OID_SHA256.
				default:
					result = 28932;
					break;
			}
			return result;
		}

		/// <summary>
		/// Looks up any OID through the shared G_KnownOIDs list, not through the fixed tables
		/// above. If the list is still null after the initialization call, the result is 32767.
		/// When UseCryptoProvConstants is true, the value passes through NormalizeAlgorithmConstant
		/// after the lookup, and that includes the 32767 fallback.
		/// </summary>
		public static int GetAlgorithmByOID(byte[] OID, bool UseCryptoProvConstants = false)
		{
			// This call comes before the null check so that G_KnownOIDs is read only after the
			// initialization step has had a chance to run.
			OptionallyInitializeKnownOIDList();
			int result;
			if (G_KnownOIDs != null)
				result = G_KnownOIDs.GetAlgorithmByOID(OID);
			else
				result = 32767;
			if (UseCryptoProvConstants)
				result = NormalizeAlgorithmConstant(result);
			return result;
		}
		#endregion
	} // class __Global
} // namespace SBConstants
