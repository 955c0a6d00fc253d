// Minimal declaration (issue 21): the validator settings Core.CertValidationSettings (the mail reader's validation settings) writes,
// held as values, and the members Core.MailLoader's signature check names. The first-commit validator unit stays out of the build,
// so validating raises "unsupported".
namespace SBCertValidator
{
	public enum TSBDeltaCRLPreference
	{
		dcpPreferDeltaCRL = 0,
		dcpPreferCompleteCRL = 1
	}

	public partial class TElX509CertificateValidator : SBBaseClasses.TSBDisposableBase
	{
		public bool ImplicitlyTrustSelfSignedCertificates, IgnoreOCSPNoCheckExtension, PromoteLongOCSPResponses, CheckValidityPeriodForTrusted,
			ForceCompleteChainValidationForTrusted, CacheValidationResults, IgnoreChainLoops, DislikeOpenEndedOCSPs, UseEnvStorages,
			EvaluateSystemTrust, EvaluateSystemTrustForSSL, EvaluateSystemTrustForSelfSignedCertificates;
		public int CachedCRLOverlapTime, CachedOCSPResponseOverlapTime, CachedCRLMaxAge, CachedOCSPResponseMaxAge, CachedCRLMaxAgeRatio, CachedOCSPResponseMaxAgeRatio;
		public TSBDeltaCRLPreference DeltaCRLPreference;

		public class TLogger
		{
			public readonly SBStringList.TElStringList Log = new SBStringList.TElStringList();

			public void Reset()
			{
				Log.Clear();
			}
		}

		public readonly TLogger InternalLogger = new TLogger();

		public SBCustomCertStorage.TElMemoryCertStorage UsedCertificates { get { return null; } }
		public SBCRLStorage.TElMemoryCRLStorage UsedCRLs { get { return null; } }
		public SBLists.ArrayList UsedOCSPResponses { get { return null; } }

		public void Validate(SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation, System.DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			Core.ValueUtilities.ThrowNotSupported();
		}
	}
}
