/*
 * Passes a certificate, a CA certificate and a location string; the handler returns nothing.
 */
namespace App.Events
{
    public delegate void CertificateLocationHandler(object Sender, string Cert, string CACert, string Location);
}
