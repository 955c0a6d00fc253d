/*
 * TLS client callbacks plus two hooks outside the handshake: LaunchBrowser, answered through
 * Handled, and Wait, which reports TimeLeft and can be stopped through Stop.
 */
using System;
namespace App.OfficeEncryption {

public interface ITlsClientEvents {
	void FireError(int ErrorCode, string Description);
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
	/// <summary>
	/// TLSCertNeeded and TLSPSK only report; their signatures hold no reply channel.
	/// </summary>
	void FireTLSCertNeeded(string Host, string CANames);
	void FireTLSPSK(string Host, string Hint);
	void FireTLSHandshake(string Host, bool[] Abort);
	void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
	void FireTLSShutdown(string Host);
	void FireLaunchBrowser(string URL, bool[] Handled);
	void FireWait(int TimeLeft, bool[] Stop);
}

} // end of namespace App.OfficeEncryption
