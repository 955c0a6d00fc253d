/*
 * Read-only payload for OnConnectionStatus, built by FireConnectionStatus from the connection
 * event name, status code and description; the component assigns Charset afterwards.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcConnectionStatusEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal string _ConnectionEvent;
		
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode;
		
		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		/// <summary>
		/// Arguments arrive in the same order FireConnectionStatus receives them, and none can
		/// change after construction.
		/// </summary>
		public GrpcConnectionStatusEventArgs(string connectionEvent, int statusCode, string description) {
			_ConnectionEvent = connectionEvent;
			_StatusCode = statusCode;
			_Description = description;
		}
		
	}
	
}
