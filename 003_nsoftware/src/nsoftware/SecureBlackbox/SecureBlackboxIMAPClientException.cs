/*
 * Serializable exception type for the IMAP client, with every constructor passing its arguments
 * straight to SecureBlackboxException.
 */
using System;

using Core;

namespace nsoftware.SecureBlackbox {
#region SecureBlackboxIMAPClientException
	[Serializable]
	public class SecureBlackboxIMAPClientException : SecureBlackboxException
	{
		public SecureBlackboxIMAPClientException() { }
		public SecureBlackboxIMAPClientException(string msg) : base(msg) { }
		public SecureBlackboxIMAPClientException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Internal, so only this assembly can build the exception from an error object.
		/// </summary>
		internal SecureBlackboxIMAPClientException(SecureBlackboxErrorBase e) : base(e) { }
	}
#endregion
}
