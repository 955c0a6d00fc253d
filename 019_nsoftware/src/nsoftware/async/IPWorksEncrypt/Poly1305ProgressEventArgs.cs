/*
 * Event data carrying a byte count and a percentage, read-only to handlers and filled in through
 * internal fields.
 */
using System;
using nsoftware.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

   public class Poly1305ProgressEventArgs : EventArgs
   {
      internal String Charset = null;
      /// <summary>
      /// Both counters start at zero until code in this assembly sets them.
      /// </summary>
      internal long _BytesProcessed = 0;
      internal int _PercentProcessed = 0;
      public long BytesProcessed
      {
         get { return _BytesProcessed; }
      }
      public int PercentProcessed
      {
         get { return _PercentProcessed; }
      }

      public Poly1305ProgressEventArgs() {}
   }
}
