/*
 * Runs a POP3 client session over the connection from the base class, with the port defaulting to
 * 110. Every action goes through Execute, and only one action may run at a time. Execute sends
 * commands through SendCommand, which throws on any reply that does not start with "+". For
 * multi-line replies (message retrieval, LIST, UIDL), Execute sets receiveState and blocks in
 * WaitForTransfer while pc routes each incoming line by that state: header lines go into headers
 * and recipients, body lines go to the output and transfer events, and list lines become
 * MessageList events. Most shared state is changed under the lock on ((HoX)this).J, and events go
 * to the HVt wrapper when one was given.
 */
using System;

namespace pellelor
{
  internal sealed class HrU : rZp
  {
    protected internal static byte[] wnn = Hoc.MW("+");
    protected internal static byte[] u = Hoc.MW("STLS\r\n");


    /// <summary>
    /// Running count of body bytes reported in Transfer events; each completed line adds 2 for its
    /// line ending.
    /// </summary>
    private long bytesReceived;
    private string apopTimestamp = "";
    /// <summary>
    /// Zero when idle, otherwise the code of the action Execute is running; while it is nonzero, a
    /// second Execute call throws 174.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Selects how pc treats incoming lines: 0 normal replies, 1 header lines, 2 body lines, 3 LIST
    /// lines, 4 UIDL lines. WaitForTransfer loops until it returns to 0.
    /// </summary>
    private int receiveState = 0;
    private int messageCount = 0;
    private long mailboxSize = 0L;
    /// <summary>
    /// One-based; q clamps anything below 1 to 1.
    /// </summary>
    private int messageNumber = 1;
    /// <summary>
    /// 0 retrieves with RETR and a positive n uses "TOP num n". -1 is set only briefly by n() to
    /// fetch headers alone.
    /// </summary>
    private int maxLines = 0;
    private bool includeHeaders = false;
    private string customCommand = "";
    private string user = "";
    private string password = "";
    private string authorizationIdentity = "";
    private bool autoDecodeHeaders = true;
    private string lastHeaderName = "";
    private Hct headers = new Hct();
    private HoU message = null;
    /// <summary>
    /// Zero means not yet queried; Mn caches the LIST answer here until q selects another message.
    /// </summary>
    private int messageSize = 0;
    private string messageUid = null;
    /// <summary>
    /// True when the next chunk starts a new line; only then can a leading '.' be dot-stuffing or
    /// the terminator.
    /// </summary>
    private bool lineStart = false;
    private bool getMessageSize = false;
    /// <summary>
    /// -1 keeps every header; otherwise R stores at most this many named headers.
    /// </summary>
    private int maxHeaders = -1;
    private Hct recipients = new Hct();
    /// <summary>
    /// Index in headers that continuation lines belong to; -1 when there is none or the last named
    /// header was dropped by MaxHeaders.
    /// </summary>
    private int lastHeaderIndex = -1;
    /// <summary>
    /// Raw value of the previous header line, used by R to join adjacent encoded words.
    /// </summary>
    private string lastUndecodedValue = "";
    private string subjectHeader = "";
    private string fromHeader = "";
    private string dateHeader = "";
    private string ccHeader = "";
    private string replyToHeader = "";
    private string toHeader = "";
    private string charset = "";

    private bool allowTerminationOctetInBody = false;
    // To implement the event wrapper model.
    private HVt wrapper = null;
    private bool populateMessageText = true;

    /// <summary>
    /// Sets the default port through oj and ignores a Hoe from it, then writes 110 straight to
    /// base.H so the default holds either way.
    /// </summary>
    public HrU(object pWrapper, object co) : base(pWrapper, co)
    {
      if (pWrapper is HVt) {
        wrapper = (HVt) pWrapper;
      }
      this.oc(HoX.g);
      try {
        this.oj(110);
      } catch (Hoe) {
      }

      base.H = 110;
    }

    public override void Fg(object pWrapper)
    {
      if (pWrapper is HVt) {
        wrapper = (HVt) pWrapper;
      }
      base.Fg(pWrapper);
    }

    public override void lS(int i)
    {
      if (i == 6) {
        vyi = true;
      }
      base.lS(i);
    }

    /// <summary>
    /// Handles one configuration pair. When pair.h() is true, the current value is returned as
    /// text; otherwise the value is stored and "" is returned. Unknown names go to the base class.
    /// </summary>
    protected internal override string gj(Hoj pair)
    {
      if (pair.a("MaxHeaders")) {
        if (pair.h()) {
          return maxHeaders.ToString();
        }
        maxHeaders = pair.x();
      } else if (pair.a("IncludeHeaders")) {
        if (pair.h()) {
          return includeHeaders.ToString();
        }
        includeHeaders = pair.a();
      } else if (pair.a("GetMessageSize")) {
        if (pair.h()) {
          return this.getMessageSize.ToString();
        }
        this.getMessageSize = pair.a();
      } else if (pair.a("AuthorizationIdentity")) {
        if (pair.h()) {
          return authorizationIdentity ?? "";
        }
        authorizationIdentity = pair.q();
      } else if (pair.a("AutoDecodeHeaders")) {
        if (pair.h()) {
          return MA().ToString();
        }
        x(pair.a());
      } else if (pair.a("PopulateMessageText")) {
        if (pair.h()) {
          return this.populateMessageText.ToString();
        }
        this.populateMessageText = pair.a();
      } else if (pair.a("charset") || pair.a("encoding")) {
      	// A set charset is kept here as well so mQ can reapply it to the decoder before each
      	// action; the base class still gets the pair.
      	if (!pair.h()) charset = pair.D();
      	return base.gj(pair);
      } else if (pair.a("AllowTerminationOctetInBody")) {
        if (pair.h()) {
          return allowTerminationOctetInBody.ToString();
        }
        allowTerminationOctetInBody = pair.a();
      } else {
      	return base.gj(pair);
      }
      return "";
    }

    public long J()
    {
      return Mn();
    }

    public long M()
    {
      return Mc();
    }

    public string E()
    {
      return Mg();
    }

    public override void gl()
    {
      I(1);
    }

    public void h()
    {
      I(4);
    }

    public override void Fw()
    {
      I(2);
    }

    public override void mr()
    {
      // Sends RSET, then drops the stored charset.
      I(5);
      charset = "";
    }

    public override void mm()
    {
      // Resetting receiveState under the lock lets any WaitForTransfer loop end after the base
      // reset.
      lock (((HoX)this).J) {
        base.mm();
        receiveState = 0;
      }
    }

    public void I()
    {
      // Mn runs its own LIST action before I(3) starts. This order is needed, since Execute
      // refuses a nested action. Example: a LIST reply of 1200 gives the transfer a total of 1200,
      // and header lines are later subtracted from it in pc.
      vxx[1].i = this.getMessageSize ? Mn() : 0;
      I(3);
    }

    public void n()
    {
      // With maxLines at -1, case 3 sends "TOP n 0" so only headers arrive. The finally block
      // restores the caller's value even when the retrieval throws.
      int saved = maxLines;
      maxLines = -1;
      try {
        I(3);
      } finally {
        maxLines = saved;
      }
    }

    public void x()
    {
      I(7);
    }

    public void D()
    {
      I(8);
    }

    public string J(string pText)
    {
      return rAw.gZ(pText);
    }

    public void M(HcA c)
    {
      a(c);
      if (base.M != null) vxu = "";
    }

    public void E(string pCustomCommand)
    {
      customCommand = (System.Object)pCustomCommand != null ? pCustomCommand : "";
      Execute(6);
    }

    private void SendCommand(string pCommand)
    {
      // ReadGreeting passes null; the outgoing log entry is then skipped, but the reply is still
      // logged and checked.
      if ((System.Object)pCommand != null) {
        lock (((HoX)this).J) {
          this.pN(0, pCommand);
        }
      }
      this.VV(pCommand, "\r\n");

      lock (((HoX)this).J) {
        this.pN(1, base.B);
      }
      // A reply such as "-ERR no such message" throws 171 with the reply text, and this aborts the
      // whole action.
      if (!base.B.StartsWith("+", StringComparison.Ordinal)) {
        throw new Hoe(171, "POP protocol error. " + base.B + ".");
      }
    }

    private void ReadHeaderFields()
    {
      // Copies the common headers out of the parsed list; if a header appears twice, the later
      // value wins.
      for (int x = 0; x < headers.Count; x++) {
        rdj head = (rdj)headers[x];
        if (head.G("subject")) {
          subjectHeader = head.P();
        } else if (head.G("from")) {
          fromHeader = head.P();
        } else if (head.G("date")) {
          dateHeader = head.P();
        } else if (head.G("cc")) {
          ccHeader = head.P();
        } else if (head.G("reply-to")) {
          replyToHeader = head.P();
        } else if (head.G("to")) {
          toHeader = head.P();
        }
      }
    }

    private void ResetMessageInfo()
    {
      toHeader = replyToHeader = ccHeader = dateHeader = fromHeader = subjectHeader = lastHeaderName = "";
      headers.Clear();
      message = new HoU();
    }

    /// <summary>
    /// pc resets receiveState to 0 on the terminating line or on an unparsable list line; until
    /// then ml keeps processing input. Xt(true) and Xt(false) bracket the wait.
    /// </summary>
    private void WaitForTransfer()
    {
      lock (((HoX)this).J) {
        this.Xt(true);
        while (receiveState != 0) {
          this.ml();
        }
      }
      this.Xt(false);
    }

    private void RefreshStat()
    {
      SendCommand("STAT");
      // Parses a STAT reply "+OK count size". With "+OK 3 1200", the search starts at index 5,
      // finds the space after "3", and gives a count of 3 and a size of 1200. Text that does not
      // parse throws out of the current action.
      int i = base.B.IndexOf(' ', 5);
      string text = Hoc.T(base.B, 4, i);
      this.messageCount = System.Int32.Parse(text);
      text = Hoc.MK(base.B, i + 1);
      this.mailboxSize = System.Int64.Parse(text);
    }

    internal override void mQ()
    {
      // After the base clears errors, the decoder is reset and given the configured charset, so
      // each action starts with the same decoding state.
      base.mQ();
      ((HoX)this).e.E();
      ((HoX)this).e.M(charset);
    }

    public bool f()
    {
      return currentAction == 0;
    }

    public void I(int pProtocol)
    {
      Execute(pProtocol);
    }

    /// <summary>
    /// Action codes: 1 connect and log in, 2 quit, 3 retrieve, 4 delete, 5 reset, 6 custom command,
    /// 7 LIST all, 8 UIDL all, 9 STAT, 10 LIST one, 11 UIDL one. Code 0 calls mg at once, with no
    /// busy check.
    /// </summary>
    private void Execute(int pProtocol)
    {
      if (pProtocol == 0) {
        this.mg();
        return;
      }
      lock (((HoX)this).J) {
        // An event handler that starts another action during a transfer lands here and gets 174.
        if (currentAction != 0) {
          throw new Hoe(174, "Busy performing current action.");
        }

        this.mQ(); //get rid of any lingering errors before beginning

        currentAction = pProtocol;
      }
      try {
        string command;

        switch (pProtocol) {
          case 1: {
              // Connecting happens only when no connection is open; calling this again on an open
              // connection only repeats authentication and STAT.
              if (!this.ge()) {
                ConnectToServer();
              }

              switch (base.r) {
                case 0:
                  SendCommand("USER " + user);
                  SendCommand("PASS " + password);
                  break;
                case 1: {
                    SendCommand("AUTH CRAM-MD5");
                    // The challenge is the text after the first space of the "+ challenge" reply;
                    // it is decoded, answered through wA and encoded again before sending.
                    string cramchallenge = Hoc.MK(base.B, base.B.IndexOf(" ", StringComparison.Ordinal) + 1);
                    byte[] md5response = this.wA(Hoc.ML(cramchallenge), user, password);
                    SendCommand(Hoc.MV(md5response));
                  }
                  break;
                case 2:
                  SendCommand("AUTH NTLM");
                  // NTLM takes two messages: the first is built with an empty challenge, and the
                  // second uses the challenge from the server's reply to the first.
                  SendCommand(R("NTLM", user, password, this.jy(), ""));
                  SendCommand(R("NTLM", user, password, this.jy(), Hoc.MK(base.B, base.B.IndexOf(" ", StringComparison.Ordinal) + 1)));
                  break;
                case 3:
                  SendCommand("APOP " + user + " " + ComputeApopDigest());
                  break;
                case 4: {
                    HwK plainsasl = new HwK();
                    plainsasl.a(1);
                    SendCommand("AUTH PLAIN " + plainsasl.wZ(user, password, authorizationIdentity));
                    break;
                  }
                case 5: {
                    HwV ssasl = new HwV();
                    ssasl.a(1);
                    ssasl.J("pop/" + ME());
                    SendCommand("AUTH DIGEST-MD5");
                    ssasl.Y(Hoc.MK(base.B, base.B.IndexOf(" ", StringComparison.Ordinal) + 1));
                    string response = ssasl.wZ(user, password, authorizationIdentity);
                    //replace occurances of \r\n with nothing
                    SendCommand(response.Replace("\r\n", ""));
                    // If the server still answers "+ " after the response, an empty line finishes
                    // the exchange.
                    if (base.B.StartsWith("+ ", StringComparison.Ordinal)) {
                      SendCommand("");
                    }
                    break;
                  }
                case 6: {
                    string srvname = this.Xr();
                    // When Xr gives no service name, "POP3/" plus the host name is used.
                    if ((System.Object)srvname == null || srvname.Length == 0) srvname = "POP3/" + this.jy();
                    SendCommand("AUTH GSSAPI");
                    SendCommand(R("Kerberos", user, password, srvname, ""));
                    SendCommand(n(Hoc.MK(base.B, base.B.IndexOf(" ", StringComparison.Ordinal) + 1), user));
                    break;
                  }
                case 7: {
                    Hwp sasl = new Hwp();
                    sasl.a(1);
                    string authbuf = "AUTH XOAUTH2";
                    string reqbytes = sasl.wZ(user, password, authorizationIdentity);
                    //see if two parts will be longer then 256 charactors
                    if (authbuf.Length + reqbytes.Length + 2 > 255) {
                      SendCommand(authbuf);
                      if (base.B.StartsWith("+ ", StringComparison.Ordinal)) {
                        SendCommand(reqbytes);
                      }
                    } else {
                      SendCommand(authbuf + " " + reqbytes);
                    }

                    // A "+ " reply at this point carries the server's error details. They are
                    // decoded into the message, an empty line ends the exchange (its failure is
                    // ignored), and then 171 is thrown.
                    if (base.B.StartsWith("+ ", StringComparison.Ordinal)) {
                      string resp = Hoc.MK(base.B, 2);
                      resp = resp.Trim();
                      resp = Hoc.MY(Hoc.D(resp));
                      try {
                        SendCommand("");
                      } catch (Hoe) {
                      }
                      throw new Hoe(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + resp + ".");
                    }
                    break;
                  }
              }
              // STAT follows every login, so messageCount and mailboxSize are filled; a STAT
              // failure makes the login action throw.
              RefreshStat();
              break;
            }

          case 2: {
              if (this.ge()) {
                try {
                  lock (((HoX)this).J) {
                    this.pN(2, "Forcing disconnection from POP server.");
                  }
                  SendCommand("QUIT");
                } finally {
                  // The connection is closed even when QUIT fails.
                  this.Fo(false);
                }
              }
              break;
            }

          case 5: {
              SendCommand("RSET");
              break;
            }

          case 4: {
              SendCommand("DELE " +  messageNumber.ToString());
              // STAT is run again after DELE, so the count and size reflect the server's answer.
              RefreshStat();
              break;
            }

          case 3: {
              // recipients is cleared outside the lock, while the remaining message state is reset
              // inside it.
              recipients.Clear();
              //start of thread-safe area.
              lock (((HoX)this).J) {
                ResetMessageInfo();

                switch (this.maxLines) {
                  case -1:
                    command = "TOP " + messageNumber.ToString() + " 0";
                    break;
                  case 0:
                    command = "RETR " +  messageNumber.ToString();
                    break;
                  default:
                    command = "TOP " +  messageNumber.ToString() + " " + this.maxLines.ToString();
                    break;
                }
              }
              //end of thread-safe area.

              SendCommand(command);

              // Set only after the command got its "+" reply, so the lines that follow are treated
              // as header lines.
              receiveState = 1;
              bytesReceived = 0L;
              // With headers included, output starts here (when vxu is set) and the StartTransfer
              // event fires now; otherwise both wait for BeginBody. Output errors are reported,
              // not thrown.
              if (includeHeaders) {
                if (vxu.Length != 0) {
                  try {
                    b(0L);
                  } catch (Hoe err) {
                    this.FN(err);
                    this.ce(err);
                  }
                }
                this.go(1);
              }

              WaitForTransfer(); //Wait for the body transfer to finish.
              ReadHeaderFields(); //Parse out the headers.
              break;
            }

          case 7: {
              SendCommand("LIST");
              receiveState = 3;
              WaitForTransfer();
              break;
            }

          case 8: {
              SendCommand("UIDL");
              receiveState = 4;
              WaitForTransfer();
              break;
            }

          case 9: {
              RefreshStat();
              break;
            }

          case 10: {
              SendCommand("LIST " + messageNumber.ToString());
              break;
            }

          case 11: {
              SendCommand("UIDL " +  messageNumber.ToString());
              break;
            }

          case 6: {
              // An empty custom command sends nothing; a multi-line reply is not collected here.
              if (customCommand.Length > 0) {
                SendCommand(customCommand);
              }
              break;
            }
          }

        }
      finally {
        lock (((HoX)this).J) {
          try {
            // Cleanup runs whether the action succeeded or threw. When xxq reports 201, h(false,
            // true) runs and its errors are ignored, then la().
            if (xxq != null) {
              if (xxq.a() == 201) {
                try {
                  h(false, true);
                }
                catch (Hoe) {
                }
              }
              la();
            }
          } finally {
            //reset protocol so future calls will work
            currentAction = 0;
            this.mV();
          }
        }
      }
    }

    internal override void gX()
    {
      waa = 3;
    }

    private void ConnectToServer()
    {
      this.messageCount = 0;
      this.mailboxSize = 0L;
      // Null so that APOP fails with "timestamp not found" unless the new greeting has one.
      apopTimestamp = null;

      this.pN(2, "Connecting to mail server.");
      this.FV();
      q(1);
      bool startTls = false;
      // Xy chooses when Xg runs. Mode 0 runs it at once unless the port is 110, which uses STLS
      // instead: port 995 gives Xg before the greeting, port 110 gives STLS. Mode 1 always runs Xg
      // before the greeting, and mode 2 always uses STLS.
      switch (this.Xy()) {
        case 0:
          if (this.jt() != 110) {
            this.Xg();
          } else {
            startTls = true;
          }
          break;
        case 1:
          this.Xg();
          break;
        case 2:
          startTls = true;
          break;
      }
      ReadGreeting();
      // STLS must come after the greeting has been read, and Xg runs only once the server accepts
      // it.
      if (startTls) {
        SendCommand("STLS");
        this.Xg();
      }
    }

    private void ReadGreeting()
    {
      SendCommand(null);
      // Keeps the text from the first '<' to the end of the greeting; "+OK ready <123.456@host>"
      // gives "<123.456@host>".
      int start = base.B.IndexOf("<", StringComparison.Ordinal);
      if (start > -1) {
        apopTimestamp = Hoc.MK(base.B, start);
      }
    }

    private string ComputeApopDigest()
    {
      if ((System.Object)apopTimestamp == null) {
        throw new Hoe(10000, "APOP timestamp not found.");
      }
      // The digest is built from the greeting's timestamp followed by the password, passed through
      // two Hoc.I steps.
      return Hoc.I(8, Hoc.I(6, apopTimestamp + password));
    }

    public void x(bool pAutoDecodeHeaders)
    {
      autoDecodeHeaders = pAutoDecodeHeaders;
    }

    public bool MA()
    {
      return autoDecodeHeaders;
    }


    public Hct Mo()
    {
      return recipients;
    }

    public string ME()
    {
      return this.jy();
    }

    public void D(string pRemoteHost)
    {
      this.FF(pRemoteHost);
    }

    public int MS()
    {
      return this.jt();
    }

    public void Y(int pRemotePort)
    {
      this.oj(pRemotePort);
    }

    public string MB()
    {
      return user;
    }

    public void L(string pUser)
    {
      user = (System.Object)pUser != null ? pUser : "";
    }

    public string Mh()
    {
      return password;
    }

    public void W(string pPassword)
    {
      password = (System.Object)pPassword != null ? pPassword : "";
    }

    public string Mg()
    {
      if (!this.ge()) {
        return "";
      }

      // Fetched once per message with "UIDL n". From "+OK 2 abc", the search from index 4 finds
      // the space after "2" and gives "abc". On failure the error is reported and "" is returned
      // without caching, so the next call tries again.
      if ((System.Object)messageUid == null) {
        try {
          Execute(11);
          messageUid = Hoc.MK(base.B, base.B.IndexOf(' ', 4) + 1);
        } catch (System.Exception err) {
          this.ce(new Hoe(err));
          return "";
        }
      }
      return messageUid;
    }

    public int MK()
    {
      return messageCount;
    }

    public long Mc()
    {
      // STAT runs on every call; on failure the error is reported and the last known size is
      // returned.
      try {
        Execute(9);
      } catch (System.Exception e) {
        this.ce(new Hoe(e));
      }
      return mailboxSize;
    }

    public int MI()
    {
      return messageNumber;
    }

    public void q(int pMessageNumber)
    {
      lock (((HoX)this).J) {
        // Also drops cached headers, text, size and UID, so the getters query the newly selected
        // message; q(0) selects message 1.
        messageNumber = pMessageNumber < 1 ? 1 : pMessageNumber;
        headers.Clear();
        message = null;
        messageSize = 0;
        messageUid = null;
      }
    }

    public int Mn()
    {
      if (!this.ge()) {
        return 0;
      }

      // A size of 0 counts as unknown, so a message that really has size 0 is queried again on
      // each call.
      if (messageSize == 0) {
        try {
          Execute(10);
          messageSize = System.Int32.Parse(Hoc.MK(base.B, base.B.IndexOf(' ', 4) + 1));
        } catch (System.Exception e) {
          this.ce(new Hoe(e));
        }
      }
      return messageSize;
    }

    public int MU()
    {
      return maxLines;
    }

    public void f(int pMaxLines)
    {
      // Zero and negative values both mean RETR of the whole message.
      maxLines = pMaxLines > 0 ? pMaxLines : 0;
    }

    public bool Mx()
    {
      return includeHeaders;
    }

    public void T(bool pIncludeHeaders)
    {
      includeHeaders = pIncludeHeaders;
    }

    public void MJ(string pCustomCommand)
    {
      customCommand = (System.Object)pCustomCommand != null ? pCustomCommand : "";
      Execute(6);
    }

    public Hct MD()
    {
      lock (((HoX)this).J) {
        // Returns the same collection that pc fills, not a copy; the lock covers only the fetch.
        return headers;
      }
    }

    public string MV()
    {
      lock (((HoX)this).J) {
        if (message == null) {
          return "";
        }
        try {
          // Falls back to G when L throws.
          return message.L();
        } catch (Hoe) {
          return message.G();
        }
      }
    }

    public string MY()
    {
      string pText = "";
      for (int x = 0; x < headers.Count; x++) {
        // Rebuilds the header block as "Name: value\r\n". A header with an empty name gives "
        // value\r\n"; ("Subject", "Hi") gives "Subject: Hi\r\n".
        if (((rdj)headers[x]).n().Length > 0) pText = pText + ((rdj)headers[x]).n() + ":";
        pText = pText + " " + ((rdj)headers[x]).P() + "\r\n";
      }
      return pText;
    }

    public byte[] Mr()
    {
      return message == null ? HoX.xxf : message.C();
    }

    public string ML()
    {
      return subjectHeader;
    }

    public string MW()
    {
      return fromHeader;
    }

    public string Mp()
    {
      return dateHeader;
    }

    public string Mq()
    {
      return ccHeader;
    }

    public string Mf()
    {
      return replyToHeader;
    }

    public string MT()
    {
      return toHeader;
    }
    // Begin the event wrappers.
    public override void Hm(string pConnectionEvent, int pStatusCode, string pDescription, string pLocalDescription)
    {
      if (wrapper != null) {
        // The local description is not passed on to the wrapper.
        wrapper.FireConnectionStatus(pConnectionEvent, pStatusCode, pDescription);
      }
    }

    public override void pm(int pCode, string pDescription)
    {
      if (pCode == 0) {
        this.pN(2, "Connected.");
      } else {
        // Any nonzero code is reported as error 172, and the server's description is dropped.
        this.ce(new Hoe(172, "Error communicating with server."));
      }
    }

    public override void pg(int pCode, string pDescription)
    {
      if (pCode == 0) {
        this.pN(2, "Disconnected.");
      } else {
        this.ce(new Hoe(172, "Error communicating with server."));
      }
    }

    private void BeginBody()
    {
      // When headers were not written to the output, the output starts here with the body instead.
      if (!includeHeaders) {
        if (vxu.Length != 0) {
          try {
            base.b(0);
          } catch (Hoe err) {
            this.FN(err);
            this.ce(err);
          }
        }
      }
      //reset the proper info
      lineStart = true;
      // The blank line or '.' that got here ended a line, so the body starts at a line start.
      receiveState = 2;
      this.go(1);
      lastHeaderIndex = -1;
      lastUndecodedValue = "";
    }

    public override void pc(byte[] pData, bool pEof)
    {
      // A lone "." while still in headers, as with "TOP n 0" on a message with no blank line,
      // switches to body mode so case 2 sees it as the terminator.
      if (receiveState == 1 & pEof && pData.Length == 1 && pData[0] == 46) {
        BeginBody();
      }

      switch (receiveState) {
        case 0:
          base.pc(pData, pEof);
          break;

        case 1: {
            if (includeHeaders) {
              try {
                this.Vg(pData, pEof ? HoX.g : HoX.xxf);
              } catch (Hoe err) {
                this.FN(err);
                this.ce(err);
              }
              if (message != null && this.populateMessageText) {
                message.k(pData).R(pEof ? HoX.g : HoX.xxf);
              }
            }
            if (pEof) {
              if (pData.Length == 0) {
                // Takes the header line plus its jF() line ending out of the expected total, so
                // progress covers only the body; with a total of 1200, a 20-byte line and a 2-byte
                // ending, it becomes 1178. Nothing is subtracted when the total is already
                // smaller.
                if (!(vxx[1].i < this.jF().Length)) {
                  vxx[1].i -= this.jF().Length;
                }
                BeginBody();
              } else {
                if (!(vxx[1].i < pData.Length + this.jF().Length)) {
                  vxx[1].i -= pData.Length + this.jF().Length;
                }
                string line = Hoc.MY(pData);
                string newHead = Hym.h(line);
                string newValue = Hym.P(line);

                // The raw value is kept for R's encoded-word check; newValue may be decoded.
                string unDecodedValue = newValue;
                if (autoDecodeHeaders) {
                  newValue = ((HoX)this).e.n(newValue);
                }

                R(newHead, newValue, unDecodedValue);

                // To lines add recipients with type 0 and Cc lines with type 1. Continuation lines
                // use the header at lastHeaderIndex to pick the type.
                if (newHead.Length > 0) {
                  if (Hoc.Mc(newHead, "TO")) {
                    HtA.E(recipients, newValue, 0);
                  } else if (Hoc.Mc(newHead, "CC")) {
                    HtA.E(recipients, newValue, 1);
                  }
                } else if (newValue.Length > 0 && lastHeaderIndex > -1) {
                  try {
                    rdj head = (rdj)headers[lastHeaderIndex];
                    if (Hoc.Mc("TO", head.n())) {
                      HtA.E(recipients, newValue, 0);
                    } else if (Hoc.Mc("CC", head.n())) {
                      HtA.E(recipients, newValue, 1);
                    }
                  } catch (Hoe err) {
                    this.FN(err);
                    this.ce(err);
                  }
                }

                // Kept across continuation lines, so a folded Content-Type line still reaches the
                // decoder.
                if (newHead.Length > 0) lastHeaderName = newHead;

                // Each Content-Type line updates the decoder, and the charset it yields is given
                // to the message.
                if (Hoc.Mc(lastHeaderName, "Content-Type")) {
                  ((HoX)this).e.L(newValue);
                  if (message != null) {
                    message.G(((HoX)this).e.Y());
                  }
                }
              }
            }
            break;
          }

        case 2: {
            int length = pData.Length;
            // Handles dot-stuffing at a line start: a lone "." ends the message unless
            // allowTerminationOctetInBody and vyg.XX() both hold, in which case the line is passed
            // on as it is. Otherwise the first dot is dropped, so "..abc" becomes ".abc".
            if (lineStart && length > 0 && pData[0] == 46) {
              length--;
              if (length == 0 && (!allowTerminationOctetInBody || !vyg.XX())) {
                this.s();
                this.gc(1);
                // Returning to state 0 ends the WaitForTransfer loop in Execute.
                receiveState = 0;
                HoA.R(((HoX)this).J);
                break;
              } else if (!allowTerminationOctetInBody || length > 0) {
                byte[] copy = pData;
                pData = new byte[length];
                Hci.R(copy, 1, pData, 0, length);
              }
            }

            // A complete line means the next chunk starts a new line; a partial chunk means it
            // does not.
            lineStart = pEof;
            bytesReceived += length;
            // A complete "Hello" line adds 5 + 2 = 7.
            if (pEof) bytesReceived += 2;

            try {
              this.Vg(pData, pEof ? HoX.g : HoX.xxf);
            } catch (Hoe err) {
              this.FN(err);
              this.ce(err);
            }
            if (message != null && this.populateMessageText) {
              message.k(pData).R(pEof ? HoX.g : HoX.xxf);
            }

            //try to translate the current chunk to Unicode if possible
            if (((HoX)this).e.Y().Length > 0) {
              pData = Hoc.ML(((HoX)this).e.D(pData));
            }

            this.Ho(1, bytesReceived, pData, pEof);
            break;
          }

        case 3: {
            // A LIST line "1 1200" gives message 1 with size 1200. Any line that does not parse,
            // including the closing ".", ends the wait.
            string count1 = ((HoX)this).e.D(pData);
            int index1 = count1.IndexOf(' ');

            try {
              int id = System.Int32.Parse(Hoc.T(count1, 0, index1));
              int size = System.Int32.Parse(Hoc.MK(count1, index1 + 1));
              a(id, size);
            } catch (System.Exception) {
              receiveState = 0;
              return;
            }
            break;
          }

        case 4: {
            // A UIDL line "1 abc" gives message 1 with id "abc"; as with LIST, a line that does
            // not parse ends the wait.
            string count2 = ((HoX)this).e.D(pData);
            int index2 = count2.IndexOf(' ');

            try {
              int sizeu = System.Int32.Parse(Hoc.T(count2, 0, index2));
              string uidl = Hoc.MK(count2, index2 + 1);
              k(sizeu, uidl);
            } catch (System.Exception) {
              receiveState = 0;
              return;
            }
            break;
          }
        }
    }

    public override void go(int pDirection)
    {
      if (wrapper != null) {
        wrapper.FireStartTransfer(pDirection);
      }
    }

    public void Ho(int pDirection, long pBytesTransferred, byte[] pText, bool pEOM)
    {
      if (wrapper != null) {
        wrapper.FireTransfer(pDirection, pBytesTransferred, vxx[pDirection].M(pBytesTransferred), pText, pEOM);
      }
    }

    public override void wB(int pDirection, long pBytesTransferred, byte[] pText)
    {
      if (wrapper != null) {
        wrapper.FireTransfer(pDirection, pBytesTransferred, vxx[pDirection].M(pBytesTransferred), pText, false);
      }
    }

    public override void gc(int pDirection)
    {
      if (wrapper != null) {
        wrapper.FireEndTransfer(pDirection);
      }
    }

    public override void pF(int pErrorCode, string pDescription)
    {
      if (wrapper != null) {
        wrapper.FireError(pErrorCode, pDescription);
      }
    }

    public void a(int pMessageId, int pMessageSize)
    {
      if (wrapper != null) {
        // LIST results carry an empty UID, and UIDL results carry size 0.
        wrapper.FireMessageList(pMessageId, "", pMessageSize);
      }
    }

    public void k(int pMessageId, string pMessageUidl)
    {
      if (wrapper != null) {
        wrapper.FireMessageList(pMessageId, pMessageUidl, 0);
      }
    }

    public override void pN(int pDirection, string pText)
    {
      if (wrapper != null) {
        wrapper.FirePITrail(pDirection, pText);
      }
    }

    public void R(string pName, string pValue, string pUnDecodedValue)
    {
      // Continuation lines are joined to the last header when it was kept under MaxHeaders.
      // Adjacent encoded words ("?=" then "=?") are joined with no space between them.
      if (pName.Length == 0 && lastHeaderIndex > -1) {
          // Continuation lines are trimmed before the encoded-word check.
          rdj prev = (rdj)headers.E(); //Multi-line headers.
          pUnDecodedValue = pUnDecodedValue.Trim();
          if (autoDecodeHeaders && lastUndecodedValue.EndsWith("?=", StringComparison.Ordinal) && pUnDecodedValue.StartsWith("=?", StringComparison.Ordinal)) {
          prev.I(prev.P() + pValue);
        } else {
          prev.Y(pValue);
        }
      } else if (pName.Length > 0 && (maxHeaders == -1 || headers.Count < maxHeaders)) {
          headers.Nr(new rdj(pName, pValue));
          lastHeaderIndex = headers.Count - 1;
        } else if (pName.Length > 0) {
          lastHeaderIndex = -1;
        }

      // The Header event fires for every line, stored or not; continuation lines fire with an
      // empty name.
      lastUndecodedValue = pUnDecodedValue;
      if (wrapper != null) {
        wrapper.FireHeader(pName, pValue);
      }
    }


  }
}
