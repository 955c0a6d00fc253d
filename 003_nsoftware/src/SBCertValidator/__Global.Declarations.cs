// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBCertValidator
{
	// Named (only) by CertificateManager's qualified-status lookup, which raises "unsupported"; the validator unit stays out.
	public partial class TElX509CertificateValidator { }

	public class __Global
	{
		public static bool G_UseSharedSystemStorages, G_IgnoreExpiredMSCTLSigningCert, G_UseLegacyAdESValidation;

		// CertificateStorage's env:// and cache:// storages are the validator's shared storages: the validator is not built.
		public static SBCustomCertStorage.TElCustomCertStorage GetEnvTrustedCertificates() { throw Unsupported(); }
		public static SBCustomCertStorage.TElCustomCertStorage GetEnvKnownCertificates() { throw Unsupported(); }
		public static SBCustomCertStorage.TElCustomCertStorage GetEnvBlockedCertificates() { throw Unsupported(); }
		public static SBCustomCertStorage.TElCustomCertStorage GetCertificateCache() { throw Unsupported(); }

		static SBCustomCertStorage.EElCertStorageError Unsupported()
		{
			return new SBCustomCertStorage.EElCertStorageError("The certificate validator's storages are not supported");
		}
	}
}
