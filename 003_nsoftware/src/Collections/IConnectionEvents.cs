/*
 * Declares the callbacks for a server that tracks several connections. Each event is keyed by a
 * long ConnectionId, except FirePasswordNeeded, FireAccept and FireNotification, which take none.
 * Answers flow back through array parameters the implementer fills, such as Allow, Accept,
 * Password, KeySecret, or the PSK and CipherSuite pair.
 */
namespace Collections {
	public interface IConnectionEvents {
		void FireWriteOption(long ConnectionId, string Name, string Value);
		/// <summary>
		/// Value and Success are arrays, so the implementer can hand both a string and a flag back
		/// from this void method.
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
		/// Five string arrays let the implementer return every certificate selector in one call.
		/// </summary>
		void FireSelectCert(long ConnectionId, string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType);
		void FireKeySecretNeeded(long ConnectionId, string KeyID, string[] KeySecret);
		void FireParameterReceived(long ConnectionId, string Name, string Value);
		void FireCustomParametersReceived(long ConnectionId, string Value);
		void FireSignRequest(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
		/// <summary>
		/// Repeats FireSignRequest's parameters but replaces the Allow array with the Signature
		/// bytes, passed by value.
		/// </summary>
		void FireSignRequestCompleted(long ConnectionId, int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
		void FireExternalSign(long ConnectionId, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		/// <summary>
		/// Unlike the simpler contracts, errors here carry Fatal and Remote flags beside the code.
		/// </summary>
		void FireError(long ConnectionId, int ErrorCode, bool Fatal, bool Remote, string Description);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireNotification(string EventID, string EventParam);
	}
}
