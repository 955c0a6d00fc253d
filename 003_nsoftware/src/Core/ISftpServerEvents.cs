/*
 * Lists the callbacks an SFTP server raises: accepting and connecting clients, each authentication
 * step, session open and close, file-system requests, shell and command channels, port forwarding,
 * path translation, listening start and stop, external signing and errors. File-system work comes
 * in stages: a Before callback takes an Action array, the operation callback an OperationStatus
 * array, and an After callback, where one is declared, an OperationStatus array again. Every array
 * parameter is a reference type, so the implementer's writes are seen by the server after the call
 * returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ISftpServerEvents {
		/// <summary>
		/// Besides the code and text, the error carries a connection ID and Fatal and Remote flags,
		/// matching the socket and KMIP error callbacks.
		/// </summary>
		void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Description);
		/// <summary>
		/// FireAuthAttempt is the generic check, keyed by AuthType; FireAuthPassword and
		/// FireAuthPublicKey below have their own Accept arrays.
		/// </summary>
		void FireAuthAttempt(long ConnectionID, string Username, int AuthType, bool[] Accept);
		void FireAuthSucceeded(long ConnectionID, string Username, int AuthType);
		void FireAuthFailed(long ConnectionID, string Username, int AuthType);
		/// <summary>
		/// Besides Accept, the password handler can set ForceChangePassword.
		/// </summary>
		void FireAuthPassword(long ConnectionID, string Username, string Password, bool[] Accept, bool[] ForceChangePassword);
		void FireAuthPublicKey(long ConnectionID, string Username, bool[] Accept);
		/// <summary>
		/// Accept comes before any connection ID exists, so it alone among the setup callbacks
		/// takes none.
		/// </summary>
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
		void FireSessionEstablished(long ConnectionID);
		void FireSessionClosed(long ConnectionID);
		void FireDisconnect(long ConnectionID);
		void FireBeforeCreateDirectory(long ConnectionID, string Path, int[] Action);
		/// <summary>
		/// Upload, download and find have no After callback in this interface, unlike create,
		/// remove, rename, set attributes and request attributes.
		/// </summary>
		void FireBeforeUploadFile(long ConnectionID, string Path, int[] Action);
		void FireBeforeDownloadFile(long ConnectionID, string Path, int[] Action);
		void FireBeforeRemove(long ConnectionID, string Path, int[] Action);
		void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);
		void FireBeforeFind(long ConnectionID, string Path, int[] Action);
		void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);
		void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);
		void FireCreateDirectory(long ConnectionID, string Path, int[] OperationStatus);
		/// <summary>
		/// OpenFile writes a Handle string; WriteFile, ReadFile and CloseFile take a Handle rather
		/// than a path.
		/// </summary>
		void FireOpenFile(long ConnectionId, string Path, int Modes, int Access, int[] OperationStatus, string[] Handle);
		/// <summary>
		/// WriteFile receives only an offset, while ReadFile receives an offset and a size.
		/// </summary>
		void FireWriteFile(long ConnectionId, string Handle, long Offset, int[] OperationStatus);
		void FireReadFile(long ConnectionId, string Handle, long Offset, int Size, int[] OperationStatus);
		void FireCloseFile(long ConnectionId, string Handle, int[] OperationStatus);
		void FireRemove(long ConnectionID, string Path, int[] OperationStatus);
		void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
		/// <summary>
		/// FindFirst writes a handle, and FindNext and FindClose take a Handle string.
		/// </summary>
		void FireFindFirst(long ConnectionId, string Path, int[] OperationStatus, string[] Handle);
		void FireFindNext(long ConnectionId, string Handle, int[] OperationStatus);
		void FireFindClose(long ConnectionId, string Handle, int[] OperationStatus);
		/// <summary>
		/// SetAttributes and RequestAttributes receive both a path and a handle.
		/// </summary>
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
		/// TranslatePath can write both AbsolutePath and Action.
		/// </summary>
		void FireTranslatePath(long ConnectionID, string Path, string[] AbsolutePath, int[] Action);
		void FireBeforeOpenShell(long ConnectionID, int[] Action);
		/// <summary>
		/// Command is an array here, so the handler can replace it; FireOpenCommand later receives
		/// a command by value.
		/// </summary>
		void FireBeforeOpenCommand(long ConnectionID, string[] Command, int[] Action);
		/// <summary>
		/// For client forwarding, DestHost and DestPort are writable, while the source host and
		/// port are inputs only.
		/// </summary>
		void FireBeforeOpenClientForwarding(long ConnectionID, string[] DestHost, int[] DestPort, string SrcHost, int SrcPort, int[] Action);
		void FireBeforeOpenServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort, int[] Action);
		/// <summary>
		/// These open and close notifications have no writable parameters.
		/// </summary>
		void FireOpenShell(long ConnectionID);
		void FireOpenCommand(long ConnectionID, string Command);
		void FireCloseShell(long ConnectionID);
		void FireCloseCommand(long ConnectionID, string Command);
		void FireOpenClientForwarding(long ConnectionID, string DestHost, int DestPort, string SrcHost, int SrcPort);
		void FireOpenServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
		void FireCloseClientForwarding(long ConnectionID, string DestHost, int DestPort, string SrcHost, int SrcPort);
		void FireCloseServerForwarding(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
		/// <summary>
		/// LocalPort is a writable array, while LocalHost is passed by value.
		/// </summary>
		void FireServerForwardingRequest(long ConnectionID, string LocalHost, int[] LocalPort, int[] Action);
		void FireServerForwardingCancel(long ConnectionID, string LocalHost, int LocalPort);
		void FireServerForwardingOpenFailed(long ConnectionID, string LocalHost, int LocalPort, string SrcHost, int SrcPort);
		/// <summary>
		/// The listening callbacks take a host and port, with no connection ID.
		/// </summary>
		void FireListeningStarted(string Host, int Port);
		void FireListeningStopped(string Host, int Port);
	}
}
