/*
 * Callbacks for a server that serves files and also offers shells, commands and port forwarding.
 * Each method carries a ConnectionID except FireAccept, FireNotification and the listening start
 * and stop reports. File requests come in families: a Before hook answered with an Action code, an
 * operation hook answered through an OperationStatus array, and for some requests an After hook
 * with its own OperationStatus array.
 */
using System;
namespace App.OfficeEncryption {

public interface IServerEvents {
	void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Description);
	/// <summary>
	/// AuthAttempt, AuthPassword and AuthPublicKey take an Accept answer, and AuthPassword can also
	/// demand a password change; AuthSucceeded and AuthFailed only report.
	/// </summary>
	void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);
	void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);
	void FireAuthFailed(long ConnectionID, string Username, int AuthType);
	void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);
	void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);
	void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
	void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
	void FireSessionEstablished(long ConnectionID);
	void FireSessionClosed(long ConnectionID);
	void FireDisconnect(long ConnectionID);
	/// <summary>
	/// Upload, download and find have Before hooks here but no After counterparts.
	/// </summary>
	void FireBeforeCreateDirectory(long ConnectionID, string Path, int[] Action);
	void FireBeforeUploadFile(long ConnectionID, string Path, int[] Action);
	void FireBeforeDownloadFile(long ConnectionID, string Path, int[] Action);
	void FireBeforeRemove(long ConnectionID, string Path, int[] Action);
	void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);
	void FireBeforeFind(long ConnectionID, string Path, int[] Action);
	void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
	void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);
	/// <summary>
	/// Each operation hook reports its outcome through OperationStatus.
	/// </summary>
	void FireCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);
	/// <summary>
	/// OpenFile returns a Handle through an array; WriteFile, ReadFile and CloseFile take that
	/// Handle, with an Offset for reads and writes.
	/// </summary>
	void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);
	void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);
	void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);
	void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);
	void FireRemove(long ConnectionID, string Path, int[] OperationStatus);
	void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
	/// <summary>
	/// Listing follows the same handle pattern: FindFirst yields a Handle that FindNext and
	/// FindClose take.
	/// </summary>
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
	/// TranslatePath lets the implementer map a client path to an AbsolutePath and pick an Action.
	/// </summary>
	void FireTranslatePath(long ConnectionID, string Path, string[] AbsolutePath, int[] Action);
	void FireBeforeOpenShell(long ConnectionID, int[] Action);
	/// <summary>
	/// Command and the client forwarding destination are arrays, so the implementer may rewrite
	/// them in these Before hooks.
	/// </summary>
	void FireBeforeOpenCommand(long ConnectionID, string[] Command, int[] Action);
	void FireBeforeOpenClientForwarding(long ConnectionID, string[] DestHost, int[] DestPort, string SrcHost, int SrcPort, int[] Action);
	void FireBeforeOpenServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort, int[] Action);
	void FireOpenShell(long ConnectionID);
	void FireOpenCommand(long ConnectionID, string Command);
	void FireCloseShell(long ConnectionID);
	void FireCloseCommand(long ConnectionID, string Command);
	void FireOpenClientForwarding(long ConnectionID, string DestHost, int DestPort, string SrcHost, int SrcPort);
	void FireOpenServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
	void FireCloseClientForwarding(long ConnectionID, string DestHost, int DestPort, string SrcHost, int SrcPort);
	void FireCloseServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
	/// <summary>
	/// A server forwarding request may have its LocalPort rewritten; cancellation and open failure
	/// are only reported.
	/// </summary>
	void FireServerForwardingRequest(long ConnectionID, string LocalHost, int[] LocalPort, int[] Action);
	void FireServerForwardingCancel(long ConnectionID, string LocalHost, int LocalPort);
	void FireServerForwardingOpenFailed(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
	void FireListeningStarted(string Host, int Port);
	void FireListeningStopped(string Host, int Port);
}

} // end of namespace App.OfficeEncryption
