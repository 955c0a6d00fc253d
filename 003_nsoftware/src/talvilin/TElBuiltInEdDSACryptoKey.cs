/*
 * Holds one EdDSA key for the built-in crypto provider: an Ed25519 key with 32-byte halves or an
 * Ed448 key with 57-byte halves, stored as separate public and secret byte arrays. Key material
 * enters through Generate, ImportPublic, ImportSecret or SetKeyProp, and leaves through
 * ExportPublic, ExportSecret, GetKeyProp and the Clone methods. GetIsValid caches its verdict in
 * FValidityChecked and FValidityResult, so the methods that change key material or properties
 * clear that cache first. FRawSecret records whether the secret arrived bare or with a two-byte
 * tag/length prefix, and that choice decides ExportSecret's output format. A nested metaclass lets
 * the provider report and create this key type.
 */
namespace talvilin {
    internal sealed class TElBuiltInEdDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey {
        /// <summary>
        /// Public half: 32 bytes for Ed25519, 57 for Ed448, empty when absent.
        /// </summary>
        internal byte[] FPublicKey;
        /// <summary>
        /// Secret half, with the same length rules; it is always held without the two-byte prefix,
        /// which is stripped on import.
        /// </summary>
        internal byte[] FSecretKey;
        /// <summary>
        /// True only after ImportSecret took bare bytes; generated or prefixed secrets leave it
        /// false, so ExportSecret adds the two-byte prefix.
        /// </summary>
        internal bool FRawSecret;
        /// <summary>
        /// When set, GetIsValid also derives the public key from the secret and requires a
        /// byte-for-byte match.
        /// </summary>
        internal bool FStrictValidation;
        /// <summary>
        /// Set once GetIsValid has computed FValidityResult; cleared whenever key material or
        /// properties change.
        /// </summary>
        internal bool FValidityChecked;
        internal bool FValidityResult;
        // protected override
        protected internal override bool GetIsPublic() {
            // Only the exact Ed25519 or Ed448 lengths count, so an empty or 33-byte array reports
            // false.
            return ((FPublicKey != null ? FPublicKey.Length : 0) == 32) || ((FPublicKey != null ? FPublicKey.Length : 0) == 57);
        }

        // protected override
        protected internal override bool GetIsSecret() {
            return ((FSecretKey != null ? FSecretKey.Length : 0) == 32) || ((FSecretKey != null ? FSecretKey.Length : 0) == 57);
        }

        // protected override
        protected internal override bool GetIsExportable() {
            return true;
        }

        // protected override
        protected internal override bool GetIsPersistent() {
            return false;
        }

        // protected override
        protected internal override bool GetIsValid() {
            byte[] ou = null;
            bool result = default;
            // The cached verdict is reused until Reset, Generate, an import, ClearPublic,
            // ClearSecret or SetKeyProp clears it.
            if (FValidityChecked) {
                result = FValidityResult;
            } else {
                // Starts valid, so a key with both halves empty passes all the length checks.
                result = true;
                // A present public half must be 32 or 57 bytes; a 33-byte half fails here.
                if ((FPublicKey != null ? FPublicKey.Length : 0) > 0) {
                    if (result) {
                        if ((FPublicKey != null ? FPublicKey.Length : 0) == 32) {
                            result = true;
                        } else {
                            result = (FPublicKey != null ? FPublicKey.Length : 0) == 57;
                        }
                    }
                }
                if ((FSecretKey != null ? FSecretKey.Length : 0) > 0) {
                    if (result) {
                        if ((FSecretKey != null ? FSecretKey.Length : 0) == 32) {
                            result = true;
                        } else {
                            result = (FSecretKey != null ? FSecretKey.Length : 0) == 57;
                        }
                    }
                    // When both halves are present they must belong to the same curve: a 32-byte
                    // secret beside a 57-byte public fails.
                    if ((FPublicKey != null ? FPublicKey.Length : 0) > 0) {
                        result = result && ((FSecretKey != null ? FSecretKey.Length : 0) == (FPublicKey != null ? FPublicKey.Length : 0));
                    }
                }
                // The strict check runs only when both halves exist; for 32-byte halves Ed25519
                // derives 32 bytes from the secret into ou, and CompareMem must find them
                // identical to FPublicKey.
                if ((result && FStrictValidation) && ((FPublicKey != null ? FPublicKey.Length : 0) > 0) && ((FSecretKey != null ? FSecretKey.Length : 0) > 0)) {
                    if ((FPublicKey != null ? FPublicKey.Length : 0) == 32) {
                        SBUtils.__Global.SetLength(ref ou, 32);
                        global::SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(FSecretKey, ou);
                        result = SBBufferUtils.__Global.CompareMem(FPublicKey, ou);
                    } else if ((FPublicKey != null ? FPublicKey.Length : 0) == 57) {
                        SBUtils.__Global.SetLength(ref ou, 57);
                        global::SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(FSecretKey, ou);
                        result = SBBufferUtils.__Global.CompareMem(FPublicKey, ou);
                    } else {
                        result = false;
                    }
                }
                // The verdict is cached even without strict mode; switching strict mode on through
                // SetKeyProp clears the cache, so the stricter check runs next time.
                FValidityResult = result;
                FValidityChecked = true;
            }
            return result;
        }

        // protected override
        protected internal override int GetAlgorithm() {
            // Fixed identifier that Equals and Matches compare first, so keys reporting any other
            // value never match this one.
            return 29707;
        }

        // protected override
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() {
            // There is no container: the key exists only in the two in-memory arrays.
            return null;
        }


        #region TElBuiltInEdDSACryptoKey.Create
        public TElBuiltInEdDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider AOwner) : base(AOwner) {
            // Reset leaves FStrictValidation untouched, so the default has to be set here; Reset
            // then empties both halves and clears the cache.
            FStrictValidation = false;
            Reset();
        }

        #endregion

        // public override
        public override void Destroy() {
            // Releases both halves before the base class tears down its own state.
            SBUtils.__Global.ReleaseArray(ref FPublicKey);
            SBUtils.__Global.ReleaseArray(ref FSecretKey);
            base.Destroy();
        }

        // public override
        public override void Reset() {
            // The base state is reset first; the strict flag survives a Reset.
            base.Reset();
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
            SBUtils.__Global.SetLength(ref FSecretKey, 0);
            FRawSecret = false;
            FValidityChecked = false;
            FValidityResult = false;
        }

        // public override
        public override void Generate(int Length, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc Progress = null, object UserData = null) {
            int i, count;
            // Parameters go through SetKeyProp before generation, so a strict-validation flag is
            // in place; public or secret values passed this way are wiped by the clearing below.
            if (Params != null) {
                count = Params.Count - 1;
                i = 0;
                // Runs i from 0 to Count-1; an empty parameter list skips the loop.
                if ((i <= count)) {
                    count = count + 1;
                    do {
                        SetKeyProp(Params.get_OIDs(i), Params[i]);
                        i = i + 1;
                    } while (!((i == count)));
                }
            }
            // Old halves and the cached verdict are discarded before the new pair is made.
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
            SBUtils.__Global.SetLength(ref FSecretKey, 0);
            FValidityChecked = false;
            FValidityResult = false;
            var builtInProvider = FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider;
            bool usePlatform;
            if (builtInProvider != null) {
                var options = builtInProvider.Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
                // The options object is cast without a null check. Because
                // PlatformKeyGenerationAvailable returns false, this is true only when
                // UsePlatformKeyGeneration is on and RollbackToBuiltInKeyGeneration is off, and
                // then ExternalGenerate raises an error.
                usePlatform = options.UsePlatformKeyGeneration && (PlatformKeyGenerationAvailable() || !options.RollbackToBuiltInKeyGeneration);
            } else {
                usePlatform = false;
            }
            // Length is in bits: 256 selects Ed25519 and 456 selects Ed448. The buffers are sized
            // first because the generators fill them in place.
            if (Length == 256) {
                SBUtils.__Global.SetLength(ref FPublicKey, 32);
                SBUtils.__Global.SetLength(ref FSecretKey, 32);
                if (usePlatform) {
                    ExternalGenerate(Length, ref FPublicKey, ref FSecretKey);
                } else {
                    global::SBEdDSA.__Global.Ed25519_GenerateKeys(FPublicKey, FSecretKey);
                }
            } else if (Length == 456) {
                SBUtils.__Global.SetLength(ref FPublicKey, 57);
                SBUtils.__Global.SetLength(ref FSecretKey, 57);
                if (usePlatform) {
                    ExternalGenerate(Length, ref FPublicKey, ref FSecretKey);
                } else {
                    global::SBEdDSA.__Global.Ed448_GenerateKeys(FPublicKey, FSecretKey);
                }
            } else {
                // Any other length leaves both halves empty and throws.
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
            }
        }

        // public override
        public override void ImportPublic(byte[] Buffer, int Offset, int Length, SBCryptoProv.TElCPParameters Params = null) {
            FValidityChecked = false;
            FValidityResult = false;
            // Only bare 32- or 57-byte keys are accepted, and no prefixed form. The cache is
            // cleared before the check, so even a rejected import forces revalidation.
            if ((((Length != 57) && (Length != 32)))) {
                throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
            }
            // Copies the bytes, so later changes to the caller's buffer do not reach the key.
            FPublicKey = SBBufferUtils.__Global.CloneArrayPtr(Buffer, Offset, Length);
        }

        // public override
        public override void ImportSecret(byte[] Buffer, int Offset, int Length, SBCryptoProv.TElCPParameters Params = null) {
            bool hasTag, hasLength;
            FValidityChecked = false;
            FValidityResult = false;
            // A prefixed secret is two bytes longer than a bare one, 34 = 2 + 32 or 59 = 2 + 57,
            // and starts with byte 4.
            if (((Length == 59) || (Length == 34))) {
                hasTag = Buffer[Offset] == 4;
            } else {
                hasTag = false;
            }
            if (hasTag) {
                // The second byte must equal the payload length; for a 34-byte input it must be
                // 32.
                hasLength = (Length - 2 >= 0) && (Buffer[Offset + 1] == Length - 2);
            } else {
                hasLength = false;
            }
            if (hasLength) {
                // The prefix is stripped and FRawSecret is cleared, so ExportSecret writes the
                // prefix back.
                FSecretKey = SBBufferUtils.__Global.CloneArray(Buffer, Offset + 2, Length - 2);
                FRawSecret = false;
            } else {
                // Input without a valid prefix must be a bare key; 34 bytes starting with
                // something other than 4 are rejected here.
                if ((((Length != 57) && (Length != 32)))) {
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
                }
                FSecretKey = SBBufferUtils.__Global.CloneArrayPtr(Buffer, Offset, Length);
                FRawSecret = true;
            }
        }

        // public override
        public override void ExportPublic(ref byte[] Buffer, int Offset, ref int Size, SBCryptoProv.TElCPParameters Params = null) {
            // A Size of 0 is a length query: it reports the needed byte count and writes nothing.
            if (Size == 0) {
                Size = (FPublicKey != null ? FPublicKey.Length : 0);
            } else {
                // Otherwise the caller's Size must cover the key, and on return Size holds the
                // bytes written; an empty public half writes nothing and reports 0.
                if (Size < (FPublicKey != null ? FPublicKey.Length : 0)) {
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                }
                Size = (FPublicKey != null ? FPublicKey.Length : 0);
                SBBufferUtils.__Global.SBMove(FPublicKey, 0, Buffer, Offset, Size);
            }
        }

        // public override
        public override void ExportSecret(ref byte[] Buffer, int Offset, ref int Size, SBCryptoProv.TElCPParameters Params = null) {
            // Export length is the secret length, plus 2 for the prefix unless the secret is raw:
            // a generated Ed448 secret exports 59 bytes, a raw imported 32-byte secret exports 32.
            var secretLength = FSecretKey != null ? FSecretKey.Length : 0;
            var AllocSize = secretLength;
            if (!FRawSecret && (AllocSize > 0)) {
                AllocSize = AllocSize + 2;
            }
            if (AllocSize > 127) {
                AllocSize = 0;
            }
            // Size 0 queries the length, as in ExportPublic.
            if (Size == 0) {
                Size = AllocSize;
            } else {
                if (Size < AllocSize) {
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                }
                Size = AllocSize;
                if (FRawSecret) {
                    SBBufferUtils.__Global.SBMove(FSecretKey, 0, Buffer, Offset, Size);
                } else {
                    if ((FSecretKey != null ? FSecretKey.Length : 0) > 0) {
                        // The tag byte 4 followed by the length byte is the same layout that
                        // ImportSecret recognises, so this output imports back as a prefixed
                        // secret.
                        Buffer[Offset + 0] = (byte)(4);
                        Buffer[Offset + 1] = (byte)(FSecretKey != null ? FSecretKey.Length : 0);
                        SBBufferUtils.__Global.SBMove(FSecretKey, 0, Buffer, Offset + 2, (FSecretKey != null ? FSecretKey.Length : 0));
                    }
                }
            }
        }

        // public override
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null) {
            // Both halves are deep-copied and the strict flag and cached verdict carry over.
            // FRawSecret is not copied, so the copy starts with it false and exports its secret
            // with the prefix.
            var copy = new TElBuiltInEdDSACryptoKey(FCryptoProvider);
            copy.FStrictValidation = FStrictValidation;
            copy.FPublicKey = SBBufferUtils.__Global.CloneArray(FPublicKey);
            copy.FSecretKey = SBBufferUtils.__Global.CloneArray(FSecretKey);
            copy.FValidityChecked = FValidityChecked;
            copy.FValidityResult = FValidityResult;
            return copy;
        }

        // public override
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null) {
            SBCryptoProv.TElCustomCryptoKey Result;
            // Makes a full copy and then empties its secret, which also clears the copy's cached
            // verdict.
            Result = Clone(Params);
            (Result as TElBuiltInEdDSACryptoKey).ClearSecret();
            return Result;
        }

        // public override
        public override void ClearPublic() {
            // Validity depends on both halves, so emptying either one drops the cached verdict.
            SBUtils.__Global.SetLength(ref FPublicKey, 0);
            FValidityChecked = false;
            FValidityResult = false;
        }

        // public override
        public override void ClearSecret() {
            SBUtils.__Global.SetLength(ref FSecretKey, 0);
            FValidityChecked = false;
            FValidityResult = false;
        }

        // public override
        public override byte[] GetKeyProp(byte[] aType, byte[] Default = null) {
            byte[] result;
            // Start from a copy of Default, or an empty array if there is none; known properties
            // with empty halves return this value.
            if ((Default != null ? Default.Length : 0) > 0) {
                result = SBBufferUtils.__Global.CloneArray(Default);
            } else {
                result = SBUtils.__Global.EmptyArray();
            }
            // Property names are compared by content, so any byte array equal to a known constant
            // matches.
            if (SBBufferUtils.__Global.CompareContent(aType, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION)) {
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictValidation);
            } else if (SBBufferUtils.__Global.CompareContent(aType, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY)) {
                if ((FPublicKey != null ? FPublicKey.Length : 0) > 0) {
                    // A copy is returned, so callers cannot alter the stored key through it.
                    result = SBBufferUtils.__Global.CloneArray(FPublicKey);
                }
            } else if (SBBufferUtils.__Global.CompareContent(aType, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY)) {
                if ((FSecretKey != null ? FSecretKey.Length : 0) > 0) {
                    result = SBBufferUtils.__Global.CloneArray(FSecretKey);
                }
            } else {
                // Unknown names go to the base class with the same Default.
                result = base.GetKeyProp(aType, Default);
            }
            return result;
        }

        // public override
        public override void SetKeyProp(byte[] aType, byte[] Value) {
            // The cache is cleared for every property, including unknown ones passed to the base
            // class.
            FValidityChecked = false;
            FValidityResult = false;
            if (SBBufferUtils.__Global.CompareContent(aType, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION)) {
                // Decodes the value to a bool, passing false as the fallback argument.
                var strict = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
                if ((strict && !(FStrictValidation))) {
                    FValidityChecked = false;
                    FValidityResult = false;
                }
                FStrictValidation = strict;
            } else if (SBBufferUtils.__Global.CompareContent(aType, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY)) {
                // Lengths are not checked here as they are in ImportPublic; a wrong length shows
                // up later as a false GetIsValid.
                FPublicKey = SBBufferUtils.__Global.CloneArray(Value);
            } else if (SBBufferUtils.__Global.CompareContent(aType, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY)) {
                FSecretKey = SBBufferUtils.__Global.CloneArray(Value);
            } else {
                base.SetKeyProp(aType, Value);
            }
        }

        // public override
        public override bool AsyncOperationFinished() {
            // Work is done synchronously, so no asynchronous operation is ever pending.
            return false;
        }

        // public override
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey K, bool IgnoreProps, SBCryptoProv.TElCPParameters Params = null) {
            bool result = false;
            byte[] b = null;
            // Keys of different algorithms never compare equal. Otherwise the public and secret
            // halves must both match exactly in length and content, and two empty halves count as
            // equal. When IgnoreProps (public only) is set, the secret halves are not compared.
            if (Algorithm != K.Algorithm) {
                return result;
            }
            try {
                // The other key's public half is read through GetKeyProp, so any key class that
                // exposes this property can be compared; b holds the fetched buffer.
                b = K.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);
                // Lengths are checked before CompareMem, so the content comparison runs only over
                // equal lengths; two empty halves compare equal.
                result = (((FPublicKey != null ? FPublicKey.Length : 0) == (b != null ? b.Length : 0))) && (SBBufferUtils.__Global.CompareMem(FPublicKey, 0, b, 0, (FPublicKey != null ? FPublicKey.Length : 0)));
                if (!IgnoreProps) {
                    b = K.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY);
                    result = result && (((FSecretKey != null ? FSecretKey.Length : 0) == (b != null ? b.Length : 0))) && (SBBufferUtils.__Global.CompareMem(FSecretKey, 0, b, 0, (FSecretKey != null ? FSecretKey.Length : 0)));
                }
            } finally {
                // Releases the last buffer fetched from the other key, whether or not a comparison
                // threw.
                SBUtils.__Global.ReleaseArray(ref b);
            }
            return result;
        }

        // public override
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey K, SBCryptoProv.TElCPParameters Params = null) {
            bool result = false;
            byte[] b = null;
            // Matches compares only public halves, with the same length-then-content rule as
            // Equals.
            if (Algorithm != K.Algorithm) {
                return result;
            }
            try {
                b = K.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);
                result = (((FPublicKey != null ? FPublicKey.Length : 0) == (b != null ? b.Length : 0))) && (SBBufferUtils.__Global.CompareMem(FPublicKey, 0, b, 0, (FPublicKey != null ? FPublicKey.Length : 0)));
            } finally {
                SBUtils.__Global.ReleaseArray(ref b);
            }
            return result;
        }

        // public override
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() {
            // Returns the shared metaclass singleton created in its static constructor.
            return TElBuiltInEdDSACryptoKeyMetaClass.Instance;
        }

        /// <summary>
        /// Returns false, so Generate's platform path depends only on the provider options.
        /// </summary>
        private bool PlatformKeyGenerationAvailable() {
            return false;
        }

        private void ExternalGenerate(int length, ref byte[] publicKey, ref byte[] secretKey) {
            // Raises an error on every call; Generate reaches it only when the options require
            // platform generation without rollback.
            throw new SBBaseClasses.ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInEdDSACryptoKey.ExternalGenerate()");
        }
        #region TElBuiltInEdDSACryptoKeyMetaClass
        public sealed class TElBuiltInEdDSACryptoKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass {
            internal static readonly TElBuiltInEdDSACryptoKeyMetaClass Instance;
            public TElBuiltInEdDSACryptoKeyMetaClass() {
            }
            public override System.Type get_ActualType() {
                return typeof(TElBuiltInEdDSACryptoKey);
            }

            static TElBuiltInEdDSACryptoKeyMetaClass() {
                // Built once in the static constructor, this is the instance GetMetaClass hands
                // out.
                Instance = new TElBuiltInEdDSACryptoKeyMetaClass();
            }
            public override object @new(global::SBCryptoProv.TElCustomCryptoProvider a) {
                return new TElBuiltInEdDSACryptoKey(a);
            }

        }

        #endregion

    }
}
#pragma warning restore 109
