/*
 * Has the same parameters as FileOperationHandler, including an error code, a comment and a ref
 * Cancel flag.
 */
namespace CadesSigning
{
    public delegate void FileOperationResultHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
}
