/*
 * Carries length-prefixed messages over a stream connection for a DnsQueryClient. WriteAsync puts
 * a two-byte length before each outgoing message, opens the connection or points it at the
 * client's current remote host and port, and then writes. Incoming bytes arrive through
 * SendPayloadAsync and are collected per sender in buffers, and the body of each complete frame is
 * handed back to the client. Errors, SSL status and certificate checks reach the listener only
 * when it implements IDnsResponseEvents. SetReady copies the client's timeout and starts a fresh
 * set of per-sender buffers.
 */
namespace TlsHandshake {
    using System;
    using System.Collections;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Diagnostics;
    using Common;
    
    
    internal class SslClient : ProxyTunnel, IAsyncChannel {
        private DnsQueryClient client;
        private IDnsResponseEvents events;
        /// <summary>
        /// Set only through SetReady; turning it on while it is already on throws error 104.
        /// </summary>
        private bool ready;
        // A map of receive buffers, where the IP:PORT of the sender is the key
        private Hashtable buffers = new Hashtable();
        
        public SslClient(object listener, object owner, DnsQueryClient client) : 
                base(null, owner) {
            this.client = client;
            // Any other listener leaves events null, so every Fire method and error handler in
            // this class then does nothing.
            if ((listener is IDnsResponseEvents)) {
                this.events = ((IDnsResponseEvents)(listener));
            }
            // Provider kind 2 turns on IPv6 for the tunnel; other kinds leave the base setting
            // unchanged.
            if ((this.client.GetProviderKind() == 2)) {
                this.SetIpv6Enabled(true);
            }
        }

        public bool IsReady() {
            return this.ready;
        }
        
        public void SetReady(bool value) {
            if ((this.IsReady() && value)) {
                throw new MailException(104, "Control is already Active.");
            }
            this.SetTimeout8(this.client.GetTimeout());
            this.ready = value;
            // Replacing the map drops any partial frames collected earlier, so a new session never
            // continues an old frame.
            this.buffers = new Hashtable();
        }
        
        /// <summary>Sends data to the remote host, prefixed with its two-byte length.</summary>
        public Task WriteAsync(byte[] data) {
            return this.Send();
            async Task Send() {
                // Null or empty data sends nothing, not even a prefix.
                if (((data != null) 
                            && (data.Length > 0))) {
                    int length = data.Length;
                    string host = this.client.GetRemoteHostName();
                    int port = this.client.GetRemotePort();
                    byte[] prefix = StringUtil.EncodeInt(length, 2);
                    data = StringUtil.ConcatBytes(prefix, data);
                    // Example: 5 bytes of data get a two-byte prefix encoding 5, and 7 bytes are
                    // written.
                    length += 2;
                    await this.DelayAsync(0).ConfigureAwait(false);
                    if (this.IsConnected3()) {
                        // When already connected to a different host or port, ReconnectAsync runs
                        // with false before the endpoint changes and with true after it; a
                        // matching endpoint reuses the open connection.
                        if (!(this.GetRemoteHost().Equals(host) && (this.GetRemotePort() == port))) {
                            await this.ReconnectAsync(false).ConfigureAwait(false);
                            this.SetRemoteHost(host);
                            this.SetRemotePort(port);
                            await this.ReconnectAsync(true).ConfigureAwait(false);
                        }
                    }
                    else {
                        // The local host and port are taken from the client only when a new
                        // connection is opened.
                        this.SetLocalHost(this.client.GetLocalHost());
                        this.SetLocalPort(this.client.GetLocalPort());
                        this.SetRemoteHost(host);
                        this.SetRemotePort(port);
                        await this.ReconnectAsync(true).ConfigureAwait(false);
                    }
                    await this.WriteBufferAsync(data, 0, length).ConfigureAwait(false);
                }
            }
        }
        
        private Task ReconnectAsync(bool connect) {
            return this.Reconnect();
            async Task Reconnect() {
                // The connect step runs with a timeout of 60, and the client's own timeout is set
                // again once ConnectAsync returns.
                this.SetTimeout8(60);
                await this.ConnectAsync(connect).ConfigureAwait(false);
                this.SetTimeout8(this.client.GetTimeout());
            }
        }
        
        /// <param name="data">The data.</param>
        /// <param name="address">The source address.</param>
        /// <param name="port">The source port.</param>
        private Task ProcessRecordAsync(byte[] data, string address, int port) {
            return this.Process();
            async Task Process() {
                String key = (address + (":" + port.ToString()));
                ByteBuffer buffer = null;
                if (!this.buffers.ContainsKey(key)) {
                    buffer = (new ByteBuffer());
                    NetworkHelpers.SyncSet(this.buffers, key, buffer);
                }
                else {
                    buffer = ((ByteBuffer)(NetworkHelpers.SyncGet(this.buffers, key)));
                }
                buffer.AppendBytes(data);
                // Each pass takes one frame. With 7 bytes buffered whose first two decode to 5,
                // bytes 2 to 6 are delivered and all 7 are removed. With only 6 bytes buffered,
                // the loop stops and waits for more data.
                while ((buffer.GetLength() >= 2)) {
                    int length = StringUtil.DecodeInt(buffer.ToArray(), 0, 2);
                    if ((buffer.GetLength() < (length + 2))) {
                        break;
                    }
                    byte[] frame = new byte[(length + 2)];
                    Array.Copy(buffer.ToArray(), 0, frame, 0, (length + 2));
                    ByteBuffer reply = new ByteBuffer();
                    reply.AppendBytes(frame);
                    // Only the body after the two-byte prefix reaches the client, together with
                    // the sender's address and port.
                    await this.client.OnDatagramReceivedAsync(reply.GetRangeFrom(2), address, port, this.GetCancellationToken()).ConfigureAwait(false);
                    buffer.RemoveRange(0, (length + 2));
                    // A MailException from ConnectInternalAsync is ignored, so any further
                    // complete frames in the buffer are still processed.
                    try {
                        await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
                    }
                    catch (MailException ) {
                    }
                }
            }
        }
        
        /// <summary>Handles incoming data. (For internal use)</summary>
        public override Task SendPayloadAsync(byte[] data, bool flag) {
            // Incoming data is keyed by the current remote host and port, so it shares one buffer
            // per endpoint.
            return this.ProcessRecordAsync(data, this.GetRemoteHost(), this.GetRemotePort());
        }
        
        public override Task OpenTunnelAsync(int errorCode, string message, CancellationToken cancellationToken) {
            return this.RaiseError();
            async Task RaiseError() {
                if ((this.events != null)) {
                    await this.events.FireError(errorCode, message, cancellationToken).ConfigureAwait(false);
                }
            }
        }
        
        public override void OnProxyError(int errorCode, string message) {
            if ((this.events != null)) {
                // Blocks until the listener's async error handler finishes, because this override
                // returns nothing to await.
                Common.SyncExtensions.WaitSync(this.events.FireError(errorCode, message, this.GetCancellationToken()));
            }
        }
        
        /// <summary>Passes an SSL status message on to the listener, together with the local address and the remote port.</summary>
        public override Task FireSSLStatus(string message, CancellationToken cancellationToken) {
            return this.RaiseStatus();
            async Task RaiseStatus() {
                if ((this.events != null)) {
                    await this.events.FireSSLStatus(this.GetLocalAddressText(), this.GetRemotePort(), message, cancellationToken).ConfigureAwait(false);
                }
            }
        }
        
        /// <summary>Passes the server certificate on to the listener, together with the remote host and port.</summary>
        public override Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
            return this.RaiseServerAuthentication();
            async Task RaiseServerAuthentication() {
                if ((this.events != null)) {
                    await this.events.FireSSLServerAuthentication(this.GetRemoteHost(), this.GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept, cancellationToken).ConfigureAwait(false);
                }
            }
        }
        
        public void Reset() {
            this.RecordActivity();
        }
        
        public Task OpenAsync() {
            return this.Open();
            async Task Open() {
                await base.InterruptInternalAsync().ConfigureAwait(false);
            }
        }
        
        public Task CloseAsync() {
            return this.Close();
            async Task Close() {
                await base.StartAsync().ConfigureAwait(false);
            }
        }
	}
}
