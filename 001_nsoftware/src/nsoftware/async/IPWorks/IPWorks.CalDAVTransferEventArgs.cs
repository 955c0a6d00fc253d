namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Reports the amount of data that has been sent or received.
    /// </summary>
    /// <remarks>
    /// The event presents the <i>TextB</i> that was transferred, the <i>BytesTransferred</i> and the <i>PercentDone</i>. This event allows you to track the progress of the transfer or display it in on-screen progress bars.
    /// </remarks>
    public class CalDAVTransferEventArgs : AsyncEventArgs {
		//strings are byte arrays, so that we can convert to the proper charset in the getter.
		internal string Charset;

		internal int _Direction;
		/// <summary>
		/// BytesTransferred is a long, so byte counts past the int range still fit; PercentDone
		/// stays a separate int.
		/// </summary>
		internal long _BytesTransferred;
		internal int _PercentDone;
		/// <summary>
		/// These are the raw bytes of the chunk just moved. Text decodes them with Charset on every
		/// read, so each read repeats the decoding.
		/// </summary>
		internal byte[] _TextB;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVTransferEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// Specifies the direction of data transfer.
		/// </summary>
		public int Direction { get { return this._Direction; } }
		
		/// <summary>
		/// The number of bytes transferred.
		/// </summary>
		public long BytesTransferred { get { return this._BytesTransferred; } }
		
		/// <summary>
		/// The percentage of the data already received.
		/// </summary>
		public int PercentDone { get { return this._PercentDone; } }
		
		/// <summary>
		/// The data that has just been transferred.
		/// </summary>
		public byte[] TextB { get { return this._TextB; } }
		
		/// <summary>
		/// The data that has just been transferred.
		/// </summary>
		public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); } }
		
	}
}
