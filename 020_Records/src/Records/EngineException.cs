namespace Records {
using System;

// Written from its callers (absent from the repo): the engine's error, a code and a message.
internal class EngineException : Exception {
	private int code;

	public EngineException(int code, string message) : base(message) {
		this.code = code;
	}

	public EngineException(Exception inner) : this(inner, inner is EngineException ? ((EngineException) inner).code : -1, inner.Message) {}

	public EngineException(Exception inner, int code, string message) : base(message, inner) {
		this.code = code;
	}

	public int GetCode() {
		return code;
	}

	public string GetMessage() {
		return Message;
	}

	public int M() {
		return code;
	}

	public string s() {
		return Message;
	}
}
}
