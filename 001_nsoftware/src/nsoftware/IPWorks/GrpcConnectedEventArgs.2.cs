/*
 * Carries the status code and description that Grpc.FireConnected passes to OnConnected handlers;
 * Charset is filled from the component before any handler runs.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcConnectedEventArgs : EventArgs {
	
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
		
		public GrpcConnectedEventArgs(int statusCode, string description) {
			_StatusCode = statusCode;
			_Description = description;
		}
		
	}
	
}
