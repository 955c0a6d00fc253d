/*
 * Defines the WebSocket server's exception type. Its constructors hand a message, a message with
 * an inner exception, or an internal library error to the SecureBlackboxException base.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {

	[Serializable]
	public class SecureBlackboxWebSocketServerException : SecureBlackboxException {

		public SecureBlackboxWebSocketServerException() : base() {}
		public SecureBlackboxWebSocketServerException(string msg) : base(msg) {}
		public SecureBlackboxWebSocketServerException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Internal, so only library code can turn a SecureBlackboxErrorBase into this exception.
		/// </summary>
		internal SecureBlackboxWebSocketServerException(SecureBlackboxErrorBase e) : base(e) {}
		
	}

}
