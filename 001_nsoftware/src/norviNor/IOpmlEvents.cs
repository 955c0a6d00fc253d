/*
 * Declares the HTTP-style callback set plus two outline-document callbacks, and inherits
 * ISslClientEvents.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Feed event contract on top of HTTP events; inherits ISslClientEvents.
  /// </summary>
  internal interface IOpmlEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireLog(int logLevel,String message,String logType);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    /// <summary>
    /// dateModified arrives as an unparsed String.
    /// </summary>
    void FireOPMLHeader(String title,String dateModified);
    /// <summary>
    /// level is the only numeric field. Every other outline attribute, isComment included, arrives
    /// as a string for the handler to interpret.
    /// </summary>
    void FireOPMLOutline(int level,String text,String type,String created,String description,String language,String title,String url,String xmlUrl,String isComment);
  }
}
