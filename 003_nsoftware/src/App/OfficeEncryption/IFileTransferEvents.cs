/*
 * Callbacks for a client that moves files, covering control lines in both directions, listing
 * entries, text data lines, progress and per-file operation and result reports. They also cover
 * the TLS handshake lifecycle. Every method returns void, so any answer travels back through array
 * parameters that the caller shares with the implementer.
 */
using System;
namespace App.OfficeEncryption {

public interface IFileTransferEvents {
	void FireError(int ErrorCode, string Description);
	void FireProgress(long Total, long Current, bool[] Cancel);
	void FireControlSend(string TextLine);
	void FireControlReceive(string TextLine);
	void FireListEntry(string Filename);
	void FireTextDataLine(string TextLine);
	/// <summary>
	/// FireFileOperation offers both Skip and Cancel, while FireFileOperationResult offers only
	/// Cancel alongside the error code and comment.
	/// </summary>
	void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
	void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
	void FireTLSCertNeeded(string Host, string CANames);
	void FireTLSPSK(string Host, string Hint);
	void FireTLSHandshake(string Host, bool[] Abort);
	void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
	void FireTLSShutdown(string Host);
	void FireNotification(string EventID, string EventParam);
	/// <summary>
	/// FileName is an array, so the implementer can return a replacement name, with Force as a
	/// second flag.
	/// </summary>
	void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
}

} // end of namespace App.OfficeEncryption
