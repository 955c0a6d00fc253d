/*
 * Implements the IDEA block function on big-endian 16-bit words. ExpandKey builds 52 subkeys,
 * InvertKey reorders them into the undoing schedule, and CipherBlock transforms one 8-byte block
 * in place with whichever schedule it is given. Multiplication is modulo 65537, with 0 standing
 * for 65536, and additions wrap modulo 65536.
 */
using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// IDEA encryption algorithm implementation.
	/// </summary>
	internal class IdeaCore : IdeaCipher
	{
		private static ushort ReadUInt16(byte[] input, int addr) {
			unchecked {
				return (ushort)((ushort)((input[(int)addr]) << 8) & 65280 | ((int)input[(int)addr + 1] & 255));
			}
		}
		
		private static void WriteUInt16(ushort val, byte[] output, int addr) {
			unchecked {
				output[(int)addr] = (byte)(val >> 8);
				output[(int)addr + 1] = (byte)val;
			}
		}
		
		internal static void ExpandKey(byte[] key, ushort[] keyExpanded) {
			unchecked
			{
				for (int i = 0; i < keyExpanded.Length; i++)
				{
					// A 16-byte key fills words 0–7 directly; each later word joins the low 7 bits
					// of one earlier word with the high 9 bits of another. Example: i=8 uses words
					// 1 and 2, and i=15 uses 0 and 1.
					if (i < key.Length / 2)
					{
						keyExpanded[(int)i] = ReadUInt16(key, i * 2);
					}
					else
					{
						uint temp1 = (uint)((ushort)keyExpanded[(int)((i + 1) % 8 != 0 ? i - 7 : i - 15)] & 65535);
						uint temp2 = (uint)((ushort)keyExpanded[(int)((i + 2) % 8 < 2 ? i - 14 : i - 6)] & 65535);

						keyExpanded[(int)i] = (ushort)((temp1 << 9 | (temp2 >> 7)) & 65535);
					}
				}
			}
		}

		internal static void InvertKey(byte[] key, ushort[] i3)
		{
			ushort[] keyExpanded = new ushort[52];
			int o3 = 0;

			ExpandKey(key, keyExpanded);

			// Subkeys are read front to back and written back to front. Multiply subkeys are
			// inverted, add subkeys are negated modulo 65536, and the two mixing subkeys per round
			// are copied unchanged.
			i3[48] = MultiplicativeInverse(keyExpanded[(int)(o3++)]);
			i3[49] = (ushort)(-keyExpanded[(int)(o3++)] & 65535);
			i3[50] = (ushort)(-keyExpanded[(int)(o3++)] & 65535);
			i3[51] = MultiplicativeInverse(keyExpanded[(int)(o3++)]);

			for (int i1 = 42; i1 >= 0; i1 -= 6)
			{
				i3[(int)(i1 + 4)] = keyExpanded[(int)(o3++)];
				i3[(int)(i1 + 5)] = keyExpanded[(int)(o3++)];
				i3[(int)(i1)] = MultiplicativeInverse(keyExpanded[(int)(o3++)]);

				// Inner rounds swap their two add subkeys; positions 1–2 and 49–50 keep their
				// order.
				if (i1 > 0) {
					i3[(int)(i1 + 2)] = (ushort)(-keyExpanded[(int)(o3++)] & 65535);
					i3[(int)(i1 + 1)] = (ushort)(-keyExpanded[(int)(o3++)] & 65535);
				}
				else {
					i3[1] = (ushort)(-keyExpanded[(int)(o3++)] & 65535);
					i3[2] = (ushort)(-keyExpanded[(int)(o3++)] & 65535);
				}
				i3[(int)(i1 + 3)] = MultiplicativeInverse(keyExpanded[(int)(o3++)]);
			}
		}

		internal static void CipherBlock(byte[] output, ushort[] i3) {
			ushort c0 = ReadUInt16(output, 0x0000);
			ushort c1 = ReadUInt16(output, 0x0002);
			ushort c2 = ReadUInt16(output, 0x0004);
			ushort c3 = ReadUInt16(output, 0x0006);

			int o3 = 0;
			
			unchecked
			{
				// Eight rounds of six subkeys use indices 0–47; the closing step uses 48–51 and
				// writes c2 before c1 to undo the last swap.
				for (int i1 = 8; i1 > 0; --i1)
				{
					c0 = Multiply(c0, i3[(int)(o3++)]);
					c1 = (ushort)(c1 + i3[(int)(o3++)] & 65535);
					c2 = (ushort)(c2 + i3[(int)(o3++)] & 65535);
					c3 = Multiply(c3, i3[(int)(o3++)]);

					ushort t1 = (ushort)(c0 ^ c2);
					t1 = Multiply(t1, i3[(int)(o3++)]);
					
					ushort t0 = (ushort)(t1 + (c1 ^ c3) & 65535);
					t0 = Multiply(t0, i3[(int)(o3++)]);

					t1 = (ushort)(t0 + t1 & 65535);
					c0 ^= t0;
					c3 ^= t1;
					t1 ^= c1;
					c1 = (ushort)(c2 ^ t0);
					c2 = t1;
				}
			}

			c0 = Multiply(c0, i3[(int)(o3++)]);
			WriteUInt16(c0, output, 0x0000);
			WriteUInt16((ushort)(c2 + i3[(int)(o3++)] & 65535), output, 0x0002);
			WriteUInt16((ushort)(c1 + i3[(int)(o3++)] & 65535), output, 0x0004);

			c3 = Multiply(c3, i3[(int)(o3)]);
			WriteUInt16(c3, output, 0x0006);
		}

		private static ushort Multiply(ushort x, ushort y) {
			unchecked
			{
				// Decrementing both makes val = (x'+1)(y'+1), so 0 counts as 65536; for 0·0 the
				// product 2^32 wraps to 0 and the result is 1.
				x = (ushort)((x & 65535) - 1 & 65535);
				y = (ushort)((y & 65535) - 1 & 65535);
				
				int val = (int)((x & 65535) * (y & 65535) + (x & 65535) + (y & 65535) + 1);
				x = (ushort)(val & 65535);
				y = (ushort)(val >>> 16 & 65535);

				// low − high, plus 1 when low ≤ high. Example: 0·2 gives low 0 and high 2, so the
				// result is 65535.
				int val1 = (int)((x & 65535) - (y & 65535));
				int val2 = (x & 65535) > (y & 65535) ? 0 : 1;

				x = (ushort)(val1 + val2 & 65535);
				
				return x;
			}
		}

		private static ushort MultiplicativeInverse(ushort value) {
			unchecked
			{
				int num = 65537;
				int num2 = (int)value & 65535;
				int num3 = 0;
				int num4 = 1;
				if (num2 <= 1)
				{
					return value;
				}
				// Extended Euclid on 65537; for 2, num4 ends at −32768 and is corrected to 32769.
				while (true)
				{
					int num5 = num % num2;
					int num6 = num / num2;
					if (num5 == 0)
					{
						break;
					}
					num = num2;
					num2 = num5;
					int num7 = num4;
					num4 = num3 - num6 * num4;
					num3 = num7;
				}
				if (num4 < 0)
				{
					num4 += 65537;
				}
				return (ushort)(num4 & 65535);
			}
		}
	}
}
