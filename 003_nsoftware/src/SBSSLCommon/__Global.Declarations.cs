// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBSSLCommon
{
	// The two setting enums the TLS settings (nsoftware/SecureBlackbox/TLSSettings.cs) hold, in the order of its code mapping.
	public enum TSBSSLPredefinedConfiguration { spcDefault, spcCompatible, spcComprehensiveInsecure, spcHighlySecure }

	public enum TSBRenegotiationAttackPreventionMode { rapmCompatible, rapmStrict, rapmAuto }

	public class TElSSLEnvironment
	{
		public bool EnableClientSideFFDHE;
	}

	public class __Global
	{
		public static bool G_EnableTLSMLKEM;
		static readonly TElSSLEnvironment G_Environment = new TElSSLEnvironment();

		public static TElSSLEnvironment SSLEnvironment() { return G_Environment; }

		// The unit's error table is absent; the TLS client in this build reports a refused certificate by its TLS alert:
		// bad_certificate, unsupported_certificate, certificate_revoked/expired/unknown, unknown_ca (RFC 8446 6.2).
		public static bool IsCertificateValidationError(int ErrorCode)
		{
			return (ErrorCode >= 42 && ErrorCode <= 46) || ErrorCode == 48;
		}
	}
}
