using System;

namespace CertificateTools {
	// Absent engine error: a code and a message; IPWorksException reads both (GetCode, GetMessageText).
	internal class NativeException : Exception {
		private int code;

		public NativeException(int code, string message) : base(message) {
			this.code = code;
		}

		public NativeException(Exception inner, int code, string message) : base(message, inner) {
			this.code = code;
		}

		public int GetCode() {
			return code;
		}

		public string GetMessageText() {
			return Message;
		}
	}
}
