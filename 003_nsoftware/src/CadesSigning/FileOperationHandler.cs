/*
 * A file operation callback; the handler can set the ref Cancel flag before returning.
 */
namespace CadesSigning
{
    public delegate void FileOperationHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
}
