/*
 * Declares callbacks for a secure-shell client: host keys known and unknown, authentication
 * progress, banners, password changes, private key requests, connect and disconnect, remote
 * commands, data transfer, and external signing. Every method returns void, so NewPassword,
 * Cancel, Abort, Accept and Signature are writable arrays.
 */
namespace velsaNo {
  public interface ISSHClientEvents {
    void FireError(int ErrorCode, string Description);
    void FireKnownKeyReceived(string Fingerprint, int KeyType, string PublicPartBlob);
    /// <summary>
    /// Accept is an int array here, not the bool array used for accept flags elsewhere, so the
    /// handler writes a number rather than true or false.
    /// </summary>
    void FireUnknownKeyReceived(string Fingerprint, int KeyType, string PubKeyBlob, int[] Accept);
    void FireAuthFailed(int MethodsLeft);
    void FireAuthSucceeded();
    void FireAuthAttempt(int AuthType);
    /// <summary>
    /// Contents and LangTag arrive as raw bytes with no string conversion.
    /// </summary>
    void FireBanner(byte[] Contents, byte[] LangTag);
    void FirePasswordChangeRequest(string AuthUsername, string[] NewPassword, bool[] Cancel);
    void FirePrivateKeyNeeded(bool[] Abort);
    void FireConnect();
    void FireDisconnect(int StatusCode);
    void FireCommandCompleted(string CommandLine, int ExitCode, string StdOut, string StdErr);
    void FireCommandStart(string CommandLine);
    /// <summary>
    /// Passes only the data type, a length and an offset, not the bytes themselves.
    /// </summary>
    void FireDataReceived(int DataType, int ContentsLength, int ContentsOffset);
    void FireDataSent(int DataType, int ContentsLength);
    void FireExternalSign(string PubKeyBlob, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventID, string EventParam);
  }
}
