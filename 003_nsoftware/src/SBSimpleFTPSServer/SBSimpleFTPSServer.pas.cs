/*
 * Declares the event signatures of a simple FTPS server: connection lifecycle, authentication, and
 * hooks for file info, removal, rename, directory changes, listings, retrieval and storage. Most
 * file commands come in Before, main and Result forms. Every Before event returns an int Action by
 * ref, and the main and Result events of those commands return an int ErrorCode by ref, so
 * handlers pass their decisions back to the raiser. Several main events also take the path or
 * directory by ref, letting a handler substitute it. Nothing here holds state or defines a
 * required call order.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;

using SBX509;
using SBSocket;




using SBFTPSServer;
using System.Net.Sockets;


namespace SBSimpleFTPSServer
{
	// type
	public delegate void TSBSimpleFTPSServerNewConnectionEvent(object Sender, TElSimpleFTPSServerSessionThread Session);

	public delegate void TSBSimpleFTPSServerCloseConnectionEvent(object Sender, TElSimpleFTPSServerSessionThread Session);

	/// <summary>
	/// Server is by ref, so a handler can supply the server object the caller then reads back.
	/// </summary>
	public delegate void TSBSimpleFTPSServerGetServerObjectEvent(object Sender, ref TElFTPSServer Server);

	/// <summary>
	/// Allow and BaseDir both come back by ref, so one handler both accepts the credentials and
	/// sets the directory.
	/// </summary>
	public delegate void TSBSimpleFTPSServerAuthAttemptEvent(object Sender, string Username, string Password, ref bool Allow,  ref string BaseDir);

	/// <summary>
	/// Reject is by ref and the handler sees only the remote address and port.
	/// </summary>
	public delegate void TSBSimpleFTPSServerBeforeNewConnectionEvent(object Sender, string RemoteIP, int RemotePort, ref bool Reject);

	/// <summary>
	/// Unlike the address-based event, this one hands the handler the socket object itself.
	/// </summary>
	public delegate void TSBSimpleFTPSListenerNewConnectionEvent(object Sender, TElSocket Socket, ref bool Reject);

	public delegate void TSBFTPSServerBeforeRequestFileInfoEvent(object Sender, String Path, ref int Action);

	public delegate void TSBFTPSServerBeforeRemoveFileEvent(object Sender, String Path, ref int Action);

	public delegate void TSBFTPSServerBeforeFileRenameEvent(object Sender, String OldName, String NewName, ref int Action);

	public delegate void TSBFTPSServerBeforeRemoveDirectoryEvent(object Sender, String Directory, ref int Action);

	public delegate void TSBFTPSServerBeforeMakeDirectoryEvent(object Sender, String Directory, ref int Action);

	public delegate void TSBFTPSServerBeforeChangeDirectoryEvent(object Sender, String Directory, ref int Action);

	public delegate void TSBFTPSServerBeforeFileListEvent(object Sender, String Directory, ref int Action);

	public delegate void TSBFTPSServerBeforeFileRetrieveEvent(object Sender, String Path, long RestartAt, ref int Action);

	/// <summary>
	/// Append is a separate flag from RestartAt, so a store can carry a restart offset, an append
	/// request or both.
	/// </summary>
	public delegate void TSBFTPSServerBeforeFileStoreEvent(object Sender, String Path, long RestartAt, bool Append, ref int Action);

	public delegate void TSBFTPSServerRequestFileInfoEvent(object Sender, String Path, TElFTPSServerFileInfo FileInfo, ref int ErrorCode);

	public delegate void TSBFTPSServerRequestFileInfoResultEvent(object Sender, String Path, TElFTPSServerFileInfo FileInfo, ref int ErrorCode);

	/// <summary>
	/// Directory is by ref here but a plain String in the Result form, so only this event can
	/// replace the target.
	/// </summary>
	public delegate void TSBFTPSServerChangeDirectoryEvent(object Sender, ref string Directory, ref int ErrorCode);

	public delegate void TSBFTPSServerChangeDirectoryResultEvent(object Sender, String Directory, ref int ErrorCode);

	/// <summary>
	/// Carries only an ErrorCode by ref, with no directory.
	/// </summary>
	public delegate void TSBFTPSServerFileListCloseEvent(object Sender, ref int ErrorCode);

	public delegate void TSBFTPSServerExceptionEvent(object Sender,  Exception Ex);

	public delegate void TSBFTPSServerFileListEvent(object Sender, ref string Directory, ref int ErrorCode);

	public delegate void TSBFTPSServerFileListItemEvent(object Sender, TElFTPSServerFileInfo FileInfo, ref int ErrorCode);

	public delegate void TSBFTPSServerFileRenameEvent(object Sender, String OldName, String NewName, ref int ErrorCode);

	public delegate void TSBFTPSServerFileRenameResultEvent(object Sender, String OldName, String NewName, ref int ErrorCode);

	public delegate void TSBFTPSServerFileRetrieveEvent(object Sender, String Path, long RestartAt, ref int ErrorCode);

	public delegate void TSBFTPSServerFileRetrieveResultEvent(object Sender, String Path, ref int ErrorCode);

	public delegate void TSBFTPSServerFileStoreEvent(object Sender, String Path, long RestartAt, bool Append, ref int ErrorCode);

	public delegate void TSBFTPSServerFileStoreResultEvent(object Sender, String Path, ref int ErrorCode);

	public delegate void TSBFTPSServerMakeDirectoryEvent(object Sender, ref string Directory, ref int ErrorCode);

	public delegate void TSBFTPSServerMakeDirectoryResultEvent(object Sender, String Directory, ref int ErrorCode);

	/// <summary>
	/// ReportedHost and ReportedPort are by ref, so a handler can report an address that differs
	/// from ActualHost and ActualPort.
	/// </summary>
	public delegate void TSBFTPSServerOpenPassiveLinkEvent(object Sender, String ActualHost, int ActualPort, ref string ReportedHost, ref int ReportedPort);

	/// <summary>
	/// Written is out, so every handler must assign it before returning; Buffer is by ref and may
	/// be replaced.
	/// </summary>
	public delegate void TSBFTPSServerReadFileEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written, ref int ErrorCode);

	public delegate void TSBFTPSServerRemoveDirectoryEvent(object Sender, ref string Directory, ref int ErrorCode);

	public delegate void TSBFTPSServerRemoveDirectoryResultEvent(object Sender, String Directory, ref int ErrorCode);

	public delegate void TSBFTPSServerRemoveFileEvent(object Sender, String Path, ref int ErrorCode);

	public delegate void TSBFTPSServerRemoveFileResultEvent(object Sender, String Path, ref int ErrorCode);

	public delegate void TSBFTPSServerTransferCompletedEvent(object Sender, ref int ErrorCode);

	/// <summary>
	/// Unlike the other Result events, this one carries no ErrorCode.
	/// </summary>
	public delegate void TSBFTPSServerTransferCompletedResultEvent(object Sender);

	/// <summary>
	/// Buffer has no offset or count parameter, unlike the read event's MaxSize and Written.
	/// </summary>
	public delegate void TSBFTPSServerWriteFileEvent(object Sender, byte[] Buffer, ref int ErrorCode);
	//end
}
