/*
 * Holds two byte arrays for other code to fill and has no behaviour of its own.
 */
namespace AeadCipher
{
	internal class CipherBuffers
	{
		public byte[] FirstBuffer;

		public byte[] SecondBuffer;

		public CipherBuffers()
		{
		}
	}
}
