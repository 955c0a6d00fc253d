namespace EngineInternal {
    // MLLP server engine of the Mllpserver component: listens on LocalHost:LocalPort, accepts
    // connections (ConnectionRequest may refuse them), reads MLLP blocks (start 0x0B, end 0x1C, EOL
    // 0x0D) on each connection as DoEvents runs, reports each message (StartTransfer, Transfer,
    // EndTransfer), answers it with a commit acknowledgement in MLLP version 2 (AckOut decides ACK
    // or NAK; the answer is stored and Send sends it again), and reports acknowledgements the
    // clients send (AckIn).
    internal sealed class Mllpserver_ex : UnmanagedData {
        private sealed class Connection {
            public System.Net.Sockets.TcpClient Client;
            public System.IO.MemoryStream Pending = new System.IO.MemoryStream();
            public byte[] Ack;
        }

        private static readonly byte[] AckBlock = { 0x0B, 0x06, 0x1C, 0x0D }, NakBlock = { 0x0B, 0x15, 0x1C, 0x0D };
        private readonly IComponentEvents events;
        private readonly System.Collections.Generic.Dictionary<string, Connection> connections = new System.Collections.Generic.Dictionary<string, Connection>();
        private System.Net.Sockets.TcpListener listener;
        private string localHost = "";
        private int localPort, timeout, version = 2, nextId;
        private bool keepAlive, sslEnabled, sslAuthenticateClients;
        private ibe160C.CertificateObject sslCert;

        public Mllpserver_ex(object owner, object syncRoot) {
            events = owner as IComponentEvents;
            SyncRoot = syncRoot;
        }

        public void set_SyncRoot(object value) { SyncRoot = value; }
        public int get_DefaultTimeout() { return timeout; }
        public void set_DefaultTimeout(int value) { timeout = value; }
        public bool get_KeepAlive() { return keepAlive; }
        public void set_KeepAlive(bool value) { keepAlive = value; }
        public string get_LocalHost() { return localHost; }
        public void set_LocalHost(string value) { localHost = value ?? ""; }
        public int get_LocalPort() { return listener == null ? localPort : ((System.Net.IPEndPoint)listener.LocalEndpoint).Port; }
        public void set_LocalPort(int value) { localPort = value; }
        public bool get_SSLAuthenticateClients() { return sslAuthenticateClients; }
        public void set_SSLAuthenticateClients(bool value) { sslAuthenticateClients = value; }
        public bool get_SSLEnabled() { return sslEnabled; }
        public void set_SSLEnabled(bool value) { sslEnabled = value; }
        public EngineCertificate get_SSLCert() { return sslCert == null ? null : new EngineCertificate(sslCert); }
        public void set_SSLCert(ibe160C.CertificateObject value) { sslCert = value; }
        public int get_Version() { return version; }
        public void set_Version(int value) {
            if (value != 1 && value != 2) throw new EngineException(1001, "Invalid MLLP version: " + value);
            version = value;
        }
        public bool get_Listening() { return listener != null; }

        /// <summary>The open connections by id.</summary>
        public System.Collections.IDictionary Connections() { return connections; }

        /// <summary>Starts (true) or stops (false) listening.</summary>
        public void set_Listening(bool value) {
            if (value == (listener != null)) return;
            if (!value) {
                listener.Stop();
                listener = null;
                return;
            }
            try {
                listener = new System.Net.Sockets.TcpListener(localHost.Length > 0 ? System.Net.IPAddress.Parse(localHost) : System.Net.IPAddress.Any, localPort);
                listener.Start();
            } catch (System.Exception ex) {
                listener = null;
                throw new EngineException(ex, 1108, "Cannot listen on port " + localPort + ": " + ex.Message);
            }
        }

        /// <summary>Accepts waiting connections and processes what has arrived on each.</summary>
        public void DoEvents() {
            while (listener != null && listener.Pending()) Accept(listener.AcceptTcpClient());
            foreach (string id in new System.Collections.Generic.List<string>(connections.Keys)) {
                Connection connection = connections[id];
                System.Net.Sockets.Socket socket = connection.Client.Client;
                if (!socket.Poll(0, System.Net.Sockets.SelectMode.SelectRead)) continue;
                byte[] buffer = new byte[8192];
                int count;
                try { count = socket.Receive(buffer); } catch (System.Net.Sockets.SocketException) { count = 0; }
                if (count <= 0) { Close(id, 0, "Disconnected by the client."); continue; }
                connection.Pending.Write(buffer, 0, count);
                Process(id, connection);
            }
        }

        private void Accept(System.Net.Sockets.TcpClient client) {
            System.Net.IPEndPoint remote = (System.Net.IPEndPoint)client.Client.RemoteEndPoint;
            bool[] accept = { true };
            if (events != null) events.FireConnectionRequest(remote.Address.ToString(), remote.Port, accept);
            if (!accept[0]) { client.Close(); return; }
            client.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, keepAlive);
            string id = (++nextId).ToString();
            connections[id] = new Connection { Client = client };
            if (events != null) events.FireConnected(id, 0, "Connected.");
        }

        // Handles every complete block the connection holds; an incomplete one waits for more data.
        private void Process(string id, Connection connection) {
            byte[] data = connection.Pending.ToArray();
            int start = 0;
            while (true) {
                int begin = System.Array.IndexOf(data, (byte)0x0B, start);
                int end = begin < 0 ? -1 : System.Array.IndexOf(data, (byte)0x1C, begin);
                if (end < 0 || end + 1 >= data.Length) break;
                byte[] message = new byte[end - begin - 1];
                System.Array.Copy(data, begin + 1, message, 0, message.Length);
                bool eol = data[end + 1] == 0x0D;
                start = eol ? end + 2 : end + 1;
                if (message.Length == 1 && (message[0] == 0x06 || message[0] == 0x15)) {
                    if (events != null) events.FireAckIn(id, message[0] == 0x06);
                    continue;
                }
                if (events != null) {
                    events.FireStartTransfer(id);
                    events.FireTransfer(id, message.Length, message);
                    events.FireEndTransfer(id);
                }
                if (!eol && events != null) events.FireError(id, 671, "An EOL character was not received immediately after the end block character.");
                if (version == 2) {
                    bool[] accept = { eol };
                    if (events != null) events.FireAckOut(id, accept);
                    connection.Ack = accept[0] ? AckBlock : NakBlock;
                    Send(id);
                }
            }
            connection.Pending.SetLength(0);
            connection.Pending.Write(data, start, data.Length - start);
        }

        /// <summary>Sends the connection's stored acknowledgement.</summary>
        public void Send(string connectionId) {
            Connection connection = Find(connectionId);
            if (connection.Ack == null) throw new EngineException(1002, "No acknowledgement is stored for connection " + connectionId + ".");
            try {
                connection.Client.GetStream().Write(connection.Ack, 0, connection.Ack.Length);
            } catch (System.Exception ex) {
                throw new EngineException(ex, 1120, "Could not send: " + ex.Message);
            }
        }

        public void Disconnect(string connectionId) {
            Find(connectionId);
            Close(connectionId, 0, "Disconnected.");
        }

        /// <summary>Interrupts the connection's work: its partly received data is dropped.</summary>
        public void Interrupt(string connectionId) {
            Find(connectionId).Pending.SetLength(0);
        }

        /// <summary>Stops listening and closes every connection.</summary>
        public void Shutdown() {
            set_Listening(false);
            foreach (string id in new System.Collections.Generic.List<string>(connections.Keys)) Close(id, 0, "Server shut down.");
        }

        /// <summary>Shuts down and restores the settings' defaults.</summary>
        public void Reset() {
            Shutdown();
            localHost = "";
            localPort = timeout = 0;
            version = 2;
            keepAlive = sslEnabled = sslAuthenticateClients = false;
            sslCert = null;
        }

        public string Config(string setting) {
            throw new EngineException(101, "Unknown configuration setting: " + setting);
        }

        /// <summary>Raises an error met in an event handler.</summary>
        public void RaiseExceptionForError(EngineException error) {
            throw error;
        }

        public void Dispose() {
            Shutdown();
        }

        private Connection Find(string connectionId) {
            Connection connection;
            if (connectionId == null || !connections.TryGetValue(connectionId, out connection)) throw new EngineException(1101, "Unknown connection: " + connectionId);
            return connection;
        }

        private void Close(string id, int code, string description) {
            try { connections[id].Client.Close(); } catch (System.Exception) { }
            connections.Remove(id);
            if (events != null) events.FireDisconnected(id, code, description);
        }
    }
}
