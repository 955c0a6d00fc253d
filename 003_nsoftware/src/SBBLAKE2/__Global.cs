// Written from its callers (the built-in hash function TElBuiltInHashFunction): the SBBLAKE2 unit's functions and BLAKE2b context
// are absent from the first commit (the BLAKE2s context is there). Only the members called: BLAKE2s and BLAKE2b (RFC 7693),
// keyed or not, with their state in the context fields the hash function's Clone copies.
namespace SBBLAKE2
{
	public struct TBlake2BContext
	{
		public byte[] Buffer;
		public ulong[] H;
		public ulong[] T;
		public int HashLength;
		public int BlockLen;
		public int BufSize;
	}

	public static class __Global
	{
		static readonly uint[] IV32 = { 0x6A09E667, 0xBB67AE85, 0x3C6EF372, 0xA54FF53A, 0x510E527F, 0x9B05688C, 0x1F83D9AB, 0x5BE0CD19 };
		static readonly ulong[] IV64 = { 0x6A09E667F3BCC908UL, 0xBB67AE8584CAA73BUL, 0x3C6EF372FE94F82BUL, 0xA54FF53A5F1D36F1UL,
			0x510E527FADE682D1UL, 0x9B05688C2B3E6C1FUL, 0x1F83D9ABFB41BD6BUL, 0x5BE0CD19137E2179UL };
		static readonly byte[,] Sigma = {
			{ 0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15 }, { 14,10,4,8,9,15,13,6,1,12,0,2,11,7,5,3 }, { 11,8,12,0,5,2,15,13,10,14,3,6,7,1,9,4 },
			{ 7,9,3,1,13,12,11,14,2,6,5,10,4,0,15,8 }, { 9,0,5,7,2,4,10,15,14,1,11,12,6,8,3,13 }, { 2,12,6,10,0,11,8,3,4,13,7,5,15,14,1,9 },
			{ 12,5,1,15,14,13,4,10,0,7,6,3,9,2,8,11 }, { 13,11,7,14,12,1,3,9,5,0,15,4,8,6,2,10 }, { 6,15,14,9,11,3,0,8,12,2,13,7,1,4,10,5 },
			{ 10,2,8,4,7,6,1,5,15,11,9,14,3,12,13,0 } };

		static uint R32(uint x, int n) { return (x >> n) | (x << (32 - n)); }
		static ulong R64(ulong x, int n) { return (x >> n) | (x << (64 - n)); }

		static void CompressS(ref TBlake2SContext C, bool Last)
		{
			uint[] m = new uint[16], v = new uint[16];
			for (int i = 0; i < 16; i++) m[i] = System.BitConverter.ToUInt32(C.Buffer, 4 * i);
			for (int i = 0; i < 8; i++) { v[i] = C.HashState[i]; v[i + 8] = IV32[i]; }
			v[12] ^= C.ByteCounter[0]; v[13] ^= C.ByteCounter[1];
			if (Last) v[14] = ~v[14];
			for (int r = 0; r < 10; r++)
			{
				for (int i = 0; i < 8; i++)
				{
					int a = i < 4 ? i : i - 4, b, c, d;
					if (i < 4) { b = i + 4; c = i + 8; d = i + 12; }
					else { b = 4 + (i - 3) % 4; c = 8 + (i - 2) % 4; d = 12 + (i - 1) % 4; }
					uint x = m[Sigma[r, 2 * i]], y = m[Sigma[r, 2 * i + 1]];
					v[a] = v[a] + v[b] + x; v[d] = R32(v[d] ^ v[a], 16); v[c] = v[c] + v[d]; v[b] = R32(v[b] ^ v[c], 12);
					v[a] = v[a] + v[b] + y; v[d] = R32(v[d] ^ v[a], 8); v[c] = v[c] + v[d]; v[b] = R32(v[b] ^ v[c], 7);
				}
			}
			for (int i = 0; i < 8; i++) C.HashState[i] ^= v[i] ^ v[i + 8];
		}

		static void CompressB(ref TBlake2BContext C, bool Last)
		{
			ulong[] m = new ulong[16], v = new ulong[16];
			for (int i = 0; i < 16; i++) m[i] = System.BitConverter.ToUInt64(C.Buffer, 8 * i);
			for (int i = 0; i < 8; i++) { v[i] = C.H[i]; v[i + 8] = IV64[i]; }
			v[12] ^= C.T[0]; v[13] ^= C.T[1];
			if (Last) v[14] = ~v[14];
			for (int r = 0; r < 12; r++)
			{
				for (int i = 0; i < 8; i++)
				{
					int a = i < 4 ? i : i - 4, b, c, d;
					if (i < 4) { b = i + 4; c = i + 8; d = i + 12; }
					else { b = 4 + (i - 3) % 4; c = 8 + (i - 2) % 4; d = 12 + (i - 1) % 4; }
					ulong x = m[Sigma[r % 10, 2 * i]], y = m[Sigma[r % 10, 2 * i + 1]];
					v[a] = v[a] + v[b] + x; v[d] = R64(v[d] ^ v[a], 32); v[c] = v[c] + v[d]; v[b] = R64(v[b] ^ v[c], 24);
					v[a] = v[a] + v[b] + y; v[d] = R64(v[d] ^ v[a], 16); v[c] = v[c] + v[d]; v[b] = R64(v[b] ^ v[c], 63);
				}
			}
			for (int i = 0; i < 8; i++) C.H[i] ^= v[i] ^ v[i + 8];
		}

		public static void InitializeBlake2S(ref TBlake2SContext Context, int HashLength, byte[] Key)
		{
			Context.Initialize();
			int KeyLen = Key == null ? 0 : Key.Length;
			Context.HashLength = HashLength;
			Context.BlockLen = 64;
			Context.BufSize = 0;
			for (int i = 0; i < 8; i++) Context.HashState[i] = IV32[i];
			Context.HashState[0] ^= 0x01010000u ^ ((uint)KeyLen << 8) ^ (uint)HashLength;
			Context.ByteCounter[0] = Context.ByteCounter[1] = 0;
			if (KeyLen > 0)
			{
				System.Array.Copy(Key, Context.Buffer, KeyLen);
				Context.BufSize = 64;
			}
		}

		public static void InitializeBlake2B(ref TBlake2BContext Context, int HashLength, byte[] Key)
		{
			int KeyLen = Key == null ? 0 : Key.Length;
			Context.Buffer = new byte[128];
			Context.H = new ulong[8];
			Context.T = new ulong[2];
			Context.HashLength = HashLength;
			Context.BlockLen = 128;
			Context.BufSize = 0;
			for (int i = 0; i < 8; i++) Context.H[i] = IV64[i];
			Context.H[0] ^= 0x01010000UL ^ ((ulong)KeyLen << 8) ^ (ulong)HashLength;
			if (KeyLen > 0)
			{
				System.Array.Copy(Key, Context.Buffer, KeyLen);
				Context.BufSize = 128;
			}
		}

		public static void HashBlake2S(ref TBlake2SContext Context, byte[] Buffer, int StartIndex, uint Count)
		{
			long Left = Count;
			while (Left > 0)
			{
				if (Context.BufSize == 64)
				{
					Context.ByteCounter[0] += 64;
					if (Context.ByteCounter[0] < 64) Context.ByteCounter[1]++;
					CompressS(ref Context, false);
					Context.BufSize = 0;
				}
				int n = (int)System.Math.Min(Left, 64 - Context.BufSize);
				System.Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, n);
				Context.BufSize += n; StartIndex += n; Left -= n;
			}
		}

		public static void HashBlake2B(ref TBlake2BContext Context, byte[] Buffer, int StartIndex, ulong Count)
		{
			long Left = (long)Count;
			while (Left > 0)
			{
				if (Context.BufSize == 128)
				{
					Context.T[0] += 128;
					if (Context.T[0] < 128) Context.T[1]++;
					CompressB(ref Context, false);
					Context.BufSize = 0;
				}
				int n = (int)System.Math.Min(Left, 128 - Context.BufSize);
				System.Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, n);
				Context.BufSize += n; StartIndex += n; Left -= n;
			}
		}

		public static byte[] FinalizeBlake2S(ref TBlake2SContext Context)
		{
			Context.ByteCounter[0] += (uint)Context.BufSize;
			if (Context.ByteCounter[0] < (uint)Context.BufSize) Context.ByteCounter[1]++;
			System.Array.Clear(Context.Buffer, Context.BufSize, 64 - Context.BufSize);
			CompressS(ref Context, true);
			byte[] R = new byte[Context.HashLength];
			for (int i = 0; i < R.Length; i++) R[i] = (byte)(Context.HashState[i >> 2] >> (8 * (i & 3)));
			return R;
		}

		public static byte[] FinalizeBlake2B(ref TBlake2BContext Context)
		{
			Context.T[0] += (ulong)Context.BufSize;
			if (Context.T[0] < (ulong)Context.BufSize) Context.T[1]++;
			System.Array.Clear(Context.Buffer, Context.BufSize, 128 - Context.BufSize);
			CompressB(ref Context, true);
			byte[] R = new byte[Context.HashLength];
			for (int i = 0; i < R.Length; i++) R[i] = (byte)(Context.H[i >> 3] >> (8 * (i & 7)));
			return R;
		}
	}
}
