/*
 * Holds one client's single sign-on settings and credentials. It lets them be read or written one
 * key at a time, or as a single JSON string, and runs the HTTP exchanges that turn the settings
 * into role credentials. Settings come from a loaded profile through ApplyProfile, or from
 * individual keys through AccessSetting; LoadFromJson and SaveToJson round-trip most of them as
 * one string. The network steps depend on each other in order: EnsureClientAsync fills ClientId
 * and ClientSecret. RefreshTokenAsync then uses them to get an access token.
 * RefreshRoleCredentialsAsync spends that token on an access key, secret and session token. Each
 * of these steps reads and writes the same public fields of the instance.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
  /// <summary>
  /// Mutable settings bag plus protocol helpers; every field is public and written in place by the
  /// methods below, so copying an instance means calling CopyFrom rather than sharing the
  /// reference.
  /// </summary>
  internal class SsoConfig
  {

    public const int StateNone = 0;
    public const int StateInitialized = 1;
    public const int StateEnabled = 2;
    /// <summary>
    /// These initial values are repeated in Reset, so a changed default must be changed in both
    /// places or a reset instance will differ from a new one.
    /// </summary>
    public string ClientName = "My Cloud App";
    public string Region = "us-east-1";
    public string RegistrationScopes = "sso:account:access";
    public string StartUrl = "";
    public string GrantTypes = "authorization_code,refresh_token";
    /// <summary>
    /// Bit 1 marks settings taken from a profile by ApplyProfile and bit 2 marks SSO switched on by
    /// the SSOEnabled key; the two writers overwrite Flags whole rather than OR-ing bits, so only
    /// one bit is ever set by the shown code.
    /// </summary>
    public int Flags;
    public int OAuthWebServerPort = 0;
    public int OAuthWebServerResponseTimeout = 0;
    public bool OAuthWebServerSslEnabled = false;
    public int OAuthWebServerCertType = 0;
    public string OAuthWebServerCertStore = "";
    public string OAuthWebServerCertPassword = "";
    public string OAuthWebServerCertSubject = "";
    public string AccountId = "";
    public string RoleName = "";
    public string ClientId = "";
    public string ClientSecret = "";
    /// <summary>
    /// Millisecond timestamp, compared against Common.Clock.CurrentTimeMillis in IsClientExpired;
    /// zero means no registered client.
    /// </summary>
    public long ClientExpiresAt;
    /// <summary>
    /// Millisecond timestamp computed by RequestTokenAsync as now plus the server's lifetime; zero
    /// counts as expired.
    /// </summary>
    public long AccessTokenExpiresAt;
    /// <summary>
    /// Stores the parsed expiration value from the role-credentials response as received, with no
    /// unit conversion here.
    /// </summary>
    public long CredentialsExpiresAt;
    /// <summary>
    /// True when either bit is set, so both a profile-initialized and an enabled configuration
    /// count as configured, while a Reset instance does not.
    /// </summary>
    public bool IsConfigured()
    {
        return (Flags != 0);
    }

    public bool IsEnabled()
    {
        return ((Flags & 2) != 0);
    }

    public bool IsInitialized()
    {
        return ((Flags & 1) != 0);
    }

    /// <summary>
    /// Copies the profile's SSO region, scopes, start URL, account and role into this instance,
    /// leaving ClientName and any stored credentials untouched.
    /// </summary>
    public void ApplyProfile(AwsRequestSigner profile)
    {
        // An explicitly enabled configuration takes precedence over profile values, so the profile
        // is ignored entirely in that state.
        if (IsEnabled())
        {
            return;
        }
        // Assigning 1 rather than OR-ing also clears the enabled bit, though that bit was just
        // shown to be clear.
        Flags = 1;
        Region = profile.GetSsoRegion();
        RegistrationScopes = profile.GetSsoScopes();
        StartUrl = profile.GetSsoStartUrl();
        // GrantTypes is reset to its default here regardless of what it held before.
        GrantTypes = "authorization_code,refresh_token";
        AccountId = profile.GetSsoAccountId();
        RoleName = profile.GetSsoRoleName();
    }

    /// <summary>
    /// Reports whether a key belongs to this class, letting a caller route it to AccessSetting; the
    /// list has to stay in step with AccessSetting's branches, because any key listed here but
    /// missing there makes AccessSetting throw.
    /// </summary>
    public static bool IsSsoKey(ConfigEntry entry)
    {
        // Twenty-one keys; SSORegistrationSettings is the only one that stands for the whole JSON
        // blob instead of a single field.
        string[] keys = new string[]{"SSOEnabled","SSOClientName","SSORegion","SSORegistrationScopes","SSOStartUrl","SSOOAuthWebServerPort","SSOOAuthWebServerResponseTimeout","SSOOAuthWebServerSSLEnabled","SSOOAuthWebServerCertType","SSOOAuthWebServerCertStore","SSOOAuthWebServerCertPassword","SSOOAuthWebServerCertSubject","SSOAccountId","SSORoleName","SSOClientId","SSOClientSecret","SSOClientExpiresTime","SSOAccessToken","SSOAccessTokenExpiresTime","SSORefreshToken","SSORegistrationSettings"};
        for (int i = 0; i < keys.Length; i++)
        {
            if (entry.KeyEquals(keys[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One entry point for both reading and writing: when entry.IsFlag() is true the current value
    /// comes back as a string, otherwise the entry's value is stored and an empty string is
    /// returned.
    /// </summary>
    public string AccessSetting(ConfigEntry entry)
    {
        if (entry.KeyEquals("SSOEnabled"))
        {
            if (entry.IsFlag())
            {
                // bool.ToString gives "True" or "False"; LoadFromJson compares case-insensitively
                // with "true", so this text round-trips.
                return (IsEnabled().ToString() ?? "");
            }
            // Writing SSOEnabled replaces Flags outright: after ApplyProfile set Flags to 1,
            // SSOEnabled=true yields 2, so IsInitialized turns false; SSOEnabled=false yields 0,
            // so IsConfigured turns false too.
            Flags = ((entry.GetBool()) ? 2 : 0);
        }
        else if (entry.KeyEquals("SSOClientName"))
        {
            if (entry.IsFlag())
            {
                return ClientName;
            }
            ClientName = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSORegion"))
        {
            if (entry.IsFlag())
            {
                return Region;
            }
            Region = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSORegistrationScopes"))
        {
            if (entry.IsFlag())
            {
                return RegistrationScopes;
            }
            RegistrationScopes = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOStartUrl"))
        {
            if (entry.IsFlag())
            {
                return StartUrl;
            }
            StartUrl = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerPort"))
        {
            if (entry.IsFlag())
            {
                return (OAuthWebServerPort.ToString() ?? "");
            }
            OAuthWebServerPort = entry.GetInt();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerResponseTimeout"))
        {
            if (entry.IsFlag())
            {
                return (OAuthWebServerResponseTimeout.ToString() ?? "");
            }
            OAuthWebServerResponseTimeout = entry.GetInt();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerSSLEnabled"))
        {
            if (entry.IsFlag())
            {
                return (OAuthWebServerSslEnabled.ToString() ?? "");
            }
            OAuthWebServerSslEnabled = entry.GetBool();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerCertType"))
        {
            if (entry.IsFlag())
            {
                return (OAuthWebServerCertType.ToString() ?? "");
            }
            OAuthWebServerCertType = entry.GetInt();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerCertStore"))
        {
            if (entry.IsFlag())
            {
                return OAuthWebServerCertStore;
            }
            OAuthWebServerCertStore = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerCertPassword"))
        {
            if (entry.IsFlag())
            {
                return OAuthWebServerCertPassword;
            }
            OAuthWebServerCertPassword = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOOAuthWebServerCertSubject"))
        {
            if (entry.IsFlag())
            {
                return OAuthWebServerCertSubject;
            }
            OAuthWebServerCertSubject = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOAccountId"))
        {
            if (entry.IsFlag())
            {
                return AccountId;
            }
            AccountId = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSORoleName"))
        {
            if (entry.IsFlag())
            {
                return RoleName;
            }
            RoleName = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOClientId"))
        {
            if (entry.IsFlag())
            {
                return ClientId;
            }
            ClientId = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOClientSecret"))
        {
            if (entry.IsFlag())
            {
                return ClientSecret;
            }
            ClientSecret = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOClientExpiresTime"))
        {
            if (entry.IsFlag())
            {
                return (ClientExpiresAt.ToString() ?? "");
            }
            ClientExpiresAt = entry.GetLong();
        }
        else if (entry.KeyEquals("SSOAccessToken"))
        {
            if (entry.IsFlag())
            {
                // AccessToken, RefreshToken and the other credential fields are declared near the
                // end of the class but are ordinary public fields like the rest.
                return AccessToken;
            }
            AccessToken = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSOAccessTokenExpiresTime"))
        {
            if (entry.IsFlag())
            {
                return (AccessTokenExpiresAt.ToString() ?? "");
            }
            AccessTokenExpiresAt = entry.GetLong();
        }
        else if (entry.KeyEquals("SSORefreshToken"))
        {
            if (entry.IsFlag())
            {
                return RefreshToken;
            }
            RefreshToken = entry.GetRawValue();
        }
        else if (entry.KeyEquals("SSORegistrationSettings"))
        {
            if (entry.IsFlag())
            {
                // Reading this key serializes the whole configuration, and writing it replaces
                // fields through LoadFromJson; an empty value therefore resets everything.
                return SaveToJson();
            }
            LoadFromJson(entry.GetRawValue());
        }
        else
        {
            // Reached for any key without a branch above, including keys that IsSsoKey does not
            // recognise.
            throw new MailException(202, ("Unknown SSO config: " + entry.GetKey()));
        }
        return "";
    }

    /// <summary>
    /// Applies a JSON object produced by SaveToJson; keys absent from the JSON keep their current
    /// values, because only the empty-input case resets first.
    /// </summary>
    public void LoadFromJson(string json)
    {
        // Null or empty input resets to defaults and clears credentials instead of leaving the old
        // state in place.
        if (StringUtil.IsNullOrEmpty(json))
        {
            Reset();
            return;
        }
        // The parser is built as a tree and positioned on the root object so its direct children
        // can be walked as name/value pairs.
        DnsJsonResponse parser = new DnsJsonResponse(null, new object());
        parser.SetBuildTree(true);
        parser.SetMode(3);
        parser.SetInputData(json);
        parser.Parse();
        parser.SetXPath("/json");
        // Names match case-insensitively and unrecognised names are skipped; a repeated name is
        // applied in order, so the last occurrence wins.
        for (PathNode node = parser.GetCurrentNode().GetFirstChild(); node != null; node = node.GetNextSibling())
        {
            string name = node.GetName7();
            string value = node.GetRawName();
            if (StringUtil.EqualsIgnoreCase(name, "SSOEnabled"))
            {
                // Any value other than "true" in any letter case turns SSO off and clears the
                // initialized bit as well.
                Flags = ((StringUtil.EqualsIgnoreCase(value, "true")) ? 2 : 0);
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOClientName"))
            {
                ClientName = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSORegion"))
            {
                Region = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSORegistrationScopes"))
            {
                RegistrationScopes = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOStartUrl"))
            {
                StartUrl = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerPort"))
            {
                // Numeric settings go through ParseLong and are cast down to int.
                OAuthWebServerPort = (int)(StringUtil.ParseLong(value));
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerResponseTimeout"))
            {
                OAuthWebServerResponseTimeout = (int)(StringUtil.ParseLong(value));
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerSSLEnabled"))
            {
                OAuthWebServerSslEnabled = StringUtil.EqualsIgnoreCase(value, "true");
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerCertType"))
            {
                OAuthWebServerCertType = (int)(StringUtil.ParseLong(value));
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerCertStore"))
            {
                OAuthWebServerCertStore = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerCertPassword"))
            {
                OAuthWebServerCertPassword = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOOAuthWebServerCertSubject"))
            {
                OAuthWebServerCertSubject = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOAccountId"))
            {
                AccountId = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSORoleName"))
            {
                RoleName = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOClientId"))
            {
                ClientId = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOClientSecret"))
            {
                ClientSecret = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOClientExpiresTime"))
            {
                ClientExpiresAt = StringUtil.ParseLong(value);
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOAccessToken"))
            {
                AccessToken = value;
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSOAccessTokenExpiresTime"))
            {
                AccessTokenExpiresAt = StringUtil.ParseLong(value);
            }
            else if (StringUtil.EqualsIgnoreCase(name, "SSORefreshToken"))
            {
                RefreshToken = value;
            }
        }
    }

    /// <summary>
    /// Builds the JSON read back by LoadFromJson. It leaves out GrantTypes, RedirectUri,
    /// AuthorizationCode, CodeVerifier, AccessKeyId, SecretAccessKey, SessionToken and
    /// CredentialsExpiresAt, so those do not survive a save and load.
    /// </summary>
    public string SaveToJson()
    {
        DnsJsonResponse writer = new DnsJsonResponse(null, new object());
        writer.StartObject();
        // Stored as IsEnabled only, so an instance whose Flags is 1 comes back with Flags 0 after
        // a round trip.
        writer.PutProperty("SSOEnabled", (IsEnabled().ToString() ?? ""), 4);
        writer.PutProperty("SSOClientName", ClientName, 2);
        writer.PutProperty("SSORegion", Region, 2);
        writer.PutProperty("SSORegistrationScopes", RegistrationScopes, 2);
        writer.PutProperty("SSOStartUrl", StartUrl, 2);
        writer.PutProperty("SSOOAuthWebServerPort", (OAuthWebServerPort.ToString() ?? ""), 3);
        writer.PutProperty("SSOOAuthWebServerResponseTimeout", (OAuthWebServerResponseTimeout.ToString() ?? ""), 3);
        writer.PutProperty("SSOOAuthWebServerSSLEnabled", (OAuthWebServerSslEnabled.ToString() ?? ""), 4);
        writer.PutProperty("SSOOAuthWebServerCertType", (OAuthWebServerCertType.ToString() ?? ""), 3);
        writer.PutProperty("SSOOAuthWebServerCertStore", OAuthWebServerCertStore, 2);
        writer.PutProperty("SSOOAuthWebServerCertPassword", OAuthWebServerCertPassword, 2);
        writer.PutProperty("SSOOAuthWebServerCertSubject", OAuthWebServerCertSubject, 2);
        writer.PutProperty("SSOAccountId", AccountId, 2);
        writer.PutProperty("SSORoleName", RoleName, 2);
        writer.PutProperty("SSOClientId", ClientId, 2);
        writer.PutProperty("SSOClientSecret", ClientSecret, 2);
        writer.PutProperty("SSOClientExpiresTime", (ClientExpiresAt.ToString() ?? ""), 3);
        writer.PutProperty("SSOAccessToken", AccessToken, 2);
        writer.PutProperty("SSOAccessTokenExpiresTime", (AccessTokenExpiresAt.ToString() ?? ""), 3);
        writer.PutProperty("SSORefreshToken", RefreshToken, 2);
        writer.EndObject();
        return writer.GetOutputData();
    }

    /// <summary>
    /// Full copy of settings and every credential field, including those that SaveToJson omits;
    /// compare CopyCredentialsFrom, which copies only the credential half.
    /// </summary>
    public void CopyFrom(SsoConfig other)
    {
        Flags = other.Flags;
        ClientName = other.ClientName;
        Region = other.Region;
        RegistrationScopes = other.RegistrationScopes;
        StartUrl = other.StartUrl;
        GrantTypes = other.GrantTypes;
        OAuthWebServerPort = other.OAuthWebServerPort;
        OAuthWebServerResponseTimeout = other.OAuthWebServerResponseTimeout;
        OAuthWebServerSslEnabled = other.OAuthWebServerSslEnabled;
        OAuthWebServerCertType = other.OAuthWebServerCertType;
        OAuthWebServerCertStore = other.OAuthWebServerCertStore;
        OAuthWebServerCertPassword = other.OAuthWebServerCertPassword;
        OAuthWebServerCertSubject = other.OAuthWebServerCertSubject;
        AccountId = other.AccountId;
        RoleName = other.RoleName;
        ClientId = other.ClientId;
        ClientSecret = other.ClientSecret;
        ClientExpiresAt = other.ClientExpiresAt;
        RedirectUri = other.RedirectUri;
        AuthorizationCode = other.AuthorizationCode;
        CodeVerifier = other.CodeVerifier;
        AccessToken = other.AccessToken;
        AccessTokenExpiresAt = other.AccessTokenExpiresAt;
        RefreshToken = other.RefreshToken;
        AccessKeyId = other.AccessKeyId;
        SecretAccessKey = other.SecretAccessKey;
        SessionToken = other.SessionToken;
        CredentialsExpiresAt = other.CredentialsExpiresAt;
    }

    /// <summary>
    /// Restores the field initializers' defaults and then clears credentials, leaving Flags 0 so
    /// IsConfigured returns false.
    /// </summary>
    public void Reset()
    {
        Flags = 0;
        ClientName = "My Cloud App";
        Region = "us-east-1";
        RegistrationScopes = "sso:account:access";
        StartUrl = "";
        GrantTypes = "authorization_code,refresh_token";
        OAuthWebServerPort = 0;
        OAuthWebServerResponseTimeout = 0;
        OAuthWebServerSslEnabled = false;
        OAuthWebServerCertType = 0;
        OAuthWebServerCertStore = "";
        OAuthWebServerCertPassword = "";
        OAuthWebServerCertSubject = "";
        AccountId = "";
        RoleName = "";
        ClearCredentials();
    }

    /// <summary>
    /// Compares only the configurable settings and deliberately skips credentials and expiry times,
    /// so two instances with different tokens but identical settings compare equal. It throws if
    /// any compared string field of this instance is null.
    /// </summary>
    public bool SameSettingsAs(SsoConfig other)
    {
        return (Flags == other.Flags && ClientName.Equals(other.ClientName) && Region.Equals(other.Region) && RegistrationScopes.Equals(other.RegistrationScopes) && StartUrl.Equals(other.StartUrl) && GrantTypes.Equals(other.GrantTypes) && OAuthWebServerPort == other.OAuthWebServerPort && OAuthWebServerResponseTimeout == other.OAuthWebServerResponseTimeout && OAuthWebServerSslEnabled == other.OAuthWebServerSslEnabled && OAuthWebServerCertType == other.OAuthWebServerCertType && OAuthWebServerCertStore.Equals(other.OAuthWebServerCertStore) && OAuthWebServerCertPassword.Equals(other.OAuthWebServerCertPassword) && OAuthWebServerCertSubject.Equals(other.OAuthWebServerCertSubject) && AccountId.Equals(other.AccountId) && RoleName.Equals(other.RoleName));
    }

    /// <summary>
    /// Clears the client registration, the authorization-code exchange state, the tokens and the
    /// role credentials together, setting every expiry to zero so the Is...Expired checks report
    /// true.
    /// </summary>
    public void ClearCredentials()
    {
        ClientId = "";
        ClientSecret = "";
        ClientExpiresAt = 0L;
        RedirectUri = "";
        AuthorizationCode = "";
        CodeVerifier = "";
        AccessToken = "";
        AccessTokenExpiresAt = 0L;
        RefreshToken = "";
        AccessKeyId = "";
        SecretAccessKey = "";
        SessionToken = "";
        CredentialsExpiresAt = 0L;
    }

    /// <summary>
    /// Copies the same set of fields that ClearCredentials clears, leaving settings such as region
    /// and role alone.
    /// </summary>
    public void CopyCredentialsFrom(SsoConfig other)
    {
        ClientId = other.ClientId;
        ClientSecret = other.ClientSecret;
        ClientExpiresAt = other.ClientExpiresAt;
        RedirectUri = other.RedirectUri;
        AuthorizationCode = other.AuthorizationCode;
        CodeVerifier = other.CodeVerifier;
        AccessToken = other.AccessToken;
        AccessTokenExpiresAt = other.AccessTokenExpiresAt;
        RefreshToken = other.RefreshToken;
        AccessKeyId = other.AccessKeyId;
        SecretAccessKey = other.SecretAccessKey;
        SessionToken = other.SessionToken;
        CredentialsExpiresAt = other.CredentialsExpiresAt;
    }

    /// <summary>
    /// Zero is treated as expired, so a never-registered client reports expired; otherwise a
    /// timestamp equal to the current millisecond also counts as expired.
    /// </summary>
    public bool IsClientExpired()
    {
        return (ClientExpiresAt == 0L || ClientExpiresAt <= Common.Clock.CurrentTimeMillis());
    }

    /// <summary>
    /// Same rule as IsClientExpired: AccessTokenExpiresAt of 0 or any time not strictly in the
    /// future reports true.
    /// </summary>
    public bool IsAccessTokenExpired()
    {
        return (AccessTokenExpiresAt == 0L || AccessTokenExpiresAt <= Common.Clock.CurrentTimeMillis());
    }

    /// <summary>
    /// Loads the named profile from the given config file and returns the signer only when that
    /// profile names an SSO session, so callers get null for profiles without SSO.
    /// </summary>
    public static async Task<AwsRequestSigner> CreateRegistrationAsync(string profileName, string configFile)
    {
        AwsRequestSigner signer = new AwsRequestSigner(new object());
        await signer.LoadProfileAsync(profileName, configFile).ConfigureAwait(false);
        return ((StringUtil.IsNullOrEmpty(signer.GetSsoSession())) ? null : signer);
    }

    /// <summary>
    /// Registers a fresh client on every call, without checking IsClientExpired, and stores the
    /// returned id, secret and expiry; RedirectUri must already be set because it is sent in the
    /// request.
    /// </summary>
    public async Task EnsureClientAsync(HttpConnection connection)
    {
        string[] result = await RegisterClientAsync(Region, ClientName, StartUrl, RedirectUri, RegistrationScopes, connection).ConfigureAwait(false);
        ClientId = result[0];
        ClientSecret = result[1];
        ClientExpiresAt = StringUtil.ParseLong(result[2]);
    }

    /// <summary>
    /// Posts a client registration to the region's OIDC endpoint and returns the client id, the
    /// client secret, and the secret expiry in milliseconds as strings.
    /// </summary>
    public static async Task<string[]> RegisterClientAsync(string region, string clientName, string issuerUrl, string redirectUri, string scopes, HttpConnection connection)
    {
        TextBuffer url = new TextBuffer();
        // The region is formatted directly into the host name, so it must be a bare region code.
        url.AppendFormat("https://oidc.%s.amazonaws.com/client/register", new object[]
        {
            region
        });
        DnsJsonResponse json = new DnsJsonResponse(null, new object());
        await json.StartObjectAsync().ConfigureAwait(false);
        await json.PutPropertyAsync("clientName", clientName, 2).ConfigureAwait(false);
        await json.PutPropertyAsync("clientType", "public", 2).ConfigureAwait(false);
        await json.PutPropertyAsync("issuerUrl", issuerUrl, 2).ConfigureAwait(false);
        await json.PutNameAsync("redirectUris").ConfigureAwait(false);
        await json.StartArrayAsync().ConfigureAwait(false);
        // The redirect list always has exactly one entry, the redirectUri argument.
        await json.PutValueAsync(redirectUri, 2).ConfigureAwait(false);
        await json.EndArrayAsync().ConfigureAwait(false);
        await json.PutNameAsync("grantTypes").ConfigureAwait(false);
        await json.StartArrayAsync().ConfigureAwait(false);
        // The grant types sent are fixed here and do not come from the GrantTypes field.
        await json.PutValueAsync("authorization_code", 2).ConfigureAwait(false);
        await json.PutValueAsync("refresh_token", 2).ConfigureAwait(false);
        await json.EndArrayAsync().ConfigureAwait(false);
        await json.PutNameAsync("scopes").ConfigureAwait(false);
        await json.StartArrayAsync().ConfigureAwait(false);
        // The whole scopes string is sent as one array element, so a comma-separated scope list is
        // not split.
        await json.PutValueAsync(scopes, 2).ConfigureAwait(false);
        await json.EndArrayAsync().ConfigureAwait(false);
        await json.EndObjectAsync().ConfigureAwait(false);
        connection.SetUserAgent("application/json");
        connection.SetBody(StringUtil.GetBytes(json.GetOutputData()));
        await connection.PutAsync(url.GetText()).ConfigureAwait(false);
        json = new DnsJsonResponse(null, new object());
        json.SetBuildTree(true);
        json.SetMode(3);
        json.SetInputData(StringUtil.GetString(connection.GetRequestBody()));
        await json.ParseAsync().ConfigureAwait(false);
        json.SetXPath("/json");
        // Defaults returned when the response lacks a field: empty id and secret and expiry "0",
        // which IsClientExpired treats as expired.
        string[] result = new string[3] { "", "", "0" };
        for (PathNode node = json.GetCurrentNode().GetFirstChild(); node != null; node = node.GetNextSibling())
        {
            string name = node.GetName7();
            if (name.Equals("clientId"))
            {
                result[0] = node.GetRawName();
            }
            else if (name.Equals("clientSecret"))
            {
                result[1] = node.GetRawName();
            }
            else if (name.Equals("clientSecretExpiresAt"))
            {
                // The server gives seconds and the class keeps milliseconds: 1700000000 becomes
                // 1700000000000.
                result[2] = ((StringUtil.ParseLong(node.GetRawName()) * 1000L).ToString() ?? "");
            }
        }
        return result;
    }

    /// <summary>
    /// Exchanges a refresh token or an authorization code for a new access token and stores the
    /// result.
    /// </summary>
    public async Task RefreshTokenAsync(HttpConnection connection)
    {
        string[] result = await RequestTokenAsync(Region, ClientId, ClientSecret, RefreshToken, AuthorizationCode, CodeVerifier, RedirectUri, connection).ConfigureAwait(false);
        AccessToken = result[0];
        // Overwritten even when the response carries no refresh token, in which case RefreshToken
        // becomes empty and the next call falls back to the authorization-code grant.
        RefreshToken = result[1];
        AccessTokenExpiresAt = StringUtil.ParseLong(result[2]);
        // The code and its verifier are cleared once used, which together with a stored refresh
        // token steers later calls onto the refresh grant.
        AuthorizationCode = "";
        CodeVerifier = "";
    }

    /// <summary>
    /// Posts to the region's token endpoint and returns the access token, the refresh token, and an
    /// absolute millisecond expiry as strings.
    /// </summary>
    public static async Task<string[]> RequestTokenAsync(string region, string clientId, string clientSecret, string refreshToken, string code, string codeVerifier, string redirectUri, HttpConnection connection)
    {
        TextBuffer url = new TextBuffer();
        url.AppendFormat("https://oidc.%s.amazonaws.com/token", new object[]
        {
            region
        });
        DnsJsonResponse json = new DnsJsonResponse(null, new object());
        await json.StartObjectAsync().ConfigureAwait(false);
        await json.PutPropertyAsync("clientId", clientId, 2).ConfigureAwait(false);
        await json.PutPropertyAsync("clientSecret", clientSecret, 2).ConfigureAwait(false);
        // A non-empty refresh token selects the refresh_token grant; otherwise the code, verifier
        // and redirect URI are sent under the authorization_code grant. A null refreshToken throws
        // here.
        if (refreshToken.Length > 0)
        {
            await json.PutPropertyAsync("refreshToken", refreshToken, 2).ConfigureAwait(false);
            await json.PutPropertyAsync("grantType", "refresh_token", 2).ConfigureAwait(false);
        }
        else
        {
            await json.PutPropertyAsync("code", code, 2).ConfigureAwait(false);
            await json.PutPropertyAsync("codeVerifier", codeVerifier, 2).ConfigureAwait(false);
            await json.PutPropertyAsync("grantType", "authorization_code", 2).ConfigureAwait(false);
            await json.PutPropertyAsync("redirectUri", redirectUri, 2).ConfigureAwait(false);
        }
        await json.EndObjectAsync().ConfigureAwait(false);
        connection.SetUserAgent("application/json");
        connection.SetBody(StringUtil.GetBytes(json.GetOutputData()));
        // A 400 response is not rethrown so that its JSON body can be read for an
        // error_description below; any other failure status propagates.
        try
        {
            await connection.PutAsync(url.GetText()).ConfigureAwait(false);
        }
        catch (MailException)
        {
            if (!connection.ParseStatusLine(connection.GetStatusLine()).Equals("400"))
            {
                throw;
            }
        }
        json = new DnsJsonResponse(null, new object());
        json.SetBuildTree(true);
        json.SetMode(3);
        json.SetInputData(StringUtil.GetString(connection.GetRequestBody()));
        await json.ParseAsync().ConfigureAwait(false);
        json.SetXPath("/json");
        // If a 400 body has no error_description, these defaults are returned, and
        // RefreshTokenAsync then stores an empty access token with expiry 0.
        string[] result = new string[3] { "", "", "0" };
        for (PathNode node = json.GetCurrentNode().GetFirstChild(); node != null; node = node.GetNextSibling())
        {
            string name = node.GetName7();
            if (name.Equals("accessToken"))
            {
                result[0] = node.GetRawName();
            }
            else if (name.Equals("refreshToken"))
            {
                result[1] = node.GetRawName();
            }
            else if (name.Equals("expiresIn"))
            {
                // Converts the relative lifetime to an absolute time: with expiresIn 28800 the
                // result is the current millisecond plus 28800000.
                result[2] = ((Common.Clock.CurrentTimeMillis() + StringUtil.ParseLong(node.GetRawName()) * 1000L).ToString() ?? "");
            }
            else if (name.Equals("error_description"))
            {
                // Code 600 with the server's description is raised as soon as this field is met,
                // so the method returns nothing.
                throw new MailException(600, "CreateToken failed: " + node.GetRawName());
            }
        }
        return result;
    }

    /// <summary>
    /// Needs AccountId, RoleName and a current AccessToken; it stores the role's access key id,
    /// secret key, session token and expiration.
    /// </summary>
    public async Task RefreshRoleCredentialsAsync(HttpConnection connection)
    {
        string[] result = await FetchRoleCredentialsAsync(Region, AccountId, RoleName, AccessToken, connection).ConfigureAwait(false);
        AccessKeyId = result[0];
        SecretAccessKey = result[1];
        SessionToken = result[2];
        CredentialsExpiresAt = StringUtil.ParseLong(result[3]);
    }

    /// <summary>
    /// Fetches role credentials with a bearer access token and returns four strings: key id, secret
    /// key, session token and expiration.
    /// </summary>
    public async Task<string[]> FetchRoleCredentialsAsync(string region, string accountId, string roleName, string accessToken, HttpConnection connection)
    {
        TextBuffer url = new TextBuffer();
        // Only the role name is URL-encoded; the account id is placed in the query string as
        // given.
        url.AppendFormat("https://portal.sso.%s.amazonaws.com/federation/credentials?account_id=%s&role_name=%s", new object[]
        {
            region,
            accountId,
            StringUtil.UrlEncode(roleName)
        });
        // The access token goes out as a single "name: value" string through SetCookieValue before
        // the fetch.
        connection.SetCookieValue(("x-amz-sso_bearer_token: " + accessToken));
        await connection.FetchAsync(url.GetText()).ConfigureAwait(false);
        DnsJsonResponse json = new DnsJsonResponse(null, new object());
        json.SetBuildTree(true);
        json.SetMode(3);
        json.SetInputData(StringUtil.GetString(connection.GetRequestBody()));
        await json.ParseAsync().ConfigureAwait(false);
        // Only the children of the roleCredentials object are read; if it is absent the defaults
        // below are returned.
        json.SetXPath("/json/roleCredentials");
        string[] result = new string[4] { "", "", "", "0" };
        for (PathNode node = json.GetCurrentNode().GetFirstChild(); node != null; node = node.GetNextSibling())
        {
            string name = node.GetName7();
            if (name.Equals("accessKeyId"))
            {
                result[0] = node.GetRawName();
            }
            else if (name.Equals("secretAccessKey"))
            {
                result[1] = node.GetRawName();
            }
            else if (name.Equals("sessionToken"))
            {
                result[2] = node.GetRawName();
            }
            else if (name.Equals("expiration"))
            {
                // Parsing and reformatting normalizes the expiration to a plain integer string
                // with no unit conversion.
                result[3] = (StringUtil.ParseLong(node.GetRawName()).ToString() ?? "");
            }
        }
        return result;
    }

    /// <summary>
    /// Redirect URI and the code plus verifier from an authorization-code sign-in;
    /// RegisterClientAsync sends the URI and RequestTokenAsync sends all three when no refresh
    /// token exists.
    /// </summary>
    public string RedirectUri = "";
    public string AuthorizationCode = "";

    public string CodeVerifier = "";
    public string AccessToken = "";
    public string RefreshToken = "";
    public string AccessKeyId = "";
    public string SecretAccessKey = "";
    public string SessionToken = "";
    /// <summary>
    /// Accepts a non-empty name made only of ASCII letters, digits and hyphens; "dev-1" passes,
    /// "dev_1" fails.
    /// </summary>
    public static bool IsValidSsoName(string name)
    {
        if (StringUtil.IsNullOrEmpty(name))
        {
            return false;
        }
        for (int i = 0; i < name.Length; i++)
        {
            char c = name[i];
            if ((!IsLetter(c) && !IsDigit(c)) && c != '-')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Requires exactly twelve ASCII digits, so "012345678901" passes and an eleven-digit or dashed
    /// form fails.
    /// </summary>
    public static bool IsValidAccountId(string accountId)
    {
        if (StringUtil.IsNullOrEmpty(accountId) || accountId.Length != 12)
        {
            return false;
        }
        for (int i = 0; i < accountId.Length; i++)
        {
            if (!IsDigit(accountId[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Accepts 1 to 64 characters drawn from ASCII letters, digits and the characters + = , . @ -
    /// _; a 65-character name fails even if every character is allowed.
    /// </summary>
    public static bool IsValidRoleName(string roleName)
    {
        if (StringUtil.IsNullOrEmpty(roleName))
        {
            return false;
        }
        if (roleName.Length > 64)
        {
            return false;
        }
        for (int i = 0; i < roleName.Length; i++)
        {
            char c = roleName[i];
            if ((!IsLetter(c) && !IsDigit(c)) && "+=,.@-_".IndexOf(c) < 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// ASCII-only on purpose, unlike char.IsLetter, so accented or other non-ASCII letters are
    /// rejected by the validators above.
    /// </summary>
    private static bool IsLetter(char c)
    {
        return (('a' <= c && c <= 'z') || ('A' <= c && c <= 'Z'));
    }

    private static bool IsDigit(char c)
    {
        return ('0' <= c && c <= '9');
    }
  }
}
