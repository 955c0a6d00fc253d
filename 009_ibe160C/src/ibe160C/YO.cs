namespace ibe160C {
    // Server engine operations on its connections: the timeout a new connection gets, and
    // disconnecting, interrupting and shutting down.
    internal abstract class YO : TcpServerEngine {
        private int defaultTimeout = 60;

        protected YO(object owner, object context) : base(owner, context) {
        }

        public int G() { return defaultTimeout; }
        public void b(int value) { defaultTimeout = value; }

        /// <summary>Closes the connection.</summary>
        public new void v(string connectionId) { Connection(connectionId).ov(); }

        /// <summary>Interrupts the connection's current operation.</summary>
        public void C(string connectionId) { Connection(connectionId).cY(); }

        /// <summary>Stops listening and closes every connection.</summary>
        public new void w() {
            Ec(false);
            foreach (TcpServerConnection connection in new System.Collections.Generic.List<TcpServerConnection>(connections.Values)) connection.ov();
        }

        public override void ca() {
            base.ca();
            defaultTimeout = 60;
        }
    }
}
