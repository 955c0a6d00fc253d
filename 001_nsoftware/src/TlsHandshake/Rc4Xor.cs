/*
 * XORs a buffer in place with as many keystream bytes as it holds, and advances the generator by
 * that count, so the same call both encrypts and decrypts.
 */
namespace TlsHandshake
{
	internal class Rc4Xor : Rc4Algorithm
	{

		internal static void XorWithKeystream(byte[] data, Rc4RandomGenerator generator)
		{
			var stream = new byte[data.Length];
			generator.GetBytes(stream);
			for(int i = 0; i < data.Length; ++i)
			{
				data[i] ^= stream[i];
			}
			
		}

		internal static void XorStreamBlock(byte[] data, Rc4RandomGenerator generator)
		{
			XorWithKeystream(data, generator);
		}
	}
}
