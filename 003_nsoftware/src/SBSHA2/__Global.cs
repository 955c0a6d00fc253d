// Written from its callers (the built-in hash function): the SBSHA2 unit is absent from the first commit. SHA-224/256 and
// SHA-384/512 (FIPS 180-4), the state held in the context fields the hash function's Clone copies. The round constants and
// initial values are computed as the standard defines them (fractional parts of square and cube roots of the first primes).
using System;
using System.Numerics;
using SBTypes;

namespace SBSHA2
{
	public struct TSHA256Context
	{
		public byte[] Buffer;
		public long Size;
		public int BufSize;
		public uint A, B, C, D, E, F, G, H;
	}

	public struct TSHA512Context
	{
		public byte[] Buffer;
		public long Size;
		public int BufSize;
		public ulong A, B, C, D, E, F, G, H;
	}

	public static class __Global
	{
		static readonly int[] Primes = FirstPrimes(80);
		/// <summary>The first 64 bits of the fractional part of the cube roots of the first 80 primes.</summary>
		static readonly ulong[] K512 = RootFractions(3, 0, 80);
		static readonly uint[] K256 = High32(K512, 64);
		/// <summary>The first 64 bits of the fractional part of the square roots of the first 8 primes (SHA-512 IV) and of
		/// the 9th to 16th (SHA-384 IV; SHA-224 takes their low 32 bits, SHA-256 the high 32 bits of the SHA-512 IV).</summary>
		static readonly ulong[] IV512 = RootFractions(2, 0, 8);
		static readonly ulong[] IV384 = RootFractions(2, 8, 8);

		static int[] FirstPrimes(int n)
		{
			int[] R = new int[n];
			for (int c = 2, k = 0; k < n; c++)
			{
				bool p = true;
				for (int d = 2; d * d <= c; d++)
					if (c % d == 0) { p = false; break; }
				if (p)
					R[k++] = c;
			}
			return R;
		}

		static BigInteger IRoot(BigInteger x, int n)
		{
			BigInteger r = new BigInteger(Math.Pow((double)x, 1.0 / n));
			for (;;)
			{
				BigInteger y = ((n - 1) * r + x / BigInteger.Pow(r, n - 1)) / n;
				if (BigInteger.Abs(y - r) <= 1)
				{
					r = BigInteger.Min(r, y);
					while (BigInteger.Pow(r + 1, n) <= x) r++;
					while (BigInteger.Pow(r, n) > x) r--;
					return r;
				}
				r = y;
			}
		}

		static ulong[] RootFractions(int n, int first, int count)
		{
			ulong[] R = new ulong[count];
			for (int i = 0; i < count; i++)
				R[i] = (ulong)(IRoot(new BigInteger(Primes[first + i]) << (64 * n), n) & ulong.MaxValue);
			return R;
		}

		static uint[] High32(ulong[] V, int count)
		{
			uint[] R = new uint[count];
			for (int i = 0; i < count; i++)
				R[i] = (uint)(V[i] >> 32);
			return R;
		}

		static uint Ror(uint x, int n) { return (x >> n) | (x << (32 - n)); }
		static ulong Ror(ulong x, int n) { return (x >> n) | (x << (64 - n)); }

		static void Set256(ref TSHA256Context Context, uint[] IV)
		{
			Context.Buffer = new byte[64];
			Context.Size = 0;
			Context.BufSize = 0;
			Context.A = IV[0]; Context.B = IV[1]; Context.C = IV[2]; Context.D = IV[3];
			Context.E = IV[4]; Context.F = IV[5]; Context.G = IV[6]; Context.H = IV[7];
		}

		public static void InitializeSHA224(ref TSHA256Context Context)
		{
			uint[] IV = new uint[8];
			for (int i = 0; i < 8; i++)
				IV[i] = (uint)IV384[i];
			Set256(ref Context, IV);
		}

		public static void InitializeSHA256(ref TSHA256Context Context)
		{
			Set256(ref Context, High32(IV512, 8));
		}

		static void Block256(ref TSHA256Context Context)
		{
			uint[] W = new uint[64];
			byte[] b = Context.Buffer;
			for (int i = 0; i < 16; i++)
				W[i] = (uint)(b[4 * i] << 24 | b[4 * i + 1] << 16 | b[4 * i + 2] << 8 | b[4 * i + 3]);
			for (int i = 16; i < 64; i++)
			{
				uint s0 = Ror(W[i - 15], 7) ^ Ror(W[i - 15], 18) ^ (W[i - 15] >> 3);
				uint s1 = Ror(W[i - 2], 17) ^ Ror(W[i - 2], 19) ^ (W[i - 2] >> 10);
				W[i] = W[i - 16] + s0 + W[i - 7] + s1;
			}
			uint a = Context.A, bb = Context.B, c = Context.C, d = Context.D, e = Context.E, f = Context.F, g = Context.G, h = Context.H;
			for (int i = 0; i < 64; i++)
			{
				uint t1 = h + (Ror(e, 6) ^ Ror(e, 11) ^ Ror(e, 25)) + ((e & f) ^ (~e & g)) + K256[i] + W[i];
				uint t2 = (Ror(a, 2) ^ Ror(a, 13) ^ Ror(a, 22)) + ((a & bb) ^ (a & c) ^ (bb & c));
				h = g; g = f; f = e; e = d + t1; d = c; c = bb; bb = a; a = t1 + t2;
			}
			Context.A += a; Context.B += bb; Context.C += c; Context.D += d;
			Context.E += e; Context.F += f; Context.G += g; Context.H += h;
		}

		public static void HashSHA256(ref TSHA256Context Context, byte[] Buffer, int StartIndex, uint Count)
		{
			for (uint i = 0; i < Count; i++)
			{
				Context.Buffer[Context.BufSize++] = Buffer[StartIndex + i];
				if (Context.BufSize == 64)
				{
					Block256(ref Context);
					Context.BufSize = 0;
				}
			}
			Context.Size += Count;
		}

		public static void HashSHA224(ref TSHA256Context Context, byte[] Buffer, int StartIndex, uint Count)
		{
			HashSHA256(ref Context, Buffer, StartIndex, Count);
		}

		static byte[] Final256(ref TSHA256Context Context, int Length)
		{
			long Bits = Context.Size * 8;
			byte[] Pad = new byte[((Context.BufSize < 56) ? 56 : 120) - Context.BufSize + 8];
			Pad[0] = 0x80;
			for (int i = 0; i < 8; i++)
				Pad[Pad.Length - 1 - i] = (byte)(Bits >> (8 * i));
			HashSHA256(ref Context, Pad, 0, (uint)Pad.Length);
			uint[] H = { Context.A, Context.B, Context.C, Context.D, Context.E, Context.F, Context.G, Context.H };
			byte[] R = new byte[Length];
			for (int i = 0; i < Length; i++)
				R[i] = (byte)(H[i >> 2] >> (24 - 8 * (i & 3)));
			return R;
		}

		public static TMessageDigest224 FinalizeSHA224(ref TSHA256Context Context)
		{
			return new TMessageDigest224 { Bytes = Final256(ref Context, 28) };
		}

		public static TMessageDigest256 FinalizeSHA256(ref TSHA256Context Context)
		{
			return new TMessageDigest256 { Bytes = Final256(ref Context, 32) };
		}

		static void Set512(ref TSHA512Context Context, ulong[] IV)
		{
			Context.Buffer = new byte[128];
			Context.Size = 0;
			Context.BufSize = 0;
			Context.A = IV[0]; Context.B = IV[1]; Context.C = IV[2]; Context.D = IV[3];
			Context.E = IV[4]; Context.F = IV[5]; Context.G = IV[6]; Context.H = IV[7];
		}

		public static void InitializeSHA384(ref TSHA512Context Context)
		{
			Set512(ref Context, IV384);
		}

		public static void InitializeSHA512(ref TSHA512Context Context)
		{
			Set512(ref Context, IV512);
		}

		static void Block512(ref TSHA512Context Context)
		{
			ulong[] W = new ulong[80];
			byte[] b = Context.Buffer;
			for (int i = 0; i < 16; i++)
			{
				ulong w = 0;
				for (int j = 0; j < 8; j++)
					w = (w << 8) | b[8 * i + j];
				W[i] = w;
			}
			for (int i = 16; i < 80; i++)
			{
				ulong s0 = Ror(W[i - 15], 1) ^ Ror(W[i - 15], 8) ^ (W[i - 15] >> 7);
				ulong s1 = Ror(W[i - 2], 19) ^ Ror(W[i - 2], 61) ^ (W[i - 2] >> 6);
				W[i] = W[i - 16] + s0 + W[i - 7] + s1;
			}
			ulong a = Context.A, bb = Context.B, c = Context.C, d = Context.D, e = Context.E, f = Context.F, g = Context.G, h = Context.H;
			for (int i = 0; i < 80; i++)
			{
				ulong t1 = h + (Ror(e, 14) ^ Ror(e, 18) ^ Ror(e, 41)) + ((e & f) ^ (~e & g)) + K512[i] + W[i];
				ulong t2 = (Ror(a, 28) ^ Ror(a, 34) ^ Ror(a, 39)) + ((a & bb) ^ (a & c) ^ (bb & c));
				h = g; g = f; f = e; e = d + t1; d = c; c = bb; bb = a; a = t1 + t2;
			}
			Context.A += a; Context.B += bb; Context.C += c; Context.D += d;
			Context.E += e; Context.F += f; Context.G += g; Context.H += h;
		}

		public static void HashSHA512(ref TSHA512Context Context, byte[] Buffer, int StartIndex, uint Count)
		{
			for (uint i = 0; i < Count; i++)
			{
				Context.Buffer[Context.BufSize++] = Buffer[StartIndex + i];
				if (Context.BufSize == 128)
				{
					Block512(ref Context);
					Context.BufSize = 0;
				}
			}
			Context.Size += Count;
		}

		public static void HashSHA384(ref TSHA512Context Context, byte[] Buffer, int StartIndex, uint Count)
		{
			HashSHA512(ref Context, Buffer, StartIndex, Count);
		}

		static byte[] Final512(ref TSHA512Context Context, int Length)
		{
			long Bits = Context.Size * 8;
			byte[] Pad = new byte[((Context.BufSize < 112) ? 112 : 240) - Context.BufSize + 16];
			Pad[0] = 0x80;
			for (int i = 0; i < 8; i++)
				Pad[Pad.Length - 1 - i] = (byte)(Bits >> (8 * i));
			HashSHA512(ref Context, Pad, 0, (uint)Pad.Length);
			ulong[] H = { Context.A, Context.B, Context.C, Context.D, Context.E, Context.F, Context.G, Context.H };
			byte[] R = new byte[Length];
			for (int i = 0; i < Length; i++)
				R[i] = (byte)(H[i >> 3] >> (56 - 8 * (i & 7)));
			return R;
		}

		public static TMessageDigest384 FinalizeSHA384(ref TSHA512Context Context)
		{
			return new TMessageDigest384 { Bytes = Final512(ref Context, 48) };
		}

		public static TMessageDigest512 FinalizeSHA512(ref TSHA512Context Context)
		{
			return new TMessageDigest512 { Bytes = Final512(ref Context, 64) };
		}

		public static TMessageDigest224 HashSHA224(byte[] Buffer, int StartIndex, uint Count)
		{
			TSHA256Context C = default(TSHA256Context);
			InitializeSHA224(ref C);
			HashSHA256(ref C, Buffer, StartIndex, Count);
			return FinalizeSHA224(ref C);
		}

		public static TMessageDigest256 HashSHA256(byte[] Buffer)
		{
			return HashSHA256(Buffer, 0, (uint)(Buffer == null ? 0 : Buffer.Length));
		}

		public static TMessageDigest256 HashSHA256(byte[] Buffer, int StartIndex, uint Count)
		{
			TSHA256Context C = default(TSHA256Context);
			InitializeSHA256(ref C);
			HashSHA256(ref C, Buffer, StartIndex, Count);
			return FinalizeSHA256(ref C);
		}

		public static TMessageDigest384 HashSHA384(byte[] Buffer, int StartIndex, uint Count)
		{
			TSHA512Context C = default(TSHA512Context);
			InitializeSHA384(ref C);
			HashSHA512(ref C, Buffer, StartIndex, Count);
			return FinalizeSHA384(ref C);
		}

		public static TMessageDigest512 HashSHA512(byte[] Buffer, int StartIndex, uint Count)
		{
			TSHA512Context C = default(TSHA512Context);
			InitializeSHA512(ref C);
			HashSHA512(ref C, Buffer, StartIndex, Count);
			return FinalizeSHA512(ref C);
		}
	}
}
