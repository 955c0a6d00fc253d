namespace App.OfficeEncryption {

/// <summary>
/// Hands the raw cookie text to the handler with the sending component.
/// </summary>
public delegate void CookieReceivedHandler(object Sender, string CookieText);

} // end of namespace App.OfficeEncryption
