/*
 * Exception type for the XML verifier, derived from SecureBlackboxException. Every constructor
 * passes its arguments unchanged to the matching base constructor. The two internal ones build it
 * from Core error objects.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  [Serializable]
  public class SecureBlackboxXMLVerifierException : SecureBlackboxException {
    public SecureBlackboxXMLVerifierException() : base() {
    }

    public SecureBlackboxXMLVerifierException(string msg) : base(msg) {
    }

    public SecureBlackboxXMLVerifierException(string msg, Exception e) : base(msg, e) {
    }

    internal SecureBlackboxXMLVerifierException(Core.SecureBlackboxErrorBase e) : base(e) { }

    internal SecureBlackboxXMLVerifierException(Core.SecureBlackboxException2 e) : base(e) { }
  }
}
