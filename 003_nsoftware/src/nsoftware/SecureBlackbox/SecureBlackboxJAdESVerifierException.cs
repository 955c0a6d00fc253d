/*
 * Defines the JAdES verifier's exception type. It has public constructors for no message, a
 * message, or a message with an inner exception, and internal ones for the two Core error types.
 * All of them pass straight to SecureBlackboxException.
 */
namespace nsoftware.SecureBlackbox {
using System;

[Serializable]
public class SecureBlackboxJAdESVerifierException : SecureBlackboxException {
	public SecureBlackboxJAdESVerifierException() {
	}
	public SecureBlackboxJAdESVerifierException(string msg)
		: base(msg) {
	}
	public SecureBlackboxJAdESVerifierException(string msg, Exception e)
		: base(msg, e) {
	}
	internal SecureBlackboxJAdESVerifierException(Core.SecureBlackboxErrorBase e) : base(e) {
	}
	internal SecureBlackboxJAdESVerifierException(Core.SecureBlackboxException2 e) : base(e) {
	}

}

}
