/*
 * Serializable exception type whose constructors forward to the base exception, including an
 * internal constructor that wraps a library error object.
 */
using Core;
using System;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxOCSPServerException : SecureBlackboxException
	{
		public SecureBlackboxOCSPServerException()
		{
		}

		public SecureBlackboxOCSPServerException(string msg)
			: base(msg)
		{
		}

		public SecureBlackboxOCSPServerException(string msg, Exception e)
			: base(msg, e)
		{
		}

		internal SecureBlackboxOCSPServerException(SecureBlackboxErrorBase e)
			: base(e)
		{
		}
	}
}
