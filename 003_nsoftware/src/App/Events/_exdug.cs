using Core;
using System;

namespace App.Events
{

	/// <summary>
	/// Array parameters such as Allow, Accept, Action and OperationStatus are how a handler
	/// answers. Arrays are references, so the caller sees values written into their elements, while
	/// every other parameter is passed by value and a change to it is lost. A handler must write
	/// into the array it was given; assigning a new array to the parameter reaches nobody.
	/// </summary>
	public interface IWebDavServerEvents : IConnectionEvents
	{
		/**
		 * Fired when a new authentication attempt is initiated.
		 */
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

		/**
		 * Fires when a quota-related command is invoked by the client.
		 */
		void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);

		/**
		 * Fires before processing a request.
		 */
		void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);

		/**
		 * This event is fired to calculate the signature when no signing certificate is selected.
		 */
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * Fired before a request is processed.
		 */
		void FireBeforeCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] Action);

		/**
		 * Fired when a server receives a custom request.
		 */
		void FireCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);

		/**
		 * Fired when a server finishes processing a request that has arrived.
		 */
		void FireAfterCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);

		/**
		 * Fired before a lock operation is initiated.
		 */
		void FireBeforeLockObject(long ConnectionID, string Path, int[] Action);

		/**
		 * Fired when a client requests a lock.
		 */
		void FireLockObject(long ConnectionID, string Path, string Owner, bool Exclusive, int Depth, long Timeout, string[] Token);

		/**
		 * Fired after the server processes a client's LOCK request.
		 */
		void FireAfterLockObject(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fired before a client's attempt to refresh the lock information.
		 */
		void FireBeforeRefreshLock(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a server receives a refresh-lock request.
		 */
		void FireRefreshLock(long ConnectionID, string Path, string Token, long Timeout, bool[] LockFound);

		/**
		 * Fired after processing a client's refresh-lock request.
		 */
		void FireAfterRefreshLock(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fired before a client's attempt to unlock an object.
		 */
		void FireBeforeUnlockObject(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a server receives a client's unlock request.
		 */
		void FireUnlockObject(long ConnectionID, string Path, string Token, bool[] LockFound);

		/**
		 * Fires after the server processes the client's UNLOCK request.
		 */
		void FireAfterUnlockObject(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fired before a client attempts to create a collection object on the server.
		 */
		void FireBeforeCreateCollection(long ConnectionID, string Path, int[] Action);

		/**
		 * Occurs when a client requests to create a collection object.
		 */
		void FireCreateCollection(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires when the server finishes processing the client's collection creation request.
		 */
		void FireAfterCreateCollection(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires before a client's request to create a calendar object.
		 */
		void FireBeforeCreateCalendar(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client creates a calendar object.
		 */
		void FireCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires when a server finishes processing a client's calendar creation request.
		 */
		void FireAfterCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires before a request to upload a new file.
		 */
		void FireBeforeUploadObject(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires during upload.
		 */
		void FireUploadObject(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);

		/**
		 * Fired once per <b>WriteBufferSize</b> bytes that were sent by the client.
		 */
		void FireWriteObject(long ConnectionId, int[] OperationStatus);

		/**
		 * Fired when the client finishes file upload.
		 */
		void FireUploadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);

		/**
		 * Fired before a request to download a file is processed.
		 */
		void FireBeforeDownloadObject(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client requests a file to be downloaded.
		 */
		void FireDownloadObject(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);

		/**
		 * Fired every time a block of the file is accessed.
		 */
		void FireReadObject(long ConnectionId, int Size, int[] OperationStatus);

		/**
		 * Fired when a client finishes downloading a file.
		 */
		void FireDownloadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);

		/**
		 * Fires before a request to remove a file or a directory.
		 */
		void FireBeforeRemoveObject(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a request is received from the client to remove a file or a folder.
		 */
		void FireRemoveObject(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires when an object has been removed.
		 */
		void FireAfterRemoveObject(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fired before a client asks to rename an object.
		 */
		void FireBeforeRenameObject(long ConnectionID, string OldPath, string NewPath, int[] Action);

		/**
		 * Fires when a client requests that an object be renamed.
		 */
		void FireRenameObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int[] OperationStatus);

		/**
		 * Fired when the sevrer finishes processing the client's renaming request.
		 */
		void FireAfterRenameObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

		/**
		 * Fired before a client's request to copy an object can be processed.
		 */
		void FireBeforeCopyObject(long ConnectionID, string OldPath, string NewPath, int[] Action);

		/**
		 * Fires when a client wants an object copied from one place to another.
		 */
		void FireCopyObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int Depth, int[] OperationStatus);

		/**
		 * Fired after the client's request to copy the object has been processed.
		 */
		void FireAfterCopyObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

		/**
		 * Fires before an attempt to change an object's attributes.
		 */
		void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client changes an attribute of an object.
		 */
		void FireSetAttribute(long ConnectionId, string Path, string NS, string Name, string Value, int[] OperationStatus);

		/**
		 * Fires when a client asks the server to remove an attribute of an object.
		 */
		void FireClearAttribute(long ConnectionId, string Path, string NS, string Name, int[] OperationStatus);

		/**
		 * Fires after the server processes the client's request to change the object's attributes.
		 */
		void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires before a browse operation.
		 */
		void FireBeforeBrowse(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a PROPFIND request is processed to return the list of sub-objects of an object.
		 */
		void FireListSubObjects(long ConnectionId, string Path, bool Recursive, string[] Objects, int[] OperationStatus);

		/**
		 * Fires when a PROPFIND request is processed to return the list of properties of an object.
		 */
		void FireListAttributes(long ConnectionId, string Path, string[] Attributes);

		/**
		 * Fires when a server processes a PROPFIND request for an object and reads its properties.
		 */
		void FireReadAttribute(long ConnectionId, string Path, string NS, string Name, string[] Value, int[] OperationStatus);

		/**
		 * Fires after a properties query is processed.
		 */
		void FireAfterBrowse(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires when an error occurs while working with a file.
		 */
		void FireFileError(long ConnectionID, string FileName, int ErrorCode);

		/// <summary>
		/// This carries only the connection ID and no output array, so the handler cannot answer
		/// through this call.
		/// </summary>
		void FireHeadersPrepared(long ConnectionId);
	}


	/// <summary>
	/// Signature is passed by ref, so the handler's assignment reaches the caller. With several
	/// handlers attached they share that one variable: each sees what the previous one left, and
	/// the last assignment wins.
	/// </summary>
	public delegate void SigningHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Hash of the operation to be signed.
		 */
		byte[] Hash,

		/**
		 * An empty field that must be assigned with the computed signature value.
		 */
		ref byte[] Signature
	);


	/// <summary>
	/// There is no ref parameter, so the handler can only observe the connection ID and identifier.
	/// </summary>
	public delegate void ConnectionIdentifiedHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Connection ID.
		 */
		long ConnectionId,

		/**
		 * A unique identifier accompanying authentication password.
		 */
		string UniqueIdentifier
	);


	/// <summary>
	/// FireTLSHandshake and FireTLSEstablished take an Abort array the handler can set.
	/// FireTLSCertNeeded and FireTLSPSK have no output parameter. The TLS members match
	/// IFtpClientEvents exactly.
	/// </summary>
	public interface ITlsClientEvents2
	{

		/**
		 * Information about errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Fires when a digital signature needs to be calculated.
		 */
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * Fires when a TLS certificate needs to be validated.
		 */
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);

		/**
		 * Fires when a remote TLS server requests TLS client authentication.
		 */
		void FireTLSCertNeeded(string Host, string CANames);

		/**
		 * Fires when a remote TLS server asks for a PSK identity.
		 */
		void FireTLSPSK(string Host, string Hint);

		/**
		 * This event notifies the application about the progress of the TLS handshake.
		 */
		void FireTLSHandshake(string Host, bool[] Abort);

		/**
		 * This event is fired when a secure connection has been successfully negotiated.
		 */
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);

		/**
		 * Fires when a TLS connection has been terminated.
		 */
		void FireTLSShutdown(string Host);

		/**
		 * Fires at the beginning of interactive authentication in OAuth.
		 */
		void FireLaunchBrowser(string URL, bool[] Handled);

		/**
		 * Fires repetitively when the class is waiting for the remote host.
		 */
		void FireWait(int TimeLeft, bool[] Stop);
	}


	/// <summary>
	/// These members carry no ConnectionId, unlike their counterparts in IConnectionOptionEvents.
	/// FireExternalSign here has an extra MethodPars string, so it cannot share an implementation
	/// with the five-string form in other interfaces.
	/// </summary>
	public interface ISigningRequestEvents
	{

		/**
		 * Fires when a new decryption key needs to be supplied.
		 */
		void FireKeySecretNeeded(string KeyID, string[] KeySecret);

		/**
		 * Fires for every response parameter returned by the server.
		 */
		void FireParameterReceived(string Name, string Value);

		/**
		 * Fires when an unrecognized parameter is returned by the server.
		 */
		void FireCustomParametersReceived(string Value);

		/**
		 * Fires when the client signs the signature request and is about to send it to the server.
		 */
		void FireSignRequest(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);

		/**
		 * Fires when the component has obtained a signature from the service and is ready to create an embedded signature.
		 */
		void FireSignRequestCompleted(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);

		/**
		 * Information about errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Fires when a digital signature needs to be calculated.
		 */
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string MethodPars, string Data, string[] SignedData);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);

		/**
		 * Fires when a timestamp needs to be requested from the TSA.
		 */
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

		/**
		 * Fires when a TLS certificate needs to be validated.
		 */
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	}


	/// <summary>
	/// Most members carry a ConnectionId, but FirePasswordNeeded, FireAccept and FireNotification
	/// do not. FireAccept gives only address and port to decide on.
	/// </summary>
	public interface IConnectionOptionEvents
	{

		/**
		 * Fires when an extra file option needs to be stored in the signature.
		 */
		void FireWriteOption(long ConnectionId, string Name, string Value);

		/**
		 * Fires when validating a file that contains character options.
		 */
		void FireReadOption(long ConnectionId, string Name, string[] Value, bool[] Success);

		/**
		 * This event is fired for every log entry of the router.
		 */
		void FireLog(long ConnectionId, int LogType, string Details);

		/**
		 * Fires when a certificate or a key passphrase is needed.
		 */
		void FirePasswordNeeded(string NeededFor, string ID, string[] Password, bool[] Cancel);

		/**
		 * This event is fired when the component becomes ready to accept a new connection.
		 */
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

		/**
		 * Fired when a new authentication attempt is initiated.
		 */
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

		/**
		 * This event is fired when a new connection has been added to the Connections collection.
		 */
		void FireConnect(long ConnectionId, string RemoteAddress, int Port);

		/**
		 * This event is fired when a connection is broken.
		 */
		void FireDisconnect(long ConnectionId);

		/**
		 * Fires when a TLS connection has been established.
		 */
		void FireTLSEstablished(long ConnectionId);

		/**
		 * This event is fired when a remote TLS client asks for a PSK identity.
		 */
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

		/**
		 * Fires when a TLS connection has been terminated.
		 */
		void FireTLSShutdown(long ConnectionId);

		/**
		 * Fires when a remote TLS client needs to validate our TLS certificate.
		 */
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);

		/**
		 * Fires when a remote TLS client asks for a certificate.
		 */
		void FireSelectCert(long ConnectionId, string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType);

		/**
		 * Fires when a new decryption key needs to be supplied.
		 */
		void FireKeySecretNeeded(long ConnectionId, string KeyID, string[] KeySecret);

		/**
		 * Fires for every response parameter returned by the server.
		 */
		void FireParameterReceived(long ConnectionId, string Name, string Value);

		/**
		 * Fires when we receive an unrecognized response from the server.
		 */
		void FireCustomParametersReceived(long ConnectionId, string Value);

		/**
		 * Fires when the client signs the signature request and is about to send it to the server.
		 */
		void FireSignRequest(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);

		/**
		 * Fires when the component has obtained a signature from the service and is ready to create an embedded signature.
		 */
		void FireSignRequestCompleted(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);

		/**
		 * Fires when a digital signature needs to be calculated.
		 */
		void FireExternalSign(long ConnectionId, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * Information about errors that occurred while processing a connection.
		 */
		void FireError(long ConnectionId, int ErrorCode, string Description);

		/**
		 * Fires when a TLS connection has been negotiated.
		 */
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// This has the same two members as IErrorLogEvents, IStatusEvents, IFaultEvents,
	/// IFailureEvents2 and IErrorFeedEvents. One public pair of methods implements all of them, yet
	/// the interfaces stay distinct types, and a reference of one needs a cast to become another.
	/// </summary>
	public interface IErrorAlertEvents
	{

		/**
		 * Information about errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// Valid is a ref string rather than a bool. Whatever the last attached handler leaves in it is
	/// what the caller sees. AuthToken and AuthMethodData are inputs only.
	/// </summary>
	public delegate void UserAuthHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * User name the user wants to authenticate as.
		 */
		string UserID,

		/**
		 * A space separated list of authentication method names (console supported).
		 */
		string AuthMethod,

		/**
		 * Private securely encoded authentication credentials received from the client.
		 */
		string AuthToken,

		/**
		 * Additional data needed to validate the authentication (such as the HTTP request with the authentication signature).
		 */
		string AuthMethodData,

		/**
		 * The %Valid output.
		 */
		ref string Valid
	);


	/// <summary>
	/// CertFound is an input. ValidateSignature and ValidateChain are ref, so the handler's choice
	/// comes back through them. CertificateValidationHandler2 has the identical list but is a
	/// distinct type: a method group converts to either, a delegate instance to neither.
	/// </summary>
	public delegate void CertificateCheckHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string IssuerRDN,
		byte[] SerialNumber,
		byte[] SubjectKeyID,
		bool CertFound,
		ref bool ValidateSignature,
		ref bool ValidateChain
	);


	/// <summary>
	/// FireProgress takes Total before Current; IArchiveEvents2 has the same types in the other
	/// order. FireUnknownKeyReceived answers through Action, while FireKnownKeyReceived has no
	/// output.
	/// </summary>
	public interface ITransferEvents
	{

		/**
		 * Information about errors during connection establishment, authentication, or data read.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Reports the progress of a data transfer
		 */
		void FireProgress(long Total, long Current, bool[] Cancel);

		/**
		 * This event fires prior to a file upload or a download operation.
		 */
		void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);

		/**
		 * The event fires when a file-related operation finishes.
		 */
		void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);

		/**
		 * This event fires when a new directory listing entry is received from the server.
		 */
		void FireListEntry(string Filename);

		/**
		 * Reports the received server public key.
		 */
		void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);

		/**
		 * This event is fired when an unknown key fingerprint is received.
		 */
		void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);

		/**
		 * This event fires when an authentication attempt has failed.
		 */
		void FireAuthFailed(int AuthenticationType);

		/**
		 * Fires when authentication attempt succeeds.
		 */
		void FireAuthSucceeded();

		/**
		 * Fires when a new authentication attempt is initiated.
		 */
		void FireAuthAttempt(int AuthType);

		/**
		 * Fires when the server sends a banner.
		 */
		void FireBanner(byte[] Text, byte[] Language);

		/**
		 * This event is fired when the server requests a password change.
		 */
		void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);

		/**
		 * This event is fired when authentication method requires a custom private key.
		 */
		void FirePrivateKeyNeeded(bool[] Skip);

		/**
		 * This event is fired when the session is closed.
		 */
		void FireDisconnect(int CloseReason);

		/**
		 * This event is fired when a digital signature needs to be calculated.
		 */
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * Fires when a notification arrives from the server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// Unlike CertificateCheckHandler, this has no SubjectKeyID and no ref parameters, so a handler
	/// can only observe.
	/// </summary>
	public delegate void CertificateFoundHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string IssuerRDN,
		byte[] SerialNumber,
		bool CertFound
	);


	/// <summary>
	/// This has the same shape as HostNameHandler, and neither has a Sender. They are separate
	/// delegate types, and their instances do not convert into each other.
	/// </summary>
	public delegate void HostHandler(
		string Host
	);


	/// <summary>
	/// FireEncrypted answers through SkipThis, FireDocumentLoaded through Cancel and
	/// FireExternalDecrypt through Data. All other parameters are inputs.
	/// </summary>
	public interface IEncryptionEvents
	{

		/**
		 * Provides the information about the errors during decryption.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Fires when the document has been encrypted and needs to be decrypted.
		 */
		void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);

		/**
		 * Notifies about the completion of the document loading.
		 */
		void FireDocumentLoaded(bool[] Cancel);

		/**
		 * This event is fired when data needs to be decrypted externally.
		 */
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// FireTimestampRequest returns both a Time string and an Accept flag through arrays. Several
	/// members match IConnectionOptionEvents exactly, so one class can implement both with shared
	/// methods.
	/// </summary>
	public interface IConnectionTimestampEvents
	{

		/**
		 * Fires when a new authentication attempt is initiated.
		 */
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

		/**
		 * This event is fired when the component becomes ready to accept a new connection.
		 */
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

		/**
		 * This event is fired in case of exception while processing HTTP request.
		 */
		void FireError(long ConnectionId, int ErrorCode, string Description);

		/**
		 * This event is fired when a new connection has been added to the Connections collection.
		 */
		void FireConnect(long ConnectionId, string RemoteAddress, int Port);

		/**
		 * This event is fired when a connection is broken.
		 */
		void FireDisconnect(long ConnectionId);

		/**
		 * Fires when a TLS connection has been established.
		 */
		void FireTLSEstablished(long ConnectionId);

		/**
		 * This event is fired when a remote TLS client asks for a PSK identity.
		 */
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

		/**
		 * Fires when a TLS connection has been terminated.
		 */
		void FireTLSShutdown(long ConnectionId);

		/**
		 * Fires when a remote TLS client needs to validate our TLS certificate.
		 */
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);

		/**
		 * Fires when a new timestamping request has been received.
		 */
		void FireTimestampRequest(long ConnectionId, string HashAlgorithm, byte[] MessageImprint, string[] Time, bool[] Accept);

		/**
		 * This event fires when a signature operation requires a signature.
		 */
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * This event is fired when a TLS handshake has initiated.
		 */
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

		/**
		 * This event notifies the application of new notifications from client.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// There is no Sender parameter, unlike most delegates here, so a handler attached to several
	/// components cannot tell them apart from the arguments.
	/// </summary>
	public delegate void ErrorHandler(
		/**
		 * A numeric error code that shows the type of error that occured.
		 */
		int ErrorCode,

		/**
		 * Human-readable description for the %ErrorCode error.
		 */
		string Description
	);


	/// <summary>
	/// All parameters are inputs. Per the PassphraseUsed note, KeyIDs is empty when that flag is
	/// true, so code splitting KeyIDs must accept an empty list.
	/// </summary>
	public delegate void EncryptionInfoHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * A list of KeyIDs of all subkeys encrypted in this recipient entry.
		 */
		string KeyIDs,

		/**
		 * Whether the encryption includes integrity protection.
		 */
		bool IntegrityProtected,

		/**
		 * Whether the recipient entry was encrypted using passphrase (in which case the KeyIDs list is empty, and the decryption only looks into the passphrase-encrypted data).
		 */
		bool PassphraseUsed
	);


	/// <summary>
	/// There is no ref parameter, so the handler cannot rename or skip the item through this call.
	/// </summary>
	public delegate void FileNameHandler(
		/**
		 * Specifies the component that fired the event.
		 */
		object Sender,

		/**
		 * Specifies the filename of the extracted item.
		 */
		string Filename
	);


	/// <summary>
	/// FireFormatText and FireFormatElement pass the text and whitespace as arrays the handler can
	/// write into; Level and Path are inputs. This also inherits every member of
	/// IMessageVerificationEvents.
	/// </summary>
	public interface IXmlFormatEvents2 : IMessageVerificationEvents
	{

		/**
		 * This event is fired when a digital signature needs to be calculated.
		 */
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * Fires when a new text element is added to the document.
		 */
		void FireFormatText(string[] Text, int TextType, int Level, string Path);

		/**
		 * Fires when an element tag is written to the document.
		 */
		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);

		/**
		 * This event is fired when a timestamp needs to be requested from TSA service.
		 */
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}


	/// <summary>
	/// Passphrase and Skip are both ref. With several handlers attached they share the variables,
	/// and the last handler's values are the ones returned.
	/// </summary>
	public delegate void KeyPassphraseHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * A numeric representation of the corresponding PGP public key's ID (reversed to only contain the low 16 bits of the ID).
		 */
		string KeyID,

		/**
		 * The identity of the key (usually a name followed by an e-mail address).
		 */
		string UserID,

		/**
		 * Specifies whether the key is the main key of the certificate.
		 */
		bool MainKey,

		/**
		 * The %Passphrase parameter should be set to the passphrase string needed to unlock the key for decryption.
		 */
		ref string Passphrase,

		/**
		 * Set the %Skip parameter to True to tell the component to skip the key (and use a different key to try to decrypt the file).
		 */
		ref bool Skip
	);


	/// <summary>
	/// CloseReason is an input only; the handler cannot affect the closure through this call.
	/// </summary>
	public delegate void CloseReasonHandler(
		/**
		 * Specifies the component that raised this event.
		 */
		object Sender,

		/**
		 * The code that specifies the reason for closure.
		 */
		int CloseReason
	);


	/// <summary>
	/// Member for member this is the same as IErrorAlertEvents, so one FireError and one
	/// FireNotification serve both.
	/// </summary>
	public interface IErrorLogEvents
	{

		/**
		 * Provides the information about the errors during encryption or decryption operation
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// This has the same shape as CertificateCheckHandler, with ValidateTimestamp in place of
	/// ValidateSignature. Both flags are ref and are set independently.
	/// </summary>
	public delegate void TimestampCheckHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string IssuerRDN,
		byte[] SerialNumber,
		byte[] SubjectKeyID,
		bool CertFound,
		ref bool ValidateTimestamp,
		ref bool ValidateChain
	);


	/// <summary>
	/// Reject is the only output. It is ref, so with several handlers attached, a later handler can
	/// overwrite a true set by an earlier one.
	/// </summary>
	public delegate void CommandRejectHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Connection Id.
		 */
		long ConnectionId,

		/**
		 * Operation name.
		 */
		string Operation,
		string Username,
		ref bool Reject
	);


	/// <summary>
	/// All parameters are inputs. The shape is identical to FileTransferHandler, but the two are
	/// distinct types.
	/// </summary>
	public delegate void FileSourceHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * A file, compression of which must be adjusted.
		 */
		string FileName,

		/**
		 * A size of the file that must be compressed.
		 */
		long FileSize,

		/**
		 * Originally intended usage of the stream.
		 */
		int DataSource
	);


	/// <summary>
	/// This is a reduced KeyPassphraseHandler. With no key ID or user ID, a handler cannot tell
	/// from the arguments which key the passphrase is for.
	/// </summary>
	public delegate void PassphraseHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * The key passphrase.
		 */
		ref string Passphrase,

		/**
		 * Set the %Skip parameter to True to tell the component to skip the key (and use a different key to try to decrypt the file).
		 */
		ref bool Skip
	);


	/// <summary>
	/// FireSignatureFound and FireTimestampFound answer only through the ValidateSig and
	/// ValidateChain arrays. FireSignatureFound has the same parameter types as in
	/// IDecryptionEvents, so one method implements both.
	/// </summary>
	public interface ISignatureValidationEvents
	{

		/**
		 * Fires when certificate chain validation is completed for the validated signature.
		 */
		void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);

		/**
		 * Provides the information about the errors during encryption or decryption operation
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Fires when a signer certificate is validated.
		 */
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

		/**
		 * A descriptor of the signer certificate has been found in the signature.
		 */
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

		/**
		 * A descriptor of the timestamp signer certificate has been found in the signature.
		 */
		void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

		/**
		 * Fires when a timestamp certificate is validated.
		 */
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")] int ValidationResult, [Label("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);

		/**
		 * This event notifies an application of a request for a certificate needed to build or validate a certificate chain.
		 */
		void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

		/**
		 * Fires when OCSP/CRL download is required.
		 */
		void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

		/**
		 * Fires when checking every certificate and CA certificate in the chain.
		 */
		void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

		/**
		 * This event is fired when the remote TLS server sends a certificate to validate.
		 */
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

		/**
		 * This event notifies the application about the progress of the TLS handshake.
		 */
		void FireTLSHandshake(string Host, bool[] Abort);

		/**
		 * This event is fired when a secure connection has been successfully negotiated.
		 */
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

		/**
		 * Fires when a TLS connection has been terminated.
		 */
		void FireTLSShutdown(string Host);

		/**
		 * This event fires when the remote TLS server requests client authentication.
		 */
		void FireTLSCertNeeded(string Host, string CANames);
	}


	/// <summary>
	/// This carries only the sender, so anything else a handler needs must come from that object.
	/// </summary>
	public delegate void NotifyHandler(
		/**
		 * A component raising the event.
		 */
		object Sender
	);


	/// <summary>
	/// FireOpenFile and FireFindFirst hand a Handle string back through an array. FireWriteFile,
	/// FireReadFile, FireCloseFile, FireFindNext and FireFindClose receive a Handle instead of a
	/// path, so the value written there is what these later calls carry. Before events answer
	/// through Action, the others through OperationStatus.
	/// </summary>
	public interface ISftpServerEvents
	{

		/**
		 * Information about the errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Fires when a new authentication attempt is initiated.
		 */
		void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);

		/**
		 * This event is fired when a user has been successfully authenticated.
		 */
		void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);

		/**
		 * This event is fired when an authentication attempt of a remote user has failed.
		 */
		void FireAuthFailed(long ConnectionID, string Username, int AuthType);

		/**
		 * This event is fired when password authentication is performed.
		 */
		void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);

		/**
		 * This event is fired when public key authentication is performed.
		 */
		void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);

		/**
		 * This event is fired when the component becomes ready to accept a new connection.
		 */
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

		/**
		 * This event is fired when a new connection has been added to the Connections collection.
		 */
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);

		/**
		 * This event is fired when an SSH session has been established.
		 */
		void FireSessionEstablished(long ConnectionID);

		/**
		 * This event is fired when an SSH session has been closed by a remote party.
		 */
		void FireSessionClosed(long ConnectionID);

		/**
		 * This event is fired when a connection is broken.
		 */
		void FireDisconnect(long ConnectionID);

		/**
		 * Fires when a client requests a directory to be created.
		 */
		void FireBeforeCreateDirectory(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client attempts to upload a file.
		 */
		void FireBeforeUploadFile(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client requests a file to be downloaded.
		 */
		void FireBeforeDownloadFile(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a remote client asks to remove a file or a directory.
		 */
		void FireBeforeRemove(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a remote client requests a file or a directory to be renamed.
		 */
		void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);

		/**
		 * Fires when a client requests a file search to be performed.
		 */
		void FireBeforeFind(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client requests attributes of a server object to be changed.
		 */
		void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client asks for attributes of an object to be returned.
		 */
		void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);

		/**
		 * This event is fired when a remote directory has been requested to be created.
		 */
		void FireCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * This event is fired when a client asks for a file or a directory to be opened.
		 */
		void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);

		/**
		 * This event is fired when a remote client tries to upload a file.
		 */
		void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);

		/**
		 * This event is fired when a remote client tries to download a file.
		 */
		void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);

		/**
		 * This event is fired when a remote client tries to close a file or a directory.
		 */
		void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);

		/**
		 * This event is fired when a remote client asks to remove a file or a directory.
		 */
		void FireRemove(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires when a remote client asks for a file or a directory to be renamed.
		 */
		void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

		/**
		 * This event is fired when a remote client tries to find a file or a directory.
		 */
		void FireFindFirst(long ConnectionId, string Path, int[] OperationStatus, string[] Handle);

		/**
		 * This event is fired when a remote client tries to find a file or a directory.
		 */
		void FireFindNext(long ConnectionId, string Handle, int[] OperationStatus);

		/**
		 * This event is fired when a remote client closes an enumeration.
		 */
		void FireFindClose(long ConnectionId, string Handle, int[] OperationStatus);

		/**
		 * Fires when a client asks for attributes of an object to be changed.
		 */
		void FireSetAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);

		/**
		 * Fires when a client asks for attributes of an object to be returned.
		 */
		void FireRequestAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to create a directory ends.
		 */
		void FireAfterCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to remove a file or a directory ends.
		 */
		void FireAfterRemove(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to rename a file or a directory ends.
		 */
		void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to change attributes of an object ends.
		 */
		void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires after a client's request to return attributes of an object ends.
		 */
		void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * This event is fired when a digital signature needs to be calculated.
		 */
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);

		/**
		 * Fires when the component needs to translate a relative path into an absolute one.
		 */
		void FireTranslatePath(long ConnectionID, string Path, string[] AbsolutePath, int[] Action);
	}


	/// <summary>
	/// The TLS and ExternalSign members match ITlsClientEvents2 exactly. FireCommand,
	/// FireCommandReply and FireCommandReplyData have no output, so they only observe the exchange.
	/// </summary>
	public interface IFtpClientEvents
	{

		/**
		 * Fires when authentication takes place.
		 */
		void FireBeforeAuth();

		/**
		 * This event is fired when a command is sent to the server.
		 */
		void FireCommand(string Cmd);

		/**
		 * This event is fired when the server reply to a command sent by the client is read.
		 */
		void FireCommandReply(string Cmd, string Reply);

		/**
		 * This event is fired when data arrives as a result of a command.
		 */
		void FireCommandReplyData(string Cmd, string Data);

		/**
		 * Information about the errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Reports the file transfer progress.
		 */
		void FireProgress(long Total, long Current, bool[] Cancel);

		/**
		 * This event is fired when a digital signature needs to be calculated.
		 */
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * This event is fired when a TLS certificate needs to be validated.
		 */
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);

		/**
		 * This event is fired when a remote TLS server requests client authentication.
		 */
		void FireTLSCertNeeded(string Host, string CANames);

		/**
		 * This event is fired when a remote TLS server asks for a PSK identity.
		 */
		void FireTLSPSK(string Host, string Hint);

		/**
		 * This event notifies the application about the progress of the TLS handshake.
		 */
		void FireTLSHandshake(string Host, bool[] Abort);

		/**
		 * This event is fired when a secure connection has been successfully negotiated.
		 */
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);

		/**
		 * This event is fired when a TLS connection has been shut down.
		 */
		void FireTLSShutdown(string Host);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// Cancel is ref and shared across attached handlers. A false written by a later handler
	/// replaces a true left by an earlier one.
	/// </summary>
	public delegate void CancelHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		ref bool Cancel
	);


	/// <summary>
	/// Cert and Location are inputs, and there is no ref parameter.
	/// </summary>
	public delegate void LocationHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string Cert,
		string Location
	);


	/// <summary>
	/// Abort is a bool array rather than a ref bool as in most delegates here, and there is no
	/// Sender. The handler writes into the caller's array; a new array assigned to the parameter is
	/// lost. HostStopHandler has the same shape.
	/// </summary>
	public delegate void HostAbortHandler(
		string Host,
		bool[] Abort
	);


	/// <summary>
	/// FireSignatureFound names its outputs ValidateSignature and ValidateChain. Its types match
	/// ISignatureValidationEvents, so a single method serves both interfaces.
	/// FireDecryptionInfoNeeded has no output parameter.
	/// </summary>
	public interface IDecryptionEvents
	{

		/**
		 * Fires when certificate chain validation is complete for the validated signature.
		 */
		void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);

		/**
		 * This event fires when information needed to decrypt the data has to be supplied.
		 */
		void FireDecryptionInfoNeeded(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID);

		/**
		 * Provides the information about the errors during encryption or decryption operation.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event is fired when data needs to be decrypted externally.
		 */
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

		/**
		 * A descriptor of the signer certificate has been found in the signature.
		 */
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

		/**
		 * Fires when a signer certificate is validated.
		 */
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// This has the same shape as HostHandler but is a distinct type; see there.
	/// </summary>
	public delegate void HostNameHandler(
		string Host
	);


	/// <summary>
	/// NeededFor is the only input, and Password and Cancel are ref.
	/// IConnectionOptionEvents.FirePasswordNeeded also gets an ID and answers through arrays.
	/// </summary>
	public delegate void PasswordPromptHandler2(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * This parameter specifies what/whose password is needed.
		 */
		string NeededFor,

		/**
		 * Set the %Password parameter to the password string needed to unlock the certificate/key for signing/decryption.
		 */
		ref string Password,

		/**
		 * Set the %Cancel parameter to abort the operation (canceling it).
		 */
		ref bool Cancel
	);


	/// <summary>
	/// All parameters are inputs; the handler gets both the index and the name of the user.
	/// </summary>
	public delegate void UserChangeHandler(
		/**
		 * Specifies the component that raised this event.
		 */
		object Sender,

		/**
		 * The index of the user the change event is about.
		 */
		int UserIndex,

		/**
		 * The name of the user the change event is about.
		 */
		string UserName,

		/**
		 * Specifies the type of the change.
		 */
		int ChangeType
	);


	/// <summary>
	/// This inherits IChainStoreEvents, which inherits IChainValidationEvents. An implementer must
	/// supply FireDocumentLoaded, FireChainElementStore and every IChainValidationEvents member.
	/// </summary>
	public interface IDocumentLoadEvents2 : IChainStoreEvents
	{

		/**
		 * Notifies about the completion of the document loading.
		 */
		void FireDocumentLoaded(bool[] Cancel);
	}


	/// <summary>
	/// There is no Sender, and Action is an int array written in place rather than a ref int. The
	/// parameter list matches IChainValidationEvents.FireChainValidationProgress, so that method
	/// group converts to this delegate.
	/// </summary>
	public delegate void ValidationEventHandler(
		string ValidationEventType,
		string Cert,
		string CACert,
		int[] Action
	);


	/// <summary>
	/// This matches ICompressionEvents.FireDecryptionPasswordNeeded, except that Cancel is a ref
	/// bool here and a bool array there, and Sender is added.
	/// </summary>
	public delegate void PasswordTargetHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string PasswordTarget,
		ref bool Cancel
	);


	/// <summary>
	/// Implementers also take on all of IChainValidationEvents. URI is the only output of
	/// FireChainElementStore; ElementKind and Body are inputs.
	/// </summary>
	public interface IChainStoreEvents : IChainValidationEvents
	{

		/**
		 * Gather CAdES/CAdES-T/CAdES-C/CAdES-X/CAdES-X2/CAdES-X L/CAdES-A data in a stream.
		 */
		void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
	}


	/// <summary>
	/// All parameters are inputs. The shape is identical to FileSourceHandler.
	/// </summary>
	public delegate void FileTransferHandler(
		/**
		 * Specifies the component that fired the event.
		 */
		object Sender,

		/**
		 * Specifies the filename of the file being accessed.
		 */
		string FileName,

		/**
		 * Specifies the size of the file being accessed.
		 */
		long FileSize,

		/**
		 * Specifies the intended use of the stream.
		 */
		int DataSource
	);


	/// <summary>
	/// This has the same members as IErrorAlertEvents and shares any implementation of them.
	/// </summary>
	public interface IStatusEvents
	{

		/**
		 * Information about the errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// KeyIDs is one comma-separated string whose order follows the signing order, so code
	/// splitting it must keep that order. It matches IArchiveEvents2.FireSigned apart from Sender.
	/// </summary>
	public delegate void PgpSignatureHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * A list of IDs of all private keys used for signing the file as comma-separated strings. The keys are ordered according to their use in sequential signatures.
		 */
		string KeyIDs,

		/**
		 * Indicates the type of the signature. Please see the @link PGPSignatureTypes enumeration @endlink for more details.
		 */
		[Label("PGPSignatureType")] int SignatureType
	);


	/// <summary>
	/// Every member here only observes, except FireTLSCertValidate, whose Accept array is the
	/// single output. The CRL, CA certificate and OCSP events cannot refuse a download through
	/// their parameters.
	/// </summary>
	public interface IRevocationEvents
	{

		/**
		 * This event fires when a CRL is needed but is not available in the certificate chain.
		 */
		void FireCRLNeeded(string Cert, string CACert);

		/**
		 * This event fires when a CA certificate is needed but is not available.
		 */
		void FireCACertificateNeeded(string Cert);

		/**
		 * This event fires when a CRL download is scheduled.
		 */
		void FireBeforeCRLDownload(string Cert, string CACert, string Location);

		/**
		 * This event is fired when a CRL file has been downloaded.
		 */
		void FireCRLDownloaded(string Cert, string CACert, string Location);

		/**
		 * This event is fired when a CA certificate is scheduled to be downloaded.
		 */
		void FireBeforeCACertificateDownload(string Cert, string Location);

		/**
		 * This event is fired when a CA certificate has been downloaded.
		 */
		void FireCACertificateDownloaded(string Cert, string Location);

		/**
		 * This event is fired when an OCSP response is scheduled to be downloaded.
		 */
		void FireBeforeOCSPDownload(string Cert, string CACert, string Location);

		/**
		 * This event is fired when an OCSP responce has been downloaded.
		 */
		void FireOCSPDownloaded(string Cert, string CACert, string Location);

		/**
		 * This event is fired when locating an appropriate certificate entry.
		 */
		void FireBeforeCertificateProcessing(string Cert, int Validity, int ValidationDetails);

		/**
		 * This event is fired when an entry has been located and processed.
		 */
		void FireAfterCertificateProcessing(string Cert, int Validity, int ValidationDetails);

		/**
		 * This event is fired once for every certificate that is to be validated.
		 */
		void FireBeforeCertificateValidation(string Cert, string CACert);

		/**
		 * This event is fired when a certificate has been validated.
		 */
		void FireAfterCertificateValidation(string Cert, string CACert, int Validity, int ValidationDetails);

		/**
		 * This event is fired in case of exceptional condition occurred in the class.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);

		/**
		 * This event is fired when the remote TLS server sends a certificate to validate.
		 */
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	}


	/// <summary>
	/// This has the same members as IErrorAlertEvents and shares any implementation of them.
	/// </summary>
	public interface IFaultEvents
	{

		/**
		 * Information about the errors during authentication.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// FireExternalSign has the same signature as in IWebDavServerEvents, IConnectionOptionEvents,
	/// IConnectionTimestampEvents, ISftpServerEvents and IFtpServerEvents. One method implements
	/// all of them.
	/// </summary>
	public interface ISigningExtendedEvents : IHttpRequestEvents
	{

		/**
		 * This event is fired when a digital signature needs to be calculated.
		 */
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}


	/// <summary>
	/// A percentage computed as Current * 100 / Total needs a guard for Total == 0. For Total 400
	/// and Current 100 it gives 25. Cancel is ref and shared by all attached handlers.
	/// </summary>
	public delegate void ProgressHandler2(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Total number of bytes to be processed.
		 */
		long Total,

		/**
		 * Processed bytes from the total, monotonously increases from zero to Total.
		 */
		long Current,

		/**
		 * Set Cancel to true to cancel the operation, false to allow processing to continue. 
		 */
		ref bool Cancel
	);


	/**
	 * Specifies certificate validation options.
	 */
	public enum ValidationMode : int
	{
		/// <summary>
		/// Zero means no check. With zero, a bitwise test for either check is false.
		/// </summary>
		cvoDontValidate = 0,
		/// <summary>
		/// Bit 0, the signature check alone.
		/// </summary>
		cvoValidateSignature = 1,
		/// <summary>
		/// Bit 1, the chain check alone.
		/// </summary>
		cvoValidateChain = 2,
		/// <summary>
		/// 3 is 1 | 2, so a test such as (mode &amp; cvoValidateChain) != 0 is true for both 2 and
		/// 3. The enum has no Flags attribute, so ToString names only the declared values, and a
		/// combination outside them prints as a number.
		/// </summary>
		cvoValidateSignatureAndChain = 3,
	}


	/// <summary>
	/// This has the same shape as AcceptRequestHandler but is a distinct delegate type. Accept is
	/// ref and shared by all attached handlers.
	/// </summary>
	public delegate void AcceptHandler2(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Set %accept to true to forcibly accept notifications from the server.
		 */
		ref bool Accept
	);


	/// <summary>
	/// FireDecryptionPasswordNeeded here has only a Cancel array and no target, unlike the
	/// ICompressionEvents form. A class implementing both needs two overloads.
	/// </summary>
	public interface IDecryptionPromptEvents
	{

		/**
		 * This event is fired in case of exceptional condition occurred in the class.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event is fired when a decryption password is needed to decrypt the file.
		 */
		void FireDecryptionPasswordNeeded(bool[] CancelDecryption);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// FireProgress here takes Current before Total, the reverse of ITransferEvents and
	/// IFtpClientEvents. Both are longs, so the compiler does not catch a swap. One public method
	/// implementing two of these interfaces receives the values in different positions.
	/// </summary>
	public interface IArchiveEvents2
	{

		/**
		 * Provides the information about the errors during decryption.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Informs about encryption info.
		 */
		void FireEncryptionInfo(string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);

		/**
		 * Informs about the file extraction step about to start.
		 */
		void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip);

		/**
		 * Informs about the file extraction step has completed.
		 */
		void FireFileExtractionFinish(string Filename, string Timestamp);

		/**
		 * Requests a passphrase.
		 */
		void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);

		/**
		 * Informs the application about file signature.
		 */
		void FireSigned(string KeyIDs, int SignatureType);

		/**
		 * Informs about the tar archive detection.
		 */
		void FireMultipleFilesFound(string TarFilename, bool[] Proceed);

		/**
		 * Fires when a passhrase to a private key is needed.
		 */
		void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);

		/**
		 * This event reports the progress of the decryption / verification operation.
		 */
		void FireProgress(long Current, long Total, bool[] Cancel);

		/**
		 * Fires when data needs to be decrypted externally.
		 */
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// This has the same shape as AcceptHandler2 but is a distinct delegate type.
	/// </summary>
	public delegate void AcceptRequestHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Set Accept to True to accept the notification.
		 */
		ref bool Accept
	);


	/// <summary>
	/// AuthRes and RemainingAuthMethods are ref. A handler that leaves RemainingAuthMethods
	/// untouched returns exactly the value the caller passed in, which the parameter note allows.
	/// </summary>
	public delegate void AuthMethodHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * The user name the user has provided in an earlier AuthMethodChallenge in the %MethodParameters parameter.
		 */
		string UserID,

		/**
		 * One of the authentication methods the user wants to use.
		 */
		string AuthMethod,

		/**
		 * The %AuthRes value.
		 */
		ref int AuthRes,

		/**
		 * The server can provide a different list in %RemainingAuthMethods (otherwise just set this to the same value as in the original request).
		 */
		ref string RemainingAuthMethods
	);


	/// <summary>
	/// Text and binary data may come in pieces, with Last marking the final one. A handler
	/// rebuilding a message appends pieces in arrival order until Last is true. FireConnect and
	/// FireDisconnect take no parameters, unlike the ConnectionId forms elsewhere.
	/// </summary>
	public interface IWebSocketEvents : ITlsServerEvents
	{

		/**
		 * Fires when a WebSocket has received a keepalive message.
		 */
		void FireKeepAliveResponse();

		/**
		 * Fires when a text chunk or message has been received.
		 */
		void FireTextData(string Text, bool Last);

		/**
		 * Fires when a binary chunk or message has been received.
		 */
		void FireBinaryData(byte[] Buffer, bool Last);

		/**
		 * Fires when the connection is established.
		 */
		void FireConnect();

		/**
		 * Fires when a connection is closed.
		 */
		void FireDisconnect();
	}


	/// <summary>
	/// Several members here take SigIndex or Index as their first parameter, unlike the same-named
	/// members of ISignatureValidationEvents. The parameter lists differ, so a class implementing
	/// both interfaces needs both overloads.
	/// </summary>
	public interface IChainValidationEvents
	{

		/**
		 * Provides information about the errors during verification.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);

		/**
		 * Fires when a descriptor of the signature has been found in the signature container.
		 */
		void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

		/**
		 * Fires when a signer certificate is validated.
		 */
		void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("SignatureValidity")] int ValidationResult);

		/**
		 * Fires when a descriptor of the timestamp has been found in the signature.
		 */
		void FireTimestampFound(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

		/**
		 * Fires when a timestamp certificate has been validated.
		 */
		void FireTimestampValidated(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")] int ValidationResult, [Label("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);

		/**
		 * Fires when certificate chain validation is complete for the validated signature.
		 */
		void FireChainValidated(int SigIndex, string SubjectRDN, [Label("ChainValidity")] int ValidationResult, int ValidationDetails);

		/**
		 * This event notifies an application of a request for a certificate needed to build or validate a certificate chain.
		 */
		void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

		/**
		 * Fires when OCSP/CRL download is required.
		 */
		void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

		/**
		 * Fires when checking every certificate and CA certificate in the chain.
		 */
		void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

		/**
		 * This event is fired when the remote TLS server sends a certificate to validate.
		 */
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

		/**
		 * This event notifies the application about the progress of the TLS handshake.
		 */
		void FireTLSHandshake(string Host, bool[] Abort);

		/**
		 * This event is fired when a secure connection has been successfully negotiated.
		 */
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

		/**
		 * Fires when a TLS connection has been terminated.
		 */
		void FireTLSShutdown(string Host);

		/**
		 * This event fires when the remote TLS server requests client authentication.
		 */
		void FireTLSCertNeeded(string Host, string CANames);
	}


	/// <summary>
	/// This has the same shape as HostAbortHandler. Abort is an array the handler writes into, not
	/// a ref bool.
	/// </summary>
	public delegate void HostStopHandler(
		string Host,
		bool[] Abort
	);


	/// <summary>
	/// This is the only delegate here that returns a value. With more than one handler attached,
	/// the caller gets only the array returned by the last handler in the invocation list, and
	/// earlier results are discarded.
	/// </summary>
	public delegate byte[] BufferTransformHandler(
		byte[] Buf
	);


	/// <summary>
	/// This has the same parameters as CertificateCheckHandler but is a separate delegate type. An
	/// instance of one cannot be assigned to the other without wrapping.
	/// </summary>
	public delegate void CertificateValidationHandler2(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string IssuerRDN,
		byte[] SerialNumber,
		byte[] SubjectKeyID,
		bool CertFound,
		ref bool ValidateSignature,
		ref bool ValidateChain
	);


	/// <summary>
	/// AuthMethods is ref, so a handler that does not assign it returns the value the caller put
	/// in. The list is space-separated.
	/// </summary>
	public delegate void AuthMethodsHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * The identity of the user whose authentication methods are needed.
		 */
		string UserID,

		/**
		 * A space-separated list of authentication methods made available for this user.
		 */
		ref string AuthMethods
	);


	/// <summary>
	/// NewURL and AllowRedirection are both ref, so a handler can rewrite the target, refuse it, or
	/// both. OldURL is input only.
	/// </summary>
	public delegate void RedirectHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Specifies the old URL.
		 */
		string OldURL,

		/**
		 * Specifies the new, modified URL.
		 */
		ref string NewURL,

		/**
		 * Specifies whether to allow redirect or treat it as an error.
		 */
		ref bool AllowRedirection
	);


	/// <summary>
	/// This has the parameters of IRevocationEvents.FireBeforeCRLDownload plus Sender, all of them
	/// inputs.
	/// </summary>
	public delegate void CertificateLocationHandler2(
		object Sender,
		string Cert,
		string CACert,
		string Location
	);


	/// <summary>
	/// This has the same members as IErrorAlertEvents and shares any implementation of them.
	/// </summary>
	public interface IFailureEvents2
	{

		/**
		 * Information about the errors during authentication.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// Text and Language are raw bytes, not strings, so decoding is up to the handler. It matches
	/// ITransferEvents.FireBanner plus Sender.
	/// </summary>
	public delegate void BannerHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		byte[] Text,
		byte[] Language
	);


	/// <summary>
	/// DataSource, LocalPath and Action are ref, so the handler picks the data source and the
	/// action. Per the parameter notes, a non-null LocalPath overrides DataSource, and FileSize
	/// matters only while DataSource is 0.
	/// </summary>
	public delegate void FileRequestHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * The remote path of the file being transferred. May be null if no DataSource is assigned.
		 */
		string Path,

		/**
		 * The file size in bytes. This parameter is relevant only if the DataSource parameter is 0.
		 */
		long FileSize,

		/**
		 * If the DataSource and LocalPath parameters are set, the value of this parameter is ignored.
		 */
		ref int DataSource,

		/**
		 * If set, this value is the name of a local file that contains the data that the server is going to upload to the client. If this parameter is not null, the value of the DataSource parameter is ignored.
		 */
		ref string LocalPath,

		/**
		 * Specifies an action to be taken on the file.
		 */
		ref int Action
	);


	/// <summary>
	/// This has the same members as IErrorAlertEvents and shares any implementation of them.
	/// </summary>
	public interface IErrorFeedEvents
	{

		/**
		 * Information about the errors during the session.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// Timestamp is a string, not a DateTime, so parsing is up to the handler. It matches
	/// IArchiveEvents2.FireFileExtractionFinish plus Sender.
	/// </summary>
	public delegate void FileTimestampHandler2(
		/**
		 * A component raising the event.
		 */
		object Sender,

		/**
		 * Name of the file being extracted.
		 */
		string Filename,

		/**
		 * Timestamp containing that time that was encoded in the original file.
		 */
		string Timestamp
	);


	/// <summary>
	/// In FireCreateDirectory, FireChangeDirectory, FireRemoveDirectory and FireFindInit, Directory
	/// is a string array, unlike in the Before and After events, so the handler can write a value
	/// back. FireBeforeSendReply likewise exposes Code and Reply as arrays the handler may
	/// overwrite.
	/// </summary>
	public interface IFtpServerEvents
	{

		/**
		 * Signals server errors.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * Fires when the component becomes ready to accept a new client connection.
		 */
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

		/**
		 * Fires when a new client has connected.
		 */
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);

		/**
		 * Fires when a client needs authentication.
		 */
		void FireAuthAttempt(long ConnectionID, string Username, string Password, bool[] Allow);

		/**
		 * Fires when a server receives a new command from a client.
		 */
		void FireCommandReceived(long ConnectionID, string Command, string Parameters, bool[] Ignore);

		/**
		 * Fires after the server processes a client's command.
		 */
		void FireCommandProcessed(long ConnectionID, string CurrentDirectory, string Command, int ReplyCode);

		/**
		 * Fires before the server sends its response to a client's command.
		 */
		void FireBeforeSendReply(long ConnectionID, int[] Code, string[] Reply, string Command);

		/**
		 * Fires when the connection to a client is closed.
		 */
		void FireDisconnect(long ConnectionID);

		/**
		 * Fires when a client asks the server to create a directory.
		 */
		void FireBeforeCreateDirectory(long ConnectionID, string Directory, int[] Action);

		/**
		 * Fires when a client tries to change the current working directory.
		 */
		void FireBeforeChangeDirectory(long ConnectionID, string Directory, int[] Action);

		/**
		 * Fires when a server is about to accept a file upload from a client.
		 */
		void FireBeforeUploadFile(long ConnectionID, string Path, long RestartAt, bool Append, int[] Action);

		/**
		 * Fires when a file download is about to start.
		 */
		void FireBeforeDownloadFile(long ConnectionID, string Path, long RestartAt, int[] Action);

		/**
		 * Fires when a client asks the server to remove a directory.
		 */
		void FireBeforeRemoveDirectory(long ConnectionID, string Directory, int[] Action);

		/**
		 * Fires when a client asks the server to remove a file.
		 */
		void FireBeforeRemoveFile(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client asks to rename a file or folder.
		 */
		void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);

		/**
		 * Fires when a client asks for a file and a directory list.
		 */
		void FireBeforeFind(long ConnectionID, string Directory, int[] Action);

		/**
		 * Fires when a client asks for the attributes of a server object, a file or a directory.
		 */
		void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);

		/**
		 * Fires when a client asks the server to create a new directory.
		 */
		void FireCreateDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);

		/**
		 * Fires when a client asks the component to change the current working directory.
		 */
		void FireChangeDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);

		/**
		 * Fires when a server is about to output a chunk of uploaded data.
		 */
		void FireUploadFile(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);

		/**
		 * Fires when a server is about to accept a download resume or a subsequent download request.
		 */
		void FireDownloadFile(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);

		/**
		 * Fires once for every <b>WriteBufferSize</b> bytes of uploaded data received from a client.
		 */
		void FireWriteFile(long ConnectionId, int[] OperationStatus);

		/**
		 * Fires once for every block (whose size is defined in <b>ReadBufferSize</b>) read from the local disk or an application.
		 */
		void FireReadFile(long ConnectionId, int Size, int[] OperationStatus);

		/**
		 * Fires after a file transfer is completed.
		 */
		void FireTransferCompleted(long ConnectionId, int[] OperationStatus);

		/**
		 * Fires when a client asks the server to remove a directory.
		 */
		void FireRemoveDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);

		/**
		 * Fires when a client asks the server to remove a file.
		 */
		void FireRemoveFile(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires when a client asks to rename a file or a directory.
		 */
		void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

		/**
		 * Fires when a server receives a NLIST/MLSD/DIR-type request from a client.
		 */
		void FireFindInit(long ConnectionId, string[] Directory, int[] OperationStatus);

		/**
		 * Fires when a server receives a NLIST/MLSD/DIR-type request from a client.
		 */
		void FireFindNext(long ConnectionId, int[] OperationStatus);

		/**
		 * Fires when a server is done with a NLIST/MLSD/DIR-type request from a client.
		 */
		void FireFindClose(long ConnectionId, int[] OperationStatus);

		/**
		 * Fires when a server receives a MFMT/UTIME-type request from a client.
		 */
		void FireRequestAttributes(long ConnectionId, string Path, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to create a directory ends.
		 */
		void FireAfterCreateDirectory(long ConnectionID, string Directory, int[] OperationStatus);

		/**
		 * Fires after a client tried to change the current working directory.
		 */
		void FireAfterChangeDirectory(long ConnectionID, string Directory, int[] OperationStatus);

		/**
		 * Fires after a client's request to remove a directory is processed.
		 */
		void FireAfterRemoveDirectory(long ConnectionID, string Directory, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to remove a file ends.
		 */
		void FireAfterRemoveFile(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * Fires after a client's attempt to rename a file or a directory ends.
		 */
		void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

		/**
		 * Fires after a client's request to return attributes of an object ends.
		 */
		void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);

		/**
		 * This event is fired when a digital signature needs to be calculated.
		 */
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		/**
		 * Fires when a connection is being established.
		 */
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

		/**
		 * Fires when a connection is accepted.
		 */
		void FireTLSEstablished(long ConnectionId);

		/**
		 * This event is fired when a remote TLS client asks for a PSK identity.
		 */
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

		/**
		 * Fires when a TLS connection has been terminated.
		 */
		void FireTLSShutdown(long ConnectionId);

		/**
		 * This event is fired when a remote TLS client needs to validate our TLS certificate.
		 */
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);

		/**
		 * Fires when a client requests a file for download.
		 */
		void FireDownloadBegin(long ConnectionID, string Path);

		/**
		 * Fires while the server is sending the data to the client.
		 */
		void FireDownloadProgress(long ConnectionID, string Path, long Progress, long Total);

		/**
		 * Fires after a download is completed.
		 */
		void FireDownloadEnd(long ConnectionID, string Path);

		/**
		 * Fires before receiving each data chunk.
		 */
		void FireUploadBegin(long ConnectionID, string Path);

		/**
		 * Fires after receiving a data chunk.
		 */
		void FireUploadProgress(long ConnectionID, string Path, long Progress, long Total);

		/**
		 * Fires after an upload has ended.
		 */
		void FireUploadEnd(long ConnectionID, string Path);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/**
	 * Specifies the mode of the CadesSigner component.
	 */
	public enum SignatureKind : int
	{

		/**
		 * This mode is used by default. A signature enveloping the signed data is created.
		 */
		csaSignEnveloping = 0,
		/**
		 * Generates and returns detached Signed Data.
		 */
		csaSignDetached = 1,
		/**
		 * If the message contains an embedded CadesSigner message, the signature is created and attached to its CMS as a countersignature. 
		 */
		csaCountersign = 2,
		/**
		 * If SignatureData contains an embedded CMS, a serial signature is added, containing a new signature over the contents of the signature by the private key.
		 */
		csaAddSerialSignature = 3,
	}


	/// <summary>
	/// FirePrepareFile answers through DataSource, LocalPath and Action, matching the ref
	/// parameters of FileRequestHandler. FireBeforeCompressFile and FireAfterCompressFile get
	/// DataSource as a plain int and cannot change it.
	/// </summary>
	public interface ICompressionEvents
	{

		/**
		 * Provides the information about the errors during compression.
		 */
		void FireError(int ErrorCode, string Description);

		/**
		 * This event is fired for every file before compression.
		 */
		void FirePrepareFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, int[] Action);

		/**
		 * This event is fired for every file before it is compressed.
		 */
		void FireBeforeCompressFile(string Path, long FileSize, int DataSource);

		/**
		 * This event is fired for every compressed file.
		 */
		void FireAfterCompressFile(string Path, long FileSize, int DataSource);

		/**
		 * This event fires periodically to indicate the progress of the operation and offers a chance to cancel the operation.
		 */
		void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);

		/**
		 * Fires when a recipient entry is found in the encrypted data.
		 */
		void FireRecipientFound(byte[] RecipientHash, bool CertFound);

		/**
		 * Fires when decryption requires a password to complete successfully.
		 */
		void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);

		/**
		 * This event notifies the application of new notifications from server.
		 */
		void FireNotification(string EventID, string EventParam);
	}


	/// <summary>
	/// This has the parameters of IRevocationEvents.FireCRLNeeded plus Sender, all of them inputs.
	/// </summary>
	public delegate void CertificateInfoHandler(
		/**
		 * A component raising the event.
		 */
		object Sender,
		string Cert,
		string CACert
	);
}
