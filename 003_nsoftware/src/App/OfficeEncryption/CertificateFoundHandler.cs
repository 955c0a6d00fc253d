/*
 * A handler decides, through two ref flags, whether the found signature and its chain get
 * validated.
 */
namespace App.OfficeEncryption {

public delegate void CertificateFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);

} // end of namespace App.OfficeEncryption
