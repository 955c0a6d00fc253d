/*
 * Reports the outcome of an asynchronous operation as an error code and a description, both
 * read-only to handlers and filled through internal fields.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		
		public string Description {
			get { return _Description; }
		}
		
		public DCAuthWebServerAsyncCompletedEventArgs() : base() { }
	}
}
