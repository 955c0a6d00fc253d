namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired after a transfer ends.
    /// </summary>
    /// <remarks>
    /// Direction indicates whether the data was sent or received by your application.
    /// </remarks>
    public class CalDAVEndTransferEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// This is a plain int with no range check here; it tells whether data was sent or
		/// received.
		/// </summary>
		internal int _Direction;
		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVEndTransferEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The direction of the data transfer.
		/// </summary>
		public int Direction { get { return this._Direction; } }
		
	}
}
