/*
 * Provides an authenticated cipher whose work is done by TagCipherCore, with each transform owning
 * a TagCipherState that carries progress between calls. The constructor declares 128-, 192- or
 * 256-bit keys and tags from 8 to 128 bits, defaulting to a 256-bit key and a 96-bit tag, and
 * GenerateIV yields 11 random bytes. TagCipherCore.Initialize sets up the state at construction
 * and again on SetParameters, reusing the stored key. Blocks stream through
 * TagCipherCore.ProcessBlocks straight into the output buffer, and TransformFinalBlock passes the
 * remaining bytes to TagCipherCore.Finish, which also produces the tag; the decryptor then
 * compares that tag with the expected one.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace KerberosClient {
internal class TagCipherAlgorithm : AuthenticatedCipherBase
{
    public TagCipherAlgorithm()
    {
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
        LegalTagSizesValue = new KeySizes[] { new KeySizes(8, 128, 8) };

        KeySizeValue = 256;
        BlockSizeValue = 128;
        FeedbackSizeValue = 128;

        SetTagSize(96);
    }
    public override IAuthenticatedTransform CreateEncryptor(byte[] key, byte[] nonce, byte[] associatedData)
    {
        return new TagCipherEncryptor(key, nonce, associatedData, GetTagSize(), FeedbackSizeValue);
    }
    public override IAuthenticatedTransform CreateDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
    {
        return new TagCipherDecryptor(key, nonce, associatedData, tag, GetTagSize(), FeedbackSizeValue);
    }
    public override void GenerateKey()
    {
        SetKey(SecureRandomSource.GetBytes(KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
        SetIV(SecureRandomSource.GetBytes(11));
    }
    /// <summary>
    /// Working state handed to TagCipherCore on every call; the transforms here read and write only
    /// tag and tagSize directly.
    /// </summary>
    internal class TagCipherState
    {
        public bool encrypting;
        public byte[] tag;
        public uint[] keyWords;
        public uint[] workWords;
        public int blockOffset;
        public byte[] buffer;
        public ByteBuffer macState;
        public byte[] aad;
        public byte[] ciphertext;
        public byte[] counterBlock;
        public byte[] keystreamBlock;
        public int bufferedCount;
        public long aadLength;
        public long messageLength;
        public int tagSize = 12;
        public byte[] hashKey = new byte[16];
        public byte[] key = new byte[24];
        public byte[] counter = new byte[16];
        public byte[] ctrBlock = new byte[16];
        public byte[] mask = new byte[16];
    }
    internal class TagCipherEncryptor : BlockTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform
    {
        private readonly byte[] key;
        /// <summary>
        /// One state object lives for the whole life of the transform; SetParameters reinitializes
        /// it rather than replacing it.
        /// </summary>
        private readonly TagCipherAlgorithm.TagCipherState state = new TagCipherAlgorithm.TagCipherState();

        internal TagCipherEncryptor(byte[] key, byte[] nonce, byte[] associatedData, int tagSizeBits, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
        {
            useCustomFinal = true;
            useCustomBlocks = true;
            isAead = true;

            // The key is kept so that SetParameters can reinitialize with a new nonce without
            // building a new transform.
            this.key = key;
            TagCipherCore.Initialize(state, true, key, nonce, associatedData, tagSizeBits);
        }
        public override void SetParameters(byte[] nonce, byte[] associatedData, int tagSizeBits)
        {
            TagCipherCore.Initialize(state, true, key, nonce, associatedData, tagSizeBits);
        }
        protected override void ResetBlock()
        {
            return;
        }
        protected override void ProcessBlocks(byte[] input, int inputOffset, int inputCount, 
            byte[] output, int outputOffset)
        {
            // Unlike in the CCM transforms, each batch of blocks is processed at once and written
            // to output.
            TagCipherCore.ProcessBlocks(state, input, inputOffset, inputCount, output, outputOffset);
        }

        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] input = new byte[inputCount];
            // A new tag array of state.tagSize bytes is allocated on every final call, so an array
            // obtained earlier through GetTag is not written over.
            state.tag = new byte[state.tagSize];
            System.Array.Copy(inputBuffer, inputOffset, input, 0, inputCount);
            // Finish works on the copied remainder in place, since that same array is returned,
            // and it fills state.tag.
            TagCipherCore.Finish(state, input, state.tag);
            return input;
        }
        public byte[] GetTag() //Auth tag output
        {
            return state.tag;
        }
        /// <summary>
        /// Ignored by the encryptor; its tag is produced in TransformFinalBlock.
        /// </summary>
        public void SetTag(byte[] tag) //Auth tag input
        {

        }
    }

    internal class TagCipherDecryptor : BlockDecryptTransformBase, IAuthenticatedTransform, System.Security.Cryptography.ICryptoTransform
    {
        private readonly byte[] key;
        private readonly TagCipherAlgorithm.TagCipherState state = new TagCipherAlgorithm.TagCipherState();

        internal TagCipherDecryptor(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag, int tagSizeBits, int feedbackSize) : base(nonce, 16, 16, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None, feedbackSize)
        {
            useCustomFinal = true;
            useCustomBlocks = true;
            isAead = true;

            this.key = key;
            // The expected tag is stored before Initialize runs, and SetParameters keeps the same
            // order.
            state.tag = tag;
            TagCipherCore.Initialize(state, false, key, nonce, associatedData, tagSizeBits);
        }
        public override void SetParameters(byte[] nonce, byte[] associatedData, byte[] tag, int tagSizeBits)
        {
            state.tag = tag;
            TagCipherCore.Initialize(state, false, key, nonce, associatedData, tagSizeBits);
        }
        protected override void ResetBlock()
        {
            return;
        }
        protected override void ProcessBlocks(byte[] input, int inputOffset, 
            int inputCount, byte[] output, int outputOffset)
        {
                TagCipherCore.ProcessBlocks(state, input, inputOffset, inputCount, output, outputOffset);
        }

        public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // An empty tag is rejected unless tagSize is zero, and any length other than tagSize
            // gets code 2001 with the same message as a failed comparison.
            if (state.tag.Length == 0 && state.tagSize != 0)
            {
                throw new MailException("Tag must be specified.");
            }
            string errorMessage = "Failed to decrypt: invalid cipher/tag.";
            if (state.tagSize != state.tag.Length)
            {
                throw new MailException(2001, errorMessage);
            }


            byte[] output = new byte[inputCount];
            byte[] computedTag = new byte[state.tagSize];
            System.Array.Copy(inputBuffer, inputOffset, output, 0, inputCount);
            // Finish decrypts the copy in place and writes the tag it computes into computedTag,
            // which is then compared with state.tag.
            TagCipherCore.Finish(state, output, computedTag);

            // Each byte's difference is ORed into diff, so a mismatch anywhere fails and the loop
            // never exits early; output is returned only when diff stays zero.
            int diff = 0;
            for (int i = 0; i < state.tagSize; i++)
            {
                diff |= computedTag[i] ^ state.tag[i];
            }
            if (diff != 0)
            {
                throw new MailException(2001, errorMessage);
            }
            return output;
        }
        public byte[] GetTag() //Auth tag output
        {
            return state.tag;
        }
        public void SetTag(byte[] tag) //Auth tag input
        {
            state.tag = tag;
        }
    }
}
}
