/*
 * Server-side file event contract in which most members are keyed by a long connection id.
 * Operations come in groups. A Before member takes an int[] Action, and the matching plain and
 * After members take an int[] OperationStatus, so an implementer reports decisions and outcomes by
 * writing into those arrays. Handle-based members split into ones that can issue a handle and ones
 * that only receive it.
 */
using System;

namespace CadesSigning
{
public interface IFileServerEvents
{
    void FireError(int ErrorCode, string Description);

    void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);

    void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);

    void FireAuthFailed(long ConnectionID, string Username, int AuthType);

    void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);

    void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);

    /// <summary>
    /// FireAccept has an address and port but no connection id, while FireConnect adds the id, so
    /// state keyed by the id can first be created in FireConnect.
    /// </summary>
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

    void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);

    void FireSessionEstablished(long ConnectionID);

    void FireSessionClosed(long ConnectionID);

    void FireDisconnect(long ConnectionID);

    void FireBeforeCreateDirectory(long ConnectionID, string Path, int[] Action);

    void FireBeforeUploadFile(long ConnectionID, string Path, int[] Action);

    void FireBeforeDownloadFile(long ConnectionID, string Path, int[] Action);

    void FireBeforeRemove(long ConnectionID, string Path, int[] Action);

    void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);

    void FireBeforeFind(long ConnectionID, string Path, int[] Action);

    void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);

    void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);

    void FireCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);

    /// <summary>
    /// OpenFile and FindFirst are the only members where Handle is a string array the implementer
    /// can fill. WriteFile, ReadFile, CloseFile, FindNext, FindClose, SetAttributes and
    /// RequestAttributes receive Handle as a plain string.
    /// </summary>
    void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);

    /// <summary>
    /// Parameter spelling switches between ConnectionID and ConnectionId, and C# named arguments
    /// must follow each member's own spelling.
    /// </summary>
    void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);

    void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);

    void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);

    void FireRemove(long ConnectionID, string Path, int[] OperationStatus);

    void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

    void FireFindFirst(long ConnectionId, string Path, int[] OperationStatus, string[] Handle);

    void FireFindNext(long ConnectionId, string Handle, int[] OperationStatus);

    void FireFindClose(long ConnectionId, string Handle, int[] OperationStatus);

    void FireSetAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);

    void FireRequestAttributes(long ConnectionId, string Path, string Handle, int[] OperationStatus);

    void FireAfterCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterRemove(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

    void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);

    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);

    /// <summary>
    /// TranslatePath takes an int[] Action like the Before members, plus a string[] AbsolutePath
    /// the implementer can fill.
    /// </summary>
    void FireTranslatePath(long ConnectionID, string Path, string[] AbsolutePath, int[] Action);
}
}
