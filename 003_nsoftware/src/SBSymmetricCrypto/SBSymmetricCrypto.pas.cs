using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBCustomCrypto;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBArrayBuilder;
using SBBlockCipher;
using SBBlockCipherDescriptors;
using SBDES;
using SBTDES;
using SBIDEA;
using SBRC2;
using SBRC5;
using SBAES;
using SBCAST;
using SBSEAL;
using SBChaCha20;
using SBPoly1305;
using SBAEADChaCha20Poly1305;
using SBDataCoding;
using SBConverter;
using SBBlowfish;
using SBTwofish;
using SBTEA;
using SBSerpent;
using SBCTROnBlockCipher;
using SBRandom;
using SBCFBOn8BlockCipher;
using SBGCM;
using SBCCM;
using SBVMPC;
using SBDomain;
using SBCamellia;
using SBSalsa20;
using SBRC4;
using SBBase64;
#if SBS_RC6
using SBRC6;
#endif
using SBHashFunction;
using SBHashFunctionDescriptors;
using SBMD2;
using SBMD4;
using SBMD5;
using SBHavalBase;
using SBHaval;
using SBRadioGatun;
using SBSHA;
using SBTiger;
using SBRIPEMD;
using SBGOST;
using SBBCrypt;
using SBPKCS5v2;
using SBSHA3;
using SBKeccak;
using SBSkein;
using SBBStreamInterface;
using SBScrypt;
using SBScryptInterface;
using SBPasswordBasedKeyDerivation;
using SBKeyDerivation;
using SBBCryptInterface;
using SBArgon2Interface;
using SBPBKDFInterface;
using SBStringUtils;
using SBBitArray;
using SBDateTime;
#if INTLBLACKBOX
using SBLDAPStorage;
using SBLDAPAttrStorage;
#endif

namespace SBSymmetricCrypto
{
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
