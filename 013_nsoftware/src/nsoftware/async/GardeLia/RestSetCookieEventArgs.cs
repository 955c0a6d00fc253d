using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the SetCookie event.
	/// </summary>
	public class RestSetCookieEventArgs : EventArgs {
		
		/// <summary>
		///   The name of the cookie.
		/// </summary>
		public string Name { 
			get {
					return _Name; }
		}
		
		/// <summary>
		///   The value of the cookie.
		/// </summary>
		public string Value { 
			get {
					return _Value; }
		}
		
		/// <summary>
		///   Expiration date using the date/time format of the HTTP standard.
		/// </summary>
		public string Expires { 
			get {
					return _Expires; }
		}
		
		/// <summary>
		///   The domain in which period-separated components are to be verified from the rightmost in order.
		/// </summary>
		public string Domain { 
			get {
					return _Domain; }
		}
		
		/// <summary>
		///   The prefix in which the directory needs to be verified using a left to right byte-by-byte match.
		/// </summary>
		public string Path { 
			get {
					return _Path; }
		}
		
		/// <summary>
		///   Whether this cookie needs to be communicated securely.
		/// </summary>
		public bool Secure { 
			get {
					return _Secure; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; every cookie attribute is assigned internally, and any attribute left
		/// unassigned stays null or false.
		/// </summary>
		internal string Charset = null;
		internal string _Name = null;
		internal string _Value = null;
		/// <summary>
		/// Kept as the raw header text, not parsed into a DateTime, so handlers must parse it
		/// themselves.
		/// </summary>
		internal string _Expires = null;
		internal string _Domain = null;
		internal string _Path = null;
		/// <summary>
		/// Defaults to false, so a cookie is reported as not secure unless the component sets the
		/// flag.
		/// </summary>
		internal bool _Secure = false;
		public RestSetCookieEventArgs() {  }
		#endregion
	}
}
