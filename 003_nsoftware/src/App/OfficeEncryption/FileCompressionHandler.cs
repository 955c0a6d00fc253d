/*
 * For each file, a handler may replace its data source, local path and action by reference.
 */
namespace App.OfficeEncryption {

public delegate void FileCompressionHandler(object Sender, string Path, long FileSize, ref int DataSource, ref string LocalPath, ref int Action);

} // end of namespace App.OfficeEncryption
