using System;
using System.Net.Sockets;

namespace CertificateTools {
	// Absent engine error: a code and a message; IPWorksException reads both (GetCode, GetMessageText).
	// Built from another exception it keeps that exception's code (a NativeException's, a socket error's).
	internal class NativeException : Exception {
		private int code;

		public NativeException(int code, string message) : base(message) {
			this.code = code;
		}

		public NativeException(Exception inner, int code, string message) : base(message, inner) {
			this.code = code;
		}

		public NativeException(string message) : this(0, message) {
		}

		public NativeException(Exception inner, string message) : base(message, inner) {
			this.code = GetErrorCode(inner);
		}

		public NativeException(Exception inner) : base(GetMessage(inner), inner) {
			this.code = GetErrorCode(inner);
		}

		public int GetCode() { return code; }
		public int GetErrorCode() { return code; }
		public int _DpE() { return code; }
		public int Code() { return code; }
		public int GetStatus() { return code; }
		public string GetMessageText() { return Message; }
		public string GetMessage() { return Message; }
		public string GetErrorText() { return Message; }
		public int ErrorCode() { return GetErrorCode(); }
		public string Description() { return Message; }
		public string GetDescription() { return Message; }
		public string GetText() { return Message; }
		public string GetErrorMessage() { return Message; }
		public string _UFE() { return Message; }

		public static string GetMessage(Exception e) { return e == null ? "" : e.Message; }
		public static string _9NG(Exception e) { return GetMessage(e); }
		public static string Describe(Exception e) { return GetMessage(e); }
		public static string GetErrorMessage(Exception e) { return GetMessage(e); }
		public static int _YsE(Exception e) { return GetErrorCode(e); }
		public static int GetErrorCode(Exception e) {
			if (e is NativeException) return ((NativeException)e).code;
			if (e is SocketException) return ((SocketException)e).ErrorCode;
			return 0;
		}
	}
}
