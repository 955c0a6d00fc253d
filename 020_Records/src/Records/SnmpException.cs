namespace Records {
using System;

// Written from its callers (absent from the repo): the MIB parser's error, an EngineException with the same code and
// message; the static M gives an exception's message.
internal class SnmpException : EngineException {
	public SnmpException(int code, string message) : base(code, message) {}

	public static string M(Exception ex) {
		return ex.Message;
	}
}
}
