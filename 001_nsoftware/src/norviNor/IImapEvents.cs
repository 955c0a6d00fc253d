/*
 * Declares callbacks for mailbox listings and access rights, message metadata and parts, protocol
 * trail lines, idle responses, transfer progress and errors. It also inherits the secure-channel
 * callbacks.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Mail event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IImapEvents : ISslClientEvents {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireHeader(String field,String value);
    void FireMailboxACL(String mailboxName,String user,String rights);
    void FireMailboxList(String mailboxName,String delimiter,String flags);
    void FireMessageInfo(String messageId,String inReplyTo,String references,String date,String subject,long octets);
    /// <summary>
    /// isRead arrives as a long and size as a String, so any conversion is left to the handler.
    /// </summary>
    void FireMessagePart(String sender,long isRead,String subject,String timeReceived,String size,String cC,String to,String messageBody,String headerFields);
    void FirePITrail(int direction,String message);
    void FireStartTransfer(int direction);
    /// <summary>
    /// Here text is a String rather than the byte[] that FireTransfer takes in most sibling
    /// contracts, so one method body cannot serve both shapes.
    /// </summary>
    void FireTransfer(int direction,long bytesTransferred,int percentDone,String text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireIdleInfo(String response,bool[] cancel);
  }
}
