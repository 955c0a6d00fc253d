/*
 * Serializable exception deriving from SecureBlackboxException. It offers the three usual public
 * constructors and an internal one that wraps a SecureBlackboxErrorBase.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using Core;

  [Serializable]
  public class SecureBlackboxUtilsException: SecureBlackboxException {
    public SecureBlackboxUtilsException(): base() {
    }

    public SecureBlackboxUtilsException(string msg): base(msg) {
    }

    public SecureBlackboxUtilsException(string msg, Exception e) : base (msg, e) {
    }

    internal SecureBlackboxUtilsException(SecureBlackboxErrorBase e): base (e) {
    }
  }
}
