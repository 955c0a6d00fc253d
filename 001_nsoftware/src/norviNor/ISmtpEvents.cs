/*
 * Declares callbacks for connection status, expansion records, protocol trail, transfer progress
 * and errors, and inherits ISslClientEvents.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Mail-command event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface ISmtpEvents : ISslClientEvents {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    /// <summary>
    /// Each record arrives as a single String.
    /// </summary>
    void FireExpand(String record);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
  }
}
