/*
 * Callback contract for an FTP server. Most members carry a ConnectionID so one implementer can
 * tell sessions apart; FireAccept takes only the remote address and port, and FireNotification
 * takes no connection. Many operations appear as a Before, a plain and an After member, and their
 * int[] Action or OperationStatus arrays let the implementer store a result the caller reads back.
 * Downloads and uploads also have Begin, Progress and End members.
 */
using System;

namespace Core
{
	public interface IFtpServerEvents
	{
		/// <summary>
		/// The Fatal and Remote flags accompany the error code and description for a connection.
		/// </summary>
		void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Description);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
		/// <summary>
		/// Allow and BasePath are arrays, so the implementer can answer with a verdict and a base
		/// path.
		/// </summary>
		void FireAuthAttempt(long ConnectionID, string Username, string Password, bool[] Allow, string[] BasePath);
		void FireCommandReceived(long ConnectionID, string Command, string Parameters, bool[] Ignore);
		void FireCommandProcessed(long ConnectionID, string CurrentDirectory, string Command, int ReplyCode);
		/// <summary>
		/// Code and Reply are arrays, so the implementer can replace the code and text that the
		/// caller holds.
		/// </summary>
		void FireBeforeSendReply(long ConnectionID, int[] Code, string[] Reply, string Command);
		void FireDisconnect(long ConnectionID);
		/// <summary>
		/// The Before members from here to FireBeforeRequestAttributes take an int[] Action that
		/// the implementer may fill in.
		/// </summary>
		void FireBeforeCreateDirectory(long ConnectionID, string Directory, int[] Action);
		void FireBeforeChangeDirectory(long ConnectionID, string Directory, int[] Action);
		void FireBeforeUploadFile(long ConnectionID, string Path, long RestartAt, bool Append, int[] Action);
		void FireBeforeDownloadFile(long ConnectionID, string Path, long RestartAt, int[] Action);
		void FireBeforeRemoveDirectory(long ConnectionID, string Directory, int[] Action);
		void FireBeforeRemoveFile(long ConnectionID, string Path, int[] Action);
		void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);
		void FireBeforeFind(long ConnectionID, string Directory, int[] Action);
		void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);
		/// <summary>
		/// The plain members take int[] OperationStatus, and some also pass the directory as
		/// string[], so it can be replaced.
		/// </summary>
		void FireCreateDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);
		void FireChangeDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);
		/// <summary>
		/// FireUploadFile and FireDownloadFile carry RestartAt, and the upload also carries an
		/// Append flag, matching their Before members.
		/// </summary>
		void FireUploadFile(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);
		void FireDownloadFile(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);
		void FireWriteFile(long ConnectionId, int[] OperationStatus);
		void FireReadFile(long ConnectionId, int Size, int[] OperationStatus);
		void FireTransferCompleted(long ConnectionId, int[] OperationStatus);
		void FireRemoveDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);
		void FireRemoveFile(long ConnectionID, string Path, int[] OperationStatus);
		void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
		/// <summary>
		/// FindInit takes the directory as string[]; FindNext and FindClose take only the
		/// connection and status.
		/// </summary>
		void FireFindInit(long ConnectionId, string[] Directory, int[] OperationStatus);
		void FireFindNext(long ConnectionId, int[] OperationStatus);
		void FireFindClose(long ConnectionId, int[] OperationStatus);
		void FireRequestAttributes(long ConnectionId, string Path, int[] OperationStatus);
		/// <summary>
		/// After members take int[] OperationStatus instead of Action and pass paths as plain
		/// strings.
		/// </summary>
		void FireAfterCreateDirectory(long ConnectionID, string Directory, int[] OperationStatus);
		void FireAfterChangeDirectory(long ConnectionID, string Directory, int[] OperationStatus);
		void FireAfterRemoveDirectory(long ConnectionID, string Directory, int[] OperationStatus);
		void FireAfterRemoveFile(long ConnectionID, string Path, int[] OperationStatus);
		void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);
		void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);
		/// <summary>
		/// The signature comes back through a SignedData element.
		/// </summary>
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireTLSEstablished(long ConnectionId);
		/// <summary>
		/// PSK and CipherSuite are arrays, so the implementer can supply both for the given
		/// Identity.
		/// </summary>
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
		void FireTLSShutdown(long ConnectionId);
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);
		void FireDownloadBegin(long ConnectionID, string Path);
		void FireDownloadProgress(long ConnectionID, string Path, long Progress, long Total);
		void FireDownloadEnd(long ConnectionID, string Path);
		void FireUploadBegin(long ConnectionID, string Path);
		void FireUploadProgress(long ConnectionID, string Path, long Progress, long Total);
		void FireUploadEnd(long ConnectionID, string Path);
		void FireNotification(string EventID, string EventParam);
	}
}
