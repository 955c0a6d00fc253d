using System;
using System.Security.Cryptography;

namespace CertificateTools {
	// Absent AES of the engines, written from its callers: the block functions over an expanded key
	// (FIPS-197; ExpandKey fills the encryption and decryption schedules as 32-bit words and returns the
	// round count; EncryptBlock/DecryptBlock work on 16 bytes in place), and a SymmetricAlgorithm whose
	// transforms are those of the platform's AES with the same settings.
	internal class AesCipher : BlockCipher {
		static readonly byte[] SBox = new byte[256];
		static readonly byte[] InvSBox = new byte[256];

		static AesCipher() {
			// S-box from the multiplicative inverse in GF(2^8) followed by the affine map.
			byte p = 1, q = 1;
			do {
				p = (byte)(p ^ (p << 1) ^ ((p & 0x80) != 0 ? 0x1B : 0));
				q ^= (byte)(q << 1); q ^= (byte)(q << 2); q ^= (byte)(q << 4);
				if ((q & 0x80) != 0) q ^= 0x09;
				byte x = (byte)(q ^ Rot(q, 1) ^ Rot(q, 2) ^ Rot(q, 3) ^ Rot(q, 4) ^ 0x63);
				SBox[p] = x;
			} while (p != 1);
			SBox[0] = 0x63;
			for (int i = 0; i < 256; i++) InvSBox[SBox[i]] = (byte)i;
		}
		static byte Rot(byte b, int n) { return (byte)((b << n) | (b >> (8 - n))); }
		static byte Mul(byte a, byte b) {
			byte r = 0;
			while (b != 0) {
				if ((b & 1) != 0) r ^= a;
				a = (byte)((a << 1) ^ ((a & 0x80) != 0 ? 0x1B : 0));
				b >>= 1;
			}
			return r;
		}

		// ---- block functions ----
		public static int ExpandKey(byte[] key, int offset, int length, uint[] encKeys, uint[] decKeys) {
			int nk = length / 4, rounds = nk + 6, words = 4 * (rounds + 1);
			uint rcon = 1;
			for (int i = 0; i < words; i++) {
				uint w;
				if (i < nk) w = (uint)(key[offset + 4 * i] << 24 | key[offset + 4 * i + 1] << 16 | key[offset + 4 * i + 2] << 8 | key[offset + 4 * i + 3]);
				else {
					w = encKeys[i - 1];
					if (i % nk == 0) {
						w = SubWord((w << 8) | (w >> 24)) ^ (rcon << 24);
						rcon = Mul((byte)rcon, 2);
					} else if (nk > 6 && i % nk == 4) w = SubWord(w);
					w ^= encKeys[i - nk];
				}
				encKeys[i] = w;
			}
			Array.Copy(encKeys, 0, decKeys, 0, words);
			return rounds;
		}
		public static int _ApG(byte[] key, int offset, int length, uint[] encKeys, uint[] decKeys) { return ExpandKey(key, offset, length, encKeys, decKeys); }
		static uint SubWord(uint w) {
			return (uint)(SBox[w >> 24] << 24 | SBox[(w >> 16) & 255] << 16 | SBox[(w >> 8) & 255] << 8 | SBox[w & 255]);
		}

		static void AddRoundKey(byte[] s, uint[] keys, int round) {
			for (int c = 0; c < 4; c++) {
				uint k = keys[round * 4 + c];
				s[4 * c] ^= (byte)(k >> 24); s[4 * c + 1] ^= (byte)(k >> 16); s[4 * c + 2] ^= (byte)(k >> 8); s[4 * c + 3] ^= (byte)k;
			}
		}

		public static void EncryptBlock(byte[] block, uint[] keys, int rounds) {
			AddRoundKey(block, keys, 0);
			for (int r = 1; r <= rounds; r++) {
				for (int i = 0; i < 16; i++) block[i] = SBox[block[i]];
				ShiftRows(block, false);
				if (r < rounds) MixColumns(block, false);
				AddRoundKey(block, keys, r);
			}
		}
		public static void _kTe(byte[] block, uint[] keys, int rounds) { EncryptBlock(block, keys, rounds); }

		public static void DecryptBlock(byte[] block, uint[] keys, int rounds) {
			AddRoundKey(block, keys, rounds);
			for (int r = rounds - 1; r >= 0; r--) {
				ShiftRows(block, true);
				for (int i = 0; i < 16; i++) block[i] = InvSBox[block[i]];
				AddRoundKey(block, keys, r);
				if (r > 0) MixColumns(block, true);
			}
		}
		public static void _BfE(byte[] block, uint[] keys, int rounds) { DecryptBlock(block, keys, rounds); }

		// The state is column-major: byte 4*c + r is row r of column c.
		static void ShiftRows(byte[] s, bool inverse) {
			byte[] t = (byte[])s.Clone();
			for (int r = 1; r < 4; r++)
				for (int c = 0; c < 4; c++)
					s[4 * c + r] = inverse ? t[4 * ((c + 4 - r) % 4) + r] : t[4 * ((c + r) % 4) + r];
		}
		static void MixColumns(byte[] s, bool inverse) {
			for (int c = 0; c < 4; c++) {
				byte a0 = s[4 * c], a1 = s[4 * c + 1], a2 = s[4 * c + 2], a3 = s[4 * c + 3];
				if (!inverse) {
					s[4 * c] = (byte)(Mul(a0, 2) ^ Mul(a1, 3) ^ a2 ^ a3);
					s[4 * c + 1] = (byte)(a0 ^ Mul(a1, 2) ^ Mul(a2, 3) ^ a3);
					s[4 * c + 2] = (byte)(a0 ^ a1 ^ Mul(a2, 2) ^ Mul(a3, 3));
					s[4 * c + 3] = (byte)(Mul(a0, 3) ^ a1 ^ a2 ^ Mul(a3, 2));
				} else {
					s[4 * c] = (byte)(Mul(a0, 14) ^ Mul(a1, 11) ^ Mul(a2, 13) ^ Mul(a3, 9));
					s[4 * c + 1] = (byte)(Mul(a0, 9) ^ Mul(a1, 14) ^ Mul(a2, 11) ^ Mul(a3, 13));
					s[4 * c + 2] = (byte)(Mul(a0, 13) ^ Mul(a1, 9) ^ Mul(a2, 14) ^ Mul(a3, 11));
					s[4 * c + 3] = (byte)(Mul(a0, 11) ^ Mul(a1, 13) ^ Mul(a2, 9) ^ Mul(a3, 14));
				}
			}
		}

		// ---- SymmetricAlgorithm ----
		public AesCipher() {
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.PKCS7;
		}
		private Aes Platform() {
			Aes a = Aes.Create();
			a.Mode = Mode; a.Padding = Padding; a.KeySize = KeySize; a.FeedbackSize = FeedbackSize;
			return a;
		}
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return Platform().CreateEncryptor(rgbKey, rgbIV); }
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return Platform().CreateDecryptor(rgbKey, rgbIV); }
	}
}
