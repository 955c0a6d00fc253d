/*
 * Runs an FTP client session: commands go over the control connection, and file transfers and
 * listings use a separate JMp data connection held in dataConnection. Each public operation stores
 * its inputs in fields and calls DoAction with a numeric action code. DoAction runs one action at
 * a time under the abgr lock, logs on first if KY() is false, sends the commands, then drains the
 * data connection, closes streams, reads any reply still pending and resets currentAction.
 * Settings are read and written as named strings through KX. Listing lines are parsed by U into
 * dirEntries and DirList events; data-channel events can be handed to eventDispatcher so they fire
 * on the ydn thread.
 */
using System;
using System.Globalization;
using System.IO;

namespace ipw240p {
/// <summary>
/// FTP client built on JVw, with one JMp data connection that Initialize creates and KC disposes.
/// </summary>
internal sealed class JxT : JVw {
  private bool useClearChannel = false;
  private bool useClearDataChannel = false;
  private bool useAuthSSL = false;
  /// <summary>
  /// On by default: after logon, action 2 sends PBSZ 0 and PROT P when bN() is 1, or bN() is 0 and
  /// the port is not 21.
  /// </summary>
  private bool useProtWhenImplicit = true;
  private bool stopSSLBeforeDisconnecting = false;
  private bool disconnectDIWhenSSLComplete = false;
  private bool reuseSSLSessionInDI = true;
  private bool reusePISSLSessionInDI = true;
  private string commandText = "";
  private JMp dataConnection = null;
  /// <summary>
  /// Zero means idle; any other value is the running DoAction code. DoAction and ps throw error 143
  /// while it is non-zero, and DoAction always sets it back to 0 in its final block.
  /// </summary>
  private int currentAction = 0;
  internal int ykt = 0;
  /// <summary>
  /// Kept as text and parsed with long.Parse by each DoAction; pY turns null or empty into "0".
  /// </summary>
  private string startByte = "0";
  /// <summary>
  /// Prefixes that U compares case-insensitively with the start of each listing line; a matching
  /// line is dropped.
  /// </summary>
  private string[] ignoreEntries = new string[0];
  /// <summary>
  /// Three-digit reply codes that v does not throw on; DoAction empties this after every action, so
  /// it must be set again before each one.
  /// </summary>
  private string[] ignorableErrors = new string[0];
  private bool multilineBanner = false;
  private bool passive = false;
  private string user = "";
  private string proxyUser = "";
  private string proxyPassword = "";
  private int proxyType = 0;
  private string password = "";
  private string account = "";
  private bool loggedIn = false;
  private string remotePath = "";
  private string remoteFile = "";
  private string renameTarget = "";
  private bool singleLineCommandResponse = false;
  /// <summary>
  /// Cleared by SendCommand and set by ReadResponse; DoAction reads one more reply at its end while
  /// this is still false.
  /// </summary>
  private bool responseRead = false;
  private bool overwrite = true;
  private bool appendToLocalFile = false;
  private bool useEPSV = false;
  private bool useEPRT = false;
  private bool connectDataFirst = false;
  private bool useRemoteHostAddressForPassive = false;
  private bool autoSelectDataIP = true;
  private string activeModePortAddress = "";
  /// <summary>
  /// -1 keeps every listing entry, a positive value caps dirEntries at that count, and 0 keeps
  /// none; DirList events still fire in every case.
  /// </summary>
  private int maxDirEntries = -1;
  /// <summary>
  /// Format that FormatFileTime applies to MDTM results; when it is empty, ds returns the raw reply
  /// text.
  /// </summary>
  private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
  private string activeModeIP = "";
  private JMh dirEntryFormat = null;
  private dqo dirEntryRegex = null;
  private string dirEntryPattern = "";
  /// <summary>
  /// Group numbers taken from DirEntryPattern by pu; -1 means that group is not read.
  /// </summary>
  private int sizeGroup = -1;
  private int timeGroup = -1;
  private int nameGroup = -1;
  private int dirGroup = -1;
  private string dirGroupValue = "";
  /// <summary>
  /// Built-in listing patterns that U tries in the order Unix, DOS, VMS, after any custom pattern
  /// or DirEntryFormat.
  /// </summary>
  private dqo unixListRegex = new dqo(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)", 5);
  private dqo dosListRegex = new dqo(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)", 5);
  private dqo vmsListRegex = new dqo(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)", 5);
  private Jwn events = null;  // Will be initialized if there's any events.
  /// <summary>
  /// Carries data-channel events over to the ydn thread when synchronizeDIEvents applies; recreated
  /// by Initialize.
  /// </summary>
  private JxZ eventDispatcher = null;
  private bool synchronizeDIEvents = true;
  /// <summary>
  /// Entries collected by g from the latest listing; cleared before each listing and after each
  /// directory change.
  /// </summary>
  private dqi dirEntries = new dqi();
  private bool calculatePercentDone = true;
  private bool preserveFileTime = false;
  private bool useModeZ = false;
  private int modeZCompressionLevel = 7;
  private bool useMLSD = false;
  private bool useMLST = false;
  private bool checkTotalEntry = true;
  /// <summary>
  /// Continuation lines of the latest multi-line reply, each followed by CRLF; the MLST actions
  /// parse the facts from here.
  /// </summary>
  private string responseLines = "";
  private string virtualHostName = "";
  private bool applyFileMaskLocally = false;
  private int dataLocalPort = 0;
  /// <summary>
  /// Returned, through dqp.Cs, only by the RawDirListData query in KX; nothing in this class writes
  /// it.
  /// </summary>
  public byte[] ymb = dof.l;

  // Constructor.
  public JxT(object owner, object context) : base(owner, context) {
    // Ka runs before Initialize so that events is already assigned when the defaults are applied.
    Ka(owner);
    Initialize();
  }

  public override void Ka(object client) {
    // A client that does not implement Jwn leaves events null, and every Fire call below is then
    // skipped.
    if (client is Jwn) {
      events = (Jwn) client;
    }
    base.Ka(client);
  }

/* Initializes class variables for the FTP object to sensible default values. */
  private void Initialize() {
    eventDispatcher = new JxZ(this, abgr);
    // Initialize also runs for action 24, so an earlier data connection is released with KC(true)
    // before a new one replaces it.
    if (dataConnection != null) {
      dataConnection.KC(true);
      dataConnection = null;
    }
    dataConnection = new JMp(this, abgr);
    // Same setter ParseURL uses for the port; 21 is the default here.
    vL(21);
    vn(dof.d);
    pR(true);
    KJ(60);
    currentAction = 0;
    ykt = 0;
    passive = false;
    overwrite = true;
    useAuthSSL = false;
    useProtWhenImplicit = true;
    useEPSV = useEPRT = false;
    connectDataFirst = false;
    autoSelectDataIP = true;
    useRemoteHostAddressForPassive = false;
    loggedIn = false;
    singleLineCommandResponse = false;
    base.c(true);
    ResetSettings();
    KR("");
  }

  public override void KC(bool disposing) {
    if (dataConnection != null) {
      dataConnection.Dispose();
    }
    base.KC(disposing);
  }

  /// <summary>
  /// Blank input returns "" without creating a decoder; otherwise the text goes through a dor
  /// decoder.
  /// </summary>
  private string DecodeUrlPart(string s) {
    if (dqp.KH(s)) return "";

    dor decoder = new dor();
    decoder.c(s);
    decoder.dK();
    return decoder.dX();
  }

/*
Extracts the connection information (protocol, user, password, host, port, 
directory, file and transfer type) from an ftp:// or ftps:// URL.
*/
  private bool ParseURL(string sValue) {
    bool blnImplicit = false;
    bool blnIpV6 = false;
    string sUser = "";
    string sPassword = "";
    string myHost = "";
    int bytePortNumber = 21;
    string sPath = "";
    string sFilename = "";
    string typeCode = "";

    int index;
    int lastindex;
    string hostAndPort;

    try {
      // Trim.
      sValue = sValue.Trim();
      
      // Scheme.
      if (sValue.StartsWith("ftp://", StringComparison.Ordinal)) {
        sValue = dqp.qL(sValue, "ftp://".Length);
      } else if (sValue.StartsWith("ftps://", StringComparison.Ordinal)) {
        sValue = dqp.qL(sValue, "ftps://".Length);
        blnImplicit = true;
        bytePortNumber = 990;
      } else {
        return false;
      }

      // Userinfo.
      if (sValue.Contains("@")) {
        // Text before the first '@' is user info, split on ':' into user and optional password;
        // more than two parts rejects the URL.
        index = sValue.IndexOf("@", StringComparison.Ordinal);
        string userInfo = dqp.s(sValue, 0, index);
        sValue = dqp.qL(sValue, index + 1).Trim();
        string[] userInfoParts = dqp.qK(userInfo, ":");
        if (userInfoParts.Length != 2 && userInfoParts.Length != 1) return false;
        sUser = userInfoParts[0];
        sPassword = userInfoParts.Length > 1 ? userInfoParts[1] : "";
      }

     // Authority.
      index = sValue.IndexOf("/", StringComparison.Ordinal);
      if (index < 0) index = sValue.Length;
      hostAndPort = dqp.s(sValue, 0, index);
      sValue = dqp.qL(sValue, index);

      // Port.
      index = hostAndPort.LastIndexOf(":", StringComparison.Ordinal);
      lastindex = hostAndPort.LastIndexOf("]", StringComparison.Ordinal);

      // A ':' counts as the port separator only after the last ']', so "[::1]" keeps its colons
      // while "host:2121" gives port 2121; a bad number throws and is caught below.
      if (index > 0 && index > lastindex) {
        string portNum = dqp.qL(hostAndPort, index + 1);
        hostAndPort = dqp.s(hostAndPort, 0, index);
        bytePortNumber = int.Parse(portNum);
      }

      // Host.
      hostAndPort = hostAndPort.Trim();
      // A bracketed host is taken as IPv6 and stored without its brackets.
      if (hostAndPort.StartsWith("[", StringComparison.Ordinal) && hostAndPort.EndsWith("]", StringComparison.Ordinal)) {
        myHost = dqp.s(hostAndPort, 1, hostAndPort.Length - 1);
        blnIpV6 = true;
      } else {
        // Host Name or IPV4
        myHost = hostAndPort;
      }

      // Typecode.
      if (sValue.Contains(";")) {
        // Hold on to the last ';' only
        index = sValue.LastIndexOf(";", StringComparison.Ordinal);
        typeCode = dqp.qL(sValue, index + 1).Trim();
        sValue = dqp.s(sValue, 0, index).Trim();
       
        if  (typeCode.StartsWith("type", StringComparison.Ordinal)) {
          typeCode = dqp.qL(typeCode, 4).Trim();
        } else {
          return false;
        }
        if (typeCode.StartsWith("=", StringComparison.Ordinal)) {
          typeCode = dqp.qL(typeCode, 1).Trim();
        } else {
          return false;
        }

        // In case there is some URI extension we are not aware of at this time,
        // chop off the extension.
        index = typeCode.IndexOf("+", StringComparison.Ordinal);
        if (index >= 0) {
          typeCode = dqp.s(typeCode, 0, index);
        }

        typeCode = typeCode.ToLower(CultureInfo.InvariantCulture);
      }

      // Path.
      index = sValue.LastIndexOf("/", StringComparison.Ordinal);
      if (index == 0) {
        sPath = "/";
        sFilename = dqp.qL(sValue, 1);
      } else if (index > 0) {
        sPath = dqp.s(sValue, 0, index);
        sFilename = dqp.qL(sValue, index + 1);
      }
    } catch (Exception) {
      // Any parse failure returns false before a single property has been changed.
      return false;
    }

    // Now that we have all the components in a valid URI, apply the properties.
    pH(blnIpV6);
    pn(blnImplicit);

    // An empty user or password in the URL keeps the value already set.
    if (!dqp.KH(DecodeUrlPart(sUser))) pc(DecodeUrlPart(sUser));
    if (!dqp.KH(DecodeUrlPart(sPassword))) pw(DecodeUrlPart(sPassword));
    // Calls base.KR directly because the KR override would run ParseURL again.
    base.KR(DecodeUrlPart(myHost));
    vL(bytePortNumber);
    // ps throws 143 during a running action and, when KY() is true, changes directory on the
    // server at once through action 16.
    ps(DecodeUrlPart(sPath));
    po(DecodeUrlPart(sFilename));
    
    // Only type "i" has an effect, setting binary mode through pg(2); any other type code leaves
    // the transfer type alone.
    if (typeCode.Equals("i")) {
      pg(2);
    }

    return true;
  }

  public override void KR(string value) {
    // The base stores the value whether or not it parses as a URL.
    base.KR(value);
    this.ParseURL(value);
  }

  // Properties.

/* Specifies whether the command channel falls back to plain text (CCC) after logon. */
  public void l(bool value) {
    useClearChannel = value;
    // Turning this on also sets GracefullyShutDownSSL=true; turning it off does not reset that
    // setting.
    if (value) {
      KX("GracefullyShutDownSSL=true");
    }
  }

  public bool A() {
    return useClearChannel;
  }

/* Specifies whether the data channel is left unprotected (PROT C). */
  public void H(bool value) {
    useClearDataChannel = value;
  }

  public bool Q() {
    return useClearDataChannel;
  }

/* Specifies whether AUTH SSL rather than AUTH TLS is sent. */
  public void v(bool value) {
    useAuthSSL = value;
  }

  public bool g() {
    return useAuthSSL;
  }

/* Specifies whether the client should shut down SSL on the data channel when a transfer is complete. */
  public bool x() {
    return disconnectDIWhenSSLComplete;
  }

  public void r(bool value) {
    disconnectDIWhenSSLComplete = value;
  }

/* Specifies whether or not the client should attempt to resume SSL/TLS sessions on the data channel. */
  public bool v() {
    return reuseSSLSessionInDI;
  }

  public void c(bool value) {
    reuseSSLSessionInDI = value;
  }

/* Specifies whether or not the data channel should use the PI's SSL session. */
  public bool c() {
    return reusePISSLSessionInDI;
  }

  public void w(bool value) {
    reusePISSLSessionInDI = value;
  }

  public void s(string value) {
    // Sets the remote directory through ps, with the same busy check and immediate CWD.
    ps(value);
  }

  public string k() {
    // Returns the directory reported by PWD when KY() is true, otherwise the stored path.
    return dP();
  }

  public void j(int value) {
    // Delegates to pg: 1 for ASCII, 2 for binary.
    pg(value);
  }

  public long M() {
    // Remote file size through dI, 0 on any failure.
    return dI();
  }

  public string s() {
    // Remote file time through dJ, "" on any failure.
    return this.dJ();
  }

  public bool I() {
    // Existence test through dM.
    return this.dM();
  }

  // Methods.

  public override void YL() {
    // Action 24 reinitializes the object; it throws 143 when KY() is true.
    DoAction(24);
  }

  public void U() {
    // Action 1 is the only call, apart from action 0, that DoAction accepts while another action
    // runs; it sends ABOR and waits for the running action to end.
    DoAction(1);
  }

  public void dT() {
    // Action 12 uploads by appending to the remote file with APPE.
    DoAction(12);
  }

  public void g(string fileName) {
    // Stores the name in remoteFile, then action 6 sends DELE.
    po(fileName);
    DoAction(6);
  }

  public void dd() {
    // Action 4 downloads remoteFile with RETR into base.C or into a stream.
    DoAction(4);
  }

  public override void Yu() {
    // Goes through YT to DoAction(0), which interrupts a running action without sending ABOR.
    YT();
  }

  public void @do() {
    // Action 8 lists names through NLST, MLSD or MLST, following useMLSD and useMLST.
    DoAction(8);
  }

  public void dl() {
    // Action 9 lists full lines through LIST, MLSD or MLST.
    DoAction(9);
  }

  public void dA() {
    // Action 3 sends QUIT and disconnects.
    DoAction(3);
  }

  public void dQ() {
    // Action 2 connects, logs on and applies the session options.
    DoAction(2);
  }

  public void t(string directory) {
    // The directory name travels in remoteFile, which MKD reads.
    po(directory);
    DoAction(10);
  }

  public void Q(string directory) {
    // The directory name travels in remoteFile, which RMD reads.
    po(directory);
    DoAction(11);
  }

  public void pM(string newName) {
    // Renames remoteFile to newName with RNFR then RNTO.
    renameTarget = newName;
    DoAction(7);
  }

  public void dg() {
    // Action 13 uploads with STOU; remoteFile may be empty for this action.
    DoAction(13);
  }

  public void db() {
    // Action 5 uploads with STOR.
    DoAction(5);
  }

  public void pp(dCh stream) {
    A(stream);
    // A non-null stream clears base.C, so DoAction opens no local file from an earlier path; null
    // leaves the path as it is.
    if (stream != null) {
      base.C = "";
    }
  }

  public void pl(dCh stream) {
    I(stream);
    if (stream != null) {
      base.C = "";
    }
  }

/* Sends a raw command to the server. */
  public void pH(string command) {
    // A null or empty command makes action 17 read one reply without sending anything.
    commandText = command != null ? command : "";
    DoAction(17);
  }

  public override void KL() {
    // Only when KY() is false; then it connects, reads the banner and handles TLS.
    if (!KY()) {
      Wm(2, "Connecting to FTP server at " + eN() + ":" + du().ToString() + ".");
      PY(true);
      ConnectAndNegotiate();
    }
  }

  protected internal override string KX(doT setting) {
    // Each branch handles one setting name, and some have two aliases. setting.l() true means a
    // query that returns the current value as text; otherwise the value is stored and "" is
    // returned. Names not listed here go to base.KX.
    if (setting.GN("BlockConnectOnPASV") || setting.GN("ConnectDIFirst")) {
      if (setting.l()) {
        return getConnectDataFirst().ToString();
      }
      setConnectDataFirst(setting.c());
    } else if (setting.GN("MultilineBanner")) {
      if (setting.l()) {
        return multilineBanner.ToString();
      }
      multilineBanner = setting.c();
    } else if (setting.GN("FTPProxyType")) {
      if (setting.l()) {
        return proxyType.ToString();
      }
      proxyType = setting.w();
    } else if (setting.GN("FTPProxyUser")) {
      if (setting.l()) {
        return proxyUser;
      }
      proxyUser = setting.r();
    } else if (setting.GN("FTPProxyPassword")) {
      if (setting.l()) {
        return proxyPassword;
      }
      proxyPassword = setting.r();
    } else if (setting.GN("PortRange")) {
      if (setting.l()) {
        // Port range settings are held by the data connection, not this class.
        return dataConnection.g() ?? "";
      }
      dataConnection.n(setting.r());
    } else if (setting.GN("PortRangeLastPort")) {
      if (setting.l()) {
        return dataConnection.x().ToString();
      }
      dataConnection.w(setting.w());
    } else if (setting.GN("UseRemoteHostAddressForPassive")) {
      if (setting.l()) {
        return useRemoteHostAddressForPassive.ToString();
      }
      useRemoteHostAddressForPassive = setting.c();
    } else if (setting.GN("ActiveModePORTAddress")) {
      if (setting.l()) {
        return activeModePortAddress ?? "";
      }
      activeModePortAddress = setting.v();
    } else if (setting.GN("MaxDirEntries")) {
      if (setting.l()) {
        return maxDirEntries.ToString();
      }
      maxDirEntries = setting.w();
    } else if (setting.GN("UseClearChannel") || setting.GN("UseClearCommandChannel")) {
      if (setting.l()) {
        return A().ToString();
      }
      l(setting.c());
    } else if (setting.GN("UseClearDataChannel")) {
      if (setting.l()) {
        return Q().ToString();
      }
      H(setting.c());
    } else if (setting.GN("IgnorableErrors")) {
      if (setting.l()) {
        // Stored as a comma-separated list of reply codes and cleared after each action.
        return dqp.qu(ignorableErrors, ",");
      }
      ignorableErrors = dqp.qK(setting.v(), ",");
    } else if (setting.GN("IgnoreDISSLHandshakeErrors")) {
      // A query always answers False and a set stores nothing.
      if (setting.l()) {
        return false.ToString();
      }
    } else if (setting.GN("StopSSLBeforeDisconnecting")) {
      if (setting.l()) {
        return stopSSLBeforeDisconnecting.ToString();
      }
      stopSSLBeforeDisconnecting = setting.c();
    } else if (setting.GN("")) {
      if (setting.l()) {
        return g().ToString();
      }
      v(setting.c());
    } else if (setting.GN("DisconnectDIWhenSSLComplete")) {
      if (setting.l()) {
        return x().ToString();
      }
      r(setting.c());
    } else if (setting.GN("ReuseSSLSessionInDI")) {
      if (setting.l()) {
        return v().ToString();
      }
      c(setting.c());
    } else if (setting.GN("ReusePISSLSessionInDI")) {
      if (setting.l()) {
        return c().ToString();
      }
      w(setting.c());
    } else if (setting.GN("UseProtWhenImplicit")) {
      if (setting.l()) {
        return useProtWhenImplicit.ToString();
      }
      useProtWhenImplicit = setting.c();
    } else if (setting.GN("UseEPSV")) {
      if (setting.l()) {
        return useEPSV.ToString();
      }
      useEPSV = setting.c();
    } else if (setting.GN("UseEPRT")) {
      if (setting.l()) {
        return useEPRT.ToString();
      }
      useEPRT = setting.c();
    } else if (setting.GN("SingleLineCommandResponse")) {
      if (setting.l()) {
        return singleLineCommandResponse.ToString();
      }
      singleLineCommandResponse = setting.c();
    } else if (setting.GN("DirEntryFormat")) {
      if (setting.l()) {
        return dirEntryFormat != null ? dirEntryFormat.c() : "";
      }
      // Each set creates a new JMh from the text; U uses it only when no DirEntryPattern regex is
      // set.
      dirEntryFormat = new JMh(setting.v());
    } else if (setting.GN("DirEntryPattern")) {
      if (setting.l()) {
        return dk();
      }
      // pu parses the group numbers and regex at once, so a badly formed pattern throws here.
      pu(setting.v());
    } else if (setting.GN("IgnoreEntries")) {
      if (setting.l()) {
        return dqp.qu(ignoreEntries, ",");
      }
      // Split on commas with dqp.t; U compares each part with the start of every listing line.
      ignoreEntries = dqp.t(setting.v(), ",", true, false);
    } else if (setting.GN("CheckTotalEntry")) {
      if (setting.l()) return checkTotalEntry ? "True" : "False";
      checkTotalEntry = setting.c();
    } else if (setting.GN("SynchronizeDIEvents")) {
      if (setting.l()) {
        return synchronizeDIEvents.ToString();
      }
      synchronizeDIEvents = setting.c();
    } else if (setting.GN("CalculatePercentDone")) {
      if (setting.l()) {
        return dh().ToString();
      }
      pv(setting.c());
    } else if (setting.GN("PreserveFileTime")) {
      if (setting.l()) {
        return dW().ToString();
      }
      pf(setting.c());
    } else if (setting.GN("FileTimeFormat")) {
      if (setting.l()) {
        return fileTimeFormat;
      }
      fileTimeFormat = setting.v();
    } else if (setting.GN("UseModeZ")) {
      if (setting.l()) {
        return oT().ToString();
      }
      pa(setting.c());
    } else if (setting.GN("ModeZCompressionLevel")) {
      if (setting.l()) {
        return od().ToString();
      }
      // pi also sends OPTS MODE Z LEVEL right away when KY() is true.
      pi(setting.w());
    } else if (setting.GN("DILinger")) {
      if (setting.l()) {
        return dataConnection.db().ToString();
      }
      dataConnection.vz(setting.c());
    } else if (setting.GN("DILingerTime")) {
      if (setting.l()) {
        return dataConnection.de().ToString();
      }
      dataConnection.Hc(setting.w());
    } else if (setting.GN("DIMaxLineLength")) {
      if (setting.l()) {
        return dataConnection.dY().ToString();
      }
      dataConnection.vf(setting.w());
    } else if (setting.GN("RealTimeUpload")) {
      if (setting.l()) {
        return dataConnection.H().ToString();
      }
      dataConnection.E(setting.c());
    } else if (setting.GN("RealTimeUploadAgeLimit")) {
      if (setting.l()) {
        return dataConnection.U().ToString();
      }
      dataConnection.t(setting.w());
    } else if (setting.GN("MaxTransferRate")) {
      if (setting.l()) {
        return dataConnection.@do().ToString();
      }
      // Rate limiting is applied by the data connection.
      dataConnection.Hj(setting.s());
    } else if (setting.GN("AppendToLocalFile")) {
      if (setting.l()) return appendToLocalFile ? "True" : "False";
      appendToLocalFile = setting.c();
    } else if (setting.GN("UseMLSD")) {
      if (setting.l()) return useMLSD ? "True" : "False";
      useMLSD = setting.c();
    } else if (setting.GN("UseMLST")) {
      if (setting.l()) return useMLST ? "True" : "False";
      useMLST = setting.c();
    } else if (setting.GN("ActiveModeIP")) {
      if (setting.l()) {
        return activeModeIP ?? "";
      }
      activeModeIP = setting.v();
    } else if (setting.GN("DILocalPort")) {
      if (setting.l()) {
        return dataLocalPort.ToString();
      }
      dataLocalPort = setting.w();
    } else if (setting.GN("VirtualHostName")) {
      if (setting.l()) {
        return virtualHostName;
      }
      virtualHostName = setting.v();
    } else if (setting.GN("AutoSelectDataIP")) {
      if (setting.l()) return autoSelectDataIP ? "True" : "False";
      autoSelectDataIP = setting.c();
    } else if (setting.GN("RawDirListData") && setting.l()) {
      return dqp.Cs(ymb);
    } else if (setting.GN("ApplyFileMaskLocally")) {
      if (setting.l()) return applyFileMaskLocally ? "True" : "False";
      applyFileMaskLocally = setting.c();
    } else {
      return base.KX(setting);
    }
    return "";
  }

  public override void KN(string value) {
    // A non-empty local path clears yvg, so an upload reads that file instead of an earlier
    // stream.
    base.KN(value);
    if (base.C.Length != 0) {
      yvg = null;
    }
  }

  public bool dh() {
    return calculatePercentDone;
  }

  public void pv(bool value) {
    calculatePercentDone = value;
  }

/* Configures the client to attempt to set the modification time of the transferred file. */
  public bool dW() {
    return preserveFileTime;
  }

  public void pf(bool value) {
    preserveFileTime = value;
  }

  private bool getConnectDataFirst() {
    return connectDataFirst;
  }

  private void setConnectDataFirst(bool value) {
    connectDataFirst = value;
  }

  public override void KJ(int value) {
    // The timeout also reaches the data connection under the abgr lock; the null check covers
    // calls made before Initialize has created it.
    lock (abgr) {
      if (dataConnection != null) {
        dataConnection.KJ(value);
      }
      base.KJ(value);
    }
  }

  public override void Kz(int value) {
    // No null check, so this needs Initialize to have created the data connection.
    lock (abgr) {
      base.Kz(value);
      dataConnection.Kz(value);
    }
  }

  public override void Pu(int value) {
    lock (abgr) {
      base.Pu(value);
      dataConnection.Pu(value);
    }
  }

/* Resets the connection and transfer settings to their defaults. */
  private void ResetSettings() {
    // Leaves passive, overwrite, the EPSV and EPRT flags and the other options set in Initialize
    // unchanged.
    remoteFile = "";
    remotePath = "";
    base.C = "";
    account = "";
    password = "";
    user = "";
    calculatePercentDone = true;
    preserveFileTime = false;
    useClearChannel = false;
    useClearDataChannel = false;
    stopSSLBeforeDisconnecting = false;
    disconnectDIWhenSSLComplete = false;
    reuseSSLSessionInDI = true;
    reusePISSLSessionInDI = true;
    commandText = "";
    startByte = "0";
    ignoreEntries = new string[0];
    ignorableErrors = new string[0];
    multilineBanner = false;
    proxyUser = "";
    proxyPassword = "";
    proxyType = 0;
    renameTarget = "";
    responseRead = false;
    appendToLocalFile = false;
    activeModePortAddress = "";
    maxDirEntries = -1;
    fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
    activeModeIP = "";
    dirEntryFormat = null;
    dirEntryRegex = null;
    dirEntryPattern = "";
    sizeGroup = -1;
    timeGroup = -1;
    nameGroup = -1;
    dirGroup = -1;
    dirGroupValue = "";
    // The listing patterns are built again, replacing the objects held until now.
    unixListRegex = new dqo(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)", 5);
    dosListRegex = new dqo(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)", 5);
    vmsListRegex = new dqo(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)", 5);
    synchronizeDIEvents = true;
    dirEntries = new dqi();
    useModeZ = false;
    modeZCompressionLevel = 7;
    useMLSD = false;
    useMLST = false;
    checkTotalEntry = true;
    responseLines = "";
    virtualHostName = "";
    dataLocalPort = 0;
    applyFileMaskLocally = false;
  }

/* Specifies whether an existing local file may be overwritten by a download. */
  public void pX(bool value) {
    overwrite = value;
  }

  public bool dc() {
    return overwrite;
  }

/* Custom pattern for directory entries: "name,size,time,dir=value|regex". */
  public string dk() {
    return dirEntryPattern;
  }

  public void pu(string pattern) {
    // Null or empty drops the custom regex; the old group numbers stay but are unused while the
    // regex is null.
    if (pattern == null || pattern.Length == 0) {
      dirEntryRegex = null;
    } else {
      // Example "3,1,2,4=<DIR>|regex": name is group 3, size group 1, time group 2, and an entry
      // is a directory when group 4 equals "<DIR>".
      int bar = pattern.IndexOf("|", StringComparison.Ordinal);
      string[] groups = dqp.I(dqp.s(pattern, 0, bar), ",", true);
      nameGroup = int.Parse(groups[0]);
      sizeGroup = int.Parse(groups[1]);
      timeGroup = int.Parse(groups[2]);
      string[] dirSpec = dqp.I(groups[3], "=", true);
      dirGroup = int.Parse(dirSpec[0]);
      dirGroupValue = "";
      // A directory part without "=" leaves dirGroupValue "", so a directory match needs that
      // group to be empty.
      if (dirSpec.Length > 1) {
        dirGroupValue = dirSpec[1];
      }
      dirEntryRegex = new dqo(dqp.qL(pattern, bar + 1), 5);
    }
    dirEntryPattern = pattern;
  }

/* Returns true if the remote file exists. */
  public bool dM() {
    // Logs on first when KY() is false.
    if (!KY()) {
      dQ();
    }
    int savedMaxDirEntries = maxDirEntries;
    // Lifts the entry limit so that a maxDirEntries of 0 cannot hide a file that exists.
    maxDirEntries = -1;
    try {
      YJ();
      // Runs a name listing of remoteFile; any returned entry counts as existing, and a failed
      // listing counts as missing.
      this.@do();
      return dirEntries.Count > 0;
    } catch (Exception) {
    } finally {
      // Clears the pending error and the listing so the check leaves no trace, then restores the
      // caller's limit.
      PJ(null);
      dirEntries.Clear();
      maxDirEntries = savedMaxDirEntries;
    }
    return false;
  }

  private void SendCommand(string command) {
    SendCommand(command, null, false, true);
  }

  private void SendCommand(string command, string argument) {
    SendCommand(command, argument, false, true);
  }

  private void SendCommand(string command, string argument, bool acceptPreliminary) {
    SendCommand(command, argument, acceptPreliminary, true);
  }

  private void SendCommand(string command, string argument, bool acceptPreliminary, bool readResponse) {
    string line = command;
    // A null or empty argument sends the bare command; otherwise one space separates command and
    // argument.
    if (argument != null && argument.Length > 0) {
      line = line + " " + argument;
    }
    string logged = line;
    // When bP() is true, the logged PASS line hides the password; the line actually sent is
    // unchanged.
    if (bP() && command.Equals("PASS")) {
      logged = command + " ******";
    }
    Wm(0, logged);
    // Cleared before sending, so a caller that skips reading leaves DoAction to read the reply at
    // its end.
    responseRead = false;
    // Every command line ends with CRLF.
    E(line + "\r\n");
    if (readResponse) {
      ReadResponse(acceptPreliminary);
    }
  }

  protected internal override string Lq(byte[] data, int offset, int count) {
    return abgn.H(data, offset, count);
  }

  private void ReadResponse(bool acceptPreliminary) {
    this.ReadResponse(acceptPreliminary, true);
  }

/* Reads a complete (possibly multi-line) reply from the server. */
  private void ReadResponse(bool acceptPreliminary, bool throwOnError) {
    // replyCode[0] is 0 outside a multi-line reply; inside one it holds the three digits plus a
    // space that must close the reply.
    char[] replyCode = new char[5];
    bool done = false;
    dqJ error = null;
    while (!done) {
      // Blank lines are read past.
      do {
        Kz();
        Wm(1, yvf);
      } while (yvf.Length == 0);
      if (replyCode[0] == 0) {
        // A line such as "230-Welcome" opens a multi-line reply: its code is saved, responseLines
        // starts empty, and v is not called yet.
        if (yvf.Length > 3 && yvf[3] == '-') {
          replyCode[0] = yvf[0];
          replyCode[1] = yvf[1];
          replyCode[2] = yvf[2];
          replyCode[3] = ' ';
          replyCode[4] = '\0';
          responseLines = "";
          continue;
        }
      } else {
        // Until a line gives the same three digits followed by a space, or stops after them, each
        // line goes to responseLines; "230-more" inside "230-...230 Done" therefore continues.
        if (yvf.Length < 3 || !(replyCode[0] == yvf[0] && replyCode[1] == yvf[1] && replyCode[2] == yvf[2]) || yvf.Length > 3 && yvf[3] != 0 && replyCode[3] != yvf[3]) {
          responseLines = responseLines + yvf + "\r\n";
          continue;
        }
        // The closing line ends the multi-line state before v checks it.
        replyCode[0] = '\0';
      }
      try {
        // v returns false only for a 1xx reply that is not accepted, and then the loop reads the
        // next reply.
        done = v(acceptPreliminary, throwOnError);
      } catch (dqJ ex) {
        // An error ends the loop, but it is thrown only after responseRead is set and only when
        // throwOnError is true.
        error = ex;
        done = true;
      }
    }
    responseRead = true;
    if (throwOnError && error != null) {
      throw error;
    }
  }

/* Checks the last server reply; returns true when it completes the command. */
  public bool v(bool acceptPreliminary, bool throwOnError) {
    // The first digit of the reply decides: 1 is preliminary, 2 and 3 complete the command, 4 and
    // 5 are errors, anything else is unexpected.
    switch (yvf[0]) {
    case '1':
      // A 1xx reply is passed on to the data connection with p().
      dataConnection.p();
      if (acceptPreliminary) {
        return true;
      }
      break;
    case '2':
    case '3':
      return true;
    case '4':
    case '5':
      // On 4xx or 5xx the data connection is drained, closed with D(false, false), and its mode
      // reset when its own KY() is false.
      while (dataConnection.dJ()) {
        dataConnection.YJ();
      }
      ((JVf) dataConnection).D(false, false);
      if (!dataConnection.KY()) dataConnection.U(0);
      string code = dqp.s(yvf, 0, 3);
      // A code in ignorableErrors turns off throwing for this reply only; the reply still
      // completes the command.
      if (dqp.qB(ignorableErrors, code)) {
        throwOnError = false;
      }
      if (throwOnError) {
        throw new dqJ(141, "FTP protocol error: " + yvf);
      }
      return true;
    default:
      if (throwOnError) {
        throw new dqJ(141, "Unexpected server response: " + yvf);
      }
      return true;
    }
    return false;
  }

  public void pc(string value) {
    // Null becomes "", so Login tests only the length.
    user = value != null ? value : "";
  }

  public string dR() {
    return user;
  }

  public void pw(string value) {
    password = value != null ? value : "";
  }

  public string df() {
    return password;
  }

  public void pK(string value) {
    account = value != null ? value : "";
  }

  public string dY() {
    return account;
  }

/* Changes the current working directory on the server. */
  public void ps(string value) {
    // The busy check comes first, so during an action the old path stays in place.
    if (currentAction != 0) {
      throw new dqJ(143, "Busy performing current action.");
    }
    if (value == null) value = "";

    remotePath = value;
    // When KY() is false the path is only stored, and action 2 changes to it after logon.
    if (KY()) {
      DoAction(16);
    }
  }

/* Returns the current working directory, asking the server (PWD) when connected. */
  public string dP() {
    if (KY()) {
      // The path is asked for anew from the server on every call while KY() is true.
      remotePath = "";
      SendCommand("PWD");
      int start = 0;
      // Takes the text between the first two quotes: '257 "/home" is current' gives "/home". With
      // no quote, both indexes run to the end of the line and the result is empty.
      while (start < yvf.Length) {
        if (yvf[start++] == '"') {
          break;
        }
      }
      int end = start;
      for (; end < yvf.Length; end++) {
        if (yvf[end] == '"') {
          break;
        }
      }
      remotePath = dqp.s(yvf, start, end);
    }
    return remotePath;
  }

  public void po(string value) {
    remoteFile = value != null ? value : "";
  }

  public string de() {
    return remoteFile;
  }

  private string FormatFileTime(string value) {
    // Expects YYYYMMDDHHMMSS with an optional fraction after '.'.
    int milliseconds = 0;
    int dot = value.IndexOf('.');
    if (dot > 0) {
      string fraction = dqp.qL(value, dot + 1);
      try {
        // The fraction is padded or cut to three digits, so ".5" is 500 ms and ".12345" is 123 ms;
        // a fraction that will not parse leaves 0.
        milliseconds = (int) dqp.qA(fraction.PadRight(3, '0').Substring(0, 3));
      } catch (Exception) {
      }
      value = dqp.s(value, 0, dot);
    }
    DateTime time = new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)), int.Parse(value.Substring(8, 2)), int.Parse(value.Substring(10, 2)), int.Parse(value.Substring(12)), milliseconds);
    // The DateTime is of unspecified kind, so ToLocalTime treats the reply as UTC before JeV.Q
    // formats it with fileTimeFormat.
    return JeV.Q(time.ToLocalTime(), fileTimeFormat);
  }

/* Modification time of the remote file, or an empty string on failure. */
  public string dJ() {
    try {
      return this.ds();
    } catch (Exception) {
      return "";
    }
  }

  public string ds() {
    // Action 19 sends MDTM; the text after the three-digit code and its separator is the time.
    DoAction(19);
    string value = dqp.qL(yvf, 4);
    if (fileTimeFormat != null && fileTimeFormat.Length > 0) {
      return FormatFileTime(value);
    } else return value;
  }

/* Size of the remote file, or 0 on failure. */
  public long dI() {
    try {
      return dN();
    } catch (Exception) {
      return 0L;
    }
  }

  public long dN() {
    // Action 18 sends SIZE; text after the code that is not a number throws FormatException, which
    // dI turns into 0.
    DoAction(18);
    return long.Parse(dqp.qL(yvf, 4));
  }

  public void pj(bool value) {
    passive = value;
  }

  public bool dU() {
    return passive;
  }

/* Sets the transfer type: 1 for ASCII, 2 for binary. */
  public void pg(int mode) {
    // When KY() is true, 1 or 2 sends TYPE at once; other values, or KY() false, are only stored
    // and take effect at the next logon.
    if (KY()) {
      if (mode == 1) {
        DoAction(14);
      } else if (mode == 2) {
        DoAction(15);
      }
    }
    // Also set by actions 14 and 15 after their TYPE command succeeds.
    ykt = mode;
  }

  public int dz() {
    return ykt;
  }

  public void pa(bool value) {
    // MODE Z or MODE S is sent when KY() is true; otherwise the flag is applied at logon.
    if (KY()) {
      DoAction(value ? 20 : 21);
    }
    useModeZ = value;
  }

  public bool oT() {
    return useModeZ;
  }

  public void pi(int level) {
    // The level is stored first, then sent with OPTS MODE Z LEVEL when KY() is true.
    modeZCompressionLevel = level;
    if (KY()) {
      DoAction(22);
    }
  }

  public int od() {
    return modeZCompressionLevel;
  }

/* Specifies the starting position in the file of the current file transfer. */
  public string oo() {
    return startByte;
  }

  public void pY(string value) {
    startByte = (value != null && value.Length != 0) ? value : "0";
  }

  private void SetDataChannelLogFile(int port, string address, bool extended) {
    // Runs only when ((Jel) this).c() is non-empty; the data connection gets that name with
    // "_port_" and dqG.M() inserted before its last extension.
    if (((Jel) this).c().Length > 0) {
      if (!dqp.KH(address)) {
        if (extended) {
          // An EPRT argument "|1|addr|50000|" splits, with empty fields kept, so that fields[3] is
          // "50000".
          string[] fields = dqp.t(address, "|", true, true);
          if (fields.Length < 4) return;
          try {
            port = int.Parse(fields[3]);
          } catch (FormatException) {
            return;
          }
        } else {
          // A PORT argument "h1,h2,h3,h4,195,80" gives port 195*256+80 = 50000; a bad or missing
          // field returns without naming anything.
          string[] fields = dqp.I(address, ",", true);
          if (fields.Length < 6) return;
          try {
            for (int n = 0; n < 2; n++) {
              port *= 256;
              port += int.Parse(fields[4 + n]);
            }
          } catch (FormatException) {
            return;
          }
        }
      }
      // With no '.' after the first character, the suffix is appended to the end of the name.
      int dot = ((Jel) this).c().LastIndexOf(".", StringComparison.Ordinal);
      if (dot > 0) {
        ((Jel) dataConnection).Q(dqp.s(((Jel) this).c(), 0, dot) + "_" + port.ToString() + "_" + dqG.M().ToString() + dqp.qL(((Jel) this).c(), dot));
      } else {
        ((Jel) dataConnection).Q(((Jel) this).c() + "_" + port.ToString() + "_" + dqG.M().ToString());
      }
    }
  }

/* Prepares the data channel and negotiates it with the server (PASV/EPSV or PORT/EPRT). */
  private void OpenDataConnection() {
    // Clears any override left from an earlier transfer before this one is set up.
    dataConnection.vm("");
    ((JVf) dataConnection).D(false, false);
    // Waits, calling YJ and Kh(20), until the data connection reports dX() true.
    while (!dataConnection.dX()) {
      YJ();
      dataConnection.Kh(20);
    }
    dataConnection.Sz();
    // bN() of 3 or useClearDataChannel selects pW(3) and copies no TLS settings; otherwise the
    // control connection's TLS options and certificates are copied to the data connection.
    if (bN() == 3 || useClearDataChannel) {
      dataConnection.pW(3);
    } else {
      dataConnection.pW(2);
      dataConnection.vc(eY());
      dataConnection.pQ(eS());
      dataConnection.vH(ee());
      dataConnection.vj(eq());
      dataConnection.pE(eb());
      dataConnection.vv(eP());
      dataConnection.pz(em());
      dataConnection.pm(this);
      dataConnection.KX("SSLSecurityFlags=" + KX("SSLSecurityFlags"));
      dataConnection.KX("SSLAlgorithmList=" + KX("SSLAlgorithmList"));
      dataConnection.t(Pq());
      dataConnection.O(PV());
      dataConnection.Q(bf());
      dataConnection.pc(bh());
      dataConnection.pp(bW());
      dataConnection.H(PY());
      dataConnection.pI(bb());
      dataConnection.pA(be());
    }
    dataConnection.pK(true);
    dataConnection.j(Pb());
    bool extendedPassive = useEPSV;
    bool extendedPort = useEPRT;
    // When bS() is true, EPSV and EPRT are used whatever useEPSV and useEPRT say.
    if (bS()) {
      extendedPassive = extendedPort = true;
      dataConnection.pH(true);
    }
    if (!dqp.KH(yvu)) {
      dataConnection.bd(PX());
    }
    // Mode Z and its level pass to the data connection before it connects or listens.
    dataConnection.r(useModeZ, modeZCompressionLevel);
    dataConnection.bq(dataLocalPort);
    dataConnection.KJ(((Jel) this).k());
    try {
      if (passive) {
        if (extendedPassive) {
          SendCommand("EPSV");
        } else {
          SendCommand("PASV");
        }
        // Only a 22x reply, such as 227 or 229, gives a usable address; any other reply raises an
        // Error event and nothing connects.
        if (yvf[0] == '2' && yvf[1] == '2') {
          // Each data connection gets its own clone of ywa; a failed clone is ignored.
          if (ywa == null) {
            dataConnection.vY(null);
          } else {
            try {
              dataConnection.vY((Jxk) ywa.Clone());
            } catch (Exception) {
            }
          }
          int start = yvf.IndexOf("(", StringComparison.Ordinal) + 1;
          int end = yvf.IndexOf(")", start, StringComparison.Ordinal);
          // For PASV the numbers are cut out of the parentheses, or from after the reply code when
          // there are none, and trimmed to the first and last digit.
          if (!extendedPassive) {
            if (start == 0) {
              start = 4;
            }
            if (end == -1) {
              end = yvf.Length;
            }
            while (start < yvf.Length && !char.IsDigit(yvf[start])) {
              start++;
            }
            while (end > start && !char.IsDigit(yvf[end - 1])) {
              end--;
            }
          }
          string reply = dqp.s(yvf, start, end);
          int port = 0;
          string host = "";
          if (extendedPassive) {
            // "(|||50000|)" splits into five fields; fields[1] is empty, so the control host eN()
            // is used and the port is 50000.
            string[] fields = dqp.t(reply, "|", true, true);
            if (fields.Length < 4) {
              throw new dqJ(141, "FTP protocol error: invalid server response to EPSV command.");
            }
            if (fields[1].Length > 0) {
              host = fields[2];
            } else {
              host = eN();
            }
            try {
              port = int.Parse(fields[3]);
            } catch (FormatException ex) {
              throw new dqJ(141, "FTP protocol error: cannot parse port (" + dqJ.l(ex) + ").");
            }
          } else {
            string[] fields = dqp.I(reply, ",", true);
            if (fields.Length < 6) {
              throw new dqJ(141, "FTP protocol error: invalid server response to PASV command.");
            }
            try {
              // Fields 4 and 5 are the high and low bytes of the port: 195,80 gives 50000.
              for (int n = 0; n < 2; n++) {
                port *= 256;
                port += int.Parse(fields[4 + n]);
              }
            } catch (FormatException ex) {
              throw new dqJ(141, "FTP protocol error: cannot parse port (" + dqJ.l(ex) + ").");
            }
            // With autoSelectDataIP, a private address in the reply is swapped for the control
            // host; otherwise useRemoteHostAddressForPassive picks between the control host and
            // the address as given.
            if (autoSelectDataIP) {
              host = SelectPassiveAddress(eN(), dqp.A(".", fields, 0, 4));
            } else if (useRemoteHostAddressForPassive) {
              host = eN();
            } else {
              host = dqp.A(".", fields, 0, 4);
            }
          }
          // Only when dataConnection.bz() and reusePISSLSessionInDI are true: if the host equals
          // ez() but the control host does not, vm gets the control host.
          if (dataConnection.bz() && c()) {
            if (host.Equals(ez()) && !eN().Equals(ez())) dataConnection.vm(eN());
          }
          dataConnection.KR(host);
          dataConnection.vL(port);
          SetDataChannelLogFile(port, null, false);
          try {
            // If connecting from the configured local address fails, an Error event is raised and
            // one retry follows with bd("").
            dataConnection.c();
          } catch (dqJ connectError) {
            WX(connectError.l(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
            dataConnection.bd("");
            dataConnection.c();
          }
          // With ConnectDIFirst, blocks until the data connection reports KY() before the transfer
          // command is sent.
          if (connectDataFirst) {
            while (!dataConnection.KY()) {
              YJ();
            }
          }
        } else {
          WX(141, "Unexpected server reply.");
        }
      } else {
        // Active mode: the data connection listens, and its port is announced with PORT or EPRT.
        dataConnection.PX(true);
        string portArgument = activeModePortAddress;
        // ActiveModePORTAddress, when set, is sent exactly as given; otherwise the argument is
        // built from the listening port and ActiveModeIP or the local address.
        if (portArgument == null || portArgument.Length == 0) {
          int localPort = dataConnection.PJ();
          string localAddress = dqp.KH(activeModeIP) ? dataConnection.PX() : activeModeIP;
          if (extendedPort) {
            int family = 1;
            if (bS()) {
              family = 2;
              // For family 2 any "%scope" suffix is removed from the address before it goes into
              // the EPRT argument.
              int scope = localAddress.IndexOf("%", StringComparison.Ordinal);
              if (scope > -1) {
                localAddress = dqp.s(localAddress, 0, scope);
              }
            }
            portArgument = "|" + family.ToString() + "|" + localAddress + "|" + localPort.ToString() + "|";
          } else {
            string[] octets = dqp.I(localAddress, ".", true);
            // Port 50000 is written as 195,80, because 50000 / 256 = 195 and 50000 % 256 = 80.
            portArgument = dqp.qC(",", octets) + "," + (localPort / 256).ToString() + "," + (localPort % 256).ToString();
          }
        }
        SetDataChannelLogFile(0, portArgument, extendedPort);
        if (extendedPort) {
          SendCommand("EPRT", portArgument);
        } else {
          SendCommand("PORT", portArgument);
        }
      }
    } catch (Exception ex) {
      // Any failure resets the data connection mode with U(0) and is rethrown wrapped in dqJ.
      dataConnection.U(0);
      throw new dqJ(ex);
    }
  }

  internal override void Kh(int timeout) {
    try {
      base.Kh(timeout);
    } finally {
      // Runs even when the base Kh throws: on the ydn thread, if eventDispatcher.x() is false, s()
      // is called.
      if (object.ReferenceEquals(dqd.A(), ydn) && !eventDispatcher.x()) {
        eventDispatcher.s();
      }
    }
  }

  private void WaitForEventDispatch() {
    // Blocks a non-ydn thread until eventDispatcher.x() returns true, calling dqd.g on abgr before
    // and after and waiting in 20 ms steps.
    lock (abgr) {
      dqd.g(abgr);
      while (!eventDispatcher.x()) {
        dqd.ba(abgr, 20);
      }
      dqd.g(abgr);
    }
  }

/* Uses the control connection's host when the passive reply names a private address. */
  private string SelectPassiveAddress(string serverHost, string passiveAddress) {
    // Matching hosts skip the octet parse.
    if (serverHost.Equals(passiveAddress)) {
      return serverHost;
    }
    string[] octets = dqp.I(passiveAddress, ".", true);
    int first = dqp.qD(octets[0]);
    int second = dqp.qD(octets[1]);
    // Private ranges are 10.x, 172.16 to 172.31 and 192.168; a reply starting 172,20 gives the
    // control host, and one starting 172,40 keeps its own address.
    bool isPrivate = first == 10
      || (first == 172 && second > 15 && second < 32)
      || (first == 192 && second == 168);
    if (isPrivate) {
      return serverHost;
    } else {
      return passiveAddress;
    }
  }

  internal override void Kf() {
    yxv = 3;
  }

/* Connects, reads the banner and negotiates TLS as the SSL start mode requires. */
  private void ConnectAndNegotiate() {
    PT();
    bool bannerRead = false;
    bool hostSent = false;
    // Mode 2, or mode 0 on port 21, reads the banner and sends AUTH first; mode 1, or mode 0 on
    // another port, calls ef() before reading the banner; any other mode uses plain text.
    int sslStartMode = bN();
    if (sslStartMode == 2 || (sslStartMode == 0 && du() == 21)) {
      ReadResponse(false);
      bannerRead = true;
      SendCommand("AUTH", useAuthSSL ? "SSL" : "TLS");
      ef();
      // With AUTH TLS, logon and PBSZ/PROT happen here and loggedIn becomes true, so action 2 does
      // not log on again; with AUTH SSL, logon is left to action 2.
      if (!useAuthSSL) {
        if (!dqp.KH(virtualHostName)) {
          SendCommand("HOST", virtualHostName);
          hostSent = true;
        }
        Login();
        if (!useClearDataChannel) {
          SendCommand("PBSZ 0");
          SendCommand("PROT P");
        }
      }
    } else if (sslStartMode == 1 || sslStartMode == 0) {
      ef();
    }
    // Reads the banner exactly once in every path.
    if (!bannerRead) {
      ReadResponse(false);
    }
    // HOST is sent at most once, after the banner.
    if (!hostSent && !dqp.KH(virtualHostName)) {
      SendCommand("HOST", virtualHostName);
    }
  }

/* Logs on with USER/PASS/ACCT, including the FTP proxy logon. */
  private void Login() {
    if (user.Length > 0) {
      // The USER reply is read by hand, so that proxy banners and unnumbered banner lines can be
      // told apart.
      SendCommand("USER", user, false, false);
      bool waiting;
      do {
        Kz();
        bV(false);
        Wm(1, yvf);
        // Blank lines are always read past; with MultilineBanner set, lines that do not start with
        // a digit are too.
        waiting = yvf.Length == 0 || multilineBanner && !char.IsDigit(yvf[0]);
      } while (waiting);
      // A "220-" reply to USER comes from a proxy: USER is sent again with proxyUser or, if empty,
      // the part of user before '@', so "name@host" gives "name".
      if (yvf.StartsWith("220-", StringComparison.Ordinal)) {
        string loginName = proxyUser;
        if (loginName.Length == 0) {
          int at = user.IndexOf("@", StringComparison.Ordinal);
          if (at > -1) {
            loginName = dqp.s(user, 0, at);
          } else {
            loginName = user;
          }
        }
        SendCommand("USER", loginName, false, true);
      } else if (yvf[3] == '-') {
        ReadResponse(false);
      } else {
        // A single-line reply counts as read and is checked by v, which throws on 4xx or 5xx.
        responseRead = true;
        v(true, true);
      }
    }
    // PASS goes when a password is set or the server answered 331, so an empty password is still
    // sent when the server asks for one.
    if (password.Length > 0 || yvf.StartsWith("331", StringComparison.Ordinal)) {
      SendCommand("PASS", password);
    }
    // Proxy type 1 logs on to the proxy after the target server, with proxyUser and, if set,
    // proxyPassword.
    if (proxyType == 1 && proxyUser.Length > 0) {
      SendCommand("USER", proxyUser, false, true);
      if (proxyPassword.Length > 0) {
        SendCommand("PASS", proxyPassword);
      }
    }
    if (account.Length > 0) {
      SendCommand("ACCT", account);
    }
    // Tells action 2 that logon has already happened in this connection.
    loggedIn = true;
  }

  public override void PT(bool connect) {
    // True connects as KL does; false disconnects the base and closes the data connection with
    // D(false, false).
    if (connect) {
      if (!KY()) {
        Wm(2, "Connecting to FTP server at " + eN() + ":" + du().ToString() + ".");
        PY(true);
        ConnectAndNegotiate();
      }
    } else {
      base.PT(connect);
      ((JVf) dataConnection).D(false, false);
    }
  }

  internal override void YT() {
    // Action 0 interrupts a running action without ABOR; with no action running, it does nothing.
    DoAction(0);
  }

  public bool ob() {
    return currentAction == 0;
  }

/* Performs a protocol action; only one action may run at a time. */
  private void DoAction(int action) {
    dCh uploadStream, downloadStream;
    dqB localFile;
    bool closeStreams;
    long startPosition;
    dqJ error;
    lock (abgr) {
      // While busy, only 1 (abort) and 0 (interrupt) are accepted; any other action throws 143.
      if (currentAction != 0) {
        if (action != 1 && action != 0) {
          throw new dqJ(143, "Busy performing current action.");
        }
        bool waitForIdle = action == 1;
        bool abortSent = false;
        // Abort sends the interrupt bytes and then ABOR without reading its reply; if that fails,
        // an Error event is raised and the abort falls back to a plain interrupt.
        if (action == 1) {
          try {
            byte[] interrupt = new byte[] { 255, 244, 255, 242 };
            Hp(true);
            vS(interrupt);
            SendCommand("ABOR", null, false, false);
            abortSent = true;
          } catch (dqJ ex) {
            WX(141, "Failed to send ABOR command: " + dqJ.l((Exception) ex));
            action = 0;
          }
        }
        if (action == 0) {
          base.YT();
          ((JVf) dataConnection).D(false, false);
        }
        if (waitForIdle) {
          dqd.g(abgr);
          // Waits for the running action to end, for ydl times T when ydl is positive and 10000
          // otherwise, then throws 201.
          JeV deadline = new JeV().p(ydl > 0 ? ydl * ((Jel) this).T : 10000);
          while (currentAction != 0) {
            if (deadline.Z(JeV.I()) < 0) {
              throw new dqJ(201, "Timeout.");
            }
            dqd.ba(abgr, 20);
          }
        }
        // The ABOR reply is read only after the interrupted action has ended.
        if (abortSent) {
          ReadResponse(false);
        }
        return;
      }
      if (action == 0 || action == 1) {
        return;
      }
      // Reinitializing is refused while KY() is true.
      if (action == 24) {
        if (KY()) {
          throw new dqJ(143, "Busy performing current action.");
        }
        Initialize();
        return;
      }
      Sz();
    }
    // Any action but logon and quit first runs a complete DoAction(2) when KY() is false; that
    // nested call resets currentAction to 0 before this one sets its own code.
    if (!KY() && action != 2 && action != 3) {
      DoAction(2);
    }
    currentAction = action;
    uploadStream = null;
    downloadStream = null;
    localFile = null;
    // A local path in base.C wins over the caller's streams when a download opens its file.
    if (base.C.Length > 0) {
      localFile = new dqB(base.C);
    }
    closeStreams = base.L;
    startPosition = 0L;
    try {
      // "abc" throws 202 here and resets currentAction, so the client does not stay busy.
      if (startByte != null && startByte.Length > 0) {
        startPosition = long.Parse(startByte);
      }
    } catch (FormatException ex) {
      currentAction = 0;
      throw new dqJ(202, "Invalid StartByte: " + dqJ.l(ex));
    }
    dataConnection.D(startPosition);
    error = null;
    try {
      lock (abgr) {
        switch (action) {
        case 2:
        case 16:
          // Action 2 is logon followed by an optional CWD; action 16 is only the directory change.
          if (action == 2) {
            loggedIn = false;
            PT(true);
            if (!loggedIn) {
              Login();
            }
            // PROT C comes before CCC, and only after logon; PROT P is sent here only for implicit
            // TLS when UseProtWhenImplicit is set.
            if (useClearDataChannel) {
              SendCommand("PBSZ 0");
              SendCommand("PROT C");
            } else if (useProtWhenImplicit && (bN() == 1 || bN() == 0 && du() != 21)) {
              SendCommand("PBSZ 0");
              SendCommand("PROT P");
            }
            if (useClearChannel) {
              SendCommand("CCC");
              eL();
            }
            if (ykt == 1) {
              SendCommand("TYPE", "A");
            } else if (ykt == 2) {
              SendCommand("TYPE", "I");
            }
            if (useModeZ) {
              SendCommand("MODE", "Z");
              SendCommand("OPTS MODE Z LEVEL", modeZCompressionLevel.ToString());
            }
            // With no path set, logon changes no directory.
            if (remotePath.Length == 0) {
              break;
            }
          }
          // ".." is sent as CDUP, any other path as CWD.
          if (remotePath.Equals("..")) {
            SendCommand("CDUP");
          } else {
            SendCommand("CWD", remotePath);
          }
          dirEntries.Clear();
          break;
        case 3:
          if (KY()) {
            try {
              try {
                SendCommand("QUIT");
              } catch (dqJ ex) {
                // Error 301 during QUIT still disconnects; the error is kept through PJ.
                if (ex.l() == 301) {
                  Wm(2, "Forcing disconnection from FTP server.");
                }
                PJ(ex);
              }
            } finally {
              // eL() runs before PT(false) only when stopSSLBeforeDisconnecting is set and yxt is
              // 3.
              if (stopSSLBeforeDisconnecting && yxt == 3) {
                eL();
              }
              PT(false);
            }
          }
          break;
        case 4:
          // An existing local file needs Overwrite or AppendToLocalFile, throwing 148 otherwise; a
          // resume or an append needs the file to exist, throwing 145 otherwise.
          if (!overwrite && localFile != null && localFile.x() && !appendToLocalFile) {
            throw new dqJ(148, "LocalFile already exists and Overwrite is False.");
          }
          if (remoteFile == null || remoteFile.Length == 0) {
            throw new dqJ(146, "Please specify a remote file for download.");
          }
          if (localFile != null) {
            if (startPosition > 0L && !localFile.x()) {
              throw new dqJ(145, "Local file does not exist and StartByte > 0");
            }
            if (appendToLocalFile && !localFile.x()) {
              throw new dqJ(145, "Local file does not exist and AppendToLocalFile=True");
            }
            // The file is opened for appending whenever StartByte is above 0 or AppendToLocalFile
            // is set, and this method closes it.
            downloadStream = (dCh)(Stream) new dqk((Stream)(dCh) new dCC(localFile, startPosition > 0L || appendToLocalFile));
            closeStreams = true;
          } else {
            downloadStream = yvi;
          }
          // The expected size comes from SIZE only when CalculatePercentDone is set; a failed SIZE
          // leaves 0.
          yvl[1].k = 0L;
          if (calculatePercentDone) {
            try {
              SendCommand("SIZE", remoteFile);
              yvl[1].k = long.Parse(dqp.qL(yvf, 4));
            } catch (dqJ) {
            }
          }
          // Mode 3 writes to a stream and mode 1 is used without one; the mode must be set before
          // OpenDataConnection.
          dataConnection.U(downloadStream != null ? 3 : 1);
          OpenDataConnection();
          dataConnection.g(downloadStream);
          // REST goes before RETR so the server starts at that byte.
          if (startByte.Length > 0 && !startByte.Equals("0")) {
            SendCommand("REST", startByte);
          }
          SendCommand("RETR", remoteFile);
          // Waits until the data connection's v() returns 0.
          while (dataConnection.v() != 0) {
            YJ();
          }
          break;
        case 5:
        case 12:
        case 13:
          // STOU may run without a remote name; STOR and APPE throw 146 without one.
          if (action != 13 && (remoteFile == null || remoteFile.Length == 0)) {
            throw new dqJ(146, "Please specify a remote file for upload.");
          }
          if (localFile == null && yvg == null) {
            throw new dqJ(145, "Please specify a local file for upload.");
          }
          // The caller's stream in yvg wins over the local file; a file opened here is closed by
          // this method.
          uploadStream = yvg;
          yvl[1].k = 0L;
          if (uploadStream == null) {
            uploadStream = (dCh)(Stream) new dqw((Stream)(dCh) new dCq(localFile));
            closeStreams = true;
            if (calculatePercentDone) {
              // The total for percent done is the local file's A(), or the stream's KV() with
              // IOException ignored.
              yvl[0].k = localFile.A();
            }
          } else if (calculatePercentDone) {
            try {
              yvl[0].k = yvg.KV();
            } catch (IOException) {
            }
          }
          if (startPosition != 0L) {
            // The upload source is positioned at StartByte before sending, to match the REST
            // offset.
            uploadStream.bR(startPosition);
          }
          dataConnection.U(2);
          OpenDataConnection();
          dataConnection.B(uploadStream);
          if (startByte.Length > 0 && !startByte.Equals("0")) {
            SendCommand("REST", startByte);
          }
          switch (action) {
          case 5:
            SendCommand("STOR", remoteFile);
            break;
          case 12:
            SendCommand("APPE", remoteFile);
            break;
          case 13:
            SendCommand("STOU", remoteFile);
            break;
          }
          while (dataConnection.v() != 0) {
            YJ();
          }
          break;
        case 6:
          SendCommand("DELE", remoteFile);
          break;
        case 7:
          SendCommand("RNFR", remoteFile);
          SendCommand("RNTO", renameTarget);
          break;
        case 8:
          dirEntries.Clear();
          // MLST alone returns the facts in the control reply rather than over a data connection.
          if (useMLST && !useMLSD) {
            // With ApplyFileMaskLocally, an empty argument lists everything and U filters the
            // names by remoteFile.
            SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
            // responseLines such as " type=file;size=10; a.txt\r\n" loses its leading space and
            // CRLF and is parsed as format 6.
            if (responseLines.Length > 3 && responseLines[0] == ' ') {
              U(dqp.s(responseLines, 1, responseLines.Length - "\r\n".Length), 6);
            }
          } else {
            // Listing mode 4 gives bare names, 5 full LIST lines and 6 MLSD facts.
            dataConnection.U(useMLSD ? 6 : 4);
            OpenDataConnection();
            SendCommand(useMLSD ? "MLSD" : "NLST", applyFileMaskLocally ? "" : remoteFile);
            while (dataConnection.v() != 0) {
              YJ();
            }
          }
          break;
        case 9:
          dirEntries.Clear();
          if (useMLST && !useMLSD) {
            SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
            if (responseLines.Length > 3 && responseLines[0] == ' ') {
              U(dqp.s(responseLines, 1, responseLines.Length - "\r\n".Length), 6);
            }
          } else {
            dataConnection.U(useMLSD ? 6 : 5);
            OpenDataConnection();
            SendCommand(useMLSD ? "MLSD" : "LIST", applyFileMaskLocally ? "" : remoteFile);
            while (dataConnection.v() != 0) {
              YJ();
            }
          }
          break;
        case 10:
          SendCommand("MKD", remoteFile);
          break;
        case 11:
          SendCommand("RMD", remoteFile);
          break;
        case 14:
          SendCommand("TYPE", "A");
          ykt = 1;
          break;
        case 15:
          SendCommand("TYPE", "I");
          ykt = 2;
          break;
        case 17:
          if (commandText != null && commandText.Length > 0) {
            // SingleLineCommandResponse makes a 1xx reply end the command.
            SendCommand(commandText, null, singleLineCommandResponse);
          } else {
            ReadResponse(singleLineCommandResponse);
          }
          break;
        case 18:
          SendCommand("SIZE", remoteFile);
          break;
        case 19:
          SendCommand("MDTM", remoteFile);
          break;
        case 20:
          SendCommand("MODE", "Z");
          break;
        case 21:
          SendCommand("MODE", "S");
          break;
        case 22:
          SendCommand("OPTS MODE Z LEVEL", modeZCompressionLevel.ToString());
          break;
        }
      }
    } catch (IOException ex) {
      // Errors are converted to dqJ: IOException becomes 303, dqJ is wrapped, and anything else is
      // wrapped as an unknown error.
      error = new dqJ(303, "Could not open LocalFile: " + dqJ.l(ex));
    } catch (dqJ ex) {
      error = new dqJ((Exception) ex);
    } catch (Exception ex) {
      error = new dqJ(ex, 0, "Unknown error: " + dqJ.l(ex));
    }
    if (error == null) {
      // When the action itself did not fail, any error already held by the base is picked up.
      error = ((dof) this).p();
    }
    PJ(null);
    try {
      try {
        lock (abgr) {
          // The data connection is always drained and closed after an action; errors here are kept
          // only when there was none before.
          while (dataConnection.dJ()) {
            YJ();
          }
          ((JVf) dataConnection).D(false, false);
          ((JlG) dataConnection).c();
          while (dataConnection.v() != 0) {
            YJ();
          }
        }
      } catch (Exception ex) {
        if (error == null) {
          error = new dqJ(ex);
        }
      }
    } finally {
      // Streams are closed only when this method opened them or when base.L is set; stream close
      // errors are ignored.
      if (downloadStream != null && closeStreams) {
        try {
          downloadStream.KG();
        } catch (IOException) {
        }
        downloadStream = null;
      }
      try {
        if (uploadStream != null && closeStreams) {
          uploadStream.KG();
        }
        uploadStream = null;
      } catch (Exception) {
      }
      try {
        // After a download, the 14-digit MDTM value plus its fraction is turned into milliseconds
        // since the Unix epoch and passed to localFile.D.
        if (action == 4 && localFile != null && preserveFileTime) {
          SendCommand("MDTM", remoteFile);
          string modified = dqp.qL(yvf, 4);
          int dot = modified.IndexOf(".", StringComparison.Ordinal);
          int fraction = 0;
          if (dot > 0) {
            fraction = int.Parse(dqp.qL(modified, dot + 1));
            modified = dqp.s(modified, 0, dot);
          }
          if (modified.Length == 14) {
            DateTime modifiedTime = DateTime.ParseExact(modified, "yyyyMMddHHmmss", null);
            localFile.D((long)(modifiedTime.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + fraction));
          }
        }
        // After an upload, MFMT sends the local file's time, and a 1xx reply is accepted as its
        // end.
        if (action == 5 && localFile != null && preserveFileTime) {
          long lastModified = localFile.t();
          JeV localTime = new JeV(lastModified);
          string stamp = localTime.U("");
          SendCommand("MFMT", stamp + " " + remoteFile, true, true);
        }
      } catch (Exception ex) {
        // A failure to copy the file time raises Error 142 and does not fail the action.
        WX(142, "Failed to preserve file time. Error: " + dqJ.l(ex));
      }
    }
    if (error != null) {
      if (action == 4 && localFile != null && localFile.A() == 0L) {
        localFile.M();
      }
      // Error 301 reads "Interrupted." when KY() is still true and "Timeout." otherwise.
      if (error.l() == 301) {
        string message = KY() ? "Interrupted." : "Timeout.";
        error = new dqJ((Exception) error, error.l(), message);
      }
    }
    if (error == null) {
      error = ((dof) this).p();
    }
    PJ(null);
    try {
      try {
        // Reads the final reply, such as the completion after a transfer, when SendCommand left it
        // unread; that reply's failure throws only if there was no earlier error.
        if (!responseRead && KY()) {
          ReadResponse(false, error == null);
        }
      } catch (Exception ex) {
        if (error == null) {
          error = new dqJ(ex);
        }
      }
    } finally {
      SN();
      // Always runs: ignorable codes are cleared, the data mode is reset and the client becomes
      // idle again.
      ignorableErrors = new string[0];
      dataConnection.U(0);
      currentAction = 0;
    }
    // A failed logon disconnects, so the next call starts from a new connection.
    if (error != null && action == 2 && KY()) {
      PT(false);
    }
    // PJ(error) stores this action's error, or null on success, before B() runs.
    PJ(error);
    B();
  }

  public dqi oh() {
    return dirEntries;
  }

/* Parses one directory listing line and reports it as a directory entry. */
  public void U(string line, int listFormat) {
    // Compared in lower case: "Total" and "TOTAL" both match an entry "total".
    for (int n = 0; n < ignoreEntries.Length; n++) {
      if (line.ToLower(CultureInfo.InvariantCulture).StartsWith(ignoreEntries[n].ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal)) {
        return;
      }
    }
    try {
      // With CheckTotalEntry set, a "total ..." summary line produces no entry.
      if (line.ToLower(CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal) && checkTotalEntry) {
        return;
      }
      string fileName = "";
      string fileTime = "";
      long fileSize = 0L;
      bool isDir = false;
      dqq match = null;
      // Format 4 (NLST) takes the whole line as the name.
      if (listFormat == 4) {
        fileName = line;
      } else if (listFormat == 6) {
        // Format 6 reads "fact=value;" pairs until a part starts with a space or no ';' is left,
        // and the rest after its first character is the name. "type=dir;size=0; docs" gives
        // directory "docs"; facts are compared in lower case.
        string facts = line;
        int semicolon = -1;
        do {
          semicolon = facts.IndexOf(";", StringComparison.Ordinal);
          if (semicolon < 0 || facts[0] == ' ') {
            fileName = dqp.qL(facts, 1);
            break;
          }
          string fact = dqp.s(facts, 0, semicolon);
          facts = dqp.qL(facts, semicolon + 1);
          int equals = fact.IndexOf("=", StringComparison.Ordinal);
          if (equals > 0) {
            string factName = dqp.s(fact, 0, equals);
            string factValue = dqp.qL(fact, equals + 1);
            factName = factName.ToLower(CultureInfo.InvariantCulture);
            factValue = factValue.ToLower(CultureInfo.InvariantCulture);
            if (factName.Equals("type")) {
              isDir = factValue.Equals("dir");
            } else if (factName.Equals("modify")) {
              fileTime = factValue;
            } else if (factName.Equals("size")) {
              fileSize = long.Parse(factValue);
            }
          }
        } while (semicolon >= 0);
      } else if (dirEntryRegex != null && (match = dirEntryRegex.c(line)).c()) {
        if (dirGroup != -1) {
          isDir = match.D(dirGroup).Equals(dirGroupValue);
        }
        if (sizeGroup != -1) {
          string size = match.D(sizeGroup);
          if (size != null && size.Length > 0) {
            // Commas in the size pass through dqo.g before long.Parse.
            fileSize = long.Parse(dqo.g(size, ",", ""));
          }
        }
        if (timeGroup != -1) {
          fileTime = match.D(timeGroup);
        }
        if (nameGroup != -1) {
          fileName = match.D(nameGroup);
        }
      } else if (dirEntryFormat != null) {
        dirEntryFormat.p(line);
        isDir = dirEntryFormat.k();
        fileSize = dirEntryFormat.n();
        fileTime = dirEntryFormat.w();
        fileName = dirEntryFormat.E();
      } else if ((match = unixListRegex.c(line)).c()) {
        // Unix group 1 is the type letter, and only "d" marks a directory; groups 2, 3 and 4 are
        // size, time and name.
        isDir = dqp.qi(match.D(1), "d");
        fileSize = long.Parse(match.D(2));
        fileTime = match.D(3);
        fileName = match.D(4);
      } else if ((match = dosListRegex.c(line)).c()) {
        fileTime = match.D(1);
        // DOS marks a directory with "<DIR>" in place of a size, so directories keep size 0.
        isDir = dqp.qi(match.D(2), "<DIR>");
        if (!isDir) {
          fileSize = long.Parse(dqo.g(match.D(2), ",", ""));
        }
        fileName = match.D(3);
      } else if ((match = vmsListRegex.c(line)).c()) {
        fileName = match.D(3);
        string size = match.D(1);
        if (size != null && size.Length > 0) {
          fileSize = long.Parse(dqo.g(size, ",", ""));
        }
        fileTime = match.D(2);
        isDir = false;
      }
      // The mask test uses the final parsed name, so a line with no parsed name can be dropped
      // here.
      if (applyFileMaskLocally && !dow.mq(fileName, remoteFile, true)) return;
      g(line, fileName, isDir, fileSize, fileTime);
    } catch (Exception) {
      // Any parse error still reports the line, with the raw text as its name, size 0 and no time.
      g(line, line, false, 0L, "");
    }
  }

  // -- Individual event handler implementations start here.

  public override void JX(string connectionEvent, int statusCode, string description, string extra) {
    if (events != null) {
      events.FireConnectionStatus(connectionEvent, statusCode, description);
    }
  }

  public override void KW(int direction) {
    // When SynchronizeDIEvents is on and the calling thread is not ydn, the event is queued and
    // this thread blocks until it is dispatched; otherwise it fires on the current thread.
    if (synchronizeDIEvents && ydn != null && !object.ReferenceEquals(dqd.A(), ydn)) {
      eventDispatcher.l(direction);
      WaitForEventDispatch();
    } else if (events != null) {
      events.FireStartTransfer(direction);
    }
  }

  public override void LY(int direction, long bytesTransferred, byte[] text) {
    if (synchronizeDIEvents && ydn != null && !object.ReferenceEquals(dqd.A(), ydn)) {
      eventDispatcher.l(direction, bytesTransferred, text);
      WaitForEventDispatch();
    } else if (events != null) {
      // Percent done comes from yvl[direction].D only when CalculatePercentDone is set, and is 0
      // otherwise.
      events.FireTransfer(direction, bytesTransferred, calculatePercentDone ? yvl[direction].D(bytesTransferred) : 0, text);
    }
  }

  public override void Km(int direction) {
    if (synchronizeDIEvents && ydn != null && !object.ReferenceEquals(dqd.A(), ydn)) {
      eventDispatcher.D(direction);
      WaitForEventDispatch();
    } else if (events != null) {
      events.FireEndTransfer(direction);
    }
  }

  public override void WX(int errorCode, string description) {
    if (events != null) {
      events.FireError(errorCode, description);
    }
  }

  public override void Wm(int direction, string message) {
    if (events != null) {
      events.FirePITrail(direction, message);
    }
  }

  public void g(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
    // Queued entries are neither counted nor stored in dirEntries here; only the direct branch
    // applies maxDirEntries and adds the entry.
    if (synchronizeDIEvents && ydn != null && !object.ReferenceEquals(dqd.A(), ydn)) {
      eventDispatcher.s(dirEntry, fileName, isDir, fileSize, fileTime);
      WaitForEventDispatch();
    } else {
      // -1 stores every entry; a positive limit stops adding at that count; the DirList event
      // still fires for every line.
      if (maxDirEntries == -1 || maxDirEntries > 0 && dirEntries.Count < maxDirEntries) {
        JxV entry = new JxV(dirEntry, fileName, isDir, false, fileSize, fileTime);
        dirEntries.Add(entry);
      }
      if (events != null) {
        events.FireDirList(dirEntry, fileName, isDir, fileSize, fileTime);
      }
    }
  }
}
}
