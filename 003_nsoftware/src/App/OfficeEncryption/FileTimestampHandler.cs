namespace App.OfficeEncryption {

/// <summary>
/// Timestamp is passed as text.
/// </summary>
public delegate void FileTimestampHandler(object Sender, string Filename, string Timestamp);

} // end of namespace App.OfficeEncryption
