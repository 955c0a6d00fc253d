/*
 * Exception type for the SFTP client. Every constructor forwards to SecureBlackboxException,
 * including an internal one that wraps a Core.SecureBlackboxErrorBase.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    [Serializable()]
    public class SecureBlackboxSFTPClientException : SecureBlackboxException
	{
		public SecureBlackboxSFTPClientException() : base() { }

		public SecureBlackboxSFTPClientException(String msg) : base(msg) { }

		public SecureBlackboxSFTPClientException(String msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Internal, so only code in this assembly can build this exception from a core error
		/// object.
		/// </summary>
		internal SecureBlackboxSFTPClientException(Core.SecureBlackboxErrorBase e) : base(e) { }

	}
}
