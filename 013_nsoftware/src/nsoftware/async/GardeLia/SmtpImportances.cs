namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero means no importance is set; normal importance is 2, not the default.
  /// </summary>
  public enum SmtpImportances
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
