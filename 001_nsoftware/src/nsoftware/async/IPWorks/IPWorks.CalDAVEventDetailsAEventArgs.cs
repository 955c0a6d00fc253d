namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired for each calendar resource returned by the server.
    /// </summary>
    public class CalDAVEventDetailsEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// The event fires once per calendar resource, so these five fields describe that one
		/// resource and never a whole listing.
		/// </summary>
		internal string _ResourceURI;
		internal string _ResponseStatus;
		/// <summary>
		/// The ETag is passed through as a string and is not parsed here.
		/// </summary>
		internal string _ETag;
		internal string _CalendarData;
		internal string _Summary;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVEventDetailsEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The URI of the calendar resource or the resource that was requested.
		/// </summary>
		public string ResourceURI { get { return this._ResourceURI; } }
		
		/// <summary>
		/// The ResponseStatus for this resource.
		/// </summary>
		public string ResponseStatus { get { return this._ResponseStatus; } }
		
		/// <summary>
		/// The ETag for this resource.
		/// </summary>
		public string ETag { get { return this._ETag; } }
		
		/// <summary>
		/// The calendar data that was returned for this resource.
		/// </summary>
		public string CalendarData { get { return this._CalendarData; } }
		
		/// <summary>
		/// The Summary proeprty for this resource. The summary property is the event title.
		/// </summary>
		public string Summary { get { return this._Summary; } }
		
	}
}
