/*
 * Exception type for CAdES signer errors. The public constructors forward the message and inner
 * exception to SecureBlackboxException, and the internal one wraps a SecureBlackboxErrorBase.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    using SecureBlackboxErrorBase = Core.SecureBlackboxErrorBase;

    [Serializable]
	public class SecureBlackboxCAdESSignerException : SecureBlackboxException
	{
		public SecureBlackboxCAdESSignerException() {}
		public SecureBlackboxCAdESSignerException(string msg) : base(msg) {}
		public SecureBlackboxCAdESSignerException(string msg, Exception e) : base(msg, e) {}
		
		internal SecureBlackboxCAdESSignerException(SecureBlackboxErrorBase e) : base(e) {}
	}
}
