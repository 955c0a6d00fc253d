/*
 * Declares the callbacks for operations on remote resources: progress, listing entries, per-URL
 * operation errors with status text, external signing and TLS events. Cancel, Accept and Abort are
 * bool arrays the implementer sets, and SignedData is a string array for the signing result.
 */
using System;

namespace Collections {

public interface IOperationEvents {
	void FireError(int ErrorCode, string Description);
	void FireProgress(long Total, long Current, bool[] Cancel);
	void FireListEntry(string Filename);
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

}
