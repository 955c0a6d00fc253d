// Written from its callers (the built-in hash function): the SBSHA unit is absent from the first commit. SHA-1 (FIPS 180-4),
// the state held in the context fields the hash function's Clone copies.
using System;
using SBTypes;

namespace SBSHA
{
	public struct TSHA1Context
	{
		public long Size;
		public byte[] Buffer;
		public int BufSize;
		public uint A, B, C, D, E;
	}

	public static class __Global
	{
		public static void InitializeSHA1(out TSHA1Context Context)
		{
			Context.Size = 0;
			Context.Buffer = new byte[64];
			Context.BufSize = 0;
			Context.A = 0x67452301;
			Context.B = 0xEFCDAB89;
			Context.C = 0x98BADCFE;
			Context.D = 0x10325476;
			Context.E = 0xC3D2E1F0;
		}

		static uint Rol(uint x, int n) { return (x << n) | (x >> (32 - n)); }

		static void Block(ref TSHA1Context Context)
		{
			uint[] W = new uint[80];
			for (int i = 0; i < 16; i++)
				W[i] = (uint)(Context.Buffer[4 * i] << 24 | Context.Buffer[4 * i + 1] << 16 | Context.Buffer[4 * i + 2] << 8 | Context.Buffer[4 * i + 3]);
			for (int i = 16; i < 80; i++)
				W[i] = Rol(W[i - 3] ^ W[i - 8] ^ W[i - 14] ^ W[i - 16], 1);
			uint a = Context.A, b = Context.B, c = Context.C, d = Context.D, e = Context.E;
			for (int i = 0; i < 80; i++)
			{
				uint f, k;
				if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
				else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
				else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
				else { f = b ^ c ^ d; k = 0xCA62C1D6; }
				uint t = Rol(a, 5) + f + e + k + W[i];
				e = d; d = c; c = Rol(b, 30); b = a; a = t;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d; Context.E += e;
		}

		public static void HashSHA1(ref TSHA1Context Context, byte[] Buffer, uint StartIndex, uint Count)
		{
			for (uint i = 0; i < Count; i++)
			{
				Context.Buffer[Context.BufSize++] = Buffer[StartIndex + i];
				if (Context.BufSize == 64)
				{
					Block(ref Context);
					Context.BufSize = 0;
				}
			}
			Context.Size += Count;
		}

		public static void HashSHA1(ref TSHA1Context Context, byte[] Buffer, uint Count)
		{
			HashSHA1(ref Context, Buffer, 0, Count);
		}

		public static TMessageDigest160 FinalizeSHA1(ref TSHA1Context Context)
		{
			long Bits = Context.Size * 8;
			byte[] Pad = new byte[((Context.BufSize < 56) ? 56 : 120) - Context.BufSize + 8];
			Pad[0] = 0x80;
			for (int i = 0; i < 8; i++)
				Pad[Pad.Length - 1 - i] = (byte)(Bits >> (8 * i));
			HashSHA1(ref Context, Pad, (uint)Pad.Length);
			byte[] R = new byte[20];
			uint[] H = { Context.A, Context.B, Context.C, Context.D, Context.E };
			for (int i = 0; i < 20; i++)
				R[i] = (byte)(H[i >> 2] >> (24 - 8 * (i & 3)));
			return new TMessageDigest160 { Bytes = R };
		}

		/// <summary>One-shot SHA-1 of the whole Buffer.</summary>
		public static TMessageDigest160 HashSHA1(byte[] Buffer)
		{
			return HashSHA1(Buffer, (uint)(Buffer == null ? 0 : Buffer.Length));
		}

		/// <summary>One-shot SHA-1 of the first Count bytes of Buffer.</summary>
		public static TMessageDigest160 HashSHA1(byte[] Buffer, uint Count)
		{
			TSHA1Context Context;
			InitializeSHA1(out Context);
			HashSHA1(ref Context, Buffer, 0, Count);
			return FinalizeSHA1(ref Context);
		}
	}
}
