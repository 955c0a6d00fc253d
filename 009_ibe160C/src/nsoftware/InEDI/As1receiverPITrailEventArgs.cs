using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// Direction is an int whose meaning the component defines; an unset instance reports 0 with a
  /// null message.
  /// </summary>
  public class As1receiverPITrailEventArgs : EventArgs {

    ///<summary>The direction that the data is traveling.</summary>
    public int Direction { 
      get {
        return _Direction;
      }
    }
    internal int _Direction = 0;

    ///<summary>Contains the actual PI data being sent to or received by the component.</summary>
    public string Message { 
      get {
        return _Message;
      }
    }
    internal string _Message = null;

    public As1receiverPITrailEventArgs() {}
    internal string Charset = null;
  }
}
