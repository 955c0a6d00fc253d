/*
 * Implements an OCB-style authenticated cipher over 16-byte blocks on a shared GcmState.
 * InitializeState derives the L values and the nonce-based starting offset, then absorbs
 * associated data. ProcessCtrBlocks handles whole message blocks, and FinalizeStream handles the
 * tail and writes the tag. Each block's offset is the previous one XORed with L[ntz(i)], the L
 * table growing lazily. Plaintext goes into Checksum, associated data into AadSum, and the tag
 * combines both.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes
{
    internal class GcmCore : GcmStateBase
    {
        const int BlockSize = 16;
        internal static void InitializeState(GcmStateBase.GcmState state, bool encrypting, byte[] key, byte[] nonce, byte[] associatedData, int tagBits)
        {
            state.IsEncrypting = encrypting;
            state.TagLength = tagBits / 8;
            state.EncryptionKeySchedule = new uint[64];
            state.CipherKeySchedule = new uint[64];
            state.Rounds = GfMultiplier.ExpandKey(key, 0, key.Length, state.EncryptionKeySchedule, state.CipherKeySchedule);
            if (encrypting) {
                // Encryption overwrites the second schedule with the encryption one; only a
                // decrypting state keeps it for the inverse cipher in ProcessCtrBlock.
                Array.Copy(state.EncryptionKeySchedule, 0, state.CipherKeySchedule, 0, 64);
            }
            state.LStar = new byte[BlockSize];
            // L* is the block cipher applied to an all-zero block, L$ is L* doubled, and L[0], the
            // first LTable entry, is L$ doubled.
            GfMultiplier.EncryptBlock(state.LStar, state.EncryptionKeySchedule, state.Rounds);
            DoubleBlock(state.LStar, 0, state.LDollar);
            state.LTable = new ByteBuilder();
            DoubleBlock(state.LDollar, 0, state.WorkBlock);
            state.LTable.Append(state.WorkBlock);
            ComputeStretch(nonce, state);
            // The low six bits of the last nonce byte (0 to 63) pick the bit position in Stretch
            // where the initial offset starts.
            ComputeInitialOffset(nonce[nonce.Length - 1] & 0x3f, state);
            state.Checksum = new byte[BlockSize];
            state.AadSum = new byte[BlockSize];
            state.AadOffset = new byte[BlockSize];
            state.AadBuffer = new byte[BlockSize];
            state.AadBufferLength = 0;
            state.AadBlockCount = 0L;
            state.BlockCount = 0L;
            if (associatedData != null) {
                UpdateGhash(associatedData, state);
            }
        }

        internal static void UpdateGhash(byte[] data, GcmStateBase.GcmState state)
        {
            for (int i = 0; i < data.Length; ++i) {
                // Every 16th buffered byte triggers hashing of a full block; 20 bytes hash one
                // block and leave 4 buffered for FinalizeStream.
                state.AadBuffer[state.AadBufferLength++] = data[i];
                if (state.AadBufferLength == BlockSize) {
                    HashFullAadBlock(state);
                }
            }
        }

        internal static void ProcessCtrBlocks(GcmStateBase.GcmState state, byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
        {
            int blockCount = length / BlockSize;
            for (int i = 0; i < blockCount; ++i) {
                // Only whole blocks are handled (length 40 covers 32 bytes); copying through
                // WorkBlock lets input and output be the same array.
                Array.Copy(input, inputOffset + i * BlockSize, state.WorkBlock, 0, BlockSize);
                ProcessCtrBlock(state, state.WorkBlock);
                Array.Copy(state.WorkBlock, 0, output, outputOffset + i * BlockSize, BlockSize);
            }
        }

        internal static void ProcessCtrBlock(GcmStateBase.GcmState state, byte[] block)
        {
            if (state.IsEncrypting) {
                // The checksum must see plaintext, so encryption XORs it in before the transform
                // and decryption after.
                XorBlock(state.Checksum, block, 0);
            }
            state.BlockCount += 1L;
            // Block numbers 1, 2, 3, 4 have 0, 1, 0, 2 trailing zeros, selecting L[0], L[1], L[0],
            // L[2].
            int lOffset = GetLOffset(CountTrailingZeros(state.BlockCount), state);
            XorBlock(state.Offset, state.LTable.GetBuffer(), lOffset);
            XorBlock(block, state.Offset, 0);
            if (state.IsEncrypting) {
                GfMultiplier.EncryptBlock(block, state.CipherKeySchedule, state.Rounds);
                XorBlock(block, state.Offset, 0);
            } else {
                GfMultiplier.DecryptBlock(block, state.CipherKeySchedule, state.Rounds);
                XorBlock(block, state.Offset, 0);
                XorBlock(state.Checksum, block, 0);
            }
        }

        internal static void FinalizeStream(GcmStateBase.GcmState state, byte[] data, byte[] tag)
        {
            // Whole blocks are processed in place; the under-16-byte tail goes through a recursive
            // call that also writes the tag, then is copied back.
            if (data.Length >= BlockSize) {
                int remainder = data.Length % BlockSize;
                int fullLength = data.Length - remainder;
                ProcessCtrBlocks(state, data, 0, fullLength, data, 0);
                byte[] tail = new byte[remainder];
                Array.Copy(data, fullLength, tail, 0, remainder);
                FinalizeStream(state, tail, tag);
                Array.Copy(tail, 0, data, fullLength, remainder);
                return;
            }
            if (state.AadBufferLength > 0) {
                // Leftover associated data is padded with 0x80 and zeros and hashed with L* as its
                // mask.
                ApplyPadding(state.AadBuffer, state.AadBufferLength);
                HashBlock(state.LStar, 0, state);
            }
            int length = data.Length;
            if (length > 0) {
                byte[] block = new byte[BlockSize];
                if (length >= BlockSize) {
                    throw new CryptographicException("Invalid arg: data");
                }
                Array.Copy(data, 0, block, 0, length);
                // The pad bytes also get XORed with the keystream, but only the first length bytes
                // are copied back.
                if (state.IsEncrypting) {
                    ApplyPadding(block, length);
                    XorBlock(state.Checksum, block, 0);
                }
                // The final partial block uses offset XOR L*, and its keystream is that offset
                // through the encryption schedule in both directions.
                XorBlock(state.Offset, state.LStar, 0);
                byte[] pad = new byte[BlockSize];
                Array.Copy(state.Offset, 0, pad, 0, pad.Length);
                GfMultiplier.EncryptBlock(pad, state.EncryptionKeySchedule, state.Rounds);
                XorBlock(block, pad, 0);
                Array.Copy(block, 0, data, 0, length);
                if (!state.IsEncrypting) {
                    ApplyPadding(block, length);
                    XorBlock(state.Checksum, block, 0);
                }
            }
            // Tag is E(Checksum XOR Offset XOR L$) XOR AadSum, cut to TagLength bytes; Checksum is
            // overwritten, so the state needs a new InitializeState.
            XorBlock(state.Checksum, state.Offset, 0);
            XorBlock(state.Checksum, state.LDollar, 0);
            GfMultiplier.EncryptBlock(state.Checksum, state.EncryptionKeySchedule, state.Rounds);
            XorBlock(state.Checksum, state.AadSum, 0);
            Array.Copy(state.Checksum, 0, tag, 0, state.TagLength);
        }

        private static void HashFullAadBlock(GcmStateBase.GcmState state)
        {
            state.AadBlockCount += 1L;
            int lOffset = GetLOffset(CountTrailingZeros(state.AadBlockCount), state);
            HashAadBlockAt(lOffset, state);
            state.AadBufferLength = 0;
        }

        private static void HashAadBlockAt(int lOffset, GcmStateBase.GcmState state)
        {
            HashBlock(state.LTable.GetBuffer(), lOffset, state);
        }

        private static void HashBlock(byte[] mask, int maskOffset, GcmStateBase.GcmState state)
        {
            // The offset chain advances by the mask, and the masked block is encrypted and XORed
            // into AadSum, overwriting AadBuffer.
            XorBlock(state.AadOffset, mask, maskOffset);
            XorBlock(state.AadBuffer, state.AadOffset, 0);
            GfMultiplier.EncryptBlock(state.AadBuffer, state.EncryptionKeySchedule, state.Rounds);
            XorBlock(state.AadSum, state.AadBuffer, 0);
        }

        private static int GetLOffset(int index, GcmStateBase.GcmState state)
        {
            // Missing 16-byte entries up to index are made by doubling the previous one; with 1
            // entry and index 2, L[1] and L[2] are appended. Returns L[index]'s byte offset.
            int count = state.LTable.GetLength() / 16;
            byte[] next = new byte[BlockSize];
            for (int i = count; i <= index; i++) {
                int previousOffset = i * 16 - BlockSize;
                DoubleBlock(state.LTable.GetBuffer(), previousOffset, next);
                state.LTable.Append(next);
            }
            return index * 16;
        }

        private static void ComputeInitialOffset(int bottom, GcmStateBase.GcmState state)
        {
            // Example: bottom 10 gives byteIndex 1 and shift 2, so each output byte is
            // Stretch[i+1] shifted left 2 joined with the top 2 bits of Stretch[i+2]; index 23 is
            // the highest read.
            int shift = bottom % 8;
            int byteIndex = bottom / 8;
            if (shift == 0) {
                Array.Copy(state.Stretch, byteIndex, state.InitialOffset, 0, BlockSize);
            } else {
                for (int i = 0; i < BlockSize; i++) {
                    int high = state.Stretch[byteIndex] & 0xff;
                    byteIndex++;
                    int low = state.Stretch[byteIndex] & 0xff;
                    state.InitialOffset[i] = (byte)(high << shift | low >> 8 - shift);
                }
            }
            Array.Copy(state.InitialOffset, 0, state.Offset, 0, BlockSize);
        }

        private static void ComputeStretch(byte[] nonce, GcmStateBase.GcmState state)
        {
            byte[] block = new byte[BlockSize];
            // Right-aligns the nonce; byte 0 gets TagLength shifted left 4 (12 gives 192), a 1 bit
            // precedes the nonce, and the last byte's low six bits, used as bottom, are cleared.
            Array.Copy(nonce, 0, block, block.Length - nonce.Length, nonce.Length);
            block[0] = (byte)(state.TagLength << 4);
            block[15 - nonce.Length] |= 1;
            block[15] = (byte)(block[15] & 0xc0);
            GfMultiplier.EncryptBlock(block, state.EncryptionKeySchedule, state.Rounds);
            Array.Copy(block, 0, state.Stretch, 0, BlockSize);
            // Stretch fills 24 bytes: the 16 encrypted bytes, then 8 XORs of adjacent encrypted
            // bytes.
            for (int i = 0; i < 8; i++) {
                state.Stretch[BlockSize + i] = (byte)(block[i] ^ block[i + 1]);
            }
        }

        private static void ApplyPadding(byte[] block, int length)
        {
            block[length] = 128;
            for (int i = length + 1; i < BlockSize; i++) {
                block[i] = 0;
            }
        }

        private static void DoubleBlock(byte[] input, int inputOffset, byte[] output)
        {
            int carry = ShiftLeft(input, inputOffset, output);
            // If the top bit shifted out, 0x87 is XORed into the last byte; with carry 0 the shift
            // by 8 turns 135 into 0.
            output[15] ^= (byte)(135 >> (1 - carry << 3));
        }

        private static int ShiftLeft(byte[] input, int inputOffset, byte[] output)
        {
            int carry = 0;
            for (int i = 15; i >= 0; i--) {
                int value = (int)(input[inputOffset + i] & 0xff);
                output[i] = (byte)(value << 1 | carry);
                carry = (value >> 7 & 1);
            }
            return carry;
        }

        private static void XorBlock(byte[] target, byte[] source, int sourceOffset)
        {
            for (int i = 15; i >= 0; i--) {
                target[i] ^= source[sourceOffset + i];
            }
        }

        private static int CountTrailingZeros(long value)
        {
            // Zero would loop forever, so it returns 64; callers pass counters already incremented
            // to at least 1. Example: 12 (binary 1100) gives 2.
            if (value == 0) return 64;

            int count = 0;
            while ((value & 1) == 0)
            {
                count += 1;
                value >>= 1;
            }

            return count;
        }
    }
}
