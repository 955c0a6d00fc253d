/*
 * Declares the callback contracts through which the library's components and handlers report
 * events and results to their owners. Most of them are sinks made only of Fire methods: nine
 * extend Mgo, and IWSServerEvents extends Mgy. Array parameters such as accept, cancel, ignore,
 * value or state are reference types, so an implementer can write into them for the caller to read
 * after the call returns. Many interfaces repeat the same FireError(int, string) signature, so one
 * public method on a class satisfies all of them at once.
 */
using System.Collections.Generic;

namespace ipw240P {
    /// <summary>
    /// Contract for an object driven through a boolean state flag, explicit Start and Stop calls,
    /// chunks of bytes handed to Process and a final Complete call; the interface itself imposes no
    /// ordering between these calls.
    /// </summary>
    internal interface IConnectionHandler {
        bool GetState();
        void SetState(bool value);
        void Start();
        void Stop();
        void Process(byte[] data);
        void Complete();
    }

    /// <summary>
    /// Receives one certificate and its issuer, both as MQT, together with the subject, the
    /// algorithm name, a list of names, the encoded bytes and the chain as a list of byte arrays.
    /// </summary>
    internal interface ICertificateHandler {
        void Handle(MQT certificate, MQT issuer, string subject, string algorithm, List<string> names, byte[] encoded, List<byte[]> chain);
    }

    /// <summary>
    /// Carries the same twelve callbacks as IHTTPEvents plus FireUploadProgress; the two interfaces
    /// are unrelated by inheritance, so a class serving both must still declare each member.
    /// </summary>
    internal interface IWebUploadEvents : Mgo {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireUploadProgress(int percentDone);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Every callback except FireConnectionRequest carries a connectionId that names the connection
    /// it concerns. FireConnectionRequest gets an address and port instead, and the handler can
    /// write into its accept slot.
    /// </summary>
    internal interface IWSServerEvents : Mgy {
        void FireWebSocketOpenRequest(string connectionId, string resource, string origin, string subProtocols, string[] subProtocol, string requestMethod, string requestHeaders, int[] statusCode, string[] responseHeaders);
        void FireConnected(string connectionId);
        void FireDataIn(string connectionId, int dataFormat, byte[] text, bool endOfMessage, bool endOfLine);
        void FirePing(string connectionId, byte[] payload, bool isPong);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireError(string connectionId, int errorCode, string description);
        void FireReadyToSend(string connectionId);
        void FireLog(string connectionId, int logLevel, string message, string logType);
    }

    /// <summary>
    /// Handler form of IXMLEvents: the same twelve callbacks with an On prefix, except that errors
    /// still go through FireError, and without a FireXML member.
    /// </summary>
    internal interface IXmlParserHandler {
        void OnCharacters(string text);
        void OnComment(string text);
        void OnEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void OnEndPrefixMapping(string prefix);
        void FireError(int errorCode, string description);
        void OnEvalEntity(string entity, string[] value);
        void OnIgnorableWhitespace(string text);
        void OnMeta(string text);
        void OnPI(string text);
        void OnSpecialSection(string sectionId, string text);
        void OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void OnStartPrefixMapping(string prefix, string uri);
    }

    /// <summary>
    /// Transfers here name both ends with from and to strings. FireStartTransfer exposes localFile
    /// and accept as writable arrays, and FireTransfer exposes cancel the same way.
    /// </summary>
    internal interface IXMPPEvents : Mgo {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireReadyToSend();
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string pi);
        void FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHtml, string other);
        void FirePresence(string user, string domain, string resource, int availability, string status);
        void FireSubscriptionRequest(string from, string domain, bool[] accept);
        void FireIQ(string iq, string id, string from, string iqType, bool[] ignore);
        void FireSync();
        void FireBuddyUpdate(int buddyIndex);
        void FireStartTransfer(int direction, string from, string to, string fileId, string fileName, string[] localFile, string description, long fileSize, bool[] accept);
        void FireTransfer(int direction, string from, string to, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
        void FireEndTransfer(int direction, string from, string to, bool completed);
    }

    /// <summary>
    /// Client-side counterpart of IWSServerEvents with no connection id, plus the header, redirect
    /// and cookie callbacks that IHTTPEvents also has.
    /// </summary>
    internal interface IWSClientEvents : Mgo {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDataIn(int dataFormat, byte[] text, bool endOfMessage, bool endOfLine);
        void FirePing(byte[] payload, bool isPong);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireReadyToSend();
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Event form of IXmlParserHandler's callbacks with FireXML added; a class can forward each On
    /// call to the matching Fire call one for one, and FireError has the same name and signature in
    /// both.
    /// </summary>
    internal interface IXMLEvents {
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireError(int errorCode, string description);
        void FireEvalEntity(string entity, string[] value);
        void FireIgnorableWhitespace(string text);
        void FireMeta(string text);
        void FirePI(string text);
        void FireSpecialSection(string sectionId, string text);
        void FireStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void FireStartPrefixMapping(string prefix, string uri);
        void FireXML(string text);
    }

    /// <summary>
    /// Smallest error sink here; any class implementing one of the larger interfaces already has
    /// the one member this contract needs.
    /// </summary>
    internal interface IErrorEvents {
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// A single integer getter; the contract holds no other state.
    /// </summary>
    internal interface IValueSource {
        int GetValue();
    }

    /// <summary>
    /// The input and output endpoints share MeF and ISessionOwner. They differ in their extra base
    /// (MeQ or MeH) and in their getter: GetInput returns MVV and GetOutput returns dIy.
    /// </summary>
    internal interface IInputEndpoint : MeQ, MeF, ISessionOwner {
        MVV GetInput();
    }

    /// <summary>
    /// Factored out so that both endpoint kinds expose GetSession the same way; code holding either
    /// kind can reach its MVu without knowing which kind it has.
    /// </summary>
    internal interface ISessionOwner {
        MVu GetSession();
    }

    internal interface IOutputEndpoint : MeH, MeF, ISessionOwner {
        dIy GetOutput();
    }

    /// <summary>
    /// Baseline set of twelve HTTP-style callbacks. IWebUploadEvents, ICalDAVEvents and
    /// IOAuthEvents repeat every one of them by hand instead of inheriting this interface.
    /// </summary>
    internal interface IHTTPEvents : Mgo {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireLog(int logLevel, string message, string logType);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    /// <summary>
    /// Matches IMailTransferEvents with FireDirList added; each directory entry arrives as dirEntry
    /// together with fileName, isDir, fileSize and fileTime.
    /// </summary>
    internal interface IFileTransferEvents : Mgo {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    internal interface IMailTransferEvents : Mgo {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
    }

    /// <summary>
    /// Has no Mgo base. FireResponse reports a result for a requestId with its source, status,
    /// time, code, type, message and a success flag.
    /// </summary>
    internal interface IResponseEvents {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string source, string status, int time, int code, int type, string message, bool success);
    }

    /// <summary>
    /// Adds FireEventDetails and FireFreeBusy in front of the twelve IHTTPEvents callbacks.
    /// </summary>
    internal interface ICalDAVEvents : Mgo {
        void FireEventDetails(string resourceUri, string status, string etag, string calendarData, string other);
        void FireFreeBusy(string busyType, string busyRange);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Adds FireReturnURL and FireLaunchBrowser to the twelve IHTTPEvents callbacks; their url,
    /// command, state and responseHeaders arrays are writable by the handler.
    /// </summary>
    internal interface IOAuthEvents : Mgo {
        void FireReturnURL(string urlPath, string queryString, string[] state, string[] responseHeaders);
        void FireLaunchBrowser(string[] url, string[] command);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string httpVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    /// <summary>
    /// Standalone sink with no Mgo base. Chain entries carry trustStatus and trustInfo, list
    /// entries carry hasPrivateKey, and key and store enumeration each get their own callback.
    /// </summary>
    internal interface ICertMgrEvents {
        void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
        void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
        void FireKeyList(string keyContainer, int keyType, string algorithmId, int keyLength);
        void FireError(int errorCode, string description);
        void FireStoreList(string certStore);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// Unlike every other FireTransfer in this file, the IMAP one passes text as a string rather
    /// than a byte array. FireIdleInfo offers a cancel slot.
    /// </summary>
    internal interface IIMAPEvents : Mgo {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireHeader(string field, string value);
        void FireMailboxACL(string mailbox, string user, string rights);
        void FireMailboxList(string mailbox, string separator, string flags);
        void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
        void FireMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireIdleInfo(string message, bool[] cancel);
    }

    /// <summary>
    /// Element callbacks carry only the element name, without the namespace and empty-element
    /// arguments of the XML contracts. Document start and end get callbacks that take no arguments.
    /// </summary>
    internal interface IJSONEvents {
        void FireError(int errorCode, string description);
        void FireCharacters(string text);
        void FireEndElement(string element);
        void FireIgnorableWhitespace(string text);
        void FireStartElement(string element);
        void FireJSON(string text);
        void FireStartDocument();
        void FireEndDocument();
    }
}
