using System;
using System.Security.Cryptography;

namespace CertificateTools {
	// Keccak sponge as a HashAlgorithm: the 5x5 lane state (State[x][y]), the Keccak-f[1600] permutation,
	// block buffering at the rate; the subclass pads and squeezes (SqueezeOutput).
	internal abstract class KeccakBase2 : HashAlgorithm {
		protected int Rate = 136;      // bytes per block
		protected int Capacity = 256;  // bits
		protected ulong[][] State;
		protected byte[] Buffer;
		protected int BufferLength;

		private static readonly ulong[] RoundConstants = {
			0x0000000000000001UL, 0x0000000000008082UL, 0x800000000000808aUL, 0x8000000080008000UL,
			0x000000000000808bUL, 0x0000000080000001UL, 0x8000000080008081UL, 0x8000000000008009UL,
			0x000000000000008aUL, 0x0000000000000088UL, 0x0000000080008009UL, 0x000000008000000aUL,
			0x000000008000808bUL, 0x800000000000008bUL, 0x8000000000008089UL, 0x8000000000008003UL,
			0x8000000000008002UL, 0x8000000000000080UL, 0x000000000000800aUL, 0x800000008000000aUL,
			0x8000000080008081UL, 0x8000000000008080UL, 0x0000000080000001UL, 0x8000000080008008UL };
		private static readonly int[,] Rotations = {
			{ 0, 36, 3, 41, 18 }, { 1, 44, 10, 45, 2 }, { 62, 6, 43, 15, 61 }, { 28, 55, 25, 21, 56 }, { 27, 20, 39, 8, 14 } };

		public override void Initialize() {
			State = new ulong[5][];
			for (int x = 0; x < 5; x++) State[x] = new ulong[5];
			Buffer = new byte[Rate];
			BufferLength = 0;
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize) {
			while (cbSize > 0) {
				int n = Math.Min(cbSize, Rate - BufferLength);
				System.Buffer.BlockCopy(array, ibStart, Buffer, BufferLength, n);
				BufferLength += n; ibStart += n; cbSize -= n;
				if (BufferLength == Rate) { Absorb(Buffer, Rate); BufferLength = 0; }
			}
		}

		protected override byte[] HashFinal() { return SqueezeOutput(); }

		protected abstract byte[] SqueezeOutput();

		/// <summary>XORs one block of length bytes (a multiple of 8) into the lanes, then permutes.</summary>
		protected void Absorb(byte[] data, int length) {
			for (int i = 0; i < length / 8; i++) State[i % 5][i / 5] ^= BitConverter.ToUInt64(data, i * 8);
			Permute();
		}

		private static ulong Rol(ulong v, int n) { return n == 0 ? v : (v << n) | (v >> (64 - n)); }

		private void Permute() {
			ulong[] c = new ulong[5], d = new ulong[5];
			ulong[,] b = new ulong[5, 5];
			for (int round = 0; round < 24; round++) {
				for (int x = 0; x < 5; x++) c[x] = State[x][0] ^ State[x][1] ^ State[x][2] ^ State[x][3] ^ State[x][4];
				for (int x = 0; x < 5; x++) d[x] = c[(x + 4) % 5] ^ Rol(c[(x + 1) % 5], 1);
				for (int x = 0; x < 5; x++) for (int y = 0; y < 5; y++) State[x][y] ^= d[x];
				for (int x = 0; x < 5; x++) for (int y = 0; y < 5; y++) b[y, (2 * x + 3 * y) % 5] = Rol(State[x][y], Rotations[x, y]);
				for (int x = 0; x < 5; x++) for (int y = 0; y < 5; y++) State[x][y] = b[x, y] ^ (~b[(x + 1) % 5, y] & b[(x + 2) % 5, y]);
				State[0][0] ^= RoundConstants[round];
			}
		}
	}
}
