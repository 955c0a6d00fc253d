/*
 * Holds one proxy configuration (host, port, credentials, domain, mode, authentication scheme,
 * secure and enabled flags) and keeps a Basic authorization header in step with the credentials.
 * Setting the user name or password rebuilds the header, while switching scheme clears it, so a
 * caller who changes the scheme must set credentials afterward to get a header. Static helpers
 * read the current user's Windows Internet Settings registry values and test a host, port or
 * scheme against a semicolon-separated bypass list that allows '*' wildcards.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace TlsHandshake
{
	internal class ProxySettings : CancellableBase
	{
		/// <summary>
		/// Mode and scheme values share this numbering, and GetSchemeName maps each one to the
		/// matching name constant.
		/// </summary>
		public const int ModeBasic = 0;

		public const int ModeDigest = 1;

		public const int ModeProprietary = 2;

		public const int ModeNone = 3;

		public const int ModeNtlm = 4;

		public const int ModeNegotiate = 5;

		public const int ModeAutomatic = 6;

		public const string BasicName = "Basic";

		public const string DigestName = "Digest";

		public const string ProprietaryName = "Proprietary";

		public const string NoneName = "None";

		public const string NtlmName = "NTLM";

		public const string NegotiateName = "Negotiate";

		public const string AutomaticName = "Automatic";

		private int mode;

		private int authScheme;

		private bool secure;

		/// <summary>
		/// Holds the derived Basic header, a proprietary token, or an empty string.
		/// </summary>
		public string AuthorizationHeader = "";

		private string password = "";

		private int port = 80;

		private string host = "";

		private string userName = "";

		private string domain = "";

		private bool enabled = true;

		public ProxySettings()
		{
		}

		public ProxySettings(string host, int port)
			: this(host, port, "", "", 0, false)
		{
		}

		public ProxySettings(string host, int port, string userName, string password)
			: this(host, port, userName, password, 0, false)
		{
		}

		/// <summary>
		/// The password is set before the user name, so the header, which needs both, is built on
		/// the last call; authScheme is still 0 here, so non-empty credentials yield a Basic
		/// header.
		/// </summary>
		public ProxySettings(string host, int port, string userName, string password, int mode, bool secure)
		{
			SetHost(host);
			SetPassword(password);
			SetPort(port);
			SetMode(mode);
			SetUserName(userName);
			SetSecure(secure);
		}

		public string GetCurrentSchemeName()
		{
			return GetSchemeName(authScheme);
		}

		public int GetAuthScheme()
		{
			return authScheme;
		}

		public string GetAuthorizationHeader()
		{
			return AuthorizationHeader;
		}

		public string GetPassword()
		{
			return password;
		}

		public int GetPort()
		{
			return port;
		}

		public string GetHost()
		{
			return host;
		}

		public int GetMode()
		{
			return mode;
		}

		/// <summary>
		/// Mode 0 is reported as 3 (None) when usingNative is true; every other mode is returned
		/// unchanged.
		/// </summary>
		public int GetEffectiveMode(bool usingNative)
		{
			if (mode == 0 && usingNative)
			{
				return 3;
			}
			return mode;
		}

		public string GetUserName()
		{
			return userName;
		}

		public bool IsSecure()
		{
			return secure;
		}

		/// <summary>
		/// A change of scheme drops the stored header, and a move to scheme 3 also erases the
		/// credentials. The header is not rebuilt here, so it stays empty until SetUserName or
		/// SetPassword runs again; setting the same scheme changes nothing.
		/// </summary>
		public void SetAuthScheme(int scheme)
		{
			if (authScheme != scheme)
			{
				AuthorizationHeader = "";
				if (scheme == 3)
				{
					userName = "";
					password = "";
				}
			}
			authScheme = scheme;
		}

		public void SetProprietaryToken(string token)
		{
			// Null becomes empty; the token replaces any header and fixes the scheme at 2.
			AuthorizationHeader = ((token != null) ? token : "");
			authScheme = 2;
		}

		public void SetPassword(string value)
		{
			password = StringUtil.NullToEmpty(value);
			UpdateAuthorizationHeader();
		}

		public void SetPort(int value)
		{
			port = value;
		}

		public void SetHost(string value)
		{
			host = ((value != null) ? value : "");
		}

		public void SetMode(int value)
		{
			mode = value;
		}

		public void SetUserName(string value)
		{
			userName = StringUtil.NullToEmpty(value);
			UpdateAuthorizationHeader();
		}

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public void SetDomain(string value)
		{
			// Unlike the other string setters, this one stores null as it is.
			domain = value;
		}

		public string GetDomain()
		{
			return domain;
		}

		public void SetSecure(bool value)
		{
			secure = value;
		}

		/// <summary>
		/// Values outside 0..6 map to an empty string.
		/// </summary>
		public static string GetSchemeName(int scheme)
		{
			switch (scheme)
			{
			case 0:
				return "Basic";
			case 1:
				return "Digest";
			case 2:
				return "Proprietary";
			case 3:
				return "None";
			case 4:
				return "NTLM";
			case 5:
				return "Negotiate";
			case 6:
				return "Automatic";
			default:
				return "";
			}
		}

		public static string ResolveProxyUrl(string url, TextBuffer buffer)
		{
			if (LicenseChecker.IsWindows())
			{
				return WinHttpProxy.GetProxyForUrl(url, buffer);
			}
			return "";
		}

		public static bool IsProxyEnabled(bool throwOnError)
		{
			try
			{
				// Enabled only when the stored text is exactly "1"; errors are swallowed unless
				// throwOnError is set, in which case they are rethrown as MailException with code
				// 0.
				return RegistryHelper.GetUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw new MailException(0, MailException.GetMessage(ex));
				}
			}
			return false;
		}

		public static string GetProxyServer(bool throwOnError)
		{
			try
			{
				return RegistryHelper.GetUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw new MailException(0, MailException.GetMessage(ex));
				}
			}
			return "";
		}

		public static bool IsBypassed(string host, int port, string scheme)
		{
			try
			{
				// A failed registry read counts as not bypassed.
				return MatchesBypassList(RegistryHelper.GetUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride"), host, port, scheme);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Entries are split on ';', trimmed and lowercased, then tried in three passes (scheme,
		/// port, host); the first hit returns true, and any exception returns false.
		/// </summary>
		public static bool MatchesBypassList(string bypassList, string host, int port, string scheme)
		{
			try
			{
				if (bypassList == null || bypassList.Trim().Length == 0)
				{
					return false;
				}
				string[] entries = bypassList.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < entries.Length; i++)
				{
					entries[i] = entries[i].Trim().ToLower(CultureInfo.InvariantCulture);
				}
				if (entries.Length == 0)
				{
					return false;
				}
				if (scheme != null && scheme.Trim().Length > 0)
				{
					scheme = scheme.Trim().ToLower(CultureInfo.InvariantCulture);
					if (!scheme.EndsWith("://", StringComparison.Ordinal))
					{
						scheme = scheme + "://";
					}
					for (int j = 0; j < entries.Length; j++)
					{
						if (entries[j].Equals(scheme))
						{
							return true;
						}
					}
				}
				// The port is compared as decimal text, so 8080 matches an entry "8080" but not
				// "host:8080".
				if (port > 0)
				{
					for (int k = 0; k < entries.Length; k++)
					{
						if (entries[k].Equals(port + ""))
						{
							return true;
						}
					}
				}
				if (host != null && host.Trim().Length > 0)
				{
					host = host.Trim().ToLower(CultureInfo.InvariantCulture);
					for (int l = 0; l < entries.Length; l++)
					{
						if (entries[l].ToLower(CultureInfo.InvariantCulture).Equals(host))
						{
							return true;
						}
						// Leading stars are dropped and the next literal segment is searched for
						// in the rest of the host, while literal text before a star must match
						// exactly. For example, "*.lan" against "db.lan" strips the star, finds
						// ".lan" at index 2 and leaves ".lan" on both sides, so the final equality
						// succeeds.
						if (entries[l].Contains("*"))
						{
							bool matched = false;
							string remaining = host;
							string pattern = entries[l];
							// If either the host or the pattern runs out first, the loop ends with
							// matched still false.
							while (remaining.Length > 0 && pattern.Length > 0)
							{
								if (pattern.Equals("*"))
								{
									matched = true;
									break;
								}
								if (pattern[0] == '*')
								{
									while (pattern.Length > 0 && pattern[0] == '*')
									{
										pattern = StringUtil.Substring(pattern, 1);
									}
									if (pattern.Length == 0)
									{
										matched = true;
										break;
									}
									int starIndex = pattern.IndexOf("*", StringComparison.Ordinal);
									string segment = ((starIndex < 0) ? pattern : StringUtil.Substring(pattern, 0, starIndex));
									int position = remaining.IndexOf(segment, StringComparison.Ordinal);
									if (position < 0)
									{
										break;
									}
									// Only the first occurrence is tried, and the segment is kept
									// in remaining so the literal branch re-checks it against the
									// pattern.
									remaining = StringUtil.Substring(remaining, position);
									continue;
								}
								// For example, "web*" against "webhost" gives nextStar 3; both
								// begin with "web", which leaves "host" and "*", and "*" then
								// matches.
								int nextStar = pattern.IndexOf("*", StringComparison.Ordinal);
								if (nextStar < 0)
								{
									matched = pattern.Equals(remaining);
									break;
								}
								if (remaining.Length >= nextStar && StringUtil.Substring(remaining, 0, nextStar).Equals(StringUtil.Substring(pattern, 0, nextStar)))
								{
									remaining = StringUtil.Substring(remaining, nextStar);
									pattern = StringUtil.Substring(pattern, nextStar);
									continue;
								}
								break;
							}
							if (matched)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void UpdateAuthorizationHeader()
		{
			// If either credential is empty there is no header, whatever the scheme.
			if (userName.Length == 0 || password.Length == 0)
			{
				AuthorizationHeader = "";
				return;
			}
			// Only scheme 0 builds a header here; for any other scheme the existing header is left
			// as it is.
			if (authScheme == 0)
			{
				AuthorizationHeader = "Basic " + StringUtil.Encode(1, userName + ":" + password);
			}
		}

		public override object Clone()
		{
			// This is a shallow copy, but every field is a value type or a string, so the copy's
			// setters leave the original untouched.
			return MemberwiseClone();
		}
	}
}
