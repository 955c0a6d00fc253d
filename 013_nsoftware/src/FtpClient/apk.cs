/*
 * Declares the internal contracts the client's components are coded against, and the public enums
 * that pick their options. Most event interfaces extend ISslEvents and list the callbacks a
 * component raises. ISslAuthEvents, and the two interfaces built on it, pass a connection id
 * instead. The transport and stream interfaces mix synchronous setters with Task-returning I/O.
 * IEncryptionStream.BeginHandshakeAsync takes an IAsyncStreamWriter, and
 * IConnectionSettings.StartTlsAsync takes an IEncryptionStream, which chains the three together.
 * Every enum gives explicit integer values, and four enums appear in both namespaces with
 * identical members.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Xml;
using System.Security;

namespace FtpClient {
	/// <summary>
	/// IResourceValue and IResolvedValue both inherit this, so their implementers must supply
	/// GetLookup next to their own getter.
	/// </summary>
	internal interface IObjectResolver {
		IValueGetters GetLookup();
	}

	/// <summary>
	/// Returns a long, unlike ILengthSource.GetLength, which returns int. A length of 3,000,000,000
	/// fits here but is above int's 2,147,483,647, so the two must not be swapped where large
	/// lengths occur.
	/// </summary>
	internal interface ILengthProvider {
		long GetLength();
	}

	/// <summary>
	/// The buffer/offset/count triple is shared with IChunkWriter, ITransport, IByteStream and the
	/// async writers. In .NET's usual reading, offset 4 and count 10 cover buffer[4] through
	/// buffer[13].
	/// </summary>
	internal interface IDataWriter {
		void WriteData(byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// The bool result is the only value returned, so an implementer must map any failure to true
	/// or false, or throw.
	/// </summary>
	internal interface IPrincipalCheck {
		bool CheckPrincipal(FileLocator locator, string principal);
	}

	/// <summary>
	/// All three getters take no arguments and return y, so callers choose among them only by which
	/// method they call.
	/// </summary>
	internal interface IValueGetters {
		y GetFirst();
		y GetSecond();
		y GetThird();
	}

	/// <summary>
	/// Also returns a long, like ILengthProvider. The two are distinct types, so one implementation
	/// satisfies both only if it declares both.
	/// </summary>
	internal interface ISizeSource {
		long GetSize();
	}

	/// <summary>
	/// Because it extends ICryptoTransform and IDisposable, an implementer must also provide
	/// TransformBlock, TransformFinalBlock, the block-size and reuse properties, and Dispose. That
	/// lets it be handed to a CryptoStream. GetBlock and SetBlock add a way to read and replace a
	/// byte array outside that contract.
	/// </summary>
	internal interface ICryptoStream : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
		byte[] GetBlock();
		void SetBlock(byte[] block);
	}

	/// <summary>
	/// Combines state setters, a HasName query, Connect, Disconnect, IsOpen, Reset and a
	/// synchronous WriteBytes. Nothing in the contract orders these calls, so any required
	/// sequence, such as connecting before writing, rests with the implementer.
	/// </summary>
	internal interface ITransport {
		void SetFlag(bool value);
		void WriteBytes(byte[] buffer, int offset, int count);
		void SetCount(int count);
		void Connect();
		void Disconnect();
		void SetName(string name);
		bool HasName(string name);
		void Reset();
		bool IsOpen();
	}

	/// <summary>
	/// Both members are parameterless, so their answers can depend only on the implementer's own
	/// state.
	/// </summary>
	internal interface IDescriptiveProperties {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	/// <summary>
	/// Same method name as ILengthProvider.GetLength but returns int. A class implementing both
	/// needs explicit interface implementation, because the two differ only by return type.
	/// </summary>
	internal interface ILengthSource {
		int GetLength();
	}

	internal interface IChunkWriter {
		void WriteChunk(byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// The three Post overloads are told apart by their parameter lists: (int, string), a
	/// seven-argument form ending in three strings, and a byte[]-first form. A call with an int and
	/// a string binds to the first.
	/// </summary>
	internal interface IMessageSink {
		void Post(int code, string message);
		void Post(int code, string name, string value, bool flag, string first, string second, string third);
		/// <summary>
		/// Takes two ints and returns nothing, so whatever it records is visible only through the
		/// implementer.
		/// </summary>
		void SetCode(int code, int value);
		void Post(byte[] data, string name, byte[] extra, string type, int offset, int length);
	}
}
namespace FtpClient {
	/// <summary>
	/// Inherits IValueReader, so an implementer supplies GetReader as well as GetValue, both
	/// returning y, together with the members of ib and HZ.
	/// </summary>
	internal interface IValueHolder : ib, HZ, IValueReader {
		y GetValue();
	}
	/// <summary>
	/// IPrimaryValue already brings in iH, HZ and IValueReader, so naming them again here adds no
	/// requirement. An implementer provides GetPrimary, GetReader and the six ordinal getters.
	/// </summary>
	internal interface IValueSource : IPrimaryValue, iH, HZ, IValueReader {
		y GetFirstValue();
		y GetSecondValue();
		y GetThirdValue();
		y GetFourthValue();
		y GetFifthValue();
		y GetSixthValue();
	}
	/// <summary>
	/// Pairs IObjectResolver.GetLookup with GetResourceValue, on top of the iH and HZ contracts.
	/// </summary>
	internal interface IResourceValue : IObjectResolver, iH, HZ {
		y GetResourceValue();
	}
	/// <summary>
	/// Inherits IStreamProvider, so GetProvider must be implemented together with GetReference.
	/// </summary>
	internal interface IReferenceHolder : iH, HZ, IStreamProvider {
		y GetReference();
	}
	/// <summary>
	/// Has the same shape as IResourceValue except that it mixes in ib instead of iH.
	/// </summary>
	internal interface IResolvedValue : IObjectResolver, ib, HZ {
		y GetResolved();
	}
	internal interface IStreamProvider {
		ip GetProvider();
	}
	internal interface IValueReader {
		y GetReader();
	}
	/// <summary>
	/// IValueSource builds on this, so a change here also changes what every IValueSource
	/// implementer must provide.
	/// </summary>
	internal interface IPrimaryValue : iH, HZ, IValueReader {
		y GetPrimary();
	}
	/// <summary>
	/// Shares ib and HZ with IValueHolder, but adds GetStream and inherits IStreamProvider's
	/// GetProvider instead of IValueReader's GetReader.
	/// </summary>
	internal interface IStreamHolder : ib, HZ, IStreamProvider {
		/// <summary>
		/// The @ prefix lets the keyword is serve as the return type's name.
		/// </summary>
		@is GetStream();
	}
	/// <summary>
	/// Writes take a slice of a caller buffer, but ReadBytes takes no arguments and returns a whole
	/// array, and GetLength reports a long.
	/// </summary>
	internal interface IByteStream {
		void WriteBytes(byte[] buffer, int offset, int count);
		byte[] ReadBytes();
		long GetLength();
	}
	/// <summary>
	/// FireConnectionRequest is the only callback here without a connection id. It gets address and
	/// port instead. The SSL callbacks inherited from ISslAuthEvents also carry the id.
	/// </summary>
	internal interface ISslClientEvents : ISslAuthEvents {
		void FireConnected(string connectionId, int statusCode, string description);
		/// <summary>
		/// Because accept is an array, the handler can set an element and the caller reads the
		/// decision after the call returns.
		/// </summary>
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireDataIn(string connectionId, byte[] text, bool endOfLine);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireError(string connectionId, int errorCode, string description);
		void FireReadyToSend(string connectionId);
	}
	/// <summary>
	/// FireTransfer here passes the data bytes without the endOfLine flag that IPopEvents adds, so
	/// handlers cannot share one method for both.
	/// </summary>
	internal interface IHttpEvents : ISslEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string field, string value);
		void FireLog(int logLevel, string message, string logType);
		/// <summary>
		/// The accept array works like the other callbacks' accept arrays: the handler writes into
		/// it and the caller reads the value back.
		/// </summary>
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// Shares FireConnected, FireConnectionStatus, FireDisconnected and FireError with IHttpEvents.
	/// It adds FireDataIn with an endOfLine flag and a parameterless FireReadyToSend.
	/// </summary>
	internal interface ISocketEvents : ISslEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDataIn(byte[] text, bool endOfLine);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}
	/// <summary>
	/// Declares the same members as IFtpListEvents except FireDirList. A class written for
	/// IFtpListEvents therefore has every method needed here, but it must still name this interface
	/// to be used as one.
	/// </summary>
	internal interface IFileTransferEvents : ISslEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}
	/// <summary>
	/// FirePITrail here takes three arguments rather than the two used by IPopEvents,
	/// IFtpListEvents and others. A single two-argument handler method cannot serve both.
	/// </summary>
	internal interface ILdapSearchEvents : ISslEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireResult(int messageId, string dn, int resultCode, string description);
		void FireSearchComplete(int messageId, string dn, int resultCode, string description);
		void FirePITrail(int direction, string description, string message);
		/// <summary>
		/// cancelSearch is an array, so the handler can set an element during a page callback and
		/// the caller sees it once the call returns.
		/// </summary>
		void FireSearchPage(int messageId, string dn, int resultCode, string description, bool[] cancelSearch);
		void FireSearchResult(int messageId, string dn);
		void FireSearchResultReference(int messageId, string ldapUrl);
		void FireExtendedResponse(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue);
		void FireGroupList(string name, string description, string dn);
		void FireUserList(string name, string description, string dn, string memberOf, string lastLogon);
		void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn);
	}
	/// <summary>
	/// Declares reads as well as writes. ReadAsync returns a Task&lt;int&gt;, the only
	/// Task&lt;int&gt; in these contracts, while WriteAsync also takes flags and a timeout.
	/// </summary>
	internal interface IAsyncStreamWriter {
		System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count);
		System.Threading.Tasks.Task WriteAsync(byte[] buffer, int offset, int count, int flags, int timeout);
		void SetBuffer(byte[] buffer);
		/// <summary>
		/// Accepts an EngineException. IConnectionSettings.SetCurrentRequest takes the same type.
		/// </summary>
		void SetRequest(EngineException request);
		System.Threading.Tasks.Task FlushAsync();
		void SetFlag(bool value);
		System.Threading.Tasks.Task CloseAsync();
	}
	/// <summary>
	/// LogIndex takes only an int. LogMessage and LogData take a level first, and LogData adds a
	/// byte array after the message.
	/// </summary>
	internal interface ILogSink {
		void LogIndex(int index);
		void LogMessage(int level, string message);
		void LogData(int level, string message, byte[] data);
	}
	/// <summary>
	/// FireTransfer passes text as a string, not byte[] as in the other event contracts, so
	/// transferred data reaches this handler as text.
	/// </summary>
	internal interface IImapEvents : ISslEvents {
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
		/// <summary>
		/// cancel is an array, so the handler can write a value that the caller checks after the
		/// callback.
		/// </summary>
		void FireIdleInfo(string message, bool[] cancel);
	}
	/// <summary>
	/// FireDirList passes the entry string together with separate name, directory flag, size and
	/// time values, with the size as a long.
	/// </summary>
	internal interface IFtpListEvents : ISslEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
	/// <summary>
	/// The two AddKeyEntry overloads differ by one string. A call with an int and one string binds
	/// to (index, value), and a call with two strings binds to (index, name, value).
	/// </summary>
	internal interface IKeyStore {
		void AddKeyEntry(int index, string value);
		void GetKeyEntry(int index, string name);
		void AddKeyEntry(int index, string name, string value);
	}
	/// <summary>
	/// Setters are synchronous, while AuthorizeAsync, RefreshTokenAsync and LogoutAsync return
	/// Tasks that callers must await to see them finish. SetScope is keyed by an index.
	/// </summary>
	internal interface IOauthClient {
		void SetClientId(string clientId);
		System.Threading.Tasks.Task AuthorizeAsync(string url);
		void SetRedirectUri(string redirectUri);
		System.Threading.Tasks.Task RefreshTokenAsync(string token);
		void SetScope(int index, string scope);
		void SetState(string state);
		void SetAuthUrl(string url);
		void ClearTokens();
		void Reset();
		System.Threading.Tasks.Task LogoutAsync();
	}
}
namespace FtpClient {
	/// <summary>
	/// Unlike most event contracts here, it does not extend ISslEvents. FireCertChain reports trust
	/// as two ints, and FireCertList reports a hasPrivateKey flag.
	/// </summary>
	internal interface ICertEvents {
		void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
		void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
		void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
		void FireError(int errorCode, string description);
		void FireStoreList(string certStore);
		void FireLog(int logLevel, string message, string logType);
	}
	/// <summary>
	/// FireReturnURL and FireLaunchBrowser take string arrays, so the handler can replace state,
	/// response headers, url or command, and the caller reads the new values back.
	/// </summary>
	internal interface IOauthEvents : ISslEvents {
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
	/// ReadAsync returns a plain Task, so unlike IAsyncStreamWriter.ReadAsync it reports no byte
	/// count.
	/// </summary>
	internal interface IBufferReader {
		System.Threading.Tasks.Task ReadAsync(byte[] buffer, int offset, int count);
	}
	/// <summary>
	/// Both members are keyed by the same int index, so ClearControl(n) addresses the slot that
	/// SetControlValue(n, ...) filled.
	/// </summary>
	internal interface IControlSink {
		void SetControlValue(int index, string value);
		void ClearControl(int index);
	}
	/// <summary>
	/// FireWebSocketOpenRequest passes subProtocol, statusCode and responseHeaders as arrays the
	/// handler can write into, so it can shape the reply. FireConnectionRequest carries no
	/// connection id.
	/// </summary>
	internal interface IWebSocketEvents : ISslAuthEvents {
		void FireWebSocketOpenRequest(string connectionId, string resource, string origin, string subProtocols, string[] subProtocol, string extensions, string headers, int[] statusCode, string[] responseHeaders);
		void FireConnected(string connectionId);
		void FireDataIn(string connectionId, int dataFormat, byte[] text, bool startOfMessage, bool endOfMessage);
		void FirePing(string connectionId, byte[] payload, bool isPong);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireError(string connectionId, int errorCode, string description);
		void FireReadyToSend(string connectionId);
		void FireLog(string connectionId, int logLevel, string message, string logType);
	}
	/// <summary>
	/// FireStartElement and FireEndElement take the same four parameters, including isEmpty.
	/// FireEvalEntity receives a string array the handler can fill.
	/// </summary>
	internal interface IXmlEvents : ISslEvents {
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
		void FireEvalEntity(string entity, string[] value);
		void FireIgnorableWhitespace(string text);
		void FireMeta(string text);
		void FirePI(string text);
		void FireSpecialSection(string sectionId, string text);
		void FireStartElement(string namespaceUri, string element, string qName, bool isEmpty);
		void FireStartPrefixMapping(string prefix, string uri);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
	/// <summary>
	/// FireDataIn and FirePing match IWebSocketEvents' versions with the connection id removed, so
	/// the two contracts need separate handler methods.
	/// </summary>
	internal interface IPingEvents : ISslEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDataIn(int dataFormat, byte[] text, bool startOfMessage, bool endOfMessage);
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
	/// Does not extend ISslEvents, and its FireSSLStatus adds a connection id, so a class can
	/// implement both versions side by side. FireSSLConnectionRequest passes four arrays whose
	/// elements the handler may set for the caller to read.
	/// </summary>
	internal interface ISslAuthEvents {
		void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string connectionId, string message);
		void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
	}
	/// <summary>
	/// FireTransfer has only direction, bytesTransferred and percentDone, with no data argument,
	/// unlike the transfer callbacks in the other contracts.
	/// </summary>
	internal interface IFtpEvents : ISslEvents {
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
	/// <summary>
	/// Extends ISslEvents, yet its own members send data rather than receive callbacks. Flush,
	/// SetOffset, WriteChunkAsync and Close all take long positions.
	/// </summary>
	internal interface IStreamSender : ISslEvents {
		System.Threading.Tasks.Task WriteAsync(int code, string text);
		void SendText(string message, int code, string detail);
		System.Threading.Tasks.Task SendAsync(int code, string text);
		void SendLine(int code, string text);
		void SendFormatted(int code, string format, string value);
		void Flush(long position);
		void SetOffset(long offset);
		System.Threading.Tasks.Task WriteChunkAsync(long position, byte[] buffer, int offset, int count);
		void Close(long position);
	}
	/// <summary>
	/// Same members as IFileTransferEvents plus FireExpand, which receives a single address string.
	/// </summary>
	internal interface IDirExpandEvents : ISslEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireExpand(string address);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
	/// <summary>
	/// AddField and AddFieldWithHeader both end with an isFile flag. AddFile takes a string array,
	/// and SetScope is keyed by an index like IOauthClient.SetScope.
	/// </summary>
	internal interface IFormDataSink {
		void SetClientId(string clientId);
		void SetPassword(string password);
		void AddField(string name, string value, string contentType, bool isFile);
		void SetFileName(string fileName);
		void SetScope(int index, string scope);
		void AddFile(string name, string[] values);
		void SetState(string state);
		void SetBoundary(string boundary);
		void SetCharset(string charset);
		void SetHeader(string name, string value);
		void AddFieldWithHeader(string name, string value, string header, bool isFile);
		void SetValue(string name, string value);
	}
	/// <summary>
	/// FireUploadProgress carries only a percentage, while FireTransfer also passes percentDone
	/// along with bytes and data.
	/// </summary>
	internal interface IUploadEvents : ISslEvents {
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
}
namespace FtpClient {
	/// <summary>
	/// Extends IDisposable, so implementers must provide Dispose. The two Open overloads differ
	/// only by the trailing serverName string, and the two Load overloads differ by taking byte[]
	/// or string as the second argument.
	/// </summary>
	internal interface INativeClient : System.IDisposable {
		void Open(string host, int port, int timeout, int flags, CertificateHandle2 certificate, WF store, ObjectList options, string protocol, int version, string cipher, string serverName);
		void Attach(UT target);
		void Select(string name);
		WF Find(string name);
		WF Load(string name, byte[] data);
		WF Load(string name, string password);
		byte[] ReadData(string name);
		CertificateHandle2[] GetCertificates(string name);
		/// <summary>
		/// nint is a native-sized integer, 4 bytes in a 32-bit process and 8 in a 64-bit one.
		/// SetHandle takes the same type back.
		/// </summary>
		nint GetHandle();
		int GetStatus();
		string GetProperty(string name);
		bool Contains(string name);
		string Resolve(string name);
		iH Lookup(string name);
		string Encode(string name, byte[] data);
		ib Decode(string name, byte[] data);
		void Import(byte[] data, string name, string password, int flags);
		void Open(string host, int port, int timeout, int flags, CertificateHandle2 certificate, WF store, ObjectList options, string protocol, int version, string cipher);
		void Write(int code, byte[] data, string name);
		void Close();
		void SetHandle(nint handle);
		string Format(byte[] data, int offset, int count, int flags, string name);
		/// <summary>
		/// Hashtable is non-generic, so keys and values come back as object and must be cast by the
		/// caller.
		/// </summary>
		Hashtable GetProperties();
	}
	/// <summary>
	/// FireDo, FireDont, FireWill and FireWont each take one int option code. FireDataIn has no
	/// endOfLine flag, unlike ISocketEvents.
	/// </summary>
	internal interface ITelnetEvents : ISslEvents {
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
	/// FireDirList here takes six strings, even for the length, while IFtpListEvents.FireDirList
	/// takes typed values. A class implementing both ends up with two overloads of that name.
	/// </summary>
	internal interface IDirectoryEvents : ISslEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string field, string value);
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		void FireStatus(string httpVersion, int statusCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireDirList(string resourceUri, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified);
		void FireResourceProperties(string resourceUri, string resourceProperties);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
	/// <summary>
	/// Offers both a synchronous ReadData that returns an int and an async ReadAsync that returns a
	/// plain Task. The many Set members configure the stream, but the contract itself does not
	/// enforce calling them before BeginHandshakeAsync.
	/// </summary>
	internal interface IEncryptionStream {
		bool IsReady();
		int ReadData(byte[] buffer, int offset, int count);
		System.Threading.Tasks.Task ReadAsync(byte[] buffer, int offset, int count);
		System.Threading.Tasks.Task WriteAsync(byte[] buffer, int offset, int count, int flags);
		object GetCredentials();
		object GetSecurityContext();
		Hashtable GetConnectionInfo();
		/// <summary>
		/// The writer passed in has both ReadAsync and WriteAsync, so the handshake can exchange
		/// data in both directions through it.
		/// </summary>
		System.Threading.Tasks.Task BeginHandshakeAsync(IAsyncStreamWriter writer);
		void SetSource(string source);
		void SetDestination(string destination);
		void SetEncrypt(bool encrypt);
		void SetRecord(CertificateHandle2 record);
		void SetKey(object key);
		void SetMode(int mode);
		void SetRequest(TraceLogger logger);
		void SetFlag(bool value);
		void SetPadding(bool padding);
		void SetIv(string iv);
		void SetStatusListener(object listener);
		System.Threading.Tasks.Task FinishAsync();
		void SetAllowRenegotiation(bool allow);
	}
	/// <summary>
	/// Mostly get/set pairs. Timeout is a long while the other numeric settings are ints, and
	/// SetPathAsync is the only setter that returns a Task.
	/// </summary>
	internal interface IConnectionSettings {
		System.Threading.Tasks.Task SendDataAsync(int count);
		object GetPayload();
		void SetPayload(object payload);
		string GetRemoteHost();
		void SetRemoteHost(string host);
		int GetLocalPort();
		void SetLocalPort(int port);
		string GetPath();
		System.Threading.Tasks.Task SetPathAsync(string path);
		int GetPort();
		void SetPort(int port);
		bool IsConnected();
		bool IsEnabled();
		void SetEnabled(bool enabled);
		bool GetUseSsl();
		void SetUseSsl(bool value);
		long GetTimeout();
		void SetTimeout(long timeout);
		bool GetKeepAlive();
		void SetKeepAlive(bool value);
		bool GetLinger();
		void SetLinger(bool value);
		bool GetNoDelay();
		void SetNoDelay(bool value);
		int GetBufferSize();
		void SetBufferSize(int size);
		bool GetReuseAddress();
		void SetReuseAddress(bool value);
		int GetRetryCount();
		void SetRetryCount(int count);
		bool GetPassive();
		void SetPassive(bool value);
		bool GetBlocking();
		void SetBlocking(bool value);
		int GetLingerTime();
		void SetLingerTime(int time);
		bool GetUseIpv6();
		void SetUseIpv6(bool value);
		bool GetAutoReconnect();
		void SetAutoReconnect(bool value);
		bool GetTraceEnabled();
		void SetTraceEnabled(bool value);
		int GetReceiveBufferSize();
		void SetReceiveBufferSize(int size);
		int GetSendBufferSize();
		void SetSendBufferSize(int size);
		int GetMaxLineLength();
		void SetMaxLineLength(int length);
		int GetTimeToLive();
		void SetTimeToLive(int ttl);
		/// <summary>
		/// The end-of-line marker is a byte array rather than a string, so a two-byte marker such
		/// as {13, 10} is stored as-is.
		/// </summary>
		byte[] GetEndOfLine();
		void SetEndOfLine(byte[] eol);
		int GetKeepAliveInterval();
		void SetKeepAliveInterval(int interval);
		bool GetAcceptData();
		void SetAcceptData(bool value);
		bool GetSingleLineMode();
		void SetSingleLineMode(bool value);
		bool GetUseProxy();
		void SetUseProxy(bool value);
		bool GetUseFirewall();
		void SetUseFirewall(bool value);
		bool GetOobInline();
		void SetOobInline(bool value);
		System.Threading.Tasks.Task ConnectAsync();
		/// <summary>
		/// DisconnectAsync takes one force flag, while CloseAsync takes force plus notify, so the
		/// two calls are not interchangeable.
		/// </summary>
		System.Threading.Tasks.Task DisconnectAsync(bool force);
		System.Threading.Tasks.Task CloseAsync(bool force, bool notify);
		void QueueData(byte[] data);
		System.Threading.Tasks.Task WriteAsync(byte[] buffer, int offset, int count);
		System.Threading.Tasks.Task WriteWithFlagsAsync(byte[] buffer, int offset, int count, int flags);
		int GetBytesPending();
		System.Threading.Tasks.Task SendAsync(byte[] data);
		System.Threading.Tasks.Task ShutdownAsync();
		/// <summary>
		/// Takes an IEncryptionStream, the same type GetCurrentRequest returns.
		/// </summary>
		System.Threading.Tasks.Task StartTlsAsync(IEncryptionStream stream);
		IEncryptionStream GetCurrentRequest();
		System.Threading.Tasks.Task ReadResponseAsync();
		System.Threading.Tasks.Task OnErrorAsync(EngineException error);
		System.Threading.Tasks.Task OnFailureAsync(EngineException error);
		System.Threading.Tasks.Task SendBytesAsync(byte[] data, bool flush);
		void SetCurrentRequest(EngineException request);
		System.Threading.Tasks.Task FlushAsync();
		System.Threading.Tasks.Task SendChunkAsync(int code, byte[] data);
	}
}
namespace nsoftware.async.GardeLia {
	/// <summary>
	/// Values are explicit so they keep their meaning when passed as ints. cstAuto sits at 99,
	/// leaving 24 to 98 unnamed. A range check such as value &lt;= 23 rejects cstAuto, and casting
	/// 50 to this type yields an unnamed value rather than an error.
	/// </summary>
	public enum CertStoreTypes {
		cstUser = 0, cstMachine = 1, cstPFXFile = 2, cstPFXBlob = 3, cstJKSFile = 4, cstJKSBlob = 5, cstPEMKeyFile = 6, cstPEMKeyBlob = 7, cstPublicKeyFile = 8, cstPublicKeyBlob = 9, cstSSHPublicKeyBlob = 10, cstP7BFile = 11, cstP7BBlob = 12, cstSSHPublicKeyFile = 13, cstPPKFile = 14, cstPPKBlob = 15, cstXMLFile = 16, cstXMLBlob = 17, cstJWKFile = 18, cstJWKBlob = 19, cstSecurityKey = 20, cstBCFKSFile = 21, cstBCFKSBlob = 22, cstPKCS11 = 23, cstAuto = 99
	}
	
	public enum DAVPropertyOperations {
		opNone = 0, opSet = 1, opDelete = 2
	}
	
	/// <summary>
	/// dfPing and dfPong are 9 and 10, so 3 to 8 are unnamed and these formats are not contiguous.
	/// </summary>
	public enum DataFormats {
		dfAutomatic = 0, dfText = 1, dfBinary = 2, dfPing = 9, dfPong = 10
	}
	
	public enum EmailRecipientTypes {
		rtTo = 0, rtCc = 1, rtBCc = 2
	}
}
namespace nsoftware.GardeLia {
	/// <summary>
	/// Same members and values as nsoftware.async.GardeLia.CertStoreTypes, but a separate type.
	/// Converting between the two needs a cast through int, which maps correctly only while the
	/// numbers stay equal.
	/// </summary>
	public enum CertStoreTypes {
		cstUser = 0, cstMachine = 1, cstPFXFile = 2, cstPFXBlob = 3, cstJKSFile = 4, cstJKSBlob = 5, cstPEMKeyFile = 6, cstPEMKeyBlob = 7, cstPublicKeyFile = 8, cstPublicKeyBlob = 9, cstSSHPublicKeyBlob = 10, cstP7BFile = 11, cstP7BBlob = 12, cstSSHPublicKeyFile = 13, cstPPKFile = 14, cstPPKBlob = 15, cstXMLFile = 16, cstXMLBlob = 17, cstJWKFile = 18, cstJWKBlob = 19, cstSecurityKey = 20, cstBCFKSFile = 21, cstBCFKSBlob = 22, cstPKCS11 = 23, cstAuto = 99
	}
	
	public enum DAVPropertyOperations {
		opNone = 0, opSet = 1, opDelete = 2
	}
	
	public enum DataFormats {
		dfAutomatic = 0, dfText = 1, dfBinary = 2, dfPing = 9, dfPong = 10
	}
	
	public enum EmailRecipientTypes {
		rtTo = 0, rtCc = 1, rtBCc = 2
	}
	
	/// <summary>
	/// fwSOCKS4A is 10 rather than 4, so code that assumes the values run 0 to 4 misses it.
	/// </summary>
	public enum FirewallTypes {
		fwNone = 0, fwTunnel = 1, fwSOCKS4 = 2, fwSOCKS5 = 3, fwSOCKS4A = 10
	}

	public enum FtpSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum FtpSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}
	
	/// <summary>
	/// tmDefault is 0, so default(FtpTransferModes) and fresh fields start at tmDefault.
	/// </summary>
	public enum FtpTransferModes {
		tmDefault = 0, tmASCII = 1, tmBinary = 2
	}
	
	/// <summary>
	/// Numbered identically to ImapAuthMechanisms, PopAuthMechanisms and SmtpAuthMechanisms, so an
	/// int carried between them keeps its name. For example, 7 is amXOAUTH2 in all four.
	/// </summary>
	public enum HtmlmailerAuthMechanisms {
		amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7
	}
	
	public enum HtmlmailerImportances {
		miUnspecified = 0, miHigh = 1, miNormal = 2, miLow = 3
	}
	
	/// <summary>
	/// Unlike the importance enums, where 1 is miHigh, 1 here is epNormal, so the two enums cannot
	/// be cast into each other by value.
	/// </summary>
	public enum HtmlmailerPriorities {
		epUnspecified = 0, epNormal = 1, epUrgent = 2, epNonUrgent = 3
	}
	
	public enum HtmlmailerSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum HtmlmailerSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}
	
	public enum HtmlmailerSensitivities {
		esUnspecified = 0, esPersonal = 1, esPrivate = 2, esCompanyConfidential = 3
	}
	
	/// <summary>
	/// authNone is 3, not 0, so default(HttpAuthSchemes) is authBasic.
	/// </summary>
	public enum HttpAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6
	}
	
	/// <summary>
	/// frNever is 0, so a zero-initialized value never follows redirects.
	/// </summary>
	public enum HttpFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}
	
	public enum HttpSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}

	public enum ImapAuthMechanisms {
		amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7
	}
	
	public enum ImapSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum ImapSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}
	
	public enum LDAPAttributeModOps {
		amoAdd = 0, amoDelete = 1, amoReplace = 2
	}
	
	/// <summary>
	/// Skips 3 to 5, so lamKerberos is 6, the same number amKerberos has in the mail enums.
	/// </summary>
	public enum LdapAuthMechanisms {
		lamSimple = 0, lamDigestMD5 = 1, lamNegotiate = 2, lamKerberos = 6, lamSASLExternal = 7
	}
	
	public enum LdapSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum LdapSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}
	
	/// <summary>
	/// Values run 0 to 3 without gaps, so a check of 0 &lt;= value &lt;= 3 covers exactly the named
	/// members.
	/// </summary>
	public enum LdapSearchDerefAliases {
		sdaNever = 0, sdaInSearching = 1, sdaFindingBaseObject = 2, sdaAlways = 3
	}
	
	/// <summary>
	/// ssBaseObject is 0, so default(LdapSearchScopes) is the base-object scope.
	/// </summary>
	public enum LdapSearchScopes {
		ssBaseObject = 0, ssSingleLevel = 1, ssWholeSubtree = 2
	}

	public enum OauthClientProfiles {
		ocpApplication = 0, ocpWeb = 1, ocpDevice = 2, ocpMobile = 3, ocpJWT = 4
	}
	
	public enum OauthFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}
	
	/// <summary>
	/// ogtAuthorizationCode is 0 and therefore the default grant type.
	/// </summary>
	public enum OauthGrantTypes {
		ogtAuthorizationCode = 0, ogtImplicit = 1, ogtPassword = 2, ogtClientCredentials = 3, ogtAdminConsent = 4
	}
	
	public enum OauthSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}

	public enum PopAuthMechanisms {
		amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7
	}

	public enum PopSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum PopSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}

	/// <summary>
	/// Matches HttpAuthSchemes up to 5 but has no authOAuth, so casting HttpAuthSchemes.authOAuth
	/// (6) to this type gives an unnamed value.
	/// </summary>
	public enum ProxyAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5
	}
	
	/// <summary>
	/// psAutomatic is 0 and psTunnel is 3, with no gaps.
	/// </summary>
	public enum ProxySSLTypes {
		psAutomatic = 0, psAlways = 1, psNever = 2, psTunnel = 3
	}

	public enum RestAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6
	}
	
	public enum RestFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}

	public enum RestSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}

	public enum SmtpAuthMechanisms {
		amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7
	}
	
	public enum SmtpImportances {
		miUnspecified = 0, miHigh = 1, miNormal = 2, miLow = 3
	}
	
	public enum SmtpPriorities {
		epUnspecified = 0, epNormal = 1, epUrgent = 2, epNonUrgent = 3
	}
	
	public enum SmtpSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum SmtpSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}
	
	/// <summary>
	/// Numbered like HtmlmailerSensitivities, with esUnspecified at 0.
	/// </summary>
	public enum SmtpSensitivities {
		esUnspecified = 0, esPersonal = 1, esPrivate = 2, esCompanyConfidential = 3
	}
	
	public enum SoapAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6
	}
	
	public enum SoapFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}
	
	public enum SoapSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	/// <summary>
	/// vfText is 0, so an unset value means text.
	/// </summary>
	public enum SoapValueFormats {
		vfText = 0, vfXML = 1, vfFullXML = 2
	}
	
	public enum SslclientSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum SslserverSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum TelnetSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
	
	public enum TelnetSSLStartModes {
		sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2
	}

	public enum WebdavAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6
	}
	
	/// <summary>
	/// dpUnspecified is 0, so a zero value sends no explicit depth choice, and dpInfinity is 3.
	/// </summary>
	public enum WebdavDepths {
		dpUnspecified = 0, dpResourceOnly = 1, dpImmediateChildren = 2, dpInfinity = 3
	}
	
	public enum WebdavFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}
	
	public enum WebdavSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}

	public enum WebuploadAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6
	}
	
	public enum WebuploadFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}
	
	public enum WebuploadSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}

	public enum WsclientAuthSchemes {
		authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6
	}
	
	/// <summary>
	/// cmNone is 0, so compression is off unless cmDeflate (1) is chosen.
	/// </summary>
	public enum WsclientCompressionMethods {
		cmNone = 0, cmDeflate = 1
	}
	
	/// <summary>
	/// Same values as DataFormats, including the 9 and 10 gap, but a separate type that needs an
	/// int cast to convert.
	/// </summary>
	public enum WsclientDataFormats {
		dfAutomatic = 0, dfText = 1, dfBinary = 2, dfPing = 9, dfPong = 10
	}
	
	public enum WsclientFollowRedirects {
		frNever = 0, frAlways = 1, frSameScheme = 2
	}

	/// <summary>
	/// Numbered like every other SSL-provider enum here, with sslpAutomatic at 0 and sslpInternal
	/// at 2.
	/// </summary>
	public enum WsclientSSLProviders {
		sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2
	}
}
