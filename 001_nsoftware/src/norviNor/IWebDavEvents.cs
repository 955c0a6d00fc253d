/*
 * Declares the HTTP-style callback set plus callbacks for directory listings and resource
 * properties, and inherits ISslClientEvents.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Web-storage event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IWebDavEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireLog(int logLevel,String message,String logType);
    /// <summary>
    /// All six listing fields arrive as strings, the modified date included, so any parsing is left
    /// to the handler.
    /// </summary>
    void FireDirList(String direntry,String direntryName,String modifiedDate,String resourceType,String resourceId,String parentId);
    /// <summary>
    /// Each call carries one property name and its value, both as strings.
    /// </summary>
    void FireResourceProperties(String objectProps,String objectPropVal);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
  }
}
