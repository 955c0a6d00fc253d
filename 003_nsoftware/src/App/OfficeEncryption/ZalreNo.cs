/*
 * Declares event contracts and contains no logic: interfaces whose Fire methods an implementing
 * class receives, and delegate types for handlers. Interface members all return void, so answers
 * go back through array parameters such as bool[] Allow, int[] Action or string[] SignedData; an
 * array is a reference, so a value the implementer stores in an element is seen by whoever passed
 * that array in. Delegates instead use ref parameters or, in two cases, a return value. Many
 * interfaces repeat identical Error, Notification, ExternalSign and TLS signatures, and some
 * extend base interfaces such as IConnectionEvents.
 */
using Core;
namespace App.OfficeEncryption
{
    using System;
    
    
    /// <summary>
    /// WebDAV server callbacks keyed by a long connection id, so one implementer can tell
    /// concurrent connections apart. Most operations are declared as a group: a Before member
    /// taking int[] Action, then members taking int[] OperationStatus. Implementing this interface
    /// also requires every member of IConnectionEvents.
    /// </summary>
    public interface IWebDavEvents : IConnectionEvents
    {
        
        /// <summary>
        /// The verdict goes into an element of Allow; assigning a new array to the parameter would
        /// not reach the caller, since only the referenced array is shared.
        /// </summary>
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        
        /// <summary>
        /// One call yields two numbers: the implementer writes into both Available and Used rather
        /// than returning a value.
        /// </summary>
        void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);
        
        /// <summary>
        /// Carries the method and URL before any operation-specific member, with Accept as the only
        /// way to answer.
        /// </summary>
        void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);
        
        /// <summary>
        /// Signing is handed to the implementer: algorithm, parameters and data arrive as strings,
        /// and the result must be stored in SignedData.
        /// </summary>
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        /// <summary>
        /// Custom requests get the same three-member shape as the built-in operations, with Action
        /// here and OperationStatus on the next two.
        /// </summary>
        void FireBeforeCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] Action);
        
        void FireCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
        
        void FireAfterCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);
        
        void FireBeforeLockObject(long ConnectionID, string Path, int[] Action);
        
        /// <summary>
        /// Lock settings arrive as Owner, Exclusive, Depth and Timeout; the implementer reports the
        /// lock it made by writing Token.
        /// </summary>
        void FireLockObject(long ConnectionID, string Path, string Owner, bool Exclusive, int Depth, long Timeout, string[] Token);
        
        void FireAfterLockObject(long ConnectionID, string Path, int[] OperationStatus);
        
        void FireBeforeRefreshLock(long ConnectionID, string Path, int[] Action);
        
        /// <summary>
        /// LockFound lets the implementer report that Token matched no existing lock, instead of
        /// returning a status code.
        /// </summary>
        void FireRefreshLock(long ConnectionID, string Path, string Token, long Timeout, bool[] LockFound);
        
        void FireAfterRefreshLock(long ConnectionID, string Path, int[] OperationStatus);
        
        void FireBeforeUnlockObject(long ConnectionID, string Path, int[] Action);
        
        /// <summary>
        /// Same lookup shape as RefreshLock, minus a timeout, because an unlock only needs the
        /// token.
        /// </summary>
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
        /// RestartAt and Append let an upload resume or extend an existing object rather than
        /// always replacing it.
        /// </summary>
        void FireUploadObject(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);
        
        /// <summary>
        /// Takes no path or data, only the connection id, so the implementer has to match it to the
        /// upload it saw earlier for that id.
        /// </summary>
        void FireWriteObject(long ConnectionId, int[] OperationStatus);
        
        void FireUploadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);
        
        void FireBeforeDownloadObject(long ConnectionID, string Path, int[] Action);
        
        void FireDownloadObject(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);
        
        /// <summary>
        /// Size is an int while RestartAt is a long, so a single read covers at most int.MaxValue
        /// units even for very large objects.
        /// </summary>
        void FireReadObject(long ConnectionId, int Size, int[] OperationStatus);
        
        void FireDownloadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);
        
        void FireBeforeRemoveObject(long ConnectionID, string Path, int[] Action);
        
        void FireRemoveObject(long ConnectionID, string Path, int[] OperationStatus);
        
        void FireAfterRemoveObject(long ConnectionID, string Path, int[] OperationStatus);
        
        void FireBeforeRenameObject(long ConnectionID, string OldPath, string NewPath, int[] Action);
        
        /// <summary>
        /// Overwrite states whether an existing NewPath may be replaced; the status array reports
        /// the outcome.
        /// </summary>
        void FireRenameObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int[] OperationStatus);
        
        void FireAfterRenameObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        
        void FireBeforeCopyObject(long ConnectionID, string OldPath, string NewPath, int[] Action);
        
        /// <summary>
        /// Adds Depth to the rename arguments, allowing the copy to be limited to part of a tree.
        /// </summary>
        void FireCopyObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int Depth, int[] OperationStatus);
        
        void FireAfterCopyObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
        
        void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
        
        /// <summary>
        /// Each attribute is named by a namespace and local name pair; two attributes with the same
        /// Name but different NS are distinct.
        /// </summary>
        void FireSetAttribute(long ConnectionId, string Path, string NS, string Name, string Value, int[] OperationStatus);
        
        /// <summary>
        /// Has no Value argument, since clearing only needs the namespace and name.
        /// </summary>
        void FireClearAttribute(long ConnectionId, string Path, string NS, string Name, int[] OperationStatus);
        
        void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);
        
        void FireBeforeBrowse(long ConnectionID, string Path, int[] Action);
        
        /// <summary>
        /// Recursive selects how deep the listing goes; names come back through the Objects array.
        /// </summary>
        void FireListSubObjects(long ConnectionId, string Path, bool Recursive, string[] Objects, int[] OperationStatus);
        
        /// <summary>
        /// The only browse member with no status array: the implementer answers only through
        /// Attributes.
        /// </summary>
        void FireListAttributes(long ConnectionId, string Path, string[] Attributes);
        
        /// <summary>
        /// Reads one attribute by namespace and name, writing it into Value and a status into
        /// OperationStatus.
        /// </summary>
        void FireReadAttribute(long ConnectionId, string Path, string NS, string Name, string[] Value, int[] OperationStatus);
        
        void FireAfterBrowse(long ConnectionID, string Path, int[] OperationStatus);
        
        /// <summary>
        /// Report-only: no array parameter, so the implementer cannot alter the outcome from here.
        /// </summary>
        void FireFileError(long ConnectionID, string FileName, int ErrorCode);
        
        void FireHeadersPrepared(long ConnectionId);
    }
    
    /// <summary>
    /// The Label attribute is attached only to the int ValidationResult; every other parameter is
    /// passed in and can't be written back.
    /// </summary>
    public delegate void CertificateValidationEventHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("SignatureValidity")] int ValidationResult);
    /// <summary>
    /// Cancel is by ref, so setting it to true inside the handler changes the invoker's variable
    /// once the handler returns.
    /// </summary>
    public delegate void ProgressEventHandler(object Sender, long Total, long Current, ref bool Cancel);
    public delegate void EntryEventHandler(object Sender, string EntryName, ref bool Cancel);
    public delegate void SkipEventHandler(object Sender, ref bool Skip);
    /// <summary>
    /// Two ref flags let the handler turn signature and chain validation on or off after learning
    /// whether the certificate was found.
    /// </summary>
    public delegate void CertificateFoundEventHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
    /// <summary>
    /// Has no Sender, and returns its answer through a bool array rather than a ref parameter,
    /// unlike the delegates around it.
    /// </summary>
    public delegate void HostAbortEventHandler(string Host, bool[] Abort);
    /// <summary>
    /// Carries per-item and overall counts together, so a handler can show two levels of progress
    /// from one call.
    /// </summary>
    public delegate void OverallProgressEventHandler(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
    
    /// <summary>
    /// Password arrives through a string array and Cancel through a bool array, letting the
    /// implementer supply a secret or refuse.
    /// </summary>
    public interface IPasswordEvents2
    {
        
        void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    public delegate void FileEventHandler(object Sender, string Filename);
    public delegate void TlsCertificateNeededEventHandler(string Host, string CANames);
    public delegate void FileOperationConfirmEventHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
    
    
    /// <summary>
    /// Also requires the members of IStorageLoadedEvents.
    /// </summary>
    public interface ITimestampEvents2 : IStorageLoadedEvents
    {
        
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        /// <summary>
        /// The implementer may fetch a timestamp itself: it writes the reply into
        /// TimestampResponse, and SuppressDefault is an array flag it can set alongside that reply.
        /// </summary>
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
    
    /// <summary>
    /// Callbacks for reading protected content: information events, passphrase prompts, progress
    /// and an external decrypt hook.
    /// </summary>
    public interface IDecryptionEvents2
    {
        
        void FireError(int ErrorCode, string Description);
        
        /// <summary>
        /// Report-only: KeyIDs, protection level and whether a passphrase was used are inputs with
        /// nothing to write back.
        /// </summary>
        void FireEncryptionInfo(string KeyIDs, int EncryptedProtection, bool PassphraseUsed);
        
        void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip);
        
        void FireFileExtractionFinish(string Filename, string Timestamp);
        
        /// <summary>
        /// The implementer either writes a passphrase or sets Skip; both are array slots.
        /// </summary>
        void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);
        
        void FireSigned(string KeyIDs, int SignatureType);
        
        /// <summary>
        /// Proceed lets the implementer decide whether to go on when several files turn up in one
        /// archive.
        /// </summary>
        void FireMultipleFilesFound(string TarFilename, bool[] Proceed);
        
        /// <summary>
        /// MainKey tells the implementer whether the request concerns the primary key or another
        /// key, before it writes Passphrase or Skip.
        /// </summary>
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        
        void FireProgress(long Current, long Total, bool[] Cancel);
        
        /// <summary>
        /// Mirror of ExternalSign for decryption: encrypted input arrives as a string and the
        /// implementer stores the plaintext in Data.
        /// </summary>
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Level and Path give the element's position in the tree for each formatting call.
    /// </summary>
    public interface IXmlFormatEvents2
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        void FireResolveReference(int ReferenceIndex, string URI);
        
        /// <summary>
        /// Text is an array so the implementer can replace the text being written, not just inspect
        /// it.
        /// </summary>
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        
        /// <summary>
        /// Whitespace before the start and end tags is writable through two separate arrays;
        /// HasChildElements tells the implementer which case it is formatting.
        /// </summary>
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface IFtpClientEvents
    {
        
        /// <summary>
        /// TryAgain lets the implementer ask for another attempt after seeing the error code,
        /// message and server reply.
        /// </summary>
        void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
        
        void FireAuthStart(string SupportedAuths);
        
        void FireAuthSucceeded(string Auth);
        
        void FireCommand(string Cmd);
        
        void FireCommandReply(string Cmd, string Reply);
        
        /// <summary>
        /// Pairs reply data with the command that produced it.
        /// </summary>
        void FireCommandReplyData(string Cmd, string Data);
        
        void FireError(int ErrorCode, string Description);
        
        void FireProgress(long Total, long Current, bool[] Cancel);
        
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        /// <summary>
        /// Accept decides whether a server certificate is taken; the implementer only gets the host
        /// name and IP, not the certificate.
        /// </summary>
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        
        void FireTLSCertNeeded(string Host, string CANames);
        
        void FireTLSPSK(string Host, string Hint);
        
        void FireTLSHandshake(string Host, bool[] Abort);
        
        /// <summary>
        /// Abort can still end the session after the handshake, once version and cipher suite are
        /// known.
        /// </summary>
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        
        void FireTLSShutdown(string Host);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Client-side HTTP callbacks: header and document boundaries, progress, redirects, cookies and
    /// the shared TLS set.
    /// </summary>
    public interface IHttpClientEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireHeadersReceived();
        
        void FireHeadersPrepared();
        
        void FireProgress(long Total, long Current, bool[] Cancel);
        
        /// <summary>
        /// The implementer can both rewrite the target through NewURL and refuse the redirect
        /// through AllowRedirection.
        /// </summary>
        void FireRedirection(string OldURL, string[] NewURL, bool[] AllowRedirection);
        
        void FireCookie(string CookieText);
        
        void FireDocumentBegin();
        
        void FireDocumentEnd();
        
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
    /// Also requires IConnectionEvents; like the WebDAV interface, every member except none here is
    /// keyed by a connection id.
    /// </summary>
    public interface IWebSocketServerEvents2 : IConnectionEvents
    {
        
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        
        void FireKeepAliveResponse(long ConnectionId);
        
        /// <summary>
        /// Last marks the final piece of a message, so a handler must buffer pieces until Last is
        /// true to see a whole message.
        /// </summary>
        void FireTextData(long ConnectionId, string Text, bool Last);
        
        void FireBinaryData(long ConnectionId, byte[] Buffer, bool Last);
        
        /// <summary>
        /// Handled tells the caller the implementer has dealt with a plain GET itself.
        /// </summary>
        void FireGetRequest(long ConnectionId, string URI, bool[] Handled);
        
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        void FireWebSocketConnect(long ConnectionID, string QueryString, string Key, string SubProtocol, string Extensions);
        
        void FireWebSocketDisconnect(long ConnectionID);
    }
    
    /// <summary>
    /// AuthMethods is read and written: the handler can replace the list of methods offered for
    /// UserID.
    /// </summary>
    public delegate void AuthMethodsEventHandler(object Sender, string UserID, ref string AuthMethods);
    public delegate void SimpleEventHandler(object Sender);
    /// <summary>
    /// No Sender; the handler answers through an int array, with no code values defined here.
    /// </summary>
    public delegate void ValidationEventHandler(string ValidationEventType, string Cert, string CACert, int[] Action);
    
    /// <summary>
    /// Has exactly the same two signatures as IErrorEvents, ILogEvents, IMessageEvents2 and
    /// IReportEvents2, so one class with a matching public pair of methods satisfies all five
    /// implicitly.
    /// </summary>
    public interface IBasicEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Differs from IFtpClientEvents only in naming: CommandData replaces CommandReplyData and
    /// AuthStart's parameter is UsableAuths; the types are unrelated, so implementing one does not
    /// implement the other.
    /// </summary>
    public interface IFtpExtendedEvents
    {
        
        void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
        
        void FireAuthStart(string UsableAuths);
        
        void FireAuthSucceeded(string Auth);
        
        void FireCommand(string Cmd);
        
        void FireCommandData(string Cmd, string Data);
        
        void FireCommandReply(string Cmd, string Reply);
        
        void FireError(int ErrorCode, string Description);
        
        void FireProgress(long Total, long Current, bool[] Cancel);
        
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        
        void FireTLSCertNeeded(string Host, string CANames);
        
        void FireTLSPSK(string Host, string Hint);
        
        void FireTLSHandshake(string Host, bool[] Abort);
        
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        
        void FireTLSShutdown(string Host);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    public delegate void CertificateLocationEventHandler(object Sender, string Cert, string CACert, string Location);
    public delegate void FileOperationEventHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
    /// <summary>
    /// One of only two delegates here that return a value; the size is the return value, not a ref
    /// parameter.
    /// </summary>
    public delegate long SizeQueryHandler(object Sender);
    public delegate void AuthenticationTypeEventHandler(object Sender, int AuthenticationType);
    public delegate void FileNameEventHandler(object Sender, string Filename);
    
    /// <summary>
    /// Server callbacks where most members carry a connection id, but PasswordNeeded, Accept and
    /// Notification do not, so they can't be tied to one connection.
    /// </summary>
    public interface IServerConnectionEvents
    {
        
        void FireWriteOption(long ConnectionId, string Name, string Value);
        
        /// <summary>
        /// Value holds the option read and Success reports whether it existed, so an empty Value
        /// alone can't signal absence.
        /// </summary>
        void FireReadOption(long ConnectionId, string Name, string[] Value, bool[] Success);
        
        void FireLog(long ConnectionId, int LogType, string Details);
        
        void FirePasswordNeeded(string NeededFor, string ID, string[] Password, bool[] Cancel);
        
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        
        void FireConnect(long ConnectionId, string RemoteAddress, int Port);
        
        void FireDisconnect(long ConnectionId);
        
        void FireTLSEstablished(long ConnectionId);
        
        /// <summary>
        /// Given a client Identity, the implementer supplies both the key and the cipher suite
        /// through separate arrays.
        /// </summary>
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        
        void FireTLSShutdown(long ConnectionId);
        
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        
        /// <summary>
        /// Five arrays are all written by the implementer to describe the certificate it picks.
        /// </summary>
        void FireSelectCert(long ConnectionId, string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType);
        
        void FireKeySecretNeeded(long ConnectionId, string KeyID, string[] KeySecret);
        
        void FireParameterReceived(long ConnectionId, string Name, string Value);
        
        void FireCustomParametersReceived(long ConnectionId, string Value);
        
        /// <summary>
        /// Allow gates a remote signing request before it runs; the hash arrives as bytes.
        /// </summary>
        void FireSignRequest(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
        
        /// <summary>
        /// Repeats the request fields and adds the resulting Signature bytes.
        /// </summary>
        void FireSignRequestCompleted(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
        
        void FireExternalSign(long ConnectionId, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        /// <summary>
        /// Fatal and Remote split errors by severity and origin, unlike the two-argument FireError
        /// elsewhere.
        /// </summary>
        void FireError(long ConnectionId, int ErrorCode, bool Fatal, bool Remote, string Description);
        
        void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// The handler writes data into Buffer and sets Read to the count written; ToRead is only an
    /// input.
    /// </summary>
    public delegate void ReadBufferEventHandler(object Sender, byte[] Buffer, int ToRead, ref int Read);
    /// <summary>
    /// Three ref parameters let the handler choose the data source, point it at a local path, or
    /// skip the file.
    /// </summary>
    public delegate void FileSourceEventHandler(object Sender, string FileName, long FileSize, ref int DataSource, ref string LocalPath, ref bool Skip);
    
    public interface IErrorEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Also requires IXmlSignatureEvents, adding XML formatting and timestamp hooks on top.
    /// </summary>
    public interface IDocumentSignEvents : IXmlSignatureEvents
    {
        
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
    
    public delegate void SignatureTypeEventHandler(object Sender, string KeyIDs, [Label("PGPSignatureType")] int SignatureType);
    public delegate void CertificateSelectEventHandler(object Sender, string Cert, string Location);
    public delegate void CertificateChainLocationEventHandler(object Sender, string Cert, string CACert, string Location);
    
    public interface IMessageEvents2
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    public interface IDecryptionDataEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        /// <summary>
        /// CancelDecryption is the only writable slot; the call carries no data.
        /// </summary>
        void FireDecryptionInfoNeeded(bool[] CancelDecryption);
        
        /// <summary>
        /// Report-only: ExternalData is passed out to be stored by the implementer, nothing is
        /// returned.
        /// </summary>
        void FireSaveExternalData(byte[] ExternalData);
        
        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    public delegate void HostEventHandler(string Host);
    
    public interface IReportEvents2
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    
    /// <summary>
    /// Extends IHttpClientEvents, so an implementer must also supply every HTTP client member.
    /// </summary>
    public interface IMailAttachmentEvents : IHttpClientEvents
    {
        
        void FireBeforeReceiveAttachment();
        
        /// <summary>
        /// The implementer signals through LastAttachment that no more attachments follow.
        /// </summary>
        void FireBeforeSendAttachment(bool[] LastAttachment);
    }
    
    public delegate void HostChangedEventHandler(string Host);
    public delegate void TextLineEventHandler(object Sender, string TextLine);
    
    public interface IDocumentLoadEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
        
        /// <summary>
        /// Cancel lets the implementer stop processing right after the document has loaded.
        /// </summary>
        void FireDocumentLoaded(bool[] Cancel);
    }
    
    /// <summary>
    /// Declares the same nine signatures as ITlsEvents, yet the two are separate types and are not
    /// interchangeable.
    /// </summary>
    public interface ISecureChannelEvents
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
    /// All three values are by ref, so a handler can change the totals and close reason the invoker
    /// sees.
    /// </summary>
    public delegate void ConnectionCloseEventHandler(object Sender, ref long TotalBytesSent, ref long TotalBytesReceived, ref string CloseReason);
    /// <summary>
    /// Receives the buffer and returns an int; no Sender is passed.
    /// </summary>
    public delegate int BufferCallback(byte[] Buf);
    
    /// <summary>
    /// Adds raw request and response bytes to the shared TLS set, letting an implementer see the
    /// exchange.
    /// </summary>
    public interface IRequestResponseEvents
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
        
        void FireRequest(byte[] RequestData);
        
        void FireResponse(byte[] ResponseData);
    }
    
    public interface ITlsEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        void FireNotification(string EventID, string EventParam);
        
        void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
        
        void FireTLSCertNeeded(string Host, string CANames);
        
        void FireTLSPSK(string Host, string Hint);
        
        void FireTLSHandshake(string Host, bool[] Abort);
        
        void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
        
        void FireTLSShutdown(string Host);
    }
    
    public interface ILogEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Also requires IDocumentEvents.
    /// </summary>
    public interface ISignatureReferenceEvents : IDocumentEvents
    {
        
        void FireMessageLoaded(bool[] Cancel);
        
        void FireResolveReference(int ReferenceIndex, string URI);
        
        /// <summary>
        /// DigestValid reports per reference, identified by index, ID and URI, whether its digest
        /// matched.
        /// </summary>
        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
    }
    
    public interface IXmlTextEvents
    {
        
        void FireError(int ErrorCode, string Description);
        
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        
        void FireNotification(string EventID, string EventParam);
    }
    
    /// <summary>
    /// Server-side certificate status callbacks combining connection, TLS and status-request
    /// members.
    /// </summary>
    public interface ICertificateStatusEvents
    {
        
        void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
        
        void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
        
        void FireError(long ConnectionId, int Code, bool Fatal, bool Remote, string Description);
        
        void FireConnect(long ConnectionId, string RemoteAddress, int Port);
        
        void FireDisconnect(long ConnectionId);
        
        void FireTLSEstablished(long ConnectionId);
        
        void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
        
        void FireTLSShutdown(long ConnectionId);
        
        void FireTLSCertValidate(long ConnectionId, bool[] Accept);
        
        /// <summary>
        /// Inputs are the hash algorithm, issuer hashes and serial; the implementer answers in five
        /// arrays, with the three times passed as strings.
        /// </summary>
        void FireStatusRequest(long ConnectionId, string HashAlgorithm, byte[] IssuerNameHash, byte[] IssuerKeyHash, byte[] CertificateSerial, int[] CertStatus, int[] Reason, string[] RevocationTime, string[] ThisUpdate, string[] NextUpdate);
        
        void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        
        void FireNotification(string EventID, string EventParam);
    }
}
