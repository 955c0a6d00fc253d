/*
 * Obtains OAuth 2.0 access tokens and hands them back, usually as a "Bearer ..." header value,
 * through YQ. YQ chooses a flow from clientProfile and grantType: authorization code through a
 * browser and the embedded web server, implicit, password, client credentials, admin consent,
 * device polling or a signed JWT assertion. A held refresh token overrides that choice. Token
 * requests go through PostTokenRequest, which rebuilds the shared parameters list from the JSON
 * reply and copies the recognised fields into state; Yb reads request entries from the same list
 * to build the authorization URL. Browser flows start the server, launch a browser and pump the
 * server until V handles the redirect and writes an HTML result page. WB exposes named settings,
 * and the overrides at the end forward events to the owning McL while masking secrets in logged
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;

namespace ipw240P {
  /// <summary>
  /// Holds the whole state of one authorization session. parameters carries values both ways:
  /// request entries feed the authorization URL, and response entries come from the token endpoint
  /// or the browser redirect.
  /// </summary>
  internal sealed class MyW : MNJ {
    private string accessToken;
    private string authorizationCode;
    private string scope;
    private string authorizationUrl;
    private string clientId;
    private string clientSecret;
    private string refreshToken;
    private string returnUrl;
    private string serverAuthUrl;
    private string serverTokenUrl;
    /// <summary>
    /// Reused for every JSON reply (token, discovery and token-info). Each use starts with SS(), so
    /// only the latest reply can be navigated.
    /// </summary>
    private Moc jsonParser;
    /// <summary>
    /// Holds the decoded payload of an access token shaped like a JWT. The JWTX* settings in WB
    /// read and move its position.
    /// </summary>
    private Moc jwtParser;
    /// <summary>
    /// Set by AuthorizeJwt, or by RequestToken when it builds a client assertion; it is sent as
    /// assertion or client_assertion.
    /// </summary>
    private string jwtAssertion;

    /// <summary>
    /// Stays null unless the component passed to the constructor is an McL. Every Fire* forward at
    /// the end of the class then does nothing.
    /// </summary>
    private McL owner = null;
    /// <summary>
    /// While true, the browser flows recompute authorizationUrl with Yb. Setting a non-empty
    /// AuthorizationURL clears it, so the supplied URL is used once, and each flow sets it back to
    /// true afterwards.
    /// </summary>
    private bool rebuildAuthorizationUrl = true;
    private string username = "";
    /// <summary>
    /// Values 0 and 3 dispatch on grantType in YQ, and 3 also blanks the browser launch command. 1
    /// runs AuthorizeApplication, 2 the device flow and 4 the JWT assertion flow.
    /// </summary>
    private int clientProfile = 0;
    /// <summary>
    /// Entries whose q() is true are request parameters emitted into the authorization URL; the
    /// rest are response values. PostTokenRequest and V clear the whole list, so request parameters
    /// added earlier are lost after any token reply or redirect.
    /// </summary>
    private eaa parameters = new eaa();
    private Myx webServer = null;
    private MyS redirectDispatcher = null;
    private bool reuseWebServer = true;
    /// <summary>
    /// Returned by YN. Both browser-launching flows throw 816 when it is false.
    /// </summary>
    protected internal bool I = true;
    private string webServerHost = "localhost";
    /// <summary>
    /// 0 is Bearer and 1 is MAC. YQ refuses to return anything but Bearer.
    /// </summary>
    private int tokenType = 0;
    private string webServerResponse = "";
    private string webServerFailedResponse = "";
    /// <summary>
    /// Seconds between device-token polls. RequestDeviceCode replaces it with the server's
    /// "interval" when one is given.
    /// </summary>
    private int pollingInterval = 5;
    /// <summary>
    /// Filled from expires_in. PollDeviceToken counts it down by pollingInterval per poll, so it is
    /// also the device flow's polling budget.
    /// </summary>
    private int accessTokenExp = 1000;
    /// <summary>
    /// 0 disables the timeout. Otherwise the browser wait ends with error 201 once eaJ.n() passes
    /// browserResponseDeadline, which is eaJ.n() + timeout * base.M taken when waiting starts.
    /// </summary>
    private int browserResponseTimeout = 0;
    private long browserResponseDeadline = 0;
    /// <summary>
    /// Set by TB and cleared at the start of YQ and in ResetState. Every wait loop checks it, so TB
    /// ends a pending wait.
    /// </summary>
    private bool interrupted = false;
    /// <summary>
    /// Selects the flow under profiles 0 and 3: 1 implicit, 2 password, 3 client credentials, 4
    /// admin consent, anything else the authorization code exchange.
    /// </summary>
    private int grantType = 0;
    private string stateParam = "";
    private string responseType = "";
    private string tokenInfoUrl = "";
    private eaa tokenInfoFieldNames = new eaa();
    private eaa tokenInfoFieldValues = new eaa();
    private string jwtPayload = "";
    private int jwtCertStoreType = 0;
    private string jwtCertStore = "";
    private string jwtCertStorePassword = "";
    private string jwtCertSubject = "*";
    private string jwtSubject = "";
    private string jwtIssuer = "";
    private string jwtAudience = "";
    private string jwtSignatureAlgorithm = "";
    /// <summary>
    /// Seconds added to the issue time to form the JWT exp claim.
    /// </summary>
    private int jwtValidityTime = 3600;
    private string jwtJson = "";
    /// <summary>
    /// 0 sends the JWT as an "assertion" grant. 1 sends it as client_assertion, adds an x5t header
    /// and makes issuer and subject default to clientId.
    /// </summary>
    private int jwtServiceProvider = 0;
    /// <summary>
    /// Index-aligned with formVarValues. The extra form fields here are appended to token requests,
    /// and a "grant_type" entry suppresses the built-in grant_type.
    /// </summary>
    private euo formVarNames = new euo();
    private euo formVarValues = new euo();
    private string office365ServiceCapability = "";
    private string office365ServiceApiVersion = "";
    private string office365ServiceEndpoint = "";
    private string adminConsentTenant = "";
    private bool adminConsentGranted = false;
    private string adminConsentError = "";
    private string adminConsentErrorDesc = "";
    /// <summary>
    /// When true (the default), redirect_uri is sent in the code exchange even if returnUrl is
    /// empty.
    /// </summary>
    private bool includeEmptyRedirectUri = true;
    private bool reservedOption = false;
    private bool requireAccessToken = true;
    /// <summary>
    /// 1 passes the client credentials through Ij, SZ and OU instead of the form body in
    /// RequestToken.
    /// </summary>
    private int authMethod = 0;
    /// <summary>
    /// 0 disables PKCE, 1 sends the verifier itself as the challenge, and 2 sends its SHA256 hash
    /// with code_challenge_method S256.
    /// </summary>
    private int pkceMethod = 0;
    private string pkceVerifier = "";
    private string reservedText = "";
    private bool reservedFlag = false;
    private IList<string> reservedList1 = new List<string>();
    private IList<string> reservedList2 = new List<string>();
    private string deviceGrantType = "http://oauth.net/grant_type/device/1.0";
    /// <summary>
    /// When true, YQ passes the token through euT.m(3, ...) before prefixing "Bearer ".
    /// </summary>
    private bool encodeBearerToken = true;
    /// <summary>
    /// Passed to ND as the CreateNoWindow flag for the browser launch process.
    /// </summary>
    private bool createNoWindow = true;
    /// <summary>
    /// These page texts, links and images feed BuildResponsePage. Changing any of them through WB
    /// clears the cached pages, and V rebuilds them on the next redirect.
    /// </summary>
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
    private string responseMode = "";
    private string authError = "";
    private string authErrorDescription = "";
    /// <summary>
    /// When true, the client credentials flow puts client_id and client_secret in the form body
    /// instead of passing them to SZ and OU.
    /// </summary>
    private bool includeClientCredsInBody = false;



    /// <summary>
    /// The web server, redirect dispatcher and both parsers are created with this instance as their
    /// component, so their callbacks reach V and the overrides below.
    /// </summary>
    public MyW(object component, object context) : base (component, context) {
      if (component is McL) {
        owner = (McL)component;
      }
      webServer = new Myx(this, context);
      redirectDispatcher = new MyS(this, context);
      jsonParser = new Moc(this, context);
      jwtParser = new Moc(this, context);
      Im(1);
      successHeading = "Authorization Successful";
      successMessage = "Access to your account was successfully authorized. You may now close this window.";
      failureHeading = "Authorization Failed";
      failureMessage = "Access to your account could not be authorized. Please check your user and connection details and try again.";
      // The links and images are still empty at this point, so the default pages carry neither;
      // later changes clear them for lazy rebuilding in V.
      webServerResponse = BuildResponsePage(successHeading, successMessage);
      webServerFailedResponse = BuildResponsePage(failureHeading, failureMessage);
      // ResetState supplies the working defaults, such as tokenInfoUrl, RS256 and the device grant
      // type, for fields declared only with empty values.
      ResetState();
    }

    public string h() {
      return accessToken;
    }

    public void g(string value) {
      accessToken = value;
    }

    public int t() {
      return ti();
    }

    public string Y() {
      return authorizationCode;
    }

    public void h(string value) {
      authorizationCode = value;
    }

    public string g() {
      return scope;
    }

    public void i(string value) {
      scope = value;
    }

    public string i() {
      return clientId;
    }

    public void P(string value) {
      clientId = value;
    }

    public int m() {
      return clientProfile;
    }

    public void n(int value) {
      clientProfile = value;
    }

    public string s() {
      return pkceVerifier;
    }

    public void J(string value) {
      pkceVerifier = value;
    }

    public string b() {
      return clientSecret;
    }

    public void R(string value) {
      clientSecret = value;
    }

    public int R() {
      return grantType;
    }

    /// <summary>
    /// Out-of-range values fall back to 0. For example, e(7) leaves grantType at 0, the
    /// authorization code flow.
    /// </summary>
    public void e(int value) {
      grantType = value;
      
      if (grantType < 0 || grantType > 4) grantType = 0;
    }

    public eaa V() {
      return parameters;
    }

    public string e() {
      return refreshToken;
    }

    public void A(string value) {
      refreshToken = value;
    }

    public string th() {
      return returnUrl;
    }

    public void k(string value) {
      returnUrl = value;
    }

    public string tt() {
      return serverAuthUrl;
    }

    public void l(string value) {
      serverAuthUrl = value;
    }

    public string tY() {
      return serverTokenUrl;
    }

    public void u(string value) {
      serverTokenUrl = value;
    }

    /// <summary>
    /// Matching ignores case, and any value other than "bearer" or "mac" leaves tokenType
    /// unchanged.
    /// </summary>
    public void t(string value) {
      value = value.ToLower(CultureInfo.InvariantCulture);
      if (value.Equals("bearer")) {
        tokenType = 0;
      } else if (value.Equals("mac")) {
        tokenType = 1;
      }
    }

    public string tg() {
      switch (tokenType) {
        case 0:
          return "Bearer";
        case 1:
          return "MAC";
      }
      return "Unknown";
    }

    public int ti() {
      return accessTokenExp;
    }

    /// <summary>
    /// Null or empty input keeps the previous expiry, so a reply without expires_in does not reset
    /// it.
    /// </summary>
    private void SetAccessTokenExp(string value) {
      if (!IsEmpty(value)) {
        accessTokenExp = ((euP)this).P(value);
      }
    }

    public string tm() {
      return jwtJson;
    }
    
    /// <summary>
    /// Keeps the raw value, then reads a JSON key file. The value is first tried as a file, as hn
    /// does; otherwise it is parsed as JSON text. Present fields overwrite the cert store, issuer,
    /// client id, token URL and auth URL, and missing ones leave the old values. An exception stops
    /// reading further fields but keeps those already copied.
    /// </summary>
    public void q(string value) {
      jwtJson = value;
      string json = value;
      eag reader = null;
      try {
        if (new eaV(json).X()) {
          reader = new eag(new eaV(json));
          byte[] bytes = new byte[(int) reader.WK()];
          reader.Br(bytes, 0, bytes.Length);
          json = euT.JH(bytes);
        }
        
        // A separate parser with no component is used so that parsing here leaves jsonParser's
        // current reply intact.
        Moc moc = new Moc(null, new object());
        moc.xN(true);
        moc.xB(true);
        moc.xr(json);
        // A private key found here replaces the certificate store settings: store type 7, no
        // password, any subject.
        string text = ReadJsonValue(moc, "/json/private_key");
        if (text.Length > 0) {
          jwtCertStore = text;
          jwtCertStoreType = 7;
          jwtCertStorePassword = "";
          jwtCertSubject = "*";
        }
        string text2 = ReadJsonValue(moc, "/json/client_email");
        if (text2.Length > 0) {
          jwtIssuer = text2;
        }
        string text3 = ReadJsonValue(moc, "/json/client_id");
        if (text3.Length > 0) {
          clientId = text3;
        }
        // token_uri serves as both the token endpoint and the JWT audience claim.
        string text4 = ReadJsonValue(moc, "/json/token_uri");
        if (text4.Length > 0) {
          serverTokenUrl = text4;
          jwtAudience = text4;
        }
        string text5 = ReadJsonValue(moc, "/json/auth_uri");
        if (text5.Length > 0) {
          serverAuthUrl = text5;
        }
      } catch (Exception) {

      } finally {
        // The reader is closed even when parsing failed, and errors from closing are ignored.
        if (reader != null) {
          try {
            reader.WL();
          } catch (Exception) {
          }
          reader = null;
        }
      }
    }

    public bool ts() {
      return webServer.xB();
    }

    public void hg(bool value) {
      webServer.vT(value);
    }

    public int tK() {
      return webServer.SQ();
    }

    public void hh(int value) {
      webServer.Oa(value);
    }

    public MQT tQ() {
      return webServer.xx();
    }

    public void hC(MQT value) {
      webServer.vr(value);
    }

    public string tb() {
      return responseType;
    }

    public void hi(string value) {
      responseType = value;
    }

    public bool tN() {
      return requireAccessToken;
    }

    public string tx() {
      return webServerResponse;
    }

    public void hD(string value) {
      webServerResponse = value;
    }

    public string tR() {
      return webServerFailedResponse;
    }

    public void hP(string value) {
      webServerFailedResponse = value;
    }

    public string tf() {
      return hn(productImage);
    }

    public string tV() {
      return hn(companyImage);
    }

    public bool ta() {
      return pkceMethod != 0;
    }

    /// <summary>
    /// true selects method 2 (S256) and false turns PKCE off. ta reports true for method 1 as well.
    /// </summary>
    public void hf(bool value) {
      pkceMethod = value ? 2 : 0;
    }

    protected internal bool tL() {
      return webServer.Sr();
    }

    /// <summary>
    /// Turns an image reference into HTML. An http or https URL becomes an img tag that points at
    /// it. An existing file is read fully: a name ending in ".svg" (case-sensitive) is returned as
    /// inline text, and any other file is embedded as a PNG data URI. Otherwise the result is null,
    /// which concatenates as nothing in BuildResponsePage.
    /// </summary>
    public static string hn(string source) {
      if (source.StartsWith("http://", StringComparison.Ordinal) || source.StartsWith("https://", StringComparison.Ordinal)) {
        return "<img src=\"" + source + "\" />";
      } else {
        eaV file = new eaV(source);
        if (file.X()) {
          euL buffer = new euL();
          byte[] buf = new byte[65536];
          int num = 0;
          eag reader = null;
          try {
            reader = new eag(file);
            // Reads in 64 KB chunks until a read returns 0, collecting everything in buffer.
            while ((num = reader.OB(buf)) > 0) {
              buffer.V(buf, 0, num);
            }

            reader.WL();
          } catch (Exception) {

            // Any read failure becomes euS 305 naming the file; the finally block still closes the
            // reader.
            throw new euS(305, "Could not read file (" + file.w() + ").");

          } finally {
            if (reader != null) {
              try {
                reader.WL();
              } catch (Exception) {
              }
            }
          }

          if (source.EndsWith(".svg", StringComparison.Ordinal)) {
            return euT.JH(buffer.Y());
          } else {
              string base64String = euT.u(buffer.Y());
              return "<img src=\"data:image/png;base64," + base64String + "\" />";
          }
        } else return null;
      }
    }

    /// <summary>
    /// Returns the value of the first parameter, request or response, whose name passes euT.JJ
    /// against name, or "" when none does.
    /// </summary>
    public string hJ(string name) {
      for (int i = 0; i < parameters.Count; i++) {
        MyI param = (MyI)parameters[i];
        if (euT.JJ(param.n(), name)) {
          return param.F();
        }
      }
      return "";
    }

    /// <summary>
    /// Clears session data but not client identity or tuning: clientId, clientSecret,
    /// clientProfile, username, authMethod, pollingInterval, accessTokenExp, tokenType,
    /// webServerHost, reuseWebServer and the page settings survive it.
    /// </summary>
    private void ResetState() {
      accessToken = "";
      authorizationCode = "";
      scope = "";
      authorizationUrl = "";
      serverAuthUrl = "";
      serverTokenUrl = "";
      rebuildAuthorizationUrl = true;
      parameters.Clear();
      refreshToken = "";
      returnUrl = "";
      interrupted = false;
      browserResponseTimeout = 0;
      browserResponseDeadline = 0;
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
      formVarNames.R();
      formVarValues.R();
      office365ServiceCapability = "";
      office365ServiceApiVersion = "";
      office365ServiceEndpoint = "";
      grantType = 0;
      stateParam = "";
      responseType = "";
      responseMode = "";
      reservedOption = false;
      requireAccessToken = true;
      encodeBearerToken = true;
      I = true;
      pkceMethod = 0;
      pkceVerifier = "";
      reservedText = "";
      reservedList1.Clear();
      reservedList2.Clear();
    }

    /// <summary>
    /// Matches only under profiles 0 and 3. For example, grantType 1 with clientProfile 1 returns
    /// false, so Yb asks for response_type=code and V takes the code path.
    /// </summary>
    private bool IsGrantType(int value) {
      if (value == grantType) {
        return clientProfile == 0 || clientProfile == 3;
      }
      return false;
    }

    private static bool IsEmpty(string value) {
      return value == null || !(value.Length > 0);
    }

    /// <summary>
    /// Null or empty on either side never matches, not even two empty strings. PollDeviceToken
    /// relies on this: an empty error ends its loop.
    /// </summary>
    private static bool EqualsIgnoreCase(string first, string second) {
      if (IsEmpty(first) || IsEmpty(second)) {
        return false;
      }
      return first.ToLower(CultureInfo.InvariantCulture).Equals(second.ToLower(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Looks only at response entries, so a request parameter with the same name is ignored.
    /// </summary>
    private string GetResponseParam(string name) {
      int index = FindParam(name, false);
      if (index < 0) return "";
      MyI param = (MyI)parameters[index];
      return param.F();
    }

    /// <summary>
    /// Only the argument is lowercased, so stored names must already be lowercase. Names set
    /// through i(name, value) are; response names keep the server's case, so "Expires_In" would not
    /// be found.
    /// </summary>
    private int FindParam(string name, bool isRequestParam) {
      name = name.ToLower(CultureInfo.InvariantCulture);
      for (int i = 0; i < parameters.Count; i++) {
        MyI param = (MyI)parameters[i];
        if (param.q() == isRequestParam && param.n().Equals(name)) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// A request parameter the caller already set wins over the default, and empty defaults are
    /// skipped; an empty returnUrl, for example, adds no redirect_uri.
    /// </summary>
    private void AddParamIfMissing(string name, string value) {
      if (FindParam(name, true) < 0 && !IsEmpty(value)) {
        parameters.Add(new MyI(name, value));
      }
    }

    /// <summary>
    /// On Unix, the presence of both /Applications and /System counts as macOS and "open" is used;
    /// other Unix uses "xdg-open", and every other platform goes through cmd.exe.
    /// </summary>
    public static string tD() {
      string text = "win";
      if (Environment.OSVersion.Platform == PlatformID.Unix) {
        if (Directory.Exists("/Applications") && Directory.Exists("/System")) text = "mac"; else text = "linux";
      }
      if (!(text.IndexOf("win", StringComparison.Ordinal) < 0)) {
        return "cmd.exe /C start";
      } else if (!(text.IndexOf("mac", StringComparison.Ordinal) < 0)) {
        return "open";
      } else {
        return "xdg-open";
      }
    }

    /// <summary>
    /// Runs the launcher command with the URL as argument. With wait set, it blocks until the
    /// process exits and turns any stderr output into an exception.
    /// </summary>
    public static void ND(string command, string url, bool wait, bool noWindow) {
      string text = "win";
      if (Environment.OSVersion.Platform == PlatformID.Unix) {
        if (Directory.Exists("/Applications") && Directory.Exists("/System")) text = "mac"; else text = "linux";
      }
      
      try {
        if (!(text.IndexOf("win", StringComparison.Ordinal) < 0)) {
          // cmd.exe treats ^ & | < > specially, so each is prefixed with ^; ^ is doubled first so
          // that later escapes are not doubled again.
          url = url.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
        }
        // The command and URL are joined, then split at the first space. "cmd.exe /C start" plus a
        // URL gives FileName "cmd.exe" and Arguments " /C start <url>". An empty command would
        // leave FileName empty, which is why callers skip ND when the command is blank.
        command = string.Concat(command, " ", url);
        url = command.Substring(command.IndexOf(' '));
        command = command.Substring(0, command.IndexOf(' '));
        Process process;
        if (wait) {
          using (process = new Process()) {
            var output = new System.Text.StringBuilder();
            process.ErrorDataReceived += (sender, eventArgs) => 
            { 
              if(!String.IsNullOrEmpty(eventArgs.Data))
              { 
                output.Append(eventArgs.Data + Environment.NewLine);
              } 
            };
            // Runs from the system directory with the shell off, so FileName is looked up as an
            // executable.
            process.StartInfo.WorkingDirectory = Environment.SystemDirectory;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = command;
            process.StartInfo.CreateNoWindow = noWindow;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.Arguments = url;
            process.Start();
            process.BeginErrorReadLine();
            process.WaitForExit();
            process.Close();
            // Any stderr text is treated as failure and thrown as a plain Exception, which the
            // IOException handler below does not wrap.
            if(output.ToString() != "") {
              throw new Exception(output.ToString());
            }
          }
        } else {
          // Without wait, the process is started and left running; its result is not checked.
          Process.Start(command, url);
        }
      } catch (IOException ex) {

        throw new euS(ex);

      }
    }

    /// <summary>
    /// Appends each token from euy to target without clearing it first; callers clear target when
    /// needed.
    /// </summary>
    private void SplitInto(string text, string delimiter, euo target) {
      euy tokenizer = new euy(text, delimiter, false);
      while (tokenizer.vv()) {
        target.k(tokenizer.vO());
      }
    }

    /// <summary>
    /// Calls TQ repeatedly until the deadline passes or TB sets interrupted.
    /// </summary>
    private void WaitSeconds(int seconds) {
      MHL deadline = new MHL().b(seconds);
      while (!interrupted && deadline.z(MHL.l()) > 0) {
        TQ();
      }
    }

    /// <summary>
    /// Posts client_id and optional scope to serverAuthUrl, not the token URL. The reply's
    /// device_code becomes authorizationCode, expires_in sets the polling budget in accessTokenExp,
    /// and interval replaces pollingInterval. Yb calls it under profile 2.
    /// </summary>
    private void RequestDeviceCode() {
      if (IsEmpty(clientId)) throw new euS(803, "The ClientId property must be set before calling this method.");
      if (IsEmpty(serverAuthUrl)) throw new euS(802, "The ServerAuthURL property must be set before calling this method.");
      euH form = new euH();
      form.aj("client_id=");
      form.fE(clientId);
      if (!IsEmpty(scope)) {
        form.aj("&scope=");
        form.fE(scope);
      }
      PostTokenRequest(serverAuthUrl, form.vT(), true);
      authorizationCode = GetResponseParam("device_code");
      SetAccessTokenExp(GetResponseParam("expires_in"));
      string text = GetResponseParam("interval");
      if (!IsEmpty(text)) {
        pollingInterval = ((euP)this).P(text);
      }
    }

    /// <summary>
    /// Polls the token endpoint until a token arrives or the server stops saying
    /// authorization_pending. With expires_in 600 and interval 5, that is at most 120 polls.
    /// </summary>
    private void PollDeviceToken() {
      if (IsEmpty(clientId)) throw new euS(803, "The ClientId property must be set before calling this method.");
      if (IsEmpty(serverTokenUrl)) throw new euS(810, "The ServerTokenURL property must be set before calling this method.");
      if (IsEmpty(authorizationCode)) throw new euS(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
      euH form = new euH();
      form.aj("code=");
      form.fE(authorizationCode);
      form.aj("&client_id=");
      form.fE(clientId);
      if (!IsEmpty(clientSecret)) {
        form.aj("&client_secret=");
        form.fE(clientSecret);
      }
      form.aj("&grant_type=");
      form.aj(deviceGrantType);
      string text = "authorization_pending";
      // Each pass waits, spends one interval of the budget and posts without error checking; the
      // error field of the reply then decides whether to loop again.
      for (; !interrupted && accessTokenExp > 0 && IsEmpty(accessToken) && EqualsIgnoreCase(text, "authorization_pending"); text = GetResponseParam("error")) {
        WaitSeconds(pollingInterval);
        accessTokenExp -= pollingInterval;
        PostTokenRequest(serverTokenUrl, form.vT(), false);
      }
      
      // Any remaining error throws 811, including "authorization_pending" itself when the budget
      // runs out or TB interrupts. A reply with a token and no error ends quietly.
      if (!IsEmpty(text)) {
        throw new euS(811, "Error: " + text);
      }
    }
    

    /// <summary>
    /// Builds and posts the token request for a code exchange or a refresh (refresh true). Profile
    /// 4 skips the client id and code checks because the JWT assertion authenticates instead.
    /// </summary>
    private void RequestToken(bool refresh) {
      if(!(clientProfile == 4)){ 
        if (IsEmpty(clientId)) throw new euS(803, "The ClientId property must be set before calling this method.");
        if (!refresh && IsEmpty(authorizationCode)) throw new euS(809, "No AuthorizationCode specified.");
      }
      if (IsEmpty(serverTokenUrl)) throw new euS(810, "The ServerTokenURL property must be set before calling this method.");
      euH form = new euH();
      if(clientProfile == 4) {
        // Provider 1 asks for client credentials and authenticates with the signed JWT as
        // client_assertion. Provider 0 uses the JWT itself as a jwt-bearer grant. Any other
        // provider value sends only the extra form fields.
        if(jwtServiceProvider == 1) {
          form.aj("scope=");
          form.fE(scope);
          form.aj("&client_id=");
          form.fE(clientId);

          form.aj("&client_assertion_type=");
          form.fE("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
          form.aj("&client_assertion=");
          form.fE(jwtAssertion);

          if (!HasFormVar("grant_type")) {
            form.aj("&grant_type=client_credentials");
          }
        } else if(jwtServiceProvider == 0) {
          form.aj("assertion=");
          form.fE(jwtAssertion);
          if (!HasFormVar("grant_type")) {
            form.aj("&grant_type=");
            form.fE("urn:ietf:params:oauth:grant-type:jwt-bearer");
          }
        }
      } else { 
        // A refresh sends only the refresh token; a first exchange sends the code and
        // redirect_uri, which must match the one used in the authorization URL.
        if (refresh) {
          form.aj("refresh_token=");
          form.fE(refreshToken);
        } else {
          form.aj("code=");
          form.fE(authorizationCode);
          if (returnUrl.Length > 0 || includeEmptyRedirectUri) {
            form.aj("&redirect_uri=");
            form.fE(returnUrl);
          }
        }
        // With authMethod 1, the credentials leave the form body and go to Ij, SZ and OU instead.
        if(authMethod == 1) {
          Ij(0);
          SZ(clientId);
          OU(clientSecret);
        } else {
          form.aj("&client_id=");
          form.fE(clientId);
          if (!IsEmpty(clientSecret)) {
            form.aj("&client_secret=");
            form.fE(clientSecret);
          } else {
            // Without a secret, provider 1 tries a signed client assertion. If BuildJwt throws or
            // returns empty, the request goes out with only client_id.
            if(jwtServiceProvider == 1 && !euT.JD(jwtCertStore)) {
              string jwt = "";
              try {
                jwt = BuildJwt(); 
              } catch(Exception) {
              }
              if(jwt.Length > 0) {
                jwtAssertion = jwt;
                form.aj("&client_assertion_type=");
                form.fE("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
                form.aj("&client_assertion=");
                form.fE(jwt);
              }
            }
          }
        }
        // The PKCE verifier goes only with the first code exchange of grantType 0. It must be the
        // same pkceVerifier from which Yb derived the challenge.
        if (!refresh && grantType == 0 && pkceMethod != 0) {
          form.aj("&code_verifier=");
          form.fE(pkceVerifier);
        }
        if (!HasFormVar("grant_type")) {
          form.aj("&grant_type=" + (refresh ? "refresh_token" : "authorization_code"));
        }
      }
      // Office 365 discovery needs a token for the discovery resource, so that resource is added
      // as a form field before the fields below are appended.
      if (!IsEmpty(office365ServiceCapability) && !IsEmpty(office365ServiceApiVersion) && IsEmpty(GetOffice365Resource())) {
        SetOffice365Resource("https://api.office.com/discovery/");
      }      
      int num = 0;
      // Extra fields follow in index order. Names are appended as given with aj, and values go
      // through fE like every other value in this form.
      while (num < formVarNames.s()) {
        form.aj("&");
        form.aj(formVarNames.V(num));
        form.aj("=");
        form.fE(formVarValues.V(num));
        num++;
      }
      PostTokenRequest(serverTokenUrl, form.vT(), true);
      // Discovery runs only after a first exchange. Its own refresh passes refresh=true, which
      // keeps it from recursing.
      if (!refresh && !IsEmpty(accessToken) && !IsEmpty(office365ServiceCapability) && !IsEmpty(office365ServiceApiVersion)) {
        DiscoverOffice365Service();
      }
    }

    /// <summary>
    /// Finds the Office 365 service whose capability and API version match the configured ones,
    /// then refreshes the token for that service's resource. The authorization header is saved and
    /// restored around the discovery call.
    /// </summary>
    private void DiscoverOffice365Service() {
      euS ex = null;
      string savedAuthorization = WG();
      string resourceId = null;
      try {
        Wx();
        Oj("Bearer " + euT.m(3, accessToken));
        WS("https://api.office.com/discovery/v2.0/me/services");
        // Transport errors are held back so that a reply body can still be read; the error is
        // thrown only when no body came back, or after parsing.
        SL(1);
      } catch (euS exception) {
        ex = exception;
      } finally {
        Oj(savedAuthorization);
      }
      string response = xts.c(JZ());
      if (ex != null && IsEmpty(response)) throw ex; 
      response = response.Trim();
      if (response.StartsWith("{", StringComparison.Ordinal)) {
        jsonParser.SS();
        jsonParser.xN(true);
        jsonParser.xB(true);
        jsonParser.xr(response);
        string xPath = "/json/value";
        if (jsonParser.xv(xPath)) {
          jsonParser.xH(xPath);
          int count = jsonParser.OE();
          // Array positions in these paths start at 1, so "/json/value/[1]" is the first service
          // entry.
          for (int i = 1; i <= count; i++) {
            string xPath2 = xPath + "/[" + i.ToString() + "]";
            jsonParser.xH(xPath2);
            string capability = ReadJsonChild("capability");
            string apiVersion = ReadJsonChild("serviceApiVersion");
            // The first entry matching both values wins, and its endpoint becomes readable through
            // Office365ServiceEndpoint.
            if (euT.JJ(capability, office365ServiceCapability) && euT.JJ(apiVersion, office365ServiceApiVersion)) {
              office365ServiceEndpoint = ReadJsonChild("serviceEndpointUri");
              resourceId = ReadJsonChild("serviceResourceId");
              break;
            }
          }
        }
      } else {
        throw new euS(811, "Unexpected response: " + response);
      } 
      if (ex != null) throw ex;
      // The matched resource replaces the "resource" form field, and the refresh then yields a
      // token for that service; no match throws 812.
      if (!IsEmpty(resourceId)) {
        SetOffice365Resource(resourceId);
        RequestToken(true);
      } else { 
        throw new euS(812, "An Office 365 service matching the specified capability and API version could not be found.");
      }
    }

    /// <summary>
    /// Reads a child of the current element and steps back with "..", so repeated calls read
    /// siblings under the same entry. A missing child gives "".
    /// </summary>
    private string ReadJsonChild(string name) {
      string result = "";
      if (jsonParser.xv(name)) {
        jsonParser.xH(name);
        result = jsonParser.OT();
        jsonParser.xH("..");
      }
      return result;
    }

    /// <summary>
    /// Posts a form body and loads the JSON reply into parameters as response entries. A transport
    /// error is delayed so that an error body still gets parsed.
    /// </summary>
    private void PostTokenRequest(string url, string body, bool checkError) {
      euS ex = null;
      string response;
      try {
        gp(euT.JN(body));
        go("application/x-www-form-urlencoded");
        WS(url);
        SL(2);
      } catch (euS exception) {
        ex = exception;
      }

      response = xts.c(JZ());
      if (ex != null && IsEmpty(response)) throw ex;
      
      // Clearing here also drops the request parameters that Yb used, so the next authorization
      // URL is rebuilt from the defaults.
      parameters.Clear();
      response = response.Trim();
      if (response.StartsWith("{", StringComparison.Ordinal)) {
        jsonParser.SS();
        jsonParser.xN(true);
        jsonParser.xB(true);
        jsonParser.xr(response);
        jsonParser.xH("/");
        MoI node = jsonParser.Q.o();
        while (node != null) {
          // Each top-level JSON member becomes a response entry under its original name and text
          // value.
          parameters.Add(new MyI(node.V(), node.LW(), false));
          node = node.q();
        }
      } else {
        throw new euS(811, "Unexpected response: " + response);
      }
      for (int num = 0; num < parameters.Count; num++) {
        MyI param = (MyI)parameters[num];
        if (!param.q()) {
          string text = param.n().ToLower(CultureInfo.InvariantCulture);
          if (text.Equals("access_token")) {
            g(param.F());

            // An access token made of three dot-separated parts, with a middle part passing the
            // euT.Jb check, is treated as a JWT and its payload is decoded.
            string[] array = euT.Cm(accessToken, ".");
            if(array.Length == 3 && euT.Jb(euT.JP(array[1]))) {
              // Restores the stripped base64 padding: a length of 10 gets "==" to reach 12, and a
              // length of 11 gets "=".
              if(array[1].Length % 4 == 2) {
                array[1] += "==";
              } else if (array[1].Length % 4 == 3) {
                array[1] += "=";
              }
              try { 
                jwtPayload = euT.JG(euT.P(array[1]));
              }catch(Exception) {
                // A payload that fails to decode leaves jwtPayload and jwtParser holding the
                // previous token's data and moves on to the next field.
                continue;
              }
              jwtParser.SS();
              jwtParser.xN(true);
              jwtParser.xB(true);
              jwtParser.xr(jwtPayload);
            }
          } else if (text.Equals("refresh_token")) {
            A(param.F());
          } else if (text.Equals("token_type")) {
            t(param.F());
          } else if (text.Equals("expires_in")) {
            SetAccessTokenExp(param.F());
          }
        }
      }
      // The delayed transport error is rethrown first, so an HTTP failure surfaces as that
      // exception even when the body held an error field; the parsed fields remain stored either
      // way.
      if (checkError) {
        if (ex != null) throw ex;
        string text2 = GetResponseParam("error");
        if (!IsEmpty(text2)) {

          // Only admin consent adds error_description to the message.
          if(grantType == 4) {
            string text3 = GetResponseParam("error_description");
            throw new euS(811, "Error: " + text2 + (text3.Length > 0 ? ", description: " + text3 : ""));
          }
          throw new euS(811, "Error: " + text2);
        }
      }
    }

    /// <summary>
    /// Runs the browser part of a code flow. It starts the server when needed, lets the
    /// LaunchBrowser event adjust the URL and command, launches, then pumps the server until the
    /// redirect arrives, TB interrupts or the timeout passes. codeOptional suppresses the 809 error
    /// when there is no server to wait on.
    /// </summary>
    private void LaunchBrowserAndWait(bool codeOptional, bool startServer) {
      authError = "";
      authErrorDescription = "";
      if (!YN()) throw new euS(816, "AllowLaunchBrowser is false, launch browser failed.");
      if (IsEmpty(returnUrl) | startServer) {
        if (!webServer.Sr()) StartWebServer();
        // When returnUrl is empty, it is derived from the server's scheme, host and port, so the
        // authorization URL built next points back to this server.
        if (IsEmpty(returnUrl)) returnUrl = (ts() ? "https" : "http") + "://" + webServerHost + ":" + webServer.SQ();
      }
      if (rebuildAuthorizationUrl) authorizationUrl = Yb();
      rebuildAuthorizationUrl = true;
      string[] array = new string[]
      {
            tD()
      };
      // Profile 3 blanks the command, so the event still fires but nothing is launched unless a
      // handler sets a command.
      if (clientProfile == 3) array[0] = "";
      string[] array2 = new string[]
      {
            authorizationUrl
      };
      t(array2, array);
      authorizationUrl = array2[0];
      if (!IsEmpty(array[0])) {
        IK("Launching a browser with the authorization URL: " + authorizationUrl);
        ND(array[0], authorizationUrl, true, createNoWindow);
      }
      if (webServer.Sr()) {
        webServer.h(true);
        // The deadline is fixed once here, so the timeout covers the whole wait, not each pump.
        if (browserResponseTimeout > 0) browserResponseDeadline = eaJ.n() + browserResponseTimeout * base.M;
        while (webServer.Sv() && !interrupted) {
          webServer.TQ();
          if (interrupted) {
            webServer.h(false);
          }
          if (browserResponseTimeout > 0 && eaJ.n() > browserResponseDeadline) {
            webServer.h(false);
            YR();
            throw new euS(201, "Timeout.");
          }
        }
        // V stores the redirect's error and error_description; they are turned into error 812
        // here, after the wait.
        if (!IsEmpty(authError)) {
          string text = "Error obtaining authorization code: " + authError + ".";
          if (!IsEmpty(authErrorDescription)) text = text + "\nDescription: " + authErrorDescription;
          throw new euS(812, text);
        }
        // With ReUseWebServer off, the server is stopped after each completed wait.
        if (!reuseWebServer) YR();
      } else if (!codeOptional) {
        throw new euS(809, "The AuthorizationCode property must be set before calling this method.");
      }
    }

    private void AuthorizeWebServer() {
      // An access token already held skips the flow. A preset code skips the browser and goes
      // straight to the exchange.
      if (!IsEmpty(accessToken)) return;
      if (IsEmpty(authorizationCode)) {
        LaunchBrowserAndWait(false, false);
      }
      RequestToken(false);
    }

    /// <summary>
    /// Builds the URL so the caller can read it from AuthorizationURL, then throws 809. Once
    /// AuthorizationCode is set, the next YQ call exchanges it.
    /// </summary>
    private void AuthorizeApplication() {
      if (!IsEmpty(accessToken)) return;
      if (IsEmpty(authorizationCode)) {
        if (rebuildAuthorizationUrl) authorizationUrl = Yb();
        rebuildAuthorizationUrl = true;
        throw new euS(809, "The AuthorizationCode property must be set before calling this method.");
      }
      RequestToken(false);
    }

    private void AuthorizeJwt() {
      if (!IsEmpty(accessToken)) return;
      jwtAssertion = BuildJwt();
      RequestToken(false);
    }

    /// <summary>
    /// Builds a signed JWT from a header of typ, alg and x5t (provider 1 only) and claims iss,
    /// scope, aud, iat, exp and sub. AppendJsonField leaves out empty values.
    /// </summary>
    private string BuildJwt() {
      string issuer = jwtIssuer;
      string subject = jwtSubject;
      if(jwtServiceProvider == 1) {
        if (euT.JD(issuer)) {
          issuer = clientId;
        }
        if (euT.JD(subject)) {
          subject = clientId;
        }
      }

      string result = "";

      eaT json = new eaT();
      BeginJson(json);
      AppendJsonField("typ", "JWT", json);
      AppendJsonField("alg", jwtSignatureAlgorithm, json);
      if(jwtServiceProvider == 1) {
        MQT cert = new MQT(jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject);
        AppendJsonField("x5t", euT.Y(euT.Jm(cert.wb())), json);
      }
      EndJson(json);
      result = euT.m(14, json.Y());
      

      // iat is MHL.l().m() divided by 1000, and exp adds jwtValidityTime: with iat 1000000 and the
      // default 3600, exp is 1003600.
      long num = MHL.l().m() / 1000L;

      json = new eaT();
      BeginJson(json);
      AppendJsonField("iss", issuer, json);
      AppendJsonField("scope", scope, json);
      AppendJsonField("aud", jwtAudience, json);
      AppendJsonField("iat", num, json);
      AppendJsonField("exp", num + jwtValidityTime, json);
      AppendJsonField("sub", subject, json);
      EndJson(json);
      result = result + "." + euT.m(14, json.Y());


      // Only RS256 can be signed. Any other algorithm throws 814 after header and claims are
      // built.
      if (!IsEmpty(jwtSignatureAlgorithm) && euT.JJ(jwtSignatureAlgorithm, "RS256")) {
        // The signature covers the "header.payload" text built so far, and its encoding is
        // appended as the third part.
        result = result + "." + euT.JH(euT.P(14, SignJwt(result, jwtCertStoreType, jwtCertStore, jwtCertStorePassword, jwtCertSubject)));
      } else {
        throw new euS(814, "Invalid JWT signature algorithm.");
      }
      return result;
    }

    /// <summary>
    /// Like LaunchBrowserAndWait, but the server starts only when returnUrl is empty and the launch
    /// does not wait for the process. It has no redirect error check and no 809 when nothing is
    /// listening; YQ's access token check covers the outcome.
    /// </summary>
    private void AuthorizeImplicit() {
      if (!IsEmpty(accessToken)) return;
      if (!YN()) throw new euS(816, "AllowLaunchBrowser is false, launch browser failed.");
      if (IsEmpty(returnUrl)) {
        if (!webServer.Sr()) StartWebServer();
        returnUrl = (ts() ? "https" : "http") + "://" + webServerHost + ":" + webServer.SQ();
      }
      if (rebuildAuthorizationUrl) authorizationUrl = Yb();
      rebuildAuthorizationUrl = true;
      string[] array = new string[]
      {
            tD()
      };
      if (clientProfile == 3) array[0] = "";
      string[] array2 = new string[]
      {
            authorizationUrl
      };
      t(array2, array);
      authorizationUrl = array2[0];
      if (!IsEmpty(array[0])) {
        IK("Launching a browser with the authorization URL: " + authorizationUrl);
        ND(array[0], authorizationUrl, false, createNoWindow);
      }
      if (webServer.Sr()) {
        webServer.h(true);
        if (browserResponseTimeout > 0) browserResponseDeadline = eaJ.n() + browserResponseTimeout * base.M;
        while (webServer.Sv() && !interrupted) {
          TQ();
          webServer.TQ();
          if (interrupted) {
            webServer.h(false);
          }
          if (browserResponseTimeout > 0 && eaJ.n() > browserResponseDeadline) {
            webServer.h(false);
            YR();
            throw new euS(201, "Timeout.");
          }
        }
        if (!reuseWebServer) YR();
      }
    }

    /// <summary>
    /// The username falls back to clientId, and the password is always clientSecret. With a
    /// username set, clientId is sent as client_id. The same pair also goes to SZ and OU for the
    /// request and is cleared in finally, even on failure.
    /// </summary>
    private void AuthorizePassword() {
      euH form = new euH();
      if (username.Length > 0) {
        form.aj("client_id=");
        form.fE(clientId);
        form.aj("&username=");
        form.fE(username);
      } else {
        form.aj("username=");
        form.fE(clientId);
      }
      form.aj("&password=");
      form.fE(clientSecret);
      if (scope.Length > 0) {
        form.aj("&scope=");
        form.fE(scope);
      }
      if (!HasFormVar("grant_type")) {
        form.aj("&grant_type=password");
      }
      int num = 0;
      while (num < formVarNames.s()) {
        form.aj("&");
        form.aj(formVarNames.V(num));
        form.aj("=");
        form.fE(formVarValues.V(num));
        num++;
      }
      try {
        SZ(username.Length > 0 ? username : clientId);
        OU(clientSecret);
        PostTokenRequest(serverTokenUrl, form.vT(), true);
      } finally {
        SZ("");
        OU("");
      }
    }

    /// <summary>
    /// Separators are added only once the form has content, because grant_type may be left out when
    /// a form field supplies it.
    /// </summary>
    private void AuthorizeClientCredentials() {
      euH form = new euH();
      if (!HasFormVar("grant_type")) {
        form.aj("grant_type=client_credentials");
      }
      if (scope.Length > 0) {
        if (form.vO() > 0) {
          form.aj("&");
        }
        form.aj("scope=");
        form.fE(scope);
      }
      int num = 0;
      while (num < formVarNames.s()) {
        if (form.vO() > 0) {
          form.aj("&");
        }
        form.aj(formVarNames.V(num));
        form.aj("=");
        form.fE(formVarValues.V(num));
        num++;
      }
      // By default, the credentials go to SZ and OU rather than the body and are cleared
      // afterwards, even if the request fails.
      try {
        if (includeClientCredsInBody) {
          form.aj("&client_id=");
          form.fE(clientId);
          form.aj("&client_secret=");
          form.fE(clientSecret);
        } else { 
          SZ(clientId);
          OU(clientSecret);
        }
        PostTokenRequest(serverTokenUrl, form.vT(), true);
      } finally {
        SZ("");
        OU("");
      }
    }

    /// <summary>
    /// Exact, case-sensitive match: "Grant_Type" does not count as "grant_type".
    /// </summary>
    private bool HasFormVar(string name) {
      for (int i = 0; i < formVarNames.s(); i++) {
        if (formVarNames.V(i).Equals(name)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Builds the admin consent URL once and turns rebuilding off so that the launch uses it; the
    /// server is always started because the consent answer comes back only through V.
    /// </summary>
    private void AuthorizeAdminConsent() {
      authorizationUrl = Yb();
      bool saved = rebuildAuthorizationUrl;
      try {
        rebuildAuthorizationUrl = false;
        LaunchBrowserAndWait(false, true);
      } finally {
        rebuildAuthorizationUrl = saved;
      }

      // V sets the tenant from the redirect; none means consent did not complete. YQ then returns
      // "" without checking for a token.
      if (adminConsentTenant.Length == 0) throw new euS(812, "Failed to get tenant");
    }

    /// <summary>
    /// Loads the key from the store settings and signs the bytes of data with sha256. Any failure,
    /// including a bad store or password, becomes error 815 with the cause.
    /// </summary>
    private static byte[] SignJwt(string data, int certStoreType, string certStore, string certStorePassword, string certSubject) {
      try {
        MQT privateKey = new MQT(certStoreType, certStore, certStorePassword, certSubject);
        return Mea.BT(privateKey, euT.JN(data), "sha256");
      } catch (Exception ex) {
        
        throw new euS(ex, 815, "The JWT signature operation failed: " + euS.R(ex));

      }
    }

    /// <summary>
    /// Null and empty strings are skipped. Strings are quoted and other values are written bare, so
    /// ("iat", 1000L) gives "iat":1000, and the trailing comma is left for EndJson.
    /// </summary>
    private static void AppendJsonField(string name, object value, eaT json) {
      if (value == null || (value is string && "".Equals(value))) return;
      json.aj("\"").aj(name).aj("\":");
      if (value is string) {
        json.aj("\"");
      }
      json.aj(EscapeJson((string)(value == null ? "" : value.ToString())));
      if (value is string) {
        json.aj("\"");
      }
      json.aj(",");
    }

    private static void BeginJson(eaT json) {
      json.aj("{");
    }

    private static void EndJson(eaT json) {
      // Drops the trailing comma left by the last field, so {"typ":"JWT", becomes {"typ":"JWT"}.
      if (json.h() > 0 && json.X(json.h() - 1) == ',') {
        json.Y(json.h() - 1);
      }
      json.aj("}");
    }

    /// <summary>
    /// Escapes quote, backslash, slash, newline, carriage return, tab, backspace and form feed;
    /// "a/b" becomes "a\/b". Other characters pass through unchanged.
    /// </summary>
    private static string EscapeJson(string value) {
      string text = "";
      for (int i = 0; i < value.Length; i++) {
        char c = value[i];
        if (c == '"') text += "\\\""; else if (c == '\n') text += "\\n"; else if (c == '\r') text += "\\r"; else if (c == '\t') text += "\\t"; else if (c == 8) text += "\\b"; else if (c == 12) text += "\\f"; else if (c == '/') text += "\\/"; else if (c == '\\') text += "\\\\"; else text += c.ToString();
      }
      return text;
    }

    /// <summary>
    /// A missing path or any parser exception gives "", which q treats as "field absent".
    /// </summary>
    private static string ReadJsonValue(Moc parser, string xPath) {
      try {
        if (parser.xv(xPath)) {
          parser.xH(xPath);
          return parser.OT();
        }
      } catch (Exception) {
      }
      return "";
    }

    /// <summary>
    /// The setting shows RS256 as "RSA-SHA256", and the setter maps that name back. Other names are
    /// stored as given and rejected later by BuildJwt.
    /// </summary>
    private string GetJwtSignatureAlgorithm() {
      if (EqualsIgnoreCase(jwtSignatureAlgorithm, "RS256")) return "RSA-SHA256"; else return jwtSignatureAlgorithm;
    }

    private void SetJwtSignatureAlgorithm(string value) {
      if (EqualsIgnoreCase(value, "RSA-SHA256")) jwtSignatureAlgorithm = "RS256"; else jwtSignatureAlgorithm = value;
    }

    /// <summary>
    /// With no device code yet, Yb requests one and fills authorizationCode and user_code, then
    /// error 809 tells the caller to show the code. The next call polls for the token.
    /// </summary>
    private void AuthorizeDevice() {
      if (!IsEmpty(accessToken)) return;
      if (IsEmpty(authorizationCode)) {
        authorizationUrl = Yb();
        throw new euS(809, "DeviceUserCode must be set before calling this method.");
      }
      PollDeviceToken();
    }

    /// <summary>
    /// Updates the existing "resource" field or appends it to both lists, keeping names and values
    /// index-aligned.
    /// </summary>
    private void SetOffice365Resource(string value) {
      int num = formVarNames.n("resource");
      if (num > -1) {
        formVarValues.g(num, value);
      } else {
        formVarNames.k("resource");
        formVarValues.k(value);
      }
    }

    private string GetOffice365Resource() {
      int num = formVarNames.n("resource");
      if (num > -1) {
        return formVarValues.V(num);
      } else return "";
    }

    /// <summary>
    /// Makes a fresh verifier on every call, so each Yb call overwrites any PKCEVerifier set
    /// earlier. The text is cut at the first "=" and "+" and "/" become "-" and "_".
    /// </summary>
    private string CreateCodeChallenge() {
      pkceVerifier = euT.Y(MJo.kX(32));
      pkceVerifier = euT.Cm(pkceVerifier, "=")[0];
      pkceVerifier = pkceVerifier.Replace("+", "-");
      pkceVerifier = pkceVerifier.Replace("/", "_");
      if (pkceMethod == 1) {
        // Plain text challenge method
        return pkceVerifier;
      } else if (pkceMethod == 2) {
        // Hashed (S256) challenge method
        string text = "";
        // A failed hash leaves the challenge empty, and AddParamIfMissing then leaves
        // code_challenge out of the URL.
        try {
          byte[] bytes = MJo.g("SHA256", euT.JL(pkceVerifier));
          text = euT.Y(bytes);
          text = euT.Cm(text, "=")[0].Replace("+", "-").Replace("/", "_");
        } catch (Exception) {
        }
        return text;
      } else {
        return "";
      }
    }

    /// <summary>
    /// Names are lowercased before lookup and storage, so "Scope" and "scope" update the same
    /// request parameter.
    /// </summary>
    public void i(string name, string value) {
      name = name.ToLower(CultureInfo.InvariantCulture);
      int num = FindParam(name, true);
      if (!(num < 0)) {
        ((MyI)parameters[num]).X(value);
      } else {
        parameters.Add(new MyI(name.ToLower(CultureInfo.InvariantCulture), value));
      }
    }

    public string hB(string name) {
      return hJ(name);
    }

    /// <summary>
    /// Main entry point. A held refresh token is used whatever the profile; otherwise the profile
    /// and grant type pick a flow. The access token is then required (801 if missing unless
    /// requireAccessToken is off) and must be Bearer (806).
    /// </summary>
    public string YQ() {
      interrupted = false;
      if (IsEmpty(refreshToken)) {
        switch (clientProfile) {
          case 0:
          case 3:
            switch (grantType) {
              case 1:
                AuthorizeImplicit();
                break;
              case 2:
                AuthorizePassword();
                break;
              case 3:
                AuthorizeClientCredentials();
                break;
              case 4:
                AuthorizeAdminConsent();
                // Admin consent returns early: it yields a tenant rather than a token.
                return "";
              default:
                AuthorizeWebServer();
                break;
            }
            break;
          case 1:
            AuthorizeApplication();
            break;
          case 2:
            AuthorizeDevice();
            break;
          case 4:
            AuthorizeJwt();
            break;
        }
      } else {
        RequestToken(true);
      }
      if (tN() && IsEmpty(accessToken)) throw new euS(801, "The server did not return an access token.");
      if (tokenType != 0) throw new euS(806, "Unsupported token type. Only the Bearer token type is allowed.");
      return "Bearer " + (encodeBearerToken ? euT.m(3, accessToken) : accessToken);
    }

    /// <summary>
    /// Builds the authorization URL. The defaults are added to parameters as request entries and
    /// kept there, so later changes to scope or returnUrl do not replace values added earlier until
    /// a reply or ResetState clears the list.
    /// </summary>
    public string Yb() {
      if (IsEmpty(clientId)) throw new euS(803, "The ClientId property must be set before calling this method.");
      euH url = new euH();
      // Admin consent uses its fixed endpoint and ignores serverAuthUrl.
      if(grantType == 4) {
        url.aE("https://login.microsoftonline.com/common/adminconsent?");
        AddParamIfMissing("client_id", clientId);
        AddParamIfMissing("redirect_uri", returnUrl);
        AddParamIfMissing("state", stateParam);
        for (int i = 0; i < parameters.Count; i++) {
          MyI param = (MyI)parameters[i];
          if (param.q()) {
            url.fE(param.n());
            url.aD('=');
            url.fE(param.F());
            url.aD('&');
          }
        }
        url.fB(url.vO() - 1);
        return url.vT();
      } else { 
        if (IsEmpty(serverAuthUrl)) throw new euS(802, "The ServerAuthURL property must be set before calling this method.");
        // Under profile 2, this calls the device endpoint instead and returns the verification
        // address from whichever of the two field names the server used.
        if (clientProfile == 2) {
          RequestDeviceCode();
          if(euT.JD(GetResponseParam("verification_url"))) {
            return GetResponseParam("verification_uri"); 
          } else {
            return GetResponseParam("verification_url"); 
          }
        } else {
          url.aE(serverAuthUrl);
          // A serverAuthUrl that already holds a "?" gets "&" so that its own query survives.
          url.aD((serverAuthUrl.IndexOf("?", StringComparison.Ordinal) < 0) ? '?' : '&');
          AddParamIfMissing("client_id", clientId);
          string text = tb();
          if (euT.JD(text)) {
            // Implicit under profiles 0 and 3 asks for a token; everything else asks for a code
            // unless ResponseType overrides it.
            AddParamIfMissing("response_type", IsGrantType(1) ? "token" : "code");
          } else {
            AddParamIfMissing("response_type", text);
          }
          AddParamIfMissing("redirect_uri", returnUrl);
          AddParamIfMissing("scope", scope);
          AddParamIfMissing("response_mode", responseMode);

          AddParamIfMissing("state", stateParam);
          if (grantType == 0 && pkceMethod != 0) {
            AddParamIfMissing("code_challenge", CreateCodeChallenge());
            if (pkceMethod == 2) AddParamIfMissing("code_challenge_method", "S256"); // Send the S256 param if the challenge is hashed.
          }

          for (int i = 0; i < parameters.Count; i++) {
            MyI param = (MyI)parameters[i];
            if (param.q()) {
              url.fE(param.n());
              url.aD('=');
              url.fE(param.F());
              url.aD('&');
            }
          }
          // Removes the last character, which is the trailing "&" after the final pair.
          url.fB(url.vO() - 1);
          return url.vT();
        }
      }
    }

    public bool YN() {
      return I;
    }

    public void Q(int index, string name, string value, string domain, string path, string expiration, string[] names, string[] values, long[] sizes, long[] flags) {
    }

    public void s(int index, string name, string value, string domain, string path, string expiration, string extra1, string extra2, long size, long flags) {
    }

    /// <summary>
    /// Starts the server and points returnUrl at it, replacing any earlier value.
    /// </summary>
    public void Yx() {
      StartWebServer();
      returnUrl = (ts() ? "https" : "http") + "://" + webServerHost + ":" + webServer.SQ();
    }

    public void YR() {
      webServer.SH();
    }

    /// <summary>
    /// Resets all session state, then makes the base-class calls seen here with their fixed
    /// arguments.
    /// </summary>
    public override void TC() {
      ResetState();
      gp(euP.xtg);
      SL(4);
      Wp(60);
    }

    /// <summary>
    /// Setting interrupted before the base call lets the device, browser and sleep loops notice and
    /// stop.
    /// </summary>
    public override void TB() {
      interrupted = true;
      base.TB();
    }


    /// <summary>
    /// Sends the access token to tokenInfoUrl and stores each top-level field of the reply with a
    /// lowercased name. A transport error with a body is rethrown with the original code and the
    /// body's error text; an error field alone does not throw.
    /// </summary>
    public void Yf() {
      tokenInfoFieldValues.Clear();
      tokenInfoFieldNames.Clear();
      euS ex = null;
      string response;

      try {
        gp(euP.xtg);

        
        WS(tokenInfoUrl + "?access_token=" + h());
        SL(1);
      } catch (euS exception) {
        ex = exception;
      }

      response = xts.c(JZ());
     
      if(ex != null && IsEmpty(response)) throw ex; 
      
      string errorMessage = "";
      response = response.Trim();
      if (response.StartsWith("{", StringComparison.Ordinal)) {
        jsonParser.SS();
        jsonParser.xN(true);
        jsonParser.xB(true);
        jsonParser.xr(response);
        jsonParser.xH("/");
        
        for(MoI node = jsonParser.Q.o(); node != null; node = node.q()) {
          string fieldName = node.V().ToLower(CultureInfo.InvariantCulture);
          string fieldValue = node.LW();
          if (fieldName.Equals("error")) {
            errorMessage = fieldValue;
          }
          tokenInfoFieldNames.Add(fieldName);
          tokenInfoFieldValues.Add(fieldValue);
        }
      } else {
        throw new euS(811, "Unexpected response: " + response);
      }

      if(ex != null)
        throw new euS(ex.b(), errorMessage);
    }

    /// <summary>
    /// Named settings. Each branch returns the current value when setting.h() holds and otherwise
    /// stores the given value; names not listed go to base.WB. Branches guarded by "&amp;&amp;
    /// setting.h()" are read-only, and a write to them falls through to the branches below and
    /// finally to the base.
    /// </summary>
    protected internal override string WB(euk setting) {
      if (setting.P("AuthorizationURL")) {
        if (setting.h()) return authorizationUrl;
        authorizationUrl = setting.R();
        // A non-empty URL is used as given by the next browser flow; an empty one turns rebuilding
        // back on.
        rebuildAuthorizationUrl = IsEmpty(authorizationUrl);
      } else if (setting.P("WebServerHost")) {
        if (setting.h()) return webServerHost;
        webServerHost = setting.R();
      } else if (setting.P("ReUseWebServer")) {
        if (setting.h()) return reuseWebServer.ToString();
        reuseWebServer = setting.J();
      } else if (setting.P("AuthorizationTokenType")) {
        if (setting.h()) return tg();
        t(setting.R());
      } else if (setting.P("WebServerResponse")) {
        if (setting.h()) return tx();
        hD(setting.R());
      } else if (setting.P("WebServerFailedResponse")) {
        if (setting.h()) return tR();
        hP(setting.R());
      } else if (setting.P("WebServerActive")) {
        if (setting.h()) return tL() ? "True" : "False";
        if (setting.J()) {
          Yx();
        } else {
          YR();
        }
      } else if (setting.P("PollingInterval")) {
        if (setting.h()) return pollingInterval.ToString();
        pollingInterval = setting.P();
      } else if (setting.P("BrowserResponseTimeout")) {
        if (setting.h()) return browserResponseTimeout.ToString();
        browserResponseTimeout = setting.P();
      } else if (setting.P("DeviceUserCode") && setting.h()) {
        return GetResponseParam("user_code");
      } else if(setting.P("TokenInfoURL")) { 
        if(setting.h()) { 
          return tokenInfoUrl;
        }
        tokenInfoUrl = setting.g();
      } else if(setting.P("ValidateToken")) {
        // Any access, read or write, runs the validation request and returns "".
        Yf();
      } else if(setting.P("TokenInfoFieldCount")) { 
        if(setting.h()) { 
          return tokenInfoFieldNames.Count.ToString();
        }
      } else if(setting.P("TokenInfoFieldName")) { 
        if(setting.h()) { 
          return tokenInfoFieldNames[setting.b()]?.ToString() ?? "";
        }
      } else if(setting.P("TokenInfoFieldValue")) { 
        if(setting.h()) { 
          return tokenInfoFieldValues[setting.b()]?.ToString() ?? "";
        }
      } else if(setting.P("JWTCertStoreType")) { 
        if (setting.h()) return jwtCertStoreType.ToString();
        jwtCertStoreType = setting.P();
      } else if(setting.P("JWTCertStore")) { 
        if(setting.h()) { 
          return jwtCertStore;
        }
        jwtCertStore = setting.R();
      } else if(setting.P("JWTCertStorePassword")) { 
        if(setting.h()) { 
          return jwtCertStorePassword;
        }
        jwtCertStorePassword = setting.R();
      } else if(setting.P("JWTCertSubject")) { 
        if(setting.h()) { 
          return jwtCertSubject;
        }
        jwtCertSubject = setting.R();
      } else if(setting.P("JWTIssuer")) { 
        if(setting.h()) { 
          return jwtIssuer;
        }
        jwtIssuer = setting.R();
      } else if(setting.P("JWTAudience")) { 
        if(setting.h()) { 
          return jwtAudience;
        }
        jwtAudience = setting.R();
      } else if(setting.P("JWTSubject")) { 
        if(setting.h()) { 
          return jwtSubject;
        }
        jwtSubject = setting.R();
      } else if(setting.P("JWTSignatureAlgorithm")) { 
        if(setting.h()) { 
          return GetJwtSignatureAlgorithm();
        }
        SetJwtSignatureAlgorithm(setting.R());
      } else if(setting.P("JWTValidityTime")) { 
        if (setting.h()) return jwtValidityTime.ToString();
        jwtValidityTime = setting.P();
      } else if(setting.P("JWTJson")) { 
        if(setting.h()) { 
          return tm();
        }
        // Setting JWTJson parses it at once and overwrites the related JWT and endpoint settings.
        q(setting.R());
      } else if (setting.P("JWTServiceProvider")) {
        if (setting.h()) return jwtServiceProvider.ToString();
        jwtServiceProvider = setting.P();
      } else if(setting.P("JWTPayload")) { 
        if(setting.h()) { 
          return jwtPayload;
        }
      } else if(setting.P("JWTXPath")) { 
        if(setting.h()) { 
          return jwtParser.OQ();
        }
        // Moves jwtParser's position; the JWTX reads below act on that element.
        jwtParser.xH(setting.R());
      } else if(setting.P("JWTXText")) { 
        if(setting.h()) { 
          return jwtParser.OT();
        }
      } else if(setting.P("JWTXChildCount")) { 
        if(setting.h()) { 
          return jwtParser.OE().ToString();
        }
      } else if(setting.P("JWTXChildName")) { 
        if(setting.h()) { 
          int index = setting.b();
          
          // An index outside the current element's children gives "".
          if(index >= 0 && index < jwtParser.OE())
            return ((MoI)jwtParser.Oy()[index]).V();
        }
      } else if(setting.P("JWTXChildXText")) { 
        if(setting.h()) { 
          int index = setting.b();
          if(index >= 0 && index < jwtParser.OE())
            return ((MoI)jwtParser.Oy()[index]).LW();
        }
      } else if(setting.P("JWTXElement")) { 
        if(setting.h()) { 
          return jwtParser.OB();
        }
      } else if(setting.P("JWTXParent")) { 
        if(setting.h()) { 
          return jwtParser.Op();
        }
      } else if(setting.P("JWTXSubTree")) { 
        if(setting.h()) { 
          return jwtParser.OC();
        }
      } else if(setting.P("FormVarCount")) { 
        if(setting.h()) { 
          return formVarNames.s().ToString();
        }
        // Resizes both lists together so names and values stay index-aligned.
        int num = setting.P();
        formVarNames.q(num);
        formVarValues.q(num);
      } else if(setting.P("FormVarValue")) { 
        int num2 = setting.b();
        // An index past the end gives "" for reads and ignores writes.
        if (num2 >= formVarValues.s()) return "";
        if(setting.h()) { 
          return formVarValues.V(num2);
        }
        formVarValues.g(num2, setting.R());
        return "";
      } else if(setting.P("FormVarName")) { 
        int num3 = setting.b();
        if (num3 >= formVarNames.s()) return "";
        if(setting.h()) { 
          return formVarNames.V(num3);
        }
        formVarNames.g(num3, setting.R());
        return "";
      } else if(setting.P("Office365Resource")) { 
        if(setting.h()) { 
          return GetOffice365Resource();
        }
        SetOffice365Resource(setting.R());
        return "";
      } else if(setting.P("Office365ServiceCapability")) { 
        if(setting.h()) { 
          return office365ServiceCapability;
        }
        office365ServiceCapability = setting.R();
        return "";
      } else if(setting.P("Office365ServiceAPIVersion")) { 
        if(setting.h()) { 
          return office365ServiceApiVersion;
        }
        office365ServiceApiVersion = setting.R();
        return "";
      } else if(setting.P("Office365ServiceEndpoint")) { 
        if(setting.h()) { 
          return office365ServiceEndpoint;
        }
        return "";
      } else if(setting.P("IncludeEmptyRedirectURI")) { 
        if(setting.h()) { 
          return includeEmptyRedirectUri ? "True" : "False";
        }
        includeEmptyRedirectUri = setting.J();
      } else if(setting.P("AccessTokenExp") && setting.h()) { 
        return ti().ToString();
      } else if(setting.P("AuthMethod")) { 
        if (setting.h()) return authMethod.ToString();
        authMethod = setting.P();
      } else if(setting.P("CodeChallengeMethod") || setting.P("PKCEChallengeEncoding")) { 
        if (setting.h()) return pkceMethod.ToString();
        pkceMethod = setting.P();
      } else if(setting.P("DeviceGrantType")) { 
        if(setting.h()) { 
          return deviceGrantType;
        }
        deviceGrantType = setting.R();
      } else if(setting.P("CreateNoWindow")) { 
        if(setting.h()) { 
          return createNoWindow.ToString();
        }
        createNoWindow = setting.J();
      } else if(setting.P("EncodeBearerToken")) { 
        if(setting.h()) { 
          return encodeBearerToken ? "True" : "False";
        }
        encodeBearerToken = setting.J();
      } else if (setting.P("ResponseSuccessHeading")) {
        if (setting.h()) return successHeading;
        // Only the matching cached page is cleared; V rebuilds it with the new text on the next
        // redirect.
        successHeading = setting.g();
        webServerResponse = "";
      } else if (setting.P("ResponseSuccessMessage")) {
        if (setting.h()) return successMessage;
        successMessage = setting.g();
        webServerResponse = "";
      } else if (setting.P("ResponseFailureHeading")) {
        if (setting.h()) return failureHeading;
        failureHeading = setting.g();
        webServerFailedResponse = "";
      } else if (setting.P("ResponseFailureMessage")) {
        if (setting.h()) return failureMessage;
        failureMessage = setting.g();
        webServerFailedResponse = "";
      } else if (setting.P("ResponseHelpURL")) {
        if (setting.h()) return helpUrl;
        helpUrl = setting.g();
        ClearResponses();
      } else if (setting.P("ResponseLicenseURL")) {
        if (setting.h()) return licenseUrl;
        licenseUrl = setting.g();
        ClearResponses();
      } else if (setting.P("ResponseCompanyURL")) {
        if (setting.h()) return companyUrl;
        companyUrl = setting.g();
        ClearResponses();
      } else if (setting.P("ResponseProductURL")) {
        if (setting.h()) return productUrl;
        productUrl = setting.g();
        ClearResponses();
      } else if (setting.P("ResponseProductImage")) {
        if (setting.h()) return productImage;
        productImage = setting.g();
        ClearResponses();
      } else if (setting.P("ResponseCompanyImage")) {
        if (setting.h()) return companyImage;
        companyImage = setting.g();
        ClearResponses();
      } else if(setting.P("Microsoft365AdminConsentTenant") && setting.h()) { 
        return adminConsentTenant;
      } else if(setting.P("Microsoft365AdminConsentError") && setting.h()) { 
        return adminConsentError;
      } else if(setting.P("Microsoft365AdminConsentErrorDesc") && setting.h()) { 
        return adminConsentErrorDesc;
      } else if(setting.P("Username") || setting.P("PasswordGrantUsername")) { 
        if(setting.h()) { 
          return username;
        }
        username = setting.g();
      } else if(setting.P("IncludeClientCredsInBody")) {
        if (setting.h()) return includeClientCredsInBody.ToString();
        includeClientCredsInBody = setting.J();
      } else if(setting.P("PKCEVerifier")) { 
        if(setting.h()) { 
          return s();
        }
        J(setting.R());
      } else if(setting.P("ResponseMode")) { 
        if(setting.h()) { 
          return responseMode;
        }
        responseMode = setting.g();
      } else if(setting.P("WebServerUseBackgroundThread")) { 
        if(setting.h()) { 
          return webServer.WB("UseBackgroundThread");
        }
        // Forwarded to the web server as its UseBackgroundThread setting, and its reply is
        // returned.
        return webServer.WB("UseBackgroundThread=" + setting.J());
      } else { 
        return base.WB(setting);
      }
      return "";
    }
    
    /// <summary>
    /// Runs in finally, so it happens even when base.WC throws. When euI.e() is the same object as
    /// Q and redirectDispatcher.t() is false, redirectDispatcher.h() is called.
    /// </summary>
    internal override void WC(int value) {
      try {
        base.WC(value);
      } finally {
        if ((object)euI.e() == (object)((MQM)this).Q && !redirectDispatcher.t()) {
          redirectDispatcher.h();
        }
      }
    }

    /// <summary>
    /// All three log overrides mask token and secret values before the base class sees the text.
    /// </summary>
    public override void QH(string text, string kind) {
      text = MaskSecrets(text, kind);
      base.QH(text, kind);
    }

    public override void QG(string text, string kind) {
      text = MaskSecrets(text, kind);
      base.QG(text, kind);
    }

    public override void Qr(string text, string kind) {
      text = MaskSecrets(text, kind);
      base.Qr(text, kind);
    }

    private void StartWebServer() {
      webServer.A(webServerHost, tK());
    }

    /// <summary>
    /// Masking happens only while Or() holds. Request headers, bodies and info lines are masked as
    /// form pairs, and response bodies as JSON strings. Only the first occurrence of each name is
    /// located, but Replace swaps every copy of that value's text.
    /// </summary>
    private string MaskSecrets(string text, string kind) {
      if (Or()) {
        if (kind.Equals("RequestHeaders") || kind.Equals("RequestBody") || kind.Equals("Info")) {
          text = MaskFormValue(text, "client_secret");
          text = MaskFormValue(text, "access_token");
          text = MaskFormValue(text, "id_token");
          text = MaskFormValue(text, "refresh_token");
          text = MaskFormValue(text, "password");
        } else if (kind.Equals("ResponseBody")) {
          text = MaskJsonValue(text, "access_token");
          text = MaskJsonValue(text, "refresh_token");
          text = MaskJsonValue(text, "id_token");
        }
      }
      return text;
    }

    /// <summary>
    /// The value runs from after "name=" to the first space, comma, &amp;, CR, LF or tab. For
    /// example, "client_secret=xyz&amp;b=2" becomes "client_secret=******&amp;b=2".
    /// </summary>
    private string MaskFormValue(string text, string name) {
      string key = name + "=";
      int num = text.IndexOf(key, StringComparison.Ordinal);
      if (!(num < 0)) {
        int num2 = num + key.Length;
        int i;
        for (i = num2; i < text.Length; i++) {
          char c = text[i];
          switch (c) {
            case ' ':
            case ',':
            case '&':
            case '\n':
            case '\r':
            case '\t':
              break;
            default:
              continue;
          }
          break;
        }
        if (i == text.Length - 1) i = text.Length;
        if (i > num2) text = text.Replace(euT.Sy(text, num2, i), "******");
      }
      return text;
    }

    /// <summary>
    /// Replaces the quoted string after "name": with "******". For example, {"access_token":"abc"}
    /// becomes {"access_token":"******"}.
    /// </summary>
    private string MaskJsonValue(string text, string name) {
      string key = "\"" + name + "\":";
      int num = text.IndexOf(key, StringComparison.Ordinal);
      if (!(num < 0)) {
        int num2 = text.IndexOf("\"", num + key.Length, StringComparison.Ordinal);
        int num3 = text.IndexOf("\"", num2 + 1, StringComparison.Ordinal);
        if (num3 > 0 && num3 + 1 <= text.Length) {
          text = text.Replace(euT.Sy(text, num2, num3 + 1), "\"******\"");
        }
      }
      return text;
    }

    /// <summary>
    /// Holds the lock on xtx and calls euI.V(xtx, 20) until redirectDispatcher.t() is true, so V
    /// does not return before the dispatcher has taken the request.
    /// </summary>
    private void WaitForDispatcher() {
      lock (xtx) {
        euI.aj(xtx);
        while (!redirectDispatcher.t()) {
          euI.V(xtx, 20);
        }
        euI.aj(xtx);
      }
    }

    private void ClearResponses() {
      webServerResponse = "";
      webServerFailedResponse = "";
    }

    /// <summary>
    /// Help and license links appear only when their URLs are set, and image blocks only when an
    /// image is set. tf and tV embed those images as files or URLs.
    /// </summary>
    private string BuildResponsePage(string heading, string message) {
      string productIcon = "";
      string companyLogo = "";
      string helpLink = helpUrl.Length > 0 ? "            <a href=\"" + helpUrl + "\" target=\"_blank\">Help</a>\n" : "";
      string licenseLink = licenseUrl.Length > 0 ? "            <a href=\"" + licenseUrl + "\" target=\"_blank\">License</a>\n" : "";

      if (productImage.Length > 0) {
        productIcon = "            <div class=\"product-icon\">\n              <a href=\"" + productUrl + "\">\n                " + tf() + "\n              </a>\n            </div>\n";
      }
      if (companyImage.Length > 0) {
        companyLogo = "            <div class=\"logo\">\n              <a href=\"" + companyUrl + "\">\n                " + tV() + "\n              </a>\n            </div>\n";
      }
      return jB(heading, message, productIcon, companyLogo, helpLink, licenseLink);
    }

    /// <summary>
    /// The title fills both the page title and the header box; the other arguments are inserted as
    /// given into the body and footer.
    /// </summary>
    public static string jB(string title, string message, string productIcon, string companyLogo, string helpLink, string licenseLink) {
      return "<!DOCTYPE html>\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n  <title>" + title + "</title>\n  <style>\n      body {\n        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n        color: #373f43;\n        margin: 0;\n        padding: 0;\n        width: 100%;\n        height: 100%;\n      }\n      img {\n        width: 100%;\n      }\n      #header_container {\n        height: 70px;\n        position: fixed;\n        top: 0;\n        border-bottom: solid 1px gainsboro;\n        background-color: #fff;\n        z-index: 900;\n      }\n      #main .container {\n        width: 100vw;\n        height: 100vh;\n        text-align: center;\n      }\n      .menu-row {\n        display: flex;\n        align-items: center;\n        justify-content: space-between;\n        flex-flow: wrap;\n        min-height: 70px;\n        padding: 0 15px;\n        position: relative;\n      }\n      .row *,\n      .row ::after,\n      .row ::before {\n        -webkit-box-sizing: border-box;\n        -moz-box-sizing: border-box;\n        box-sizing: border-box;\n      }\n      .section-menu {\n        width: 100%;\n      }\n      .section-menu .row,\n      #submenu_container .row {\n        margin: 0;\n      }\n      .menu-logo-column {\n        width: 20% \\9;\n      }\n      a {\n        color: #177cb8;\n        text-decoration: none;\n      }\n      #footer {\n        position: absolute;\n        bottom: 0;\n        width: 100%;\n        height: 2.5rem;\n      }\n      .fixed-footer {\n        width: 100%;\n        position: fixed;\n        bottom: 0;\n        border-top: solid 1px #f1f1f1;\n        padding: 1em 0;\n      }\n      .result {\n        width: calc(100% - 40px);\n        max-width: 500px;\n        left: 0;\n        right: 0;\n        margin-left: auto;\n        margin-right: auto;\n        position: absolute;\n        top: calc(50% - 50px);\n        -ms-transform: translateY(-50%);\n        transform: translateY(-50%);\n        padding: 20px;\n      }\n      @media screen and (max-width: 901px) {\n        .result {\n          top: 50%;\n        }\n      }\n      .result-container {\n        width: 100%;\n        height: 100%;\n        border-radius: 5px;\n        border: 1px #cecece solid;\n      }\n      .result-header {\n        padding: 15px 30px;\n        border-bottom: 1px #cecece solid;\n        text-align: center;\n        font-weight: bolder;\n      }\n      .result-body {\n        padding: 50px 30px 30px;\n      }\n      .product-icon {\n        width: 150px;\n        height: auto;\n        margin: 30px auto 60px;\n      }\n      .result-body p {\n        font-size: 15px;\n        text-align: center;\n        margin: 0 0 5px 0;\n      }\n      .result-legal {\n        padding: 10px;\n        font-size: 13px;\n      }\n      .result-legal .left {\n        float: left;\n      }\n      .result-legal .left .logo {\n        width: 120px;\n        display: block;\n      }\n      .result-legal .left .logo > svg {\n        width: 100%;\n      }\n      .result-legal .right {\n        text-align: right;\n      }\n      .result-legal .right a {\n        color: #aeaeae;\n        margin: 0 5px;\n      }\n    </style>\n</head>\n<body>\n  <div id=\"main\">\n    <div class=\"container\">\n      <div class=\"result\">\n        <div class=\"result-container\">\n          <div class=\"result-header\">" + title + "</div>\n          <div class=\"result-body\">\n" + productIcon + "            <div class=\"result-text\">\n              <p>" + message + "</p>\n            </div>\n          </div>\n        </div>\n        <div class=\"result-legal\">\n          <div class=\"left\">\n" + companyLogo + "          </div>\n          <div class=\"right\">\n" + helpLink + licenseLink + "          </div>\n        </div>\n      </div>\n    </div>\n  </div>\n</body>\n</html>";
    }

    /// <summary>
    /// Handles one request to the embedded server. From another context, it hands the request to
    /// redirectDispatcher and waits. Otherwise it parses the query, records the code, token or
    /// consent result, fires ReturnURL and writes the HTTP reply.
    /// </summary>
    internal void V(string connectionId, string url, string body) {
      if (((MQM)this).Q != null && (object)euI.e() != (object)((MQM)this).Q) {
        redirectDispatcher.g(connectionId, url, body);
        WaitForDispatcher();
      } else {
      string path = url;
      string query = "";
      // A non-empty body (form-post responses) takes the place of the URL query.
      if (body.Length > 0) {
        query = body;
      } else {
        int num = url.IndexOf("?", StringComparison.Ordinal);
        // A "?" at position 0 is not split off, so such a URL is handled as a path with no query.
        if (num > 0) {
          path = euT.Sy(url, 0, num);
          query = euT.JC(url, num + 1);
        }
      }
      bool authorized = false;
      euo pairs = new euo();
      SplitInto(query, "&", pairs);
      parameters.Clear();
      euo pair = new euo();
      int num2 = 0;
      while (num2 < pairs.s()) {
        pair.R();
        SplitInto(pairs.V(num2), "=", pair);
        // Pairs that do not split into exactly two parts, such as "flag" or "a=b=c", are skipped;
        // the value goes through euT.CJ.
        if (!(pair.s() == 2)) {
          num2++;
          continue;
        }
        pair.g(1, euT.CJ(pair.V(1)));
        parameters.Add(new MyI(pair.V(0), pair.V(1), false));
        num2++;
      }
      if(grantType == 4) {
        for (int i = 0; i < parameters.Count; i++) {
          string text3 = ((MyI)parameters[i]).n().ToLower(CultureInfo.InvariantCulture);
          string text4 = ((MyI)parameters[i]).F();
          if (text3.Equals("tenant")) {
            adminConsentTenant = text4;
          } else if (text3.Equals("admin_consent")) {
            // Only an admin_consent value passing euT.JJ against "true" counts as authorized.
            authorized = euT.JJ(text4, "true");
            adminConsentGranted = authorized;
          } else if (text3.Equals("error")) {
            adminConsentError = text4;
          } else if (text3.Equals("error_description")) {
            adminConsentErrorDesc = text4;
          }
        }
      } else if (IsGrantType(1)) {
        // Implicit tokens come back in the URL fragment, which the browser does not send. The
        // first request gets a script page that re-sends the fragment as a query to the resolver
        // path, and that second request is parsed here.
        if (body.Length == 0 && !path.Equals("/nsoftwareURLFragmentResolver")) {
          string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + (webServer.xB() ? "https://" : "http://") + webServerHost + ":" + webServer.SQ().ToString() + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
          string response = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length.ToString() + "\r\nContent-Type: text/html\r\n";
          response = response + "\r\n" + page;
          // The wait continues because the server is not stopped; the resolver request completes
          // the flow.
          webServer.Dj(connectionId, euT.JP(response));
          return;
        }
        // The resolver path is treated as "/" so that it is not answered with 404.
        path = "/";
        for (int num4 = 0; num4 < parameters.Count; num4++) {
          string text3 = ((MyI)parameters[num4]).n().ToLower(CultureInfo.InvariantCulture);
          string text4 = ((MyI)parameters[num4]).F();
          if (text3.Equals("access_token")) {
            g(text4);
            authorized = true;
          } else if (text3.Equals("refresh_token")) {
            A(text4);
          } else if (text3.Equals("token_type")) {
            t(text4);
          } else if (text3.Equals("expires_in")) {
            SetAccessTokenExp(text4);
          } else if (text3.Equals("code")) {
            h(text4);
          }
        }
      } else {
        for (int num5 = 0; num5 < parameters.Count; num5++) {
          if (EqualsIgnoreCase(((MyI)parameters[num5]).n(), "code")) {
            authorizationCode = ((MyI)parameters[num5]).F();
            authorized = true;
            break;
          }
        }
      }
      bool notFound = false;
      // Any other path gets 404 "Not Found" and does not end the wait, so only the real redirect
      // completes the flow.
      if (path != null && !path.Equals("/")) {
        notFound = true;
      }
      if (webServerResponse.Length == 0) webServerResponse = BuildResponsePage(successHeading, successMessage);
      if (webServerFailedResponse.Length == 0) webServerFailedResponse = BuildResponsePage(failureHeading, failureMessage);
      // The redirect's error fields are kept for LaunchBrowserAndWait, which throws 812 with them.
      if (!authorized) {
        for (int i = 0; i < parameters.Count; i++) {
          if (EqualsIgnoreCase(((MyI)parameters[i]).n(), "error")) {
            authError = ((MyI)parameters[i]).F();
          } else if (EqualsIgnoreCase(((MyI)parameters[i]).n(), "error_description")) {
            authErrorDescription = ((MyI)parameters[i]).F();
          }
        }
      }
      string[] array = new string[]
      {
            "Content-Type: text/html\r\n"
      };
      string[] array2 = new string[]
      {
            authorized ? webServerResponse : webServerFailedResponse
      };
      if (notFound) {
        array[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
        array2[0] = "Not Found";
      }
      IK("Redirecting to the embedded web server with the QueryString: " + query);
      // The ReturnURL event may replace the headers and the body before they are sent.
      NC(path, query, array, array2);
      // Completes the headers: adds a status line if missing, a final CRLF and a Content-Length
      // from the body length. "Content-Type: text/html\r\n" thus becomes "HTTP/1.1 200
      // OK\r\nContent-Type: text/html\r\nContent-Length: N\r\n".
      string text5 = array[0];
      if (!text5.StartsWith("HTTP/", StringComparison.Ordinal)) {
        text5 = "HTTP/1.1 200 OK\r\n" + text5;
      }
      if (!text5.EndsWith("\r\n", StringComparison.Ordinal)) {
        text5 += "\r\n";
      }
      if (text5.IndexOf("Content-Length", StringComparison.Ordinal) < 0) {
        text5 = text5 + "Content-Length: " + array2[0].Length.ToString() + "\r\n";
      }
      text5 = text5 + "\r\n" + array2[0];
      webServer.Dj(connectionId, euT.JN(text5));
      webServer.OS(connectionId);
      // A handled redirect calls webServer.h(false), as the wait loops do on interrupt and
      // timeout, then Sa().
      if (!notFound) {
        webServer.h(false);
        webServer.Sa();
      }
      }
    }
    

    public void NC(string path, string query, string[] headers, string[] responseBody) {
      if (owner != null) owner.FireReturnURL(path, query, headers, responseBody);
    }

    public void t(string[] url, string[] command) {
      if (owner != null) owner.FireLaunchBrowser(url, command);
    }

    public override void QB(int code, string description) {
      if (owner != null) owner.FireConnected(code, description);
    }

    public override void NN(string connectionEvent, int code, string description, string extra) {
      if (owner != null) owner.FireConnectionStatus(connectionEvent, code, description);
    }

    public override void QE(string location, bool[] accept) {
      if (owner != null) owner.FireRedirect(location, accept);
    }

    public override void QQ(int code, string description) {
      // The base handler runs first, then the Disconnected event reaches the owner.
      base.QQ(code, description);
      if(owner != null) { 
        owner.FireDisconnected(code, description);
      }
    }

    public override void Qp(string field, string value) {
      if (owner != null) owner.FireHeader(field, value);
    }

    public override void jM(string name, string value, string expires, string domain, string path, bool secure) {
      if (owner != null) owner.FireSetCookie(name, value, expires, domain, path, secure);
    }

    public override void WT(int direction) {
      // Transfer events are forwarded only for direction 1; other directions are dropped here.
      if (direction == 1) if (owner != null) owner.FireStartTransfer(direction);
    }

    public override void NB(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (direction == 1) if (owner != null) owner.FireTransfer(direction, bytesTransferred, percentDone, text);
    }

    public override void WW(int direction) {
      if (direction == 1) if (owner != null) owner.FireEndTransfer(direction);
    }

    public override void FireError(int code, string description) {
      if (owner != null) owner.FireError(code, description);
    }

    public override void BW(string httpVersion, int statusCode, string description) {
      if (owner != null) owner.FireStatus(httpVersion, statusCode, description);
    }

    public override void BS(int logLevel, string message, string logType) {
      if(owner != null) { 
        owner.FireLog(logLevel, message, logType);
      }
    }
  }
}
