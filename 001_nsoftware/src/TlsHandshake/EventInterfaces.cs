/*
 * Declares callback contracts: each interface lists the notifications one kind of component can
 * send to a handler object, and none holds state. A handler receives the calls. Where a void
 * method takes an array parameter, the handler can pass a decision or value back by writing into
 * that array, because the caller holds the same array reference. Many interfaces repeat identical
 * signatures, such as FireError(int, string) and FireConnected(int, string). C# therefore lets one
 * class that implements several of them cover each repeated member with a single public method.
 * Interfaces deriving from ISslEvents add its two TLS callbacks to their own.
 */
namespace TlsHandshake
{
    /// <summary>
    /// Each report pairs a numeric code with text. ReportBuffer passes two named byte arrays but
    /// only one offset and length pair, and the signature does not tie that pair to either array.
    /// </summary>
    public interface IConnectionEvents
    {
        void ReportStatus(int code, string message);
        void ReportHandshake(int code, string protocol, string cipherSuite, bool resumed, string keyExchange, string signature, string details);
        void ReportProgress(int current, int total);
        void ReportBuffer(byte[] data, string dataName, byte[] extra, string extraName, int offset, int length);
    }

    /// <summary>
    /// These are the base TLS callbacks inherited by most client-side interfaces below.
    /// FireSSLServerAuthentication returns void, so its answer travels through the accept array:
    /// the handler writes an element, and the caller reads it after the call returns.
    /// </summary>
    public interface ISslEvents
    {
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }

    /// <summary>
    /// This is the server-side counterpart, and every member carries a connectionId naming the
    /// connection concerned. Its FireSSLStatus takes two strings, so a class implementing both this
    /// and ISslEvents has two overloads rather than one shared member. In FireSSLConnectionRequest,
    /// the int[] and string[] parameters are slots the handler can fill for the caller.
    /// </summary>
    public interface ISslServerEvents
    {
        void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string connectionId, string message);
        void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
    }

    /// <summary>
    /// Synchronous notifications are mixed with Task-returning ones. An awaiting caller of
    /// SendCommandAsync, NotifyReplyAsync or SendChunkAsync would throw NullReferenceException if
    /// an implementation returned null, so return a completed Task when there is nothing to await.
    /// </summary>
    public interface IStreamEvents : ISslEvents
    {
        System.Threading.Tasks.Task SendCommandAsync(int code, string command);
        void NotifyReply(string reply, int code, string text);
        /// <summary>
        /// Unlike NotifyReply, this form carries no reply string, only code and text.
        /// </summary>
        System.Threading.Tasks.Task NotifyReplyAsync(int code, string text);
        void NotifyStatus(int code, string text);
        void NotifyDetails(int code, string text, string details);
        /// <summary>
        /// Offsets, lengths and totals are long, so values past int.MaxValue (2,147,483,647) fit.
        /// In SendChunkAsync, the long position is separate from the int offset and count that
        /// index into buffer.
        /// </summary>
        void NotifyOffset(long offset);
        void NotifyLength(long length);
        System.Threading.Tasks.Task SendChunkAsync(long position, byte[] buffer, int offset, int count);
        void NotifyCompletion(long total);
    }

    /// <summary>
    /// FireDataIn delivers text as bytes with a dataFormat code and EOM and EOL flags per call.
    /// FireRedirect, like the SSL callback, takes its answer through the accept array.
    /// </summary>
    public interface IHttpClientEvents : ISslEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL);
        void FirePing(byte[] payload, bool response);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        /// <summary>
        /// The @ makes field a verbatim identifier; callers using named arguments still write
        /// field.
        /// </summary>
        void FireHeader(string @field, string value);
        void FireReadyToSend();
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Adds FireDirList and FireResourceProperties to the twelve members shared with
    /// IWebRequestEvents. In FireDirList, contentLength and lastModified arrive as strings, so any
    /// numeric or date handling is the handler's own parsing.
    /// </summary>
    public interface IWebDavEvents : ISslEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireDirList(string resourceURI, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified);
        void FireResourceProperties(string resourceURI, string resourceProperties);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// This interface also derives from IProgressTransferEvents, so implementers must satisfy that
    /// interface's members as well. FireObjectList passes size as long plus the latestVersion and
    /// deleted flags, while lastModified stays a string.
    /// </summary>
    public interface IS3StorageEvents : IProgressTransferEvents, ISslEvents
    {
        void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName);
        void FireMetadataList(string name, string value);
        void FireObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted);
        void FirePrefixList(string bucketName, string prefix);
    }

    /// <summary>
    /// FireReturnURL and FireLaunchBrowser take string arrays the handler can write into, handing
    /// header, body, URL or command values back to the caller once the call returns.
    /// </summary>
    public interface IBrowserAuthEvents : ISslEvents
    {
        void FireReturnURL(string URLPath, string queryString, string[] responseHeaders, string[] responseBody);
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    /// <summary>
    /// The only channel back to the caller is FireEvalEntity's value array, through which a handler
    /// can supply a value for the named entity. StartElement and EndElement both carry an isEmpty
    /// flag, and prefix mappings come as a start and end pair.
    /// </summary>
    public interface IXmlParserEvents
    {
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireError(int errorCode, string description);
        void FireEvalEntity(string entity, string[] value);
        void FireIgnorableWhitespace(string text);
        void FireMeta(string text);
        void FirePI(string text);
        void FireSpecialSection(string sectionId, string text);
        void FireStartElement(string nameSpace, string element, string QName, bool isEmpty);
        void FireStartPrefixMapping(string prefix, string URI);
        void FireXML(string text);
    }

    /// <summary>
    /// FireIPPacket flattens header fields into ints alongside a byte[] payload and a long
    /// timestamp. The signature fixes no unit for timestamp.
    /// </summary>
    public interface IIpPacketEvents
    {
        void FireIPAddress(string ipAddress);
        void FireError(int errorCode, string description);
        void FireIPPacket(string sourceAddress, int sourcePort, string destAddress, int destPort, int ipVersion, int TOS, int ID, int flags, int offset, int TTL, int checksum, int ipProtocol, byte[] payload, long timestamp);
    }

    /// <summary>
    /// This interface does not derive from ISslEvents. Its SSL callbacks add remoteAddress and
    /// remotePort, so in a class implementing both they are overloads, not implementations of the
    /// ISslEvents members.
    /// </summary>
    public interface IDnsQueryEvents
    {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative);
        void FireLog(int logLevel, string message, string logType);
        void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string remoteAddress, int remotePort, string message);
    }

    /// <summary>
    /// Being internal, it can be named and implemented only inside this assembly or a friend
    /// assembly. Its FireResponse parameter list differs from IDnsQueryEvents.FireResponse, so one
    /// class can implement both as overloads.
    /// </summary>
    internal interface IDnsResponseEvents2
    {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime);
    }

    /// <summary>
    /// FireDirList passes dirEntry alongside fileName, isDir, fileSize (long) and fileTime
    /// (string). FirePITrail(int, string) has the same signature here as in ISftpTransferEvents,
    /// IImapEvents and ITraceEvents2, so one method can serve all four.
    /// </summary>
    public interface IFileTransferEvents : ISslEvents
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// Its twelve members have the same signatures as those of IWebRequestEvents and
    /// IEmailSendEvents, so a class implementing all three writes each method once.
    /// </summary>
    public interface IMailEvents2 : ISslEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string @field, string value);
        void FireLog(int logLevel, string message, string logType);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    public interface IWebRequestEvents : ISslEvents
    {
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
    }

    /// <summary>
    /// Has the same six members as IConsoleEvents. Stdout and stderr arrive as byte[] with an EOL
    /// flag, so decoding bytes to text is left to the handler.
    /// </summary>
    public interface IProcessOutputEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireStderr(byte[] text, bool EOL);
        void FireStdout(byte[] text, bool EOL);
    }

    /// <summary>
    /// Has IBaseEvents' four members plus FireProgress, yet does not derive from IBaseEvents.
    /// </summary>
    public interface IProgressEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireProgress(int percentDone);
    }

    /// <summary>
    /// Its members are a subset of IFileTransferEvents with identical signatures; only FireDirList
    /// is absent.
    /// </summary>
    public interface ISftpTransferEvents : ISslEvents
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
    }

    public interface IEmailSendEvents : ISslEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string @field, string value);
        void FireLog(int logLevel, string message, string logType);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStartTransfer(int direction);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    /// <summary>
    /// Neither method takes arguments, so each answer can rest only on the implementer's own state.
    /// </summary>
    public interface ICustomSerializable
    {
        string[] GetDescriptiveProps();
        bool GetShouldSerialize();
    }

    /// <summary>
    /// Unlike the similar HTTP-style interfaces, it has no FireConnectionStatus or FireRedirect, so
    /// no redirect decision is asked through this interface. FireEntity, FireEntry and FireProperty
    /// are its own additions.
    /// </summary>
    public interface IFeedEvents : ISslEvents
    {
        void FireEntity(string name);
        void FireEntry(string id, string title, string summary, string ETag);
        void FireProperty(string name, string typeName, bool nullable);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string @field, string value);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStartTransfer(int direction);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    /// <summary>
    /// Deriving from ISslServerEvents, implementers also receive connection-keyed TLS callbacks.
    /// FireConnectionRequest carries address and port but no connectionId, and the handler answers
    /// through accept. FireError here includes connectionId, unlike the single-connection
    /// interfaces.
    /// </summary>
    public interface IServerEvents : ISslServerEvents
    {
        void FireConnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireDataIn(string connectionId, byte[] text, bool EOL);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(string connectionId, int errorCode, string description);
        void FireReadyToSend(string connectionId);
    }

    public interface IOpmlEvents : ISslEvents
    {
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
    /// FireTransfer here takes string text instead of byte[], so it is a different overload from
    /// FireTransfer elsewhere, and a class implementing both needs two methods. FireIdleInfo hands
    /// its decision back through the cancel array.
    /// </summary>
    public interface IImapEvents : ISslEvents
    {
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
        void FireIdleInfo(string message, bool[] cancel);
    }

    /// <summary>
    /// FireMessageIn reports messagelength as int, so lengths above int.MaxValue cannot be
    /// expressed here.
    /// </summary>
    public interface ITcpMessageEvents : ISslEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireRedirect(string location, bool[] accept);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireMessageIn(bool compressed, int messagelength);
    }

    /// <summary>
    /// Internal. FireDataIn passes the message type, subtype and checksum as ints with the raw
    /// messageData bytes and the source address.
    /// </summary>
    internal interface IDatagramEvents
    {
        void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }

    public interface IConsoleEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireStderr(byte[] text, bool EOL);
        void FireStdout(byte[] text, bool EOL);
    }

    /// <summary>
    /// FireError lacks a connectionId while the other per-connection members carry one.
    /// FireConnectionRequest passes host, port, filename, mode and operation, and the handler
    /// answers through accept.
    /// </summary>
    public interface IServerSessionEvents
    {
        void FireConnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string remoteHost, int remotePort, string filename, string mode, int operation, bool[] accept);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireStartTransfer(string connectionId, int direction);
        void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(string connectionId, int direction);
        void FireLog(string connectionId, int logLevel, string message, string logType);
    }

    /// <summary>
    /// Internal. FireConnectedEntry types handle as object, so a handler must cast it to whatever
    /// it expects.
    /// </summary>
    internal interface IModemEvents
    {
        void FireConnectedEntry(object handle, string entry, string deviceName, string deviceType, string statusDescription);
        void FireDevice(string deviceName, string deviceType);
        void FireError(int errorCode, string description);
        void FirePhonebookEntry(string entry);
        void FireStatus(int operation, int statusCode, string operationDescription, string statusDescription);
    }

    /// <summary>
    /// These four members recur across many interfaces above, but none derives from IBaseEvents. An
    /// implementer of, for example, IProcessOutputEvents cannot be passed as IBaseEvents unless its
    /// class also declares this interface.
    /// </summary>
    public interface IBaseEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// Nothing in the int type keeps percentDone within 0 through 100.
    /// </summary>
    public interface IProgressReporter
    {
        void FireError(int errorCode, string description);
        void FireProgress(int percentDone);
    }

    /// <summary>
    /// FirePITrail here takes a byte[] PDU and header fields, making it a different overload from
    /// FirePITrail(int, string) elsewhere. FireMessageIn's responseErrorCode array is the slot a
    /// handler can write a code into.
    /// </summary>
    public interface ISmsEvents : ISslEvents
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireReadyToSend();
        void FireError(int errorCode, string description);
        void FireMessageIn(string sourceAddress, string scheduleDeliveryTime, string validityPeriod, string message, int messagePart, int messagePartCount, int messagePartReference, string destinationAddress, int[] responseErrorCode);
        void FireMessageStatus(string messageId, int messageState, int messageError, string finalDate);
        void FirePITrail(int direction, byte[] PDU, int commandLength, int commandId, string commandDescription, string commandStatus, int sequenceNumber);
    }

    /// <summary>
    /// Adds FireUploadProgress, with its own percentDone, to the twelve members shared with
    /// IWebRequestEvents.
    /// </summary>
    public interface IUploadEvents : ISslEvents
    {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireUploadProgress(int percentDone);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Its members are a subset of ISftpTransferEvents with identical signatures.
    /// </summary>
    public interface ITraceEvents2 : ISslEvents
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
    }
}
