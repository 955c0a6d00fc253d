/*
 * Sealed internal error type whose constructor forwards a numeric code and message directly to
 * ESecureBlackboxError.
 */
using SBBaseClasses;

namespace FtpClientComponent {
  internal sealed class CodedIssueError: ESecureBlackboxError {
    public CodedIssueError(int code, string message) : base(code, message) { }
  }
}
