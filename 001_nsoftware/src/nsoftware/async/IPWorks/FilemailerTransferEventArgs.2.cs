/*
 * Event data reporting transfer progress: the direction, bytes transferred so far, percent done,
 * and the transferred text as both raw bytes and a string.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class FilemailerTransferEventArgs : EventArgs {
    internal string Charset = null;

    internal int _Direction = (int) 0;
    public int Direction {
      get { return _Direction; }
    }


    internal long _BytesTransferred = (long) 0;
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }


    internal int _PercentDone = (int) 0;
    public int PercentDone {
      get { return _PercentDone; }
    }


    internal byte[] _TextB = null;
    public byte[] TextB {
      get { return _TextB; }
    }
    /// <summary>
    /// Decoded from TextB with Charset each time it is read.
    /// </summary>
    public string Text {
      get { return norviNor.XQG.E(_TextB, Charset); }
    }

  }
}
