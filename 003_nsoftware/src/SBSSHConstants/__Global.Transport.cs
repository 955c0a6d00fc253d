// Written from their callers (the SSH client/server units): the SSH-2 transport names and sizes the
// SBSSHConstants unit lacks in the first commit. Each table is indexed by the unit's SSH_EA_/SSH_MA_/SSH_CA_ ids.
namespace SBSSHConstants
{
	public partial class __Global
	{
		public static readonly byte[] SSH_IDENTIFIER = { 0x53, 0x53, 0x48, 0x2D }; // "SSH-"
		public static readonly byte[] SSH_20_IDENTIFIER = { 0x53, 0x53, 0x48, 0x2D, 0x32, 0x2E, 0x30, 0x2D }; // "SSH-2.0-"

		/// <summary>MAC tag length by SSH_MA_ id (AEAD ids: the tag).</summary>
		public static readonly int[] SSH2MacDigestSizes = { 20, 12, 16, 12, 0, 20, 20, 20, 32, 12, 4, 8, 12, 16, 32, 64, 16, 16, 16, 32, 64 };

		public static readonly string[] SSH2CipherStrings = {
			"3des-cbc", "blowfish-cbc", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "aes256-cbc", "aes192-cbc",
			"aes128-cbc", "serpent256-cbc", "serpent192-cbc", "serpent128-cbc", "arcfour", "idea-cbc", "cast128-cbc", "none",
			"des-cbc", "aes128-ctr", "aes192-ctr", "aes256-ctr", "3des-ctr", "blowfish-ctr", "twofish128-ctr", "twofish192-ctr",
			"twofish256-ctr", "serpent128-ctr", "serpent192-ctr", "serpent256-ctr", "idea-ctr", "cast128-ctr", "arcfour128",
			"arcfour256", "AEAD_AES_128_GCM", "AEAD_AES_256_GCM", "aes128-gcm@openssh.com", "aes256-gcm@openssh.com",
			"chacha20-poly1305", "chacha20-poly1305@openssh.com" };

		public static readonly string[] SSH2MacStrings = {
			"hmac-sha1", "hmac-sha1-96", "hmac-md5", "hmac-md5-96", "none", "hmac-ripemd160", "hmac-ripemd",
			"hmac-ripemd160@openssh.com", "hmac-sha256@ssh.com", "hmac-sha256-96@ssh.com", "umac-32@openssh.com",
			"umac-64@openssh.com", "umac-96@openssh.com", "umac-128@openssh.com", "hmac-sha2-256", "hmac-sha2-512",
			"AEAD_AES_128_GCM", "AEAD_AES_256_GCM", "poly1305", "hmac-sha2-256-etm@openssh.com", "hmac-sha2-512-etm@openssh.com" };

		public static readonly string[] SSH2CompStrings = { "none", "zlib", "zlib@openssh.com" };

		// User-auth method names (RFC 4252) and the X.509 key/signature names (RFC 6187) the server's signature check reads.
		public static readonly byte[] SSH_CONST_BUF_PUBLICKEY = B("publickey");
		public static readonly byte[] SSH_CONST_BUF_HOSTBASED = B("hostbased");
		public static readonly byte[] SSH_CONST_BUF_X509V3_SIGN_RSA = B("x509v3-sign-rsa");
		public static readonly byte[] SSH_CONST_BUF_X509V3_SIGN_DSS = B("x509v3-sign-dss");
		public static readonly byte[] SSH_X509V3_ECDSA_SHA2_ID = B("x509v3-ecdsa-sha2-");
		public static readonly byte[] SSH_X509V3_SSH_RSA_ID = B("x509v3-ssh-rsa");
		public static readonly byte[] SSH_X509V3_SSH_DSS_ID = B("x509v3-ssh-dss");
		public static readonly byte[] SSH_X509V3_RSA2048_SHA2_ID = B("x509v3-rsa2048-sha256");
		public static readonly byte[] SSH_RSA2048_ID = B("rsa2048-sha256");
		/// <summary>The wire form (length, then name) an "ecdsa-sha2-curve25519" signature begins with.</summary>
		public static readonly byte[] SSHKEY_PREFIX_ECDSA_CURVE25519 = SBSSHUtils.__Global.WriteString(B("ecdsa-sha2-curve25519"), false);

		// The DER DigestInfo prefixes (RFC 8017 9.2) put before an RSA PKCS#1 v1.5 signature's SHA-1, SHA-256 and SHA-512 hash.
		public static readonly byte[] SSH_CONST_BUF_OAEP_PREFIX = { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2b, 0x0e, 0x03, 0x02, 0x1a, 0x05, 0x00, 0x04, 0x14 };
		public static readonly byte[] SSH_CONST_BUF_OAEP_PREFIX_SHA256 = { 0x30, 0x31, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01, 0x05, 0x00, 0x04, 0x20 };
		public static readonly byte[] SSH_CONST_BUF_OAEP_PREFIX_SHA512 = { 0x30, 0x51, 0x30, 0x0d, 0x06, 0x09, 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03, 0x05, 0x00, 0x04, 0x40 };

		/// <summary>The SB curve code of each SSH_EC_ curve (the NIST curves by their OIDs; 0 for curve25519/curve448, no ECDSA curves).</summary>
		public static readonly int[] SSH2EllipticCurvesConversionTable = CurveCodes();

		static int[] CurveCodes()
		{
			string[] Oids = { "1.2.840.10045.3.1.7", "1.3.132.0.34", "1.3.132.0.35", "1.3.132.0.1", "1.2.840.10045.3.1.1", "1.3.132.0.33",
				"1.3.132.0.26", "1.3.132.0.27", "1.3.132.0.16", "1.3.132.0.36", "1.3.132.0.37", "1.3.132.0.38" };
			int[] Codes = new int[14];
			for (int i = 0; i < Oids.Length; i++)
			{
				byte[] Der = new Org.BouncyCastle.Asn1.DerObjectIdentifier(Oids[i]).GetEncoded();
				Codes[i] = SBECCommon.__Global.GetCurveByOID(SBBufferUtils.__Global.CloneArray(Der, 2, Der.Length - 2));
			}
			return Codes;
		}
	}
}
