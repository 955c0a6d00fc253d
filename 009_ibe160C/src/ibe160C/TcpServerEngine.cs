namespace ibe160C {
    // TCP server engine: listens on LocalHost:LocalPort (backlog ConnectionBacklog), and as DoEvents
    // runs accepts the connections waiting (ConnectionRequest may refuse them) and processes what
    // has arrived on each. The engines over it make the connection objects (B).
    internal abstract class TcpServerEngine : TcpClientEngineBase {
        private System.Net.Sockets.TcpListener listener;
        private int backlog = 5;
        private int nextId;
        /// <summary>The owner's connection events.</summary>
        protected internal readonly IJb ate;
        protected readonly System.Collections.Generic.Dictionary<string, TcpServerConnection> connections = new System.Collections.Generic.Dictionary<string, TcpServerConnection>();

        protected TcpServerEngine(object owner, object context) : base(owner, context) {
            ate = owner as IJb;
        }

        public new int w() { return backlog; }
        public void U(int value) { backlog = value; }
        public bool n() { return listener != null; }

        /// <summary>The port listened on (the one the system gave for port 0).</summary>
        public new int EE() {
            return listener == null ? base.GetLocalPort() : ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>The open connections by id.</summary>
        public System.Collections.IDictionary q() { return connections; }

        /// <summary>The connection with the id; null when there is none.</summary>
        public TcpServerConnection q(string id) {
            TcpServerConnection connection;
            return id != null && connections.TryGetValue(id, out connection) ? connection : null;
        }

        protected TcpServerConnection Connection(string id) {
            TcpServerConnection connection;
            if (id == null || !connections.TryGetValue(id, out connection)) throw new EdiEngineException(1130, "No such connection: " + id);
            return connection;
        }

        /// <summary>Starts (true) or stops (false) listening.</summary>
        public virtual void Ec(bool value) {
            if (value == (listener != null)) return;
            if (!value) {
                listener.Stop();
                listener = null;
                return;
            }
            try {
                listener = new System.Net.Sockets.TcpListener(GetLocalHost().Length > 0 ? System.Net.IPAddress.Parse(GetLocalHost()) : System.Net.IPAddress.Any, base.GetLocalPort());
                listener.Start(backlog);
            } catch (System.Exception ex) {
                listener = null;
                throw new EdiEngineException(ex, 1108, "Cannot listen on port " + base.GetLocalPort() + ": " + ex.Message);
            }
        }

        /// <summary>The connection object for an accepted socket.</summary>
        protected internal abstract TcpClientEngineBase B(System.Net.Sockets.Socket socket, string connectionId);

        /// <summary>A client asks to connect; accept[0] false refuses it.</summary>
        protected internal virtual void R(string address, int port, bool[] accept) {
            if (ate != null) ate.FireConnectionRequest(address, port, accept);
        }

        /// <summary>A client connected.</summary>
        protected internal virtual void t(string connectionId, int statusCode, string description) {
            if (ate != null) ate.FireConnected(connectionId, statusCode, description);
        }

        /// <summary>A client disconnected.</summary>
        protected internal virtual void L(string connectionId, int statusCode, string description) {
            if (ate != null) ate.FireDisconnected(connectionId, statusCode, description);
        }

        /// <summary>Accepts the connections waiting and processes what has arrived on each.</summary>
        public new void fl() {
            lock (adf()) {
                while (listener != null && listener.Pending()) Accept(listener.AcceptSocket());
                foreach (TcpServerConnection connection in new System.Collections.Generic.List<TcpServerConnection>(connections.Values)) {
                    try {
                        connection.ReadWaiting(0);
                    } catch (EdiEngineException ex) {
                        ConnectionError(connection.amd, ex.U(), ex.w());
                    }
                }
            }
        }

        private void Accept(System.Net.Sockets.Socket socket) {
            System.Net.IPEndPoint remote = (System.Net.IPEndPoint)socket.RemoteEndPoint;
            bool[] accept = { true };
            R(remote.Address.ToString(), remote.Port, accept);
            if (!accept[0]) {
                socket.Close();
                return;
            }
            string id = (++nextId).ToString();
            TcpServerConnection connection = (TcpServerConnection)B(socket, id);
            connection.amd = id;
            connections[id] = connection;
            t(id, 0, "Connected.");
            try {
                connection.Eg();
            } catch (EdiEngineException ex) {
                ConnectionError(id, ex.U(), ex.w());
            }
        }

        internal void ConnectionError(string id, int code, string description) {
            if (ate != null) ate.FireError(id, code, description);
        }

        internal void Closed(string id) {
            connections.Remove(id);
        }

        internal void Disconnected(string id, int code, string description) {
            L(id, code, description);
        }

        public override void ca() {
            Ec(false);
            foreach (TcpServerConnection connection in new System.Collections.Generic.List<TcpServerConnection>(connections.Values)) connection.ov();
            backlog = 5;
            base.ca();
        }
    }
}
