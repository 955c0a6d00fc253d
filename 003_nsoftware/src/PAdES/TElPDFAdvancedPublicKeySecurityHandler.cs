// The PAdES signature handler, in no file of the repo: written from its callers (Core/PdfSigner.cs,
// Core/PdfSignatureComponent.cs, Core/PdfSignatureSettings.cs, PAdES.Global.cs). It is the public-key handler's CMS
// signing over the signed byte ranges (SBPDFSecurity) with the PAdES settings: basic signatures are adbe.pkcs7.detached,
// enhanced ones ETSI.CAdES.detached with an ESS signing-certificate-v2 attribute, and the BeforeSign hook lets the
// engine add its policy and commitment attributes; a TSP client adds a signature timestamp. A document timestamp
// (ETSI.RFC3161, /Type /DocTimeStamp) is the TSA's token over the signed ranges, asked of the same TSP client. The LTV
// update validates the signing chain with a certificate validator (prepared by the engine through OnCertValidatorPrepared)
// and hands the certificates, CRLs and OCSP responses it used to the document's DSS; DSSRevocationInfo is the document's.
// Held only: the other revocation-info collection settings (no VRI entries are written), the remote-signing parameters.
// Remote signing through OnRemoteSign raises "unsupported"; DC (async) signing goes over the public-key handler's CMS
// async forms (not for document timestamps).
using System;
using SBCMS;
using SBX509;

namespace PAdES
{
	public delegate void TSBPDFBeforeSignEvent(object Sender, TElSignedCMSMessage CMS);

	public delegate void TSBPDFRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedData);

	public delegate void TSBPDFCertValidatorPreparedEvent(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, TElX509Certificate Cert);

	public delegate void TSBPDFCertValidatorFinishedEvent(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason);

	public class TElPDFAdvancedPublicKeySecurityHandler : SBPDFSecurity.TElPDFPublicKeySecurityHandler
	{
		public new class MetaClass : SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override object @new() { return new TElPDFAdvancedPublicKeySecurityHandler(); }
		}

		public override Pdf.TElPDFSecurityHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public override string GetName() { return "Adobe.PPKLite"; }

		public override bool IsEncryptionHandler() { return false; }

		public override bool IsSignatureHandler() { return true; }

		public TSBPAdESSignatureType PAdESSignatureType = TSBPAdESSignatureType.pastBasic;
		public TSBPAdESSignatureSizeEstimationStrategy SignatureSizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
		public TSBPAdESExtensionIdentifierMode ExtensionIdentifierMode = TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
		public int PredefinedSignatureSize;
		public int PAdESOptions;
		public bool UsePSS, AutoCollectRevocationInfo, IncludeRevocationInfoToAdbeAttribute, CollectRevInfoForTimestamps;
		public bool ForceCompleteChainValidation, IgnoreChainValidationErrors, OfflineMode, DeepValidation;
		public bool IgnoreTimestampFailure, ReuseCollectedRevocationInfo, RemoteSigningMode;
		public DateTime ValidationMoment;
		public SBTSPClient.TElCustomTSPClient TSPClient;
		public readonly SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
		public readonly Pdf.TElPDFPublicKeyRevocationInfo CustomRevocationInfo = new Pdf.TElPDFPublicKeyRevocationInfo();
		readonly Pdf.TElPDFPublicKeyRevocationInfo FNoDSS = new Pdf.TElPDFPublicKeyRevocationInfo();
		public Pdf.TElPDFPublicKeyRevocationInfo DSSRevocationInfo { get { return FDocument != null ? FDocument.DSSRevocationInfo : FNoDSS; } }
		public readonly Pdf.TElPDFPublicKeyRevocationInfo VRIRevocationInfo = new Pdf.TElPDFPublicKeyRevocationInfo();
		/// <summary>The token of a document timestamp (read from /Contents), and the one of the signature's VRI entry (not read).</summary>
		public SBTSPClient.TElClientTSPInfo DocumentTimestamp, VRITimestamp;

		public event TSBPDFBeforeSignEvent OnBeforeSign;
		public event TSBPDFRemoteSignEvent OnRemoteSign;
		public event TSBPDFCertValidatorPreparedEvent OnCertValidatorPrepared;
		public event TSBPDFCertValidatorFinishedEvent OnCertValidatorFinished;

		public int TimestampCount { get { return FCMS.SignatureCount > 0 ? FCMS[0].TimestampCount : 0; } }

		protected internal override string SignatureSubFilter
		{
			get { return PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp ? "ETSI.RFC3161" : PAdESSignatureType == TSBPAdESSignatureType.pastBasic ? "adbe.pkcs7.detached" : "ETSI.CAdES.detached"; }
		}

		public override bool IsSignatureFormatSupported(string SubFilter)
		{
			return SubFilter == "ETSI.RFC3161" || base.IsSignatureFormatSupported(SubFilter);
		}

		public override void SaveBaseSignatureProps(SBPDFCore.TElPDFDictionary Dictionary)
		{
			base.SaveBaseSignatureProps(Dictionary);
			if (PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp)
				SetName(Dictionary, "Type", "DocTimeStamp");
		}

		public override void LoadBaseSignatureProps(SBPDFCore.TElPDFDictionary Dictionary, short SignatureType)
		{
			base.LoadBaseSignatureProps(Dictionary, SignatureType);
			PAdESSignatureType = FSubFilter == "ETSI.RFC3161" ? TSBPAdESSignatureType.pastDocumentTimestamp : FSubFilter == "ETSI.CAdES.detached" ? TSBPAdESSignatureType.pastEnhanced : TSBPAdESSignatureType.pastBasic;
			if (PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp)
			{
				DocumentTimestamp = new SBTSPClient.TElClientTSPInfo();
				DocumentTimestamp.ParseCMS(FCMSData);
			}
		}

		/// <summary>A document timestamp: the TSA's token (RFC 3161) over the digest of the ranges hashed through HashBlock.</summary>
		public override byte[] CalculateSignature()
		{
			if (PAdESSignatureType != TSBPAdESSignatureType.pastDocumentTimestamp)
				return base.CalculateSignature();
			byte[] data = FSignedData != null ? FSignedData.ToArray() : new byte[0], token = null;
			FSignedData = null;
			int serverResult = 0, failureInfo = 0;
			int result = TSPClient == null ? SBTSPCommon.__Global.SB_TSP_ERROR_NO_PARAMETERS
				: TSPClient.Timestamp(SBHashFunction.TElHashFunction.Hash(TSPClient.HashAlgorithm, data), ref serverResult, ref failureInfo, ref token);
			if (result != 0)
				throw new Pdf.EElPDFSecurityHandlerError(result, __Global.SFPDFTimestampingFailedCode, failureInfo);
			return token;
		}

		/// <summary>A document timestamp is valid when its token's signature verifies and its imprint is the ranges' digest.</summary>
		public override bool ValidateSignature(Pdf.TElPDFSignature Signature)
		{
			if (PAdESSignatureType != TSBPAdESSignatureType.pastDocumentTimestamp)
				return base.ValidateSignature(Signature);
			byte[] data = FSignedData != null ? FSignedData.ToArray() : new byte[0];
			FSignedData = null;
			return DocumentTimestamp != null && DocumentTimestamp.LastValidationResult == 0 && DocumentTimestamp.Verify(DSSRevocationInfo.Certificates) == 0
				&& SBBufferUtils.__Global.CompareContent(DocumentTimestamp.HashedData, SBHashFunction.TElHashFunction.Hash(DocumentTimestamp.HashAlgorithm, data));
		}

		/// <summary>The LTV update: the signer's chain is validated (the known data: the CMS certificates and CustomRevocationInfo;
		/// the engine adds its own through OnCertValidatorPrepared) and what the validator used goes into Document's DSS. A chain
		/// that does not validate raises unless IgnoreChainValidationErrors.</summary>
		public void CollectValidationData(Pdf.TElPDFDocument Document)
		{
			TElX509Certificate cert = GetSignerCertificate();
			if (cert == null)
				throw new Pdf.EElPDFSecurityHandlerError(__Global.SPDFSignatureNotFound);
			SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
			SBCRLStorage.TElMemoryCRLStorage crls = new SBCRLStorage.TElMemoryCRLStorage();
			for (int i = 0; i < CustomRevocationInfo.CRLCount; i++)
				crls.Add(CustomRevocationInfo[i]);
			validator.AddKnownCertificates(CustomRevocationInfo.Certificates);
			validator.AddKnownCRLs(crls);
			for (int i = 0; i < CustomRevocationInfo.OCSPResponseCount; i++)
			{
				SBOCSPClient.TElOCSPResponse r = new SBOCSPClient.TElOCSPResponse();
				r.Load(CustomRevocationInfo.get_OCSPResponses(i), 0, CustomRevocationInfo.get_OCSPResponses(i).Length);
				validator.AddKnownOCSPResponses(r);
			}
			if (OnCertValidatorPrepared != null)
				OnCertValidatorPrepared(this, ref validator, cert);
			TSBCertificateValidity validity = TSBCertificateValidity.cvChainUnvalidated;
			int reason = 0;
			validator.Validate(cert, FCertificates, ForceCompleteChainValidation,
				SBDateUtils.__Global.IsEmptyDateTime(ValidationMoment) ? SBDateUtils.__Global.DateTimeUtcNow() : ValidationMoment, ref validity, ref reason);
			if (OnCertValidatorFinished != null)
				OnCertValidatorFinished(this, validator, cert, validity, reason);
			if (validity != TSBCertificateValidity.cvOk && !IgnoreChainValidationErrors)
				throw new Pdf.EElPDFSecurityHandlerError(__Global.SPDFChainValidationFailed);
			Document.AddToDSS(validator.UsedCertificates, validator.UsedCRLs, validator.UsedOCSPResponses);
		}

		public override int GetEstimatedSignatureSize(bool AsyncMode)
		{
			if (SignatureSizeEstimationStrategy == TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize && PredefinedSignatureSize > 0)
				return PredefinedSignatureSize;
			// A signature timestamp adds a token: its own CMS with the TSA's certificate.
			return base.GetEstimatedSignatureSize(AsyncMode) + (TSPClient != null ? 6144 : 0);
		}

		protected internal override void BeforeSign(TElCMSSignature Signature)
		{
			if (PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp || RemoteSigningMode)
				throw new SBPDFSecurity.EElPDFPublicKeySecurityHandlerError();
			// Option 128: the signing certificate goes into an ESS signing-certificate-v2 attribute.
			if (PAdESSignatureType == TSBPAdESSignatureType.pastEnhanced)
				Signature.SigningOptions = Signature.SigningOptions | 128;
			if (OnBeforeSign != null)
				OnBeforeSign(this, FCMS);
		}

		// A signature timestamp is added once the signature value is there (at CompleteAsyncSign for a DC signature).
		protected internal override byte[] SaveSignature()
		{
			byte[] value = base.SaveSignature();
			if (TSPClient == null)
				return value;
			try
			{
				FCMS[0].AddTimestamp(TSPClient);
			}
			catch (Exception)
			{
				if (!IgnoreTimestampFailure) throw;
				return value;
			}
			return base.SaveSignature();
		}

		// The VRI timestamp is never read (VRITimestamp stays null), so there is nothing to check.
		public bool ValidateVRITimestamp()
		{
			return false;
		}
	}
}
