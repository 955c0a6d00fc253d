using System;
using System.Net.Sockets;

namespace FtpClient {
	/// <summary>An engine error raised by the listening server and the LDAP filter reader.</summary>
	internal class ProtocolException : EngineException2 {
		public ProtocolException(int code, string message) : base(code, message) {
		}

		public ProtocolException(Exception inner, int code, string message) : base(inner, code, message) {
		}

		/// <summary>The message of an error.</summary>
		public static string S(Exception ex) {
			return ex.Message;
		}

		/// <summary>The socket error code of an error (0 when it is no socket error).</summary>
		public static int e(Exception ex) {
			return ex is SocketException ? ((SocketException) ex).ErrorCode : ex is EngineException2 ? ((EngineException2) ex).getCode() : 0;
		}
	}
}
