namespace App.OfficeEncryption {

/// <summary>
/// Fired after a file is received, giving its name, size and data source.
/// </summary>
public delegate void FileReceivedHandler(object Sender, string FileName, long FileSize, int DataSource);

} // end of namespace App.OfficeEncryption
