/*
 * Same signature as CertChainHandler, yet a distinct delegate type the compiler won't interchange.
 */
namespace Collections {
public delegate void CertificateAuthorityHandler(object Sender, string Cert, string CACert);

}
