/*
 * Provides AES-CCM authenticated encryption. The constructor sets a 128-bit block, 128/192/256-bit
 * keys and tags of 8 to 128 bits, with a 128-bit default tag. CreateEncryptorCore and
 * CreateDecryptorCore build transforms that only collect input until TransformFinalBlock. At that
 * point they run CcmProcessor.ApplyCcm once over the whole message, in place. The encryptor
 * creates the tag during that final call, and TakeOutput returns it afterwards. The decryptor
 * receives the expected tag at construction and verifies it during the final call.
 */
using System.Security.Cryptography;

namespace CertificateTools
{
    internal class AesCcm : AeadAlgorithm
    {
	    public AesCcm() : base()
	    {
            LegalBlockSizesValue = new KeySizes[1];
            LegalBlockSizesValue[0] = new KeySizes(128, 128, 0);

            LegalKeySizesValue = new KeySizes[1];
            // A 64-bit step from 128 to 256 allows exactly 128-, 192- and 256-bit keys.
            LegalKeySizesValue[0] = new KeySizes(128, 256, 64);

            ValidTagSizes = new KeySizes[1];
            // Tag sizes are in bits; the transforms divide by 8, so the default 128 becomes a
            // 16-byte CcmParameters.TagSize.
            ValidTagSizes[0] = new KeySizes(8, 128, 8);

            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;

            SetTagLength(128);
	    }

        public override ICipherTransform CreateEncryptorCore(byte[] rgbKey, byte[] rgbIV, byte[] rgbData)
        {
            return new CcmEncryptor(rgbKey, rgbIV, rgbData, GetTagLength(), FeedbackSizeValue);
        }

        public override ICipherTransform CreateDecryptorCore(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, byte[] tag)
        {
            return new CcmDecryptor(rgbKey, rgbIV, rgbAAD, tag, GetTagLength(), FeedbackSizeValue);
        }

        public override void GenerateKey()
        {
            
            // With the default KeySizeValue of 256 this draws 32 random bytes.
            SetKey(CryptoRandom.GetBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // An 11-byte nonce leaves ApplyCcm a length field of Q = 15 - 11 = 4 bytes, so its
            // "data is too large" check (only active when Q < 4) never fires.
            SetIv(CryptoRandom.GetBytes(11));
        }
    
        /// <summary>
        /// Carries one message's inputs to ApplyCcm. On encryption Tag receives the computed tag;
        /// on decryption it holds the expected one. TagSize is in bytes, and both constructors
        /// overwrite its default of 12.
        /// </summary>
        internal class CcmParameters
        {
            public byte[] Key;
            public byte[] Nonce;
            public byte[] AssociatedData;
            public byte[] Tag;
            public int TagSize = 12;
        }

        internal class CcmEncryptor : CngEncryptorBase, ICipherTransform
        {
            /// <summary>
            /// Holds the entire message, because ApplyCcm writes the total length into the first
            /// MAC block and needs all data before it can start.
            /// </summary>
            ByteBuffer2 buffer = new ByteBuffer2();
            private CcmParameters parameters = new AesCcm.CcmParameters();
            internal CcmEncryptor(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, int tagLengthBits, int feedbackSize)
                : base(rgbIV, 16, 16, CipherMode.CBC, PaddingMode.None, feedbackSize)
            {
                AAD = true;
                StreamingOperation = true;
                Streamable = true;
                parameters.Nonce = rgbIV;
                parameters.Key = rgbKey;
                parameters.AssociatedData = rgbAAD;
                parameters.TagSize = tagLengthBits / 8;
            }

            protected override void FlushPending()
            {

            }

            public byte[] TakeOutput()
            {
                return parameters.Tag;

            }
            public void SetIv(byte[] value)
            {
                parameters.Tag = value;
            }

            protected override void HashCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                // Streaming calls only append to the buffer and write nothing to outputBuffer; all
                // output comes from TransformFinalBlock.
                buffer.Append(inputBuffer, inputOffset, inputCount);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                buffer.Append(inputBuffer, inputOffset, inputCount);

                // ApplyCcm rejects a Tag whose length differs from TagSize, so a fresh array of
                // exactly that size is made for each final call.
                parameters.Tag = new byte[parameters.TagSize];

                // Encrypts the buffer's backing array in place; GetLength bounds the valid bytes,
                // since the backing array may be larger.
                CcmProcessor.ApplyCcm(parameters, buffer.GetBuffer(), 0, buffer.GetLength(), true);

                // The copy is taken after ApplyCcm, so it holds ciphertext; the tag is read
                // separately through TakeOutput.
                return buffer.ToArray();
            }
        }
        internal class CcmDecryptor : CngDecryptorBase, ICipherTransform
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            private CcmParameters parameters = new AesCcm.CcmParameters();

            internal CcmDecryptor(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, byte[] tag, int tagLengthBits, int feedbackSize)
                : base(rgbIV, 16, 16, CipherMode.CBC, PaddingMode.None, feedbackSize)
            {
                AAD = true;
                StreamingOperation = true;
                Streamable = true;
                parameters.Nonce = rgbIV;
                parameters.Key = rgbKey;
                parameters.AssociatedData = rgbAAD;
                parameters.TagSize = tagLengthBits / 8;
                // The expected tag is needed up front; ApplyCcm throws if its length is not
                // tagLengthBits / 8.
                parameters.Tag = tag;
            }

            protected override void FlushPending()
            {

            }

            public byte[] TakeOutput()
            {
                return parameters.Tag;

            }
            public void SetIv(byte[] value)
            {
                parameters.Tag = value;
            }

            protected override void HashCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                buffer.Append(inputBuffer, inputOffset, inputCount);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                buffer.Append(inputBuffer, inputOffset, inputCount);
                // ApplyCcm throws on a tag mismatch, so ToArray is reached and plaintext returned
                // only when verification succeeds.
                CcmProcessor.ApplyCcm(parameters, buffer.GetBuffer(), 0, buffer.GetLength(), false);

                return buffer.ToArray();
            }
        }
    }
}
