/*
 * Handler may set ref Skip and ref Cancel for an Operation; ISshClientEvents.FireFileOperation has
 * the same fields as bool arrays.
 */
namespace CadesSigning
{
public delegate void FileOperationHandler2(object Sender, int Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);
}
