/*
 * Carries progress as a byte count and a percentage, which are read-only outside the assembly and
 * set through internal fields.
 */
namespace nsoftware.@async.IPWorksEncrypt {
using System;

public class EzCryptProgressEventArgs : EventArgs {
  public long BytesProcessed {
    get { return _BytesProcessed; }
  }

  public int PercentProcessed {
    get { return _PercentProcessed; }
  }

  internal String Charset = null;
  internal long _BytesProcessed = 0;
  internal int _PercentProcessed = 0;
}
}
