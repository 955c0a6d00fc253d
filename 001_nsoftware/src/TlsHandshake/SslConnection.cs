/*
 * Adapts one accepted socket to its owning TcpServer. The ProxyTunnel base raises the overridden
 * callbacks, and most of them forward to a matching server method tagged with this connection's
 * ConnectionId, which lets the server tell connections apart. TlsEnabled follows
 * certificate-change notices and decides automatic certificate selection, while the expected host
 * name is kept on the transport's active reader. OnConnected arms a one-time filter that
 * SendPayloadAsync consumes on the first payload after connecting.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    internal class SslConnection : ProxyTunnel, System.ICloneable, IConnectionEventSink
    {
        internal SslConnection(TcpServer iNet, Socket socket, object oLocal, string connectionId) : base(null, socket, oLocal)
        {
            _server = iNet;
            ConnectionId = connectionId;
        }

        /// <summary>
        /// Stores the string as the active reader's expected host name; with no active reader the
        /// value is silently dropped.
        /// </summary>
        public void LogMessage(String cipherSuites)
        {
            if (Transport2.GetActiveReader() != null)
            {
                Transport2.GetActiveReader().SetExpectedHostName(cipherSuites);
            }
        }

        /// <summary>
        /// Returns "*" when no reader is active; otherwise the reader is cast to SslStreamReader,
        /// so a reader of any other type would throw InvalidCastException.
        /// </summary>
        public String GetLogName()
        {
            if (Transport2.GetActiveReader() != null)
            {
                return ((SslStreamReader)Transport2.GetActiveReader()).GetExpectedHostName();
            }
            return "*";
        }

        public override void OnCertificateChanged(bool value)
        {
            // This flag is the only value ShouldAutoSelectCert reports, so automatic certificate
            // selection tracks the last certificate-change notice.
            TlsEnabled = value;
        }

        public override bool ShouldAutoSelectCert()
        {
            return TlsEnabled;
        }

        public virtual async Task ProcessRequestAsync(StreamAdapter e)
        {
            await this.LoginAsync(e).ConfigureAwait(false);
        }

        public String GetConnectionId()
        {
            return ConnectionId;
        }

        public byte[] GetBuffer()
        {
            return _buffer;
        }

        public void SetBuffer(byte[] fixedSalt)
        {
            _buffer = fixedSalt;
        }

        public void SetBufferRange(byte[] value, int startIndex, int endIndex)
        {
            // The slice taken from value between startIndex and endIndex replaces the whole stored
            // buffer.
            this.SetBuffer(StringUtil._z0j(value, startIndex, endIndex));
        }

        public String GetSessionInfo()
        {
            return this.GetLocalHost();
        }

        public override void OnConnected()
        {
            // SendPayloadAsync checks only whether this is nonzero. With IPv6 off it is 0, so a
            // first payload of 20, 0, 0, 12 is forwarded unchanged; with IPv6 on it is 16 and that
            // payload is dropped.
            _handshakeSkip = IsIpv6Enabled() ? 16 : 0;
        }

        public override async Task SendReplyAsync(int eventType, string eventMessage)
        {
            await _server.RemoveConnectionAsync(ConnectionId, eventType, eventMessage).ConfigureAwait(false);
        }

        public override async Task ReadGreetingAsync()
        {
            await _server.FlushAsync(ConnectionId).ConfigureAwait(false);
        }

        public override async Task SendPayloadAsync(byte[] buf, bool output)
        {
			// Only the first payload after connecting is checked. While a skip is pending, a
			// buffer starting 20, 0, 0, 12 is dropped rather than forwarded; a shorter one is
			// forwarded.
			if (this._handshakeSkip > 0 && buf.Length >= 4 && buf[0] == 20 && buf[1] == 0 && buf[2] == 0 && buf[3] == 12)
			{
				// Returning here means ReceiveDataAsync never sees the matched buffer.
				this._handshakeSkip = 0;
				return;
			}
			this._handshakeSkip = 0;
			await _server.ReceiveDataAsync(ConnectionId, buf, output).ConfigureAwait(false);
        }

        public override async Task SendAuthenticationAsync(int notifyType, string notifyMessage)
        {
            await _server.CloseAsync(ConnectionId, notifyType, notifyMessage).ConfigureAwait(false);
        }

        public override async Task OpenTunnelAsync(int alertType, string alertMessage, System.Threading.CancellationToken cancellationToken)
        {
            await _server.ReportErrorAsync(ConnectionId, alertType, alertMessage).ConfigureAwait(false);
        }

        public override void OnProxyError(int errorCode, string errorMessage)
        {
            // Because this override is synchronous, it blocks via WaitSync until the server's
            // error report has finished.
            SyncExtensions.WaitSync(_server.ReportErrorAsync(ConnectionId, errorCode, errorMessage));
        }

        public override async Task FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept, System.Threading.CancellationToken cancellationToken)
        {
            await _server.NotifySslClientAuthAsync(ConnectionId, certEncoded, certSubject, certIssuer, status, accept).ConfigureAwait(false);
        }

        public override async Task FireSSLStatus(String message, System.Threading.CancellationToken cancellationToken)
        {
            await _server.SetSessionAsync(ConnectionId, message).ConfigureAwait(false);
        }

        /// <summary>
        /// The connectionId argument is not used; the server always receives this connection's own
        /// ConnectionId field.
        /// </summary>
        public async Task FireSSLClientAuthentication(String connectionId, byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept, System.Threading.CancellationToken cancellationToken)
        {
            await _server.NotifySslClientAuthAsync(ConnectionId, certEncoded, certSubject, certIssuer, status, accept).ConfigureAwait(false);
        }

        /// <summary>
        /// As with the overload above, the message is passed to SetSessionAsync under the stored
        /// ConnectionId, not under the argument.
        /// </summary>
        public async Task FireSSLStatus(String connectionId, String message, System.Threading.CancellationToken cancellationToken)
        {
            await _server.SetSessionAsync(ConnectionId, message).ConfigureAwait(false);
        }

        /// <summary>
        /// All certificate store arrays go to the server unchanged, keyed by the stored
        /// ConnectionId.
        /// </summary>
        public async Task FireSSLConnectionRequest(String connectionId, String supportedCipherSuites, String supportedSignatureAlgs, int[] certStoreType, String[] certStore, String[] certPassword, String[] certSubject, System.Threading.CancellationToken cancellationToken)
        {
            await _server.NotifySslConnectionRequestAsync(ConnectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject).ConfigureAwait(false);
        }

        public virtual Object Clone()
        {
            // Cloning is refused with the not-supported error code, so any ICloneable caller gets
            // a MailException.
            throw new MailException(LicenseChecker.ErrorNotSupported, "Clone is not supported by Connection.");
        }

        private TcpServer _server;
        private int _handshakeSkip;
        protected internal bool TlsEnabled;
        protected internal String ConnectionId;
        /// <summary>
        /// Starts as LicenseChecker.Empty rather than null, so GetBuffer returns that value until
        /// SetBuffer is called.
        /// </summary>
        private byte[] _buffer = LicenseChecker.Empty;
    }
}
