namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Automatic picks implicit mode only for ports 110 or 995; explicit mode upgrades after a
  /// successful STLS.
  /// </summary>
  public enum PopSSLStartModes
  {
    /// <summary>
    /// The client will use SSLImplicit if the server port corresponds to a standard SSL port (110 or 995), and SSLExplicit otherwise.
    /// </summary>
    sslAutomatic = 0,
    /// <summary>
    /// The client will start up in implicit mode. This mode uses a separate port for secure communications and will fail if the server does not support it.
    /// </summary>
    sslImplicit = 1,
    /// <summary>
    /// The client will start in regular text mode, and upgrade to SSL only if an STLS is successful. This mode uses the same port as regular text mode and will fail if the server does not support it.
    /// </summary>
    sslExplicit = 2,
  }

}
