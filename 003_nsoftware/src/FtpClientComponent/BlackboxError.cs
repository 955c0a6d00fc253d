/*
 * Forwards an error code and message, optionally with a secondary code and tag, to the
 * SecureBlackbox base exception.
 */
using System;

namespace FtpClientComponent {
	// Exception class
	internal class BlackboxError : SBBaseClasses.ESecureBlackboxError {

		public BlackboxError(int code, string message) : base(code, message) {
		}

		public BlackboxError(int code, int secondaryCode, string message, int tag) : base(code, secondaryCode, message, tag) {
		}

	}
}
