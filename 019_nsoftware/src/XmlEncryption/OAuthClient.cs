/*
 * Obtains OAuth access tokens over HTTP and turns them into a Bearer authorization header.
 * GetAuthorizationHeader picks a flow from kfz and kgp and runs it; each flow writes a form body
 * by hand and sends it through PostForm, which loads the JSON reply into kga and copies out the
 * access token, refresh token, token type and expiry. Browser flows start the embedded listener in
 * kgb, open a browser at the result of BuildAuthorizationUrl, and wait until HandleRedirect
 * records a code, a token or an error from the redirect. HandleSetting exposes most fields as
 * named settings, and the log hooks mask secrets before forwarding them. Cancel sets kgo, which
 * ends the polling and browser wait loops.
 */
#pragma warning disable warnings
namespace XmlEncryption {
 using System;
 using System.Globalization;
 using System.Text;
 using System.Diagnostics;
 using System.IO;

  /// <include file='Oauth.xml' path='XML/Type[@name="Oauth" and not(@direct)]/*'/>

    internal sealed partial class OAuthClient: HttpTransportBase {

    /// <summary>
    /// Returns kfw as it is stored. SetAccessToken, PostForm and HandleRedirect write it, and a
    /// non-empty value makes every Authorize* method return at once without contacting the server.
    /// </summary>
    public string GetAccessToken() {
      return kfw;
    }

  public void SetAccessToken(string token) {
    kfw = token;
  }

  /// <summary>
  /// Restores the client's fields to their starting values; OnInitialize calls it before anything
  /// else. Notable defaults: kfy true, so the next browser flow rebuilds the authorization URL; kgd
  /// true, so a browser may be launched; khc true, so GetAuthorizationHeader insists on an access
  /// token; and RS256 with a validity of 3600 for JWTs.
  /// </summary>
  private void ResetState() {
    kfw = "";
    A = "";
    K = "";
    kfx = "";
    kfy = true;
    // kga holds both the outgoing authorization-URL parameters and the parsed response parameters,
    // told apart by each entry's k() flag.
    kga.Clear();
    q = "";
    h = "";
    kgo = false;
    kgm = 0;
    kgn = 0;
    kgr.Clear();
    V.Clear();
    // Default for the TokenInfoURL setting, which ValidateAccessToken queries with the current
    // access token appended.
    kgq = "https://www.googleapis.com/oauth2/v1/tokeninfo";
    AB = "http://oauth.net/grant_type/device/1.0";
    khh = true;
    j = "";
    L = 0;
    kgt = "";
    // Default for the JWTCertSubject setting; LoadServiceAccountKey sets the same value when a key
    // file supplies a private key.
    i = "*";
    t = "";
    D = "";
    kgu = "";
    kgv = 3600;
    z = "RS256";
    kgs = "";
    P = "";
    kgw = 0;
    kgx.m();
    kgy.m();
    AA = "";
    AK = "";
    Ac = "";
    kgp = 0;
    u = "";
    y = "";
    Av = "";
    khb = false;
    khc = true;
    khg = true;
    kgd = true;
    khd = 0;
    Aq = "";
    Ah = "";
    khe.Clear();
    khf.Clear();
  }

  public void SetAuthorizationCode(string code) {
    A = code;
  }

  /// <summary>
  /// True only when kgp equals the requested mode and kfz is 0 or 3, the two kfz values for which
  /// GetAuthorizationHeader dispatches on kgp.
  /// </summary>
  private bool IsAuthMethod(int method) {
    return method == kgp && (kfz == 0 || kfz == 3);
  }

  public string GetCodeVerifier() {
      return Aq;
  }

  public void SetCodeVerifier(string verifier) {
      Aq = verifier;
  }

  public int GetAuthorizationMode() {
      return kgp;
  }
  /// <summary>
  /// Values outside 0..4 fall back to 0. For example, SetAuthorizationMode(7) leaves kgp at 0,
  /// which GetAuthorizationHeader handles in its default branch through AuthorizeWebServerFlow.
  /// </summary>
  public void SetAuthorizationMode(int mode) {
    kgp = mode;
    if (kgp < 0 || kgp > 4) kgp = 0;
  }

  public void SetRefreshToken(string token) {
    q = token;
  }

  /// <summary> The type of the access token. </summary>
  /// <remarks> 
  /// This property has the type of the access token currently held by OauthUtil. Generally, the Bearer type is used. You must verify that the type of the token obtained fits the authorization methods used by the app you are trying to access.  
  /// </remarks>

  public void SetTokenType(string tokenType) {
    // Matching ignores case, so "BEARER" sets kgh to 0 and "Mac" sets it to 1. Any other value
    // leaves kgh unchanged, so an unrecognised token_type from the server keeps the previous type
    // for the Bearer check in GetAuthorizationHeader.
    tokenType = tokenType.ToLower(CultureInfo.InvariantCulture);
    if (tokenType.Equals("bearer")) {
        kgh = 0;
    } else if (tokenType.Equals("mac")) {
        kgh = 1;
    }
  }

  /// <summary>
  /// Inverse of SetTokenType; this is what the AuthorizationTokenType setting reads back.
  /// </summary>
  public string GetTokenTypeName() {
    switch (kgh) {
        case 0:
            return "Bearer";
        case 1:
            return "MAC";
    }
    return "Unknown";
  }

  /// <include file='Oauth.xml' path='XML/Property[@name="AccessTokenExp"]/*'/>
  public int GetExpiresIn() {
    return kgl;
  }

  /// <summary>
  /// A null or empty value is ignored, so a reply without expires_in keeps the earlier figure.
  /// PollDeviceToken counts kgl down by the polling interval after each attempt.
  /// </summary>
  private void SetExpiresIn(string value) {
    if (!IsEmpty(value)) {
        kgl = base.m(value);
    }
  }

  public string GetServiceAccountJson() {
    return AS;
  }

  /// <summary>
  /// Accepts either a path to a key file or the JSON text itself, and keeps the raw argument in AS
  /// for GetServiceAccountJson. Each recognised field it finds overwrites the matching setting, and
  /// fields it does not find leave their settings untouched.
  /// </summary>
  public void LoadServiceAccountKey(string keyOrPath) {
    AS = keyOrPath;
    string json = keyOrPath;
    FileReadStream stream = null;
    try {
        // When file.c() holds for the argument, the file's bytes are read in full and decoded into
        // the JSON text; otherwise the argument is parsed as JSON directly.
        FileLocator file = new FileLocator(json);
        if (file.c()) {
            stream = new FileReadStream(file);
            byte[] contents = new byte[stream.Og()];
            stream.Bu(contents, 0, contents.Length);
            json = ByteArrayHelper.nC(contents);
        }
        JsonDocument document = new JsonDocument(null, new object());
        document.c(true);
        document.k(true);
        document.Pb(json);
        string privateKey = ReadJsonValue(document, "/json/private_key");
        // A private key becomes the JWTCertStore value with JWTCertStoreType 7, an empty store
        // password and subject "*", so that CreateJwt and SignJwt sign with it.
        if (privateKey.Length > 0) {
          j = privateKey;
          L = 7;
          kgt = "";
          i = "*";
        }
        string clientEmail = ReadJsonValue(document, "/json/client_email");
        if (clientEmail.Length > 0) {
          D = clientEmail;
        }
        string clientId = ReadJsonValue(document, "/json/client_id");
        if (clientId.Length > 0) {
          N = clientId;
        }
        // token_uri goes both to w, the URL that the token requests post to, and to kgu, the
        // audience written into the JWT "aud" claim.
        string tokenUri = ReadJsonValue(document, "/json/token_uri");
        if (tokenUri.Length > 0) {
          w = tokenUri;
          kgu = tokenUri;
        }
        string authUri = ReadJsonValue(document, "/json/auth_uri");
        if (authUri.Length > 0) {
          B = authUri;
        }
    } catch (Exception) {
    } finally {
        // The stream is closed even after a failure, and an error from the close is ignored.
        if (stream != null) {
            try {
                stream.OF();
            } catch (System.Exception) {
            }
            stream = null;
        }
    }
  }

  public bool IsServerSecure() {
    return kgb.hF();
  }

  /// <summary> The port number that will be used by the embedded web server. </summary>
  /// <remarks> 
  /// This property sets the port number that will be used by the embedded web server.
  /// 
  /// If the service provider uses an OAuth flow where the user is redirected back to the RedirectURL location (such as the WebServerAuth or UserAgentAuth flows) then OauthUtil will expect the service provder to contact the embedded web server at the RedirectURL location as part of the authorization sequence. If the service provider uses an OAuth flow where the user will not be redirected back and interaction with the user is to be handled in another manner, such as the tokens being passed back in a pop window, then the service provider will not attempt to contact the embedded web server at the RedirectURL location as part of the authorization sequence.
  ///  
  /// </remarks>

  public int GetServerPort() {
    return kgb.GetLocalPort();
  }

  /// <summary> The response type to request from the service provider. </summary>
  /// <remarks> 
  /// This property sets the value for the "response_type" OAuth parameter, which the service provider will use to determine whether an access token, authorization code, or some other response type is returned.
  /// 
  /// Valid values for this parameter will vary depending upon the service provider. The default value set by this property in the component should be set to the appropriate value for the service provider being accessed and OAuth flow being used.
  /// 
  /// If set to "code", for the WebServerAuth flow, then after the authorization sequence the service provider will redirect the user to RedirectURL with an authorization code in the query string. 
  /// 
  ///  
  /// </remarks>

  public string GetResponseType() {
      return y;
  }

  public void SetResponseType(string responseType) {
    y = responseType;
  }

  public bool RequiresAccessToken() {
    return khc;
  }

  public string GetWebServerResponse() {
      return kgi;
  }

  public void SetWebServerResponse(string html) {
    kgi = html;
  }

  public string GetWebServerFailedResponse() {
    return kgj;
  }

  public void SetWebServerFailedResponse(string html) {
    kgj = html;
  }

    /// <include file='Oauth.xml' path='XML/Property[@name="ResponseProductImage"]/*'/>
    public string GetProductImageHtml() {
      return EmbedImageAsHtml(AO);
    }

    /// <include file='Oauth.xml' path='XML/Property[@name="ResponseCompanyImage"]/*'/>
    public string GetCompanyImageHtml() {
      return EmbedImageAsHtml(Aj);
    }

  protected internal bool IsServerRunning() {
    return ((ListenerBase)kgb).IsListening();
 }

  /// <summary>
  /// Turns a ResponseProductImage or ResponseCompanyImage value into HTML. An http or https URL
  /// becomes an img tag pointing at it. A local file is embedded: SVG text is inlined as it is, and
  /// anything else becomes a base64 data URI labelled as PNG. Any other value yields null, which
  /// adds nothing when BuildResponsePage concatenates it.
  /// </summary>
  public string EmbedImageAsHtml(string image) {
    if (image.StartsWith("http://", System.StringComparison.Ordinal) || image.StartsWith("https://", System.StringComparison.Ordinal)) {
      return "<img src=\"" + image + "\" />";
    }
    FileLocator file = new FileLocator(image);
    if (file.c()) {
      ByteBuffer contents = new ByteBuffer();
      // The file is read in 64 KB chunks appended to a growing buffer, so its size does not need
      // to be known in advance.
      byte[] chunk = new byte[1024 * 64];
      int read = 0;
      FileReadStream stream = null;
      try {
          stream = new FileReadStream(file);
          while ((read = stream.Cu(chunk)) > 0) {
              contents.v(chunk, 0, read);
          }
          stream.OF();
      } catch (System.Exception) {
          // A read failure becomes error 305 naming the file; the finally block still closes the
          // stream.
          throw new EngineException(305, "Could not read file (" + file.b() + ").");
      } finally {
          if (stream != null) {
              try {
                  stream.OF();
              } catch (System.Exception) {
              }
          }
      }

      // The extension check is ordinal and case-sensitive, so "logo.SVG" is base64-encoded rather
      // than inlined.
      if (image.EndsWith(".svg", System.StringComparison.Ordinal)) {
          return ByteArrayHelper.nC(contents.p());
      } else {
          string encoded = ByteArrayHelper.T(contents.p());
          return "<img src=\"data:image/png;base64," + encoded + "\" />";
      }
    }
    return null;
  }

  /// <summary>
  /// Treats null and "" alike; most of the validation checks in this file rely on it.
  /// </summary>
  private bool IsEmpty(string value) {
    return value == null || !(value.Length > 0);
  }

  /// <summary>
  /// Returns false when either side is null or empty, so two empty strings do not count as equal.
  /// PollDeviceToken depends on this to stop looping once the reply has no error field.
  /// </summary>
  private bool EqualsIgnoreCase(string first, string second) {
    if (IsEmpty(first) || IsEmpty(second)) {
        return false;
    }
    return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
  }

  /// <summary>
  /// Looks only at response parameters (isRequestParam false) and returns "" when the name is
  /// missing, so callers can test the result with IsEmpty.
  /// </summary>
  private string GetResponseParam(string name) {
    int index = this.FindParam(name, false);
    if (index < 0) return "";
    FormParameter param = (FormParameter) kga[index];
    return param.n();
  }

  /// <summary>
  /// The lookup name is lowercased and compared exactly with each stored name, and the k() flag
  /// must match; the index of the first hit is returned, or -1.
  /// </summary>
  private int FindParam(string name, bool isRequestParam) {
    name = name.ToLower(CultureInfo.InvariantCulture);
    for (int index = 0; index < kga.Count; index++) {
        FormParameter param = (FormParameter) kga[index];
        if (param.k() == isRequestParam && param.Y().Equals(name)) {
            return index;
        }
    }
    return -1;
  }

  /// <summary>
  /// Adds a request parameter only if none with that name exists and the value is non-empty. A
  /// parameter already in kga therefore wins over the one BuildAuthorizationUrl would add, and an
  /// empty value adds nothing.
  /// </summary>
  private void AddRequestParam(string name, string value) {
    if (this.FindParam(name, true) < 0) {
      if (!IsEmpty(value)) {
        kga.Add(new FormParameter(name, value));
      }
    }
  }

  /// <summary>
  /// A Unix platform that has both /Applications and /System is treated as macOS and uses "open";
  /// other Unix systems use "xdg-open"; anything else uses "cmd.exe /C start".
  /// </summary>
  private static string GetBrowserLaunchCommand() {
    string os = "win";
    if (Environment.OSVersion.Platform == PlatformID.Unix) {
      if (Directory.Exists("/Applications") && Directory.Exists("/System")) os = "mac"; else os = "linux";
    }
    if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
      return "cmd.exe /C start";
    } else if (os.IndexOf("mac", StringComparison.Ordinal) >= 0) {
      return "open";
    } else {
      return "xdg-open";
    }
  }

  /// <summary>
  /// Starts the browser command with the URL as its argument. The platform test is the same one
  /// GetBrowserLaunchCommand uses, so the escaping matches the command chosen.
  /// </summary>
  private static void RunCommand(string command, string arguments, bool waitForExit, bool createNoWindow) {
    string os = "win";
    if (Environment.OSVersion.Platform == PlatformID.Unix) {
      if (Directory.Exists("/Applications") && Directory.Exists("/System")) os = "mac"; else os = "linux";
    }
    try {
      if (os.IndexOf("win", StringComparison.Ordinal) >= 0) {
        // cmd.exe treats these characters as operators, so each is prefixed with a caret. The
        // caret itself is doubled first so that the carets added afterwards are not doubled again;
        // for example "a=1&b=2" becomes "a=1^&b=2".
        arguments = arguments.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
      }
      // Command and arguments are joined, then split again at the first space. With "cmd.exe /C
      // start" and URL u, the file name becomes "cmd.exe" and the arguments " /C start u", leading
      // space included.
      command = command + " " + arguments;
      arguments = command.Substring(command.IndexOf(' '));
      command = command.Substring(0, command.IndexOf(' '));
      // In the waiting mode stderr is redirected and collected line by line through the event
      // handler, and the process is waited for before its output is checked.
      if (waitForExit) {
        StringBuilder B = new StringBuilder();
        Process proc = new Process();
        proc.StartInfo.WorkingDirectory = Environment.SystemDirectory;
        proc.StartInfo.UseShellExecute = false;
        proc.StartInfo.FileName = command;
        proc.StartInfo.CreateNoWindow = createNoWindow;
        proc.StartInfo.RedirectStandardError = true;
        proc.StartInfo.Arguments = arguments;
        proc.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs errorArgs) {
          if (!string.IsNullOrEmpty(errorArgs.Data)) {
            B.Append(errorArgs.Data + Environment.NewLine);
          }
        };
        proc.Start(); proc.BeginErrorReadLine(); proc.WaitForExit();
        proc.Close();
        // Any text on stderr is treated as failure and thrown as a plain Exception carrying that
        // text, even when the process exited normally.
        if (B.ToString() != "") {
          throw new Exception(B.ToString());
        }
      } else {
        Process.Start(command, arguments);
      }
    } catch (IOException e) {
      throw new EngineException(e);
    }
  }

  /// <summary>
  /// Appends each token to target without clearing it first, so callers that reuse a list must
  /// empty it themselves, as HandleRedirect does with pair.m().
  /// </summary>
  private void SplitInto(string text, string separator, StringList target) {
    Tokenizer tokenizer = new Tokenizer(text, separator, false);
    while (tokenizer.c()) {
      target.U(tokenizer.Y());
    }
  }

  /// <summary>
  /// Blocks for up to the given number of seconds by calling OK() repeatedly while the timer
  /// reports time left. Cancel's kgo flag ends the wait early.
  /// </summary>
  private void WaitInterval(int seconds) {
    PollingTimer timer = new PollingTimer().m(seconds);
    while (!kgo && timer.Z(PollingTimer.k()) > 0) {
        OK();
    }
  }

  /// <summary>
  /// First half of the device flow: sends client_id and, if present, scope to the URL in B and
  /// records the reply. The device_code replaces A, expires_in sets kgl, and a non-empty interval
  /// replaces kgk, the PollingInterval setting; all three drive PollDeviceToken.
  /// </summary>
  private void RequestDeviceCode() {
    if (IsEmpty(N)) throw new EngineException(803, "The ClientId property must be set before calling this method.");
    if (IsEmpty(B)) throw new EngineException(802, "The ServerAuthURL property must be set before calling this method.");

    global::ByteBuffer request = new global::ByteBuffer();
    request.S("client_id=");
    request.Av(N);
    if (!IsEmpty(K)) {
      request.S("&scope=");
      request.Av(K);
    }
    // Passing true means a transport error, or an error field in the reply, is thrown here before
    // any field is copied out.
    PostForm(B, request.c(), true);

    this.A = GetResponseParam("device_code");
    this.SetExpiresIn(GetResponseParam("expires_in"));
    string interval = GetResponseParam("interval");
    if (!IsEmpty(interval)) {
      kgk = base.m(interval);
    }
    return;
  }

  /// <summary>
  /// Second half of the device flow: polls the token URL in w with A as the code and AB as the
  /// grant_type until a token arrives, the time in kgl runs out, Cancel sets kgo, or the server
  /// reports something other than authorization_pending.
  /// </summary>
  private void PollDeviceToken() {
    if (IsEmpty(N)) throw new EngineException(803, "The ClientId property must be set before calling this method.");
    if (IsEmpty(this.w)) throw new EngineException(810, "The ServerTokenURL property must be set before calling this method.");
    if (IsEmpty(this.A)) throw new EngineException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");

    global::ByteBuffer request = new global::ByteBuffer();
    request.S("code=");
    request.Av(this.A);
    request.S("&client_id=");
    request.Av(N);

    if (!IsEmpty(f)) {
      request.S("&client_secret=");
      request.Av(f);
    }

    request.S("&grant_type=");
    request.S(AB);
    // Seeding error with authorization_pending lets the loop run its first pass, and also means
    // that an exit with no reply at all, through a cancel or kgl already at zero, still ends in
    // the throw below.
    string error = "authorization_pending";
    // Each pass waits kgk seconds, subtracts them from kgl and posts without throwing. For
    // example, with kgl 600 and kgk 5 there are at most 120 posts. A reply with no error field
    // gives "", which EqualsIgnoreCase rejects, so the loop stops.
    for (; !kgo && kgl > 0 && IsEmpty(kfw) && EqualsIgnoreCase(error, "authorization_pending"); error = GetResponseParam("error")) {
        WaitInterval(kgk);
        kgl -= kgk;
        PostForm(this.w, request.c(), false);
    }

    // Any error left from the last reply, including authorization_pending after a timeout or
    // cancel, becomes error 811; an empty error means a token was returned.
    if (!IsEmpty(error)) {
        throw new EngineException(811, "Error: " + error);
    }
  }

  /// <summary>
  /// Builds and posts the token request. When kfz is 4 the body is a JWT assertion; otherwise it is
  /// either a refresh-token request or an authorization-code exchange. The FormVar settings are
  /// appended in every case, and a successful code exchange may go on to service discovery.
  /// </summary>
  private void RequestToken(bool refresh) {
    if (kfz != 4) {
      if (IsEmpty(N)) throw new EngineException(803, "The ClientId property must be set before calling this method.");
      if (!refresh && IsEmpty(this.A)) throw new EngineException(809, "No AuthorizationCode specified.");
    }
    if (IsEmpty(this.w)) throw new EngineException(810, "The ServerTokenURL property must be set before calling this method.");

    global::ByteBuffer request = new global::ByteBuffer();
    // kgw is the JWTServiceProvider setting. Value 1 sends the JWT in P as a client assertion
    // together with scope and client_id, value 0 sends it as an assertion grant, and any other
    // value leaves only the FormVar entries in the body.
    if (kfz == 4) {
      if (kgw == 1) {
        request.S("scope=");
        request.Av(K);
        request.S("&client_id=");
        request.Av(N);
        request.S("&client_assertion_type=");
        request.Av("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
        request.S("&client_assertion=");
        request.Av(P);
        // HasFormVar lets a grant_type supplied through the FormVar settings replace the built-in
        // one rather than appear twice.
        if (!HasFormVar("grant_type")) {
          request.S("&grant_type=client_credentials");
        }
      } else if (kgw == 0) {
        request.S("assertion=");
        request.Av(P);
        if (!HasFormVar("grant_type")) {
          request.S("&grant_type=");
          request.Av("urn:ietf:params:oauth:grant-type:jwt-bearer");
        }
      }
    } else {
      if (refresh) {
        request.S("refresh_token=");
        request.Av(q);
      } else {
        request.S("code=");
        request.Av(this.A);
        // redirect_uri is sent when h is set, or empty when the IncludeEmptyRedirectURI setting
        // (kha) asks for it.
        if (this.h.Length > 0 || kha) {
          request.S("&redirect_uri=");
          request.Av(this.h);
        }
      }
      // With AuthMethod 1, N and f are handed to KB and Kw instead of being written into the body,
      // so neither client_id nor client_secret appears in the form.
      if (R == 1) { // AuthorizationHeaderBasic
        Kl(0); // ProxyAuthSchemeBasic
        KB(N);
        Kw(f);
      } else { // params
        request.S("&client_id=");
        request.Av(N);
        if (!IsEmpty(f)) {
          request.S("&client_secret=");
          request.Av(f);
        } else {
          // With no client secret and JWTServiceProvider 1, a client assertion is tried when kk
          // does not hold for j. A failure building it is ignored and the request is sent without
          // one.
          if (kgw == 1 && !ByteArrayHelper.kk(j)) {
            string assertion = "";
            try {
              assertion = CreateJwt();
            } catch (Exception) {
            }
            if (assertion.Length > 0) {
              P = assertion;
              request.S("&client_assertion_type=");
              request.Av("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
              request.S("&client_assertion=");
              request.Av(assertion);
            }
          }
        }
      }
      // code_verifier is sent under the same condition, kgp 0 and a non-zero khd, under which
      // BuildAuthorizationUrl added the code_challenge, so both halves of the PKCE pair travel
      // together.
      if (!refresh && kgp == 0 && khd != 0) {
        request.S("&code_verifier=");
        request.Av(Aq);
      }
      if (!HasFormVar("grant_type")) {
        request.S("&grant_type=");
        request.S(refresh ? "refresh_token" : "authorization_code");
      }
    }
    // When both the service capability and API version are set but no resource form variable
    // exists, a default discovery resource is added before posting.
    if (!IsEmpty(AA) && !IsEmpty(AK) && IsEmpty(this.GetOffice365Resource())) {
      SetOffice365Resource("https://api.office.com/discovery/");
    }
    // kgx and kgy are parallel lists holding the FormVar names and values; index i in one belongs
    // with index i in the other.
    for (int index = 0; index < kgx.k(); index++) {
      request.S("&");
      request.S(kgx.k(index));
      request.S("=");
      request.Av(kgy.k(index));
    }
    PostForm(this.w, request.c(), true);
    // Discovery runs only after a code exchange that yielded a token. It ends with a refresh
    // request, which skips this step, so the two methods do not recurse.
    if (!refresh && !IsEmpty(kfw) && !IsEmpty(AA) && !IsEmpty(AK)) {
      DiscoverOffice365Service();
    }
  }
    
  /// <summary>
  /// Queries the service discovery endpoint with the new access token, finds the entry whose
  /// capability and API version match the Office365ServiceCapability and Office365ServiceAPIVersion
  /// settings, stores its endpoint in Ac, and then refreshes the token with that entry's resource
  /// id.
  /// </summary>
  private void DiscoverOffice365Service() {
    EngineException requestError = null;
    // The value returned by AP() is saved before the Bearer value is installed through KG and
    // restored in finally, so later requests do not carry this token.
    string previousAuthorization = AP();
    try {
      base.G();
      KG("Bearer " + ByteArrayHelper.l(3, kfw));
      Az("https://api.office.com/discovery/v2.0/me/services");
      AD(1);
    } catch (EngineException ex) {
      requestError = ex;
    } finally {
      KG(previousAuthorization);
    }

    string response = ResponseReader.v(KM());
    // A request error is raised at once only when there is no body. With a body, the reply is
    // parsed first and the error is raised afterwards.
    if (requestError != null && IsEmpty(response)) throw requestError;

    string resourceId = null;
    response = response.Trim();
    if (response.StartsWith("{", System.StringComparison.Ordinal)) {
      kgf.X();
      kgf.c(true);
      kgf.k(true);
      kgf.Pb(response);
      string valuePath = "/json/value";
      // Array items are addressed from 1 to the child count, and the first entry that Ae accepts
      // for both capability and API version wins.
      if (kgf.Pu(valuePath)) {
        kgf.Pi(valuePath);
        int count = kgf.Cp();
        for (int index = 1; index <= count; index++) {
          string itemPath = valuePath + "/[" + index + "]";
          kgf.Pi(itemPath);
          string capability = GetChildText("capability");
          string apiVersion = GetChildText("serviceApiVersion");
          if (ByteArrayHelper.Ae(capability, AA) && ByteArrayHelper.Ae(apiVersion, AK)) {
            Ac = GetChildText("serviceEndpointUri");
            resourceId = GetChildText("serviceResourceId");
            break;
          }
        }
      }
    } else {
      throw new EngineException(811, "Unexpected response: " + response);
    }
    if (requestError != null) throw requestError;

    // A matching entry sets the resource form variable and triggers RequestToken(true); with no
    // match, error 812 is raised even though an access token was already stored.
    if (!IsEmpty(resourceId)) {
      SetOffice365Resource(resourceId);
      RequestToken(true);
    } else {
      throw new EngineException(812, "An Office 365 service matching the specified capability and API version could not be found.");
    }
  }

  /// <summary>
  /// Steps into the named child, reads its text and steps back up with "..", so the cursor stays on
  /// the array item for the next lookup. A missing child yields "".
  /// </summary>
  private string GetChildText(string name) {
    string text = "";
    if (kgf.Pu(name)) {
      kgf.Pi(name);
      text = kgf.CG();
      kgf.Pi("..");
    }
    return text;
  }

  /// <summary>
  /// Sends a url-encoded form body to url and loads the top-level fields of the JSON reply into kga
  /// as response parameters, then copies access_token, refresh_token, token_type and expires_in
  /// into their fields. With throwOnError false, as in device polling, errors are left in kga for
  /// the caller.
  /// </summary>
  private void PostForm(string url, string body, bool throwOnError) {
    EngineException requestError = null;
    try {
      KA(ByteArrayHelper.nw(body));
      KK("application/x-www-form-urlencoded");
      Az(url);
      AD(2);
    } catch (EngineException ex) {
      requestError = ex;
    }

    string response = ResponseReader.v(KM());
    // A transport error is raised immediately only when the server sent no body; with a body, the
    // JSON error fields are parsed first.
    if (requestError != null && IsEmpty(response)) throw requestError;

    // The whole list is cleared, including request parameters added by BuildAuthorizationUrl. A
    // reply that is not a JSON object becomes error 811 carrying the text.
    kga.Clear();
    response = response.Trim();
    // parse
    if (response.StartsWith("{", System.StringComparison.Ordinal)) {
      kgf.X();
      kgf.c(true);
      kgf.k(true);
      kgf.Pb(response);
      kgf.Pi("/");
      JsonNode node = kgf.jyu.e();
      for (; node != null; node = node.m()) {
        kga.Add(new FormParameter(node.d(), node.kx(), false));
      }
    } else {
      throw new EngineException(811, "Unexpected response: " + response);
    }
    for (int index = 0; index < kga.Count; index++) {
      FormParameter param = (FormParameter) kga[index];
      if (!param.k()) {
        string name = param.Y().ToLower(CultureInfo.InvariantCulture);
        if (name.Equals("access_token")) {
          SetAccessToken(param.n());
          // An access token with three dot-separated parts whose middle part passes the nv check
          // is treated as a JWT. Its payload is padded back to a multiple of four before decoding:
          // a 22-character part gains "==", a 23-character part gains "=", and lengths with
          // remainder 0 or 1 are left alone.
          string[] parts = ByteArrayHelper.Af(kfw, ".");
          if (parts.Length == 3 && ByteArrayHelper.nv(ByteArrayHelper.nd(parts[1]))) {
            if (parts[1].Length % 4 == 2) {
              parts[1] = parts[1] + "==";
            } else if (parts[1].Length % 4 == 3) {
              parts[1] = parts[1] + "=";
            }
            try {
              kgs = ByteArrayHelper.nf(ByteArrayHelper.Q(parts[1]));
            } catch (Exception) {
              // A payload that fails to decode is skipped, leaving kgs and kgg as they were; the
              // access token itself is still stored.
              continue;
            }
            // The decoded payload is parsed into kgg, the document that the JWTX* settings
            // navigate, and its text is exposed through the JWTPayload setting.
            kgg.X();
            kgg.c(true);
            kgg.k(true);
            kgg.Pb(kgs);
          }
        } else if (name.Equals("refresh_token")) {
          this.SetRefreshToken(param.n());
        } else if (name.Equals("token_type")) {
          SetTokenType(param.n());
        } else if (name.Equals("expires_in")) {
          this.SetExpiresIn(param.n());
        }
      }
    }
    // A transport error takes precedence over a JSON error field. In admin-consent mode (kgp 4)
    // the error_description is appended to the message when the server sent one.
    if (throwOnError) {
      if (requestError != null) throw requestError;
      string error = GetResponseParam("error");
      if (!IsEmpty(error)) {
        if (kgp == 4) {
          string description = GetResponseParam("error_description");
          throw new EngineException(811, "Error: " + error + (description.Length > 0 ? ", description: " + description : ""));
        }
        throw new EngineException(811, "Error: " + error);
      }
    }
  }

  /// <summary>
  /// Runs a browser authorization and waits for the redirect. The listener is started when the
  /// redirect URL h is empty or startServer is set, the browser is opened at the authorization URL,
  /// and the loop waits for HandleRedirect. codeOptional decides whether a missing listener is an
  /// error.
  /// </summary>
  private void RunBrowserAuthorization(bool codeOptional, bool startServer) {
    Ai = "";
    At = "";

    if (!IsBrowserLaunchAllowed()) throw new EngineException(816, "AllowLaunchBrowser is false, launch browser failed.");

    if (IsEmpty(this.h) | startServer) {
      if (!((ListenerBase) kgb).IsListening()) StartWebServer();
      if (IsEmpty(this.h)) this.h = (IsServerSecure() ? "https" : "http") + "://" + kge + ":" + kgb.GetLocalPort().ToString();
    }

    // kfy false means the AuthorizationURL setting, or RequestAdminConsent, supplied kfx; it is
    // used once as it is and kfy is set back to true.
    if (kfy) kfx = this.BuildAuthorizationUrl();
    kfy = true;
    // URL and command travel in one-element arrays so that NotifyBrowserLaunch handlers can
    // replace either. An empty command, which kfz 3 starts with, skips the launch while still
    // waiting on the listener.
    string[] command = new string[] { GetBrowserLaunchCommand() };
    if (kfz == 3) command[0] = "";
    string[] url = new string[] { kfx };
    this.NotifyBrowserLaunch(url, command);
    kfx = url[0];
    if (!IsEmpty(command[0])) {
      cA("Launching a browser with the authorization URL: " + kfx);
      RunCommand(command[0], kfx, true, khh);
    }

    if (((ListenerBase) kgb).IsListening()) {
      kgb.H(true);
      // When BrowserResponseTimeout (kgm) is positive, a deadline is set from the current
      // ArrayCopy.H() value plus kgm scaled by jlz; a zero value waits without limit.
      if (kgm > 0) kgn = ArrayCopy.H() + kgm * jlz;
      // The loop runs while kgb.S() holds. HandleRedirect ends it through kgb.H(false) after a
      // served reply; Cancel ends it through kgo; and passing the deadline stops the server and
      // raises error 201.
      while (kgb.S() && !kgo) {
          kgb.OK();
          if (kgo) {
              kgb.H(false);
          }
          if (kgm > 0 && ArrayCopy.H() > kgn) {
              kgb.H(false);
              this.StopWebServer();
              throw new EngineException(201, "Timeout.");
          }
      }

      // An error or error_description captured by HandleRedirect becomes error 812, and the server
      // is left running in that case.
      if (!IsEmpty(Ai)) {
        string message = "Error obtaining authorization code: " + Ai + ".";
        if (!IsEmpty(At)) message += "\nDescription: " + At;
        throw new EngineException(812, message);
      }
      // The server is stopped unless the ReUseWebServer setting (kgc) keeps it open for the next
      // flow.
      if (!kgc) this.StopWebServer();
    } else if (!codeOptional) {
        throw new EngineException(809, "The AuthorizationCode property must be set before calling this method.");
    }
  }

  /// <summary>
  /// Returns early when a token is held; when A is empty it first runs the browser authorization,
  /// which requires the listener, to obtain a code, and then exchanges the code.
  /// </summary>
  private void AuthorizeWebServerFlow() {
    if (!IsEmpty(kfw)) return;
    if (IsEmpty(A)) {
      this.RunBrowserAuthorization(false, false);
    }
    RequestToken(false);
  }

  /// <summary>
  /// With no code in A, the authorization URL is built (unless the AuthorizationURL setting
  /// replaced it) so the caller can read it back, and error 809 is raised; an error from building
  /// the URL is raised instead. Once A is set, a later call exchanges it.
  /// </summary>
  private void AuthorizeWithCode() {
    if (!IsEmpty(kfw)) return;
    if (IsEmpty(A)) {
      EngineException pending = null;
      try {
        if (kfy) kfx = this.BuildAuthorizationUrl();
        kfy = true;
      } catch (EngineException ex) {
        pending = ex;
      }
      if (pending != null) throw pending;
      throw new EngineException(809, "The AuthorizationCode property must be set before calling this method.");
    }
    RequestToken(false);
  }

  /// <summary>
  /// Creates a fresh signed JWT into P on each call and posts it through the kfz 4 branch of
  /// RequestToken.
  /// </summary>
  private void AuthorizeWithJwt() {
    if (!IsEmpty(kfw)) return;
    P = CreateJwt();
    RequestToken(false);
  }

  /// <summary>
  /// Builds header.payload.signature. Header and payload are JSON objects encoded by l(14, ...);
  /// the signature covers the first two parts joined by a dot. The payload carries issuer, scope,
  /// audience, issue time, expiry and subject, with empty values left out by AppendJsonField.
  /// </summary>
  private string CreateJwt() {
    string issuer = D;
    string subject = t;

    // JWTUsePrivateKey
    if (kgw == 1) {
      if (ByteArrayHelper.kk(issuer)) {
        issuer = N;
      }
      if (ByteArrayHelper.kk(subject)) {
        subject = N;
      }
    }

    string token = "";
    JsonWriter writer = new JsonWriter();
    BeginJsonObject(writer);
    AppendJsonField("typ", "JWT", writer);
    AppendJsonField("alg", z, writer);
    if (kgw == 1) {
      // With JWTServiceProvider 1 the header also carries x5t, derived from the certificate named
      // by the JWTCert* settings through nM and f.
      CertificateHandle certificate = new CertificateHandle(L, j, kgt, i);
      AppendJsonField("x5t", ByteArrayHelper.f(ByteArrayHelper.nM(certificate.wN())), writer);
    }
    EndJsonObject(writer);
    token = ByteArrayHelper.l(14, writer.d());

    // The timer value is divided by 1000 to give whole seconds. For example, an issue time of 1000
    // with the default JWTValidityTime of 3600 gives "exp":4600.
    long issuedAt = PollingTimer.k().r() / 1000;
    writer = new JsonWriter();
    BeginJsonObject(writer);
    AppendJsonField("iss", issuer, writer);
    AppendJsonField("scope", K, writer);
    AppendJsonField("aud", kgu, writer);
    AppendJsonField("iat", issuedAt, writer);
    AppendJsonField("exp", issuedAt + kgv, writer);
    AppendJsonField("sub", subject, writer);
    EndJsonObject(writer);
    token += "." + ByteArrayHelper.l(14, writer.d());
    // Only RS256 is signed. Any other algorithm, including one set through JWTSignatureAlgorithm,
    // raises error 814 after the first two parts have been built.
    if (!IsEmpty(z) && ByteArrayHelper.Ae(z, "RS256")) {
      token += "." + ByteArrayHelper.nC(ByteArrayHelper.r(14, SignJwt(token, L, j, kgt, i)));
    } else {
      throw new EngineException(814, "Invalid JWT signature algorithm.");
    }
    return token;
  }

  /// <summary>
  /// Implicit flow: the token arrives in the redirect itself, so there is no follow-up request. It
  /// differs from RunBrowserAuthorization in three ways: it always derives h when h is empty, it
  /// does not wait for the browser command to exit, and it does not check for an error after the
  /// wait.
  /// </summary>
  private void AuthorizeImplicitFlow() {
    if (!IsEmpty(kfw)) return;
    if (!IsBrowserLaunchAllowed()) throw new EngineException(816, "AllowLaunchBrowser is false, launch browser failed.");

    if (IsEmpty(h)) {
      if (!((ListenerBase) kgb).IsListening()) StartWebServer();
      h = (IsServerSecure() ? "https" : "http") + "://" + kge + ":" + kgb.GetLocalPort().ToString();
    }

    if (kfy) kfx = this.BuildAuthorizationUrl();
    kfy = true;
    string[] command = new string[] { GetBrowserLaunchCommand() };
    if (kfz == 3) command[0] = "";
    string[] url = new string[] {kfx};
    this.NotifyBrowserLaunch(url, command);
    kfx = url[0];
    if (!IsEmpty(command[0])) {
      cA("Launching a browser with the authorization URL: " + kfx);
      RunCommand(command[0], kfx, false, khh);
    }

    if (((ListenerBase) kgb).IsListening()) {
      kgb.H(true);
      if (kgm > 0) kgn = ArrayCopy.H() + kgm * jlz;

      // This loop calls OK() as well as kgb.OK(), so work queued for this component is handled
      // while it waits for the redirect.
      while (kgb.S() && !kgo) {
          OK();
          kgb.OK();
          if (kgo) {
              kgb.H(false);
          }
          if (kgm > 0 && ArrayCopy.H() > kgn) {
              kgb.H(false);
              this.StopWebServer();
              throw new EngineException(201, "Timeout.");
          }
      }

      // No error is raised when the redirect never delivered a token; GetAuthorizationHeader
      // raises 801 afterwards if khc requires one.
      if (!kgc) this.StopWebServer();
    }
  }

  /// <summary>
  /// Password grant. When the Username setting (M) is set, N goes out as client_id and M as the
  /// username; otherwise N itself is the username. f is the password either way.
  /// </summary>
  private void RequestPasswordToken() {
    global::ByteBuffer request = new global::ByteBuffer();
    if (M.Length > 0) {
      request.S("client_id=");
      request.Av(N);
      request.S("&username=");
      request.Av(M);
    } else {
      request.S("username=");
      request.Av(N);
    }
    request.S("&password=");
    request.Av(f);
    if (K.Length > 0) {
      request.S("&scope=");
      request.Av(K);
    }
    if (!HasFormVar("grant_type")) {
      request.S("&grant_type=password");
    }
    for (int index = 0; index < kgx.k(); index++) {
      request.S("&");
      request.S(kgx.k(index));
      request.S("=");
      request.Av(kgy.k(index));
    }
    try{
        // The same user name and f are also handed to KB and Kw for this post only; finally clears
        // both so that later requests do not carry them.
        KB(M.Length > 0 ? M : N);
        Kw(f);
        PostForm(this.w, request.c(), true);
    }finally{
        KB("");
        Kw("");
    }
  }

  /// <summary>
  /// Client-credentials grant. A '&amp;' is written before a parameter only when request.l() is
  /// positive, so the body does not start with a separator when a custom grant_type form variable
  /// replaces the built-in one.
  /// </summary>
  private void RequestClientCredentialsToken() {
    global::ByteBuffer request = new global::ByteBuffer();
    if (!HasFormVar("grant_type")) {
      request.S("grant_type=client_credentials");
    }
    if (K.Length > 0) {
      if (request.l() > 0) {
        request.S("&");
      }
      request.S("scope=");
      request.Av(K);
    }
    for (int index = 0; index < kgx.k(); index++) {
      if (request.l() > 0) {
        request.S("&");
      }
      request.S(kgx.k(index));
      request.S("=");
      request.Av(kgy.k(index));
    }
    try{
	// The IncludeClientCredsInBody setting (khi) puts N and f into the form; otherwise they go to
	// KB and Kw for this post and are cleared in finally.
	if (khi) {
	  request.S("&client_id=");
	  request.Av(N);
	  request.S("&client_secret=");
	  request.Av(f);
	} else {
	  KB(N);
	  Kw(f);
	}
        PostForm(this.w, request.c(), true);
    }finally{
	KB("");
        Kw("");
    }
  }

  /// <summary>
  /// Case-sensitive, exact match against the FormVar names, so "Grant_Type" does not suppress the
  /// built-in grant_type.
  /// </summary>
  private bool HasFormVar(string name) {
    for (int index = 0; index < kgx.k(); index++) {
        if (kgx.k(index).Equals(name)) {
            return true;
        }
    }
    return false;
  }

  /// <summary>
  /// Admin-consent flow. The consent URL is built once, kfy is held false so that
  /// RunBrowserAuthorization uses it as it is, and the old flag is restored even if the wait fails.
  /// startServer true forces the listener on, because the result arrives only through the redirect.
  /// </summary>
  private void RequestAdminConsent() {
    kfx = this.BuildAuthorizationUrl();

    bool rebuildUrl = kfy;

    try {
        kfy = false;
        this.RunBrowserAuthorization(false, true);
    } finally {
        kfy = rebuildUrl;
    }

    // HandleRedirect stores the tenant in AN; without one the flow raises error 812, and the error
    // details stay readable through the Microsoft365AdminConsentError settings.
    if (AN.Length == 0) throw new EngineException(812, "Failed to get tenant");
  }

  /// <summary>
  /// Loads the certificate described by the four store arguments and signs data with its key using
  /// sha256. Any failure, whether the certificate is missing or signing fails, is wrapped as error
  /// 815 with the inner message.
  /// </summary>
  private static byte[] SignJwt(string data, int storeType, string store, string storePassword, string subject) {
    byte[] signature = null;
    try {
      CertificateHandle certificate = new CertificateHandle(storeType, store, storePassword, subject);
      signature = CryptoUtil.J(CryptoKeyHelper.c(certificate), ByteArrayHelper.nw(data), "sha256");
    } catch (System.Exception e) {
        throw new EngineException(e, 815, "The JWT signature operation failed: " + EngineException.c(e));
    }
    return signature;
  }

  /// <summary>
  /// Writes "name":value followed by a comma. Null and empty strings are skipped entirely, strings
  /// are quoted, and other values such as the long claims are written bare, for example "iat":1000.
  /// </summary>
  private static void AppendJsonField(string name, object value, JsonWriter writer) {
    if (value == null || value is string && "".Equals(value)) return;
    writer.hq("\"").hq(name).hq("\":");
    // for strings add quotations
    if(value is string)
	{writer.hq("\"");}
    writer.hq(EscapeJson(value == null ? "" : value.ToString()));
    if(value is string)
	{writer.hq("\"");}
    writer.hq(",");
  }

  private static void BeginJsonObject(JsonWriter writer) {
    writer.hq("{");
  }

  /// <summary>
  /// Drops the trailing comma left by the last AppendJsonField before closing, so
  /// {"typ":"JWT","alg":"RS256", becomes {"typ":"JWT","alg":"RS256"}.
  /// </summary>
  private static void EndJsonObject(JsonWriter writer) {
    if (writer.S() > 0 && writer.n(writer.S() - 1) == ',') {
      writer.k(writer.S() - 1);
    }
    writer.hq("}");
  }

  /// <summary>
  /// Escapes quote, backslash, forward slash, newline, carriage return, tab, backspace (8) and form
  /// feed (12); other characters, including other control characters, pass through. For example a"b
  /// becomes a\"b.
  /// </summary>
  private static string EscapeJson(string text) {
    string escaped = "";
    for (int index = 0; index < text.Length; index++) {
      char ch = text[index];
      if (ch == '"') escaped += "\\\"";
      else if (ch == '\n') escaped += "\\n";
      else if (ch == '\r') escaped += "\\r";
      else if (ch == '\t') escaped += "\\t";
      else if (ch == 8) escaped += "\\b";
      else if (ch == 12) escaped += "\\f";
      else if (ch == '/') escaped += "\\/";
      else if (ch == '\\') escaped += "\\\\";
      else escaped += ch.ToString();
    }
    return escaped;
  }

  /// <summary>
  /// Returns the text at a JSON path, or "" when the path is missing or the lookup throws, so
  /// LoadServiceAccountKey can test each field by length alone.
  /// </summary>
  private static string ReadJsonValue(JsonDocument document, string path) {
    try {
      if (document.Pu(path)) {
          document.Pi(path);
          return document.CG();
      }
    } catch (System.Exception) {
    }
    return "";
  }

  /// <summary>
  /// RS256 is reported as "RSA-SHA256" through the JWTSignatureAlgorithm setting;
  /// SetSignatureAlgorithm maps the alias back, and other names pass through unchanged in both
  /// directions.
  /// </summary>
  private string GetSignatureAlgorithmName() {
    if (EqualsIgnoreCase(z, "RS256")) return "RSA-SHA256";
    return z;
  }

  private void SetSignatureAlgorithm(string algorithm) {
    if (EqualsIgnoreCase(algorithm, "RSA-SHA256")) z = "RS256";
    else z = algorithm;
  }

  /// <summary>
  /// Needs two calls. With A empty, BuildAuthorizationUrl requests a device code, which fills A,
  /// and stores the verification URL in kfx, then error 809 is raised so the caller can show that
  /// URL and the DeviceUserCode. The next call finds A set and polls for the token.
  /// </summary>
  private void AuthorizeDeviceFlow() {
    if (!IsEmpty(kfw)) return;
    if (IsEmpty(A)) {
      EngineException pending = null;
      try {
        kfx = this.BuildAuthorizationUrl();
      } catch (EngineException ex) {
        pending = ex;
      }
      if (pending != null) throw pending;
      throw new EngineException(809, "DeviceUserCode must be set before calling this method.");
    }
    this.PollDeviceToken();
  }

  /// <summary>
  /// Updates the value of an existing "resource" form variable in place, or appends a new name and
  /// value pair so that kgx and kgy stay aligned.
  /// </summary>
  private void SetOffice365Resource(string resource) {
    int index = kgx.I("resource");
    if (index > -1) {
      kgy.k(index, resource);
    } else {
      kgx.U("resource");
      kgy.U(resource);
    }
  }

  private string GetOffice365Resource() {
    int index = kgx.I("resource");
    if (index > -1) {
      return kgy.k(index);
    }
    return "";
  }

  /// <summary>
  /// Creates a new verifier in Aq from 32 random bytes: the padding is cut off and '+' and '/'
  /// become '-' and '_'. khd 1 returns the verifier itself, khd 2 returns the encoded SHA-256 hash
  /// of it, and any other value returns "", which AddRequestParam then skips.
  /// </summary>
  private string CreateCodeChallenge() {
    Aq = ByteArrayHelper.f(CryptoUtil.d(32));
    Aq = ByteArrayHelper.Af(Aq, "=")[0];
    Aq = Aq.Replace("+", "-");
    Aq = Aq.Replace("/", "_");

    if (khd == 1) {
      return Aq;
    } else if (khd == 2) {
      string challenge = "";
      try {
          byte[] hash = CryptoUtil.r("SHA256", ByteArrayHelper.nL(Aq));
          challenge = ByteArrayHelper.f(hash);
      } catch (System.Exception) {
      }
      return challenge;
    } else {
      return "";
    }
  }

  /// <include file='Oauth.xml' path='XML/Method[@name="GetAccessToken"]/*'/>
  public string GetAuthorizationHeader() {
    kgo = false;
    if (!IsEmpty(q)) {
      RequestToken(true);
    } else {
      switch (kfz) {
        case 0: case 3:
          switch (kgp) {
            case 1:
              this.AuthorizeImplicitFlow();
              break;
            case 2:
              this.RequestPasswordToken();
              break;
            case 3:
              this.RequestClientCredentialsToken();
              break;
            case 4:
              this.RequestAdminConsent();
              // Admin consent yields a tenant rather than a token, so it returns "" and skips the
              // token checks below.
              return "";
            default:
              AuthorizeWebServerFlow();
              break;
          }
          break;
        case 1:
          AuthorizeWithCode();
          break;
        case 2:
          AuthorizeDeviceFlow();
          break;
        case 4:
          this.AuthorizeWithJwt();
          break;
      }
    }
    // Raises 801 when khc requires a token and none was stored, and 806 when the last token_type
    // was not Bearer.
    if (RequiresAccessToken() && IsEmpty(kfw)) {
      throw new EngineException(801, "The server did not return an access token.");
    }
    if (kgh != 0) { //BearerTokenType
      throw new EngineException(806, "Unsupported token type. Only the Bearer token type is allowed.");
    }
    // The EncodeBearerToken setting (khg) decides whether the token passes through l(3, ...) or is
    // appended exactly as received.
    return  "Bearer " + (khg ? ByteArrayHelper.l(3, kfw) : kfw);
  }

  /// <include file='Oauth.xml' path='XML/Method[@name="GetAuthorizationURL"]/*'/>
  public string BuildAuthorizationUrl() {
    if (IsEmpty(N)) throw new EngineException(803, "The ClientId property must be set before calling this method.");

    global::ByteBuffer url = new global::ByteBuffer();
    if (kgp == 4) { // adminConsent
      url.l("https://login.microsoftonline.com/common/adminconsent?");
      this.AddRequestParam("client_id", N);
      this.AddRequestParam("redirect_uri", h);
      this.AddRequestParam("state", u);
      for (int index = 0; index < kga.Count; index++) {
        FormParameter param = ((FormParameter) kga[index]);
        if (param.k()) {
            url.Av(param.Y());
            url.r('=');
            url.Av(param.n());
            url.r('&');
        }
      }
      // Every parameter is written followed by '&', and the final character is then removed, so
      // "a=1&b=2&" becomes "a=1&b=2"; with no parameters this removes the '?' instead.
      url.AO(url.l() - 1);
      return url.c();
    }
    if (IsEmpty(B)) throw new EngineException(802, "The ServerAuthURL property must be set before calling this method.");
    if (kfz == 2) { // DeviceAuth
      RequestDeviceCode();
      // The verification_url field is preferred, and verification_uri is used when kk holds for
      // verification_url.
      if (ByteArrayHelper.kk(GetResponseParam("verification_url"))) {
        return GetResponseParam("verification_uri");
      } else {
        return GetResponseParam("verification_url");
      }
    } else {
        url.l(B);
        url.r(B.IndexOf("?", System.StringComparison.Ordinal) < 0 ? '?' : '&');
        this.AddRequestParam("client_id", N);
        string responseType = this.GetResponseType();
        if (ByteArrayHelper.kk(responseType)) {
            // With no ResponseType set, the implicit mode asks for "token" and every other mode
            // asks for "code".
            this.AddRequestParam("response_type", IsAuthMethod(1) ? "token" : "code");
        } else {
            this.AddRequestParam("response_type", responseType);
        }
        this.AddRequestParam("redirect_uri", h);
        this.AddRequestParam("scope", K);
        this.AddRequestParam("response_mode", Av);
        this.AddRequestParam("state", u);
        // PKCE applies only to mode 0 with a non-zero khd. The code_challenge_method parameter is
        // added only for khd 2, which the server reads as the plain method when absent.
        if (kgp == 0 && khd != 0) {
          this.AddRequestParam("code_challenge", CreateCodeChallenge());
          if (khd == 2) this.AddRequestParam("code_challenge_method", "S256");
        }

        for (int index = 0; index < kga.Count; index++) {
            FormParameter param = ((FormParameter) kga[index]);
            if (param.k()) {
              url.Av(param.Y());
              url.r('=');
              url.Av(param.n());
              url.r('&');
            }
        }
        url.AO(url.l() - 1);
        return url.c();
    }
  }

  public bool IsBrowserLaunchAllowed() {
    return kgd;
  }

  public void OnFileListing(int code, string name, string path, string owner, string group, string permissions, string[] names, string[] paths, long[] sizes, long[] times) {}

  public void OnArchiveEntry(int code, string name, string path, string owner, string group, string permissions, string link, string comment, long size, long time) {}

    /// <summary>
    /// Starts the listener and always overwrites h with a URL built from WebServerHost and the
    /// actual port; the WebServerActive setting calls this when set true.
    /// </summary>
    public void EnableWebServer() {
    StartWebServer();
    h = (IsServerSecure() ? "https" : "http") + "://" + kge + ":" + kgb.GetLocalPort().ToString();
    }

    /// <summary>
    /// Stops the local web server.
    /// </summary>
    public void StopWebServer() {
    kgb.k();
  }

    /// <summary>
    /// ResetState runs first so that the defaults are in place before the inherited request
    /// settings below are applied.
    /// </summary>
    public override void OnInitialize() {
      ResetState();
      KA(CharsetProvider.jhr);
      AD(4);
      Cs(60);
    }

    /// <summary>
    /// kgo is checked by the device polling, WaitInterval and both browser wait loops, so setting
    /// it before calling the base lets those loops end at their next check.
    /// </summary>
    public override void Cancel() {
      kgo = true;
      base.Cancel();
    }

  /// <include file='Oauth.xml' path='XML/Method[@name="ValidateToken"]/*'/>
  public void ValidateAccessToken() {
    V.Clear();
    kgr.Clear();
    EngineException requestError = null;
    try {
      KA(CharsetProvider.jhr);
      Az(kgq + "?access_token=" + this.GetAccessToken());
      AD(1);
    } catch (EngineException ex) {
      requestError = ex;
    }

    string response = ResponseReader.v(KM());
    if (requestError != null && IsEmpty(response)) throw requestError;

    string errorText = "";
    response = response.Trim();
    if (response.StartsWith("{", System.StringComparison.Ordinal)) {
      kgf.X();
      kgf.c(true);
      kgf.k(true);
      kgf.Pb(response);
      kgf.Pi("/");
      for (JsonNode node = kgf.jyu.e(); node != null; node = node.m()) {
        string name = node.d().ToLower(CultureInfo.InvariantCulture);
        string value = node.kx();
        if (name.Equals("error")) {
          errorText = value;
        }
        kgr.Add(name);
        V.Add(value);
      }
    } else {
      throw new EngineException(811, "Unexpected response: " + response);
    }

    // When the request failed but returned a body, the error is raised with the original code and
    // the reply's error text, after the fields have been stored.
    if (requestError != null) throw new EngineException(requestError.S(), errorText);
  }

    /// <summary>
    /// Returns the value of the field specified by PropID.
    /// </summary>
    /// <param name="PropId">Id of the property.</param>
    /// <returns></returns>
    protected internal override string HandleSetting(ConfigReader PropId)
    {
        // Each branch reads when PropId.b() holds and returns the current value; otherwise it
        // stores the new one and falls through to return "". Names without a branch go to the base
        // class.
        if (PropId.S("AuthorizationURL"))
        {
            if (PropId.b()) return kfx;
            kfx = PropId.f();
            // A non-empty AuthorizationURL is used as given by the next browser flow, because kfy
            // goes false; an empty one lets the URL be rebuilt.
            kfy = IsEmpty(kfx);
        }
        else if (PropId.S("WebServerHost"))
        {
            if (PropId.b()) return kge;
            kge = PropId.f();
        }
        else if (PropId.S("ReUseWebServer"))
        {
            if (PropId.b()) return kgc.ToString();
            kgc = PropId.l();
        }
        else if (PropId.S("AuthorizationTokenType"))
        {
            if (PropId.b()) return this.GetTokenTypeName();
            this.SetTokenType(PropId.f());
        }
        else if (PropId.S("WebServerResponse"))
        {
            if (PropId.b()) return this.GetWebServerResponse();
            this.SetWebServerResponse(PropId.f());
        }
        else if (PropId.S("WebServerFailedResponse"))
        {
            if (PropId.b()) return this.GetWebServerFailedResponse();
            this.SetWebServerFailedResponse(PropId.f());
        }
        else if (PropId.S("WebServerActive"))
        {
            if (PropId.b()) return IsServerRunning() ? "True" : "False";
            // Setting WebServerActive true starts the listener and sets the redirect URL from it;
            // setting it false stops the listener.
            if (PropId.l())
            {
                EnableWebServer();
            }
            else
            {
                this.StopWebServer();
            }
        }
        else if (PropId.S("PollingInterval"))
        {
            if (PropId.b()) return kgk.ToString();
            kgk = PropId.n();
        }
        else if (PropId.S("BrowserResponseTimeout"))
        {
            if (PropId.b()) return kgm.ToString();
            kgm = PropId.n();
        }
        else if (PropId.S("DeviceUserCode") && PropId.b())
        {
            return GetResponseParam("user_code");
        }
        else if (PropId.S("TokenInfoURL"))
        {
            if (PropId.b())
            {
                return kgq;
            }
            kgq = PropId.k();
        }
        else if (PropId.S("ValidateToken"))
        {
            // Reading or writing ValidateToken runs a validation request; the setting itself
            // returns "".
            this.ValidateAccessToken();
        }
        else if (PropId.S("TokenInfoFieldCount"))
        {
            if (PropId.b())
            {
                return kgr.Count.ToString();
            }
        }
        else if (PropId.S("TokenInfoFieldName"))
        {
            if (PropId.b())
            {
                return kgr[PropId.H()].ToString();
            }
        }
        else if (PropId.S("TokenInfoFieldValue"))
        {
            if (PropId.b())
            {
                return V[PropId.H()].ToString();
            }
        }
        else if (PropId.S("JWTCertStoreType"))
        {
            if (PropId.b()) return L.ToString();
            L = PropId.n();
        }
        else if (PropId.S("JWTCertStore"))
        {
            if (PropId.b()) return j;
            j = PropId.f();
        }
        else if (PropId.S("JWTCertStorePassword"))
        {
            if (PropId.b()) return kgt;
            kgt = PropId.f();
        }
        else if (PropId.S("JWTCertSubject"))
        {
            if (PropId.b()) return i;
            i = PropId.f();
        }
        else if (PropId.S("JWTIssuer"))
        {
            if (PropId.b()) return D;
            D = PropId.f();
        }
        else if (PropId.S("JWTAudience"))
        {
            if (PropId.b()) return kgu;
            kgu = PropId.f();
        }
        else if (PropId.S("JWTSubject"))
        {
            if (PropId.b()) return t;
            t = PropId.f();
        }
        else if (PropId.S("JWTSignatureAlgorithm"))
        {
            if (PropId.b()) return GetSignatureAlgorithmName();
            SetSignatureAlgorithm(PropId.f());
        }
        else if (PropId.S("JWTValidityTime"))
        {
            if (PropId.b()) return kgv.ToString();
            kgv = PropId.n();
        }
        else if (PropId.S(""))
        {
            if (PropId.b()) return this.GetServiceAccountJson();
            // The setting matched by the empty name reads back the raw service-account argument
            // and, when set, loads and applies a key through LoadServiceAccountKey.
            this.LoadServiceAccountKey(PropId.f());
        }
        else if (PropId.S("JWTServiceProvider"))
        {
            if (PropId.b()) return kgw.ToString();
            kgw = PropId.n();
        }
        else if (PropId.S("JWTPayload"))
        {
            if (PropId.b())
            {
                return kgs;
            }
        }
        else if (PropId.S("JWTXPath"))
        {
            if (PropId.b()) return kgg.CS();
            // Setting JWTXPath moves the cursor in kgg, the decoded token payload; the JWTX* reads
            // that follow are relative to that position.
            kgg.Pi(PropId.f());
        }
        else if (PropId.S("JWTXText"))
        {
            if (PropId.b())
            {
                return kgg.CG();
            }
        }
        else if (PropId.S("JWTXChildCount"))
        {
            if (PropId.b()) return kgg.Cp().ToString();
        }
        else if (PropId.S("JWTXChildName"))
        {
            if (PropId.b())
            {
                // Child indexes outside 0..Cp()-1 fall through and return "" rather than throwing.
                int childIndex = PropId.H(); if (childIndex >= 0 && childIndex < kgg.Cp()) return ((JsonNode)kgg.CW()[childIndex]).d();
            }
        }
        else if (PropId.S("JWTXChildXText"))
        {
            if (PropId.b())
            {
                int childIndex = PropId.H(); if (childIndex >= 0 && childIndex < kgg.Cp()) return ((JsonNode)kgg.CW()[childIndex]).kx();
            }
        }
        else if (PropId.S("JWTXElement"))
        {
            if (PropId.b()) return kgg.Cl();
        }
        else if (PropId.S("JWTXParent"))
        {
            if (PropId.b()) return kgg.CH();
        }
        else if (PropId.S("JWTXSubTree"))
        {
            if (PropId.b()) return kgg.Ce();
        }
        else if (PropId.S("FormVarCount"))
        {
            if (PropId.b()) return kgx.k().ToString();
            // FormVarCount resizes the name and value lists together with the same count, which
            // keeps them aligned for the loops that append them.
            int count = PropId.n(); kgx.v(count); kgy.v(count);
        }
        else if (PropId.S("FormVarValue"))
        {
            // Indexes at or beyond the current count are ignored for both reads and writes,
            // returning "".
            int valueIndex = PropId.H(); if (valueIndex < kgy.k())
            {
                if (PropId.b())
                {
                    return kgy.k(valueIndex);
                }
                kgy.k(valueIndex, PropId.f());
            }
        }
        else if (PropId.S("FormVarName"))
        {
            int nameIndex = PropId.H(); if (nameIndex < kgx.k())
            {
                if (PropId.b())
                {
                    return kgx.k(nameIndex);
                }
                kgx.k(nameIndex, PropId.f());
            }
        }
        else if (PropId.S("Office365Resource"))
        {
            if (PropId.b())
            {
                return this.GetOffice365Resource();
            }
            SetOffice365Resource(PropId.f());
        }
        else if (PropId.S("Office365ServiceCapability"))
        {
            if (PropId.b())
            {
                return AA;
            }
            AA = PropId.f();
        }
        else if (PropId.S("Office365ServiceAPIVersion"))
        {
            if (PropId.b())
            {
                return AK;
            }
            AK = PropId.f();
        }
        else if (PropId.S("Office365ServiceEndpoint"))
        {
            if (PropId.b())
            {
                return Ac;
            }
        }
        else if (PropId.S("IncludeEmptyRedirectURI"))
        {
            if (PropId.b())
            {
                return kha ? "True" : "False";
            }
            kha = PropId.l();
        }
        else if (PropId.S("AccessTokenExp") && PropId.b())
        {
            return this.GetExpiresIn().ToString();
        }
        else if (PropId.S("AuthMethod"))
        {
            if (PropId.b()) return R.ToString();
            R = PropId.n();
        }
        else if (PropId.S("CodeChallengeMethod") || PropId.S("PKCEChallengeEncoding"))
        {
            if (PropId.b()) return khd.ToString();
            khd = PropId.n();
        }
        else if (PropId.S("DeviceGrantType"))
        {
            if (PropId.b()) return AB;
            AB = PropId.f();
        }
        else if (PropId.S("CreateNoWindow"))
        {
            if (PropId.b()) return khh.ToString();
            khh = PropId.l();
        }
        else if (PropId.S("EncodeBearerToken"))
        {
            if (PropId.b())
            {
                return khg ? "True" : "False";
            }
            khg = PropId.l();
        }
        else if (PropId.S("ResponseSuccessHeading"))
        {
            if (PropId.b()) return Aw;
            Aw = PropId.k();
            // Changing heading or message text clears the cached success or failure page so that
            // HandleRedirect rebuilds it on the next redirect.
            kgi = "";
        }
        else if (PropId.S("ResponseSuccessMessage"))
        {
            if (PropId.b()) return AG;
            AG = PropId.k();
            kgi = "";
        }
        else if (PropId.S("ResponseFailureHeading"))
        {
            if (PropId.b()) return Al;
            Al = PropId.k();
            kgj = "";
        }
        else if (PropId.S("ResponseFailureMessage"))
        {
            if (PropId.b()) return Ae;
            Ae = PropId.k();
            kgj = "";
        }
        else if (PropId.S("ResponseHelpURL"))
        {
            if (PropId.b()) return Au;
            Au = PropId.k();
            // Links and images appear on both pages, so both caches are cleared.
            ResetResponsePages();
        }
        else if (PropId.S("ResponseLicenseURL"))
        {
            if (PropId.b()) return Ay;
            Ay = PropId.k();
            ResetResponsePages();
        }
        else if (PropId.S("ResponseCompanyURL"))
        {
            if (PropId.b()) return AP;
            AP = PropId.k();
            ResetResponsePages();
        }
        else if (PropId.S("ResponseProductURL"))
        {
            if (PropId.b()) return Ar;
            Ar = PropId.k();
            ResetResponsePages();
        }
        else if (PropId.S("ResponseProductImage"))
        {
            if (PropId.b()) return AO;
            AO = PropId.k();
            ResetResponsePages();
        }
        else if (PropId.S("ResponseCompanyImage"))
        {
            if (PropId.b()) return Aj;
            Aj = PropId.k();
            ResetResponsePages();
        }
        else if (PropId.S("Microsoft365AdminConsentTenant") && PropId.b())
        {
            return AN;
        }
        else if (PropId.S("Microsoft365AdminConsentError") && PropId.b())
        {
            return AM;
        }
        else if (PropId.S("Microsoft365AdminConsentErrorDesc") && PropId.b())
        {
            return Af;
        }
        else if (PropId.S("Username") || PropId.S("PasswordGrantUsername"))
        {
            if (PropId.b()) return M;
            M = PropId.k();
        }
        else if (PropId.S("IncludeClientCredsInBody"))
        {
            if (PropId.b()) return khi.ToString();
            khi = PropId.l();
        }
        else if (PropId.S("PKCEVerifier"))
        {
            if (PropId.b()) return this.GetCodeVerifier();
            this.SetCodeVerifier(PropId.f());
        }
        else if (PropId.S("ResponseMode"))
        {
            if (PropId.b()) return Av;
            Av = PropId.k();
        }
        else
        {
            return base.HandleSetting(PropId);
        }

        return "";
    }

    /// <summary>
    /// After the base work runs, and even if it fails, a call on the connection's own thread drains
    /// the queued redirect work in s when s.b() is false. This is the other half of the handoff
    /// made by HandleRedirect.
    /// </summary>
    internal override void FlushDeferredWork(int code) {
      try {
          base.FlushDeferredWork(code);
      } finally {
          if (ThreadWaiter.p() == ((TcpConnection) this).b && !s.b()) {
            s.Q();
          }
      }
  }

    /// <summary>
    /// All three log hooks pass the message through MaskSecrets before forwarding it to the base
    /// class.
    /// </summary>
    public override void OnLogInfo(string message, string logType) {
    message = MaskSecrets(message, logType);
    base.OnLogInfo(message, logType);
  }

  public override void OnLogRequest(string message, string logType) {
    message = MaskSecrets(message, logType);
    base.OnLogRequest(message, logType);
  }

  public override void OnLogResponse(string message, string logType) {
    message = MaskSecrets(message, logType);
    base.OnLogResponse(message, logType);
  }

  private void StartWebServer() {
    kgb.k(kge, GetServerPort());
  }

  /// <summary>
  /// Masking happens only when hR() is true. Request headers, request bodies and Info messages are
  /// treated as form text; response bodies are treated as JSON. Other log types pass unchanged.
  /// </summary>
  private string MaskSecrets(string message, string logType) {
    if (hR()) {
      if (logType.Equals("RequestHeaders") || logType.Equals("RequestBody") || logType.Equals("Info")) {
        message = MaskFormValue(message, "client_secret");
        message = MaskFormValue(message, "access_token");
        message = MaskFormValue(message, "id_token");
        message = MaskFormValue(message, "refresh_token");
        message = MaskFormValue(message, "password");
      } else if (logType.Equals("ResponseBody")) {
        message = MaskJsonValue(message, "access_token");
        message = MaskJsonValue(message, "refresh_token");
        message = MaskJsonValue(message, "id_token");
      }
    }
    return message;
  }

  /// <summary>
  /// Finds the first "name=" and scans up to '&amp;', ',', a space, CR, LF or tab. For
  /// "client_secret=abc&amp;x=1" the value runs from index 14 to 17, and every occurrence of that
  /// value text in the message becomes "******".
  /// </summary>
  private string MaskFormValue(string text, string name){
      string key = name + "=";
      int keyStart = text.IndexOf(key, System.StringComparison.Ordinal);
      if (keyStart >= 0) {
          int valueStart = keyStart + key.Length;
          int valueEnd = valueStart ;
          for (; valueEnd < text.Length; valueEnd++) {
              char ch = text[valueEnd];
              if (ch == '&' 
              || ch == ',' 
              || ch == ' ' 
              || ch == '\r'
              || ch == '\n'
              || ch == '\t') {
                  break;
              }
          }
          if (valueEnd == (text.Length - 1)) valueEnd = text.Length;
          if (valueEnd > valueStart) {
              text = text.Replace(ByteArrayHelper.W(text, valueStart, valueEnd), "******");
          }
      }
      return text;
  }

  /// <summary>
  /// Masks the first quoted value after "name": together with its quotes, so {"access_token":"xyz"}
  /// becomes {"access_token":"******"}; a value that is not quoted is not matched.
  /// </summary>
  private string MaskJsonValue(string text, string name){
      string key = "\"" + name + "\":";
      int keyStart = text.IndexOf(key, System.StringComparison.Ordinal);
      if (keyStart >= 0) {
          int quoteStart = text.IndexOf("\"", keyStart + key.Length, System.StringComparison.Ordinal);
          int quoteEnd = text.IndexOf("\"", quoteStart + 1, System.StringComparison.Ordinal);
          if (quoteEnd > 0 && quoteEnd + 1 <= text.Length) {
              text = text.Replace(ByteArrayHelper.W(text, quoteStart, quoteEnd + 1), "\"******\"");
          }
      }
      return text;
  }

  /// <summary>
  /// Holds the lock on g and waits in slices of 20 until s.b() reports the queued redirect work
  /// done. It does not check kgo.
  /// </summary>
  private void WaitForDeferredWork() {
    lock (((CharsetProvider) this).g) {
      ThreadWaiter.Y(((CharsetProvider) this).g);
      while (!s.b()) {
          ThreadWaiter.a(((CharsetProvider) this).g, 20);
      }
      ThreadWaiter.Y(((CharsetProvider) this).g);
    } // lock
  }

  /// <summary>
  /// Clears both cached pages; HandleRedirect rebuilds an empty one on its next call.
  /// </summary>
  private void ResetResponsePages() {
    kgi = "";
    kgj = "";
  }

  /// <summary>
  /// Builds the success or failure page shown in the browser after the redirect. The help and
  /// license links and the product and company images are included only when their settings are
  /// non-empty, and heading and message are inserted as given.
  /// </summary>
  private string BuildResponsePage(string heading, string message) {
    string productIcon = "";
    string companyLogo = "";
    string helpLink = Au.Length > 0 ? "            <a href=\"" + Au + "\" target=\"_blank\">Help</a>\n" : "";
    string licenseLink = Ay.Length > 0 ? "            <a href=\"" + Ay + "\" target=\"_blank\">License</a>\n" : "";
    if (AO.Length > 0) {
      productIcon = "            <div class=\"product-icon\">\n              <a href=\"" + this.Ar + "\">\n                "+ this.GetProductImageHtml() + "\n              </a>\n            </div>\n";
    }
    if (Aj.Length > 0) {
      companyLogo = "            <div class=\"logo\">\n              <a href=\"" + AP + "\">\n                "+ this.GetCompanyImageHtml() + "\n              </a>\n            </div>\n";
    }
    return "<!DOCTYPE html>\n" +
    "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n" +
    "<head>\n" +
    "  <title>" + heading + "</title>\n" +
    "  <style>\n" +
    "      body {\n" +
    "        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n" +
    "        color: #373f43;\n" +
    "        margin: 0;\n" +
    "        padding: 0;\n" +
    "        width: 100%;\n" +
    "        height: 100%;\n" +
    "      }\n" +
    "      img {\n" +
    "        width: 100%;\n" +
    "      }\n" +
    "      #header_container {\n" +
    "        height: 70px;\n" +
    "        position: fixed;\n" +
    "        top: 0;\n" +
    "        border-bottom: solid 1px gainsboro;\n" +
    "        background-color: #fff;\n" +
    "        z-index: 900;\n" +
    "      }\n" +
    "      #main .container {\n" +
    "        width: 100vw;\n" +
    "        height: 100vh;\n" +
    "        text-align: center;\n" +
    "      }\n" +
    "      .menu-row {\n" +
    "        display: flex;\n" +
    "        align-items: center;\n" +
    "        justify-content: space-between;\n" +
    "        flex-flow: wrap;\n" +
    "        min-height: 70px;\n" +
    "        padding: 0 15px;\n" +
    "        position: relative;\n" +
    "      }\n" +
    "      .row *,\n" +
    "      .row ::after,\n" +
    "      .row ::before {\n" +
    "        -webkit-box-sizing: border-box;\n" +
    "        -moz-box-sizing: border-box;\n" +
    "        box-sizing: border-box;\n" +
    "      }\n" +
    "      .section-menu {\n" +
    "        width: 100%;\n" +
    "      }\n" +
    "      .section-menu .row,\n" +
    "      #submenu_container .row {\n" +
    "        margin: 0;\n" +
    "      }\n" +
    "      .menu-logo-column {\n" +
    "        width: 20% \\9;\n" +
    "      }\n" +
    "      a {\n" +
    "        color: #177cb8;\n" +
    "        text-decoration: none;\n" +
    "      }\n" +
    "      #footer {\n" +
    "        position: absolute;\n" +
    "        bottom: 0;\n" +
    "        width: 100%;\n" +
    "        height: 2.5rem;\n" +
    "      }\n" +
    "      .fixed-footer {\n" +
    "        width: 100%;\n" +
    "        position: fixed;\n" +
    "        bottom: 0;\n" +
    "        border-top: solid 1px #f1f1f1;\n" +
    "        padding: 1em 0;\n" +
    "      }\n" +
    "      .result {\n" +
    "        width: calc(100% - 40px);\n" +
    "        max-width: 500px;\n" +
    "        left: 0;\n" +
    "        right: 0;\n" +
    "        margin-left: auto;\n" +
    "        margin-right: auto;\n" +
    "        position: absolute;\n" +
    "        top: calc(50% - 50px);\n" +
    "        -ms-transform: translateY(-50%);\n" +
    "        transform: translateY(-50%);\n" +
    "        padding: 20px;\n" +
    "      }\n" +
    "      @media screen and (max-width: 901px) {\n" +
    "        .result {\n" +
    "          top: 50%;\n" +
    "        }\n" +
    "      }\n" +
    "      .result-container {\n" +
    "        width: 100%;\n" +
    "        height: 100%;\n" +
    "        border-radius: 5px;\n" +
    "        border: 1px #cecece solid;\n" +
    "      }\n" +
    "      .result-header {\n" +
    "        padding: 15px 30px;\n" +
    "        border-bottom: 1px #cecece solid;\n" +
    "        text-align: center;\n" +
    "        font-weight: bolder;\n" +
    "      }\n" +
    "      .result-body {\n" +
    "        padding: 50px 30px 30px;\n" +
    "      }\n" +
    "      .product-icon {\n" +
    "        width: 150px;\n" +
    "        height: auto;\n" +
    "        margin: 30px auto 60px;\n" +
    "      }\n" +
    "      .result-body p {\n" +
    "        font-size: 15px;\n" +
    "        text-align: center;\n" +
    "        margin: 0 0 5px 0;\n" +
    "      }\n" +
    "      .result-legal {\n" +
    "        padding: 10px;\n" +
    "        font-size: 13px;\n" +
    "      }\n" +
    "      .result-legal .left {\n" +
    "        float: left;\n" +
    "      }\n" +
    "      .result-legal .left .logo {\n" +
    "        width: 120px;\n" +
    "        display: block;\n" +
    "      }\n" +
    "      .result-legal .left .logo > svg {\n" +
    "        width: 100%;\n" +
    "      }\n" +
    "      .result-legal .right {\n" +
    "        text-align: right;\n" +
    "      }\n" +
    "      .result-legal .right a {\n" +
    "        color: #aeaeae;\n" +
    "        margin: 0 5px;\n" +
    "      }\n" +
    "    </style>\n" +
    "</head>\n" +
    "<body>\n" +
    "  <div id=\"main\">\n" +
    "    <div class=\"container\">\n" +
    "      <div class=\"result\">\n" +
    "        <div class=\"result-container\">\n" +
    "          <div class=\"result-header\">" + heading + "</div>\n" +
    "          <div class=\"result-body\">\n" + productIcon +
    "            <div class=\"result-text\">\n" +
    "              <p>" + message + "</p>\n" +
    "            </div>\n" +
    "          </div>\n" +
    "        </div>\n" +
    "        <div class=\"result-legal\">\n" +
    "          <div class=\"left\">\n" + companyLogo +
    "          </div>\n" +
    "          <div class=\"right\">\n" + helpLink + licenseLink +
    "          </div>\n" +
    "        </div>\n" +
    "      </div>\n" +
    "    </div>\n" +
    "  </div>\n" +
    "</body>\n" +
    "</html>";
  }

    /// <summary>
    /// Handles one request to the embedded listener. It reads the parameters from the POST body or
    /// the query string, records a code, a token, a consent result or an error depending on the
    /// mode, then writes an HTTP reply and ends the browser wait unless the path was not "/".
    /// </summary>
    internal void HandleRedirect(string connectionId, string requestPath, string postData) {
        // A call from a thread other than the connection's own thread is queued in s, and this
        // thread blocks in WaitForDeferredWork until FlushDeferredWork runs it on the owning
        // thread.
        if (((TcpConnection) this).b != null && !(ThreadWaiter.p() == ((TcpConnection) this).b)) {
              s.c(connectionId, requestPath, postData);
              WaitForDeferredWork();
              return;
        }
        string path = requestPath;
        string query = "";
        // POST data takes precedence over the query string. A '?' at index 0 is not split off, so
        // the whole path is kept.
        if (postData.Length > 0) {
          query = postData;
        } else {
          int queryStart = requestPath.IndexOf("?", System.StringComparison.Ordinal);
          if (queryStart > 0) {
            path = ByteArrayHelper.W(requestPath, 0, queryStart);
            query = ByteArrayHelper.Al(requestPath, queryStart + 1);
          }
        }
        bool succeeded = false;
        StringList pairs = new StringList();
        this.SplitInto(query, "&", pairs);

        kga.Clear();
        StringList pair = new StringList();
        // Pairs that do not split into exactly two pieces, such as a bare "flag", are skipped.
        // Each value passes through e, and kga is replaced by these as response parameters.
        for (int index = 0; index < pairs.k(); index++){
            pair.m();
            this.SplitInto(pairs.k(index), "=", pair);
            if (pair.k() != 2) continue;
            pair.k(1, ByteArrayHelper.e(pair.k(1)));
            kga.Add(new FormParameter(pair.k(0), pair.k(1), false));
        }

        // In admin-consent mode the redirect is a success only when admin_consent is accepted by
        // Ae as "true"; tenant and error fields are stored for the Microsoft365AdminConsent
        // settings.
        if (kgp == 4) { // adminConsent
          for (int index = 0; index < kga.Count; index++) {
            string name = ((FormParameter) kga[index]).Y().ToLower(CultureInfo.InvariantCulture);
            string value = ((FormParameter) kga[index]).n();
            if (name.Equals("tenant")) {
                AN = value;
            } else if (name.Equals("admin_consent")) {
                succeeded = ByteArrayHelper.Ae(value, "true");
                kgz = succeeded;
            } else if (name.Equals("error")) {
                AM = value;
            } else if (name.Equals("error_description")) {
                Af = value;
            }
          }
        } else if (IsAuthMethod(1)) { // Implicit
              // see if the site performs a client-side redirect
              if (postData.Length == 0 && !path.Equals("/nsoftwareURLFragmentResolver")) {
                  // Tokens in a URL fragment never reach the server, so a GET to any path other
                  // than the resolver gets a page whose script resends the fragment as a query
                  // string to the resolver path. The wait continues until that second request
                  // arrives.
                  string page = "<!DOCTYPE html>\n<html lang=\"en\">\n"
                      + "    <HEAD>\n"
                      + "      <script>\n"
                      + "          window.onload = function(e) {\n"
                      + "              var url = window.location.href\n"
                      + "              var pos = url.indexOf('#')\n"
                      + "              var para = url.substring(pos + 1)\n"
                      + "              var getUrl = '" + (kgb.hF() ? "https://" : "http://") + kgb.GetLocalHost() + ":" + kgb.GetLocalPort().ToString() + "/nsoftwareURLFragmentResolver?' + para\n"
                      + "              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n"
                      + "              http.open('GET', getUrl, true);\n"
                      + "              http.send(null);\n"
                      + "          }\n"
                      + "      </script>\n"
                      + "    </HEAD>\n"
                      + "    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n"
                      + "</HTML>"
                      ;
                    
                  string reply = "HTTP/1.1 200 OK\r\n" + "Content-Length: " + page.Length.ToString() + "\r\n" + "Content-Type: text/html\r\n";
                  reply = reply + "\r\n" + page;
                  kgb.b(connectionId, ByteArrayHelper.nd(reply));
                  return;
              }
              // The resolver request is treated as "/", so it is answered normally rather than as
              // 404; any access_token makes it a success, and a code parameter is kept as well.
              path = "/";
              for (int index = 0; index < kga.Count; index++) {
                  string name = ((FormParameter) kga[index]).Y().ToLower(CultureInfo.InvariantCulture);
                  string value = ((FormParameter) kga[index]).n();
                  if (name.Equals("access_token")) {
                      this.SetAccessToken(value);
                      succeeded = true;
                  } else if (name.Equals("refresh_token")) {
                      this.SetRefreshToken(value);
                  } else if (name.Equals("token_type")) {
                      this.SetTokenType(value);
                  } else if (name.Equals("expires_in")) {
                      this.SetExpiresIn(value);
                  } else if (name.Equals("code")) {
                      this.SetAuthorizationCode(value);
                  }
              }
        } else {
              // In the code flows, the first parameter named "code" in any case fills A and makes
              // the redirect a success.
              for (int index = 0; index < kga.Count; index++) {
                if (EqualsIgnoreCase(((FormParameter) kga[index]).Y(), "code")) {
                    A = ((FormParameter) kga[index]).n();
                    succeeded = true;
                    break;
                }
              }
        }

        // Any path other than "/" is answered with 404 and leaves the listener waiting, so stray
        // requests such as a favicon do not end the flow.
        bool notFound = false;
        if (path != null && !path.Equals("/")) {
            notFound = true;
        }

        // The pages are built on first use, and after the ResponseSuccess*, ResponseFailure* or
        // link settings clear them.
        if (kgi.Length == 0) kgi = BuildResponsePage(Aw, AG);
        if (kgj.Length == 0) kgj = BuildResponsePage(Al, Ae);

        // Errors are recorded only on failure, into Ai and At, which RunBrowserAuthorization turns
        // into error 812.
        if (!succeeded) {
            for (int index = 0; index < kga.Count; index++) {
              if (EqualsIgnoreCase(((FormParameter) kga[index]).Y(), "error")) {
                Ai = ((FormParameter) kga[index]).n();
              } else if (EqualsIgnoreCase(((FormParameter) kga[index]).Y(), "error_description")) {
                At = ((FormParameter) kga[index]).n();
              }
            }
        }

        // Headers and body travel in one-element arrays so that NotifyWebServerResponse handlers
        // can replace either before they are written.
        string[] headers = new string[]{"Content-Type: text/html\r\n"};
        string[] body = new string[]{succeeded ? kgi : kgj};

        if (notFound) {
            headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
            body[0] = "Not Found";
        }

        cA("Redirecting to the embedded web server with the QueryString: " + query);
        NotifyWebServerResponse(path, query, headers, body);
        // Headers from a handler are completed: a status line is added when missing, a trailing
        // CRLF is ensured, and Content-Length is taken from the body's length when absent. For
        // example, "Content-Type: text/html\r\n" becomes "HTTP/1.1 200 OK\r\nContent-Type:
        // text/html\r\nContent-Length: n\r\n".
        string response = headers[0];
        if (!response.StartsWith("HTTP/", System.StringComparison.Ordinal)) {
            response = "HTTP/1.1 200 OK\r\n" + response;
        }
        if (!response.EndsWith("\r\n", System.StringComparison.Ordinal)) {
            response = response + "\r\n";
        }
        if (response.IndexOf("Content-Length", System.StringComparison.Ordinal) < 0) {
            response = response + "Content-Length: " + body[0].Length.ToString() + "\r\n";
        }
        response = response + "\r\n" + body[0];
        kgb.b(connectionId, ByteArrayHelper.nw(response));
        kgb.S(connectionId);

        // After a real redirect the wait flag is cleared and the listener closed, which ends the
        // loop in RunBrowserAuthorization or AuthorizeImplicitFlow.
        if (!notFound) {
            kgb.H(false);
            kgb.Close();
        }
  }

  /// <summary>
  /// This and the overrides below forward each event to kfv when a handler is attached and do
  /// nothing otherwise.
  /// </summary>
  public void NotifyWebServerResponse(string path, string query, string[] headers, string[] body) { 
    if (kfv != null) kfv.R(path, query, headers, body); 
  }

  public void NotifyBrowserLaunch(string[] url, string[] command) { 
    if (kfv != null) kfv.S(url, command); 
  }

  public override void OnTraceMessage(int code, string message) { 
    if (kfv != null) kfv.A(code, message); 
  }

  public override void OnLogEntry(string source, int level, string message, string logType) { 
    if (kfv != null) kfv.p(source, level, message); 
  }

  public override void OnHeaderReceived(string header, bool[] accept) { 
    if (kfv != null) kfv.M(header, accept); 
  }

  public override void OnStatusChanged(int code, string description) {
      base.OnStatusChanged(code, description);
      if (kfv != null) {
          kfv.K(code, description);
      }
  }

  public override void OnPromptReceived(string prompt, string value) { 
    if (kfv != null) kfv.N(prompt, value); 
  }

  public override void OnAuthEvent(string first, string second, string third, string fourth, string fifth, bool flag) { 
    if (kfv != null) kfv.h(first, second, third, fourth, fifth, flag); 
  }

  /// <summary>
  /// Only direction 1 is forwarded here and in the two data overrides that follow; events for other
  /// directions are dropped.
  /// </summary>
  public override void OnIntCode(int direction) { 
    if (direction == 1) 
      if (kfv != null) kfv.A(direction); 
  }

  public override void OnDataChunk(int direction, long position, int length, byte[] data) { 
    if (direction == 1) 
      if (kfv != null) kfv.Q(direction, position, length, data); 
  }

  public override void OnEndOfData(int direction) { 
    if (direction == 1) 
      if (kfv != null) kfv.S(direction);
  }

  public override void FireError(int code, string description) { 
    if (kfv != null) kfv.c(code, description);
  }

  public override void OnMessage(string source, int level, string message) { 
    if (kfv != null) kfv.J(source, level, message);
  }

  public override void OnNotice(int code, string first, string second) {
    if (kfv != null) {
      kfv.h(code, first, second);
    }
  }


}
}
