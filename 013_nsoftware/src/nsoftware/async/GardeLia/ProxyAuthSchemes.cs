namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// The authentication scheme used for the proxy.
  /// </summary>
  public enum ProxyAuthSchemes
  {
    /// <summary>
    /// Unlike the web client schemes, this list stops at 5 and has no OAuth value.
    /// </summary>
    authBasic = 0,
    authDigest = 1,
    authProprietary = 2,
    authNone = 3,
    authNtlm = 4,
    authNegotiate = 5,
  }

}
