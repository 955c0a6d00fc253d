/*
 * Declares the callbacks of a directory-search client. An implementer supplies the fourteen
 * members declared here plus the two secure-channel callbacks inherited from ISslClientEvents.
 * Most search callbacks carry a conversationID string beside their counts and texts.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Directory event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IDirectoryEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireResult(int resultCode,String diagnosticMessage,int resultNumber,String resultParam);
    void FireSearchComplete(int responseCode,String responseText,int totalCount,String searchID);
    void FirePITrail(int direction,String message,String conversationID);
    /// <summary>
    /// Arrays are reference types, so a handler's write to an element of cancel is what the raiser
    /// reads after the call returns. Writing element zero of an empty array throws
    /// IndexOutOfRangeException.
    /// </summary>
    void FireSearchPage(int totalCount,String dataBuffer,int count,String conversationID,bool[] cancel);
    void FireSearchResult(int count,String conversationID);
    void FireSearchResultReference(int count,String conversationID);
    /// <summary>
    /// This is the only byte payload in this contract, and nothing in the signature ties the length
    /// of responseBytes to count.
    /// </summary>
    void FireExtendedResponse(int responseCode,String responseText,int count,String conversationID,String responseType,byte[] responseBytes);
    void FireGroupList(String groupDescription,String groupDN,String samAccountName);
    void FireUserList(String login,String cn,String principal,String displayName,String description);
    void FireComputerList(String dNSName,String cn,String description,int enabled,String computerGuid);
  }
}
