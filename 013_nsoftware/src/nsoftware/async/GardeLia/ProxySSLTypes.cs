namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero decides from the URL scheme or the SSLEnabled flag rather than forcing SSL on or off.
  /// </summary>
  public enum ProxySSLTypes
  {
    /// <summary>
    /// If the connection's URL scheme is HTTPS or SSLEnabled is True, use SSL; otherwise, just use a plain connection.
    /// </summary>
    psAutomatic = 0,
    /// <summary>
    /// The connection should always be made using SSL.
    /// </summary>
    psAlways = 1,
    /// <summary>
    /// The connection should never be made using SSL.
    /// </summary>
    psNever = 2,
    /// <summary>
    /// The connection should use a SSL tunnel to communicate. This means that the communication will be encrypted, but the underlying component will not self-manage the SSL session.
    /// </summary>
    psTunnel = 3,
  }

}
