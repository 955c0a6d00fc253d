/*
 * Serializable exception type whose constructors all forward to SecureBlackboxException. The
 * internal constructor wraps a Core.SecureBlackboxException2 and is usable only inside the
 * assembly.
 */
using System;

using Core;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxFTPClientException : SecureBlackboxException
	{
		public SecureBlackboxFTPClientException() : base() {}
		public SecureBlackboxFTPClientException(String msg) : base(msg) {}
		public SecureBlackboxFTPClientException(String msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxFTPClientException(Core.SecureBlackboxException2 e) : base(e) {}
	} // class SecureBlackboxFTPClientException

} // namespace nsoftware.SecureBlackbox
