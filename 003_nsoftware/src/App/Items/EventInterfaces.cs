/*
 * Declares the event-sink interfaces through which components raise their events. Every Fire
 * method returns void, so an implementer hands decisions back by writing into array arguments such
 * as bool[] Cancel, int[] Action or string[] SignedData, which the caller still holds after the
 * call. Many interfaces repeat the same members, such as FireError, FireNotification,
 * FireExternalSign and the FireTLS set, so one class can implement several of them and satisfy
 * each identical signature with a single method. Some interfaces only extend another and add a few
 * members, and IDescribable is the one interface whose members return values.
 */
namespace App.Items
{
  /// <summary>
  /// Most members carry a ConnectionID and many also a SessionID, so per-session state in an
  /// implementer is keyed on that pair; FireAccept and FireNotification carry no ConnectionID.
  /// </summary>
  public interface IServerEvents
  {
    /// <summary>
    /// Unlike the two-argument FireError in most other interfaces, this one also reports whether
    /// the error is fatal and whether it came from the remote side, so a class that also implements
    /// IBasicEvents needs both overloads.
    /// </summary>
    void FireError(long ConnectionID, string SessionID, int ErrorCode, bool Fatal, bool Remote, string Description);
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
    void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
    void FireDisconnect(long ConnectionID);
    void FireSessionDestroyed(long ConnectionID, string SessionID);
    void FireSessionCreated(long ConnectionID, string SessionID);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    /// <summary>
    /// Four separate arrays let one call set protection, special handling, write permission and an
    /// action code for the requested URL and method.
    /// </summary>
    void FireResourceRequest(long ConnectionID, string SessionID, string URL, string HttpMethod, bool[] ResProtected, bool[] ResSpecial, bool[] AllowWriting, int[] Action);
    void FireResourceClose(long ConnectionID, string SessionID, string Handle);
    /// <summary>
    /// Hands back a Handle through the string array and a status through OperationStatus;
    /// FireResourceRead, FireResourceWrite and FireResourceClose take a parameter of the same name
    /// as a plain string.
    /// </summary>
    void FireResourceOpen(long ConnectionID, string SessionID, string URL, string HttpMethod, int[] OperationStatus, string[] Handle);
    void FireResourceRead(long ConnectionID, string SessionID, string Handle, int Size, int[] OperationStatus);
    void FireResourceWrite(long ConnectionID, string SessionID, string Handle, int[] OperationStatus);
    void FireSessionEvent(long ConnectionID, string Session, string Stage);
    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// The implementer can rewrite MessageBody and RelayState through the string arrays and report
    /// through Success, whereas FireSAMLMessageReceived passes both as read-only strings and only
    /// asks for an Action.
    /// </summary>
    void FireSAMLMessagePrepared(long ConnectionID, string SessionID, string MessageID, string Destination, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string[] MessageBody, string[] RelayState, bool[] Success);
    void FireSAMLMessageReceived(long ConnectionID, string SessionID, string MessageID, string Issuer, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string MessageBody, bool IsSigned, string RelayState, int[] Action);
    /// <summary>
    /// The session id is an output here, written into the array, whereas the other members take it
    /// as input.
    /// </summary>
    void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
    /// <summary>
    /// Paired with FireSessionStateSave, which passes the state string in; here the implementer
    /// writes the state for SessionID into the array instead.
    /// </summary>
    void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
    void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
    /// <summary>
    /// Passes the parsed assertion fields as strings alongside the raw Body; IsEncrypted and
    /// IsSigned are inputs only, and Action is the one answer.
    /// </summary>
    void FireAssertionReceived(long ConnectionID, string SessionID, string RequestID, string Issuer, string Body, bool IsEncrypted, bool IsSigned, string Auth, string NameID, string NameIDFormat, string SessionIndex, string Attributes, string ValidFrom, string ValidTo, string RelayState, int[] Action);
    void FireAuthnRequestPrepared(long ConnectionID, string SessionID, string RequestID, string Destination, string NameIDFormat, bool ForceAuthn, bool NonInteractive, string[] RelayState);
    void FireLogoutRequestPrepared(long ConnectionID, string SessionID, string RequestID, string Destination, string NameID, string NameIDFormat, string SessionIndex, string[] RelayState);
    void FireLogoutResponseReceived(long ConnectionID, string SessionID, string RequestID, string Issuer, bool IsEncrypted, bool IsSigned, string NameID, string NameIDFormat, string SessionIndex, string RelayState, int[] Action);
    void FireProcessingCompleted(long ConnectionID, string SessionID, string Tag, int ProcessingResult, string Response, bool Redirect);
    /// <summary>
    /// FireSignatureFound asks through bool[] Validate whether to validate, and
    /// FireSignatureValidated then reports the result through an int array, which the implementer
    /// can also overwrite.
    /// </summary>
    void FireSignatureFound(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, bool CertFound, bool[] Validate);
    void FireSignatureValidated(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, int[] ValidationResult);
    void FireUserAuthFailed(long ConnectionID, string SessionID, string RelayState);
    /// <summary>
    /// Start events expose RelayState as a string array so it can be set, while the matching
    /// completed and failed events receive it as a plain string.
    /// </summary>
    void FireUserAuthStart(long ConnectionID, string SessionID, int IdPServiceIndex, string[] RelayState);
    void FireUserAuthCompleted(long ConnectionID, string SessionID, string AssertionBody, string Auth, string NameID, string NameIDFormat, string SessionIndex, string ValidFrom, string ValidTo, string RelayState);
    void FireUserLogoutCompleted(long ConnectionID, string SessionID, string NameID, string SessionIndex, string RelayState);
    void FireUserLogoutStart(long ConnectionID, string SessionID, int IdPServiceIndex, string NameID, string SessionIndex, bool Secondary, string[] RelayState);
  }

  /// <summary>
  /// Obj is typed object, so any value reaches the implementer, which must cast it to use a
  /// specific type.
  /// </summary>
  public interface IInterceptEvents
  {
    void FireSupercoreIntercept(int OpId, string Id, object Obj);
  }

  /// <summary>
  /// Apart from the SignedData array of FireExternalSign, only FireTLSCertValidate and
  /// FireTimestampRequest here carry arrays the implementer can write.
  /// </summary>
  public interface ITimestampEvents
  {
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// The implementer can supply TimestampResponse itself and set SuppressDefault; every interface
    /// here that declares FireTimestampRequest uses this same four-parameter shape.
    /// </summary>
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
  }

  /// <summary>
  /// Has the same two members as IBasicEvents, IMinimalEvents, ISimpleEvents and INoticeEvents;
  /// each is still a separate type, so a class must list every one it is to be used as, though one
  /// pair of methods serves them all.
  /// </summary>
  public interface IErrorNotifyEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Adds two hooks to IAttachmentBaseEvents; only the send hook has an array, LastAttachment, that
  /// the implementer can set.
  /// </summary>
  public interface IAttachmentEvents : IAttachmentBaseEvents
  {
    void FireBeforeReceiveAttachment();
    void FireBeforeSendAttachment(bool[] LastAttachment);
  }

  /// <summary>
  /// Inherits IMessageEvents and through it IChainStoreEvents, then adds the same four members that
  /// IMarkupFormatEvents adds to IMarkupBaseEvents.
  /// </summary>
  public interface ITextFormatEvents : IMessageEvents
  {
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    /// <summary>
    /// Text, and the two whitespace parameters of FireFormatElement, are arrays, so the implementer
    /// can replace the text or the whitespace around the element at the given Level and Path.
    /// </summary>
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
  }

  /// <summary>
  /// Its FireDecryptionInfoNeeded takes only a cancel flag, while IDecryptSignatureEvents declares
  /// a method of the same name with certificate identifiers; a class implementing both supplies two
  /// overloads.
  /// </summary>
  public interface IDecryptionEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireDecryptionInfoNeeded(bool[] CancelDecryption);
    void FireSaveExternalData(byte[] ExternalData);
    /// <summary>
    /// Mirrors FireExternalSign: Algorithm, Pars and EncryptedData come in, and the implementer
    /// writes the result into Data.
    /// </summary>
    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Has the same four additions as ITextFormatEvents, but on a different base interface, so
  /// neither type can stand in for the other.
  /// </summary>
  public interface IMarkupFormatEvents : IMarkupBaseEvents
  {
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
  }

  /// <summary>
  /// Found events ask through ValidateSig and ValidateChain whether validation should run, while
  /// Validated events report their results as plain ints that the implementer cannot change.
  /// </summary>
  public interface IValidationEvents
  {
    void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
    void FireError(int ErrorCode, string Description);
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
    void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
    /// <summary>
    /// The two result parameters carry OptionName attributes with names that differ from the
    /// parameter names; the matching member of ITimestampValidationEvents has no such attributes.
    /// </summary>
    void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [OptionName("SignatureValidity")] int ValidationResult, [OptionName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
    void FireNotification(string EventID, string EventParam);
    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
    /// <summary>
    /// Offers a Location and an Action to set, whereas FireChainElementNeeded passes the same kind
    /// and certificates with nothing to answer.
    /// </summary>
    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireTLSCertNeeded(string Host, string CANames);
  }

  /// <summary>
  /// The two key requests differ only in EntryName, and both let the implementer cancel but provide
  /// no parameter to hand a key back.
  /// </summary>
  public interface IKeyEvents
  {
    void FireKeyNeeded(bool[] Cancel);
    void FireEntryKeyNeeded(string EntryName, bool[] Cancel);
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Builds on IChainStoreEvents with a cancellable loaded hook plus the standard signing and
  /// timestamp members.
  /// </summary>
  public interface IDocumentEvents : IChainStoreEvents
  {
    void FireDocumentLoaded(bool[] Cancel);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
  }

  public interface IReferenceEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    /// <summary>
    /// No array here, so nothing is returned through this call; the formatting pair below does take
    /// arrays.
    /// </summary>
    void FireResolveReference(int ReferenceIndex, string URI);
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IRecipientEvents
  {
    /// <summary>
    /// Identifies each recipient by issuer, serial number and subject key id plus whether a
    /// matching certificate was found; ICompressionEvents declares a FireRecipientFound with a hash
    /// and flag instead, which is a different overload.
    /// </summary>
    void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
    void FireError(int ErrorCode, string Description);
    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// FireFileOperation lets the implementer set Skip or Cancel, while FireFileOperationResult only
  /// offers Cancel.
  /// </summary>
  public interface IFileTransferEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
    void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);
    void FireListEntry(string Filename);
    void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);
    /// <summary>
    /// Only the unknown-key event has an Action array, so a known key gives the implementer nothing
    /// to decide.
    /// </summary>
    void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);
    void FireAuthFailed(int AuthenticationType);
    void FireAuthSucceeded();
    void FireAuthAttempt(int AuthType);
    /// <summary>
    /// Text and Language arrive as raw bytes; this signature applies no character encoding.
    /// </summary>
    void FireBanner(byte[] Text, byte[] Language);
    void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);
    void FirePrivateKeyNeeded(bool[] Skip);
    void FireDisconnect(int CloseReason);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// FileName is passed as an array, so the implementer can put a new name into it and set Force
    /// alongside.
    /// </summary>
    void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
  }

  public interface IDecryptSignatureEvents
  {
    void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
    /// <summary>
    /// Names the needed certificate by issuer, serial number and key id, with no array to answer.
    /// </summary>
    void FireDecryptionInfoNeeded(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID);
    void FireError(int ErrorCode, string Description);
    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IProgressEvents
  {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Matches ProgressCancelHandler's order of Total then Current, but without Sender and with
    /// bool[] in place of ref bool.
    /// </summary>
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IMailEvents
  {
    /// <summary>
    /// Reports the failed method, error and server reply, and TryAgain lets the implementer ask for
    /// another attempt.
    /// </summary>
    void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
    void FireAuthStart(string UsableAuths);
    void FireAuthSucceeded(string Auth);
    void FireCommand(string Cmd);
    /// <summary>
    /// Commands and replies are reported separately, with Data variants for their payloads.
    /// </summary>
    void FireCommandData(string Cmd, string Data);
    void FireCommandReply(string Cmd, string Reply);
    void FireCommandReplyData(string Cmd, string Data);
    void FireError(int ErrorCode, string Description);
    void FireMailboxFound(string Name, string Delimiter, int Attributes);
    void FireMailboxInfo(string Name, int TotalMessages, int RecentMessages, int UnseenMessages, int NextUID, int UIDValidity);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);
    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Holds the same members as ITlsErrorEvents except for the shape of FireError, and the same as
  /// IHttpTlsEvents minus FireRequest and FireResponse.
  /// </summary>
  public interface ITlsEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);
    /// <summary>
    /// Passes only a hint with no array, unlike the ISocketEvents version, which lets the
    /// implementer supply a PSK and a cipher suite.
    /// </summary>
    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
  }

  /// <summary>
  /// Extends EventSink. Most operations come as Before, operation and After calls, where the Before
  /// call takes an int[] Action and the later calls an int[] OperationStatus. The lock, refresh and
  /// unlock calls instead return a Token or a LockFound flag, and upload and download end in
  /// Completed calls rather than After calls.
  /// </summary>
  public interface IWebDavEvents : EventSink
  {
    void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
    /// <summary>
    /// Available and Used are arrays, so the implementer reports the quota for Username by writing
    /// into them.
    /// </summary>
    void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);
    void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireBeforeCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] Action);
    void FireCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
    void FireAfterCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
    void FireBeforeLockObject(long ConnectionID, string Path, int[] Action);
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
    void FireUploadObject(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);
    /// <summary>
    /// Write and read calls carry no path; the only key they share with FireUploadObject and
    /// FireDownloadObject is the connection id.
    /// </summary>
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
    /// Setting and clearing are separate members, each naming an attribute by NS and Name and
    /// reporting its own status.
    /// </summary>
    void FireSetAttribute(long ConnectionId, string Path, string NS, string Name, string Value, int[] OperationStatus);
    void FireClearAttribute(long ConnectionId, string Path, string NS, string Name, int[] OperationStatus);
    void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);
    void FireBeforeBrowse(long ConnectionID, string Path, int[] Action);
    /// <summary>
    /// Objects, and Value in FireReadAttribute, are arrays the implementer writes into;
    /// FireListAttributes returns Attributes the same way but has no status to report.
    /// </summary>
    void FireListSubObjects(long ConnectionId, string Path, bool Recursive, string[] Objects, int[] OperationStatus);
    void FireListAttributes(long ConnectionId, string Path, string[] Attributes);
    void FireReadAttribute(long ConnectionId, string Path, string NS, string Name, string[] Value, int[] OperationStatus);
    void FireAfterBrowse(long ConnectionID, string Path, int[] OperationStatus);
    void FireFileError(long ConnectionID, string FileName, int ErrorCode);
    void FireHeadersPrepared(long ConnectionId);
  }

  /// <summary>
  /// The only interface here whose members return values, a string array and a bool, with no Fire
  /// call involved.
  /// </summary>
  public interface IDescribable
  {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }

  /// <summary>
  /// A sign request spans two calls that share Meth, HashAlgorithm, Hash, KeyID, Pars and
  /// MethodPars: FireSignRequest decides through Allow, and FireSignRequestCompleted adds the
  /// Signature bytes.
  /// </summary>
  public interface ISigningEvents
  {
    void FireKeySecretNeeded(string KeyID, string[] KeySecret);
    void FireParameterReceived(string Name, string Value);
    void FireCustomParametersReceived(string Value);
    void FireSignRequest(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
    void FireSignRequestCompleted(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Takes an extra MethodPars compared with FireExternalSign elsewhere, so in a class that also
    /// implements another interface it does not satisfy the five-argument version.
    /// </summary>
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string MethodPars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
  }

  public interface IMessageEvents : IChainStoreEvents
  {
    void FireMessageLoaded(bool[] Cancel);
    void FireResolveReference(int ReferenceIndex, string URI);
    /// <summary>
    /// Reports DigestValid for each ReferenceIndex with nothing to answer.
    /// </summary>
    void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
  }

  public interface IPassphraseEvents
  {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// The implementer supplies the passphrase through the string array or skips the key through
    /// Skip.
    /// </summary>
    void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IBasicEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IMinimalEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IDecryptPasswordEvents
  {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Offers only a cancel flag, whereas IPasswordEvents.FirePasswordNeeded also lets the
    /// implementer supply the password.
    /// </summary>
    void FireDecryptionPasswordNeeded(bool[] CancelDecryption);
    void FireNotification(string EventID, string EventParam);
  }

  public interface ICompressionEvents
  {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Array form of FileActionHandler without Sender: DataSource, LocalPath and Action are arrays
    /// here where that delegate uses ref.
    /// </summary>
    void FirePrepareFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, int[] Action);
    void FireBeforeCompressFile(string Path, long FileSize, int DataSource);
    void FireAfterCompressFile(string Path, long FileSize, int DataSource);
    /// <summary>
    /// Same parameter order as OverallProgressHandler, with bool[] Cancel instead of ref bool.
    /// </summary>
    void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);
    void FireRecipientFound(string RecipientHash, bool CertFound);
    /// <summary>
    /// Carries the same PasswordTarget and Cancel pair as PasswordTargetHandler, with an array in
    /// place of ref.
    /// </summary>
    void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);
    void FireActionNeeded(int WhatFor, string EntryPath, string DestPath, string Description, int[] Action);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// IContainerSignEvents extends IContainerEvents, which extends IChainStoreEvents, so an
  /// implementer provides the members of all three.
  /// </summary>
  public interface IContainerSignEvents : IContainerEvents
  {
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
  }

  /// <summary>
  /// TLS members take a ConnectionId instead of a host, FireData and FirePlainData deliver byte
  /// buffers, and FireError adds Fatal and Remote flags.
  /// </summary>
  public interface ISocketEvents
  {
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
    void FireData(long ConnectionId, byte[] Buffer);
    void FirePlainData(long ConnectionId, byte[] Buffer);
    void FireError(long ConnectionID, int Code, bool Fatal, bool Remote, string Description);
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    void FireTLSEstablished(long ConnectionId);
    /// <summary>
    /// Identity comes in, and the implementer supplies PSK and CipherSuite through the arrays.
    /// </summary>
    void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
    void FireTLSShutdown(long ConnectionId);
    void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
    /// <summary>
    /// Carries only the connection id and Accept, with no host or address.
    /// </summary>
    void FireTLSCertValidate(long ConnectionId, bool[] Accept);
    void FireConnect(long ConnectionId, string RemoteAddress, int RemotePort);
    void FireDisconnect(long ConnectionId);
  }

  public interface ISimpleEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }

  public interface INoticeEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }

  public interface IHttpTlsEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);
    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
    /// <summary>
    /// Request and response bodies arrive as byte arrays with nothing to answer.
    /// </summary>
    void FireRequest(byte[] RequestData);
    void FireResponse(byte[] ResponseData);
  }

  /// <summary>
  /// Error and notification plus the formatting pair of ITextFormatEvents and IMarkupFormatEvents,
  /// without the signing members.
  /// </summary>
  public interface IFormatEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    void FireNotification(string EventID, string EventParam);
  }

  public interface ITlsErrorEvents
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

  public interface IArchiveCheckEvents
  {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Reports a specified and an actual checksum as ints plus IsSigned, and can cancel; the chain
    /// and TLS members match those in IValidationEvents.
    /// </summary>
    void FireStart(int SpecifiedChecksum, int ActualChecksum, bool IsSigned, bool[] Cancel);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireNotification(string EventID, string EventParam);
    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireTLSCertNeeded(string Host, string CANames);
  }

  public interface ITimestampValidationEvents
  {
    /// <summary>
    /// The first flag is named ValidateSignature here but ValidateTimestamp on FireTimestampFound;
    /// both are bool arrays in the same position.
    /// </summary>
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
    void FireError(int ErrorCode, string Description);
    void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
    void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
    void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Extends ComponentSite; FireEncrypted identifies the certificate and lets the implementer set
  /// SkipThis, while NeedCredential is input only.
  /// </summary>
  public interface IEncryptionEvents : ComponentSite
  {
    void FireDocumentLoaded(bool[] Cancel);
    void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
  }

  public interface IPasswordEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FirePasswordNeeded(string[] Password, bool[] Cancel);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Extends IHttpServerEvents with a FireExternalSign whose argument list matches those in
  /// IServerEvents, IWebDavEvents and ISocketEvents, so one method can satisfy all of them.
  /// </summary>
  public interface IExternalSignEvents : IHttpServerEvents
  {
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
  }

  /// <summary>
  /// Shares progress and file-operation members with IFileTransferEvents but adds control-line and
  /// text-data events plus the TLS set, and has no key or authentication events.
  /// </summary>
  public interface IFtpEvents
  {
    void FireError(int ErrorCode, string Description);
    void FireProgress(long Total, long Current, bool[] Cancel);
    void FireControlSend(string TextLine);
    void FireControlReceive(string TextLine);
    void FireListEntry(string Filename);
    void FireTextDataLine(string TextLine);
    void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
    void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);
    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireNotification(string EventID, string EventParam);
    void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
  }

  public interface IContainerEvents : IChainStoreEvents
  {
    void FireContainerLoaded(bool[] Cancel);
    /// <summary>
    /// The implementer decides through Extract whether to extract the file and can set DestFile;
    /// ModDate arrives as a string.
    /// </summary>
    void FireFileExtractionStart(string Filename, long FileSize, string ModDate, bool[] Extract, string[] DestFile);
  }
}
