/*
 * A notification giving a file name, its size as a long, and an integer data source.
 */
namespace CadesSigning
{
    public delegate void FileInfoHandler(object Sender, string FileName, long FileSize, int DataSource);
}
