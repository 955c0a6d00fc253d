/*
 * Sealed internal error type that passes its numeric code and message to ESecureBlackboxError.
 */
using SBBaseClasses;

namespace FtpClientComponent {
  internal sealed class CodedFailureError: ESecureBlackboxError {
    public CodedFailureError(int code, string message) : base(code, message) { }
  }
}
