/*
 * Carries an integer code and message, passing both unchanged to the aliased base constructor.
 */
using RMF = CertificateTools.NativeException;
namespace melnoLor {
  internal sealed class CodedError : RMF {
    public CodedError(int code, string message)
            :
        base(code, message) {
    }
  }
}
