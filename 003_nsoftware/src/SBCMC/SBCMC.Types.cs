/*
 * Declares the full-PKI encoding choice, a per-signature callback and the kinds of tagged request.
 */
namespace SBCMC 
{
	using System;
	using SBASN1Tree;
	using SBUtils;
	using SBPKCS10;
	using SBASN1;
	using SBCustomCertStorage;
	using SBCMS;
	
	public enum TSBFullPKIFormat
	{
		fpfBinary = 0,
		fpfBase64 = 1
	}
	
	/// <summary>
	/// Continue is ref, so the handler decides through it whether to go on after seeing the
	/// signature.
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
