/*
 * Declares a sealed subclass of TElPKCS7Issuer that adds no members of its own.
 */
namespace taltalin
{
    internal sealed class InternalPKCS7Issuer : SBPKCS7Utils.TElPKCS7Issuer
    {
    }
}
