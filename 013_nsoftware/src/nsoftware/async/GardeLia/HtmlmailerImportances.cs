namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero means no importance is set, so normal importance must be chosen explicitly as 2.
  /// </summary>
  public enum HtmlmailerImportances
  {
    /// <summary>
    /// No explicit importance has been specified for the current email.
    /// </summary>
    miUnspecified = 0,
    /// <summary>
    /// The email should be marked with high significance.
    /// </summary>
    miHigh = 1,
    /// <summary>
    /// The email should be marked with normal significance.
    /// </summary>
    miNormal = 2,
    /// <summary>
    /// The email should be marked with low significance.
    /// </summary>
    miLow = 3,
  }

}
