/*
 * Serves decompressUnix's variable-width codes from a byte buffer read through a bit cursor;
 * compact drops whole consumed bytes so that fill can top the buffer up.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	internal class LzwInputStreamHelper
	{
		internal byte[] buffer = new byte[1 << 16];

		internal int bitPosition = 0;

		internal int byteCount = 0;

		public LzwInputStreamHelper()
		{
		}

		public void compact()
		{
			int trimEnd = bitPosition / 8;
			byteCount -= trimEnd;
			ipz81m.a(buffer, trimEnd, buffer, 0, byteCount);
			bitPosition %= 8;
		}

		public bool needsData(int codeSize)
		{
			// Shift binds last, so this is the bit count of whole codeSize-byte groups; e.g.
			// byteCount 100 and codeSize 9 give 792.
			int end = byteCount - byteCount % codeSize << 3;
			return bitPosition >= end;
		}

		public bool fill(ipz81i stream)
		{
			compact();
			int bytes_read = stream.aq(buffer, byteCount, buffer.Length - byteCount - 1);
			if (bytes_read <= 0)
			{
				return false;
			}
			byteCount += bytes_read;
			return true;
		}

		public int bitsAvailable()
		{
			int bytesRead = byteCount - bitPosition / 8;
			return bytesRead * 8 - bitPosition % 8;
		}

		public int readCode(int codeSize)
		{
			int i = bitPosition / 8;
			// Takes three bytes low-first, shifts out the bit offset, then keeps the low codeSize
			// bits.
			int result = (((buffer[i] & unchecked((int)(0xff)))) | ((buffer[i + 1] & unchecked(
				(int)(0xff)))) << 8 | ((buffer[i + 2] & unchecked((int)(0xff)))) << 16) >> bitPosition
				 % 8 & ~(~0 << codeSize);
			bitPosition += codeSize;
			return result;
		}

		public void alignToCode(int codeSize)
		{
			int header = 8 * codeSize;
			// Rounds up to a multiple of 8*codeSize bits; e.g. 100 with codeSize 9 becomes 144,
			// while 0 stays 0.
			bitPosition = bitPosition - 1 + header - (bitPosition - 1 + header) % header;
		}
	}
}
