/*
 * Reports transfer progress as a direction, a running byte count and a percent-done integer, all
 * read-only and zero by default. The byte count is held as a long, so it can go past the int
 * range.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapTransferEventArgs : EventArgs {
		internal string Charset = null;
		internal int _Direction = 0;
		internal long _BytesTransferred = 0L;
		internal int _PercentDone = 0;

		public int Direction { get { return _Direction; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }

	}

}
