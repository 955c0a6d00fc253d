/*
 * Declares the callbacks of a file transfer session: control lines sent and received, listing
 * entries, text data lines, per-file operations with their results, progress and TLS events. Skip,
 * Cancel, Accept, Abort and Force are bool arrays the implementer sets to answer.
 */
using System;


namespace Collections {
	public interface IFileTransferEvents {
		void FireError(int ErrorCode, string Description);
		void FireProgress(long Total, long Current, bool[] Cancel);
		void FireControlSend(string TextLine);
		void FireControlReceive(string TextLine);
		void FireListEntry(string Filename);
		void FireTextDataLine(string TextLine);
		void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
		/// <summary>
		/// The result callback also receives Cancel as an array, so the implementer can stop after
		/// seeing an ErrorCode.
		/// </summary>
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
		/// FileName is an array, so the implementer can replace the name, with Force as a writable
		/// flag beside it.
		/// </summary>
		void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
	}
}
