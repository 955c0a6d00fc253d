using System;

namespace norviNor {
  /// <summary>
  /// HTTP-style event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IHttpStreamEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireStartTransfer(int direction);
    /// <summary>
    /// This transfer event carries no payload, only counts and percentage.
    /// </summary>
    void FireTransfer(int direction,long bytesTransferred,int percentDone);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireLog(int logLevel,String message,String logType);
  }
}
