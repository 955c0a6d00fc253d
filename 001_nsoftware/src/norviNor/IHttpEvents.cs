/*
 * Declares the callbacks of an HTTP-style client, covering connection state, headers, cookies, the
 * status line, redirects, transfer progress, log lines and errors. It builds on the two
 * secure-channel callbacks inherited from ISslClientEvents.
 */
using System;

namespace norviNor {
  /// <summary>
  /// HTTP-style event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IHttpEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    /// <summary>
    /// Because accept is an array, it is shared by reference. A handler's write to an element is
    /// visible to the raiser once the call returns.
    /// </summary>
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireLog(int logLevel,String message,String logType);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
  }
}
