/*
 * Wraps a TElPOP3Client so a caller can connect to a POP3 server, log in, list, download and
 * delete messages, and keep a readable session log. AXY holds one message's server number, size
 * and UID, and AXk is the list of those entries. AXG owns the client for the life of a connection:
 * F(address, port) builds and configures it in y, opens it, authenticates in P, and tears
 * everything down through Bf if any step throws. O fills the message list, and QX, H, m, QY and Qw
 * turn a list position into a server message number through that list. Calls that need a
 * connection first pass the b() guard, and h turns client traffic into log lines and events,
 * hiding credentials while authentication runs.
 */
namespace sbx240k
{
    using System;
    using System.IO;
    using SBPOP3Client;
    using SBStringList;

    /// <summary>
    /// One message entry as reported by the server listing: its server-side message number, its
    /// size in bytes, and its UID when one was requested.
    /// </summary>
    public class AXY : fh
    {
        protected internal int index;
        protected internal long size;
        protected internal string uid;
        /// <summary>
        /// Puts all three fields back to their starting state; the constructor and Ad with a null
        /// source both rely on it.
        /// </summary>
        protected internal void b()
        {
            index = 0;
            size = 0;
            uid = fo.P();
        }
        /// <summary>
        /// Copies another entry field by field after the base copy; a null source resets this entry
        /// instead of copying, and a source that is not an AXY is first passed to fo.x().
        /// </summary>
        public override void Ad(fh source)
        {
            if (source == null) {
                b();
                return;
            }
            if (!(source is AXY))
                fo.x();
            base.Ad(source);
            index = (source as AXY).index;
            size = (source as AXY).size;
            uid = (source as AXY).uid;
        }
        /// <summary>
        /// Creates a new, reset entry of this same type.
        /// </summary>
        public override fh BU()
        {
            return new AXY();
        }
        public AXY()
        {
            b();
        }
        public override void BV()
        {
            base.BV();
        }
        public int K()
        {
            return index;
        }
        public long a()
        {
            return size;
        }
        public string L()
        {
            return uid;
        }
        /// <summary>
        /// Returns the stored index; AXG uses this value as the server message number for retrieve
        /// and delete commands.
        /// </summary>
        public int F()
        {
            return K();
        }
        public void b(int value)
        {
            index = value;
        }
        public void K(long value)
        {
            size = value;
        }
        public void a(string value)
        {
            uid = value;
        }
    }
    /// <summary>
    /// List of AXY entries in server listing order, so a list position is how callers refer to a
    /// message.
    /// </summary>
    public class AXk : fM, System.Collections.IList
    {
        /// <summary>
        /// The as-cast yields null rather than throwing when the element at this position is not an
        /// AXY.
        /// </summary>
        protected internal AXY m(int position)
        {
            return (Bh(position) as AXY);
        }
        public override fM Bd()
        {
            return new AXk();
        }
        /// <summary>
        /// Element factory for this list, producing reset AXY entries.
        /// </summary>
        public override fh BC()
        {
            return new AXY();
        }
        public AXk()
        {
        }
        public override void BV()
        {
            base.BV();
        }
    }
    public class AXG : AAd
    {
        /// <summary>
        /// Descriptor for AXG; its single shared instance A is what AXG.BM() returns, and S creates
        /// a new AXG for a given owner and context.
        /// </summary>
        public class wf : AAd.wQ
        {
            internal static readonly wf A;
            public override Type Bo()
            {
                return typeof(AXG);
            }
            public wf()
            {
            }
            static wf()
            {
                A = new wf();
            }
            public override object S(object owner, object context)
            {
                return new AXG(owner, context);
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
        /// Event sink; it is set only when the owner is an AXn, and while it stays null no events
        /// are fired.
        /// </summary>
        protected AXn events;
        protected string oauthToken;
        protected ABr message;
        protected AXk messages;
        /// <summary>
        /// Text of the last command sent (masked during authentication); it is passed along with
        /// every reply event.
        /// </summary>
        protected string lastCommand;
        /// <summary>
        /// Byte count of the message body currently being received; -1 means no RETR body is being
        /// counted.
        /// </summary>
        protected long messageDataSize;
        /// <summary>
        /// False right after a command is sent, so the first line received next is treated as the
        /// status reply and any later lines as reply data.
        /// </summary>
        protected bool replyReceived;
        protected string password;
        protected AXX serverInfo;
        protected string sessionLog;
        protected string username;
        /// <summary>
        /// True only while P runs; h masks sent credentials while it is set.
        /// </summary>
        protected bool authenticating;
        /// <summary>
        /// Comma-separated methods in the client's order of preference, already normalized by QA.
        /// </summary>
        protected string authMethods;
        protected int maxLineLength;
        protected bool requestUIDs;
        /// <summary>
        /// 0 = no line log, 1 = default with credentials masked, 2 = full log with credentials
        /// shown.
        /// </summary>
        protected int sessionLogDetails;
        protected string tempPath;
        protected TElPOP3Client client;
        protected TElStringList logLines;
        /// <summary>
        /// Disconnects quietly, then restores every setting to its default; an exception from the
        /// disconnect is ignored so the reset always completes.
        /// </summary>
        private void ResetState()
        {
            try {
                L();
            } catch (System.Exception) {
            }
            if (message != null) {
                object tmp = message;
                fo.v(ref tmp);
                message = (ABr)tmp;
            }
            lastCommand = fo.P();
            messageDataSize = -1;
            replyReceived = false;
            password = fo.P();
            username = fo.P();
            authenticating = false;
            // Listing order matters: ChooseMethod takes the first entry here that the server also
            // supports, so stronger methods come first.
            authMethods = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,APOP,PLAIN,USER";
            maxLineLength = 10000;
            requestUIDs = false;
            sessionLogDetails = 1;
            tempPath = fo.P();
        }
        /// <summary>
        /// Runs once the connection is open, before serverInfo is filled; when eqw.A equals 3 the
        /// web tunnel response headers and body from the client are passed to eqw first.
        /// </summary>
        protected void N()
        {
            if (eqw.A == 3) {
                eqw.O(client.WebTunnelResponseHeaders.Text);
                eqw.HH(client.WebTunnelResponseBody);
            }
            zV.Ah(client, ere);
        }
        /// <summary>
        /// Logs in, retrying as long as an AuthFailed handler asks for it. Each pass rereads
        /// authMethods, picks the first method both sides support, enables only that one method on
        /// the client, and calls Login. Example: token set, authMethods "PLAIN,USER", server offers
        /// "XOAUTH2,PLAIN,USER": XOAUTH2 is placed in front, chosen, and the token is sent as the
        /// password.
        /// </summary>
        protected void P()
        {
            string supported = K();
            // K() yields only the methods the server lists that this library can also run, so an
            // empty result means there is nothing to try.
            if (fo.H(supported))
                fo.m(108555, "No authentication methods supported by both the client and the server");
            string[] serverMethods = SBStrUtils.__Global.StringSplit(supported, ',', true);
            string[] clientMethods;
            // The token is preferred only when one is set and the server lists XOAUTH2.
            bool preferToken = !fo.H(oauthToken) && IsSupported("XOAUTH2", serverMethods);
            string initialMethods = authMethods;
            if (events != null)
                events.FireAuthStart(supported);
            authenticating = true;
            try {
                while (true) {
                    clientMethods = SBStrUtils.__Global.StringSplit(authMethods, ',', true);
                    // XOAUTH2 is added in front only while authMethods still equals its starting
                    // value, so once a handler changes the list, that list is used as it stands.
                    if (preferToken && SBStrUtils.__Global.StringEquals(authMethods, initialMethods) && !ListContains("XOAUTH2", clientMethods))
                        clientMethods = SBStrUtils.__Global.StringSplit("XOAUTH2," + authMethods, ',', true);
                    string method = ChooseMethod(clientMethods, serverMethods);
                    client.Username = username;
                    // Every attempt first clears the password and turns off the USER (1), APOP (2)
                    // and SASL (4) types, so nothing from an earlier attempt stays enabled.
                    client.Password = fo.P();
                    client.set_Authorization(1, false);
                    client.set_AuthorizationPriorities(1, 0);
                    client.set_Authorization(2, false);
                    client.set_AuthorizationPriorities(2, 0);
                    client.set_Authorization(4, false);
                    client.set_AuthorizationPriorities(4, 0);
                    client.ClearSASLMechanisms();
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "USER")) {
                        client.set_Authorization(1, true);
                        client.set_AuthorizationPriorities(1, 10);
                        client.Password = password;
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "APOP")) {
                        client.set_Authorization(2, true);
                        client.set_AuthorizationPriorities(2, 10);
                        client.Password = password;
                    }
                    else {
                        client.set_Authorization(4, true);
                        client.set_AuthorizationPriorities(4, 10);
                        client[method] = true;
                        client.set_SASLMechanismPriorities(method, 10);
                        if (fo.e(method, "XOAUTH2"))
                            client.Password = oauthToken;
                        else
                            client.Password = password;
                    }
                    try {
                        m(0, "POP3Client.BeforeLogin.Client", client);
                        client.Login();
                        serverInfo.b(client);
                        if (events != null)
                            events.FireAuthSucceeded(method);
                        return;
                    }
                    catch (SBBaseClasses.ESecureBlackboxError error) {
                        if (events == null)
                            IM.Qp(error);
                        // The retry flag starts false; an AuthFailed handler must set it for the
                        // loop to make another attempt.
                        bool[] retry = fo.HA(false);
                        int code;
                        // The supplementary error code is reported when it is present, as it is
                        // the more specific of the two.
                        if (error.SupplErrorCode != 0)
                            code = error.SupplErrorCode;
                        else
                            code = error.ErrorCode;
                        events.FireAuthFailed(method, code, error.Message, client.LastReply, retry);
                        if (!fo.HH(retry))
                            IM.Qp(error);
                    }
                    catch (System.Exception ex) {
                        IM.Qp(ex);
                    }
                }
            }
            finally {
                // Cleared in finally so that h stops masking whether the login succeeded, failed
                // or was abandoned.
                authenticating = false;
            }
        }
        /// <summary>
        /// Builds a new client for one connection: drops the previous message, clears server info
        /// and the list, and resets the log. Log, error and progress handlers are attached before
        /// any traffic can occur.
        /// </summary>
        protected void y(string address, int port)
        {
            object tmp = message;
            fo.v(ref tmp);
            message = (ABr)tmp;
            serverInfo.XX();
            messages.Clear();
            sessionLog = fo.P();
            // Detail level 0 releases the line buffer; h then writes no log lines and only fires
            // events.
            if (sessionLogDetails == 0) {
                tmp = logLines;
                fo.v(ref tmp);
                logLines = (TElStringList)tmp;
            }
            else if (logLines == null)
                logLines = new TElStringList();
            else
                logLines.Clear();
            client = new TElPOP3Client();
            v((SBSimpleSSL.TElCustomSimpleSSLClient)client);
            client.OnError += g;
            client.OnLog += h;
            client.OnProgress += i;
            client.Address = address;
            client.AutoCAPA = TSBPOP3AutoCAPAMode.capaBoth;
            client.MaxLineLength = maxLineLength;
            client.Port = port;
            N((SBSimpleSSL.TElCustomSimpleSSLClient)client);
            // TLS choice by eqy.B: 0 uses implicit TLS only on port 995 and plain text on any
            // other port, 1 is always plain, 2 is explicit TLS, and 3 is always implicit TLS.
            switch (eqy.B) {
            case 0:
                if (port == 995) {
                    client.UseSSL = true;
                    client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
                }
                else
                    client.UseSSL = false;
                break;
            case 1:
                client.UseSSL = false;
                break;
            case 2:
                client.UseSSL = true;
                client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
                break;
            case 3:
                client.UseSSL = true;
                client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
                break;
            }
            base.L();
        }
        /// <summary>
        /// Guard used by every operation that needs a connection; it reports error 1048579 when no
        /// client exists.
        /// </summary>
        protected void b()
        {
            if (client == null)
                fo.m(1048579, "The client is not connected");
        }
        /// <summary>
        /// Lists the methods that are both advertised by the server and runnable here, in this
        /// order: SASL mechanisms in server order, then APOP, then USER. Each SASL client is
        /// created only to test support and is released at once. Example: server lists SCRAM-SHA-1
        /// and an unknown mechanism, plus APOP and USER; if no SASL client can be created for the
        /// unknown one, the result is "SCRAM-SHA-1,APOP,USER".
        /// </summary>
        protected string K()
        {
            string result = fo.P();
            string[] mechanisms = client.ExtSASLMechanisms;
            int count = mechanisms != null ? mechanisms.Length : 0;
            for (int index = 0; index < count; index++) {
                SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(mechanisms[index]);
                if (sasl != null) {
                    object tmp = sasl;
                    fo.v(ref tmp);
                    if (fo.H(result))
                        result = mechanisms[index];
                    else
                        result = result + "," + mechanisms[index];
                }
            }
            if (client.ExtAPOPSupported)
                if (fo.H(result))
                    result = "APOP";
                else
                    result += ",APOP";
            if (client.ExtUSERSupported)
                if (fo.H(result))
                    result = "USER";
                else
                    result += ",USER";
            return result;
        }
        /// <summary>
        /// Tears down the connection; it does nothing when there is no client. The finally block
        /// saves the log text into sessionLog before the line buffer is released, and then releases
        /// the client, so client being null afterwards marks the component as disconnected and F
        /// may be called again.
        /// </summary>
        protected void Bf(bool silent)
        {
            if (client == null)
                return;
            serverInfo.XX();
            messages.Clear();
            try {
                try {
                    erc.Clear();
                    client.Close(silent);
                }
                catch (System.Exception ex) {
                    IM.Qp(ex);
                }
            }
            finally {
                object tmp;
                if (logLines != null) {
                    sessionLog = logLines.Text;
                    tmp = logLines;
                    fo.v(ref tmp);
                    logLines = (TElStringList)tmp;
                }
                base.P();
                tmp = client;
                fo.v(ref tmp);
                client = (TElPOP3Client)tmp;
            }
        }
        /// <summary>
        /// The TLS and signing callbacks below forward to the matching event only when an event
        /// sink is attached.
        /// </summary>
        protected override void k(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (events != null) events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }
        protected override void U(string serverHost, string serverIP, bool[] accept)
        {
            if (events != null) events.FireTLSCertValidate(serverHost, serverIP, accept);
        }
        protected override void l(string host, string caNames)
        {
            if (events != null) events.FireTLSCertNeeded(host, caNames);
        }
        protected override void I(string host, string hint)
        {
            if (events != null) events.FireTLSPSK(host, hint);
        }
        protected override void f(string host, bool[] abort)
        {
            if (events != null) events.FireTLSHandshake(host, abort);
        }
        protected override void n(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (events != null) events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
        }
        protected override void AM(string host)
        {
            if (events != null) events.FireTLSShutdown(host);
        }
        protected override void z(string host, string status)
        {
            // Host and status are joined with ";" into a single notification parameter.
            if (events != null) events.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
        }
        /// <summary>
        /// Byte counter registered with ere in the constructor; it reports 0 while disconnected.
        /// </summary>
        protected long Bz(object sender)
        {
            if (client == null)
                return 0;
            else
                return client.TotalBytesSent;
        }
        protected long Qp(object sender)
        {
            if (client == null)
                return 0;
            else
                return client.TotalBytesReceived;
        }
        /// <summary>
        /// Passes the ref cancel flag through a one-element array so an event handler can set it,
        /// and copies the result back.
        /// </summary>
        protected void i(object sender, long total, long current, ref bool cancel)
        {
            if (events == null)
                return;
            bool[] cancelFlag = fo.HA(cancel);
            events.FireProgress(total, current, cancelFlag);
            cancel = fo.HH(cancelFlag);
        }
        /// <summary>
        /// The error event gets only the code with an empty description; the fatal and remote flags
        /// are not passed on.
        /// </summary>
        protected void g(object sender, int errorCode, bool fatal, bool remote)
        {
            if (events != null)
                events.FireError(errorCode, "");
        }
        /// <summary>
        /// Turns client traffic into "C: " and "S: " log lines and command events. Sent lines reset
        /// replyReceived; the first received line after a command is the reply; later lines are
        /// reply data.
        /// </summary>
        protected void h(object sender, TSBPOP3LogDirection direction, string line)
        {
            if (events == null && logLines == null)
                return;
            string text;
            if (direction == TSBPOP3LogDirection.ldSent) {
                replyReceived = false;
                // At detail levels 0 and 1 the arguments of commands that carry credentials are
                // replaced by "[hidden]" while authenticating.
                if (authenticating && sessionLogDetails != 2) {
                    text = fo.P();
                    if (SBStrUtils.__Global.StringStartsWith(line, "USER ", true))
                        text = "USER [hidden]";
                    else if (SBStrUtils.__Global.StringStartsWith(line, "PASS ", true))
                        text = "PASS [hidden]";
                    else if (SBStrUtils.__Global.StringStartsWith(line, "APOP ", true))
                        text = "APOP [hidden]";
                    else if (SBStrUtils.__Global.StringStartsWith(line, "AUTH ", true)) {
                        string[] parts = SBStrUtils.__Global.StringSplit(line, ' ', true);
                        int count = parts != null ? parts.Length : 0;
                        // "AUTH PLAIN" with no argument is logged as it is; "AUTH PLAIN <data>" is
                        // logged as "AUTH PLAIN [hidden]".
                        if (count == 2)
                            text = line;
                        else
                            text = parts[0] + " " + parts[1] + " " + "[hidden]";
                    }
                    if (!fo.H(text))
                        lastCommand = text;
                    else if (!fo.H(line))
                        text = "[hidden]";
                }
                else {
                    lastCommand = line;
                    text = line;
                    // A RETR command starts the byte count so its body can be logged as one
                    // summary line.
                    if (SBStrUtils.__Global.StringStartsWith(line, "RETR ", true))
                        messageDataSize = 0;
                }
                if (logLines != null)
                    logLines.Add("C: " + text);
                if (events != null)
                    events.FireCommand(text);
            }
            else if (!replyReceived) {
                replyReceived = true;
                if (logLines != null)
                    logLines.Add("S: " + line);
                if (events != null)
                    events.FireCommandReply(lastCommand, line);
            }
            else {
                // Body lines during a RETR are counted, not logged, each adding its length plus 2
                // for the CRLF; for example "abc" then an empty line gives 7, and the "."
                // terminator writes the total and stops the count. Events still receive every
                // line.
                if (logLines != null) {
                    if (messageDataSize < 0)
                        logLines.Add("S: " + line);
                    else if (line == ".") {
                        text = "S: [message data " + fo.Hv(messageDataSize) + " bytes]";
                        logLines.Add(text);
                        logLines.Add("S: " + line);
                        messageDataSize = -1;
                    }
                    else
                        messageDataSize += (line != null ? line.Length : 0) + 2;
                }
                if (events != null)
                    events.FireCommandReplyData(lastCommand, line);
            }
        }
        /// <summary>
        /// Checks and normalizes an Authentications value: blank entries are skipped, every entry
        /// other than APOP and USER must have a SASL client that can be created, and names are
        /// upper-cased. Example: " plain, user " becomes "PLAIN,USER".
        /// </summary>
        protected string QA(string value)
        {
            string method = SBStrUtils.__Global.StringTrim(value);
            if (fo.H(method))
                fo.m(1048577, "No authentication method(s) specified");
            string[] items = SBStrUtils.__Global.StringSplit(method, ',', true);
            int count = items != null ? items.Length : 0;
            string result = fo.P();
            for (int index = 0; index < count; index++) {
                method = SBStrUtils.__Global.StringTrim(items[index]);
                if (fo.H(method))
                    continue;
                if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "APOP") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "USER")) {
                    SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(method);
                    // An unsupported method is passed by name to fo.v with code 1048577.
                    if (sasl == null)
                        fo.v(1048577, "The following authentication method is not supported: {0}", new object[] { method });
                    object tmp = sasl;
                    fo.v(ref tmp);
                }
                if (fo.H(result))
                    result = SBStrUtils.__Global.StringToUpper(method);
                else
                    result = result + "," + SBStrUtils.__Global.StringToUpper(method);
            }
            if (fo.H(result))
                fo.m(1048577, "No authentication method(s) specified");
            return result;
        }
        /// <summary>
        /// Maps the log detail names to levels: "none" gives 0, "default" gives 1, "full" gives 2,
        /// and any other value is rejected with code 1048580; QQ maps back, and unknown levels give
        /// "".
        /// </summary>
        protected int QB(string value)
        {
            int result = 0;
            if (fo.e(value, "none"))
                result = 0;
            else if (fo.H(value) || fo.e(value, "default"))
                result = 1;
            else if (fo.e(value, "full"))
                result = 2;
            else
                fo.m(1048580, "Invalid value");
            return result;
        }
        protected string QQ(int value)
        {
            switch (value) {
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
        /// Reads the five settings this component adds; any other name goes to the base class.
        /// </summary>
        protected override string Ah(string name)
        {
            if (fo.e(name, "Authentications"))
                return authMethods;
            else if (fo.e(name, "MaxLineLength"))
                return this.BM().Bw((long)maxLineLength);
            else if (fo.e(name, "RequestUIDs"))
                return this.BM().Bw(requestUIDs);
            else if (fo.e(name, "SessionLogDetails"))
                return QQ(sessionLogDetails);
            else if (fo.e(name, "TempPath"))
                return this.BM().Bw(tempPath);
            else
                return base.Ah(name);
        }
        /// <summary>
        /// Writes those settings; Authentications is stored only after QA has accepted it, so
        /// authMethods never holds an unchecked list.
        /// </summary>
        protected override void o(string name, string value)
        {
            if (fo.e(name, "Authentications"))
                authMethods = QA(value);
            else if (fo.e(name, "MaxLineLength"))
                maxLineLength = this.BM().q(value);
            else if (fo.e(name, "RequestUIDs"))
                requestUIDs = this.BM().y(value);
            else if (fo.e(name, "SessionLogDetails"))
                sessionLogDetails = QB(value);
            else if (fo.e(name, "TempPath"))
                tempPath = this.BM().u(value);
            else
                base.o(name, value);
        }
        /// <summary>
        /// The base reset runs first, then ResetState, which disconnects and restores the defaults.
        /// </summary>
        protected override void Bh()
        {
            base.Bh();
            ResetState();
        }
        /// <summary>
        /// Registers the sent and received byte counters with ere. ResetState here disconnects
        /// through L and Bf, which return at once because client is still null.
        /// </summary>
        public AXG(object owner, object context) : base(owner, context)
        {
            if (owner is AXn)
                events = (owner as AXn);
            client = null;
            logLines = null;
            message = null;
            messages = new AXk();
            serverInfo = new AXX();
            ere.jK(Bz);
            ere.ja(Qp);
            ResetState();
        }
        /// <summary>
        /// Closes quietly and then releases the owned objects in finally, so they are freed even if
        /// the close throws.
        /// </summary>
        public override void BV()
        {
            try {
                Bf(true);
            }
            finally {
                object tmp = serverInfo;
                fo.v(ref tmp);
                serverInfo = (AXX)tmp;
                tmp = message;
                fo.v(ref tmp);
                message = (ABr)tmp;
                tmp = messages;
                fo.v(ref tmp);
                messages = (AXk)tmp;
                base.BV();
            }
        }
        /// <summary>
        /// Connect sequence: build, open, read server info, log in, with named hook points between
        /// the steps. A failure at any step runs a quiet teardown, ignores errors from that
        /// teardown, and rethrows the original exception with its stack kept.
        /// </summary>
        public void F(string address, int port)
        {
            if (fo.H(address))
                fo.m(1048577, "No address specified");
            // A second connect is refused until Bf has released the client.
            if (client != null)
                fo.m(1048579, "The component is already connected");
            try {
                y(address, port);
                m(0, "POP3Client.BeforeConnect.Client", client);
                try {
                    client.Open();
                }
                catch (System.Exception ex) {
                    IM.Qp(ex);
                }
                N();
                serverInfo.b(client);
                m(0, "POP3Client.AfterConnect.Client", client);
                P();
                m(0, "POP3Client.AfterLogin.Client", client);
            }
            catch (System.Exception) {
                try {
                    Bf(true);
                } catch (System.Exception) {
                }
                throw;
            }
        }
        /// <summary>
        /// Deletes by list position and removes the entry as well, so later positions move down by
        /// one. Example: server numbers 1,2,3; QX(0) deletes message 1 and position 0 then refers
        /// to message 2.
        /// </summary>
        public void QX(int position)
        {
            b();
            int messageIndex = messages.m(position).F();
            client.DeleteMessage(messageIndex);
            messages.RemoveAt(position);
        }
        public void L()
        {
            Bf(false);
        }
        /// <summary>
        /// Rebuilds the list from the server listing. It is cleared before the connection check, so
        /// it is empty even when that check fails.
        /// </summary>
        public void O()
        {
            TSBPOP3MessageSize[] sizes = null;
            TSBPOP3MessageID[] ids = null;
            messages.Clear();
            b();
            try {
                client.GetMessageList(ref sizes);
            }
            catch (System.Exception ex) {
                IM.Qp(ex);
            }
            int count = sizes != null ? sizes.Length : 0;
            for (int index = 0; index < count; index++) {
                AXY info = new AXY();
                info.b(sizes[index].Index);
                info.K(sizes[index].Size);
                messages.BS(info);
            }
            // UIDs are fetched only when requested and the server supports UIDL; the UID at array
            // index i is stored in the list entry at position i.
            if (requestUIDs && client.ExtUIDLSupported) {
                client.GetMessageIDList(ref ids);
                count = ids != null ? ids.Length : 0;
                for (int index = 0; index < count; index++)
                    messages.m(index).a(ids[index].ID);
            }
        }
        public void F()
        {
            b();
            client.Ping();
        }
        /// <summary>
        /// Downloads one message into the named file. fI exceptions are rethrown unchanged, other
        /// exceptions go to IM.Qp, and the stream is released either way.
        /// </summary>
        public void H(int position, string fileName)
        {
            b();
            try {
                Stream stream = IM.BY(fileName);
                try {
                    client.ReceiveMessage(messages.m(position).F(), stream);
                }
                finally {
                    object tmp = stream;
                    fo.v(ref tmp);
                    stream = (Stream)tmp;
                }
            }
            catch (fI) {
                throw;
            }
            catch (System.Exception ex) {
                IM.Qp(ex);
            }
        }
        /// <summary>
        /// Downloads a message and parses it into the message property, releasing the current
        /// message first. With tempPath set, a uniquely named file is used and deleted in finally;
        /// otherwise the data is held in memory.
        /// </summary>
        public void Qw(int position)
        {
            object tmp = message;
            fo.v(ref tmp);
            message = (ABr)tmp;
            b();
            string fileName;
            ABo parser;
            if (!fo.H(tempPath)) {
                fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
                try {
                    H(position, fileName);
                    parser = new ABo(null, null);
                    try {
                        parser.yF(fileName);
                        Qn(parser.QZ());
                    }
                    finally {
                        tmp = parser;
                        fo.v(ref tmp);
                        parser = (ABo)tmp;
                    }
                }
                finally {
                    fo.HE(fileName);
                }
            }
            else {
                Stream stream = new System.IO.MemoryStream();
                try {
                    m(position, stream);
                    // ReceiveMessage leaves the stream positioned at its end, so it is rewound
                    // before the parser reads it.
                    SBStreams.__Global.StreamRewind(stream);
                    parser = new ABo(null, null);
                    try {
                        parser.yS(stream);
                        Qn(parser.QZ());
                    }
                    finally {
                        tmp = parser;
                        fo.v(ref tmp);
                        parser = (ABo)tmp;
                    }
                }
                finally {
                    tmp = stream;
                    fo.v(ref tmp);
                    stream = (System.IO.Stream)tmp;
                }
            }
        }
        /// <summary>
        /// Writes the raw message into a stream the caller owns; the stream is not rewound or
        /// released here.
        /// </summary>
        public void m(int position, Stream stream)
        {
            b();
            try {
                client.ReceiveMessage(messages.m(position).F(), stream);
            }
            catch (System.Exception ex) {
                IM.Qp(ex);
            }
        }
        /// <summary>
        /// Returns the raw message as bytes read from a temporary memory stream; fI exceptions are
        /// rethrown as they are.
        /// </summary>
        public byte[] QY(int position)
        {
            b();
            Stream stream;
            byte[] result = default(byte[]);
            try {
                stream = new System.IO.MemoryStream();
                try {
                    client.ReceiveMessage(messages.m(position).F(), stream);
                    result = IM.Br(stream);
                }
                finally {
                    object tmp = stream;
                    fo.v(ref tmp);
                    stream = (Stream)tmp;
                }
            }
            catch (fI) {
                throw;
            }
            catch (System.Exception ex) {
                IM.Qp(ex);
            }
            return result;
        }
        /// <summary>
        /// Undo removes the server's deletion marks; the list is reloaded because QX had already
        /// removed those entries locally.
        /// </summary>
        public void x()
        {
            b();
            client.Undelete();
            O();
        }
        public string a()
        {
            return oauthToken;
        }
        public ABr g()
        {
            return message;
        }
        public AXk J()
        {
            return messages;
        }
        public string u()
        {
            return password;
        }
        public AXX W()
        {
            return serverInfo;
        }
        /// <summary>
        /// While connected this returns the live log text; after Bf it returns the text saved at
        /// disconnect.
        /// </summary>
        public string sC()
        {
            if (logLines != null)
                sessionLog = logLines.Text;
            return sessionLog;
        }
        public string ss()
        {
            return username;
        }
        public void Qk(string value)
        {
            oauthToken = value;
        }
        /// <summary>
        /// Assigning the same instance does nothing, null releases the message, and any other value
        /// is copied into an instance owned here, so the caller keeps its own object.
        /// </summary>
        public void Qn(ABr value)
        {
            if ((object)value == (object)message)
                return;
            if (value == null) {
                object tmp = message;
                fo.v(ref tmp);
                message = (ABr)tmp;
            }
            else {
                if (message == null)
                    message = new ABr();
                message.Ad(value);
            }
        }
        /// <summary>
        /// The live client is updated too, though P sets client.Password again for each login
        /// attempt.
        /// </summary>
        public void QG(string value)
        {
            password = value;
            if (client != null)
                client.Password = value;
        }
        public void Qt(string value)
        {
            username = value;
            if (client != null)
                client.Username = value;
        }
        public override fj.wB BM()
        {
            return AXG.wf.A;
        }
        /// <summary>
        /// Linear search compared with fo.e; a null list contains nothing.
        /// </summary>
        private bool ListContains(string method, string[] list)
        {
            int count = list != null ? list.Length : 0;
            for (int index = 0; index < count; index++) {
                if (fo.e(method, list[index]))
                    return true;
            }
            return false;
        }
        private bool IsSupported(string method, string[] list)
        {
            int count = list != null ? list.Length : 0;
            for (int index = 0; index < count; index++) {
                if (fo.e(method, list[index]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The first preferred method the server supports wins, so client order decides over server
        /// order. Example: preferred SCRAM-SHA-256,PLAIN,USER with supported USER,PLAIN gives
        /// PLAIN.
        /// </summary>
        private string ChooseMethod(string[] preferred, string[] supported)
        {
            int count = preferred != null ? preferred.Length : 0;
            for (int index = 0; index < count; index++) {
                if (IsSupported(preferred[index], supported))
                    return preferred[index];
            }
            return fo.P();
        }
    }
    /// <summary>
    /// Empty classes that only carry an fE attribute with a name.
    /// </summary>
    [fE("SOAPProtocolVersion")]
    public class AXt
    {
        public AXt()
        {
        }
    }
    [fE("SOAPResponseTypeEnum")]
    public class AXr
    {
        public AXr()
        {
        }
    }
}
