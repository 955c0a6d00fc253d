/*
 * Implements the Keccak-f[1600] sponge and builds SHA3-256, SHA3-512, SHAKE128 and SHAKE256 on it.
 * Each helper creates a fresh sponge and calls Initialize, Absorb and PadAndFinalize in that
 * order, then either calls Squeeze or reads the buffer directly. Absorb fills _buffer one
 * rate-sized block at a time, XORs each full block into _state as little-endian words and runs
 * Permute. PadAndFinalize pads the last block, permutes once more and leaves the first output
 * block in _buffer. Squeeze hands that block out and permutes again whenever it is used up.
 */
using System;

namespace TlsHandshake
{
    /// <summary>
    /// Minimal SHA3 sponge (SHA3-256, SHA3-512, SHAKE128, SHAKE256) used for
    /// the ML-KEM operations. Provider-private; not exposed via the public API.
    /// </summary>
    internal sealed class KeccakSponge
    {
        /// <summary>
        /// Keccak state of 25 64-bit lanes (200 bytes); lane (x, y) lives at index y * 5 + x.
        /// </summary>
        private readonly ulong[]  _state     = new ulong[25];
        /// <summary>
        /// Holds partial input while absorbing and the current output block while squeezing; its
        /// 168 bytes bound every rate passed to Initialize.
        /// </summary>
        private readonly byte[]   _buffer    = new byte[168];   // SHAKE128 rate is the max rate we use
        /// <summary>
        /// Bytes per block: 168 for SHAKE128, 136 for SHAKE256 and SHA3-256, 72 for SHA3-512; each
        /// is a multiple of 8, so a block maps onto whole lanes.
        /// </summary>
        private int               _rate;
        /// <summary>
        /// Next unused byte in _buffer; it counts input bytes while absorbing and consumed output
        /// bytes while squeezing.
        /// </summary>
        private int               _position;
        private bool              _squeezing;

        // Keccak round constants
        private static ulong[] RoundConstants = new ulong[] {
            0x0000000000000001UL, 0x0000000000008082UL, 0x800000000000808AUL,
            0x8000000080008000UL, 0x000000000000808BUL, 0x0000000080000001UL,
            0x8000000080008081UL, 0x8000000000008009UL, 0x000000000000008AUL,
            0x0000000000000088UL, 0x0000000080008009UL, 0x000000008000000AUL,
            0x000000008000808BUL, 0x800000000000008BUL, 0x8000000000008089UL,
            0x8000000000008003UL, 0x8000000000008002UL, 0x8000000000000080UL,
            0x000000000000800AUL, 0x800000008000000AUL, 0x8000000080008081UL,
            0x8000000000008080UL, 0x0000000080000001UL, 0x8000000080008008UL,
        };

        // Offsets for rho step
        private static int[] RotationOffsets = new int[] {
             0,  1, 62, 28, 27, 36, 44,  6, 55, 20,
             3, 10, 43, 25, 39, 41, 45, 15, 21,  8,
            18,  2, 61, 56, 14,
        };

        /// <summary>
        /// Must precede Absorb; zeroing the state is what lets one instance start a new hash.
        /// </summary>
        public void Initialize(int rate)
        {
            _rate = rate;
            _position = 0;
            _squeezing = false;
            for (int i = 0; i < _state.Length; i++)
                _state[i] = 0UL;
        }

        public void Absorb(byte[] data, int offset, int count)
        {
            // Example with rate 136 and 300 input bytes: two full blocks are permuted in, leaving
            // 28 bytes buffered with _position at 28 for PadAndFinalize.
            while (count > 0) {
                int chunk = _rate - _position;
                if (chunk > count) chunk = count;
                Array.Copy(data, offset, _buffer, _position, chunk);
                _position += chunk;
                offset += chunk;
                count -= chunk;

                // A block is permuted in as soon as it fills, so _position is below _rate between
                // calls, which PadAndFinalize relies on to have room for the domain byte.
                if (_position == _rate) {
                    XorBlockIntoState(_rate);
                    Permute();
                    _position = 0;
                }
            }
        }

        public void PadAndFinalize(byte domain)
        {
            // The domain byte (0x06 for SHA3, 0x1f for SHAKE) starts the padding and the 0x80
            // below sets the block's last bit; if only one byte is free, both land in it, giving
            // domain ^ 0x80.
            _buffer[_position++] = domain;
            while (_position < _rate)
                _buffer[_position++] = 0;
            _buffer[_rate - 1] ^= 0x80;
            XorBlockIntoState(_rate);
            Permute();
            // Copies out the first block of output right away, so Sha3256 and Sha3512 can read
            // _buffer without calling Squeeze.
            WriteStateToBuffer(_rate);
            _position = 0;
            _squeezing = true;
        }

        public void Squeeze(byte[] output, int offset, int count)
        {
            int written = 0;
            while (written < count) {
                // A used-up block triggers one more permutation, so output longer than one rate
                // keeps coming from fresh state.
                if (_position == _rate) {
                    Permute();
                    WriteStateToBuffer(_rate);
                    _position = 0;
                }
                int left = _rate - _position;
                if (left > count - written) left = count - written;
                Array.Copy(_buffer, _position, output, offset + written, left);
                _position += left;
                written += left;
            }
        }

        private void XorBlockIntoState(int rate)
        {
            // rate >> 3 converts bytes to lanes (136 bytes gives 17 lanes); the remaining lanes
            // are never XORed with input or copied out.
            int words = rate >> 3;
            for (int i = 0; i < words; i++)
                _state[i] ^= LittleEndianConverter.ReadUInt64(_buffer, i << 3);
        }

        private void WriteStateToBuffer(int rate)
        {
            int words = rate >> 3;
            for (int i = 0; i < words; i++)
                LittleEndianConverter.WriteUInt64(_state[i], _buffer, i << 3);
        }

        private void Permute()
        {
            // Each of the 24 rounds applies theta (C and D), rho and pi together (into B), chi,
            // and finally iota with that round's constant.
            ulong[] S = _state;
            ulong[] C = new ulong[5];
            ulong[] D = new ulong[5];
            ulong[] B = new ulong[25];

            for (int round = 0; round < 24; round++) {
                for (int x = 0; x < 5; x++) {
                    // C[x] is the parity of the five lanes in column x.
                    C[x] = S[x] ^ S[x + 5] ^ S[x + 10] ^ S[x + 15] ^ S[x + 20];
                }
                for (int x = 0; x < 5; x++) {
                    // D[x] combines the parity of the column to the left with the column to the
                    // right rotated left by one bit.
                    D[x] = C[(x + 4) % 5] ^ ((C[(x + 1) % 5] << 1) | (C[(x + 1) % 5] >> 63));
                }
                for (int y = 0; y < 5; y++) {
                    int yo = y * 5;
                    for (int x = 0; x < 5; x++) {
                        S[yo + x] ^= D[x];
                    }
                }
                for (int y = 0; y < 5; y++) {
                    int yo = y * 5;
                    for (int x = 0; x < 5; x++) {
                        int srcIdx = yo + x;
                        int dstX = y;
                        // Pi moves lane (x, y) to (y, 2x + 3y mod 5) while rho rotates it by
                        // RotationOffsets; for offset 0 the right shift by 64 is masked to 0 in
                        // C#, so the OR returns the lane unchanged.
                        int dstY = (2 * x + 3 * y) % 5;
                        int dstIdx = dstY * 5 + dstX;
                        B[dstIdx] = (S[srcIdx] << RotationOffsets[srcIdx]) | (S[srcIdx] >> (64 - RotationOffsets[srcIdx]));
                    }
                }
                for (int y = 0; y < 5; y++) {
                    int yo = y * 5;
                    for (int x = 0; x < 5; x++) {
                        // Chi reads only B, which is why rho and pi write to a separate array
                        // instead of updating S in place.
                        S[yo + x] = B[yo + x] ^ ((~B[yo + (x + 1) % 5]) & B[yo + (x + 2) % 5]);
                    }
                }
                S[0] ^= RoundConstants[round];
            }
        }

        // ----- Public helpers -----

        public static void Shake128(byte[] output, int outputOffset, int outputLength, byte[] input, int inputOffset, int inputLength)
        {
            // SHAKE128
            KeccakSponge sponge = new KeccakSponge();
            sponge.Initialize(168);
            sponge.Absorb(input, inputOffset, inputLength);
            // 0x1f is the SHAKE domain byte; output of any length is then squeezed.
            sponge.PadAndFinalize(0x1f);
            sponge.Squeeze(output, outputOffset, outputLength);
        }

        public static void Shake256(byte[] output, int outputOffset, int outputLength, byte[] input, int inputOffset, int inputLength)
        {
            // SHAKE256
            KeccakSponge sponge = new KeccakSponge();
            sponge.Initialize(136);
            sponge.Absorb(input, inputOffset, inputLength);
            sponge.PadAndFinalize(0x1f);
            sponge.Squeeze(output, outputOffset, outputLength);
        }

        public static void Sha3256(byte[] output, byte[] input, int offset, int count)
        {
            // The size check ignores any offset, since the digest is written at index 0.
            if (output.Length < 32)
                throw new ArgumentException("sha3_256 output buffer too small");
            KeccakSponge sponge = new KeccakSponge();
            sponge.Initialize(136);
            sponge.Absorb(input, offset, count);
            sponge.PadAndFinalize(0x06);
            // The digest is the first 32 bytes of the first output block, read straight from
            // _buffer because 32 fits within the 136-byte rate.
            Array.Copy(sponge._buffer, 0, output, 0, 32);
        }

        public static void Sha3512(byte[] output, byte[] input, int offset, int count)
        {
            if (output.Length < 64)
                throw new ArgumentException("sha3_512 output buffer too small");
            KeccakSponge sponge = new KeccakSponge();
            sponge.Initialize(72);
            sponge.Absorb(input, offset, count);
            sponge.PadAndFinalize(0x06);
            // 64 digest bytes fit within the 72-byte rate, so one block suffices here too.
            Array.Copy(sponge._buffer, 0, output, 0, 64);
        }
    }
}
