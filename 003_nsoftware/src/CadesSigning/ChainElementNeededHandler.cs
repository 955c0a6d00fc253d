/*
 * A callback without a sender that names an element kind plus a certificate and its CA
 * certificate.
 */
namespace CadesSigning
{
    public delegate void ChainElementNeededHandler(int ElementKind, string Cert, string CACert);
}
