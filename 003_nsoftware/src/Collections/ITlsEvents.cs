/*
 * Declares a TLS-only callback contract: certificate validation and request, pre-shared key hint,
 * handshake, establishment and shutdown, plus external signing. Accept and Abort are bool arrays
 * and SignedData is a string array, all written by the implementer.
 */
using System;


namespace Collections {
	public interface ITlsEvents {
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
}
