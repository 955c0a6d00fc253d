/*
 * Declares the contracts that the client components and their hosts share, plus a few plain data
 * structs; nothing here runs on its own. Most interfaces are event sinks: a component calls their
 * Fire methods to report connection, transfer, protocol and error events, and array parameters
 * such as bool[] accept are references, so values the handler stores in them reach the caller
 * after the call returns. Many event sets repeat identical signatures, so one class can implement
 * several with a single set of public methods. Other interfaces cover crypto providers, session
 * and stream access, and transports. Several structs carry marshaling attributes that fix inline
 * buffer sizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace FtpClient {
    /// <summary>
    /// RSA keys cross this contract as the BCL RSAParameters struct, which has fields for the
    /// private exponent and primes as well as the public modulus and exponent, so an exported key
    /// can hold private material. Hash and padding choices travel as strings and flags that the
    /// implementer interprets.
    /// </summary>
    public interface ICryptoProvider {
        void ImportKey(RSAParameters parameters);
        void ClearKeys();
        RSAParameters ExportKey();
        RSAParameters GenerateKey(int keySize);
        byte[] EncryptData(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string padding);
        byte[] DecryptData(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string padding);
        /// <summary>
        /// VerifyData repeats every scheme argument of SignData, so a verifier must pass the same
        /// hashAlgorithm, usePss, mgfHash, saltLength and hashed values used when signing; a PSS
        /// signature checked with usePss false does not verify.
        /// </summary>
        byte[] SignData(byte[] data, string hashAlgorithm, bool usePss, string mgfHash, int saltLength, bool hashed);
        bool VerifyData(byte[] data, byte[] signature, string hashAlgorithm, bool usePss, string mgfHash, int saltLength, bool hashed);
    }

    /// <summary>
    /// Extends ICommonEvents, so an implementer supplies those members too. Its FireTransfer adds a
    /// trailing EOL flag that the other transfer events lack, so a handler written for them does
    /// not match this signature.
    /// </summary>
    public interface IPop3Events : ICommonEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireHeader(string @field, string value);
        /// <summary>
        /// messageSize is an int, so a size above int.MaxValue (2,147,483,647) cannot be reported
        /// through this event, unlike the long byte count of FireTransfer.
        /// </summary>
        void FireMessageList(int messageNumber, string messageUID, int messageSize);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// hopNumber is the only argument the two hop events share, so it is what lets a handler pair a
    /// resolved host name with the hop it belongs to.
    /// </summary>
    internal interface ITracerouteEvents {
        void FireError(int errorCode, string description);
        void FireHop(int hopNumber, string hostAddress, int duration);
        void FireHopResolved(int hopNumber, int statusCode, string hopHostName);
    }

    /// <summary>
    /// Each of the three members takes connectionId first, so one handler can serve many
    /// connections and must key any per-connection state on that string.
    /// </summary>
    public interface ISslEvents {
        void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string connectionId, string message);
        /// <summary>
        /// The four array parameters are references, so the handler answers the request by storing
        /// values in them, and the caller reads those values back after the call returns.
        /// </summary>
        void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
    }

    /// <summary>
    /// Follows the Stream.Write convention of buffer, start offset and count: with offset 4 and
    /// count 10 the payload is the bytes at indices 4 through 13, not the whole buffer.
    /// </summary>
    internal interface IDataSink {
        void WriteBytes(byte[] buffer, int offset, int count);
    }

    public struct NameBuffer {
        /// <summary>
        /// Marshals as an inline fixed buffer of 16 characters rather than a pointer, so the
        /// struct's unmanaged size does not depend on the string. The last slot holds the
        /// terminating null, so a 20-character value keeps only its first 15 characters after
        /// marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Value;
    }

    /// <summary>
    /// Certificates arrive both as encoded bytes and as parsed subject, issuer and serial strings,
    /// so a handler can show them without decoding certEncoded. FireCertChain and FireCertList
    /// share their first four arguments and differ only in the trust integers versus the
    /// hasPrivateKey flag.
    /// </summary>
    public interface ICertificateEvents {
        void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
        void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
        void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
        void FireError(int errorCode, string description);
        void FireStoreList(string certStore);
        void FireLog(int logLevel, string message, string logType);
    }

    public interface IUdpEvents {
        void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }

    /// <summary>
    /// Single-accessor contract that ISessionHolder and IProtocolSession extend, so implementers of
    /// those must also return an ISocketLayer from GetSession.
    /// </summary>
    internal interface ISessionProvider {
        ISocketLayer GetSession();
    }

    /// <summary>
    /// ReadChunk returns whole arrays instead of filling a caller's buffer. GetLength is a long, so
    /// total lengths past 2 GB fit, while each WriteChunk count stays bounded by int.
    /// </summary>
    internal interface IDataStream {
        void WriteChunk(byte[] buffer, int offset, int count);
        byte[] ReadChunk();
        long GetLength();
    }

    /// <summary>
    /// Shares FireError and FireReadyToSend with the UDP event sets, but its FireDataIn carries
    /// type, subtype and checksum instead of a source port, so its handlers are not interchangeable
    /// with theirs.
    /// </summary>
    internal interface IDatagramEvents {
        void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }

    /// <summary>
    /// Of the event sets here, only this one adds the two OPML members; apart from member order,
    /// the rest match ISessionEvents2 exactly, so one class can back both.
    /// </summary>
    public interface IHttpEvents : ICommonEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        /// <summary>
        /// accept is an array so the handler can write its answer into an element the component
        /// reads after the call; a handler that leaves it untouched keeps whatever value the caller
        /// placed there.
        /// </summary>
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
    /// Combines three base contracts with one accessor, so an implementer must also provide the
    /// members of IConnectionBase, IDataSource and ISecureSupport; IDataSource contributes ReadAll.
    /// </summary>
    internal interface ISecureSession : IConnectionBase, IDataSource, ISecureSupport {
        CertificateList GetCertList();
    }

    internal struct SizeInfo {
        public int Width;
        public int Height;
    }

    /// <summary>
    /// Declares exactly the same three members as IUdpEvents, so one class can implement both
    /// interfaces, and calls made through either one reach the same public methods.
    /// </summary>
    public interface IUdpClientEvents {
        void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }

    /// <summary>
    /// Every method returns void, so results such as a listing, a file size or success are not
    /// returned by these calls.
    /// </summary>
    public interface IFtpCommands {
        void ChangeDirectory(string path);
        void RemoveDirectory(string path);
        void RenameFile(string source, string target, string options, bool overwrite);
        void DeleteFile(string path);
        void SetPermissions(string path, string[] permissions);
        void MakeDirectory(string path);
        void ListDirectory(string path);
        void GetFileSize(string path);
        void UploadFile(string localFile, string remoteFile);
        /// <summary>
        /// Times pass as strings with a separate utc flag, so the same text names different
        /// instants depending on that flag; how the text is parsed is left to the implementer.
        /// </summary>
        void SetFileTimes(string path, string modified, string accessed, bool utc);
        void DownloadFile(string remoteFile, string localFile);
    }

    /// <summary>
    /// Times is an inline HandleSet, so copying a DirectoryEntry copies all five nint values, but
    /// not anything they refer to; the struct itself records no ownership of those handles.
    /// </summary>
    internal struct DirectoryEntry {
        public nint Handle;
        public string Name;
        public string Path;
        public HandleSet Times;
        public int Attributes;
    }

    internal interface ISocketLayer {
        CertificateList GetPrimary();
        CertificateList GetSecondary();
        CertificateList GetTertiary();
    }

    /// <summary>
    /// WriteFrame and WriteBuffer take whole arrays with no offset or count, so a caller holding
    /// only part of a buffer must copy that part out first.
    /// </summary>
    public interface IFrameSink {
        void WriteFrame(byte[] frame);
        void WriteBuffer(byte[] buffer);
        void SetStatus(int code, string description);
    }

    /// <summary>
    /// SendCommand, OpenFile and Flush come in both blocking and Task forms, while CloseFile,
    /// DeleteRemote and Abort have only a blocking form. A Task's exceptions surface when it is
    /// awaited; one that is never awaited or observed hides them.
    /// </summary>
    public interface IAsyncFileClient {
        void SendCommand(string command);
        Task SendCommandAsync(string command);
        void OpenFile(string path);
        Task OpenFileAsync(string path);
        void CloseFile(string path);
        void DeleteRemote(string path);
        void Flush();
        void Abort();
        Task FlushAsync();
    }

    public interface IBlockStream {
        void WriteNamedBlock(string name, byte[] data);
        void WriteBlock(byte[] buffer, int offset, int count, bool final);
        void Reset();
        byte[] ReadBlock();
    }

    /// <summary>
    /// Its FireTransfer has no text argument, unlike the one in IHttpEvents, so a class
    /// implementing both needs two FireTransfer overloads, one for each signature.
    /// </summary>
    public interface IHttpRequestEvents : ICommonEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }

    /// <summary>
    /// requestId appears only in FireRequestComplete, so FireDNSCacheEntry calls carry no request
    /// id and cannot be tied to a request by their signature alone.
    /// </summary>
    public interface IDnsCacheEvents {
        void FireError(int errorCode, string description);
        void FireRequestComplete(int requestId, int statusCode, string description);
        void FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo);
    }

    internal interface IHasCount {
        int GetCount();
    }

    /// <summary>
    /// Lists AsymmetricKey among its bases; an interface can only extend interfaces, so
    /// AsymmetricKey must itself be an interface. The six accessors share the CertificateList
    /// return type, so the compiler cannot catch a call to the wrong one.
    /// </summary>
    internal interface ISessionHandler : ILineSupport, AsymmetricKey, IDataSource, ISecureSupport {
        CertificateList GetSocket();
        CertificateList GetStream();
        CertificateList GetReader();
        CertificateList GetWriter();
        CertificateList GetContext();
        CertificateList GetBuffer();
    }

    /// <summary>
    /// ReadAsync reports the number of bytes it read through Task&lt;int&gt;, so callers should use
    /// that result rather than count. WriteAsync adds position and flags to the usual buffer,
    /// offset and count.
    /// </summary>
    internal interface IAsyncTransport {
        Task<int> ReadAsync(byte[] buffer, int offset, int count);
        Task WriteAsync(byte[] buffer, int offset, int count, int position, int flags);
        void Send(byte[] data);
        void SetBody(OAuthException body);
        Task ConnectAsync();
        void SetBlocking(bool blocking);
        Task DisconnectAsync();
    }

    /// <summary>
    /// Through ISessionProvider it exposes GetSession, which returns ISocketLayer, alongside
    /// GetDefaultSession, which returns CertificateList; the two return different types and are not
    /// interchangeable.
    /// </summary>
    internal interface ISessionHolder : ISessionProvider, AsymmetricKey, IDataSource {
        CertificateList GetDefaultSession();
    }

    /// <summary>
    /// Apart from FireContactDetails, its twelve members match ISessionEvents2 exactly, so a
    /// handler for those events needs only that one extra method.
    /// </summary>
    public interface IContactEvents : ICommonEvents {
        void FireContactDetails(string resourceURI, string responseStatus, string ETag, string contactData);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }

    internal interface IStatusProvider {
        LogWriter GetStatus();
    }

    public interface ITransferEvents : ICommonEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
    }

    /// <summary>
    /// Extends ISslEvents, so a TCP server handler must also implement the three SSL events. Its
    /// FireError takes connectionId first and so does not satisfy the two-argument FireError found
    /// elsewhere; FireConnectionRequest identifies the peer only by address and port.
    /// </summary>
    public interface ITcpServerEvents : ISslEvents {
        void FireConnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireDataIn(string connectionId, byte[] text, bool EOL);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(string connectionId, int errorCode, string description);
        void FireReadyToSend(string connectionId);
    }

    /// <summary>
    /// Declares exactly the six members of ITransferEvents, so one class can implement both
    /// interfaces with a single set of methods.
    /// </summary>
    public interface IFileTransferEvents : ICommonEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
    }

    /// <summary>
    /// Its SSL events identify the peer by remoteAddress and remotePort instead of a connectionId,
    /// so they do not match the ISslEvents signatures.
    /// </summary>
    public interface IDnsEvents {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative);
        void FireLog(int logLevel, string message, string logType);
        void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string remoteAddress, int remotePort, string message);
    }

    /// <summary>
    /// SignData takes a format int that VerifyData has no counterpart for, so the verifying side
    /// receives no format value through this contract.
    /// </summary>
    public interface IDsaProvider {
        void ImportKey(DSAParameters parameters);
        void ClearKeys();
        DSAParameters ExportKey();
        DSAParameters GenerateKey(int keySize);
        byte[] SignData(byte[] data, string hashAlgorithm, int format);
        bool VerifyData(byte[] data, byte[] signature, string hashAlgorithm);
    }

    public interface ILogWriter {
        void WriteEntry(string category, string message);
        /// <summary>
        /// Nine positional string fields are told apart only by their order, so caller and
        /// implementer must agree on what each position holds; swapping two arguments still
        /// compiles.
        /// </summary>
        void WriteDetailedEntry(int level, string field1, string field2, string field3, string field4, string field5, string field6, string field7, string field8, string field9);
    }

    /// <summary>
    /// Without a StructLayout attribute a C# struct uses sequential layout, so when marshaled its
    /// fields keep their declared order and moving a field shifts every later offset. Handle and
    /// Offset are nint, 4 bytes in a 32-bit process and 8 in a 64-bit one, so later offsets differ
    /// between the two.
    /// </summary>
    public struct FileEntryData {
        public nint Handle;
        public int Flags;
        /// <summary>
        /// Inline 260-character buffer: with the terminating null, at most 259 characters of the
        /// name survive marshaling, and anything longer is cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FileName;
        /// <summary>
        /// Inline 132-character buffer, so at most 131 characters survive marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
        public string AltFileName;
        public int FileSize;
        /// <summary>
        /// Marshaled inline as exactly 8 elements, so it takes a fixed span of the struct's layout
        /// rather than holding a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved;
        public int CreationTime;
        public int AccessTime;
        public int WriteTime;
        public nint Offset;
        /// <summary>
        /// Each PropertyRecord is embedded inline, carrying two 16-character NameBuffers plus a
        /// handle and kind, so the five records add their full fixed size to this struct.
        /// </summary>
        public PropertyRecord Header;
        public PropertyRecord Footer;
        public PropertyRecord Trailer;
        /// <summary>
        /// Readable has no MarshalAs attribute, so the marshaler uses the default 4-byte Win32 BOOL
        /// for it rather than a single byte.
        /// </summary>
        public bool Readable;
        public PropertyRecord Body;
        public PropertyRecord Extra;
        public int Start;
        public int End;
    }

    /// <summary>
    /// FireHeader here takes a part index and raw bytes, unlike the string-valued FireHeader
    /// elsewhere, so the two cannot share one implementation.
    /// </summary>
    public interface IProgressEvents {
        void FireProgress(int percentDone);
        void FireError(int errorCode, string description);
        void FireHeader(int partIndex, string @field, byte[] value);
    }

    /// <summary>
    /// FireReturnURL and FireLaunchBrowser pass string arrays that the handler can fill for the
    /// component to read back; the other twelve members match ISessionEvents2.
    /// </summary>
    public interface IBrowserEvents : ICommonEvents {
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
    /// Has no FireConnectionStatus or FireRedirect. Besides FireEntity, FireEntry and FireProperty,
    /// its other ten members share signatures with ISessionEvents2.
    /// </summary>
    public interface IXmlEvents : ICommonEvents {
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

    public interface IStatusEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireProgress(int percentDone);
    }

    /// <summary>
    /// Extends IDisposable, so holders should dispose it, for instance with a using block, to run
    /// its cleanup.
    /// </summary>
    internal interface IMailClient : IDisposable {
        void SendMessage(string target, int port, int mode, int timeout, StoredCertificate certificate, CertificateData certificateData, CredentialTypes.ObjectList objects, string user, int option, string arg1, string arg2, string arg3, string arg4);
        void SelectFolder(FolderInfo folder);
        void DeleteFolder(string name);
        CertificateData GetMessage(string id);
        CertificateData AppendMessage(string folder, byte[] data);
        CertificateData CopyMessage(string id, string folder);
        byte[] GetMessageBytes(string id);
        StoredCertificate[] GetAddresses(string name);
        nint GetHandle();
        int GetMessageCount();
        string GetHeader(string name);
        bool HasFolder(string name);
        string GetFolderName(string name);
        AsymmetricKey GetSubsystem(string name);
        string EncodeHeader(string name, byte[] value);
        IConnectionBase OpenSession(string name, byte[] data);
        void WriteMessage(byte[] data, string name, string value, int flags);
        /// <summary>
        /// Shares its first twelve parameters with SendMessage and drops only the trailing arg4, so
        /// the two calls differ by that one argument.
        /// </summary>
        void SendRaw(string target, int port, int mode, int timeout, StoredCertificate certificate, CertificateData certificateData, CredentialTypes.ObjectList objects, string user, int option, string arg1, string arg2, string arg3);
        void SetFlags(int flags, byte[] data, string name);
        void Disconnect();
        void SetTimeout(nint timeout);
        string FormatLine(byte[] buffer, int offset, int count, int flags, string prefix);
        /// <summary>
        /// A non-generic Hashtable returns keys and values as object, so callers must cast them,
        /// and a wrong cast fails only at run time.
        /// </summary>
        Hashtable GetProperties();
    }

    public interface IMessageWriter {
        void WriteLine(int level, string text);
    }

    /// <summary>
    /// Clone returns the interface type, so a caller can duplicate a reader without knowing its
    /// concrete class.
    /// </summary>
    public interface IChunkReader {
        void WriteText(string text);
        void WriteBlock(byte[] buffer, int offset, int count, bool final);
        void Finish();
        byte[] ReadBuffer();
        IChunkReader Clone();
    }

    public interface ISaxEvents {
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireError(int errorCode, string description);
        /// <summary>
        /// value is an array so the handler can store a result for the named entity that the caller
        /// reads after the call.
        /// </summary>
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
    /// Values are pinned explicitly from 0 to 5, so reordering or inserting members leaves existing
    /// numbers unchanged. OK is 0, which makes it the value of default(DialogButtons) and of any
    /// field that is never set.
    /// </summary>
    public enum DialogButtons : int {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }

    /// <summary>
    /// ReadAll returns the whole content as one array, with no partial-read form. ISecureSession,
    /// ISessionHandler, ISessionHolder, ISessionSource and IProtocolSession all inherit it.
    /// </summary>
    internal interface IDataSource {
        byte[] ReadAll();
    }

    /// <summary>
    /// ICommonEvents is listed directly even though ITransferProgressEvents already extends it; an
    /// interface reached twice in a hierarchy still needs only one implementation. interrupt is an
    /// array, so the handler can pass a choice back.
    /// </summary>
    public interface IFragmentEvents : ITimeoutEvents, ITransferProgressEvents, ICommonEvents {
        void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt);
    }

    /// <summary>
    /// Inherits IStatusProvider as well, so an implementer also returns a LogWriter from GetStatus.
    /// </summary>
    internal interface ISessionSource : AsymmetricKey, IDataSource, IStatusProvider {
        CertificateList GetSession();
    }

    /// <summary>
    /// Write and Flush each have a Task counterpart, while WriteLine and TryWrite exist only in
    /// blocking form; TryWrite's outcome comes back only as its bool result.
    /// </summary>
    internal interface IStreamController {
        void SetAutoFlush(bool autoFlush);
        void Write(byte[] buffer, int offset, int count);
        Task WriteAsync(byte[] buffer, int offset, int count);
        void SetWriteTimeout(int timeout);
        void Flush();
        Task FlushAsync();
        void Close();
        void WriteLine(string line);
        bool TryWrite(string text);
        void Reset();
        bool IsClosed();
    }

    /// <summary>
    /// Has no FireHeader or FireSetCookie, unlike the fuller HTTP event sets. FireMessageIn gives
    /// the length as an int, so a message above int.MaxValue bytes cannot be described by it.
    /// </summary>
    public interface IMessageEvents : ICommonEvents {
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

    internal interface IMessageBuilder {
        /// <summary>
        /// headers and attachments are generic lists, so any number of entries, including none, fit
        /// the same call.
        /// </summary>
        void BuildMessage(StoredCertificate sender, StoredCertificate recipient, string subject, string body, List<string> headers, byte[] data, List<byte[]> attachments);
    }

    /// <summary>
    /// FireProgress carries both byte counts as long, so a 5 GB total (5,368,709,120 bytes) fits
    /// where an int would overflow past 2,147,483,647.
    /// </summary>
    public interface ITransferProgressEvents : ICommonEvents {
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string @field, string value);
        void FireLog(int logLevel, string message, string logType);
        void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }

    public interface IDnsResponseEvents {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative);
    }

    /// <summary>
    /// Its twelve members recur with identical signatures in IHttpEvents, IFtpEvents,
    /// IContactEvents, IBrowserEvents, IResourceEvents and ISaxFullEvents, so one class can
    /// implement several of these with a single set of public methods.
    /// </summary>
    public interface ISessionEvents2 : ICommonEvents {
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

    /// <summary>
    /// FireDo, FireDont, FireWill and FireWont each take a single int optionCode. FireSubOption
    /// delivers raw bytes, and FireDataIn has no EOL flag, unlike the one in IDataEvents.
    /// </summary>
    public interface ITelnetEvents : ICommonEvents {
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
    /// Data and Signature are array references, so copying a ChunkInfo copies only the references,
    /// and both copies see later changes to the same arrays.
    /// </summary>
    internal struct ChunkInfo {
        public bool IsFinal;
        public int Type;
        public int Length;
        public byte[] Data;
        public byte[] Signature;
    }

    /// <summary>
    /// Size is a struct field, so assigning a PositionInfo copies width and height along with Row
    /// and Column, and changing Size through a copy leaves the original untouched.
    /// </summary>
    internal struct PositionInfo {
        public SizeInfo Size;
        public int Row;
        public int Column;
    }

    public interface IPacketEvents {
        void FireIPAddress(string ipAddress);
        void FireError(int errorCode, string description);
        void FireIPPacket(string sourceAddress, int sourcePort, string destAddress, int destPort, int ipVersion, int TOS, int ID, int flags, int offset, int TTL, int checksum, int ipProtocol, byte[] payload, long timestamp);
    }

    /// <summary>
    /// Keys pass as EcdsaParams in both directions. EncryptWithIv and VerifyWithIv extend the plain
    /// Encrypt and Verify with a flag and an iv.
    /// </summary>
    internal interface ICipher {
        void SetKey(EcdsaParams key);
        void Reset();
        EcdsaParams GenerateKey();
        EcdsaParams DeriveKey(int size);
        void SetBlockSize(int size);
        byte[] Encrypt(byte[] data);
        bool Verify(byte[] data, byte[] signature);
        byte[] EncryptWithIv(byte[] data, bool flag, byte[] iv);
        bool VerifyWithIv(byte[] data, byte[] signature, bool flag, byte[] iv);
        byte[] Wrap(EcdsaParams key, int length, byte[] first, byte[] second, byte[] third);
        byte[] WrapWithHeader(EcdsaParams key, string algorithm, byte[] first, byte[] second, byte[] third, byte[] fourth, byte[] fifth);
    }

    /// <summary>
    /// Its one member has the same signature as the FireError of many event interfaces here, so a
    /// class implementing one of those also satisfies this with no extra code.
    /// </summary>
    public interface IErrorEvents {
        void FireError(int errorCode, string description);
    }

    public interface IAsyncWriter {
        Task WriteAsync(byte[] buffer, int offset, int count);
    }

    internal interface IResponseEvents {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime);
    }

    /// <summary>
    /// Apart from FireDirList, its six members match ITransferEvents. FireDirList gives fileSize as
    /// long but fileTime as unparsed text.
    /// </summary>
    public interface IDirListingEvents : ICommonEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// ReadAsync here returns a plain Task, unlike IAsyncTransport.ReadAsync, so it does not report
    /// how many bytes it read. Authenticate takes an IAsyncTransport, which ties the two contracts
    /// together.
    /// </summary>
    internal interface ISocketClient {
        bool IsConnected();
        int Read(byte[] buffer, int offset, int count);
        Task ReadAsync(byte[] buffer, int offset, int count);
        Task WriteAsync(byte[] buffer, int offset, int count, int flags);
        object GetState();
        object GetContext();
        Hashtable GetProperties();
        Task Authenticate(IAsyncTransport transport);
        void SetHost(string host);
        void SetUser(string user);
        void SetSecure(bool secure);
        void SetAddress(StoredCertificate address);
        void SetTag(object tag);
        void SetPort(int port);
        void SetProxy(ConnectionSettings settings);
        void SetPassive(bool passive);
        void SetVerbose(bool verbose);
        void SetPassword(string password);
        void SetValue(object value);
        Task ConnectAsync();
        void SetKeepAlive(bool keepAlive);
    }

    internal interface IProtocolSession : ISessionProvider, IConnectionBase, IDataSource {
        CertificateList GetSessionState();
    }

    public interface ILogListener {
        void LogMessage(int level, string message);
        void LogWarning(int level, string message);
        void LogDetail(int level, string message, string detail);
    }

    /// <summary>
    /// NotifyData already returns a Task even without the Async suffix, so callers must await it as
    /// well as NotifyDataAsync. NotifyEnvelope's accept array lets the handler pass a decision
    /// back.
    /// </summary>
    internal interface IMailNotifier {
        void NotifyStart(SessionInfo session, int code, string text);
        Task NotifyStartAsync(SessionInfo session, int code, string text);
        Task NotifyData(SessionInfo session, byte[] data);
        Task NotifyDataAsync(SessionInfo session, byte[] data);
        Task NotifyCompleteAsync();
        void NotifyStatus(SessionInfo session, int code, string text, string detail);
        void NotifyProgress(SessionInfo session, int code, string text);
        void NotifyMessage(SessionInfo session, string message);
        void NotifyEnvelope(SessionInfo session, byte[] data, string sender, string recipient, string subject, bool[] accept);
    }

    internal interface IConnectionState {
        bool IsOpen();
        void SetOpen(bool open);
        void Close();
        Task CloseAsync();
        Task SendAsync(byte[] data);
        Task FlushAsync();
    }

    /// <summary>
    /// Has the twelve ISessionEvents2 members and every ISaxEvents member except FireXML, so an
    /// ISaxEvents implementation supplies its parsing events but none of the connection ones.
    /// </summary>
    public interface ISaxFullEvents : ICommonEvents {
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
    /// Both members also appear with identical signatures in IProgressEvents, so an implementer of
    /// that interface can also satisfy this one.
    /// </summary>
    public interface IProgressErrorEvents {
        void FireError(int errorCode, string description);
        void FireProgress(int percentDone);
    }

    /// <summary>
    /// These four members match the ones in ITransferEvents, but this interface has no
    /// ICommonEvents base.
    /// </summary>
    public interface IFileEvents {
        void FireError(int errorCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
    }

    /// <summary>
    /// Declares exactly the twelve members of ISessionEvents2 and nothing more, so a class that
    /// implements one implements the other.
    /// </summary>
    public interface IFtpEvents : ICommonEvents {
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
    /// Five nint fields with no padding between them, so the struct is 20 bytes in a 32-bit process
    /// and 40 in a 64-bit one, and it is stored inline wherever it is embedded.
    /// </summary>
    internal struct HandleSet {
        public nint Handle1;
        public nint Handle2;
        public nint Handle3;
        public nint Handle4;
        public nint Handle5;
    }

    /// <summary>
    /// Has both server and client authentication SSL events, keyed by address and port as in
    /// IDnsEvents. FirePacketIn delivers the parsed fields together with the raw packet bytes.
    /// </summary>
    public interface ISyslogEvents {
        void FireError(int errorCode, string description);
        void FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort);
        void FireConnected(string remoteAddress, int remotePort, int statusCode, string description);
        void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string remoteAddress, int remotePort, string message);
    }

    public interface IDataEvents : ICommonEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDataIn(byte[] text, bool EOL);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }

    /// <summary>
    /// FireTransfer delivers text as a string instead of bytes, so it does not match the byte-array
    /// FireTransfer of the other interfaces. FireIdleInfo's cancel array lets the handler send a
    /// choice back.
    /// </summary>
    public interface IImapEvents : ICommonEvents {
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

    public interface IAddressEvents : ICommonEvents {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireExpand(string address);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    /// <summary>
    /// Configure is the only member that receives key, iv, CipherMode and PaddingMode, so those
    /// settings reach the engine only through it. EncryptInto writes into the caller's output array
    /// instead of returning one.
    /// </summary>
    public interface ICipherEngine {
        void Configure(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options);
        byte[] Encrypt(byte[] buffer, int offset, int count, bool final);
        byte[] Decrypt(byte[] buffer, int offset, int count, bool final);
        void EncryptInto(byte[] buffer, int offset, byte[] output, bool final);
        byte[] EncryptBlock(byte[] buffer, int offset, int count, bool final);
        byte[] DecryptBlock(byte[] buffer, int offset, int count, bool final);
    }

    /// <summary>
    /// Embeds two NameBuffer values inline, so when marshaled each record carries two 16-character
    /// buffers after its nint handle, followed by the int kind.
    /// </summary>
    public struct PropertyRecord {
        public nint Handle;
        public NameBuffer Name;
        public NameBuffer Value;
        public int Kind;
    }

    public interface IStatusReporter {
        void ReportStatus(int code, string text);
        void ReportDetail(int code, string name, string value, bool flag, string first, string second, string third);
        void ReportProgress(int done, int total);
        void ReportBlock(byte[] data, string name, byte[] extra, string type, int offset, int count);
        /// <summary>
        /// result is passed by ref, so the implementer can replace the caller's array with a
        /// different one, not just change its contents.
        /// </summary>
        void ReportResult(byte[] data, string name, byte[] extra, int code, Hashtable properties, ref byte[] result);
    }

    public interface IResourceEvents : ICommonEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireDirList(string resourceURI, string displayName, string contentLanguage, long contentLength, string contentType, string lastModified);
        void FireResourceProperties(string resourceURI, string resourceProperties);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }
}
