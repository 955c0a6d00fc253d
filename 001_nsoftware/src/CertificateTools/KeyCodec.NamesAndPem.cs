/*
 * Checks a certificate's signature algorithm against an allowed list and its names against an
 * expected server name, maps OID strings to readable names, and encodes RSA, DSA, EC and Ed keys
 * as DER or PEM. The signature check compares the certificate's signature name with the name
 * strings that GetSignatureAlgorithmName and GetOidName produce, then asks MatchesHashAndKeyType
 * whether the allowed list admits that hash and key type. The name check splits the subject and
 * the alternative-name text with ParseDistinguishedName and compares each candidate through
 * MatchesDomainPattern. The key encoders nest fields with DerWriter and pass the bytes to
 * StringUtil.ToPem when text output is wanted. The checks report failure as a numeric code, with
 * the message placed in errorMessage[0].
 */
using System;
using System.Text;
using System.Resources;

namespace CertificateTools
{
	internal partial class KeyCodec
	{
		/// <summary>
		/// An empty allowedAlgorithms admits every certificate. Otherwise the trimmed signature
		/// name, compared ignoring case, is mapped to a hash and a key type and checked. A name
		/// outside this chain, such as "EdDSA" or "RSASSA_PSS" from GetSignatureAlgorithmName,
		/// returns 280 with an "Unrecognized" message. A known name that the list rejects also
		/// returns 280, but with the "Unsupported" message. errorMessage needs at least one slot
		/// for either failure. Example: "RSA_SHA256RSA" with the list "sha256-rsa" passes.
		/// </summary>
		public static uint CheckSignatureAlgorithm(string allowedAlgorithms, Certificate2 certificate, string[] errorMessage) {
			if (StringUtil.IsEmpty(allowedAlgorithms)) {
				return BitLength.Success;
			}
			string signatureAlgorithm = certificate.GetSignatureHashName().Trim();
			bool supported = true;
			if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "sha1RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha1", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "DATA_STRUCTURE")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha1", "dsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "dsa-with-sha256")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha256", "dsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_MD5")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "md5", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_MD5RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "md5", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_SHA1RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha1", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_SHA256RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha256", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_SHA384RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha384", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_SHA512RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha512", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "RSA_SHA224RSA")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha224", "rsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "ECDSA_SHA1")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha1", "ecdsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "ECDSA_SHA224")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha224", "ecdsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "ECDSA_SHA256")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha256", "ecdsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "ECDSA_SHA384")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha384", "ecdsa");
			} else if (StringUtil.EqualsIgnoreCase(signatureAlgorithm, "ECDSA_SHA512")) {
				supported = MatchesHashAndKeyType(allowedAlgorithms, "sha512", "ecdsa");
			} else {
				errorMessage[0] = "Unrecognized server certificate signature algorithm (" + signatureAlgorithm + ").";
				return 280u;
			}
			if (!supported) {
				errorMessage[0] = "Unsupported certificate signature algorithm (" + signatureAlgorithm + "). Supported signature algorithms: " + allowedAlgorithms;
				return 280u;
			}
			return BitLength.Success;
		}

		/// <summary>
		/// An empty serverName skips the check. Otherwise the first CN in the identifier is tried,
		/// then any DNS or IP entry in the alternative names, and only when both fail is 275
		/// returned. errorMessage may be null here, and then only the code is returned.
		/// </summary>
		public static uint CheckServerName(string serverName, Certificate2 certificate, string[] errorMessage) {
			if (StringUtil.IsEmpty(serverName)) {
				return BitLength.Success;
			}
			if (!MatchesCommonName(certificate.GetIdentifier(), serverName) && !MatchesSubjectAltName(certificate.GetSubjectAltNameText(), serverName)) {
				if (errorMessage != null) {
					errorMessage[0] = "Server name does not match server certificate";
				}
				return 275u;
			}
			return BitLength.Success;
		}

		/// <summary>
		/// allowedAlgorithms is a comma-separated list of "hash-key" entries. An entry that does
		/// not split into exactly two parts on '-' is skipped, and "all" in either part matches any
		/// value. Both flags are reset for each entry, so a hash match in one entry never combines
		/// with a key match in another. Example: hash "sha1" with key "ecdsa" against "sha256-rsa,
		/// all-ecdsa": the first entry matches neither part, and the second matches both and ends
		/// the loop with true.
		/// </summary>
		private static bool MatchesHashAndKeyType(string allowedAlgorithms, string hash, string keyType) {
			string[] entries = StringUtil.SplitTokens(allowedAlgorithms, ",", true, true);
			bool hashMatched = false;
			bool keyMatched = false;
			for (int i = 0; i < entries.Length; i++) {
				string[] parts = StringUtil.SplitTokens(entries[i], "-", true, true);
				if (parts.Length == 2) {
					// Parts are trimmed and lowercased with the invariant culture, so " SHA256-RSA
					// " matches; CheckSignatureAlgorithm already passes lowercase values.
					string hashPart = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					string keyPart = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					hashMatched = false;
					keyMatched = false;
					if (!hashMatched) {
						// "none" and "anonymous" only match when a caller passes those exact
						// values, and CheckSignatureAlgorithm never does.
						if (hashPart.Equals("none") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("md5") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("sha1") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("sha224") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("sha256") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("sha384") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("sha512") && hashPart.Equals(hash)) {
							hashMatched = true;
						} else if (hashPart.Equals("all")) {
							hashMatched = true;
						}
					}
					if (!keyMatched) {
						if (keyPart.Equals("anonymous") && keyPart.Equals(keyType)) {
							keyMatched = true;
						} else if (keyPart.Equals("rsa") && keyPart.Equals(keyType)) {
							keyMatched = true;
						} else if (keyPart.Equals("dsa") && keyPart.Equals(keyType)) {
							keyMatched = true;
						} else if (keyPart.Equals("ecdsa") && keyPart.Equals(keyType)) {
							keyMatched = true;
						} else if (keyPart.Equals("all")) {
							keyMatched = true;
						}
					}
					// Both flags come from the same entry, and the loop stops when both are set.
					if (hashMatched & keyMatched) {
						break;
					}
				}
			}
			// If no entry matched both parts, the flags are either still false from the start or
			// were left by the last two-part entry with at least one unset, so the result is
			// false.
			return hashMatched & keyMatched;
		}

		private static bool MatchesDomainPattern(string name, string pattern) {
			string[] nameParts = StringUtil.SplitPattern(name, "\\.");
			string[] patternParts = StringUtil.SplitPattern(pattern, "\\.");
			if (nameParts.Length != patternParts.Length) {
				return false;
			}
			for (int i = 0; i < patternParts.Length; i++) {
				if (patternParts[i].Contains("*") && i != 0) {
					return false;
				}
				if (!PatternMatcher.Matches(nameParts[i], patternParts[i], true)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Lowercases each component of the parsed subject and compares serverName with the value
		/// of the first one that starts with "cn=". Later CN components are never tried, and a
		/// subject without one gives false. Example: "CN=*.A.b, O=Org" yields the pattern "*.a.b".
		/// </summary>
		private static bool MatchesCommonName(string subject, string serverName) {
			Asn1Support.ObjectList parts = ParseDistinguishedName(subject);
			for (int i = 0; i < parts.Count; i++) {
				string part = ((string) parts[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (part.StartsWith("cn=", StringComparison.Ordinal)) {
					return MatchesDomainPattern(serverName, StringUtil.SubstringFrom(part, 3));
				}
			}
			return false;
		}

		/// <summary>
		/// Reuses the DN parser to split the alternative-name text on commas, then tries each
		/// "dns:" and "ip:" entry after lowercasing. IP entries go through the same label matcher,
		/// so an IP address is compared part by part at its dots. Empty text or an empty server
		/// name returns false at once.
		/// </summary>
		private static bool MatchesSubjectAltName(string altNames, string serverName) {
			if (StringUtil.IsEmpty(altNames) || StringUtil.IsEmpty(serverName)) {
				return false;
			}
			Asn1Support.ObjectList parts = ParseDistinguishedName(altNames);
			for (int i = 0; i < parts.Count; i++) {
				string part = ((string) parts[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (part.StartsWith("dns:", StringComparison.Ordinal) && MatchesDomainPattern(serverName, StringUtil.SubstringFrom(part, 4)) || part.StartsWith("ip:", StringComparison.Ordinal) && MatchesDomainPattern(serverName, StringUtil.SubstringFrom(part, 3))) {
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// These are the characters a backslash keeps literally in ParseDistinguishedName; any
		/// other character after a backslash begins a two-character hex escape.
		/// </summary>
		private static bool IsSpecialDnChar(char c) {
			switch (c) {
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
			default:
				return false;
			}
		}

		/// <summary>
		/// Splits a distinguished name at commas that are neither escaped nor inside double quotes,
		/// and trims each component. Inside quotes, the quote marks are dropped and a backslash
		/// takes the next character literally. Outside quotes, a backslash before a special
		/// character keeps that character; otherwise the next two characters go to ParseHexByte and
		/// become one char. Example: CN=a\, b,O="c,d" gives "CN=a, b" and "O=c,d". Two adjacent
		/// commas add an empty string.
		/// </summary>
		private static Asn1Support.ObjectList ParseDistinguishedName(string dn) {
			string current = "";
			Asn1Support.ObjectList result = new Asn1Support.ObjectList();
			bool escaped = false;
			bool quoted = false;
			string hex = "";
			for (int i = 0; i < dn.Length; i++) {
				char c = dn[i];
				if (quoted) {
					if (escaped) {
						current += c.ToString();
						escaped = false;
					} else if (c == '\\') {
						escaped = true;
					} else if (c == '"') {
						quoted = false;
					} else {
						current += c.ToString();
					}
				} else if (escaped) {
					if (IsSpecialDnChar(c)) {
						current += c.ToString();
						escaped = false;
					} else if (hex.Length == 0) {
						hex += c.ToString();
					} else {
						hex += c.ToString();
						current += ((char) ParseHexByte(hex)).ToString();
						escaped = false;
					}
				} else if (c == ',') {
					result.Add((object) current.Trim());
					current = "";
				} else if (c == '\\') {
					escaped = true;
					hex = "";
				} else if (c == '"') {
					quoted = true;
				} else {
					current += c.ToString();
				}
			}
			// The last component is added only when non-empty, so a trailing comma adds no empty
			// final entry and an empty input gives an empty list.
			if (current.Length > 0) {
				result.Add((object) current.Trim());
			}
			return result;
		}

		/// <summary>
		/// Reads the collected pair in the number base given by BlockSize; characters that are not
		/// digits in that base make Convert throw.
		/// </summary>
		private static int ParseHexByte(string hex) {
			return Convert.ToInt32(hex, BlockSize);
		}

		/// <summary>
		/// True only for groups of decimal digits joined by dots, with at least one dot and no
		/// empty group. Examples: "1.2.840" is true, while "12", "1..2", ".1", "1.2." and "" are
		/// false. The final digits check catches a trailing dot, because digits is reset at each
		/// dot.
		/// </summary>
		public static bool IsDottedNumeric(string value) {
			int digits = 0;
			int dots = 0;
			for (int i = 0; i < value.Length; i++) {
				char c = value[i];
				if (c >= '0' && c <= '9') {
					digits++;
				} else if (c == '.') {
					if (digits == 0) {
						return false;
					}
					digits = 0;
					dots++;
				} else {
					return false;
				}
			}
			return dots > 0 && digits > 0;
		}

		/// <summary>
		/// Resolves the signature OIDs listed here and passes any other OID to GetOidName. Both Ed
		/// OIDs map to "EdDSA". "1.3.14.3.2.29" gives "sha1RSA" here rather than the
		/// "OIWSEC_sha1RSASign" that GetOidName holds for it, while the other OIDs shared with
		/// GetOidName get the same name in both. Example: "1.2.840.113549.1.1.11" falls through and
		/// becomes "RSA_SHA256RSA".
		/// </summary>
		public static string GetSignatureAlgorithmName(string oid) {
			if (oid.Equals("1.3.14.3.2.29")) {
				return "sha1RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.5")) {
				return "RSA_SHA1RSA";
			}
			if (oid.Equals("1.2.840.10040.4.3")) {
				return "DATA_STRUCTURE";
			}
			if (oid.Equals("1.2.840.113549.1.1.4")) {
				return "RSA_MD5";
			}
			if (oid.Equals("1.2.840.10045.4.1")) {
				return "ECDSA_SHA1";
			}
			if (oid.Equals("1.2.840.10045.4.3.1")) {
				return "ECDSA_SHA224";
			}
			if (oid.Equals("1.2.840.10045.4.3.2")) {
				return "ECDSA_SHA256";
			}
			if (oid.Equals("1.2.840.10045.4.3.3")) {
				return "ECDSA_SHA384";
			}
			if (oid.Equals("1.2.840.10045.4.3.4")) {
				return "ECDSA_SHA512";
			}
			if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
				return "EdDSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.10")) {
				return "RSASSA_PSS";
			}
			return GetOidName(oid);
		}

		/// <summary>
		/// Exact, case-sensitive lookup in a fixed table, with no trimming; oid must not be null.
		/// An unknown OID is returned unchanged as its dotted text.
		/// </summary>
		public static string GetOidName(string oid) {
			if (oid.Equals("1.2.840.113549")) {
				return "RSA";
			}
			if (oid.Equals("1.2.840.113549.1")) {
				return "PKCS";
			}
			if (oid.Equals("1.2.840.113549.2")) {
				return "RSA_HASH";
			}
			if (oid.Equals("1.2.840.113549.3")) {
				return "RSA_ENCRYPT";
			}
			if (oid.Equals("1.2.840.113549.1.1")) {
				return "PKCS_1";
			}
			if (oid.Equals("1.2.840.113549.1.2")) {
				return "PKCS_2";
			}
			if (oid.Equals("1.2.840.113549.1.3")) {
				return "PKCS_3";
			}
			if (oid.Equals("1.2.840.113549.1.4")) {
				return "PKCS_4";
			}
			if (oid.Equals("1.2.840.113549.1.5")) {
				return "PKCS_5";
			}
			if (oid.Equals("1.2.840.113549.1.6")) {
				return "PKCS_6";
			}
			if (oid.Equals("1.2.840.113549.1.7")) {
				return "PKCS_7";
			}
			if (oid.Equals("1.2.840.113549.1.8")) {
				return "PKCS_8";
			}
			if (oid.Equals("1.2.840.113549.1.9")) {
				return "PKCS_9";
			}
			if (oid.Equals("1.2.840.113549.1.10")) {
				return "PKCS_10";
			}
			if (oid.Equals("1.2.840.113549.1.12")) {
				return "PKCS_12";
			}
			if (oid.Equals("1.2.840.113549.1.1.2")) {
				return "RSA_MD2";
			}
			if (oid.Equals("1.2.840.113549.1.1.3")) {
				return "RSA_MD4";
			}
			if (oid.Equals("1.2.840.113549.1.1.4")) {
				return "RSA_MD5";
			}
			if (oid.Equals("1.2.840.113549.1.1.1")) {
				return "RSA_RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.5")) {
				return "RSA_SHA1RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.6")) {
				return "RSA_SETOAEP_RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.11")) {
				return "RSA_SHA256RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.12")) {
				return "RSA_SHA384RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.13")) {
				return "RSA_SHA512RSA";
			}
			if (oid.Equals("1.2.840.113549.1.1.14")) {
				return "RSA_SHA224RSA";
			}
			if (oid.Equals("1.2.840.113549.1.3.1")) {
				return "RSA_DH";
			}
			if (oid.Equals("1.2.840.113549.1.7.1")) {
				return "RSA_data";
			}
			if (oid.Equals("1.2.840.113549.1.7.2")) {
				return "RSA_signedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.3")) {
				return "RSA_envelopedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.4")) {
				return "RSA_signEnvData";
			}
			if (oid.Equals("1.2.840.113549.1.7.5")) {
				return "RSA_digestedData";
			}
			if (oid.Equals("1.2.840.113549.1.7.6")) {
				return "RSA_encryptedData";
			}
			if (oid.Equals("1.2.840.113549.1.9.1")) {
				return "RSA_emailAddr";
			}
			if (oid.Equals("1.2.840.113549.1.9.2")) {
				return "RSA_unstructName";
			}
			if (oid.Equals("1.2.840.113549.1.9.3")) {
				return "RSA_contentType";
			}
			if (oid.Equals("1.2.840.113549.1.9.4")) {
				return "RSA_messageDigest";
			}
			if (oid.Equals("1.2.840.113549.1.9.5")) {
				return "RSA_signingTime";
			}
			if (oid.Equals("1.2.840.113549.1.9.6")) {
				return "RSA_counterSign";
			}
			if (oid.Equals("1.2.840.113549.1.9.7")) {
				return "RSA_challengePwd";
			}
			if (oid.Equals("1.2.840.113549.1.9.8")) {
				return "RSA_unstructAddr";
			}
			if (oid.Equals("1.2.840.113549.1.9.9")) {
				return "RSA_extCertAttrs";
			}
			if (oid.Equals("1.2.840.113549.1.9.15")) {
				return "RSA_SMIMECapabilities";
			}
			if (oid.Equals("1.2.840.113549.1.9.15.1")) {
				return "RSA_preferSignedData";
			}
			if (oid.Equals("1.2.840.113549.3.2")) {
				return "RSA_RC2CBC";
			}
			if (oid.Equals("1.2.840.113549.3.4")) {
				return "RSA_RC4";
			}
			if (oid.Equals("1.2.840.113549.3.7")) {
				return "RSA_DES_EDE3_CBC";
			}
			if (oid.Equals("1.2.840.113549.3.9")) {
				return "RSA_RC5_CBCPad";
			}
			if (oid.Equals("1.2.840.10046")) {
				return "ANSI_x942";
			}
			if (oid.Equals("1.2.840.10046.2.1")) {
				return "ANSI_x942_DH";
			}
			if (oid.Equals("1.2.840.10040")) {
				return "X957";
			}
			if (oid.Equals("1.2.840.10040.4.1")) {
				return "X957_DSA";
			}
			if (oid.Equals("1.2.840.10040.4.3")) {
				return "DATA_STRUCTURE";
			}
			if (oid.Equals("2.16.840.1.101.3.4.3.2")) {
				return "dsa-with-sha256";
			}
			if (oid.Equals("2.5")) {
				return "DS";
			}
			if (oid.Equals("2.5.8")) {
				return "DSALG";
			}
			if (oid.Equals("2.5.8.1")) {
				return "DSALG_CRPT";
			}
			if (oid.Equals("2.5.8.2")) {
				return "DSALG_HASH";
			}
			if (oid.Equals("2.5.8.3")) {
				return "DSALG_SIGN";
			}
			if (oid.Equals("2.5.8.1.1")) {
				return "DSALG_RSA";
			}
			if (oid.Equals("1.3.14")) {
				return "OIW";
			}
			if (oid.Equals("1.3.14.3.2")) {
				return "OIWSEC";
			}
			if (oid.Equals("1.3.14.3.2.2")) {
				return "OIWSEC_md4RSA";
			}
			if (oid.Equals("1.3.14.3.2.3")) {
				return "OIWSEC_md5RSA";
			}
			if (oid.Equals("1.3.14.3.2.4")) {
				return "OIWSEC_md4RSA2";
			}
			if (oid.Equals("1.3.14.3.2.6")) {
				return "OIWSEC_desECB";
			}
			if (oid.Equals("1.3.14.3.2.7")) {
				return "OIWSEC_desCBC";
			}
			if (oid.Equals("1.3.14.3.2.8")) {
				return "OIWSEC_desOFB";
			}
			if (oid.Equals("1.3.14.3.2.9")) {
				return "OIWSEC_desCFB";
			}
			if (oid.Equals("1.3.14.3.2.10")) {
				return "OIWSEC_desMAC";
			}
			if (oid.Equals("1.3.14.3.2.11")) {
				return "OIWSEC_rsaSign";
			}
			if (oid.Equals("1.3.14.3.2.12")) {
				return "OIWSEC_dsa";
			}
			if (oid.Equals("1.3.14.3.2.13")) {
				return "OIWSEC_shaDSA";
			}
			if (oid.Equals("1.3.14.3.2.14")) {
				return "OIWSEC_mdc2RSA";
			}
			if (oid.Equals("1.3.14.3.2.15")) {
				return "OIWSEC_shaRSA";
			}
			if (oid.Equals("1.3.14.3.2.16")) {
				return "OIWSEC_dhCommMod";
			}
			if (oid.Equals("1.3.14.3.2.17")) {
				return "OIWSEC_desEDE";
			}
			if (oid.Equals("1.3.14.3.2.18")) {
				return "OIWSEC_sha";
			}
			if (oid.Equals("1.3.14.3.2.19")) {
				return "OIWSEC_mdc2";
			}
			if (oid.Equals("1.3.14.3.2.20")) {
				return "OIWSEC_dsaComm";
			}
			if (oid.Equals("1.3.14.3.2.21")) {
				return "OIWSEC_dsaCommSHA";
			}
			if (oid.Equals("1.3.14.3.2.22")) {
				return "OIWSEC_rsaXchg";
			}
			if (oid.Equals("1.3.14.3.2.23")) {
				return "OIWSEC_keyHashSeal";
			}
			if (oid.Equals("1.3.14.3.2.24")) {
				return "OIWSEC_md2RSASign";
			}
			if (oid.Equals("1.3.14.3.2.25")) {
				return "OIWSEC_md5RSASign";
			}
			if (oid.Equals("1.3.14.3.2.26")) {
				return "OIWSEC_sha1";
			}
			if (oid.Equals("1.3.14.3.2.27")) {
				return "OIWSEC_dsaSHA1";
			}
			if (oid.Equals("1.3.14.3.2.28")) {
				return "OIWSEC_dsaCommSHA1";
			}
			if (oid.Equals("1.3.14.3.2.29")) {
				return "OIWSEC_sha1RSASign";
			}
			if (oid.Equals("1.3.14.7.2")) {
				return "OIWDIR";
			}
			if (oid.Equals("1.3.14.7.2.1")) {
				return "OIWDIR_CRPT";
			}
			if (oid.Equals("1.3.14.7.2.2")) {
				return "OIWDIR_HASH";
			}
			if (oid.Equals("1.3.14.7.2.3")) {
				return "OIWDIR_SIGN";
			}
			if (oid.Equals("1.3.14.7.2.2.1")) {
				return "OIWDIR_md2";
			}
			if (oid.Equals("1.3.14.7.2.3.1")) {
				return "OIWDIR_md2RSA";
			}
			if (oid.Equals("2.16.840.1.101.2.1")) {
				return "INFOSEC";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.1")) {
				return "INFOSEC_sdnsSignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.2")) {
				return "INFOSEC_mosaicSignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.3")) {
				return "INFOSEC_sdnsConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.4")) {
				return "INFOSEC_mosaicConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.5")) {
				return "INFOSEC_sdnsIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.6")) {
				return "INFOSEC_mosaicIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.7")) {
				return "INFOSEC_sdnsTokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.8")) {
				return "INFOSEC_mosaicTokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.9")) {
				return "INFOSEC_sdnsKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.10")) {
				return "INFOSEC_mosaicKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.11")) {
				return "INFOSEC_sdnsKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.12")) {
				return "INFOSEC_mosaicKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.13")) {
				return "INFOSEC_SuiteASignature";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.14")) {
				return "INFOSEC_SuiteAConfidentiality";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.15")) {
				return "INFOSEC_SuiteAIntegrity";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.16")) {
				return "INFOSEC_SuiteATokenProtection";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.17")) {
				return "INFOSEC_SuiteAKeyManagement";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.18")) {
				return "INFOSEC_SuiteAKMandSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.19")) {
				return "INFOSEC_mosaicUpdatedSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.20")) {
				return "INFOSEC_mosaicKMandUpdSig";
			}
			if (oid.Equals("2.16.840.1.101.2.1.1.21")) {
				return "INFOSEC_mosaicUpdatedInteg";
			}
			return oid;
		}

		public static string RsaToPem(System.Security.Cryptography.RSAParameters parameters) {
			return StringUtil.BytesToString(RsaToDer(parameters, true));
		}

		/// <summary>
		/// Writes the RSA fields into one sequence in the PKCS#1 order modulus, exponent, D, P, Q,
		/// DP, DQ, InverseQ, and skips any that is null or empty. D, or P and Q together, marks the
		/// key as private and adds a leading version integer 0. A key with only Modulus and
		/// Exponent yields the two-integer public form. With pem set, the bytes are wrapped under
		/// "RSA PRIVATE KEY" or "RSA PUBLIC KEY", and RsaToPem turns them into text.
		/// </summary>
		public static byte[] RsaToDer(System.Security.Cryptography.RSAParameters parameters, bool pem) {
			DerWriter writer = new DerWriter();
			writer.SetSequence();
			bool isPrivate = parameters.D != null && parameters.D.Length != 0 || parameters.P != null && parameters.P.Length != 0 && (parameters.Q != null && parameters.Q.Length != 0);
			if (isPrivate) {
				writer.WriteInteger(0);
			}
			if (parameters.Modulus != null && parameters.Modulus.Length != 0) {
				writer.WriteBigInteger(parameters.Modulus);
			}
			if (parameters.Exponent != null && parameters.Exponent.Length != 0) {
				writer.WriteBigInteger(parameters.Exponent);
			}
			if (parameters.D != null && parameters.D.Length != 0) {
				writer.WriteBigInteger(parameters.D);
			}
			if (parameters.P != null && parameters.P.Length != 0) {
				writer.WriteBigInteger(parameters.P);
			}
			if (parameters.Q != null && parameters.Q.Length != 0) {
				writer.WriteBigInteger(parameters.Q);
			}
			if (parameters.DP != null && parameters.DP.Length != 0) {
				writer.WriteBigInteger(parameters.DP);
			}
			if (parameters.DQ != null && parameters.DQ.Length != 0) {
				writer.WriteBigInteger(parameters.DQ);
			}
			if (parameters.InverseQ != null && parameters.InverseQ.Length != 0) {
				writer.WriteBigInteger(parameters.InverseQ);
			}
			if (pem) {
				return StringUtil.ToPem(writer.GetBytes(), "RSA " + (isPrivate ? "PRIVATE" : "PUBLIC") + " KEY");
			}
			return writer.GetBytes();
		}

		public static string DsaToPem(System.Security.Cryptography.DSAParameters parameters) {
			return StringUtil.BytesToString(DsaToDer(parameters, true));
		}

		/// <summary>
		/// Writes P, Q, G, Y and X in that order and skips null or empty fields. A non-empty X
		/// marks the key as private and puts version 0 first. The label is "DSA PRIVATE KEY" or
		/// "DSA PUBLIC KEY".
		/// </summary>
		public static byte[] DsaToDer(System.Security.Cryptography.DSAParameters parameters, bool pem) {
			DerWriter writer = new DerWriter();
			writer.SetSequence();
			bool isPrivate = parameters.X != null && parameters.X.Length != 0;
			if (isPrivate) {
				writer.WriteInteger(0);
			}
			if (parameters.P != null && parameters.P.Length != 0) {
				writer.WriteBigInteger(parameters.P);
			}
			if (parameters.Q != null && parameters.Q.Length != 0) {
				writer.WriteBigInteger(parameters.Q);
			}
			if (parameters.G != null && parameters.G.Length != 0) {
				writer.WriteBigInteger(parameters.G);
			}
			if (parameters.Y != null && parameters.Y.Length != 0) {
				writer.WriteBigInteger(parameters.Y);
			}
			if (parameters.X != null && parameters.X.Length != 0) {
				writer.WriteBigInteger(parameters.X);
			}
			if (pem) {
				return StringUtil.ToPem(writer.GetBytes(), "DSA " + (isPrivate ? "PRIVATE" : "PUBLIC") + " KEY");
			}
			return writer.GetBytes();
		}

		public static string EcToPem(CurveParameters key) {
			return StringUtil.BytesToString(EcToSec1Der(key, true));
		}

		/// <summary>
		/// Produces the SEC1 EC private key: version 1, the private scalar as an octet string, the
		/// curve OID under one explicit tag, and the public point under a second tag when present.
		/// EdDSA keys and keys without a private part throw NativeException 283 before anything is
		/// written.
		/// </summary>
		public static byte[] EcToSec1Der(CurveParameters key, bool pem) {
			if (key.IsEdDsa()) {
				throw new NativeException(283, "Cannot encode key: EdDSA is not supported in PKCS1 format.");
			}
			if (!key.HasPrivateKey()) {
				throw new NativeException(283, "Cannot encode key: only the private key is supported in ECDSA PKCS1 format.");
			}
			// Both coordinates are padded to the field length, so the point is one prefix byte
			// plus two equal halves; a field length of 32 gives 65 bytes.
			int fieldLength = key.GetFieldLength();
			DerWriter writer = new DerWriter();
			writer.StartSequence();
			writer.WriteInteger(1);
			writer.WritePrimitive(key.PrivateKey, 4);
			writer.StartTag(160);
			writer.WriteOid(key.GetCurveOid());
			writer.EndTag();
			if (key.HasPublicKey()) {
				ByteBuffer2 point = new ByteBuffer2();
				// The prefix byte 4 marks the uncompressed point form, X followed by Y.
				point.AppendByte(4);
				point.AppendBytes(CurveParameters.PadToLength(key.PublicX, fieldLength));
				point.AppendBytes(CurveParameters.PadToLength(key.PublicY, fieldLength));
				writer.StartTag(161);
				writer.WriteBitString(point.ToArray(), 3);
				writer.EndTag();
			}
			writer.EndSequence();
			if (pem) {
				return StringUtil.ToPem(writer.GetBytes(), "EC PRIVATE KEY");
			}
			return writer.GetBytes();
		}

		/// <summary>
		/// Wraps the PKCS#1 bytes from RsaToDer in the PKCS#8 private-key form or, for a public
		/// key, in the SubjectPublicKeyInfo form, and returns PEM text labelled "PRIVATE KEY" or
		/// "PUBLIC KEY". The private test repeats the one in RsaToDer, so the inner structure and
		/// the outer version agree. The algorithm identifier is the rsaEncryption OID with a NULL
		/// parameter. Private bytes go in an octet string, public bytes in a bit string.
		/// </summary>
		public static string RsaToPkcs8Base64(System.Security.Cryptography.RSAParameters parameters) {
			DerWriter writer = new DerWriter();
			writer.SetSequence();
			bool isPrivate = parameters.D != null && parameters.D.Length != 0 || parameters.P != null && parameters.P.Length != 0 && (parameters.Q != null && parameters.Q.Length != 0);
			byte[] rsaKey = RsaToDer(parameters, false);
			if (isPrivate) {
				writer.WriteInteger(0);
			}
			DerWriter algorithm = new DerWriter();
			algorithm.SetSequence();
			algorithm.WriteOid("1.2.840.113549.1.1.1");
			algorithm.WriteNull();
			writer.AppendSequence(algorithm);
			if (isPrivate) {
				writer.WriteOctetString(rsaKey, 4);
			} else {
				writer.WriteBitString(rsaKey, 3);
			}
			return StringUtil.BytesToString(StringUtil.ToPem(writer.GetBytes(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
		}

		/// <summary>
		/// Builds the same two PEM forms for DSA: the DSA OID followed by a sequence of P, Q and G
		/// as parameters. The private form holds X as a DER integer inside an octet string, and the
		/// public form holds Y as a DER integer inside a bit string. Unlike DsaToDer, P, Q and G
		/// are written with no null or empty test.
		/// </summary>
		public static string DsaToPkcs8Base64(System.Security.Cryptography.DSAParameters parameters) {
			DerWriter writer = new DerWriter();
			writer.SetSequence();
			bool isPrivate = parameters.X != null && parameters.X.Length != 0;
			if (isPrivate) {
				writer.WriteInteger(0);
			}
			DerWriter algorithm = new DerWriter();
			algorithm.SetSequence();
			algorithm.WriteOid("1.2.840.10040.4.1");
			DerWriter domainParameters = new DerWriter();
			domainParameters.SetSequence();
			domainParameters.WriteBigInteger(parameters.P);
			domainParameters.WriteBigInteger(parameters.Q);
			domainParameters.WriteBigInteger(parameters.G);
			algorithm.AppendSequence(domainParameters);
			writer.AppendSequence(algorithm);
			if (isPrivate) {
				DerWriter privateWriter = new DerWriter();
				privateWriter.WriteBigInteger(parameters.X);
				writer.WriteOctetString(privateWriter.GetBytes(), 4);
			} else {
				DerWriter publicWriter = new DerWriter();
				publicWriter.WriteBigInteger(parameters.Y);
				writer.WriteBitString(publicWriter.GetBytes(), 3);
			}
			return StringUtil.BytesToString(StringUtil.ToPem(writer.GetBytes(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
		}

		/// <summary>
		/// Returns an empty string for keys that are neither ECDSA nor ECDH, and publicOnly forces
		/// the public form even when a private scalar exists. The algorithm identifier holds the EC
		/// public-key OID and the curve OID. The private form nests version 1, the scalar and the
		/// optional public point inside the octet string, without the curve field EcToSec1Der
		/// writes, so the curve appears once, in the algorithm identifier. The public form writes
		/// the uncompressed point directly as a bit string.
		/// </summary>
		public static string EcToPkcs8Base64(CurveParameters key, bool publicOnly) {
			if (!key.IsEcdsaKey() && !key.IsEcdhKey()) {
				return "";
			}
			bool isPrivate = !publicOnly && key.HasPrivateKey();
			DerWriter writer = new DerWriter();
			int fieldLength = key.GetFieldLength();
			writer.StartSequence();
			if (isPrivate) {
				writer.WriteInteger(0);
			}
			writer.StartSequence();
			writer.WriteOid("1.2.840.10045.2.1");
			writer.WriteOid(key.GetCurveOid());
			writer.EndSequence();
			if (isPrivate) {
				writer.StartTag(4);
				writer.StartSequence();
				writer.WriteInteger(1);
				writer.WritePrimitive(key.PrivateKey, 4);
				if (key.HasPublicKey()) {
					ByteBuffer2 point = new ByteBuffer2();
					point.AppendByte(4);
					point.AppendBytes(CurveParameters.PadToLength(key.PublicX, fieldLength));
					point.AppendBytes(CurveParameters.PadToLength(key.PublicY, fieldLength));
					writer.StartTag(161);
					writer.WriteBitString(point.ToArray(), 3);
					writer.EndTag();
				}
				writer.EndSequence();
				writer.EndTag();
			} else {
				ByteBuffer2 publicPoint = new ByteBuffer2();
				publicPoint.AppendByte(4);
				publicPoint.AppendBytes(CurveParameters.PadToLength(key.PublicX, fieldLength));
				publicPoint.AppendBytes(CurveParameters.PadToLength(key.PublicY, fieldLength));
				writer.WriteBitString(publicPoint.ToArray(), 3);
			}
			writer.EndSequence();
			return StringUtil.BytesToString(StringUtil.ToPem(writer.GetBytes(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
		}

		/// <summary>
		/// Returns an empty string unless the key is Ed25519 or Ed448. The version is 1 when a
		/// public key is present and 0 otherwise, matching whether the public-key field follows.
		/// The algorithm identifier holds only the curve OID. The private bytes are an octet string
		/// nested inside the tagged string, and any public key follows with tag 129. With
		/// publicOnly or no private bytes, only the public key is written, as a bit string.
		/// </summary>
		public static string EdToPkcs8Base64(CurveParameters key, bool publicOnly) {
			if (!key.IsEd25519() && !key.IsEd448()) {
				return "";
			}
			bool isPrivate = !publicOnly && (key.EdPrivateKey != null && key.EdPrivateKey.Length != 0);
			bool hasPublic = key.EdPublicKey != null && key.EdPublicKey.Length != 0;
			DerWriter writer = new DerWriter();
			writer.StartSequence();
			if (isPrivate) {
				writer.WriteInteger(hasPublic ? 1 : 0);
			}
			writer.StartSequence();
			writer.WriteOid(key.GetCurveOid());
			writer.EndSequence();
			if (isPrivate) {
				writer.StartTag(4);
				writer.WritePrimitive(key.EdPrivateKey, 4);
				writer.EndTag();
				if (hasPublic) {
					writer.WritePrimitive(key.EdPublicKey, 129);
				}
			} else {
				writer.WriteBitString(key.EdPublicKey, 3);
			}
			writer.EndSequence();
			return StringUtil.BytesToString(StringUtil.ToPem(writer.GetBytes(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
		}

		/// <summary>
		/// Parses comma-separated "kind:value" entries. The kind before the first colon is
		/// lowercased and matched by prefix, so "DNS" and "dnsName" both select 2, and the value
		/// keeps any later colons. The numbers 1, 6, 2, 8 and 7 are the X.509 GeneralName choices
		/// for email, URI, DNS, registered ID and IP, and OR-ing 128 makes them context-specific
		/// tags. Example: "DNS:a.b" gives tag 130.
		/// </summary>
		public static GeneralNames ParseSubjectAltNames(string altNames) {
			GeneralNames names = new GeneralNames();
			foreach (string entry in StringUtil.SplitPattern(altNames, ",")) {
				int colon = entry.IndexOf(':');
				// colon > 0 rejects an entry that starts with a colon. An entry without a colon,
				// or with an unsupported kind, throws NativeException, so one bad entry fails the
				// whole list.
				if (colon > 0 && colon < entry.Length) {
					string kind = StringUtil.Substring(entry, 0, colon).ToLower(System.Globalization.CultureInfo.InvariantCulture);
					string value = StringUtil.SubstringFrom(entry, colon + 1);
					int tag = 0;
					Asn1StringElement name = new GeneralName() {
						Value = value
					};
					if (kind.StartsWith("email", StringComparison.Ordinal)) {
						tag = 1;
					} else if (kind.StartsWith("uri", StringComparison.Ordinal)) {
						tag = 6;
					} else if (kind.StartsWith("dns", StringComparison.Ordinal)) {
						tag = 2;
					} else if (kind.StartsWith("rid", StringComparison.Ordinal)) {
						tag = 8;
					} else if (kind.StartsWith("ip", StringComparison.Ordinal)) {
						tag = 7;
					} else {
						throw new NativeException(kind + " not supported.");
					}
					name.SetTag(tag | 128);
					names.Add(name);
					continue;
				}
				throw new NativeException("Bad format in SubjectAltNames");
			}
			return names;
		}
	}
}
