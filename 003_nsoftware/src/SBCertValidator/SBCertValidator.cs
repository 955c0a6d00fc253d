/*
 * Declares the callbacks a certificate validator raises around each step of chain building, CA
 * lookup, CRL and OCSP use and caching, and enums that pick its revocation, delta-CRL,
 * cross-certification and weak-algorithm policies. Events pass the certificate under test and
 * usually its CA certificate. Many take ref parameters, through which a handler can change a
 * verdict, stop processing or supply a retriever, client or storage before the validator uses it.
 * Whatever a handler writes to a ref parameter goes back to the raiser.
 */
namespace SBCertValidator
{
	using System;
	using SBUtils;
	using SBPublicKeyCrypto;
	using SBCMS;
	using SBCustomCertStorage;
	using SBX509Ext;
	using SBASN1;
	using SBRDN;
	using SBASN1Tree;
	using SBHashFunction;
	using SBRSA;
	using SBDSA;
	using SBCertRetriever;
	using SBCRLStorage;
	using SBX509;
	using SBCRL;
	using SBConstants;
	using SBOCSPClient;



	using SBBaseClasses;

	public delegate void TSBAfterCRLUseEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL);
	/// <summary>
	/// Validity, Reason and DoContinue are ref, so a handler can overwrite the verdict and reason
	/// for the certificate and decide whether processing continues.
	/// </summary>
	public delegate void TSBAfterCertificateProcessingEvent(Object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean DoContinue);
	/// <summary>
	/// Does the same once a certificate has been checked against its CA certificate.
	/// </summary>
	public delegate void TSBAfterCertificateValidationEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TSBCertificateValidity Validity, ref Int32 Reason, ref Boolean DoContinue);
	public delegate void TSBAfterOCSPResponseUseEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response);
	/// <summary>
	/// Retriever is ref, so a handler can supply or replace the CRL retriever for a given location
	/// and name type.
	/// </summary>
	public delegate void TSBBeforeCRLRetrieverUseEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, String Location, ref TElCustomCRLRetriever Retriever);
	public delegate void TSBBeforeCertificateProcessingEvent(Object Sender, TElX509Certificate Certificate, TSBCertificateValidity Validity, Int32 Reason);
	/// <summary>
	/// The same pattern for certificate retrievers: the handler may return a different retriever
	/// through the ref parameter.
	/// </summary>
	public delegate void TSBBeforeCertificateRetrieverUseEvent(Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, String Location, ref TElCustomCertificateRetriever Retriever);
	public delegate void TSBBeforeCertificateValidationEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate);
	/// <summary>
	/// OCSPClient is ref, letting a handler substitute the client used for the given OCSP location.
	/// </summary>
	public delegate void TSBBeforeOCSPClientUseEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, String OCSPLocation, ref TElOCSPClient OCSPClient);
	/// <summary>
	/// Trusted comes in by value; only Proceed is ref, so the handler's choice is the one value
	/// returned.
	/// </summary>
	public delegate void TSBCACertificateFoundEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, Boolean Trusted, ref Boolean Proceed);
	/// <summary>
	/// CACertificate is ref, so a handler can return an issuer certificate that the validator could
	/// not find itself.
	/// </summary>
	public delegate void TSBCACertificateNeededEvent(Object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate);
	public delegate void TSBCACertificateRetrievedEvent(Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, String Location, TElX509Certificate CACertificate);
	/// <summary>
	/// CRLs is ref; if the handler leaves it untouched, the caller gets back whatever it passed in.
	/// </summary>
	public delegate void TSBCRLNeededEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TElCustomCRLStorage CRLs);
	public delegate void TSBCRLRetrievedEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, String Location, TElAbstractCRL CRL);
	/// <summary>
	/// IgnoreCache is ref, so a handler can ask for the cached Validity and Reason shown to it not
	/// to be reused.
	/// </summary>
	public delegate void TSBCertificateFoundInCacheEvent(Object Sender, TElX509Certificate Certificate, TSBCertificateValidity Validity, Int32 Reason, ref Boolean IgnoreCache);
	/// <summary>
	/// Carries both a CRL reason flag and an OCSP status; InfoSource says which of the two sources
	/// reported the revocation.
	/// </summary>
	public delegate void TSBCertificateRevocationInfoEvent(Object Sender, TElX509Certificate Certificate, TSBRevocationInfoSource InfoSource, Int32 CRLReasonFlag, Int16 OCSPStatus, DateTime RevocationTime);
	/// <summary>
	/// The CRL and OCSP error events report the failing location with the retriever or client that
	/// was used and an error code.
	/// </summary>
	public delegate void TSBCertificateValidatorCRLErrorEvent(Object Sender, TElX509Certificate Certificate, String Location, TElCustomCRLRetriever Retriever, Int32 ErrorCode);
	public delegate void TSBCertificateValidatorOCSPErrorEvent(Object Sender, TElX509Certificate Certificate, String Location, TElOCSPClient Client, Int32 ErrorCode);
	/// <summary>
	/// Zero is dcpPreferDeltaCRL, so a default value prefers delta CRLs.
	/// </summary>
	public enum TSBDeltaCRLPreference
	{
		dcpPreferDeltaCRL = 0,
		dcpPreferCompleteCRL = 1
	}
	
	/// <summary>
	/// SignerValid is ref, so a handler can overrule the result for the certificate that signed an
	/// OCSP response.
	/// </summary>
	public delegate void TSBOCSPResponseSignerValidEvent(Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response, TElX509Certificate SignerCertificate, ref Boolean SignerValid);
	public enum TSBRevocationInfoSource
	{
		risCRL = 0,
		risOCSP = 1
	}
	
	
	public enum TSBWeakAlgorithmHandlingMode
	{
		wahIgnore = 0,
		wahWarning = 1,
		wahError = 2
	}
	
	public enum TSBX509CertificateValidatorConfigurationType
	{
		cvctDefault = 0,
		cvctNeoCommonComponents = 1,
		cvctNeoAdESComponents = 2
	}

	
	public enum TSBX509CrossCertificationValidationStrategy
	{
		csvsOptimistic = 0,
		csvsPessimistic = 1,
		csvsSmart = 2,
		csvsNoCrossCertification = 3
	}
	
	/// <summary>
	/// Zero is rcpPreferCRL, so a default value prefers CRLs over OCSP.
	/// </summary>
	public enum TSBX509RevocationCheckPreference
	{
		rcpPreferCRL = 0,
		rcpPreferOCSP = 1,
		rcpCheckBoth = 2
	}
}
