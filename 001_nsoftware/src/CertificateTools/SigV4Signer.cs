using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Asn1Support;

namespace CertificateTools {
	// Absent request signer of the S3 engine (S3ClientBase, SsoProfile), written from its callers: AWS
	// Signature Version 4 (Authorization header or query-string presigning), Version 2, and the shared
	// credentials/config profile files (~/.aws/credentials, ~/.aws/config) with their SSO settings.
	// Query parameters and headers are lists of TextPair (name, unencoded value). Signing adds the
	// timestamp header to the header list; presigning adds the X-Amz-* parameters to the query list.
	internal class SigV4Signer {
		private object syncRoot;
		private string accessKeyId = "", secretAccessKey = "", service = "s3";
		private bool normalizePath, useV4Headers = true;
		private long signingTime; // milliseconds since 1970; 0 = now
		private int expiry = 3600;
		private string lastCanonicalRequest = "", lastStringToSign = "";
		// Profile values (LoadProfile).
		private string profileAccessKeyId = "", profileSecretAccessKey = "", sessionToken = "", roleArn = "", region = "";
		private string ssoStartUrl = "", ssoRegion = "", ssoAccountId = "", ssoRoleName = "", ssoRegistrationScopes = "";

		public SigV4Signer(object syncRoot) { this.syncRoot = syncRoot; }

		public void Reset() {
			Initialize();
			accessKeyId = secretAccessKey = "";
			profileAccessKeyId = profileSecretAccessKey = sessionToken = roleArn = region = "";
			ssoStartUrl = ssoRegion = ssoAccountId = ssoRoleName = ssoRegistrationScopes = "";
		}
		public void Initialize() {
			service = "s3";
			normalizePath = false;
			useV4Headers = true;
			signingTime = 0;
			expiry = 3600;
		}
		public void SetCredentials(string accessKeyId, string secretAccessKey, string service) {
			this.accessKeyId = accessKeyId ?? "";
			this.secretAccessKey = secretAccessKey ?? "";
			this.service = service ?? "s3";
		}
		public void SetNormalizePath(bool value) { normalizePath = value; }
		public void SetUseV4Headers(bool value) { useV4Headers = value; }
		public void SetSigningTime(long value) { signingTime = value; }
		public void SetExpiry(int seconds) { expiry = seconds; }
		public string GetLastCanonicalRequest() { return lastCanonicalRequest; }
		public string GetLastStringToSign() { return lastStringToSign; }

		// ---- Signature Version 4 ----
		/// <summary>
		/// Signs method + url with the query list and header list. With presign the X-Amz-* parameters
		/// (and X-Amz-Signature) go into the query list and only host is signed; otherwise the
		/// timestamp header goes into the header list and output receives the Authorization value.
		/// </summary>
		public void Sign(bool presign, string method, string region, string url, ObjectList queryParams, ObjectList headers, string payloadHash, TextBuffer output) {
			DateTime now = signingTime == 0 ? DateTime.UtcNow : new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(signingTime);
			string amzDate = now.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
			string date = amzDate.Substring(0, 8);
			string scope = date + "/" + region + "/" + service + "/aws4_request";
			string host, path;
			SplitUrl(url, out host, out path);

			SortedDictionary<string, string> signed = new SortedDictionary<string, string>(StringComparer.Ordinal);
			signed["host"] = host;
			if (presign) {
				SetPair(queryParams, "X-Amz-Algorithm", "AWS4-HMAC-SHA256");
				SetPair(queryParams, "X-Amz-Credential", accessKeyId + "/" + scope);
				SetPair(queryParams, "X-Amz-Date", amzDate);
				SetPair(queryParams, "X-Amz-Expires", expiry.ToString(CultureInfo.InvariantCulture));
				SetPair(queryParams, "X-Amz-SignedHeaders", "host");
			} else {
				SetPair(headers, useV4Headers ? "x-amz-date" : "date", amzDate);
				for (int i = 0; i < headers.Count; i++) {
					TextPair h = (TextPair)headers[i];
					string name = h.GetFirst().ToLower(CultureInfo.InvariantCulture);
					string value = CollapseSpaces(h.GetSecond());
					signed[name] = signed.ContainsKey(name) && name != "host" ? signed[name] + "," + value : value;
				}
			}
			StringBuilder canonicalHeaders = new StringBuilder();
			foreach (KeyValuePair<string, string> h in signed) canonicalHeaders.Append(h.Key).Append(':').Append(h.Value).Append('\n');
			string signedHeaders = string.Join(";", new List<string>(signed.Keys).ToArray());

			lastCanonicalRequest = method + "\n" + CanonicalPath(path) + "\n" + CanonicalQuery(queryParams) + "\n" + canonicalHeaders + "\n" + signedHeaders + "\n" + payloadHash;
			lastStringToSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + Hex(Sha256(Encoding.UTF8.GetBytes(lastCanonicalRequest)));
			byte[] key = Hmac(Encoding.UTF8.GetBytes("AWS4" + secretAccessKey), date);
			key = Hmac(Hmac(Hmac(key, region), service), "aws4_request");
			string signature = Hex(Hmac(key, lastStringToSign));
			if (presign) {
				SetPair(queryParams, "X-Amz-Signature", signature);
				output.SetValue(signature);
			} else {
				output.SetValue("AWS4-HMAC-SHA256 Credential=" + accessKeyId + "/" + scope + ", SignedHeaders=" + signedHeaders + ", Signature=" + signature);
			}
		}

		/// <summary>Lower-case hex SHA-256 of the payload (its bytes are one per char).</summary>
		public static void HashPayload(TextBuffer payload, TextBuffer output) {
			output.SetValue(Hex(Sha256(payload.GetBytes())));
		}

		// ---- Signature Version 2 ----
		private static readonly string[] SubResources = { "acl", "cors", "delete", "lifecycle", "location", "logging", "notification", "partNumber", "policy", "requestPayment", "response-cache-control", "response-content-disposition", "response-content-encoding", "response-content-language", "response-content-type", "response-expires", "tagging", "torrent", "uploadId", "uploads", "versionId", "versioning", "versions", "website" };

		public void SignV2(string method, string url, string contentType, ObjectList queryParams, ObjectList headers, TextBuffer output) {
			string host, path;
			SplitUrl(url, out host, out path);
			string date = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
			if (signingTime != 0) date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(signingTime).ToString("r", CultureInfo.InvariantCulture);
			if (FindPair(headers, "x-amz-date") < 0) SetPair(headers, "date", date);
			else date = "";
			string md5 = "";
			SortedDictionary<string, string> amz = new SortedDictionary<string, string>(StringComparer.Ordinal);
			for (int i = 0; i < headers.Count; i++) {
				TextPair h = (TextPair)headers[i];
				string name = h.GetFirst().ToLower(CultureInfo.InvariantCulture);
				if (name == "content-md5") md5 = h.GetSecond();
				else if (name.StartsWith("x-amz-", StringComparison.Ordinal)) amz[name] = amz.ContainsKey(name) ? amz[name] + "," + h.GetSecond().Trim() : h.GetSecond().Trim();
			}
			StringBuilder toSign = new StringBuilder();
			toSign.Append(method).Append('\n').Append(md5).Append('\n').Append(contentType ?? "").Append('\n').Append(date).Append('\n');
			foreach (KeyValuePair<string, string> h in amz) toSign.Append(h.Key).Append(':').Append(h.Value).Append('\n');
			// Virtual-hosted style: the bucket is the host label in front of the s3 endpoint.
			int s3 = host.IndexOf(".s3", StringComparison.OrdinalIgnoreCase);
			if (s3 > 0) toSign.Append('/').Append(host.Substring(0, s3));
			toSign.Append(path.Length == 0 ? "/" : path);
			List<string> subs = new List<string>();
			for (int i = 0; i < queryParams.Count; i++) {
				TextPair p = (TextPair)queryParams[i];
				if (Array.IndexOf(SubResources, p.GetFirst()) >= 0) subs.Add(p.GetSecond().Length == 0 ? p.GetFirst() : p.GetFirst() + "=" + p.GetSecond());
			}
			subs.Sort(StringComparer.Ordinal);
			if (subs.Count > 0) toSign.Append('?').Append(string.Join("&", subs.ToArray()));
			lastCanonicalRequest = "";
			lastStringToSign = toSign.ToString();
			using (HMACSHA1 mac = new HMACSHA1(Encoding.UTF8.GetBytes(secretAccessKey))) {
				output.SetValue("AWS " + accessKeyId + ":" + Convert.ToBase64String(mac.ComputeHash(Encoding.UTF8.GetBytes(lastStringToSign))));
			}
		}

		// ---- profiles (credentials and config files) ----
		public string GetAccessKeyId() { return profileAccessKeyId; }
		public string GetSecretAccessKey() { return profileSecretAccessKey; }
		public string GetSessionToken() { return sessionToken; }
		public string GetRoleArn() { return roleArn; }
		public string GetRegion() { return region; }
		public string GetSsoStartUrl() { return ssoStartUrl; }
		public string GetSsoRegion() { return ssoRegion; }
		public string _K7h() { return ssoStartUrl; }
		public string _dwh() { return ssoRegion; }
		public string _8Sd() { return ssoAccountId; }
		public string _LFI() { return ssoRoleName; }
		public string _bdg() { return ssoRegistrationScopes; }
		public string _kaG() { return ssoStartUrl; }

		/// <summary>One profile setting, as in a profile section ("sso_start_url", "region"…).</summary>
		public void _geb(string name, string value) {
			switch (name.Trim().ToLower(CultureInfo.InvariantCulture)) {
				case "aws_access_key_id": profileAccessKeyId = value; break;
				case "aws_secret_access_key": profileSecretAccessKey = value; break;
				case "aws_session_token": sessionToken = value; break;
				case "role_arn": roleArn = value; break;
				case "region": region = value; break;
				case "sso_start_url": ssoStartUrl = value; break;
				case "sso_region": ssoRegion = value; break;
				case "sso_account_id": ssoAccountId = value; break;
				case "sso_role_name": ssoRoleName = value; break;
				case "sso_registration_scopes": ssoRegistrationScopes = value; break;
			}
		}

		/// <summary>
		/// Loads profile name ("default" when empty) from directory (~/.aws when empty): its section
		/// in the credentials file, then "[profile name]" in the config file, its sso-session section
		/// and, for a role profile, the keys of its source_profile.
		/// </summary>
		public void LoadProfile(string name, string directory) {
			string dir = ProfileDirectory(directory);
			if (string.IsNullOrEmpty(name)) name = "default";
			Reset();
			Dictionary<string, Dictionary<string, string>> credentials = ReadSections(Path.Combine(dir, "credentials"));
			Dictionary<string, Dictionary<string, string>> config = ReadSections(Path.Combine(dir, "config"));
			Dictionary<string, string> section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			Merge(section, config, name == "default" ? "default" : "profile " + name);
			Merge(section, config, name);
			Merge(section, credentials, name);
			string value;
			if (section.TryGetValue("sso_session", out value)) Merge(section, config, "sso-session " + value);
			if (section.TryGetValue("source_profile", out value) && !section.ContainsKey("aws_access_key_id")) {
				Dictionary<string, string> source = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				Merge(source, credentials, value);
				Merge(source, config, value == "default" ? "default" : "profile " + value);
				foreach (string key in new string[] { "aws_access_key_id", "aws_secret_access_key", "aws_session_token" })
					if (source.ContainsKey(key)) section[key] = source[key];
			}
			foreach (KeyValuePair<string, string> entry in section) _geb(entry.Key, entry.Value);
		}

		/// <summary>Adds a (kind, name) pair per section: kind "" for a profile, "sso-session" for an SSO session.</summary>
		public void ListProfiles(string directory, StringList profiles) {
			string dir = ProfileDirectory(directory);
			List<string> seen = new List<string>();
			foreach (string file in new string[] { "credentials", "config" }) {
				foreach (string section in ReadSections(Path.Combine(dir, file)).Keys) {
					string kind = "", name = section;
					if (file == "config" && section.StartsWith("profile ", StringComparison.Ordinal)) name = section.Substring(8).Trim();
					else if (file == "config" && section.StartsWith("sso-session ", StringComparison.Ordinal)) { kind = "sso-session"; name = section.Substring(12).Trim(); }
					if (seen.Contains(kind + "\n" + name)) continue;
					seen.Add(kind + "\n" + name);
					profiles.Add(kind);
					profiles.Add(name);
				}
			}
		}

		private static string ProfileDirectory(string directory) {
			if (!string.IsNullOrEmpty(directory)) return directory;
			string home = Environment.GetEnvironmentVariable("HOME");
			if (string.IsNullOrEmpty(home)) home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			return Path.Combine(home, ".aws");
		}

		private static Dictionary<string, Dictionary<string, string>> ReadSections(string file) {
			Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
			if (!File.Exists(file)) return sections;
			Dictionary<string, string> current = null;
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == '#' || line[0] == ';') continue;
				if (line[0] == '[' && line.EndsWith("]", StringComparison.Ordinal)) {
					string name = line.Substring(1, line.Length - 2).Trim();
					if (!sections.TryGetValue(name, out current)) sections[name] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					continue;
				}
				int eq = line.IndexOf('=');
				if (current != null && eq > 0) current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
			return sections;
		}

		private static void Merge(Dictionary<string, string> target, Dictionary<string, Dictionary<string, string>> sections, string name) {
			Dictionary<string, string> section;
			if (sections.TryGetValue(name, out section)) foreach (KeyValuePair<string, string> e in section) target[e.Key] = e.Value;
		}

		// ---- helpers ----
		private static void SplitUrl(string url, out string host, out string path) {
			int start = url.IndexOf("://", StringComparison.Ordinal);
			start = start < 0 ? 0 : start + 3;
			int slash = url.IndexOf('/', start);
			int query = url.IndexOf('?', start);
			int end = query < 0 ? url.Length : query;
			if (slash < 0 || slash > end) slash = end;
			host = url.Substring(start, slash - start).ToLower(CultureInfo.InvariantCulture);
			if (host.EndsWith(":80", StringComparison.Ordinal) && url.StartsWith("http:", StringComparison.OrdinalIgnoreCase)) host = host.Substring(0, host.Length - 3);
			if (host.EndsWith(":443", StringComparison.Ordinal) && url.StartsWith("https:", StringComparison.OrdinalIgnoreCase)) host = host.Substring(0, host.Length - 4);
			path = url.Substring(slash, end - slash);
		}

		// The path as sent (already encoded); with normalizePath "." and ".." segments and empty
		// segments are resolved first.
		private string CanonicalPath(string path) {
			if (path.Length == 0) return "/";
			if (!normalizePath) return path;
			List<string> segments = new List<string>();
			foreach (string s in path.Split('/')) {
				if (s.Length == 0 || s == ".") continue;
				if (s == "..") { if (segments.Count > 0) segments.RemoveAt(segments.Count - 1); continue; }
				segments.Add(s);
			}
			return "/" + string.Join("/", segments.ToArray()) + (path.EndsWith("/", StringComparison.Ordinal) && segments.Count > 0 ? "/" : "");
		}

		private static string CanonicalQuery(ObjectList queryParams) {
			List<string> pairs = new List<string>();
			for (int i = 0; i < queryParams.Count; i++) {
				TextPair p = (TextPair)queryParams[i];
				pairs.Add(UriEncode(p.GetFirst()) + "=" + UriEncode(p.GetSecond()));
			}
			pairs.Sort(StringComparer.Ordinal);
			return string.Join("&", pairs.ToArray());
		}

		private static string UriEncode(string s) {
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s ?? "")) {
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~') sb.Append(c);
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		private static string CollapseSpaces(string s) {
			StringBuilder sb = new StringBuilder();
			foreach (char c in (s ?? "").Trim()) if (c != ' ' || sb.Length == 0 || sb[sb.Length - 1] != ' ') sb.Append(c);
			return sb.ToString();
		}

		private static int FindPair(ObjectList list, string name) {
			for (int i = 0; i < list.Count; i++)
				if (string.Equals(((TextPair)list[i]).GetFirst(), name, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}

		private static void SetPair(ObjectList list, string name, string value) {
			int i = FindPair(list, name);
			if (i >= 0) ((TextPair)list[i]).SetSecond(value);
			else list.Add(new TextPair(name, value));
		}

		private static byte[] Sha256(byte[] data) { using (SHA256 sha = SHA256.Create()) return sha.ComputeHash(data); }
		private static byte[] Hmac(byte[] key, string data) { using (HMACSHA256 mac = new HMACSHA256(key)) return mac.ComputeHash(Encoding.UTF8.GetBytes(data)); }
		private static string Hex(byte[] data) {
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}
