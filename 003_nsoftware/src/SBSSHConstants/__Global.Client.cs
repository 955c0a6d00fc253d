// Written from their callers (the SSH client unit SBSSHClient): the SSH-2 names and message numbers the
// SBSSHConstants unit lacks in the first commit (RFC 4250-4254, 4419, 5656, 6187, 8308, 8731, 9142 names). Tables are
// indexed by the unit's SSH_KEX_/SSH_PK_ ids; names whose value the code does not make certain are empty (never offered).
namespace SBSSHConstants
{
	public partial class __Global
	{
		public static readonly string[] SSH2KexStrings = {
			"diffie-hellman-group-exchange-sha1", "diffie-hellman-group1-sha1", "diffie-hellman-group14-sha1",
			"diffie-hellman-group-exchange-sha256", "rsa1024-sha1", "rsa2048-sha256",
			"ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521", "ecdh-sha2-1.3.132.0.1", "ecdh-sha2-1.2.840.10045.3.1.1",
			"ecdh-sha2-1.3.132.0.33", "ecdh-sha2-1.3.132.0.26", "ecdh-sha2-1.3.132.0.27", "ecdh-sha2-1.3.132.0.16",
			"ecdh-sha2-1.3.132.0.36", "ecdh-sha2-1.3.132.0.37", "ecdh-sha2-1.3.132.0.38", "",
			"curve25519-sha256", "curve448-sha512", "gss-gex-sha1-", "gss-group1-sha1-", "gss-group14-sha1-",
			"diffie-hellman-group14-sha256", "diffie-hellman-group15-sha512", "diffie-hellman-group16-sha512",
			"diffie-hellman-group17-sha512", "diffie-hellman-group18-sha512",
			"mlkem768nistp256-sha256", "mlkem1024nistp384-sha384", "mlkem768x25519-sha256" };

		public static readonly string[] SSH2PublicStrings = {
			"ssh-dss", "ssh-rsa", "x509v3-sign-rsa", "x509v3-sign-dss", "spki-sign-rsa", "spki-sign-dss", "pgp-sign-rsa", "pgp-sign-dss",
			"ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "ecdsa-sha2-1.3.132.0.1", "ecdsa-sha2-1.2.840.10045.3.1.1",
			"ecdsa-sha2-1.3.132.0.33", "ecdsa-sha2-1.3.132.0.26", "ecdsa-sha2-1.3.132.0.27", "ecdsa-sha2-1.3.132.0.16",
			"ecdsa-sha2-1.3.132.0.36", "ecdsa-sha2-1.3.132.0.37", "ecdsa-sha2-1.3.132.0.38", "ecdsa-sha2-curve25519",
			"x509v3-ssh-rsa", "x509v3-ssh-dss", "x509v3-rsa2048-sha256",
			"x509v3-ecdsa-sha2-nistp256", "x509v3-ecdsa-sha2-nistp384", "x509v3-ecdsa-sha2-nistp521", "x509v3-ecdsa-sha2-1.3.132.0.1",
			"x509v3-ecdsa-sha2-1.2.840.10045.3.1.1", "x509v3-ecdsa-sha2-1.3.132.0.33", "x509v3-ecdsa-sha2-1.3.132.0.26",
			"x509v3-ecdsa-sha2-1.3.132.0.27", "x509v3-ecdsa-sha2-1.3.132.0.16", "x509v3-ecdsa-sha2-1.3.132.0.36",
			"x509v3-ecdsa-sha2-1.3.132.0.37", "x509v3-ecdsa-sha2-1.3.132.0.38", "x509v3-ecdsa-sha2-curve25519",
			"ssh-ed25519", "ssh-ed448", "rsa-sha2-256", "rsa-sha2-512", "", "", "",
			"sk-ecdsa-sha2-nistp256@openssh.com", "sk-ssh-ed25519@openssh.com", "", "", "", "", "", "", "", "",
			"ssh-rsa-cert-v01@openssh.com", "rsa-sha2-256-cert-v01@openssh.com", "rsa-sha2-512-cert-v01@openssh.com",
			"ecdsa-sha2-nistp256-cert-v01@openssh.com", "ecdsa-sha2-nistp384-cert-v01@openssh.com",
			"ecdsa-sha2-nistp521-cert-v01@openssh.com", "ssh-ed25519-cert-v01@openssh.com" };

		/// <summary>The SSH_EC_ curve of each SSH_KEX_ id in the ECDH range (SSH_KEX_ECDH_FIRST + curve).</summary>
		public static readonly int[] SSH2EllipticCurvesKexTable = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

		public static readonly byte[] SSH_15_IDENTIFIER = B("SSH-1.5-");
		public static readonly byte[] SSH_CONST_BUF_VERSION_STR_150 = B("1.5");
		public static readonly byte[] SSH_CONST_BUF_VERSION_STR_199 = B("1.99");
		public static readonly byte[] SSH_CONST_BUF_VERSION_STR_200 = B("2.0");
		public static readonly byte[] SSH_CONST_BUF_VERSION_STR_299 = B("2.99");
		/// <summary>Server software names the client treats as legacy: not known, so no identification line matches.</summary>
		public static readonly string[] SSH_LEGACY_SERVERS = { "\n", "\n", "\n", "\n", "\n", "\n", "\n", "\n", "\n" };
		/// <summary>Terminal mode opcodes and values of the pty request: not known (the pty request is not on the built path).</summary>
		public static readonly byte[] PtyCodesFirsts = new byte[0];
		public static readonly uint[] PtyCodesSeconds = new uint[0];

		public static readonly byte[] SSH_CONST_BUF_SSH_CONNECTION = B("ssh-connection");
		public static readonly byte[] SSH_CONST_BUF_PASSWORD = B("password");
		public static readonly byte[] SSH_CONST_BUF_KEYBOARD_INTERACTIVE = B("keyboard-interactive");
		public static readonly byte[] SSH_CONST_BUF_GSSAPI_WITH_MIC = B("gssapi-with-mic");
		public static readonly byte[] SSH_CONST_BUF_GSSAPI_KEYEX = B("gssapi-keyex");
		public static readonly byte[] SSH_CONST_BUF_SESSION = B("session");
		public static readonly byte[] SSH_CONST_BUF_DIRECT_TCPIP = B("direct-tcpip");
		public static readonly byte[] SSH_CONST_BUF_TCPIP_FORWARD = B("tcpip-forward");
		public static readonly byte[] SSH_CONST_BUF_CANCEL_TCPIP_FORWARD = B("cancel-tcpip-forward");
		public static readonly byte[] SSH_CONST_BUF_PTY_REQ = B("pty-req");
		public static readonly byte[] SSH_CONST_BUF_X11_REQ = B("x11-req");
		public static readonly byte[] SSH_CONST_BUF_ENV = B("env");
		public static readonly byte[] SSH_CONST_BUF_SHELL = B("shell");
		public static readonly byte[] SSH_CONST_BUF_EXEC = B("exec");
		public static readonly byte[] SSH_CONST_BUF_SUBSYSTEM = B("subsystem");
		public static readonly byte[] SSH_CONST_BUF_WINDOW_CHANGE = B("window-change");
		public static readonly byte[] SSH_CONST_BUF_SIGNAL = B("signal");
		public static readonly byte[] SSH_CONST_BUF_KEEPALIVE = B("keepalive@openssh.com");
		public static readonly byte[] SSH_X509_SIGN_RSA_ID = B("x509v3-sign-rsa");
		public static readonly byte[] SSH_X509_SIGN_DSS_ID = B("x509v3-sign-dss");

		// Signature blob prefixes: the wire name (length, then name) the signature starts with.
		public static readonly byte[] SSHKEY_PREFIX_DSS = SBSSHUtils.__Global.WriteString(B("ssh-dss"), false);
		public static readonly byte[] SSHKEY_PREFIX_ECDSA = SBBufferUtils.__Global.SBConcatArrays(new byte[] { 0, 0, 0, 19 }, B("ecdsa-sha2-nistp"));
		public static readonly byte[] SSHKEY_PREFIX_ED25519 = SBSSHUtils.__Global.WriteString(B("ssh-ed25519"), false);
		public static readonly byte[] SSHKEY_PREFIX_ED448 = SBSSHUtils.__Global.WriteString(B("ssh-ed448"), false);
		public static readonly byte[] SSHKEY_PREFIX_MLDSA_44 = new byte[0], SSHKEY_PREFIX_MLDSA_65 = new byte[0], SSHKEY_PREFIX_MLDSA_87 = new byte[0];

		public const byte SSH_MSG_SERVICE_REQUEST = 5;
		public const byte SSH_MSG_USERAUTH_REQUEST = 50;
		public const byte SSH_MSG_USERAUTH_INFO_RESPONSE = 61;
		public const byte SSH_MSG_REQUEST_SUCCESS = 81;
		public const byte SSH_MSG_REQUEST_FAILURE = 82;
		public const byte SSH_MSG_CHANNEL_OPEN = 90;
		public const byte SSH_MSG_CHANNEL_OPEN_CONFIRMATION = 91;
		public const byte SSH_MSG_CHANNEL_OPEN_FAILURE = 92;
		public const byte SSH_MSG_CHANNEL_WINDOW_ADJUST = 93;
		public const byte SSH_MSG_CHANNEL_EOF = 96;
		public const byte SSH_MSG_CHANNEL_CLOSE = 97;
		public const byte SSH_MSG_CHANNEL_REQUEST = 98;
		public const byte SSH_MSG_CHANNEL_SUCCESS = 99;
		public const byte SSH_MSG_CHANNEL_FAILURE = 100;
	}
}
