using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerResourceWriteEventArgs : EventArgs {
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
		/// OperationStatus reads 0 unless assembly code or the handler has assigned it.
		/// </summary>
		internal int _OperationStatus;
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}
	}
}
