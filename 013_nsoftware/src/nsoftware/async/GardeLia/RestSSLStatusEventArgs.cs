using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the SSLStatus event.
	/// </summary>
	public class RestSSLStatusEventArgs : EventArgs {
		
		/// <summary>
		///   The message string received from the server.
		/// </summary>
		public string Message { 
			get {
					return _Message; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; Message stays null until the component assigns it.
		/// </summary>
		internal string Charset = null;
		internal string _Message = null;
		public RestSSLStatusEventArgs() { }
		#endregion
	}
}
