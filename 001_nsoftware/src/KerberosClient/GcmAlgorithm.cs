/*
 * Provides a GCM authenticated cipher whose transforms drive GcmEngine through a GcmState that
 * each transform owns. The constructor declares a 128-bit block, key sizes from 128 to 256 bits in
 * 8-bit steps and tags from 96 to 128 bits, defaulting to a 256-bit key, a 96-bit tag and a
 * 12-byte random IV. Each transform expands the AES key once at construction, and SetParameters
 * swaps in a new IV, associated data and tag size while keeping that key. ApplyKeystream sets up
 * the engine with the IV and associated data whenever state.stage is not 2, then runs
 * GcmEngine.Process. The final block is processed before the tag is computed: the encryptor keeps
 * the tag for GetTag, and the decryptor compares it with the expected tag and throws on any
 * difference.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Security.Cryptography;

namespace KerberosClient {
internal class GcmAlgorithm : AuthenticatedCipherBase
{
    public GcmAlgorithm()
    {
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 8) };
        LegalTagSizesValue = new KeySizes[] { new KeySizes(96, 128, 8) };

        KeySizeValue = 256;
        BlockSizeValue = 128;
        FeedbackSizeValue = 128;

        SetTagSize(96);
    }

    public override void GenerateKey()
    {
        SetKey(SecureRandomSource.GetBytes(KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
        SetIV(SecureRandomSource.GetBytes(12));
    }
    public override IAuthenticatedTransform CreateEncryptor(byte[] key, byte[] iv, byte[] associatedData)
    {
        return new GcmEncryptor(key, iv, associatedData, GetTagSize(), FeedbackSizeValue);
    }
    public override IAuthenticatedTransform CreateDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag)
    {
        return new GcmDecryptor(key, iv, associatedData, tag, GetTagSize(), FeedbackSizeValue);
    }

    internal class GcmEncryptor : BlockTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform
    {
        private byte[] iv;
        private byte[] associatedData;
        private GcmState state = new GcmState();
        /// <summary>
        /// This default of 96 bits is replaced by the constructor argument.
        /// </summary>
        private int tagSizeBits = 96;
        internal GcmEncryptor(byte[] key, byte[] iv, byte[] associatedData, int tagSizeBits, int feedbackSize) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
        {
            useCustomFinal = true;
            useCustomBlocks = true;
            isAead = true;
            state.roundKeys = new uint[64];
            this.iv = iv;
            this.associatedData = associatedData;
            this.tagSizeBits = tagSizeBits;
            // ExpandKey fills roundKeys and returns the round count; the second 64-word array it
            // receives is not kept after this call.
            state.rounds = AesEngine.ExpandKey(key, 0, key.Length, state.roundKeys, new uint[64]);
        }
        /// Initializing with a new nonce while still using the same key
        public override void SetParameters(byte[] newIv, byte[] newAssociatedData, int newTagSizeBits)
        {
            // The new IV and associated data are read the next time ApplyKeystream finds
            // state.stage other than 2; the expanded key stays as it is.
            iv = newIv;
            associatedData = newAssociatedData;
            tagSizeBits = newTagSizeBits;
        }
        protected override void ResetBlock()
        {
            // The base class's workBlock is replaced by a copy with the keystream applied, which
            // goes through the same initialization check as the final block.
            workBlock = ApplyKeystream(workBlock);
        }
        protected byte[] ApplyKeystream(byte[] input)
        {
            // Engine setup runs in this order, Initialize, then IV, then associated data, and is
            // skipped while state.stage is 2.
            if (state.stage != 2)
            {
                GcmEngine.Initialize(state); //Initialize
                GcmEngine.SetIV(state, iv);
                GcmEngine.SetAssociatedData(state, associatedData);
            }
            byte[] output = new byte[input.Length];
            GcmEngine.Process(state, input, output, true);
            return output;
        }
        protected byte[] EncryptWithTag(byte[] input, int offset, int length)
        {
            // offset + length must stay inside input; this check throws a plain Exception rather
            // than a CryptographicException.
            if (offset + length > input.Length)
            {
                throw new Exception("Offset and length combination goes beyond bounds of array.");
            }
            byte[] outBuf = new byte[length]; //outbuf
            byte[] plaintext = new byte[length]; //plaintext
            System.Array.Copy(input, offset, plaintext, 0, length);
            outBuf = ApplyKeystream(plaintext);
            // The tag is tagSizeBits / 8 bytes, 12 for the default 96 bits, and ComputeTag fills
            // it only after ApplyKeystream has processed the data.
            byte[] tag = new byte[tagSizeBits / 8];
            GcmEngine.ComputeTag(state, tag);
            // Stored in the state so that GetTag returns it after TransformFinalBlock.
            state.tag = tag;
            return outBuf;
        }
        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            return EncryptWithTag(inputBuffer, inputOffset, inputCount);
        }
        public byte[] GetTag()
        {
            return state.tag;
        }
        /// <summary>
        /// A tag passed in here is ignored; the encryptor's tag comes only from EncryptWithTag.
        /// </summary>
        public void SetTag(byte[] tag)
        {

        }
    }

    internal class GcmDecryptor : BlockDecryptTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform
    {
        private byte[] iv;
        private byte[] associatedData;
        private byte[] tag;
        private GcmState state = new GcmState();
        private int tagSizeBits = 96;

        internal GcmDecryptor(byte[] key, byte[] iv, byte[] associatedData, byte[] tag, int tagSizeBits, int feedbackSize) : base(iv, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
        {
            useCustomFinal = true;
            useCustomBlocks = true;
            isAead = true;
            state.roundKeys = new uint[64];
            this.iv = iv;
            this.associatedData = associatedData;
            // This is the expected tag, compared in DecryptWithTag; SetTag and SetParameters can
            // replace it.
            this.tag = tag;
            this.tagSizeBits = tagSizeBits;
            state.rounds = AesEngine.ExpandKey(key, 0, key.Length, state.roundKeys, new uint[64]);
        }
        /// Initializing with a new nonce while still using the same key
        public override void SetParameters(byte[] newIv, byte[] newAssociatedData, byte[] newTag, int newTagSizeBits)
        {
            iv = newIv;
            associatedData = newAssociatedData;
            tag = newTag;
            tagSizeBits = newTagSizeBits;
        }
        protected override void ResetBlock()
        {
            workBlock = ApplyKeystream(workBlock);
        }
        protected byte[] ApplyKeystream(byte[] input)
        {
            if (state.stage != 2)
            {
                GcmEngine.Initialize(state); //Initialize
                GcmEngine.SetIV(state, iv);
                GcmEngine.SetAssociatedData(state, associatedData);
            }
            byte[] output = new byte[input.Length];
            GcmEngine.Process(state, output, input, false);
            return output;
        }
        protected byte[] DecryptWithTag(byte[] input, int offset, int length)
        {
            if (offset + length > input.Length)
            {
                throw new Exception("Offset and length combination goes beyond bounds of array.");
            }
            // An empty tag is rejected unless the tag size is zero. A tag whose length is not
            // tagSizeBits / 8 (12 bytes for 96 bits) fails with code 2001 and the same message as
            // a failed comparison.
            if (tag.Length == 0 && tagSizeBits != 0)
            {
                throw new MailException("Tag must be specified.");
            }
            string errorMessage = "Failed to decrypt: invalid cipher/tag.";
            if ((tagSizeBits / 8) != tag.Length)
            {
                throw new MailException(2001, errorMessage);
            }

            byte[] result;
            byte[] ciphertext = new byte[length];
            System.Array.Copy(input, offset, ciphertext, 0, length);
            // Decryption runs before the check, but result is returned only after the tag matches.
            result = ApplyKeystream(ciphertext);

            byte[] computedTag = new byte[tag.Length];
            GcmEngine.ComputeTag(state, computedTag);
            // Differences from every byte are ORed together, so diff ends up nonzero if any byte
            // differs, and the loop always runs over the whole tag.
            int diff = 0;
            for (int i = 0; i < tag.Length; i++)
            {
                diff |= computedTag[i] ^ tag[i];
            }
            if (diff != 0)
            {
                throw new MailException(2001, errorMessage);
            }
            return result;
        }

        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            return DecryptWithTag(inputBuffer, inputOffset, inputCount);
        }
        public byte[] GetTag()
        {
            return tag;
        }
        public void SetTag(byte[] newTag)
        {
            tag = newTag;
        }
    }
}
}
