/*
 * Reports a certificate with integer Validity and ValidationDetails, which the handler cannot
 * change.
 */
namespace App.Events
{
    public delegate void CertificateValidationHandler(object Sender, string Cert, int Validity, int ValidationDetails);
}
