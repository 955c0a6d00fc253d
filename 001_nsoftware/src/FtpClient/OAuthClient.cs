/*
 * Keeps OAuth client settings and builds signed JWT assertions on top of HttpConnection. Values
 * come from setters, from the defaults that ResetState writes, or from a service-account JSON file
 * or text read by LoadServiceAccount. LoadServiceAccount fills the issuer, signing key, client id
 * and endpoint fields that BuildJwt later puts into the token and signs. An HttpServer instance
 * held in the authorizer field stores the authorized flag, the retry count and the signing
 * certificate for this class. Other helpers keep a list of request headers, start the system
 * browser or another process on each platform, and turn logo and icon paths into HTML image tags.
 */
namespace FtpClient {
    using System;
    using System.IO;
    using System.Globalization;
    using System.Text;
    using System.Diagnostics;
    using System.Collections;
    using System.Net;
    internal partial class OAuthClient : HttpConnection {

	/// <summary>
	/// Error codes passed to OAuthException; BuildJwt raises ErrorInvalidAlgorithm and
	/// SignJwtPayload raises ErrorSignatureFailed.
	/// </summary>
	public const int ErrorNoDeviceCode = 801;
	public const int ErrorAuthorizationPending = 802;
	public const int ErrorSlowDown = 803;
	public const int ErrorAccessDenied = 804;
	public const int ErrorExpiredToken = 805;
	public const int ErrorInvalidClient = 806;
	public const int ErrorInvalidGrant = 807;
	public const int ErrorServerUnavailable = 808;
	public const int ErrorRequestFailed = 809;
	public const int ErrorResponseParse = 810;
	public const int ErrorTimeout = 811;
	public const int ErrorCancelled = 812;
	public const int ErrorInvalidAlgorithm = 814;
	public const int ErrorSignatureFailed = 815;
	public const int ErrorJwtBuild = 816;

	/// <summary>
	/// Authorization states; IsModeMatch compares the raw values 0 and 3, which are StateNone and
	/// StateFailed.
	/// </summary>
	public const int StateNone = 0;
	public const int StateStarted = 1;
	public const int StateCompleted = 2;
	public const int StateFailed = 3;
	public const int StateCancelled = 4;

	/// <summary>
	/// Values held in tokenType; SetTokenType writes them and GetTokenTypeName maps them back to
	/// display names.
	/// </summary>
	private const int TokenTypeBearer = 0;
	private const int TokenTypeMac = 1;

	public const int LogNone = 0;
	public const int LogError = 1;
	public const int LogWarning = 2;
	public const int LogInfo = 3;
	public const int LogDebug = 4;
	public const int LogTrace = 4;

	public const int KeyFormatPem = 0;
	public const int KeyFormatJwk = 1;

	public const int PlatformWindows = 0;
	public const int PlatformMac = 1;
	public const int PlatformLinux = 2;

	public const int ResultFailed = 0;
	public const int ResultSucceeded = 1;

        /// <summary>
        /// BuildJwt signs only when signingAlgorithm matches DefaultSigningAlgorithm;
        /// GetAlgorithmName and SetAlgorithmName show it under the alternate spelling.
        /// </summary>
        private const string DefaultSigningAlgorithm = "RS256";
        private const string AlternateSigningAlgorithm = "RSA-SHA256";
        private const string DiscoveryServicesUrl = "https://api.office.com/discovery/v2.0/me/services";
        private const string DiscoveryBaseUrl = "https://api.office.com/discovery/";
        private const string DiscoveryFragmentPath = "/nsoftwareURLFragmentResolver";

	//BEGIN CONFIG STRINGS
	public const string GrantTypeKey = "OauthGrantType";
	/// <summary>
	/// Setting names read and written through the configuration passed to the constructor.
	/// </summary>
	public const string ClientIdKey = "OauthClientID";
	public const string ClientSecretKey = "OauthClientSecret";
	public const string AuthorizationUrlKey = "OauthServerAuthURL";
	public const string TokenUrlKey = "OauthServerTokenURL";
	public const string ScopeKey = "OauthAuthorizationScope";
	public const string TokenTimestampKey = "OauthTokenTimestamp";
	public const string TokenExpiresInKey = "OauthTokenExpiresIn";
	public const string TokenKey = "OauthToken";
	public const string RefreshTokenKey = "OauthRefreshToken";
	//END CONFIG STRINGS

        public const int DefaultBufferSize = 2000;

	private IBrowserEvents clientHost;
	private string deviceCode;
	private string clientId;
	private string scope;
	private string pendingValue;
	private string serviceAccountClientId;
	private int authorizationState;
	private string accessToken;
	private string idToken;
	private string accessTokenValue;
	private string authUri;
	private string tokenUri;
	/// <summary>
	/// Holds the authorized flag, retry count and signing certificate; IsAuthorized, GetRetryCount,
	/// GetSigningKey and their setters only forward to it.
	/// </summary>
	private HttpServer authorizer = null;
	private CompletionWaiter deviceFlow = null;
	/// <summary>
	/// Separate reader for private-key JSON; ResolveRelativePath moves its cursor, so it is kept
	/// apart from responseJson.
	/// </summary>
	private JsonDocumentReader privateKeyJson = null;
	private int tokenType;
	private int pollCount;
	private long tokenIssuedAt;
	private bool hasPendingRequest;
	private int authMode;
	/// <summary>
	/// QueryParameter entries; FindHeaderIndex tells them apart by their custom flag as well as by
	/// name.
	/// </summary>
	private FtpLogging.ObjectList headers = new FtpLogging.ObjectList();
	private string errorMessage;
	private int signingKeyType;
	private int jwtHeaderMode;
	private bool isConfigured;
	private bool requireConsent;
	private bool allowRedirect = true;
	private int retryCount;
	private int challengeMethod;
	private bool canceled;
	private bool isRunning;
	protected internal bool skipVerification = true;

	private bool persistTokens = true;
	private string localeCode = "";

	/// <summary>
	/// Host used for redirects; ResetState does not touch it, so it keeps its value across resets.
	/// </summary>
	private string redirectHost = "localhost";
	private string lastUrl = "";
	private string failurePage = "";
	private JsonDocumentReader responseJson = null;
	private int retryLimit = 5;
	/// <summary>
	/// Returned by GetTimeout and GetTimeoutMs, and changed only by SetExpiry when it gets
	/// non-blank text.
	/// </summary>
	private int timeoutMs = 1000;
	private string verificationUri = "";
	private string userInfoUrl = "";
	private string tokenInfoUrl = "";
	private FtpLogging.ObjectList resourceBindings = new FtpLogging.ObjectList();
	private FtpLogging.ObjectList scopeBindings = new FtpLogging.ObjectList();
	private string accessTokenType = "";
	private string signingKeyPem = "";
	private string signingKeyPassword = "";
	private string signingKeyAlias = "*";
	private string subjectId = "";
	private string issuerEmail = "";
	private string audienceUri = "";
	private string signingAlgorithm = "";
	private int tokenLifetimeSeconds = 3600;
	private string serviceAccountJson = "";
	/// <summary>
	/// Parallel lists: the name at an index in scopeNames belongs to the value at the same index in
	/// scopeValues, as SetResource and GetResource assume.
	/// </summary>
	private ParameterList scopeNames = new ParameterList();
	private ParameterList scopeValues = new ParameterList();
	private string clientSecretValue = "";
	private string authorizationCode = "";
	private string redirectUriValue = "";
	private string nonceValue = "";
	private string stateValue = "";
	private string codeVerifier = "";
	private bool allowCache = true;
	private bool followRedirects = true;
	private string codeVerifier2 = "";
	private string accessToken2 = "";
	private System.Collections.Generic.IList<string> requestedScopes = new System.Collections.Generic.List<string>();
	private System.Collections.Generic.IList<string> requestedResources = new System.Collections.Generic.List<string>();
	private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
	private bool useCustomGrant = true;
	private bool isDeviceGrant = true;

	// variables for setting the html response pages
	private string authorizedTitle = "";
	/// <summary>
	/// Default page texts; the constructor renders them into the success and failure pages.
	/// </summary>
	private string authorizedBody = "";
	private string failedTitle = "";
	private string failedBody = "";
	private string helpUrl = "";
	private string helpText = "";
	private string logoUrl = "";
	private string iconUrl = "";
	private string logoPath = "";
	private string iconPath = "";
	private string userCode = "";
	private string verificationHint = "";
	private string clientMetadata = "";

	/// <summary>
	/// ResetState runs last, so every field it lists ends with its default whatever ran before. The
	/// rendered pages in lastUrl and failurePage are not reset and survive.
	/// </summary>
	public OAuthClient(object owner, object config)
		: base(owner, config) {
		// Callbacks are only available when the owner implements IBrowserEvents; otherwise
		// clientHost stays null.
		if (owner is IBrowserEvents) {
			clientHost = (IBrowserEvents)owner;
		}

		responseJson = new JsonDocumentReader(this, config);
		authorizer = new HttpServer(this, config);
		deviceFlow = new CompletionWaiter(this, config);
		privateKeyJson = new JsonDocumentReader(this, config);

		// The helpers are created first so that Configure and the later steps can reach them.
		Configure(1);

		authorizedTitle = "Authorization Successful";
		authorizedBody = "Access to your account was successfully authorized. You may now close this window.";
		failedTitle = "Authorization Failed";
		failedBody = "Access to your account could not be authorized. Please check your user and connection details and try again.";
		// lastUrl holds the rendered success page HTML, which GetSuccessPage and SetSuccessPage
		// expose.
		lastUrl = RenderResultPage(authorizedTitle, authorizedBody);
		failurePage = RenderResultPage(failedTitle, failedBody);

		ResetState();
	}

	public string GetUserCode() {
		return userCode;
	}

	public string GetDeviceCode() {
		return deviceCode;
	}

	public void SetDeviceCode(string value) {
		deviceCode = value;
	}

	public int GetTimeout() {
		return GetTimeoutMs();
	}

	public string GetClientId() {
		return clientId;
	}

	public void SetClientId2(string value) {
		clientId = value;
	}

	public string GetScope() {
		return scope;
	}
	public void SetScope(string value) {
		scope = value;
	}

	public string GetServiceClientId() {
		return serviceAccountClientId;
	}

	public void SetServiceClientId(string value) {
		serviceAccountClientId = value;
	}

	public int GetAuthorizationState() {
		return authorizationState;
	}

	public void SetAuthorizationState(int value) {
		authorizationState = value;
	}

	public string GetUserAgentValue() {
		return codeVerifier2;
	}

	public void SetUserAgentValue(string value) {
		codeVerifier2 = value;
	}

	public string GetAccessToken() {
		return accessToken;
	}

	public void SetAccessToken2(string value) {
		accessToken = value;
	}

	public virtual int GetAuthMode() {
		return authMode;
	}

	/// <summary>
	/// Values outside 0 to 4 fall back to 0; for example 7 or -1 both become 0.
	/// </summary>
	public virtual void SetAuthMode(int value) {
		authMode = value;
		if (authMode < 0 || authMode > 4) {
			authMode = 0;
		}
	}

	public FtpLogging.ObjectList GetParameterList() {
		return headers;
	}

	public string GetIdToken() {
		return idToken;
	}

	public void SetIdToken(string value) {
		idToken = value;
	}

	public string GetAccessTokenValue() {
		return accessTokenValue;
	}

	public void SetAccessTokenValue(string value) {
		accessTokenValue = value;
	}

	public string GetAuthUri() {
		return authUri;
	}

	public void SetAuthUri(string value) {
		authUri = value;
	}

	public string GetTokenUri() {
		return tokenUri;
	}

	public void SetTokenUri(string value) {
		tokenUri = value;
	}

	public void SetTokenType(string value) {
		// Matching ignores case, so "BEARER" and "Bearer" both select TokenTypeBearer. Any other
		// text leaves the previous type in place, and a null value throws because ToLower is
		// called on it.
		string type = value.ToLower(CultureInfo.InvariantCulture);

		if (type.Equals("bearer")) {
			tokenType = TokenTypeBearer;
		} else if (type.Equals("mac")) {
			tokenType = TokenTypeMac;
		}
	}

	/// <summary>
	/// Turns tokenType back into a display name; a value outside the two known types yields
	/// "Unknown".
	/// </summary>
	public string GetTokenTypeName() {
		switch (tokenType) {
		case TokenTypeBearer:
			return "Bearer";
		case TokenTypeMac:
			return "MAC";
		default:
			return "Unknown";
		}
	}

	public int GetTimeoutMs() {
		return timeoutMs;
	}

	/// <summary>
	/// Blank or null text leaves the timeout unchanged; other text goes through ParseInterval.
	/// </summary>
	private void SetExpiry(string text) {
		if (!IsBlank(text)) {
			timeoutMs = ParseInterval(text);
		}
	}

	public string GetServiceAccountJson() {
		return serviceAccountJson;
	}
	/// <summary>
	/// Keeps the raw value first and then treats it either as a file path or as JSON text. Each
	/// JSON field that is non-empty overwrites the matching setting, and a missing field leaves the
	/// old setting in place. If any step throws, the method returns silently and keeps the fields
	/// already assigned before the failure.
	/// </summary>
	public void LoadServiceAccount(string value) {
		serviceAccountJson = value;
		string content = value;
		FtpLogging.BodyStream stream = null;
		try {
			FtpLogging.ByteBufferStream file = new FtpLogging.ByteBufferStream(content);
			// Check if its a file
			if (file.Exists()) {
				stream = new FtpLogging.BodyStream(file);
				byte[] data = new byte[stream.GetLength()];
				stream.ReadFully(data, 0, data.Length);
				content = StringUtil.ToText(data);
			}

			// Relaxed parsing with a built tree lets ReadJsonField look up absolute paths such as
			// /json/client_email.
			JsonDocumentReader reader = new JsonDocumentReader(null, new object ());
			reader.SetRelaxed(true);
			reader.SetBuildTree(true);

			reader.Parse(content);
			string privateKey = ReadJsonField(reader, "/json/private_key");
			// A new private key replaces any earlier key and clears the password and alias back to
			// "" and "*", so old key options are not mixed with the new key.
			if (privateKey.Length > 0) {
				signingKeyPem = privateKey;
				signingKeyType = 7;
				signingKeyPassword = "";
				signingKeyAlias = "*";
			}

			string clientEmail = ReadJsonField(reader, "/json/client_email");
			if (clientEmail.Length > 0) {
				issuerEmail = clientEmail;
			}

			string accountClientId = ReadJsonField(reader, "/json/client_id");
			if (accountClientId.Length > 0) {
				serviceAccountClientId = accountClientId;
			}

			// The token URI is used both as the token endpoint and as the JWT audience that
			// BuildJwt writes as "aud".
			string tokenUrl = ReadJsonField(reader, "/json/token_uri");
			if (tokenUrl.Length > 0) {
				tokenUri = tokenUrl;
				audienceUri = tokenUrl;
			}

			string authUrl = ReadJsonField(reader, "/json/auth_uri");
			if (authUrl.Length > 0) {
				authUri = authUrl;
			}
		} catch (System.Exception) {
			return;
		} finally {
			if (stream != null) {
				try {
					stream.Close();
				} catch (System.Exception) {
				}
				stream = null;
			}
		}
	}

	public bool IsAuthorized() {
		return authorizer.GetAuthorized();
	}

	public void SetAuthorized(bool value) {
		authorizer.SetAuthorized(value);
	}
	public int GetRetryCount() {
		return authorizer.GetRetryCount();
	}

	public void SetRetryCount(int value) {
		authorizer.SetRetryCount(value);
	}
	public StoredCertificate GetSigningKey() {
		return authorizer.GetCertificate();
	}

	public void SetSigningKey(StoredCertificate value) {
		authorizer.SetCertificate(value);
	}

	public string GetVerificationUri() {
		return verificationUri;
	}

	public void SetVerificationUri(string value) {
		verificationUri = value;
	}

	public virtual string GetUserInfoUrl() {
		return userInfoUrl;
	}

	public virtual void SetUserInfoUrl(string value) {
		userInfoUrl = value;
	}

	public bool GetRequireConsent() {
		return requireConsent;
	}

	public void SetRequireConsent(bool value) {
		requireConsent = value;
	}

	public bool GetFollowRedirects() {
		return followRedirects;
	}
	public void SetFollowRedirects(bool value) {
		followRedirects = value;
	}

	public string GetSuccessPage() {
		return lastUrl;
	}

	public void SetSuccessPage(string value) {
		lastUrl = value;
	}

	public string GetFailurePage() {
		return failurePage;
	}

	public void SetFailurePage(string value) {
		failurePage = value;
	}

	public string GetAuthorizedTitle() {
		return authorizedTitle;
	}

	public string GetAuthorizedBody() {
		return authorizedBody;
	}

	public string GetFailedTitle() {
		return failedTitle;
	}

	public string GetFailedBody() {
		return failedBody;
	}

	public string GetSuccessMessageHtml() {
		return helpUrl;
	}

	public string GetHelpText() {
		return helpText;
	}

	public string GetLogoUrl() {
		return logoUrl;
	}

	public string GetIconUrl() {
		return iconUrl;
	}

	public string GetLogoImage() {
		return ToImageTag(logoPath);
	}

	public string GetIconImage() {
		return ToImageTag(iconPath);
	}

	/// <summary>
	/// Any non-zero challengeMethod counts as interactive, including values set through
	/// SetInteractiveState.
	/// </summary>
	public bool GetInteractive() {
		return challengeMethod != 0;
	}

	/// <summary>
	/// true stores 2 and false stores 0, so a round trip through SetInteractiveState can read back
	/// a value other than 1.
	/// </summary>
	public void SetInteractive(bool value) {
		challengeMethod = value ? 2 : 0;
	}

	protected internal int GetPollCount() {
		return pollCount;
	}

	protected internal void SetPollCount(int value) {
		pollCount = value;
	}

	protected internal bool GetAllowCache() {
		return allowCache;
	}

	protected internal void SetAllowCache(bool value) {
		allowCache = value;
	}

	protected internal string GetAccessTokenType() {
		return accessTokenType;
	}

	/// <summary>
	/// The response accessors read from responseJson at its current path; SetResponsePath moves
	/// that path and changes what the others return.
	/// </summary>
	protected internal string GetResponseValue() {
		return responseJson.GetValue();
	}

	protected internal string GetResponseText2() {
		return responseJson.GetText();
	}

	protected internal void SetResponsePath(string value) {
		responseJson.SetPath(value);
	}

	protected internal int GetResponseCount() {
		return responseJson.GetChildCount();
	}

	/// <summary>
	/// Indexes the child list of the current response node and casts each entry to JsonNode.
	/// </summary>
	protected internal string GetResponseNameAt(int index) {
		return ((JsonNode)responseJson.GetChildren()[index]).GetName();
	}

	protected internal string GetResponseValueAt(int index) {
		return ((JsonNode)responseJson.GetChildren()[index]).GetValue();
	}

	protected internal string GetResponseType() {
		return responseJson.GetNodeType();
	}

	protected internal string GetResponseLocation() {
		return responseJson.GetLocation();
	}
	protected internal string GetResponseUri() {
		return responseJson.GetUri();
	}

	protected internal string GetLocaleCode() {
		return localeCode;
	}

	protected internal void SetLocaleCode(string value) {
		localeCode = value;
	}

	protected internal int GetInteractiveState() {
		return challengeMethod;
	}

	protected internal void SetInteractiveState(int value) {
		challengeMethod = value;
	}

	protected internal bool GetAllowRedirect() {
		return allowRedirect;
	}

	protected internal void SetAllowRedirect(bool value) {
		allowRedirect = value;
	}

	protected internal string GetRedirectHost() {
		return redirectHost;
	}

	protected internal void SetRedirectHost(string value) {
		redirectHost = value;
	}

	protected internal bool HasSigningKey() {
		return authorizer.HasCertificate();
	}

	public System.Collections.Generic.IList<string> GetRequestedScopes() {
		return requestedScopes;
	}

	public System.Collections.Generic.IList<string> GetRequestedResources() {
		return requestedResources;
	}

	public static string ToImageTag(string path) {
		if (path.StartsWith("http://", StringComparison.Ordinal) ||
		    path.StartsWith("https://", StringComparison.Ordinal)) {
			return "<img src=\"" + path + "\" />";
		}

		FtpLogging.ByteBufferStream file = new FtpLogging.ByteBufferStream(path);
		if (file.Exists()) {
			ByteCollector collector = new ByteCollector();
			// Reads the file in 64 KB chunks into the collector until Read returns 0.
			var buffer = new byte[65536];
			int count = 0;

			FtpLogging.BodyStream stream = null;
			try {
				stream = new FtpLogging.BodyStream(file);
				while ((count = stream.Read(buffer)) > 0) {
					collector.Append(buffer, 0, count);
				}

				stream.Close();
			} catch (System.Exception) {
				throw new OAuthException(ErrorFileAccess, "Could not read file (" + file.GetPath() + ").");
			} finally {
				if (stream != null) {
					try {
						stream.Close();
					} catch (System.Exception) {
					}
				}
			}

			// SVG files are inlined as markup, not as an img tag. The check is an ordinal suffix
			// match, so ".SVG" is not matched.
			if (path.EndsWith(".svg", StringComparison.Ordinal)) {
				return StringUtil.ToText(collector.ToArray());
			}

			// Every other file is base64 encoded under an image/png data URI, whatever its real
			// format.
			string encoded = StringUtil.ToBase64(collector.ToArray());
			return "<img src=\"data:image/png;base64," + encoded + "\" />";
		}

		return null;
	}

	/// <summary>
	/// Returns the value of the first header whose name matches without regard to case, whether
	/// custom or not, or "" if none matches.
	/// </summary>
	public string GetHeader(string name) {
		for (int i = 0; i < headers.Count; i++) {
			QueryParameter header = (QueryParameter)headers[i];
			if (StringUtil.EqualsIgnoreCase(header.GetName(), name)) {
				return header.GetValue();
			}
		}
		return "";
	}

	/// <summary>
	/// Removes only the first matching header; further entries with the same name stay.
	/// </summary>
	public void RemoveHeader(string name) {
		int index = -1;
		for (int i = 0; i < headers.Count; i++) {
			if (StringUtil.EqualsIgnoreCase(((QueryParameter)headers[i]).GetName(), name)) {
				index = i;
				break;
			}
		}
		if (index != -1) {
			headers.RemoveAt(index);
		}
	}

	/// <summary>
	/// Puts the per-session settings back to their defaults and empties the header, binding, scope
	/// and requested lists. The success and failure pages, redirect host, timeout and retry limit
	/// are not touched.
	/// </summary>
	private void ResetState() {
		deviceCode = "";
		clientId = "";
		scope = "";
		pendingValue = "";
		authUri = "";
		tokenUri = "";
		persistTokens = true;
		headers.Clear();
		idToken = "";
		accessTokenValue = "";
		hasPendingRequest = false;
		pollCount = 0;
		tokenIssuedAt = 0L;
		resourceBindings.Clear();
		scopeBindings.Clear();
		tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
		deviceGrantType = "http://oauth.net/grant_type/device/1.0";
		isDeviceGrant = true;
		signingKeyPem = "";
		signingKeyType = 0;
		signingKeyPassword = "";
		signingKeyAlias = "*";
		subjectId = "";
		issuerEmail = "";
		audienceUri = "";
		tokenLifetimeSeconds = 3600;
		signingAlgorithm = DefaultSigningAlgorithm;
		accessTokenType = "";
		errorMessage = "";
		jwtHeaderMode = 0;
		requireConsent = false;
		followRedirects = true;
		scopeNames.Clear();
		scopeValues.Clear();
		clientSecretValue = "";
		authorizationCode = "";
		redirectUriValue = "";
		authMode = 0;
		verificationUri = "";
		userInfoUrl = "";
		userCode = "";
		useCustomGrant = true;
		skipVerification = true;
		challengeMethod = 0;
		codeVerifier2 = "";
		accessToken2 = "";
		requestedScopes.Clear();
		requestedResources.Clear();
	}

	/// <summary>
	/// True only when the given mode is the current authMode and the state is StateNone or
	/// StateFailed; a started, completed or cancelled flow never matches.
	/// </summary>
	private bool IsModeMatch(int mode) {
		return (mode == authMode) && (authorizationState == 0 || authorizationState == 3);
	}

	private static bool IsBlank(string text) {
		return (text == null || text.Length <= 0);
	}

	/// <summary>
	/// Two blank strings compare as not equal, so a blank signingAlgorithm never matches a named
	/// algorithm.
	/// </summary>
	private static bool EqualsIgnoreCase(string first, string second) {
		if (IsBlank(first) || IsBlank(second)) {
			return false;
		}

		return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
	}

	private string GetHeaderValue(string name) {
		int index = FindHeaderIndex(name, false);
		if (index < 0) {
			return "";
		}

		return ((QueryParameter)headers[index]).GetValue();
	}

	/// <summary>
	/// The lowercased lookup name is compared case-sensitively with the stored name, and only
	/// entries whose custom flag equals the argument count; "Accept" finds a stored "accept" but
	/// not a stored "Accept".
	/// </summary>
	private int FindHeaderIndex(string name, bool custom) {
		name = name.ToLower(CultureInfo.InvariantCulture);
		for (int i = 0; i < headers.Count; i++) {
			QueryParameter header = (QueryParameter)headers[i];
			if (header.IsCustom() == custom && header.GetName().Equals(name)) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Adds a header only if no custom header with that name exists yet and the value is non-blank,
	/// so headers set by the caller take precedence.
	/// </summary>
	private void AddHeader(string name, string value) {
		if (FindHeaderIndex(name, true) < 0) {
			if (!IsBlank(value)) {
				headers.Add((new QueryParameter(name, value)));
			}
		}
	}

	/// <summary>
	/// Picks the shell command that opens a URL on this machine: Unix with both /Applications and
	/// /System is treated as macOS, other Unix as Linux, and everything else as Windows.
	/// </summary>
	public static string GetBrowserCommand() {
		string os = "win";
		if (Environment.OSVersion.Platform == PlatformID.Unix) {
			if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
				os = "mac";
			} else {
				os = "linux";
			}
		}

		if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
			return "cmd.exe /C start";
		}
		else if (os.IndexOf("mac", StringComparison.Ordinal) >= 0) {
			return "open";
		}
		else {
			return "xdg-open";
		}
	}

	/// <summary>
	/// Starts the browser without waiting for it to exit and with the window hidden.
	/// </summary>
	private static void OpenBrowser(string command, string argument) {
		LaunchProcess(command, argument, false, true);
	}

	/// <summary>
	/// Builds one command line, then splits it at its first space into program and arguments. With
	/// wait set, the method blocks until the process exits, and any standard-error output is thrown
	/// as an exception. IOException is wrapped in OAuthException; other exceptions pass through.
	/// </summary>
	public static void LaunchProcess(string command, string argument, bool wait, bool hideWindow) {
		string os = "win";
		if (Environment.OSVersion.Platform == PlatformID.Unix) {
			if (Directory.Exists("/Applications") && Directory.Exists("/System")) {
				os = "mac";
			} else {
				os = "linux";
			}
		}

		try {
			if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
				// On Windows the argument passes through cmd.exe, so ^, &, |, < and > are escaped
				// with a caret. For example a&b becomes a^&b, and the & is not read as a command
				// separator.
				argument = argument.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
			}

			// For example "cmd.exe /C start" with argument "u" gives the program "cmd.exe" and the
			// arguments " /C start u", with the leading space kept. A command without a space gets
			// its first space from this join.
			command += " " + argument;
			argument = command.Substring(command.IndexOf(' '));
			command = command.Substring(0, command.IndexOf(' '));

			if (wait) {

				OutputCollector collector = new OutputCollector();
				Process process = new Process();
				collector.output = new StringBuilder();
				process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.FileName = command;
				process.StartInfo.CreateNoWindow = hideWindow;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.Arguments = argument;
				process.ErrorDataReceived += collector.OnOutputReceived;
				process.Start();
				process.BeginErrorReadLine();
				process.WaitForExit();
				process.Close();
				// Any text on standard error counts as a failure, even when the exit code would
				// report success.
				if (collector.output.ToString() != "")
					throw new System.Exception(collector.output.ToString());
			} else {

				Process.Start(command, argument);
			}

		} catch (System.IO.IOException ex) {
			throw new OAuthException(ex);
		}
	}

	/// <summary>
	/// Appends each piece returned by LineReader to target without clearing it, so calls add to
	/// what is already there.
	/// </summary>
	private void SplitInto(string text, string separator, ParameterList target) {
		LineReader reader = new LineReader(text, separator, false);
		while (reader.HasMore()) {
			target.Add(reader.Next());
		}
	}

	/// <summary>
	/// Returns "" when the path is absent. After reading, the cursor steps up one level with "..",
	/// which gets back to the starting node only when the path is one level deep.
	/// </summary>
	private string ResolveRelativePath(string path) {
		string value = "";
		if (privateKeyJson.HasPath(path)) {
			privateKeyJson.SetPath(path);
			 value = privateKeyJson.GetValue();
			 privateKeyJson.SetPath("..");
		}
		return value;
	}

	/// <summary>
	/// Linear scan with case-sensitive string equality.
	/// </summary>
	private bool ContainsScope(string name) {
		for (int i = 0; i < scopeNames.Count(); ++i) {
			if (scopeNames.Get(i).Equals(name)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Builds a JWT: a JSON header and a JSON claims object, each converted with
	/// StringUtil.Substring(14, ...), joined with dots, then followed by a signature over that
	/// joined text.
	/// </summary>
	private string BuildJwt() {
		// JSON Web Token JWT
		string issuer = issuerEmail;
		string subject = subjectId;

		// With jwtHeaderMode 1, a blank issuer or subject falls back to serviceAccountClientId.
		if (jwtHeaderMode == 1) {
			if (StringUtil.IsBlank(issuer)) {
				issuer = serviceAccountClientId;
			}

			if (StringUtil.IsBlank(subject)) {
				subject = serviceAccountClientId;
			}
		}

		string jwt = "";
		FtpLogging.TextBuilder builder = new FtpLogging.TextBuilder();
		OpenJsonObject(builder);
		AppendJsonField("typ", "JWT", builder);
		AppendJsonField("alg", signingAlgorithm, builder);

		// With jwtHeaderMode 1, the header also carries an x5t value: the SHA-1 hash of the
		// certificate subject text, Base64Url encoded.
		if (jwtHeaderMode == 1) {
			StoredCertificate certificate = new StoredCertificate(signingKeyType, signingKeyPem, signingKeyPassword, signingKeyAlias);
			AppendJsonField("x5t", StringUtil.Base64UrlEncode(StringUtil.HashSha1(certificate.GetSubjectText())), builder);
		}

		CloseJsonObject(builder);
		jwt = StringUtil.Substring(14, builder.ToBytes());

		// Claim times are in whole seconds, so milliseconds are divided by 1000.
		long now = (DateHelper.Now().GetMillis() / 1000);
		builder = new FtpLogging.TextBuilder();
		OpenJsonObject(builder);
		AppendJsonField("iss", issuer, builder);
		AppendJsonField("scope", scope, builder);
		AppendJsonField("aud", audienceUri, builder);
		AppendJsonField("iat", now, builder);
		// Expiry is the issue time plus tokenLifetimeSeconds; with iat 1000 and the default 3600,
		// exp is 4600. Blank claims such as an empty scope are left out by AppendJsonField.
		AppendJsonField("exp", now + tokenLifetimeSeconds, builder);
		AppendJsonField("sub", subject, builder);
		CloseJsonObject(builder);
		jwt += "." + StringUtil.Substring(14, builder.ToBytes());

		// Only RS256 is signed, with the name compared without regard to case. Any other
		// algorithm, and a blank one, raises ErrorInvalidAlgorithm after the header and claims are
		// already built.
		if (!IsBlank(signingAlgorithm) && StringUtil.EqualsIgnoreCase(signingAlgorithm, DefaultSigningAlgorithm)) {
			jwt += "." + StringUtil.ToText(StringUtil.Encode(14, SignJwtPayload(jwt, signingKeyType, signingKeyPem, signingKeyPassword, signingKeyAlias)));
		} else {
			throw new OAuthException(ErrorInvalidAlgorithm, "Invalid JWT signature algorithm.");
		}

		return jwt;
	}

	#region Utils

	/// <summary>
	/// Signs the text with SHA-256 using a certificate built from the key fields; any failure is
	/// rethrown as ErrorSignatureFailed with the inner message.
	/// </summary>
	private static byte[] SignJwtPayload(string payload, int keyType, string key, string password, string alias) {
		try {
			return JwtSigner.Sign(new StoredCertificate(keyType, key, password, alias), StringUtil.ToBytes(payload), "sha256");
		} catch (System.Exception ex) {
			throw new OAuthException(ex, ErrorSignatureFailed, "The JWT signature operation failed: " + OAuthException.GetMessage(ex));
		}
	}

	/// <summary>
	/// Writes "name":value followed by a comma; CloseJsonObject later removes the last comma. A
	/// null value or an empty string writes nothing, so that claim is absent.
	/// </summary>
	private static void AppendJsonField(string name, object value, FtpLogging.TextBuilder builder) {
		if (value == null || (value is string && ((string)value).Equals(""))) {
			return;
		}

		builder.Append("\"").Append(name).Append("\":");

		// Strings are quoted and numbers are not; for example iat 1000 gives "iat":1000 and iss
		// "a" gives "iss":"a".
		if (value is string) {
			builder.Append("\"");
		}

		builder.Append(EscapeJsonString(value == null ? "" : value.ToString()));
		if (value is string) {
			builder.Append("\"");
		}

		builder.Append(",");
	}

	private static void OpenJsonObject(FtpLogging.TextBuilder builder) {
		builder.Append("{");
	}

	/// <summary>
	/// Drops the trailing comma left by AppendJsonField, so "{"a":1," becomes "{"a":1}". An object
	/// with no fields becomes "{}".
	/// </summary>
	private static void CloseJsonObject(FtpLogging.TextBuilder builder) {
		if (builder.Length > 0 && builder[builder.Length - 1] == ',') {
			builder.SetLength(builder.Length - 1);
		}

		builder.Append("}");
	}

	/// <summary>
	/// Escapes quote, backslash, forward slash, newline, carriage return, tab, backspace and form
	/// feed; every other character is copied as it is.
	/// </summary>
	private static string EscapeJsonString(string text) {
		string sb = "";
		for (int i = 0; i < text.Length; ++i) {
			char c = text[i];
			if (c == '\"') {
				sb += ("\\\"");
			} else if (c == '\n') {
				sb += ("\\n");
			} else if (c == '\r') {
				sb += ("\\r");
			} else if (c == '\t') {
				sb += ("\\t");
			} else if (c == '\b') {
				sb += ("\\b");
			} else if (c == '\f') {
				sb += ("\\f");
			} else if (c == '/') {
				sb += ("\\/");
			} else if (c == '\\') {
				sb += ("\\\\");
			} else {
				sb += c.ToString();
			}
		}

		return sb;
	}

	/// <summary>
	/// Returns "" when the path is missing or the reader throws, so callers can use a length check
	/// instead of catching.
	/// </summary>
	private static string ReadJsonField(JsonDocumentReader reader, string path) {
		try {
			if (reader.HasPath(path)) {
				reader.SetPath(path);
				return reader.GetValue();
			}
		} catch (System.Exception) { }

		return "";
	}

	/// <summary>
	/// Shows the stored RS256 as RSA-SHA256; any other value is returned unchanged.
	/// </summary>
	private string GetAlgorithmName() {
		if (EqualsIgnoreCase(signingAlgorithm, DefaultSigningAlgorithm)) {
			return AlternateSigningAlgorithm;
		}

		return signingAlgorithm;
	}

	/// <summary>
	/// Stores RSA-SHA256 as RS256, so a round trip with GetAlgorithmName keeps the name the caller
	/// used.
	/// </summary>
	private void SetAlgorithmName(string value) {
		if (EqualsIgnoreCase(value, AlternateSigningAlgorithm)) {
			signingAlgorithm = DefaultSigningAlgorithm;
		} else {
			signingAlgorithm = value;
		}
	}
	#endregion Utils

	/// <summary>
	/// Replaces the value of an existing "resource" entry, or appends a name and a value together
	/// so the two lists stay aligned.
	/// </summary>
	private void SetResource(string value) {
		int index = scopeNames.IndexOf("resource");
		if (index > -1) {
			scopeValues.Set(index, value);
		} else {
			scopeNames.Add("resource");
			scopeValues.Add(value);
		}
	}

	private string GetResource() {
		int index = scopeNames.IndexOf("resource");
		if (index > -1) {
			return scopeValues.Get(index);
		}

		return "";
	}
}
}
