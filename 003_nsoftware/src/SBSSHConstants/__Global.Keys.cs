// Absent from the first commit: the SSH key-name constants and curve tables the SSH key storage
// (SBSSHKeyStorage.TElSSHKey) reads, written from those callers. The names are the public SSH algorithm names
// (RFC 4253, RFC 5656, RFC 8709, the OpenSSH certificate and security-key names); the curve table follows the
// order Core.KeyAlgorithmMapper gives the curve IDs (RFC 5656's list, then curve25519/curve448), the key lengths
// are the curves' byte sizes. The draft certificate names (CERT01) are taken to be the "-cert-v00" ones.
namespace SBSSHConstants
{
	public partial class __Global
	{
		static byte[] B(string s) { return System.Text.Encoding.ASCII.GetBytes(s); }

		public static readonly byte[] SSH_RSA_ID = B("ssh-rsa");
		public static readonly byte[] RSA_ID_SPACE = B("ssh-rsa ");
		public static readonly byte[] SSH_DSS_ID = B("ssh-dss");
		public static readonly byte[] DSS_ID_SPACE = B("ssh-dss ");
		public static readonly byte[] SSH_RSA_SHA256_ID = B("rsa-sha2-256");
		public static readonly byte[] SSH_RSA_SHA512_ID = B("rsa-sha2-512");
		public static readonly byte[] SSH_ECDSA_ID = B("ecdsa-sha2-");
		public static readonly byte[] SSH_ECDSA_PREFIX = B("ecdsa-sha2-");
		public static readonly byte[] SSH_ED25519_ID = B("ssh-ed25519");
		public static readonly byte[] SSH_ED448_ID = B("ssh-ed448");
		public static readonly byte[] SSH_MLDSA_44_ID = B("ssh-mldsa-44");
		public static readonly byte[] SSH_MLDSA_65_ID = B("ssh-mldsa-65");
		public static readonly byte[] SSH_MLDSA_87_ID = B("ssh-mldsa-87");
		public static readonly byte[] SSH_MLDSA_GENERIC_NONSTANDARD_ID = B("ssh-mldsa");
		public static readonly byte[] SSH_SK_ECDSA_SHA2_NISTP256_ID = B("sk-ecdsa-sha2-nistp256@openssh.com");
		public static readonly byte[] SSH_SK_SSH_ED25519_ID = B("sk-ssh-ed25519@openssh.com");

		public static readonly byte[] SSH_CERT_POSTFIX = B("-cert-v01@openssh.com");
		public static readonly byte[] SSH_CERT01_POSTFIX = B("-cert-v00@openssh.com");
		public static readonly byte[] SSH_RSA_CERT_ID = B("ssh-rsa-cert-v01@openssh.com");
		public static readonly byte[] SSH_RSA_CERT01_ID = B("ssh-rsa-cert-v00@openssh.com");
		public static readonly byte[] SSH_RSA_SHA256_CERT_ID = B("rsa-sha2-256-cert-v01@openssh.com");
		public static readonly byte[] SSH_RSA_SHA256_CERT01_ID = B("rsa-sha2-256-cert-v00@openssh.com");
		public static readonly byte[] SSH_RSA_SHA512_CERT_ID = B("rsa-sha2-512-cert-v01@openssh.com");
		public static readonly byte[] SSH_RSA_SHA512_CERT01_ID = B("rsa-sha2-512-cert-v00@openssh.com");
		public static readonly byte[] SSH_ECDSA_NISTP256_CERT_ID = B("ecdsa-sha2-nistp256-cert-v01@openssh.com");
		public static readonly byte[] SSH_ECDSA_NISTP256_CERT01_ID = B("ecdsa-sha2-nistp256-cert-v00@openssh.com");
		public static readonly byte[] SSH_ECDSA_NISTP384_CERT_ID = B("ecdsa-sha2-nistp384-cert-v01@openssh.com");
		public static readonly byte[] SSH_ECDSA_NISTP384_CERT01_ID = B("ecdsa-sha2-nistp384-cert-v00@openssh.com");
		public static readonly byte[] SSH_ECDSA_NISTP521_CERT_ID = B("ecdsa-sha2-nistp521-cert-v01@openssh.com");
		public static readonly byte[] SSH_ECDSA_NISTP521_CERT01_ID = B("ecdsa-sha2-nistp521-cert-v00@openssh.com");
		public static readonly byte[] SSH_ED25519_CERT_ID = B("ssh-ed25519-cert-v01@openssh.com");
		public static readonly byte[] SSH_ED25519_CERT01_ID = B("ssh-ed25519-cert-v00@openssh.com");
		public static readonly byte[] SSH_ED448_CERT_ID = B("ssh-ed448-cert-v01@openssh.com");

		/// <summary>SSH2 public-key file ("---- BEGIN SSH2 PUBLIC KEY ----", RFC 4716) and PEM block openings.</summary>
		public static readonly byte[] BEGIN_MARKER = B("---- BEGIN SSH2 PUBLIC KEY ----");
		public static readonly byte[] BEGIN_MARKER_PEM = B("-----BEGIN ");

		public static readonly string[] SSH2CurveIdentifierStrings = new string[] {
			"nistp256", "nistp384", "nistp521", "1.3.132.0.1", "1.2.840.10045.3.1.1", "1.3.132.0.33", "1.3.132.0.26",
			"1.3.132.0.27", "1.3.132.0.16", "1.3.132.0.36", "1.3.132.0.37", "1.3.132.0.38", "curve25519", "curve448" };

		public static readonly int[] SSH2EllipticCurvesKeyLengthsTable = new int[] { 32, 48, 66, 21, 24, 28, 30, 30, 36, 52, 52, 72, 32, 57 };
	}
}
