/*
 * Callback without a sender that gives an integer element kind plus a certificate and a CA
 * certificate.
 */
namespace App.Events
{
    public delegate void ChainElementHandler(int ElementKind, string Cert, string CACert);
}
