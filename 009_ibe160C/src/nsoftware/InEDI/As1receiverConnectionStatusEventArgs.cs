using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// Read-only to handlers; the component fills the internal fields before raising the event, so a
  /// new instance reports null text and a zero code.
  /// </summary>
  public class As1receiverConnectionStatusEventArgs : EventArgs {

    ///<summary>The type of connection event that occurred.</summary>
    public string ConnectionEvent { 
      get {
        return _ConnectionEvent;
      }
    }
    internal string _ConnectionEvent = null;

    ///<summary>The status code of the connection event.</summary>
    public int StatusCode { 
      get {
        return _StatusCode;
      }
    }
    internal int _StatusCode = 0;

    ///<summary>Text description of the status code being returned.</summary>
    public string Description { 
      get {
        return _Description;
      }
    }
    internal string _Description = null;

    public As1receiverConnectionStatusEventArgs() {}
    internal string Charset = null;
  }
}
