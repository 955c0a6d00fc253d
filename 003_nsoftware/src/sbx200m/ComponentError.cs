/*
 * Internal error type that passes a code and message, optionally with a sub-code and detail,
 * straight to ESecureBlackboxError.
 */
namespace sbx200m {
	internal class ComponentError : SBBaseClasses.ESecureBlackboxError {
		public ComponentError(int code, string message): base(code, message) {}
		public ComponentError(int code, int subCode, string message, int detail): base(code, subCode, message, detail) {}
	}
}
