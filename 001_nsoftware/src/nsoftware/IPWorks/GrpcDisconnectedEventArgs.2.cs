/*
 * Holds the status code and description that FireDisconnected hands to OnDisconnected handlers;
 * values are fixed at construction and only Charset is set later.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcDisconnectedEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode;
		
		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public GrpcDisconnectedEventArgs(int statusCode, string description) {
			_StatusCode = statusCode;
			_Description = description;
		}
		
	}
	
}
