namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// This event is fired when a connection is closed.
    /// </summary>
    public class CalDAVDisconnectedEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// Handlers see these only through read-only getters; Description explains this StatusCode.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVDisconnectedEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The status code supplied by the event.
		/// </summary>
		public int StatusCode { get { return this._StatusCode; } }
		
		/// <summary>
		/// A description if the event's status code.
		/// </summary>
		public string Description { get { return this._Description; } }
		
	}
}
