/*
 * Defines the exception type for the TSP server, whose constructors pass a message, an inner
 * exception or an internal error object to SecureBlackboxException.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
	[System.Serializable()]
	public class SecureBlackboxTSPServerException : SecureBlackboxException {
		public SecureBlackboxTSPServerException() {
		}

		public SecureBlackboxTSPServerException(String msg) : base(msg) {
		}
		public SecureBlackboxTSPServerException(String msg, Exception e) : base(msg, e) {
		}
		internal SecureBlackboxTSPServerException(SecureBlackboxErrorBase e) : base(e) {
		}
	}
}
