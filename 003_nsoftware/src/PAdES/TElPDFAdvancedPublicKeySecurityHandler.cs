// The PAdES signature handler (issue 21), in no file of the repo: written from its callers (Core/PdfSigner.cs,
// Core/PdfSignatureComponent.cs, Core/PdfSignatureSettings.cs, PAdES.Global.cs). It is the public-key handler's CMS
// signing over the signed byte ranges (SBPDFSecurity) with the PAdES settings: basic signatures are adbe.pkcs7.detached,
// enhanced ones ETSI.CAdES.detached with an ESS signing-certificate-v2 attribute, and the BeforeSign hook lets the
// engine add its policy and commitment attributes; a TSP client adds a signature timestamp. Held only: the
// revocation-info collection settings (the DSS/VRI writer and the certificate validator are not in the build), the
// remote-signing parameters. Document timestamps and remote signing through OnRemoteSign raise "unsupported"; DC (async)
// signing goes over the public-key handler's CMS async forms.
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
		public readonly Pdf.TElPDFPublicKeyRevocationInfo DSSRevocationInfo = new Pdf.TElPDFPublicKeyRevocationInfo();
		public readonly Pdf.TElPDFPublicKeyRevocationInfo VRIRevocationInfo = new Pdf.TElPDFPublicKeyRevocationInfo();
		/// <summary>The timestamp of a document timestamp, and the one of the signature's VRI entry: none is read here.</summary>
		public SBTSPClient.TElClientTSPInfo DocumentTimestamp, VRITimestamp;

		public event TSBPDFBeforeSignEvent OnBeforeSign;
		public event TSBPDFRemoteSignEvent OnRemoteSign;
		public event TSBPDFCertValidatorPreparedEvent OnCertValidatorPrepared;
		public event TSBPDFCertValidatorFinishedEvent OnCertValidatorFinished;

		public int TimestampCount { get { return FCMS.SignatureCount > 0 ? FCMS[0].TimestampCount : 0; } }

		protected internal override string SignatureSubFilter
		{
			get { return PAdESSignatureType == TSBPAdESSignatureType.pastBasic ? "adbe.pkcs7.detached" : "ETSI.CAdES.detached"; }
		}

		public override void LoadBaseSignatureProps(SBPDFCore.TElPDFDictionary Dictionary, short SignatureType)
		{
			base.LoadBaseSignatureProps(Dictionary, SignatureType);
			PAdESSignatureType = FSubFilter == "ETSI.CAdES.detached" ? TSBPAdESSignatureType.pastEnhanced : TSBPAdESSignatureType.pastBasic;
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
