// Absent classes of the Vendor control, written from its callers: its event arguments, its
// connection-mode enumeration, its exception and the event sink its engine is given.
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class VendorErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class VendorStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class VendorWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum VendorQBConnectionModes { qbcmNotConnected = 0, qbcmUserAppCancel = 1, qbcmMultiUserApp = 2, qbcmMultiUserOnlyApp = 3 }

	public class IBizQBVendorException : Exception {
		internal IBizQBVendorException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}

namespace nsoftware.core {
	// The Vendor control's event sink.
	internal interface ibq42e2 : ibq42da {
	}
}
