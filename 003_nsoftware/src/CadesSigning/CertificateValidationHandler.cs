/*
 * Validity and ValidationDetails arrive by value here, so unlike CertificateCheckHandler a handler
 * can only read them.
 */
namespace CadesSigning
{
public delegate void CertificateValidationHandler(object Sender, string Cert, int Validity, int ValidationDetails);
}
