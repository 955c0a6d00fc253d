/*
 * SSH client event contract that adds file-transfer callbacks to the host key, authentication and
 * banner members it shares with ISshSessionEvents. Replies go through arrays: Action for an
 * unknown key, NewPassword and Cancel for a password change, Skip for a private key, and Skip and
 * Cancel for file operations.
 */
using System;

namespace CadesSigning
{
public interface ISshClientEvents
{
    void FireError(int ErrorCode, string Description);

    void FireProgress(long Total, long Current, bool[] Cancel);

    void FireFileOperation(int Operation, string RemotePath, string LocalPath, bool[] Skip, bool[] Cancel);

    void FireFileOperationResult(int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, bool[] Cancel);

    void FireListEntry(string Filename);

    void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);

    void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);

    void FireAuthFailed(int AuthenticationType);

    void FireAuthSucceeded();

    void FireAuthAttempt(int AuthType);

    void FireBanner(byte[] Text, byte[] Language);

    void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);

    void FirePrivateKeyNeeded(bool[] Skip);

    void FireDisconnect(int CloseReason);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);
}
}
