// Absent runtime class, written from its callers: the exception every engine error derives from (its base
// IBizQBException is what the Salesreceipt control catches).
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42ez : nsoftware.IBizQB.IBizQBException {
		protected internal int g;
		protected internal ibq42d h;

		public ibq42ez() : this(0, ibq42d.a("")) {
		}

		public ibq42ez(ibq42d message) : this(0, message) {
		}

		public ibq42ez(int code, ibq42d message) : base(ibq42d.a(message)) {
			g = code;
			h = message;
		}

		public ibq42ez(System.Exception cause) : base(cause.Message, cause) {
			g = 0;
			h = ibq42d.a(cause.Message);
		}

		public virtual int a4() {
			return g;
		}

		public virtual ibq42d dx() {
			return h;
		}
	}
}

namespace nsoftware.core {
	// The exception the HTTP protocol errors derive from (HttpProtocolException).
	internal class ibq42cf : ibq42ez {
		public ibq42cf(int code, ibq42d message) : base(code, message) {
		}
	}
}
