/*
 * Event data carrying a status code and a description, set through internal fields and read by
 * handlers through getters.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	public class SoapConnectedEventArgs : EventArgs {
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
		public SoapConnectedEventArgs() {}
	}
}
