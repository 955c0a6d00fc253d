/*
 * Two sealed internal error types over ESecureBlackboxError, each passing a code and message to
 * the base.
 */
namespace SBInternal {
	using SBBaseClasses;

	internal sealed class EInternalDetailedError : ESecureBlackboxError {
		public EInternalDetailedError(int code, string message) : base(code, message) {
		}
		/// <summary>
		/// Only the detailed error also forwards a details string.
		/// </summary>
		public EInternalDetailedError(int code, string message, string details) : base(code, message, details) {
		}
	}
	internal sealed class EInternalSimpleError : ESecureBlackboxError {
		public EInternalSimpleError(int code, string message) : base(code, message) {
		}
	}
}
