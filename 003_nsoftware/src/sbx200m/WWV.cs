namespace sbx200m {

public class WWV : sbx200m.WXA {

  /// <summary>
  /// Set only when the constructor's first argument is a WWu; every event handler below does
  /// nothing while it is null.
  /// </summary>
  protected sbx200m.WWu component;

  protected string domain;

  /// <summary>
  /// The last command line sent, without its trailing CRLF; it is passed with each reply and each
  /// body chunk to the component, and is reset on connect and on close.
  /// </summary>
  protected string lastCommand;

  /// <summary>
  /// True from a DATA or BDAT command until the reply that follows the body. After DATA, the first
  /// reply (the go-ahead) finds replyReceived false and leaves this set. The next reply finds both
  /// flags true and clears it.
  /// </summary>
  protected bool sendingData;

  protected bool replyReceived;

  protected sbx200m.WWF message;

  protected string password;

  protected sbx200m.WWR serverInfo;

  protected string userName;

  /// <summary>
  /// Comma-separated, upper-case mechanism list in priority order, as produced by
  /// NormalizeAuthentications.
  /// </summary>
  protected string authentications;

  /// <summary>
  /// This field, binaryMode, removeBcc, sendBufferSize and domain are copied into the client only
  /// in CreateClient, so a change made while connected applies from the next connection.
  /// </summary>
  protected int binaryChunkSize;

  protected bool binaryMode;

  /// <summary>
  /// Copied to ForceAuthentication just before Login in I.
  /// </summary>
  protected bool forceLogin;

  protected bool removeBcc;

  protected int sendBufferSize;

  /// <summary>
  /// When non-empty, o writes the message to a file in this folder instead of building it in
  /// memory.
  /// </summary>
  protected string tempPath;

  protected SBSMTPClient.TElSMTPClient client;

  protected void ReadConnectionResult() {
    if (den.u == 3) {
      den.c(this.client.WebTunnelResponseHeaders.Text);
      den.N(this.client.WebTunnelResponseBody);
    }
    sbx200m.ZZ.c(this.client, dev);
  }

  protected void ApplyAuthentications() {
    if (this.client == null) {
      return;
    }
    // All three priorities are reset to zero first, so a mechanism dropped from the list is no
    // longer offered.
    this.client.AuthPlainPriority = 0;
    this.client.AuthLoginPriority = 0;
    this.client.AuthSASLPriority = 0;
    this.client.ClearSASLMechanisms();
    string[] mechanisms = SBStrUtils.__Global.StringSplit(this.authentications, ',');
    // A null split result counts as zero, and the loop is then skipped.
    int count = (mechanisms != null) ? ((System.Array) mechanisms).Length : 0;
    int last = count - 1;
    int index = 0;
    // This do-while walks index from 0 to count - 1, the same as a for loop. Earlier entries get
    // higher priorities: the default list gives LOGIN 5, PLAIN 4, DIGEST-MD5 3, CRAM-MD5 2 and
    // NTLM 1.
    if (index <= last) {
      last++;
      do {
        string mechanism = mechanisms[index];
        if (SBStrUtils.__Global.StringEquals(mechanism, @"PLAIN")) {
          this.client.AuthPlainPriority = count - index;
        } else if (SBStrUtils.__Global.StringEquals(mechanism, @"LOGIN")) {
          this.client.AuthLoginPriority = count - index;
        } else {
          // AuthSASLPriority takes the value of the first SASL mechanism in the list, which is the
          // highest of them. Each SASL mechanism is also enabled and given its own priority.
          if (this.client.AuthSASLPriority == 0) {
            this.client.AuthSASLPriority = (count - index);
          }
          this.client[mechanism] = true;
          this.client.set_SASLMechanismPriorities(mechanism, (count - index));
        }
        index++;
      } while (index != last);
    }
  }

  /// <summary>
  /// Resets command tracking so replies from a previous session are not tied to this one, then
  /// builds the client from the stored settings.
  /// </summary>
  protected void CreateClient(string address, int port) {
    this.lastCommand = sbx200m.lj.I();
    this.sendingData = false;
    this.replyReceived = false;
    this.client = new SBSMTPClient.TElSMTPClient();
    this.o(this.client);
    this.client.OnError += new SBUtils.TSBErrorEvent(this.HandleError);
    this.client.OnProgress += new SBTypes.TSBProgressEvent(this.HandleProgress);
    this.client.OnReceived += new SBUtils.TSBReceivedTextDataEvent(this.HandleReceived);
    this.client.OnSent += new SBUtils.TSBSentTextDataEvent(this.HandleSent);
    this.client.Address = address;
    this.client.AllowBinaryMode = binaryMode;
    this.client.BinaryChunkSize = binaryChunkSize;
    this.client.Domain = domain;
    this.client.Port = port;
    this.client.RemoveBCC = removeBcc;
    this.client.SendBufferSize = sendBufferSize;
    this.b(this.client);
    // Values 0 and 1 both give a plain connection. Value 2 gives explicit TLS, upgraded on the
    // open connection. Value 3 gives implicit TLS from the start. Any other value leaves UseSSL
    // untouched.
    switch (sbx200m.WSL.G(dep)) {
      case 0: {
        this.client.UseSSL = false;
        break;
      }

      case 1: {
        this.client.UseSSL = false;
        break;
      }

      case 2: {
        this.client.UseSSL = true;
        this.client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
        break;
      }

      case 3: {
        this.client.UseSSL = true;
        this.client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
        break;
      }

    }
    // This must follow the assignment of client, because ApplyAuthentications returns at once when
    // client is null.
    this.ApplyAuthentications();
    base.m();
  }

  /// <summary>
  /// Only tests that a client object exists, not that its connection is still open.
  /// </summary>
  protected void CheckConnected() {
    if (this.client == null) {
      sbx200m.lj.H(1048579, @"The client is not connected");
    }
  }

  protected override void u(string p, bool[] t) {
    if (this.component != null) {
      this.component.FireCertificateValidate(p, t);
    }
  }

  protected override void A(string p, string t, string aa, string ab, string[] ae) {
    if (this.component != null) {
      this.component.FireExternalSign(p, t, aa, ab, ae);
    }
  }

  /// <summary>
  /// Registered as a callback in the constructor; it returns 0 when no client exists, so it can be
  /// queried while disconnected.
  /// </summary>
  protected long GetBytesSent(object sender) {
    return (this.client == null) ? 0L : this.client.TotalBytesSent;
  }

  protected long GetBytesReceived(object sender) {
    return (this.client == null) ? 0L : this.client.TotalBytesReceived;
  }

  protected void HandleProgress(object sender, long total, long current, ref bool cancel) {
    if (this.component == null) {
      return;
    }
    // cancel is round-tripped through cancelHolder, so the value the component leaves there is
    // what the client sees.
    bool[] cancelHolder = sbx200m.lj.Mu(cancel);
    this.component.FireProgress(total, current, cancelHolder);
    cancel = sbx200m.lj.MV(cancelHolder);
  }

  protected void HandleError(object sender, int errorCode, bool fatal, bool remote) {
    if (this.component != null) {
      // Only the code is forwarded, with an empty description; the fatal and remote flags are
      // dropped.
      this.component.FireError(errorCode, @"");
    }
  }

  protected void HandleReceived(object sender, byte[] data) {
    if (this.component == null) {
      return;
    }
    if (this.sendingData && this.replyReceived) {
      this.sendingData = false;
    }
    this.replyReceived = true;
    string reply = SBUtils.__Global.StringOfBytes(data);
    // A single trailing CRLF is cut by keeping all but the last two characters, so "250 OK\r\n"
    // (length 8) becomes "250 OK".
    if (SBStrUtils.__Global.StringEndsWith(reply, "\r\n")) {
      int length = (reply != null) ? reply.Length : 0;
      reply = SBStrUtils.__Global.StringSubstring(reply, sbx200m.lj.J(), (length - 2));
    }
    this.component.FireCommandReply(this.lastCommand, reply);
  }

  protected void HandleSent(object sender, byte[] data) {
    if (this.component == null) {
      return;
    }
    // While body data is being sent, each chunk is reported under the DATA or BDAT command that
    // started it, and lastCommand is left unchanged.
    if (this.sendingData) {
      this.component.FireCommandData(this.lastCommand, SBUtils.__Global.StringOfBytes(data));
    } else {
      this.lastCommand = SBUtils.__Global.StringOfBytes(data);
      if (SBStrUtils.__Global.StringEndsWith(this.lastCommand, "\r\n")) {
        string command = this.lastCommand;
        int length = (command != null) ? command.Length : 0;
        this.lastCommand = SBStrUtils.__Global.StringSubstring(command, sbx200m.lj.J(), (length - 2));
      }
      this.component.FireCommand(this.lastCommand);
      // Clearing this lets HandleReceived treat the next reply as the first one after this
      // command.
      this.replyReceived = false;
      // The trailing space in "BDAT " matches BDAT with its size argument, while DATA must match
      // exactly.
      if (SBStrUtils.__Global.StringEquals(this.lastCommand, @"DATA") || SBStrUtils.__Global.StringStartsWith(this.lastCommand, @"BDAT ")) {
        this.sendingData = true;
      }
    }
  }

  /// <summary>
  /// Trims and splits the list, checks every entry other than PLAIN and LOGIN, and rejoins the
  /// entries upper-cased without spaces, so " plain, Cram-MD5 " gives "PLAIN,CRAM-MD5". The
  /// matching here ignores case, unlike in ApplyAuthentications, which relies on the upper-casing
  /// done here.
  /// </summary>
  protected string NormalizeAuthentications(string value) {
    string item = SBStrUtils.__Global.StringTrim(value);
    if (sbx200m.lj.MA(item)) {
      sbx200m.lj.H(1048577, @"No authentication method(s) specified");
    }
    string[] items = SBStrUtils.__Global.StringSplit(item, ',', true);
    int count = (items != null) ? ((System.Array) items).Length : 0;
    string result = sbx200m.lj.I();
    int last = count - 1;
    int index = 0;
    if (index <= last) {
      last++;
      do {
        item = SBStrUtils.__Global.StringTrim(items[index]);
        if (!sbx200m.lj.MA(item)) {
          if (!SBStrUtils.__Global.StringEqualsIgnoreCase(item, @"PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(item, @"LOGIN")) {
            // The SASL client created here serves only to test that the mechanism is supported,
            // and it is then passed to lj.MY.
            SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(item);
            if (saslClient == null) {
              sbx200m.lj.a(1048577, @"The following authentication method is not supported: {0}", new object[] { item });
            }
            object saslObject = saslClient;
            sbx200m.lj.MY(ref saslObject);
            saslClient = ((SBSASL.TElSASLClient) saslObject);
          }
          if (sbx200m.lj.MA(result)) {
            result = SBStrUtils.__Global.StringToUpper(item);
          } else {
            result = result + @"," + SBStrUtils.__Global.StringToUpper(item);
          }
        }
        index++;
      } while (index != last);
    }
    // Checked again after the loop, because a list made only of separators or blanks yields an
    // empty result.
    if (sbx200m.lj.MA(result)) {
      sbx200m.lj.H(1048577, @"No authentication method(s) specified");
    }
    return result;
  }

  /// <summary>
  /// Property names match without regard to case; any name not handled here is passed to the base
  /// class.
  /// </summary>
  protected override string Wh(string p) {
    if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"Authentications")) {
      return this.authentications;
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"BinaryChunkSize")) {
      return this.MG().WZ((long) this.binaryChunkSize);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"BinaryMode")) {
      return this.MG().WZ(this.binaryMode);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"ForceLogin")) {
      return this.MG().WZ(this.forceLogin);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"RemoveBCC")) {
      return this.MG().WZ(this.removeBcc);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"SendBufferSize")) {
      return this.MG().WZ((long) this.sendBufferSize);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"TempPath")) {
      return this.MG().WZ(this.tempPath);
    } else {
      return base.Wh(p);
    }
  }

  protected override void R(string p, string t) {
    if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"Authentications")) {
      // A new list goes through full normalization before it is stored, so ApplyAuthentications
      // sees only checked, upper-case names.
      this.authentications = this.NormalizeAuthentications(t);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"BinaryChunkSize")) {
      this.binaryChunkSize = this.MG().WF(t, this.binaryChunkSize);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"BinaryMode")) {
      this.binaryMode = this.MG().J(t, this.binaryMode);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"ForceLogin")) {
      this.forceLogin = this.MG().J(t, this.forceLogin);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"RemoveBCC")) {
      this.removeBcc = this.MG().J(t, this.removeBcc);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"SendBufferSize")) {
      this.sendBufferSize = this.MG().WF(t, this.sendBufferSize);
    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(p, @"TempPath")) {
      this.tempPath = this.MG().d(t);
    } else {
      base.R(p, t);
    }
  }

  public WWV(object p, object t) : base(p, t) {
    if (p is WWu) {
      component = ((WWu) p);
    }
    client = null;
    domain = sbx200m.lj.I();
    lastCommand = sbx200m.lj.I();
    sendingData = false;
    replyReceived = false;
    message = null;
    password = sbx200m.lj.I();
    serverInfo = new WWR();
    userName = sbx200m.lj.I();
    // Default order: LOGIN first, then PLAIN, then the SASL mechanisms.
    authentications = @"LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
    binaryChunkSize = 65536;
    binaryMode = false;
    forceLogin = true;
    removeBcc = true;
    sendBufferSize = 1048576;
    tempPath = sbx200m.lj.I();
    // Hooks the byte counters into dev, so the counts come from the live client whenever they are
    // asked for.
    this.dev.Tv(new sbx200m.Ze(GetBytesSent));
    this.dev.TP(new sbx200m.Ze(GetBytesReceived));
  }

  public override void MS() {
    // m runs inside try, so the message, the server info and base.MS are still handled when
    // closing fails.
    try {
      this.m();
    } finally {
      object item = message;
      sbx200m.lj.MY(ref item);
      message = ((sbx200m.WWF) item);
      item = serverInfo;
      sbx200m.lj.MY(ref item);
      serverInfo = ((sbx200m.WWR) item);
      base.MS();
    }
  }

  public void I(string p, int t) {
    if (this.client != null) {
      // Each connection needs a fresh client, so a second connect without m in between reaches
      // this check.
      sbx200m.lj.H(1048579, @"The component is already connected");
    }
    this.CreateClient(p, t);
    // Hooks registered under this name get the configured client before Open, and the AfterConnect
    // hooks get it after the server info is read.
    this.E(0, @"SMTPClient.BeforeConnect.Client", this.client);
    System.Exception error = null;
    try {
      this.client.Open();
    } catch (System.Exception openError) {
      // The open error goes to el.Al before ReadConnectionResult and the server info read.
      error = openError;
      sbx200m.el.Al(error);
    }
    this.ReadConnectionResult();
    this.serverInfo.c(this.client);
    this.E(0, @"SMTPClient.AfterConnect.Client", this.client);
    if (this.component != null) {
      this.component.FireBeforeAuth();
    }
    // Login is tried only when a user name is set. Otherwise the session stays ubribemexated.
    if (!sbx200m.lj.MA(this.userName)) {
      try {
        this.client.AllowAuthentication = true;
        this.client.ForceAuthentication = this.forceLogin;
        this.client.Username = this.userName;
        // A password beginning with "oauth:" turns on XOAUTH2. The prefix is cut off, so
        // "oauth:abc" sends "abc". Priority 100 lies above any list-derived priority unless the
        // list has 100 or more entries.
        if (!SBStrUtils.__Global.StringStartsWith(this.password, @"oauth:", true)) {
          this.client.Password = this.password;
        } else {
          this.client[@"XOAUTH2"] = true;
          this.client.set_SASLMechanismPriorities(@"XOAUTH2", 100);
          this.client.Password = SBStrUtils.__Global.StringSubstring(this.password, sbx200m.lj.J() + 6);
        }
        this.client.Login();
      } catch (System.Exception loginError) {
        error = loginError;
        sbx200m.el.Al(error);
      }
    }
  }

  /// <summary>
  /// Returns at once without a client. Otherwise it resets the server info, clears det and closes
  /// the client; a close error goes to el.Al.
  /// </summary>
  public void m() {
    if (this.client == null) {
      return;
    }
    this.serverInfo.r();
    try {
      try {
        this.det.Clear();
        this.client.Close(false);
      } catch (System.Exception closeError) {
        sbx200m.el.Al(closeError);
      }
    } finally {
      this.lastCommand = sbx200m.lj.I();
      this.sendingData = false;
      this.replyReceived = false;
      base.J();
      object item = client;
      sbx200m.lj.MY(ref item);
      client = ((SBSMTPClient.TElSMTPClient) item);
    }
  }

  /// <summary>
  /// Sends a file's content as the message. A jW passes through unchanged, and other exceptions go
  /// to el.Al.
  /// </summary>
  public void U(string p) {
    if (sbx200m.lj.MA(p)) {
      sbx200m.lj.H(1048577, @"The filename is not set");
    }
    this.CheckConnected();
    try {
      System.IO.Stream stream = sbx200m.el.U(p);
      try {
        this.client.Send(stream);
      } finally {
        object item = stream;
        sbx200m.lj.MY(ref item);
        stream = ((System.IO.Stream) item);
      }
    } catch (sbx200m.jW) {
      throw;
    } catch (System.Exception error) {
      sbx200m.el.Al(error);
    }
  }

  /// <summary>
  /// Serializes message with a WWB writer, then sends it. With tempPath set, the message goes to a
  /// file named by a GUID, which is passed to lj.DW after U returns or fails. Otherwise it is
  /// written to a memory stream.
  /// </summary>
  public void o() {
    if (this.message == null) {
      sbx200m.lj.H(1048578, @"No mail message has been provided");
    }
    this.CheckConnected();
    try {
      if (!sbx200m.lj.MA(this.tempPath)) {
        string fileName = SBStrUtils.__Global.PathConcatenate(this.tempPath, SBUtils.__Global.GenerateGUID());
        try {
          sbx200m.WWB writer = new sbx200m.WWB(null, null);
          try {
            writer.dX(this.message);
            writer.E(fileName);
          } finally {
            object item = writer;
            sbx200m.lj.MY(ref item);
            writer = ((sbx200m.WWB) item);
          }
          this.U(fileName);
        } finally {
          sbx200m.lj.DW(fileName);
        }
      } else {
        System.IO.Stream stream = new System.IO.MemoryStream();
        try {
          sbx200m.WWB writer = new sbx200m.WWB(null, null);
          try {
            writer.dX(this.message);
            writer.K(stream);
          } finally {
            object item = writer;
            sbx200m.lj.MY(ref item);
            writer = ((sbx200m.WWB) item);
          }
          // The writer leaves the stream positioned at its end, so it is rewound before Send reads
          // it from the first byte.
          SBStreams.__Global.StreamRewind(stream);
          this.o(stream);
        } finally {
          object item = stream;
          sbx200m.lj.MY(ref item);
          stream = ((System.IO.Stream) item);
        }
      }
    } catch (sbx200m.jW) {
      throw;
    } catch (System.Exception error) {
      sbx200m.el.Al(error);
    }
  }

  /// <summary>
  /// The stream belongs to the caller and is not released here. Unlike U and x, a jW raised by Send
  /// also goes to el.Al.
  /// </summary>
  public void o(System.IO.Stream p) {
    if (p == null) {
      sbx200m.lj.H(1048577, @"No input stream provided");
    }
    this.CheckConnected();
    try {
      this.client.Send(p);
    } catch (System.Exception error) {
      sbx200m.el.Al(error);
    }
  }

  /// <summary>
  /// Wraps the bytes in a stream from el.f and releases that stream after sending.
  /// </summary>
  public void x(byte[] p) {
    this.CheckConnected();
    try {
      System.IO.Stream stream = sbx200m.el.f(p);
      try {
        this.client.Send(stream);
      } finally {
        object item = stream;
        sbx200m.lj.MY(ref item);
        stream = ((System.IO.Stream) item);
      }
    } catch (sbx200m.jW) {
      throw;
    } catch (System.Exception error) {
      sbx200m.el.Al(error);
    }
  }

  public string J() {
    return this.domain;
  }

  public sbx200m.WWF y() {
    return this.message;
  }

  public string K() {
    return this.password;
  }

  public sbx200m.WWR s() {
    return this.serverInfo;
  }

  public string c() {
    return this.userName;
  }

  public void q(string p) {
    this.domain = p;
  }

  /// <summary>
  /// The same reference is a no-op. Null releases the held message. Any other message is passed to
  /// Wp on an instance this object owns, which is created first if absent.
  /// </summary>
  public void z(sbx200m.WWF p) {
    if (object.ReferenceEquals((object) p, (object) this.message)) {
      return;
    }
    if (p == null) {
      object item = this.message;
      sbx200m.lj.MY(ref item);
      this.message = ((sbx200m.WWF) item);
    } else {
      if (this.message == null) {
        this.message = new sbx200m.WWF();
      }
      this.message.Wp(p);
    }
  }

  /// <summary>
  /// Unlike domain, a new password and user name also reach a live client at once.
  /// </summary>
  public void Sf(string p) {
    this.password = p;
    if (this.client != null) {
      this.client.Password = p;
    }
  }

  public void SS(string p) {
    this.userName = p;
    if (this.client != null) {
      this.client.Username = p;
    }
  }

  public override lV.IW MG() {
    return dy.N;
  }

  /// <summary>
  /// Factory registered for this type. MG hands out the shared instance N, MO reports WWV, and i
  /// builds a new WWV from the two given arguments.
  /// </summary>
  public class dy : sbx200m.WXA.dx {
    internal static readonly sbx200m.WWV.dy N = new sbx200m.WWV.dy();

    public dy() {
    }

    public override System.Type MO() {
      return typeof(WWV);
    }

    public override object i(object p, object t) {
      return new sbx200m.WWV(p, t);
    }

    public override void MY() {
      base.MY();
    }

    public override void MB() {
      base.MB();
    }

  }

}

}
