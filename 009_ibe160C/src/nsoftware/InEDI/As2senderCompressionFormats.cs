namespace nsoftware.InEDI {
  /// <summary>Compression formats of As2sender (the engine accepts 0 and 1).</summary>
  public enum As2senderCompressionFormats {
    cfNone = 0,
    cfZLIB = 1
  }
}
