/*
 * Declares the asynchronous callback contracts through which components report connection changes,
 * incoming data, transfers, log lines, errors and parsing events to a handler. Every method
 * returns a Task and takes a CancellationToken as its final parameter, so handlers can await work
 * and observe cancellation. Nine interfaces extend ISslEvents and add their own callbacks to its
 * members. Many signatures repeat exactly across interfaces, so one class can implement several
 * and satisfy each shared member once. Array parameters act as slots the handler can write for the
 * caller to read afterwards.
 */
using System.Threading.Tasks;
using System.Threading;
using nsoftware.Sys.Internal.Public;
using Common;
namespace TlsHandshake
{
	//Managed events interfaces
	
    public interface CallListener : ISslEvents
    {
        /// <summary>
        /// FireConnected, FireConnectionStatus, FireDisconnected and FireError here have the same
        /// signatures as in ErrorEventSource, ConnectionEventSink and ErrorSink, so one method of
        /// each serves all four interfaces.
        /// </summary>
        Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
        /// <summary>
        /// accept is an array because async methods cannot declare ref or out parameters. An
        /// element the handler sets is visible to the caller through the same array after the
        /// await.
        /// </summary>
        Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
        Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
        /// <summary>
        /// This FireMessageIn takes a flag and a length, while ErrorEventSource's takes ten text
        /// fields, so a class implementing both ends up with two overloads.
        /// </summary>
        Task FireMessageIn(bool compressed, int messagelength, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Because this interface extends ISslEvents, an implementer must provide those members as well
    /// as the fifteen declared here.
    /// </summary>
    public interface ErrorEventSource : ISslEvents
    {
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireReadyToSend(CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FirePITrail(int direction, string pi, CancellationToken cancellationToken);
        Task FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHTML, string other, CancellationToken cancellationToken);
        Task FirePresence(string user, string domain, string resource, int availability, string status, CancellationToken cancellationToken);
        Task FireSubscriptionRequest(string from, string domain, bool[] accept, CancellationToken cancellationToken);
        /// <summary>
        /// accept and ignore follow the same writable-array pattern as the redirect flag.
        /// </summary>
        Task FireIQ(string iq, string id, string from, string iqType, bool[] ignore, CancellationToken cancellationToken);
        Task FireSync(CancellationToken cancellationToken);
        Task FireBuddyUpdate(int buddyIdx, CancellationToken cancellationToken);
        /// <summary>
        /// This is the only FireStartTransfer here that passes filename as string[], so the handler
        /// can write a different name as well as set accept.
        /// </summary>
        Task FireStartTransfer(int direction, string fileId, string user, string domain, string resource, string[] filename, string datetime, long size, bool[] accept, CancellationToken cancellationToken);
        /// <summary>
        /// cancel is a bool[] passed on each progress call, so every chunk gives the handler a
        /// chance to set it.
        /// </summary>
        Task FireTransfer(int direction, string fileId, string filename, long bytesTransferred, int percentDone, byte[] text, bool[] cancel, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, string fileId, string filename, bool success, CancellationToken cancellationToken);
    }
    public interface ConnectionEventSink : ISslEvents
    {
        Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// dataFormat and the EOM and EOL flags travel with each chunk, so the handler gets them
        /// with the bytes rather than from a separate call.
        /// </summary>
        Task FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL, CancellationToken cancellationToken);
        Task FirePing(byte[] payload, bool response, CancellationToken cancellationToken);
        Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireHeader(string field, string value, CancellationToken cancellationToken);
        Task FireReadyToSend(CancellationToken cancellationToken);
        Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
        /// <summary>
        /// This FireSetCookie signature also appears in IComponentCore and IIPWorksComponent, so
        /// one method can serve all three interfaces.
        /// </summary>
        Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Its FirePITrail carries raw PDU bytes and numeric fields instead of the single string used
    /// by ErrorEventSource and IErrorSink.
    /// </summary>
    public interface ErrorSink : ISslEvents
    {
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireReadyToSend(CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// responseErrorCode is an int[] so the handler can write back a code for the caller to
        /// read after the await.
        /// </summary>
        Task FireMessageIn(string sourceAddress, string scheduleDeliveryTime, string validityPeriod, string message, int messagePart, int messagePartCount, int messagePartReference, string destinationAddress, int[] responseErrorCode, CancellationToken cancellationToken);
        Task FireMessageStatus(string messageId, int messageState, int messageError, string finalDate, CancellationToken cancellationToken);
        Task FirePITrail(int direction, byte[] PDU, int commandLength, int commandId, string commandDescription, string commandStatus, int sequenceNumber, CancellationToken cancellationToken);
    }
    /// <summary>
    /// This interface carries only FireError, whose signature matches the FireError in most other
    /// interfaces here, so any of those implementations also satisfies this one.
    /// </summary>
    public interface IClockComponent
    {
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
    }   
    /// <summary>
    /// This FireProgress passes byte counts and a total, whereas INetCodeComponent's FireProgress
    /// passes only a percentage.
    /// </summary>
    public interface IBaseEventSink : ISslEvents
    {
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireHeader(string field, string value, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
        Task FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
    }
    public interface IServerHost
    {
        /// <summary>
        /// Most callbacks here lead with a connectionId string; FireConnectionRequest and FireError
        /// do not take one.
        /// </summary>
        Task FireConnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// accept is a bool[] so the handler can decide on the request, and the caller reads the
        /// value back after awaiting.
        /// </summary>
        Task FireConnectionRequest(string remoteHost, int remotePort, string filename, string mode, int operation, bool[] accept, CancellationToken cancellationToken);
        Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireStartTransfer(string connectionId, int direction, CancellationToken cancellationToken);
        Task FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
        Task FireEndTransfer(string connectionId, int direction, CancellationToken cancellationToken);
        Task FireLog(string connectionId, int logLevel, string message, string logType, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Extending IConnectionEventSink means implementers must also supply its three SSL callbacks.
    /// FireError here takes a leading connectionId, so it does not match the FireError(int, string,
    /// CancellationToken) shape used elsewhere.
    /// </summary>
    public interface ICoreServer : IConnectionEventSink
    {
        /// <summary>
        /// protocol, statusCode and responseHeaders are arrays, so the handler can write
        /// replacement values into them for the caller to read after the await.
        /// </summary>
        Task FireWebSocketOpenRequest(string connectionId, string requestURI, string host, string origin, string[] protocol, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders, CancellationToken cancellationToken);
        Task FireConnected(string connectionId, CancellationToken cancellationToken);
        Task FireDataIn(string connectionId, int type, byte[] text, bool isEOM, bool EOL, CancellationToken cancellationToken);
        Task FirePing(string connectionId, byte[] payload, bool response, CancellationToken cancellationToken);
        Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken cancellationToken);
        Task FireError(string connectionId, int errorCode, string description, CancellationToken cancellationToken);
        Task FireReadyToSend(string connectionId, CancellationToken cancellationToken);
        Task FireLog(string connectionId, int logLevel, string message, string logType, CancellationToken cancellationToken);
    }
    public interface IErrorSink : ISslEvents
    {
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        Task FireExpand(string address, CancellationToken cancellationToken);
        Task FirePITrail(int direction, string message, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// URL and command are string[], so the handler can swap in different values for the
        /// caller.
        /// </summary>
        Task FireLaunchBrowser(string[] URL, string[] command, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Its four callbacks have signatures identical to those in IErrorSink and IFtpClient, so an
    /// implementer of either already has every member needed here.
    /// </summary>
    public interface ITransferClient
    {
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
    }
    public interface INetCodeComponent
    {
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike IBaseEventSink's FireProgress, this one carries only a percentage, with no byte
        /// counts.
        /// </summary>
        Task FireProgress(int percentDone, CancellationToken cancellationToken);
    }
    /// <summary>
    /// FireSSLClientAuthentication and FireSSLStatus match IConnectionEventSink's without extending
    /// it. A class implementing both satisfies each pair with a single method.
    /// </summary>
    public interface EventHub2
    {
        Task FireConnected(string connectionId, string sourceAddr, int sourcePort, int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken cancellationToken);
        /// <summary>
        /// Incoming data arrives as a datagram tagged only with connectionId; there are no
        /// end-of-message flags as in ConnectionEventSink.
        /// </summary>
        Task FireDataIn(string connectionId, byte[] datagram, CancellationToken cancellationToken);
        Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken);
        Task FireError(string connectionId, int errorCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// accept is the same writable bool[] slot used by the other authentication and request
        /// callbacks.
        /// </summary>
        Task FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
        Task FireLog(string connectionId, int logLevel, string message, string logType, CancellationToken cancellationToken);
        Task FireSSLStatus(string connectionId, string message, CancellationToken cancellationToken);
    }
    public interface CaptureEventSink
    {
        Task FireIPAddress(string ipAddress, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// Each header value comes as its own int next to the payload bytes and a long timestamp,
        /// so the handler needs no parsing to read them.
        /// </summary>
        Task FireIPPacket(string sourceAddress, int sourcePort, string destAddress, int destPort, int ipVersion, int TOS, int ID, int flags, int offset, int TTL, int checksum, int ipProtocol, byte[] payload, long timestamp, CancellationToken cancellationToken);
    }
    /// <summary>
    /// FireEntity, FireEntry and FireProperty are added to connection, header, cookie, status,
    /// transfer and log callbacks whose signatures match members of CallListener and
    /// ConnectionEventSink.
    /// </summary>
    public interface IComponentCore : ISslEvents
    {
        Task FireEntity(string name, CancellationToken cancellationToken);
        Task FireEntry(string id, string title, string summary, string ETag, CancellationToken cancellationToken);
        Task FireProperty(string name, string typeName, bool nullable, CancellationToken cancellationToken);
        Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireHeader(string field, string value, CancellationToken cancellationToken);
        Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
    }
    /// <summary>
    /// This interface is internal, so only code in this assembly can implement it; IEventSink is
    /// the only other internal interface in this file.
    /// </summary>
    internal interface IPingComponent
    {
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireResponse(int requestId, string responseSource, string responseStatus, int responseTime, CancellationToken cancellationToken);
    }
    /// <summary>
    /// FireStartElement and FireEndElement take only an element name here, whereas EventSink2 adds
    /// a namespace, a qualified name and an isEmpty flag.
    /// </summary>
    public interface IJsonEvents
    {
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireCharacters(string text, CancellationToken cancellationToken);
        Task FireEndElement(string element, CancellationToken cancellationToken);
        Task FireIgnorableWhitespace(string text, CancellationToken cancellationToken);
        Task FireStartElement(string element, CancellationToken cancellationToken);
        Task FireJSON(string text, CancellationToken cancellationToken);
        Task FireStartDocument(CancellationToken cancellationToken);
        Task FireEndDocument(CancellationToken cancellationToken);
    }
    public interface IConnectionEventSink
    {
        Task FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
        Task FireSSLStatus(string connectionId, string message, CancellationToken cancellationToken);
        /// <summary>
        /// All four array parameters are writable slots, so the handler can fill in store type,
        /// store, password and subject for the caller to read back.
        /// </summary>
        Task FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Callbacks here name the peer by address and port instead of a connection id. The server
    /// authentication callback uses the same bool[] accept slot as the client authentication
    /// callbacks.
    /// </summary>
    public interface EventSink
    {
        Task FireConnected(string address, int port, int statusCode, string description, CancellationToken cancellationToken);
        Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken);
        Task FireDisconnected(string address, int port, int statusCode, string description, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
        Task FireSSLStatus(string message, CancellationToken cancellationToken);
    }
    public interface EventSink2
    {
        Task FireCharacters(string text, CancellationToken cancellationToken);
        Task FireComment(string text, CancellationToken cancellationToken);
        Task FireEndElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken cancellationToken);
        Task FireEndPrefixMapping(string prefix, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        /// <summary>
        /// value is a string[] so the handler can supply text for the entity that the caller reads
        /// after the await.
        /// </summary>
        Task FireEvalEntity(string entity, string[] value, CancellationToken cancellationToken);
        Task FireIgnorableWhitespace(string text, CancellationToken cancellationToken);
        Task FireMeta(string text, CancellationToken cancellationToken);
        Task FirePI(string text, CancellationToken cancellationToken);
        Task FireSpecialSection(string sectionId, string text, CancellationToken cancellationToken);
        Task FireStartElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken cancellationToken);
        Task FireStartPrefixMapping(string prefix, string URI, CancellationToken cancellationToken);
        Task FireXML(string text, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Its start, transfer, end and error callbacks match ITransferClient exactly, so an IFtpClient
    /// implementer already satisfies ITransferClient's members.
    /// </summary>
    public interface IFtpClient : ISslEvents
    {
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        Task FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, CancellationToken cancellationToken);
        Task FirePITrail(int direction, string message, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
    }
    /// <summary>
    /// This interface extends nothing. FireCertChain and FireCertList share the first four
    /// certificate fields and differ only in their trailing values.
    /// </summary>
    public interface CertificateEventSink
    {
        Task FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo, CancellationToken cancellationToken);
        Task FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey, CancellationToken cancellationToken);
        Task FireKeyList(string keyContainer, int keyType, string algId, int keyLen, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireStoreList(string certStore, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
    }
    public interface IIPWorksComponent : ISslEvents
    {
        Task FireConnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken);
        Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken);
        Task FireHeader(string field, string value, CancellationToken cancellationToken);
        Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken);
        Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken);
        Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken);
        Task FireStartTransfer(int direction, CancellationToken cancellationToken);
        /// <summary>
        /// This is the only FireTransfer in this file without a byte[] text payload, so a class
        /// implementing this interface and CallListener needs both overloads.
        /// </summary>
        Task FireTransfer(int direction, long bytesTransferred, int percentDone, CancellationToken cancellationToken);
        Task FireEndTransfer(int direction, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken);
    }
    /// <summary>
    /// Its FireReadyToSend matches the one in ErrorEventSource, ConnectionEventSink and ErrorSink,
    /// so one method can serve all of them.
    /// </summary>
    internal interface IEventSink
    {
        Task FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress, CancellationToken cancellationToken);
        Task FireError(int errorCode, string description, CancellationToken cancellationToken);
        Task FireReadyToSend(CancellationToken cancellationToken);
    }
}
