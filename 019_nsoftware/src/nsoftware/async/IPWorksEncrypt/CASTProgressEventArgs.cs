/*
 * Reports bytes and percent processed through read-only properties, whose internal fields can be
 * set only from inside the assembly.
 */
using System;

namespace nsoftware.async.IPWorksEncrypt {
  public class CASTProgressEventArgs : EventArgs {
    public long BytesProcessed { get { return _BytesProcessed; } }

    public int PercentProcessed { get { return _PercentProcessed; } }

    internal string Charset = null;

    internal long _BytesProcessed = 0L;
    internal int _PercentProcessed = 0;

  public CASTProgressEventArgs() {
  }
  }
}
