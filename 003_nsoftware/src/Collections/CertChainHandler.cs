/*
 * Declares a callback passing a certificate and its CA certificate as strings; nothing returns to
 * the raiser.
 */
namespace Collections {
public delegate void CertChainHandler(object Sender, string Cert, string CACert);

}
