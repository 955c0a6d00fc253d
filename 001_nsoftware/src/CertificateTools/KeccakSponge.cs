/*
 * Computes SHA3 digests and SHAKE output with a Keccak sponge. The state holds 25 64-bit lanes,
 * and the buffer holds one rate-sized block. The calls must run in order: Init, Absorb (any number
 * of times), Pad once, then Squeeze. Absorb XORs each full block into the state and permutes it.
 * Pad absorbs the final block and leaves the first output block in the buffer, which the SHA3
 * helpers copy directly.
 */
using System;

namespace CertificateTools
{
    // Keccak sponge with one-shot SHA3 and SHAKE helpers.
    internal class KeccakSponge
    {
        private readonly ulong[] state = new ulong[25];
        /// <summary>
        /// Sized for the largest rate used here (168); a rate above 168 would overflow it.
        /// </summary>
        private readonly byte[] buffer = new byte[168];
        private int rate, position; private bool finalized;

        // Resets the sponge for the given rate in bytes.
        public void Init(int rateBytes) { rate = rateBytes; position = 0; finalized = false; for (int i = 0; i < state.Length; i++) state[i] = 0UL; }

        // Absorbs message bytes, buffering a partial block.
        public void Absorb(byte[] input, int offset, int length)
        {
            while (length > 0)
            {
                // Takes only what fits in the current block. Example: with rate 136, position 100
                // and 50 input bytes, 36 bytes complete the block, the state is permuted, and the
                // other 14 start a new block at position 0.
                int chunk = rate - position;
                if (chunk > length) chunk = length;
                Array.Copy(input, offset, buffer, position, chunk);
                position += chunk; offset += chunk; length -= chunk;
                if (position == rate) { XorBlockIntoState(rate); Permute(); position = 0; }
            }
        }

        // Applies the domain byte and 10*1 padding, absorbs the last block and
        // leaves the first output block in the buffer.
        public void Pad(byte domain)
        {
            // Absorb resets position to 0 whenever a block fills, so position is below rate here.
            // If position is rate-1, the domain byte and 0x80 share the last byte (0x06 becomes
            // 0x86).
            buffer[position++] = domain;
            while (position < rate) buffer[position++] = 0x00;
            buffer[rate - 1] ^= 0x80;
            // Position returns to 0 so Squeeze starts at the first byte of the extracted block.
            XorBlockIntoState(rate); Permute(); ExtractStateToBuffer(rate); position = 0; finalized = true;
        }

        // Squeezes output bytes from the padded sponge.
        public void Squeeze(byte[] output, int offset, int length)
        {
            // Position, not pos, is kept between calls, so repeated Squeeze calls continue the
            // same output stream.
            int pos = 0;
            while (pos < length)
            {
                // The buffered block is used up, so another permutation produces the next rate
                // bytes.
                if (position == rate) { Permute(); ExtractStateToBuffer(rate); position = 0; }
                int take = rate - position;
                if (take > length - pos) take = length - pos;
                Array.Copy(buffer, position, output, offset + pos, take);
                position += take; pos += take;
            }
        }

        private void XorBlockIntoState(int bytes)
        {
            // All rates used here are multiples of 8: 168, 136 and 72 give 21, 17 and 9 lanes.
            int lanes = bytes >> 3;
            for (int i = 0; i < lanes; i++)
                state[i] ^= TlsHandshake.LittleEndianConverter.ReadUInt64(buffer, i << 3);
        }

        private void ExtractStateToBuffer(int bytes)
        {
            int lanes = bytes >> 3;
            for (int i = 0; i < lanes; i++)
                TlsHandshake.LittleEndianConverter.WriteUInt64(state[i], buffer, i << 3);
        }

        // Keccak-f1600 permutation (24 rounds)
        private void Permute()
        {
            // _A is the state array itself, so the permutation updates the state in place. Lane i
            // sits at column i % 5 and row i / 5. In these loops x counts rows (k = x*5) and y
            // counts columns.
            ulong[] _A = state, _C = new ulong[5], _D = new ulong[5], _B = new ulong[25];
            for (int round = 0; round < 24; round++)
            {
                // Theta
                for (int x = 0; x < 5; x++)
                    _C[x] = _A[x] ^ _A[x + 5] ^ _A[x + 10] ^ _A[x + 15] ^ _A[x + 20];
                // (x + 4) % 5 is x-1 without a negative modulo. D mixes the left column parity
                // with the right column parity rotated by 1.
                for (int x = 0; x < 5; x++)
                    _D[x] = _C[(x + 4) % 5] ^ ((_C[(x + 1) % 5] << 1) | (_C[(x + 1) % 5] >> 63));
                for (int x = 0; x < 5; x++)
                { int k = x * 5; for (int y = 0; y < 5; y++) _A[k + y] ^= _D[y]; }
                // Rho+Pi
                for (int x = 0; x < 5; x++)
                {
                    int k0 = x * 5;
                    for (int y = 0; y < 5; y++)
                    {
                        // Moves lane (column y, row x) to column x, row 2y+3x after rotating it.
                        // For lane 0 the offset is 0, and C# masks the shift by 64 to 0, so that
                        // lane stays unchanged.
                        int idx = k0 + y, xP = x, yP = (2 * y + 3 * x) % 5;
                        _B[yP * 5 + xP] = (_A[idx] << RotationOffsets[idx]) | (_A[idx] >> (64 - RotationOffsets[idx]));
                    }
                }
                // Chi
                for (int x = 0; x < 5; x++)
                { int k = x * 5; for (int y = 0; y < 5; y++) _A[k + y] = _B[k + y] ^ (~_B[k + (y + 1) % 5] & _B[k + (y + 2) % 5]); }
                // Iota
                _A[0] ^= RoundConstants[round];
            }
        }

        // SHAKE128: rate=168
        public static void Shake128(byte[] output, int outOffset, int outLength,
                              byte[] input, int inOffset, int inLength)
        { var sponge = new KeccakSponge(); sponge.Init(168); sponge.Absorb(input, inOffset, inLength); sponge.Pad(0x1F); sponge.Squeeze(output, outOffset, outLength); }

        // SHAKE256: rate=136
        public static void Shake256(byte[] output, int outOffset, int outLength,
                                byte[] input, int inOffset, int inLength)
        { var sponge = new KeccakSponge(); sponge.Init(136); sponge.Absorb(input, inOffset, inLength); sponge.Pad(0x1F); sponge.Squeeze(output, outOffset, outLength); }

        // SHA3-256: rate=136, 32-byte digest
        public static void Sha3_256(byte[] output, byte[] input, int offset, int length)
        {
            if (output.Length < 32)
                throw new System.ArgumentException("sha3_256 output buffer too small");
            var sponge = new KeccakSponge();
            sponge.Init(136);
            sponge.Absorb(input, offset, length);
            // The domain byte is 0x06 for SHA3, while the SHAKE helpers pad with 0x1F.
            sponge.Pad(0x06);
            // The 32-byte digest fits inside the 136-byte block Pad left in the buffer, so no
            // Squeeze is needed.
            Array.Copy(sponge.buffer, 0, output, 0, 32);
        }

        // SHA3-512: rate=72, 64-byte digest
        public static void Sha3_512(byte[] output, byte[] input, int offset, int length)
        {
            if (output.Length < 64)
                throw new System.ArgumentException("sha3_512 output buffer too small");
            var sponge = new KeccakSponge();
            sponge.Init(72); sponge.Absorb(input, offset, length); sponge.Pad(0x06);
            // The 64 bytes fit in the 72-byte block, so they are read straight from the buffer.
            Array.Copy(sponge.buffer, 0, output, 0, 64);
        }

        // Keccak-f1600 round constants
        private static ulong[] RoundConstants = new ulong[] {
            0x0000000000000001UL,0x0000000000008082UL,0x800000000000808AUL,0x8000000080008000UL,
            0x000000000000808BUL,0x0000000080000001UL,0x8000000080008081UL,0x8000000000008009UL,
            0x000000000000008AUL,0x0000000000000088UL,0x0000000080008009UL,0x000000008000000AUL,
            0x000000008000808BUL,0x800000000000008BUL,0x8000000000008089UL,0x8000000000008003UL,
            0x8000000000008002UL,0x8000000000000080UL,0x000000000000800AUL,0x800000008000000AUL,
            0x8000000080008081UL,0x8000000000008080UL,0x0000000080000001UL,0x8000000080008008UL
        };
        /// <summary>
        /// Indexed by lane number, in the same layout as the state.
        /// </summary>
        private static int[] RotationOffsets = new int[] {
            0,1,62,28,27,36,44,6,55,20,3,10,43,25,39,41,45,15,
            21,8,18,2,61,56,14 };
    }
}
