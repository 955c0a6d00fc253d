/*
 * Holds ElGamal key material for the built-in provider as four byte arrays (prime, generator,
 * public value, private value) and moves it in and out through generation, encoded import and
 * export, property access and cloning. FPublicKey and FSecretKey say which halves are usable;
 * UpdateKeyFlags recomputes them from which arrays are non-empty after imports and property sets,
 * while Generate sets both to true directly. Import and export each call the decode or encode
 * routine twice: once to learn the sizes, then again into buffers of those sizes. The two Prepare
 * methods start a computation on the global async calculator and keep its token in FToken. Only
 * one token may be outstanding until CancelPreparation frees it.
 */
using System;
using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBMath;
using SBElgamal;
using SBTypes;
using SBPKIAsync;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBMath.__Global;
using static SBElgamal.__Global;
using static SBCryptoProv.__Global;
using static SBPKIAsync.__Global;

namespace SBCryptoProvBuiltInPKI
{
    class TElBuiltInElgamalCryptoKey : TElBuiltInCryptoKey
    {
        /// <summary>
        /// The key components, each a byte array; an empty array means the component is absent,
        /// which is what UpdateKeyFlags tests.
        /// </summary>
        internal byte[] Prime;
        internal byte[] Generator;
        internal byte[] PublicValue;
        internal byte[] PrivateValue;
        /// <summary>
        /// True once prime, generator and public value are all present, or after Generate.
        /// </summary>
        internal bool FPublicKey;
        /// <summary>
        /// True once prime, generator and private value are all present, or after Generate;
        /// TrimParams and ClonePublic consult it.
        /// </summary>
        internal bool FSecretKey;
        /// <summary>
        /// Handle to a pending async computation started by PrepareForEncryption or
        /// PrepareForSigning; null when nothing is prepared.
        /// </summary>
        internal TElPublicKeyComputationToken FToken;
        /// <summary>
        /// Set to the opposite of the MultiUse argument passed to the Prepare method that created
        /// FToken.
        /// </summary>
        internal bool FReleaseToken;

        /// <summary>
        /// Runs each present component through TrimParam; the private value is only processed when
        /// the key holds a secret part.
        /// </summary>
        internal void TrimParams()
        {
            __Global.TrimParam(Prime);
            __Global.TrimParam(Generator);
            __Global.TrimParam(PublicValue);
            if (FSecretKey)
                __Global.TrimParam(PrivateValue);
        }
    
        protected internal override bool GetIsPublic()
        {
            bool Result;

            Result = FPublicKey;

            return Result;
        }

        protected internal override bool GetIsSecret()
        {
            bool Result;

            Result = FSecretKey;

            return Result;
        }

        /// <summary>
        /// Every instance reports itself exportable, non-persistent and valid regardless of its
        /// contents.
        /// </summary>
        protected internal override bool GetIsExportable()
        {
            bool Result;

            Result = true;

            return Result;
        }

        protected internal override bool GetIsPersistent()
        {
            bool Result;

            Result = false;

            return Result;
        }

        protected internal override bool GetIsValid()
        {
            bool Result;

            Result = true;

            return Result;
        }

        /// <summary>
        /// Fixed algorithm identifier; Equals and Matches use it to reject keys of another
        /// algorithm before comparing bytes.
        /// </summary>
        protected internal override int GetAlgorithm()
        {
            int Result;

            Result = 29699;

            return Result;
        }

        /// <summary>
        /// Keys of this class never belong to a container.
        /// </summary>
        protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
        {
            TElCustomCryptoKeyContainer Result;

            Result = null;

            return Result;
        }
        
        /// <summary>
        /// Reset runs here so a new key starts with all four arrays empty and both flags false.
        /// </summary>
        public TElBuiltInElgamalCryptoKey(TElCustomCryptoProvider CryptoProvider)
            : base(CryptoProvider)
        {
            Reset();
        }

        public override void Destroy()
        {
            ReleaseArray(ref Generator);
            ReleaseArray(ref PublicValue);
            ReleaseArray(ref PrivateValue);

            base.Destroy();
        }

        /// <summary>
        /// Fills all four components from a new key pair of the requested size. Generation runs
        /// through either the external path or SBElgamal's built-in routine, and the TLInt
        /// temporaries are always destroyed.
        /// </summary>
        public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            bool UseExternal;
            TLInt PInt = default(TLInt);
            TLInt GInt = default(TLInt);
            TLInt YInt = default(TLInt);
            TLInt XInt = default(TLInt);
            // The size limit applies only when a provider is attached and its limit is positive; a
            // limit of 0 disables the check.
            if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) && (Bits > FCryptoProvider.Options.MaxPublicKeySize))
                throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");
            // The external path is taken when platform generation is enabled and either it is
            // supported or fallback is disabled. For example, with platform generation on, support
            // absent and rollback on, the result is false and the built-in generator runs. With
            // rollback off, the external routine is attempted anyway.
            if (this.FCryptoProvider is TElBuiltInCryptoProvider)
                UseExternal = ((this.FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (ExternalGenerationSupported() || !((this.FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
            else
                UseExternal = false;

            LCreate(out PInt);
            LCreate(out GInt);
            LCreate(out YInt);
            LCreate(out XInt);
            try
            {
                bool TempResult; 
                if (UseExternal)
                    TempResult = ExternalGenerate(Bits, PInt, GInt, XInt, YInt, null, null);
                else
                    TempResult = SBElgamal.__Global.Generate(Bits, PInt, GInt, XInt, YInt, null, null);

                // Both generators report failure through their boolean result, which is turned
                // into an exception here; the temporaries are still freed by the finally block.
                if (!TempResult)
                    throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");

                // Buffers are sized at four bytes per unit of TLInt length, so a length of 32
                // yields 128 bytes, before LIntToPointer copies the values in.
                SetLength(ref Prime, PInt.Length * 4);
                SetLength(ref Generator, GInt.Length * 4);
                SetLength(ref PrivateValue, XInt.Length * 4);
                SetLength(ref PublicValue, YInt.Length * 4);

                LIntToPointer(PInt, ref Prime);
                LIntToPointer(GInt, ref Generator);
                LIntToPointer(YInt, ref PublicValue);
                LIntToPointer(XInt, ref PrivateValue);
                // Both flags are set directly, because generation always yields the public and the
                // private value together.
                FSecretKey = true;
                FPublicKey = true;

                TrimParams();
            }
            finally
            {
                LDestroy(ref PInt);
                LDestroy(ref GInt);
                LDestroy(ref YInt);
                LDestroy(ref XInt);
            }
        }

        /// <summary>
        /// Empties every component and clears both flags; ClearPublic and the constructor rely on
        /// this.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SetLength(ref Prime, 0);
            SetLength(ref Generator, 0);
            SetLength(ref PublicValue, 0);
            SetLength(ref PrivateValue, 0);
            FPublicKey = false;
            FSecretKey = false;
        }

        /// <summary>
        /// Decodes prime, generator and public value from Buffer[StartIndex..StartIndex+Size); the
        /// stored private value is left as it was.
        /// </summary>
        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
        {
            int L = 0;
            int KL = 0;
            int YL = 0;
            byte[] P = null;
            byte[] G = null;
            byte[] Y = null;
            L = 0;
            // This first decode call only reports the three component lengths into L, KL and YL;
            // its boolean result is ignored.
            DecodePublicKey(CloneArray(Buffer, StartIndex, Size), ref P, ref L, ref G, ref KL, ref Y, ref YL);
            // The output arrays are sized from those lengths so that the second call can write
            // into them.
            SetLength(ref P, L);
            SetLength(ref G, KL);
            SetLength(ref Y, YL);

            // Only the second decode decides success; any failure here raises the
            // invalid-key-material error before any field has changed.
            if (!DecodePublicKey(CloneArray(Buffer, StartIndex, Size), ref P, ref L, ref G, ref KL, ref Y, ref YL))
                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");

            // The decoded arrays are copied at their reported lengths, so the key owns its own
            // copies.
            Prime = CloneArray(P, 0, L);
            Generator = CloneArray(G, 0, KL);
            PublicValue = CloneArray(Y, 0, YL);
            // Flags are recomputed from content. FSecretKey can stay true here if a private value
            // was already present alongside the new prime and generator.
            UpdateKeyFlags();
        }

        /// <summary>
        /// Mirrors ImportPublic for prime, generator and private value; PublicValue keeps whatever
        /// it held, so FPublicKey afterwards depends on that earlier value.
        /// </summary>
        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
        {
            int L = 0;
            int KL = 0;
            int XL = 0;
            byte[] P = null, G = null, X = null;
            L = 0;
            DecodePrivateKey(CloneArray(Buffer, StartIndex, Size), ref P, ref L, ref G, ref KL, ref X, ref XL);
            SetLength(ref P, L);
            SetLength(ref G, KL);
            SetLength(ref X, XL);

            if (!DecodePrivateKey(CloneArray(Buffer, StartIndex, Size), ref P, ref L, ref G, ref KL, ref X, ref XL))
                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
              
            Prime = CloneArray(P, 0, L);
            Generator = CloneArray(G, 0, KL);
            PrivateValue = CloneArray(X, 0, XL);
            UpdateKeyFlags();
        }

        /// <summary>
        /// Size works in two modes. When it is 0, only the encoded length is reported back through
        /// it. When it is non-zero, it must be at least the encoded length, and the encoding is
        /// copied to Buffer at StartIndex with Size set to the bytes written.
        /// </summary>
        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
        {
            byte[] Buf;
            int OutSize = 0;
            Buf = EmptyArray();
            
            // The first encode into an empty buffer yields the required size in OutSize; the array
            // is then grown and encoded again to obtain the bytes.
            EncodePublicKey(Prime, Generator, PublicValue, ref Buf, ref OutSize);
            SetLength(ref Buf, OutSize);

            EncodePublicKey(Prime, Generator, PublicValue, ref Buf, ref OutSize);
            SetLength(ref Buf, OutSize);

            if (Size == 0)
                Size = (Buf != null) ? Buf.Length : 0;
            else
            {
                // For example, with Size 100 and a 120-byte encoding this throws; with Size 200,
                // Size becomes 120 after the copy.
                if (Size < ((Buf != null) ? Buf.Length : 0))
                    throw new EElCryptoKeyError(88080, "Buffer too small");

                Size = (Buf != null) ? Buf.Length : 0;
                SBMove(Buf, 0, Buffer, StartIndex, Size);
            }
            // The temporary encoding is released whether the call only measured or also copied.
            ReleaseArray(ref Buf);
        }

        /// <summary>
        /// Same two-mode contract as ExportPublic, but the encoding carries the private value
        /// instead of the public one.
        /// </summary>
        public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
        {
            byte[] Buf;
            int OutSize = 0;
            Buf = EmptyArray();
            
            EncodePrivateKey(Prime, Generator, PrivateValue, ref Buf, ref OutSize);
            SetLength(ref Buf, OutSize);

            EncodePrivateKey(Prime, Generator, PrivateValue, ref Buf, ref OutSize);
            SetLength(ref Buf, OutSize);

            if (Size == 0)
                Size = (Buf != null) ? Buf.Length : 0;
            else
            {
                if (Size < ((Buf != null) ? Buf.Length : 0))
                    throw new EElCryptoKeyError(88080, "Buffer too small");

                Size = (Buf != null) ? Buf.Length : 0;
                SBMove(Buf, 0, Buffer, StartIndex, Size);
            }
            ReleaseArray(ref Buf);
        }

        /// <summary>
        /// Produces an independent key on the same provider: every array is copied and both flags
        /// carried over. No async token is shared with the copy.
        /// </summary>
        public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
        {
            TElCustomCryptoKey Result;
            TElBuiltInElgamalCryptoKey Dest = default(TElBuiltInElgamalCryptoKey);

            Dest = new TElBuiltInElgamalCryptoKey(FCryptoProvider);
            Dest.Prime = CloneArray(Prime);
            Dest.Generator = CloneArray(Generator);
            Dest.PublicValue = CloneArray(PublicValue);
            Dest.PrivateValue = CloneArray(PrivateValue);
            Dest.FSecretKey = FSecretKey;
            Dest.FPublicKey = FPublicKey;
            Result = Dest;

            return Result;
        }

        /// <summary>
        /// Builds on Clone and then drops the private part from the copy only, so this key keeps
        /// its secret.
        /// </summary>
        public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
        {
            TElBuiltInElgamalCryptoKey Dest;
            TElCustomCryptoKey Result = Clone(Params);
            Dest = Result as TElBuiltInElgamalCryptoKey;

            Dest.PrivateValue = EmptyArray();
            Dest.FSecretKey = false;

            return Result;
        }

        /// <summary>
        /// Clearing the public part empties the whole key, private value included, because the
        /// private part is meaningless without prime and generator.
        /// </summary>
        public override void ClearPublic()
        {
            Reset();
        }

        /// <summary>
        /// Only the private value and the secret flag are cleared; prime, generator and public
        /// value stay usable.
        /// </summary>
        public override void ClearSecret()
        {
            PrivateValue = EmptyArray();
            FSecretKey = false;
        }

        /// <summary>
        /// Each known property identifier returns a copy of the matching array, so callers cannot
        /// alter the key through the result; other identifiers go to the base class with Default.
        /// </summary>
        public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
        {
            byte[] Result;
            if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_P))
                Result = CloneArray(Prime);
            else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_G))
                Result = CloneArray(Generator);
            else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_X))
                Result = CloneArray(PrivateValue);
            else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_Y))
                Result = CloneArray(PublicValue);
            else
                Result = base.GetKeyProp(PropID, Default);

            return Result;
        }

        /// <summary>
        /// Stores a copy of Value and recomputes both flags after each assignment. For example,
        /// setting only the public value on a key that has prime and generator makes it a public
        /// key.
        /// </summary>
        public override void SetKeyProp(byte[] PropID, byte[] Value)
        {
            if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_P))
            {
                Prime = CloneArray(Value);
                UpdateKeyFlags();
            }
            else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_G))
            {
                Generator = CloneArray(Value);
                UpdateKeyFlags();
            }
            else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_X))
            {
                PrivateValue = CloneArray(Value);
                UpdateKeyFlags();
            }
            else if (CompareContent(PropID, SB_KEYPROP_ELGAMAL_Y))
            {
                PublicValue = CloneArray(Value);
                UpdateKeyFlags();
            }
            else
                base.SetKeyProp(PropID, Value);

        }

        /// <summary>
        /// Converts prime, generator and public value to TLInt and hands them to the global async
        /// calculator. The temporaries are destroyed afterwards, whether or not that call succeeds.
        /// </summary>
        public override void PrepareForEncryption(bool MultiUse = false)
        {
            TLInt P = default(TLInt);
            TLInt G = default(TLInt);
            TLInt Y = default(TLInt);
            // A second preparation while a token exists is refused; CancelPreparation must free
            // the existing token first.
            if (FToken != null)
                throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
            else if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) && (this.Bits > FCryptoProvider.Options.MaxPublicKeySize))
                throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");

            LCreate(out P);
            LCreate(out G);
            LCreate(out Y);
            try
            {
               // A missing component converts with length 0 rather than failing here.
               PointerToLInt(ref P, Prime, 0, (Prime != null) ? (Prime.Length) : (0));
               PointerToLInt(ref G, Generator, 0, (Generator != null) ? (Generator.Length) : (0));
               PointerToLInt(ref Y, PublicValue, 0, (PublicValue != null) ? (PublicValue.Length) : (0));
               FToken = GetGlobalAsyncCalculator().BeginElgamalEncryption(P, G, Y);
               FReleaseToken = !MultiUse;
            }
            finally
            {
                LDestroy(ref P);
                LDestroy(ref G);
                LDestroy(ref Y);
            }
        }

        /// <summary>
        /// Signing preparation passes only prime and generator; neither the public nor the private
        /// value is involved at this step.
        /// </summary>
        public override void PrepareForSigning(bool MultiUse = false)
        {
            TLInt P = default(TLInt);
            TLInt G = default(TLInt);
            if (FToken != null)
                throw new EElBuiltInCryptoProviderError(88096, "Key is already prepared");
            else if ((FCryptoProvider != null) && (FCryptoProvider.Options.MaxPublicKeySize > 0) && (this.Bits > FCryptoProvider.Options.MaxPublicKeySize))
                throw new EElBuiltInCryptoProviderError(88071, "Public key is too long");

            LCreate(out P);
            LCreate(out G);
            try
            {
                PointerToLInt(ref P, Prime, 0, (Prime != null) ? (Prime.Length) : (0));
                PointerToLInt(ref G, Generator, 0, (Generator != null) ? (Generator.Length) : (0));
                FToken = GetGlobalAsyncCalculator().BeginElgamalSigning(P, G);
                FReleaseToken = !MultiUse;
            }
            finally
            {
                LDestroy(ref P);
                LDestroy(ref G);
            }
        }

        /// <summary>
        /// Cancels and frees any pending token, then stores null back into FToken so a new
        /// preparation can start. The finally block clears the token even if Cancel throws.
        /// </summary>
        public override void CancelPreparation()
        {
            if (FToken != null)
            {
                try
                {
                    FToken.Cancel();
                }
                finally
                {
                    // FreeAndNil takes an object by reference, so the token goes through a local
                    // variable and the nulled result is cast back into the field.
                    object Var = FToken;
                    FreeAndNil(ref Var);
                    FToken = Var as TElPublicKeyComputationToken;
                }
            }
        }

        /// <summary>
        /// Reports false both when nothing was prepared and when the prepared computation is still
        /// running.
        /// </summary>
        public override bool AsyncOperationFinished()
        {
            bool Result;
            if (FToken != null)
                Result = FToken.Finished;
            else
                Result = false;

            return Result;
        }

        /// <summary>
        /// Compares this key with Source component by component through Source's GetKeyProp, after
        /// first requiring the same algorithm. With PublicOnly set, the private value is skipped
        /// and only prime, generator and public value must match.
        /// </summary>
        public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
        {
            bool Result;
            byte[] PropValue = default(byte[]);
            Result = false;
            if (this.Algorithm != Source.Algorithm)
                return Result;
            // Result starts true and each step is combined with it, so after the first mismatch
            // the later comparisons are short-circuited.
            Result = true;
            try
            {

                PropValue = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_P);
                // For P the length of Source's value is checked before the bytes, as for G, X and Y.
                Result = Result && (((Prime != null) ? (Prime.Length) : (0)) == ((PropValue != null) ? (PropValue.Length) : (0)));
                Result = Result && CompareMem(Prime, 0, PropValue, 0, (Prime != null) ? (Prime.Length) : (0));

                PropValue = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_G);
                Result = Result && (((Generator != null) ? (Generator.Length) : (0)) == ((PropValue != null) ? (PropValue.Length) : (0)));
                Result = Result && CompareMem(Generator, 0, PropValue, 0, (Generator != null) ? (Generator.Length) : (0));

                PropValue = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_X);
                // A true PublicOnly makes both private-value checks pass without looking at the
                // bytes.
                Result = Result && (PublicOnly || (((PrivateValue != null) ? (PrivateValue.Length) : (0)) == ((PropValue != null) ? (PropValue.Length) : (0))));
                Result = Result && (PublicOnly || CompareMem(PrivateValue, 0, PropValue, 0, (PrivateValue != null) ? (PrivateValue.Length) : (0)));

                PropValue = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_Y);
                Result = Result && (((PublicValue != null) ? (PublicValue.Length) : (0)) == ((PropValue != null) ? (PropValue.Length) : (0)));
                Result = Result && CompareMem(PublicValue, 0, PropValue, 0, (PublicValue != null) ? (PublicValue.Length) : (0));
            }
            finally
            {
                ReleaseArray(ref PropValue);
            }
            return Result;
        }

        /// <summary>
        /// Only prime and generator are compared, so two keys with the same domain parameters match
        /// even when their public and private values differ.
        /// </summary>
        public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
        {
            bool Result;
            byte[] PropValue = default(byte[]);
            Result = false;
            if (this.Algorithm != Source.Algorithm)
                return Result;
            Result = true;
            try
            {

                PropValue = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_P);
                Result = Result && (((Prime != null) ? (Prime.Length) : (0)) == ((PropValue != null) ? (PropValue.Length) : (0)));
                Result = Result && CompareMem(Prime, 0, PropValue, 0, (Prime != null) ? (Prime.Length) : (0));

                PropValue = Source.GetKeyProp(SB_KEYPROP_ELGAMAL_G);
                Result = Result && (((Generator != null) ? (Generator.Length) : (0)) == ((PropValue != null) ? (PropValue.Length) : (0)));
                Result = Result && CompareMem(Generator, 0, PropValue, 0, (Generator != null) ? (Generator.Length) : (0));
            }
            finally
            {
                ReleaseArray(ref PropValue);
            }
            return Result;
        }

        /// <summary>
        /// Factory for this key class: its single Instance reports the concrete type and builds new
        /// keys bound to a given provider.
        /// </summary>
        public class MetaClass: TElBuiltInCryptoKey.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();

            protected internal MetaClass()
            {
                
            }

            public override Type ActualType()
            {
                return typeof(TElBuiltInElgamalCryptoKey);
            }

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInElgamalCryptoKey(CryptoProvider);
            }
        }

        public override TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// A key counts as public when prime, generator and public value are all non-empty, and as
        /// secret when prime, generator and private value are all non-empty. For example, prime and
        /// generator alone set neither flag.
        /// </summary>
        internal void UpdateKeyFlags()
        {
            FPublicKey = ((Prime != null) ? Prime.Length : 0) > 0 && ((Generator != null) ? Generator.Length : 0) > 0 && ((PublicValue != null) ? PublicValue.Length : 0) > 0;
            FSecretKey = ((Prime != null) ? Prime.Length : 0) > 0 && ((Generator != null) ? Generator.Length : 0) > 0 && ((PrivateValue != null) ? PrivateValue.Length : 0) > 0;
        }
    }
}
