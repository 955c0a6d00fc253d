using System;

namespace FtpClient {
	/// <summary>
	/// The engine error under the name the BER codec and the async engines use; it is an
	/// EngineException2, so the engines' handlers catch it too.
	/// </summary>
	internal class EngineException : EngineException2 {
		public EngineException(int code, string message) : base(code, message) {
		}

		public EngineException(Exception inner) : base(inner) {
		}

		public EngineException(Exception inner, int code, string message) : base(inner, code, message) {
		}

		public int P() {
			return GetCode();
		}
	}
}
