namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero means redirects are never followed unless a caller opts in.
  /// </summary>
  public enum HttpFollowRedirects
  {
    /// <summary>
    /// Automatic redirects are not followed.
    /// </summary>
    frNever = 0,
    /// <summary>
    /// Automatic redirects are always followed.
    /// </summary>
    frAlways = 1,
    /// <summary>
    /// Automatic redirections are only followed if they use the same protocol (i.e. HTTP to HTTP, or HTTPS to HTTPS).
    /// </summary>
    frSameScheme = 2,
  }

}
