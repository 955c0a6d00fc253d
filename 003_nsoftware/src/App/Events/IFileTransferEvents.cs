/*
 * Callbacks for a file transfer client with a text control channel. They cover control lines sent
 * and received, listing entries, text data lines, per-file operations and their results, progress,
 * external signing and each TLS stage of the connection.
 */
namespace App.Events
{
    public interface IFileTransferEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireProgress(long Total, long Current, bool[] Cancel);
        void FireControlSend(string TextLine);
        void FireControlReceive(string TextLine);
        void FireListEntry(string Filename);
        void FireTextDataLine(string TextLine);
        void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);
        /// <summary>
        /// FileOperationResult repeats the operation and both paths together with ErrorCode and
        /// Comment, and it still offers a Cancel array.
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
}
