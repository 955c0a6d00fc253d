/*
 * Holds ML-DSA key material for the built-in crypto provider as up to three byte arrays: a public
 * key, an expanded secret key and a 32-byte seed, plus an algorithm OID that fixes the parameter
 * set. GetParameterSetLevel maps the OID, or failing that the key lengths, to level 2, 3 or 5, and
 * every routine that builds or checks material starts from that level. Missing parts are filled in
 * lazily by CompleteKeyMaterial, which export, property reads, comparison, cloning and validation
 * call before they read a key. A consistency verdict is cached in FValidityChecked and FValid, and
 * each setter, import, clear and generate call drops that cache so the next GetIsValid recomputes
 * it.
 */
namespace velsaNo {
    /// <summary>
    /// Any of the three arrays may be empty, and the key is still usable as long as the others are
    /// enough to derive the rest through CompleteKeyMaterial. The nested MetaClass lets the
    /// provider create instances without naming this type.
    /// </summary>
    internal sealed class TElBuiltInMLDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey {
        /// <summary>
        /// Encoded public key; its length is 1312, 1952 or 2592 bytes for levels 2, 3 and 5. Empty
        /// means not yet known or not yet derived.
        /// </summary>
        internal byte[] FPublicKey;
        /// <summary>
        /// Expanded secret key of 2560, 4032 or 4896 bytes for levels 2, 3 and 5. Empty when the
        /// key holds only a seed or only a public key.
        /// </summary>
        internal byte[] FSecretKey;
        /// <summary>
        /// Key-generation seed; only a length of exactly 32 is treated as a usable seed. Any other
        /// non-empty length makes GetIsValid report the key invalid, unless CompleteKeyMaterial has
        /// already cached a verdict.
        /// </summary>
        internal byte[] FSeed;
        /// <summary>
        /// Takes precedence over key lengths when choosing the parameter set, so it must agree with
        /// the stored keys.
        /// </summary>
        internal byte[] FAlgorithmOID;
        /// <summary>
        /// Selects the layout ExportSecret writes; Reset sets it to Seed, and ExportSecret falls
        /// back to another layout when the chosen one has no material.
        /// </summary>
        internal Jcl FSecretKeyFormat;
        /// <summary>
        /// When set, GetIsValid goes beyond length checks and rebuilds or sign-tests the key
        /// material.
        /// </summary>
        internal bool FStrictValidation;
        /// <summary>
        /// Cache flag for GetIsValid; while false, FValid carries no meaning.
        /// </summary>
        internal bool FValidityChecked;
        internal bool FValid;

        /// <summary>
        /// Returns 2, 3 or 5, or -1 when nothing identifies the set. The OID is consulted first and
        /// key lengths only when it is empty. For example, a key with an unknown non-empty OID
        /// yields -1 even if FSecretKey is 2560 bytes long, while an empty OID with a 1952-byte
        /// public key yields 3. A seed alone cannot determine the level.
        /// </summary>
        internal int GetParameterSetLevel()
        {
            int level = -1;
            if (SBUtils.__Global.Length(FAlgorithmOID) > 0)
            {
                // The pure OID and its SHA-512 pre-hash variant share one parameter set, so either
                // form maps to the same level.
                if (SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_44) || SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512))
                    level = 2;
                else if (SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_65) || SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512))
                    level = 3;
                else if (SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_87) || SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512))
                    level = 5;
            }
            else if (SBUtils.__Global.Length(FSecretKey) > 0)
            {
                // The secret-key length is checked before the public-key length, so when both are
                // present but disagree, the secret key decides.
                if (SBUtils.__Global.Length(FSecretKey) == 2560)
                    level = 2;
                else if (SBUtils.__Global.Length(FSecretKey) == 4032)
                    level = 3;
                else if (SBUtils.__Global.Length(FSecretKey) == 4896)
                    level = 5;
            }
            else if (SBUtils.__Global.Length(FPublicKey) > 0)
            {
                if (SBUtils.__Global.Length(FPublicKey) == 1312)
                    level = 2;
                else if (SBUtils.__Global.Length(FPublicKey) == 1952)
                    level = 3;
                else if (SBUtils.__Global.Length(FPublicKey) == 2592)
                    level = 5;
            }
            // Any length that is not listed keeps the initial -1, and callers treat that as
            // "cannot proceed".
            return level;
        }

        /// <summary>
        /// Derives whichever parts are missing from the parts present, choosing one of four cases
        /// by the state of the public key, secret key and seed. When the material can be checked
        /// along the way, the result is cached in FValid. Nothing happens when the level is unknown
        /// or when the present parts already cover both keys. On an exception the partly built
        /// arrays are released, the key is cached as invalid, and the error is rethrown only if
        /// DefaultExceptionHandler asks for it.
        /// </summary>
        internal void CompleteKeyMaterial() {
            TElBuiltInMLDSACryptoKey self = this;
            byte[] publicKey = null;
            byte[] secretKey = null;
            SBMLDSA.TSBMLDSAParams parameters = default(SBMLDSA.TSBMLDSAParams);
            // Case 1: secret key and seed but no public key. Regenerating from the seed yields
            // both the public key and a second copy of the secret key, and that copy is compared
            // with the stored one.
            if (SBUtils.__Global.Length(FPublicKey) == 0 && SBUtils.__Global.Length(FSecretKey) > 0 && SBUtils.__Global.Length(FSeed) == 32)
            {
                int level = self.GetParameterSetLevel();
                if (level >= 0)
                {
                    SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, level);
                    SBUtils.__Global.SetLength(ref FPublicKey, parameters.PublicKeyLength);
                    SBUtils.__Global.SetLength(ref secretKey, parameters.SecretKeyLength);
                    try
                    {
                        SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, FPublicKey, secretKey, FSeed);
                        // A mismatch means the seed and secret key do not belong together, so the
                        // derived public key is discarded instead of being attached to an
                        // inconsistent secret.
                        if (!SBBufferUtils.__Global.CompareMem(FSecretKey, secretKey))
                        {
                            FValid = false;
                            FValidityChecked = true;
                            SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
                        }
                        else
                        {
                            FValid = true;
                            FValidityChecked = true;
                        }

                        // The regenerated secret key was needed only for the comparison and is
                        // released in both outcomes.
                        SBUtils.__Global.ReleaseArray(ref secretKey, true);
                    }
                    catch (System.Exception e)
                    {
                        FValid = false;
                        FValidityChecked = true;
                        SBUtils.__Global.ReleaseArray(ref secretKey, true);
                        SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, self.InternalObjectID))
                            throw;
                    }
                }
            }
            else if (SBUtils.__Global.Length(FPublicKey) == 0 && SBUtils.__Global.Length(FSecretKey) > 0 && SBUtils.__Global.Length(FSeed) != 32)
            {
                int level = self.GetParameterSetLevel();
                if (level >= 0)
                {
                    SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, level);
                    SBUtils.__Global.SetLength(ref FPublicKey, parameters.PublicKeyLength);
                    try
                    {
                        if (!SBMLDSA.__Global.ML_DSA_PackPublicKeyFromSecretKey(parameters, FPublicKey, FSecretKey) || !self.TestSignVerify(parameters))
                        {
                            SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
                            FValid = false;
                            FValidityChecked = true;
                        }
                        else if (SBUtils.__Global.Length(FSeed) == 0)
                        {
                            FValid = true;
                            FValidityChecked = true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        FValid = false;
                        FValidityChecked = true;
                        SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, self.InternalObjectID))
                            throw;
                    }
                }
            }
            else if (SBUtils.__Global.Length(FPublicKey) == 0 && SBUtils.__Global.Length(FSecretKey) == 0 && SBUtils.__Global.Length(FSeed) == 32)
            {
                int level = self.GetParameterSetLevel();
                if (level >= 0)
                {
                    SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, level);
                    SBUtils.__Global.SetLength(ref FPublicKey, parameters.PublicKeyLength);
                    SBUtils.__Global.SetLength(ref FSecretKey, parameters.SecretKeyLength);
                    try
                    {
                        SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, FPublicKey, FSecretKey, FSeed);
                        FValid = true;
                        FValidityChecked = true;
                    }
                    catch (System.Exception e)
                    {
                        FValid = false;
                        FValidityChecked = true;
                        SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
                        SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, self.InternalObjectID))
                            throw;
                    }
                }
            }
            else if (SBUtils.__Global.Length(FSecretKey) == 0 && SBUtils.__Global.Length(FSeed) == 32)
            {
                int level = self.GetParameterSetLevel();
                if (level >= 0)
                {
                    SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, level);
                    SBUtils.__Global.SetLength(ref publicKey, parameters.PublicKeyLength);
                    SBUtils.__Global.SetLength(ref FSecretKey, parameters.SecretKeyLength);
                    try
                    {
                        SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, publicKey, FSecretKey, FSeed);
                        // On a mismatch, the secret key just written into FSecretKey is released
                        // so that the key does not pair a foreign public key with a secret key.
                        if (!SBBufferUtils.__Global.CompareMem(FPublicKey, publicKey))
                        {
                            FValid = false;
                            FValidityChecked = true;
                            SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
                        }
                        else
                        {
                            FValid = true;
                            FValidityChecked = true;
                        }

                        SBUtils.__Global.ReleaseArray(ref publicKey, true);
                    }
                    catch (System.Exception e)
                    {
                        FValid = false;
                        FValidityChecked = true;
                        SBUtils.__Global.ReleaseArray(ref publicKey, true);
                        SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, self.InternalObjectID))
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// A key counts as public when its public key has one of the three known lengths, or when
        /// it has none but could derive one because it is secret.
        /// </summary>
        protected internal override bool GetIsPublic()
        {
            TElBuiltInMLDSACryptoKey self = this;
            return SBUtils.__Global.Length(FPublicKey) == 1312 || SBUtils.__Global.Length(FPublicKey) ==
          1952 || SBUtils.__Global.Length(FPublicKey) == 2592 || SBUtils.__Global.Length(FPublicKey) ==
          0 && self.IsSecret;
        }

        /// <summary>
        /// Reports secret for an expanded secret key of a known length, or for an empty secret key
        /// backed by a 32-byte seed from which one can be generated.
        /// </summary>
        protected internal override bool GetIsSecret() => SBUtils.__Global.Length(FSecretKey) ==
        2560 || SBUtils.__Global.Length(FSecretKey) == 4032 || SBUtils.__Global.Length(FSecretKey) ==
        4896 || SBUtils.__Global.Length(FSecretKey) == 0 && SBUtils.__Global.Length(FSeed) == 32;

        /// <summary>
        /// Key material is held in memory arrays, so export is always allowed and nothing is stored
        /// persistently.
        /// </summary>
        protected internal override bool GetIsExportable() => true;

        protected internal override bool GetIsPersistent() => false;

        /// <summary>
        /// Returns the cached verdict when there is one; otherwise it completes the key material,
        /// checks lengths against the parameter set and, in strict mode, checks that the parts are
        /// consistent. An unknown level returns false without caching, so a later call after
        /// SetKeyProp supplies an OID is evaluated afresh.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            TElBuiltInMLDSACryptoKey self = this;
            SBMLDSA.TSBMLDSAParams parameters = default(SBMLDSA.TSBMLDSAParams);
            bool valid;
            if (FValidityChecked)
                valid = FValid;
            else
            {
                valid = true;
                int level = self.GetParameterSetLevel();
                if (level < 0)
                {
                    valid = false;
                    return valid;
                }

                SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, level);
                // These flags record which parts existed before CompleteKeyMaterial could add
                // derived ones, because strict mode must know what was supplied and what was
                // produced.
                bool hadPublic = SBUtils.__Global.Length(FPublicKey) > 0;
                bool hadSecret = SBUtils.__Global.Length(FSecretKey) > 0;
                self.CompleteKeyMaterial();
                // CompleteKeyMaterial may already have reached a verdict, for example after a
                // seed-against-secret comparison, and that verdict is used as it stands.
                if (FValidityChecked)
                {
                    valid = FValid;
                    return valid;
                }

                if (SBUtils.__Global.Length(FPublicKey) == 0 && SBUtils.__Global.Length(FSecretKey) == 0)
                {
                    valid = false;
                    return valid;
                }

                // A seed is acceptable only when absent or exactly 32 bytes; for example, a
                // 64-byte seed fails here even when both keys have correct lengths.
                if (SBUtils.__Global.Length(FSeed) > 0 && SBUtils.__Global.Length(FSeed) !=
               32)
                {
                    valid = false;
                    return valid;
                }

                // Each present key must match the length the parameter set prescribes. Lengths of
                // another level fail, such as a 1312-byte public key under a level-3 OID.
                if (SBUtils.__Global.Length(FPublicKey) > 0)
                    valid = valid && SBUtils.__Global.Length(FPublicKey) == parameters.PublicKeyLength;
                if (SBUtils.__Global.Length(FSecretKey) > 0)
                    valid = valid && SBUtils.__Global.Length(FSecretKey) == parameters.SecretKeyLength;
                // Strict checks run only when both keys are present after completion, since a
                // single key has nothing to be checked against.
                if (valid && FStrictValidation && SBUtils.__Global.Length(FPublicKey) > 0 &&
               SBUtils.__Global.Length(FSecretKey) > 0)
                {
                    byte[] expectedPublic = SBUtils.__Global.EmptyArray();
                    byte[] expectedSecret = SBUtils.__Global.EmptyArray();
                    try
                    {
                        // A secret key that was supplied together with a seed is checked by
                        // regenerating both keys from the seed and requiring byte-for-byte
                        // equality.
                        if (hadSecret && SBUtils.__Global.Length(FSeed) == 32)
                        {
                            SBUtils.__Global.SetLength(ref expectedPublic, parameters.PublicKeyLength);
                            SBUtils.__Global.SetLength(ref expectedSecret, parameters.SecretKeyLength);
                            SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, expectedPublic, expectedSecret, FSeed);
                            valid = valid && SBBufferUtils.__Global.CompareMem(FPublicKey, expectedPublic);
                            valid = valid && SBBufferUtils.__Global.CompareMem(FSecretKey, expectedSecret);
                            SBUtils.__Global.ReleaseArray(ref expectedPublic, true);
                            SBUtils.__Global.ReleaseArray(ref expectedSecret, true);
                        }
                        else if (hadPublic)
                        {
                            SBUtils.__Global.SetLength(ref expectedPublic, parameters.PublicKeyLength);
                            valid = SBMLDSA.__Global.ML_DSA_PackPublicKeyFromSecretKey(parameters, expectedPublic, FSecretKey);
                            valid = valid && SBBufferUtils.__Global.CompareMem(FPublicKey, expectedPublic);
                            SBUtils.__Global.ReleaseArray(ref expectedPublic, true);

                            valid = valid && self.CheckSignVerify(parameters);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A signing failure inside CheckSignVerify throws, so bad secret material
                        // ends up here and is reported as invalid.
                        valid = false;
                        SBUtils.__Global.ReleaseArray(ref expectedPublic, true);
                        SBUtils.__Global.ReleaseArray(ref expectedSecret, true);
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, self.InternalObjectID))
                            throw;
                    }
                }

                // Caching here covers both the length-only and the strict outcome, and the cache
                // lasts until a mutator clears it.
                FValid = valid;
                FValidityChecked = true;
            }

            return valid;
        }

        protected internal override int GetAlgorithm() => 29708;

        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;

        /// <summary>
        /// Strict validation starts off, and Reset brings the arrays, the export format and the
        /// validity cache to their empty defaults.
        /// </summary>
        public TElBuiltInMLDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider) {
            FStrictValidation = false;
            Reset();
        }

        /// <summary>
        /// Key arrays are released with the second argument set to true while the OID is released
        /// without it, because the OID is not secret material.
        /// </summary>
        public override void Destroy() {
            SBUtils.__Global.ReleaseArray(ref FAlgorithmOID);
            SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
            SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref FSeed, true);
            base.Destroy();
        }

        /// <summary>
        /// Clears all material and the OID, but not FStrictValidation, so a reset key keeps its
        /// validation mode.
        /// </summary>
        public override void Reset() {
            base.Reset();
            SBUtils.__Global.SetLength(ref FAlgorithmOID, 0);
            SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
            SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref FSeed, true);
            FSecretKeyFormat = Jcl.Seed;
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// Sets any supplied properties first, then discards the existing key material and
        /// generates a fresh key set with a new 32-byte seed. The bits argument selects the level,
        /// or 0 keeps the current one.
        /// </summary>
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters =
           null, SBTypes.TSBProgressFunc progressFunc = null, object data = null) {
            TElBuiltInMLDSACryptoKey self = this;
            SBMLDSA.TSBMLDSAParams mldsaParams = default(SBMLDSA.TSBMLDSAParams);
            if (parameters != null) {
                for (int index = 0, last = parameters.Count - 1; index <= last; ++index)
                    SetKeyProp(parameters.get_OIDs(index), parameters[index]);
            }

            // The level is read before the keys are released, because without an OID it depends on
            // their lengths. With bits equal to 0, a key that held a 4032-byte secret key is
            // therefore regenerated at level 3.
            int currentLevel = self.GetParameterSetLevel();
            SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
            SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref FSeed, true);
            FValidityChecked = false;
            FValid = false;
            // Platform generation is chosen when the option asks for it, and either it is
            // available or rollback to built-in generation is disabled. In the latter case, if it
            // is unavailable, ExternalGenerate below raises an error rather than falling back.
            bool usePlatform = FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider ? ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (self.PlatformKeyGenerationAvailable() || !((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration) : false;
            int level;
            if (bits == 0)
                level = currentLevel;
            else if (bits == 10496 || bits == 20480) {
                level = 2;
                FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_MLDSA_44;
            }
            else if (bits == 15616 || bits == 32256) {
                level = 3;
                FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_MLDSA_65;
            }
            else if (bits == 20736 || bits == 39168) {
                level = 5;
                FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_MLDSA_87;
            }
            else
                level = -1;

            // An unrecognised bits value, or bits 0 with no level to keep, ends here before any
            // array is allocated.
            if (level < 0)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
            SBMLDSA.__Global.ML_DSA_ParamsInit(ref mldsaParams, level);
            // Buffers are sized before generation because the generator fills caller-provided
            // arrays rather than allocating them.
            SBUtils.__Global.SetLength(ref FPublicKey, mldsaParams.PublicKeyLength);
            SBUtils.__Global.SetLength(ref FSecretKey, mldsaParams.SecretKeyLength);
            SBUtils.__Global.SetLength(ref FSeed, 32);
            if (usePlatform)
                self.ExternalGenerate(mldsaParams, ref FPublicKey, ref FSecretKey, ref FSeed);
            else
                SBMLDSA.__Global.ML_DSA_KeyGen(mldsaParams, FPublicKey, FSecretKey, FSeed);
        }

        /// <summary>
        /// Only the length is checked, and it must be one of the three public-key sizes. The
        /// existing secret key and seed are left in place, so a mismatched import is caught only by
        /// GetIsValid.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int startIndex, int count,
           SBCryptoProv.TElCPParameters parameters = null) {
            FValidityChecked = false;
            FValid = false;
            if (count != 1312 && count != 1952 && count != 2592)
                throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
            FPublicKey = SBBufferUtils.__Global.CloneArrayPtr(buffer, startIndex, count);
        }

        /// <summary>
        /// Follows a two-call protocol: with size 0 it only reports the required length, and
        /// otherwise it copies into buffer at startIndex. A missing public key is derived first, so
        /// a seed-only key can still export one.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
            TElBuiltInMLDSACryptoKey self = this;
            if (SBUtils.__Global.Length(FPublicKey) == 0)
                self.CompleteKeyMaterial();
            if (size == 0)
                size = SBUtils.__Global.Length(FPublicKey);
            else {
                // A buffer smaller than the key throws, while a larger one is accepted and size is
                // lowered to the actual length.
                if (SBUtils.__Global.Length(FPublicKey) > size)
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = SBUtils.__Global.Length(FPublicKey);
                SBBufferUtils.__Global.SBMove(FPublicKey, 0, buffer, startIndex, size);
            }
        }

        /// <summary>
        /// Writes the secret key in the layout chosen by FSecretKeyFormat, and falls back to
        /// another layout when the chosen one lacks material. For example, SeedAndExpandedKey
        /// without a 32-byte seed becomes ExpandedKey, and ExpandedKey or Raw without a secret key
        /// becomes Seed. If the fallback is also missing its material, the length is 0.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null) {
            Jcl format = FSecretKeyFormat;
            // The combined layout drops to seed-only when there is no expanded key, so that it
            // never writes an empty secret-key field.
            if (format == Jcl.SeedAndExpandedKey) {
                if (SBUtils.__Global.Length(FSeed) != 32)
                    format = Jcl.ExpandedKey;
                else if (SBUtils.__Global.Length(FSecretKey) == 0)
                    format = Jcl.Seed;
            }
            else if (format == Jcl.ExpandedKey || format == Jcl.Raw) {
                if (SBUtils.__Global.Length(FSecretKey) == 0)
                    format = Jcl.Seed;
            }
            else if (format == Jcl.Seed && SBUtils.__Global.Length(FSeed) != 32)
                format = Jcl.ExpandedKey;
            int length;
            // The combined layout adds a 4-byte outer header, the 2-byte seed header with its 32
            // bytes, and a 4-byte header before the secret key. At level 2 that is 2560 + 42 =
            // 2602 bytes.
            if (format == Jcl.SeedAndExpandedKey)
                length = SBUtils.__Global.Length(FSecretKey) + 4 + 2 + 32 + 4;
            else if (format == Jcl.Seed && SBUtils.__Global.Length(FSeed) == 32)
                length = 34;
            else if (format == Jcl.ExpandedKey && SBUtils.__Global.Length(FSecretKey) > 0)
                length = SBUtils.__Global.Length(FSecretKey) + 4;
            else if (format == Jcl.Raw && SBUtils.__Global.Length(FSecretKey) > 0)
                length = SBUtils.__Global.Length(FSecretKey);
            else
                length = 0;

            // Lengths above 32767 are reported as 0 because the headers store lengths in two
            // bytes; the largest valid case, 4896 + 42 = 4938, stays well below that.
            if (length > 32767)
                length = 0;
            // As in ExportPublic, size 0 is a length query and nothing is written.
            if (size == 0)
                size = length;
            else {
                if (size < length)
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = length;
                if (format == Jcl.SeedAndExpandedKey) {
                    int offset = startIndex;
                    buffer[offset + 0] = 48;
                    buffer[offset + 1] = 130;
                    // The outer header stores the length of everything after itself as two
                    // big-endian bytes; at level 2 this is 2598, written as 10 and 38.
                    buffer[offset + 2] = (byte)((length - 4) >> 8);
                    buffer[offset + 3] = (byte)((length - 4) & 255);
                    offset += 4;
                    buffer[offset + 0] = 4;
                    buffer[offset + 1] = 32;
                    SBBufferUtils.__Global.SBMove(FSeed, 0, buffer, offset + 2, 32);
                    // Skips the 2 header bytes and 32 seed bytes so that the secret-key field
                    // follows directly.
                    offset += 34;
                    buffer[offset + 0] = 4;
                    buffer[offset + 1] = 130;
                    buffer[offset + 2] = (byte)(SBUtils.__Global.Length(FSecretKey) >> 8);
                    buffer[offset + 3] = (byte)(SBUtils.__Global.Length(FSecretKey) & 255);
                    SBBufferUtils.__Global.SBMove(FSecretKey, 0, buffer, offset + 4, SBUtils.__Global.Length(FSecretKey));
                }
                else if (format == Jcl.Seed && SBUtils.__Global.Length(FSeed) == 32) {
                    buffer[startIndex + 0] = 128;
                    buffer[startIndex + 1] = 32;
                    SBBufferUtils.__Global.SBMove(FSeed, 0, buffer, startIndex + 2, 32);
                }
                else if (format == Jcl.ExpandedKey && SBUtils.__Global.Length(FSecretKey) > 0) {
                    buffer[startIndex + 0] = 4;
                    buffer[startIndex + 1] = 130;
                    buffer[startIndex + 2] = (byte)(SBUtils.__Global.Length(FSecretKey) >> 8);
                    buffer[startIndex + 3] = (byte)(SBUtils.__Global.Length(FSecretKey) & 255);
                    SBBufferUtils.__Global.SBMove(FSecretKey, 0, buffer, startIndex + 4, SBUtils.__Global.Length(FSecretKey));
                }
                else if (format == Jcl.Raw && SBUtils.__Global.Length(FSecretKey) > 0)
                    SBBufferUtils.__Global.SBMove(FSecretKey, 0, buffer, startIndex, SBUtils.__Global.Length(FSecretKey));
            }
        }

        /// <summary>
        /// Gives a deep copy that shares the provider and copies the cached validity. The clone's
        /// FSecretKeyFormat is the value its constructor's Reset sets, not the source's value.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null) {
            TElBuiltInMLDSACryptoKey result = new TElBuiltInMLDSACryptoKey(FCryptoProvider);
            result.FStrictValidation = FStrictValidation;
            result.FAlgorithmOID = SBBufferUtils.__Global.CloneArray(FAlgorithmOID);
            result.FPublicKey = SBBufferUtils.__Global.CloneArray(FPublicKey);
            result.FSecretKey = SBBufferUtils.__Global.CloneArray(FSecretKey);
            result.FSeed = SBBufferUtils.__Global.CloneArray(FSeed);
            result.FValidityChecked = FValidityChecked;
            result.FValid = FValid;
            return result;
        }

        /// <summary>
        /// The public key is derived before the secret is cleared, because once the secret key and
        /// seed are gone there is nothing left to derive it from.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters =
           null) {
            SBCryptoProv.TElCustomCryptoKey result = Clone(parameters);
            if (SBUtils.__Global.Length((result as TElBuiltInMLDSACryptoKey).FPublicKey) == 0)
                (result as TElBuiltInMLDSACryptoKey).CompleteKeyMaterial();
            (result as TElBuiltInMLDSACryptoKey).ClearSecret();
            return result;
        }

        /// <summary>
        /// Leaves the secret key and seed in place, so the public key can later be derived again
        /// from them.
        /// </summary>
        public override void ClearPublic() {
            SBUtils.__Global.ReleaseArray(ref FPublicKey, true);
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// Clears the seed together with the secret key, because the seed alone would let
        /// GetIsSecret still report the key as secret.
        /// </summary>
        public override void ClearSecret() {
            SBUtils.__Global.ReleaseArray(ref FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref FSeed, true);
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// Returns a copy of the requested value, or a copy of defaultValue when that property has
        /// no value. Public and secret key reads derive missing material first, while the seed is
        /// returned only if it was stored. Unknown property IDs go to the base class.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = null) {
            TElBuiltInMLDSACryptoKey self = this;
            byte[] result = SBUtils.__Global.LengthForValue(defaultValue) > 0 ? SBBufferUtils.__Global.CloneArray(defaultValue) : SBUtils.__Global.EmptyArray();
            if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_STRICT_VALIDATION))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictValidation);
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_ALGORITHM_OID)) {
                if (SBUtils.__Global.LengthForValue(FAlgorithmOID) > 0)
                    result = SBBufferUtils.__Global.CloneArray(FAlgorithmOID);
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY)) {
                if (SBUtils.__Global.Length(FPublicKey) == 0)
                    self.CompleteKeyMaterial();
                if (SBUtils.__Global.Length(FPublicKey) > 0)
                    result = SBBufferUtils.__Global.CloneArray(FPublicKey);
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY)) {
                if (SBUtils.__Global.Length(FSecretKey) == 0)
                    self.CompleteKeyMaterial();
                if (SBUtils.__Global.Length(FSecretKey) > 0)
                    result = SBBufferUtils.__Global.CloneArray(FSecretKey);
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SEED)) {
                if (SBUtils.__Global.Length(FSeed) > 0)
                    result = SBBufferUtils.__Global.CloneArray(FSeed);
            }
            else
                result = base.GetKeyProp(propID, defaultValue);
            return result;
        }

        /// <summary>
        /// Every call drops the validity cache, including calls for properties handled by the base
        /// class. Stored arrays are copies, so later changes to value do not affect the key.
        /// </summary>
        public override void SetKeyProp(byte[] propID, byte[] value) {
            FValidityChecked = false;
            FValid = false;
            if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_STRICT_VALIDATION)) {
                bool strict = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                if (strict && !FStrictValidation) {
                    FValidityChecked = false;
                    FValid = false;
                }

                FStrictValidation = strict;
            }
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_ALGORITHM_OID)) FAlgorithmOID = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY)) FPublicKey = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY)) FSecretKey = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SEED)) FSeed = SBBufferUtils.__Global.CloneArray(value);
            else base.SetKeyProp(propID, value);
        }

        public override bool AsyncOperationFinished() => false;

        /// <summary>
        /// Returns false straight away for keys of another algorithm. Otherwise it completes this
        /// key's material and reads the other key's material through GetKeyProp, so when the source
        /// is also an ML-DSA key of this class its missing parts are derived too.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly,
           SBCryptoProv.TElCPParameters parameters = null) {
            byte[] otherValue = default;
            TElBuiltInMLDSACryptoKey self = this;
            try {
                bool result;
                result = false;
                if (self.Algorithm != source.Algorithm)
                    return result;
                if (SBUtils.__Global.Length(FPublicKey) == 0 || SBUtils.__Global.Length(FSecretKey) == 0)
                    self.CompleteKeyMaterial();
                otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY, null);
                // The public keys must be identical, and unless publicOnly is set the secret keys
                // must be too. A key holding only public material matches another only if the
                // other's secret key is also empty.
                result = SBUtils.__Global.Length(FPublicKey) == SBUtils.__Global.Length(otherValue) && SBBufferUtils.__Global.CompareMem(FPublicKey, 0, otherValue, 0, SBUtils.__Global.Length(FPublicKey));
                otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY, null);
                result = result && (publicOnly || SBUtils.__Global.Length(FSecretKey) == SBUtils.__Global.Length(otherValue) && SBBufferUtils.__Global.CompareMem(FSecretKey, 0, otherValue, 0, SBUtils.__Global.Length(FSecretKey)));
                return result;
            }
            finally {
                // The copy of the other key's material obtained through GetKeyProp is released on
                // every exit path.
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }
        }

        /// <summary>
        /// Like Equals with publicOnly set: only the public keys are compared, and this key's
        /// public key is derived first when it is missing.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey source,
           SBCryptoProv.TElCPParameters parameters = null) {
            byte[] otherValue = default;
            TElBuiltInMLDSACryptoKey self = this;
            try {
                bool result;
                result = false;
                if (self.Algorithm != source.Algorithm)
                    return result;
                if (SBUtils.__Global.Length(FPublicKey) == 0)
                    self.CompleteKeyMaterial();
                otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY, null);
                result = SBUtils.__Global.Length(FPublicKey) == SBUtils.__Global.Length(otherValue) && SBBufferUtils.__Global.CompareMem(FPublicKey, 0, otherValue, 0, SBUtils.__Global.Length(FPublicKey));
                return result;
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }
        }

        /// <summary>
        /// Returns the shared metaclass singleton rather than creating a new one on each call.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => TElBuiltInMLDSACryptoKey.TElBuiltInMLDSACryptoKeyClass.Instance;

        /// <summary>
        /// Signs a fixed message with an empty context using the secret key and verifies it with
        /// the public key, so it returns true only when the two keys form a pair. A signing failure
        /// throws instead of returning false.
        /// </summary>
        private bool CheckSignVerify(SBMLDSA.TSBMLDSAParams parameters) {
            byte[] signature = null;
            byte[] testData = SBUtils.__Global.BytesOfString("test-data@vendor.example");
            SBUtils.__Global.SetLength(ref signature, parameters.SignatureLength);
            int signatureLength = SBUtils.__Global.Length(signature);
            if (!SBMLDSA.__Global.ML_DSA_Sign(parameters, signature, ref signatureLength, testData, SBUtils.__Global.Length(testData), SBUtils.__Global.EmptyArray(),
           0, FSecretKey))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            return SBMLDSA.__Global.ML_DSA_Verify(parameters, signature, signatureLength, testData, SBUtils.__Global.Length(testData), SBUtils.__Global.EmptyArray(), 0,
           FPublicKey);
        }

        /// <summary>
        /// Performs the same round trip for CompleteKeyMaterial: the public key it checks has just
        /// been extracted from the secret key, and a failure there discards that public key.
        /// </summary>
        private bool TestSignVerify(SBMLDSA.TSBMLDSAParams parameters) {
            byte[] signature = null;
            byte[] testData = SBUtils.__Global.BytesOfString("test-data@vendor.example");
            SBUtils.__Global.SetLength(ref signature, parameters.SignatureLength);
            int signatureLength = SBUtils.__Global.Length(signature);
            if (!SBMLDSA.__Global.ML_DSA_Sign(parameters, signature, ref signatureLength, testData, SBUtils.__Global.Length(testData), SBUtils.__Global.EmptyArray(),
           0, FSecretKey))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            return SBMLDSA.__Global.ML_DSA_Verify(parameters, signature, signatureLength, testData, SBUtils.__Global.Length(testData), SBUtils.__Global.EmptyArray(), 0,
           FPublicKey);
        }

        /// <summary>
        /// Platform generation is reported unavailable, which makes Generate either use the
        /// built-in generator or, with rollback off, call ExternalGenerate.
        /// </summary>
        private bool PlatformKeyGenerationAvailable() => false;

        /// <summary>
        /// Always throws, so Generate fails when platform generation is forced.
        /// </summary>
        private void ExternalGenerate(SBMLDSA.TSBMLDSAParams parameters, ref byte[] publicKey, ref byte[] secretKey, ref byte[] seed) => throw new SBBaseClasses.ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInMLDSACryptoKey.ExternalGenerate()");
        /// <summary>
        /// Lets the provider create keys of this type by class reference. The static constructor
        /// builds the single Instance before its first use.
        /// </summary>
        public sealed class TElBuiltInMLDSACryptoKeyClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass {
            internal static readonly TElBuiltInMLDSACryptoKey.TElBuiltInMLDSACryptoKeyClass Instance;
            public TElBuiltInMLDSACryptoKeyClass() {
            }

            public override System.Type get_ActualType() => typeof(velsaNo.TElBuiltInMLDSACryptoKey);

            static TElBuiltInMLDSACryptoKeyClass() => Instance = new TElBuiltInMLDSACryptoKey.TElBuiltInMLDSACryptoKeyClass();

            /// <summary>
            /// Creates a fresh key bound to the given provider, in the same reset state the public
            /// constructor produces.
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) => new TElBuiltInMLDSACryptoKey(provider);
        }
    }
}
