/*
 * The same TLS callback set as the transfer contracts, except that errors carry Fatal and Remote
 * flags and there is no browser or wait hook.
 */
using System;
namespace App.OfficeEncryption {

public interface ITlsSessionEvents {
	/// <summary>
	/// Fatal and Remote are plain inputs the implementer cannot alter.
	/// </summary>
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

} // end of namespace App.OfficeEncryption
