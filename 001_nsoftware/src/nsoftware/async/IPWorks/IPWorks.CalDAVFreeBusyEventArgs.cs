namespace nsoftware.@async.IPWorks {
	using System;
	using System.Threading;

    /// <summary>
    /// Fired when a busy type and range is returned from a server.
    /// </summary>
    /// <remarks>
    /// BusyType will contain the busy type (e.g. BUSY, BUSY-TENTATIVE) and BusyRange will contain the busy range of this boundary.
    /// </remarks>
    public class CalDAVFreeBusyEventArgs : AsyncEventArgs {
		internal string Charset;

		internal string _BusyType;
		/// <summary>
		/// BusyRange is a raw date/time string and nothing here parses it; BusyType holds values
		/// such as BUSY.
		/// </summary>
		internal string _BusyRange;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVFreeBusyEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// A Busy-Type.
		/// </summary>
		public string BusyType { get { return this._BusyType; } }
		
		/// <summary>
		/// Date/Time range.
		/// </summary>
		public string BusyRange { get { return this._BusyRange; } }
		
	}
}
