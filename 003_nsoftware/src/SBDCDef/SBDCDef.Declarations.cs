// Minimal declaration (issue 21): the remote (distributed-cryptography) signing parameters and request factory SBCMS'
// TElCMSSignature names for its asynchronous signing paths. The first-commit TElDCPKCS7SignParameters/TElDCX509SignParameters
// stay out (they encode into the maker's private DC OIDs, which are not known, and the DC message units are absent): the
// parameters are held; making or reading a DC request raises "unsupported".
namespace SBDCDef
{
	public class TElDCX509SignParameters : SBBaseClasses.TSBDisposableBase
	{
		public int SignatureAlgorithm, SaltSize, MGFAlgorithm, TrailerField;
		public bool UsePSS, FixedPSSParams, ExternalHashCalculation;
		// Also named by TElXMLSigner's remote signing (bc).
		public bool DSASignatureRawFormat;
	}

	public class TElDCPKCS7SignParameters : SBBaseClasses.TSBDisposableBase
	{
		public bool IncludeCertsToSgnData, IncludeCertChain, InsertSigningCertificateAttr, ForceSigningCertificateV2Usage, InsertMessageDigests,
			IgnoreTimestampFailure, InsertSigningTime, InsertContentType, UseGeneralizedTimeFormat, Timestamp, UseUndefSize, UsePSS;
		public int SgnDataVersion;
		public System.DateTime SigningTime;
		public byte[] ContentType;
		public readonly SBPKCS7Utils.TElPKCS7Attributes CustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		public readonly SBPKCS7Utils.TElPKCS7Attributes CustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
	}

	public class TElDCRequestFactory
	{
		public SBDC.TElDCAsyncState CreatePKCS1SignRequest(string OperationID, byte[] Hash, int HashAlgorithm, TElDCX509SignParameters Pars, bool IncludeKeysRDN, byte[] AdditionalData, SBDCSec.TElDCParameters DCPars, ref string Error)
		{
			throw Unsupported();
		}

		public SBDC.TElDCAsyncState CreatePKCS7SignRequest(string OperationID, byte[] Hash, int HashAlgorithm, TElDCPKCS7SignParameters Pars, byte[] AdditionalData, SBDCSec.TElDCParameters DCPars, ref string Error)
		{
			throw Unsupported();
		}

		public byte[] ExtractAdditionalData(SBDC.TElDCAsyncState State)
		{
			throw Unsupported();
		}

		static SBBaseClasses.ESecureBlackboxError Unsupported()
		{
			return new SBBaseClasses.ESecureBlackboxError("Distributed cryptography (remote signing requests) is not supported");
		}
	}

	// SBCMS' async-data decoder raises it on malformed state parameters.
	public class EElDCProcessingError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDCProcessingError(string AMessage) : base(AMessage) { }
	}

	public class __Global
	{
		static readonly TElDCRequestFactory Factory = new TElDCRequestFactory();

		public static TElDCRequestFactory DefaultDCRequestFactory()
		{
			return Factory;
		}
	}
}
