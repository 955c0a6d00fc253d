/*
 * Holds an ML-DSA key for the built-in crypto provider as up to three byte arrays (public key,
 * expanded secret key and 32-byte seed), plus an optional algorithm OID that picks the parameter
 * set. Parts arrive through SetKeyProp, ImportPublic or Generate, and CompleteKeyMaterial fills in
 * missing parts lazily by deriving them from what is present, recording a verdict in FValid and
 * FValidityChecked. GetIsValid, the export methods, GetKeyProp, Equals, Matches and ClonePublic
 * run that derivation on demand. Setting, importing, generating or clearing key parts resets the
 * cached verdict so that the next validity check recomputes it.
 */
using System;

namespace talvilin
{
    /// <summary>
    /// Key objects are created through the provider via KeyMetaClass or directly with a provider,
    /// and all state lives in the fields below.
    /// </summary>
    internal sealed class TElBuiltInMLDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Encoded public key. Its length (1312, 1952 or 2592) identifies the parameter set when no
        /// OID or secret key is present.
        /// </summary>
        internal byte[] FPublicKey;

        /// <summary>
        /// Expanded secret key. Its length (2560, 4032 or 4896) identifies the parameter set when
        /// no OID is set.
        /// </summary>
        internal byte[] FSecretKey;

        /// <summary>
        /// Seed from which both keys can be regenerated. It is used for derivation only when it is
        /// exactly 32 bytes long.
        /// </summary>
        internal byte[] FSeed;

        /// <summary>
        /// When non-empty, it decides the parameter set ahead of any key length, and it is set by
        /// Generate or through the algorithm OID property.
        /// </summary>
        internal byte[] FAlgorithmOID;

        /// <summary>
        /// Preferred secret layout for ExportSecret, which falls back to another layout when the
        /// needed material is missing. Reset sets it to Seed.
        /// </summary>
        internal MLDSASecretKeyFormat FSecretKeyFormat;

        /// <summary>
        /// When true, GetIsValid also regenerates or repacks the keys and checks that they agree,
        /// instead of checking lengths only.
        /// </summary>
        internal bool FStrictValidation;

        /// <summary>
        /// Cache flag: once true, GetIsValid returns FValid without recomputing. It is cleared
        /// whenever key parts change.
        /// </summary>
        internal bool FValidityChecked;

        /// <summary>
        /// Cached validity verdict, meaningful only while FValidityChecked is true.
        /// </summary>
        internal bool FValid;

        /// <summary>
        /// Returns the mode number passed to ML_DSA_ParamsInit (2, 3 or 5), or -1 when nothing
        /// identifies a parameter set.
        /// </summary>
        internal int GetParamsMode()
        {
            // Stays -1 when none of the checks below recognize the material, and every caller
            // treats a negative value as "cannot proceed".
            int mode = -1;

            // The OID wins outright: if it is set but unrecognized, the result is -1 even when the
            // key lengths would match a parameter set.
            if ((this.FAlgorithmOID?.Length ?? 0) > 0)
            {
                // Both the plain OID and its SHA-512 pre-hash variant map to the same mode, so
                // either kind of key uses identical key sizes.
                if (SBBufferUtils.__Global.CompareContent(this.FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_44) || SBBufferUtils.__Global.CompareContent(this.FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512))
                    mode = 2;
                else if (SBBufferUtils.__Global.CompareContent(this.FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_65) || SBBufferUtils.__Global.CompareContent(this.FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512))
                    mode = 3;
                else if (SBBufferUtils.__Global.CompareContent(this.FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_87) || SBBufferUtils.__Global.CompareContent(this.FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512))
                    mode = 5;
            }
            else if ((this.FSecretKey?.Length ?? 0) > 0)
            {
                // Without an OID, the secret key length decides before the public key length. For
                // example, a 4032-byte secret key gives mode 3 whatever public key is stored.
                int secretKeyLength = this.FSecretKey.Length;

                if (secretKeyLength == 2560)
                    mode = 2;
                else if (secretKeyLength == 4032)
                    mode = 3;
                else if (secretKeyLength == 4896)
                    mode = 5;
            }
            else if ((this.FPublicKey?.Length ?? 0) > 0)
            {
                // The public key length is the last resort. For example, a lone 1312-byte public
                // key gives mode 2.
                int publicKeyLength = this.FPublicKey.Length;

                if (publicKeyLength == 1312)
                    mode = 2;
                else if (publicKeyLength == 1952)
                    mode = 3;
                else if (publicKeyLength == 2592)
                    mode = 5;
            }

            return mode;
        }

        /// <summary>
        /// Derives whichever key parts are missing from those present and, in most branches,
        /// records FValid and FValidityChecked. If GetParamsMode returns -1, or no branch fits the
        /// present parts, nothing changes.
        /// </summary>
        internal void CompleteKeyMaterial()
        {
            byte[] publicKey = null;
            byte[] secretKey = null;
            SBMLDSA.TSBMLDSAParams parameters = default(SBMLDSA.TSBMLDSAParams);
            int mode;

            // The outer split is on whether a public key exists, because derivation either
            // produces it or, when it already exists, checks it against the seed.
            if ((this.FPublicKey?.Length ?? 0) == 0)
            {
                if ((this.FSecretKey?.Length ?? 0) > 0)
                {
                    // Secret key and 32-byte seed, but no public key: regenerate from the seed,
                    // keep the regenerated public key, and use the secret key comparison as the
                    // validity verdict.
                    if ((this.FSeed?.Length ?? 0) == 32)
                    {
                        mode = this.GetParamsMode();
                        if (mode >= 0)
                        {
                            SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, mode);
                            SBUtils.__Global.SetLength(ref this.FPublicKey, parameters.PublicKeyLength);
                            // The regenerated secret goes into a local buffer so the stored secret
                            // key is not overwritten before it is compared.
                            SBUtils.__Global.SetLength(ref secretKey, parameters.SecretKeyLength);
                            try
                            {
                                SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, this.FPublicKey, secretKey, this.FSeed);
                                // A mismatch means the stored secret key does not come from this
                                // seed, so the freshly derived public key is discarded rather than
                                // paired with it.
                                if (!SBBufferUtils.__Global.CompareMem(this.FSecretKey, secretKey))
                                {
                                    this.FValid = false;
                                    this.FValidityChecked = true;
                                    SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
                                }
                                else
                                {
                                    this.FValid = true;
                                    this.FValidityChecked = true;
                                }

                                // Only the temporary secret copy is released here. The derived
                                // public key stays in FPublicKey when the keys matched.
                                SBUtils.__Global.ReleaseArray(ref secretKey, true);
                            }
                            catch (Exception ex)
                            {
                                this.FValid = false;
                                this.FValidityChecked = true;
                                SBUtils.__Global.ReleaseArray(ref secretKey, true);
                                SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
                                // The state is already marked invalid and the buffers freed before
                                // the shared handler decides whether the exception propagates.
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                                    throw;
                            }
                        }
                    }
                    else
                    {
                        // Secret key without a usable seed: the public key is packed directly from
                        // the secret key, then tested with a sign-and-verify round trip.
                        mode = this.GetParamsMode();
                        if (mode >= 0)
                        {
                            SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, mode);
                            SBUtils.__Global.SetLength(ref this.FPublicKey, parameters.PublicKeyLength);
                            try
                            {
                                // The packing can fail, or the pair can pass packing yet fail the
                                // round trip, and either way the packed public key is dropped. A
                                // signing failure inside the test throws and lands in the catch
                                // below.
                                if (!SBMLDSA.__Global.ML_DSA_PackPublicKeyFromSecretKey(parameters, this.FPublicKey, this.FSecretKey) || !this.TestDerivedKeyPair(parameters))
                                {
                                    SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
                                    this.FValid = false;
                                    this.FValidityChecked = true;
                                }
                                else if ((this.FSeed?.Length ?? 0) == 0)
                                {
                                    this.FValid = true;
                                    this.FValidityChecked = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                this.FValid = false;
                                this.FValidityChecked = true;
                                SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                                    throw;
                            }
                        }
                    }
                }
                else if ((this.FSeed?.Length ?? 0) == 32)
                {
                    mode = this.GetParamsMode();
                    if (mode >= 0)
                    {
                        SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, mode);
                        SBUtils.__Global.SetLength(ref this.FPublicKey, parameters.PublicKeyLength);
                        SBUtils.__Global.SetLength(ref this.FSecretKey, parameters.SecretKeyLength);
                        try
                        {
                            SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, this.FPublicKey, this.FSecretKey, this.FSeed);
                            this.FValid = true;
                            this.FValidityChecked = true;
                        }
                        catch (Exception ex)
                        {
                            this.FValid = false;
                            this.FValidityChecked = true;
                            SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
                            SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                                throw;
                        }
                    }
                }
            }
            else if ((this.FSecretKey?.Length ?? 0) == 0 && (this.FSeed?.Length ?? 0) == 32)
            {
                mode = this.GetParamsMode();
                if (mode >= 0)
                {
                    SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, mode);
                    // The regenerated public key goes into a local buffer so the caller's public
                    // key is kept unchanged for the comparison.
                    SBUtils.__Global.SetLength(ref publicKey, parameters.PublicKeyLength);
                    SBUtils.__Global.SetLength(ref this.FSecretKey, parameters.SecretKeyLength);
                    try
                    {
                        SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, publicKey, this.FSecretKey, this.FSeed);
                        // On a mismatch the newly generated secret key is released, so a seed that
                        // does not belong to the public key never yields a usable secret.
                        if (!SBBufferUtils.__Global.CompareMem(this.FPublicKey, publicKey))
                        {
                            this.FValid = false;
                            this.FValidityChecked = true;
                            SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
                        }
                        else
                        {
                            this.FValid = true;
                            this.FValidityChecked = true;
                        }

                        SBUtils.__Global.ReleaseArray(ref publicKey, true);
                    }
                    catch (Exception ex)
                    {
                        this.FValid = false;
                        this.FValidityChecked = true;
                        SBUtils.__Global.ReleaseArray(ref publicKey, true);
                        SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// A key counts as public when its public key has a recognized length, or when it has none
        /// but is secret, because the public key can then be derived on demand.
        /// </summary>
        protected internal override bool GetIsPublic()
        {
            int publicKeyLength = this.FPublicKey?.Length ?? 0;

            return publicKeyLength == 1312 || publicKeyLength == 1952 || publicKeyLength == 2592 || (publicKeyLength == 0 && this.IsSecret);
        }

        /// <summary>
        /// A key is secret with a recognized secret key length, or with no secret key but exactly
        /// 32 seed bytes, from which CompleteKeyMaterial can expand one.
        /// </summary>
        protected internal override bool GetIsSecret()
        {
            int secretKeyLength = this.FSecretKey?.Length ?? 0;

            if (secretKeyLength == 2560 || secretKeyLength == 4032 || secretKeyLength == 4896)
                return true;

            return secretKeyLength == 0 && (this.FSeed?.Length ?? 0) == 32;
        }

        protected internal override bool GetIsExportable()
        {
            return true;
        }

        protected internal override bool GetIsPersistent()
        {
            return false;
        }

        /// <summary>
        /// Returns the cached verdict when there is one, otherwise derives missing parts, checks
        /// lengths against the parameter set and, in strict mode, checks that the parts agree. The
        /// outcome is cached except on the early exits.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            SBMLDSA.TSBMLDSAParams parameters = default(SBMLDSA.TSBMLDSAParams);
            bool result;

            if (this.FValidityChecked)
                result = this.FValid;
            else
            {
                result = true;
                // With no identifiable parameter set, the call returns false without caching, so
                // later property changes are evaluated afresh.
                int mode = this.GetParamsMode();
                if (mode < 0)
                    return false;

                SBMLDSA.__Global.ML_DSA_ParamsInit(ref parameters, mode);
                // Presence is recorded before CompleteKeyMaterial runs, so the strict checks below
                // test what the caller supplied, not what derivation just added.
                bool hadPublicKey = (this.FPublicKey?.Length ?? 0) > 0;
                bool hadSecretKey = (this.FSecretKey?.Length ?? 0) > 0;
                this.CompleteKeyMaterial();
                // Derivation that already compared against a seed or ran the round-trip test has
                // set the verdict, which is returned as is.
                if (this.FValidityChecked)
                    return this.FValid;

                if ((this.FPublicKey?.Length ?? 0) == 0 && (this.FSecretKey?.Length ?? 0) == 0)
                    return false;

                // A seed of any length other than 32 is rejected outright, even when the keys
                // themselves are well formed.
                if ((this.FSeed?.Length ?? 0) > 0 && this.FSeed.Length != 32)
                    return false;

                // Each present part must match the size for the mode. For example, with the
                // ML-DSA-65 OID, a 1312-byte public key fails because mode 3 expects the size its
                // parameters give.
                if ((this.FPublicKey?.Length ?? 0) > 0)
                    result = result && this.FPublicKey.Length == parameters.PublicKeyLength;
                if ((this.FSecretKey?.Length ?? 0) > 0)
                    result = result && this.FSecretKey.Length == parameters.SecretKeyLength;

                // Strict checking runs only when both keys exist after derivation and the length
                // checks passed.
                if (result && this.FStrictValidation && (this.FPublicKey?.Length ?? 0) > 0 && (this.FSecretKey?.Length ?? 0) > 0)
                {
                    byte[] publicKey = SBUtils.__Global.EmptyArray();
                    byte[] secretKey = SBUtils.__Global.EmptyArray();
                    try
                    {
                        // A supplied secret with a 32-byte seed is checked by regenerating both
                        // keys from the seed and requiring byte equality with each stored part.
                        if (hadSecretKey && (this.FSeed?.Length ?? 0) == 32)
                        {
                            SBUtils.__Global.SetLength(ref publicKey, parameters.PublicKeyLength);
                            SBUtils.__Global.SetLength(ref secretKey, parameters.SecretKeyLength);
                            SBMLDSA.__Global.ML_DSA_KeyGenInternal(parameters, publicKey, secretKey, this.FSeed);
                            result = result && SBBufferUtils.__Global.CompareMem(this.FPublicKey, publicKey);
                            result = result && SBBufferUtils.__Global.CompareMem(this.FSecretKey, secretKey);
                            SBUtils.__Global.ReleaseArray(ref publicKey, true);
                            SBUtils.__Global.ReleaseArray(ref secretKey, true);
                        }
                        else if (hadPublicKey)
                        {
                            SBUtils.__Global.SetLength(ref publicKey, parameters.PublicKeyLength);
                            result = SBMLDSA.__Global.ML_DSA_PackPublicKeyFromSecretKey(parameters, publicKey, this.FSecretKey);
                            result = result && SBBufferUtils.__Global.CompareMem(this.FPublicKey, publicKey);
                            SBUtils.__Global.ReleaseArray(ref publicKey, true);
                            result = result && this.TestKeyPair(parameters);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during strict checking yields false, and the temporary
                        // buffers are released before the shared handler decides whether to
                        // rethrow.
                        result = false;
                        SBUtils.__Global.ReleaseArray(ref publicKey, true);
                        SBUtils.__Global.ReleaseArray(ref secretKey, true);

                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                            throw;
                    }
                }

                // Only this path and the cached-result paths reach here, so every verdict computed
                // from lengths or strict checks is cached for later calls.
                this.FValid = result;
                this.FValidityChecked = true;
            }

            return result;
        }

        protected internal override int GetAlgorithm()
        {
            return 29708;
        }

        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }

        /// <summary>
        /// Strict validation defaults to off, and Reset puts every other field into its empty
        /// state.
        /// </summary>
        public TElBuiltInMLDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
        {
            this.FStrictValidation = false;
            Reset();
        }

        /// <summary>
        /// Key material is released before the base destruction runs.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref this.FAlgorithmOID);
            SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSeed, true);
            base.Destroy();
        }

        /// <summary>
        /// Clears all material and the OID, sets the export format back to Seed and drops the
        /// cached verdict.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SBUtils.__Global.SetLength(ref this.FAlgorithmOID, 0);
            SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSeed, true);
            this.FSecretKeyFormat = MLDSASecretKeyFormat.Seed;
            this.FValidityChecked = false;
            this.FValid = false;
        }

        /// <summary>
        /// Generates a fresh key pair and 32-byte seed. The parameter set comes from the algorithm
        /// identifier, or from the current OID when the identifier is 0.
        /// </summary>
        public override void Generate(int algorithm, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
        {
            SBMLDSA.TSBMLDSAParams mldsaParams = default(SBMLDSA.TSBMLDSAParams);
            // Parameters are applied through SetKeyProp first. Any key parts they carry are
            // released a few lines later, so only settings such as the OID or the strict flag
            // persist.
            if (parameters != null)
            {
                int count = parameters.Count;
                for (int i = 0; i < count; i++)
                    SetKeyProp(parameters.get_OIDs(i), parameters[i]);
            }

            SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSeed, true);
            this.FValidityChecked = false;
            this.FValid = false;
            bool usePlatformGeneration;
            if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
            {
                SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
                // Platform generation is used only when the provider option requests it and either
                // the platform can generate, or falling back to the built-in generator is
                // disabled.
                usePlatformGeneration = options.UsePlatformKeyGeneration && (!this.IsPlatformKeyGenerationUnavailable() || !options.RollbackToBuiltInKeyGeneration);
            }
            else
                usePlatformGeneration = false;
            int mode;
            // An identifier of 0 relies on an OID already set, for example one passed in the
            // parameters above. With no OID set, the empty key arrays make GetParamsMode return
            // -1.
            if (algorithm == 0)
                mode = this.GetParamsMode();
            else if (algorithm == 10496 || algorithm == 20480)
            {
                // Each pair of accepted identifiers selects one parameter set and also fixes the
                // OID to the plain, non-hash variant, replacing any OID given in the parameters.
                mode = 2;
                this.FAlgorithmOID = SBConstants.__Global.SB_OID_MLDSA_44;
            }
            else if (algorithm == 15616 || algorithm == 32256)
            {
                mode = 3;
                this.FAlgorithmOID = SBConstants.__Global.SB_OID_MLDSA_65;
            }
            else if (algorithm == 20736 || algorithm == 39168)
            {
                mode = 5;
                this.FAlgorithmOID = SBConstants.__Global.SB_OID_MLDSA_87;
            }
            else
                mode = -1;
            // An unknown identifier, or 0 with no usable OID, aborts before any buffer is sized.
            if (mode < 0)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
            // The buffers are sized before the call because the key generation routines fill
            // caller-provided arrays.
            SBMLDSA.__Global.ML_DSA_ParamsInit(ref mldsaParams, mode);
            SBUtils.__Global.SetLength(ref this.FPublicKey, mldsaParams.PublicKeyLength);
            SBUtils.__Global.SetLength(ref this.FSecretKey, mldsaParams.SecretKeyLength);
            SBUtils.__Global.SetLength(ref this.FSeed, 32);
            if (usePlatformGeneration)
                this.ExternalGenerate(mldsaParams, ref this.FPublicKey, ref this.FSecretKey, ref this.FSeed);
            else
                SBMLDSA.__Global.ML_DSA_KeyGen(mldsaParams, this.FPublicKey, this.FSecretKey, this.FSeed);
        }

        /// <summary>
        /// Accepts only the three known public key sizes and copies the given range. The OID and
        /// any other parts are left as they were.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int offset, int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            // The cache is reset before the size check, so even a rejected import forces the next
            // validity query to recompute.
            this.FValidityChecked = false;
            this.FValid = false;

            if (size != 1312 && size != 1952 && size != 2592)
                throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
            this.FPublicKey = SBBufferUtils.__Global.CloneArrayPtr(buffer, offset, size);
        }

        /// <summary>
        /// Uses the query-then-copy convention: called with size 0, it only reports the needed
        /// length, and with a nonzero size it copies the key and sets size to the actual length.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            // A missing public key is derived first, so a key holding only a seed or a secret key
            // can still export one.
            if ((this.FPublicKey?.Length ?? 0) == 0)
                this.CompleteKeyMaterial();
            int publicKeyLength = this.FPublicKey?.Length ?? 0;
            // When derivation fails, the length is 0, and a caller passing size 0 learns that
            // nothing can be exported.
            if (size == 0)
                size = publicKeyLength;
            else
            {
                if (size < publicKeyLength)
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = publicKeyLength;
                SBBufferUtils.__Global.SBMove(this.FPublicKey, 0, buffer, offset, size);
            }
        }

        /// <summary>
        /// Writes the secret in the layout from FSecretKeyFormat, adjusted to the material present,
        /// and uses the same query-then-copy size convention as ExportPublic.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int offset, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            MLDSASecretKeyFormat format = this.FSecretKeyFormat;
            int secretKeyLength = this.FSecretKey?.Length ?? 0;
            int seedLength = this.FSeed?.Length ?? 0;

            // The requested layout falls back when its material is missing. For example, Both
            // without a 32-byte seed becomes Expanded, and Expanded or Raw without a secret key
            // becomes Seed.
            if (format == MLDSASecretKeyFormat.Both)
            {
                if (seedLength != 32)
                    format = MLDSASecretKeyFormat.Expanded;
                else if (secretKeyLength == 0)
                    format = MLDSASecretKeyFormat.Seed;
            }
            else if (format == MLDSASecretKeyFormat.Expanded || format == MLDSASecretKeyFormat.Raw)
            {
                if (secretKeyLength == 0)
                    format = MLDSASecretKeyFormat.Seed;
            }
            else if (format == MLDSASecretKeyFormat.Seed)
            {
                if (seedLength != 32)
                    format = MLDSASecretKeyFormat.Expanded;
            }

            int required;
            // Sizes: Both is secret + 42 (2560 + 42 = 2602 for the 2560-byte key), Seed is 34,
            // Expanded is secret + 4 (2564), and Raw is the secret alone. A layout whose material
            // is still missing after the fallback needs 0 bytes.
            if (format == MLDSASecretKeyFormat.Both)
                required = secretKeyLength + 4 + 2 + 32 + 4;
            else if (format == MLDSASecretKeyFormat.Seed && seedLength == 32)
                required = 34;
            else if (format == MLDSASecretKeyFormat.Expanded && secretKeyLength > 0)
                required = secretKeyLength + 4;
            else if (format == MLDSASecretKeyFormat.Raw && secretKeyLength > 0)
                required = secretKeyLength;
            else
                required = 0;

            // Any total above 32767 is reported as 0, so nothing is written.
            if (required > 32767)
                required = 0;
            if (size == 0)
                size = required;
            else
            {
                if (size < required)
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = required;
                // Both layout: a 4-byte outer header whose last two bytes hold the big-endian
                // length of what follows (2602 - 4 = 2598), then the 34-byte seed element, then
                // the secret element with its own 4-byte header.
                if (format == MLDSASecretKeyFormat.Both)
                {
                    int position = offset;
                    buffer[position + 0] = 48;
                    buffer[position + 1] = 130;
                    // The length is split into high and low bytes. For example, 2598 is written as
                    // 10 and 38, since 10 * 256 + 38 = 2598.
                    buffer[position + 2] = (byte) ((required - 4) >> 8);
                    buffer[position + 3] = (byte) ((required - 4) & 255);
                    position = position + 4;
                    buffer[position + 0] = 4;
                    buffer[position + 1] = 32;
                    SBBufferUtils.__Global.SBMove(this.FSeed, 0, buffer, position + 2, 32);
                    // This skips the 2-byte seed header and the 32 seed bytes, so the secret
                    // element starts 38 bytes after offset.
                    position = position + 34;
                    buffer[position + 0] = 4;
                    buffer[position + 1] = 130;
                    buffer[position + 2] = (byte) (secretKeyLength >> 8);
                    buffer[position + 3] = (byte) (secretKeyLength & 255);
                    SBBufferUtils.__Global.SBMove(this.FSecretKey, 0, buffer, position + 4, secretKeyLength);
                }
                else if (format == MLDSASecretKeyFormat.Seed && seedLength == 32)
                {
                    // Seed layout: a 2-byte header (tag 128, length 32) followed by the 32 seed
                    // bytes, for 34 bytes in total.
                    buffer[offset + 0] = 128;
                    buffer[offset + 1] = 32;
                    SBBufferUtils.__Global.SBMove(this.FSeed, 0, buffer, offset + 2, 32);
                }
                else if (format == MLDSASecretKeyFormat.Expanded && secretKeyLength > 0)
                {
                    // Expanded layout: the same 4-byte header as the inner secret element of Both,
                    // followed by the secret key bytes.
                    buffer[offset + 0] = 4;
                    buffer[offset + 1] = 130;
                    buffer[offset + 2] = (byte) (secretKeyLength >> 8);
                    buffer[offset + 3] = (byte) (secretKeyLength & 255);
                    SBBufferUtils.__Global.SBMove(this.FSecretKey, 0, buffer, offset + 4, secretKeyLength);
                }
                else if (format == MLDSASecretKeyFormat.Raw && secretKeyLength > 0)
                {
                    // Raw layout: the secret key bytes with no header at all.
                    SBBufferUtils.__Global.SBMove(this.FSecretKey, 0, buffer, offset, secretKeyLength);
                }
            }
        }

        /// <summary>
        /// Copies every key array into a new key on the same provider, together with the cached
        /// verdict, so the clone needs no fresh validation.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            TElBuiltInMLDSACryptoKey result = new TElBuiltInMLDSACryptoKey(FCryptoProvider);
            result.FStrictValidation = this.FStrictValidation;
            result.FAlgorithmOID = SBBufferUtils.__Global.CloneArray(this.FAlgorithmOID);
            result.FPublicKey = SBBufferUtils.__Global.CloneArray(this.FPublicKey);
            result.FSecretKey = SBBufferUtils.__Global.CloneArray(this.FSecretKey);
            result.FSeed = SBBufferUtils.__Global.CloneArray(this.FSeed);
            result.FValidityChecked = this.FValidityChecked;
            result.FValid = this.FValid;
            return result;
        }

        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            // The public key is derived on the clone before its secret parts are cleared, since a
            // key holding only a seed or a secret key would otherwise end up empty.
            SBCryptoProv.TElCustomCryptoKey result = Clone(parameters);
            if (((result as TElBuiltInMLDSACryptoKey).FPublicKey?.Length ?? 0) == 0)
                (result as TElBuiltInMLDSACryptoKey).CompleteKeyMaterial();
            (result as TElBuiltInMLDSACryptoKey).ClearSecret();
            return result;
        }

        /// <summary>
        /// Only the public key is dropped. The secret parts stay, so CompleteKeyMaterial can derive
        /// the public key again later.
        /// </summary>
        public override void ClearPublic()
        {
            SBUtils.__Global.ReleaseArray(ref this.FPublicKey, true);
            this.FValidityChecked = false;
            this.FValid = false;
        }

        /// <summary>
        /// The seed goes along with the secret key, because keeping it would let the secret key be
        /// regenerated.
        /// </summary>
        public override void ClearSecret()
        {
            SBUtils.__Global.ReleaseArray(ref this.FSecretKey, true);
            SBUtils.__Global.ReleaseArray(ref this.FSeed, true);
            this.FValidityChecked = false;
            this.FValid = false;
        }

        /// <summary>
        /// A non-empty defaultValue is returned as a copy when the property is unknown to this
        /// class or holds nothing. Otherwise an empty array is returned.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null)
        {
            byte[] result;

            if ((defaultValue?.Length ?? 0) > 0)
                result = SBBufferUtils.__Global.CloneArray(defaultValue);
            else
                result = SBUtils.__Global.EmptyArray();
            // The strict validation flag is always answered from the field, whatever the default.
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_STRICT_VALIDATION))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(this.FStrictValidation);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_ALGORITHM_OID))
            {
                if ((this.FAlgorithmOID?.Length ?? 0) > 0)
                    result = SBBufferUtils.__Global.CloneArray(this.FAlgorithmOID);
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY))
            {
                // Public and secret key requests derive missing material first, so a seed-only key
                // can still report both keys.
                if ((this.FPublicKey?.Length ?? 0) == 0)
                    this.CompleteKeyMaterial();
                if ((this.FPublicKey?.Length ?? 0) > 0)
                    result = SBBufferUtils.__Global.CloneArray(this.FPublicKey);
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY))
            {
                if ((this.FSecretKey?.Length ?? 0) == 0)
                    this.CompleteKeyMaterial();
                if ((this.FSecretKey?.Length ?? 0) > 0)
                    result = SBBufferUtils.__Global.CloneArray(this.FSecretKey);
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SEED))
            {
                // The seed is returned as stored, with no derivation and no length check.
                if ((this.FSeed?.Length ?? 0) > 0)
                    result = SBBufferUtils.__Global.CloneArray(this.FSeed);
            }
            else
                result = base.GetKeyProp(propId, defaultValue);
            return result;
        }

        /// <summary>
        /// Stores copies of the supplied values without checking their lengths. Sizes and
        /// consistency are checked later, in GetIsValid.
        /// </summary>
        public override void SetKeyProp(byte[] propId, byte[] value)
        {
            // Every property change drops the cached verdict, including unrelated base-class
            // properties.
            this.FValidityChecked = false;
            this.FValid = false;
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_STRICT_VALIDATION))
            {
                // Missing or unreadable values read as false through the default passed to
                // GetBoolFromBuffer.
                bool strictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                if (strictValidation && !this.FStrictValidation)
                {
                    this.FValidityChecked = false;
                    this.FValid = false;
                }

                this.FStrictValidation = strictValidation;
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_ALGORITHM_OID))
                this.FAlgorithmOID = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY))
                this.FPublicKey = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY))
                this.FSecretKey = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SEED))
                this.FSeed = SBBufferUtils.__Global.CloneArray(value);
            else
                base.SetKeyProp(propId, value);
        }

        public override bool AsyncOperationFinished()
        {
            return false;
        }

        /// <summary>
        /// Equality needs the same algorithm and identical public keys, and also identical secret
        /// keys unless publicOnly is set. Missing parts
        /// are first derived locally. The other key's parts come through GetKeyProp, so it may
        /// derive them as well.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
        {
            // The buffer holds whatever the other key returns from GetKeyProp, and it is released
            // in the finally block whatever the outcome.
            byte[] otherValue = null;
            bool result = false;
            try
            {
                if (this.Algorithm != key.Algorithm)
                    return false;

                // Both parts are derived when either is missing, since the secret comparison below
                // may need a key that exists only as a seed.
                if ((this.FPublicKey?.Length ?? 0) == 0 || (this.FSecretKey?.Length ?? 0) == 0)
                    this.CompleteKeyMaterial();
                otherValue = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY, null);
                int publicKeyLength = this.FPublicKey?.Length ?? 0;
                // Lengths are compared first, so an empty or differently sized key from the other
                // side yields false without a byte comparison.
                if (publicKeyLength == (otherValue?.Length ?? 0))
                    result = SBBufferUtils.__Global.CompareMem(this.FPublicKey, 0, otherValue, 0, publicKeyLength);
                else
                    result = false;
                if (!publicOnly)
                {
                    otherValue = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY, null);
                    int secretKeyLength = this.FSecretKey?.Length ?? 0;
                    // A public key mismatch already makes the result false, so the secret
                    // comparison runs only when the public keys agreed.
                    if (result && secretKeyLength == (otherValue?.Length ?? 0))
                        result = SBBufferUtils.__Global.CompareMem(this.FSecretKey, 0, otherValue, 0, secretKeyLength);
                    else
                        result = false;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }

            return result;
        }

        /// <summary>
        /// A weaker test than Equals: two keys match when their algorithms agree and their public
        /// keys, derived if necessary, are byte-identical.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] otherValue = null;
            bool result = false;
            try
            {
                if (this.Algorithm != key.Algorithm)
                    return false;

                // Only the public key is derived here, since secret parts play no part in
                // matching.
                if ((this.FPublicKey?.Length ?? 0) == 0)
                    this.CompleteKeyMaterial();
                otherValue = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY, null);
                int publicKeyLength = this.FPublicKey?.Length ?? 0;
                if (publicKeyLength == (otherValue?.Length ?? 0))
                    result = SBBufferUtils.__Global.CompareMem(this.FPublicKey, 0, otherValue, 0, publicKeyLength);
                else
                    result = false;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }

            return result;
        }

        /// <summary>
        /// Always returns the shared KeyMetaClass singleton.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return KeyMetaClass.Instance;
        }

        /// <summary>
        /// Signs a fixed message with an empty context using the stored secret key, then verifies
        /// the signature with the stored public key. A signing failure throws instead of returning
        /// false.
        /// </summary>
        private bool TestKeyPair(SBMLDSA.TSBMLDSAParams parameters)
        {
            byte[] signature = null;
            byte[] data = SBUtils.__Global.BytesOfString("test-data@sample.example");
            // The signature buffer is sized to the parameter set's maximum, and signing updates
            // signatureLength to the length actually used by the verify call.
            SBUtils.__Global.SetLength(ref signature, parameters.SignatureLength);
            int signatureLength = signature?.Length ?? 0;
            int dataLength = data?.Length ?? 0;

            if (!SBMLDSA.__Global.ML_DSA_Sign(parameters, signature, ref signatureLength, data, dataLength, SBUtils.__Global.EmptyArray(), 0, this.FSecretKey))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");

            return SBMLDSA.__Global.ML_DSA_Verify(parameters, signature, signatureLength, data, dataLength, SBUtils.__Global.EmptyArray(), 0, this.FPublicKey);
        }

        /// <summary>
        /// Performs the same sign-and-verify round trip for the path where CompleteKeyMaterial has
        /// just packed the public key from the secret key.
        /// </summary>
        private bool TestDerivedKeyPair(SBMLDSA.TSBMLDSAParams parameters)
        {
            byte[] signature = null;
            byte[] data = SBUtils.__Global.BytesOfString("test-data@sample.example");
            SBUtils.__Global.SetLength(ref signature, parameters.SignatureLength);
            int signatureLength = signature?.Length ?? 0;
            int dataLength = data?.Length ?? 0;

            if (!SBMLDSA.__Global.ML_DSA_Sign(parameters, signature, ref signatureLength, data, dataLength, SBUtils.__Global.EmptyArray(), 0, this.FSecretKey))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");

            return SBMLDSA.__Global.ML_DSA_Verify(parameters, signature, signatureLength, data, dataLength, SBUtils.__Global.EmptyArray(), 0, this.FPublicKey);
        }

        private bool IsPlatformKeyGenerationUnavailable()
        {
            return false;
        }

        private void ExternalGenerate(SBMLDSA.TSBMLDSAParams parameters, ref byte[] publicKey, ref byte[] secretKey, ref byte[] seed)
        {
            throw new SBBaseClasses.ESecureBlackboxError(88068, "Method not implemented for the active platform: TElBuiltInMLDSACryptoKey.ExternalGenerate()");
        }

        /// <summary>
        /// Factory that lets provider code create this key type from a provider and query the
        /// concrete type.
        /// </summary>
        public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            /// <summary>
            /// The single instance is built once in the static constructor and returned by
            /// GetMetaClass.
            /// </summary>
            internal static readonly KeyMetaClass Instance;

            static KeyMetaClass()
            {
                Instance = new KeyMetaClass();
            }

            public KeyMetaClass()
            {
            }

            public override Type get_ActualType()
            {
                return typeof(TElBuiltInMLDSACryptoKey);
            }

            /// <summary>
            /// Each call creates a new, reset key bound to the given provider.
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
            {
                return new TElBuiltInMLDSACryptoKey(provider);
            }
        }
    }
}
