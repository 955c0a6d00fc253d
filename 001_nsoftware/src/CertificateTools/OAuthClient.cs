/*
 * Implements an OAuth 2.0 client on top of the inherited HTTP client: it builds authorization
 * URLs, sends the user through a browser to an embedded local web server, and posts form-encoded
 * token requests whose JSON replies fill in the access token, refresh token, expiry and token
 * type. AcquireToken picks a path from grantType and authFlow, or it refreshes when a refresh
 * token is already held. The paths are embedded-server code, caller-supplied code, implicit,
 * password, client credentials, device, signed JWT assertion and admin consent. GetOAuthToken
 * wraps AcquireToken with an in-memory token cache and an optional token file guarded by a lock
 * file. HandleRedirect parses the browser's redirect, fills the shared parameters list and state,
 * and answers with a result page. Log output passes through secret masking, and connection events
 * are forwarded to an optional listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
#pragma warning disable CS1591
#pragma warning disable CS0169
#pragma warning disable CS0108
namespace CertificateTools{
  /// <summary>
  /// Extends HttpClient2, so token requests reuse the base request state: URL, post data, content
  /// type, credentials and authorization header. Several methods set that state for one request and
  /// clear or restore it afterwards, so later requests don't inherit it.
  /// </summary>
  internal class OAuthClient : HttpClient2{
    #region Variables
    /// <summary>
    /// Error codes placed in NativeException by this class. Code 813 is not used, and timeouts
    /// while waiting for the browser use code 201 rather than a constant here.
    /// </summary>
    public const int ErrorNoAccessToken = 801;
    public const int ErrorNoServerAuthUrl = 802;
    public const int ErrorNoClientId = 803;
    public const int ErrorInvalidState = 804;
    public const int ErrorNoDeviceCode = 805;
    public const int ErrorUnsupportedTokenType = 806;
    public const int ErrorNoTokenResponse = 807;
    public const int ErrorTokenExchange = 808;
    public const int ErrorNoAuthCode = 809;
    public const int ErrorNoServerTokenUrl = 810;
    public const int ErrorServerResponse = 811;
    public const int ErrorAuthFailed = 812;
    public const int ErrorInvalidJwtAlgorithm = 814;
    public const int ErrorJwtSignature = 815;
    public const int ErrorBrowserLaunchDisabled = 816;
    /// <summary>
    /// Values for authFlow. SetAuthFlow keeps authFlow within 0 to 4, and AcquireToken consults
    /// authFlow only when grantType is 0 or 3. The same numbers also serve as case labels for
    /// grantType there, so FlowAuthorizationCode (1) selects the caller-supplied-code path and
    /// FlowAdminConsent (4) selects the JWT path.
    /// </summary>
    public const int FlowDefault = 0;
    public const int FlowAuthorizationCode = 1;
    public const int FlowPassword = 2;
    public const int FlowClientCredentials = 3;
    public const int FlowAdminConsent = 4;
    /// <summary>
    /// Transfer direction values passed to OnStartTransfer, FireTransfer and OnEndTransfer; only
    /// DirectionIncoming is forwarded to the listener.
    /// </summary>
    const int DirectionOutgoing = 0;
    const int DirectionIncoming = 1;
    /// <summary>
    /// Values for grantType. GrantNative (3) follows the same authFlow dispatch as GrantDefault,
    /// except that the browser command is blanked. GrantJwt and GrantJwtAlias share the value 4, so
    /// either one selects the signed-assertion path.
    /// </summary>
    public const int GrantDefault = 0;
    public const int GrantCodeOnly = 1;
    public const int GrantDevice = 2;
    public const int GrantNative = 3;
    public const int GrantJwt = 4;
    public const int GrantJwtAlias = 4;
    /// <summary>
    /// Names for the two jwtServiceProvider values. With 0 the JWT is posted as an assertion grant;
    /// with 1 it is sent as a client assertion with an x5t header. The code compares
    /// jwtServiceProvider against GrantDefault and GrantCodeOnly, which carry the same numbers.
    /// </summary>
    public const int JwtBearerAssertion = 0;
    public const int JwtClientAssertion = 1;
    /// <summary>
    /// Values for pkceMethod. PkcePlain sends the verifier itself as the challenge, PkceS256 sends
    /// its hash plus code_challenge_method=S256, and PkceNone sends neither a challenge nor a
    /// verifier.
    /// </summary>
    public const int PkceNone = 0;
    public const int PkcePlain = 1;
    public const int PkceS256 = 2;
    /// <summary>
    /// Values for authMethod, which RequestToken compares against GrantCodeOnly (1). With 1 the
    /// client id and secret go as the HTTP request's username and password; with any other value
    /// they are added to the form body.
    /// </summary>
    public const int AuthMethodHeader = 0;
    public const int AuthMethodBody = 1;
    /// <summary>
    /// RS256 is the only signature algorithm CreateJwt accepts. RSA-SHA256 is the alternative name
    /// that the JWTSignatureAlgorithm property maps to and from RS256.
    /// </summary>
    const string AlgorithmRs256 = "RS256";
    const string AlgorithmRsaSha256 = "RSA-SHA256";
    /// <summary>
    /// Used by DiscoverOffice365Service. The discovery request goes to the services URL, and the
    /// discovery resource is put into the resource form variable for the first token request so
    /// that this token can call the discovery service.
    /// </summary>
    const string Office365DiscoveryServicesUrl = "https://api.office.com/discovery/v2.0/me/services";
    const string Office365DiscoveryResource = "https://api.office.com/discovery/";
    /// <summary>
    /// Path that the implicit-flow helper page calls back with the URL fragment as its query.
    /// HandleRedirect treats a request on this path as the second hit, the one that carries the
    /// data.
    /// </summary>
    const string FragmentResolverPath = "/nsoftwareURLFragmentResolver";
    /// <summary>
    /// Line keys of the token cache file. BuildCacheKey writes the first six, WriteCacheFile
    /// appends the last four, and ReadCacheFile matches each line against all ten.
    /// </summary>
    public const string OauthGrantType = "OauthGrantType";
    public const string OauthClientID = "OauthClientID";
    public const string OauthClientSecret = "OauthClientSecret";
    public const string OauthServerAuthURL = "OauthServerAuthURL";
    public const string OauthServerTokenURL = "OauthServerTokenURL";
    public const string OauthAuthorizationScope = "OauthAuthorizationScope";
    public const string OauthTokenTimestamp = "OauthTokenTimestamp";
    public const string OauthTokenExpiresIn = "OauthTokenExpiresIn";
    public const string OauthToken = "OauthToken";
    public const string OauthRefreshToken = "OauthRefreshToken";
    /// <summary>
    /// Milliseconds that LockFile and UnlockFile keep retrying before giving up. LockFile also
    /// treats a lock file older than this as stale and deletes it.
    /// </summary>
    public const int LockTimeoutMs = 2000;

    /// <summary>
    /// Optional sink for the events this class raises. It is set only when the constructor's first
    /// argument implements IBrowserEventListener, and each forwarding method checks it for null.
    /// </summary>
    private IBrowserEventListener listener;
    private string accessToken;
    /// <summary>
    /// Holds either the authorization code taken from the redirect or, for the device grant, the
    /// device_code from RequestDeviceCode. RequestToken and PollDeviceToken post it as the code
    /// field.
    /// </summary>
    private string authorizationCode;
    private string scope;
    /// <summary>
    /// Last built or caller-assigned authorization URL; regenerateAuthUrl decides whether the
    /// browser methods rebuild it before launching.
    /// </summary>
    private string authorizationUrl;
    private string clientId;
    private int grantType;
    private string clientSecret;
    private string refreshToken;
    private string redirectUri;
    private string serverAuthUrl;
    private string serverTokenUrl;
    /// <summary>
    /// Embedded listener that receives the browser redirect; HandleRedirect stops it once a
    /// redirect with a matching state on the root path arrives.
    /// </summary>
    private HttpServer webServer;
    /// <summary>
    /// Holds redirects that arrive on a thread other than ownerThread until HandleStateChange
    /// flushes them on the owner thread.
    /// </summary>
    private DeferredSendQueue deferredQueue;
    /// <summary>
    /// Reusable JSON parser for token replies, discovery results and token info. Each use resets it
    /// first, so a later parse discards the earlier tree.
    /// </summary>
    private HttpClient responseJson;
    /// <summary>
    /// Separate parser holding the decoded access-token payload, so the JWTX* properties can browse
    /// it without being disturbed by responseJson.
    /// </summary>
    private HttpClient jwtJson;
    /// <summary>
    /// 0 stands for Bearer and 1 for MAC; AcquireToken rejects any value other than 0.
    /// </summary>
    private int tokenType;
    /// <summary>
    /// Absolute time in milliseconds after which the browser wait loops give up.
    /// </summary>
    private long browserDeadline;
    /// <summary>
    /// Set by CancelRequest and cleared at the start of AcquireToken; the device polling loop and
    /// the browser wait loops check it.
    /// </summary>
    private bool cancelled;
    private int authFlow;
    /// <summary>
    /// Signed JWT built by CreateJwt, which RequestToken posts as either assertion or
    /// client_assertion.
    /// </summary>
    private string jwtAssertion;
    private int jwtCertStoreType;
    private int jwtServiceProvider;
    private bool adminConsentGranted;
    private bool useCachedToken;
    private int authMethod;
    private int pkceMethod;
    private bool useHostedOAuth;
    private bool includeClientCredsInBody;
    /// <summary>
    /// True means the next browser launch rebuilds authorizationUrl. Setting the AuthorizationURL
    /// property to a non-empty value clears the flag, and each launch sets it back to true, so a
    /// caller-supplied URL is used only once.
    /// </summary>
    private bool regenerateAuthUrl = true;
    private string username = "";
    /// <summary>
    /// Shared list of name/value entries. Enabled entries are caller-set query parameters for the
    /// authorization URL, and disabled entries are values parsed from the last server reply or
    /// redirect. Parsing a reply or redirect clears the whole list first, caller-set entries
    /// included.
    /// </summary>
    private ObjectList parameters = new ObjectList();
    /// <summary>
    /// When false, the browser methods stop the embedded server after each authorization.
    /// </summary>
    private bool reuseWebServer = true;
    protected internal bool allowLaunchBrowser = true;
    private string webServerHost = "localhost";
    private string webServerResponse = "";
    private string webServerFailedResponse = "";
    /// <summary>
    /// Seconds between device-token polls; RequestDeviceCode replaces it with the server's interval
    /// when one is given.
    /// </summary>
    private int pollingInterval = 5;
    /// <summary>
    /// Lifetime in seconds from the last expires_in value seen. PollDeviceToken also counts it down
    /// by pollingInterval on each poll.
    /// </summary>
    private int expiresIn = 1000;
    /// <summary>
    /// Seconds to wait for the browser redirect; a value of 0 or less disables the timeout.
    /// </summary>
    private int browserResponseTimeout = 120;
    /// <summary>
    /// When non-empty, sent as the state parameter and required to match the redirect's state
    /// exactly.
    /// </summary>
    private string state = "";
    private string responseType = "";
    private string tokenInfoUrl = "";
    /// <summary>
    /// Parallel lists filled by ValidateAccessToken: the name at index i belongs to the value at
    /// index i.
    /// </summary>
    private Asn1Support.ObjectList tokenInfoFieldNames = new Asn1Support.ObjectList();
    private Asn1Support.ObjectList tokenInfoFieldValues = new Asn1Support.ObjectList();
    private string jwtPayload = "";
    private string jwtCertStore = "";
    private string jwtCertStorePassword = "";
    private string jwtCertSubject = "*";
    private string jwtSubject = "";
    private string jwtIssuer = "";
    private string jwtAudience = "";
    private string jwtSignatureAlgorithm = "";
    /// <summary>
    /// Seconds added to the issue time to form the exp claim.
    /// </summary>
    private int jwtValidityTime = 3600;
    private string jwtJsonKey = "";
    /// <summary>
    /// Parallel lists of extra form fields appended to token requests. The resource field used for
    /// the Office 365 exchange is kept here too.
    /// </summary>
    private StringList formVarNames = new StringList();
    private StringList formVarValues = new StringList();
    private string office365ServiceCapability = "";
    private string office365ServiceApiVersion = "";
    private string office365ServiceEndpoint = "";
    private string adminConsentTenant = "";
    private string adminConsentError = "";
    private string adminConsentErrorDesc = "";
    /// <summary>
    /// When true, RequestToken sends redirect_uri in a code exchange even when it is empty.
    /// </summary>
    private bool includeEmptyRedirect = true;
    private bool requireAccessToken = true;
    /// <summary>
    /// Random verifier made by CreateCodeChallenge and later sent as code_verifier in the code
    /// exchange.
    /// </summary>
    private string pkceVerifier = "";
    private string cacheFilePath = ""; //OAuth token cache file
    /// <summary>
    /// Token cache. cacheKeys holds one key per entry, and cacheValues holds four strings per key
    /// in this order: token, refresh token, timestamp in milliseconds, lifetime in seconds. Entry k
    /// occupies indexes 4k to 4k+3.
    /// </summary>
    private System.Collections.Generic.IList<String> cacheKeys = new System.Collections.Generic.List<String>();
    private System.Collections.Generic.IList<String> cacheValues = new System.Collections.Generic.List<String>();
    /// <summary>
    /// Grant type URI sent when polling for a device token; it can be changed through the
    /// DeviceGrantType property.
    /// </summary>
    private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
    /// <summary>
    /// When true, AcquireToken passes the token through StringUtil.Encode before adding the Bearer
    /// prefix.
    /// </summary>
    private bool encodeBearerToken = true;
    private bool createNoWindow = true;
    /// <summary>
    /// Text used to build the success and failure result pages. Changing it through HandleProperty
    /// clears the cached page, so the next redirect rebuilds it.
    /// </summary>
    private string successHeading = "Authorization Successful";
    private string successMessage = "Access to your account was successfully authorized. You may now close this window.";
    private string failureHeading = "Authorization Failed";
    private string failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
    private string helpUrl = "";
    private string licenseUrl = "";
    private string productUrl = "";
    private string companyUrl = "";
    private string productImage = "";
    private string companyImage = "";
    private string responseMode = "";
    /// <summary>
    /// Error and description from a failed redirect. AuthorizeInBrowser clears them before
    /// launching and throws them once the wait ends.
    /// </summary>
    private string authError = "";
    private string authErrorDescription = "";
    #endregion
    
    #region Construction
    /// <summary>
    /// The first argument doubles as the listener when it implements IBrowserEventListener.
    /// ResetState runs last, so its defaults apply on top of the fields set above.
    /// </summary>
    public OAuthClient(object e, object o) : base(e, o) {
      if (e is IBrowserEventListener)
        listener = (IBrowserEventListener)e;
      this.webServer = new HttpServer(this, o);
      this.deferredQueue = new DeferredSendQueue(this, o);
      this.responseJson = new HttpClient(this, o);
      this.jwtJson = new HttpClient(this, o);
      SetFollowRedirects(1);
      this.successHeading = "Authorization Successful";
      this.successMessage = "Access to your account was successfully authorized. You may now close this window.";
      this.failureHeading = "Authorization Failed";
      this.failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
      // The pages are prebuilt here. BuildResultPage reads helpUrl, licenseUrl and the image
      // fields, which are still empty at this point, so these first pages carry no links or
      // images.
      this.webServerResponse = BuildResultPage(successHeading, successMessage);
      this.webServerFailedResponse = BuildResultPage(failureHeading, failureMessage);
      ResetState();
    }
    #endregion
    #region Properties

    public string GetResponseMode() {
      return responseMode;
    }

    public string GetAccessToken() {
      return accessToken;
    }

    public void SetAccessToken(string value) {
      accessToken = value;
    }

    /// <summary>
    /// Returns the stored expires_in value rather than a live countdown; the value only shrinks
    /// during device polling.
    /// </summary>
    public int GetExpiresIn() {
      return GetRemainingSeconds();
    }

    public string GetAuthorizationCode() {
      return authorizationCode;
    }

    public void SetAuthorizationCode(string value) {
      authorizationCode = value;
    }

    public string GetScope() {
      return scope;
    }

    public void SetScope(string value) {
      scope = value;
    }

    public string GetClientId() {
      return clientId;
    }

    public void SetClientId(string value) {
      clientId = value;
    }

    public int GetGrantType() {
      return grantType;
    }

    public void SetGrantType(int value) {
      grantType = value;
    }

    public string GetPkceVerifier() {
      return pkceVerifier;
    }

    public void SetPkceVerifier(string value) {
      pkceVerifier = value;
    }

    public string GetClientSecret() {
      return clientSecret;
    }

    public void SetClientSecret(string value) {
      clientSecret = value;
    }

    public virtual int GetAuthFlow() {
      return authFlow;
    }

    /// <summary>
    /// Out-of-range values fall back to 0; for example, SetAuthFlow(7) stores 0.
    /// </summary>
    public virtual void SetAuthFlow(int value) {
      authFlow = value;
      if (authFlow < 0 || authFlow > 4)
        authFlow = 0;
    }

    public ObjectList GetParameters() {
      return parameters;
    }

    public string GetRefreshToken() {
      return refreshToken;
    }

    public void SetRefreshToken(string value) {
      refreshToken = value;
    }

    public string GetRedirectUri() {
      return redirectUri;
    }

    public void SetRedirectUri(string value) {
      redirectUri = value;
    }

    public string GetServerAuthUrl() {
      return serverAuthUrl;
    }

    public void SetServerAuthUrl(string value) {
      serverAuthUrl = value;
    }

    public string GetServerTokenUrl() {
      return serverTokenUrl;
    }

    public void SetServerTokenUrl(string value) {
      serverTokenUrl = value;
    }

    /// <summary>
    /// Compares case-insensitively. "MAC" gives 1, while an unrecognised value such as "pop" leaves
    /// the previous token type in place.
    /// </summary>
    public void SetTokenType(string value) {
      value = value.ToLower(CultureInfo.InvariantCulture);
      if (value.Equals("bearer"))
        tokenType = 0;
      else if (value.Equals("mac"))
        tokenType = 1;
    }

    public string GetTokenTypeName() {
      switch (tokenType) {
        case 0:
          return "Bearer";
        case 1:
          return "MAC";
        default:
          return "Unknown";
      }
    }

    public int GetRemainingSeconds() {
      return expiresIn;
    }

    /// <summary>
    /// An empty or null value keeps the previous lifetime, so a reply without expires_in doesn't
    /// wipe it.
    /// </summary>
    private void SetExpiresIn(string value) {
      if (!IsEmpty(value))
        expiresIn = ParseInt(value);
    }

    public string GetJwtJsonKey() {
      return jwtJsonKey;
    }

    /// <summary>Sets the JSON key (or the path of a file holding it) and takes the signing key, issuer, client id and URLs from it.</summary>
    public void SetJwtJsonKey(string value) {
      // The argument is tried as a file path first. If no such file exists, the string itself is
      // parsed as JSON.
      jwtJsonKey = value;
      string json = value;
      Asn1Support.FileReadStream input = null;
      // Errors while reading or parsing are swallowed. Fields assigned before the failure keep
      // their new values, and the rest keep the old ones.
      try {
        Asn1Support.ExpiryInfo file = new Asn1Support.ExpiryInfo(json);
        if (file.Exists()) {
          input = new Asn1Support.FileReadStream(file);
          byte[] data = new byte[input.AvailableBytes()];
          input.ReadRange(data, 0, data.Length);
          json = StringUtil.BytesToString(data);
        }
        // A fresh parser with no owner is used, so parsing the key doesn't disturb responseJson or
        // jwtJson.
        HttpClient parser = new HttpClient(null, new object());
        parser.SetBuildDom(true);
        parser.SetRelaxed(true);
        parser.Parse(json);
        // Only non-empty fields overwrite settings. private_key becomes the JWT certificate store
        // with an empty password and a wildcard subject, client_email becomes the issuer, and
        // token_uri becomes both the token URL and the audience.
        string privateKey = ReadJsonPath(parser, "/json/private_key");
        if (privateKey.Length > 0) {
          jwtCertStore = privateKey;
          jwtCertStoreType = 7;
          jwtCertStorePassword = "";
          jwtCertSubject = "*";
        }
        string clientEmail = ReadJsonPath(parser, "/json/client_email");
        if (clientEmail.Length > 0)
          jwtIssuer = clientEmail;
        string keyClientId = ReadJsonPath(parser, "/json/client_id");
        if (keyClientId.Length > 0)
          clientId = keyClientId;
        string tokenUri = ReadJsonPath(parser, "/json/token_uri");
        if (tokenUri.Length > 0) {
          serverTokenUrl = tokenUri;
          jwtAudience = tokenUri;
        }
        string authUri = ReadJsonPath(parser, "/json/auth_uri");
        if (authUri.Length > 0)
          serverAuthUrl = authUri;
      } catch (System.Exception) {
      } finally {
        if (input != null) {
          try {
            input.Close();
          } catch (System.Exception) {}
          input = null;
        }
      }
    }

    /// <summary>
    /// Secure mode, port and certificate are stored on the embedded web server, not on this class.
    /// </summary>
    public bool IsSecureWebServer() {
      return webServer.IsSecure();
    }

    public void SetSecureWebServer(bool value) {
      webServer.SetSecure(value);
    }

    public int GetWebServerPort() {
      return webServer.GetPort();
    }

    public void SetWebServerPort(int value) {
      webServer.SetPort(value);
    }

    public Certificate2 GetCertificate() {
      return webServer.GetCertificate();
    }

    public void SetCertificate(Certificate2 value) {
      webServer.SetCertificate(value);
    }

    public string GetState2() {
      return state;
    }

    public void SetState(string value) {
      state = value;
    }

    public virtual string GetResponseType() {
      return responseType;
    }

    public virtual void SetResponseType(string value) {
      responseType = value;
    }

    public bool GetUseCachedToken() {
      return useCachedToken;
    }

    public void SetUseCachedToken(bool value) {
      useCachedToken = value;
    }

    public bool GetRequireAccessToken() {
      return requireAccessToken;
    }

    public void SetRequireAccessToken(bool value) {
      requireAccessToken = value;
    }

    public string GetWebServerResponse() {
      return webServerResponse;
    }

    public void SetWebServerResponse(string value) {
      webServerResponse = value;
    }

    public string GetWebServerFailedResponse() {
      return webServerFailedResponse;
    }

    public void SetWebServerFailedResponse(string value) {
      webServerFailedResponse = value;
    }

    public string GetSuccessHeading() {
      return successHeading;
    }

    public string GetSuccessMessage() {
      return successMessage;
    }

    public string GetFailureHeading() {
      return failureHeading;
    }

    public string GetFailureMessage() {
      return failureMessage;
    }

    public string GetHelpUrl() {
      return helpUrl;
    }

    public string GetLicenseUrl() {
      return licenseUrl;
    }

    public string GetProductUrl() {
      return productUrl;
    }

    public string GetCompanyUrl() {
      return companyUrl;
    }

    public string GetProductImageHtml() {
      return BuildImageTag(productImage);
    }

    public string GetCompanyImageHtml() {
      return BuildImageTag(companyImage);
    }

    /// <summary>
    /// PKCE counts as enabled for any pkceMethod other than 0, while enabling it through this
    /// setter always picks S256.
    /// </summary>
    public bool IsPkceEnabled() {
      return pkceMethod != PkceNone;
    }

    public void SetPkceEnabled(bool value) {
      pkceMethod = value ? PkceS256 : PkceNone;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal int GetWebServerTimeout() {
      return browserResponseTimeout;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetWebServerTimeout(int value) {
      browserResponseTimeout = value;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal bool GetIncludeEmptyRedirect() {
      return includeEmptyRedirect;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetIncludeEmptyRedirect(bool value) {
      includeEmptyRedirect = value;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtPayload() {
      return jwtPayload;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXText() {
      return jwtJson.GetText();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXPath() {
      return jwtJson.GetXPath();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetJwtXPath(string value) {
      jwtJson.SetXPath(value);
    }
    
    /// <summary>For internal use only.</summary>
    protected internal int GetJwtXChildCount() {
      return jwtJson.GetChildCount();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXChildName(int index) {
      return ((PathNode)jwtJson.GetChildren()[index]).GetName();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXChildText(int index) {
      return ((PathNode)jwtJson.GetChildren()[index]).GetPathName();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXElement() {
      return jwtJson.GetElement();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXParent() {
      return jwtJson.GetParent();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetJwtXSubTree() {
      return jwtJson.GetSubTree();
    }
    
    /// <summary>For internal use only.</summary>
    protected internal string GetUsername2() {
      return username;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetUsername2(string value) {
      username = value;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal int GetPkceMethod() {
      return pkceMethod;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetPkceMethod(int value) {
      pkceMethod = value;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal bool GetReuseWebServer() {
      return reuseWebServer;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetReuseWebServer(bool value) {
      reuseWebServer = value;
    }

    /// <summary>For internal use only.</summary>
    protected internal string GetWebServerHost() {
      return webServerHost;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal void SetWebServerHost(string value) {
      webServerHost = value;
    }
    
    /// <summary>For internal use only.</summary>
    protected internal bool IsWebServerActive() {
      return webServer.IsListening();
    }

    /// <summary>For internal use only.</summary>
    public System.Collections.Generic.IList<String> GetCacheKeys() {
      return cacheKeys;
    }

    /// <summary>For internal use only.</summary>
    public System.Collections.Generic.IList<String> GetCacheValues() {
      return cacheValues;
    }

    /// <summary> Returns an img tag string of the given image. For internal use only. </summary>
    public static string BuildImageTag(string i) {
      // An http or https source is referenced as it is; any other string is taken as a local file
      // path whose contents are inlined. For example, "logo.svg" yields the raw SVG markup and
      // "logo.png" a base64 data URI. A path that doesn't exist returns null.
      if (i.StartsWith("http://", StringComparison.Ordinal) || i.StartsWith("https://", StringComparison.Ordinal)) {
        return "<img src=\"" + i + "\" />";
      }
      Asn1Support.ExpiryInfo img = new Asn1Support.ExpiryInfo(i);
      if (img.Exists()) {
        ByteBuffer2 buffer = new ByteBuffer2();
        // The file is read in 64 KiB chunks until ReadInto returns 0 or less; a read failure
        // becomes ErrorIo naming the path.
        byte[] chunk = new byte[65536];
        int n = 0;
        Asn1Support.FileReadStream inputStream = null;
        try {
          inputStream = new Asn1Support.FileReadStream(img);
          while ((n = inputStream.ReadInto(chunk)) > 0)
            buffer.Append(chunk, 0, n);
          inputStream.Close();
        } catch (System.Exception) {
          throw new NativeException(ErrorIo, "Could not read file (" + img.GetPath() + ").");
        } finally {
          if (inputStream != null) {
            try {
              inputStream.Close();
            } catch (System.Exception) {}
          }
        }
        if (i.EndsWith(".svg", StringComparison.Ordinal)) {
          return StringUtil.BytesToString(buffer.ToArray());
        }
        // Every file that isn't SVG is labelled image/png in the data URI, whatever format its
        // bytes are in.
        string encoded = StringUtil.ToBase64(buffer.ToArray());
        return "<img src=\"data:image/png;base64," + encoded + "\" />";
      }
      return null;
    }

    /// <summary>Gets the value of the named parameter received from the server. Returns the empty string if the parameter doesn't exist.</summary>
    public string GetParameterValue(string name) {
      // Matches names case-insensitively over all entries, enabled or not, and returns the first
      // hit. GetResponseParam differs in looking only at server-returned entries.
      for (int i = 0; i < parameters.Count; i++) {
        NameValueEntry entry = (NameValueEntry)parameters[i];
        if (StringUtil.EqualsIgnoreCase(entry.GetName(), name)) {
          return entry.GetValue();
        }
      }
      return "";
    }
    /// <summary>Removes the parameter with the specified name.</summary>
    public void RemoveParameter(string name) {
      // Removes only the first case-insensitive match; later entries with the same name stay.
      int index = -1;
      for (int i = 0; i < parameters.Count; i++) {
        if (StringUtil.EqualsIgnoreCase(((NameValueEntry)parameters[i]).GetName(), name)) {
          index = i;
          break;
        }
      }
      if (index >= 0) {
        parameters.RemoveAt(index);
      }
    }
    #endregion
    #region Methods
    
    /// <summary>
    /// Restores per-session defaults. clientId, clientSecret, grantType, tokenType, authMethod,
    /// expiresIn, pollingInterval, username and the result-page texts are left untouched, so they
    /// survive Reset.
    /// </summary>
    private void ResetState() {
      accessToken = "";
      authorizationCode = "";
      scope = "";
      authorizationUrl = "";
      serverAuthUrl = "";
      serverTokenUrl = "";
      regenerateAuthUrl = true;
      parameters.Clear();
      refreshToken = "";
      redirectUri = "";
      cancelled = false;
      browserResponseTimeout = 120;
      browserDeadline = 0;
      tokenInfoFieldNames.Clear();
      tokenInfoFieldValues.Clear();
      tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
      deviceGrantType = "http://oauth.net/grant_type/device/1.0";
      createNoWindow = true;
      jwtCertStore = "";
      jwtCertStoreType = 0;
      jwtCertStorePassword = "";
      jwtCertSubject = "*";
      jwtSubject = "";
      jwtIssuer = "";
      jwtAudience = "";
      jwtValidityTime = 3600;
      jwtSignatureAlgorithm = AlgorithmRs256;
      jwtPayload = "";
      jwtAssertion = "";
      jwtServiceProvider = 0;
      formVarNames.Clear();
      formVarValues.Clear();
      office365ServiceCapability = "";
      office365ServiceApiVersion = "";
      office365ServiceEndpoint = "";
      authFlow = 0;
      state = "";
      responseType = "";
      responseMode = "";
      useCachedToken = false;
      requireAccessToken = true;
      encodeBearerToken = true;
      allowLaunchBrowser = true;
      pkceMethod = 0;
      pkceVerifier = "";
      cacheFilePath = "";
      cacheKeys.Clear();
      cacheValues.Clear();
    }
    /// <summary>
    /// True only when authFlow equals the given value and grantType is 0 or 3, the two grant types
    /// under which AcquireToken consults authFlow.
    /// </summary>
    private bool IsAuthFlow(int flow) {
      return (flow == authFlow && (grantType == GrantDefault || grantType == GrantNative));
    }
    private static bool IsEmpty(string e) {
      return (e is null || e.Length <= 0);
    }
    /// <summary>
    /// An empty or null value on either side counts as different, so SameText("", "") is false.
    /// That is why an empty error string ends the device polling loop.
    /// </summary>
    private static bool SameText(string e, string o) {
      if (IsEmpty(e) || IsEmpty(o))
        return false;
      return e.ToLower(CultureInfo.InvariantCulture).Equals(o.ToLower(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Looks only among disabled entries, which hold values parsed from the server or the redirect,
    /// and returns "" when the name is absent.
    /// </summary>
    private string GetResponseParam(string name) {
      int idx = FindParameter(name, false);
      if (idx < 0)
        return "";
      return ((NameValueEntry)parameters[idx]).GetValue();
    }
    /// <summary>
    /// The search name is lowercased and compared exactly, so only entries whose stored names are
    /// already lowercase are found. The enabled flag must match too, which keeps caller parameters
    /// and server values apart.
    /// </summary>
    private int FindParameter(string name, bool enabled) {
       name = name.ToLower(CultureInfo.InvariantCulture);
       for (int i = 0; i < parameters.Count; i++) {
        NameValueEntry entry = (NameValueEntry)parameters[i];
        if (entry.IsEnabled() == enabled && (entry.GetName().Equals(name)))
          return i;
      }
      return -1;
    }
    /// <summary>
    /// Adds nothing when a caller-set entry of that name exists or when the value is empty, so
    /// caller values win and blank fields stay out of the URL. Entries added here remain in the
    /// list for later builds until a reply clears it.
    /// </summary>
    private void AddQueryParameter(string name, string value) {
      if ((FindParameter(name, true) < 0) && (!IsEmpty(value)))
        parameters.Add(new NameValueEntry(name, value));
    }
    /// <summary>Gets the command to open browser depending on the platform the code is run on. </summary>
    public static string GetBrowserCommand() {
      // Unix with both /Applications and /System present counts as macOS, other Unix as Linux, and
      // everything else as Windows.
      string OS = "win";
      if (Environment.OSVersion.Platform == PlatformID.Unix) {
        if (Directory.Exists("/Applications") && Directory.Exists("/System"))
          OS = "mac";
        else
          OS = "linux";
      }
      if (OS.IndexOf("win", StringComparison.OrdinalIgnoreCase) >= 0) {
        return "cmd.exe /C start";
      } else if (OS.IndexOf("mac", StringComparison.OrdinalIgnoreCase) >= 0) {
        return "open";
      }
      return "xdg-open";
    }

    /// <summary>Launches a browser with the given URL, the syntax of the command depends on the platform</summary>
    private static void LaunchBrowser(string program, string command) {
      LaunchProcess(program, command, false, true);
    }

    /// <summary>Launches a browser with the given URL, the syntax of the command depends on the platform</summary>
    public static void LaunchProcess(string program, string command, bool waitForExit, bool hideWindow) {
      string OS = "win";
      if (Environment.OSVersion.Platform == PlatformID.Unix) {
        OS = Directory.Exists("/Applications") && Directory.Exists("/System") ? "mac" : "linux";
      }
      try {
        if (OS.IndexOf("win", StringComparison.OrdinalIgnoreCase) >= 0) {
          // On Windows the URL passes through cmd.exe, so its metacharacters are escaped with a
          // caret; an unescaped & between query parameters would otherwise end the start command.
          command = command.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
        }
        program = program + " " + command;
        command = program.Substring(program.IndexOf(' '));
        program = program.Substring(0, program.IndexOf(' '));
        // When waiting, stderr is collected line by line, and any output there is raised as an
        // exception after the process exits. Otherwise the process is started and left running.
        if (waitForExit) {
          var stderrList = new StringBuilder();
          var process = new System.Diagnostics.Process();

          process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
          // UseShellExecute has to be false for stderr redirection to work.
          process.StartInfo.UseShellExecute = false;
          process.StartInfo.FileName = program;
          process.StartInfo.CreateNoWindow = hideWindow;
          process.StartInfo.RedirectStandardError = true;
          process.StartInfo.Arguments = command;
          process.ErrorDataReceived += (sender, e) => {
            if (!string.IsNullOrEmpty(e.Data)) {
              stderrList.Append(e.Data + Environment.NewLine);
            }
          };
          process.Start();
          process.BeginErrorReadLine();
          process.WaitForExit();
          process.Close();
          if (stderrList.ToString() != "")
            throw new Exception(stderrList.ToString());
        } else
          System.Diagnostics.Process.Start(program, command);
      } catch (System.IO.IOException e) {
        // Only I/O errors are wrapped in NativeException; other failures, including the stderr
        // exception above, propagate unchanged.
        throw new NativeException(e);
      }
    }

    /// <summary>
    /// Appends each token to the given list without clearing it, so callers clear the list
    /// themselves before reusing it.
    /// </summary>
    private void Tokenize(string text, string separator, StringList tokens) {
      FileEnumerator tokenizer = new FileEnumerator(text, separator, false);
      while (tokenizer.HasMoreTokens())
        tokens.Add(tokenizer.NextToken());
    }

    /// <summary>
    /// Loops, calling Poll on each pass, until the time has passed or CancelRequest sets cancelled.
    /// </summary>
    private void WaitSeconds(int seconds){
      Asn1DateTime timer = new Asn1DateTime().AddSeconds(seconds);
      while ((!this.cancelled) && timer.CompareTo(Asn1DateTime.Now()) > 0)
        Poll();
    }

    /// <summary>
    /// Posts client_id and an optional scope to the authorization URL, not to the token URL. It
    /// then stores device_code in authorizationCode, the lifetime in expiresIn and the server's
    /// polling interval. PostTokenRequest throws on an error reply here.
    /// </summary>
    private void RequestDeviceCode() {
      if (IsEmpty(this.clientId))
        throw new NativeException(ErrorNoClientId, "The ClientId property must be set before calling this method.");
      if (IsEmpty(serverAuthUrl))
        throw new NativeException(ErrorNoServerAuthUrl, "The ServerAuthURL property must be set before calling this method.");
      TextBuffer form = new TextBuffer();
      form.Append("client_id=");
      form.AppendEncoded(clientId);
      if (!IsEmpty(scope)) {
        form.Append("&scope=");
        form.AppendEncoded(scope);
      }
      PostTokenRequest(serverAuthUrl, form.GetText(), true);
      authorizationCode = GetResponseParam("device_code");
      this.SetExpiresIn(GetResponseParam("expires_in"));
      string interval = GetResponseParam("interval");
      if (!IsEmpty(interval))
        pollingInterval = ParseInt(interval);
    }

    /// <summary>
    /// Polls until the server stops answering authorization_pending; for example, expires_in 1800
    /// with interval 5 allows at most 360 posts. Errors are not thrown on each poll. Any non-empty
    /// error left after the loop is thrown, including authorization_pending when time runs out or
    /// the wait is cancelled.
    /// </summary>
    private void PollDeviceToken()
    {
      if (IsEmpty(clientId))
        throw new NativeException(ErrorNoClientId, "The ClientId property must be set before calling this method.");
      if (IsEmpty(serverTokenUrl))
        throw new NativeException(ErrorNoServerTokenUrl, "The ServerTokenURL property must be set before calling this method.");
      if (IsEmpty(authorizationCode))
        throw new NativeException(ErrorNoAuthCode, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");

      TextBuffer form = new TextBuffer();
      form.Append("code=");
      form.AppendEncoded(authorizationCode);
      form.Append("&client_id=");
      form.AppendEncoded(clientId);
      if (!IsEmpty(clientSecret)) {
        form.Append("&client_secret=");
        form.AppendEncoded(clientSecret);
      }
      form.Append("&grant_type=");
      form.Append(deviceGrantType);
      // Starting with authorization_pending makes the loop run at least once.
      string err = "authorization_pending";
      while ((!cancelled) && (expiresIn > 0) && (IsEmpty(accessToken)) && (SameText(err, "authorization_pending"))) {
        WaitSeconds(pollingInterval);
        expiresIn -= pollingInterval;
        PostTokenRequest(serverTokenUrl, form.GetText(), false);
        err = GetResponseParam("error");
      }
      if (!IsEmpty(err))
        throw new NativeException(ErrorServerResponse, "Error: " + err);
    }

    /// <summary>
    /// Builds and posts the token form for one of three cases: a JWT grant (grantType 4), a refresh
    /// (useRefreshToken), or a code exchange. The client id and code checks are skipped for
    /// grantType 4.
    /// </summary>
    private void RequestToken(bool useRefreshToken){
      if (this.grantType != GrantJwt) {
        if (IsEmpty(clientId))
          throw new NativeException(ErrorNoClientId, "The ClientId property must be set before calling this method.");
        else if (!useRefreshToken && IsEmpty(authorizationCode))
          throw new NativeException(ErrorNoAuthCode, "No AuthorizationCode specified.");
      }
      if (IsEmpty(serverTokenUrl))
        throw new NativeException(ErrorNoServerTokenUrl, "The ServerTokenURL property must be set before calling this method.");
      TextBuffer form = new TextBuffer();
      if (grantType == GrantJwt) {
        // OAuth2 client credentials grant
        if (jwtServiceProvider == GrantCodeOnly) {
          form.Append("scope=");
          form.AppendEncoded(scope);
          form.Append("&client_id=");
          form.AppendEncoded(clientId);
          form.Append("&client_assertion_type=");
          form.AppendEncoded("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
          form.Append("&client_assertion=");
          form.AppendEncoded(jwtAssertion);
          if (!HasFormVar("grant_type"))
            form.Append("&grant_type=client_credentials");
        } else if (jwtServiceProvider == GrantDefault) {
          // OAuth2 JWT bearer token for server to server apps
          form.Append("assertion=");
          // With jwtServiceProvider 0 the JWT is posted as assertion with the jwt-bearer grant
          // type. Any other provider value adds neither form.
          form.AppendEncoded(jwtAssertion);
          if (!HasFormVar("grant_type")) {
            form.Append("&grant_type=");
            form.AppendEncoded("urn:ietf:params:oauth:grant-type:jwt-bearer");
          }
        }
      } else {
        if (useRefreshToken) {
          form.Append("refresh_token=");
          form.AppendEncoded(refreshToken);
        } else {
          form.Append("code=");
          form.AppendEncoded(authorizationCode);
          // redirect_uri must repeat the value used in the authorization request; with
          // includeEmptyRedirect on it is sent even when empty.
          if (redirectUri.Length > 0 || includeEmptyRedirect) {
            form.Append("&redirect_uri=");
            form.AppendEncoded(redirectUri);
          }
        }
        // With authMethod 1 the credentials are sent as HTTP username and password through the
        // base client, and the finally block below clears them after the post.
        if (authMethod == GrantCodeOnly) {
          SetAuthScheme(0);
          SetUsername(clientId);
          SetPassword(clientSecret);
        } else {
          form.Append("&client_id=");
          form.AppendEncoded(clientId);
          if (!IsEmpty(clientSecret)) {
            form.Append("&client_secret=");
            form.AppendEncoded(clientSecret);
          } else if (jwtServiceProvider == GrantCodeOnly && !StringUtil.IsNullOrEmpty(jwtCertStore)) {
            string clientAssertion = "";
            try {
              clientAssertion = CreateJwt();
            } catch (System.Exception) {}
            if (clientAssertion.Length > 0) {
              jwtAssertion = clientAssertion;
              form.Append("&client_assertion_type=");
              form.AppendEncoded("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
              form.Append("&client_assertion=");
              form.AppendEncoded(clientAssertion);
            }
          }
        }
        // The PKCE verifier is sent only with a code exchange under authFlow 0, the same condition
        // under which BuildAuthorizationUrl adds the challenge.
        if (!useRefreshToken && authFlow == GrantDefault && pkceMethod != GrantDefault) {
          form.Append("&code_verifier=");
          form.AppendEncoded(pkceVerifier);
        }
        if (!HasFormVar("grant_type"))
          form.Append("&grant_type=" + (useRefreshToken ? "refresh_token" : "authorization_code"));
      }

      // When Office 365 discovery is configured and no resource is set, the first token is
      // requested for the discovery service.
      if (!IsEmpty(office365ServiceCapability) && !IsEmpty(office365ServiceApiVersion) && IsEmpty(GetOffice365Resource())) {
        SetOffice365Resource(Office365DiscoveryResource);
      }
      // Add custom form variables to the query.
      for (int i = 0; i < this.formVarNames.GetCount(); i++) {
        form.Append("&");
        form.Append(this.formVarNames.Get(i));
        form.Append("=");
        form.AppendEncoded(this.formVarValues.Get(i));
      }
      // Clearing the HTTP credentials in the finally block keeps them off later requests even when
      // the post throws.
      try {
        PostTokenRequest(serverTokenUrl, form.GetText(), true);
      } finally {
        if (grantType != GrantJwt && authMethod == GrantCodeOnly) {
          SetUsername("");
          SetPassword("");
        }
      }
      // After a first token with Office 365 settings, discovery runs. DiscoverOffice365Service
      // calls back with useRefreshToken set to true, which fails this test, so the discovery does
      // not recurse.
      if (!useRefreshToken && !IsEmpty(accessToken) && !IsEmpty(office365ServiceCapability) && !IsEmpty(office365ServiceApiVersion)) //Get token for the first time, need to get discovery token and access service
        DiscoverOffice365Service();
    }

    /// <summary>
    /// Uses the new access token to list services, then picks the entry whose capability and API
    /// version match the settings case-insensitively. It records that entry's endpoint, switches
    /// the resource form variable to its resource id, and refreshes to get a token for that
    /// service.
    /// </summary>
    private void DiscoverOffice365Service() {
      NativeException responseException = null;
      // The caller's Authorization header is saved and restored in the finally block, so the
      // temporary Bearer header doesn't carry over into later requests.
      string restoreAuthorization = GetAuthorization();
      string resourceId = null;
      try {
        Abort2();
        this.SetAuthorization("Bearer " + StringUtil.Encode(3, this.accessToken));
        SetUrl(Office365DiscoveryServicesUrl);
        ExecuteMethod(1);
      }
      catch (NativeException re) {
        responseException = re;
      } finally {
        SetAuthorization(restoreAuthorization);
      }
      string s = TextEncoder.Decode(GetResponseBody());
      // A failed request that still returned a body is parsed first; the failure is rethrown after
      // parsing.
      if (responseException != null && IsEmpty(s)) throw responseException;
      s = s.Trim();
      if (s.StartsWith("{")) {
        responseJson.Reset();
        responseJson.SetBuildDom(true);
        responseJson.SetRelaxed(true);
        responseJson.Parse(s);
        string valpath = "/json/value";
        if (responseJson.HasXPath(valpath)) {
          responseJson.SetXPath(valpath);
          int size = responseJson.GetChildCount();
          // JSON array items are addressed 1-based, as /json/value/[1] through /json/value/[size].
          for (int i = 1; i <= size; i++) {
            string itemPath = valpath + "/[" + i.ToString() + "]";
            responseJson.SetXPath(itemPath);
            string capability = GetJsonValue("capability");
            string apiVersion = GetJsonValue("serviceApiVersion");
            if (StringUtil.EqualsIgnoreCase(capability, office365ServiceCapability) && StringUtil.EqualsIgnoreCase(apiVersion, office365ServiceApiVersion)) {
              office365ServiceEndpoint = GetJsonValue("serviceEndpointUri");
              resourceId = GetJsonValue("serviceResourceId");
              break;
            }
          }
        }
      } else {
        throw new NativeException(ErrorServerResponse, "Unexpected response: " + s);
      }
      if (responseException != null) throw responseException;
      // With no match, or a match without a resource id, no service token can be requested, so the
      // method fails with ErrorAuthFailed.
      if (!IsEmpty(resourceId)) {
        SetOffice365Resource(resourceId);
        RequestToken(true);
      } else {
        throw new NativeException(ErrorAuthFailed, "An Office 365 service matching the specified capability and API version could not be found.");
      }
    }

    /// <summary>
    /// Reads a child of the current node and moves back to the parent, so the cursor stays on the
    /// array item for the next lookup.
    /// </summary>
    private string GetJsonValue(string path) {
      string result = "";
      if (responseJson.HasXPath(path)) {
        responseJson.SetXPath(path);
        result = responseJson.GetText();
        responseJson.SetXPath("..");
      }
      return result;
    }

    /// <summary>
    /// Posts a form body and rebuilds the parameters list from the top-level fields of the JSON
    /// reply, stored as disabled entries. access_token, refresh_token, token_type and expires_in
    /// are copied into state. A transport error with an empty body is rethrown at once; with a body
    /// it is rethrown only when checkError is set, and only after error and error_description are
    /// checked. Replies that are not JSON throw.
    /// </summary>
    private void PostTokenRequest(string url, string body, bool checkError) {
      NativeException responseException = null;
      try {
        SetPostData(StringUtil.ToUtf8Bytes(body));
        SetContentType("application/x-www-form-urlencoded");
        SetUrl(url);
        ExecuteMethod(GrantDevice);
      } catch (NativeException re) {
        responseException = re;
      }
      string s = TextEncoder.Decode(GetResponseBody());
      if (responseException != null && IsEmpty(s))
        throw responseException;
      // The reply replaces every entry, caller-set query parameters included, so those must be set
      // again before building another authorization URL.
      parameters.Clear();
      s = s.Trim();
      if (s.StartsWith("{")) {
        responseJson.Reset();
        responseJson.SetBuildDom(true);
        responseJson.SetRelaxed(true);
        responseJson.Parse(s);
        responseJson.SetXPath("/");
        for (PathNode nnode = responseJson.CurrentNode.GetFirstChild(); nnode != null; nnode = nnode.GetNextSibling())
          parameters.Add(new NameValueEntry(nnode.GetName(), nnode.GetPathName(), false));
      } else {
        throw new NativeException(ErrorServerResponse, "Unexpected response: " + s);
      }
      // Key names are lowercased, so a JSON key such as Access_Token is still recognised.
      for (int i = 0; i < parameters.Count; i++) {
        NameValueEntry entry = (NameValueEntry)parameters[i];
        if (!entry.IsEnabled()) {
          string key = entry.GetName().ToLower(CultureInfo.InvariantCulture);
          if (key.Equals("access_token")) {
            SetAccessToken(entry.GetValue());
            // Decode JWT to payload
            string[] parts = StringUtil.Split(GetAccessToken(), ".");
            // A token with three parts and a base64 middle part is treated as a JWT and its
            // payload is decoded. An opaque token skips this step and leaves jwtPayload as it was.
            if (parts.Length == 3 && StringUtil.IsBase64(StringUtil.ToAsciiBytes(parts[1]))) {
              // Base64 padding is restored from the length: a 10-character segment (10 mod 4 = 2)
              // gets "==", an 11-character one gets "=", and other lengths get nothing.
              if (parts[1].Length % 4 == 2)
                parts[1] += "==";
              else if (parts[1].Length % 4 == 3)
                parts[1] += "=";

              try {
                jwtPayload = StringUtil.FromUtf8Bytes(StringUtil.Base64Decode(parts[1]));
              } catch (System.Exception) {
                // A payload that fails to decode is not parsed, and the loop moves on to the next
                // reply field.
                continue;
              }
              jwtJson.Reset();
              jwtJson.SetBuildDom(true);
              jwtJson.SetRelaxed(true);
              jwtJson.Parse(jwtPayload);
            }
          } else if (key.Equals("refresh_token")) {
            SetRefreshToken(entry.GetValue());
          } else if (key.Equals("token_type")) {
            SetTokenType(entry.GetValue());
          } else if (key.Equals("expires_in")) {
            SetExpiresIn(entry.GetValue());
          }
        }
      }
      // Server error fields take priority over the transport exception, so the message reports the
      // OAuth error when both exist.
      if (checkError) {
        string err = GetResponseParam("error");
        if (!IsEmpty(err)) {
          string msg = "Error: " + err;
          string description = GetResponseParam("error_description");
          if (!IsEmpty(description))
            msg += ", description: " + description;
          throw new NativeException(ErrorServerResponse, msg);
        }
        if (responseException != null)
          throw responseException;
      }
    }
    /// <summary>
    /// Opens the authorization URL in a browser and waits for HandleRedirect to stop the embedded
    /// server. codeOptional lets the caller proceed when no embedded server is listening, and
    /// forceWebServer starts the server even when a redirect URI is already set.
    /// </summary>
    private void AuthorizeInBrowser(bool codeOptional, bool forceWebServer) {
      authError = "";
      authErrorDescription = "";
      // When browser launches are disabled, the method fails before any server starts or any URL
      // is built.
      if (!GetAllowLaunchBrowser())
        throw new NativeException(ErrorBrowserLaunchDisabled, "AllowLaunchBrowser is false, launch browser failed.");
      if (IsEmpty(redirectUri) || forceWebServer) {
        if (!this.webServer.IsListening())
          StartWebServer();
        if (IsEmpty(redirectUri))
          redirectUri = (this.IsSecureWebServer() ? "https" : "http") + "://" + this.webServerHost + ":" + System.Convert.ToString(this.webServer.GetPort());
      }
      if (regenerateAuthUrl)
        authorizationUrl = BuildAuthorizationUrl();
      regenerateAuthUrl = true;
      // open the default browser with the authorization url
      string[] cmd = new string[] { GetBrowserCommand() };
      // The listener sees the URL and the command in one-element arrays and can change either one.
      // An empty command after the event means nothing is launched, which is what happens for
      // grantType 3 unless the listener supplies a command.
      if (grantType == GrantNative)
        cmd[0] = ""; // do not launch a browser when acting as client and app only
      string[] x = new string[] { authorizationUrl };
      this.RaiseLaunchBrowser(x, cmd);
      authorizationUrl = x[0];
      if (!IsEmpty(cmd[0])) {
        LogInfo("Launching a browser with the authorization URL: " + authorizationUrl);
        // The launcher waits for the command to exit, so a browser command that writes to stderr
        // raises an exception.
        LaunchProcess(cmd[0], authorizationUrl, true, createNoWindow);
      }

      // listen to the redirect to finish authorization process
      if (webServer.IsListening()) {
        webServer.SetRunning(true);
        // The deadline is fixed once before the loop, so redirects that don't stop the server,
        // such as 404s, don't extend it.
        if (browserResponseTimeout > 0)
          browserDeadline = Asn1Support.ArrayUtil.CurrentTimeMillis() + browserResponseTimeout * MillisecondsPerSecond;
        // HandleRedirect ends this loop by clearing the running flag; cancellation and the
        // deadline are the other ways out.
        while (webServer.IsRunning() && !cancelled) {
          webServer.Poll();
          if (cancelled) {
            webServer.SetRunning(false);
          }
          if (browserResponseTimeout > 0 && Asn1Support.ArrayUtil.CurrentTimeMillis() > browserDeadline) {
            webServer.SetRunning(false); // Timeout.
            StopWebServer();
            throw new NativeException(201, "Timeout.");
          }
        }
        // The redirect carried an error instead of a code; both parts were recorded by
        // HandleRedirect.
        if (!IsEmpty(authError)) {
          string mm = "Error obtaining authorization code: " + authError + ".";
          if (!IsEmpty(authErrorDescription)) 
            mm = mm + "\nDescription: " + authErrorDescription;
          throw new NativeException(ErrorAuthFailed, mm);
        }
        if (!reuseWebServer)
          StopWebServer();
      } else if (!codeOptional) {
        // No server listening means the redirect goes to the caller's own URI, so the caller has
        // to supply the code.
        throw new NativeException(ErrorNoAuthCode, "The AuthorizationCode property must be set before calling this method.");
      }
    }
    /// <summary>
    /// Embedded-server code flow: returns at once when a token is already held, runs the browser
    /// only when no code is set, then exchanges the code.
    /// </summary>
    private void GetTokenWebServer() {
      if (!IsEmpty(accessToken))
        return;
      if (IsEmpty(authorizationCode))
        AuthorizeInBrowser(false, false);
      RequestToken(false);
    }
    /// <summary>
    /// Path for a caller-supplied code. Without a code, it prepares authorizationUrl for the caller
    /// to read and then throws; a second call after AuthorizationCode is set does the exchange.
    /// </summary>
    private void GetTokenWithCode() {
      if (!IsEmpty(accessToken))
        return;
      if (IsEmpty(authorizationCode)) {
        if (regenerateAuthUrl)
          authorizationUrl = BuildAuthorizationUrl();
        regenerateAuthUrl = true;
        throw new NativeException(ErrorNoAuthCode, "The AuthorizationCode property must be set before calling this method.");
      };
      RequestToken(false);
    }
    /// <summary>
    /// A fresh assertion is built for each request because iat and exp come from the current time.
    /// </summary>
    private void GetTokenJwt() {
      if (!IsEmpty(accessToken))
        return;
      jwtAssertion = CreateJwt();
      RequestToken(false);
    }
    /// <summary>
    /// Produces header.claims.signature. The header and claims are JSON passed through
    /// StringUtil.Encode(14, …), and the signature covers the UTF-8 bytes of the first two parts
    /// joined with a dot.
    /// </summary>
    private string CreateJwt() {
      string iss = jwtIssuer;
      string sub = jwtSubject;
      // For a client assertion, an empty issuer and an empty subject both default to the client
      // id.
      if (jwtServiceProvider == GrantCodeOnly) {
        if (StringUtil.IsNullOrEmpty(iss))
          iss = clientId;
        if (StringUtil.IsNullOrEmpty(sub))
          sub = clientId;
      }
      // generate JWT
      string data = "";

      // data header
      Asn1Support.TextBuffer json = new Asn1Support.TextBuffer();
      BeginJsonObject(json);
      AppendJsonField("typ", "JWT", json);
      AppendJsonField("alg", jwtSignatureAlgorithm, json);
      if (jwtServiceProvider == GrantCodeOnly) {
        // x5t header is specifically for federated client assertions
        Certificate2 certificate = new Certificate2(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
        // The x5t header carries a base64 thumbprint computed from the certificate's public key
        // parameters.
        AppendJsonField("x5t", StringUtil.ToBase64(StringUtil.ComputeThumbprint(certificate.GetPublicKeyParameters())), json);
      }
      EndJsonObject(json);
      data = StringUtil.Encode(14, json.ToText());
      // Seconds since the Unix epoch; with now at 1000 and jwtValidityTime 3600, the claims get
      // iat 1000 and exp 4600.
      long now = Asn1DateTime.Now().ToUnixMilliseconds() / 1000;
      json = new Asn1Support.TextBuffer();
      BeginJsonObject(json);
      // AppendJsonField leaves out empty claims; for example, there is no sub claim when
      // jwtSubject is empty under provider 0.
      AppendJsonField("iss", iss, json);
      AppendJsonField("scope", scope, json);
      AppendJsonField("aud", jwtAudience, json);
      AppendJsonField("iat", now, json);
      AppendJsonField("exp", now + jwtValidityTime, json);
      AppendJsonField("sub", sub, json);
      EndJsonObject(json);
      // Any algorithm other than RS256 (compared case-insensitively) throws
      // ErrorInvalidJwtAlgorithm after the header and claims are built.
      data += "." + StringUtil.Encode(14, json.ToText());

      // signature
      // PKCS1 V1.5 signature with SHA256 hashing
      if (!IsEmpty(jwtSignatureAlgorithm) && StringUtil.EqualsIgnoreCase(jwtSignatureAlgorithm, AlgorithmRs256))
        data += "." + StringUtil.BytesToString(StringUtil.EncodeBytes(14, SignJwt(data, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
      else
        throw new NativeException(ErrorInvalidJwtAlgorithm, "Invalid JWT signature algorithm.");
      return data;
    }

    public string GetCacheFilePath() {
      return cacheFilePath;
    }

    public void SetCacheFilePath(string path) {
      cacheFilePath = path;
    }

    public bool GetUseHostedOAuth() {
      return useHostedOAuth;
    }

    public void SetUseHostedOAuth(bool value) {
      useHostedOAuth = value;
    }

    public virtual bool GetAllowLaunchBrowser() {
      return allowLaunchBrowser;
    }

    public void SetAllowLaunchBrowser(bool value) {
      allowLaunchBrowser = value;
    }

    /// <summary>
    /// Implicit-style flow: the token comes back through the redirect and HandleRedirect fills
    /// accessToken, so no token request is posted. Unlike AuthorizeInBrowser, it launches without
    /// waiting for the browser command to exit, raises no redirect errors, and returns without
    /// waiting when no embedded server is listening.
    /// </summary>
    private void GetTokenImplicit() {
      if (!IsEmpty(accessToken))
        return;
      // Fails early when browser launches are disabled, before any server starts.
      if (!GetAllowLaunchBrowser())
        throw new NativeException(ErrorBrowserLaunchDisabled, "AllowLaunchBrowser is false, launch browser failed.");
      if (IsEmpty(redirectUri)) {
        if (!this.webServer.IsListening())
          StartWebServer();
        redirectUri = (this.IsSecureWebServer() ? "https" : "http") + "://" + this.webServerHost + ":" + this.webServer.GetPort();
      }
      if (regenerateAuthUrl)
        authorizationUrl = BuildAuthorizationUrl();
      regenerateAuthUrl = true;
      // open the default browser with the authorization url
      string[] cmd = new string[]{GetBrowserCommand()};
      // grantType 3 blanks the browser command unless the listener supplies one.
      if (grantType == 3)
        cmd[0] = ""; // do not launch a browser when acting as client and app only
      string[] x = new string[]{authorizationUrl};
      RaiseLaunchBrowser(x, cmd);
      authorizationUrl = x[0];
      if (!IsEmpty(cmd[0])) {
        LogInfo("Launching a browser with the authorization URL: " + authorizationUrl);
        LaunchProcess(cmd[0], authorizationUrl, false, createNoWindow);
      }
      // listen to the redirect to finish authorization process
      if (webServer.IsListening()) {
        webServer.SetRunning(true);
        if (browserResponseTimeout > 0)
          browserDeadline = Asn1Support.ArrayUtil.CurrentTimeMillis() + browserResponseTimeout * MillisecondsPerSecond;
        while (webServer.IsRunning() && !cancelled) {
          // Both the client and the embedded server are polled on each pass.
          Poll();
          webServer.Poll();
          if (cancelled) 
            webServer.SetRunning(false);
          if (browserResponseTimeout > 0 && Asn1Support.ArrayUtil.CurrentTimeMillis() > browserDeadline) {
            webServer.SetRunning(false); // Timeout
            StopWebServer();
            throw new NativeException(201, "Timeout.");
          }
        }
        if (!reuseWebServer)
          StopWebServer();
      }
    }
    
    /// <summary>
    /// When a username is set, it is sent together with client_id, and the client secret serves as
    /// the password. Without a username, the client id itself is sent as the username. The same
    /// pair is also set as HTTP credentials for the post and cleared afterwards.
    /// </summary>
    private void GetTokenPassword() {
      TextBuffer form = new TextBuffer();
      if (username.Length > 0) {
        form.Append("client_id=");
        form.AppendEncoded(clientId);
        form.Append("&username=");
        form.AppendEncoded(username);
      } else {
        form.Append("username=");
        form.AppendEncoded(clientId);
      }
      form.Append("&password=");
      form.AppendEncoded(this.clientSecret);
      if (scope.Length > 0) {
        form.Append("&scope=");
        form.AppendEncoded(scope);
      }
      if (!HasFormVar("grant_type"))
        form.Append("&grant_type=password");
      // Add custom form variables to the query.
      for (int i = 0; i < this.formVarNames.GetCount(); i++) {
        form.Append("&");
        form.Append(formVarNames.Get(i));
        form.Append("=");
        form.AppendEncoded(formVarValues.Get(i));
      }
      try {
        SetUsername(username.Length > 0 ? username : clientId);
        SetPassword(clientSecret);
        PostTokenRequest(serverTokenUrl, form.GetText(), true);
      } finally {
        SetUsername("");
        SetPassword("");
      }
    }

    // OAuth 2.0 Client Credential Grant Flow
    private void GetTokenClientCredentials() {
      // A separator is added only when the form already has text, so a caller-supplied grant_type
      // doesn't leave a leading & before scope or the form variables.
      TextBuffer form = new TextBuffer();
      if (!HasFormVar("grant_type"))
        form.Append("grant_type=client_credentials");
      if (scope.Length > 0) {
        if (form.GetLength() > 0)
          form.Append("&");
        form.Append("scope=");
        form.AppendEncoded(scope);
      }
      // Add custom form variables to the query.
      for (int i = 0; i < this.formVarNames.GetCount(); i++) {
        if (form.GetLength() > 0)
          form.Append("&");
        form.Append(formVarNames.Get(i));
        form.Append("=");
        form.AppendEncoded(formVarValues.Get(i));
      }
      try {
        // includeClientCredsInBody puts the credentials in the form; otherwise they go as HTTP
        // username and password. Either way they are cleared in the finally block.
        if (includeClientCredsInBody) {
          form.Append("&client_id=");
          form.AppendEncoded(clientId);
          if (!IsEmpty(this.clientSecret)) {
            form.Append("&client_secret=");
            form.AppendEncoded(this.clientSecret);
          }
        } else {
          SetUsername(clientId);
          SetPassword(clientSecret);
        }
        PostTokenRequest(serverTokenUrl, form.GetText(), true);
      } finally {
        SetUsername("");
        SetPassword("");
      }
    }
    /// <summary>
    /// Exact, case-sensitive name match; a caller-set grant_type suppresses the default grant_type
    /// that each flow would add.
    /// </summary>
    private bool HasFormVar(string name) {
      for (int i = 0; i < formVarNames.GetCount(); i++)
        if (formVarNames.Get(i).Equals(name))
          return true;
      return false;
    }

    /// <summary>
    /// Builds the admin consent URL up front and turns regeneration off, so AuthorizeInBrowser
    /// launches exactly that URL. The saved flag is restored even on failure, and a redirect
    /// without a tenant counts as a failure.
    /// </summary>
    private void GetAdminConsent() {
      authorizationUrl = BuildAuthorizationUrl();
      bool savedRegenerate = regenerateAuthUrl;
      try {
        regenerateAuthUrl = false;
        AuthorizeInBrowser(false, true);
      } finally {
        regenerateAuthUrl = savedRegenerate;
      }
      if (adminConsentTenant.Length == 0)
        throw new NativeException(ErrorAuthFailed, "Failed to get tenant");
    }
    /// <summary>
    /// Signs the bytes with SHA-256 using the certificate chosen by store type, store, password and
    /// subject. Any failure becomes ErrorJwtSignature with the cause attached.
    /// </summary>
    private static byte[] SignJwt(string m, int alg, string cert, string storepassword, string subject)
    {
      try {
        return SignatureService.SignData(new Certificate2(alg, cert, storepassword, subject), StringUtil.ToUtf8Bytes(m), "sha256");
      } catch (Exception e) {
        throw new NativeException(e, ErrorJwtSignature, "The JWT signature operation failed: " + NativeException.GetMessage(e));
      }
    }
    /// <summary>
    /// Writes "key":value, with quotes only around strings, followed by a trailing comma that
    /// EndJsonObject removes; null and empty strings write nothing. For example, ("typ","JWT") then
    /// ("iat",1000) give {"typ":"JWT","iat":1000} once closed.
    /// </summary>
    private static void AppendJsonField(string key, object o, Asn1Support.TextBuffer json) {
      if (o == null || o is string && "".Equals(o)) return;
      json.AppendString("\"").AppendString(key).AppendString("\":");
      if (o is string) json.AppendString("\"");
      json.AppendString(EscapeJson(o == null ? "" : o.ToString()));
      if (o is string) json.AppendString("\"");
      json.AppendString(",");
    }
    private static void BeginJsonObject(Asn1Support.TextBuffer json) {json.AppendString("{");}
    /// <summary>
    /// Drops the last comma so the object stays valid JSON; an object with no fields becomes {}.
    /// </summary>
    private static void EndJsonObject(Asn1Support.TextBuffer json) {
      if (json.Length > 0 && json[json.Length - 1] == ',')
        json.SetLength(json.Length - 1);
      json.AppendString("}");
    }
    /// <summary>
    /// Escapes the quote, backslash, forward slash, newline, carriage return, tab, backspace and
    /// form-feed characters; every other character is copied as it is.
    /// </summary>
    private static string EscapeJson(string value) {
      string result = "";
      for (int i = 0; i < value.Length; i++) {
        char c = value[i];
        if (c == '\"') result += "\\\"";
        else if (c == '\n') result += "\\n";
        else if (c == '\r') result += "\\r";
        else if (c == '\t') result += "\\t";
        else if (c == '\b') result += "\\b";
        else if (c == '\f') result += "\\f";
        else if (c == '\u002f') result += "\\/";
        else if (c == '\\') result += "\\\\";
        else result += c.ToString();
      }
      return result;
    }
    /// <summary> Read the value at the XPath (JSON pointer notation) if it exists, or returns empty string.</summary>
    private static string ReadJsonPath(HttpClient xml, string nav) {
      // Parser errors are swallowed, so a missing or malformed field reads as an empty string.
      try {
        if (xml.HasXPath(nav)) {
          xml.SetXPath(nav);
          return xml.GetText();
        }
      } catch (System.Exception) {}
      return "";
    }
    /// <summary>
    /// The property getter reports RS256 under the RSA-SHA256 name, and SetJwtAlgorithmName maps
    /// that name back, so a round trip keeps jwtSignatureAlgorithm at RS256.
    /// </summary>
    private string GetJwtAlgorithmName() {
      // Map non standard JWT algorithm names.
      if (SameText(jwtSignatureAlgorithm, AlgorithmRs256))
        return AlgorithmRsaSha256;
      return jwtSignatureAlgorithm;
    }
    private void SetJwtAlgorithmName(string value) {
      // Support non standard JWT algorithm names for backward compatibility.
      if (SameText(value, AlgorithmRsaSha256))
        jwtSignatureAlgorithm = AlgorithmRs256;
      else
        jwtSignatureAlgorithm = value;
    }
    /// <summary>
    /// Device flow over two calls. The first call, with no device code yet, requests one through
    /// BuildAuthorizationUrl, leaves the verification URL in authorizationUrl and throws so the
    /// user can act. The next call finds the device code in authorizationCode and polls for the
    /// token.
    /// </summary>
    private void GetTokenDevice() {
      if (!IsEmpty(accessToken))
        return;
      if (IsEmpty(authorizationCode))
      {
        this.authorizationUrl = this.BuildAuthorizationUrl();
        throw new NativeException(ErrorNoAuthCode, "DeviceUserCode must be set before calling this method.");
      }
      PollDeviceToken();
    }
    /// <summary>
    /// Keeps a single form variable named resource, replacing its value when it already exists, so
    /// discovery can switch it to the service's resource id.
    /// </summary>
    private void SetOffice365Resource(string value) {
      int idx = formVarNames.IndexOf("resource");
      if (idx > -1)
        formVarValues.Set(idx, value);
      else {
        formVarNames.Add("resource");
        formVarValues.Add(value);
      }
    }
    private string GetOffice365Resource() {
      int idx = formVarNames.IndexOf("resource");
      if (idx > -1)
        return formVarValues.Get(idx);
      return "";
    }
    private string CreateCodeChallenge(){
      // Verifier: 32 random bytes give 44 base64 characters ending in one "=", which the split
      // drops, leaving 43. The + and / characters become - and _ so the value is safe in a URL.
      pkceVerifier = StringUtil.ToBase64(CryptoFacade.GetRandomBytes(32));
      pkceVerifier = StringUtil.Split(pkceVerifier, "=")[GrantDefault];
      pkceVerifier = pkceVerifier.Replace("+", "-");
      pkceVerifier = pkceVerifier.Replace("/", "_");
      // Method 1 sends the verifier itself as the challenge; method 2 sends its SHA-256 hash,
      // base64url encoded without padding. Any other value yields an empty challenge, which
      // AddQueryParameter leaves out.
      if (pkceMethod == 1) {
        return pkceVerifier;
      } else if (pkceMethod == 2) {
        string challenge = "";
        try {
          // The SHA-256 challenge is shortened the same way to 43 characters; a hashing failure
          // also yields an empty challenge.
          challenge = StringUtil.ToBase64(CryptoFacade.ComputeHash("SHA256", StringUtil.ToBytes(pkceVerifier)));
          challenge = StringUtil.Split(challenge, "=")[GrantDefault].Replace("+", "-").Replace("/", "_");
        } catch (System.Exception) {}
        return challenge;
      } else
        return "";
    }

    /// <summary>Sets the value of a field in the collection of custom parameters that will be included in the authorization URL.</summary>
    public void SetParameter(string name, string value) {
      // Names are lowercased so FindParameter, which lowercases its search, can find them. An
      // existing caller entry is updated; otherwise a new enabled entry is added.
      name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      int idx = FindParameter(name, true);
      if (idx >= GrantDefault)
        ((NameValueEntry)parameters[idx]).SetValue(value);
      else
        parameters.Add(new NameValueEntry(name.ToLower(System.Globalization.CultureInfo.InvariantCulture), value));
    }
    
    /// <summary>Allows a consumer of this component to easily view a particular parameter that was returned by the server.</summary>
    /// <param name="name">The name of the parameter</param>
    /// <returns>The value of the parameter</returns>
    public string GetParameter(string name) {
      return GetParameterValue(name);
    }

    /// <summary>Gets the OAuth Authorization token.</summary>
    public virtual string AcquireToken() {
      // A held refresh token takes precedence over every grant: when one is present, only a
      // refresh request is made.
      cancelled = false;
      if (IsEmpty(refreshToken)) {
        // grantType 0 and 3 dispatch on authFlow, 1 uses a caller-supplied code, 2 runs the device
        // flow and 4 uses a signed JWT. Other values post nothing, so they fail the access-token
        // check below when a token is required.
        switch (grantType) {
          case FlowDefault:
          case FlowClientCredentials:
            switch (authFlow) {
              case FlowAuthorizationCode:
                this.GetTokenImplicit();
                break;
              case FlowPassword:
                this.GetTokenPassword();
                break;
              case FlowClientCredentials:
                this.GetTokenClientCredentials();
                break;
              case FlowAdminConsent:
                this.GetAdminConsent();
                // Admin consent yields no token, so it returns an empty string before the token
                // checks run.
                return "";
              case GrantDefault:
              default:
                this.GetTokenWebServer();
                break;
            }
            break;
          case FlowAuthorizationCode:
            GetTokenWithCode();
            break;
          case GrantDevice:
            GetTokenDevice();
            break;
          case FlowAdminConsent:
            GetTokenJwt();
            break;
          default:
            break;
        }
      } else {
        RequestToken(true);
      }

      // Only Bearer tokens are returned; a MAC token type set by the server throws
      // ErrorUnsupportedTokenType even when a token arrived.
      if (GetRequireAccessToken() && IsEmpty(accessToken))
        throw new NativeException(ErrorNoAccessToken, "The server did not return an access token.");
      if (tokenType != GrantDefault)
        throw new NativeException(ErrorUnsupportedTokenType, "Unsupported token type. Only the Bearer token type is allowed.");
      // The result has the form "Bearer <token>", with the token passed through StringUtil.Encode
      // when encodeBearerToken is on.
      return ("Bearer " + (encodeBearerToken ? StringUtil.Encode(3, accessToken) : accessToken));
    }
    
    /// <summary>Gets the URL that will kick off the authorization process.</summary>
    public virtual string BuildAuthorizationUrl() {
      // Builds the URL from serverAuthUrl plus the enabled parameters; values from the fields are
      // added only when no caller entry of the same name exists. Admin consent uses the fixed
      // Microsoft endpoint instead, and the device grant returns the verification URL from a
      // device-code request.
      if (IsEmpty(clientId))
        throw new NativeException(ErrorNoClientId, "The ClientId property must be set before calling this method.");
      TextBuffer url = new TextBuffer();
      if (authFlow == FlowAdminConsent) {
        url.SetText("https://login.microsoftonline.com/common/adminconsent?");
        AddQueryParameter("client_id", clientId);
        AddQueryParameter("redirect_uri", redirectUri);
        AddQueryParameter("state", state);
        foreach (NameValueEntry qs in parameters) {
          if (qs.IsEnabled()) {
            url.AppendEncoded(qs.GetName());
            url.AppendChar('=');
            url.AppendEncoded(qs.GetValue());
            url.AppendChar('&');
          }
        }
        // Drops the trailing & after the last parameter; when there are no parameters, it drops
        // the ? instead.
        url.SetLength(url.GetLength() - 1);
        return url.GetText();
      }
      if (IsEmpty(serverAuthUrl))
        throw new NativeException(ErrorNoServerAuthUrl, "The ServerAuthURL property must be set before calling this method.");
      if (grantType == GrantDevice) {
        // device flow
        this.RequestDeviceCode();
        if (StringUtil.IsNullOrEmpty(GetResponseParam("verification_url")))
          return GetResponseParam("verification_uri");
        else
          return GetResponseParam("verification_url");
      }
      url.SetText(serverAuthUrl);
      char separator = serverAuthUrl.IndexOf("?", StringComparison.OrdinalIgnoreCase) < 0 ? '?' : '&';
      url.AppendChar(separator);
      AddQueryParameter("client_id", clientId);
      // A caller-set response type wins. Otherwise authFlow 1 under grant 0 or 3 asks for token,
      // and every other combination asks for code.
      string customResponseType = GetResponseType();
      if (StringUtil.IsNullOrEmpty(customResponseType))
        AddQueryParameter("response_type", IsAuthFlow(FlowAuthorizationCode) ? "token" : "code");
      else
        AddQueryParameter("response_type", customResponseType);
      AddQueryParameter("redirect_uri", redirectUri);
      AddQueryParameter("scope", scope);
      AddQueryParameter("response_mode", responseMode);
      AddQueryParameter("state", state);
      // The challenge goes out only under authFlow 0. Method 2 adds S256, while method 1 leaves
      // code_challenge_method out.
      if (authFlow == GrantDefault && pkceMethod != GrantDefault) {
        AddQueryParameter("code_challenge", CreateCodeChallenge());
        if (pkceMethod == GrantDevice)
          AddQueryParameter("code_challenge_method", "S256");
      }
      foreach (NameValueEntry qs in parameters) {
        if (qs.IsEnabled()) {
          url.AppendEncoded(qs.GetName());
          url.AppendChar('=');
          url.AppendEncoded(qs.GetValue());
          url.AppendChar('&');
        }
      }
      url.SetLength(url.GetLength() - 1);
      return url.GetText();
    }

    /// <summary>Returns a token, from the cache when it is still valid, otherwise by refreshing or requesting a new one.</summary>
    public string GetOAuthToken(bool startWebServer) {
      // Holds syncRoot for the whole exchange, so concurrent callers run one after another. A
      // cached token is reused while less than 90% of its lifetime has passed; one stored at time
      // T with a 3600-second lifetime is served until T + 3,240,000 ms.
      lock (syncRoot) {
        string[] cachedToken = new string[] { "" };
        string[] cachedRefreshToken = new string[] { "" };
        long[] timestamp = new long[1];
        long[] tokenExpiresIn = new long[1];
        LookupCache(cachedToken, cachedRefreshToken, timestamp, tokenExpiresIn);
        // OnReadToken lets a subclass replace the cached values before they are checked; the
        // one-element arrays act as out parameters.
        OnReadToken(GetAuthFlow(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope(), cachedToken, cachedRefreshToken, timestamp, tokenExpiresIn);
        if (cachedToken[0].Length > 0 && Asn1Support.ArrayUtil.CurrentTimeMillis() < timestamp[0] + tokenExpiresIn[0] * 1000L * 0.9)
          return cachedToken[0];
        // With hosted OAuth, the redirect goes to a fixed relay URI, and state carries the base64
        // of the local server address. With a caller-set redirect URI, the server starts and only
        // state is set. Neither happens when startWebServer is false.
        if (startWebServer) {
          if (GetUseHostedOAuth()) {
            SetRedirectUri("https://auth-relay.example/oauth");
            StartWebServer();
            SetState(StringUtil.ToBase64(StringUtil.ToUtf8Bytes("http://localhost:" + GetWebServerPort().ToString())));
          } else if (!GetRedirectUri().Equals("")) {
            StartWebServer();
            SetState(StringUtil.ToBase64(StringUtil.ToUtf8Bytes("http://localhost:" + GetWebServerPort().ToString())));
          }
        }
        // The cached refresh token is used when the cached access token is missing or past 90% of
        // its lifetime; AcquireToken then takes the refresh path.
        if (cachedRefreshToken[0].Length > 0 && (cachedToken[0].Length == 0 || Asn1Support.ArrayUtil.CurrentTimeMillis() >= timestamp[0] + tokenExpiresIn[0] * 1000L * 0.9)) {
          LogInfo("Refreshing OAuth token.");
          SetRefreshToken(cachedRefreshToken[0]);
        } else {
          LogInfo("Getting OAuth token.");
        }
        string token = AcquireToken();
        // The Bearer prefix is stripped so that the cache and OnStoreToken receive the bare token.
        if (token.StartsWith("Bearer ", StringComparison.Ordinal))
          token = StringUtil.SubstringFrom(token, "Bearer ".Length);
        timestamp[0] = Asn1Support.ArrayUtil.CurrentTimeMillis();
        tokenExpiresIn[0] = GetRemainingSeconds();
        LogInfo(TextBuffer.Format("OAuth token obtained. (token=%s, refresh_token=%s, timestamp=%lld, expire=%lld)", new object[] { MaskedValue, MaskedValue, timestamp[0], tokenExpiresIn[0] }));
        // The token is cached under the key built from the current settings, timestamped now with
        // the server's lifetime, and written to the cache file when a path is set.
        StoreCacheEntry(GetCacheKey(), token, GetRefreshToken(), timestamp[0], tokenExpiresIn[0], true);
        OnStoreToken(GetAuthFlow(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope(), token, GetRefreshToken(), timestamp[0], tokenExpiresIn[0]);
        if (startWebServer && webServer.IsListening())
          StopWebServer();
        return token;
      }
    }

    /// <summary>
    /// Runs the browser authorization, with the embedded server forced on, only when no code is
    /// held.
    /// </summary>
    public void EnsureAuthorizationCode() {
      if (IsEmpty(authorizationCode))
        AuthorizeInBrowser(false, true);
    }

    /// <summary>
    /// Keeps at most one entry per key. An existing entry's four values are removed from the
    /// highest index down so that earlier removals don't shift later ones; for key index 1 that
    /// removes 7, 6, 5, then 4. The new entry is appended at the end.
    /// </summary>
    private void StoreCacheEntry(string key, string token, string refresh, long timestamp, long tokenExpiresIn, bool persist) {
      int index = cacheKeys.IndexOf(key);
      if (index >= 0) {
        cacheKeys.RemoveAt(index);
        cacheValues.RemoveAt(index * 4 + 3);
        cacheValues.RemoveAt(index * 4 + 2);
        cacheValues.RemoveAt(index * 4 + 1);
        cacheValues.RemoveAt(index * 4);
      }
      cacheKeys.Add(key);
      cacheValues.Add(token);
      cacheValues.Add(refresh);
      cacheValues.Add(timestamp.ToString());
      cacheValues.Add(tokenExpiresIn.ToString());
      if (persist)
        WriteCacheFile(key);
    }

    /// <summary>
    /// Writes only the given key's entry, replacing the whole file: the key lines followed by the
    /// four OauthToken* lines. The key already ends with CRLF, so the lines join cleanly. Nothing
    /// is written when no path is set.
    /// </summary>
    private void WriteCacheFile(string key) {
      if (cacheFilePath.Length == 0)
        return;
      bool locked = false;
      LogInfo("Writing OAuth token information to file '" + cacheFilePath + "'.");
      try {
        int index = cacheKeys.IndexOf(key);
        string content = key + "OauthToken=" + cacheValues[index * 4] + "\r\nOauthRefreshToken=" + cacheValues[index * 4 + 1] + "\r\nOauthTokenTimestamp=" + cacheValues[index * 4 + 2] + "\r\nOauthTokenExpiresIn=" + cacheValues[index * 4 + 3];
        LockFile(cacheFilePath);
        locked = true;
        WriteFile(StringUtil.ToAsciiBytes(content), cacheFilePath);
        UnlockFile(cacheFilePath);
        locked = false;
      } catch (System.Exception ex) {
        // Lock and write failures surface as ErrorFileWrite, and the finally block releases a lock
        // that is still held.
        throw new NativeException(ErrorFileWrite, "Failed to write OAuth token information to file '" + cacheFilePath + "'. " + NativeException.GetMessage(ex));
      } finally {
        if (locked)
          UnlockFile(cacheFilePath);
      }
    }

    /// <summary>
    /// Deletes any existing file first, then writes the bytes to a new one; errors while closing
    /// are ignored.
    /// </summary>
    private static void WriteFile(byte[] data, string path) {
      Asn1Support.FileOutputStream output = null;
      try {
        Asn1Support.ExpiryInfo file = new Asn1Support.ExpiryInfo(path);
        if (file.Exists())
          file.Delete();
        output = new Asn1Support.FileOutputStream(path, "w");
        output.Write(data, 0, data.Length);
      } catch (System.Exception ex) {
        throw new NativeException(ex);
      } finally {
        if (output != null) {
          try {
            output.Close();
          } catch (System.IO.IOException) {}
        }
      }
    }

    /// <summary>
    /// Cooperative lock through a sibling .lock file; for cache.txt that is cache.txt.lock. It
    /// succeeds when it creates the file and deletes a lock older than LockTimeoutMs as stale. It
    /// retries, calling Poll between attempts, until LockTimeoutMs has passed.
    /// </summary>
    private void LockFile(string path) {
      string lockPath = path + ".lock";
      long deadline = Asn1Support.ArrayUtil.CurrentTimeMillis() + LockTimeoutMs;
      string error = null;
      while (Asn1Support.ArrayUtil.CurrentTimeMillis() < deadline) {
        Asn1Support.ExpiryInfo lockFile = new Asn1Support.ExpiryInfo(lockPath);
        if (!lockFile.Exists()) {
          try {
            if (lockFile.CreateNewFile()) {
              LogInfo("Locked file '" + path + "' successfully.");
              return;
            }
            if (error == null)
              error = "Lock file '" + path + "' failed.";
          } catch (System.IO.IOException ex) {
            if (error == null)
              error = NativeException.GetMessage(ex);
          }
        } else if (lockFile.LastModified() < Asn1Support.ArrayUtil.CurrentTimeMillis() - LockTimeoutMs) {
          try {
            lockFile.Delete();
          } catch (System.Exception) {}
        }
        Poll();
      }
      if (error == null)
        error = "The file '" + path + "' is already locked by another process.";
      // The first error seen is reported; when there was none, the lock was held by someone else
      // the whole time.
      throw new NativeException(0, error);
    }

    /// <summary>
    /// Deletes the .lock file, retrying until LockTimeoutMs has passed; a lock that is already
    /// missing counts as released.
    /// </summary>
    private void UnlockFile(string path) {
      string lockPath = path + ".lock";
      string error = null;
      long deadline = Asn1Support.ArrayUtil.CurrentTimeMillis() + LockTimeoutMs;
      while (Asn1Support.ArrayUtil.CurrentTimeMillis() < deadline) {
        Asn1Support.ExpiryInfo lockFile = new Asn1Support.ExpiryInfo(lockPath);
        if (!lockFile.Exists())
          return;
        try {
          if (lockFile.Delete()) {
            LogInfo("Unlocked file '" + path + "' successfully.");
            return;
          }
        } catch (System.Exception ex) {
          if (error == null)
            error = NativeException.GetMessage(ex);
        }
        Poll();
      }
      if (error == null)
        error = "Unlocking file '" + path + "' failed.";
      throw new NativeException(0, error);
    }

    private string GetCacheKey() {
      return BuildCacheKey(GetAuthFlow(), GetClientId(), GetClientSecret(), GetServerAuthUrl(), GetServerTokenUrl(), GetScope());
    }

    /// <summary>
    /// The key is six key=value lines joined and ended by CRLF, so any change in flow, client id,
    /// secret, URLs or scope selects a different entry.
    /// </summary>
    private string BuildCacheKey(int flow, string id, string secret, string authUrl, string tokenUrl, string tokenScope) {
      return "OauthGrantType=" + flow.ToString() + "\r\nOauthClientID=" + id + "\r\nOauthClientSecret=" + secret + "\r\nOauthServerAuthURL=" + authUrl + "\r\nOauthServerTokenURL=" + tokenUrl + "\r\nOauthAuthorizationScope=" + tokenScope + CrLf;
    }

    /// <summary>
    /// Loads the file only when the in-memory cache is empty. When no key matches, the out values
    /// stay untouched at empty strings and 0.
    /// </summary>
    private void LookupCache(string[] token, string[] refresh, long[] timestamp, long[] tokenExpiresIn) {
      if (cacheKeys.Count == 0)
        ReadCacheFile();
      int index = cacheKeys.IndexOf(GetCacheKey());
      if (index < 0)
        return;
      token[0] = cacheValues[index * 4];
      refresh[0] = cacheValues[index * 4 + 1];
      timestamp[0] = long.Parse(cacheValues[index * 4 + 2]);
      tokenExpiresIn[0] = long.Parse(cacheValues[index * 4 + 3]);
    }

    /// <summary>
    /// Replaces the in-memory cache with the single entry stored in the file. Missing required
    /// fields and parse failures are reported through OnError rather than thrown, and they leave
    /// the cache empty; scope alone may be blank.
    /// </summary>
    private void ReadCacheFile() {
      cacheKeys.Clear();
      cacheValues.Clear();
      if (cacheFilePath.Length == 0)
        return;
      bool locked = false;
      LogInfo("Reading OAuth token information from file '" + cacheFilePath + "'.");
      try {
        Asn1Support.ExpiryInfo file = new Asn1Support.ExpiryInfo(cacheFilePath);
        if (!file.Exists() || !file.IsFile()) {
          LogInfo("File '" + cacheFilePath + "' doesn't exist.");
          return;
        }
        LockFile(cacheFilePath);
        locked = true;
        byte[] data = KeyCodec.ReadFileBytes(cacheFilePath);
        UnlockFile(cacheFilePath);
        locked = false;
        string content = StringUtil.FromUtf8Bytes(data);
        string cachedGrantType = "";
        string cachedClientId = "";
        string cachedClientSecret = "";
        string cachedAuthUrl = "";
        string cachedTokenUrl = "";
        string cachedScope = "";
        string cachedToken = "";
        string cachedRefreshToken = "";
        string cachedTimestamp = "";
        string cachedExpiresIn = "";
        string[] lines = StringUtil.SplitLines(content, CrLf, true);
        for (int i = 0; i < lines.Length; i++) {
          string line = lines[i];
          // A line such as "OauthAuthorizationScope=" gets a trailing space before splitting, so
          // the split has a value part to return.
          if (lines[i].Length > 0 && line.EndsWith("=", StringComparison.Ordinal))
            lines[i] = line + " ";
          string[] pair = StringUtil.SplitPair(lines[i], "=", true, true);
          if (pair.Length != 2) {
            LogInfo("Invalid OAuth cache file line '" + lines[i] + "', ignoring it.");
            continue;
          }
          // Unknown keys are ignored, and a key that repeats keeps its last value.
          if (pair[0].Equals(OauthGrantType))
            cachedGrantType = pair[1];
          if (pair[0].Equals(OauthClientID))
            cachedClientId = pair[1];
          if (pair[0].Equals(OauthClientSecret))
            cachedClientSecret = pair[1];
          if (pair[0].Equals(OauthServerAuthURL))
            cachedAuthUrl = pair[1];
          if (pair[0].Equals(OauthServerTokenURL))
            cachedTokenUrl = pair[1];
          if (pair[0].Equals(OauthAuthorizationScope))
            cachedScope = pair[1];
          if (pair[0].Equals(OauthToken))
            cachedToken = pair[1];
          if (pair[0].Equals(OauthRefreshToken))
            cachedRefreshToken = pair[1];
          if (pair[0].Equals(OauthTokenTimestamp))
            cachedTimestamp = pair[1];
          if (pair[0].Equals(OauthTokenExpiresIn))
            cachedExpiresIn = pair[1];
        }
        if (cachedGrantType.Length == 0)
          throw new System.Exception("'OauthGrantType' is missing.");
        if (cachedClientId.Length == 0)
          throw new System.Exception("'OauthClientID' is missing.");
        if (cachedClientSecret.Length == 0)
          throw new System.Exception("'OauthClientSecret' is missing.");
        if (cachedAuthUrl.Length == 0)
          throw new System.Exception("'OauthServerAuthURL' is missing.");
        if (cachedTokenUrl.Length == 0)
          throw new System.Exception("'OauthServerTokenURL' is missing.");
        if (cachedTimestamp.Length == 0)
          throw new System.Exception("'OauthTokenTimestamp' is missing.");
        if (cachedExpiresIn.Length == 0)
          throw new System.Exception("'OauthTokenExpiresIn' is missing.");
        if (cachedToken.Length == 0 && cachedRefreshToken.Length == 0)
          throw new System.Exception("'OauthToken' and'OauthRefreshToken' is missing.");
        string key = BuildCacheKey(int.Parse(cachedGrantType), cachedClientId, cachedClientSecret, cachedAuthUrl, cachedTokenUrl, cachedScope);
        StoreCacheEntry(key, cachedToken, cachedRefreshToken, long.Parse(cachedTimestamp), long.Parse(cachedExpiresIn), false);
        LogInfo("Loaded OAuth cache file '" + cacheFilePath + "' successfully.");
      } catch (System.Exception ex) {
        OnError(ErrorIo, "Failed to read OAuth token information from file '" + cacheFilePath + "'. " + NativeException.GetMessage(ex));
      } finally {
        if (locked)
          UnlockFile(cacheFilePath);
      }
    }

    /// <summary>
    /// Hooks for subclasses; the base versions do nothing. OnReadToken may overwrite the
    /// one-element arrays to supply a token from some other store.
    /// </summary>
    public virtual void OnReadToken(int flow, string id, string secret, string authUrl, string tokenUrl, string tokenScope, string[] token, string[] refresh, long[] timestamp, long[] tokenExpiresIn) {
    }

    /// <summary>
    /// Called after each newly obtained token, with the same values that were just written to the
    /// cache.
    /// </summary>
    public virtual void OnStoreToken(int flow, string id, string secret, string authUrl, string tokenUrl, string tokenScope, string token, string refresh, long timestamp, long tokenExpiresIn) {
    }

    /// <summary>
    /// Starts the embedded server and points the redirect URI at it, overwriting any caller-set
    /// URI.
    /// </summary>
    public void UseLocalRedirect() {
      StartWebServer();
      redirectUri = (IsSecureWebServer() ? "https" : "http") + "://" + webServerHost + ":" + webServer.GetPort().ToString();
    }

    public void StopWebServer() {
      webServer.Stop();
    }

    /// <summary>
    /// Clears the OAuth state, then empties the base request's post data and sets its timeout to
    /// 60.
    /// </summary>
    public override void Reset() {
      ResetState();
      SetPostData(ByteConstants.Empty);
      base.ExecuteMethod(4);
      base.SetTimeout(60);
    }

    /// <summary>
    /// Sets the flag that the browser and device wait loops check, then cancels the base request.
    /// </summary>
    public override void CancelRequest() {
      cancelled = true;
      base.CancelRequest();
    }

    /// <summary>Asks the token information service about the current access token and collects the returned fields.</summary>
    public void ValidateAccessToken() {
      // Sends the token to tokenInfoUrl as an access_token query parameter and collects every
      // top-level field of the JSON reply, with names lowercased. If the request failed but still
      // returned JSON, it throws with the request's error code and the reply's error text.
      tokenInfoFieldValues.Clear();
      tokenInfoFieldNames.Clear();
      NativeException requestException = null;
      try {
        SetPostData(ByteConstants.Empty);
        SetUrl(tokenInfoUrl + "?access_token=" + GetAccessToken());
        ExecuteMethod(1);
      } catch (NativeException re) {
        requestException = re;
      }
      string response = TextEncoder.Decode(GetResponseBody());
      if (requestException != null && IsEmpty(response))
        throw requestException;
      string error = "";
      response = response.Trim();
      if (response.StartsWith("{", StringComparison.Ordinal)) {
        responseJson.Reset();
        responseJson.SetBuildDom(true);
        responseJson.SetRelaxed(true);
        responseJson.Parse(response);
        responseJson.SetXPath("/");
        for (PathNode node = responseJson.CurrentNode.GetFirstChild(); node != null; node = node.GetNextSibling()) {
          string name = node.GetName().ToLower(CultureInfo.InvariantCulture);
          string value = node.GetPathName();
          if (name.Equals("error"))
            error = value;
          tokenInfoFieldNames.Add(name);
          tokenInfoFieldValues.Add(value);
        }
      } else {
        throw new NativeException(ErrorServerResponse, "Unexpected response: " + response);
      }
      if (requestException != null)
        throw new NativeException(requestException.GetCode(), error);
    }

    /// <summary>
    /// Dispatches named configuration properties: a get returns the value, while a set stores it
    /// and falls through to return "". Some read-only names ignore sets, others pass them on, and
    /// unknown names go to the base class.
    /// </summary>
    protected internal override string HandleProperty(PropertyRequest request) {
      if (request.Is("AuthorizationURL")) {
        if (request.IsGet())
          return authorizationUrl;
        authorizationUrl = request.GetValue();
        // A non-empty URL turns regeneration off, so the next browser launch uses it as given;
        // clearing it turns regeneration back on.
        regenerateAuthUrl = IsEmpty(authorizationUrl);
      } else if (request.Is("WebServerHost")) {
        if (request.IsGet())
          return webServerHost;
        webServerHost = request.GetValue();
      } else if (request.Is("ReUseWebServer")) {
        if (request.IsGet())
          return reuseWebServer.ToString();
        reuseWebServer = request.GetBool();
      } else if (request.Is("AuthorizationTokenType")) {
        if (request.IsGet())
          return GetTokenTypeName();
        SetTokenType(request.GetValue());
      } else if (request.Is("WebServerResponse")) {
        if (request.IsGet())
          return GetWebServerResponse();
        SetWebServerResponse(request.GetValue());
      } else if (request.Is("WebServerFailedResponse")) {
        if (request.IsGet())
          return GetWebServerFailedResponse();
        SetWebServerFailedResponse(request.GetValue());
      } else if (request.Is("WebServerActive")) {
        if (request.IsGet())
          return IsWebServerActive() ? "True" : "False";
        // Setting true starts the server and points the redirect at it; setting false stops the
        // server.
        if (request.GetBool())
          UseLocalRedirect();
        else
          StopWebServer();
      } else if (request.Is("PollingInterval")) {
        if (request.IsGet())
          return pollingInterval.ToString();
        pollingInterval = request.GetInt();
      } else if (request.Is("BrowserResponseTimeout")) {
        if (request.IsGet())
          return browserResponseTimeout.ToString();
        browserResponseTimeout = request.GetInt();
      } else if (request.Is("DeviceUserCode") && request.IsGet()) {
        // Read from the user_code field of the last device-code reply.
        return GetResponseParam("user_code");
      } else if (request.Is("TokenInfoURL")) {
        if (request.IsGet())
          return tokenInfoUrl ?? "";
        tokenInfoUrl = request.GetString();
      } else if (request.Is("ValidateToken")) {
        // Any access to this name, get or set, runs the validation request.
        ValidateAccessToken();
      } else if (request.Is("TokenInfoFieldCount")) {
        if (request.IsGet())
          return tokenInfoFieldNames.Count.ToString();
      } else if (request.Is("TokenInfoFieldName")) {
        if (request.IsGet())
          return tokenInfoFieldNames[request.GetIndex()]?.ToString() ?? "";
      } else if (request.Is("TokenInfoFieldValue")) {
        if (request.IsGet())
          return tokenInfoFieldValues[request.GetIndex()]?.ToString() ?? "";
      } else if (request.Is("JWTCertStoreType")) {
        if (request.IsGet())
          return jwtCertStoreType.ToString();
        jwtCertStoreType = request.GetInt();
      } else if (request.Is("JWTCertStore")) {
        if (request.IsGet())
          return jwtCertStore;
        jwtCertStore = request.GetValue();
      } else if (request.Is("JWTCertStorePassword")) {
        if (request.IsGet())
          return jwtCertStorePassword;
        jwtCertStorePassword = request.GetValue();
      } else if (request.Is("JWTCertSubject")) {
        if (request.IsGet())
          return jwtCertSubject;
        jwtCertSubject = request.GetValue();
      } else if (request.Is("JWTIssuer")) {
        if (request.IsGet())
          return jwtIssuer;
        jwtIssuer = request.GetValue();
      } else if (request.Is("JWTAudience")) {
        if (request.IsGet())
          return jwtAudience;
        jwtAudience = request.GetValue();
      } else if (request.Is("JWTSubject")) {
        if (request.IsGet())
          return jwtSubject;
        jwtSubject = request.GetValue();
      } else if (request.Is("JWTSignatureAlgorithm")) {
        if (request.IsGet())
          return GetJwtAlgorithmName();
        SetJwtAlgorithmName(request.GetValue());
      } else if (request.Is("JWTValidityTime")) {
        if (request.IsGet())
          return jwtValidityTime.ToString();
        jwtValidityTime = request.GetInt();
      } else if (request.Is("JWTJSONKey")) {
        if (request.IsGet())
          return GetJwtJsonKey();
        SetJwtJsonKey(request.GetValue());
      } else if (request.Is("JWTServiceProvider")) {
        if (request.IsGet())
          return jwtServiceProvider.ToString();
        jwtServiceProvider = request.GetInt();
      } else if (request.Is("JWTPayload")) {
        if (request.IsGet())
          return jwtPayload;
      } else if (request.Is("JWTXPath")) {
        if (request.IsGet())
          return jwtJson.GetXPath();
        jwtJson.SetXPath(request.GetValue());
      } else if (request.Is("JWTXText")) {
        if (request.IsGet())
          return jwtJson.GetText();
      } else if (request.Is("JWTXChildCount")) {
        if (request.IsGet())
          return jwtJson.GetChildCount().ToString();
      } else if (request.Is("JWTXChildName")) {
        if (request.IsGet()) {
          int index = request.GetIndex();
          if (index >= 0 && index < jwtJson.GetChildCount())
            return ((PathNode)jwtJson.GetChildren()[index]).GetName();
        }
      } else if (request.Is("JWTXChildXText")) {
        if (request.IsGet()) {
          int index = request.GetIndex();
          if (index >= 0 && index < jwtJson.GetChildCount())
            return ((PathNode)jwtJson.GetChildren()[index]).GetPathName();
        }
      } else if (request.Is("JWTXElement")) {
        if (request.IsGet())
          return jwtJson.GetElement();
      } else if (request.Is("JWTXParent")) {
        if (request.IsGet())
          return jwtJson.GetParent();
      } else if (request.Is("JWTXSubTree")) {
        if (request.IsGet())
          return jwtJson.GetSubTree();
      } else if (request.Is("FormVarCount")) {
        if (request.IsGet())
          return formVarNames.GetCount().ToString();
        // Resizes both lists together so names and values stay aligned.
        int count = request.GetInt();
        formVarNames.SetCount(count);
        formVarValues.SetCount(count);
      } else if (request.Is("FormVarValue")) {
        int index = request.GetIndex();
        // An index past the end reads as empty, and a set at such an index is ignored.
        if (index >= formVarValues.GetCount())
          return "";
        if (request.IsGet())
          return formVarValues.Get(index);
        formVarValues.Set(index, request.GetValue());
      } else if (request.Is("FormVarName")) {
        int index = request.GetIndex();
        if (index >= formVarNames.GetCount())
          return "";
        if (request.IsGet())
          return formVarNames.Get(index);
        formVarNames.Set(index, request.GetValue());
      } else if (request.Is("Office365Resource")) {
        if (request.IsGet())
          return GetOffice365Resource();
        SetOffice365Resource(request.GetValue());
      } else if (request.Is("Office365ServiceCapability")) {
        if (request.IsGet())
          return office365ServiceCapability;
        office365ServiceCapability = request.GetValue();
      } else if (request.Is("Office365ServiceAPIVersion")) {
        if (request.IsGet())
          return office365ServiceApiVersion;
        office365ServiceApiVersion = request.GetValue();
      } else if (request.Is("Office365ServiceEndpoint")) {
        if (request.IsGet())
          return office365ServiceEndpoint;
      } else if (request.Is("IncludeEmptyRedirectURI")) {
        if (request.IsGet())
          return includeEmptyRedirect ? "True" : "False";
        includeEmptyRedirect = request.GetBool();
      } else if (request.Is("AccessTokenExp") && request.IsGet()) {
        return GetRemainingSeconds().ToString();
      } else if (request.Is("AuthMethod")) {
        if (request.IsGet())
          return authMethod.ToString();
        authMethod = request.GetInt();
      } else if (request.Is("CodeChallengeMethod") || request.Is("PKCEChallengeEncoding")) {
        if (request.IsGet())
          return pkceMethod.ToString();
        pkceMethod = request.GetInt();
      } else if (request.Is("DeviceGrantType")) {
        if (request.IsGet())
          return deviceGrantType;
        deviceGrantType = request.GetValue();
      } else if (request.Is("CreateNoWindow")) {
        if (request.IsGet())
          return createNoWindow.ToString();
        createNoWindow = request.GetBool();
      } else if (request.Is("EncodeBearerToken")) {
        if (request.IsGet())
          return encodeBearerToken ? "True" : "False";
        encodeBearerToken = request.GetBool();
      } else if (request.Is("ResponseSuccessHeading")) {
        if (request.IsGet())
          return successHeading;
        successHeading = request.GetString();
        // Clearing the cached page makes HandleRedirect rebuild it from the new text.
        webServerResponse = "";
      } else if (request.Is("ResponseSuccessMessage")) {
        if (request.IsGet())
          return successMessage;
        successMessage = request.GetString();
        webServerResponse = "";
      } else if (request.Is("ResponseFailureHeading")) {
        if (request.IsGet())
          return failureHeading;
        failureHeading = request.GetString();
        webServerFailedResponse = "";
      } else if (request.Is("ResponseFailureMessage")) {
        if (request.IsGet())
          return failureMessage;
        failureMessage = request.GetString();
        webServerFailedResponse = "";
      } else if (request.Is("ResponseHelpURL")) {
        if (request.IsGet())
          return helpUrl;
        helpUrl = request.GetString();
        // Links and images appear on both pages, so both are cleared and rebuilt on the next
        // redirect.
        ResetResponsePages();
      } else if (request.Is("ResponseLicenseURL")) {
        if (request.IsGet())
          return licenseUrl;
        licenseUrl = request.GetString();
        ResetResponsePages();
      } else if (request.Is("ResponseCompanyURL")) {
        if (request.IsGet())
          return companyUrl;
        companyUrl = request.GetString();
        ResetResponsePages();
      } else if (request.Is("ResponseProductURL")) {
        if (request.IsGet())
          return productUrl;
        productUrl = request.GetString();
        ResetResponsePages();
      } else if (request.Is("ResponseProductImage")) {
        if (request.IsGet())
          return productImage;
        productImage = request.GetString();
        ResetResponsePages();
      } else if (request.Is("ResponseCompanyImage")) {
        if (request.IsGet())
          return companyImage;
        companyImage = request.GetString();
        ResetResponsePages();
      } else if (request.Is("Microsoft365AdminConsentTenant") && request.IsGet()) {
        return adminConsentTenant;
      } else if (request.Is("Microsoft365AdminConsentError") && request.IsGet()) {
        return adminConsentError;
      } else if (request.Is("Microsoft365AdminConsentErrorDesc") && request.IsGet()) {
        return adminConsentErrorDesc;
      } else if (request.Is("Username") || request.Is("PasswordGrantUsername")) {
        if (request.IsGet())
          return username;
        username = request.GetString();
      } else if (request.Is("IncludeClientCredsInBody")) {
        if (request.IsGet())
          return includeClientCredsInBody.ToString();
        includeClientCredsInBody = request.GetBool();
      } else if (request.Is("PKCEVerifier")) {
        if (request.IsGet())
          return GetPkceVerifier();
        SetPkceVerifier(request.GetValue());
      } else if (request.Is("ResponseMode")) {
        if (request.IsGet())
          return responseMode;
        responseMode = request.GetString();
      } else if (request.Is("WebServerUseBackgroundThread")) {
        if (request.IsGet())
          return webServer.Config("UseBackgroundThread");
        // The setting is passed to the server as a config string, and the server's reply is
        // returned.
        return webServer.Config("UseBackgroundThread=" + request.GetBool().ToString());
      } else {
        return base.HandleProperty(request);
      }
      return "";
    }

    /// <summary>
    /// Binds the embedded server to webServerHost on the configured port.
    /// </summary>
    private void StartWebServer() {
      webServer.Start(webServerHost, GetWebServerPort());
    }

    /// <summary>
    /// Applies only when HideSensitiveData is on. URL, request-header and request-body logs get
    /// form-style values masked, and response bodies get JSON string values masked; other log types
    /// pass through unchanged.
    /// </summary>
    private string MaskSecrets(string message, string logType) {
      if (HideSensitiveData()) {
        if (logType.Equals(LogTypeRequestHeaders) || logType.Equals(LogTypeRequestBody) || logType.Equals(LogTypeUrl)) {
          message = MaskFormValue(message, "client_secret");
          message = MaskFormValue(message, "access_token");
          message = MaskFormValue(message, "id_token");
          message = MaskFormValue(message, "refresh_token");
          message = MaskFormValue(message, "password");
        } else if (logType.Equals(LogTypeResponseBody)) {
          message = MaskJsonValue(message, "access_token");
          message = MaskJsonValue(message, "refresh_token");
          message = MaskJsonValue(message, "id_token");
        }
      }
      return message;
    }

    private string MaskFormValue(string message, string name) {
      string marker = name + "=";
      int start = message.IndexOf(marker, StringComparison.Ordinal);
      if (start >= 0) {
        int valueStart = start + marker.Length;
        int valueEnd = valueStart;
        for (; valueEnd < message.Length; valueEnd++) {
          char c = message[valueEnd];
          if (c == '&' || c == ',' || c == ' ' || c == '\r' || c == '\n' || c == '\t')
            break;
        }
        if (valueEnd == message.Length - 1)
          valueEnd = message.Length;
        if (valueEnd > valueStart)
          message = message.Replace(StringUtil.SubstringRange(message, valueStart, valueEnd), MaskedValue);
      }
      return message;
    }

    /// <summary>
    /// Needs the exact text "name": with no space before the value. The quoted value after it,
    /// quotes included, is replaced by "******"; for example, "access_token":"xyz" becomes
    /// "access_token":"******".
    /// </summary>
    private string MaskJsonValue(string message, string name) {
      string marker = "\"" + name + "\":";
      int start = message.IndexOf(marker, StringComparison.Ordinal);
      if (start >= 0) {
        int open = message.IndexOf("\"", start + marker.Length, StringComparison.Ordinal);
        int close = message.IndexOf("\"", open + 1, StringComparison.Ordinal);
        if (close > 0 && close + 1 <= message.Length)
          message = message.Replace(StringUtil.SubstringRange(message, open, close + 1), "\"******\"");
      }
      return message;
    }

    /// <summary>
    /// Called on a thread other than the owner after it queues a redirect. It wakes waiters on
    /// syncRoot, then waits in 20 ms steps until the owner thread has drained the queue.
    /// </summary>
    private void WaitForDeferredQueue() {
      lock (syncRoot) {
        ThreadWaiter.NotifyAll(syncRoot);
        while (!deferredQueue.IsEmpty())
          ThreadWaiter.Wait(syncRoot, 20);
        ThreadWaiter.NotifyAll(syncRoot);
      }
    }

    private void ResetResponsePages() {
      webServerResponse = "";
      webServerFailedResponse = "";
    }

    /// <summary>
    /// Builds the optional help and license links and the product and company image blocks, leaving
    /// out each one whose setting is empty, and passes them to RenderResultHtml.
    /// </summary>
    private string BuildResultPage(string heading, string message) {
      string productBlock = "";
      string companyBlock = "";
      string helpLink = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
      string licenseLink = licenseUrl.Length > 0 ? "            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n" : "";
      if (productImage.Length > 0)
        productBlock = "            <div class=\"product-icon\">\n              <a href=\"" + productUrl + "\">\n                " + GetProductImageHtml() + "\n              </a>\n            </div>\n";
      if (companyImage.Length > 0)
        companyBlock = "            <div class=\"logo\">\n              <a href=\"" + companyUrl + "\">\n                " + GetCompanyImageHtml() + "\n              </a>\n            </div>\n";
      return RenderResultHtml(heading, message, productBlock, companyBlock, helpLink, licenseLink);
    }

    /// <summary>
    /// Inserts the parts verbatim into a fixed HTML page: the heading goes into both the title and
    /// the header, and the message into a paragraph.
    /// </summary>
    public static string RenderResultHtml(string heading, string message, string productBlock, string companyBlock, string helpLink, string licenseLink) {
      return "<!DOCTYPE html>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n  <title>" + heading + "</title>\n  <style>\n      body {\n        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n        color: #373f43;\n        margin: 0;\n        padding: 0;\n        width: 100%;\n        height: 100%;\n      }\n      img {\n        width: 100%;\n      }\n      #header_container {\n        height: 70px;\n        position: fixed;\n        top: 0;\n        border-bottom: solid 1px gainsboro;\n        background-color: #fff;\n        z-index: 900;\n      }\n      #main .container {\n        width: 100vw;\n        height: 100vh;\n        text-align: center;\n      }\n      .menu-row {\n        display: flex;\n        align-items: center;\n        justify-content: space-between;\n        flex-flow: wrap;\n        min-height: 70px;\n        padding: 0 15px;\n        position: relative;\n      }\n      .row *,\n      .row ::after,\n      .row ::before {\n        -webkit-box-sizing: border-box;\n        -moz-box-sizing: border-box;\n        box-sizing: border-box;\n      }\n      .section-menu {\n        width: 100%;\n      }\n      .section-menu .row,\n      #submenu_container .row {\n        margin: 0;\n      }\n      .menu-logo-column {\n        width: 20% \\9;\n      }\n      a {\n        color: #177cb8;\n        text-decoration: none;\n      }\n      #footer {\n        position: absolute;\n        bottom: 0;\n        width: 100%;\n        height: 2.5rem;\n      }\n      .fixed-footer {\n        width: 100%;\n        position: fixed;\n        bottom: 0;\n        border-top: solid 1px #f1f1f1;\n        padding: 1em 0;\n      }\n      .result {\n        width: calc(100% - 40px);\n        max-width: 500px;\n        left: 0;\n        right: 0;\n        margin-left: auto;\n        margin-right: auto;\n        position: absolute;\n        top: calc(50% - 50px);\n        -ms-transform: translateY(-50%);\n        transform: translateY(-50%);\n        padding: 20px;\n      }\n      @media screen and (max-width: 901px) {\n        .result {\n          top: 50%;\n        }\n      }\n      .result-container {\n        width: 100%;\n        height: 100%;\n        border-radius: 5px;\n        border: 1px #cecece solid;\n      }\n      .result-header {\n        padding: 15px 30px;\n        border-bottom: 1px #cecece solid;\n        text-align: center;\n        font-weight: bolder;\n      }\n      .result-body {\n        padding: 50px 30px 30px;\n      }\n      .product-icon {\n        width: 150px;\n        height: auto;\n        margin: 30px auto 60px;\n      }\n      .result-body p {\n        font-size: 15px;\n        text-align: center;\n        margin: 0 0 5px 0;\n      }\n      .result-legal {\n        padding: 10px;\n        font-size: 13px;\n      }\n      .result-legal .left {\n        float: left;\n      }\n      .result-legal .left .logo {\n        width: 120px;\n        display: block;\n      }\n      .result-legal .left .logo > svg {\n        width: 100%;\n      }\n      .result-legal .right {\n        text-align: right;\n      }\n      .result-legal .right a {\n        color: #aeaeae;\n        margin: 0 5px;\n      }\n    </style>\n</head>\n<body>\n  <div id=\"main\">\n    <div class=\"container\">\n      <div class=\"result\">\n        <div class=\"result-container\">\n          <div class=\"result-header\">" + heading + "</div>\n          <div class=\"result-body\">\n" + productBlock + "            <div class=\"result-text\">\n              <p>" + message + "</p>\n            </div>\n          </div>\n        </div>\n        <div class=\"result-legal\">\n          <div class=\"left\">\n" + companyBlock + "          </div>\n          <div class=\"right\">\n" + helpLink + licenseLink + "          </div>\n        </div>\n      </div>\n    </div>\n  </div>\n</body>\n</html>";
    }

    /// <summary>Handles a request that the browser sends to the embedded web server after authorization.</summary>
    internal void HandleRedirect(string connectionId, string url, string queryString) {
      // A redirect arriving on another thread is queued, and the calling thread waits until the
      // owner thread has handled it.
      if (ownerThread != null && ThreadWaiter.CurrentThread() != ownerThread) {
        deferredQueue.Enqueue(connectionId, url, queryString);
        WaitForDeferredQueue();
        return;
      }
      string path = url;
      string query = "";
      // A separate query string wins; otherwise the query is split from the URL at the first ?.
      // For example, /?code=abc&state=x gives path / and query code=abc&state=x.
      if (queryString.Length > 0) {
        query = queryString;
      } else {
        int pos = url.IndexOf("?", StringComparison.Ordinal);
        if (pos > 0) {
          path = StringUtil.SubstringRange(url, 0, pos);
          query = StringUtil.SubstringFrom(url, pos + 1);
        }
      }
      bool success = false;
      StringList pairs = new StringList();
      Tokenize(query, "&", pairs);
      parameters.Clear();
      StringList pair = new StringList();
      for (int i = 0; i < pairs.GetCount(); i++) {
        pair.Clear();
        Tokenize(pairs.Get(i), "=", pair);
        // Pairs that don't split into exactly two tokens are skipped; values are URL-decoded,
        // names are not.
        if (pair.GetCount() == 2) {
          pair.Set(1, StringUtil.UrlDecode(pair.Get(1)));
          parameters.Add(new NameValueEntry(pair.Get(0), pair.Get(1), false));
        }
      }
      // A non-empty state must match exactly. On a mismatch nothing is taken from the redirect,
      // the failure page is sent and the server keeps running, so the wait continues until a
      // matching redirect arrives or the timeout hits.
      bool stateMismatch = !IsEmpty(state) && !string.Equals(state, GetResponseParam("state"), StringComparison.Ordinal);
      if (authFlow == FlowAdminConsent) {
        for (int i = 0; !stateMismatch && i < parameters.Count; i++) {
          string name = ((NameValueEntry)parameters[i]).GetName().ToLower(CultureInfo.InvariantCulture);
          string value = ((NameValueEntry)parameters[i]).GetValue();
          if (name.Equals("tenant")) {
            adminConsentTenant = value;
          } else if (name.Equals("admin_consent")) {
            success = StringUtil.EqualsIgnoreCase(value, "true");
            adminConsentGranted = success;
          } else if (name.Equals("error")) {
            adminConsentError = value;
          } else if (name.Equals("error_description")) {
            adminConsentErrorDesc = value;
          }
        }
      } else if (IsAuthFlow(FlowAuthorizationCode)) {
        // Implicit flow: tokens arrive in the URL fragment, which browsers don't send to the
        // server. The first hit therefore gets a script page that re-requests FragmentResolverPath
        // with the fragment as its query, and that second hit is processed below.
        if (queryString.Length == 0 && !path.Equals(FragmentResolverPath)) {
          string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (webServer.IsSecure() ? "https://" : "http://") + webServerHost + ":" + webServer.GetPort().ToString() + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
          string response = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length.ToString() + "\r\nContent-Type: text/html\r\n";
          response = response + CrLf + page;
          webServer.Send(connectionId, StringUtil.ToAsciiBytes(response));
          return;
        }
        // The resolver path is treated as / so that the second hit isn't answered with a 404.
        path = "/";
        for (int i = 0; !stateMismatch && i < parameters.Count; i++) {
          string name = ((NameValueEntry)parameters[i]).GetName().ToLower(CultureInfo.InvariantCulture);
          string value = ((NameValueEntry)parameters[i]).GetValue();
          if (name.Equals("access_token")) {
            SetAccessToken(value);
            success = true;
          } else if (name.Equals("refresh_token")) {
            SetRefreshToken(value);
          } else if (name.Equals("token_type")) {
            SetTokenType(value);
          } else if (name.Equals("expires_in")) {
            SetExpiresIn(value);
          } else if (name.Equals("code")) {
            SetAuthorizationCode(value);
          }
        }
      } else {
        // Code flow: success comes from the first code parameter, with names compared
        // case-insensitively.
        for (int i = 0; !stateMismatch && i < parameters.Count; i++) {
          if (SameText(((NameValueEntry)parameters[i]).GetName(), "code")) {
            authorizationCode = ((NameValueEntry)parameters[i]).GetValue();
            success = true;
            break;
          }
        }
      }
      bool notFound = false;
      // Any other path, such as /favicon.ico, gets a 404 and leaves the server running, so the
      // wait continues.
      if (path != null && !path.Equals("/"))
        notFound = true;
      if (webServerResponse.Length == 0)
        webServerResponse = BuildResultPage(successHeading, successMessage);
      if (webServerFailedResponse.Length == 0)
        webServerFailedResponse = BuildResultPage(failureHeading, failureMessage);
      // Error details are collected only for a failed redirect with a matching state;
      // AuthorizeInBrowser throws them once the wait ends.
      if (!success && !stateMismatch) {
        for (int i = 0; i < parameters.Count; i++) {
          if (SameText(((NameValueEntry)parameters[i]).GetName(), "error"))
            authError = ((NameValueEntry)parameters[i]).GetValue();
          else if (SameText(((NameValueEntry)parameters[i]).GetName(), "error_description"))
            authErrorDescription = ((NameValueEntry)parameters[i]).GetValue();
        }
      }
      string[] headers = new string[] { "Content-Type: text/html\r\n" };
      string[] body = new string[] { success ? webServerResponse : webServerFailedResponse };
      if (notFound) {
        headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
        body[0] = "Not Found";
      }
      string loggedQuery = query;
      // Secret parameters are masked only in the logged copy; the listener still receives the raw
      // query.
      foreach (string secretName in new string[] { "code", "access_token", "refresh_token", "id_token" })
        loggedQuery = MaskFormValue(loggedQuery, secretName);
      LogInfo("Redirecting to the embedded web server with the QueryString: " + loggedQuery);
      // The listener may replace the headers and body. The lines below then make sure a status
      // line, a CRLF ending and a Content-Length header, counted in characters of the body, are
      // present.
      RaiseReturnUrl(path, query, headers, body);
      string reply = headers[0];
      if (!reply.StartsWith("HTTP/", StringComparison.Ordinal))
        reply = "HTTP/1.1 200 OK\r\n" + reply;
      if (!reply.EndsWith(CrLf, StringComparison.Ordinal))
        reply += CrLf;
      if (reply.IndexOf("Content-Length", StringComparison.Ordinal) < 0)
        reply = reply + "Content-Length: " + body[0].Length.ToString() + CrLf;
      reply = reply + CrLf + body[0];
      webServer.Send(connectionId, StringUtil.ToUtf8Bytes(reply));
      webServer.CloseConnection(connectionId);
      // Success and explicit failures both stop the server, which ends the wait loop; 404s and
      // state mismatches don't.
      if (!notFound && !stateMismatch) {
        webServer.SetRunning(false);
        webServer.StopListening();
      }
    }
    #endregion

    #region Events

    /// <summary>
    /// After the base handling, the owner thread drains redirects queued by other threads, even
    /// when the base call throws.
    /// </summary>
    internal override void HandleStateChange(int newState) {
      try {
        base.HandleStateChange(newState);
      } finally {
        if (ThreadWaiter.CurrentThread() == ownerThread && !deferredQueue.IsEmpty()) 
          deferredQueue.Flush();
      }
    }

    /// <summary>Fires when the embedded web server has received the redirect from the browser.</summary>
    public virtual void RaiseReturnUrl(string path, string query, string[] headers, string[] body) {
      if (listener != null)
        listener.FireReturnURL(path, query, headers, body);
    }

    /// <summary>This event fires when a requested browser launch needs to be carried out.</summary>
    public virtual void RaiseLaunchBrowser(string[] urls, string[] commands) {
      if (listener != null)
        listener.FireLaunchBrowser(urls, commands);
    }

    /// <summary>Fires when a connection is established.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void OnConnected(int statusCode, string description) {
      if (listener != null)
        listener.FireConnected(statusCode, description);
    }

    /// <summary>For internal use only.</summary>
    public override void LogMessage(string message, string logType) {
      // Masking happens before the base logger sees the message, and the same is done at the debug
      // and verbose levels.
      message = MaskSecrets(message, logType);
      base.LogMessage(message, logType);
    }

    /// <summary>For internal use only.</summary>
    public override void LogDebug(string message, string logType) {
      message = MaskSecrets(message, logType);
      base.LogDebug(message, logType);
    }

    /// <summary> For internal use only. </summary>
    public override void LogVerbose(string message, string logType) {
      message = this.MaskSecrets(message, logType);
      base.LogVerbose(message, logType);
    }

    /// <summary>Shows the connection status.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string title) {
      if (listener != null)
        listener.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    /// <summary>Fires when the server redirects the request to another URL.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void FireRedirect(string location, bool[] accept) {
      if (listener != null)
        listener.FireRedirect(location, accept);
    }

    /// <summary>Fires when a connection is closed.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void OnDisconnected(int statusCode, string description) {
      // The base handling runs before the listener hears of the disconnect.
      base.OnDisconnected(statusCode, description);
      if (listener != null)
        listener.FireDisconnected(statusCode, description);
    }

    /// <summary>Fires when a header is received from the server.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void FireHeader(string field, string value) {
      if (listener != null)
        listener.FireHeader(field, value);
    }

    /// <summary>Displays a single cookie at a time.</summary>
    /// <remarks><p>This event displays the information associated with a cookie. Multiple cookies can be received, with each one generating a separate SetCookie event.</p>
    ///   For internal use only.
    /// </remarks>
    public override void FireSetCookie(string name, string value, string expiration, string domain, string path, bool secure) {
      if (listener != null)
        listener.FireSetCookie(name, value, expiration, domain, path, secure);
    }
    /// <summary>Indicates the beginning of an incoming transfer.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void OnStartTransfer(int direction) {
      // Only incoming transfers reach the listener; outgoing request data is not reported.
      if (direction == DirectionIncoming && listener != null) {
        listener.FireStartTransfer(direction);
      }
    }
    /// <summary>Indicates a chunk of incoming data.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void FireTransfer(int direction, long progress, int bytesTransferred, byte[] text) {
      if (direction == DirectionIncoming && listener != null) {
        listener.FireTransfer(direction, progress, bytesTransferred, text);
      }
    }
    /// <summary>Indicates the end of an incoming transfer.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void OnEndTransfer(int direction) {
      if (direction == DirectionIncoming && listener != null) {
        listener.FireEndTransfer(direction);
      }
    }
    /// <summary>Fires when an error occurs.</summary>
    /// <remarks>
    ///   For internal use only.
    /// </remarks>
    public override void RaiseError(int statusCode, string description) {
      if (listener != null)
        listener.FireError(statusCode, description);
    }
    public override void FireStatus(string message, int code, string detail) {
      if (listener != null)
        listener.FireStatus(message, code, detail);
    }

    public override void OnLog(int logLevel, string message, string logType) {
      if (listener != null)
        listener.FireLog(logLevel, message, logType);
    }
    #endregion
  }
}
