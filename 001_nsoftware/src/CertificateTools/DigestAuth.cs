using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace CertificateTools {
	// HTTP Digest access authentication (RFC 7616; MD5, MD5-sess, SHA-256, SHA-256-sess; qop auth and
	// auth-int): parses a Digest challenge and builds the Authorization / Proxy-Authorization value.
	internal class DigestAuth {
		private readonly Dictionary<string, string> challenge = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string user = "", password = "";
		private string header = "";
		private int nonceCount;

		public void Reset() {
			challenge.Clear();
			header = "";
			nonceCount = 0;
		}

		public void SetCredentials(string user, string password) {
			this.user = user ?? "";
			this.password = password ?? "";
		}

		/// <summary>value: "Digest realm=\"…\", nonce=\"…\", qop=\"auth\", …".</summary>
		public void ParseChallenge(string value) {
			challenge.Clear();
			nonceCount = 0;
			string s = value.Trim();
			if (s.StartsWith("digest", StringComparison.OrdinalIgnoreCase)) s = s.Substring(6);
			int i = 0;
			while (i < s.Length) {
				while (i < s.Length && (s[i] == ',' || char.IsWhiteSpace(s[i]))) i++;
				int eq = s.IndexOf('=', i);
				if (eq < 0) break;
				string name = s.Substring(i, eq - i).Trim();
				i = eq + 1;
				string v;
				if (i < s.Length && s[i] == '"') {
					StringBuilder sb = new StringBuilder();
					for (i++; i < s.Length && s[i] != '"'; i++) {
						if (s[i] == '\\' && i + 1 < s.Length) i++;
						sb.Append(s[i]);
					}
					i++;
					v = sb.ToString();
				} else {
					int end = s.IndexOf(',', i);
					if (end < 0) end = s.Length;
					v = s.Substring(i, end - i).Trim();
					i = end;
				}
				challenge[name] = v;
			}
		}

		private string Param(string name) { string v; return challenge.TryGetValue(name, out v) ? v : ""; }

		private static string H(string algorithm, byte[] data) {
			using (HashAlgorithm h = algorithm.StartsWith("SHA-256", StringComparison.OrdinalIgnoreCase) ? (HashAlgorithm)SHA256.Create() : MD5.Create())
				return StringUtil.ToHex(h.ComputeHash(data)).ToLowerInvariant();
		}
		private static string H(string algorithm, string text) { return H(algorithm, Encoding.UTF8.GetBytes(text)); }

		/// <summary>Computes the response for one request (method, request URI, entity body for auth-int).</summary>
		public void Prepare(string method, string uri, byte[] body) {
			string algorithm = Param("algorithm");
			if (algorithm.Length == 0) algorithm = "MD5";
			string realm = Param("realm"), nonce = Param("nonce"), opaque = Param("opaque");
			string qop = "";
			foreach (string q in Param("qop").Split(',')) {
				string t = q.Trim();
				if (t == "auth") { qop = "auth"; break; }
				if (t == "auth-int") qop = "auth-int";
			}
			byte[] c = new byte[8];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(c);
			string cnonce = StringUtil.ToHex(c).ToLowerInvariant();
			string nc = (++nonceCount).ToString("x8");
			string ha1 = H(algorithm, user + ":" + realm + ":" + password);
			if (algorithm.EndsWith("-sess", StringComparison.OrdinalIgnoreCase)) ha1 = H(algorithm, ha1 + ":" + nonce + ":" + cnonce);
			string ha2 = qop == "auth-int" ? H(algorithm, method + ":" + uri + ":" + H(algorithm, body ?? new byte[0])) : H(algorithm, method + ":" + uri);
			string response = qop.Length > 0
				? H(algorithm, ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":" + qop + ":" + ha2)
				: H(algorithm, ha1 + ":" + nonce + ":" + ha2);
			StringBuilder sb = new StringBuilder("Digest ");
			sb.Append("username=\"").Append(user).Append("\", realm=\"").Append(realm).Append("\", nonce=\"").Append(nonce)
				.Append("\", uri=\"").Append(uri).Append("\", algorithm=").Append(algorithm).Append(", response=\"").Append(response).Append('"');
			if (qop.Length > 0) sb.Append(", qop=").Append(qop).Append(", nc=").Append(nc).Append(", cnonce=\"").Append(cnonce).Append('"');
			if (opaque.Length > 0) sb.Append(", opaque=\"").Append(opaque).Append('"');
			header = sb.ToString();
		}

		public string GetAuthorizationHeader() { return header; }
	}
}
