/*
 * Declares the callback contracts through which components report events to a host, and the
 * delegate types that event handlers use. Inputs arrive as ordinary parameters. Answers go back
 * through array parameters, because the callee can write into an array's elements and the caller
 * reads them after the call returns; the delegates do the same with ref parameters. Some
 * interfaces build on others: IDocumentLoadEvents extends IChainStoreEvents, and IChainStoreEvents
 * and ILoadEvents both extend ComponentSite, so an implementer must also supply the inherited
 * members. The classes that implement or raise these events decide what each event does.
 */
namespace App.Items
{
    /// <summary>
    /// Extends IEncryptionEvents, so an implementing class must provide those inherited members
    /// along with the four declared here.
    /// </summary>
    public interface IDocumentSignEvents : IEncryptionEvents
    {
        /// <summary>
        /// Data, HashAlgorithm and Pars are inputs only; the handler's answer goes into SignedData.
        /// ISigningNotifyEvents, IXmlFormatEvents, ISshClientEvents, ITlsClientEvents and others
        /// repeat this five-parameter shape, and the server-side interfaces add a connection ID in
        /// front of it.
        /// </summary>
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        /// <summary>
        /// Decryption counterpart of FireExternalSign: EncryptedData comes in, and the handler
        /// returns its result through the Data array.
        /// </summary>
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        /// <summary>
        /// TimestampResponse and SuppressDefault are both output slots, so a handler can return a
        /// response and also set the flag in one call; only the caller interprets the flag.
        /// </summary>
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
        /// <summary>
        /// Takes no input values; both bool arrays exist only so the handler can send two flags
        /// back.
        /// </summary>
        void FirePreRenderWidget(bool[] AddAnother, bool[] ResetAnother);
    }

    /// <summary>
    /// Server-side TLS connection events. Most members take a long ConnectionId first, which lets a
    /// handler match events from the same connection. FireAccept and FireNotification take no
    /// connection ID.
    /// </summary>
    public interface ITlsServerEvents
    {
        /// <summary>
        /// The request line and credentials arrive as plain strings; the handler's verdict goes
        /// back through Allow.
        /// </summary>
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        /// <summary>
        /// Fatal and Remote travel with the numeric Code, so a handler can tell the cases apart
        /// without parsing Description.
        /// </summary>
        void FireError(long ConnectionId, int Code, bool Fatal, bool Remote, string Description);
        void FireConnect(long ConnectionId, string RemoteAddress, int Port);
        void FireDisconnect(long ConnectionId);
        void FireTLSEstablished(long ConnectionId);
        /// <summary>
        /// Server-side PSK lookup: Identity comes in, and the handler supplies both the key and the
        /// cipher suite through string arrays. Compare the client-side FireTLSPSK(Host, Hint),
        /// which has no output slot.
        /// </summary>
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        void FireTLSShutdown(long ConnectionId);
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        /// <summary>
        /// The first four value parameters identify a certificate by hash algorithm, issuer name
        /// hash, issuer key hash and serial. The handler returns the status, the reason and three
        /// time strings through the int and string arrays.
        /// </summary>
        void FireStatusRequest(long ConnectionId, string HashAlgorithm, byte[] IssuerNameHash, byte[] IssuerKeyHash, byte[] CertificateSerial, int[] CertStatus, int[] Reason, string[] RevocationTime, string[] ThisUpdate, string[] NextUpdate);
        /// <summary>
        /// Note the casing ConnectionID here against ConnectionId in the other members; a caller
        /// using named arguments must match each spelling exactly, because parameter names are
        /// case-sensitive.
        /// </summary>
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// XML signature validation events. FireSignatureFound lets the handler choose whether to check
    /// the signature and its chain, and FireSignatureValidated then passes on an integer result and
    /// a Cancel slot.
    /// </summary>
    public interface IXmlSignatureEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireDocumentLoaded(bool[] Cancel);
        /// <summary>
        /// Reports one reference's digest check; ReferenceIndex, ID and URI together identify which
        /// reference the bool applies to.
        /// </summary>
        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string RefType, bool DigestValid);
        /// <summary>
        /// Has no output parameter, so nothing the handler does is returned through this call's
        /// signature.
        /// </summary>
        void FireResolveReference(int ReferenceIndex, string URI);
        /// <summary>
        /// The certificate is identified by IssuerRDN, SerialNumber and SubjectKeyID, and CertFound
        /// says whether it was located. ValidateSignature and ValidateChain are separate output
        /// flags, so the handler can request one check without the other.
        /// </summary>
        void FireSignatureFound(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        /// <summary>
        /// ValidationResult is a plain int carrying an OptionName attribute; Cancel is the only
        /// value the handler can send back.
        /// </summary>
        void FireSignatureValidated(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [OptionName("XMLSignatureValidity")] int ValidationResult, bool[] Cancel);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Client session events that join the authentication and command lifecycle with the TLS
    /// lifecycle. Members 50 to 55 have the same signatures as the TLS members of ITlsPeerEvents.
    /// </summary>
    public interface IClientSessionEvents
    {
        /// <summary>
        /// Both ErrorCode and ServerReply arrive here; TryAgain is the handler's only output.
        /// </summary>
        void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
        void FireAuthStart(string UsableAuths);
        void FireAuthSucceeded(string Auth);
        /// <summary>
        /// FireCommand, FireCommandData and FireCommandReply all carry Cmd, so a handler can tie
        /// data and reply to the command they belong to.
        /// </summary>
        void FireCommand(string Cmd);
        void FireCommandData(string Cmd, string Data);
        void FireCommandReply(string Cmd, string Reply);
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// Total comes before Current here, whereas IKeyEvents2 and IDecryptionEvents2 put Current
        /// first. Both are long, so swapped arguments still compile without an error.
        /// </summary>
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        void FireTLSHandshake(string Host, bool[] Abort);
        /// <summary>
        /// Abort is offered after the version and cipher suite are known, so a handler can inspect
        /// them before answering.
        /// </summary>
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// SAML server events that share a ConnectionID and, in most members, a SessionID. Paired
    /// members such as SessionStateSave and SessionStateRetrieve, or ResourceOpen with
    /// ResourceRead, ResourceWrite and ResourceClose, pass state or handles from one event to the
    /// next.
    /// </summary>
    public interface ISamlEvents
    {
        void FireError(long ConnectionID, string SessionID, int ErrorCode, bool Fatal, bool Remote, string Description);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
        void FireDisconnect(long ConnectionID);
        void FireSessionDestroyed(long ConnectionID, string SessionID);
        void FireSessionCreated(long ConnectionID, string SessionID);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        /// <summary>
        /// SupportedAuths arrives as one string; the handler picks through SelectedAuth and directs
        /// processing through Action.
        /// </summary>
        void FireUserAuthStart(long ConnectionID, string SessionID, string SP, string SupportedAuths, string[] SelectedAuth, int[] Action);
        /// <summary>
        /// Username and Auth are inputs, while NameID, NameIDFormat, SessionIndex and AssertionTTL
        /// are slots the handler may fill before the assertion is built.
        /// </summary>
        void FireUserAuthCompleted(long ConnectionID, string SessionID, string SP, string Auth, string Username, string[] NameID, string[] NameIDFormat, string[] SessionIndex, int[] AssertionTTL);
        void FireUserAuthFailed(long ConnectionID, string SessionID, string SP, string Auth, string Username, bool CanRetry, bool[] TryAgain);
        /// <summary>
        /// Besides Accept, the handler can write a Username different from ClaimedUsername.
        /// </summary>
        void FireUserAuthVerifyCredentials(long ConnectionID, string SessionID, string SP, string ClaimedUsername, string ClaimedPassword, string ClaimedBody, bool[] Accept, string[] Username);
        void FireUserLogoutCompleted(long ConnectionID, string SessionID, string SP, string Username, string NameID, string SessionIndex, bool Partial);
        void FireUserLogoutStart(long ConnectionID, string SessionID, string SP, string Username, string NameID, string SessionIndex, bool Secondary, int[] Action);
        void FireNotification(string EventID, string EventParam);
        /// <summary>
        /// MessageBody and Success are outputs, so a handler can replace the prepared body and
        /// report whether its own processing succeeded.
        /// </summary>
        void FireSAMLMessagePrepared(long ConnectionID, string SessionID, string MessageID, string Destination, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string[] MessageBody, bool[] Success);
        void FireSAMLMessageReceived(long ConnectionID, string SessionID, string MessageID, string Issuer, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string MessageBody, bool IsSigned, int[] Action);
        /// <summary>
        /// The SessionID comes back only through the array, so this event supplies a session ID
        /// rather than consuming one.
        /// </summary>
        void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
        /// <summary>
        /// Retrieve and Save form a pair: the string given to FireSessionStateSave is what a
        /// handler would return in SessionState here for the same SessionID.
        /// </summary>
        void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
        void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
        void FireSessionEvent(long ConnectionID, string Session, string Stage);
        /// <summary>
        /// PageData and Redirect are both writable, so the handler can supply the page content and
        /// choose the delivery mode together.
        /// </summary>
        void FireSignOnPagePrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Request, string[] PageData, bool[] Redirect);
        void FireAssertionPrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Body, string Auth, string NameID, string NameIDFormat, string SessionIndex, string Attributes, string ValidFrom, string ValidTo);
        /// <summary>
        /// IsEncrypted and IsSigned are read-only facts about the request; the four bool and int
        /// arrays are the handler's overrides.
        /// </summary>
        void FireAuthnRequestReceived(long ConnectionID, string SessionID, string RequestID, string SP, bool IsEncrypted, bool IsSigned, string[] NameIDFormat, bool[] ForceAuthn, bool[] NonInteractive, bool[] Authenticated, int[] Action);
        void FireSignOnResponseReceived(long ConnectionID, string SessionID, string RequestID, string[] ResponseData, int[] Action);
        void FireLogoutRequestReceived(long ConnectionID, string SessionID, string RequestID, string SP, bool IsEncrypted, bool IsSigned, string NameID, string NameIDFormat, string SessionIndex, int[] Action);
        void FireLogoutResponsePrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Body, string NameID, string NameIDFormat, string SessionIndex);
        void FireProcessingCompleted(long ConnectionID, string SessionID, string Tag, int ProcessingResult, string Response, bool Redirect);
        /// <summary>
        /// Validate is the only output; all the signer and algorithm details are inputs.
        /// </summary>
        void FireSignatureFound(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, bool CertFound, bool[] Validate);
        void FireSignatureValidated(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string Target, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, int[] ValidationResult);
        /// <summary>
        /// Four output slots let the handler mark the resource protected or special, permit
        /// writing, and choose Action in a single call.
        /// </summary>
        void FireResourceRequest(long ConnectionID, string SessionID, string URL, string HttpMethod, bool[] ResProtected, bool[] ResSpecial, bool[] AllowWriting, int[] Action);
        void FireResourceClose(long ConnectionID, string SessionID, string Handle);
        /// <summary>
        /// The Handle written here is the value that ResourceRead, ResourceWrite and ResourceClose
        /// later receive.
        /// </summary>
        void FireResourceOpen(long ConnectionID, string SessionID, string URL, string HttpMethod, int[] OperationStatus, string[] Handle);
        void FireResourceRead(long ConnectionID, string SessionID, string Handle, int Size, int[] OperationStatus);
        void FireResourceWrite(long ConnectionID, string SessionID, string Handle, int[] OperationStatus);
    }

    /// <summary>
    /// Adds FireDocumentLoaded on top of IChainStoreEvents, so implementers also need
    /// FireChainElementStore.
    /// </summary>
    public interface IDocumentLoadEvents : IChainStoreEvents
    {
        void FireDocumentLoaded(bool[] Cancel);
    }

    /// <summary>
    /// XML formatting events. FireFormatText and FireFormatElement pass the text or whitespace as
    /// arrays, so the handler can rewrite what is emitted; Level and Path locate the node.
    /// </summary>
    public interface IXmlFormatEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireResolveReference(int ReferenceIndex, string URI);
        /// <summary>
        /// Text is writable and TextType says what kind of text it is, so a handler can change text
        /// selectively.
        /// </summary>
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        /// <summary>
        /// Both tag-whitespace arrays are outputs; HasChildElements lets the handler format leaf
        /// and parent elements differently.
        /// </summary>
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Extends EventSink. Incoming data is split by type into FireTextData and FireBinaryData, and
    /// each call carries a Last flag.
    /// </summary>
    public interface IWebSocketEvents : EventSink
    {
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        void FireKeepAliveResponse(long ConnectionId);
        void FireTextData(long ConnectionId, string Text, bool Last);
        void FireBinaryData(long ConnectionId, byte[] Buffer, bool Last);
        /// <summary>
        /// Handled is the handler's only output; URI is given as received.
        /// </summary>
        void FireGetRequest(long ConnectionId, string URI, bool[] Handled);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireWebSocketConnect(long ConnectionID, string QueryString, string Key, string SubProtocol, string Extensions);
        void FireWebSocketDisconnect(long ConnectionID);
    }

    /// <summary>
    /// A single-member extension of ComponentSite; Cancel is the only output.
    /// </summary>
    public interface ILoadEvents : ComponentSite
    {
        void FireLoaded(bool[] Cancel);
    }

    /// <summary>
    /// Has the same three signatures as IPasswordRequestEvents, so one class can implement both
    /// with a single set of methods.
    /// </summary>
    public interface IPasswordEvents2
    {
        void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Error and notification events plus the shared external-sign callback, without any connection
    /// ID.
    /// </summary>
    public interface ISigningNotifyEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    }

    /// <summary>
    /// SSH client events. Host keys arrive either through FireKnownKeyReceived, which has no
    /// output, or through FireUnknownKeyReceived, where the handler decides via Action.
    /// </summary>
    public interface ISshClientEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
        /// <summary>
        /// Action is the only output; Algorithm, Bits and the SHA-256 fingerprint string are given
        /// so the handler can judge the key.
        /// </summary>
        void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
        void FireAuthFailed(int AuthenticationType);
        void FireAuthSucceeded();
        void FireAuthAttempt(int AuthType);
        /// <summary>
        /// Text and Language are raw byte arrays; nothing here converts them to strings.
        /// </summary>
        void FireBanner(byte[] Text, byte[] Language);
        /// <summary>
        /// The handler answers with NewPassword or sets Cancel.
        /// </summary>
        void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
        void FirePrivateKeyNeeded(bool[] Skip);
        void FireConnect();
        void FireDisconnect(int CloseReason);
        void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);
        void FireCommandStart(string Command);
        /// <summary>
        /// Channel identifies the source, and TotalBytesPending accompanies BytesReceived.
        /// </summary>
        void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);
        void FireDataSent(int BytesSent, int BytesPending);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Has exactly the same members as IStatusNotifyEvents and IBasicErrorEvents.
    /// </summary>
    public interface IErrorNotifyEvents2
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// SFTP server events. Most file operations come in three steps: a Before event with an Action
    /// slot, the operation event with an OperationStatus slot, and an After event with a further
    /// OperationStatus slot.
    /// </summary>
    public interface ISftpServerEvents
    {
        void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Description);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
        /// <summary>
        /// Besides Allow, the handler can set BasePath for the connection.
        /// </summary>
        void FireAuthAttempt(long ConnectionID, string Username, string Password, bool[] Allow, string[] BasePath);
        void FireCommandReceived(long ConnectionID, string Command, string Parameters, bool[] Ignore);
        void FireCommandProcessed(long ConnectionID, string CurrentDirectory, string Command, int ReplyCode);
        /// <summary>
        /// Code and Reply are both writable, so the reply about to be sent for Command can be
        /// changed.
        /// </summary>
        void FireBeforeSendReply(long ConnectionID, int[] Code, string[] Reply, string Command);
        void FireDisconnect(long ConnectionID);
        void FireBeforeCreateDirectory(long ConnectionID, string Directory, int[] Action);
        void FireBeforeChangeDirectory(long ConnectionID, string Directory, int[] Action);
        /// <summary>
        /// RestartAt and Append are given so the handler can decide on resumed or appended uploads.
        /// </summary>
        void FireBeforeUploadFile(long ConnectionID, string Path, long RestartAt, bool Append, int[] Action);
        void FireBeforeDownloadFile(long ConnectionID, string Path, long RestartAt, int[] Action);
        void FireBeforeRemoveDirectory(long ConnectionID, string Directory, int[] Action);
        void FireBeforeRemoveFile(long ConnectionID, string Path, int[] Action);
        void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);
        void FireBeforeFind(long ConnectionID, string Directory, int[] Action);
        void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);
        /// <summary>
        /// Unlike the Before and After variants, Directory is an array here, so the handler can
        /// change the directory the operation uses.
        /// </summary>
        void FireCreateDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);
        void FireChangeDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);
        void FireUploadFile(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);
        void FireDownloadFile(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);
        /// <summary>
        /// FireWriteFile, FireReadFile and FireTransferCompleted carry no path or handle; only
        /// ConnectionId ties them to the upload or download opened earlier.
        /// </summary>
        void FireWriteFile(long ConnectionId, int[] OperationStatus);
        void FireReadFile(long ConnectionId, int Size, int[] OperationStatus);
        void FireTransferCompleted(long ConnectionId, int[] OperationStatus);
        void FireRemoveDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);
        void FireRemoveFile(long ConnectionID, string Path, int[] OperationStatus);
        void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        /// <summary>
        /// Directory is writable. FireFindNext and FireFindClose take no handle, so any search
        /// state is tied to the connection alone.
        /// </summary>
        void FireFindInit(long ConnectionId, string[] Directory, int[] OperationStatus);
        void FireFindNext(long ConnectionId, int[] OperationStatus);
        void FireFindClose(long ConnectionId, int[] OperationStatus);
        void FireRequestAttributes(long ConnectionId, string Path, int[] OperationStatus);
        void FireAfterCreateDirectory(long ConnectionID, string Directory, int[] OperationStatus);
        void FireAfterChangeDirectory(long ConnectionID, string Directory, int[] OperationStatus);
        void FireAfterRemoveDirectory(long ConnectionID, string Directory, int[] OperationStatus);
        void FireAfterRemoveFile(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
        void FireTLSEstablished(long ConnectionId);
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        void FireTLSShutdown(long ConnectionId);
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        void FireDownloadBegin(long ConnectionID, string Path);
        void FireDownloadProgress(long ConnectionID, string Path, long Progress, long Total);
        void FireDownloadEnd(long ConnectionID, string Path);
        void FireUploadBegin(long ConnectionID, string Path);
        void FireUploadProgress(long ConnectionID, string Path, long Progress, long Total);
        void FireUploadEnd(long ConnectionID, string Path);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Extends IAttachmentBaseEvents with one request that carries BytesNeeded.
    /// </summary>
    public interface IDynamicDataEvents : IAttachmentBaseEvents
    {
        void FireDynamicDataNeeded(int BytesNeeded);
    }

    /// <summary>
    /// FireError here has Fatal and Remote flags, which ITlsPeerEvents.FireError lacks; the other
    /// TLS members have the same signatures.
    /// </summary>
    public interface ITlsClientEvents
    {
        void FireError(int ErrorCode, bool Fatal, bool Remote, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// SSH server session events covering authentication, SFTP-style file operations, shell and
    /// command channels, and port forwarding. File operations follow the same Before, operation,
    /// After pattern as ISftpServerEvents, but pass handles explicitly.
    /// </summary>
    public interface ISshServerSessionEvents
    {
        void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Description);
        void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);
        void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);
        void FireAuthFailed(long ConnectionID, string Username, int AuthType);
        /// <summary>
        /// Besides Accept, the handler can require a password change through ForceChangePassword.
        /// </summary>
        void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);
        void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
        void FireSessionEstablished(long ConnectionID);
        void FireSessionClosed(long ConnectionID);
        void FireDisconnect(long ConnectionID);
        void FireBeforeCreateDirectory(long ConnectionID, string Path, int[] Action);
        void FireBeforeUploadFile(long ConnectionID, string Path, int[] Action);
        void FireBeforeDownloadFile(long ConnectionID, string Path, int[] Action);
        void FireBeforeRemove(long ConnectionID, string Path, int[] Action);
        void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);
        void FireBeforeFind(long ConnectionID, string Path, int[] Action);
        void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
        void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);
        void FireCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);
        /// <summary>
        /// Modes and Access describe the requested open; the handler returns OperationStatus and
        /// the Handle that later write, read and close events receive.
        /// </summary>
        void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);
        void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);
        /// <summary>
        /// Offset and Size locate the block within the file identified by Handle.
        /// </summary>
        void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);
        void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);
        void FireRemove(long ConnectionID, string Path, int[] OperationStatus);
        void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        /// <summary>
        /// Path comes in and a Handle goes out; FireFindNext and FireFindClose then take that
        /// handle, unlike the SFTP server interface.
        /// </summary>
        void FireFindFirst(long ConnectionId, string Path, int[] OperationStatus, string[] Handle);
        void FireFindNext(long ConnectionId, string Handle, int[] OperationStatus);
        void FireFindClose(long ConnectionId, string Handle, int[] OperationStatus);
        /// <summary>
        /// Both Path and Handle are passed, so the target may be named either way.
        /// </summary>
        void FireSetAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);
        void FireRequestAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);
        void FireAfterCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterRemove(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
        /// <summary>
        /// The handler maps Path to AbsolutePath and reports through Action.
        /// </summary>
        void FireTranslatePath(long ConnectionID, string Path, string[] AbsolutePath, int[] Action);
        void FireBeforeOpenShell(long ConnectionID, int[] Action);
        void FireBeforeOpenCommand(long ConnectionID, string[] Command, int[] Action);
        /// <summary>
        /// DestHost and DestPort are writable, so the handler can redirect the forwarded connection
        /// as well as allow or refuse it.
        /// </summary>
        void FireBeforeOpenClientForwarding(long ConnectionID, string[] DestHost, int[] DestPort, string SrcHost, int SrcPort, int[] Action);
        void FireBeforeOpenServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort, int[] Action);
        void FireOpenShell(long ConnectionID);
        void FireOpenCommand(long ConnectionID, string Command);
        void FireCloseShell(long ConnectionID);
        void FireCloseCommand(long ConnectionID, string Command);
        void FireOpenClientForwarding(long ConnectionID, string DestHost, int DestPort, string SrcHost, int SrcPort);
        void FireOpenServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
        void FireCloseClientForwarding(long ConnectionID, string DestHost, int DestPort, string SrcHost, int SrcPort);
        void FireCloseServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
        /// <summary>
        /// LocalPort is writable, so the handler can choose the port that is actually bound.
        /// </summary>
        void FireServerForwardingRequest(long ConnectionID, string LocalHost, int[] LocalPort, int[] Action);
        void FireServerForwardingCancel(long ConnectionID, string LocalHost, int LocalPort);
        void FireServerForwardingOpenFailed(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
        /// <summary>
        /// The listening events take no ConnectionID because they concern the listener itself.
        /// </summary>
        void FireListeningStarted(string Host, int Port);
        void FireListeningStopped(string Host, int Port);
    }

    /// <summary>
    /// Multi-step authentication flow events keyed by UserID and AuthMethod.
    /// </summary>
    public interface IAuthFlowEvents
    {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// AuthMethods is writable, so the handler can set the list of methods for this user.
        /// </summary>
        void FireAuthStart(string UserID, string[] AuthMethods);
        void FireAuthAttemptStart(string UserID, string AuthMethod, string RemainingAuthMethods);
        /// <summary>
        /// Pars and Data for a custom method are both filled by the handler.
        /// </summary>
        void FireCustomAuthStart(string UserID, string AuthMethod, string[] AuthMethodPars, string[] AuthMethodData);
        /// <summary>
        /// AuthRes and RemainingAuthMethods are writable here, whereas FireAuthAttemptStart
        /// receives the remaining methods as a plain string.
        /// </summary>
        void FireAuthAttemptResult(string UserID, string AuthMethod, int[] AuthRes, string[] RemainingAuthMethods);
        /// <summary>
        /// Valid is the verdict on AuthToken together with AuthMethodData.
        /// </summary>
        void FireAuthVerify(string UserID, string AuthMethod, string AuthToken, string AuthMethodData, bool[] Valid);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Body is the element's bytes and ElementKind its type; the handler returns a URI through the
    /// string array.
    /// </summary>
    public interface IChainStoreEvents : ComponentSite
    {
        void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
    }

    /// <summary>
    /// Extends EventSink with one event per HTTP method. Each request event has a Handled slot, and
    /// FireResourceAccess can either allow a request or redirect it.
    /// </summary>
    public interface IHttpServerEvents : EventSink
    {
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        void FireCustomRequest(long ConnectionId, string URI, string HTTPMethod, bool[] Handled);
        void FireDeleteRequest(long ConnectionId, string URI, bool[] Handled);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireFileError(long ConnectionId, string FileName, int ErrorCode);
        void FireGetRequest(long ConnectionId, string URI, bool[] Handled);
        void FireHeadRequest(long ConnectionId, string URI, bool[] Handled);
        void FireOptionsRequest(long ConnectionId, string URI, bool[] Handled);
        void FirePatchRequest(long ConnectionId, string URI, bool[] Handled);
        void FirePostRequest(long ConnectionId, string URI, bool[] Handled);
        void FirePutRequest(long ConnectionId, string URI, bool[] Handled);
        /// <summary>
        /// Allow and RedirectURI are separate outputs.
        /// </summary>
        void FireResourceAccess(long ConnectionId, string HTTPMethod, string URI, bool[] Allow, string[] RedirectURI);
        void FireTraceRequest(long ConnectionId, string URI, bool[] Handled);
        void FireHeadersPrepared(long ConnectionId);
    }

    /// <summary>
    /// Server events that add option storage, logging, key selection and remote signing to the TLS
    /// connection lifecycle.
    /// </summary>
    public interface IServerEvents2
    {
        /// <summary>
        /// FireWriteOption and FireReadOption form a pair: a stored Value is returned through the
        /// Value array, with Success telling whether the read worked.
        /// </summary>
        void FireWriteOption(long ConnectionId, string Name, string Value);
        void FireReadOption(long ConnectionId, string Name, string[] Value, bool[] Success);
        void FireLog(long ConnectionId, int LogType, string Details);
        /// <summary>
        /// Unlike IPasswordEvents2, this version adds an ID alongside NeededFor.
        /// </summary>
        void FirePasswordNeeded(string NeededFor, string ID, string[] Password, bool[] Cancel);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        void FireConnect(long ConnectionId, string RemoteAddress, int Port);
        void FireDisconnect(long ConnectionId);
        void FireTLSEstablished(long ConnectionId);
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        void FireTLSShutdown(long ConnectionId);
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        /// <summary>
        /// All five key-selection fields are outputs; only ConnectionId is an input.
        /// </summary>
        void FireSelectCert(long ConnectionId, string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType);
        void FireKeySecretNeeded(long ConnectionId, string KeyID, string[] KeySecret);
        void FireParameterReceived(long ConnectionId, string Name, string Value);
        void FireCustomParametersReceived(long ConnectionId, string Value);
        /// <summary>
        /// Allow decides whether the request with this Hash and KeyID goes ahead.
        /// FireSignRequestCompleted then reports the same fields together with the Signature bytes.
        /// </summary>
        void FireSignRequest(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
        void FireSignRequestCompleted(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
        void FireExternalSign(long ConnectionId, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireError(long ConnectionId, int ErrorCode, bool Fatal, bool Remote, string Description);
        void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// TLS peer events; see ITlsClientEvents for the difference in FireError.
    /// </summary>
    public interface ITlsPeerEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        void FireTLSHandshake(string Host, bool[] Abort);
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Decryption and extraction events. Passphrases are requested at two levels:
    /// FirePassphraseNeeded without a key, and FireKeyPassphraseNeeded for a specific KeyID.
    /// </summary>
    public interface IDecryptionEvents2
    {
        void FireError(int ErrorCode, string Description);
        void FireEncryptionInfo(string KeyIDs, int EncryptedProtection, bool PassphraseUsed);
        /// <summary>
        /// Skip lets the handler leave out one file by name; FireFileExtractionFinish carries no
        /// output.
        /// </summary>
        void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip);
        void FireFileExtractionFinish(string Filename, string Timestamp);
        void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);
        void FireSigned(string KeyIDs, int SignatureType);
        /// <summary>
        /// Proceed is the only output; TarFilename names the archive that was found.
        /// </summary>
        void FireMultipleFilesFound(string TarFilename, bool[] Proceed);
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        void FireProgress(long Current, long Total, bool[] Cancel);
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Plain getter and setter pairs rather than events, with one pair per setting. Nothing here
    /// sets ranges or null handling; that is left to the implementer.
    /// </summary>
    public interface IStateAccessor
    {
        int GetBufferSize();
        void SetBufferSize(int value);
        int GetRetryCount();
        void SetRetryCount(int value);
        int GetPort();
        void SetPort(int value);
        int GetTimeout();
        void SetTimeout(int value);
        string GetHostName();
        void SetHostName(string value);
        string GetUserName();
        void SetUserName(string value);
        string GetPassword();
        void SetPassword(string value);
        bool GetEnabled();
        void SetEnabled(bool value);
        /// <summary>
        /// Payload is a byte array, so whether getter and setter copy it or share it depends on the
        /// implementation.
        /// </summary>
        byte[] GetPayload();
        void SetPayload(byte[] value);
    }

    /// <summary>
    /// Same shape as IErrorNotifyEvents2 and IBasicErrorEvents.
    /// </summary>
    public interface IStatusNotifyEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Key events; FireProgress puts Current before Total.
    /// </summary>
    public interface IKeyEvents2
    {
        void FireError(int ErrorCode, string Description);
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        void FireProgress(long Current, long Total, bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }

    public interface IPasswordRequestEvents
    {
        void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }

    /// <summary>
    /// Archive events. FireBeforeExtractFile lets the handler change the extraction before it
    /// happens, and FireAfterExtractFile reports the outcome.
    /// </summary>
    public interface IArchiveEvents
    {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// DataSource, LocalPath and Skip are writable, whereas FireAfterExtractFile receives
        /// DataSource as a plain int.
        /// </summary>
        void FireBeforeExtractFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, bool[] Skip);
        void FireAfterExtractFile(string Path, long FileSize, int DataSource);
        /// <summary>
        /// Reports two progress pairs, one for the current item and one overall.
        /// </summary>
        void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
        /// <summary>
        /// RecipientHash is a string here but a byte array in RecipientHandler.
        /// </summary>
        void FireRecipientFound(string RecipientHash, bool CertFound);
        void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
        void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
        /// <summary>
        /// WhatFor and the two paths describe the situation, and the handler answers through
        /// Action.
        /// </summary>
        void FireActionNeeded(int WhatFor, string EntryPath, string DestPath, string Description, int[] Action);
        void FireNotification(string EventID, string EventParam);
    }

    public interface IBasicErrorEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }

}
namespace App.Items
{
	/// <summary>
	/// Handler delegates use ref parameters where the interfaces use array slots. Passphrase and
	/// Skip are the handler's outputs here.
	/// </summary>
	public delegate void PassphraseNeededHandler(object Sender, string KeyID, string UserID, bool MainKey, ref string Passphrase, ref bool Skip);
	public delegate void CertificateFoundHandler(object Sender, string Cert, string Location);
	/// <summary>
	/// The handler can replace NewURL and also refuse the redirect through AllowRedirection.
	/// </summary>
	public delegate void RedirectHandler(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection);
	public delegate void FileNameHandler(object Sender, string Filename);
	public delegate void NotifyHandler(object Sender);
	/// <summary>
	/// Returns a long instead of taking an output parameter.
	/// </summary>
	public delegate long LengthHandler(object Sender);
	public delegate void EntryCancelHandler(object Sender, string EntryName, ref bool Cancel);
	public delegate void SignatureValidateHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
	public delegate void AuthMethodHandler2(object Sender, string UserID, string AuthMethod, string RemainingAuthMethods);
	/// <summary>
	/// Validity, ValidationDetails and DoContinue are all ref, so the handler can override the
	/// computed result.
	/// </summary>
	public delegate void CertValidationHandler(object Sender, string Cert, string CACert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
	public delegate void CertLocationHandler2(object Sender, string Cert, string CACert, string Location);
	public delegate void FileOperationHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
	/// <summary>
	/// Has the same signature as ProgressCancelHandler2, but they are separate delegate types:
	/// neither can be assigned to the other without wrapping.
	/// </summary>
	public delegate void ProgressHandler(object Sender, long Total, long Current, ref bool Cancel);
	public delegate void CertHandler2(object Sender, string Cert, string CACert);
	/// <summary>
	/// Takes no Sender, unlike most delegates here.
	/// </summary>
	public delegate void ElementHandler(int ElementKind, string Cert, string CACert);
	public delegate void FileInfoHandler(object Sender, string FileName, long FileSize, int DataSource);
	public delegate void BannerHandler(object Sender, byte[] Text, byte[] Language);
	/// <summary>
	/// Because arrays are reference types, bytes the handler writes into Buffer reach the caller;
	/// ToRead is an input, and Read is the ref int the handler sets.
	/// </summary>
	public delegate void ReadHandler(object Sender, byte[] Buffer, int ToRead, ref int Read);
	public delegate void CertInfoHandler(object Sender, string Cert, string CACert);
	public delegate void CertStoreHandler(object Sender, string Cert, string CACert, string Location);
	/// <summary>
	/// Has the same parameters as ITlsClientEvents.FireTLSCertNeeded, but no Sender.
	/// </summary>
	public delegate void HostCANamesHandler(string Host, string CANames);
	public delegate void SimpleHandler(object Sender);
	public delegate void FileSkipHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
	public delegate void ValidityHandler(object Sender, string Cert, int Validity, int ValidationDetails);
	public delegate void HostHandler(string Host);
	public delegate void CookieHandler(object Sender, string CookieText);
	/// <summary>
	/// Returns a byte array rather than changing Buf through a ref parameter.
	/// </summary>
	public delegate byte[] BufferTransformer(byte[] Buf);
	/// <summary>
	/// Uses an int array for Action, in the interface style, rather than a ref int.
	/// </summary>
	public delegate void ValidationEventHandler(string ValidationEventType, string Cert, string CACert, int[] Action);
	/// <summary>
	/// Both result integers carry OptionName attributes, and ChainValidationDetails is passed
	/// without one.
	/// </summary>
	public delegate void TimedValidationHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [OptionName("SignatureValidity")] int ValidationResult, [OptionName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
	public delegate void ProgressCancelHandler2(object Sender, long Total, long Current, ref bool Cancel);
	/// <summary>
	/// Has the same shape as HostHandler, yet it is a separate delegate type.
	/// </summary>
	public delegate void HostNotifyHandler(string Host);
	/// <summary>
	/// RecipientHash is a byte array here, while IArchiveEvents.FireRecipientFound passes it as a
	/// string.
	/// </summary>
	public delegate void RecipientHandler(object Sender, byte[] RecipientHash, bool CertFound);
}
