namespace nsoftware.InEDI {
  /// <summary>MLLP versions of Mllpclient (the engine accepts 1 and 2).</summary>
  public enum MllpclientVersions {
    mvVersion1 = 1,
    mvVersion2 = 2
  }
}
