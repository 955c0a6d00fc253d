/*
 * Checks a server certificate's signature algorithm against an allowed list and its names against
 * an expected host, and writes RSA, DSA, EC and EdDSA/Montgomery keys as DER or PEM. The signature
 * names ValidateSignatureAlgorithm accepts are spellings that OidToAlgorithmName and OidToName
 * produce for the matching OIDs. Host checks split the certificate subject and alternative-name
 * strings with ParseDistinguishedName and compare each candidate label by label in
 * MatchesHostPattern. The key writers build ASN.1 with Asn1Detector. The PKCS#8 writers put either
 * a PKCS#1-style encoding or an inline structure under an algorithm identifier, and pick the PEM
 * label from whether private material is present.
 */
#pragma warning disable 0168, 0175, 0219, 0414, 0649, 0693, 1058, 1571, 1574, 1587, 1591, 8618, 8625, 8632

namespace KerberosClient {
using IPWorks.KeyChecks;

internal partial class CertificateHelper {
	/// <summary>
	/// Maps the certificate's signature name to a hash and key-type pair, then checks that pair
	/// against supported, a comma list of hash-key items such as "sha256-rsa,sha1-all". A null or
	/// empty supported list skips the check. A name outside this table returns 280 with an
	/// "Unrecognized" message; this includes EdDSA and RSASSA_PSS from OidToAlgorithmName. A known
	/// name the list does not allow also returns 280. error is written without a null check, so it
	/// needs at least one slot.
	/// </summary>
	public static uint ValidateSignatureAlgorithm(string supported, Certificate cert, string[] error) {
		if (TextUtil.IsNullOrEmpty(supported))
			return TlsConstants.SspiErrorNone;
		// Trim strips padding around the name. Matching is case-insensitive, so "SHA1RSA" takes
		// the first branch.
		string algorithm = cert.GetSignatureAlgorithm().Trim();
		bool ok = true;
		if (TextUtil.EqualsIgnoreCase(algorithm, "sha1RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "sha1", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "DATA_STRUCTURE")) {
			ok = MatchesSignatureAlgorithm(supported, "sha1", "dsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "dsa-with-sha256")) {
			ok = MatchesSignatureAlgorithm(supported, "sha256", "dsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_MD5")) {
			ok = MatchesSignatureAlgorithm(supported, "md5", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_MD5RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "md5", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_SHA1RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "sha1", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_SHA256RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "sha256", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_SHA384RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "sha384", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_SHA512RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "sha512", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "RSA_SHA224RSA")) {
			ok = MatchesSignatureAlgorithm(supported, "sha224", "rsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA1")) {
			ok = MatchesSignatureAlgorithm(supported, "sha1", "ecdsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA224")) {
			ok = MatchesSignatureAlgorithm(supported, "sha224", "ecdsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA256")) {
			ok = MatchesSignatureAlgorithm(supported, "sha256", "ecdsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA384")) {
			ok = MatchesSignatureAlgorithm(supported, "sha384", "ecdsa");
		} else if (TextUtil.EqualsIgnoreCase(algorithm, "ECDSA_SHA512")) {
			ok = MatchesSignatureAlgorithm(supported, "sha512", "ecdsa");
		} else {
			error[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
			return 280u;
		}
		if (false == ok) {
			error[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + supported;
			return 280u;
		}
		return TlsConstants.SspiErrorNone;
	}
	/// <summary>
	/// Accepts the certificate when serverName matches either the first CN in the subject or any
	/// dns: or ip: entry in the alternative-name string. An empty serverName skips the check. On a
	/// mismatch it returns 275 and, only when error is non-null, stores a message in error[0].
	/// </summary>
	public static uint ValidateServerName(string serverName, Certificate cert, string[] error) {
		if (TextUtil.IsNullOrEmpty(serverName))
			return TlsConstants.SspiErrorNone;
		if (false == MatchesCommonName(cert.GetSubject(), serverName) && false == MatchesSubjectAltName(cert.GetAltNameString(), serverName)) {
			if (error != null)
				error[0] = "Server name does not match server certificate";
			return 275u;
		}
		return TlsConstants.SspiErrorNone;
	}
	/// <summary>
	/// Items that do not split into exactly two dash-separated parts are skipped, and "all" on
	/// either side acts as a wildcard. Trace with hash "sha256", algorithm "rsa" and supported
	/// "sha1-rsa, sha256-all". The first item matches the algorithm but not the hash. The flags are
	/// reset at the second item, which matches sha256 and all, so the loop breaks with true. Since
	/// the flags reset for each item, a partial match in the last item still yields false.
	/// </summary>
	static bool MatchesSignatureAlgorithm(string supported, string hash, string algorithm) {
		string[] items = TextUtil.Split(supported, ",", true, true);
		bool hashOk = false;
		bool algorithmOk = false;
		for (int i = 0; i < items.Length; i++) {
			string[] pair = TextUtil.Split(items[i], "-", true, true);
			if (pair.Length == 2) {
				// Lower-casing the list entries makes supported case-insensitive. hash and
				// algorithm are compared as given, so callers pass lower-case names.
				string hashName = pair[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string algorithmName = pair[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				hashOk = false;
				algorithmOk = false;
				if (!hashOk) {
					// Each named branch also requires equality with the wanted hash. The chain
					// therefore amounts to equality limited to these names, plus the all wildcard.
					// An unlisted name such as sha3 never matches.
					if (hashName.Equals("none") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("md5") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("sha1") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("sha224") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("sha256") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("sha384") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("sha512") && hashName.Equals(hash))
						hashOk = true;
					else if (hashName.Equals("all"))
						hashOk = true;
				}
				// The key-type side works the same way: anonymous, rsa, dsa and ecdsa are the
				// named options, and all is the wildcard.
				if (!algorithmOk) {
					if (algorithmName.Equals("anonymous") && algorithmName.Equals(algorithm))
						algorithmOk = true;
					else if (algorithmName.Equals("rsa") && algorithmName.Equals(algorithm))
						algorithmOk = true;
					else if (algorithmName.Equals("dsa") && algorithmName.Equals(algorithm))
						algorithmOk = true;
					else if (algorithmName.Equals("ecdsa") && algorithmName.Equals(algorithm))
						algorithmOk = true;
					else if (algorithmName.Equals("all"))
						algorithmOk = true;
				}
				// The hash and the algorithm must both match within the same item.
				if (hashOk && algorithmOk)
					break;
			}
		}
		return hashOk && algorithmOk;
	}
	static bool MatchesHostPattern(string host, string pattern) {
		string[] hostLabels = TextUtil.RegexSplit(host, @"\.");
		string[] patternLabels = TextUtil.RegexSplit(pattern, @"\.");
		if (hostLabels.Length != patternLabels.Length)
			return false;
		for (int i = 0; i < patternLabels.Length; i++) {
			if (patternLabels[i].Contains("*") && i != 0)
				return false;
			// Each label pair must pass HostMatcher.WildcardMatch, and one failing label fails the
			// whole name.
			if (false == HostMatcher.WildcardMatch(hostLabels[i], patternLabels[i], true))
				return false;
		}
		return true;
	}
	/// <summary>
	/// Only the first component starting with cn= is tried, and its result is returned even if a
	/// later CN would match. Each component is lower-cased before the prefix test, so "CN=" counts
	/// too, and the pattern handed on is lower-case.
	/// </summary>
	static bool MatchesCommonName(string subject, string serverName) {
		ObjectList parts = ParseDistinguishedName(subject);
		for (int i = 0; i < parts.Count; i++) {
			string part = ((string)parts[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (part.StartsWith("cn=", System.StringComparison.Ordinal)) {
				return MatchesHostPattern(serverName, TextUtil.SubstringFrom(part, 3));
			}
		}
		return false;
	}
	/// <summary>
	/// Splits the alternative-name string with the same comma-aware parser used for subjects. Only
	/// entries prefixed dns: or ip: (in any case) are tested, and the first match returns true. IP
	/// entries go through MatchesHostPattern like host names, so they are compared one
	/// dot-separated part at a time.
	/// </summary>
	static bool MatchesSubjectAltName(string altNames, string serverName) {
		if (TextUtil.IsNullOrEmpty(altNames) || TextUtil.IsNullOrEmpty(serverName))
			return false;
		ObjectList parts = ParseDistinguishedName(altNames);
		for (int i = 0; i < parts.Count; i++) {
			string part = ((string)parts[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// The dns: prefix is four characters and ip: is three, so SubstringFrom removes
			// exactly the prefix.
			if ((part.StartsWith("dns:", System.StringComparison.Ordinal) && MatchesHostPattern(serverName, TextUtil.SubstringFrom(part, 4))) ||
					(part.StartsWith("ip:", System.StringComparison.Ordinal) && MatchesHostPattern(serverName, TextUtil.SubstringFrom(part, 3))))
				return true;
		}
		return false;
	}
	/// <summary>
	/// Lists the characters a backslash keeps literally in ParseDistinguishedName. After a
	/// backslash, any other character starts a two-character code instead.
	/// </summary>
	static bool IsDnSpecialChar(char ch) {
		switch(ch) {
		case ',':
		case '=':
		case '+':
		case '<':
		case '>':
		case '#':
		case ':':
		case ';':
		case '\\':
		case '"':
			return true;
		}
		return false;
	}
	/// <summary>
	/// Splits a distinguished-name style string on commas that are neither quoted nor escaped, and
	/// returns the trimmed components. Inside double quotes, commas are kept and a backslash
	/// escapes any next character. Outside quotes, a backslash before a special character keeps
	/// that character, so "CN=a\,b, O=x" yields "CN=a,b" and "O=x". Otherwise the next two
	/// characters are collected and turned into one character by ParseHexValue.
	/// </summary>
	static ObjectList ParseDistinguishedName(string str) {
		string item = "";
		ObjectList list = new ObjectList();
		bool escaped = false;
		bool quoted = false;
		string code = "";
		for (int i = 0; i < str.Length; i++) {
			char ch = str[i];
			if (quoted) {
				if (escaped) {
					item += ch.ToString();
					escaped = false;
				} else if (ch == '\\') {
					escaped = true;
				} else if (ch == '"') {
					quoted = false;
				} else {
					item += ch.ToString();
				}
			} else if (escaped) {
				if (IsDnSpecialChar(ch)) {
					item += ch.ToString();
					escaped = false;
				} else if (code.Length == 0) {
					code += ch.ToString();
				} else {
					code += ch.ToString();
					item += ((char)ParseHexValue(code)).ToString();
					escaped = false;
				}
			} else if (ch == ',') {
				// A comma always closes a component, so two commas in a row add an empty entry.
				list.Add(item.Trim());
				item = "";
			} else if (ch == '\\') {
				escaped = true;
				code = "";
			} else if (ch == '"') {
				quoted = true;
			} else {
				item += ch.ToString();
			}
		}
		// A trailing component is added only when non-empty, and a code still pending at the end
		// is dropped. Empty input gives an empty list.
		if (item.Length > 0)
			list.Add(item.Trim());
		return list;
	}
	/// <summary>
	/// Converts the collected code with System.Convert.ToInt32, using AesBlockSize as the radix.
	/// Characters invalid for that radix make Convert throw FormatException.
	/// </summary>
	static int ParseHexValue(string str) {
		return System.Convert.ToInt32(str, AesBlockSize);
	}
	/// <summary>
	/// Accepts dotted runs of decimal digits that contain at least one dot. "1.2" and "1.3.14"
	/// pass. "12", "1.", ".1", "1..2" and the empty string fail, because a dot needs digits before
	/// it and the last arc needs at least one digit. Arc values and leading zeros are not checked,
	/// and a null val throws at val.Length.
	/// </summary>
	public static bool IsOidString(string val) {
		int digits = 0;
		int dots = 0;
		for (int i = 0; i < val.Length; i++) {
			char ch = val[i];
			if (ch >= '0' && ch <= '9')
				digits++;
			else if (ch == '.') {
				if (digits == 0) return false;
				digits = 0;
				dots++;
			} else
				return false;
		}
		return dots > 0 && digits > 0;
	}
	/// <summary>
	/// Gives signature OIDs the names ValidateSignatureAlgorithm looks for. These are checked
	/// before the general table and take precedence: 1.3.14.3.2.29 becomes "sha1RSA" here, not the
	/// "OIWSEC_sha1RSASign" that OidToName gives. Both Ed OIDs share the name EdDSA. Everything
	/// else falls through to OidToName.
	/// </summary>
	public static string OidToAlgorithmName(string oid) {
		if (oid.Equals("1.3.14.3.2.29"))
			return "sha1RSA";
		if (oid.Equals("1.2.840.113549.1.1.5"))
			return "RSA_SHA1RSA";
		if (oid.Equals("1.2.840.10040.4.3"))
			return "DATA_STRUCTURE";
		if (oid.Equals("1.2.840.113549.1.1.4"))
			return "RSA_MD5";
		if (oid.Equals("1.2.840.10045.4.1"))
			return "ECDSA_SHA1";
		if (oid.Equals("1.2.840.10045.4.3.1"))
			return "ECDSA_SHA224";
		if (oid.Equals("1.2.840.10045.4.3.2"))
			return "ECDSA_SHA256";
		if (oid.Equals("1.2.840.10045.4.3.3"))
			return "ECDSA_SHA384";
		if (oid.Equals("1.2.840.10045.4.3.4"))
			return "ECDSA_SHA512";
		if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))
			return "EdDSA";
		if (oid.Equals("1.2.840.113549.1.1.10"))
			return "RSASSA_PSS";
		return OidToName(oid);
	}
	/// <summary>
	/// Looks up a dotted OID as an exact string and returns a short name. Tests run top to bottom,
	/// so the first equal string wins. An OID not in the table comes back unchanged, so non-null
	/// input always yields a non-null string.
	/// </summary>
	public static string OidToName(string oid) {
		if (oid.Equals("1.2.840.113549"))
			return "RSA";
		if (oid.Equals("1.2.840.113549.1"))
			return "PKCS";
		if (oid.Equals("1.2.840.113549.2"))
			return "RSA_HASH";
		if (oid.Equals("1.2.840.113549.3"))
			return "RSA_ENCRYPT";
		if (oid.Equals("1.2.840.113549.1.1"))
			return "PKCS_1";
		if (oid.Equals("1.2.840.113549.1.2"))
			return "PKCS_2";
		if (oid.Equals("1.2.840.113549.1.3"))
			return "PKCS_3";
		if (oid.Equals("1.2.840.113549.1.4"))
			return "PKCS_4";
		if (oid.Equals("1.2.840.113549.1.5"))
			return "PKCS_5";
		if (oid.Equals("1.2.840.113549.1.6"))
			return "PKCS_6";
		if (oid.Equals("1.2.840.113549.1.7"))
			return "PKCS_7";
		if (oid.Equals("1.2.840.113549.1.8"))
			return "PKCS_8";
		if (oid.Equals("1.2.840.113549.1.9"))
			return "PKCS_9";
		if (oid.Equals("1.2.840.113549.1.10"))
			return "PKCS_10";
		if (oid.Equals("1.2.840.113549.1.12"))
			return "PKCS_12";
		if (oid.Equals("1.2.840.113549.1.1.2"))
			return "RSA_MD2";
		if (oid.Equals("1.2.840.113549.1.1.3"))
			return "RSA_MD4";
		if (oid.Equals("1.2.840.113549.1.1.4"))
			return "RSA_MD5";
		if (oid.Equals("1.2.840.113549.1.1.1"))
			return "RSA_RSA";
		if (oid.Equals("1.2.840.113549.1.1.2"))
			return "RSA_MD2RSA";
		if (oid.Equals("1.2.840.113549.1.1.3"))
			return "RSA_MD4RSA";
		if (oid.Equals("1.2.840.113549.1.1.4"))
			return "RSA_MD5RSA";
		if (oid.Equals("1.2.840.113549.1.1.5"))
			return "RSA_SHA1RSA";
		if (oid.Equals("1.2.840.113549.1.1.6"))
			return "RSA_SETOAEP_RSA";
		if (oid.Equals("1.2.840.113549.1.1.11"))
			return "RSA_SHA256RSA";
		if (oid.Equals("1.2.840.113549.1.1.12"))
			return "RSA_SHA384RSA";
		if (oid.Equals("1.2.840.113549.1.1.13"))
			return "RSA_SHA512RSA";
		if (oid.Equals("1.2.840.113549.1.1.14"))
			return "RSA_SHA224RSA";
		if (oid.Equals("1.2.840.113549.1.3.1"))
			return "RSA_DH";
		if (oid.Equals("1.2.840.113549.1.7.1"))
			return "RSA_data";
		if (oid.Equals("1.2.840.113549.1.7.2"))
			return "RSA_signedData";
		if (oid.Equals("1.2.840.113549.1.7.3"))
			return "RSA_envelopedData";
		if (oid.Equals("1.2.840.113549.1.7.4"))
			return "RSA_signEnvData";
		if (oid.Equals("1.2.840.113549.1.7.5"))
			return "RSA_digestedData";
		if (oid.Equals("1.2.840.113549.1.7.5"))
			return "RSA_hashedData";
		if (oid.Equals("1.2.840.113549.1.7.6"))
			return "RSA_encryptedData";
		if (oid.Equals("1.2.840.113549.1.9.1"))
			return "RSA_emailAddr";
		if (oid.Equals("1.2.840.113549.1.9.2"))
			return "RSA_unstructName";
		if (oid.Equals("1.2.840.113549.1.9.3"))
			return "RSA_contentType";
		if (oid.Equals("1.2.840.113549.1.9.4"))
			return "RSA_messageDigest";
		if (oid.Equals("1.2.840.113549.1.9.5"))
			return "RSA_signingTime";
		if (oid.Equals("1.2.840.113549.1.9.6"))
			return "RSA_counterSign";
		if (oid.Equals("1.2.840.113549.1.9.7"))
			return "RSA_challengePwd";
		if (oid.Equals("1.2.840.113549.1.9.8"))
			return "RSA_unstructAddr";
		if (oid.Equals("1.2.840.113549.1.9.9"))
			return "RSA_extCertAttrs";
		if (oid.Equals("1.2.840.113549.1.9.15"))
			return "RSA_SMIMECapabilities";
		if (oid.Equals("1.2.840.113549.1.9.15.1"))
			return "RSA_preferSignedData";
		if (oid.Equals("1.2.840.113549.3.2"))
			return "RSA_RC2CBC";
		if (oid.Equals("1.2.840.113549.3.4"))
			return "RSA_RC4";
		if (oid.Equals("1.2.840.113549.3.7"))
			return "RSA_DES_EDE3_CBC";
		if (oid.Equals("1.2.840.113549.3.9"))
			return "RSA_RC5_CBCPad";
		if (oid.Equals("1.2.840.10046"))
			return "ANSI_x942";
		if (oid.Equals("1.2.840.10046.2.1"))
			return "ANSI_x942_DH";
		if (oid.Equals("1.2.840.10040"))
			return "X957";
		if (oid.Equals("1.2.840.10040.4.1"))
			return "X957_DSA";
		if (oid.Equals("1.2.840.10040.4.3"))
			return "DATA_STRUCTURE";
		if (oid.Equals("2.16.840.1.101.3.4.3.2"))
			return "dsa-with-sha256";
		if (oid.Equals("2.5"))
			return "DS";
		if (oid.Equals("2.5.8"))
			return "DSALG";
		if (oid.Equals("2.5.8.1"))
			return "DSALG_CRPT";
		if (oid.Equals("2.5.8.2"))
			return "DSALG_HASH";
		if (oid.Equals("2.5.8.3"))
			return "DSALG_SIGN";
		if (oid.Equals("2.5.8.1.1"))
			return "DSALG_RSA";
		if (oid.Equals("1.3.14"))
			return "OIW";
		if (oid.Equals("1.3.14.3.2"))
			return "OIWSEC";
		if (oid.Equals("1.3.14.3.2.2"))
			return "OIWSEC_md4RSA";
		if (oid.Equals("1.3.14.3.2.3"))
			return "OIWSEC_md5RSA";
		if (oid.Equals("1.3.14.3.2.4"))
			return "OIWSEC_md4RSA2";
		if (oid.Equals("1.3.14.3.2.6"))
			return "OIWSEC_desECB";
		if (oid.Equals("1.3.14.3.2.7"))
			return "OIWSEC_desCBC";
		if (oid.Equals("1.3.14.3.2.8"))
			return "OIWSEC_desOFB";
		if (oid.Equals("1.3.14.3.2.9"))
			return "OIWSEC_desCFB";
		if (oid.Equals("1.3.14.3.2.10"))
			return "OIWSEC_desMAC";
		if (oid.Equals("1.3.14.3.2.11"))
			return "OIWSEC_rsaSign";
		if (oid.Equals("1.3.14.3.2.12"))
			return "OIWSEC_dsa";
		if (oid.Equals("1.3.14.3.2.13"))
			return "OIWSEC_shaDSA";
		if (oid.Equals("1.3.14.3.2.14"))
			return "OIWSEC_mdc2RSA";
		if (oid.Equals("1.3.14.3.2.15"))
			return "OIWSEC_shaRSA";
		if (oid.Equals("1.3.14.3.2.16"))
			return "OIWSEC_dhCommMod";
		if (oid.Equals("1.3.14.3.2.17"))
			return "OIWSEC_desEDE";
		if (oid.Equals("1.3.14.3.2.18"))
			return "OIWSEC_sha";
		if (oid.Equals("1.3.14.3.2.19"))
			return "OIWSEC_mdc2";
		if (oid.Equals("1.3.14.3.2.20"))
			return "OIWSEC_dsaComm";
		if (oid.Equals("1.3.14.3.2.21"))
			return "OIWSEC_dsaCommSHA";
		if (oid.Equals("1.3.14.3.2.22"))
			return "OIWSEC_rsaXchg";
		if (oid.Equals("1.3.14.3.2.23"))
			return "OIWSEC_keyHashSeal";
		if (oid.Equals("1.3.14.3.2.24"))
			return "OIWSEC_md2RSASign";
		if (oid.Equals("1.3.14.3.2.25"))
			return "OIWSEC_md5RSASign";
		if (oid.Equals("1.3.14.3.2.26"))
			return "OIWSEC_sha1";
		if (oid.Equals("1.3.14.3.2.27"))
			return "OIWSEC_dsaSHA1";
		if (oid.Equals("1.3.14.3.2.28"))
			return "OIWSEC_dsaCommSHA1";
		if (oid.Equals("1.3.14.3.2.29"))
			return "OIWSEC_sha1RSASign";
		if (oid.Equals("1.3.14.7.2"))
			return "OIWDIR";
		if (oid.Equals("1.3.14.7.2.1"))
			return "OIWDIR_CRPT";
		if (oid.Equals("1.3.14.7.2.2"))
			return "OIWDIR_HASH";
		if (oid.Equals("1.3.14.7.2.3"))
			return "OIWDIR_SIGN";
		if (oid.Equals("1.3.14.7.2.2.1"))
			return "OIWDIR_md2";
		if (oid.Equals("1.3.14.7.2.3.1"))
			return "OIWDIR_md2RSA";
		if (oid.Equals("2.16.840.1.101.2.1"))
			return "INFOSEC";
		if (oid.Equals("2.16.840.1.101.2.1.1.1"))
			return "INFOSEC_sdnsSignature";
		if (oid.Equals("2.16.840.1.101.2.1.1.2"))
			return "INFOSEC_mosaicSignature";
		if (oid.Equals("2.16.840.1.101.2.1.1.3"))
			return "INFOSEC_sdnsConfidentiality";
		if (oid.Equals("2.16.840.1.101.2.1.1.4"))
			return "INFOSEC_mosaicConfidentiality";
		if (oid.Equals("2.16.840.1.101.2.1.1.5"))
			return "INFOSEC_sdnsIntegrity";
		if (oid.Equals("2.16.840.1.101.2.1.1.6"))
			return "INFOSEC_mosaicIntegrity";
		if (oid.Equals("2.16.840.1.101.2.1.1.7"))
			return "INFOSEC_sdnsTokenProtection";
		if (oid.Equals("2.16.840.1.101.2.1.1.8"))
			return "INFOSEC_mosaicTokenProtection";
		if (oid.Equals("2.16.840.1.101.2.1.1.9"))
			return "INFOSEC_sdnsKeyManagement";
		if (oid.Equals("2.16.840.1.101.2.1.1.10"))
			return "INFOSEC_mosaicKeyManagement";
		if (oid.Equals("2.16.840.1.101.2.1.1.11"))
			return "INFOSEC_sdnsKMandSig";
		if (oid.Equals("2.16.840.1.101.2.1.1.12"))
			return "INFOSEC_mosaicKMandSig";
		if (oid.Equals("2.16.840.1.101.2.1.1.13"))
			return "INFOSEC_SuiteASignature";
		if (oid.Equals("2.16.840.1.101.2.1.1.14"))
			return "INFOSEC_SuiteAConfidentiality";
		if (oid.Equals("2.16.840.1.101.2.1.1.15"))
			return "INFOSEC_SuiteAIntegrity";
		if (oid.Equals("2.16.840.1.101.2.1.1.16"))
			return "INFOSEC_SuiteATokenProtection";
		if (oid.Equals("2.16.840.1.101.2.1.1.17"))
			return "INFOSEC_SuiteAKeyManagement";
		if (oid.Equals("2.16.840.1.101.2.1.1.18"))
			return "INFOSEC_SuiteAKMandSig";
		if (oid.Equals("2.16.840.1.101.2.1.1.19"))
			return "INFOSEC_mosaicUpdatedSig";
		if (oid.Equals("2.16.840.1.101.2.1.1.20"))
			return "INFOSEC_mosaicKMandUpdSig";
		if (oid.Equals("2.16.840.1.101.2.1.1.21"))
			return "INFOSEC_mosaicUpdatedInteg";
		return oid;
	}
	/// <summary>
	/// Runs RsaToDer with the PEM flag set and turns the PEM bytes into a string.
	/// </summary>
	public static string RsaToPem(System.Security.Cryptography.RSAParameters k) {
		return TextUtil.BytesToString(RsaToDer(k, true));
	}
	/// <summary>
	/// Writes the key as one DER sequence of integers. The key counts as private when D is set, or
	/// when both P and Q are. A private key gets a leading version 0 and the label "RSA PRIVATE
	/// KEY". With only Modulus and Exponent set, the result is SEQUENCE { modulus, exponent }
	/// labeled "RSA PUBLIC KEY". Fields are written in the fixed order below, and each null or
	/// empty one is left out.
	/// </summary>
	public static byte[] RsaToDer(System.Security.Cryptography.RSAParameters k, bool addPEMheader) {
		Asn1Detector seq = new Asn1Detector();
		seq.SetSequence();
		bool isPrivate = (k.D != null && k.D.Length != 0) || (k.P != null && k.P.Length != 0 && k.Q != null && k.Q.Length != 0);
		if (isPrivate) seq.AddInteger(0);
		if (k.Modulus != null && k.Modulus.Length != 0)
			seq.AddBigInteger(k.Modulus);
		if (k.Exponent != null && k.Exponent.Length != 0)
			seq.AddBigInteger(k.Exponent);
		if (k.D != null && k.D.Length != 0)
			seq.AddBigInteger(k.D);
		if (k.P != null && k.P.Length != 0)
			seq.AddBigInteger(k.P);
		if (k.Q != null && k.Q.Length != 0)
			seq.AddBigInteger(k.Q);
		if (k.DP != null && k.DP.Length != 0)
			seq.AddBigInteger(k.DP);
		if (k.DQ != null && k.DQ.Length != 0)
			seq.AddBigInteger(k.DQ);
		if (k.InverseQ != null && k.InverseQ.Length != 0)
			seq.AddBigInteger(k.InverseQ);
		if (addPEMheader)
			return TextUtil.ToPem(seq.GetEncoded(), "RSA " + (isPrivate?"PRIVATE":"PUBLIC") + " KEY");
		return seq.GetEncoded();
	}
	public static string DsaToPem(System.Security.Cryptography.DSAParameters k) {
		return TextUtil.BytesToString(DsaToDer(k, true));
	}
	/// <summary>
	/// Follows RsaToDer's pattern for DSA: version 0 only when X is set, then P, Q, G, Y and X,
	/// skipping empty fields. The private test looks only at X, so a key with Y but no X encodes as
	/// public.
	/// </summary>
	public static byte[] DsaToDer(System.Security.Cryptography.DSAParameters k, bool addPEMheader) {
		Asn1Detector seq = new Asn1Detector();
		seq.SetSequence();
		bool isPrivate = (k.X != null && k.X.Length != 0);
		if (isPrivate) seq.AddInteger(0);
		if (k.P != null && k.P.Length != 0)
			seq.AddBigInteger(k.P);
		if (k.Q != null && k.Q.Length != 0)
			seq.AddBigInteger(k.Q);
		if (k.G != null && k.G.Length != 0)
			seq.AddBigInteger(k.G);
		if (k.Y != null && k.Y.Length != 0)
			seq.AddBigInteger(k.Y);
		if (k.X != null && k.X.Length != 0)
			seq.AddBigInteger(k.X);
		if (addPEMheader)
			return TextUtil.ToPem(seq.GetEncoded(), "DSA " + (isPrivate?"PRIVATE":"PUBLIC") + " KEY");
		return seq.GetEncoded();
	}
	public static string EcKeyToPem(EcParams k) {
		return TextUtil.BytesToString(EcKeyToDer(k, true));
	}
	/// <summary>
	/// Emits a private EC key as SEQUENCE { INTEGER 1, OCTET STRING private value, [0] curve OID,
	/// optional [1] BIT STRING public point }. EdDSA keys and keys without a private value are
	/// rejected with code 283 before anything is built.
	/// </summary>
	public static byte[] EcKeyToDer(EcParams e, bool addPEMheader) {
		if (e.IsEdDsa())
			throw new MailException(283, "Cannot encode key: EdDSA is not supported in PKCS1 format.");
		if (!e.HasPrivateKey())
			throw new MailException(283, "Cannot encode key: only the private key is supported in ECDSA PKCS1 format.");
		int size = e.GetKeySize();
		Asn1Detector seq = new Asn1Detector();
		seq.BeginSequence();
		seq.AddInteger(1);
		seq.AddValue(e.PrivateValue, 4);
		// 160 (0xA0) and 161 (0xA1) are the DER context-specific constructed tags [0] and [1].
		// They wrap the curve OID and the public point.
		seq.BeginTag(160);
		seq.AddOid(e.GetCurveOid());
		seq.EndTag();
		if (e.HasPublicPoint()) {
			// The point is written uncompressed: a 0x04 byte followed by X and Y, each passed
			// through EcParams.PadLeft with the key size.
			ByteBuffer point = new ByteBuffer();
			point.AppendByte(4);
			point.Append(EcParams.PadLeft(e.PublicX, size));
			point.Append(EcParams.PadLeft(e.PublicY, size));
			seq.BeginTag(161);
			seq.AddBitString(point.ToArray(), 3);
			seq.EndTag();
		}
		seq.EndSequence();
		if (addPEMheader)
			return TextUtil.ToPem(seq.GetEncoded(), "EC PRIVATE KEY");
		return seq.GetEncoded();
	}
	/// <summary>
	/// Puts the PKCS#1 bytes from RsaToDer under an algorithm identifier of 1.2.840.113549.1.1.1
	/// (RSA_RSA in OidToName) with NULL parameters. A private key gets a leading version 0 and
	/// carries the inner DER in an OCTET STRING under "PRIVATE KEY". A public key carries it in a
	/// BIT STRING under "PUBLIC KEY". The private test matches RsaToDer's, so the inner and outer
	/// encodings agree.
	/// </summary>
	public static string RsaToPkcs8Pem(System.Security.Cryptography.RSAParameters k) {
		Asn1Detector seq = new Asn1Detector();
		seq.SetSequence();
		bool isPrivate = (k.D != null && k.D.Length != 0) || (k.P != null && k.P.Length != 0 && k.Q != null && k.Q.Length != 0);
		byte[] keyData = RsaToDer(k, false);
		if (isPrivate)
			seq.AddInteger(0);
		Asn1Detector algorithm = new Asn1Detector();
		algorithm.SetSequence();
		algorithm.AddOid("1.2.840.113549.1.1.1");
		algorithm.AddNull();
		seq.AddChild(algorithm);
		if (isPrivate)
			seq.AddEncapsulated(keyData, 4);
		else
			seq.AddBitString(keyData, 3);
		return TextUtil.BytesToString(TextUtil.ToPem(seq.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
	}
	/// <summary>
	/// Builds the structure directly instead of using DsaToDer. The algorithm identifier holds
	/// 1.2.840.10040.4.1 (X957_DSA in OidToName) with a parameter sequence of P, Q and G. The body
	/// is X for a private key or Y for a public one. P, Q and G are added without emptiness checks,
	/// so they must be set.
	/// </summary>
	public static string DsaToPkcs8Pem(System.Security.Cryptography.DSAParameters k) {
		Asn1Detector seq = new Asn1Detector();
		seq.SetSequence();
		bool isPrivate = (k.X != null && k.X.Length != 0);
		if (isPrivate)
			seq.AddInteger(0);
		Asn1Detector algorithm = new Asn1Detector();
		algorithm.SetSequence();
		algorithm.AddOid("1.2.840.10040.4.1");
		Asn1Detector parameters = new Asn1Detector();
		parameters.SetSequence();
		parameters.AddBigInteger(k.P);
		parameters.AddBigInteger(k.Q);
		parameters.AddBigInteger(k.G);
		algorithm.AddChild(parameters);
		seq.AddChild(algorithm);
		// The key integer is DER-encoded on its own and then wrapped, so the OCTET STRING or BIT
		// STRING holds an encoded INTEGER rather than raw bytes.
		if (isPrivate) {
			Asn1Detector privateKey = new Asn1Detector();
			privateKey.AddBigInteger(k.X);
			seq.AddEncapsulated(privateKey.GetEncoded(), 4);
		} else {
			Asn1Detector publicKey = new Asn1Detector();
			publicKey.AddBigInteger(k.Y);
			seq.AddBitString(publicKey.GetEncoded(), 3);
		}
		return TextUtil.BytesToString(TextUtil.ToPem(seq.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
	}
	/// <summary>
	/// Returns an empty string for keys that are neither ECDSA nor ECDH. Passing publicPart true
	/// forces the public form even when a private value exists, and a key with no private value
	/// gets the public form as well. The algorithm identifier is 1.2.840.10045.2.1 followed by the
	/// curve OID.
	/// </summary>
	public static string EcToPkcs8Pem(EcParams k, bool publicPart) {
		if (!k.IsEcdsaKey() && !k.IsEcdhKey())
			return "";
		bool isPrivate = (publicPart==false && k.HasPrivateKey());
		Asn1Detector seq = new Asn1Detector();
		int size = k.GetKeySize();
		seq.BeginSequence();
		if (isPrivate)
			seq.AddInteger(0);
		seq.BeginSequence();
		seq.AddOid("1.2.840.10045.2.1");
		seq.AddOid(k.GetCurveOid());
		seq.EndSequence();
		// The private body repeats EcKeyToDer's inner layout inside an OCTET STRING (tag 4),
		// without the [0] curve element. The curve appears only in the algorithm identifier.
		if (isPrivate) {
			seq.BeginTag(4);
			seq.BeginSequence();
			seq.AddInteger(1);
			seq.AddValue(k.PrivateValue, 4);
			if (k.HasPublicPoint()) {
				ByteBuffer point = new ByteBuffer();
				point.AppendByte(4);
				point.Append(EcParams.PadLeft(k.PublicX, size));
				point.Append(EcParams.PadLeft(k.PublicY, size));
				seq.BeginTag(161);
				seq.AddBitString(point.ToArray(), 3);
				seq.EndTag();
			}
			seq.EndSequence();
			seq.EndTag();
		} else {
			ByteBuffer point = new ByteBuffer();
			point.AppendByte(4);
			point.Append(EcParams.PadLeft(k.PublicX, size));
			point.Append(EcParams.PadLeft(k.PublicY, size));
			seq.AddBitString(point.ToArray(), 3);
		}
		seq.EndSequence();
		return TextUtil.BytesToString(TextUtil.ToPem(seq.GetEncoded(), isPrivate?"PRIVATE KEY":"PUBLIC KEY"));
	}
	/// <summary>
	/// Returns an empty string unless the key is EdDSA or Montgomery. The algorithm identifier
	/// holds only the curve OID, with no parameters. A private encoding uses version 1 when public
	/// bytes exist and 0 otherwise, and the public key is then appended.
	/// </summary>
	public static string EdToPkcs8Pem(EcParams k, bool publicPart) {
		if (!k.IsEdDsaKey() && !k.IsMontgomeryKey())
			return "";
		bool isPrivate = (publicPart==false && (k.PrivateKeyBytes != null && k.PrivateKeyBytes.Length != 0));
		bool hasPublic = (k.PublicKeyBytes!=null && k.PublicKeyBytes.Length!=0);
		Asn1Detector seq = new Asn1Detector();
		seq.BeginSequence();
		if (isPrivate)
			seq.AddInteger(hasPublic?1:0);
		seq.BeginSequence();
		seq.AddOid(k.GetCurveOid());
		seq.EndSequence();
		if (isPrivate) {
			// Tag 4 wraps a second OCTET STRING holding the raw private bytes, so the private key
			// ends up in nested octet strings. The public bytes follow with tag 129 (0x81,
			// context-specific primitive [1]).
			seq.BeginTag(4);
			seq.AddValue(k.PrivateKeyBytes, 4);
			seq.EndTag();
			if (hasPublic)
				seq.AddValue(k.PublicKeyBytes, 129);
		} else {
			// The public-only form puts PublicKeyBytes directly in a BIT STRING.
			seq.AddBitString(k.PublicKeyBytes, 3);
		}
		seq.EndSequence();
		return TextUtil.BytesToString(TextUtil.ToPem(seq.GetEncoded(), isPrivate?"PRIVATE KEY":"PUBLIC KEY"));
	}
	/// <summary>
	/// Parses a comma list of type:value entries, such as "dns:host1,rid:1.2.3", into tagged
	/// entries. Type matching is by prefix after lower-casing, so "DNSName:x" counts as dns. The
	/// tags are email 1, dns 2, uri 6, ip 7 and rid 8, each OR'd with 0x80 for the context-specific
	/// class; dns becomes 0x82. A missing colon, or a colon at position 0, throws "Bad format in
	/// SubjectAltNames". An unknown type throws an error that names it.
	/// </summary>
	public static AsnSequence ParseSubjectAltNames(string names) {
		AsnSequence entries = new AsnSequence();
		string type;
		foreach (string str in TextUtil.RegexSplit(names, @",")) {
			// IndexOf finds the first colon, so a value may contain more colons, as a URI can. An
			// empty value after the colon is accepted.
			int delimiter = str.IndexOf(':');
			if (delimiter <= 0 || delimiter >= str.Length)
				throw new MailException("Bad format in SubjectAltNames");
			type = TextUtil.Substring(str, 0, delimiter).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string value = TextUtil.SubstringFrom(str, delimiter+1);
			int tag = 0;
			DsaAlgorithmParamsAsn entry = new AccessDescription() { Value = value };
			if (type.StartsWith("email", System.StringComparison.Ordinal)) {
				tag = 1;
			} else if (type.StartsWith("uri", System.StringComparison.Ordinal)) {
				tag = 6;
			} else if (type.StartsWith("dns", System.StringComparison.Ordinal)) {
				tag = 2;
			} else if (type.StartsWith("rid", System.StringComparison.Ordinal)) {
				tag = 8;
			} else if (type.StartsWith("ip", System.StringComparison.Ordinal)) {
				tag = 7;
			} else {
				throw new MailException(type + " not supported.");
			}
			entry.SetTag(tag | 0x80);
			entries.Add(entry);
		}
		return entries;
	}
}

}
