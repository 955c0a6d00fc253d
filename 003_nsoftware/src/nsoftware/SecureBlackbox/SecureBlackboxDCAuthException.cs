/*
 * Serializable exception derived from SecureBlackboxException; each of its four constructors only
 * passes its arguments to the matching base constructor.
 */
using System;
using System.Net.Sockets;
using Core;
namespace nsoftware.SecureBlackbox
{
	[System.Serializable]
	public class SecureBlackboxDCAuthException : nsoftware.SecureBlackbox.SecureBlackboxException
	{
		public SecureBlackboxDCAuthException() : base(){}
		public SecureBlackboxDCAuthException(string msg) : base(msg){}
		public SecureBlackboxDCAuthException(string msg, Exception e) : base(msg, e){}
		/// <summary>
		/// Being internal, only code in the assembly can build it from a SecureBlackboxErrorBase.
		/// </summary>
		internal SecureBlackboxDCAuthException(SecureBlackboxErrorBase e) : base(e){}
	} // class
}
