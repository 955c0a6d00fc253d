/*
 * Passes the HTTP version, numeric status code and description, as given to FireStatus, to
 * OnStatus handlers.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcStatusEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public string HTTPVersion {
			get { return _HTTPVersion; }
		}
		internal string _HTTPVersion;
		
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode;
		
		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		/// <summary>
		/// All three values are stored unchanged; none has a setter, so handlers can only read
		/// them.
		/// </summary>
		public GrpcStatusEventArgs(string HTTPVersion, int statusCode, string description) {
			_HTTPVersion = HTTPVersion;
			_StatusCode = statusCode;
			_Description = description;
		}
		
	}
	
}
