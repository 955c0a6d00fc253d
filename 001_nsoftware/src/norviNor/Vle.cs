/*
 * Matches IMailboxEvents with identical parameter types but extends Val. Only the transfer key is
 * named transferId here, which leaves the signatures unchanged.
 */
using System;

namespace norviNor {
  internal interface Vle : Val {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireMessageList(int certLength,String cert,int status);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int transferId);
    void FireTransfer(int transferId,long bytesTransferred,int percentDone,byte[] textB,bool eof);
    void FireEndTransfer(int transferId);
    void FireError(int errorCode,String Description);
  }
}
