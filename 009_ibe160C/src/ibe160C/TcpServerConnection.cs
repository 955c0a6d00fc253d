namespace ibe160C {
    // A connection a TCP server engine (TcpServerEngine) accepted: reads as many bytes as the connection asks
    // for next (Ba) and hands them to Q, sends bytes (n), and ends the connection (ov). The server
    // reads what has arrived as it runs (DoEvents); an operation on the connection waits for its
    // own data with fp. An error met in an operation is kept (adc) and thrown at its end (H).
    internal class TcpServerConnection : TcpClientEngineBase {
        private readonly TcpServerEngine server;
        private System.Net.Sockets.Socket socket;
        private System.IO.Stream stream;
        private readonly object sync;
        private int expected = 4;
        private int state = 2;
        private long lastData = System.Environment.TickCount;
        /// <summary>The connection's id.</summary>
        protected internal string amd = "";
        /// <summary>The connection's id.</summary>
        public string b() { return amd; }
        /// <summary>The error of the current operation.</summary>
        protected internal EdiEngineException adc;

        public TcpServerConnection(TcpServerEngine server, System.Net.Sockets.Socket socket, object sync, string localHost) : base(server, sync) {
            this.server = server;
            this.socket = socket;
            this.sync = sync;
            stream = new System.Net.Sockets.NetworkStream(socket, true);
            SetLocalHost(localHost ?? "");
            System.Net.IPEndPoint remote = socket.RemoteEndPoint as System.Net.IPEndPoint;
            if (remote != null) BQ(remote.Address.ToString());
        }

        /// <summary>The object the connection synchronizes on.</summary>
        protected internal new object adf {
            get { return sync; }
        }

        /// <summary>Sets how many bytes the next read hands to Q.</summary>
        public void Ba(int count) {
            expected = System.Math.Max(1, count);
        }

        /// <summary>2 while connected, 3 once closed.</summary>
        public int vl() { return state; }

        public new bool of() { return state == 2; }

        /// <summary>Remote port of the connection.</summary>
        public new int oH() {
            System.Net.IPEndPoint remote = socket == null ? null : socket.RemoteEndPoint as System.Net.IPEndPoint;
            return remote == null ? 0 : remote.Port;
        }

        /// <summary>The stream to send from (the OFTP connection takes it).</summary>
        public virtual void Es(EngineStream upload) {
        }

        /// <summary>The connection was accepted and announced.</summary>
        public virtual void Eg() {
        }

        /// <summary>Sends bytes (the second argument, 1, sends them at once).</summary>
        public void n(byte[] data, int flush) {
            if (!of()) throw new EdiEngineException(1117, "Action impossible while not connected.");
            try {
                stream.Write(data, 0, data.Length);
                if (flush != 0) stream.Flush();
            } catch (System.Exception ex) {
                throw new EdiEngineException(ex, 1120, "Could not send: " + ex.Message);
            }
        }

        /// <summary>Begins an operation: no error is pending, and what has arrived is processed.</summary>
        public void oG() {
            adc = null;
            ReadWaiting(0);
        }

        /// <summary>Ends an operation.</summary>
        public void vH() {
            adc = null;
        }

        /// <summary>Throws the error the operation met, if any.</summary>
        public new void H() {
            EdiEngineException error = adc;
            adc = null;
            if (error != null) throw error;
        }

        /// <summary>Keeps the error for the operation's end and reports it.</summary>
        public new void z(System.Exception ex) {
            adc = ex as EdiEngineException ?? new EdiEngineException(ex);
            FireError(adc.U(), adc.w());
        }

        public override void FireError(int code, string description) {
            server.ConnectionError(amd, code, description);
        }

        /// <summary>Waits briefly for this connection's data and processes it; past Timeout without data it fails (201).</summary>
        public new void fp() {
            if (!of()) throw new EdiEngineException(1117, "The connection is closed.");
            if (!ReadWaiting(100) && GetTimeout() > 0 && System.Environment.TickCount - lastData > GetTimeout() * 1000L) throw new EdiEngineException(201, "Timeout.");
        }

        /// <summary>Reads what has arrived (waiting up to waitMs for it) and hands it on; whether anything came.</summary>
        internal bool ReadWaiting(int waitMs) {
            if (!of()) return false;
            try {
                if (!socket.Poll(waitMs * 1000, System.Net.Sockets.SelectMode.SelectRead)) return false;
                byte[] buffer = new byte[System.Math.Min(expected, System.Math.Max(1, socket.Available))];
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count <= 0) {
                    ov();
                    return false;
                }
                lastData = System.Environment.TickCount;
                Q(count == buffer.Length ? buffer : Pb.o(buffer, 0, count), false);
                return true;
            } catch (System.IO.IOException) {
                ov();
                return false;
            } catch (System.ObjectDisposedException) {
                ov();
                return false;
            }
        }

        /// <summary>Half-closes the connection: nothing more is sent.</summary>
        public void vD() {
            try { socket.Shutdown(System.Net.Sockets.SocketShutdown.Send); } catch (System.Exception) { }
        }

        /// <summary>Ends the connection (graceful: after a half-close).</summary>
        public void P(bool graceful, bool report) {
            if (graceful) vD();
            Close(report);
        }

        public new void ov() {
            Close(true);
        }

        private void Close(bool report) {
            if (state == 3) return;
            state = 3;
            try { stream.Close(); } catch (System.Exception) { }
            server.Closed(amd);
            if (report) V(0, "Disconnected.");
        }

        public override void V(int code, string description) {
            server.Disconnected(amd, code, description);
        }
    }
}
