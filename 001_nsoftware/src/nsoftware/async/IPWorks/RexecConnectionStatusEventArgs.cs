using System;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	///   The data for the <see cref="Rexec.OnConnectionStatus" /> event.
	/// </summary>
	public class RexecConnectionStatusEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal and never read here, so callers only see ConnectionEvent, StatusCode
		/// and Description.
		/// </summary>
		internal string Charset = null;
        /// <summary>
        /// Gets the kind of connection status event that has occurred.
        /// </summary>
        public string ConnectionEvent { get { return _ConnectionEvent; } }

        /// <summary>
        /// ConnectionEvent is null unless assigned; the class itself never sets it, so handlers
        /// should allow for null.
        /// </summary>
        internal string _ConnectionEvent = null;
        /// <summary>
        /// Gets the connection attempt status code.
        /// </summary>
        public int StatusCode { get { return _StatusCode; } }

        /// <summary>
        /// StatusCode defaults to 0 when nothing assigns it.
        /// </summary>
        internal int _StatusCode = 0;
        /// <summary>
        /// Gets the description of the status event.
        /// </summary>
        public string Description { get { return _Description; } }

        internal string _Description = null;

        public RexecConnectionStatusEventArgs() : base() {
      }
	}
}
