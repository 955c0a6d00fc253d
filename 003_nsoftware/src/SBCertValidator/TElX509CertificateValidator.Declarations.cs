// Minimal declaration (issue 21; replaces TElX509CertificateValidator.Settings.Declarations.cs; its enums and event delegates are
// the first-commit SBCertValidator.cs): the validator settings Core.CertValidationSettings (the mail reader's validation settings) writes,
// held as values, and the members Core.MailLoader's signature check names. The first-commit validator unit stays out of the build,
// so validating raises "unsupported".
namespace SBCertValidator
{

	public partial class TElX509CertificateValidator : SBBaseClasses.TSBDisposableBase
	{
		// Core.ValidationSession's settings (trusted lists: held; the trusted-list units are not built).
		public bool CheckTrustedLists, UseDefaultTrustedLists;
		public readonly SBStringList.TElStringList CustomTrustedLists = new SBStringList.TElStringList();
		public bool ImplicitlyTrustSelfSignedCertificates, IgnoreOCSPNoCheckExtension, PromoteLongOCSPResponses, CheckValidityPeriodForTrusted,
			ForceCompleteChainValidationForTrusted, CacheValidationResults, IgnoreChainLoops, DislikeOpenEndedOCSPs, UseEnvStorages,
			EvaluateSystemTrust, EvaluateSystemTrustForSSL, EvaluateSystemTrustForSelfSignedCertificates;
		public int CachedCRLOverlapTime, CachedOCSPResponseOverlapTime, CachedCRLMaxAge, CachedOCSPResponseMaxAge, CachedCRLMaxAgeRatio, CachedOCSPResponseMaxAgeRatio;
		public TSBDeltaCRLPreference DeltaCRLPreference;

		public class TLogger
		{
			public readonly SBStringList.TElStringList Log = new SBStringList.TElStringList();
			public TSBX509CertificateValidatorConfigurationType ValidatorConfigurationType;

			public void Reset()
			{
				Log.Clear();
			}

			// Core.CertValidatorBinding logs retriever and OCSP client failures here.
			public void AddLogEntry(string Entry)
			{
				Log.Add(Entry);
			}
		}

		public readonly TLogger InternalLogger = new TLogger();

		// The events Core.CertValidatorBinding routes to the host (first-commit delegates of SBCertValidator.cs). The validating
		// code is not built, so none is raised.
		public event TSBAfterCRLUseEvent OnAfterCRLUse;
		public event TSBAfterCertificateProcessingEvent OnAfterCertificateProcessing;
		public event TSBAfterCertificateValidationEvent OnAfterCertificateValidation;
		public event TSBAfterOCSPResponseUseEvent OnAfterOCSPResponseUse;
		public event TSBBeforeCRLRetrieverUseEvent OnBeforeCRLRetrieverUse;
		public event TSBBeforeCertificateProcessingEvent OnBeforeCertificateProcessing;
		public event TSBBeforeCertificateRetrieverUseEvent OnBeforeCertificateRetrieverUse;
		public event TSBBeforeCertificateValidationEvent OnBeforeCertificateValidation;
		public event TSBBeforeOCSPClientUseEvent OnBeforeOCSPClientUse;
		public event TSBCACertificateFoundEvent OnCACertificateFound;
		public event TSBCACertificateNeededEvent OnCACertificateNeeded;
		public event TSBCACertificateRetrievedEvent OnCACertificateRetrieved;
		public event TSBCertificateValidatorCRLErrorEvent OnCRLError;
		public event TSBCRLNeededEvent OnCRLNeeded;
		public event TSBCRLRetrievedEvent OnCRLRetrieved;
		public event TSBCertificateValidatorOCSPErrorEvent OnOCSPError;
		public event TSBOCSPResponseSignerValidEvent OnOCSPResponseSignerValid;

		// SBCMS' PrepareValidator hands the message's certificates, CRLs and OCSP responses over (held; validating is not built).
		public readonly SBCustomCertStorage.TElMemoryCertStorage KnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		public readonly SBCRLStorage.TElMemoryCRLStorage KnownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
		public readonly SBOCSPStorage.TElOCSPResponseStorage KnownOCSPResponses = new SBOCSPStorage.TElOCSPResponseStorage();

		// Core.CadesDocument's validation setup.
		public bool LookupCRLByNameIfDPNotPresent, IgnoreBadOCSPChains;
		// The settings Core.CryptoHelpers.ApplySettings writes (held).
		public bool CheckCRL, CheckOCSP, MandatoryCRLCheck, MandatoryOCSPCheck, MandatoryRevocationCheck, OfflineMode, IgnoreCABasicConstraints,
			IgnoreCAKeyUsage, IgnoreCANameConstraints, IgnoreCRLIssuerKeyID, IgnoreCertIssuerKeyID, IgnoreRevocationKeyUsage, IgnoreSSLKeyUsage,
			IgnoreSystemTrust, UseMicrosoftCTL, UseSystemStorages, UseTLSSessionResumption, ValidateInvalidCertificates;
		public int RevocationMomentGracePeriod, TLSSessionLifetime;
		public string TLSSessionGroup = "";
		public TSBX509RevocationCheckPreference RevocationCheckPreference;
		public TSBWeakAlgorithmHandlingMode WeakAlgorithmHandlingMode;

		public void AddTrustedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			Storage.ExportTo(TrustedCertificates);
		}

		public void AddBlockedCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			Storage.ExportTo(BlockedCertificates);
		}

		public void AddKnownCertificates(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			Storage.ExportTo(KnownCertificates);
		}

		public void AddKnownCRLs(SBCRLStorage.TElCustomCRLStorage Storage)
		{
			Storage.ExportTo(KnownCRLs);
		}
		public readonly SBCustomCertStorage.TElMemoryCertStorage TrustedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		public readonly SBCustomCertStorage.TElMemoryCertStorage BlockedCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
		public void ClearTrustedCertificates() { TrustedCertificates.Clear(); }
		public void ClearBlockedCertificates() { BlockedCertificates.Clear(); }
		public void ClearKnownCertificates() { KnownCertificates.Clear(); }
		public void ClearKnownCRLs() { KnownCRLs.Clear(); }
		public void ClearKnownOCSPResponses() { KnownOCSPResponses.Clear(); }

		public void AddKnownCertificates(SBCustomCertStorage.TElCustomCertStorage Storage, System.DateTime ValidityMoment, short Options)
		{
			Storage.ExportTo(KnownCertificates);
		}

		public void AddKnownCRLs(SBCRLStorage.TElCustomCRLStorage Storage, System.DateTime ValidityMoment, short Options)
		{
			Storage.ExportTo(KnownCRLs);
		}

		public void AddKnownOCSPResponses(SBOCSPClient.TElOCSPResponse Response)
		{
			AddKnownOCSPResponses(Response, SBDateUtils.__Global.EmptyDateTime(), 0);
		}

		public void AddKnownOCSPResponses(SBOCSPClient.TElOCSPResponse Response, System.DateTime ValidityMoment, short Options)
		{
			SBOCSPClient.TElOCSPResponse r = new SBOCSPClient.TElOCSPResponse();
			r.Assign(Response);
			KnownOCSPResponses.Add(r);
		}

		public SBCustomCertStorage.TElMemoryCertStorage UsedCertificates { get { return null; } }
		public SBCRLStorage.TElMemoryCRLStorage UsedCRLs { get { return null; } }
		public SBLists.ArrayList UsedOCSPResponses { get { return null; } }

		public void Validate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, System.DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			Core.ValueUtilities.ThrowNotSupported();
		}
	}
}
