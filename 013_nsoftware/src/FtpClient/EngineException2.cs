using System;

namespace FtpClient {
	/// <summary>
	/// Error raised by the engines, carrying a numeric code; the components turn it into their
	/// public exception.
	/// </summary>
	internal class EngineException2 : Exception {
		private int code;

		public EngineException2(int code, string message) : base(message) {
			this.code = code;
		}

		public EngineException2(Exception inner) : this(inner, CodeOf(inner), GetMessage(inner)) {
		}

		public EngineException2(Exception inner, int code, string message) : base(message, inner) {
			this.code = code;
		}

		public int getCode() {
			return code;
		}

		public string getMessage() {
			return Message;
		}

		public string e() {
			return Message;
		}

		public int S() {
			return code;
		}

		public int GetCode() {
			return code;
		}

		public string GetDescription() {
			return Message;
		}

		public string GetMessage() {
			return Message;
		}

		public static string S(Exception ex) {
			return GetMessage(ex);
		}

		public static string GetMessage(Exception ex) {
			return ex.Message;
		}

		private static int CodeOf(Exception ex) {
			if (ex is EngineException2) return ((EngineException2) ex).code;
			if (ex is System.Net.Sockets.SocketException) return ((System.Net.Sockets.SocketException) ex).ErrorCode;
			return -1;
		}
	}
}
