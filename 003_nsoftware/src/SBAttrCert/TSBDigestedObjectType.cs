namespace SBAttrCert
{
	using System;
	using SBX509;
	using SBBitConverter;
	using SBConstants;
	using SBASN1Tree;
	using SBUtils;
	using SBStrUtils;
	using SBArrayUtils;
	using SBASN1;
	using SBX509Ext;
	using SBRDN;
	using SBPublicKeyCertMgr;
	using SBPublicKeyCrypto;
	using SBProvider;
	using SBRSA;
	using SBDSA;
	using SBAlgorithm;
	using SBRandom;
	using SBCryptoProv;
	using SBPublicKeyCryptoBase;
	using SBX509ExtTypes;

	using TByteArray = System.Byte [];

	/// <summary>
	/// Identifies what a digested-object hash was computed over.
	/// </summary>
	public enum TSBDigestedObjectType
	{
		dotUnknown = 0,
		dotPublicKey = 1,
		dotPublicKeyCert = 2
	}
	
}
