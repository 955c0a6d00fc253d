namespace TlsHandshake {
	// Absent debug log of the asynchronous engines (DEBUG builds only), written from its callers.
	internal static class Logger2 {
		public static void Write(string module, string message) {
			System.Diagnostics.Debug.WriteLine(message, module);
		}
		public static void _QBf(string module, string message) { Write(module, message); }
	}
}
