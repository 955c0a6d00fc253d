/*
 * Declares the same twelve HTTP-style callbacks as IHttpEvents and Vlm, in yet another order, and
 * extends Val.
 */
using System;

namespace norviNor {
  internal interface VwO : Val {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireHeader(String field,String value);
    void FireLog(int logLevel,String message,String logType);
    /// <summary>
    /// accept is an array shared by reference, so a handler's write to an element is what the
    /// raiser reads afterwards. Writing to an empty array throws.
    /// </summary>
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStartTransfer(int direction);
    void FireStatus(String httpVersion,int statusCode,String Description);
    /// <summary>
    /// The payload is bytes, and the count is a long that holds totals above int.MaxValue.
    /// </summary>
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
  }
}
