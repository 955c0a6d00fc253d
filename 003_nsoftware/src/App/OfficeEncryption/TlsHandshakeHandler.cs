namespace App.OfficeEncryption {

/// <summary>
/// Setting Abort[0] stops the handshake for Host.
/// </summary>
public delegate void TlsHandshakeHandler(string Host, bool[] Abort);

} // end of namespace App.OfficeEncryption
