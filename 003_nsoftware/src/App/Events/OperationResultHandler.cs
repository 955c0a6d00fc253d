/*
 * Reports an operation's paths, ErrorCode and Comment; the handler may set the ref Cancel.
 */
namespace App.Events
{
    public delegate void OperationResultHandler(object Sender, int Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);
}
