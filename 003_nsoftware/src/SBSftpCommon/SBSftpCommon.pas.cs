/*
 * Declares the callback signatures and enumerations shared by SFTP client and server code. The
 * delegates carry handles, directory listings, file info, paths, errors, replies and transfer
 * details. The enums cover text hints, transfer direction, file operations, file kinds, realpath
 * checks, protocol operations and block states. Many delegates take ref parameters, so a handler
 * can pass values back to whatever raised the event. Nothing here holds state or needs a call
 * order; the types only fix the contracts between components.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;
using SBX509;
using SBSSHCommon;

namespace SBSftpCommon
{
//type
	public delegate void TSBSftpFileOpenEvent(object Sender, byte[] Handle);

	public delegate void TSBSftpDirectoryListingEvent(object Sender, TElSftpFileInfo[] Listing);

	public delegate void TSBSftpNameEvent(object Sender, TElSftpFileInfo FileInfo);

	public delegate void TSBSftpAbsolutePathEvent(object Sender, string Path);

	public delegate void TSBSftpErrorEvent(object Sender, int ErrorCode, string Comment);

	/// <summary>
	/// Id is passed by ref, so the handler assigns the request identifier and the raiser reads it
	/// back after the call.
	/// </summary>
	public delegate void TSBSftpReadRequestEvent(object Sender, byte[] Handle, long Offset, int Size, ref uint Id);

	/// <summary>
	/// StartIndex and Size pick a slice of Buffer rather than the whole array, and Id comes back by
	/// ref as in the read request.
	/// </summary>
	public delegate void TSBSftpWriteRequestEvent(object Sender, byte[] Handle, byte[] Buffer, int StartIndex, long Offset, int Size, ref uint Id, bool Last);

	public delegate void TSBSftpDataEvent(object Sender, byte[] Buffer);

	public delegate void TSBSftpRemovalRequestEvent(object Sender, string Name, ref uint Id);

	public delegate void TSBSftpSuccessEvent(object Sender, string Comment);

	public delegate void TSBSftpStatvfsEvent(object Sender, TElSftpStatVFSReply Statvfs);

	/// <summary>
	/// Cont is by ref, so a handler can tell the raiser whether to go on after this reply.
	/// </summary>
	public delegate void TSBSftpFileHashEvent(object Sender, TElSftpCheckFileReply Reply, ref bool Cont);

	/// <summary>
	/// AbortConnection is by ref, letting the handler decide the fate of the whole connection when
	/// one tunnel fails.
	/// </summary>
	public delegate void TSBSftpTunnelOpenFailedEvent(object Sender, TElCustomSSHTunnel Tunnel, ref bool AbortConnection);

	public delegate void TSBSftpAvailableSpaceEvent(object Sender, TElSftpSpaceAvailableReply AvailSpace);

	public delegate void TSBSftpSecondaryChannelEvent(object Sender, TElCustomSSHTunnel Tunnel);

	public delegate void TSBSftpSecondaryChannelErrorEvent(object Sender, TElCustomSSHTunnel Tunnel, int ErrorCode);

	/// <summary>
	/// Versions and the chosen Version are separate shorts, and the handler writes its choice back
	/// through the ref Version.
	/// </summary>
	public delegate void TSBSftpVersionSelectEvent(object Sender, short Versions, ref short Version);

	public delegate void TSBSftpFileAttributesEvent(object Sender, TElSftpFileAttributes Attributes);

	public delegate void TSBSftpFileNameChangeNeededEvent(object Sender, ref string FileName, ref bool Force);

	/// <summary>
	/// BlockSize and PipelineLength are ref, so a handler can tune them for the block described by
	/// Offset, Size, Direction and TextMode.
	/// </summary>
	public delegate void TSBSftpBlockTransferPreparedEvent(object Sender, long Offset, long Size, TSBSftpTransferDirection Direction, bool TextMode, ref int BlockSize, ref int PipelineLength);

	public delegate void TElSftpServerVersionChangeEvent(object Sender, short Version);

	public delegate void TSBSftpTransferCompletedEvent(object Sender, int Count);

	public delegate void TSBSftpFileOperationEvent(object Sender, TSBSftpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);

	public delegate void TSBSftpFileOperationResultEvent(object Sender, TSBSftpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);

	/// <summary>
	/// Unlike the other delegates here, this one takes no sender and returns a bool.
	/// </summary>
	public delegate bool TSBSftpMessageLoopEvent();

	public enum TSBSftpTextHint
	{
		thKnownText,
		thGuessedText,
		thKnownBinary,
		thGuessedBinary
	}

	public enum TSBSftpTransferDirection
	{
		tdDownload,
		tdUpload
	}

	public enum TSBSftpFileOperation
	{
		sfoDownloadFile,
		sfoUploadFile,
		sfoDeleteFile,
		sfoMakeDir
	}

	public enum TSBSftpFileType
	{
		ftFile,
		ftDirectory,
		ftSymblink,
		ftSpecial,
		ftUnknown,
		ftSocket,
		ftCharDevice,
		ftBlockDevice,
		ftFIFO
	}

	public enum TSBSftpRealpathControl
	{
		rcNoCheck,
		rcStatIf,
		rcStatAlways
	}

	/// <summary>
	/// Members carry explicit values running from 0x00 to 0x15 in order, so each operation keeps a
	/// fixed number, and casts between int and this enum depend on these values.
	/// </summary>
	public enum TElSftpOperation
    {
		soNone = 0x00,
		soCreateFile = 0x01,
		soCreateSymLink = 0x02,
		soMakeDirectory = 0x03,
		soOpenDirectory = 0x04,
		soOpenFile = 0x05,
		soRead = 0x06,
		soReadDirectory = 0x07,
		soReadSymLink = 0x08,
		soRemoveDirectory = 0x09,
		soRemoveFile = 0x0A,
		soRenameFile = 0x0B,
		soRequestAbsolutePath = 0x0C,
		soRequestAttributes = 0x0D,
		soSetAttributes = 0x0E,
		soWrite = 0x0F,
		soCloseHandle = 0x10,
		soVersion = 0x11,
		soExtension = 0x12,
		soCreateHardLink = 0x13,
		soBlock = 0x14,
		soUnblock = 0x15
    }

	public enum TSBSftpTransferBlockState
    {
		bsRequested,
		bsPostponed,
		bsFinished
    }
} // namespace SBSftpCommon
