/*
 * Declares the twelve HTTP-style callbacks of IHttpEvents in a different order, over Val. VwO
 * declares the same twelve, so a class implementing all three needs only one method per signature.
 */
using System;

namespace norviNor {
  internal interface Vlm : Val {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireHeader(String field,String value);
    void FireLog(int logLevel,String message,String logType);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
  }
}
