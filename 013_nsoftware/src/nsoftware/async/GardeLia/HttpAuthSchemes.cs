namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero is Basic, not None; a default-initialized value therefore asks for Basic authentication,
  /// and None must be set as 3.
  /// </summary>
  public enum HttpAuthSchemes
  {
    /// <summary>
    /// Basic authentication is used.
    /// </summary>
    authBasic = 0,
    /// <summary>
    /// Digest authorization is used. See HttpAuthorization for more information on how to use digest authorization
    /// </summary>
    authDigest = 1,
    /// <summary>
    /// Generic authorization is used. Under this scheme, the Authorization string is sent to the server without any processing. This option is useful for unusual authorization schemes which are not explicitly supported by this component.
    /// </summary>
    authProprietary = 2,
    /// <summary>
    /// No authentication is used at all.
    /// </summary>
    authNone = 3,
    /// <summary>
    /// Windows NTLM authentication is used. See HttpAuthorization for more information on how to use NTLM authentication.
    /// </summary>
    authNtlm = 4,
    /// <summary>
    /// Negotiate authentication is used. This will automatically choose Windows NTLM or Kerberos authentication depending on configuration. See HttpAuthorization for more information on how to use Negotiate authentication.
    /// </summary>
    authNegotiate = 5,
    /// <summary>
    /// OAuth authentication is used. This will perform the correct OAuth flow depending on HttpOAuth.GrantType.
    /// </summary>
    authOAuth = 6,
  }

}
