/*
 * Exception for PGP key manager errors; it can be built empty, from a message, from a message and
 * inner exception, or internally from a SecureBlackboxErrorBase.
 */
using System;
using SecureBlackboxErrorBase = Core.SecureBlackboxErrorBase;

namespace nsoftware.SecureBlackbox {
  /// <exception cref="nsoftware.SecureBlackbox.SecureBlackboxException">Thrown when a base class error occurs.</exception>
  [Serializable]
  public class SecureBlackboxPGPKeyManagerException : SecureBlackboxException {
    
    public SecureBlackboxPGPKeyManagerException() : base() { }

    public SecureBlackboxPGPKeyManagerException(String msg) : base(msg) { }
    
    public SecureBlackboxPGPKeyManagerException(String msg, Exception e) : base(msg, e) { }

    internal SecureBlackboxPGPKeyManagerException(SecureBlackboxErrorBase e) : base(e) { }
    
  }
}
