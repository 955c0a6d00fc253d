namespace App.OfficeEncryption {

/// <summary>
/// Passes a single file name together with the sender.
/// </summary>
public delegate void FilenameHandler(object Sender, string Filename);

} // end of namespace App.OfficeEncryption
