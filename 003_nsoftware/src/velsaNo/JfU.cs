namespace velsaNo {
  /// <summary>
  /// Delegate for an SSL client sender; Cancel is passed by ref, so the handler can change it.
  /// </summary>
  public delegate void JfU(SBSimpleSSL.TElCustomSimpleSSLClient Sender, ref bool Cancel);
}
