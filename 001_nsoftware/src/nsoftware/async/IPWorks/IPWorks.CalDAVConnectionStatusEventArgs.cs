namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired when the CalDAV connection status changes.
    /// </summary>
    /// <remarks>
    /// This event is fired when the connection status changes. <i>ConnectionEvent</i> contains a description of the changed status.
    /// </remarks>
    public class CalDAVConnectionStatusEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// The library fills these fields; the public getters are read-only, so handlers can only
		/// observe the status change.
		/// </summary>
		internal string _ConnectionEvent;
		/// <summary>
		/// StatusCode and Description describe the change named in ConnectionEvent.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVConnectionStatusEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// A description of the connection's current state.
		/// </summary>
		public string ConnectionEvent { get { return this._ConnectionEvent; } }
		
		/// <summary>
		/// The status code supplied by the event.
		/// </summary>
		public int StatusCode { get { return this._StatusCode; } }
		
		/// <summary>
		/// A description of the event's status code.
		/// </summary>
		public string Description { get { return this._Description; } }
		
	}
}
