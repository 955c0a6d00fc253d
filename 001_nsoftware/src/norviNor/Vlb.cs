/*
 * Matches INewsEvents member for member but extends Val. The only difference is that FireTransfer
 * names its byte payload dataString, which does not affect implementation.
 */
using System;

namespace norviNor {
  internal interface Vlb : Val {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireGroupList(String groupDescription,long groupID,long gIDNumber,bool isAdmin);
    void FireGroupOverview(long groupID,String groupName,String url,String ownerName,String ownerURL,String time,long photoCount,long fileCount,String description);
    void FireGroupSearch(long groupID,String groupName);
    void FireHeader(String field,String value);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int transferId);
    void FireTransfer(int transferId,long bytesTransferred,int percentDone,byte[] dataString,bool eof);
    void FireEndTransfer(int transferId);
    void FireError(int errorCode,String Description);
  }
}
