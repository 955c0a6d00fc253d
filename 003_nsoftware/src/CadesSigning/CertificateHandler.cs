/*
 * A notification callback carrying a single certificate value passed as a string.
 */
namespace CadesSigning
{
    public delegate void CertificateHandler(object Sender, string Cert);
}
