/*
 * Reports the direction of a transfer that is starting as a read-only integer, defaulting to 0.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapStartTransferEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Direction = 0;

		public int Direction { get { return _Direction; } }

	}

}
