using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the ConnectionStatus event.
	/// </summary>
	public class RestConnectionStatusEventArgs : EventArgs {
		
		/// <summary>
		///   Type of connection event.
		/// </summary>
		public string ConnectionEvent { 
			get {
					return _ConnectionEvent; }
		}
		
		/// <summary>
		///   The status code reported.
		/// </summary>
		public int StatusCode { 
			get {
					return _StatusCode; }
		}
		
		/// <summary>
		///   Description of the status code.
		/// </summary>
		public string Description { 
			get {
					return _Description; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read by any getter here; the three fields below are filled internally
		/// before raising.
		/// </summary>
		internal string Charset = null;
		internal string _ConnectionEvent = null;
		/// <summary>
		/// Defaults to 0; only the component's assignment gives it meaning for a given
		/// ConnectionEvent.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		public RestConnectionStatusEventArgs() { }
		#endregion
	}
}
