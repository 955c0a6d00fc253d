/*
 * CertificateCheckHandler's three ref outputs plus a CACert input, so the handler can set
 * Validity, ValidationDetails and DoContinue.
 */
namespace CadesSigning
{
public delegate void CertificateValidityHandler(object Sender, string Cert, string CACert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
}
