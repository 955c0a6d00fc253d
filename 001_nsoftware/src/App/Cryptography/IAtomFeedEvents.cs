/*
 * Callback contract for a feed reader working over HTTP with TLS. It reports parsed entries,
 * entities and properties alongside connection, header, cookie, status, transfer, log and error
 * notifications, and inherits the TLS status and certificate callbacks from ISslEvents2.
 */
namespace App.Cryptography{
public interface IAtomFeedEvents:ISslEvents2{void FireEntity(string name);void FireEntry(string id ,string title ,string summary ,string ETag);void FireProperty(
string name ,string typeName ,bool nullable);void FireConnected(int statusCode ,string description);void FireDisconnected(int statusCode ,string description
);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireHeader(string field ,string value);void FireSetCookie(
string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStartTransfer(int direction);void FireStatus(string HTTPVersion
 ,int statusCode ,string description);void FireLog(int logLevel ,string message ,string logType);void FireTransfer(int direction ,long bytesTransferred
 ,int percentDone ,byte[] text);}}
