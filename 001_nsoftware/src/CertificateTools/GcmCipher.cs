/*
 * Provides AES-GCM authenticated encryption with a 128-bit block, keys of 128 to 256 bits, tags of
 * 96 to 128 bits, a 96-bit default tag and 12-byte generated IVs. Each transform expands the key
 * once into a DigestState. Streamed data and the final chunk both go through TransformData, which
 * restarts GcmCore with the stored nonce and associated data whenever state.Rate is not 2, then
 * runs GcmCore.Crypt. The encryptor computes the tag at the final call and keeps it in state.Salt
 * for TakeOutput. The decryptor computes a tag in the same way and throws unless it equals the
 * expected tag.
 */
using System;
using System.Security.Cryptography;
namespace CertificateTools
{
    internal class GcmCipher : AeadAlgorithm
    {
        public GcmCipher()
            : base()
        {
            LegalBlockSizesValue = new KeySizes[1];
            LegalBlockSizesValue[0] = new KeySizes(128, 128, 0);

            LegalKeySizesValue = new KeySizes[1];
            // Keys may be any byte length from 16 to 32, because the step is 8 bits.
            LegalKeySizesValue[0] = new KeySizes(128, 256, 8);

            ValidTagSizes = new KeySizes[1];
            // Tags run from 96 to 128 bits, i.e. 12 to 16 bytes.
            ValidTagSizes[0] = new KeySizes(96, 128, 8);

            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;

            SetTagLength(96);
        }

        public override void GenerateKey()
        {
            SetKey(CryptoRandom.GetBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            SetIv(CryptoRandom.GetBytes(12));
        }

        public override ICipherTransform CreateEncryptorCore(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD)
        {
            return new GcmEncryptor( rgbKey, rgbIV, rgbAAD, GetTagLength(), FeedbackSizeValue );
        }

        public override ICipherTransform CreateDecryptorCore(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, byte[] tag)
        {
            return new GcmDecryptor( rgbKey, rgbIV, rgbAAD, tag, GetTagLength(), FeedbackSizeValue );
        }

        internal class GcmEncryptor : CngEncryptorBase, ICipherTransform
        {
            private byte[] nonce;
            private byte[] associatedData;
            /// <summary>
            /// Shared with GcmCore: Schedule holds the expanded key, Position the ExpandKey result,
            /// and Salt the last computed tag.
            /// </summary>
            private DigestState state = new DigestState();
            private int tagBits = 96;

            internal GcmEncryptor(byte[] key, byte[] iv, byte[] aad, int tagLengthBits, int feedbackSize)
                : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, feedbackSize)
            {

                AAD = true;
                StreamingOperation = true;
                Streamable = true;

                state.Schedule = new uint[64];

                nonce = iv;
                associatedData = aad;
                tagBits = tagLengthBits;

                // ExpandKey's return value goes into Position; the second schedule array it fills
                // is discarded, and only Schedule is kept.
                state.Position = AesCipher.ExpandKey(key, 0, key.Length, state.Schedule, new uint[64]);
            }

            /// <summary>
            /// The key schedule is reused and state is left untouched; the new nonce and associated
            /// data take effect only when TransformData next finds state.Rate other than 2.
            /// </summary>
            public override void Reinitialize(byte[] iv, byte[] aad, int tagLengthBits)
            {
                nonce = iv;
                associatedData = aad;
                tagBits = tagLengthBits;
            }

            protected override void FlushPending()
            {
                // Pending input is replaced by its transformed bytes through the same path used by
                // the final block.
                PendingData = TransformData(PendingData);
            }

            protected byte[] TransformData(byte[] rgbData)
            {
                // A Rate other than 2 restarts GcmCore: it resets the state, loads the nonce, then
                // absorbs the associated data, in that order, before any data is encrypted.
                if (state.Rate != 2)
                {
                    GcmCore.Reset(state);
                    GcmCore.SetNonce(state, nonce);
                    GcmCore.AddAad(state, associatedData);
                }

                byte[] cipher = new byte[rgbData.Length];

                // The argument order is (state, plaintext, ciphertext, encrypting); the decryptor
                // passes the same positions with false.
                GcmCore.Crypt(state, rgbData, cipher, true);

                return cipher;
            }

            protected byte[] EncryptFinal(byte[] rgbData, int ib, int cb)
            {
                // Compute encrypted or decrypted data and tag
                if (ib + cb > rgbData.Length)
                {
                    // Rejects an offset plus count that runs past the end of the array, before
                    // anything is copied.
                    throw new Exception("Offset and length combination goes beyond bounds of array.");
                }

                // create data buffer

                byte[] rgbFinal = new byte[cb];

                Array.Copy(rgbData, ib, rgbFinal, 0, cb);

                // The final chunk goes through TransformData, so a message with no streamed data
                // still gets its nonce and associated data set up.
                byte[] output = TransformData(rgbFinal);

                // calculate the tag
                byte[] tag = new byte[tagBits / 8];

                // The tag is tagBits / 8 bytes; with the default of 96 that is 12 bytes.
                GcmCore.ComputeTag(state, tag);

                // Kept so that TakeOutput can return the tag after the final call.
                state.Salt = tag;

                return output;
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                return EncryptFinal(inputBuffer, inputOffset, inputCount);
            }

            public byte[] TakeOutput()
            {
                return state.Salt;
            }
            public void SetIv(byte[] value)
            {
            }
        }

        internal class GcmDecryptor : CngDecryptorBase, ICipherTransform
        {
            private byte[] nonce;
            private byte[] associatedData;
            private byte[] expectedTag;
            private DigestState state = new DigestState();
            private int tagBits = 96;

            internal GcmDecryptor(byte[] key, byte[] iv, byte[] aad, byte[] tag, int tagLengthBits, int feedbackSize)
                : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, feedbackSize)
            {
                AAD = true;
                StreamingOperation = true;
                Streamable = true;

                state.Schedule = new uint[64];

                nonce = iv;
                associatedData = aad;
                expectedTag = tag;
                tagBits = tagLengthBits;

                state.Position = AesCipher.ExpandKey(key, 0, key.Length, state.Schedule, new uint[64]);
            }

            public override void Reinitialize(byte[] iv, byte[] aad, byte[] tag, int tagLengthBits)
            {
                nonce = iv;
                associatedData = aad;
                expectedTag = tag;
                tagBits = tagLengthBits;
            }

            protected override void FlushPending()
            {
                PendingData = TransformData(PendingData);
            }

            protected byte[] TransformData(byte[] rgbData)
            {
                if (state.Rate != 2)
                {
                    GcmCore.Reset(state);
                    GcmCore.SetNonce(state, nonce);
                    GcmCore.AddAad(state, associatedData);
                }

                byte[] outputBuffer = new byte[rgbData.Length];

                // Ciphertext is the third argument and the plaintext is written to the second,
                // matching the encryptor's argument order.
                GcmCore.Crypt(state, outputBuffer, rgbData, false);

                return outputBuffer;
            }

            protected byte[] DecryptFinal(byte[] rgbData, int ib, int cb)
            {
                // Compute encrypted or decrypted data and tag

                if (ib + cb > rgbData.Length)
                {
                    throw new Exception("Offset and length combination goes beyond bounds of array.");
                }

                // An empty expected tag is allowed only when tagBits is 0.
                if (expectedTag.Length == 0 && tagBits != 0)
                {
                    throw new NativeException("Tag must be specified.");
                }

                string description = "Failed to decrypt: invalid cipher/tag.";

                // Example: with tagBits 128, a 12-byte expected tag is rejected with code 2001
                // before decryption.
                if (tagBits / 8 != expectedTag.Length)
                {
                    throw new NativeException(2001, description);
                }

                // create data buffer
                byte[] rgbResult;
                byte[] rgbFinalData = new byte[cb];

                Array.Copy(rgbData, ib, rgbFinalData, 0, cb);
                // Decrypts first, because the tag can only be computed after all the data has
                // passed through the state; the result is returned only after verification.
                rgbResult = TransformData(rgbFinalData);

                // calculate the tag
                byte[] result = new byte[expectedTag.Length];

                GcmCore.ComputeTag(state, result);

                // Compares every byte without an early exit; any difference leaves diff non-zero.
                int diff = 0;
                for (int i = 0; i < expectedTag.Length; i++)
                {
                    diff |= result[i] ^ expectedTag[i];
                }
                if (diff != 0)
                {
                    throw new NativeException(2001, description);
                }

                return rgbResult;
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                return DecryptFinal(inputBuffer, inputOffset, inputCount);
            }

            public byte[] TakeOutput()
            {
                return expectedTag;
            }
            public void SetIv(byte[] value)
            {
                // On the decryptor, SetIv replaces the expected tag that DecryptFinal checks
                // against.
                expectedTag = value;
            }
        }
    }
}
