namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// JWT is the highest value at 4; zero is the confidential application profile.
  /// </summary>
  public enum OauthClientProfiles
  {
    /// <summary>
    /// The application can keep the client secret confidential.
    /// </summary>
    ocpApplication = 0,
    /// <summary>
    /// The client secret is generated from the authorization server infrastructure.
    /// </summary>
    ocpWeb = 1,
    /// <summary>
    /// The client secret management is handled by the hardware vendor. Example devices are printers, home media centers, video game consoles etc.
    /// </summary>
    ocpDevice = 2,
    /// <summary>
    /// The application cannot keep the client secret confidential. Examples include mobile applications.
    /// </summary>
    ocpMobile = 3,
    /// <summary>
    /// This will create a JSON Web Token (JWT) for the access token.
    /// </summary>
    ocpJWT = 4,
  }

}
