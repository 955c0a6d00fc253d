/*
 * Declares the same HTTP-style callbacks as IHttpEvents plus one upload-progress callback. The two
 * are unrelated types, so implementing one does not satisfy the other, even though their shared
 * members match.
 */
using System;

namespace norviNor {
  /// <summary>
  /// HTTP upload event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IHttpUploadEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    /// <summary>
    /// Carries only an int, with no byte count, unlike FireTransfer below, which passes
    /// bytesTransferred as a long.
    /// </summary>
    void FireUploadProgress(int percentDone);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireLog(int logLevel,String message,String logType);
  }
}
