/*
 * Declares an internal exception type whose constructors only forward error codes and messages to
 * the ESecureBlackboxError base constructors.
 */
using System;

namespace sbx240j {
	 class InternalSecureBlackboxError : SBBaseClasses.ESecureBlackboxError {
		public InternalSecureBlackboxError(int errorCode, String message) : base(errorCode, message) { }
		/// <summary>
		/// This overload also forwards an extended code and extended info, in the order the base
		/// constructor takes them.
		/// </summary>
		public InternalSecureBlackboxError (int errorCode,int extendedCode, string message, int extendedInfo) : base(errorCode,extendedCode,message,extendedInfo) { }
	 }
}
