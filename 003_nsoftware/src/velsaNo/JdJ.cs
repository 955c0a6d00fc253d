namespace velsaNo {
  /// <summary>
  /// Extends ok with an external-sign callback tied to a ConnectionID.
  /// </summary>
  public interface JdJ : ok {
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
  }
}
