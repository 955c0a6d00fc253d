/*
 * Declares event-detail and free-busy callbacks that carry only strings, alongside the twelve
 * HTTP-style callbacks, over Val.
 */
using System;

namespace norviNor {
  internal interface Vwh : Val {
    void FireEventDetails(String Description,String location,String organizer,String annotation);
    void FireFreeBusy(String calAddress,String result);
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    /// <summary>
    /// A handler answers through an element of accept, which the raiser reads after the call.
    /// Writing to an empty array throws.
    /// </summary>
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireLog(int logLevel,String message,String logType);
  }
}
