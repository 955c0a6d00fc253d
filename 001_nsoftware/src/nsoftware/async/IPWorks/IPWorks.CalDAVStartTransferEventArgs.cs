namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired before a transfer starts.
    /// </summary>
    /// <remarks>
    /// Direction indicates whether the data is sent or received by your application.
    /// </remarks>
    public class CalDAVStartTransferEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// This has the same meaning as in the end-transfer event: it tells whether data is sent or
		/// received. It is not range-checked here.
		/// </summary>
		internal int _Direction;
		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVStartTransferEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The direction of the data transfer.
		/// </summary>
		public int Direction { get { return this._Direction; } }
		
	}
}
