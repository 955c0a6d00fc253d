// Written from its callers (the built-in hash function TElBuiltInHashFunction): the SBSHA3 unit is absent from the first commit.
// Only the members called: SHA3-224/256/384/512 and SHAKE128/256 (FIPS 202). HashLength is the digest length in bytes (16/32 for
// SHAKE128/256, the security level), the rate is 200 - 2*HashLength bytes. The Keccak state lives in the context's A (25
// lanes) so that the hash function's Clone, which copies the context arrays element by element, copies a running hash.
namespace SBSHA3
{
	public struct TSHA3Context
	{
		public byte[] Buffer;
		public int BlockLen;
		public long Size;
		public int BufSize;
		public ulong[] A, B, C, D;
		public int HashLength;
	}

	public static class __Global
	{
		static readonly ulong[] RC = {
			0x0000000000000001UL, 0x0000000000008082UL, 0x800000000000808AUL, 0x8000000080008000UL, 0x000000000000808BUL, 0x0000000080000001UL,
			0x8000000080008081UL, 0x8000000000008009UL, 0x000000000000008AUL, 0x0000000000000088UL, 0x0000000080008009UL, 0x000000008000000AUL,
			0x000000008000808BUL, 0x800000000000008BUL, 0x8000000000008089UL, 0x8000000000008003UL, 0x8000000000008002UL, 0x8000000000000080UL,
			0x000000000000800AUL, 0x800000008000000AUL, 0x8000000080008081UL, 0x8000000000008080UL, 0x0000000080000001UL, 0x8000000080008008UL };
		static readonly int[] Rho = { 0, 1, 62, 28, 27, 36, 44, 6, 55, 20, 3, 10, 43, 25, 39, 41, 45, 15, 21, 8, 18, 2, 61, 56, 14 };

		static ulong Rol(ulong x, int n)
		{
			return n == 0 ? x : (x << n) | (x >> (64 - n));
		}

		static void KeccakF(ulong[] S)
		{
			ulong[] C = new ulong[5], T = new ulong[25];
			for (int r = 0; r < 24; r++)
			{
				for (int x = 0; x < 5; x++)
					C[x] = S[x] ^ S[x + 5] ^ S[x + 10] ^ S[x + 15] ^ S[x + 20];
				for (int x = 0; x < 5; x++)
				{
					ulong d = C[(x + 4) % 5] ^ Rol(C[(x + 1) % 5], 1);
					for (int y = 0; y < 25; y += 5)
						S[y + x] ^= d;
				}
				for (int x = 0; x < 5; x++)
					for (int y = 0; y < 5; y++)
						T[y + 5 * ((2 * x + 3 * y) % 5)] = Rol(S[x + 5 * y], Rho[x + 5 * y]);
				for (int y = 0; y < 25; y += 5)
					for (int x = 0; x < 5; x++)
						S[y + x] = T[y + x] ^ (~T[y + (x + 1) % 5] & T[y + (x + 2) % 5]);
				S[0] ^= RC[r];
			}
		}

		static void Absorb(ref TSHA3Context Context, byte[] Block, int Offset)
		{
			for (int i = 0; i < Context.BlockLen / 8; i++)
				Context.A[i] ^= System.BitConverter.ToUInt64(Block, Offset + 8 * i);
			KeccakF(Context.A);
		}

		public static void InitializeSHA3(ref TSHA3Context Context, int HashLength)
		{
			Context.HashLength = HashLength;
			Context.BlockLen = 200 - 2 * HashLength;
			Context.Buffer = new byte[Context.BlockLen];
			Context.Size = 0;
			Context.BufSize = 0;
			Context.A = new ulong[25];
			Context.B = new ulong[0]; Context.C = new ulong[0]; Context.D = new ulong[0];
		}

		public static void HashSHA3(ref TSHA3Context Context, byte[] Buffer, int StartIndex, int Count)
		{
			Context.Size += Count;
			while (Count > 0)
			{
				int n = System.Math.Min(Count, Context.BlockLen - Context.BufSize);
				System.Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, n);
				Context.BufSize += n; StartIndex += n; Count -= n;
				if (Context.BufSize == Context.BlockLen)
				{
					Absorb(ref Context, Context.Buffer, 0);
					Context.BufSize = 0;
				}
			}
		}

		static byte[] Finish(ref TSHA3Context Context, byte Domain, int Length)
		{
			System.Array.Clear(Context.Buffer, Context.BufSize, Context.BlockLen - Context.BufSize);
			Context.Buffer[Context.BufSize] ^= Domain;
			Context.Buffer[Context.BlockLen - 1] ^= 0x80;
			Absorb(ref Context, Context.Buffer, 0);
			byte[] Result = new byte[Length];
			for (int Done = 0; ; )
			{
				for (int i = 0; i < Context.BlockLen && Done < Length; i++, Done++)
					Result[Done] = (byte)(Context.A[i >> 3] >> ((i & 7) * 8));
				if (Done >= Length)
					break;
				KeccakF(Context.A);
			}
			return Result;
		}

		public static byte[] FinalizeSHA3(ref TSHA3Context Context)
		{
			return Finish(ref Context, 0x06, Context.HashLength);
		}

		public static byte[] FinalizeSHAKE(ref TSHA3Context Context, int Length)
		{
			return Finish(ref Context, 0x1F, Length);
		}

		public static byte[] HashSHA3(byte[] Buffer, int StartIndex, int Count, int HashLength)
		{
			TSHA3Context Ctx = new TSHA3Context();
			InitializeSHA3(ref Ctx, HashLength);
			HashSHA3(ref Ctx, Buffer, StartIndex, Count);
			return FinalizeSHA3(ref Ctx);
		}
	}
}
