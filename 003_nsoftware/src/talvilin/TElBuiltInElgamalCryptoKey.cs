/*
 * Holds an ElGamal key as four byte arrays for p, g, y and x, and implements the provider's key
 * operations over them: generation, encoded import and export, property access, cloning,
 * comparison and starting asynchronous encryption or signing. The arrays are the only key
 * material, and two flags record which halves are usable. Imports and SetKeyProp recompute the
 * flags from the arrays, while Generate, Reset and the clear and clone methods set them directly.
 * Generate and the Prepare methods move values between the arrays and SBMath TLInt values that
 * live only for that call. A Prepare call stores an async token, which CancelPreparation must
 * clear before the next Prepare call.
 */
using System;
using System.Runtime;
using System.Resources;
using RemObjects.Elements.System;
namespace talvilin
{
    internal sealed class TElBuiltInElgamalCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Prime modulus p. GetKeyProp and SetKeyProp map it to SB_KEYPROP_ELGAMAL_P, and every
        /// encode and decode call passes it first.
        /// </summary>
        internal byte[] FP;
        /// <summary>
        /// Generator g. Matches compares it with p, and both encodings include it.
        /// </summary>
        internal byte[] FG;
        /// <summary>
        /// Public value y. It is required for FIsPublic and is encoded only by the public export.
        /// </summary>
        internal byte[] FY;
        /// <summary>
        /// Private value x. It is required for FIsSecret, and ClonePublic and ClearSecret replace
        /// it with an empty array.
        /// </summary>
        internal byte[] FX;
        /// <summary>
        /// Set when p, g and y are all non-empty, by the same test UpdateKeyFlags applies. Generate
        /// sets it directly.
        /// </summary>
        internal bool FIsPublic;
        /// <summary>
        /// Set when p, g and x are all non-empty. It also decides whether ProcessKeyMaterial passes
        /// FX on.
        /// </summary>
        internal bool FIsSecret;
        /// <summary>
        /// Non-null from a successful Prepare call until CancelPreparation frees it. Both Prepare
        /// methods refuse to run while it is set.
        /// </summary>
        internal SBPKIAsync.TElPublicKeyComputationToken FAsyncToken;
        /// <summary>
        /// Stored as the inverse of the multiUse argument of the Prepare call that created
        /// FAsyncToken.
        /// </summary>
        internal bool FSingleUseToken;
        /// <summary>
        /// Passes each key component to the A helper after Generate fills the arrays. FX is passed
        /// only when the key is marked secret, so the flags must already be set before this runs.
        /// </summary>
        internal void ProcessKeyMaterial()
        {
            SBCryptoProvBuiltInPKI.__Global.A(FP);
            SBCryptoProvBuiltInPKI.__Global.A(FG);
            SBCryptoProvBuiltInPKI.__Global.A(FY);
            if (FIsSecret)
                SBCryptoProvBuiltInPKI.__Global.A(FX);
        }
        protected internal override bool GetIsPublic()
        {
            return FIsPublic;
        }
        protected internal override bool GetIsSecret()
        {
            return FIsSecret;
        }
        protected internal override bool GetIsExportable()
        {
            return true;
        }
        protected internal override bool GetIsPersistent()
        {
            return false;
        }
        protected internal override bool GetIsValid()
        {
            return true;
        }
        protected internal override int GetAlgorithm()
        {
            return 29699;
        }
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }
        public TElBuiltInElgamalCryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
        {
            // Starts every new key, including clones and keys made by the metaclass, from the same
            // empty state with both flags cleared.
            Reset();
        }
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FG);
            SBUtils.__Global.ReleaseArray(ref FY);
            SBUtils.__Global.ReleaseArray(ref FX);
            base.Destroy();
        }
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = default, SBTypes.TSBProgressFunc progressFunc = default, object data = default)
        {
            // A MaxPublicKeySize of zero or less means no limit. For example, with a limit of
            // 2048, a request for 4096 bits throws before any numbers are allocated.
            if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            bool usePlatform = default;
            if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
            {
                SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = (FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
                // The platform generator is used only when the options ask for it, and then either
                // external generation is supported or falling back to the built-in generator is
                // turned off. For example, with platform generation requested, no external support
                // and rollback on, this is false and the built-in Generate runs.
                usePlatform = options.UsePlatformKeyGeneration && (SBElgamal.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
            }
            else
                usePlatform = false;

            // All four TLInt values are created before the try block, so the finally block can
            // destroy each one whichever way generation ends.
            SBMath.TLInt p = default;
            SBMath.__Global.LCreate(out p);
            SBMath.TLInt g = default;
            SBMath.__Global.LCreate(out g);
            SBMath.TLInt y = default;
            SBMath.__Global.LCreate(out y);
            SBMath.TLInt x = default;
            SBMath.__Global.LCreate(out x);
            try
            {
                bool generated = default;
                if (usePlatform)
                    generated = SBElgamal.__Global.ExternalGenerate(bits, p, g, x, y, null, null);
                else
                    generated = SBElgamal.__Global.Generate(bits, p, g, x, y, null, null);
                // Either generator reports failure through its return value, which becomes a
                // provider error here; the finally block still frees the numbers.
                if (!generated)
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
                // Each buffer gets four bytes per unit of the TLInt Length, so a value with Length
                // 32 gets a 128-byte array before LIntToPointer writes into it.
                SBUtils.__Global.SetLength(ref FP, p.Length * 4);
                SBUtils.__Global.SetLength(ref FG, g.Length * 4);
                SBUtils.__Global.SetLength(ref FX, x.Length * 4);
                SBUtils.__Global.SetLength(ref FY, y.Length * 4);
                SBMath.__Global.LIntToPointer(p, ref FP);
                SBMath.__Global.LIntToPointer(g, ref FG);
                SBMath.__Global.LIntToPointer(y, ref FY);
                SBMath.__Global.LIntToPointer(x, ref FX);
                // Generation always yields both halves, so both flags are set without the
                // emptiness test that UpdateKeyFlags uses.
                FIsSecret = true;
                FIsPublic = true;
                ProcessKeyMaterial();
            }
            finally
            {
                SBMath.__Global.LDestroy(ref p);
                SBMath.__Global.LDestroy(ref g);
                SBMath.__Global.LDestroy(ref y);
                SBMath.__Global.LDestroy(ref x);
            }
        }
        public override void Reset()
        {
            // The base state is reset first. Then all four arrays are cut to length zero, so the
            // property getters, exports and comparisons see empty components rather than old
            // material.
            base.Reset();
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FX, 0);
            FIsPublic = false;
            FIsSecret = false;
        }
        public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = default)
        {
            int gSize = default;
            int ySize = default;
            byte[] pBuf = default;
            byte[] gBuf = default;
            byte[] yBuf = default;
            int pSize = default;
            // The first decode call is used only to learn the three component sizes, and its
            // return value is ignored. The buffers are then sized and the decode is repeated for
            // real.
            SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref yBuf, ref ySize);
            SBUtils.__Global.SetLength(ref pBuf, pSize);
            SBUtils.__Global.SetLength(ref gBuf, gSize);
            SBUtils.__Global.SetLength(ref yBuf, ySize);
            // Only the second decode decides validity. A false result throws and leaves the
            // existing fields untouched, because they are assigned only afterwards.
            if (!SBElgamal.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref yBuf, ref ySize))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
            FP = SBBufferUtils.__Global.CloneArray(pBuf, 0, pSize);
            FG = SBBufferUtils.__Global.CloneArray(gBuf, 0, gSize);
            FY = SBBufferUtils.__Global.CloneArray(yBuf, 0, ySize);
            // FX is not touched by a public import, so a key that already held x stays secret.
            // Importing the public and secret blobs one after the other therefore gives a key with
            // both flags set.
            FIsPublic = FP != null && FP.Length > 0 && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
            FIsSecret = FP != null && FP.Length > 0 && FG != null && FG.Length > 0 && FX != null && FX.Length > 0;
        }
        public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = default)
        {
            int gSize = default;
            int xSize = default;
            byte[] pBuf = default;
            byte[] gBuf = default;
            byte[] xBuf = default;
            int pSize = default;
            // Same two-pass pattern as ImportPublic: one call to measure the sizes, then a sized
            // call to fill the buffers.
            SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref xBuf, ref xSize);
            SBUtils.__Global.SetLength(ref pBuf, pSize);
            SBUtils.__Global.SetLength(ref gBuf, gSize);
            SBUtils.__Global.SetLength(ref xBuf, xSize);
            if (!SBElgamal.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count), ref pBuf, ref pSize, ref gBuf, ref gSize, ref xBuf, ref xSize))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
            FP = SBBufferUtils.__Global.CloneArray(pBuf, 0, pSize);
            FG = SBBufferUtils.__Global.CloneArray(gBuf, 0, gSize);
            FX = SBBufferUtils.__Global.CloneArray(xBuf, 0, xSize);
            // FY survives a secret import, so FIsPublic stays true if y was loaded earlier.
            // Otherwise only FIsSecret becomes true.
            FIsPublic = FP != null && FP.Length > 0 && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
            FIsSecret = FP != null && FP.Length > 0 && FG != null && FG.Length > 0 && FX != null && FX.Length > 0;
        }
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = default)
        {
            int encodedSize = 0;
            byte[] encoded = SBUtils.__Global.EmptyArray();
            // The first encode call only reports encodedSize. The array is then resized and
            // encoded again so that it holds exactly that many bytes.
            SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref encoded, ref encodedSize);
            SBUtils.__Global.SetLength(ref encoded, encodedSize);
            SBElgamal.__Global.EncodePublicKey(FP, FG, FY, ref encoded, ref encodedSize);
            SBUtils.__Global.SetLength(ref encoded, encodedSize);
            // A size of zero is a length query: size receives the encoded length and nothing is
            // copied. For example, with a 300-byte encoding, size 0 returns 300, size 256 throws
            // and size 512 copies 300 bytes and sets size to 300.
            if (size == 0)
                size = encoded != null ? encoded.Length : 0;
            else
            {
                if (size < (encoded != null ? encoded.Length : 0))
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = encoded != null ? encoded.Length : 0;
                // The caller's buffer must have room for size bytes from startIndex; only the
                // capacity claimed by size is checked.
                SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
            }

            // The temporary encoding is released on the success paths only. The buffer-too-small
            // exception skips this line.
            SBUtils.__Global.ReleaseArray(ref encoded);
        }
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = default)
        {
            int encodedSize = 0;
            byte[] encoded = SBUtils.__Global.EmptyArray();
            // Encodes p, g and x only, using the same measure-then-fill sequence as ExportPublic.
            SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref encoded, ref encodedSize);
            SBUtils.__Global.SetLength(ref encoded, encodedSize);
            SBElgamal.__Global.EncodePrivateKey(FP, FG, FX, ref encoded, ref encodedSize);
            SBUtils.__Global.SetLength(ref encoded, encodedSize);
            // Follows the same query, check and copy rules as ExportPublic, with the same example
            // sizes.
            if (size == 0)
                size = encoded != null ? encoded.Length : 0;
            else
            {
                if (size < (encoded != null ? encoded.Length : 0))
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = encoded != null ? encoded.Length : 0;
                SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
            }

            SBUtils.__Global.ReleaseArray(ref encoded);
        }
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = default)
        {
            // Goes through the constructor, so the clone starts reset and belongs to the same
            // provider. It then receives independent copies of all four arrays and both flags.
            TElBuiltInElgamalCryptoKey result = new TElBuiltInElgamalCryptoKey(FCryptoProvider);
            result.FP = SBBufferUtils.__Global.CloneArray(FP);
            result.FG = SBBufferUtils.__Global.CloneArray(FG);
            result.FY = SBBufferUtils.__Global.CloneArray(FY);
            result.FX = SBBufferUtils.__Global.CloneArray(FX);
            result.FIsSecret = FIsSecret;
            result.FIsPublic = FIsPublic;
            return result;
        }
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = default)
        {
            // Starts from a full copy and then drops x, so the result keeps p, g, y and FIsPublic
            // but can never be secret.
            SBCryptoProv.TElCustomCryptoKey result = Clone(parameters);
            TElBuiltInElgamalCryptoKey key = result as TElBuiltInElgamalCryptoKey;
            key.FX = SBUtils.__Global.EmptyArray();
            key.FIsSecret = false;
            return result;
        }
        public override void ClearPublic()
        {
            // Clears all components, not just the public ones, because x cannot be used without p
            // and g.
            Reset();
        }
        public override void ClearSecret()
        {
            // p, g and y are kept, so a key that was public stays public.
            FX = SBUtils.__Global.EmptyArray();
            FIsSecret = false;
        }
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = default)
        {
            // Each component is returned as a copy, so a caller can change the result without
            // affecting the key. Ids this class does not recognise are passed to the base class
            // along with the default value.
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
                return SBBufferUtils.__Global.CloneArray(FP);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
                return SBBufferUtils.__Global.CloneArray(FG);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
                return SBBufferUtils.__Global.CloneArray(FX);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
                return SBBufferUtils.__Global.CloneArray(FY);
            else
                return base.GetKeyProp(propId, defaultValue);
        }
        public override void SetKeyProp(byte[] propId, byte[] value)
        {
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P))
            {
                // The caller's array is copied before being stored. The flags are recomputed after
                // each change, so setting p, g and y one by one makes the key public once the last
                // of them is non-empty.
                FP = SBBufferUtils.__Global.CloneArray(value);
                UpdateKeyFlags();
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G))
            {
                FG = SBBufferUtils.__Global.CloneArray(value);
                UpdateKeyFlags();
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X))
            {
                FX = SBBufferUtils.__Global.CloneArray(value);
                UpdateKeyFlags();
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y))
            {
                FY = SBBufferUtils.__Global.CloneArray(value);
                UpdateKeyFlags();
            }
            else
                base.SetKeyProp(propId, value);
        }
        public override void PrepareForEncryption(bool multiUse = false)
        {
            // Only one preparation can be outstanding. CancelPreparation must run before this key
            // can be prepared again.
            if (FAsyncToken != null)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
            // The same size limit as Generate, checked against the current key's Bits.
            if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            SBMath.TLInt p = default;
            SBMath.__Global.LCreate(out p);
            SBMath.TLInt g = default;
            SBMath.__Global.LCreate(out g);
            SBMath.TLInt y = default;
            SBMath.__Global.LCreate(out y);
            try
            {
                // Null components are passed with length zero rather than dereferenced.
                SBMath.__Global.PointerToLInt(ref p, FP, 0, FP != null ? FP.Length : 0);
                SBMath.__Global.PointerToLInt(ref g, FG, 0, FG != null ? FG.Length : 0);
                SBMath.__Global.PointerToLInt(ref y, FY, 0, FY != null ? FY.Length : 0);
                // Encryption needs p, g and y. The temporary numbers are destroyed in the finally
                // block once this call returns.
                FAsyncToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalEncryption(p, g, y);
                FSingleUseToken = !multiUse;
            }
            finally
            {
                SBMath.__Global.LDestroy(ref p);
                SBMath.__Global.LDestroy(ref g);
                SBMath.__Global.LDestroy(ref y);
            }
        }
        public override void PrepareForSigning(bool multiUse = false)
        {
            if (FAsyncToken != null)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
            if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            SBMath.TLInt p = default;
            SBMath.__Global.LCreate(out p);
            SBMath.TLInt g = default;
            SBMath.__Global.LCreate(out g);
            try
            {
                SBMath.__Global.PointerToLInt(ref p, FP, 0, FP != null ? FP.Length : 0);
                SBMath.__Global.PointerToLInt(ref g, FG, 0, FG != null ? FG.Length : 0);
                // Signing is started from p and g alone; y is not loaded.
                FAsyncToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginElgamalSigning(p, g);
                FSingleUseToken = !multiUse;
            }
            finally
            {
                SBMath.__Global.LDestroy(ref p);
                SBMath.__Global.LDestroy(ref g);
            }
        }
        public override void CancelPreparation()
        {
            if (FAsyncToken != null)
            {
                try
                {
                    // Cancel runs first, but the token is freed in the finally block even if
                    // Cancel throws.
                    FAsyncToken.Cancel();
                }
                finally
                {
                    // FreeAndNil takes an object reference, so the token goes through a local and
                    // the result is written back. This leaves the field cleared, which lets a new
                    // Prepare call pass its check.
                    object token = FAsyncToken;
                    SBUtils.__Global.FreeAndNil(ref token);
                    FAsyncToken = (SBPKIAsync.TElPublicKeyComputationToken)token;
                }
            }
        }
        public override bool AsyncOperationFinished()
        {
            // Reports false when no preparation is outstanding, so false alone does not show that
            // a computation is still running.
            if (FAsyncToken != null)
                return FAsyncToken.Finished;
            else
                return false;
        }
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = default)
        {
            byte[] prop = default;
            bool result;
            try
            {
                result = false;
                // Keys of different algorithms are never equal. The early return still runs the
                // finally block, where prop is still null.
                if (Algorithm != source.Algorithm)
                    return result;
                result = true;
                prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P);
                result = result && SBBufferUtils.__Global.CompareMem(FP, 0, prop, 0, FP != null ? FP.Length : 0);
                prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G);
                // g must match in both length and content. The checks are chained with &&, so once
                // one part fails the later comparisons are skipped, although each property is
                // still fetched.
                result = result && (FG != null ? FG.Length : 0) == (prop != null ? prop.Length : 0) && SBBufferUtils.__Global.CompareMem(FG, 0, prop, 0, FG != null ? FG.Length : 0);
                prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X);
                // publicOnly skips comparing x, so a public copy equals its secret source when p,
                // g and y agree.
                result = result && (publicOnly || ((FX != null ? FX.Length : 0) == (prop != null ? prop.Length : 0) && SBBufferUtils.__Global.CompareMem(FX, 0, prop, 0, FX != null ? FX.Length : 0)));
                prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y);
                result = result && (FY != null ? FY.Length : 0) == (prop != null ? prop.Length : 0) && SBBufferUtils.__Global.CompareMem(FY, 0, prop, 0, FY != null ? FY.Length : 0);
            }
            finally
            {
                // Each GetKeyProp result overwrites prop, so only the last fetched array is
                // released here.
                SBUtils.__Global.ReleaseArray(ref prop);
            }

            return result;
        }
        /// <summary>
        /// Compares only the algorithm, p and g, so keys sharing those values match whatever their
        /// y or x.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = default)
        {
            byte[] prop = default;
            bool result;
            try
            {
                result = false;
                if (Algorithm != source.Algorithm)
                    return result;
                result = true;
                prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P);
                result = result && SBBufferUtils.__Global.CompareMem(FP, 0, prop, 0, FP != null ? FP.Length : 0);
                prop = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G);
                result = result && (FG != null ? FG.Length : 0) == (prop != null ? prop.Length : 0) && SBBufferUtils.__Global.CompareMem(FG, 0, prop, 0, FG != null ? FG.Length : 0);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref prop);
            }

            return result;
        }
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return TElBuiltInElgamalCryptoKey.ElgamalKeyMetaClass.Instance;
        }
        /// <summary>
        /// Recomputes both flags from the arrays: public needs non-empty p, g and y, and secret
        /// needs non-empty p, g and x. For example, setting only p and x leaves both flags false
        /// until g is set.
        /// </summary>
        private void UpdateKeyFlags()
        {
            FIsPublic = FP != null && FP.Length > 0 && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
            FIsSecret = FP != null && FP.Length > 0 && FG != null && FG.Length > 0 && FX != null && FX.Length > 0;
        }
        public sealed class ElgamalKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            internal static readonly ElgamalKeyMetaClass Instance = new ElgamalKeyMetaClass();
            public ElgamalKeyMetaClass()
            {
            }
            public override Type get_ActualType()
            {
                return typeof(TElBuiltInElgamalCryptoKey);
            }
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
            {
                return new TElBuiltInElgamalCryptoKey(provider);
            }
        }
    }
}
