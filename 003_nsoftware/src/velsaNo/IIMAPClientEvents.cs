/*
 * Declares callbacks for a mail-access client: each authentication attempt with its outcome, every
 * command with its reply and any attached data, mailboxes found and their status counts, transfer
 * progress, and the TLS connection stages. RetryWithSameMethod, Cancel, Accept and Abort are
 * arrays, so a handler can write its answer into them even though every method returns void.
 */
namespace velsaNo {
  public interface IIMAPClientEvents {
    /// <summary>
    /// NextMethod names the method that follows, and RetryWithSameMethod lets the handler ask for
    /// another try with the current one.
    /// </summary>
    void FireAuthFailed(string Name, int LoginResult, string ServerResponse, string NextMethod, bool[] RetryWithSameMethod);
    void FireAuthStart(string AuthType);
    void FireAuthSucceeded(string NextMethod);
    void FireCommand(string Command);
    void FireCommandData(string Command, string Data);
    void FireCommandReply(string Command, string Reply);
    void FireCommandReplyData(string Command, string Data);
    void FireError(int ErrorCode, string Description);
    void FireMailboxFound(string MailboxName, string MailboxPath, int MailboxIndex);
    void FireMailboxInfo(string MailboxName, int Exists, int Recent, int Unseen, int UidValidity, int UidNext);
    /// <summary>
    /// Current and Maximum are long, so byte counts beyond the int range still fit.
    /// </summary>
    void FireProgress(long Current, long Maximum, bool[] Cancel);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
    void FireTLSCertNeeded(string ServerAddress, string ServerName);
    void FireTLSPSK(string Hint, string PSKIdentity);
    void FireTLSHandshake(string ServerAddress, bool[] Abort);
    void FireTLSEstablished(string Version, string Ciphersuite, string ConnectionId, byte[] SessionId, bool[] Abort);
    void FireTLSShutdown(string ServerAddress);
    void FireNotification(string EventID, string EventParam);
  }
}
