namespace App.OfficeEncryption {

/// <summary>
/// Reports a certificate together with the location it relates to; nothing is returned.
/// </summary>
public delegate void CertificateLocationHandler(object Sender, string Cert, string Location);

} // end of namespace App.OfficeEncryption
