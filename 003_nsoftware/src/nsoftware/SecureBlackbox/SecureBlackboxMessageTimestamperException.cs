/*
 * Defines the exception for MessageTimestamper errors; each constructor only passes its arguments
 * on to SecureBlackboxException.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using Core;

	/**
	<summary>Used to report errors from the MessageTimestamper class.</summary>
	*/
	[Serializable]
	public class SecureBlackboxMessageTimestamperException : SecureBlackboxException
	{
		public SecureBlackboxMessageTimestamperException() {}
		public SecureBlackboxMessageTimestamperException(string msg) : base(msg){}
		public SecureBlackboxMessageTimestamperException(string msg, Exception e) : base(msg, e){}
		/// <summary>
		/// Internal, so only this assembly can build the exception from a SecureBlackboxErrorBase.
		/// </summary>
		internal SecureBlackboxMessageTimestamperException (SecureBlackboxErrorBase e) : base(e) { }
	}
}
