namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired when an HTTP status line (or equivalent) is received from the server.
    /// </summary>
    /// <remarks>
    /// The HTTPVersion parameter represents the HTTP version returned by the server. The StatusCode parameter is the status code returned by the server. The Description includes the status information that the server sent.
    /// </remarks>
    public class CalDAVStatusEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// HTTPVersion is kept as the string the server sent; StatusCode is the numeric code and
		/// Description the server's status text.
		/// </summary>
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVStatusEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The HTTP version supplied by the event.
		/// </summary>
		public string HTTPVersion { get { return this._HTTPVersion; } }
		
		/// <summary>
		/// The status code supplied by the event.
		/// </summary>
		public int StatusCode { get { return this._StatusCode; } }
		
		/// <summary>
		/// The status description supplied by the event.
		/// </summary>
		public string Description { get { return this._Description; } }
		
	}
}
