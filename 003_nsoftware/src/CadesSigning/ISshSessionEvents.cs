/*
 * SSH session event contract that shares its host key, authentication, banner and private key
 * members with ISshClientEvents and adds connect, command and data-flow callbacks. CommandStart,
 * CommandCompleted, DataReceived and DataSent take no array parameter, so they only inform.
 * CommandCompleted reports ExitStatus, ExitMessage and ExitSignal separately.
 */
using System;

namespace CadesSigning
{
public interface ISshSessionEvents
{
    void FireError(int ErrorCode, string Description);

    void FireKnownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256);

    void FireUnknownKeyReceived(string Algorithm, int Bits, string FingerprintSHA256, int[] Action);

    void FireAuthFailed(int AuthenticationType);

    void FireAuthSucceeded();

    void FireAuthAttempt(int AuthType);

    void FireBanner(byte[] Text, byte[] Language);

    void FirePasswordChangeRequest(string Prompt, string[] NewPassword, bool[] Cancel);

    void FirePrivateKeyNeeded(bool[] Skip);

    void FireConnect();

    void FireDisconnect(int CloseReason);

    void FireCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal);

    void FireCommandStart(string Command);

    void FireDataReceived(int Channel, int BytesReceived, int TotalBytesPending);

    void FireDataSent(int BytesSent, int BytesPending);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);
}
}
