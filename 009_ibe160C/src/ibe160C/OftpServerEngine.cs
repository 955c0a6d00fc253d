namespace ibe160C {
    // OFTP server engine of the Oftpserver component: each accepted connection is an OFTP
    // connection engine (OftpConnectionEngine) that answers as ServerSSIDCode/ServerPassword; the engine holds the
    // server-wide settings and certificates the connections read, passes their events on to the
    // owner, and runs the component's per-connection commands (SendFile, SendEndResponse, Logoff,
    // ExchangeCertificate).
    internal sealed class OftpServerEngine : YO {
        private readonly Pn events;
        private string serverPassword = "", serverSFIDCode = "", serverSSIDCode = "";
        private bool useSSL, sslAuthenticateClients;
        private string tempPath = "";
        private string receivedFileNameFormat = null;
        private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
        private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
        private bool friendlyLogFormat = true, deleteOnError = true, failOnUntrustedCert = true, fireEndResponseOnSend = true;
        private bool disconnectAfterEndSession = true, allowRouting = true, simplifyTransferEvent, sendCDAfterEFPA, maskSensitive = true;
        private int certificateType, recipientCertificateType, followRedirects;
        private int exchangeCertStoreType = 8;
        private string exchangeCertSubject = "*";
        private readonly System.Collections.Generic.Dictionary<int, CertificateObject> certificates = new System.Collections.Generic.Dictionary<int, CertificateObject>();
        private EngineArrayList trustedCerts = new EngineArrayList();
        /// <summary>Whether a stream a connection sends from is closed once sent.</summary>
        protected internal bool afs = true;

        public OftpServerEngine(object owner, object context) : base(owner, context) {
            events = owner as Pn;
        }

        public new string GetServerPassword() { return serverPassword; }
        public new void SetServerPassword(string value) { serverPassword = value ?? ""; }
        public string GetServerSFIDCode() { return serverSFIDCode; }
        public new void SetServerSFIDCode(string value) { serverSFIDCode = value ?? ""; }
        public string GetServerSSIDCode() { return serverSSIDCode; }
        public void SetServerSSIDCode(string value) { serverSSIDCode = value ?? ""; }
        public bool GetUseSSL() { return useSSL; }
        public void SetUseSSL(bool value) { useSSL = value; }
        public bool GetSSLAuthenticateClients() { return sslAuthenticateClients; }
        public void SetSSLAuthenticateClients(bool value) { sslAuthenticateClients = value; }
        public EngineArrayList GetTrustedCerts() { return trustedCerts; }

        /// <summary>The certificate of the current CertificateType (0: the one for every use).</summary>
        public CertificateObject GetCertificate() { return o(certificateType == 0 ? 1 : certificateType); }

        public void SetCertificate(CertificateObject value) {
            if (value != null) U(value);
            if (certificateType == 0) foreach (int type in new int[] { 1, 2, 3, 4 }) certificates[type] = value;
            else certificates[certificateType] = value;
        }

        /// <summary>The certificate for a use (1 authentication, 2 decryption, 3 signing, 4 receipts, 10 extra).</summary>
        public CertificateObject o(int type) {
            CertificateObject cert;
            return certificates.TryGetValue(type == 0 ? 1 : type, out cert) ? cert : null;
        }

        /// <summary>Checks a certificate against TrustedCerts (none: any passes); an untrusted one fails (690) or is reported.</summary>
        public void U(CertificateObject cert) {
            try {
                IEv.U(cert, trustedCerts);
            } catch (EdiEngineException ex) {
                if (failOnUntrustedCert) throw new EdiEngineException(690, ex.w());
                FireError(690, ex.w());
            }
        }

        public int y() { return recipientCertificateType; }
        public new string m() { return virtualFileDateFormat; }
        public bool w() { return fireEndResponseOnSend; }
        public new bool n() { return disconnectAfterEndSession; }
        public bool i() { return allowRouting; }
        public bool Dv() { return simplifyTransferEvent; }
        public bool DD() { return sendCDAfterEFPA; }
        public bool DQ() { return deleteOnError; }
        public bool vY() { return maskSensitive; }
        public bool De() { return friendlyLogFormat; }

        public override void Ec(bool value) {
            if (value && serverSSIDCode.Trim().Length == 0) throw new EdiEngineException(672, "ServerSSIDCode must be set before Listening is set to true.");
            if (value && useSSL) throw new EdiEngineException(1131, "SSL connections (UseSSL) are not supported.");
            base.Ec(value);
        }

        protected internal override TcpClientEngineBase B(System.Net.Sockets.Socket socket, string connectionId) {
            OftpConnectionEngine connection = new OftpConnectionEngine(this, socket, adf(), GetLocalHost());
            connection.KD(serverSSIDCode);
            connection.Kc(serverPassword);
            connection.KN(tempPath);
            connection.Kz(receivedFileNameFormat);
            connection.SetTimeout(base.G());
            return connection;
        }

        private OftpConnectionEngine Oftp(string connectionId) {
            return (OftpConnectionEngine)Connection(connectionId);
        }

        /// <summary>Sends a file to the client (its SFID code the destination).</summary>
        public void SendFile(string connectionId, string clientSFIDCode, string fileName, string virtualFileName) {
            OftpConnectionEngine connection = Oftp(connectionId);
            connection.KQ(clientSFIDCode ?? "");
            connection.A(serverSFIDCode, fileName, virtualFileName ?? "");
        }

        /// <summary>Sends an end-to-end response (positive when the reason code is 0).</summary>
        public void SendEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
            Oftp(connectionId).s(virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
        }

        /// <summary>Ends the OFTP session.</summary>
        public void Logoff(string connectionId) {
            Oftp(connectionId).tz();
        }

        /// <summary>Sends the certificate in the store (of ExchangeCertStoreType, the one matching ExchangeCertSubject) as the certificate exchange file of the type.</summary>
        public void ExchangeCertificate(string connectionId, string clientSFIDCode, string certificateStore, int certificateExchangeType) {
            string file = IEv.M(certificateStore, exchangeCertStoreType, exchangeCertSubject, tempPath, adf());
            try {
                SendFile(connectionId, clientSFIDCode, file, IEl.Qu(certificateExchangeType));
            } finally {
                IEl.QM(file);
            }
        }

        /// <summary>Loads TrustedCerts from TrustedCertsData: a trusted service list (a file, an http(s) address or the XML itself).</summary>
        public void ImportTrustedCerts() {
            trustedCerts.Clear();
            IEv.i(trustedCertsData, trustedCerts, "", followRedirects);
        }

        // Events of the connections, passed on to the owner.
        public void ER(string connectionId) {
            if (events != null) events.FireReadyToSend(connectionId);
        }

        public void M(string connectionId, string ssid, string password, int version, int[] newVersion, bool[] accept, int[] reasonCode, string[] reasonText) {
            if (events != null) events.FireAcceptConnection(connectionId, ssid, password, version, newVersion, accept, reasonCode, reasonText);
        }

        public void P(string connectionId, string virtualFile, string dateTime, string destination, string originator, bool[] accept, string[] localFile, bool[] overwrite, int[] reasonCode, string[] reasonText) {
            if (events != null) events.FireAcceptFile(connectionId, virtualFile, dateTime, destination, originator, accept, localFile, overwrite, reasonCode, reasonText);
        }

        public void b(string connectionId, int direction, byte[] packet, int command, string commandName) {
            if (events != null) events.FirePITrail(connectionId, direction, packet, command, commandName);
        }

        public void X(string connectionId, int direction, string[] localFile, string virtualFile, string dateTime, string destination, string originator) {
            if (events != null) events.FireStartTransfer(connectionId, direction, localFile, virtualFile, dateTime, destination, originator);
        }

        public void h(string connectionId, int direction, string localFile, string virtualFile, string dateTime, string destination, string originator, long bytesTransferred, byte[] data) {
            if (events != null) events.FireTransfer(connectionId, direction, localFile, virtualFile, dateTime, destination, originator, bytesTransferred, data);
        }

        public void M(string connectionId, int direction, string localFile, string virtualFile, string dateTime, string destination, string originator, int reasonCode, string reasonText, long bytesTransferred, string fileHash, bool[] sendReceipt) {
            if (events != null) events.FireEndTransfer(connectionId, direction, localFile, virtualFile, dateTime, destination, originator, reasonCode, reasonText, bytesTransferred, fileHash, sendReceipt);
        }

        public void X(string connectionId, string virtualFile, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
            if (events != null) events.FireEndResponse(connectionId, virtualFile, dateTime, destination, originator, creator, reasonCode, reasonText, fileHash, signature, direction);
        }

        public void i(string connectionId, string localFile, int option) {
            if (events != null) events.FireCertificateReceived(connectionId, localFile, option);
        }

        protected internal override string cs(qz setting) {
            if (setting.w("TempPath")) { if (setting.r()) return tempPath; tempPath = setting.j() ?? ""; }
            else if (setting.w("ReceivedFileNameFormat")) { if (setting.r()) return receivedFileNameFormat ?? ""; receivedFileNameFormat = setting.j(); }
            else if (setting.w("VirtualFileDateFormat")) { if (setting.r()) return virtualFileDateFormat; virtualFileDateFormat = setting.j(); }
            else if (setting.w("TrustedCertsData")) { if (setting.r()) return trustedCertsData; trustedCertsData = setting.j(); }
            else if (setting.w("CertificateType")) { if (setting.r()) return "" + certificateType; certificateType = setting.m(); }
            else if (setting.w("RecipientCertificateType")) { if (setting.r()) return "" + recipientCertificateType; recipientCertificateType = setting.m(); }
            else if (setting.w("FriendlyLogFormat")) { if (setting.r()) return Flag(friendlyLogFormat); friendlyLogFormat = setting.x(); }
            else if (setting.w("DeleteOnError")) { if (setting.r()) return Flag(deleteOnError); deleteOnError = setting.x(); }
            else if (setting.w("FailOnUntrustedCert")) { if (setting.r()) return Flag(failOnUntrustedCert); failOnUntrustedCert = setting.x(); }
            else if (setting.w("FireEndResponseOnSend")) { if (setting.r()) return Flag(fireEndResponseOnSend); fireEndResponseOnSend = setting.x(); }
            else if (setting.w("DisconnectAfterEndSession")) { if (setting.r()) return Flag(disconnectAfterEndSession); disconnectAfterEndSession = setting.x(); }
            else if (setting.w("AllowRouting")) { if (setting.r()) return Flag(allowRouting); allowRouting = setting.x(); }
            else if (setting.w("SimplifyTransferEvent")) { if (setting.r()) return Flag(simplifyTransferEvent); simplifyTransferEvent = setting.x(); }
            else if (setting.w("SendCDAfterEFPA")) { if (setting.r()) return Flag(sendCDAfterEFPA); sendCDAfterEFPA = setting.x(); }
            else if (setting.w("FollowRedirects")) { if (setting.r()) return "" + followRedirects; followRedirects = setting.m(); }
            else if (setting.w("ExchangeCertStoreType")) { if (setting.r()) return "" + exchangeCertStoreType; exchangeCertStoreType = setting.m(); }
            else if (setting.w("ExchangeCertSubject")) { if (setting.r()) return exchangeCertSubject; exchangeCertSubject = setting.j(); }
            else if (setting.w("MaskSensitive")) { if (setting.r()) return Flag(maskSensitive); maskSensitive = setting.x(); }
            else return base.cs(setting);
            return "";
        }

        private static string Flag(bool value) { return value ? "True" : "False"; }

        public override void FireError(int code, string description) {
            ConnectionError("", code, description);
        }

        public override void ca() {
            base.ca();
            serverPassword = serverSFIDCode = serverSSIDCode = tempPath = "";
            useSSL = sslAuthenticateClients = false;
            certificates.Clear();
            trustedCerts.Clear();
        }
    }
}
