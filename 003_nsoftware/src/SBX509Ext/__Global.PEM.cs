// Written from its callers (SBX509's PEM load/save and format detection): the PEM boundary lines are absent from the first commit.
namespace SBX509Ext
{
	public partial class __Global
	{
		public static readonly SBConstants.TByteArrayConst PEM_BEGIN_LINE = "-----BEGIN ";
		public static readonly SBConstants.TByteArrayConst PEM_END_LINE = "-----END ";
		public static readonly SBConstants.TByteArrayConst PEM_CERTIFICATE_BEGIN_LINE = "-----BEGIN CERTIFICATE-----";
		public static readonly SBConstants.TByteArrayConst PEM_CERTIFICATE_END_LINE = "-----END CERTIFICATE-----";
		public static readonly SBConstants.TByteArrayConst PEM_CERTIFICATEX509_BEGIN_LINE = "-----BEGIN X509 CERTIFICATE-----";
		public static readonly SBConstants.TByteArrayConst PEM_CERTIFICATEX509_END_LINE = "-----END X509 CERTIFICATE-----";
		public static readonly SBConstants.TByteArrayConst PEM_RSA_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN RSA PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_RSA_PRIVATE_KEY_END_LINE = "-----END RSA PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_DSA_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN DSA PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_DSA_PRIVATE_KEY_END_LINE = "-----END DSA PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_DH_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN DH PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_DH_PRIVATE_KEY_END_LINE = "-----END DH PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_EC_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN EC PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_EC_PRIVATE_KEY_END_LINE = "-----END EC PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_EDDSA_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN EDDSA PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_EDDSA_PRIVATE_KEY_END_LINE = "-----END EDDSA PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_PRIVATE_KEY_BEGIN_LINE = "-----BEGIN PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_PRIVATE_KEY_END_LINE = "-----END PRIVATE KEY-----";
		public static readonly SBConstants.TByteArrayConst PEM_EC_PARAMETERS_BEGIN_LINE = "-----BEGIN EC PARAMETERS-----";
		public static readonly SBConstants.TByteArrayConst PEM_EC_PARAMETERS_END_LINE = "-----END EC PARAMETERS-----";
	}
}
