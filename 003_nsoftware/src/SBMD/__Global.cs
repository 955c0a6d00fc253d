// Written from its callers (the built-in hash function): the SBMD unit is absent from the first commit. MD2 (RFC 1319) and
// MD5 (RFC 1321), the state held in the context fields the hash function's Clone copies.
using System;
using SBTypes;

namespace SBMD
{
	public struct TMD2Context
	{
		public long Size;
		public byte[] Buffer;
		public int BufSize;
		public byte[] Checksum;
		public byte[] State;
	}

	public struct TMD5Context
	{
		public long Size;
		public byte[] Buffer;
		public int BufSize;
		public uint A, B, C, D;
	}

	public static class __Global
	{
		static readonly byte[] MD2S = BuildMD2S();

		/// <summary>The MD2 substitution table published in RFC 1319 (a permutation of 0..255 derived from the digits of pi).</summary>
		static byte[] BuildMD2S()
		{
			return new byte[] {
				41, 46, 67, 201, 162, 216, 124, 1, 61, 54, 84, 161, 236, 240, 6, 19, 98, 167, 5, 243, 192, 199, 115, 140, 152, 147, 43, 217, 188, 76, 130, 202,
				30, 155, 87, 60, 253, 212, 224, 22, 103, 66, 111, 24, 138, 23, 229, 18, 190, 78, 196, 214, 218, 158, 222, 73, 160, 251, 245, 142, 187, 47, 238, 122,
				169, 104, 121, 145, 21, 178, 7, 63, 148, 194, 16, 137, 11, 34, 95, 33, 128, 127, 93, 154, 90, 144, 50, 39, 53, 62, 204, 231, 191, 247, 151, 3,
				255, 25, 48, 179, 72, 165, 181, 209, 215, 94, 146, 42, 172, 86, 170, 198, 79, 184, 56, 210, 150, 164, 125, 182, 118, 252, 107, 226, 156, 116, 4, 241,
				69, 157, 112, 89, 100, 113, 135, 32, 134, 91, 207, 101, 230, 45, 168, 2, 27, 96, 37, 173, 174, 176, 185, 246, 28, 70, 97, 105, 52, 64, 126, 15,
				85, 71, 163, 35, 221, 81, 175, 58, 195, 92, 249, 206, 186, 197, 234, 38, 44, 83, 13, 110, 133, 40, 132, 9, 211, 223, 205, 244, 65, 129, 77, 82,
				106, 220, 55, 200, 108, 193, 171, 250, 36, 225, 123, 8, 12, 189, 177, 74, 120, 136, 149, 139, 227, 99, 232, 109, 233, 203, 213, 254, 59, 0, 29, 57,
				242, 239, 183, 14, 102, 88, 208, 228, 166, 119, 114, 248, 235, 117, 75, 10, 49, 68, 80, 180, 143, 237, 31, 26, 219, 153, 141, 51, 159, 17, 131, 20 };
		}

		public static void InitializeMD2(ref TMD2Context Context)
		{
			Context.Size = 0;
			Context.Buffer = new byte[16];
			Context.BufSize = 0;
			Context.Checksum = new byte[16];
			Context.State = new byte[16];
		}

		static void MD2Block(ref TMD2Context Context, byte[] Block, int Index)
		{
			byte[] X = new byte[48];
			Array.Copy(Context.State, X, 16);
			for (int i = 0; i < 16; i++)
			{
				X[16 + i] = Block[Index + i];
				X[32 + i] = (byte)(Context.State[i] ^ Block[Index + i]);
			}
			int t = 0;
			for (int j = 0; j < 18; j++)
			{
				for (int k = 0; k < 48; k++)
					t = X[k] ^= MD2S[t];
				t = (t + j) & 0xff;
			}
			Array.Copy(X, Context.State, 16);
			int L = Context.Checksum[15];
			for (int i = 0; i < 16; i++)
				L = Context.Checksum[i] ^= MD2S[Block[Index + i] ^ L];
		}

		public static void HashMD2(ref TMD2Context Context, byte[] Buffer, int StartIndex, int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				Context.Buffer[Context.BufSize++] = Buffer[StartIndex + i];
				if (Context.BufSize == 16)
				{
					MD2Block(ref Context, Context.Buffer, 0);
					Context.BufSize = 0;
				}
			}
			Context.Size += Count;
		}

		public static TMessageDigest128 FinalizeMD2(ref TMD2Context Context)
		{
			int Pad = 16 - Context.BufSize;
			byte[] Padding = new byte[Pad];
			for (int i = 0; i < Pad; i++)
				Padding[i] = (byte)Pad;
			HashMD2(ref Context, Padding, 0, Pad);
			byte[] Sum = (byte[])Context.Checksum.Clone();
			HashMD2(ref Context, Sum, 0, 16);
			return new TMessageDigest128 { Bytes = (byte[])Context.State.Clone() };
		}

		static readonly int[] MD5Shift = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };
		static readonly uint[] MD5K = BuildMD5K();

		static uint[] BuildMD5K()
		{
			uint[] K = new uint[64];
			for (int i = 0; i < 64; i++)
				K[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
			return K;
		}

		public static void InitializeMD5(ref TMD5Context Context)
		{
			Context.Size = 0;
			Context.Buffer = new byte[64];
			Context.BufSize = 0;
			Context.A = 0x67452301;
			Context.B = 0xefcdab89;
			Context.C = 0x98badcfe;
			Context.D = 0x10325476;
		}

		static uint Rol(uint x, int n) { return (x << n) | (x >> (32 - n)); }

		static void MD5Block(ref TMD5Context Context, byte[] Block, int Index)
		{
			uint[] M = new uint[16];
			for (int i = 0; i < 16; i++)
				M[i] = BitConverter.ToUInt32(Block, Index + 4 * i);
			uint a = Context.A, b = Context.B, c = Context.C, d = Context.D;
			for (int i = 0; i < 64; i++)
			{
				uint f;
				int g;
				if (i < 16) { f = (b & c) | (~b & d); g = i; }
				else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) & 15; }
				else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) & 15; }
				else { f = c ^ (b | ~d); g = (7 * i) & 15; }
				uint t = d;
				d = c;
				c = b;
				b = b + Rol(a + f + MD5K[i] + M[g], MD5Shift[(i >> 4) * 4 + (i & 3)]);
				a = t;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d;
		}

		public static void HashMD5(ref TMD5Context Context, byte[] Buffer, uint Count)
		{
			for (uint i = 0; i < Count; i++)
			{
				Context.Buffer[Context.BufSize++] = Buffer[i];
				if (Context.BufSize == 64)
				{
					MD5Block(ref Context, Context.Buffer, 0);
					Context.BufSize = 0;
				}
			}
			Context.Size += Count;
		}

		public static TMessageDigest128 FinalizeMD5(ref TMD5Context Context)
		{
			long Bits = Context.Size * 8;
			byte[] Pad = new byte[((Context.BufSize < 56) ? 56 : 120) - Context.BufSize + 8];
			Pad[0] = 0x80;
			for (int i = 0; i < 8; i++)
				Pad[Pad.Length - 8 + i] = (byte)(Bits >> (8 * i));
			HashMD5(ref Context, Pad, (uint)Pad.Length);
			byte[] R = new byte[16];
			BitConverter.GetBytes(Context.A).CopyTo(R, 0);
			BitConverter.GetBytes(Context.B).CopyTo(R, 4);
			BitConverter.GetBytes(Context.C).CopyTo(R, 8);
			BitConverter.GetBytes(Context.D).CopyTo(R, 12);
			return new TMessageDigest128 { Bytes = R };
		}

		/// <summary>One-shot MD5 of the first Count bytes of Buffer.</summary>
		public static TMessageDigest128 HashMD5(byte[] Buffer, uint Count)
		{
			TMD5Context Context = default(TMD5Context);
			InitializeMD5(ref Context);
			HashMD5(ref Context, Buffer, Count);
			return FinalizeMD5(ref Context);
		}

		public static TMessageDigest128 HashMD5(byte[] Buffer)
		{
			return HashMD5(Buffer, (uint)(Buffer == null ? 0 : Buffer.Length));
		}
	}
}
