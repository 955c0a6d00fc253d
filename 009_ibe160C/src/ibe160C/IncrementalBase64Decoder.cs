/*
 * Decodes base64 text that arrives in pieces: each call to b maps the given bytes through a static
 * table to 6-bit values, skips any byte the table rejects, and turns every complete group of four
 * values into up to three output bytes. An incomplete group is kept in the instance fields and
 * finished by the next call, so one decoder must be used for exactly one stream and fed its bytes
 * in order.
 */
using nsoftware.InEDI;

namespace ibe160C
{
	#pragma warning disable 1591

	internal sealed class IncrementalBase64Decoder
	{
		/// <summary>
		/// Lookup table indexed by input byte value: 0 to 63 for data values, 99 for the padding
		/// marker and -1 for bytes that are ignored. Bytes of 128 and above fall outside it and are
		/// also ignored.
		/// </summary>
		private static sbyte[] s_decodeMap;
		private static int s_decodeMapLength;
		/// <summary>
		/// The static constructor fills all 128 entries in order, so each entry sits at the index
		/// given in its trailing comment.
		/// </summary>
		static IncrementalBase64Decoder()
		{
			s_decodeMap = new sbyte[128];
			s_decodeMapLength = s_decodeMap.Length;

			int _decodeMapPos = 0;
			s_decodeMap[_decodeMapPos++] = -1; // 0x00
			s_decodeMap[_decodeMapPos++] = -1; // 0x01
			s_decodeMap[_decodeMapPos++] = -1; // 0x02
			s_decodeMap[_decodeMapPos++] = -1; // 0x03
			s_decodeMap[_decodeMapPos++] = -1; // 0x04
			s_decodeMap[_decodeMapPos++] = -1; // 0x05
			s_decodeMap[_decodeMapPos++] = -1; // 0x06
			s_decodeMap[_decodeMapPos++] = -1; // 0x07
			s_decodeMap[_decodeMapPos++] = -1; // 0x08
			s_decodeMap[_decodeMapPos++] = -1; // 0x09
			s_decodeMap[_decodeMapPos++] = -1; // 0x0a
			s_decodeMap[_decodeMapPos++] = -1; // 0x0b
			s_decodeMap[_decodeMapPos++] = -1; // 0x0c
			s_decodeMap[_decodeMapPos++] = -1; // 0x0d
			s_decodeMap[_decodeMapPos++] = -1; // 0x0e
			s_decodeMap[_decodeMapPos++] = -1; // 0x0f
			s_decodeMap[_decodeMapPos++] = -1; // 0x10
			s_decodeMap[_decodeMapPos++] = -1; // 0x11
			s_decodeMap[_decodeMapPos++] = -1; // 0x12
			s_decodeMap[_decodeMapPos++] = -1; // 0x13
			s_decodeMap[_decodeMapPos++] = -1; // 0x14
			s_decodeMap[_decodeMapPos++] = -1; // 0x15
			s_decodeMap[_decodeMapPos++] = -1; // 0x16
			s_decodeMap[_decodeMapPos++] = -1; // 0x17
			s_decodeMap[_decodeMapPos++] = -1; // 0x18
			s_decodeMap[_decodeMapPos++] = -1; // 0x19
			s_decodeMap[_decodeMapPos++] = -1; // 0x1a
			s_decodeMap[_decodeMapPos++] = -1; // 0x1b
			s_decodeMap[_decodeMapPos++] = -1; // 0x1c
			s_decodeMap[_decodeMapPos++] = -1; // 0x1d
			s_decodeMap[_decodeMapPos++] = -1; // 0x1e
			s_decodeMap[_decodeMapPos++] = -1; // 0x1f
			s_decodeMap[_decodeMapPos++] = -1; // 0x20
			s_decodeMap[_decodeMapPos++] = -1; // 0x21
			s_decodeMap[_decodeMapPos++] = -1; // 0x22
			s_decodeMap[_decodeMapPos++] = -1; // 0x23
			s_decodeMap[_decodeMapPos++] = -1; // 0x24
			s_decodeMap[_decodeMapPos++] = -1; // 0x25
			s_decodeMap[_decodeMapPos++] = -1; // 0x26
			s_decodeMap[_decodeMapPos++] = -1; // 0x27
			s_decodeMap[_decodeMapPos++] = -1; // 0x28
			s_decodeMap[_decodeMapPos++] = -1; // 0x29
			s_decodeMap[_decodeMapPos++] = -1; // 0x2a
			s_decodeMap[_decodeMapPos++] = 62; // 0x2b
			s_decodeMap[_decodeMapPos++] = -1; // 0x2c
			s_decodeMap[_decodeMapPos++] = -1; // 0x2d
			s_decodeMap[_decodeMapPos++] = -1; // 0x2e
			s_decodeMap[_decodeMapPos++] = 63; // 0x2f
			s_decodeMap[_decodeMapPos++] = 52; // 0x30
			s_decodeMap[_decodeMapPos++] = 53; // 0x31
			s_decodeMap[_decodeMapPos++] = 54; // 0x32
			s_decodeMap[_decodeMapPos++] = 55; // 0x33
			s_decodeMap[_decodeMapPos++] = 56; // 0x34
			s_decodeMap[_decodeMapPos++] = 57; // 0x35
			s_decodeMap[_decodeMapPos++] = 58; // 0x36
			s_decodeMap[_decodeMapPos++] = 59; // 0x37
			s_decodeMap[_decodeMapPos++] = 60; // 0x38
			s_decodeMap[_decodeMapPos++] = 61; // 0x39
			s_decodeMap[_decodeMapPos++] = -1; // 0x3a
			s_decodeMap[_decodeMapPos++] = -1; // 0x3b
			s_decodeMap[_decodeMapPos++] = -1; // 0x3c
			// The value 99 is outside the 0 to 63 data range, which lets b tell padding apart from
			// data when it inspects the last two slots of a group.
			s_decodeMap[_decodeMapPos++] = 99; // 0x3d
			s_decodeMap[_decodeMapPos++] = -1; // 0x3e
			s_decodeMap[_decodeMapPos++] = -1; // 0x3f
			s_decodeMap[_decodeMapPos++] = -1; // 0x40
			s_decodeMap[_decodeMapPos++] = 0; // 0x41
			s_decodeMap[_decodeMapPos++] = 1; // 0x42
			s_decodeMap[_decodeMapPos++] = 2; // 0x43
			s_decodeMap[_decodeMapPos++] = 3; // 0x44
			s_decodeMap[_decodeMapPos++] = 4; // 0x45
			s_decodeMap[_decodeMapPos++] = 5; // 0x46
			s_decodeMap[_decodeMapPos++] = 6; // 0x47
			s_decodeMap[_decodeMapPos++] = 7; // 0x48
			s_decodeMap[_decodeMapPos++] = 8; // 0x49
			s_decodeMap[_decodeMapPos++] = 9; // 0x4a
			s_decodeMap[_decodeMapPos++] = 10; // 0x4b
			s_decodeMap[_decodeMapPos++] = 11; // 0x4c
			s_decodeMap[_decodeMapPos++] = 12; // 0x4d
			s_decodeMap[_decodeMapPos++] = 13; // 0x4e
			s_decodeMap[_decodeMapPos++] = 14; // 0x4f
			s_decodeMap[_decodeMapPos++] = 15; // 0x50
			s_decodeMap[_decodeMapPos++] = 16; // 0x51
			s_decodeMap[_decodeMapPos++] = 17; // 0x52
			s_decodeMap[_decodeMapPos++] = 18; // 0x53
			s_decodeMap[_decodeMapPos++] = 19; // 0x54
			s_decodeMap[_decodeMapPos++] = 20; // 0x55
			s_decodeMap[_decodeMapPos++] = 21; // 0x56
			s_decodeMap[_decodeMapPos++] = 22; // 0x57
			s_decodeMap[_decodeMapPos++] = 23; // 0x58
			s_decodeMap[_decodeMapPos++] = 24; // 0x59
			s_decodeMap[_decodeMapPos++] = 25; // 0x5a
			s_decodeMap[_decodeMapPos++] = -1; // 0x5b
			s_decodeMap[_decodeMapPos++] = -1; // 0x5c
			s_decodeMap[_decodeMapPos++] = -1; // 0x5d
			s_decodeMap[_decodeMapPos++] = -1; // 0x5e
			s_decodeMap[_decodeMapPos++] = -1; // 0x5f
			s_decodeMap[_decodeMapPos++] = -1; // 0x60
			s_decodeMap[_decodeMapPos++] = 26; // 0x61
			s_decodeMap[_decodeMapPos++] = 27; // 0x62
			s_decodeMap[_decodeMapPos++] = 28; // 0x63
			s_decodeMap[_decodeMapPos++] = 29; // 0x64
			s_decodeMap[_decodeMapPos++] = 30; // 0x65
			s_decodeMap[_decodeMapPos++] = 31; // 0x66
			s_decodeMap[_decodeMapPos++] = 32; // 0x67
			s_decodeMap[_decodeMapPos++] = 33; // 0x68
			s_decodeMap[_decodeMapPos++] = 34; // 0x69
			s_decodeMap[_decodeMapPos++] = 35; // 0x6a
			s_decodeMap[_decodeMapPos++] = 36; // 0x6b
			s_decodeMap[_decodeMapPos++] = 37; // 0x6c
			s_decodeMap[_decodeMapPos++] = 38; // 0x6d
			s_decodeMap[_decodeMapPos++] = 39; // 0x6e
			s_decodeMap[_decodeMapPos++] = 40; // 0x6f
			s_decodeMap[_decodeMapPos++] = 41; // 0x70
			s_decodeMap[_decodeMapPos++] = 42; // 0x71
			s_decodeMap[_decodeMapPos++] = 43; // 0x72
			s_decodeMap[_decodeMapPos++] = 44; // 0x73
			s_decodeMap[_decodeMapPos++] = 45; // 0x74
			s_decodeMap[_decodeMapPos++] = 46; // 0x75
			s_decodeMap[_decodeMapPos++] = 47; // 0x76
			s_decodeMap[_decodeMapPos++] = 48; // 0x77
			s_decodeMap[_decodeMapPos++] = 49; // 0x78
			s_decodeMap[_decodeMapPos++] = 50; // 0x79
			s_decodeMap[_decodeMapPos++] = 51; // 0x7a

		}

		/// <summary>
		/// Holds the table values of the current group of four. With bytesInBuf it survives between
		/// calls, so a group split across two calls is completed by the second call instead of
		/// being lost.
		/// </summary>
		private sbyte[] decodeBuffer = new sbyte[4];
		private int bytesInBuf = 0;

		public IncrementalBase64Decoder()
		{
		}

		/// <summary>
		/// Decodes len bytes of d starting at s and returns only the bytes finished in this call.
		/// For example, eight data values give six bytes, while five give three bytes and leave one
		/// value waiting in decodeBuffer. Empty input returns an empty array.
		/// </summary>
		public byte[] b(byte[] d, int s, int len)
		{
			int orig_len = len + s;

			ByteBuffer outputATArray = new ByteBuffer();

			int i = s;
			while (i < orig_len)
			{
				while (bytesInBuf < 4 && i < orig_len)
				{

					// Line breaks, spaces and other bytes outside the alphabet are dropped here
					// without taking a slot, so wrapped base64 lines decode the same as one
					// unbroken line.
					if (d[i] < s_decodeMapLength && s_decodeMap[d[i]] >= 0)
					{
						decodeBuffer[bytesInBuf++] = s_decodeMap[d[i]];
					}

					i++;
				}
				if (bytesInBuf >= 4)
				{   // Should have something to decode

					// Picks how many bytes the group yields: padding in both the third and fourth
					// slots gives one byte, padding only in the fourth gives two, and otherwise
					// three. For example, the values 19, 22, 5 and 46 give (19<<2)|(22>>4) = 77,
					// ((22<<4)|(5>>2)) & 0xff = 97 and ((5<<6)|46) & 0xff = 110.
					switch ((decodeBuffer[3] == 99) ? (decodeBuffer[2] == 99) ? 1 : 2 : 3)
					{
						case 1:
							outputATArray.U((byte)(((decodeBuffer[0] << 2) | (decodeBuffer[1] >> 4)) & 0xff));
							break;
						case 2:
							outputATArray.U((byte)(((decodeBuffer[0] << 2) | (decodeBuffer[1] >> 4)) & 0xff));
							outputATArray.U((byte)(((decodeBuffer[1] << 4) | (decodeBuffer[2] >> 2)) & 0xff));
							break;
						case 3:
							outputATArray.U((byte)(((decodeBuffer[0] << 2) | (decodeBuffer[1] >> 4)) & 0xff));
							outputATArray.U((byte)(((decodeBuffer[1] << 4) | (decodeBuffer[2] >> 2)) & 0xff));
							// The & 0xff mask drops the high bits that the shifts carry over from
							// the earlier value, so only the low eight bits of each combination
							// are kept.
							outputATArray.U((byte)(((decodeBuffer[2] << 6) | (byte)decodeBuffer[3]) & 0xff));
							break;
					}
					// The group is reset only after a full group has been decoded. A partial group
					// stays in place for the next call.
					bytesInBuf = 0;
				}
			}
			return outputATArray.S();
		}
	}
}
