/*
 * Runs a POP3 mail session on top of ImapSessionBase, where each public operation becomes an
 * action code that ExecuteActionAsync runs one at a time under SyncRoot. Commands go out through
 * SendLineAsync, which traces them as PITrail events and throws on any reply that does not begin
 * with "+". Multi-line replies (RETR/TOP, LIST, UIDL) set receiveState and then loop in
 * ReadResponseAsync, while ReceiveDataAsync moves the state machine from headers to body and back
 * to idle at the closing dot line. Header lines fill the headers and recipients lists and are then
 * copied into the common header fields, while body bytes go to the output and to messageData.
 * Per-message caches for size and unique ID are tied to the selected message number and cleared by
 * SelectMessage.
 */
using System;
using FtpLogging;
namespace FtpClient
{
    // Represents a connection to a POP3 server.
    internal class Pop3Client : ImapSessionBase
    {
        /// <summary>
        /// Codes carried by the OAuthException instances built here: ProtocolErrorCode for any
        /// reply not starting with "+", ConnectionErrorCode for failed connect or disconnect
        /// notifications, BusyErrorCode when an action is already running, and TimestampMissingCode
        /// when APOP has no greeting timestamp.
        /// </summary>
        public const int ProtocolErrorCode = 171;
        public const int ConnectionErrorCode = 172;
        public const int AuthErrorCode = 173;
        public const int BusyErrorCode = 174;
        public const int TimestampMissingCode = 10000;
        /// <summary>
        /// Besides being the initial remote port, port 110 with SslStartMode 0 makes
        /// OpenConnectionAsync upgrade through STLS.
        /// </summary>
        internal const int DefaultPort = 110;
        internal const int DefaultSslPort = 995;
        /// <summary>
        /// Receive states for ReceiveDataAsync; ReadResponseAsync keeps reading until the state
        /// drops back to StateIdle.
        /// </summary>
        private const int StateIdle = 0;
        private const int StateHeaders = 1;
        private const int StateBody = 2;
        private const int StateList = 3;
        private const int StateUidl = 4;
        /// <summary>
        /// Compared case-insensitively with header names so that TO values become recipients of
        /// type 0 and CC values recipients of type 1.
        /// </summary>
        private const string ToHeader = "TO";
        private const string CcHeader = "CC";
        /// <summary>
        /// Action codes switched on by ExecuteActionAsync; while one runs it sits in currentAction,
        /// and ActionNone (0) means the client is idle.
        /// </summary>
        internal const int ActionNone = 0;
        internal const int ActionConnect = 1;
        internal const int ActionDisconnect = 2;
        internal const int ActionRetrieve = 3;
        internal const int ActionDelete = 4;
        internal const int ActionReset = 5;
        internal const int ActionCommand = 6;
        internal const int ActionList = 7;
        internal const int ActionUidl = 8;
        internal const int ActionStat = 9;
        internal const int ActionListSingle = 10;
        internal const int ActionUidlSingle = 11;
        /// <summary>
        /// Values compared against AuthMechanism when connecting; any other value skips
        /// authentication and goes straight to STAT.
        /// </summary>
        public const int AuthUserPass = 0;
        public const int AuthCramMd5 = 1;
        public const int AuthNtlm = 2;
        public const int AuthApop = 3;
        public const int AuthSaslPlain = 4;
        public const int AuthDigestMd5 = 5;
        public const int AuthKerberos = 6;
        public const int AuthXOAuth2 = 7;
        /// <summary>
        /// Non-zero while an action runs; a second action started meanwhile fails with
        /// BusyErrorCode, and the finally block of ExecuteActionAsync sets it back to 0.
        /// </summary>
        private int currentAction = 0; // current action
        private int receiveState = 0; // current state
        private int messageCount = 0; // current message count
        private long mailboxSize = 0; // current mailbox size
        /// <summary>
        /// -1 asks for headers only (TOP n 0), 0 for the whole message (RETR n), and a positive
        /// count for TOP n count; SetLineLimit never stores -1, only ListAsync does so for one
        /// call.
        /// </summary>
        private int lineLimit; // body lines to retrieve
        private bool includeHeaders; // should headers be written to the output
        /// <summary>
        /// Counts body bytes after any leading dot is stripped, plus 2 for each completed line, and
        /// is passed to Transfer events.
        /// </summary>
        private long bytesReceived = 0; // count of message bytes received so far for data event
        private ByteCollector messageData = null; // temp byte storage
        /// <summary>
        /// 0 means the LIST size has not been fetched yet, so GetListCountAsync queries the server
        /// again.
        /// </summary>
        private int messageSize = 0; // cache of most recent Message Size call
        /// <summary>
        /// null means UIDL has not been asked for the selected message yet.
        /// </summary>
        private string uniqueId = null; // cache of most recent Unique ID call
        /// <summary>
        /// True when the previous chunk ended a line, so a dot at the start of the current chunk
        /// sits at the start of a line.
        /// </summary>
        private bool lineEnded; // whether the last block ended a line
        private bool getMessageSize; // GetMessageSize setting
        private bool allowTerminationOctet = false; // pass on octet in mail body
        /// <summary>
        /// Holds the greeting text from its first "&lt;"; OpenConnectionAsync sets it to null, and
        /// GetApopDigest refuses to run while it is null.
        /// </summary>
        private string timestamp = ""; // timestamp from the POP server
        /// <summary>
        /// 1-based; SelectMessage clamps anything below 1 to 1.
        /// </summary>
        private int messageNumber = 1; // current message number
        private string commandText = ""; // raw command text to send
        private string user = ""; // user
        private string password = ""; // password
        private string authorizationIdentity = ""; // authorization identity
        private bool autoDecodeHeaders = true; // autodecode headers
        /// <summary>
        /// Keeps the last non-empty header name, so continuation lines are still checked against
        /// it, for example for Content-Type.
        /// </summary>
        private string lastHeaderName = ""; // the header name for the the latest event fired
        private IPop3Events listener = null;
        private ObjectList headers = new ObjectList(); // headers
        /// <summary>
        /// -1 stores every header; otherwise ProcessHeader stops storing once this many are held.
        /// </summary>
        private int maxHeaders = -1; // maximum number of headers to record
        private ObjectList recipients = new ObjectList(); // message recipients
        /// <summary>
        /// -1 when no header is stored yet or the latest named header was dropped by maxHeaders;
        /// continuation lines are joined only while it is above -1.
        /// </summary>
        private int lastHeaderIndex = -1; // index of the last header added
        // internal variables
        private string lastRawValue = "";
        private string subject = "";
        private string sender = "";
        private string date = "";
        private string cc = "";
        private string replyTo = "";
        private string to = "";
        /// <summary>
        /// Local copy of the charset/encoding setting, applied to TextCodec by PrepareAction before
        /// every action and cleared by ResetAsync.
        /// </summary>
        private string charset = ""; // charset
        private bool populateMessageText = true;
        protected internal static byte[] OkPrefixBytes = StringUtil.ToBytes("+");
        protected internal static byte[] StartTlsBytes = StringUtil.ToBytes("STLS\r\n");
        /// <summary>
        /// Takes the listener only when the event object implements IPop3Events. An OAuthException
        /// from SetRemotePort is swallowed so construction still completes, and DefaultRemotePort
        /// is set either way.
        /// </summary>
        public Pop3Client(object e, object o) : base(e, o)
        {
            if (e is IPop3Events)
                listener = (IPop3Events)e;
            SetLineTerminator(Defaults.CrLf);
            try { SetRemotePort(DefaultPort); } catch(OAuthException) { }
            DefaultRemotePort = DefaultPort;
        }
        /// <summary>
        /// A listener that is not an IPop3Events leaves the current POP listener in place, but is
        /// still passed to the base class.
        /// </summary>
        public override void SetListener(object e)
        {
            if (e is IPop3Events)
                listener = (IPop3Events)e;
            base.SetListener(e);
        }
        /// <summary>
        /// Code 6 turns SaveToOutput on before the base class handles the code; every code is still
        /// forwarded.
        /// </summary>
        public override void NotifyCommandCode(int e)
        {
            if (e == 6)
                SaveToOutput = true;
            base.NotifyCommandCode(e);
        }
        /// <summary>
        /// Each known setting name either answers a query with its current value as text (a bool
        /// gives "True" or "False") or stores the new value and answers "". Unknown names go to the
        /// base class. For example, setting MaxHeaders to 20 stores 20, and a later query returns
        /// "20".
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> ProcessSettingAsync(ConfigLine e)
        {
            string evt;
            if ((e.NameEquals("MaxHeaders"))) {
                if ((e.IsQuery()))
                {
                    evt = (maxHeaders).ToString() ;
                } else {
                    maxHeaders = e.IntValue();
                    evt = "";
                }
            }
            else {
                if ((e.NameEquals("IncludeHeaders")))
                {
                    if ((e.IsQuery()))
                    {
                        evt = (includeHeaders).ToString() ;
                    } else {
                        includeHeaders = e.BoolValue();
                        evt = "";
                    }
                }
                else {
                    if ((e.NameEquals("GetMessageSize")))
                    {
                        if ((e.IsQuery()))
                        {
                            evt = (getMessageSize).ToString() ;
                        } else {
                            getMessageSize = e.BoolValue();
                            evt = "";
                        }
                    }
                    else {
                        if ((e.NameEquals("AuthorizationIdentity")))
                        {
                            if ((e.IsQuery()))
                            {
                                evt = authorizationIdentity ?? "";
                            } else {
                                authorizationIdentity = e.StringValue();
                                evt = "";
                            }
                        }
                        else {
                            if ((e.NameEquals("AutoDecodeHeaders")))
                            {
                                if ((e.IsQuery()))
                                {
                                    evt = (GetAutoDecodeHeaders()).ToString() ;
                                } else {
                                    SetAutoDecodeHeaders(e.BoolValue());
                                    evt = "";
                                }
                            }
                            else {
                                if ((e.NameEquals("PopulateMessageText")))
                                {
                                    if ((e.IsQuery()))
                                    {
                                        evt = (populateMessageText).ToString() ;
                                    } else {
                                        populateMessageText = e.BoolValue();
                                        evt = "";
                                    }
                                }
                                else {
                                    // The charset/encoding setting is both stored locally and
                                    // passed on, so the base class also sees every query and set;
                                    // the local copy is what PrepareAction applies.
                                    if ((e.NameEquals("charset") || e.NameEquals("encoding")))
                                    {
                                        if ((!e.IsQuery()))
                                        {
                                            charset = e.RawValue();
                                        }
                                        evt = await base.ProcessSettingAsync(e);
                                    }
                                    else {
                                        if ((e.NameEquals("AllowTerminationOctetInBody")))
                                        {
                                            if ((e.IsQuery()))
                                            {
                                                evt = (allowTerminationOctet).ToString() ;
                                            } else {
                                                allowTerminationOctet = e.BoolValue();
                                                evt = "";
                                            }
                                        }
                                        else {
                                            evt = await base.ProcessSettingAsync(e);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return evt;
        }
        // Get the size of the current message.
        public async System.Threading.Tasks.Task<long> GetTotalCountAsync()
        {
            long evt;
            // Comes from the cached LIST n reply for the selected message and is 0 when
            // disconnected or when the lookup failed.
            int e = await GetListCountAsync();
            evt = e ;
            return evt;
        }
        // Get the total number of bytes in all messages on the server.
        public async System.Threading.Tasks.Task<long> GetMailboxSizeAsync()
        {
            long evt;
            // Sends STAT on every call; no value is cached.
            long e = await ReadMailboxSizeAsync();
            evt = e ;
            return evt;
        }
        // Get the unique ID of the current message.
        public async System.Threading.Tasks.Task<string> GetServerIdAsync()
        {
            string evt;
            // Returns the cached UIDL value for the selected message, or "" when disconnected or
            // on failure.
            string e = await ReadServerIdAsync();
            evt = e ;
            return evt;
        }
        // Connect and log in to the POP server.
        public override async System.Threading.Tasks.Task ConnectAsync()
        {
            // Opens the socket if needed, authenticates by AuthMechanism, and then runs STAT to
            // set messageCount and mailboxSize.
            await RunActionAsync(ActionConnect);
        }
        // Delete the current message.
        public async System.Threading.Tasks.Task AuthenticateAsync()
        {
            // Sends DELE for messageNumber and then STAT, so messageCount and mailboxSize reflect
            // the server after the delete.
            await RunActionAsync(ActionDelete);
        }
        // Log out and close the connection.
        public override async System.Threading.Tasks.Task LoginAsync()
        {
            // Sends QUIT when connected; the connection is closed even if QUIT fails.
            await RunActionAsync(ActionDisconnect);
        }
        public override async System.Threading.Tasks.Task ResetAsync()
        {
            await RunActionAsync(ActionReset);
            // Cleared only after RSET succeeds, so the next action's PrepareAction hands TextCodec
            // an empty charset.
            charset = "";
        }
        public override async System.Threading.Tasks.Task QuitAsync()
        {
            await base.QuitAsync();
            // Forcing the state back to idle also ends a ReadResponseAsync loop, which only checks
            // receiveState.
            receiveState = StateIdle;
        }
        // Retrieve the current message.
        public async System.Threading.Tasks.Task RetrieveMessageAsync()
        {
            // TransferInfo slot 1 tracks the message transfer; its RemainingBytes is reduced line
            // by line while headers arrive.
            MessageInfo info = TransferInfo[1];
            int size;
            // The size lookup runs as its own ActionListSingle before the retrieve starts, because
            // ExecuteActionAsync rejects an action while another is running. For example, a LIST
            // size of 1200 and a first header line "Subject: Hi" (11 bytes plus a 2-byte
            // terminator) leave 1187.
            if (getMessageSize)
            {
                size = await GetListCountAsync();
            }
            else
            {
                size = 0;
            }
            info.RemainingBytes = size;
            info = null;
            await RunActionAsync(ActionRetrieve);
        }
        // Retrieve only the headers of the current message.
        public async System.Threading.Tasks.Task ListAsync()
        {
            // Sets lineLimit to -1 for one retrieve, so TOP n 0 is sent; the finally block
            // restores the caller's limit even when the retrieve throws.
            int savedLimit = lineLimit;
            lineLimit = -1;
            try
            {
                await RunActionAsync(ActionRetrieve);
            }
            finally
            {
                lineLimit = savedLimit;
            }
        }
        // List the sizes of the messages in the mailbox.
        public async System.Threading.Tasks.Task ListNumbersAsync()
        {
            // Each reply line raises a MessageList event with the size and an empty ID.
            await RunActionAsync(ActionList);
        }
        // List the unique IDs of the messages in the mailbox.
        public async System.Threading.Tasks.Task UidlAsync()
        {
            // Each reply line raises a MessageList event with the ID and a size of 0.
            await RunActionAsync(ActionUidl);
        }
        public async System.Threading.Tasks.Task<string> ComputeHashAsync(string input)
        {
            return DateHelper.Hash(input);
        }
        public string ComputeHash(string input)
        {
            string retVal = DateHelper.Hash(input);


            return retVal;
        }
        // Copy the values of the common headers into their fields.
        private void ParseCommonHeaders()
        {
            // Walks every stored header in order, so when a name repeats, the last occurrence
            // wins. Headers dropped by maxHeaders are never seen. Fields are not cleared here;
            // ResetMessageState clears them before each retrieve.
            int i = 0;
            i = 0;
            while (i < headers.Count)
            {
                HeaderEntry evt = (HeaderEntry)headers[i];
                if (evt.IsNamed("subject"))
                {
                    subject = evt.GetValue();
                }
                else
                {
                    if (evt.IsNamed("from"))
                    {
                        sender = evt.GetValue();
                    }
                    else
                    {
                        if (evt.IsNamed("date"))
                        {
                            date = evt.GetValue();
                        }
                        else
                        {
                            if (evt.IsNamed("cc"))
                            {
                                cc = evt.GetValue();
                            }
                            else
                            {
                                if (evt.IsNamed("reply-to"))
                                {
                                    replyTo = evt.GetValue();
                                }
                                else
                                {
                                    if (evt.IsNamed("to"))
                                    {
                                        to = evt.GetValue();
                                    }
                                }
                            }
                        }
                    }
                }
                i = i + 1;
            }
        }
        public async System.Threading.Tasks.Task ApplySettingsAsync(ByteStream e)
        {
            // A non-null stream clears OutputFile, so BeginBody and the retrieve path, which open
            // a file only when OutputFile is non-empty, write to the stream instead.
            SetOutputStream(e);
            if (!((OutputStream == null)))
            {
                OutputFile = "";
            }
        }
        public void ApplySettings(ByteStream e)
        {
            // Same as ApplySettingsAsync without awaiting.
            SetOutputStream(e);
            if (!((OutputStream == null)))
            {
                OutputFile = "";
            }
        }
        public async System.Threading.Tasks.Task SendCommandTextAsync(string e)
        {
            // null becomes "", and ActionCommand sends nothing for empty text but still takes and
            // releases the busy slot.
            commandText = (e != null) ? e : "";
            await ExecuteActionAsync(ActionCommand);
        }
        // Send a command and check the reply.
        private async System.Threading.Tasks.Task SendLineAsync(string line)
        {
            // Send a POP3 command to the server.
            if (!((line == null)))
            {
                // PITrail code 0 is used for the sent line; when HidePasswords is set, a PASS
                // command is traced as "PASS ******" while the real line is still sent.
                lock (SyncRoot)
                {
                    if (line.StartsWith("PASS ", StringComparison.Ordinal) && (HidePasswords()))
                    {
                        RaisePITrail(0, "PASS ******");
                    }
                    else
                    {
                        RaisePITrail(0, line);
                    }
                }
            }
            // ReadGreetingAsync relies on a null line to get the server greeting into LastReply
            // without tracing a command.
            await SendCommandAsync(line, "\r\n");
            lock (SyncRoot)
            {
                // The reply is traced with code 1 before it is checked, so failed replies also
                // show in PITrail.
                RaisePITrail(1, LastReply);
            }
            // Check for error
            if (!(LastReply.StartsWith("+", StringComparison.Ordinal)))
            {
                // Only the first character is checked, so "+OK ..." and "+ " SASL continuations
                // both pass. "-ERR no such message" throws ProtocolErrorCode with the message "POP
                // protocol error. -ERR no such message.".
                throw new OAuthException(ProtocolErrorCode, "POP protocol error. " + LastReply + ".");
            }
        }
        public override void RaiseConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
        {
            // The detail argument is not passed to the listener.
            if (listener != null)
                listener.FireConnectionStatus(connectionEvent, statusCode, description);
        }
        public override async System.Threading.Tasks.Task NotifyConnectionStatusAsync(int e, string o)
        {
            // Status 0 is traced as connected; any other status is reported through ReportError as
            // ConnectionErrorCode instead of being thrown.
            if (e == 0)
            {
                RaisePITrail(2, "Connected.");
            }
            else
            {
                ReportError(new OAuthException(ConnectionErrorCode, "Error communicating with server."));
            }
        }
        public override async System.Threading.Tasks.Task NotifyDisconnectAsync(int e, string o)
        {
            // Status 0 is traced; any other value is reported as ConnectionErrorCode.
            if (e == 0)
            {
                RaisePITrail(2, "Disconnected.");
            }
            else
            {
                ReportError(new OAuthException(ConnectionErrorCode, "Error communicating with server."));
            }
        }
        private void ResetMessageState()
        {
            // Runs under SyncRoot at the start of each retrieve. It gives the new message a fresh
            // ByteCollector and empty common fields; recipients are cleared separately by the
            // retrieve action.
            lastHeaderName = subject = sender = date = cc = replyTo = to = "";
            headers.Clear();
            lastHeaderIndex = -1;
            messageData = new ByteCollector();
        }
        // Receive the server's data until the state machine is idle again.
        private async System.Threading.Tasks.Task ReadResponseAsync()
        {
            // Receiving is switched on around the loop; the loop ends only when ReceiveDataAsync
            // or QuitAsync sets receiveState back to StateIdle.
            await SetReceiving(true);
            while (receiveState != StateIdle)
            {
                await ReadDataAsync();
            }
            await SetReceiving(false);
        }
        // POP commands
        private async System.Threading.Tasks.Task StatAsync()
        {
            // Get mailbox status
            await SendLineAsync("STAT");
            // Parse STAT results
            int evt = LastReply.IndexOf(' ', 5);
            string ctl = StringUtil.Slice(LastReply, 4, evt);
            messageCount = int.Parse(ctl);
            ctl = StringUtil.From(LastReply, evt + 1);
            mailboxSize = long.Parse(ctl);
        }
        // Stream data.
        public override async System.Threading.Tasks.Task ReceiveDataAsync(byte[] data, bool isEnd)
        {
            // A lone "." while still reading headers (a reply with no blank line before its end)
            // switches to the body first; BeginBody sets lineEnded, so the body case treats the
            // dot as the terminator.
            if (receiveState == StateHeaders & isEnd && data.Length == 1 && data[0] == 46)
            {
                BeginBody();
            }
            switch (receiveState)
            {
                case StateIdle:
                    {
                        // Data outside a multi-line reply is left to the base class.
                        await base.ReceiveDataAsync(data, isEnd);
                        break;
                    }

                case StateHeaders:
                    {
                        // Header lines reach the output and messageData only when includeHeaders
                        // is set; a complete line gets CRLF added back, a partial chunk gets
                        // nothing. Write errors are traced and reported rather than thrown, so
                        // header parsing continues.
                        if (includeHeaders)
                        {
                            try
                            {
                                await WriteOutputAsync(data, isEnd ? Defaults.CrLf : Defaults.Empty);
                            }
                            catch (OAuthException writeError) { TraceError(writeError); ReportError(writeError); }
                            if (!((messageData == null)) && populateMessageText)
                            {
                                messageData.Append(data).AppendBytes(isEnd ? Defaults.CrLf : Defaults.Empty);
                            }
                        }
                        if (isEnd)
                        {
                            // RemainingBytes is only reduced when at least that many bytes remain,
                            // so it never goes negative.
                            if ((data.Length == 0)) // a blank line ends the headers
                            {
                                if (TransferInfo[1].RemainingBytes >= GetLineTerminator().Length)
                                {
                                    TransferInfo[1].RemainingBytes -= GetLineTerminator().Length;
                                }
                                BeginBody();
                                return;
                            }
                            else
                            {
                                // Each header line takes away its own length plus the line
                                // terminator, for example 11 + 2 for "Subject: Hi".
                                if (TransferInfo[1].RemainingBytes >= data.Length + GetLineTerminator().Length)
                                {
                                    TransferInfo[1].RemainingBytes -= data.Length + GetLineTerminator().Length;
                                }
                                string line = StringUtil.FromBytes(data);
                                string name = HeaderParser.GetName(line);
                                string value = HeaderParser.GetValue(line);
                                string rawValue = value;
                                // The undecoded value is kept for ProcessHeader, which compares
                                // raw encoded-word boundaries when joining continuation lines.
                                if (autoDecodeHeaders)
                                {
                                    value = TextCodec.DecodeHeader(value);
                                }
                                ProcessHeader(name, value, rawValue);
                                // A line that parses to an empty name is handled as a continuation
                                // of the previous header.
                                if (!((name.Length == 0)))
                                {
                                    if ((StringUtil.EqualsIgnoreCase(name, ToHeader)))
                                    {
                                        RecipientHelper.AddRecipients(recipients, value, 0);
                                    }
                                    else {
                                        if ((StringUtil.EqualsIgnoreCase(name, CcHeader)))
                                        {
                                            RecipientHelper.AddRecipients(recipients, value, 1);
                                        }
                                    }
                                }
                                else {
                                    // For a non-empty continuation of a stored TO or CC header,
                                    // recipients are added from that header's whole value, which
                                    // ProcessHeader has just extended. Recipient errors are
                                    // reported without stopping the transfer.
                                    if ((!((value.Length == 0) || (lastHeaderIndex <= -1))))
                                    {
                                        try
                                        {
                                            HeaderEntry lastHeader = (HeaderEntry)headers[lastHeaderIndex];
                                            if ((StringUtil.EqualsIgnoreCase(ToHeader, lastHeader.GetName())))
                                            {
                                                RecipientHelper.AddRecipients(recipients, lastHeader.GetValue(), 0);
                                            }
                                            else {
                                                if ((StringUtil.EqualsIgnoreCase(CcHeader, lastHeader.GetName())))
                                                {
                                                    RecipientHelper.AddRecipients(recipients, lastHeader.GetValue(), 1);
                                                }
                                            }
                                        }
                                        catch (OAuthException recipientError) { TraceError(recipientError); ReportError(recipientError); }
                                    }
                                }
                                if (name.Length > 0)
                                {
                                    lastHeaderName = name;
                                }
                                // Because lastHeaderName survives continuation lines, each
                                // continuation of Content-Type is also parsed, and the resulting
                                // charset is handed to messageData.
                                if ((StringUtil.EqualsIgnoreCase(lastHeaderName, "Content-Type")))
                                {
                                    TextCodec.ParseContentType(value);
                                    if (!((messageData == null)))
                                    {
                                        messageData.SetCharset(TextCodec.GetCharset());
                                    }
                                }
                            }
                        }
                        break;
                    }

                case StateBody:
                    {
                        int length = data.Length;
                        // A leading "." at the start of a line is dot-stuffing: "..foo" is
                        // delivered as ".foo", while a line holding only "." ends the message.
                        if (lineEnded && (length > 0) && (data[0] == 46))
                        {
                            length -= 1;
                            if (length == 0)
                            {
                                // With allowTerminationOctet set, a lone "." ends the message only
                                // when the reader has nothing pending; otherwise it falls through
                                // and is kept as body text.
                                if (!allowTerminationOctet || !Reader.HasPendingData())
                                {
                                    CloseOutput();
                                    RaiseEndTransfer(1);
                                    receiveState = StateIdle;
                                    return;
                                }
                            }
                            // When allowTerminationOctet keeps a lone ".", length is 0 and the
                            // original one-byte line is written unchanged; in every other case the
                            // first byte is cut off.
                            if (!allowTerminationOctet || (length > 0))
                            {
                                byte[] original = data;
                                data = new byte[length];
                                Array.Copy((Array)original, 1, (Array)data, 0, length);
                            }
                        }
                        lineEnded = isEnd;
                        bytesReceived += length;
                        if (isEnd)
                        {
                            // Counts the CRLF removed from each completed line, so bytesReceived
                            // follows the size the server reports.
                            bytesReceived += 2;
                        }
                        try
                        {
                            // The output and messageData get the raw bytes; only the Transfer
                            // event data is decoded when TextCodec has a charset.
                            await WriteOutputAsync(data, isEnd ? Defaults.CrLf : Defaults.Empty);
                        }
                        catch (OAuthException writeError) { TraceError(writeError); ReportError(writeError); }
                        if (!((messageData == null)) && populateMessageText)
                        {
                            messageData.Append(data).AppendBytes(isEnd ? Defaults.CrLf : Defaults.Empty);
                        }
                        if (!(TextCodec.GetCharset().Length == 0))
                        {
                            data = StringUtil.GetBytes(TextCodec.Decode(data));
                        }
                        RaiseTransfer(1, bytesReceived, data, isEnd);
                        break;
                    }

                case StateList:
                    {
                        // Each line is expected as "number size". Any line that does not parse as
                        // two numbers, such as the closing ".", returns the machine to idle and
                        // ends the loop.
                        string line = TextCodec.Decode(data);
                        int space = line.IndexOf(' ');
                        try
                        {
                            int number = int.Parse(StringUtil.Slice(line, 0, space));
                            int size = int.Parse(StringUtil.From(line, space + 1));
                            RaiseMessageListCount(number, size);
                        }
                        catch (Exception)
                        {
                            receiveState = StateIdle;
                        }
                        break;
                    }

                case StateUidl:
                    {
                        // Each line is expected as "number id". The ID is taken as is, so only a
                        // failed number parse, as with the closing ".", ends the loop.
                        string line = TextCodec.Decode(data);
                        int space = line.IndexOf(' ');
                        try
                        {
                            int number = int.Parse(StringUtil.Slice(line, 0, space));
                            string id = StringUtil.From(line, space + 1);
                            RaiseMessageListItem(number, id);
                        }
                        catch (Exception)
                        {
                            receiveState = StateIdle;
                        }
                        break;
                    }
            }
        }
        public override void RaiseStartTransfer(int e)
        {
            if (listener != null)
                listener.FireStartTransfer(e);
        }
        public void RaiseTransfer(int index, long bytes, byte[] data, bool isEnd)
        {
            // Percent done comes from the TransferInfo slot for the given index.
            if (listener != null)
                listener.FireTransfer(index, bytes, TransferInfo[index].GetPercentDone(bytes), data, isEnd);
        }
        public override async System.Threading.Tasks.Task RaiseTransferAsync(int index, long offset, byte[] data)
        {
            if (listener != null)
                listener.FireTransfer(index, offset, TransferInfo[index].GetPercentDone(offset), data, false);
        }
        public override void RaiseEndTransfer(int e)
        {
            if (listener != null)
                listener.FireEndTransfer(e);
        }
        private void BeginBody()
        {
            // Without includeHeaders, the output file is opened only now, so header lines never
            // reach it; with includeHeaders, the retrieve action has already opened it and raised
            // StartTransfer.
            if (!includeHeaders && OutputFile.Length != 0)
            {
                {
                    try
                    {
                        OpenOutputFile(0);
                    }
                    catch (OAuthException outputError) { TraceError(outputError); ReportError(outputError); }
                }
            }
            lineEnded = true;
            receiveState = StateBody;
            RaiseStartTransfer(1);
            // Clears header continuation state, so body lines cannot be joined to the last header.
            lastHeaderIndex = -1;
            lastRawValue = "";
        }
        public override void RaiseError(int e, string o)
        {
            if (listener != null)
                listener.FireError(e, o);
        }
        private async System.Threading.Tasks.Task ReadGreetingAsync()
        {
            await SendLineAsync(null);
            // For a greeting "+OK ready <abc.1>", the timestamp becomes "<abc.1>", taken from the
            // first "<" to the end of the line. Without a "<", it stays null and APOP later fails.
            int e = LastReply.IndexOf("<", StringComparison.Ordinal);
            if (e > -1)
            {
                // RFC 1939, sec. 7
                timestamp = StringUtil.From(LastReply, e);
            }
        }
        /// <summary>
        /// LIST items are raised with an empty ID.
        /// </summary>
        public virtual void RaiseMessageListCount(int e, int o)
        {
            if (listener != null)
                listener.FireMessageList(e, "", o);
        }
        /// <summary>
        /// UIDL items are raised with a size of 0.
        /// </summary>
        public virtual void RaiseMessageListItem(int e, string o)
        {
            if (listener != null)
                listener.FireMessageList(e, o, 0);
        }
        public override void RaisePITrail(int e, string o)
        {
            if (listener != null)
                listener.FirePITrail(e, o);
        }
        /// <summary>
        /// Continuation lines (empty name) are joined to the last element of headers, which is the
        /// stored header while lastHeaderIndex is above -1. When the previous raw value ends with
        /// "?=" and this one starts with "=?", the decoded text is appended directly; otherwise
        /// AppendValue joins it. A named header is stored only under the maxHeaders limit. For
        /// example, with a limit of 2, a third header is dropped, lastHeaderIndex becomes -1, and
        /// its continuation lines are dropped too. The Header event fires for every line, stored or
        /// not.
        /// </summary>
        public virtual void ProcessHeader(string e, string o, string @as)
        {
            if (e.Length == 0)
            {
                // A continuation line is joined to the last stored header, only when the header it
                // continues was stored.
                if (lastHeaderIndex > -1)
                {
                    HeaderEntry lastHeader = (HeaderEntry)ListUtil.Last(headers);
                    @as = @as.Trim();
                    if ((autoDecodeHeaders && lastRawValue.EndsWith("?=", StringComparison.Ordinal) && @as.StartsWith("=?", StringComparison.Ordinal)))
                    {
                        lastHeader.SetValue(lastHeader.GetValue() + o);
                    }
                    else {
                        lastHeader.AppendValue(o);
                    }
                }
            }
            else {
                if (maxHeaders == -1 || headers.Count < maxHeaders)
                {
                    headers.Add(new HeaderEntry(e, o));
                    lastHeaderIndex = headers.Count - 1;
                }
                else
                {
                    lastHeaderIndex = -1;
                }
            }
            lastRawValue = @as;
            // fire Header
            if (listener != null)
                listener.FireHeader(e, o);
        }
        public bool IsIdle()
        {
            // Compares against ActionNone (0), the value restored when every action finishes.
            return (currentAction == ActionNone);
        }
        public async System.Threading.Tasks.Task RunActionAsync(int e)
        {
            await ExecuteActionAsync(e);
        }
        private async System.Threading.Tasks.Task ExecuteActionAsync(int action)
        {
            // ActionNone skips the busy check and only processes pending events.
            if (action == ActionNone)
            {
                await DoEventsAsync();
                return;
            }
            // The busy check, PrepareAction and the claim on currentAction happen under one lock,
            // so two callers cannot start actions at the same time.
            lock (SyncRoot)
            {
                if (currentAction != 0)
                {
                    throw new OAuthException(BusyErrorCode, "Busy performing current action.");
                }
                PrepareAction();
                currentAction = action;
            }
            try
            {
                switch (action)
                {
                    case ActionConnect:
                        {
                            if (!IsConnected())
                            {
                                await OpenConnectionAsync();
                            }
                            switch (AuthMechanism)
                            {
                                case AuthUserPass:
                                    {
                                        // USER and PASS are sent in order, and either reply
                                        // failing throws.
                                        await SendLineAsync("USER " + user);
                                        await SendLineAsync("PASS " + password);
                                        break;
                                    }

                                case AuthCramMd5:
                                    {
                                        await SendLineAsync("AUTH CRAM-MD5");
                                        // The text after the first space of the "+ " continuation
                                        // reply is used as the challenge bytes for the CRAM-MD5
                                        // response.
                                        string challenge = StringUtil.From(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1);
                                        byte[] response = ComputeCramMd5Response(StringUtil.GetBytes(challenge), user, password);
                                        await SendLineAsync(StringUtil.EncodeBase64(response));
                                        break;
                                    }

                                case AuthNtlm:
                                    {
                                        await SendLineAsync("AUTH NTLM");
                                        // The first NTLM token is built with an empty challenge;
                                        // the second uses the challenge text after the first space
                                        // of the server's reply to the first token.
                                        await SendLineAsync(BuildSecurityToken("NTLM", user, password, GetRemoteHost(), ""));
                                        await SendLineAsync(BuildSecurityToken("NTLM", user, password, GetRemoteHost(), StringUtil.From(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1)));
                                        break;
                                    }

                                case AuthApop:
                                    {
                                        // Needs the timestamp read from the greeting; without one,
                                        // GetApopDigest throws before anything is sent.
                                        await SendLineAsync("APOP " + user + " " + GetApopDigest());
                                        break;
                                    }

                                case AuthSaslPlain:
                                    {
                                        PlainSasl plain = new PlainSasl();
                                        plain.Initialize(1);
                                        // The PLAIN response goes out as an initial response on
                                        // the AUTH line, so no continuation round-trip is needed.
                                        await SendLineAsync("AUTH PLAIN " + plain.CreateResponse(user, password, authorizationIdentity));
                                        break;
                                    }

                                case AuthDigestMd5:
                                    {
                                        DigestMd5Sasl digest = new DigestMd5Sasl();
                                        digest.Initialize(1);
                                        // The digest-uri is "pop/" plus the remote host, and the
                                        // challenge is read from the text after the first space of
                                        // the reply to AUTH DIGEST-MD5.
                                        digest.SetDigestUri("pop/" + GetHostName());
                                        await SendLineAsync("AUTH DIGEST-MD5");
                                        digest.ProcessChallenge(StringUtil.From(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1));
                                        string digestResponse = digest.CreateResponse(user, password, authorizationIdentity);
                                        // CRLFs are removed so the response goes out as one
                                        // command line. A further "+ " reply is answered with an
                                        // empty line to finish the exchange.
                                        await SendLineAsync(digestResponse.Replace("\r\n", ""));
                                        if (LastReply.StartsWith("+ ", StringComparison.Ordinal))
                                        {
                                            await SendLineAsync("");
                                        }
                                        break;
                                    }

                                case AuthKerberos:
                                    {
                                        // With no configured service principal, "POP3/" plus the
                                        // remote host is used.
                                        string principal = GetServicePrincipal();
                                        if ((principal == null) || (principal.Length == 0))
                                            principal = "POP3/" + GetRemoteHost();
                                        await SendLineAsync("AUTH GSSAPI");
                                        // The GSSAPI token is sent first; the server's reply to it
                                        // is then fed to BuildGssapiWrap.
                                        await SendLineAsync(BuildSecurityToken("Kerberos", user, password, principal, ""));
                                        await SendLineAsync(BuildGssapiWrap(StringUtil.From(LastReply, LastReply.IndexOf(" ", StringComparison.Ordinal) + 1), user));
                                        break;
                                    }

                                case AuthXOAuth2:
                                    {
                                        XOAuth2Sasl oauth = new XOAuth2Sasl();
                                        oauth.Initialize(1);
                                        string command = "AUTH XOAUTH2";
                                        string token = oauth.CreateResponse(user, password, authorizationIdentity);
                                        // The 2 counts the space or terminator. "AUTH XOAUTH2" is
                                        // 12 characters, so a token of 242 characters gives 256
                                        // and goes out after a continuation, while one of 241
                                        // gives 255 and is sent on the same line.
                                        if ((command.Length + token.Length + 2) > 255)
                                        {
                                            // send the token after the server's continuation
                                            await SendLineAsync(command);
                                            // The token is sent only if the server answers the
                                            // bare command with a "+ " continuation.
                                            if (LastReply.StartsWith("+ ", StringComparison.Ordinal))
                                            {
                                                await SendLineAsync(token);
                                            }
                                        }
                                        else {
                                            await SendLineAsync(command + " " + token);
                                        }
                                        // A "+ " reply after the token carries a base64 error
                                        // payload. It is decoded into the message, an empty
                                        // response is sent to close the exchange, and
                                        // ProtocolErrorCode is thrown.
                                        if (LastReply.StartsWith("+ ", StringComparison.Ordinal))
                                        {
                                            string serverError = StringUtil.From(LastReply, 2);
                                            serverError = serverError.Trim();
                                            serverError = StringUtil.FromBytes(StringUtil.DecodeBase64(serverError));
                                            // send empty response to server.
                                            await SendLineAsync("\r\n");
                                            throw new OAuthException(ProtocolErrorCode, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + serverError + ".");
                                        }
                                        break;
                                    }
                            }
                            // STAT runs after any mechanism, which fills messageCount and
                            // mailboxSize for the new session.
                            await StatAsync();
                            break;
                        }

                    case ActionDisconnect:
                        {
                            // Disconnecting while not connected does nothing.
                            if (!IsConnected())
                            {
                                break;
                            }
                            try
                            {
                                lock (SyncRoot)
                                {
                                    RaisePITrail(2, "Forcing disconnection from POP server.");
                                }
                                await SendLineAsync("QUIT");
                            }
                            finally
                            {
                                // The connection is closed even when QUIT throws.
                                await CloseConnectionAsync(false);
                            }
                            break;
                        }

                    case ActionReset:
                        {
                            await SendLineAsync("RSET");
                            break;
                        }

                    case ActionDelete:
                        {
                            // Uses the selected messageNumber; a -ERR reply throws before STAT
                            // runs.
                            await SendLineAsync("DELE " + (messageNumber).ToString());
                            await StatAsync();
                            break;
                        }

                    case ActionRetrieve:
                        {
                            // Recipients are cleared for each retrieve, while ResetMessageState
                            // below clears headers, fields and message data under the lock.
                            recipients.Clear();
                            string request = null;
                            lock (SyncRoot)
                            {
                                ResetMessageState();
                                // For example, with message 3 selected: a limit of -1 sends "TOP 3
                                // 0", 0 sends "RETR 3", and 5 sends "TOP 3 5".
                                switch (lineLimit)
                                {
                                    case -1:
                                        {
                                            request = "TOP " + (messageNumber).ToString() + " 0";
                                            break;
                                        }

                                    case 0:
                                        {
                                            request = "RETR " + (messageNumber).ToString();
                                            break;
                                        }

                                    default:
                                        {
                                            request = "TOP " + (messageNumber).ToString() + " " + (lineLimit).ToString();
                                            break;
                                        }
                                }
                            }
                            await SendLineAsync(request);
                            // The state machine starts only after the command has been accepted,
                            // so a -ERR reply throws before any data is read.
                            receiveState = StateHeaders; // start state machine
                            bytesReceived = 0;
                            // With includeHeaders, the file is opened and StartTransfer raised
                            // before the headers arrive; otherwise BeginBody does both when the
                            // body starts.
                            if (includeHeaders)
                            {
                                if (OutputFile.Length != 0)
                                {
                                    {
                                        try
                                        {
                                            OpenOutputFile(0);
                                        }
                                        catch (OAuthException outputError) { TraceError(outputError); ReportError(outputError); }
                                    }
                                }
                                RaiseStartTransfer(1);
                            }
                            await ReadResponseAsync();
                            // Runs after the whole reply has been read, so subject, from and the
                            // other fields reflect every stored header.
                            ParseCommonHeaders();
                            break;
                        }

                    case ActionList:
                        {
                            await SendLineAsync("LIST");
                            // The state is set after LIST succeeds, and ReadResponseAsync runs
                            // until a non-numeric line resets it.
                            receiveState = StateList; // start state machine
                            await ReadResponseAsync();
                            break;
                        }

                    case ActionUidl:
                        {
                            await SendLineAsync("UIDL");
                            receiveState = StateUidl; // start state machine
                            await ReadResponseAsync();
                            break;
                        }

                    case ActionStat:
                        {
                            await StatAsync();
                            break;
                        }

                    case ActionListSingle:
                        {
                            // Single-line replies: GetListCountAsync and ReadServerIdAsync parse
                            // LastReply after these actions return.
                            await SendLineAsync("LIST " + (messageNumber).ToString());
                            break;
                        }

                    case ActionUidlSingle:
                        {
                            await SendLineAsync("UIDL " + (messageNumber).ToString());
                            break;
                        }

                    case ActionCommand:
                        {
                            // Empty command text sends nothing.
                            if (commandText.Length > 0)
                            {
                                await SendLineAsync(commandText);
                            }
                            break;
                        }
                }
            }
            finally
            {
                try
                {
                    if (!((Connection == null)))
                    {
                        // If the connection reports status 201, it is dropped quietly, ignoring
                        // any OAuthException; ResetConnection then runs for any existing
                        // connection.
                        if (Connection.GetStatus() == 201)
                        {
                            try
                            {
                                await DisconnectAsync(false, true);
                            }
                            catch (OAuthException) {   }
                        }
                        ResetConnection();
                    }
                }
                finally
                {
                    // Runs even if the cleanup above throws, so a failed action never leaves the
                    // client busy.
                    currentAction = 0;
                    FinishAction();
                }
            }
        }
        internal override void PrepareAction()
        {
            // Every action starts with TextCodec reset and set to the stored charset, so decoding
            // state from one message does not carry into the next.
            base.PrepareAction();
            TextCodec.Reset();
            TextCodec.SetCharset(charset);
        }
        internal override void MarkAuthenticated()
        {
            ConnectionState = 3;
        }
        // Open the connection and read the greeting, negotiating TLS as configured.
        private async System.Threading.Tasks.Task OpenConnectionAsync()
        {
            // Session counters are cleared, and timestamp set to null so a timestamp from an
            // earlier server cannot be used for APOP.
            messageCount = 0;
            mailboxSize = 0;
            timestamp = null;
            RaisePITrail(2, "Connecting to mail server.");
            await OpenSocketAsync();
            // Selects message 1, which also clears the per-message caches of the previous session.
            SelectMessage(1);
            bool greetingRead = false;
            int sslMode = GetSslStartMode();
            // SslStartMode 0 on port 110 becomes 2, so the session upgrades through STLS. On any
            // other port, for example 995, mode 0 starts TLS before the greeting, as mode 1 does.
            if (sslMode == 0 && GetRemotePort() == DefaultPort)
            {
                sslMode = 2;
            }
            switch (sslMode)
            {
                case 0:
                case 1:
                    {
                        await StartSslAsync();
                        break;
                    }

                case 2:
                    {
                        // In mode 2, the greeting is read in plain text, STLS is sent, and then
                        // TLS starts; any other mode outside 0 to 2 never starts TLS.
                        await ReadGreetingAsync();
                        greetingRead = true;
                        await SendLineAsync("STLS");
                        await StartSslAsync();
                        break;
                    }
            }
            // Ensures the greeting is read exactly once, after TLS when TLS started first.
            if (!greetingRead)
            {
                await ReadGreetingAsync();
            }
        }
        private string GetApopDigest()
        {
            // The timestamp is null unless the greeting contained "<".
            if (timestamp == null)
            {
                throw new OAuthException(TimestampMissingCode, "APOP timestamp not found.");
            }
            return StringUtil.Transform(8, StringUtil.Transform(6, timestamp + password));
        }
        public int GetCurrentAction()
        {
            return currentAction;
        }
        public void SetAutoDecodeHeaders(bool e)
        {
            autoDecodeHeaders = e;
        }
        public bool GetAutoDecodeHeaders()
        {
            return autoDecodeHeaders;
        }
        public Recipient GetRecipient(int e)
        {
            EnsureRecipient(e);
            return (Recipient)recipients[e];
        }
        internal void EnsureRecipient(int e)
        {
            // Indexes outside 0 to count-1 throw with code 202; an empty slot inside the range is
            // filled with a new Recipient, so GetRecipient never returns null.
            if (e < 0 || e >= recipients.Count)
            {
                throw new OAuthException(202, "Invalid MessageRecipientIndex.");
            }
            if (recipients[e] == null)
            {
                recipients.SetItem(new Recipient(), e);
            }
        }
        public ObjectList GetRecipients()
        {
            return recipients;
        }
        public int GetRecipientCount()
        {
            return recipients.Count;
        }
        public void RemoveRecipient(int e)
        {
            // Negative indexes are ignored; other indexes go straight to RemoveItem.
            if (e >= 0)
            {
                recipients.RemoveItem(e);
            }
        }
        public string GetHostName()
        {
            return GetRemoteHost();
        }
        public void SetHostName(string e)
        {
            SetRemoteHost(e);
        }
        public int GetPortNumber()
        {
            return GetRemotePort();
        }
        public void SetPortNumber(int e)
        {
            SetRemotePort(e);
        }
        // Mail user.
        public string GetUser()
        {
            return user;
        }
        public void SetUser(string e)
        {
            // null is stored as "", so the USER and AUTH lines never contain "null".
            user = e != null ? e : "";
        }
        // Mail password.
        public string GetPassword()
        {
            return password;
        }
        public void SetPassword(string e)
        {
            // null is stored as "".
            password = e != null ? e : "";
        }
        // Unique ID of the current message, cached after the first call.
        public async System.Threading.Tasks.Task<string> ReadServerIdAsync()
        {
            // Returns "" while disconnected, without touching the cache.
            if (!IsConnected())
            {
                return "";
            }
            if (uniqueId != null)
            {
                return uniqueId;
            }
            try
            {
                await ExecuteActionAsync(ActionUidlSingle); // Unique ID
                // For the reply "+OK 2 abc", the search from index 4 finds the space after the
                // message number, leaving "abc". On failure the error is reported, "" is returned
                // and the cache stays null, so the next call asks again.
                uniqueId = StringUtil.From(LastReply, LastReply.IndexOf(' ', 4) + 1);
            }
            catch (Exception idError)
            {
                ReportError(new OAuthException(idError));
                return "";
            }
            return uniqueId;
        }
        public int GetMessageCount()
        {
            return messageCount;
        }
        public async System.Threading.Tasks.Task<long> ReadMailboxSizeAsync()
        {
            try
            {
                // On failure the error is reported and the previous mailboxSize is returned.
                await ExecuteActionAsync(ActionStat); // Size of Mailbox
            }
            catch (Exception sizeError)
            {
                ReportError(new OAuthException(sizeError));
            }
            return mailboxSize;
        }
        public int GetMessageNumber()
        {
            return messageNumber;
        }
        public void SelectMessage(int e)
        {
            lock (SyncRoot)
            {
                // For example, SelectMessage(0) selects message 1. Headers, message data, the size
                // cache and the ID cache are cleared under the lock, but the common header fields
                // keep their values until the next retrieve.
                messageNumber = (e < 1) ? 1 : e;
                headers.Clear();
                messageData = null;
                messageSize = 0;
                uniqueId = null;
            }
        }
        // Size of the current message, cached after the first call.
        public async System.Threading.Tasks.Task<int> GetListCountAsync()
        {
            if (!IsConnected())
            {
                return 0;
            }
            if (messageSize == 0)
            {
                try
                {
                    await ExecuteActionAsync(ActionListSingle); // List specific message
                    // For the reply "+OK 3 1200", messageSize becomes 1200. On failure it stays 0,
                    // so the next call queries again.
                    messageSize = int.Parse(StringUtil.From(LastReply, LastReply.IndexOf(' ', 4) + 1));
                }
                catch (Exception sizeError)
                {
                    ReportError(new OAuthException(sizeError));
                }
            }
            return messageSize;
        }
        public int GetLineLimit()
        {
            return lineLimit;
        }
        public void SetLineLimit(int e)
        {
            // Zero and negative values both become 0, which means a full RETR.
            lineLimit = (e > 0) ? e : 0;
        }
        public bool IsIncludeHeaders()
        {
            return includeHeaders;
        }
        public void SetIncludeHeaders(bool e)
        {
            includeHeaders = e;
        }
        public async System.Threading.Tasks.Task SendUserCommandAsync(string e)
        {
            // null becomes ""; the text is then sent as a raw line through ActionCommand.
            commandText = e != null ? e : "";
            await ExecuteActionAsync(ActionCommand);
        }
        public ObjectList GetMessageHeaders()
        {
            lock (SyncRoot)
            {
                // Returns the live list; the lock covers only reading the reference, and the next
                // retrieve or SelectMessage clears the same list.
                return headers;
            }
        }
        public string GetMessageBody()
        {
            lock (SyncRoot)
            {
                // Stays empty until a retrieve after SelectMessage; text decoding that throws
                // OAuthException falls back to the raw text.
                if (messageData == null)
                {
                    return "";
                }
                try
                {
                    return messageData.GetText();
                }
                catch (OAuthException)
                {
                    return messageData.GetRawText();
                }
            }
        }
        public string GetHeadersText()
        {
            string evt = "";
            for (int i = 0; i < headers.Count; i++)
            {
                // Each stored header becomes "Name: value" plus LineBreak, for example "Subject:
                // Hi". An entry with an empty name yields only " value".
                if (!((((HeaderEntry)headers[i]).GetName().Length == 0)))
                {
                    evt = evt + ((HeaderEntry)headers[i]).GetName() + ":";
                }
                evt = evt + " " + ((HeaderEntry)headers[i]).GetValue() + LineBreak;
            }
            return evt;
        }
        public void ExtractHeaders(string e)
        {
            // Fills headers through HeaderParser without running ParseCommonHeaders, so subject
            // and the other fields keep their earlier values.
            HeaderParser.ParseInto(headers, e);
        }
        // Add data to the message buffer.
        internal void AppendMessageData(byte[] e)
        {
            // Creates the collector on first use, for example after SelectMessage has cleared it.
            if (messageData == null)
            {
                messageData = new ByteCollector();
            }
            messageData.AddBytes(e);
        }
        // Returns the raw message data.
        public byte[] GetRawMessage()
        {
            // Returns Defaults.Empty when nothing has been collected since the last SelectMessage.
            if (!((messageData == null)))
            {
                return messageData.ToArray();
            }
            else
            {
                return Defaults.Empty;
            }
        }
        // common header values
        public string GetSubject()
        {
            // These values come from ParseCommonHeaders after a retrieve and are reset to "" when
            // the next retrieve starts.
            return subject;
        }
        public string GetFrom()
        {
            return sender;
        }
        public string GetDate()
        {
            return date;
        }
        public string GetCc()
        {
            return cc;
        }
        public string GetReplyTo()
        {
            return replyTo;
        }
        public string GetTo()
        {
            return to;
        }
    }
}
