namespace TlsHandshake {
	// Constants the async transfer sessions use.
	internal partial class LicenseChecker {
		// The end (exclusive) of the port range a local listener scans from 512 (the sync ByteConstants._n5f).
		public const int _rVd = 1000;
		// The text charset (CodePage) a server hands to each accepted connection (TcpServer).
		public void SetCharset(string value) { charset = value; }
	}
}
