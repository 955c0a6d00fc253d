namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Automatic picks implicit mode only for port 636; explicit mode upgrades only when the server
  /// supports SSL.
  /// </summary>
  public enum LdapSSLStartModes
  {
    /// <summary>
    /// The client will use SSLImplicit if the server port corresponds to a standard SSL port (636), and SSLExplicit otherwise.
    /// </summary>
    sslAutomatic = 0,
    /// <summary>
    /// The client will start up in implicit mode. This mode uses a separate port for secure communications and will fail if the server does not support it.
    /// </summary>
    sslImplicit = 1,
    /// <summary>
    /// The client will start in regular text mode, and upgrade to SSL only if the server indicates that it supports SSL.
    /// </summary>
    sslExplicit = 2,
  }

}
