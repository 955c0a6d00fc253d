/*
 * Computes a Keccak hash at a 136-byte rate, padding buffered input with the constructor's
 * delimiter byte. SqueezeOutput absorbs the padded input and copies up to 17 lanes per pass, least
 * significant byte first. It absorbs an all-zero block between passes until HashSizeValue/8 bytes
 * are produced.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// Implementation of cSHAKE on top of KECCAK, using a configurable
	/// domain separation byte.
	/// </summary>
	internal class KeccakDigest : KeccakBase2
	{
		private byte _delimiter;
		
		public KeccakDigest(int hashLength, byte delimiter)
		{
			HashSizeValue = hashLength;
			Rate = 136;
			Capacity = 256;
			_delimiter = delimiter;
			Initialize();
		}
		
		protected override byte[] SqueezeOutput()
		{
			byte[] bytes = Pad(Buffer, BufferLength);
			HashValue = new byte[HashSizeValue / 8];
			int pos = 0;
			while (pos < HashSizeValue / 8)
			{
				Absorb(bytes, Rate);
				for (int y = 0; y < 5; y++)
				{
					for (int x = 0; x < 5; x++)
					{
						if (x + 5 * y < Rate / 8)
						{
							ulong longyyy = State[x][y];
							for (int i = 0; i < 8 && pos < HashSizeValue / 8; i++, longyyy >>= 8)
							{
								HashValue[pos] = (byte)longyyy;
								pos++;
							}
						}
					}
				}
				bytes = new byte[Rate];
			}
			return HashValue;
		}

		private byte[] Pad(byte[] data, int dataBitLen)
		{
			// dataBitLen counts bytes: 10 bytes pad to 136, and exactly 136 bytes pad to 272.
			int targetSize = dataBitLen + Rate - dataBitLen % Rate;
			byte[] target = new byte[targetSize];
			Array.Copy(data, 0, target, 0, dataBitLen);
			target[dataBitLen] = _delimiter;
			target[targetSize - 1] ^= 128;
			return target;
		}
	}
}
