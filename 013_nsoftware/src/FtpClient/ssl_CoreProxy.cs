/*
 * Accepts datagrams from remote peers and keeps one ConnectionContext per peer, keyed by a
 * "host:port" string in the table x. The first packet from an unknown key must meet a minimum size
 * and pass AuthorizePacket before a connection is created and stored. Later packets find the
 * stored connection. Every accepted packet is then handed to that connection's ReceivePacketAsync.
 * Methods that take a key look the connection up through GetConnection, which throws on an unknown
 * key.
 */
using System;

namespace FtpClient {
    internal sealed class QuicEndpoint : EndpointBase
    {
	    public async System.Threading.Tasks.Task FlushAsync(bool w) {
		    await base.P(w);
	    }
        public async override System.Threading.Tasks.Task Q(byte[] w, string z, int aa) {
            // The key joins address and port; for example, host and 4433 give "host:4433".
            string ab = z + ":" + aa.ToString();
            ConnectionContext ac = null;
            if (!(x.ContainsKey(ab))) {
                // A 1199-byte first datagram is dropped, and no connection is created or stored.
                if (w.Length < 1200) {
                    x(1009, "Ignore the QUIC initial packets that length < "+ 1200.ToString());
                    return;
                }
                ac = CreateConnection(ab);
                // A one-element array lets AuthorizePacket return a verdict. A false verdict drops
                // the packet before anything is stored.
                bool[] ad = new bool[] { true };
                AuthorizePacket(z, aa, ad);
                if (!ad[0]) {
                    return;
                }
                // Storing the connection only after authorization means refused peers leave no
                // entry in x.
                ThreadWaiter.c(x, ab, ac);
            }
            else {
                ac = GetConnection(ab);
            }
           await ac.ReceivePacketAsync(w, z, aa);
        }
        protected internal async override System.Threading.Tasks.Task<string> k(CommandArgs w) {
            string z = await base.k(w);
            return z;
        }
        public async System.Threading.Tasks.Task ShutdownAsync() {
            await this.FlushAsync(false);
        }
        public async System.Threading.Tasks.Task SendDataAsync(string w, byte[] z) {
		
            // An unknown key throws EngineException 1008 before any data is sent.
            await this.GetConnection(w).q(z);
	
        }
        public async System.Threading.Tasks.Task CloseConnectionAsync(string w) {
            await (GetConnection(w)).xk();
        }
        public async System.Threading.Tasks.Task AbortConnectionAsync(string w) {
            await (GetConnection(w)).WaitForConnectedAsync();
        }
        protected internal ConnectionContext GetConnection(string w) {
            // A missing key comes back as null, which is turned into error 1008 here.
            object z = ThreadWaiter.H(x, w);
            if (z == null) {
                throw new EngineException(1008, "Invalid connectionID.");
            }
            return (ConnectionContext)z;
        }
        private ConnectionContext CreateConnection(string w) {
            ConnectionContext z = new ConnectionContext(null, new object(), this, w);
            return z;
        }
        public async System.Threading.Tasks.Task DispatchPacketAsync(byte[] w, string z, int aa) {
            f(z);
            cm(aa);
            await this.X(w);
        }
        /// <summary>
        /// The body is empty, so ad[0] keeps its initial true and every first packet that meets the
        /// size rule is accepted.
        /// </summary>
        public void AuthorizePacket(string w, int z, bool[] aa) {
        }
    }
    internal sealed class ConnectionContext : QuicConnection {
	public ConnectionContext(object aa, object ab, QuicEndpoint ac, string af) : base(aa, ab, ac) {
		J = "";
		J = af;
    }
}
}
