using System;

namespace Core
{
	// The members of the first-commit CryptoHelpers.cs that the built CamelCase tranche names (ProviderSettings, CommonHelpers,
	// the crypto engines and CryptoKey2, CertificateManager's engine and entry), moved here unchanged (one enum name's
	// case mended: gnRegisteredID); the rest of the class stays out of the build in
	// CryptoHelpers.cs (it names the X.509 validator, certificate/CRL/OCSP storages, CMS and DC units).
	public partial class CryptoHelpers
	{
		// CertificateStorage's engine (Core.UrlCertificateStorage): moved unchanged from CryptoHelpers.cs.
		/// <summary>
		/// cvInvalid becomes 2 (the moved code also mapped a cvChainIncomplete, a value the first-commit SBX509 enum does not
		/// have; that label is dropped).
		/// </summary>
		public static int ConvertCertificateValidity(SBX509.TSBCertificateValidity Validity)
		{
			int result;
			switch (Validity)
			{
				case SBX509.TSBCertificateValidity.cvOk:
					result = 0;
					break;
				case SBX509.TSBCertificateValidity.cvSelfSigned:
					result = 1;
					break;
				case SBX509.TSBCertificateValidity.cvInvalid:
					result = 2;
					break;
				case SBX509.TSBCertificateValidity.cvChainUnvalidated:
					result = 3;
					break;
				default:
					result = 3;
					break;
			}
			return result;
		}

		/// <summary>
		/// Codes outside 0..3 become cvInvalid.
		/// </summary>
		public static SBX509.TSBCertificateValidity ConvertCertificateValidity(int Validity)
		{
			SBX509.TSBCertificateValidity result;
			switch (Validity)
			{
				case 0:
					result = SBX509.TSBCertificateValidity.cvOk;
					break;
				case 1:
					result = SBX509.TSBCertificateValidity.cvSelfSigned;
					break;
				case 2:
					result = SBX509.TSBCertificateValidity.cvInvalid;
					break;
				case 3:
					result = SBX509.TSBCertificateValidity.cvChainUnvalidated;
					break;
				// Unknown codes are treated as invalid rather than unvalidated.
				default:
					result = SBX509.TSBCertificateValidity.cvInvalid;
					break;
			}
			return result;
		}

		public static int PassThroughInt(int Value)
		{
			int res = Value;
			return res;
		}

		internal struct KeyUsageCounter
		{
			public int Mask;

			public int Total;
		}

		/// <summary>
		/// Adds Weight when all bits of Bit are present in Counter.Mask.
		/// </summary>
		internal static void AccumulateMatchingBit(ref CryptoHelpers.KeyUsageCounter Counter, int Bit, int Weight)
		{
			if (((int)Bit & Counter.Mask) == Bit)
				Counter.Total = (int)(Counter.Total + Weight);
		}

		/// <summary>
		/// Weights equal the bits, so the result is Mask restricted to its low nine bits. For
		/// example, 0x205 gives 5.
		/// </summary>
		public static int CountMatchingBits(int Mask)
		{
			CryptoHelpers.KeyUsageCounter r = default(CryptoHelpers.KeyUsageCounter);
			r.Mask = Mask;
			r.Total = 0;
			AccumulateMatchingBit(ref r, 1, 1);
			AccumulateMatchingBit(ref r, 2, 2);
			AccumulateMatchingBit(ref r, 4, 4);
			AccumulateMatchingBit(ref r, 8, 8);
			AccumulateMatchingBit(ref r, 16, 16);
			AccumulateMatchingBit(ref r, 32, 32);
			AccumulateMatchingBit(ref r, 64, 64);
			AccumulateMatchingBit(ref r, 128, 128);
			AccumulateMatchingBit(ref r, 256, 256);
			return r.Total;
		}

		/// <summary>
		/// Inverse of GetPublicKeyAlgorithmName lookup by id. Ids that are not listed give
		/// "Unknown".
		/// </summary>
		public static string GetPublicKeyAlgorithmName(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				case 29697:
					result = "RSA";
					break;
				case 29698:
					result = "DSA";
					break;
				case 29699:
					result = "ELGAMAL";
					break;
				case 29701:
					result = "EC";
					break;
				case 29702:
					result = "ECDSA";
					break;
				case 29703:
					result = "DH";
					break;
				case 29704:
					result = "SRP";
					break;
				case 29705:
					result = "ECDH";
					break;
				case 29707:
					result = "EDDSA";
					break;
				case 29708:
					result = "ML-DSA";
					break;
				case 29709:
					result = "ML-KEM";
					break;
				case 29706:
					result = "GOST_R3410_2001";
					break;
				case 29700:
					result = "GOST_R3410_1994";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		public static int GetSymmetricAlgorithmId(string Name)
		{
			int result = 32767;
			string c = Name;
			if (((c == null) ? 0 : c.Length) == 0)
				return result;
			if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28673), true) || SBStrUtils.__Global.StringEquals(Name, "RC4", true))
				result = 28673;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28674), true)
					|| SBStrUtils.__Global.StringEquals(Name, "DES", true))
				result = 28674;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28675), true)
					|| SBStrUtils.__Global.StringEquals(Name, "3DES", true) || SBStrUtils.__Global.StringEquals(Name, "Triple DES", true))
				result = 28675;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28676), true)
					|| SBStrUtils.__Global.StringEquals(Name, "RC2", true))
				result = 28676;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28677), true)
					|| SBStrUtils.__Global.StringEquals(Name, "AES128", true))
				result = 28677;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28678), true)
					|| SBStrUtils.__Global.StringEquals(Name, "AES192", true))
				result = 28678;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28679), true)
					|| SBStrUtils.__Global.StringEquals(Name, "AES256", true))
				result = 28679;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28682), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Identity", true))
				result = 28682;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28688), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Blowfish", true))
				result = 28688;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28691), true) || SBStrUtils.__Global.StringEquals(Name, "CAST128", true))
				result = 28691;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28692), true) || SBStrUtils.__Global.StringEquals(Name, "IDEA", true))
				result = 28692;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28689), true) || SBStrUtils.__Global.StringEquals(Name, "Twofish", true))
				result = 28689;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28694), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Twofish128", true))
				result = 28694;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28695), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Twofish192", true))
				result = 28695;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28696), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Twofish256", true))
				result = 28696;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28690), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Camellia", true))
				result = 28690;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28697), true) || SBStrUtils.__Global.StringEquals(Name, "Camellia128", true))
				result = 28697;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28698), true) || SBStrUtils.__Global.StringEquals(Name, "Camellia192", true))
				result = 28698;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28699), true) || SBStrUtils.__Global.StringEquals(Name, "Camellia256", true))
				result = 28699;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28693), true) || SBStrUtils.__Global.StringEquals(Name, "Serpent", true))
				result = 28693;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28700), true) || SBStrUtils.__Global.StringEquals(Name, "Serpent128", true))
				result = 28700;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28701), true) || SBStrUtils.__Global.StringEquals(Name, "Serpent192", true))
				result = 28701;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28702), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Serpent256", true))
				result = 28702;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28704), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SEED", true))
				result = 28704;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28705), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Rabbit", true))
				result = 28705;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28706), true)
					|| SBStrUtils.__Global.StringEquals(Name, "Generic", true))
				result = 28706;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28707), true)
					|| SBStrUtils.__Global.StringEquals(Name, "GOST", true))
				result = 28707;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28708), true)
					|| SBStrUtils.__Global.StringEquals(Name, "ChaCha20", true))
				result = 28708;
			// The OID fallback is used only when no name or number matched. A textual OID that is
			// malformed or unknown leaves 32767.
			if (result == 32767)
			{
				try
				{
					if (SBStrUtils.__Global.IsTextualOID(Name))
						result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(Name), false);
					else
						result = 32767;
				}
				catch (Exception)
				{
					result = 32767;
				}
			}
			return result;
		}

		public static string GetSymmetricAlgorithmName(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				case 28673:
					result = "RC4";
					break;
				case 28674:
					result = "DES";
					break;
				case 28675:
					result = "3DES";
					break;
				case 28676:
					result = "RC2";
					break;
				case 28677:
					result = "AES128";
					break;
				case 28678:
					result = "AES192";
					break;
				case 28679:
					result = "AES256";
					break;
				case 28682:
					result = "Identity";
					break;
				case 28688:
					result = "Blowfish";
					break;
				case 28691:
					result = "CAST128";
					break;
				case 28692:
					result = "IDEA";
					break;
				case 28689:
					result = "Twofish";
					break;
				case 28694:
					result = "Twofish128";
					break;
				case 28695:
					result = "Twofish192";
					break;
				case 28696:
					result = "Twofish256";
					break;
				case 28690:
					result = "Camellia";
					break;
				case 28697:
					result = "Camellia128";
					break;
				case 28698:
					result = "Camellia192";
					break;
				case 28699:
					result = "Camellia256";
					break;
				case 28693:
					result = "Serpent";
					break;
				case 28700:
					result = "Serpent128";
					break;
				case 28701:
					result = "Serpent192";
					break;
				case 28702:
					result = "Serpent256";
					break;
				case 28704:
					result = "SEED";
					break;
				case 28705:
					result = "Rabbit";
					break;
				case 28706:
					result = "Generic";
					break;
				case 28707:
					result = "GOST";
					break;
				case 28708:
					result = "ChaCha20";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// An empty value and an unrecognized value both yield cmDefault, so typos are not
		/// reported.
		/// </summary>
		public static SBSymmetricCrypto.TSBSymmetricCryptoMode GetSymmetricMode(string Value)
		{
			SBSymmetricCrypto.TSBSymmetricCryptoMode result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
			string c = Value;
			if (((c == null) ? 0 : c.Length) == 0)
				return result;
			if (SBStrUtils.__Global.StringEquals(Value, "ECB", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB;
			else if (SBStrUtils.__Global.StringEquals(Value, "CBC", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
			else if (SBStrUtils.__Global.StringEquals(Value, "CTR", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR;
			else if (SBStrUtils.__Global.StringEquals(Value, "CFB8", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8;
			else if (SBStrUtils.__Global.StringEquals(Value, "GCM", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM;
			else if (SBStrUtils.__Global.StringEquals(Value, "CCM", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM;
			else if (SBStrUtils.__Global.StringEquals(Value, "Poly1305", true)
					|| SBStrUtils.__Global.StringEquals(Value, "Poly", true))
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
			return result;
		}

		public static int GetHashAlgorithmId(string Name)
		{
			int result = 32767;
			string c = Name;
			if (((c == null) ? 0 : c.Length) == 0)
				return result;
			if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28929), true) || SBStrUtils.__Global.StringEquals(Name, "SHA1", true))
				result = 28929;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28932), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA256", true))
				result = 28932;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28933), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA384", true))
				result = 28933;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28934), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA512", true))
				result = 28934;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28935), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA224", true))
				result = 28935;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28931), true)
					|| SBStrUtils.__Global.StringEquals(Name, "MD2", true))
				result = 28931;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28936), true)
					|| SBStrUtils.__Global.StringEquals(Name, "MD4", true))
				result = 28936;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28930), true)
					|| SBStrUtils.__Global.StringEquals(Name, "MD5", true))
				result = 28930;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28937), true)
					|| SBStrUtils.__Global.StringEquals(Name, "RIPEMD160", true))
				result = 28937;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28938), true)
					|| SBStrUtils.__Global.StringEquals(Name, "CRC32", true))
				result = 28938;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28939), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SSL3", true))
				result = 28939;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28940), true)
					|| SBStrUtils.__Global.StringEquals(Name, "GOST1994", true))
				result = 28940;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28941), true)
					|| SBStrUtils.__Global.StringEquals(Name, "WHIRLPOOL", true))
				result = 28941;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28942), true)
					|| SBStrUtils.__Global.StringEquals(Name, "POLY1305", true))
				result = 28942;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28943), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_224", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-224", true))
				result = 28943;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28946), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_256", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-256", true))
				result = 28946;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28944), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_384", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-384", true))
				result = 28944;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28945), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_512", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-512", true))
				result = 28945;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28947), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2S_128", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2S-128", true))
				result = 28947;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28948), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2S_160", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2S-160", true))
				result = 28948;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28949), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2S_224", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2S-224", true))
				result = 28949;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28950), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2S_256", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2S-256", true))
				result = 28950;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28951), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2B_160", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2B-160", true))
				result = 28951;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28952), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2B_256", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2B-256", true))
				result = 28952;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28953), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2B_384", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2B-384", true))
				result = 28953;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28954), true)
					|| SBStrUtils.__Global.StringEquals(Name, "BLAKE2B_512", true) || SBStrUtils.__Global.StringEquals(Name, "BLAKE2B-512", true))
				result = 28954;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28955), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHAKE_128", true) || SBStrUtils.__Global.StringEquals(Name, "SHAKE-128", true))
				result = 28955;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28956), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHAKE_256", true) || SBStrUtils.__Global.StringEquals(Name, "SHAKE-256", true))
				result = 28956;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28957), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHAKE_128_LEN", true) || SBStrUtils.__Global.StringEquals(Name, "SHAKE-128-LEN", true))
				result = 28957;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(28958), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHAKE_256_LEN", true) || SBStrUtils.__Global.StringEquals(Name, "SHAKE-256-LEN", true))
				result = 28958;
			// If the OID lookup throws, result keeps 32767, the value meaning no match.
			if (result == 32767)
			{
				try
				{
					if (SBStrUtils.__Global.IsTextualOID(Name))
						result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(Name), false);
				}
				catch (Exception)
				{}
			}
			return result;
		}

		public static string GetHashAlgorithmName(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				case 28929:
					result = "SHA1";
					break;
				case 28932:
					result = "SHA256";
					break;
				case 28933:
					result = "SHA384";
					break;
				case 28934:
					result = "SHA512";
					break;
				case 28935:
					result = "SHA224";
					break;
				case 28931:
					result = "MD2";
					break;
				case 28936:
					result = "MD4";
					break;
				case 28930:
					result = "MD5";
					break;
				case 28937:
					result = "RIPEMD160";
					break;
				case 28938:
					result = "CRC32";
					break;
				case 28939:
					result = "SSL3";
					break;
				case 28940:
					result = "GOST1994";
					break;
				case 28941:
					result = "WHIRLPOOL";
					break;
				case 28942:
					result = "POLY1305";
					break;
				case 28943:
					result = "SHA3_224";
					break;
				case 28946:
					result = "SHA3_256";
					break;
				case 28944:
					result = "SHA3_384";
					break;
				case 28945:
					result = "SHA3_512";
					break;
				case 28947:
					result = "BLAKE2S_128";
					break;
				case 28948:
					result = "BLAKE2S_160";
					break;
				case 28949:
					result = "BLAKE2S_224";
					break;
				case 28950:
					result = "BLAKE2S_256";
					break;
				case 28951:
					result = "BLAKE2B_160";
					break;
				case 28952:
					result = "BLAKE2B_256";
					break;
				case 28953:
					result = "BLAKE2B_384";
					break;
				case 28954:
					result = "BLAKE2B_512";
					break;
				case 28955:
					result = "SHAKE_128";
					break;
				case 28956:
					result = "SHAKE_256";
					break;
				case 28957:
					result = "SHAKE_128_LEN";
					break;
				case 28958:
					result = "SHAKE_256_LEN";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// This uses a different id set from GetHashAlgorithmId for the same names. For example,
		/// "SHA256" is 29443 here and 28932 there, so the two cannot be interchanged.
		/// </summary>
		public static int GetDigestAlgorithmId(string Name)
		{
			int result = 32767;
			string c = Name;
			if (((c == null) ? 0 : c.Length) == 0)
				return result;
			if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29441), true) || SBStrUtils.__Global.StringEquals(Name, "SHA1", true))
				result = 29441;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29442), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA224", true))
				result = 29442;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29443), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA256", true))
				result = 29443;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29444), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA384", true))
				result = 29444;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29445), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA512", true))
				result = 29445;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29446), true)
					|| SBStrUtils.__Global.StringEquals(Name, "MD5", true))
				result = 29446;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29447), true)
					|| SBStrUtils.__Global.StringEquals(Name, "RIPEMD", true))
				result = 29447;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29463), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_224", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-224", true))
				result = 29463;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29464), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_256", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-256", true))
				result = 29464;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29465), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_384", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-384", true))
				result = 29465;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29466), true)
					|| SBStrUtils.__Global.StringEquals(Name, "SHA3_512", true) || SBStrUtils.__Global.StringEquals(Name, "SHA3-512", true))
				result = 29466;
			else if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(29448), true)
					|| SBStrUtils.__Global.StringEquals(Name, "HMAC", true))
				result = 29448;
			// This is the same OID fallback as for hash names. Any failure leaves 32767.
			if (result == 32767)
			{
				try
				{
					if (SBStrUtils.__Global.IsTextualOID(Name))
						result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(Name), false);
				}
				catch (Exception)
				{}
			}
			return result;
		}

		public static string GetDigestAlgorithmName(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				case 29441:
					result = "SHA1";
					break;
				case 29442:
					result = "SHA224";
					break;
				case 29443:
					result = "SHA256";
					break;
				case 29444:
					result = "SHA384";
					break;
				case 29445:
					result = "SHA512";
					break;
				case 29446:
					result = "MD5";
					break;
				case 29447:
					result = "RIPEMD";
					break;
				case 29463:
					result = "SHA3_224";
					break;
				case 29464:
					result = "SHA3_256";
					break;
				case 29465:
					result = "SHA3_384";
					break;
				case 29466:
					result = "SHA3_512";
					break;
				case 29448:
					result = "HMAC";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		public static string FindEcCurveName(int Curve)
		{
			string r = "";
			// The bound assumes at least 97 curve entries (0..96). An unmatched id returns "".
			int n = 96;
			for (int i = 0; i <= n; i++)
			{
				if (AlgorithmTables.SB_EC_CURVE_IDS[i] == Curve)
				{
					r = AlgorithmTables.SB_EC_CURVE_NAMES[i];
					break;
				}
			}
			return r;
		}

		public static int FindEcCurveId(string Name)
		{
			// This id is returned when no curve name matches.
			int r = 25088;
			int n = 96;
			for (int i = 0; i <= n; i++)
			{
				if (SBStrUtils.__Global.StringCompareIgnoreCase(Name, AlgorithmTables.SB_EC_CURVE_NAMES[i]) == 0)
				{
					r = AlgorithmTables.SB_EC_CURVE_IDS[i];
					break;
				}
			}
			return r;
		}

		/// <summary>
		/// Accepts "MGF1" or "513" and combines it with the hash id into a specific code from 514
		/// to 524. An unlisted hash gives the generic 513.
		/// </summary>
		public static int GetMgfAlgorithmId(string Name, int HashAlgorithm)
		{
			int result = 32767;
			if (SBStrUtils.__Global.StringEquals(Name, ValueUtilities.IntToString(513), true) || SBStrUtils.__Global.StringEquals(Name, "MGF1", true))
			{
				switch (HashAlgorithm)
				{
					case 28929:
						result = 514;
						break;
					case 28935:
						result = 515;
						break;
					case 28932:
						result = 516;
						break;
					case 28933:
						result = 517;
						break;
					case 28934:
						result = 518;
						break;
					case 28937:
						result = 519;
						break;
					case 28941:
						result = 520;
						break;
					case 28943:
						result = 521;
						break;
					case 28946:
						result = 522;
						break;
					case 28944:
						result = 523;
						break;
					case 28945:
						result = 524;
						break;
					default:
						result = 513;
						break;
				}
			}
			else
			{
				// A bare numeric name is accepted only if it is already one of the specific codes
				// 514..524. Any other text, including empty, returns 32767.
				int R = (int)ValueUtilities.ParseLongOrDefault(Name, -1);
				if (R == 514 || R == 515 || R == 516 || R == 517 || R == 518
						|| R == 519 || R == 520 || R == 521 || R == 522 || R == 523
						|| R == 524)
					result = (int)R;
			}
			return result;
		}

		/// <summary>
		/// Find common name RDN of certificate, try to return it 
		/// </summary>
		/// <param name="Rdn">
		/// Rdn is the name the function will try to represent
		/// </param>
		public static string GetFriendlyNameFromRDN(SBRDN.TElRelativeDistinguishedName Rdn)
		{
			byte[] Representation;
			string result;
			if (!StreamUtils.IsNotNull(Rdn))
			{
				result = "";
				return result;
			}

			Representation = Rdn.GetFirstValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			if (((Representation == null) ? 0 : Representation.Length) == 0)
				Representation = Rdn.GetFirstValueByOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
			if (((Representation == null) ? 0 : Representation.Length) == 0)
				Representation = Rdn.GetFirstValueByOID(SBConstants.__Global.SB_CERT_OID_NAME);
			if (((Representation == null) ? 0 : Representation.Length) > 0)
				result = SBStrUtils.__Global.UTF8ToStr(Representation);
			else
				result = Rdn.SaveToDNString();
			return result;
		}

		/// <summary>
		/// Key usage bits are read only when Included has bit 4, and extended usage bits only when
		/// Included has bit 2048. Without either, the result is 0.
		/// </summary>
		public static int ConvertKeyUsage(SBX509Ext.TElCertificateExtensions Extensions)
		{
			int Usage = 0;
			if ((4 & Extensions.Included) == 4)
			{
				if (Extensions.KeyUsage.DigitalSignature)
					Usage = Usage | 1;
				if (Extensions.KeyUsage.NonRepudiation)
					Usage = Usage | 2;
				if (Extensions.KeyUsage.KeyEncipherment)
					Usage = Usage | 4;
				if (Extensions.KeyUsage.DataEncipherment)
					Usage = Usage | 8;
				if (Extensions.KeyUsage.KeyAgreement)
					Usage = Usage | 16;
				if (Extensions.KeyUsage.KeyCertSign)
					Usage = Usage | 32;
				if (Extensions.KeyUsage.CRLSign)
					Usage = Usage | 64;
				if (Extensions.KeyUsage.EncipherOnly)
					Usage = Usage | 128;
				if (Extensions.KeyUsage.DecipherOnly)
					Usage = Usage | 256;
			}
			if ((2048 & Extensions.Included) == 2048)
			{
				if (Extensions.ExtendedKeyUsage.ServerAuthentication)
					Usage = Usage | 512;
				if (Extensions.ExtendedKeyUsage.ClientAuthentication)
					Usage = Usage | 1024;
				if (Extensions.ExtendedKeyUsage.CodeSigning)
					Usage = Usage | 2048;
				if (Extensions.ExtendedKeyUsage.EmailProtection)
					Usage = Usage | 4096;
				if (Extensions.ExtendedKeyUsage.TimeStamping)
					Usage = Usage | 8192;
				if (Extensions.ExtendedKeyUsage.OCSPSigning)
					Usage = Usage | 16384;
				if (Extensions.ExtendedKeyUsage.SmartCardLogon)
					Usage = Usage | 32768;
				if (Extensions.ExtendedKeyUsage.KeyPurposeClientAuth)
					Usage = Usage | 65536;
				if (Extensions.ExtendedKeyUsage.KeyPurposeKDC)
					Usage = Usage | 131072;
			}
			return Usage;
		}

		/// <summary>
		/// Sets or clears Included bits 4 and 2048 according to whether any flag of the group is
		/// set, so an all-zero group removes that extension.
		/// </summary>
		public static void ConvertKeyUsageBack(int KeyUsage, SBX509Ext.TElCertificateExtensions Extensions)
		{
			Extensions.KeyUsage.DigitalSignature = TestKeyUsageBit(1, KeyUsage);
			Extensions.KeyUsage.NonRepudiation = TestKeyUsageBit(2, KeyUsage);
			Extensions.KeyUsage.KeyEncipherment = TestKeyUsageBit(4, KeyUsage);
			Extensions.KeyUsage.DataEncipherment = TestKeyUsageBit(8, KeyUsage);
			Extensions.KeyUsage.KeyAgreement = TestKeyUsageBit(16, KeyUsage);
			Extensions.KeyUsage.KeyCertSign = TestKeyUsageBit(32, KeyUsage);
			Extensions.KeyUsage.CRLSign = TestKeyUsageBit(64, KeyUsage);
			Extensions.KeyUsage.EncipherOnly = TestKeyUsageBit(128, KeyUsage);
			Extensions.KeyUsage.DecipherOnly = TestKeyUsageBit(256, KeyUsage);

			if (Extensions.KeyUsage.DigitalSignature || Extensions.KeyUsage.NonRepudiation || Extensions.KeyUsage.KeyEncipherment
					|| Extensions.KeyUsage.DataEncipherment || Extensions.KeyUsage.KeyAgreement || Extensions.KeyUsage.KeyCertSign
					|| Extensions.KeyUsage.CRLSign || Extensions.KeyUsage.EncipherOnly || Extensions.KeyUsage.DecipherOnly)
				Extensions.Included = Extensions.Included | 4;
			else
				Extensions.Included = Extensions.Included & ~4;

			Extensions.ExtendedKeyUsage.ServerAuthentication = TestKeyUsageBit(512, KeyUsage);
			Extensions.ExtendedKeyUsage.ClientAuthentication = TestKeyUsageBit(1024, KeyUsage);
			Extensions.ExtendedKeyUsage.CodeSigning = TestKeyUsageBit(2048, KeyUsage);
			Extensions.ExtendedKeyUsage.EmailProtection = TestKeyUsageBit(4096, KeyUsage);
			Extensions.ExtendedKeyUsage.TimeStamping = TestKeyUsageBit(8192, KeyUsage);
			Extensions.ExtendedKeyUsage.OCSPSigning = TestKeyUsageBit(16384, KeyUsage);
			Extensions.ExtendedKeyUsage.SmartCardLogon = TestKeyUsageBit(32768, KeyUsage);
			Extensions.ExtendedKeyUsage.KeyPurposeClientAuth = TestKeyUsageBit(65536, KeyUsage);
			Extensions.ExtendedKeyUsage.KeyPurposeKDC = TestKeyUsageBit(131072, KeyUsage);
			if (Extensions.ExtendedKeyUsage.ServerAuthentication || Extensions.ExtendedKeyUsage.ClientAuthentication
					|| Extensions.ExtendedKeyUsage.CodeSigning || Extensions.ExtendedKeyUsage.EmailProtection
					|| Extensions.ExtendedKeyUsage.TimeStamping || Extensions.ExtendedKeyUsage.OCSPSigning
					|| Extensions.ExtendedKeyUsage.SmartCardLogon || Extensions.ExtendedKeyUsage.KeyPurposeClientAuth
					|| Extensions.ExtendedKeyUsage.KeyPurposeKDC)
				Extensions.Included = Extensions.Included | 2048;
			else
				Extensions.Included = Extensions.Included & ~2048;
		}

		/// <summary>
		/// True only when every bit of Bit is set in KeyUsage. Callers pass single bits.
		/// </summary>
		internal static bool TestKeyUsageBit(int Bit, int KeyUsage)
		{
			bool R = ((int)Bit & KeyUsage) == Bit;
			return R;
		}

		/// <summary>
		/// Formats outside 1..4 throw.
		/// </summary>
		public static int MapCertificateFormat(int Format)
		{
			int result = 0;
			switch (Format)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				case 4:
					result = 4;
					break;
				default:
					ValueUtilities.ThrowError("Format not supported by X.509 certificates");
					break;
			}
			return result;
		}

		/// <summary>
		/// Input 5 becomes 4 and 7 becomes 5. Inputs 3 and 4 are rejected.
		/// </summary>
		public static int MapPrivateKeyFormat(int Format)
		{
			int result = 0;
			switch (Format)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 5:
					result = 4;
					break;
				case 7:
					result = 5;
					break;
				case 6:
					result = 6;
					break;
				default:
					ValueUtilities.ThrowError("Format not supported by X.509 private keys");
					break;
			}
			return result;
		}

		/// <summary>
		/// The loop bound assumes both tables hold at least 94 entries (indexes 0..93). It must
		/// change together with the tables. An unmatched name returns 32767.
		/// </summary>
		public static int FindPublicKeyAlgorithmId(string Name)
		{
			int r = 32767;
			int n = 93;
			for (int i = 0; i <= n; i++)
			{
				if (SBStrUtils.__Global.StringCompareIgnoreCase(Name, AlgorithmTables.SB_CERT_PUBLICKEY_ALGORITHM_NAMES[i]) == 0)
				{
					r = AlgorithmTables.SB_CERT_PUBLICKEY_ALGORITHM_IDS[i];
					break;
				}
			}
			return r;
		}

		/// <summary>
		/// Returns the first table entry whose id matches, so for a duplicated id the earlier name
		/// wins.
		/// </summary>
		public static string FindPublicKeyAlgorithmName(int Algorithm)
		{
			string r = "Unknown";
			int n = 93;
			for (int i = 0; i <= n; i++)
			{
				if (Algorithm == AlgorithmTables.SB_CERT_PUBLICKEY_ALGORITHM_IDS[i])
				{
					r = AlgorithmTables.SB_CERT_PUBLICKEY_ALGORITHM_NAMES[i];
					break;
				}
			}
			return r;
		}

		public static void SetGeneralName(SBX509Ext.TElGeneralName Name, string Value)
		{
			// Order matters. A URI may contain '@', so "://" is tested first. The DN parse is
			// tried last because it may accept loosely formed text.
			if (SBStrUtils.__Global.StringIndexOf(Value, "://") >= 0)
			{
				Name.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
				Name.UniformResourceIdentifier = Value;
			}
			else if (SBStrUtils.__Global.StringIndexOf(Value, '@') >= 0)
			{
				Name.NameType = SBX509Ext.TSBGeneralName.gnRFC822Name;
				Name.RFC822Name = Value;
			}
			else if (SBPunycode.__Global.IsIPAddress(Value))
			{
				Name.NameType = SBX509Ext.TSBGeneralName.gnIPAddress;
				Name.IpAddress = Value;
			}
			else if (CryptoHelpers.IsValidPunycodeName(Value))
			{
				Name.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
				Name.DNSName = Value;
			}
			else if (Name.DirectoryName.LoadFromDNString(Value, true))
				Name.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
			else
			{
				Name.NameType = SBX509Ext.TSBGeneralName.gnOtherName;
				Name.OtherName.Value = ValueUtilities._VLB(Value);
			}
		}

		/// <summary>
		/// Returns "" for a null name or a type that is not listed. EDI party and permanent
		/// identifier values are joined with ';'.
		/// </summary>
		public static string GetGeneralName(SBX509Ext.TElGeneralName Name)
		{
			string result;
			if (!StreamUtils.IsNotNull(Name))
			{
				result = "";
				return result;
			}

			switch (Name.NameType)
			{
				case SBX509Ext.TSBGeneralName.gnRFC822Name:
					result = Name.RFC822Name;
					break;
				case SBX509Ext.TSBGeneralName.gnDNSName:
					result = Name.DNSName;
					break;
				case SBX509Ext.TSBGeneralName.gnDirectoryName:
					if (StreamUtils.IsNotNull(Name.DirectoryName))
						result = Name.DirectoryName.SaveToDNString();
					else
						result = "";
					break;
				case SBX509Ext.TSBGeneralName.gnEdiPartyName:
					result = Name.EdiPartyName.NameAssigner + ";" + Name.EdiPartyName.PartyName;
					break;
				case SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier:
					result = Name.UniformResourceIdentifier;
					break;
				case SBX509Ext.TSBGeneralName.gnIPAddress:
					result = Name.IpAddress;
					break;
				case SBX509Ext.TSBGeneralName.gnRegisteredID:
					result = SBStrUtils.__Global.OIDToStr(Name.RegisteredID);
					break;
				case SBX509Ext.TSBGeneralName.gnOtherName:
					result = SBBufferUtils.__Global.BinaryToString(Name.OtherName.Value);
					break;
				case SBX509Ext.TSBGeneralName.gnPermanentIdentifier:
					result = SBBufferUtils.__Global.BinaryToString(Name.PermanentIdentifier.PermanentIdentifier) + ";" + SBStrUtils.__Global.OIDToStr(Name.PermanentIdentifier.Assigner);
					break;
				default:
					result = "";
					break;
			}
			return result;
		}

		/// <summary>
		/// Codes 1..5 pass through and everything else becomes 0.
		/// </summary>
		public static int NormalizeCode(int Code)
		{
			int r;
			switch (Code)
			{
				case 1:
					r = 1;
					break;
				case 2:
					r = 2;
					break;
				case 3:
					r = 3;
					break;
				case 4:
					r = 4;
					break;
				case 5:
					r = 5;
					break;
				default:
					r = 0;
					break;
			}
			return r;
		}

		public static string GetPSSSchemeParamsFromCSR(SBPKCS10.TElCertificateRequest Csr)
		{
			string Result = "";
			// Only a CSR signed with an RSA-PSS identifier yields parameters. Otherwise the result
			// is "".
			if ((StreamUtils.IsNotNull(Csr))
					&& ((object)Csr.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier))
				Result = Result + GetPSSSchemeParamsFromSigAlg(Csr.SignatureAlgorithmIdentifier);
			return Result;
		}

		public static string GetPSSSchemeParamsFromSigAlg(SBAlgorithmIdentifier.TElAlgorithmIdentifier Alg)
		{
			string Result = "";
			// Produces the same ";SaltSize=..;TrailerField=..;MGFAlgorithm=.." layout as
			// GetPSSSchemeParamsFromCert. Other algorithm identifiers yield "".
			if ((object)Alg is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
				Result = Result + ";SaltSize=" + ValueUtilities.IntToString((Alg as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).SaltSize) + ";TrailerField=" + ValueUtilities.IntToString((Alg as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).TrailerField) + ";MGFAlgorithm=" + ValueUtilities.IntToString((Alg as SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier).MGF);
			return Result;
		}

		/// <summary>
		/// Any exception from decoding counts as an invalid name, so arbitrary text makes this
		/// return false instead of throwing.
		/// </summary>
		internal static bool IsValidPunycodeName(string Name)
		{
			try
			{
				SBPunycode.__Global.PunycodeDecode(Name);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
