/*
 * Declares the callback contracts that the signing code uses to report events. Delegate types are
 * for handlers that take a sender object, and interfaces declare Fire methods for an implementer
 * to receive. Nothing here has behaviour; each member is only a signature. Values flow back to the
 * raiser in two ways. Delegates use ref parameters. Interface methods take arrays such as bool[]
 * Cancel or string[] SignedData, and an implementer can assign an element that the caller, holding
 * the same array, then sees. Several interfaces repeat FireError and FireNotification with
 * identical signatures.
 */
using Core;
using System;

namespace CadesSigning
{
	/// <summary>
	/// ValidateSignature and ValidateChain are ref, so a handler can change either flag and the
	/// raiser reads the new value after the call returns. CertFound is passed by value and only
	/// informs the handler.
	/// </summary>
	public delegate void SignatureCheckHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
}
namespace CadesSigning
{
	public interface IPasswordEvents3
	{
		/// <summary>
		/// Password and Cancel are arrays rather than ref parameters, so an implementer answers by
		/// assigning into an element of the array it was given.
		/// </summary>
		void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);

		void FireError(int ErrorCode, string Description);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	public delegate void AuthTypeHandler(object Sender, int AuthType);
}
namespace CadesSigning
{
	/// <summary>
	/// Implementers must also provide every member of IChainElementStoreEvents, because inheriting
	/// an interface requires both sets of members.
	/// </summary>
	public interface IDocumentEvents3 : IChainElementStoreEvents
	{
		void FireDocumentLoaded(bool[] Cancel);
	}
}
namespace CadesSigning
{
	public interface IFormatEvents2 : IDocumentEvents
	{
		/// <summary>
		/// SignedData is the only array parameter, so it is the one slot where an implementer can
		/// return a result for the given Data.
		/// </summary>
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		void FireFormatText(string[] Text, int TextType, int Level, string Path);

		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);

		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
namespace CadesSigning
{
	/// <summary>
	/// All three parameters after Sender are ref, so a handler may replace the byte totals or the
	/// close reason, and the raiser sees the replaced values.
	/// </summary>
	public delegate void ConnectionClosingHandler(object Sender, ref long TotalBytesSent, ref long TotalBytesReceived, ref string CloseReason);
}
namespace CadesSigning
{
	public delegate void ConnectionHandler(object Sender, long ConnectionId);
}
namespace CadesSigning
{
	public interface INotificationEvents
	{
		void FireError(int ErrorCode, string Description);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	/// <summary>
	/// Cancel is the only ref parameter, so it is the one value a handler can return. Current and
	/// Total are long, so counts above int.MaxValue fit.
	/// </summary>
	public delegate void ProgressHandler3(object Sender, long Current, long Total, ref bool Cancel);
}
namespace CadesSigning
{
	public delegate void AuthenticationHandler(object Sender, int AuthenticationType);
}
namespace CadesSigning
{
	public interface ISignatureEvents2
	{
		/// <summary>
		/// Carries the same data as SignatureCheckHandler, but the two validation flags arrive as
		/// bool arrays instead of ref parameters, so an implementer writes its choice into their
		/// elements.
		/// </summary>
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

		void FireError(int ErrorCode, string Description);

		void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);

		/// <summary>
		/// Unlike FireSignatureValidated, this passes Time as a string and three separate ints, so
		/// the chain outcome is reported apart from the timestamp's own result.
		/// </summary>
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);

		void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	public interface ILogEvents
	{
		void FireError(int ErrorCode, string Description);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	/// <summary>
	/// Declares typed getter and setter pairs: ints lettered A to D, strings lettered A to C, plus
	/// one bool and one byte array. Each setter pairs with the getter of the same type and letter.
	/// </summary>
	public interface IConfigAccessor
	{
		int GetIntA();

		void SetIntA(int value);

		int GetIntB();

		void SetIntB(int value);

		int GetIntC();

		void SetIntC(int value);

		int GetIntD();

		void SetIntD(int value);

		string GetStringA();

		void SetStringA(string value);

		string GetStringB();

		void SetStringB(string value);

		string GetStringC();

		void SetStringC(string value);

		bool GetBool();

		void SetBool(bool value);

		byte[] GetBytes();

		void SetBytes(byte[] value);
	}
}
namespace CadesSigning
{
	public delegate void CloseReasonHandler(object Sender, int CloseReason);
}
namespace CadesSigning
{
	/// <summary>
	/// Unlike most delegates here, it takes no Sender. Abort is an array, so a handler answers by
	/// assigning an element.
	/// </summary>
	public delegate void TlsSessionHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
}
namespace CadesSigning
{
	public delegate void CertificateHandler2(object Sender, string Cert, string Location);
}
namespace CadesSigning
{
	public delegate void FilenameHandler2(object Sender, string Filename);
}
namespace CadesSigning
{
	/// <summary>
	/// Most methods take a long ConnectionId so that one implementer can tell connections apart.
	/// FireAccept and FireNotification are the only ones without it.
	/// </summary>
	public interface IServerEvents3
	{
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

		void FireError(long ConnectionId, int ErrorCode, string Description);

		void FireConnect(long ConnectionId, string RemoteAddress, int Port);

		void FireDisconnect(long ConnectionId);

		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

		void FireTLSEstablished(long ConnectionId);

		/// <summary>
		/// PSK and CipherSuite are both arrays, so an implementer can return a key and a suite for
		/// the given Identity in a single call.
		/// </summary>
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

		void FireTLSShutdown(long ConnectionId);

		void FireTLSCertValidate(long ConnectionId, bool[] Accept);

		void FireData(long ConnectionId, byte[] Buffer);

		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	public interface IHttpServerEvents2 : IServerEvents3
	{
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

		void FireKeepAliveResponse(long ConnectionId);

		void FireTextData(long ConnectionId, string Text, bool Last);

		void FireBinaryData(long ConnectionId, byte[] Buffer, bool Last);

		void FireGetRequest(long ConnectionId, string URI, bool[] Handled);

		/// <summary>
		/// Redeclares FireExternalSign with the same signature as in IServerEvents3. One public
		/// method in a class satisfies both unless it implements them explicitly.
		/// </summary>
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}
}
namespace CadesSigning
{
	public interface ISocketEvents
	{
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

		void FireData(long ConnectionId, byte[] Buffer);

		void FirePlainData(long ConnectionId, byte[] Buffer);

		void FireError(long ConnectionId, int ErrorCode, string Description);

		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		void FireNotification(string EventID, string EventParam);

		void FireTLSEstablished(long ConnectionId);

		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

		void FireTLSShutdown(long ConnectionId);

		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

		void FireTLSCertValidate(long ConnectionId, bool[] Accept);
	}
}
namespace CadesSigning
{
	/// <summary>
	/// Extends IManifestEvents, so implementers supply its members as well as these two.
	/// </summary>
	public interface ITimestampEvents3 : IManifestEvents
	{
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
namespace CadesSigning
{
	public interface IDecryptionEvents2
	{
		void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);

		void FireDecryptionInfoNeeded(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID);

		void FireError(int ErrorCode, string Description);

		/// <summary>
		/// Data is the array in which an implementer places its result for EncryptedData, in the
		/// same way that SignedData works in FireExternalSign.
		/// </summary>
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	public interface ISigningEvents
	{
		void FireKeySecretNeeded(string KeyID, string[] KeySecret);

		void FireParameterReceived(string Name, string Value);

		void FireCustomParametersReceived(string Value);

		/// <summary>
		/// Allow is the only array here, so it is the one value an implementer can hand back for
		/// this request.
		/// </summary>
		void FireSignRequest(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);

		/// <summary>
		/// Takes the same leading arguments as FireSignRequest plus the Signature bytes. It has no
		/// array, so nothing flows back from the implementer.
		/// </summary>
		void FireSignRequestCompleted(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);

		void FireError(int ErrorCode, string Description);

		/// <summary>
		/// Unlike the FireExternalSign in IFormatEvents2 and IExternalSignEvents3, this one also
		/// passes MethodPars before Data.
		/// </summary>
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string MethodPars, string Data, string[] SignedData);

		void FireNotification(string EventID, string EventParam);

		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	}
}
namespace CadesSigning
{
	public interface IStatusEvents
	{
		void FireError(int ErrorCode, string Description);

		void FireNotification(string EventID, string EventParam);
	}
}
namespace CadesSigning
{
	public delegate void CaNamesHandler(string Host, string CANames);
}
namespace CadesSigning
{
	/// <summary>
	/// Proceed is ref, so a handler can change it for the named TarFilename and the raiser reads it
	/// back.
	/// </summary>
	public delegate void TarArchiveHandler(object Sender, string TarFilename, ref bool Proceed);
}
namespace CadesSigning
{
	/// <summary>
	/// FireError and FireNotification here match the signatures in ILogEvents, IStatusEvents and
	/// INotificationEvents.
	/// </summary>
	public interface IExternalSignEvents3
	{
		void FireError(int ErrorCode, string Description);

		void FireNotification(string EventID, string EventParam);

		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}
}
