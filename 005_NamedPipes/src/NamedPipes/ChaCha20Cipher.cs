/*
 * Generates a ChaCha-style keystream and XORs it into caller buffers in place, so encryption and
 * decryption are the same operation. SetupKey fills the 16-word state from a 32-byte key, a nonce
 * and a start counter. In extended mode it first derives a subkey from the first 16 nonce bytes
 * with one block computation. Encrypt and Decrypt pass the shared state to XorKeystream, which
 * computes a new 64-byte block at each block boundary and increments state word 12. Both then
 * advance _keystreamOffset modulo 64, so a following call continues in the middle of the same
 * block. Reset zeroes everything, and SetCounter rewrites the counter words directly.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes
{
    internal class ChaCha20Cipher
    {
        public const int StateWords = 16;

        /// <summary>
        /// ComputeBlock runs two rounds per loop iteration (a column pass and then a diagonal
        /// pass), so 20 rounds means ten iterations.
        /// </summary>
        private const int Rounds = 20;

        public const int ModeStandard = 0;

        public const int ModeExtended = 1;

        private uint[] _state = new uint[StateWords];

        private uint[] _workingState = new uint[StateWords];

        /// <summary>
        /// Only SetCounter and Reset change this field. XorKeystream advances state word 12
        /// instead, so GetCounter returns the last value that was set, not the current position.
        /// </summary>
        private ulong _counter = 0uL;

        /// <summary>
        /// Holds the last computed block. It persists between calls, so a call that starts
        /// mid-block uses the rest of this block.
        /// </summary>
        private byte[] _keystream = new byte[64];

        private int _keystreamOffset = 0;

        private int _mode = 0;

        /// <summary>
        /// The four fixed words that InitState loads into state words 0 to 3.
        /// </summary>
        private static uint[] Sigma = new uint[4] { 1634760805u, 857760878u, 2036477234u, 1797285236u };

        public ChaCha20Cipher()
        {
            Reset();
        }

        public void Reset()
        {
            for (int i = 0; i < StateWords; i++)
            {
                _state[i] = (_workingState[i] = 0u);
            }
            for (int j = 0; j < 64; j++)
            {
                _keystream[j] = 0;
            }
            _keystreamOffset = 0;
            _counter = 0uL;
        }

        /// <summary>
        /// Rewrites the whole state but keeps _counter and the old keystream bytes. Setting the
        /// offset to 0 makes the next Encrypt or Decrypt compute a new block before using any
        /// bytes.
        /// </summary>
        public void SetupKey(byte[] key, byte[] nonce, long initialCounter, int mode)
        {
            InitState(_state, key, nonce, initialCounter, mode);
            _keystreamOffset = 0;
            _mode = mode;
        }

        /// <summary>
        /// Transforms the array in place. Example: 100 bytes from offset 0 compute two blocks and
        /// leave the offset at 36, so the next call continues with bytes 36 onward of the second
        /// block.
        /// </summary>
        public void Encrypt(byte[] dataToEncrypt)
        {
            XorKeystream(dataToEncrypt, _state, _workingState, _keystream, _keystreamOffset);
            _keystreamOffset += dataToEncrypt.Length;
            _keystreamOffset %= 64;
        }

        /// <summary>
        /// Same as Encrypt, because XORing with the same keystream restores the input. Both methods
        /// share one offset, so calls to them together consume a single stream.
        /// </summary>
        public void Decrypt(byte[] dataToDecrypt)
        {
            XorKeystream(dataToDecrypt, _state, _workingState, _keystream, _keystreamOffset);
            _keystreamOffset += dataToDecrypt.Length;
            _keystreamOffset %= 64;
        }

        public ulong GetCounter()
        {
            return _counter;
        }

        /// <summary>
        /// A count above 32 bits fills word 12 with the high half and word 13 with the low half, so
        /// 0x100000002 gives 1 and 2. Smaller counts write only word 12 and leave word 13 as it
        /// was. The method always returns 0.
        /// </summary>
        public int SetCounter(ulong count)
        {
            uint high = (uint)(count >> 32);
            uint low = (uint)count;
            if (count > 0uL && high > 0)
            {
                _state[12] = high;
                _state[13] = low;
            }
            else
            {
                _state[12] = low;
            }
            _counter = count;
            return 0;
        }

        public void SetMode(int mode)
        {
            _mode = mode;
        }

        public int GetMode()
        {
            return _mode;
        }

        /// <summary>
        /// Permutes a copy of the state in working, then writes working + state word by word as 64
        /// little-endian bytes. working keeps the permuted words without that addition, which
        /// InitState uses for the extended-mode subkey.
        /// </summary>
        private static void ComputeBlock(int rounds, uint[] state, uint[] working, byte[] output)
        {
            Array.Copy(state, 0, working, 0, StateWords);
            for (int round = rounds; round > 0; round -= 2)
            {
                // Column quarter-rounds on words (0,4,8,12) through (3,7,11,15), each rotating by
                // 16, 12, 8 and then 7.
                working[0] += working[4];
                working[12] = RotateLeft(working[12] ^ working[0], 16);
                working[8] += working[12];
                working[4] = RotateLeft(working[4] ^ working[8], 12);
                working[0] += working[4];
                working[12] = RotateLeft(working[12] ^ working[0], 8);
                working[8] += working[12];
                working[4] = RotateLeft(working[4] ^ working[8], 7);
                working[1] += working[5];
                working[13] = RotateLeft(working[13] ^ working[1], 16);
                working[9] += working[13];
                working[5] = RotateLeft(working[5] ^ working[9], 12);
                working[1] += working[5];
                working[13] = RotateLeft(working[13] ^ working[1], 8);
                working[9] += working[13];
                working[5] = RotateLeft(working[5] ^ working[9], 7);
                working[2] += working[6];
                working[14] = RotateLeft(working[14] ^ working[2], 16);
                working[10] += working[14];
                working[6] = RotateLeft(working[6] ^ working[10], 12);
                working[2] += working[6];
                working[14] = RotateLeft(working[14] ^ working[2], 8);
                working[10] += working[14];
                working[6] = RotateLeft(working[6] ^ working[10], 7);
                working[3] += working[7];
                working[15] = RotateLeft(working[15] ^ working[3], 16);
                working[11] += working[15];
                working[7] = RotateLeft(working[7] ^ working[11], 12);
                working[3] += working[7];
                working[15] = RotateLeft(working[15] ^ working[3], 8);
                working[11] += working[15];
                working[7] = RotateLeft(working[7] ^ working[11], 7);
                // Diagonal quarter-rounds on words (0,5,10,15), (1,6,11,12), (2,7,8,13) and
                // (3,4,9,14).
                working[0] += working[5];
                working[15] = RotateLeft(working[15] ^ working[0], 16);
                working[10] += working[15];
                working[5] = RotateLeft(working[5] ^ working[10], 12);
                working[0] += working[5];
                working[15] = RotateLeft(working[15] ^ working[0], 8);
                working[10] += working[15];
                working[5] = RotateLeft(working[5] ^ working[10], 7);
                working[1] += working[6];
                working[12] = RotateLeft(working[12] ^ working[1], 16);
                working[11] += working[12];
                working[6] = RotateLeft(working[6] ^ working[11], 12);
                working[1] += working[6];
                working[12] = RotateLeft(working[12] ^ working[1], 8);
                working[11] += working[12];
                working[6] = RotateLeft(working[6] ^ working[11], 7);
                working[2] += working[7];
                working[13] = RotateLeft(working[13] ^ working[2], 16);
                working[8] += working[13];
                working[7] = RotateLeft(working[7] ^ working[8], 12);
                working[2] += working[7];
                working[13] = RotateLeft(working[13] ^ working[2], 8);
                working[8] += working[13];
                working[7] = RotateLeft(working[7] ^ working[8], 7);
                working[3] += working[4];
                working[14] = RotateLeft(working[14] ^ working[3], 16);
                working[9] += working[14];
                working[4] = RotateLeft(working[4] ^ working[9], 12);
                working[3] += working[4];
                working[14] = RotateLeft(working[14] ^ working[3], 8);
                working[9] += working[14];
                working[4] = RotateLeft(working[4] ^ working[9], 7);
            }
            for (int i = 0; i < StateWords; i++)
            {
                // uint addition wraps modulo 2^32 in the default unchecked context.
                WriteUInt32(working[i] + state[i], output, i * 4);
            }
        }

        /// <summary>
        /// Reads a little-endian 32-bit value.
        /// </summary>
        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            return ((uint)buffer[offset] & 0xFFu) | ((uint)(buffer[offset + 1] << 8) & 0xFF00u) | ((uint)(buffer[offset + 2] << 16) & 0xFF0000u) | ((uint)(buffer[offset + 3] << 24) & 0xFF000000u);
        }

        public static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            buffer[offset++] = (byte)value;
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 24);
        }

        private static uint RotateLeft(uint value, int count)
        {
            // C# masks uint shift counts to their low 5 bits, so a right shift by -count acts as
            // 32 - count. For example, -7 shifts by 25.
            return (value << count) | (value >> -count);
        }

        /// <summary>
        /// The key must have at least 32 bytes. Words 4 to 11 are its eight little-endian words.
        /// </summary>
        public static void InitState(uint[] state, byte[] key, byte[] nonce, long counter, int mode)
        {
            Array.Copy(Sigma, 0, state, 0, 4);
            state[4] = ReadUInt32(key, 0);
            state[5] = ReadUInt32(key, 4);
            state[6] = ReadUInt32(key, 8);
            state[7] = ReadUInt32(key, 12);
            state[8] = ReadUInt32(key, 16);
            state[9] = ReadUInt32(key, 20);
            state[10] = ReadUInt32(key, 24);
            state[11] = ReadUInt32(key, 28);
            // Standard mode takes either a 12-byte nonce with a 32-bit counter in word 12, or an
            // 8-byte nonce with a 64-bit counter split into word 12 (high) and word 13 (low). Any
            // other nonce length leaves words 12 to 15 unchanged.
            if (mode == ModeStandard)
            {
                if (nonce.Length == 12)
                {
                    state[12] = (uint)counter;
                    state[13] = ReadUInt32(nonce, 0);
                    state[14] = ReadUInt32(nonce, 4);
                    state[15] = ReadUInt32(nonce, 8);
                }
                else if (nonce.Length == 8)
                {
                    state[12] = (uint)(counter >> 32);
                    state[13] = (uint)counter;
                    state[14] = ReadUInt32(nonce, 0);
                    state[15] = ReadUInt32(nonce, 4);
                }
                return;
            }
            // Extended mode reads 24 nonce bytes. The first 16 fill words 12 to 15 for the subkey
            // computation, and bytes 16 to 23 later become words 14 and 15, with the counter in
            // word 12 and word 13 set to zero.
            state[12] = ReadUInt32(nonce, 0);
            state[13] = ReadUInt32(nonce, 4);
            state[14] = ReadUInt32(nonce, 8);
            state[15] = ReadUInt32(nonce, 12);
            uint[] subState = new uint[StateWords];
            // The output bytes are thrown away. The subkey comes from permuted words 0 to 3 and 12
            // to 15 in subState, without adding the input back.
            ComputeBlock(Rounds, state, subState, new byte[64]);
            byte[] subKey = new byte[32];
            for (int i = 0; i < 4; i++)
            {
                WriteUInt32(subState[i], subKey, i * 4);
            }
            for (int j = 12; j < StateWords; j++)
            {
                WriteUInt32(subState[j], subKey, j * 4 - 32);
            }
            state[4] = ReadUInt32(subKey, 0);
            state[5] = ReadUInt32(subKey, 4);
            state[6] = ReadUInt32(subKey, 8);
            state[7] = ReadUInt32(subKey, 12);
            state[8] = ReadUInt32(subKey, 16);
            state[9] = ReadUInt32(subKey, 20);
            state[10] = ReadUInt32(subKey, 24);
            state[11] = ReadUInt32(subKey, 28);
            state[12] = (uint)counter;
            state[13] = 0u;
            state[14] = ReadUInt32(nonce, 16);
            state[15] = ReadUInt32(nonce, 20);
        }

        /// <summary>
        /// position is the byte index inside the current block. When it reaches 0, a new block is
        /// computed before that byte is used, so a call starting at offset 0 always computes a new
        /// block.
        /// </summary>
        internal static void XorKeystream(byte[] output, uint[] state, uint[] working, byte[] keystream, int offset)
        {
            int position;
            for (int i = 0; i < output.Length; i++)
            {
                position = (i + offset) % 64;
                if (position == 0)
                {
                    ComputeBlock(Rounds, state, working, keystream);
                    // Word 12 increments after each block. If it wraps to zero,
                    // CryptographicException is thrown before any byte of that block is applied,
                    // and word 12 stays at zero.
                    if (++state[12] == 0)
                    {
                        throw new CryptographicException("The ChaCha counter overflow.");
                    }
                }
                output[i] = (byte)(keystream[position] ^ output[i]);
            }
        }
    }
}
