namespace App.OfficeEncryption {

/// <summary>
/// Fired after a file is sent, giving its name, size and data source.
/// </summary>
public delegate void FileSentHandler(object Sender, string FileName, long FileSize, int DataSource);

} // end of namespace App.OfficeEncryption
