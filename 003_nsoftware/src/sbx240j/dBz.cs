/*
 * Wraps protocol clients behind small adapter classes: a thread that runs its owner's H, a view
 * onto an SSH client's terminal settings, SMTP and POP3 capability snapshots, two collection
 * types, and the SMTP sending component dBz. dBz builds a TElSMTPClient per connection in LW,
 * opens it in fa, records server capabilities in fhn, and logs in through B by matching a
 * comma-separated preference list against the mechanisms both sides support. Every line sent or
 * received passes through LZ and LR, which keep the session log in fht, mask login lines and
 * collapse message data into a byte count. Y(bool) closes the client and keeps the final log text
 * in fho so o() can still return it after disconnect.
 */
using System;
using System.IO;

namespace sbx240J {

  /// <summary>
  /// Worker thread whose Execute calls H on the dBo owner given to the constructor.
  /// </summary>
  public class dBq : SBThreading.TElThread {

    protected dBo e;

    ///' <summary>
    ///' Thread function.
    ///' </summary>
    protected override void Execute() {
      // Every exception from the owner's work is caught and dropped, so it never leaves the
      // thread.
      try {
        e.H();
      }
      catch (System.Exception) {
      }
    }

    public dBq(dBo owner) : base (true) {
      e = owner;
    }
    /// <summary>
    /// The single instance j reports typeof(dBq), and GetMetaClass returns that same instance for
    /// every dBq.
    /// </summary>
    public class WR : SBThreading.TElThread.MetaClass {
      internal static readonly WR j = new WR();
      public WR() { }

      public override System.Type get_ActualType() { return typeof(dBq); }
    }

    public override SBThreading.TElThread.MetaClass GetMetaClass() {
      return dBq.WR.j;
    }
  }

  /// <summary>
  /// Reads and writes the terminal settings of the SSH client passed in. Each getter returns 0 or
  /// an empty string, and each setter does nothing, once no client or terminal info is held, for
  /// instance after fy has cleared them.
  /// </summary>
  public class dBN : ak, ddm {
    protected SBSimpleSSH.TElSimpleSSHClient e;
    protected SBSSHTerm.TElTerminalInfo a;
    protected byte[] fhi = new byte[  0];
    internal static int[] Jv;

    /// <summary>
    /// Terminal info is fetched once here, so a null client leaves both fields null and every
    /// accessor takes its fallback branch.
    /// </summary>
    public dBN(SBSimpleSSH.TElSimpleSSHClient client) {
      e = client;
      if (e != null)
        this.a = e.TerminalInfo;
      else
        this.a = null;
    }

    public override void fy() {
      e = null;
      this.a = null;
      base.fy();
    }

    public int CS() {
      if (this.a != null)
        return this.a.Cols;
      else
        return 0;
    }

    public void fb(int value) {
      if (this.a != null)
        this.a.Cols = value;
    }

    public int Cu() {
      if (this.a != null)
        return this.a.Rows;
      else
        return 0;
    }

    public void fg(int value) {
      if (this.a != null)
        this.a.Rows = value;
    }

    public int CX() {
      if (this.a != null)
        return this.a.Width;
      else
        return 0;
    }

    public void fP(int value) {
      if (this.a != null)
        this.a.Width = value;
    }

    public int CK() {
      if (this.a != null)
        return this.a.Height;
      else
        return 0;
    }

    public void fN(int value) {
      if (this.a != null)
        this.a.Height = value;
    }

    /// <summary>
    /// Environment text comes from the client e itself, not from its terminal info.
    /// </summary>
    public string CW() {
      if (e != null)
        return e.Environment.Text;
      else
        return "";
    }

    public void fy(string value) {
      if (e != null)
        e.Environment.Text = value;
    }

    public string CR() {
      string result = default(string);
      return result;
    }

    public void fQ(string value) {
    }
    public string CZ() {
      if (this.a != null)
        return this.a.TerminalType;
      else
        return "";
    }

    public void fh(string value) {
      if (this.a != null)
        this.a.TerminalType = value;
    }

    public bool da() {
      if (e != null)
        return e.RequestTerminal;
      else
        return false;
    }

    public void fE(bool value) {
      if (e != null)
        e.RequestTerminal = value;
    }
    public byte[] dL() {
      return fhi;
    }

    public void fj(byte[] value) {
      fhi = ap.CS(value);
    }
  }

  /// <summary>
  /// Snapshot of an SMTP server's capabilities: Q records EHLO support, fhj is a bit set of
  /// advertised extensions, M the maximum message size and w the comma-joined SASL mechanism list.
  /// </summary>
  public class dBR : ai {

    protected internal bool Q = false;
    protected internal long fhj = 0;
    protected internal int M = 0;
    protected internal string w = "";

    /// <summary>
    /// Y, LQ with a null source and the constructor all start from here, so no flag from an earlier
    /// capture survives.
    /// </summary>
    protected internal void m() {
      Q = false;
      fhj = 0;
      M = 0;
      w = ap.CX();
    }

    protected internal void Y(SBSMTPClient.TElSMTPClient client) {
      m();
      if (client == null)
        return;
      // Extension bits, size and SASL list are read only when EHLO is supported; otherwise fhj and
      // M stay 0.
      Q = client.ExtensionEHLOSupported;
      if (Q) {
        // Bits: 1 AUTH LOGIN, 2 AUTH PLAIN, 4 BINARY, 8 CHUNKING, 16 DSN, 32 SASL, 64 SIZE, 128
        // status codes; a server offering LOGIN, PLAIN and SIZE gives 1 | 2 | 64 = 67.
        if (client.ExtensionAuthLoginSupported) fhj |= 1;
        if (client.ExtensionAuthPlainSupported) fhj |= 2;
        if (client.ExtensionBinarySupported) fhj |= 4;
        if (client.ExtensionChunkingSupported) fhj |= 8;
        if (client.ExtensionDSNSupported) fhj |= 16;
        if (client.ExtensionSASLLoginSupported) {
          fhj |= 32;
          w = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
        }
        if (client.ExtensionSizeSupported) fhj |= 64;
        if (client.ExtensionStatusCodesSupported) fhj |= 128;
        M = client.MaxMessageSize;
      }
    }

    ///' <summary>
    ///' Assigns a value to the current instance.
    ///' </summary>
    ///' <param name="source">Source instance.</param>
    public override void LQ(ai source) {
      // A null source resets this snapshot instead of copying from it.
      if (source == null) {
        m();
        return;
      }
      if (!(source is dBR))
        ap.dL();

      base.LQ(source);

      Q = (source as dBR).Q;
      fhj = (source as dBR).fhj;
      M = (source as dBR).M;
      w = (source as dBR).w;
    }

    ///' <summary>
    ///' Creates a copy of the instance.
    ///' </summary>
    ///' <returns>Instance copy.</returns>
    public override ai fN() {
      return new dBR();
    }

    public dBR() {
      m();
    }

    public override void fy() {
      base.fy();
    }

    public bool G() {
      return Q;
    }

    public long c() {
      return fhj;
    }

    public int o() {
      return M;
    }

    public string e() {
      return w;
    }
  }

  /// <summary>
  /// Collection whose fh factory creates dBR items, so the entries it builds are SMTP capability
  /// snapshots.
  /// </summary>
  public class dBE : aV, System.Collections.IList {

    ///' <summary>
    ///' Creates a copy of the instance.
    ///' </summary>
    ///' <returns>Instance copy.</returns>
    public override aV fQ() {
      return new dBE();
    }

    ///' <summary>
    ///' Creates an instance of item.
    ///' </summary>
    ///' <returns>Instance object.</returns>
    public override ai fh() {
      return new dBR();
    }

    public dBE(): base() {
    }
    public override void fy() {
      base.fy();
    }
  }

  /// <summary>
  /// SMTP sending component: fhs is the live client (null while disconnected), fhl the message to
  /// send, fhn the capability snapshot, fht the session log and P the optional owner that receives
  /// events; most other fields are settings read and written by name in Lj and u.
  /// </summary>
  public class dBz : ddw {
    protected dBa P;
    protected string r = "";
    protected string A = "";
    protected string fhk = "";
    /// <summary>
    /// a is true while message data is being sent, L is true once a reply has arrived since the
    /// last command; LZ and LR use the pair to find where a data phase ends.
    /// </summary>
    protected bool a = false;
    protected bool L = false;
    protected dxU fhl;
    protected long g = 0;
    protected string fhm = "";
    protected dBR fhn;
    protected string fho = "";
    protected string e = "";
    /// <summary>
    /// f is true only while B runs, which is how LZ knows to mask what is sent.
    /// </summary>
    protected bool f = false;
    /// <summary>
    /// Preference order tried left to right in B; Reset restores this same list.
    /// </summary>
    protected string b = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
    protected int I = 65536;
    protected bool C = false;
    protected short j = 0;
    protected short l = 2;
    protected bool d = true;
    protected bool fhp = true;
    protected int fhq = 1048576;
    /// <summary>
    /// Session log detail from H(string): 0 none, 1 default, 2 full; 2 also turns off masking of
    /// login lines.
    /// </summary>
    protected int y = 1;
    protected string fhr = "";
    protected SBSMTPClient.TElSMTPClient fhs;
    protected SBStringList.TElStringList fht;

    /// <summary>
    /// Returns every setting to its default: the open connection is closed first with errors
    /// ignored, the held message is dropped through dY(null), and each option gets the same value
    /// as its field initializer.
    /// </summary>
    private void Reset() {
      try {
        Y(true);
      }
      catch (System.Exception) {
      }
      dY(null);
      r = ap.CX();
      A = ap.CX();
      fhk = ap.CX();
      this.a = false;
      L = false;
      fhm = ap.CX();
      fho = ap.CX();
      e = ap.CX();
      b = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
      I = 65536;
      C = false;
      this.j = 0;
      l = 2;
      d = true;
      fhp = true;
      fhq = 1048576;
      y = 1;
      fhr = ap.CX();
    }

    protected void x() {
      if (ewx.L == 3) {
        ewx.o(fhs.WebTunnelResponseHeaders.Text);
        ewx.A(fhs.WebTunnelResponseBody);
      }
      zT.Y(fhs, exf);
    }

    /// <summary>
    /// Logs in on the open connection. Each pass of the loop configures fhs for one mechanism and
    /// calls Login; on success fhn is refreshed from the client and P is told which mechanism
    /// worked.
    /// </summary>
    protected void B() {
      // U lists the mechanisms both sides can use; an empty list goes to ap.LS with code 169990
      // before any attempt.
      string supported = U();
      if (ap.fb(supported))
        ap.LS(169990, "No authentication methods supported by both the client and the server");

      string[] serverMechanisms = SBStrUtils.__Global.StringSplit(supported, ',', true);
      string[] preferred;

      /* Put XOAUTH2 first when a token is set and the server supports it. */
      if (!ap.fb(r) && IsMechanismSupported("XOAUTH2", serverMechanisms)) {
        preferred = SBStrUtils.__Global.StringSplit(b, ',', true);
        if (!ContainsMechanism("XOAUTH2", preferred))
          b = "XOAUTH2," + b;
      }

      if (P != null)
        P.FireAuthStart(supported);

      fhs.AllowAuthentication = true;
      fhs.ForceAuthentication = d;

      // f stays true until the finally below, across every attempt, so LZ masks the whole login
      // exchange even when an attempt fails.
      f = true;
      try {
        while (true) {
          // b is split again on every pass, so a change to b between attempts changes which
          // mechanism is chosen next.
          preferred = SBStrUtils.__Global.StringSplit(b, ',', true);
          // The first entry of b found among the server mechanisms wins: with b "CRAM-MD5,LOGIN"
          // and a server list "PLAIN,LOGIN" the pick is LOGIN.
          string mechanism = SelectMechanism(preferred, serverMechanisms);

          fhs.Username = e;
          fhs.Password = ap.CX();
          // All priorities are zeroed and SASL mechanisms cleared first, so only the chosen
          // mechanism has priority 10 and no earlier pass leaves another enabled.
          fhs.AuthPlainPriority = 0;
          fhs.AuthLoginPriority = 0;
          fhs.AuthSASLPriority = 0;
          fhs.ClearSASLMechanisms();
          if (SBStrUtils.__Global.StringEqualsIgnoreCase(mechanism, "PLAIN")) {
            fhs.AuthPlainPriority = 10;
            fhs.Password = fhm;
          }
          else {
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(mechanism, "LOGIN")) {
              fhs.AuthLoginPriority = 10;
              fhs.Password = fhm;
            }
            else {
              fhs.AuthSASLPriority = 10;
              fhs[mechanism] = true;
              fhs.set_SASLMechanismPriorities(mechanism, 10);
              // XOAUTH2 takes r as its password; every other mechanism, PLAIN and LOGIN included,
              // uses fhm.
              if (SBStrUtils.__Global.StringEqualsIgnoreCase(mechanism, "XOAUTH2"))
                fhs.Password = r;
              else
                fhs.Password = fhm;
            }
          }

          try {
            Y(0, "SMTPClient.BeforeLogin.Client", fhs);
            fhs.Login();
            fhn.Y(fhs);
            if (P != null)
              P.FireAuthSucceeded(mechanism);
            return;
          }
          catch (SBBaseClasses.ESecureBlackboxError ex) {
            if (P == null)
              EV.jS(ex);

            // FireAuthFailed gets the mechanism, the supplementary error code when nonzero or else
            // the main code, the message, the server's last reply and a one-element retry array
            // starting false; the value read back through ap.CL decides whether EV.jS gets the
            // exception or the loop tries again.
            bool[] retry = ap.Ca(false);
            int errorCode;
            if (ex.SupplErrorCode != 0)
              errorCode = ex.SupplErrorCode;
            else
              errorCode = ex.ErrorCode;
            P.FireAuthFailed(mechanism, errorCode, ex.Message, fhs.LastReply, retry);
            if (! ap.CL(retry))
              EV.jS(ex);
          }
          catch (System.Exception ex) {
            // Exceptions that are not ESecureBlackboxError get no retry offer and go straight to
            // EV.jS.
            EV.jS(ex);
          }
        }
      }
      finally {
        f = false;
      }
    }

    /// <summary>
    /// Builds a fresh client for host and port from the current settings without opening it;
    /// per-connection command and log state is cleared first so nothing carries over from a
    /// previous session.
    /// </summary>
    protected void LW(string host, int port) {
      f = false;
      fhk = ap.CX();
      this.a = false;
      L = false;
      fho = ap.CX();

      // With detail level 0 any existing log list is passed to ap.fQ and none is made; otherwise
      // the list is created or emptied, so each connection starts a new log.
      if (y == 0) {
        object obj = fht;
        ap.fQ(ref obj);
        fht = (SBStringList.TElStringList)obj;
      }
      else
        if (fht == null)
          fht = new SBStringList.TElStringList();
        else
          fht.Clear();

      fhs = new SBSMTPClient.TElSMTPClient();
      c((SBSimpleSSL.TElCustomSimpleSSLClient)fhs);

      /* Set event handlers */
      fhs.OnError += new SBUtils.TSBErrorEvent(u);
      // Received replies go to LR and sent lines to LZ, the two handlers that keep the session
      // log.
      fhs.OnProgress += new SBTypes.TSBProgressEvent(S);
      fhs.OnReceived += new SBUtils.TSBReceivedTextDataEvent(this.LR);
      fhs.OnSent += new SBUtils.TSBSentTextDataEvent(LZ);

      /* Set required parameters */
      ((SBSimpleSSL.TElSimpleSSLClient)fhs).Address = host;
      fhs.AllowBinaryMode = C;
      fhs.BinaryChunkSize = I;
      fhs.Domain = A;
      fhs.DSNOptions = this.j;
      fhs.DSNReturnType = l;
      ((SBSimpleSSL.TElSimpleSSLClient)fhs).Port = port;
      fhs.RemoveBCC = fhp;
      fhs.SendBufferSize = fhq;

      H((SBSimpleSSL.TElCustomSimpleSSLClient)fhs);

      /* Proceed to specific protocol settings */
      switch (ewz.f) {
        // Value 0 picks TLS by port: 465 implicit, 587 explicit, any other port none; values 1, 2
        // and 3 force none, explicit and implicit whatever the port.
        case 0 :
          if (port == 465) {
            fhs.UseSSL = true;
            fhs.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
          }
          else if (port == 587) {
            fhs.UseSSL = true;
            fhs.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
          }
          else
            fhs.UseSSL = false;
          break;
        case 1 :
          fhs.UseSSL = false;
          break;
        case 2 :
          fhs.UseSSL = true;
          fhs.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
          break;
        case 3 :
          fhs.UseSSL = true;
          fhs.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
          break;
      }

      ((ddw)this).c();
    }

    /// <summary>
    /// Check run by every send method: fhs is non-null only between LW and Y(bool).
    /// </summary>
    protected void m() {
      if (fhs == null)
        ap.LS(1048579, "The client is not connected");
    }

    /// <summary>
    /// A server offering SASL "CRAM-MD5,FOO" where only CRAM-MD5 yields a SASL client, plus AUTH
    /// LOGIN, gives "CRAM-MD5,LOGIN"; LOGIN and PLAIN are always appended after the SASL names.
    /// </summary>
    protected string U() {
      string result = ap.CX();
      string[] mechanisms = fhs.ExtSASLMechanisms;
      int count = mechanisms != null ? mechanisms.Length : 0;

      for (int index = 0; index < count; index++) {
        SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(mechanisms[index]);
        if (saslClient != null) {
          object obj = saslClient;
          ap.fQ(ref obj);
          saslClient = (SBSASL.TElSASLClient)obj;
          if (ap.fb(result))
            result = mechanisms[index];
          else
            result = result + "," + mechanisms[index];
        }
      }

      if (fhs.ExtensionAuthLoginSupported)
        if (ap.fb(result))
          result = "LOGIN";
        else
          result += ",LOGIN";
      if (fhs.ExtensionAuthPlainSupported)
        if (ap.fb(result))
          result = "PLAIN";
        else
          result += ",PLAIN";
      return result;
    }

    /// <summary>
    /// forced is passed to Close. Capabilities are cleared before closing, and the finally block
    /// runs even when Close fails, so command state, log and client are still released.
    /// </summary>
    protected void Y(bool forced) {
      if (fhs == null)
        return;

      fhn.m();
      try {
        try {
          exd.Clear();
          fhs.Close(forced);
        }
        catch (System.Exception ex) {
          EV.jS(ex);
        }
      }
      finally {
        fhk = ap.CX();
        this.a = false;
        L = false;
        object obj;
        if (fht != null) {
          // The log text is saved before the list is passed to ap.fQ; this is what lets o() return
          // the last session's log after disconnect.
          fho = fht.Text;
          obj = fht;
          ap.fQ(ref obj);
          fht = (SBStringList.TElStringList)obj;
        }
        A();

        obj = fhs;
        ap.fQ(ref obj);
        fhs = (SBSMTPClient.TElSMTPClient)obj;
      }
    }

    /// <summary>
    /// These overrides forward the client's signing and TLS callbacks to P; with no owner each one
    /// does nothing, so accept and abort arrays keep the values the caller supplied.
    /// </summary>
    protected override void O(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
      if (P != null)
        P.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
    }

    protected override void N(string serverHost, string serverIP, bool[] accept) {
      if (P != null)
        P.FireTLSCertValidate(serverHost, serverIP, accept);
    }

    protected override void K(string host, string caNames) {
      if (P != null)
        P.FireTLSCertNeeded(host, caNames);
    }

    protected override void W(string host, string hint) {
      if (P != null)
        P.FireTLSPSK(host, hint);
    }

    protected override void R(string host, bool[] abort) {
      if (P != null)
        P.FireTLSHandshake(host, abort);
    }

    protected override void M(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort) {
      if (P != null)
        P.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
    }

    protected override void LS(string host) {
      if (P != null)
        P.FireTLSShutdown(host);
    }

    /// <summary>
    /// Host and status are joined by a semicolon into one notification value.
    /// </summary>
    protected override void Z(string host, string status) {
      if (P != null)
        P.FireNotification("TLSExtensions.CertificateStatus", (host + ";") + status);
    }

    /// <summary>
    /// x and B are the byte counters registered with exf in the constructor; both report 0 when no
    /// client is open.
    /// </summary>
    protected long x(object sender) {
      if (fhs == null)
        return 0;
      else
        return fhs.TotalBytesSent;
    }

    protected long B(object sender) {
      if (fhs == null)
        return 0;
      else
        return fhs.TotalBytesReceived;
    }

    /// <summary>
    /// The ref cancel flag is wrapped in a one-element array for FireProgress and the handler's
    /// value is copied back, which lets the owner cancel the transfer.
    /// </summary>
    protected void S(object sender, long progress, long total, ref bool cancel) {
      if (P == null)
        return;

      bool[] cancelFlag = ap.Ca(cancel);
      P.FireProgress(progress, total, cancelFlag);
      cancel = ap.CL(cancelFlag);
    }

    /// <summary>
    /// Only the error code reaches the owner; the message passed is empty and fatal and remote are
    /// not forwarded.
    /// </summary>
    protected void u(object sender, int errorCode, bool fatal, bool remote) {
      if (P != null)
        P.FireError(errorCode, "");
    }

    /// <summary>
    /// Nothing is done without an owner or a log. A second reply with no command sent in between
    /// ends data mode: DATA, reply 354, message bytes, reply 250 turns data mode off at the 250.
    /// </summary>
    protected void LR(object sender, byte[] data) {
      if (P == null && fht == null)
        return;

      if (this.a && L)
        this.a = false;

      L = true;

      string reply = SBUtils.__Global.StringOfBytes(data);
      // The trailing CRLF is dropped so the log and CommandReply carry the bare reply, paired with
      // fhk, the last command seen.
      if (SBStrUtils.__Global.StringEndsWith(reply, "\r\n"))
        reply = SBStrUtils.__Global.StringSubstring(reply, ap.CS(), reply.Length - 2);

      if (fht != null)
        fht.Add("S: " + reply);

      if (P != null)
        P.FireCommandReply(fhk, reply);
    }

    /// <summary>
    /// In data mode the chunk is reported as data and only a byte count is logged; otherwise it is
    /// a command line that is logged, reported and may switch data mode on.
    /// </summary>
    protected void LZ(object sender, byte[] data) {
      if (P == null && fht == null)
        return;

      string text;
      if (this.a) {
        text = SBUtils.__Global.StringOfBytes(data);

        if (fht != null)
          if (SBStrUtils.__Global.StringEndsWith(text, "\r\n.\r\n")) {
            g += (data != null ? data.Length : 0) - 3;
            fht.Add("C: [message data " + ap.Cb(g) + " bytes]");
            fht.Add("C: .");
          }
          else
            g += data != null ? data.Length : 0;

        if (P != null)
          P.FireCommandData(fhk, text);
      }
      else {
        text = SBUtils.__Global.StringOfBytes(data);
        if (SBStrUtils.__Global.StringEndsWith(text, "\r\n"))
          text = SBStrUtils.__Global.StringSubstring(text, ap.CS(), text.Length - 2);

        // During login, unless detail is full, an AUTH line of exactly three words keeps its first
        // two, so "AUTH PLAIN abc" becomes "AUTH PLAIN [hidden]"; any other non-empty line is
        // replaced whole and leaves fhk unchanged. Both the log and FireCommand get the masked
        // text.
        if (f && (y != 2)) {
          if (! ap.fb(text))
            if (SBStrUtils.__Global.StringStartsWith(text, "AUTH ", true)) {
              string[] parts = SBStrUtils.__Global.StringSplit(text, ' ', true);
              if (parts != null && parts.Length == 3)
                text = parts[0] + " " + parts[1] + " " + "[hidden]";
              fhk = text;
            }
            else
              text = "[hidden]";
        }
        else
          fhk = text;

        if (fht != null)
          fht.Add("C: " + text);

        if (P != null)
          P.FireCommand(text);
        // Sending a command clears L, so the next reply counts as the first for this command.
        L = false;

        if (SBStrUtils.__Global.StringEquals(fhk, "DATA") || SBStrUtils.__Global.StringStartsWith(fhk, "BDAT ")) {
          this.a = true;
          g = 0;
        }
      }
    }

    /// <summary>
    /// Validates the Authentications setting: every name other than PLAIN and LOGIN must be one
    /// CreateSASLClient can create, or ap.Q gets code 1048577 with that name. Entries are trimmed,
    /// blanks skipped and names upper-cased, so " cram-md5, plain ," becomes "CRAM-MD5,PLAIN".
    /// </summary>
    protected string m(string value) {
      string method = SBStrUtils.__Global.StringTrim(value);
      if (ap.fb(method))
        ap.LS(1048577, "No authentication method(s) specified");

      string[] methods = SBStrUtils.__Global.StringSplit(method, ',', true);
      int count = methods != null ? methods.Length : 0;
      string result = ap.CX();

      for (int index = 0; index < count; index++) {
        method = SBStrUtils.__Global.StringTrim(methods[index]);
        if (ap.fb(method))
          continue;

        if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN")) {
          SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(method);
          if (saslClient == null)
            ap.Q(1048577, "The following authentication method is not supported: {0}", new object[] {method});
          object obj = saslClient;
          ap.fQ(ref obj);
          saslClient = (SBSASL.TElSASLClient)obj;
        }

        if (ap.fb(result))
          result = SBStrUtils.__Global.StringToUpper(method);
        else
          result = result + "," + SBStrUtils.__Global.StringToUpper(method);
      }

      if (ap.fb(result))
        ap.LS(1048577, "No authentication method(s) specified");
      return result;
    }

    /// <summary>
    /// Parses DSN options into bits SUCCESS 1, FAILURE 2, DELAY 4, so "SUCCESS,DELAY" gives 5; an
    /// unknown word goes to ap.Q with code 1048577.
    /// </summary>
    protected short U(string value) {
      short result = 0;
      string option = ap.fh(value);
      if (ap.fb(option))
        return result;

      string[] options = SBStrUtils.__Global.StringSplit(option, ',', true);
      int count = options != null ? options.Length : 0;

      for (int index = 0; index < count; index++) {
        option = ap.fh(options[index]);
        if (ap.LK(option, "SUCCESS"))
          result |= 1;
        else if (ap.LK(option, "FAILURE"))
          result |= 2;
        else if (ap.LK(option, "DELAY"))
          result |= 4;
        else
          ap.Q(1048577, "Unsupported DSN options value: {0}", new object[] {option});
      }
      return result;
    }

    /// <summary>
    /// "headers" maps to 2 and "full" to 1; any other word also yields 1 after being passed to
    /// ap.Q. k maps these codes back to "FULL" or "HEADERS".
    /// </summary>
    protected short F(string value) {
      string returnInfo = ap.fh(value);
      short result;
      if (ap.LK(returnInfo, "headers"))
        result = 2;
      else if (ap.LK(returnInfo, "full"))
        result = 1;
      else {
        result = 1;
        ap.Q(1048577, "Unsupported value for DSN return info: {0}", new object[] {returnInfo});
      }
      return result;
    }

    /// <summary>
    /// "none" gives 0, empty or "default" 1, "full" 2; LW reads 0 as no log and LZ reads 2 as no
    /// masking.
    /// </summary>
    protected int H(string value) {
      int result = 0;
      if (ap.LK(value, "none"))
        result = 0;
      else if (ap.fb(value) || ap.LK(value, "default"))
        result = 1;
      else if (ap.LK(value, "full"))
        result = 2;
      else
        ap.LS(1048580, "Invalid value");
      return result;
    }

    /// <summary>
    /// Inverse of U(string): bits become words in the order SUCCESS, FAILURE, DELAY and the
    /// trailing comma is removed, so 5 gives "SUCCESS,DELAY"; 0 returns before any word is added.
    /// </summary>
    protected string w(short options) {
      string result = ap.CX();
      if (options == 0)
        return result;

      if ((1 & options) > 0)
        result = result + "SUCCESS" + ",";
      if ((2 & options) > 0)
        result = result + "FAILURE" + ",";
      if ((4 & options) > 0)
        result = result + "DELAY" + ",";
      return SBStrUtils.__Global.StringRemove(result, (result != null ? result.Length : 0) - 1, 1);
    }

    protected string k(short returnType) {
      if (returnType == 1)
        return "FULL";
      else
        return "HEADERS";
    }

    protected string i(int details) {
      switch (details) {
        case 0:
          return "none";
        case 1:
          return "default";
        case 2:
          return "full";
        default:
          return "";
      }
    }

    /// <summary>
    /// Lj and u handle the same ten names and pass all others to the base class, so a setting added
    /// to one needs a matching branch in the other.
    /// </summary>
    protected override string Lj(string name) {
      if (ap.LK(name, "Authentications"))
        return b;
      else if (ap.LK(name, "BinaryChunkSize"))
        return fS().fI((long)I);
      else if (ap.LK(name, "BinaryMode"))
        return fS().fI(C);
      else if (ap.LK(name, "DSNOptions"))
        return fS().fI(w(this.j));
      else if (ap.LK(name, "DSNReturnInfo"))
        return fS().fI(k(l));
      else if (ap.LK(name, "ForceLogin"))
        return fS().fI(d);
      else if (ap.LK(name, "RemoveBCC"))
        return fS().fI(fhp);
      else if (ap.LK(name, "SendBufferSize"))
        return fS().fI((long)fhq);
      else if (ap.LK(name, "SessionLogDetails"))
        return i(y);
      else if (ap.LK(name, "TempPath"))
        return fS().fI(fhr);
      else
        return base.Lj(name);
    }

    /// <summary>
    /// Authentications, DSNOptions, DSNReturnInfo and SessionLogDetails go through the parsers
    /// above before being stored; values that LW copies into the client take effect on the next
    /// connection.
    /// </summary>
    protected override void u(string name, string value) {
      if (ap.LK(name, "Authentications"))
        b = m(fS().w(value));
      else if (ap.LK(name, "BinaryChunkSize"))
        I = fS().H(value);
      else if (ap.LK(name, "BinaryMode"))
        C = fS().c(value);
      else if (ap.LK(name, "DSNOptions"))
        this.j = U(fS().w(value));
      else if (ap.LK(name, "DSNReturnInfo"))
        l = F(fS().w(value));
      else if (ap.LK(name, "ForceLogin"))
        d = fS().c(value);
      else if (ap.LK(name, "RemoveBCC"))
        fhp = fS().c(value);
      else if (ap.LK(name, "SendBufferSize"))
        fhq = fS().H(value);
      else if (ap.LK(name, "SessionLogDetails"))
        y = H(value);
      else if (ap.LK(name, "TempPath"))
        fhr = fS().w(value);
      else
        base.u(name, value);
    }

    protected override void fj() {
      base.fj();
      Reset();
    }

    /// <summary>
    /// An owner of type dBa becomes the event target P; with any other owner every event is
    /// skipped.
    /// </summary>
    public dBz(object owner, object parameter) : base(owner, parameter) {
      if (owner is dBa)
        P = (dBa)owner;

      fhs = null;
      fht = null;
      fhl = null;
      fhn = new dBR();

      exf.dL(new zU(this.x));
      exf.df(new zU(this.B));
      Reset();
    }

    /// <summary>
    /// The connection is closed first; the held message, the capability snapshot and the base class
    /// are then handled in the finally, even when closing throws.
    /// </summary>
    public override void fy() {
      try {
        Y(true);
      }
      finally {
        object obj = fhl;
        ap.fQ(ref obj);
        fhl = (dxU)obj;

        obj = fhn;
        ap.fQ(ref obj);
        fhn = (dBR)obj;

        base.fy();
      }
    }

    /// <summary>
    /// Only one connection at a time: a held client is reported to ap.LS first. If Open fails, the
    /// half-built client is closed with errors ignored before the original exception goes to EV.jS.
    /// </summary>
    public void fa(string host, int port) {
      if (fhs != null)
        ap.LS(1048579, "The component is already connected");

      LW(host, port);
      Y(0, "SMTPClient.BeforeConnect.Client", fhs);
      try {
        fhs.Open();
      }
      catch (System.Exception ex) {
        try {
          Y(true);
        }
        catch (System.Exception) {
        }
        EV.jS(ex);
      }

      x();
      // Capabilities are captured here before login, and again by B after a successful login.
      fhn.Y(fhs);
      Y(0, "SMTPClient.AfterConnect.Client", fhs);
      // Login runs when ForceLogin (d) is on or a username or XOAUTH2 value is set; with none of
      // these the session stays unauthenticated.
      if (d || !ap.fb(e) || !ap.fb(r))
        B();
    }

    /// <summary>
    /// Graceful disconnect: Y(false) passes forced = false to Close.
    /// </summary>
    public void F() {
      Y(false);
    }

    /// <summary>
    /// The stream opened by EV.D is passed to ap.fQ in the finally whether or not Send succeeds.
    /// </summary>
    public void p(string fileName) {
      if (ap.fb(fileName))
        ap.LS(1048577, "The filename is not set");

      m();
      try {
        System.IO.Stream stream = EV.D(fileName);
        try {
          fhs.Send(stream);
        }
        finally {
          object obj = stream;
          ap.fQ(ref obj);
          stream = (System.IO.Stream)obj;
        }
      }
      catch (ao) {
        throw;
      }
      catch (System.Exception ex) {
        EV.jS(ex);
      }
    }

    /// <summary>
    /// With a temp path set, the message is written to a GUID-named file in that folder, sent
    /// through p and the file handed to ap.CO afterwards; otherwise it is written to a memory
    /// stream that is rewound so Send reads it from the start.
    /// </summary>
    public void H() {
      if (fhl == null)
        ap.LS(1048578, "No mail message has been provided");

      m();
      try {
        string tempFile;
        dxk writer;
        object obj;

        if (! ap.fb(fhr)) {
          tempFile = SBStrUtils.__Global.PathConcatenate(fhr, SBUtils.__Global.GenerateGUID());

          try {
            writer = new dxk(null, null);
            try {
              writer.da(fhl);
              writer.CT(tempFile);
            }
            finally {
              obj = writer;
              ap.fQ(ref obj);
              writer = (dxk)obj;
            }

            p(tempFile);
          }
          finally {
            ap.CO(tempFile);
          }
        }
        else {
          System.IO.Stream stream = new System.IO.MemoryStream();
          try {
            writer = new dxk(null, null);
            try {
              writer.da(fhl);
              writer.CO(stream);
            }
            finally {
              obj = writer;
              ap.fQ(ref obj);
              writer = (dxk)obj;
            }

            SBStreams.__Global.StreamRewind(stream);
            c(stream);
          }
          finally {
            obj = stream;
            ap.fQ(ref obj);
            stream = (System.IO.Stream)obj;
          }
        }
      }
      catch (ao) {
        // Exceptions of type ao are rethrown as they are, so only other exceptions reach EV.jS.
        throw;
      }
      catch (System.Exception ex) {
        EV.jS(ex);
      }
    }

    /// <summary>
    /// The stream stays with the caller: unlike p and o, this method does not pass it to ap.fQ.
    /// </summary>
    public void c(System.IO.Stream stream) {
      if (stream == null)
        ap.LS(1048577, "No input stream provided");

      m();
      try {
        fhs.Send(stream);
      }
      catch (System.Exception ex) {
        EV.jS(ex);
      }
    }

    public void o(byte[] data) {
      m();
      try {
        System.IO.Stream stream = EV.o(data);
        try {
          fhs.Send(stream);
        }
        finally {
          object obj = stream;
          ap.fQ(ref obj);
          stream = (System.IO.Stream)obj;
        }
      }
      catch (ao) {
        throw;
      }
      catch (System.Exception ex) {
        EV.jS(ex);
      }
    }

    public string w() {
      return r;
    }

    public string k() {
      return A;
    }

    public dxU i() {
      return fhl;
    }

    public string p() {
      return fhm;
    }

    public dBR c() {
      return fhn;
    }

    /// <summary>
    /// While a log list exists its live text is copied into fho first; after disconnect the text
    /// saved by Y(bool) is returned.
    /// </summary>
    public string o() {
      if (fht != null)
        fho = fht.Text;
      return fho;
    }
    public string q() {
      return e;
    }

    public void q(string value) {
      r = value;
    }

    public void z(string value) {
      A = value;
    }

    /// <summary>
    /// The same reference is a no-op, null passes the held message to ap.fQ, and any other message
    /// goes to LQ on the dxU kept in fhl, created on first use, so fhl is never the caller's
    /// object.
    /// </summary>
    public void dY(dxU message) {
      if (message == fhl)
        return;
      if (message == null) {
        object obj = fhl;
        ap.fQ(ref obj);
        fhl = (dxU)obj;
      }
      else {
        if (fhl == null)
          fhl = new dxU();
        fhl.LQ(message);
      }
    }

    /// <summary>
    /// These setters also update an open client, so a change between login attempts reaches the
    /// next Login call.
    /// </summary>
    public void dd(string value) {
      fhm = value;
      if (fhs != null)
        fhs.Password = value;
    }

    public void dx(string value) {
      e = value;
      if (fhs != null)
        fhs.Username = value;
    }
    public override aS.XY fS() {
      return dBz.Wn.o;
    }

    /// <summary>
    /// ContainsMechanism and IsMechanismSupported both compare names with ap.LK and treat a null
    /// list as empty.
    /// </summary>
    private bool ContainsMechanism(string mechanism, string[] list) {
      int count = list != null ? list.Length : 0;
      for (int index = 0; index < count; index++) {
        if (ap.LK(mechanism, list[index]))
          return true;
      }
      return false;
    }

    private bool IsMechanismSupported(string mechanism, string[] supported) {
      int count = supported != null ? supported.Length : 0;
      for (int index = 0; index < count; index++) {
        if (ap.LK(mechanism, supported[index]))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Order in preferred, not in the server list, decides which name is returned.
    /// </summary>
    private string SelectMechanism(string[] preferred, string[] supported) {
      int count = preferred != null ? preferred.Length : 0;
      for (int index = 0; index < count; index++) {
        if (IsMechanismSupported(preferred[index], supported))
          return preferred[index];
      }
      return ap.CX();
    }

    /// <summary>
    /// o is the single instance that fS returns, and X creates a new component for an owner and
    /// parameter.
    /// </summary>
    public class Wn : ddw.Xt {
      internal static readonly Wn o = new Wn();

      public Wn() { }

      public override System.Type fu() { return typeof(dBz); }
      public override object X(object owner, object parameter) { return new dBz(owner, parameter); }
      public override void fX() { base.fX(); }
      public override void fK() { base.fK(); }
    }
  }

  /// <summary>
  /// POP3 counterpart of dBR: fhv bits are 1 APOP, 2 EXPIRE, 4 IMPLEMENTATION, 8 LOGIN-DELAY, 16
  /// RESP-CODES, 32 SASL, 64 TOP, 128 UIDL, 256 USER, so APOP, UIDL and USER give 385.
  /// </summary>
  public class dgY : ai {

    protected internal bool g = false;
    /// <summary>
    /// fhu starts at -1 and keeps that value until a client's ExtExpire is read.
    /// </summary>
    protected internal int fhu = -1;
    protected internal long fhv = 0;
    protected internal int T = 0;
    protected internal string I = "";
    protected internal string x = "";

    protected internal void e() {
      g = false;
      fhu = -1;
      fhv = 0;
      T = 0;
      I = ap.CX();
      this.x = ap.CX();
    }

    /// <summary>
    /// Unlike the SMTP snapshot there is no EHLO gate: g becomes true and every value is read
    /// whenever a client is given; x is still filled only when SASL is advertised.
    /// </summary>
    protected internal void fR(SBPOP3Client.TElPOP3Client client) {
      e();
      if (client == null)
        return;
      g = true;
      if (client.ExtAPOPSupported) fhv |= 1;
      if (client.ExtEXPIRESupported) fhv |= 2;
      if (client.ExtIMPLEMENTATIONSupported) fhv |= 4;
      if (client.ExtLOGIN_DELAYSupported) fhv |= 8;
      if (client.ExtRESP_CODESSupported) fhv |= 16;
      if (client.ExtSASLSupported) {
        fhv |= 32;
        this.x = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
      }
      if (client.ExtTOPSupported) fhv |= 64;
      if (client.ExtUIDLSupported) fhv |= 128;
      if (client.ExtUSERSupported) fhv |= 256;
      fhu = client.ExtExpire;
      T = client.ExtLoginDelay;
      I = client.ExtImplementation;
    }

    ///' <summary>
    ///' Assigns a value to the current instance.
    ///' </summary>
    ///' <param name="source">Source instance.</param>
    public override void LQ(ai source) {
      // A null source resets; otherwise all six fields are copied after the base state.
      if (source == null) {
        e();
        return;
      }
      if (!(source is dgY))
        ap.dL();

      base.LQ(source);

      g = (source as dgY).g;
      fhu = (source as dgY).fhu;
      fhv = (source as dgY).fhv;
      T = (source as dgY).T;
      I = (source as dgY).I;
      this.x = (source as dgY).x;
    }

    ///' <summary>
    ///' Creates a copy of the instance.
    ///' </summary>
    ///' <returns>Instance copy.</returns>
    public override ai fN() {
      return new dgY();
    }

    public dgY() {
      e();
    }

    public override void fy() {
      base.fy();
    }

    public bool k() {
      return g;
    }

    public long l() {
      return fhv;
    }

    public int H() {
      return fhu;
    }

    public int D() {
      return T;
    }

    public string F() {
      return I;
    }

    public string t() {
      return this.x;
    }
  }

  /// <summary>
  /// Collection of dgx items: fh creates dgx, and Y casts the item at index with as, giving null
  /// for an item of another type.
  /// </summary>
  public class dgB : aV, System.Collections.IList {

    ///' <exclude/>
    protected internal dgx Y(int index) {
      return fj(index) as dgx;
    }

    ///' <summary>
    ///' Creates a copy of the instance.
    ///' </summary>
    ///' <returns>Instance copy.</returns>
    public override aV fQ() {
      return new dgB();
    }

    ///' <summary>
    ///' Creates an instance of item.
    ///' </summary>
    ///' <returns>Instance object.</returns>
    public override ai fh() {
      return new dgx();
    }

    public dgB(): base() {
    }
    public override void fy() {
      base.fy();
    }
  }

  /// <summary>
  /// Carries the aF attribute with the name SOAPResponseTypeEnum and has no members besides its
  /// constructor.
  /// </summary>
  [aF("SOAPResponseTypeEnum")]
  public class dgU {
    public dgU() {
    }
  }

}
