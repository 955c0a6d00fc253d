// Absent classes of the Salesreceipt control, written from its callers: its event arguments,
// connection-mode enumeration and exception, and the exception IBizQBException that its calls into
// the engine catch (the base of the engines' own exception ibq42ez).
using System;

namespace nsoftware.IBizQB {
	public class SalesreceiptErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class SalesreceiptStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class SalesreceiptWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum SalesreceiptQBConnectionModes {
		qbcmNotConnected = 0,
		qbcmUserAppCancel = 1,
		qbcmMultiUserApp = 2,
		qbcmMultiUserOnlyApp = 3
	}

	public class IBizQBException : Exception {
		public IBizQBException(Exception cause) : base(cause.Message, cause) {
		}

		internal IBizQBException(string message) : base(message) {
		}

		internal IBizQBException(string message, Exception cause) : base(message, cause) {
		}
	}

	public class IBizQBSalesreceiptException : Exception {
		private readonly int code;

		internal IBizQBSalesreceiptException(IBizQBException cause) : base(cause.Message, cause) {
			code = cause is nsoftware.core.ibq42ez ? ((nsoftware.core.ibq42ez) cause).a4() : 0;
		}

		public int Code { get { return code; } }
	}
}
