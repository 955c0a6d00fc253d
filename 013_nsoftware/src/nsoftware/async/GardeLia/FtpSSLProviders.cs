namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Values are fixed integers; zero selects automatic fallback, so an unset field picks the
  /// platform provider when available.
  /// </summary>
  public enum FtpSSLProviders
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
