/*
 * Runs a POP3 mail session over a wrapped client object: Connect builds, configures, opens and
 * logs in the client, and a cached message list maps positions to server message numbers. Each
 * message operation checks for a client through EnsureConnected before using it. Disconnect or
 * Dispose frees the client and empties the caches. Client callbacks for TLS, progress, errors and
 * the command log go to the owner's event sink when the owner implements it. Named settings read
 * and write the authentication list, line limit, UID request and temp folder.
 */
using System;
using System.IO;

namespace App.Events {

    public class Pop3Session : ComponentBase
    {
        /// <summary>
        /// The owner cast to the event interface, or null when the owner does not implement it.
        /// Every Raise/Handle method checks it before firing.
        /// </summary>
        protected internal IFtpClientEvents EventSink;
        /// <summary>
        /// TLS options taken from a parsed message by RetrieveMessage. They are freed when a client
        /// is prepared and at the start of each RetrieveMessage.
        /// </summary>
        protected internal TlsOptions TlsConfig;
        /// <summary>
        /// RefreshMessageList fills this cache. Positions in it are the index arguments of the
        /// message methods, and each entry's MessageNumber is what gets sent to the server.
        /// </summary>
        protected internal MessageList MessageCache;
        /// <summary>
        /// LastCommand and AwaitingReply let the log callback pair each received line with the
        /// command that produced it.
        /// </summary>
        protected internal string LastCommand;
        protected internal bool AwaitingReply;
        protected internal string PasswordText;
        protected internal Pop3Capabilities CapabilityCache;
        protected internal string UserNameText;
        /// <summary>
        /// Comma-separated method list in priority order, with the first entry ranked highest. When
        /// set as a setting, it is stored through NormalizeAuthentications.
        /// </summary>
        protected internal string AuthMethods;
        protected internal int MaxLineLength;
        protected internal bool RequestUids;
        protected internal string TempFolder;

        /// <summary>
        /// Null whenever there is no connection. Connect refuses to run while it is set, and
        /// Disconnect frees it and sets it back to null.
        /// </summary>
        protected internal SBPOP3Client.TElPOP3Client FClient;
        /// <summary>
        /// When ProxyType is 3, copies the tunnel's response headers and body into the proxy
        /// settings. In every case it then records connection details from the client.
        /// </summary>
        protected internal void CaptureTunnelResponse()
        {
            if (this.Proxy.ProxyType == 3)
            {
                this.Proxy.ResponseHeaders = FClient.WebTunnelResponseHeaders.Text;
                this.Proxy.ResponseBody = FClient.WebTunnelResponseBody;
            }
            this.ConnectionInfo.TakeInfo(FClient, this.SocketSettings);
        }

        /// <summary>
        /// Translates AuthMethods into client switches. All three authorization flags and the SASL
        /// mechanisms are cleared first, so nothing from an earlier setup survives. Each entry gets
        /// a priority of count minus its position, so earlier entries rank higher. With the default
        /// "APOP,USER,DIGEST-MD5,CRAM-MD5", APOP gets 4, USER 3, DIGEST-MD5 2 and CRAM-MD5 1.
        /// </summary>
        protected internal void ApplyAuthentications()
        {
            int index;
            int count;
            string[] methods = null;
            
            if (FClient == null)
            {
                return;
            }

            FClient.set_Authorization(1 ,false);
            FClient.set_Authorization(2 ,false);
            FClient.set_Authorization(4 ,false);
            FClient.ClearSASLMechanisms();
            methods = SBStrUtils.__Global.StringSplit(AuthMethods, ',');
            count = methods != null ? methods.Length : 0;
            for (index = 0; index < count; index++)
            {
                string method = methods[index];
                // Entries set through the Authentications setting are already upper-cased by
                // NormalizeAuthentications, matching the upper-case literals compared here.
                if (SBStrUtils.__Global.StringEquals(method, "USER"))
                {
                    FClient.set_Authorization(1 ,true);
                    FClient.set_AuthorizationPriorities(1 ,count - index);
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(method, "APOP"))
                    {
                        FClient.set_Authorization(2 ,true);
                        FClient.set_AuthorizationPriorities(2 ,count - index);
                    }
                    else
                    {
                        // Any entry other than USER and APOP is treated as a SASL mechanism. Flag
                        // 4 is switched on once and takes the priority of the first such entry;
                        // for example, DIGEST-MD5 at position 2 of 4 gives it 2. Each mechanism is
                        // then enabled and ranked by its own position.
                        if (!FClient.get_Authorization(4))
                        {
                            FClient.set_Authorization(4 ,true);
                            FClient.set_AuthorizationPriorities(4 ,count - index);
                        }
                        FClient[method] = true;
                        FClient.set_SASLMechanismPriorities(method, count - index);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a fresh client for one connection. The TLS options are freed, capabilities reset
        /// and the message cache emptied, so no data from an earlier session remains. Event
        /// handlers are attached before the TLS, authentication and socket settings are applied;
        /// the client is not opened here.
        /// </summary>
        protected internal void PrepareClient(string address, int port)
        {
            var self = this;

            object config = TlsConfig;
            KmipErrors.FreeAndNil(ref config);
            TlsConfig = (TlsOptions) config;

            CapabilityCache.Reset();

            MessageCache.Clear();

            FClient = new SBPOP3Client.TElPOP3Client();
            self.SetupTLSClientEvents(FClient);
            FClient.OnError += new SBUtils.TSBErrorEvent(HandleError);
            FClient.OnLog += new SBPOP3Client.TSBPOP3LogEvent(tsbPOP3LogEventCallback);
            FClient.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
            FClient.Address = address;
            FClient.AutoCAPA = SBPOP3Client.TSBPOP3AutoCAPAMode.capaBoth;
            FClient.MaxLineLength = MaxLineLength;
            FClient.Port = port;
            self.ApplyTLSClientSettings(FClient);

            // Mode 0 picks by port: 995 gets implicit TLS and any other port stays plain. Mode 1
            // forces plain, mode 2 selects explicit mode and mode 3 implicit mode. Any other value
            // leaves UseSSL and SSLMode as the new client has them.
            switch (this.TlsBaseSettings.TlsMode)
            {
                case 0 :
                    if (port == 995)
                    {
                        FClient.UseSSL = true;
                        FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
                    }
                    else
                    {
                        FClient.UseSSL = false;
                    }

                    break;
                case 1 :
                    FClient.UseSSL = false;

                    break;
                case 2 :
                    FClient.UseSSL = true;
                    FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;

                    break;
                case 3 :
                    FClient.UseSSL = true;
                    FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
                    break;
            }

            self.ApplyAuthentications();
            self.ApplySocketSettings();
        }

        /// <summary>
        /// Each message operation calls this before using the client. It raises error 1048579 while
        /// FClient is null.
        /// </summary>
        protected internal void EnsureConnected()
        {
            if (FClient == null)
            {
                KmipErrors.RaiseError(1048579, "The client is not connected");
            }
        }

        /// <summary>
        /// These overrides pass TLS and signing callbacks to the sink unchanged and do nothing
        /// without a sink. The array arguments let the sink hand back accept or abort decisions.
        /// </summary>
        protected internal override void RaiseExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (EventSink != null)
            {
                EventSink.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
            }
        }

        protected internal override void RaiseTlsCertValidate(string serverHost, string serverIp, bool[] accept)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSCertValidate(serverHost, serverIp, accept);
            }
        }

        protected internal override void RaiseTlsCertNeeded(string host, string caNames)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSCertNeeded(host, caNames);
            }
        }

        protected internal override void RaiseTlsPsk(string host, string hint)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSPSK(host, hint);
            }
        }

        protected internal override void RaiseTlsHandshake(string host, bool[] abort)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSHandshake(host, abort);
            }
        }

        protected internal override void RaiseTlsEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
            }
        }

        protected internal override void RaiseTlsShutdown(string host)
        {
            if (EventSink != null)
            {
                EventSink.FireTLSShutdown(host);
            }
        }

        /// <summary>
        /// Certificate status has no event of its own, so it is sent as a notification whose text
        /// joins status and details with a semicolon; "good" and "ok" become "good;ok".
        /// </summary>
        protected internal override void RaiseTlsCertificateStatus(string status, string details)
        {
            if (EventSink != null)
            {
                EventSink.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
            }
        }

        /// <param name="sender">Event source</param>
        protected internal long GetBytesSent(object  sender)
        {
            // The byte counters report 0 when no client exists, so they can be read before Connect
            // and after Disconnect.
            return  FClient == null ? 0 : FClient.TotalBytesSent;
        }

        /// <param name="sender">Event source</param>
        protected internal long GetBytesReceived(object  sender)
        {
            return  FClient == null ? 0 : FClient.TotalBytesReceived;
        }

        /// <param name="sender">Event source</param>
        protected internal void HandleProgress(object  sender, long total, long current, ref bool cancel)
        {
            // The ref flag is wrapped in an array for the sink and read back afterwards, so a
            // change the sink makes reaches the client.
            if (EventSink != null)
            {
                bool[] cancelFlags = KmipErrors.ToBoolArray(cancel);
                EventSink.FireProgress(total, current, cancelFlags);
                cancel = KmipErrors.FromBoolArray(cancelFlags);
            }
        }

        /// <param name="sender">Event source</param>
        protected internal void HandleError(object  sender, int errorCode, bool fatal, bool remote)
        {
            // Only the error code is forwarded, with empty text.
            if (this.EventSink != null)
            {
                EventSink.FireError(errorCode, "");
            }
        }

        /// <summary>
        /// Turns the client log into command events. A sent line records the command and fires
        /// Command. The first received line after it fires CommandReply, and later received lines
        /// fire CommandReplyData with the same command. Without a sink it returns before touching
        /// this state.
        /// </summary>
        protected internal void tsbPOP3LogEventCallback(object Sender, SBPOP3Client.TSBPOP3LogDirection Direction, string Info)
        {
            var self = this;

            if (EventSink == null)
            {
                return;
            }
            
            if (Direction == SBPOP3Client.TSBPOP3LogDirection.popSent)
            {
                AwaitingReply = false;
                LastCommand = Info;
                self.EventSink.FireCommand(Info);
            }
            else
            {
                if (!AwaitingReply)
                {
                    AwaitingReply = true;
                    EventSink.FireCommandReply(LastCommand, Info);
                }
                else
                {
                    EventSink.FireCommandReplyData(LastCommand, Info);
                }
            }
        }

        /// <summary>
        /// Validates and canonicalizes a comma-separated method list. Entries are trimmed and empty
        /// ones skipped. Anything other than APOP or USER must be a name for which a SASL client
        /// can be created, or an error is raised. The result is upper-case and comma-joined, so "
        /// apop, ,user " becomes "APOP,USER". Input that leaves no entry raises "No authentication
        /// method(s) specified".
        /// </summary>
        protected internal string NormalizeAuthentications(string value)
        {
            int index;
            int count;
            string result;
            string[] methods;

            string method = SBStrUtils.__Global.StringTrim(value);
            if (KmipErrors.IsEmpty(method))
            {
                KmipErrors.RaiseError(1048577, "No authentication method(s) specified");
            }

            methods = SBStrUtils.__Global.StringSplit(method, ',', true);
            count = methods != null ? methods.Length : 0;
            result = KmipErrors.EmptyString();
            for (index = 0; index < count; index++)
            {
                method = SBStrUtils.__Global.StringTrim(methods[index]);

                if (KmipErrors.IsEmpty(method))
                {
                    continue;
                }
                
                if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "APOP") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "USER"))
                {
                    SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(method);
                    if (saslClient == null)
                    {
                        KmipErrors.RaiseErrorFormat(1048577, "The following authentication method is not supported: {0}", new object[] { method });
                    }

                    // The SASL client is created only as an existence check and is freed right
                    // away.
                    object client = saslClient;
                    KmipErrors.FreeAndNil(ref client);
                    saslClient = (SBSASL.TElSASLClient) client;
                }

                
                if(KmipErrors.IsEmpty(result))
                {
                    result = SBStrUtils.__Global.StringToUpper(method);
                }
                else
                {
                    result = result + "," + SBStrUtils.__Global.StringToUpper(method);
                }
                
            }

            if (KmipErrors.IsEmpty(result))
            {
                KmipErrors.RaiseError(1048577, "No authentication method(s) specified");
            }
            
            return result;
        }

        /// <summary>
        /// Handles four names itself and defers every other name to the base. The factory formats
        /// MaxLineLength and RequestUIDs and encodes TempPath.
        /// </summary>
        protected internal override string GetSetting(string name)
        {
            if (KmipErrors.SameText(name, "Authentications"))
            {
                return AuthMethods;
            }

            if (KmipErrors.SameText(name, "MaxLineLength"))
            {
                return GetFactory().IntToString(MaxLineLength);
            }

            if (KmipErrors.SameText(name, "RequestUIDs"))
            {
                return GetFactory().BoolToString(RequestUids);
            }

            if (KmipErrors.SameText(name, "TempPath"))
            {
                return GetFactory().EncodeString(TempFolder);
            }

            return base.GetSetting(name);
        }

        /// <summary>
        /// Authentications goes through NormalizeAuthentications, so a bad list raises before the
        /// stored value changes. Authentications and MaxLineLength take effect at the next Connect,
        /// since PrepareClient reads them when building the client.
        /// </summary>
        protected internal override void SetSetting(string name, string value)
        {
            var self = this;
            
            if (KmipErrors.SameText(name, "Authentications"))
            {
                AuthMethods = self.NormalizeAuthentications(value);
            }
            else
            {
                if (KmipErrors.SameText(name, "MaxLineLength"))
                {
                    MaxLineLength = GetFactory().StringToInt(value);
                }
                else
                {
                    if (KmipErrors.SameText(name, "RequestUIDs"))
                    {
                        RequestUids = GetFactory().StringToBool(value);
                    }
                    else
                    {
                        if (KmipErrors.SameText(name, "TempPath"))
                        {
                            TempFolder = GetFactory().DecodeString(value);
                        }
                        else
                        {
                            base.SetSetting(name, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the session defaults: no client, an empty cache and credentials, the four-entry
        /// authentication list and a line length limit of 10000. It also wires the socket settings'
        /// byte counters to this session.
        /// </summary>
        public Pop3Session(object owner, object parent)
            : base(owner, parent)
        {
            if (owner is IFtpClientEvents)
            {
                EventSink = (IFtpClientEvents) (owner);
            }

            this.FClient = null;
            TlsConfig = null;
            MessageCache = new MessageList();
            LastCommand = KmipErrors.EmptyString();
            AwaitingReply = false;
            PasswordText = KmipErrors.EmptyString();
            CapabilityCache = new Pop3Capabilities();
            UserNameText = KmipErrors.EmptyString();
            // Once ApplyAuthentications assigns priorities, this order ranks APOP first and
            // CRAM-MD5 last.
            AuthMethods = "APOP,USER,DIGEST-MD5,CRAM-MD5";
            MaxLineLength = 10000;
            RequestUids = false;
            TempFolder = KmipErrors.EmptyString();

            this.SocketSettings.OnGetBytesSent += new LongResultHandler(GetBytesSent);
            this.SocketSettings.OnGetBytesReceived += new LongResultHandler(GetBytesReceived);
        }

        /// <summary>
        /// Disconnect runs inside try, so the capability snapshot, TLS options and message cache
        /// are freed and the base is disposed even when closing throws.
        /// </summary>
        public override void Dispose()
        {
            var self = this;
            try
            {
                self.Disconnect();
            }
            finally
            {
                object temp = CapabilityCache;
                KmipErrors.FreeAndNil(ref temp);
                CapabilityCache = (Pop3Capabilities) temp;
                temp = TlsConfig;
                KmipErrors.FreeAndNil(ref temp);
                TlsConfig = (TlsOptions) temp;
                temp = MessageCache;
                KmipErrors.FreeAndNil(ref temp);
                MessageCache = (MessageList) temp;
                base.Dispose();
            }
        }

        public static void RegisterComponent()
        {
            RegisterClass(Pop3SessionFactory.Instance);
        }
        
        public static void UnregisterComponent()
        {
            UnregisterClass(Pop3SessionFactory.Instance);
        }

        /// <summary>
        /// Order matters: the client is built and opened, then connection details and capabilities
        /// are captured, and only then are credentials set and Login called. If Open fails, the
        /// session disconnects first, ignoring errors from that, and then handles the original
        /// exception. The capability snapshot is taken twice, after open and again after login.
        /// </summary>
        public void Connect(string address, int port)
        {
            var self = this;

            if (KmipErrors.IsEmpty(address))
            {
                KmipErrors.RaiseError(1048577, "No address specified");
            }

            if (FClient != null)
            {
                KmipErrors.RaiseError(1048579, "The component is already connected");
            } 

            self.PrepareClient(address, port);
            self.FireHook(0, "POP3Client.BeforeConnect.Client", FClient);
            try
            {
                FClient.Open();
            }
            catch (System.Exception ex)
            {
                try { Disconnect(); } catch (System.Exception) { }
                Pop3Errors.HandleException(ex);
            }

            self.CaptureTunnelResponse();
            CapabilityCache.Update(FClient);
            self.FireHook(0, "POP3Client.AfterConnect.Client", FClient);
            FClient.Username = UserNameText;

            // A password starting with "oauth:" switches authentication to XOAUTH2 alone,
            // replacing what ApplyAuthentications set. The text after the six-character prefix is
            // sent as the token, so "oauth:abc" sends "abc".
            if (!SBStrUtils.__Global.StringStartsWith(PasswordText, "oauth:", true))
            {
                FClient.Password = PasswordText;
            }
            else
            {
                FClient.set_Authorization(1 ,false);
                FClient.set_Authorization(2 ,false);
                FClient.set_Authorization(4 ,true);
                FClient.ClearSASLMechanisms();
                FClient["XOAUTH2"] = true;
                FClient.Password = SBStrUtils.__Global.StringSubstring(PasswordText, KmipErrors.StringStartIndex() + 6);
            }

            // FireBeforeAuth fires after the credentials are assigned and before the login hook
            // and Login.
            if (EventSink != null)
            {
                EventSink.FireBeforeAuth();
            }

            try
            {
                self.FireHook(0, "POP3Client.BeforeLogin.Client", FClient);
                FClient.Login();
            }
            catch (System.Exception ex)
            {
                Pop3Errors.HandleException(ex);
            }
            
            CapabilityCache.Update(FClient);
            self.FireHook(0, "POP3Client.AfterLogin.Client", FClient);
        }

        /// <summary>
        /// Deletes by the server message number stored at that cache position, then drops the
        /// entry, so later positions shift down. With cached numbers 1,2,3, deleting index 0 marks
        /// message 1, and index 0 then refers to message 2.
        /// </summary>
        public void DeleteMessage(int index)
        {
            int messageNumber;

            var self = this;

            self.EnsureConnected();

            messageNumber = MessageCache.GetMessage(index).MessageNumber;
            FClient.DeleteMessage(messageNumber);
            MessageCache.RemoveAt(index);
        }

        /// <summary>
        /// Does nothing without a client. Capabilities and the message cache are cleared before
        /// closing. The finally block frees the client and nulls FClient even if closing fails,
        /// which lets Connect run again.
        /// </summary>
        public void Disconnect()
        {
            var self = this;

            if (FClient == null)
            {
                return;
            }

            CapabilityCache.Reset();
            MessageCache.Clear();
            try
            {
                try
                {
                    CachedData.Clear();
                    FClient.Close(false);
                }
                catch (System.Exception ex)
                {
                    Pop3Errors.HandleException(ex);
                }
            }
            finally
            {
                self.ClearConnectionInfo();
                object client = FClient;
                KmipErrors.FreeAndNil(ref client);
                FClient = (SBPOP3Client.TElPOP3Client) client;
            }
            
        }

        /// <summary>
        /// The cache is cleared before the connection check, so it ends up empty even when the
        /// check raises. Entries follow the returned size list in order. When RequestUids is set
        /// and the server supports UIDL, IDs are assigned to entries by the same position.
        /// </summary>
        public void RefreshMessageList()
        {
            var self = this;

            SBPOP3Client.TSBPOP3MessageSize[] sizes = null;
            SBPOP3Client.TSBPOP3MessageID[] ids = null;

            MessageCache.Clear();

            self.EnsureConnected();

            try
            {
                FClient.GetMessageList(ref sizes);
            }
            catch (System.Exception ex)
            {
                Pop3Errors.HandleException(ex);
            }

            if (sizes != null)
            {
                for (long index = 0; index < sizes.LongLength; index++)
                {
                    MessageInfo info = new MessageInfo();
                    info.MessageNumber = sizes[index].Index;
                    info.RawSize = sizes[index].Size;

                    MessageCache.AddItem(info);
                }
            }
            

            if (RequestUids && FClient.ExtUIDLSupported)
            {
                FClient.GetMessageIDList(ref ids);
                if (ids != null)
                {
                    for (long index = 0; index < ids.LongLength; index++)
                    {
                        MessageCache.GetMessage((int) index).UniqueId = ids[index].ID;
                    }
                }
            }
        }

        public void SendPing()
        {
            EnsureConnected();
            FClient.Ping();
        }

        /// <summary>
        /// Writes the message at that cache position into a new file stream, which is freed whether
        /// or not the transfer succeeds. Pop3Exception is rethrown as is; any other exception,
        /// including one from creating the file, goes through HandleException.
        /// </summary>
        public void DownloadMessageToFile(int index, string fileName)
        {
            var self = this;

            self.EnsureConnected();

            try
            {
                Stream stream = Pop3Errors.CreateFileStream(fileName);
                try
                {
                    FClient.ReceiveMessage(MessageCache.GetMessage(index).MessageNumber, stream);
                }
                finally
                {
                    object temp = stream;
                    KmipErrors.FreeAndNil(ref temp);
                    stream = (Stream) temp;
                }
            }
            catch (Pop3Exception)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Pop3Errors.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads a message to take its TLS options. The old options are freed first, so afterwards
        /// TlsConfig holds a copy of body.Message, or stays null if that is null. With TempFolder
        /// set, the message goes through a GUID-named file that is deleted afterwards; otherwise it
        /// is buffered in memory.
        /// </summary>
        public void RetrieveMessage(int index)
        {
            var self = this;

            string tempFile;
            MessageBody body;

            object config = TlsConfig;
            KmipErrors.FreeAndNil(ref config);
            TlsConfig = (TlsOptions) config;

            self.EnsureConnected();

            if (!KmipErrors.IsEmpty(TempFolder))
            {
                tempFile = SBStrUtils.__Global.PathConcatenate(TempFolder, SBUtils.__Global.GenerateGUID());
                try
                {
                    self.DownloadMessageToFile(index, tempFile);

                    body = new MessageBody(null, null);
                    try
                    {
                        body.LoadFromFile(tempFile);
                        self.SetTlsSettings(body.Message);
                    }
                    finally
                    {
                        object temp = body;
                        KmipErrors.FreeAndNil(ref temp);
                        body = (MessageBody) temp;
                    }
                }
                finally
                {
                    KmipErrors.DeleteFile(tempFile);
                }

                // Returns here so the in-memory path below runs only when no temp folder is set.
                return;
            }

            Stream stream = new MemoryStream();
            try
            {
                self.DownloadMessageToStream(index, stream);
                // Rewinding is needed because writing moves the memory stream's position to the
                // end of the data.
                SBStreams.__Global.StreamRewind(stream);
                body = new MessageBody(null, null);
                try
                {
                    body.LoadFromStream(stream);
                    self.SetTlsSettings(body.Message);
                }
                finally
                {
                    object temp = body;
                    KmipErrors.FreeAndNil(ref temp);
                    body = (MessageBody) temp;
                }
            }
            finally
            {
                object streamObject = stream;
                KmipErrors.FreeAndNil(ref streamObject);
                stream = (Stream) streamObject;
            }
        }

        /// <summary>
        /// The caller owns the stream; this method writes to it but does not free or rewind it.
        /// </summary>
        public void DownloadMessageToStream(int index, Stream stream)
        {
            var self = this;

            self.EnsureConnected();

            try
            {
                FClient.ReceiveMessage(MessageCache.GetMessage(index).MessageNumber, stream);
            }
            catch (System.Exception ex)
            {
                Pop3Errors.HandleException(ex);
            }
        }

        /// <summary>
        /// Buffers the message in a memory stream, converts it to a byte array and frees the
        /// stream. The final default return is reached only when HandleException returns without
        /// throwing.
        /// </summary>
        public byte[] DownloadMessageBytes(int index)
        {
            EnsureConnected();
            try
            {
                byte[] result;

                Stream stream = new MemoryStream();
                try
                {
                    FClient.ReceiveMessage(MessageCache.GetMessage(index).MessageNumber, stream);
                    result = Pop3Errors.StreamToBytes(stream);
                }
                finally
                {
                    object temp = stream;
                    KmipErrors.FreeAndNil(ref temp);
                    stream = (Stream) temp;
                }

                return result;
            }
            catch (Pop3Exception)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Pop3Errors.HandleException(ex);
            }
            return default(byte[]);
        }

        /// <summary>
        /// Sends the server's undelete and rebuilds the cache, so entries removed earlier by
        /// DeleteMessage can reappear with fresh positions.
        /// </summary>
        public void UndeleteMessages()
        {
            var self = this;

            EnsureConnected();
            FClient.Undelete();
            self.RefreshMessageList();
        }
        public TlsOptions GetTlsSettings()
        {
            return TlsConfig;
        }
        public MessageList GetMessages()
        {
            return MessageCache;
        }
        public string GetPassword()
        {
            return PasswordText;
        }
        public Pop3Capabilities GetCapabilities()
        {
            return CapabilityCache;
        }
        public string GetUsername()
        {
            return UserNameText;
        }
        /// <summary>
        /// The same reference does nothing, and null frees the held options. Otherwise the value is
        /// copied into an owned TlsOptions, created on first use, so the caller keeps the instance
        /// it passed.
        /// </summary>
        public void SetTlsSettings(TlsOptions value)
        {
            if ((object)value == (object)(TlsConfig))
            {
                return;
            }

            if (value == null)
            {
                object config = TlsConfig;
                KmipErrors.FreeAndNil(ref config);
                TlsConfig = (TlsOptions) config;
            }
            else
            {
                if (TlsConfig == null)
                {
                    TlsConfig = new TlsOptions();
                }

                TlsConfig.CopyFrom(value);
            }
        }
        /// <summary>
        /// Stored for the next Connect and also pushed to a live client. The "oauth:" prefix is
        /// interpreted only by Connect, not here.
        /// </summary>
        public void SetPassword(string value)
        {
            PasswordText = value;
            if (FClient != null)
            {
                FClient.Password = value;
            }
        }
        /// <summary>
        /// Stored for the next Connect and pushed to a live client at once.
        /// </summary>
        public void SetUsername(string value)
        {
            UserNameText = value;
            if (FClient != null)
            {
                FClient.Username = value;
            }
        }
        /// <summary>
        /// These properties forward to the Get/Set methods above. Messages and Capabilities are
        /// read-only and return the session's own cached instances.
        /// </summary>
        public TlsOptions TlsSettings
        {
            get
            {
                var self = this;
                return self.GetTlsSettings();
            }

            set
            {
                var self = this;
                self.SetTlsSettings(value);
            }
        }
        public MessageList Messages
        {
            get
            {
                var self = this;
                return self.GetMessages();
            }
        }
        public string Password
        {
            get
            {
                var self = this;
                return self.GetPassword();
            }
            set
            {
                var self = this;
                self.SetPassword(value);
            }
        }
        public Pop3Capabilities Capabilities
        {
            get
            {
                var self = this;
                return self.GetCapabilities();
            }            
        }
        public string Username
        {
            get
            {
                var self = this;
                return self.GetUsername();
            }

            set
            {
                var self = this;
                self.SetUsername(value);
            }
        }

        /// <summary>
        /// Returns the shared factory, which GetSetting and SetSetting use to convert values.
        /// </summary>
        public override ComponentInfo GetFactory()
        {
            return Pop3SessionFactory.Instance;
        }

        public new static void RegisterClass(ComponentInfo info)
        {
            ComponentBase.RegisterClass(info);
        }

        public new static void UnregisterClass(ComponentInfo info)
        {
            ComponentBase.UnregisterClass(info);
        }

        /// <summary>
        /// Singleton factory, built once by the static constructor, that registration uses to
        /// create Pop3Session instances and report their type.
        /// </summary>
        public class Pop3SessionFactory : ComponentBase.ClassFactory
        {
            public static readonly Pop3SessionFactory Instance;
            protected internal Pop3SessionFactory()
            {
            }
            static Pop3SessionFactory()
            {
                Instance = new Pop3SessionFactory();
            }

            public override Type GetComponentType()
            {
                return typeof (Pop3Session);
            }
            public override object CreateComponent(object owner, object parent)
            {
                return new Pop3Session(owner, parent);
            }
            public override void RegisterSelf()
            {
                Pop3Session.RegisterClass(this);
            }
            public override void UnregisterSelf()
            {
                Pop3Session.UnregisterClass(this);
            }
        }
    }
}
