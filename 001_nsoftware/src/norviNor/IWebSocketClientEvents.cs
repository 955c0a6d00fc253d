/*
 * Declares connection, data, ping, header, cookie, redirect, readiness, log and error callbacks
 * over ISslClientEvents. Unlike the HTTP-style contracts, it has no status-line callback and no
 * transfer callbacks.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Socket-style event contract with ping data; inherits ISslClientEvents.
  /// </summary>
  internal interface IWebSocketClientEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    /// <summary>
    /// eof and more are separate flags, and the signature gives no rule for how they combine.
    /// </summary>
    void FireDataIn(int pingID,byte[] text,bool eof,bool more);
    void FirePing(byte[] responseData,bool more);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireHeader(String field,String value);
    void FireReadyToSend();
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireLog(int logLevel,String message,String logType);
  }
}
