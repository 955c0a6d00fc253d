/*
 * Declares the contracts shared across this namespace, plus a few small types. Event interfaces
 * use Fire methods to pass status codes, descriptions, transfer counts, log lines and certificate
 * data to a handler. Many of them inherit ISslEvents2 for their SSL callbacks and add their own
 * protocol's callbacks on top. Service interfaces such as IMessageChannel, IStreamSink and
 * ISettingsAccessor refer to one another through their parameters. The structs SocketInfo,
 * NetAddress and FixedString16 nest so that marshalling lays their strings out as fixed-size
 * inline character buffers. No method bodies appear here, so all behaviour belongs to the
 * implementers.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace App.Cryptography
{
	/// <summary>
	/// FireDNSCacheEntry reports one record per call, carrying its type, time to live, data length
	/// and section together with its value and extra info.
	/// </summary>
	public interface IDnsLookupEvents
	{
		void FireError(int errorCode, string description);
		void FireRequestComplete(int requestId, int statusCode, string description);
		void FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo);
	}

	/// <summary>
	/// The three transfer callbacks mark the start of a transfer, each chunk and the end, all keyed
	/// by direction. FireTransfer carries the running byte count and percent along with the chunk's
	/// bytes.
	/// </summary>
	public interface ITransferEvents : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}

	/// <summary>
	/// CBC through CTS use the same numbers as System.Security.Cryptography.CipherMode, so a cast
	/// between the two enums keeps those five modes. CTR and XTS have no counterpart there. No
	/// member is 0, so default(CipherMode2) names no mode.
	/// </summary>
	public enum CipherMode2 : int
	{
		CBC = 1,
		ECB = 2,
		OFB = 3,
		CFB = 4,
		CTS = 5,
		CTR = 6,
		XTS = 7,
	}

	/// <summary>
	/// FireDataIn passes the message type, subtype and checksum as separate ints next to the raw
	/// bytes and the source address.
	/// </summary>
	internal interface IMessageEvents
	{
		void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}

	internal interface ISizeProvider
	{
		int GetSize();
	}

	/// <summary>
	/// FireOPMLHeader and FireOPMLOutline have the same parameter lists as ILogSink.AddHeader and
	/// AddOutline, so a handler can forward them one to one.
	/// </summary>
	public interface IHttpEvents : ISslEvents2
	{
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string @field, string value);
		/// <summary>
		/// Because accept is an array, an implementation can write into its element and the caller
		/// can read that value after the call returns. The other array parameters in this namespace
		/// work the same way.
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
	/// SendRequest and SendExtendedRequest share one signature, so only the method chosen tells a
	/// receiver which kind of request it got.
	/// </summary>
	public interface ICommandSink
	{
		void SendCommand(string command);
		void SendReply(string reply);
		void SendRequest(string first, string second, string third, bool flag);
		void SetTarget(string target);
		void SendCommandWithArgs(string command, string[] args);
		void SetPath(string path);
		void SetMode(string mode);
		void SetOption(string option);
		void SetHeader(string name, string value);
		void SendExtendedRequest(string first, string second, string third, bool flag);
		void SetProperty(string name, string value);
	}

	/// <summary>
	/// As a struct, a QueueEntry is copied on assignment. Changing a field of a copy read out of a
	/// collection leaves the stored entry unchanged.
	/// </summary>
	internal struct QueueEntry
	{
		public IntPair Range;
		public int Index;
		public int Count;
	}

	/// <summary>
	/// Every callback except FireError and FireConnectionRequest is keyed by a connectionId string,
	/// which lets one handler follow many connections at once.
	/// </summary>
	public interface IServerEvents
	{
		void FireConnected(string connectionId, int statusCode, string description);
		/// <summary>
		/// FireConnectionRequest passes the remote host and port, the filename, mode and operation
		/// before the handler fills accept.
		/// </summary>
		void FireConnectionRequest(string remoteHost, int remotePort, string filename, string mode, int operation, bool[] accept);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireStartTransfer(string connectionId, int direction);
		void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(string connectionId, int direction);
		void FireLog(string connectionId, int logLevel, string message, string logType);
	}

	/// <summary>
	/// Holds a raw socket handle as an IntPtr. Nothing in this struct releases it, so copying the
	/// struct only copies the handle value.
	/// </summary>
	internal struct ConnectionInfo
	{
		public IntPtr socketHandle;
		public string remoteHost;
		public string localHost;
		public NativeHandles endpoint;
		public int port;
	}

	/// <summary>
	/// A plain pair of ints with no meaning attached beyond its two fields. QueueEntry.Range is
	/// one.
	/// </summary>
	internal struct IntPair
	{
		public int first;
		public int second;
	}

	internal interface IHandleProvider
	{
		BigNumber GetHandle();
	}

	/// <summary>
	/// Has the same Write signature as the internal IByteWriter, so one class can implement both
	/// with a single method.
	/// </summary>
	public interface IByteSink
	{
		void Write(byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// Inherits ISslEvents rather than ISslEvents2, and its callbacks take a connectionId just as
	/// ISslEvents' own methods do.
	/// </summary>
	public interface IWebSocketEvents : ISslEvents
	{
		/// <summary>
		/// protocol, statusCode and responseHeaders are arrays that a handler can write into to
		/// shape its reply to the open request.
		/// </summary>
		void FireWebSocketOpenRequest(string connectionId, string requestURI, string host, string origin, string[] protocol, string extensions, string requestHeaders, int[] statusCode, string[] responseHeaders);
		void FireConnected(string connectionId);
		/// <summary>
		/// isEOM and EOL are reported apart from the payload, so a handler can join fragments into
		/// whole messages or lines.
		/// </summary>
		void FireDataIn(string connectionId, int type, byte[] text, bool isEOM, bool EOL);
		void FirePing(string connectionId, byte[] payload, bool response);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireError(string connectionId, int errorCode, string description);
		void FireReadyToSend(string connectionId);
		void FireLog(string connectionId, int logLevel, string message, string logType);
	}

	/// <summary>
	/// FireTransfer here adds an EOL flag to the usual direction, count, percent and bytes.
	/// </summary>
	public interface INewsEvents : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireGroupList(string group, long firstArticle, long lastArticle, bool canPost);
		void FireGroupOverview(long articleNumber, string subject, string from, string articleDate, string messageId, string references, long articleSize, long articleLines, string otherHeaders);
		void FireGroupSearch(long articleNumber, string header);
		void FireHeader(string @field, string value);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}

	public interface IDnsResponseEvents
	{
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative);
	}

	/// <summary>
	/// Combines four provider contracts, which bring in GetHandle from IHandleProvider and
	/// GetPayload from IPayloadSource, with six BigNumber getters. GetFirst to GetThird share their
	/// names with IHandleFactory, so a class implementing both satisfies them with one method each.
	/// </summary>
	internal interface IProviderSet : ISecureHandleProvider, IWritable, IPayloadSource, IHandleProvider
	{
		BigNumber GetFirst();
		BigNumber GetSecond();
		BigNumber GetThird();
		BigNumber GetFourth();
		BigNumber GetFifth();
		BigNumber GetSixth();
	}

	/// <summary>
	/// When marshalled, Value becomes an inline buffer of 16 characters that includes the
	/// terminator, so at most 15 characters survive and longer strings are cut.
	/// </summary>
	public struct FixedString16
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string Value;
	}

	/// <summary>
	/// C# structs lay out their fields sequentially by default, so the field order here sets the
	/// marshalled layout. Five NetAddress fields are embedded inline, each carrying two
	/// FixedString16 buffers.
	/// </summary>
	public struct SocketInfo
	{
		public IntPtr handle;
		public int version;
		/// <summary>
		/// Marshalled as a 260-character inline buffer with room for the terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string description;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
		public string systemStatus;
		public int state;
		/// <summary>
		/// reserved takes exactly 8 inline bytes in the marshalled layout.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] reserved;
		public int maxSockets;
		public int maxDatagramSize;
		public int flags;
		public IntPtr vendorInfo;
		public NetAddress localAddress;
		public NetAddress remoteAddress;
		public NetAddress gatewayAddress;
		/// <summary>
		/// By default a bool field in a marshalled struct takes four bytes, as a Win32 BOOL.
		/// </summary>
		public bool isActive;
		public NetAddress primaryAddress;
		public NetAddress secondaryAddress;
		public int timeout;
		public int retryCount;
	}

	/// <summary>
	/// Its SetSink takes an IStreamSink, and ISettingsAccessor.SetChannel takes an IMessageChannel,
	/// which links these three contracts.
	/// </summary>
	internal interface IMessageChannel
	{
		bool IsConnected();
		int Receive(byte[] buffer, int offset, int count);
		void Send(byte[] buffer, int offset, int count);
		/// <summary>
		/// The flags overload adds an int to the offset and count form, and ISettingsAccessor's
		/// Send follows the same overloads.
		/// </summary>
		void Send(byte[] buffer, int offset, int count, int flags);
		object GetState();
		object GetContext();
		Hashtable GetProperties();
		void SetSink(IStreamSink sink);
		void SetHost(string host);
		void SetLocalHost(string host);
		void SetBlocking(bool blocking);
		void SetEntry(DataEntry entry);
		void SetState(object state);
		void SetTimeout(int timeout);
		void SetStateObject(StateObject state);
		void SetKeepAlive(bool keepAlive);
		void SetSecure(bool secure);
		void SetName(string name);
		void SetContext(object context);
		void Close();
		void SetLinger(bool linger);
	}

	public interface IDirectoryEvents : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireExpand(string address);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}

	/// <summary>
	/// The numbers 1 to 7 follow the usual message-box result codes, with None as 0 for no answer.
	/// </summary>
	public enum MessageResponse : int
	{
		None = 0,
		OK = 1,
		Cancel = 2,
		Abort = 3,
		Retry = 4,
		Ignore = 5,
		Yes = 6,
		No = 7,
	}

	/// <summary>
	/// FireDataIn passes each whole datagram with its source address and port.
	/// </summary>
	public interface IDatagramEvents
	{
		void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}

	internal interface IEchoEvents
	{
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime);
	}

	/// <summary>
	/// FireDo, FireDont, FireWill and FireWont cover the four option-negotiation verbs of Telnet
	/// and carry the option code. FireSubOption carries the raw sub-option bytes.
	/// </summary>
	public interface ITelnetEvents : ISslEvents2
	{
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
	/// Unlike the other HTTP contracts, this one has FireDataIn with a dataFormat and EOM and EOL
	/// flags, and FirePing with a payload and a response flag.
	/// </summary>
	public interface IHttpClientEvents : ISslEvents2
	{
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL);
		void FirePing(byte[] payload, bool response);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireHeader(string @field, string value);
		void FireReadyToSend();
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireLog(int logLevel, string message, string logType);
	}

	internal interface IDialerEvents
	{
		void FireConnectedEntry(object handle, string entry, string deviceName, string deviceType, string statusDescription);
		void FireDevice(string deviceName, string deviceType);
		void FireError(int errorCode, string description);
		void FirePhonebookEntry(string entry);
		void FireStatus(int operation, int statusCode, string operationDescription, string statusDescription);
	}

	/// <summary>
	/// Holds the single FireError signature that most event contracts here declare again word for
	/// word.
	/// </summary>
	public interface IErrorEvents
	{
		void FireError(int errorCode, string description);
	}

	public interface IPop3Events : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string @field, string value);
		void FireMessageList(int messageNumber, string messageUID, int messageSize);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}

	/// <summary>
	/// Mirrors the OPML callbacks of IHttpEvents, field for field.
	/// </summary>
	public interface ILogSink
	{
		void AddHeader(string @field, string value);
		void AddOutline(int level, string text, string typeName, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttrs);
	}

	public interface IHttpServerEvents : ISslEvents2
	{
		/// <summary>
		/// responseHeaders and responseBody are arrays, so the handler can write into them the
		/// reply for the requested path and query.
		/// </summary>
		void FireReturnURL(string URLPath, string queryString, string[] responseHeaders, string[] responseBody);
		/// <summary>
		/// Both URL and command are arrays, so the handler can read or replace them.
		/// </summary>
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
	/// Takes its transfer, progress, header and log callbacks from IProgressTransferEvents, which
	/// already inherits ISslEvents2, and adds fragment and part-list callbacks.
	/// </summary>
	public interface IMultipartEvents : IStorageListEvents, IProgressTransferEvents, ISslEvents2
	{
		/// <summary>
		/// interrupt is an array, so the handler can set it while reporting a finished fragment out
		/// of fragmentCount.
		/// </summary>
		void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt);
		void FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName);
	}

	internal interface IResultProvider
	{
		ResultSet GetResults();
	}

	/// <summary>
	/// Covers the parse callbacks for elements, prefix mappings, text, comments, processing
	/// instructions and special sections. FireStartElement and FireEndElement both carry an isEmpty
	/// flag.
	/// </summary>
	public interface IXmlEvents
	{
		void FireCharacters(string text);
		void FireComment(string text);
		void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
		void FireEndPrefixMapping(string prefix);
		void FireError(int errorCode, string description);
		/// <summary>
		/// value is an array, so the handler can supply the text for the named entity.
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
	/// Pairs the Start, Stop and Reset controls with an active flag and a Feed method that takes a
	/// byte array.
	/// </summary>
	internal interface IStreamControl
	{
		bool IsActive();
		void SetActive(bool active);
		void Start();
		void Stop();
		void Feed(byte[] data);
		void Reset();
	}

	/// <summary>
	/// Output from a process comes in two callbacks, standard output and standard error, each with
	/// an EOL flag.
	/// </summary>
	public interface IProcessEvents
	{
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireStderr(byte[] text, bool EOL);
		void FireStdout(byte[] text, bool EOL);
	}

	/// <summary>
	/// Gathers get and set pairs for connection settings together with actions and On callbacks.
	/// The actions include connect, send, queue and shutdown, and every On callback that reports a
	/// failure takes an AtomException.
	/// </summary>
	internal interface ISettingsAccessor
	{
		object GetOwner();
		void SetOwner(object owner);
		string GetRemoteHost();
		void SetRemoteHost(string host);
		int GetRemotePort();
		void SetRemotePort(int port);
		string GetLocalHost();
		void SetLocalHost(string host);
		int GetLocalPort();
		void SetLocalPort(int port);
		bool IsConnected();
		bool GetKeepAlive();
		void SetKeepAlive(bool value);
		bool GetLinger();
		void SetLinger(bool value);
		/// <summary>
		/// The timeout here is a long, while IMessageChannel.SetTimeout and
		/// IChannelControl.SetTimeout take an int.
		/// </summary>
		long GetTimeout();
		void SetTimeout(long value);
		bool GetNoDelay();
		void SetNoDelay(bool value);
		bool GetReuseAddress();
		void SetReuseAddress(bool value);
		bool GetBroadcast();
		void SetBroadcast(bool value);
		int GetSendBufferSize();
		void SetSendBufferSize(int value);
		bool GetSecure();
		void SetSecure(bool value);
		int GetReceiveBufferSize();
		void SetReceiveBufferSize(int value);
		bool GetBlocking();
		void SetBlocking(bool value);
		bool GetAutoFlush();
		void SetAutoFlush(bool value);
		int GetTtl();
		void SetTtl(int value);
		bool GetDontRoute();
		void SetDontRoute(bool value);
		bool GetOutOfBandInline();
		void SetOutOfBandInline(bool value);
		bool GetIPv6();
		void SetIPv6(bool value);
		int GetMaxLineLength();
		void SetMaxLineLength(int value);
		int GetConnectTimeout();
		void SetConnectTimeout(int value);
		int GetKeepAliveTime();
		void SetKeepAliveTime(int value);
		int GetKeepAliveInterval();
		void SetKeepAliveInterval(int value);
		byte[] GetEndOfLine();
		void SetEndOfLine(byte[] value);
		int GetFamily();
		void SetFamily(int value);
		bool GetAcceptData();
		void SetAcceptData(bool value);
		bool GetUseConnection();
		void SetUseConnection(bool value);
		bool GetSingleLineMode();
		void SetSingleLineMode(bool value);
		bool GetAbortOnError();
		void SetAbortOnError(bool value);
		bool GetTrace();
		void SetTrace(bool value);
		void Connect();
		void Disconnect(bool force);
		void Shutdown(bool send, bool receive);
		void Send(byte[] data);
		void Send(byte[] buffer, int offset, int count);
		void Send(byte[] buffer, int offset, int count, int flags);
		int GetBytesPending();
		void Queue(byte[] data);
		void FlushQueue();
		/// <summary>
		/// SetChannel, GetChannel and ResetChannel manage the IMessageChannel this accessor works
		/// through.
		/// </summary>
		void SetChannel(IMessageChannel channel);
		IMessageChannel GetChannel();
		void ResetChannel();
		void OnConnectFailed(AtomException error);
		void OnDisconnected(AtomException error);
		void OnDataReceived(byte[] data, bool endOfLine);
		void OnError(AtomException error);
		void OnReadyToSend();
		void OnStatus(int code, byte[] data);
	}

	/// <summary>
	/// GetLength returns a long, while Append takes an int offset and count.
	/// </summary>
	internal interface IBufferSource
	{
		void Append(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}

	/// <summary>
	/// The numbers 0 to 5 follow the usual message-box button sets.
	/// </summary>
	public enum MessageButtons : int
	{
		OK = 0,
		OKCancel = 1,
		AbortRetryIgnore = 2,
		YesNoCancel = 3,
		YesNo = 4,
		RetryCancel = 5,
	}

	/// <summary>
	/// hostName and aliasName are FixedString16 values, so each is limited to 15 characters when
	/// marshalled.
	/// </summary>
	public struct NetAddress
	{
		public IntPtr address;
		public FixedString16 hostName;
		public FixedString16 aliasName;
		public int addressFamily;
	}

	/// <summary>
	/// Each callback is keyed by a connectionId, unlike the remoteAddress and remotePort keys of
	/// the SSL callbacks in IAuthEvents and ISyslogEvents.
	/// </summary>
	public interface ISslEvents
	{
		void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string connectionId, string message);
		/// <summary>
		/// The four array parameters let the handler name a certificate store type, a store, a
		/// password and a subject.
		/// </summary>
		void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
	}

	public interface IDirListEvents : ISslEvents2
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
	/// Adds FireUploadProgress, which gives only a percent, next to the usual transfer callbacks.
	/// </summary>
	public interface IHttpUploadEvents : ISslEvents2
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

	internal interface IPayloadSource
	{
		byte[] GetPayload();
	}

	/// <summary>
	/// Has the same Write signature as the public IByteSink.
	/// </summary>
	internal interface IByteWriter
	{
		void Write(byte[] buffer, int offset, int count);
	}

	public interface IPacketEvents
	{
		void FireIPAddress(string ipAddress);
		void FireError(int errorCode, string description);
		/// <summary>
		/// FireIPPacket passes each parsed IP header field as its own argument, together with the
		/// payload and a long timestamp.
		/// </summary>
		void FireIPPacket(string sourceAddress, int sourcePort, string destAddress, int destPort, int ipVersion, int TOS, int ID, int flags, int offset, int TTL, int checksum, int ipProtocol, byte[] payload, long timestamp);
	}

	public interface IHttpTransferEvents : ISslEvents2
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

	/// <summary>
	/// ICryptoTransform already derives from IDisposable. GetState and SetState add reading and
	/// replacing of state as a byte array.
	/// </summary>
	public interface IFinalBlockTransform : ICryptoTransform, IDisposable
	{
		byte[] GetState();
		void SetState(byte[] state);
	}

	public interface IProxyEvents : ISslEvents2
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
	/// Its SSL callbacks are keyed by remote address and port.
	/// </summary>
	public interface IAuthEvents
	{
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative);
		void FireLog(int logLevel, string message, string logType);
		void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string remoteAddress, int remotePort, string message);
	}

	/// <summary>
	/// Combines the IRequestable, payload and handle contracts, and adds a separate BigNumber data
	/// handle.
	/// </summary>
	internal interface IDataHandleProvider : IRequestable, IPayloadSource, IHandleProvider
	{
		BigNumber GetDataHandle();
	}

	internal interface ITraceEvents
	{
		void FireError(int errorCode, string description);
		void FireHop(int hopNumber, string hostAddress, int duration);
		void FireHopResolved(int hopNumber, int statusCode, string hopHostName);
	}

	/// <summary>
	/// FireHeader passes the header value as bytes, tagged with the index of its part.
	/// </summary>
	public interface IPartEvents
	{
		void FireProgress(int percentDone);
		void FireError(int errorCode, string description);
		void FireHeader(int partIndex, string @field, byte[] value);
	}

	/// <summary>
	/// Offers Open and Close together with an IsOpen query, and Contains and Clear work on names.
	/// </summary>
	internal interface IChannelControl
	{
		void SetActive(bool active);
		void Write(byte[] buffer, int offset, int count);
		void SetTimeout(int timeout);
		void Open();
		void Close();
		void SetName(string name);
		bool Contains(string name);
		void Clear();
		bool IsOpen();
	}

	/// <summary>
	/// Lists certificates, chains, key containers and stores one entry per call.
	/// </summary>
	public interface ICertificateEvents
	{
		void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
		void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
		void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
		void FireError(int errorCode, string description);
		void FireStoreList(string certStore);
		void FireLog(int logLevel, string message, string logType);
	}

	/// <summary>
	/// FireMessageIn reports whether a message is compressed and its length.
	/// </summary>
	public interface ISmtpSendEvents : ISslEvents2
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

	public interface IStatusEvents : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
	}

	/// <summary>
	/// Adds GetValue to the descriptor, request and payload contracts.
	/// </summary>
	internal interface IBufferedSource : IDescriptorProvider, IRequestable, IPayloadSource
	{
		BigNumber GetValue();
	}

	/// <summary>
	/// Maps one object to another. Both its input and its result are untyped.
	/// </summary>
	internal delegate object ObjectTransform(object o);

	/// <summary>
	/// One Write overload takes a byte array, and the other adds two trailing ints to the offset
	/// and count. OnError and OnClosed let the sink be told of failure or close, and SetPaused
	/// toggles its paused state.
	/// </summary>
	internal interface IStreamSink
	{
		int Read(byte[] buffer, int offset, int count);
		void Write(byte[] buffer, int offset, int count, int first, int second);
		void Write(byte[] data);
		void OnError(AtomException error);
		void OnClosed();
		void SetPaused(bool paused);
		void Flush();
	}

	public interface IFileTransferEvents : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}

	public interface IStartEndTransferEvents
	{
		void FireError(int errorCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}

	public interface IProgressEvents
	{
		void FireError(int errorCode, string description);
		void FireProgress(int percentDone);
	}

	/// <summary>
	/// Shares GetFirst, GetSecond and GetThird with IProviderSet by name and signature.
	/// </summary>
	internal interface IHandleFactory
	{
		BigNumber GetFirst();
		BigNumber GetSecond();
		BigNumber GetThird();
	}

	public interface IImapEvents : ISslEvents2
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string @field, string value);
		void FireMailboxACL(string mailbox, string user, string rights);
		void FireMailboxList(string mailbox, string separator, string flags);
		void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
		void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		/// <summary>
		/// Unlike the other transfer contracts, FireTransfer here passes the text as a string, not
		/// as bytes.
		/// </summary>
		void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		/// <summary>
		/// cancel is an array, so the handler can set it while idle info is being reported.
		/// </summary>
		void FireIdleInfo(string message, bool[] cancel);
	}

	/// <summary>
	/// Adds GetRecords to the request, payload and result contracts.
	/// </summary>
	internal interface IStructureSource : IRequestable, IPayloadSource, IResultProvider
	{
		IRecordSource GetRecords();
	}

	public interface IMessageLogger
	{
		void LogStatus(int code, string message);
		void LogError(int code, string message);
		void Log(int level, string message, string logType);
	}

	/// <summary>
	/// FireProgress is the only callback here that reports totalBytes next to the running count.
	/// </summary>
	public interface IProgressTransferEvents : ISslEvents2
	{
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string @field, string value);
		void FireLog(int logLevel, string message, string logType);
		void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	/// <summary>
	/// FirePacketIn passes both the numeric codes and the names for facility and severity, a
	/// conforms flag and the raw packet.
	/// </summary>
	public interface ISyslogEvents
	{
		void FireError(int errorCode, string description);
		void FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort);
		void FireConnected(string remoteAddress, int remotePort, int statusCode, string description);
		void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string remoteAddress, int remotePort, string message);
	}
}
