// Written from their callers: the two event types Core.SecureFtpClient declares its ListEntry and
// FileOperation events with, in the form of IFileTransferEvents2's FireListEntry/FireFileOperation.
namespace Core
{
	public delegate void FilenameEvent2(object Sender, string Filename);

	public delegate void FileOperationEvent2(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
}
