using System;

namespace nsoftware.async.IPWorksEncrypt {
  /// <summary>
  /// The input object given with the Progress event while processing.
  /// </summary>
public class TwofishProgressEventArgs : System.EventArgs {

  /// <summary>
  /// Set internally and not exposed through a public member.
  /// </summary>
  internal string Charset = null;

  /// <summary>
  /// The total number of bytes processed so far.
  /// </summary>
  public long BytesProcessed {
    get {
      return _BytesProcessed;
    }
  }
  /// <summary>
  /// Cumulative count, so it only grows over one run.
  /// </summary>
  internal long _BytesProcessed = 0;

  /// <summary>
  /// The percent of the total number of bytes processed so far.
  /// </summary>
  public int PercentProcessed {
    get {
      return _PercentProcessed;
    }
  }
  /// <summary>
  /// Expected range is 0 to 100, computed from BytesProcessed against the total.
  /// </summary>
  internal int _PercentProcessed = 0;

}
}
