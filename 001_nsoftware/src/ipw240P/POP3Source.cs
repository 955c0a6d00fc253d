using System;
using System.Net.Sockets;
using System.Globalization;
#pragma warning disable 1591

namespace ipw240P {
  internal sealed class MPr : MQM
  {
    private MIy xml = null;
    private MgJ owner = null;
    public MPr(Object parent, Object context) : base(context)
    {
      if (parent is MgJ)
      {
        owner = (MgJ)parent;
      }

      xml = new MIy(null, context);
    }
    public override void WE(bool disposing)
    {
      if (xml != null) xml.Dispose();
      base.WE(disposing);
    }
    public void u(string text)
    {
      ResetParser();
      xml.GB(true);
      xml.Hr(text);
      ParseDocument();
    }
    public string R(string name)
    {
      return xml.Hv(name);
    }
    public void h()
    {
      ResetParser();
    }
    private void ResetParser()
    {
      xml.OL();
      xml.GB(true);
      xml.HL(true);
    }

    // Process OPML document.
    private void ParseDocument()
    {
      // Starts at the document root, which must be an opml element.
      xml.GC("\u002f");
      if (!IsElement("opml"))
      {
        throw new euS(800, "Missing OPML root element.");
      }

      // Process document head.
      if (xml.GQ("head"))
      {
        xml.GC("head");
        eaa children = xml.Lj();
        for (int index = 0; index < children.Count; index++)
        {
          MIB item = (MIB)children[index];
          DN(item.A(), item.k());
        }
        xml.GC("..");
      }

      // Process each outline element.
      if (xml.GQ("body"))
      {
        xml.GC("body");
        // Child positions are 1-based. Elements other than outline are skipped, but they are still
        // visited.
        for (int index = 1; index <= xml.Lj().Count; index++)
        {
          xml.GC("[" + index.ToString() + "]");
          if (IsElement("outline"))
          {
            ParseOutline(0);
          }

          xml.GC("..");
        }

        xml.GC("..");
      }
    }

    //  Process recursive outline element.
    private void ParseOutline(int level)
    {
      eaT otherAttributes = new eaT();
      string text = euT.J("");
      string type = euT.J("");
      string title = euT.J("");
      string url = euT.J("");
      string xmlUrl = euT.J("");
      string htmlUrl = euT.J("");
      string created = euT.J("");
      string description = euT.J("");

      for (int index = 0; index < xml.xbw.Count; index++)
      {
        MIu attribute = (MIu)xml.xbw[index];
        if (attribute.V().Equals("text"))
        {
          text = attribute.q();
        }
        else if (attribute.V().Equals("type"))
        {
          type = attribute.q();
        }
        else if (attribute.V().Equals("title"))
        {
          title = attribute.q();
        }
        else if (attribute.V().Equals("url"))
        {
          url = attribute.q();
        }
        else if (attribute.V().Equals("xmlUrl"))
        {
          xmlUrl = attribute.q();
        }
        else if (attribute.V().Equals("htmlUrl"))
        {
          htmlUrl = attribute.q();
        }
        else if (attribute.V().Equals("created"))
        {
          created = attribute.q();
        }
        else if (attribute.V().Equals("description"))
        {
          description = attribute.q();
        }
        else
        {
          // Attributes that are not recognised are reported by name only, as a comma-separated
          // list.
          if (otherAttributes.h() > 0) otherAttributes.aj(",");
          otherAttributes.aj(attribute.V());
        }
      }

      x(level, text, type, title, url, xmlUrl, htmlUrl, created, description, otherAttributes.Y());

      // Recursively process any child outline elements.
      for (int child = 1; child <= xml.Lj().Count; child++)
      {
        xml.GC("[" + child.ToString() + "]");
        if (IsElement("outline")) ParseOutline(level + 1);
        xml.GC("..");
      }
    }

    private bool IsElement(string name)
    {
      return xml.WR().Equals(name);
    }

    protected internal void DN(string name, string value) 
    {
      if (owner != null) 
      {
        owner.Dp(name, value);
      }
    }

    
    protected internal void x(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttributes) 
    {
      if (owner != null) 
      {
        owner.N(level, text, type, title, url, xmlUrl, htmlUrl, created, description, otherAttributes);
      }
    }
  }

  /// <summary>
  /// This control is used to retrieve email messages from a POP3 email server.
  /// </summary>
  internal sealed class MPy : Moo
  {
    
    // The number of bytes that have been read.
    private long bytesReceived;
    private string apopTimestamp = euT.J("");
    private int currentAction = 0;
    private int transferState = 0;
    private int messageCount = 0;
    private long mailboxSize = 0;
    private int messageIndex = 1;
    private int maxLines = 0;
    private bool includeHeaders = false;
    private string rawCommand = euT.J("");
    private string user = euT.J("");
    private string password = euT.J("");
    private string authorizationIdentity = euT.J("");
    private bool autoDecodeHeaders = true;
    private string currentHeaderName = euT.J("");
    private eaa headers = new eaa();
    private euL messageText = null;
    private int messageSize = 0;
    private string messageUid = null;
    private bool lineStart = false;
    private bool getMessageSize = false;
    private int maxHeaders = -1;
    private eaa recipients = new eaa();
    private int lastHeaderIndex = -1;
    private string lastHeaderRawValue = euT.J("");
    private string subjectHeader = euT.J("");
    private string fromHeader = euT.J("");
    private string dateHeader = euT.J("");
    private string ccHeader = euT.J("");
    private string replyToHeader = euT.J("");
    private string toHeader = euT.J("");
    private string charset = euT.J("");
    private bool allowTerminationOctetInBody = false;
    private Mgd owner = null;
    private bool populateMessageText = true;

    #region Public Instance and Type Methods

    // Initializes a new instance of this class.
    public MPy(Object parent, Object context) : base(parent, context)
    {
      if (parent is Mgd)
      {
        owner = (Mgd)parent;
      }

      HW(euP.xtk);

      try
      {
        HC(110);
      }
      catch (euS)
      {
      }

      base.W = 110;
    }
    
    public override void WZ(object parent)
    {
      if (parent is Mgd)
      {
        owner = (Mgd)parent;
      }

      base.WZ(parent);
    }

    public override void OT(int value) 
    {
      if (value == 6) {
        vnz = true;
      }

      base.OT(value);
    }

    /// <summary>
    /// Sets or retrieves a property not listed in the default property list.
    /// </summary>
    /// <param name="setting">The setting to be set or retrieved.</param>
    protected internal override string WB(euk setting)
    {
      if (setting.P("MaxHeaders"))
      {
        // The maximum number of headers to parse for each message.
        if (setting.h()) {
          return maxHeaders.ToString() ?? "";
        } else {
          maxHeaders = setting.P();
        }
      }
      else if (setting.P("IncludeHeaders"))
      {
        // Whether to include headers in the message text.
        if (setting.h()) {
          return includeHeaders.ToString() ?? "";
        } else {
          includeHeaders = setting.J();
        }
      }
      else if (setting.P("GetMessageSize"))
      {
        // Controls the use of the LIST command to get size information.
        if (setting.h()) {
          return getMessageSize.ToString() ?? "";
        } else {
          getMessageSize = setting.J();
        }
      }
      else if (setting.P("AuthorizationIdentity"))
      {
        // The authorization identity to use for PLAIN authentication.
        if (setting.h()) {
          return authorizationIdentity ?? "";
        } else {
          authorizationIdentity = setting.R();
        }
      }
      else if (setting.P("AutoDecodeHeaders"))
      {
        // Whether encoded message headers should be automatically decoded.
        if (setting.h()) {
          return Me().ToString() ?? "";
        } else {
          d(setting.J());
        }
      }
      else if (setting.P("PopulateMessageText"))
      {
        // Whether the received message text should be stored.
        if (setting.h()) {
          return populateMessageText.ToString() ?? "";
        } else {
          populateMessageText = setting.J();
        }
      }
      else if (setting.P("charset") || setting.P("encoding"))
      {
        // The character set used to decode received text.
        if (!setting.h()) charset = setting.g();
          return base.WB(setting);
      }
      else if (setting.P("AllowTerminationOctetInBody")) 
      {
        // Allows control over whether a single period may be left in the message.
        if (setting.h()) {
          return allowTerminationOctetInBody.ToString() ?? "";
        } else {
          allowTerminationOctetInBody = setting.J();
        }
      }
      else
      {
        return base.WB(setting);
      }
      return euT.J("");
    }
    
    /// <summary>
    /// Returns the size of the current message in bytes.
    /// </summary>
    public long i() 
    {
      return iO();
    }
    
    /// <summary>
    /// Returns the total size of the mailbox in bytes.
    /// </summary>
    public long F() 
    {
      return Mu();
    }
    
    /// <summary>
    /// Returns the unique identifier (aka unique-id or uid) of the current message.
    /// </summary>
    public string q() 
    {
      return Mn();
    }
    
    /// <summary>
    /// Connects and logs in to the server.
    /// </summary>
    public override void WC() 
    {
      P(1);
    }
    
    /// <summary>
    /// Deletes the current message from the server.
    /// </summary>
    public void e() 
    {
      P(4);
    }
    
    /// <summary>
    /// Disconnects from the remote email server.
    /// </summary>
    public override void SM() 
    {
      P(2);
    }
    
    /// <summary>
    /// This method resets the server and the state of local messages.
    /// </summary>
    public override void TC() 
    {
      P(5);
      // After a reset the charset setting goes back to empty.
      charset = "";
    }
    
    /// <summary>
    /// Resets the state of the control from an error condition or timeout.
    /// </summary>
    public override void TB() 
    {
      lock(xtx) {
        base.TB();
        transferState = 0;
      }
    }
    
    /// <summary>
    /// Retrieves the selected message.
    /// </summary>
    public void X() 
    {
      // Seeds the expected byte count used for transfer progress. It is 0 unless GetMessageSize is
      // set, because looking up the size costs an extra LIST round trip.
      vnm[1].b = getMessageSize ? iO() : 0;
      P(3);
    }
    
    /// <summary>
    /// Retrieves the headers of the selected message.
    /// </summary>
    public void d() 
    {
      // maxLines is changed only for this one call and restored in the finally block, so a failed
      // retrieval does not leave the headers-only mode set.
      int savedMaxLines = maxLines;
      maxLines = -1;
      try
      {
        P(3);
      }
      finally
      {
        maxLines = savedMaxLines;
      }
    }
    
    /// <summary>
    /// Retrieves a listing of available messages on the server, including message number and size.
    /// </summary>
    public void Y() 
    {
      P(7);
    }
    
    /// <summary>
    /// Retrieves a listing of available messages on the server, including message number and unique-id.
    /// </summary>
    public void R() 
    {
      P(8);
    }
    
    /// <summary>
    /// Helper method to decode an encoded string.
    /// </summary>
    /// <param name="text">The string to be decoded.</param>
    public string V(string text) 
    {
      return MHL.q(text);
    }
    
    public void X(eax target) 
    {
      V(target);
      if (vnk != null) I = euT.J("");
    }
    
    /// <summary>
    /// Sends a raw command to the server.
    /// </summary>
    /// <param name="command">The command to send.</param>
    public void k(string command) 
    {
      rawCommand = command == null ? euT.J("") : command;
      DoAction(6);
    }

    //  Sends a single raw command to the server.
    private void SendCommand(string command)
    {
      if (command != null)
      {
        lock(xtx)
        {
          // Commands that start with "PASS " are written to the trail masked, so the password
          // never reaches the log.
          if (command.StartsWith("PASS ", System.StringComparison.Ordinal))
          {
            // Don't log the password.
            QT(0, euT.J("PASS ******"));
          }
          else
          {
            QT(0, command);
          }
        }
      }

      b(command, euT.J("\u000D\u000A"));
      lock(xtx)
      {
        QT(1, f);
      }

      // Any reply that does not start with "+" throws. This includes the "+ " continuations used
      // by SASL, which pass the check.
      if (!f.StartsWith("+", System.StringComparison.Ordinal))
      {
        throw new euS(171, "POP protocol error. " + f + ".");
      }
    }
    
    // Parses received headers into individual fields.
    private void ParseHeaders()
    {
      for (int i = 0; i < headers.Count; i++)
      {
        MBS header = (MBS)headers[i];
        if (header.q(euT.J("subject")))
        {
          subjectHeader = header.X();
        }
        else if (header.q(euT.J("from")))
        {
          fromHeader = header.X();
        }
        else if (header.q(euT.J("date")))
        {
          dateHeader = header.X();
        }
        else if (header.q(euT.J("cc")))
        {
          ccHeader = header.X();
        }
        else if (header.q(euT.J("reply-to")))
        {
          replyToHeader = header.X();
        }
        else if (header.q(euT.J("to")))
        {
          toHeader = header.X();
        }
      }
    }
    
    // Clears current message.
    private void ClearMessage()
    {
      toHeader = replyToHeader = ccHeader = dateHeader = fromHeader = subjectHeader = currentHeaderName = euT.J("");
      headers.Clear();
      messageText = new euL();
    }
    
    // Waits for the transmission operation to complete.
    private void WaitForTransfer()
    {
      lock(xtx)
      {
        Of(true);
        while (transferState != 0)
        {
          TQ();
        }
      }

      Of(false);
    }
    
    // Gets and parses status response.
    private void GetStatus()
    {
      SendCommand("STAT");
      // "+OK <count> <size>": the count starts at offset 4 and runs to the space found from offset
      // 5 on. For example, "+OK 3 1200" gives 3 messages and 1200 bytes.
      int space = f.IndexOf(' ', 5);
      string value = euT.Sy(f, 4, space);
      messageCount = int.Parse(value);
      value = euT.JC(f, space + 1);
      mailboxSize = long.Parse(value);
    }

    // Prepares the text decoder with the configured charset.
    internal override void Ty() 
    {
      base.Ty();
      xts.t();
      xts.X(charset);
    }

    /// <summary>
    /// Whether no action is in progress.
    /// </summary>
    public bool z()
    {
      return currentAction == 0;
    }

    /// <summary>
    /// Performs the specified action.
    /// </summary>
    /// <param name="action">The needed action.</param>
    public void P(int action) 
    {
      DoAction(action);
    }
    
    // Performs the specified action.
    private void DoAction(int action)
    {
      if (action == 0)
      {
        Tp();
      }
      else
      {
        // Only one action may run at a time. The busy check and the claim are made together under
        // the lock, so two callers cannot both start.
        lock(xtx)
        {
          if (currentAction != 0)
          {
            throw new euS(174, "Busy performing current action.");
          }

          Ty();
          currentAction = action;
        }

        try
        {
          switch (action)
          {
            case 1:
              if (!Wv())
              {
                ConnectToServer();
              }

              switch (base.L)
              {
                case 0:
                  SendCommand("USER " + user);
                  SendCommand("PASS " + password);
                  break;
                case 1:
                  // CRAM-MD5 is defined in RFC 1734
                  SendCommand("AUTH CRAM-MD5");
                  // The challenge is the text after the first space of the "+ " continuation line.
                  string challenge = euT.JC(f, f.IndexOf(" ", System.StringComparison.Ordinal) + 1);
                  byte[] response = l(euT.JL(challenge), user, password);
                  SendCommand(euT.Jk(response));
                  break;
                case 2:
                  SendCommand("AUTH NTLM");
                  SendCommand(R("NTLM", user, password, vy(), euT.J("")));
                  SendCommand(R("NTLM", user, password, vy(), euT.JC(f, f.IndexOf(" ", System.StringComparison.Ordinal) + 1)));
                  break;
                case 3:
                  // APOP is defined in RFC 1939
                  SendCommand("APOP " + user + " " + GetApopDigest());
                  break;
                case 4:
                  MTI plain = new MTI();
                  plain.b(1);
                  SendCommand(euT.J("AUTH PLAIN ") + plain.pp(user, password, authorizationIdentity));
                  break;
                case 5:
                  MTg digest = new MTg();
                  digest.b(1);
                  digest.k("pop/" + Md());
                  SendCommand("AUTH DIGEST-MD5");
                  digest.q(euT.JC(f, f.IndexOf(" ", System.StringComparison.Ordinal) + 1));
                  string digestResponse = digest.pp(user, password, authorizationIdentity);
                  // The DIGEST-MD5 response has its CRLFs removed so that it goes out as a single
                  // command line.
                  SendCommand(digestResponse.Replace(euT.J("\u000D\u000A"), euT.J("")));
                  if (f.StartsWith("+ ", System.StringComparison.Ordinal))
                  {
                    SendCommand("");
                  }
                  break;
                case 6:
                  string spn = xj();
                  // If no service principal name is configured, "POP3/<host>" is used.
                  if (spn == null || spn.Length == 0) spn = "POP3/" + vy();
                  SendCommand("AUTH GSSAPI");
                  SendCommand(R("Kerberos", user, password, spn, euT.J("")));
                  SendCommand(i(euT.JC(f, f.IndexOf(" ", System.StringComparison.Ordinal) + 1), user));
                  break;
                case 7:
                  MTc oauth = new MTc();
                  oauth.b(1);
                  string authCommand = euT.J("AUTH XOAUTH2");
                  string token = oauth.pp(user, password, authorizationIdentity);
                  // The inline form is used only if "AUTH XOAUTH2 " plus the token and CRLF fit in
                  // 255 bytes. Longer tokens are sent after a "+ " continuation.
                  if (authCommand.Length + token.Length + 2 > 255)
                  {
                    SendCommand(authCommand);

                    if (f.StartsWith("+ ", System.StringComparison.Ordinal))
                      SendCommand(token);
                  }
                  else 
                  {
                    SendCommand(authCommand + " " + token);
                  }

                  // A "+ " reply after the token carries an encoded error. An empty line is sent
                  // to end the SASL exchange before throwing.
                  if (f.StartsWith("+ ", System.StringComparison.Ordinal))
                  {
                    string error = euT.JC(f, 2);
                    error = error.Trim();
                    error = euT.JG(euT.P(error));
                    try
                    {
                      SendCommand("");
                    }
                    catch (euS)
                    {
                    }
                    throw new euS(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + error + ".");
                  }
                  break;
              }

              GetStatus();
              break;
            case 2:
              if (Wv())
              {
                try
                {
                  lock(xtx)
                  {
                    QT(2, "Forcing disconnection from POP server.");
                  }

                  SendCommand("QUIT");
                }
                finally
                {
                  Sy(false);
                }
              }

              break;
            case 5:
              SendCommand("RSET");
              break;
            case 4:
              SendCommand("DELE " + messageIndex.ToString());
              GetStatus();
              break;
            case 3:
              recipients.Clear();
              string command;
              lock (xtx)
              {
                ClearMessage();
                // maxLines -1 is set only by the headers-only retrieval and sends TOP with 0 body
                // lines. 0 sends RETR for the whole message, and any positive value becomes the
                // TOP line count.
                switch (maxLines)
                {
                  case -1:
                    command = "TOP " + messageIndex.ToString() + " 0";
                    break;
                  case 0:
                    command = "RETR " + messageIndex.ToString();
                    break;
                  default:
                    command = "TOP " + messageIndex.ToString() + " " + maxLines.ToString();
                    break;
                }
              }
              SendCommand(command);
              // The state is set after the command is acknowledged. From here on QD treats
              // incoming lines as headers until the blank line or ".".
              transferState = 1;
              bytesReceived = 0;
              if (includeHeaders)
              {
                if (I.Length != 0)
                {
                  try
                  {
                    c(0L);
                  }
                  catch (euS ex)
                  {
                    Sp(ex);
                    ra(ex);
                  }
                }

                WT(1);
              }

              WaitForTransfer();
              ParseHeaders();
              break;
            case 7:
              SendCommand("LIST");
              transferState = 3;
              WaitForTransfer();
              break;
            case 8:
              SendCommand("UIDL");
              transferState = 4;
              WaitForTransfer();
              break;
            case 9:
              GetStatus();
              break;
            case 10:
              SendCommand("LIST " + messageIndex.ToString());
              break;
            case 11:
              SendCommand("UIDL " + messageIndex.ToString());
              break;
            case 6:
              if (rawCommand.Length > 0)
              {
                SendCommand(rawCommand);
              }

              break;
          }
        }
        finally
        {
          // currentAction is always cleared in the finally block, even when an action throws.
          // Otherwise every later call would fail as busy.
          lock (xtx)
          {
            try
            {
              if (xtt != null)
              {
                if (xtt.b() == 201)
                {
                  try
                  {
                    q(false, true);
                  }
                  catch (euS)
                  {
                  }
                }

                gf();
              }
            }
            finally
            {
              currentAction = 0;
              TN();
            }
          }
        }
      }
    }
    
    internal override void WT() 
    {
      vpr = 3;
    }
    
    // Connects to the mail server, negotiating TLS as configured.
    private void ConnectToServer()
    {
      messageCount = 0;
      mailboxSize = 0;
      apopTimestamp = null;
      QT(2, "Connecting to mail server.");
      Sp();
      // Selecting message 1 also clears any header, text, size and uid cached from an earlier
      // session.
      SV(1);
      bool v = false;
      switch (xy())
      {
        // In this mode STLS is sent only on the default port 110. On other ports xW is called
        // without STLS, and the greeting is read afterwards.
        case 0:
          if (vp() == 110)
          {
            ReadGreeting();
            v = true;
            SendCommand("STLS");
            xW();
          }
          else
          {
            xW();
          }
          break;
        case 1:
          xW();
          break;
        case 2:
          ReadGreeting();
          v = true;
          SendCommand("STLS");
          xW();
          break;
      }

      // In the STLS paths the greeting was already read before the upgrade, so it must not be read
      // a second time.
      if (!v)
      {
        ReadGreeting();
      }
    }
    
    // Gets connection response and timestamp if present.
    private void ReadGreeting()
    {
      // A null command sends nothing and only reads the response line. It still fails on a reply
      // that is not "+".
      SendCommand(null);
      // The APOP timestamp runs from the first "<" to the end of the greeting line. A greeting
      // without one leaves the timestamp null.
      int start = f.IndexOf("<", System.StringComparison.Ordinal);
      if (start > -1)
      {
        apopTimestamp = euT.JC(f, start);
      }
    }
    
    // Calculates digest value using current timestamp.
    private string GetApopDigest()
    {
      // APOP needs the timestamp from the server greeting. A server that sends none cannot take
      // this login.
      if (apopTimestamp == null)
      {
        throw new euS(10000, "APOP timestamp not found.");
      }

      return euT.X(8, euT.X(6, apopTimestamp + password));
    }
    
    /// <summary>
    /// Whether to attempt to decode headers automatically.
    /// </summary>
    public void d(bool value) 
    {
      autoDecodeHeaders = value;
    }
    
    public bool Me() 
    {
      return autoDecodeHeaders;
    }
    
    /// <summary>
    /// The To and Cc recipients of the selected message.
    /// </summary>
    public eaa MX() 
    {
      return recipients;
    }
    
    /// <summary>
    /// The remote host name.
    /// </summary>
    public string Md() 
    {
      return vy();
    }
    
    public void c(string value) 
    {
      SU(value);
    }
    
    /// <summary>
    /// The server port.
    /// </summary>
    public int MY() 
    {
      return vp();
    }
    
    public void i(int value) 
    {
      HC(value);
    }
    
    /// <summary>
    /// The POP username.
    /// </summary>
    public string MR() 
    {
      return user;
    }
    
    public void b(string value) 
    {
      user = value == null ? euT.J("") : value;
    }
    
    /// <summary>
    /// The POP password.
    /// </summary>
    public string Mt() 
    {
      return password;
    }
    
    public void z(string value) 
    {
      password = value == null ? euT.J("") : value;
    }
    
    public string Mn() 
    {
      if (!Wv())
      {
        return euT.J("");
      }

      if (messageUid == null)
      {
        try
        {
          DoAction(11);
          // "+OK <n> <uid>": the uid is the text after the space found from offset 4. It is cached
          // until a new message is selected.
          messageUid = euT.JC(f, f.IndexOf(' ', 4) + 1);
        }
        catch (System.Exception ex)
        {
          ra(new euS(ex));
          return euT.J("");
        }
      }

      return messageUid;
    }
    
    /// <summary>
    /// The number of messages on the server.
    /// </summary>
    public int Mk() 
    {
      return messageCount;
    }
    
    public long Mu() 
    {
      try
      {
        DoAction(9);
      }
      catch (System.Exception ex)
      {
        ra(new euS(ex));
      }

      return mailboxSize;
    }
    
    /// <summary>
    /// The currently selected message based on index.
    /// </summary>
    public int Mz() 
    {
      return messageIndex;
    }
    
    public void SV(int value) 
    {
      lock (xtx)
      {
        // Indexes below 1 are clamped to 1, because POP3 numbers messages from 1.
        messageIndex = value < 1 ? 1 : value;
        headers.Clear();
        messageText = null;
        messageSize = 0;
        messageUid = null;
      }
    }
    
    /// <summary>
    /// The size of the selected message in bytes.
    /// </summary>
    public int iO() 
    {
      if (!Wv())
      {
        return 0;
      }

      // A size of 0 means it has not been fetched yet. A message whose real size is 0 is asked for
      // again each time.
      if (messageSize == 0)
      {
        try
        {
          DoAction(10);
          messageSize = int.Parse(euT.JC(f, f.IndexOf(' ', 4) + 1));
        }
        catch (System.Exception ex)
        {
          ra(new euS(ex));
        }
      }

      return messageSize;
    }
    
    /// <summary>
    /// The maximum number of body lines of the message to read.
    /// </summary>
    /// <remarks>
    /// The value 0 retrieves the entire message.  A value greater than 0 retrieves that 
    /// number of lines from the body of the message.
    /// </remarks>
    public int iM() 
    {
      return maxLines;
    }
    
    public void SX(int value) 
    {
      // Negative values become 0, the whole message. The -1 headers-only mode cannot be set from
      // here.
      maxLines = value > 0 ? value : 0;
    }
    
    /// <summary>
    /// Whether to include headers in the message text.
    /// </summary>
    public bool ii() 
    {
      return includeHeaders;
    }
    
    public void Sk(bool value) 
    {
      includeHeaders = value;
    }
    
    /// <summary>
    /// The current message header fields.
    /// </summary>
    public eaa iF() 
    {
      lock (xtx)
      {
        return headers;
      }
    }
    
    /// <summary>
    /// The text of the current message.
    /// </summary>
    public string iq() 
    {
      lock(xtx)
      {
        if (messageText == null)
        {
          return euT.J("");
        }

        try
        {
          return messageText.t();
        }
        catch (euS)
        {
          // Falls back to a second form of the text when the first conversion throws.
          return messageText.s();
        }
      }
    }
    
    /// <summary>
    /// Returns the current header fields of the message as a string.
    /// </summary>
    public string iC() 
    {
      string result = euT.J("");
      for (int i = 0; i < headers.Count; i++)
      {
        if (((MBS)headers[i]).V().Length > 0) result = result + ((MBS)headers[i]).V() + ":";
        result = result + " " + ((MBS)headers[i]).X() + "\u000D\u000A";
      }

      return result;
    }
    
    /// <summary>
    /// The raw text of the message.
    /// </summary>
    public byte[] ie() 
    {
      return messageText == null ? euP.xtg : messageText.Y();
    }
    
    /// <summary>
    /// The Subject header field of the current message.
    /// </summary>
    public string ip() 
    {
      return subjectHeader;
    }
    
    /// <summary>
    /// The From header field of the current message.
    /// </summary>
    public string iX() 
    {
      return fromHeader;
    }
    
    /// <summary>
    /// The Date header field of the current message.
    /// </summary>
    public string id() 
    {
      return dateHeader;
    }
    
    /// <summary>
    /// The Cc header field of the current message.
    /// </summary>
    public string ia() 
    {
      return ccHeader;
    }
    
    /// <summary>
    /// The Reply-To header field of the current message.
    /// </summary>
    public string iY() 
    {
      return replyToHeader;
    }
    
    /// <summary>
    /// The To header field of the current message.
    /// </summary>
    public string iv() 
    {
      return toHeader;
    }
    
    // Fires the ConnectionStatus event.
    public override void NN(string connectionEvent, int statusCode, string description, string detail)
    {
      if (owner != null)
      {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }
    
    // Method to notify of the connection to the server.
    public override void QB(int code, string description)
    {
      if (code == 0)
      {
        QT(2, "Connected.");
      }
      else
      {
        ra(new euS(172, "Error communicating with server."));
      }
    }
    
    // Method to notify of the disconnection from the server.
    public override void QQ(int code, string description)
    {
      if (code == 0)
      {
        QT(2, "Disconnected.");
      }
      else
      {
        ra(new euS(172, "Error communicating with server."));
      }
    }
    
    // Ends the header part and starts the body transfer.
    private void EndHeaders()
    {
      // Without IncludeHeaders, the output starts only when the body begins.
      if (!includeHeaders)
      {
        if (I.Length != 0)
        {
          try
          {
            c(0L);
          }
          catch (euS ex)
          {
            Sp(ex);
            ra(ex);
          }
        }
      }

      lineStart = true;
      transferState = 2;
      // lastHeader state is reset so that body lines are never treated as header continuations.
      WT(1);
      lastHeaderIndex = -1;
      lastHeaderRawValue = euT.J("");
    }
    
    // Receives the indicated data in an arbitrary length transfer.
    public override void QD(byte[] data, bool endOfLine)
    {
      // The headers-only TOP reply (line count 0) may end without a blank line, so a lone "."
      // while still in the header state closes the headers here; the switch below then runs in the
      // body state and sees the same "." as the end of the transfer.
      if (transferState == 1 & endOfLine && data.Length == 1 && data[0] == 46)
      {
        // A single period ends a headers-only transfer.
        EndHeaders();
      }

      switch (transferState)
      {
        case 0:
          base.QD(data, endOfLine);
          break;
        case 1:
          if (includeHeaders)
          {
            try
            {
              V(data, endOfLine ? euP.xtk : euP.xtg);
            }
            catch (euS ex)
            {
              Sp(ex);
              ra(ex);
            }

            if (messageText != null && populateMessageText)
            {
              messageText.b(data).u(endOfLine ? euP.xtk : euP.xtg);
            }
          }

          if (endOfLine)
          {
            if (data.Length == 0)
            {
              // Lowers the expected remaining byte count by the line terminator, and only while
              // the count is still at least that large, so it never goes below zero.
              if (!(vnm[1].b < vx().Length))
              {
                vnm[1].b -= vx().Length;
              }

              EndHeaders();
            }
            else
            {
              // Same rule for a header line: its bytes plus the terminator come off the expected
              // count. For example, a 20-byte line with a 2-byte terminator takes off 22.
              if (!(vnm[1].b < data.Length + vx().Length))
              {
                vnm[1].b -= data.Length + vx().Length;
              }

              string line = euT.JG(data);
              string name = MWg.b(line);
              string value = MWg.F(line);
              string rawValue = value;
              if (autoDecodeHeaders)
              {
                value = xts.n(value);
              }
              b(name, value, rawValue);
              if (name.Length > 0)
              {
                if (euT.JJ(name, euT.J("TO")))
                {
                  MSW.s(recipients, value, 0);
                }
                else if (euT.JJ(name, euT.J("CC")))
                {
                  MSW.s(recipients, value, 1);
                }
              }
              else if (value.Length > 0 && lastHeaderIndex > -1)
              {
                try
                {
                  MBS header = (MBS)headers[lastHeaderIndex];
                  if (euT.JJ(euT.J("TO"), header.V()))
                  {
                    MSW.s(recipients, value, 0);
                  }
                  else if (euT.JJ(euT.J("CC"), header.V()))
                  {
                    MSW.s(recipients, value, 1);
                  }
                }
                catch (euS ex)
                {
                  Sp(ex);
                  ra(ex);
                }
              }

              // Continuation lines keep the name of the header they belong to, so a folded
              // Content-Type still updates the decoder charset.
              if (name.Length > 0) currentHeaderName = name;
              if (euT.JJ(currentHeaderName, euT.J("Content-Type")))
              {
                xts.b(value);
                if (messageText != null)
                {
                  messageText.o(xts.g());
                }
              }
            }
          }

          break;
        case 2:
          int length = data.Length;
          // Dot-stuffing: a body line that starts with "." arrived with an extra leading period,
          // which is stripped here. A line that is only "." ends the reply, unless
          // AllowTerminationOctetInBody is set and the condition checked through vnv holds.
          if (lineStart && length > 0 && data[0] == 46)
          {
            // Remove the leading period.
            length--;
            if (length == 0 && (!allowTerminationOctetInBody || !vnv.z()))
            {
              // Single period indicates the end of the transfer.
              P();
              WW(1);
              transferState = 0;
              euI.aj(xtx);
              break;
            }
            else
            {
              // With AllowTerminationOctetInBody set, a line that is a lone "." keeps its period
              // and goes into the message as it was received.
              if (!allowTerminationOctetInBody || length > 0)
              {
                byte[] original = data;
                data = new byte[length];
                eaJ.F(original, 1, data, 0, length);
              }
            }
          }
          // Only a line that ended on the previous call can start with the terminator, so a chunk
          // that continues a partial line is never taken for dot-stuffing.
          lineStart = endOfLine;
          bytesReceived += length;
          if (endOfLine)
          {
            // Counts the CRLF that the line reader took off, so bytesReceived tracks bytes on the
            // wire. For example, a 10-byte line that ends adds 12.
            bytesReceived = bytesReceived + 2;
          }
          try
          {
            V(data, endOfLine ? euP.xtk : euP.xtg);
          }
          catch (euS ex)
          {
            Sp(ex);
            ra(ex);
          }

          if (messageText != null && populateMessageText)
          {
            messageText.b(data).u(endOfLine ? euP.xtk : euP.xtg);
          }

          if (xts.g().Length > 0)
          {
            data = euT.JL(xts.c(data));
          }

          b(1, bytesReceived, data, endOfLine);
          break;
        case 3:
          // LIST lines look like "<number> <size>". A line that fails to parse, such as the
          // closing ".", drops back to the idle state and ends WaitForTransfer.
          string listLine = xts.c(data);
          int space = listLine.IndexOf(' ');
          try
          {
            int number = int.Parse(euT.Sy(listLine, 0, space));
            int size = int.Parse(euT.JC(listLine, space + 1));
            g(number, size);
          }
          catch (System.Exception)
          {
            // Setting the state to 0 is what releases WaitForTransfer. No separate end-of-list
            // handling is done here.
            transferState = 0;
          }

          break;
        case 4:
          // UIDL lines look like "<number> <uid>". A parse failure ends the transfer, as it does
          // for LIST.
          string uidLine = xts.c(data);
          int uidSpace = uidLine.IndexOf(' ');
          try
          {
            int uidNumber = int.Parse(euT.Sy(uidLine, 0, uidSpace));
            string uid = euT.JC(uidLine, uidSpace + 1);
            h(uidNumber, uid);
          }
          catch (System.Exception)
          {
            transferState = 0;
          }

          break;
      }
    }
    
    // Fires the StartTransfer event.
    public override void WT(int direction)
    {
      if (owner != null)
      {
        owner.FireStartTransfer(direction);
      }
    }
    
    // Fires the Transfer event.
    public void b(int direction, long bytesTransferred, byte[] text, bool endOfLine)
    {
      if (owner != null)
      {
        owner.FireTransfer(direction, bytesTransferred, vnm[direction].X(bytesTransferred), text, endOfLine);
      }
    }
    
    // Fires the Transfer event.
    public override void BT(int direction, long bytesTransferred, byte[] text)
    {
      if (owner != null)
      {
        owner.FireTransfer(direction, bytesTransferred, vnm[direction].X(bytesTransferred), text, false);
      }
    }
    
    // Fires the EndTransfer event.
    public override void WW(int direction) 
    {
      if (owner != null) 
      {
        owner.FireEndTransfer(direction); 
      }
    }
    
    // Fires the Error event.
    public override void FireError(int code, string description)
    {
      if (owner != null)
      {
        owner.FireError(code, description);
      }
    }

    // Fires the MessageList event.
    public void g(int number, int size)
    {
      if (owner != null)
      {
        owner.FireMessageList(number, euT.J(""), size);
      }
    }

    // Fires the MessageList event.
    public void h(int number, string uid)
    {
      if (owner != null)
      {
        owner.FireMessageList(number, uid, 0);
      }
    }

    // Fires the PITrail event.
    public override void QT(int direction, string message)
    {
      if (owner != null)
      {
        owner.FirePITrail(direction, message);
      }
    }
    
    // Fires the Header event.
    public void b(string name, string value, string rawValue)
    {
      // A nameless line is appended to the last header, but only when that header was kept under
      // MaxHeaders. When the previous raw value ended with "?=" and this one starts with
      // "=?", the decoded text is joined directly, as one split encoded word.
      if (name.Length == 0 && lastHeaderIndex > -1)
      {
        // This expects at least one header to exist already. A continuation line that comes before
        // any named header has nothing to attach to.
        MBS last = (MBS)eaP.X(headers);
        rawValue = rawValue.Trim();
        if (autoDecodeHeaders && lastHeaderRawValue.EndsWith("?=", System.StringComparison.Ordinal) && rawValue.StartsWith("=?", System.StringComparison.Ordinal))
        {
          // Header too long, so it's been split.  Append current portion to last decoded header.
          last.e(last.X() + value);
        }
        else
        {
          last.V(value);
        }
      }
      else if (name.Length > 0 && (maxHeaders == -1 || headers.Count < maxHeaders))
        {
          headers.Add(new MBS(name, value));
          lastHeaderIndex = headers.Count - 1;
        }
      else if (name.Length > 0)
        {
          lastHeaderIndex = -1;
        }

      lastHeaderRawValue = rawValue;

      if (owner != null)
      {
        owner.FireHeader(name, value);
      }
    }
    
    #endregion

    #region Protected Instance Fields

    protected internal static byte[] Q = euT.JP("+");
    // POP3 connection, STARTTLS command.
    protected internal static byte[] s = euT.JP("STLS\u000D\u000A");
    #endregion
  }

  // Holds settings used when using a proxied firewall.
  internal sealed class MPP : euQ
  {
    #region Public Instance Constructors

    public MPP() {
    }

    public MPP(string host, int port)
      : this(host, port, "", "", 0, false) {
    }

    public MPP(string host, int port, string user, string password)
      : this(host, port, user, password, 0, false) {
    }

    public MPP(string host, int port, string user, string password, int mode, bool flag) {
      F(host);
      c(password);
      b(port);
      m(mode);
      h(user);
      o(flag);
    }
    #endregion

    #region Public Instance Properties

    // Gets the AuthScheme as a string.
    public string g() {
      return e(authScheme);
    }

    // Returns the AuthScheme setting encoded as an integer.
    public int X() {
      return authScheme;
    }

    // Gets the authorization string.
    public string Y() {
      return Q;
    }

    // Gets the password.
    public string m() {
      return password;
    }

    // Gets the port.
    public int V() {
      return port;
    }

    // Gets the host.
    public string s() {
      return host;
    }

    public int t() {
      return mode;
    }

    /// <summary>
    /// Mode 0 is reported as 3 when the caller asks for the default.
    /// </summary>
    public int s(bool useDefault) {
      if (mode == 0 & useDefault)
        return 3;
      else
        return mode;
    }

    // Gets the user.
    public string o() {
      return user;
    }

    public bool A() {
      return flag;
    }
    #endregion

    #region Public Instance Methods

    /// <summary>
    /// Changing the scheme drops the built authorization string. Choosing scheme 3 also clears the
    /// credentials.
    /// </summary>
    public void R(int scheme) {
      if (!(authScheme == scheme)) {
        Q = euT.J("");
        if (scheme == 3) user = password = euT.J("");
      }

      authScheme = scheme;
    }

    // Sets a proprietary authorization string that is used as-is.
    public void l(string value) {
      Q = value == null ? euT.J("") : value;
      // A string set here is used as it is and switches the scheme to 2.
      authScheme = 2; // Proprietary.
    }

    // Sets the password and updates the authorization string.
    public void c(string value) {
      password = euT.J(value);
      gf();
    }

    public void b(int value) {
      port = value;
    }

    public void F(string value) {
      host = value == null ? euT.J("") : value;
    }

    public void m(int value) {
      mode = value;
    }

    // Sets the user and updates the authorization string.
    public void h(string value) {
      user = euT.J(value);
      gf();
    }

    public void n(bool value) {
      cleartextFilter = value;
    }

    public void g(string value) {
      extra = value;
    }

    public string z() {
      return extra;
    }

    public void o(bool value) {
      flag = value;
    }

    // Parses enumeration into an AuthScheme string.
    public static string e(int scheme) {
      switch (scheme) {
        case 0: // paBasic
          return euT.J("Basic");
        case 1: // paDigest
          return euT.J("Digest");
        case 2: // paProprietary
          return euT.J("Proprietary");
        case 3: // paNone
          return euT.J("None");
        case 4: // paNTLM
          return euT.J("NTLM");
        case 5: // paNegotiate
          return euT.J("Negotiate");
        case 6: // paAutomatic
          return euT.J("Automatic");
        default:
          return euT.J("");
      }
    }

    public static string s(string host, euH resolver) {
      if (euP.X())
        return eey.V(host, resolver);
      else
        return euT.J("");
    }

    // This method is used to check whether a proxy should be used to connect to a server.
    public static bool V(bool throwOnError) {
      try {
        return eer.OK("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
      }
      catch (System.Exception ex) {
        if (throwOnError) throw new euS(0, euS.R(ex));
      }

      return false;
    }

    // This method returns the proxy server registered in the Windows
    // registry.
    public static string u(bool throwOnError) {
      try {
        return eer.OK("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
      }
      catch (System.Exception ex) {
        if (throwOnError) throw new euS(0, euS.R(ex));
      }

      return "";
    }

    public static bool s(string host, int port, string scheme) {
      try { 
        string overrides = eer.OK("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
        return s(overrides, host, port, scheme);
      }
      catch (System.Exception) {
        return false;
      }
    }

    public static bool s(string overrides, string host, int port, string scheme) { 
      try {
      if (overrides == null || overrides.Trim().Length == 0) return false;
      
      string[] entries = overrides.Split(new char[]{';'}, System.StringSplitOptions.RemoveEmptyEntries);

      for (int i = 0; i < entries.Length; i++) {
        entries[i] = entries[i].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      }

      if (entries.Length == 0) return false;

      if (scheme != null && scheme.Trim().Length > 0) {
        scheme = scheme.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        if (!scheme.EndsWith("://", System.StringComparison.Ordinal)) scheme += "://";

        for (int i = 0; i < entries.Length; i++) {
          if (entries[i].Equals(scheme)) return true;
        }
      }

      if (port > 0) {
        for (int i = 0; i < entries.Length; i++) {
          if (entries[i].Equals(port.ToString() ?? "")) return true;
        }
      }

      if (host != null && host.Trim().Length > 0) {
        host = host.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);

        for (int i = 0; i < entries.Length; i++) {
          if (entries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(host)) return true;

          if (entries[i].Contains("*")) {
            bool matched = false;

            string rest = host;
            string pattern = entries[i];

            // The wildcard match walks along the host. A literal prefix must match exactly, a "*"
            // skips ahead to the next literal part, and a trailing "*" matches whatever is left.
            while (rest.Length > 0 && pattern.Length > 0) {
              if (pattern.Equals("*")) {
                matched = true;
                break;
              }
              else if (pattern[0] == '*') {
                while (pattern.Length > 0 && pattern[0] == '*') {
                  pattern = euT.JC(pattern, 1);
                }

                if (pattern.Length == 0) {
                  matched = true;
                  break;
                }

                int star = pattern.IndexOf("*", System.StringComparison.Ordinal);
                string part = star < 0 ? pattern : euT.Sy(pattern, 0, star);
                int found = rest.IndexOf(part, System.StringComparison.Ordinal);
                if (found < 0) {
                  break;
                }
                rest = euT.JC(rest, found);
              }
              else {
                int nextStar = pattern.IndexOf("*", System.StringComparison.Ordinal);
                if (nextStar < 0) {
                  // The last literal part, with no "*" after it, must equal the rest of the host
                  // exactly.
                  matched = pattern.Equals(rest);
                  break;
                }
                else if (rest.Length >= nextStar && euT.Sy(rest, 0, nextStar).Equals(euT.Sy(pattern, 0, nextStar))) {
                  rest = euT.JC(rest, nextStar);
                  pattern = euT.JC(pattern, nextStar);
                }
                else {
                  break;
                }
              }
            }

            if (matched) return true;
          }
        }
      }

      return false;
      }
      catch (System.Exception) {
        return false;
      }
    }
    #endregion

    #region Private Instance Methods

    // Builds the authorization string from the credentials.
    private void gf() {
      // Without both a user and a password, no authorization string is built. For scheme 0 the
      // string is "Basic " followed by the encoded user:password.
      if (user.Length == 0 || password.Length == 0) {
        Q = euT.J("");
        return;
      }

      switch (authScheme) {
        case 0: // paBasic
          Q = euT.J("Basic ") + euT.X(1, user + ":" + password);
          break;
        case 1: // paDigest
          break;
        case 4: // paNTLM
          break;
      }
    }
    #endregion

    #region Clone

    // Creates a new object that is a copy of the current instance.
    public override object Clone() {
      // This is a shallow copy. Every field is a string or a value type, so the copy can change
      // its own settings without affecting the original.
      return MemberwiseClone();
    }
    #endregion

    #region Public Instance Fields

    // The authorization string for proxy authentication.
    public string Q = euT.J("");
    #endregion

    #region Private Instance Fields

    private string password = euT.J("");
    private string user = euT.J("");
    private string host = euT.J("");
    private string extra = euT.J("");
    private int port = 80;
    private int mode = 0;
    private int authScheme = 0; // Basic.
    private bool cleartextFilter = true;
    private bool flag = false;
    #endregion
  }
}
