/*
 * Reports an error on a connection with a code, a description and two flags, Fatal and Remote, all
 * read-only to handlers.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerErrorEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal int _ErrorCode;
		/// <summary>
		/// Both flags are false unless their internal fields are assigned before the event is
		/// raised.
		/// </summary>
		internal bool _Fatal;
		internal bool _Remote;
		internal string _Description;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		
		public bool Fatal {
			get { return _Fatal; }
		}
		
		public bool Remote {
			get { return _Remote; }
		}
		
		public string Description {
			get { return _Description; }
		}
		
		public DCAuthWebServerErrorEventArgs() : base() { }
	}
}
