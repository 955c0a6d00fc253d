/*
 * Exception type for decryptor errors whose constructors all pass their arguments straight to
 * SecureBlackboxException.
 */
using System;


namespace nsoftware.SecureBlackbox
{

	[Serializable]
	public class SecureBlackboxMessageDecryptorException : SecureBlackboxException
	{
		public SecureBlackboxMessageDecryptorException() : base() { }

		public SecureBlackboxMessageDecryptorException(string msg) : base(msg) { }

		public SecureBlackboxMessageDecryptorException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Internal only, so only library code can build one from a Core.SecureBlackboxErrorBase.
		/// </summary>
		internal SecureBlackboxMessageDecryptorException(Core.SecureBlackboxErrorBase e) : base(e) { }
	}
}
