/*
 * Holds a key and a nonce as two public arrays, with no checks or copying.
 */
namespace NamedPipes
{
    internal class KeyNonceBuffer
    {
        public byte[] Key;
        public byte[] Nonce;
    }
}
