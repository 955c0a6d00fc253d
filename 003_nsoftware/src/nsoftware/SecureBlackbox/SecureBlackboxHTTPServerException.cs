using System;
#if DEBUG
#endif

namespace nsoftware.SecureBlackbox {
using Core = Core;

    /// <summary>
	/// HTTPServerException is thrown when the server is unable to process a request because of a client error, or it
	/// is unable to complete a seemingly valid request because of a server error.
	/// </summary>
	[Serializable]
	public class SecureBlackboxHTTPServerException : SecureBlackboxException
	{
		///<exclude/>
		public SecureBlackboxHTTPServerException() : base() { }
		///<exclude/>
		public SecureBlackboxHTTPServerException(string msg) : base(msg) { }
		///<exclude/>
		public SecureBlackboxHTTPServerException(string msg, Exception e) : base(msg, e) { }
		///<exclude/>
		internal SecureBlackboxHTTPServerException(Core.SecureBlackboxErrorBase e) : base(e) { }
	}
}
