// Written from its callers (the built-in hash function TElBuiltInHashFunction): the SBRIPEMD unit is absent from the first
// commit. Only the members called: RIPEMD-160 with its state in the context fields the hash function's Clone copies.
namespace SBRIPEMD
{
	public struct TRMD160Context
	{
		public byte[] Buffer;
		public int BufSize;
		public uint MessageSizeLo, MessageSizeHi;
		public uint h1, h2, h3, h4, h5;
	}

	public static class __Global
	{
		static readonly int[] RL = { 0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15, 7,4,13,1,10,6,15,3,12,0,9,5,2,14,11,8, 3,10,14,4,9,15,8,1,2,7,0,6,13,11,5,12,
			1,9,11,10,0,8,12,4,13,3,7,15,14,5,6,2, 4,0,5,9,7,12,2,10,14,1,3,8,11,6,15,13 };
		static readonly int[] RR = { 5,14,7,0,9,2,11,4,13,6,15,8,1,10,3,12, 6,11,3,7,0,13,5,10,14,15,8,12,4,9,1,2, 15,5,1,3,7,14,6,9,11,8,12,2,10,0,4,13,
			8,6,4,1,3,11,15,0,5,12,2,13,9,7,10,14, 12,15,10,4,1,5,8,7,6,2,13,14,0,3,9,11 };
		static readonly int[] SL = { 11,14,15,12,5,8,7,9,11,13,14,15,6,7,9,8, 7,6,8,13,11,9,7,15,7,12,15,9,11,7,13,12, 11,13,6,7,14,9,13,15,14,8,13,6,5,12,7,5,
			11,12,14,15,14,15,9,8,9,14,5,6,8,6,5,12, 9,15,5,11,6,8,13,12,5,12,13,14,11,8,5,6 };
		static readonly int[] SR = { 8,9,9,11,13,15,15,5,7,7,8,11,14,14,12,6, 9,13,15,7,12,8,9,11,7,7,12,7,6,15,13,11, 9,7,15,11,8,6,6,14,12,13,5,14,13,13,7,5,
			15,5,8,11,14,14,6,14,6,9,12,9,12,5,15,8, 8,5,12,9,12,5,14,6,8,13,6,5,15,13,11,11 };
		static readonly uint[] KL = { 0x00000000, 0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xA953FD4E };
		static readonly uint[] KR = { 0x50A28BE6, 0x5C4DD124, 0x6D703EF3, 0x7A6D76E9, 0x00000000 };

		static uint Rol(uint x, int n) { return (x << n) | (x >> (32 - n)); }

		static uint F(int j, uint x, uint y, uint z)
		{
			switch (j >> 4)
			{
				case 0: return x ^ y ^ z;
				case 1: return (x & y) | (~x & z);
				case 2: return (x | ~y) ^ z;
				case 3: return (x & z) | (y & ~z);
				default: return x ^ (y | ~z);
			}
		}

		static void Compress(ref TRMD160Context C, byte[] Block, int Offset)
		{
			uint[] X = new uint[16];
			for (int i = 0; i < 16; i++)
				X[i] = System.BitConverter.ToUInt32(Block, Offset + 4 * i);
			uint al = C.h1, bl = C.h2, cl = C.h3, dl = C.h4, el = C.h5, ar = al, br = bl, cr = cl, dr = dl, er = el, t;
			for (int j = 0; j < 80; j++)
			{
				t = Rol(al + F(j, bl, cl, dl) + X[RL[j]] + KL[j >> 4], SL[j]) + el;
				al = el; el = dl; dl = Rol(cl, 10); cl = bl; bl = t;
				t = Rol(ar + F(79 - j, br, cr, dr) + X[RR[j]] + KR[j >> 4], SR[j]) + er;
				ar = er; er = dr; dr = Rol(cr, 10); cr = br; br = t;
			}
			t = C.h2 + cl + dr; C.h2 = C.h3 + dl + er; C.h3 = C.h4 + el + ar; C.h4 = C.h5 + al + br; C.h5 = C.h1 + bl + cr; C.h1 = t;
		}

		public static void InitializeRMD160(ref TRMD160Context Context)
		{
			Context.Buffer = new byte[64];
			Context.BufSize = 0;
			Context.MessageSizeLo = 0;
			Context.MessageSizeHi = 0;
			Context.h1 = 0x67452301; Context.h2 = 0xEFCDAB89; Context.h3 = 0x98BADCFE; Context.h4 = 0x10325476; Context.h5 = 0xC3D2E1F0;
		}

		/// <summary>Hashes Buffer[0..Count).</summary>
		public static void HashRMD160(ref TRMD160Context Context, byte[] Buffer, uint Count)
		{
			uint Old = Context.MessageSizeLo;
			Context.MessageSizeLo += Count;
			if (Context.MessageSizeLo < Old)
				Context.MessageSizeHi++;
			int Pos = 0, Left = (int)Count;
			while (Left > 0)
			{
				int n = System.Math.Min(Left, 64 - Context.BufSize);
				System.Array.Copy(Buffer, Pos, Context.Buffer, Context.BufSize, n);
				Context.BufSize += n; Pos += n; Left -= n;
				if (Context.BufSize == 64)
				{
					Compress(ref Context, Context.Buffer, 0);
					Context.BufSize = 0;
				}
			}
		}

		public static SBTypes.TMessageDigest160 FinalizeRMD160(ref TRMD160Context Context)
		{
			ulong Bits = (((ulong)Context.MessageSizeHi << 32) | Context.MessageSizeLo) << 3;
			byte[] Pad = new byte[(Context.BufSize < 56 ? 56 : 120) - Context.BufSize + 8];
			Pad[0] = 0x80;
			for (int i = 0; i < 8; i++)
				Pad[Pad.Length - 8 + i] = (byte)(Bits >> (8 * i));
			uint Lo = Context.MessageSizeLo, Hi = Context.MessageSizeHi;
			HashRMD160(ref Context, Pad, (uint)Pad.Length);
			Context.MessageSizeLo = Lo; Context.MessageSizeHi = Hi;
			byte[] D = new byte[20];
			uint[] H = { Context.h1, Context.h2, Context.h3, Context.h4, Context.h5 };
			for (int i = 0; i < 5; i++)
				System.Array.Copy(System.BitConverter.GetBytes(H[i]), 0, D, 4 * i, 4);
			return new SBTypes.TMessageDigest160 { Bytes = D };
		}

		public static SBTypes.TMessageDigest160 HashRMD160(byte[] Buffer, uint Count)
		{
			TRMD160Context Ctx = new TRMD160Context();
			InitializeRMD160(ref Ctx);
			HashRMD160(ref Ctx, Buffer, Count);
			return FinalizeRMD160(ref Ctx);
		}
	}
}
