using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;

using SBX509;
using SBPDF;




using System.Net.Sockets;

using SBSocket;
using System.Runtime.CompilerServices;

using SBPublicKeyCrypto;

#if SBS_USEREGEX
#endif

namespace SBSimpleFTPS
{
//type
	public delegate void TSBFTPSTextDataEvent(object Sender, byte[] TextLine);

	public delegate void TSBFTPSTextDataAsStringEvent(object Sender, string TextLine);

	public delegate void TSBFTPSBinaryDataEvent(object Sender, byte[] Data);

	public delegate void TSBFTPSDataChannelSetupEvent(object Sender);

	public delegate void TSBFTPSFileNameChangeNeededEvent(object Sender, ref string FileName, ref bool Force);

	public delegate void TSBFTPSInnerClientEvent(object Sender, TElSimpleFTPSClient Client);

	public delegate void TSBFTPSRenegotiationRequestEvent(object Sender, bool DataChannel, ref bool Allow);

	public delegate void TSBFTPSRemoteSignEvent(object Sender, bool DataChannel, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash);

	public delegate void TSBFTPSAfterParseFileListEntry(object Sender, string Entry, TElFTPFileInfo FileInfo, ref bool Success);

	public delegate void TSBFTPSBeforeParseFileListEntry(object Sender, string Entry, TElFTPFileInfo FileInfo, ref bool Handled);

	public delegate void TSBFTPFileOperationEvent(object Sender, TSBFtpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
	public delegate void TSBFTPFileOperationResultEvent(object Sender, TSBFtpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);

	public enum TSBFTPSTransferChunkState
    {
		tcsPrepared,
		tcsActive,
		tcsSucceeded,
		tcsFailed
    }

	public enum TSBFtpFileOperation
	{
		ffoDownloadFile,
		ffoUploadFile,
		ffoDeleteFile,
		ffoMakeDir
	}
} // namespace SBSimpleFTPS
