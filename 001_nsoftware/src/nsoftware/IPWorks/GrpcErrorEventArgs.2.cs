/*
 * Error payload for OnError, built by FireError or when another event's handler throws.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcErrorEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;
		
		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		/// <summary>
		/// ReportEventError uses this, then fills _ErrorCode and _Description from the caught
		/// exception.
		/// </summary>
		public GrpcErrorEventArgs() {
		}
		
		public GrpcErrorEventArgs(int errorCode, string description) {
			_ErrorCode = errorCode;
			_Description = description;
		}
		
	}
	
}
