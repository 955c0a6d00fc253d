/*
 * Exception type for the message verifier with no members of its own; each constructor passes a
 * message, an inner exception or a Core error object on to SecureBlackboxException.
 */
using System;
namespace nsoftware.SecureBlackbox {

[Serializable]
public class SecureBlackboxMessageVerifierException : SecureBlackboxException {
	
	public SecureBlackboxMessageVerifierException() : base() { }

	public SecureBlackboxMessageVerifierException(String msg) : base(msg) { }

	public SecureBlackboxMessageVerifierException(String msg, Exception e) : base(msg, e) { }
	
	internal SecureBlackboxMessageVerifierException(Core.SecureBlackboxErrorBase e) : base(e) { }

}}
