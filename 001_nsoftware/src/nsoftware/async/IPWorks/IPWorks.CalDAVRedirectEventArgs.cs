namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired when a redirect status is received, thus allowing you to follow URLs that have moved.
    /// </summary>
    /// <remarks>
    /// By setting <i>Accept</i>, it is possible to decide whether the URL in <i>Location</i> should be used.
    /// </remarks>
    public class CalDAVRedirectEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// This is the redirect target exactly as the server gave it.
		/// </summary>
		internal string _Location;
		/// <summary>
		/// Accept is the only writable member, and the handler's value decides whether Location is
		/// followed.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVRedirectEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The URL the server redirected the request to.
		/// </summary>
		public string Location { get { return this._Location; } }
		
		/// <summary>
		/// Determines whether the redirect is accepted.
		/// </summary>
		public bool Accept { get { return this._Accept; } set { this._Accept = value; } }
		
	}
}
