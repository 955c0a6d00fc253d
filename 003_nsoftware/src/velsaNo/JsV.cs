using System;

namespace velsaNo { 

public class JsV : oP
{
    /// <summary>
    /// Owner receiving all Fire* notifications; set only when Em is given a JsH, otherwise every
    /// event is silently dropped.
    /// </summary>
    protected JsH S;

    /// <summary>
    /// Signing certificate; it must carry a private key before the server starts or f runs.
    /// </summary>
    protected JJP fkp;

    /// <summary>
    /// Internal chain holder created by the constructor; X copies incoming chains into it rather
    /// than keeping the caller's object.
    /// </summary>
    protected JJN J;

    /// <summary>
    /// Chain returned by P: it is either J itself or null after a chain was cleared.
    /// </summary>
    protected JJN fkq;

    /// <summary>
    /// Storage handed to the TSP engine, rebuilt from the signing certificate followed by the chain
    /// before each start and each in-memory call.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage fkr;

    /// <summary>
    /// Request path that C accepts; defaults to "/".
    /// </summary>
    protected string y;

    /// <summary>
    /// Default policy OID in dotted string form; left unset on the engine when empty.
    /// </summary>
    protected string K;

    /// <summary>
    /// TSA name placed in replies; empty means no name is sent.
    /// </summary>
    protected string B;

    /// <summary>
    /// Accuracy in microseconds; zero or less leaves accuracy out of the reply.
    /// </summary>
    protected long fks;

    /// <summary>
    /// Request bytes captured by U while X drives the TSP client.
    /// </summary>
    protected byte[] fkt;

    /// <summary>
    /// Custom reply time used by I; thread-static so a time set by X on one thread cannot leak into
    /// a reply built on another.
    /// </summary>
    [System.ThreadStatic]
    protected static string fku;

    /// <summary>
    /// Builds the HTTPS server as the base transport and keeps the typed reference in eri for
    /// header and status calls.
    /// </summary>
    protected override SBSSLServer.TElSimpleSSLServer kA()
    {
        SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
        eri = (object)server as SBHTTPSServer.TElSimpleHTTPSServer;
        eri.HomePage = "/";
        return server;
    }

    protected override void Em(object owner, object context)
    {
        if (owner is JsH) S = (JsH)owner;
    }

    /// <summary>
    /// Fills the engine's TSP info and writes a reply with the given status; returns a stream
    /// rewound to 0, or the value left by aT.j when saving fails, which callers test for null.
    /// </summary>
    protected System.IO.Stream I(long connectionId, SBTSPServer.TElFileTSPServer tspServer, int status, int failureInfo, bool tokenOnly)
    {
        byte[] serialNumber = null;
        System.IO.Stream replyStream = new System.IO.MemoryStream();
        string tsaName = B;
        int tsaNameLength;
        if ((object)tsaName != null) tsaNameLength = tsaName.Length; else {
            tsaNameLength = 0;
        }
        if (tsaNameLength > 0)
        {
            tspServer.TSPInfo.TSANameSet = true;
            // A name containing "://" becomes a URI; otherwise it is tried as a distinguished
            // name, and if that parse fails it is sent as a DNS name.
            if (!(aT.EZ(B, "://") < aT.f()))
            {
                tspServer.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
                tspServer.TSPInfo.TSAName.UniformResourceIdentifier = B;
            }
            else if (tspServer.TSPInfo.TSAName.DirectoryName.LoadFromDNString(B, true)) tspServer.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName; else
            {
                tspServer.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
                tspServer.TSPInfo.TSAName.DNSName = B;
            }
        }
        // Splits microseconds into fields, e.g. 1,234,567 gives 1 s, 234 ms and 567 µs.
        if (fks > 0L)
        {
            tspServer.TSPInfo.AccuracySet = true;
            tspServer.TSPInfo.AccuracySec = (int)(fks / 1000000L);
            tspServer.TSPInfo.AccuracyMilli = (int)(fks % 1000000L / 1000L);
            tspServer.TSPInfo.AccuracyMicro = (int)(fks % 1000L);
        }
        // The serial number is filled with random bytes over its full buffer length, so each reply
        // gets a fresh one.
        serialNumber = aT.El(serialNumber, 16);
        byte[] rndBuffer = serialNumber;
        int rndOffset = 0;
        byte[] rndSource = serialNumber;
        int rndCount;
        if (serialNumber != null) rndCount = ((System.Array)rndSource).Length; else {
            rndCount = 0;
        }
        SBRandom.__Global.SBRndGenerate(rndBuffer, rndOffset, rndCount);
        tspServer.TSPInfo.SerialNumber = serialNumber;
        string customTime = fku;
        int customTimeLength;
        if ((object)customTime != null) customTimeLength = customTime.Length; else {
            customTimeLength = 0;
        }
        // An empty custom time means the current UTC time; otherwise the time is derived from fku.
        if (customTimeLength == 0) tspServer.TSPInfo.Time = SBDateUtils.__Global.DateTimeUtcNow(); else tspServer.TSPInfo.Time = aT.e(fku);
        bool[] accept = aT.qg(true);
        string[] time = aT.qF(aT.U(tspServer.TSPInfo.Time));
        // The owner sees the time as a string holder and may change it; the time is re-read from
        // the holder afterwards, so an edited value ends up in the reply.
        if (S != null)
        {
            S.FireTimestampRequest(connectionId, JfV.kU(tspServer.TSPInfo.HashAlgorithm), tspServer.MessageImprint, time, accept);
            // A rejection overrides the incoming status with 2 and failure info 1.
            if (!aT.qm(accept))
            {
                status = 2;
                failureInfo = 1;
            }
            tspServer.TSPInfo.Time = aT.e(aT.qR(time));
        }
        tspServer.ProduceTspTokenOnly = tokenOnly;
        if (!tspServer.SaveReplyToStream(status, failureInfo, replyStream))
        {
            object streamObj = replyStream;
            aT.j(ref streamObj);
            replyStream = (System.IO.Stream)streamObj;
            return replyStream;
        }
        SBStreams.__Global.SetStreamPosition(replyStream, 0L);
        return replyStream;
    }

    /// <summary>
    /// Timestamp-needed handler for the client in X: it only copies the query bytes into fkt and
    /// reports failure, so no network request is made and X signs the captured query itself.
    /// </summary>
    protected void U(object sender, System.IO.Stream requestStream, System.IO.Stream replyStream, ref bool succeeded)
    {
        fkt = aT.El(fkt, (int)requestStream.Length);
        requestStream.Position = 0L;
        System.IO.Stream source = requestStream;
        byte[] buffer = fkt;
        int offset = 0;
        byte[] target = fkt;
        int count;
        if (target != null) count = ((System.Array)target).Length; else {
            count = 0;
        }
        source.Read(buffer, offset, count);
        succeeded = false;
    }

    public JJP L() => fkp;

    /// <summary>
    /// Releases the previous certificate first; only when zq.ka accepts the argument is a clone
    /// stored, otherwise fkp stays as left by the release.
    /// </summary>
    public void U(JJP certificate)
    {
        object oldCertificate = fkp;
        aT.j(ref oldCertificate);
        fkp = (JJP)oldCertificate;
        if (zq.ka(certificate))
        {
            fkp = new JJP();
            certificate.sT().Clone((SBX509.TElX509Certificate)fkp.sT(), true);
        }
    }

    public JJN P() => fkq;

    public void X(JJN chain)
    {
        // Passing the current chain or J itself is ignored, because copying J into itself or
        // clearing it would lose the chain.
        if ((object)chain == (object)fkq ? false : !((object)chain == (object)J)) if (zq.ka(chain))
        {
            J.Ep((ac)chain);
            fkq = J;
        }
        else
        {
            J.Clear();
            fkq = null;
        }
    }

    public string f() => y;

    public void e(string value) => y = value;

    public string n() => K;

    public void h(string value) => K = value;

    public string D() => B;

    public void f(string value) => B = value;

    public long Y() => fks;

    public void v(long value) => fks = value;

    protected override void xF(object connection)
    {
        JsV server = this;
        if (S != null) S.FireTLSEstablished(server.R(connection));
    }

    protected override void EH(object connection, SBUtils.TSBCloseReason reason)
    {
        JsV server = this;
        if (S != null) S.FireTLSShutdown(server.R(connection));
    }

    /// <summary>
    /// The accept flag travels in a holder so the owner's handler can change it; without an owner
    /// the flag is returned unchanged.
    /// </summary>
    protected override void T(object sender, SBSocket.TElSocket socket, ref bool accept)
    {
        if (S != null)
        {
            bool[] acceptHolder = aT.qg(accept);
            S.FireAccept(socket.RemoteIPAddress, socket.Port, acceptHolder);
            accept = aT.qm(acceptHolder);
        }
    }

    protected override void H(object sender, long connectionId, SBSocket.TElSocket socket)
    {
        if (S != null) S.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
    }

    protected override void xi(object connection)
    {
        JsV server = this;
        if (S != null) S.FireDisconnect(server.R(connection));
    }

    protected override void H(object connection, int errorCode, bool fatal, bool remote)
    {
        JsV server = this;
        if (S != null) S.FireError(server.R(connection), errorCode, fatal, remote, "");
    }

    protected override void d(object sender, long connectionId, byte[] data)
    {
    }

    /// <summary>
    /// Only a certificate that has no chain or is the first entry of its own chain goes to the
    /// owner; the holder starts false, so with no owner or no approval it is marked invalid, while
    /// other chain members pass as valid.
    /// </summary>
    protected override void d(object connection, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
    {
        JsV server = this;
        if (certificate.Chain != null ? certificate.Chain[0].Equals(certificate) : true)
        {
            bool[] accept = aT.qg(false);
            if (S != null) S.FireTLSCertValidate(server.R(connection), accept);
            if (aT.qm(accept)) validity = SBX509.TSBCertificateValidity.cvOk; else validity = SBX509.TSBCertificateValidity.cvInvalid;
        }
        else validity = SBX509.TSBCertificateValidity.cvOk;
    }

    protected override void T(object sender, long connectionId, string text, int value)
    {
    }

    /// <summary>
    /// The allow flag is written back even without an owner, so the caller's default stands.
    /// </summary>
    protected override void E(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
    {
        bool[] allowHolder = aT.qg(allow);
        if (S != null) S.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowHolder);
        allow = aT.qm(allowHolder);
    }

    protected override void C(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
    {
        JsV server = this;
        // Only method value 1 on the configured path is treated as a timestamp query; everything
        // else gets 405 and then the base handler.
        if ((int)request.Method != 1 ? false : SBStrUtils.__Global.StringEquals(request.URL, y))
        {
            handled = true;
            string contentType = eri.GetRequestHeader(connectionId, "Content-Type");
            // Any other content type is answered with 415 and no TSP processing.
            if (!SBStrUtils.__Global.StringEquals(contentType, "application/timestamp-query"))
            {
                eri.SetResponseStatus(connectionId, 415);
                return;
            }
            SBTSPServer.TElFileTSPServer tspServer = new SBTSPServer.TElFileTSPServer();
            try
            {
                tspServer.Certificates = fkr;
                string policy = K;
                int policyLength;
                if ((object)policy != null) policyLength = policy.Length; else {
                    policyLength = 0;
                }
                if (policyLength > 0) tspServer.DefaultPolicy = SBStrUtils.__Global.StrToOID(K);
                System.IO.Stream requestStream = eri.GetRequestStream(connectionId);
                int loadResult = tspServer.LoadRequestFromStream(requestStream);
                int status, failureInfo;
                // A query that fails to load still gets a reply, with status 2 and failure info 2
                // instead of an HTTP error.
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
                // HTTP replies are always full responses, never token-only.
                System.IO.Stream replyStream = server.I(connectionId, tspServer, status, failureInfo, false);
                if (replyStream != null)
                {
                    eri.SetResponseStatus(connectionId, 200);
                    eri.SetResponseHeader(connectionId, "Content-Type", "application/timestamp-response");
                    eri.SetResponseStream(connectionId, replyStream, true);
                }
                else eri.SetResponseStatus(connectionId, 500);
            }
            finally
            {
                object serverObj = tspServer;
                aT.j(ref serverObj);
                tspServer = (SBTSPServer.TElFileTSPServer)serverObj;
            }
        }
        else
        {
            eri.SetResponseStatus(connectionId, 405);
            base.C(sender, connectionId, request, response, ref handled);
        }
    }

    protected override void Ed(string host, int port)
    {
        if (S != null) S.FireNotification("ListeningStarted", host + ":" + aT.qC(port));
    }

    protected override void ES(string host, int port)
    {
        if (S != null) S.FireNotification("ListeningStopped", host + ":" + aT.qC(port));
    }

    protected override void xB(System.Exception error)
    {
        if (S != null)
        {
            int errorCode;
            // Library exceptions keep their own error code; any other exception is reported with a
            // fixed code, and -1 marks it as not tied to a connection.
            if ((object)error is SBTCPServer.EElTCPServerError) errorCode = ((object)error as SBTCPServer.EElTCPServerError).ErrorCode; else if ((object)error is SBBaseClasses.ESecureBlackboxError) errorCode = ((object)error as SBBaseClasses.ESecureBlackboxError).ErrorCode; else errorCode = 425721857;
            S.FireError(-1L, errorCode, true, false, error.Message);
        }
    }

    /// <summary>
    /// Resets fku only on the constructing thread, since the field is thread-static.
    /// </summary>
    public JsV(object owner, object context) : base(owner, context)
    {
        fkp = null;
        J = new JJN();
        fkq = J;
        fkr = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
        y = "/";
        B = "";
        K = "";
        fks = 0L;
        fku = "";
    }

    /// <summary>
    /// Releases the certificate, chain holder and storage before the base teardown.
    /// </summary>
    public override void xC()
    {
        object item = fkp;
        aT.j(ref item);
        fkp = (JJP)item;
        item = J;
        aT.j(ref item);
        J = (JJN)item;
        item = fkr;
        aT.j(ref item);
        fkr = (SBCustomCertStorage.TElMemoryCertStorage)item;
        base.xC();
    }

    /// <summary>
    /// Requires a signing certificate with a private key and reports codes 1048578 and 1048581
    /// through aT.Ed; then rebuilds fkr with the signing certificate first, followed by the chain.
    /// </summary>
    public override void kC()
    {
        JsV server = this;
        if (fkp == null) aT.Ed(1048578, "No signing certificate is provided");
        if (!fkp.sT().PrivateKeyExists) aT.Ed(1048581, "The certificate does not have an associated private key");
        fkr.Clear();
        if (fkp != null) fkr.Add((SBX509.TElX509Certificate)fkp.sT(), true);
        if (J != null) JfM.f(J, (SBCustomCertStorage.TElCustomCertStorage)fkr, false);
        server.U(0, "CTSPServer.BeforeStartServer.TSPServer", (object)fbq);
        base.kC();
    }

    public override void ky()
    {
        JsV server = this;
        server.U(0, "CTSPServer.BeforeStopServer.TSPServer", (object)fbq);
        base.ky();
    }

    /// <summary>
    /// Timestamps a raw query without the HTTP server: the storage is rebuilt here because the
    /// server may never have been started, and connection id 0 is passed to I.
    /// </summary>
    public byte[] f(byte[] request, bool tokenOnly)
    {
        JsV server = this;
        if (fkp == null) aT.Ed(1048578, "No signing certificate is provided");
        if (!fkp.sT().PrivateKeyExists) aT.Ed(1048581, "The certificate does not have an associated private key");
        byte[] reply = aT.P();
        try
        {
            SBTSPServer.TElFileTSPServer tspServer = new SBTSPServer.TElFileTSPServer();
            System.IO.MemoryStream requestStream;
            int loadResult, status, failureInfo;
            System.IO.Stream replyStream;
            object item;
            try
            {
                fkr.Clear();
                if (fkp != null) fkr.Add((SBX509.TElX509Certificate)fkp.sT(), true);
                if (J != null) JfM.f(J, (SBCustomCertStorage.TElCustomCertStorage)fkr, false);
                tspServer.Certificates = fkr;
                string policy = K;
                int policyLength;
                if ((object)policy != null) policyLength = policy.Length; else {
                    policyLength = 0;
                }
                if (policyLength > 0) tspServer.DefaultPolicy = SBStrUtils.__Global.StrToOID(K);
                requestStream = new System.IO.MemoryStream();
                try
                {
                    System.IO.MemoryStream target = requestStream;
                    byte[] buffer = request;
                    int offset = 0;
                    byte[] source = request;
                    int count;
                    if (request != null) count = ((System.Array)source).Length; else {
                        count = 0;
                    }
                    target.Write(buffer, offset, count);
                    requestStream.Position = 0L;
                    loadResult = tspServer.LoadRequestFromStream(requestStream);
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
                    replyStream = server.I(0L, tspServer, status, failureInfo, tokenOnly);
                    try
                    {
                        if (replyStream != null)
                        {
                            // The reply array is sized to the whole stream and filled from
                            // position 0.
                            reply = aT.El(reply, (int)replyStream.Length);
                            replyStream.Position = 0L;
                            System.IO.Stream reader = replyStream;
                            byte[] readBuffer = reply;
                            int readOffset = 0;
                            byte[] readTarget = reply;
                            int readCount;
                            if (reply != null) readCount = ((System.Array)readTarget).Length; else {
                                readCount = 0;
                            }
                            reader.Read(readBuffer, readOffset, readCount);
                        }
                    }
                    finally
                    {
                        item = replyStream;
                        aT.j(ref item);
                        replyStream = (System.IO.Stream)item;
                    }
                }
                finally
                {
                    item = requestStream;
                    aT.j(ref item);
                    requestStream = (System.IO.MemoryStream)item;
                }
            }
            finally
            {
                item = tspServer;
                aT.j(ref item);
                tspServer = (SBTSPServer.TElFileTSPServer)item;
            }
        }
        catch (aY)
        {
            throw;
        }
        catch (System.Exception error)
        {
            zq.Ep(error, "Operation failed");
        }
        return reply;
    }

    public byte[] c(long connectionId)
    {
        JsV server = this;
        return server.s(connectionId, "");
    }

    public string P(long connectionId)
    {
        JsV server = this;
        return server.e(connectionId, "");
    }

    /// <summary>
    /// Builds a timestamp query for the given hash and signs it locally; the captured query must be
    /// non-empty or error 28311555 is reported.
    /// </summary>
    public byte[] X(string hashAlgorithm, byte[] hash, string time, bool tokenOnly)
    {
        JsV server = this;
        int status = 0;
        int failureInfo = 0;
        byte[] reply = null;
        SBTSPClient.TElFileTSPClient tspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
        try
        {
            tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(U);
            fkt = aT.P();
            tspClient.HashAlgorithm = JfV.kj(hashAlgorithm);
            tspClient.Timestamp(hash, ref status, ref failureInfo, ref reply);
            byte[] request = fkt;
            int requestLength;
            if (request != null) requestLength = ((System.Array)request).Length; else {
                requestLength = 0;
            }
            if (requestLength == 0) aT.Ed(28311555, "Failed to create timestamping request");
        }
        finally
        {
            object clientObj = tspClient;
            aT.j(ref clientObj);
            tspClient = (SBTSPClient.TElFileTSPClient)clientObj;
        }
        // The caller's time is placed in the thread-static field only for the f call and reset to
        // empty in finally, so later replies on this thread use the current time.
        fku = time;
        try
        {
            return server.f(fkt, tokenOnly);
        }
        finally
        {
            fku = "";
        }
    }

    /// <summary>
    /// Returns the shared HU descriptor, which creates JsV instances through p.
    /// </summary>
    public override aN.sd xT() => JsV.HU.I;

    /// <summary>
    /// Descriptor for JsV with a single static instance I; p constructs a new server for a given
    /// owner and context.
    /// </summary>
    public class HU : oP.ea
    {
        internal static readonly JsV.HU I;

        public HU()
        {
        }

        public override System.Type xH() => typeof(JsV);

        static HU() => I = new JsV.HU();

        public override object p(object owner, object context) => new JsV(owner, context);

        public override void xd() => base.xd();

        public override void xS() => base.xS();
    }
}
}
