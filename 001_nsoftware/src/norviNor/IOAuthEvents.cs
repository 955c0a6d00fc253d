/*
 * Declares the HTTP-style callback set plus two callbacks that take string arrays of keys and
 * values. Like its sibling HTTP contracts, it inherits only ISslClientEvents.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Authorization-flow event contract on top of HTTP events; inherits ISslClientEvents.
  /// </summary>
  internal interface IOAuthEvents : ISslClientEvents {
    /// <summary>
    /// Nothing in the signature makes extraKeys and extraVals equal in length. A handler that
    /// indexes both by the same position must check both bounds.
    /// </summary>
    void FireReturnURL(String serviceProvider,String path,String[] extraKeys,String[] extraVals);
    /// <summary>
    /// The same rule applies here: keys and vals carry no enforced length relation.
    /// </summary>
    void FireLaunchBrowser(String[] keys,String[] vals);
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireHeader(String field,String value);
    void FireRedirect(String location,bool[] accept);
    void FireSetCookie(String name,String value,String expires,String domain,String path,bool secure);
    void FireStatus(String httpVersion,int statusCode,String Description);
    void FireLog(int logLevel,String message,String logType);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
  }
}
