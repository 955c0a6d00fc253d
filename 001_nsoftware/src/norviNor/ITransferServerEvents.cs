/*
 * Declares server-side callbacks in which every connection, transfer and log callback takes a
 * connectionId string first, so a handler can tell connections apart. FireError is the only one
 * without a connection ID.
 */
using System;

namespace norviNor {
  internal interface ITransferServerEvents {
    void FireConnected(String connectionId,int statusCode,String Description);
    void FireConnectionRequest(String connectionId,int port,String originatingAddress,String address,int tag,bool[] accept);
    void FireDisconnected(String connectionId,int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireStartTransfer(String connectionId,int direction);
    void FireTransfer(String connectionId,int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(String connectionId,int direction);
    void FireLog(String connectionId,int logLevel,String message,String logType);
  }
}
