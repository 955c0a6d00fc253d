/*
 * Declares an error callback and int-keyed transfer callbacks, with no base contract and no
 * connection callbacks.
 */
using System;

namespace norviNor {
  internal interface ITransferEvents {
    void FireError(int errorCode,String Description);
    void FireStartTransfer(int transferId);
    void FireTransfer(int transferId,long bytesTransferred,int percentDone,byte[] dataString);
    void FireEndTransfer(int transferId);
  }
}
