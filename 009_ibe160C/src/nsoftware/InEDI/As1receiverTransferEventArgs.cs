using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// The count is running, not per block, so the latest event holds the total so far.
  /// </summary>
  public class As1receiverTransferEventArgs : EventArgs {

    ///<summary>BytesTransferred indicates the total number of bytes that component has received or sent so far during the block- transfer operation.</summary>
    public long BytesTransferred { 
      get {
        return _BytesTransferred;
      }
    }
    internal long _BytesTransferred = 0;

    public As1receiverTransferEventArgs() {}
    internal string Charset = null;
  }
}
