/*
 * Declares a notification of a certificate string together with a Location string.
 */
namespace Collections {
public delegate void CertLocationHandler(object Sender, string Cert, string Location);

}
