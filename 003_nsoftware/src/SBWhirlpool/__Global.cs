// Written from its callers (the built-in hash function TElBuiltInHashFunction): the SBWhirlpool unit's functions are absent from
// the first commit (its context is there). Only the members called: Whirlpool (ISO/IEC 10118-3), state, buffer and the 256-bit
// bit counter in the context fields the hash function's Clone copies. The S-box is built from its 4-bit mini-boxes and the
// round tables from the circulant matrix cir(1, 1, 4, 1, 8, 5, 2, 9) over GF(2^8) mod x^8 + x^4 + x^3 + x^2 + 1.
namespace SBWhirlpool
{
	public static class __Global
	{
		static readonly ulong[][] T = new ulong[8][];
		static readonly ulong[] RC = new ulong[11];

		static __Global()
		{
			byte[] E = { 0x1, 0xB, 0x9, 0xC, 0xD, 0x6, 0xF, 0x3, 0xE, 0x8, 0x7, 0x4, 0xA, 0x2, 0x5, 0x0 };
			byte[] R = { 0x7, 0xC, 0xB, 0xD, 0xE, 0x4, 0x9, 0xF, 0x6, 0x3, 0x8, 0xA, 0x2, 0x5, 0x1, 0x0 };
			byte[] Ei = new byte[16];
			for (int i = 0; i < 16; i++) Ei[E[i]] = (byte)i;
			byte[] S = new byte[256];
			for (int u = 0; u < 256; u++)
			{
				int a = E[u >> 4], b = Ei[u & 15], c = R[a ^ b];
				S[u] = (byte)((E[a ^ c] << 4) | Ei[b ^ c]);
			}
			int[] Row = { 1, 1, 4, 1, 8, 5, 2, 9 };
			for (int k = 0; k < 8; k++) T[k] = new ulong[256];
			for (int x = 0; x < 256; x++)
			{
				ulong v = 0;
				for (int j = 0; j < 8; j++)
					v = (v << 8) | Mul(S[x], Row[j]);
				for (int k = 0; k < 8; k++)
					T[k][x] = k == 0 ? v : (v >> (8 * k)) | (v << (64 - 8 * k));
			}
			for (int r = 1; r <= 10; r++)
			{
				ulong c = 0;
				for (int j = 0; j < 8; j++)
					c |= (ulong)S[8 * (r - 1) + j] << (56 - 8 * j);
				RC[r] = c;
			}
		}

		static byte Mul(int a, int b)
		{
			int r = 0;
			while (b != 0)
			{
				if ((b & 1) != 0) r ^= a;
				a <<= 1;
				if ((a & 0x100) != 0) a ^= 0x11D;
				b >>= 1;
			}
			return (byte)r;
		}

		static ulong[] L(ulong[] K)
		{
			ulong[] N = new ulong[8];
			for (int i = 0; i < 8; i++)
			{
				ulong v = 0;
				for (int k = 0; k < 8; k++)
					v ^= T[k][(int)(K[(i - k) & 7] >> (56 - 8 * k)) & 0xFF];
				N[i] = v;
			}
			return N;
		}

		static void Compress(ref TWhirlpoolContext C)
		{
			ulong[] H = new ulong[8], B = new ulong[8], K = new ulong[8], St = new ulong[8];
			for (int i = 0; i < 8; i++)
			{
				H[i] = (ulong)C.State[i];
				ulong b = 0;
				for (int j = 0; j < 8; j++) b = (b << 8) | C.Buffer[8 * i + j];
				B[i] = b;
				K[i] = H[i];
				St[i] = b ^ K[i];
			}
			for (int r = 1; r <= 10; r++)
			{
				K = L(K);
				K[0] ^= RC[r];
				St = L(St);
				for (int i = 0; i < 8; i++) St[i] ^= K[i];
			}
			for (int i = 0; i < 8; i++)
				C.State[i] = (long)(H[i] ^ St[i] ^ B[i]);
		}

		public static void InitializeWhirlpool(ref TWhirlpoolContext Context)
		{
			Context.BitsHashed = new byte[32];
			Context.Buffer = new byte[64];
			Context.BufferSize = 0;
			Context.State = new long[8];
		}

		static void AddBits(ref TWhirlpoolContext Context, ulong Bits)
		{
			for (int i = 31; i >= 0 && Bits != 0; i--)
			{
				ulong s = Context.BitsHashed[i] + (Bits & 0xFF);
				Context.BitsHashed[i] = (byte)s;
				Bits = (Bits >> 8) + (s >> 8);
			}
		}

		public static void HashWhirlpool(ref TWhirlpoolContext Context, byte[] Buffer, uint StartIndex, uint Count)
		{
			AddBits(ref Context, (ulong)Count * 8);
			int Pos = (int)StartIndex, Left = (int)Count;
			while (Left > 0)
			{
				int n = System.Math.Min(Left, 64 - (int)Context.BufferSize);
				System.Array.Copy(Buffer, Pos, Context.Buffer, (int)Context.BufferSize, n);
				Context.BufferSize += (uint)n; Pos += n; Left -= n;
				if (Context.BufferSize == 64)
				{
					Compress(ref Context);
					Context.BufferSize = 0;
				}
			}
		}

		public static SBTypes.TMessageDigest512 FinalizeWhirlpool(ref TWhirlpoolContext Context)
		{
			int Used = (int)Context.BufferSize;
			Context.Buffer[Used++] = 0x80;
			if (Used > 32)
			{
				System.Array.Clear(Context.Buffer, Used, 64 - Used);
				Compress(ref Context);
				Used = 0;
			}
			System.Array.Clear(Context.Buffer, Used, 32 - Used);
			System.Array.Copy(Context.BitsHashed, 0, Context.Buffer, 32, 32);
			Compress(ref Context);
			byte[] D = new byte[64];
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 8; j++)
					D[8 * i + j] = (byte)((ulong)Context.State[i] >> (56 - 8 * j));
			return new SBTypes.TMessageDigest512 { Bytes = D };
		}
	}
}
