/*
 * The file defines three classes. miX wraps an OAuth 2.0 client object (i) and the HTTPS client it
 * sends requests through (evi), and exposes their settings through getter/setter pairs and
 * string-keyed configuration, action and method dispatchers. Before an authorization, a completion
 * or a token refresh, Oy pushes base settings, the custom parameters held in evj and the
 * local-server cipher suite string evk into the client, and Ir runs afterwards in a finally block.
 * TLS, browser, wait and error callbacks go to the owner's event object y when one is set. miE
 * keeps a snapshot of an IMAP client's capabilities, and myQ builds a message summary from IMAP
 * FETCH response lines.
 */
namespace sbx220x
{

	/// <summary>
	/// Instances are made by the nested descriptor Wt through yW, which passes the owner and
	/// context on to this constructor.
	/// </summary>
	public class miX: mnP
	{

            // events
            protected miP y;

            /// <summary>
            /// y is set in the constructor only when the owner is a miP; otherwise it stays null
            /// and every forward below does nothing. The array parameters (signedData, accept,
            /// abort) are passed by reference, so a handler can write results back into them for
            /// the caller.
            /// </summary>
            protected override void d(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
                if (y != null) y.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            }
            protected override void V(string serverHost, string serverIP, bool[] accept) {
                if (y != null) y.FireTLSCertValidate(serverHost, serverIP, accept);
            }
            protected override void yy(string host, string caNames) {
                if (y != null) y.FireTLSCertNeeded(host, caNames);
            }
            protected override void yE(string host, string hint) {
                if (y != null) y.FireTLSPSK(host, hint);
            }
            protected override void yI(string host, bool[] abort) {
                if (y != null) y.FireTLSHandshake(host, abort);
            }
            protected override void M(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort) {
                if (y != null) y.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
            }
            protected override void yc(string host) {
                if (y != null) y.FireTLSShutdown(host);
            }
            /// <summary>
            /// This callback ignores its arguments and raises no event.
            /// </summary>
            protected override void yO(string host, string value) {}

            // necessary class variable
            protected SBSimpleOAuth2.TElSimpleOAuth2Client i;
            /// <summary>
            /// i is the OAuth client and evi is the HTTPS client the constructor assigns to
            /// i.HTTPClient. n is the certificate storage set as i.ServerCerts, so the certificates
            /// added by v and m go to the client. evj holds custom request parameters, which Iz
            /// copies into i. evk is the raw cipher suite string that OW parses.
            /// </summary>
            protected SBHTTPSClient.TElHTTPSClient evi;
            protected mvW evj;
            protected SBCustomCertStorage.TElMemoryCertStorage n;
            protected string evk;

            /// <summary>
            /// Runs after every Oy-guarded operation, inside a finally block, so it also runs when
            /// the operation throws.
            /// </summary>
            protected void Ir() {
				J();
            }

            protected void Iz() {
                // An empty evj clears the client's custom parameters. Otherwise each entry is set
                // in list order, with p() as the name and B() as the value.
                if (evj.get_Count() == 0) { i.ClearCustomParams(); return; }
                int last = evj.get_Count() - 1;
                for (int index = 0; index <= last; index++)
                {
                    mvy param = evj.L(index);
                    i.SetCustomParam(param.p(), param.B());
                }
            }

            /// <summary>
            /// Parses evk into enable and disable switches for cipher indices 0..241. Commas are
            /// turned into semicolons first, so both work as separators. Each entry may carry a '-'
            /// (disable) or '+' (enable) sign, which is stripped before matching. Names are matched
            /// case-insensitively against SSLCipherSuiteNames. For example "A;-B,C" enables A with
            /// priority 10000, disables B, and enables C with priority 9999.
            /// </summary>
            protected void OW() {
                // The starting priority drops by one for each enabled suite that matches, so the
                // order of the string decides the preference.
                int priority = 10000;
                string suite = SBStrUtils.__Global.StringReplace(evk, ",", ";");
                string[] suites = SBStrUtils.__Global.StringSplit(suite, ';', true);
                int suiteCount = suites != null ? suites.Length : 0;
                for (int index = 0; index < suiteCount; index++)
                {
                    suite = suites[index];
                    bool enable = true;
                    // A '-' sign turns this entry into a disable. Any other entry enables.
                    if (suite[zQ.C()] == '-') enable = false;
                    if (suite[zQ.C()] == '-' || suite[zQ.C()] == '+') suite = SBStrUtils.__Global.StringRemove(suite, 0, 1);
                    // The "all" keyword is compared exactly, without ignoring case, and switches
                    // every index in the range to the entry's enable state.
                    if (suite == "all")
                    {
                        for (short cipher = 0; cipher <= 241; cipher++)
                            i[cipher] = enable;
                    }
                    for (short cipher = 0; cipher <= 241; cipher++)
                    {
                        if (SBStrUtils.__Global.StringEquals(suite, SBSSLConstants.__Global.SSLCipherSuiteNames[cipher], true))
                        {
                            i[cipher] = enable;
                            // Only enabled suites use up a priority value, so a disabled entry
                            // leaves no gap in the numbering.
                            if (enable) { i.set_ServerCipherSuitePriorities(cipher, priority); priority--; }
                            // The first matching name wins, and the rest of the table is not
                            // scanned.
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Prepares the client before a network operation, in this order: base setup R(), the
            /// HTTP client handed to the base through N, then custom parameters, then the cipher
            /// suites parsed from evk. A change made through nm or the custom parameter list
            /// therefore takes effect at the next call that runs Oy.
            /// </summary>
            protected void Oy() {
				R();
                N(evi);
                Iz();
                OW();
            }

            /// <summary>
            /// Decodes the Base64 text, loads the certificate with the given password and adds it
            /// to n. A null decode result is passed on with length 0. On both the success path and
            /// the failure path the local reference goes through zQ.T, and a caught exception is
            /// passed to mvn.Vg.
            /// </summary>
            protected void v(string certificate, string password) {
                SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate();
                object disposable;
                try
                {
                    byte[] buffer = SBEncoding.__Global.Base64DecodeArray(certificate);
                    cert.LoadFromBufferAuto(buffer, 0, buffer != null ? buffer.Length : 0, password);
                    this.n.Add(cert, true);
                    disposable = cert;
                    zQ.T(ref disposable);
                    cert = (SBX509.TElX509Certificate)disposable;
                }
                catch (System.Exception ex)
                {
                    disposable = cert;
                    zQ.T(ref disposable);
                    cert = (SBX509.TElX509Certificate)disposable;
                    mvn.Vg(ex);
                }
            }

            /// <summary>
            /// Same as v, but the certificate is loaded from a file path.
            /// </summary>
            protected void m(string fileName, string password) {
                SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate();
                object disposable;
                try
                {
                    cert.LoadFromFileAuto(fileName, password);
                    this.n.Add(cert, true);
                    disposable = cert;
                    zQ.T(ref disposable);
                    cert = (SBX509.TElX509Certificate)disposable;
                }
                catch (System.Exception ex)
                {
                    disposable = cert;
                    zQ.T(ref disposable);
                    cert = (SBX509.TElX509Certificate)disposable;
                    mvn.Vg(ex);
                }
            }

            /// <summary>
            /// Second step of the split flow, reached through yG "CompleteAuthorization". It
            /// applies the full setup and hands the redirect text to the client. Ir runs even when
            /// completion throws.
            /// </summary>
            protected void m(string redirectResponse) {
				Oy();
				try
				{
					i.CompleteAuthorization(redirectResponse);
				}
				finally
				{
					Ir();
				}
            }

            /// <summary>
            /// First step of the split flow. Only the custom parameters are applied (not the full
            /// Oy), and the authorization URL the client builds is returned to the caller.
            /// </summary>
            protected string OE() {
				Iz();
                return i.StartAuthorization();
            }

            /// <summary>
            /// The browser-launch handler. The handled flag travels through an array so that the
            /// event handler can set it. If no handler claims the URL, or y is null, the URL is
            /// passed to Process.Start.
            /// </summary>
            protected void Q(object sender, string url) {
                bool handled = false;
                if (y != null)
                {
                    bool[] handledRef = zQ.II(handled);
                    y.FireLaunchBrowser(url, handledRef);
                    handled = zQ.IC(handledRef);
                }
                if (handled) return;
                System.Diagnostics.Process.Start(url);
            }

            /// <summary>
            /// The wait handler. It does nothing without y, which leaves cancel unchanged. The uint
            /// elapsed value is cast to int, and cancel makes a round trip through an array so the
            /// handler can request cancellation.
            /// </summary>
            protected void P(object sender, uint elapsed, ref bool cancel) {
                if (y == null) return;
                bool[] cancelRef = zQ.II(cancel);
                y.FireWait((int)elapsed, cancelRef);
                cancel = zQ.IC(cancelRef);
            }

            /// <summary>
            /// Gives the PKCE mode as the lowercase name that R(string) accepts back. For example,
            /// pkceS256 gives "s256", which R maps back to pkceS256.
            /// </summary>
            protected string OI() {
                switch (i.PKCEMode)
                {
                    case SBOAuth2.TSBOAuth2PKCEMode.pkceNone:
                        return "none";
                    case SBOAuth2.TSBOAuth2PKCEMode.pkcePlain:
                        return "plain";
                    case SBOAuth2.TSBOAuth2PKCEMode.pkceS256:
                        return "s256";
                    default:
                        return "";
                }
            }

            /// <summary>
            /// Matching ignores case. "sha256" is accepted as a second name for S256. Any other
            /// text, including an empty string, selects pkceNone.
            /// </summary>
            protected SBOAuth2.TSBOAuth2PKCEMode R(string mode) {
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "plain"))
                    return SBOAuth2.TSBOAuth2PKCEMode.pkcePlain;
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "s256") || SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "sha256"))
                    return SBOAuth2.TSBOAuth2PKCEMode.pkceS256;
                return SBOAuth2.TSBOAuth2PKCEMode.pkceNone;
            }

            /// <summary>
            /// Reads a configuration value by name and formats it through the shared descriptor's
            /// En. Options bit 1 is EncodeScope and bit 2 is AddOpenIDScope. For example, Options =
            /// 3 reports both as true. Names not handled here go to the base class.
            /// </summary>
            protected override string ys(string name) {
                zm.pZ settings = Eb();
                if (zQ.p(name, "CacheControl"))
                    return settings.En(i.CacheControl);
                else if (zQ.p(name, "IDToken"))
                    return settings.En(i.IDToken);
                else if (zQ.p(name, "PKCEMode"))
                    return OI();
                else if (zQ.p(name, "GrantTypeString"))
                    return settings.En(i.GrantTypeString);
                else if (zQ.p(name, "EncodeScope"))
                {
                    bool flag = (i.Options & 1) == 1;
                    return settings.En(flag);
                }
                else if (zQ.p(name, "AddOpenIDScope"))
                {
                    bool flag = (i.Options & 2) == 2;
                    return settings.En(flag);
                }
                else if (zQ.p(name, "ListenURL"))
                    return settings.En(Os());
                else if (zQ.p(name, "LocalServerBaseConfiguration"))
                    return settings.En((long)Ob());
                else if (zQ.p(name, "LocalServerCiphersuites"))
                    return settings.En(Of());
                else if (zQ.p(name, "LocalServerVersions"))
                    return settings.En((long)Oc());
                return base.ys(name);
            }

            /// <summary>
            /// The setter counterpart of ys. IDToken has no branch here, so setting it falls
            /// through to base.z. For example, with Options = 3, setting EncodeScope to false gives
            /// 3 &amp; ~1 = 2, and AddOpenIDScope stays on.
            /// </summary>
            protected override void z(string name, string value) {
                if (zQ.p(name, "CacheControl"))
                    i.CacheControl = Eb().L(value);
                else if (zQ.p(name, "PKCEMode"))
                    i.PKCEMode = R(value);
                else if (zQ.p(name, "GrantTypeString"))
                    i.GrantTypeString = Eb().L(value);
                else if (zQ.p(name, "EncodeScope"))
                {
                    bool flag = Eb().p(value);
                    if (flag) i.Options = i.Options | 1; else i.Options = i.Options & ~1;
                }
                else if (zQ.p(name, "AddOpenIDScope"))
                {
                    bool flag = Eb().p(value);
                    if (flag) i.Options = i.Options | 2; else i.Options = i.Options & ~2;
                }
                else if (zQ.p(name, "ListenURL"))
                    nn(Eb().L(value));
                else if (zQ.p(name, "LocalServerBaseConfiguration"))
                    nP(Eb().C(value));
                else if (zQ.p(name, "LocalServerCiphersuites"))
                    nm(Eb().L(value));
                else if (zQ.p(name, "LocalServerVersions"))
                    nT(Eb().C(value));
                else
                    base.z(name, value);
            }

            /// <summary>
            /// T and D report the HTTP client's cumulative byte totals. The constructor wraps them
            /// in mvH delegates.
            /// </summary>
            protected long T(object sender) { return evi.TotalBytesSent; }
            protected long D(object sender) { return evi.TotalBytesReceived; }
            /// <summary>
            /// Forwards only the error code, with an empty message. The fatal and remote flags are
            /// dropped.
            /// </summary>
            protected void g(object sender, int errorCode, bool fatal, bool remote) {
                if (y != null) y.FireError(errorCode, "");
            }

            /// <summary>
            /// Handles the named actions that add a local server certificate. CERTIFICATE or
            /// FILENAME is checked with zQ.C, and the invalid-value call names the parameter that
            /// failed. PASSWORD is passed on as read, and success returns zQ.a().
            /// </summary>
            protected override string yM(string name, mvW pars) {
                if (zQ.p(name, "AddLocalServerCertificate"))
                {
                    string certificate = pars.p("CERTIFICATE");
                    if (zQ.C(certificate))
                        zQ.C(1048577, "Invalid value of parameter \"{0}\"", new object[] { "CERTIFICATE" });
                    string password = pars.p("PASSWORD");
                    v(certificate, password);
                    return zQ.a();
                }
                else if (zQ.p(name, "AddLocalServerCertificateFromFile"))
                {
                    string fileName = pars.p("FILENAME");
                    if (zQ.C(fileName))
                        zQ.C(1048577, "Invalid value of parameter \"{0}\"", new object[] { "FILENAME" });
                    string password = pars.p("PASSWORD");
                    m(fileName, password);
                    return zQ.a();
                }
                return base.yM(name, pars);
            }

			/// <summary>
			/// The wiring order matters. evi must exist before it is passed to w, hooked for errors
			/// and assigned to i.HTTPClient. n must exist before it becomes i.ServerCerts.
			/// AutoRefresh starts as true, which On depends on to decide whether to refresh.
			/// </summary>
			public miX(object owner, object context) : base(owner, context)
			{
                if (owner is miP) y = (miP)owner;
                evi = new SBHTTPSClient.TElHTTPSClient();
                evi.RequestCompressionGZip = false;
                w(evi);
                evi.OnError += new SBUtils.TSBErrorEvent(g);
                i = new SBSimpleOAuth2.TElSimpleOAuth2Client();
                i.AutoRefresh = true;
                i.HTTPClient = evi;
                i.OnLaunchBrowser += new SBSimpleOAuth2.TSBSimpleOAuth2LaunchBrowserEvent(Q);
                i.OnWait += new SBSimpleOAuth2.TSBSimpleOAuth2WaitEvent(P);
                n = new SBCustomCertStorage.TElMemoryCertStorage();
                i.ServerCerts = n;
                evk = zQ.a();
                enx.JL(new mvH(T));
                enx.Jp(new mvH(D));
                evj = new mvW();
			}

			/// <summary>
			/// Hands each owned object to zQ.T in turn (i, n, evi, evj) and stores the result back,
			/// then runs the base cleanup last.
			/// </summary>
			public override void Es()
			{
                object disposable = i;
                zQ.T(ref disposable);
                i = (SBSimpleOAuth2.TElSimpleOAuth2Client)disposable;

                disposable = n;
                zQ.T(ref disposable);
                n = (SBCustomCertStorage.TElMemoryCertStorage)disposable;

                disposable = evi;
                zQ.T(ref disposable);
                evi = (SBHTTPSClient.TElHTTPSClient)disposable;

                disposable = evj;
                zQ.T(ref disposable);
                evj = (mvW)disposable;
                base.Es();
			}

            /// <summary>
            /// Every instance shares the single static descriptor, which ys and z use for value
            /// conversion.
            /// </summary>
            public override zm.pZ Eb() { return miX.Wt.y; }

      	    /// <summary>
      	    /// The descriptor for miX. One static instance is built in the static constructor. Ef
      	    /// reports the miX type and yW creates a new miX for a given owner and context.
      	    /// </summary>
      	    public class Wt: mnP.Wq
			{
                internal static readonly miX.Wt y;

                public Wt() {}
                public override System.Type Ef() { return typeof(miX); }
           	 	static Wt() { y = new miX.Wt(); }
            	public override object yW(object owner, object context) { return new miX(owner, context); }

				public override void EU()
				{
					base.EU();
				}

				public override void Er()
				{
					base.Er();
				}
     		}

            /// <summary>
            /// Runs the one-call authorization with the full Oy setup. The client and the HTTP
            /// client are passed to v with labelled stages before the call and after it. An
            /// exception from Authorize sets the result to false and is handed to mvn.Vg. Ir runs
            /// in the finally block whatever the outcome.
            /// </summary>
            public bool OO() {
                Oy();
                v(0, "OAuthClient.BeforeAuthorize.SimpleOAuth2Client", i);
                v(0, "OAuthClient.BeforeAuthorize.HTTPSClient", evi);
                bool authorized;
                try
                {
                    try
                    {
                        authorized = i.Authorize();
                    }
                    catch (System.Exception ex)
                    {
                        authorized = false;
                        mvn.Vg(ex);
                    }
                    v(0, "OAuthClient.AfterAuthorize.SimpleOAuth2Client", i);
                }
                finally
                {
                    Ir();
                }
                return authorized;
            }

            /// <summary>
            /// Dispatches named methods. "StartAuthorization" returns the URL, and
            /// "CompleteAuthorization" treats pars as the redirect response and returns zQ.a().
            /// Other names go to the base class.
            /// </summary>
            public override string yG(string name, string pars) {
                if (zQ.p(name, "StartAuthorization"))
                    return OE();
                else if (zQ.p(name, "CompleteAuthorization"))
                {
                    m(pars);
                    return zQ.a();
                }
                return base.yG(name, pars);
            }


            /// <summary>
            /// Returns the access token. With AutoRefresh on and no refresh possible, the stored
            /// token is returned at once, with neither Oy nor Ir run. When a refresh is possible,
            /// setup runs first and Ir runs afterwards. With AutoRefresh off, the token is read
            /// with no setup. An exception from reading the token goes to mvn.Vg.
            /// </summary>
            public string On() {
                string token = default;
                if (i.AutoRefresh)
                {
                    if (!i.CanRefresh()) { token = i.AccessToken; return token; }
                    Oy();
                    Iz();
                }
                try
                {
                    token = i.AccessToken;
                }
                catch (System.Exception ex)
                {
                    mvn.Vg(ex);
                }
                finally
                {
                    if (i.AutoRefresh) Ir();
                }
                return token;
            }

            /// <summary>
            /// Sets the token directly, with no call to the server.
            /// </summary>
            public void B(string value) { i.AccessToken = value; }

            public string Ok() { return i.AuthURL; }
            public void S(string value) { i.AuthURL = value; }

            public bool OH() { return i.AutoRefresh; }
            public void g(bool value) { i.AutoRefresh = value; }

            public string Od() { return i.ClientID; }
            public void Q(string value) { i.ClientID = value; }

            public string OM() { return i.ClientSecret; }
            public void Y(string value) { i.ClientSecret = value; }

            public mvW Oq() { return evj; }

            /// <summary>
            /// ExpiresAt is exchanged as a string through zQ.g on read and zQ.w on write.
            /// </summary>
            public string OA() { return zQ.g(i.ExpiresAt); }
            public void e(string value) { i.ExpiresAt = zQ.w(value); }

            public int Oj() { return i.ExpiresIn; }

            /// <summary>
            /// A response list with no lines reads back as zQ.a(). A value that zQ.C flags clears
            /// the list instead of setting its text.
            /// </summary>
            public string OV() { if (i.FailureResponse.Count == 0) return zQ.a(); else return i.FailureResponse.Text; }
            public void v(string value) { if (zQ.C(value)) i.FailureResponse.Clear(); else i.FailureResponse.Text = value; }

            /// <summary>
            /// Public grant type codes are 0 authorization code, 1 implicit, 2 resource owner
            /// password, 3 client credentials, 4 hybrid id_token, 5 hybrid token, and 6 hybrid all.
            /// A client value outside these goes to zQ.o.
            /// </summary>
            public int Ox() {
                int grantType = 0;
                switch (i.GrantType)
                {
                    case SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode:
                        grantType = 0;
                        break;
                    case SBOAuth2.TSBOAuth2GrantType.oauthImplicit:
                        grantType = 1;
                        break;
                    case SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword:
                        grantType = 2;
                        break;
                    case SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials:
                        grantType = 3;
                        break;
                    case SBOAuth2.TSBOAuth2GrantType.oidcHybridIdToken:
                        grantType = 4;
                        break;
                    case SBOAuth2.TSBOAuth2GrantType.oidcHybridToken:
                        grantType = 5;
                        break;
                    case SBOAuth2.TSBOAuth2GrantType.oidcHybridAll:
                        grantType = 6;
                        break;
                    default:
                        zQ.o(1048580, "Unsupported OAuth grant type");
                        break;
                }
                return grantType;
            }
            /// <summary>
            /// The inverse of Ox. An integer outside 0..6 goes to zQ.o and leaves GrantType
            /// unchanged.
            /// </summary>
            public void a(int value) {
                switch (value)
                {
                    case 0:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
                        break;
                    case 1:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthImplicit;
                        break;
                    case 2:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthResourceOwnerPassword;
                        break;
                    case 3:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthClientCredentials;
                        break;
                    case 4:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oidcHybridIdToken;
                        break;
                    case 5:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oidcHybridToken;
                        break;
                    case 6:
                        i.GrantType = SBOAuth2.TSBOAuth2GrantType.oidcHybridAll;
                        break;
                    default:
                        zQ.o(1048580, "Unsupported OAuth grant type");
                        break;
                }
            }

            public string OP() { return i.Password; }
            public void nI(string value) { i.Password = value; }

            public string Ol() { return i.RedirectURL; }
            public void nW(string value) { i.RedirectURL = value; }

            public string OU() { return i.RefreshToken; }
            public void nD(string value) { i.RefreshToken = value; }

            public string Or() { return i.Scope; }
            public void nx(string value) { i.Scope = value; }

            public string Oz() { return i.State; }
            public void nc(string value) { i.State = value; }

            /// <summary>
            /// Works the same way as OV and v, but for SuccessResponse.
            /// </summary>
            public string nW() { if (i.SuccessResponse.Count == 0) return zQ.a(); else return i.SuccessResponse.Text; }
            public void nR(string value) { if (zQ.C(value)) i.SuccessResponse.Clear(); else i.SuccessResponse.Text = value; }

            public int ny() { return i.Timeout; }
            public void nB(int value) { i.Timeout = value; }

            public string nE() { return i.TokenType; }
            public string nI() { return i.TokenURL; }
            public void nl(string value) { i.TokenURL = value; }

            public string nO() { return i.Username; }
            public void nS(string value) { i.Username = value; }

            /// <summary>
            /// Codes are 0 default, 1 compatible, 2 comprehensive insecure and 3 highly secure. An
            /// unmapped client value reads as 0 instead of raising an error.
            /// </summary>
            public int Ob()
            {
                switch (i.ServerConfiguration)
                {
                    case SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault:
                        return 0;
                    case SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible:
                        return 1;
                    case SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure:
                        return 2;
                    case SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure:
                        return 3;
                    default:
                        return 0;
                }
            }
            /// <summary>
            /// Only 0..3 are accepted. Any other value goes to zQ.o and leaves ServerConfiguration
            /// unchanged.
            /// </summary>
            public void nP(int value)
            {
                switch (value)
                {
                    case 0:
                        i.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
                        break;
                    case 1:
                        i.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcCompatible;
                        break;
                    case 2:
                        i.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcComprehensiveInsecure;
                        break;
                    case 3:
                        i.ServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcHighlySecure;
                        break;
                    default:
                        zQ.o(1048580, "Unsupported base TLS configuration");
                        break;
                }
            }

            public string Os() { return i.ListenURL; }
            public void nn(string value) { i.ListenURL = value; }

            public int Oc()
            {
                return i.ServerVersions;
            }
            /// <summary>
            /// Copies only the six low bits (1 through 32) into ServerVersions. For example, 76 (64
            /// + 8 + 4) stores 12, because the 64 bit is dropped.
            /// </summary>
            public void nT(int value)
            {
                short versions = 0;
                if ((value & 1) != 0) versions |= 1;
                if ((value & 2) != 0) versions |= 2;
                if ((value & 4) != 0) versions |= 4;
                if ((value & 8) != 0) versions |= 8;
                if ((value & 16) != 0) versions |= 16;
                if ((value & 32) != 0) versions |= 32;
                i.ServerVersions = versions;
            }

            /// <summary>
            /// Returns the raw string as stored. It is not checked or parsed until OW runs during
            /// Oy.
            /// </summary>
            public string Of()
            {
                return evk;
            }

            public void nm(string value) { evk = value; }

            /// <summary>
            /// Maps the HTTP client's keep-alive policy to 0 standard, 1 prefer keep-alive, 2 rely
            /// on server and 3 disabled. nU is the inverse.
            /// </summary>
            public int OG()
            {
                int policy = 0;
                switch (evi.KeepAlivePolicy)
                {
                    case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined:
                        policy = 0;
                        break;
                    case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive:
                        policy = 1;
                        break;
                    case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer:
                        policy = 2;
                        break;
                    case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled:
                        policy = 3;
                        break;
                    default:
                        zQ.o(19922945, "Unsupported keep-alive policy");
                        break;
                }
                return policy;
            }
            /// <summary>
            /// Values outside 0..3 go to zQ.o and leave the policy unchanged.
            /// </summary>
            public void nU(int value)
            {
                switch (value)
                {
                    case 0:
                        evi.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined;
                        break;
                    case 1:
                        evi.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
                        break;
                    case 2:
                        evi.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer;
                        break;
                    case 3:
                        evi.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;
                        break;
                    default:
                        zQ.o(1048580, "Unsupported keep-alive policy");
                        break;
                }
            }

            /// <summary>
            /// The ID token can only be read here, and ys also reports it under "IDToken".
            /// </summary>
            public string Ot() { return i.IDToken; }
      	}

	/// <summary>
	/// Holds IMAP server capabilities as a snapshot: the capability list joined into one string,
	/// and the IDLE and login-disabled flags.
	/// </summary>
	public class miE: zn
	{
			protected internal string v; // Capabilities
			protected internal bool y; // IdleSupported
			protected internal bool I; // LoginDisabled

			/// <summary>
			/// Resets to no capabilities, with both flags false. The constructor, g and a null yb
			/// source all start from this state.
			/// </summary>
			protected internal void m()
			{
				this.v = zQ.a();
				y = false;
				I = false;
			}

			/// <summary>
			/// A null client leaves the reset state. Capabilities are joined with single spaces in
			/// the client's order. For example, IMAP4rev1 then IDLE gives "IMAP4rev1 IDLE".
			/// </summary>
			protected internal void g(SBIMAPClient.TElIMAPClient client)
			{
				m();
				if (client == null) return;
				int last = client.Capabilities.Count - 1;
				for (int index = 0; index <= last; index++)
				{
					string capability = client.Capabilities[index];
					if (zQ.C(this.v))
						this.v = capability;
					else
						this.v = this.v + " " + capability;
				}
				y = client.IdleSupported;
				I = client.LoginDisabled;
			}

	    public miE() : base()
    	{
			m();
    	}

   		public override void Es()
    	{
      		base.Es();
    	}

    	/// <summary>
    	/// A null source resets this object. A source of another type goes to zQ.o before anything
    	/// is copied.
    	/// </summary>
    	public override void yb(zn source)
    	{
			if (source == null) { m(); return; }
			if (!(source is miE)) zQ.o();
			base.yb(source);
			this.v = (source as miE).v;
			y = (source as miE).y;
			I = (source as miE).I;
    	}

		public override zn Ec() { return new miE(); }

		public string T() { return this.v; }
		public bool D() { return y; }
		public bool R() { return I; }
	}

	/// <summary>
	/// A message summary filled from FETCH items: date, flags, sender, internal date, sequence ID,
	/// priority, recipients, size, subject and UID, plus any requested extra headers in W.
	/// </summary>
	public class myQ : zn
	{
			protected internal System.DateTime y; // Date
			protected internal int f; // Flags
			protected internal mvW W; // Headers
			protected internal string P; // From
			protected internal System.DateTime I; // InternalDate
			protected internal long n; // ID
			protected internal int evq; // Priority
			protected internal string E; // To
			protected internal long T; // RFC822Size
			protected internal string evr; // Subject
			protected internal int c; // UID

			/// <summary>
			/// Resets every field. Priority goes back to 2, the same value L uses when no
			/// X-Priority is found. The header list is passed to zQ.T.
			/// </summary>
			protected internal void J()
			{
			     y = zQ.w();
			     f = 0;
			     P = zQ.a();
			     I = zQ.w();
			     this.n = 0L;
			     evq = 2;
			     this.E = zQ.a();
			     T = 0L;
			     evr = zQ.a();
			     c = 0;
			     object headers = this.W;
			     zQ.T(ref headers);
			     this.W = (mvW)headers;
			}

			/// <summary>
			/// Matches names without regard to case against the keys stored by a, so the caller
			/// must pass the normalized form (uppercase, no hyphens).
			/// </summary>
			protected internal bool J(string headerName)
			{
			     if (W == null) return false;
			     int last = W.get_Count() - 1;
			     for (int index = 0; index <= last; index++)
			     {
			     	   if (SBStrUtils.__Global.StringEqualsIgnoreCase(headerName, W.L(index).p()))
			     	       return true;
			     }
			     return false;
			}

			/// <summary>
			/// Parses a line without an extra header list, so only the fixed fields are filled and
			/// W stays as it is.
			/// </summary>
			protected internal void R(SBIMAPClient.TElIMAPFetchResponseLine line)
			{
                string[] wantedHeaders = null; SBUtils.__Global.SetLength(ref wantedHeaders, 0);
				C(line, wantedHeaders);
			}

			/// <summary>
			/// A null line resets the object. The ID is taken only while it is still 0, so when
			/// several lines are merged the first line's ID is kept. Header items are parsed as
			/// MIME headers with a utf-8 starting charset.
			/// </summary>
			protected internal void C(SBIMAPClient.TElIMAPFetchResponseLine line, string[] wantedHeaders)
			{
				if (line == null) { J(); return; }
				if (this.n == 0) this.n = line.ID;
				int last = line.Count - 1;
				for (int index = 0; index <= last; index++)
				{
					SBIMAPClient.TElIMAPFetchResponseItem item = line.Get(index);
					string itemName = item.Name;
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "FLAGS")) f = mHL.EK(item.Flags);
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "INTERNALDATE")) I = item.DateTime;
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "RFC822.SIZE")) T = item.Number;
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "UID")) c = (int)item.Number;
                    else if (SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER]", true) || SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER.FIELDS", true))
                    {
                        SBMIME.TElMessageHeader header = new SBMIME.TElMessageHeader();
                        try
                        {
						    string charset = "utf-8";
                            header.Parse(SBUtils.__Global.AnsiStringOfString(item.RawValue), ref charset, false);
                            int addressLast = header.MailAddressListCount - 1;
                            for (int addressIndex = 0; addressIndex <= addressLast; addressIndex++)
                            {
                                SBMIME.TElMailAddressList addresses = header.GetMailAddressList(addressIndex);
                                string fieldName = addresses.FieldName;
                                // Address-list fields are handled before plain fields. A wanted
                                // field that appears in both is stored from its address form
                                // first, and N then rejects the second copy.
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "From")) P = mHL.Eh(addresses);
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "To")) this.E = mHL.Eh(addresses);
                                else if (N(fieldName, wantedHeaders)) a(fieldName, mHL.Eh(addresses));
                            }
                            int fieldLast = header.FieldsCount - 1;
                            for (int fieldIndex = 0; fieldIndex <= fieldLast; fieldIndex++)
                            {
                                SBMIME.TElMessageHeaderField field = header.GetField(fieldIndex);
                                string fieldName = field.Name;
                                // Date goes through w (RFC 822 parsing) and X-Priority through L.
                                // Neither is stored in W.
                                if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Date")) w(field.Value);
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Subject")) evr = field.Value;
                                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "X-Priority")) L(field.Value);
                                else if (N(fieldName, wantedHeaders)) a(fieldName, mHL.Eu(field));
                            }
						}
                        finally
                        {
                        	// The parsed header object goes to zQ.T whether or not parsing throws.
                        	object disposable = header;
                            zQ.T(ref disposable);
                            header = (SBMIME.TElMessageHeader)disposable;
                        }
                    }
				}
			}

			/// <summary>
			/// Names are compared without hyphens. The header name and the wanted entries are
			/// both uppercased, so the case of an entry does not matter. A
			/// single "*" accepts every header. An empty list accepts none. A header already stored
			/// is rejected, so the first occurrence wins.
			/// </summary>
			protected internal bool N(string headerName, string[] wantedHeaders)
			{
				// For example, a header "Content-Type" with the wanted entry "content-type" gives
				// the key "CONTENTTYPE" on both sides, which matches. The "*" shortcut applies
				// only when it is the sole entry.
				int wantedCount = wantedHeaders != null ? wantedHeaders.Length : 0;
				if (wantedCount == 0) return false;
				string key = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(headerName, "-", ""));
				if (wantedCount == 1 && wantedHeaders[0] == "*")
					return !J(key);
				for (int index = 0; index < wantedCount; index++)
				{
					string wanted = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(wantedHeaders[index], "-", ""));
					if (SBStrUtils.__Global.StringEquals(wanted, key))
						return !J(key);
				}
				return false;
			}

			/// <summary>
			/// The list is created on first use. Keys are stored in normalized form, so "X-Mailer"
			/// is kept as "XMAILER".
			/// </summary>
			protected internal void a(string headerName, string value)
			{
				if (this.W == null) this.W = new mvW();
				this.W.Q(SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(headerName, "-", "")), value);
			}

		/// <summary>
		/// W is set to null before J runs, so the reset starts from an empty header slot.
		/// </summary>
		public myQ() : base()
	   	{
			this.W = null;
			J();
		}

   		public override void Es()
    	{
      		base.Es();
    	}

    	/// <summary>
    	/// A null source resets this object, and a source of another type goes to zQ.o. Both dates
    	/// are cloned. Headers are copied with yf into the existing list or into a new one. When
    	/// the source has no headers, this object's list goes to zQ.T.
    	/// </summary>
    	public override void yb(zn source)
    	{
			if (source == null) { J(); return; }
			if (!(source is myQ)) zQ.o();
			base.yb(source);
			y = SBDateUtils.__Global.DateTimeClone((source as myQ).y);
			f = (source as myQ).f;
			P = (source as myQ).P;
			I = SBDateUtils.__Global.DateTimeClone((source as myQ).I);
			this.n = (source as myQ).n;
			evq = (source as myQ).evq;
			this.E = (source as myQ).E;
			T = (source as myQ).T;
			evr = (source as myQ).evr;
			c = (source as myQ).c;
            if (this.W == null)
            {
                if ((source as myQ).W != null)
				{
				     this.W = new mvW();
				     this.W.yf((source as myQ).W);
				}
            }
            else if ((source as myQ).W != null) this.W.yf((source as myQ).W); else
            {
                object headers = this.W;
                zQ.T(ref headers);
                this.W = (mvW)headers;
            }
    	}


		public override zn Ec() { return new myQ(); }

		/// <summary>
		/// Keeps the sequence ID in step after the message removedId is expunged. Only higher IDs
		/// shift down. For example, ID 7 with removed 3 becomes 6, while ID 7 with removed 7 stays
		/// 7, and 0 stays 0.
		/// </summary>
		public void Q(long removedId)
		{
			if (this.n > 0 && this.n > removedId)
				this.n--;
		}

		/// <summary>
		/// "Priority" is matched without regard to case and always answers with the numeric evq as
		/// text. Other names are looked up in W. With no list, the result is zQ.a().
		/// </summary>
		public string K(string name)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Priority"))
				return SBStrUtils.__Global.IntToStr(evq);
			else
				if (this.W == null)
					return zQ.a();
				else
					return this.W.p(name);
		}

		public string R() { return zQ.g(y); }
		public int Q() { return f; }
		public string K() { return P; }
		public string w() { return zQ.g(I); }
		public int L() { return evq; }
		public string i() { return this.E; }
		public long h() { return T; }
		public string u() { return evr; }
		public int D() { return c; }

		/// <summary>
		/// Parses into y by reference through the RFC 822 date parser.
		/// </summary>
		public void w(string value) { SBDateUtils.__Global.ParseRFC822TimeString(value, ref y); }
		/// <summary>
		/// Maps the first space-separated token of X-Priority to a reversed scale: 1 gives 4, 2
		/// gives 3, 4 gives 1 and 5 gives 0. Anything else, including "3" or empty input, keeps 2.
		/// For example, "1 (Highest)" gives 4.
		/// </summary>
		public void L(string value)
		{
			evq = 2;
			if (zQ.C(value)) return;
			string[] parts = SBStrUtils.__Global.StringSplit(value, ' ', true);
			int count = parts != null ? parts.Length : 0;
			if (count == 0) return;
			string level = parts[0];
			if (level == "1") evq = 4; else if (level == "2") evq = 3; else if (level == "4") evq = 1; else if (level == "5") evq = 0;
		}

		/// <summary>
		/// F, i, B and X give access to the flags (read and write), the sequence ID and the UID.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int F()
		{
			return Q();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void i(int value)
		{
			f = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public long B()
		{
			return this.n;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int X()
		{
			return D();
		}
	}
}
