/*
 * Exception that carries an integer code alongside its message, plus static helpers that turn any
 * exception into a message or a code. A code is taken from the MailException itself or from a
 * SocketException; a SocketException gives its native ErrorCode when FipsState says so and its
 * SocketError value otherwise. Any other exception falls back to UnknownError, 700. Every
 * constructor ends in the three-argument one, so the one-argument form takes both its code and its
 * text from the wrapped exception.
 */
using System;
using System.Net.Sockets;

namespace NamedPipes {
internal class MailException : System.Exception {
	public const int Undefined = -1;

	public const int Success = 0;

	public const int GeneralError = 699;

	public const int UnknownError = 700;

	private int code;

	public static string GetFullMessage(System.Exception a) {
		// For a type-initializer failure, the inner exception's message is appended on a new line;
		// this relies on InnerException being set.
		if (a is TypeInitializationException) {
			return 
				a.Message +
				"\r\n" +
				a.InnerException.Message;
		}
		return a.Message;
	}

	public static string GetTrimmedMessage(System.Exception a, bool b) {
		var c = GetFullMessage(a);
		// Trim unnecessary whitespace
		if (c != null && b) {
			var d = 0;
			var e = c.Length - 1;
			// Scans in from both ends past spaces, tabs, CR and LF. For example, " \r\nabc\t" ends
			// with d=3 and e=5 and slices out "abc". All-whitespace text leaves d>e and becomes
			// "".
			while (d <= e) {
				if (c[d] != ' ' && c[d] != '\t' && c[d] != '\r' && c[d] != '\n') {
					break;
				}
				d++;
			}
			while (e >= d) {
				if (c[e] != ' ' && c[e] != '\t' && c[e] != '\r' && c[e] != '\n') {
					break;
				}
				e--;
			}
			if (d > e) {
				c = "";
			}
			else {
				c = StringHelper.Slice(c, d, e + 1);
			}
		}
		return c;
	}

	public static string GetMessageOrDefault(System.Exception a, string b) {
		var c = GetFullMessage(a);
		if (c != null && c.Length != 0) {
			return c;
		}
		return b;
	}

    public static int GetErrorCode(System.Exception a) {
		return GetCodeFor(a);
	}

	private static int GetCodeFor(System.Exception a) {
		if (a is MailException) {
			return ((MailException)a).GetCode();
		}
		if (a is SocketException) {
			if (!FipsState.UseNativeErrorCodes()) {
				return (int)((SocketException)a).SocketErrorCode;
			}
			return ((SocketException)a).ErrorCode;
		}
		return UnknownError;
	}

	private static string GetMessageFor(System.Exception a) {
		if (a is MailException) {
			return ((MailException)a).GetText();
		}
		return "System error: " + GetFullMessage(a);
	}

	public MailException(System.Exception a, int b, string c):base(c,a) {
		this.code = b;
	}

	public MailException(int a, string b):this((System.Exception)null, a, b) {
	}

	/// <summary>
	/// The message-only form records code 0, Success.
	/// </summary>
	public MailException(string a):this(0, a) {
	}

	public MailException(System.Exception a, string b):this(a, GetCodeFor(a), b) {
	}

	public MailException(System.Exception a):this(a, GetMessageFor(a)) {
	}

	public virtual int GetCode() {
		return this.code;
	}

	public virtual string GetText() {
		return this.Message;
	}
}

}
