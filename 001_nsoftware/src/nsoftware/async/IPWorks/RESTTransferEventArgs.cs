/*
 * Carries a REST Transfer event's direction, running byte count as a long, percent done and a
 * chunk of raw bytes. Assembly code fills the internal fields, and handlers read them without
 * setters.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTTransferEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    internal byte[] _TextB;

    public RESTTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public int Direction {
      get {
        return _Direction;
      }
    }

    public long BytesTransferred {
      get {
        return _BytesTransferred;
      }
    }

    public int PercentDone {
      get {
        return _PercentDone;
      }
    }

    public byte[] TextB {
      get {
        return _TextB;
      }
    }

    /// <summary>
    /// Decodes TextB with the Charset field on each read, so the bytes and the decoded string
    /// always come from the same buffer.
    /// </summary>
    public String Text {
      get {
        return Common.TextCodec.DecodeText(TextB, Charset);
      }
    }
  }
}
