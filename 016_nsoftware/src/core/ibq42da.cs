// Absent runtime interfaces, written from their callers: the event sink a component gives its engine
// (ibq42da: b = error, a(text) = status, a(code, text) = warning) and the QuickBooks-object mark (ibq42gg).
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal interface ibq42da {
		void b(int errorCode, ibq42d description);
		void a(ibq42d message);
		void a(int code, ibq42d description);
	}

	internal interface ibq42gg : ibq42da {
	}
}
