/*
 * Holds the single sign-on settings and tokens for an AWS IAM Identity Center login, runs its
 * three HTTP exchanges, and adds helper types for log masking, value storage and compressed
 * streams. Settings come in through AccessSetting, LoadFrom or ParseSettingsJson and go out
 * through AccessSetting or BuildSettingsJson. RegisterClient, CreateAccessToken and
 * FetchRoleCredentials each call an HttpClient2 and store fields that the next step reads: first
 * the client id and secret, then the access token, then the role keys. RedactingTransport is an
 * HttpClient2 that masks secret values in log text before passing it to its owner.
 * DecompressingStream and CompressingStream each wrap a CompressionFilterStream, pass themselves
 * to it as its IBufferSink, and take its output through the sink methods into a read buffer or a
 * target stream.
 */
using Asn1Support;
using System;
using System.Security.Cryptography;

namespace CertificateTools {
    internal class SsoProfile {
        /// <summary>
        /// State holds bit values: StateLoaded (1) marks settings copied by LoadFrom, and
        /// StateEnabled (2) marks SSO switched on by a setting. The assignments in this class set
        /// one of these values at a time, and the tests below check single bits.
        /// </summary>
        public const int StateNone = 0;
        public const int StateLoaded = 1;
        public const int StateEnabled = 2;
        public int State = StateNone;
        public int WebServerPort;
        public int WebServerResponseTimeout;
        public bool WebServerSslEnabled;
        public int WebServerCertType = 0;
        /// <summary>
        /// The three expiry times are in the same units as ArrayUtil._Ykc(), which the expiry
        /// checks compare against. A value of 0 means unset and counts as expired.
        /// </summary>
        public long ClientExpiresTime;
        public long AccessTokenExpiresTime;
        public long CredentialsExpireTime;

        /// <summary>
        /// This is true for either bit, so a profile filled by LoadFrom counts even when SSO is not
        /// enabled.
        /// </summary>
        public bool HasAnyState() {
            return State != StateNone;
        }

        public bool IsSsoEnabled() {
            return (State & StateEnabled) != 0;
        }

        public bool IsLoaded() {
            return (State & StateLoaded) != 0;
        }

        /// <summary>
        /// Once SSO is enabled this does nothing, so an explicit SSOEnabled setting is not
        /// overwritten by an entry. Otherwise State is replaced by StateLoaded rather than having a
        /// bit added, and five values plus a fixed grant list are taken over.
        /// </summary>
        public void LoadFrom(SigV4Signer entry) {
            if (IsSsoEnabled()) return;
            State = StateLoaded;
            Region = entry._dwh();
            RegistrationScopes = entry._bdg();
            StartUrl = entry._K7h();
            GrantTypes = "authorization_code,refresh_token";
            AccountId = entry._8Sd();
            RoleName = entry._LFI();
        }

        /// <summary>
        /// These 21 keys must match the branches of AccessSetting. A key accepted here but missing
        /// there reaches the 202 error.
        /// </summary>
        public static bool ContainsSsoKey(PropertyRequest request) {
            string[] keys = { "SSOEnabled", "SSOClientName", "SSORegion", "SSORegistrationScopes", "SSOStartUrl", "SSOOAuthWebServerPort", "SSOOAuthWebServerResponseTimeout", "SSOOAuthWebServerSSLEnabled", "SSOOAuthWebServerCertType", "SSOOAuthWebServerCertStore", "SSOOAuthWebServerCertPassword", "SSOOAuthWebServerCertSubject", "SSOAccountId", "SSORoleName", "SSOClientId", "SSOClientSecret", "SSOClientExpiresTime", "SSOAccessToken", "SSOAccessTokenExpiresTime", "SSORefreshToken", "SSORegistrationSettings" };
            for (int i = 0; i < keys.Length; i++) {
                if (request._iZd(keys[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keys are tested in order, and the first one that request._iZd accepts wins. In that
        /// branch the current value is returned when request._5We() is true. Otherwise the value
        /// read from the request is stored, and the method ends by returning an empty string.
        /// Numbers and flags come back through ToString, so a flag reads as "True" or "False".
        /// </summary>
        public string AccessSetting(PropertyRequest request) {
            if (request._iZd("SSOEnabled")) {
                if (request._5We())
                    return (IsSsoEnabled()).ToString() ?? "";
                // Writing SSOEnabled stores StateEnabled or StateNone, and either one also drops a
                // StateLoaded bit left by LoadFrom.
                State = request._lqH() ? StateEnabled : StateNone;
            } else if (request._iZd("SSOClientName")) {
                if (request._5We())
                    return ClientName;
                ClientName = request._wic();
            } else if (request._iZd("SSORegion")) {
                if (request._5We())
                    return Region;
                Region = request._wic();
            } else if (request._iZd("SSORegistrationScopes")) {
                if (request._5We())
                    return RegistrationScopes;
                RegistrationScopes = request._wic();
            } else if (request._iZd("SSOStartUrl")) {
                if (request._5We())
                    return StartUrl;
                StartUrl = request._wic();
            } else if (request._iZd("SSOOAuthWebServerPort")) {
                if (request._5We())
                    return WebServerPort.ToString() ?? "";
                WebServerPort = request._oSg();
            } else if (request._iZd("SSOOAuthWebServerResponseTimeout")) {
                if (request._5We())
                    return WebServerResponseTimeout.ToString() ?? "";
                WebServerResponseTimeout = request._oSg();
            } else if (request._iZd("SSOOAuthWebServerSSLEnabled")) {
                if (request._5We())
                    return WebServerSslEnabled.ToString() ?? "";
                WebServerSslEnabled = request._lqH();
            } else if (request._iZd("SSOOAuthWebServerCertType")) {
                if (request._5We())
                    return WebServerCertType.ToString() ?? "";
                WebServerCertType = request._oSg();
            } else if (request._iZd("SSOOAuthWebServerCertStore")) {
                if (request._5We())
                    return WebServerCertStore;
                WebServerCertStore = request._wic();
            } else if (request._iZd("SSOOAuthWebServerCertPassword")) {
                if (request._5We())
                    return WebServerCertPassword;
                WebServerCertPassword = request._wic();
            } else if (request._iZd("SSOOAuthWebServerCertSubject")) {
                if (request._5We())
                    return WebServerCertSubject;
                WebServerCertSubject = request._wic();
            } else if (request._iZd("SSOAccountId")) {
                if (request._5We())
                    return AccountId;
                AccountId = request._wic();
            } else if (request._iZd("SSORoleName")) {
                if (request._5We())
                    return RoleName;
                RoleName = request._wic();
            } else if (request._iZd("SSOClientId")) {
                if (request._5We())
                    return ClientId;
                ClientId = request._wic();
            } else if (request._iZd("SSOClientSecret")) {
                if (request._5We())
                    return ClientSecret;
                ClientSecret = request._wic();
            } else if (request._iZd("SSOClientExpiresTime")) {
                if (request._5We())
                    return ClientExpiresTime.ToString() ?? "";
                ClientExpiresTime = request._aBd();
            } else if (request._iZd("SSOAccessToken")) {
                if (request._5We())
                    return AccessToken;
                AccessToken = request._wic();
            } else if (request._iZd("SSOAccessTokenExpiresTime")) {
                if (request._5We())
                    return AccessTokenExpiresTime.ToString() ?? "";
                AccessTokenExpiresTime = request._aBd();
            } else if (request._iZd("SSORefreshToken")) {
                if (request._5We())
                    return RefreshToken;
                RefreshToken = request._wic();
            } else if (request._iZd("SSORegistrationSettings")) {
                // SSORegistrationSettings handles the other twenty values at once as a JSON
                // object. Writing it goes through ParseSettingsJson, so a value for which
                // StringUtil._jEb holds resets every setting and token.
                if (request._5We())
                    return BuildSettingsJson();
                ParseSettingsJson(request._wic());
            } else {
                // Any other key raises NativeException 202, and the message carries the text from
                // request._Twd().
                throw new NativeException(202, "Unknown SSO config: " + request._Twd());
            }
            return "";
        }

        /// <summary>
        /// When StringUtil._jEb(json) holds, nothing is parsed and ResetToDefaults runs. Otherwise
        /// only the direct children of the /json node are visited. Unknown names are skipped, and
        /// settings absent from the JSON keep their current values rather than being reset.
        /// </summary>
        public void ParseSettingsJson(string json) {
            if (StringUtil._jEb(json)) {
                ResetToDefaults();
                return;
            }
            // Every parser in this file uses the same setup order: configure, load the text, run,
            // then select the node whose children are walked.
            JsonEngine reader = new JsonEngine(null, new object());
            reader._gtj(true);
            reader._vDA(3);
            reader._08H(json);
            reader._uhi();
            reader._6Hg("/json");
            for (PathNode node = reader._brineLin().GetFirstChild(); node != null; node = node.GetNextSibling()) {
                string name = node.GetName();
                string value = node.GetPathName();
                // SSO is enabled only when the value matches "true" under StringUtil._8pC. Any
                // other text sets StateNone, which also clears StateLoaded.
                if (StringUtil._8pC(name, "SSOEnabled"))
                    State = StringUtil._8pC(value, "true") ? StateEnabled : StateNone;
                else if (StringUtil._8pC(name, "SSOClientName"))
                    ClientName = value;
                else if (StringUtil._8pC(name, "SSORegion"))
                    Region = value;
                else if (StringUtil._8pC(name, "SSORegistrationScopes"))
                    RegistrationScopes = value;
                else if (StringUtil._8pC(name, "SSOStartUrl"))
                    StartUrl = value;
                else if (StringUtil._8pC(name, "SSOOAuthWebServerPort"))
                    WebServerPort = (int)StringUtil._aSf(value);
                else if (StringUtil._8pC(name, "SSOOAuthWebServerResponseTimeout"))
                    WebServerResponseTimeout = (int)StringUtil._aSf(value);
                else if (StringUtil._8pC(name, "SSOOAuthWebServerSSLEnabled"))
                    WebServerSslEnabled = StringUtil._8pC(value, "true");
                else if (StringUtil._8pC(name, "SSOOAuthWebServerCertType"))
                    WebServerCertType = (int)StringUtil._aSf(value);
                else if (StringUtil._8pC(name, "SSOOAuthWebServerCertStore"))
                    WebServerCertStore = value;
                else if (StringUtil._8pC(name, "SSOOAuthWebServerCertPassword"))
                    WebServerCertPassword = value;
                else if (StringUtil._8pC(name, "SSOOAuthWebServerCertSubject"))
                    WebServerCertSubject = value;
                else if (StringUtil._8pC(name, "SSOAccountId"))
                    AccountId = value;
                else if (StringUtil._8pC(name, "SSORoleName"))
                    RoleName = value;
                else if (StringUtil._8pC(name, "SSOClientId"))
                    ClientId = value;
                else if (StringUtil._8pC(name, "SSOClientSecret"))
                    ClientSecret = value;
                else if (StringUtil._8pC(name, "SSOClientExpiresTime"))
                    ClientExpiresTime = StringUtil._aSf(value);
                else if (StringUtil._8pC(name, "SSOAccessToken"))
                    AccessToken = value;
                else if (StringUtil._8pC(name, "SSOAccessTokenExpiresTime"))
                    AccessTokenExpiresTime = StringUtil._aSf(value);
                else if (StringUtil._8pC(name, "SSORefreshToken"))
                    RefreshToken = value;
            }
        }

        /// <summary>
        /// Writes the same twenty members that ParseSettingsJson reads, including ClientSecret,
        /// AccessToken and RefreshToken as they stand. GrantTypes, RedirectUri, AuthorizationCode,
        /// CodeVerifier and the role credentials are left out, so they do not survive a save and
        /// load through SSORegistrationSettings. The third argument follows the value's kind: 2 for
        /// text, 3 for numbers and 4 for flags.
        /// </summary>
        public string BuildSettingsJson() {
            JsonEngine writer = new JsonEngine(null, new object());
            writer._WbH();
            writer._dOh("SSOEnabled", (IsSsoEnabled()).ToString() ?? "", 4);
            writer._dOh("SSOClientName", ClientName, 2);
            writer._dOh("SSORegion", Region, 2);
            writer._dOh("SSORegistrationScopes", RegistrationScopes, 2);
            writer._dOh("SSOStartUrl", StartUrl, 2);
            writer._dOh("SSOOAuthWebServerPort", WebServerPort.ToString() ?? "", 3);
            writer._dOh("SSOOAuthWebServerResponseTimeout", WebServerResponseTimeout.ToString() ?? "", 3);
            writer._dOh("SSOOAuthWebServerSSLEnabled", WebServerSslEnabled.ToString() ?? "", 4);
            writer._dOh("SSOOAuthWebServerCertType", WebServerCertType.ToString() ?? "", 3);
            writer._dOh("SSOOAuthWebServerCertStore", WebServerCertStore, 2);
            writer._dOh("SSOOAuthWebServerCertPassword", WebServerCertPassword, 2);
            writer._dOh("SSOOAuthWebServerCertSubject", WebServerCertSubject, 2);
            writer._dOh("SSOAccountId", AccountId, 2);
            writer._dOh("SSORoleName", RoleName, 2);
            writer._dOh("SSOClientId", ClientId, 2);
            writer._dOh("SSOClientSecret", ClientSecret, 2);
            writer._dOh("SSOClientExpiresTime", ClientExpiresTime.ToString() ?? "", 3);
            writer._dOh("SSOAccessToken", AccessToken, 2);
            writer._dOh("SSOAccessTokenExpiresTime", AccessTokenExpiresTime.ToString() ?? "", 3);
            writer._dOh("SSORefreshToken", RefreshToken, 2);
            writer._pqh();
            return writer._f9C();
        }

        /// <summary>
        /// Copies every field, settings and tokens alike. CopyTokensFrom copies only the token
        /// group and leaves State and the settings alone.
        /// </summary>
        public void CopyFrom(SsoProfile other) {
            State = other.State;
            ClientName = other.ClientName;
            Region = other.Region;
            RegistrationScopes = other.RegistrationScopes;
            StartUrl = other.StartUrl;
            GrantTypes = other.GrantTypes;
            WebServerPort = other.WebServerPort;
            WebServerResponseTimeout = other.WebServerResponseTimeout;
            WebServerSslEnabled = other.WebServerSslEnabled;
            WebServerCertType = other.WebServerCertType;
            WebServerCertStore = other.WebServerCertStore;
            WebServerCertPassword = other.WebServerCertPassword;
            WebServerCertSubject = other.WebServerCertSubject;
            AccountId = other.AccountId;
            RoleName = other.RoleName;
            ClientId = other.ClientId;
            ClientSecret = other.ClientSecret;
            ClientExpiresTime = other.ClientExpiresTime;
            RedirectUri = other.RedirectUri;
            AuthorizationCode = other.AuthorizationCode;
            CodeVerifier = other.CodeVerifier;
            AccessToken = other.AccessToken;
            AccessTokenExpiresTime = other.AccessTokenExpiresTime;
            RefreshToken = other.RefreshToken;
            AccessKeyId = other.AccessKeyId;
            SecretAccessKey = other.SecretAccessKey;
            SessionToken = other.SessionToken;
            CredentialsExpireTime = other.CredentialsExpireTime;
        }

        /// <summary>
        /// These values must match the field initializers, or a reset profile will not equal a new
        /// one under IsSameAs.
        /// </summary>
        public void ResetToDefaults() {
            State = StateNone;
            ClientName = "My Cloud App";
            Region = "us-east-1";
            RegistrationScopes = "sso:account:access";
            StartUrl = "";
            GrantTypes = "authorization_code,refresh_token";
            WebServerPort = 0;
            WebServerResponseTimeout = 0;
            WebServerSslEnabled = false;
            WebServerCertType = 0;
            WebServerCertStore = "";
            WebServerCertPassword = "";
            WebServerCertSubject = "";
            AccountId = "";
            RoleName = "";
            ResetTokens();
        }

        /// <summary>
        /// Compares State and configuration only. Tokens, expiry times, RedirectUri, the code
        /// fields and the role credentials are ignored, so two profiles with different tokens still
        /// compare equal. Equals is called on this profile's strings, so they must not be null.
        /// </summary>
        public bool IsSameAs(SsoProfile other) {
            return State == other.State && ClientName.Equals(other.ClientName) && Region.Equals(other.Region) && RegistrationScopes.Equals(other.RegistrationScopes) && StartUrl.Equals(other.StartUrl) && GrantTypes.Equals(other.GrantTypes) && WebServerPort == other.WebServerPort && WebServerResponseTimeout == other.WebServerResponseTimeout && WebServerSslEnabled == other.WebServerSslEnabled && WebServerCertType == other.WebServerCertType && WebServerCertStore.Equals(other.WebServerCertStore) && WebServerCertPassword.Equals(other.WebServerCertPassword) && WebServerCertSubject.Equals(other.WebServerCertSubject) && AccountId.Equals(other.AccountId) && RoleName.Equals(other.RoleName);
        }

        /// <summary>
        /// Clears everything the three HTTP steps produce, plus RedirectUri, AuthorizationCode and
        /// CodeVerifier. The times return to 0, so both expiry checks then report expired.
        /// </summary>
        public void ResetTokens() {
            ClientId = "";
            ClientSecret = "";
            ClientExpiresTime = 0;
            RedirectUri = "";
            AuthorizationCode = "";
            CodeVerifier = "";
            AccessToken = "";
            AccessTokenExpiresTime = 0;
            RefreshToken = "";
            AccessKeyId = "";
            SecretAccessKey = "";
            SessionToken = "";
            CredentialsExpireTime = 0;
        }

        public void CopyTokensFrom(SsoProfile other) {
            ClientId = other.ClientId;
            ClientSecret = other.ClientSecret;
            ClientExpiresTime = other.ClientExpiresTime;
            RedirectUri = other.RedirectUri;
            AuthorizationCode = other.AuthorizationCode;
            CodeVerifier = other.CodeVerifier;
            AccessToken = other.AccessToken;
            AccessTokenExpiresTime = other.AccessTokenExpiresTime;
            RefreshToken = other.RefreshToken;
            AccessKeyId = other.AccessKeyId;
            SecretAccessKey = other.SecretAccessKey;
            SessionToken = other.SessionToken;
            CredentialsExpireTime = other.CredentialsExpireTime;
        }

        /// <summary>
        /// A time of 0 is treated as expired before any comparison. Otherwise the client counts as
        /// expired once ArrayUtil._Ykc() reaches the stored time. For example, 500 against a
        /// current 500 is expired, because 500 &gt; 500 is false.
        /// </summary>
        public bool IsClientExpired() {
            return ClientExpiresTime == 0 || !(ClientExpiresTime > ArrayUtil._Ykc());
        }

        public bool IsAccessTokenExpired() {
            return AccessTokenExpiresTime == 0 || !(AccessTokenExpiresTime > ArrayUtil._Ykc());
        }

        /// <summary>
        /// The new entry is returned only when StringUtil._jEb does not hold for its _kaG() value;
        /// otherwise the result is null.
        /// </summary>
        public static SigV4Signer CreateEntryIfValid(string name, string value) {
            SigV4Signer entry = new SigV4Signer(new object());
            entry._geb(name, value);
            if (!StringUtil._jEb(entry._kaG())) {
                return entry;
            }
            return null;
        }

        /// <summary>
        /// RedirectUri is sent as the only redirect URI, so it needs to be set before this call. A
        /// response missing the fields leaves ClientId empty and ClientExpiresTime at 0, which
        /// IsClientExpired treats as expired.
        /// </summary>
        public void RegisterClient(HttpClient2 http) {
            string[] result = RegisterOidcClient(Region, ClientName, StartUrl, RedirectUri, RegistrationScopes, http);
            ClientId = result[0];
            ClientSecret = result[1];
            ClientExpiresTime = StringUtil._aSf(result[2]);
        }

        /// <summary>
        /// Builds the registration object, posts it, and reads clientId, clientSecret and
        /// clientSecretExpiresAt from the top level of the response. The scopes string goes in as a
        /// single array element, so "sso:account:access" is sent as ["sso:account:access"] and is
        /// not split. The grant types are fixed here and do not come from the GrantTypes field.
        /// </summary>
        public static string[] RegisterOidcClient(string region, string clientName, string issuerUrl, string redirectUri, string scopes, HttpClient2 http) {
            TextBuffer url = new TextBuffer();
            url._FWh("https://oidc.%s.amazonaws.com/client/register", new object[1] { region });
            JsonEngine json = new JsonEngine(null, new object());
            json._WbH();
            json._dOh("clientName", clientName, 2);
            json._dOh("clientType", "public", 2);
            json._dOh("issuerUrl", issuerUrl, 2);
            json._E6d("redirectUris");
            json._C0b();
            json._URd(redirectUri, 2);
            json._hwB();
            json._E6d("grantTypes");
            json._C0b();
            json._URd("authorization_code", 2);
            json._URd("refresh_token", 2);
            json._hwB();
            json._E6d("scopes");
            json._C0b();
            json._URd(scopes, 2);
            json._hwB();
            json._pqh();
            http.SetContentType("application/json");
            http.SetPostData(StringUtil._sWE(json._f9C()));
            http.Post(url._qsj());
            json = new JsonEngine(null, new object());
            json._gtj(true);
            json._vDA(3);
            json._08H(StringUtil._JH(http.GetResponseBody()));
            json._uhi();
            json._6Hg("/json");
            // The defaults "", "" and "0" stay for any member the response omits.
            // clientSecretExpiresAt is multiplied by 1000 before it is stored, so 100 becomes
            // "100000".
            string[] result = { "", "", "0" };
            for (PathNode node = json._brineLin().GetFirstChild(); node != null; node = node.GetNextSibling()) {
                string name = node.GetName();
                if (name.Equals("clientId"))
                    result[0] = node.GetPathName();
                else if (name.Equals("clientSecret"))
                    result[1] = node.GetPathName();
                else if (name.Equals("clientSecretExpiresAt"))
                    result[2] = (StringUtil._aSf(node.GetPathName()) * 1000).ToString() ?? "";
            }
            return result;
        }

        /// <summary>
        /// The code and verifier are cleared after the exchange. A later call takes the refresh
        /// branch only if this response returned a refresh token. If it did not, RefreshToken
        /// becomes empty and the next call posts the now-empty code.
        /// </summary>
        public void CreateAccessToken(HttpClient2 http) {
            string[] result = RequestToken(Region, ClientId, ClientSecret, RefreshToken, AuthorizationCode, CodeVerifier, RedirectUri, http);
            AccessToken = result[0];
            RefreshToken = result[1];
            AccessTokenExpiresTime = StringUtil._aSf(result[2]);
            AuthorizationCode = "";
            CodeVerifier = "";
        }

        /// <summary>
        /// A non-empty refresh token selects the refresh_token grant, and the code, verifier and
        /// redirect arguments are not sent. An empty one selects authorization_code and sends those
        /// three instead.
        /// </summary>
        public static string[] RequestToken(string region, string clientId, string clientSecret, string refreshToken, string code, string codeVerifier, string redirectUri, HttpClient2 http) {
            TextBuffer url = new TextBuffer();
            url._FWh("https://oidc.%s.amazonaws.com/token", new object[1] { region });
            JsonEngine json = new JsonEngine(null, new object());
            json._WbH();
            json._dOh("clientId", clientId, 2);
            json._dOh("clientSecret", clientSecret, 2);
            if (refreshToken.Length > 0) {
                json._dOh("refreshToken", refreshToken, 2);
                json._dOh("grantType", "refresh_token", 2);
            } else {
                json._dOh("code", code, 2);
                json._dOh("codeVerifier", codeVerifier, 2);
                json._dOh("grantType", "authorization_code", 2);
                json._dOh("redirectUri", redirectUri, 2);
            }
            json._pqh();
            http.SetContentType("application/json");
            http.SetPostData(StringUtil._sWE(json._f9C()));
            // A NativeException from Post is rethrown unless the status line's code is "400". A
            // 400 response falls through so its body is parsed, and an error_description member
            // there becomes NativeException 600 carrying its text. A 400 body without that member
            // returns the defaults.
            try {
                http.Post(url._qsj());
            } catch (NativeException ex) {
                if (!HttpClient2.ParseStatusCode(http.GetStatusLine()).Equals("400"))
                    throw ex;
            }
            json = new JsonEngine(null, new object());
            json._gtj(true);
            json._vDA(3);
            json._08H(StringUtil._JH(http.GetResponseBody()));
            json._uhi();
            json._6Hg("/json");
            string[] result = { "", "", "0" };
            for (PathNode node = json._brineLin().GetFirstChild(); node != null; node = node.GetNextSibling()) {
                string name = node.GetName();
                if (name.Equals("accessToken"))
                    result[0] = node.GetPathName();
                else if (name.Equals("refreshToken"))
                    result[1] = node.GetPathName();
                else if (name.Equals("expiresIn"))
                    result[2] = (ArrayUtil._Ykc() + StringUtil._aSf(node.GetPathName()) * 1000).ToString() ?? "";
                else if (name.Equals("error_description"))
                    throw new NativeException(600, "CreateToken failed: " + node.GetPathName());
            }
            return result;
        }

        /// <summary>
        /// Needs AccessToken from CreateAccessToken and AccountId and RoleName from the settings;
        /// an expired token is not checked here.
        /// </summary>
        public void FetchRoleCredentials(HttpClient2 http) {
            string[] result = RequestRoleCredentials(Region, AccountId, RoleName, AccessToken, http);
            AccessKeyId = result[0];
            SecretAccessKey = result[1];
            SessionToken = result[2];
            CredentialsExpireTime = StringUtil._aSf(result[3]);
        }

        /// <summary>
        /// The access token travels in the x-amz-sso_bearer_token header, and the members are read
        /// from the roleCredentials object rather than the top level. accountId goes into the query
        /// as given, while roleName passes through StringUtil._rmB first. The expiration is stored
        /// as converted, without the factor of 1000 used for the client and token expiries.
        /// </summary>
        public string[] RequestRoleCredentials(string region, string accountId, string roleName, string accessToken, HttpClient2 http) {
            TextBuffer url = new TextBuffer();
            url._FWh("https://portal.sso.%s.amazonaws.com/federation/credentials?account_id=%s&role_name=%s", new object[3] { region, accountId, StringUtil._rmB(roleName) });
            http.SetOtherHeaders("x-amz-sso_bearer_token: " + accessToken);
            http.Get(url._qsj());
            JsonEngine json = new JsonEngine(null, new object());
            json._gtj(true);
            json._vDA(3);
            json._08H(StringUtil._JH(http.GetResponseBody()));
            json._uhi();
            json._6Hg("/json/roleCredentials");
            string[] result = { "", "", "", "0" };
            for (PathNode node = json._brineLin().GetFirstChild(); node != null; node = node.GetNextSibling()) {
                string name = node.GetName();
                if (name.Equals("accessKeyId"))
                    result[0] = node.GetPathName();
                else if (name.Equals("secretAccessKey"))
                    result[1] = node.GetPathName();
                else if (name.Equals("sessionToken"))
                    result[2] = node.GetPathName();
                else if (name.Equals("expiration"))
                    result[3] = (StringUtil._aSf(node.GetPathName())).ToString() ?? "";
            }
            return result;
        }

        /// <summary>
        /// Accepts only ASCII letters, digits and '-', so "my-app-1" passes and "my_app" fails.
        /// Text for which StringUtil._jEb holds is rejected.
        /// </summary>
        public static bool IsAlphanumericOrDash(string text) {
            if (StringUtil._jEb(text))
                return false;
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                if (!IsLetter(c) && !IsDigit(c) && c != '-')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Requires exactly twelve ASCII digits. "123456789012" passes, while the eleven-digit
        /// "12345678901" and "12345678901a" fail.
        /// </summary>
        public static bool IsValidAccountId(string text) {
            if (StringUtil._jEb(text) || text.Length != 12)
                return false;
            for (int i = 0; i < text.Length; i++) {
                if (!IsDigit(text[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Allows up to 64 characters from ASCII letters, digits and the seven characters +=,.@-_.
        /// "Admin_Role" passes, "Admin Role" fails on the space, and a 65-character name fails on
        /// length.
        /// </summary>
        public static bool IsValidRoleName(string text) {
            if (StringUtil._jEb(text))
                return false;
            if (text.Length > 64)
                return false;
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                if (!IsLetter(c) && !IsDigit(c) && "+=,.@-_".IndexOf(c) < 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only ASCII ranges count, so accented or other non-ASCII letters fail every validator
        /// above.
        /// </summary>
        private static bool IsLetter(char c) {
            return 'a' <= c && c <= 'z' || 'A' <= c && !(c > 'Z');
        }

        private static bool IsDigit(char c) {
            return '0' <= c && !(c > '9');
        }

        /// <summary>
        /// These initial values must stay in step with ResetToDefaults and ResetTokens, which
        /// restore the same values.
        /// </summary>
        public string ClientName = "My Cloud App";
        public string Region = "us-east-1";
        public string RegistrationScopes = "sso:account:access";
        public string StartUrl = "";
        public string GrantTypes = "authorization_code,refresh_token";

        public string WebServerCertStore = "";
        public string WebServerCertPassword = "";
        public string WebServerCertSubject = "";

        public string AccountId = "";
        public string RoleName = "";

        /// <summary>
        /// ClientId through SessionToken form the token group, which ResetTokens clears and
        /// CopyTokensFrom copies. IsSameAs and the settings JSON handle them differently.
        /// </summary>
        public string ClientId = "";
        public string ClientSecret = "";
        public string RedirectUri = "";
        public string AuthorizationCode = "";
        public string CodeVerifier = "";

        public string AccessToken = "";
        public string RefreshToken = "";

        public string AccessKeyId = "";
        public string SecretAccessKey = "";
        public string SessionToken = "";
    }

    /// <summary>
    /// Masks secret values in request text and log messages, then forwards each message to the
    /// owner with "SSO" prefixed to its source.
    /// </summary>
    internal class RedactingTransport : HttpClient2 {
        private NavigatorBase owner;
        private string valueToRedact = "";

        /// <summary>
        /// The owner's log level is taken over, and owner._Gge() is passed to _r8g. With a null
        /// owner the base settings stay and OnLog drops every message after masking.
        /// </summary>
        public RedactingTransport(NavigatorBase navigator) : base(null, new object()) {
            owner = navigator;
            if (owner != null) {
                SetLogLevel(owner._mqD());
                _r8g(owner._Gge());
            }
        }

        /// <summary>
        /// The empty default turns ApplyAuthorizationMask into a pass-through.
        /// </summary>
        public void SetValueToRedact(string value) {
            valueToRedact = value;
        }

        /// <summary>
        /// Every occurrence of the set value is replaced by _mfF, but only while _Gge() holds.
        /// </summary>
        protected internal override string ApplyAuthorizationMask(string text) {
            if (valueToRedact.Length > 0 && _Gge()) {
                return text.Replace(valueToRedact, _mfF);
            }
            return text;
        }

        /// <summary>
        /// Masking runs only while _Gge() holds, but forwarding to the owner happens either way.
        /// </summary>
        public override void OnLog(int level, string message, string source) {
            if (_Gge()) {
                // Matching is ordinal and case-sensitive, which is why both spellings of the two
                // credential names are listed. Every occurrence of each key in a message is
                // masked.
                string[] keys = { "clientSecret", "accessToken", "refreshToken", "secretAccessKey", "sessionToken", "SecretAccessKey", "SessionToken" };
                for (int i = 0; i < keys.Length; i++) {
                    // The JSON form "key": is checked first. When it is present, the XML form
                    // <key> of the same key is not processed for that message.
                    if (message.Contains("\"" + keys[i] + "\":")) {
                        string marker = "\"" + keys[i] + "\":";
                        int markerPos = message.IndexOf(marker, StringComparison.Ordinal);
                        while (markerPos >= 0) {
                            // next starts just past the marker, so the search still moves forward
                            // when no quoted value follows.
                            int next = markerPos + marker.Length;
                            // The value is taken as the text between the first quote after the
                            // marker and the next quote after that.
                            int valueStart = message.IndexOf("\"", markerPos + marker.Length, StringComparison.Ordinal);
                            if (valueStart >= 0) {
                                int valueEnd = message.IndexOf("\"", valueStart + 1, StringComparison.Ordinal);
                                if (valueEnd >= 0) {
                                    message = StringUtil._kUA(message, 0, valueStart) + _mfF + StringUtil._Oob(message, valueEnd);
                                    // The search resumes after the inserted mask, so the mask text
                                    // itself is never scanned again.
                                    next = valueStart + _mfF.Length;
                                }
                            }
                            markerPos = message.IndexOf(marker, next, StringComparison.Ordinal);
                        }
                    } else if (message.Contains("<" + keys[i] + ">")) {
                        string tag = "<" + keys[i] + ">";
                        int tagPos = message.IndexOf(tag, StringComparison.Ordinal);
                        while (tagPos >= 0) {
                            // The content runs from just after the opening tag up to the closing
                            // tag. When no closing tag is found, the search moves past this tag
                            // and leaves the message unchanged.
                            int contentStart = tagPos + tag.Length;
                            int next = contentStart;
                            int closePos = message.IndexOf("</" + keys[i] + ">", contentStart + 1, StringComparison.Ordinal);
                            if (closePos >= 0) {
                                message = StringUtil._kUA(message, 0, contentStart) + _mfF + StringUtil._Oob(message, closePos);
                                next = contentStart + _mfF.Length;
                            }
                            tagPos = message.IndexOf(tag, next, StringComparison.Ordinal);
                        }
                    }
                }
            }
            if (owner != null) {
                owner._grA(level, message, "SSO" + source);
            }
        }
    }

    /// <summary>
    /// Holds five text slots. The four-argument constructor fills only the first four, so the fifth
    /// keeps whatever a new TextBuffer starts with.
    /// </summary>
    internal class ValueHolder : ICloneable {
        private TextBuffer firstValue = new TextBuffer();
        private TextBuffer secondValue = new TextBuffer();
        private TextBuffer thirdValue = new TextBuffer();
        private TextBuffer fourthValue = new TextBuffer();
        private TextBuffer fifthValue = new TextBuffer();

        public ValueHolder() {
        }

        public ValueHolder(string first, string second, string third, string fourth) {
            firstValue._aQj(first);
            secondValue._aQj(second);
            thirdValue._aQj(third);
            fourthValue._aQj(fourth);
        }

        public string GetFirstValue() {
            return firstValue._qsj();
        }

        public void SetFirstValue(string value) {
            firstValue._aQj(value);
        }

        public string GetSecondValue() {
            return secondValue._qsj();
        }

        public void SetSecondValue(string value) {
            secondValue._aQj(value);
        }

        public string GetThirdValue() {
            return thirdValue._qsj();
        }

        public void SetThirdValue(string value) {
            thirdValue._aQj(value);
        }

        public string GetFourthValue() {
            return fourthValue._qsj();
        }

        public void SetFourthValue(string value) {
            fourthValue._aQj(value);
        }

        public string GetFifthValue() {
            return fifthValue._qsj();
        }

        public void SetFifthValue(string value) {
            fifthValue._aQj(value);
        }

        /// <summary>
        /// Each slot of the clone gets its own TextBuffer holding a copy of the original's value.
        /// </summary>
        public object Clone() {
            // MemberwiseClone alone would leave both objects sharing the five buffers, so a Set
            // call on the clone would change the original as well.
            ValueHolder copy = (ValueHolder)base.MemberwiseClone();
            copy.firstValue = new TextBuffer();
            copy.firstValue._aQj(GetFirstValue());
            copy.secondValue = new TextBuffer();
            copy.secondValue._aQj(GetSecondValue());
            copy.thirdValue = new TextBuffer();
            copy.thirdValue._aQj(GetThirdValue());
            copy.fourthValue = new TextBuffer();
            copy.fourthValue._aQj(GetFourthValue());
            copy.fifthValue = new TextBuffer();
            copy.fifthValue._aQj(GetFifthValue());
            return copy;
        }
    }

    /// <summary>
    /// Serves reads from a buffer whose fill point bufferEnd grows only in AppendRaw. FillBuffer
    /// feeds 65536-byte chunks of the source to the filter until something has arrived through
    /// AppendRaw or the source is exhausted.
    /// </summary>
    internal class DecompressingStream : ByteStream, IBufferSink {
        private ByteStream source;
        private CompressionFilterStream filter;
        private int bufferEnd = 0;
        private int readPosition = 0;
        private bool finished = false;
        /// <summary>
        /// The buffer is five times the read chunk. Whatever reaches AppendRaw during one
        /// FillBuffer must fit in it, because FillBuffer resets bufferEnd to 0 first.
        /// </summary>
        private byte[] buffer = new byte[327680];
        private byte[] singleByte = new byte[1];

        public DecompressingStream(ByteStream input, int mode) {
            source = input;
            filter = new CompressionFilterStream(this, new object());
            filter.SetMode(mode);
        }

        /// <summary>
        /// Returns -1 only when a refill adds nothing. Otherwise it returns up to count bytes from
        /// what is already buffered, without refilling mid-call. For example, with 10 bytes
        /// buffered, a request for 25 returns 10.
        /// </summary>
        public override int ReadRange(byte[] target, int offset, int count) {
            if (Available() == 0) {
                FillBuffer();
                if (Available() == 0)
                    return -1;
            }
            if (count <= Available()) {
                ArrayUtil._V1e(buffer, readPosition, target, offset, count);
                readPosition += count;
                return count;
            } else {
                int available = Available();
                ArrayUtil._V1e(buffer, readPosition, target, offset, available);
                readPosition += available;
                return available;
            }
        }

        public override int ReadInto(byte[] target) {
            return ReadRange(target, 0, target.Length);
        }

        public override int ReadByte() {
            int read = ReadRange(singleByte, 0, 1);
            // A read byte is masked to 0 through 255, so -1 is left to mean end of stream.
            return read < 0 ? read : singleByte[0] & 0xff;
        }

        private int Available() {
            return bufferEnd - readPosition;
        }

        public override void Close() {
            source.Close();
        }

        private void FillBuffer() {
            byte[] chunk = new byte[65536];
            // Resetting both positions is safe because FillBuffer runs only when every buffered
            // byte has been read.
            bufferEnd = readPosition = 0;
            while (Available() == 0) {
                // A read of 0 or less counts as the end of the source. The first time, the filter
                // gets null input and FinishEncoding(true). Later calls return at once with
                // nothing buffered, which ReadRange reports as -1.
                int read = source.ReadInto(chunk);
                if (read > 0) {
                    filter.SetPendingInput(StringUtil._cQj(chunk, 0, read));
                    // Each chunk is passed with FinishEncoding(false). If nothing reaches
                    // AppendRaw, the loop reads another chunk.
                    filter.FinishEncoding(false);
                } else {
                    if (finished)
                        return;
                    filter.SetPendingInput(null);
                    filter.FinishEncoding(true);
                    finished = true;
                    return;
                }
            }
        }

        public void AppendRaw(byte[] data) {
            ArrayUtil._V1e(data, 0, buffer, bufferEnd, data.Length);
            bufferEnd += data.Length;
        }

        public void AppendEncoded(byte[] data) {
        }

        public void SetError(int code, string message) {
        }
    }

    /// <summary>
    /// Collects writes in a 65536-byte buffer and hands each full buffer, plus the remainder on
    /// Flush, to the filter. Output that reaches AppendEncoded is written straight to the target.
    /// </summary>
    internal class CompressingStream : ByteStream, IBufferSink {
        private ByteStream target;
        private CompressionFilterStream filter;
        private int count = 0;
        private byte[] buffer = new byte[65536];

        public CompressingStream(ByteStream output, int mode) {
            target = output;
            filter = new CompressionFilterStream(this, new object());
            filter.SetMode(mode);
        }

        public override void WriteByte(int value) {
            // A full buffer is passed on only when another byte arrives or Flush runs, not at the
            // moment it fills.
            if (count >= buffer.Length) {
                FlushBuffer();
            }
            buffer[count++] = (byte)value;
        }

        public override void WriteBytes(byte[] data) {
            WriteRange(data, 0, data.Length);
        }

        /// <summary>
        /// Copies in pieces that fit the free space. For example, with count at 65000, a 2000-byte
        /// write copies 536 bytes, flushes, then copies the remaining 1464.
        /// </summary>
        public override void WriteRange(byte[] data, int offset, int length) {
            int written = 0;
            while (written < length) {
                if (count >= buffer.Length)
                    FlushBuffer();
                int chunk = Math.Min(buffer.Length - count, length - written);
                ArrayUtil._V1e(data, offset, buffer, count, chunk);
                count += chunk;
                offset += chunk;
                written += chunk;
            }
        }

        /// <summary>
        /// Passes the first count bytes to the filter and resets count. This also runs with count
        /// 0, which passes empty input.
        /// </summary>
        private void FlushBuffer() {
            filter.SetPendingInput(StringUtil._cQj(buffer, 0, count));
            filter.FinishDecoding();
            count = 0;
        }

        /// <summary>
        /// Buffered bytes go through the filter before the target is flushed, so the target
        /// receives their output first.
        /// </summary>
        public override void Flush() {
            FlushBuffer();
            target.Flush();
        }

        public override void Close() {
            // The target is always closed, even when Flush fails.
            try {
                Flush();
            } finally {
                target.Close();
            }
        }

        public void AppendRaw(byte[] data) {
        }

        public void AppendEncoded(byte[] data) {
            target.WriteRange(data, 0, data.Length);
        }

        public void SetError(int code, string message) {
        }
    }
}
