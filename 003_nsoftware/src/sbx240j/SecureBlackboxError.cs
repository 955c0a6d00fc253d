/*
 * Declares an internal error type whose two constructors pass their error codes and message
 * unchanged to the base error class.
 */
namespace sbx240J {
internal class  SecureBlackboxError : SBBaseClasses.ESecureBlackboxError {
public SecureBlackboxError(int errorCode, string message) : base(errorCode, message) {}
public SecureBlackboxError (int errorCode, int subCode, string message, int extraCode) : base(errorCode, subCode, message, extraCode) {}
}
}
