using System;
using System.Security.Cryptography;

namespace CertificateTools
{
    /// <summary>
    /// The transform behind the managed and CNG block ciphers. A block cipher subclass supplies
    /// the one-block function (ProcessBlock/ProcessBlocks, over Block in place) and this class runs
    /// the mode (ECB, CBC, CFB, OFB) and the padding; the final block of a padded decryption is
    /// held back until TransformFinalBlock. AEAD subclasses either stream (Streamable: HashCore,
    /// by default PendingData through FlushPending) or take whole blocks in place
    /// (customBlockHandling: pendingBlock through ProcessPendingBlock).
    /// </summary>
    internal abstract class CngBlockTransform : ICryptoTransform
    {
        private readonly bool decrypting;
        private readonly int blockSize;
        private readonly PaddingMode padding;
        private readonly int feedbackBytes;
        private byte[] register;
        private byte[] held = new byte[0];

        protected CipherMode Mode;
        protected byte[] Block;
        protected bool IsKeySet;
        protected bool IsInitialized;
        protected byte[] IV;
        protected int FeedbackSize;
        protected bool AAD;
        protected bool StreamingOperation;
        protected bool Streamable;
        protected byte[] PendingData = new byte[0];
        protected bool customBlockHandling;
        protected byte[] pendingBlock = new byte[0];

        // The names the UMAC transforms use.
        protected CipherMode _gYG { get { return Mode; } }
        protected byte[] _Qfe { get { return Block; } }
        protected bool _EtI { get { return IsKeySet; } set { IsKeySet = value; } }
        protected bool _9fj { get { return IsInitialized; } set { IsInitialized = value; } }

        protected CngBlockTransform(bool decrypting, byte[] iv, int blockSizeBytes, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
        {
            this.decrypting = decrypting;
            blockSize = blockSizeBytes;
            this.padding = padding;
            Mode = mode;
            FeedbackSize = feedbackSize;
            feedbackBytes = mode == CipherMode.CFB || mode == CipherMode.OFB ? Math.Max(1, feedbackSize / 8) : blockSizeBytes;
            Block = new byte[blockSizeBytes];
            IV = iv == null ? new byte[blockSizeBytes] : (byte[])iv.Clone();
            register = new byte[blockSizeBytes];
            Array.Copy(IV, register, Math.Min(IV.Length, blockSizeBytes));
        }

        /// <summary>The block function over Block in place (the key schedule's direction).</summary>
        protected virtual void ProcessBlock() { ProcessBlocks(); }
        protected virtual void ProcessBlocks() { }

        /// <summary>Streaming AEAD: transforms the data; by default through PendingData and FlushPending.</summary>
        protected virtual void HashCore(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            PendingData = new byte[inputCount];
            Array.Copy(inputBuffer, inputOffset, PendingData, 0, inputCount);
            FlushPending();
            Array.Copy(PendingData, 0, outputBuffer, outputOffset, Math.Min(PendingData.Length, inputCount));
        }
        protected virtual void FlushPending() { }
        protected virtual void ProcessPendingBlock() { }

        public virtual bool CanReuseTransform { get { return false; } }
        public virtual bool CanTransformMultipleBlocks { get { return true; } }
        public virtual int InputBlockSize { get { return blockSize; } }
        public virtual int OutputBlockSize { get { return blockSize; } }

        public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (Streamable)
            {
                HashCore(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
                return inputCount;
            }
            if (customBlockHandling)
            {
                pendingBlock = new byte[inputCount];
                Array.Copy(inputBuffer, inputOffset, pendingBlock, 0, inputCount);
                ProcessPendingBlock();
                Array.Copy(pendingBlock, 0, outputBuffer, outputOffset, pendingBlock.Length);
                return pendingBlock.Length;
            }
            byte[] data = Join(inputBuffer, inputOffset, inputCount);
            int keep = decrypting && padding != PaddingMode.None && padding != PaddingMode.Zeros && feedbackBytes == blockSize ? blockSize : 0;
            int whole = Math.Max(0, (data.Length - keep) / feedbackBytes * feedbackBytes);
            Run(data, whole, outputBuffer, outputOffset);
            held = new byte[data.Length - whole];
            Array.Copy(data, whole, held, 0, held.Length);
            return whole;
        }

        public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] data = Join(inputBuffer, inputOffset, inputCount);
            held = new byte[0];
            if (!decrypting)
            {
                data = Pad(data);
            }
            else if (data.Length % feedbackBytes != 0)
            {
                throw new CryptographicException("Length of the data to decrypt is invalid.");
            }
            byte[] output = new byte[data.Length];
            Run(data, data.Length, output, 0);
            return decrypting ? Unpad(output) : output;
        }

        private void Run(byte[] data, int count, byte[] output, int outputOffset)
        {
            for (int i = 0; i < count; i += feedbackBytes)
            {
                Step(data, i, output, outputOffset + i);
            }
        }

        /// <summary>One unit (a block, or feedbackBytes in CFB/OFB) through the mode.</summary>
        private void Step(byte[] input, int offset, byte[] output, int outputOffset)
        {
            switch (Mode)
            {
                case CipherMode.ECB:
                    Array.Copy(input, offset, Block, 0, blockSize);
                    ProcessBlock();
                    Array.Copy(Block, 0, output, outputOffset, blockSize);
                    break;
                case CipherMode.CBC:
                    if (!decrypting)
                    {
                        for (int i = 0; i < blockSize; i++) Block[i] = (byte)(input[offset + i] ^ register[i]);
                        ProcessBlock();
                        Array.Copy(Block, register, blockSize);
                        Array.Copy(Block, 0, output, outputOffset, blockSize);
                    }
                    else
                    {
                        byte[] cipher = new byte[blockSize];
                        Array.Copy(input, offset, cipher, 0, blockSize);
                        Array.Copy(cipher, Block, blockSize);
                        ProcessBlock();
                        for (int i = 0; i < blockSize; i++) output[outputOffset + i] = (byte)(Block[i] ^ register[i]);
                        register = cipher;
                    }
                    break;
                case CipherMode.CFB:
                case CipherMode.OFB:
                    Array.Copy(register, Block, blockSize);
                    ProcessBlock();
                    byte[] feed = new byte[feedbackBytes];
                    for (int i = 0; i < feedbackBytes; i++)
                    {
                        output[outputOffset + i] = (byte)(input[offset + i] ^ Block[i]);
                        feed[i] = Mode == CipherMode.OFB ? Block[i] : (decrypting ? input[offset + i] : output[outputOffset + i]);
                    }
                    Array.Copy(register, feedbackBytes, register, 0, blockSize - feedbackBytes);
                    Array.Copy(feed, 0, register, blockSize - feedbackBytes, feedbackBytes);
                    break;
                default:
                    throw new CryptographicException("Cipher mode " + Mode + " is not supported.");
            }
        }

        private byte[] Pad(byte[] data)
        {
            int rest = data.Length % feedbackBytes;
            if (padding == PaddingMode.None || feedbackBytes != blockSize || (padding == PaddingMode.Zeros && rest == 0))
            {
                if (rest != 0) throw new CryptographicException("Length of the data to encrypt is invalid.");
                return data;
            }
            int count = blockSize - rest;
            byte[] padded = new byte[data.Length + count];
            Array.Copy(data, padded, data.Length);
            if (padding == PaddingMode.PKCS7)
            {
                for (int i = data.Length; i < padded.Length; i++) padded[i] = (byte)count;
            }
            else if (padding == PaddingMode.ANSIX923 || padding == PaddingMode.ISO10126)
            {
                if (padding == PaddingMode.ISO10126) Array.Copy(CryptoRandom.GetBytes(count - 1), 0, padded, data.Length, count - 1);
                padded[padded.Length - 1] = (byte)count;
            }
            return padded;
        }

        private byte[] Unpad(byte[] data)
        {
            if (padding == PaddingMode.None || padding == PaddingMode.Zeros || feedbackBytes != blockSize || data.Length == 0) return data;
            int count = data[data.Length - 1];
            bool valid = count > 0 && count <= blockSize && count <= data.Length;
            for (int i = data.Length - count; valid && padding != PaddingMode.ISO10126 && i < data.Length - 1; i++)
            {
                valid = data[i] == (padding == PaddingMode.PKCS7 ? count : 0);
            }
            if (!valid) throw new CryptographicException("Padding is invalid and cannot be removed.");
            byte[] result = new byte[data.Length - count];
            Array.Copy(data, result, result.Length);
            return result;
        }

        private byte[] Join(byte[] input, int offset, int count)
        {
            byte[] r = new byte[held.Length + count];
            Array.Copy(held, r, held.Length);
            if (count > 0) Array.Copy(input, offset, r, held.Length, count);
            return r;
        }

        public virtual void Dispose()
        {
            if (Block != null) Array.Clear(Block, 0, Block.Length);
            Array.Clear(register, 0, register.Length);
        }
    }

    /// <summary>The encrypting direction; AEAD encryptors take a new nonce and AAD through Reinitialize (ApplyChunk).</summary>
    internal abstract class CngEncryptorBase : CngBlockTransform
    {
        protected CngEncryptorBase(byte[] iv, int blockSizeBytes, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
            : base(false, iv, blockSizeBytes, outputBlockSize, mode, padding, feedbackSize)
        {
        }

        public virtual void Reinitialize(byte[] iv, byte[] aad, int tagLengthBits) { ApplyChunk(iv, aad, tagLengthBits); }
        public virtual void ApplyChunk(byte[] iv, byte[] aad, int tagLength) { }
    }

    /// <summary>The decrypting direction; AEAD decryptors take a new nonce, AAD and tag through Reinitialize (ProcessChunk).</summary>
    internal abstract class CngDecryptorBase : CngBlockTransform
    {
        protected CngDecryptorBase(byte[] iv, int blockSizeBytes, int outputBlockSize, CipherMode mode, PaddingMode padding, int feedbackSize)
            : base(true, iv, blockSizeBytes, outputBlockSize, mode, padding, feedbackSize)
        {
        }

        public virtual void Reinitialize(byte[] iv, byte[] aad, byte[] tag, int tagLengthBits) { ProcessChunk(iv, aad, tag, tagLengthBits); }
        public virtual void ProcessChunk(byte[] iv, byte[] aad, byte[] tag, int tagLength) { }
    }
}
