/*
 * Wraps a native POP3 client in a session object that connects, picks and runs an authentication
 * method, keeps a local list of mailbox messages, downloads, deletes or parses messages, and logs
 * the command and reply traffic. Connect builds a fresh native client through CreateClient, opens
 * it, records handshake data and server state, then runs Authenticate. Authenticate intersects the
 * configured method list with what the server advertises through BuildAuthList. Every message
 * operation requires FClient to be non-null (EnsureConnected) and addresses messages by their
 * position in MessageList, which RefreshMessageList fills. Native log, progress, error and TLS
 * callbacks are forwarded to the owner's IAuthProtocolEvents when the owner implements it.
 */
using System;
using System.IO;
using SBPOP3Client;
using SBSASL;
using SBUtils;
using SBStreams;
using SBTypes;
using SBSimpleSSL;
using SBSSLCommon;
using SBStringList;
using SBStrUtils;
namespace Core
{
    /// <summary>
    /// Derives from TlsClientSettingsBase, so TLS options and stores come from the base settings,
    /// and the override methods below turn base TLS notifications into events.
    /// </summary>
    public class Pop3Session : TlsClientSettingsBase
    {
        /// <summary>
        /// Authorization kind indexes for set_Authorization and set_AuthorizationPriorities on the
        /// native client; each Authenticate pass enables exactly one of them.
        /// </summary>
        private const int AuthUser = 1;

        private const int AuthApop = 2;

        private const int AuthSasl = 4;

        /// <summary>
        /// Null unless the owner passed to the constructor implements IAuthProtocolEvents; every
        /// event forwarder checks it before firing.
        /// </summary>
        protected internal IAuthProtocolEvents Events;

        /// <summary>
        /// Used as the password only when XOAUTH2 is picked; when non-empty and the server offers
        /// XOAUTH2, Authenticate puts XOAUTH2 at the front of AuthMethods.
        /// </summary>
        protected internal string AccessToken;

        /// <summary>
        /// Session-owned parsed message set by SaveMessage through SetCertificate; released on each
        /// CreateClient, in ResetState2 and at the start of each SaveMessage.
        /// </summary>
        protected internal MimeMessage CertificateHandle;

        /// <summary>
        /// Local view of the mailbox; the index arguments of DeleteMessage and the download methods
        /// are positions in this list, mapped here to server message numbers.
        /// </summary>
        protected internal EntryCollection MessageList;

        /// <summary>
        /// Last sent command as logged, with credentials masked while authenticating; passed with
        /// each reply event so handlers know which command a reply answers.
        /// </summary>
        protected internal string LastCommand;

        /// <summary>
        /// Running byte count of RETR message data for the log; -1 means no body is being counted,
        /// and 0 is set when a RETR command is sent.
        /// </summary>
        protected internal long PendingDataBytes;

        /// <summary>
        /// Set to false by each sent command; the first received line sets it to true and is
        /// reported as the reply, and later lines are reported as reply data.
        /// </summary>
        protected internal bool ReplyPending;

        protected internal string PlainPassword;

        protected internal Pop3ServerState Tracker;

        protected internal string LogText;

        protected internal string LoginName;

        /// <summary>
        /// True only while Authenticate runs, which makes the log callback mask credentials in sent
        /// commands.
        /// </summary>
        protected internal bool Authenticating;

        /// <summary>
        /// Comma-separated method names in client preference order; PickAuthMethod takes the first
        /// one the server also offers.
        /// </summary>
        protected internal string AuthMethods;

        /// <summary>
        /// Copied into the native client when it is created, so a change takes effect on the next
        /// Connect.
        /// </summary>
        protected internal int MaxLineLength;

        protected internal bool RequestUids;

        /// <summary>
        /// 0, 1 and 2 map to "none", "default" and "full" in ParseLogDetails; 0 disables the text
        /// log and 2 stops credential masking.
        /// </summary>
        protected internal int LogDetails;

        /// <summary>
        /// When non-empty, SaveMessage buffers downloads in a temporary file under this directory
        /// instead of in memory.
        /// </summary>
        protected internal string TempPath;

        /// <summary>
        /// Native client; null means not connected. Created by CreateClient and released by
        /// Disconnect.
        /// </summary>
        protected internal TElPOP3Client FClient;

        /// <summary>
        /// C:/S: transcript lines; exists only while connected with LogDetails other than 0, and
        /// its text is copied into LogText on disconnect.
        /// </summary>
        protected internal TElStringList FLog;

        /// <summary>
        /// Restores all session defaults after closing any open connection; errors while closing
        /// are swallowed so a broken connection cannot stop the reset. Called by the constructor
        /// and ClearState, so values set through SetConfig are reset as well.
        /// </summary>
        internal void ResetState2()
        {
            Pop3Session POP3Client = this;
            try {
                POP3Client.CloseSession();
            } catch (System.Exception ) {
            }
            
            if (POP3Client.CertificateHandle != null) {
                object obj = POP3Client.CertificateHandle;
                ValueUtilities.DisposeAndNull(ref obj);
                POP3Client.CertificateHandle = (MimeMessage)obj;
            }
            
            POP3Client.LastCommand = ValueUtilities.Empty();
            POP3Client.PendingDataBytes = -1L;
            POP3Client.ReplyPending = false;
            POP3Client.PlainPassword = ValueUtilities.Empty();
            POP3Client.LoginName = ValueUtilities.Empty();
            POP3Client.Authenticating = false;
            // Default preference order: with a server offering only PLAIN, APOP and USER,
            // PickAuthMethod walks this list and picks APOP because it comes before PLAIN.
            POP3Client.AuthMethods = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,APOP,PLAIN,USER";
            POP3Client.MaxLineLength = 10000;
            POP3Client.RequestUids = false;
            // 1 corresponds to "default" in ParseLogDetails and FormatLogDetails.
            POP3Client.LogDetails = 1;
            POP3Client.TempPath = ValueUtilities.Empty();
        }

        /// <summary>
        /// Copies connection details from the native client into HandshakeData after Open; web
        /// tunnel response headers and body are copied only when the proxy type is 3.
        /// </summary>
        protected internal void CaptureResponse()
        {
            Pop3Session POP3Client = this;
            if ((POP3Client.ProtocolState.proxyType == 3)) {
                POP3Client.ProtocolState.responseHeaders = POP3Client.FClient.WebTunnelResponseHeaders.Text;
                POP3Client.ProtocolState.responseBody = POP3Client.FClient.WebTunnelResponseBody;
            }
            
            POP3Client.HandshakeData.Load(POP3Client.FClient.ConnectionInfo);
        }

        /// <summary>
        /// Chooses a method from the client list that the server also advertises and logs in with
        /// it, trying again while an AuthFailed handler sets retry. Throws when the two sides share
        /// no method. Each pass re-reads AuthMethods, LoginName, PlainPassword and AccessToken, so
        /// values changed before the next pass take effect there.
        /// </summary>
        protected internal void Authenticate()
        {
            Pop3Session POP3Client = this;
            string method;
            string supported;
            bool[] retry;
            AuthMethodState auth = default(AuthMethodState);
            // Empty when the server advertises no SASL mechanism the client can create and
            // supports neither APOP nor USER.
            supported = POP3Client.BuildAuthList();
            if (ValueUtilities.IsNullOrEmptyString(supported)) ValueUtilities.ThrowWithCode(108555, "No authentication methods supported by both the client and the server");
            auth.ServerMethods = SBStrUtils.__Global.StringSplit(supported, ',', true);
            // With an access token set and XOAUTH2 offered by the server, XOAUTH2 is prepended to
            // AuthMethods so PickAuthMethod tries it first; the change to the setting outlasts
            // this call.
            if (!ValueUtilities.IsNullOrEmptyString(POP3Client.AccessToken) && ContainsServerMethod( ref auth, "XOAUTH2")) {
                auth.ClientMethods = SBStrUtils.__Global.StringSplit(POP3Client.AuthMethods, ',', true);
                if (!ContainsClientMethod( ref auth, "XOAUTH2")) POP3Client.AuthMethods = "XOAUTH2," + POP3Client.AuthMethods;
            }

            if (POP3Client.Events != null) POP3Client.Events.FireAuthStart(supported);
            // Turns on credential masking in the log callback; the finally block turns it off
            // whatever the outcome.
            POP3Client.Authenticating = true;
            try {
                // Returns on a successful login; a failed attempt repeats only when the AuthFailed
                // handler sets retry, and otherwise goes to RethrowIfError.
                for (; ; ) {
                    auth.ClientMethods = SBStrUtils.__Global.StringSplit(POP3Client.AuthMethods, ',', true);
                    // First method in AuthMethods order that the server also lists, compared
                    // case-insensitively.
                    method = PickAuthMethod( ref auth);
                    POP3Client.FClient.Username = POP3Client.LoginName;
                    // All three authorization kinds are disabled, their priorities zeroed and SASL
                    // mechanisms cleared, so only the branch below enables one method with
                    // priority 10 and nothing carries over from an earlier attempt.
                    POP3Client.FClient.Password = ValueUtilities.Empty();
                    POP3Client.FClient.set_Authorization(AuthUser, false);
                    POP3Client.FClient.set_AuthorizationPriorities(AuthUser, 0);
                    POP3Client.FClient.set_Authorization(AuthApop, false);
                    POP3Client.FClient.set_AuthorizationPriorities(AuthApop, 0);
                    POP3Client.FClient.set_Authorization(AuthSasl, false);
                    POP3Client.FClient.set_AuthorizationPriorities(AuthSasl, 0);
                    POP3Client.FClient.ClearSASLMechanisms();
                    // USER and APOP send the plain password; any other name is treated as a SASL
                    // mechanism.
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "USER")) {
                        POP3Client.FClient.set_Authorization(AuthUser, true);
                        POP3Client.FClient.set_AuthorizationPriorities(AuthUser, 10);
                        POP3Client.FClient.Password = POP3Client.PlainPassword;
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "APOP")) {
                        POP3Client.FClient.set_Authorization(AuthApop, true);
                        POP3Client.FClient.set_AuthorizationPriorities(AuthApop, 10);
                        POP3Client.FClient.Password = POP3Client.PlainPassword;
                    }
                    else {
                        POP3Client.FClient.set_Authorization(AuthSasl, true);
                        POP3Client.FClient.set_AuthorizationPriorities(AuthSasl, 10);
                        POP3Client.FClient[method] = true;
                        POP3Client.FClient.set_SASLMechanismPriorities(method, 10);
                        // XOAUTH2 sends the access token in place of the password.
                        if (ValueUtilities.EqualsIgnoreCase(method, "XOAUTH2")) {
                            POP3Client.FClient.Password = POP3Client.AccessToken;
                        }
                        else {
                            POP3Client.FClient.Password = POP3Client.PlainPassword;
                        }
                    }
                    try {
                        // Named intercept point raised with the native client just before login.
                        POP3Client.RaiseIntercept(0, "POP3Client.BeforeLogin.Client", POP3Client.FClient);
                        POP3Client.FClient.Login();
                        // Server state is refreshed from the client after login so StateTracker
                        // reflects the authenticated session.
                        POP3Client.Tracker.Update(POP3Client.FClient);
                        if (POP3Client.Events != null) POP3Client.Events.FireAuthSucceeded(method);
                        return;
                    }
                    catch(SBBaseClasses.ESecureBlackboxError error) {
                        int errorCode;
                        // Without an event sink there is no handler to ask for a retry, so the
                        // error goes straight to RethrowIfError.
                        if (POP3Client.Events == null) StreamUtils.RethrowIfError(error);
                        retry = ValueUtilities.PackBool(false);
                        // A non-zero supplementary code takes precedence over ErrorCode in the
                        // report.
                        if (error.SupplErrorCode != 0) errorCode = error.SupplErrorCode;
                        else errorCode = error.ErrorCode;
                        POP3Client.Events.FireAuthFailed(method, errorCode, error.Message, POP3Client.FClient.LastReply, retry);
                        // retry is a one-element array so the handler can write its decision back.
                        if (!ValueUtilities.UnpackBool(retry)) StreamUtils.RethrowIfError(error);
                    }
                    catch(System.Exception ex) {
                        StreamUtils.RethrowIfError(ex);
                    }
                }
            }
            finally {
                POP3Client.Authenticating = false;
            }
        }

        /// <summary>
        /// Builds and configures a new native client for address and port; Connect calls it only
        /// while FClient is null. Resets the tracker, message list and log so no data from an
        /// earlier session remains.
        /// </summary>
        protected internal void CreateClient(string address, int port)
        {
            Pop3Session POP3Client = this;
            object obj = POP3Client.CertificateHandle;
            ValueUtilities.DisposeAndNull(ref obj);
            POP3Client.CertificateHandle = (MimeMessage)obj;
            POP3Client.Tracker.ResetFields();
            POP3Client.MessageList.Clear();
            POP3Client.LogText = ValueUtilities.Empty();
            // LogDetails 0 means no log object at all, which also lets the log callback return
            // early when there is no event sink.
            if ((POP3Client.LogDetails == 0)) {
                obj = POP3Client.FLog;
                ValueUtilities.DisposeAndNull(ref obj);
                POP3Client.FLog = (TElStringList)obj;
            }
            else {
                if (POP3Client.FLog == null) POP3Client.FLog = new TElStringList();
                else POP3Client.FLog.Clear();
            }

            // Handlers are attached before Open so greeting and handshake traffic is logged and
            // reported.
            POP3Client.FClient = new TElPOP3Client();
            POP3Client.SetupTLSClientEvents(POP3Client.FClient);
            POP3Client.FClient.OnError += POP3Client.OnError;
            POP3Client.FClient.OnLog += POP3Client.tsbPOP3LogEventCallback;
            POP3Client.FClient.OnProgress += POP3Client.OnProgress;
            POP3Client.FClient.Address = address;
            POP3Client.FClient.AutoCAPA = TSBPOP3AutoCAPAMode.capaBoth;
            POP3Client.FClient.MaxLineLength = POP3Client.MaxLineLength;
            POP3Client.FClient.Port = port;
            POP3Client.ApplyTLSClientSettings(POP3Client.FClient);
            // TLS mode: 0 uses implicit TLS on port 995, the standard POP3 over TLS port, and
            // plain text on any other port; 1 is plain text; 2 uses smExplicit; 3 uses implicit
            // TLS on any port. Other values leave UseSSL and SSLMode untouched here.
            switch (POP3Client.SessionState.TlsModeValue) {
                case 0:
                    if (port == 995) {
                        POP3Client.FClient.UseSSL = true;
                        POP3Client.FClient.SSLMode = TSBSSLMode.smImplicit;
                    }
                    else {
                        POP3Client.FClient.UseSSL = false;
                    }

                    break;
                case 1:
                    POP3Client.FClient.UseSSL = false;
                    break;
                case 2:
                    POP3Client.FClient.UseSSL = true;
                    POP3Client.FClient.SSLMode = TSBSSLMode.smExplicit;
                    break;
                case 3:
                    POP3Client.FClient.UseSSL = true;
                    POP3Client.FClient.SSLMode = TSBSSLMode.smImplicit;
                    break;
            }

            // Runs after all client options are set; Disconnect reverses it with
            // ClearNativeStores.
            POP3Client.CopyStoresToNative();
        }

        /// <summary>
        /// Guard called by every message operation; FClient is null before Connect and after
        /// Disconnect.
        /// </summary>
        protected internal void EnsureConnected()
        {
            Pop3Session POP3Client = this;
            if ((POP3Client.FClient == null)) ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
        }

        /// <summary>
        /// Lists server-advertised methods as one comma-separated string: SASL mechanisms in server
        /// order, then APOP, then USER when supported. A SASL mechanism is kept only if
        /// CreateSASLClient returns an object for it, and that probe object is disposed at once.
        /// Example: server SASL list PLAIN,FOO where only PLAIN can be created, plus APOP and USER,
        /// gives "PLAIN,APOP,USER".
        /// </summary>
        protected internal string BuildAuthList()
        {
            Pop3Session POP3Client = this;
            string[] mechanisms;
            int index;
            TElSASLClient saslClient;
            string result = ValueUtilities.Empty();
            mechanisms = POP3Client.FClient.ExtSASLMechanisms;
            if ((mechanisms != null)) {
                for (index = 0; index < mechanisms.Length; index += 1) {
                    saslClient = SBSASL.__Global.CreateSASLClient(mechanisms[index]);
                    if ((saslClient != null)) {
                        object obj = saslClient;
                        ValueUtilities.DisposeAndNull(ref obj);
                        saslClient = (TElSASLClient)obj;
                        if (ValueUtilities.IsNullOrEmptyString(result)) result = mechanisms[index];
                        else result = result + "," + mechanisms[index];
                    }
                }
            }

            if (POP3Client.FClient.ExtAPOPSupported) {
                if (ValueUtilities.IsNullOrEmptyString(result)) result = "APOP";
                else result = result + ",APOP";
            }

            if (POP3Client.FClient.ExtUSERSupported) {
                if (ValueUtilities.IsNullOrEmptyString(result)) result = "USER";
                else result = result + ",USER";
            }

            return result;
        }

        /// <summary>
        /// Tears down the connection and does nothing when there is no native client; silent is
        /// passed to Close. The finally block runs even when Close fails, so the log text is still
        /// saved, native stores cleared and the client released.
        /// </summary>
        protected internal void Disconnect(bool silent)
        {
            Pop3Session POP3Client = this;
            if ((POP3Client.FClient == null)) return;
            POP3Client.Tracker.ResetFields();
            POP3Client.MessageList.Clear();
            try {
                try {
                    POP3Client.ReceivedStore.Clear();
                    POP3Client.FClient.Close(silent);
                }
                catch(System.Exception ex) {
                    StreamUtils.RethrowIfError(ex);
                }

            }
            finally {
                object obj;
                if ((POP3Client.FLog != null)) {
                    // LogText keeps the transcript after the log object is released; GetLogText
                    // returns it later.
                    POP3Client.LogText = POP3Client.FLog.Text;
                    obj = POP3Client.FLog;
                    ValueUtilities.DisposeAndNull(ref obj);
                    POP3Client.FLog = (TElStringList)obj;
                }

                POP3Client.ClearNativeStores();
                obj = POP3Client.FClient;
                ValueUtilities.DisposeAndNull(ref obj);
                POP3Client.FClient = (TElPOP3Client)obj;
            }
        }

        /// <summary>
        /// Each TLS notification override forwards to its matching event only when an event sink
        /// exists and is otherwise ignored.
        /// </summary>
        protected internal override void RequestSignature(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }

        /// <summary>
        /// accept is a one-element array the handler can set; without a sink it stays as the caller
        /// passed it.
        /// </summary>
        protected internal override void ReportCertificateValidation(string serverHost, string serverIP, bool[] accept)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireTLSCertValidate(serverHost, serverIP, accept);
        }

        protected internal override void RequestClientCertificate(string host, string caNames)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireTLSCertNeeded(host, caNames);
        }

        protected internal override void ReportPskIdentity(string identity, string cipherSuite)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireTLSPSK(identity, cipherSuite);
        }

        /// <summary>
        /// abort is written back by the handler through its one-element array.
        /// </summary>
        protected internal override void ReportSessionInit(string host, bool[] abort)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireTLSHandshake(host, abort);
        }

        protected internal override void ReportHandshakeEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
        }

        protected internal override void ReportSessionClosed(string host)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireTLSShutdown(host);
        }

        /// <summary>
        /// Status and details are joined with ';' into one notification value: status "A" and
        /// details "B" give "A;B".
        /// </summary>
        protected internal override void ReportOcspStatus(string status, string details)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
        }

        /// <summary>
        /// Byte counters attached to HandshakeData in the constructor; both report 0 while no
        /// native client exists and the client's running totals otherwise.
        /// </summary>
        protected internal long CountBytesSent(object sender)
        {
            Pop3Session POP3Client = this;
            long result;
            if ((POP3Client.FClient == null)) result = 0L;
            else result = POP3Client.FClient.TotalBytesSent;
            return result;
        }

        protected internal long CountBytesReceived(object sender)
        {
            Pop3Session POP3Client = this;
            long result;
            if ((POP3Client.FClient == null)) result = 0L;
            else result = POP3Client.FClient.TotalBytesReceived;
            return result;
        }

        /// <summary>
        /// Bridges the native ref cancel flag to the event's one-element array and copies the
        /// handler's choice back; without an event sink cancel is left unchanged.
        /// </summary>
        protected internal void OnProgress(object sender, long total, long current, ref bool cancel)
        {
            Pop3Session POP3Client = this;
            bool[] cancelFlag;
            if (POP3Client.Events == null) return;
            cancelFlag = ValueUtilities.PackBool(cancel);
            POP3Client.Events.FireProgress(total, current, cancelFlag);
            cancel = ValueUtilities.UnpackBool(cancelFlag);
        }

        /// <summary>
        /// Only the error code is reported; the message text is empty, and fatal and remote are not
        /// passed on.
        /// </summary>
        protected internal void OnError(object sender, int errorCode, bool fatal, bool remote)
        {
            Pop3Session POP3Client = this;
            if (POP3Client.Events != null) POP3Client.Events.FireError(errorCode, "");
        }

        /// <summary>
        /// Turns native log callbacks into C:/S: lines in FLog and into command and reply events. A
        /// sent line resets reply tracking; the first received line after it is the reply and later
        /// lines are reply data. RETR message bodies are summed in the log as a byte count instead
        /// of being stored line by line.
        /// </summary>
        protected internal void tsbPOP3LogEventCallback(object Sender, TSBPOP3LogDirection Direction, string Info)
        {
            Pop3Session POP3Client = this;
            if ((POP3Client.Events == null) && (POP3Client.FLog == null)) return;
            string text;
            text = "";
            // While authenticating with LogDetails other than 2, credentials are masked: USER,
            // PASS and APOP keep only the verb.
            if ((Direction == TSBPOP3LogDirection.popSent)) {
                POP3Client.ReplyPending = false;
                if (POP3Client.Authenticating && POP3Client.LogDetails != 2) {
                    text = ValueUtilities.Empty();
                    if (SBStrUtils.__Global.StringStartsWith(Info, "USER ", true)) text = "USER [hidden]";
                    else if (SBStrUtils.__Global.StringStartsWith(Info, "PASS ", true)) text = "PASS [hidden]";
                    else if (SBStrUtils.__Global.StringStartsWith(Info, "APOP ", true)) text = "APOP [hidden]";
                    else if (SBStrUtils.__Global.StringStartsWith(Info, "AUTH ", true)) {
                        // AUTH with exactly two tokens, such as "AUTH PLAIN", is logged whole;
                        // with more tokens only the first two are kept, so "AUTH PLAIN abc"
                        // becomes "AUTH PLAIN [hidden]".
                        int partCount;
                        string[] parts = SBStrUtils.__Global.StringSplit(Info, ' ', true);
                        if (parts != null) partCount = parts.Length;
                        else partCount = 0;
                        if ((partCount == 2)) text = Info;
                        else text = parts[0] + " " + parts[1] + " [hidden]";
                    }

                    // Any other non-empty line sent during authentication, such as a SASL
                    // response, is logged as "[hidden]" and does not replace LastCommand.
                    if (!ValueUtilities.IsNullOrEmptyString(text)) POP3Client.LastCommand = text;
                    else if (!ValueUtilities.IsNullOrEmptyString(Info)) text = "[hidden]";
                }
                else {
                    POP3Client.LastCommand = Info;
                    text = Info;
                    // Starts the byte count so the body lines that follow are summed in the log.
                    if (SBStrUtils.__Global.StringStartsWith(Info, "RETR ", true)) POP3Client.PendingDataBytes = 0L;
                }

                if (POP3Client.FLog != null) POP3Client.FLog.Add("C: " + text);
                if (POP3Client.Events != null) POP3Client.Events.FireCommand(text);
            }
            else if (!POP3Client.ReplyPending) {
                POP3Client.ReplyPending = true;
                if (POP3Client.FLog != null) POP3Client.FLog.Add("S: " + Info);
                if (POP3Client.Events != null) POP3Client.Events.FireCommandReply(POP3Client.LastCommand, Info);
            }
            else {
                if (POP3Client.FLog != null) {
                    // Outside a RETR body each line is logged as is. Inside one, each line adds
                    // its length plus 2, and the lone "." terminator writes the total: lines "abc"
                    // and "de" add 5 and 4, giving "[message data 9 bytes]", and counting then
                    // stops.
                    if (POP3Client.PendingDataBytes < 0L) POP3Client.FLog.Add("S: " + Info);
                    else if (Info == new string('.', 1)) {
                        text = "S: [message data " + ValueUtilities.LongToString(POP3Client.PendingDataBytes) + " bytes]";
                        POP3Client.FLog.Add(text);
                        POP3Client.FLog.Add("S: " + Info);
                        POP3Client.PendingDataBytes = -1L;
                    }
                    else POP3Client.PendingDataBytes = POP3Client.PendingDataBytes + ((Info == null) ? 0 : Info.Length + 2);
                }

                // Reply data events receive every line, including body lines that the log only
                // counts.
                if (POP3Client.Events != null) POP3Client.Events.FireCommandReplyData(POP3Client.LastCommand, Info);
            }
        }

        /// <summary>
        /// Validates a method list for the Authentications setting: trims entries, skips blank
        /// ones, upper-cases the rest, and throws for an empty result or for a name other than APOP
        /// or USER for which no SASL client can be created. Example: " apop, ,user " becomes
        /// "APOP,USER".
        /// </summary>
        protected internal string NormalizeAuthList(string list)
        {
            string[] methods;
            string method;
            int count;
            TElSASLClient saslClient;
            string result;
            method = SBStrUtils.__Global.StringTrim(list);
            if (ValueUtilities.IsNullOrEmptyString(method)) ValueUtilities.ThrowWithCode(1048577, "No authentication method(s) specified");
            methods = SBStrUtils.__Global.StringSplit(method, ',', true);
            count = ((methods == null) ? 0 : methods.Length);
            result = ValueUtilities.Empty();
            for (int index = 0; index < count; index += 1) {
                method = SBStrUtils.__Global.StringTrim(methods[index]);
                if (ValueUtilities.IsNullOrEmptyString(method)) continue;
                if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "APOP") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "USER")) {
                    // Probe only: the created SASL client is disposed right away, and a null
                    // result is the sign of an unsupported name.
                    saslClient = SBSASL.__Global.CreateSASLClient(method);
                    if ((saslClient == null)) ValueUtilities.ThrowFormattedWithCode(1048577, "The following authentication method is not supported: {0}", new object[]{method});
                    object obj = saslClient;
                    ValueUtilities.DisposeAndNull(ref obj);
                    saslClient = (TElSASLClient)obj;
                }

                if (ValueUtilities.IsNullOrEmptyString(result)) result = SBStrUtils.__Global.StringToUpper(method);
                else result = result + "," + SBStrUtils.__Global.StringToUpper(method);
            }

            // Reached when every entry was blank, as in ",,".
            if (ValueUtilities.IsNullOrEmptyString(result)) ValueUtilities.ThrowWithCode(1048577, "No authentication method(s) specified");
            return result;
        }

        /// <summary>
        /// Maps the SessionLogDetails text to its number; an empty value counts as "default" and
        /// unknown text throws. FormatLogDetails does the reverse and returns an empty string for
        /// numbers outside 0 to 2.
        /// </summary>
        protected internal int ParseLogDetails(string value)
        {
            int result = 0;
            if (ValueUtilities.EqualsIgnoreCase(value, "none")) result = 0;
            else if (ValueUtilities.IsNullOrEmptyString(value) || ValueUtilities.EqualsIgnoreCase(value, "default")) result = 1;
            else if (ValueUtilities.EqualsIgnoreCase(value, "full")) result = 2;
            else ValueUtilities.ThrowWithCode(1048580, "Invalid value");
            return result;
        }

        protected internal string FormatLogDetails(int value)
        {
            string result = "";
            switch (value) {
                case 0:
                    result = "none";
                    break;
                case 1:
                    result = "default";
                    break;
                case 2:
                    result = "full";
                    break;
                default:
                    result = "";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Handles the POP3 configuration names case-insensitively and passes any other name to the
        /// base settings.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            Pop3Session POP3Client = this;
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "Authentications")) result = POP3Client.AuthMethods;
            else if (ValueUtilities.EqualsIgnoreCase(name, "MaxLineLength")) result = POP3Client.GetConverter().FormatLong(POP3Client.MaxLineLength);
            else if (ValueUtilities.EqualsIgnoreCase(name, "RequestUIDs")) result = POP3Client.GetConverter().FormatBool(POP3Client.RequestUids);
            else if (ValueUtilities.EqualsIgnoreCase(name, "SessionLogDetails")) result = POP3Client.FormatLogDetails(POP3Client.LogDetails);
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) result = POP3Client.GetConverter().FormatString(POP3Client.TempPath);
            else result = base.GetConfig(name);
            return result;
        }

        protected internal override void SetConfig(string name, string value)
        {
            Pop3Session POP3Client = this;
            // Authentications goes through NormalizeAuthList before replacing AuthMethods, so a
            // bad list throws and leaves the old one; MaxLineLength reaches only a native client
            // created by a later Connect.
            if (ValueUtilities.EqualsIgnoreCase(name, "Authentications")) POP3Client.AuthMethods = POP3Client.NormalizeAuthList(value);
            else if (ValueUtilities.EqualsIgnoreCase(name, "MaxLineLength")) POP3Client.MaxLineLength = POP3Client.GetConverter().ParseIntValue(value);
            else if (ValueUtilities.EqualsIgnoreCase(name, "RequestUIDs")) POP3Client.RequestUids = POP3Client.GetConverter().ParseBoolValue(value);
            else if (ValueUtilities.EqualsIgnoreCase(name, "SessionLogDetails")) POP3Client.LogDetails = POP3Client.ParseLogDetails(value);
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) POP3Client.TempPath = POP3Client.GetConverter().FormatRaw(value);
            else base.SetConfig(name, value);
        }

        /// <summary>
        /// Base state is cleared first, then the POP3 defaults are restored, which also closes any
        /// open connection.
        /// </summary>
        protected internal override void ClearState()
        {
            Pop3Session POP3Client = this;
            base.ClearState();
            POP3Client.ResetState2();
        }

        /// <summary>
        /// The owner becomes the event sink only if it implements IAuthProtocolEvents. The byte
        /// counters are attached once here and read FClient at call time, so they follow every
        /// reconnect.
        /// </summary>
        public Pop3Session(object owner, object context) : base(owner, context)
        {
            Pop3Session POP3Client = this;
            if (owner is IAuthProtocolEvents) POP3Client.Events = (IAuthProtocolEvents)owner;
            POP3Client.FClient = null;
            POP3Client.FLog = null;
            POP3Client.CertificateHandle = null;
            POP3Client.MessageList = new EntryCollection();
            POP3Client.Tracker = new Pop3ServerState();
            POP3Client.HandshakeData.SentBytesHandler += new SenderLengthHandler(POP3Client.CountBytesSent);
            POP3Client.HandshakeData.ReceivedBytesHandler += new SenderLengthHandler(POP3Client.CountBytesReceived);
            // CloseSession inside the reset returns at once here because FClient is still null.
            POP3Client.ResetState2();
        }

        /// <summary>
        /// Closes silently, then releases owned objects in a finally block so they are released
        /// even if closing fails.
        /// </summary>
        public override void DisposeManaged()
        {
            Pop3Session POP3Client = this;
            try {
                POP3Client.Disconnect(true);
            }
            finally {
                object obj = POP3Client.Tracker;
                ValueUtilities.DisposeAndNull(ref obj);
                POP3Client.Tracker = (Pop3ServerState)obj;
                obj = POP3Client.CertificateHandle;
                ValueUtilities.DisposeAndNull(ref obj);
                POP3Client.CertificateHandle = (MimeMessage)obj;
                obj = POP3Client.MessageList;
                ValueUtilities.DisposeAndNull(ref obj);
                POP3Client.MessageList = (EntryCollection)obj;
                base.DisposeManaged();
            }
        }

        /// <summary>
        /// Registration and unregistration both go through the shared factory instance.
        /// </summary>
        public static void RegisterComponent()
        {
            RegisterSettings(Pop3Session.Pop3SessionFactory.Instance6);
        }

        public static void UnregisterComponent()
        {
            UnregisterSettings(Pop3Session.Pop3SessionFactory.Instance6);
        }

        /// <summary>
        /// Connects and authenticates in one call. Throws for an empty address or when a native
        /// client already exists. If Open fails, the partly built client is torn down silently,
        /// errors from that cleanup are ignored, and the original error goes to RethrowIfError.
        /// </summary>
        public void Connect(string address, int port)
        {
            Pop3Session POP3Client = this;
            if (ValueUtilities.IsNullOrEmptyString(address)) ValueUtilities.ThrowWithCode(1048577, "No address specified");
            if ((POP3Client.FClient != null)) ValueUtilities.ThrowWithCode(1048579, "The component is already connected");
            POP3Client.CreateClient(address, port);
            POP3Client.RaiseIntercept(0, "POP3Client.BeforeConnect.Client", POP3Client.FClient);
            try {
                POP3Client.FClient.Open();
            }
            catch(System.Exception ex) {
                try { POP3Client.Disconnect(true); } catch(System.Exception) { }
                StreamUtils.RethrowIfError(ex);
            }

            // After a successful Open, handshake data and server state are captured before the
            // AfterConnect intercept point and login.
            POP3Client.CaptureResponse();
            POP3Client.Tracker.Update(POP3Client.FClient);
            POP3Client.RaiseIntercept(0, "POP3Client.AfterConnect.Client", POP3Client.FClient);
            POP3Client.Authenticate();
            POP3Client.RaiseIntercept(0, "POP3Client.AfterLogin.Client", POP3Client.FClient);
        }

        /// <summary>
        /// index is a position in MessageList, not a server message number. The entry is removed
        /// locally after the server call, so later positions shift down: with numbers [1,2,3],
        /// DeleteMessage(0) deletes message 1 and index 0 then refers to message 2.
        /// </summary>
        public void DeleteMessage(int index)
        {
            Pop3Session POP3Client = this;
            POP3Client.EnsureConnected();
            int messageNumber;
            messageNumber = POP3Client.MessageList.GetItemAt(index).MessageNumber;
            POP3Client.FClient.DeleteMessage(messageNumber);
            POP3Client.MessageList.RemoveAt(index);
        }

        public void CloseSession()
        {
            Pop3Session POP3Client = this;
            POP3Client.Disconnect(false);
        }

        /// <summary>
        /// Rebuilds MessageList from the server's size list; the list is cleared before the
        /// connection check, so it is left empty when not connected. UIDs are fetched only when
        /// RequestUIDs is set and the server supports UIDL, and are assigned by list position.
        /// </summary>
        public void RefreshMessageList()
        {
            Pop3Session POP3Client = this;
            TSBPOP3MessageSize[] sizes = null;
            TSBPOP3MessageID[] ids = null;
            POP3Client.MessageList.Clear();
            POP3Client.EnsureConnected();
            int index;
            Pop3MessageInfoCore info;
            try {
                POP3Client.FClient.GetMessageList(ref sizes);
            }
            catch(System.Exception ex) {
                StreamUtils.RethrowIfError(ex);
            }

            if ((sizes != null)) {
                for (index = 0; index < sizes.Length; index += 1) {
                    info = new Pop3MessageInfoCore();
                    // The server message number used later by the delete and download calls,
                    // alongside the size the server reported.
                    info.MessageNumber = sizes[index].Index;
                    info.Size = sizes[index].Size;
                    POP3Client.MessageList.AppendReference(info);
                }
            }

            if (POP3Client.RequestUids && POP3Client.FClient.ExtUIDLSupported) {
                POP3Client.FClient.GetMessageIDList(ref ids);
                if ((ids != null)) {
                    for (index = 0; index < ids.Length; index += 1) {
                        POP3Client.MessageList.GetItemAt(index).Uid = ids[index].ID;
                    }
                }
            }
        }

        public void SendPing()
        {
            Pop3Session POP3Client = this;
            POP3Client.EnsureConnected();
            POP3Client.FClient.Ping();
        }

        /// <summary>
        /// Writes the message at list position index into a new file; the file stream is disposed
        /// even when the download fails. Library errors pass through unchanged and others go to
        /// RethrowIfError.
        /// </summary>
        public void DownloadMessageTo(int index, string fileName)
        {
            Pop3Session POP3Client = this;
            POP3Client.EnsureConnected();
            try {
                Stream stream = StreamUtils.CreateWriteStream(fileName);
                try {
                    POP3Client.FClient.ReceiveMessage(POP3Client.MessageList.GetItemAt(index).MessageNumber, stream);
                }
                finally {
                    object obj = stream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    stream = (Stream)obj;
                }
            }
            catch(SecureBlackboxErrorBase) {
                throw;
            }
            catch(System.Exception ex) {
                StreamUtils.RethrowIfError(ex);
            }
        }

        /// <summary>
        /// Downloads and parses the message at position index and stores the result as Certificate.
        /// The previous message is released first, so a failed download does not keep it. With
        /// TempPath set, the raw message is buffered in a GUID-named file that is deleted whether
        /// parsing succeeds or not; otherwise it is buffered in memory.
        /// </summary>
        public void SaveMessage(int index)
        {
            Pop3Session POP3Client = this;
            string tempFile;
            MailLoader loader;
            Stream stream;
            object obj = POP3Client.CertificateHandle;
            ValueUtilities.DisposeAndNull(ref obj);
            POP3Client.CertificateHandle = (MimeMessage)obj;
            POP3Client.EnsureConnected();
            if (!ValueUtilities.IsNullOrEmptyString(POP3Client.TempPath)) {
                tempFile = SBStrUtils.__Global.PathConcatenate(POP3Client.TempPath, SBUtils.__Global.GenerateGUID());
                try {
                    POP3Client.DownloadMessageTo(index, tempFile);
                    loader = new MailLoader(null, null);
                    try {
                        loader.LoadFile(tempFile);
                        POP3Client.SetCertificate(loader.State);
                    }
                    finally {
                        obj = loader;
                        ValueUtilities.DisposeAndNull(ref obj);
                        loader = (MailLoader)obj;
                    }
                }
                finally {
                    ValueUtilities.TryDeleteFile(tempFile);
                }
            }
            else {
                stream = new MemoryStream();
                try {
                    POP3Client.ReceiveMessageTo(index, stream);
                    // Rewound so the loader reads from the start of what was written.
                    SBStreams.__Global.StreamRewind(stream);
                    loader = new MailLoader(null, null);
                    try {
                        loader.LoadFromStream2(stream);
                        // CertificateHandle was released at the start, so SetCertificate creates a
                        // new session-owned MimeMessage and fills it from loader.State with
                        // CopyFrom.
                        POP3Client.SetCertificate(loader.State);
                    }
                    finally {
                        obj = loader;
                        ValueUtilities.DisposeAndNull(ref obj);
                        loader = (MailLoader)obj;
                    }
                }
                finally {
                    obj = stream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    stream = (Stream)obj;
                }
            }
        }

        /// <summary>
        /// Streams the message at position index into a stream owned by the caller, which this
        /// method does not dispose.
        /// </summary>
        public void ReceiveMessageTo(int index, Stream stream)
        {
            Pop3Session POP3Client = this;
            POP3Client.EnsureConnected();
            try {
                POP3Client.FClient.ReceiveMessage(POP3Client.MessageList.GetItemAt(index).MessageNumber, stream);
            }
            catch(System.Exception ex) {
                StreamUtils.RethrowIfError(ex);
            }
        }

        /// <summary>
        /// Returns the message at position index as a byte array, buffered through a memory stream
        /// that is disposed afterwards.
        /// </summary>
        public byte[] ReadMessage(int index)
        {
            Pop3Session POP3Client = this;
            Stream stream;
            byte[] result;
            POP3Client.EnsureConnected();
            result = null;
            try {
                stream = new MemoryStream();
                try {
                    POP3Client.FClient.ReceiveMessage(POP3Client.MessageList.GetItemAt(index).MessageNumber, stream);
                    result = StreamUtils.ReadAllBytes(stream);
                }
                finally {
                    object obj = stream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    stream = (Stream)obj;
                }
            }
            catch(SecureBlackboxErrorBase) {
                throw;
            }
            catch(System.Exception ex) {
                StreamUtils.RethrowIfError(ex);
            }

            return result;
        }

        /// <summary>
        /// Restores messages marked for deletion on the server, then rebuilds MessageList, because
        /// DeleteMessage had already removed them locally.
        /// </summary>
        public void UndeleteAll()
        {
            Pop3Session POP3Client = this;
            POP3Client.EnsureConnected();
            POP3Client.FClient.Undelete();
            POP3Client.RefreshMessageList();
        }

        public string GetAccessToken()
        {
            Pop3Session POP3Client = this;
            string result;
            result = POP3Client.AccessToken;
            return result;
        }

        public MimeMessage GetCertificate()
        {
            Pop3Session POP3Client = this;
            MimeMessage result;
            result = POP3Client.CertificateHandle;
            return result;
        }

        public EntryCollection GetMessages()
        {
            Pop3Session POP3Client = this;
            EntryCollection result;
            result = POP3Client.MessageList;
            return result;
        }

        public string GetPassword()
        {
            Pop3Session POP3Client = this;
            string result;
            result = POP3Client.PlainPassword;
            return result;
        }

        public Pop3ServerState GetTracker()
        {
            Pop3Session POP3Client = this;
            Pop3ServerState result;
            result = POP3Client.Tracker;
            return result;
        }

        /// <summary>
        /// While connected with a log, returns the live transcript; otherwise the text saved by the
        /// last Disconnect.
        /// </summary>
        public string GetLogText()
        {
            Pop3Session POP3Client = this;
            string result;
            if ((POP3Client.FLog != null)) POP3Client.LogText = POP3Client.FLog.Text;
            result = POP3Client.LogText;
            return result;
        }

        public string GetUserName()
        {
            Pop3Session POP3Client = this;
            string result;
            result = POP3Client.LoginName;
            return result;
        }

        public void SetAccessToken(string value)
        {
            Pop3Session POP3Client = this;
            POP3Client.AccessToken = value;
        }

        /// <summary>
        /// Assigning the instance already held does nothing; null releases the held message; any
        /// other value is copied with CopyFrom into a session-owned MimeMessage created on first
        /// use, so value itself is never stored.
        /// </summary>
        public void SetCertificate(MimeMessage value)
        {
            Pop3Session POP3Client = this;
            if (!ReferenceEquals(value, POP3Client.CertificateHandle)) {
                if ((value == null)) {
                    object obj = POP3Client.CertificateHandle;
                    ValueUtilities.DisposeAndNull(ref obj);
                    POP3Client.CertificateHandle = (MimeMessage)obj;
                }
                else {
                    if ((POP3Client.CertificateHandle == null)) POP3Client.CertificateHandle = new MimeMessage();
                    POP3Client.CertificateHandle.CopyFrom( value);
                }
            }
        }

        /// <summary>
        /// Stored for the next Authenticate and also pushed to a live native client; Authenticate
        /// sets the native password again on every attempt.
        /// </summary>
        public void SetPassword(string value)
        {
            Pop3Session POP3Client = this;
            POP3Client.PlainPassword = value;
            if ((POP3Client.FClient != null)) POP3Client.FClient.Password = value;
        }

        public void SetUserName(string value)
        {
            Pop3Session POP3Client = this;
            POP3Client.LoginName = value;
            if ((POP3Client.FClient != null)) POP3Client.FClient.Username = value;
        }

        public MimeMessage Certificate
        {
            get {
                Pop3Session POP3Client = this;
                return POP3Client.GetCertificate();
            }
            set {
                Pop3Session POP3Client = this;
                POP3Client.SetCertificate(value);
            }
        }

        public EntryCollection Messages
        {
            get {
                Pop3Session POP3Client = this;
                return POP3Client.GetMessages();
            }
        }

        public string Password
        {
            get {
                Pop3Session POP3Client = this;
                return POP3Client.GetPassword();
            }
            set {
                Pop3Session POP3Client = this;
                POP3Client.SetPassword(value);
            }
        }

        public Pop3ServerState StateTracker
        {
            get {
                Pop3Session POP3Client = this;
                return POP3Client.GetTracker();
            }
        }

        public string UserName
        {
            get {
                Pop3Session POP3Client = this;
                return POP3Client.GetUserName();
            }
            set {
                Pop3Session POP3Client = this;
                POP3Client.SetUserName(value);
            }
        }

        /// <summary>
        /// The factory singleton also serves as this component's value converter for parsing and
        /// formatting config values.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return Pop3Session.Pop3SessionFactory.Instance6;
        }

        public static void RegisterSettings(ComponentBase.ValueConverter converter)
        {
            TlsClientSettingsBase.ClientHelper.Instance2.Open2();
        }

        public static void UnregisterSettings(ComponentBase.ValueConverter converter)
        {
            TlsClientSettingsBase.ClientHelper.Instance2.Close2();
        }

        /// <summary>
        /// Case-insensitive membership tests over the two method arrays; a null array behaves as
        /// empty.
        /// </summary>
        internal static bool ContainsClientMethod( ref AuthMethodState state, string method)
        {
            int count = (state.ClientMethods == null) ? 0 : state.ClientMethods.Length;
            for (int index = 0; index < count; index += 1) {
                if (ValueUtilities.EqualsIgnoreCase(method, state.ClientMethods[index])) return true;
            }

            return false;
        }

        internal static bool ContainsServerMethod( ref AuthMethodState state, string method)
        {
            int count = (state.ServerMethods == null) ? 0 : state.ServerMethods.Length;
            for (int index = 0; index < count; index += 1) {
                if (ValueUtilities.EqualsIgnoreCase(method, state.ServerMethods[index])) return true;
            }

            return false;
        }

        /// <summary>
        /// Client preference wins: scans ClientMethods in order and returns the first one the
        /// server lists, or an empty string when none match.
        /// </summary>
        internal static string PickAuthMethod( ref AuthMethodState state)
        {
            int count = (state.ClientMethods == null) ? 0 : state.ClientMethods.Length;
            for (int index = 0; index < count; index += 1) {
                if (ContainsServerMethod( ref state, state.ClientMethods[index])) {
                    return state.ClientMethods[index];
                }
            }

            return ValueUtilities.Empty();
        }

        /// <summary>
        /// Singleton factory that creates Pop3Session instances and reports the component type for
        /// registration.
        /// </summary>
        public class Pop3SessionFactory : ClientHelper
        {
            public static readonly Pop3SessionFactory Instance6;

            protected internal Pop3SessionFactory()
            {
            }

            static Pop3SessionFactory()
            {
                Instance6 = new Pop3SessionFactory();
            }

            public override Type GetComponentType()
            {
                return typeof(Pop3Session);
            }

            public override object CreateComponent(object owner, object context)
            {
                return new Pop3Session(owner, context);
            }

            public override void Open2()
            {
                Pop3Session.RegisterSettings(this);
            }

            public override void Close2()
            {
                Pop3Session.UnregisterSettings(this);
            }
        }

        /// <summary>
        /// Both method lists for one Authenticate call, passed by ref to the static helpers;
        /// ServerMethods is set once and ClientMethods on every pass.
        /// </summary>
        internal struct AuthMethodState
        {
            public string[] ClientMethods;

            public string[] ServerMethods;
        }
    }
}
