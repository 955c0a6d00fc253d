/*
 * Implements the client side of POP3 on top of the base connection class kJ: logging in, reading
 * mailbox statistics, retrieving, listing and deleting messages, and parsing the retrieved headers
 * and body. Each public operation goes through RunAction, which admits one action at a time, sends
 * commands through SendCommand and resets the busy state when it finishes. For replies that span
 * several lines (RETR/TOP, LIST, UIDL), RunAction sets readState and WaitForTransferEnd keeps
 * reading until the line handler f sets readState back to 0. Parsed headers, body bytes and
 * listing entries are stored on the instance and forwarded as events to the owner, but only when
 * the owner is an hGy. Message state that readers see (headers, messageText, the cached size and
 * UID) is changed under the bmw lock.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ipw240p {
  internal sealed class hpM : kJ {
    /// <summary>
    /// Byte count reported with each body Transfer event. It adds each body line's length after a
    /// leading dot is removed, plus 2 for each line end, and is reset to 0 at the start of every
    /// retrieve.
    /// </summary>
    private long transferredBytes = 0;
    /// <summary>
    /// Text of the server greeting from its first '&lt;' onward. It is set to null on Connect, so
    /// APOP fails with error 10000 if the greeting carried no '&lt;'.
    /// </summary>
    private string apopTimestamp = "";
    /// <summary>
    /// 0 means idle; any other value is the action code RunAction is currently running. A second
    /// action started while this is nonzero throws error 174.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Selects how f handles each incoming line: 0 passes it to the base class, 1 parses message
    /// headers, 2 handles the message body, 3 parses LIST entries and 4 parses UIDL entries.
    /// WaitForTransferEnd returns only when this is back at 0.
    /// </summary>
    private int readState = 0;
    private int messageCount = 0;
    private long mailboxSize = 0;
    private int messageNumber = 1;
    /// <summary>
    /// 0 sends RETR for the whole message, a positive value sends TOP with that many body lines,
    /// and -1 sends TOP n 0. Q clamps values to 0 or more, so only fW sets -1, and only for the
    /// length of one call.
    /// </summary>
    private int maxLines = 0;
    private bool includeHeaders = false;
    private string customCommand = "";
    private string user = "";
    private string password = "";
    private string authorizationIdentity = "";
    private bool autoDecodeHeaders = true;
    private string lastHeaderName = "";
    private hyB headers = new hyB();
    private huT messageText = null;
    private int messageSize = 0;
    private string messageUid = null;
    private bool atLineStart = false;
    private bool getMessageSize = false;
    /// <summary>
    /// -1 means no limit. Otherwise TK stops storing headers once this many are kept, and it also
    /// drops the continuation lines of any header it did not store.
    /// </summary>
    private int maxHeaders = -1;
    private hyB recipients = new hyB();
    /// <summary>
    /// Index in headers of the last stored header, used to attach folded continuation lines and
    /// To/Cc continuations. It is -1 when the last header was dropped and once the body starts.
    /// </summary>
    private int lastHeaderIndex = -1;
    /// <summary>
    /// Undecoded value of the previous header line. TK checks it to decide whether adjacent encoded
    /// words are joined with no separator.
    /// </summary>
    private string lastHeaderRawValue = "";
    private string subject = "";
    private string fromAddress = "";
    private string date = "";
    private string ccAddress = "";
    private string replyTo = "";
    private string toAddress = "";
    private string charset = "";
    /// <summary>
    /// When true and cqx.dg() is also true, a lone "." in the body does not end the transfer.
    /// </summary>
    private bool allowTerminationOctetInBody = false;
    private hGy owner = null;
    private bool populateMessageText = true;

    protected internal static byte[] kkg = huu.AR("+");
    protected internal static byte[] d = huu.AR("STLS\r\n");

    /// <summary>
    /// Captures the owner only when ab is an hGy; every event forwarder below does nothing when no
    /// owner was captured.
    /// </summary>
    public hpM( object ab,  object ac ) : base( ab,  ac ) {
      if (ab is hGy)  {
        owner = (hGy)ab;
      }
      this.iy(hZ.J);
      try {
        // Passes 110 through iU, the same setter that s(int) uses. A hua thrown here is ignored so
        // that construction still completes.
        iU(110);
      } catch (hua) {
      }
      this.o = 110;
    }

    public override void Xh( object ab ) {
      if (ab is hGy)  {
        owner = (hGy)ab;
      }
      base.Xh(ab);
    }

    public override void fu( int ab ) {
      if (ab == 6)
        crb = true;
      base.fu(ab);
    }

    /// <summary>
    /// Handles named configuration settings. When ab.y() is true the current value is returned as a
    /// string; otherwise the value is parsed from ab and stored, and "" is returned. Names not
    /// handled here fall through to the base class.
    /// </summary>
    protected internal override async Task<string> q(hus ab) {
      if (ab.l("MaxHeaders"))  {
        if (ab.y())  {
          return maxHeaders.ToString() ?? "";
        }
        maxHeaders = ab.t();
        return "";
      }
      if (ab.l("IncludeHeaders"))  {
        if (ab.y())  {
          return includeHeaders.ToString() ?? "";
        }
        includeHeaders = ab.A();
        return "";
      }
      if (ab.l("GetMessageSize"))  {
        if (ab.y())  {
          return getMessageSize.ToString() ?? "";
        }
        getMessageSize = ab.A();
        return "";
      }
      if (ab.l("AuthorizationIdentity"))  {
        if (ab.y())  {
          return authorizationIdentity ?? "";
        }
        authorizationIdentity = ab.x();
        return "";
      }
      if (ab.l("AutoDecodeHeaders"))  {
        if (ab.y())  {
          return fG().ToString() ?? "";
        }
        c( ab.A() );
        return "";
      }
      if (ab.l("PopulateMessageText"))  {
        if (ab.y())  {
          return populateMessageText.ToString() ?? "";
        }
        populateMessageText = ab.A();
        return "";
      }
      // The charset is recorded for Xi before the setting is also passed to the base, so both
      // levels see the value.
      if (ab.l("charset") || ab.l("encoding"))  {
        if (!ab.y())
          charset = ab.M();
        return await base.q(ab);
      }
      if (ab.l("AllowTerminationOctetInBody"))  {
        if (ab.y())  {
          return allowTerminationOctetInBody.ToString() ?? "";
        }
        allowTerminationOctetInBody = ab.A();
        return "";
      }
      return await base.q(ab);
    }

    public async Task<long> fJ() {
      return await this.hJ();
    }

    public async Task<long> fC() {
      return await this.hT();
    }

    public async Task<string> fL() {
      return await this.fz();
    }

    public override async Task Jf() {
      await this.v(1);
    }

    public async Task ff() {
      await this.v(4);
    }

    public override async Task Jh() {
      await this.v(2);
    }

    /// <summary>
    /// After RSET the charset is cleared, so the next action's Xi applies an empty charset to bmr.
    /// </summary>
    public override async Task JT() {
      await this.v(5);
      this.charset = "";
    }

    public override async Task Xo() {
      await base.Xo();
      readState = 0;
    }

    /// <summary>
    /// When getMessageSize is set, the size is fetched with a separate LIST n action before the
    /// retrieve starts; this works because RunAction rejects nested actions and the size action has
    /// finished by then. The size is stored on transfer slot 1, which header parsing in f counts
    /// down.
    /// </summary>
    public async Task fh() {
      kd transfer = iez[1];
      int size;
      if (getMessageSize)  {
        size = await hJ();
      } else  {
        size = 0;
      }
      transfer.s = size;
      transfer = null;
      await v(3);
    }

    /// <summary>
    /// Retrieves headers only by sending TOP n 0 for one call. The finally block restores the
    /// caller's maxLines even if the retrieve throws.
    /// </summary>
    public async Task fW() {
      int savedMaxLines = maxLines;
      maxLines = -1;
      try {
        await v(3);
      } finally {
        maxLines = savedMaxLines;
      }
    }

    public async Task fm() {
      await this.v(7);
    }

    public async Task fS() {
      await this.v(8);
    }

    public async Task<string> M(string ab) {
      return sq.M(ab);
    }

    public async Task p(hap ab) {
      l(ab);
      if (this.iew != null) this.ieu = "";
    }

    /// <summary>
    /// Null becomes "", and RunAction sends nothing for an empty command.
    /// </summary>
    public async Task l(string ab) {
      this.customCommand = ab != null ? ab : "";
      await this.RunAction(6);
    }

    /// <summary>
    /// A null ab sends no command text and logs nothing, but the reply line is still read into H;
    /// ReadGreeting relies on this to read the greeting. The PASS argument is masked in the log
    /// when CV() is true.
    /// </summary>
    private async Task SendCommand(string ab) {
      if (ab != null)  {
        lock (bmw) {
          if (ab.StartsWith("PASS ", StringComparison.Ordinal) && CV())
            Th(0, "PASS ******");
          else
            Th(0, ab);
        }
      }
      await this.l(ab, "\r\n");
      lock (bmw) {
        Th(1, H);
      }
      // "+OK" replies and "+ " continuation replies both pass this check. Anything else, such as
      // "-ERR", throws error 171 with the reply text included.
      if (!H.StartsWith("+", StringComparison.Ordinal))  {
        throw new hua(171, "POP protocol error. " + H + ".");
      }
    }

    /// <summary>
    /// Runs after a retrieve has finished. It only sees headers that were kept under maxHeaders,
    /// and a later duplicate header overwrites an earlier one.
    /// </summary>
    private void ParseKnownHeaders() {
      for (int it = 0; it < headers.Count; it++)  {
        aq header = (aq)headers[it];
        if (header.H("subject"))  {
          this.subject = header.A();
        }  else if (header.H("from"))  {
          fromAddress = header.A();
        }  else if (header.H("date"))  {
          date = header.A();
        }  else if (header.H("cc"))  {
          ccAddress = header.A();
        }  else if (header.H("reply-to"))  {
          replyTo = header.A();
        }  else if (header.H("to"))  {
          toAddress = header.A();
        }
      }
    }

    /// <summary>
    /// Called under the lock at the start of each retrieve. A fresh messageText makes body bytes
    /// collect for the current message only.
    /// </summary>
    private void ResetMessageState() {
      toAddress = "";
      replyTo = "";
      ccAddress = "";
      date = "";
      fromAddress = "";
      subject = "";
      lastHeaderName = "";
      headers.Clear();
      messageText = new huT();
    }

    private async Task WaitForTransferEnd() {
      await this.Xq(true);
      // f sets readState to 0 when the body terminator arrives or when a LIST or UIDL line fails
      // to parse.
      while (readState != 0)
        await this.XV();
      await this.Xq(false);
    }

    /// <summary>
    /// For "+OK 3 1200", the space search starts at index 5 and finds index 5 itself. The count is
    /// read from index 4 up to that space, giving 3, and the size is read from after it, giving
    /// 1200. A malformed reply makes Parse throw, and the exception leaves the action.
    /// </summary>
    private async Task ReadStatus() {
      await SendCommand("STAT");
      int pos = H.IndexOf(' ', 5);
      string value = huu.E(H, 4, pos);
      messageCount = int.Parse(value);
      value = huu.qG(H, pos + 1);
      mailboxSize = long.Parse(value);
    }

    /// <summary>
    /// RunAction calls this under the lock before each action, so bmr starts every action reset and
    /// carrying the current charset.
    /// </summary>
    internal override void Xi() {
      base.Xi();
      bmr.H();
      bmr.Sa(charset);
    }

    public bool fe() {
      return currentAction == 0;
    }

    public async Task v( int ab ) {
      await this.RunAction(ab);
    }

    /// <summary>
    /// Action 0 goes to TJ without the busy check. Every other code is claimed under the lock, and
    /// the nested finally blocks set currentAction back to 0 even when the command or the cleanup
    /// throws.
    /// </summary>
    private async Task RunAction( int ab ) {
      if (ab == 0)  {
        await TJ();
        return;
      }
      lock (bmw) {
        if (currentAction != 0)  {
          throw new hua(174, "Busy performing current action.");
        }
        Xi();
        currentAction = ab;
      }
      try {
        switch (ab) {
          case 1:
            if (!JS())  {
              await this.Connect();
            }
            // base.d selects the login mechanism. Each SASL branch reads the server challenge as
            // the reply text after the first space, as in "+ challenge".
            switch (base.d) {
              case 0:
                await SendCommand("USER " + user);
                await SendCommand("PASS " + password);
                break;
              case 1: {
                await SendCommand("AUTH CRAM-MD5");
                string challenge = huu.qG(H, H.IndexOf(" ", StringComparison.Ordinal) + 1);
                byte[] response = B(huu.AL(challenge), user, password);
                await SendCommand(huu.Ap(response));
                break;
              }
              case 2:
                await SendCommand("AUTH NTLM");
                await SendCommand(p("NTLM", user, password, ((Vf)this).hS(), ""));
                // The second NTLM message is built from the server's challenge, which is taken
                // from the reply to the first message.
                await SendCommand(p("NTLM", user, password, ((Vf)this).hS(), huu.qG(H, H.IndexOf(" ", StringComparison.Ordinal) + 1)));
                break;
              case 3:
                await SendCommand("APOP " + user + " " + ComputeApopDigest());
                break;
              case 4: {
                hdT plainData = new hdT();
                plainData.r(1);
                await SendCommand("AUTH PLAIN " + plainData.Ti(user, password, authorizationIdentity));
                break;
              }
              case 5: {
                hop digest = new hop();
                digest.r(1);
                digest.v("pop/" + fo());
                await SendCommand("AUTH DIGEST-MD5");
                digest.U(huu.qG(H, H.IndexOf(" ", StringComparison.Ordinal) + 1));
                string digestResponse = digest.Ti(user, password, authorizationIdentity);
                // Line breaks are removed so the response goes out as a single command line. If
                // the server answers with another "+ " line, an empty line completes the exchange.
                await SendCommand(digestResponse.Replace("\r\n", ""));
                if (H.StartsWith("+ ", StringComparison.Ordinal))  {
                  await SendCommand("");
                }
                break;
              }
              case 6: {
                string spn = JJ();
                // When JJ() gives no service principal name, one is formed from the host, for
                // example "POP3/host".
                if (spn == null || spn.Length == 0) spn = "POP3/" + ((Vf)this).hS();
                await SendCommand("AUTH GSSAPI");
                await SendCommand(p("Kerberos", user, password, spn, ""));
                await SendCommand(j(huu.qG(H, H.IndexOf(" ", StringComparison.Ordinal) + 1), user));
                break;
              }
              case 7: {
                hdZ oauth = new hdZ();
                oauth.r(1);
                string command = "AUTH XOAUTH2";
                string token = oauth.Ti(user, password, authorizationIdentity);
                // The initial response is sent inline only when "AUTH XOAUTH2 token" fits in 255
                // characters. For example, a 12-character command plus a 242-character token plus
                // 2 makes 256, so the token is sent separately after a "+ " reply.
                if (command.Length + token.Length + 2 > 255)  {
                  await SendCommand(command);
                  if (H.StartsWith("+ ", StringComparison.Ordinal))  {
                    await SendCommand(token);
                  }
                } else  {
                  await SendCommand(command + " " + token);
                }
                // A "+ " reply at this point carries the server's error details. They are decoded
                // for the message, an empty line is sent to close the exchange (errors from it are
                // ignored), and error 171 is thrown.
                if (H.StartsWith("+ ", StringComparison.Ordinal))  {
                  string error = huu.qG(H, 2);
                  error = error.Trim();
                  error = huu.AB(huu.c(error));
                  try {
                    await SendCommand("");
                  } catch (hua) {
                  }
                  throw new hua(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
                }
                break;
              }
            }
            // A successful login is followed by STAT, which fills messageCount and mailboxSize.
            await ReadStatus();
            break;
          case 2:
            if (JS())  {
              try {
                lock (bmw) {
                  Th(2, "Forcing disconnection from POP server.");
                }
                await SendCommand("QUIT");
              } finally {
                // The connection is closed in finally, so it is released even when QUIT fails.
                await this.Xd(false);
              }
            }
            break;
          case 3: {
            this.recipients.Clear();
            string command;
            lock (bmw) {
              ResetMessageState();
              if (maxLines == -1)  {
                command = "TOP " + messageNumber.ToString() + " 0";
              } else if (maxLines == 0)  {
                command = "RETR " + messageNumber.ToString();
              } else  {
                command = "TOP " + messageNumber.ToString() + " " + maxLines.ToString();
              }
            }
            await SendCommand(command);
            // readState is set only after the +OK reply has been read as a plain line, so header
            // parsing starts with the first line that follows it.
            readState = 1;
            transferredBytes = 0;
            // With includeHeaders, the start of the transfer is signalled before the headers;
            // otherwise BeginMessageBody signals it at the first body line. Errors from j are
            // reported rather than thrown.
            if (includeHeaders)  {
              if (ieu.Length != 0) {
                try {
                  this.j(0L);
                } catch (hua ex) {
                  this.Y(ex);
                  V(ex);
                }
              }
              JN(1);
            }
            await this.WaitForTransferEnd();
            ParseKnownHeaders();
            break;
          }
          case 4:
            await SendCommand("DELE " + messageNumber.ToString());
            // STAT is sent again after DELE so that messageCount and mailboxSize are refreshed.
            await ReadStatus();
            break;
          case 5:
            await SendCommand("RSET");
            break;
          case 6:
            if (customCommand.Length > 0)  {
              await SendCommand(customCommand);
            }
            break;
          case 7:
            await SendCommand("LIST");
            readState = 3;
            await this.WaitForTransferEnd();
            break;
          case 8:
            await SendCommand("UIDL");
            readState = 4;
            await this.WaitForTransferEnd();
            break;
          case 9:
            await ReadStatus();
            break;
          case 10:
            // The single-line LIST n and UIDL n replies are parsed by hJ and fz.
            await SendCommand("LIST " + messageNumber.ToString());
            break;
          case 11:
            await SendCommand("UIDL " + messageNumber.ToString());
            break;
        }
      } finally {
        try {
          // Cleanup runs after every action. When bms.c() is 201, t(false, true) is called and its
          // errors are ignored, and then Tf runs.
          if (this.bms != null)  {
            if (this.bms.c() == 201)  {
              try {
                await this.t(false, true);
              } catch (hua) {
              }
            }
            this.Tf();
          }
        } finally {
          currentAction = 0;
          p();
        }
      }
    }

    internal override void JC() {
      csy = 3;
    }

    /// <summary>
    /// Clears the mailbox counts and the APOP timestamp before connecting. Mode 2, or mode 0 on
    /// port 110, reads the greeting in plain text, sends STLS and then calls fW. Mode 0 on other
    /// ports, and mode 1, call fW before the greeting is read. Other modes skip fW. The greeting is
    /// read exactly once.
    /// </summary>
    private async Task Connect() {
      messageCount = 0;
      mailboxSize = 0;
      apopTimestamp = null;
      Th(2, "Connecting to mail server.");
      await LR();
      t(1);
      bool greetingRead = false;
      int sslStartMode = Li();
      bool explicitTls = sslStartMode == 2 || (sslStartMode == 0 && ((Vf)this).hK() == 110);
      if (explicitTls)  {
        await ReadGreeting();
        greetingRead = true;
        await SendCommand("STLS");
        await ((Vf)this).fW();
      } else if (sslStartMode == 0 || sslStartMode == 1)  {
        await ((Vf)this).fW();
      }
      if (!greetingRead)  {
        await ReadGreeting();
      }
    }

    /// <summary>
    /// For "+OK ready &lt;abc&gt;", the stored timestamp is "&lt;abc&gt;". A greeting with no
    /// '&lt;' leaves it null.
    /// </summary>
    private async Task ReadGreeting() {
      await SendCommand(null);
      int pos = H.IndexOf("<", StringComparison.Ordinal);
      if (pos > -1)  {
        apopTimestamp = huu.qG(H, pos);
      }
    }

    private string ComputeApopDigest() {
      if (apopTimestamp == null)  {
        throw new hua(10000, "APOP timestamp not found.");
      }
      // The timestamp followed by the password is passed through huu.E with 6 and then 8, and the
      // result becomes the argument of APOP.
      return huu.E(8, huu.E(6, apopTimestamp + password));
    }

    public void c( bool ab ) {
      this.autoDecodeHeaders = ab;
    }

    public bool fG() {
      return this.autoDecodeHeaders;
    }

    public hyB fi() {
      return recipients;
    }

    public string fo() {
      return ((Vf)this).hS();
    }

    public void w( string ab ) {
      Xe( ab);
    }

    public int fa() {
      return ((Vf)this).hK();
    }

    public void s( int ab ) {
      iU( ab);
    }

    public string fR() {
      return user;
    }

    public void j( string ab ) {
      user = ab != null ? ab : "";
    }

    public string fN() {
      return password;
    }

    public void g( string ab ) {
      password = ab != null ? ab : "";
    }

    /// <summary>
    /// Returns "" when not connected. The UID is fetched with UIDL n and cached until the message
    /// number changes. For "+OK 2 uid", it is the text after the space found from index 4. A
    /// failure is reported through V, returns "" and caches nothing.
    /// </summary>
    public async Task<string> fz() {
      if (!JS())  {
        return "";
      }
      if (messageUid == null)  {
        try {
          await this.RunAction(11);
          this.messageUid = huu.qG(H, H.IndexOf(' ', 4) + 1);
        }  catch (Exception ex) {
          V(new hua(ex));
          return "";
        }
      }
      return this.messageUid;
    }

    public int hu() {
      return messageCount;
    }

    /// <summary>
    /// On failure the error is reported through V, and the last known mailbox size is returned
    /// instead of throwing.
    /// </summary>
    public async Task<long> hT() {
      try {
        await this.RunAction(9);
      }  catch (Exception ex) {
        V(new hua(ex));
      }
      return mailboxSize;
    }

    public int hX() {
      return messageNumber;
    }

    /// <summary>
    /// Values below 1 become 1, so 0 or -5 select message 1. The cached headers, text, size and UID
    /// are cleared so that the next query goes back to the server.
    /// </summary>
    public void t( int ab ) {
      lock (bmw) {
        messageNumber = ab < 1 ? 1 : ab;
        headers.Clear();
        messageText = null;
        messageSize = 0;
        messageUid = null;
      }
    }

    /// <summary>
    /// A messageSize of 0 means the size is not known yet, so a size of 0 is fetched again on each
    /// call. For "+OK 2 320", the size is 320. A failure is reported through V, and the cached
    /// value, 0, is returned.
    /// </summary>
    public async Task<int> hJ() {
      if (!JS())  {
        return 0;
      }
      if (messageSize == 0)  {
        try {
          await this.RunAction(10);
          messageSize = int.Parse(huu.qG(H, H.IndexOf(' ', 4) + 1));
        }  catch (Exception ex) {
          V(new hua(ex));
        }
      }
      return messageSize;
    }

    public int hC() {
      return maxLines;
    }

    /// <summary>
    /// Negative values become 0, which means RETR of the whole message.
    /// </summary>
    public void Q( int ab ) {
      maxLines = ab > 0 ? ab : 0;
    }

    public bool hL() {
      return includeHeaders;
    }

    public void pM( bool ab ) {
      includeHeaders = ab;
    }

    public async Task pp( string ab ) {
      this.customCommand = ab != null ? ab : "";
      await this.RunAction(6);
    }

    public hyB hf() {
      lock (bmw) {
        return headers;
      }
    }

    /// <summary>
    /// Returns the accumulated text through messageText.A(). If that throws a hua, messageText.M()
    /// is used instead, and "" is returned when no message has been retrieved.
    /// </summary>
    public string hh() {
      lock (bmw) {
        if (messageText == null)  {
          return "";
        }
        try {
          return messageText.A();
        }  catch (hua) {
          return messageText.M();
        }
      }
    }

    /// <summary>
    /// Rebuilds the header block with each header as "Name: value\r\n". A header with an empty name
    /// gives " value\r\n".
    /// </summary>
    public string hW() {
      string ret = "";
      for (int it = 0; it < headers.Count; it++) {
        if (((aq)headers[it]).g().Length > 0)  {
          ret = ret + ((aq)headers[it]).g() + ":";
        }
        ret = ret + " " + ((aq)headers[it]).A() + "\r\n";
      }
      return ret;
    }

    public byte[] hm() {
      return messageText == null ? hZ.bme : messageText.y();
    }

    public string hS() {
      return subject;
    }

    public string hY() {
      return fromAddress;
    }

    public string hK() {
      return date;
    }

    public string hP() {
      return ccAddress;
    }

    public string hb() {
      return replyTo;
    }

    public string he() {
      return toAddress;
    }

    public override void K( string ab,  int ac,  string ag,  string aj ) {
      if (owner != null)  {
        owner.FireConnectionStatus( ab,  ac,  ag);
      }
    }

    /// <summary>
    /// A nonzero ab reports error 172 through V; ac is not used.
    /// </summary>
    public override async Task V( int ab,  string ac ) {
      if (ab == 0)  {
        Th(2, "Connected.");
      } else  {
        V(new hua(172, "Error communicating with server."));
      }
    }

    public override async Task i( int ab,  string ac ) {
      if (ab == 0)  {
        Th(2, "Disconnected.");
      } else  {
        V(new hua(172, "Error communicating with server."));
      }
    }

    /// <summary>
    /// Switches f into body mode. When headers are not included, the start-of-transfer work is done
    /// here. lastHeaderIndex is reset so that body lines are never joined to a header.
    /// </summary>
    private void BeginMessageBody() {
      if (!includeHeaders)  {
        if (ieu.Length != 0) {
          try {
            this.j(0L);
          } catch (hua ex) {
            this.Y(ex);
            V(ex);
          }
        }
      }
      atLineStart = true;
      readState = 2;
      JN(1);
      lastHeaderIndex = -1;
      lastHeaderRawValue = "";
    }

    /// <summary>
    /// ac tells whether this chunk ends a line, and it decides whether hZ.J or hZ.bme is written
    /// after it.
    /// </summary>
    public override async Task f( byte[] ab,  bool ac ) {
      // A lone "." during the header phase means the message had no blank line before its end. The
      // handler switches to body mode, and case 2 then treats the same "." as the terminator.
      if (readState == 1 & ac && ab.Length == 1 && ab[0] == 46)
        BeginMessageBody();
      switch (readState) {
        case 0:
          await base.f(ab, ac);
          break;
        case 1:
          if (includeHeaders)  {
            try {
              await this.g( ab, ac ? hZ.J : hZ.bme );
            } catch (hua ex) {
              this.Y(ex);
              V(ex);
            }
            if (messageText != null && populateMessageText)  {
              messageText.x( ab).k(ac ? hZ.J : hZ.bme);
            }
          }
          if (ac)  {
            if (ab.Length == 0)  {
              // The expected size is reduced by each header line plus its line ending, but only
              // when that does not take it below zero. For example, a size of 500 with a 20-byte
              // line and a 2-byte line ending becomes 478.
              if (!(iez[1].s < hi().Length))  {
                iez[1].s -= hi().Length;
              }
              BeginMessageBody();
            } else  {
              if (!(iez[1].s < ab.Length + hi().Length))  {
                iez[1].s -= ab.Length + hi().Length;
              }
              string line = huu.AB(ab);
              string name = hJT.H(line);
              string value = hJT.p(line);
              string rawValue = value;
              if (autoDecodeHeaders)  {
                value = bmr.Yu(value);
              }
              TK(name, value, rawValue);
              // To and Cc values go into recipients with kinds 0 and 1. Continuation lines of a
              // stored To or Cc header are added under the same kind.
              if (name.Length > 0)  {
                if (huu.qm(name, "TO"))  {
                  hqk.l(recipients, value, 0);
                } else if (huu.qm(name, "CC"))  {
                  hqk.l(recipients, value, 1);
                }
              } else if (value.Length > 0 && lastHeaderIndex > -1)  {
                try {
                  aq header = (aq)headers[lastHeaderIndex];
                  if (huu.qm("TO", header.g()))  {
                    hqk.l(recipients, value, 0);
                  } else if (huu.qm("CC", header.g()))  {
                    hqk.l(recipients, value, 1);
                  }
                } catch (hua ex) {
                  this.Y(ex);
                  V(ex);
                }
              }
              if (name.Length > 0) lastHeaderName = name;
              // lastHeaderName persists across continuation lines, so a folded Content-Type value
              // is also passed to bmr.YC.
              if (huu.qm(lastHeaderName, "Content-Type"))  {
                bmr.YC(value);
                if (messageText != null)  {
                  messageText.l(bmr.B());
                }
              }
            }
          }
          break;
        case 2: {
          int length = ab.Length;
          // Only a chunk that starts a line is checked for a leading dot, so "..x" becomes ".x". A
          // lone "." ends the transfer, sends the end-transfer event and returns readState to 0,
          // unless allowTerminationOctetInBody and cqx.dg() are both true.
          if (atLineStart && length > 0 && ab[0] == 46)  {
            length = length - 1;
            if (length == 0 && (!allowTerminationOctetInBody || !cqx.dg()))  {
              U();
              Jz(1);
              readState = 0;
              return;
            }
            if (!allowTerminationOctetInBody || length > 0)  {
              byte[] original = ab;
              ab = new byte[length];
              Array.Copy(original, 1, ab, 0, length);
            }
          }
          atLineStart = ac;
          transferredBytes = transferredBytes + length;
          if (ac)  {
            transferredBytes = transferredBytes + 2;
          }
          try {
            await this.g( ab, ac ? hZ.J : hZ.bme );
          } catch (hua ex) {
            this.Y(ex);
            V(ex);
          }
          if (messageText != null && populateMessageText)  {
            messageText.x( ab).k(ac ? hZ.J : hZ.bme);
          }
          // messageText receives the bytes as they are. Only the Transfer event data is passed
          // through bmr's conversion, and only when bmr.B() is not empty.
          if (bmr.B().Length > 0)  {
            ab = huu.AL( bmr.YX( ab));
          }
          k(1,  transferredBytes,  ab,  ac);
          break;
        }
        case 3: {
          string line = bmr.YX( ab);
          // "1 120" reports message 1 with size 120. Any line that does not parse, including one
          // with no space, sets readState to 0 and ends the wait. No other branch of this case
          // resets readState.
          int pos = line.IndexOf(' ');
          try {
            int number = int.Parse(huu.E( line, 0, pos));
            int size = int.Parse(huu.qG( line, pos + 1));
            s( number,  size);
          }  catch (Exception) {
            readState = 0;
          }
          break;
        }
        case 4: {
          // "1 uid" reports message 1 with that UID. A line that fails to parse ends the listing,
          // as in case 3.
          string line = bmr.YX(ab);
          int pos = line.IndexOf(' ');
          try {
            int number = int.Parse(huu.E( line, 0, pos));
            string uid = huu.qG( line, pos + 1);
            x( number,  uid);
          }  catch (Exception) {
            readState = 0;
          }
          break;
        }
      }
    }

    public override void JN( int ab ) {
      if (owner != null)  {
        owner.FireStartTransfer( ab);
      }
    }

    public void k( int ab,  long ac,  byte[] ag,  bool aj ) {
      if (owner != null)  {
        owner.FireTransfer( ab,  ac,  iez[ab].p(ac), ag,  aj);
      }
    }

    public override void V( int ab,  long ac,  byte[] ag ) {
      if (owner != null)  {
        owner.FireTransfer( ab,  ac,  iez[ab].p(ac), ag,  false);
      }
    }

    public override void Jz( int ab ) {
      if (owner != null)  {
        owner.FireEndTransfer( ab);
      }
    }

    public override void T( int ab,  string ac ) {
      if (owner != null)  {
        owner.FireError( ab,  ac);
      }
    }

    /// <summary>
    /// LIST entries are reported with an empty UID, and UIDL entries through x with size 0.
    /// </summary>
    public void s( int ab,  int ac ) {
      if (owner != null)  {
        owner.FireMessageList( ab,  "",  ac);
      }
    }

    public void x( int ab,  string ac ) {
      if (owner != null)  {
        owner.FireMessageList( ab,  ac,  0);
      }
    }

    public override void Th( int ab,  string ac ) {
      if (owner != null)  {
        owner.FirePITrail( ab,  ac);
      }
    }

    public void TK( string ab,  string ac,  string ag ) {
      // An empty name means a folded continuation line. It is joined to the last header, but only
      // when that header was kept under the MaxHeaders limit (-1 means no limit). Adjacent encoded
      // words, where the previous raw value ends in "?=" and this one starts with "=?", are joined
      // with no separator; otherwise the text is appended through v.
      if (ab.Length == 0 && lastHeaderIndex > -1)  {
        aq last = (aq)hyw.H(headers);
        ag = ag.Trim();
        if (autoDecodeHeaders && lastHeaderRawValue.EndsWith("?=", StringComparison.Ordinal) && ag.StartsWith("=?", StringComparison.Ordinal))
          last.p(last.A() + ac);
        else
          last.v(ac);
      } else if (ab.Length > 0 && (maxHeaders == -1 || headers.Count < maxHeaders))  {
        headers.Add(new aq(ab, ac));
        lastHeaderIndex = headers.Count - 1;
      } else if (ab.Length > 0)  {
        lastHeaderIndex = -1;
      }
      // The raw value is remembered for every line, including dropped ones, so the next
      // continuation line can check for adjacent encoded words.
      lastHeaderRawValue = ag;
      if (owner != null)  {
        // The header event fires for every line, including continuation lines (with an empty name)
        // and headers dropped by maxHeaders.
        owner.FireHeader( ab,  ac);
      }
    }
  }
}
