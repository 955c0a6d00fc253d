/*
 * Holds an RSA key for the built-in crypto provider. The key is kept as separate modulus, public
 * exponent and private exponent arrays, alongside encoded public and secret key blobs and padding
 * settings such as key format, hash, MGF, salt size, trailer field and label. Keys arrive through
 * Generate, ImportPublic, ImportSecret or SetKeyProp, and each of these fills the component arrays
 * and sets the isPublic/isSecret flags. Most of these paths then rebuild the public blob and call
 * L, so that the anti-timing object b matches the current modulus and exponent. The SBRSA encode,
 * decode and generate routines are each called twice: first to learn buffer sizes, then to fill
 * buffers of those sizes.
 */
using SBRSA;
using System;
using SBConstants;
using SBCryptoProvider;
using SBCRL;
using SBTypes;
using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltInPKI;
using SBBufferUtils;
using SBX509;
using SBCryptoProvUtils;
using SBCertificate;
using SBAlgorithmIdentifier;
using SBPublicKeyAlgorithms;
using SBMath;
using SBCryptoProvBuiltIn;

namespace velsaNo
{
    /// <summary>
    /// RSA key object created by the built-in provider through the nested metaclass ik. It never
    /// belongs to a key container and is never persistent.
    /// </summary>
    sealed class JcP : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Encoded private key as decoded on import or produced by generation; ExportSecret returns
        /// it unchanged.
        /// </summary>
        private byte[] secretKeyBlob;
        /// <summary>
        /// Encoded public key. It is rebuilt from modulus and publicExponent by BuildPublicKeyBlob,
        /// except in ImportPublic, which stores the input bytes as given.
        /// </summary>
        private byte[] publicKeyBlob;
        private byte[] modulus;
        private byte[] publicExponent;
        private byte[] privateExponent;
        private string stringLabel;
        private bool usePss;
        private byte[] labelBytes;
        private int saltSize;
        private int hashAlgorithm;
        private int mgfAlgorithm;
        private int trailerField;
        /// <summary>
        /// isSecret and isPublic record which halves of the key are present. GetIsSecret,
        /// GetIsPublic and GetIsValid read them.
        /// </summary>
        private bool isSecret;
        private bool isPublic;
        private Jck keyFormat;
        /// <summary>
        /// Default for whether public keys are encoded raw. A true SB_KEYPROP_STD_FORMAT parameter
        /// on import or export overrides it to false.
        /// </summary>
        private bool rawKeyFormat;
        /// <summary>
        /// Cache for GetIsValid. Any operation that can change the key clears it, so the next check
        /// calls IsValidKey again.
        /// </summary>
        private bool validityChecked;
        private bool validityResult;
        /// <summary>
        /// Anti-timing parameters for the current modulus and public exponent. L re-initialises
        /// them whenever those components change.
        /// </summary>
        protected internal SBRSA.TElRSAAntiTimingParams b;
        /// <summary>
        /// The first EncodePublicKey call always uses non-raw format and its result is ignored.
        /// Only the size it reports is used to allocate publicKeyBlob. The second call encodes in
        /// the requested format, and the final SetLength trims the blob to the size that call
        /// actually wrote.
        /// </summary>
        private void BuildPublicKeyBlob(bool rawFormat)
        {
            int size = 0;
            SBRSA.__Global.EncodePublicKey(modulus, publicExponent, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref publicKeyBlob, ref size, false);
            SBUtils.__Global.SetLength(ref publicKeyBlob, size);
            if (!SBRSA.__Global.EncodePublicKey(modulus, publicExponent, (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION, ref publicKeyBlob, ref size, rawFormat))
                throw new SBCryptoProv.EElCryptoKeyError(88094, "Primitive operation failed");
            SBUtils.__Global.SetLength(ref publicKeyBlob, size);
        }
        /// <summary>
        /// Passes each component through SBCryptoProvBuiltInPKI's `a` and stores the result. The
        /// private exponent is skipped when it is null or empty, so public-only keys keep an empty
        /// array.
        /// </summary>
        private void TrimKeyComponents()
        {
            modulus = SBCryptoProvBuiltInPKI.__Global.a(modulus);
            publicExponent = SBCryptoProvBuiltInPKI.__Global.a(publicExponent);
            if ((((privateExponent == null)) ? (0) : (privateExponent.Length)) > 0)
                privateExponent = SBCryptoProvBuiltInPKI.__Global.a(privateExponent);
        }
        protected internal override bool GetIsPublic() { return isPublic; }
        protected internal override bool GetIsSecret() { return isSecret; }
        protected internal override bool GetIsExportable() { return true; }
        protected internal override bool GetIsPersistent() { return false; }
        /// <summary>
        /// Only secret keys are checked, with IsValidKey run against secretKeyBlob. Public-only
        /// keys always report valid. The result is cached until Reset, ClearSecret or SetKeyProp
        /// clears validityChecked.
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
        protected internal override int GetAlgorithm() { return 29697; }
        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() { return null; }
        /// <summary>
        /// Must run after modulus or publicExponent change, so that b works from the same values
        /// the key holds.
        /// </summary>
        protected internal void L() { b.Init(modulus, publicExponent); }
        /// <summary>
        /// b must exist before Reset runs, because Reset calls b.Reset.
        /// </summary>
        public JcP(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
        {
            b = new SBRSA.TElRSAAntiTimingParams();
            Reset();
            rawKeyFormat = false;
        }
        /// <summary>
        /// FreeAndNil takes its argument by ref as object, so b goes through an object local and
        /// the nulled value is written back. A C# ref argument cannot be passed as a differently
        /// typed field.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref secretKeyBlob);
            SBUtils.__Global.ReleaseArray(ref publicKeyBlob);
            SBUtils.__Global.ReleaseArray(ref modulus);
            SBUtils.__Global.ReleaseArray(ref publicExponent);
            SBUtils.__Global.ReleaseArray(ref privateExponent);
            SBUtils.__Global.ReleaseArray(ref labelBytes);
            object antiTiming = b;
            SBUtils.__Global.FreeAndNil(ref antiTiming);
            b = (SBRSA.TElRSAAntiTimingParams)antiTiming;
            base.Destroy();
        }
        /// <summary>
        /// Clears all key material and flags and restores the padding defaults, with PKCS#1 as the
        /// key format. It leaves rawKeyFormat and stringLabel untouched. ClearPublic and every
        /// import or generate call go through it.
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
            usePss = false;
            hashAlgorithm = 28929;
            labelBytes = SBUtils.__Global.EmptyArray();
            // Default salt size of 0x14, which is 20.
            saltSize = 0x14;
            mgfAlgorithm = 513;
            trailerField = 1;
            keyFormat = Jck.Pkcs1;
            b.Reset();
            validityChecked = false;
            validityResult = false;
        }
        /// <summary>
        /// Builds a fresh key pair of the given bit length, discarding any earlier key through
        /// Reset. The parameters, progressFunc and data arguments are not passed on to the
        /// generator.
        /// </summary>
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
        {
            // A MaxPublicKeySize of 0 or less means no limit. With a limit of 4096, a request for
            // 8192 bits throws, while 4096 bits passes.
            if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            bool usePlatformGeneration;
            if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
            {
                SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions options = (FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions;
                // Platform generation is used only when the options ask for it and either the
                // platform supports it or rollback to built-in generation is off. For example,
                // with UsePlatformKeyGeneration true, ExternalGenerationSupported false and
                // RollbackToBuiltInKeyGeneration true, the built-in generator is chosen. Providers
                // that are not TElBuiltInCryptoProvider always use the built-in generator.
                usePlatformGeneration = options.UsePlatformKeyGeneration &&
                    (SBRSA.__Global.ExternalGenerationSupported() || !options.RollbackToBuiltInKeyGeneration);
            }
            else
                usePlatformGeneration = false;
            Reset();
            int modulusSize = 0;
            int publicExponentSize = 0;
            int privateExponentSize = 0;
            int secretKeySize = 0;
            // Size-query pass: its result is ignored, and only the four sizes it reports are used
            // to allocate the buffers.
            if (usePlatformGeneration)
                SBRSA.__Global.ExternalGenerate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize, (SBMath.TSBMathProgressFunc)null, null); else
                SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize, (SBMath.TSBMathProgressFunc)null, null);
            SBUtils.__Global.SetLength(ref modulus, modulusSize);
            SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
            SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
            SBUtils.__Global.SetLength(ref secretKeyBlob, secretKeySize);
            bool generated;
            // The second pass fills the allocated buffers, and its result decides success.
            if (usePlatformGeneration)
                generated = SBRSA.__Global.ExternalGenerate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize, (SBMath.TSBMathProgressFunc)null, null); else
                generated = SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref secretKeyBlob, ref secretKeySize, (SBMath.TSBMathProgressFunc)null, null);
            if (!generated)
                throw new SBCryptoProv.EElCryptoProviderError(88095, "Key generation failed");
            // Trims each array to the size the second pass actually reported.
            SBUtils.__Global.SetLength(ref modulus, modulusSize);
            SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
            SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
            SBUtils.__Global.SetLength(ref secretKeyBlob, secretKeySize);
            TrimKeyComponents();
            isSecret = true;
            isPublic = true;
            // The public blob is always built in non-raw format here, whatever rawKeyFormat says.
            BuildPublicKeyBlob(false);
            L();
        }
        /// <summary>
        /// Loads a public key from count bytes of buffer starting at startIndex. Any previous key,
        /// including a secret part, is cleared first.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] algorithmParams = null;
            bool rawFormat;
            // A true STD_FORMAT parameter forces non-raw decoding. Otherwise the key's own
            // rawKeyFormat setting decides.
            if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                rawFormat = false; else
                rawFormat = rawKeyFormat;
            int modulusSize, exponentSize;
            byte[] data = null;
            try
            {
                Reset();
                modulusSize = 0;
                exponentSize = 0;
                data = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
                // Size-query pass: it is used only to learn the component sizes. A zero size for
                // either component means the input could not be parsed.
                SBRSA.__Global.DecodePublicKey(data, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref algorithmParams, rawFormat);
                if (modulusSize <= 0 || exponentSize <= 0)
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, exponentSize);
                if (SBRSA.__Global.DecodePublicKey(data, ref modulus, ref modulusSize, ref publicExponent, ref exponentSize, ref algorithmParams, rawFormat))
                {
                    isPublic = true;
                    // publicKeyBlob keeps the caller's input bytes in their original encoding
                    // rather than a re-encoded form.
                    SBUtils.__Global.SetLength(ref publicKeyBlob, count);
                    SBBufferUtils.__Global.SBMove(data, 0, publicKeyBlob, 0, (((publicKeyBlob == null)) ? (0) : (publicKeyBlob.Length)));
                    TrimKeyComponents();
                    L();
                }
                else
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid public key");
            }
            finally
            {
                // algorithmParams returned by the decoder is discarded, and the temporary copy of
                // the input is released even when decoding throws.
                SBUtils.__Global.ReleaseArray(ref algorithmParams);
                SBUtils.__Global.ReleaseArray(ref data);
            }
        }
        /// <summary>
        /// Loads a private key, which also makes the key public, from count bytes of buffer
        /// starting at startIndex. All three components must decode to non-zero sizes.
        /// </summary>
        public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
        {
            int modulusSize, publicExponentSize, privateExponentSize;
            byte[] data = null;
            try
            {
                Reset();
                modulusSize = 0;
                publicExponentSize = 0;
                privateExponentSize = 0;
                data = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
                // Size-query pass. A zero size for the modulus or either exponent rejects the
                // input before any buffer is allocated.
                SBRSA.__Global.DecodePrivateKey(data, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize);
                if (modulusSize <= 0 || publicExponentSize <= 0 || privateExponentSize <= 0)
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                if (SBRSA.__Global.DecodePrivateKey(data, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize))
                {
                    isPublic = true;
                    isSecret = true;
                    // The secret blob stores the input bytes as given, while the public blob is
                    // then built from the decoded components.
                    SBUtils.__Global.SetLength(ref secretKeyBlob, count);
                    SBBufferUtils.__Global.SBMove(data, 0, secretKeyBlob, 0, (((secretKeyBlob == null)) ? (0) : (secretKeyBlob.Length)));
                    TrimKeyComponents();
                    BuildPublicKeyBlob(false);
                    L();
                }
                else
                    throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref data);
            }
        }
        /// <summary>
        /// Size probe: passing size 0 returns the required length without copying. For a 270-byte
        /// blob, size 0 gives size 270 and copies nothing. Size 300 copies 270 bytes and sets size
        /// to 270, while size 200 throws. The caller's buffer must have room from startIndex on.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            bool rawFormat;
            if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                rawFormat = false; else
                rawFormat = rawKeyFormat;
            // The blob is re-encoded on every export, so the raw/standard choice made here is what
            // the caller receives.
            BuildPublicKeyBlob(rawFormat);
            int blobLength = (((publicKeyBlob == null)) ? (0) : (publicKeyBlob.Length));
            if (size == 0)
                size = blobLength; else
            {
                if (size < blobLength)
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = blobLength;
                SBBufferUtils.__Global.SBMove(publicKeyBlob, 0, buffer, startIndex, size);
            }
        }
        /// <summary>
        /// Follows the same size-probe rules as ExportPublic, but returns secretKeyBlob as stored,
        /// with no re-encoding. For a key without a secret part, the length is 0.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            int blobLength = (((secretKeyBlob == null)) ? (0) : (secretKeyBlob.Length));
            if (size == 0)
                size = blobLength; else
            {
                if (size < blobLength)
                    throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                size = blobLength;
                SBBufferUtils.__Global.SBMove(secretKeyBlob, 0, buffer, startIndex, size);
            }
        }
        /// <summary>
        /// Duplicates every field into a new key for the same provider. The public blob is rebuilt
        /// in non-raw format and b is re-initialised, rather than sharing the original's
        /// anti-timing object. The validity cache is copied last, after the constructor's Reset has
        /// cleared it.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            JcP copy = new JcP(FCryptoProvider);
            copy.secretKeyBlob = SBBufferUtils.__Global.CloneArray(secretKeyBlob);
            copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
            copy.modulus = SBBufferUtils.__Global.CloneArray(modulus);
            copy.publicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
            copy.privateExponent = SBBufferUtils.__Global.CloneArray(privateExponent);
            copy.stringLabel = stringLabel;
            copy.usePss = usePss;
            copy.labelBytes = SBBufferUtils.__Global.CloneArray(labelBytes);
            copy.saltSize = saltSize;
            copy.hashAlgorithm = hashAlgorithm;
            copy.mgfAlgorithm = mgfAlgorithm;
            copy.trailerField = trailerField;
            copy.isPublic = isPublic;
            copy.isSecret = isSecret;
            copy.keyFormat = keyFormat;
            copy.rawKeyFormat = rawKeyFormat;
            copy.BuildPublicKeyBlob(false);
            copy.L();
            copy.validityChecked = validityChecked;
            copy.validityResult = validityResult;
            return copy;
        }
        /// <summary>
        /// Produces a public-only duplicate: the private exponent is empty and isSecret is false.
        /// secretKeyBlob is left empty by the constructor's Reset. The validity cache is not
        /// copied, since GetIsValid reports true for keys without a secret part.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            JcP copy = new JcP(FCryptoProvider);
            copy.publicKeyBlob = SBBufferUtils.__Global.CloneArray(publicKeyBlob);
            copy.modulus = SBBufferUtils.__Global.CloneArray(modulus);
            copy.publicExponent = SBBufferUtils.__Global.CloneArray(publicExponent);
            copy.privateExponent = SBUtils.__Global.EmptyArray();
            copy.stringLabel = stringLabel;
            copy.usePss = usePss;
            copy.labelBytes = SBBufferUtils.__Global.CloneArray(labelBytes);
            copy.saltSize = saltSize;
            copy.hashAlgorithm = hashAlgorithm;
            copy.mgfAlgorithm = mgfAlgorithm;
            copy.trailerField = trailerField;
            copy.isPublic = isPublic;
            copy.isSecret = false;
            copy.keyFormat = keyFormat;
            copy.rawKeyFormat = rawKeyFormat;
            copy.BuildPublicKeyBlob(false);
            copy.L();
            return copy;
        }
        /// <summary>
        /// Calls Reset, which also drops the secret part and resets the padding settings, not only
        /// the public components.
        /// </summary>
        public override void ClearPublic() { Reset(); }
        /// <summary>
        /// Removes only the private half. The modulus, public exponent and public blob stay, so the
        /// key remains usable as a public key.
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
        /// Key format maps the Jck value to the matching SBCryptoProvBuiltInPKI constant, and any
        /// other value yields an empty array. Hash and MGF algorithms come back as OIDs, and
        /// integers and booleans are encoded with the SBCryptoProvUtils helpers. Unrecognised
        /// property ids fall through to the base class.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null)
        {
            byte[] result;
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
            {
                switch (keyFormat)
                {
                    case Jck.Pkcs1:
                        result = (byte[])SBCryptoProvBuiltInPKI.__Global.J;
                        break;
                    case Jck.Oaep:
                        result = (byte[])SBCryptoProvBuiltInPKI.__Global.E;
                        break;
                    case Jck.Pss:
                        result = (byte[])SBCryptoProvBuiltInPKI.__Global.x;
                        break;
                    default:
                        result = SBUtils.__Global.EmptyArray();
                        break;
                }
            }
            else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                result = SBConstants.__Global.GetOIDByHashAlgorithm(hashAlgorithm); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
                result = SBConstants.__Global.GetOIDByAlgorithm(mgfAlgorithm); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(trailerField); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(saltSize); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
                result = SBBufferUtils.__Global.CloneArray(labelBytes); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(rawKeyFormat); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
                result = SBBufferUtils.__Global.CloneArray(modulus); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
                result = SBBufferUtils.__Global.CloneArray(publicExponent); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
                result = SBBufferUtils.__Global.CloneArray(privateExponent); else
                result = base.GetKeyProp(propId, defaultValue);
            return result;
        }
        /// <summary>
        /// Every property change clears the validity cache first, even for ids handled by the base
        /// class.
        /// </summary>
        public override void SetKeyProp(byte[] propId, byte[] value)
        {
            validityChecked = false;
            validityResult = false;
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT))
            {
                // A value matching none of the three known constants falls back to PKCS#1 instead
                // of being rejected.
                if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.J))
                    keyFormat = Jck.Pkcs1; else
                    if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.E))
                    keyFormat = Jck.Oaep; else
                    if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvBuiltInPKI.__Global.x))
                        keyFormat = Jck.Pss; else
                        keyFormat = Jck.Pkcs1;
            }
            else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM))
                mgfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_TRAILER_FIELD))
                trailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
                saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
                labelBytes = SBBufferUtils.__Global.CloneArray(value); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
                rawKeyFormat = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
            {
                // isPublic becomes true only once both the modulus and the public exponent are
                // non-empty. The public blob is re-encoded in the current rawKeyFormat and b is
                // re-initialised each time either one is set.
                modulus = SBBufferUtils.__Global.CloneArray(value);
                isPublic = (((((modulus == null)) ? (0) : (modulus.Length)) > 0) && ((((publicExponent == null)) ? (0) : (publicExponent.Length)) > 0));
                BuildPublicKeyBlob(rawKeyFormat);
                L();
            }
            else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
            {
                publicExponent = SBBufferUtils.__Global.CloneArray(value);
                isPublic = (((((modulus == null)) ? (0) : (modulus.Length)) > 0) && ((((publicExponent == null)) ? (0) : (publicExponent.Length)) > 0));
                BuildPublicKeyBlob(rawKeyFormat);
                L();
            }
            else
            if (SBBufferUtils.__Global.CompareContent(propId, (byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D))
            {
                // Setting the private exponent neither rebuilds any blob nor calls L. isSecret
                // becomes true only when the modulus and both exponents are non-empty, so the
                // order in which they are set does not change the final flag.
                privateExponent = SBBufferUtils.__Global.CloneArray(value);
                isSecret = (((((modulus == null)) ? (0) : (modulus.Length)) > 0) && ((((publicExponent == null)) ? (0) : (publicExponent.Length)) > 0) && ((((privateExponent == null)) ? (0) : (privateExponent.Length)) > 0));
            }
            else
                base.SetKeyProp(propId, value);
        }
        /// <summary>
        /// Equal means the same algorithm, the same MGF and key-format properties, and byte-equal
        /// modulus and public exponent. The private exponent is also compared unless publicOnly is
        /// true. Hash algorithm, salt size, trailer field and label are not compared. A different
        /// algorithm returns false straight away.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] otherValue = null;
            bool result = false;
            try
            {
                if (Algorithm == source.Algorithm)
                {
                    result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null))
                        && SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
                    otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                    // The lengths are compared first, so CompareMem only runs over equal-length
                    // arrays.
                    result = result && (((modulus == null)) ? (0) : (modulus.Length)) == (((otherValue == null)) ? (0) : (otherValue.Length)) && SBBufferUtils.__Global.CompareMem(modulus, 0, otherValue, 0, (((modulus == null)) ? (0) : (modulus.Length)));
                    otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                    result = result && (((publicExponent == null)) ? (0) : (publicExponent.Length)) == (((otherValue == null)) ? (0) : (otherValue.Length)) && SBBufferUtils.__Global.CompareMem(publicExponent, 0, otherValue, 0, (((publicExponent == null)) ? (0) : (publicExponent.Length)));
                    if (!publicOnly)
                    {
                        otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_D, null);
                        result = result && (((privateExponent == null)) ? (0) : (privateExponent.Length)) == (((otherValue == null)) ? (0) : (otherValue.Length)) && SBBufferUtils.__Global.CompareMem(privateExponent, 0, otherValue, 0, (((privateExponent == null)) ? (0) : (privateExponent.Length)));
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }
            return result;
        }
        /// <summary>
        /// Applies the same tests as Equals with publicOnly set. Matches therefore compares only
        /// algorithm, MGF, key format, modulus and public exponent, never the private exponent.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] otherValue = null;
            bool result = false;
            try
            {
                if (Algorithm == source.Algorithm)
                {
                    result = SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_MGF_ALGORITHM, null))
                        && SBBufferUtils.__Global.CompareContent(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null), source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null));
                    otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_M, null);
                    result = result && (((modulus == null)) ? (0) : (modulus.Length)) == (((otherValue == null)) ? (0) : (otherValue.Length)) && SBBufferUtils.__Global.CompareMem(modulus, 0, otherValue, 0, (((modulus == null)) ? (0) : (modulus.Length)));
                    otherValue = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_RSA_E, null);
                    result = result && (((publicExponent == null)) ? (0) : (publicExponent.Length)) == (((otherValue == null)) ? (0) : (otherValue.Length)) && SBBufferUtils.__Global.CompareMem(publicExponent, 0, otherValue, 0, (((publicExponent == null)) ? (0) : (publicExponent.Length)));
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref otherValue);
            }
            return result;
        }
        /// <summary>
        /// Returns the shared ik instance, so every JcP reports the same metaclass.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() { return ik.y; }
        public sealed class ik : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            /// <summary>
            /// Single shared instance returned by GetMetaClass.
            /// </summary>
            internal static readonly ik y = new ik();
            public ik() : base() { }
            public override System.Type get_ActualType() { return typeof(JcP); }
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) { return new JcP(provider); }
        }
    }
}
