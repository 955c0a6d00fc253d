// Absent classes of the Invoice control, written from its callers: its event arguments, its
// connection-mode enumeration and its exception.
using System;

namespace nsoftware.IBizQB {
	public class InvoiceErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class InvoiceStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class InvoiceWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum InvoiceQBConnectionModes {
		qbcmNotConnected = 0,
		qbcmUserAppCancel = 1,
		qbcmMultiUserApp = 2,
		qbcmMultiUserOnlyApp = 3
	}

	public class IBizQBInvoiceException : Exception {
		private readonly int code;

		internal IBizQBInvoiceException(nsoftware.core.ibq42ez cause) : base(nsoftware.core.j2cs.ibq42d.a(cause.dx()), cause) {
			code = cause.a4();
		}

		public int Code { get { return code; } }
	}
}
