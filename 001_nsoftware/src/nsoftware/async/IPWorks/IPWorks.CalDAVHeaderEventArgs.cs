namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Information about each header received from the server.
    /// </summary>
    /// <remarks>
    /// This event is fired after response headers have been received. <i>Field</i> and <i>Value</i> contain the name and the value of the header received.
    /// Normal processing on your part to respond to this event is not necessary. This event is purely informational in nature, and tells you the full contents of the server response headers.
    /// </remarks>
    public class CalDAVHeaderEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// The event fires once per received header. Field and Value are read-only, so changing
		/// nothing here alters the response, and handling the event is optional.
		/// </summary>
		internal string _Field;
		internal string _Value;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVHeaderEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// A server response header.
		/// </summary>
		public string Field { get { return this._Field; } }
		
		/// <summary>
		/// The value of the response header.
		/// </summary>
		public string Value { get { return this._Value; } }
		
	}
}
