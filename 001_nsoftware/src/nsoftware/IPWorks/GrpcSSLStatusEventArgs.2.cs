/*
 * Carries one progress message about the secure connection from FireSSLStatus to OnSSLStatus
 * handlers.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcSSLStatusEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public string Message {
			get { return _Message; }
		}
		internal string _Message;
		
		public GrpcSSLStatusEventArgs(string message) {
			_Message = message;
		}
		
	}
	
}
