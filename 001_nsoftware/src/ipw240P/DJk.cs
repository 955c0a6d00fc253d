/*
 * Runs a POP3 client session on top of cQ. Each public operation maps to a numbered action, and
 * DoAction runs only one action at a time. Commands go through SendCommand, which logs each line
 * and rejects any reply that does not start with "+". Logon picks an authentication exchange by
 * base.Q and then issues STAT to cache the message count and mailbox size. Retrieval, LIST and
 * UIDL set receiveState, and ReceiveResponse feeds the incoming lines to E until the closing "."
 * line sets receiveState back to 0. Per-message data is cached in fields and cleared when the
 * message number changes, and events go to the dHa owner when there is one.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ipw240P
{
    /// <summary>
    /// Holds one POP3 session. Its cached state (stat values, current message, parsed headers,
    /// text) is read and reset under the bgm lock in the places where actions and accessors can
    /// overlap.
    /// </summary>
    internal sealed class dJk : cQ
    {
        #region Fields

        /// <summary>
        /// Counts the body bytes reported to transfer events for the current retrieval and is reset
        /// to 0 when a retrieve starts. Each line adds its length after dot removal, plus 2 when
        /// the line is complete.
        /// </summary>
        private long bytesTransferred = 0;
        /// <summary>
        /// Holds the greeting text from the first '&lt;' to the end of the line. ConnectServer sets
        /// it to null, and it stays null if the greeting has no '&lt;', in which case ApopDigest
        /// throws.
        /// </summary>
        private string apopTimestamp = "";
        /// <summary>
        /// 0 means idle. DoAction stores the running action number here and always restores 0 in
        /// its finally block.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Routes incoming lines in E: 0 passes them to the base class, 1 parses headers, 2 handles
        /// the body, 3 reads LIST entries and 4 reads UIDL entries.
        /// </summary>
        private int receiveState = 0;
        private int statCount = 0;
        private long statSize = 0;
        /// <summary>
        /// Kept at 1 or more by Cb, and used as the message number in RETR, TOP, DELE and the
        /// single-message LIST and UIDL commands.
        /// </summary>
        private int messageNumber = 1;
        /// <summary>
        /// 0 sends RETR and a positive value sends TOP with that many lines. The value -1 is set
        /// only for the duration of pQ and sends "TOP n 0" to fetch headers only.
        /// </summary>
        private int maxLines = 0;
        private bool includeHeaders = false;
        private string customCommand = "";
        private string user = "";
        private string password = "";
        private string authorizationIdentity = "";
        private bool autoDecodeHeaders = true;
        private string lastHeaderName = "";
        private dSJ headers = new dSJ();
        private dxo messageText = null;
        private int messageSize = 0;
        private string messageUid = null;
        private bool lineStart = false;
        private bool getMessageSize = false;
        /// <summary>
        /// A value of -1 means there is no limit on how many headers jW stores.
        /// </summary>
        private int maxHeaders = -1;
        private dSJ recipients = new dSJ();
        /// <summary>
        /// Index in headers of the header that continuation lines belong to. It is -1 when no
        /// header has been seen yet, after EndHeaders, or when the last named header was dropped.
        /// </summary>
        private int lastHeaderIndex = -1;
        /// <summary>
        /// Raw value of the previous header line, which jW checks to decide whether an encoded-word
        /// continuation is joined without a separator.
        /// </summary>
        private string lastHeaderRawValue = "";
        private string subjectHeader = "";
        private string fromHeader = "";
        private string dateHeader = "";
        private string ccHeader = "";
        private string replyToHeader = "";
        private string toHeader = "";
        private string charset = "";
        /// <summary>
        /// When true, a lone "." body line ends the message only if cgx.ei() is true; otherwise the
        /// line is kept as body text.
        /// </summary>
        private bool allowTerminationOctetInBody = false;
        /// <summary>
        /// Receives all forwarded events. When it is null, every Fire call in this class is
        /// skipped.
        /// </summary>
        private dHa owner = null;

        /// <summary>
        /// When false, lines are still sent to q and to transfer events but are not accumulated in
        /// messageText.
        /// </summary>
        private bool populateMessageText = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the owner from ctl when ctl is a dHa. It then tries to set port 110, the standard
        /// POP3 port, ignoring a dxQ thrown by EB, and also writes 110 into base.a.
        /// </summary>
        public dJk(Object ctl, Object context)
            : base(ctl, context)
        {
            if (ctl is dHa)
            {
                owner = (dHa)ctl;
            }

            EE(Md.bga);

            try
            {
                EB(110);
            }
            catch (dxQ ) { }

            base.a = 110;
        }
        #endregion

        #region MethodsAndProperties


        /// <summary>
        /// Rebinds the owner only when the new ctl is a dHa; any other object keeps the previous
        /// owner for events.
        /// </summary>
        override public void ME(object ctl)
        {
            if (ctl is dHa)
            {
                owner = (dHa)ctl;
            }

            base.ME(ctl);
        }

        /// <summary>
        /// Action 6 sets cha before the base class handles the action.
        /// </summary>
        override public void pj(int action)
        {

            if (action == 6)
            {
                cha = true;
            }

            base.pj(action);
        }

        #endregion

        // *** Asynchronous Support ***
        #region AsyncMethods

        protected internal override async Task<string> H(dxV setting)
        {
            // Reads or writes a setting by name. When Dj is true, the current value is returned as
            // text; otherwise the new value is stored and an empty string is returned. Names not
            // matched here go to base.H.
            string result = "";
            if (setting.u("MaxHeaders"))
            {
                if (setting.Dj()) result = maxHeaders.ToString();
                else maxHeaders = setting.Dp();
            }
            else
            if (setting.u("IncludeHeaders"))
            {
                if (setting.Dj()) result = includeHeaders.ToString();
                else includeHeaders = setting.DB();
            }
            else
            if (setting.u("GetMessageSize"))
            {
                if (setting.Dj()) result = getMessageSize.ToString();
                else getMessageSize = setting.DB();
            }
            else
            if (setting.u("AuthorizationIdentity"))
            {
                // A null identity reads back as an empty string.
                if (setting.Dj()) result = authorizationIdentity ?? "";
                else authorizationIdentity = setting.DN();
            }
            else
            if (setting.u("AutoDecodeHeaders"))
            {
                // Goes through the pr/k accessors, so reads and writes use the same field that E
                // and jW consult while parsing headers.
                if (setting.Dj()) result = pr().ToString();
                else k(setting.DB());
            }
            else
            if (setting.u("PopulateMessageText"))
            {
                if (setting.Dj()) result = populateMessageText.ToString();
                else populateMessageText = setting.DB();
            }
            else
                if (setting.u("charset") || setting.u("encoding"))
            { 
                // Only writes record the charset locally, and both reads and writes still reach
                // base.H. Ma passes this value to bgh at the start of every action, and Nj clears
                // it.
                if (!setting.Dj()) charset = setting.Dy();
                result = await base.H(setting);
            }
            else
            if (setting.u("AllowTerminationOctetInBody"))
            {
                if (setting.Dj()) result = allowTerminationOctetInBody.ToString();
                else allowTerminationOctetInBody = setting.DB();
            }
            else
            {
                result = await base.H(setting);
            }

            return result;
        }

        /// <summary>
        /// Returns the LIST size of the current message widened to long, or 0 when not connected.
        /// </summary>
        public async Task<long> pN()
        {
            int size = await EN();

            return size;
        }

        /// <summary>
        /// Runs STAT again and returns the mailbox size in bytes. On failure it returns the last
        /// cached size.
        /// </summary>
        public async Task<long> py()
        {
            long totalSize = await Ej();
            return totalSize;
        }

        /// <summary>
        /// Returns the cached or newly queried UID of the current message, or "" on failure.
        /// </summary>
        public async Task<string> pB()
        {
            string uid = await pZ();

            return uid;
        }

        /// <summary>
        /// Logs on (action 1), which connects first if needed.
        /// </summary>
        public override async Task Np()
        {
            await X(1);
        }

        /// <summary>
        /// Deletes the current message and then refreshes the stat values.
        /// </summary>
        public async Task pp()
        {
            await X(4);
        }

        /// <summary>
        /// Sends QUIT and drops the connection (action 2).
        /// </summary>
        public override async Task NE()
        {
            await X(2);
        }

        /// <summary>
        /// Sends RSET, then clears charset so the next action's Ma passes an empty charset to bgh.
        /// </summary>
        public override async Task Nj()
        {
            await X(5);
            charset = "";
        }

        /// <summary>
        /// Clears receiveState after the base handling so that later lines are not routed to a
        /// half-finished header or body parse.
        /// </summary>
        public override async Task Mf()
        {
            await base.Mf();
            receiveState = 0;
        }

        /// <summary>
        /// Before retrieving, sets gyl[1].Q to the message's LIST size when GetMessageSize is on,
        /// which costs one extra LIST command; otherwise it sets 0. E then subtracts header line
        /// lengths from it.
        /// </summary>
        public async Task pE()
        {
            cH transfer = gyl[1];
            transfer.Q = getMessageSize ? await EN() : 0;
            await X(3);
        }

        /// <summary>
        /// Fetches only the headers by setting maxLines to -1 so action 3 sends "TOP n 0". The
        /// finally block restores the saved value even if the retrieval throws.
        /// </summary>
        public async Task pQ()
        {
            int savedMaxLines = maxLines;
            maxLines = -1;
            try
            {
                await X(3);
            }
            finally
            {
                maxLines = savedMaxLines;
            }
        }
        /// <summary>
        /// Lists every message's size through the MessageList event (action 7).
        /// </summary>
        public async Task pD()
        {
            await X(7);
        }

        /// <summary>
        /// Lists every message's UID through the MessageList event (action 8).
        /// </summary>
        public async Task pC()
        {
            await X(8);
        }
        public async Task<string> b(string text)
        {
            // Runs the synchronous TP.yH conversion and returns its result as a completed task.
            return await Task.FromResult(TP.yH(text));
        }

        public async Task J(dSy settings)
        {
            // Applies the settings through h, then empties base.W whenever base.j is set.
            h(settings);
            if (base.j != null) base.W = "";
        }



        /// <summary>
        /// Runs the custom command directly through DoAction. A null command becomes "", and an
        /// empty command sends nothing.
        /// </summary>
        public async Task w(string command)
        {
            customCommand = (command ?? "");
            await DoAction(6);
        }

        /// <summary>
        /// Writes the command followed by "\r\n" through k and checks the reply line that then sits
        /// in gyh. A null command logs nothing, which ReadGreeting uses to read the greeting. Any
        /// reply not starting with "+" raises error 171, so "+OK" and the SASL "+ " continuation
        /// both pass.
        /// </summary>
        private async Task SendCommand(string command)
        {
            if (command != null)
            {
                lock (bgm)
                {
                    // When pk() is true, the password is masked in the protocol trail; the real
                    // command is still sent.
                    if (command.StartsWith("PASS ", StringComparison.Ordinal) && pk())
                    {
                        jE(0, "PASS ******");
                    }
                    else
                    {
                        jE(0, command);
                    }
                }
            }
            await k(command, "\r\n");
            lock (bgm)
            {
                jE(1, gyh);
            }
            if (!gyh.StartsWith("+", StringComparison.Ordinal))
            {
                throw new dxQ(171, "POP protocol error. " + gyh + ".");
            }
        }

        /// <summary>
        /// Copies the values of six common headers, matched by BB, into their fields. If a header
        /// repeats, the last occurrence wins, and names not matched leave their fields as
        /// ResetMessage left them.
        /// </summary>
        private void ParseHeaders()
        {
            for (int i = 0; i < headers.Count; i++)
            {
                SH header = (SH)headers[i];
                if (header.BB("subject"))
                {
                    subjectHeader = header.BS();
                }
                else if (header.BB("from"))
                {
                    fromHeader = header.BS();
                }
                else if (header.BB("date"))
                {
                    dateHeader = header.BS();
                }
                else if (header.BB("cc"))
                {
                    ccHeader = header.BS();
                }
                else if (header.BB("reply-to"))
                {
                    replyToHeader = header.BS();
                }
                else if (header.BB("to"))
                {
                    toHeader = header.BS();
                }
            }
        }

        /// <summary>
        /// Clears the parsed header fields and the header list before a new retrieval and starts a
        /// fresh messageText, so text from the earlier message is not appended to.
        /// </summary>
        private void ResetMessage()
        {
            toHeader = replyToHeader = ccHeader = dateHeader = fromHeader = subjectHeader = lastHeaderName = "";
            headers.Clear();
            messageText = new dxo();
        }

        /// <summary>
        /// Calls MG repeatedly until E sets receiveState back to 0, which happens at the closing
        /// "." of a message or at the first line that does not parse as a LIST or UIDL entry.
        /// </summary>
        private async Task ReceiveResponse()
        {
            await MH(true);
            while (receiveState != 0)
            {
                await MG();
            }
            await MH(false);
        }

        /// <summary>
        /// Parses a reply of the form "+OK count size". For "+OK 2 320", the space search from
        /// index 5 finds 5, the text from index 4 up to it gives 2, and the text after it gives
        /// 320.
        /// </summary>
        private async Task Stat()
        {
            await SendCommand("STAT");
            int space = gyh.IndexOf(' ', 5);
            string value = dxa.t(gyh, 4, space);
            statCount = int.Parse(value);
            value = dxa.sa(gyh, space + 1);
            statSize = long.Parse(value);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Prepares for each action: after the base preparation, bgh is reset and given the
        /// configured charset.
        /// </summary>
        override internal void Ma()
        {
            base.Ma();
            bgh.X();
            bgh.X(charset);
        }

        #endregion

        #region Protocol
        #region Actions

        /// <summary>
        /// True only while no action is running.
        /// </summary>
        public bool px()
        {
            return currentAction == 0;
        }

        /// <summary>
        /// Public entry to DoAction, so callers get the same busy check and cleanup.
        /// </summary>
        public async Task X(int action)
        {
            await DoAction(action);
        }

        /// <summary>
        /// Action 0 calls jB without the busy check. Any other action throws 174 while one is
        /// already running. Ma and the claim of currentAction happen together under bgm, so two
        /// callers cannot both start an action.
        /// </summary>
        private async Task DoAction(int action)
        {
            if (action == 0)
            {
                await jB();
                return;
            }

            lock (bgm)
            {
                if (currentAction != 0)
                {
                    throw new dxQ(174, "Busy performing current action.");
                }
                Ma();
                currentAction = action;
            }

            try
            {
                switch (action)
                {
                    // Connects if needed, runs the exchange chosen by base.Q, then refreshes count
                    // and size with STAT. A base.Q outside 0 to 7 sends no authentication
                    // commands, so only STAT runs.
                    case 1:
                        if (!NC())
                        {
                            await ConnectServer();
                        }
                        switch (base.Q)
                        {
                            case 0:
                                // SingleLine strips CR and LF so that a user name or password
                                // cannot end the command line early.
                                await SendCommand("USER " + SingleLine(user));
                                await SendCommand("PASS " + SingleLine(password));
                                break;
                            case 1:
                                // The challenge is the reply text after its first space. Y builds
                                // the response from the challenge converted by dxa.so together
                                // with the user and password, and dxa.sy converts that response
                                // for sending.
                                await SendCommand("AUTH CRAM-MD5");
                                string challenge = dxa.sa(gyh, gyh.IndexOf(" ", StringComparison.Ordinal) + 1);
                                byte[] cramResponse = Y(dxa.so(challenge), user, password);
                                await SendCommand(dxa.sy(cramResponse));
                                break;
                            case 2:
                                await SendCommand("AUTH NTLM");
                                // This is a two-round exchange: the first R call gets an empty
                                // challenge, and the second gets the text after the first space of
                                // the server's reply.
                                await SendCommand(R("NTLM", user, password, Tc(), ""));
                                await SendCommand(R("NTLM", user, password, Tc(), dxa.sa(gyh, gyh.IndexOf(" ", StringComparison.Ordinal) + 1)));
                                break;
                            case 3:
                                // Fails with 10000 if the greeting carried no '<' timestamp.
                                await SendCommand("APOP " + SingleLine(user) + " " + ApopDigest());
                                break;
                            case 4:
                                // The credentials go out as an initial response on the same line
                                // as the AUTH command.
                                dVV plain = new dVV();
                                plain.R(1);
                                await SendCommand("AUTH PLAIN " + plain.ja(user, password, authorizationIdentity));
                                break;
                            case 5:
                                dVa digest = new dVa();
                                digest.R(1);
                                // The host name is set with the "pop/" prefix before the server
                                // challenge is read.
                                digest.b("pop/" + pf());
                                await SendCommand("AUTH DIGEST-MD5");
                                digest.t(dxa.sa(gyh, gyh.IndexOf(" ", StringComparison.Ordinal) + 1));
                                string digestResponse = digest.ja(user, password, authorizationIdentity);
                                // CR and LF are removed so the response goes out as one line. A
                                // further "+ " reply is answered with an empty line to finish the
                                // exchange.
                                await SendCommand(digestResponse.Replace("\r\n", ""));
                                if (gyh.StartsWith("+ ", StringComparison.Ordinal))
                                {
                                    await SendCommand("");
                                }
                                break;
                            case 6:
                                string servicePrincipal = NN();
                                // When NN gives null or an empty string, the principal defaults to
                                // "POP3/" followed by the host.
                                if (servicePrincipal == null || servicePrincipal.Length == 0) servicePrincipal = "POP3/" + Tc();
                                await SendCommand("AUTH GSSAPI");
                                await SendCommand(R("Kerberos", user, password, servicePrincipal, ""));
                                // The server's token is taken from after the first space of the
                                // reply and answered through V with the user name.
                                await SendCommand(V(dxa.sa(gyh, gyh.IndexOf(" ", StringComparison.Ordinal) + 1), user));
                                break;
                            case 7:
                                dVu oauth = new dVu();
                                oauth.R(1);
                                string oauthCommand = "AUTH XOAUTH2";
                                string oauthToken = oauth.ja(user, password, authorizationIdentity);
                                // When "AUTH XOAUTH2", a separator and the token would exceed 255
                                // characters, the command is sent alone and the token follows only
                                // after a "+ " reply. For example, a 250-character token gives 12
                                // + 250 + 2 = 264, so two lines are sent.
                                if (oauthCommand.Length + oauthToken.Length + 2 > 255)
                                {
                                    await SendCommand(oauthCommand);
                                    if (gyh.StartsWith("+ ", StringComparison.Ordinal))
                                    {
                                        await SendCommand(oauthToken);
                                    }
                                }
                                else
                                {
                                    await SendCommand(oauthCommand + " " + oauthToken);
                                }
                                // A "+ " reply after the token carries the server's error. Its
                                // text after "+ " is trimmed and converted by h and then sD. An
                                // empty line ends the exchange, any failure of that line is
                                // ignored, and error 171 is thrown with the detail.
                                if (gyh.StartsWith("+ ", StringComparison.Ordinal))
                                {
                                    string oauthError = dxa.sa(gyh, 2);
                                    oauthError = oauthError.Trim();
                                    oauthError = dxa.sD(dxa.h(oauthError));
                                    try
                                    {
                                        await SendCommand("");
                                    }
                                    catch (dxQ)
                                    {
                                    }
                                    throw new dxQ(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + oauthError + ".");
                                }
                                break;
                        }
                        // Runs after every exchange so statCount and statSize match the mailbox
                        // just opened.
                        await Stat();
                        break;
                    case 2:
                        // Does nothing when not connected. When connected, Mv(false) in the
                        // finally block disconnects even if QUIT fails.
                        if (NC())
                        {
                            try
                            {
                                lock (bgm)
                                {
                                    jE(2, "Forcing disconnection from POP server.");
                                }
                                await SendCommand("QUIT");
                            }
                            finally
                            {
                                await Mv(false);
                            }
                        }
                        break;
                    case 3:
                        // Recipients are cleared outside the lock, while the message reset and the
                        // choice of command happen inside it. For message 3 with maxLines 10, the
                        // command is "TOP 3 10"; with maxLines 0 it is "RETR 3".
                        recipients.Clear();
                        string retrieveCommand;
                        lock (bgm)
                        {
                            ResetMessage();
                            if (maxLines == -1)
                            {
                                retrieveCommand = "TOP " + messageNumber.ToString() + " 0";
                            }
                            else if (maxLines == 0)
                            {
                                retrieveCommand = "RETR " + messageNumber.ToString();
                            }
                            else
                            {
                                retrieveCommand = "TOP " + messageNumber.ToString() + " " + maxLines.ToString();
                            }
                        }
                        await SendCommand(retrieveCommand);
                        // Set only after a "+" reply, so the header lines that follow are routed
                        // to the header parse.
                        receiveState = 1;
                        bytesTransferred = 0;
                        // When headers are part of the output, the R(0L) call for a non-empty
                        // base.W and the start-transfer event happen here; otherwise EndHeaders
                        // does them. Errors are reported through T and G without stopping the
                        // retrieval.
                        if (includeHeaders)
                        {
                            if (base.W.Length != 0)
                            {
                                try
                                {
                                    R(0L);
                                }
                                catch (dxQ ex)
                                {
                                    T(ex);
                                    G(ex);
                                }
                            }
                            NZ(1);
                        }
                        await ReceiveResponse();
                        // Runs after the whole message is received, so the header fields reflect
                        // every stored header.
                        ParseHeaders();
                        break;
                    case 4:
                        // Refreshes the stat values after deleting, so EU and Ej reflect the new
                        // state.
                        await SendCommand("DELE " + messageNumber.ToString());
                        await Stat();
                        break;
                    case 5:
                        await SendCommand("RSET");
                        break;
                    case 6:
                        if (customCommand.Length > 0)
                        {
                            await SendCommand(customCommand);
                        }
                        break;
                    case 7:
                        // State 3 sends each LIST entry line in E to P.
                        await SendCommand("LIST");
                        receiveState = 3;
                        await ReceiveResponse();
                        break;
                    case 8:
                        await SendCommand("UIDL");
                        // State 4 sends each UIDL entry line in E to J.
                        receiveState = 4;
                        await ReceiveResponse();
                        break;
                    case 9:
                        await Stat();
                        break;
                    case 10:
                        // The reply is parsed by EN.
                        await SendCommand("LIST " + messageNumber.ToString());
                        break;
                    case 11:
                        // The reply is parsed by pZ.
                        await SendCommand("UIDL " + messageNumber.ToString());
                        break;
                }
            }
            finally
            {
                // When bgi is set and its b() returns 201, b(false, true) is called with its
                // errors ignored, and then l() runs. The inner finally block always returns the
                // session to idle and calls J, even if this cleanup throws.
                try
                {
                    if (bgi != null)
                    {
                        if (bgi.b() == 201)
                        {
                            try
                            {
                                await b(false, true);
                            }
                            catch (dxQ)
                            {
                            }
                        }
                        l();
                    }
                }
                finally
                {
                    currentAction = 0;
                    ((Nr)this).J();
                }
            }
        }

        /// <summary>
        /// Null becomes "" and CR and LF are removed, so the value stays on one command line.
        /// </summary>
        private static string SingleLine(string value)
        {
            return value == null ? "" : value.Replace("\r", "").Replace("\n", "");
        }

        internal override void Ny()
        {
            base.U = 3;
        }

        /// <summary>
        /// Clears the stat values and the APOP timestamp, connects, and resets the message cache to
        /// message 1. SSL mode 0 on port 110, or mode 2, reads the greeting in plain text, sends
        /// STLS and then calls ph. Mode 0 on any other port (for example 995), or mode 1, calls ph
        /// before the greeting. Other modes call neither.
        /// </summary>
        private async Task ConnectServer()
        {
            statCount = 0;
            statSize = 0;
            apopTimestamp = null;
            jE(2, "Connecting to mail server.");
            await BK();
            Cb(1);
            bool greetingRead = false;
            int sslStartMode = po();
            if ((sslStartMode == 0 && TM() == 110) || sslStartMode == 2)
            {
                await ReadGreeting();
                greetingRead = true;
                await SendCommand("STLS");
                await ph();
            }
            else if (sslStartMode == 0 || sslStartMode == 1)
            {
                await ph();
            }
            if (!greetingRead)
            {
                await ReadGreeting();
            }
        }

        /// <summary>
        /// Reads the greeting as a reply. For "+OK ready &lt;1.2@host&gt;" the timestamp becomes
        /// "&lt;1.2@host&gt;". Without a '&lt;', apopTimestamp stays as ConnectServer left it.
        /// </summary>
        private async Task ReadGreeting()
        {
            await SendCommand(null);
            int timestampStart = gyh.IndexOf("<", StringComparison.Ordinal);
            if (timestampStart > -1)
            {
                apopTimestamp = dxa.sa(gyh, timestampStart);
            }
        }

        /// <summary>
        /// Throws 10000 when the greeting had no timestamp. Otherwise the timestamp followed by the
        /// password is passed through dxa.b(6) and then dxa.b(8).
        /// </summary>
        private string ApopDigest()
        {
            if (apopTimestamp == null)
            {
                throw new dxQ(10000, "APOP timestamp not found.");
            }
            return dxa.b(8, dxa.b(6, apopTimestamp + password));
        }

        public bool pr()
        {
            return autoDecodeHeaders;
        }

        public void k(bool value)
        {
            autoDecodeHeaders = value;
        }


        /// <summary>
        /// Returns the live list filled from To and Cc header lines during retrieval and cleared at
        /// the start of each retrieve.
        /// </summary>
        public dSJ pa()
        {
            return recipients;
        }
        #endregion

        #region Connection
        public string pf()
        {
            return Tc();
        }

        public void P(string host)
        {
            Mx(host);
        }

        public int pI()
        {
            return TM();
        }

        public void t(int port)
        {
            EB(port);
        }

        public string pK()
        {
            return user;
        }

        /// <summary>
        /// A null user is stored as "".
        /// </summary>
        public void u(string value)
        {
            user = (value ?? "");
        }

        public string pL()
        {
            return password;
        }

        /// <summary>
        /// A null password is stored as "".
        /// </summary>
        public void Y(string value)
        {
            password = (value ?? "");
        }

        /// <summary>
        /// Returns "" when not connected. The UID is cached until Cb changes the message. For "+OK
        /// 1 abc", the space search from index 4 finds 5 and gives "abc". Failures are reported
        /// through G and return "", leaving the cache null so the next call asks again.
        /// </summary>
        public async Task<string> pZ()
        {
            if (!NC())
            {
                return "";
            }

            if (messageUid == null)
            {
                try
                {
                    await DoAction(11);
                    messageUid = dxa.sa(gyh, gyh.IndexOf(' ', 4) + 1);
                }
                catch (Exception ex)
                {
                    G(new dxQ(ex));
                    return "";
                }
            }
            return messageUid;
        }

        public int EU()
        {
            return statCount;
        }

        /// <summary>
        /// A failure of STAT is reported through G rather than thrown, and the last cached size is
        /// returned.
        /// </summary>
        public async Task<long> Ej()
        {
            try
            {
                await DoAction(9);
            }
            catch (Exception ex)
            {
                G(new dxQ(ex));
            }

            return statSize;
        }

        public int EM()
        {
            return messageNumber;
        }

        /// <summary>
        /// Values below 1 become 1, so Cb(0) selects message 1. Clearing the size and UID makes the
        /// next EN or pZ query the server again.
        /// </summary>
        public void Cb(int number)
        {
            lock (bgm)
            {
                messageNumber = (((number < 1)) ? 1 : number);
                headers.Clear();
                messageText = null;
                messageSize = 0;
                messageUid = null;
            }
        }

        /// <summary>
        /// Returns 0 when not connected. For "+OK 2 1200" the result is 1200. A cached 0 counts as
        /// unknown, so a message of size 0 is queried on every call, and errors are reported
        /// through G.
        /// </summary>
        public async Task<int> EN()
        {
            if (!NC())
            {
                return 0;
            }
            if (messageSize == 0)
            {
                try
                {
                    await DoAction(10);
                    messageSize = int.Parse(dxa.sa(gyh, gyh.IndexOf(' ', 4) + 1));
                }
                catch (Exception ex)
                {
                    G(new dxQ(ex));
                }
            }
            return messageSize;
        }

        public int Ey()
        {
            return maxLines;
        }

        public void CC(int value)
        {
            // Negative values become 0, so callers can only pick RETR or TOP with a positive
            // count; -1 comes only from pQ.
            maxLines = (((value > 0)) ? value : 0);
        }

        public bool EB()
        {
            return includeHeaders;
        }

        public void CJ(bool value)
        {
            includeHeaders = value;
        }
        #endregion

        #region Message
        /// <summary>
        /// Same as w: null becomes "", and an empty command sends nothing.
        /// </summary>
        public async Task Cw(string command)
        {
            customCommand = (command ?? "");
            await DoAction(6);
        }

        public dSJ Ep()
        {
            // The lock covers only reading the reference; the caller gets the live list that later
            // retrievals clear and refill.
            lock (bgm)
            {
                return headers;
            }
        }

        /// <summary>
        /// Returns "" before any retrieval or after Cb. When messageText.DB throws a dxQ, Dy is
        /// returned instead.
        /// </summary>
        public string EE()
        {
            lock (bgm)
            {
                if (messageText == null)
                {
                    return "";
                }
                try
                {
                    return messageText.DB();
                }
                catch (dxQ)
                {
                    return messageText.Dy();
                }
            }
        }

        /// <summary>
        /// Rebuilds a header block without locking. A header named Subject with value Hi gives
        /// "Subject: Hi\r\n", and a header with an empty name gives " value\r\n".
        /// </summary>
        public string EQ()
        {
            string text = "";
            for (int i = 0; i < headers.Count; i++)
            {
                if (((SH)headers[i]).BW().Length > 0) text = text + ((SH)headers[i]).BW() + ":";
                text = text + " " + ((SH)headers[i]).BS() + "\r\n";
            }
            return text;
        }

        public byte[] ED()
        {
            // Returns Md.bfx when no message text exists.
            return messageText == null ? Md.bfx : messageText.Dj();
        }
        #endregion

        #region Headers

        public string EC()
        {
            return subjectHeader;
        }

        public string ET()
        {
            return fromHeader;
        }

        public string EW()
        {
            return dateHeader;
        }

        public string ES()
        {
            return ccHeader;
        }

        public string EO()
        {
            return replyToHeader;
        }

        public string Ex()
        {
            return toHeader;
        }

        /// <summary>
        /// Forwards the connection status to the owner; the extra argument is not passed on.
        /// </summary>
        public override void W(string host, int statusCode, string description, string extra)
        {
            if (owner != null)
            {
                owner.FireConnectionStatus(host, statusCode, description);
            }
        }

        /// <summary>
        /// Code 0 logs "Connected."; any other code reports error 172 through G.
        /// </summary>
        public override async Task G(int code, string description)
        {
            if (code == 0)
            {
                jE(2, "Connected.");
            }
            else
            {
                G(new dxQ(172, "Error communicating with server."));
            }
        }

        /// <summary>
        /// Code 0 logs "Disconnected."; any other code reports error 172 through G.
        /// </summary>
        public override async Task a(int code, string description)
        {
            if (code == 0)
            {
                jE(2, "Disconnected.");
            }
            else
            {
                G(new dxQ(172, "Error communicating with server."));
            }
        }
        #endregion

        #endregion

        #region Receiving

        /// <summary>
        /// When headers are not part of the output, the R(0L) call and the start-transfer event
        /// happen here, so the transfer starts at the body. lineStart is set so the first body line
        /// is checked for a leading dot, and continuation tracking is reset.
        /// </summary>
        private void EndHeaders()
        {
            if (!includeHeaders)
            {
                if (base.W.Length != 0)
                {
                    try
                    {
                        R(0L);
                    }
                    catch (dxQ ex)
                    {
                        T(ex);
                        G(ex);
                    }
                }
            }

            lineStart = true;
            receiveState = 2;
            NZ(1);
            lastHeaderIndex = -1;
            lastHeaderRawValue = "";
        }

        override public async Task E(byte[] line, bool endOfLine)
        {
            // A lone "." while still in headers means the message has no body, as with "TOP n 0".
            // EndHeaders moves to state 2 first, so the body case sees the dot at line start and
            // ends the message.
            if (receiveState == 1 & endOfLine && line.Length == 1 && line[0] == 46)
            {
                EndHeaders();
            }
            switch (receiveState)
            {
                case 0:
                    await base.E(line, endOfLine);
                    break;
                case 1:
                    // Header lines also go to q and to messageText only when headers are part of
                    // the output.
                    if (includeHeaders)
                    {
                        try
                        {
                            await q(line, (endOfLine ? Md.bga : Md.bfx));
                        }
                        catch (dxQ ex)
                        {
                            T(ex);
                            G(ex);
                        }
                        if (messageText != null && populateMessageText)
                        {
                            messageText.n(line).e((endOfLine ? Md.bga : Md.bfx));
                        }
                    }
                    if (endOfLine)
                    {
                        // A blank line ends the headers. gyl[1].Q is reduced by the kj() length
                        // only when it is at least that large, so it never goes negative.
                        if (line.Length == 0)
                        {
                            if (!(gyl[1].Q < kj().Length)) gyl[1].Q -= kj().Length;
                            EndHeaders();
                        }
                        else
                        {
                            // Each header line reduces gyl[1].Q by its length plus the kj()
                            // length, with the same guard against going below zero.
                            if (!(gyl[1].Q < line.Length + kj().Length)) gyl[1].Q -= line.Length + kj().Length;
                            string headerLine = dxa.sD(line);
                            // deV splits the line into name and value; a continuation line gives
                            // an empty name.
                            string name = deV.V(headerLine);
                            string value = deV.s(headerLine);
                            string rawValue = value;
                            // Only the value stored and reported is decoded; jW still gets the raw
                            // value for its encoded-word check.
                            if (autoDecodeHeaders)
                            {
                                value = bgh.n(value);
                            }
                            jW(name, value, rawValue);
                            // To values are added to recipients with kind 0 and Cc values with
                            // kind 1. A continuation line counts under the last header kept in the
                            // list.
                            if (name.Length > 0)
                            {
                                if (dxa.sF(name, "TO"))
                                {
                                    daM.g(recipients, value, 0);
                                }
                                else
                                    if (dxa.sF(name, "CC"))
                                {
                                    daM.g(recipients, value, 1);
                                }
                            }
                            else
                                if (value.Length > 0 && lastHeaderIndex > -1)
                            {
                                try
                                {
                                    SH lastHeader = (SH)headers[lastHeaderIndex];
                                    if (dxa.sF("TO", lastHeader.BW()))
                                    {
                                        daM.g(recipients, value, 0);
                                    }
                                    else
                                        if (dxa.sF("CC", lastHeader.BW()))
                                    {
                                        daM.g(recipients, value, 1);
                                    }
                                }
                                catch (dxQ ex)
                                {
                                    T(ex);
                                    G(ex);
                                }
                            }
                            // lastHeaderName changes only on named lines, so a continuation of
                            // Content-Type is also passed to bgh.b, and messageText takes bgh.m as
                            // its charset.
                            if (name.Length > 0) lastHeaderName = name;
                            if (dxa.sF(lastHeaderName, "Content-Type"))
                            {
                                bgh.b(value);
                                if (messageText != null)
                                {
                                    messageText.g(bgh.m());
                                }
                            }
                        }
                    }
                    break;
                case 2:
                    // A line starting with "." at line start loses that dot, so "..abc" becomes
                    // ".abc". A lone "." calls R, raises the end-transfer event and sets
                    // receiveState 0, which stops ReceiveResponse. With
                    // allowTerminationOctetInBody set and cgx.ei() false, the lone "." stays in
                    // the body.
                    int length = line.Length;
                    if (lineStart && length > 0 && line[0] == 46)
                    {
                        length--;
                        if (length == 0 && (!allowTerminationOctetInBody || !cgx.ei()))
                        {
                            R();
                            yU(1);
                            receiveState = 0;
                            break;
                        }
                        if (!allowTerminationOctetInBody || length > 0)
                        {
                            byte[] original = line;
                            line = new byte[length];
                            Array.Copy(original, 1, line, 0, length);
                        }
                    }
                    // A chunk that does not end a line makes the next chunk a continuation, so
                    // that chunk is not checked for a leading dot.
                    lineStart = endOfLine;
                    bytesTransferred = bytesTransferred + length;
                    if (endOfLine)
                    {
                        bytesTransferred = bytesTransferred + 2;
                    }
                    try
                    {
                        await q(line, (endOfLine ? Md.bga : Md.bfx));
                    }
                    catch (dxQ ex)
                    {
                        T(ex);
                        G(ex);
                    }
                    if (messageText != null && populateMessageText)
                    {
                        messageText.n(line).e((endOfLine ? Md.bga : Md.bfx));
                    }
                    // When bgh has a charset, the transfer event gets the line converted through
                    // bgh.c and dxa.so, while q and messageText keep the raw bytes.
                    if (bgh.m().Length > 0)
                    {
                        line = dxa.so(bgh.c(line));
                    }
                    s(1, bytesTransferred, line, endOfLine);
                    break;
                case 3:
                    {
                        // An entry such as "1 1200" gives P(1, 1200). Any line that does not
                        // parse, including the closing ".", sets receiveState 0 and ends the
                        // listing.
                        string listLine = bgh.c(line);
                        int space = listLine.IndexOf(' ');
                        try
                        {
                            int number = int.Parse(dxa.t(listLine, 0, space));
                            int size = int.Parse(dxa.sa(listLine, space + 1));
                            P(number, size);
                        }
                        catch (Exception)
                        {
                            receiveState = 0;
                        }
                        break;
                    }
                case 4:
                    {
                        // An entry such as "1 abc" gives J(1, "abc"). Any line that does not
                        // parse, including the closing ".", sets receiveState 0.
                        string uidLine = bgh.c(line);
                        int space = uidLine.IndexOf(' ');
                        try
                        {
                            int number = int.Parse(dxa.t(uidLine, 0, space));
                            string uid = dxa.sa(uidLine, space + 1);
                            J(number, uid);
                        }
                        catch (Exception)
                        {
                            receiveState = 0;
                        }
                        break;
                    }
            }
        }
        override public void NZ(int direction)
        {
            if (owner != null)
            {
                owner.FireStartTransfer(direction);
            }
        }

        /// <summary>
        /// The progress value comes from gyl[direction].J with the running byte count.
        /// </summary>
        public void s(int direction, long bytes, byte[] data, bool endOfLine)
        {
            if (owner != null)
            {
                owner.FireTransfer(direction, bytes, gyl[direction].J(bytes), data, endOfLine);
            }
        }

        override public async Task G(int direction, long bytes, byte[] data)
        {
            if (owner != null)
            {
                owner.FireTransfer(direction, bytes, gyl[direction].J(bytes), data, false);
            }
        }

        override public void yU(int direction)
        {
            if (owner != null)
            {
                owner.FireEndTransfer(direction);
            }
        }

        public override void FireError(int code, string description)
        {
            if (owner != null)
            {
                owner.FireError(code, description);
            }
        }

        /// <summary>
        /// LIST entries reuse the MessageList event with an empty UID.
        /// </summary>
        public void P(int number, int size)
        {
            if (owner != null)
            {
                owner.FireMessageList(number, "", size);
            }
        }

        /// <summary>
        /// UIDL entries reuse the MessageList event with size 0.
        /// </summary>
        public void J(int number, string uid)
        {
            if (owner != null)
            {
                owner.FireMessageList(number, uid, 0);
            }
        }

        override public void jE(int direction, string text)
        {
            if (owner != null)
            {
                owner.FirePITrail(direction, text);
            }
        }

        /// <summary>
        /// Stores a header or a continuation, records the raw value for the next call's check, and
        /// raises the Header event for every line, including dropped headers and continuations.
        /// </summary>
        public void jW(string name, string value, string rawValue)
        {
            // A continuation is appended only to a header that was kept under maxHeaders; -1
            // means no limit. With maxHeaders 3 and 3 headers stored, new headers are dropped but
            // continuations of the third still append.
            if (name.Length == 0 && lastHeaderIndex > -1)
            {
                // When auto decoding is on and the previous raw value ended an encoded word with
                // "?=" and this one starts with "=?", the decoded text is joined with no separator
                // through BN. Otherwise the value is added through By.
                SH header = (SH)dSH.X(headers);
                rawValue = rawValue.Trim();
                if (autoDecodeHeaders && lastHeaderRawValue.EndsWith("?=", StringComparison.Ordinal) && rawValue.StartsWith("=?", StringComparison.Ordinal))
                {
                    header.BN(header.BS() + value);
                }
                else
                {
                    header.By(value);
                }
            }
            else
                if (name.Length > 0 && (maxHeaders == -1 || headers.Count < maxHeaders))
            {
                headers.Add(new SH(name, value));
                lastHeaderIndex = headers.Count - 1;
            }
            else if (name.Length > 0)
            {
                // A dropped header sets the index to -1, so its continuation lines are not
                // attached to the header stored before it.
                lastHeaderIndex = -1;
            }
            lastHeaderRawValue = rawValue;
            if (owner != null)
            {
                owner.FireHeader(name, value);
            }
        }

        /// <summary>
        /// Byte forms of the "+" reply prefix and of the STLS command line, built with dxa.se.
        /// </summary>
        protected internal static byte[] Q = dxa.se("+");
        protected internal static byte[] iso = dxa.se("STLS" + "\r\n");

        #endregion
    }
}
