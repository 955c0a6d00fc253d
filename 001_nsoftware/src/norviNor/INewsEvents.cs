/*
 * Declares callbacks for group listings, overviews and searches, along with headers, protocol
 * trail, keyed transfers and errors. It sits on top of ISslClientEvents, and its group IDs are
 * longs throughout.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Event contract that inherits ISslClientEvents; transfers are keyed by transferId.
  /// </summary>
  internal interface INewsEvents : ISslClientEvents {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireGroupList(String groupDescription,long groupID,long gIDNumber,bool isAdmin);
    void FireGroupOverview(long groupID,String groupName,String url,String ownerName,String ownerURL,String time,long photoCount,long fileCount,String description);
    void FireGroupSearch(long groupID,String groupName);
    void FireHeader(String field,String value);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int transferId);
    /// <summary>
    /// bytesTransferred is a long, so counts above int.MaxValue (2,147,483,647) do not wrap.
    /// dataBuffer travels with an eof flag.
    /// </summary>
    void FireTransfer(int transferId,long bytesTransferred,int percentDone,byte[] dataBuffer,bool eof);
    void FireEndTransfer(int transferId);
    void FireError(int errorCode,String Description);
  }
}
