namespace XmlEncryption
{
	/// <summary>
	/// Adler32 checksum algorithm.
	/// </summary>
	internal sealed class Adler32Checksum : GN
	{

		/* actual "sum" */
		internal int Sum1;

		/* second part of the sum */
		internal int Sum2 = 0;

		/* largest prime smaller than 65536 */
		internal int Modulus = 65521;

		/// <summary>
		/// Initializes Adler32 to an empty state.
		/// </summary>
		public Adler32Checksum():base()
		{
			// Sum1 starts at 1 and Sum2 at 0, so the checksum of empty input is 1.
			this.Sum1 = 1;
			this.Sum2 = 0;
		}

		/// <summary>
		/// Updates the checksum with new data.
		/// </summary>
		/// <param name="data">Data</param>
		/// <param name="offset">Start</param>
		/// <param name="length">Length</param>
		public void Update(byte[] data, int offset, int length)
		{
			for (int index = offset; index < offset + length; index++) {
				// Reducing at every byte keeps both sums below Modulus, so the int additions
				// cannot overflow.
				this.Sum1 = (this.Sum1 + (data[index] & 255)) % Modulus;
				this.Sum2 = (this.Sum2 + this.Sum1) % Modulus;
			}
		}

		/// <summary>
		/// Returns current checksum.
		/// </summary>
		public long ComputeChecksum()
		{
			// Sum2 goes in the high 16 bits. Example: the single byte 97 gives Sum1 98 and Sum2
			// 98, so the checksum is 98 * 65536 + 98 = 6422626.
			return ((long) this.Sum2 << 16) + (long) this.Sum1;
		}

		/// <summary>
		/// Returns 4 byte checksum.
		/// </summary>
		public byte[] GetChecksumBytes()
		{
			long checksum = this.ComputeChecksum();
			byte[] result = new byte[4];
			for (int i = 0; i < 4; i++) {
				// The bytes are written big-endian: i = 0 takes bits 24 to 31 and i = 3 takes bits
				// 0 to 7.
				result[i] = (byte) (checksum >> 8 * (3 - i) & 255L);
			}
			return result;
		}
	}
}
