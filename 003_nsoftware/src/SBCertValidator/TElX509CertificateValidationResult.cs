// Absent from the first commit, written from its callers (the validator's result cache, TElX509CachedCertificate): one
// cached validation result with the validator settings it was reached under; EqualParams tells whether two results were reached
// under the same settings, and the validator compares the settings it reads here with its own.
namespace SBCertValidator
{
	public class TElX509CertificateValidationResult : SBBaseClasses.TSBDisposableBase
	{
		public SBX509.TSBCertificateValidity Validity;
		public int Reason;
		public System.DateTime LastValidatedTime;
		public int CachedCRLMaxAge;
		public int CachedCRLMaxAgeRatio;
		public int CachedCRLOverlapTime;
		public int CachedOCSPResponseMaxAge;
		public int CachedOCSPResponseMaxAgeRatio;
		public int CachedOCSPResponseOverlapTime;
		public bool CheckCRL;
		public bool CheckOCSP;
		public bool CheckValidityPeriodForTrusted;
		public TSBDeltaCRLPreference DeltaCRLPreference;
		public bool DislikeOpenEndedOCSPs;
		public bool ForceCompleteChainValidationForTrusted;
		public bool ForceRevocationCheckForRoot;
		public bool IgnoreBadOCSPChains;
		public bool IgnoreCABasicConstraints;
		public bool IgnoreCAKeyUsage;
		public bool IgnoreCANameConstraints;
		public bool IgnoreChainLoops;
		public bool IgnoreOCSPNoCheckExtension;
		public bool IgnoreRevocationKeyUsage;
		public bool IgnoreSSLKeyUsage;
		public bool IgnoreSystemTrust;
		public bool ImplicitlyTrustSelfSignedCertificates;
		public bool LookupCRLByNameIfDPNotPresent;
		public bool MandatoryCRLCheck;
		public bool MandatoryOCSPCheck;
		public bool MandatoryRevocationCheck;
		public bool OfflineMode;
		public TSBX509RevocationCheckPreference RevocationCheckPreference;
		public int RevocationMomentGracePeriod;
		public bool SkipSubjectNameIfAltNameExists;
		public int SystemStoreFlags;
		public bool UseSystemStorages;
		public bool ValidateInvalidCertificates;

		public TElX509CertificateValidationResult(TElX509CertificateValidator Validator)
		{
			CachedCRLMaxAge = Validator.CachedCRLMaxAge;
			CachedCRLMaxAgeRatio = Validator.CachedCRLMaxAgeRatio;
			CachedCRLOverlapTime = Validator.CachedCRLOverlapTime;
			CachedOCSPResponseMaxAge = Validator.CachedOCSPResponseMaxAge;
			CachedOCSPResponseMaxAgeRatio = Validator.CachedOCSPResponseMaxAgeRatio;
			CachedOCSPResponseOverlapTime = Validator.CachedOCSPResponseOverlapTime;
			CheckCRL = Validator.CheckCRL;
			CheckOCSP = Validator.CheckOCSP;
			CheckValidityPeriodForTrusted = Validator.CheckValidityPeriodForTrusted;
			DeltaCRLPreference = Validator.DeltaCRLPreference;
			DislikeOpenEndedOCSPs = Validator.DislikeOpenEndedOCSPs;
			ForceCompleteChainValidationForTrusted = Validator.ForceCompleteChainValidationForTrusted;
			ForceRevocationCheckForRoot = Validator.ForceRevocationCheckForRoot;
			IgnoreBadOCSPChains = Validator.IgnoreBadOCSPChains;
			IgnoreCABasicConstraints = Validator.IgnoreCABasicConstraints;
			IgnoreCAKeyUsage = Validator.IgnoreCAKeyUsage;
			IgnoreCANameConstraints = Validator.IgnoreCANameConstraints;
			IgnoreChainLoops = Validator.IgnoreChainLoops;
			IgnoreOCSPNoCheckExtension = Validator.IgnoreOCSPNoCheckExtension;
			IgnoreRevocationKeyUsage = Validator.IgnoreRevocationKeyUsage;
			IgnoreSSLKeyUsage = Validator.IgnoreSSLKeyUsage;
			IgnoreSystemTrust = Validator.IgnoreSystemTrust;
			ImplicitlyTrustSelfSignedCertificates = Validator.ImplicitlyTrustSelfSignedCertificates;
			LookupCRLByNameIfDPNotPresent = Validator.LookupCRLByNameIfDPNotPresent;
			MandatoryCRLCheck = Validator.MandatoryCRLCheck;
			MandatoryOCSPCheck = Validator.MandatoryOCSPCheck;
			MandatoryRevocationCheck = Validator.MandatoryRevocationCheck;
			OfflineMode = Validator.OfflineMode;
			RevocationCheckPreference = Validator.RevocationCheckPreference;
			RevocationMomentGracePeriod = Validator.RevocationMomentGracePeriod;
			SkipSubjectNameIfAltNameExists = Validator.SkipSubjectNameIfAltNameExists;
			SystemStoreFlags = Validator.SystemStoreFlags;
			UseSystemStorages = Validator.UseSystemStorages;
			ValidateInvalidCertificates = Validator.ValidateInvalidCertificates;
		}

		public bool EqualParams(TElX509CertificateValidationResult Other)
		{
			return Other != null &&
				CachedCRLMaxAge == Other.CachedCRLMaxAge && CachedCRLMaxAgeRatio == Other.CachedCRLMaxAgeRatio && CachedCRLOverlapTime == Other.CachedCRLOverlapTime &&
				CachedOCSPResponseMaxAge == Other.CachedOCSPResponseMaxAge && CachedOCSPResponseMaxAgeRatio == Other.CachedOCSPResponseMaxAgeRatio && CachedOCSPResponseOverlapTime == Other.CachedOCSPResponseOverlapTime &&
				CheckCRL == Other.CheckCRL && CheckOCSP == Other.CheckOCSP && CheckValidityPeriodForTrusted == Other.CheckValidityPeriodForTrusted &&
				DeltaCRLPreference == Other.DeltaCRLPreference && DislikeOpenEndedOCSPs == Other.DislikeOpenEndedOCSPs && ForceCompleteChainValidationForTrusted == Other.ForceCompleteChainValidationForTrusted &&
				ForceRevocationCheckForRoot == Other.ForceRevocationCheckForRoot && IgnoreBadOCSPChains == Other.IgnoreBadOCSPChains && IgnoreCABasicConstraints == Other.IgnoreCABasicConstraints &&
				IgnoreCAKeyUsage == Other.IgnoreCAKeyUsage && IgnoreCANameConstraints == Other.IgnoreCANameConstraints && IgnoreChainLoops == Other.IgnoreChainLoops &&
				IgnoreOCSPNoCheckExtension == Other.IgnoreOCSPNoCheckExtension && IgnoreRevocationKeyUsage == Other.IgnoreRevocationKeyUsage && IgnoreSSLKeyUsage == Other.IgnoreSSLKeyUsage &&
				IgnoreSystemTrust == Other.IgnoreSystemTrust && ImplicitlyTrustSelfSignedCertificates == Other.ImplicitlyTrustSelfSignedCertificates && LookupCRLByNameIfDPNotPresent == Other.LookupCRLByNameIfDPNotPresent &&
				MandatoryCRLCheck == Other.MandatoryCRLCheck && MandatoryOCSPCheck == Other.MandatoryOCSPCheck && MandatoryRevocationCheck == Other.MandatoryRevocationCheck &&
				OfflineMode == Other.OfflineMode && RevocationCheckPreference == Other.RevocationCheckPreference && RevocationMomentGracePeriod == Other.RevocationMomentGracePeriod &&
				SkipSubjectNameIfAltNameExists == Other.SkipSubjectNameIfAltNameExists && SystemStoreFlags == Other.SystemStoreFlags && UseSystemStorages == Other.UseSystemStorages &&
				ValidateInvalidCertificates == Other.ValidateInvalidCertificates;
		}
	}
}
