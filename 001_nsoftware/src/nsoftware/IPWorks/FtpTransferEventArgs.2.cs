/*
 * Carries transfer progress data: a direction, a byte count, a percent value and raw bytes, with
 * Text derived from those bytes.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpTransferEventArgs : EventArgs {
  internal string Charset = null;
    internal int _Direction;
    public int Direction {
      get {
        return _Direction;
      }
    }

    internal long _BytesTransferred;
    public long BytesTransferred {
      get {
        return _BytesTransferred;
      }
    }

    internal int _PercentDone;
    public int PercentDone {
      get {
        return _PercentDone;
      }
    }

    internal byte[] _TextB;
    public byte[] TextB {
      get {
        return _TextB;
      }
    }

    /// <summary>
    /// Recomputed on every read by passing _TextB and Charset, which stays null unless set within
    /// the assembly, to norviNor.Vhs.P.
    /// </summary>
    public string Text {
      get {
        return norviNor.Vhs.P(_TextB, Charset);
      }
    }

  }
}
