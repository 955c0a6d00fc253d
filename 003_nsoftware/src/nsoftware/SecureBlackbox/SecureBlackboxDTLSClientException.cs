/*
 * Exception type for the DTLS client, derived from SecureBlackboxException and marked
 * serializable; the public constructors pass on a message and an optional inner exception, and the
 * internal one wraps a core error.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  [Serializable()]
  public class SecureBlackboxDTLSClientException : SecureBlackboxException
  {
    public SecureBlackboxDTLSClientException() {}

    public SecureBlackboxDTLSClientException(String msg) : base(msg) {}

    public SecureBlackboxDTLSClientException(String msg, Exception e) : base(msg, e) {}

    //The below code should only be called internally
    internal SecureBlackboxDTLSClientException(Core.SecureBlackboxErrorBase exc) : base(exc) {}
  }
}
