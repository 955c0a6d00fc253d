/*
 * Handler can overwrite Validity, ValidationDetails and DoContinue through ref parameters for the
 * given Cert.
 */
namespace CadesSigning
{
public delegate void CertificateCheckHandler(object Sender, string Cert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
}
