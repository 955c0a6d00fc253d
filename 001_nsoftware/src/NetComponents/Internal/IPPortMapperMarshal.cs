/*
 * Declares the internal contracts that the networking components are built around, and holds no
 * executable code. Most of the interfaces are callback sets whose methods take event details
 * (status codes, descriptions, progress counts, payload bytes). The rest abstract transports,
 * connections, session cores and inbound/outbound records. Client callback sets mostly derive from
 * ISslClientEvents or IAsyncSslClientEvents, which add certificate and TLS status callbacks. The
 * server sets ITcpServerEvents, IAsyncServerCallbacks and IAsyncWebSocketServerEvents derive from
 * the server TLS bases, whose methods carry a connection id. Many synchronous contracts have Async
 * twins with the same member names. Several methods take arrays such as bool[] accept, whose
 * elements the callee can overwrite for the caller to read after the call.
 */
using System;
using System.Collections;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace NetComponents.Internal {
  /// <summary>
  /// Callback set for a messaging client. It combines connection lifecycle, HTTP-style status and
  /// redirect, transfer progress, logging, and a message-received callback. An implementer must
  /// also supply the two TLS callbacks inherited from ISslClientEvents.
  /// </summary>
  internal interface IMessagingClientEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    /// <summary>
    /// direction is a plain int here and in every sibling interface, so the type system does not
    /// limit its range. StartTransfer, Transfer and EndTransfer for one transfer should use the
    /// same value so a listener can pair them.
    /// </summary>
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireLog(int logLevel, string message, string logType);
    /// <summary>
    /// Arrays are reference types, so writes the callee makes to accept's elements are visible to
    /// the caller after the method returns. A one-element array can therefore act as a writable
    /// bool in a signature that has no ref or out parameters.
    /// </summary>
    void FireRedirect(string location, bool[] accept);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireStartTransfer(int direction);
    /// <summary>
    /// bytesTransferred is a long, so counts beyond int.MaxValue (about 2.1 GB) fit. percentDone
    /// stays an int, and text carries the bytes tied to this progress step.
    /// </summary>
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    /// <summary>
    /// Unlike IMessagingEvents.FireMessageIn, this overload receives only a fault flag and a
    /// numeric code, not the message fields.
    /// </summary>
    void FireMessageIn(bool isFault, int code);
  }

  /// <summary>
  /// Callback set for a MIME-style processor: percentage progress, errors, and header fields
  /// reported per part. It has no TLS base. FireHeader passes the value as raw bytes, so the
  /// signature implies no character decoding, and partIndex says which part the field belongs to.
  /// </summary>
  internal interface IMimeEvents {
    void FireProgress(int percentDone);
    void FireError(int errorCode, string description);
    void FireHeader(int partIndex, string field, byte[] value);
  }

  /// <summary>
  /// Callback set for a directory client. It adds result, search, paging, extended-response and
  /// listing callbacks to the connection lifecycle and the inherited TLS callbacks.
  /// </summary>
  internal interface IDirectoryEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    /// <summary>
    /// messageId is passed to the result, search-complete, page, entry, reference and
    /// extended-response callbacks. A listener uses it to match callbacks to the request that
    /// caused them when several requests are outstanding.
    /// </summary>
    void FireResult(int messageId, string dn, int resultCode, string description);
    void FireSearchComplete(int messageId, string dn, int resultCode, string description);
    /// <summary>
    /// Unlike the two-argument FirePITrail in IMailRelayEvents, ISmtpEvents and IMailboxEvents,
    /// this one takes both a description and a message string.
    /// </summary>
    void FirePITrail(int direction, string description, string message);
    /// <summary>
    /// cancelSearch works like accept: the callee can set an element so the caller sees it once the
    /// page callback returns.
    /// </summary>
    void FireSearchPage(int messageId, string dn, int resultCode, string description, bool[] cancelSearch);
    void FireSearchResult(int messageId, string dn);
    void FireSearchResultReference(int messageId, string ldapUrl);
    /// <summary>
    /// responseValue is raw bytes and responseName a string, so an implementer receives an extended
    /// response undecoded.
    /// </summary>
    void FireExtendedResponse(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue);
    void FireGroupList(string name, string description, string dn);
    /// <summary>
    /// The listing callbacks (groups, users, computers) report entries as strings. The exception is
    /// logonCount, which is an int.
    /// </summary>
    void FireUserList(string name, string description, string dn, string memberOf, string userAccountControl);
    void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn);
  }

  /// <summary>
  /// Minimal write sink that takes a slice of buffer given by offset and count. Callers can pass
  /// part of a larger, reused buffer without first copying it into a right-sized array.
  /// </summary>
  internal interface IBlockWriter {
    void Write(byte[] buffer, int offset, int count);
  }

  /// <summary>
  /// Status sink split into three severities. ReportLog carries a logType string alongside level.
  /// Compare IAsyncStatusSink, which has ReportStatus and ReportInfo instead of ReportLog.
  /// </summary>
  internal interface IStatusSink {
    void ReportError(int code, string message);
    void ReportWarning(int code, string message);
    void ReportLog(int level, string message, string logType);
  }

  /// <summary>
  /// Callback set for a mail relay client. It declares no Connected or Disconnected callbacks, so
  /// connection changes reach a listener only through FireConnectionStatus.
  /// </summary>
  internal interface IMailRelayEvents : ISslClientEvents {
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireError(int errorCode, string description);
    void FirePITrail(int direction, string message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
  }

  /// <summary>
  /// Single-method error sink. IErrorSink and IAsyncErrorEvents declare the same FireError
  /// signature, but they are distinct types. An object is usable as one of them only if its class
  /// lists that interface.
  /// </summary>
  internal interface IErrorEvents {
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Callback set for a contacts client: HTTP-style callbacks plus FireContactDetails, which
  /// delivers each contact as a vCard string along with its resource URI, response status and eTag.
  /// </summary>
  internal interface IContactsEvents : ISslClientEvents {
    void FireContactDetails(string resourceUri, string responseStatus, string eTag, string vCard);
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    /// <summary>
    /// Cookie attributes arrive already split: expires, domain and path as strings and secure as a
    /// bool, so a listener need not parse a Set-Cookie header.
    /// </summary>
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireLog(int logLevel, string message, string logType);
  }

  /// <summary>
  /// Growable byte store. Append adds a slice of buffer, ToArray returns the content as an array,
  /// and Length is a method returning long rather than a property.
  /// </summary>
  internal interface IByteBuffer {
    void Append(byte[] buffer, int offset, int count);
    byte[] ToArray();
    long Length();
  }

  /// <summary>
  /// Two-method callback set, errors and percentage progress, with no connection or TLS callbacks.
  /// </summary>
  internal interface IProgressEvents {
    void FireError(int errorCode, string description);
    void FireProgress(int percentDone);
  }

  /// <summary>
  /// Callbacks for a sectioned text parser. BeginSection and EndSection take the section name, so a
  /// listener can match them up. Text and Note deliver content, FireError reports problems, and
  /// Finish has no arguments.
  /// </summary>
  internal interface ITextParserCallbacks {
    void BeginSection(string name);
    void EndSection(string name);
    void FireError(int errorCode, string description);
    void Text(string text);
    void Note(string text);
    /// <summary>
    /// Parameterless overload of Text. A call with no argument binds here, while Text(null) binds
    /// to the string overload because a null literal converts to string.
    /// </summary>
    void Text();
    void Finish();
  }

  /// <summary>
  /// Server-side callback set in which every connection-scoped method takes a connectionId string.
  /// It also inherits the connection-id-based TLS callbacks from ISslServerEvents.
  /// </summary>
  internal interface ITcpServerEvents : ISslServerEvents {
    void FireConnected(string connectionId, int statusCode, string description);
    /// <summary>
    /// Unlike the other members, this request callback receives the remote address and port rather
    /// than a connectionId. Writing to accept's elements lets the callee pass a decision back.
    /// </summary>
    void FireConnectionRequest(string address, int port, bool[] accept);
    /// <summary>
    /// eol is a separate flag from the text bytes, so a listener learns whether this chunk ended a
    /// line without scanning the bytes itself.
    /// </summary>
    void FireDataIn(string connectionId, byte[] text, bool eol);
    void FireDisconnected(string connectionId, int statusCode, string description);
    /// <summary>
    /// Takes a connectionId, unlike the client-side FireError methods, so an error can be tied to
    /// one connection.
    /// </summary>
    void FireError(string connectionId, int errorCode, string description);
    void FireReadyToSend(string connectionId);
  }

  /// <summary>
  /// Callbacks for a DNS cache: errors, completion of a numbered request, and one call per cache
  /// entry.
  /// </summary>
  internal interface IDnsCacheEvents {
    void FireError(int errorCode, string description);
    /// <summary>
    /// requestId lets a listener match a completion to the request it started. errorCode and
    /// errorDescription report that request's outcome separately from FireError.
    /// </summary>
    void FireRequestComplete(int requestId, int errorCode, string errorDescription);
    /// <summary>
    /// recordType, recordClass and timeToLive are ints. The entry's source, data and state are
    /// strings.
    /// </summary>
    void FireDNSCacheEntry(string domain, int recordType, int recordClass, int timeToLive, string source, string data, string state);
  }

  /// <summary>
  /// DNS query callbacks. The interface does not derive from ISslClientEvents but declares its own
  /// TLS callbacks with remoteAddress and remotePort. Their parameter lists differ from the base
  /// ones, so a class implementing both interfaces gets separate overloads rather than a clash.
  /// </summary>
  internal interface IDnsQueryEvents {
    void FireError(int errorCode, string description);
    /// <summary>
    /// authoritative is a flag on each response. requestId matches the response to its query.
    /// </summary>
    void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative);
    void FireLog(int logLevel, string message, string logType);
    void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string remoteAddress, int remotePort, string message);
  }

  /// <summary>
  /// Datagram callbacks. IMulticastEvents declares the same three members, but the two are separate
  /// types, so a class that serves both must declare both.
  /// </summary>
  internal interface IUdpEvents {
    void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
    void FireError(int errorCode, string description);
    void FireReadyToSend();
  }

  /// <summary>
  /// Callback set for a stream client: connection lifecycle, incoming data with an end-of-line
  /// flag, a ready-to-send signal and errors, plus the inherited TLS callbacks.
  /// </summary>
  internal interface ITcpClientEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDataIn(byte[] text, bool eol);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireReadyToSend();
  }

  /// <summary>
  /// Callbacks for an OData client. FireEntity, FireEntry and FireProperty report parsed content,
  /// next to the usual HTTP-style and transfer callbacks. There is no FireConnectionStatus or
  /// FireRedirect here.
  /// </summary>
  internal interface IODataEvents : ISslClientEvents {
    void FireEntity(string name);
    void FireEntry(string id, string title, string summary, string eTag);
    /// <summary>
    /// isNull is reported apart from typeName, so a listener can tell a null property from one that
    /// has a type but no value.
    /// </summary>
    void FireProperty(string name, string typeName, bool isNull);
    void FireConnected(int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireHeader(string field, string value);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStartTransfer(int direction);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }

  /// <summary>
  /// Exposes the undecoded bytes behind a record. Several record interfaces below inherit it, so
  /// each such record can return both typed fields and raw bytes.
  /// </summary>
  internal interface IRawSource {
    byte[] GetRaw();
  }

  /// <summary>
  /// Gives access to an endpoint's host, port and scope through IEndpointFields. IEndpointInbound
  /// and IEndpointOutbound inherit it.
  /// </summary>
  internal interface IHasEndpoint {
    IEndpointFields GetEndpoint();
  }

  /// <summary>
  /// Richest inbound record: id, time, source, target, flags and payload, each as FieldValue, plus
  /// name, kind and raw bytes. IInboundRecord, IRawSource and IHasName are already reached through
  /// INamedInbound, so listing them again adds no members.
  /// </summary>
  internal interface IDetailedInbound : INamedInbound, IInboundRecord, IRawSource, IHasName {
    FieldValue GetId();
    FieldValue GetTime();
    FieldValue GetSource();
    FieldValue GetTarget();
    FieldValue GetFlags();
    FieldValue GetPayload();
  }

  /// <summary>
  /// Host, port and scope are all returned as FieldValue rather than as string or int. A caller
  /// converts them through whatever FieldValue offers.
  /// </summary>
  internal interface IEndpointFields {
    FieldValue GetHost();
    FieldValue GetPort();
    FieldValue GetScope();
  }

  /// <summary>
  /// Inbound record tied to an endpoint. IEndpointOutbound is identical except that it derives from
  /// IOutboundRecord, so code can accept either direction through IHasEndpoint and IRawSource.
  /// </summary>
  internal interface IEndpointInbound : IHasEndpoint, IInboundRecord, IRawSource {
    FieldValue GetKind();
  }

  internal interface IEndpointOutbound : IHasEndpoint, IOutboundRecord, IRawSource {
    FieldValue GetKind();
  }

  /// <summary>
  /// Name accessor shared by IDetailedInbound, INamedInbound and INamedOutbound.
  /// </summary>
  internal interface IHasName {
    FieldValue GetName();
  }

  /// <summary>
  /// Outbound record with a name, kind and raw bytes. INamedInbound has the same members but
  /// derives from IInboundRecord.
  /// </summary>
  internal interface INamedOutbound : IOutboundRecord, IRawSource, IHasName {
    FieldValue GetKind();
  }

  internal interface INamedInbound : IInboundRecord, IRawSource, IHasName {
    FieldValue GetKind();
  }

  /// <summary>
  /// HTTP-style callback set extended with two outline callbacks. FireOPMLHeader receives
  /// field/value pairs, and FireOPMLOutline receives one outline entry per call.
  /// </summary>
  internal interface IOpmlEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireOPMLHeader(string field, string value);
    /// <summary>
    /// level is an int passed with each outline entry, so a listener can rebuild nesting from a
    /// flat sequence of calls. Attributes without a dedicated parameter arrive together in
    /// otherAttrs.
    /// </summary>
    void FireOPMLOutline(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttrs);
  }

  /// <summary>
  /// Callback set for a mail submission client. Like IMailRelayEvents it has no Connected or
  /// Disconnected callback, and it adds FireExpand, which receives a response string.
  /// </summary>
  internal interface ISmtpEvents : ISslClientEvents {
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireExpand(string response);
    void FirePITrail(int direction, string message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Storage client callbacks: five listing callbacks on top of IRestTransferEvents.
  /// ISslClientEvents is listed again, but IRestTransferEvents already derives from it, so that
  /// adds nothing.
  /// </summary>
  internal interface IStorageEvents : IRestTransferEvents, ISslClientEvents {
    void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName);
    void FireMetadataList(string name, string value);
    /// <summary>
    /// One call per listed object. size is a long, and latestVersion and deleted are flags, so
    /// versioned listings can mark the current version and deletion markers.
    /// </summary>
    void FireObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted);
    void FirePrefixList(string bucketName, string prefix);
    /// <summary>
    /// One call per part. partNumber and uploadId tie each part to its upload, and size is a long.
    /// </summary>
    void FirePartList(int partNumber, string bucketName, string objectName, long size, string eTag, string lastModified, string uploadId);
  }

  /// <summary>
  /// Callback set for a publish/subscribe client: connection lifecycle, a ready-to-send signal,
  /// incoming messages, per-message status and a packet trace.
  /// </summary>
  internal interface IMessagingEvents : ISslClientEvents {
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireConnected(int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireReadyToSend();
    void FireError(int errorCode, string description);
    /// <summary>
    /// qos, retain and duplicate are ints rather than bools or enums. result is an int array whose
    /// elements the callee can set, giving the caller a value back from the message callback.
    /// </summary>
    void FireMessageIn(string messageId, string sender, string topic, string data, int qos, int retain, int duplicate, string properties, int[] result);
    void FireMessageStatus(string messageId, int direction, int status, string description);
    /// <summary>
    /// Packet trace that hands over the raw packet bytes together with numeric type and id, a type
    /// name, a description and size.
    /// </summary>
    void FirePITrail(int direction, byte[] packet, int packetType, int packetId, string packetTypeName, string description, int size);
  }

  /// <summary>
  /// File-transfer server callbacks with no TLS base. Every member except FireError takes a
  /// connectionId, so errors reported here are not tied to a connection.
  /// </summary>
  internal interface ITransferServerEvents {
    void FireConnected(string connectionId, int statusCode, string description);
    /// <summary>
    /// Per-connection request: connectionId, port, remoteHost, fileName and mode describe it, and
    /// the accept array returns the decision.
    /// </summary>
    void FireConnectionRequest(string connectionId, int port, string remoteHost, string fileName, int mode, bool[] accept);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireStartTransfer(string connectionId, int direction);
    void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(string connectionId, int direction);
    void FireLog(string connectionId, int logLevel, string message, string logType);
  }

  /// <summary>
  /// Writer for outline data. Its two methods take exactly the parameters of
  /// IOpmlEvents.FireOPMLHeader and FireOPMLOutline, so an adapter can forward one to the other
  /// argument for argument.
  /// </summary>
  internal interface IOutlineSink {
    void WriteHeader(string field, string value);
    void WriteOutline(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttrs);
  }

  /// <summary>
  /// WebDAV-style callback set: HTTP callbacks plus FireDirList, one call per listed resource, and
  /// FireResourceProperties, which hands over the response XML as a string.
  /// </summary>
  internal interface IWebDavEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    /// <summary>
    /// contentLength is a long. lastModified and resourceType stay strings as received.
    /// </summary>
    void FireDirList(string resourceUri, string displayName, string contentType, long contentLength, string lastModified, string resourceType);
    void FireResourceProperties(string resourceUri, string responseXml);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Synchronous byte transport. Read fills a slice and returns an int count, Write sends a slice
  /// with flags and a timeout, and Feed, Configure, Flush, SetBlocking and Close manage it.
  /// IAsyncTransport mirrors it with Task-returning I/O.
  /// </summary>
  internal interface ITransport {
    int Read(byte[] buffer, int offset, int count);
    /// <summary>
    /// Write returns nothing, so any failure must surface as an exception rather than a return
    /// code. flags and timeout are plain ints, with no unit fixed by the type.
    /// </summary>
    void Write(byte[] buffer, int offset, int count, int flags, int timeout);
    /// <summary>
    /// Feed takes a whole array, unlike Read and Write, which take offset and count slices.
    /// </summary>
    void Feed(byte[] data);
    void Configure(TransportSettings settings);
    void Flush();
    void SetBlocking(bool blocking);
    void Close();
  }

  /// <summary>
  /// HTTP callback set in which FireTransfer reports only counts and percentage. That overload has
  /// no byte[] text argument, unlike IHttpEvents.
  /// </summary>
  internal interface IHttpStreamEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireStartTransfer(int direction);
    /// <summary>
    /// Only progress numbers, no payload: a listener cannot see the data through this callback.
    /// </summary>
    void FireTransfer(int direction, long bytesTransferred, int percentDone);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireLog(int logLevel, string message, string logType);
  }

  /// <summary>
  /// Synchronous session core. It derives from IDisposable, so implementers supply Dispose and
  /// instances can be used in a using statement. Its members open and shut down a session and get,
  /// create, encode, import, store and format named items.
  /// </summary>
  internal interface ISessionCore : System.IDisposable
  {
    /// <summary>
    /// Thirteen-parameter Open. The overload declared further down omits option4, so a call with
    /// twelve arguments binds to that one and a call with thirteen binds here.
    /// </summary>
    void Open(string host, int port, int timeout, int flags, NetAddress address, DataItem item, ItemFilter filter, string user, int mode, string option1, string option2, string option3, string option4);

    void Shutdown(ShutdownMode mode);

    void SetOption(string value);

    /// <summary>
    /// Named-item accessor, paired with the two CreateItem overloads that build an item from bytes
    /// or a string.
    /// </summary>
    DataItem GetItem(string name);

    DataItem CreateItem(string name, byte[] value);

    /// <summary>
    /// Because CreateItem has both byte[] and string overloads, a call passing a bare null literal
    /// as value is ambiguous and does not compile. The caller must cast null to one of the two
    /// types.
    /// </summary>
    DataItem CreateItem(string name, string value);

    byte[] GetBytes(string name);

    NetAddress[] GetAddresses(string name);

    /// <summary>
    /// GetHandle and SetHandle use nint, whose width follows the process (32 or 64 bits), so a
    /// handle value round-trips without truncation.
    /// </summary>
    nint GetHandle();

    int GetState();

    string GetString(string name);

    bool GetFlag(string name);

    string Lookup(string name);

    /// <summary>
    /// Returns an inbound record by name. GetOutboundRecord, by contrast, also takes a byte array.
    /// </summary>
    IInboundRecord GetInboundRecord(string name);

    string Encode(string name, byte[] data);

    IOutboundRecord GetOutboundRecord(string name, byte[] data);

    /// <summary>
    /// Import takes the data, a name, a format string and int flags, and returns nothing, so any
    /// failure surfaces as an exception.
    /// </summary>
    void Import(byte[] data, string name, string format, int flags);

    void Open(string host, int port, int timeout, int flags, NetAddress address, DataItem item, ItemFilter filter, string user, int mode, string option1, string option2, string option3);

    void Store(int index, byte[] data, string name);

    void Reset();

    void SetHandle(nint handle);

    /// <summary>
    /// Formats a slice of data given by offset and count, with flags and a format string, and
    /// returns a string.
    /// </summary>
    string Format(byte[] data, int offset, int count, int flags, string format);
    /// <summary>
    /// Returns a non-generic Hashtable, so keys and values come back typed as object and callers
    /// must cast them.
    /// </summary>
    System.Collections.Hashtable GetProperties();
  }

  /// <summary>
  /// Adds FireFragmentComplete to IStorageEvents. The other two listed bases are already inherited
  /// through IStorageEvents. The interrupt array lets the callee ask the caller to stop after a
  /// fragment.
  /// </summary>
  internal interface IFragmentedStorageEvents : IStorageEvents, IRestTransferEvents, ISslClientEvents {
    /// <summary>
    /// fragmentNumber and fragmentCount let a listener compute progress. For example, fragment 3 of
    /// 4 is 75 percent of the fragments done.
    /// </summary>
    void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt);
  }

  /// <summary>
  /// Bare transfer callbacks: error plus start, progress and end. IAsyncTransferEvents declares the
  /// same four members.
  /// </summary>
  internal interface ITransferEvents {
    void FireError(int errorCode, string description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
  }

  /// <summary>
  /// HTTP callback set merged with XML parsing callbacks. It has the element, prefix-mapping, text
  /// and entity callbacks of IXmlParserEvents but no FireXML.
  /// </summary>
  internal interface IXmlHttpEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    void FireCharacters(string text);
    void FireComment(string text);
    void FireEndElement(string namespaceUri, string element, string qName, bool isEmpty);
    void FireEndPrefixMapping(string prefix);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    /// <summary>
    /// value is a string array, so the callee can place a replacement for the entity in an element
    /// for the caller to read.
    /// </summary>
    void FireEvalEntity(string entity, string[] value);
    void FireIgnorableWhitespace(string text);
    void FireMeta(string text);
    void FirePI(string text);
    void FireSpecialSection(string section, string text);
    void FireStartElement(string namespaceUri, string element, string qName, bool isEmpty);
    void FireStartPrefixMapping(string prefix, string uri);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }

  /// <summary>
  /// Transfer callbacks for a REST-style client. FireProgress adds totalBytes next to
  /// bytesTransferred, and FireTransfer carries the payload bytes.
  /// </summary>
  internal interface IRestTransferEvents : ISslClientEvents {
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireHeader(string field, string value);
    void FireLog(int logLevel, string message, string logType);
    /// <summary>
    /// percentDone comes with both counts. For example, 25 of 200 bytes corresponds to 12 percent
    /// under integer division, or 12.5 exactly.
    /// </summary>
    void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }

  /// <summary>
  /// Mailbox client callbacks: message list entries, header fields, a protocol trace and transfer
  /// progress, with no separate connect or disconnect callbacks.
  /// </summary>
  internal interface IMailboxEvents : ISslClientEvents {
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireHeader(string field, string value);
    /// <summary>
    /// messageNumber and messageSize are ints here, whereas IAsyncMailboxCallbacks uses long for
    /// message numbers and sizes.
    /// </summary>
    void FireMessageList(int messageNumber, string messageUid, int messageSize);
    void FirePITrail(int direction, string message);
    void FireStartTransfer(int direction);
    /// <summary>
    /// Unlike the other FireTransfer overloads, this one has an eol flag, so line boundaries can be
    /// reported apart from the bytes.
    /// </summary>
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eol);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Connection lifecycle plus percentage progress. IAsyncConnectionProgressEvents has the same
  /// five members.
  /// </summary>
  internal interface IConnectionProgressEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireProgress(int percentDone);
  }

  /// <summary>
  /// Same members as IUdpEvents, but a separate type.
  /// </summary>
  internal interface IMulticastEvents {
    void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
    void FireError(int errorCode, string description);
    void FireReadyToSend();
  }

  /// <summary>
  /// Packet-oriented callbacks with no TLS base. They declare their own server and client
  /// certificate callbacks, each with remoteHost and remotePort, so one implementer can serve many
  /// peers.
  /// </summary>
  internal interface IPacketEvents {
    void FireError(int errorCode, string description);
    /// <summary>
    /// One call per packet. The packet fields come as separate arguments, data holds the payload
    /// bytes, isRequest tells requests from responses, and remoteHost and remotePort name the peer.
    /// </summary>
    void FirePacketIn(int code, string packetId, int messageType, string token, string uri, string method, string contentFormat, bool isRequest, byte[] data, string remoteHost, int remotePort);
    void FireConnected(string remoteHost, int remotePort, int statusCode, string description);
    void FireDisconnected(string remoteHost, int remotePort, int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireSSLServerAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLClientAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string remoteHost, int remotePort, string message);
  }

  /// <summary>
  /// TLS callbacks inherited by the client callback sets. FireSSLServerAuthentication hands over
  /// the encoded certificate, subject, issuer and status, and the accept array takes the caller's
  /// decision back.
  /// </summary>
  internal interface ISslClientEvents {
    void FireSSLStatus(string message);
    void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
  }

  /// <summary>
  /// Synchronous connection contract: Receive and Send work on buffer slices. The setters configure
  /// host, proxy, address, timeouts, socket options and state before or during use.
  /// </summary>
  internal interface IConnection {
    bool IsConnected();
    int Receive(byte[] buffer, int offset, int count);
    void Send(byte[] buffer, int offset, int count);
    /// <summary>
    /// SendChunk is Send with an extra int flags argument, whose meaning the interface leaves to
    /// implementers.
    /// </summary>
    void SendChunk(byte[] buffer, int offset, int count, int flags);
    /// <summary>
    /// Endpoints are returned as object, so callers must cast to the concrete endpoint type.
    /// </summary>
    object GetLocalEndpoint();
    object GetRemoteEndpoint();
    System.Collections.Hashtable GetSettings();
    /// <summary>
    /// Lets a connection run over any ITransport, so the transport layer can be swapped without
    /// changing the connection's callers.
    /// </summary>
    void SetTransport(ITransport transport);
    void SetHost(string host);
    void SetProxy(string proxy);
    void SetNoDelay(bool noDelay);
    void SetAddress(NetAddress address);
    void SetTag(object tag);
    void SetTimeout(int timeout);
    void SetMode(ConnectionMode mode);
    void SetKeepAlive(bool keepAlive);
    void SetUseIPv6(bool useIPv6);
    void SetLocalHost(string localHost);
    void SetState(object state);
    void Close();
    void SetLinger(bool linger);
  }

  /// <summary>
  /// Terminal protocol callbacks: negotiation commands and options arrive as int codes, and data
  /// and sub-options as raw bytes. IAsyncTelnetEvents declares the same members over the async TLS
  /// base.
  /// </summary>
  internal interface ITelnetEvents : ISslClientEvents {
    void FireCommand(int commandCode);
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDataIn(byte[] text);
    void FireDisconnected(int statusCode, string description);
    void FireDo(int optionCode);
    void FireDont(int optionCode);
    void FireError(int errorCode, string description);
    void FireReadyToSend();
    void FireSubOption(byte[] subOption);
    void FireWill(int optionCode);
    void FireWont(int optionCode);
  }

  /// <summary>
  /// Server-side TLS callbacks. Every method takes connectionId first, so one listener can serve
  /// many concurrent handshakes.
  /// </summary>
  internal interface ISslServerEvents {
    void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string connectionId, string message);
    /// <summary>
    /// The certificate parameters are arrays (store type, store, password, subject). A callee can
    /// fill their elements to supply the certificate for this connection, which the caller reads
    /// after the call.
    /// </summary>
    void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
  }

  /// <summary>
  /// Baseline HTTP client callback set. IAsyncHttpEvents has the same twelve members over the async
  /// TLS base.
  /// </summary>
  internal interface IHttpEvents : ISslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Async HTTP callback set that adds FireUploadProgress. It reports upload progress as a single
  /// percentage, next to the general transfer callbacks.
  /// </summary>
  internal interface IAsyncHttpUploadEvents : IAsyncSslClientEvents {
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
  /// Same members as IHttpEvents, over IAsyncSslClientEvents.
  /// </summary>
  internal interface IAsyncHttpEvents : IAsyncSslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Twin of ISessionCore using the Async-prefixed item, address and filter types. Despite the
  /// name, none of its methods return a Task, and the same CreateItem null-literal ambiguity
  /// applies.
  /// </summary>
  internal interface IAsyncSessionCore : System.IDisposable
  {
    void Open(string host, int port, int timeout, int flags, AsyncNetAddress address, AsyncDataItem item, AsyncItemFilter filter, string user, int mode, string option1, string option2, string option3, string option4);

    void Shutdown(AsyncShutdownMode mode);

    void SetOption(string value);

    AsyncDataItem GetItem(string name);

    AsyncDataItem CreateItem(string name, byte[] value);

    AsyncDataItem CreateItem(string name, string value);

    byte[] GetBytes(string name);

    AsyncNetAddress[] GetAddresses(string name);

    nint GetHandle();

    int GetState();

    string GetString(string name);

    bool GetFlag(string name);

    string Lookup(string name);

    IAsyncInboundRecord GetInboundRecord(string name);

    string Encode(string name, byte[] data);

    IAsyncOutboundRecord GetOutboundRecord(string name, byte[] data);

    void Import(byte[] data, string name, string format, int flags);

    void Open(string host, int port, int timeout, int flags, AsyncNetAddress address, AsyncDataItem item, AsyncItemFilter filter, string user, int mode, string option1, string option2, string option3);

    void Store(int index, byte[] data, string name);

    void Reset();

    void SetHandle(nint handle);

    string Format(byte[] data, int offset, int count, int flags, string format);
    System.Collections.Hashtable GetProperties();
  }

  /// <summary>
  /// Async status sink that adds ReportStatus, with a source string, and ReportInfo, and has no
  /// ReportLog.
  /// </summary>
  internal interface IAsyncStatusSink {
    void ReportError(int code, string message);
    void ReportStatus(string source, int code, string message);
    void ReportWarning(int code, string message);
    void ReportInfo(int code, string message);
  }

  /// <summary>
  /// XML parser callbacks. Compared with IXmlParserCallbacks, each name has a Fire prefix, and
  /// FireXML is an extra member.
  /// </summary>
  internal interface IXmlParserEvents {
    void FireCharacters(string text);
    void FireComment(string text);
    void FireEndElement(string namespaceUri, string element, string qName, bool isEmpty);
    void FireEndPrefixMapping(string prefix);
    void FireError(int errorCode, string description);
    void FireEvalEntity(string entity, string[] value);
    void FireIgnorableWhitespace(string text);
    void FireMeta(string text);
    void FirePI(string text);
    void FireSpecialSection(string section, string text);
    void FireStartElement(string namespaceUri, string element, string qName, bool isEmpty);
    void FireStartPrefixMapping(string prefix, string uri);
    /// <summary>
    /// Only member with no counterpart in IXmlParserCallbacks.
    /// </summary>
    void FireXML(string text);
  }

  /// <summary>
  /// Same members as IWebDavEvents, over the async TLS base.
  /// </summary>
  internal interface IAsyncWebDavEvents : IAsyncSslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireLog(int logLevel, string message, string logType);
    void FireDirList(string resourceUri, string displayName, string contentType, long contentLength, string lastModified, string resourceType);
    void FireResourceProperties(string resourceUri, string responseXml);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Instant messaging callbacks. Several of them (subscription request, IQ, file transfer start
  /// and progress) hand the caller writable arrays for decisions such as accept, ignore and cancel.
  /// </summary>
  internal interface IAsyncChatEvents : IAsyncSslClientEvents {
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireConnected(int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireReadyToSend();
    void FireError(int errorCode, string description);
    void FirePITrail(int direction, string pi);
    void FireMessageIn(string messageId, string from, string domain, string resource, int messageType, string subject, string messageThread, string messageText, string messageHtml, string other);
    /// <summary>
    /// availability is an int, and status is free text.
    /// </summary>
    void FirePresence(string user, string domain, string resource, int availability, string status);
    void FireSubscriptionRequest(string from, string domain, bool[] accept);
    /// <summary>
    /// ignore works like accept: the callee can set it so the caller sees the choice after the
    /// call.
    /// </summary>
    void FireIQ(string iq, string id, string from, string iqType, bool[] ignore);
    void FireSync();
    void FireBuddyUpdate(int buddyIndex);
    /// <summary>
    /// fileName is a string array, so the callee can replace the suggested file name in its element
    /// as well as set accept. size is a long.
    /// </summary>
    void FireStartTransfer(int direction, string fileId, string user, string domain, string resource, string[] fileName, string dateTime, long size, bool[] accept);
    /// <summary>
    /// cancel lets the callee ask the caller to abort a transfer in progress.
    /// </summary>
    void FireTransfer(int direction, string fileId, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
    /// <summary>
    /// success reports whether the transfer identified by fileId completed.
    /// </summary>
    void FireEndTransfer(int direction, string fileId, string fileName, bool success);
  }

  internal interface IAsyncTelnetEvents : IAsyncSslClientEvents {
    void FireCommand(int commandCode);
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDataIn(byte[] text);
    void FireDisconnected(int statusCode, string description);
    void FireDo(int optionCode);
    void FireDont(int optionCode);
    void FireError(int errorCode, string description);
    void FireReadyToSend();
    void FireSubOption(byte[] subOption);
    void FireWill(int optionCode);
    void FireWont(int optionCode);
  }

  internal interface IAsyncErrorEvents {
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Same members as ITransferServerEvents. FireError again lacks a connectionId.
  /// </summary>
  internal interface IAsyncTransferServerEvents {
    void FireConnected(string connectionId, int statusCode, string description);
    void FireConnectionRequest(string connectionId, int port, string remoteHost, string fileName, int mode, bool[] accept);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireStartTransfer(string connectionId, int direction);
    void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(string connectionId, int direction);
    void FireLog(string connectionId, int logLevel, string message, string logType);
  }

  /// <summary>
  /// Same members as IPacketEvents.
  /// </summary>
  internal interface IAsyncPacketEvents {
    void FireError(int errorCode, string description);
    void FirePacketIn(int code, string packetId, int messageType, string token, string uri, string method, string contentFormat, bool isRequest, byte[] data, string remoteHost, int remotePort);
    void FireConnected(string remoteHost, int remotePort, int statusCode, string description);
    void FireDisconnected(string remoteHost, int remotePort, int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireSSLServerAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLClientAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string remoteHost, int remotePort, string message);
  }

  /// <summary>
  /// Same callbacks as IXmlParserEvents without the Fire prefix and without FireXML. Only FireError
  /// keeps the prefix.
  /// </summary>
  internal interface IXmlParserCallbacks {
    void Characters(string text);
    void Comment(string text);
    void EndElement(string namespaceUri, string element, string qName, bool isEmpty);
    void EndPrefixMapping(string prefix);
    void FireError(int errorCode, string description);
    void EvalEntity(string entity, string[] value);
    void IgnorableWhitespace(string text);
    void Meta(string text);
    void PI(string text);
    void SpecialSection(string section, string text);
    void StartElement(string namespaceUri, string element, string qName, bool isEmpty);
    void StartPrefixMapping(string prefix, string uri);
  }

  /// <summary>
  /// WebSocket client callbacks: framed data with format, end-of-message and end-of-line flags,
  /// pings, the HTTP-style handshake callbacks and logging.
  /// </summary>
  internal interface IAsyncWebSocketEvents : IAsyncSslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    /// <summary>
    /// eom and eol are separate flags, so a message split over several calls can be reassembled,
    /// and line ends reported, without inspecting text.
    /// </summary>
    void FireDataIn(int dataFormat, byte[] text, bool eom, bool eol);
    /// <summary>
    /// response distinguishes a ping from a reply to one, and payload carries its bytes.
    /// </summary>
    void FirePing(byte[] payload, bool response);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireHeader(string field, string value);
    void FireReadyToSend();
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireLog(int logLevel, string message, string logType);
  }

  /// <summary>
  /// Async server callbacks. OpenRequest receives the upgrade request and writes its answer into
  /// the array parameters.
  /// </summary>
  internal interface IAsyncServerCallbacks : IAsyncSslServerEvents {
    /// <summary>
    /// selectedSubProtocol, statusCode, responseHeaders, extra and flags are arrays. The callee
    /// fills their elements to choose a subprotocol and set the response the caller then sends.
    /// </summary>
    void OpenRequest(string connectionId, string resource, string origin, string subProtocols, string[] selectedSubProtocol, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders, string[] extra, int[] flags);
    void Connected(string connectionId);
    void Disconnected(string connectionId, int statusCode, string description);
    void DataIn(string connectionId, byte[] data, int dataFormat);
    void ConnectionRequest(string address, int port, bool[] accept);
    void Error(string connectionId, int errorCode, string description);
    void Log(string connectionId, int logLevel, string message, string logType);
  }

  internal interface IAsyncTransferEvents {
    void FireError(int errorCode, string description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction);
  }

  /// <summary>
  /// WebSocket server callbacks keyed by connectionId. FireWebSocketOpenRequest returns its choices
  /// through the same kind of arrays as IAsyncServerCallbacks.OpenRequest, minus extra and flags.
  /// </summary>
  internal interface IAsyncWebSocketServerEvents : IAsyncSslServerEvents {
    void FireWebSocketOpenRequest(string connectionId, string resource, string origin, string subProtocols, string[] selectedSubProtocol, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders);
    void FireConnected(string connectionId);
    void FireDataIn(string connectionId, int dataFormat, byte[] text, bool eom, bool eol);
    void FirePing(string connectionId, byte[] payload, bool response);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireConnectionRequest(string address, int port, bool[] accept);
    void FireError(string connectionId, int errorCode, string description);
    void FireReadyToSend(string connectionId);
    void FireLog(string connectionId, int logLevel, string message, string logType);
  }

  internal interface IAsyncCalendarEvents : IAsyncSslClientEvents {
    /// <summary>
    /// Delivers one calendar entry per call, with calendarData as a string and a scheduleTag
    /// alongside the eTag.
    /// </summary>
    void FireEventDetails(string resourceUri, string responseStatus, string eTag, string calendarData, string scheduleTag);
    /// <summary>
    /// busyType and busyRange are strings, left to the listener to parse.
    /// </summary>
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
  /// Same twelve callbacks as IAsyncHttpEvents, but without the Fire prefix.
  /// </summary>
  internal interface IAsyncHttpCallbacks : IAsyncSslClientEvents {
    void Connected(int statusCode, string description);
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    void Disconnected(int statusCode, string description);
    void EndTransfer(int direction);
    void Error(int errorCode, string description);
    void Header(string field, string value);
    void Log(int logLevel, string message, string logType);
    void Redirect(string location, bool[] accept);
    void SetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void StartTransfer(int direction);
    void Status(string httpVersion, int statusCode, string description);
    void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }

  /// <summary>
  /// Same members as IContactsEvents, over the async TLS base.
  /// </summary>
  internal interface IAsyncContactsEvents : IAsyncSslClientEvents {
    void FireContactDetails(string resourceUri, string responseStatus, string eTag, string vCard);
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

  internal interface IAsyncConnectionProgressEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireProgress(int percentDone);
  }

  /// <summary>
  /// Async transport. Read, Write, Flush and Close return Tasks, while Feed, Configure and
  /// SetBlocking stay synchronous. Callers must await the Task-based members to observe completion
  /// or exceptions.
  /// </summary>
  internal interface IAsyncTransport {
    /// <summary>
    /// The Task's result is the number of bytes read into the buffer slice.
    /// </summary>
    System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count);
    System.Threading.Tasks.Task WriteAsync(byte[] buffer, int offset, int count, int flags, int timeout);
    void Feed(byte[] data);
    void Configure(AsyncTransportSettings settings);
    System.Threading.Tasks.Task FlushAsync();
    void SetBlocking(bool blocking);
    System.Threading.Tasks.Task CloseAsync();
  }

  /// <summary>
  /// Server session callbacks keyed by connectionId, except ConnectionRequest. Transfer position is
  /// a long.
  /// </summary>
  internal interface IServerSessionCallbacks {
    void Connected(string connectionId, int statusCode, string description);
    /// <summary>
    /// Takes both an address and a host, plus a port, with accept returning the decision.
    /// </summary>
    void ConnectionRequest(string address, string host, int port, bool[] accept);
    void Disconnected(string connectionId, int statusCode, string description);
    void Error(string connectionId, int errorCode, string description);
    void Log(string connectionId, int logLevel, string message, string logType);
    void StartTransfer(string connectionId, long position);
    void Progress(string connectionId, long position);
    /// <summary>
    /// Passes a slice of buffer given by offset and count instead of a right-sized array. A
    /// listener that keeps the data needs to copy that range.
    /// </summary>
    void Transfer(string connectionId, long position, byte[] buffer, int offset, int count);
    void EndTransfer(string connectionId, long position);
    void SslStatus(string connectionId, string message);
    void SslClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
  }

  /// <summary>
  /// Async twin of IHttpStreamEvents, whose FireTransfer likewise carries no payload bytes.
  /// </summary>
  internal interface IAsyncHttpStreamEvents : IAsyncSslClientEvents {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireHeader(string field, string value);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireStatus(string httpVersion, int statusCode, string description);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireLog(int logLevel, string message, string logType);
  }

  internal interface IErrorSink {
    void FireError(int errorCode, string description);
  }

  /// <summary>
  /// Async connection contract. Send, SendChunk, SetTransport and Close become Task-returning,
  /// while IsConnected and Receive stay synchronous.
  /// </summary>
  internal interface IAsyncConnection {
    bool IsConnected();
    /// <summary>
    /// Receive is synchronous here even though sending is asynchronous, so a call blocks the
    /// calling thread for as long as the implementation takes to return.
    /// </summary>
    int Receive(byte[] buffer, int offset, int count);
    System.Threading.Tasks.Task SendAsync(byte[] buffer, int offset, int count);
    System.Threading.Tasks.Task SendChunkAsync(byte[] buffer, int offset, int count, int flags);
    object GetLocalEndpoint();
    object GetRemoteEndpoint();
    System.Collections.Hashtable GetSettings();
    /// <summary>
    /// Returns a Task, so a transport switch is complete only once that Task has finished.
    /// </summary>
    System.Threading.Tasks.Task SetTransportAsync(IAsyncTransport transport);
    void SetHost(string host);
    void SetProxy(string proxy);
    void SetNoDelay(bool noDelay);
    void SetAddress(AsyncNetAddress address);
    void SetTag(object tag);
    void SetTimeout(int timeout);
    void SetMode(AsyncConnectionMode mode);
    void SetKeepAlive(bool keepAlive);
    void SetUseIPv6(bool useIPv6);
    void SetLocalHost(string localHost);
    void SetState(object state);
    System.Threading.Tasks.Task CloseAsync();
    void SetLinger(bool linger);
  }

  /// <summary>
  /// Async mailbox callbacks: mailbox and message summaries, message parts, header fields, a
  /// protocol trace and transfer progress with an eol flag.
  /// </summary>
  internal interface IAsyncMailboxCallbacks : IAsyncSslClientEvents {
    void ConnectionStatus(string connectionEvent, int statusCode, string description);
    /// <summary>
    /// messageCount and totalSize are longs, and readOnly flags a mailbox opened without write
    /// access.
    /// </summary>
    void MailboxInfo(string mailbox, long messageCount, long totalSize, bool readOnly);
    /// <summary>
    /// One call per message. Message number, size and flags are longs, and headers come as one
    /// string.
    /// </summary>
    void MessageInfo(long messageNumber, string messageId, string subject, string from, string to, string date, long size, long flags, string headers);
    void MessagePart(long messageNumber, string partId);
    void Header(string field, string value);
    void PITrail(int direction, string message);
    void StartTransfer(int direction);
    void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eol);
    void EndTransfer(int direction);
    void Error(int errorCode, string description);
  }
}
