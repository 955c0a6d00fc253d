/*
 * Declares callbacks for a web-file client: errors, transfer progress, directory entries, failed
 * operations, external signing and TLS stages. Cancel, Accept, Abort and Signature are writable
 * arrays.
 */
namespace velsaNo {
  public interface IWebDAVClientEvents {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Both counts are long, so transfers past the int range are reported without overflow.
    /// </summary>
    void FireProgress(long BytesTransferred, long TotalBytes, bool[] Cancel);
    void FireListEntry(string ListEntry);
    /// <summary>
    /// Reports the file, the operation, the server's message and the command in progress, with no
    /// writable slot.
    /// </summary>
    void FireOperationError(string FileName, string Operation, string ServerMessage, string CurrentCommand);
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
    void FireTLSCertNeeded(string ServerAddress, string ServerName);
    void FireTLSPSK(string Hint, string PSKIdentity);
    void FireTLSHandshake(string ServerAddress, bool[] Abort);
    void FireTLSEstablished(string Version, string Ciphersuite, string ConnectionId, byte[] SessionId, bool[] Abort);
    void FireTLSShutdown(string ServerAddress);
    void FireNotification(string EventID, string EventParam);
  }
}
