/*
 * Exception type for the TLS server, adding nothing to SecureBlackboxException beyond its
 * constructors, one of which wraps a SecureBlackboxErrorBase.
 */
using Core;

using System;

namespace nsoftware.SecureBlackbox {
[Serializable]
public class SecureBlackboxTLSServerException : SecureBlackboxException {
  internal SecureBlackboxTLSServerException(SecureBlackboxErrorBase e): base(e) {}
  public SecureBlackboxTLSServerException (): base() {}
  public SecureBlackboxTLSServerException(string msg): base(msg) {}
  public SecureBlackboxTLSServerException(string msg, Exception e): base(msg, e) {}
}

} // end of namespace
