namespace velsaNo {
  /// <summary>
  /// Declares error, notification and external-sign callbacks; Signature is the only writable
  /// array.
  /// </summary>
  public interface JeJ {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventID, string EventParam);
  }
}
