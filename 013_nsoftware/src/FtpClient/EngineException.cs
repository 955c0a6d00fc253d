using System;

namespace FtpClient {
	/// <summary>Error of the async engines, carrying a numeric code.</summary>
	internal class EngineException : Exception {
		private int code;

		public EngineException(Exception inner, int code, string message) : base(message, inner) {
			this.code = code;
		}

		public int GetCode() {
			return code;
		}
	}
}
