namespace TlsHandshake {
	internal partial class LicenseChecker {
		// The line terminator the line-based engines read replies with (SetOutboundData; ActionRunner, FtpSession,
		// ImapClient's line mode), as the sync mail clients set ByteConstants.CrLf.
		public static readonly byte[] Default = new byte[] { 13, 10 };
		// DelimitedFrameReader's name for it (its line mode).
		public static readonly byte[] LineDelimiter = Default;
	}
}
