using System;
using Core;


namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The exception that is thrown when a XAdES Signer error occurs.
	/// </summary>
	[Serializable]
	public class SecureBlackboxXAdESSignerException : SecureBlackboxException {
		/// <summary>
		/// Standard exception constructors. The internal overload wraps the library's own error
		/// object.
		/// </summary>
		public SecureBlackboxXAdESSignerException() { }
		public SecureBlackboxXAdESSignerException(string msg) : base(msg) { }
		public SecureBlackboxXAdESSignerException(string msg, System.Exception e) : base(msg, e) { }
		/// <summary>
		/// Only code inside this assembly can build the exception from a SecureBlackboxErrorBase.
		/// </summary>
		internal SecureBlackboxXAdESSignerException(SecureBlackboxErrorBase e) : base(e) { }
	}
}
