// Absent classes of the Qbobject control, written from its callers: its event arguments, connection-mode
// enumeration, exception and event sink.
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class QbobjectErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class QbobjectStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class QbobjectWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum QbobjectQBConnectionModes { qbcmNotConnected = 0, qbcmUserAppCancel = 1, qbcmMultiUserApp = 2, qbcmMultiUserOnlyApp = 3 }

	public class IBizQBQbobjectException : Exception {
		internal IBizQBQbobjectException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}

namespace nsoftware.core {
	// The Qbobject control's event sink.
	internal interface ibq42fy : ibq42da {
	}
}

