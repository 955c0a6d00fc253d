/*
 * Lists the callbacks a TLS client raises from handshake to shutdown, plus external signing,
 * browser launch and waiting. Accept, Abort, Handled and Stop are arrays the implementer can write
 * into.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ITlsClientEvents2 {
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
		void FireTLSCertNeeded(string Host, string CANames);
		void FireTLSPSK(string Host, string Hint);
		void FireTLSHandshake(string Host, bool[] Abort);
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
		void FireTLSShutdown(string Host);
		void FireLaunchBrowser(string URL, bool[] Handled);
		/// <summary>
		/// Wait reports TimeLeft as an int, and the handler can set Stop.
		/// </summary>
		void FireWait(int TimeLeft, bool[] Stop);
	}
}
