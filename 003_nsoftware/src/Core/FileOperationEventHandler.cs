/*
 * File operation delegate; a handler can set ref Cancel, and the caller then reads it.
 */
namespace Core
{
	public delegate void FileOperationEventHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
}
