namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Fired when the server tries to set a cookie/cookies.
    /// </summary>
    /// <remarks>
    /// The CalDAVSetCookieEvent is fired when a Set-Cookie header is received in a response.
    /// 
    /// <i>Value</i> holds the cookie's value. Additional cookie attributes, such as Expires, Domain, Path, and Secure, are provided in their respective parameters.
    /// </remarks>
    public class CalDAVSetCookieEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// The event fires once per Set-Cookie header. The cookie attributes arrive already split
		/// into separate fields, and all of them are read-only to handlers.
		/// </summary>
		internal string _Name;
		internal string _Value;
		/// <summary>
		/// Expires is kept as the raw string and is not parsed into a date here.
		/// </summary>
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		/// <summary>
		/// Secure reports the cookie's Secure attribute; handlers cannot change it.
		/// </summary>
		internal bool _Secure;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVSetCookieEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The name of the cookie.
		/// </summary>
		public string Name { get { return this._Name; } }
		
		/// <summary>
		/// The value to be set for the cookie.
		/// </summary>
		public string Value { get { return this._Value; } }
		
		/// <summary>
		/// The date and time at which the cookie expires.
		/// </summary>
		public string Expires { get { return this._Expires; } }
		
		/// <summary>
		/// The domain to which this cookie applies.
		/// </summary>
		public string Domain { get { return this._Domain; } }
		
		/// <summary>
		/// The path to which this cookie applies.
		/// </summary>
		public string Path { get { return this._Path; } }
		
		/// <summary>
		/// Whether to secure the cookie.
		/// </summary>
		public bool Secure { get { return this._Secure; } }
		
	}
}
