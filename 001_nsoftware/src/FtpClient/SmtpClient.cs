/*
 * Implements an SMTP client on top of ImapSessionBase. Public calls store fields or recipients,
 * then pass an action code to ExecuteActionAsync. That method lets one action run at a time,
 * connects when the action needs it (greeting, EHLO or HELO, optional STARTTLS, AUTH), runs the
 * action, and afterwards may send QUIT. For mail actions, BuildHeaders assembles the header block
 * from the fields, and SendMessageAsync writes MAIL, RCPT, DATA and the body either to the
 * connection or to queueStream. ReserveQueueFileAsync writes such a transcript to a ".queued" file
 * or to memory. ProcessQueueAsync later replays each queued file over one connection. Events go to
 * the owner when it implements IAddressEvents.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using FtpLogging;

#pragma warning disable 1591

namespace FtpClient
{
  internal class SmtpClient : ImapSessionBase
  {
    /// <summary>
    /// Error codes used in the exceptions thrown below: 161 for a reply that is empty or starts
    /// with any digit other than 1, 2 or 3; 162 from connection events; 164 when From is empty; 165
    /// when no To recipient exists and AllowEmptyTo is off; 166 when another action is still
    /// running.
    /// </summary>
    public const int
      ProtocolErrorCode = 161,
      ConnectionErrorCode = 162,
      NoSenderErrorCode = 164,
      NoRecipientErrorCode = 165,
      BusyErrorCode = 166;
    /// <summary>
    /// Action codes passed to ExecuteActionAsync, which gives them their meaning. Code 2 runs
    /// ForceDisconnectAsync. Codes 3, 7, 8 and 9 all send a message, with the verb MAIL, SAML, SOML
    /// or SEND chosen in SendMailCommandAsync. Code 10 sends customCommand.
    /// </summary>
    protected internal const int
      ActionNone = 0,
      ActionResetSession = 1,
      ActionNoop = 2,
      ActionFlush = 3,
      ActionRset = 4,
      ActionSendTo = 5,
      ActionVerify = 6,
      ActionStartTls = 7,
      ActiobribeMexate = 8,
      ActionClose = 9,
      ActionSendCommand = 10;
    /// <summary>
    /// SendMessageAsync compares the value a recipient's _ehi() returns with 0, 1 and 2. This
    /// selects the stopOnToErrors, stopOnCcErrors or stopOnBccErrors rule. A recipient with any
    /// other value always stops the send when its RCPT fails.
    /// </summary>
    public const int
      RecipientKindTo = 0,
      RecipientKindCc = 1,
      RecipientKindBcc = 2,
      RecipientKindRaw = 4,
      RecipientKindEnvelope = 6,
      RecipientKindHeaderOnly = 7;
    /// <summary>
    /// ResetState stores this value through _Lxh and in _gtf. In ConnectAsync, when _U2h() equals
    /// this value or ConnectedStatusCode and the SSL mode is 0, the explicit STARTTLS path is
    /// taken.
    /// </summary>
    protected internal const int ReadyStatusCode = 25;
    protected internal const int ProcessingStatusCode = 465;
    protected internal const int ConnectedStatusCode = 587;
    /// <summary>
    /// Holds the action code in progress, or 0 when idle. ExecuteActionAsync sets it under the _tFf
    /// lock and clears it in a finally block. While it is nonzero, any new action fails with code
    /// 166.
    /// </summary>
    private int currentAction;
    protected internal static byte[] ServiceReadyBytes = StringUtil._1Xg("220");
    protected internal static byte[] OkBytes = StringUtil._1Xg("250");
    protected internal static byte[] StartTlsBytes = StringUtil._1Xg("STARTTLS\r\n");
    private bool stopOnBccErrors;
    /// <summary>
    /// When this is non-null, SendWithStreamAsync writes command lines here instead of to the
    /// socket and reads no reply. Mail actions then also skip ConnectAsync and the leading RSET.
    /// </summary>
    private ByteStream queueStream;
    /// <summary>
    /// Line length passed to the header encoders when foldHeaders is on. EXPN and VRFY commands
    /// also use it.
    /// </summary>
    private int maxHeaderLength = 72;
    private bool useEhlo = true;
    private bool stopOnToErrors = true;
    private bool stopOnCcErrors = true;
    private bool keepQueue;
    private string from = "";
    private string replyTo = "";
    private string subject = "";
    private string otherHeaders = "";
    private string messageText = "";
    private string hello = "";
    private string customCommand = "";
    private string user = "";
    private string password = "";
    private string returnPath = "";
    /// <summary>
    /// A null value means the body must be encoded again from messageText on the next
    /// GetMessageBytes call. SetMessageBody sets it to null for this reason.
    /// </summary>
    private byte[] messageBytes = Defaults._fJg;
    private string returnReceiptTo = "";
    private string dispositionNotificationTo = "";
    /// <summary>
    /// Set by ReserveQueueFileAsync when the path starts with "*". While it is true, SendLineAsync
    /// writes no command lines to a supplied stream.
    /// </summary>
    private bool queueToMemory;
    private int priority;
    private int importance;
    private int sensitivity;
    /// <summary>
    /// The value "*" means BuildHeaders generates the Date when it is called with regenerate set.
    /// It caches the result in generatedDate. Any other value is sent as given, and an empty value
    /// leaves the header out.
    /// </summary>
    private string dateHeader = "*";
    private string generatedDate = "";
    /// <summary>
    /// Follows the same "*" rule as dateHeader, with generatedMessageId as the cache and
    /// GenerateMessageId as the source.
    /// </summary>
    private string messageId = "*";
    private string generatedMessageId = "";
    private ObjectList recipients = new ObjectList();
    private bool allowEmptyTo;
    private ObjectList headerList = new ObjectList();
    private string headersString = "";
    private bool foldHeaders = true;
    private bool sendRset = true;
    private bool addBccHeader;
    private string authorizationIdentity = "";
    private string messageIdAlgorithm = "SHA1";
    /// <summary>
    /// The last chunk passed to OnTransferAsync. Reading the TransferText setting returns it as
    /// text.
    /// </summary>
    protected internal byte[] lastTransfer = Defaults._fJg;
    /// <summary>
    /// Stays null when the owner does not implement IAddressEvents. Every On* event handler checks
    /// it before firing.
    /// </summary>
    private IAddressEvents events;

    public SmtpClient(object owner, object context) : base(owner, context)
    {
      if (owner is IAddressEvents)
      {
        events = (IAddressEvents)owner;
      }
      ResetState();
    }

    public override async Task ResetAsync()
    {
      ResetState();
    }

    /// <summary>
    /// Restores every setting and message field to its default, including fresh recipient and
    /// header lists. An OAuthException from _XBd or _Lxh is swallowed so that ClearMessageFields
    /// and the _gtf assignment still run.
    /// </summary>
    private void ResetState()
    {
      currentAction = 0;
      maxHeaderLength = 72;
      useEhlo = true;
      stopOnToErrors = true;
      stopOnCcErrors = true;
      stopOnBccErrors = false;
      from = "";
      replyTo = "";
      subject = "";
      otherHeaders = "";
      messageText = "";
      hello = "";
      customCommand = "";
      user = "";
      password = "";
      returnPath = "";
      queueStream = null;
      keepQueue = false;
      messageBytes = Defaults._fJg;
      returnReceiptTo = "";
      dispositionNotificationTo = "";
      priority = 0;
      importance = 0;
      sensitivity = 0;
      dateHeader = "*";
      generatedDate = "";
      messageId = "*";
      generatedMessageId = "";
      allowEmptyTo = false;
      recipients = new ObjectList();
      headerList = new ObjectList();
      headersString = "";
      foldHeaders = true;
      sendRset = true;
      addBccHeader = false;
      authorizationIdentity = "";
      messageIdAlgorithm = "SHA1";
      _TWi(60);
      _4S(Defaults._Bai);
      try { _XBd(4096); _Lxh(ReadyStatusCode); } catch (OAuthException) { }
      ClearMessageFields();
      _gtf = ReadyStatusCode;
    }

    public override void OnProtocolStep(int step)
    {
      if (step == 6)
      {
        _qMG = true;
      }
      base.OnProtocolStep(step);
    }

    /// <summary>
    /// Reads or writes a setting by name. When _odf() is true, the current value is returned as
    /// text. Otherwise the value is taken from the setting, stored, and an empty string is
    /// returned. Names not matched here, and writes to the read-only MessageHeadersString and
    /// TransferText, fall through to the base class.
    /// </summary>
    protected internal override async Task<string> GetPropertyAsync(ConfigLine setting)
    {
      if (setting._I0d("KeepQueue"))
      {
        if (setting._odf())
        {
          return keepQueue.ToString() ?? "";
        }
        keepQueue = setting._irB();
        return "";
      }
      else if (setting._I0d("MaxHeaderLength"))
      {
        if (setting._odf())
        {
          var length = GetMaxHeaderLength();
          return length.ToString() ?? "";
        }
        // SetMaxHeaderLength stores any negative value as 0.
        SetMaxHeaderLength(setting._TOg());
        return "";
      }
      else if (setting._I0d("AllowEmptyTo"))
      {
        if (setting._odf())
        {
          return GetAllowEmptyTo().ToString() ?? "";
        }
        SetAllowEmptyTo(setting._irB());
        return "";
      }
      else if (setting._I0d("Hello"))
      {
        if (setting._odf())
        {
          return GetHello() ?? "";
        }
        SetHello(setting._hvi());
        return "";
      }
      else if (setting._I0d("StopOnBccErrors"))
      {
        if (setting._odf())
        {
          return stopOnBccErrors.ToString() ?? "";
        }
        stopOnBccErrors = setting._irB();
        return "";
      }
      else if (setting._I0d("StopOnToErrors"))
      {
        if (setting._odf())
        {
          return stopOnToErrors.ToString() ?? "";
        }
        stopOnToErrors = setting._irB();
        return "";
      }
      else if (setting._I0d("StopOnCcErrors"))
      {
        if (setting._odf())
        {
          return stopOnCcErrors.ToString() ?? "";
        }
        stopOnCcErrors = setting._irB();
        return "";
      }
      else if (setting._I0d("OtherHeaders"))
      {
        if (setting._odf())
        {
          return GetOtherHeaders();
        }
        SetOtherHeaders(setting._KzC());
        return "";
      }
      else if (setting._I0d("ReturnPath"))
      {
        if (setting._odf())
        {
          return GetReturnPath();
        }
        SetReturnPath(setting._KzC());
        return "";
      }
      else if (setting._I0d("FoldHeaders"))
      {
        if (setting._odf())
        {
          return foldHeaders.ToString() ?? "";
        }
        foldHeaders = setting._irB();
        return "";
      }
      else if (setting._I0d("AuthorizationIdentity"))
      {
        if (setting._odf())
        {
          return authorizationIdentity ?? "";
        }
        authorizationIdentity = setting._hvi();
        return "";
      }
      else if (setting._I0d("MessageIdAlgorithm"))
      {
        if (setting._odf())
        {
          return messageIdAlgorithm;
        }
        messageIdAlgorithm = setting._hvi();
        return "";
      }
      else if (setting._I0d("SendRSET"))
      {
        if (setting._odf())
        {
          return sendRset.ToString() ?? "";
        }
        sendRset = setting._irB();
        return "";
      }
      else if (setting._I0d("MessageHeadersString"))
      {
        if (setting._odf())
        {
          // Builds the headers without regenerating them, so Date and Message-Id show the values
          // from the last send, or are absent before the first one.
          return GetMessageHeadersString();
        }
      }
      else if (setting._I0d("TransferText"))
      {
        if (setting._odf())
        {
          return StringUtil._9wE(lastTransfer);
        }
      }
      else if (setting._I0d("AddBCcHeader"))
      {
        if (setting._odf())
        {
          return addBccHeader.ToString() ?? "";
        }
        addBccHeader = setting._irB();
        return "";
      }
      return await base.GetPropertyAsync(setting);
    }

    public override async Task ResetSessionAsync()
    {
      await ExecuteActionAsync(1);
    }

    public override async Task VerifyConnectionAsync()
    {
      await ExecuteActionAsync(2);
    }

    /// <summary>
    /// Replaces all recipients with one of kind 0. Action 5 then connects and sends EXPN with the
    /// To list, and each 2xx reply line goes to OnExpand.
    /// </summary>
    public async Task SendToSingleAsync(string address)
    {
      recipients.Clear();
      recipients.Add(new Recipient("", address, "", 0));
      await ExecuteActionAsync(5);
    }

    /// <summary>
    /// Replays every file in queueDir that matches QueuedFileFilter over a single connection. An
    /// empty directory returns before connecting. The first failing file ends the loop. The
    /// connection is forced closed in every case, and the saved exception is then rethrown with its
    /// original stack trace.
    /// </summary>
    public async Task ProcessQueueAsync(string queueDir)
    {
      var dir = new ByteBufferStream(queueDir);
      queueDir = dir._rtB();
      if (!dir._4rg())
      {
        string message = "Could not find QueueDir \"" + queueDir + "\".";
        // Code 202 is thrown when _4rg() reports that the directory cannot be found.
        throw new OAuthException(202, message);
      }
      string[] files = dir._dc(new QueuedFileFilter());
      if (files.Length == 0)
      {
        return;
      }
      Exception error = null;
      try
      {
        await ConnectAsync();
        for (int i = 0; i < files.Length; i++)
        {
          await SendQueuedFileAsync(queueDir, files[i]);
        }
      }
      catch (Exception ex)
      {
        error = ex;
      }
      await ForceDisconnectAsync();
      _Wbi();
      if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Sends one queued file. It first renames the file to "&lt;name&gt;.sending", where name is
    /// the path up to its last ".". It then replays command lines until an empty line or DATA, and
    /// streams the rest of the file as message data. Finally it renames the file to ".sent" when
    /// keepQueue is set, deletes it otherwise, or renames it to ".failed" if anything failed.
    /// Example: "q\a.queued" becomes "q\a.sending", then "q\a.sent".
    /// </summary>
    private async Task SendQueuedFileAsync(string dir, string fileName)
    {
      ReleaseResources();
      ByteBufferStream file = null;
      FileReader reader = null;
      if (!dir.EndsWith(ByteBufferStream._5JE, StringComparison.Ordinal))
      {
        dir += ByteBufferStream._5JE;
      }
      string path = dir + fileName;
      string name = StringUtil._q0h(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));
      bool done = false;
      try
      {
        try
        {
          file = new ByteBufferStream(path);
          // If this rename fails, file still refers to the original path, so the finally block
          // tries to rename that original file to ".failed".
          if (!file._3Sg(new ByteBufferStream(name + ".sending")))
          {
            throw new OAuthException(306, "Could not create file \"" + name + ".sending\".");
          }
          file = new ByteBufferStream(name + ".sending");
          reader = new FileReader(file._rtB(), "r");
          if (sendRset)
          {
            await SendCommandLineAsync("RSET");
          }
          string line;
          while ((line = reader._nfg()).Length > 0)
          {
            await SendCommandLineAsync(line);
            if (line.Equals("DATA"))
              break;
          }
          // A zero result from _ApC() falls back to a 64 KiB buffer.
          int bufSize = _ApC() == 0 ? 65536 : _ApC();
          var buf = new byte[bufSize];
          int ret = 0;
          OnStartTransfer(0);
          while ((ret = await reader._9mh(buf, 0, buf.Length)) > 0)
          {
            await _EGc(buf, 0, ret, 2);
          }
          OnEndTransfer(0);
          // The null line writes no command text, so the call only runs the reply loop for the end
          // of the data.
          await SendCommandLineAsync(null);
          done = true;
        }
        catch (IOException)
        {
          throw new OAuthException(305, "Could not read file.");
        }
      }
      finally
      {
        // Close errors are ignored so the file's final rename or delete still happens. Exceptions
        // thrown in this finally block replace any exception from the send.
        try { if (reader != null) { reader._ZVB(); } } catch (IOException) { };
        if (done == true)
        {
          if (keepQueue)
          {
            if (!file._3Sg(new ByteBufferStream(name + ".sent")))
            {
              throw new OAuthException(306, "Could not create file \"" + name + ".sent\".");
            }
          }
          else if (!file._U7G())
          {
            throw new OAuthException(304, "Could not delete file \"" + name + ".sending\".");
          }
        }
        else if (!file._3Sg(new ByteBufferStream(name + ".failed")))
        {
          throw new OAuthException(306, "Could not create file \"" + name + ".failed\".");
        }
      }
    }

    /// <summary>
    /// Runs FlushAsync with queueStream set, so the message transcript is written instead of sent.
    /// A path starting with "*" collects the transcript in memory and returns it decoded with the
    /// charset from _Vhi(). For any other path, the file is written and then renamed to
    /// "&lt;name&gt;.queued". Because queueToMemory is true in the memory case, only the data
    /// written by _W0i and _jXc, not the command lines, reaches the buffer.
    /// </summary>
    public async Task<string> ReserveQueueFileAsync(string path)
    {
      queueToMemory = path != null && path.StartsWith("*", StringComparison.Ordinal);
      if (queueToMemory)
      {
        var buffer = new MemoryBuffer();
        byte[] data;
        try
        {
          lock (_tFf)
          {
            CloseQueueStream();
            queueStream = buffer;
          }
          await FlushAsync();
          // The buffer contents are read before the finally block closes and clears queueStream.
          data = buffer._MZA();
        }
        finally
        {
          CloseQueueStream();
        }
        return StringUtil._k5g(data, TextCodec._Vhi());
      }
      ByteBufferStream file = ByteBufferStream._MZi(path);
      string fileName = file._rtB();
      try
      {
        OpenQueueStream(fileName);
        await FlushAsync();
      }
      finally
      {
        CloseQueueStream();
      }
      string name = StringUtil._q0h(fileName, 0, fileName.LastIndexOf(".", StringComparison.Ordinal));
      int counter = 0;
      bool renamed;
      // On a name clash, "<name>_0.queued", "<name>_1.queued" and so on are tried, up to
      // "<name>_9999.queued". If every rename fails, the path as written is returned. Example:
      // "out.tmp" is tried as "out.queued", then "out_0.queued".
      while (!(renamed = file._3Sg(new ByteBufferStream(name + ".queued"))) && counter < 10000)
      {
        name = StringUtil._q0h(fileName, 0, fileName.LastIndexOf(".", StringComparison.Ordinal)) + "_" + (counter++).ToString();
      }
      return renamed ? new ByteBufferStream(name + ".queued")._rtB() : file._rtB();
    }

    public async Task ClearTransactionAsync()
    {
      await ExecuteActionAsync(4);
    }

    public virtual async Task FlushAsync()
    {
      await ExecuteActionAsync(3);
    }

    public async Task EnsureSecureAsync()
    {
      await ExecuteActionAsync(7);
    }

    public async Task CloseAsync()
    {
      await ExecuteActionAsync(9);
    }

    public async Task AuthenticateAsync()
    {
      await ExecuteActionAsync(8);
    }

    public async Task VerifyRecipientAsync(string address)
    {
      recipients.Clear();
      recipients.Add(new Recipient("", address, "", 0));
      await ExecuteActionAsync(6);
    }

    public async Task ConnectWithAsync(ByteStream stream)
    {
      await _0WF(stream);
      if (_ydd != null)
      {
        _fch = "";
      }
    }

    public void AttachStream(ByteStream stream)
    {
      _OVi(stream);
      if (_ydd != null)
      {
        _fch = "";
      }
    }

    /// <summary>
    /// A null command is stored as an empty string. Action 10 then connects but sends nothing.
    /// </summary>
    public async Task SendCommandAsync(string command)
    {
      customCommand = command != null ? command : "";
      await ExecuteActionAsync(ActionSendCommand);
    }

    /// <summary>
    /// Writes the line with CRLF and traces the reply held in _Bzi without running the reply-code
    /// loop of SendLineAsync.
    /// </summary>
    private async Task WriteRawLineAsync(string line)
    {
      OnTrace(0, line);
      await _Z3(line, "\r\n");
      OnTrace(1, _Bzi);
    }

    internal async Task SendCommandLineAsync(string line)
    {
      await SendWithStreamAsync(line, null);
    }

    internal async Task SendWithStreamAsync(string line, ByteStream stream)
    {
      await SendLineAsync(line, stream, false);
    }

    /// <summary>
    /// Sends one line and waits for the complete reply, or writes the line to a queue stream. When
    /// _yvb() is true, the trace hides a sensitive line completely and hides the argument of AUTH
    /// PLAIN, NTLM, GSSAPI and XOAUTH2 lines. When it is false, the line is traced as given.
    /// </summary>
    internal async Task SendLineAsync(string line, ByteStream stream, bool sensitive)
    {
      if (line != null)
      {
        if (_yvb())
        {
          if (sensitive)
          {
            OnTrace(0, "******");
          }
          else if (line.StartsWith("AUTH PLAIN ", StringComparison.Ordinal))
          {
            OnTrace(0, "AUTH PLAIN ******");
          }
          else if (line.StartsWith("AUTH NTLM ", StringComparison.Ordinal))
          {
            OnTrace(0, "AUTH NTLM ******");
          }
          else if (line.StartsWith("AUTH GSSAPI ", StringComparison.Ordinal))
          {
            OnTrace(0, "AUTH GSSAPI ******");
          }
          else if (line.StartsWith("AUTH XOAUTH2 ", StringComparison.Ordinal))
          {
            OnTrace(0, "AUTH XOAUTH2 ******");
          }
          else
          {
            OnTrace(0, line);
          }
        }
        else
        {
          OnTrace(0, line);
        }
      }
      // With a stream, the line plus CRLF is written and no reply is read. An IOException becomes
      // code 304.
      if (stream != null)
      {
        if (queueToMemory)
        {
          return;
        }
        try
        {
          stream._BRb(StringUtil._UtH(line + "\r\n"));
        }
        catch (IOException ex)
        {
          throw new OAuthException(304, ex.Message);
        }
        return;
      }
      await _Z3(line, "\r\n");
      // Reply loop on the reply text in _Bzi. A line starting with 1 keeps reading. A line
      // starting with 2 returns, unless its fourth character is '-', which marks a continuation
      // line. For example, "250-SIZE" reads another line while "250 OK" returns. A line starting
      // with 3 returns. Empty text or any other first character throws code 161.
      while (true)
      {
        OnTrace(1, _Bzi);
        int length = _Bzi.Length;
        if (length == 0)
        {
          throw new OAuthException(ProtocolErrorCode, "SMTP protocol error. " + _Bzi + ".");
        }
        switch (_Bzi[0])
        {
          case '1':
            break;
          case '2':
            if (length > 3)
            {
              // During EXPN (action 5), each 2xx line from its fifth character on is reported
              // through OnExpand.
              if (currentAction == ActionSendTo)
              {
                OnExpand(StringUtil._tvh(_Bzi, 4));
              }
              if (_Bzi[3] == '-')
              {
                break;
              }
            }
            return;
          case '3':
            return;
          default:
            throw new OAuthException(ProtocolErrorCode, "SMTP protocol error. " + _Bzi + ".");
        }
        await _Yrg();
      }
    }

    /// <summary>
    /// When useEhlo is on, any exception from EHLO, including a rejecting reply, triggers a HELO
    /// retry with the same host name.
    /// </summary>
    private async Task SendEhloAsync(string host)
    {
      if (useEhlo)
      {
        try
        {
          await SendCommandLineAsync("EHLO " + host);
        }
        catch (Exception)
        {
          await SendCommandLineAsync("HELO " + host);
        }
      }
      else
      {
        await SendCommandLineAsync("HELO " + host);
      }
    }

    /// <summary>
    /// Takes the text between '&lt;' and '&gt;'. With no '&lt;' it starts at 0, and with no '&gt;'
    /// it runs to the end. The result is capped at 256 characters. Example: "x &lt;ab&gt;" gives
    /// start 3 and end 5, so "ab".
    /// </summary>
    private string ExtractAddress(string address)
    {
      int start = address.IndexOf('<') + 1;
      int end = address.IndexOf('>');
      if (end == -1)
      {
        end = address.Length;
      }
      if (end - start > 256)
      {
        end = start + 256;
      }
      return StringUtil._q0h(address, start, end);
    }

    private ObjectList ParseHeaders(string headers)
    {
      var list = new ObjectList();
      HeaderParser._Zni(list, headers);
      return list;
    }

    public ObjectList GetMessageHeaders()
    {
      BuildHeaders(false);
      return headerList;
    }

    public string GetMessageHeadersString()
    {
      BuildHeaders(false);
      return headersString;
    }

    /// <summary>
    /// When folding is off, int.MaxValue is passed as the line length. The encode flag chooses
    /// _jJC, which takes name and value separately, over _guc, which takes the joined text.
    /// </summary>
    private string FormatHeader(string name, string value, bool encode)
    {
      int lineLength = foldHeaders ? maxHeaderLength : int.MaxValue;
      if (encode)
      {
        return TextCodec._jJC(name, value, lineLength);
      }
      return TextCodec._guc(name + value, lineLength);
    }

    /// <summary>
    /// Matching is case-insensitive. "md5" selects 6, "sha256" selects 15, and every other name,
    /// including the default "SHA1", selects 7. The hash result is combined with From by _KyF and
    /// wrapped in angle brackets.
    /// </summary>
    private string GenerateMessageId()
    {
      int algorithm = 7;
      if (StringUtil.EqualsIgnoreCase("md5", messageIdAlgorithm))
      {
        algorithm = 6;
      }
      else if (StringUtil.EqualsIgnoreCase("sha256", messageIdAlgorithm))
      {
        algorithm = 15;
      }
      return "<" + HashUtil._KyF(HashUtil._xJA(this, algorithm), from) + ">";
    }

    /// <summary>
    /// Builds headersString and headerList from the message fields in a fixed order. After To,
    /// From, Content-Type, Subject and Reply-To come Date, Message-Id, Cc, the optional Bcc, the
    /// receipt headers and the priority fields, and then otherHeaders as given. With regenerate
    /// false, a "*" Date or Message-Id uses only the cached value, so nothing is added before the
    /// first regenerating call.
    /// </summary>
    public void BuildHeaders(bool regenerate)
    {
      // When otherHeaders starts with _hlD, the text after its first two characters becomes the
      // whole header block, and no fields are generated.
      if (GetOtherHeaders().StartsWith(_hlD, StringComparison.Ordinal))
      {
        headersString = StringUtil._tvh(GetOtherHeaders(), 2);
        headerList = ParseHeaders(headersString);
        return;
      }
      var builder = new TextBuilder();
      string to = GetToAddresses();
      if (to.Length > 0)
      {
        builder._jvF(FormatHeader("To: ", to, true) + _hlD);
      }
      if (from.Length > 0)
      {
        builder._jvF(FormatHeader("From: ", from, true) + _hlD);
      }
      if (TextCodec._Vhi().Length > 0)
      {
        int index = GetOtherHeaders().ToLower(CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
        // The search is case-insensitive. A Content-Type header is added unless otherHeaders
        // already has "content-type:" at position 0 or right after a _hlD separator. An occurrence
        // in the middle of another line does not count.
        if (index == -1 || index > 0 && GetOtherHeaders().LastIndexOf(_hlD, index, StringComparison.Ordinal) + 2 != index)
        {
          builder._jvF(FormatHeader("Content-Type: ", "text/plain; charset=" + TextCodec._Vhi(), false) + _hlD);
        }
      }
      if (subject.Length > 0)
      {
        builder._jvF(FormatHeader("Subject: ", subject, true) + _hlD);
      }
      if (replyTo.Length > 0)
      {
        builder._jvF(FormatHeader("Reply-To: ", replyTo, true) + _hlD);
      }
      string date = "";
      if (dateHeader.Equals("*"))
      {
        if (regenerate)
        {
          generatedDate = DateHelper._J5c();
        }
        if (generatedDate.Length > 0)
        {
          date = generatedDate;
        }
      }
      else
      {
        date = dateHeader;
      }
      if (date.Length > 0)
      {
        builder._jvF(FormatHeader("Date: ", date, false) + _hlD);
      }
      string id = "";
      if (messageId.Equals("*"))
      {
        if (regenerate)
        {
          generatedMessageId = GenerateMessageId();
        }
        if (generatedMessageId.Length > 0)
        {
          id = generatedMessageId;
        }
      }
      else
      {
        id = messageId;
      }
      if (id.Length > 0)
      {
        builder._jvF(FormatHeader("Message-Id: ", id, false) + _hlD);
      }
      string cc = GetCcAddresses();
      if (cc.Length > 0)
      {
        builder._jvF(FormatHeader("Cc: ", cc, true) + _hlD);
      }
      if (addBccHeader)
      {
        string bcc = GetBccAddresses();
        if (bcc.Length > 0)
        {
          builder._jvF(FormatHeader("Bcc: ", bcc, true) + _hlD);
        }
      }
      if (returnReceiptTo.Length > 0)
      {
        builder._jvF("Return-Receipt-To: " + returnReceiptTo + _hlD);
      }
      if (dispositionNotificationTo.Length > 0)
      {
        builder._jvF("Disposition-Notification-To: " + dispositionNotificationTo + _hlD);
      }
      // Priority, importance and sensitivity emit a header only for values 1 to 3. Any other
      // value, including the default 0, adds nothing.
      switch (priority)
      {
        case 1:
          builder._jvF("Priority: Normal\r\n");
          break;
        case 2:
          builder._jvF("Priority: Urgent\r\n");
          break;
        case 3:
          builder._jvF("Priority: Non-Urgent\r\n");
          break;
      }
      switch (importance)
      {
        case 1:
          builder._jvF("Importance: High\r\n");
          break;
        case 2:
          builder._jvF("Importance: Normal\r\n");
          break;
        case 3:
          builder._jvF("Importance: Low\r\n");
          break;
      }
      switch (sensitivity)
      {
        case 1:
          builder._jvF("Sensitivity: Personal\r\n");
          break;
        case 2:
          builder._jvF("Sensitivity: Private\r\n");
          break;
        case 3:
          builder._jvF("Sensitivity: Company-Confidential\r\n");
          break;
      }
      if (GetOtherHeaders().Length > 0)
      {
        builder._jvF(GetOtherHeaders());
      }
      headersString = builder._DHf();
      headerList = ParseHeaders(headersString);
    }

    /// <summary>
    /// Writes one message transaction. The steps are RSET (only when sending live with sendRset
    /// on), the FROM command using returnPath or else From, one RCPT per recipient with a non-empty
    /// address, DATA, the header block and a blank line, the body, and a final CRLF and ".".
    /// </summary>
    private async Task SendMessageAsync(string command)
    {
      if (from.Length == 0)
      {
        throw new OAuthException(NoSenderErrorCode, "Please specify a sender (From).");
      }
      bool hasTo = false;
      for (int i = 0; i < recipients.Count; i++)
      {
        if (GetRecipient(i)._ehi() == 0)
        {
          hasTo = true;
          break;
        }
      }
      if (!hasTo && !allowEmptyTo)
      {
        throw new OAuthException(NoRecipientErrorCode, "Please specify a recipient (To).");
      }
      if (queueStream == null && sendRset)
      {
        await SendCommandLineAsync("RSET");
      }
      await SendWithStreamAsync(command + " FROM:<" + ExtractAddress(returnPath.Length > 0 ? returnPath : from) + ">", queueStream);
      for (int i = 0; i < recipients.Count; i++)
      {
        Recipient recipient = GetRecipient(i);
        if (recipient._Szf().Length == 0)
        {
          continue;
        }
        try
        {
          string options = recipient._w8E().Length > 0 ? " " + recipient._w8E() : "";
          await SendWithStreamAsync("RCPT TO:<" + recipient._Szf() + ">" + options, queueStream);
        }
        catch (OAuthException ex)
        {
          // A failed RCPT is recorded through _g2A and skipped only when the stop flag for that
          // recipient's kind is off. Otherwise the exception ends the send.
          if (recipient._ehi() == 0 && !stopOnToErrors || (recipient._ehi() == 1 && !stopOnCcErrors || recipient._ehi() == 2 && !stopOnBccErrors))
          {
            _g2A(ex);
          }
          else
          {
            throw;
          }
        }
      }
      await SendWithStreamAsync("DATA", queueStream);
      await _W0i(GetMessageHeadersString() + "\r\n", queueStream);
      byte[] body = GetMessageBytes();
      // total sums the size from _F2D() and the in-memory body length, and sets the progress
      // total. The input stream of _ydd is used only when _F2D() is 0 and that stream is readable.
      long fileSize = _F2D();
      long total = fileSize + body.Length;
      bool hasStream = fileSize == 0L && _ydd != null && _ydd._ogf != null && _ydd._ogf.CanRead;
      if (total != 0L || hasStream)
      {
        _byE[0]._ZCi = total;
        _qhA = 0L;
        OnStartTransfer(0);
        ByteCollector collector = new ByteCollector()._udB(body);
        await _jXc(_ATA._sXA(collector)._ddF(), 2, queueStream);
        if (fileSize != 0L)
        {
          await _7Lh(_fch, 2, 1, false, queueStream);
        }
        if (hasStream)
        {
          // Errors while copying from the input stream end the send without the terminating ".",
          // and a live connection is closed so the partial message is not delivered.
          try
          {
            await _9Qf(_ydd, 2, 1, false, queueStream);
          }
          catch (Exception)
          {
            if (queueStream == null)
            {
              await ForceDisconnectAsync();
            }
            throw;
          }
        }
        OnEndTransfer(0);
      }
      await _W0i("\r\n", queueStream);
      await SendWithStreamAsync(".", queueStream);
    }

    /// <summary>
    /// Regenerates any "*" Date and Message-Id before each send, so every message gets fresh
    /// values.
    /// </summary>
    private async Task SendMailCommandAsync(int action)
    {
      BuildHeaders(true);
      switch (action)
      {
        case 3:
          await SendMessageAsync("MAIL");
          break;
        case 7:
          await SendMessageAsync("SAML");
          break;
        case 9:
          await SendMessageAsync("SEND");
          break;
        case 8:
          await SendMessageAsync("SOML");
          break;
      }
    }

    private async Task ExpnAsync()
    {
      await SendCommandLineAsync(TextCodec._jJC("EXPN ", GetToAddresses(), maxHeaderLength));
    }

    /// <summary>
    /// After VRFY, the recipient list is replaced by one recipient whose address is the reply text
    /// in _Bzi.
    /// </summary>
    private async Task VrfyAsync()
    {
      await SendCommandLineAsync(TextCodec._jJC("VRFY ", GetToAddresses(), maxHeaderLength));
      recipients.Clear();
      recipients.Add(new Recipient("", _Bzi, "", 0));
    }

    /// <summary>
    /// Clears only per-message content and recipients. Credentials, hello, and flags such as
    /// stopOn*, foldHeaders and sendRset are kept.
    /// </summary>
    protected internal virtual void ClearMessageFields()
    {
      from = "";
      replyTo = "";
      subject = "";
      otherHeaders = "";
      messageText = "";
      messageBytes = Defaults._fJg;
      _fch = "";
      dispositionNotificationTo = "";
      returnReceiptTo = "";
      returnPath = "";
      generatedDate = "";
      generatedMessageId = "";
      dateHeader = "*";
      messageId = "*";
      sensitivity = 0;
      importance = 0;
      priority = 0;
      recipients.Clear();
    }

    internal override void MarkClosed()
    {
      _xOA = 3;
    }

    /// <summary>
    /// Returns at once when _QjC() is true. SSL mode 2, or mode 0 with _U2h() equal to
    /// ReadyStatusCode or ConnectedStatusCode, reads the greeting, sends EHLO and STARTTLS, runs
    /// _jFf(), and then sends EHLO again. Otherwise mode 0 or 1 runs _jFf() before the greeting is
    /// read. Any other mode skips _jFf().
    /// </summary>
    private async Task ConnectAsync()
    {
      if (_QjC())
      {
        return;
      }
      string helloName = hello;
      if (hello.Length == 0)
      {
        helloName = ArrayUtil._HOG();
      }

      OnTrace(2, "Connecting to mail server.");
      await _AGD();
      bool greeted = false;

      try
      {
        int sslMode = _d2D();
        bool explicitTls = sslMode == 2 ||
          sslMode == 0 && (_U2h() == ReadyStatusCode || _U2h() == ConnectedStatusCode);
        if (explicitTls)
        {
          await SendCommandLineAsync(null);
          greeted = true;
          await SendEhloAsync(helloName);
          await SendCommandLineAsync("STARTTLS");
          await _jFf();
        }
        else if (sslMode == 0 || sslMode == 1)
        {
          await _jFf();
        }
        if (greeted == false)
        {
          await SendCommandLineAsync(null);
        }

        await SendEhloAsync(helloName);

        var encoder = new BerWriter(null, _tFf);
        encoder._LXb(1);
        encoder._awc(false);
        // _FYc chooses the AUTH mechanism. Value 0 sends AUTH LOGIN only when both user and
        // password are non-empty. Values other than 0, 1, 2, 4, 6 and 7 send no AUTH.
        switch (_FYc)
        {
          case 0:
            if (user.Length > 0 && password.Length > 0)
            {
              await SendCommandLineAsync("AUTH LOGIN");
              encoder._35g(StringUtil._UtH(user));
              await encoder._CCh(2);
              await SendCommandLineAsync(StringUtil._9wE(encoder._d4D()));
              encoder._35g(StringUtil._UtH(password));
              await encoder._CCh(2);
              // The password line is marked sensitive, so the trace shows only "******".
              await SendLineAsync(StringUtil._9wE(encoder._d4D()), null, true);
            }
            break;
          case 1:
            {
              await SendCommandLineAsync("AUTH CRAM-MD5");
              // The CRAM-MD5 challenge is the reply text after its first space, for example the
              // part after "334 ".
              string challenge = StringUtil._tvh(_Bzi, _Bzi.IndexOf(" ", StringComparison.Ordinal) + 1);
              string response;
              response = StringUtil._9wE(_H1(StringUtil._UtH(challenge), user, password));
              await SendCommandLineAsync(response);
            }
            break;
          case 2:
            await SendCommandLineAsync("AUTH NTLM " + _78H("NTLM", user, password, _RJe(), ""));
            // The second NTLM message is built from the reply text starting at its first space,
            // with the space included.
            await SendCommandLineAsync(_78H("NTLM", user, password, _RJe(), StringUtil._tvh(_Bzi, _Bzi.IndexOf(" ", StringComparison.Ordinal))));
            break;
          case 6:
            {
              string targetKerberos = _nsb();
              if (targetKerberos == null || targetKerberos.Length == 0)
              {
                // Without an explicit target from _nsb(), the GSSAPI target becomes "SMTP/" plus
                // the value of _RJe().
                targetKerberos = "SMTP/" + _RJe();
              }
              await SendCommandLineAsync("AUTH GSSAPI " + _78H("Kerberos", user, password, targetKerberos, ""));
              await SendCommandLineAsync(_w8F(StringUtil._tvh(_Bzi, _Bzi.IndexOf(" ", StringComparison.Ordinal) + 1), user));
            }
            break;
          case 7:
            {
              XOAuth2Sasl creds = new XOAuth2Sasl();
              creds._6fe(1);
              await SendCommandLineAsync("AUTH XOAUTH2 " + creds._3JG(user, password, authorizationIdentity));
              // A "334 " reply to XOAUTH2 carries error details. That text is decoded through
              // _qpC, a raw line is written to close the exchange, and code 161 is thrown with the
              // details.
              if (_Bzi.StartsWith("334 ", StringComparison.Ordinal))
              {
                string errorResponse = StringUtil._tvh(_Bzi, 4);
                errorResponse = errorResponse.Trim();
                errorResponse = StringUtil._9wE(StringUtil._qpC(errorResponse));
                await WriteRawLineAsync("\r\n");
                throw new OAuthException(ProtocolErrorCode, "SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorResponse + ".");
              }
            }
            break;
          case 4:
            {
              PlainSasl creds = new PlainSasl();
              creds._6fe(1);
              await SendCommandLineAsync("AUTH PLAIN " + creds._3JG(user, password, authorizationIdentity));
            }
            break;
        }
      }
      catch (OAuthException)
      {
        await ForceDisconnectAsync();
        throw;
      }
    }

    /// <summary>
    /// Sends QUIT and then calls _Nwb(false), only when _QjC() is true. Errors from either step are
    /// ignored, so this can be called during cleanup.
    /// </summary>
    private async Task ForceDisconnectAsync()
    {
      if (_QjC())
      {
        try
        {
          OnTrace(2, "Forcing disconnection from SMTP server.");
          await SendCommandLineAsync("QUIT");
        }
        catch (Exception) { };
        try { await _Nwb(false); } catch (Exception) { };
      }
    }

    internal override void ReleaseResources()
    {
      base.ReleaseResources();
    }

    public virtual bool IsIdle()
    {
      return currentAction == ActionNone;
    }

    /// <summary>
    /// Runs one action code. Code 0 calls _WKB() and returns without the busy check. stop is true
    /// when _QjC() is already true or the action is 1. Example: action 3 with no queue and no
    /// connection connects, sends, then forces QUIT, while action 1 leaves the new connection open.
    /// Before returning, any error held in _eHI is thrown, and code 201 also calls _Nwb(false).
    /// That error is raised instead of the action's own exception, and _Wbi() is then skipped.
    /// </summary>
    protected internal async Task ExecuteActionAsync(int action)
    {
      if (action == 0)
      {
        await _WKB();
        return;
      }
      lock (_tFf)
      {
        if (currentAction != 0)
        {
          throw (new OAuthException(BusyErrorCode, "Busy performing current action."));
        }
        ReleaseResources();
        currentAction = action;
      }
      bool stop;
      if (_QjC() || action == 1)
      {
        stop = true;
      }
      else
      {
        stop = false;
      }

      OAuthException pendingError;

      Exception error = null;
      try
      {
        switch (action)
        {
          case 1:
            await ConnectAsync();
            break;
          case 2:
            await ForceDisconnectAsync();
            break;
          case 4:
            ClearMessageFields();
            break;
          case 5:
            await ConnectAsync();
            await ExpnAsync();
            break;
          case 6:
            await ConnectAsync();
            await VrfyAsync();
            break;
          case 10:
            await ConnectAsync();
            if (customCommand.Length > 0)
            {
              await SendCommandLineAsync(customCommand);
            }
            break;
          case 3:
          case 7:
          case 8:
          case 9:
            if (queueStream == null)
            {
              await ConnectAsync();
            }
            await SendMailCommandAsync(action);
            break;
        }
      }
      catch (Exception ex)
      {
        error = ex;
      }
      pendingError = _eHI;
      if (stop == false)
      {
        await ForceDisconnectAsync();
      }
      try
      {
        if (pendingError != null)
        {
          if (pendingError._GhA() == 201)
          {
            await _Nwb(false);
          }
          throw (pendingError);
        }
      }
      finally
      {
        currentAction = 0;
      }
      _Wbi();
      if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    public virtual int GetCurrentAction()
    {
      return currentAction;
    }

    /// <summary>
    /// Throws code 202 for an index outside the list. A null slot is filled with a new Recipient
    /// before it is returned.
    /// </summary>
    public Recipient GetRecipient(int index)
    {
      EnsureRecipient(index);
      return (Recipient)recipients[index];
    }

    internal void EnsureRecipient(int index)
    {
      if (index < 0 || index >= recipients.Count)
      {
        throw new OAuthException(202, "Invalid MessageRecipientIndex");
      }
      if (recipients[index] == null)
      {
        recipients._PKf(new Recipient(), index);
      }
    }

    public ObjectList GetRecipients()
    {
      return recipients;
    }

    public void SetAddBccHeader(bool value)
    {
      addBccHeader = value;
    }

    public void SetUserName(string value)
    {
      user = value != null ? value : "";
    }

    public string GetUserName()
    {
      return user;
    }

    public void SetPassword(string value)
    {
      password = value != null ? value : "";
    }

    public string GetPassword()
    {
      return password;
    }

    public string GetLocalDomain()
    {
      return _RJe();
    }

    public void WriteRawMessage(string message)
    {
      try
      {
        _Y5b(message);
      }
      catch (OAuthException ex)
      {
        throw ex;
      }
    }

    public int GetStatusCode()
    {
      return _U2h();
    }

    public void SetStatusCode(int value)
    {
      _Lxh(value);
    }

    public string GetFromAddress()
    {
      return from;
    }

    public void SetFromAddress(string value)
    {
      from = value != null ? value : "";
    }

    public void SetToAddresses(string value)
    {
      // A null address string is passed as empty. The list and the kind go to
      // RecipientHelper._Qpd, which works on the shared recipients list.
      RecipientHelper._Qpd(recipients, value != null ? value : "", RecipientKindTo);
    }

    public string GetToAddresses()
    {
      return RecipientHelper._wmg(recipients, RecipientKindTo);
    }

    public void SetCcAddresses(string value)
    {
      RecipientHelper._Qpd(recipients, value != null ? value : "", RecipientKindCc);
    }

    public string GetCcAddresses()
    {
      return RecipientHelper._wmg(recipients, RecipientKindCc);
    }

    public void SetBccAddresses(string value)
    {
      RecipientHelper._Qpd(recipients, value != null ? value : "", RecipientKindBcc);
    }

    public string GetBccAddresses()
    {
      return RecipientHelper._wmg(recipients, RecipientKindBcc);
    }

    public string GetReturnPath()
    {
      return returnPath;
    }

    public void SetReturnPath(string value)
    {
      returnPath = StringUtil._T5G(value);
    }

    public string GetReplyTo()
    {
      return replyTo;
    }

    public void SetReplyTo(string value)
    {
      replyTo = value != null ? value : "";
    }

    /// <summary>
    /// While the Date is "*" and a value has been generated, the generated value is returned
    /// instead of "*".
    /// </summary>
    public string GetDateHeader()
    {
      if (dateHeader.Equals("*") && generatedDate.Length > 0)
      {
        return generatedDate;
      }
      return dateHeader;
    }

    public void SetDateHeader(string value)
    {
      dateHeader = value;
    }

    public string GetSubject()
    {
      return subject;
    }

    public void SetSubject(string value)
    {
      subject = value != null ? value : "";
    }

    public virtual string GetOtherHeaders()
    {
      return otherHeaders;
    }

    public void SetOtherHeaders(string value)
    {
      SetRawOtherHeaders(value);
    }

    protected internal string GetRawOtherHeaders()
    {
      return otherHeaders;
    }

    protected internal void SetRawOtherHeaders(string value)
    {
      otherHeaders = ImapSessionBase._YXc(value);
    }

    /// <summary>
    /// Encodes messageText lazily on the first call after SetMessageBody. An OAuthException during
    /// encoding leaves the body as Defaults._fJg.
    /// </summary>
    public byte[] GetMessageBytes()
    {
      if (messageBytes == null)
      {
        try
        {
          messageBytes = TextCodec._eJE(messageText);
        }
        catch (OAuthException)
        {
          messageBytes = Defaults._fJg;
        }
      }
      return messageBytes;
    }

    public void SetMessageBytes(byte[] value)
    {
      messageBytes = value;
    }

    /// <summary>
    /// With bytes present, the body is decoded with the charset from _Vhi(), falling back to _9wE
    /// when that throws. With no bytes, the stored text is returned.
    /// </summary>
    public virtual string GetMessageBody()
    {
      string s;
      if (messageBytes != null)
      {
        try
        {
          s = StringUtil._k5g(messageBytes, TextCodec._Vhi());
        }
        catch (OAuthException)
        {
          s = StringUtil._9wE(messageBytes);
        }
      }
      else
      {
        return messageText;
      }
      return s;
    }

    public virtual void SetMessageBody(string value)
    {
      messageText = value != null ? value : "";
      messageBytes = null;
    }

    public string GetHello()
    {
      return hello;
    }

    public void SetHello(string value)
    {
      hello = value != null ? value : "";
    }

    public bool GetAllowEmptyTo()
    {
      return allowEmptyTo;
    }

    public void SetAllowEmptyTo(bool value)
    {
      allowEmptyTo = value;
    }

    public int GetMaxHeaderLength()
    {
      return maxHeaderLength;
    }

    /// <summary>
    /// Negative values are stored as 0.
    /// </summary>
    public void SetMaxHeaderLength(int value)
    {
      maxHeaderLength = value > 0 ? value : 0;
    }

    public async Task SendCustomCommandAsync(string command)
    {
      customCommand = command != null ? command : "";
      await ExecuteActionAsync(ActionSendCommand);
    }

    public bool GetUseEhlo()
    {
      return useEhlo;
    }

    public void SetUseEhlo(bool value)
    {
      useEhlo = value;
    }

    /// <summary>
    /// Any open queue stream is closed before the new file stream replaces it. Both steps run under
    /// the _tFf lock. An IOException becomes an OAuthException with code _G0A.
    /// </summary>
    private void OpenQueueStream(string path)
    {
      lock (_tFf)
      {
        try
        {
          CloseQueueStream();
          queueStream = ByteStream._gJg(new ReadStreamAdapter(ByteStream._Vtf(new FileReadSource(path))));
        }
        catch (IOException ex)
        {
          throw new OAuthException(_G0A, ex.Message);
        }
      }
    }

    /// <summary>
    /// Close errors are ignored, and queueStream is always set back to null, even when closing
    /// throws.
    /// </summary>
    private void CloseQueueStream()
    {
      lock (_tFf)
      {
        if (queueStream != null)
        {
          try
          {
            queueStream._9fB();
          }
          catch (IOException) { }
          finally
          {
            queueStream = null;
          }
        }
      }
    }

    public void SetPriority(int value)
    {
      priority = value;
    }

    public int GetPriority()
    {
      return priority;
    }

    public void SetSensitivity(int value)
    {
      sensitivity = value;
    }

    public int GetSensitivity()
    {
      return sensitivity;
    }

    public string GetReturnReceiptTo()
    {
      return returnReceiptTo;
    }

    public void SetReturnReceiptTo(string value)
    {
      returnReceiptTo = StringUtil._T5G(value);
    }

    public int GetImportance()
    {
      return importance;
    }

    public void SetImportance(int value)
    {
      importance = value;
    }

    public string GetMessageId()
    {
      if (messageId.Equals("*") && generatedMessageId.Length > 0)
      {
        return generatedMessageId;
      }
      return messageId;
    }

    /// <summary>
    /// Strips every leading '&lt;' and trailing '&gt;' and then wraps the _KyF result for the
    /// remaining text and From. Example: "&lt;&lt;abc&gt;&gt;" leaves "abc" before hashing. From is
    /// read at this moment, so it must be set first. Null, empty or "*" is stored unchanged, and
    /// "*" means BuildHeaders generates the ID.
    /// </summary>
    public void SetMessageId(string value)
    {
      if (value != null && value.Length > 0 && !value.Equals("*"))
      {
        int start = 0;
        int finish = value.Length;
        while (start < value.Length && value[start] == '<')
        {
          start++;
        }
        while (finish > start && value[finish - 1] == '>')
        {
          finish--;
        }
        value = StringUtil._q0h(value, start, finish);
        value = '<' + HashUtil._KyF(value, from) + '>';
      }
      messageId = value;
    }

    public string GetDispositionNotificationTo()
    {
      return dispositionNotificationTo;
    }

    public void SetDispositionNotificationTo(string value)
    {
      dispositionNotificationTo = StringUtil._T5G(value);
    }

    /// <summary>
    /// Only the event name, code and description are forwarded; detail is dropped.
    /// </summary>
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
    {
      if (events != null)
      {
        events.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    /// <summary>
    /// A nonzero status is recorded through _g2A as code 162 instead of being thrown.
    /// </summary>
    public override async Task OnConnectedAsync(int statusCode, string description)
    {
      if (statusCode == 0)
      {
          OnTrace(2, "Connected.");
      }
      else
      {
          _g2A(new OAuthException(ConnectionErrorCode, "Error communicating with server."));
      }
    }

    public override async Task OnDisconnectedAsync(int statusCode, string description)
    {
      if (statusCode == 0)
      {
        OnTrace(2, "Disconnected.");
      }
      else
      {
        _g2A(new OAuthException(ConnectionErrorCode, "Error communicating with server."));
      }
    }

    public override void OnStartTransfer(int direction)
    {
      if (events != null)
      {
        events.FireStartTransfer(direction);
      }
    }

    public override async Task OnTransferAsync(int direction, long bytesTransferred, byte[] text)
    {
      // lastTransfer is stored even when no event listener is attached.
      lastTransfer = text;
      if (events != null)
      {
        events.FireTransfer(direction, bytesTransferred, _byE[direction]._MGG(bytesTransferred), text);
      }
    }

    public override void OnEndTransfer(int direction)
    {
      if (events != null)
      {
        events.FireEndTransfer(direction);
      }
    }

    public override void OnError(int errorCode, string description)
    {
      if (events != null)
      {
        events.FireError(errorCode, description);
      }
    }

    /// <summary>
    /// Direction 0 carries lines sent, 1 carries reply text, and 2 carries status messages such as
    /// "Connecting to mail server.".
    /// </summary>
    public override void OnTrace(int direction, string message)
    {
      if (events != null)
      {
        events.FirePITrail(direction, message);
      }
    }

    public virtual void OnExpand(string response)
    {
      if (events != null)
      {
        events.FireExpand(response);
      }
    }
  }
}
