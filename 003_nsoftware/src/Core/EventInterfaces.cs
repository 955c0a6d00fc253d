/*
 * Declares the callback contracts that components use to report events to a host object, one
 * interface per kind of component. Replies travel back through array parameters such as bool[]
 * Accept, Int32[] Action or String[] SignedData. The implementer writes into the array the caller
 * passed, and because arrays are reference types the caller can read that value after the method
 * returns. Several interfaces extend others, so a class implementing the derived interface must
 * also implement the base members. Many interfaces declare the same FireError and FireNotification
 * pair, but each interface is still a distinct type.
 */
using System;

namespace Core {
	/// <summary>
	/// Extends IConnectionEvents with HTTP and WebSocket callbacks. Every member declared here
	/// takes an Int64 connection id as its first argument.
	/// </summary>
	public interface IHttpServerEvents : IConnectionEvents {
		void FireAuthAttempt(Int64 ConnectionId, String HTTPMethod, String URI, String AuthMethod, String Username, String Password, bool[] Allow);
		void FireKeepAliveResponse(Int64 ConnectionId);
		void FireTextData(Int64 ConnectionId, String Text, bool Last);
		void FireBinaryData(Int64 ConnectionId, byte[] Buffer, bool Last);
		void FireGetRequest(Int64 ConnectionId, String URI, bool[] Handled);
		/// <summary>
		/// The signature is identical to FireExternalSign in IConnectionEvents, so one public
		/// method in an implementing class satisfies both. The signed result goes back through
		/// SignedData.
		/// </summary>
		void FireExternalSign(Int64 ConnectionID, String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireWebSocketConnect(Int64 ConnectionID, String QueryString, String Key, String SubProtocol, String Extensions);
		void FireWebSocketDisconnect(Int64 ConnectionID);
	}

	/// <summary>
	/// Callbacks for signature, timestamp and certificate chain checking. Results and details
	/// arrive as raw Int32 codes, not enums.
	/// </summary>
	public interface ISignatureValidationEvents {
		void FireChainValidated(String SubjectRDN, Int32 ValidationResult, Int32 ValidationDetails);
		void FireError(Int32 ErrorCode, String Description);
		void FireSignatureValidated(String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, Int32 ValidationResult);
		/// <summary>
		/// FireSignatureFound and FireTimestampFound take identical parameters. ValidateSig and
		/// ValidateChain are separate replies, so a handler can ask for one check without the
		/// other.
		/// </summary>
		void FireSignatureFound(String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
		void FireTimestampFound(String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
		void FireTimestampValidated(String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, String Time,
		  [Label("SignatureValidity")] Int32 ValidationResult, [Label("ChainValidity")] Int32 ChainValidationResult, Int32 ChainValidationDetails);
		void FireNotification(String EventID, String EventParam);
		void FireChainElementNeeded(Int32 ElementKind, String Cert, String CACert);
		/// <summary>
		/// Action is a raw Int32 reply; FireChainValidationProgress uses the same form.
		/// </summary>
		void FireChainElementDownload(Int32 ElementKind, String Cert, String CACert, String Location, Int32[] Action);
		void FireChainValidationProgress(String ValidationEventType, String Cert, String CACert, Int32[] Action);
		void FireTLSCertValidate(String ServerHostname, String ServerIP, bool[] Accept);
		void FireTLSHandshake(String Host, bool[] Abort);
		void FireTLSEstablished(String Host, String Version, String Ciphersuite, byte[] ConnID, bool[] Abort);
		void FireTLSShutdown(String Host);
		void FireTLSCertNeeded(String Host, String CANames);
	}

	/// <summary>
	/// Base contract for connection-oriented components. Every member except FireAccept and
	/// FireNotification carries an Int64 ConnectionId; FireAccept receives only the remote address
	/// and port.
	/// </summary>
	public interface IConnectionEvents {
		void FireAccept(String RemoteAddress, Int32 RemotePort, bool[] Accept);
		void FireError(Int64 ConnectionId, Int32 Code, bool Fatal, bool Remote, String Description);
		void FireConnect(Int64 ConnectionId, String RemoteAddress, Int32 Port);
		void FireDisconnect(Int64 ConnectionId);
		void FireTLSHandshake(Int64 ConnectionID, String ServerName, bool[] Abort);
		void FireTLSEstablished(Int64 ConnectionId);
		/// <summary>
		/// Server-side PSK callback: the handler writes the key into PSK and may set CipherSuite.
		/// The client-side FireTLSPSK in IHttpClientEvents takes only Host and Hint and gets
		/// nothing back through its parameters.
		/// </summary>
		void FireTLSPSK(Int64 ConnectionId, String Identity, String[] PSK, String[] CipherSuite);
		void FireTLSShutdown(Int64 ConnectionId);
		/// <summary>
		/// Accept is the only reply, and no certificate is passed, only the connection id.
		/// </summary>
		void FireTLSCertValidate(Int64 ConnectionId, bool[] Accept);
		void FireData(Int64 ConnectionId, byte[] Buffer);
		void FireExternalSign(Int64 ConnectionID, String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireNotification(String EventID, String EventParam);
	}

	/// <summary>
	/// Callbacks for an HTTP client. Its TLS events are keyed by host name, not by a connection id
	/// as in IConnectionEvents.
	/// </summary>
	public interface IHttpClientEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireHeadersReceived();
		void FireHeadersPrepared();
		/// <summary>
		/// The order is Total then Current, matching ProgressEvent; IArchiveEvents.FireProgress
		/// instead puts Processed before Total, so positional calls must not be swapped.
		/// </summary>
		void FireProgress(Int64 Total, Int64 Current, bool[] Cancel);
		/// <summary>
		/// NewURL and AllowRedirection are both replies, so a handler can veto the redirect or
		/// point it at a different URL.
		/// </summary>
		void FireRedirection(String OldURL, String[] NewURL, bool[] AllowRedirection);
		void FireCookie(String CookieText);
		void FireDocumentBegin();
		void FireDocumentEnd();
		void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireTLSCertValidate(String ServerHost, String ServerIP, bool[] Accept);
		void FireTLSCertNeeded(String Host, String CANames);
		void FireTLSPSK(String Host, String Hint);
		void FireTLSHandshake(String Host, bool[] Abort);
		void FireTLSEstablished(String Host, String Version, String Ciphersuite, byte[] ConnectionId, bool[] Abort);
		void FireTLSShutdown(String Host);
		void FireNotification(String EventID, String EventParam);
	}

	/// <summary>
	/// In FireKeyNeeded and FireEntryKeyNeeded, Cancel is the only reply; no key comes back through
	/// these parameters.
	/// </summary>
	public interface IKeyStoreEvents {
		void FireKeyNeeded(bool[] Cancel);
		void FireEntryKeyNeeded(String EntryName, bool[] Cancel);
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	/// <summary>
	/// IBasicErrorEvents, IFailureEvents, IMessageEvents, IStatusEvents, IPlainErrorEvents and
	/// IPlainNotifyEvents declare the same two members. Because each is its own type, a component
	/// typed against one cannot be handed an object that implements only another.
	/// </summary>
	public interface IBasicErrorEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	/// <summary>
	/// Callbacks for a SAML server. Most members carry both a ConnectionID and a SessionID, and
	/// many reply through an Int32[] Action holding a raw code.
	/// </summary>
	public interface ISamlServerEvents {
		void FireError(Int64 ConnectionID, String SessionID, Int32 ErrorCode, bool Fatal, bool Remote, String Description);
		void FireAccept(String RemoteAddress, Int32 RemotePort, bool[] Accept);
		void FireConnect(Int64 ConnectionID, String RemoteAddress, Int32 RemotePort);
		void FireDisconnect(Int64 ConnectionID);
		void FireSessionDestroyed(Int64 ConnectionID, String SessionID);
		void FireSessionCreated(Int64 ConnectionID, String SessionID);
		void FireExternalSign(Int64 ConnectionID, String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireUserAuthStart(Int64 ConnectionID, String SessionID, String SP, String SupportedAuths, String[] SelectedAuth, Int32[] Action);
		/// <summary>
		/// NameID, NameIDFormat, SessionIndex and AssertionTTL are all reply arrays that the
		/// handler can fill or change.
		/// </summary>
		void FireUserAuthCompleted(Int64 ConnectionID, String SessionID, String SP, String Auth, String Username, String[] NameID,
		  String[] NameIDFormat, String[] SessionIndex, Int32[] AssertionTTL);
		void FireUserAuthFailed(Int64 ConnectionID, String SessionID, String SP, String Auth, String Username, bool CanRetry, bool[] TryAgain);
		/// <summary>
		/// Credential check: the handler judges ClaimedUsername, ClaimedPassword or ClaimedBody,
		/// sets Accept, and can supply the Username to use. TSBSAMLVerifyCredentialsEvent has the
		/// same shape, using ref parameters.
		/// </summary>
		void FireUserAuthVerifyCredentials(Int64 ConnectionID, String SessionID, String SP, String ClaimedUsername, String ClaimedPassword,
		  String ClaimedBody, bool[] Accept, String[] Username);
		void FireUserLogoutCompleted(Int64 ConnectionID, String SessionID, String SP, String Username, String NameID, String SessionIndex, bool Partial);
		void FireUserLogoutStart(Int64 ConnectionID, String SessionID, String SP, String Username, String NameID, String SessionIndex,
		  bool Secondary, Int32[] Action);
		void FireNotification(String EventID, String EventParam);
		void FireSAMLMessagePrepared(Int64 ConnectionID, String SessionID, String MessageID, String Destination, String IssueInstant,
		  String InResponseTo, String RequestBody, String MessageType, String[] MessageBody, bool[] Success);
		void FireSAMLMessageReceived(Int64 ConnectionID, String SessionID, String MessageID, String Issuer, String IssueInstant,
		  String InResponseTo, String RequestBody, String MessageType, String MessageBody, bool IsSigned, Int32[] Action);
		/// <summary>
		/// SessionID is a reply: the handler supplies the session id for this connection.
		/// </summary>
		void FireSessionInfoNeeded(Int64 ConnectionID, String[] SessionID);
		/// <summary>
		/// FireSessionStateSave hands the handler a SessionState string for a SessionID, and
		/// FireSessionStateRetrieve asks for one back through the SessionState array. Together they
		/// let a handler keep session state outside the component.
		/// </summary>
		void FireSessionStateRetrieve(Int64 ConnectionID, String SessionID, String[] SessionState);
		void FireSessionStateSave(Int64 ConnectionID, String SessionID, String SessionState);
		void FireSessionEvent(Int64 ConnectionID, String Session, String Stage);
		void FireSignOnPagePrepared(Int64 ConnectionID, String SessionID, String RequestID, String SP, String Request, String[] PageData, bool[] Redirect);
		void FireAssertionPrepared(Int64 ConnectionID, String SessionID, String RequestID, String SP, String Body, String Auth, String NameID,
		  String NameIDFormat, String SessionIndex, String Attributes, String ValidFrom, String ValidTo);
		/// <summary>
		/// Besides Action, NameIDFormat, ForceAuthn, NonInteractive and Authenticated are all
		/// replies the handler can change for this authentication request.
		/// </summary>
		void FireAuthnRequestReceived(Int64 ConnectionID, String SessionID, String RequestID, String SP, bool IsEncrypted, bool IsSigned,
		  String[] NameIDFormat, bool[] ForceAuthn, bool[] NonInteractive, bool[] Authenticated, Int32[] Action);
		void FireSignOnResponseReceived(Int64 ConnectionID, String SessionID, String RequestID, String[] ResponseData, Int32[] Action);
		void FireLogoutRequestReceived(Int64 ConnectionID, String SessionID, String RequestID, String SP, bool IsEncrypted, bool IsSigned,
		  String NameID, String NameIDFormat, String SessionIndex, Int32[] Action);
		void FireLogoutResponsePrepared(Int64 ConnectionID, String SessionID, String RequestID, String SP, String Body, String NameID,
		  String NameIDFormat, String SessionIndex);
		void FireProcessingCompleted(Int64 ConnectionID, String SessionID, String Tag, Int32 ProcessingResult, String Response, bool Redirect);
		void FireSignatureFound(Int64 ConnectionID, String SessionID, Int32 Scope, String Signer, String TargetID, String TargetType,
		  String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, String SigMethod, String DigestMethod, bool CertFound, bool[] Validate);
		void FireSignatureValidated(Int64 ConnectionID, String SessionID, Int32 Scope, String Signer, String TargetID, String Target,
		  String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, String SigMethod, String DigestMethod, Int32[] ValidationResult);
		/// <summary>
		/// Four replies: whether the URL is protected or special, whether writing is allowed, and
		/// an Action code. TSBSAMLResourceRequestedEvent is the ref-parameter counterpart, though
		/// it takes HttpMethod as an enum rather than a string.
		/// </summary>
		void FireResourceRequest(Int64 ConnectionID, String SessionID, String URL, String HttpMethod, bool[] ResProtected, bool[] ResSpecial,
		  bool[] AllowWriting, Int32[] Action);
		void FireResourceClose(Int64 ConnectionID, String SessionID, String Handle);
		/// <summary>
		/// FireResourceOpen is the only resource member that returns a Handle, through the String
		/// array; Read, Write and Close take Handle as a plain string. Open, Read and Write reply
		/// through OperationStatus, while Close has no reply.
		/// </summary>
		void FireResourceOpen(Int64 ConnectionID, String SessionID, String URL, String HttpMethod, Int32[] OperationStatus, String[] Handle);
		void FireResourceRead(Int64 ConnectionID, String SessionID, String Handle, Int32 Size, Int32[] OperationStatus);
		void FireResourceWrite(Int64 ConnectionID, String SessionID, String Handle, Int32[] OperationStatus);
	}

	public interface IFailureEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IMessageEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	/// <summary>
	/// Adds XML document callbacks to ISignatureValidationEvents2. Base64 in FireObjectNeeded and
	/// Valid in FireObjectValidate are replies.
	/// </summary>
	public interface IXmlObjectEvents : ISignatureValidationEvents2 {
		void FireLoaded(bool[] Cancel);
		void FireChainElementStore(Int32 ElementKind, byte[] Body, String[] URI);
		void FireObjectNeeded(String URI, String AContentType, bool[] Base64);
		void FireHTTPHeaderFieldNeeded(String FieldName, String[] FieldValues);
		/// <summary>
		/// Valid is the only reply here; b64 is passed by value, unlike the Base64 reply of
		/// FireObjectNeeded.
		/// </summary>
		void FireObjectValidate(String URI, String AContentType, String HashAlgorithm, byte[] Hash, bool b64, bool[] Valid);
	}

	public interface IArchiveEvents {
		void FireError(Int32 ErrorCode, String Description);
		/// <summary>
		/// DataSource, LocalPath and Action are replies. By contrast, FireBeforeCompressFile and
		/// FireAfterCompressFile take DataSource as a plain Int32.
		/// </summary>
		void FirePrepareFile(String Path, Int64 FileSize, Int32[] DataSource, String[] LocalPath, Int32[] Action);
		void FireBeforeCompressFile(String Path, Int64 FileSize, Int32 DataSource);
		void FireAfterCompressFile(String Path, Int64 FileSize, Int32 DataSource);
		/// <summary>
		/// There are two counter pairs, each with the done value before its total: Processed/Total
		/// and OverallProcessed/OverallTotal.
		/// </summary>
		void FireProgress(Int64 Processed, Int64 Total, Int64 OverallProcessed, Int64 OverallTotal, bool[] Cancel);
		void FireRecipientFound(String RecipientHash, bool CertFound);
		void FireDecryptionPasswordNeeded(String PasswordTarget, bool[] Cancel);
		/// <summary>
		/// WhatFor and Action are both raw Int32 codes; only Action is a reply.
		/// </summary>
		void FireActionNeeded(Int32 WhatFor, String EntryPath, String DestPath, String Description, Int32[] Action);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IPasswordEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FirePasswordNeeded(String[] Password, bool[] Cancel);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IStatusEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IXmlFormatEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireResolveReference(Int32 ReferenceIndex, String URI);
		/// <summary>
		/// FireFormatText and FireFormatElement mirror TSBXMLFormatTextEvent and
		/// TSBXMLFormatElementEvent, using arrays in place of ref strings. TextType widens from
		/// Int16 to Int32, and FireFormatElement passes HasChildElements instead of the element
		/// itself.
		/// </summary>
		void FireFormatText(String[] Text, Int32 TextType, Int32 Level, String Path);
		void FireFormatElement(String[] StartTagWhitespace, String[] EndTagWhitespace, Int32 Level, String Path, bool HasChildElements);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IDecryptionEvents {
		void FireRecipientFound(String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
		void FireError(Int32 ErrorCode, String Description);
		/// <summary>
		/// Decrypted output goes back through Data, the same kind of array reply that
		/// FireExternalSign uses for SignedData.
		/// </summary>
		void FireExternalDecrypt(String OperationId, String Algorithm, String Pars, String EncryptedData, String[] Data);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IPlainErrorEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	public interface IPlainNotifyEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
	}

	public interface ITimestampRequestEvents : ILoadedSignatureEvents {
		void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		/// <summary>
		/// TimestampResponse lets the handler write a response, and SuppressDefault is a second
		/// reply; IWidgetSignEvents declares the same method.
		/// </summary>
		void FireTimestampRequest(String TSA, String TimestampRequest, String[] TimestampResponse, bool[] SuppressDefault);
	}

	public interface IEncryptedSignatureEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
		void FireSignatureFound(Int32 Scope, String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature);
		void FireSignatureValidated(Int32 Scope, String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, Int32[] ValidationResult);
		void FireEncrypted(String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
	}

	/// <summary>
	/// Apart from FireTLSCertValidate with its Accept array, no member here has a reply parameter,
	/// so the Before, After and Needed callbacks cannot answer through their parameters.
	/// </summary>
	public interface ICertificateValidationEvents {
		void FireCRLNeeded(String Cert, String CACert);
		void FireCACertificateNeeded(String Cert);
		void FireBeforeCRLDownload(String Cert, String CACert, String Location);
		void FireCRLDownloaded(String Cert, String CACert, String Location);
		void FireBeforeCACertificateDownload(String Cert, String Location);
		void FireCACertificateDownloaded(String Cert, String Location);
		void FireBeforeOCSPDownload(String Cert, String CACert, String Location);
		void FireOCSPDownloaded(String Cert, String CACert, String Location);
		void FireBeforeCertificateProcessing(String Cert, Int32 Validity, Int32 ValidationDetails);
		void FireAfterCertificateProcessing(String Cert, Int32 Validity, Int32 ValidationDetails);
		void FireBeforeCertificateValidation(String Cert, String CACert);
		void FireAfterCertificateValidation(String Cert, String CACert, Int32 Validity, Int32 ValidationDetails);
		void FireError(Int32 ErrorCode, String Description);
		void FireNotification(String EventID, String EventParam);
		void FireTLSCertValidate(String ServerHostname, String ServerIP, bool[] Accept);
	}

	public interface IWidgetSignEvents : IDocumentEncryptionEvents {
		void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireExternalDecrypt(String OperationId, String Algorithm, String Pars, String EncryptedData, String[] Data);
		void FireTimestampRequest(String TSA, String TimestampRequest, String[] TimestampResponse, bool[] SuppressDefault);
		/// <summary>
		/// AddAnother and ResetAnother are both reply flags, and no other parameter is passed.
		/// </summary>
		void FirePreRenderWidget(bool[] AddAnother, bool[] ResetAnother);
	}

	public interface IReferenceValidationEvents : IChainElementEvents {
		void FireDocumentLoaded(bool[] Cancel);
		void FireResolveReference(Int32 ReferenceIndex, String URI);
		/// <summary>
		/// DigestValid is passed by value, so this callback reports a result but cannot change it.
		/// </summary>
		void FireReferenceValidated(Int32 ReferenceIndex, String ID, String URI, String ReferenceType, bool DigestValid);
	}

	public interface ITlsMessageEvents {
		void FireError(Int32 ErrorCode, String Description);
		void FireExternalSign(String OperationId, String HashAlgorithm, String Pars, String Data, String[] SignedData);
		void FireNotification(String EventID, String EventParam);
		void FireTLSCertValidate(String ServerHostname, String ServerIP, bool[] Accept);
		void FireTLSCertNeeded(String Host, String CANames);
		void FireTLSPSK(String Host, String Hint);
		void FireTLSHandshake(String Host, bool[] Abort);
		void FireTLSEstablished(String Host, String Version, String Ciphersuite, byte[] ConnectionId, bool[] Abort);
		void FireTLSShutdown(String Host);
		void FireRequest(byte[] RequestData);
		void FireResponse(byte[] ResponseData);
	}

	public interface ISupercoreEvents {
		void FireSupercoreIntercept(Int32 OpId, String Id, Object Obj);
	}
}
