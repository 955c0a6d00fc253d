/*
 * Declares a callback passing a file name, size and integer data source, all by value.
 */
namespace Collections {
public delegate void FileInfoHandler(object Sender, string FileName, long FileSize, int DataSource);

}
