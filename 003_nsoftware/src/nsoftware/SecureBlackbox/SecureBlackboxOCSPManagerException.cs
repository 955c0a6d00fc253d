/*
 * OCSP-manager exception type that adds no members, only constructors passing their arguments to
 * the base exception.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {

	#pragma warning disable 1591

	[Serializable]
	public class SecureBlackboxOCSPManagerException : SecureBlackboxException {
		public SecureBlackboxOCSPManagerException() : base() {}
		public SecureBlackboxOCSPManagerException(string msg) : base(msg) {}
		public SecureBlackboxOCSPManagerException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Internal overload that builds the exception from an error object in this assembly.
		/// </summary>
		internal SecureBlackboxOCSPManagerException(SecureBlackboxErrorBase e) : base(e) {}
	}
}
