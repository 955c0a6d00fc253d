/*
 * Same HTTP client callback set as IHttpClientEvents2, except that FireTransfer reports only
 * direction, a long running byte count and a percentage, without the data bytes. The long count
 * keeps totals beyond the int range representable.
 */
namespace App.Cryptography{
public interface IHttpEvents2:ISslEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode ,string description
);void FireDisconnected(int statusCode ,string description);void FireHeader(string field ,string value);void FireRedirect(string location
 ,bool[] accept );void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStatus(string HTTPVersion
 ,int statusCode ,string description);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred ,int percentDone);
void FireEndTransfer(int direction);void FireError(int errorCode ,string description);void FireLog(int logLevel ,string message ,string logType);
}}
