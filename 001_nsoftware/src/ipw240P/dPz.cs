/*
 * Decompresses tagged input from source: a variable-length integer prefix gives the uncompressed
 * length, then each tag byte starts either a literal run or a copy whose length and offset come
 * from TagTable plus up to four trailing bytes. Output collects in decoded, and a()/O() decode
 * tags until decoded.V() is no longer below count or input stops, then return what decoded.yI
 * gives. Input sits in 1 MiB buffers, and a tag near a buffer's end is gathered into tagBuffer so
 * it is never split.
 */
namespace ipw240P
{
	using System;
	
	internal sealed class dPz : dSy
	{
		/// <summary>
		/// Carries the read position into FillTag/FillTagAsync and back, rewritten to where the
		/// next tag starts in the buffer now current.
		/// </summary>
		private int refillPosition;
		private int end;
		private byte[] buffer = null;
		/// <summary>
		/// One tag byte plus the four bytes ReadUInt32 reads after it, so a tag gathered here can
		/// be decoded in place.
		/// </summary>
		private byte[] tagBuffer = new byte[5];
		private int position = 0;
		private dPS decoded = new dPS();
		private dSy source = null;
		/// <summary>
		/// Set when a source read returns nothing; a() and O() then stop asking for more tags.
		/// </summary>
		private bool endOfInput;
		private bool closeSource=false;
		private long uncompressedLength = 0;
		public dPz(dSy stream)
		{
			source = stream;
			refillPosition = 0;
			end = 0;
			endOfInput = false;
		}
		public override void yD()
		{
			if(closeSource)
			{
				try
				{
					source.yD();
				}
				catch(System.IO.IOException ex)
				{
					throw new dxQ(ex);
				}
			}
		}
		public void s(bool value)
		{
			closeSource=value;
		}
		public override int yQ()
		{
			throw new dxQ("not implemented read()");
		}
		/// <summary>
		/// The result can be less than count when input ends or a tag fails; a failure is not
		/// reported separately.
		/// </summary>
		public override int a(byte[] target, int offset, int count)
		{
			while (decoded.V() < count)
			{
				if (endOfInput)
				{
					break;
				}
				if (!this.DecodeNext())
				{
					break;
				}
			}
			return decoded.yI(target, offset, count);
		}

		public async override System.Threading.Tasks.Task<int> O(byte[] target, int offset, int count, System.Threading.CancellationToken cancellationToken)
		{
			while(decoded.V()<count)
			{
				if(endOfInput)
				{
					break;
				}
				if(!await DecodeNextAsync())
				{
					break;
				}
			}
			return decoded.yI(target, offset, count);
		}

		/// <summary>
		/// Same steps as DecodeNext, awaiting source.BB instead of calling source.a.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> DecodeNextAsync()
		{
			if (end - position < 5)
			{
				this.refillPosition = this.position;
				if (!await FillTagAsync())
				{
					return false;
				}
				this.position = this.refillPosition;
			}
			int tag = this.buffer[this.position++] & 255;
			if ((tag & 3) == 0)
			{
				int literalLength = (tag >> 2) + 1;
				if (this.decoded.J(this.buffer, this.position, this.end - this.position, literalLength))
				{
					this.position += literalLength;
					return true;
				}
				if (literalLength >= 61)
				{
					int lengthBytes = literalLength - 60;
					long longLength = (ReadUInt32(this.buffer, this.position) & WordMasks[lengthBytes]) + 1;
					if (longLength > int.MaxValue)
					{
						return false;
					}
					literalLength = (int)longLength;
					this.position += lengthBytes;
				}
				int available = end - position;
				while (available < literalLength)
				{
					if (!this.decoded.yK(this.buffer, this.position, available))
					{
						return false;
					}
					literalLength -= available;
					this.buffer = new byte[1048576];
					available = await this.source.BB(this.buffer, 0, this.buffer.Length);
					if (available <= 0)
					{
						endOfInput = true;
						return false;
					}
					this.position = 0;
					end = position + available;
				}
				if (!this.decoded.yK(this.buffer, this.position, literalLength))
				{
					return false;
				}
				this.position += literalLength;
				if (end - position < 5)
				{
					this.refillPosition = this.position;
					if (!await FillTagAsync())
					{
						return false;
					}
					this.position = this.refillPosition;
				}
			}
			else
			{
				int entry = TagTable[tag];
				int trailer = (int)(ReadUInt32(this.buffer, position) & WordMasks[entry >> 11]);
				int copyLength = entry & 255;
				this.position += entry >> 11;
				int offsetHigh = entry & 1792;
				if (!this.decoded.b(offsetHigh + trailer, copyLength))
				{
					return false;
				}
				if (end - position < 5)
				{
					this.refillPosition = this.position;
					if (!await FillTagAsync())
					{
						return false;
					}
					this.position = this.refillPosition;
				}
			}
			return true;
		}

		private bool DecodeNext()
		{
			// With fewer than five bytes left, the tag plus a four-byte ReadUInt32 could run past
			// end, so the remainder is moved or refilled first.
			if (end - position < 5)
			{
				this.refillPosition = this.position;
				if (!FillTag())
				{
					return false;
				}
				this.position = this.refillPosition;
			}
			int tag = this.buffer[this.position++] & 255;
			if ((tag & 3) == 0)
			{
				// Low two bits 00 mark a literal whose upper six bits hold the length minus one:
				// tag 0x10 gives (0x10 >> 2) + 1 = 5 bytes.
				int literalLength = (tag >> 2) + 1;
				// When decoded.J returns true the literal needs no further work here, so only the
				// position moves.
				if (this.decoded.J(this.buffer, this.position, this.end - this.position, literalLength))
				{
					this.position += literalLength;
					return true;
				}
				// Lengths 61 to 64 mean the real length follows in 1 to 4 little-endian bytes: 61
				// gives lengthBytes 1, read as ReadUInt32 & 0xFF, plus one.
				if (literalLength >= 61)
				{
					int lengthBytes = literalLength - 60;
					long longLength = (ReadUInt32(this.buffer, this.position) & WordMasks[lengthBytes]) + 1;
					// Four length bytes can hold 0xFFFFFFFF, and adding one then exceeds int
					// range, so such a literal ends decoding.
					if (longLength > int.MaxValue)
					{
						return false;
					}
					literalLength = (int)longLength;
					this.position += lengthBytes;
				}
				int available = end - position;
				// A literal longer than the buffered bytes goes over in pieces: with 1000 bytes
				// left and length 3000, 1000 go to decoded.yK, 2000 remain, and a fresh 1 MiB
				// buffer is read.
				while (available < literalLength)
				{
					if (!this.decoded.yK(this.buffer, this.position, available))
					{
						return false;
					}
					literalLength -= available;
					this.buffer = new byte[1048576];
					available = this.source.a(this.buffer, 0, this.buffer.Length);
					if (available <= 0)
					{
						endOfInput = true;
						return false;
					}
					this.position = 0;
					end = position + available;
				}
				if (!this.decoded.yK(this.buffer, this.position, literalLength))
				{
					return false;
				}
				this.position += literalLength;
				// Refilled so the next tag and its trailer are in range; a false result here still
				// leaves this literal's output in decoded.
				if (end - position < 5)
				{
					this.refillPosition = this.position;
					if (!FillTag())
					{
						return false;
					}
					this.position = this.refillPosition;
				}
			}
			else
			{
				// Copy tags: entry >> 11 is the count of trailing bytes, entry & 255 the copy
				// length, and entry & 1792 (bits 8 to 10) is added to the trailer value to form
				// the offset given to decoded.b.
				int entry = TagTable[tag];
				// The mask keeps only the trailer bytes, so any bytes past them that ReadUInt32
				// also reads are ignored.
				int trailer = (int)(ReadUInt32(this.buffer, position) & WordMasks[entry >> 11]);
				int copyLength = entry & 255;
				this.position += entry >> 11;
				int offsetHigh = entry & 1792;
				if (!this.decoded.b(offsetHigh + trailer, copyLength))
				{
					return false;
				}
				if (end - position < 5)
				{
					this.refillPosition = this.position;
					if (!FillTag())
					{
						return false;
					}
					this.position = this.refillPosition;
				}
			}
			return true;
		}

		/// <summary>
		/// Must run before the first a() or O(), because it consumes the length prefix from source
		/// and decoding would otherwise start on those bytes.
		/// </summary>
		public void w()
		{
			try
			{
				this.uncompressedLength = ReadVarInt();
				decoded.b(this.uncompressedLength);
			}
			catch (System.IO.IOException ex)
			{
				throw new dxQ(ex);
			}
		}
		public long V()
		{
			return this.uncompressedLength;
		}
		/// <summary>
		/// Takes seven bits per byte, low group first, stopping at a byte below 128: 0xAC 0x02
		/// gives 0x2C | (2 &lt;&lt; 7) = 300. At most five bytes are read, and if source.yE()
		/// returns 0 the value so far is returned.
		/// </summary>
		private long ReadVarInt()
		{
			long result = 0;
			for (int shift = 0; shift < 32; shift += 7)
			{
				long available = source.yE();
				if (available == 0x00L)
				{
					return result;
				}
				long value = source.yQ();
				result |= (value & 127L) << shift;
				if (value < 128)
				{
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Same as FillTag, awaiting source.BB for its reads.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> FillTagAsync()
		{
			int start = refillPosition;
			if (start == end)
			{
				buffer = new byte[1048576];
				int read = await source.BB(buffer, 0, buffer.Length);
				if (read <= 0)
				{
					endOfInput = true;
					return false;
				}
				start = 0;
				end = start + read;
			}
			int tag = buffer[start] & 255;
			int entry = TagTable[tag], needed = (entry >> 11) + 1, available = end - start;
			if (available < needed)
			{
				System.Array.Copy(buffer, start, tagBuffer, 0, available);
				while (available < needed)
				{
					int pending = source.yE();
					if (pending <= 0)
					{
						return false;
					}
					int chunk = Math.Min(needed - available, pending);
					byte[] bytes = new byte[chunk];
					chunk = await source.BB(bytes, 0, bytes.Length);
					if (chunk <= 0)
					{
						return false;
					}
					System.Array.Copy(bytes, 0, this.tagBuffer, available, chunk);
					available += chunk;
				}
				refillPosition = 0;
				buffer = tagBuffer;
				end = needed;
			}
			else if (available < 5)
			{
				System.Array.Copy(this.buffer, start, this.tagBuffer, 0, available);
				this.buffer = this.tagBuffer;
				this.refillPosition = 0;
				this.end = available;
			}
			else
			{
				this.refillPosition = 0;
			}
			return true;
		}
		/// <summary>
		/// Leaves the tag and its trailer contiguous, with refillPosition at the tag. Callers only
		/// come here with fewer than five bytes left, so the final else is reached only after a
		/// fresh read, where the tag is already at 0.
		/// </summary>
		private bool FillTag()
		{
			int start = refillPosition;
			if (start == end)
			{
				buffer = new byte[1048576];
				int read = source.a(buffer, 0, buffer.Length);
				if (read <= 0)
				{
					endOfInput = true;
					return false;
				}
				start = 0;
				end = start + read;
			}
			int tag = buffer[start] & 255;
			int entry = TagTable[tag], needed = (entry >> 11) + 1, available = end - start;
			// Tag split across reads: the bytes present go to tagBuffer and only the missing ones
			// are read, each chunk capped by needed - available and by source.yE(); failing here
			// does not set endOfInput.
			if (available < needed)
			{
				System.Array.Copy(buffer, start, tagBuffer, 0, available);
				while (available < needed)
				{
					int pending = source.yE();
					if (pending <= 0)
					{
						return false;
					}
					int chunk = Math.Min(needed - available, pending);
					byte[] bytes = new byte[chunk];
					chunk = source.a(bytes, 0, bytes.Length);
					if (chunk <= 0)
					{
						return false;
					}
					System.Array.Copy(bytes, 0, this.tagBuffer, available, chunk);
					available += chunk;
				}
				refillPosition = 0;
				buffer = tagBuffer;
				end = needed;
			}
			else if (available < 5)
			{
				// Tag and trailer are complete but under five bytes remain; moved into tagBuffer,
				// the following ReadUInt32 stays inside its five bytes.
				System.Array.Copy(this.buffer, start, this.tagBuffer, 0, available);
				this.buffer = this.tagBuffer;
				this.refillPosition = 0;
				this.end = available;
			}
			else
			{
				this.refillPosition = 0;
			}
			return true;
		}
		/// <summary>
		/// Little-endian unsigned read: bytes 01 02 03 04 give 0x04030201. The five-byte rule keeps
		/// index + 3 inside the buffer.
		/// </summary>
		private static long ReadUInt32(byte[] data, int index)
		{
			return (data[index] & 255 | (data[index + 1] & 255) << 8 | (data[index + 2] & 255) << 16 | (data[index + 3] & 255) << 24) & 0xFFFFFFFFL;
		}
		static private int[] TagTable = new int[]
		{
			1, 0x804, 0x1001, 0x2001, 2, 0x805, 0x1002, 0x2002, 3, 0x806, 0x1003, 0x2003, 4, 0x807, 0x1004, 0x2004, 5, 0x808, 0x1005, 0x2005, 
			6, 0x809, 0x1006, 0x2006, 7, 0x80A, 0x1007, 0x2007, 8, 0x80B, 0x1008, 0x2008, 9, 0x904, 0x1009, 0x2009, 10, 0x905, 0x100A, 0x200A, 11, 0x906, 0x100B, 0x200B, 
			12, 0x907, 0x100C, 0x200C, 13, 0x908, 0x100D, 0x200D, 14, 0x909, 0x100E, 0x200E, 15, 0x90A, 0x100F, 0x200F, 16, 0x90B, 0x1010, 0x2010, 
			17, 0xa04, 0x1011, 0x2011, 18, 0xa05, 0x1012, 0x2012, 19, 0xa06, 0x1013, 0x2013, 20, 0xa07, 0x1014, 0x2014, 21, 0xa08, 0x1015, 0x2015, 
			22, 0xa09, 0x1016, 0x2016, 23, 0xa0A, 0x1017, 0x2017, 24, 0xa0B, 0x1018, 0x2018, 25, 0xB04, 0x1019, 0x2019, 26, 0xB05, 0x101A, 0x201A, 
			27, 0xB06, 0x101B, 0x201B, 28, 0xB07, 0x101C, 0x201C, 29, 0xB08, 0x101D, 0x201D, 30, 0xB09, 0x101E, 0x201E, 31, 0xB0A, 0x101F, 0x201F, 
			32, 0xB0B, 0x1020, 0x2020, 33, 0xC04, 0x1021, 0x2021, 34, 0xC05, 0x1022, 0x2022, 35, 0xC06, 0x1023, 0x2023, 36, 0xC07, 0x1024, 0x2024, 
			37, 0xC08, 0x1025, 0x2025, 38, 0xC09, 0x1026, 0x2026, 39, 0xC0A, 0x1027, 0x2027, 40, 0xC0B, 0x1028, 0x2028, 41, 0xd04, 0x1029, 0x2029, 
			42, 0xd05, 0x102A, 0x202A, 43, 0xd06, 0x102B, 0x202B, 44, 0xD07, 0x102C, 0x202C, 45, 0xD08, 0x102D, 0x202D, 46, 0xD09, 0x102E, 0x202E,
			47, 0xD0A, 0x102F, 0x202F, 48, 0xD0B, 0x1030, 0x2030, 49, 0xE04, 0x1031, 0x2031, 50, 0xE05, 0x1032, 0x2032, 51, 0xE06, 0x1033, 0x2033, 
			52, 0xE07, 0x1034, 0x2034, 53, 0xe08, 0x1035, 0x2035, 54, 0xE09, 0x1036, 0x2036, 55, 0xE0a, 0x1037, 0x2037, 56, 0xE0B, 0x1038, 0x2038, 
			57, 0xF04, 0x1039, 0x2039, 58, 0xf05, 0x103A, 0x203A, 59, 0xf06, 0x103B, 0x203B, 60, 0xf07, 0x103C, 0x203C, 0x801, 0xF08, 0x103D, 0x203D, 
			0x1001, 0xF09, 0x103E, 0x203E, 0x1801, 0xF0A, 0x103F, 0x203F, 0x2001, 0xF0B, 0x1040, 0x2040
		};
		/// <summary>
		/// Entry n keeps the low n bytes of a ReadUInt32 value, n from 0 to 4.
		/// </summary>
		static private long[] WordMasks = new long[] { 0, 0xFF, 0xFFFF, 0xFFFFFF, 0xFFFFFFFF };
	}
}
