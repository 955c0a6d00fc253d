// Written from its caller (the first-commit SBCryptoProvBuiltInSym.TElBuiltInAESSymmetricCrypto): the SBAES unit is absent from the
// first commit (only the members called). AES (FIPS 197) on one block held as four little-endian words B0..B3 (block bytes 0-3,
// 4-7, 8-11, 12-15, as TElBuiltInSymmetricCrypto packs them); the key schedule is the FIPS 197 word schedule. The S-box is computed
// at start-up (multiplicative inverse in GF(2^8) and the affine map).
namespace SBAES
{
	public partial class __Global
	{
		static readonly byte[] SBox = new byte[256];
		static readonly byte[] InvSBox = new byte[256];

		static __Global()
		{
			for (int i = 0; i < 256; i++)
			{
				byte inv = 0;
				if (i != 0)
					for (int j = 1; j < 256; j++)
						if (GMul((byte)i, (byte)j) == 1) { inv = (byte)j; break; }
				int s = inv ^ Rotl8(inv, 1) ^ Rotl8(inv, 2) ^ Rotl8(inv, 3) ^ Rotl8(inv, 4) ^ 0x63;
				SBox[i] = (byte)s;
				InvSBox[(byte)s] = (byte)i;
			}
		}

		static int Rotl8(int x, int n) { return ((x << n) | (x >> (8 - n))) & 0xff; }

		static byte GMul(byte a, byte b)
		{
			int p = 0, x = a, y = b;
			while (y != 0)
			{
				if ((y & 1) != 0) p ^= x;
				x <<= 1;
				if ((x & 0x100) != 0) x ^= 0x11b;
				y >>= 1;
			}
			return (byte)p;
		}

		static uint SubWord(uint w)
		{
			return (uint)(SBox[w >> 24] << 24 | SBox[(w >> 16) & 0xff] << 16 | SBox[(w >> 8) & 0xff] << 8 | SBox[w & 0xff]);
		}

		/// <summary>FIPS 197 key expansion: 4 * (rounds + 1) big-endian words.</summary>
		static uint[] Expand(byte[] Key, int Nk)
		{
			int Nr = Nk + 6;
			uint[] w = new uint[4 * (Nr + 1)];
			for (int i = 0; i < Nk; i++)
				w[i] = (uint)(Key[4 * i] << 24 | Key[4 * i + 1] << 16 | Key[4 * i + 2] << 8 | Key[4 * i + 3]);
			uint rcon = 1;
			for (int i = Nk; i < w.Length; i++)
			{
				uint t = w[i - 1];
				if (i % Nk == 0)
				{
					t = SubWord((t << 8) | (t >> 24)) ^ (rcon << 24);
					rcon = GMul((byte)rcon, 2);
				}
				else if (Nk > 6 && i % Nk == 4)
					t = SubWord(t);
				w[i] = w[i - Nk] ^ t;
			}
			return w;
		}

		public static void ExpandKeyForEncryption128(byte[] Key, out uint[] ExpandedKey) { ExpandedKey = Expand(Key, 4); }
		public static void ExpandKeyForEncryption192(byte[] Key, out uint[] ExpandedKey) { ExpandedKey = Expand(Key, 6); }
		public static void ExpandKeyForEncryption256(byte[] Key, out uint[] ExpandedKey) { ExpandedKey = Expand(Key, 8); }

		/// <summary>The inverse cipher below runs on the encryption schedule in reverse round order, so the schedule is kept as it is.</summary>
		public static void ExpandKeyForDecryption128(ref uint[] ExpandedKey) { }
		public static void ExpandKeyForDecryption192(ref uint[] ExpandedKey) { }
		public static void ExpandKeyForDecryption256(ref uint[] ExpandedKey) { }

		public static void Encrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Crypt(ref B0, ref B1, ref B2, ref B3, Key, false); }
		public static void Encrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Crypt(ref B0, ref B1, ref B2, ref B3, Key, false); }
		public static void Encrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Crypt(ref B0, ref B1, ref B2, ref B3, Key, false); }
		public static void Decrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Crypt(ref B0, ref B1, ref B2, ref B3, Key, true); }
		public static void Decrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Crypt(ref B0, ref B1, ref B2, ref B3, Key, true); }
		public static void Decrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key) { Crypt(ref B0, ref B1, ref B2, ref B3, Key, true); }

		static void AddRoundKey(byte[] s, uint[] w, int round)
		{
			for (int c = 0; c < 4; c++)
			{
				uint k = w[4 * round + c];
				s[4 * c] ^= (byte)(k >> 24); s[4 * c + 1] ^= (byte)(k >> 16); s[4 * c + 2] ^= (byte)(k >> 8); s[4 * c + 3] ^= (byte)k;
			}
		}

		static void Crypt(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] w, bool Inverse)
		{
			byte[] s = new byte[16];
			uint[] b = { B0, B1, B2, B3 };
			for (int i = 0; i < 16; i++)
				s[i] = (byte)(b[i >> 2] >> (8 * (i & 3)));
			int Nr = w.Length / 4 - 1;
			byte[] t = new byte[16];
			if (!Inverse)
			{
				AddRoundKey(s, w, 0);
				for (int r = 1; r <= Nr; r++)
				{
					for (int i = 0; i < 16; i++) s[i] = SBox[s[i]];
					for (int c = 0; c < 4; c++)
						for (int row = 0; row < 4; row++)
							t[4 * c + row] = s[4 * ((c + row) & 3) + row];
					if (r < Nr)
						for (int c = 0; c < 4; c++)
						{
							byte a0 = t[4 * c], a1 = t[4 * c + 1], a2 = t[4 * c + 2], a3 = t[4 * c + 3];
							s[4 * c] = (byte)(GMul(a0, 2) ^ GMul(a1, 3) ^ a2 ^ a3);
							s[4 * c + 1] = (byte)(a0 ^ GMul(a1, 2) ^ GMul(a2, 3) ^ a3);
							s[4 * c + 2] = (byte)(a0 ^ a1 ^ GMul(a2, 2) ^ GMul(a3, 3));
							s[4 * c + 3] = (byte)(GMul(a0, 3) ^ a1 ^ a2 ^ GMul(a3, 2));
						}
					else
						System.Array.Copy(t, s, 16);
					AddRoundKey(s, w, r);
				}
			}
			else
			{
				AddRoundKey(s, w, Nr);
				for (int r = Nr - 1; r >= 0; r--)
				{
					for (int c = 0; c < 4; c++)
						for (int row = 0; row < 4; row++)
							t[4 * ((c + row) & 3) + row] = s[4 * c + row];
					for (int i = 0; i < 16; i++) s[i] = InvSBox[t[i]];
					AddRoundKey(s, w, r);
					if (r > 0)
						for (int c = 0; c < 4; c++)
						{
							byte a0 = s[4 * c], a1 = s[4 * c + 1], a2 = s[4 * c + 2], a3 = s[4 * c + 3];
							s[4 * c] = (byte)(GMul(a0, 14) ^ GMul(a1, 11) ^ GMul(a2, 13) ^ GMul(a3, 9));
							s[4 * c + 1] = (byte)(GMul(a0, 9) ^ GMul(a1, 14) ^ GMul(a2, 11) ^ GMul(a3, 13));
							s[4 * c + 2] = (byte)(GMul(a0, 13) ^ GMul(a1, 9) ^ GMul(a2, 14) ^ GMul(a3, 11));
							s[4 * c + 3] = (byte)(GMul(a0, 11) ^ GMul(a1, 13) ^ GMul(a2, 9) ^ GMul(a3, 14));
						}
				}
			}
			for (int i = 0; i < 4; i++)
				b[i] = (uint)(s[4 * i] | s[4 * i + 1] << 8 | s[4 * i + 2] << 16 | s[4 * i + 3] << 24);
			B0 = b[0]; B1 = b[1]; B2 = b[2]; B3 = b[3];
		}
	}
}
