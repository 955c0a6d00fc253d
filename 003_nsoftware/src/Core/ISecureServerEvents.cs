/*
 * Callback contract for a secure server, grouping option storage, logging, connection and TLS
 * stages, signing requests and errors. Most members carry a ConnectionId; FirePasswordNeeded,
 * FireAccept and FireNotification do not. Array parameters let the implementer return values, for
 * example Success from FireReadOption or Allow from FireAuthAttempt and FireSignRequest.
 */
namespace Core
{
	public interface ISecureServerEvents
	{
		void FireWriteOption(long ConnectionId, string Name, string Value);
		/// <summary>
		/// The Value and Success arrays let the implementer return the option value and whether it
		/// supplied one.
		/// </summary>
		void FireReadOption(long ConnectionId, string Name, string[] Value, bool[] Success);
		void FireLog(long ConnectionId, int LogType, string Details);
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
		/// FireSelectCert returns five certificate selectors through parallel string arrays.
		/// </summary>
		void FireSelectCert(long ConnectionId, string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType);
		void FireKeySecretNeeded(long ConnectionId, string KeyID, string[] KeySecret);
		void FireParameterReceived(long ConnectionId, string Name, string Value);
		void FireCustomParametersReceived(long ConnectionId, string Value);
		/// <summary>
		/// FireSignRequest lets Allow be set; FireSignRequestCompleted repeats the same inputs and
		/// adds the Signature bytes.
		/// </summary>
		void FireSignRequest(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
		void FireSignRequestCompleted(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
		void FireExternalSign(long ConnectionId, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireError(long ConnectionId, int ErrorCode, bool Fatal, bool Remote, string Description);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireNotification(string EventID, string EventParam);
	}
}
