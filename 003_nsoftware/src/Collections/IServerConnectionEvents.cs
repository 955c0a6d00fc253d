/*
 * Declares the callbacks for a server's connections, keyed by ConnectionId except for FireAccept
 * and FireNotification. They cover authentication attempts, connect and disconnect, errors with
 * Fatal and Remote flags, TLS events, timestamp requests and external signing. Allow, Accept and
 * Abort are bool arrays the implementer sets.
 */
namespace Collections {
	public interface IServerConnectionEvents {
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
		/// The implementer can return a Time string and accept or refuse the request for the given
		/// hash.
		/// </summary>
		void FireTimestampRequest(long ConnectionId, string HashAlgorithm, byte[] MessageImprint, string[] Time, bool[] Accept);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireNotification(string EventID, string EventParam);
	}
}
