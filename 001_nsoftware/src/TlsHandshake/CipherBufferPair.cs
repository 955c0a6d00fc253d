/*
 * Holds a key and a nonce as two public byte arrays, with no checks.
 */
namespace TlsHandshake {
#pragma warning disable 1591

	internal class CipherBufferPair {
		public byte[] Key;
		public byte[] Nonce;

		public CipherBufferPair() {
		}


#pragma warning restore 1591
	}
}
