using System;
using System.IO;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired for every cookie set by the server.
	/// </summary>
	/// <remarks>
	///   This event is fired when the server returns a "Set-Cookie:" header.
	///   
	///   When cookies are stored in the Cookies property collection (which can optionally be persisted) they can be returned with subsequent requests.
	/// </remarks>
	public class CardDAVSetCookieEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		private String _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

	  

		/// <summary>
		/// The name of the cookie.
		/// </summary> 
		public string Name { get { return _Name;} }

		/// <summary>
		/// The value of the cookie.
		/// </summary> 
		public string Value { get { return _Value;} }

		/// <summary>
		/// The expiration date of the cookie, in the GMT format.
		/// </summary> 
		public string Expires { get { return _Expires;} }

		/// <summary>
		/// The domain on which this cookie is valid.
		/// </summary> 
		public string Domain { get { return _Domain;} }

		/// <summary>
		/// A URL-subset to which this cookie applies.
		/// </summary> 
		public string Path { get { return _Path;} }

		/// <summary>
		/// Whether the cookie is secure (whether SSL must be used with this cookie). Set to Yes if it should only be sent via secure methods like SSL.
		/// </summary> 
		public bool Secure { get { return _Secure;} }

		/// <summary>
		/// All values are passed through as text from the Set-Cookie header. Expires is not parsed
		/// into a date here.
		/// </summary>
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		/// <summary>
		/// True when the cookie may only be sent over a secure connection.
		/// </summary>
		internal bool _Secure;

		/// <summary>Internal constructor for specialized SetCookie event.</summary>
		internal CardDAVSetCookieEventArgs() {
		}

		/// <exclude/>
		public CardDAVSetCookieEventArgs(string name, string value, string expires, string domain, string path, bool secure) {
			_Name = name;
			_Value = value;
			_Expires = expires;
			_Domain = domain;
			_Path = path;
			_Secure = secure;
		}
		/// <exclude/>
		public CardDAVSetCookieEventArgs SetCookieEventArgs {
		  // Copies all six values only. Charset is not carried over.
		  get { return new CardDAVSetCookieEventArgs(_Name, _Value, _Expires, _Domain, _Path, _Secure); }
		}
	}
}
