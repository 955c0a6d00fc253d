using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Error event.
	/// </summary>
	public class RestErrorEventArgs : EventArgs {
		
		/// <summary>
		///   The code associated with this error.
		/// </summary>
		public int ErrorCode { 
			get {
					return _ErrorCode; }
		}
		
		/// <summary>
		///   A description of the error.
		/// </summary>
		public string Description { 
			get {
					return _Description; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is not read; the code and description are assigned internally before the Error
		/// event is raised.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Defaults to 0 until set, so a zero here does not by itself show an error was reported.
		/// </summary>
		internal int _ErrorCode = 0;
		internal string _Description = null;
		public RestErrorEventArgs() {   }
		#endregion
	}
}
