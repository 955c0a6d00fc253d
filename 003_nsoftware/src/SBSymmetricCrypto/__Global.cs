// Written from its callers (TElSymmetricCrypto, TElSymmetricKeyMaterial, Core.CryptoKeyManager2): the SBSymmetricCrypto unit's
// __Global is absent from the first commit (only the members called). The mode and padding maps go between the unit's enums
// (SBSymmetricCrypto.cs) and the provider's SB_SYMENC_MODE_* / SB_SYMENC_PADDING_* codes by name; the modes the provider has
// no code for (OFB, XTS, EAX, CWC, detect) and cpZeroes map to the provider's default and back to cmDefault / cpNone.
namespace SBSymmetricCrypto
{
	public class __Global
	{
		/// <summary>PBKDF2 iterations DeriveKey uses when none is given (my default: the PBE's own 2048).</summary>
		public static int G_DefDeriveKeyIterations = 2048;

		/// <summary>Argon2 memory cost in KiB and lanes for the kdaArgon2* derivations (my defaults).</summary>
		public static int G_Argon2MemoryCost = 65536;

		public static int G_Argon2Parallelism = 1;

		public static int ConvertSymmetricCryptoMode(TSBSymmetricCryptoMode Mode)
		{
			switch (Mode)
			{
				case TSBSymmetricCryptoMode.cmECB: return SBCryptoProv.__Global.SB_SYMENC_MODE_ECB;
				case TSBSymmetricCryptoMode.cmCBC: return SBCryptoProv.__Global.SB_SYMENC_MODE_CBC;
				case TSBSymmetricCryptoMode.cmCFB8: return SBCryptoProv.__Global.SB_SYMENC_MODE_CFB8;
				case TSBSymmetricCryptoMode.cmCTR: return SBCryptoProv.__Global.SB_SYMENC_MODE_CTR;
				case TSBSymmetricCryptoMode.cmGCM: return SBCryptoProv.__Global.SB_SYMENC_MODE_GCM;
				case TSBSymmetricCryptoMode.cmCCM: return SBCryptoProv.__Global.SB_SYMENC_MODE_CCM;
				case TSBSymmetricCryptoMode.cmOCB: return SBCryptoProv.__Global.SB_SYMENC_MODE_OCB;
				case TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305: return SBCryptoProv.__Global.SB_SYMENC_MODE_AEADCHACHA20POLY1305;
				default: return SBCryptoProv.__Global.SB_SYMENC_MODE_DEFAULT;
			}
		}

		public static TSBSymmetricCryptoMode ConvertSymmetricCryptoMode(int Mode)
		{
			switch (Mode)
			{
				case SBCryptoProv.__Global.SB_SYMENC_MODE_ECB: return TSBSymmetricCryptoMode.cmECB;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CBC: return TSBSymmetricCryptoMode.cmCBC;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CFB8: return TSBSymmetricCryptoMode.cmCFB8;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CTR: return TSBSymmetricCryptoMode.cmCTR;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_GCM: return TSBSymmetricCryptoMode.cmGCM;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CCM: return TSBSymmetricCryptoMode.cmCCM;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_OCB: return TSBSymmetricCryptoMode.cmOCB;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_AEADCHACHA20POLY1305: return TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
				default: return TSBSymmetricCryptoMode.cmDefault;
			}
		}

		public static int ConvertSymmetricCipherPadding(TSBSymmetricCipherPadding Padding)
		{
			switch (Padding)
			{
				case TSBSymmetricCipherPadding.cpPKCS5: return SBCryptoProv.__Global.SB_SYMENC_PADDING_PKCS5;
				case TSBSymmetricCipherPadding.cpANSIX923: return SBCryptoProv.__Global.SB_SYMENC_PADDING_ANSIX923;
				default: return SBCryptoProv.__Global.SB_SYMENC_PADDING_NONE;
			}
		}

		public static TSBSymmetricCipherPadding ConvertSymmetricCipherPadding(int Padding)
		{
			switch (Padding)
			{
				case SBCryptoProv.__Global.SB_SYMENC_PADDING_PKCS5: return TSBSymmetricCipherPadding.cpPKCS5;
				case SBCryptoProv.__Global.SB_SYMENC_PADDING_ANSIX923: return TSBSymmetricCipherPadding.cpANSIX923;
				default: return TSBSymmetricCipherPadding.cpNone;
			}
		}
	}
}
