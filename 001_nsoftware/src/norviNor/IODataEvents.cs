/*
 * Declares entity, entry and property callbacks together with connection, header, cookie, status,
 * log, transfer and error callbacks, over ISslClientEvents. Unlike the other HTTP-style contracts,
 * it declares no redirect or connection-status callback.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Directory-change event contract on top of HTTP events; inherits ISslClientEvents.
  /// </summary>
  internal interface IODataEvents : ISslClientEvents {
    void FireEntity(String securityIdentifier);
    void FireEntry(String distinguishedName,String changeType,String attribute,String value);
    /// <summary>
    /// results is a bool passed by value, so a handler cannot send anything back through it, unlike
    /// the array parameters elsewhere.
    /// </summary>
    void FireProperty(String holdGroup,String Base64,bool results);
    void FireConnected(int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireHeader(String field,String value);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStartTransfer(int direction);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireLog(int logLevel,String message,String logType);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
  }
}
