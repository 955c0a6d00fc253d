/*
 * Declares the built-in provider's callbacks and enumerations across three namespaces. The public
 * password callbacks pass an untyped Info object, while the internal ones pass the encapsulated
 * container element and its protection info instead. Further enums cover context operations and
 * types and the hardware-use policy, public-key operations, RSA formats and ML-DSA and ML-KEM
 * secret-key formats, and symmetric modes, paddings and directions.
 */
using System;
using System.Security.Cryptography;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Password, PasswordHint and DoContinue are all ref, so the handler supplies the password and
	/// its hint and decides whether to continue.
	/// </summary>
	public delegate void TSBBuiltInCryptoProvProtectionPasswordNeededEvent(object Sender, System.Object Info, ref string Password, ref string PasswordHint, ref bool DoContinue);

	/// <summary>
	/// The hint comes in by value; only Password and DoContinue are returned through ref.
	/// </summary>
	public delegate void TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent(object Sender, System.Object Info, string PasswordHint, ref string Password, ref bool DoContinue);

	/// <summary>
	/// The handler sets TryAgain through ref after a password has been rejected.
	/// </summary>
	public delegate void TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent(object Sender, System.Object Info, ref bool TryAgain);

	/// <summary>
	/// Internal predicate returning bool, given an object context, its type bytes, an associated
	/// context, arbitrary data and provider parameters.
	/// </summary>
	internal delegate bool TSBBuiltInConditionalListFunc(object Sender, SBCryptoProvBuiltIn.TElBuiltInCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, SBCryptoProvBuiltIn.TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, System.Object Data, SBCryptoProv.TElCPParameters Pars);

	public enum TSBBuiltInCryptoContextOperation
	{
		ccoUndefined = 0,
		ccoEncrypt = 1,
		ccoDecrypt = 2,
		ccoSign = 3,
		ccoVerify = 4,
		ccoSignDetached = 5,
		ccoVerifyDetached = 6,
		ccoHash = 7
	}

	public enum TSBBuiltInCryptoContextType
	{
		cctUndefined = 0,
		cctSymCrypto = 1,
		cctPKICrypto = 2,
		cctHash = 3
	}

	public enum TSBHardwareCryptoUsePolicy
	{
		hcupAuto = 0,
		hcupEnable = 1,
		hcupDisable = 2
	}

	/// <summary>
	/// Internal counterpart of the public protection callback, typed to the file element and its
	/// protection info.
	/// </summary>
	internal delegate void TSBCKSFProtectionPasswordNeededEvent(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref string Password, ref string PasswordHint, ref bool DoContinue);

	/// <summary>
	/// Like the public unprotection callback, the hint is passed by value and the password comes
	/// back by ref.
	/// </summary>
	internal delegate void TSBCKSFUnprotectionPasswordNeededEvent(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, string PasswordHint, ref string Password, ref bool DoContinue);

	/// <summary>
	/// Internal form of the invalid-password callback; TryAgain is returned by ref.
	/// </summary>
	internal delegate void TSBCKSFUnprotectionPasswordInvalidEvent(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref bool TryAgain);

}

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Public-key operations; unlike the context enum these start at zero with encryption and have
	/// no undefined or hash value.
	/// </summary>
	public enum TSBBuiltInPublicKeyOperation
	{
		pkoEncrypt = 0,
		pkoDecrypt = 1,
		pkoSign = 2,
		pkoSignDetached = 3,
		pkoVerify = 4,
		pkoVerifyDetached = 5
	}

	public enum TSBBuiltInRSACryptoKeyFormat
	{
		rsaPKCS1 = 0,
		rsaOAEP = 1,
		rsaPSS = 2
	}

	public enum TSBBuiltInRSAPublicKeyCryptoType
	{
		rsapktPKCS1 = 0,
		rsapktOAEP = 1,
		rsapktPSS = 2,
		rsapktSSL3 = 3
	}

	/// <summary>
	/// Both (3) is a separate value from Seed (1) and ExpandedKey (2).
	/// </summary>
	public enum TSBMLDSASecretKeyFormat
	{
		mdskfPlain = 0,
		mdskfSeed = 1,
		mdskfExpandedKey = 2,
		mdskfBoth = 3
	}

	public enum TSBMLKEMSecretKeyFormat
	{
		mkskfPlain = 0,
		mkskfSeed = 1,
		mkskfExpandedKey = 2,
		mkskfBoth = 3
	}
}

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// OutBuffer is ref, so the function may replace the output array; InIndex and OutIndex are
	/// start offsets and Size is the count processed.
	/// </summary>
	public delegate void TSBSymmetricCryptoProcessingFunction(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size);

	public enum TSBBuiltInSymmetricCryptoMode
	{
		cmDefault = 0,
		cmECB = 1,
		cmCBC = 2,
		cmCTR = 3,
		cmCFB8 = 4,
		cmCCM = 5,
		cmGCM = 6,
		cmAEADChaCha20Poly1305 = 7,
		cmOCB = 8
	}

	public enum TSBBuiltInSymmetricCipherPadding
	{
		cpNone = 0,
		cpPKCS5 = 1,
		cpANSIX923 = 2
	}

	public enum TSBBuiltInSymmetricCryptoOperation
	{
		coNone = 0,
		coEncryption = 1,
		coDecryption = 2
	}
}
