/*
 * Progress data for a transfer: its direction, byte count, percent done and the transferred text,
 * which is kept as bytes.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverTransferEventArgs : System.EventArgs {
    internal string Charset = null;

    public int Direction {get {return _Direction;}}
    internal int _Direction = 0;

    public long BytesTransferred {get {return _BytesTransferred;}}
    internal long _BytesTransferred = 0;

    public int PercentDone {get {return _PercentDone;}}
    internal int _PercentDone = 0;

    public byte[] TextB {get {return _TextB;}}
    /// <summary>
    /// Computed from TextB and Charset at every read rather than stored.
    /// </summary>
    public string Text {get {return ibe160C.Kb.U(TextB, Charset);}}
    internal byte[] _TextB = null;

  }
}
