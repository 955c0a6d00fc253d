/*
 * Writes and reads the LZW stream of the Unix compress (.Z) format between dSy streams, and passes
 * each chunk of output to an optional dkc progress sink. g compresses: it writes a three-byte
 * header, then packs variable-width codes into a 64-bit accumulator, lowest bits first, and writes
 * four bytes whenever more than 32 bits are pending. h and i decompress in the same way, with h
 * refilling synchronously through dPo.J and i awaiting dPo.w. Both check the header, pull codes
 * from a dPo bit buffer and rebuild the string table as they go. ToBytes and Append are small byte
 * helpers used by these paths.
 */
using System;

namespace ipw240P {
/// <summary>
/// Encoder and decoder for the Unix compress (.Z) LZW format. Each compression has its own hash
/// tables, so concurrent compressions do not corrupt each other.
/// </summary>
internal sealed class dPN
{
	public static async System.Threading.Tasks.Task g(dSy input, dSy output, dkc progress, long totalLength)
	{
		// The two magic bytes of the .Z format, then a flags byte that sets the block-mode bit
		// (128) and a 16-bit code limit (16).
		output.yC(31);
		output.yC(157);
		output.yC(144);
		// Open-addressed hash from a (prefix code, next byte) pair to the code assigned to it:
		// hashEntries holds the packed key, and -1 marks an empty slot.
		int[] hashEntries = new int[69019];
		int[] hashCodes = new int[69019];
		// Every slot starts empty.
		for (int i = 0; i < 69019; i++)
		{
			hashEntries[i] = -1;
		}
		// Codes start 9 bits wide, and 257 is the first free code: 0-255 are literal bytes and 256
		// is the clear code the decoder honours in block mode.
		int bits = 9;
		int maxCode = 1 << bits;
		int nextCode = 257;
		bool tableFull = false;
		long bytesRead = 0L;
		long bitBuffer = 0L;
		long shifted = 0L;
		int bitCount = 0;
		int prefix = 0;
		int value;
		while ((value = input.yQ()) != -1)
		{
			short current = (short)(value & 255);
			bytesRead += 1L;
			// The first byte only seeds the prefix. No code is written until a second byte shows
			// whether the pair is already in the table.
			if (bytesRead <= 1L)
			{
				prefix = (int)current;
			}
			else
			{
				// The width grows once nextCode passes maxCode. At 16 bits the limit is 65535;
				// when that is passed too, the table is frozen and gets no more entries.
				if (!tableFull && nextCode > maxCode)
				{
					if (bits < 16)
					{
						bits++;
						if (bits < 16)
						{
							maxCode = 1 << bits;
						}
						else
						{
							maxCode = (1 << bits) - 1;
						}
					}
					else
					{
						tableFull = true;
					}
				}
				// The key packs the byte above the prefix without loss, so a slot match means the
				// exact pair. Codes stay below 65536, so the index stays inside the table.
				int index = (int)(current << 8 ^ prefix);
				int key = (int)(current << 16 | prefix);
				int entry = hashEntries[index];
				if (entry != -1 && entry != key)
				{
					// On a collision, probe backwards by a step fixed for this primary slot,
					// wrapping at the table size, until the key or an empty slot is found.
					// Example: index 100 gives step 68918, so the next probe is
					// 100-68918+69019=201.
					int step = 69019 - index - 1;
					do
					{
						index -= step;
						if (index < 0)
						{
							index += 69019;
						}
						entry = hashEntries[index];
						if (entry == key)
						{
							break;
						}
					}
					while (entry != -1);
				}
				// The pair is not in the table, so emit the current prefix code above the pending
				// bits, then start a new string with this byte.
				if (entry == -1)
				{
					shifted = (long)prefix << bitCount;
					bitBuffer |= shifted;
					bitCount += bits;
					// With more than 32 bits pending, the low four bytes are complete, so they are
					// written and the rest is kept. Example: 30 pending bits plus a 9-bit code
					// give 39; four bytes go out and 7 bits stay.
					if (bitCount > 32)
					{
						byte[] bytes = dPN.ToBytes(bitBuffer);
						if (progress != null)
						{
							int percent = 0;
							if (totalLength != 0L)
							{
								// Example: 50 of 200 input bytes gives 25. A zero total leaves the
								// value at 0.
								percent = (int)(100L * bytesRead / totalLength);
							}
							progress.MG(bytes, "", bytesRead, percent);
						}
						await output.Bj(bytes, 0, bytes.Length);
						bitBuffer >>= 32;
						bitCount -= 32;
					}
					// The new entry takes the empty slot where the probe stopped.
					if (!tableFull)
					{
						hashEntries[index] = key;
						hashCodes[index] = nextCode++;
					}
					prefix = (int)current;
				}
				else
				{
					// The pair is already known, so the current string is extended by continuing
					// from its code.
					prefix = hashCodes[index];
				}
			}
		}
		// When the input ends, the last prefix is still pending and is emitted. Empty input writes
		// only the header.
		if (bytesRead > 0L)
		{
			shifted = (long)prefix << bitCount;
			bitBuffer |= shifted;
			bitCount += bits;
			if (bitCount > 32)
			{
				byte[] lastBytes = dPN.ToBytes(bitBuffer);
				if (progress != null)
				{
					int percent = 0;
					if (totalLength != 0L)
					{
						percent = (int)(100L * bytesRead / totalLength);
					}
					progress.MG(lastBytes, "", bytesRead, percent);
				}
				await output.Bj(lastBytes, 0, lastBytes.Length);
				bitBuffer >>= 32;
				bitCount -= 32;
			}
			// The remaining bits go out one byte per step until none remain, with the high bits of
			// the last byte zero-padded. Example: 12 pending bits give two bytes.
			for (int i = 0; i < 4; i++)
			{
				if (bitCount > 0)
				{
					byte remaining = (byte)(bitBuffer & 255L);
					if (progress != null)
					{
						int percent = 0;
						if (totalLength != 0L)
						{
							percent = (int)(100L * bytesRead / totalLength);
						}
						progress.MG(new byte[]
						{
							remaining
						}, "", bytesRead, percent);
					}
					output.yC((int)remaining);
					bitBuffer >>= 8;
					bitCount -= 8;
				}
			}
		}
	}

	/// <summary>
	/// Returns the low 32 bits of value as four bytes, least significant first.
	/// </summary>
	private static byte[] ToBytes(long value)
	{
		byte[] result = new byte[4];
		for (int j = 0; j < 4; j++)
		{
			byte b = (byte)(value & 255L);
			result[j] = b;
			value >>= 8;
		}
		return result;
	}

	public dPN()
	{
	}
	/// <summary>
	/// position counts input bytes for progress, starting from the magic bytes. Decoding runs until
	/// the input is exhausted and fewer bits than one code are left in the buffer.
	/// </summary>
	public static void h(dSy input, dSy output, dkc progress, long totalLength)
	{
		long position = 1L;
		int readByte = input.yQ();
		if (readByte < 0)
		{
			throw new dxQ(102, "Unable to read magic number");
		}
		position += 1L;
		int magic = (readByte & 255) << 8;
		readByte = input.yQ();
		if (readByte < 0)
		{
			throw new dxQ(102, "Unable to read magic number");
		}
		magic += (readByte & 255);
		if (magic != 8093)
		{
			throw new dxQ(102, "Invalid input magic number.");
		}
		position += 1L;
		int header = input.yQ();
		if (header < 0)
		{
			throw new dxQ(102, "Unable to read header");
		}
		// In the flags byte, bit 7 enables the clear code 256, the low five bits give the widest
		// code, and bits 5 and 6 must both be clear.
		bool blockMode = (header & 128) > 0;
		int maxBits = header & 31;
		if (maxBits > 16)
		{
			throw new dxQ(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16.");
		}
		if ((header & 32) > 0)
		{
			throw new dxQ(102, "Header extension bit set");
		}
		if ((header & 64) > 0)
		{
			throw new dxQ(102, "Header bit 6 set");
		}
		int bits = 9;
		int maxCode = 511;
		bool moreData = true;
		byte[] previous = null;
		// Strings are indexed by code. Slots below 256 are never read, because literal codes
		// decode directly.
		byte[][] table = new byte[1 << maxBits][];
		int nextCode = blockMode ? 257 : 256;
		dPo buffer = new dPo();
		while (moreData || buffer.R() >= bits)
		{
			// Before codes get wider, the read position skips to the end of the current group of
			// codes and consumed bytes are dropped. maxCode goes 511, 1023, 2047 and so on.
			if (nextCode > maxCode && bits < maxBits)
			{
				buffer.X(bits);
				buffer.s();
				bits++;
				maxCode = (1 + maxCode) * 2 - 1;
			}
			// Refill once the read position reaches the last whole group in the buffer. A count of
			// zero or less ends the input.
			if (moreData && buffer.b(bits))
			{
				int count = buffer.J(input);
				position += (long)((count > 0) ? count : 0);
				moreData = (count > 0);
			}
			if (moreData || buffer.R() >= bits)
			{
				int code = buffer.V(bits);
				// Clear code: align as for a width change, then restart with an empty table at 9
				// bits.
				if (blockMode && code == 256)
				{
					buffer.X(bits);
					buffer.s();
					table = new byte[1 << maxBits][];
					nextCode = 257;
					bits = 9;
					maxCode = 511;
					previous = null;
				}
				else
				{
					if (code > 255 && code >= table.Length)
					{
						throw new dxQ(102, "Invalid code in compressed data.");
					}
					byte[] entry = null;
					// There are three cases: a defined code; a code not yet defined, which must be
					// the previous string plus its own first byte; or a literal byte.
					if (code > 255 && table[code] != null && table[code].Length != 0)
					{
						entry = table[code];
					}
					else if (previous != null && code > 255 && (table[code] == null || table[code].Length == 0))
					{
						entry = dPN.Append(previous, previous[0]);
					}
					else
					{
						entry = new byte[]
						{
							(byte)code
						};
					}
					if (progress != null)
					{
						int percent = 0;
						if (totalLength != 0L)
						{
							percent = (int)(100L * position / totalLength);
						}
						progress.MG(entry, "", position, percent);
					}
					if (output != null)
					{
						output.yC(entry);
					}
					// Each code after the first adds the previous string plus the first byte of
					// this output, until the table is full.
					if (previous != null && nextCode < table.Length)
					{
						table[nextCode++] = dPN.Append(previous, entry[0]);
					}
					previous = entry;
				}
			}
		}
	}

	/// <summary>
	/// Same decoding as h, except that refills await dPo.w.
	/// </summary>
	public static async System.Threading.Tasks.Task i(dSy input, dSy output, dkc progress, long totalLength)
	{
		long position = 1L;
		int readByte = input.yQ();
		if (readByte < 0)
		{
			throw new dxQ(102, "Unable to read magic number");
		}
		position += 1L;
		int magic = (readByte & 255) << 8;
		readByte = input.yQ();
		if (readByte < 0)
		{
			throw new dxQ(102, "Unable to read magic number");
		}
		magic += (readByte & 255);
		if (magic != 8093)
		{
			throw new dxQ(102, "Invalid input magic number.");
		}
		position += 1L;
		int header = input.yQ();
		if (header < 0)
		{
			throw new dxQ(102, "Unable to read header");
		}
		bool blockMode = (header & 128) > 0;
		int maxBits = header & 31;
		if (maxBits > 16)
		{
			throw new dxQ(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16.");
		}
		if ((header & 32) > 0)
		{
			throw new dxQ(102, "Header extension bit set");
		}
		if ((header & 64) > 0)
		{
			throw new dxQ(102, "Header bit 6 set");
		}
		int bits = 9;
		int maxCode = 511;
		bool moreCompressedData = true;
		byte[] previous = null;
		byte[][] table = new byte[1 << maxBits][];
		int nextCode = blockMode ? 257 : 256;
		dPo buffer = new dPo();
		while (moreCompressedData || buffer.R() >= bits)
		{
			if (nextCode > maxCode && bits < maxBits)
			{
				buffer.X(bits);
				buffer.s();
				bits++;
				maxCode = (1 + maxCode) * 2 - 1;
			}
			if (moreCompressedData && buffer.b(bits))
			{
				int count = await buffer.w(input);
				position += (long)((count > 0) ? count : 0);
				moreCompressedData = (count > 0);
			}
			if (moreCompressedData || buffer.R() >= bits)
			{
				int code = buffer.V(bits);
				if (blockMode && code == 256)
				{
					buffer.X(bits);
					buffer.s();
					table = new byte[1 << maxBits][];
					nextCode = 257;
					bits = 9;
					maxCode = 511;
					previous = null;
				}
				else
				{
					if (code > 255 && code >= table.Length)
					{
						throw new dxQ(102, "Invalid code in compressed data.");
					}
					byte[] entry = null;
					if (code > 255 && table[code] != null && table[code].Length != 0)
					{
						entry = table[code];
					}
					else if (previous != null && code > 255 && (table[code] == null || table[code].Length == 0))
					{
						entry = dPN.Append(previous, previous[0]);
					}
					else
					{
						entry = new byte[]
						{
							(byte)code
						};
					}
					if (progress != null)
					{
						int percent = 0;
						if (totalLength != 0L)
						{
							percent = (int)(100L * position / totalLength);
						}
						progress.MG(entry, "", position, percent);
					}
					if (output != null)
					{
						output.yC(entry);
					}
					if (previous != null && nextCode < table.Length)
					{
						table[nextCode++] = dPN.Append(previous, entry[0]);
					}
					previous = entry;
				}
			}
		}
	}

	/// <summary>
	/// Returns a new array holding data followed by last; data itself is not changed.
	/// </summary>
	private static byte[] Append(byte[] data, byte last)
	{
		byte[] result = new byte[data.Length + 1];
		for (int k = 0; k < data.Length; k++)
		{
			result[k] = data[k];
		}
		result[data.Length] = last;
		return result;
	}
}
}
