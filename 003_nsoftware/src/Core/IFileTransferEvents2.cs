/*
 * Callback contract for a file transfer client, covering progress, control lines, listings, file
 * operations, external signing and TLS stages. Arrays such as Cancel, Skip, Accept, Abort,
 * SignedData and FileName are reference types, so values an implementer stores in their elements
 * reach the caller that passed them. FireProgress takes Total before Current.
 */
using System;

namespace Core
{
	public interface IFileTransferEvents2
	{
		void FireError(int ErrorCode, string Description);
		void FireProgress(long Total, long Current, bool[] Cancel);
		void FireControlSend(string TextLine);
		void FireControlReceive(string TextLine);
		void FireListEntry(string Filename);
		void FireTextDataLine(string TextLine);
		/// <summary>
		/// FireFileOperation offers Skip and Cancel, while FireFileOperationResult adds ErrorCode
		/// and Comment.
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
		void FireFileNameChangeNeeded(string[] FileName, bool[] Force);
	}
}
