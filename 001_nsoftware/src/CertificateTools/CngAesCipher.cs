/*
 * Implements AES authenticated encryption over the CNG primitive provider. The constructor opens
 * the AES provider handle, and SetKey imports each new key into a native key object.
 * CreateEncryptorCore or CreateDecryptorCore stores any given key, IV, AAD and tag, then wraps the
 * cipher in an encryptor or decryptor. Both wrappers delegate to a private CngAesTransform. It
 * builds the native cipher state from the cipher's IV, AAD, tag and tag length when created or
 * reset, and passes each chunk to BCryptNative.Encrypt or Decrypt with the shared key handle.
 * CngAesGcmAlgorithm sets the provider's chaining mode.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace CertificateTools
{
    abstract partial class CngAesCipher : AeadAlgorithm
    {
        /// <summary>
        /// Bit flags for the native state's Flags: Initialize sets FlagAuthenticated when
        /// IsAuthenticated holds, and TransformFinalBlock clears it before the last Process call.
        /// </summary>
        internal static int FlagNone = 0;
        internal static int FlagAuthenticated = 0x0001;
        internal static int FlagFinalized = 0x0002;
        public static string PrimitiveProviderName = "Microsoft Primitive Provider";

        public CngAesCipher()
        {
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            this.ValidTagSizes = new KeySizes[] { new KeySizes(96, 128, 8) };
            BlockSizeValue = 128;
            KeySizeValue = 128;
            FeedbackSizeValue = 128;

            // Sets a default 128-bit tag; a CryptographicException here is swallowed, so
            // construction goes on with whatever tag length the base already holds.
            try
            {
                SetTagLength(128);
            }
            catch (CryptographicException) { }

            // The provider is opened once per instance and shared by key import and every
            // transform; a nonzero status ends construction with NativeException 1003.
            if (BCryptNative.OpenAlgorithmProvider(out providerHandle, "AES", PrimitiveProviderName, 0) != 0)
                throw new NativeException(1003, "Cannot open AES algorithm provider.");
        }

        public bool IsAuthenticated
        {
            get
            {
                // chainingMode starts as the GCM mode name, so this holds unless the field is set
                // to the none mode.
                return (chainingMode != BCryptNative.ChainModeNone);
            }
        }

        public override ICipherTransform CreateEncryptorCore(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD)
        {
            // A null argument keeps the cipher's current value, so a key set earlier by SetKey or
            // GenerateKey is reused; the transform then reads IV, AAD, tag and tag length from
            // this instance.
            if (rgbKey != null)
                SetKey(rgbKey);
            if (rgbIV != null)
                SetIv(rgbIV);
            if (rgbAAD != null)
                SetAad(rgbAAD);
            return new CngAesEncryptor(this);
        }

        public override ICipherTransform CreateDecryptorCore(byte[] rgbKey, byte[] rgbIV, byte[] rgbAAD, byte[] rgbTag)
        {
            if (rgbKey != null)
                SetKey(rgbKey);
            if (rgbIV != null)
                SetIv(rgbIV);
            if (rgbAAD != null)
                SetAad(rgbAAD);
            // Only the decryptor takes a tag; the transform builds its native state from it.
            if (rgbTag != null)
                SetTag(rgbTag);
            return new CngAesDecryptor(this);
        }

        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so the default 128 gives 16 random bytes, which SetKey
            // imports at once.
            SetKey(CryptoRandom.GetBytes(KeySizeValue / 8));
        }

        public override void SetKey(byte[] rgbKey)
        {
            // The base must store the key first because ImportKey builds its blob from Key; every
            // key change therefore replaces the native key.
            base.SetKey(rgbKey);
            ImportKey(); // import the key
        }

        ~CngAesCipher()
        {
            Dispose(false);
        }

        /**
        * Imports the underlying symmetric key.
        */
        private void ImportKey()
        {
            // The provider reports the size a key object needs; the old key is released before a
            // fresh unmanaged buffer of that size is allocated.
            int keySize = BitConverter.ToInt32(BCryptNative.GetProperty(providerHandle, BCryptNative.ObjectLengthProperty), 0);
            ReleaseKey();
            keyObject = Marshal.AllocHGlobal(keySize);

            int maGicSize = 4; // dwMagic
            int bitLenSize = 4; // cbKey

            // The blob holds the magic bytes, a 4-byte field, a 4-byte key length and the raw key:
            // an M-byte magic and a 16-byte key give M + 24 bytes.
            byte[] blobBytes = new byte[BCryptNative.KeyDataBlobMagic.Length + maGicSize + bitLenSize + Key.Length];

            int blobOffset = 0;
            ThreadWaiter.Copy(BCryptNative.KeyDataBlobMagic, 0, blobBytes, blobOffset, BCryptNative.KeyDataBlobMagic.Length);
            blobOffset += BCryptNative.KeyDataBlobMagic.Length;
            // The other three bytes of the field stay zero from the array allocation.
            blobBytes[blobOffset] = 1; // one byte enough to encode dwMagic
            blobOffset += maGicSize;
            // The length is written in BitConverter's byte order, e.g. 16 as 10 00 00 00 on a
            // little-endian machine.
            ThreadWaiter.Copy(BitConverter.GetBytes(Key.Length), 0, blobBytes, blobOffset, bitLenSize);
            blobOffset += bitLenSize;
            ThreadWaiter.Copy(Key, 0, blobBytes, blobOffset, Key.Length);

            // Fills keyHandle, which every transform uses, with keyObject as its backing memory; a
            // nonzero status raises NativeException 1004 with the code in the message.
            uint status = BCryptNative.ImportKey(providerHandle, IntPtr.Zero, BCryptNative.KeyDataBlobType, out this.keyHandle, keyObject, keySize, blobBytes, blobBytes.Length, 0);
            if (status != 0) throw new NativeException(1004, String.Format("Cannot import key, status code:{0}", status));
        }

        /// <summary>
        /// Handles one run of encryption or decryption. It owns the native cipher state and a tag
        /// buffer, reads its settings from the outer cipher, and Reset starts it again after
        /// TransformFinalBlock.
        /// </summary>
        private class CngAesTransform : ICipherTransform, ICryptoTransform, IDisposable
        {
            private CngAesCipher outer;
            private BCryptNative.NativeCipherState state;
            private byte[] tagBuffer;
            private bool encrypting;
            /// <summary>
            /// Set by the first TransformFinalBlock so later calls return an empty array; Reset
            /// clears it.
            /// </summary>
            private bool finalized;

            public CngAesTransform(CngAesCipher outer, bool encrypting)
            {
                this.outer = outer;
                this.encrypting = encrypting;

                // An encryptor starts with an empty tag, so Initialize allocates a zeroed one; a
                // decryptor starts with the tag given to CreateDecryptorCore.
                if (encrypting)
                {
                    this.Initialize(outer.IV, outer.GetAad(), ByteConstants.Empty, outer.GetTagLength());
                }
                else
                {
                    this.Initialize(outer.IV, outer.GetAad(), outer.GetTag(), outer.GetTagLength());
                }
            }

            private void Initialize(byte[] iv, byte[] aad, byte[] tag, int tagLength)
            {
                try
                {
                    // The tag buffer size comes from the second 32-bit field of the provider's tag
                    // length property, bytes 4 to 7.
                    byte[] sizeBytes = BCryptNative.GetProperty(this.outer.providerHandle, BCryptNative.AuthTagLengthProperty);
                    int size = BitConverter.ToInt32(new byte[] { sizeBytes[4], sizeBytes[5], sizeBytes[6], sizeBytes[7] }, 0);
                    tagBuffer = new byte[size];

                    // A null or empty tag becomes tagLength / 8 zero bytes, e.g. 16 bytes for 128.
                    if (tag == null || tag.Length == 0)
                    {
                        tag = new byte[tagLength / 8];
                    }

                    // Releases any state left by an earlier Initialize, so a Reset does not leave
                    // the old one behind.
                    state.Dispose();

                    state = new BCryptNative.NativeCipherState(iv, aad, tag, size);

                    if (outer.IsAuthenticated) state.Flags |= CngAesCipher.FlagAuthenticated;
                }
                catch
                {
                    // On any failure the state is released and the original exception is rethrown.
                    Dispose();
                    throw;
                }
            }

            public byte[] TakeOutput()
            {
                // Copies TagSize bytes from the state's tag memory into a new managed array.
                byte[] t = new byte[state.TagSize];
                Marshal.Copy(state.TagPointer, t, 0, state.TagSize);
                return t;
            }

            public void SetIv(byte[] t)
            {
                // Passes the bytes to state.SetTag; CngAesDecryptor.SetIv forwards here.
                state.SetTag(t);
            }

            public bool CanReuseTransform
            {
                get { return false; }
            }

            public bool CanTransformMultipleBlocks
            {
                get { return true; }
            }

            public int InputBlockSize
            {
                get { return outer.BlockSize; }
            }

            public int OutputBlockSize
            {
                get { return outer.BlockSize; }
            }

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                if (outer.IsAuthenticated)
                {
                    // Without an authenticated mode nothing is processed and 0 is returned.
                    // Otherwise the chunk's output is copied to outputBuffer at outputOffset,
                    // which must have room for its length.
                    byte[] result = Process(inputBuffer, inputOffset, inputCount);
                    Array.Copy(result, 0, outputBuffer, outputOffset, result.Length);
                    return result.Length;
                }

                return 0;
            }

            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                if (finalized) return ByteConstants.Empty;
                finalized = true;

                // For GCM decryption, the state's tag must be GetTagLength() / 8 bytes, e.g. 16
                // for a 128-bit tag. Any other length raises NativeException 2001 before any data
                // is processed.
                if (!encrypting && outer.chainingMode == BCryptNative.ChainModeGcm)
                {
                    String s = "Failed to decrypt: invalid cipher/tag.";
                    int expectedLength = (outer.GetTagLength() / 8);
                    int tagLength = TakeOutput().Length;
                    if (expectedLength != tagLength)
                        throw new NativeException(2001, s);
                }

                // The last Process call runs without the authenticated flag, unlike the
                // TransformBlock calls before it.
                state.Flags &= ~CngAesCipher.FlagAuthenticated;

                return Process(inputBuffer, inputOffset, inputCount);
            }

            private byte[] Process(byte[] inputBuffer, int offset, int count)
            {
                byte[] inputCopy = null;
                try
                {
                    // copy input buffer
                    if (offset > 0 || count != inputBuffer.Length)
                    {
                        // A slice is copied only when the range is not the whole buffer; with
                        // offset 0 and the full length the caller's array is passed as is, and the
                        // finally block leaves it alone.
                        inputCopy = new byte[count];
                        Array.Copy(inputBuffer, offset, inputCopy, 0, inputCopy.Length);
                    }
                    else
                    {
                        inputCopy = inputBuffer;
                    }

                    // The state goes by reference, so changes the native call makes stay in this
                    // field for the next chunk.
                    if (encrypting)
                        return BCryptNative.Encrypt(outer.keyHandle, inputCopy, tagBuffer, ref state);
                    else
                        return BCryptNative.Decrypt(outer.keyHandle, inputCopy, tagBuffer, ref state);
                }
                finally
                {
                    // best effort to clear input buffer copy
                    if (inputCopy != inputBuffer) Array.Clear(inputCopy, 0, inputCopy.Length);
                }
            }

            ~CngAesTransform()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void Dispose(bool disposing)
            {
                // Both the finalizer and Dispose end here; only the native state is released, not
                // the outer cipher's handles.
                state.Dispose();
            }

            public void Reset(byte[] iv, byte[] aad, byte[] tag, int tagLength)
            {
                this.finalized = false; // clear flag
                this.Initialize(iv, aad, tag, tagLength);
                // The outer tag length is updated after Initialize, so the new state uses the
                // passed tagLength and later TransformFinalBlock checks compare against that same
                // value.
                outer.SetTagLength(tagLength);
            }
        }

        internal class CngAesEncryptor : CngEncryptorBase, ICipherTransform, ICryptoTransform, IDisposable
        {
            private CngAesCipher.CngAesTransform transform;

            public CngAesEncryptor(CngAesCipher outer)
                : base(outer.IV, outer.BlockSize / 8, (outer.BlockSize / 8), CipherMode.CBC, PaddingMode.None, outer.FeedbackSize)
            {
                transform = new CngAesCipher.CngAesTransform(outer, true);
                customBlockHandling = true;
            }

            public override void ApplyChunk(byte[] key, byte[] aad, int tagLenBytes)
            {
                // Its key argument goes to Reset as the IV, with an empty tag so a fresh zeroed
                // tag buffer is made for the new run.
                transform.Reset(key, aad, ByteConstants.Empty, tagLenBytes);
            }

            protected override void ProcessPendingBlock()
            {
                // The pending block is transformed in place, input and output being the same array
                // at offset 0.
                transform.TransformBlock(base.pendingBlock, 0, base.pendingBlock.Length, base.pendingBlock, 0);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                return transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
            }

            public byte[] TakeOutput()
            {
                return transform.TakeOutput();
            }

            public void SetIv(byte[] t)
            {
            }
        }

        internal class CngAesDecryptor : CngDecryptorBase, ICipherTransform, ICryptoTransform, IDisposable
        {
            private CngAesCipher.CngAesTransform transform;

            public CngAesDecryptor(CngAesCipher outer)
                : base(outer.IV, outer.BlockSize/8, (outer.BlockSize / 8), CipherMode.CBC, PaddingMode.None, outer.FeedbackSize)
            {
                transform = new CngAesCipher.CngAesTransform(outer, false);
                customBlockHandling = true;
            }

            public override void ProcessChunk(byte[] key, byte[] aad, byte[] tag, int taglen)
            {
                transform.Reset(key, aad, tag, taglen);
            }

            protected override void ProcessPendingBlock()
            {
                transform.TransformBlock(base.pendingBlock, 0, base.pendingBlock.Length, base.pendingBlock, 0);
            }

            public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                return transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
            }

            public byte[] TakeOutput()
            {
                // Only the encryptor exposes the tag; asking a decryptor for it throws.
                throw new NotSupportedException();
            }

            public void SetIv(byte[] t)
            {
                transform.SetIv(t);
            }
        }

        private bool disposed;
        /// <summary>
        /// Opened in the constructor and shared with subclasses, which set properties such as the
        /// chaining mode on it.
        /// </summary>
        protected IntPtr providerHandle = IntPtr.Zero;
        /// <summary>
        /// Set by ImportKey and read by every Process call; keyObject is the unmanaged buffer
        /// behind it.
        /// </summary>
        private IntPtr keyHandle = IntPtr.Zero;
        private IntPtr keyObject = IntPtr.Zero;
        private String chainingMode = BCryptNative.ChainModeGcm;   // Chaining mode(s)
    }
}
