/*
 * Holds proxy settings (host, port, credentials, access type, authentication scheme) and keeps a
 * ready-made authorization header in step with them. Static helpers read the Windows Internet
 * Settings registry values and test a host, port or scheme against a semicolon-separated bypass
 * list. SetUserName and SetPassword rebuild the header, but only the Basic scheme produces one.
 * SetAuthScheme only clears the header, so credentials must be set after the scheme. Registry
 * failures either raise MailException or fall back to false or an empty string, depending on the
 * caller's flag.
 */
using System;
#pragma warning disable 1591

namespace KerberosClient
{
    internal class ProxyConfiguration : MailEntity
    {
        /// <summary>
        /// Scheme codes accepted by SetAuthScheme and mapped to the names below by SchemeNameOf.
        /// Because authScheme starts at 0, a new instance uses Basic.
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
        private int accessType;
        private int authScheme;
        private bool bypassLocal;
        /// <summary>
        /// Public and writable, so callers may replace it directly. SetAuthScheme,
        /// SetRawAuthorization and UpdateAuthorization also overwrite it.
        /// </summary>
        public string AuthorizationHeader = "";

        private string userName = "";
        /// <summary>
        /// Only the parameterless constructor keeps this default; every other constructor passes
        /// its own port.
        /// </summary>
        private int port = 80;
        private string host = "";
        private string password = "";
        private string realm = "";
        private bool enabled = true;

        public ProxyConfiguration() { }

        public ProxyConfiguration(string hostName, int portNumber) :
            this(hostName, portNumber, "", "", 0, false)
        { }

        public ProxyConfiguration(string hostName, int portNumber, string passwordValue, string userNameValue) :
            this(hostName, portNumber, passwordValue, userNameValue, 0, false)
        { }

        /// <summary>
        /// The username is set before the password, so the first UpdateAuthorization sees an empty
        /// password and leaves the header empty; the password call then builds it. With the default
        /// scheme 0, passing a user and a password yields a Basic header, while empty credentials
        /// leave it empty.
        /// </summary>
        public ProxyConfiguration(string hostName, int portNumber, string passwordValue, string userNameValue, int accessTypeValue, bool bypassLocalValue)
        {
            SetHost(hostName);
            SetUserName(userNameValue);
            SetPort(portNumber);
            SetAccessType(accessTypeValue);
            SetPassword(passwordValue);
            SetBypassLocal(bypassLocalValue);
        }

        public string GetSchemeName()
        {
            return SchemeNameOf(authScheme);
        }

        public int GetAuthScheme()
        {
            return authScheme;
        }

        public string GetAuthorizationHeader()
        {
            return AuthorizationHeader;
        }

        public string GetUserName()
        {
            return userName;
        }

        public int GetPort()
        {
            return port;
        }

        public string GetHost()
        {
            return host;
        }

        public int GetAccessType()
        {
            return accessType;
        }

        public int GetEffectiveAccessType(bool useDefault)
        {
            // With useDefault, an unset access type of 0 is reported as 3. Any other value, or
            // useDefault false, passes through unchanged.
            if (accessType == 0 && useDefault)
                return 3;
            return accessType;
        }

        public string GetPassword()
        {
            return password;
        }

        public bool GetBypassLocal()
        {
            return bypassLocal;
        }

        public void SetAuthScheme(int scheme)
        {
            // Only a real change clears the header, so setting the same scheme again keeps a raw
            // or Basic header. Nothing is rebuilt here, so after switching to Basic the header
            // stays empty until SetUserName or SetPassword runs again.
            if (authScheme != scheme)
            {
                AuthorizationHeader = "";
                if (scheme == ModeNone)
                {
                    password = "";
                    userName = "";
                }
            }
            authScheme = scheme;
        }

        public void SetRawAuthorization(String authorization)
        {
            AuthorizationHeader = authorization == null ? "" : authorization;
            // Tying the raw header to Proprietary means a later SetAuthScheme with any other code
            // clears it.
            authScheme = ModeProprietary;
        }

        public void SetUserName(string value)
        {
            // Every credential change goes through UpdateAuthorization, which rebuilds or clears
            // the header.
            userName = TextUtil._Oab(value);
            UpdateAuthorization();
        }

        public void SetPort(int value)
        {
            port = value;
        }

        public void SetHost(string value)
        {
            // A null host is stored as an empty string, so GetHost never returns null.
            host = value == null ? "" : value;
        }

        public void SetAccessType(int value)
        {
            accessType = value;
        }

        public void SetPassword(string value)
        {
            password = TextUtil._Oab(value);
            UpdateAuthorization();
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public void SetRealm(string value)
        {
            realm = value;
        }

        public string GetRealm()
        {
            return realm;
        }

        public void SetBypassLocal(bool value)
        {
            bypassLocal = value;
        }

        public static string SchemeNameOf(int scheme)
        {
            switch (scheme)
            {
                case ModeBasic: return BasicName;
                case ModeDigest: return DigestName;
                case ModeProprietary: return ProprietaryName;
                case ModeNone: return NoneName;
                case ModeNtlm: return NtlmName;
                case ModeNegotiate: return NegotiateName;
                case ModeAutomatic: return AutomaticName;
                // Unknown codes give an empty name rather than an exception.
                default: return "";
            }
        }

        public static string ResolveProxyFor(string url, ParseLogger logger)
        {
            // When this platform check fails, no lookup happens and the result is an empty string.
            if (PlatformInfo._7Be())
            {
                return ProxyResolver._w2g(url, logger);
            }
            return "";
        }

        public static bool IsProxyEnabled(bool throwOnError)
        {
            try
            {
                // The registry value must equal "1" exactly; any other value, such as "0", reports
                // the proxy as disabled.
                return RegistryReader._s(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyEnable").Equals("1");
            }
            catch (Exception e)
            {
                // Without throwOnError, any failure, including the read itself, is swallowed and
                // reported as disabled.
                if (throwOnError)
                    throw new MailException(0, MailException.GetMessage(e));
            }
            return false;
        }

        public static String GetProxyServer(bool throwOnError)
        {
            try
            {
                return RegistryReader._s(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyServer");
            }
            catch (Exception e)
            {
                if (throwOnError)
                    throw new MailException(0, MailException.GetMessage(e));
            }
            return "";
        }

        public static bool IsBypassListed(string hostName, int portNumber, string scheme)
        {
            try
            {
                // Any failure while reading ProxyOverride counts as not bypassed.
                return MatchesBypassList(RegistryReader._s(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyOverride"),
                    hostName, portNumber, scheme);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool MatchesBypassList(string bypassList, string hostName, int portNumber, string scheme)
        {
            try
            {
                // Empty pieces between semicolons are dropped before trimming, so a piece made
                // only of spaces survives as an empty entry.
                if (bypassList == null || bypassList.Trim().Length == 0)
                    return false;
                string[] entries = bypassList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < entries.Length; i++)
                    entries[i] = entries[i].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (entries.Length == 0)
                    return false;
                if (scheme != null && scheme.Trim().Length > 0)
                {
                    scheme = scheme.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (!scheme.EndsWith("://", StringComparison.Ordinal))
                        scheme += "://";
                    for (int i = 0; i < entries.Length; i++)
                    {
                        if (entries[i].Equals(scheme))
                            return true;
                    }
                }
                // The port is compared as decimal text, so 8080 matches an entry "8080". Zero or
                // negative ports skip this check.
                if (portNumber > 0)
                {
                    for (int i = 0; i < entries.Length; i++)
                    {
                        if (entries[i].Equals(portNumber.ToString()))
                            return true;
                    }
                }
                if (hostName != null && hostName.Trim().Length > 0)
                {
                    hostName = hostName.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    for (int i = 0; i < entries.Length; i++)
                    {
                        // An exact match against the lowercased host wins before any wildcard
                        // handling.
                        if (entries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(hostName))
                        {
                            return true;
                        }
                        if (entries[i].Contains("*"))
                        {
                            bool matched = false;
                            string text = hostName;
                            string pattern = entries[i];
                            // Each pass either decides the match, stops with no match, or moves on
                            // through the text and the pattern. A pattern that is just "*" matches
                            // any non-empty host at once. After leading stars, the literal up to
                            // the next star must occur in the remaining text or the entry fails.
                            while (text.Length > 0 && pattern.Length > 0)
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
                                        pattern = TextUtil._0aD(pattern, 1);
                                    }
                                    if (pattern.Length == 0)
                                    {
                                        matched = true;
                                        break;
                                    }
                                    int starIndex = pattern.IndexOf("*", StringComparison.Ordinal);
                                    string literal = starIndex < 0 ? pattern : TextUtil._2QC(pattern, 0, starIndex);
                                    int foundIndex = text.IndexOf(literal, StringComparison.Ordinal);
                                    if (foundIndex < 0)
                                    {
                                        break;
                                    }
                                    text = TextUtil._0aD(text, foundIndex);
                                }
                                else
                                {
                                    // A pattern with no further star must equal the remaining text
                                    // in full. Otherwise its literal head, up to the star, must
                                    // equal the same-length head of the text.
                                    int starIndex = pattern.IndexOf("*", StringComparison.Ordinal);
                                    if (starIndex < 0)
                                    {
                                        matched = pattern.Equals(text);
                                        break;
                                    }
                                    if (text.Length < starIndex || !TextUtil._2QC(text, 0, starIndex).Equals(TextUtil._2QC(pattern, 0, starIndex)))
                                    {
                                        break;
                                    }
                                    text = TextUtil._0aD(text, starIndex);
                                    pattern = TextUtil._0aD(pattern, starIndex);
                                }
                            }
                            // A wildcard entry that fails falls through to the next entry instead
                            // of ending the search.
                            if (matched)
                                return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception during matching is treated as no bypass.
                return false;
            }
        }

        private void UpdateAuthorization()
        {
            // A header is built only when both user and password are non-empty. If either is
            // empty, any header is cleared, even a raw Proprietary one.
            if (password.Length == 0 || userName.Length == 0)
            {
                AuthorizationHeader = "";
                return;
            }
            switch (authScheme)
            {
                case ModeBasic:
                    // The Basic value is "Basic " followed by TextUtil._POc applied to the text
                    // "user:password".
                    AuthorizationHeader = "Basic " + TextUtil._POc(1, userName + ":" + password);
                    break;
                default:
                    // For schemes other than Basic, a complete credential pair leaves the existing
                    // header as it is.
                    return;
            }
        }

        public override object Clone()
        {
            // The copy is shallow, but every field is a value type or an immutable string, so
            // changes to the copy do not reach the original.
            return this.MemberwiseClone();
        }
    }


}
#pragma warning restore 1591
