namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Values match the other SSL provider lists, zero meaning automatic with fallback.
  /// </summary>
  public enum SmtpSSLProviders
  {
    /// <summary>
    /// The component will use the platform SSL provider if supported, otherwise it will fall back to the internal provider.
    /// </summary>
    sslpAutomatic = 0,
    /// <summary>
    /// The component will always use the platform SSL provider. This setting throws an error if the platform does not provide support.
    /// </summary>
    sslpPlatform = 1,
    /// <summary>
    /// The component will always use its internal SSL provider.
    /// </summary>
    sslpInternal = 2,
  }

}
