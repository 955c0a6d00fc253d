/*
 * Keeps a running Adler-32 checksum. Update folds each byte into a low sum and adds each new low
 * sum into a high sum, both modulo 65521. GetValue packs them as high << 16 | low, and GetBytes
 * returns that value most significant byte first.
 */
using System.ComponentModel.Design;

namespace XmlEncryption
{
	internal sealed class Adler32 : ChecksumBase
	{
		internal int SumLow;
		internal int SumHigh;
		internal int Modulus = 65521;
		public Adler32()
		{
			// The low sum starts at 1, so empty input gives a value of 1; the single byte 97 makes
			// both sums 98.
			this.SumLow = 1;
			this.SumHigh = 0;
		}
		public void Update(byte[] data, int offset, int count)
		{
			for (int index = offset; index < offset + count; index++)
			{
				this.SumLow = (this.SumLow + (int)(data[index] & 255)) % this.Modulus;
				this.SumHigh = (this.SumHigh + this.SumLow) % this.Modulus;
			}
		}
		public long GetValue()
		{
			return (long)this.SumHigh << 16 | (long)this.SumLow;
		}
		public byte[] GetBytes()
		{
			long value = this.GetValue();
			byte[] array = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				array[i] = (byte)(value >> 24 - 8 * i & 255L);
			}
			return array;
		}
	}
}
