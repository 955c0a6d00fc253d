/*
 * Declares event-callback interfaces, delegates, a parameter accessor interface and a cache
 * struct. Every Fire method returns void, so an interface callback can hand a value back only
 * through its array parameters, such as bool[] accept or string[] signedData; the callee writes
 * into them and the caller reads the same array afterwards. Several interfaces extend others
 * (ITLSServerEvents, IXAdESVerifierEvents, IASiCVerifierEvents, xy), so an implementer must supply
 * the inherited members too. Server-side interfaces pass a long connectionId first in most calls.
 */
namespace sbx220w {
	/// <summary>
	/// Extends ITLSServerEvents, so an implementer must also provide the full TLS server set
	/// alongside the members declared here.
	/// </summary>
	public interface IWebSocketServerEvents : ITLSServerEvents {
		/// <summary>
		/// The request's HTTP method, URI and credentials arrive as plain strings, and allow is the
		/// only writable argument, so any verdict on the attempt must be written into that array.
		/// The WebDAV, TSP and OCSP server interfaces declare the same signature.
		/// </summary>
		void FireAuthAttempt(long connectionId, string httpMethod, string uri, string authMethod, string username, string password, bool[] allow);
		void FireKeepAliveResponse(long connectionId);
		/// <summary>
		/// Each payload call carries a last flag, so a handler that assembles whole messages has to
		/// keep state between calls and treat last as the end marker.
		/// </summary>
		void FireTextData(long connectionId, string text, bool last);
		void FireBinaryData(long connectionId, byte[] data, bool last);
		/// <summary>
		/// Along with FireAuthAttempt and FireExternalSign, this is one of the members here that
		/// takes a writable array, handled.
		/// </summary>
		void FireGetRequest(long connectionId, string uri, bool[] handled);
		/// <summary>
		/// Redeclared with new because ITLSServerEvents already has a FireExternalSign with exactly
		/// this signature. The new hides the inherited member, and one public method in an
		/// implementing class satisfies both unless they are implemented explicitly.
		/// </summary>
		new void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	}

	/// <summary>
	/// Extends ITLSClientEvents, whose members identify the peer by host string rather than a
	/// connection id. The connect, disconnect and payload callbacks added here take no id either.
	/// </summary>
	public interface IWebSocketClientEvents : ITLSClientEvents {
		void FireKeepAliveResponse();
		void FireTextData(string text, bool last);
		void FireBinaryData(byte[] data, bool last);
		void FireConnect();
		void FireDisconnect();
	}

	/// <summary>
	/// Unlike the public interfaces, these internal delegates return values through ref parameters.
	/// Here username, password and handled can all be replaced by the handler, and the caller sees
	/// the new values once the invocation returns.
	/// </summary>
	internal delegate void AuthCredentialsHandler(object sender, Qam request, Qai response, ref string username, ref string password, ref bool handled);

	/// <summary>
	/// Everything arrives as raw IntPtr values plus counts and sizes, so a managed handler receives
	/// addresses rather than marshalled objects. It returns nothing, so any output can only go
	/// through memory that the pointers refer to.
	/// </summary>
	internal delegate void NativeCallback(System.IntPtr context, int eventId, int paramCount, System.IntPtr parameters, int flags, System.IntPtr buffer, System.IntPtr result, int resultSize);

	/// <summary>
	/// Returns a bool, one of the few non-void delegates here. The state argument is typed object,
	/// so the handler has to cast it back to whatever the caller supplied.
	/// </summary>
	internal delegate bool CryptoOperationHandler(object sender, QHf key, byte[] data, QHf algorithm, object state, SBCryptoProv.TElCPParameters parameters);

	/// <summary>
	/// accept is passed by ref, so the handler may change the caller's value. If the handler leaves
	/// it untouched, the caller keeps whatever it set before the invocation.
	/// </summary>
	internal delegate void AuthResultHandler(object sender, Qam request, Qai response, ref bool accept);

	/// <summary>
	/// challenge is read-only input, while answer and handled are both ref, so one call can supply
	/// an answer and set handled together.
	/// </summary>
	internal delegate void AuthChallengeHandler(object sender, Qam request, Qai response, string challenge, ref string answer, ref bool handled);

	/// <summary>
	/// Only error and notification callbacks. This pair recurs across many interfaces here, and
	/// ICertificateManagerEvents, ICryptoKeyEvents, IHashEvents and IMessageEvents consist of
	/// exactly these two.
	/// </summary>
	public interface IKeyManagerEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Declares the same six members in the same order as IXMLSignerBaseEvents, but neither
	/// interface extends the other. An object typed as one cannot be passed where the other is
	/// expected unless its class implements both.
	/// </summary>
	public interface IXMLSignerEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// The operation id, hash algorithm, parameters and data arrive as strings, and signedData
		/// is the writable slot. Many client-side interfaces repeat this exact signature; the
		/// server-side ones put connectionId first, and IDCAuthEvents inserts keyId.
		/// </summary>
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireResolveReference(int referenceIndex, string uri);
		/// <summary>
		/// text, startTagWhitespace and endTagWhitespace are arrays, so a handler can replace the
		/// text or whitespace. level, indent, path and hasChildElements are context only.
		/// </summary>
		void FireFormatText(string[] text, int textType, int level, string indent);
		void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Has the accept, connect and disconnect shape of ITLSServerEvents without extending it. Its
	/// FireError has no connectionId, unlike the TLS server's.
	/// </summary>
	public interface ISAMLSPServerEvents {
		void FireError(int errorCode, string description);
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireConnect(long connectionId, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionId);
		void FireSessionClosed(long connectionId);
		void FireSessionEstablished(long connectionId, string username);
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireMetadataRequest(long connectionId, string[] metadata);
		/// <summary>
		/// Three writable arrays (protect, handled, statusCode) let a single handler call set each
		/// result independently.
		/// </summary>
		void FireResourceRequest(long connectionId, string url, bool[] protect, bool[] handled, int[] statusCode);
		void FireResourceOpen(long connectionId, string url, int[] operationStatus);
		void FireResourceRead(long connectionId, int size, int[] operationStatus);
		void FireResourceClose(long connectionId);
		/// <summary>
		/// The assertion travels in a string array, so the handler can replace it. The created
		/// variant also gets the assertion id as read-only input.
		/// </summary>
		void FireAssertionReceived(long connectionId, int assertionType, string[] assertion);
		void FireAssertionCreated(long connectionId, int assertionType, string assertionId, string[] assertion);
		void FireSessionStageChanged(long connectionId, string sessionId, string stage);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Extends ISOAPVerifierEvents, which in turn extends xy, so an implementer takes on three
	/// levels of members. This level adds the signing, formatting and timestamp hooks.
	/// </summary>
	public interface ISOAPSignerEvents : ISOAPVerifierEvents {
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireFormatText(string[] text, int textType, int level, string indent);
		void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
		/// <summary>
		/// The TSA and request arrive as strings, with timestampResponse and suppressDefault
		/// writable. The PDF, CAdES, Office, XAdES, ASiC and DCAuth interfaces declare the same
		/// signature.
		/// </summary>
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
	}

	public interface ISOAPVerifierEvents : xy {
		/// <summary>
		/// A cancel array is the only argument, the same shape as FireDocumentLoaded and
		/// FireContainerLoaded elsewhere here.
		/// </summary>
		void FireMessageLoaded(bool[] cancel);
		void FireResolveReference(int referenceIndex, string uri);
		/// <summary>
		/// digestValid is a plain bool, so this call reports an outcome and gives the handler
		/// nothing to change.
		/// </summary>
		void FireReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid);
	}

	/// <summary>
	/// Takes a sender first and an integer level alongside code and message, unlike ErrorHandler
	/// and NotificationHandler.
	/// </summary>
	public delegate void StatusHandler(object sender, int code, string message, int level);

	/// <summary>
	/// Extends EH. Only the send-side hook has a writable argument (skip); the receive-side hook
	/// takes none.
	/// </summary>
	public interface IMessageAttachmentEvents : EH {
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] skip);
	}

	public interface IXMLDecryptorEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// cancelDecryption is the only parameter, so any key material the decryptor needs cannot
		/// come back through this call's arguments.
		/// </summary>
		void FireDecryptionInfoNeeded(bool[] cancelDecryption);
		void FireSaveExternalData(byte[] externalData);
		/// <summary>
		/// Mirrors FireExternalSign: the operation id, algorithm, parameters and encrypted data
		/// arrive as strings, and data is the writable slot. IPDFDecryptorEvents, IPDFSignerEvents
		/// and IMailReaderEvents declare the same signature.
		/// </summary>
		void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IPDFDecryptorEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// Identifies the recipient by an issuer RDN string plus serial-number and subject-key-id
		/// bytes. needCredential is read-only and skipThis is writable. The PDF verifier and signer
		/// repeat this signature.
		/// </summary>
		void FireEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] skipThis);
		void FireDocumentLoaded(bool[] cancel);
		void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Signature and timestamp callbacks here take a leading index before entityLabel. The TLS
	/// client and chain-validation hooks are declared again rather than inherited.
	/// </summary>
	public interface IPDFVerifierEvents {
		void FireError(int errorCode, string description);
		void FireDocumentLoaded(bool[] cancel);
		void FireEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] skipThis);
		/// <summary>
		/// validateSignature and validateChain are separate writable flags, so a handler can keep
		/// one check and drop the other. FireTimestampFound follows the same pattern.
		/// </summary>
		void FireSignatureFound(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult);
		void FireChainValidated(int index, string entityLabel, int validationResult, int validationDetails);
		void FireTimestampFound(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateTimestamp, bool[] validateChain);
		/// <summary>
		/// Reports three separate integers: the timestamp's own validationResult, and the chain's
		/// result and details. The time arrives as a string.
		/// </summary>
		void FireTimestampValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
		void FireNotification(string eventId, string eventParam);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireTLSCertNeeded(string host, string caNames);
		void FireChainElementNeeded(int kind, string certRDN, string caCertRDN);
		/// <summary>
		/// action is an int[], so the reply here is an integer code rather than a bool.
		/// FireChainElementNeeded has no writable argument at all.
		/// </summary>
		void FireChainElementDownload(int kind, string certRDN, string caCertRDN, string location, int[] action);
		void FireChainValidationProgress(string eventKind, string certRDN, string caCertRDN, int[] action);
	}

	public interface IXMLEncryptorEvents {
		void FireError(int errorCode, string description);
		void FireFormatText(string[] text, int textType, int level, string indent);
		void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Only three members; the cancel array of the document-loaded hook is the sole writable
	/// argument.
	/// </summary>
	public interface IPDFEncryptorEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
		void FireDocumentLoaded(bool[] cancel);
	}

	/// <summary>
	/// Repeats every member of IPDFVerifierEvents with identical signatures, and adds external sign
	/// and decrypt, a timestamp request and a widget pre-render hook. A class implementing both
	/// interfaces can therefore reuse one method for each shared member.
	/// </summary>
	public interface IPDFSignerEvents {
		void FireError(int errorCode, string description);
		void FireEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyId, bool needCredential, bool[] skipThis);
		void FireDocumentLoaded(bool[] cancel);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data);
		void FireNotification(string eventId, string eventParam);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireTLSCertNeeded(string host, string caNames);
		void FireChainElementNeeded(int kind, string certRDN, string caCertRDN);
		void FireChainElementDownload(int kind, string certRDN, string caCertRDN, string location, int[] action);
		void FireChainValidationProgress(string eventKind, string certRDN, string caCertRDN, int[] action);
		void FireSignatureFound(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult);
		void FireChainValidated(int index, string entityLabel, int validationResult, int validationDetails);
		void FireTimestampFound(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateTimestamp, bool[] validateChain);
		void FireTimestampValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
		/// <summary>
		/// Passes only writable flags, hide and cancel; none of its parameters describes the widget
		/// itself.
		/// </summary>
		void FirePreRenderWidget(bool[] hide, bool[] cancel);
	}

	/// <summary>
	/// Peers are named by host strings, and FireError carries no connection id, in contrast to
	/// ITLSServerEvents.
	/// </summary>
	public interface ITLSClientEvents {
		void FireError(int errorCode, string description);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		/// <summary>
		/// Has no writable argument, whereas the server-side FireTLSPSK hands psk and ciphersuite
		/// back through string arrays.
		/// </summary>
		void FireTLSPSK(string host, string hint);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Base contract extended by IWebSocketServerEvents and IWebDAVServerEvents. FireAccept and
	/// FireNotification are the only members without a connectionId; all the others take it as
	/// their first argument.
	/// </summary>
	public interface ITLSServerEvents {
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireError(long connectionId, int errorCode, string description);
		void FireConnect(long connectionId, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionId);
		/// <summary>
		/// Gets the requested serverName and an abort flag. FireTLSCertValidate, by contrast,
		/// receives only the connection id and its accept slot, with no certificate details.
		/// </summary>
		void FireTLSHandshake(long connectionId, string serverName, bool[] abort);
		void FireTLSEstablished(long connectionId);
		void FireTLSPSK(long connectionId, string identity, string[] psk, string[] ciphersuite);
		void FireTLSShutdown(long connectionId);
		void FireTLSCertValidate(long connectionId, bool[] accept);
		/// <summary>
		/// Delivers raw bytes with no last flag, unlike the WebSocket payload callbacks.
		/// </summary>
		void FireData(long connectionId, byte[] buffer);
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// FireStart reports index, total and detached as inputs, with cancel as the writable slot.
	/// </summary>
	public interface ICAdESSignerEvents {
		void FireError(int errorCode, string description);
		void FireStart(int index, int total, bool detached, bool[] cancel);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
		void FireChainElementNeeded(int kind, string certRDN, string caCertRDN);
		void FireChainElementDownload(int kind, string certRDN, string caCertRDN, string location, int[] action);
		void FireChainValidationProgress(string eventKind, string certRDN, string caCertRDN, int[] action);
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireTLSCertNeeded(string host, string caNames);
	}

	/// <summary>
	/// Uses explicit get/set pairs instead of C# properties: four ints, three strings, a bool and a
	/// byte array. That makes nine pairs, so an implementer must supply eighteen methods.
	/// </summary>
	public interface IParameterSet {
		int GetKind();
		void SetKind(int value);
		int GetFlags();
		void SetFlags(int value);
		int GetVersion();
		void SetVersion(int value);
		int GetSize();
		void SetSize(int value);
		string GetName();
		void SetName(string value);
		string GetValue();
		void SetValue(string value);
		string GetDescription();
		void SetDescription(string value);
		bool GetEnabled();
		void SetEnabled(bool value);
		byte[] GetData();
		void SetData(byte[] value);
	}

	/// <summary>
	/// offset, length and contentType are all ref, so the handler can replace the requested range
	/// and type. If a handler sets offset to 100 and length to 50, the caller holds 100 and 50
	/// after the call.
	/// </summary>
	public delegate void RangeRequestHandler(object sender, ref long offset, ref long length, ref string contentType);

	/// <summary>
	/// Unlike the PDF and XML verifiers, the signature and timestamp callbacks here take no leading
	/// index. They are told apart only by entityLabel, issuer and serial.
	/// </summary>
	public interface ICAdESVerifierEvents {
		void FireChainValidated(string entityLabel, int validationResult, int validationDetails);
		void FireError(int errorCode, string description);
		void FireSignatureValidated(string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult);
		void FireSignatureFound(string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireTimestampFound(string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateTimestamp, bool[] validateChain);
		/// <summary>
		/// Two parameters carry zJ attributes whose string arguments differ from the parameter
		/// names; the C# names are what implementers see.
		/// </summary>
		void FireTimestampValidated(string entityLabel, byte[] issuerRDN, byte[] serialNumber, string time, [zJ("SignatureValidity")] int validationResult, [zJ("ChainValidity")] int chainValidationResult, int chainValidationDetails);
		void FireNotification(string eventId, string eventParam);
		void FireChainElementNeeded(int kind, string certRDN, string caCertRDN);
		void FireChainElementDownload(int kind, string certRDN, string caCertRDN, string location, int[] action);
		void FireChainValidationProgress(string eventKind, string certRDN, string caCertRDN, int[] action);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireTLSCertNeeded(string host, string caNames);
	}

	public delegate long SizeProvider(object sender);

	public interface IXMLSignatureCheckEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
		void FireSignatureFound(string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		/// <summary>
		/// validationResult carries a zJ attribute, as it does in
		/// IXMLVerifierEvents.FireSignatureValidated.
		/// </summary>
		void FireSignatureValidated(string entityLabel, byte[] issuerRDN, byte[] serialNumber, [zJ("XMLSignatureValidity")] int validationResult);
	}

	public interface ICertificateManagerEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Extends xy and adds one hook. IOfficeSignerEvents extends xy directly, not this interface,
	/// so the two share xy's members and an identical FireDocumentLoaded.
	/// </summary>
	public interface IOfficeVerifierEvents : xy {
		void FireDocumentLoaded(bool[] cancel);
	}

	public interface IMessageSignerEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	}

	public interface ICryptoKeyEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IOfficeSignerEvents : xy {
		void FireDocumentLoaded(bool[] cancel);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
	}

	public interface IOfficeDecryptorEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// Only cancel is writable, and no password slot appears among the parameters.
		/// </summary>
		void FireDecryptionPasswordNeeded(bool[] cancel);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Matches ISAMLSPServerEvents for the connection, session, metadata and assertion callbacks,
	/// drops its resource and stage hooks, and adds FireVerifyCredentials.
	/// </summary>
	public interface ISAMLIdPServerEvents {
		void FireError(int errorCode, string description);
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireConnect(long connectionId, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionId);
		void FireSessionClosed(long connectionId);
		void FireSessionEstablished(long connectionId, string username);
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireMetadataRequest(long connectionId, string[] metadata);
		void FireAssertionReceived(long connectionId, int assertionType, string[] assertion);
		void FireAssertionCreated(long connectionId, int assertionType, string assertionId, string[] assertion);
		/// <summary>
		/// username, password and sp are inputs, and the verdict goes back through valid.
		/// </summary>
		void FireVerifyCredentials(long connectionId, string username, string password, string sp, bool[] valid);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IXAdESVerifierEvents : xy {
		void FireDocumentLoaded(bool[] cancel);
		void FireResolveReference(int referenceIndex, string uri);
		void FireReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid);
	}

	/// <summary>
	/// Extends IXAdESVerifierEvents, so it inherits xy plus the verifier hooks. It adds the same
	/// four signing-side members that ISOAPSignerEvents declares.
	/// </summary>
	public interface IXAdESSignerEvents : IXAdESVerifierEvents {
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireFormatText(string[] text, int textType, int level, string indent);
		void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
	}

	/// <summary>
	/// FireSignatureFound and FireSignatureValidated take a leading index here, while the
	/// same-named callbacks in IXMLSignatureCheckEvents omit it.
	/// </summary>
	public interface IXMLVerifierEvents {
		void FireError(int errorCode, string description);
		void FireDocumentLoaded(bool[] cancel);
		void FireReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid);
		void FireResolveReference(int referenceIndex, string uri);
		void FireSignatureFound(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(int index, string entityLabel, byte[] issuerRDN, byte[] serialNumber, [zJ("XMLSignatureValidity")] int validationResult);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IXMLSignerBaseEvents {
		void FireError(int errorCode, string description);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireResolveReference(int referenceIndex, string uri);
		void FireFormatText(string[] text, int textType, int level, string indent);
		void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Repeats most ITLSServerEvents signatures, except FireData, without extending it, and adds an
	/// auth hook and a timestamp callback.
	/// </summary>
	public interface ITSPServerEvents {
		void FireAuthAttempt(long connectionId, string httpMethod, string uri, string authMethod, string username, string password, bool[] allow);
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireError(long connectionId, int errorCode, string description);
		void FireConnect(long connectionId, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionId);
		void FireTLSEstablished(long connectionId);
		void FireTLSPSK(long connectionId, string identity, string[] psk, string[] ciphersuite);
		void FireTLSShutdown(long connectionId);
		void FireTLSCertValidate(long connectionId, bool[] accept);
		/// <summary>
		/// The policy and message imprint are inputs; response and reject are both writable.
		/// </summary>
		void FireTimestampRequest(long connectionId, string tsaPolicy, byte[] messageImprint, string[] response, bool[] reject);
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTLSHandshake(long connectionId, string serverName, bool[] abort);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IArchiveReaderEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// Three writable arrays let the handler choose an int extractionMode, a destinationPath
		/// string and a skip flag. FireAfterExtractFile only reports an int result.
		/// </summary>
		void FireBeforeExtractFile(string path, long fileSize, int[] extractionMode, string[] destinationPath, bool[] skip);
		void FireAfterExtractFile(string path, long fileSize, int result);
		/// <summary>
		/// Carries the current item's processed and total counts plus overall counts, as longs.
		/// With processed 50 of total 200 and overallProcessed 1000 of overallTotal 4000, both
		/// ratios are 25%.
		/// </summary>
		void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel);
		void FireRecipientFound(byte[] publicKeyHash, bool certFound);
		void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel);
		void FireSignatureFound(string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Like the TSP server, it repeats ITLSServerEvents signatures without extending it, here
	/// without FireData or FireTLSHandshake, and adds an auth hook and the status callback.
	/// </summary>
	public interface IOCSPServerEvents {
		void FireAuthAttempt(long connectionId, string httpMethod, string uri, string authMethod, string username, string password, bool[] allow);
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireError(long connectionId, int errorCode, string description);
		void FireConnect(long connectionId, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionId);
		void FireTLSEstablished(long connectionId);
		void FireTLSPSK(long connectionId, string identity, string[] psk, string[] ciphersuite);
		void FireTLSShutdown(long connectionId);
		void FireTLSCertValidate(long connectionId, bool[] accept);
		/// <summary>
		/// The certificate is identified by hash algorithm, issuer name hash, issuer key hash and
		/// serial. The answer is collected through five writable arrays: certStatus and reason as
		/// ints, and revocationTime, thisUpdate and nextUpdate as strings.
		/// </summary>
		void FireStatusRequest(long connectionId, string hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] certificateSerial, int[] certStatus, int[] reason, string[] revocationTime, string[] thisUpdate, string[] nextUpdate);
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IArchiveWriterEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// dataSource, localPath and action are writable here. FireBeforeCompressFile and
		/// FireAfterCompressFile receive dataSource as a plain int and can change nothing.
		/// </summary>
		void FirePrepareFile(string path, long fileSize, int[] dataSource, string[] localPath, int[] action);
		void FireBeforeCompressFile(string path, long fileSize, int dataSource);
		void FireAfterCompressFile(string path, long fileSize, int dataSource);
		void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel);
		void FireRecipientFound(byte[] publicKeyHash, bool certFound);
		void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// The FTP, IMAP and SMTP client contracts share command and reply tracing, an argument-less
	/// FireBeforeAuth, a cancellable FireProgress and TLS client callbacks declared again rather
	/// than inherited.
	/// </summary>
	public interface IFTPClientEvents {
		void FireBeforeAuth();
		void FireCommand(string cmd);
		void FireCommandReply(string cmd, string reply);
		void FireCommandReplyData(string cmd, string data);
		void FireError(int errorCode, string description);
		/// <summary>
		/// Takes total before current, the reverse of the archive interfaces' processed-then-total
		/// order, so the positional arguments must not be swapped.
		/// </summary>
		void FireProgress(long total, long current, bool[] cancel);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		void FireTLSPSK(string host, string hint);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Has the same parameter list as the client-side FireError members and no sender argument, so
	/// one method with that shape fits both.
	/// </summary>
	public delegate void ErrorHandler(int errorCode, string description);

	/// <summary>
	/// These delegates match the TLS client, chain-validation and notification interface members
	/// parameter for parameter; TLSEstablishedHandler, for instance, equals
	/// ITLSClientEvents.FireTLSEstablished.
	/// </summary>
	public delegate void TLSEstablishedHandler(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);

	public delegate void TLSHandshakeHandler(string serverHost, bool[] abort);

	public delegate void TLSShutdownHandler(string host);

	public delegate void ChainValidationProgressHandler(string eventKind, string certRDN, string caCertRDN, int[] action);

	public delegate void ChainElementNeededHandler(int kind, string certRDN, string caCertRDN);

	public delegate void ChainElementDownloadHandler(int kind, string certRDN, string caCertRDN, string location, int[] action);

	public delegate void NotificationHandler(string eventId, string eventParam);

	/// <summary>
	/// A struct, so assigning it copies Key and Timestamp, while copying Data and Certificates
	/// duplicates only the array references, leaving both copies sharing the same array contents. A
	/// default instance has a null Key, null arrays and DateTime.MinValue.
	/// </summary>
	internal struct CachedResponse {
		internal string Key;
		internal System.DateTime Timestamp;
		internal byte[] Data;
		internal SBX509.TElX509Certificate[] Certificates;
	}

	/// <summary>
	/// Several callbacks here exchange results through writable arrays: keySecret, allow,
	/// signedData and timestampResponse.
	/// </summary>
	public interface IDCAuthEvents {
		void FireKeySecretNeeded(string keyId, string[] keySecret);
		void FireParameterReceived(string name, string value);
		void FireCustomParametersReceived(string value);
		void FireSignRequest(int index, string signingCertificate, byte[] hash, string hashAlgorithm, string pars, string user, bool[] allow);
		void FireSignRequestCompleted(int index, string signingCertificate, byte[] hash, string hashAlgorithm, string pars, string user, byte[] signature);
		void FireError(int errorCode, string description);
		/// <summary>
		/// Inserts keyId between pars and data, so this signature differs from the five-string
		/// FireExternalSign used elsewhere and needs its own implementation.
		/// </summary>
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string keyId, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
	}

	public interface IIMAPClientEvents {
		void FireBeforeAuth();
		void FireCommand(string cmd);
		void FireCommandData(string cmd, string data);
		void FireCommandReply(string cmd, string reply);
		void FireCommandReplyData(string cmd, string data);
		void FireError(int errorCode, string description);
		void FireMailboxStatus(string name, int totalMessages, int recentMessages, int unseenMessages, int nextUid, int uidValidity);
		void FireProgress(long total, long current, bool[] cancel);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		void FireTLSPSK(string host, string hint);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Unlike the other TLS client contracts, it has no FireNotification. FireLaunchBrowser pairs a
	/// url with a writable handled flag, and FireWait pairs a seconds count with cancel.
	/// </summary>
	public interface IOAuthClientEvents {
		void FireError(int errorCode, string description);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		void FireTLSPSK(string host, string hint);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireLaunchBrowser(string url, bool[] handled);
		void FireWait(int seconds, bool[] cancel);
	}

	public interface IMessageTimestamperEvents {
		void FireError(int errorCode, string description);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IMailReaderEvents {
		void FireChainValidated(string entityLabel, int validationResult, int validationDetails);
		/// <summary>
		/// Has no writable argument, unlike the XML decryptor's version, and identifies the
		/// recipient by issuer RDN, serial number and subject key id.
		/// </summary>
		void FireDecryptionInfoNeeded(string issuerRDN, byte[] serialNumber, byte[] subjectKeyId);
		void FireError(int errorCode, string description);
		void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data);
		void FireSignatureFound(string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// FireKnownKeyReceived has no writable argument, while FireUnknownKeyReceived takes the
	/// decision back through an int action array.
	/// </summary>
	public interface ISSHClientEvents {
		void FireError(int errorCode, string description);
		void FireKnownKeyReceived(string algorithm, int bits, string fingerprintSHA256);
		void FireUnknownKeyReceived(string algorithm, int bits, string fingerprintSHA256, int[] action);
		void FireAuthFailed(int authenticationType);
		void FireAuthSucceeded();
		void FireAuthAttempt(int authType);
		void FireBanner(byte[] text, byte[] language);
		/// <summary>
		/// FirePasswordChangeRequest (newPassword, cancel) and FirePrivateKeyNeeded (skip) also
		/// take writable arrays.
		/// </summary>
		void FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] cancel);
		void FirePrivateKeyNeeded(bool[] skip);
		void FireConnect();
		void FireDisconnect(int closeReason);
		void FireCommandCompleted(string command, int exitStatus, string exitSignal, string exitMessage);
		void FireCommandStart(string command);
		/// <summary>
		/// Reports counts only; no data buffer appears in either data callback.
		/// </summary>
		void FireDataReceived(int channel, int length, int total);
		void FireDataSent(int bytesSent, int bytesPending);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
	}

	public interface ITimestampClientEvents {
		void FireError(int errorCode, string description);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
	}

	public interface IHashEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IKMIPServerEvents {
		void FireError(int errorCode, string description);
		/// <summary>
		/// Takes only the connection id, username and password, without the HTTP method and URI
		/// used by the HTTP-style servers.
		/// </summary>
		void FireAuthAttempt(long connectionId, string username, string password, bool[] allow);
		void FireRequest(long connectionId, string operation, string username, bool[] reject);
		void FireDestroyAction(long connectionId, string objectId, int objectType, int objectState, bool[] remove);
		/// <summary>
		/// keyAlgorithm, keyLength and defaultEccCurve are writable arrays, while the
		/// after-generation callbacks only report an id.
		/// </summary>
		void FireBeforeGenerateKey(long connectionId, string[] keyAlgorithm, int[] keyLength, string[] defaultEccCurve);
		void FireBeforeGenerateCert(long connectionId);
		void FireAfterGenerateKey(long connectionId, string keyId);
		void FireAfterGenerateCert(long connectionId, string certificateId);
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IMessageEvents {
		void FireError(int errorCode, string description);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Extends xy. IASiCSignerEvents extends this interface, so the signer also inherits
	/// FireContainerLoaded and FireFileExtractionStart.
	/// </summary>
	public interface IASiCVerifierEvents : xy {
		void FireContainerLoaded(bool[] cancel);
		/// <summary>
		/// skip and destinationPath are writable, and modified arrives as a string, not a DateTime.
		/// </summary>
		void FireFileExtractionStart(string fileName, long fileSize, string modified, bool[] skip, string[] destinationPath);
	}

	public interface IASiCSignerEvents : IASiCVerifierEvents {
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTimestampRequest(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);
	}

	public interface ISMTPClientEvents {
		void FireCommand(string cmd);
		void FireCommandData(string cmd, string data);
		void FireCommandReply(string cmd, string reply);
		void FireBeforeAuth();
		void FireError(int errorCode, string description);
		void FireProgress(long total, long current, bool[] cancel);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		void FireTLSPSK(string host, string hint);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireNotification(string eventId, string eventParam);
	}

	public interface IWebDAVClientEvents {
		void FireError(int errorCode, string description);
		void FireProgress(long total, long current, bool[] cancel);
		void FireListEntry(string fileData);
		/// <summary>
		/// Passes the status code as a string.
		/// </summary>
		void FireOperationError(string url, string operation, string statusCode, string message);
		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSCertNeeded(string host, string caNames);
		void FireTLSPSK(string host, string hint);
		void FireTLSHandshake(string serverHost, bool[] abort);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSShutdown(string host);
		void FireNotification(string eventId, string eventParam);
	}

	/// <summary>
	/// Extends ITLSServerEvents and redeclares FireExternalSign with new, as IWebSocketServerEvents
	/// does. Most operations come as a Before/middle/After triple keyed by connectionId and path.
	/// The Before callback takes an int[] action, and the others report through operationStatus, or
	/// for locking through lockToken or success.
	/// </summary>
	public interface IWebDAVServerEvents : ITLSServerEvents {
		void FireAuthAttempt(long connectionId, string httpMethod, string uri, string authMethod, string username, string password, bool[] allow);
		void FireQueryQuota(long connectionId, string path, long[] availableBytes, long[] usedBytes);
		void FireBeforeRequest(long connectionId, string httpMethod, string url, bool[] accept);
		new void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireBeforeCustomRequest(long connectionId, string httpMethod, string url, int[] operationStatus);
		void FireCustomRequest(long connectionId, string httpMethod, string url, int[] operationStatus);
		void FireAfterCustomRequest(long connectionId, string httpMethod, string url, int[] operationStatus);
		void FireBeforeLockObject(long connectionId, string path, int[] action);
		/// <summary>
		/// Owner, exclusiveLock, depth and timeout are inputs, and the new token comes back through
		/// lockToken. FireRefreshLock and FireUnlockObject receive an existing token as a plain
		/// string and reply through success.
		/// </summary>
		void FireLockObject(long connectionId, string path, string owner, bool exclusiveLock, int depth, long timeout, string[] lockToken);
		void FireAfterLockObject(long connectionId, string path, int[] operationStatus);
		void FireBeforeRefreshLock(long connectionId, string path, int[] action);
		void FireRefreshLock(long connectionId, string path, string lockToken, long timeout, bool[] success);
		void FireAfterRefreshLock(long connectionId, string path, int[] operationStatus);
		void FireBeforeUnlockObject(long connectionId, string path, int[] action);
		void FireUnlockObject(long connectionId, string path, string lockToken, bool[] success);
		void FireAfterUnlockObject(long connectionId, string path, int[] operationStatus);
		void FireBeforeCreateCollection(long connectionId, string path, int[] action);
		void FireCreateCollection(long connectionId, string path, int[] operationStatus);
		void FireAfterCreateCollection(long connectionId, string path, int[] operationStatus);
		void FireBeforeCreateCalendar(long connectionId, string path, int[] action);
		void FireCreateCalendar(long connectionId, string path, int[] operationStatus);
		void FireAfterCreateCalendar(long connectionId, string path, int[] operationStatus);
		void FireBeforeUploadObject(long connectionId, string path, int[] action);
		void FireUploadObject(long connectionId, string path, long restartAt, bool append, int[] operationStatus);
		/// <summary>
		/// FireWriteObject and FireReadObject carry no path, only connectionId (and size for
		/// reading), so any path they need must be kept from the earlier call on that connection.
		/// </summary>
		void FireWriteObject(long connectionId, int[] operationStatus);
		void FireUploadObjectCompleted(long connectionId, string path, int[] operationStatus);
		void FireBeforeDownloadObject(long connectionId, string path, int[] action);
		void FireDownloadObject(long connectionId, string path, long restartAt, int[] operationStatus);
		void FireReadObject(long connectionId, int size, int[] operationStatus);
		void FireDownloadObjectCompleted(long connectionId, string path, int[] operationStatus);
		void FireBeforeRemoveObject(long connectionId, string path, int[] action);
		void FireRemoveObject(long connectionId, string path, int[] operationStatus);
		void FireAfterRemoveObject(long connectionId, string path, int[] operationStatus);
		void FireBeforeRenameObject(long connectionId, string oldPath, string newPath, int[] action);
		void FireRenameObject(long connectionId, string oldPath, string newPath, bool overwrite, int[] operationStatus);
		void FireAfterRenameObject(long connectionId, string oldPath, string newPath, int[] operationStatus);
		void FireBeforeCopyObject(long connectionId, string oldPath, string newPath, int[] action);
		void FireCopyObject(long connectionId, string oldPath, string newPath, bool overwrite, int depth, int[] operationStatus);
		void FireAfterCopyObject(long connectionId, string oldPath, string newPath, int[] operationStatus);
		void FireBeforeSetAttributes(long connectionId, string path, int[] action);
		void FireSetAttribute(long connectionId, string path, string nsName, string name, string value, int[] operationStatus);
		void FireClearAttribute(long connectionId, string path, string nsName, string name, int[] operationStatus);
		void FireAfterSetAttributes(long connectionId, string path, int[] operationStatus);
		void FireBeforeBrowse(long connectionId, string path, int[] action);
		/// <summary>
		/// Sub-objects come back through a string array together with operationStatus, while
		/// FireListAttributes uses a string array with no status.
		/// </summary>
		void FireListSubObjects(long connectionId, string path, bool recursive, string[] objects, int[] operationStatus);
		void FireListAttributes(long connectionId, string path, string[] attributes);
		void FireReadAttribute(long connectionId, string path, string nsName, string name, string[] value, int[] operationStatus);
		void FireAfterBrowse(long connectionId, string path, int[] operationStatus);
		void FireFileError(long connectionId, string path, int errorCode);
		void FireHeadersPrepared(long connectionId);
	}

	/// <summary>
	/// Extends xJ and adds only the connectionId-first FireExternalSign.
	/// </summary>
	public interface IRESTServerEvents : xJ {
		void FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	}

	public delegate byte[] ByteTransform(byte[] data);

	public delegate object ObjectTransform(object value);

	public delegate int ByteCounter(byte[] data);

	public delegate void ObjectAction(object value);
}
