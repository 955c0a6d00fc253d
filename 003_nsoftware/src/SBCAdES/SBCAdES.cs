/*
 * Declares the callbacks a CAdES signing and validation component raises before and after signing,
 * signature checks, chain checks and timestamping, plus enums for signature kind and overall
 * validity. Validation events carry the signature, its kind and whether it is the last in its
 * list, so a handler can track progress across several signatures. Several events take ref
 * parameters that let a handler switch steps off or replace a helper object, and the new value
 * goes back to the raiser.
 */
namespace SBCAdES 
{
	using System;


	using SBUtils;

	using SBASN1;
	using SBASN1Tree;

	using SBRDN;
	using SBX509;
	using SBX509Ext;


	using SBPKICommon;

	using SBSymmetricCrypto;
	using SBHashFunction;
	using SBMath;
	using SBRandom;


	using SBPublicKeyCrypto;
	using SBCustomCertStorage;



	using SBRSA;
	using SBDSA;

	using SBPKCS7;
	using SBPKCS8;
	using SBPKCS12;

	using SBCertValidator;
	using SBOCSPClient;


	using SBCMS;

	using SBCRL;



	using SBCryptoProv;
	using SBStrUtils;
	using SBConstants;


	using SBPKCS10;


	using SBTSPCommon;

	using SBTSPClient;



	using SBCMSUtils;


	using SBBaseClasses;

	using SBTypes;

	using System.Security.Cryptography.X509Certificates;
	
	public delegate void TSBCAdESAfterChainValidateEvent(Object Sender, TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, Boolean LastSigInList, TElX509Certificate Cert, TSBCertificateValidity ChainValidity, Int32 ChainReason);
	public delegate void TSBCAdESAfterSignatureValidateEvent(Object Sender, TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, Boolean LastSigInList, TSBCMSSignatureValidity ValidationResult);
	public delegate void TSBCAdESAfterTimestampValidateEvent(Object Sender, TElCMSSignature Signature, TElCMSTimestamp Timestamp, Boolean LastSigInList, Boolean Valid);
	public delegate void TSBCAdESBeforeAddTimestampEvent(Object Sender, TElCMSSignature Signature, TElCustomTSPClient TSPClient);
	public delegate void TSBCAdESBeforeAddValidationTimestampEvent(Object Sender, TElCMSSignature Signature, TSBCMSTimestampType TimestampType, TElCustomTSPClient TSPClient);
	public delegate void TSBCAdESBeforeChainValidateEvent(Object Sender, TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, Boolean LastSigInList, TElX509Certificate Cert);
	public delegate void TSBCAdESBeforeSignEvent(Object Sender, TElCMSSignature Signature,  TElX509Certificate Cert,  TElCustomCertStorage Chain);
	/// <summary>
	/// ValidateSignature and ValidateChain are ref, so a handler can switch off the signature
	/// check, the chain check or both for this signature; CertFound tells whether its signing
	/// certificate was located.
	/// </summary>
	public delegate void TSBCAdESBeforeSignatureValidateEvent(Object Sender, TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, Boolean LastSigInList, Boolean CertFound, ref Boolean ValidateSignature, ref Boolean ValidateChain);
	/// <summary>
	/// Does the same for a timestamp, passing whether it is the last timestamp in its list.
	/// </summary>
	public delegate void TSBCAdESBeforeTimestampValidateEvent(Object Sender, TElCMSSignature Signature, TElCMSTimestamp Timestamp, Boolean LastTimestampInList, ref Boolean ValidateSignature, ref Boolean ValidateChain);
	public delegate void TSBCAdESCertValidatorFinishedEvent(Object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, Int32 Reason);
	/// <summary>
	/// CertValidator is ref, so the handler may adjust the prepared validator or return a different
	/// one for the certificate.
	/// </summary>
	public delegate void TSBCAdESCertValidatorPreparedEvent(Object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert);
	/// <summary>
	/// The handler computes the signature over Hash elsewhere and returns it through the ref
	/// SignedHash.
	/// </summary>
	public delegate void TSBCAdESRemoteSignEvent(Object Sender, byte[] Hash, ref byte[] SignedHash);
	/// <summary>
	/// Zero is cstUnknown, so an unset type never reads as a main signature.
	/// </summary>
	public enum TSBCAdESSignatureType
	{
		cstUnknown = 0,
		cstMain = 1,
		cstCountersignature = 2,
		cstTimestamp = 3
	}
	
	/// <summary>
	/// Zero is asvValid, so a default-initialized value reads as valid and must be set explicitly
	/// before being relied on.
	/// </summary>
	public enum TSBCAdESSignatureValidity
	{
		asvValid = 0,
		asvInvalid = 1,
		asvIncomplete = 2
	}
	
}
