namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero is Basic, not None. OAuth needs its signature method, consumer key and access token set
  /// before use.
  /// </summary>
  public enum RestAuthSchemes
  {
    /// <summary>
    /// Basic authentication is used. This standard authentication scheme expects Username and Password to be set.
    /// </summary>
    authBasic = 0,
    /// <summary>
    /// Digest authentication is used. This standard authentication scheme expects Username and Password to be set.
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
    /// Windows NTLM authentication is used. See RestAuthorization for more information on how to use NTLM authentication.
    /// </summary>
    authNtlm = 4,
    /// <summary>
    /// Negotiate authentication is used. This will automatically choose Windows NTLM or Kerberos authentication depending on configuration. See RestAuthorization for more information on how to use Negotiate authentication.
    /// </summary>
    authNegotiate = 5,
    /// <summary>
    /// OAuth authentication is used. This authentication scheme allows you to access an HTTP/REST server using the OAuth protocol. In order to access a server using OAuth, the component must first have the OAuth.SignatureMethod, OAuth.ConsumerKey, OAuth.AccessToken, and optionally OAuth.ConsumerSecret, OAuth.Nonce and OAuth.TokenSecret properties set.
    /// </summary>
    authOAuth = 6,
  }

}
