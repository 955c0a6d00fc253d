/*
 * Wraps protocol clients from the SB libraries in small components. AXQ runs an SMTP session: it
 * builds a client from its stored settings, connects with a TLS mode chosen by a selector and the
 * port, negotiates authentication, and sends a message object, file, stream or byte array. It also
 * relays client events and a session log to an optional AXB owner. AXp records what the SMTP
 * server advertised and AXX does the same for a POP3 client; AXA and AXw are list types that
 * create those items. AQz exposes an SSH client's terminal settings, and AQf is a thread that runs
 * a worker's e method.
 */
using System;

namespace sbx240k
{
  /// <summary>
  /// Thread wrapper whose body is a single call to worker.e(); any exception from that call is
  /// swallowed, so a failing worker ends the thread quietly instead of propagating.
  /// </summary>
  public class AQf : SBThreading.TElThread
  {
    protected AQI worker;

    protected override void Execute()
    {
      try
      {
        worker.e();
      }
      catch
      {
      }
    }

    public AQf(AQI worker)
    : base(true)
    {
      this.worker = worker;
    }

    public override SBThreading.TElThread.MetaClass GetMetaClass()
    {
      return AQf.wl.instance;
    }

    /// <summary>
    /// Metaclass paired with AQf; GetMetaClass hands out the shared static instance, whose
    /// get_ActualType reports AQf.
    /// </summary>
    public class wl : SBThreading.TElThread.MetaClass
    {
      internal static readonly wl instance = new wl();

      public wl()
      {
      }

      public override Type get_ActualType()
      {
        return typeof(sbx240k.AQf);
      }
    }
  }

  /// <summary>
  /// Adapter over an SSH client's terminal settings. Each getter falls back to 0, "" or false and
  /// each setter does nothing when the client or its TerminalInfo was null at construction or after
  /// BV.
  /// </summary>
  public class AQz
  : sbx240k.fC,
  sbx240k.AAG
  {
    protected SBSimpleSSH.TElSimpleSSHClient client;
    protected SBSSHTerm.TElTerminalInfo terminal;
    protected byte[] rawData;

    /// <summary>
    /// The terminal is captured once from the client here, so later getters and setters work on
    /// that TerminalInfo object rather than re-reading it from the client.
    /// </summary>
    public AQz(SBSimpleSSH.TElSimpleSSHClient sshClient)
    {
      rawData = new byte[0];
      client = sshClient;
      if (client != null)
        terminal = client.TerminalInfo;
      else
        terminal = null;
    }

    /// <summary>
    /// Drops both references before the base teardown, so any later getter returns its fallback
    /// value instead of touching a released client.
    /// </summary>
    public override void BV()
    {
      client = null;
      terminal = null;
      base.BV();
    }

    public int QM()
    {
      if (terminal != null)
        return terminal.Cols;
      else
        return 0;
    }

    public void Bt(int value)
    {
      if (terminal != null)
        terminal.Cols = value;
    }

    public int Qo()
    {
      if (terminal != null)
        return terminal.Rows;
      else
        return 0;
    }

    public void Br(int value)
    {
      if (terminal != null)
        terminal.Rows = value;
    }

    public int QS()
    {
      if (terminal != null)
        return terminal.Width;
      else
        return 0;
    }

    public void BE(int value)
    {
      if (terminal != null)
        terminal.Width = value;
    }

    public int Ql()
    {
      if (terminal != null)
        return terminal.Height;
      else
        return 0;
    }

    public void BU(int value)
    {
      if (terminal != null)
        terminal.Height = value;
    }

    public string QI()
    {
      if (client != null)
        return client.Environment.Text;
      else
        return "";
    }

    public void BV(string value)
    {
      if (client != null)
        client.Environment.Text = value;
    }

    public string Qf()
    {
      string Result = default;
      return Result;
    }

    public void Bd(string value)
    {
    }

    public string Qz()
    {
      if (terminal != null)
        return terminal.TerminalType;
      else
        return "";
    }

    public void BC(string value)
    {
      if (terminal != null)
        terminal.TerminalType = value;
    }

    public bool Xp()
    {
      if (client != null)
        return client.RequestTerminal;
      else
        return false;
    }

    public void Bj(bool value)
    {
      if (client != null)
        client.RequestTerminal = value;
    }

    public byte[] XA()
    {
      return rawData;
    }

    public void Bh(byte[] value)
    {
      rawData = sbx240k.fo.HP(value);
    }
  }

  /// <summary>
  /// Snapshot of SMTP server capabilities, filled by Bf after connect or login. The extensions
  /// field is a bit set: AUTH LOGIN 1, AUTH PLAIN 2, BINARY 4, CHUNKING 8, DSN 0x10, SASL 0x20,
  /// SIZE 0x40, status codes 0x80.
  /// </summary>
  public class AXp
  : sbx240k.fh
  {
    protected internal bool ehloSupported;
    protected internal long extensions;
    protected internal int maxMessageSize;
    protected internal string saslMechanisms;

    /// <summary>
    /// Resets every field; used by the constructor, by Bf before each refill, by Ad when given
    /// null, and by AXQ.CloseClient.
    /// </summary>
    protected internal void m()
    {
      ehloSupported = false;
      extensions = 0;
      maxMessageSize = 0;
      saslMechanisms = sbx240k.fo.P();
    }

    /// <summary>
    /// Resets first so stale flags never survive a refill. With a null client the snapshot stays in
    /// its reset state. Example: a server offering AUTH LOGIN and SIZE yields extensions 1 | 0x40 =
    /// 0x41.
    /// </summary>
    protected internal void Bf(SBSMTPClient.TElSMTPClient client)
    {
      sbx240k.AXp self = this;
      self.m();
      if (client == null)
        return;
      ehloSupported = client.ExtensionEHLOSupported;
      // Extension flags, SASL names and the size limit are read only when EHLO was accepted;
      // otherwise they keep their reset values.
      if (ehloSupported)
      {
        if (client.ExtensionAuthLoginSupported)
          extensions |= 1;
        if (client.ExtensionAuthPlainSupported)
          extensions |= 2;
        if (client.ExtensionBinarySupported)
          extensions |= 4;
        if (client.ExtensionChunkingSupported)
          extensions |= 8;
        if (client.ExtensionDSNSupported)
          extensions |= 0x10;
        if (client.ExtensionSASLLoginSupported)
        {
          extensions |= 0x20;
          // The SASL list is joined with commas, the same format AXQ uses for its own method
          // lists.
          saslMechanisms = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
        }

        if (client.ExtensionSizeSupported)
          extensions |= 0x40;
        if (client.ExtensionStatusCodesSupported)
          extensions |= 0x80;
        maxMessageSize = client.MaxMessageSize;
      }
    }

    /// <summary>
    /// Copies all four fields from another AXp. A null source resets this instance, and a source of
    /// another type goes to fo.x before the base copy.
    /// </summary>
    public override void Ad(sbx240k.fh source)
    {
      sbx240k.AXp self = this;
      if (source == null)
      {
        self.m();
        return;
      }

      if (!(source is sbx240k.AXp))
        sbx240k.fo.x();
      base.Ad(source);
      ehloSupported = ((sbx240k.AXp)(source as sbx240k.AXp)).ehloSupported;
      extensions = ((sbx240k.AXp)(source as sbx240k.AXp)).extensions;
      maxMessageSize = ((sbx240k.AXp)(source as sbx240k.AXp)).maxMessageSize;
      saslMechanisms = ((sbx240k.AXp)(source as sbx240k.AXp)).saslMechanisms;
    }

    public override sbx240k.fh BU()
    {
      return new AXp();
    }

    public AXp()
    {
      sbx240k.AXp self = this;
      self.m();
    }

    public override void BV()
    {
      base.BV();
    }

    public bool H()
    {
      return ehloSupported;
    }

    public long P()
    {
      return extensions;
    }

    public int K()
    {
      return maxMessageSize;
    }

    public string e()
    {
      return saslMechanisms;
    }
  }

  /// <summary>
  /// List type whose element factory BC creates AXp items and whose Bd creates another AXA.
  /// </summary>
  public class AXA
  : sbx240k.fM,
  System.Collections.IList
  {
    public override sbx240k.fM Bd()
    {
      return new AXA();
    }

    public override sbx240k.fh BC()
    {
      return new AXp();
    }

    public AXA()
    {
    }

    public override void BV()
    {
      base.BV();
    }
  }

  /// <summary>
  /// SMTP component: property access by name (Ah/o), connection setup, authentication, sending,
  /// logging and forwarding of TLS and protocol events to the AXB owner. The client field exists
  /// only between SetupClient and CloseClient, and the send methods check it through
  /// CheckConnected.
  /// </summary>
  public class AXQ
  : sbx240k.AAd
  {
    protected sbx240k.AXB owner;
    protected string oauthToken;
    protected string domain;
    protected string lastCommand;
    /// <summary>
    /// sendingData and replyReceived together track whether bytes going out are message content
    /// (DATA/BDAT payload) or protocol commands; HandleSent and HandleReceived flip them.
    /// </summary>
    protected bool sendingData;
    protected bool replyReceived;
    protected sbx240k.ABr message;
    /// <summary>
    /// Running count of message bytes sent in the current DATA phase, reported in the session log.
    /// </summary>
    protected long dataSize;
    protected string password;
    protected sbx240k.AXp serverInfo;
    protected string sessionLog;
    protected string username;
    protected bool authenticating;
    protected string authMethods;
    protected int binaryChunkSize;
    protected bool binaryMode;
    /// <summary>
    /// Bit set of DSN notify options: SUCCESS 1, FAILURE 2, DELAY 4; ParseDsnOptions and
    /// FormatDsnOptions convert it to and from text.
    /// </summary>
    protected short dsnOptions;
    /// <summary>
    /// 1 means FULL and 2 means HEADERS, matching ParseDsnReturnInfo and FormatDsnReturnInfo.
    /// </summary>
    protected short dsnReturnInfo;
    protected bool forceLogin;
    protected bool removeBcc;
    protected int sendBufferSize;
    /// <summary>
    /// Session log level: 0 none, 1 default, 2 full. At levels other than 2, commands sent during
    /// authentication are masked in the log and in FireCommand.
    /// </summary>
    protected int logDetails;
    protected string tempPath;
    protected SBSMTPClient.TElSMTPClient client;
    protected SBStringList.TElStringList logLines;

    /// <summary>
    /// Metaclass for AXQ: S constructs a new AXQ from an owner and context, and BM returns the
    /// shared instance, which also does the value conversions used by Ah and o.
    /// </summary>
    public class wI
    : sbx240k.AAd.wQ
    {
      internal static readonly wI instance = new wI();

      public wI()
      {
      }

      public override Type Bo()
      {
        return typeof(sbx240k.AXQ);
      }

      public override object S(object owner, object context)
      {
        return new sbx240k.AXQ(owner, context);
      }

      public override void BS()
      {
        base.BS();
      }

      public override void Bl()
      {
        base.Bl();
      }
    }

    /// <summary>
    /// Brings the component back to its defaults: closes any open client, drops the message and
    /// credentials, and sets the option defaults. Runs from the constructor and from Bh.
    /// </summary>
    private void ResetSettings()
    {
      sbx240k.AXQ self = this;
      try
      {
        // Errors from closing are ignored so that a broken connection cannot stop the settings
        // from being reset.
        self.CloseClient(true);
      }
      catch
      {
      }

      self.ss(null);
      oauthToken = sbx240k.fo.P();
      domain = sbx240k.fo.P();
      lastCommand = sbx240k.fo.P();
      sendingData = false;
      replyReceived = false;
      password = sbx240k.fo.P();
      sessionLog = sbx240k.fo.P();
      username = sbx240k.fo.P();
      // Default client preference order, strongest first; Authenticate walks this list and picks
      // the first entry the server also offers.
      authMethods = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
      binaryChunkSize = 65536;
      binaryMode = false;
      dsnOptions = 0;
      // 2 selects HEADERS as the default DSN return type.
      dsnReturnInfo = 2;
      forceLogin = true;
      removeBcc = true;
      sendBufferSize = 1048576;
      logDetails = 1;
      tempPath = sbx240k.fo.P();
    }

    /// <summary>
    /// Runs right after client.Open succeeds in g(host, port). When eqw.A is 3, the web tunnel
    /// response headers and body are passed to eqw, then zV.Ah is called with the client and ere.
    /// </summary>
    protected void AfterOpen()
    {
      if (eqw.A == 3)
      {
        eqw.O(client.WebTunnelResponseHeaders.Text);
        eqw.HH(client.WebTunnelResponseBody);
      }

      zV.Ah(client, this.ere);
    }

    /// <summary>
    /// Picks an authentication method both sides support and logs in, looping while the owner's
    /// FireAuthFailed handler sets the retry flag. The authenticating flag is set for the whole
    /// loop, so HandleSent can mask credentials, and the local finally clears it on every exit.
    /// </summary>
    protected void Authenticate()
    {
      sbx240k.AXQ self = this;
      string supported = self.GetSupportedAuthMethods();
      if (sbx240k.fo.H(supported))
        sbx240k.fo.m(169990, "No authentication methods supported by both the client and the server");
      // Server list in the same comma form as authMethods, built from mechanisms the library can
      // instantiate plus LOGIN and PLAIN when advertised.
      string[] serverMethods = SBStrUtils.__Global.StringSplit(supported, ',', true);
      string[] clientMethods;
      // XOAUTH2 is put at the front of the client list only when a token exists and the server
      // offers it. It is added to the list tried for this login only, not stored in authMethods.
      bool preferToken = sbx240k.fo.H(oauthToken) == false & self.IsSupported("XOAUTH2", serverMethods);
      string initialMethods = authMethods;

      if (owner != null)
        owner.FireAuthStart(supported);
      client.AllowAuthentication = true;
      client.ForceAuthentication = forceLogin;
      authenticating = true;
      {
        var withBlock = this;
        void Finally1()
        {
          withBlock.authenticating = false;
        }

        try
        {
          while (true)
          {
            // authMethods is split again on every pass, so a change made between attempts is used
            // by the next one.
            clientMethods = SBStrUtils.__Global.StringSplit(authMethods, ',', true);
            // XOAUTH2 is prepended only while authMethods still equals its value at entry and does
            // not already contain it. Example: with a token and server support, "LOGIN,PLAIN"
            // becomes "XOAUTH2,LOGIN,PLAIN" for this attempt.
            if (preferToken && SBStrUtils.__Global.StringEquals(authMethods, initialMethods) && !self.ContainsMethod("XOAUTH2", clientMethods))
              clientMethods = SBStrUtils.__Global.StringSplit("XOAUTH2," + authMethods, ',', true);
            string method = self.SelectMethod(clientMethods, serverMethods);
            client.Username = username;
            // The password is cleared and every mechanism's priority zeroed on each pass, so only
            // the selected method gets priority 10 and only its credential is set.
            client.Password = sbx240k.fo.P();
            client.AuthPlainPriority = 0;
            client.AuthLoginPriority = 0;
            client.AuthSASLPriority = 0;
            client.ClearSASLMechanisms();
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN"))
            {
              client.AuthPlainPriority = 10;
              client.Password = password;
            }
            else if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
            {
              client.AuthLoginPriority = 10;
              client.Password = password;
            }
            else
            {
              client.AuthSASLPriority = 10;
              client[method] = true;
              client.set_SASLMechanismPriorities(method, 10);
              if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "XOAUTH2"))
                client.Password = oauthToken;
              else
                client.Password = password;
            }

            try
            {
              self.m(0, "SMTPClient.BeforeLogin.Client", client);
              client.Login();
              // Capabilities are re-read after login because servers may advertise a different
              // extension set once authenticated.
              serverInfo.Bf(client);
              if (owner != null)
                owner.FireAuthSucceeded(method);
              break;
            }
            catch (SBBaseClasses.ESecureBlackboxError exc)
            {
              if (owner == null)
                sbx240k.IM.Qp(exc);
              var retry = new bool[1] { false };
              int code;
              // The supplementary error code is preferred when non-zero; otherwise the main error
              // code is passed to the handler.
              if (exc.SupplErrorCode != 0)
                code = exc.SupplErrorCode;
              else
                code = exc.ErrorCode;
              // The handler gets a one-element retry array it may set; if the array is left false,
              // the error goes to IM.Qp.
              owner.FireAuthFailed(method, code, exc.Message, client.LastReply, retry);
              if (!sbx240k.fo.HH(retry))
                sbx240k.IM.Qp(exc);
            }
            catch (Exception exc)
            {
              sbx240k.IM.Qp(exc);
            }
          }
        }
        finally
        {
          Finally1();
        }
      }
    }

    /// <summary>
    /// Resets per-session state and builds a new SMTP client from the stored options, hooking its
    /// error, progress, received and sent events to this component. Called only by g(host, port),
    /// which refuses to run while a client exists.
    /// </summary>
    protected void SetupClient(string host, int port)
    {
      sbx240k.AXQ self = this;
      self.authenticating = false;
      self.lastCommand = sbx240k.fo.P();
      self.sendingData = false;
      self.replyReceived = false;
      self.sessionLog = sbx240k.fo.P();
      // With logging level 0 the existing list goes through fo.v; otherwise a list is created or
      // cleared so each session's log starts empty.
      if (logDetails == 0)
      {
        object obj = logLines;
        sbx240k.fo.v( ref obj);
        logLines = (SBStringList.TElStringList)obj;
      }
      else if (logLines == null)
        logLines = new SBStringList.TElStringList();
      else
        logLines.Clear();
      client = new SBSMTPClient.TElSMTPClient();
      self.v(client);
      client.OnError += this.HandleError;
      client.OnProgress += this.HandleProgress;
      client.OnReceived += this.HandleReceived;
      client.OnSent += this.HandleSent;
      client.Address = host;
      client.AllowBinaryMode = binaryMode;
      client.BinaryChunkSize = binaryChunkSize;
      client.Domain = domain;
      client.DSNOptions = dsnOptions;
      client.DSNReturnType = dsnReturnInfo;
      client.Port = port;
      client.RemoveBCC = removeBcc;
      client.SendBufferSize = sendBufferSize;
      self.N(client);
      // Selector 0 picks TLS from the port: 465 gives implicit TLS, 587 gives explicit (STARTTLS)
      // TLS, and any other port gives plain text. 1 forces plain text, 2 forces explicit and 3
      // forces implicit. Any other value leaves the client's TLS defaults in place.
      switch (eqy.B)
      {
        case 0:
          {
            if (port == 465)
            {
              client.UseSSL = true;
              client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
            }
            else if (port == 587)
            {
              client.UseSSL = true;
              client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
            }
            else
              client.UseSSL = false;
            break;
          }

        case 1:
          {
            client.UseSSL = false;
            break;
          }

        case 2:
          {
            client.UseSSL = true;
            client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
            break;
          }

        case 3:
          {
            client.UseSSL = true;
            client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
            break;
          }
      }

      self.L();
    }

    protected void CheckConnected()
    {
      if (client == null)
        sbx240k.fo.m(1048579, "The client is not connected");
    }

    /// <summary>
    /// Builds the comma list of methods usable on this server. Each advertised SASL mechanism is
    /// kept only if a SASL client can be created for it, and LOGIN then PLAIN are appended when the
    /// AUTH extensions are flagged. Example: mechanisms CRAM-MD5 and an unknown one, plus AUTH
    /// PLAIN, give "CRAM-MD5,PLAIN".
    /// </summary>
    protected string GetSupportedAuthMethods()
    {
      string result = sbx240k.fo.P();
      string[] mechanisms = client.ExtSASLMechanisms;
      int count = mechanisms is null ? 0 : mechanisms.Length;
      for (int index = 0, loopTo = count - 1; index <= loopTo; index++)
      {
        SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(mechanisms[index]);
        if (sasl is object)
        {
          object obj = sasl;
          sbx240k.fo.v( ref obj);
          sasl = (SBSASL.TElSASLClient)obj;
          if (sbx240k.fo.H(result))
            result = mechanisms[index];
          else
            result += "," + mechanisms[index];
        }
      }

      if (client.ExtensionAuthLoginSupported)
      {
        if (sbx240k.fo.H(result))
          result = "LOGIN";
        else
          result += ",LOGIN";
      }

      if (client.ExtensionAuthPlainSupported)
      {
        if (sbx240k.fo.H(result))
          result = "PLAIN";
        else
          result += ",PLAIN";
      }

      return result;
    }

    /// <summary>
    /// Closes the connection and tears down session objects. The inner finally runs even when Close
    /// fails, so the session log text is copied into sessionLog before the list goes through fo.v,
    /// and bX still returns the log afterwards.
    /// </summary>
    protected void CloseClient(bool graceful)
    {
      sbx240k.AXQ self = this;
      if (client == null)
        return;
      // Server capabilities are reset first, so they no longer describe a server after close.
      self.serverInfo.m();
      {
        void Finally2()
        {
          self.lastCommand = sbx240k.fo.P();
          self.sendingData = false;
          self.replyReceived = false;
          if (logLines is object)
          {
            self.sessionLog = logLines.Text;
            object obj = logLines;
            sbx240k.fo.v( ref obj);
            logLines = (SBStringList.TElStringList)obj;
          }

          self.P();
          object clientObj = client;
          sbx240k.fo.v( ref clientObj);
          client = (SBSMTPClient.TElSMTPClient)clientObj;
        }

        try
        {
          try
          {
            // erc is cleared before the close call.
            self.erc.Clear();
            client.Close(graceful);
          }
          catch (Exception error)
          {
            sbx240k.IM.Qp(error);
          }
        }
        finally
        {
          Finally2();
        }
      }
    }

    /// <summary>
    /// k, U, l, I, f, n, AM and z forward TLS and signing callbacks to the owner; each does nothing
    /// when there is no owner. The bool[] parameters are one-element arrays the owner can set to
    /// report accept or abort.
    /// </summary>
    protected override void k(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
    {
      if (owner is object)
        owner.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
    }

    protected override void U(string host, string address, bool[] accept)
    {
      if (owner is object)
        owner.FireTLSCertValidate(host, address, accept);
    }

    protected override void l(string host, string caNames)
    {
      if (owner is object)
        owner.FireTLSCertNeeded(host, caNames);
    }

    protected override void I(string host, string hint)
    {
      if (owner is object)
        owner.FireTLSPSK(host, hint);
    }

    protected override void f(string host, bool[] abort)
    {
      if (owner is object)
        owner.FireTLSHandshake(host, abort);
    }

    protected override void n(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
    {
      if (owner is object)
        owner.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
    }

    protected override void AM(string host)
    {
      if (owner is object)
        owner.FireTLSShutdown(host);
    }

    protected override void z(string host, string status)
    {
      // Certificate status arrives as a notification whose payload joins host and status with a
      // semicolon.
      if (owner is object)
        owner.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
    }

    /// <summary>
    /// Byte counters registered with ere in the constructor; both report 0 when no client exists.
    /// </summary>
    protected long GetBytesSent(object sender)
    {
      if (client == null)
        return 0L;
      else
        return client.TotalBytesSent;
    }

    protected long GetBytesReceived(object sender)
    {
      if (client == null)
        return 0L;
      else
        return client.TotalBytesReceived;
    }

    /// <summary>
    /// The ref flag is boxed into a one-element array so the owner's handler can change it; the
    /// array then goes through fo.HH and the result becomes cancel.
    /// </summary>
    protected void HandleProgress(object sender, long total, long current, ref bool cancel)
    {
      if (owner is null)
        return;
      var cancelFlag = new bool[1] { cancel };
      owner.FireProgress(total, current, cancelFlag);
      cancel = sbx240k.fo.HH(cancelFlag);
    }

    protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
    {
      if (owner is object)
        owner.FireError(errorCode, "");
    }

    /// <summary>
    /// Logs each server reply with an "S: " prefix after cutting one trailing CRLF, and passes the
    /// reply and the last command to the owner. Returns early only when there is neither an owner
    /// nor a log.
    /// </summary>
    protected void HandleReceived(object sender, byte[] data)
    {
      string text;
      if (owner is null)
      {
        if (logLines is null)
          return;
      }

      // After DATA the first reply (the go-ahead) finds replyReceived false and keeps sendingData
      // set. The next reply, after the content, finds it true and ends the data phase.
      if (sendingData)
      {
        if (replyReceived)
          sendingData = false;
      }

      replyReceived = true;
      text = SBUtils.__Global.StringOfBytes(data);
      if (SBStrUtils.__Global.StringEndsWith(text, "\r\n"))
        text = SBStrUtils.__Global.StringSubstring(text, sbx240k.fo.s(), text.Length - 2);
      if (logLines is object)
        logLines.Add("S: " + text);
      if (owner is object)
        owner.FireCommandReply(lastCommand, text);
    }

    /// <summary>
    /// Logs outgoing traffic. Message content is counted rather than logged line by line, and
    /// commands are logged with a "C: " prefix, masked during authentication unless logging is
    /// full.
    /// </summary>
    protected void HandleSent(object sender, byte[] data)
    {
      if (owner is null & logLines is null)
        return;
      string text;
      if (sendingData)
      {
        text = SBUtils.__Global.StringOfBytes(data);
        if (logLines is object)
        {
          // The chunk ending the content carries the ".\r\n" terminator; its 3 bytes are left out
          // of the byte count and logged as a separate "C: ." line.
          if (SBStrUtils.__Global.StringEndsWith(text, "\r\n.\r\n"))
          {
            sbx240k.AXQ self = this;
            self.dataSize = self.dataSize + data.Length - 3;
            logLines.Add("C: [message data " + sbx240k.fo.Hv(dataSize) + " bytes]");
            logLines.Add("C: .");
          }
          else
          {
            sbx240k.AXQ self = this;
            self.dataSize = self.dataSize + data.Length;
          }
        }

        if (owner is object)
          owner.FireCommandData(lastCommand, text);
      }
      else
      {
        text = SBUtils.__Global.StringOfBytes(data);
        if (SBStrUtils.__Global.StringEndsWith(text, "\r\n"))
          text = SBStrUtils.__Global.StringSubstring(text, sbx240k.fo.s(), text.Length - 2);
        // Credentials are hidden while authenticating: "AUTH PLAIN abc" becomes "AUTH PLAIN
        // [hidden]", an AUTH line that does not split into 3 parts is kept as is, and any other
        // non-empty line becomes "[hidden]" without updating lastCommand.
        if (authenticating & logDetails != 2)
        {
          if (!sbx240k.fo.H(text))
          {
            if (SBStrUtils.__Global.StringStartsWith(text, "AUTH ", true))
            {
              string[] parts = SBStrUtils.__Global.StringSplit(text, ' ', true);
              if (parts.Length == 3)
                text = parts[0] + " " + parts[1] + " " + "[hidden]";
              lastCommand = text;
            }
            else
              text = "[hidden]";
          }
        }
        else
          lastCommand = text;
        if (logLines is object)
          logLines.Add("C: " + text);
        if (owner is object)
          owner.FireCommand(text);
        // Each command expects a new reply. A DATA or BDAT command starts the data phase and
        // restarts the byte count.
        replyReceived = false;
        if (SBStrUtils.__Global.StringEquals(lastCommand, "DATA") || SBStrUtils.__Global.StringStartsWith(lastCommand, "BDAT "))
        {
          sendingData = true;
          dataSize = 0L;
        }
      }
    }

    /// <summary>
    /// Normalizes a user-supplied method list: items are trimmed, blank items are skipped, and
    /// non-PLAIN/LOGIN names must be creatable as SASL clients. Names are upper-cased. Example: "
    /// login, cram-md5 " gives "LOGIN,CRAM-MD5". A list that is blank after trimming is rejected.
    /// </summary>
    protected string ValidateAuthMethods(string value)
    {
      string method = SBStrUtils.__Global.StringTrim(value);
      if (sbx240k.fo.H(method))
        sbx240k.fo.m(1048577, "No authentication method(s) specified");
      string[] methods = SBStrUtils.__Global.StringSplit(method, ',', true);
      int count = methods is object ? methods.Length : 0;
      string result = sbx240k.fo.P();
      for (int index = 0, loopTo = count - 1; index <= loopTo; index++)
      {
        method = SBStrUtils.__Global.StringTrim(methods[index]);
        if (sbx240k.fo.H(method))
          continue;
        if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
        {
          SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(method);
          if (sasl is null)
            sbx240k.fo.v(1048577, "The following authentication method is not supported: {0}", new object[] { method });
          object obj = sasl;
          sbx240k.fo.v( ref obj);
          sasl = (SBSASL.TElSASLClient)obj;
        }

        if (sbx240k.fo.H(result))
          result = SBStrUtils.__Global.StringToUpper(method);
        else
          result += "," + SBStrUtils.__Global.StringToUpper(method);
      }

      if (sbx240k.fo.H(result))
        sbx240k.fo.m(1048577, "No authentication method(s) specified");
      return result;
    }

    /// <summary>
    /// Converts "SUCCESS", "FAILURE" and "DELAY" items into the 1/2/4 bit set. Example:
    /// "SUCCESS,DELAY" gives 5. Any other item goes to fo.v with an error message.
    /// </summary>
    protected short ParseDsnOptions(string value)
    {
      short options = 0;
      string option = sbx240k.fo.g(value);
      if (sbx240k.fo.H(option))
        return options;
      string[] parts = SBStrUtils.__Global.StringSplit(option, ',', true);
      string[] items = parts;
      int itemCount = items is null ? 0 : items.Length;
      int count = itemCount;
      for (int index = 0, loopTo = count - 1; index <= loopTo; index++)
      {
        option = sbx240k.fo.g(parts[index]);
        if (sbx240k.fo.e(option, "SUCCESS"))
          options |= 1;
        else if (sbx240k.fo.e(option, "FAILURE"))
          options |= 2;
        else if (sbx240k.fo.e(option, "DELAY"))
          options |= 4;
        else
          sbx240k.fo.v(1048577, "Unsupported DSN options value: {0}", new object[] { option });
      }

      return options;
    }

    /// <summary>
    /// Maps "headers" to 2 and "full" to 1; any other text is set to 1 and then goes to fo.v with
    /// an error message.
    /// </summary>
    protected short ParseDsnReturnInfo(string value)
    {
      short Result;
      string info = sbx240k.fo.g(value);
      if (sbx240k.fo.e(info, "headers"))
        Result = 2;
      else if (sbx240k.fo.e(info, "full"))
        Result = 1;
      else
      {
        Result = 1;
        sbx240k.fo.v(1048577, "Unsupported value for DSN return info: {0}", new object[] { info });
      }

      return Result;
    }

    /// <summary>
    /// "none" gives 0, "full" gives 2, and "default" or a value that passes fo.H gives 1; anything
    /// else goes to fo.m with "Invalid value".
    /// </summary>
    protected int ParseLogDetails(string value)
    {
      int details = 0;
      if (sbx240k.fo.e(value, "none"))
        details = 0;
      else if (sbx240k.fo.H(value) || sbx240k.fo.e(value, "default"))
        details = 1;
      else if (sbx240k.fo.e(value, "full"))
        details = 2;
      else
        sbx240k.fo.m(1048580, "Invalid value");
      return details;
    }

    /// <summary>
    /// Appends a trailing comma after each set option and then removes the last character. Example:
    /// 5 gives "SUCCESS,DELAY," and then "SUCCESS,DELAY". The early return for 0 keeps StringRemove
    /// from being called on an empty result.
    /// </summary>
    protected string FormatDsnOptions(short options)
    {
      string result = sbx240k.fo.P();
      if (options == 0)
        return result;
      if ((1 & options) > 0)
        result += "SUCCESS" + ",";
      if ((2 & options) > 0)
        result += "FAILURE" + ",";
      if ((4 & options) > 0)
        result += "DELAY" + ",";
      string text = result;
      string lengthSource = result;
      return SBStrUtils.__Global.StringRemove(text, (lengthSource is object ? lengthSource.Length : 0) - 1, 1);
    }

    /// <summary>
    /// Any value other than 1, including the default 2, is reported as "HEADERS".
    /// </summary>
    protected string FormatDsnReturnInfo(short info)
    {
      if (info == 1)
        return "FULL";
      else
        return "HEADERS";
    }

    protected string FormatLogDetails(int details)
    {
      switch (details)
      {
        case 0:
          {
            return "none";
          }

        case 1:
          {
            return "default";
          }

        case 2:
          {
            return "full";
          }
      }

      return "";
    }

    /// <summary>
    /// Named property read. Matching names return the stored option converted through the BM
    /// metaclass; all other names are passed to the base class.
    /// </summary>
    protected override string Ah(string name)
    {
      sbx240k.AXQ self = this;
      if (sbx240k.fo.e(name, "Authentications"))
        return authMethods;
      if (sbx240k.fo.e(name, "BinaryChunkSize"))
        return BM().Bw(binaryChunkSize);
      if (sbx240k.fo.e(name, "BinaryMode"))
        return BM().Bw(binaryMode);
      if (sbx240k.fo.e(name, "DSNOptions"))
        return BM().Bw(self.FormatDsnOptions(dsnOptions));
      if (sbx240k.fo.e(name, "DSNReturnInfo"))
        return BM().Bw(self.FormatDsnReturnInfo(dsnReturnInfo));
      if (sbx240k.fo.e(name, "ForceLogin"))
        return BM().Bw(forceLogin);
      if (sbx240k.fo.e(name, "RemoveBCC"))
        return BM().Bw(removeBcc);
      if (sbx240k.fo.e(name, "SendBufferSize"))
        return BM().Bw(sendBufferSize);
      if (sbx240k.fo.e(name, "SessionLogDetails"))
        return self.FormatLogDetails(logDetails);
      if (sbx240k.fo.e(name, "TempPath"))
        return BM().Bw(tempPath);
      return base.Ah(name);
    }

    /// <summary>
    /// Named property write, the mirror of Ah: Authentications, DSNOptions and DSNReturnInfo are
    /// validated and parsed, the rest are converted through BM. Unmatched names go to the base
    /// class.
    /// </summary>
    protected override void o(string name, string value)
    {
      sbx240k.AXQ self = this;
      if (sbx240k.fo.e(name, "Authentications"))
        authMethods = self.ValidateAuthMethods(BM().u(value));
      else if (sbx240k.fo.e(name, "BinaryChunkSize"))
        binaryChunkSize = BM().q(value);
      else if (sbx240k.fo.e(name, "BinaryMode"))
        binaryMode = BM().y(value);
      else if (sbx240k.fo.e(name, "DSNOptions"))
        dsnOptions = self.ParseDsnOptions(BM().u(value));
      else if (sbx240k.fo.e(name, "DSNReturnInfo"))
        dsnReturnInfo = self.ParseDsnReturnInfo(BM().u(value));
      else if (sbx240k.fo.e(name, "ForceLogin"))
        forceLogin = BM().y(value);
      else if (sbx240k.fo.e(name, "RemoveBCC"))
        removeBcc = BM().y(value);
      else if (sbx240k.fo.e(name, "SendBufferSize"))
        sendBufferSize = BM().q(value);
      else if (sbx240k.fo.e(name, "SessionLogDetails"))
        logDetails = self.ParseLogDetails(value);
      else if (sbx240k.fo.e(name, "TempPath"))
        tempPath = BM().u(value);
      else
        base.o(name, value);
    }

    protected override void Bh()
    {
      sbx240k.AXQ self = this;
      base.Bh();
      self.ResetSettings();
    }

    /// <summary>
    /// The owner is kept only when it is an AXB; otherwise every Fire call is skipped. serverInfo
    /// is created here once and refilled per session.
    /// </summary>
    public AXQ(object owner, object context)
    : base(owner, context)
    {
      sbx240k.AXQ self = this;
      if (owner is sbx240k.AXB)
        this.owner = (sbx240k.AXB)owner;
      client = null;
      logLines = null;
      message = null;
      serverInfo = new sbx240k.AXp();
      this.ere.jK(this.GetBytesSent);
      this.ere.ja(this.GetBytesReceived);
      self.ResetSettings();
    }

    /// <summary>
    /// The finally ensures message and serverInfo go through fo.v and the base teardown runs even
    /// if closing the client throws.
    /// </summary>
    public override void BV()
    {
      sbx240k.AXQ self = this;
      try
      {
        self.CloseClient(true);
      }
      finally
      {
        object obj = message;
        sbx240k.fo.v( ref obj);
        message = (sbx240k.ABr)obj;
        obj = this.serverInfo;
        sbx240k.fo.v( ref obj);
        this.serverInfo = (sbx240k.AXp)obj;
        base.BV();
      }
    }

    /// <summary>
    /// Connects to host and port. A failure to open closes the half-built client before passing the
    /// error to IM.Qp. On success it records server capabilities and may log in.
    /// </summary>
    public void g(string host, int port)
    {
      sbx240k.AXQ self = this;
      if (client is object)
        sbx240k.fo.m(1048579, "The component is already connected");
      self.SetupClient(host, port);
      self.m(0, "SMTPClient.BeforeConnect.Client", client);
      try
      {
        client.Open();
      }
      catch (Exception error)
      {
        try
        {
          self.CloseClient(true);
        }
        catch (Exception)
        {
        }
        sbx240k.IM.Qp(error);
      }

      self.AfterOpen();
      serverInfo.Bf(client);
      self.m(0, "SMTPClient.AfterConnect.Client", client);
      // Because & binds tighter than |, this reads as (forceLogin and the username check) or the
      // token check, so the token check alone is enough to start Authenticate.
      if (forceLogin & sbx240k.fo.H(username) == false | sbx240k.fo.H(oauthToken) == false)
        self.Authenticate();
    }

    public void O()
    {
      sbx240k.AXQ self = this;
      self.CloseClient(false);
    }

    /// <summary>
    /// Sends a file as a raw message; the stream opened by IM.Bw goes through fo.v in a finally
    /// whether or not Send succeeds.
    /// </summary>
    public void g(string fileName)
    {
      sbx240k.AXQ self = this;
      if (sbx240k.fo.H(fileName))
        sbx240k.fo.m(1048577, "The filename is not set");
      self.CheckConnected();
      try
      {
        System.IO.Stream stream = sbx240k.IM.Bw(fileName);
        {
          void Finally3()
          {
            object obj = stream;
            sbx240k.fo.v( ref obj);
            stream = (System.IO.Stream)obj;
          }

          try
          {
            client.Send(stream);
          }
          finally
          {
            Finally3();
          }
        }
      }
      catch (sbx240k.fI)
      {
        throw;
      }
      catch (Exception error)
      {
        sbx240k.IM.Qp(error);
      }
    }

    /// <summary>
    /// Serializes the stored message with an ABC writer and sends it. With a temp path it writes to
    /// a GUID-named file, sends through g(fileName), and passes the path to fo.HE in a finally.
    /// Otherwise it writes to memory and sends through J.
    /// </summary>
    public void e()
    {
      sbx240k.AXQ self = this;
      if (message is null)
        sbx240k.fo.m(1048578, "No mail message has been provided");
      self.CheckConnected();
      try
      {
        string fileName;
        sbx240k.ABC writer;
        object obj;
        if (!sbx240k.fo.H(tempPath))
        {
          fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
          try
          {
            writer = new sbx240k.ABC(null, null);
            {
              void Finally4()
              {
                obj = writer;
                sbx240k.fo.v( ref obj);
                writer = (sbx240k.ABC)obj;
              }

              try
              {
                writer.yl(message);
                writer.O(fileName);
              }
              finally
              {
                Finally4();
              }
            }

            self.g(fileName);
          }
          finally
          {
            sbx240k.fo.HE(fileName);
          }
        }
        else
        {
          System.IO.Stream stream = new System.IO.MemoryStream();
          {
            void Finally5()
            {
              obj = stream;
              sbx240k.fo.v( ref obj);
              stream = (System.IO.Stream)obj;
            }

            try
            {
              writer = new sbx240k.ABC(null, null);
              {
                void Finally6()
                {
                  obj = writer;
                  sbx240k.fo.v( ref obj);
                  writer = (sbx240k.ABC)obj;
                }

                try
                {
                  writer.yl(message);
                  writer.K(stream);
                }
                finally
                {
                  Finally6();
                }
              }

              // The writer leaves the position at the end of the stream, so the stream is rewound
              // for Send to read it from the start.
              SBStreams.__Global.StreamRewind(stream);
              self.J(stream);
            }
            finally
            {
              Finally5();
            }
          }
        }
      }
      catch (sbx240k.fI)
      {
        throw;
      }
      catch (Exception error)
      {
        sbx240k.IM.Qp(error);
      }
    }

    public void J(System.IO.Stream stream)
    {
      sbx240k.AXQ self = this;
      if (stream is null)
        sbx240k.fo.m(1048577, "No input stream provided");
      self.CheckConnected();
      try
      {
        client.Send(stream);
      }
      catch (Exception error)
      {
        sbx240k.IM.Qp(error);
      }
    }

    /// <summary>
    /// Sends the given bytes as the message through a stream built by IM.BG, which goes through
    /// fo.v after sending.
    /// </summary>
    public void u(byte[] data)
    {
      sbx240k.AXQ self = this;
      self.CheckConnected();
      try
      {
        System.IO.Stream stream = sbx240k.IM.BG(data);
        {
          void Finally7()
          {
            object obj = stream;
            sbx240k.fo.v( ref obj);
            stream = (System.IO.Stream)obj;
          }

          try
          {
            client.Send(stream);
          }
          finally
          {
            Finally7();
          }
        }
      }
      catch (sbx240k.fI)
      {
        throw;
      }
      catch (Exception error)
      {
        sbx240k.IM.Qp(error);
      }
    }

    public string y()
    {
      return oauthToken;
    }

    public string s()
    {
      return domain;
    }

    public sbx240k.ABr N()
    {
      return message;
    }

    public string J()
    {
      return password;
    }

    public sbx240k.AXp g()
    {
      return serverInfo;
    }

    /// <summary>
    /// While a session log list exists, the text is refreshed from it; after CloseClient the saved
    /// copy is returned.
    /// </summary>
    public string bX()
    {
      if (logLines is object)
        sessionLog = logLines.Text;
      return sessionLog;
    }

    public string bb()
    {
      return username;
    }

    public void W(string value)
    {
      oauthToken = value;
    }

    public void sC(string value)
    {
      domain = value;
    }

    /// <summary>
    /// Keeps its own ABr and copies the given message into it with Ad rather than holding the
    /// caller's object. Passing the current reference does nothing, and passing null drops the
    /// stored message.
    /// </summary>
    public void ss(sbx240k.ABr value)
    {
      if (value == message)
        return;
      if (value is null)
      {
        object obj = message;
        sbx240k.fo.v( ref obj);
        message = (sbx240k.ABr)obj;
      }
      else
      {
        if (message is null)
          message = new sbx240k.ABr();
        message.Ad(value);
      }
    }

    /// <summary>
    /// sM and sN also update a live client, so new credentials affect the next login of the current
    /// session.
    /// </summary>
    public void sM(string value)
    {
      password = value;
      if (client is object)
        client.Password = value;
    }

    public void sN(string value)
    {
      username = value;
      if (client is object)
        client.Username = value;
    }

    public override sbx240k.fj.wB BM()
    {
      return wI.instance;
    }

    private bool ContainsMethod(string method, string[] methods)
    {
      bool Result = default;
      bool found = true;
      string[] items = methods;
      int count = items is null ? 0 : items.Length;
      for (int index = 0, loopTo = count - 1; index <= loopTo; index++)
      {
        if (sbx240k.fo.e(method, methods[index]))
        {
          Result = found;
          return Result;
        }
      }

      Result = false;
      return Result;
    }

    private bool IsSupported(string method, string[] methods)
    {
      bool Result = default;
      bool found = true;
      string[] items = methods;
      int count = items is null ? 0 : items.Length;
      for (int index = 0, loopTo = count - 1; index <= loopTo; index++)
      {
        if (sbx240k.fo.e(method, methods[index]))
        {
          Result = found;
          return Result;
        }
      }

      Result = false;
      return Result;
    }

    /// <summary>
    /// Returns the first preferred name that the supported list also contains, so the client's
    /// order wins. Example: preferred "SCRAM-SHA-256,CRAM-MD5,PLAIN" with server "PLAIN,CRAM-MD5"
    /// gives CRAM-MD5. With no match, fo.P() is returned.
    /// </summary>
    private string SelectMethod(string[] preferred, string[] supported)
    {
      sbx240k.AXQ self = this;
      string[] items = preferred;
      int count = items is null ? 0 : items.Length;
      for (int index = 0, loopTo = count - 1; index <= loopTo; index++)
      {
        if (self.IsSupported(preferred[index], supported))
        {
          string method = preferred[index];
          return method;
        }
      }

      return sbx240k.fo.P();
    }
  }

  /// <summary>
  /// POP3 server capability snapshot. The extension bits are: APOP 1, EXPIRE 2, IMPLEMENTATION 4,
  /// LOGIN-DELAY 8, RESP-CODES 16, SASL 32, TOP 64, UIDL 128, USER 256. Example: TOP plus UIDL
  /// gives 192.
  /// </summary>
  public class AXX
  : sbx240k.fh
  {
    protected internal bool available;
    protected internal int expire;
    protected internal long extensions;
    protected internal int loginDelay;
    protected internal string implementation;
    protected internal string saslMechanisms;

    protected internal void XX()
    {
      available = false;
      // -1 is the reset value of expire; b replaces it with the client's value.
      expire = -1;
      extensions = 0L;
      loginDelay = 0;
      implementation = sbx240k.fo.P();
      saslMechanisms = sbx240k.fo.P();
    }

    /// <summary>
    /// Any non-null client marks the snapshot available; the expire, delay and implementation
    /// values are copied whatever the flags say.
    /// </summary>
    protected internal void b(SBPOP3Client.TElPOP3Client client)
    {
      sbx240k.AXX self = this;
      self.XX();
      if (client is null)
        return;
      available = true;
      if (client.ExtAPOPSupported)
        extensions |= 1L;
      if (client.ExtEXPIRESupported)
        extensions |= 2L;
      if (client.ExtIMPLEMENTATIONSupported)
        extensions |= 4L;
      if (client.ExtLOGIN_DELAYSupported)
        extensions |= 8L;
      if (client.ExtRESP_CODESSupported)
        extensions |= 16L;
      if (client.ExtSASLSupported)
      {
        extensions |= 32L;
        saslMechanisms = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
      }

      if (client.ExtTOPSupported)
        extensions |= 64L;
      if (client.ExtUIDLSupported)
        extensions |= 128L;
      if (client.ExtUSERSupported)
        extensions |= 256L;
      expire = client.ExtExpire;
      loginDelay = client.ExtLoginDelay;
      implementation = client.ExtImplementation;
    }

    /// <summary>
    /// Copies every field from another AXX. A null source resets, and a source of another type goes
    /// to fo.x.
    /// </summary>
    public override void Ad(sbx240k.fh source)
    {
      sbx240k.AXX self = this;
      if (source is null)
      {
        self.XX();
        return;
      }

      if (!(source is sbx240k.AXX))
        sbx240k.fo.x();
      base.Ad(source);
      available = ((sbx240k.AXX)(source as sbx240k.AXX)).available;
      expire = ((sbx240k.AXX)(source as sbx240k.AXX)).expire;
      extensions = ((sbx240k.AXX)(source as sbx240k.AXX)).extensions;
      loginDelay = ((sbx240k.AXX)(source as sbx240k.AXX)).loginDelay;
      implementation = ((sbx240k.AXX)(source as sbx240k.AXX)).implementation;
      saslMechanisms = ((sbx240k.AXX)(source as sbx240k.AXX)).saslMechanisms;
    }

    public override sbx240k.fh BU()
    {
      return new AXX();
    }

    public AXX()
    {
      sbx240k.AXX self = this;
      self.XX();
    }

    public override void BV()
    {
      base.BV();
    }

    public bool Xw()
    {
      return available;
    }

    public long XY()
    {
      return extensions;
    }

    public int Xk()
    {
      return expire;
    }

    public int Xn()
    {
      return loginDelay;
    }

    public string XG()
    {
      return implementation;
    }

    public string Xt()
    {
      return saslMechanisms;
    }
  }

  /// <summary>
  /// List type whose element factory BC creates AXX items and whose Bd creates another AXw.
  /// </summary>
  public class AXw
  : sbx240k.fM,
  System.Collections.IList
  {
    public override sbx240k.fM Bd()
    {
      return new AXw();
    }

    public override sbx240k.fh BC()
    {
      return new AXX();
    }

    public AXw()
    {
    }

    public override void BV()
    {
      base.BV();
    }
  }
}
