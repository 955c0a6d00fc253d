/*

	This is a C# implementation of the CRC-32 algorithm.

*/


namespace nsoftware.core
{
	/// <summary>
	/// Keeps a running checksum in crc, stored in complemented form. Each UpdateCRC call first
	/// undoes the complement, feeds the bytes one at a time through the 256-entry lookup table,
	/// then complements again. getPartialCRC exposes the same per-byte step statically, with no
	/// complement. The table and the mask are static and shared by every instance, while crc
	/// belongs to each instance.
	/// </summary>
	internal class ipz71bz : ipz71c
	{
		/// <summary>
		/// XOR mask applied to crc at the start and end of every UpdateCRC; the static constructor
		/// sets it once to uint.MaxValue. Because it is static and writable, changing it alters the
		/// results of all instances at once.
		/// </summary>
		internal static uint complementMask;
		/// <summary>
		/// Lookup table indexed by the low byte of crc XOR the input byte; the static constructor
		/// allocates it with 256 entries before FillTable writes it.
		/// </summary>
		private static uint[] crcTable;

		/// <summary>
		/// Writes the 256 table values in index order through the running counter cj. It needs
		/// crcTable already allocated with at least 256 slots, which the static constructor ensures
		/// before any call.
		/// </summary>
		private static void FillTable()
		{
			// cj advances once per assignment, so a value's position in the listing is its table
			// index, and the last value written lands at index 255.
			int cj = 0;
			crcTable[cj++] = 0x00000000; crcTable[cj++] = 0x77073096; crcTable[cj++] = 0xee0e612c; crcTable[cj++] = 0x990951ba;
                        crcTable[cj++] = 0x076dc419; crcTable[cj++] = 0x706af48f; crcTable[cj++] = 0xe963a535; crcTable[cj++] = 0x9e6495a3;
                        crcTable[cj++] = 0x0edb8832; crcTable[cj++] = 0x79dcb8a4; crcTable[cj++] = 0xe0d5e91e; crcTable[cj++] = 0x97d2d988;
                        crcTable[cj++] = 0x09b64c2b; crcTable[cj++] = 0x7eb17cbd; crcTable[cj++] = 0xe7b82d07; crcTable[cj++] = 0x90bf1d91;
                        crcTable[cj++] = 0x1db71064; crcTable[cj++] = 0x6ab020f2; crcTable[cj++] = 0xf3b97148; crcTable[cj++] = 0x84be41de;
                        crcTable[cj++] = 0x1adad47d; crcTable[cj++] = 0x6ddde4eb; crcTable[cj++] = 0xf4d4b551; crcTable[cj++] = 0x83d385c7;
                        crcTable[cj++] = 0x136c9856; crcTable[cj++] = 0x646ba8c0; crcTable[cj++] = 0xfd62f97a; crcTable[cj++] = 0x8a65c9ec;
                        crcTable[cj++] = 0x14015c4f; crcTable[cj++] = 0x63066cd9; crcTable[cj++] = 0xfa0f3d63; crcTable[cj++] = 0x8d080df5;
                        crcTable[cj++] = 0x3b6e20c8; crcTable[cj++] = 0x4c69105e; crcTable[cj++] = 0xd56041e4; crcTable[cj++] = 0xa2677172;
                        crcTable[cj++] = 0x3c03e4d1; crcTable[cj++] = 0x4b04d447; crcTable[cj++] = 0xd20d85fd; crcTable[cj++] = 0xa50ab56b;
                        crcTable[cj++] = 0x35b5a8fa; crcTable[cj++] = 0x42b2986c; crcTable[cj++] = 0xdbbbc9d6; crcTable[cj++] = 0xacbcf940;
                        crcTable[cj++] = 0x32d86ce3; crcTable[cj++] = 0x45df5c75; crcTable[cj++] = 0xdcd60dcf; crcTable[cj++] = 0xabd13d59;
                        crcTable[cj++] = 0x26d930ac; crcTable[cj++] = 0x51de003a; crcTable[cj++] = 0xc8d75180; crcTable[cj++] = 0xbfd06116;
                        crcTable[cj++] = 0x21b4f4b5; crcTable[cj++] = 0x56b3c423; crcTable[cj++] = 0xcfba9599; crcTable[cj++] = 0xb8bda50f;
                        crcTable[cj++] = 0x2802b89e; crcTable[cj++] = 0x5f058808; crcTable[cj++] = 0xc60cd9b2; crcTable[cj++] = 0xb10be924;
                        crcTable[cj++] = 0x2f6f7c87; crcTable[cj++] = 0x58684c11; crcTable[cj++] = 0xc1611dab; crcTable[cj++] = 0xb6662d3d;
                        crcTable[cj++] = 0x76dc4190; crcTable[cj++] = 0x01db7106; crcTable[cj++] = 0x98d220bc; crcTable[cj++] = 0xefd5102a;
                        crcTable[cj++] = 0x71b18589; crcTable[cj++] = 0x06b6b51f; crcTable[cj++] = 0x9fbfe4a5; crcTable[cj++] = 0xe8b8d433;
                        crcTable[cj++] = 0x7807c9a2; crcTable[cj++] = 0x0f00f934; crcTable[cj++] = 0x9609a88e; crcTable[cj++] = 0xe10e9818;
                        crcTable[cj++] = 0x7f6a0dbb; crcTable[cj++] = 0x086d3d2d; crcTable[cj++] = 0x91646c97; crcTable[cj++] = 0xe6635c01;
                        crcTable[cj++] = 0x6b6b51f4; crcTable[cj++] = 0x1c6c6162; crcTable[cj++] = 0x856530d8; crcTable[cj++] = 0xf262004e;
                        crcTable[cj++] = 0x6c0695ed; crcTable[cj++] = 0x1b01a57b; crcTable[cj++] = 0x8208f4c1; crcTable[cj++] = 0xf50fc457;
                        crcTable[cj++] = 0x65b0d9c6; crcTable[cj++] = 0x12b7e950; crcTable[cj++] = 0x8bbeb8ea; crcTable[cj++] = 0xfcb9887c;
                        crcTable[cj++] = 0x62dd1ddf; crcTable[cj++] = 0x15da2d49; crcTable[cj++] = 0x8cd37cf3; crcTable[cj++] = 0xfbd44c65;
                        crcTable[cj++] = 0x4db26158; crcTable[cj++] = 0x3ab551ce; crcTable[cj++] = 0xa3bc0074; crcTable[cj++] = 0xd4bb30e2;
                        crcTable[cj++] = 0x4adfa541; crcTable[cj++] = 0x3dd895d7; crcTable[cj++] = 0xa4d1c46d; crcTable[cj++] = 0xd3d6f4fb;
                        crcTable[cj++] = 0x4369e96a; crcTable[cj++] = 0x346ed9fc; crcTable[cj++] = 0xad678846; crcTable[cj++] = 0xda60b8d0;
                        crcTable[cj++] = 0x44042d73; crcTable[cj++] = 0x33031de5; crcTable[cj++] = 0xaa0a4c5f; crcTable[cj++] = 0xdd0d7cc9;
                        crcTable[cj++] = 0x5005713c; crcTable[cj++] = 0x270241aa; crcTable[cj++] = 0xbe0b1010; crcTable[cj++] = 0xc90c2086;
                        crcTable[cj++] = 0x5768b525; crcTable[cj++] = 0x206f85b3; crcTable[cj++] = 0xb966d409; crcTable[cj++] = 0xce61e49f;
                        crcTable[cj++] = 0x5edef90e; crcTable[cj++] = 0x29d9c998; crcTable[cj++] = 0xb0d09822; crcTable[cj++] = 0xc7d7a8b4;
                        crcTable[cj++] = 0x59b33d17; crcTable[cj++] = 0x2eb40d81; crcTable[cj++] = 0xb7bd5c3b; crcTable[cj++] = 0xc0ba6cad;
                        crcTable[cj++] = 0xedb88320; crcTable[cj++] = 0x9abfb3b6; crcTable[cj++] = 0x03b6e20c; crcTable[cj++] = 0x74b1d29a;
                        crcTable[cj++] = 0xead54739; crcTable[cj++] = 0x9dd277af; crcTable[cj++] = 0x04db2615; crcTable[cj++] = 0x73dc1683;
                        crcTable[cj++] = 0xe3630b12; crcTable[cj++] = 0x94643b84; crcTable[cj++] = 0x0d6d6a3e; crcTable[cj++] = 0x7a6a5aa8;
                        crcTable[cj++] = 0xe40ecf0b; crcTable[cj++] = 0x9309ff9d; crcTable[cj++] = 0x0a00ae27; crcTable[cj++] = 0x7d079eb1;
                        crcTable[cj++] = 0xf00f9344; crcTable[cj++] = 0x8708a3d2; crcTable[cj++] = 0x1e01f268; crcTable[cj++] = 0x6906c2fe;
                        crcTable[cj++] = 0xf762575d; crcTable[cj++] = 0x806567cb; crcTable[cj++] = 0x196c3671; crcTable[cj++] = 0x6e6b06e7;
                        crcTable[cj++] = 0xfed41b76; crcTable[cj++] = 0x89d32be0; crcTable[cj++] = 0x10da7a5a; crcTable[cj++] = 0x67dd4acc;
                        crcTable[cj++] = 0xf9b9df6f; crcTable[cj++] = 0x8ebeeff9; crcTable[cj++] = 0x17b7be43; crcTable[cj++] = 0x60b08ed5;
                        crcTable[cj++] = 0xd6d6a3e8; crcTable[cj++] = 0xa1d1937e; crcTable[cj++] = 0x38d8c2c4; crcTable[cj++] = 0x4fdff252;
                        crcTable[cj++] = 0xd1bb67f1; crcTable[cj++] = 0xa6bc5767; crcTable[cj++] = 0x3fb506dd; crcTable[cj++] = 0x48b2364b;
                        crcTable[cj++] = 0xd80d2bda; crcTable[cj++] = 0xaf0a1b4c; crcTable[cj++] = 0x36034af6; crcTable[cj++] = 0x41047a60;
                        crcTable[cj++] = 0xdf60efc3; crcTable[cj++] = 0xa867df55; crcTable[cj++] = 0x316e8eef; crcTable[cj++] = 0x4669be79;
                        crcTable[cj++] = 0xcb61b38c; crcTable[cj++] = 0xbc66831a; crcTable[cj++] = 0x256fd2a0; crcTable[cj++] = 0x5268e236;
                        crcTable[cj++] = 0xcc0c7795; crcTable[cj++] = 0xbb0b4703; crcTable[cj++] = 0x220216b9; crcTable[cj++] = 0x5505262f;
                        crcTable[cj++] = 0xc5ba3bbe; crcTable[cj++] = 0xb2bd0b28; crcTable[cj++] = 0x2bb45a92; crcTable[cj++] = 0x5cb36a04;
                        crcTable[cj++] = 0xc2d7ffa7; crcTable[cj++] = 0xb5d0cf31; crcTable[cj++] = 0x2cd99e8b; crcTable[cj++] = 0x5bdeae1d;
                        crcTable[cj++] = 0x9b64c2b0; crcTable[cj++] = 0xec63f226; crcTable[cj++] = 0x756aa39c; crcTable[cj++] = 0x026d930a;
                        crcTable[cj++] = 0x9c0906a9; crcTable[cj++] = 0xeb0e363f; crcTable[cj++] = 0x72076785; crcTable[cj++] = 0x05005713;
                        crcTable[cj++] = 0x95bf4a82; crcTable[cj++] = 0xe2b87a14; crcTable[cj++] = 0x7bb12bae; crcTable[cj++] = 0x0cb61b38;
                        crcTable[cj++] = 0x92d28e9b; crcTable[cj++] = 0xe5d5be0d; crcTable[cj++] = 0x7cdcefb7; crcTable[cj++] = 0x0bdbdf21;
                        crcTable[cj++] = 0x86d3d2d4; crcTable[cj++] = 0xf1d4e242; crcTable[cj++] = 0x68ddb3f8; crcTable[cj++] = 0x1fda836e;
                        crcTable[cj++] = 0x81be16cd; crcTable[cj++] = 0xf6b9265b; crcTable[cj++] = 0x6fb077e1; crcTable[cj++] = 0x18b74777;
                        crcTable[cj++] = 0x88085ae6; crcTable[cj++] = 0xff0f6a70; crcTable[cj++] = 0x66063bca; crcTable[cj++] = 0x11010b5c;
                        crcTable[cj++] = 0x8f659eff; crcTable[cj++] = 0xf862ae69; crcTable[cj++] = 0x616bffd3; crcTable[cj++] = 0x166ccf45;
                        crcTable[cj++] = 0xa00ae278; crcTable[cj++] = 0xd70dd2ee; crcTable[cj++] = 0x4e048354; crcTable[cj++] = 0x3903b3c2;
                        crcTable[cj++] = 0xa7672661; crcTable[cj++] = 0xd06016f7; crcTable[cj++] = 0x4969474d; crcTable[cj++] = 0x3e6e77db;
                        crcTable[cj++] = 0xaed16a4a; crcTable[cj++] = 0xd9d65adc; crcTable[cj++] = 0x40df0b66; crcTable[cj++] = 0x37d83bf0;
                        crcTable[cj++] = 0xa9bcae53; crcTable[cj++] = 0xdebb9ec5; crcTable[cj++] = 0x47b2cf7f; crcTable[cj++] = 0x30b5ffe9;
                        crcTable[cj++] = 0xbdbdf21c; crcTable[cj++] = 0xcabac28a; crcTable[cj++] = 0x53b39330; crcTable[cj++] = 0x24b4a3a6;
                        crcTable[cj++] = 0xbad03605; crcTable[cj++] = 0xcdd70693; crcTable[cj++] = 0x54de5729; crcTable[cj++] = 0x23d967bf;
                        crcTable[cj++] = 0xb3667a2e; crcTable[cj++] = 0xc4614ab8; crcTable[cj++] = 0x5d681b02; crcTable[cj++] = 0x2a6f2b94;
                        crcTable[cj++] = 0xb40bbe37; crcTable[cj++] = 0xc30c8ea1; crcTable[cj++] = 0x5a05df1b; crcTable[cj++] = 0x2d02ef8d;
		}

		/// <summary>
		/// Each new instance refills the shared static table with the same values the static
		/// constructor wrote, so the table content seen by existing instances does not change.
		/// </summary>
		public ipz71bz()
		{
			// Starts at 0, the stored result for empty input: complementing before and after a
			// zero-byte update leaves 0 unchanged.
			crc = 0;
			// fill the table
			FillTable();
		}


        /// <summary>
        /// Runs once before the type is first used, so the mask is set and the table allocated and
        /// filled before either constructor or getPartialCRC can read them.
        /// </summary>
        static ipz71bz()
        {
            complementMask = uint.MaxValue;
            crcTable = new uint[256];
            FillTable();
        }
		/// <summary>
		/// This readonly property returns the current CRC value.	
		/// </summary>
		public long Value
		{
			get
			{
				// Widens the uint crc to long, so the result always lies between 0 and 4294967295
				// and is never negative.
				return crc;
			}
		}

		/// <summary>
		/// Explicit implementation of ipz71c.a, reachable only through an ipz71c reference; it
		/// returns the same number as Value.
		/// </summary>
		long ipz71c.a()
		{
			return Value;
		}

		/// <summary>
		/// Stored checksum, kept in its final complemented form between calls so that Value can
		/// return it directly.
		/// </summary>
		uint crc = 0;

		

		/// <summary>
		/// Resets the object, setting the CRC back to 0.
		/// </summary>
		public void ResetCRC()
		{
			// Zero is the stored result for no data, so the next UpdateCRC starts a fresh checksum
			// instead of continuing the old one.
			crc = 0;
		}

		/// <summary>
		/// Update a running CRC with the byte b, intended for a 
		/// result CRC calculated with multiple consecutive sections.
		/// </summary>
		/// <param name="crc">CRC is the arguemnt, updated and returned as a result.</param>
		/// <param name="b">b is the byte to perform the partial CRC on.</param>
		/// <returns></returns>
		public static uint getPartialCRC(uint crc, byte b)
		{
			
			// One table step: the low byte of crc XOR b picks the entry, which is XORed with crc
			// shifted right by 8. No complement is applied here, so to match UpdateCRC a caller
			// chaining this over bytes must XOR with complementMask before the first byte and
			// after the last.
			uint ret =  crcTable[((int) (crc ^ b)) & 0xff] ^ ((crc >> 8) & 0x00ffffff);

			return ret;

		}

		/// <summary>
		/// Computes a CRC over a section of the buffer.
		/// </summary>
		public void UpdateCRC(byte[] buffer, int offset, int count)
		{
			
			// the previously calcualted CRC should be complemented and
			// used as the base crc
			crc ^= complementMask;

			// The pre-decrement runs the loop exactly count times. A count of zero or less skips
			// it, and the two complements then cancel, leaving crc unchanged. An offset past the
			// buffer end throws IndexOutOfRangeException part-way through, leaving crc holding an
			// uncomplemented intermediate value.
			while (--count >= 0) 
			{
				// Example from crc 0 with the single byte 0x00: the first complement gives
				// 0xFFFFFFFF and the index is 0xFF. crcTable[255] is 0x2d02ef8d, and XOR with
				// 0x00ffffff gives 0x2dfd1072. The final complement then stores 0xd202ef8d.
				// Because the stored value is uncomplemented on entry, splitting a buffer across
				// consecutive calls gives the same result as one call over the whole buffer.
				crc = (crcTable[((int) (crc ^ buffer[offset++])) & 0xff] ^ ((crc >> 8) & 0x00ffffff));
			}

			// the new crc should be complemented before storage
			crc ^= complementMask;
		}
	}
}
