/*
 * Provides a CCM authenticated cipher whose transforms collect the whole message before doing any
 * work. The constructor declares a 128-bit block, keys of 128, 192 or 256 bits and tags from 8 to
 * 128 bits in 8-bit steps, defaulting to a 256-bit key and a 128-bit tag. CreateEncryptor and
 * CreateDecryptor pass the key, nonce, associated data and current tag size into a CcmParameters
 * object held by each transform. ProcessBlocks only appends input to a ByteBuffer;
 * TransformFinalBlock appends the last piece and hands the whole buffer to CcmHelper.ProcessCcm,
 * which rewrites it in place and fills in or checks the tag.
 */
using System.Text;
using System.Security.Cryptography;

namespace KerberosClient {
internal class CcmAlgorithm : AuthenticatedCipherBase
{
    public CcmAlgorithm()
    {
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        // Start 128, end 256, step 64 allows exactly 128-, 192- and 256-bit keys.
        LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
        // Tag sizes run from 8 to 128 bits in 8-bit steps; the transforms divide by 8, so a
        // 128-bit tag becomes a TagSize of 16 bytes.
        LegalTagSizesValue = new KeySizes[] { new KeySizes(8, 128, 8) };

        KeySizeValue = 256;
        BlockSizeValue = 128;
        FeedbackSizeValue = 128;

        SetTagSize(128);
    }
    public override IAuthenticatedTransform CreateEncryptor(byte[] key, byte[] nonce, byte[] associatedData)
    {
        return new CcmEncryptor(key, nonce, associatedData, GetTagSize(), FeedbackSizeValue);
    }
    public override IAuthenticatedTransform CreateDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
    {
        return new CcmDecryptor(key, nonce, associatedData, tag, GetTagSize(), FeedbackSizeValue);
    }
    public override void GenerateKey()
    {
        SetKey(SecureRandomSource.GetBytes(KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
        // An 11-byte nonce lies inside the 7 to 13 bytes that CcmHelper.ProcessCcm accepts and
        // leaves q = 15 - 11 = 4 bytes for the message length.
        SetIV(SecureRandomSource.GetBytes(11));
    }
    internal class CcmParameters
    {
        public byte[] Key;
        public byte[] Nonce;
        public byte[] AssociatedData;
        public byte[] Tag;
        /// <summary>
        /// Measured in bytes, not bits; both transform constructors overwrite this default with
        /// tagSizeBits / 8.
        /// </summary>
        public int TagSize = 12;
    }
    internal class CcmEncryptor : BlockTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform
    {
        private ByteBuffer buffer = new ByteBuffer();
        private CcmAlgorithm.CcmParameters parameters = new CcmAlgorithm.CcmParameters();

        internal CcmEncryptor(byte[] key, byte[] nonce, byte[] associatedData, int tagSizeBits, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
        {
            useCustomFinal = true;
            useCustomBlocks = true;
            isAead = true;

            parameters.Nonce = nonce;
            parameters.Key = key;
            parameters.AssociatedData = associatedData;
            parameters.TagSize = tagSizeBits / 8;
        }

        protected override void ResetBlock()
        {
            return;
        }

        public byte[] GetTag()
        {
            return parameters.Tag;
        }
        public void SetTag(byte[] tag)
        {
            parameters.Tag = tag;
        }

        protected override void ProcessBlocks(byte[] input, int inputOffset, int inputCount, 
            byte[] output, int outputOffset)
        {
            // Nothing is written to output here, so all ciphertext appears only in the array that
            // TransformFinalBlock returns.
            buffer.AppendRange(input, inputOffset, inputCount);
        }

        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            buffer.AppendRange(inputBuffer, inputOffset, inputCount);
            // The tag must be exactly TagSize bytes, because ProcessCcm rejects a missing tag or
            // one of any other length and then copies the computed tag into it.
            parameters.Tag = new byte[parameters.TagSize];
            // ProcessCcm rewrites the buffer's storage in place over its first GetLength() bytes,
            // so the encrypted result is read back from the same buffer.
            CcmHelper.ProcessCcm(parameters, buffer.GetBuffer(), 0, buffer.GetLength(), true);
            return buffer.ToArray();
        }
    }
    internal class CcmDecryptor : BlockDecryptTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform
    {
        private ByteBuffer buffer = new ByteBuffer();
        private CcmAlgorithm.CcmParameters parameters = new CcmAlgorithm.CcmParameters();

        internal CcmDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, int tagSizeBits, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
        {
            useCustomFinal = true;
            useCustomBlocks = true;
            isAead = true;

            parameters.Nonce = nonce;
            parameters.Key = key;
            parameters.AssociatedData = associatedData;
            parameters.TagSize = tagSizeBits / 8;
            // The expected tag comes in here or through SetTag; ProcessCcm checks its length
            // against TagSize and compares it with the recomputed MAC.
            parameters.Tag = tag;
        }

        protected override void ResetBlock()
        {
            return;
        }

        public byte[] GetTag()
        {
            return parameters.Tag;
        }
        public void SetTag(byte[] tag)
        {
            parameters.Tag = tag;
        }

        protected override void ProcessBlocks(byte[] input, int inputOffset, int inputCount, 
            byte[] output, int outputOffset)
        {
            buffer.AppendRange(input, inputOffset, inputCount);
        }

        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            buffer.AppendRange(inputBuffer, inputOffset, inputCount);
            // On a tag mismatch ProcessCcm throws a CryptographicException, so this method returns
            // no plaintext that failed the check.
            CcmHelper.ProcessCcm(parameters, buffer.GetBuffer(), 0, buffer.GetLength(), false);
            return buffer.ToArray();
        }
    }
}
}
