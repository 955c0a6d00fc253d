/*
 * Declares the event contracts that components share: delegates that subscribers attach to,
 * interfaces whose Fire methods a component calls to raise an event, and one enum of archive
 * upgrade kinds. A receiver passes values back in two ways. The delegates take ref parameters such
 * as Cancel or Accept, while the interfaces take arrays such as bool[] Cancel or string[]
 * SignedData, whose elements the receiver can set and the caller can read after the call. Several
 * interfaces extend IHttpEvents, IChainStoreEvents or IConnectionEvents and add only their own
 * events. No state or call order is defined here, because the file holds only declarations.
 */
using Core;
using System;
using System.ComponentModel;

namespace App.Events {
	#pragma warning disable 1591

	public delegate void FileEventHandler(object Sender, string FileName, long FileSize, int DataSource);

	/// <summary>
	/// Current and Total are long, so byte counts beyond the int range can be reported. Cancel is
	/// passed by ref, so a value the subscriber assigns is seen by the raising code once the
	/// handler returns.
	/// </summary>
	public delegate void ProgressHandler3(object Sender, long Current, long Total, ref bool Cancel);

	public interface IProgressEvents {
		void FireError(int ErrorCode, string Description);
		/// <summary>
		/// Total comes before Current here, the reverse of ProgressHandler3, so code that forwards
		/// between the two must swap the arguments.
		/// </summary>
		void FireProgress(long Total, long Current, bool[] Cancel);
		void FireNotification(string EventID, string EventParam);
	}

	/// <summary>
	/// Adds the two attachment events to those of IHttpEvents. LastAttachment is an array so that
	/// the receiver can write a value the caller reads back.
	/// </summary>
	public interface IAttachmentEvents : IHttpEvents {
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] LastAttachment);
	}

	public interface IConnectionEvents2 {
		void FireError(int ErrorCode, string Description);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
		void FireDisconnect(long ConnectionID);
		void FireSessionClosed(long ConnectionID);
		void FireSessionEstablished(long ConnectionID, string Username);
		/// <summary>
		/// The receiver can place its result in the elements of SignedData, and the caller reads
		/// them after the call returns.
		/// </summary>
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireMetadataRequest(long ConnectionID, string[] Metadata);
		/// <summary>
		/// ResProtected, ResSpecial and Action are three separate output arrays, so one call can
		/// return a flag pair and an int action together.
		/// </summary>
		void FireResourceRequest(long ConnectionID, string URL, bool[] ResProtected, bool[] ResSpecial, int[] Action);
		void FireResourceOpen(long ConnectionId, string URL, int[] OperationStatus);
		void FireResourceRead(long ConnectionId, int Size, int[] OperationStatus);
		void FireResourceClose(long ConnectionId);
		void FireAssertionReceived(long ConnectionID, int AssertionOrigin, string[] Content);
		void FireAssertionCreated(long ConnectionID, int AssertionOrigin, string AssertionType, string[] Content);
		void FireSessionStageChanged(long ConnectionID, string Session, string Stage);
		void FireNotification(string EventID, string EventParam);
	}

	public interface ILogEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}

	/// <summary>
	/// Unlike most delegates here, this one has no Sender parameter and returns Abort through a
	/// bool array rather than a ref parameter.
	/// </summary>
	public delegate void TlsHandshakeHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

	public delegate void FilenameHandler2(object Sender, string Filename);

	// IStatusEvents2 moved unchanged to IStatusEvents2.cs (built with UserManager).

	public interface IRecipientEvents2 {
		void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
		void FireError(int ErrorCode, string Description);
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
		void FireNotification(string EventID, string EventParam);
	}

	public interface IDynamicDataEvents : IHttpEvents {
		void FireDynamicDataNeeded(int BytesNeeded);
	}

	/// <summary>
	/// Returns a value instead of using an output parameter, and takes no Sender, so it can be
	/// called with just the object to transform.
	/// </summary>
	public delegate object ObjectTransformHandler(object o);

	public interface IMessageEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}

	/// <summary>
	/// Validity, ValidationDetails and DoContinue are all ref, so a single handler call can change
	/// all three values in the caller.
	/// </summary>
	public delegate void CertValidityHandler(object Sender, string Cert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);

	public interface IDataConnectionEvents {
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireData(long ConnectionId, byte[] Buffer);
		void FirePlainData(long ConnectionId, byte[] Buffer);
		/// <summary>
		/// FireError here takes ConnectionId as its first argument, unlike the two-argument
		/// FireError in the other interfaces, so the error is tied to one connection.
		/// </summary>
		void FireError(long ConnectionId, int ErrorCode, string Description);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
		void FireTLSEstablished(long ConnectionId);
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
		void FireTLSShutdown(long ConnectionId);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);
	}

	public delegate void CaCertLocationHandler(object Sender, string Cert, string CACert, string Location);

	public interface IContainerExtractionEvents : IChainStoreEvents {
		void FireContainerLoaded(bool[] Cancel);
		void FireFileExtractionStart(string Filename, long FileSize, string ModDate, bool[] Extract, string[] DestFile);
	}

	public delegate void FileOperationHandler2(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);

	public delegate void CertFoundHandler(object Sender, string Cert, string Location);

	/// <summary>
	/// Builds on IConnectionEvents, not IConnectionEvents2, and declares its own FireExternalSign
	/// with the same signature as the one in IConnectionEvents2.
	/// </summary>
	public interface IHttpServerEvents : IConnectionEvents {
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
		void FireKeepAliveResponse(long ConnectionId);
		void FireTextData(long ConnectionId, string Text, bool Last);
		void FireBinaryData(long ConnectionId, byte[] Buffer, bool Last);
		void FireGetRequest(long ConnectionId, string URI, bool[] Handled);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}

	/// <summary>
	/// The last parameter carries the Label attribute with the text SignatureValidity, which
	/// differs from the parameter name ValidationResult.
	/// </summary>
	public delegate void SignatureValidationHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("SignatureValidity")] int ValidationResult);

	public interface IDecryptionEvents2 {
		void FireError(int ErrorCode, string Description);
		void FireDecryptionInfoNeeded(bool[] CancelDecryption);
		void FireSaveExternalData(byte[] ExternalData);
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
		void FireNotification(string EventID, string EventParam);
	}

	/// <summary>
	/// Each member is given an explicit value from 0 to 3, so the numbers stay fixed even if the
	/// members are reordered or new ones are inserted.
	/// </summary>
	public enum ArchiveUpgradeKind {
		cuaUpgrade = 0,
		cuaArchiveBaseline = 1,
		cuaArchiveExtended = 2,
		cuaTimestamp = 3
	}

	public delegate void AuthTypeHandler(object Sender, int AuthType);

	public delegate void ArchiveEntryHandler(object Sender, string EntryName, ref bool Cancel);

	public delegate void ConnectionHandler(object Sender, long ConnectionId);

	public interface IPasswordEvents2 {
		void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}

	public interface ICertificateGenerationEvents {
		void FireError(int ErrorCode, string Description);
		void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Allow);
		void FireRequest(long ConnectionId, string Operation, string Username, bool[] Reject);
		void FireDestroyAction(long ConnectionId, string UniqueIdentifier, int ObjectType, int ObjectState, bool[] Remove);
		/// <summary>
		/// KeyAlgorithm, KeyLength and DefaultECCurve are arrays, so the receiver can replace the
		/// values the caller proposes before the key is made.
		/// </summary>
		void FireBeforeGenerateKey(long ConnectionId, string[] KeyAlgorithm, int[] KeyLength, string[] DefaultECCurve);
		void FireBeforeGenerateCert(long ConnectionId);
		void FireAfterGenerateKey(long ConnectionId, string UniqueIdentifier);
		void FireAfterGenerateCert(long ConnectionId, string UniqueIdentifier);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
	}

	/// <summary>
	/// Accept is ref, so the subscriber's decision on the Username and Password is written straight
	/// back into the caller's variable.
	/// </summary>
	public delegate void CredentialHandler(object Sender, long ConnectionId, string Username, string Password, ref bool Accept);

	#pragma warning restore 1591
}
