/*
 * Declares the contracts shared by the certificate, protocol, crypto and file components:
 * event-listener interfaces, service interfaces, small value structs and three enums, with no
 * method bodies. A component reports activity by calling Fire* methods on whatever listener it
 * holds. Where a Fire* method takes a bool[], string[] or int[], the handler can write into that
 * array and the caller sees the change after the call returns, because arrays are passed by
 * reference. Interfaces are built up by inheritance: many listeners extend ISslEventListener, so
 * each of them must also handle TLS status and server-certificate checks. Some structs carry
 * interop attributes so that they can be marshaled to native memory.
 */
using System;
#pragma warning disable CS1591
#pragma warning disable CS0168
#pragma warning disable CS0612
#pragma warning disable CS0618

namespace CertificateTools {
    /// <summary>
    /// Merges IS3Events with the transfer-progress and TLS callbacks. ISslEventListener arrives
    /// both directly and through ITransferProgressListener, and C# folds the duplicate into one set
    /// of members, so an implementer writes FireSSLStatus and FireSSLServerAuthentication only
    /// once.
    /// </summary>
    public interface IFragmentListener : IS3Events, ITransferProgressListener, ISslEventListener {
        /// <summary>
        /// Reports that fragment fragmentNumber out of fragmentCount has finished. If the handler
        /// sets an element of interrupt, for example interrupt[0] = true, the caller reads that
        /// value after the call returns; the caller decides how long the array is.
        /// </summary>
        void FireFragmentComplete(int fragmentNumber, int fragmentCount , bool[] interrupt);
    }
    /// <summary>
    /// Holds two unchecked integer bounds. Nothing here forces Start to be at most End or says
    /// whether End is inclusive, so code that fills the struct and code that reads it must agree on
    /// that. The default value is 0..0.
    /// </summary>
    internal struct IntRange {
        public int Start;
        public int End;
    }
    /// <summary>
    /// Gives control over an underlying stream: blocking mode, timeout, raw writes, line sends,
    /// readiness and lifecycle. The interface fixes no call order, so each implementer decides what
    /// WriteBytes or SendLine do after CloseStream or ResetStream.
    /// </summary>
    internal interface IStreamOperations {
        void SetBlocking(bool blocking);
        /// <summary>
        /// Covers count bytes starting at buffer[offset]. For a 10-byte buffer with offset 4, count
        /// can be at most 6 if the range is to stay inside the array.
        /// </summary>
        void WriteBytes(byte[] buffer, int offset, int count);
        void SetTimeout(int timeout);
        void Flush();
        void CloseStream();
        void SendLine(string line);
        bool HasCommand(string command);
        void ResetStream();
        bool IsReady();
    }
    /// <summary>
    /// Extends the framework's ICryptoTransform, so an implementer also supplies TransformBlock,
    /// TransformFinalBlock, the block-size properties and Dispose. It adds TakeOutput, which
    /// returns bytes as an array, and SetIv, which replaces the initialization vector.
    /// </summary>
    public interface ICipherTransform : System.Security.Cryptography.ICryptoTransform , System.IDisposable {
        byte[] TakeOutput();
        void SetIv(byte[] iv);
    }
    /// <summary>
    /// Callback set for an HTTP client. On top of the two TLS members inherited from
    /// ISslEventListener it covers connect and disconnect, the status line, headers, cookies,
    /// redirects, transfer start, progress and end, errors and log lines.
    /// </summary>
    public interface IHttpEventListener : ISslEventListener {
        /// <summary>
        /// Delivers a resource URI, a response status, an entity tag and a data string in a single
        /// call.
        /// </summary>
        void FireContactDetails(string resourceURI, string responseStatus , string ETag, string contactData);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        /// <summary>
        /// The handler can answer by writing into accept; the firing code reads the array once the
        /// call returns.
        /// </summary>
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        /// <summary>
        /// bytesTransferred is a long, so totals above int.MaxValue (2,147,483,647) still fit,
        /// while percentDone is an int. The byte array text arrives together with these counts.
        /// </summary>
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }
    /// <summary>
    /// Declares the same HTTP-style events as IHttpEventListener plus FireReturnURL and
    /// FireLaunchBrowser. The two interfaces are unrelated types: one class may implement both, but
    /// a reference of one type cannot be used as the other without a cast.
    /// </summary>
    public interface IBrowserEventListener : ISslEventListener {
        /// <summary>
        /// responseHeaders and responseBody are string arrays, so the handler can put strings into
        /// them for the caller to read after the call.
        /// </summary>
        void FireReturnURL(string URLPath, string queryString , string[] responseHeaders , string[] responseBody);
        /// <summary>
        /// URL and command are arrays, so the handler can replace an element and the firing code
        /// sees the new string.
        /// </summary>
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
    /// <summary>
    /// Listener for a server that handles several peers at once. Most events carry a connectionId,
    /// so one listener can tell the connections apart. It does not extend ISslEventListener.
    /// </summary>
    public interface IServerEventListener {
        void FireConnected(string connectionId, int statusCode, string description);
        /// <summary>
        /// The handler writes its decision about the incoming request into accept, and the server
        /// reads it after the call.
        /// </summary>
        void FireConnectionRequest(string remoteHost, int remotePort, string filename, string mode, int operation , bool[] accept);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireStartTransfer(string connectionId, int direction);
        void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(string connectionId, int direction);
        void FireLog(string connectionId, int logLevel, string message, string logType);
    }
    /// <summary>
    /// FTP-style listener. FireDirList passes fileSize as a long, so sizes above 2 GiB fit, and
    /// fileTime as a string.
    /// </summary>
    public interface IFtpEventListener : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize , string fileTime);
        /// <summary>
        /// Passes a direction code and a message text. This interface does not define what the
        /// direction values mean.
        /// </summary>
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }
    /// <summary>
    /// Declares its own FireSSLServerAuthentication and FireSSLStatus instead of extending
    /// ISslEventListener. Its authentication method takes seven parameters where
    /// ISslEventListener's takes five, so a class implementing both interfaces needs two separate
    /// overloads.
    /// </summary>
    public interface IUdpEventListener {
        void FireConnected(string address, int port, int statusCode, string description);
        void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
        void FireDisconnected(string address, int port, int statusCode, string description);
        void FireError(int errorCode, string description);
        /// <summary>
        /// The handler's answer goes into accept, the same pattern as the other authentication
        /// callbacks.
        /// </summary>
        void FireSSLServerAuthentication(string sourceAddress, int sourcePort, byte[] certEncoded , string certSubject, string certIssuer, string status , bool[] accept);
        void FireLog(int logLevel, string message, string logType);
        void FireSSLStatus(string message);
    }
    /// <summary>
    /// Single-method base contract; IConnectionHandler, IRecordSource, ICertificateStore,
    /// IKeyedEntryProvider and ISessionFactory all inherit it, so each of them must also supply
    /// ReadAllBytes.
    /// </summary>
    internal interface IByteSource {
        byte[] ReadAllBytes();
    }
    public interface IMessageEventListener : ISslEventListener {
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
        /// <summary>
        /// Reports an incoming message with a compression flag and its length as an int.
        /// </summary>
        void FireMessageIn(bool compressed, int messagelength);
    }
    /// <summary>
    /// Combines AsymmetricKey, IByteSource and IStateProvider, so an implementer must satisfy every
    /// member of all three in addition to GetHandler, which returns an EcPoint.
    /// </summary>
    internal interface IConnectionHandler : AsymmetricKey, IByteSource, IStateProvider {
        EcPoint GetHandler();
    }
    public interface ILogSink {
        void WriteLog(int level, string message);
    }
    /// <summary>
    /// Directory-access listener. Besides the per-request result callbacks it declares list events
    /// for groups, users and computers that pass names and descriptions as plain strings.
    /// </summary>
    public interface ILdapEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireResult(int messageId, string DN, int resultCode, string resultDescription);
        void FireSearchComplete(int messageId, string DN , int resultCode, string resultDescription);
        void FirePITrail(int direction, string description, string message);
        /// <summary>
        /// The handler can write into cancelSearch; the caller reads the array after each page to
        /// learn whether to go on.
        /// </summary>
        void FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch);
        void FireSearchResult(int messageId, string DN);
        void FireSearchResultReference(int messageId, string ldapUrl);
        /// <summary>
        /// Passes responseName as a string and responseValue as raw bytes together with the usual
        /// result fields.
        /// </summary>
        void FireExtendedResponse(int messageId, string DN , int resultCode, string resultDescription, string responseName, byte[] responseValue);
        void FireGroupList(string name, string description, string dn);
        void FireUserList(string name, string description, string lastLogon, string memberOf, string dn);
        void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount , string dn);
    }
    /// <summary>
    /// WriteRecord takes an index and exactly nine strings. A caller with fewer values must still
    /// pass nine arguments, for example null for the unused ones.
    /// </summary>
    public interface IFieldWriter {
        void SetField(string name, string value);
        void WriteRecord(int index, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9);
    }
    public interface IWebEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireLog(int logLevel, string message, string logType);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
    /// <summary>
    /// Every member returns void, so none of these operations hands back a return value. ListNames
    /// can return names only by writing into its array argument, and ReportError carries an error
    /// code and text.
    /// </summary>
    public interface IFileOperations {
        void DeleteFile(string path);
        void MakeDirectory(string path);
        /// <summary>
        /// CopyFile and AppendFile have the same four-parameter shape: source, destination, an
        /// options string and an overwrite flag.
        /// </summary>
        void CopyFile(string source, string destination, string options, bool overwrite);
        void RemoveDirectory(string path);
        void ListNames(string path, string[] names);
        void ChangeDirectory(string path);
        void GetFileInfo(string path);
        void CheckExists(string path);
        void MoveFile(string source, string destination);
        void AppendFile(string source, string destination, string options, bool overwrite);
        void RenameEntry(string oldName, string newName);
        void ReportError(int errorCode, string description);
    }
    public interface IProtocolCommands {
        void SendCommand(int code, string text);
        void SendResponse(int code, string text, string detail);
        void SendHeaders(string[] names, string[] values);
        void SendText(string text);
        /// <summary>
        /// The handler can set elements of flags, and the caller reads them after the call returns.
        /// </summary>
        void ProcessPayload(byte[] data, string value1, string value2, string value3, bool[] flags);
    }
    /// <summary>
    /// Numbering starts at 1, so default(BlockCipherMode), which is 0, matches no member; a field
    /// left unset holds 0 and falls to the default branch of any switch over the members. Values 1
    /// to 5 match System.Security.Cryptography.CipherMode (CBC=1 to CTS=5), so a cast between the
    /// two enums keeps those five. CTR=6 and XTS=7 have no counterpart there.
    /// </summary>
    public enum BlockCipherMode {
        CBC = 1,
        ECB = 2,
        OFB = 3,
        CFB = 4,
        CTS = 5,
        CTR = 6,
        XTS = 7,
    }
    /// <summary>
    /// Line-oriented connection listener. FireDataIn marks with EOL whether the bytes end a line,
    /// and FireReadyToSend signals that the connection is ready for more outgoing data.
    /// </summary>
    public interface ILineEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDataIn(byte[] text ,  bool EOL);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }
    public interface IBufferWriter {
        void WriteChunk(byte[] buffer, int offset, int count);
    }
    /// <summary>
    /// FireTransfer here adds an EOL flag, so its signature differs from the FireTransfer in the
    /// other listeners and a class implementing several of them needs a separate overload.
    /// </summary>
    public interface IPop3EventListener : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireHeader(string field, string value);
        /// <summary>
        /// Reports one message's number, unique id string and size as an int.
        /// </summary>
        void FireMessageList(int messageNumber, string messageUID , int messageSize);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireLog(int logLevel, string message, string logType);
    }
    /// <summary>
    /// Declares exactly the same three members as IDatagramSocketListener, but the two are distinct
    /// types. One method per signature in a class satisfies both, and FireDataIn also matches
    /// IUdpEventListener's.
    /// </summary>
    public interface IDatagramReceiver {
        void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }
    internal interface IEntryProvider {
        BigIntValue GetEntries();
    }
    /// <summary>
    /// SendMail takes two certificates, two strings, a list of strings, a byte array and a list of
    /// byte arrays in one call. Each argument is a reference, so the callee sees any change the
    /// caller makes to those lists during the call.
    /// </summary>
    internal interface IMailSender {
        void SendMail(Certificate2 firstCertificate, Certificate2 secondCertificate, string firstText, string secondText, System.Collections.Generic.List<string> textList, byte[] data, System.Collections.Generic.List<byte[]> dataList);
    }
    /// <summary>
    /// Terminal-session listener. FireDo, FireDont, FireWill and FireWont each pass a single int
    /// option code, and FireSubOption passes raw bytes.
    /// </summary>
    public interface ITelnetEventListener : ISslEventListener {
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
    /// Starts at 0, so default(DialogButtons) is OK. The six values run from 0 to 5.
    /// </summary>
    public enum DialogButtons {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }
    /// <summary>
    /// FireIPPacket passes fourteen arguments: addresses and ports, the header fields as ints, the
    /// payload bytes and a long timestamp.
    /// </summary>
    public interface IRawPacketListener {
        void FireIPAddress(string ipAddress);
        void FireError(int errorCode, string description);
        void FireIPPacket(string sourceAddress, int sourcePort, string destAddress, int destPort , int ipVersion, int TOS, int ID, int flags, int offset, int TTL, int checksum, int ipProtocol, byte[] payload, long timestamp);
    }
    /// <summary>
    /// Adds GetRecords to AsymmetricKey, IByteSource and IEntryProvider. Like GetEntries, it
    /// returns a BigIntValue.
    /// </summary>
    internal interface IRecordSource : AsymmetricKey, IByteSource, IEntryProvider {
        BigIntValue GetRecords();
    }
    /// <summary>
    /// The NativeBuffer field is embedded by value. Copying a TraceEndpoint copies Handle and
    /// NativeBuffer's five pointer-sized fields, not any memory they point to, so two copies can
    /// refer to the same native block.
    /// </summary>
    internal struct TraceEndpoint {
        public System.IntPtr Handle;
        public string Host;
        public string Address;
        public NativeBuffer Buffer;
        public int Port;
    }
    internal interface ITraceRouteListener {
        void FireError(int errorCode, string description);
        /// <summary>
        /// FireHop reports a hop number, the host address and a duration as an int; FireHopResolved
        /// later passes a status code and a host name for the same hop number.
        /// </summary>
        void FireHop(int hopNumber, string hostAddress , int duration);
        void FireHopResolved(int hopNumber, int statusCode , string hopHostName);
    }
    /// <summary>
    /// Three getters, each returning a BigIntValue. IRecordFactoryProvider hands out this interface
    /// through GetFactories.
    /// </summary>
    internal interface IRecordFactory {
        BigIntValue GetReader();
        BigIntValue GetWriter();
        BigIntValue GetSeeker();
    }
    /// <summary>
    /// WebDAV-style listener. FireDirList passes contentLength as a long and lastModified as a
    /// string, and FireResourceProperties passes the properties for a URI as one string.
    /// </summary>
    public interface IWebDavEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireDirList(string resourceURI, string displayName , string contentLanguage, long contentLength, string contentType , string lastModified);
        void FireResourceProperties(string resourceURI, string resourceProperties);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }
    /// <summary>
    /// Extends ISslEvents, which is a different type from ISslEventListener. Every event except
    /// FireConnectionRequest carries a connectionId; the request event carries the peer address and
    /// port, and the handler answers through accept.
    /// </summary>
    public interface IServerSessionListener : ISslEvents {
        void FireConnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireDataIn(string connectionId, byte[] text, bool EOL);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(string connectionId, int errorCode, string description);
        void FireReadyToSend(string connectionId);
    }
    /// <summary>
    /// Plain value struct. Copying it copies the handle, both FixedString fields and the port
    /// together.
    /// </summary>
    public struct ConnectionInfo {
        public System.IntPtr Handle;
        public FixedString LocalAddress;
        public FixedString RemoteAddress;
        public int Port;
    }
    /// <summary>
    /// Base TLS callbacks inherited by most listeners in this namespace. FireSSLStatus passes a
    /// message, and FireSSLServerAuthentication passes the server certificate so that the handler
    /// can decide.
    /// </summary>
    public interface ISslEventListener {
        void FireSSLStatus(string message);
        /// <summary>
        /// The handler receives the encoded certificate, subject, issuer and a status string, and
        /// writes its decision into accept for the caller to read.
        /// </summary>
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status , bool[] accept);
    }
    /// <summary>
    /// Session contract that must also implement Dispose. OpenSession and ConnectSecure share their
    /// first twelve parameters; OpenSession adds one more string, extra.
    /// </summary>
    internal interface IProtocolSession : System.IDisposable {
        void OpenSession(string host, int port, int timeout, int flags, Certificate2 certificate, CertificateHandle handle, Asn1Support.ObjectList objects, string user, int mode , string password, string domain, string options, string extra);
        void AttachListener(CertificateManager manager);
        void DeleteResource(string name);
        CertificateHandle OpenFile(string name);
        CertificateHandle WriteFile(string name, byte[] data);
        CertificateHandle CreateEntry(string name, string value);
        byte[] ReadFile(string name);
        Certificate2[] ListEntries(string name);
        System.IntPtr GetHandle();
        int GetStatusCode();
        string GetHeaderValue(string name);
        bool HasEntry(string name);
        string ResolveName(string name);
        AsymmetricKeyHandle OpenChannel(string name);
        string EncodeText(string name, byte[] data);
        AsymmetricKey OpenStream(string name, byte[] data);
        void SendMessage(byte[] data, string sender, string recipient, int flags);
        void ConnectSecure(string host, int port, int timeout, int flags, Certificate2 certificate, CertificateHandle handle, Asn1Support.ObjectList objects, string user, int mode , string password, string domain, string options);
        void SendPacket(int type, byte[] data, string target);
        void Disconnect();
        void SetHandle(System.IntPtr handle);
        /// <summary>
        /// Decodes count bytes starting at data[offset] using the named encoding and a flags value.
        /// </summary>
        string DecodeText(byte[] data, int offset, int count, int flags, string encoding);
        /// <summary>
        /// Returns a non-generic Hashtable, so keys and values come back as object and callers must
        /// cast them.
        /// </summary>
        System.Collections.Hashtable GetProperties();
    }
    public interface ITransferEventListener : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireLog(int logLevel, string message, string logType);
    }
    /// <summary>
    /// Chat-style listener covering presence, subscription requests, IQ stanzas, buddy updates and
    /// file transfers, each transfer identified by a fileId string.
    /// </summary>
    public interface IInstantMessageListener : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireReadyToSend();
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string pi);
        void FireMessageIn(string messageId, string from, string domain, string resource, int messageType , string subject, string messageThread, string messageText, string messageHTML , string other);
        void FirePresence(string user, string domain, string resource, int availability, string status);
        void FireSubscriptionRequest(string from, string domain, bool[] accept);
        void FireIQ(string iq, string id, string from , string iqType, bool[] ignore);
        void FireSync();
        void FireBuddyUpdate(int buddyIdx);
        /// <summary>
        /// filename is a string array and accept a bool array, so the handler can change the file
        /// name and accept or refuse the transfer before the caller continues.
        /// </summary>
        void FireStartTransfer(int direction, string fileId , string user, string domain, string resource , string[] filename, string datetime, long size, bool[] accept);
        /// <summary>
        /// The handler can set cancel during a progress report; the caller reads it after the call.
        /// </summary>
        void FireTransfer(int direction, string fileId , string filename, long bytesTransferred, int percentDone , byte[] text, bool[] cancel);
        void FireEndTransfer(int direction, string fileId , string filename, bool success);
    }
    /// <summary>
    /// Adds entity, entry and property events to an HTTP-style event set. FireProperty reports
    /// whether a property is nullable.
    /// </summary>
    public interface IODataEventListener : ISslEventListener {
        void FireEntity(string name);
        void FireEntry(string id, string title, string summary, string ETag);
        void FireProperty(string name, string typeName, bool nullable);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStartTransfer(int direction);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
    /// <summary>
    /// A C# struct gets sequential layout by default, so the MarshalAs attributes below decide how
    /// each field is laid out when the struct is marshaled to native memory.
    /// </summary>
    public struct FindFileData {
        public System.IntPtr Reserved;
        public int Attributes;
        /// <summary>
        /// FileName is marshaled as an inline buffer of 260 characters, so at most 259 characters
        /// plus a terminating null fit and longer names are cut off.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=260)]
        public string FileName;
        /// <summary>
        /// AlternateFileName likewise becomes an inline 132-character buffer.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=132)]
        public string AlternateFileName;
        public int Flags;
        /// <summary>
        /// Signature is marshaled as an inline block of 8 bytes.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=8)]
        public byte[] Signature;
        public int CreationTime;
        public int AccessTime;
        public int WriteTime;
        public System.IntPtr Handle;
        /// <summary>
        /// The five ConnectionInfo fields are nested by value, so each one adds its handle, two
        /// FixedString fields and port to the struct's size.
        /// </summary>
        public ConnectionInfo Created;
        public ConnectionInfo Accessed;
        public ConnectionInfo Modified;
        public bool IsDirectory;
        public ConnectionInfo Owner;
        public ConnectionInfo Group;
        public int Mode;
        public int Size;
    }
    /// <summary>
    /// SetCipherParams takes the framework's CipherMode and PaddingMode rather than
    /// BlockCipherMode. CipherMode has no CTR or XTS member, so those two modes have no direct
    /// value in this parameter.
    /// </summary>
    public interface ISymmetricCipher {
        void SetCipherParams(string algorithm, byte[] key, byte[] iv , bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding , string options);
        /// <summary>
        /// EncryptBlock and DecryptBlock work on count bytes starting at data[offset]; final marks
        /// the last call of a sequence.
        /// </summary>
        byte[] EncryptBlock(byte[] data, int offset, int count, bool final);
        byte[] DecryptBlock(byte[] data, int offset, int count, bool final);
        /// <summary>
        /// Unlike the other members, this one writes into a caller-supplied output array instead of
        /// returning a new one.
        /// </summary>
        void EncryptInto(byte[] data, int offset, byte[] output, bool final);
        byte[] EncryptPadded(byte[] data, int offset, int count, bool final);
        byte[] DecryptPadded(byte[] data, int offset, int count, bool final);
    }
    /// <summary>
    /// Declares the same members as IHttpEventListener except FireContactDetails.
    /// </summary>
    public interface IHttpRequestEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }
    public interface IMimePartListener {
        void FireProgress(int percentDone);
        void FireError(int errorCode, string description);
        /// <summary>
        /// Passes a header for the part at partIndex, with the value as raw bytes rather than a
        /// string.
        /// </summary>
        void FireHeader(int partIndex, string field, byte[] value);
    }
    /// <summary>
    /// Combines ISocketConnection, AsymmetricKeyHandle, IByteSource and IEntryProvider, and adds
    /// six getters that each return a BigIntValue.
    /// </summary>
    internal interface ICertificateStore : ISocketConnection, AsymmetricKeyHandle, IByteSource, IEntryProvider {
        BigIntValue GetCertificate();
        BigIntValue GetPrivateKey();
        BigIntValue GetChain();
        BigIntValue GetStore();
        BigIntValue GetRoot();
        BigIntValue GetIssuer();
    }
    public interface IUploadEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        /// <summary>
        /// FireUploadProgress passes only a percentage, separate from the byte counts that
        /// FireTransfer reports.
        /// </summary>
        void FireUploadProgress(int percentDone);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }
    /// <summary>
    /// None is 0, so an unset UserChoice reads as None. The real answers run from 1 to 7.
    /// </summary>
    public enum UserChoice {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }
    public interface IProtocolResponseSink {
        void HandleStatus(int code, string text);
        void HandleHeader(int code, string name, string value, bool flag, string text1 , string text2, string text3);
        void HandleCode(int code, int value);
        void HandleData(byte[] data, string name, byte[] extra, string text, int offset , int count);
        /// <summary>
        /// output is passed by ref, so the handler can replace the caller's array with a new one,
        /// not just change its contents.
        /// </summary>
        void HandleResponse(byte[] data, string name, byte[] extra, int code, System.Collections.Hashtable properties , ref byte[] output);
    }
    public interface IProgressErrorListener {
        void FireError(int errorCode, string description);
        void FireProgress(int percentDone);
    }
    public interface IStatusSink {
        void ReportStatus(int code, string message);
        void ReportWarning(int code, string message);
        void ReportDetail(int code, string message, string detail);
    }
    internal interface ILengthProvider {
        long GetLength();
    }
    /// <summary>
    /// Connection and progress events only; this listener does not extend ISslEventListener.
    /// </summary>
    public interface IProgressListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireProgress(int percentDone);
    }
    /// <summary>
    /// Fill writes count bytes from buffer[offset], Drain returns bytes as an array, and
    /// GetAvailable reports a long count.
    /// </summary>
    internal interface IStreamBuffer {
        void Fill(byte[] buffer, int offset, int count);
        byte[] Drain();
        long GetAvailable();
    }
    public interface ICertificateEventListener {
        /// <summary>
        /// Reports one certificate in a chain, with trustStatus and trustInfo as plain ints whose
        /// meaning this interface does not define.
        /// </summary>
        void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer , string certSerialNumber, int trustStatus, int trustInfo);
        /// <summary>
        /// hasPrivateKey tells the handler whether a private key goes with the listed certificate.
        /// </summary>
        void FireCertList(byte[] certEncoded, string certSubject, string certIssuer , string certSerialNumber, bool hasPrivateKey);
        /// <summary>
        /// Reports a key container name, a key type, an algorithm id string and a key length as an
        /// int.
        /// </summary>
        void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
        void FireError(int errorCode, string description);
        void FireStoreList(string certStore);
        void FireLog(int logLevel, string message, string logType);
    }
    internal interface IStateProvider {
        EcDomainParameters GetStateHolder();
    }
    /// <summary>
    /// FireProgress passes bytesTransferred and totalBytes as longs next to an int percentDone.
    /// Nothing here ties the percentage to the two counts, so the caller decides how it is
    /// computed.
    /// </summary>
    public interface ITransferProgressListener : ISslEventListener {
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireLog(int logLevel, string message, string logType);
        void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
    /// <summary>
    /// Maps one object to another. Argument and result are untyped, so callers must cast the
    /// result.
    /// </summary>
    internal delegate object ObjectTransform(object o);
    /// <summary>
    /// Streaming-parser callbacks for element boundaries, text and whitespace, plus FireJSON, which
    /// passes a single text string.
    /// </summary>
    public interface IXmlContentHandler {
        void FireError(int errorCode, string description);
        void FireCharacters(string text);
        void FireEndElement(string element);
        void FireIgnorableWhitespace(string text);
        void FireStartElement(string element);
        void FireJSON(string text);
        void FireStartDocument();
        void FireEndDocument();
    }
    public interface IDescriptiveProps {
        string[] GetDescriptiveProps();
        /// <summary>
        /// Reports whether the object should be serialized, alongside a list of descriptive
        /// property names.
        /// </summary>
        bool GetShouldSerialize();
    }
    /// <summary>
    /// Internal state toggle with start, stop, push and clear operations. The interface itself
    /// keeps no flag, so what IsActive returns is up to the implementer.
    /// </summary>
    internal interface IConnectionState {
        bool IsActive();
        void SetActive(bool active);
        void Start();
        void Stop();
        void Push(byte[] data);
        void ClearState();
    }
    /// <summary>
    /// Client session with one setter per setting. SetCallback takes an ISocketChannel and
    /// SetHandler a SessionCache, so the session receives those collaborators from outside instead
    /// of creating them.
    /// </summary>
    internal interface IClientSession {
        bool IsOpen();
        int ReadBytes(byte[] buffer, int offset, int count);
        void WriteRange(byte[] buffer, int offset, int count);
        void WriteBlock(byte[] buffer, int offset, int count, int flags);
        object GetState();
        object GetContext();
        System.Collections.Hashtable GetOptions();
        void SetCallback(ISocketChannel channel);
        void SetUser(string user);
        void SetPassword(string password);
        void SetSecure(bool secure);
        void SetSource(Certificate2 certificate);
        void SetState(object state);
        void SetTimeoutValue(int timeout);
        void SetHandler(SessionCache cache);
        void SetCompression(bool compression);
        void SetDebugMode(bool debug);
        void SetHost(string host);
        void SetTag(object tag);
        void ResetSession();
        void SetRequireTls(bool requireTls);
    }
    public interface IWebSocketEventListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        /// <summary>
        /// FireDataIn passes a format code and the bytes, with EOM and EOL flags marking message
        /// and line ends.
        /// </summary>
        void FireDataIn(int dataFormat, byte[] text, bool EOM , bool EOL);
        /// <summary>
        /// response tells the handler whether the payload belongs to a reply to a ping rather than
        /// a new ping.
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
    /// Key operations built on CurveParameters. GenerateKey takes a size and returns the new key,
    /// while SetKey and GetKey exchange a key with the provider.
    /// </summary>
    internal interface ICryptoProvider {
        void SetKey(CurveParameters key);
        void ResetState();
        CurveParameters GetKey();
        CurveParameters GenerateKey(int size);
        void SetKeySize(int size);
        byte[] Sign(byte[] data);
        bool VerifySignature(byte[] data, byte[] signature);
        byte[] EncryptData(byte[] data, bool encrypt, byte[] extra);
        bool VerifyHash(byte[] hash, byte[] signature, bool flag , byte[] extra);
        /// <summary>
        /// WrapKey and DeriveKey take a key plus several byte arrays; DeriveKey also takes an
        /// algorithm name.
        /// </summary>
        byte[] WrapKey(CurveParameters key, int size, byte[] data1 , byte[] data2, byte[] data3);
        byte[] DeriveKey(CurveParameters key, string algorithm, byte[] data1 , byte[] data2, byte[] data3, byte[] data4 , byte[] data5);
    }
    /// <summary>
    /// Embeds an IntRange by value next to its own Offset and Length, so copying a ReadBuffer
    /// copies all four ints.
    /// </summary>
    internal struct ReadBuffer {
        public IntRange Range;
        public int Offset;
        public int Length;
    }
    /// <summary>
    /// Plain carrier for one fragment: a last-fragment flag, index, total, payload and checksum.
    /// The default value has IsLast false, both counts zero and both arrays null.
    /// </summary>
    internal struct FragmentState {
        public bool IsLast;
        public int Index;
        public int Total;
        public byte[] Payload;
        public byte[] Checksum;
    }
    /// <summary>
    /// Every member except FinishMessage takes the PeerConnection first, so one listener can tell
    /// apart the connections a message arrives from.
    /// </summary>
    internal interface IMailMessageListener {
        void NoteAttachment(PeerConnection connection, int index, string text);
        void NoteBody(PeerConnection connection, int index, string text);
        void NoteRaw(PeerConnection connection, byte[] data);
        void NoteHeader(PeerConnection connection, byte[] data);
        void FinishMessage();
        void NoteAddress(PeerConnection connection, int index, string name, string address);
        void NoteHeaderLine(PeerConnection connection, int index, string line);
        void NoteSubject(PeerConnection connection, string subject);
        /// <summary>
        /// Passes raw bytes, three strings and a flags array that the handler can write into.
        /// </summary>
        void NoteParts(PeerConnection connection, byte[] data, string text1 , string text2, string text3 , bool[] flags);
    }
    internal interface IRecordFactoryProvider {
        IRecordFactory GetFactories();
    }
    internal interface ICountProvider {
        int GetCount();
    }
    public interface IDnsEventListener {
        void FireError(int errorCode, string description);
        /// <summary>
        /// Passes one response with the request id, domain, mail server, precedence, time-to-live,
        /// status and whether the answer is authoritative.
        /// </summary>
        void FireResponse(int requestId, string domain, string mailServer , int precedence, int timeToLive, int statusCode , string description, bool authoritative);
    }
    public interface IBufferSink {
        void AppendRaw(byte[] data);
        void AppendEncoded(byte[] data);
        void SetError(int code, string description);
    }
    public interface ISmsEventListener : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireReadyToSend();
        void FireError(int errorCode, string description);
        /// <summary>
        /// responseErrorCode is an int array, so the handler can set an error code for the caller
        /// to send back. messagePart and messagePartCount number a multi-part message.
        /// </summary>
        void FireMessageIn(string sourceAddress, string scheduleDeliveryTime , string validityPeriod, string message, int messagePart, int messagePartCount, int messagePartReference , string destinationAddress, int[] responseErrorCode);
        void FireMessageStatus(string messageId, int messageState , int messageError, string finalDate);
        /// <summary>
        /// Passes a raw PDU byte array together with its decoded command fields.
        /// </summary>
        void FirePITrail(int direction, byte[] PDU, int commandLength, int commandId , string commandDescription, string commandStatus, int sequenceNumber);
    }
    /// <summary>
    /// Combines IRecordFactoryProvider, AsymmetricKey and IByteSource, and adds GetKeyedEntries,
    /// which returns a BigIntValue.
    /// </summary>
    internal interface IKeyedEntryProvider : IRecordFactoryProvider, AsymmetricKey, IByteSource {
        BigIntValue GetKeyedEntries();
    }
    /// <summary>
    /// FireError(int, string) has the same signature in many listeners here, so one public method
    /// in a class implements it for all of them at once.
    /// </summary>
    public interface IErrorListener {
        void FireError(int errorCode, string description);
    }
    /// <summary>
    /// Combines AsymmetricKeyHandle, IByteSource and IStateProvider. CreateSession returns a
    /// BigIntValue.
    /// </summary>
    internal interface ISessionFactory : AsymmetricKeyHandle, IByteSource, IStateProvider {
        BigIntValue CreateSession();
    }
    /// <summary>
    /// Update takes an algorithm name with the data, UpdateRange takes a slice with a final flag,
    /// and CompleteDigest precedes GetDigest in the member list.
    /// </summary>
    public interface IMessageDigest {
        void Update(string algorithm, byte[] data);
        void UpdateRange(byte[] data, int offset, int count, bool final);
        void CompleteDigest();
        byte[] GetDigest();
    }
    /// <summary>
    /// Works with the framework's RSAParameters struct, which can hold private as well as public
    /// components. Encrypt, Decrypt, Sign and VerifySignature pass the hash algorithm and padding
    /// as strings.
    /// </summary>
    public interface IRsaProvider {
        void ImportParameters(System.Security.Cryptography.RSAParameters parameters);
        void GenerateKeyPair();
        System.Security.Cryptography.RSAParameters GetParameters();
        System.Security.Cryptography.RSAParameters GetParametersForSize(int size);
        byte[] Encrypt(byte[] data, bool flag, byte[] label, string hashAlgorithm , string padding);
        byte[] Decrypt(byte[] data, bool flag, byte[] label, string hashAlgorithm, string padding);
        byte[] Sign(byte[] data, string hashAlgorithm, bool flag, string padding, int saltLength , bool hashed);
        bool VerifySignature(byte[] data, byte[] signature, string hashAlgorithm, bool flag, string padding , int saltLength, bool hashed);
    }
    public interface IXmlParserListener {
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireError(int errorCode, string description);
        /// <summary>
        /// value is a string array, so the handler can supply the entity's replacement text for the
        /// parser to read after the call.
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
    /// All five fields are IntPtr, so the struct takes 20 bytes in a 32-bit process and 40 bytes in
    /// a 64-bit one.
    /// </summary>
    internal struct NativeBuffer {
        public System.IntPtr Pointer;
        public System.IntPtr Length;
        public System.IntPtr Capacity;
        public System.IntPtr Offset;
        public System.IntPtr Reserved;
    }
    public interface IHttpTransferListener : ISslEventListener {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireStartTransfer(int direction);
        /// <summary>
        /// FireTransfer here passes only the counts and no byte array, unlike the HTTP listeners
        /// above.
        /// </summary>
        void FireTransfer(int direction, long bytesTransferred, int percentDone);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
    }
    internal interface IBytesWriter {
        void WriteBytesRange(byte[] buffer, int offset, int count);
    }
    /// <summary>
    /// Declares its own TLS callbacks with remote address and port instead of extending
    /// ISslEventListener, so their signatures differ from the base pair.
    /// </summary>
    public interface ISslTunnelListener {
        void FireError(int errorCode, string description);
        void FireResponse(int requestId, string domain, int statusCode , string description, bool authoritative);
        void FireLog(int logLevel, string message, string logType);
        void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded , string certSubject, string certIssuer, string status , bool[] accept);
        void FireSSLStatus(string remoteAddress, int remotePort, string message);
    }
    public interface IShellEventListener : ISslEventListener {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireLaunchBrowser(string[] URL, string[] command);
        void FireLog(int logLevel, string message, string logType);
    }
    /// <summary>
    /// Syslog-style listener. FirePacketIn passes eleven arguments, including the raw packet and a
    /// conforms flag, and both the server and client authentication callbacks let the handler
    /// answer through accept.
    /// </summary>
    public interface ISyslogEventListener {
        void FireError(int errorCode, string description);
        void FirePacketIn(int facilityCode, string facility, int severityCode , string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort);
        void FireConnected(string remoteAddress, int remotePort, int statusCode , string description);
        void FireDisconnected(string remoteAddress, int remotePort, int statusCode , string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded , string certSubject, string certIssuer, string status , bool[] accept);
        void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded , string certSubject, string certIssuer, string status , bool[] accept);
        void FireSSLStatus(string remoteAddress, int remotePort, string message);
    }
    public interface IDatagramSocketListener {
        void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }
    /// <summary>
    /// Each credential has its own setter, and Login and Logout take no arguments, so they rely on
    /// whatever values were sent before.
    /// </summary>
    public interface IAuthenticationCommands {
        void SendUsername(string username);
        void SendPassword(string password);
        void SendDomain(string domain);
        void SendToken(string token);
        void Login();
        void Logout();
    }
    internal interface IMessageReceiver {
        /// <summary>
        /// Passes a message type, subtype, payload, an int checksum and the source address in one
        /// call.
        /// </summary>
        void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress);
        void FireError(int errorCode, string description);
        void FireReadyToSend();
    }
    /// <summary>
    /// Offers text, binary and composite writes plus Commit, which takes no arguments and so acts
    /// on whatever was written before.
    /// </summary>
    internal interface IPacketWriter {
        void WriteCommand(int code, string text);
        void WriteResponse(int code, string text);
        void WriteData(byte[] data);
        void WriteRaw(byte[] data);
        void Commit();
        void WriteStatus(int code, string text, string detail);
        void WriteText(string text);
        void WriteMessage(byte[] data, string text1, string text2, string text3, bool[] flags);
    }
}
