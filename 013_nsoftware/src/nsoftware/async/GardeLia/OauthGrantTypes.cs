namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero is authorization code, so a default-initialized value uses that flow. Admin consent, the
  /// highest value at 4, is a variant of it.
  /// </summary>
  public enum OauthGrantTypes
  {
    /// <summary>
    /// Authorization Code is the most commonly used flow, as it is optimized for server-side apps where the source code is not publicly exposed.
    /// </summary>
    ogtAuthorizationCode = 0,
    /// <summary>
    /// Implicit Flow is typically used for mobile and web applications (those that run in a browser).
    /// </summary>
    ogtImplicit = 1,
    /// <summary>
    /// Resource Owner Password flow is more appropriate for Username/Password authentication (e.g. database authentication). This flow requires the resource owner’s credentials so it should only be used when absolutely necessary.
    /// </summary>
    ogtPassword = 2,
    /// <summary>
    /// Client Credentials flow (or an extension of this flow) is best when the clients are applications and are accessing resources for which they are the resource owner.
    /// </summary>
    ogtClientCredentials = 3,
    /// <summary>
    /// The OAuth v2 Admin Consent is a variation of the Authorization Code Grant Type, specific to cloud services accessed with an Azure Active Directory account.
    /// </summary>
    ogtAdminConsent = 4,
  }

}
