/*
 * Reports a key's algorithm, bit size and SHA-256 fingerprint; nothing flows back.
 */
namespace App.Events
{
    public delegate void KeyReceivedHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256);
}
