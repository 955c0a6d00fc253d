/*
 * Passes one certificate string with the sender; nothing flows back.
 */
namespace App.Events
{
    public delegate void CertificateOnlyHandler(object Sender, string Cert);
}
