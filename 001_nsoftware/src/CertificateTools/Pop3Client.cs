/*
 * Runs a POP3 mail session one synchronous action at a time. Public methods route through
 * DoAction, which uses currentAction as a busy flag, sends commands with ExecuteCommand and always
 * returns to idle in its finally block. Retrieve, LIST and UIDL replies span many lines, so
 * DoAction sets transferState and blocks in WaitForTransfer until OnDataReceived, fed line by
 * line, returns the state to idle. While headers arrive, OnDataReceived stores them through
 * AddHeader and rebuilds the recipient list; body lines go to the output, messageBuffer and
 * listener events. Values cached per message (unique id, size) last until SetMessageIndex clears
 * them.
 */
using System;
using System.Text;
using System.ComponentModel.Design;
using Asn1Support;

namespace CertificateTools {
  //*************************************************************************
  internal class Pop3Client : AuthConfig, IProtocolCommands {

    //************************************************************************
    // Constants.
    // Error codes for exceptions.
    public const int ProtocolError = 171;
    public const int ConnectionError = 172;
    public const int TransferError = 173;
    public const int Busy = 174;
    public const int FileExists = 176;
    /// <summary>
    /// Thrown by GetApopDigest when the server greeting held no "&lt;" timestamp.
    /// </summary>
    public const int ApopTimestampMissing = 10000;

    //Other constants
    internal const int DefaultPort = 110;
    internal const int SecurePort = 995;

    // DoAction constants.
    private const int ACTION_NONE = 0;
    private const int ACTION_LOGOFF = 1;
    private const int ACTION_LOGOFFCANCEL = 2;
    private const int ACTION_LISTMESSAGES = 3;
    private const int ACTION_DELETE = 4;
    /// <summary>
    /// Header names compared case-insensitively in OnDataReceived; a match rewrites the recipient
    /// list, with type 0 for To and 1 for Cc.
    /// </summary>
    private const string ION_RECIPIENT_TO = "TO";
    private const string ION_RECIPIENT_CC = "CC";

    // Action codes.
    internal const int ActionConnect = 0;
    /// <summary>
    /// Each value picks one branch of the switch in DoAction.
    /// </summary>
    internal const int ActionLogin = 1;
    internal const int ActionQuit = 2;
    internal const int ActionRetrieve = 3;
    internal const int ActionDelete = 4;
    internal const int ActionReset = 5;
    internal const int ActionCustom = 6;
    internal const int ActionList = 7;
    internal const int ActionUidl = 8;
    internal const int ActionStat = 9;
    internal const int ActionListSize = 10;
    internal const int ActionHeaders = 11;

    // Authentication types.
    public const int AuthUserPass = 0;
    /// <summary>
    /// Values of authMechanism; each picks a login exchange in DoAction.
    /// </summary>
    public const int AuthCramMd5 = 1;
    public const int AuthNtlm = 2;
    public const int AuthApop = 3;
    public const int AuthPlain = 4;
    public const int AuthDigestMd5 = 5;
    public const int AuthGssApi = 6;
    public const int AuthXOAuth2 = 7;

    // Transfer states.
    private const int XFER_IDLE = 0;
    /// <summary>
    /// How OnDataReceived treats each incoming line; WaitForTransfer keeps polling until this is
    /// back at XFER_IDLE.
    /// </summary>
    private const int XFER_HEADERS = 1;
    private const int XFER_BODY = 2;
    private const int XFER_LIST = 3;
    private const int XFER_UIDL = 4;

    // Trace kinds.
    private const int TRACE_CLIENT = 0;
    /// <summary>
    /// Passed to OnTrace as the direction argument of the listener's trail event.
    /// </summary>
    private const int TRACE_SERVER = 1;
    private const int TRACE_INFO = 2;

    // Transfer direction.
    private const int DIRECTION_DOWNLOAD = 1;

    // SSL start modes.
    private const int SSL_AUTOMATIC = 0;
    /// <summary>
    /// Connect resolves SSL_AUTOMATIC to one of the other two from the remote port.
    /// </summary>
    private const int SSL_IMPLICIT = 1;
    private const int SSL_EXPLICIT = 2;

    /// <summary>
    /// ACTION_NONE while idle; set under syncRoot by DoAction and reset in its finally, so a second
    /// action started meanwhile throws Busy.
    /// </summary>
    private int currentAction;
    /// <summary>
    /// Written by DoAction when a multi-line reply starts and reset to XFER_IDLE by OnDataReceived
    /// or Cancel.
    /// </summary>
    private int transferState;
    /// <summary>
    /// Both filled only by UpdateStat from the STAT reply, and zeroed by Connect and Reset.
    /// </summary>
    private int messageCount;
    private long mailboxSize;
    /// <summary>
    /// 0 sends RETR, a positive n sends TOP with n lines, and -1 (set only inside RetrieveComplete)
    /// sends TOP with 0 lines and skips every local-file step; SetTopLineCount turns negatives into
    /// 0.
    /// </summary>
    private int topLineCount;
    private bool includeHeaders;
    private bool overwrite;
    /// <summary>
    /// Body bytes reported in transfer events, counting two extra bytes for each finished line.
    /// </summary>
    private long bytesTransferred;
    /// <summary>
    /// Null after SetMessageIndex; ClearMessage or AppendMessageData make a new one.
    /// </summary>
    private ByteBuffer2 messageBuffer;
    /// <summary>
    /// Zero means not yet fetched, so FetchMessageSize asks the server again.
    /// </summary>
    private int messageSize;
    /// <summary>
    /// Null means FetchUniqueId has to query the server.
    /// </summary>
    private string uniqueId;
    /// <summary>
    /// True when the last body chunk ended a line, so a leading dot is only treated as stuffing at
    /// the start of a line.
    /// </summary>
    private bool lineComplete;
    /// <summary>
    /// When true, RetrieveMessage looks up the size first so transfer events can give a percentage.
    /// </summary>
    private bool getMessageSize;
    /// <summary>
    /// Lets a lone dot line pass as body data while BlockingSupport is active.
    /// </summary>
    private bool allowTerminationOctetInBody;
    private IPop3EventListener listener;
    private OAuthSession oauth;
    /// <summary>
    /// Connect sets it to null, and ReadGreeting fills it only if the greeting contains "&lt;".
    /// </summary>
    private string apopTimestamp = "";
    /// <summary>
    /// One-based; SetMessageIndex raises anything below 1 to 1.
    /// </summary>
    private int messageIndex = 1;
    private string customCommand = "";
    private string userName = "";
    private string password = "";
    private string authorizationIdentity = "";
    private bool autoDecodeHeaders = true;
    /// <summary>
    /// Kept across continuation lines so Content-Type handling still applies to a wrapped value.
    /// </summary>
    private string lastHeaderName = "";
    private ObjectList headers = new ObjectList();
    /// <summary>
    /// -1 means no limit on stored headers.
    /// </summary>
    private int maxHeaders = -1;
    private ObjectList recipients = new ObjectList();
    /// <summary>
    /// Index of the header that continuation lines extend, or -1 when the last named header was
    /// dropped by the limit.
    /// </summary>
    private int lastHeaderIndex = -1;
    /// <summary>
    /// Previous header line, checked for an ending "?=" to join encoded words.
    /// </summary>
    private string lastHeaderLine = "";
    private string subject = "";
    private string from = "";
    private string date = "";
    private string cc = "";
    private string replyTo = "";
    private string to = "";
    /// <summary>
    /// Reapplied to TextEncoder by ResetDecoder at the start of each action.
    /// </summary>
    private string charset = "";
    /// <summary>
    /// When false, received lines are not copied into messageBuffer.
    /// </summary>
    private bool populateMessageText = true;

    /// <summary>
    /// Takes the event listener from the context when it implements IPop3EventListener, and uses
    /// CRLF as the line ending.
    /// </summary>
    public Pop3Client(object context, object owner) : base(context, owner) {
      if (context is IPop3EventListener) this.listener = (IPop3EventListener)context;
      this.SetEndOfLine(ByteConstants.CrLf);
      try {
        // A failure to set the port is ignored, so construction still completes, and standardPort
        // is set anyway.
        this.SetRemotePort(DefaultPort);
      } catch (NativeException) {}
      this.standardPort = DefaultPort;
      this.oauth = new OAuthSession(this, new Object());
    }

    public override void SetContext(object context)
    {
      if (context is IPop3EventListener) this.listener = (IPop3EventListener)context;
      base.SetContext(context);
    }

    public override void OnNotification(int code)
    {
      // Code 6 only raises pendingNotification; every code is still passed to the base.
      if (code == 6) {
        this.pendingNotification = true;
      }
      base.OnNotification(code);
    }

    //*************************************************************************
    //PROPERTIES
    //

    // MaxHeaders
    //****************************************************************
    protected internal override string ProcessOption(PropertyRequest request) {
      // Each known option returns its value as text on a get, or stores the new value and falls
      // through to return "" on a set.
      if (request.Matches("MaxHeaders")) {
        if (request.IsGet()) return (this.maxHeaders).ToString() ?? "";
        this.maxHeaders = request.GetInt();
      }
      // IncludeHeaders
      else if (request.Matches("IncludeHeaders")) {
        if (request.IsGet()) return (this.includeHeaders).ToString() ?? "";
        this.includeHeaders = request.GetBool();
      }
      // GetMessageSize
      else if (request.Matches("GetMessageSize")) {
        if (request.IsGet()) return (this.getMessageSize).ToString() ?? "";
        this.getMessageSize = request.GetBool();
      }
      // AuthorizationIdentity
      else if (request.Matches("AuthorizationIdentity")) {
        if (request.IsGet()) return (this.authorizationIdentity) ?? "";
        this.authorizationIdentity = request.GetString();
      }
      // AutoDecodeHeaders
      else if (request.Matches("AutoDecodeHeaders")) {
        if (request.IsGet()) return (this.GetAutoDecodeHeaders()).ToString() ?? "";
        this.SetAutoDecodeHeaders(request.GetBool());
      }
      // PopulateMessageText
      else if (request.Matches("PopulateMessageText")) {
        if (request.IsGet()) return (this.populateMessageText).ToString() ?? "";
        this.populateMessageText = request.GetBool();
      }
      //charset
      else if (request.Matches("charset") || request.Matches("encoding")) {
        // Kept locally for ResetDecoder and also passed on, so gets return whatever the base
        // reports.
        if (!request.IsGet()) this.charset = request.GetText();
        return base.ProcessOption(request);
      }
      // AllowTerminationOctetInBody
      else if (request.Matches("AllowTerminationOctetInBody")) {
        if (request.IsGet()) return (this.allowTerminationOctetInBody).ToString() ?? "";
        this.allowTerminationOctetInBody = request.GetBool();
      }
      else {
        // Unknown names go first to the OAuth session and then to the base.
        if (oauth.IsOAuthSetting(request)) return oauth.HandleProperty(request);
        return base.ProcessOption(request);
      }
      return "";
    }

    //****************************************************************
    public long GetMessageSize()
    {
      // These getters may send commands, since the Fetch methods query the server when nothing is
      // cached.
      return FetchMessageSize();
    }

    //****************************************************************
    public long GetMailboxSize()
    {
      return FetchMailboxSize();
    }

    //****************************************************************
    public string GetUniqueId()
    {
      return FetchUniqueId();
    }

    //*************************************************************************
    //METHODS
    //
    public override void Login()
    {
      this.RunAction(ActionLogin);
    }

    //****************************************************************
    public void DeleteMessage()
    {
      this.RunAction(ActionDelete);
    }

    //****************************************************************
    public override void Logout()
    {
      this.RunAction(ActionQuit);
    }

    //****************************************************************
    public override void Reset()
    {
      // Clears session and message state but keeps settings such as includeHeaders, maxHeaders,
      // getMessageSize and populateMessageText.
      base.Reset();
      //
      this.ClearMessage();
      this.lineComplete = false;
      this.currentAction = 0;
      this.transferState = 0;
      this.messageCount = 0;
      this.mailboxSize = 0;
      this.messageIndex = 1;
      this.topLineCount = 0;
      this.overwrite = false;
      this.messageSize = 0;
      this.lastHeaderIndex = -1;
      this.apopTimestamp = "";
      this.customCommand = "";
      this.userName = "";
      this.password = "";
      this.lastHeaderLine = "";
      this.charset = "";
      this.uniqueId = null;
      this.recipients   = new ObjectList();
      this.oauth.Reset();

    }

    //****************************************************************
    public void RollbackDeletes()
    {
      // RSET, then the stored charset is cleared, so later actions decode with no preset charset.
      this.RunAction(ActionReset);
      this.charset = "";
    }

    //****************************************************************
    public override void Cancel() 
    {
      // Zeroing transferState under the lock is what lets the WaitForTransfer loop end.
      lock(this.syncRoot) {
        base.Cancel();
        this.transferState = 0;
      }
    }

    //****************************************************************
    public void RetrieveMessage()
    {
      // Slot 1 is DIRECTION_DOWNLOAD; ExpectedSize drives percent-done and is reduced while header
      // lines arrive, and 0 is used when the size is not requested.
      this.transfers[1].ExpectedSize = (this.getMessageSize) ? this.FetchMessageSize() : 0;

      this.RunAction(ActionRetrieve);
    }

    //****************************************************************
    public void RetrieveComplete()
    {
      // Sets the count to -1 for this one call so DoAction sends TOP with 0 lines and skips the
      // local file; the finally puts the caller's value back even when the action throws.
      int tempError_msgnum = this.topLineCount;
      this.topLineCount = -1; // temporarily overriding property value
      try {
        this.RunAction(ActionRetrieve);
      } finally {
        this.topLineCount = tempError_msgnum;
      }
    }

    //****************************************************************
    public void ListMessages()
    {
      this.RunAction(ActionList);
    }

    //****************************************************************
    public void ListUniqueIds()
    {
      this.RunAction(ActionUidl);
    }

    //****************************************************************
    public string Localize(string value)
    {
      // Passes the text through Asn1DateTime.NormalizeDateString.
      return Asn1DateTime.NormalizeDateString(value);
    }

    //************************************************************************
    public void ApplyConnectionSettings(ByteStream stream)
    {
      // When a stream is set, localFile is emptied so received data goes to the stream instead of
      // a file.
      this.SetOutputStream(stream);
      if (this.outputStream != null) {
        this.localFile = "";
      }
    }

    //************************************************************************
    public void SendCustomCommand(string command)
    {
      // A null command becomes "", which DoAction's custom branch treats as nothing to send.
      this.customCommand = (command != null) ? command : "";
      this.DoAction(ActionCustom);
    }

    //****************************************************************
    private void ExecuteCommand(string command)
    {
      // Sends a command. Internal use only.

      if (command != null) {
        lock(this.syncRoot) {
          // The password line is traced masked when MaskSensitiveData allows it; a null command is
          // not traced at all.
          if (command.StartsWith("PASS ", StringComparison.Ordinal) && this.MaskSensitiveData()) {
            this.OnTrace(TRACE_CLIENT, "PASS ******");
          }
          else {
            this.OnTrace(TRACE_CLIENT, command);
          }
        }
      }
      // A null command only reads a reply, which is how ReadGreeting gets the server greeting.
      this.Transact(command, lineEnding);
      lock(this.syncRoot) {
        this.OnTrace(TRACE_SERVER, this.lastReply);
      }
      // Only replies starting with "+" pass, which covers both "+OK" and the "+ " continuation
      // prompts used during AUTH.
      if (!this.lastReply.StartsWith("+", StringComparison.Ordinal)) {
        throw (new NativeException(ProtocolError, "POP protocol error. " + this.lastReply + "."));
      }
    }

    //************************************************************************
    private void ExtractHeaderFields()
    {
      // When a name repeats, the last header wins; fields for names that do not appear keep the
      // values set by ClearMessage.
      for(int i=0; i<this.headers.Count; i++) {
        Header2 header = (Header2) this.headers[i];
        if (header.IsNamed("subject")) {
          this.subject = header.GetHeaderValue();
        }
        else if (header.IsNamed("from")) {
          this.from = header.GetHeaderValue();
        }
        else if (header.IsNamed("date")) {
          this.date = header.GetHeaderValue();
        }
        else if (header.IsNamed("cc")) {
          this.cc = header.GetHeaderValue();
        }
        else if (header.IsNamed("reply-to")) {
          this.replyTo = header.GetHeaderValue();
        }
        else if (header.IsNamed("to")) {
          this.to = header.GetHeaderValue();
        }
      }
    }

    //****************************************************************
    private void ClearMessage()
    {
      // Called under syncRoot before each retrieval, so fields, headers and the buffer all start
      // empty.
      this.lastHeaderName = this.subject = this.from = this.date = this.cc = this.replyTo = this.to = "";
      this.headers.Clear();
      this.lastHeaderIndex = -1;
      this.messageBuffer = new ByteBuffer2();
    }

    //****************************************************************
    private void WaitForTransfer()
    {
      // Waits for data to arrive.
      lock(this.syncRoot) {
        // Holds syncRoot and polls until transferState is 0, which OnDataReceived sets on the
        // final dot or on an unparsable list line, and Cancel also sets.
        this.SetBusy(true);
        while (this.transferState != 0) {
          this.Poll(); // wait for transfer to end
        }
      }

      // Show we are done
      this.SetBusy(false);
    }

    //****************************************************************
    private void UpdateStat()
    {
      // Obtains message count and mailbox size.

      this.ExecuteCommand("STAT");
      // The count starts at index 4, after "+OK "; for "+OK 2 320" the space after the count is
      // found at 5, the count is "2" and the size is "320". A reply that does not parse throws out
      // of the action.
      int pos1 = this.lastReply.IndexOf(' ', 5);
      string temp1 = StringUtil.Slice(this.lastReply, 4, pos1);
      this.messageCount = Int32.Parse(temp1);
      temp1 = StringUtil.SubstringFrom(this.lastReply, pos1 + 1);
      this.mailboxSize = Int64.Parse(temp1);
    }

    //****************************************************************
    internal override void ResetDecoder() 
    {
      // Each action starts with a fresh decoder using the configured charset, so a Content-Type
      // from an earlier message has no effect.
      base.ResetDecoder();
      TextEncoder.Reset();
      TextEncoder.SetCharset(this.charset);
    }

    //****************************************************************
    public bool IsIdle()
    {
      return (this.currentAction == ACTION_NONE);
    }

    //****************************************************************
    public void RunAction(int action)
    {
      this.DoAction(action);
    }

    //****************************************************************
    private void DoAction(int action)
    {
      // Used with synchronous methods to perform an action.

      if (action == ACTION_NONE) {
        // ACTION_NONE does not start an action; it only stops the worker.
        StopWorker();

        return;
      }

      lock(this.syncRoot) {
        // Only one action at a time: a call from an event handler during a transfer throws Busy
        // here.
        if (this.currentAction != ACTION_NONE) {
          throw (new NativeException(Busy, "Busy performing current action."));
        }

        this.ResetDecoder();
        this.currentAction = action;
      }

      try {
        switch(action) {
          // LOGIN
          case ActionLogin:
            // With XOAUTH2 and no explicit identity, the OAuth session authorizes and its auth
            // header becomes the identity passed to the helper.
            string authIdentity = this.authorizationIdentity;

            if (this.authMechanism == AuthXOAuth2 && StringUtil.IsNullOrEmpty(authIdentity) && this.oauth.HasAnyToken()) {
              this.oauth.Authorize(true);
              authIdentity = this.oauth.GetAuthHeader();
            }

            // Login connects lazily, reading the greeting and running STLS when needed.
            if (!this.IsOpen()) {
              this.Connect();
            }

            switch(this.authMechanism) {
              case AuthUserPass:
                this.ExecuteCommand("USER " + this.userName);
                this.ExecuteCommand("PASS " + this.password);
                break;
              case AuthCramMd5:
                this.ExecuteCommand("AUTH CRAM-MD5");
                // The challenge is the text after the first space of the "+ " reply; the computed
                // digest is sent Base64-encoded.
                string temp4 = StringUtil.SubstringFrom(this.lastReply, this.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1);
                byte[] temp5 = this.ComputeCramMd5Response(StringUtil.ToBytes(temp4), this.userName, this.password);
                this.ExecuteCommand(StringUtil.ToBase64(temp5));
                break;
              case AuthNtlm:
                this.ExecuteCommand("AUTH NTLM");
                // First token has an empty challenge; the second uses the text after the first
                // space of the server's reply to the first.
                this.ExecuteCommand(this.GetSecurityToken("NTLM", this.userName, this.password, this.GetRemoteHost(), ""));
                this.ExecuteCommand(this.GetSecurityToken("NTLM", this.userName, this.password, this.GetRemoteHost(), StringUtil.SubstringFrom(this.lastReply, this.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1)));
                break;
              case AuthApop:
                this.ExecuteCommand("APOP " + this.userName + " " + this.GetApopDigest());
                break;
              case AuthPlain:
                // PLAIN sends its response on the same line as the AUTH command.
                PlainAuthHelper spv = new PlainAuthHelper();
                spv.SetMode(1);
                this.ExecuteCommand("AUTH PLAIN " + spv.GetResponse(this.userName, this.password, this.authorizationIdentity));
                break;
              case AuthDigestMd5:
                DigestMd5SaslClient sasldigestmd5 = new DigestMd5SaslClient();
                sasldigestmd5.SetMode(1);
                sasldigestmd5.SetDigestUri("pop/" + this.GetHostName());
                this.ExecuteCommand("AUTH DIGEST-MD5");
                sasldigestmd5.SetChallenge(StringUtil.SubstringFrom(this.lastReply, this.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1));
                string temp7 = sasldigestmd5.GetResponse(this.userName, this.password, this.authorizationIdentity);
                // Line endings are removed so the response goes as one command; if the server
                // prompts again with "+ ", an empty line completes the exchange.
                this.ExecuteCommand(temp7.Replace(lineEnding, ""));
                if (this.lastReply.StartsWith("+ ", StringComparison.Ordinal)) {
                  this.ExecuteCommand("");
                }
                break;
              case AuthGssApi:
                // Without a configured principal name the default is "POP3/" followed by the
                // remote host.
                string spnToUse = this.GetServicePrincipalName();
                if (spnToUse == null || spnToUse.Length == 0) {
                  spnToUse = "POP3/" + this.GetRemoteHost();
                }
                this.ExecuteCommand("AUTH GSSAPI");
                this.ExecuteCommand(this.GetSecurityToken("Kerberos", this.userName, this.password, spnToUse, ""));
                this.ExecuteCommand(this.GetGssapiResponse(StringUtil.SubstringFrom(this.lastReply, this.lastReply.IndexOf(" ", StringComparison.Ordinal) + 1), this.userName));
                break;
              case AuthXOAuth2:
                XOAuth2Helper spv2 = new XOAuth2Helper();
                spv2.SetMode(1);
                String rawrequest = "AUTH XOAUTH2";
                String request = spv2.GetResponse(this.userName, this.password, authIdentity);
                // "AUTH XOAUTH2" is 12 characters, so a response longer than 241 characters pushes
                // the line past 255 and is sent after the server's "+ " prompt instead.
                if (rawrequest.Length + request.Length + 2 > 255) {
                  this.ExecuteCommand(rawrequest);
                  if (this.lastReply.StartsWith("+ ", StringComparison.Ordinal)) {
                    this.ExecuteCommand(request);
                  }
                }
                else {
                  this.ExecuteCommand(rawrequest + " " + request);
                }
                // A "+ " reply at this point means the server rejected the token; its Base64
                // payload is decoded into the message, an empty line ends the exchange with any
                // error ignored, and ProtocolError is thrown.
                if (this.lastReply.StartsWith("+ ", StringComparison.Ordinal)) {
                  string err = StringUtil.SubstringFrom(this.lastReply, 2);
                  err = err.Trim();
                  err = StringUtil.ToText(StringUtil.FromBase64(err));
                  try {
                    this.ExecuteCommand("");
                  } catch (NativeException) {
                  }
                  throw (new NativeException(ProtocolError, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + err + "."));
                }
                break;
            }

            // After any login, STAT fills the message count and mailbox size.
            this.UpdateStat();

            break;

          // QUIT
          case ActionQuit:
            // SetConnected(false) runs in the finally, so the session is marked disconnected even
            // when QUIT fails.
            if (this.IsOpen()) {
              try {
                lock(this.syncRoot) {
                  this.OnTrace(TRACE_INFO, "Forcing disconnection from POP server.");
                }
                this.ExecuteCommand("QUIT");
              } finally {
                this.SetConnected(false);
              }
            }
            break;

          // RESET
          case ActionReset:
            this.ExecuteCommand("RSET");
            break;

          // DELETE
          case ActionDelete:
            // DELE uses the current index; the following STAT refreshes count and size.
            this.ExecuteCommand("DELE " + this.messageIndex.ToString());
            this.UpdateStat();
            break;

          // RETRIEVEMESSAGE
          case ActionRetrieve:
            // The file check is skipped when no local file is set, when Overwrite is true, and for
            // headers-only retrieval.
            if (!this.overwrite && this.localFile.Length != 0 && this.topLineCount != -1) {
              if (new ExpiryInfo(this.localFile).Exists()) {
                throw (new NativeException(FileExists, "LocalFile already exists and Overwrite is False."));
              }
            }

            this.recipients.Clear();
            string temp8 = "";
            lock(this.syncRoot) {
              this.ClearMessage();
              // Example: index 3 gives "RETR 3" for 0, "TOP 3 10" for 10, and "TOP 3 0" for -1.
              switch(this.topLineCount) {
                case -1:
                  temp8 = "TOP " + this.messageIndex.ToString() + " 0";
                  break;
                case 0:
                  temp8 = "RETR " + this.messageIndex.ToString();
                  break;
                default:
                  // CharacterLength
                  temp8 = "TOP " + this.messageIndex.ToString() + " " + this.topLineCount.ToString();
                  break;
              }
            }
            this.ExecuteCommand(temp8);
            // Set only after the command succeeds; a failing reply throws before the wait, so
            // nothing is left waiting.
            this.transferState = XFER_HEADERS;
            this.bytesTransferred = 0;
            // With headers included, the file is reset and the transfer starts before the headers
            // are written; otherwise EndMessageHeaders does both when the body begins.
            if (this.includeHeaders) {
              if (this.localFile.Length != 0 && this.topLineCount != -1) {
                //overwrite the file (if there is one)
                try {
                  this.ResetLocalFile(0);
                }
                catch (NativeException ce) {
                  this.RecordError(ce);
                  this.ReportError(ce);
                }
              }
              this.OnStartTransfer(DIRECTION_DOWNLOAD);
            }
            // Header fields are read only after the full reply has arrived.
            this.WaitForTransfer();
            this.ExtractHeaderFields();
            break;

          // LISTMESSAGES
          case ActionList:
            this.ExecuteCommand("LIST");
            // Every following line is parsed as "number size" in OnDataReceived until one fails to
            // parse.
            this.transferState = XFER_LIST;
            this.WaitForTransfer();
            break;

          // READMESSAGEUIDS
          case ActionUidl:
            this.ExecuteCommand("UIDL");
            this.transferState = XFER_UIDL;
            this.WaitForTransfer();
            break;

          // STAT
          case ActionStat:
            this.UpdateStat();
            break;

          // GETMESSAGEINFO
          case ActionListSize:
            // Single-line reply; FetchMessageSize reads the size from lastReply.
            this.ExecuteCommand("LIST " + this.messageIndex.ToString());
            break;

          // GETMESSAGEUID
          case ActionHeaders:
            // Single-line reply; FetchUniqueId reads the id from lastReply.
            this.ExecuteCommand("UIDL " + this.messageIndex.ToString());
            break;

          // OTHERCOMMAND
          case ActionCustom:
            if (this.customCommand.Length > 0) {
              this.ExecuteCommand(this.customCommand);
            }
            break;
        }

      } finally {
        // A pending operation with status 201 closes the connection, ignoring errors. The inner
        // finally always clears currentAction, so a failed action does not leave the client busy.
        lock(this.syncRoot) {
          try {
            if (this.pendingOperation != null) {
              if (this.pendingOperation.GetStatus() == 201) {
                try {
                  this.CloseConnection(false, true);
                } catch (NativeException) {
                }
              }
              this.ClearPendingOperation();
            }

          } finally {
            this.currentAction = ACTION_NONE;
            this.ReleaseDeferredDisconnect();
          }
        }
      } //finally
    }

    //****************************************************************
    internal override void ApplyDefaults()
    {
      this.defaultOptions = 3;
    }

    //****************************************************************
    private void Connect()
    {
      // apopTimestamp becomes null so APOP fails cleanly unless this connection's greeting
      // supplies a timestamp.
      this.messageCount = 0;
      this.mailboxSize = 0;
      this.apopTimestamp = null;
      this.OnTrace(TRACE_INFO, "Connecting to mail server.");
      this.OpenConnection();
      // Moves to message 1 and drops any cached per-message data.
      this.SetMessageIndex(1);
      bool greetingRead = false;
      int sslStartMode = this.GetSslStartMode();
      if (sslStartMode == SSL_AUTOMATIC) {
        // Example: port 110 resolves to explicit (plain greeting, then STLS); port 995 or any
        // other port resolves to implicit TLS from the start.
        sslStartMode = (this.GetRemotePort() == DefaultPort) ? SSL_EXPLICIT : SSL_IMPLICIT;
      }
      switch (sslStartMode) {
        case SSL_EXPLICIT:
          // The greeting must be read in plain text before STLS is sent.
          this.ReadGreeting();
          greetingRead = true;
          this.ExecuteCommand("STLS");
          this.StartSsl();
          break;
        case SSL_IMPLICIT:
          this.StartSsl();
          break;
      }
      // Implicit mode and any other mode read the greeting here, after TLS if it was started.
      if (!greetingRead)
        this.ReadGreeting();
    }

    //****************************************************************
    private void ReadGreeting()
    {
      this.ExecuteCommand(null);
      // Keeps everything from "<" to the end of the reply; for "+OK ready <12.34@srv>" the
      // timestamp is "<12.34@srv>".
      int idx = this.lastReply.IndexOf("<", StringComparison.Ordinal);
      if (idx > -1) {
        this.apopTimestamp = StringUtil.SubstringFrom(this.lastReply, idx);
      }
    }

    //****************************************************************
    private string GetApopDigest()
    {
      //Returns the hashed timestamp for the APOP method.
      if (this.apopTimestamp == null) {
        throw (new NativeException(ApopTimestampMissing, "APOP timestamp not found."));
      }

      // The timestamp followed by the password goes through StringUtil.Encode twice.
      return StringUtil.Encode(8, StringUtil.Encode(6, this.apopTimestamp + this.password));
    }

    //****************************************************************
    public int GetCurrentAction()
    {
      return this.currentAction;
    }

    //****************************************************************
    public void SetAutoDecodeHeaders(bool value)
    {
      this.autoDecodeHeaders = value;
    }

    //****************************************************************
    public bool GetAutoDecodeHeaders()
    {
      return this.autoDecodeHeaders;
    }

    //****************************************************************
    public MailAddress GetRecipient(int index)
    {
      // EnsureRecipient throws 202 for an index outside the list and fills an empty slot with a
      // blank MailAddress.
      this.EnsureRecipient(index);
      return (MailAddress)this.recipients[index];
    }

    //****************************************************************
    internal void EnsureRecipient(int index)
    {
      // Creates the message recipient at the index if missing

      if (index < 0 || index >= this.recipients.Count) {
        throw (new NativeException(202, "Invalid MessageRecipientIndex."));
      }

      if (this.recipients[index] == null) {
        this.recipients.SetItem(new MailAddress(), index);
      }
    }

    //****************************************************************
    public ObjectList GetRecipients()
    {
      // Returns the live list, which the next retrieval clears and rebuilds.
      return this.recipients;
    }

    //****************************************************************
    public int GetRecipientCount()
    {
      return this.recipients.Count;
    }

    //****************************************************************
    public void RemoveRecipient(int index)
    {
      // Negative indexes are ignored; upper bounds are left to RemoveItem.
      if (index >= 0) {
        this.recipients.RemoveItem(index);
      }
    }

    //****************************************************************
    public string GetHostName()
    {
      return this.GetRemoteHost();
    }

    //****************************************************************
    public void SetHost(string host)
    {
      this.SetRemoteHost(host);
    }

    //****************************************************************
    public int GetPort()
    {
      return this.GetRemotePort();
    }

    //****************************************************************
    public void SetPort(int port)
    {
      this.SetRemotePort(port);
    }

    //****************************************************************
    public string GetUserName()
    {
      return this.userName;
    }

    //****************************************************************
    public void SetUserName(string value)
    {
      // Null is stored as "" so command strings never contain null.
      this.userName = (value != null) ? value : "";
    }

    //****************************************************************
    public string GetPassword()
    {
      return this.password;
    }
    
    //****************************************************************
    public void SetPassword(string value)
    {
      this.password = (value != null) ? value : "";
    }

    //****************************************************************
    public OAuthTokens GetOAuthState()
    {
      return this.oauth.GetTokens();
    }
    
    //****************************************************************
    public string FetchUniqueId()
    {
      // Unique id of the current message

      if (!this.IsOpen()) {
        return "";
      }

      if (this.uniqueId == null) {
        try {
          this.DoAction(ActionHeaders);
          // For "+OK 3 XYZ" the search starts at index 4, finds the space after "3", and "XYZ" is
          // cached.
          this.uniqueId = StringUtil.SubstringFrom(this.lastReply, this.lastReply.IndexOf(' ', 4) + 1);
        } catch (Exception ex) {
          // Errors, including Busy during another action, are reported, and "" is returned without
          // caching.
          this.ReportError(new NativeException(ex));
          return "";
        }
      }
      return this.uniqueId;
    }

    //****************************************************************
    public int GetMessageCount()
    {
      return this.messageCount;
    }

    //****************************************************************
    public long FetchMailboxSize()
    {
      try {
        // Sends STAT on every call; on failure the last known size is returned after the error is
        // reported.
        this.DoAction(ActionStat);
      } catch (Exception ex) {
        this.ReportError(new NativeException(ex));
      }
      return this.mailboxSize;
    }

    //****************************************************************
    public int GetMessageIndex()
    {
      return this.messageIndex;
    }

    //****************************************************************
    public void SetMessageIndex(int index)
    {
      lock(this.syncRoot) {
        // Clearing the caches makes the next size or id lookup go to the server; a null buffer
        // makes GetMessageText return "".
        this.messageIndex = (index < 1) ? 1 : index;

        // clear local info
        this.headers.Clear();
        this.messageBuffer = null;
        this.messageSize = 0;
        this.uniqueId = null;
      }
    }

    //****************************************************************
    public int FetchMessageSize()
    {
      // Message size in bytes

      if (!this.IsOpen()) {
        return 0;
      }

      if (this.messageSize == 0) {
        try {
          this.DoAction(ActionListSize);
          // "+OK 2 1500" yields 1500; a reported size of 0 is not cached, so it is fetched again
          // on each call.
          this.messageSize = Int32.Parse(StringUtil.SubstringFrom(this.lastReply, this.lastReply.IndexOf(' ', 4) + 1));
        } catch (Exception ex) {
          this.ReportError(new NativeException(ex));
        }
      }
      return this.messageSize;
    }

    //****************************************************************
    public int GetTopLineCount()
    {
      return this.topLineCount;
    }

    //****************************************************************
    public void SetTopLineCount(int value)
    {
      // Values of 0 or below mean the whole message (RETR).
      this.topLineCount = (value > 0) ? value : 0;
    }

    //****************************************************************
    public bool GetIncludeHeaders()
    {
      return this.includeHeaders;
    }

    //****************************************************************
    public void SetIncludeHeaders(bool value)
    {
      this.includeHeaders = value;
    }

    //****************************************************************
    public bool GetOverwrite()
    {
      return this.overwrite;
    }

    //****************************************************************
    public void SetOverwrite(bool value)
    {
      this.overwrite = value;
    }

    //****************************************************************
    public void SendCommand(string command)
    {
      // Same as SendCustomCommand: sends one line through DoAction, and an empty command sends
      // nothing.
      this.customCommand = (command != null) ? command : "";
      this.DoAction(ActionCustom);
    }

    //****************************************************************
    public ObjectList GetHeaders()
    {
      // The lock covers only reading the reference; the caller gets the live list.
      lock(this.syncRoot) {
        return this.headers;
      }
    }

    //****************************************************************
    public string GetMessageText()
    {
      // Text of the message being retrieved.

      lock(this.syncRoot) {
        if (this.messageBuffer == null) {
          return "";
        }
        try {
          // If decoding throws, the raw text is returned instead.
          return this.messageBuffer.GetDecodedText();
        } catch (NativeException) {
          return this.messageBuffer.GetRawText();
        }
      }
    }

    //****************************************************************
    public string GetHeaderText()
    {
      // Headers of the message being retrieved.
      string temp9 = "";
      // Builds "Name: value" lines joined with lineEnding; an entry with an empty name gives "
      // value".
      for(int i=0; i<this.headers.Count; i++) {

        if (((Header2)this.headers[i]).GetHeaderName().Length > 0) {
          temp9 = temp9 + ((Header2)this.headers[i]).GetHeaderName() + ":";
        }

        temp9 = temp9 + " " + ((Header2)this.headers[i]).GetHeaderValue() + lineEnding;
      }
      return temp9;
    }

    //****************************************************************
    public void ParseHeaderText(string text)
    {
      // Parses the given text into the same header list retrieval fills.
      HeaderParser.ParseInto(this.headers, text);
    }

    //****************************************************************
    internal void AppendMessageData(byte[] data)
    {
      // Creates the buffer on demand, since SetMessageIndex may have nulled it.
      if (this.messageBuffer == null) {
        this.messageBuffer = new ByteBuffer2();
      }
      this.messageBuffer.AppendData(data);
    }

    //****************************************************************
    public byte[] GetMessageBytes()
    {
      //Contents of the message being retrieved.

      if (this.messageBuffer != null) {
        return this.messageBuffer.ToArray();
      }

      // With no buffer the result is an empty array, never null.
      return ByteConstants.Empty;
    }

    //****************************************************************
    public String GetSubject() {
      return this.subject;
    }

    //****************************************************************
    public String GetFrom() {
      return this.from;
    }

    //****************************************************************
    public String GetDate() {
      return this.date;
    }

    //****************************************************************
    public string GetCc() {
      return this.cc;
    }

    //****************************************************************
    public string GetReplyTo() {
      return this.replyTo;
    }

    //****************************************************************
    public string GetTo() {
      return this.to;
    }

    #region Events

    //****************************************************************
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
    {
      // pass the connection status on to the subscriber
      if (this.listener != null) {
        // The detail argument is not passed on to the listener.
        this.listener.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    //****************************************************************
    public override void OnConnected(int statusCode, string description)
    {
      // means the socket connected
      if (statusCode == 0) {
        // Status 0 means success; any other status is reported as ConnectionError.
        this.OnTrace(TRACE_INFO, "Connected.");
      }
      // means a problem
      else {
        this.ReportError(new NativeException(ConnectionError, "Error communicating with server."));
      }
    }

    //****************************************************************
    public override void OnDisconnected(int statusCode, string description)
    {
      if (statusCode == 0) {
        this.OnTrace(TRACE_INFO, "Disconnected.");
      }
      else {
        this.ReportError(new NativeException(ConnectionError, "Error communicating with server."));
      }
    }

    //****************************************************************
    private void EndMessageHeaders()
    {
      // end of the headers
      if (!this.includeHeaders && this.localFile.Length != 0 && this.topLineCount != -1) {
        //overwrite the file (if there is one)
        try {
          this.ResetLocalFile(0);
        }
        catch (NativeException ex) {
          this.RecordError(ex);
          this.ReportError(ex);
        }
      }
      // lineComplete makes the first body line eligible for dot handling.
      this.lineComplete = true;
      this.transferState = XFER_BODY;
      this.OnStartTransfer(DIRECTION_DOWNLOAD);
      this.lastHeaderIndex = -1;
      this.lastHeaderLine = "";
    }

    //****************************************************************
    public override void OnDataReceived(byte[] data, bool endOfLine)
    {
      // a lone dot while reading headers
      if (this.transferState == XFER_HEADERS && endOfLine && data.Length == 1 && data[0] == '.') {
        this.EndMessageHeaders();
      }

      switch(this.transferState) {

        case XFER_IDLE:
          base.OnDataReceived(data, endOfLine);
          break;

        case XFER_HEADERS:
          // Header lines go to the output and buffer only when included, with CRLF added only when
          // the chunk ends a line.
          if (this.includeHeaders) {
            try {
              this.WriteToOutput(data, endOfLine ? ByteConstants.CrlfBytes : ByteConstants.Empty);
            }
            catch (NativeException ce) {
              this.RecordError(ce);
              this.ReportError(ce);
            }
            if (this.messageBuffer != null && this.populateMessageText) {
              this.messageBuffer.Write(data).WriteTail(endOfLine ? ByteConstants.CrlfBytes : ByteConstants.Empty);
            }
          }

          // Chunks that do not end a line are only copied; header parsing waits for a full line.
          if (endOfLine) {
            // Empty last chunk. We are done.
            if (data.Length == 0) {
              if (this.transfers[1].ExpectedSize >= this.GetEndOfLine().Length) {
                this.transfers[1].ExpectedSize -= this.GetEndOfLine().Length;
              }

              this.EndMessageHeaders();
              return;
            }

            // Last chunk.
            if (this.transfers[1].ExpectedSize >= data.Length + this.GetEndOfLine().Length) {
              this.transfers[1].ExpectedSize -= data.Length + this.GetEndOfLine().Length;
            }

            // The undecoded value is kept for AddHeader's encoded-word join check.
            string line1 = StringUtil.ToText(data);
            string header = HeaderParser.GetHeaderName(line1);
            string s1 = HeaderParser.GetHeaderValue(line1);
            string unwrappedLine = s1;
            if (this.autoDecodeHeaders) {
              s1 = TextEncoder.DecodeHeader(s1);
            }

            this.AddHeader(header, s1, unwrappedLine);

            // A To or Cc line replaces the recipient entries of that type with the addresses
            // parsed from its value.
            if (header.Length > 0) {
              if (StringUtil.EqualsIgnoreCase(header, ION_RECIPIENT_TO)) {
                OptionParser.ReplaceEntries(this.recipients, s1, 0);
              }
              else if (StringUtil.EqualsIgnoreCase(header, ION_RECIPIENT_CC)) {
                OptionParser.ReplaceEntries(this.recipients, s1, 1);
              }
            }
            else if (s1.Length > 0 && this.lastHeaderIndex > -1) {
              try {
                Header2 headerObject = (Header2) this.headers[this.lastHeaderIndex];
                if (StringUtil.EqualsIgnoreCase(ION_RECIPIENT_TO, headerObject.GetHeaderName())) {
                  OptionParser.ReplaceEntries(this.recipients, headerObject.GetHeaderValue(), 0);
                }
                else if (StringUtil.EqualsIgnoreCase(ION_RECIPIENT_CC, headerObject.GetHeaderName())) {
                  OptionParser.ReplaceEntries(this.recipients, headerObject.GetHeaderValue(), 1);
                }
              }
              catch (NativeException iae) {
                this.RecordError(iae);
                this.ReportError(iae);
              }
            }

            // Continuation lines have an empty name and keep the previous name.
            if (header.Length > 0) {
              this.lastHeaderName = header;
            }

            // Content-Type header is encountered
            if (StringUtil.EqualsIgnoreCase(this.lastHeaderName, "Content-Type")) {
              // Also runs for continuation lines of Content-Type, using that line's value.
              TextEncoder.SetContentType(s1);
              if (this.messageBuffer != null) {
                this.messageBuffer.SetCharset(TextEncoder.GetCharset());
              }
            }
          }
          break;
        case XFER_BODY:
          int bytesReceived = data.Length;
          // Dot-stuffing: a leading dot is dropped only at the start of a line, so "..x" becomes
          // ".x" and a lone "." ends the message.
          if (this.lineComplete && bytesReceived > 0 && data[0] == '.') {
            // Cut off the dot at the beginning of the line.
            bytesReceived--;

            if (bytesReceived == 0) {
              // If both conditions hold, the lone dot is passed through as body data and the
              // transfer keeps going.
              if (!this.allowTerminationOctetInBody || !BlockingSupport.IsActive()) {
                this.CloseOutput();
                this.OnEndTransfer(DIRECTION_DOWNLOAD);
                this.transferState = XFER_IDLE;
                // Wakes any thread waiting on syncRoot for the transfer to finish.
                ThreadWaiter.Notify(this.syncRoot);

                return;
              }
            }

            // Copies the line without its leading dot.
            if (!this.allowTerminationOctetInBody || bytesReceived > 0) {
              byte[] temp10 = data;
              data = new byte[bytesReceived];
              ArrayUtil.Copy(temp10, 1, data, 0, bytesReceived);
            }
          }

          this.lineComplete = endOfLine;
          // Each finished line adds 2 bytes for its CRLF to the running count.
          this.bytesTransferred += bytesReceived;
          if (endOfLine) {
            this.bytesTransferred += 2;
          }

          try {
            this.WriteToOutput(data, endOfLine ? ByteConstants.CrlfBytes : ByteConstants.Empty);
          } catch (NativeException iae2) {
            this.RecordError(iae2);
            this.ReportError(iae2);
          }
          if (this.messageBuffer != null && this.populateMessageText) {
            this.messageBuffer.Write(data).WriteTail(endOfLine ? ByteConstants.CrlfBytes : ByteConstants.Empty);
          }

          // Only the event copy is decoded; the output and buffer already got the raw bytes.
          if (TextEncoder.GetCharset().Length > 0) {
            //Convert the data based on the encoding value.
            data = StringUtil.ToBytes(TextEncoder.Decode(data));
          }

          this.RaiseTransfer(DIRECTION_DOWNLOAD, this.bytesTransferred, data, endOfLine);
          break;
        case XFER_LIST:
          // "1 1200" raises message 1 with size 1200; the final "." fails to parse and returns the
          // state to idle, which ends WaitForTransfer, as any malformed line does.
          string temp11 = TextEncoder.Decode(data);

          int pos1 = temp11.IndexOf(' ');

          try {
            int message = Int32.Parse(StringUtil.Slice(temp11, 0, pos1));
            int size = Int32.Parse(StringUtil.SubstringFrom(temp11, pos1 + 1));
            this.RaiseMessageSizeList(message, size);
          } catch (Exception) {
            this.transferState = XFER_IDLE;
          }
          break;
        case XFER_UIDL:
          // "1 abc" raises message 1 with id "abc"; a line that does not parse, including the
          // final ".", ends the transfer.
          string temp12 = TextEncoder.Decode(data);
          int pos2 = temp12.IndexOf(' ');

          try {
            int message = Int32.Parse(StringUtil.Slice(temp12, 0, pos2));
            string uid = StringUtil.SubstringFrom(temp12, pos2 + 1);
            this.RaiseUniqueIdList(message, uid);
          } catch (Exception) {
            this.transferState = XFER_IDLE;
          }
          break;
      }
    }

    //****************************************************************
    public override void OnStartTransfer(int direction)
    {
      // fire start messages
      if (this.listener != null) {
        this.listener.FireStartTransfer(direction);
      }
    }

    //****************************************************************
    public void RaiseTransfer(int direction, long transferred, byte[] text, bool endOfLine)
    {
      // fire transfer events
      if (this.listener != null) {
        // Percent done comes from the transfer slot for this direction and its ExpectedSize.
        this.listener.FireTransfer(direction, transferred, this.transfers[direction].GetPercentDone(transferred), text, endOfLine);
      }
    }

    //****************************************************************
    public override void OnTransfer(int direction, long transferred, byte[] text)
    {
      // fire transfer events
      if (this.listener != null) {
        this.listener.FireTransfer(direction, transferred, this.transfers[direction].GetPercentDone(transferred), text, false);
      }
    }

    //****************************************************************
    public override void OnEndTransfer(int direction)
    {
      // fire end messages
      if (this.listener != null) {
        this.listener.FireEndTransfer(direction);
      }
    }

    //****************************************************************
    public override void OnError(int errorCode, string description)
    {
      // fire error events
      if (this.listener != null) {
        this.listener.FireError(errorCode, description);
      }
    }

    //****************************************************************
    public void SendHeaders(string[] names, string[] values)
    {
      // fire launch browser events
      if (this.listener != null) {
        // Forwards the names and values unchanged to the listener's FireLaunchBrowser.
        this.listener.FireLaunchBrowser(names, values);
      }
    }

    //****************************************************************
    public void SendText(string message)
    {
      // fire SSL status events
      if (this.listener != null) {
        this.listener.FireSSLStatus(message);
      }
    }

    //****************************************************************
    public void ProcessPayload(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
    {
      // fire SSL server authentication events
      if (this.listener != null) {
        // The listener may change the accept array to pass its decision back.
        this.listener.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
      }
    }

    //****************************************************************
    public void SendCommand(int errorCode, string description)
    {
      // fire error
      if (this.listener != null) {
        // Unlike the string overload, this one only reports an error to the listener and sends
        // nothing.
        this.listener.FireError(errorCode, description);
      }
    }

    //****************************************************************
    public void SendResponse(int logLevel, string message, string logType)
    {
      // fire log
      if (this.listener != null) {
        this.listener.FireLog(logLevel, message, logType);
      }
    }

    //****************************************************************
    public virtual void RaiseMessageSizeList(int message, int size)
    {
      // fire messageList
      if (this.listener != null) {
        // A size list has no id, so the id is ""; a UIDL list reports size 0.
        this.listener.FireMessageList(message, "", size);
      }
    }

    //****************************************************************
    public virtual void RaiseUniqueIdList(int message, string uid)
    {
      // fire messageListUID
      if (this.listener != null) {
        this.listener.FireMessageList(message, uid, 0);
      }
    }

    //****************************************************************
    public override void OnTrace(int direction, string message)
    {
      // fire trail
      if (this.listener != null) {
        // Forwards every trace line, including the masked PASS line, to the listener.
        this.listener.FirePITrail(direction, message);
      }
    }

    //****************************************************************
    public virtual void AddHeader(string field, string value, string line)
    {
      //overridable event that catches a header.

      if (field.Length == 0) {
        // A limit of -1 means unlimited. New headers are added only while Count < maxHeaders.
        // Continuation lines are appended only when the header they continue was stored.
        if (this.lastHeaderIndex > -1) {
          // lastHeaderIndex above -1 means the last list entry is the header that was just stored,
          // so it is the one extended.
          Header2 temp13 = (Header2)ArrayHelpers.LastItemOrNull(this.headers);
          // The trimmed line is also what gets saved as lastHeaderLine below.
          line = line.Trim();

          if (this.autoDecodeHeaders && this.lastHeaderLine.EndsWith("?=", StringComparison.Ordinal) && line.StartsWith("=?", StringComparison.Ordinal)) {
            //don't add a space since it's a continued encoding, per rfc2047.
            temp13.SetHeaderValue(temp13.GetHeaderValue() + value);
          }
          else {
            temp13.AppendValue(value);
          }
        }
      }
      else {
        // Example: with a limit of 2, a third named header is dropped and its continuation lines
        // are skipped.
        if (this.maxHeaders == -1 || this.headers.Count < this.maxHeaders) {
          this.headers.Add(new Header2(field, value));
          this.lastHeaderIndex = this.headers.Count - 1;
        }
        else {
          this.lastHeaderIndex = -1;
        }
      }

      // Saved even for dropped headers, so the next line's encoded-word check uses it.
      this.lastHeaderLine = line;
      // Inform our owner.
      if (this.listener != null) {
        // The listener sees every line, including continuations with an empty name and headers
        // over the limit.
        this.listener.FireHeader(field, value);
      }
    }

    //
    // Events
    #endregion

    //************************************************************************
    protected internal static byte[] ContinuationBytes = StringUtil.GetBytes("+"); // To speed up comparison.
    protected internal static byte[] StartTlsCommand = StringUtil.GetBytes("STLS\r\n"); // StartTLS command.
  }
}
