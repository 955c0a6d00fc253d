/*
 * Coded error whose code and message pass unchanged to the base constructor.
 */
namespace nsoftware.core {

  internal class CodedError : ips61a7 {

    internal CodedError(int code, nsoftware.core.j2cs.ips61n message) : base(code, message) {
    }

  }
}
