namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero leaves sensitivity unset; the other values mark the message as personal, private or
  /// confidential.
  /// </summary>
  public enum HtmlmailerSensitivities
  {
    /// <summary>
    /// No explicit sensitivity has been set.
    /// </summary>
    esUnspecified = 0,
    /// <summary>
    /// Set the email as Personal sensitivity.
    /// </summary>
    esPersonal = 1,
    /// <summary>
    /// Set the email as Private sensitivity.
    /// </summary>
    esPrivate = 2,
    /// <summary>
    /// Set the email as Company Confidential sensitivity.
    /// </summary>
    esCompanyConfidential = 3,
  }

}
