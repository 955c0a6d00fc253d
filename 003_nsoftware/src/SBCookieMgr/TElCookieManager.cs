using System;
using System.Collections;
using System.IO;
using System.Text;

// unit SBCookieMgr: written from its callers (TElHTTPSClient: GetCookiesForURL for the Cookie header, SetCookie for each
// Set-Cookie; Core.SecureHttpClient/ProviderSettings: the Cookies settings through Save/LoadFromStream, IgnoreSecureFlag,
// DefClientCookieFmt, Clear, GlobalCookies; the first-commit TElCookieComparer: TElCookie.CompareTo). RFC 6265 basics:
// name/value, Domain (host-only without it), Path (default path without it), Expires/Max-Age, Secure.
namespace SBCookieMgr
{
	public class TElCookie
	{
		public string Name, Value, Domain, Path;
		public bool HostOnly, Secure;
		public DateTime Expires = DateTime.MaxValue;

		// Longer paths first (RFC 6265 5.4).
		public int CompareTo(object Item)
		{
			return (Item as TElCookie).Path.Length - Path.Length;
		}
	}

	public class TElCookieManager
	{
		readonly ArrayList FCookies = new ArrayList();
		public bool IgnoreSecureFlag;
		public int DefClientCookieFmt;

		public void Clear() { lock (FCookies) FCookies.Clear(); }

		// Stores a Set-Cookie value received for URL; a cookie for a domain the host is not in is ignored, an expired one
		// removes the stored one.
		public void SetCookie(string URL, string SetCookie)
		{
			Uri U = new Uri(URL);
			string[] Parts = SetCookie.Split(';');
			int Eq = Parts[0].IndexOf('=');
			if (Eq <= 0)
				return;
			TElCookie C = new TElCookie { Name = Parts[0].Substring(0, Eq).Trim(), Value = Parts[0].Substring(Eq + 1).Trim(), HostOnly = true, Domain = U.Host.ToLowerInvariant() };
			string Dir = U.AbsolutePath.Substring(0, Math.Max(U.AbsolutePath.LastIndexOf('/'), 0));
			C.Path = Dir.Length == 0 ? "/" : Dir;
			bool MaxAge = false;
			for (int i = 1; i < Parts.Length; i++)
			{
				int k = Parts[i].IndexOf('=');
				string N = (k < 0 ? Parts[i] : Parts[i].Substring(0, k)).Trim().ToLowerInvariant(), V = k < 0 ? "" : Parts[i].Substring(k + 1).Trim();
				DateTime D;
				int Secs;
				if (N == "expires" && !MaxAge && DateTime.TryParse(V, System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out D))
					C.Expires = D;
				else if (N == "max-age" && int.TryParse(V, out Secs))
				{
					MaxAge = true;
					C.Expires = Secs <= 0 ? DateTime.MinValue : DateTime.UtcNow.AddSeconds(Secs);
				}
				else if (N == "domain" && V.TrimStart('.').Length > 0)
				{
					C.Domain = V.TrimStart('.').ToLowerInvariant();
					C.HostOnly = false;
					if (!DomainMatch(C, U.Host.ToLowerInvariant()))
						return;
				}
				else if (N == "path" && V.StartsWith("/"))
					C.Path = V;
				else if (N == "secure")
					C.Secure = true;
			}
			Add(C);
		}

		void Add(TElCookie C)
		{
			lock (FCookies)
			{
				for (int i = FCookies.Count - 1; i >= 0; i--)
				{
					TElCookie O = (TElCookie)FCookies[i];
					if (O.Name == C.Name && O.Domain == C.Domain && O.Path == C.Path)
						FCookies.RemoveAt(i);
				}
				if (C.Expires > DateTime.UtcNow)
					FCookies.Add(C);
			}
		}

		static bool DomainMatch(TElCookie C, string Host)
		{
			return Host == C.Domain || (!C.HostOnly && Host.EndsWith("." + C.Domain) && Uri.CheckHostName(Host) == UriHostNameType.Dns);
		}

		// The Cookie header value ("a=1; b=2") of the stored cookies whose domain, path and secure flag match URL.
		public string GetCookiesForURL(string URL, bool Secure, out int Format)
		{
			Format = DefClientCookieFmt;
			Uri U = new Uri(URL);
			string Host = U.Host.ToLowerInvariant(), Path = U.AbsolutePath;
			ArrayList Found = new ArrayList();
			lock (FCookies)
				foreach (TElCookie C in FCookies)
					if (C.Expires > DateTime.UtcNow && DomainMatch(C, Host) && (!C.Secure || Secure || IgnoreSecureFlag) &&
						(Path == C.Path || (Path.StartsWith(C.Path) && (C.Path.EndsWith("/") || Path[C.Path.Length] == '/'))))
						Found.Add(C);
			Found.Sort(new TElCookieComparer());
			StringBuilder Result = new StringBuilder();
			foreach (TElCookie C in Found)
				Result.Append(Result.Length > 0 ? "; " : "").Append(C.Name).Append('=').Append(C.Value);
			return Result.ToString();
		}

		// One line a cookie: domain, include-subdomains, path, secure, expiry (Unix seconds, 0 for a session cookie), name,
		// value, tab-separated.
		public void SaveToStream(Stream stream)
		{
			using (StreamWriter W = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
				lock (FCookies)
					foreach (TElCookie C in FCookies)
						W.Write(string.Join("\t", C.Domain, C.HostOnly ? "FALSE" : "TRUE", C.Path, C.Secure ? "TRUE" : "FALSE",
							C.Expires == DateTime.MaxValue ? "0" : ((long)(C.Expires - new DateTime(1970, 1, 1)).TotalSeconds).ToString(), C.Name, C.Value) + "\n");
		}

		public void LoadFromStream(Stream stream)
		{
			using (StreamReader R = new StreamReader(stream, Encoding.UTF8, false, 1024, true))
				for (string L = R.ReadLine(); L != null; L = R.ReadLine())
				{
					string[] F = L.Split('\t');
					if (F.Length != 7)
						throw new FormatException("Invalid cookie line: " + L);
					long Exp = long.Parse(F[4]);
					Add(new TElCookie { Domain = F[0], HostOnly = F[1] != "TRUE", Path = F[2], Secure = F[3] == "TRUE", Name = F[5], Value = F[6],
						Expires = Exp == 0 ? DateTime.MaxValue : new DateTime(1970, 1, 1).AddSeconds(Exp) });
				}
		}
	}

	public class __Global
	{
		static readonly TElCookieManager G_Cookies = new TElCookieManager();

		public static TElCookieManager GlobalCookies() { return G_Cookies; }
	}
}
