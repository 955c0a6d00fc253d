namespace Common {
	// Absent listener of the async engines (ConsoleSession's stderr channel), joined to the sync core's
	// BoundSocket (RcmdClient's listener): the same calls under the names the async callers use.
	internal class AsyncListener : CertificateTools.BoundSocket {
		public AsyncListener(int port) : base(port) {}
		public AsyncListener(int port, int backlog, string host) : base(port, backlog, host) {}

		public System.IAsyncResult _TDg(System.AsyncCallback callback, object state) { return _wIC(callback, state); }
		public void _uXc(int milliseconds) { _L1B(milliseconds); }
		public System.Net.Sockets.Socket _DeB(System.IAsyncResult result) { return _h6e(result); }
		public void _gzA() { _tlF(); }
	}
}
