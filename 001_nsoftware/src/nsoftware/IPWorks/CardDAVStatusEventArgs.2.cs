using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired when the HTTP status line is received from the server.
	/// </summary>
	/// <remarks>
	///   This event is fired when the HTTP client receives a status line from the HTTP server.  Typically, this information is useful for debugging purposes.
	///   
	///   The StatusCode parameter reflects the HTTP server status code as documented in the HTTP specification; it is a numeric code that identifies the request completion status. The Description parameter reflects the HTTP server status message as documented in the HTTP specification; it is a human readable string associated with the returned StatusCode.
	///   HTTPVersion returns the HTTP version returned by the HTTP server.
	/// </remarks>
	public class CardDAVStatusEventArgs : EventArgs {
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
		/// The HTTP protocol version returned by the server.
		/// </summary> 
		public string HTTPVersion { get { return _HTTPVersion;} }

		/// <summary>
		/// The HTTP error code returned by the server.
		/// </summary> 
		public int StatusCode { get { return _StatusCode;} }

		/// <summary>
		/// A description of the HTTP error.
		/// </summary> 
		public string Description { get { return _Description;} }

		/// <summary>
		/// Raw values from the status line. For "HTTP/1.1 207 Multi-Status" these are "1.1" or
		/// similar, 207 and "Multi-Status".
		/// </summary>
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;

		/// <summary>Internal constructor for specialized Status event.</summary>
		internal CardDAVStatusEventArgs() {
		}

		/// <exclude/>
		public CardDAVStatusEventArgs(string HTTPVersion, int statusCode, string description) {
			_HTTPVersion = HTTPVersion;
			_StatusCode = statusCode;
			_Description = description;
		}
		/// <exclude/>
		public CardDAVStatusEventArgs StatusEventArgs {
		  // Copies the three values only. Charset is not carried over.
		  get { return new CardDAVStatusEventArgs(_HTTPVersion, _StatusCode, _Description); }
		}
	}
}
