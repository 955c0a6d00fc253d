using System;

namespace nsoftware.async.IPWorksEncrypt {
  /// <summary>
  /// Shows the progress of the hash caculation.
  /// </summary>
  /// <remarks>
  /// This event is fired during data hashing shows the progress of the calculation.
  /// </remarks>
  public class HashProgressEventArgs : EventArgs {
    /// <summary>
    /// Both counters start at zero and are exposed read-only to handlers.
    /// </summary>
    internal string Charset = null;
    internal long _BytesProcessed = 0;
    /// <summary>
    /// Expected to stay between 0 and 100.
    /// </summary>
    internal int _PercentProcessed = 0;

    /// <summary>
    /// <para>Reports the number of bytes hashed thus far.</para>
    /// </summary>
    public long BytesProcessed {
      get {
        return _BytesProcessed;
      }
    }
    /// <summary>
    /// <para>Reports the percent progress of the hash calculation (0-100).</para>
    /// </summary>
    public int PercentProcessed {
      get {
        return _PercentProcessed;
      }
    }
  }
}
