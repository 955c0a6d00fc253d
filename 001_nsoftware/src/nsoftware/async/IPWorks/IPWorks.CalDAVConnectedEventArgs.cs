namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// This event is fired immediately after a connection completes (or fails).
    /// </summary>
    /// <remarks>
    /// 	If <i>StatusCode</i> is zero (the default) then the connection was completed succesfully. If not, an error has occurred while attempting to connect. <i>Description</i> will contain a description of the error that occurred.
    /// </remarks>
    public class CalDAVConnectedEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// Stays zero unless assigned, and zero means the connection succeeded; a nonzero code
		/// means Description explains the failure.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVConnectedEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The status code of the connection attempt.
		/// </summary>
		public int StatusCode { get { return this._StatusCode; } }
		
		/// <summary>
		/// A description of the last-returned status code.
		/// </summary>
		public string Description { get { return this._Description; } }
		
	}
}
