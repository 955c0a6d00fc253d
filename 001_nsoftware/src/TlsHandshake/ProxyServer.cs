/*
 * Runs a local-only TCP listener that wraps each accepted socket in an HttpConnectionHandler and
 * forwards tunnel requests to a shared OAuthClient. StartAsync first tears down any earlier run
 * through StopAsync4, then resets the session, listens and enables security. Incoming data reaches
 * a handler only while the active flag is set, and StartAsync never sets it, so callers turn it on
 * with SetActive(true) after starting. Shutdown clears the flag, disables security, closes
 * connections, drains until idle and only then stops listening.
 */
using System.Threading.Tasks;

namespace TlsHandshake {
    internal class ProxyServer : TcpServer {
        private OAuthClient _server;
        private bool _active;

        public ProxyServer(OAuthClient client, object obj) : base(client, obj) {
            _server = client;

            SetVerified(true);
            SetSendTimeout(65536);
        }

        public void SetActive(bool allow) {
            _active = allow;
        }

        public bool IsActive() {
            return _active;
        }

        public async Task StartAsync(string url, int maxConnections) {
            await StopAsync4().ConfigureAwait(false);
            ResetSession();

            // A null or empty url keeps whatever local host was set before.
            if (!StringUtil.IsNullOrEmpty(url))
                SetLocalHost(url);

            SetLocalOnly(true);

            await ListenAsync(true).ConfigureAwait(false);
            await ChangeSecurityAsync(true).ConfigureAwait(false);
        }

        public async Task StopAsync4() {
            // Clearing the flag first makes NotifyDataInAsync drop data that arrives while
            // shutdown is under way.
            _active = false;

            await ChangeSecurityAsync(false).ConfigureAwait(false);

            await ConnectInternalAsync(false, false).ConfigureAwait(false); // Close all

            // Repeats until IsIdle reports true, each pass calling FinishAsync on the client
            // before waiting with TimeoutIdleAsync(20).
            while (!IsIdle()) {
                await _server.FinishAsync().ConfigureAwait(false);
                await TimeoutIdleAsync(20).ConfigureAwait(false);
            }

            await ListenAsync(false).ConfigureAwait(false);
        }

        public async Task OpenTunnelAsync(string url, string value, string extra) {
            await _server.ListenAsync(url, value, extra).ConfigureAwait(false);
        }

        protected internal override ProxyTunnel CreateConnection(System.Net.Sockets.Socket hSocket, string remoteAddress) {
            return new HttpConnectionHandler(this, hSocket, _context, remoteAddress);
        }

        protected internal override async Task ProcessConnectionAsync(object cSocketObject) {
            HttpConnectionHandler ls = (HttpConnectionHandler)cSocketObject;

            ls.CloseClient();
            await ls.ConnectInternalAsync(true, false).ConfigureAwait(false);
        }

        protected internal override async Task NotifyDataInAsync(string connID, byte[] bytes, bool looped) {
            if (_active)
                await GetHandler(connID).ProcessDataAsync(bytes, looped).ConfigureAwait(false);
        }

        protected internal override bool CanAcceptConnection() {
            return true;
        }

        private HttpConnectionHandler GetHandler(object connObj) {
            return (HttpConnectionHandler)(object)GetConnection(connObj);
        }

        protected internal override async Task RequestConnectionAsync(string connID, int numOfResource, bool[] bGoOn) {
            // The one-element array stands in for an out parameter, which an async method cannot
            // declare.
            bGoOn[0] = true; // Always continue.
        }
    }
}
