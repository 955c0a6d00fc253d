/*
 * Same signature as FileOperationHandler: an operation, two paths, and ref Skip and Cancel flags.
 */
namespace App.Events
{
    public delegate void FileOperationSkipHandler(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
}
