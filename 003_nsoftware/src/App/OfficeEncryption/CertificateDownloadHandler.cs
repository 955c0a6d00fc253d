namespace App.OfficeEncryption {

/// <summary>
/// Certificate, issuer and download location for one chain element.
/// </summary>
public delegate void CertificateDownloadHandler(object Sender, string Cert, string CACert, string Location);

} // end of namespace App.OfficeEncryption
