/*
 * Exception type for office decryptor failures, with the usual three constructors plus an internal
 * one that wraps a core SecureBlackboxException2.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxOfficeDecryptorException : SecureBlackboxException
	{
		public SecureBlackboxOfficeDecryptorException() : base() { }

		public SecureBlackboxOfficeDecryptorException(string msg) : base(msg) { }

		public SecureBlackboxOfficeDecryptorException(string msg, Exception e) : base(msg, e) { }

		internal SecureBlackboxOfficeDecryptorException(Core.SecureBlackboxException2 e) : base(e) { }
	}
}
