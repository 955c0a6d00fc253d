/*
 * Callback contract for a WebDAV client over TLS: the usual HTTP lifecycle, header, redirect,
 * cookie, status, log, transfer and error callbacks, plus directory listing entries and resource
 * property text. Directory entries pass content length and last-modified as strings, and
 * FireRedirect carries a bool array the handler can write into for the caller to read.
 */
namespace App.Cryptography{
public interface IWebDavEvents:ISslEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireHeader(string field ,string value);void FireRedirect(
string location ,bool[] accept );void FireSetCookie(string name ,string value ,string expires ,string domain ,string path ,bool secure);void FireStatus(
string HTTPVersion ,int statusCode ,string description);void FireLog(int logLevel ,string message ,string logType);void FireDirList(string resourceURI
 ,string displayName ,string contentLanguage ,string contentLength ,string contentType ,string lastModified);void FireResourceProperties(
string resourceURI ,string resourceProperties);void FireStartTransfer(int direction);void FireTransfer(int direction ,long bytesTransferred ,
int percentDone ,byte[] text);void FireEndTransfer(int direction);void FireError(int errorCode ,string description);}}
