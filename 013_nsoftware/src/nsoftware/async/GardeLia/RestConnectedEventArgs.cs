using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Connected event.
	/// </summary>
	public class RestConnectedEventArgs : EventArgs {
		
		/// <summary>
		///   The status code returned by the secure server.  This is 0 for success, and nonzero for failure.
		/// </summary>
		public int StatusCode { 
			get {
					return _StatusCode; }
		}
		
		/// <summary>
		///   Text describing the status code.
		/// </summary>
		public string Description { 
			get {
					return _Description; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused by these getters; the fields are assigned internally before the event
		/// is raised.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Defaults to 0, which also reads as success, so an unfilled instance looks like a
		/// success.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		public RestConnectedEventArgs() {  }
		#endregion
	}
}
