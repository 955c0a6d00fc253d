/*
 * Produces pseudorandom bytes from a hash-based deterministic generator that seeds itself from
 * RandomSource2. The first non-empty Generate call instantiates the state: V is derived from
 * entropy, nonce and personalization, and C is derived from V. Each request then optionally mixes
 * additional input into V, expands a copy of V into the output, and advances V by a hash of V, by
 * C and by the request counter. A reseed replaces V and C from fresh entropy once the counter
 * passes its limit, or on every request when prediction resistance is on. V, C and the counter are
 * shared by all calls, and nothing here locks them.
 */
using System;
using System.Security.Cryptography;
using System.Globalization;

namespace TlsHandshake {
    /*
     * Hash_DRBG random number generator.
     * */
    internal class HashDrbgGenerator : RandomNumberGenerator {
        private static byte[] ZeroByte = new byte[1];
        private static byte[] OneByte = new byte[] { 1 };

        private RandomSource2 entropySource;
        private HashEngine hashEngine;
        private int seedLengthBits;
        private int entropyLength;
        private byte[] nonce;
        private byte[] personalization;
        private bool predictionResistance;
        private byte[] stateV;
        private byte[] stateC;
        private long reseedCounter;

        /// <summary>
        /// Defaults to SHA-256 with a 440-bit seed, 32 bytes of entropy per seeding, no nonce or
        /// personalization, and no prediction resistance.
        /// </summary>
        public HashDrbgGenerator() {
            hashEngine = new HashEngine();
            hashEngine.SendText("sha256");

            seedLengthBits = 440;
            entropyLength = 32;
            nonce = null;
            personalization = null;
            predictionResistance = false;
            reseedCounter = 0;
        }

        public HashDrbgGenerator(string hashName, byte[] nonceValue, byte[] personalizationValue, int securityStrength, bool usePredictionResistance) {
            string algorithm = hashName.ToLower(CultureInfo.InvariantCulture);
            hashEngine = new HashEngine();
            hashEngine.SendText(algorithm);

            nonce = nonceValue;
            personalization = personalizationValue;
            // securityStrength is in bits and is rounded up to whole bytes of entropy; for
            // example, 112 gives 14 and 256 gives 32.
            entropyLength = (securityStrength + 7) / 8;
            predictionResistance = usePredictionResistance;

            reseedCounter = 0;

            // The seed is 440 bits for the listed hashes whose output is at most 256 bits and 888
            // bits for SHA-384 and SHA-512. Any other name throws.
            if (algorithm.Equals("sha1") || algorithm.Equals("sha224") || algorithm.Equals("sha256") || algorithm.Equals("sha512/224") || algorithm.Equals("sha512/256")) {
                seedLengthBits = 440;
            } else if (algorithm.Equals("sha384") || algorithm.Equals("sha512")) {
                seedLengthBits = 888;
            } else {
                throw new CryptographicException("Could not create Hash_DRBG: \"" + hashName + "\" not supported.");
            }
        }

        /// <summary>
        /// Each zero byte is replaced by drawing one fresh byte at a time until that byte is
        /// non-zero. Every draw is a full Generate call, so it advances V and the counter.
        /// </summary>
        public override void GetNonZeroBytes(byte[] data) {
            GetBytes(data);
            byte[] one = new byte[1];
            for (int i = 0; i < data.Length; i++) {
                while (data[i] == 0) {
                    GetBytes(one);
                    data[i] = one[0];
                }
            }
        }

        public override void GetBytes(byte[] data) {
            Generate(data, null);
        }

        /// <summary>
        /// An empty output returns at once without seeding. The first non-empty call seeds the
        /// generator, because entropySource stays null until Instantiate runs. Any failure,
        /// including the size check in GenerateBits, is rethrown as a MailException built from the
        /// original message.
        /// </summary>
        public void Generate(byte[] output, byte[] additionalInput) {
            if (output.Length != 0) {
                try {
                    if (entropySource == null) {
                        Instantiate();
                    }

                    GenerateBits(output, additionalInput);
                } catch (Exception ex) {
                    throw new MailException(ex.Message);
                }
            }
        }

        private void Instantiate() {
            entropySource = new RandomSource2();
            byte[] entropy = GetEntropy();
            // HashDf skips a nonce or personalization that is null.
            UpdateState(entropy, nonce, personalization, null);
        }

        private void Reseed(byte[] additionalInput) {
            byte[] entropy = GetEntropy();
            // The leading 0x01 and the old V keep reseed input distinct from the initial seeding,
            // where the entropy comes first.
            UpdateState(OneByte, stateV, entropy, additionalInput);
        }

        private void GenerateBits(byte[] output, byte[] additionalInput) {
            // Requests are capped at 524288 bits, which is 65536 bytes per call.
            if (output.Length * 8 > 524288) {
                throw new CryptographicException("Invalid data length");
            } else {
                // The reseed limit on the counter is 2^48. After a reseed the additional input has
                // already been mixed in, so it is cleared to keep it from being folded into V a
                // second time.
                if (reseedCounter > 281474976710656 || predictionResistance == true) {
                    Reseed(additionalInput);
                    additionalInput = null;
                }

                byte[] prefix = new byte[1];

                // Additional input is folded in as V plus the hash of 0x02, V and the input.
                if (additionalInput != null) {
                    prefix[0] = 2;
                    hashEngine.Flush();
                    hashEngine.SendBytes(prefix, 0, 1, false);
                    hashEngine.SendBytes(stateV, 0, stateV.Length, false);
                    hashEngine.SendBytes(additionalInput, 0, additionalInput.Length, true);
                    AddTo(stateV, hashEngine.ReadBytes());
                }

                // Output comes from a copy of V, so V changes only through the update below.
                HashGen(output);

                // After each request V becomes V plus the hash of 0x03 and V, plus C, plus the
                // counter.
                prefix[0] = 3;
                hashEngine.Flush();
                hashEngine.SendBytes(prefix, 0, 1, false);
                hashEngine.SendBytes(stateV, 0, stateV.Length, true);

                // Only the low 32 bits of the counter are added, in big-endian order; a counter of
                // 1 gives {0, 0, 0, 1}.
                byte[] counterBytes = new byte[] {
            (byte)(reseedCounter >> 24), (byte)(reseedCounter >> 16), (byte)(reseedCounter >> 8), (byte)(reseedCounter)};

                AddTo(stateV, hashEngine.ReadBytes());
                AddTo(stateV, stateC);
                AddTo(stateV, counterBytes);

                reseedCounter++;
            }
        }

        /// <summary>
        /// Sets V from the four inputs and C from 0x00 followed by V, then restarts the counter at
        /// 1. Instantiate and Reseed both go through this method.
        /// </summary>
        private void UpdateState(byte[] input1, byte[] input2, byte[] input3, byte[] input4) {
            stateV = HashDf(input1, input2, input3, input4);
            stateC = HashDf(ZeroByte, stateV, null, null);
            reseedCounter = 1;
        }

        private byte[] GetEntropy() {
            byte[] entropy = new byte[entropyLength];
            entropySource.NextBytes(entropy);
            return entropy;
        }

        /// <summary>
        /// Fills the output by hashing successive values of a copy of V and adding one to the copy
        /// after each block. With SHA-256 and 40 bytes, blocks is 2: the first pass copies 32 bytes
        /// and the second copies the remaining 8.
        /// </summary>
        private void HashGen(byte[] output) {
            int outputLength = output.Length;
            int hashSize = hashEngine.GetHashSize();
            int blocks = (outputLength + hashSize - 1) / hashSize;

            byte[] data = new byte[stateV.Length];
            Array.Copy(stateV, 0, data, 0, stateV.Length);

            hashEngine.Flush();
            int offset = 0;

            for (int i = 0; i <= blocks; i++) {
                // The last block is clipped to the bytes still needed.
                int count = hashSize + offset > outputLength ? outputLength - offset : hashSize;
                Array.Copy(hashEngine.ComputeHash(data), 0, output, offset, count);
                offset += count;
                AddTo(data, OneByte);
            }
        }

        /// <summary>
        /// Stretches the concatenated non-null inputs to seedLengthBits/8 bytes. Each pass hashes a
        /// one-byte counter, the bit length and the inputs. For 440 bits and SHA-256 the result is
        /// 55 bytes, filled by two passes of 32 and 23 bytes.
        /// </summary>
        private byte[] HashDf(byte[] input1, byte[] input2, byte[] input3, byte[] input4) {
            byte counter = 1;
            int hashSize = hashEngine.GetHashSize();
            int iterations = (seedLengthBits / 8 + hashSize - 1) / hashSize;
            int offset = 0;
            byte[] header = new byte[5];
            byte[] result = new byte[seedLengthBits / 8];

            for (int i = 1; i <= iterations; i++) {
                header[0] = counter;
                // The requested length is written as a 4-byte big-endian bit count, so 440 becomes
                // 00 00 01 B8.
                header[1] = (byte)(seedLengthBits >> 24);
                header[2] = (byte)(seedLengthBits >> 16);
                header[3] = (byte)(seedLengthBits >> 8);
                header[4] = (byte)seedLengthBits;

                hashEngine.Flush();
                hashEngine.SendBytes(header, 0, 5, false);

                if (input1 != null) {
                    hashEngine.SendBytes(input1, 0, input1.Length, false);
                }

                if (input2 != null) {
                    hashEngine.SendBytes(input2, 0, input2.Length, false);
                }

                if (input3 != null) {
                    hashEngine.SendBytes(input3, 0, input3.Length, false);
                }

                if (input4 != null) {
                    hashEngine.SendBytes(input4, 0, input4.Length, false);
                }

                int count = hashSize + offset > result.Length ? result.Length - offset : hashSize;
                // The last SendBytes of each pass carries true, the same pattern this class uses
                // before every ReadBytes.
                hashEngine.SendBytes(LicenseChecker.Empty, 0, 0, true);
                Array.Copy(hashEngine.ReadBytes(), 0, result, offset, count);
                offset += count;
                counter++;
            }

            return result;
        }

        /// <summary>
        /// Adds addend into target in place, treating both as big-endian unsigned integers, modulo
        /// 2 to the power of 8 times target.Length; a carry out of the top byte is dropped. addend
        /// must be no longer than target. For example, {0x01, 0xFF} plus {0x01} gives {0x02, 0x00}.
        /// </summary>
        private void AddTo(byte[] target, byte[] addend) {
            int carry = 0;

            for (int i = 1; i <= addend.Length; i++) {
                int sum = (target[(target.Length - i)] & 0xFF) + (addend[(addend.Length - i)] & 0xFF) + carry;
                carry = sum > 0xFF ? 1 : 0;
                target[(target.Length - i)] = (byte)sum;
            }

            for (int i = addend.Length + 1; i <= target.Length; i++) {
                int sum = (target[(target.Length - i)] & 0xFF) + carry;
                carry = sum > 0xFF ? 1 : 0;
                target[(target.Length - i)] = (byte)sum;
            }
        }
    }
}
