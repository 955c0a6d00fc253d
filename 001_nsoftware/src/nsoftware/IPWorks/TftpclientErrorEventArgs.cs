/*
 * Holds the code and description of a TFTP client error for OnError handlers, which can only read
 * them.
 */
namespace nsoftware.IPWorks {
	using System;

	public class TftpclientErrorEventArgs : EventArgs { 
		//inputs
		internal string Charset = null;

		//outputs
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get {return _ErrorCode;}
		}

		public string Description {
			get {return _Description;}
		}
	}
}
