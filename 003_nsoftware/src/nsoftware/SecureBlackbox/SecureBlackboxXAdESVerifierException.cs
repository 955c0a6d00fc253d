/*
 * Exception type for the XAdES verifier that adds no state; every constructor passes its arguments
 * unchanged to SecureBlackboxException.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxXAdESVerifierException : SecureBlackboxException {
		public SecureBlackboxXAdESVerifierException() : base() {
		}
		public SecureBlackboxXAdESVerifierException(string msg) : base(msg) {
		}
		public SecureBlackboxXAdESVerifierException(string msg, Exception e) : base(msg, e) {
		}
		/// <summary>
		/// Being internal, this constructor lets only code in the same assembly wrap a
		/// Core.SecureBlackboxErrorBase.
		/// </summary>
		internal SecureBlackboxXAdESVerifierException(Core.SecureBlackboxErrorBase e) : base(e) {
		}
	}
}
