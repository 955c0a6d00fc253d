using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerResourceReadEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _SessionID;
		public string SessionID {
			get { return _SessionID; }
		}

		internal string _Handle;
		public string Handle {
			get { return _Handle; }
		}

		/// <summary>
		/// Size is an int, so one event can state at most int.MaxValue units.
		/// </summary>
		internal int _Size;
		public int Size {
			get { return _Size; }
		}

		internal int _OperationStatus;
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
	}
}
