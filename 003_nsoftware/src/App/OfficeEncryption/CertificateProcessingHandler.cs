namespace App.OfficeEncryption {

/// <summary>
/// Reports the validity state of Cert at a processing step.
/// </summary>
public delegate void CertificateProcessingHandler(object Sender, string Cert, int Validity, int ValidationDetails);

} // end of namespace App.OfficeEncryption
