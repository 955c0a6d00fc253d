/*
 * A per-connection TCP client owned by a SocketServer that reports each connect, data, error,
 * disconnect and TLS event to that server, tagged with its own connectionId. It keeps a
 * secure-mode flag and a byte buffer, and reads session details from the object Handler._Nyb
 * returns when there is one. When UpdatePendingFlag arms pendingSkip, FireDataIn drops the first
 * arrival if it starts with four specific bytes and passes all later data on.
 */
namespace CertificateTools {

    internal class SslConnection : TcpClientControl, System.ICloneable, ISslEvents{

        SocketServer server;
        /// <summary>
        /// UpdatePendingFlag sets this to 16 when IsSslEnabled and to 0 otherwise. Any non-zero
        /// value arms a one-time skip in FireDataIn.
        /// </summary>
        int pendingSkip;
        protected internal bool secureMode;
        protected internal string connectionId;
        private byte[] buffer = ByteConstants._yQc;

        internal SslConnection (SocketServer connectedSecureTransport, System.Net.Sockets.Socket s, object list, string connectionId) : base(null, s, list) {
            this.server = connectedSecureTransport;
            this.connectionId = connectionId;
        }

        /// <summary>
        /// Does nothing when Handler._Nyb returns null.
        /// </summary>
        public void LogMessage (string message) {
            if (Handler._Nyb() != null) {
                Handler._Nyb().SetUser(message);
            }
        }

        /// <summary>
        /// Returns "*" when there is no handler, and otherwise casts the handler to TlsConnection.
        /// </summary>
        public string GetSessionLabel () {
            if (Handler._Nyb() != null) {
                return ((TlsConnection)Handler._Nyb()).GetCipherFilter();
            }
            return "*";
        }

        public override void SetSecureMode (bool value) {
            secureMode = value;
        }

        public override bool IsSecureMode () {
            return secureMode;
        }

        public virtual void HandleEvent (Asn1Support.ByteStream stream) {
            SendStream(stream);
        }

        public string GetConnectionId() {
            return connectionId;
        }

        public byte[] GetBuffer() {
            return this.buffer;
        }

        public void SetBuffer(byte[] data) {
            this.buffer = data;
        }

        /// <summary>
        /// Stores the slice StringUtil._cQj returns, not the caller's whole array.
        /// </summary>
        public void SetBufferRange (byte[] data, int offset, int length) {
            SetBuffer(StringUtil._cQj(data, offset, length));
        }

        public string GetProtocolName() {
            return GetLocalHost();
        }

        public override void UpdatePendingFlag () {
            pendingSkip = IsSslEnabled() ? 16 : 0;
        }

        public override void FireConnected (int code, string description) {
            server._Y7C (connectionId, code, description);
        }

        public override void FireReadyToSend()
         {
            server._YoI (connectionId);
        }

        public override void FireDataIn (byte[] data, bool endOfLine) {
            if (pendingSkip > 0) {
                // Drops only data of at least four bytes starting 20, 0, 0, 12. Either way
                // pendingSkip ends at 0, so only the first arrival after arming is examined.
                if (data.Length >= 4 && data[0] == 20 && data[1] == 0 && data[2] == 0 && data[3] == 12) {
                    pendingSkip = 0;
                    return;
                }
            }
            pendingSkip = 0;
            server._64j (connectionId, data, endOfLine);
        }

        public override void FireDisconnected (int code, string description) {
            server._qSG (connectionId, code, description);
        }

        public override void FireError (int code, string description) {
            server._uaG (connectionId, code, description);
        }

        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            server._qJh(connectionId, certEncoded, certSubject, certIssuer, status, accept);
        }

        public override void FireSSLStatus(string message) {
            server._ING(connectionId, message);
        }

        /// <summary>
        /// The connectionId argument is not used, and this connection's own id is forwarded in its
        /// place.
        /// </summary>
        public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            server._qJh(this.connectionId, certEncoded, certSubject, certIssuer, status, accept);
        }

        public void FireSSLStatus(string connectionId, string message)
        {
            server._ING(this.connectionId, message);
        }

        public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
        {
            server._IiB(this.connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
        }

        /// <summary>
        /// Always throws, so a connection can never be cloned.
        /// </summary>
        public virtual object Clone () {
            throw new NativeException (_91B, "Clone is not supported by Connection.");
        }
    }
}
