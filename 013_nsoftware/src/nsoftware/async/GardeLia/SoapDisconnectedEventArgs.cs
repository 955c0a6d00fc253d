/*
 * Event data for a disconnect, holding a status code and a description that the library assigns
 * and handlers only read.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	public class SoapDisconnectedEventArgs : EventArgs {
		internal string Charset = null;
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
		public SoapDisconnectedEventArgs() {}
	}
}
