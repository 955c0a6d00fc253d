/*
 * Declares per-connection callbacks keyed by ConnectionId, except FireAccept and FireNotification,
 * which take none. FireData hands a byte buffer to the implementer. Accept, Abort, PSK,
 * CipherSuite and SignedData are arrays the implementer writes into to answer.
 */
using System;


namespace Collections {
	public interface IDataConnectionEvents {
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireError(long ConnectionId, int Code, bool Fatal, bool Remote, string Description);
		void FireConnect(long ConnectionId, string RemoteAddress, int Port);
		void FireDisconnect(long ConnectionId);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireTLSEstablished(long ConnectionId);
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
		void FireTLSShutdown(long ConnectionId);
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);
		void FireData(long ConnectionId, byte[] Buffer);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
	}
}
