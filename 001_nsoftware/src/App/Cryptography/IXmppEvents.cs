/*
 * Callbacks for an instant messaging client over TLS: connection lifecycle, incoming messages with
 * thread, text and HTML bodies, presence, subscription requests, IQ stanzas, roster sync, buddy
 * updates by index, and file transfers identified by a file id.
 */
namespace App.Cryptography{
/// <summary>
/// Several callbacks take arrays the handler may write to: accept flags for subscriptions and
/// transfers, an ignore flag for IQ, a cancel flag during a transfer, and a filename array at
/// transfer start.
/// </summary>
public interface IXmppEvents:ISslEvents2{void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireConnected(int statusCode
 ,string description);void FireDisconnected(int statusCode ,string description);void FireReadyToSend();void FireError(int errorCode ,string description
);void FirePITrail(int direction ,string pi);void FireMessageIn(string messageId ,string from ,string domain ,string resource ,int messageType
 ,string subject ,string messageThread ,string messageText ,string messageHTML ,string other);void FirePresence(string user ,string domain ,
string resource ,int availability ,string status);void FireSubscriptionRequest(string from ,string domain ,bool[] accept);void FireIQ(string iq
 ,string id ,string from ,string iqType ,bool[] ignore);void FireSync();void FireBuddyUpdate(int buddyIdx);void FireStartTransfer(int direction
 ,string fileId ,string user ,string domain ,string resource ,string[] filename ,string datetime ,long size ,bool[] accept);void FireTransfer(
int direction ,string fileId ,string filename ,long bytesTransferred ,int percentDone ,byte[] text ,bool[] cancel);void FireEndTransfer(int direction
 ,string fileId ,string filename ,bool success);}}
