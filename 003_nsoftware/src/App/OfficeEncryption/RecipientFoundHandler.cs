namespace App.OfficeEncryption {

/// <summary>
/// RecipientHash is raw bytes here, unlike the string used in the compression events.
/// </summary>
public delegate void RecipientFoundHandler(object Sender, byte[] RecipientHash, bool CertFound);

} // end of namespace App.OfficeEncryption
