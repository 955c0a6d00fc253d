/*
 * Declares the Authenticode digest choices, a remote-signing callback and enums for statement
 * type, timestamp type and validity result.
 */
namespace SBAuthenticode
{
	using System;

	using SBPublicKeyCrypto;
	using SBCustomCertStorage;
	using SBUtils;
	using SBASN1;
	using SBASN1Tree;
	using SBX509;
	using SBX509Ext;
	using SBSymmetricCrypto;
	using SBConstants;
	using SBCryptoProv;
	using SBRDN;



	/// <summary>
	/// Zero is acdUnknown, so a default value selects no digest.
	/// </summary>
	public enum TSBAuthenticodeDigestAlgorithm
	{
		acdUnknown = 0,
		acdMD5 = 1,
		acdSHA1 = 2,
		acdSHA224 = 3,
		acdSHA256 = 4,
		acdSHA384 = 5,
		acdSHA512 = 6,
		acdSHA3_224 = 7,
		acdSHA3_256 = 8,
		acdSHA3_384 = 9,
		acdSHA3_512 = 10
	}

	/// <summary>
	/// SignedHash is ref, so the handler returns the signature it produced for Hash through that
	/// parameter.
	/// </summary>
	public delegate void TSBAuthenticodeRemoteSignEvent(object Sender, Byte[] Hash, ref Byte[] SignedHash);
	
	public enum TSBAuthenticodeStatementType
	{
		acsUnknown = 0,
		acsIndividual = 1,
		acsCommercial = 2
	}
	
	public enum TSBAuthenticodeTimestampType
	{
		actLegacy = 0,
		actTrusted = 1
	}
	
	/// <summary>
	/// Zero is acvUnknown, so a result that was never set reads as unknown rather than valid.
	/// </summary>
	public enum TSBAuthenticodeValidity
	{
		acvUnknown = 0,
		acvValid = 1,
		acvInvalid = 2,
		acvCorrupted = 3,
		acvNoSigner = 4,
		acvFileChanged = 5
	}
}
