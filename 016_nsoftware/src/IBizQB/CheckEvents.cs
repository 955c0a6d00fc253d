// Absent classes of the Check control, written from its callers: its connection-mode enumeration,
// its exception and the event sink its engine is given (its event arguments are in Check.cs).
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public enum CheckQBConnectionModes { qbcmNotConnected = 0, qbcmUserAppCancel = 1, qbcmMultiUserApp = 2, qbcmMultiUserOnlyApp = 3 }

	public class IBizQBCheckException : Exception {
		internal IBizQBCheckException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}

namespace nsoftware.core {
	// The Check control's event sink.
	internal interface ibq42dg : ibq42da {
	}
}
