/*
 * Lists the callbacks a timestamp server raises: HTTP-style authentication, accept and connect,
 * the TLS lifecycle, timestamp requests, external signing, errors and notifications. Allow,
 * Accept, PSK, CipherSuite, Time, Abort and SignedData are arrays the implementer can write into.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ITimestampServerEvents {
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
		/// The handler receives the hash algorithm and message imprint, can write Time, and can set
		/// Accept.
		/// </summary>
		void FireTimestampRequest(long ConnectionId, string HashAlgorithm, byte[] MessageImprint, string[] Time, bool[] Accept);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireNotification(string EventID, string EventParam);
	}
}
