using System.Threading;
using Common;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Progress for a transfer: a running byte count, the percent done, and a line of incoming text.
  /// </summary>
  public class FileMailerTransferEventArgs : AsyncEventArgs {
internal string Charset;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    internal byte[] _TextB;

    public FileMailerTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   The direction of the file.
		/// </summary>
    public int Direction {
      get { return _Direction; }
    }

    /// <summary>
		///   The total number of bytes transferred by the component.
		/// </summary>
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }

    /// <summary>
		///   The percentage of the file that has been sent.
		/// </summary>
    public int PercentDone {
      get { return _PercentDone; }
    }


    /// <summary>
		///   A line in an incoming text transfer.
		/// </summary>
    public byte[] TextB {
      get { return _TextB; }
    }

    /// <summary>
		///   A line in an incoming text transfer.
		/// </summary>
    public string Text {
      // Decodes TextB with Charset on each read. Use TextB for the raw bytes.
      get { return TextCodec.DecodeText(_TextB, Charset); }
    }

  }

}
