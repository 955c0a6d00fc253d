/*
 * Holds an RSA key for a built-in crypto provider as its modulus, public exponent and private
 * exponent, together with encoded public and secret key blobs and padding settings (hash, MGF,
 * salt size, trailer field, label). Generate, ImportPublic and ImportSecret start from Reset, fill
 * the components, pass them through NormalizeComponents, set the public/secret flags, rebuild the
 * public blob where needed and then initialise the anti-timing parameters from the modulus and
 * public exponent. ExportPublic and ExportSecret hand the blobs back through a size-query
 * protocol, and GetKeyProp/SetKeyProp read and write the components and settings by property id. A
 * cached validity result is shared by GetIsValid and every method that changes the key, and a
 * nested metaclass lets the provider create instances.
 */
namespace talvilin {
    internal sealed class BuiltInRsaCryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Encoded private key exactly as imported or as produced by generation; it is not rebuilt
        /// from the components, so it stays empty for public-only keys.
        /// </summary>
        private byte[] secretKeyBlob;
        /// <summary>
        /// Encoded public key; rebuilt from modulus and public exponent by UpdatePublicKeyBlob,
        /// except after ImportPublic, where it is a verbatim copy of the input bytes.
        /// </summary>
        private byte[] publicKeyBlob;
        private byte[] modulus;
        private byte[] publicExponent;
        private byte[] privateExponent;
        private string keyTag;
        /// <summary>
        /// Copied by both clone methods and cleared by Reset, but read nowhere else in this class.
        /// </summary>
        private bool keyFlag;
        private byte[] strLabel;
        private int saltSize;
        private int hashAlgorithm;
        private int mgfAlgorithm;
        private int trailerField;
        private bool isSecret;
        private bool isPublic;
        private IDg keyFormat;
        /// <summary>
        /// Chooses the raw public-key encoding when no parameter forces the standard format; Reset
        /// leaves it alone, so it survives imports, generation and ClearPublic.
        /// </summary>
        private bool rawKey;
        /// <summary>
        /// validityChecked and validityResult cache the outcome of the secret-key check; every
        /// method that changes the key clears them so GetIsValid re-runs the check.
        /// </summary>
        private bool validityChecked;
        private bool validityResult;
        protected internal SBRSA.TElRSAAntiTimingParams antiTimingParams;

        /// <summary>
        /// Treats null as an empty buffer, so null and zero-length arrays behave the same
        /// everywhere in this class.
        /// </summary>
        private static int LengthOf(byte[] buffer)
        {
            if (buffer != null)
                return buffer.Length;
            return 0;
        }

        /// <summary>
        /// Lengths are compared first, so null against a zero-length array counts as equal (both
        /// length 0) and unequal lengths never reach CompareMem.
        /// </summary>
        private static bool SameContent(byte[] first, byte[] second)
        {
            if (LengthOf(first) != LengthOf(second))
                return false;
            return SBBufferUtils.__Global.CompareMem(first, 0, second, 0, LengthOf(first));
        }

        /// <summary>
        /// Two-pass encoding: the first call only reports the required size in size, the blob is
        /// resized to it, and the second call writes the encoding in the requested form and may
        /// shrink size again, hence the final trim.
        /// </summary>
        private void UpdatePublicKeyBlob(bool raw)
        {
            var size = 0;
            SBRSA.__Global.EncodePublicKey(modulus, publicExponent, (byte[])(SBConstants.__Global.SB_OID_RSAENCRYPTION), ref publicKeyBlob, ref size, false);
            SBUtils.__Global.SetLength(ref publicKeyBlob, size);
            // Only the result of this second call is checked; a failure here throws and leaves
            // publicKeyBlob resized but unfilled.
            if (!SBRSA.__Global.EncodePublicKey(modulus, publicExponent, (byte[])(SBConstants.__Global.SB_OID_RSAENCRYPTION), ref publicKeyBlob, ref size, raw))
                throw new SBCryptoProv.EElCryptoKeyError(88094, "Primitive operation failed");
            SBUtils.__Global.SetLength(ref publicKeyBlob, size);
        }

        /// <summary>
        /// Called after every import and after generation, before the public blob is rebuilt and
        /// the anti-timing parameters are initialised, so both work from the processed values.
        /// </summary>
        private void NormalizeComponents()
        {
            modulus = SBCryptoProvBuiltInPKI.__Global.A(modulus);
            publicExponent = SBCryptoProvBuiltInPKI.__Global.A(publicExponent);
            // An empty private exponent, as after ImportPublic, is left untouched rather than
            // passed on.
            if (LengthOf(privateExponent) > 0)
                privateExponent = SBCryptoProvBuiltInPKI.__Global.A(privateExponent);
        }

        protected internal override bool GetIsPublic() => isPublic;
        protected internal override bool GetIsSecret() => isSecret;
        protected internal override bool GetIsExportable() => true;
        protected internal override bool GetIsPersistent() => false;
        /// <summary>
        /// Public-only keys always report valid; for a secret key the check runs once and its
        /// result is reused until Reset, ClearSecret or SetKeyProp clears the cache.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            bool result;
            if (isSecret)
            {
                if (validityChecked)
                    result = validityResult;
                else
                {
                    result = SBRSA.__Global.IsValidKey(secretKeyBlob);
                    validityResult = result;
                    validityChecked = true;
                }
            }
            else
                result = true;

            return result;
        }

        protected internal override int GetAlgorithm() => 29697;
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() => null;
        /// <summary>
        /// Must run after any change to modulus or public exponent; every method in this class that
        /// changes either one calls it afterwards.
        /// </summary>
        protected internal void InitAntiTimingParams() => antiTimingParams.Init(modulus, publicExponent);
        public BuiltInRsaCryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
        {
            // The anti-timing object has to exist before Reset runs, because Reset calls its Reset
            // method.
            antiTimingParams = new SBRSA.TElRSAAntiTimingParams();
            Reset();
            // Reset does not touch rawKey, so the constructor sets its starting value here.
            rawKey = false;
        }

        /// <summary>
        /// Releases every buffer and the anti-timing object before the base class tears down; the
        /// object goes through a local because FreeAndNil takes a ref object, and the field then
        /// receives the value FreeAndNil leaves in the local.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref secretKeyBlob);
            SBUtils.__Global.ReleaseArray(ref publicKeyBlob);
            SBUtils.__Global.ReleaseArray(ref modulus);
            SBUtils.__Global.ReleaseArray(ref publicExponent);
            SBUtils.__Global.ReleaseArray(ref privateExponent);
            SBUtils.__Global.ReleaseArray(ref strLabel);
            object paramsObject = antiTimingParams;
            SBUtils.__Global.FreeAndNil(ref paramsObject);
            antiTimingParams = (SBRSA.TElRSAAntiTimingParams)(paramsObject);
            base.Destroy();
        }

        /// <summary>
        /// Returns the key to an empty state: both flags false, all component and blob buffers at
        /// length zero, padding settings back to their fixed defaults, key format PKCS#8, the
        /// anti-timing state reset and the validity cache cleared; keyTag and rawKey keep their
        /// values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            isPublic = false;
            isSecret = false;
            SBUtils.__Global.SetLength(ref secretKeyBlob, 0);
            SBUtils.__Global.SetLength(ref publicKeyBlob, 0);
            SBUtils.__Global.SetLength(ref modulus, 0);
            SBUtils.__Global.SetLength(ref publicExponent, 0);
            SBUtils.__Global.SetLength(ref privateExponent, 0);
            keyFlag = false;
            hashAlgorithm = 28929;
            strLabel = SBUtils.__Global.EmptyArray();
            saltSize = 20;
            mgfAlgorithm = 513;
            trailerField = 1;
            keyFormat = IDg.RSAIUT_PKCS8;
            antiTimingParams.Reset();
            validityChecked = false;
            validityResult = false;
        }

        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null,
            object data = null)
        {
            // The size limit applies only when a provider is attached and its MaxPublicKeySize is
            // positive; with a limit of 4096, a request for 8192 bits throws here, before Reset,
            // so the current key is kept.
            if ((FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0) && bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            bool usePlatform;
            var builtInProvider = FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider;
            if (builtInProvider != null)
            {
                var options = builtInProvider.Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
                // Platform generation is used when enabled and either supported or rollback is
                // switched off; with the option on, no external support and rollback on, this is
                // false and the built-in generator runs instead.
                usePlatform = options.UsePlatformKeyGeneration &&
                              (SBRSA.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
            }
            else
                usePlatform = false;

            // The previous key is cleared only after the size check has passed.
            Reset();
            int modulusSize = 0;
            int publicExponentSize = 0;
            int privateExponentSize = 0;
            int secretKeySize = 0;
            // First pass: its return value is ignored and it is used only for the sizes it writes,
            // which size the buffers for the second pass.
            if (usePlatform)
                SBRSA.__Global.ExternalGenerate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize,
                                                (SBMath.TSBMathProgressFunc)null, null);
            else
                SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize,
                                        (SBMath.TSBMathProgressFunc)null, null);
            SBUtils.__Global.SetLength(ref modulus, modulusSize);
            SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
            SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
            SBUtils.__Global.SetLength(ref secretKeyBlob, secretKeySize);
            bool generated;
            // Second pass with buffers of the reported sizes; only this result decides whether
            // generation succeeded.
            if (usePlatform)
                generated = SBRSA.__Global.ExternalGenerate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize,
                                                            (SBMath.TSBMathProgressFunc)null, null);
            else
                generated = SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize,
                                                    (SBMath.TSBMathProgressFunc)null, null);
            if (!generated)
                throw new SBCryptoProv.EElCryptoProviderError(88095, "Key generation failed");
            // The sizes written by the second pass are the final lengths, so each buffer is
            // trimmed to them.
            SBUtils.__Global.SetLength(ref modulus, modulusSize);
            SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
            SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
            SBUtils.__Global.SetLength(ref secretKeyBlob, secretKeySize);
            NormalizeComponents();
            // A generated key carries both halves, so both flags are set and the public blob is
            // built in the standard, non-raw form.
            isSecret = true;
            isPublic = true;
            UpdatePublicKeyBlob(false);
            InitAntiTimingParams();
        }

        public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] algorithmOid = null;
            byte[] keyData = null;
            bool raw;
            // A true standard-format parameter forces the non-raw decoding; otherwise the key's
            // own rawKey setting chooses.
            if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT),
                                                            false))
                raw = false;
            else
                raw = rawKey;

            try
            {
                // Reset runs first, so a failed import leaves an empty key rather than the
                // previous one.
                Reset();
                var modulusSize = 0;
                var exponentSize = 0;
                keyData = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
                // First decode fills in the component sizes only; its return value is ignored.
                SBRSA.__Global.DecodePublicKey(keyData, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref algorithmOid, raw);
                // A decode that reports a zero length for either component is rejected before any
                // buffer is resized.
                if (modulusSize <= 0 || exponentSize <= 0)
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");

                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, exponentSize);
                if (!SBRSA.__Global.DecodePublicKey(keyData, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref algorithmOid, raw))
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");

                isPublic = true;
                // The public blob keeps the caller's input bytes unchanged, in whichever encoding
                // was decoded, rather than being re-encoded.
                SBUtils.__Global.SetLength(ref publicKeyBlob, count);
                SBBufferUtils.__Global.SBMove(keyData, 0, publicKeyBlob, 0, LengthOf(publicKeyBlob));
                NormalizeComponents();
                InitAntiTimingParams();
            }
            finally
            {
                // The finally block releases the cloned input and the decoded algorithm OID
                // whether decoding succeeded or threw.
                SBUtils.__Global.ReleaseArray(ref algorithmOid);
                SBUtils.__Global.ReleaseArray(ref keyData);
            }
        }

        public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] keyData = null;
            try
            {
                // Same two-pass decode as ImportPublic, but all three components must come out
                // non-empty and the input is always decoded in one format, since no raw flag is
                // passed.
                Reset();
                var modulusSize = 0;
                var publicExponentSize = 0;
                var privateExponentSize = 0;
                keyData = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
                SBRSA.__Global.DecodePrivateKey(keyData, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize);
                if (modulusSize <= 0 || publicExponentSize <= 0 || privateExponentSize <= 0)
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");

                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                if (!SBRSA.__Global.DecodePrivateKey(keyData, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize))
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");

                // A secret key also counts as public; the secret blob keeps the caller's bytes,
                // while the public blob is re-encoded in non-raw form from the decoded components.
                isPublic = true;
                isSecret = true;
                SBUtils.__Global.SetLength(ref secretKeyBlob, count);
                SBBufferUtils.__Global.SBMove(keyData, 0, secretKeyBlob, 0, LengthOf(secretKeyBlob));
                NormalizeComponents();
                UpdatePublicKeyBlob(false);
                InitAntiTimingParams();
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref keyData);
            }
        }

        /// <summary>
        /// The public blob is rebuilt on every call in the form chosen by the parameters, so the
        /// export always reflects the current modulus and exponent.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            bool raw;
            if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT),
                                                            false))
                raw = false;
            else
                raw = rawKey;

            UpdatePublicKeyBlob(raw);
            // Passing size 0 is a query: only the required length is returned and buffer is not
            // touched.
            if (size == 0)
                size = LengthOf(publicKeyBlob);
            else
            {
                // A larger buffer is accepted and size is lowered to the bytes written; with a
                // 294-byte blob and size 512, 294 bytes are copied and size becomes 294.
                if (size < LengthOf(publicKeyBlob))
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");

                size = LengthOf(publicKeyBlob);
                SBBufferUtils.__Global.SBMove(publicKeyBlob, 0, buffer, startIndex, size);
            }
        }

        /// <summary>
        /// Same size-query protocol as ExportPublic but returns the stored secret blob as is; for a
        /// public-only key its length is 0, so a query reports 0.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            if (size == 0)
                size = LengthOf(secretKeyBlob);
            else
            {
                if (size < LengthOf(secretKeyBlob))
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");

                size = LengthOf(secretKeyBlob);
                SBBufferUtils.__Global.SBMove(secretKeyBlob, 0, buffer, startIndex, size);
            }
        }

        /// <summary>
        /// Produces an independent copy: each buffer is cloned rather than shared, and the scalar
        /// settings are copied across.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            var copy = new BuiltInRsaCryptoKey(FCryptoProvider);
            copy.secretKeyBlob = SBBufferUtils.__Global.CloneArray(secretKeyBlob);
            copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
            copy.modulus = SBBufferUtils.__Global.CloneArray(modulus);
            copy.publicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
            copy.privateExponent = SBBufferUtils.__Global.CloneArray(privateExponent);
            copy.keyTag = keyTag;
            copy.keyFlag = keyFlag;
            copy.strLabel = SBBufferUtils.__Global.CloneArray(strLabel);
            copy.saltSize = saltSize;
            copy.hashAlgorithm = hashAlgorithm;
            copy.mgfAlgorithm = mgfAlgorithm;
            copy.trailerField = trailerField;
            copy.isPublic = isPublic;
            copy.isSecret = isSecret;
            copy.keyFormat = keyFormat;
            copy.rawKey = rawKey;
            // The cloned public blob is replaced by a fresh non-raw encoding of the copied
            // components.
            copy.UpdatePublicKeyBlob(false);
            copy.InitAntiTimingParams();
            // The validity cache is copied last because the constructor's Reset cleared it; the
            // copy can reuse the source's result without re-running the check.
            copy.validityChecked = validityChecked;
            copy.validityResult = validityResult;
            return copy;
        }

        /// <summary>
        /// Copies only the public part: the secret blob and private exponent stay empty and
        /// isSecret is false, so GetIsValid on the copy returns true without a check.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            var copy = new BuiltInRsaCryptoKey(FCryptoProvider);
            copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
            copy.modulus = SBBufferUtils.__Global.CloneArray(modulus);
            copy.publicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
            copy.keyTag = keyTag;
            copy.keyFlag = keyFlag;
            copy.strLabel = SBBufferUtils.__Global.CloneArray(strLabel);
            copy.saltSize = saltSize;
            copy.hashAlgorithm = hashAlgorithm;
            copy.mgfAlgorithm = mgfAlgorithm;
            copy.trailerField = trailerField;
            copy.isPublic = isPublic;
            copy.isSecret = false;
            copy.keyFormat = keyFormat;
            copy.rawKey = rawKey;
            copy.UpdatePublicKeyBlob(false);
            copy.InitAntiTimingParams();
            return copy;
        }

        /// <summary>
        /// Clearing the public part clears everything, the secret part included, because Reset
        /// empties all components.
        /// </summary>
        public override void ClearPublic() => Reset();
        /// <summary>
        /// Drops only the private half; modulus, public exponent and the public blob remain usable
        /// and the validity cache is cleared.
        /// </summary>
        public override void ClearSecret()
        {
            SBUtils.__Global.SetLength(ref secretKeyBlob, 0);
            privateExponent = SBUtils.__Global.EmptyArray();
            isSecret = false;
            validityChecked = false;
            validityResult = false;
        }

        /// <summary>
        /// Property ids are matched by content; numeric components and the label come back as
        /// copies, so callers cannot change the key's buffers, and ids not handled here fall
        /// through to the base class.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null)
        {
            byte[] result;
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
                switch (keyFormat)
                {
                    case IDg.RSAIUT_PKCS8:
                        result = (byte[])(SBCryptoProvBuiltInPKI.__Global.m);
                        break;
                    case IDg.RSAIUT_SSLeay:
                        result = (byte[])(SBCryptoProvBuiltInPKI.__Global.gzb);
                        break;
                    case IDg.RSAIUT_SGC:
                        result = (byte[])(SBCryptoProvBuiltInPKI.__Global.t);
                        break;
                    // A key format outside the three known values yields an empty array instead of
                    // an error.
                    default:
                        result = SBUtils.__Global.EmptyArray();
                        break;
                }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                result = SBConstants.__Global.GetOIDByHashAlgorithm(hashAlgorithm);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
                result = SBConstants.__Global.GetOIDByAlgorithm(mgfAlgorithm);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(trailerField);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(saltSize);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
                result = SBBufferUtils.__Global.CloneArray(strLabel);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(rawKey);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
                result = SBBufferUtils.__Global.CloneArray(modulus);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
                result = SBBufferUtils.__Global.CloneArray(publicExponent);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
                result = SBBufferUtils.__Global.CloneArray(privateExponent);
            else
                result = base.GetKeyProp(propId, defaultValue);

            return result;
        }

        public override void SetKeyProp(byte[] propId, byte[] value)
        {
            // The cache is cleared on every call, even for settings that do not affect validity.
            validityChecked = false;
            validityResult = false;
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
            {
                if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.m))
                    keyFormat = IDg.RSAIUT_PKCS8;
                else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.gzb))
                    keyFormat = IDg.RSAIUT_SSLeay;
                else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.t))
                    keyFormat = IDg.RSAIUT_SGC;
                else
                    keyFormat = IDg.RSAIUT_PKCS8;
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
                mgfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
                trailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
                saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
                strLabel = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
                rawKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
            {
                // Setting the modulus recomputes isPublic, so the key becomes public once both
                // modulus and exponent are present, and the blob is re-encoded in the key's
                // current raw/non-raw form.
                modulus = SBBufferUtils.__Global.CloneArray(value);
                isPublic = LengthOf(modulus) > 0 && LengthOf(publicExponent) > 0;
                UpdatePublicKeyBlob(rawKey);
                InitAntiTimingParams();
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
            {
                // Mirrors the modulus branch, so modulus and exponent can be set in either order.
                publicExponent = SBBufferUtils.__Global.CloneArray(value);
                isPublic = LengthOf(modulus) > 0 && LengthOf(publicExponent) > 0;
                UpdatePublicKeyBlob(rawKey);
                InitAntiTimingParams();
            }
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
            {
                // Only isSecret is recomputed, requiring all three components; secretKeyBlob is
                // left as it is, so ExportSecret still returns the last imported or generated
                // blob.
                privateExponent = SBBufferUtils.__Global.CloneArray(value);
                isSecret = LengthOf(modulus) > 0 && LengthOf(publicExponent) > 0 && LengthOf(privateExponent) > 0;
            }
            else
                base.SetKeyProp(propId, value);
        }

        public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] otherValue = null;
            try
            {
                // Keys of different algorithm ids are unequal before any property is read.
                if (Algorithm != source.Algorithm)
                    return false;

                // Keys are equal only when MGF algorithm and key format match as well as the numeric
                // components, the private exponent included unless publicOnly is set; two
                // public-only keys compare equal on empty private exponents.
                bool result = SBBufferUtils.__Global.CompareContent(
                    GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), (byte[])(null)),
                    source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), null)) &&
                    SBBufferUtils.__Global.CompareContent(
                        GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), (byte[])(null)),
                        source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), null));
                // The source's components are read through its GetKeyProp, so any key type
                // exposing the same properties can be compared; the first false result skips the
                // later SameContent checks.
                otherValue = source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_M), null);
                result = result && SameContent(modulus, otherValue);
                otherValue = source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_E), null);
                result = result && SameContent(publicExponent, otherValue);
                if (!publicOnly)
                {
                    otherValue = source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_D), null);
                    result = result && SameContent(privateExponent, otherValue);
                }
                return result;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }
        }

        /// <summary>
        /// Same comparison as Equals with publicOnly set: MGF algorithm, key format, modulus and
        /// public exponent, so a public-only key matches the full key it was taken from.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] otherValue = null;
            try
            {
                if (Algorithm != source.Algorithm)
                    return false;

                bool result = SBBufferUtils.__Global.CompareContent(
                                  GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), (byte[])(null)),
                                  source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM), null)) &&
                              SBBufferUtils.__Global.CompareContent(
                                  GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), (byte[])(null)),
                                  source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT), null));
                otherValue = source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_M), null);
                result = result && SameContent(modulus, otherValue);
                otherValue = source.GetKeyProp((byte[])(SBCryptoProv.__Global.SB_KEYPROP_RSA_E), null);
                result = result && SameContent(publicExponent, otherValue);
                return result;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }
        }

        /// <summary>
        /// Every instance reports the same shared metaclass object.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => BuiltInRsaCryptoKey.KeyMetaClass.Instance;
        public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            internal static readonly BuiltInRsaCryptoKey.KeyMetaClass Instance;
            static KeyMetaClass() => Instance = new BuiltInRsaCryptoKey.KeyMetaClass();
            public override System.Type get_ActualType() => typeof(BuiltInRsaCryptoKey);
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) => new BuiltInRsaCryptoKey(provider);
        }
    }
}
