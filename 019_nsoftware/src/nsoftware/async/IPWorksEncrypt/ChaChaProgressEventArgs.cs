using System;

namespace nsoftware.@async.IPWorksEncrypt {
/// <summary>The event arguments for the Progress event.</summary>
public class ChaChaProgressEventArgs : EventArgs {
  
  // Private variables
  internal string Charset = null;

  /// <summary>
  /// A long, so byte counts above int.MaxValue (2,147,483,647) still fit; both fields default to
  /// zero.
  /// </summary>
  internal long _BytesProcessed = 0L;
  internal int _PercentProcessed = 0;

  
  /// <summary>The number of bytes processed so far.</summary>
  public long BytesProcessed {
    get { 
      return _BytesProcessed;
    }
  }
  
  /// <summary>The percentage of the data processed so far.</summary>
  public int PercentProcessed {
    get { 
      return _PercentProcessed;
    }
  }
  
}
}
