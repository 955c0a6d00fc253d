using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Disconnected event.
	/// </summary>
	public class RestDisconnectedEventArgs : EventArgs {
		
		/// <summary>
		///   The status code returned by the secure server.  This is 0 for graceful closure, and nonzero for errors.
		/// </summary>
		public int StatusCode { 
			get {
					return _StatusCode; }
		}
		
		/// <summary>
		///   Text describing the condition.
		/// </summary>
		public string Description { 
			get {
					return _Description; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused by these getters; the values are filled internally before the event
		/// fires.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Defaults to 0, which means graceful closure, so an unset instance reports a clean close.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		public RestDisconnectedEventArgs() {   }
		#endregion
	}
}
