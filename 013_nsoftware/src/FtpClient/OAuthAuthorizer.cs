/*
 * Obtains OAuth access tokens over HTTP for the rest of the client and turns them into a Bearer
 * authorization value. GetAccessTokenAsync and GetAuthorizationHeader are the entry points. The
 * first checks an in-memory token cache, which can be seeded from a cache file guarded by a
 * '.lock' file, and reuses a token until 90% of its lifetime has passed. Otherwise it calls the
 * second, which picks a grant path from flowType and grantKind. Those paths build an authorization
 * URL, launch a browser and wait on a local redirect listener, poll for a device code, or post
 * form requests to the token URL. Every response lands in the shared parameters list, which also
 * holds the authorization URL's own entries and the redirect's query pairs, so each step clears or
 * reuses it.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

namespace FtpClient {

  internal sealed class OAuthAuthorizer : HttpClientConnection {
    /// <summary>
    /// Empty rather than null after ResetState. GetAuthorizationHeader and the grant helpers read
    /// an empty value as "no token yet" and a non-empty one as a reason to skip the exchange.
    /// </summary>
    private string accessToken;
    /// <summary>
    /// Holds either the code the redirect listener received or, with flowType 2, the device_code
    /// from RequestDeviceCodeAsync, which PollForAuthorizationAsync sends back as 'code'.
    /// </summary>
    private string authorizationCode;
    private string scope;
    private string authorizationUrl;
    private string clientId;
    private string clientSecret;
    private string refreshToken;
    private string redirectUri;
    private string serverAuthUrl;
    private string serverTokenUrl;
    /// <summary>
    /// Reused for every JSON response: PostFormAsync, discovery and token info each reset it before
    /// parsing, so its cursor only reflects the latest response.
    /// </summary>
    private ManagedEngine responseParser;
    /// <summary>
    /// Keeps the decoded payload of the last access token that had three dot-separated parts; the
    /// JWTX* settings navigate this parser.
    /// </summary>
    private ManagedEngine jwtParser;
    private string jwtAssertion;
    private IOauthEvents events = null;
    /// <summary>
    /// When false, the next browser launch uses authorizationUrl as it stands. Each launch sets it
    /// back to true, so a URL pinned by the AuthorizationURL setting or ResolveTenantAsync is used
    /// once.
    /// </summary>
    private bool regenerateAuthorizationUrl = true;
    private string userName = "";
    /// <summary>
    /// Values handled here: 1 needs AuthorizationCode supplied from outside, 2 is device code, 4 is
    /// a JWT assertion; 0 and 3 defer to grantKind, and 3 also blanks the browser command unless
    /// the LaunchBrowser event supplies one.
    /// </summary>
    private int flowType = 0;
    /// <summary>
    /// Shared list of name/value entries told apart by a flag. Entries found with isAuthParam true
    /// are written into the authorization URL; the rest are the last token response or redirect
    /// query. PostFormAsync and HandleRedirect clear the whole list, both kinds together.
    /// </summary>
    private ObjectList parameters = new ObjectList();
    private jW webServer = null;
    private jd worker = null;
    private bool reuseWebServer = true;
    private bool allowLaunchBrowser = true;
    private string webServerHost = "localhost";
    /// <summary>
    /// 0 is Bearer and 1 is MAC; GetAuthorizationHeader accepts only 0.
    /// </summary>
    private int tokenType = 0;
    private string successPage = "";
    private string failurePage = "";
    /// <summary>
    /// Seconds between device-code polls; replaced by the server's 'interval' field and by the
    /// PollingInterval setting.
    /// </summary>
    private int pollingInterval = 5;
    /// <summary>
    /// Token lifetime from 'expires_in'. PollForAuthorizationAsync also counts it down by
    /// pollingInterval as its poll budget, so after device polling it no longer holds the server's
    /// first value.
    /// </summary>
    private int expiresIn = 1000;
    /// <summary>
    /// Zero means wait for the browser redirect with no deadline; a positive value sets
    /// browserDeadline when the listener wait begins.
    /// </summary>
    private int browserResponseTimeout = 0;
    private long browserDeadline = 0L;
    /// <summary>
    /// Set by CancelAsync and cleared at the start of GetAuthorizationHeader; every wait loop in
    /// this class checks it.
    /// </summary>
    private bool cancelled = false;
    /// <summary>
    /// Kept in 0..4 by SetOauthGrantKind: 1 is the token-in-redirect browser grant, 2 password, 3
    /// client credentials, 4 admin consent, and 0 the code grant run by EnsureAccessTokenAsync.
    /// </summary>
    private int grantKind = 0;
    /// <summary>
    /// When non-empty, HandleRedirect accepts only a redirect carrying an identical 'state' value.
    /// </summary>
    private string state = "";
    private string responseType = "";
    private string tokenInfoUrl = "";
    /// <summary>
    /// Filled by GetTokenInfoAsync in the order the response lists its fields; names are lowercased
    /// and values sit at the same index in tokenInfoFieldValues.
    /// </summary>
    private ObjectList tokenInfoFieldNames = new ObjectList();
    private ObjectList tokenInfoFieldValues = new ObjectList();
    private string jwtPayload = "";
    private int jwtCertStoreType = 0;
    private string jwtCertStore = "";
    private string jwtCertStorePassword = "";
    private string jwtCertSubject = "*";
    private string jwtSubject = "";
    private string jwtIssuer = "";
    private string jwtAudience = "";
    private string jwtSignatureAlgorithm = "";
    private int jwtValidityTime = 3600;
    private string serviceAccountJson = "";
    /// <summary>
    /// Selects the JWT request shape: 0 posts a jwt-bearer grant with the assertion, 1 posts a
    /// client_assertion with client_credentials and adds an x5t field to the JWT header.
    /// </summary>
    private int jwtServiceProvider = 0;
    /// <summary>
    /// Extra form fields appended to token requests. formVarNames and formVarValues are
    /// index-aligned, and SetResource keeps a 'resource' entry in the same pair.
    /// </summary>
    private PropertyNameList formVarNames = new PropertyNameList();
    private PropertyNameList formVarValues = new PropertyNameList();
    private string office365Capability = "";
    private string office365ApiVersion = "";
    private string office365Endpoint = "";
    private string adminConsentTenant = "";
    private bool adminConsentGranted = false;
    private string adminConsentError = "";
    private string adminConsentErrorDescription = "";
    /// <summary>
    /// When true, code exchanges send redirect_uri even when it is empty.
    /// </summary>
    private bool includeEmptyRedirectUri = true;
    private bool requestEmailScope = false;
    private bool accessTokenRequired = true;
    /// <summary>
    /// 1 hands clientId and clientSecret to bv and bW (after ts(0)) instead of writing them into
    /// the form body of SendTokenRequestAsync.
    /// </summary>
    private int authMethod = 0;
    /// <summary>
    /// 0 disables PKCE, 1 sends the verifier itself as the challenge, 2 sends its SHA-256 digest
    /// with method S256.
    /// </summary>
    private int pkceChallengeEncoding = 0;
    private string pkceVerifier = "";
    private string tokenCacheFile = "";
    private bool useRelay = false;
    /// <summary>
    /// Token cache: one key per entry in cacheKeys and four strings per entry in cacheValues
    /// (token, refresh token, timestamp, lifetime), so key i owns values 4*i through 4*i+3.
    /// </summary>
    private System.Collections.Generic.IList<string> cacheKeys = new System.Collections.Generic.List<string>();
    private System.Collections.Generic.IList<string> cacheValues = new System.Collections.Generic.List<string>();
    private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
    /// <summary>
    /// When true the access token passes through ByteSlicer.P(3, ...) before it is placed after
    /// 'Bearer '.
    /// </summary>
    private bool encodeBearerToken = true;
    private bool createNoWindow = true;
    private string successHeading = "";
    private string successMessage = "";
    private string failureHeading = "";
    private string failureMessage = "";
    private string helpUrl = "";
    private string licenseUrl = "";
    private string productUrl = "";
    private string companyUrl = "";
    private string productImage = "";
    private string companyImage = "";
    /// <summary>
    /// Chooses whether ClientCredentialsAsync puts client_id and client_secret in the body or hands
    /// them to bv and bW.
    /// </summary>
    private bool includeClientCredsInBody = false;

    /// <summary>
    /// Wires the listener, the worker and both parsers to this instance and builds the default
    /// result pages once. The pages use the help, license and image fields as they are at this
    /// moment; later changes to those settings empty the pages so HandleRedirect rebuilds them.
    /// </summary>
    public OAuthAuthorizer(object ownerObject, object siblingObject)
      : base(ownerObject, siblingObject) {
      // events stays null unless the owner implements IOauthEvents, and every Raise and On
      // forwarder below checks for that before calling it.
      if (ownerObject is IOauthEvents) {
        events = (IOauthEvents)ownerObject;
      }
      webServer = new jW(this,siblingObject);
      worker = new jd(this,siblingObject);

      responseParser = new ManagedEngine(this,siblingObject);
      jwtParser = new ManagedEngine(this,siblingObject);
      tO(1);
        this.successHeading = "Authorization Successful"
            ;
        this.successMessage = "Access to your account was successfully authorized. You may now close this window.";

        failureHeading = "Authorization Failed"
            ;
        this.failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";


      // Built before ResetState runs, and ResetState leaves both pages alone.
      successPage = CommandSender.S<string>(this.BuildResultHtmlAsync(this.successHeading, this.successMessage));
      this.failurePage = CommandSender.S<string>(this.BuildResultHtmlAsync(failureHeading, this.failureMessage));
        ResetState();
    }

    public string GetAccessToken() {
      return accessToken;
    }

    public void SetAccessToken(string value) {
      accessToken = value;
    }

    /// <summary>
    /// Same value as the AccessTokenExp setting; after device polling it reflects the countdown in
    /// PollForAuthorizationAsync.
    /// </summary>
    public int GetAccessTokenLifetime() {
      return GetTokenExpiresIn();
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

    public int GetFlowType() {
      return flowType;
    }

    public void SetFlowType(int value) {
      flowType = value;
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

    public int GetOauthGrantKind() {
      return this.grantKind;
    }

    /// <summary>
    /// Out-of-range values fall back to 0, so both 5 and -1 select the code grant path.
    /// </summary>
    public void SetOauthGrantKind(int value) {
      this.grantKind = value;
      if ((this.grantKind < 0) || (this.grantKind > 4))
        this.grantKind = 0;
    }

    /// <summary>
    /// Returns the shared parameters list itself, so a caller holding it sees later clears by
    /// PostFormAsync and HandleRedirect.
    /// </summary>
    public ObjectList GetTokenCache() {
      return this.parameters;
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
    /// Matches 'bearer' and 'mac' without regard to case; any other text leaves tokenType as it
    /// was.
    /// </summary>
    public void SetTokenType(string value) {
        string lcValue = value.ToLower(CultureInfo.InvariantCulture);

        if (lcValue.Equals("bearer")) {
            tokenType = 0;
        } else if (lcValue.Equals("mac")) {
            tokenType = 1;
        }
    }

    public string GetTokenTypeName() {
      switch (tokenType) {
        case 0: return "Bearer";
        case 1: return "MAC";
        default: return "Unknown";
      }
    }

    public int GetTokenExpiresIn() {
      return expiresIn;
    }

    /// <summary>
    /// An empty or null value keeps the previous lifetime, so a response without expires_in does
    /// not reset it.
    /// </summary>
    private void SetExpiresIn(string value) {
      if (!IsEmpty(value))
        expiresIn = ((ILicenseGate)this).h(value);
    }

    public string GetServiceAccountJson() {
      return serviceAccountJson;
    }

    /// <summary>
    /// Accepts a path or the JSON text itself: when the FileHandle check passes, the file's bytes
    /// replace the value before parsing. Each key found overrides one group of fields; private_key
    /// sets store type 7 with no password and subject '*', and token_uri sets both the token URL
    /// and the JWT audience. Missing keys leave their fields untouched, and any exception is
    /// swallowed, so fields set before a failure stay set.
    /// </summary>
    public void LoadServiceAccountJson(string value) {
      serviceAccountJson = value;

      string keyXml = value;
      ByteArrayStream stream = null;
      try
      {
        try
        {
          FileHandle keyFile = new FileHandle(keyXml);
          if (keyFile.P())
          {
            stream = new ByteArrayStream(keyFile);
            byte[] data = new byte[stream.bH()];
            stream.R(data, 0, data.Length);
            keyXml = ByteSlicer.cr(data);
          }

          ManagedEngine parser = new ManagedEngine(null, new object());
          parser.g(true);
          parser.K(true);
          parser.q(keyXml);

          string result1 = ReadJsonValue(parser, "/json/private_key");
          if (result1.Length > 0)
          {
            jwtCertStore = result1;
            jwtCertStoreType = 7;
            jwtCertStorePassword = "";
            jwtCertSubject = "*";
          }
          string result2 = ReadJsonValue(parser, "/json/client_email");
          if (result2.Length > 0)
          {
            jwtIssuer = result2;
          }
          string result3 = ReadJsonValue(parser, "/json/client_id");
          if (result3.Length > 0)
          {
            clientId = result3;
          }
          string result4 = ReadJsonValue(parser, "/json/token_uri");
          if (result4.Length > 0)
          {
            serverTokenUrl = result4;
            jwtAudience = result4;
          }
          string result5 = ReadJsonValue(parser, "/json/auth_uri");
          if (result5.Length > 0)
          {
            serverAuthUrl = result5;
          }
        }
        catch (Exception)
        {
        }
      }
      finally
      {
        // Closes the stream whether or not parsing succeeded; a failure while closing is ignored.
        if (stream != null)
        {
          try
          {
            stream.bt();
          }
          catch (Exception)
          {
          }
          stream = null;
        }
      }
    }

    public bool IsHttps() {
        return webServer.DQ();
    }

    public void SetHttps(bool value) {
        webServer.sB(value);
    }

    public int GetWebServerPort() {
        return webServer.aD();
    }

    public void SetWebServerPort(int value) {
        webServer.xI(value);
    }

    public CertificateHandle2 GetCertificate() {
        return webServer.xg();
    }

    public void SetCertificate(CertificateHandle2 value) {
        webServer.jj(value);
    }

    public void SetState(string value) {
      state = value;
    }

    public string GetResponseType() {
      return responseType;
    }

    public void SetResponseType(string value) {
      responseType = value;
    }

    public bool IsAccessTokenRequired() {
      return accessTokenRequired;
    }

    public string GetSuccessPage() {
      return successPage;
    }

    public void SetSuccessPage(string value) {
      successPage = value;
    }

    public string GetFailurePage() {
      return this.failurePage;
    }

    public void SetFailurePage(string value) {
      this.failurePage = value;
    }

    public async Task<string> GetProductIconHtml() {
      return await LoadImageHtml(productImage);
    }

    public async Task<string> GetCompanyLogoHtml() {
      return await LoadImageHtml(companyImage);
    }

    public bool UsesPkce() {
      return (pkceChallengeEncoding != 0);
    }

    /// <summary>
    /// Enabling always selects encoding 2 (S256); the PKCEChallengeEncoding setting is the way to
    /// choose 1.
    /// </summary>
    public void SetPkceEnabled(bool value) {
      pkceChallengeEncoding = value ? 2 : 0;
    }

    /// <summary>
    /// An http or https path becomes an img tag pointing at that URL. A local file is read in 64 KB
    /// chunks and returned either as raw SVG markup, for names ending in '.svg' (case-sensitive),
    /// or as a data URI labelled image/png for every other file. Returns null when the file check
    /// fails, which string concatenation in BuildResultHtmlAsync renders as nothing.
    /// </summary>
    public async Task<string> LoadImageHtml(string path) {
      if (path.StartsWith("http://", StringComparison.Ordinal) || path.StartsWith("https://", StringComparison.Ordinal))
        return "<img src=\"" + path + "\" />";

      FileHandle imageFile = new FileHandle(path);
      if (!imageFile.P())
        return null;

      ByteBuffer buffer = new ByteBuffer();
      byte[] chunk = new byte[65536];
      int count = 0;
      ByteArrayStream stream = null;
      try {
        try {
          stream = new ByteArrayStream(imageFile);
          while ((count = await stream.bR(chunk)) > 0)
            buffer.i(chunk, 0, count);
          stream.bt();
        }
        catch (Exception) {
          // Any read failure becomes error 305 naming the file.
          throw new EngineException(305, "Could not read file (" + imageFile.V() + ").");
        }
      }
      finally {
        if (stream != null) {
          try {
            stream.bt();
          }
          catch (Exception) {
          }
        }
      }

      if (path.EndsWith(".svg", StringComparison.Ordinal))
        return ByteSlicer.cr(buffer.T());

      return "<img src=\"data:image/png;base64," + ByteSlicer.j(buffer.T()) + "\" />";
    }

    /// <summary>
    /// Scans every entry of the shared list, of either flag, and returns the first whose name
    /// matches through ByteSlicer.cP; returns '' when nothing matches.
    /// </summary>
    public string FindCacheValue(string szName) {
        for (int i = 0; i < this.parameters.Count; i++) {
            js entry = (js)this.parameters[i];
            if (ByteSlicer.cP(entry.T(), szName))
            {
                return entry.F();
            }
        }

        return "";
    }

    /// <summary>
    /// Returns per-run and JWT, PKCE, form-variable and cache state to defaults. It leaves
    /// clientId, clientSecret, both server URLs, flowType, tokenType, expiresIn, pollingInterval,
    /// userName, authMethod, the web server settings and the result pages unchanged.
    /// </summary>
    private void ResetState() {
      accessToken = "";
      authorizationCode = "";
      scope = "";
      authorizationUrl = "";
      regenerateAuthorizationUrl = true;
      // Also drops values added through SetCacheEntry.
      parameters.Clear();
      refreshToken = "";
      redirectUri = "";
      cancelled = false;
      browserResponseTimeout = 0;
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
      jwtSignatureAlgorithm = "RS256";
      jwtPayload = "";
      jwtAssertion = "";
      jwtServiceProvider = 0;
      formVarNames.X();
      formVarValues.X();
      office365Capability = "";
      office365ApiVersion = "";
      office365Endpoint = "";
      grantKind = 0;
      state = "";
      responseType = "";
      requestEmailScope = false;
      accessTokenRequired = true;
      encodeBearerToken = true;
      allowLaunchBrowser = true;
      pkceChallengeEncoding = 0;
      pkceVerifier = "";
      tokenCacheFile = "";
      cacheKeys.Clear();
      cacheValues.Clear();
    }

    /// <summary>
    /// True only when grantKind equals kind and flowType is 0 or 3, the two flows that dispatch on
    /// grantKind.
    /// </summary>
    private bool IsBrowserGrant(int kind) {
      return (kind == grantKind) && ((flowType == 0) || (flowType == 3));
    }

    private static bool IsEmpty(string value) {
      return (value == null) || (value.Length == 0);
    }

    /// <summary>
    /// Returns false when either side is null or empty, so two empty strings do not count as equal.
    /// PollForAuthorizationAsync relies on this to leave its loop once a response has no 'error'
    /// field.
    /// </summary>
    private static bool EqualsIgnoreCase(string first, string second) {
      if (IsEmpty(first) || IsEmpty(second))
        return false;

      return (first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Looks only at entries added with the flag false, which are response and redirect pairs, and
    /// returns '' when the name is absent.
    /// </summary>
    private string GetResponseParam(string name) {
      int ind = FindParamIndex(name, false);
      if (ind < 0)
        return "";

      js entry = (js) parameters[ind];
      return entry.F();
    }

    /// <summary>
    /// The lookup name is lowercased, but stored names are compared exactly, and response and
    /// redirect entries keep the case the server sent.
    /// </summary>
    private int FindParamIndex(string szName, bool isAuthParam) {
      szName = szName.ToLower(CultureInfo.InvariantCulture);
      for (int i = 0; i < parameters.Count; i++) {
        js entry = (js) parameters[i];
        if ((entry.g() == isAuthParam) && entry.T().Equals(szName)) {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Skips names already among the authorization entries and skips empty values. A value set
    /// earlier, for example through SetCacheEntry, therefore wins over the one passed here, and
    /// blank settings such as an empty state stay out of the URL.
    /// </summary>
    private void AddAuthParam(string szName, string szValue) {
      if ((FindParamIndex(szName, true) < 0) && !IsEmpty(szValue)) {
        parameters.Add(new js(szName, szValue));
      }
    }

    /// <summary>
    /// Treats Unix with both /Applications and /System present as macOS ('open'), other Unix as
    /// Linux ('xdg-open'), and every other platform as Windows, where 'cmd.exe /C start' opens the
    /// URL.
    /// </summary>
    private static string GetBrowserCommand() {
      string sz = "win";

      if (System.Environment.OSVersion.Platform == PlatformID.Unix) {
        if (System.IO.Directory.Exists("/Applications") && System.IO.Directory.Exists("/System")) 
          sz="mac";
        else 
          sz="linux";
      }

      if (sz.IndexOf("win",System.StringComparison.Ordinal) >= 0)
        return "cmd.exe /C start";
      else if (sz.IndexOf("mac",System.StringComparison.Ordinal) >= 0)
        return "open";
      else
        return "xdg-open";
    }

    /// <summary>
    /// Repeats the platform test of GetBrowserCommand because the escaping below applies only to
    /// cmd.exe.
    /// </summary>
    private static void RunCommand(string command, string url, bool waitForExit, bool noWindow) {
      string sz = "win";

      if (System.Environment.OSVersion.Platform == PlatformID.Unix) {
        if (System.IO.Directory.Exists("/Applications") && System.IO.Directory.Exists("/System")) 
          sz="mac";
        else 
          sz="linux";
      }

      try {

        // cmd.exe metacharacters ^ & | < > in the URL get a caret prefix, so query separators such
        // as '&' reach the browser instead of being read by the shell.
        if(sz.IndexOf("win",System.StringComparison.Ordinal) >= 0){
          url = url.Replace("^","^^").Replace("&","^&").Replace("|","^|").Replace("<","^<").Replace(">","^>");
        }

        // The command and URL are joined and split again at the first space. 'cmd.exe /C start'
        // plus a URL gives FileName 'cmd.exe' and Arguments ' /C start <url>', while 'open' gives
        // FileName 'open' and Arguments ' <url>'.
        command = command + " " +url;
        url = command.Substring(command.IndexOf(' '));
        command = command.Substring(0,command.IndexOf(' '));

        // When waiting, standard error is collected line by line and any text there after exit is
        // raised as an exception; without waiting the process is started and left to run.
        if(waitForExit) {
          var errors = new System.Text.StringBuilder();

          System.Diagnostics.Process proc = new System.Diagnostics.Process();
          proc.StartInfo.WorkingDirectory = System.Environment.SystemDirectory;
          proc.StartInfo.UseShellExecute = false;
          proc.StartInfo.FileName = command;
          proc.StartInfo.CreateNoWindow=noWindow;
          proc.StartInfo.RedirectStandardError=true;
          proc.StartInfo.Arguments = url;
          proc.ErrorDataReceived += (object sender, System.Diagnostics.DataReceivedEventArgs args) => {
                                      if (!String.IsNullOrEmpty(args.Data))
                                      {
                                        errors.Append(args.Data + System.Environment.NewLine);
                                      }
                                   };
          proc.Start();
          proc.BeginErrorReadLine();
          proc.WaitForExit();
          proc.Close();

          if (errors.ToString() != "") {
            throw new Exception(errors.ToString());
          }
        }
        else
        {
          System.Diagnostics.Process.Start(command, url);
        }
      } catch(System.IO.IOException e) {
        throw new EngineException(e);
      }
    }

    /// <summary>
    /// Appends each piece the tokenizer yields for the delimiter to target without clearing it
    /// first; callers that reuse a list clear it themselves.
    /// </summary>
    private void SplitInto(string szData, string szDelim, PropertyNameList target) {
      Hbn tokenizer = new Hbn(szData, szDelim, false);

      while (tokenizer.tD())
        target.e(tokenizer.Hf());
    }

    /// <summary>
    /// Returns after the given number of seconds or as soon as cancelled is set, awaiting xI on
    /// each turn.
    /// </summary>
    private async Task WaitAsync(int seconds) {
      DateFormatter deadline = new DateFormatter().d(seconds);

      while (!cancelled && deadline.e(DateFormatter.JG()) > 0) {
        await xI();
      }
    }

    /// <summary>
    /// Posts client_id and an optional scope to the authorization URL, then keeps device_code as
    /// authorizationCode, expires_in as the poll budget and interval as pollingInterval. A server
    /// that omits interval leaves the previous value, 5 by default.
    /// </summary>
    private async Task RequestDeviceCodeAsync() {
      if (IsEmpty(clientId))
        throw new EngineException(803, "The ClientId property must be set before calling this method.");
      if (IsEmpty(serverAuthUrl))
        throw new EngineException(802, "The ServerAuthURL property must be set before calling this method.");

      PayloadQueue ws = new PayloadQueue();

      ws.S("client_id="); ws.ex(clientId);
      if (!IsEmpty(scope)) {
        ws.S("&scope="); ws.ex(scope);
      }

      await PostFormAsync(serverAuthUrl, ws.q(), true);
      authorizationCode = GetResponseParam("device_code");
      SetExpiresIn(GetResponseParam("expires_in"));
      String sTmp = GetResponseParam("interval");
      if(!IsEmpty(sTmp))
      {
        pollingInterval = ((ILicenseGate)this).h(sTmp);
      }
    }

    /// <summary>
    /// Repeats the token request until a token arrives, the error changes from
    /// authorization_pending, the budget in expiresIn runs out, or cancel. Each round first waits
    /// pollingInterval seconds; with expires_in 1800 and interval 5 that allows at most 360
    /// requests.
    /// </summary>
    private async Task PollForAuthorizationAsync() {
      if (IsEmpty(clientId))
        throw new EngineException(803, "The ClientId property must be set before calling this method.");
      if (IsEmpty(serverTokenUrl))
        throw new EngineException(810, "The ServerTokenURL property must be set before calling this method.");
      if (IsEmpty(authorizationCode))
        throw new EngineException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");

      PayloadQueue ws = new PayloadQueue();

      ws.S("code="); ws.ex(authorizationCode);
      ws.S("&client_id="); ws.ex(clientId);
      if(!IsEmpty(clientSecret)) {
        ws.S("&client_secret="); ws.ex(clientSecret);
      }
      ws.S("&grant_type="); ws.S(deviceGrantType);
      // Starts as 'authorization_pending' so the loop runs at least once. If the loop ends by
      // cancel or by budget before any other answer, the value is still set and the method throws
      // 811 with it.
      string errorCode = "authorization_pending";

      while (!cancelled && expiresIn > 0 &&  IsEmpty(accessToken) && EqualsIgnoreCase(errorCode,"authorization_pending")) {
        await WaitAsync(pollingInterval);
        expiresIn -= pollingInterval;
        // throwOnError is false, so pending answers and HTTP errors do not end polling.
        // GetResponseParam then reads this response's 'error' field, and an answer without one
        // yields '' and ends the loop.
        await PostFormAsync(serverTokenUrl, ws.q(), false);
        errorCode = GetResponseParam("error");
      }

      // Reached with an empty code only when a token was returned; any other remaining error text,
      // including a pending state at budget end, becomes error 811.
      if (!IsEmpty(errorCode)) {
        throw new EngineException(811, "Error: " + errorCode);
      }
    }

    /// <summary>
    /// Builds one form body for the token URL: a JWT assertion request when flowType is 4,
    /// otherwise an authorization-code or refresh-token request with client authentication, PKCE
    /// verifier, extra form variables and an optional Office365 resource. With useRefreshToken true
    /// the authorization-code check is skipped and refreshToken is sent instead.
    /// </summary>
    private async Task SendTokenRequestAsync(bool useRefreshToken) {
      if (flowType != 4) {
        if (IsEmpty(clientId))
          throw new EngineException(803, "The ClientId property must be set before calling this method.");
        if (!useRefreshToken && IsEmpty(authorizationCode))
          throw new EngineException(809, "No AuthorizationCode specified.");
      }

      if (IsEmpty(serverTokenUrl))
          throw new EngineException(810, "The ServerTokenURL property must be set before calling this method.");

      PayloadQueue ws = new PayloadQueue();

      // With flowType 4, jwtAssertion must already hold the signed JWT, which
      // RefreshJwtAssertionAsync builds. A jwtServiceProvider other than 0 or 1 leaves the body
      // empty apart from form variables.
      if (flowType == 4) {
        if (jwtServiceProvider == 1) {
          ws.S("scope="); ws.ex(scope);
          ws.S("&client_id="); ws.ex(clientId);
          ws.S("&client_assertion_type="); ws.ex("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
          ws.S("&client_assertion="); ws.ex(jwtAssertion);
          ws.S("&grant_type=client_credentials");
        }
        else if (jwtServiceProvider == 0) {
          ws.S("grant_type="); ws.ex("urn:ietf:params:oauth:grant-type:jwt-bearer");
          ws.S("&assertion="); ws.ex(jwtAssertion);
        }
      }
      else {
        if (useRefreshToken) {
          ws.S("refresh_token="); ws.ex(refreshToken);
        } else {
          ws.S("code="); ws.ex(authorizationCode);
          // redirect_uri goes with code exchanges only, and is omitted when empty unless
          // includeEmptyRedirectUri is set.
          if ((redirectUri.Length > 0) || includeEmptyRedirectUri) {
            ws.S("&redirect_uri="); ws.ex(redirectUri);
          }
        }

        // authMethod 1 keeps client credentials out of the form body, so none of the body fields
        // below are added.
        if(authMethod == 1) {
          ts(0); bv(clientId); bW(clientSecret);
        } else {
          ws.S("&client_id="); ws.ex(clientId);
        if (!IsEmpty(clientSecret)) {
          ws.S("&client_secret="); ws.ex(clientSecret);
        } 
        else if (jwtServiceProvider == 1 && !ByteSlicer.qm(jwtCertStore)) {
          string assertion = "";

          try {
            assertion = BuildJwt();
          }
          catch (Exception) {
          }

          if (assertion.Length > 0) {
            jwtAssertion = assertion;
            ws.S("&client_assertion_type="); ws.ex("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            ws.S("&client_assertion="); ws.ex(assertion);
          }
          assertion = null;
        }
        }

        // The verifier goes only with the code grant (grantKind 0), the same condition under which
        // BuildAuthorizationUrl adds the challenge.
        if(grantKind == 0 && pkceChallengeEncoding != 0) {
          ws.S("&code_verifier="); ws.ex(pkceVerifier);
        }

        ws.S("&grant_type=" + (useRefreshToken ? "refresh_token" : "authorization_code"));
      }

      // The first Office365 token is requested for the discovery resource unless a resource form
      // variable is already set; SetResource adds it to the form variables, which the loop below
      // sends.
      if(!IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion) && IsEmpty(GetResource())) {
        SetResource("https://api.office.com/discovery/");
      }

      for (int i = 0; i < formVarNames.P(); i++) {
        ws.S("&"); ws.S(formVarNames.S(i));
        ws.S("="); ws.ex(formVarValues.S(i));
      }

      // Response errors throw here, so discovery only runs after an exchange that succeeded and
      // produced a token.
      await PostFormAsync(serverTokenUrl, ws.q(), true);

      // Only the initial code exchange starts discovery. DiscoverOffice365Async ends by calling
      // this method with useRefreshToken true, which cannot start it again.
      if (!useRefreshToken && !IsEmpty(accessToken) && !IsEmpty(office365Capability) && !IsEmpty(office365ApiVersion))
        await DiscoverOffice365Async();
    }

    /// <summary>
    /// Queries the discovery service list with the current token and takes the first entry whose
    /// capability and serviceApiVersion match the Office365 settings. It stores that entry's
    /// endpoint, switches the resource form variable to its resource id and sends the refresh token
    /// for that resource.
    /// </summary>
    private async Task DiscoverOffice365Async() {
      EngineException error = null;
      // Whatever HK() returns is handed back to tH in finally, so the Bearer value set for this
      // call is undone even when the call throws.
      string savedAuthorization = HK();
      string resourceId = null;
      try {
        try {
          await ((HttpClientConnection)this).A();
          tH("Bearer " + ByteSlicer.P(3, accessToken));
          KO("https://api.office.com/discovery/v2.0/me/services");
          await bk(1);
        }
        catch (EngineException ex) {
          // The error is held so an error response body can still be read; it is thrown after
          // parsing, or at once when the body is empty.
          error = ex;
        }
      }
      finally {
        tH(savedAuthorization);
      }

      string response = aln.h(io());
      if (error != null && IsEmpty(response))
        throw error;
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal))
        throw new EngineException(811, "Unexpected response: " + response);

      responseParser.B();
      responseParser.g(true);
      responseParser.K(true);
      await responseParser.N(response);

      // Service entries are visited as /json/value/[1] through [count], counting from 1.
      string root = "/json/value";
      if (responseParser.C(root)) {
        responseParser.u(root);
        int count = responseParser.C();
        for (int i = 1; i <= count; i++) {
          string path = root + "/[" + i.ToString() + "]";
          responseParser.u(path);
          // GetChildValue reads relative to the current entry and moves back, so both lookups see
          // the same entry.
          string capability = GetChildValue("capability");
          string apiVersion = GetChildValue("serviceApiVersion");
          if (ByteSlicer.cP(capability, office365Capability) && ByteSlicer.cP(apiVersion, office365ApiVersion)) {
            office365Endpoint = GetChildValue("serviceEndpointUri");
            resourceId = GetChildValue("serviceResourceId");
            break;
          }
        }
      }

      // A stored request error takes precedence over the not-found error even when the body
      // parsed.
      if (error != null)
        throw error;
      if (IsEmpty(resourceId))
        throw new EngineException(812, "An Office 365 service matching the specified capability and API version could not be found.");

      SetResource(resourceId);
      await SendTokenRequestAsync(true);
    }

    /// <summary>
    /// Reads a child of the parser's current element and moves back up with '..', leaving the
    /// cursor where it was for the next lookup; returns '' when the child is absent.
    /// </summary>
    private string GetChildValue(string name) {
      string value = "";
      if (responseParser.C(name)) {
        responseParser.u(name);
        value = responseParser.d();
        responseParser.u("..");
      }
      return value;
    }

    /// <summary>
    /// Sends body with the form content type to url, then replaces the shared list with the
    /// response's top-level JSON fields and copies access_token, refresh_token, token_type and
    /// expires_in into their fields. A body that does not start with '{' after trimming throws 811
    /// whatever throwOnError says. With throwOnError set, a request error or a JSON 'error' field
    /// throws only after the fields are stored.
    /// </summary>
    private async Task PostFormAsync(string url, string body, bool throwOnError) {
      EngineException error = null;
      try {
        Kf(ByteSlicer.cg(body));
        KE("application/x-www-form-urlencoded");
        KO(url);
        await bk(2);
      }
      catch (EngineException ex) {
        error = ex;
      }

      string response = aln.h(io());
      if (error != null && IsEmpty(response))
        throw error;
      // Clearing here also removes the authorization entries, SetCacheEntry values included;
      // BuildAuthorizationUrl adds its own again on its next call.
      parameters.Clear();
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal))
        throw new EngineException(811, "Unexpected response: " + response);

      responseParser.B();
      responseParser.g(true);
      responseParser.K(true);
      await responseParser.N(response);
      responseParser.u("/");
      ListItem item = responseParser.dvk.X();
      while (item != null) {
        // Response entries carry the flag false, so GetResponseParam finds them and
        // BuildAuthorizationUrl skips them.
        parameters.Add(new js(item.V(), item.i(), false));
        item = item.B();
      }

      for (int i = 0; i < parameters.Count; i++) {
        js param = (js)parameters[i];
        if (param.g())
          continue;

        string paramName = param.T().ToLower(CultureInfo.InvariantCulture);
        if (paramName.Equals("access_token")) {
          SetAccessToken(param.F());
          // A token of three dot-separated parts whose middle part passes the check is decoded as
          // a JWT payload. The middle part is first padded to a multiple of four: a 22-character
          // segment gets '==' and a 23-character one gets '='.
          string[] parts = ByteSlicer.cm(accessToken, ".");
          if (parts.Length == 3 && ByteSlicer.cD(ByteSlicer.ci(parts[1]))) {
            if (parts[1].Length % 4 == 2) {
              parts[1] += "==";
            } else if (parts[1].Length % 4 == 3) {
              parts[1] += "=";
            }
            try {
              jwtPayload = ByteSlicer.cL(ByteSlicer.X(parts[1]));
            }
            catch (Exception) {
              // A payload that fails to decode skips the parser step and moves on to the next
              // field; accessToken is already set by then.
              continue;
            }
            jwtParser.B();
            jwtParser.g(true);
            jwtParser.K(true);
            await jwtParser.N(jwtPayload);
          }
        } else if (paramName.Equals("refresh_token")) {
          SetRefreshToken(param.F());
        } else if (paramName.Equals("token_type")) {
          SetTokenType(param.F());
        } else if (paramName.Equals("expires_in")) {
          SetExpiresIn(param.F());
        }
      }

      if (throwOnError) {
        if (error != null)
          throw error;
        string errorCode = GetResponseParam("error");
        if (!IsEmpty(errorCode)) {
          // Only the admin-consent kind (4) adds error_description to the message.
          if (grantKind == 4) {
            string description = GetResponseParam("error_description");
            throw new EngineException(811, "Error: " + errorCode + (description.Length > 0 ? ", description: " + description : ""));
          }
          throw new EngineException(811, "Error: " + errorCode);
        }
      }
    }

    private async Task AuthorizeInBrowserAsync(bool allowMissingCode, bool forceWebServer) {
      if (!AllowsLaunchBrowser())
        throw new EngineException(816, "AllowLaunchBrowser is false, launch browser failed.");

      if (IsEmpty(redirectUri) | forceWebServer) {
        if (!((IListeningState)webServer).r())
          await StartWebServer();
        if (IsEmpty(redirectUri))
          redirectUri = (IsHttps() ? "https" : "http") + "://" + webServerHost + ":" + webServer.aD().ToString();
      }

      // A pinned URL is used once here; the flag then goes back to true for the next launch.
      if (regenerateAuthorizationUrl)
        authorizationUrl = await BuildAuthorizationUrl();
      regenerateAuthorizationUrl = true;

      // Command and URL travel in one-element arrays so a LaunchBrowser handler can replace
      // either; a command left empty after the event means nothing is launched.
      string[] szCmds = new string[]{GetBrowserCommand()};
      if (flowType == 3)
        szCmds[0] = "";
      string[] szURLs = new string[]{authorizationUrl};
      RaiseLaunchBrowser(szURLs,szCmds);
      authorizationUrl = szURLs[0];

      if(!IsEmpty(szCmds[0])) {
        tE("Launching a browser with the authorization URL: " + authorizationUrl);
        RunCommand(szCmds[0],authorizationUrl,true,createNoWindow);
      }

      // Waits, awaiting xI and webServer.xI each turn, until webServer.r() turns false, cancel is
      // set or the optional deadline passes. On cancel it calls webServer.o(false) as
      // HandleRedirect does after a reply; on timeout it stops the listener and raises error 201.
      if (((IListeningState)webServer).r()) {
        webServer.o(true);
        if (browserResponseTimeout > 0)
          browserDeadline = Clock.q() + browserResponseTimeout * apb;

        while (webServer.r() && !cancelled) {
          await xI();
          await webServer.xI();
          if (cancelled)
            webServer.o(false);
          if (browserResponseTimeout > 0 && Clock.q() > browserDeadline) {
            webServer.o(false);
            await StopWebServer();
            throw new EngineException(201, "Timeout.");
          }
        }

        // With ReUseWebServer left true, the listener stays up for later calls.
        if (!reuseWebServer)
          await StopWebServer();
      } else if (!allowMissingCode) {
        throw new EngineException(809, "The AuthorizationCode property must be set before calling this method.");
      }
    }

    /// <summary>
    /// Code grant: a token already held ends the call; otherwise a missing code is fetched through
    /// the browser and then exchanged.
    /// </summary>
    private async Task EnsureAccessTokenAsync() {
      if (!IsEmpty(accessToken))
        return;
      if (IsEmpty(authorizationCode))
        await AuthorizeInBrowserAsync(false, false);
      await SendTokenRequestAsync(false);
    }

    /// <summary>
    /// With flowType 1 the code must be supplied from outside. If it is missing, the authorization
    /// URL is built so it can be read through the AuthorizationURL setting and 809 is thrown; once
    /// a code is set, the next call exchanges it.
    /// </summary>
    private async Task RequireAuthorizationCodeAsync() {
      if (!IsEmpty(accessToken))
        return;
      if (IsEmpty(authorizationCode)) {
        if (regenerateAuthorizationUrl)
          authorizationUrl = await BuildAuthorizationUrl();
        regenerateAuthorizationUrl = true;
        throw new EngineException(809, "The AuthorizationCode property must be set before calling this method.");
      }
      await SendTokenRequestAsync(false);
    }

    /// <summary>
    /// Signs a new assertion on every call that finds no token, so each exchange carries fresh iat
    /// and exp values.
    /// </summary>
    private async Task RefreshJwtAssertionAsync() {
      if (!IsEmpty(accessToken))
        return;
      jwtAssertion = BuildJwt();
      await SendTokenRequestAsync(false);
    }

    /// <summary>
    /// Produces header.claims.signature. The header has typ, alg and, for provider 1, x5t from the
    /// certificate; the claims are iss, scope, aud, iat, exp and sub, with empty strings left out.
    /// Provider 1 falls back to clientId for issuer and subject when those are unset. Only RS256 is
    /// accepted; any other algorithm throws 814 after the two parts are built.
    /// </summary>
    private string BuildJwt() {
      string issuer = jwtIssuer;
      string subject = jwtSubject;
      if (jwtServiceProvider == 1) {
        if (ByteSlicer.qm(issuer))
          issuer = clientId;
        if (ByteSlicer.qm(subject))
          subject = clientId;
      }

      string jwt = "";

      CipherSuiteWriter json = new CipherSuiteWriter();
      BeginJsonObject(json);
      AppendJsonField("typ", "JWT", json);
      AppendJsonField("alg", jwtSignatureAlgorithm, json);
      if (jwtServiceProvider == 1) {
        CertificateHandle2 cert = new CertificateHandle2(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
        AppendJsonField("x5t", ByteSlicer.L(ByteSlicer.cU(cert.bm())), json);
      }
      EndJsonObject(json);
      jwt = ByteSlicer.P(14, json.q());

      // iat is the JR() value divided by 1000, and exp is iat plus jwtValidityTime: iat 1000000
      // with the default 3600 gives exp 1003600.
      long iat = DateFormatter.JG().JR() / 1000L;
      json = new CipherSuiteWriter();
      BeginJsonObject(json);
      AppendJsonField("iss", issuer, json);
      AppendJsonField("scope", scope, json);
      AppendJsonField("aud", jwtAudience, json);
      AppendJsonField("iat", iat, json);
      AppendJsonField("exp", iat + jwtValidityTime, json);
      AppendJsonField("sub", subject, json);
      EndJsonObject(json);
      jwt += ("." + ByteSlicer.P(14, json.q()));

      if(!IsEmpty(jwtSignatureAlgorithm) && ByteSlicer.cP(jwtSignatureAlgorithm, "RS256")) {
        // The signature covers the 'header.claims' text built so far, and is made with the same
        // certificate settings used for the x5t field.
        jwt += ("." + ByteSlicer.cr(ByteSlicer.h(14, SignJwt(jwt, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject))));
      } else {
        throw new EngineException(814, "Invalid JWT signature algorithm.");
      }

      return jwt;
    }

    /// <summary>
    /// Same launch and wait as AuthorizeInBrowserAsync, for the token-in-redirect grant. It returns
    /// early when a token exists, starts the listener only when no redirect URI is set, does not
    /// wait for the launch command to exit, and does not throw when no listener is running.
    /// HandleRedirect's resolver branch fills the token fields.
    /// </summary>
    private async Task LaunchBrowserFlowAsync() {
      if (!IsEmpty(accessToken))
        return;

      if (!AllowsLaunchBrowser())
          throw new EngineException(816, "AllowLaunchBrowser is false, launch browser failed.");

      if (IsEmpty(redirectUri)) {
        if (!((IListeningState)webServer).r())
          await StartWebServer();
        redirectUri = (IsHttps() ? "https" : "http") + "://" + webServerHost + ":" + webServer.aD().ToString();
      }

      if (regenerateAuthorizationUrl)
        authorizationUrl = await BuildAuthorizationUrl();
      regenerateAuthorizationUrl = true;

      string[] szCmds = new string[]{GetBrowserCommand()};
      if (flowType == 3)
        szCmds[0] = "";
      string[] szURLs = new string[]{authorizationUrl};
      RaiseLaunchBrowser(szURLs,szCmds);
      authorizationUrl = szURLs[0];

      if(!IsEmpty(szCmds[0])) {
        tE("Launching a browser with the authorization URL: " + authorizationUrl);
        RunCommand(szCmds[0],authorizationUrl,false,createNoWindow);
      }

      if (((IListeningState)webServer).r()) {
        webServer.o(true);
        if (browserResponseTimeout > 0)
          browserDeadline = Clock.q() + browserResponseTimeout * apb;

        while (webServer.r() && !cancelled) {
          await xI();
          await webServer.xI();
          if (cancelled)
            webServer.o(false);
          if (browserResponseTimeout > 0 && Clock.q() > browserDeadline) {
            webServer.o(false);
            await StopWebServer();
            throw new EngineException(201, "Timeout.");
          }
        }

        if (!reuseWebServer)
          await StopWebServer();
      }
    }

    /// <summary>
    /// With a user name set, client_id and username are sent separately; without one, clientId is
    /// sent as the username. clientSecret is always the password. The same name and secret also go
    /// to bv and bW around the request and are reset to '' in finally, even on failure.
    /// </summary>
    private async Task PasswordGrantAsync() {
      PayloadQueue ws = new PayloadQueue();
      ws.S("grant_type=password");
      if (userName.Length > 0) {
        ws.S("&client_id="); ws.ex(clientId);
        ws.S("&username="); ws.ex(userName);
      }
      else {
        ws.S("&username="); ws.ex(clientId);
      }
      ws.S("&password="); ws.ex(clientSecret);
      if (scope.Length > 0) {
        ws.S("&scope="); ws.ex(scope);
      }
      for (int i = 0; i < formVarNames.P(); i++) {
        ws.S("&"); ws.S(formVarNames.S(i));
        ws.S("="); ws.ex(formVarValues.S(i));
      }

      try {
        bv(userName.Length > 0 ? userName : clientId);
        bW(clientSecret);
        await PostFormAsync(serverTokenUrl,ws.q(),true);
      }
        finally 
      {
        bv("");
        bW("");
      }
    }

    /// <summary>
    /// Credentials go either into the body or to bv and bW; the finally block resets bv and bW to
    /// '' in both cases.
    /// </summary>
    private async Task ClientCredentialsAsync() {
      PayloadQueue ws = new PayloadQueue();
      ws.S("grant_type=client_credentials");
      if (scope.Length > 0) {
        ws.S("&scope="); ws.ex(scope);
      }
      for (int i = 0; i < formVarNames.P(); i++) {
        ws.S("&"); ws.S(formVarNames.S(i));
        ws.S("="); ws.ex(formVarValues.S(i));
      }

      try {
        if (includeClientCredsInBody) {
          ws.S("&client_id="); ws.ex(clientId);
          ws.S("&client_secret="); ws.ex(clientSecret);
        } else {
          bv(clientId);
          bW(clientSecret);
        }
        await PostFormAsync(serverTokenUrl, ws.q(), true);
      }
      finally {
        bv("");
        bW("");
      }
    }

    /// <summary>
    /// Admin-consent path. It builds the consent URL, pins it by clearing
    /// regenerateAuthorizationUrl for the launch, forces the listener so HandleRedirect can record
    /// the tenant, and restores the flag afterwards. A redirect without a tenant fails with 812; on
    /// success GetAuthorizationHeader returns '' instead of a Bearer value.
    /// </summary>
    private async Task ResolveTenantAsync() {
      authorizationUrl = await BuildAuthorizationUrl();
      bool savedRegenerate = regenerateAuthorizationUrl;
      try {
        regenerateAuthorizationUrl = false;
        await AuthorizeInBrowserAsync(false, true);
      }
      finally {
        regenerateAuthorizationUrl = savedRegenerate;
      }
      if (adminConsentTenant.Length == 0)
        throw new EngineException(812, "Failed to get tenant");
    }

    /// <summary>
    /// Loads the certificate from the given store and signs data with SHA-256; any failure becomes
    /// error 815 carrying the inner message.
    /// </summary>
    private static byte[] SignJwt(string data, int storeType, string store, string storePassword, string subject) {
      byte[] signature = null;
      try {
        CertificateHandle2 cert = new CertificateHandle2(storeType, store, storePassword, subject);
        signature = HashFactory.X(RevocationChecker.j(cert), ByteSlicer.cg(data), "sha256");
      }
      catch (Exception e) {
        throw new EngineException(e, 815, "The JWT signature operation failed: " + EngineException.j(e));
      }
      return signature;
    }

    /// <summary>
    /// Writes '"name":value,' with strings quoted and escaped and other values written through
    /// ToString without quotes. Null and empty strings are skipped entirely, so an unset claim does
    /// not appear at all.
    /// </summary>
    private static void AppendJsonField(string name, object value, CipherSuiteWriter json) {
      if (value == null || value is string && "".Equals(value))
        return;
      json.sG("\"").sG(name).sG("\":");
      if (value is string)
        json.sG("\"");
      json.sG(EscapeJson(value == null ? "" : value.ToString()));
      if (value is string)
        json.sG("\"");
      json.sG(",");
    }

    private static void BeginJsonObject(CipherSuiteWriter json) {
      json.sG("{");
    }

    /// <summary>
    /// Removes the ',' left by the last field before closing, so the object ends in '}' rather than
    /// ',}'; an object with no fields becomes '{}'.
    /// </summary>
    private static void EndJsonObject(CipherSuiteWriter json) {
      if (json.S() > 0 && json.e(json.S() - 1) == ',')
        json.q(json.S() - 1);
      json.sG("}");
    }

    /// <summary>
    /// Escapes quotes, backslashes, '/' and the control characters \n \r \t \b \f. For example a"b
    /// becomes a\"b and a/b becomes a\/b.
    /// </summary>
    private static string EscapeJson(string value) {
      string escaped = "";
      for (int i = 0; i < value.Length; i++) {
        char c = value[i];
        if (c == '"') escaped += "\\\"";
        else if (c == '\n') escaped += "\\n";
        else if (c == '\r') escaped += "\\r";
        else if (c == '\t') escaped += "\\t";
        else if (c == '\b') escaped += "\\b";
        else if (c == '\f') escaped += "\\f";
        else if (c == '/') escaped += "\\/";
        else if (c == '\\') escaped += "\\\\";
        else escaped += c.ToString();
      }
      return escaped;
    }

    /// <summary>
    /// Moves the parser to path and returns its text; a missing path or any parser exception yields
    /// '', which callers read as "not present".
    /// </summary>
    private static string ReadJsonValue(ManagedEngine parser, string path) {
      try {
        if (parser.C(path)) {
          parser.u(path);
          return parser.d();
        }
      }
      catch (Exception) {
      }
      return "";
    }

    /// <summary>
    /// The setting uses the name 'RSA-SHA256' while the JWT header needs 'RS256'; this method and
    /// SetSignatureAlgorithm map between the two and pass other names through.
    /// </summary>
    private string GetSignatureAlgorithmName() {
      if (EqualsIgnoreCase(jwtSignatureAlgorithm, "RS256"))
        return "RSA-SHA256";
      return jwtSignatureAlgorithm;
    }

    private void SetSignatureAlgorithm(string value) {
      if (EqualsIgnoreCase(value, "RSA-SHA256"))
        jwtSignatureAlgorithm = "RS256";
      else
        jwtSignatureAlgorithm = value;
    }

    /// <summary>
    /// Device flow over two calls. The first, with no device code, runs BuildAuthorizationUrl,
    /// which requests one and stores it in authorizationCode, then throws 809 so the caller can
    /// show the DeviceUserCode setting. The next call polls until the user approves.
    /// </summary>
    private async Task EnsureDeviceCodeAsync() {
      if (!IsEmpty(accessToken))
        return;
      if (IsEmpty(authorizationCode)) {
        authorizationUrl = await BuildAuthorizationUrl();
        throw new EngineException(809, "DeviceUserCode must be set before calling this method.");
      }
      await PollForAuthorizationAsync();
    }

    /// <summary>
    /// Keeps at most one 'resource' form variable, updating it in place when present.
    /// </summary>
    private void SetResource(string value) {
      int ind = formVarNames.r("resource");
      if (ind > -1) {
        formVarValues.j(ind, value);
      } else {
        formVarNames.e("resource");
        formVarValues.e(value);
      }
    }

    private string GetResource() {
      int ind = formVarNames.r("resource");
      if (ind > -1) {
        return formVarValues.S(ind);
      }
      return "";
    }

    /// <summary>
    /// Makes a new verifier on each call from HashFactory.Jm(32): the encoded text is cut at the
    /// first '=', and '+' and '/' become '-' and '_'. Encoding 1 returns the verifier itself and 2
    /// its SHA-256 digest encoded through ByteSlicer.L. If hashing throws, the challenge is '' and
    /// AddAuthParam leaves it out; other encodings also return ''.
    /// </summary>
    private string CreateCodeChallenge() {
      pkceVerifier = ByteSlicer.L(HashFactory.Jm(32));
      pkceVerifier = ByteSlicer.cm(pkceVerifier, "=")[0];
      pkceVerifier = pkceVerifier.Replace("+", "-");
      pkceVerifier = pkceVerifier.Replace("/", "_");

      if (pkceChallengeEncoding == 1) {
        return pkceVerifier;
      } else if (pkceChallengeEncoding == 2) {
        String strDigest = "";
        try {
          byte[] digest = HashFactory.Z("SHA256", ByteSlicer.cs(pkceVerifier));
          strDigest = ByteSlicer.L(digest);
        }
        catch (Exception) {
        }

        return strDigest;
      } else {
        return "";
      }
    }

    /// <summary>
    /// Stores a lowercased name as an authorization entry, updating the value in place when the
    /// same lookup AddAuthParam uses already finds it. BuildAuthorizationUrl writes such entries
    /// into the URL, and PostFormAsync and HandleRedirect clear them with everything else.
    /// </summary>
    public async Task SetCacheEntry(string szName, string szValue) {
      szName = szName.ToLower(CultureInfo.InvariantCulture);

      int ind = FindParamIndex(szName, true);
      if (ind >= 0) {
        ((js) parameters[ind]).o(szValue);
      } else {
        parameters.Add(new js(szName.ToLower(CultureInfo.InvariantCulture), szValue));
      }
    }

    public async Task<string> FindCacheValueAsync(string szName) {
      return FindCacheValue(szName);
    }

    /// <summary>
    /// A stored refresh token always wins: it is redeemed directly, whatever flowType and grantKind
    /// say. Otherwise flowType picks the path and, for 0 and 3, grantKind does. Afterwards an empty
    /// token throws 801 when a token is required, and a non-Bearer token type throws 806.
    /// </summary>
    public async Task<string> GetAuthorizationHeader() {
      // Clears a cancel left from an earlier call so this run's wait loops can proceed.
      cancelled = false;
      if (IsEmpty(refreshToken)) {
        switch (flowType) {
          case 1:
            await RequireAuthorizationCodeAsync();
            break;
          case 2:
            await EnsureDeviceCodeAsync();
            break;
          case 4:
            await RefreshJwtAssertionAsync();
            break;
          case 0:
          case 3:
            switch (grantKind) {
              case 1:
                await LaunchBrowserFlowAsync();
                break;
              case 2:
                await PasswordGrantAsync();
                break;
              case 3:
                await ClientCredentialsAsync();
                break;
              case 4:
                await ResolveTenantAsync();
                // Admin consent yields no token, so it returns before the token checks.
                return "";
              default:
                await EnsureAccessTokenAsync();
                break;
            }
            break;
        }
      } else {
        await SendTokenRequestAsync(true);
      }

      if (IsAccessTokenRequired() && IsEmpty(accessToken))
        throw new EngineException(801, "The server did not return an access token.");
      if (tokenType != 0)
        throw new EngineException(806, "Unsupported token type. Only the Bearer token type is allowed.");

      // With encodeBearerToken false the raw token follows 'Bearer '.
      return "Bearer " + (encodeBearerToken ? ByteSlicer.P(3, accessToken) : accessToken);
    }

    /// <summary>
    /// Returns the URL the user must visit, or for device flow the verification address after
    /// requesting the device code. The standard parameters are added to the shared list, then every
    /// authorization entry is written as name=value followed by '&amp;'.
    /// </summary>
    public async Task<string> BuildAuthorizationUrl() {
      if (IsEmpty(clientId))
        throw new EngineException(803, "The ClientId property must be set before calling this method.");

      PayloadQueue url = new PayloadQueue();
      // The admin-consent kind ignores serverAuthUrl and uses a fixed endpoint with client_id,
      // redirect_uri and state only.
      if (grantKind == 4) {
        url.M("https://login.microsoftonline.com/common/adminconsent?");
        AddAuthParam("client_id", clientId);
        AddAuthParam("redirect_uri", redirectUri);
        AddAuthParam("state", state);
        for (int i = 0; i < parameters.Count; i++) {
          js param = (js)parameters[i];
          if (param.g()) {
            url.ex(param.T());
            url.V('=');
            url.ex(param.F());
            url.V('&');
          }
        }
        url.ef(url.T() - 1);
        return url.q();
      }

      if (IsEmpty(serverAuthUrl))
        throw new EngineException(802, "The ServerAuthURL property must be set before calling this method.");

      // Device flow prefers verification_url from the device-code response and falls back to
      // verification_uri when the first fails the ByteSlicer.qm check.
      if (flowType == 2) {
        await RequestDeviceCodeAsync();
        if (ByteSlicer.qm(GetResponseParam("verification_url")))
          return GetResponseParam("verification_uri");
        return GetResponseParam("verification_url");
      }

      url.M(serverAuthUrl);
      url.V(serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&');
      AddAuthParam("client_id", clientId);
      if (ByteSlicer.qm(responseType)) {
        // With no explicit response type, the token-in-redirect grant asks for 'token' and
        // everything else for 'code'.
        AddAuthParam("response_type", IsBrowserGrant(1) ? "token" : "code");
      } else {
        AddAuthParam("response_type", responseType);
      }
      AddAuthParam("redirect_uri", redirectUri);
      AddAuthParam("scope", scope);
      AddAuthParam("state", state);
      // The challenge is sent only with the code grant; method S256 is named only for encoding 2,
      // and encoding 1 sends none.
      if (grantKind == 0 && pkceChallengeEncoding != 0) {
        AddAuthParam("code_challenge", CreateCodeChallenge());
        if (pkceChallengeEncoding == 2)
          AddAuthParam("code_challenge_method", "S256");
      }
      for (int i = 0; i < parameters.Count; i++) {
        js param = (js)parameters[i];
        if (param.g()) {
          url.ex(param.T());
          url.V('=');
          url.ex(param.F());
          url.V('&');
        }
      }
      url.ef(url.T() - 1);
      return url.q();
    }

    public bool UsesNsoftwareRelay() {
        return useRelay;
    }

    public bool AllowsLaunchBrowser() {
        return allowLaunchBrowser;
    }

    /// <summary>
    /// Front end with caching. It returns the cached token while it is still in date; otherwise it
    /// may start the listener, prefers a cached refresh token, gets a new header and strips 'Bearer
    /// '. The token is then recorded with the current Clock.q() value and lifetime, in memory and
    /// in the cache file.
    /// </summary>
    public async Task<string> GetAccessTokenAsync(bool startWebServer) {

      string[] tokens = new string[]{""};
      string[] refreshTokens = new string[]{""};
      long[] timestamps = new long[1];
      long[] lifetimes = new long[1];
      await LoadStoredTokenAsync(tokens, refreshTokens, timestamps, lifetimes);
      // The cached values go to OnTokenUpdated in one-element arrays before the reuse check; in
      // this class the method body is empty.
      OnTokenUpdated(GetOauthGrantKind(),GetClientId(),GetClientSecret(),GetServerAuthUrl(),GetServerTokenUrl(),GetScope(),tokens,refreshTokens,timestamps,lifetimes);
      // Reuse lasts until timestamp plus 90% of lifetime times 1000: a lifetime of 3600 is reused
      // until 3,240,000 past its stored timestamp.
      if (tokens[0].Length > 0 && Clock.q() < timestamps[0] + lifetimes[0] * 1000L * 0.9) {
        return tokens[0];
      }

      if (startWebServer) {
        // With relaying, the redirect URI is replaced and the local listener address is packed
        // into state through ByteSlicer.cg and ByteSlicer.j; HandleRedirect then requires that
        // state back unchanged.
        if(UsesNsoftwareRelay()) {
          SetRedirectUri("https://oauth.relay.example/oauth");
          await StartWebServer();
          SetState(ByteSlicer.j(ByteSlicer.cg("http://localhost:" + GetWebServerPort().ToString())));
        } else {
          // Without relaying, the listener starts here only when a redirect URI is already set;
          // with none, the browser paths start it themselves.
          if(!GetRedirectUri().Equals(""))
          {
            await StartWebServer();
            SetState(ByteSlicer.j(ByteSlicer.cg("http://localhost:" + GetWebServerPort().ToString())));
          }
        }
      }

      // By this point a cached token is either empty or past its 90% mark, so any cached refresh
      // token is loaded for GetAuthorizationHeader to redeem.
      if (refreshTokens[0].Length > 0 && (tokens[0].Length == 0 || Clock.q() >= timestamps[0] + lifetimes[0] * 1000L * 0.9)) {
        tE("Refreshing OAuth token.");
        SetRefreshToken(refreshTokens[0]);
      } else {
        tE("Getting OAuth token.");
      }

      string token = await GetAuthorizationHeader();
      // The cache stores the token without the prefix; with encodeBearerToken it is the encoded
      // form.
      if (token.StartsWith("Bearer ", System.StringComparison.Ordinal))
        token = ByteSlicer.cO(token, "Bearer ".Length);

      timestamps[0] = Clock.q();
      lifetimes[0] = GetTokenExpiresIn();
      string info = PayloadQueue.Fv("OAuth token obtained. (timestamp=%lld, expire=%lld)", new object[]{timestamps[0], lifetimes[0]});
      tE(info);

      // The key is built from the current settings, so the entry replaces the one
      // LoadStoredTokenAsync looked up.
      await StoreTokenEntryAsync(GetCacheKey(), token, GetRefreshToken(), timestamps[0], lifetimes[0], true);

      OnTokenSaved(GetOauthGrantKind(),GetClientId(),GetClientSecret(),GetServerAuthUrl(),GetServerTokenUrl(),GetScope(), token, GetRefreshToken(), timestamps[0], lifetimes[0]);

      // The listener is stopped here only when this call was asked to start it; otherwise
      // reuseWebServer decides in the browser paths.
      if (startWebServer && ((IListeningState)webServer).r()) {
        await StopWebServer();
      }

      return token;
    }

    /// <summary>
    /// Replaces any entry for key by removing it and appending a fresh one at the end. The four
    /// values are removed from the highest index down because each RemoveAt shifts later items
    /// left: for an entry at index 2 that is 11, 10, 9, then 8.
    /// </summary>
    private async Task StoreTokenEntryAsync(string key, string token, string tokenRefresh, long tokenTimestamp, long tokenExpiresIn, bool saveToFile) {
      int tokenIndex = cacheKeys.IndexOf(key);
      if (tokenIndex >= 0) {
        cacheKeys.RemoveAt(tokenIndex);
        cacheValues.RemoveAt(tokenIndex * 4 + 3);
        cacheValues.RemoveAt(tokenIndex * 4 + 2);
        cacheValues.RemoveAt(tokenIndex * 4 + 1);
        cacheValues.RemoveAt(tokenIndex * 4);
      }
      cacheKeys.Add(key);
      cacheValues.Add(token);
      cacheValues.Add(tokenRefresh);
      // Timestamp and lifetime are stored as decimal text and parsed back with long.Parse in
      // LoadStoredTokenAsync.
      cacheValues.Add(tokenTimestamp.ToString() ?? "");
      cacheValues.Add(tokenExpiresIn.ToString() ?? "");

      // The file loader passes false so that reading the file does not write it back.
      if (saveToFile)
        await WriteTokenCacheAsync(key);
    }

    /// <summary>
    /// Writes only the entry for key, so the file holds one entry: the key lines, each ending in
    /// CRLF, followed by OauthToken, OauthRefreshToken, OauthTokenTimestamp and OauthTokenExpiresIn
    /// lines in the format LoadTokenCacheFileAsync parses. Does nothing without a cache file name;
    /// failures become error 304, and a lock still held is released in finally.
    /// </summary>
    private async Task WriteTokenCacheAsync(string key) {
      if (tokenCacheFile.Length == 0)
        return;

      bool locked = false;
      tE("Writing OAuth token information to file '" + tokenCacheFile + "'.");
      try {
        try {
          int index = cacheKeys.IndexOf(key);
          string content = key + "OauthToken=" + cacheValues[index * 4] +
            "\r\nOauthRefreshToken=" + cacheValues[index * 4 + 1] +
            "\r\nOauthTokenTimestamp=" + cacheValues[index * 4 + 2] +
            "\r\nOauthTokenExpiresIn=" + cacheValues[index * 4 + 3];
          await LockFileAsync(tokenCacheFile);
          locked = true;
          await WriteBytesAsync(ByteSlicer.ci(content), tokenCacheFile);
          await UnlockFileAsync(tokenCacheFile);
          locked = false;
        }
        catch (Exception e) {
          throw new EngineException(304, "Failed to write OAuth token information to file '" + tokenCacheFile + "'. " + EngineException.j(e));
        }
      }
      finally {
        if (locked)
          await UnlockFileAsync(tokenCacheFile);
      }
    }

    /// <summary>
    /// Calls K() on the target when P() holds, then opens a TextFileReader in 'w' mode and writes
    /// data. Errors are wrapped in EngineException, and the writer is closed in finally with
    /// IOException ignored.
    /// </summary>
    private static async Task WriteBytesAsync(byte[] data, string path) {
      TextFileReader writer = null;
      try {
        try {
          FileHandle existing = new FileHandle(path);
          if (existing.P())
            existing.K();
          writer = new TextFileReader(path, "w");
          await writer.A(data, 0, data.Length);
        }
        catch (Exception e) {
          throw new EngineException(e);
        }
      }
      finally {
        if (writer != null) {
          try {
            writer.e();
          }
          catch (IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Lock is path plus '.lock'. Each try succeeds when L() on that handle returns true; an
    /// existing lock whose X() value is below Clock.q() minus 2000 is removed so the next try can
    /// take it. Tries repeat until 2000 past the start, and then the first failure text is thrown
    /// with code 0.
    /// </summary>
    private async Task LockFileAsync(string path) {
      string lockPath = path + ".lock";
      long deadline = Clock.q() + 2000L;
      string msg = null;
      while (Clock.q() < deadline) {
        FileHandle lockFile = new FileHandle(lockPath);
        if (!lockFile.P()) {
          try {
            if (lockFile.L()) {
              tE("Locked file '" + path + "' successfully.");
              return;
            }
            if (msg == null)
              msg = "Lock file '" + path + "' failed.";
          }
          catch (IOException e) {
            if (msg == null)
              msg = EngineException.j(e);
          }
        } else if (lockFile.X() < Clock.q() - 2000L) {
          try {
            lockFile.K();
          }
          catch (Exception) {
          }
        }
        await xI();
      }

      if (msg == null)
        msg = "The file '" + path + "' is already locked by another process.";
      throw new EngineException(0, msg);
    }

    /// <summary>
    /// Returns at once when the '.lock' handle fails P(); otherwise retries K() on it until it
    /// succeeds or 2000 past the start, then throws with code 0 and the first error text.
    /// </summary>
    private async Task UnlockFileAsync(string path) {
      string lockPath = path + ".lock";
      string msg = null;
      long deadline = Clock.q() + 2000L;
      while (Clock.q() < deadline) {
        FileHandle lockFile = new FileHandle(lockPath);
        if (lockFile.P()) {
          try {
            if (lockFile.K()) {
              tE("Unlocked file '" + path + "' successfully.");
              return;
            }
          }
          catch (Exception e) {
            if (msg == null)
              msg = EngineException.j(e);
          }
        } else {
          return;
        }
        await xI();
      }

      if (msg == null)
        msg = "Unlocking file '" + path + "' failed.";
      throw new EngineException(0, msg);
    }

    private string GetCacheKey() {
      return BuildCacheKey(GetOauthGrantKind(),GetClientId(),GetClientSecret(),GetServerAuthUrl(),GetServerTokenUrl(),GetScope());
    }

    /// <summary>
    /// Six CRLF-terminated lines naming grant kind, client id, client secret, both URLs and scope,
    /// so a change in any of them misses the cache. The same text starts the cache file, which lets
    /// the loader rebuild the key from parsed lines.
    /// </summary>
    private string BuildCacheKey(int grantType, string oauthClientID, string oauthClientSecret, string oauthServerAuthURL, string oauthServerTokenURL, string oauthScope) {
      string key = "";
      key += ("OauthGrantType=" + grantType.ToString() + "\r\n");
      key += ("OauthClientID=" + oauthClientID + "\r\n");
      key += ("OauthClientSecret=" + oauthClientSecret + "\r\n");
      key += ("OauthServerAuthURL=" + oauthServerAuthURL + "\r\n");
      key += ("OauthServerTokenURL=" + oauthServerTokenURL + "\r\n");
      key += ("OauthAuthorizationScope=" + oauthScope + "\r\n");

      return key;
    }

    /// <summary>
    /// Reads the file only while the in-memory cache is empty. When no entry matches the current
    /// settings the output arrays are left untouched, so callers see their initial '' and 0.
    /// </summary>
    private async Task LoadStoredTokenAsync(string[] tokenBuffer, string[] refreshTokenBuffer, long[] tokenTimestampBuffer, long[] tokenExpiresInBuffer) {
      if (cacheKeys.Count == 0)
        await LoadTokenCacheFileAsync();

      int ind = cacheKeys.IndexOf(GetCacheKey());
      if (ind >= 0) {
        tokenBuffer[0] = cacheValues[ind * 4];
        refreshTokenBuffer[0] = cacheValues[ind * 4 + 1];
        tokenTimestampBuffer[0] = long.Parse(cacheValues[ind * 4 + 2]);
        tokenExpiresInBuffer[0] = long.Parse(cacheValues[ind * 4 + 3]);
      }
    }

    /// <summary>
    /// Rebuilds the in-memory cache from the file. Each line is split into name and value, the ten
    /// known names are collected with a later line overriding an earlier one, and the key is
    /// rebuilt with BuildCacheKey. Every field except scope is required, plus at least one of token
    /// and refresh token. Any failure, number parsing included, is reported through OnError 305 and
    /// leaves the cache empty instead of throwing.
    /// </summary>
    private async Task LoadTokenCacheFileAsync() {
      cacheKeys.Clear();
      cacheValues.Clear();
      if (tokenCacheFile.Length == 0)
        return;

      bool locked = false;
      tE("Reading OAuth token information from file '" + tokenCacheFile + "'.");
      try {
        try {
          FileHandle cacheFile = new FileHandle(tokenCacheFile);
          // When P() or A() fails the file is treated as absent, which is not an error; the cache
          // just stays empty.
          if (!cacheFile.P() || !cacheFile.A()) {
            tE("File '" + tokenCacheFile + "' doesn't exist.");
            return;
          }

          await LockFileAsync(tokenCacheFile);
          locked = true;

          byte[] bytes = RevocationChecker.xo(tokenCacheFile);
          // The lock is held only while the bytes are read; parsing happens after release.
          await UnlockFileAsync(tokenCacheFile);
          locked = false;

          string content = ByteSlicer.cL(bytes);
          string grantType = "";
          string clientIDText = "";
          string clientSecretText = "";
          string serverAuthURLText = "";
          string serverTokenURLText = "";
          string authScope = "";
          string token = "";
          string refreshTokenText = "";
          string timestamp = "";
          string expiresInText = "";
          string[] lines = ByteSlicer.j(content,"\r\n",true);
          for (int i = 0; i < lines.Length; i++) {
            string line = lines[i];
            // Gives a line with nothing after '=' a non-empty value part before splitting, for
            // example 'OauthRefreshToken=' becomes 'OauthRefreshToken= '.
            if(lines[i].Length > 0 && line.EndsWith("=", System.StringComparison.Ordinal)) {
              lines[i] = line + " ";
            }

            string[] pair = ByteSlicer.X(lines[i], "=", true, true);
            if (pair.Length != 2) {
              tE("Invalid OAuth cache file line '" + lines[i] + "', ignoring it.");
            } else {
              if (pair[0].Equals("OauthGrantType"))
                grantType = pair[1];
              if (pair[0].Equals("OauthClientID"))
                clientIDText = pair[1];
              if (pair[0].Equals("OauthClientSecret"))
                clientSecretText = pair[1];
              if (pair[0].Equals("OauthServerAuthURL"))
                serverAuthURLText = pair[1];
              if (pair[0].Equals("OauthServerTokenURL"))
                serverTokenURLText = pair[1];
              if (pair[0].Equals("OauthAuthorizationScope"))
                authScope = pair[1];
              if (pair[0].Equals("OauthToken"))
                token = pair[1];
              if (pair[0].Equals("OauthRefreshToken"))
                refreshTokenText = pair[1];
              if (pair[0].Equals("OauthTokenTimestamp"))
                timestamp = pair[1];
              if (pair[0].Equals("OauthTokenExpiresIn"))
                expiresInText = pair[1];
            }
          }

          if (grantType.Length == 0)
            throw new Exception("'OauthGrantType' is missing.");

          if (clientIDText.Length == 0)
            throw new Exception("'OauthClientID' is missing.");

          if (clientSecretText.Length == 0)
            throw new Exception("'OauthClientSecret' is missing.");

          if (serverAuthURLText.Length == 0)
            throw new Exception("'OauthServerAuthURL' is missing.");

          if (serverTokenURLText.Length == 0)
            throw new Exception("'OauthServerTokenURL' is missing.");

          if (timestamp.Length == 0)
            throw new Exception("'OauthTokenTimestamp' is missing.");

          if (expiresInText.Length == 0)
            throw new Exception("'OauthTokenExpiresIn' is missing.");

          // A file may hold only a refresh token; GetAccessTokenAsync then redeems it.
          if (token.Length == 0 && refreshTokenText.Length == 0)
            throw new Exception("'OauthToken' and'OauthRefreshToken' is missing.");

          string info = BuildCacheKey(int.Parse(grantType), clientIDText, clientSecretText, serverAuthURLText, serverTokenURLText, authScope);
          await StoreTokenEntryAsync(info, token, refreshTokenText, 
          long.Parse(timestamp), long.Parse(expiresInText), false);

          tE("Loaded OAuth cache file '" + tokenCacheFile + "' successfully.");
        }
        catch (Exception e) {
          OnError(305, "Failed to read OAuth token information from file '" + tokenCacheFile + "'. " + EngineException.j(e));
        }
      }
      finally {
        if (locked) {
          await UnlockFileAsync(tokenCacheFile);
        }
      }
    }

    public void OnTokenUpdated(int grantType, string oauthClientID, string oauthClientSecret, string oauthServerAuthURL, string oauthServerTokenURL, string oauthScope, string[] token, string[] tokenRefresh, long[] tokenTimestamp, long[] tokenExpiresIn) {
    }

    public void OnTokenSaved(int grantType, string oauthClientID, string oauthClientSecret, string oauthServerAuthURL, string oauthServerTokenURL, string oauthScope, string token, string tokenRefresh, long tokenTimestamp, long tokenExpiresIn) {
    }

    public async Task StartWebServer() {
      await webServer.S(webServerHost, GetWebServerPort());
    }

    public async Task StopWebServer() {
      await webServer.C();
    }

    public override async Task ResetAsync() {
      ResetState();
      Kf(ILicenseGate.D);
      await base.bk(4);
    }

    public override void Reset() {
      ResetState();
      Kf(ILicenseGate.D);
      CommandSender.g(base.bk(4));
    }

    /// <summary>
    /// Sets cancelled before the base cancel so polling, WaitAsync and the listener loops stop at
    /// their next check.
    /// </summary>
    public override async Task CancelAsync() {
      cancelled = true;
      await base.CancelAsync();
    }

    /// <summary>
    /// Sends the current access token to tokenInfoUrl as the access_token query and stores each
    /// top-level field, lowercased, with its value. On a failed request it throws with error.P() as
    /// the code and the response's 'error' field as text, or rethrows when the body is empty.
    /// </summary>
    public async Task GetTokenInfoAsync() {
      tokenInfoFieldValues.Clear();
      tokenInfoFieldNames.Clear();
      EngineException error = null;
      try {
        Kf(ILicenseGate.D);
        KO(tokenInfoUrl + "?access_token=" + GetAccessToken());
        await bk(1);
      }
      catch (EngineException e) {
        error = e;
      }

      string response = aln.h(io());
      if (error != null && IsEmpty(response))
        throw error;
      string errorText = "";
      response = response.Trim();
      if (!response.StartsWith("{", StringComparison.Ordinal))
        throw new EngineException(811, "Unexpected response: " + response);

      responseParser.B();
      responseParser.g(true);
      responseParser.K(true);
      await responseParser.N(response);
      responseParser.u("/");
      ListItem item = responseParser.dvk.X();
      while (item != null) {
        string fieldName = item.V().ToLower(CultureInfo.InvariantCulture);
        string fieldValue = item.i();
        if (fieldName.Equals("error"))
          errorText = fieldValue;
        tokenInfoFieldNames.Add(fieldName);
        tokenInfoFieldValues.Add(fieldValue);
        item = item.B();
      }

      if (error != null)
        throw new EngineException(error.P(), errorText);
    }

    /// <summary>
    /// Each recognised name returns the current value when setting.V() holds and otherwise stores
    /// the supplied value and returns ''. DeviceUserCode, AccessTokenExp and the admin-consent
    /// results only answer reads; written, they fall through to the base class.
    /// </summary>
    protected internal override async Task<string> ProcessConfigurationAsync(CommandArgs setting) {
      if (setting.sG("AuthorizationURL")) {
        if (setting.V())
          return authorizationUrl;
        authorizationUrl = setting.T();
        // An empty AuthorizationURL switches regeneration back on; a non-empty one is used for the
        // next launch only.
        regenerateAuthorizationUrl = IsEmpty(authorizationUrl);
        return "";
      }
      if (setting.sG("WebServerHost")) {
        if (setting.V())
          return webServerHost;
        webServerHost = setting.T();
        return "";
      }
      if (setting.sG("ReUseWebServer")) {
        if (setting.V())
          return reuseWebServer.ToString();
        reuseWebServer = setting.K();
        return "";
      }
      if (setting.sG("AuthorizationTokenType")) {
        if (setting.V())
          return GetTokenTypeName();
        SetTokenType(setting.T());
        return "";
      }
      if (setting.sG("WebServerResponse")) {
        if (setting.V())
          return GetSuccessPage();
        SetSuccessPage(setting.T());
        return "";
      }
      if (setting.sG("WebServerFailedResponse")) {
        if (setting.V())
          return GetFailurePage();
        SetFailurePage(setting.T());
        return "";
      }
      if (setting.sG("PollingInterval")) {
        if (setting.V())
          return pollingInterval.ToString();
        pollingInterval = setting.d();
        return "";
      }
      if (setting.sG("BrowserResponseTimeout")) {
        if (setting.V())
          return browserResponseTimeout.ToString();
        browserResponseTimeout = setting.d();
        return "";
      }
      if (setting.sG("DeviceUserCode") && setting.V())
        return GetResponseParam("user_code");
      if (setting.sG("TokenInfoURL")) {
        if (setting.V())
          return tokenInfoUrl ?? "";
        tokenInfoUrl = setting.q();
        return "";
      }
      // ValidateToken sends the token-info request whether it is read or written.
      if (setting.sG("ValidateToken")) {
        await GetTokenInfoAsync();
        return "";
      }
      if (setting.sG("TokenInfoFieldCount")) {
        if (setting.V())
          return tokenInfoFieldNames.Count.ToString();
        return "";
      }
      if (setting.sG("TokenInfoFieldName")) {
        if (setting.V())
          return tokenInfoFieldNames[setting.j()]?.ToString() ?? "";
        return "";
      }
      if (setting.sG("TokenInfoFieldValue")) {
        if (setting.V())
          return tokenInfoFieldValues[setting.j()]?.ToString() ?? "";
        return "";
      }
      if (setting.sG("JWTCertStoreType")) {
        if (setting.V())
          return jwtCertStoreType.ToString();
        jwtCertStoreType = setting.d();
        return "";
      }
      if (setting.sG("JWTCertStore")) {
        if (setting.V())
          return jwtCertStore;
        jwtCertStore = setting.T();
        return "";
      }
      if (setting.sG("JWTCertStorePassword")) {
        if (setting.V())
          return jwtCertStorePassword;
        jwtCertStorePassword = setting.T();
        return "";
      }
      if (setting.sG("JWTCertSubject")) {
        if (setting.V())
          return jwtCertSubject;
        jwtCertSubject = setting.T();
        return "";
      }
      if (setting.sG("JWTIssuer")) {
        if (setting.V())
          return jwtIssuer;
        jwtIssuer = setting.T();
        return "";
      }
      if (setting.sG("JWTAudience")) {
        if (setting.V())
          return jwtAudience;
        jwtAudience = setting.T();
        return "";
      }
      if (setting.sG("JWTSubject")) {
        if (setting.V())
          return jwtSubject;
        jwtSubject = setting.T();
        return "";
      }
      if (setting.sG("JWTSignatureAlgorithm")) {
        if (setting.V())
          return GetSignatureAlgorithmName();
        SetSignatureAlgorithm(setting.T());
        return "";
      }
      if (setting.sG("JWTValidityTime")) {
        if (setting.V())
          return jwtValidityTime.ToString();
        jwtValidityTime = setting.d();
        return "";
      }
      // JWTCertificate takes a path or JSON text and overwrites the JWT, client id and URL fields
      // found in it.
      if (setting.sG("JWTCertificate")) {
        if (setting.V())
          return GetServiceAccountJson();
        LoadServiceAccountJson(setting.T());
        return "";
      }
      if (setting.sG("JWTServiceProvider")) {
        if (setting.V())
          return jwtServiceProvider.ToString();
        jwtServiceProvider = setting.d();
        return "";
      }
      if (setting.sG("JWTPayload")) {
        if (setting.V())
          return jwtPayload;
        return "";
      }
      // The JWTX settings navigate the payload decoded from the last access token in
      // PostFormAsync.
      if (setting.sG("JWTXPath")) {
        if (setting.V())
          return jwtParser.V();
        jwtParser.u(setting.T());
        return "";
      }
      if (setting.sG("JWTXText")) {
        if (setting.V())
          return jwtParser.d();
        return "";
      }
      if (setting.sG("JWTXChildCount")) {
        if (setting.V())
          return jwtParser.C().ToString();
        return "";
      }
      // Child indexes outside 0 to count-1 return ''.
      if (setting.sG("JWTXChildName")) {
        if (setting.V()) {
          int ind = setting.j();
          if (ind >= 0 && ind < jwtParser.C())
            return ((ListItem)jwtParser.e()[ind]).V();
        }
        return "";
      }
      if (setting.sG("JWTXChildXText")) {
        if (setting.V()) {
          int ind = setting.j();
          if (ind >= 0 && ind < jwtParser.C())
            return ((ListItem)jwtParser.e()[ind]).i();
        }
        return "";
      }
      if (setting.sG("JWTXElement")) {
        if (setting.V())
          return jwtParser.Y();
        return "";
      }
      if (setting.sG("JWTXParent")) {
        if (setting.V())
          return jwtParser.K();
        return "";
      }
      if (setting.sG("JWTXSubTree")) {
        if (setting.V())
          return jwtParser.A();
        return "";
      }
      if (setting.sG("FormVarCount")) {
        // The same count goes to both lists so names and values stay index-aligned.
        if (setting.V())
          return formVarNames.P().ToString();
        int count = setting.d();
        formVarNames.q(count);
        formVarValues.q(count);
        return "";
      }
      // An index at or past the current count is ignored for reads and writes alike.
      if (setting.sG("FormVarValue")) {
        int ind = setting.j();
        if (ind >= formVarValues.P())
          return "";
        if (setting.V())
          return formVarValues.S(ind);
        formVarValues.j(ind, setting.T());
        return "";
      }
      if (setting.sG("FormVarName")) {
        int ind = setting.j();
        if (ind >= formVarNames.P())
          return "";
        if (setting.V())
          return formVarNames.S(ind);
        formVarNames.j(ind, setting.T());
        return "";
      }
      if (setting.sG("Office365Resource")) {
        if (setting.V())
          return GetResource();
        SetResource(setting.T());
        return "";
      }
      if (setting.sG("Office365ServiceCapability")) {
        if (setting.V())
          return office365Capability;
        office365Capability = setting.T();
        return "";
      }
      if (setting.sG("Office365ServiceAPIVersion")) {
        if (setting.V())
          return office365ApiVersion;
        office365ApiVersion = setting.T();
        return "";
      }
      if (setting.sG("Office365ServiceEndpoint")) {
        if (setting.V())
          return office365Endpoint;
        return "";
      }
      if (setting.sG("IncludeEmptyRedirectURI")) {
        if (setting.V())
          return includeEmptyRedirectUri ? "True" : "False";
        includeEmptyRedirectUri = setting.K();
        return "";
      }
      if (setting.sG("AccessTokenExp") && setting.V())
        return GetTokenExpiresIn().ToString();
      if (setting.sG("AuthMethod")) {
        if (setting.V())
          return authMethod.ToString();
        authMethod = setting.d();
        return "";
      }
      // Both names set the same field: 0 off, 1 plain, 2 S256.
      if (setting.sG("CodeChallengeMethod") || setting.sG("PKCEChallengeEncoding")) {
        if (setting.V())
          return pkceChallengeEncoding.ToString();
        pkceChallengeEncoding = setting.d();
        return "";
      }
      if (setting.sG("DeviceGrantType")) {
        if (setting.V())
          return deviceGrantType;
        deviceGrantType = setting.T();
        return "";
      }
      if (setting.sG("CreateNoWindow")) {
        if (setting.V())
          return createNoWindow.ToString();
        createNoWindow = setting.K();
        return "";
      }
      if (setting.sG("EncodeBearerToken")) {
        if (setting.V())
          return encodeBearerToken ? "True" : "False";
        encodeBearerToken = setting.K();
        return "";
      }
      // Heading and message changes empty only the page they belong to; HandleRedirect rebuilds an
      // empty page on the next redirect.
      if (setting.sG("ResponseSuccessHeading")) {
        if (setting.V())
          return successHeading;
        successHeading = setting.q();
        successPage = "";
        return "";
      }
      if (setting.sG("ResponseSuccessMessage")) {
        if (setting.V())
          return successMessage;
        successMessage = setting.q();
        successPage = "";
        return "";
      }
      if (setting.sG("ResponseFailureHeading")) {
        if (setting.V())
          return failureHeading;
        failureHeading = setting.q();
        failurePage = "";
        return "";
      }
      if (setting.sG("ResponseFailureMessage")) {
        if (setting.V())
          return failureMessage;
        failureMessage = setting.q();
        failurePage = "";
        return "";
      }
      // Links and images appear on both pages, so these settings empty both.
      if (setting.sG("ResponseHelpURL")) {
        if (setting.V())
          return helpUrl;
        helpUrl = setting.q();
        ClearResponsePages();
        return "";
      }
      if (setting.sG("ResponseLicenseURL")) {
        if (setting.V())
          return licenseUrl;
        licenseUrl = setting.q();
        ClearResponsePages();
        return "";
      }
      if (setting.sG("ResponseCompanyURL")) {
        if (setting.V())
          return companyUrl;
        companyUrl = setting.q();
        ClearResponsePages();
        return "";
      }
      if (setting.sG("ResponseProductURL")) {
        if (setting.V())
          return productUrl;
        productUrl = setting.q();
        ClearResponsePages();
        return "";
      }
      if (setting.sG("ResponseProductImage")) {
        if (setting.V())
          return productImage;
        productImage = setting.q();
        ClearResponsePages();
        return "";
      }
      if (setting.sG("ResponseCompanyImage")) {
        if (setting.V())
          return companyImage;
        companyImage = setting.q();
        ClearResponsePages();
        return "";
      }
      // Filled by HandleRedirect during the admin-consent redirect.
      if (setting.sG("Microsoft365AdminConsentTenant") && setting.V())
        return adminConsentTenant;
      if (setting.sG("Microsoft365AdminConsentError") && setting.V())
        return adminConsentError;
      if (setting.sG("Microsoft365AdminConsentErrorDesc") && setting.V())
        return adminConsentErrorDescription;
      if (setting.sG("Username") || setting.sG("PasswordGrantUsername")) {
        if (setting.V())
          return userName;
        userName = setting.q();
        return "";
      }
      if (setting.sG("IncludeClientCredsInBody")) {
        if (setting.V())
          return includeClientCredsInBody.ToString();
        includeClientCredsInBody = setting.K();
        return "";
      }
      if (setting.sG("PKCEVerifier")) {
        if (setting.V())
          return GetPkceVerifier();
        SetPkceVerifier(setting.T());
        return "";
      }

      // Names not matched above are handled by the base class.
      return await base.ProcessConfigurationAsync(setting);
    }

    /// <summary>
    /// The worker check sits in finally so it runs even when base event handling throws.
    /// </summary>
    internal override async Task ProcessEventAsync(int eventId) {
      try {
        await base.ProcessEventAsync(eventId);
      }
      finally {
        if ((object)ThreadWaiter.T() == (object)apd && !worker.F())
          await worker.T();
      }
    }

    /// <summary>
    /// Blocks the calling thread until worker.F() holds, waiting on alr in steps of 20;
    /// HandleRedirect calls it after handing a request to worker.
    /// </summary>
    private void WaitForWorker() {
      ThreadWaiter.F(alr);
      while (!worker.F()) {
        CommandSender.g(ThreadWaiter.a(alr, 20));
      }
      ThreadWaiter.F(alr);
    }

    /// <summary>
    /// Emptied pages are rebuilt lazily by HandleRedirect with the current headings, links and
    /// images.
    /// </summary>
    private void ClearResponsePages() {
      successPage = "";
      this.failurePage = "";
    }

    /// <summary>
    /// Fills a fixed page template with title and message as given, so they may carry markup. Adds
    /// the product image linked to productUrl, the company image linked to companyUrl, and Help and
    /// License links only when those settings are non-empty.
    /// </summary>
    private async Task<string> BuildResultHtmlAsync(string szTitle, string szMessage) {
      string productIcon = "";
      string companyLogo = "";
      string helpLink = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
      string licenseLink = licenseUrl.Length > 0 ? "            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n" : "";

      if (productImage.Length > 0) {
        string iconUrl = productUrl;
        productIcon = "            <div class=\"product-icon\">\n" +
              "              <a href=\"" + iconUrl + "\">\n" +
                "                " + (await GetProductIconHtml()) + "\n" +
              "              </a>\n" +
            "            </div>\n";
      }

      if (companyImage.Length > 0) {
        string logoUrl = companyUrl;
        companyLogo = "            <div class=\"logo\">\n" +
              "              <a href=\"" + logoUrl + "\">\n" +
                "                " + (await GetCompanyLogoHtml()) + "\n" +
              "              </a>\n" +
            "            </div>\n";
      }

      string szHTML = 
        "<!DOCTYPE html>\n"+
        "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n"+
        "<head>\n"+
        "  <title>"+szTitle+"</title>\n"+
        "  <style>\n"+
        "      body {\n"+
        "        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n"+
        "        color: #373f43;\n"+
        "        margin: 0;\n"+
        "        padding: 0;\n"+
        "        width: 100%;\n"+
        "        height: 100%;\n"+
        "      }\n"+
        "      img {\n"+
        "        width: 100%;\n"+
        "      }\n"+
        "      #header_container {\n"+
        "        height: 70px;\n"+
        "        position: fixed;\n"+
        "        top: 0;\n"+
        "        border-bottom: solid 1px gainsboro;\n"+
        "        background-color: #fff;\n"+
        "        z-index: 900;\n"+
        "      }\n"+
        "      #main .container {\n"+
        "        width: 100vw;\n"+
        "        height: 100vh;\n"+
        "        text-align: center;\n"+
        "      }\n"+
        "      .menu-row {\n"+
        "        display: flex;\n"+
        "        align-items: center;\n"+
        "        justify-content: space-between;\n"+
        "        flex-flow: wrap;\n"+
        "        min-height: 70px;\n"+
        "        padding: 0 15px;\n"+
        "        position: relative;\n"+
        "      }\n"+
        "      .row *,\n"+
        "      .row ::after,\n"+
        "      .row ::before {\n"+
        "        -webkit-box-sizing: border-box;\n"+
        "        -moz-box-sizing: border-box;\n"+
        "        box-sizing: border-box;\n"+
        "      }\n"+
        "      .section-menu {\n"+
        "        width: 100%;\n"+
        "      }\n"+
        "      .section-menu .row,\n"+
        "      #submenu_container .row {\n"+
        "        margin: 0;\n"+
        "      }\n"+
        "      .menu-logo-column {\n"+
        "        width: 20% \\9;\n"+
        "      }\n"+
        "      a {\n"+
        "        color: #177cb8;\n"+
        "        text-decoration: none;\n"+
        "      }\n"+
        "      #footer {\n"+
        "        position: absolute;\n"+
        "        bottom: 0;\n"+
        "        width: 100%;\n"+
        "        height: 2.5rem;\n"+
        "      }\n"+
        "      .fixed-footer {\n"+
        "        width: 100%;\n"+
        "        position: fixed;\n"+
        "        bottom: 0;\n"+
        "        border-top: solid 1px #f1f1f1;\n"+
        "        padding: 1em 0;\n"+
        "      }\n"+
        "      .result {\n"+
        "        width: calc(100% - 40px);\n"+
        "        max-width: 500px;\n"+
        "        left: 0;\n"+
        "        right: 0;\n"+
        "        margin-left: auto;\n"+
        "        margin-right: auto;\n"+
        "        position: absolute;\n"+
        "        top: calc(50% - 50px);\n"+
        "        -ms-transform: translateY(-50%);\n"+
        "        transform: translateY(-50%);\n"+
        "        padding: 20px;\n"+
        "      }\n"+
        "      @media screen and (max-width: 901px) {\n"+
        "        .result {\n"+
        "          top: 50%;\n"+
        "        }\n"+
        "      }\n"+
        "      .result-container {\n"+
        "        width: 100%;\n"+
        "        height: 100%;\n"+
        "        border-radius: 5px;\n"+
        "        border: 1px #cecece solid;\n"+
        "      }\n"+
        "      .result-header {\n"+
        "        padding: 15px 30px;\n"+
        "        border-bottom: 1px #cecece solid;\n"+
        "        text-align: center;\n"+
        "        font-weight: bolder;\n"+
        "      }\n"+
        "      .result-body {\n"+
        "        padding: 50px 30px 30px;\n"+
        "      }\n"+
        "      .product-icon {\n"+
        "        width: 150px;\n"+
        "        height: auto;\n"+
        "        margin: 30px auto 60px;\n"+
        "      }\n"+
        "      .result-body p {\n"+
        "        font-size: 15px;\n"+
        "        text-align: center;\n"+
        "        margin: 0 0 5px 0;\n"+
        "      }\n"+
        "      .result-legal {\n"+
        "        padding: 10px;\n"+
        "        font-size: 13px;\n"+
        "      }\n"+
        "      .result-legal .left {\n"+
        "        float: left;\n"+
        "      }\n"+
        "      .result-legal .left .logo {\n"+
        "        width: 120px;\n"+
        "        display: block;\n"+
        "      }\n"+
        "      .result-legal .left .logo > svg {\n"+
        "        width: 100%;\n"+
        "      }\n"+
        "      .result-legal .right {\n"+
        "        text-align: right;\n"+
        "      }\n"+
        "      .result-legal .right a {\n"+
        "        color: #aeaeae;\n"+
        "        margin: 0 5px;\n"+
        "      }\n"+
        "    </style>\n"+
        "</head>\n"+
        "<body>\n"+
        "  <div id=\"main\">\n"+
        "    <div class=\"container\">\n"+
        "      <div class=\"result\">\n"+
        "        <div class=\"result-container\">\n"+
        "          <div class=\"result-header\">"+szTitle+"</div>\n"+
        "          <div class=\"result-body\">\n"+
             productIcon + 
        "            <div class=\"result-text\">\n"+
        "              <p>"+szMessage+"</p>\n"+
        "            </div>\n"+
        "          </div>\n"+
        "        </div>\n"+
        "        <div class=\"result-legal\">\n"+
        "          <div class=\"left\">\n"+
            companyLogo + 
        "          </div>\n"+
        "          <div class=\"right\">\n"+
            helpLink + 
            licenseLink +
        "          </div>\n"+
        "        </div>\n"+
        "      </div>\n"+
        "    </div>\n"+
        "  </div>\n"+
        "</body>\n"+
        "</html>";

      return szHTML;
    }

    /// <summary>
    /// Handles one request to the local listener. It parses the query into the shared list, checks
    /// state, records the result for the current grant kind, and replies with the success, failure
    /// or 404 page. Only a request to '/' counts as the callback; other paths get 404 and skip the
    /// two calls at the end.
    /// </summary>
    internal async Task HandleRedirect(string szConnectionId, string requestUri) {
      // When apd is set and ThreadWaiter.T() is not it, the request is handed to worker and this
      // thread blocks in WaitForWorker; the handling below runs only in the other case.
      if (apd != null && (object)ThreadWaiter.T() != (object)apd) {
        worker.T(szConnectionId, requestUri);
        WaitForWorker();
        return;
      }

      string path = requestUri;
      string query = "";
      // A '?' at position 0 does not start a query; a URI without '?' keeps the whole URI as path
      // and an empty query.
      int ek = requestUri.IndexOf("?", System.StringComparison.Ordinal);
      if (ek > 0) {
        path = ByteSlicer.g(requestUri, 0, ek);
        query = ByteSlicer.cO(requestUri, ek + 1);
      }
      bool authorized = false;

      PropertyNameList pairs = new PropertyNameList();
      SplitInto(query, "&", pairs);
      // Replaces earlier response and authorization entries with this request's pairs, each value
      // passed through ByteSlicer.i; pieces that do not split into exactly two parts are dropped.
      parameters.Clear();
      PropertyNameList pair = new PropertyNameList();
      for (int i = 0; i < pairs.P(); i++) {
        pair.X();
        SplitInto(pairs.S(i), "=", pair);
        if (pair.P() == 2) {
          pair.j(1, ByteSlicer.i(pair.S(1)));
          parameters.Add(new js(pair.S(0), pair.S(1), false));
        }
      }

      // With state set, a redirect lacking the same state fails every branch below: the loops stop
      // at once and the failure page is sent.
      bool stateMatches = ReturnedStateMatches();

      // Records tenant, consent flag and error fields; success needs admin_consent equal to 'true'
      // by ByteSlicer.cP.
      if (grantKind == 4) {
        for (int i = 0; i < parameters.Count && stateMatches; i++) {
          String paramName = ((js) parameters[i]).T().ToLower(CultureInfo.InvariantCulture);
          String paramValue = ((js) parameters[i]).F();
          if (paramName.Equals("tenant")) {
            adminConsentTenant = paramValue;
          } else if (paramName.Equals("admin_consent")) {
            authorized = ByteSlicer.cP(paramValue, "true");
            adminConsentGranted = authorized;
          } else if (paramName.Equals("error")) {
            adminConsentError = paramValue;
          } else if (paramName.Equals("error_description")) {
            adminConsentErrorDescription = paramValue;
          }
        }
      } else if (IsBrowserGrant(1)) {
          // Tokens for this grant arrive after '#', which browsers do not send to the server. The
          // first request therefore gets a page whose script reads the fragment and requests the
          // resolver path with it as the query, and only that second request sets the token
          // fields.
          if (!path.Equals("/nsoftwareURLFragmentResolver")) {
            string resp = 
              "<!DOCTYPE html>\n"+
              "<html lang=\"en\">\n    <HEAD>\n" +
              "      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (webServer.DQ() ? "https://" : "http://") + webServer.xZ() + ":" + webServer.aD().ToString() + "/nsoftwareURLFragmentResolver?' + para" +
              "\n" +
              "              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n" +
              "              http.open('GET', getUrl, true);\n              http.send(null);\n          }" +
              "\n      </script>\n    </HEAD>\n" +
              "    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
            string hdrs = "HTTP/1.1 200 OK\r\n" +
              "Content-Length: " + resp.Length.ToString() + "\r\n" +
              "Content-Type: text/html\r\n";
            hdrs += "\r\n" + resp;
            await webServer.K(szConnectionId, ByteSlicer.ci(hdrs));
            return;
          } 
          else {
            // The resolver request is treated as the callback path so it receives the result page
            // instead of 404.
            path = "/";
            for (int i = 0; i < parameters.Count && stateMatches; i++) {
              String paramName = ((js) parameters[i]).T().ToLower(CultureInfo.InvariantCulture);
              String paramValue = ((js)parameters[i]).F();
              if (paramName.Equals("access_token")) {
                SetAccessToken(paramValue);
                authorized = true;
              } else if (paramName.Equals("refresh_token")) {
                SetRefreshToken(paramValue);
              } else if (paramName.Equals("token_type")) {
                SetTokenType(paramValue);
              } else if (paramName.Equals("expires_in")) {
                SetExpiresIn(paramValue);
              } else if (paramName.Equals("code")) {
                SetAuthorizationCode(paramValue);
              }
            }
          }
      } else {
      // Code grant: takes the first 'code' parameter, with the name compared without regard to
      // case.
      for (int i = 0; i < parameters.Count && stateMatches; i++) {
        if (EqualsIgnoreCase(((js) parameters[i]).T(), "code")) {
          authorizationCode = ((js) parameters[i]).F();
          authorized = true;
          break;
        }
      }
      } 

      bool notFound = false;
      // Any path other than '/' is answered 404, such as a favicon request the browser sends on
      // its own.
      if (path != null && !path.Equals("/"))
        notFound = true;

      // Pages emptied by settings are rebuilt here, so changed headings, links and images show on
      // the next redirect.
      if (successPage.Length == 0)
        successPage = await BuildResultHtmlAsync(successHeading,successMessage);

      if (failurePage.Length == 0)
        failurePage = await BuildResultHtmlAsync(failureHeading,failureMessage);

      string[] headers = new string[]{"Content-Type: text/html\r\n"};
      string[] bodies = new string[]{authorized ? successPage : failurePage};
      if (notFound) {       
          headers[0] = "HTTP/1.1 404 Not Found\r\n" +
            "Connection: Close\r\n"; 
          bodies[0] = "Not Found";
      }          

      tE("Redirecting to the embedded web server with the path: " + path);
      // The ReturnURL handler may replace header and body through the one-element arrays. The
      // reply is completed afterwards: 'HTTP/1.1 200 OK' is added when no status line is present,
      // the header block is CRLF-terminated, and Content-Length comes from the body's character
      // count when absent.
      RaiseReturnUrl(path, query, headers, bodies);

      string reply = headers[0];
      if (!reply.StartsWith("HTTP/", System.StringComparison.Ordinal))
        reply = "HTTP/1.1 200 OK\r\n" + reply;
      if (!reply.EndsWith("\r\n", System.StringComparison.Ordinal))
        reply += "\r\n";
      if (reply.IndexOf("Content-Length", System.StringComparison.Ordinal) < 0)
        reply = reply + "Content-Length: " + bodies[0].Length.ToString() + "\r\n";
      reply += ("\r\n" + bodies[0]);

      await webServer.K(szConnectionId, ByteSlicer.cg(reply));
      await webServer.HD(szConnectionId);
      // Only a non-404 reply reaches these listener calls.
      if (!notFound) {
        webServer.o(false);
        await ((IListeningState)webServer).j();
      }
    }

    /// <summary>
    /// An empty state accepts anything. Otherwise the first 'state' parameter, with its name
    /// matched without regard to case, must equal it exactly, case included; a missing parameter
    /// fails.
    /// </summary>
    private bool ReturnedStateMatches() {
      if (IsEmpty(state))
        return true;
      for (int i = 0; i < parameters.Count; i++) {
        js param = (js) parameters[i];
        if (EqualsIgnoreCase(param.T(), "state"))
          return state.Equals(param.F());
      }
      return false;
    }

    public void RaiseReturnUrl(string path, string queryString, string[] responseHeaders, string[] responseBody) {
      if (events != null)
        events.FireReturnURL(path, queryString, responseHeaders, responseBody);
    }

    public void RaiseLaunchBrowser(string[] urls, string[] commands) {
      if (events != null)
        events.FireLaunchBrowser(urls, commands);
    }

    public override async Task OnConnectedAsync(int statusCode, string description) {
      if (events != null)
        events.FireConnected(statusCode, description);
    }

    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) 
        events.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    public override void OnRedirect(string location, bool[] accept) {
      if (events != null)
        events.FireRedirect(location, accept);
    }

    /// <summary>
    /// The base handler runs before the owner is told.
    /// </summary>
    public override async Task OnDisconnectedAsync(int statusCode, string description) {
      await base.OnDisconnectedAsync(statusCode, description);
      if (events != null)
        events.FireDisconnected(statusCode, description);
    }

    public override void OnHeader(string field, string value) {
      if (events != null)
        events.FireHeader(field, value);
    }

    public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (events != null)
        events.FireSetCookie(name, value, expires, domain, path, secure);
    }

    /// <summary>
    /// Transfer events are forwarded only for direction 1; other directions are dropped, and the
    /// same holds for OnTransfer and OnEndTransfer.
    /// </summary>
    public override void OnStartTransfer(int direction) {
      if (direction == 1)
          if (events != null)
            events.FireStartTransfer(direction);
    }

    public override void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (direction == 1)
          if (events != null)
            events.FireTransfer(direction, bytesTransferred, percentDone, text);
    }

    public override void OnEndTransfer(int direction) {
      if (direction == 1)
          if (events != null)
            events.FireEndTransfer(direction);
    }

    public override void OnError(int errorCode, string description) {
          if (events != null)
            events.FireError(errorCode, description);
    }

    public override void OnStatus(string httpVersion, int statusCode, string description) {
          if (events != null)
            events.FireStatus(httpVersion, statusCode, description);
    }

    public override void OnLog(int logLevel, string message, string logType) {
      if (events != null) {
        events.FireLog(logLevel, message, logType);
      }
    }
  }
}
