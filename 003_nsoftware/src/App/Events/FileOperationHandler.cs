/*
 * Per-file callback in which the handler sets the ref Skip or Cancel, and the raiser reads them
 * back.
 */
namespace App.Events
{
    public delegate void FileOperationHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
}
