/*
 * Passes RSA progress, as a byte count and a percentage, to event handlers through read-only
 * properties.
 */
using System;

namespace nsoftware.@async.IPWorksEncrypt {
  public class RSAProgressEventArgs  : EventArgs {
    public long BytesProcessed {
      get {
        return _BytesProcessed;
      }
    }

    public int PercentProcessed {
      get {
        return _PercentProcessed;
      }
    }

  
    internal String Charset = null;


    /// <summary>
    /// Both start at zero until assigned.
    /// </summary>
    internal long _BytesProcessed = 0;
    internal int _PercentProcessed = 0;
  }
}
