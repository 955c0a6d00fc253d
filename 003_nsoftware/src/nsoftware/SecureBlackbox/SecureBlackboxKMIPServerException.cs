using System;

using Core;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// SecureBlackbox exception-class for KMIPServer component.
	/// </summary>
	[Serializable]
	public class SecureBlackboxKMIPServerException : SecureBlackboxException
	{
		/// <summary>
		/// Creates an instance of the SecureBlackboxKMIPServerException class.
		/// </summary>
		public SecureBlackboxKMIPServerException() : base() {}

		/// <summary>
		/// Creates an instance of the SecureBlackboxKMIPServerException class.
		/// </summary>
		/// <param name="msg">Exception message.</param>
		public SecureBlackboxKMIPServerException(string msg) : base(msg) {}

		/// <summary>
		/// Creates an instance of the SecureBlackboxKMIPServerException class.
		/// </summary>
		/// <param name="msg">Exception message.</param>
		/// <param name="e">Inner exception.</param>
		public SecureBlackboxKMIPServerException(string msg, System.Exception e) : base(msg, e) {}

		/// <summary>
		/// The internal constructor turns a library error object into this public exception type.
		/// </summary>
		internal SecureBlackboxKMIPServerException(SecureBlackboxErrorBase e) : base(e) {}
	}
}
