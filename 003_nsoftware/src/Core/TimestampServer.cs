/*
 * Runs a timestamp authority over HTTPS. A POST to the service path with the timestamp-query
 * content type is loaded into a per-request TSP server object, and CreateResponse fills in the
 * token fields and writes the reply. Start and ProcessRequest both throw unless a signing
 * certificate with a private key is set, and both rebuild the shared memory certificate store from
 * the signing and extra certificates. The HTTP handler reuses whatever that store held at the last
 * rebuild. RequestTimestamp builds a request locally with a TSP client, captures its bytes, and
 * passes them to ProcessRequest with an optional fixed time. Connection, TLS, error and listening
 * events go to an optional event sink.
 */
namespace Core {
	using System;
	using System.IO;

public class TimestampServer : HttpsServerComponent {
    /// <summary>
    /// Set only when SetEventSink receives an ITimestampServerEvents. Every Fire call checks it for
    /// null, so with no sink the defaults apply: accept, allow, or reject client certificates.
    /// </summary>
    protected internal ITimestampServerEvents EventSink5;
    /// <summary>
    /// A clone owned by this component. It is disposed when replaced and in DisposeManaged, so the
    /// caller's entry is never disposed here.
    /// </summary>
    protected internal CertificateEntry SigningCert;
    protected internal CertificateList2 OwnedCertificates;
    /// <summary>
    /// Returned by GetCertificates. It points at OwnedCertificates, or is null after
    /// SetCertificates(null), while OwnedCertificates itself stays alive but empty.
    /// </summary>
    protected internal CertificateList2 CertificateStore;
    /// <summary>
    /// Refilled by Start and ProcessRequest with the signing certificate first, then the owned
    /// list. Each TSP server object is given this store.
    /// </summary>
    protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeCertificates;
    protected internal string ServicePath;
    protected internal string DefaultPolicyOid;
    protected internal string TsaAuthority;
    /// <summary>
    /// Total accuracy in microseconds, split into seconds, milliseconds and microseconds in
    /// CreateResponse. Zero or a negative value leaves accuracy out of the token.
    /// </summary>
    protected internal long AccuracyMicros;
    /// <summary>
    /// Filled by ReadTimestampRequest while RequestTimestamp runs the client, and then passed to
    /// ProcessRequest.
    /// </summary>
    protected internal byte[] RequestBytes;
    /// <summary>
    /// When non-empty, CreateResponse parses this as the token time instead of the current UTC
    /// time. Because it is per-thread, only the thread that called RequestTimestamp sees it. On
    /// other threads it is null, which is treated the same as empty.
    /// </summary>
    [ThreadStatic]
    protected internal static string RequestTime;

    public TimestampServer(object owner, object options) : base(owner, options) {
        SigningCert = null;
        OwnedCertificates = new CertificateList2();
        CertificateStore = OwnedCertificates;
        FNativeCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
        ServicePath = "/";
        TsaAuthority = "";
        DefaultPolicyOid = "";
        AccuracyMicros = 0L;
        RequestTime = "";
    }

    protected internal override SBSSLServer.TElSimpleSSLServer CreateServer() {
        // FHTTPSServer keeps the typed reference that the request handler uses to read headers and
        // streams and to set the response.
        SBSSLServer.TElSimpleSSLServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
        FHTTPSServer = server as SBHTTPSServer.TElSimpleHTTPSServer;
        FHTTPSServer.HomePage = "/";
        return server;
    }

    protected internal override void SetEventSink(object sink, object extra) {
        if (sink is ITimestampServerEvents) {
            EventSink5 = (ITimestampServerEvents)sink;
        }
    }

    /// <summary>
    /// Fills the TSP server's token info and writes the reply. It returns a stream rewound to 0, or
    /// null if the reply could not be saved. The Status and FailureInfo passed in are used unless
    /// the event handler rejects the request.
    /// </summary>
    protected internal Stream CreateResponse(long ConnectionId, SBTSPServer.TElFileTSPServer Server, int Status, int FailureInfo, bool TokenOnly) {
        byte[] serial = null;
        Stream response = new MemoryStream();

        if (!string.IsNullOrEmpty(TsaAuthority)) {
            Server.TSPInfo.TSANameSet = true;
            // The TSA name kind is chosen from the text. Anything containing "://" becomes a URI.
            // Otherwise the text is tried as a distinguished name, and if that parse fails it is
            // stored as a DNS name.
            if (ValueUtilities.IndexOfOrdinal(TsaAuthority, "://") >= ValueUtilities.Zero()) {
                Server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
                Server.TSPInfo.TSAName.UniformResourceIdentifier = TsaAuthority;
            } else if (Server.TSPInfo.TSAName.DirectoryName.LoadFromDNString(TsaAuthority, true)) {
                Server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDirectoryName;
            } else {
                Server.TSPInfo.TSAName.NameType = SBX509Ext.TSBGeneralName.gnDNSName;
                Server.TSPInfo.TSAName.DNSName = TsaAuthority;
            }
        }

        // Example: 1234567 gives 1234567 / 1000000 = 1 second, (1234567 % 1000000) / 1000 = 234
        // milliseconds, and 1234567 % 1000 = 567 microseconds.
        if (AccuracyMicros > 0L) {
            Server.TSPInfo.AccuracySet = true;
            Server.TSPInfo.AccuracySec = (int)(AccuracyMicros / 1000000L);
            Server.TSPInfo.AccuracyMilli = (int)(AccuracyMicros % 1000000L / 1000L);
            Server.TSPInfo.AccuracyMicro = (int)(AccuracyMicros % 1000L);
        }

        // Each reply gets a fresh 16-byte random serial number.
        serial = ValueUtilities.ResizeBytes(serial, 16);
        SBRandom.__Global.SBRndGenerate(serial, 0, serial != null ? serial.Length : 0);
        Server.TSPInfo.SerialNumber = serial;

        if (string.IsNullOrEmpty(RequestTime)) {
            Server.TSPInfo.Time = SBDateUtils.__Global.DateTimeUtcNow();
        } else {
            Server.TSPInfo.Time = ValueUtilities.ParseDateTime(RequestTime);
        }

        // The acceptance flag and time are wrapped in one-element arrays so the event handler can
        // change them. Acceptance defaults to true.
        bool[] accepted = ValueUtilities.PackBool(true);
        string[] time = ValueUtilities.PackString(ValueUtilities.FormatDateTime(Server.TSPInfo.Time));
        if (EventSink5 != null) {
            EventSink5.FireTimestampRequest(ConnectionId, CryptoHelpers.GetHashAlgorithmName(Server.TSPInfo.HashAlgorithm), Server.MessageImprint, time, accepted);
            // A rejection overrides whatever status was passed in, including the status 2 /
            // failure 2 used for an unparsable request, with status 2 / failure 1.
            if (!ValueUtilities.UnpackBool(accepted)) {
                Status = 2;
                FailureInfo = 1;
            }
            // The time is parsed back from the possibly edited string, so the handler can change
            // the time written into the token. This happens only when a sink exists.
            Server.TSPInfo.Time = ValueUtilities.ParseDateTime(ValueUtilities.UnpackString(time));
        }

        Server.ProduceTspTokenOnly = TokenOnly;
        // On failure the stream is disposed and null is returned. The HTTP handler turns that into
        // status 500, and ProcessRequest into an empty byte array.
        if (!Server.SaveReplyToStream(Status, FailureInfo, response)) {
            object disposable = response;
            ValueUtilities.DisposeAndNull(ref disposable);
            response = (Stream)disposable;
            return response;
        }
        SBStreams.__Global.SetStreamPosition(response, 0L);
        return response;
    }

    /// <summary>
    /// OnTimestampNeeded handler for the client in RequestTimestamp. It copies the whole encoded
    /// request into RequestBytes and reports success as false. RequestTimestamp ignores the
    /// client's own result and reply and uses only the captured bytes.
    /// </summary>
    protected internal void ReadTimestampRequest(object sender, Stream request, Stream reply, ref bool success) {
        RequestBytes = ValueUtilities.ResizeBytes(RequestBytes, (int)request.Length);
        request.Position = 0L;
        request.Read(RequestBytes, 0, RequestBytes != null ? RequestBytes.Length : 0);
        success = false;
    }

    public CertificateEntry GetSigningCertificate() {
        return SigningCert;
    }

    /// <summary>
    /// Disposes the current certificate, then clones the given one into a new entry, so the caller
    /// keeps ownership of value. A null value leaves SigningCert null, which makes Start and
    /// ProcessRequest throw.
    /// </summary>
    public void SetSigningCertificate(CertificateEntry value) {
        object disposable = SigningCert;
        ValueUtilities.DisposeAndNull(ref disposable);
        SigningCert = (CertificateEntry)disposable;
        if (StreamUtils.IsNotNull(value)) {
            SigningCert = new CertificateEntry();
            value.NativeCertificate.Clone((SBX509.TElX509Certificate)SigningCert.NativeCertificate, true);
        }
    }

    public CertificateList2 GetCertificates() {
        return CertificateStore;
    }

    /// <summary>
    /// Assigning the current store or the owned list does nothing. Any other list has its contents
    /// copied into OwnedCertificates. Null clears the owned list and makes GetCertificates return
    /// null.
    /// </summary>
    public void SetCertificates(CertificateList2 value) {
        if (value != CertificateStore && value != OwnedCertificates) {
            if (StreamUtils.IsNotNull(value)) {
                OwnedCertificates.CopyFrom(value);
                CertificateStore = OwnedCertificates;
            } else {
                OwnedCertificates.Clear();
                CertificateStore = null;
            }
        }
    }

    public string GetServiceUrl() {
        return ServicePath;
    }

    public void SetServiceUrl(string value) {
        ServicePath = value;
    }

    public string GetDefaultPolicy() {
        return DefaultPolicyOid;
    }

    public void SetDefaultPolicy(string value) {
        DefaultPolicyOid = value;
    }

    public string GetTsaName() {
        return TsaAuthority;
    }

    public void SetTsaName(string value) {
        TsaAuthority = value;
    }

    public long GetAccuracy() {
        return AccuracyMicros;
    }

    public void SetAccuracy(long value) {
        AccuracyMicros = value;
    }

    protected internal override void HandleOpenConnection(object connection) {
        if (EventSink5 != null) {
            EventSink5.FireTLSEstablished(GetConnectionId(connection));
        }
    }

    protected internal override void tsbcloseConnectionEventCallback(object Sender, SBUtils.TSBCloseReason CloseReason) {
        if (EventSink5 != null) {
            EventSink5.FireTLSShutdown(GetConnectionId(Sender));
        }
    }

    /// <summary>
    /// The sink receives the current Accept value and may veto or allow the incoming socket. With
    /// no sink, Accept is left unchanged.
    /// </summary>
    protected internal override void tsbtcpServerAcceptEventCallback(object Sender, SBSocket.TElSocket NewSocket, ref bool Accept) {
        if (EventSink5 != null) {
            bool[] accept = ValueUtilities.PackBool(Accept);
            EventSink5.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, accept);
            Accept = ValueUtilities.UnpackBool(accept);
        }
    }

    protected internal override void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, SBSocket.TElSocket NewSocket) {
        if (EventSink5 != null) {
            EventSink5.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
        }
    }

    protected internal override void HandleDisconnect(object connection) {
        if (EventSink5 != null) {
            EventSink5.FireDisconnect(GetConnectionId(connection));
        }
    }

    protected internal override void HandleSslError(object connection, int errorCode, bool fatal, bool remote) {
        if (EventSink5 != null) {
            EventSink5.FireError(GetConnectionId(connection), errorCode, fatal, remote, "");
        }
    }

    protected internal override void HandleDataFromClient(object connection, long connectionId, byte[] data) {
    }

    /// <summary>
    /// A certificate with no chain, or one that is the first element of its chain, is accepted only
    /// if the sink sets accept to true. With no sink it is rejected. Any other certificate in a
    /// chain is marked valid without asking.
    /// </summary>
    protected internal override void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason) {
        if (X509Certificate.Chain == null || X509Certificate.Chain[0].Equals(X509Certificate)) {
            bool[] accept = ValueUtilities.PackBool(false);
            if (EventSink5 != null) {
                EventSink5.FireTLSCertValidate(GetConnectionId(Sender), accept);
            }
            if (ValueUtilities.UnpackBool(accept)) {
                Validity = SBX509.TSBCertificateValidity.cvOk;
            } else {
                Validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
        } else {
            Validity = SBX509.TSBCertificateValidity.cvOk;
        }
    }

    protected internal override void HandleFileError(object connection, long connectionId, string fileName, int errorCode) {
    }

    /// <summary>
    /// The incoming allow value is the default. The sink may change it, and without a sink it is
    /// returned unchanged.
    /// </summary>
    protected internal override void HandleAuthAttempt(object connection, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow) {
        bool[] accept = ValueUtilities.PackBool(allow);
        if (EventSink5 != null) {
            EventSink5.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, accept);
        }
        allow = ValueUtilities.UnpackBool(accept);
    }

    protected internal override void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled) {
        // Only a POST whose URL exactly matches ServicePath is handled here. Everything else gets
        // 405 and is then passed to the base handler.
        if (Request.Method == SBHTTPSCommon.TSBHTTPMethod.hmPost && SBStrUtils.__Global.StringEquals(Request.URL, ServicePath)) {
            Handled = true;
            string contentType = FHTTPSServer.GetRequestHeader(ConnectionId, "Content-Type");
            if (!SBStrUtils.__Global.StringEquals(contentType, "application/timestamp-query")) {
                // A wrong or missing content type is answered with 415 before any TSP processing
                // happens.
                FHTTPSServer.SetResponseStatus(ConnectionId, 415);
                return;
            }
            SBTSPServer.TElFileTSPServer server = new SBTSPServer.TElFileTSPServer();
            try {
                // The store is used as it was left by the last Start or ProcessRequest. It is not
                // rebuilt per request.
                server.Certificates = FNativeCertificates;
                if (!string.IsNullOrEmpty(DefaultPolicyOid)) {
                    server.DefaultPolicy = SBStrUtils.__Global.StrToOID(DefaultPolicyOid);
                }
                Stream request = FHTTPSServer.GetRequestStream(ConnectionId);
                int loadResult = server.LoadRequestFromStream(request);
                int status, failureInfo;
                // A request that fails to load still gets an HTTP 200 with a TSP error reply of
                // status 2 / failure 2, not an HTTP error.
                if (loadResult != 0) {
                    status = 2;
                    failureInfo = 2;
                } else {
                    status = 0;
                    failureInfo = 0;
                }
                Stream response = CreateResponse(ConnectionId, server, status, failureInfo, false);
                if (response != null) {
                    FHTTPSServer.SetResponseStatus(ConnectionId, 200);
                    FHTTPSServer.SetResponseHeader(ConnectionId, "Content-Type", "application/timestamp-response");
                    FHTTPSServer.SetResponseStream(ConnectionId, response, true);
                } else {
                    FHTTPSServer.SetResponseStatus(ConnectionId, 500);
                }
            } finally {
                object disposable = server;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        } else {
            FHTTPSServer.SetResponseStatus(ConnectionId, 405);
            base.tsbsimpleHttpsServerRequestEventCallback(Sender, ConnectionId, Request, Response, ref Handled);
        }
    }

    protected internal override void RaiseListeningStarted(string address, int port) {
        if (EventSink5 != null) {
            EventSink5.FireNotification("ListeningStarted", address + ":" + ValueUtilities.IntToString(port));
        }
    }

    protected internal override void RaiseListeningStopped(string address, int port) {
        if (EventSink5 != null) {
            EventSink5.FireNotification("ListeningStopped", address + ":" + ValueUtilities.IntToString(port));
        }
    }

    /// <summary>
    /// Errors raised outside any connection are reported with connection id -1 and marked fatal.
    /// The code comes from the exception when it is one of the two library error types, and
    /// otherwise from a fixed fallback.
    /// </summary>
    protected internal override void RaiseException(Exception ex) {
        if (EventSink5 != null) {
            int errorCode;
            if (ex is SBTCPServer.EElTCPServerError) {
                errorCode = (ex as SBTCPServer.EElTCPServerError).ErrorCode;
            } else if (ex is SBBaseClasses.ESecureBlackboxError) {
                errorCode = (ex as SBBaseClasses.ESecureBlackboxError).ErrorCode;
            } else {
                errorCode = 425721857;
            }
            EventSink5.FireError(-1L, errorCode, true, false, ex.Message);
        }
    }

    /// <summary>
    /// CertificateStore is not disposed separately, because it refers either to OwnedCertificates
    /// or to null.
    /// </summary>
    public override void DisposeManaged() {
        object disposable = SigningCert;
        ValueUtilities.DisposeAndNull(ref disposable);
        SigningCert = (CertificateEntry)disposable;
        disposable = OwnedCertificates;
        ValueUtilities.DisposeAndNull(ref disposable);
        OwnedCertificates = (CertificateList2)disposable;
        disposable = FNativeCertificates;
        ValueUtilities.DisposeAndNull(ref disposable);
        FNativeCertificates = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
        base.DisposeManaged();
    }

    public static void RegisterInstance() {
        RegisterFactory(TimestampServerFactory.Instance76);
    }

    public static void UnregisterInstance() {
        UnregisterFactory(TimestampServerFactory.Instance76);
    }

    /// <summary>
    /// Checks run in order: a missing certificate throws before its private key is examined. Then
    /// the store is refilled, so certificate changes made after a start take effect only at the
    /// next Start.
    /// </summary>
    public override void Start() {
        if (SigningCert == null) {
            ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
        }
        if (!SigningCert.NativeCertificate.PrivateKeyExists) {
            ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
        }
        FNativeCertificates.Clear();
        if (SigningCert != null) {
            FNativeCertificates.Add((SBX509.TElX509Certificate)SigningCert.NativeCertificate, true);
        }
        if (OwnedCertificates != null) {
            StorageCopier.CopyCertificates(OwnedCertificates, (SBCustomCertStorage.TElCustomCertStorage)FNativeCertificates, false);
        }
        RaiseIntercept(0, "CTSPServer.BeforeStartServer.TSPServer", FServer);
        base.Start();
    }

    public override void Stop() {
        RaiseIntercept(0, "CTSPServer.BeforeStopServer.TSPServer", FServer);
        base.Stop();
    }

    /// <summary>
    /// Processes an encoded request without HTTP. It uses the same checks and store rebuild as
    /// Start, and passes connection id 0 to CreateResponse, so event handlers see 0 for direct
    /// calls. A request that cannot be loaded yields an error reply rather than an exception.
    /// </summary>
    public byte[] ProcessRequest(byte[] request, bool tokenOnly) {
        if (SigningCert == null) {
            ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
        }
        if (!SigningCert.NativeCertificate.PrivateKeyExists) {
            ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
        }
        byte[] result = ValueUtilities.EmptyBytes();
        try {
            SBTSPServer.TElFileTSPServer server = new SBTSPServer.TElFileTSPServer();
            object disposable;
            try {
                FNativeCertificates.Clear();
                if (SigningCert != null) {
                    FNativeCertificates.Add((SBX509.TElX509Certificate)SigningCert.NativeCertificate, true);
                }
                if (OwnedCertificates != null) {
                    StorageCopier.CopyCertificates(OwnedCertificates, (SBCustomCertStorage.TElCustomCertStorage)FNativeCertificates, false);
                }
                server.Certificates = FNativeCertificates;
                if (!string.IsNullOrEmpty(DefaultPolicyOid)) {
                    server.DefaultPolicy = SBStrUtils.__Global.StrToOID(DefaultPolicyOid);
                }
                MemoryStream requestStream = new MemoryStream();
                try {
                    // A null request writes nothing, so an empty stream is loaded and an error
                    // reply is produced.
                    requestStream.Write(request, 0, request != null ? request.Length : 0);
                    requestStream.Position = 0L;
                    int loadResult = server.LoadRequestFromStream(requestStream);
                    int status, failureInfo;
                    if (loadResult != 0) {
                        status = 2;
                        failureInfo = 2;
                    } else {
                        status = 0;
                        failureInfo = 0;
                    }
                    Stream response = CreateResponse(0L, server, status, failureInfo, tokenOnly);
                    try {
                        if (response != null) {
                            // The result stays empty if CreateResponse returned null. Otherwise it
                            // is sized to the whole reply stream and filled from position 0.
                            result = ValueUtilities.ResizeBytes(result, (int)response.Length);
                            response.Position = 0L;
                            response.Read(result, 0, result != null ? result.Length : 0);
                        }
                    } finally {
                        disposable = response;
                        ValueUtilities.DisposeAndNull(ref disposable);
                    }
                } finally {
                    disposable = requestStream;
                    ValueUtilities.DisposeAndNull(ref disposable);
                }
            } finally {
                disposable = server;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        } catch (SecureBlackboxErrorBase) {
            throw;
        } catch (Exception ex) {
            StreamUtils.ThrowWithMessage(ex, "Operation failed");
        }
        return result;
    }

    public byte[] GetTimestampBytes(long connectionId) {
        return ReadRequestBytes(connectionId, "");
    }

    public string GetTimestampText(long connectionId) {
        return ReadRequestString(connectionId, "");
    }

    /// <summary>
    /// Builds a request for the given hash with a TSP client. The client's Timestamp call runs
    /// ReadTimestampRequest, which captures the request bytes. If nothing was captured, an error is
    /// thrown. The captured request is then processed locally, with time as the token time if it is
    /// non-empty.
    /// </summary>
    public byte[] RequestTimestamp(string hashAlgorithm, byte[] hash, string time, bool tokenOnly) {
        int serverResult = 0;
        int failureInfo = 0;
        byte[] reply = null;
        SBTSPClient.TElFileTSPClient client = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
        try {
            client.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(ReadTimestampRequest);
            // Cleared first so that bytes left from an earlier call cannot pass the emptiness
            // check.
            RequestBytes = ValueUtilities.EmptyBytes();
            client.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(hashAlgorithm);
            client.Timestamp(hash, ref serverResult, ref failureInfo, ref reply);
            if (RequestBytes == null || RequestBytes.Length == 0) {
                ValueUtilities.ThrowWithCode(28311555, "Failed to create timestamping request");
            }
        } finally {
            object disposable = client;
            ValueUtilities.DisposeAndNull(ref disposable);
        }
        RequestTime = time;
        try {
            return ProcessRequest(RequestBytes, tokenOnly);
        } finally {
            // Reset in finally so that a fixed time never leaks into later responses built on this
            // thread.
            RequestTime = "";
        }
    }

    public CertificateEntry SigningCertificate {
        get {
            return GetSigningCertificate();
        }
        set {
            SetSigningCertificate(value);
        }
    }

    public CertificateList2 Certificates {
        get {
            return GetCertificates();
        }
        set {
            SetCertificates(value);
        }
    }

    public string ServiceUrl {
        get {
            return GetServiceUrl();
        }
        set {
            SetServiceUrl(value);
        }
    }

    public string DefaultPolicy {
        get {
            return GetDefaultPolicy();
        }
        set {
            SetDefaultPolicy(value);
        }
    }

    public string TsaName {
        get {
            return GetTsaName();
        }
        set {
            SetTsaName(value);
        }
    }

    public long Accuracy {
        get {
            return GetAccuracy();
        }
        set {
            SetAccuracy(value);
        }
    }

    public override ComponentBase.ValueConverter GetConverter() {
        return TimestampServerFactory.Instance76;
    }

    /// <summary>
    /// Ignores its argument and calls Open2 on the shared base factory instance. UnregisterFactory
    /// does the same with Close2.
    /// </summary>
    public static void RegisterFactory(ComponentBase.ValueConverter factory) {
        HttpsServerComponent.ComponentFactory.Instance38.Open2();
    }

    public static void UnregisterFactory(ComponentBase.ValueConverter factory) {
        HttpsServerComponent.ComponentFactory.Instance38.Close2();
    }

    /// <summary>
    /// Creates TimestampServer instances. Its single instance, Instance76, is built in the static
    /// constructor, and Open2 and Close2 route back to TimestampServer's register and unregister
    /// methods.
    /// </summary>
    public class TimestampServerFactory : HttpsServerComponent.ComponentFactory {
        public static readonly TimestampServerFactory Instance76;

        protected internal TimestampServerFactory() {
        }

        static TimestampServerFactory() {
            Instance76 = new TimestampServerFactory();
        }

        public override Type GetComponentType() {
            return typeof(TimestampServer);
        }

        public override object CreateComponent(object owner, object options) {
            return new TimestampServer(owner, options);
        }

        public override void Open2() {
            TimestampServer.RegisterFactory(this);
        }

        public override void Close2() {
            TimestampServer.UnregisterFactory(this);
        }
    }
}
}
