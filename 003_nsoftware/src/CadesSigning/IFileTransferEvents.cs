/*
 * Declares callbacks for a file transfer client: progress, control lines sent and received, list
 * entries, text data lines, per-file operation hooks and their results, external signing, and the
 * TLS steps.
 */
using System;
using System.ComponentModel;

namespace CadesSigning
{
    public interface IFileTransferEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireProgress(long Total, long Current, bool[] Cancel);

        void FireControlSend(string TextLine);

        void FireControlReceive(string TextLine);

        void FireListEntry(string Filename);

        void FireTextDataLine(string TextLine);

        /// <summary>
        /// Skip and Cancel are arrays the implementer can set for this operation on RemotePath and
        /// LocalPath.
        /// </summary>
        void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);

        /// <summary>
        /// The result member repeats Operation and both paths, adding an error code and comment,
        /// and keeps a writable Cancel.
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
    }

};
