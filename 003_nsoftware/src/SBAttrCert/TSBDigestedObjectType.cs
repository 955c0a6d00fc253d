/*
 * Lists the kinds of object a digest can be taken over, with zero meaning unknown, so a
 * default-initialized value reads as dotUnknown.
 */
namespace SBAttrCert
{
	using System;
	using SBX509;
	using SBConstants;
	using SBASN1Tree;
	using SBUtils;
	using SBStrUtils;
	using SBASN1;
	using SBX509Ext;
	using SBRDN;
	using SBPublicKeyCrypto;
	using SBRSA;
	using SBDSA;
	using SBRandom;
	using SBCryptoProv;

	using TByteArray = System.Byte [];

	public enum TSBDigestedObjectType
	{
		dotUnknown = 0,
		dotPublicKey = 1,
		dotPublicKeyCert = 2
	}
	
}
