namespace velsaNo {
  /// <summary>
  /// Extends GP with document loading, external signing and timestamp requests, using writable
  /// array slots.
  /// </summary>
  public interface JkG : GP {
    void FireDocumentLoaded(bool[] Encrypted);
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireTimestampRequest(string Method, string OID, string[] Nonce, bool[] RequestCertificates);
  }
}
