/*
 * HTTP counterpart to the file transfer callbacks. It shares their progress, listing, external
 * signing and TLS signatures but reports a failed request through FireOperationError.
 */
using System;
namespace App.OfficeEncryption {

public interface IHttpOperationEvents {
	void FireError(int ErrorCode, string Description);
	void FireProgress(long Total, long Current, bool[] Cancel);
	void FireListEntry(string Filename);
	/// <summary>
	/// URL, Status, Error and Description all arrive as strings, and nothing is handed back to the
	/// caller.
	/// </summary>
	void FireOperationError(string URL, string Status, string Error, string Description);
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
