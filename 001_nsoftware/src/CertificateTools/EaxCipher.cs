/*
 * Defines an authenticated cipher with a 128-bit block, 128/192/256-bit keys, tags of 8 to 128
 * bits and a 96-bit default tag. Each encryptor or decryptor owns one EaxState and passes it to
 * every GcmEngine call: Initialize at construction or Reinitialize, ProcessBlocks for streamed
 * chunks, and ProcessBytes for the final chunk and tag. The encryptor creates the tag in
 * TransformFinalBlock and exposes it through TakeOutput. The decryptor takes the expected tag up
 * front, computes its own tag during the final call, and throws unless the two match.
 */
using System;

using System.Security.Cryptography;

namespace CertificateTools
{
    internal class EaxCipher : AeadAlgorithm
    {

        public EaxCipher()
            : base()
        {
            LegalBlockSizesValue = new KeySizes[1];
            LegalBlockSizesValue[0] = new KeySizes(128, 128, 0);

            LegalKeySizesValue = new KeySizes[1];
            LegalKeySizesValue[0] = new KeySizes(128, 256, 64);

            ValidTagSizes = new KeySizes[1];
            ValidTagSizes[0] = new KeySizes(8, 128, 8);

            KeySizeValue = 256;
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;

            // 96 bits is 12 bytes, the same as EaxState's default TagSize.
            SetTagLength(96);
        }

        public override ICipherTransform CreateEncryptorCore(byte[] key, byte[] iv, byte[] aad)
        {
            return new EaxEncryptor(key, iv, aad, GetTagLength(), FeedbackSizeValue);
        }

        public override ICipherTransform CreateDecryptorCore(byte[] key, byte[] iv, byte[] aad, byte[] tag)
        {
            return new EaxDecryptor(key, iv, aad, tag, GetTagLength(), FeedbackSizeValue);
        }

        public override void GenerateKey()
        {
            SetKey(CryptoRandom.GetBytes(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // Draws 11 random bytes for the IV.
            SetIv(CryptoRandom.GetBytes(11));
        }
    
        /// <summary>
        /// Working state that GcmEngine reads and updates. Each transform creates its own instance,
        /// so separate transforms never share progress. The field tag holds either the produced tag
        /// or the expected one.
        /// </summary>
        internal class EaxState
        {
            public byte[] nonceBlock = new byte[16];
            public bool isFinalized;
            public byte[] tag;
            public byte[] keyBuffer = new byte[24];
            public uint[] encKeys;
            public uint[] decKeys;
            public int rounds;
            public byte[] nonce;
            public byte[] blockBuffer = new byte[16];
            public byte[] counterBlock = new byte[16];
            public byte[] macBlock = new byte[16];
            public ByteBuffer2 macAccumulator;
            public byte[] nonceMac;
            public byte[] headerMac;
            public byte[] dataMac;
            public byte[] tagMac;
            public int pendingCount;
            public long nonceCounter;
            public long dataLength;
            /// <summary>
            /// In bytes. TransformFinalBlock in both transforms sizes and checks tags against this
            /// field.
            /// </summary>
            public int TagSize = 12;
        }
        
        internal class EaxEncryptor : CngEncryptorBase, ICipherTransform
        {
            private readonly byte[] keyBytes;
            private readonly EaxState state = new EaxState();
            
            internal EaxEncryptor(byte[] key, byte[] iv, byte[] aad, int tagLengthBits, int feedbackSize)
                : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, feedbackSize)
            {

                AAD = true;
                StreamingOperation = true;
                Streamable = true;

                // The key is kept so that Reinitialize can restart with a new IV and associated
                // data while reusing the same key.
                keyBytes = key;
                
                // true selects encryption; the decryptor passes false.
                GcmEngine.Initialize(state, true, key, iv, aad, tagLengthBits);
            }
            
            public override void Reinitialize(byte[] iv, byte[] aad, int tagLengthBits)
            {

                GcmEngine.Initialize(state, true, keyBytes, iv, aad, tagLengthBits);
            }

            protected override void FlushPending()
            {
            }
            
            protected override void HashCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            { 
                // Streamed chunks go straight through the engine, which writes the output at
                // outputOffset in the same call.
                GcmEngine.ProcessBlocks( state, inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset ); 
            }
        
            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                // The input is copied into a new array that ProcessBytes transforms in place, so
                // the caller's buffer is not modified.
                byte[] rgbResult = new byte[inputCount];
                // A new tag array is allocated on every final call, so TakeOutput returns a
                // meaningful tag only after TransformFinalBlock has run.
                state.tag = new byte[state.TagSize];
                
                Array.Copy(inputBuffer, inputOffset, rgbResult, 0, inputCount);
            
                GcmEngine.ProcessBytes( state, rgbResult, state.tag );

                return rgbResult;
            }

            public byte[] TakeOutput()
            {
                return state.tag;

            }
            public void SetIv(byte[] value)
            {
            }
        }
        internal class EaxDecryptor : CngDecryptorBase, ICipherTransform
        {
            private readonly byte[] keyBytes;
            private readonly EaxState state = new EaxState();
 
            internal EaxDecryptor(byte[] key, byte[] iv, byte[] aad, byte[] tag, int tagLengthBits, int feedbackSize)
                : base(iv, 16, 16, CipherMode.CBC, PaddingMode.None, feedbackSize)
            {

                AAD = true;
                StreamingOperation = true;
                Streamable = true;

                keyBytes = key;
                // The expected tag is stored before Initialize, and Reinitialize follows the same
                // order.
                state.tag = tag;
                
                GcmEngine.Initialize(state, false, key, iv, aad, tagLengthBits);
            }
            
            public override void Reinitialize(byte[] iv, byte[] aad, byte[] tag, int tagLengthBits)
            {

                state.tag = tag;
                GcmEngine.Initialize(state, false, keyBytes, iv, aad, tagLengthBits);
            }
            
            protected override void FlushPending()
            {

            }
            
            protected override void HashCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            { 
                GcmEngine.ProcessBlocks( state, inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset ); 
            }
        
            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {

                // An empty tag is accepted only when TagSize is 0; otherwise the caller must
                // supply one.
                if (state.tag.Length == 0 && state.TagSize != 0)
                {
                    throw new NativeException("Tag must be specified.");
                }

                string description = "Failed to decrypt: invalid cipher/tag.";

                // Example: with TagSize 12, a 16-byte tag fails here with code 2001 before any
                // data is processed.
                if (state.TagSize != state.tag.Length)
                {
                    throw new NativeException(2001, description);
                }

                byte[] rgbResult = new byte[inputCount];
                byte[] computedTag = new byte[state.TagSize];
            
                Array.Copy(inputBuffer, inputOffset, rgbResult, 0, inputCount);
            
                // The engine writes its tag into computedTag, leaving state.tag intact as the
                // expected value for the comparison.
                GcmEngine.ProcessBytes(state, rgbResult, computedTag);

                // ORs the XOR of every byte pair without stopping early, so diff ends non-zero if
                // any byte differs.
                int diff = 0;
                for (int i = 0; i < state.TagSize; i++)
                {
                    diff |= computedTag[i] ^ state.tag[i];
                }
                if (diff != 0)
                {
                    // On mismatch the decrypted bytes in rgbResult are discarded and never
                    // returned.
                    throw new NativeException(2001, description);
                }

                return rgbResult;
            }

            public byte[] TakeOutput()
            {
                return state.tag;

            }
            public void SetIv(byte[] value)
            {
                // On the decryptor, SetIv replaces the expected tag.
                state.tag = value;
            }
        }
    }
}
