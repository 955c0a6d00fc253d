/*
 * Reports Cast progress as a byte count and a percentage, read-only to handlers and filled in
 * through internal fields.
 */
using System;

namespace nsoftware.@async.IPWorksEncrypt {
    public class CastProgressEventArgs : System.EventArgs {
        internal string Charset = null;

        public long BytesProcessed {
          get { return _BytesProcessed;}
        }
        internal long _BytesProcessed = 0;

        public int PercentProcessed {
          get { return _PercentProcessed;}
        }
        internal int _PercentProcessed = 0;

    }
}
