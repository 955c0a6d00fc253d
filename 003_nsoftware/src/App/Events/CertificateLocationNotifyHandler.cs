/*
 * Has the same parameter list as CertificateLocationHandler: certificate, CA certificate and
 * location.
 */
namespace App.Events
{
    public delegate void CertificateLocationNotifyHandler(object Sender, string Cert, string CACert, string Location);
}
