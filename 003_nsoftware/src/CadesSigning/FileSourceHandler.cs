/*
 * Same parameters as FileDataHandler, but a distinct delegate type that does not convert to it.
 */
namespace CadesSigning
{
public delegate void FileSourceHandler(object Sender, string FileName, long FileSize, int DataSource);
}
