/*
 * Declares the same TLS and external-sign callbacks as ITlsClientEvents2, without browser launch
 * and wait. It adds notifications and an error callback that also takes Fatal and Remote flags.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ITlsEvents2 {
		void FireError(int ErrorCode, bool Fatal, bool Remote, string Description);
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
