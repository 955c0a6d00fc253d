using System;

namespace nsoftware.SecureBlackbox {
	#region SAMLWriterException
	/// <summary>
	/// The exception that is thrown when an error occurs on SAMLWriter.
	/// </summary>
    [Serializable]
    public class SecureBlackboxSAMLWriterException : SecureBlackboxException {
		#region public

		#region constructors
		/// <summary>
		/// Public constructors keep the usual exception shapes so callers can throw or wrap this
		/// type themselves.
		/// </summary>
		public SecureBlackboxSAMLWriterException() : base() {}
		public SecureBlackboxSAMLWriterException(string msg) 
			: base (msg) {}
		public SecureBlackboxSAMLWriterException(string msg, Exception e) 
			: base (msg, e) {}
		#endregion

		#endregion

		#region internal
		/// <summary>
		/// Internal only, so callers outside the library cannot build this exception from a core
		/// error object; the base type turns that object into the message.
		/// </summary>
		internal SecureBlackboxSAMLWriterException(Core.SecureBlackboxErrorBase e) : base(e) {}
		#endregion
	}
	#endregion
}
