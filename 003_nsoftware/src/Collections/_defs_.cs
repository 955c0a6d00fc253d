/*
 * Declares the callback contracts for the Collections namespace: event interfaces whose Fire
 * methods a component calls to report progress or ask a question, delegate types for handler-style
 * events, one interface for property metadata and one enum. Every Fire method returns void.
 * Wherever a handler must answer, for example to accept, cancel, skip, or supply a password,
 * handle or status code, the signature passes an array: the handler writes an element and the
 * caller reads it after the call returns. Delegates that take an object Sender answer through ref
 * parameters or a return value, and most of the others use the same array style as the interfaces.
 * Several interfaces extend others, so an implementer must also supply the inherited members.
 */
using Core;
namespace Collections {
    /// <summary>
    /// Scope is a plain int whose values are not defined here. FireSignatureFound identifies the
    /// signer by issuer RDN, serial number and subject key ID, and says whether its certificate was
    /// located; the handler answers through ValidateSignature. In FireSignatureValidated,
    /// ValidationResult is an int array rather than an int, so the handler can overwrite the result
    /// the caller goes on to use.
    /// </summary>
    public interface ISignatureEvents {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireSignatureFound(int Scope, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature);
        void FireSignatureValidated(int Scope, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int[] ValidationResult);
        /// <summary>
        /// NeedCredential is input only. The caller learns the handler's choice by reading SkipThis
        /// after the call.
        /// </summary>
        void FireEncrypted(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
    }
    
    /// <summary>
    /// FireExternalSign passes out data to be signed elsewhere, with the hash algorithm name and a
    /// Pars string, and takes the result back through SignedData. The same member recurs in many
    /// interfaces below. In the server-side ones (SSH server, WebDAV, TLS connection and server,
    /// HTTP request and signing) it gains a leading long ConnectionID.
    /// </summary>
    public interface IExternalSignEvents2 {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// This has the same parameter list as FileOperationConfirmHandler below, but C# delegate types
    /// with identical signatures are distinct and cannot be assigned to each other. A method group
    /// converts to either, but a variable of one type does not convert to the other. Skip and
    /// Cancel are ref, so a handler's assignment reaches the raising code.
    /// </summary>
    public delegate void FileOperationRequestedHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
    
    /// <summary>
    /// This matches FileOperationCompletedHandler parameter for parameter and has the same
    /// non-convertibility. ErrorCode and Comment are inputs, and only Cancel carries an answer
    /// back.
    /// </summary>
    public delegate void FileOperationResultHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
    
    public delegate void FileNameHandler(object Sender, string Filename);
    
    /// <summary>
    /// This has no Sender, unlike most delegates here, so a handler cannot tell which object raised
    /// it from the arguments alone.
    /// </summary>
    public delegate void ErrorNotificationHandler(int ErrorCode, string Description);
    
    /// <summary>
    /// The handler answers FirePasswordNeeded either by writing Password or by setting Cancel.
    /// IPasswordNeededEvents further down has the same member plus a NeededFor string naming what
    /// the password is for.
    /// </summary>
    public interface IPasswordEvents2 {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FirePasswordNeeded(string[] Password, bool[] Cancel);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// FireProgress here takes Current before Total. IClientProtocolEvents, IFileTransferEvents2
    /// and ProgressHandler2 put Total first, while IPgpEvents matches this order. Both are long, so
    /// swapped positional arguments compile and go unnoticed; for example, passing (500, 2000) here
    /// means 500 of 2000, but there it means 2000 of 500.
    /// </summary>
    public interface IKeyProgressEvents {
        void FireError(int ErrorCode, string Description);
        /// <summary>
        /// KeyID and UserID name the key, and MainKey tells a primary key from a subkey. The
        /// handler either writes Passphrase or sets Skip. The same member appears unchanged in
        /// IKeyPassphraseEvents and IPgpEvents.
        /// </summary>
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        void FireProgress(long Current, long Total, bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// There is no Sender, and the event kind arrives as a string rather than an enum. The
    /// handler's choice goes into the Action int array, whose codes are not defined in this
    /// namespace.
    /// </summary>
    public delegate void CertificateValidationHandler(string ValidationEventType, string Cert, string CACert, int[] Action);
    
    /// <summary>
    /// The handler receives the client object itself rather than an object Sender. Setting Handled
    /// through the ref parameter reports back to the raising code.
    /// </summary>
    public delegate void SimpleSslClientHandler(SBSimpleSSL.TElCustomSimpleSSLClient Client, ref bool Handled);
    
    /// <summary>
    /// AuthMethodPars and AuthMethodData are both ref, so they come in with the caller's values and
    /// go out with whatever the handler leaves in them; a handler that does not touch them passes
    /// the inputs through.
    /// </summary>
    public delegate void AuthMethodParamsHandler(object Sender, string UserID, string AuthMethod, ref string AuthMethodPars, ref string AuthMethodData);
    
    public delegate void CertificateLocationHandler(object Sender, string Cert, string CACert, string Location);
    
    /// <summary>
    /// Authentication is reported in stages: FireAuthStart lists the supported methods, then each
    /// attempt ends in FireAuthSucceeded or FireAuthFailed. Only the failure event takes an answer,
    /// TryAgain, from the handler. The Command events give the command and then its reply text or
    /// reply data.
    /// </summary>
    public interface IClientProtocolEvents {
        void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
        void FireAuthStart(string SupportedAuths);
        void FireAuthSucceeded(string Auth);
        void FireCommand(string Cmd);
        void FireCommandReply(string Cmd, string Reply);
        void FireCommandReplyData(string Cmd, string Data);
        void FireError(int ErrorCode, string Description);
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        /// <summary>
        /// FireTLSCertNeeded and FireTLSPSK have no output parameter, so a handler cannot return a
        /// certificate or key through these calls themselves.
        /// </summary>
        void FireTLSCertNeeded(string Host, string CANames);
        void FireTLSPSK(string Host, string Hint);
        void FireTLSHandshake(string Host, bool[] Abort);
        /// <summary>
        /// ConnectionId is the TLS session identifier as bytes, not the numeric connection ID used
        /// by server-side interfaces. Setting Abort lets the handler reject a session that has
        /// already been negotiated, for example because of its Version or Ciphersuite.
        /// </summary>
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        void FireTLSShutdown(string Host);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Cancel is ref; the entry is identified only by its name.
    /// </summary>
    public delegate void EntryCancelHandler(object Sender, string EntryName, ref bool Cancel);
    
    /// <summary>
    /// FireFormatText passes Text as a string array, so the handler can replace the text about to
    /// be written. FireFormatElement lets it set the whitespace placed before start and end tags.
    /// Level and Path locate the node, and HasChildElements tells container elements from leaf
    /// ones. Both members recur in IXmlSigningEvents and IXmlReferenceEvents.
    /// </summary>
    public interface IXmlFormatEvents {
        void FireError(int ErrorCode, string Description);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireNotification(string EventID, string EventParam);
    }
    
    public delegate void TextLineHandler(object Sender, string TextLine);
    
    /// <summary>
    /// Text and Language arrive as raw bytes; no text decoding is applied in the signature.
    /// </summary>
    public delegate void BannerHandler(object Sender, byte[] Text, byte[] Language);
    
    public interface IKeyPassphraseEvents {
        void FireError(int ErrorCode, string Description);
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Every event tied to a session carries a long ConnectionID so one implementer can serve many
    /// connections at once. FireAccept, FireNotification and the listening events have none,
    /// FireAccept because it is decided from address and port alone. Most file operations come in
    /// up to three steps: a Before event answered through Action, the operation itself answered
    /// through OperationStatus, and for some an After event that also receives OperationStatus.
    /// </summary>
    public interface ISshServerEvents {
        void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Description);
        void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);
        void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);
        void FireAuthFailed(long ConnectionID, string Username, int AuthType);
        /// <summary>
        /// The handler can accept the password and, through ForceChangePassword, also require the
        /// user to change it.
        /// </summary>
        void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);
        void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
        void FireSessionEstablished(long ConnectionID);
        void FireSessionClosed(long ConnectionID);
        void FireDisconnect(long ConnectionID);
        /// <summary>
        /// The Before events return a decision in the Action int array. The plain and After events
        /// below use OperationStatus instead, so the two kinds of code should not be mixed.
        /// </summary>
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
        /// FireOpenFile and FireFindFirst give the handler a Handle string slot to fill. Read,
        /// write and close, like FindNext and FindClose, receive a Handle string as input. Modes
        /// and Access are plain ints whose flag values are not defined here.
        /// </summary>
        void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);
        void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);
        void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);
        void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);
        void FireRemove(long ConnectionID, string Path, int[] OperationStatus);
        void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        void FireFindFirst(long ConnectionId, string Path, int[] OperationStatus, string[] Handle);
        void FireFindNext(long ConnectionId, string Handle, int[] OperationStatus);
        void FireFindClose(long ConnectionId, string Handle, int[] OperationStatus);
        /// <summary>
        /// These take both Path and Handle, so the target may be named either way.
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
        /// The handler writes the resolved path into AbsolutePath and its decision into Action.
        /// </summary>
        void FireTranslatePath(long ConnectionID, string Path, string[] AbsolutePath, int[] Action);
        void FireBeforeOpenShell(long ConnectionID, int[] Action);
        /// <summary>
        /// Command, DestHost and DestPort are arrays, so the handler can rewrite the command or the
        /// forwarding destination before the channel opens. The source host and port are input
        /// only.
        /// </summary>
        void FireBeforeOpenCommand(long ConnectionID, string[] Command, int[] Action);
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
        /// LocalPort is an int array, so the handler can change the port to be bound as well as
        /// allow or refuse the request through Action.
        /// </summary>
        void FireServerForwardingRequest(long ConnectionID, string LocalHost, int[] LocalPort, int[] Action);
        void FireServerForwardingCancel(long ConnectionID, string LocalHost, int LocalPort);
        void FireServerForwardingOpenFailed(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
        void FireListeningStarted(string Host, int Port);
        void FireListeningStopped(string Host, int Port);
    }
    
    public delegate void AuthenticationTypeHandler(object Sender, int AuthenticationType);
    
    public delegate void CertificateHandler(object Sender, string Cert);
    
    public delegate void FileOperationConfirmHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
    
    public delegate void FileOperationCompletedHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
    
    public delegate void KeyReceivedHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256);
    
    public delegate void PasswordTargetHandler(object Sender, string PasswordTarget, ref bool Cancel);
    
    public interface ICertificateValidationEvents {
        void FireCRLNeeded(string Cert, string CACert);
        void FireCACertificateNeeded(string Cert);
        void FireBeforeCRLDownload(string Cert, string CACert, string Location);
        void FireCRLDownloaded(string Cert, string CACert, string Location);
        void FireBeforeCACertificateDownload(string Cert, string Location);
        void FireCACertificateDownloaded(string Cert, string Location);
        void FireBeforeOCSPDownload(string Cert, string CACert, string Location);
        void FireOCSPDownloaded(string Cert, string CACert, string Location);
        void FireBeforeCertificateProcessing(string Cert, int Validity, int ValidationDetails);
        void FireAfterCertificateProcessing(string Cert, int Validity, int ValidationDetails);
        void FireBeforeCertificateValidation(string Cert, string CACert);
        void FireAfterCertificateValidation(string Cert, string CACert, int Validity, int ValidationDetails);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    }
    
    public delegate void TlsHandshakeHandler(string Host, bool[] Abort);
    
    /// <summary>
    /// Implementers must also provide every member of IDataConnectionEvents. Most operations follow
    /// a Before event answered through Action, the operation answered through OperationStatus, and
    /// an After event. Lock, collection, calendar, remove, rename, copy, attribute and browse
    /// follow this pattern; upload and download instead end in a Completed event.
    /// </summary>
    public interface IWebDavEvents : IDataConnectionEvents {
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        /// <summary>
        /// The handler reports the user's quota by writing Available and Used, both long arrays.
        /// </summary>
        void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);
        void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireBeforeCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] Action);
        void FireCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
        void FireAfterCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
        void FireBeforeLockObject(long ConnectionID, string Path, int[] Action);
        /// <summary>
        /// FireLockObject returns the new lock's Token through the array. Refresh and unlock
        /// receive a Token and answer through LockFound whether such a lock exists.
        /// </summary>
        void FireLockObject(long ConnectionID, string Path, string Owner, bool Exclusive, int Depth, long Timeout, string[] Token);
        void FireAfterLockObject(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeRefreshLock(long ConnectionID, string Path, int[] Action);
        void FireRefreshLock(long ConnectionID, string Path, string Token, long Timeout, bool[] LockFound);
        void FireAfterRefreshLock(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeUnlockObject(long ConnectionID, string Path, int[] Action);
        void FireUnlockObject(long ConnectionID, string Path, string Token, bool[] LockFound);
        void FireAfterUnlockObject(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeCreateCollection(long ConnectionID, string Path, int[] Action);
        void FireCreateCollection(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterCreateCollection(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeCreateCalendar(long ConnectionID, string Path, int[] Action);
        void FireCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeUploadObject(long ConnectionID, string Path, int[] Action);
        /// <summary>
        /// RestartAt gives a byte offset to resume from, and Append asks for data to be added to
        /// the existing object. FireWriteObject and FireReadObject carry the data steps between
        /// start and completion; there is no data buffer in their signatures.
        /// </summary>
        void FireUploadObject(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);
        void FireWriteObject(long ConnectionId, int[] OperationStatus);
        void FireUploadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);
        void FireBeforeDownloadObject(long ConnectionID, string Path, int[] Action);
        void FireDownloadObject(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);
        void FireReadObject(long ConnectionId, int Size, int[] OperationStatus);
        void FireDownloadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);
        void FireBeforeRemoveObject(long ConnectionID, string Path, int[] Action);
        void FireRemoveObject(long ConnectionID, string Path, int[] OperationStatus);
        void FireAfterRemoveObject(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeRenameObject(long ConnectionID, string OldPath, string NewPath, int[] Action);
        void FireRenameObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int[] OperationStatus);
        void FireAfterRenameObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        void FireBeforeCopyObject(long ConnectionID, string OldPath, string NewPath, int[] Action);
        void FireCopyObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int Depth, int[] OperationStatus);
        void FireAfterCopyObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
        /// <summary>
        /// Attributes are keyed by namespace plus name. ClearAttribute has no Value, and
        /// SetAttribute receives it as input.
        /// </summary>
        void FireSetAttribute(long ConnectionId, string Path, string NS, string Name, string Value, int[] OperationStatus);
        void FireClearAttribute(long ConnectionId, string Path, string NS, string Name, int[] OperationStatus);
        void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);
        void FireBeforeBrowse(long ConnectionID, string Path, int[] Action);
        /// <summary>
        /// The handler fills Objects with the children found, with Recursive asking for deeper
        /// levels. ListAttributes and ReadAttribute return names and a value through string arrays
        /// in the same way.
        /// </summary>
        void FireListSubObjects(long ConnectionId, string Path, bool Recursive, string[] Objects, int[] OperationStatus);
        void FireListAttributes(long ConnectionId, string Path, string[] Attributes);
        void FireReadAttribute(long ConnectionId, string Path, string NS, string Name, string[] Value, int[] OperationStatus);
        void FireAfterBrowse(long ConnectionID, string Path, int[] OperationStatus);
        void FireFileError(long ConnectionID, string FileName, int ErrorCode);
        void FireHeadersPrepared(long ConnectionId);
    }
    
    /// <summary>
    /// This has the same two members as INotificationEvents, IStatusEvents2, IWarningEvents2 and
    /// IMessageEvents2. A class can implement all five with one public FireError and one public
    /// FireNotification, yet the interfaces remain distinct types, and a reference of one cannot be
    /// used where another is expected without a cast.
    /// </summary>
    public interface IErrorEvents {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Implementers also supply every member of ISigningEvents. FireExternalDecrypt mirrors
    /// external signing: encrypted data goes out and the plaintext comes back through Data. In
    /// FireTimestampRequest the handler may return its own TimestampResponse and set
    /// SuppressDefault so the caller can skip its default handling.
    /// </summary>
    public interface IDocumentSigningEvents : ISigningEvents {
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
        /// <summary>
        /// AddAnother and ResetAnother are both answers from the handler; no input describes the
        /// widget.
        /// </summary>
        void FirePreRenderWidget(bool[] AddAnother, bool[] ResetAnother);
    }
    
    /// <summary>
    /// FireData and FirePlainData both deliver a byte buffer per connection, distinguished only by
    /// the event raised. FireError adds Fatal and Remote flags to the code. Here FireTLSPSK is
    /// answered by writing PSK and CipherSuite for the given Identity, whereas the client-side
    /// FireTLSPSK only receives Host and Hint.
    /// </summary>
    public interface ITlsConnectionEvents {
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireData(long ConnectionId, byte[] Buffer);
        void FirePlainData(long ConnectionId, byte[] Buffer);
        void FireError(long ConnectionID, int Code, bool Fatal, bool Remote, string Description);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
        void FireTLSEstablished(long ConnectionId);
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        void FireTLSShutdown(long ConnectionId);
        void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        void FireConnect(long ConnectionId, string RemoteAddress, int RemotePort);
        void FireDisconnect(long ConnectionId);
    }
    
    public interface IPasswordNeededEvents {
        /// <summary>
        /// NeededFor tells the handler which item the password is for. It answers through Password
        /// or Cancel.
        /// </summary>
        void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface INotificationEvents {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    public delegate void DisconnectHandler(object Sender, int CloseReason);
    
    /// <summary>
    /// This is not an event contract: implementers return a string array of property names through
    /// GetDescriptiveProps and a flag through GetShouldSerialize.
    /// </summary>
    public interface IDescriptiveProperties {
        string[] GetDescriptiveProps();
        bool GetShouldSerialize();
    }
    
    public delegate void FileDataSourceHandler(object Sender, string FileName, long FileSize, int DataSource);
    
    /// <summary>
    /// ElementKind says which kind of element the event concerns. The handler's decision goes back
    /// through Action.
    /// </summary>
    public delegate void CertificateElementHandler(int ElementKind, string Cert, string CACert, string Location, int[] Action);
    
    /// <summary>
    /// FireEncryptionInfo passes all key IDs in one string together with the protection level and
    /// whether a passphrase was used. Archive handling asks through FileExtractionStart's Skip and
    /// MultipleFilesFound's Proceed. FireProgress takes Current before Total, like
    /// IKeyProgressEvents.
    /// </summary>
    public interface IPgpEvents {
        void FireError(int ErrorCode, string Description);
        void FireEncryptionInfo(string KeyIDs, int EncryptedProtection, bool PassphraseUsed);
        void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip);
        void FireFileExtractionFinish(string Filename, string Timestamp);
        void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);
        void FireSigned(string KeyIDs, int SignatureType);
        void FireMultipleFilesFound(string TarFilename, bool[] Proceed);
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        void FireProgress(long Current, long Total, bool[] Cancel);
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// The Label attributes attach the names SignatureValidity and ChainValidity to the two int
    /// results, and ChainValidationDetails remains unlabelled. Time is a string, not a DateTime.
    /// </summary>
    public delegate void SignatureValidatedHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")] int ValidationResult, [Label("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
    
    public delegate void FileExtractionHandler(object Sender, string Filename, string Timestamp, ref bool Skip);
    
    /// <summary>
    /// A server key is reported through FireKnownKeyReceived or FireUnknownKeyReceived, and only
    /// the unknown case takes an Action from the handler. Authentication raises an attempt event
    /// and then success or failure. A password change request is answered through NewPassword or
    /// Cancel, and FirePrivateKeyNeeded through Skip.
    /// </summary>
    public interface ISshClientEvents {
        void FireError(int ErrorCode, string Description);
        void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
        void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
        void FireAuthFailed(int AuthenticationType);
        void FireAuthSucceeded();
        void FireAuthAttempt(int AuthType);
        void FireBanner(byte[] Text, byte[] Language);
        void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
        void FirePrivateKeyNeeded(bool[] Skip);
        void FireConnect();
        void FireDisconnect(int CloseReason);
        void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);
        void FireCommandStart(string Command);
        /// <summary>
        /// DataReceived names the channel and gives both the bytes just received and the total
        /// still pending; DataSent reports sent and pending counts.
        /// </summary>
        void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);
        void FireDataSent(int BytesSent, int BytesPending);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface IStatusEvents2 {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Implementers must also supply IReferenceEvents. The formatting and timestamp members repeat
    /// those in IXmlFormatEvents and IDocumentSigningEvents with the same signatures.
    /// </summary>
    public interface IXmlSigningEvents : IReferenceEvents {
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
    
    public delegate void CookieHandler(object Sender, string CookieText);
    
    /// <summary>
    /// Implementers also supply IDataConnectionEvents. Each HTTP method has its own event, and
    /// setting Handled tells the caller the handler produced the response. FireResourceAccess can
    /// refuse a request through Allow or send it elsewhere by writing RedirectURI.
    /// </summary>
    public interface IHttpRequestEvents : IDataConnectionEvents {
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
        void FireResourceAccess(long ConnectionId, string HTTPMethod, string URI, bool[] Allow, string[] RedirectURI);
        void FireTraceRequest(long ConnectionId, string URI, bool[] Handled);
        void FireHeadersPrepared(long ConnectionId);
    }
    
    public delegate void HostAbortHandler(string Host, bool[] Abort);
    
    /// <summary>
    /// FireStatusRequest identifies a certificate by hash algorithm, issuer name hash, issuer key
    /// hash and serial number. The handler answers by writing CertStatus, Reason and the three
    /// times as strings. Its FireError and FireConnect take the connection ID first, like the other
    /// server-side interfaces.
    /// </summary>
    public interface ITlsServerEvents {
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        void FireError(long ConnectionId, int Code, bool Fatal, bool Remote, string Description);
        void FireConnect(long ConnectionId, string RemoteAddress, int Port);
        void FireDisconnect(long ConnectionId);
        void FireTLSEstablished(long ConnectionId);
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        void FireTLSShutdown(long ConnectionId);
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        void FireStatusRequest(long ConnectionId, string HashAlgorithm, byte[] IssuerNameHash, byte[] IssuerKeyHash, byte[] CertificateSerial, int[] CertStatus, int[] Reason, string[] RevocationTime, string[] ThisUpdate, string[] NextUpdate);
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface IWarningEvents2 {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface IMessageEvents2 {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// This combines file transfer events with the SSH client events of ISshClientEvents; the key,
    /// authentication, banner and password change members keep the same signatures.
    /// FireFileNameChangeNeeded passes FileName as an array so the handler can supply a new name,
    /// with Force as a second answer. Progress takes Total first.
    /// </summary>
    public interface IFileTransferEvents2 {
        void FireError(int ErrorCode, string Description);
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
        void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);
        void FireListEntry(string Filename);
        void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
        void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
        void FireAuthFailed(int AuthenticationType);
        void FireAuthSucceeded();
        void FireAuthAttempt(int AuthType);
        void FireBanner(byte[] Text, byte[] Language);
        void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
        void FirePrivateKeyNeeded(bool[] Skip);
        void FireDisconnect(int CloseReason);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
        void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
    }
    
    public delegate void TlsCertValidateHandler(string ServerHostname, string ServerIP, bool[] Accept);
    
    /// <summary>
    /// Buf is an array, so the handler can write into the caller's own buffer, and the int return
    /// value gives the caller a second result.
    /// </summary>
    public delegate int BufferReadHandler(byte[] Buf);
    
    /// <summary>
    /// Total precedes Current here, and Cancel is ref.
    /// </summary>
    public delegate void ProgressHandler2(object Sender, long Total, long Current, ref bool Cancel);
    
    public delegate void CertificateRevocationHandler(object Sender, string Cert, string CACert, string Location);
    
    /// <summary>
    /// FireResolveReference carries only the reference index and URI, with no output parameter.
    /// </summary>
    public interface IXmlReferenceEvents {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireResolveReference(int ReferenceIndex, string URI);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface ITimestampEvents2 {
        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
    
    public delegate void PasswordChangeHandler(object Sender, string Prompt, ref string NewPassword, ref bool Cancel);
    
    /// <summary>
    /// FireSignatureFound asks two separate questions, ValidateSignature and ValidateChain, so a
    /// handler can check one without the other. ReferenceValidated reports DigestValid per
    /// reference. FireSignatureValidated returns its result as a plain int, marked
    /// XMLSignatureValidity, with only Cancel writable.
    /// </summary>
    public interface IXmlSignatureValidationEvents {
        void FireError(int ErrorCode, string Description);
        void FireDocumentLoaded(bool[] Cancel);
        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string RefType, bool DigestValid);
        void FireResolveReference(int ReferenceIndex, string URI);
        void FireSignatureFound(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        void FireSignatureValidated(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("XMLSignatureValidity")] int ValidationResult, bool[] Cancel);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// This matches FireTLSEstablished in IClientProtocolEvents and ITlsClientEvents, except that
    /// the session ID parameter is named ConnID.
    /// </summary>
    public delegate void TlsEstablishedHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
    
    public delegate void AcceptHandler2(object Sender, ref bool Accept);
    
    /// <summary>
    /// FireError carries Fatal and Remote flags but no connection ID, as the client has one
    /// connection.
    /// </summary>
    public interface ITlsClientEvents {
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
    
    public delegate void CertificateLocationNotifyHandler(object Sender, string Cert, string Location);
    
    public interface ISignatureErrorEvents {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    }
    
    public delegate void CertificateChainLocationHandler(object Sender, string Cert, string CACert, string Location);
    
    /// <summary>
    /// The values are explicit, so the stored or passed ints keep their meaning even if the members
    /// are reordered; converting an int outside 0 to 3 to this enum still compiles and yields an
    /// unnamed value.
    /// </summary>
    public enum CadesUpgradeAction {
        cuaUpgrade = 0,
        cuaArchiveBaseline = 1,
        cuaArchiveExtended = 2,
        cuaTimestamp = 3,
    }
    
    /// <summary>
    /// FireExternalSign repeats the inherited IHttpRequestEvents member with an identical
    /// signature, so a single public method in an implementing class satisfies both.
    /// </summary>
    public interface IHttpSigningEvents : IHttpRequestEvents {
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    }
    
    /// <summary>
    /// FireEntryKeyNeeded names the entry. Both key events answer only through Cancel, so the key
    /// itself is not returned through these calls.
    /// </summary>
    public interface IKeyRequestEvents {
        void FireKeyNeeded(bool[] Cancel);
        void FireEntryKeyNeeded(string EntryName, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// FireRecipientFound has no output parameter. Decryption with a key held elsewhere goes
    /// through FireExternalDecrypt, whose plaintext comes back in Data.
    /// </summary>
    public interface IRecipientEvents {
        void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
        void FireError(int ErrorCode, string Description);
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// The only delegate here that returns a long, produced from the Sender alone.
    /// </summary>
    public delegate long LongProviderHandler(object Sender);
}
