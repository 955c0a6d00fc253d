namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Automatic picks implicit mode only for ports 143 or 993, and explicit mode for any other port.
  /// </summary>
  public enum ImapSSLStartModes
  {
    /// <summary>
    /// The client will use SSLImplicit if the server port corresponds to a standard SSL port (143 or 993), and SSLExplicit otherwise.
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
