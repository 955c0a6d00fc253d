namespace App.OfficeEncryption {

/// <summary>
/// Asks for a client certificate; CANames lists the authorities the server accepts.
/// </summary>
public delegate void TlsCertNeededHandler(string Host, string CANames);

} // end of namespace App.OfficeEncryption
