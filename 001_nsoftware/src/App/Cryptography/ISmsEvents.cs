/*
 * Callbacks for a short message client over TLS: connection lifecycle, readiness, errors, incoming
 * messages split into numbered parts with a part count and reference, delivery status updates, and
 * a protocol trace of raw PDUs with command length, id, status and sequence number.
 */
namespace App.Cryptography{
/// <summary>
/// FireMessageIn takes an int array for a response error code, which the handler can fill in for
/// the caller to read.
/// </summary>
public interface ISmsEvents:ISslEvents2{void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireConnected(int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireReadyToSend();void FireError(int errorCode ,string description
);void FireMessageIn(string sourceAddress ,string scheduleDeliveryTime ,string validityPeriod ,string message ,int messagePart ,int messagePartCount
,int messagePartReference ,string destinationAddress ,int[] responseErrorCode );void FireMessageStatus(string messageId ,int messageState ,int messageError
,string finalDate );void FirePITrail(int direction ,byte[] PDU ,int commandLength ,int commandId ,string commandDescription ,string commandStatus
,int sequenceNumber );}}
