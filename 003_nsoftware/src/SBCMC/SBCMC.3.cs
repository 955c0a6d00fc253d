namespace SBCMC 
{
	using System;
	using SBASN1Tree;
	using SBUtils;
	using SBPKIClientConverter;
	using SBPKCS10;
	using SBX509FilterSpecifics;
	using SBASN1;
	using SBBitConverter;
	using SBPEMParser;
	using SBCRMF;
	using SBCustomCertStorage;
	using SBCMS;
	using SBPublicKeyCertStorage;
	using SBCertStorage;
	using SBPublicKeyCertMgr;
	using SBPublicKeyCert;
	
	/// <summary>
	/// Selects whether full PKI data is written as raw bytes or as Base64 text.
	/// </summary>
	public enum TSBFullPKIFormat
	{
		fpfBinary = 0,
		fpfBase64 = 1
	}
	
	/// <summary>
	/// Clearing Continue stops processing of the remaining signatures.
	/// </summary>
	public delegate void TSBFullPKISignatureEvent(Object Sender, TElCMSSignature Signature, ref Boolean Continue);

	public enum TSBTaggedRequestType
	{
		trtUnknown = 0,
		trtPKCS10 = 1,
		trtCRMF = 2,
		trtExternal = 3
	}
}
