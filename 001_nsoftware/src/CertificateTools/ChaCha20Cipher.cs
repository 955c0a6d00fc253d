/*
 * Generates a ChaCha keystream and XORs it into byte arrays in place. InitState lays out four
 * constant words, a 32-byte key, and a counter and nonce whose placement depends on the mode and
 * the nonce length; the extended mode first derives a subkey from the first 16 nonce bytes.
 * XorStream makes a new 64-byte block whenever the running position reaches a block boundary, then
 * advances state word 12. The instance keeps that position between calls, so consecutive
 * ApplyKeystream calls continue one stream.
 */
using System;
using System.Security.Cryptography;

namespace CertificateTools
{
	internal class ChaCha20Cipher
	{
		public const int StateWordCount = 16;
		private const int Rounds = 20;
		public const int ModeStandard = 0;
		public const int ModeExtended = 1;
		private static uint[] Sigma = new uint[]
		{
			1634760805u,
			857760878u,
			2036477234u,
			1797285236u
		};
		/// <summary>
		/// Offset 0–63 into _keystream where the next byte is taken.
		/// </summary>
		private int _position;
		/// <summary>
		/// Changed only by SetCounter and Reset; XorStream advances state word 12 instead, so
		/// GetCounter does not follow the stream.
		/// </summary>
		private ulong _counter;
		private int _mode;
		private uint[] _state = new uint[StateWordCount];
		private uint[] _workingState = new uint[StateWordCount];
		private byte[] _keystream = new byte[64];
		public ChaCha20Cipher()
		{
			this.Reset();
		}

		/// <summary>
		/// Clears the state, the keystream and the position but leaves _mode as it is.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < StateWordCount; i++)
			{
				this._state[i] = (this._workingState[i] = 0u);
			}
			for (int i = 0; i < 64; i++)
			{
				this._keystream[i] = 0;
			}
			this._position = 0;
			this._counter = 0uL;
		}

		public void SetKeyAndNonce(byte[] key, byte[] nonce, long counter, int mode)
		{
			InitState(this._state, key, nonce, counter, mode);
			this._mode = mode;
		}

		public void ApplyKeystream(byte[] data)
		{
			// With position 60 and 10 bytes, keystream bytes 60–63 are used, then a new block
			// covers the other 6, leaving position 6.
			XorStream(data, this._state, this._workingState, this._keystream, this._position);
			this._position += data.Length;
			this._position %= 64;
		}

		public void ApplyKeystreamCopy(byte[] data)
		{
			XorStream(data, this._state, this._workingState, this._keystream, this._position);
			this._position += data.Length;
			this._position %= 64;
		}

		public ulong GetCounter()
		{
			return this._counter;
		}

		/// <summary>
		/// A counter above 2^32 − 1 puts its high half in word 12 and its low half in word 13;
		/// smaller values replace only word 12. Always returns 0.
		/// </summary>
		public int SetCounter(ulong counter)
		{
			uint high = (uint)(counter >> 32);
			uint low = (uint)counter;
			if (counter > 0uL && high > 0u)
			{
				this._state[12] = high;
				this._state[13] = low;
			}
			else
			{
				this._state[12] = low;
			}
			this._counter = counter;
			return 0;
		}

		/// <summary>
		/// Only stores into _mode; Block always runs the constant Rounds.
		/// </summary>
		public void SetRounds(int value)
		{
			this._mode = value;
		}

		public int GetRounds()
		{
			return this._mode;
		}

		private static void Block(int rounds, uint[] input, uint[] x, byte[] output)
		{
			System.Array.Copy(input, 0, x, 0, StateWordCount);
			// Each iteration is a column round followed by a diagonal round, so 20 rounds run the
			// loop 10 times.
			for (int i = rounds; i > 0; i -= 2)
			{
				x[0] += x[4];
				x[12] = RotateLeft(x[12] ^ x[0], 16);
				x[8] += x[12];
				x[4] = RotateLeft(x[4] ^ x[8], 12);
				x[0] += x[4];
				x[12] = RotateLeft(x[12] ^ x[0], 8);
				x[8] += x[12];
				x[4] = RotateLeft(x[4] ^ x[8], 7);
				x[1] += x[5];
				x[13] = RotateLeft(x[13] ^ x[1], 16);
				x[9] += x[13];
				x[5] = RotateLeft(x[5] ^ x[9], 12);
				x[1] += x[5];
				x[13] = RotateLeft(x[13] ^ x[1], 8);
				x[9] += x[13];
				x[5] = RotateLeft(x[5] ^ x[9], 7);
				x[2] += x[6];
				x[14] = RotateLeft(x[14] ^ x[2], 16);
				x[10] += x[14];
				x[6] = RotateLeft(x[6] ^ x[10], 12);
				x[2] += x[6];
				x[14] = RotateLeft(x[14] ^ x[2], 8);
				x[10] += x[14];
				x[6] = RotateLeft(x[6] ^ x[10], 7);
				x[3] += x[7];
				x[15] = RotateLeft(x[15] ^ x[3], 16);
				x[11] += x[15];
				x[7] = RotateLeft(x[7] ^ x[11], 12);
				x[3] += x[7];
				x[15] = RotateLeft(x[15] ^ x[3], 8);
				x[11] += x[15];
				x[7] = RotateLeft(x[7] ^ x[11], 7);
				x[0] += x[5];
				x[15] = RotateLeft(x[15] ^ x[0], 16);
				x[10] += x[15];
				x[5] = RotateLeft(x[5] ^ x[10], 12);
				x[0] += x[5];
				x[15] = RotateLeft(x[15] ^ x[0], 8);
				x[10] += x[15];
				x[5] = RotateLeft(x[5] ^ x[10], 7);
				x[1] += x[6];
				x[12] = RotateLeft(x[12] ^ x[1], 16);
				x[11] += x[12];
				x[6] = RotateLeft(x[6] ^ x[11], 12);
				x[1] += x[6];
				x[12] = RotateLeft(x[12] ^ x[1], 8);
				x[11] += x[12];
				x[6] = RotateLeft(x[6] ^ x[11], 7);
				x[2] += x[7];
				x[13] = RotateLeft(x[13] ^ x[2], 16);
				x[8] += x[13];
				x[7] = RotateLeft(x[7] ^ x[8], 12);
				x[2] += x[7];
				x[13] = RotateLeft(x[13] ^ x[2], 8);
				x[8] += x[13];
				x[7] = RotateLeft(x[7] ^ x[8], 7);
				x[3] += x[4];
				x[14] = RotateLeft(x[14] ^ x[3], 16);
				x[9] += x[14];
				x[4] = RotateLeft(x[4] ^ x[9], 12);
				x[3] += x[4];
				x[14] = RotateLeft(x[14] ^ x[3], 8);
				x[9] += x[14];
				x[4] = RotateLeft(x[4] ^ x[9], 7);
			}
			// Adds the input back word by word and writes the sum little-endian; x keeps the
			// values without that addition, which the extended mode in InitState reads.
			for (int i = 0; i < StateWordCount; i++)
			{
				WriteUInt32(x[i] + input[i], output, i * 4);
			}
		}

		private static uint ReadUInt32(byte[] buffer, int offset)
		{
			return ((uint)buffer[offset + 0]) | ((uint)buffer[offset + 1] << 8) | (uint)(buffer[offset + 2] << 16) | (uint)(buffer[offset + 3] << 24);
		}
		public static void WriteUInt32(uint value, byte[] buffer, int offset)
		{
			buffer[offset++] = (byte)value;
			buffer[offset++] = (byte)(value >> 8);
			buffer[offset++] = (byte)(value >> 16);
			buffer[offset++] = (byte)(value >> 24);
		}

		private static uint RotateLeft(uint value, int bits)
		{
			// C# masks a uint shift count to its low five bits, so -bits acts as 32 − bits; 7
			// becomes 25.
			return value << bits | value >> -bits;
		}

		public static void InitState(uint[] state, byte[] key, byte[] nonce, long counter, int mode)
		{
			System.Array.Copy(ChaCha20Cipher.Sigma, 0, state, 0, 4);
			state[4] = ChaCha20Cipher.ReadUInt32(key, 0);
			state[5] = ChaCha20Cipher.ReadUInt32(key, 4);
			state[6] = ChaCha20Cipher.ReadUInt32(key, 8);
			state[7] = ChaCha20Cipher.ReadUInt32(key, 12);
			state[8] = ChaCha20Cipher.ReadUInt32(key, 16);
			state[9] = ChaCha20Cipher.ReadUInt32(key, 20);
			state[10] = ChaCha20Cipher.ReadUInt32(key, 24);
			state[11] = ChaCha20Cipher.ReadUInt32(key, 28);
			// Mode 0 with a 12-byte nonce keeps a 32-bit counter in word 12; nonce lengths other
			// than 12 or 8 leave words 12–15 as they were.
			if (mode == 0)
			{
				if (nonce.Length == 12)
				{
					state[12] = (uint)counter;
					state[13] = ChaCha20Cipher.ReadUInt32(nonce, 0);
					state[14] = ChaCha20Cipher.ReadUInt32(nonce, 4);
					state[15] = ChaCha20Cipher.ReadUInt32(nonce, 8);
					return;
				}
				// 8-byte nonce: 64-bit counter across words 12 and 13, with the low half in word
				// 12.
				if (nonce.Length == 8)
				{
					state[12] = (uint)counter;
					state[13] = (uint)((ulong)counter >> 32);
					state[14] = ChaCha20Cipher.ReadUInt32(nonce, 0);
					state[15] = ChaCha20Cipher.ReadUInt32(nonce, 4);
					return;
				}
			}
			else
			{
				// Needs a nonce of at least 24 bytes: bytes 0–15 feed the subkey derivation and
				// bytes 16–23 become words 14 and 15.
				state[12] = ChaCha20Cipher.ReadUInt32(nonce, 0);
				state[13] = ChaCha20Cipher.ReadUInt32(nonce, 4);
				state[14] = ChaCha20Cipher.ReadUInt32(nonce, 8);
				state[15] = ChaCha20Cipher.ReadUInt32(nonce, 12);
				uint[] working = new uint[StateWordCount];
				ChaCha20Cipher.Block(ChaCha20Cipher.Rounds, state, working, new byte[64]);
				byte[] subKey = new byte[32];
				// The subkey is words 0–3 and then 12–15 of the permuted state without the input
				// added, filling bytes 0–15 and 16–31; StateWordCount and Rounds act as byte
				// offsets 16 and 20 below.
				for (int i = 0; i < 4; i++)
				{
					ChaCha20Cipher.WriteUInt32(working[i], subKey, i * 4);
				}
				for (int i = 12; i < StateWordCount; i++)
				{
					ChaCha20Cipher.WriteUInt32(working[i], subKey, i * 4 - 32);
				}
				state[4] = ChaCha20Cipher.ReadUInt32(subKey, 0);
				state[5] = ChaCha20Cipher.ReadUInt32(subKey, 4);
				state[6] = ChaCha20Cipher.ReadUInt32(subKey, 8);
				state[7] = ChaCha20Cipher.ReadUInt32(subKey, 12);
				state[8] = ChaCha20Cipher.ReadUInt32(subKey, StateWordCount);
				state[9] = ChaCha20Cipher.ReadUInt32(subKey, Rounds);
				state[10] = ChaCha20Cipher.ReadUInt32(subKey, 24);
				state[11] = ChaCha20Cipher.ReadUInt32(subKey, 28);
				state[12] = (uint)counter;
				state[13] = (uint)0;
				state[14] = ChaCha20Cipher.ReadUInt32(nonce, StateWordCount);
				state[15] = ChaCha20Cipher.ReadUInt32(nonce, Rounds);
			}
		}

		internal static void XorStream(byte[] data, uint[] state, uint[] working, byte[] keystream, int position)
		{
			int index;
			for (int i = 0; i < data.Length; i++)
			{
				// A block is made only when the index reaches 0, so a stream at position 0 makes
				// one before its first byte.
				index = (i + position) % 64;
				if (index == 0)
				{
					Block(Rounds, state, working, keystream);
					// Only word 12 is advanced and word 13 is never carried into; once it wraps to
					// 0 the call throws.
					uint next = state[12] + 1u;
					state[12] = next;
					if (next == 0u)
					{
						throw new CryptographicException("The ChaCha counter overflow.");
					}
				}
				data[i] = (byte)((uint)keystream[index] ^ (uint)data[i]);
			}
		}
	}
}
