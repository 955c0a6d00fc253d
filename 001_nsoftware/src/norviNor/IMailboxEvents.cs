using System;

namespace norviNor {
  /// <summary>
  /// Event contract that inherits ISslClientEvents; transfers are keyed by direction.
  /// </summary>
  internal interface IMailboxEvents : ISslClientEvents {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireHeader(String field,String value);
    /// <summary>
    /// certLength and cert are passed separately, and nothing in the signature makes them agree.
    /// </summary>
    void FireMessageList(int certLength,String cert,int status);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] textB,bool eof);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
  }
}
