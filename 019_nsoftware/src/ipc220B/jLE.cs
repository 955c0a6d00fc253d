using System;
using ipworksencrypt_csharp.nsoftware.IPWorksEncrypt.System;

namespace ipc220B {

internal partial class jLE : jSW {
  /// <summary>
  /// Sets the fields to their defaults; vb calls it for a reset. The order matters: lbc is created
  /// here only when null, so an existing HTTP/2 helper survives a reset, and it must exist before
  /// this.O() runs because O calls lbc.II() when PreserveConnection (S) is off, while lbz is
  /// created after O, which checks it for null. The defaults include ports 80, scheme "http",
  /// Accept-Encoding "gzip, deflate", version "1.1", a budget of 20 redirects and a 16384-byte
  /// chunk size.
  /// </summary>
  public void Q() {
    m = 0;
    kzs = 0;
    this.X = 0;
    l = 0;
    kzt = 0L;
    kzu = 0L;
    y = 0L;
    kzv = false;
    F = false;
    t = true;
    kzw = false;
    i = false;
    this.S = false;
    w = false;
    kzy = "";
    kzz = "";
    laa = "";
    lab = "";
    lac = null;
    this.v = false;
    b = true;
    n = false;
    q = false;
    lad = 0;
    lae = "";
    laf = "";
    this.C = "";
    lag = "";
    lah = "";
    lai = "gzip, deflate";
    laj = "";
    lak = "";
    this.D = "";
    lal = "";
    lam = "";
    lan = "";
    // u is the requested HTTP version; c, vq, ot, vE and d branch on it, and CQ replaces it.
    u = "1.1";
    lao = "IPWorks HTTP Component - www.nsoftware.com";
    laq = false;
    g = false;
    P = false;
    h = false;
    lar = 0;
    las = "";
    lat = "";
    // lau is the scheme word placed before an NTLM or Negotiate token; kH replaces it with the
    // first token of the server's challenge.
    lau = "NTLM";
    lav = "";
    law = false;
    lax = true;
    lay = false;
    J = false;
    laz = false;
    lba = new jXj();
    lbb = new jXj();
    lbe = 80;
    lbf = 80;
    lbg = "http";
    lbh = jAQ.A;
    K = "";
    this.z = "";
    this.pL = "";
    this.pp = "";
    this.pj = "";
    this.pS = "";
    lbi = 0L;
    k = null;
    lbj = null;
    lbk = new QkY();
    pr = "";
    lbl = new jAD();
    lbm = new jAD();
    lbo = new jpD();
    // A value of -1 in lbr and lbs means no cap on stored cookies and stored response headers, as
    // CB and oP test.
    lbr = -1;
    lbs = -1;
    lbt = new QkY();
    lbu.f();
    this.R = false;
    // lbv is the redirect budget copied into kO's counter; lbw is the buffer size T uses for
    // chunked uploads, and ChunkSize also pushes it to lbc.
    lbv = 20;
    lbw = 16384;
    ey(16384);
    // pI and pC are the scheme names matched against the URL in W, d and A; e(url) compares them
    // upper-cased with a trailing colon to pick the default port.
    pI = "HTTP";
    this.pC = "HTTPS";
    lbx = false;
    lby = false;
    pt = "";
    // lac is the helper handed to jAU.G in A whenever a URL is parsed, configured here with B(3)
    // and N('&', true).
    lac = new jXY(null, base.l);
    lac.B(3);
    lac.N('&', true);
    // The HTTP/2 helper is created once and kept across resets; wX settings such as ChunkSize and
    // HTTP2LocalWindowSize write straight into it.
    if (lbc == null) lbc = new jLA(this);
    eK(false);
    base.h = 80;
    this.O();
    lbz = new jLk(lbq, base.l, this);
    lca = 1;
    lcb = 0;
  }
  /// <summary>
  /// Reset entry point; delegates entirely to Q.
  /// </summary>
  public override void vb() {
    Q();
  }
  /// <summary>
  /// One step of the event pump used by every wait loop in this class. When lbc.p() reports pending
  /// work, lbc.Il() runs first; for version "3.0" the step is handed to lbd instead of the
  /// inherited socket pump, so HTTP/3 waits never touch the base connection.
  /// </summary>
  public override void vE() {
    if (lbc.p()) lbc.Il();
    if (u.Equals("3.0")) {
      lbd.K();
    } else {
      base.vE();
    }
  }
  /// <summary>
  /// Releases the helpers before the base class: lac is disposed, lbz gets I() then Dispose, and
  /// lbc and lbd are shut through Im and H. Each one is null-checked because lbd exists only after
  /// CQ("3.0").
  /// </summary>
  public override void wh(bool disposing) {
    if (lac != null) {
      lac.Dispose();
    }
    if (lbz != null) {
      lbz.I();
      lbz.Dispose();
    }
    if (lbc != null) lbc.Im();
    if (lbd != null) lbd.H();
    base.wh(disposing);
  }
  /// <summary>
  /// Rejects the change with error 143 while vq() reports a connection, because the Connection
  /// header and the platform KeepAlive are derived from kzv when each request is built.
  /// </summary>
  public override void oF(bool keepAlive) {
    if (vq()) {
      throw new jAv(143, "KeepAlive cannot be set while connected.");
    }
    kzv = keepAlive;
  }
  public override bool vn() {
    return kzv;
  }
  /// <summary>
  /// A null range is stored as empty, which disables the Range header. A non-empty value is sent as
  /// "Range: bytes=" plus the text, for versions 1.1 and 2.0 only, and makes W demand a 206 reply.
  /// </summary>
  public virtual void f(string range) {
    K = range != null ? range : "";
  }
  public virtual string s() {
    return K;
  }
  public string L() {
    return lag;
  }
  /// <summary>
  /// Stores the value as given; d copies it into an Authorization header whenever it is non-empty.
  /// </summary>
  public void L(string authorization) {
    lag = authorization;
  }
  /// <summary>
  /// Sets the URL and runs action 6, which kO maps to DELETE; T, U, Q(url) and H below do the same
  /// for actions 1 (GET), 3 (HEAD), 2 (POST) and 5 (PUT).
  /// </summary>
  public virtual void p(string url) {
    kM(url);
    this.kR(6);
  }
  public virtual void T(string url) {
    kM(url);
    this.kR(1);
  }
  public virtual void U(string url) {
    kM(url);
    this.kR(3);
  }
  /// <summary>
  /// Sets g before the base call; kf checks g inside the platform-client wait and copy loops and
  /// aborts the HttpWebRequest.
  /// </summary>
  public override void vF() {
    g = true;
    base.vF();
  }
  public virtual void Q(string url) {
    kM(url);
    this.kR(2);
  }
  public virtual void H(string url) {
    kM(url);
    this.kR(5);
  }
  /// <summary>
  /// Action 4 needs no URL: kO calls G, which resets the request settings, and returns without
  /// sending anything.
  /// </summary>
  public virtual void B() {
    this.kR(4);
  }
  /// <summary>
  /// Linear search using jSL.Equals; returns the first matching index or -1, which CB uses to
  /// choose between replacing and appending.
  /// </summary>
  public int e(jSL cookie) {
    for (int index = 0; index < lbk.Count; index++) {
      if (cookie.Equals(lbk[index])) {
        return index;
      }
    }
    return -1;
  }
  /// <summary>
  /// Prunes cookies when the target host or port changes, as called from e(url). Does nothing when
  /// DontClearCookiesOnUrlChange (lay) is set or the list is empty. Only cookies for which T() is
  /// true are kept, and lbk is replaced by a new list rather than edited in place.
  /// </summary>
  public void Y() {
    if (lay || lbk.Count == 0) return;
    QkY kept = new QkY();
    for (int index = 0; index < lbk.Count; index++) {
      jSL cookie = (jSL) lbk[index];
      if (cookie.T()) {
        kept.O(cookie);
      }
    }
    lbk = kept;
  }
  /// <summary>
  /// Supplying a stream clears base.k, the attached-file path, so the stream becomes the upload
  /// source; U, x and M all look at base.i before base.k.
  /// </summary>
  public virtual void j(QEE stream) {
    M(stream);
    if (stream != null) base.k = "";
  }
  /// <summary>
  /// Supplying a stream clears base.C, the output file path, so body data is no longer written to
  /// that file.
  /// </summary>
  public virtual void O(QEE stream) {
    this.p(stream);
    if (stream != null) base.C = "";
  }
  /// <summary>
  /// Resolves the proxy for the given scheme from the semicolon-separated list in OO and records it
  /// in the firewall object m, creating m on first use. An empty scheme following a non-empty one
  /// first calls G, which resets the request settings.
  /// </summary>
  private void M(string scheme) {
    if (this.pp.Length != 0 && scheme.Length == 0) G();
    this.pp = scheme;
    if (((jSz) this).m == null) ((jSz) this).m = new jLm();
    string host = B(scheme);
    // With FallBackToHttpProxy (lbp) set and no https entry found, the lookup is repeated with
    // "http", and the tunnel type chosen below then follows "http".
    if (lbp && jAU.vw(host) && scheme.Equals("https")) {
      scheme = "http";
      host = B(scheme);
    }
    ((jSz) this).m.r(host);
    ((jSz) this).m.B(V(scheme));
    // When both jAQ.B() and jSz.jS() hold, a host and port that jSz.W finds for the current URL
    // kzy override the list values, but only when both came back set.
    if (jAQ.B()) {
      if (jSz.jS()) {
        string autoHost = "";
        int autoPort = - 1;
        jSz.W(kzy, ref autoHost, ref autoPort);
        if (autoHost.Length > 0 && autoPort > - 1) {
          ((jSz) this).m.r(autoHost);
          ((jSz) this).m.B(autoPort);
        }
      }
    }
    string proxyHost = ((jSz) this).m.e();
    int proxyPort = ((jSz) this).m.a();
    // Chooses the tunnel type from the scheme: no host or port 0 gives type 0, "http" gives 7,
    // "https" 1, "socks" 3 and anything else 0. W later reads this type through m.O().
    if (proxyHost.Length == 0 || proxyPort == 0) {
      ((jSz) this).m.L(0);
    } else if (scheme.Equals("http")) {
      ((jSz) this).m.L(7);
    } else if (scheme.Equals("https")) {
      ((jSz) this).m.L(1);
    } else if (scheme.Equals("socks")) {
      ((jSz) this).m.L(3);
    } else {
      ((jSz) this).m.L(0);
    }
  }
  private string B(string scheme) {
    if (!jpD.U(OO)) return "";
    QEj tokens = new QEj(jpD.Qm(OO), ";");
    while (tokens.Q()) {
      string entry = tokens.H();
      int start = entry.IndexOf("=", StringComparison.Ordinal);
      if (start < 0) {
        start = entry.IndexOf("://", StringComparison.Ordinal);
        if (! (start < 0)) {
          start += 2;
        }
      }
      int colon = entry.LastIndexOf(":", StringComparison.Ordinal);
      // An entry with neither '=' nor "://" is a bare "host:port". It wins immediately for every
      // scheme but socks, so a bare entry listed before a scheme-specific one takes precedence.
      if (start < 0 && colon > - 1 && !scheme.Equals("socks")) {
        return jAU.U(entry, 0, colon);
      }
      if (colon > - 1 && entry.StartsWith(scheme + "=", StringComparison.Ordinal)) {
        return jAU.U(entry, start + 1, colon);
      }
      if (colon > 0 && entry.StartsWith(scheme + "://", StringComparison.Ordinal)) {
        return jAU.U(entry, start + 1, colon);
      }
    }
    return "";
  }
  /// <summary>
  /// Port for the same entries: the text after the last colon, trimmed and parsed with int.Parse,
  /// which throws on non-numeric text. An entry without '=' matches every scheme but socks;
  /// otherwise the entry must begin with "scheme=". For "socks=h:1080" and scheme "socks" the
  /// result is 1080. With no match it returns 0, which M treats as no proxy.
  /// </summary>
  private int V(string scheme) {
    if (!jpD.U(OO)) return 0;
    QEj tokens = new QEj(jpD.Qm(OO), ";");
    int port = 0;
    while (tokens.Q()) {
      string entry = tokens.H();
      int equals = entry.IndexOf("=", StringComparison.Ordinal);
      int colon = entry.LastIndexOf(":", StringComparison.Ordinal);
      if (colon > - 1 && (! (equals >= 0 || scheme.Equals("socks")) || entry.StartsWith(scheme + "=", StringComparison.Ordinal))) {
        return int.Parse(jAU.QC(entry, colon + 1).Trim());
      }
    }
    return port;
  }
  /// <summary>
  /// Resolves a proxy for the scheme and, when none is found, tries the socks entry. When an http
  /// or https entry is found, its host and port move into lbo and m's type is set to 0, so the
  /// proxy is then used through lbo rather than as a tunnel.
  /// </summary>
  public void N(string scheme) {
    M(scheme);
    if (((jSz) this).m.O() == 0) {
      M("socks");
    } else if (scheme.Equals("http") || scheme.Equals("https")) {
      lbo.r(((jSz) this).m.e());
      lbo.Y(((jSz) this).m.a());
      ((jSz) this).m.L(0);
    }
  }
  /// <summary>
  /// Prepares the connection target before a request on an unconnected object. It checks the host
  /// and scheme, applies proxy auto-config and decides whether the proxy is bypassed. It then sets
  /// the remote host and port with eN and eV and the security mode with rP, and logs the outcome
  /// through CM.
  /// </summary>
  private void W(string method) {
    if (laa.Length == 0) {
      throw new jAv(152, "No server specified in URL.");
    }
    // Accepted schemes are pI or pC under jAU.Qt. When ((jAQ) this).p() matches the literal tested
    // here, only pC passes. Any other scheme gives error 153.
    if (jAU.Qt(((jAQ) this).p(), "GardeLia") || !jAU.Qt(kzz, pI)) {
      if (!jAU.Qt(kzz, this.pC)) {
        throw new jAv(153, "Specified URLScheme (" + kzz + ") is invalid.");
      }
    }
    string message = "Sending Request: " + method + " (HTTP " + u + ") to " + this.QD();
    string via = "";
    string autoProxy = "";
    if ((lbo.a() || ((jSz) this).m.Q()) && Fi) {
      jEW log = new jEW();
      autoProxy = jpD.Q(kzy, log);
      string[] lines = jAU.QD(log.Q(), "\r\n");
      for (int index = 0; index < lines.Length; index++) Z(lines[index], "Info");
      if (autoProxy.Length > 0) {
        string[] proxies = jAU.QD(autoProxy, ";");
        int colon = proxies[0].LastIndexOf(":", StringComparison.Ordinal);
        ((jSz) this).m.B(int.Parse(proxies[0].Substring(colon + 1)));
        if (proxies[0].StartsWith("https://", StringComparison.Ordinal)) {
          int prefixLength = "https://".Length;
          ((jSz) this).m.r(proxies[0].Substring(prefixLength, colon - prefixLength));
          ((jSz) this).m.L(1);
        } else {
          ((jSz) this).m.r(proxies[0].Substring(0, colon));
          ((jSz) this).m.L(3);
        }
        ((jSz) this).m.H(true);
      }
    }
    // Without an auto-config answer but with lbo set to automatic, jpD.Q(laa, lbe, kzz) decides.
    // False resolves a proxy for the scheme through N; true clears m's type and lbo's server, so
    // the request goes direct.
    if (autoProxy.Length == 0 && lbo.a()) {
      if (!jpD.Q(laa, lbe, kzz)) {
        N(kzz);
      } else {
        if (((jSz) this).m != null) ((jSz) this).m.L(0);
        if (lbo.V().Length > 0) lbo.r("");
      }
    }
    // Bypass rules from pt() are evaluated once and pushed into both m and lbo. The same test is
    // repeated in d, so the request line agrees with the connection chosen here.
    bool bypassProxy = jpD.Q(pt(), laa, lbe, kzz);
    if (((jSz) this).m != null) {
      ((jSz) this).m.c(!bypassProxy);
    }
    if (lbo != null) {
      lbo.G(!bypassProxy);
    }
    if (lbo.V().Length > 0 && lbo.Q(jAU.Qt(kzz, this.pC)) != 3 && !bypassProxy) {
      ((jSz) this).m.L(0);
      eN(lbo.V());
      eV(lbo.M());
      via = " via proxy server '" + lbo.V() + ":" + lbo.M().ToString() + 
      "' with credentials '" + lbo.N() + 
      "\\" + this.kD(lbo.c()) + "' (" + lbo.d() + 
      ")";
    } else {
      eN(laa);
      eV(lbe);
    }
    if (!jAU.vw(lao)) {
      ((jSz) this).m.Y(lao);
    }
    // rP(3) is used for the plain scheme and rP(1) for the secure one; d uses pf() == 3 to choose
    // 80 rather than 443 as the default port.
    if (jAU.Qt(kzz, pI)) {
      rP(3);
    } else if (jAU.Qt(kzz, this.pC)) {
      rP(1);
    } else {
      throw new jAv(153, "Specified URLScheme is invalid.");
    }
    // With an lbo proxy and no bypass, lbo.Q decides: 1 and 2 only change the security mode, while
    // 3 configures m as a tunnel to the lbo server. For 3, lbo.L() values 0 and 3 map to type 1, 1
    // to type 8 (which also passes the request path), 4 to 4 and 5 to 5, and lbo's host, port,
    // user and password are copied. Other lbo.L() values leave m's type unchanged.
    if (lbo.V().Length > 0 && !bypassProxy) {
      switch (lbo.Q(jAU.Qt(kzz, this.pC))) {
        case 1:
          rP(1);
          break;
        case 2:
          rP(3);
          break;
        case 3:
          switch (lbo.L()) {
            case 0:
            case 3:
              ((jSz) this).m.L(1);
              break;
            case 1:
              ((jSz) this).m.L(8);
              ((jSz) this).m.K(Qh());
              break;
            case 4:
              ((jSz) this).m.L(4);
              break;
            case 5:
              ((jSz) this).m.L(5);
              break;
          }
          ((jSz) this).m.r(lbo.V());
          ((jSz) this).m.B(lbo.M());
          ((jSz) this).m.U(lbo.N());
          ((jSz) this).m.N(lbo.c());
          break;
      }
    }
    // The log line names the tunnel whenever m has a type; passwords appear as a run of 'x' from
    // kD.
    if (((jSz) this).m.O() != 0 && !bypassProxy) {
      via = " via proxy server '" + ((jSz) this).m.e() + ":" + ((jSz) this).m.a().ToString() + 
      "' with credentials '" + ((jSz) this).m.K() + 
      "\\" + this.kD(((jSz) this).m.s()) + "' (" + lbo.d() + 
      ")";
    }
    CM(message + via);
  }
  /// <summary>
  /// Full header block including the request line; kk turns it into the bytes stored in k.
  /// </summary>
  public virtual string Z(string method) {
    return d(method, true);
  }
  /// <summary>
  /// Builds the HTTP/1.x header text, ending with the blank line. With includeRequestLine false, as
  /// used for HTTP/2 and the platform client, only header lines are produced. It also records the
  /// method in pS, which the digest helpers read in Qk and kg.
  /// </summary>
  public virtual string d(string method, bool includeRequestLine) {
    this.pS = method;
    // The port is omitted from the request target and Host when it is the default for the security
    // mode: 80 when pf() is 3, 443 otherwise. With lbe 8080 on a plain URL, the Host line is
    // "Host: " + laa + ":8080".
    bool defaultPort = lbe == 80;
    if (!(this.pf() == 3)) {
      defaultPort = lbe == 443;
    }
    QEk headers = new QEk();
    if (includeRequestLine) {
      headers.DD(method + " ");
      bool bypassProxy = jpD.Q(pt(), laa, lbe, kzz);
      if (lbo.V().Length > 0 && lbo.Q(jAU.Qt(kzz, this.pC)) != 3 && !bypassProxy) {
        headers.DD(kzz + "://" + laa);
        if (!defaultPort) {
          headers.DD(":" + lbe.ToString());
        }
      }
      // AbsoluteURI (R) sends the whole URL kzy as the target instead of the path lab. The
      // negotiated version lap replaces u unless jAU.vw(lap) holds.
      if (this.R) {
        headers.DD(kzy);
      } else {
        headers.DD(lab);
      }
      headers.DD(" HTTP/" + (jAU.vw(lap) ? u : lap) + "\r\n");
    }
    // Host is added unless OtherHeaders (lam) starts with "host:" under jAU.Qt, compared on its
    // first five characters, or AbsoluteURI is on.
    string prefix = lam.Length > 4 ? jAU.U(lam, 0, 5) : "";
    if (!jAU.Qt(prefix, "host:") && !this.R) {
      headers.DD("Host: " + laa);
      if (!defaultPort) {
        headers.DD(":" + lbe.ToString());
      }
      headers.DD("\r\n");
    }
    if (lag.Length > 0) {
      headers.DD("Authorization: " + lag + "\r\n");
    }
    if (lbo.x().Length > 0) {
      headers.DD("Proxy-Authorization: " + lbo.x() + "\r\n");
    }
    if (lah.Length > 0) {
      headers.DD("Accept: " + lah + "\r\n");
    }
    if (t && lai.Length > 0) {
      headers.DD("Accept-Encoding: " + lai + "\r\n");
    }
    if (laj.Length > 0) {
      headers.DD("From: " + laj + "\r\n");
    }
    if (lao.Length > 0) {
      headers.DD("User-Agent: " + lao + "\r\n");
    }
    if (lak.Length > 0) {
      headers.DD("If-Modified-Since: " + lak + "\r\n");
    }
    if (this.D.Length > 0) {
      headers.DD("Referer: " + this.D + "\r\n");
    }
    if (lal.Length > 0) {
      headers.DD("Pragma: " + lal + "\r\n");
    }
    // Range and Connection: close are emitted only for versions 1.1 and 2.0. close is omitted when
    // keep-alive is requested, when F is set (kH sets it once an NTLM or Negotiate exchange
    // starts, and O and Ci set it for those schemes), or when a proxy server is configured.
    // Version 1.0 instead sends Keep-Alive only when it is requested.
    if (u.Equals("1.1") || u.Equals("2.0")) {
      if (K.Length > 0) {
        headers.DD("Range: bytes=" + K + "\r\n");
      }
      if (!kzv && !F && lbo.V().Length == 0) {
        headers.DD("Connection: close\r\n");
      }
    } else if (u.Equals("1.0")) {
      if (kzv) headers.DD("Connection: Keep-Alive\r\n");
    }
    // A raw HttpCookies string (pr) is sent once and then cleared. Otherwise each stored cookie's
    // Ce(index).ToString() is joined with "; " on one Cookie line.
    if (pr.Length > 0) {
      headers.DD("Cookie: " + pr + "\r\n");
      pr = "";
    } else if (lbk.Count > 0) {
      headers.DD("Cookie: " + Ce(0).ToString());
      for (int count = lbk.Count, index = 1; index < count; index++) {
        headers.DD("; " + Ce(index).ToString());
      }
      headers.DD("\r\n");
    }
    // Subclasses can append headers through kC before the body headers; the base version adds
    // nothing.
    this.kC(headers);
    // Body headers appear when there is post data, an upload stream or an attached file, or for
    // method codes 2 (POST) and 5 (PUT), but never for codes 1, 3 and 6 (GET, HEAD, DELETE). When
    // r() holds the body back, "Content-Length: 0" is sent instead, which matches the empty upload
    // in M, V and r.
    if ((lbh != null && lbh.Length > 0) || base.i != null || (base.k != null && base.k.Length > 0) || m == 2 || m == 5) {
      if (!(m == 1 || m == 3 || m == 6)) {
        if (!r()) {
          headers.DD("Content-Length: " + 0 + "\r\n");
        } else {
          if (this.z.Length > 0) {
            headers.DD("Content-Type: " + this.z + "\r\n");
          }
          // Chunked uploads announce Transfer-Encoding and no length. Compressed uploads (lbu.H())
          // add a gzip Content-encoding and, unless chunked, take the length from Qm, which builds
          // the compressed stream. Otherwise the length is post data plus vz(): 10 bytes of post
          // data with vz() 90 gives "Content-Length: 100".
          if (kzw) {
            if (lbu.H()) {
              headers.DD("Content-encoding: " + "gzip" + "\r\n");
            }
            headers.DD("Transfer-Encoding: " + "chunked" + "\r\n");
          } else {
            if (lbu.H()) {
              headers.DD("Content-encoding: " + "gzip" + "\r\n");
              headers.DD("Content-Length: " + Qm().ToString() + "\r\n");
            } else {
              headers.DD("Content-Length: " + (lbh.Length + vz()).ToString() + "\r\n");
            }
          }
        }
      }
    }
    // OtherHeaders are appended verbatim last, followed by the blank line that ends the block.
    if (lam.Length > 0) {
      headers.DD(lam);
    }
    headers.DD("\r\n");
    return headers.N();
  }
  /// <summary>
  /// Decides whether the request body is sent now or held back until an authentication handshake
  /// has progressed. PostDataAfterNegotiate off (lax false) and the platform client always send.
  /// Digest (led 1) sends only after a counted challenge (lar &gt; 0) or with ReuseDigest and an
  /// existing authorization. NTLM and Negotiate (4, 5) send once a challenge token lav exists, or
  /// for Negotiate when kg set lby. Every other scheme sends.
  /// </summary>
  private bool r() {
    if (!lax) return true;
    if (laq) return true;
    switch (led) {
      case 1:
        return lar > 0 ||
        laz && lag.Length > 0;
      case 4:
      case 5:
        if (led == 5 && lby) return true;
        return lav != null && lav.Length > 0;
    }
    return true;
  }
  /// <summary>
  /// Returns the header text for SentHeaders with the values of the comma-listed fields in
  /// secureFields replaced by "******". The first line is set aside as a status line only when its
  /// CRLF comes before the first colon. When no field matches, or on any exception, the input comes
  /// back unchanged; otherwise the block is rebuilt as "name: value" lines plus a final blank line.
  /// </summary>
  private string L(string headers, string secureFields) {
    if (jAU.vw(secureFields)) return headers;
    try {
      string[] fields = jAU.G(secureFields, ",", true);
      if (fields.Length == 0) return headers;
      int lineEnd = headers.IndexOf("\r\n", StringComparison.Ordinal);
      int colon = headers.IndexOf(":", StringComparison.Ordinal);
      string statusLine = "";
      string body = headers;
      if (lineEnd < colon) {
        statusLine = jAU.U(headers, 0, lineEnd + "\r\n".Length);
        body = jAU.QC(headers, lineEnd + "\r\n".Length);
      }
      QkY parsed = new QkY();
      jRp.I(parsed, body);
      bool masked = false;
      for (int index = 0; index < parsed.Count; index++) {
        jLN header = (jLN) parsed[index];
        for (int field = 0; field < fields.Length; field++) {
          if (header.W(fields[field])) {
            header.N("******");
            masked = true;
            break;
          }
        }
      }
      if (!masked) return headers;
      QEk result = new QEk();
      result.DD(statusLine);
      for (int index = 0; index < parsed.Count; index++) {
        jLN header = (jLN) parsed[index];
        result.DD(header.d());
        result.DD(": ");
        result.DD(header.G());
        result.DD("\r\n");
      }
      result.DD("\r\n");
      return result.N();
    } catch (Exception) {
      return headers;
    }
  }
  /// <summary>
  /// Builds the HTTP/2 header list as a flat QkY of alternating names and values: four
  /// pseudo-headers first, then each "name: value" line of d's block built without a request line.
  /// k first gets the full HTTP/1.x text and is then replaced by the text of this list, so
  /// SentHeaders shows what was actually sent.
  /// </summary>
  private QkY kA(string method) {
    QkY headers = new QkY();
    headers.Add(":method");
    headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
    headers.Add(":scheme");
    headers.Add(kzz);
    headers.Add(":path");
    if (this.R) {
      headers.Add(kzy);
    } else {
      headers.Add(lab);
    }
    headers.Add(":authority");
    // The authority carries the port unless lbe is 80, so port 8443 gives laa + ":8443".
    if (lbe == 80) {
      headers.Add(laa);
    } else {
      headers.Add(laa + ":" + lbe.ToString());
    }
    k = this.kk(method);
    string[] lines = jAU.QD(d(method, false), "\r\n");
    int index = 0;
    while (index < lines.Length) {
      string line = lines[index];
      int colon = line.IndexOf(":", StringComparison.Ordinal);
      if (colon < 0) {
        index++;
        continue;
      }
      string name = jAU.U(line, 0, colon).Trim();
      string value = jAU.QC(line, colon + 1).Trim();
      // Host is dropped because the :authority pseudo-header carries it; lines without a colon,
      // such as the final blank one, are skipped.
      if (jAU.Qt(name, "Host")) {
        index++;
        continue;
      }
      headers.Add(name);
      headers.Add(value);
      index++;
    }
    string sent = "";
    for (int pair = 0; pair < headers.Count; pair += 2) {
      sent = sent + (string) headers[pair] + ": " + (string) headers[pair + 1] + "\r\n";
    }
    k = kvr.Y(sent);
    return headers;
  }
  protected internal byte[] kk(string method) {
    return kvr.Y(Z(method));
  }
  protected internal virtual void kC(QEk headers) {
  }
  /// <summary>
  /// Sends the request through the platform HttpWebRequest when UsePlatformHTTPClient (laq) is set.
  /// It translates this object's settings into request properties, pumps vE while the asynchronous
  /// calls run, and feeds the reply through the same header handler a and body accounting as the
  /// socket path. The timeout is e() times kxf, and 0 becomes -1, meaning no timeout.
  /// </summary>
  private void x(string method, bool sendBody) {
    int timeout = ((jGT) this).e() * kxf;
    int protocols = 0;
    int enabled = this.jp();
    // Protocol flags are copied from jp() one group at a time, and a group is copied only when all
    // of its bits are enabled. The two larger values are considered only where the runtime's
    // SecurityProtocolType defines them. ServicePointManager.SecurityProtocol is process-wide, so
    // an assignment affects other requests in the process; nothing is assigned when no group
    // qualifies.
    if ((48 & enabled) == 48) {
      protocols = protocols | 48;
    }
    if ((192 & enabled) == 192) {
      protocols = protocols | 192;
    }
    if (System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), 768)) {
      if ((768 & enabled) == 768) {
        protocols = protocols | 768;
      }
    }
    if (System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), 3072)) {
      if ((3072 & enabled) == 3072) {
        protocols = protocols | 3072;
      }
    }
    if (protocols != 0) {
      System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType) protocols;
    }
    string url = kzz + "://" + laa + ":" + lbe.ToString() + lab;
    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(new System.Uri(url));
    request.Method = method;
    bool passAuthorization = false;
    // Credentials: scheme 2 copies lag straight into the Authorization header. With no user, NTLM
    // and Negotiate use the process's default credentials, and a user name builds a
    // NetworkCredential with domain leo. In every other case passAuthorization lets the
    // Authorization line built by d through to the generic header copy below.
    if (led == 2) {
      ((System.Collections.Specialized.NameValueCollection) request.Headers)["Authorization"] = lag;
    }
    if ((laf == null || laf.Length == 0) && (led == 4 || led == 5)) {
      request.Credentials = System.Net.CredentialCache.DefaultCredentials;
    } else if (laf != null && laf.Length != 0) {
      request.Credentials = new System.Net.NetworkCredential(laf, this.C, 
    leo);
    } else if (!(led == 2)) {
      passAuthorization = true;
    }
    // Redirects reach the platform only as on or off, so any non-zero FollowRedirects value
    // enables them. Write buffering is disabled, so the body streams out as it is written.
    request.AllowAutoRedirect = lad != 0;
    request.SendChunked = kzw;
    request.KeepAlive = kzv;
    request.PreAuthenticate = law;
    if (t) {
      request.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
    }
    request.Timeout = timeout == 0 ? - 1 : timeout;
    request.ReadWriteTimeout = timeout == 0 ? - 1 : timeout;
    this.ki(request);
    if (this.z != null && this.z.Length > 0) {
      request.ContentType = this.z;
    }
    request.AllowWriteStreamBuffering = false;
    k = this.kk(method);
    QkY headers = new QkY();
    jRp.I(headers, d(method, false));
    // HttpWebRequest rejects restricted headers set through its Headers collection. Those with a
    // property (Accept, Content-Type, Content-Length, If-Modified-Since, Referer, User-Agent) are
    // assigned there, and Connection, Host, Proxy-Authorization and Transfer-Encoding are dropped
    // because the request manages them. In this switch, continue moves to the next header, while
    // break falls through to the generic assignment after the switch, which Authorization reaches
    // only when passAuthorization is set.
    foreach (jLN header in headers) {
      switch (header.d()) {
        case "Accept":
          request.Accept = header.G();
          continue;
        case "Authorization":
          if (passAuthorization) {
            break;
          }
          continue;
        case "Connection":
          continue;
        case "Content-Type":
          request.ContentType = header.G();
          continue;
        case "Content-Length":
          request.ContentLength = 
    long.Parse(header.G());
          continue;
        case "Host":
          continue;
        case "If-Modified-Since":
          // DateTime.Parse throws on a value it cannot read, and that exception leaves x.
          request.IfModifiedSince = 
    System.DateTime.Parse(header.G());
          continue;
        case "Proxy-Authorization":
          continue;
        case "Referer":
          request.Referer = header.G();
          continue;
        case "Transfer-Encoding":
          continue;
        case "User-Agent":
          request.UserAgent = header.G();
          continue;
      }
      ((System.Collections.Specialized.NameValueCollection) request.Headers)[header.d()] = header.G();
    }
    // Proxy for the platform client: automatic detection uses the system default proxy. m types 1,
    // 4 and 5 map to a WebProxy with m's credentials or the default credentials, type 0 means
    // direct, and any other type is rejected with error 118. When m supplied none, lbo's automatic
    // flag or server is used in the same way.
    bool proxySet = false;
    if (((jSz) this).m.Q()) {
      request.Proxy = System.Net.WebProxy.GetDefaultProxy();
      proxySet = true;
    } else {
      switch (((jSz) this).m.O()) {
        case 1:
        case 4:
        case 5:
          request.Proxy = new System.Net.WebProxy(((jSz) this).m.e(), ((jSz) this).m.a());
          proxySet = true;
          if (((jSz) this).m.K() != null && ((jSz) this).m.K().Length > 0) request.Proxy.Credentials = new System.Net.NetworkCredential(((jSz) this).m.K(), ((jSz) this).m.s());
           else request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
          break;
        case 0:
          break;
        default:
          throw new jAv(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
      }
    }
    if (!proxySet) {
      if (lbo.a()) request.Proxy = System.Net.WebProxy.GetDefaultProxy();
       else if (!jAU.vw(lbo.V())) {
        request.Proxy = new System.Net.WebProxy(lbo.V(), lbo.M());
        if (!jAU.vw(lbo.N())) request.Proxy.Credentials = new System.Net.NetworkCredential(lbo.N(), lbo.c());
         else request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
      }
    }
    // Each wait follows one pattern: the Begin call registers kS, which sets state.B, and the loop
    // keeps calling kf (the abort check) and vE until the flag flips. state is reset before the
    // response wait.
    System.IAsyncResult asyncResult = null;
    jLX state = new jLX();
    if (sendBody) {
      System.IO.Stream requestStream = null;
      try {
        asyncResult = request.BeginGetRequestStream(this.kS, state);
        while (!state.B) {
          this.kf(request);
          this.vE();
        }
        // ma learns the request-stream outcome here; when no body is sent it is told after the
        // response instead.
        requestStream = request.EndGetRequestStream(asyncResult);
        ma(null);
      } catch (System.Net.WebException ex) {
        jAv error = new jAv(ex, 151, "Cannot get HTTP request stream: " + jAv.d(ex));
        ma(error);
        throw error;
      }
      using (requestStream) {
        System.IO.Stream upload = null;
        bool closeUpload = false;
        string uploadName = "";
        // Upload source order: the compressed stream from U when compression is on; else the
        // upload stream base.i, closed only if lfg; else the file named by base.k, opened here and
        // always closed. P[0].A holds the expected total for progress, summed from post data and
        // the stream length.
        if (lbu.H()) {
          upload = U();
          closeUpload = true;
          uploadName = "DeflateStream";
        } else {
          upload = base.i;
          closeUpload = lfg;
          uploadName = "UploadStream";
          if (upload == null && base.k != null && base.k.Length > 0) {
            try {
              upload = new System.IO.FileStream(base.k, System.IO.FileMode.Open, System.IO.FileAccess.Read);
              uploadName = "AttachedFile";
              closeUpload = true;
            } catch (System.IO.IOException ex) {
              throw new jAv(ex, 151, "Cannot open AttachedFile: " + jAv.d(ex));
            }
          }
          base.m = 0L;
          base.P[0].A = 0L;
          if (lbh != null) base.P[0].A += lbh.Length;
          if (upload != null) base.P[0].A += upload.Length;
          if (base.P[0].A > 0L || kzx) this.oS(0);
          // Post data is written in 4096-byte slices, with an abort check before each, so 10000
          // bytes go out as 4096, 4096 and 1808. Each slice is also copied into lbj when request
          // recording (kV) is on, and progress is reported with the running count base.m.
          if (lbh != null) {
            try {
              int remaining = lbh.Length;
              int offset = 0;
              int count = System.Math.Min(remaining, 4096);
              while (count > 0) {
                this.kf(request);
                requestStream.Write(lbh, offset, count);
                if (lbj != null) {
                  lbj.O(lbh, offset, count);
                }
                base.m = base.m + count;
                FP(0, base.m, lbh);
                remaining -= count;
                offset += count;
                count = System.Math.Min(remaining, 4096);
              }
            } catch (System.IO.IOException ex) {
              throw new jAv(ex, 151, "Cannot upload data: " + jAv.d(ex));
            }
          }
        }
        if (upload != null) {
          try {
            try {
              int read = 0;
              byte[] buffer = new byte[4096];
              while ((read = upload.Read(buffer, 0, buffer.Length)) > 0) {
                this.kf(request);
                requestStream.Write(buffer, 0, read);
                if (lbj != null) {
                  lbj.O(buffer, 0, read);
                }
                base.m = base.m + read;
                d(0, base.m, buffer, 0, read);
              }
            } catch (System.IO.IOException ex) {
              throw new jAv(ex, 151, "Cannot upload " + uploadName + ": " + jAv.d(ex));
            }
          } finally {
            if (closeUpload) upload.Close();
          }
        }
        // The send transfer is ended only when it was started, that is, when there was something
        // to upload or AlwaysFireStartTransfer (kzx) is set.
        if (base.P[0].A > 0L || kzx) this.om(0);
      }
    } else {
      if (kzx) {
        this.oS(0);
        this.om(0);
      }
    }
    int statusCode = 0;
    string statusDescription = "";
    state.B = false;
    System.Net.HttpWebResponse response = null;
    jAv failure = null;
    try {
      asyncResult = request.BeginGetResponse(this.kS, state);
      while (!state.B) {
        this.kf(request);
        this.vE();
      }
      response = (System.Net.HttpWebResponse) request.EndGetResponse(asyncResult);
    } catch (System.Net.WebException ex) {
      // HttpWebRequest throws WebException for error statuses. When the exception carries a
      // Response, that response is processed like a normal reply, so W can raise the usual status
      // errors and kO can follow redirects and challenges; only failures without a response are
      // rethrown.
      if (ex.Response != null) {
        response = (System.Net.HttpWebResponse) ex.Response;
      } else {
        failure = new jAv(ex, 151, "Cannot retrieve HTTP response: " + jAv.d(ex));
      }
    } catch (jAv ex) {
      failure = ex;
    } catch (Exception ex) {
      failure = new jAv(ex, 151, "Cannot retrieve HTTP response: " + jAv.d(ex));
    }
    if (!sendBody) {
      ma(failure);
    }
    if (failure != null) throw failure;
    using (response) {
      statusCode = (int) response.StatusCode;
      statusDescription = response.StatusDescription;
      Fh(this.QX(), statusCode, statusDescription);
      // The status line is rebuilt as "HTTP/" + version, code and description, because the
      // platform exposes only the parsed fields. Each header goes into lbl as raw text and also
      // through a, which updates the content type, cookies, challenges and redirect location.
      lan = "HTTP/" + this.QX() + " " + statusCode.ToString() + " " + statusDescription;
      headers.Clear();
      lbl.r();
      foreach (string name in response.Headers.Keys) {
        foreach (string value in response.Headers.GetValues(name)) {
          lbl.Y(jAU.Qk(name + ": " + value + "\r\n", kvr.x()));
          a(name, value);
        }
      }
      try {
        try {
          using (System.IO.Stream responseStream = response.GetResponseStream()) {
            this.bA();
            lbm.B();
            // vk() selects file output (l = 2), and when base.C is set the output file is opened
            // through W with the length from I; otherwise data goes to memory (l = 1).
            if (this.vk()) {
              l = 2;
              if (base.C != null && base.C.Length > 0) {
                W(this.I());
              }
            } else {
              l = 1;
            }
            int read = 0;
            byte[] buffer = new byte[4096];
            this.oS(1);
            while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
              this.kf(request);
              kzu += read;
              y += read;
              if (l == 1) {
                // TransferredDataLimit (lbi) limits what is stored, not what is counted. With lbi
                // 100 and 4096-byte reads, the first read has kzu 4096 and room 100 - 0 = 100, so
                // 100 bytes are kept. The second read has room 100 - 4096, clamped to 0, so
                // nothing more is stored while kzu keeps growing.
                if (lbi > 0L) {
                  read = System.Math.Max(0, System.Math.Min(read, (int) System.Math.Max(0L, lbi - (kzu - read))));
                }
                if (read > 0) {
                  lbm.O(buffer, 0, read);
                }
                FP(1, kzu, jAU.Q(buffer, 0, read));
              } else if (l == 2) {
                try {
                  Fn(buffer, 0, read, jAQ.A);
                  FP(1, kzu, jAQ.A);
                } catch (jAv ex) {
                  // A failure writing the file switches output off (l = 0) and records the error
                  // instead of ending the read loop.
                  l = 0;
                  G(ex);
                  wJ(ex);
                }
              }
            }
            this.om(1);
          }
          this.mT(null);
        } catch (Exception ex) {
          jAv error = new jAv(ex, 163, "HTTP protocol error. Cannot read reply: " + jAv.d(ex));
          this.mT(error);
          throw error;
        }
      } finally {
        // W runs in finally, so the status check happens whether or not reading the body failed.
        W();
      }
    }
  }
  /// <summary>
  /// Looks up the ServerCertificateValidationCallback property by reflection once, guarded by FS,
  /// and caches it in lcc, so the request still proceeds when the property is absent. When present,
  /// each request's certificate check goes through d; the log says which case applies.
  /// </summary>
  private void ki(System.Net.HttpWebRequest request) {
    if (!FS) {
      FS = true;
      lcc = typeof(System.Net.HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
    }
    if (lcc != null) {
      lcc.SetValue(request, new System.Net.Security.RemoteCertificateValidationCallback(this.d), null);
      this.oA(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
    } else {
      this.oA(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
    }
  }
  /// <summary>
  /// Certificate callback: the default decision accepts only when there are no policy errors, and
  /// the z event can change accept[0] either way. The event is raised under a lock on base.l
  /// because the platform calls this on its own thread.
  /// </summary>
  private bool d(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
    bool[] accept = new bool[]{errors == System.Net.Security.SslPolicyErrors.None};
    lock (base.l) {
      this.z(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, "SslPolicyErrors." + errors.ToString(), accept);
    }
    return accept[0];
  }
  /// <summary>
  /// Called inside every platform wait and copy loop; once vF has set g, the request is aborted and
  /// d() is called.
  /// </summary>
  private void kf(System.Net.HttpWebRequest request) {
    if (g) {
      request.Abort();
      this.d();
    }
  }
  /// <summary>
  /// Completion callback for both asynchronous calls; it only flips the flag that the polling loops
  /// in x wait on.
  /// </summary>
  private void kS(System.IAsyncResult result) {
    jLX state = result.AsyncState as jLX;
    state.B = true;
  }
  /// <summary>
  /// Common entry for one send-and-receive. It validates the version (error 202 from CU), logs,
  /// copies the requested version into lap, and dispatches to V for "2.0", r for "3.0" and M for
  /// anything else. V can later drop lap to "1.1", which is the value `to` checks.
  /// </summary>
  protected internal void c(string method, bool sendBody) {
    CU(u);
    Z("HTTP Method: " + method, "Info");
    Z("HTTP Version: " + u, "Info");
    lap = u;
    if (!vq()) e("");
    H("UsePlatformHTTPClient: " + laq.ToString(), "Info");
    H("UseInternalSecurityAPI: " + (u.Equals("3.0") || ((jAQ) this).s()).ToString(), "Info");
    if (u.Equals("2.0")) V(method, sendBody);
     else if (u.Equals("3.0")) r(method, sendBody);
    else M(method, sendBody);
  }
  /// <summary>
  /// HTTP/1.x request: clears the previous reply's status line, challenges and headers, connects if
  /// needed, sends the headers and then the body, and reads the reply through kQ. When pj is set,
  /// it replaces the method name on the wire while m keeps the action code.
  /// </summary>
  protected internal void M(string method, bool sendBody) {
    base.P[1].A = 0L;
    lan = "";
    las = "";
    lat = "";
    lbt.Clear();
    lbl.r();
    if (!vq()) {
      W(method);
    } else {
      CM("Already Connected. Sending Request: " + method + " (HTTP " + u + ") to " + this.QD());
    }
    if (this.pj.Length > 0) {
      method = this.pj;
    }
    // The platform client needs its abort flag g cleared, since an earlier vF may have left it
    // set.
    if (laq) {
      g = false;
      x(method, sendBody);
    } else {
      if (!vq()) {
        this.vR();
        H("Remote Host IP: " + this.jQ(), "Info");
      }
      string headers = Z(method);
      k = kvr.Y(headers);
      H("Sending Headers", "Info");
      // At log level 3 and above the headers are logged after passing through kU, which subclasses
      // can use to mask values.
      if (lca >= 3) {
        headers = this.kU(headers);
        H(headers, "RequestHeaders");
      }
      System.Exception error = null;
      try {
        try {
          tl(k, 1);
          if (kzw) eG(true);
          // The upload size uses the same r() test as d, so a held-back body sends nothing and
          // matches the "Content-Length: 0" header. With compression and no chunking the size is
          // the compressed length; a chunked compressed upload has no known size.
          long uploadSize = 0L;
          if (sendBody && r()) {
            if (lbu.H()) {
              if (!kzw) uploadSize = Qm();
            } else {
              uploadSize = vz() + lbh.Length;
            }
          }
          // A chunked request proceeds even with a size of 0 when its headers announced chunking,
          // so the zero-length terminating chunk still goes out.
          if (uploadSize > 0L || kzw && headers.Contains("Transfer-Encoding: chunked")) {
            Z("Upload Size: " + uploadSize.ToString(), "Info");
            base.P[0].A = uploadSize;
            base.m = 0L;
            if (lae.Length == 0 || kzx) {
              this.oS(0);
            }
            // The compressed stream from U is closed after sending, and base.i released, when the
            // caller's stream was owned (lfg) or absent. Without compression, post data goes
            // first, then the upload stream or the attached file; a caller-owned stream (lfg
            // false) is left open and kept.
            if (lbu.H()) {
              QEE compressed = U();
              bool close = (base.i == null || lfg) ? true : false;
              T(compressed, "DeflateStream", close);
              if (close) base.i = null;
            } else {
              if (lbh.Length > 0) {
                Z("Preparing PostData", "Info");
                T(new QEG(lbh), "PostData", true);
              }
              if (base.i != null) {
                T(base.i, "UploadStream", lfg);
                if (lfg) {
                  base.i = null;
                }
              } else if (base.k != null && base.k.Length > 0) {
                try {
                  T(new QEU(new QES(base.k)), "AttachedFile", true);
                } catch (System.IO.IOException ex) {
                  throw new jAv(ex, 151, "Cannot open AttachedFile: " + jAv.d(ex));
                }
              }
            }
            if (kzw) {
              U("0\r\n\r\n", 1);
              Z("Sending Chunk: 0\r\n\r\n", "Info");
            }
            if (lae.Length == 0 || kzx) {
              this.om(0);
            }
          } else {
            if (kzx) {
              this.oS(0);
              this.om(0);
            }
          }
          Z("Request Sent", "Info");
        } catch (System.Exception ex) {
          error = ex;
        }
      } finally {
        // kQ runs in finally, so the reply is read even when sending failed, for example when the
        // server answers before the body is complete. The send error is passed in and rethrown,
        // wrapped, only after the reply has been handled.
        this.kQ(error);
        eG(false);
      }
      if (error != null) {
        throw new jAv(error);
      }
    }
  }
  /// <summary>
  /// HTTP/2 request. After connecting, the ALPN list from j() must contain "h2"; with no ALPN
  /// answer, Ft on a plaintext connection also counts as HTTP/2. Otherwise AllowHTTPFallback (FF)
  /// must be on and the connection secure, and the request is resent through M with lap set to
  /// "1.1", which routes incoming bytes in `to` to the HTTP/1.x parser.
  /// </summary>
  protected internal void V(string method, bool sendBody) {
    lbt.Clear();
    lbl.r();
    if (!vq()) {
      W(method);
    } else {
      CM("Already Connected. Sending Request: " + method + " (HTTP " + u + ") to " + this.QD());
    }
    if (this.pj.Length > 0) {
      method = this.pj;
    }
    if (!vq()) {
      // Bit 4 of kvv is set for the duration of vR only when Qjm.q is false, and the finally
      // clears it whether or not the connect succeeds.
      if (!Qjm.q) kvv = kvv | 4;
      try {
        this.vR();
        H("Remote Host IP: " + this.jQ(), "Info");
        if (kzv) lbc.IH();
      } finally {
        kvv = kvv & ~4;
      }
    }
    bool http2 = false;
    if (this.j().Length > 0) {
      Z("Received ALPN: " + this.j(), "Info");
      string[] protocols = jAU.QD(this.j(), ",");
      for (int index = 0; index < protocols.Length; index++) {
        if (protocols[index].Equals("h2")) {
          http2 = true;
          break;
        }
      }
    } else if (Ft && !this.pD()) {
      http2 = true;
    }
    if (!http2) {
      if (!FF) throw new jAv(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
      if (this.pD()) this.oA("Server does not support ALPN protocol h2. Falling back to HTTP/1.1"); 
      else throw new jAv(161, "Plaintext URLs are not supported over HTTP/2.");
      lap = "1.1";
      M(method, sendBody);
    } else {
      // Stream data is read in block mode with no delimiter, because the HTTP/2 helper does the
      // framing.
      rs(false);
      eP(jAQ.A);
      bool uploading = false;
      try {
        if (!lbc.p()) lbc.IX();
        if (kzw) eG(true);
        long uploadSize = 0L;
        // Unlike M, no compression is applied here, and the size is post data plus vz(). The
        // headers carry the end-of-stream flag when there is no body. A chunked request with an
        // upload stream counts as uploading even with an unknown size, and the empty final write
        // to lbc.T ends the body.
        if (sendBody && r()) {
          uploadSize = vz() + lbh.Length;
        }
        QkY headers = this.kA(method);
        lbc.L(headers, uploadSize == 0L);
        uploading = uploadSize > 0L || kzw && base.i != null;
        if (uploading) {
          Z("Upload Size: " + uploadSize.ToString(), "Info");
          base.P[0].A = uploadSize;
          base.m = 0L;
          if (lae.Length == 0 || kzx) {
            this.oS(0);
          }
          if (lbh.Length > 0) {
            Z("Preparing PostData", "Info");
            e(new QEG(lbh), "PostData", true);
          }
          if (base.i != null) {
            e(base.i, "UploadStream", lfg);
            if (lfg) {
              base.i = null;
            }
          } else if (base.k != null && base.k.Length > 0) {
            try {
              e(new QEU(new QES(base.k)), "AttachedFile", true);
            } catch (System.IO.IOException ex) {
              throw new jAv(ex, 151, "Cannot open AttachedFile: " + jAv.d(ex));
            }
          }
          lbc.T(null, 0, 0, true);
        } else {
          if (kzx) this.oS(0);
        }
        Z("Request Sent", "Info");
        eK(true);
        // Waits until W(3, ...) marks the response complete with kzs 4, or the connection drops.
        while (vq() && !(kzs == 4)) {
          this.vE();
        }
      } catch (System.Exception ex) {
        // Any failure resets the HTTP/2 session through lbc.II before being wrapped.
        lbc.II();
        throw new jAv(ex);
      }
      try {
        lbc.IQ();
        if (!kzv) lbc.IH();
        W();
      } finally {
        // Operator precedence makes this (uploading && lae empty) || kzx.
        if (uploading && lae.Length == 0 || kzx) this.om(0);
      }
    }
  }
  /// <summary>
  /// For HTTP/3 the connection state lives in lbd, not in the base socket.
  /// </summary>
  public override bool vq() {
    if (u.Equals("3.0")) {
      return lbd.N();
    } else {
      return base.vq();
    }
  }
  public override void ot(bool graceful) {
    if (u.Equals("3.0")) {
      lbd.oD(graceful);
    } else {
      base.ot(graceful);
    }
  }
  /// <summary>
  /// kL and r(certificate, ...) pass helper callbacks on to lbq when it is set.
  /// </summary>
  public void kL(string message) {
    if (lbq != null) lbq.oA(message);
  }
  public void r(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
    if (lbq != null) lbq.z(certificate, subject, issuer, status, accept);
  }
  /// <summary>
  /// HTTP/3 request, mirroring V. Plaintext URLs are rejected with error 166. lbd connects, builds
  /// the header list for the path (or the whole URL under AbsoluteURI) and allocates streamId, and
  /// k becomes that list's text for SentHeaders. The headers end the stream when nothing is
  /// uploaded; otherwise post data, then the upload stream or the attached file, go through lbd.j.
  /// The wait ends when W(3, ...) sets kzs to 4.
  /// </summary>
  protected internal void r(string method, bool sendBody) {
    lbt.Clear();
    lbl.r();
    if (!vq()) {
      W(method);
    } else {
      CM("Already Connected. Sending Request: " + method + " (HTTP " + u + ") to " + this.QD());
    }
    if (this.pj.Length > 0) {
      method = this.pj;
    }
    if (!this.pD()) throw new jAv(166, "Plaintext URLs are not supported over HTTP/3.");
    if (!vq()) {
      lbd.e();
      H("Remote Host IP: " + lbd.L(), "Info");
    }
    bool uploading = false;
    long streamId = - 1L;
    try {
      long uploadSize = 0L;
      if (sendBody && r()) {
        uploadSize = vz() + lbh.Length;
      }
      QkY headers = lbd.L(kzz, method, this.R ? kzy : lab);
      streamId = lbd.V();
      k = this.kk(method);
      string sent = "";
      for (int pair = 0; pair < headers.Count; pair = pair + 2) {
        sent = sent + (string) headers[pair] + ": " + (string) headers[pair + 1] + "\r\n";
      }
      k = kvr.Y(sent);
      H("Sending Headers", "Info");
      if (lca >= 3) {
        sent = this.kU(sent);
        H(sent, "RequestHeaders");
      }
      uploading = uploadSize > 0L || kzw && base.i != null;
      lbd.p(streamId, headers, !uploading);
      if (uploading) {
        Z("Upload Size: " + uploadSize.ToString(), "Info");
        base.P[0].A = uploadSize;
        base.m = 0L;
        if (lae.Length == 0 || kzx) {
          this.oS(0);
        }
        if (lbh.Length > 0) {
          Z("Preparing PostData", "Info");
          lbd.j(streamId, new QEG(lbh), true);
        }
        if (base.i != null) {
          lbd.j(streamId, base.i, lfg);
          if (lfg) {
            base.i = null;
          }
        } else if (base.k != null && base.k.Length > 0) {
          try {
            lbd.j(streamId, new QEU(new QES(base.k)), true);
          } catch (System.IO.IOException ex) {
            throw new jAv(ex, 151, "Cannot open AttachedFile: " + jAv.d(ex));
          }
        }
      } else {
        if (kzx) this.oS(0);
      }
      Z("Request Sent", "Info");
      eK(true);
      while (vq() && !(kzs == 4)) {
        this.vE();
      }
    } catch (System.Exception ex) {
      lbd.c();
      throw new jAv(ex);
    }
    try {
      // The stream is closed only if one was allocated, the connection is dropped unless
      // keep-alive is on, and W then checks the status.
      if (!(streamId < 0L)) lbd.oP(streamId);
      if (!kzv) lbd.U();
      W();
    } finally {
      if (uploading && lae.Length == 0 || kzx) this.om(0);
    }
  }
  /// <summary>
  /// Sends one body source over HTTP/1.x, wrapping each block in chunk framing when chunked: the
  /// size line from jAU.vF(read), the data through W(..., 2), then jAQ.i, which the log shows as
  /// CRLF. The buffer holds ChunkSize (lbw) bytes when chunked and lbw is positive, else 8192, so
  /// no chunk exceeds that size. Any error becomes error 151 naming the source, and the source is
  /// closed in finally when close is set, ignoring IOException.
  /// </summary>
  private void T(QEE source, string sourceName, bool close) {
    try {
      try {
        int read = 0;
        byte[] buffer = null;
        if (kzw && lbw > 0) {
          buffer = new byte[lbw];
        } else {
          buffer = new byte[8192];
        }
        Z("Sending Body", "Info");
        while ((read = source.Fl(buffer, 0, buffer.Length)) > 0) {
          if (kzw) {
            if (lca >= 3) {
              H(jAU.vF(read) + "\r\n", "RequestBody");
            }
            U(jAU.vF(read) + "\r\n", 1);
          }
          if (lca >= 3) {
            H(jAU.QD(buffer, 0, read), "RequestBody");
          }
          W(buffer, 0, read, 2);
          if (kzw) {
            if (lca >= 3) {
              H("\r\n", "RequestBody");
            }
            tl(jAQ.i, 1);
          }
        }
      } catch (System.Exception ex) {
        string message = "Cannot upload " + sourceName + ": " + jAv.d(ex);
        throw new jAv(ex, 151, message);
      }
    } finally {
      if (close) {
        try {
          source.vP();
        } catch (System.IO.IOException) {
        }
      }
    }
  }
  /// <summary>
  /// HTTP/2 counterpart of T: blocks sized by lbc.e() are passed to lbc.T with the end flag false,
  /// and the caller sends the final end-of-stream write. Closing and error wrapping follow T.
  /// </summary>
  private void e(QEE source, string sourceName, bool close) {
    try {
      try {
        Z("Sending Body", "Info");
        int read = 0;
        byte[] buffer = null;
        buffer = new byte[lbc.e()];
        while ((read = source.Fl(buffer, 0, buffer.Length)) > 0) {
          if (lca >= 3) {
            H(jAU.oR(jAU.L(8, buffer, 0, read, true)), "RequestBody");
          }
          lbc.T(buffer, 0, read, false);
        }
      } catch (System.Exception ex) {
        string message = "Cannot upload " + sourceName + ": " + jAv.d(ex);
        throw new jAv(ex, 151, message);
      }
    } finally {
      if (close) {
        try {
          source.vP();
        } catch (System.IO.IOException) {
        }
      }
    }
  }
  /// <summary>
  /// Returns the second token of the status line, which is the status code: "HTTP/1.1 404 Not
  /// Found" gives "404". Any failure, including a null line, becomes error 163, quoting the line
  /// when there is one.
  /// </summary>
  protected internal string kp(string statusLine) {
    try {
      QEj tokens = new QEj(statusLine);
      tokens.H();
      return tokens.H();
    } catch (Exception) {
      string message = "Http protocol error. Cannot parse status line";
      if (statusLine != null) {
        message += " \"" + statusLine + "\"";
      }
      message += ".";
      throw new jAv(163, message);
    }
  }
  /// <summary>
  /// Returns the reason phrase, taken from one character after the first occurrence of the code, so
  /// "HTTP/1.1 404 Not Found" gives "Not Found". Returns "" on any failure.
  /// </summary>
  protected internal string kT(string statusLine) {
    try {
      QEj tokens = new QEj(statusLine);
      tokens.H();
      string code = tokens.H();
      return jAU.QC(statusLine, statusLine.IndexOf(code, StringComparison.Ordinal) + code.Length + 1);
    } catch (Exception) {
      return "";
    }
  }
  /// <summary>
  /// Hook for masking header or authorization text before it is logged; the base version returns
  /// the text unchanged.
  /// </summary>
  protected internal virtual string kU(string text) {
    return text;
  }
  /// <summary>
  /// Reads the HTTP/1.x reply after a send. The outer loop reads a status line in line mode, then
  /// pumps vE while `to` consumes headers (kzs 1). `to` resets kzs to 0 after an informational 1xx
  /// reply other than 101, which makes this loop read the next status line. Body reading continues
  /// until `to` or p sets kzs to 3, or, for HEAD (m 3), until the headers finish.
  /// </summary>
  private void kQ(System.Exception error) {
    try {
      len.nP(true);
      kzs = 0;
      this.Y(true, 0L);
      while (vq() && kzs == 0) {
        Z("Response Received", "Info");
        lan = L(0, this.pL());
        // A status line without a parsable code is treated as the start of a body. It is fed back
        // through `to` as block data, the connection is drained until it closes, and error 163 is
        // thrown.
        try {
          string code = this.kp(lan);
          string description = this.kT(lan);
          Fh(this.QX(), int.Parse(code.Trim()), description);
          Z("Status Line: " + lan, "Info");
        } catch (Exception) {
          kzs = 2;
          l = 1;
          rs(false);
          to(jAU.Qk(lan + "\r\n", this.pL()), false);
          eP(jAQ.A);
          eK(true);
          while (vq() && kzs == 2) this.vE();
          throw new jAv(163, "Http protocol error. Cannot parse response code in \"" + lgx + "\".");
        }
        lan = lgx;
        lbl.r();
        lbt.Clear();
        kzs = 1;
        eK(true);
        while (vq() && kzs == 1) {
          this.vE();
        }
      }
      // An error recorded while processing headers (E) is raised here, unless a send error is
      // already being handled.
      if (error == null && ((jAQ) this).E != null) throw ((jAQ) this).E;
      while (vq()) {
        if (kzs == 3 || m == 3 && kzs == 2) {
          break;
        }
        this.vE();
      }
      // A connection that closed early is an error: mid-chunk (X 2 or 3) gives 164, and a
      // length-framed body with bytes still expected (kzt > 0) gives 165. A body with no framing
      // ends normally when the connection closes.
      if (kzs != 3 && (m != 3 || !(kzs == 2))) {
        if (this.X == 3 || this.X == 2) {
          throw new jAv(164, "Connection was closed before all chunked data was received. Chunked data is incomplete.");
        } else if (this.X == 1 && kzt > 0L) {
          throw new jAv(165, "Connection was closed before all data was received. Http response data is incomplete.");
        }
      }
      Z("Transfer Complete", "Info");
      CM("Response: " + lan + ", " + kzu.ToString() + 
      " Bytes Transferred");
      // The send error is rethrown only when no status line arrived; with a status line, W reports
      // the server's answer instead.
      if (error != null && jAU.vw(lan)) {
        throw new jAv(error);
      }
      W();
    } finally {
      // The finally ends the receive transfer for 401 and 407 replies when no redirect is pending,
      // including while an exception is leaving. After a normal return, the transfer is ended
      // whenever no redirect is pending.
      eK(false);
      len.nP(false);
      int status = - 1;
      try {
        status = int.Parse(this.kp(lan).Trim());
      } catch (Exception) {
      }
      if ((status == 401 || status == 407) && lae.Length == 0) {
        this.om(1);
      }
    }
    if (lae.Length == 0) {
      this.om(1);
    }
  }
  /// <summary>
  /// Turns the final status into exceptions that kO reads back to decide on redirects and retries.
  /// A challenge met with AuthScheme none (led 3, or proxy scheme 3) gives 160, and a Range request
  /// requires 206. Any status that does not start with 2 and is not 101 gives 157 for 407 and 151
  /// otherwise, quoting everything after the first space of the status line.
  /// </summary>
  private void W() {
    string code = this.kp(lan);
    if (las.Length > 0 && led == 3) {
      throw new jAv(160, "Server requires authentication and AuthScheme was set to authNone.");
    }
    if (lat.Length > 0 && lbo.L() == 3) {
      throw new jAv(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
    }
    if (K.Length > 0 && !code.Equals("206")) {
      string rangeError = "HTTP protocol error. " + code + " " + this.kT(lan);
      throw new jAv(151, rangeError);
    }
    if (!code.StartsWith("2", StringComparison.Ordinal) && !code.Equals("101")) {
      // For GET and HEAD, 304 and 305 clear the redirect location so ke does not follow them.
      if ((m == 1 || m == 3) && (code.Equals("304") || code.Equals("305"))) {
        lae = "";
      }
      // Precedence makes this test 303 always, or 302 only with GetOn302Redirect (q). The retry
      // then becomes GET (m = 1), post data is dropped, and an owned upload stream is closed and
      // released.
      if (code.Equals("303") || code.Equals("302") && q) {
        m = 1;
        lbh = jAQ.A;
        if (lfg && base.i != null) {
          try {
            base.i.vP();
          } catch (System.IO.IOException) {
          }
        }
        base.i = null;
      }
      string message = "HTTP protocol error. " + jAU.QC(lan, lan.IndexOf(' ') + 1) + 
      ".";
      if (code.Equals("407")) throw new jAv(157, "Proxy error: " + message);
      throw new jAv(151, message);
    }
  }
  /// <summary>
  /// Parses a header number in base 10 or, for chunk sizes, base 16, so "1A3" in base 16 is 419. A
  /// negative or unparsable value becomes error 151.
  /// </summary>
  private long N(string text, int radix) {
    try {
      long value = radix != 10 ? System.Convert.ToInt64(text, radix) : long.Parse(text);
      if (!(value < 0L)) {
        return value;
      }
    } catch (Exception) {
    }
    string message = "HTTP protocol error. Value " + text + " not valid.";
    throw new jAv(151, message);
  }
  /// <summary>
  /// Records an authentication challenge. Any non-empty value sets F, which keeps d from sending
  /// Connection: close. For NTLM and Negotiate, the first token becomes the scheme word lau used in
  /// the next Authorization header and the second the server token lav, empty on the first round,
  /// so "Negotiate abc" gives "Negotiate" and "abc".
  /// </summary>
  private void kH(string challenge) {
    if (challenge.Length == 0) {
      return;
    }
    F = true;
    string lower = challenge.ToLower(System.Globalization.CultureInfo.InvariantCulture);
    if (lower.StartsWith("ntlm", StringComparison.Ordinal) || lower.StartsWith("negotiate", StringComparison.Ordinal)) {
      QEj tokens = new QEj(challenge);
      lau = tokens.H();
      if (tokens.Q()) {
        lav = tokens.H();
      } else {
        lav = "";
      }
    }
  }
  /// <summary>
  /// Interprets one response header after oP has stored it; names are lower-cased and compared by
  /// prefix. HTTP/2 and HTTP/3 deliver the status as ":status", from which lan is built with
  /// jSi.L's description.
  /// </summary>
  private void a(string name, string value) {
    oP(name, value);
    name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
    if (name.Equals(":status")) {
      int status = int.Parse(value.Trim());
      string description = jSi.L(status);
      lan = "HTTP/" + this.QX() + " " + value + " " + description;
      Fh(this.QX(), status, description);
    } else if (name.StartsWith("location", StringComparison.Ordinal) && lad != 0) {
      // Location is kept in lae only when redirects are enabled and the current status starts with
      // 3; a status line that fails to parse is ignored here.
      try {
        if (this.kp(lan).StartsWith("3", StringComparison.Ordinal)) {
          lae = value;
        }
      } catch (jAv) {
      }
    } else if (name.StartsWith("www-authenticate", StringComparison.Ordinal)) {
      // A server challenge is taken only when it suits the configured scheme led, and 7 accepts
      // basic, digest, NTLM and negotiate, checked in that order. With AllowNTLMFallback (FA), a
      // Negotiate setup that has no other challenge yet accepts NTLM and drops a Negotiate
      // authorization so kg rebuilds it.
      string challenge = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if ((led == 7 || led == 0) && challenge.IndexOf("basic", StringComparison.Ordinal) > - 1) {
        las = value;
        this.kH(las);
      } else if ((led == 7 || led == 1) && challenge.IndexOf("digest", StringComparison.Ordinal) > - 1) {
        las = value;
        lba.Q(las);
      } else if ((led == 7 || led == 4) && challenge.IndexOf("ntlm", StringComparison.Ordinal) > - 1) {
        las = value;
        this.kH(las);
      } else if ((led == 7 || led == 5) && challenge.IndexOf("negotiate", StringComparison.Ordinal) > - 1) {
        las = value;
        this.kH(las);
      } else if (FA && led == 5 && jAU.vw(las) && challenge.IndexOf("ntlm", StringComparison.Ordinal) > - 1) {
        las = value;
        if (lag.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal)) lag = "";
        this.kH(las);
      }
    } else if (name.StartsWith("proxy-authenticate", StringComparison.Ordinal)) {
      // Proxy challenges follow the same pattern using lbo.L(): 6 accepts any, 4 accepts either
      // NTLM or negotiate, and 5 only negotiate.
      int proxyScheme = lbo.L();
      string challenge = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if ((proxyScheme == 6 || proxyScheme == 0) && challenge.IndexOf("basic", StringComparison.Ordinal) > - 1) {
        lat = value;
        this.kH(lat);
      } else if ((proxyScheme == 6 || proxyScheme == 1) && challenge.IndexOf("digest", StringComparison.Ordinal) > - 1) {
        lat = value;
        lbb.Q(lat);
      } else if ((proxyScheme == 6 || proxyScheme == 4) && (challenge.IndexOf("ntlm", StringComparison.Ordinal) > - 1 || challenge.IndexOf("negotiate", StringComparison.Ordinal) > - 1)) {
        lat = value;
        this.kH(lat);
      } else if (proxyScheme == 5 && challenge.IndexOf("negotiate", StringComparison.Ordinal) > - 1) {
        lat = value;
        this.kH(lat);
      }
    } else if (t && name.StartsWith("content-encoding", StringComparison.Ordinal)) {
      // With compression allowed (t), gzip is checked before deflate, so a value naming both
      // selects gzip for the decoder lbu.
      string encoding = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (encoding.IndexOf("gzip", StringComparison.Ordinal) > - 1) {
        lbu.Q("gzip");
      } else if (encoding.IndexOf("deflate", StringComparison.Ordinal) > - 1) {
        lbu.Q("deflate");
      }
    } else if (name.StartsWith("content-length", StringComparison.Ordinal) && this.X == 0) {
      // Content-Length counts only while no framing is known (X 0), so a repeated header is
      // ignored and a later chunked Transfer-Encoding replaces it with X 2. A bad value is
      // reported, the connection is closed, and the error is stored rather than thrown.
      try {
        kzt = N(value.Trim(), 10);
        base.P[1].A = kzt;
        this.X = 1;
      } catch (jAv ex) {
        wJ(ex);
        try {
          ot(false);
        } catch (jAv) {
        }
        G(ex);
      }
    } else if (name.StartsWith("transfer-encoding", StringComparison.Ordinal)) {
      if (jAU.Qt(value.Trim(), "chunked")) this.X = 2;
    } else if (name.StartsWith("content-type", StringComparison.Ordinal)) {
      // Only the media type before ';' is kept, so "text/html; charset=utf-8" becomes "text/html".
      int separator = value.IndexOf(";", StringComparison.Ordinal);
      if (separator == - 1) {
        separator = value.Length;
      }
      this.pL = jAU.U(value, 0, separator);
    } else if (name.StartsWith("set-cookie", StringComparison.Ordinal)) {
      jSL cookie = jSL.L(value);
      if (cookie != null) {
        CB(cookie);
      }
    }
  }
  /// <summary>
  /// Receives HTTP/1.x data from the socket layer: a line in line mode, or a block of requested
  /// bytes. When OJ is set, the length comes from lha instead of data.Length. When both the
  /// requested and the negotiated version are "2.0", the data goes to the HTTP/2 helper instead.
  /// </summary>
  public override void to(byte[] data, bool lineMode) {
    int length = OJ ? lha : data.Length;
    if (u.Equals("2.0") && lap.Equals("2.0")) {
      lbc.L(data, length, lineMode);
    } else {
      switch (kzs) {
        // Header state: each non-empty line is stored raw in lbl, logged and passed to a, and the
        // empty line ends the headers.
        case 1:
          if (length > 0) {
            lbl.O(data, 0, length).W(jAQ.i);
            string line = jAU.QQ(data, 0, length);
            string headerName = jRp.s(line);
            string headerValue = jRp.L(line);
            H(line, "ResponseHeaders");
            a(headerName, headerValue);
          } else {
            try {
              // An informational reply (1xx other than 101), or no status line at all, returns to
              // status-line reading with the framing state cleared, so kQ reads the following
              // status line.
              if (lan.Length == 0 || this.kp(lan).StartsWith("1", StringComparison.Ordinal) && !this.kp(lan).StartsWith("101", StringComparison.Ordinal)) {
                this.X = 0;
                kzs = 0;
                eK(false);
                return;
              }
            } catch (jAv ex) {
              wJ(ex);
            }
            int status = int.Parse(this.kp(lan).Trim());
            // P marks 401 and 407 replies so their bodies raise no Transfer events, unless
            // FireTransferForProxyAuthErrors (w) is set.
            P = (status == 401 || status == 407) && !w;
            // No body follows an explicit zero length or statuses 204, 304 and 101, so the reply
            // is complete at once.
            if (this.X == 1 && kzt == 0L || status == 204 || 
            status == 304 || status == 101) {
              if (this.X == 1 && kzt == 0L && kzx) this.oS(1);
              kzs = 3;
              this.Y(true, 0L);
              return;
            }
            kzs = 2;
            // The output target is chosen only when no redirect is pending, which discards
            // redirect bodies. File output (l 2) is used only for 200, 201 and 206, or for any
            // status when a Range was requested; everything else goes to memory.
            if (lae.Length == 0) {
              bool decode = this.vk();
              if (!(status == 200 || status == 201 || status == 206) && K.Length == 0) {
                decode = false;
              }
              if (decode) {
                l = 2;
                if (base.C.Length > 0) {
                  try {
                    W(this.I());
                  } catch (jAv ex) {
                    G(ex);
                    wJ(ex);
                  }
                }
              } else {
                l = 1;
              }
              this.oS(1);
            }
            // For non-chunked bodies, the next read asks for the remaining length when it is
            // smaller than jh(), and for jh() bytes otherwise; chunked bodies stay in line mode
            // for the size line.
            if (!(this.X == 2)) {
              if (this.X == 1 && kzt < jh()) {
                this.Y(false, kzt);
              } else {
                this.Y(false, jh());
              }
            }
          }
          break;
        case 2:
          // Chunk size line: an extension after ';' is cut off and the rest is parsed as hex, so
          // "1A3;x=1" expects 419 bytes and moves to X 3. A size of 0 moves to the trailers (X 4).
          // An empty line is reported as error 164 and stored.
          if (this.X == 2 & lineMode) {
            if (length > 0) {
              try {
                string sizeLine = jAU.QQ(data, 0, length).Trim();
                if (lca >= 3) {
                  H(sizeLine, "ResponseBody");
                }
                int extension = sizeLine.IndexOf(";", StringComparison.Ordinal);
                if (extension > 0) {
                  sizeLine = jAU.U(sizeLine, 0, extension);
                }
                kzt = N(sizeLine, 16);
                if (kzt == 0L) {
                  this.X = 4;
                } else {
                  this.X = 3;
                  this.Y(false, kzt);
                }
              } catch (jAv ex) {
                try {
                  B(false, false);
                } catch (jAv) {
                }
                G(ex);
              }
            } else {
              jAv chunkError = new jAv(164, "Illegal or missing hexadecimal sequence in chunked-encoding.");
              FireError(chunkError.W(), chunkError.x());
              G(chunkError);
            }
          } else if (this.X == 4) {
            // Trailer lines are stored as headers while no redirect is pending, and the empty line
            // completes the reply.
            if (length > 0) {
              lbl.O(data, 0, length).W(jAQ.i);
              string line = jAU.QQ(data, 0, length);
              string trailerName = jRp.s(line);
              string trailerValue = jRp.L(line);
              H("Header: " + line, "ResponseHeaders");
              if (lae.Length == 0) {
                oP(trailerName, trailerValue);
              }
            } else {
              kzs = 3;
            }
          } else if (this.X == 5) {
            // The CRLF after chunk data is collected into lbn. When the bytes arrive one at a
            // time, the first comes with kzt going from 2 to 1 and lands at index 0, and the
            // second comes with kzt going from 1 to 0 and lands at index 1. p then checks the
            // pair.
            kzt = kzt - (int) System.Math.Min((long) length, kzt);
            if (length == 1) {
              lbn[1 - (int) kzt] = data[0];
            }
            if (length > 1) {
              lbn[0] = data[0];
              lbn[1] = data[1];
            }
            this.p();
          } else {
            // Body bytes: consumption is capped at the bytes still expected under length or chunk
            // framing. kzu counts wire bytes and y the decoded length when lbu decompresses. If
            // lbu.f returns false, nothing from this block is stored or counted, and p decides the
            // next read.
            if (lae.Length == 0) {
              int consumed = length;
              if (this.X == 3 || this.X == 1) {
                consumed = (int) System.Math.Min((long) consumed, kzt);
                kzt = kzt - consumed;
              }
              int counted = consumed;
              if (lbu.p() != null) {
                if (!lbu.f(data, 0, length)) {
                  this.p();
                  return;
                } else {
                  data = lbu.T();
                  length = lbu.U();
                  if (!OJ && !(data.Length == length)) {
                    data = lbu.Q();
                  }
                }
              }
              kzu += counted;
              y += length;
              if (lca >= 3) {
                H(jAU.Qp(data, length), "ResponseBody");
              }
              if (l == 1) {
                consumed = length;
                // The limit here subtracts what lbm already holds, so lbi 100 with 60 bytes stored
                // leaves room for 40.
                if (lbi > 0L) {
                  consumed = System.Math.Min(consumed, (int) (lbi - lbm.x()));
                }
                if (consumed > 0) {
                  lbm.O(data, 0, consumed);
                }
                if (OJ) lcb = length;
                if (!P && length > 0) FP(1, kzu, data);
              } else if (l == 2) {
                try {
                  Fn(data, 0, length, jAQ.A);
                  if (!P && length > 0) FP(1, kzu, jAQ.A);
                } catch (jAv ex) {
                  l = 0;
                  G(ex);
                  wJ(ex);
                }
              }
            } else {
              // With a redirect pending, the body is counted and logged but not stored.
              if (this.X == 3 || this.X == 1) {
                kzt = kzt - (int) System.Math.Min((long) length, kzt);
              }
              kzu += length;
              y += length;
              if (lca >= 3) {
                H(jAU.Qp(data, length), "ResponseBody");
              }
            }
            this.p();
          }
          break;
      }
    }
  }
  /// <summary>
  /// Receives results from the HTTP/2 and HTTP/3 helpers by kind: 0 is a header name and value
  /// pair, 1 the end of headers, 2 a block of body bytes, and 3 the end of the response. Kind 3
  /// sets kzs to 4, which ends the wait loops in V and r.
  /// </summary>
  public void W(int kind, object data) {
    if (kind == 0) {
      string name = (string) ((QkY) data)[0];
      string value = (string) ((QkY) data)[1];
      byte[] header = jAU.vA(name + ":" + value);
      lbl.Y(header).W(jAQ.i);
      if (lca >= 3) {
        H(jAU.oR(header), "ResponseHeaders");
      }
      a(name, value);
    } else if (kind == 1) {
      Z("Response: " + lan, "Info");
      int status = int.Parse(this.kp(lan).Trim());
      P = (status == 401 || status == 407) && !w;
      // Same no-body rule as in `to`; unlike `to`, file output here is chosen only for 200 and
      // 206, plus Range requests.
      if (this.X == 1 && kzt == 0L || status == 204 || 
      status == 304 || status == 101) {
        if (this.X == 1 && kzt == 0L && kzx) this.oS(1);
        kzs = 3;
      }
      if (lae.Length == 0) {
        bool decode = this.vk();
        if (!(status == 200 || status == 206) && K.Length == 0) {
          decode = false;
        }
        if (decode) {
          l = 2;
          if (base.C.Length > 0) {
            try {
              W(this.I());
            } catch (jAv ex) {
              G(ex);
              wJ(ex);
            }
          }
        } else {
          l = 1;
        }
        this.oS(1);
      }
    } else if (kind == 2) {
      byte[] body = (byte[]) data;
      if (lae.Length == 0) {
        int received = body.Length;
        int length = body.Length;
        if (lbu.p() != null) {
          lbu.f(body, 0, body.Length);
          body = lbu.T();
          length = lbu.U();
          if (!OJ && !(body.Length == length)) {
            body = lbu.Q();
          }
        }
        if (lca >= 3) {
          H(jAU.Qp(body, length), "ResponseBody");
        }
        kzu += received;
        // y adds the decoded length when a decoder produced output and the received length
        // otherwise, while kzu always adds the received bytes.
        y += lbu.p() != null && length > 0 ? length : received;
        if (l == 1) {
          int kept = length;
          if (lbi > 0L) {
            kept = System.Math.Min(kept, (int) (lbi - lbm.x()));
          }
          if (kept > 0) {
            lbm.O(body, 0, kept);
          }
          if (OJ) lcb = length;
          if (!P && length > 0) FP(1, kzu, body);
        } else if (l == 2) {
          try {
            Fn(body, 0, length, jAQ.A);
            if (!P && length > 0) FP(1, kzu, jAQ.A);
          } catch (jAv ex) {
            l = 0;
            G(ex);
            wJ(ex);
          }
        }
      } else {
        kzu += body.Length;
        y += body.Length;
      }
    } else if (kind == 3) {
      kzs = 4;
      Z("Response Received", "Info");
      CM("Response:" + lan + ", " + this.Dm().Length.ToString() + 
      " Bytes Transferred");
      this.om(1);
    }
  }
  /// <summary>
  /// Schedules the next read after body data. For X 3, a finished chunk moves to X 5 and expects
  /// two terminator bytes. For X 1, a finished length-framed body completes the reply (kzs 3). For
  /// X 5, the two bytes must equal jAQ.i as checked by jAD.tg, else error 164 is reported and
  /// stored, and then the next size line is read. While bytes remain, a new read is requested only
  /// when the remainder is below jh().
  /// </summary>
  private void p() {
    switch (this.X) {
      case 3:
        if (kzt == 0L) {
          this.X = 5;
          kzt = 2L;
          lbn = new byte[2];
          this.Y(false, 2L);
        } else if (kzt < jh()) {
          this.Y(false, kzt);
        }
        break;
      case 1:
        if (kzt == 0L) {
          kzs = 3;
          this.Y(true, 0L);
        } else if (kzt < jh()) {
          this.Y(false, kzt);
        }
        break;
      case 5:
        if (kzt == 0L) {
          if (!jAD.tg(lbn, jAQ.i)) {
            jAv error = new jAv(164, "Malformed encoding found in chunked-encoding.");
            FireError(error.W(), error.x());
            G(error);
          }
          this.X = 2;
          this.Y(true, 0L);
        } else if (kzt < jh()) {
          this.Y(false, kzt);
        }
        break;
    }
  }
  /// <summary>
  /// Switches the read mode. Acceptance is paused while the mode (rs), the delimiter (jAQ.i in line
  /// mode, jAQ.A otherwise) and the len.ng count change, and is then restored to its earlier value
  /// rather than forced on.
  /// </summary>
  protected internal void Y(bool lineMode, long count) {
    bool accepting = jn();
    eK(false);
    rs(lineMode);
    eP(lineMode ? jAQ.i : jAQ.A);
    len.ng((int) count);
    eK(accepting);
  }
  protected internal virtual void G() {
    this.O();
  }
  /// <summary>
  /// With Append (h) on, returns the length of the existing output file for W. Returns 0 when
  /// appending is off, the file is missing, or any error occurs.
  /// </summary>
  private long I() {
    if (h) {
      try {
        Qkf file = new Qkf(base.C);
        return file.Y() ? file.W() : 0L;
      } catch (Exception) {
        return 0L;
      }
    } else return 0L;
  }
  /// <summary>
  /// Clears per-request settings and reply state. Unless PreserveConnection (S) is set, the host,
  /// port and scheme also return to defaults and the HTTP/2 and HTTP/3 sessions are reset. User and
  /// password survive only when lbz's auto-refresh is on and PreAuthenticate (law) is set, while
  /// the authorization string and cookies are always cleared.
  /// </summary>
  private void O() {
    if (!this.S) {
      lbe = lbf;
      kzz = lbg;
      laa = "";
    }
    lbh = jAQ.A;
    this.pS = "";
    K = "";
    lae = "";
    this.pj = "";
    base.C = "";
    base.k = "";
    lan = "";
    lam = "";
    lal = "";
    this.D = "";
    lak = "";
    laj = "";
    lah = "";
    this.pL = "";
    this.z = "";
    lab = "";
    kzy = "";
    lba.s();
    lbb.s();
    F = led == 4 || led == 5;
    lat = "";
    las = "";
    lav = "";
    lar = 0;
    lbo.p("");
    lbo.B("");
    lbo.lqc = "";
    if (!(lbz != null && ((jXL) lbz).I()) || !law) {
      this.C = "";
      laf = "";
    }
    lag = "";
    lbk.Clear();
    lbt.Clear();
    if (!this.S) {
      lbc.II();
      if (lbd != null) lbd.c();
    }
    lbu.f();
  }
  /// <summary>
  /// Builds the compressed request body once and caches it in lbu. The upload stream is preferred,
  /// else the attached file opened here, and lbu.L combines it with post data. The source is closed
  /// afterwards when owned and the upload is not chunked. A failure fires error 305 and returns
  /// null.
  /// </summary>
  private QEE U() {
    if (lbu.e() == null) {
      try {
        QEE source = base.i;
        bool close = lfg;
        if (source == null && !jAU.vw(base.k)) {
          source = new QEU(new QES(base.k));
          close = true;
        }
        try {
          lbu.L(lbh, source, kzw);
        } finally {
          if (close && !kzw) {
            try {
              source.vP();
            } catch (Exception) {
            }
          }
        }
      } catch (Exception ex) {
        FireError(305, "Faield to compress the post data: " + jAv.d(ex));
        return null;
      }
    }
    return lbu.e();
  }
  /// <summary>
  /// Compressed body size for Content-Length and the upload size; 0 when compression failed or
  /// threw.
  /// </summary>
  private int Qm() {
    try {
      QEE compressed = U();
      return compressed == null ? 0 : compressed.vg();
    } catch (Exception) {
      return 0;
    }
  }
  public virtual int QQ() {
    return m;
  }
  /// <summary>
  /// Per-attempt reset of counters and framing state, called at the top of each pass of kO's loop;
  /// recorded request data in lbj is cleared too.
  /// </summary>
  internal override void vA() {
    base.vA();
    kzt = 0L;
    kzu = 0L;
    y = 0L;
    this.X = 0;
    l = 0;
    if (lbj != null) {
      lbj.B();
    }
  }
  /// <summary>
  /// Decides whether to follow a redirect after an error. FollowRedirects 1 always follows; 2
  /// follows only when the location's scheme, parsed by A relative to the current URL, matches kzz
  /// under jAU.Qt. With budget left, tg lets the application veto; on acceptance the stored error
  /// is cleared, the URL is updated through e(url, true), and the pump runs once. An exhausted
  /// budget stores error 310.
  /// </summary>
  private bool ke(int remaining) {
    if (lae.Length > 0) {
      bool follow = false;
      switch (lad) {
        case 1:
          follow = true;
          break;
        case 2:
          string[] scheme = new string[]{kzz};
          string[] host = new string[]{laa};
          int[] port = new int[]{lbe};
          string[] path = new string[]{lab};
          string[] user = new string[]{laf};
          string[] password = new string[]{this.C};
          this.A(lae, scheme, host, path, user, password, port, true);
          follow = jAU.Qt(kzz, scheme[0]);
          break;
        default:
          follow = false;
          break;
      }
      if (follow) {
        if (remaining > 0) {
          bool[] accept = new bool[]{true};
          tg(lae, accept);
          if (accept[0]) {
            G(null);
            e(lae, true);
            this.vE();
          }
          return accept[0];
        }
        G(null);
        G(new jAv(310, "There were too many redirects."));
        return false;
      }
    } else {
      string code = "";
      try {
        code = this.kp(lan);
      } catch (Exception) {
      }
      // A 3xx reply other than 304 and 305 to GET, HEAD or POST that came without a location,
      // while redirects are on, replaces the error with 151.
      if (lad != 0 && (m == 1 || m == 3 || m == 2) && (code.StartsWith("3", StringComparison.Ordinal) && !code.Equals("304")) && !code.Equals("305")) {
        G(null);
        G(new jAv(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
      }
    }
    return false;
  }
  /// <summary>
  /// Decides whether to retry for authentication, using the proxy challenge when no server
  /// challenge exists. Digest retries only on the first challenge (lar 0); kO increments lar per
  /// retry and kR resets it. NTLM and Negotiate keep retrying until an authorization was already
  /// sent and no new server token (lav) came back. Proxy retries close the connection when
  /// Proxy-Connection says close, while server retries keep it open.
  /// </summary>
  private bool kj(bool[] closeConnection) {
    bool retry = false;
    if (las.Length > 0 || lat.Length > 0) {
      bool proxy = las.Length == 0;
      string challenge = proxy ? lat.ToLower(System.Globalization.CultureInfo.InvariantCulture) : las.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      int scheme = proxy ? lbo.L() : led;
      switch (scheme) {
        case 1:
          if (challenge.StartsWith("digest", StringComparison.Ordinal)) {
            if (lar == 0) {
              G(null);
              retry = true;
            }
          }
          break;
        case 4:
        case 5:
          if (challenge.StartsWith("ntlm", StringComparison.Ordinal) || challenge.StartsWith("negotiate", StringComparison.Ordinal)) {
            if (proxy) {
              if (!(lbo.lqc.Length > 0 && lav.Length == 0)) {
                G(null);
                retry = true;
              }
              jLN header = jRp.H(lbt, "Proxy-Connection");
              closeConnection[0] = header != null && jAU.Qt(header.G(), "close");
            } else {
              if (!(lag.Length > 0 && lav.Length == 0)) {
                G(null);
                retry = true;
                closeConnection[0] = false;
              }
            }
          }
          break;
      }
    }
    return retry;
  }
  /// <summary>
  /// Runs an action and always resets the challenge counter lar afterwards, so each public call
  /// starts a fresh handshake.
  /// </summary>
  public virtual void kR(int action) {
    try {
      kO(action);
    } finally {
      lar = 0;
    }
  }
  /// <summary>
  /// Runs one action. Action 0 calls vt; otherwise a non-zero m means a request is already running
  /// (error 143). Each pass resets per-attempt state, builds server and proxy authorization, sends
  /// through c, and records any error with G instead of throwing it. Codes 151, 157 and 32000 then
  /// try a redirect and then an authentication retry, and 201 forces the connection closed. The
  /// loop repeats only on a retry, with at most lbv redirects.
  /// </summary>
  public void kO(int action) {
    if (action == 0) {
      vt();
      return;
    }
    if (m != 0) {
      throw new jAv(143, "Busy performing other action.");
    }
    Z("URL: " + this.QD(), "Info");
    H("UseFIPSComplaintAPI: " + jAQ.kvn.ToString(), "Info");
    m = action;
    int redirectsLeft = lbv;
    bool disconnect = false;
    try {
      while (true) {
        this.vA();
        lbt.Clear();
        lbu.f();
        lan = "";
        lae = "";
        this.pL = "";
        kzs = 0;
        lbl.r();
        this.Ds();
        try {
          if (m != 4) {
            this.kg(true);
            this.Qk();
          }
          // A pending challenge with no credentials to answer it stores error 160 before anything
          // is sent; the loop then ends without a retry.
          if (m != 4 && las.Length > 0 && lag.Length == 0) {
            string message = "Server requires authentication but valid authorization credentials could not be found.";
            G(new jAv(160, message));
          } else if (m != 4 && lat.Length > 0 && lbo.lqc.Length == 0) {
            string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
            G(new jAv(160, message));
          } else {
            switch (m) {
              case 1:
                c("GET", false);
                break;
              case 2:
                c("POST", true);
                break;
              case 5:
                c("PUT", true);
                break;
              case 3:
                c("HEAD", false);
                break;
              case 6:
                c("DELETE", false);
                break;
              case 4:
                this.G();
                return;
            }
          }
        } catch (jAv ex) {
          G(new jAv(ex));
        }
        // When the status is listed in RetryErrorCodes (pB), FF is on and the scheme is Negotiate,
        // a Negotiate authorization is dropped and las becomes "NTLM", so with FA on kg picks NTLM
        // on the next attempt.
        if (pB.Length > 0 && pB.Contains(this.kp(lan)) && FF && this.Qv() == 5) {
          if (lag.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal)) lag = "";
          las = "NTLM";
        }
        // Keep-alive holds only when the reply did not send Connection: close.
        bool keepAlive = kzv;
        if (keepAlive) {
          jLN header = jRp.H(lbt, "Connection");
          keepAlive = header == null || !jAU.Qt(header.G(), "close");
        }
        bool[] close = new bool[]{! keepAlive};
        bool retry = false;
        bool authRetry = false;
        if (((jAQ) this).E != null) {
          switch (((jAQ) this).E.W()) {
            case 151:
            case 157:
            case 32000:
              if (ke(redirectsLeft)) {
                redirectsLeft--;
                lar = 0;
                retry = true;
              } else if (this.kj(close)) {
                lar++;
                retry = true;
                authRetry = true;
              }
              break;
            case 201:
              close[0] = true;
              break;
          }
        }
        // The connection is dropped when keep-alive, a forced close and an authentication retry
        // are all absent, so a handshake retry continues on the same connection. With keep-alive
        // off and no retry, disconnect is true.
        disconnect = !(((keepAlive || close[0]) || authRetry));
        if (close[0]) {
          B(false, false);
          disconnect = true;
        }
        // The pump runs until both the socket and m's tunnel report closed, so the next attempt
        // starts on a new connection.
        if (disconnect) {
          while (vq() || ((jSz) this).m != null && ((jSz) this).m.x()) {
            this.vE();
          }
        }
        if (!retry) {
          break;
        }
      }
    } finally {
      // The finally always clears the busy state, challenges and decoder, even when an error
      // escapes, so the next action is accepted.
      if (disconnect) {
        this.pS();
      }
      m = 0;
      this.oz();
      lae = "";
      las = "";
      lat = "";
      lbu.f();
      this.bA();
    }
    this.d();
  }
  public virtual string QD() {
    return kzy;
  }
  public virtual void kM(string url) {
    e(url, false);
  }
  /// <summary>
  /// Applies a URL. An empty URL resets the URL parts and credentials to defaults. For a redirect,
  /// the current scheme, host, port and path are the defaults for resolving a relative location,
  /// and redirecting to the identical URL closes the connection and fails with 151 unless
  /// AllowIdenticalRedirectURL (lbx) is set.
  /// </summary>
  private void e(string url, bool redirect) {
    int[] port = new int[1];
    string[] scheme = new string[]{""};
    string[] host = new string[]{""};
    string[] path = new string[]{""};
    string[] user = new string[]{""};
    string[] password = new string[]{""};
    string oldHost = laa;
    int oldPort = lbe;
    if (url.Length == 0) {
      kzy = "";
      kzz = lbg;
      laa = "";
      lbe = lbf;
      lab = "";
      laf = "";
      this.C = "";
    } else {
      if (redirect) {
        if (!lbx && url.Equals(kzy)) {
          B(false, false);
          string message = "Attempting to redirect to identical URL.  Aborting connection.";
          throw new jAv(151, message);
        }
        scheme[0] = kzz;
        host[0] = laa;
        port[0] = lbe;
        path[0] = lab;
      } else {
        string upper = url.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        if (upper.StartsWith(pI + ":", StringComparison.Ordinal)) {
          lbf = 80;
        } else if (upper.StartsWith(this.pC + ":", StringComparison.Ordinal)) {
          lbf = 443;
        }
        port[0] = lbf;
        scheme[0] = lbg;
      }
      kzy = url;
      this.A(url, scheme, host, path, user, password, port, redirect);
      lab = path[0];
      bool changed = false;
      // A change of scheme, host or port closes the current connection.
      if (!(jAU.Qt(kzz, scheme[0]) && jAU.Qt(laa, host[0]) && 
      lbe == port[0])) {
        B(false, false);
        changed = true;
      }
      if (scheme[0].Length > 0) {
        kzz = scheme[0];
      }
      if (host[0].Length > 0) {
        ky(host[0]);
      }
      if (port[0] != 0) {
        lbe = port[0];
      }
      if (changed || !laz) lba.s();
      lbb.s();
      kzz = scheme[0];
      ky(host[0]);
      lbe = port[0];
      // URL credentials replace the stored ones when the URL has a user or a password. They also
      // do so on a redirect when FollowRedirects is not 1, so a location without credentials then
      // clears the stored ones.
      if (!((!redirect || lad == 1) && user[0].Length <= 0) || password[0].Length > 0) {
        laf = user[0];
        this.C = password[0];
      }
      // Y prunes cookies only when a new host or port is set directly, not on a redirect.
      // Challenges are cleared on any host or port change, and the authorization is recomputed
      // without logging.
      if (!redirect) {
        if (!(lbe == oldPort && jAU.Qt(laa, oldHost))) {
          this.Y();
        }
      }
      if (!(lbe == oldPort && jAU.Qt(laa, oldHost))) {
        lat = "";
        las = "";
        lav = "";
      }
      kg(false);
      lar = 0;
    }
  }
  /// <summary>
  /// Parses a URL through jAU.G with the encoding settings (b, n, v), both scheme names with their
  /// default ports 80 and 443, f() and lac. A secure result enables rB, and a query is reattached
  /// to the path with '?'.
  /// </summary>
  private void A(string url, string[] scheme, string[] host, string[] path, string[] user, string[] password, int[] port, bool redirect) {
    bool[] secure = new bool[1];
    string[] query = new string[]{""};
    jAU.G(url, scheme, host, path, query, user, password, port, secure, redirect, b, n, this.v, pI, 80, this.pC, 443, ((jAQ) this).f(), lac);
    if (secure[0]) {
      rB(true);
    }
    if (query[0].Length > 0) {
      path[0] = path[0] + "?" + query[0];
    }
  }
  public string Qs() {
    return laa;
  }
  /// <summary>
  /// With UseIDNs (i) on, a host for which jAU.vv is false is converted by jAU.om before it is
  /// stored.
  /// </summary>
  private void ky(string host) {
    if (i && !jAU.vv(host)) {
      laa = jAU.om(host);
    } else {
      laa = host;
    }
  }
  public int QL() {
    return lbe;
  }
  public string Qh() {
    return lab;
  }
  public byte[] QC() {
    return lbh;
  }
  public void kB(byte[] postData) {
    lbh = jAU.wk(postData);
  }
  public virtual string Qt() {
    return this.z;
  }
  public virtual void kX(string contentType) {
    this.z = contentType != null ? contentType : "";
  }
  public string QB() {
    return this.pL;
  }
  /// <summary>
  /// Turns request recording on with a fresh buffer, or off; QY returns the recorded bytes through
  /// jAU.oC, or "" when recording is off.
  /// </summary>
  public void kV(bool record) {
    if (record) {
      lbj = new jAD();
    } else {
      lbj = null;
    }
  }
  public string QY() {
    if (lbj == null) {
      return "";
    } else return jAU.oC(lbj.e());
  }
  public bool Qr() {
    return t;
  }
  public void kN(bool allow) {
    t = allow;
  }
  public bool QW() {
    return kzw;
  }
  public void kW(bool chunked) {
    kzw = chunked;
  }
  /// <summary>
  /// Recomputes the authorization without logging, so the returned value reflects the current
  /// scheme and credentials.
  /// </summary>
  public virtual string Qp() {
    kg(false);
    return lag;
  }
  /// <summary>
  /// Masks a secret for logs as one 'x' per character, so "abc" becomes "xxx".
  /// </summary>
  private string kD(string secret) {
    jEW masked = new jEW();
    masked.p(secret.Length, 'x');
    return masked.Q();
  }
  /// <summary>
  /// Builds the proxy authorization lbo.lqc when CalculateAuthorization (o) is on, by proxy scheme
  /// lbo.L(). Basic applies whenever a user or password is set, Digest only after a proxy
  /// challenge, NTLM after a challenge or before one when J is set and no token exists, and
  /// Negotiate when J is set or after a challenge, with the SPN defaulting to "HTTP/" plus the
  /// host. Each case clears lqc first, so an unmet condition leaves it empty.
  /// </summary>
  private void Qk() {
    if (!o) return;
    string scheme = "";
    switch (lbo.L()) {
      case 0:
        lbo.lqc = "";
        if (lbo.N().Length > 0 || lbo.c().Length > 0) {
          scheme = lbo.d();
          Z("Proxy AuthScheme: " + scheme, "Info");
          lbo.lqc = "Basic " + jAU.r(1, lbo.N() + ":" + lbo.c());
        }
        break;
      case 1:
        lbo.lqc = "";
        if ((lbo.N().Length > 0 || lbo.c().Length > 0) && lat.Length > 0) {
          scheme = lbo.d();
          Z("Proxy AuthScheme: " + scheme, "Info");
          lbb.Q(lbo.N(), lbo.c());
          lbb.FR(this.pS, Qh(), this.QC());
          lbo.lqc = lbb.B();
        }
        break;
      case 4:
        lbo.lqc = "";
        if ((J && lav.Length == 0) || lat.Length > 0) {
          scheme = lbo.d();
          Z("Proxy AuthScheme: " + scheme, "Info");
          lbo.lqc = lau + " " + this.Q(lau, lbo.N(), lbo.c(), laa, lav);
          Z(base.I(), "ProxyRequest");
        }
        break;
      case 5:
        lbo.lqc = "";
        if (J || lat.Length > 0) {
          scheme = lbo.d();
          Z("Proxy AuthScheme: " + scheme, "Info");
          string spn = lbo.W();
          if (jAU.vw(spn)) spn = "HTTP/" + laa;
          lbo.lqc = "Negotiate " + this.Q("Negotiate", lbo.N(), lbo.c(), spn, lav);
          Z(base.I(), "ProxyRequest");
        }
        break;
    }
    if (!jAU.vw(scheme)) {
      Z("Proxy Authorization: " + lbo.lqc, "Info");
      string message = "Authenticating to Proxy: Server '" + lbo.V() + 
      "' on port " + lbo.M().ToString() + " with AuthScheme " + 
      scheme + ". User:'" + lbo.N() + "', Password:'" + this.kD(lbo.c()) + 
      "'";
      Z(message, "Info");
    }
  }
  /// <summary>
  /// Builds the server authorization lag from led when CalculateAuthorization (o) is on, and each
  /// case clears lag first. AllowNTLMFallback turns Negotiate into NTLM once an NTLM challenge has
  /// arrived. Basic needs a user or password, Digest also a challenge or ReuseDigest, NTLM a
  /// challenge or PreAuthenticate before any token, and Negotiate a challenge or PreAuthenticate.
  /// </summary>
  private void kg(bool log) {
    if (!o) return;
    lby = false;
    int scheme = led;
    if (FA && scheme == 5 && las.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("ntlm", StringComparison.Ordinal) > - 1) {
      scheme = 4;
    }
    switch (scheme) {
      case 0:
        lag = "";
        if (laf.Length > 0 || this.C.Length > 0) {
          if (log) Z("AuthScheme: Basic", "Info");
          lag = "Basic " + jAU.r(1, laf + ":" + this.C);
        }
        break;
      case 1:
        lag = "";
        if ((laf.Length > 0 || this.C.Length > 0) && (las.Length > 0 || laz)) {
          if (log) Z("AuthScheme: Digest", "Info");
          lba.Q(laf, this.C);
          lba.FR(this.pS, Qh(), this.QC());
          lag = lba.B();
        }
        break;
      case 4:
        lag = "";
        if ((law && lav.Length == 0) || las.Length > 0) {
          if (log) Z("AuthScheme: NTLM", "Info");
          lag = lau + " " + this.Q(lau, laf, this.C, laa, lav);
          if (log) Z(base.I(), "Info");
        }
        break;
      case 5:
        lag = "";
        if ((law || las.Length > 0)) {
          if (log) Z("AuthScheme: Negotiate", "Info");
          string spn = this.pB();
          if (spn == null || spn.Length == 0) spn = "HTTP/" + laa;
          // Negotiate uses lbz when UseInternalKerberos (FE) is on or a credentials cache file is
          // set, and passes the password only when neither lbz.r() nor lbz.a() is set. Otherwise Q
          // produces the token for the SPN. lby records jpj.L of the bare token before the
          // "Negotiate " prefix is added, and r() reads it to release the body.
          if ((FE || !jAU.vw(lbz.r()))) {
            if (jAU.vw(lbz.r()) && jAU.vw(lbz.a())) {
              lbz.G(this.C);
            }
            lbz.Y(spn);
            lbz.O(laf);
            if (!jAU.vw(lhb)) {
              lbz.M(lhb);
            } else {
              lbz.M(laa);
            }
            lbz.I(true);
            lbz.Z();
            lag = jAU.ou(lbz.M());
          } else {
            lag = this.Q("Negotiate", laf, this.C, spn, lav);
            if (log) Z(base.I(), "Info");
          }
          lby = jpj.L(lag);
          lag = "Negotiate " + lag;
        }
        break;
    }
    if (log) {
      string masked = this.kU(lag);
      Z("Authorization: " + masked, "Info");
    }
  }
  public bool QG() {
    return this.v;
  }
  public void kZ(bool encode) {
    this.v = encode;
  }
  public virtual string QJ() {
    return laf;
  }
  public virtual void CA(string user) {
    laf = jAU.wu(user);
  }
  public virtual string QF() {
    return this.C;
  }
  public virtual void Ck(string password) {
    this.C = jAU.wu(password);
  }
  /// <summary>
  /// An explicit authorization switches the scheme to 2 unless it is already 2 or 6; kg has no case
  /// for either, so it leaves the value alone.
  /// </summary>
  public virtual void CC(string authorization) {
    lag = jAU.wu(authorization);
    if (led != 2 && !(led == 6)) {
      led = 2;
    }
  }
  public int Qv() {
    return led;
  }
  /// <summary>
  /// Changing the scheme clears the authorization, user and password; F is recalculated either way
  /// for NTLM and Negotiate.
  /// </summary>
  public void Ci(int scheme) {
    if (!(led == scheme)) {
      led = scheme;
      lag = "";
      this.C = "";
      laf = "";
    }
    F = led == 4 || led == 5;
  }
  public virtual string QI() {
    return laj;
  }
  public virtual void Cf(string from) {
    laj = from != null ? from : "";
  }
  public string QE() {
    return lao;
  }
  public void CS(string userAgent) {
    lao = userAgent != null ? userAgent : "";
  }
  public string Qn() {
    return lak;
  }
  public void CL(string ifModifiedSince) {
    lak = ifModifiedSince != null ? ifModifiedSince : "";
  }
  public virtual string QO() {
    return lam;
  }
  public virtual void Cp(string otherHeaders) {
    lam = jSW.I(otherHeaders);
  }
  public string QU() {
    return lan;
  }
  public bool QA() {
    return laq;
  }
  public void CT(bool usePlatform) {
    laq = usePlatform;
  }
  public string QX() {
    return u;
  }
  /// <summary>
  /// Accepts only "1.0", "1.1", "2.0" and "3.0"; anything else, including a value jAU.vw rejects,
  /// gives error 202.
  /// </summary>
  public void CU(string version) {
    if (jAU.vw(version) || (!"1.0".Equals(version) && !"1.1".Equals(version) && !"2.0".Equals(version) && !"3.0".Equals(version))) {
      throw new jAv(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0, 3.0).");
    }
  }
  /// <summary>
  /// Version "2.0" adds the h2 ALPN setting, and "3.0" creates the HTTP/3 helper once, which vq,
  /// ot, vE and r rely on.
  /// </summary>
  public void CQ(string version) {
    u = version != null ? version : "";
    CU(version);
    if (u.Equals("2.0")) {
      base.wX("ALPNExtension=h2");
    }
    if (u.Equals("3.0")) {
      if (lbd == null) lbd = new jSU(this);
    }
  }
  public int Qz() {
    return lad;
  }
  public void CH(int followRedirects) {
    lad = followRedirects;
  }
  public jSL Ce(int index) {
    Cj(index);
    return (jSL) lbk[index];
  }
  /// <summary>
  /// Bounds-checks the cookie index (error 156) and fills a null slot with a new jSL, so Ce never
  /// returns null.
  /// </summary>
  internal void Cj(int index) {
    if (index < 0 || !(index < lbk.Count)) {
      throw new jAv(156, "Invalid cookie index.");
    }
    if (lbk[index] == null) {
      lbk.p(new jSL(), index);
    }
  }
  public byte[] Dm() {
    return lbm.e();
  }
  public string DQ() {
    return lbl.N();
  }
  public long DD() {
    return kzu;
  }
  public override int ok() {
    return lca;
  }
  /// <summary>
  /// Log levels 2 and above also switch on Kerberos packet logging in lbz.
  /// </summary>
  public override void wu(int level) {
    lca = level;
    if (!(lca < 2)) {
      lbz.wX("LogKerberosPackets=true");
    } else {
      lbz.wX("LogKerberosPackets=false");
    }
  }
  /// <summary>
  /// Clears the memory body buffer, using r() when OJ is set and B() otherwise.
  /// </summary>
  protected internal void Ds() {
    if (OJ) lbm.r(); else lbm.B();
  }
  /// <summary>
  /// Unwraps a reply token: fails with 202 when the first nested value is not 0, and otherwise
  /// returns the bytes at the nested path read here.
  /// </summary>
  private byte[] CR(byte[] token) {
    jGC reply = new jGC(token);
    reply.rl();
    if (reply.QB(0).QB(0).QB(0).O() != 0) throw new jAv(202, "The target dosen't accept the preferred security mechanism.");
    jGC inner = reply.QB(0).QB(2).QB(0).T();
    inner.rl();
    return inner.QB(2).s();
  }
  /// <summary>
  /// Wraps a token in the nested structure written here, with the tag values and identifiers as
  /// given; rP produces the bytes returned.
  /// </summary>
  private byte[] CO(byte[] token) {
    jGC writer = new jGC();
    writer.Qm(96);
    writer.Z("1.3.6.1.5.5.2");
    writer.Qm(160);
    writer.ri();
    writer.Qm(160);
    writer.ri();
    writer.Z("1.2.840.113554.1.2.2");
    writer.rF();
    writer.ry();
    writer.Qm(162);
    writer.x(token);
    writer.ry();
    writer.rF();
    writer.ry();
    writer.ry();
    return writer.rP();
  }
  /// <summary>
  /// Runs a token exchange over SOAP. It sets the content type, configures a fresh Kerberos helper
  /// from lbz's settings, wraps its token with CO, POSTs an envelope to the current URL through
  /// kR(2), and reads the reply from the memory body. It returns five ';'-separated values from the
  /// response paths, the first produced by the helper's DecryptIssuedKey setting. The content type
  /// set here remains for later requests.
  /// </summary>
  private string DL() {
    jfD xml = new jfD(null, base.l);
    xml.OO(true);
    this.z = " application/soap+xml; charset=utf-8";
    jXL kerberos = new jXL(null, new object());
    string spn = this.pB();
    if (jAU.vw(spn)) spn = "HTTP/" + laa;
    kerberos.Y(spn);
    if (!jAU.vw(lhb)) {
      kerberos.M(lhb);
    } else {
      kerberos.M(laa);
    }
    kerberos.O(laf);
    kerberos.G(this.C);
    if (!jAU.vw(lbz.r())) kerberos.W(lbz.r());
    if (!jAU.vw(lbz.a())) kerberos.r(lbz.a());
    if (!jAU.vw(lbz.W())) kerberos.U(lbz.W());
    if (lbz.Y() != 0) kerberos.d(lbz.Y());
    if (!jAU.vw(lbz.e())) kerberos.x(lbz.e());
    if (!jAU.vw(lbz.wX("GSSChecksum"))) kerberos.wX("GSSChecksum=" + lbz.wX("GSSChecksum"));
    kerberos.wX("KerberosEncryptionTypes=" + lbz.wX("KerberosEncryptionTypes"));
    kerberos.e(lbz.N());
    kerberos.p(lbz.L());
    // The 24-byte checksum gets 16 in its first four bytes and the flag sum 2 + 4 + 8 + 16 + 32 =
    // 62 in its last four, and it overrides any GSSChecksum copied from lbz above.
    byte[] checksum = new byte[24];
    jAU.Fh(16L, checksum, 0, 4);
    int mutualFlag = 2;
    int replayFlag = 4;
    int sequenceFlag = 8;
    int confidentialityFlag = 16;
    int integrityFlag = 32;
    jAU.Fh(mutualFlag | replayFlag | sequenceFlag | confidentialityFlag | integrityFlag, checksum, 20, 4);
    kerberos.wX("GSSChecksum=" + jAU.oy(checksum));
    kerberos.Z();
    string token = jAU.oC(jAU.Q(this.CO(kerberos.M()), false));
    string messageId = jAU.oR();
    string contextId = jAU.oR();
    string request = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>    <a:MessageID>urn:uuid:" + 
    messageId + "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">" + 
    this.QD() + "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityToken Context=\"uuid-" + 
    contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>      <t:KeySize>256</t:KeySize>      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + 
    token + "</t:BinaryExchange>    </t:RequestSecurityToken>  </s:Body></s:Envelope>";
    this.kB(kvr.Y(request));
    this.kR(2);
    string response = kvr.O(this.Dm());
    xml.On(response);
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/BinaryExchange");
    byte[] reply = jAU.oA(xml.Te());
    kerberos.wX("ParseAPRep=" + jAU.oC(jAU.Q(this.CR(reply), false)));
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
    string result = kerberos.wX("DecryptIssuedKey=" + xml.Te());
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
    result = result + ";" + ((jfb) xml.V()[0]).s();
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
    result = result + ";" + xml.Te();
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
    result = result + ";" + xml.Te();
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
    result = result + ";" + ((jfb) xml.V()[0]).s();
    return result;
  }
  /// <summary>
  /// NTLM form of the same exchange, using two POSTs: the first carries the negotiate message and
  /// returns a challenge, and the second carries the authenticate message built from that
  /// challenge. The result starts with ntlm.L applied to the encrypted key, with secure set when
  /// the scheme is pC, followed by the same four values as in DL.
  /// </summary>
  private string Dh() {
    jpj ntlm = new jpj(false, false, false);
    ntlm.B(M());
    ntlm.Y(true);
    jfD xml = new jfD(null, base.l);
    xml.OO(true);
    string negotiate = ntlm.P("NTLM", laf, "", this.C, "", jAQ.A, null);
    string token = jAU.ot(negotiate);
    string messageId = jAU.oR();
    string contextId = jAU.oR();
    string request = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>    <a:MessageID>urn:uuid:" + 
    messageId + "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">" + 
    this.QD() + "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityToken Context=\"uuid-" + 
    contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>      <t:KeySize>256</t:KeySize>      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + 
    token + "</t:BinaryExchange>    </t:RequestSecurityToken>  </s:Body></s:Envelope>";
    this.kB(kvr.Y(request));
    this.kR(2);
    string response = kvr.O(this.Dm());
    xml.On(response);
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
    byte[] challenge = jAU.oA(xml.Te());
    string authenticate = jAU.ot(ntlm.P("NTLM", laf, "", this.C, "", challenge, null));
    messageId = jAU.oR();
    string secondRequest = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>    <a:MessageID>urn:uuid:" + 
    messageId + "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">" + 
    this.QD() + "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityTokenResponse Context=\"uuid-" + 
    contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + 
    authenticate + "</t:BinaryExchange>    </t:RequestSecurityTokenResponse>  </s:Body></s:Envelope>";
    this.kB(kvr.Y(secondRequest));
    this.kR(2);
    string secondResponse = kvr.O(this.Dm());
    xml.nF();
    xml.On(secondResponse);
    bool[] secure = new bool[]{jAU.Qt(kzz, this.pC)};
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
    byte[] encryptedKey = jAU.oA(xml.Te());
    string result = jAU.ot(ntlm.L(encryptedKey, 0, secure));
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
    result = result + ";" + ((jfb) xml.V()[0]).s();
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
    result = result + ";" + xml.Te();
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
    result = result + ";" + xml.Te();
    xml.Oq("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
    result = result + ";" + ((jfb) xml.V()[0]).s();
    return result;
  }
  public void CM(string message) {
    I(message, "Info");
  }
  public virtual void I(string message, string type) {
    s(1, message, type);
  }
  public virtual void H(string message, string type) {
    s(3, message, type);
  }
  public virtual void Z(string message, string type) {
    s(2, message, type);
  }
  public virtual void s(int level, string message, string type) {
    if (level > lca) {
      return;
    }
    Fy(level, message, type);
  }
  /// <summary>
  /// Firewall traffic is logged at level 1 and above; logging failures are swallowed so they cannot
  /// break the tunnel exchange.
  /// </summary>
  protected internal override void oE(byte[] data) {
    base.oE(data);
    try {
      if (!(lca < 1)) {
        I(Cy(data), "FirewallResponse");
      }
    } catch (Exception) {
    }
  }
  protected internal override void oi(byte[] data) {
    base.oi(data);
    try {
      if (!(lca < 1)) {
        I(Cy(data), "FirewallRequest");
      }
    } catch (Exception) {
    }
  }
  /// <summary>
  /// Renders bytes for logs, replacing control bytes other than CR and LF with "0x" plus
  /// jAU.QL(value, 1) and casting every other byte directly to a char.
  /// </summary>
  private string Cy(byte[] data) {
    System.Text.StringBuilder text = new System.Text.StringBuilder();
    for (int index = 0; index < data.Length; index++) {
      byte value = data[index];
      if (value < 32 && value != 13 && !(value == 10)) {
        text.Append("0x" + jAU.QL(value, 1));
      } else {
        text.Append((char) value);
      }
    }
    return text.ToString();
  }
  /// <summary>
  /// Named settings: each branch returns the current value as a string when setting.H() is true,
  /// and otherwise applies the new value and returns "" at the end. Names not listed go to the base
  /// class.
  /// </summary>
  protected internal override string wX(jAT setting) {
    if (setting.B("UsePlatformHTTPClient")) {
      if (setting.H()) {
        return this.QA().ToString();
      }
      CT(setting.Y());
    } else if (setting.B("HttpVersion")) {
      if (setting.H()) {
        return this.QX();
      }
      CQ(setting.O());
    } else if (setting.B("UseChunkedEncoding")) {
      if (setting.H()) {
        return this.QW().ToString();
      }
      this.kW(setting.Y());
    } else if (setting.B("IgnoreInvalidChunkHeaders")) {
    } else if (setting.B("AllowHTTPCompression")) {
      if (setting.H()) {
        return Qr().ToString();
      }
      this.kN(setting.Y());
    } else if (setting.B("UserAgent")) {
      if (setting.H()) {
        return this.QE();
      }
      CS(setting.O());
    } else if (setting.B("Authorization")) {
      if (setting.H()) {
        return this.Qp();
      }
      CC(setting.O());
    } else if (setting.B("AuthorizationString")) {
      if (setting.H()) {
        return this.L();
      }
      L(setting.O());
    } else if (setting.B("TransferredDataLimit") || setting.B("MaxTransferredData")) {
      if (setting.H()) {
        return lbi.ToString();
      }
      lbi = setting.s();
    } else if (setting.B("TransferredData") && setting.H()) {
      return jAU.oC(this.Dm());
    } else if (setting.B("ResetTransferredData") && setting.H()) {
      this.Ds();
    } else if (setting.B("TransferredHeaders") && setting.H()) {
      return this.DQ();
    } else if (setting.B("StatusLine") && setting.H()) {
      return this.QU();
    } else if (setting.B("TransferredRequest")) {
      if (setting.H()) {
        return this.QY();
      }
      kV(jAU.Qt(setting.N(), "On"));
    } else if (setting.B("SentHeaders") && setting.H()) {
      // SentHeaders returns the last sent headers from k, with the SecureHeaderFields (pt) values
      // masked by L.
      return k == null ? "" : L(jAU.oC(k), pt);
    } else if (setting.B("SecureHeaderFields")) {
      if (setting.H()) return pt;
      pt = setting.N();
    } else if (setting.B("ReturnedContentType") && setting.H()) {
      return QB();
    } else if (setting.B("KeepAlive")) {
      if (setting.H()) {
        return vn().ToString();
      }
      oF(setting.Y());
    } else if (setting.B("ProxyAuthScheme")) {
      if (setting.H()) {
        return lbo.L().ToString();
      }
      lbo.s(setting.e());
    } else if (setting.B("ProxyAuthorization")) {
      if (setting.H()) {
        return lbo.x();
      }
      lbo.L(setting.O());
    } else if (setting.B("ProxyPassword")) {
      if (setting.H()) {
        return lbo.c();
      }
      lbo.B(setting.O());
    } else if (setting.B("ProxyUser")) {
      if (setting.H()) {
        return lbo.N();
      }
      lbo.p(setting.O());
    } else if (setting.B("ProxyServer")) {
      if (setting.H()) {
        return lbo.V();
      }
      lbo.r(setting.O());
    } else if (setting.B("ProxyPort")) {
      if (setting.H()) {
        return lbo.M().ToString();
      }
      lbo.Y(setting.e());
    } else if (setting.B("ProxySSL")) {
      if (setting.H()) {
        return lbo.r().ToString();
      }
      lbo.W(setting.e());
    } else if (setting.B("ProxyKerberosSPN")) {
      if (setting.H()) {
        return lbo.W();
      }
      lbo.I(setting.O());
    } else if (setting.B("IfModifiedSince")) {
      if (setting.H()) {
        return this.Qn();
      }
      CL(setting.N());
    } else if (setting.B("LocalFile")) {
      if (setting.H()) {
        return this.vu();
      }
      this.O(setting.N());
    } else if (setting.B("MaxHTTPCookies")) {
      if (setting.H()) {
        return lbr.ToString();
      }
      lbr = setting.e();
    } else if (setting.B("MaxHeaders")) {
      if (setting.H()) {
        return lbs.ToString();
      }
      lbs = setting.e();
    } else if (setting.B("AcceptEncoding")) {
      if (setting.H()) {
        return lai;
      }
      lai = setting.O();
    } else if (setting.B("EncodeURL")) {
      if (setting.H()) {
        return this.QG().ToString();
      }
      kZ(setting.Y());
    } else if (setting.B("EncodeQueryString")) {
      if (setting.H()) {
        return b.ToString();
      }
      b = setting.Y();
    } else if (setting.B("EncodeRedirectLocation")) {
      if (setting.H()) {
        return n.ToString();
      }
      n = setting.Y();
    } else if (setting.B("GetOn302Redirect")) {
      if (setting.H()) {
        return q.ToString();
      }
      q = setting.Y();
    } else if (setting.B("AbsoluteURI")) {
      if (setting.H()) {
        return this.R.ToString();
      }
      this.R = setting.Y();
    } else if (setting.B("AuthenticateAfterHeader")) {
      if (setting.H()) {
        return (!this.law).ToString();
      }
      this.law = !setting.Y();
    } else if (setting.B("PreAuthenticate")) {
      if (setting.H()) {
        return this.law.ToString();
      }
      this.law = setting.Y();
    } else if (setting.B("Append")) {
      if (setting.H()) {
        return h.ToString();
      }
      h = setting.Y();
    } else if (setting.B("PostDataAfterNegotiate")) {
      if (setting.H()) {
        return this.lax.ToString();
      }
      lax = setting.Y();
    } else if (setting.B("DontClearCookiesOnUrlChange")) {
      if (setting.H()) {
        return this.lay.ToString();
      }
      lay = setting.Y();
    } else if (setting.B("FollowRedirects")) {
      if (setting.H()) {
        return this.Qz().ToString();
      }
      this.CH(setting.e());
    } else if (setting.B("MaxRedirectAttempts")) {
      if (setting.H()) {
        return lbv.ToString();
      }
      lbv = setting.e();
    } else if (setting.B("HttpCookies")) {
      if (setting.H()) {
        return this.pr;
      }
      pr = setting.O();
    } else if (setting.B("BytesTransferred") && setting.H()) {
      return kzu.ToString();
    } else if (setting.B("ChunkSize")) {
      if (setting.H()) {
        return lbw.ToString();
      }
      // ChunkSize also updates the HTTP/2 helper through lbc.U.
      lbw = setting.e();
      lbc.U(lbw);
    } else if (setting.B("AllowIdenticalRedirectURL")) {
      if (setting.H()) {
        return lbx.ToString();
      }
      lbx = setting.Y();
    } else if (setting.B("ProxyAuthenticateAfterHeader")) {
      if (setting.H()) {
        return (!this.J).ToString();
      }
      J = !setting.Y();
    } else if (setting.B("SpnegoSecurityData")) {
      // Both paths run network exchanges: setting the value "kerberos" runs DL, while any other
      // value, or a query, runs Dh.
      if (!setting.H() && jAU.Qt(setting.O(), "kerberos")) return DL();
      return Dh();
    } else if (setting.B("OtherHeaders")) {
      if (setting.H()) {
        return QO();
      }
      Cp(setting.O());
    } else if (setting.B("KerberosToken") && 
    (!setting.H())) {
      // Setting a Kerberos token selects scheme 2 and sends the token as a Negotiate
      // authorization.
      Ci(2);
      CC("Negotiate " + setting.N());
    } else if (setting.B("NegotiatedHTTPVersion") && setting.H()) {
      return lap;
    } else if (setting.B("LogLevel")) {
      if (setting.H()) {
        return ok().ToString();
      }
      wu(setting.e());
    } else if (setting.B("AllowNTLMFallback")) {
      if (setting.H()) {
        return FA.ToString();
      }
      FA = setting.Y();
    } else if (setting.B("AllowHTTPFallback")) {
      if (setting.H()) {
        return FF.ToString();
      }
      FF = setting.Y();
    } else if (setting.B("HTTP2HeadersWithoutIndexing")) {
      if (setting.H()) {
        return lbc.s();
      }
      lbc.V(setting.O());
    } else if (setting.B("UseInternalKerberos")) {
      if (setting.H()) {
        return FE.ToString();
      }
      FE = setting.Y();
    } else if (setting.B("KerberosKeytabFile")) {
      return lbz.wX(setting);
    } else if (setting.B("KerberosEncryptionTypes")) {
      return lbz.wX(setting);
    } else if (setting.B("KerberosUseTCP")) {
      if (setting.H()) return lbz.N().ToString();
      lbz.e(setting.Y());
    } else if (setting.B("KerberosCredentialsCacheFile")) {
      if (setting.H()) return lbz.a();
      lbz.r(setting.O());
    } else if (setting.B("KerberosCredentialsDirectory")) {
      if (setting.H()) return lbz.W();
      lbz.U(setting.O());
    } else if (setting.B("KerberosDataEncoding")) {
      if (setting.H()) return lbz.Y().ToString();
      lbz.d(setting.e());
    } else if (setting.B("KerberosTGSRealm") || setting.B("KerberosServiceRealm")) {
      if (setting.H()) return lbz.e();
      lbz.x(setting.O());
    } else if (setting.B("KerberosKDCPort")) {
      if (setting.H()) return lbz.L().ToString();
      lbz.p(setting.e());
    } else if (setting.B("KerberosAutoRefreshToken")) {
      if (setting.H()) return ((jXL) lbz).I().ToString();
      lbz.OG(setting.Y());
    } else if (setting.B("KerberosMaxAuthRetryCount")) {
      if (setting.H()) return lbz.H().ToString();
      lbz.OO(setting.e());
    } else if (setting.B("KerberosGSSChecksum")) {
      if (setting.H()) return lbz.wX("GSSChecksum");
      lbz.wX("GSSChecksum=" + setting.O());
    } else if (setting.B("KerberosIncludePAC")) {
      if (setting.H()) return lbz.wX("IncludePAC");
      // Setting IncludePAC also forces the internal Kerberos path (FE) and calls lbz.e(true).
      FE = true;
      lbz.e(true);
      lbz.wX("IncludePAC=" + setting.Y().ToString());
    } else if (setting.B("KerberosIntermediateTGSCount")) {
      if (setting.H()) return lbz.wX("IntermediateTGSCount");
      lbz.wX("IntermediateTGSCount=" + setting.e().ToString());
    } else if (setting.B("KerberosIntermediateTGSKDCHosts")) {
      if (setting.H()) return lbz.wX("IntermediateTGSKDCHosts");
      lbz.wX("IntermediateTGSKDCHosts=" + setting.O());
    } else if (setting.B("KerberosIntermediateTGSKDCPorts")) {
      if (setting.H()) return lbz.wX("IntermediateTGSKDCPorts");
      lbz.wX("IntermediateTGSKDCPorts=" + setting.e().ToString());
    } else if (setting.B("KerberosIntermediateTGSRealms")) {
      if (setting.H()) return lbz.wX("IntermediateTGSRealms");
      lbz.wX("IntermediateTGSRealms=" + setting.O());
    } else if (setting.B("RetryErrorCodes")) {
      if (setting.H()) {
        return this.pB;
      }
      this.pB = setting.N();
    } else if (setting.B("UseIDNs")) {
      if (setting.H()) {
        return i.ToString();
      }
      i = setting.Y();
    } else if (setting.B("PreserveConnection")) {
      if (setting.H()) {
        return this.S.ToString();
      }
      this.S = setting.Y();
    } else if (setting.B("FireTransferForProxyAuthErrors")) {
      if (setting.H()) {
        return w.ToString();
      }
      w = setting.Y();
    } else if (setting.B("AlwaysFireStartTransfer")) {
      if (setting.H()) {
        return this.kzx.ToString();
      }
      kzx = setting.Y();
    } else if (setting.B("UsePlatformDeflate")) {
      if (setting.H()) {
        return this.lbu.L().ToString();
      }
      lbu.G(setting.Y());
    } else if (setting.B("CompressHTTPRequest")) {
      if (setting.H()) {
        return lbu.H().ToString();
      }
      lbu.T(setting.Y());
    } else if (setting.B("CalculateAuthorization")) {
      if (setting.H()) {
        return o.ToString();
      }
      o = setting.Y();
    } else if (setting.B("InBufferSize")) {
      // InBufferSize resizes the memory body buffer and is also passed on to the base class.
      if (!setting.H()) lbm.O(setting.e());
      return base.wX(setting);
    } else if (setting.B("HTTP2LocalWindowSize")) {
      if (setting.H()) {
        return this.lbc.O().ToString();
      }
      lbc.N(setting.e());
    } else if (setting.B("ReuseDigest")) {
      if (setting.H()) {
        return this.laz.ToString();
      }
      laz = setting.Y();
    } else if (setting.B("HTTP2KeepaliveInterval")) {
      if (setting.H()) return lbc.K().ToString();
      lbc.c(setting.e());
    } else if (setting.B("FallBackToHttpProxy")) {
      if (setting.H()) return lbp.ToString();
      lbp = setting.Y();
    } else if (setting.B("Http3EnableQUICLogs")) {
      // HTTP/3 settings need lbd, which CQ("3.0") creates; error 702 otherwise.
      if (lbd == null) throw new jAv(702, "Please set HTTPVersion to 3 before using the feature.");
      if (setting.H()) return lbd.x().ToString();
      lbd.oq(setting.Y());
    } else if (setting.B("UseProxyAutoConfigURL")) {
      if (setting.H()) return this.Fi.ToString();
      Fi = setting.Y();
    } else if (this.u.Equals("3.0") && (((setting.B("SSLNegotiatedVersion") || setting.B("SSLNegotiatedCipher")) || setting.B("SSLNegotiatedCipherEncAlg")) || setting.B("SSLNegotiatedCipherSuite") || setting.B("SSLNegotiatedKeySize") || setting.B("SSLNegotiatedKeyExchange") || setting.B("SSLNegotiatedKeyExchangeSize"))) {
        return this.lbd.og(setting);
    } else {
      return base.wX(setting);
    }
    return "";
  }
  public override void tw(int code, string text) {
    if (lbq != null) {
      lbq.G(code, text);
    }
  }
  public override void Fo(string version, int code, string description, string unused) {
    if (lbq != null) {
      lbq.B(version, code, description);
    }
  }
  public override void tv(int code, string text) {
    if (lbq != null) {
      lbq.O(code, text);
    }
  }
  public override void oS(int direction) {
    if (lbq != null) {
      lbq.I(direction);
    }
  }
  /// <summary>
  /// The progress percentage comes from P[direction].Q(bytes), against the expected total set
  /// before the transfer.
  /// </summary>
  public override void FP(int direction, long bytes, byte[] data) {
    this.Fv(direction, bytes, base.P[direction].Q(bytes), data);
  }
  public virtual void Fv(int direction, long bytes, int percent, byte[] data) {
    if (lbq != null) {
      lbq.G(direction, bytes, percent, data);
    }
  }
  /// <summary>
  /// Data sent by the socket layer is recorded in lbj when recording is on, and added to y.
  /// </summary>
  public override void tq(int count, byte[] data) {
    if (lbj != null) {
      lbj.O(data, 0, data.Length);
    }
    y += count;
    base.tq(count, data);
  }
  public override void om(int direction) {
    if (lbq != null) {
      lbq.m(direction);
    }
  }
  public override void FireError(int code, string description) {
    if (lbq != null) {
      lbq.n(code, description);
    }
  }
  /// <summary>
  /// Stores a response header unless MaxHeaders (lbs) has been reached, where -1 means no cap. An
  /// empty name marks a continuation line, which K appends to the last stored header. The header
  /// event fires even when storage is skipped.
  /// </summary>
  public void oP(string name, string value) {
    if (name.Length == 0 && (lbs == - 1 || !(lbt.Count > lbs))) {
      ((jLN) lbt.s()).K(value);
    } else if (lbs == - 1 || lbt.Count < lbs) {
      lbt.O(new jLN(name, value));
    }
    this.tD(name, value);
  }
  /// <summary>
  /// Header and cookie events are suppressed once an error is stored in E.
  /// </summary>
  public virtual void tD(string name, string value) {
    if (lbq != null && ((jAQ) this).E == null) {
      lbq.p(name, value);
    }
  }
  public virtual void Fh(string version, int code, string description) {
    if (lbq != null) {
      lbq.e(version, code, description);
    }
  }
  public override void Fy(int level, string message, string type) {
    if (lbq != null) {
      lbq.r(level, message, type);
    }
  }
  /// <summary>
  /// A cookie equal to a stored one replaces it in place, and a new one is appended only while
  /// under MaxHTTPCookies (lbr, -1 unlimited). The cookie event fires either way.
  /// </summary>
  public void CB(jSL cookie) {
    int index = e(cookie);
    if (!(index == - 1)) {
      lbk.p(cookie, index);
    } else if (lbr == - 1 || lbk.Count < lbr) {
      lbk.O(cookie);
    }
    E(cookie.H(), cookie.W(), cookie.B(), cookie.V(), cookie.p(), cookie.j());
  }
  public virtual void E(string name, string value, string expires, string domain, string path, bool secure) {
    if (lbq != null && ((jAQ) this).E == null) {
      lbq.Q(name, value, expires, domain, path, secure);
    }
  }
  /// <summary>
  /// The location and a one-element accept array go to the event so the handler can veto the
  /// redirect; ke reads accept[0] afterwards.
  /// </summary>
  public virtual void tg(string location, bool[] accept) {
    if (lbq != null) {
      lbq.J(location, accept);
    }
  }
}
}
