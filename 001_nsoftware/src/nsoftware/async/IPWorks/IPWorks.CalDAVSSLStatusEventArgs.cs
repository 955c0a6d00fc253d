namespace nsoftware.@async.IPWorks {
	using System.Threading;

    /// <summary>
    /// Shows the progress of the secure connection.
    /// </summary>
    /// <remarks>
    /// This event is fired only when a secure connection is requested. After the initial contact between client and server, the event will fire each message including handshakes sent and received. 
    /// </remarks>
    public class CalDAVSSLStatusEventArgs : AsyncEventArgs {
		internal string Charset;

		/// <summary>
		/// This holds one message per step of the secure connection, handshake messages included,
		/// and is read-only for handlers.
		/// </summary>
		internal string _Message;

		/// <summary>
		/// Main constructor.
		/// </summary>
		public CalDAVSSLStatusEventArgs (CancellationToken cancellationToken) : base (cancellationToken) {}

		/// <summary>
		/// The message from the security implementation.
		/// </summary>
		public string Message { get { return this._Message; } }
		
	}
}
