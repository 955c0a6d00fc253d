/*
 * A handler may rewrite Validity and ValidationDetails by reference and clear DoContinue.
 */
namespace App.OfficeEncryption {

public delegate void CertificateValidityHandler(object Sender, string Cert, string CACert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);

} // end of namespace App.OfficeEncryption
