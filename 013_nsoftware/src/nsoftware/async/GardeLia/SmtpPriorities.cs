namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero adds no priority headers, which differs from choosing normal priority with 1.
  /// </summary>
  public enum SmtpPriorities
  {
    /// <summary>
    /// This will not set any priority/importance headers on the email.
    /// </summary>
    epUnspecified = 0,
    /// <summary>
    /// This will set the standard normal email priority.
    /// </summary>
    epNormal = 1,
    /// <summary>
    /// This will set the urgent email priority.
    /// </summary>
    epUrgent = 2,
    /// <summary>
    /// This will set the non urgent email priority.
    /// </summary>
    epNonUrgent = 3,
  }

}
