/*
 * Reports a key's algorithm, bit size and fingerprint; the handler answers through the ref Action.
 */
namespace App.Events
{
    public delegate void KeyActionHandler(object Sender, int Algorithm, int Bits, string FingerprintSHA256, ref int Action);
}
