using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for the end of a transfer.
  /// </summary>
  public class GRPCEndTransferEventArgs : EventArgs
  {
    
    internal string Charset;

    /// <summary>
    /// Direction is kept as a plain int.
    /// </summary>
    internal int _Direction;
    
    /// <summary>
    /// The direction of the transfer.
    /// </summary>
    /// 
    public int Direction {
      get {
        return _Direction;
      }
    }

  }
}
