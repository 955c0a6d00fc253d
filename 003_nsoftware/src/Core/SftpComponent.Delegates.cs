// Written from their callers: the two event delegate types only Core/SftpComponent.cs names, absent from every
// file (the engine raises them through the component's IFileTransferEvents sink, with these parameters).
namespace Core
{
	public delegate void ProgressEvent2(object Sender, long Total, long Current, ref bool Cancel);
	public delegate void FileOperationErrorEvent(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
}
