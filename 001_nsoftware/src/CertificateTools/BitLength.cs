using System;
using System.Collections.Generic;
using System.Text;

namespace CertificateTools {
	// Absent TLS constant table, written from its callers: the PRF labels, alert, named group and
	// signature scheme names and codes (IANA TLS registries), the certificate verification results
	// (0 = OK, Windows CERT_E_* codes otherwise) and byte concatenation.
	internal static class BitLength {
		public static readonly byte[] MasterSecretLabel = Encoding.ASCII.GetBytes("master secret");
		public static readonly byte[] KeyExpansionLabel = Encoding.ASCII.GetBytes("key expansion");
		public static readonly byte[] ClientWriteKeyLabel = Encoding.ASCII.GetBytes("client write key");
		public static readonly byte[] ServerWriteKeyLabel = Encoding.ASCII.GetBytes("server write key");
		public static readonly byte[] IvBlockLabel = Encoding.ASCII.GetBytes("IV block");
		// A pinned key of "*" accepts any certificate.
		public static readonly byte[] Wildcard = Encoding.ASCII.GetBytes("*");

		public const int Success = 0;
		public const uint VerifyOk = 0;
		public const uint _gME = VerifyOk;
		public const uint _g7g = 0x800B0101;   // CERT_E_EXPIRED
		public const uint _78i = 0x800B0109;   // CERT_E_UNTRUSTEDROOT

		public static byte[] Concat(byte[] a, byte[] b) { return StringUtil.Concat(a, b); }
		public static byte[] Concat3(byte[] a, byte[] b, byte[] c) { return StringUtil.Concat(StringUtil.Concat(a, b), c); }

		static readonly Dictionary<int, string> Alerts = new Dictionary<int, string> {
			{0, "close_notify"}, {10, "unexpected_message"}, {20, "bad_record_mac"}, {21, "decryption_failed"},
			{22, "record_overflow"}, {30, "decompression_failure"}, {40, "handshake_failure"}, {41, "no_certificate"},
			{42, "bad_certificate"}, {43, "unsupported_certificate"}, {44, "certificate_revoked"}, {45, "certificate_expired"},
			{46, "certificate_unknown"}, {47, "illegal_parameter"}, {48, "unknown_ca"}, {49, "access_denied"},
			{50, "decode_error"}, {51, "decrypt_error"}, {60, "export_restriction"}, {70, "protocol_version"},
			{71, "insufficient_security"}, {80, "internal_error"}, {86, "inappropriate_fallback"}, {90, "user_canceled"},
			{100, "no_renegotiation"}, {109, "missing_extension"}, {110, "unsupported_extension"}, {112, "unrecognized_name"},
			{113, "bad_certificate_status_response"}, {115, "unknown_psk_identity"}, {116, "certificate_required"},
			{120, "no_application_protocol"} };
		public static string GetAlertDescription(int code) {
			string s;
			return Alerts.TryGetValue(code, out s) ? s : "unknown_alert(" + code + ")";
		}
		public static string GetAlertText(int code) { return GetAlertDescription(code); }

		static readonly Dictionary<int, string> Groups = new Dictionary<int, string> {
			{1, "sect163k1"}, {14, "sect571r1"}, {19, "secp192r1"}, {21, "secp224r1"}, {22, "secp256k1"},
			{23, "secp256r1"}, {24, "secp384r1"}, {25, "secp521r1"}, {26, "brainpoolP256r1"}, {27, "brainpoolP384r1"},
			{28, "brainpoolP512r1"}, {29, "x25519"}, {30, "x448"}, {256, "ffdhe2048"}, {257, "ffdhe3072"},
			{258, "ffdhe4096"}, {259, "ffdhe6144"}, {260, "ffdhe8192"}, {0x0200, "MLKEM512"}, {0x0201, "MLKEM768"},
			{0x0202, "MLKEM1024"}, {0x11EB, "SecP256r1MLKEM768"}, {0x11EC, "X25519MLKEM768"}, {0x11ED, "SecP384r1MLKEM1024"} };
		public static string GetGroupName(int id) {
			string s;
			return Groups.TryGetValue(id, out s) ? s : "unknown(" + id + ")";
		}
		public static string GetCurveName(int id) { return GetGroupName(id); }
		// A group name (any case) or its number; also the curve aliases P-256/P-384/P-521.
		public static int ParseGroupName(string name) {
			name = name.Trim();
			int id;
			if (int.TryParse(name, out id)) return id;
			string n = name.Replace("-", "").ToLowerInvariant();
			// The engines' lists name groups as ecdhe_secp256r1, ffdhe_2048, x25519_mlkem_768.
			if (n.StartsWith("ecdhe_", StringComparison.Ordinal)) n = n.Substring(6);
			n = n.Replace("_", "");
			if (n == "p256" || n == "prime256v1" || n == "nistp256") n = "secp256r1";
			if (n == "p384" || n == "nistp384") n = "secp384r1";
			if (n == "p521" || n == "nistp521") n = "secp521r1";
			foreach (KeyValuePair<int, string> g in Groups)
				if (g.Value.ToLowerInvariant() == n) return g.Key;
			throw new NativeException(202, "Unknown group: " + name);
		}
		public static int GetCurveId(string name) { return ParseGroupName(name); }

		static readonly Dictionary<int, string> Schemes = new Dictionary<int, string> {
			{0x0101, "rsa_pkcs1_md5"}, {0x0201, "rsa_pkcs1_sha1"}, {0x0202, "dsa_sha1"}, {0x0203, "ecdsa_sha1"},
			{0x0301, "rsa_pkcs1_sha224"}, {0x0302, "dsa_sha224"}, {0x0303, "ecdsa_sha224"},
			{0x0401, "rsa_pkcs1_sha256"}, {0x0402, "dsa_sha256"}, {0x0403, "ecdsa_secp256r1_sha256"},
			{0x0501, "rsa_pkcs1_sha384"}, {0x0502, "dsa_sha384"}, {0x0503, "ecdsa_secp384r1_sha384"},
			{0x0601, "rsa_pkcs1_sha512"}, {0x0602, "dsa_sha512"}, {0x0603, "ecdsa_secp521r1_sha512"},
			{0x0804, "rsa_pss_rsae_sha256"}, {0x0805, "rsa_pss_rsae_sha384"}, {0x0806, "rsa_pss_rsae_sha512"},
			{0x0807, "ed25519"}, {0x0808, "ed448"}, {0x0809, "rsa_pss_pss_sha256"}, {0x080A, "rsa_pss_pss_sha384"},
			{0x080B, "rsa_pss_pss_sha512"} };
		public static string GetSignatureSchemeName(int scheme) {
			string s;
			return Schemes.TryGetValue(scheme, out s) ? s : "unknown(0x" + scheme.ToString("X4") + ")";
		}
		public static string _ieB(int scheme) { return GetSignatureSchemeName(scheme); }
		// The hash of a scheme: the high byte for the TLS 1.2 codes, the name's suffix for the others.
		public static string GetSignatureHashName(int scheme) {
			switch (scheme >> 8) {
				case 1: return "MD5";
				case 2: return "SHA1";
				case 3: return "SHA224";
				case 4: return "SHA256";
				case 5: return "SHA384";
				case 6: return "SHA512";
			}
			string name = GetSignatureSchemeName(scheme);
			if (name.EndsWith("sha256")) return "SHA256";
			if (name.EndsWith("sha384")) return "SHA384";
			if (name.EndsWith("sha512")) return "SHA512";
			return "";
		}
		// A scheme name (IANA, any case), a "hash-signature" pair such as "sha256-rsa", or a number.
		public static int _mQc(string name) {
			name = name.Trim().ToLowerInvariant();
			int id;
			if (int.TryParse(name, out id)) return id;
			foreach (KeyValuePair<int, string> s in Schemes)
				if (s.Value == name) return s.Key;
			string[] parts = name.Split('-');
			if (parts.Length == 2) {
				int hash = Array.IndexOf(new string[] { "", "md5", "sha1", "sha224", "sha256", "sha384", "sha512" }, parts[0]);
				int sig = Array.IndexOf(new string[] { "", "rsa", "dsa", "ecdsa" }, parts[1]);
				if (hash > 0 && sig > 0) return (hash << 8) | sig;
			}
			throw new NativeException(202, "Unknown signature algorithm: " + name);
		}
	}
}
