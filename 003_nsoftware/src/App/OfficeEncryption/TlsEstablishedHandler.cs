namespace App.OfficeEncryption {

/// <summary>
/// Writing true to Abort[0] asks the caller to drop the connection once it is established.
/// </summary>
public delegate void TlsEstablishedHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

} // end of namespace App.OfficeEncryption
