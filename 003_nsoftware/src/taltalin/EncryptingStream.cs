/*
 * Provides a read-only stream that returns the encryption of bytes pulled from a source stream,
 * encrypting only as the caller reads. One of three constructors sets up the cipher: a
 * factory-created cipher with PKCS#5 padding, GOST 28147 in CFB8 mode with a parameter set and key
 * meshing, or an AEAD cipher with a nonce, optional associated data and a 16-byte tag. Read
 * encrypts source data in 32 KB chunks, hands the caller what fits and keeps the rest in pending.
 * Once the source is used up, Read finalizes the cipher a single time and, for AEAD, stores the
 * tag so that GetTag can return it. Length reports the predicted ciphertext size.
 */
namespace taltalin
{
    using System;
    using System.IO;

    internal sealed class EncryptingStream : Stream, IDisposable
    {
        internal Stream source;
        internal SBSymmetricCrypto.TElSymmetricCrypto crypto;
        internal SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial;
        internal long sourceRead;
        internal long position;
        /// <summary>
        /// Authentication tag captured at finalization for AEAD ciphers; it stays empty before that
        /// and for other ciphers, and GetTag throws while it is empty.
        /// </summary>
        internal byte[] tag;
        /// <summary>
        /// Ciphertext produced beyond what the caller asked for; only the first pendingCount bytes
        /// are valid, and the array capacity can be larger.
        /// </summary>
        internal byte[] pending;
        internal int pendingCount;
        internal int algorithm;
        internal long sourceSize;
        /// <summary>
        /// Predicted ciphertext length, returned by Length and by a Seek of offset 0 from End.
        /// </summary>
        internal long outputSize;
        /// <summary>
        /// Set once FinalizeEncryption has run; after that Read produces no new ciphertext and only
        /// drains pending.
        /// </summary>
        internal bool finalized;
        protected internal SBTypes.TSBProgressEvent Progress;

        /// <summary>
        /// Copies min(count, pendingCount) bytes from the front of pending and shifts the remainder
        /// down; the array keeps its capacity.
        /// </summary>
        internal int TakePending(byte[] buffer, int offset, int count)
        {
            int taken = (int) SBUtils.__Global.Min(count, pendingCount);
            if (taken == 0)
            {
                return taken;
            }
            SBBufferUtils.__Global.SBMove(pending, 0, buffer, offset, taken);
            pendingCount -= taken;
            if (pendingCount > 0)
            {
                SBBufferUtils.__Global.SBMove(pending, taken, pending, 0, pendingCount);
            }
            return taken;
        }

        /// <summary>
        /// Grows pending only when it is too small, rounding the new size up to a multiple of
        /// 32768. With pendingCount 10 and count 40000, the sum 40010 plus 32767 masked with -32768
        /// gives 65536.
        /// </summary>
        internal void AddPending(byte[] buffer, int offset, int count)
        {
            int length = SBUtils.__Global.GetLength(pending);
            if (pendingCount + count > length)
            {
                SBUtils.__Global.SetLength(ref pending, pendingCount + count + 0x7fff & -32768);
            }
            SBBufferUtils.__Global.SBMove(buffer, offset, pending, pendingCount, count);
            pendingCount += count;
        }

        /// <summary>
        /// Creates the cipher from algorithmId through the factory. Id 0x7001 uses the cipher's
        /// default mode and every other id uses CBC. A null result from the factory raises Dnn. Key
        /// and IV go into key material that the stream holds until ReleaseResources.
        /// </summary>
        public EncryptingStream(Stream input, int algorithmId, byte[] key, byte[] iv, int maxSize = 0, SBCryptoProv.TElCustomCryptoProviderManager manager = null)
        {
            SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
            try
            {
                factory.CryptoProviderManager = manager;
                SBSymmetricCrypto.TSBSymmetricCryptoMode mode = (algorithmId == 0x7001) ? SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault : SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
                crypto = factory.CreateInstance(algorithmId, mode);
            }
            finally
            {
                object factoryObject = factory;
                SBUtils.__Global.FreeAndNil(ref factoryObject);
            }
            if (crypto != null)
            {
                keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(manager, null);
                keyMaterial.Key = SBBufferUtils.__Global.CloneArray(key);
                keyMaterial.IV = SBBufferUtils.__Global.CloneArray(iv);
                crypto.KeyMaterial = keyMaterial;
                crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
            }
            else
            {
                throw new Dnn(0x2108, algorithmId, "Unsupported algorithm: {0}", algorithmId);
            }
            crypto.InitializeEncryption();
            source = input;
            sourceRead = 0L;
            position = 0L;
            pending = SBUtils.__Global.EmptyArray();
            pendingCount = 0;
            tag = SBUtils.__Global.EmptyArray();
            algorithm = algorithmId;
            if (maxSize == 0)
            {
                sourceSize = SBStreams.__Global.StreamBytesRemaining(input);
            }
            else
            {
                sourceSize = SBUtils.__Global.Min((long) maxSize, SBStreams.__Global.StreamBytesRemaining(input));
            }
            // PKCS#5 padding adds 1 to BlockSize bytes, so the output is the next whole block
            // above sourceSize. For example, 100 bytes with 16-byte blocks give (6 + 1) × 16 =
            // 112, and 96 bytes also give 112 because a full padding block is added. A block size
            // of 0 or 1 leaves the size unchanged.
            if ((crypto.BlockSize != 1L) && (crypto.BlockSize != 0L))
            {
                outputSize = ((sourceSize / crypto.BlockSize) + 1L) * crypto.BlockSize;
            }
            else
            {
                outputSize = sourceSize;
            }
            finalized = false;
        }

        /// <summary>
        /// Accepts only algorithmId 0x7013 and builds a GOST 28147 cipher in CFB8 mode with the
        /// given parameter set and key meshing; Padding is not assigned here, and outputSize is
        /// taken as sourceSize.
        /// </summary>
        public EncryptingStream(Stream input, int algorithmId, byte[] key, byte[] iv, byte[] paramSet, int maxSize = 0, SBCryptoProv.TElCustomCryptoProviderManager manager = null)
        {
            if (algorithmId != 0x7013)
            {
                throw new Dnn(0x2108, algorithmId, "Unsupported algorithm: {0}", algorithmId);
            }
            crypto = new SBSymmetricCrypto.TElGOST28147SymmetricCrypto(SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8, null);
            if (crypto != null)
            {
                (crypto as SBSymmetricCrypto.TElGOST28147SymmetricCrypto).ParamSet = paramSet;
                (crypto as SBSymmetricCrypto.TElGOST28147SymmetricCrypto).UseKeyMeshing = true;
                keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(manager, null);
                keyMaterial.Key = SBBufferUtils.__Global.CloneArray(key);
                keyMaterial.IV = SBBufferUtils.__Global.CloneArray(iv);
                crypto.KeyMaterial = keyMaterial;
            }
            else
            {
                throw new Dnn(0x2108, algorithmId, "Unsupported algorithm: {0}", algorithmId);
            }
            crypto.InitializeEncryption();
            source = input;
            sourceRead = 0L;
            position = 0L;
            pending = SBUtils.__Global.EmptyArray();
            pendingCount = 0;
            tag = SBUtils.__Global.EmptyArray();
            algorithm = algorithmId;
            if (maxSize == 0)
            {
                sourceSize = SBStreams.__Global.StreamBytesRemaining(input);
            }
            else
            {
                sourceSize = SBUtils.__Global.Min((long) maxSize, SBStreams.__Global.StreamBytesRemaining(input));
            }
            outputSize = sourceSize;
            finalized = false;
        }

        /// <summary>
        /// Builds an AEAD cipher with no padding, a 16-byte tag and the given nonce; outputSize
        /// equals sourceSize because the tag is not counted. Rejects any algorithmId that is not
        /// AEAD.
        /// </summary>
        public EncryptingStream(byte[] associatedData, Stream input, int algorithmId, byte[] key, byte[] nonce, int maxSize = 0, SBCryptoProv.TElCustomCryptoProviderManager manager = null)
        {
            byte[] scratch = null;
            if (!SBConstants.__Global.IsAEADAlgorithm(algorithmId))
            {
                throw new Dnn(0x2108, algorithmId, "Unsupported algorithm: {0}", algorithmId);
            }
            SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
            try
            {
                factory.CryptoProviderManager = manager;
                crypto = SBMessages.__Global.yr(factory, algorithmId);
            }
            finally
            {
                object factoryObject = factory;
                SBUtils.__Global.FreeAndNil(ref factoryObject);
            }
            if (crypto != null)
            {
                keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(manager, null);
                keyMaterial.Key = SBBufferUtils.__Global.CloneArray(key);
                crypto.KeyMaterial = keyMaterial;
                crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
                crypto.TagSize = 0x10;
                crypto.Nonce = nonce;
            }
            else
            {
                throw new Dnn(0x2108, algorithmId, "Unsupported algorithm: {0}", algorithmId);
            }
            source = input;
            sourceRead = 0L;
            position = 0L;
            pending = SBUtils.__Global.EmptyArray();
            pendingCount = 0;
            tag = SBUtils.__Global.EmptyArray();
            algorithm = algorithmId;
            if (maxSize == 0)
            {
                sourceSize = SBStreams.__Global.StreamBytesRemaining(input);
            }
            else
            {
                sourceSize = SBUtils.__Global.Min((long) maxSize, SBStreams.__Global.StreamBytesRemaining(input));
            }
            outputSize = sourceSize;
            // CCM needs the associated data size and the payload size before InitializeEncryption,
            // so this step must stay ahead of it. The payload size is sourceSize cast to int.
            if (crypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM)
            {
                crypto.AssociatedDataSize = SBUtils.__Global.GetLength(associatedData);
                crypto.PayloadSize = (int) sourceSize;
            }
            crypto.InitializeEncryption();
            // Id 0x74a1 is the cipher cast to the ChaCha20-Poly1305 type; its associated data is
            // set through the AAD property after initialization. For the other ciphers, non-empty
            // associated data is fed through EncryptUpdate into a one-byte scratch buffer before
            // AssociatedData is set to false.
            if (algorithmId == 0x74a1)
            {
                (crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
                (crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).AAD = associatedData;
            }
            else
            {
                if (SBUtils.__Global.GetLength(associatedData) > 0)
                {
                    SBUtils.__Global.SetLength(ref scratch, 1);
                    int length = 1;
                    crypto.EncryptUpdate(associatedData, 0, SBUtils.__Global.GetLength(associatedData), ref scratch, 0, ref length);
                }
                crypto.AssociatedData = false;
            }
            finalized = false;
        }

        /// <summary>
        /// Frees the cipher and key material if present and releases the pending and tag arrays.
        /// </summary>
        public void ReleaseResources()
        {
            object obj;
            if (crypto != null)
            {
                obj = crypto;
                SBUtils.__Global.FreeAndNil(ref obj);
                crypto = (SBSymmetricCrypto.TElSymmetricCrypto) obj;
            }
            if (keyMaterial != null)
            {
                obj = keyMaterial;
                SBUtils.__Global.FreeAndNil(ref obj);
                keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial) obj;
            }
            SBUtils.__Global.ReleaseArray(ref pending);
            SBUtils.__Global.ReleaseArray(ref tag);
        }

        public new void Dispose()
        {
            ReleaseResources();
            base.Dispose();
        }

        public override bool CanRead => 
            true;

        public override bool CanSeek => 
            true;

        public override bool CanWrite => 
            true;

        public override long Length =>
            outputSize;

        public override long Position
        {
            get => 
                position;
            set
            {
            }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if ((origin == SeekOrigin.End) && (offset == 0L))
            {
                return outputSize;
            }
            if ((origin == SeekOrigin.Current) && (offset == 0L))
            {
                return position;
            }
            return 0L;
        }

        public override void SetLength(long value)
        {
        }

        /// <summary>
        /// Returns 0 only once the cipher is finalized and pending is empty. The loop runs until
        /// the caller's buffer is full and either ciphertext is waiting in pending or encryption
        /// has been finalized, so it can encrypt ahead into pending after the buffer is full.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] chunk = null;
            byte[] encrypted = null;
            byte[] aeadTag = null;
            SBUtils.__Global.SetLength(ref chunk, 0x8000);
            int total = 0;
            int remaining = count;
            int outOffset = offset;
            int read = TakePending(buffer, outOffset, remaining);
            outOffset += read;
            remaining -= read;
            position += read;
            total += read;
            while (true)
            {
                if ((remaining <= 0) && ((pendingCount != 0) || finalized))
                {
                    break;
                }
                // The cap makes this read return 0 once sourceSize bytes are consumed, which
                // starts finalization even if the input holds more data.
                read = source.Read(chunk, 0, (int) SBUtils.__Global.Min((long) SBUtils.__Global.GetLength(chunk), sourceSize - sourceRead));
                sourceRead += read;
                bool cancel = false;
                if (Progress != null)
                {
                    Progress(this, sourceSize, sourceRead, ref cancel);
                }
                if (cancel)
                {
                    throw new Dnn(0x2115, "Cancelled by user");
                }
                int produced;
                if (read > 0)
                {
                    // The first EncryptUpdate runs with a zero allowance to obtain the output
                    // size, falling back to one block when it reports 0; encrypted is then sized,
                    // and the second call writes the ciphertext into it.
                    produced = 0;
                    crypto.EncryptUpdate(chunk, 0, read, ref encrypted, 0, ref produced);
                    if (produced == 0)
                    {
                        produced = crypto.BlockSize;
                    }
                    SBUtils.__Global.SetLength(ref encrypted, produced);
                    crypto.EncryptUpdate(chunk, 0, read, ref encrypted, 0, ref produced);
                }
                else if (!finalized)
                {
                    // Finalization output gets room for one block plus, for AEAD ciphers, the tag.
                    produced = crypto.BlockSize;
                    if (SBConstants.__Global.IsAEADAlgorithm(algorithm))
                    {
                        produced += crypto.TagSize;
                    }
                    SBUtils.__Global.SetLength(ref encrypted, produced);
                    crypto.FinalizeEncryption(ref encrypted, 0, ref produced);
                    if (SBConstants.__Global.IsAEADAlgorithm(algorithm))
                    {
                        // For this cipher the tag is copied from its Tag property into tag, and
                        // the finalized output is passed on unchanged.
                        if (algorithm == 0x74a1)
                        {
                            SBUtils.__Global.SetLength(ref aeadTag, 0x10);
                            aeadTag = (crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Tag;
                            SBUtils.__Global.SetLength(ref tag, crypto.TagSize);
                            for (int index = 0; index < crypto.TagSize; index++)
                            {
                                tag[index] = aeadTag[index];
                            }
                        }
                        else if (produced >= crypto.TagSize)
                        {
                            SBUtils.__Global.SetLength(ref tag, crypto.TagSize);
                            produced -= crypto.TagSize;
                            SBBufferUtils.__Global.SBMove(encrypted, produced, tag, 0, crypto.TagSize);
                        }
                    }
                    finalized = true;
                }
                else
                {
                    produced = 0;
                }
                // Whatever does not fit in the caller's buffer goes to pending, which the next
                // Read returns first.
                read = (int) SBUtils.__Global.Min(produced, remaining);
                SBBufferUtils.__Global.SBMove(encrypted, 0, buffer, outOffset, read);
                outOffset += read;
                position += read;
                total += read;
                remaining -= read;
                if (produced > read)
                {
                    AddPending(encrypted, read, produced - read);
                }
                if (finalized && (pendingCount == 0))
                {
                    break;
                }
            }
            SBUtils.__Global.ReleaseArray(ref chunk);
            SBUtils.__Global.ReleaseArray(ref encrypted);
            return total;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
        }

        /// <summary>
        /// Copies up to count bytes of the stored tag into buffer at offset and reports the copied
        /// count in written. Throws Dnn until a tag has been captured, that is, before an AEAD
        /// stream has been read to its end.
        /// </summary>
        public void GetTag(object sender, long streamPosition, byte[] buffer, int offset, int count, ref int written)
        {
            if (SBUtils.__Global.GetLength(tag) == 0)
            {
                throw new Dnn(0x2107, "Internal error");
            }
            written = (int) SBUtils.__Global.Min((long) count, (long) SBUtils.__Global.GetLength(tag));
            SBBufferUtils.__Global.SBMove(tag, 0, buffer, offset, written);
        }

        /// <summary>
        /// Chains handler onto Progress; each handler runs after every source read, and any of them
        /// can cancel the read.
        /// </summary>
        public void AddProgressHandler(SBTypes.TSBProgressEvent handler)
        {
            Progress = Delegate.Combine(Progress, handler) as SBTypes.TSBProgressEvent;
        }
    }
}
