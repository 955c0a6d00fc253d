namespace Records {
	internal sealed class RecordEntry : TlsException {
		/// <summary>
		/// Passes the code and message unchanged to the TlsException constructor.
		/// </summary>
		public RecordEntry(int code, string message) : base(code, message) {}
	}
}
