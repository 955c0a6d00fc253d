using System;

namespace nsoftware.IPWorks {
	/*
		* The NetclockErrorEventArgs type provides information about Error events.
		*/
	public class NetclockErrorEventArgs : EventArgs {
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}
}
