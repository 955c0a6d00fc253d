/*
 * Declares the callbacks of a messaging client: connection lifecycle, readiness to send, incoming
 * messages, delivery status, protocol trail and errors. It also inherits the secure-channel
 * callbacks.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Messaging event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IMessagingEvents : ISslClientEvents {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireConnected(int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireReadyToSend();
    void FireError(int errorCode,String Description);
    /// <summary>
    /// isMoreMessages is an int array, so a handler can write a value into it for the raiser to
    /// read after the call.
    /// </summary>
    void FireMessageIn(String fromAddress,String toAddress,String subject,String body,int priority,int deliveryNotificationOptions,int expirationDateOffset,String conversationID,int[] isMoreMessages);
    void FireMessageStatus(String toAddress,int statusCode,int dSNCode,String statusMessage);
    /// <summary>
    /// length is passed apart from the message bytes, and nothing in the signature guarantees that
    /// it equals message.Length.
    /// </summary>
    void FirePITrail(int messageType,byte[] message,int length,int direction,String alias,String data,int delays);
  }
}
