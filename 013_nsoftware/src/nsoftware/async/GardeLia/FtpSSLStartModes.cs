namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero is automatic, so a default-initialized value tries explicit mode first and falls back to
  /// implicit when explicit fails.
  /// </summary>
  public enum FtpSSLStartModes
  {
    /// <summary>
    /// The client will attempt to start in explicit mode, and will fall back to implicit mode if explicit mode fails.
    /// </summary>
    sslAutomatic = 0,
    /// <summary>
    /// The client will start up in implicit mode. This mode uses a separate port for secure communications and will fail if the server does not support it.
    /// </summary>
    sslImplicit = 1,
    /// <summary>
    /// The client will start in regular text mode, and upgrade to SSL only if an AUTH is successful. This mode uses the same port as regular text mode and will fail if the server does not support it.
    /// </summary>
    sslExplicit = 2,
  }

}
