using System;
using System.IO;
using SBBaseClasses;
using SBConstants;
using SBPOP3Client;
using SBSASL;
using SBSimpleSSL;
using SBSSLCommon;
using SBStrUtils;
using SBStreams;
using SBStringList;
using SBTypes;
using SBUtils;

namespace sbx240K
{
    public class dCH : dfm
    {
        /// <summary>
        /// Owner that receives every event; each Fire call is skipped while it is null.
        /// </summary>
        protected dCf n;
        /// <summary>
        /// Token sent as the password when XOAUTH2 is the chosen method; set through T.
        /// </summary>
        protected string fid;
        protected dHi fie;
        /// <summary>
        /// Message list rebuilt by I. Positions in it are the indices callers pass, and each entry
        /// holds the server's message number.
        /// </summary>
        protected dCd fif;
        /// <summary>
        /// Last command sent, in its masked form during login, passed along with each reply so a
        /// reply can be matched to its command.
        /// </summary>
        protected string fig;
        /// <summary>
        /// Byte count of the message body being received after a RETR, or -1 when no body is being
        /// counted.
        /// </summary>
        protected long Y;
        /// <summary>
        /// Set once the first line after a command has been seen, so later lines count as reply
        /// data rather than as the status reply.
        /// </summary>
        protected bool C;
        /// <summary>
        /// Password used for USER, APOP and every SASL method except XOAUTH2.
        /// </summary>
        protected string l;
        /// <summary>
        /// Server capability snapshot, taken after connecting and again after a successful login.
        /// </summary>
        protected dmQ fih;
        /// <summary>
        /// Session log text saved when the log list is released, so it can still be read after
        /// disconnecting.
        /// </summary>
        protected string fii;
        protected string t;
        /// <summary>
        /// True only while F is logging in; it makes L mask credentials in the log.
        /// </summary>
        protected bool fij;
        /// <summary>
        /// Comma-separated authentication methods in order of preference, upper-cased by h when
        /// set.
        /// </summary>
        protected string U;
        protected int fik;
        protected bool v;
        /// <summary>
        /// Session log detail: 0 keeps no log, 1 masks credentials, 2 logs them in full; see G and
        /// u.
        /// </summary>
        protected int fil;
        /// <summary>
        /// Folder for temporary message files in M; when it is unset, M works in memory.
        /// </summary>
        protected string O;
        protected TElPOP3Client fim;
        /// <summary>
        /// Session log lines prefixed "C: " or "S: "; null when no log is kept.
        /// </summary>
        protected TElStringList fin;
        /// <summary>
        /// Puts every setting back to its default after first closing any open session. Errors from
        /// closing are ignored, so the reset goes on even if closing fails.
        /// </summary>
        private void ResetState()
        {
            dCH self = this;
            try
            {
                self.d();
            }
            catch (System.Exception)
            {
            }
            if (fie != null)
            {
                object obj = fie;
                Qe.G(ref obj);
                fie = (dHi)obj;
            }
            fig = Qe.G();
            this.Y = -1;
            this.C = false;
            l = Qe.G();
            this.t = Qe.G();
            fij = false;
            // Default order. F uses the first of these that the server also offers, so the SCRAM
            // methods win over PLAIN and USER when all are available.
            U = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,APOP,PLAIN,USER";
            fik = 10000;
            v = false;
            // Default log detail, which masks credentials.
            fil = 1;
            O = Qe.G();
        }
        /// <summary>
        /// Called right after Open in Yj, before the capability snapshot is taken.
        /// </summary>
        protected void G()
        {
            if (ezc.o_ == 3)
            {
                ezc.G(fim.WebTunnelResponseHeaders.Text);
                ezc.Z(fim.WebTunnelResponseBody);
            }
            zQ.d(fim, ezk);
        }
        /// <summary>
        /// Logs in, retrying while an AuthFailed handler asks for it. Each pass re-reads U, so a
        /// handler that changes the Authentications setting changes the methods tried next. A
        /// success refreshes fih, fires AuthSucceeded and returns.
        /// </summary>
        protected void F()
        {
            dCH self = this;
            // Methods that are both implemented locally and offered by the server: SASL first,
            // then APOP and USER.
            string supported = self.s();
            if (Qe.W(supported))
            {
                Qe.y(108555, "No authentication methods supported by both the client and the server");
            }
            string[] supportedList = SBStrUtils.__Global.StringSplit(supported, ',', true);
            string[] configured;
            // XOAUTH2 is put at the front of the list tried, without storing it in U, only when a
            // token is set and the server offers it. It is not added again if it is already configured.
            bool preferToken = Qe.W(fid) ? false : self.IsSupported("XOAUTH2", supportedList);
            // Remembered so that the XOAUTH2 prefix below applies only while U still holds this
            // value.
            string initialMethods = U;
            if (this.n != null)
            {
                this.n.FireAuthStart(supported);
            }
            fij = true;
            try
            {
                while (true)
                {
                    configured = SBStrUtils.__Global.StringSplit(U, ',', true);
                    if (preferToken && SBStrUtils.__Global.StringEquals(U, initialMethods) && !self.IsConfigured("XOAUTH2", configured))
                    {
                        configured = SBStrUtils.__Global.StringSplit("XOAUTH2," + U, ',', true);
                    }
                    // Client order decides. Example: U "SCRAM-SHA-256,CRAM-MD5,USER" with server
                    // list "PLAIN,USER" gives USER.
                    string method = self.SelectMethod(configured, supportedList);
                    // All three authorization kinds are switched off at priority 0 and the SASL
                    // list is cleared on every pass. Below, only the chosen method is then enabled
                    // at priority 10.
                    fim.Username = this.t;
                    fim.Password = Qe.G();
                    fim.set_Authorization(TSBPOP3Authorization.authUser, false);
                    fim.set_AuthorizationPriorities(TSBPOP3Authorization.authUser, 0);
                    fim.set_Authorization(TSBPOP3Authorization.authApop, false);
                    fim.set_AuthorizationPriorities(TSBPOP3Authorization.authApop, 0);
                    fim.set_Authorization(TSBPOP3Authorization.authAuth, false);
                    fim.set_AuthorizationPriorities(TSBPOP3Authorization.authAuth, 0);
                    fim.ClearSASLMechanisms();
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "USER"))
                    {
                        fim.set_Authorization(TSBPOP3Authorization.authUser, true);
                        fim.set_AuthorizationPriorities(TSBPOP3Authorization.authUser, 10);
                        fim.Password = l;
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "APOP"))
                    {
                        fim.set_Authorization(TSBPOP3Authorization.authApop, true);
                        fim.set_AuthorizationPriorities(TSBPOP3Authorization.authApop, 10);
                        fim.Password = l;
                    }
                    else
                    {
                        fim.set_Authorization(TSBPOP3Authorization.authAuth, true);
                        fim.set_AuthorizationPriorities(TSBPOP3Authorization.authAuth, 10);
                        fim[method] = true;
                        fim.set_SASLMechanismPriorities(method, 10);
                        // XOAUTH2 takes the token fid in place of the password.
                        if (Qe.d(method, "XOAUTH2"))
                        {
                            fim.Password = fid;
                        }
                        else
                        {
                            fim.Password = l;
                        }
                    }
                    try
                    {
                        self.J(0, "POP3Client.BeforeLogin.Client", fim);
                        fim.Login();
                        // Capabilities are read again after login, replacing the snapshot taken
                        // after connecting.
                        fih.E(fim);
                        if (this.n != null)
                        {
                            this.n.FireAuthSucceeded(method);
                        }
                        return;
                    }
                    catch (ESecureBlackboxError error)
                    {
                        if (this.n == null)
                        {
                            zs.dt(error);
                        }
                        // One-element array so the handler can set it to request another attempt;
                        // it starts false.
                        bool[] retry = Qe.vq(false);
                        int errorCode;
                        // A non-zero supplementary code wins over the main error code.
                        if (error.SupplErrorCode != 0)
                        {
                            errorCode = error.SupplErrorCode;
                        }
                        else
                        {
                            errorCode = error.ErrorCode;
                        }
                        this.n.FireAuthFailed(method, errorCode, error.Message, fim.LastReply, retry);
                        // Without a retry request the error goes to zs.dt. With one, the loop runs
                        // again with the current U.
                        if (!Qe.vj(retry))
                        {
                            zs.dt(error);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Other errors get no AuthFailed event and go straight to zs.dt.
                        zs.dt(ex);
                    }
                }
            }
            finally
            {
                // Masking in L ends with the login attempt, whether it succeeded or not.
                fij = false;
            }
        }
        /// <summary>
        /// Builds a fresh client for a new session. It clears the previous message, capabilities,
        /// list and saved log text, sets up the session log according to fil, wires the client's
        /// error, log and progress callbacks, and chooses TLS from eze.p_.
        /// </summary>
        protected void Ya(string address, int port)
        {
            dCH self = this;
            object obj = fie;
            Qe.G(ref obj);
            fie = (dHi)obj;
            fih.E();
            fif.Clear();
            fii = Qe.G();
            // A detail level of 0 keeps no log list at all, so L only forwards events; other
            // levels start from an empty list.
            if (fil == 0)
            {
                obj = fin;
                Qe.G(ref obj);
                fin = (TElStringList)obj;
            }
            else
            {
                if (fin == null)
                {
                    fin = new TElStringList();
                }
                else
                {
                    fin.Clear();
                }
            }
            fim = new TElPOP3Client();
            self.R(fim);
            fim.OnError += new TSBErrorEvent(x);
            fim.OnLog += new TSBPOP3LogEvent(L);
            fim.OnProgress += new TSBProgressEvent(this.B);
            fim.Address = address;
            fim.AutoCAPA = TSBPOP3AutoCAPAMode.capaBoth;
            fim.MaxLineLength = fik;
            fim.Port = port;
            self.h(fim);
            // Mode 0 chooses by port: 995 gives implicit TLS and any other port plain text. Modes
            // 1, 2 and 3 force plain text, explicit TLS and implicit TLS.
            switch (eze.p_)
            {
                case 0:
                    if (port == 995)
                    {
                        fim.UseSSL = true;
                        fim.SSLMode = TSBSSLMode.smImplicit;
                    }
                    else
                    {
                        fim.UseSSL = false;
                    }
                    break;
                case 1:
                    fim.UseSSL = false;
                    break;
                case 2:
                    fim.UseSSL = true;
                    fim.SSLMode = TSBSSLMode.smExplicit;
                    break;
                case 3:
                    fim.UseSSL = true;
                    fim.SSLMode = TSBSSLMode.smImplicit;
                    break;
            }
            self.M();
        }
        /// <summary>
        /// Guard that each message operation runs first; it raises error 1048579 while fim is null.
        /// </summary>
        protected void k()
        {
            if (fim == null)
            {
                Qe.y(1048579, "The client is not connected");
            }
        }
        /// <summary>
        /// Each SASL mechanism the server advertises is kept, in server order, only if
        /// CreateSASLClient can build a client for it; APOP and USER are then appended when the
        /// server supports them. Example: server SASL "PLAIN,X-UNKNOWN" plus APOP and USER gives
        /// "PLAIN,APOP,USER" when X-UNKNOWN has no client.
        /// </summary>
        protected string s()
        {
            string result = Qe.G();
            string[] mechanisms = fim.ExtSASLMechanisms;
            string[] mechanismArray = mechanisms;
            int count;
            if (mechanisms != null)
            {
                count = ((System.Array)mechanismArray).Length;
            }
            else
            {
                count = 0;
            }
            // last is bumped past the final index so the do-while visits 0 to count-1; with no
            // entries the loop is skipped. The same loop shape is used throughout this class.
            int last = count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(mechanisms[i]);
                    if (saslClient != null)
                    {
                        // The temporary client only tests that the mechanism can be built; it is
                        // handed to Qe.G and not used further.
                        object obj = saslClient;
                        Qe.G(ref obj);
                        saslClient = (TElSASLClient)obj;
                        if (Qe.W(result))
                        {
                            result = mechanisms[i];
                        }
                        else
                        {
                            result = result + "," + mechanisms[i];
                        }
                    }
                    i++;
                }
                while (i != last);
            }
            if (fim.ExtAPOPSupported)
            {
                if (Qe.W(result))
                {
                    result = "APOP";
                }
                else
                {
                    result = result + ",APOP";
                }
            }
            if (fim.ExtUSERSupported)
            {
                if (Qe.W(result))
                {
                    result = "USER";
                }
                else
                {
                    result = result + ",USER";
                }
            }
            return result;
        }
        /// <summary>
        /// Closes the session and does nothing when no client exists. Whether the close succeeds or
        /// fails, the finally block saves the log text before the log list is released, then calls
        /// P and releases the client.
        /// </summary>
        protected void E(bool graceful)
        {
            dCH self = this;
            if (fim == null)
            {
                return;
            }
            fih.E();
            fif.Clear();
            try
            {
                try
                {
                    ezi.Clear();
                    fim.Close(graceful);
                }
                catch (System.Exception ex)
                {
                    zs.dt(ex);
                }
            }
            finally
            {
                object obj;
                if (fin != null)
                {
                    // Saved before release so that jj can return the log after disconnecting.
                    fii = fin.Text;
                    obj = fin;
                    Qe.G(ref obj);
                    fin = (TElStringList)obj;
                }
                self.P();
                obj = fim;
                Qe.G(ref obj);
                fim = (TElPOP3Client)obj;
            }
        }
        /// <summary>
        /// These TLS and signing callbacks forward to the matching event on n and do nothing
        /// without an owner.
        /// </summary>
        protected override void D(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (this.n != null)
            {
                this.n.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            }
        }
        protected override void m(string serverHost, string serverIP, bool[] accept)
        {
            if (this.n != null)
            {
                this.n.FireTLSCertValidate(serverHost, serverIP, accept);
            }
        }
        protected override void a(string host, string caNames)
        {
            if (this.n != null)
            {
                this.n.FireTLSCertNeeded(host, caNames);
            }
        }
        protected override void j(string host, string hint)
        {
            if (this.n != null)
            {
                this.n.FireTLSPSK(host, hint);
            }
        }
        protected override void i(string host, bool[] abort)
        {
            if (this.n != null)
            {
                this.n.FireTLSHandshake(host, abort);
            }
        }
        protected override void K(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (this.n != null)
            {
                this.n.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
            }
        }
        protected override void Yx(string host)
        {
            if (this.n != null)
            {
                this.n.FireTLSShutdown(host);
            }
        }
        /// <summary>
        /// Reported as a notification whose data joins host and status with a semicolon: host h and
        /// status s give "h;s".
        /// </summary>
        protected override void x(string host, string status)
        {
            if (this.n != null)
            {
                this.n.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
            }
        }
        /// <summary>
        /// Byte counters registered with ezk in the constructor; both report 0 while no client
        /// exists.
        /// </summary>
        protected long W(object sender)
        {
            if (fim == null)
            {
                return 0;
            }
            else
            {
                return fim.TotalBytesSent;
            }
        }
        protected long c(object sender)
        {
            if (fim == null)
            {
                return 0;
            }
            else
            {
                return fim.TotalBytesReceived;
            }
        }
        /// <summary>
        /// The ref flag is wrapped in a one-element array for the event, and whatever the handler
        /// leaves there is copied back to the client.
        /// </summary>
        protected void B(object sender, long total, long current, ref bool cancel)
        {
            if (this.n == null)
            {
                return;
            }
            bool[] cancelFlag = Qe.vq(cancel);
            this.n.FireProgress(total, current, cancelFlag);
            cancel = Qe.vj(cancelFlag);
        }
        /// <summary>
        /// Only the error code reaches the owner; the message text is empty and the fatal and
        /// remote flags are dropped.
        /// </summary>
        protected void x(object sender, int errorCode, bool fatal, bool remote)
        {
            if (this.n != null)
            {
                this.n.FireError(errorCode, "");
            }
        }
        /// <summary>
        /// Turns each protocol line into a session log entry and command events. Lines go into the
        /// log only while fin exists and events fire only while n exists; with neither, nothing is
        /// done.
        /// </summary>
        protected void L(object sender, TSBPOP3LogDirection direction, string line)
        {
            if (this.n == null ? fin == null : false)
            {
                return;
            }
            string logLine;
            // Direction 0 is a line the client sends, logged with "C: ". Other directions are
            // server lines, logged with "S: ".
            if ((int)direction == 0)
            {
                // A new command means the next server line is its status reply.
                this.C = false;
                // During login, unless the detail level is 2, credentials are masked: USER, PASS
                // and APOP keep only the verb, and AUTH keeps the verb and the mechanism.
                if (fij ? !(fil == 2) : false)
                {
                    logLine = Qe.G();
                    if (SBStrUtils.__Global.StringStartsWith(line, "USER ", true))
                    {
                        logLine = "USER [hidden]";
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringStartsWith(line, "PASS ", true))
                        {
                            logLine = "PASS [hidden]";
                        }
                        else
                        {
                            if (SBStrUtils.__Global.StringStartsWith(line, "APOP ", true))
                            {
                                logLine = "APOP [hidden]";
                            }
                            else
                            {
                                if (SBStrUtils.__Global.StringStartsWith(line, "AUTH ", true))
                                {
                                    string[] parts = SBStrUtils.__Global.StringSplit(line, ' ', true);
                                    string[] partArray = parts;
                                    int partCount;
                                    if (parts != null)
                                    {
                                        partCount = ((System.Array)partArray).Length;
                                    }
                                    else
                                    {
                                        partCount = 0;
                                    }
                                    // AUTH with just a mechanism, such as "AUTH PLAIN", is logged
                                    // unchanged; "AUTH PLAIN abc" becomes "AUTH PLAIN [hidden]".
                                    if (partCount == 2)
                                    {
                                        logLine = line;
                                    }
                                    else
                                    {
                                        logLine = parts[0] + " " + parts[1] + " " + "[hidden]";
                                    }
                                }
                            }
                        }
                    }
                    // A masked command becomes the current command. Any other non-empty line sent
                    // during login, such as SASL response data, is logged as "[hidden]" and leaves
                    // fig on the earlier command.
                    if (!Qe.W(logLine))
                    {
                        fig = logLine;
                    }
                    else
                    {
                        if (!Qe.W(line))
                        {
                            logLine = "[hidden]";
                        }
                    }
                }
                else
                {
                    fig = line;
                    logLine = line;
                    // A RETR starts counting the message body, so its lines are summed up instead
                    // of logged one by one.
                    if (SBStrUtils.__Global.StringStartsWith(line, "RETR ", true))
                    {
                        this.Y = 0;
                    }
                }
                if (fin != null)
                {
                    fin.Add("C: " + logLine);
                }
                if (this.n != null)
                {
                    this.n.FireCommand(logLine);
                }
            }
            else
            {
                // First server line after a command: the status reply, reported together with the
                // command that caused it.
                if (!this.C)
                {
                    this.C = true;
                    if (fin != null)
                    {
                        fin.Add("S: " + line);
                    }
                    if (this.n != null)
                    {
                        this.n.FireCommandReply(fig, line);
                    }
                }
                else
                {
                    if (fin != null)
                    {
                        // Outside a RETR body, each data line is logged as it is.
                        if (this.Y < 0)
                        {
                            fin.Add("S: " + line);
                        }
                        else
                        {
                            // The lone-dot line ends the body. One summary entry with the byte
                            // count replaces the body lines, and counting stops.
                            if (line == ".")
                            {
                                logLine = "S: [message data " + Qe.WW(this.Y) + " bytes]";
                                fin.Add(logLine);
                                fin.Add("S: " + line);
                                this.Y = -1;
                            }
                            else
                            {
                                dCH self = this;
                                long received = this.Y;
                                string text = line;
                                int length;
                                if ((object)line != null)
                                {
                                    length = text.Length;
                                }
                                else
                                {
                                    length = 0;
                                }
                                // Each line adds its length plus 2 for the line break, so lines
                                // "abc" and "de" add up to 9 bytes.
                                self.Y = received + (length + 2);
                            }
                        }
                    }
                    // Data lines reach the owner even while the log only counts them.
                    if (this.n != null)
                    {
                        this.n.FireCommandReplyData(fig, line);
                    }
                }
            }
        }
        /// <summary>
        /// Validates and normalises the Authentications setting. Entries are trimmed and blank ones
        /// skipped; APOP and USER are taken as they are, and any other name must be a mechanism
        /// CreateSASLClient can build. The result is upper-cased and comma-joined, so " plain,
        /// ,user " gives "PLAIN,USER". An empty value, or one with only blank entries, raises error
        /// 1048577.
        /// </summary>
        protected string h(string value)
        {
            string text = SBStrUtils.__Global.StringTrim(value);
            if (Qe.W(text))
            {
                Qe.y(1048577, "No authentication method(s) specified");
            }
            string[] items = SBStrUtils.__Global.StringSplit(text, ',', true);
            string[] itemArray = items;
            int itemCount;
            if (items != null)
            {
                itemCount = ((System.Array)itemArray).Length;
            }
            else
            {
                itemCount = 0;
            }
            int count = itemCount;
            string result = Qe.G();
            int last = count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    text = SBStrUtils.__Global.StringTrim(items[i]);
                    if (Qe.W(text))
                    {
                    }
                    else
                    {
                        // Only SASL names need the check, since APOP and USER are set up directly
                        // in F.
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(text, "APOP") ? false : !SBStrUtils.__Global.StringEqualsIgnoreCase(text, "USER"))
                        {
                            TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(text);
                            if (saslClient == null)
                            {
                                Qe.d(1048577, "The following authentication method is not supported: {0}", new object[]{
									text
								});
                            }
                            object obj = saslClient;
                            Qe.G(ref obj);
                            saslClient = (TElSASLClient)obj;
                        }
                        if (Qe.W(result))
                        {
                            result = SBStrUtils.__Global.StringToUpper(text);
                        }
                        else
                        {
                            result = result + "," + SBStrUtils.__Global.StringToUpper(text);
                        }
                    }
                    i++;
                }
                while (i != last);
            }
            if (Qe.W(result))
            {
                Qe.y(1048577, "No authentication method(s) specified");
            }
            return result;
        }
        /// <summary>
        /// Parses SessionLogDetails: "none" gives 0, an empty value or "default" gives 1, and
        /// "full" gives 2. Anything else raises error 1048580.
        /// </summary>
        protected int G(string value)
        {
            int details = 0;
            if (Qe.d(value, "none"))
            {
                details = 0;
            }
            else
            {
                if (!Qe.W(value) ? Qe.d(value, "default") : true)
                {
                    details = 1;
                }
                else
                {
                    if (Qe.d(value, "full"))
                    {
                        details = 2;
                    }
                    else
                    {
                        Qe.y(1048580, "Invalid value");
                    }
                }
            }
            return details;
        }
        /// <summary>
        /// Inverse of G, used when the setting is read; unknown levels read as an empty string.
        /// </summary>
        protected string u(int details)
        {
            switch (details)
            {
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
        /// Reads the settings this class owns by name, formatting numbers, flags and paths through
        /// the helpers of vl(). Other names go to the base class.
        /// </summary>
        protected override string Yi(string name)
        {
            dCH self = this;
            if (Qe.d(name, "Authentications"))
            {
                return U;
            }
            else
            {
                if (Qe.d(name, "MaxLineLength"))
                {
                    return vl().vo((long)fik);
                }
                else
                {
                    if (Qe.d(name, "RequestUIDs"))
                    {
                        return vl().vo(v);
                    }
                    else
                    {
                        if (Qe.d(name, "SessionLogDetails"))
                        {
                            return self.u(fil);
                        }
                        else
                        {
                            if (Qe.d(name, "TempPath"))
                            {
                                return vl().vo(O);
                            }
                            else
                            {
                                return base.Yi(name);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes settings by name, and Authentications is validated by h before it replaces U. A
        /// new SessionLogDetails value affects masking in L at once, but whether a log list exists
        /// is decided only at the next connect in Ya.
        /// </summary>
        protected override void q(string name, string value)
        {
            dCH self = this;
            if (Qe.d(name, "Authentications"))
            {
                U = self.h(value);
            }
            else
            {
                if (Qe.d(name, "MaxLineLength"))
                {
                    fik = vl().W(value);
                }
                else
                {
                    if (Qe.d(name, "RequestUIDs"))
                    {
                        v = vl().V(value);
                    }
                    else
                    {
                        if (Qe.d(name, "SessionLogDetails"))
                        {
                            fil = self.G(value);
                        }
                        else
                        {
                            if (Qe.d(name, "TempPath"))
                            {
                                O = vl().E(value);
                            }
                            else
                            {
                                base.q(name, value);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resets the base settings, then this class's own, closing any session on the way.
        /// </summary>
        protected override void ve()
        {
            dCH self = this;
            base.ve();
            self.ResetState();
        }
        /// <summary>
        /// fif and fih are created once here and kept for the object's lifetime; later sessions
        /// clear them rather than replace them. ResetState runs last, and its close attempt returns
        /// at once because no client exists yet.
        /// </summary>
        public dCH(object owner, object context) : base(owner, context)
        {
            dCH self = this;
            if (owner is dCf)
            {
                this.n = (dCf)owner;
            }
            fim = null;
            fin = null;
            fie = null;
            fif = new dCd();
            fih = new dmQ();
            ezk.yi(new zv(W));
            ezk.yN(new zv(c));
            self.ResetState();
        }
        /// <summary>
        /// Closes gracefully, then releases the owned objects and the base even if closing throws.
        /// </summary>
        public override void vo()
        {
            dCH self = this;
            try
            {
                self.E(true);
            }
            finally
            {
                object obj = fih;
                Qe.G(ref obj);
                fih = (dmQ)obj;
                obj = fie;
                Qe.G(ref obj);
                fie = (dHi)obj;
                obj = fif;
                Qe.G(ref obj);
                fif = (dCd)obj;
                base.vo();
            }
        }
        /// <summary>
        /// Connects and logs in, in this order: build the client, BeforeConnect hook, Open, G,
        /// capability snapshot, AfterConnect hook, login, AfterLogin hook. It needs a non-empty
        /// address and no open session. On any failure the session is closed gracefully, errors
        /// from that close are ignored, and the original exception is rethrown.
        /// </summary>
        public void Yj(string address, int port)
        {
            dCH self = this;
            if (Qe.W(address))
            {
                Qe.y(1048577, "No address specified");
            }
            if (fim != null)
            {
                Qe.y(1048579, "The component is already connected");
            }
            try
            {
                self.Ya(address, port);
                self.J(0, "POP3Client.BeforeConnect.Client", fim);
                try
                {
                    fim.Open();
                }
                catch (System.Exception ex)
                {
                    zs.dt(ex);
                }
                self.G();
                fih.E(fim);
                self.J(0, "POP3Client.AfterConnect.Client", fim);
                self.F();
                self.J(0, "POP3Client.AfterLogin.Client", fim);
            }
            catch (System.Exception)
            {
                try
                {
                    self.E(true);
                }
                catch (System.Exception)
                {
                }
                throw;
            }
        }
        /// <summary>
        /// Deletes by list position. The entry's server number goes to the server, then the entry
        /// leaves fif, so later positions shift down by one and the entry at 1 becomes 0.
        /// </summary>
        public void b(int index)
        {
            dCH self = this;
            self.k();
            int messageIndex = fif.gv(index).M();
            fim.DeleteMessage(messageIndex);
            fif.RemoveAt(index);
        }
        public void d()
        {
            dCH self = this;
            self.E(false);
        }
        /// <summary>
        /// Rebuilds fif from the server's list of message numbers and sizes. The list is cleared
        /// before the connection check, so it is left empty when not connected.
        /// </summary>
        public void I()
        {
            dCH self = this;
            TSBPOP3MessageSize[] sizes = null;
            TSBPOP3MessageID[] ids = null;
            fif.Clear();
            self.k();
            try
            {
                fim.GetMessageList(ref sizes);
            }
            catch (System.Exception ex)
            {
                zs.dt(ex);
            }
            TSBPOP3MessageSize[] sizeArray = sizes;
            int sizeCount;
            if (sizeArray != null)
            {
                sizeCount = ((System.Array)sizeArray).Length;
            }
            else
            {
                sizeCount = 0;
            }
            int last = sizeCount - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    dCY info = new dCY();
                    info.A(sizes[i].Index);
                    info.J(sizes[i].Size);
                    fif.df(info);
                    i++;
                }
                while (i != last);
            }
            // Unique IDs are fetched only when RequestUIDs is on and the server supports UIDL.
            // They are matched to entries by position: the i-th ID goes to the i-th listed
            // message.
            if (v ? fim.ExtUIDLSupported : false)
            {
                fim.GetMessageIDList(ref ids);
                TSBPOP3MessageID[] idArray = ids;
                int idCount;
                if (idArray != null)
                {
                    idCount = ((System.Array)idArray).Length;
                }
                else
                {
                    idCount = 0;
                }
                last = idCount - 1;
                i = 0;
                if (i <= last)
                {
                    last++;
                    do
                    {
                        fif.gv(i).L(ids[i].ID);
                        i++;
                    }
                    while (i != last);
                }
            }
        }
        public void h()
        {
            dCH self = this;
            self.k();
            fim.Ping();
        }
        /// <summary>
        /// Receives into a file stream from zs.s, and the stream is released even on failure. Qr
        /// errors pass through unchanged; others go through zs.dt.
        /// </summary>
        public void Yi(int index, string fileName)
        {
            dCH self = this;
            self.k();
            try
            {
                Stream stream = zs.s(fileName);
                try
                {
                    fim.ReceiveMessage(fif.gv(index).M(), stream);
                }
                finally
                {
                    object obj = stream;
                    Qe.G(ref obj);
                    stream = (Stream)obj;
                }
            }
            catch (Qr)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                zs.dt(ex);
            }
        }
        /// <summary>
        /// Parses a message into a dHK and hands its jA() result to F(dHi). The previous message is
        /// cleared first, so a failed parse leaves none. With TempPath set, the message goes
        /// through a file with a GUID name in that folder, which is deleted afterwards; otherwise
        /// it goes through memory.
        /// </summary>
        public void M(int index)
        {
            dCH self = this;
            object obj = fie;
            Qe.G(ref obj);
            fie = (dHi)obj;
            self.k();
            string fileName;
            dHK document;
            if (!Qe.W(O))
            {
                fileName = SBStrUtils.__Global.PathConcatenate(O, SBUtils.__Global.GenerateGUID());
                try
                {
                    self.Yi(index, fileName);
                    document = new dHK(null, null);
                    try
                    {
                        document.DS(fileName);
                        self.F(document.jA());
                    }
                    finally
                    {
                        obj = document;
                        Qe.G(ref obj);
                        document = (dHK)obj;
                    }
                }
                finally
                {
                    Qe.vZ(fileName);
                }
            }
            else
            {
                Stream stream = new MemoryStream();
                try
                {
                    self.Yx(index, stream);
                    // Receiving leaves the position at the end, and the parser must start from the
                    // beginning.
                    SBStreams.__Global.StreamRewind(stream);
                    document = new dHK(null, null);
                    try
                    {
                        document.Di(stream);
                        self.F(document.jA());
                    }
                    finally
                    {
                        obj = document;
                        Qe.G(ref obj);
                        document = (dHK)obj;
                    }
                }
                finally
                {
                    obj = stream;
                    Qe.G(ref obj);
                    stream = (Stream)obj;
                }
            }
        }
        /// <summary>
        /// Receives into a stream that the caller owns; it is not released here. Every error,
        /// including Qr, goes through zs.dt.
        /// </summary>
        public void Yx(int index, Stream stream)
        {
            dCH self = this;
            self.k();
            try
            {
                fim.ReceiveMessage(fif.gv(index).M(), stream);
            }
            catch (System.Exception ex)
            {
                zs.dt(ex);
            }
        }
        /// <summary>
        /// Returns the message bytes, taken from a memory stream by zs.O; errors are handled as in
        /// the file variant.
        /// </summary>
        public byte[] Q(int index)
        {
            dCH self = this;
            self.k();
            Stream stream;
            byte[] data = default(byte[]);
            try
            {
                stream = new MemoryStream();
                try
                {
                    fim.ReceiveMessage(fif.gv(index).M(), stream);
                    data = zs.O(stream);
                }
                finally
                {
                    object obj = stream;
                    Qe.G(ref obj);
                    stream = (Stream)obj;
                }
            }
            catch (Qr)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                zs.dt(ex);
            }
            return data;
        }
        /// <summary>
        /// Deletes only removed entries from fif locally, so after undeleting on the server the
        /// list is rebuilt with I.
        /// </summary>
        public void y()
        {
            dCH self = this;
            self.k();
            fim.Undelete();
            self.I();
        }
        public string W()
        {
            return fid;
        }
        public dHi X()
        {
            return fie;
        }
        public dCd Q()
        {
            return fif;
        }
        public string Z()
        {
            return l;
        }
        public dmQ jU()
        {
            return fih;
        }
        /// <summary>
        /// Live log text while a log list exists, otherwise the text saved at the last close.
        /// </summary>
        public string jj()
        {
            if (fin != null)
            {
                fii = fin.Text;
            }
            return fii;
        }
        public string jB()
        {
            return this.t;
        }
        public void T(string value)
        {
            fid = value;
        }
        /// <summary>
        /// The same object is a no-op and null clears fie. Otherwise fie, created if missing, takes
        /// the content through YB, and the caller's object itself is not stored.
        /// </summary>
        public void F(dHi value)
        {
            if (value == fie)
            {
                return;
            }
            if (value == null)
            {
                object obj = fie;
                Qe.G(ref obj);
                fie = (dHi)obj;
            }
            else
            {
                if (fie == null)
                {
                    fie = new dHi();
                }
                fie.YB(value);
            }
        }
        /// <summary>
        /// Also pushed to a live client, although F sets the client's password again on every login
        /// attempt.
        /// </summary>
        public void V(string value)
        {
            l = value;
            if (fim != null)
            {
                fim.Password = value;
            }
        }
        public void A(string value)
        {
            this.t = value;
            if (fim != null)
            {
                fim.Username = value;
            }
        }
        public override QH.Xe vl()
        {
            return dCH.@if.C;
        }
        /// <summary>
        /// Both helpers do a linear search with Qe.d and report true at the first match, and false
        /// for a null or empty list.
        /// </summary>
        private bool IsConfigured(string name, string[] list)
        {
            bool found = true;
            string[] listArray = list;
            int count;
            if (list != null)
            {
                count = ((System.Array)listArray).Length;
            }
            else
            {
                count = 0;
            }
            int last = count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (Qe.d(name, list[i]))
                    {
                        return found;
                    }
                    i++;
                }
                while (i != last);
            }
            return false;
        }
        private bool IsSupported(string name, string[] list)
        {
            bool found = true;
            string[] listArray = list;
            int count;
            if (list != null)
            {
                count = ((System.Array)listArray).Length;
            }
            else
            {
                count = 0;
            }
            int last = count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (Qe.d(name, list[i]))
                    {
                        return found;
                    }
                    i++;
                }
                while (i != last);
            }
            return false;
        }
        /// <summary>
        /// Returns the first preferred name that the server list contains, so client order decides:
        /// preferred "CRAM-MD5,PLAIN" with supported "PLAIN,CRAM-MD5" gives CRAM-MD5. With no
        /// match, the default from Qe.G() is returned.
        /// </summary>
        private string SelectMethod(string[] preferred, string[] supported)
        {
            dCH self = this;
            string[] preferredArray = preferred;
            int count;
            if (preferred != null)
            {
                count = ((System.Array)preferredArray).Length;
            }
            else
            {
                count = 0;
            }
            int last = count - 1;
            int i = 0;
            if (i <= last)
            {
                last++;
                do
                {
                    if (self.IsSupported(preferred[i], supported))
                    {
                        string method = preferred[i];
                        return method;
                    }
                    i++;
                }
                while (i != last);
            }
            return Qe.G();
        }
        /// <summary>
        /// Factory for dCH; its single shared instance C is what vl returns.
        /// </summary>
        public class @if : dfm.XK
        {
            internal static readonly dCH.@if C;
            public @if()
            {
            }
            public override System.Type vf()
            {
                return typeof(dCH);
            }
            static @if()
            {
                C = new dCH.@if();
            }
            public override object w(object owner, object context)
            {
                return new dCH(owner, context);
            }
            public override void vr()
            {
                base.vr();
            }
            public override void vq()
            {
                base.vq();
            }
        }
    }
}
