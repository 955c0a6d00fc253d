/*
 * Event data for a status line: HTTP version string, numeric status code and description, assigned
 * through internal fields and exposed by read-only getters.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	public class SoapStatusEventArgs : EventArgs {
		internal string Charset = null;
		public string HTTPVersion {
			get {
				return _HTTPVersion;
			}
		}
		internal string _HTTPVersion = null;

		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		internal int _StatusCode = 0;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description = null;    
		public SoapStatusEventArgs() {}
	}
}
