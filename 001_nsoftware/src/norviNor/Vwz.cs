/*
 * Declares connection-status, error, protocol-trail and transfer callbacks over Val. ISmtpEvents
 * has the same members plus FireExpand.
 */
using System;

namespace norviNor {
  internal interface Vwz : Val {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
  }
}
