using System.Threading;

using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
/// <summary>
/// Progress event raised during a transfer, with values filled in internally before handlers run.
/// </summary>
public class TFTPClientTransferEventArgs : AsyncEventArgs {
  internal string Charset = null;
  internal int _Direction;
  internal long _BytesTransferred;
  internal int _PercentDone;
  internal byte[] _TextB;

  public TFTPClientTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

  public int Direction {
    get { return _Direction; }
  }
	/**
  * The total number of bytes transferred in the transfer thus far.
  */
  public long BytesTransferred {
    get { return _BytesTransferred; }
  }
	/**
  * The total percentage of bytes transferred.
  */
  public int PercentDone {
    get { return _PercentDone; }
  }
	/**
  * This parameter holds part of the file that is being transferred.
  */
  public byte[] TextB {
    get { return _TextB; }
  }
  /// <summary>
  /// Decodes TextB with Charset on every read, so each access builds a new string, while TextB
  /// returns the stored array itself.
  /// </summary>
  public string Text {
    get { return Common.TextCodec.DecodeText(TextB, Charset); }
  }
}
} // end namespace
