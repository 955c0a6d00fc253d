using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBCustomCrypto;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBRC4;
#if SBS_RC6
using SBRC6;
#endif
using SBHashFunction;
using SBSHA;
#if INTLBLACKBOX
using SBLDAPStorage;
using SBLDAPAttrStorage;
#endif

namespace SBSymmetricCrypto
{
#if SB_PAS_SYMMETRIC_ENUMS
	public enum TSBSymmetricCryptoEncoding
	{
		skeBinary,
		skeBase64
	}

	public enum TSBSymmetricCipherPadding
    {
		cpNone = 0,
		cpPKCS5,
		cpANSIX923
    }

	public enum TSBSymmetricCryptoMode
    {
		cmDefault = 0,
		cmECB = 1,
		cmCBC = 2,
		cmCTR = 3,
		cmCFB8 = 4,
		cmGCM = 5,
		cmCCM = 6,
		cmAEADChaCha20Poly1305 = 7,
		cmOCB = 8
    }

#endif
	public enum TSBKeyDerivationAlgorithm
    {
		kdaPKCS5v2 = 0,
		kdaBCrypt = 1,
		kdaSCrypt = 2,
		kdaArgon2d = 3,
		kdaArgon2i = 4,
		kdaArgon2id = 5,
		kdaBCrypt2a = 6
    }
} // namespace SBSymmetricCrypto
