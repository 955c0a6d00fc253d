/*
 * Computes an Adler-32 checksum incrementally: Update folds each byte into two running sums modulo
 * 65521, GetValue packs them with Sum2 high and Sum1 low, and GetBytes writes that value
 * big-endian.
 */
using System;

namespace Compression.Bzip2{
    internal sealed class Adler32Checksum : nsoftware.core.IChecksum{
		internal int Sum1;
		internal int Sum2;
		internal int Modulus = 65521;
		public Adler32Checksum()
		{
			// Sum1 starts at 1, so a checksum over no bytes has the value 1.
			Sum1 = 1;
			Sum2 = 0;
		}
		public void Update(Byte[] data, int off, int len)
		{
		    for (int i = off; i < off + len; ++i) {
		        Sum1 = (Sum1 + (data[i] & 0xff)) % Modulus;
	        		Sum2 = (Sum2 + Sum1) % Modulus;
		    }
        }
    	public long GetValue()
		{
			return ((long)(Sum2) << 16) + Sum1;
		}

		public Byte[] GetBytes()
	    	{
	        		long adler = GetValue();
	        		Byte[] b = new Byte[4];
	        		for (int i = 0; i < 4; i++) b[i] = (Byte) (adler >> (8 * (3 - i)) & 0xff);
	        		return b;
	    	}
	}// Adler32Checksum
}
