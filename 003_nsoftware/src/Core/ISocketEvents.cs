/*
 * Lists the callbacks a socket server raises: accept, connect and disconnect, received data in two
 * forms, the TLS handshake through shutdown, external signing, errors and notifications. Accept,
 * Abort, PSK, CipherSuite and SignedData are arrays the implementer can write into. Apart from
 * FireAccept and FireNotification, each callback starts with a connection ID.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ISocketEvents {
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
}
