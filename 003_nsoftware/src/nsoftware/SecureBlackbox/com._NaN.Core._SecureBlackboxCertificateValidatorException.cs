/*
 * Serializable exception type for the certificate validator. It adds four constructors that
 * forward to SecureBlackboxException: empty, message, message with inner exception, and an
 * internal one wrapping a core error.
 */
using System;

#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxCertificateValidatorException : SecureBlackboxException {
		public SecureBlackboxCertificateValidatorException() : base() {}
		public SecureBlackboxCertificateValidatorException(string msg) : base(msg) {}
		public SecureBlackboxCertificateValidatorException(string msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxCertificateValidatorException(Core.SecureBlackboxErrorBase e) : base(e) {}
	}
}
