/*
 * A file operation callback with two ref flags, Skip and Cancel, both writable by the handler.
 */
namespace CadesSigning
{
    public delegate void FileOperationSkipHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
}
