/*
 * Computes an Adler-32 checksum incrementally. Fill folds each byte of a slice into two running
 * sums, and may be called repeatedly. GetAvailable packs the sums into one value. Drain writes
 * that value as four big-endian bytes and does not reset the sums.
 */
using Asn1Support;

namespace CertificateTools {
internal class Adler32Checksum : IStreamBuffer {
	internal int FirstSum;
	internal int SecondSum;
	internal int Modulus = 65521;

	public Adler32Checksum() {
		FirstSum = 1;
		SecondSum = 0;
	}

	public void Fill(byte[] data, int offset, int length) {
		for (int i = offset; i < offset + length; i++) {
			FirstSum = (FirstSum + (data[i] & 255)) % Modulus;
			SecondSum = (SecondSum + FirstSum) % Modulus;
		}
	}

	public long GetAvailable() {
		// SecondSum takes the high 16 bits and FirstSum the low ones. With no input the sums are 1
		// and 0, so the value is 1 and Drain returns 0, 0, 0, 1.
		return (((long) SecondSum) << 16) + FirstSum;
	}

	public byte[] Drain() {
		long checksum = GetAvailable();
		byte[] result = new byte[4];
		for (int i = 0; i < 4; i++) {
			result[i] = (byte) ((checksum >> (24 - (8 * i))) & 255);
		}
		return result;
	}
} // Adler32Checksum
} // end of namespace CertificateTools
