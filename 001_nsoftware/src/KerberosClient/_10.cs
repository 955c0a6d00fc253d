/*
 * Declares the callback, provider and key-accessor contracts, plus a few plain data structs and
 * enums, that other types in this namespace implement or pass around; no member here has a body,
 * so all behavior lives in implementers. Most event-sink interfaces extend IBaseEvents, so an
 * implementer must also supply its two certificate and status callbacks, while the server-side
 * sinks extend SslEventSink, whose callbacks carry a connection identifier. Several callbacks take
 * an array or ref parameter; elements a handler writes into such an array stay visible to the
 * caller afterwards, so these parameters can carry a reply back. The key interfaces build full key
 * shapes by combining small single-getter interfaces. The marshaling attributes on AdapterInfo and
 * the address structs make their field order and fixed sizes part of a native layout.
 */
namespace KerberosClient {
	/// <summary>
	/// Each callback except OnShutdown receives the DtlsConnection it concerns, so one listener
	/// instance can tell several connections apart; OnShutdown takes no arguments and so is not
	/// tied to any single connection.
	/// </summary>
	internal interface IDtlsListener {
		void OnAlert(DtlsConnection connection, int code, string description);
		void OnWarning(DtlsConnection connection, int code, string description);
		void OnDataIn(DtlsConnection connection, byte[] data);
		void OnRecordIn(DtlsConnection connection, byte[] record);
		void OnShutdown();
		void OnHandshakeError(DtlsConnection connection, int code, string description, string detail);
		void OnClosed(DtlsConnection connection, int code, string description);
		void OnPeerMessage(DtlsConnection connection, string message);
		/// <summary>
		/// accept is an array so the handler's verdict can flow back to the caller; a handler that
		/// writes accept[0] needs the caller to pass at least one element, otherwise the write
		/// throws IndexOutOfRangeException.
		/// </summary>
		void OnVerifyPeerCertificate(DtlsConnection connection, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}

	/// <summary>
	/// Every value is explicit, from 0 to 5, so code that stores these as ints or casts ints back
	/// keeps working if the names are reordered; renumbering them would change stored meanings.
	/// default(DialogButtons) is OK because OK is 0.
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
	/// Element callbacks carry the namespace, the local element name, the qualified name and an
	/// isEmpty flag; both start and end callbacks take the same four parameters, so a handler can
	/// match them by name.
	/// </summary>
	public interface IXmlEvents {
		void FireCharacters(string text);
		void FireComment(string text);
		void FireEndElement(string nameSpace, string element, string QName, bool isEmpty);
		void FireEndPrefixMapping(string prefix);
		void FireError(int errorCode, string description);
		/// <summary>
		/// value is a string array, so a handler can put a string into its first slot and the
		/// caller can read that string back after the call returns.
		/// </summary>
		void FireEvalEntity(string entity, string[] value);
		void FireIgnorableWhitespace(string text);
		void FireMeta(string text);
		void FirePI(string text);
		void FireSpecialSection(string sectionId, string text);
		void FireStartElement(string nameSpace, string element, string QName, bool isEmpty);
		/// <summary>
		/// Start mapping gets both prefix and URI, but the matching end callback receives only the
		/// prefix, so a handler that needs the URI at the end must remember it from the start call.
		/// </summary>
		void FireStartPrefixMapping(string prefix, string URI);
		void FireXML(string text);
	}

	/// <summary>
	/// Inherits IDisposable yet also declares Close, so an implementer has two release paths to
	/// keep consistent; GetHandle and SetHandle exchange a pointer-sized nint, which fits a native
	/// handle on both 32-bit and 64-bit processes.
	/// </summary>
	internal interface CertStore : System.IDisposable {
		/// <summary>
		/// SignHash shares its first twelve parameters, in the same order, with SignMessage and
		/// adds a trailing extra string; both return void, so their output must reach the caller
		/// through the passed-in objects or state.
		/// </summary>
		void SignHash(string storeName, int storeType, int flags, int hashAlgorithm, Certificate certificate, CertificateData certificateData, IPWorks.KeyChecks.ObjectList objects, string password, int options, string hashName, string signatureAlgorithm, string contentType, string extra);
		void ExportCertificates(CertificateComponent component);
		void RemoveCertificate(string subject);
		/// <summary>
		/// These three lookups find a certificate by thumbprint, by subject plus encoded bytes, or
		/// by issuer plus serial number, and all three return the same CertificateData shape.
		/// </summary>
		CertificateData GetByThumbprint(string thumbprint);
		CertificateData GetCertificate(string subject, byte[] encoded);
		CertificateData GetByIssuerSerial(string issuer, string serialNumber);
		/// <summary>
		/// Key accessors are keyed by subject string: raw bytes, PEM text, an IPrivateKey object,
		/// or just a HasPrivateKey check that avoids loading the key.
		/// </summary>
		byte[] GetRawKey(string subject);
		Certificate[] GetChain(string subject);
		nint GetHandle();
		int GetKeyAlgorithm2();
		string GetPrivateKeyPem(string subject);
		bool HasPrivateKey(string subject);
		string GetContainerName(string subject);
		IPrivateKey GetPrivateKey(string subject);
		/// <summary>
		/// Public-key lookups take the encoded certificate bytes as well as the subject, unlike the
		/// private-key accessors, which take the subject alone.
		/// </summary>
		string GetPublicKeyPem(string subject, byte[] encoded);
		AsymmetricKeyBase GetPublicKeyByName(string subject, byte[] encoded);
		void ImportKey(byte[] data, string password, string subject, int flags);
		void SignMessage(string storeName, int storeType, int flags, int hashAlgorithm, Certificate certificate, CertificateData certificateData, IPWorks.KeyChecks.ObjectList objects, string password, int options, string hashName, string signatureAlgorithm, string contentType);
		void Import(int storeType, byte[] data, string password);
		void Close();
		void SetHandle(nint handle);
		/// <summary>
		/// Takes an offset and length into data, so only that slice is meant for encryption, and
		/// the result comes back as a string rather than bytes.
		/// </summary>
		string EncryptData(byte[] data, int offset, int length, int algorithm, string subject);
		/// <summary>
		/// A non-generic Hashtable means keys and values are plain objects; callers must cast what
		/// they read out.
		/// </summary>
		System.Collections.Hashtable GetAttributes();
	}

	public interface IStoreDescriptor {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}

	/// <summary>
	/// Extending IBaseEvents adds FireSSLStatus and FireSSLServerAuthentication to what an
	/// implementer must provide; the four option callbacks each take a single int option code.
	/// </summary>
	public interface ITelnetEvents : IBaseEvents {
		void FireCommand(int commandCode);
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		/// <summary>
		/// Incoming data arrives as raw bytes rather than text, so any character decoding is left
		/// to the handler.
		/// </summary>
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
	/// Unlike IXmlEvents, element callbacks here carry only an element name, with no namespace,
	/// qualified name or empty flag; FireStartDocument and FireEndDocument bracket the rest.
	/// </summary>
	public interface IJsonEvents {
		void FireError(int errorCode, string description);
		void FireCharacters(string text);
		void FireEndElement(string element);
		void FireIgnorableWhitespace(string text);
		void FireStartElement(string element);
		void FireJSON(string text);
		void FireStartDocument();
		void FireEndDocument();
	}

	/// <summary>
	/// Incoming bytes enter through ReceiveData and plaintext leaves through ReadDecrypted, which
	/// fills the given buffer slice and returns an int; CanRead lets a caller ask before reading.
	/// </summary>
	internal interface ISecureSession {
		bool CanRead();
		int ReadDecrypted(byte[] buffer, int offset, int count);
		void ReceiveData(byte[] buffer, int offset, int count);
		void SendData(byte[] buffer, int offset, int count, int flags);
		object GetCredentials();
		object GetSecurityContext();
		System.Collections.Hashtable GetConnectionInfo();
		/// <summary>
		/// BeginHandshake receives the IBlockTransfer it will use, whereas the Set methods below
		/// only configure the session and return nothing.
		/// </summary>
		void BeginHandshake(IBlockTransfer transfer);
		void SetCertificateName(string name);
		void SetHostName(string hostName);
		void SetCheckCertificate(bool check);
		void SetSocketHandle(Certificate certificate);
		void SetCredentials(object credentials);
		void SetProtocols(int protocols);
		void SetProgressListener(ProgressListener listener);
		void SetReuseSession(bool reuse);
		void SetRetainHandle(bool retain);
		void SetCipherList(string cipherList);
		/// <summary>
		/// SetEventSink and SetCredentials take plain object, so the session has to cast them
		/// internally and a wrong type shows up only at run time.
		/// </summary>
		void SetEventSink(object sink);
		void TryClose();
		void SetAllowRenegotiate(bool allow);
	}

	public interface IConnectionProgressEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireProgress(int percentDone);
	}

	/// <summary>
	/// A mutable struct holding two arrays: copying a KeyBlock copies Active, Index and Length, but
	/// both copies still point at the same Key and Iv arrays, so changing key bytes through one
	/// copy shows in the other. default(KeyBlock) has Active false and null Key and Iv.
	/// </summary>
	internal struct KeyBlock {
		public bool Active;
		public int Index;
		public int Length;
		public byte[] Key;
		public byte[] Iv;
	}

	/// <summary>
	/// Compared with IHttpEvents this sink lacks FireUploadProgress, and its FireTransfer has no
	/// text argument.
	/// </summary>
	public interface IHttpTransferEvents : IBaseEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string @field, string value);
		/// <summary>
		/// accept is a one-slot reply channel: a handler that writes into it needs a non-empty
		/// array, and the caller reads the value back after the call.
		/// </summary>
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
	/// Several members parallel IDtlsListener callbacks with the DtlsConnection argument removed,
	/// for example SendAlert with OnAlert and VerifyPeerCertificate with OnVerifyPeerCertificate,
	/// both taking the same remaining parameters.
	/// </summary>
	internal interface IDtlsConnection {
		void SendAlert(int code, string description);
		void SendWarning(int code, string description);
		void SendApplicationData(byte[] data);
		void ReceiveRecord(byte[] record);
		void Shutdown();
		void NotifyHandshakeError(int code, string description, string detail);
		void NotifyPeerMessage(string message);
		void VerifyPeerCertificate(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}

	/// <summary>
	/// ITransferProgressEvents already extends IBaseEvents, so naming IBaseEvents again here adds
	/// no members; an implementer must still cover IS3ListEvents and ITransferProgressEvents in
	/// full.
	/// </summary>
	public interface IS3UploadEvents : IS3ListEvents, ITransferProgressEvents, IBaseEvents {
		/// <summary>
		/// interrupt is a bool array so a handler can write a value that the caller sees after each
		/// fragment.
		/// </summary>
		void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt);
	}

	internal interface IModulusKey {
		AsnInteger GetModulus();
	}

	/// <summary>
	/// TransformBlock and TransformFinalBlock come from the standard ICryptoTransform, which itself
	/// extends IDisposable; the authentication tag is exchanged separately through GetTag and
	/// SetTag.
	/// </summary>
	public interface IAuthenticatedTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
		byte[] GetTag();
		void SetTag(byte[] tag);
	}

	public interface IDnsQueryEvents {
		void FireError(int errorCode, string description);
		void FireRequestComplete(int requestId, int statusCode, string description);
		/// <summary>
		/// Each cache entry is flattened into scalar fields, with its name, type, time to live,
		/// data length, section, value and info, so one call is made per record.
		/// </summary>
		void FireDNSCacheEntry(string recordName, int recordType, int timeToLive, int dataLength, string section, string recordValue, string recordInfo);
	}

	/// <summary>
	/// Unlike IHttpTransferEvents, FireTransfer here carries the transferred bytes as text, and
	/// FireEventDetails and FireFreeBusy add calendar-specific data.
	/// </summary>
	public interface ICalDavEvents : IBaseEvents {
		void FireEventDetails(string resourceURI, string responseStatus, string ETag, string calendarData, string summary);
		void FireFreeBusy(string busyType, string busyRange);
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

	/// <summary>
	/// GenerateKey returns the new parameters as EcParams, and ImportParameters and
	/// ExportParameters move them in and out; SetKeySize is a separate call from GenerateKey, which
	/// takes its own size.
	/// </summary>
	internal interface IEcProvider {
		void ImportParameters(EcParams parameters);
		void Clear();
		EcParams ExportParameters();
		EcParams GenerateKey(int keySize);
		void SetKeySize(int keySize);
		byte[] DeriveKey(byte[] publicKey);
		bool Verify(byte[] data, byte[] signature);
		/// <summary>
		/// SignHash and VerifyHash share the trailing encoded flag and extra bytes, while Verify
		/// takes the data and signature alone.
		/// </summary>
		byte[] SignHash(byte[] hash, bool encoded, byte[] extra);
		bool VerifyHash(byte[] hash, byte[] signature, bool encoded, byte[] extra);
		/// <summary>
		/// The two derivation variants take the same EcParams and secret; one adds a length, salt
		/// and info, and the other adds a hash name, prepend and append bytes, an HMAC key and a
		/// seed.
		/// </summary>
		byte[] DeriveKeyMaterial(EcParams parameters, int length, byte[] secret, byte[] salt, byte[] info);
		byte[] DeriveKeyWithHash(EcParams parameters, string hashAlgorithm, byte[] secret, byte[] prepend, byte[] append, byte[] hmacKey, byte[] seed);
	}

	/// <summary>
	/// Declares only three reporting callbacks; ReportLog adds a level and a logType beyond the
	/// message itself.
	/// </summary>
	public interface KerberosConfig {
		void ReportError(int code, string description);
		void ReportWarning(int code, string description);
		void ReportLog(int level, string message, string logType);
	}

	/// <summary>
	/// Has exactly the same three signatures as IDatagramEvents, so one class can implement both
	/// interfaces with a single set of methods.
	/// </summary>
	public interface IUdpEvents {
		void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}

	/// <summary>
	/// ISmtpEvents extends IBaseEvents, so an implementer also owes the two SSL callbacks;
	/// FireExpand reports one address per call.
	/// </summary>
	public interface ISmtpEvents : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireExpand(string address);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}

	public interface IIPMonitorEvents {
		void FireIPAddress(string ipAddress);
		void FireError(int errorCode, string description);
		/// <summary>
		/// One call carries a whole packet: address and port pairs, IP header fields as ints, the
		/// payload bytes and a long timestamp.
		/// </summary>
		void FireIPPacket(string sourceAddress, int sourcePort, string destAddress, int destPort, int ipVersion, int TOS, int ID, int flags, int offset, int TTL, int checksum, int ipProtocol, byte[] payload, long timestamp);
	}

	/// <summary>
	/// Each member has the same parameter types as an IXmlEvents callback, for example
	/// WriteStartTag with FireStartElement and ResolveEntity with FireEvalEntity, so XML parse
	/// callbacks can be forwarded argument for argument.
	/// </summary>
	public interface IMailSettings {
		void AppendText(string text);
		void WriteComment(string text);
		void WriteEndTag(string nameSpace, string element, string qualifiedName, bool isEmpty);
		void OnEmptyTag(string element);
		void ResolveEntity(string entity, string[] value);
		void AppendHtmlText(string text);
		void WriteDeclaration(string text);
		void WriteProcessingInstruction(string text);
		void WriteConditionalComment(string sectionId, string text);
		void WriteStartTag(string nameSpace, string element, string qualifiedName, bool isEmpty);
		void OnTagNameUnknown(string prefix, string uri);
	}

	public interface ISmppEvents : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireConnected(int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireReadyToSend();
		void FireError(int errorCode, string description);
		/// <summary>
		/// responseErrorCode is an int array, so a handler can write a reply code into it;
		/// messagePart, messagePartCount and messagePartReference describe a message split across
		/// several calls.
		/// </summary>
		void FireMessageIn(string sourceAddress, string scheduleDeliveryTime, string validityPeriod, string message, int messagePart, int messagePartCount, int messagePartReference, string destinationAddress, int[] responseErrorCode);
		void FireMessageStatus(string messageId, int messageState, int messageError, string finalDate);
		/// <summary>
		/// Protocol trail entries carry the raw PDU bytes together with the decoded command length,
		/// id, status and sequence number.
		/// </summary>
		void FirePITrail(int direction, byte[] PDU, int commandLength, int commandId, string commandDescription, string commandStatus, int sequenceNumber);
	}

	/// <summary>
	/// Combines the domain parameters, reached through IDataEvents.GetDomainParameters, with the
	/// encoded form, reached through IAuthEvents.GetEncoded, and adds the private value through
	/// GetX.
	/// </summary>
	internal interface IDsaPrivateKey : IDataEvents, IPrivateKey, IAuthEvents {
		AsnInteger GetX();
	}

	/// <summary>
	/// DSAParameters is a struct whose key fields are byte arrays, so copying one, or getting one
	/// back from ExportParameters, shares those arrays rather than duplicating the key bytes.
	/// </summary>
	public interface IDsaProvider {
		void ImportParameters(System.Security.Cryptography.DSAParameters parameters);
		void Clear();
		System.Security.Cryptography.DSAParameters ExportParameters();
		System.Security.Cryptography.DSAParameters GenerateParameters(int keySize);
		/// <summary>
		/// SignHash takes a format int that VerifyHash does not, so verification must work from the
		/// signature bytes alone.
		/// </summary>
		byte[] SignHash(byte[] hash, string hashAlgorithm, int format);
		bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm);
	}

	public interface ImapEventSink : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string @field, string value);
		void FireMailboxACL(string mailbox, string user, string rights);
		void FireMailboxList(string mailbox, string separator, string flags);
		void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
		void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		/// <summary>
		/// IMAP transfers report text as a string here, unlike the byte array used by most other
		/// sinks in this namespace.
		/// </summary>
		void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		/// <summary>
		/// cancel is a bool array so a handler can write a value that the caller checks after the
		/// call.
		/// </summary>
		void FireIdleInfo(string message, bool[] cancel);
	}

	/// <summary>
	/// Extends SslEventSink rather than IBaseEvents; every member is keyed by connectionId except
	/// FireConnectionRequest, which receives an address and port instead.
	/// </summary>
	public interface ServerEventSink : SslEventSink {
		void FireConnected(string connectionId, int statusCode, string description);
		void FireConnectionRequest(string address, int port, bool[] accept);
		void FireDataIn(string connectionId, byte[] text, bool EOL);
		void FireDisconnected(string connectionId, int statusCode, string description);
		void FireError(string connectionId, int errorCode, string description);
		void FireReadyToSend(string connectionId);
	}

	public interface ITcpClientEvents : IBaseEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		/// <summary>
		/// The EOL flag travels with each chunk, so a handler can tell line-terminated data from
		/// partial data without scanning the bytes itself.
		/// </summary>
		void FireDataIn(byte[] text, bool EOL);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}

	/// <summary>
	/// Has the same six members as MailEventSink; IFtpEvents and ISmtpEvents declare the same
	/// shapes plus FireDirList and FireExpand respectively.
	/// </summary>
	public interface IPITrailEvents : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}

	public interface IMimeEvents {
		void FireProgress(int percentDone);
		void FireError(int errorCode, string description);
		/// <summary>
		/// Headers are indexed by partIndex and their values stay as raw bytes, so decoding is left
		/// to the handler.
		/// </summary>
		void FireHeader(int partIndex, string @field, byte[] value);
	}

	/// <summary>
	/// Does not extend IBaseEvents; its FireSSLServerAuthentication puts remoteAddress and
	/// remotePort ahead of the certificate fields, so it is not interchangeable with the
	/// IBaseEvents version.
	/// </summary>
	public interface DohEventSink {
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string domain, int statusCode, string description, bool authoritative);
		void FireLog(int logLevel, string message, string logType);
		void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string remoteAddress, int remotePort, string message);
	}

	public interface IProgressEvents {
		void FireError(int errorCode, string description);
		void FireProgress(int percentDone);
	}

	public interface IHttpEvents : IBaseEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireHeader(string @field, string value);
		void FireRedirect(string location, bool[] accept);
		void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
		/// <summary>
		/// FireUploadProgress is the only member here missing from IHttpTransferEvents, apart from
		/// the text argument of FireTransfer.
		/// </summary>
		void FireUploadProgress(int percentDone);
		void FireStatus(string HTTPVersion, int statusCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireLog(int logLevel, string message, string logType);
	}

	public interface IOAuthEvents : IBaseEvents {
		/// <summary>
		/// The array parameters act as reply slots: a handler can fill responseHeaders and
		/// responseBody, or replace URL and command, and the caller reads them back.
		/// </summary>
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
	/// ByValTStr with SizeConst 16 marshals Address as an inline 16-character buffer that includes
	/// the terminator, so at most 15 characters cross to native code and longer strings are cut.
	/// </summary>
	public struct IPAddressString {
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
		public string Address;
	}

	public interface IRestEvents : IBaseEvents {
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

	internal interface IAuthEvents {
		byte[] GetEncoded();
	}

	internal interface ICurveKey {
		EcCurveData GetCurve();
	}

	/// <summary>
	/// Validate returns nothing, so an outcome can reach the caller only as an exception or through
	/// changes to the names and chain lists passed in.
	/// </summary>
	internal interface ICertificateValidator {
		void Validate(Certificate certificate, Certificate issuer, string hostName, string usage, System.Collections.Generic.List<string> names, byte[] data, System.Collections.Generic.List<byte[]> chain);
	}

	internal interface IDataSink {
		void Write(byte[] buffer, int offset, int count);
	}

	public interface IPacketHandler {
		void OnDataIn(byte[] data);
		void OnDataOut(byte[] data);
		void OnError(int errorCode, string description);
	}

	public interface ISymmetricCipher {
		/// <summary>
		/// Takes the standard CipherMode and PaddingMode enums, not CipherModes, so CTR and XTS
		/// from that enum cannot be passed directly.
		/// </summary>
		void Initialize(string algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string options);
		/// <summary>
		/// Encrypt and Decrypt carry a final flag, while Update and Final carry an encrypt flag
		/// instead; ProcessBlock writes into the caller's output array rather than returning a new
		/// one.
		/// </summary>
		byte[] Encrypt(byte[] buffer, int offset, int count, bool final);
		byte[] Decrypt(byte[] buffer, int offset, int count, bool final);
		void ProcessBlock(byte[] input, int offset, byte[] output, bool encrypt);
		byte[] Update(byte[] buffer, int offset, int count, bool encrypt);
		byte[] Final(byte[] buffer, int offset, int count, bool encrypt);
	}

	public interface ChannelEventSink : IBaseEvents {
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
		/// FireMessageIn reports only a compressed flag and a length, with no payload bytes.
		/// </summary>
		void FireMessageIn(bool compressed, int messagelength);
	}

	public interface IFtpEvents : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}

	internal interface IStreamControl {
		void SetBlocking(bool blocking);
		void Send(byte[] buffer, int offset, int count);
		void SetTimeout(int timeout);
		void Connect();
		void Disconnect();
		void SendLine(string line);
		/// <summary>
		/// Expect returns a bool rather than throwing, so callers must check the result to know
		/// whether the text arrived.
		/// </summary>
		bool Expect(string text);
		void Reset();
		bool IsConnected();
	}

	internal interface IDigest {
		void Update(byte[] buffer, int offset, int count);
		byte[] Finish();
		/// <summary>
		/// GetByteCount returns a long, so a running count does not overflow at 2 GiB of input.
		/// </summary>
		long GetByteCount();
	}

	/// <summary>
	/// Next is a pointer-sized field at the start of the struct, followed by two inline
	/// 16-character strings and an int; these sizes and this order are part of the native layout.
	/// </summary>
	public struct IPAddrString {
		public nint Next;
		public IPAddressString IpAddress;
		public IPAddressString IpMask;
		public int Context;
	}

	public interface IDatagramEvents {
		void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}

	/// <summary>
	/// An RSA public key is the modulus, from IModulusKey, plus GetExponent, with the encoded form
	/// coming from IAuthEvents.
	/// </summary>
	internal interface IRsaKey : IPrivateKey, IAuthEvents, IModulusKey {
		AsnInteger GetExponent();
	}

	public interface ITransferEvents {
		void FireError(int errorCode, string description);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}

	/// <summary>
	/// Functions is a struct held by value, so copying a ProviderInfo copies all five nint slots
	/// along with Handle, Name, Description and Flags.
	/// </summary>
	internal struct ProviderInfo {
		public nint Handle;
		public string Name;
		public string Description;
		public FunctionTable Functions;
		public int Flags;
	}

	public interface IMXEvents {
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string domain, string mailServer, int precedence, int timeToLive, int statusCode, string description, bool authoritative);
	}

	public interface IPop3Events : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireHeader(string @field, string value);
		void FireMessageList(int messageNumber, string messageUID, int messageSize);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		/// <summary>
		/// Only the POP3 FireTransfer adds an EOL flag after the text bytes.
		/// </summary>
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}

	internal interface IIcmpEvents {
		void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress);
		void FireError(int errorCode, string description);
		void FireReadyToSend();
	}

	internal struct VersionPair {
		public int Major;
		public int Minor;
	}

	public interface IWebSocketClientEvents : IBaseEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		/// <summary>
		/// Incoming data carries a format code plus separate EOM and EOL flags, so one message may
		/// arrive over several calls.
		/// </summary>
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

	internal interface ITraceRouteEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// FireHop and FireHopResolved share hopNumber, which is what lets a resolved host name be
		/// matched to the earlier timing report.
		/// </summary>
		void FireHop(int hopNumber, string hostAddress, int duration);
		void FireHopResolved(int hopNumber, int statusCode, string hopHostName);
	}

	public interface ILdapEvents : IBaseEvents {
		void FireConnected(int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDisconnected(int statusCode, string description);
		void FireError(int errorCode, string description);
		void FireResult(int messageId, string DN, int resultCode, string resultDescription);
		void FireSearchComplete(int messageId, string DN, int resultCode, string resultDescription);
		void FirePITrail(int direction, string description, string message);
		/// <summary>
		/// cancelSearch is a bool array so a handler can write a value the caller reads after each
		/// page; result callbacks share messageId so they can be tied back to their request.
		/// </summary>
		void FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch);
		void FireSearchResult(int messageId, string DN);
		void FireSearchResultReference(int messageId, string ldapUrl);
		void FireExtendedResponse(int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue);
		void FireGroupList(string name, string description, string dn);
		void FireUserList(string name, string description, string lastLogon, string memberOf, string dn);
		void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn);
	}

	internal interface IDsaDomainParameters {
		AsnInteger GetP();
		AsnInteger GetQ();
		AsnInteger GetG();
	}

	/// <summary>
	/// Clone returns a separate IHashAlgorithm, which lets a caller branch a running hash before
	/// calling Finish.
	/// </summary>
	public interface IHashAlgorithm {
		void Initialize(string algorithm);
		void Update(byte[] buffer, int offset, int count, bool final);
		void Reset();
		byte[] Finish();
		IHashAlgorithm Clone();
	}

	/// <summary>
	/// Nearly every client sink here inherits these two members; adding a member would force a
	/// change in every implementer of those sinks.
	/// </summary>
	public interface IBaseEvents {
		void FireSSLStatus(string message);
		void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}

	public interface IWebDavEvents : IBaseEvents {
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

	public interface SslEventSink {
		void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string connectionId, string message);
		/// <summary>
		/// The array parameters are reply slots through which a handler can hand back a certificate
		/// store type, store, password and subject for the connection.
		/// </summary>
		void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
	}

	public interface ITransferProgressEvents : IBaseEvents {
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FireHeader(string @field, string value);
		void FireLog(int logLevel, string message, string logType);
		/// <summary>
		/// FireProgress reports totalBytes as well as percentDone, so a handler can compute its own
		/// ratio, for example 500 of 2000 bytes gives 25.
		/// </summary>
		void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}

	public interface IMac {
		void Initialize(string algorithm, byte[] key);
		void Update(byte[] buffer, int offset, int count, bool final);
		void Reset();
		byte[] Finish();
	}

	public interface IOpmlEvents : IBaseEvents {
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

	public interface ILogWriter {
		void WriteInfo(string message);
		void WriteWarning(string message);
		void WriteError(string message);
		void WriteDebug(string message);
		void Begin();
		void End();
	}

	/// <summary>
	/// IPrivateKey, IAuthEvents and IModulusKey are already inherited through IRsaKey, so listing
	/// them again adds no members; the six getters below complete the private key next to the
	/// modulus and exponent.
	/// </summary>
	internal interface RsaFullKeyAsn : IRsaKey, IPrivateKey, IAuthEvents, IModulusKey {
		AsnInteger GetPrivateExponent();
		AsnInteger GetPrime1();
		AsnInteger GetPrime2();
		AsnInteger GetExponent1();
		AsnInteger GetExponent2();
		AsnInteger GetCoefficient();
	}

	public interface MailEventSink : IBaseEvents {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
	}

	/// <summary>
	/// Five pointer-sized slots; default(FunctionTable) has each slot set to zero.
	/// </summary>
	internal struct FunctionTable {
		public nint Open;
		public nint Close;
		public nint Read;
		public nint Write;
		public nint Control;
	}

	/// <summary>
	/// Unlike IRestEvents, this sink has no FireConnectionStatus or FireRedirect, and adds entity,
	/// entry and property callbacks.
	/// </summary>
	public interface IODataEvents : IBaseEvents {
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
	/// Because an interface can only inherit interfaces, AsymmetricKeyBase must itself be an
	/// interface.
	/// </summary>
	internal interface IDsaKey : AsymmetricKeyBase, IAuthEvents, IModulusKey {
		AsnInteger GetPublicValue();
	}

	/// <summary>
	/// RSAParameters is a struct of byte arrays, so copies share key material; the OAEP and PSS
	/// choices are passed per call rather than stored.
	/// </summary>
	public interface IRsaProvider {
		void ImportParameters(System.Security.Cryptography.RSAParameters parameters);
		void Clear();
		System.Security.Cryptography.RSAParameters ExportParameters();
		System.Security.Cryptography.RSAParameters GenerateKey(int keySize);
		byte[] Encrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm);
		byte[] Decrypt(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm);
		byte[] SignHash(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool encoded);
		bool VerifyHash(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool encoded);
	}

	public interface IWebSocketServerEvents : SslEventSink {
		/// <summary>
		/// protocol, statusCode and responseHeaders are array reply slots, so a handler can choose
		/// the protocol, status and extra headers for the opening handshake.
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
	/// Holds VersionPair by value, so copying a VersionInfo copies Major and Minor too.
	/// </summary>
	internal struct VersionInfo {
		public VersionPair Version;
		public int Build;
		public int Platform;
	}

	public interface ITftpServerEvents {
		void FireConnected(string connectionId, int statusCode, string description);
		void FireConnectionRequest(string remoteHost, int remotePort, string filename, string mode, int operation, bool[] accept);
		void FireDisconnected(string connectionId, int statusCode, string description);
		/// <summary>
		/// FireError is the only member here without a connectionId.
		/// </summary>
		void FireError(int errorCode, string description);
		void FireStartTransfer(string connectionId, int direction);
		void FireTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(string connectionId, int direction);
		void FireLog(string connectionId, int logLevel, string message, string logType);
	}

	public interface ISyslogEvents {
		void FireError(int errorCode, string description);
		void FirePacketIn(int facilityCode, string facility, int severityCode, string severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort);
		void FireConnected(string remoteAddress, int remotePort, int statusCode, string description);
		void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description);
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		/// <summary>
		/// Both SSL authentication callbacks put the remote address and port first, so they differ
		/// from the IBaseEvents and SslEventSink versions.
		/// </summary>
		void FireSSLServerAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void FireSSLStatus(string remoteAddress, int remotePort, string message);
	}

	/// <summary>
	/// No StructLayout attribute is given, so C#'s default sequential layout applies; field order,
	/// the 260 and 132 character buffers and the 8-byte Address array set the native size, so
	/// reordering or resizing fields changes the layout.
	/// </summary>
	public struct AdapterInfo {
		public nint Next;
		public int ComboIndex;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
		public string AdapterName;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 132)]
		public string Description;
		public int AddressLength;
		/// <summary>
		/// ByValArray with SizeConst 8 makes Address an inline 8-byte block; AddressLength is a
		/// separate field stored next to it.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Address;
		public int Index;
		public int Type;
		public int DhcpEnabled;
		public nint CurrentIpAddress;
		public IPAddrString IpAddressList;
		public IPAddrString GatewayList;
		public IPAddrString DhcpServer;
		/// <summary>
		/// A bool field marshals as a 4-byte value by default inside a struct, which is part of the
		/// layout between DhcpServer and PrimaryWinsServer.
		/// </summary>
		public bool HaveWins;
		public IPAddrString PrimaryWinsServer;
		public IPAddrString SecondaryWinsServer;
		public int LeaseObtained;
		public int LeaseExpires;
	}

	/// <summary>
	/// Values 1 to 5 coincide with the standard CipherMode values for CBC, ECB, OFB, CFB and CTS,
	/// so casting those five between the two enums keeps their names; 6 and 7 have no named
	/// counterpart there.
	/// </summary>
	public enum CipherModes : int {
		CBC = 1,
		ECB = 2,
		OFB = 3,
		CFB = 4,
		CTS = 5,
		CTR = 6,
		XTS = 7,
	}

	internal interface IEcPrivateKey : IPrivateKey, IAuthEvents, ICurveKey {
		AsnInteger GetD();
	}

	public interface IErrorEvents {
		void FireError(int errorCode, string description);
	}

	internal interface IDataEvents {
		IDsaDomainParameters GetDomainParameters();
	}

	/// <summary>
	/// The public side of an EC key is its point plus the curve from ICurveKey; IEcPrivateKey
	/// carries GetD over the same curve accessor.
	/// </summary>
	internal interface EcdsaKey : AsymmetricKeyBase, IAuthEvents, ICurveKey {
		EcPoint GetPublicPoint();
	}

	public interface IPkcs11Events {
		void OnError(int errorCode, string description);
		void OnSlotInfo(int slotId, string label, string manufacturer, bool tokenPresent, string model, string serialNumber, string description);
		void OnProgress(int current, int total);
		void OnCertificate(byte[] certEncoded, string subject, byte[] id, string label, int keyType, int flags);
		/// <summary>
		/// signature is passed by ref, so a handler can replace the whole array and the caller sees
		/// the new one.
		/// </summary>
		void OnSign(byte[] data, string algorithm, byte[] id, int flags, System.Collections.Hashtable attributes, ref byte[] signature);
	}

	internal interface IPingEvents {
		void FireError(int errorCode, string description);
		void FireResponse(int requestId, string responseSource, string responseStatus, int responseTime);
	}

	/// <summary>
	/// SetActive and IsActive form a flag pair, and SendQuery takes an already built query as raw
	/// bytes.
	/// </summary>
	internal interface IDnsTransport {
		bool IsActive();
		void SetActive(bool active);
		void RestartBase();
		void ShutdownBase();
		void SendQuery(byte[] query);
		void FinishBase();
	}

	internal interface ITickSource {
		/// <summary>
		/// GetTicks returns a long; nothing in this contract fixes the unit.
		/// </summary>
		long GetTicks();
	}
}
