/*
 * Answers time-stamp queries over HTTPS and can also build time-stamp replies in memory, either
 * from an encoded request or from a bare hash. The signing certificate, extra certificates,
 * request path, policy OID, TSA name and accuracy are kept in fields. They are copied into a fresh
 * TElFileTSPServer for each request. A POST to the configured path goes through g into
 * CreateReply, which fills the token info, lets the event sink reject the request or change its
 * time, and writes the reply. m repeats the same setup without the network, and X first captures a
 * request from a client object through HandleTimestampNeeded and then passes it to m. Cy fills the
 * certificate storage that g relies on before calling base.Cy.
 */
using SBBaseClasses;
using SBCustomCertStorage;
using SBHTTPSServer;
using SBSocket;
using SBSSLServer;
using SBTCPServer;
using SBTSPClient;
using SBTSPServer;
using SBUtils;
using SBX509;
using SBX509Ext;
using System;
using System.IO;
namespace sbx240J
{
    public class dBc : Nc
    {
        // Properties and internal variables
        protected dBp events; // TSBSimpleSSLTSPSServerEvents
        /// <summary>
        /// Holds a private copy made by A, not the caller's object; Cy and m refuse to run unless
        /// it exists and has a private key.
        /// </summary>
        protected dYm signingCert;
        /// <summary>
        /// The internal list this object owns and releases in fy; it is never replaced by a
        /// caller's list, only filled from one.
        /// </summary>
        protected dYj certificatesList;
        /// <summary>
        /// Either points at certificatesList or is null after c(null), so q can return null while
        /// the internal list still exists, empty.
        /// </summary>
        protected dYj certificates;
        /// <summary>
        /// Rebuilt from scratch by Cy and m, signing certificate first, so certificates changed
        /// between runs are picked up on the next start or call.
        /// </summary>
        protected TElMemoryCertStorage signingCertStorage;
        protected string requestPath;
        protected string policyId;
        protected string tsaName;
        /// <summary>
        /// Token accuracy in microseconds; zero or a negative value leaves accuracy out of the
        /// token.
        /// </summary>
        protected long accuracy;
        protected byte[] requestData;
        /// <summary>
        /// Because the field is per-thread, the empty string set in the constructor applies only on
        /// the constructing thread; on other threads it starts null, which CreateReply treats the
        /// same as empty.
        /// </summary>
        [ThreadStatic]
        protected static string fixedTime;

        /// <summary>
        /// Keeps a typed reference in a so that headers, status and streams can be set per
        /// connection in g.
        /// </summary>
        protected override TElSimpleSSLServer CP()
        {
            TElSimpleSSLServer server = new TElSimpleHTTPSServer();
            this.a = server as TElSimpleHTTPSServer;
            a.HomePage = "/";
            return server;
        }

        /// <summary>
        /// Only a dBp sink is stored; any other object leaves the current sink unchanged.
        /// </summary>
        protected override void LQ(object eventSink, object context)
        {
            if (eventSink is dBp)
            {
                this.events = (dBp)eventSink;
            }
        }

        /// <summary>
        /// Expects a server that has already loaded its request; status and failureInfo come from
        /// the caller, but the event handler can still turn an accepted request into a rejection.
        /// </summary>
        protected Stream CreateReply(long connectionId, TElFileTSPServer server, int status, int failureInfo, bool tokenOnly)
        {
            byte[] serial = null;
            Stream reply = new MemoryStream();
            // With an empty name no TSA name is set. Otherwise a name passing the "://" check
            // becomes a URI, else a parseable distinguished name, else it falls back to a DNS
            // name.
            if (!string.IsNullOrEmpty(tsaName))
            {
                server.TSPInfo.TSANameSet = true;
                if (ap.ff(tsaName, "://") >= ap.CS())
                {
                    server.TSPInfo.TSAName.NameType = TSBGeneralName.gnUniformResourceIdentifier;
                    server.TSPInfo.TSAName.UniformResourceIdentifier = tsaName;
                }
                else if (server.TSPInfo.TSAName.DirectoryName.LoadFromDNString(tsaName, true))
                    server.TSPInfo.TSAName.NameType = TSBGeneralName.gnDirectoryName;
                else
                {
                    server.TSPInfo.TSAName.NameType = TSBGeneralName.gnDNSName;
                    server.TSPInfo.TSAName.DNSName = tsaName;
                }
            }

            // Splits the microsecond value into token fields, for example 1234567 gives 1 second,
            // 234 milliseconds and 567 microseconds.
            if (accuracy > 0L)
            {
                server.TSPInfo.AccuracySet = true;
                server.TSPInfo.AccuracySec = (int)(accuracy / 1000000L);
                server.TSPInfo.AccuracyMilli = (int)((accuracy % 1000000L) / 1000L);
                server.TSPInfo.AccuracyMicro = (int)(accuracy % 1000L);
            }

            // A 16-byte serial is filled with random bytes across its whole length, so each reply
            // gets a fresh serial number.
            serial = ap.LR(serial, 16);
            SBRandom.__Global.SBRndGenerate(serial, 0, serial == null ? 0 : ((Array)serial).Length);
            server.TSPInfo.SerialNumber = serial;
            // fixedTime is only set during X, on the calling thread. Otherwise the token time is the
            // current UTC time.
            if (string.IsNullOrEmpty(fixedTime))
                server.TSPInfo.Time = SBDateUtils.__Global.DateTimeUtcNow();
            else
                server.TSPInfo.Time = ap.fy(fixedTime);
            // The array lets the event handler change the accept flag and the time string; both
            // are read back after the event.
            var acceptRef = ap.Ca(true);
            var timeRef = ap.Cf(ap.fN(server.TSPInfo.Time));
            if (this.events != null)
            {
                this.events.FireTimestampRequest(connectionId, dYz.ka(server.TSPInfo.HashAlgorithm), server.MessageImprint, timeRef, acceptRef);
                // A rejection by the handler overrides whatever status the caller passed, giving
                // status 2 with failure info 1.
                if (!ap.CL(acceptRef))
                {
                    status = 2;
                    failureInfo = 1;
                }

                // The time is read back from the array so the handler can replace the token time;
                // without a sink, the time set above is used unchanged.
                server.TSPInfo.Time = ap.fy(ap.CC(timeRef));
            }

            // When tokenOnly is set, only the token is produced rather than a full reply; the
            // network path always passes false.
            server.ProduceTspTokenOnly = tokenOnly;
            // On a failed save the stream goes through ap.fQ and whatever that leaves is returned;
            // callers treat a null reply as failure.
            if (!server.SaveReplyToStream(status, failureInfo, reply))
            {
                object replyObject = reply;
                ap.fQ(ref replyObject);
                reply = (Stream)replyObject;
                return reply;
            }

            // Rewound so callers read the reply from its first byte.
            SBStreams.__Global.SetStreamPosition(reply, 0L);
            return reply;
        }

        /// <summary>
        /// Client-side hook used by X: it copies the encoded request into requestData instead of
        /// sending it anywhere.
        /// </summary>
        protected void HandleTimestampNeeded(object sender, Stream request, Stream reply, ref bool success)
        {
            requestData = ap.LR(requestData, (int)request.Length);
            request.Position = 0L;
            request.Read(requestData, 0, requestData == null ? 0 : ((Array)requestData).Length);
            // Reporting failure stops the client's exchange after the request bytes have been
            // captured; X checks only requestData, not this result.
            success = false;
        }

        public dYm s()
        {
            return this.signingCert;
        }

        /// <summary>
        /// Releases any previous certificate first, so passing null clears it. Otherwise a new copy
        /// is made, and the true argument asks Clone to copy the private key as well.
        /// </summary>
        public void A(dYm value)
        {
            object current = this.signingCert;
            ap.fQ(ref current);
            this.signingCert = (dYm)current;
            if (value != null)
            {
                this.signingCert = new dYm();
                value.sA().Clone((TElX509Certificate)this.signingCert.sA(), true);
            }
        }

        public dYj q()
        {
            return certificates;
        }

        /// <summary>
        /// Assigning the list already held is a no-op, so Lh is never asked to copy the internal
        /// list into itself. A non-null list is copied into the internal one, and null empties it
        /// and makes q return null.
        /// </summary>
        public void c(dYj value)
        {
            if (ReferenceEquals(value, certificates) || ReferenceEquals(value, certificatesList))
                ;
            else if (value != null)
            {
                certificatesList.Lh(value);
                certificates = certificatesList;
            }
            else
            {
                certificatesList.Clear();
                certificates = null;
            }
        }

        public string H()
        {
            return requestPath;
        }

        public void B(string value)
        {
            requestPath = value;
        }

        public string r()
        {
            return this.policyId;
        }

        public void J(string value)
        {
            this.policyId = value;
        }

        public string A()
        {
            return tsaName;
        }

        public void n(string value)
        {
            tsaName = value;
        }

        public long c()
        {
            return accuracy;
        }

        public void v(long value)
        {
            accuracy = value;
        }

        protected override void fu(object connection)
        {
            if (events != null)
                events.FireTLSEstablished(fR(connection));
        }

        protected override void Lj(object connection, TSBCloseReason reason)
        {
            if (events != null)
                events.FireTLSShutdown(fR(connection));
        }

        /// <summary>
        /// The accept flag starts as given and is overwritten by the handler's choice; with no sink
        /// the connection keeps the default.
        /// </summary>
        protected override void Q(object sender, TElSocket socket, ref bool accept)
        {
            if (events != null)
            {
                bool[] acceptRef = ap.Ca(accept);
                events.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = ap.CL(acceptRef);
            }
        }

        protected override void h(object sender, long connectionId, TElSocket socket)
        {
            if (events != null)
                events.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        protected override void fX(object connection)
        {
            if (events != null)
                events.FireDisconnect(fR(connection));
        }

        protected override void E(object connection, int errorCode, bool fatal, bool remote)
        {
            if (events != null)
                events.FireError(fR(connection), errorCode, fatal, remote, "");
        }

        protected override void E(object sender, long connectionId, byte[] data)
        {
        }

        /// <summary>
        /// A certificate with no chain, or one whose chain starts with itself, is accepted only if
        /// the TLS validation event sets accept; the default is reject. Certificates with a longer
        /// chain are marked valid without asking.
        /// </summary>
        protected override void j(object connection, TElX509Certificate certificate, ref TSBCertificateValidity validity, ref int reason)
        {
            if (certificate.Chain == null || certificate.Chain[0].Equals(certificate))
            {
                bool[] acceptRef = ap.Ca(false);
                if (events != null)
                    events.FireTLSCertValidate(fR(connection), acceptRef);
                if (ap.CL(acceptRef))
                    validity = TSBCertificateValidity.cvOk;
                else
                    validity = TSBCertificateValidity.cvInvalid;
            }
            else
                validity = TSBCertificateValidity.cvOk;
        }

        protected override void h(object sender, long connectionId, string text, int value)
        {
        }

        /// <summary>
        /// The allow value is boxed for the event and always copied back, so with no sink the
        /// incoming value stands.
        /// </summary>
        protected override void L(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
        {
            bool[] allowRef = ap.Ca(allow);
            if (events != null)
                events.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowRef);
            allow = ap.CL(allowRef);
        }

        /// <summary>
        /// Handles only a POST whose URL matches requestPath exactly; every other request gets
        /// status 405 and is still passed to the base handler.
        /// </summary>
        protected override void g(object sender, long connectionId, TElHTTPServerRequestParams request, TElHTTPServerResponseParams response, ref bool handled)
        {
            if (request.Method == HTTPServerHttpMethod.htmPost && SBStrUtils.__Global.StringEquals(request.URL, requestPath))
            {
                handled = true;
                var contentType = this.a.GetRequestHeader(connectionId, "Content-Type");
                // A body with any other Content-Type is refused with 415 before any time-stamp
                // work is done.
                if (!SBStrUtils.__Global.StringEquals(contentType, "application/timestamp-query"))
                {
                    this.a.SetResponseStatus(connectionId, 415);
                    return;
                }

                // A new TSP server per request keeps one connection's request and token info
                // separate from another's; it is released in the finally block.
                var tspServer = new TElFileTSPServer();
                try
                {
                    {
                        var withBlock = tspServer;
                        withBlock.Certificates = signingCertStorage;
                        // An empty policy ID leaves the server's default policy untouched.
                        if (!string.IsNullOrEmpty(this.policyId))
                            withBlock.DefaultPolicy = SBStrUtils.__Global.StrToOID(this.policyId);
                        var requestStream = this.a.GetRequestStream(connectionId);
                        int loadResult = withBlock.LoadRequestFromStream(requestStream);
                        int status, failureInfo;
                        // An unreadable request still gets a signed rejection (status 2, failure
                        // info 2) rather than an HTTP error.
                        if (loadResult != 0)
                        {
                            status = 2;
                            failureInfo = 2;
                        }
                        else
                        {
                            status = 0;
                            failureInfo = 0;
                        }

                        var reply = CreateReply(connectionId, tspServer, status, failureInfo, false);
                        // Status 500 is sent only when CreateReply returned no stream.
                        if (reply != null)
                        {
                            this.a.SetResponseStatus(connectionId, 200);
                            this.a.SetResponseHeader(connectionId, "Content-Type", "application/timestamp-response");
                            this.a.SetResponseStream(connectionId, reply, true);
                        }
                        else
                            this.a.SetResponseStatus(connectionId, 500);
                    }
                }

                finally
                {
                    object serverObject = tspServer;
                    ap.fQ(ref serverObject);
                    tspServer = (TElFileTSPServer)serverObject;
                }
            }
            else
            {
                this.a.SetResponseStatus(connectionId, 405);
                base.g(sender, connectionId, request, response, ref handled);
            }
        }

        protected override void LS(string address, int port)
        {
            if (events != null)
                events.FireNotification("ListeningStarted", address + ":" + ap.CV(port));
        }

        protected override void Lu(string address, int port)
        {
            if (events != null)
                events.FireNotification("ListeningStopped", address + ":" + ap.CV(port));
        }

        /// <summary>
        /// Server-level failures are reported with connection id -1 and marked fatal and local. The
        /// error code comes from the exception when it is one of the two known types, and a fixed
        /// code is used otherwise.
        /// </summary>
        protected override void fK(Exception exception)
        {
            if (events != null)
            {
                int errorCode;
                if (exception is EElTCPServerError)
                    errorCode = (exception as EElTCPServerError).ErrorCode;
                else if (exception is ESecureBlackboxError)
                    errorCode = (exception as ESecureBlackboxError).ErrorCode;
                else
                    errorCode = 425721857;
                events.FireError(-1L, errorCode, true, false, exception.Message);
            }
        }

        /// <summary>
        /// Starts with an empty internal certificate list, path "/", no TSA name, no policy and no
        /// accuracy.
        /// </summary>
        public dBc(object owner, object context) : base(owner, context)
        {
            signingCert = null;
            certificatesList = new dYj();
            certificates = certificatesList;
            signingCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
            requestPath = "/";
            tsaName = "";
            policyId = "";
            accuracy = 0L;
            fixedTime = "";
        }

        /// <summary>
        /// Releases the signing certificate, the owned list and the storage before the base
        /// cleanup.
        /// </summary>
        public override void fy()
        {
            object item = this.signingCert;
            ap.fQ(ref item);
            this.signingCert = (dYm)item;
            item = certificatesList;
            ap.fQ(ref item);
            certificatesList = (dYj)item;
            item = signingCertStorage;
            ap.fQ(ref item);
            signingCertStorage = (TElMemoryCertStorage)item;
            base.fy();
        }

        /// <summary>
        /// Refuses to start without a signing certificate that has a private key, then rebuilds the
        /// storage that g hands to each request's TSP server.
        /// </summary>
        public override void Cy()
        {
            if (this.signingCert == null)
                ap.LS(1048578, "No signing certificate is provided");
            if (!this.signingCert.sA().PrivateKeyExists)
                ap.LS(1048581, "The certificate does not have an associated private key");
            // Cleared first so a restart does not keep certificates from a previous start.
            signingCertStorage.Clear();
            if (this.signingCert != null)
                signingCertStorage.Add((TElX509Certificate)this.signingCert.sA(), true);
            if (certificatesList != null)
                ddx.Y(certificatesList, signingCertStorage, false);
            this.Y(0, "CTSPServer.BeforeStartServer.TSPServer", exp);
            base.Cy();
        }

        public override void CQ()
        {
            this.Y(0, "CTSPServer.BeforeStopServer.TSPServer", exp);
            base.CQ();
        }

        /// <summary>
        /// Builds a reply from an encoded request without the network, using connection id 0 for
        /// the event. The storage is rebuilt on every call, so certificate changes take effect
        /// immediately.
        /// </summary>
        public byte[] m(byte[] request, bool tokenOnly)
        {
            if (this.signingCert == null)
                ap.LS(1048578, "No signing certificate is provided");
            if (!this.signingCert.sA().PrivateKeyExists)
                ap.LS(1048581, "The certificate does not have an associated private key");
            var result = ap.CK();
            try
            {
                var tspServer = new TElFileTSPServer();
                try
                {
                    {
                        var withBlock = tspServer;
                        signingCertStorage.Clear();
                        if (this.signingCert != null)
                            signingCertStorage.Add((TElX509Certificate)this.signingCert.sA(), true);
                        if (certificatesList != null)
                            ddx.Y(certificatesList, signingCertStorage, false);
                        withBlock.Certificates = signingCertStorage;
                        if (!string.IsNullOrEmpty(this.policyId))
                            withBlock.DefaultPolicy = SBStrUtils.__Global.StrToOID(this.policyId);
                        var requestStream = new MemoryStream();
                        try
                        {
                            {
                                var withBlock1 = requestStream;
                                // A null request writes nothing, so the server loads an empty
                                // stream and the reply carries the load-failure status.
                                withBlock1.Write(request, 0, request == null ? 0 : ((Array)request).Length);
                                withBlock1.Position = 0L;
                                int loadResult = tspServer.LoadRequestFromStream(requestStream);
                                int status, failureInfo;
                                if (loadResult != 0)
                                {
                                    status = 2;
                                    failureInfo = 2;
                                }
                                else
                                {
                                    status = 0;
                                    failureInfo = 0;
                                }

                                var reply = CreateReply(0L, tspServer, status, failureInfo, tokenOnly);
                                try
                                {
                                    if (reply != null)
                                    {
                                        // The result is sized to the reply length and filled from
                                        // position 0; if CreateReply returned null, the initial
                                        // value from ap.CK is returned.
                                        result = ap.LR(result, (int)reply.Length);
                                        reply.Position = 0L;
                                        reply.Read(result, 0, result == null ? 0 : ((Array)result).Length);
                                    }
                                }

                                finally
                                {
                                    object replyObject = reply;
                                    ap.fQ(ref replyObject);
                                    reply = (Stream)replyObject;
                                }
                            }
                        }

                        finally
                        {
                            object streamObject = requestStream;
                            ap.fQ(ref streamObject);
                            requestStream = (MemoryStream)streamObject;
                        }
                    }
                }

                finally
                {
                    object serverObject = tspServer;
                    ap.fQ(ref serverObject);
                    tspServer = (TElFileTSPServer)serverObject;
                }
            }

            catch (ao)
            {
                // Exceptions of type ao pass through unchanged; any other is handed to EV.l with a
                // generic message.
                throw;
            }
            catch (Exception exception)
            {
                EV.l(exception, "Operation failed");
            }

            return result;
        }

        public byte[] r(long connectionId)
        {
            return this.s(connectionId, "");
        }

        public string G(long connectionId)
        {
            return this.q(connectionId, "");
        }

        /// <summary>
        /// Turns a hash into a reply in two steps: a client object builds the encoded request,
        /// which the handler captures, then m signs it. hashAlgorithm is a name converted by
        /// dYz.kY, and time, when non-empty, replaces the current time in the token.
        /// </summary>
        public byte[] X(string hashAlgorithm, byte[] hash, string time, bool tokenOnly)
        {
            int serverResult = 0;
            int failureInfo = 0;
            byte[] reply = null;
            var client = new TElFileTSPClient((TSBComponentBase)null);
            try
            {
                {
                    var withBlock = client;
                    withBlock.OnTimestampNeeded += HandleTimestampNeeded;
                    // Reset before the client runs so that an empty buffer afterwards means the
                    // handler never received a request.
                    requestData = ap.CK();
                    withBlock.HashAlgorithm = dYz.kY(hashAlgorithm);
                    withBlock.Timestamp(hash, ref serverResult, ref failureInfo, ref reply);
                    // No captured bytes means the request could not be built, which raises an
                    // error instead of signing an empty request.
                    if ((requestData == null ? 0 : ((Array)requestData).Length) == 0)
                        ap.LS(28311555, "Failed to create timestamping request");
                }
            }

            finally
            {
                object clientObject = client;
                ap.fQ(ref clientObject);
                client = (TElFileTSPClient)clientObject;
            }

            // CreateReply reads the per-thread copy of fixedTime, so concurrent live replies on
            // other threads never see it. It is always cleared afterwards.
            fixedTime = time;
            try
            {
                return m(requestData, tokenOnly);
            }

            finally
            {
                fixedTime = "";
            }
        }

        /// <summary>
        /// Returns the shared factory instance that describes and creates this class.
        /// </summary>
        public override aS.XY fS()
        {
            return Wp.Instance;
        }

        /// <summary>
        /// Factory reporting dBc as its type and building new instances from an owner and context.
        /// </summary>
        public class Wp : Nc.XF
        {
            internal static readonly Wp Instance = new Wp();

            public Wp()
            {
            }

            public override Type fu()
            {
                return typeof(dBc);
            }

            public override object X(object owner, object context)
            {
                return new dBc(owner, context);
            }

            public override void fX()
            {
                base.fX();
            }

            public override void fK()
            {
                base.fK();
            }
        }
    }
}
