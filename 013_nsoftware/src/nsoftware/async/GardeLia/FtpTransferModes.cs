namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Zero leaves the transfer mode to the server; only ASCII and binary force a specific mode.
  /// </summary>
  public enum FtpTransferModes
  {
    /// <summary>
    /// The default mode is used (as established by the server) for the transferring of files.
    /// </summary>
    tmDefault = 0,
    /// <summary>
    /// ASCII mode is used for transferring files. This mode is appropriate when transferring text files only.
    /// </summary>
    tmASCII = 1,
    /// <summary>
    /// Binary mode is used for transferring files.
    /// </summary>
    tmBinary = 2,
  }

}
