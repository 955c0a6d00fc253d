/*
 * A notification reporting a generated key's algorithm, bit size and SHA-256 fingerprint.
 */
namespace CadesSigning
{
    public delegate void KeyGeneratedHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256);
}
