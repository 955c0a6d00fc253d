/*
 * Read-only FileName, FileSize and DataSource callback; FileSourceHandler has the identical
 * signature.
 */
namespace CadesSigning
{
public delegate void FileDataHandler(object Sender, string FileName, long FileSize, int DataSource);
}
