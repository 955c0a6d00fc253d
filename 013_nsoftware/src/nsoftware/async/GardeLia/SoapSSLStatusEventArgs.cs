/*
 * Event data carrying one read-only SSL status message, null until assigned internally.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		public string Message {
			get {
				return _Message;
			}
		}
		internal string _Message = null;    
		public SoapSSLStatusEventArgs() {}
	}

}
