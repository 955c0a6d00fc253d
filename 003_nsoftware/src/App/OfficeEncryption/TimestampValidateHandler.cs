/*
 * A handler chooses through ref flags whether to validate a found timestamp and its chain.
 */
namespace App.OfficeEncryption {

public delegate void TimestampValidateHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateTimestamp, ref bool ValidateChain);

} // end of namespace App.OfficeEncryption
