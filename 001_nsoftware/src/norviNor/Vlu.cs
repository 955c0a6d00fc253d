/*
 * Declares connection-status, directory-listing, protocol-trail, transfer and error callbacks over
 * Val. Each listing reports isDir as a bool and size as a long.
 */
using System;

namespace norviNor {
  internal interface Vlu : Val {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDirList(String direntry,String direntryName,bool isDir,long size,String modifiedDate);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
  }
}
