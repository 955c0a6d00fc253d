// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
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
		// The DTLS-SRTP protection profiles by their RFC 5764/7714 codes (the codes the TLS settings name); "" for others.
		public static string GetSRTPProfileNameByID(int ID)
		{
			switch (ID)
			{
				case 1: return "SRTP_AES128_CM_HMAC_SHA1_80";
				case 2: return "SRTP_AES128_CM_HMAC_SHA1_32";
				case 5: return "SRTP_NULL_HMAC_SHA1_80";
				case 6: return "SRTP_NULL_HMAC_SHA1_32";
				case 7: return "SRTP_AEAD_AES_128_GCM";
				case 8: return "SRTP_AEAD_AES_256_GCM";
				default: return "";
			}
		}

		// The code of a profile name GetSRTPProfileNameByID gives (ignoring case); -1 for other names.
		public static int GetSRTPProfileIDByName(string Name)
		{
			foreach (int ID in new[] { 1, 2, 5, 6, 7, 8 })
				if (string.Equals(GetSRTPProfileNameByID(ID), Name, System.StringComparison.OrdinalIgnoreCase))
					return ID;
			return -1;
		}

		public static bool IsCertificateValidationError(int ErrorCode)
		{
			return (ErrorCode >= 42 && ErrorCode <= 46) || ErrorCode == 48;
		}
	}
}
