namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Member values are explicit and not contiguous: SOCKS 4a is 10, so code that stores or compares
  /// these numbers must not assume a dense range.
  /// </summary>
  public enum FirewallTypes
  {
    /// <summary>
    /// No firewall should be used.
    /// </summary>
    fwNone = 0,
    /// <summary>
    /// This is a public proxy through which the Internet should be accessed. No authentication or user identification is needed.
    /// </summary>
    fwTunnel = 1,
    /// <summary>
    /// Access to the Internet should be made through a SOCKS 4 firewall.
    /// </summary>
    fwSOCKS4 = 2,
    /// <summary>
    /// Access to the Internet should be made through a SOCKS 5 firewall.
    /// </summary>
    fwSOCKS5 = 3,
    /// <summary>
    /// Access to the Internet should be made through a SOCKS 4a firewall.
    /// </summary>
    fwSOCKS4A = 10,
  }

}
