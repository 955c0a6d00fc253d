/*
 * Declares the callback sets that components raise for protocol events; each Fire method carries
 * one event's data to an implementer. Several interfaces repeat the same group of connection,
 * header, redirect, cookie, status, transfer and log callbacks instead of sharing a base. SSL
 * callbacks come either from ISslEvents or from ISslEventListener. Array parameters such as
 * accept, value or statusCode are references, so an implementer can fill in their elements and the
 * raising code sees the change.
 */
namespace CertificateTools {
    /// <summary>
    /// Reports errors and one response per requestId, giving its source, status and time.
    /// </summary>
    internal interface IResponseEvents {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime);
    }

    /// <summary>
    /// Server-side events are keyed by connectionId, so one implementer can tell many connections
    /// apart. This interface declares its own two SSL callbacks with the same signatures as in
    /// ISslEvents rather than extending it.
    /// </summary>
    public interface ITcpServerEvents {
        void FireConnected(string connectionId, string sourceAddr, int sourcePort, int statusCode, string description);
        /// <summary>
        /// accept is a bool array, so the handler can write a decision about this address and port
        /// back into it.
        /// </summary>
        void FireConnectionRequest(string address, int port, bool[] accept);
        /// <summary>
        /// Received data arrives as a byte array tied to the connection it came from.
        /// </summary>
        void FireDataIn(string connectionId, byte[] datagram);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(string connectionId, int errorCode, string description);
        void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireLog(string connectionId, int logLevel, string message, string logType);
        void FireSSLStatus(string connectionId, string message);
    }

    /// <summary>
    /// Shares the connection, header, redirect, cookie, status, transfer and log callbacks with
    /// IOpmlEvents and IXmlEvents, and adds calendar event details and free/busy reports.
    /// </summary>
    public interface ICalendarEvents : ISslEventListener {
        void FireEventDetails(string resourceURI, string responseStatus, string ETag, string calendarData, string summary);
        void FireFreeBusy(string busyType, string busyRange);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        /// <summary>
        /// accept lets the handler write back a decision about the given location.
        /// </summary>
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        /// <summary>
        /// Start, Transfer and End all take the same direction int, so a handler can group them per
        /// direction; Transfer adds a running byte count as a long and a percentage as an int.
        /// </summary>
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Uses the same shared callbacks as ICalendarEvents, plus OPML header fields and outline
    /// entries with their level and other attributes passed as one string.
    /// </summary>
    public interface IOpmlEvents : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireOPMLHeader(string @field, string value);
        void FireOPMLOutline(int level, string text, string typeName, string title, string URL, string XMLURL, string HTMLURL, string created, string description, string otherAttrs);
    }

    /// <summary>
    /// The only interface here that extends ISslEvents; most of its callbacks carry a connectionId,
    /// but FireConnectionRequest has only an address and port.
    /// </summary>
    public interface IWebSocketEvents : ISslEvents {
        /// <summary>
        /// statusCode and responseHeaders are arrays, so the handler can write its reply to the
        /// open request into them; protocol is an array as well.
        /// </summary>
        void FireWebSocketOpenRequest(string connectionId, string requestURI, string host, string origin, string[] protocol, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders);
        void FireConnected(string connectionId);
        void FireDataIn(string connectionId, int type, byte[] text, bool isEOM, bool EOL);
        void FirePing(string connectionId, byte[] payload, bool response);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireError(string connectionId, int errorCode, string description);
        void FireReadyToSend(string connectionId);
        void FireLog(string connectionId, int logLevel, string message, string logType);
    }

    /// <summary>
    /// Adds mailbox, ACL, message and part listings to the SSL listener. FireTransfer here takes
    /// text as a string, unlike the byte array used by the other transfer callbacks in this file.
    /// </summary>
    public interface IMailEvents : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireMailboxACL(string mailbox, string user, string rights);
        void FireMailboxList(string mailbox, string separator, string flags);
        void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
        void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        /// <summary>
        /// cancel is an array the handler can set while idle information is reported.
        /// </summary>
        void FireIdleInfo(string message, bool[] cancel);
        /// <summary>
        /// URL and command are arrays, so the handler can replace either before the raising code
        /// uses them.
        /// </summary>
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Combines the shared HTTP-style callbacks with parser callbacks for elements, prefix
    /// mappings, characters, comments, whitespace, meta, processing instructions and special
    /// sections.
    /// </summary>
    public interface IXmlEvents : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        /// <summary>
        /// value is an array through which the handler can supply text for the named entity.
        /// </summary>
        void FireEvalEntity(string entity, string[] value);
        void FireIgnorableWhitespace(string text);
        void FireMeta(string text);
        void FirePI(string text);
        void FireSpecialSection(string sectionId, string text);
        void FireStartElement(string nameSpace, string element, string QName, bool isEmpty);
        void FireStartPrefixMapping(string prefix, string URI);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    /// <summary>
    /// Shares the connection-status, PITrail, transfer, error, LaunchBrowser and log callbacks with
    /// IMailEvents, but its FireTransfer passes bytes; it adds FireExpand.
    /// </summary>
    public interface IFtpEvents : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireExpand(string address);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Reports completion per requestId and one call per cache entry, with recordType, timeToLive
    /// and dataLength as ints.
    /// </summary>
    public interface IDnsEvents {
        void FireError(int errorCode, string description);
        void FireRequestComplete(int requestId, int statusCode, string description);
        void FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo);
    }

    /// <summary>
    /// The smallest transfer set: errors plus the start, progress and end callbacks, with no base
    /// interface.
    /// </summary>
    public interface IFileTransferEvents {
        void FireError(int errorCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
    }

    /// <summary>
    /// Adds bucket, object, prefix, part and metadata listing callbacks to the two listener
    /// interfaces it extends.
    /// </summary>
    public interface IS3Events : ITransferProgressListener, ISslEventListener {
        void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName);
        void FireMetadataList(string name, string value);
        /// <summary>
        /// uploadId, versionId, latestVersion and deleted describe the state of the listed object.
        /// </summary>
        void FireObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted);
        void FirePrefixList(string bucketName, string prefix);
        void FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName);
    }

    /// <summary>
    /// SSL callbacks keyed by connectionId; IWebSocketEvents is the one interface here that extends
    /// it.
    /// </summary>
    public interface ISslEvents {
        void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string connectionId, string message);
        /// <summary>
        /// certStoreType, certStore, certPassword and certSubject are arrays the handler can fill
        /// with certificate details for the connection.
        /// </summary>
        void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
    }
}
