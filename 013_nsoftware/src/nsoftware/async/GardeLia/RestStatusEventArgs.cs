using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Status event.
	/// </summary>
	public class RestStatusEventArgs : EventArgs {
		
		/// <summary>
		///   The HTTP version.
		/// </summary>
		public string HTTPVersion { 
			get {
					return _HTTPVersion; }
		}
		
		/// <summary>
		///   The status code.
		/// </summary>
		public int StatusCode { 
			get {
					return _StatusCode; }
		}
		
		/// <summary>
		///   The reason, corresponding to the status code.
		/// </summary>
		public string Description { 
			get {
					return _Description; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read; the fields hold the parsed parts of the HTTP status line.
		/// </summary>
		internal string Charset = null;
		internal string _HTTPVersion = null;
		/// <summary>
		/// Defaults to 0, which is not a real HTTP status, until assigned.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		public RestStatusEventArgs() {  }
		#endregion
	}
}
