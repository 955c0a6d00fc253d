/*
 * Declares the callbacks a CMS layer raises around signing, verifying, remote signing and
 * revocation lookups, and the enums that choose timestamp kinds, policy storage, signer-identifier
 * forms and how revocation references are written. Lookup events hand the certificate together
 * with an identifier, and the handler returns the CRL or OCSP response through a ref parameter.
 */
namespace SBCMS 
{
	using System;
	using SBUtils;
	using SBASN1;
	using SBPKCS10;
	using SBX509Ext;
	using SBRDN;
	using SBASN1Tree;
	using SBX509;
	using SBStrUtils;
	
	public delegate void TSBCMSBeforeSignEvent (System.Object Sender, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto);
	public delegate void TSBCMSBeforeVerifyEvent(System.Object Sender, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto);
	/// <summary>
	/// Unlike the void events, this callback returns a bool alongside the ref SignedHash, giving
	/// the caller a separate success value.
	/// </summary>
	public delegate bool TSBCMSRemoteSignCallback(System.Object Sender, System.Object Param, byte[] Hash, ref byte[] SignedHash);
	
	/// <summary>
	/// Members have explicit numbers 0 to 13 and mix two prefixes; stored numbers depend on these
	/// exact values.
	/// </summary>
	public enum TSBCMSTimestampType
	{
		cvtGeneric = 0,
		cvtESC = 1,
		cvtCertsAndCRLs = 2,
		cvtArchive = 3,
		cvtArchive2 = 4,
		cvtArchive3 = 5,
		cvtContent = 6,
		cttIetfContentIdentifier = 7,
		cttIetfContentReference = 8,
		cttCMSAuthTimestamp = 9,
		cttCMSSigTimestampV1 = 10,
		cttCMSSigTimestampV2 = 11,
		cttEscTimeStampV1 = 12,
		cttESSSigningTime = 13
	}
	
	public enum TSBSigPolicyQualifierType
	{
		spqtURI = 0,
		spqtUserNotice = 1,
		spqtCustom = 2
	}
	/// <summary>
	/// Values 0 to 4 pick which ASN.1 string type a directory string is written as.
	/// </summary>
	public enum TSBASN1DirectoryStringEncoding
	{
		dseTeletexString = 0,
		dsePrintableString = 1,
		dseUniversalString = 2,
		dseUTF8String = 3,
		dseBMPString = 4
	}

	/// <summary>
	/// Crl is ref, so a handler supplies the CRL for the given ID and certificate; left untouched,
	/// it returns whatever the caller passed in.
	/// </summary>
	public delegate void TSBCMSCRLNeededEvent(System.Object Sender, TElCMSCRLValidatedID ID, TElX509Certificate Cert, ref SBCRL.TElAbstractCRL Crl);
	public delegate void TSBCMSCertificateTrustedEvent(System.Object Sender, TElX509Certificate Cert, ref bool Trusted);

	public enum TSBCMSItemType
	{
		citCertificate = 0,
		citCRL = 1,
		citOCSPResponse = 2,
		citTimestamp = 3
	}

	/// <summary>
	/// Item is typed as object, and its concrete type follows ItemType; Valid is ref so the handler
	/// can give its verdict.
	/// </summary>
	public delegate void TSBCMSItemValidatedEvent(System.Object Sender, TSBCMSItemType ItemType, System.Object Item, ref bool Valid);
	/// <summary>
	/// Ocsp is ref, so the handler returns a response for the certificate identified by ID.
	/// </summary>
	public delegate void TSBCMSOCSPResponseNeededEvent(System.Object Sender, TElCMSOCSPResponsesID ID, TElX509Certificate Cert, ref SBOCSPClient.TElOCSPResponse Ocsp);

	/// <summary>
	/// Zero is rrwmWriteAll, so a default value writes every reference kind.
	/// </summary>
	public enum TSBCMSRevocationRefsWriteMode
	{
		rrwmWriteAll = 0,
		rrwmWriteCRLIfPresent = 1,
		rrwmWriteOCSPIfPresent = 2
	}

	public enum TSBCMSSignaturePolicyStoreType
	{
		pstDocument = 0,
		pstURI = 1
	}

	public enum TSBCMSSignatureState
	{
		cssSigned = 0,
		cssUnsigned = 1
	}

	public enum TSBCMSSignerAttributesVersion
	{
		saVersion1 = 0,
		saVersion2 = 1
	}

	public enum TSBCMSSignerIdentifierType
	{
		sitESSCertID = 0,
		sitOtherCertID = 1,
		sitESSCertIDV2 = 2
	}

	public enum TSBCMSSigningCertificateType
	{
		sctESSSigningCertificate = 0,
		sctOtherSigningCertificate = 1,
		sctESSSigningCertificateV2 = 2
	}
}
