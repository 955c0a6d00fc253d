/*
 * Passes a certificate and its CA certificate as strings; nothing flows back.
 */
namespace App.Events
{
    public delegate void CertificateHandler(object Sender, string Cert, string CACert);
}
