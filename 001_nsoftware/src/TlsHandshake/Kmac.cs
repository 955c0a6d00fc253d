/*
 * Computes a keyed Keccak-based MAC. The key is length-prefixed and padded to the 136-byte rate,
 * then followed by the data and the encoded output length. That input is hashed by a customizable
 * SHAKE-style function whose name string is "KMAC". The helpers build the length encodings and the
 * padding. KeccakHash pads the final block with a caller-chosen domain byte and squeezes output
 * from the rate lanes.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake {
    internal class Kmac {
        //From NIST SP 800-185.
        public static byte[] ComputeKmac(byte[] key, byte[] data, int outputBits, byte[] customization) {
            // customization must be non-null. The function name here is never empty, so CShake
            // always takes its first branch for these calls.
            return CShake(Concat3(BytePad(EncodeString(key), 136), data, RightEncode(outputBits)), outputBits / 8, StringUtil.ToBytes("KMAC"), customization);
        }

        private static byte[] CShake(byte[] data, int outputLength, byte[] functionName, byte[] customization) {
            try {
                if (functionName.Length != 0 || customization.Length != 0) {
                    byte[] input = Concat(BytePad(Concat(EncodeString(functionName), EncodeString(customization)), 136), data);
                    // KeccakHash takes the output size in bits and writes 4 as the domain byte in
                    // the final block.
                    return (new KeccakHash((outputLength * 8), 4)).ComputeHash(input);
                }

                // If the customization is empty, this is the same as cSHAKE:
                Shake256 shake = new Shake256();
                shake.SetOutputLength(outputLength * 8);
                return shake.ComputeHash(data);
            } catch (CryptographicException ex) {
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Prefixes data with the left encoding of width and zero-fills up to the next multiple of
        /// width. A 32-byte key encodes as 35 bytes; with the 2-byte prefix that makes 37, so 99
        /// zero bytes bring it to 136.
        /// </summary>
        private static byte[] BytePad(byte[] data, int width) {
            byte[] prefix = LeftEncode(width);

            int length = prefix.Length + data.Length;
            int padding = width - (length % width);
            // Input that already ends on a multiple of width gets no extra zero block.
            if (padding != width) {
                length += padding;
            }

            byte[] result = new byte[length];
            Array.Copy(prefix, 0, result, 0, prefix.Length);
            Array.Copy(data, 0, result, prefix.Length, data.Length);
            return result;
        }

        private static byte[] Concat(byte[] first, byte[] second) {
            byte[] result = new byte[first.Length + second.Length];
            Array.Copy(first, 0, result, 0, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);

            return result;
        }

        private static byte[] Concat3(byte[] first, byte[] second, byte[] third) {
            byte[] result = new byte[first.Length + second.Length + third.Length];
            Array.Copy(first, 0, result, 0, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            Array.Copy(third, 0, result, first.Length + second.Length, third.Length);

            return result;
        }

        private static byte[] EncodeString(byte[] data) {
            return Concat(LeftEncode(data.Length * 8), data);
        }

        /// <summary>
        /// Writes the fewest big-endian bytes that hold value, after a one-byte count. 256 gives
        /// {2, 0x01, 0x00} and 0 gives {1, 0}.
        /// </summary>
        private static byte[] LeftEncode(int value) {
            //lets the verifier parse the string and check its length.
            int byteCount = 1;
            int remaining = value;

            while ((remaining = remaining >> 8) != 0) {
                byteCount++;
            }

            byte[] result = new byte[byteCount + 1];
            result[0] = (byte)byteCount;
            for (int i = 1; i <= byteCount; i++) {
                result[i] = (byte)(value >> (8 * (byteCount - i)));
            }

            return result;
        }

        /// <summary>
        /// Works like LeftEncode but puts the count after the value bytes, so 256 gives {0x01,
        /// 0x00, 2}.
        /// </summary>
        private static byte[] RightEncode(int value) {
            //lets the verifier parse the string and check its length.
            int byteCount = 1;
            int remaining = value;

            while ((remaining = remaining >> 8) != 0) {
                byteCount++;
            }

            byte[] result = new byte[byteCount + 1];
            for (int i = 0; i < byteCount; i++) {
                result[i] = (byte)(value >> (8 * (byteCount - i - 1)));
            }

            result[byteCount] = (byte)byteCount;

            return result;
        }
    }

    internal class KeccakHash : KeccakBase {
        private byte suffix;

        /// <summary>
        /// The rate is fixed at 136 bytes. suffix is the byte written right after the data in the
        /// final block.
        /// </summary>
        public KeccakHash(int size, byte suffix) {
            HashSizeValue = size;
            rateBytes = 136;
            capacityBits = 256;
            this.suffix = suffix;

            Initialize();
        }

        /// <summary>
        /// Absorbs the padded last block, then reads output bytes little-endian from the first
        /// rateBytes/8 lanes (17 lanes), taken in x + 5y order. When more output is needed, each
        /// further pass absorbs an all-zero block before reading again.
        /// </summary>
        protected override byte[] HashFinal() {
            byte[] block = PadFinal(dataQueue, dataQueueLength);
            HashValue = new byte[HashSizeValue / 8];

            int outputIndex = 0;
            while (outputIndex < HashSizeValue / 8) {
                AbsorbBlock(block, rateBytes);
                for (int y = 0; y < 5; y++) {
                    for (int x = 0; x < 5; x++) {
                        if (x + (5 * y) < rateBytes / 8) {
                            ulong lane = state[x][y];
                            for (int i = 0; i < 8 && outputIndex < HashSizeValue / 8; i++) {
                                HashValue[outputIndex] = (byte)lane;
                                outputIndex++;
                                lane >>= 8;
                            }
                        }
                    }
                }
                block = new byte[rateBytes];
            }

            return HashValue;
        }

        private byte[] PadFinal(byte[] data, int length) {
            // Padding always adds at least one byte. With 0 pending bytes the padded block is a
            // full 136 bytes. With 135 pending bytes the suffix and the closing 0x80 share the
            // last byte, giving 0x84 for suffix 4.
            int paddedLength = length + rateBytes - (length % rateBytes);
            byte[] result = new byte[paddedLength];
            Array.Copy(data, 0, result, 0, length);
            result[length] = suffix;
            result[paddedLength - 1] ^= 0x80;

            return result;
        }
    }
}
