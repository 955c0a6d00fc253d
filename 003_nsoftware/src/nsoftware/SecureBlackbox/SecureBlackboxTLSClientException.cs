/*
 * A serializable exception for the TLS client, whose constructors all hand their arguments
 * straight to SecureBlackboxException.
 */
using System;
using Core;
			
namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxTLSClientException : SecureBlackboxException
	{
		public SecureBlackboxTLSClientException() : base() {}
        public SecureBlackboxTLSClientException(string msg) : base(msg) {}
        public SecureBlackboxTLSClientException(String msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Internal, so only code in this assembly can build one from a SecureBlackboxException2.
		/// </summary>
		internal SecureBlackboxTLSClientException(SecureBlackboxException2 e) : base(e) {}
	}
}
