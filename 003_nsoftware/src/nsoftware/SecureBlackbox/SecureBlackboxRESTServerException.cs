/*
 * Typed REST server exception with parameterless, message, and message-plus-inner-exception
 * constructors, each passing its arguments straight to SecureBlackboxException, plus an internal
 * constructor that takes a SecureBlackboxErrorBase.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxRESTServerException : SecureBlackboxException
	{
		public SecureBlackboxRESTServerException()
		{
		}
	
		public SecureBlackboxRESTServerException(string msg) : base(msg)
		{
		}
	
		public SecureBlackboxRESTServerException(string msg, Exception e) : base(msg, e)
		{
		}
		
		// Constructor used to convert generic exception to typed exception.
		internal SecureBlackboxRESTServerException(SecureBlackboxErrorBase e) : base(e) { }
	}
}
