/*
 * Handler can change DataSource and LocalPath, or set Skip, all through ref parameters.
 */
namespace CadesSigning
{
public delegate void FileReceivedHandler(object Sender, string FileName, long FileSize, ref int DataSource, ref string LocalPath, ref bool Skip);
}
