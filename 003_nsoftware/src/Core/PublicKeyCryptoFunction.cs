/*
 * Wraps a public-key crypto library behind a settings-driven component that encrypts, decrypts,
 * signs and verifies byte arrays, files and streams. It uses either a raw algorithm object or,
 * when an encoding is Compact or JSON, a JWS signature object. Configuration lives in fields (key,
 * encodings, hash, scheme strings, headers), and the encoding setters change them only while no
 * crypto object exists. Each public operation checks its arguments, calls InitializeCrypto to
 * build a fresh crypto object from those fields, makes one library call, and releases the object
 * in a finally block. Results that outlast a call are kept in ValidationResult and SharedSecret. A
 * nested factory creates instances and handles registration.
 */
using System;
using System.IO;

namespace Core
{
    /// <summary>
    /// Component type that holds public-key settings and builds a short-lived library crypto object
    /// for each operation. It inherits config handling from ProviderSettings and is registered as
    /// "PublicKeyCrypto" through its nested factory.
    /// </summary>
    [TypeInfoAttribute("PublicKeyCrypto", 5382, "")]
    public class PublicKeyCryptoFunction : ProviderSettings
    {
        /// <summary>
        /// Error codes passed to ValueUtilities.ThrowWithCode. Missing arguments, invalid values,
        /// invalid state and unsupported requests each have their own code, and missing files use
        /// ErrorFileNotFound.
        /// </summary>
        private const int ErrorMissingArgument = 1048577;
        private const int ErrorInvalidValue = 1048578;
        private const int ErrorInvalidState = 1048579;
        private const int ErrorUnsupported = 1048580;
        private const int ErrorFileNotFound = 42991618;

        /// <summary>
        /// Encoding modes stored in InputEncoding and OutputEncoding. Compact and Json send every
        /// operation through the JWS signature object. Base64 is handed to the raw crypto object.
        /// Default and Binary leave the library's own encoding setting untouched.
        /// </summary>
        private const int EncodingDefault = 0;
        private const int EncodingBinary = 1;
        private const int EncodingBase64 = 2;
        private const int EncodingCompact = 3;
        private const int EncodingJson = 4;

        /// <summary>
        /// Algorithm ids compared against Key.NativeKey.Algorithm to pick the library crypto class.
        /// AlgorithmUnknown also serves as the "not set" marker for the MGF hash in
        /// ApplyAlgorithmScheme and as the "no result" value from GetMgfAlgorithmId.
        /// </summary>
        private const int AlgorithmRSA = 29697;
        private const int AlgorithmDSA = 29698;
        private const int AlgorithmElGamal = 29699;
        private const int AlgorithmGOST94 = 29700;
        private const int AlgorithmEC = 29701;
        private const int AlgorithmECDSA = 29702;
        private const int AlgorithmDH = 29703;
        private const int AlgorithmSRP = 29704;
        private const int AlgorithmGOST2001 = 29706;
        private const int AlgorithmEdDSA = 29707;
        private const int AlgorithmMLDSA = 29708;
        private const int AlgorithmMLKEM = 29709;
        private const int AlgorithmUnknown = 32767;

        /// <summary>
        /// Hash ids compared in InitializeCrypto to choose the JWS algorithm size. Any other hash
        /// id falls through to the 256-bit variants.
        /// </summary>
        private const int HashSHA256 = 28932;
        private const int HashSHA384 = 28933;
        private const int HashSHA512 = 28934;

        /// <summary>
        /// Curve ids read from EC key material. Each maps to one JWS ES or Brainpool algorithm, and
        /// unlisted curves fall back to a choice made by HashAlgorithm.
        /// </summary>
        private const int CurveP256 = 25101;
        private const int CurveP384 = 25102;
        private const int CurveP521 = 25103;
        private const int CurveBrainpoolP256R1 = 25159;
        private const int CurveBrainpoolP384R1 = 25163;
        private const int CurveBrainpoolP512R1 = 25165;

        /// <summary>
        /// Set in the constructor only when the owner implements IMessageEvents; otherwise it stays
        /// null.
        /// </summary>
        protected internal IMessageEvents Owner;
        /// <summary>
        /// Raw library crypto object for the non-JWS path. It is null except between
        /// InitializeCrypto and ReleaseCryptoObjects, and the encoding setters refuse changes while
        /// it is non-null.
        /// </summary>
        protected internal SBPublicKeyCrypto.TElPublicKeyCrypto FPublicKeyCrypto;
        /// <summary>
        /// JWS signature object, used when either encoding is Compact or Json. Like
        /// FPublicKeyCrypto it lives for one operation, and a single InitializeCrypto call never
        /// creates both.
        /// </summary>
        protected internal SBJWCrypto.TElJWSignature FJWSignature;
        /// <summary>
        /// JWK built from Key for the JWS signature. It is created right after FJWSignature and
        /// released together with it.
        /// </summary>
        protected internal SBJWCrypto.TElJWKey JwsKey;
        protected internal int InputEncoding;
        protected internal int OutputEncoding;
        /// <summary>
        /// Copied to the crypto object at initialization. An InputIsHash entry in SchemeParams also
        /// writes here, so that value stays in effect for later calls.
        /// </summary>
        protected internal bool InputIsHash;
        /// <summary>
        /// Hash algorithm id, SHA-256 after ResetState. The getter and setter convert to and from
        /// names through CryptoHelpers.
        /// </summary>
        protected internal int HashAlgorithm;
        /// <summary>
        /// Private copy of the caller's key, made by SetKey. It is disposed when replaced, reset or
        /// when the component is disposed.
        /// </summary>
        protected internal CryptoKey2 Key;
        /// <summary>
        /// Header store created once in the constructor. Its native protected and unprotected
        /// headers are attached to each JWS signature, and verification passes its header fields to
        /// ModeConverter by reference.
        /// </summary>
        protected internal JwsSettingsStore Headers;
        /// <summary>
        /// Scheme name applied per algorithm by ApplyAlgorithmScheme. For RSA on the JWS path, the
        /// only value that matters is PSS.
        /// </summary>
        protected internal string Scheme;
        /// <summary>
        /// Semicolon-separated Name=Value list parsed by ApplyAlgorithmScheme, for example
        /// "SaltSize=32;InputIsHash=true".
        /// </summary>
        protected internal string SchemeParams;
        /// <summary>
        /// Outcome of the latest verification as converted by ModeConverter. ResetState sets it to
        /// 1, and only the verify methods change it.
        /// </summary>
        protected internal int ValidationResult;
        /// <summary>
        /// Kept only for the TempPath config entry; nothing else in this class reads it.
        /// </summary>
        protected internal string TempPath;
        /// <summary>
        /// Applied to the RSA crypto object at initialization and exposed through the
        /// UseAlgorithmPrefix config entry.
        /// </summary>
        protected internal bool UseAlgorithmPrefix;
        /// <summary>
        /// Copy of the ML-KEM shared secret from the last encrypt or decrypt. It is emptied at
        /// every InitializeCrypto, including the CanEncrypt and CanSign probes, so any operation
        /// with another algorithm leaves it empty. It is readable through the SharedSecret config
        /// entry.
        /// </summary>
        protected internal byte[] SharedSecret;

        /// <summary>
        /// Returns every setting to its default: drops crypto objects and headers, and disposes the
        /// key through SetKey(null). It sets both encodings to Default, the hash to SHA-256, the
        /// scheme strings to empty, ValidationResult to 1 and the algorithm prefix to on.
        /// InputIsHash and SharedSecret are not touched here. It needs Headers to exist, so the
        /// constructor creates that first.
        /// </summary>
        internal void ResetState()
        {
            ReleaseCryptoObjects();
            Headers.ReleaseHeaders();
            SetKey(null);
            InputEncoding = EncodingDefault;
            OutputEncoding = EncodingDefault;
            HashAlgorithm = HashSHA256;
            Scheme = "";
            SchemeParams = "";
            ValidationResult = 1;
            TempPath = "";
            UseAlgorithmPrefix = true;
        }

        /// <summary>
        /// Accepts "1", or "true" compared with the case-insensitive flag. Every other string,
        /// including "yes" or an empty one, reads as false.
        /// </summary>
        private static bool IsTrueValue(string Value)
        {
            return SBStrUtils.__Global.StringEquals(Value, "1") || SBStrUtils.__Global.StringEquals(Value, "true", true);
        }

        /// <summary>
        /// Configures the freshly created FPublicKeyCrypto from Scheme and SchemeParams, and must
        /// run after the object is created but before it is used. The Scheme field is applied
        /// first; a Scheme entry inside SchemeParams is applied afterwards and so overrides it. An
        /// unknown Scheme field value throws, while an unknown value in a Scheme entry of
        /// SchemeParams is ignored.
        /// </summary>
        protected internal void ApplyAlgorithmScheme(int Algorithm)
        {
            string[] Params;
            string ParamName, ParamValue;
            string MgfAlgorithm = null;
            int MgfHash;
            int MgfId;

            switch (Algorithm)
            {
                // RSA handles its full parameter set here and is excluded from the generic loop at
                // the end, so each RSA parameter is parsed exactly once.
                case AlgorithmRSA:
                    {
                        SBPublicKeyCrypto.TElRSAPublicKeyCrypto Rsa = (object)FPublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto;
                        // An empty Scheme leaves the library's default RSA crypto type in place.
                        // Names are matched case-insensitively.
                        if (!SBStrUtils.__Global.StringIsEmpty(Scheme))
                        {
                            if (SBStrUtils.__Global.StringEquals(Scheme, "PKCS1", true))
                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                            else if (SBStrUtils.__Global.StringEquals(Scheme, "OAEP", true))
                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
                            else if (SBStrUtils.__Global.StringEquals(Scheme, "PSS", true))
                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
                            else if (SBStrUtils.__Global.StringEquals(Scheme, "SSL3", true))
                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3;
                            else
                                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme value");
                        }
                        // Parameters are applied in order, and later entries overwrite earlier
                        // ones. For example, Scheme "PKCS1" with SchemeParams
                        // "Scheme=PSS;SaltSize=32" ends with type PSS and salt size 32.
                        if (!SBStrUtils.__Global.StringIsEmpty(SchemeParams))
                        {
                            // The MGF hash starts as unknown, so an MGFAlgorithm entry without
                            // MGFHashAlgorithm reaches GetMgfAlgorithmId with that marker.
                            MgfHash = AlgorithmUnknown;
                            // Splits on ';' with the trailing flag set to true. Each piece must
                            // split as Name=Value, or the whole call fails with ErrorInvalidValue.
                            Params = SBStrUtils.__Global.StringSplit(SchemeParams, ';', true);
                            if (Params != null)
                            {
                                for (int I = 0; I < Params.Length; I++)
                                {
                                    if (!SBStrUtils.__Global.StringSplitPV(Params[I], out ParamName, out ParamValue, '='))
                                    {
                                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme params value");
                                    }
                                    if (SBStrUtils.__Global.StringEquals(ParamName, "SaltSize", true))
                                    {
                                        // A non-numeric value becomes 0 through StrToIntDef rather
                                        // than failing.
                                        Rsa.SaltSize = SBStrUtils.__Global.StrToIntDef(ParamValue, 0);
                                    }
                                    else if (SBStrUtils.__Global.StringEquals(ParamName, "StrLabel", true))
                                    {
                                        Rsa.StrLabel = ParamValue;
                                    }
                                    else if (SBStrUtils.__Global.StringEquals(ParamName, "TrailerField", true))
                                    {
                                        // Unparsable numbers fall back to 0, the same as for
                                        // SaltSize.
                                        Rsa.TrailerField = SBStrUtils.__Global.StrToIntDef(ParamValue, 0);
                                    }
                                    else if (SBStrUtils.__Global.StringEquals(ParamName, "MGFAlgorithm", true))
                                    {
                                        // The MGF name and hash are only collected here and
                                        // combined after the loop, so their order in the string
                                        // does not matter.
                                        MgfAlgorithm = ParamValue;
                                    }
                                    else if (SBStrUtils.__Global.StringEquals(ParamName, "MGFHashAlgorithm", true))
                                    {
                                        MgfHash = CryptoHelpers.GetHashAlgorithmId(ParamValue);
                                    }
                                    else if (SBStrUtils.__Global.StringEquals(ParamName, "Scheme", true))
                                    {
                                        // A Scheme entry with a value other than the four listed
                                        // is silently ignored, unlike the Scheme field above.
                                        if (Rsa != null)
                                        {
                                            if (SBStrUtils.__Global.StringEquals(ParamValue, "PSS", true))
                                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
                                            else if (SBStrUtils.__Global.StringEquals(ParamValue, "OAEP", true))
                                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktOAEP;
                                            else if (SBStrUtils.__Global.StringEquals(ParamValue, "SSL3", true))
                                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3;
                                            else if (SBStrUtils.__Global.StringEquals(ParamValue, "PKCS1", true))
                                                Rsa.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                                        }
                                    }
                                    else if (SBStrUtils.__Global.StringEquals(ParamName, "InputIsHash", true))
                                    {
                                        // Written to both the crypto object and the InputIsHash
                                        // field. InitializeCrypto later copies the field back, so
                                        // this entry overrides SetInputIsHash for this call and
                                        // later ones until it is changed again.
                                        FPublicKeyCrypto.InputIsHash = IsTrueValue(ParamValue);
                                        InputIsHash = FPublicKeyCrypto.InputIsHash;
                                    }
                                    else
                                    {
                                        // Any parameter name not listed for RSA, such as
                                        // HashMLDSA, is rejected.
                                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme params value");
                                    }
                                }
                            }
                            // Combines the collected MGF name and hash. When CryptoHelpers returns
                            // AlgorithmUnknown, the library's MGF setting is left as it was.
                            MgfId = CryptoHelpers.GetMgfAlgorithmId(MgfAlgorithm, MgfHash);
                            if (MgfId != AlgorithmUnknown)
                            {
                                Rsa.MGFAlgorithm = MgfId;
                            }
                        }
                    }
                    break;
                // DH accepts only PKCS1 or Raw as the Scheme field.
                case AlgorithmDH:
                    if (!SBStrUtils.__Global.StringIsEmpty(Scheme))
                    {
                        SBPublicKeyCrypto.TElDHPublicKeyCrypto Dh = (object)FPublicKeyCrypto as SBPublicKeyCrypto.TElDHPublicKeyCrypto;
                        if (SBStrUtils.__Global.StringEquals(Scheme, "PKCS1", true))
                            Dh.CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktPKCS1;
                        else if (SBStrUtils.__Global.StringEquals(Scheme, "Raw", true))
                            Dh.CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktRaw;
                        else
                            ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme value");
                    }
                    break;
                // The EdDSA Scheme picks the curve variant, either plain or one of the ph forms.
                case AlgorithmEdDSA:
                    if (!SBStrUtils.__Global.StringIsEmpty(Scheme))
                    {
                        SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto EdDsa = (object)FPublicKeyCrypto as SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto;
                        if (SBStrUtils.__Global.StringEquals(Scheme, "ed25519", true))
                            EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
                        else if (SBStrUtils.__Global.StringEquals(Scheme, "ed448", true))
                            EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
                        else if (SBStrUtils.__Global.StringEquals(Scheme, "ed25519ph", true))
                            EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph;
                        else if (SBStrUtils.__Global.StringEquals(Scheme, "ed448ph", true))
                            EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph;
                        else
                            ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme value");
                    }
                    break;
                // ML-DSA accepts only hash-ml-dsa as the Scheme field, which switches HashMLDSA
                // on. No Scheme value switches it off; the HashMLDSA parameter in the loop below
                // can.
                case AlgorithmMLDSA:
                    if (!SBStrUtils.__Global.StringIsEmpty(Scheme))
                    {
                        if (SBStrUtils.__Global.StringEquals(Scheme, "hash-ml-dsa", true))
                            ((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto).HashMLDSA = true;
                        else
                            ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme value");
                    }
                    break;
            }

            // Generic parameter loop for every non-RSA algorithm. This includes algorithms with no
            // case above, such as DSA or ML-KEM, whose non-empty Scheme field is ignored and for
            // which only InputIsHash is accepted.
            if (Algorithm != AlgorithmRSA && !SBStrUtils.__Global.StringIsEmpty(SchemeParams))
            {
                Params = SBStrUtils.__Global.StringSplit(SchemeParams, ';', true);
                if (Params != null)
                {
                    for (int I = 0; I < Params.Length; I++)
                    {
                        if (!SBStrUtils.__Global.StringSplitPV(Params[I], out ParamName, out ParamValue, '='))
                        {
                            ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme params value");
                        }
                        // Scheme entries are applied only when the algorithm and the object type
                        // agree. Unmatched values are skipped without error.
                        if (SBStrUtils.__Global.StringEquals(ParamName, "Scheme", true))
                        {
                            if (Algorithm == AlgorithmDH && (object)FPublicKeyCrypto is SBPublicKeyCrypto.TElDHPublicKeyCrypto)
                            {
                                SBPublicKeyCrypto.TElDHPublicKeyCrypto Dh = (object)FPublicKeyCrypto as SBPublicKeyCrypto.TElDHPublicKeyCrypto;
                                if (SBStrUtils.__Global.StringEquals(ParamValue, "PKCS1", true))
                                    Dh.CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktPKCS1;
                                else if (SBStrUtils.__Global.StringEquals(ParamValue, "Raw", true))
                                    Dh.CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktRaw;
                            }
                            else if (Algorithm == AlgorithmEdDSA && (object)FPublicKeyCrypto is SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto)
                            {
                                SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto EdDsa = (object)FPublicKeyCrypto as SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto;
                                if (SBStrUtils.__Global.StringEquals(ParamValue, "ed25519", true))
                                    EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
                                else if (SBStrUtils.__Global.StringEquals(ParamValue, "ed448", true))
                                    EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
                                else if (SBStrUtils.__Global.StringEquals(ParamValue, "ed25519ph", true))
                                    EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph;
                                else if (SBStrUtils.__Global.StringEquals(ParamValue, "ed448ph", true))
                                    EdDsa.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph;
                            }
                            else if (Algorithm == AlgorithmMLDSA && (object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto && SBStrUtils.__Global.StringEquals(ParamValue, "hash-ml-dsa", true))
                            {
                                ((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto).HashMLDSA = true;
                            }
                        }
                        else if (SBStrUtils.__Global.StringEquals(ParamName, "InputIsHash", true))
                        {
                            // The same double write as in the RSA branch, so the setting persists
                            // in the field.
                            FPublicKeyCrypto.InputIsHash = IsTrueValue(ParamValue);
                            InputIsHash = FPublicKeyCrypto.InputIsHash;
                        }
                        else if (Algorithm == AlgorithmMLDSA && (object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto && SBStrUtils.__Global.StringEquals(ParamName, "HashMLDSA", true))
                        {
                            ((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto).HashMLDSA = IsTrueValue(ParamValue);
                        }
                        else
                        {
                            // Unknown names, and HashMLDSA for a non-ML-DSA key, fail with
                            // ErrorInvalidValue.
                            ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Invalid scheme params value");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the crypto object for one operation from the current settings. ForEncryption is
        /// true for encrypt and decrypt and false for sign and verify. Earlier objects are released
        /// and SharedSecret emptied first. Then exactly one path runs: the JWS path creates
        /// FJWSignature and JwsKey, or the raw path creates and configures the FPublicKeyCrypto
        /// that matches the key's algorithm. Callers test the encodings again to know which field
        /// to use.
        /// </summary>
        protected internal void InitializeCrypto(bool ForEncryption)
        {
            ReleaseCryptoObjects();
            SharedSecret = ValueUtilities.EmptyBytes();
            // The key must be set and must hold public-key material. Both checks run before any
            // object is created.
            if (Key == null)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "No key provided");
            }
            if (!((object)Key.NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial))
            {
                ValueUtilities.ThrowWithCode(ErrorUnsupported, "Invalid key type");
            }

            // A Compact or Json setting on either side selects JWS. For example, InputEncoding
            // Base64 with OutputEncoding Compact still takes this path.
            bool UseJws = InputEncoding == EncodingCompact || InputEncoding == EncodingJson
                || OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson;
            if (UseJws)
            {
                // JWS here supports signatures only, so encrypting in this mode fails at this
                // point; CanEncrypt turns that failure into false.
                if (ForEncryption)
                {
                    ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Encryption is not yet implemented for JSON encoding");
                }
                FJWSignature = new SBJWCrypto.TElJWSignature();
                switch (Key.NativeKey.Algorithm)
                {
                    // RSA maps to PS* when Scheme is PSS and to RS* otherwise. The size follows
                    // HashAlgorithm: SHA-384 gives PS384 or RS384, and any hash other than SHA-384
                    // or SHA-512 gives the 256 variant. SchemeParams is not consulted on this
                    // path.
                    case AlgorithmRSA:
                        if (SBStrUtils.__Global.StringEquals(Scheme, "PSS", true))
                        {
                            if (HashAlgorithm == HashSHA512)
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalPS512;
                            else if (HashAlgorithm == HashSHA384)
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalPS384;
                            else
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalPS256;
                        }
                        else
                        {
                            if (HashAlgorithm == HashSHA512)
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalRS512;
                            else if (HashAlgorithm == HashSHA384)
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalRS384;
                            else
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalRS256;
                        }
                        break;
                    case AlgorithmEC:
                    case AlgorithmECDSA:
                        // For EC keys the curve decides the JWS algorithm regardless of
                        // HashAlgorithm. For example, a P-384 key gives ES384 even when the hash
                        // is SHA-256.
                        switch (((object)Key.NativeKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve)
                        {
                            case CurveP256:
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES256;
                                break;
                            case CurveP384:
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES384;
                                break;
                            case CurveP521:
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES512;
                                break;
                            case CurveBrainpoolP256R1:
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalBP256R1;
                                break;
                            case CurveBrainpoolP384R1:
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalBP384R1;
                                break;
                            case CurveBrainpoolP512R1:
                                FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalBP512R1;
                                break;
                            // Only for curves not listed above does the hash size choose ES256,
                            // ES384 or ES512.
                            default:
                                if (HashAlgorithm == HashSHA512)
                                    FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES512;
                                else if (HashAlgorithm == HashSHA384)
                                    FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES384;
                                else
                                    FJWSignature.Algorithm = SBJWCrypto.TSBJWSignAlgorithm.jwsalES256;
                                break;
                        }
                        break;
                    // Other key types have no JWS mapping here. The new signature object is
                    // disposed before the error is raised, so it is not left behind.
                    default:
                        object Tmp = FJWSignature;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        FJWSignature = null;
                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported hash algorithm");
                        break;
                }
                // JwsKey is created for this signature and marked for signature use. It is filled
                // from the key by LoadFromKeyMaterial when the material is exportable, and by
                // AssignFromKeyMaterial otherwise.
                JwsKey = new SBJWCrypto.TElJWKey(FJWSignature);
                if (Key.NativeKey.Exportable)
                {
                    JwsKey.LoadFromKeyMaterial(Key.NativeKey);
                }
                else
                {
                    JwsKey.AssignFromKeyMaterial(Key.NativeKey);
                }
                JwsKey.KeyUse = SBJWCrypto.TSBJWKeyUse.jwuseSignature;
                // Headers may hold a single JSON object or an array, and the matching signature
                // property is set. A header of neither type leaves the signature's own default in
                // place.
                if ((object)Headers.NativeProtectedHeader is SBJSON.TElJsonObject)
                {
                    FJWSignature.ProtectedHeader = (object)Headers.NativeProtectedHeader as SBJSON.TElJsonObject;
                }
                else if ((object)Headers.NativeProtectedHeader is SBJSON.TElJsonArray)
                {
                    FJWSignature.ProtectedHeaders = (object)Headers.NativeProtectedHeader as SBJSON.TElJsonArray;
                }
                if ((object)Headers.NativeUnprotectedHeader is SBJSON.TElJsonObject)
                {
                    FJWSignature.UnprotectedHeader = (object)Headers.NativeUnprotectedHeader as SBJSON.TElJsonObject;
                }
                else if ((object)Headers.NativeUnprotectedHeader is SBJSON.TElJsonArray)
                {
                    FJWSignature.UnprotectedHeaders = (object)Headers.NativeUnprotectedHeader as SBJSON.TElJsonArray;
                }
                // The key header and unprotected header parameter lists are copied over in every
                // case.
                FJWSignature.KeyHeaderParams = Headers.KeyHeaderParams;
                FJWSignature.UnprotectedHeaderParams = Headers.UnprotectedHeaderParams;
            }
            else
            {
                // Raw path: one library class per key algorithm. An unlisted algorithm raises
                // ErrorInvalidValue.
                switch (Key.NativeKey.Algorithm)
                {
                    case AlgorithmRSA:
                        // UseAlgorithmPrefix is applied only to RSA objects.
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
                        ((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = UseAlgorithmPrefix;
                        break;
                    case AlgorithmDSA:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
                        break;
                    case AlgorithmEC:
                    case AlgorithmECDSA:
                        // EC keys get ECDH for encrypt and decrypt and ECDSA for sign and verify.
                        // As a result, CanEncrypt and CanSign probe different classes for the same
                        // key.
                        if (ForEncryption)
                        {
                            FPublicKeyCrypto = new SBPublicKeyCrypto.TElECDHPublicKeyCrypto();
                        }
                        else
                        {
                            FPublicKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto();
                        }
                        break;
                    case AlgorithmElGamal:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElElGamalPublicKeyCrypto();
                        break;
                    case AlgorithmDH:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElDHPublicKeyCrypto();
                        break;
                    case AlgorithmSRP:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElSRPPublicKeyCrypto();
                        break;
                    case AlgorithmEdDSA:
                        // EdDSA is built with the EdDSA public-key OID and null provider-manager
                        // and provider arguments; the other classes use parameterless
                        // constructors.
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto((byte[])SBConstants.__Global.SB_OID_EDDSA_PUBLIC_KEY, (SBCryptoProv.TElCustomCryptoProviderManager)null, (SBCryptoProv.TElCustomCryptoProvider)null);
                        break;
                    case AlgorithmMLDSA:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto();
                        break;
                    case AlgorithmMLKEM:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto();
                        break;
                    case AlgorithmGOST94:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto();
                        break;
                    case AlgorithmGOST2001:
                        FPublicKeyCrypto = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto();
                        break;
                    default:
                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported key algorithm");
                        break;
                }
                // Scheme settings are applied after construction but before KeyMaterial and the
                // settings below. The InputIsHash assignment below therefore re-applies a field
                // value that a SchemeParams entry may have just updated.
                ApplyAlgorithmScheme(Key.NativeKey.Algorithm);
                FPublicKeyCrypto.KeyMaterial = (object)Key.NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;
                FPublicKeyCrypto.InputIsHash = InputIsHash;
                // Only Base64 is forwarded. Default and Binary leave the new object's encoding at
                // whatever it starts with.
                if (InputEncoding == EncodingBase64)
                {
                    FPublicKeyCrypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64;
                }
                if (OutputEncoding == EncodingBase64)
                {
                    FPublicKeyCrypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBase64;
                }
                // HashAlgorithm is forwarded for every raw algorithm. On the JWS path it only
                // helps select the algorithm size.
                FPublicKeyCrypto.HashAlgorithm = HashAlgorithm;
            }
        }

        /// <summary>
        /// Disposes and nulls the raw crypto object, the JWK and the JWS signature, each only if
        /// present, so it can be called any number of times. Every operation calls it in a finally
        /// block, and InitializeCrypto calls it first to drop leftovers. Key and Headers are not
        /// touched.
        /// </summary>
        protected internal void ReleaseCryptoObjects()
        {
            object Tmp;
            if (FPublicKeyCrypto != null)
            {
                Tmp = FPublicKeyCrypto;
                ValueUtilities.DisposeAndNull(ref Tmp);
                FPublicKeyCrypto = null;
            }
            if (JwsKey != null)
            {
                Tmp = JwsKey;
                ValueUtilities.DisposeAndNull(ref Tmp);
                JwsKey = null;
            }
            if (FJWSignature != null)
            {
                Tmp = FJWSignature;
                ValueUtilities.DisposeAndNull(ref Tmp);
                FJWSignature = null;
            }
        }

        public int GetInputEncoding()
        {
            return InputEncoding;
        }

        /// <summary>
        /// Encoding changes are refused while a crypto object exists, which keeps the encoding
        /// consistent with the object built from it.
        /// </summary>
        public void SetInputEncoding([LabelAttribute("CryptoEncodingType")] int Value)
        {
            if (FPublicKeyCrypto != null || FJWSignature != null)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidState, "Cannot change encoding for initialized function");
            }
            // The bitwise complement is tested against the range 0 to 4. Value -1 gives 0 and is
            // rejected, and -5 gives 4 and is rejected, while 2 gives -3 and is stored. Only -1
            // through -5 are refused here; every other integer is stored.
            int Inverted = ~Value;
            if (Inverted >= 0 && Inverted <= 4)
            {
                ValueUtilities.ThrowWithCode(ErrorUnsupported, "Unsupported input encoding");
            }
            InputEncoding = Value;
        }

        public int GetOutputEncoding()
        {
            return OutputEncoding;
        }

        public void SetOutputEncoding([LabelAttribute("CryptoEncodingType")] int Value)
        {
            if (FPublicKeyCrypto != null || FJWSignature != null)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidState, "Cannot change encoding for initialized function");
            }
            // The same complement test as SetInputEncoding: only -1 through -5 are refused.
            int Inverted = ~Value;
            if (Inverted >= 0 && Inverted <= 4)
            {
                ValueUtilities.ThrowWithCode(ErrorUnsupported, "Unsupported output encoding");
            }
            OutputEncoding = Value;
        }

        public bool GetInputIsHash()
        {
            return InputIsHash;
        }

        /// <summary>
        /// A plain field write. An InputIsHash entry in SchemeParams overwrites it during
        /// initialization.
        /// </summary>
        public void SetInputIsHash(bool Value)
        {
            InputIsHash = Value;
        }

        /// <summary>
        /// Returns the name that CryptoHelpers gives for the stored id.
        /// </summary>
        public string GetHashAlgorithm()
        {
            return CryptoHelpers.GetHashAlgorithmName(HashAlgorithm);
        }

        /// <summary>
        /// Converted to an id immediately. What an unrecognized name turns into is decided by
        /// CryptoHelpers.GetHashAlgorithmId.
        /// </summary>
        public void SetHashAlgorithm(string Value)
        {
            HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(Value);
        }

        /// <summary>
        /// Returns the internal copy, not the object that was passed to SetKey.
        /// </summary>
        public CryptoKey2 GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Replaces the stored key; passing the object already held, such as the result of GetKey,
        /// does nothing. Otherwise the old key is disposed, and the field is nulled even if
        /// disposal throws. A non-null value is copied into a new CryptoKey2, so the stored key is
        /// a separate object from the caller's. SetKey(null) only disposes.
        /// </summary>
        public void SetKey(CryptoKey2 Value)
        {
            if ((object)Value != (object)Key)
            {
                if (Key != null)
                {
                    try
                    {
                        object Tmp = Key;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        Key = (CryptoKey2)Tmp;
                    }
                    finally
                    {
                        Key = null;
                    }
                }
                if (StreamUtils.IsNotNull(Value))
                {
                    Key = new CryptoKey2();
                    Key.CopyFrom(Value);
                }
            }
        }

        /// <summary>
        /// Returns the live header store, so changes made through it take effect in the next JWS
        /// operation.
        /// </summary>
        public JwsSettingsStore GetHeaders()
        {
            return Headers;
        }

        public string GetScheme()
        {
            return Scheme;
        }

        public void SetScheme(string Value)
        {
            Scheme = Value;
        }

        public string GetSchemeParams()
        {
            return SchemeParams;
        }

        public void SetSchemeParams(string Value)
        {
            SchemeParams = Value;
        }

        /// <summary>
        /// Result of the last verification. Sign, encrypt and decrypt leave it unchanged.
        /// </summary>
        public int GetValidationResult()
        {
            return ValidationResult;
        }

        /// <summary>
        /// Reports whether the key can encrypt by building the objects with ForEncryption true and
        /// asking the raw object. A missing key throws instead of returning false. Any other
        /// failure during setup, including a Compact or Json encoding, gives false.
        /// </summary>
        public bool CanEncrypt()
        {
            if (Key == null)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "No key provided");
            }
            // The inner finally frees the probe objects whether the check succeeds or throws; the
            // outer catch then maps any exception to false.
            try
            {
                try
                {
                    InitializeCrypto(true);
                    if (FPublicKeyCrypto != null)
                    {
                        return FPublicKeyCrypto.SupportsEncryption;
                    }
                    return true;
                }
                finally
                {
                    ReleaseCryptoObjects();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The same probe as CanEncrypt, with ForEncryption false. Here the JWS path can succeed:
        /// for an RSA or EC key with a Compact or Json encoding no raw object is built, and the
        /// answer is true. Other key types on that path give false.
        /// </summary>
        public bool CanSign()
        {
            if (Key == null)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "No key provided");
            }
            try
            {
                try
                {
                    InitializeCrypto(false);
                    if (FPublicKeyCrypto != null)
                    {
                        return FPublicKeyCrypto.SupportsSigning;
                    }
                    return true;
                }
                finally
                {
                    ReleaseCryptoObjects();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds three entries to the inherited config: TempPath, UseAlgorithmPrefix and the
        /// read-only SharedSecret, each formatted by this class's converter. Names match
        /// case-insensitively, and any other name goes to the base class.
        /// </summary>
        protected internal override string GetConfig(string Name)
        {
            string Result;
            if (SBStrUtils.__Global.StringEquals(Name, "TempPath", true))
            {
                Result = GetConverter().FormatString(TempPath);
            }
            else if (SBStrUtils.__Global.StringEquals(Name, "UseAlgorithmPrefix", true))
            {
                Result = GetConverter().FormatBool(UseAlgorithmPrefix);
            }
            else if (SBStrUtils.__Global.StringEquals(Name, "SharedSecret", true))
            {
                Result = GetConverter().FormatBytes(SharedSecret);
            }
            else
            {
                Result = base.GetConfig(Name);
            }
            return Result;
        }

        /// <summary>
        /// Only TempPath and UseAlgorithmPrefix are settable here. SharedSecret has no branch and
        /// is passed to the base class like any other name. A new UseAlgorithmPrefix takes effect
        /// at the next initialization.
        /// </summary>
        protected internal override void SetConfig(string Name, string Value)
        {
            if (SBStrUtils.__Global.StringEquals(Name, "TempPath", true))
            {
                TempPath = GetConverter().FormatRaw(Value);
            }
            else if (SBStrUtils.__Global.StringEquals(Name, "UseAlgorithmPrefix", true))
            {
                UseAlgorithmPrefix = GetConverter().ParseBoolValue(Value);
            }
            else
            {
                base.SetConfig(Name, Value);
            }
        }

        /// <summary>
        /// The base state is cleared before this class runs its own reset.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            ResetState();
        }

        /// <summary>
        /// Fields are nulled and Headers created before ResetState, because ResetState releases
        /// headers, compares keys in SetKey and checks the crypto fields for null.
        /// RetrieverRegistrar's shared instance is made ready last.
        /// </summary>
        public PublicKeyCryptoFunction(object AOwner, object AManager) : base(AOwner, AManager)
        {
            if (AOwner is IMessageEvents)
            {
                Owner = (IMessageEvents)AOwner;
            }
            FPublicKeyCrypto = null;
            FJWSignature = null;
            JwsKey = null;
            Key = null;
            Headers = new JwsSettingsStore();
            ResetState();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Frees the crypto objects, then the key and the header store, writing back whatever
        /// DisposeAndNull leaves in the temporary, and finishes with base disposal.
        /// </summary>
        public override void DisposeManaged()
        {
            ReleaseCryptoObjects();
            object Tmp = Key;
            ValueUtilities.DisposeAndNull(ref Tmp);
            Key = (CryptoKey2)Tmp;
            Tmp = Headers;
            ValueUtilities.DisposeAndNull(ref Tmp);
            Headers = (JwsSettingsStore)Tmp;
            base.DisposeManaged();
        }

        /// <summary>
        /// Registers the component through its factory's shared instance; Unregister is the
        /// counterpart.
        /// </summary>
        public static void Register()
        {
            RegisterWith(PublicKeyCryptoFactory.Instance29);
        }

        public static void Unregister()
        {
            UnregisterFrom(PublicKeyCryptoFactory.Instance29);
        }

        /// <summary>
        /// Encrypts a byte array in memory and returns the result. Input must be binary.
        /// OutputEncoding may be Base64, while Compact or Json fail inside InitializeCrypto. A null
        /// Input is passed on with length 0.
        /// </summary>
        [MethodInfoAttribute("Encrypt")]
        public byte[] Encrypt(byte[] Input)
        {
            if (InputEncoding != EncodingBinary && InputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported input encoding");
            }
            InitializeCrypto(true);
            byte[] Result = default;
            try
            {
                // Two-pass sizing: the first call runs with no buffer so that OutSize receives the
                // needed length. The array is then sized, the second call fills it, and the last
                // SetLength trims it to the length actually written.
                int OutSize = 0;
                int InputLength = Input != null ? Input.Length : 0;
                FPublicKeyCrypto.Encrypt(Input, 0, InputLength, ref Result, 0, ref OutSize);
                SBUtils.__Global.SetLength(ref Result, OutSize);
                FPublicKeyCrypto.Encrypt(Input, 0, InputLength, ref Result, 0, ref OutSize);
                SBUtils.__Global.SetLength(ref Result, OutSize);
                // For ML-KEM the secret is copied before the finally releases the crypto object
                // that holds it.
                if ((object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto)
                {
                    SharedSecret = ValueUtilities.CloneBytes(((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto).SharedSecret);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
            return Result;
        }

        /// <summary>
        /// File variant of Encrypt. The arguments and the source's existence are checked before any
        /// object is built, and the destination is created only after initialization succeeds. Both
        /// streams are disposed before the ML-KEM secret is copied and the object released.
        /// </summary>
        [MethodInfoAttribute("EncryptFile")]
        public void EncryptFile(string SourceFile, string DestFile)
        {
            if (InputEncoding != EncodingBinary && InputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported input encoding");
            }
            if (ValueUtilities.IsNullOrEmptyString(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The source filename is empty");
            }
            if (ValueUtilities.IsNullOrEmptyString(DestFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The destination filename is not set");
            }
            if (!File.Exists(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The source file does not exist");
            }
            InitializeCrypto(true);
            try
            {
                Stream InStream = StreamUtils.OpenReadStream(SourceFile);
                Stream OutStream = StreamUtils.CreateWriteStream(DestFile);
                try
                {
                    FPublicKeyCrypto.Encrypt(InStream, OutStream, 0);
                }
                finally
                {
                    object Tmp = InStream;
                    ValueUtilities.DisposeAndNull(ref Tmp);
                    Tmp = OutStream;
                    ValueUtilities.DisposeAndNull(ref Tmp);
                }
                if ((object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto)
                {
                    SharedSecret = ValueUtilities.CloneBytes(((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto).SharedSecret);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Stream variant of Encrypt. Unlike EncryptFile, the streams are not disposed here; they
        /// belong to the caller.
        /// </summary>
        [MethodInfoAttribute("EncryptStream")]
        public void EncryptStream(Stream Source, Stream Dest)
        {
            if (InputEncoding != EncodingBinary && InputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported input encoding");
            }
            if (Source == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No input stream provided");
            }
            if (Dest == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No output stream provided");
            }
            InitializeCrypto(true);
            try
            {
                FPublicKeyCrypto.Encrypt(Source, Dest, 0);
                if ((object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto)
                {
                    SharedSecret = ValueUtilities.CloneBytes(((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto).SharedSecret);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Decrypts a byte array. Output must be binary and any Compact or Json setting is rejected
        /// up front, but InputEncoding may still be Base64. Initialization uses ForEncryption true,
        /// so EC keys get the ECDH class, as for encryption. Sizing and capture of the ML-KEM
        /// secret work as in Encrypt.
        /// </summary>
        [MethodInfoAttribute("Decrypt")]
        public byte[] Decrypt(byte[] Input)
        {
            if (OutputEncoding != EncodingBinary && OutputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported output encoding");
            }
            // Checked here as well, so a JSON setting fails with a decryption message rather than
            // the encryption one from InitializeCrypto.
            if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson
                || OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Decryption is not yet implemented for JSON encoding");
            }
            InitializeCrypto(true);
            byte[] Result = default;
            try
            {
                int OutSize = 0;
                int InputLength = Input != null ? Input.Length : 0;
                FPublicKeyCrypto.Decrypt(Input, 0, InputLength, ref Result, 0, ref OutSize);
                SBUtils.__Global.SetLength(ref Result, OutSize);
                FPublicKeyCrypto.Decrypt(Input, 0, InputLength, ref Result, 0, ref OutSize);
                SBUtils.__Global.SetLength(ref Result, OutSize);
                if ((object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto)
                {
                    SharedSecret = ValueUtilities.CloneBytes(((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto).SharedSecret);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
            return Result;
        }

        /// <summary>
        /// File variant of Decrypt. It makes the same encoding, filename and existence checks as
        /// EncryptFile, and disposes the streams before the secret is copied.
        /// </summary>
        [MethodInfoAttribute("DecryptFile")]
        public void DecryptFile(string SourceFile, string DestFile)
        {
            if (OutputEncoding != EncodingBinary && OutputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported output encoding");
            }
            if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson
                || OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Decryption is not yet implemented for JSON encoding");
            }
            if (ValueUtilities.IsNullOrEmptyString(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The source filename is empty");
            }
            if (ValueUtilities.IsNullOrEmptyString(DestFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The destination filename is not set");
            }
            if (!File.Exists(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The source file does not exist");
            }
            InitializeCrypto(true);
            try
            {
                Stream InStream = StreamUtils.OpenReadStream(SourceFile);
                Stream OutStream = StreamUtils.CreateWriteStream(DestFile);
                try
                {
                    FPublicKeyCrypto.Decrypt(InStream, OutStream, 0);
                }
                finally
                {
                    object Tmp = InStream;
                    ValueUtilities.DisposeAndNull(ref Tmp);
                    Tmp = OutStream;
                    ValueUtilities.DisposeAndNull(ref Tmp);
                }
                if ((object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto)
                {
                    SharedSecret = ValueUtilities.CloneBytes(((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto).SharedSecret);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Stream variant of Decrypt; the caller-owned streams are not disposed.
        /// </summary>
        [MethodInfoAttribute("DecryptStream")]
        public void DecryptStream(Stream Source, Stream Dest)
        {
            if (OutputEncoding != EncodingBinary && OutputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported output encoding");
            }
            if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson
                || OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Decryption is not yet implemented for JSON encoding");
            }
            if (Source == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No input stream provided");
            }
            if (Dest == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No output stream provided");
            }
            InitializeCrypto(true);
            try
            {
                FPublicKeyCrypto.Decrypt(Source, Dest, 0);
                if ((object)FPublicKeyCrypto is SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto)
                {
                    SharedSecret = ValueUtilities.CloneBytes(((object)FPublicKeyCrypto as SBPublicKeyCrypto.TElMLKEMPublicKeyCrypto).SharedSecret);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Signs a byte array; Input must be binary. With Compact or Json output, the JWS object
        /// signs a copy of Input, Detached decides whether the payload is left out, and the result
        /// is the UTF-8 bytes of the signed text. Otherwise only detached raw signatures are
        /// produced, so Detached false raises ErrorInvalidValue. An RSA key with Binary output, for
        /// example, returns just the signature bytes.
        /// </summary>
        [MethodInfoAttribute("Sign")]
        public byte[] Sign(byte[] Input, bool Detached)
        {
            if (InputEncoding != EncodingBinary && InputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported input encoding");
            }
            InitializeCrypto(false);
            byte[] Result = default;
            try
            {
                if (OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson)
                {
                    string SignedText;
                    FJWSignature.DetachedContent = Detached;
                    // The payload is given as a copy, so the signer does not hold the caller's
                    // array.
                    FJWSignature.Payload = SBBufferUtils.__Global.CloneArray(Input);
                    if (OutputEncoding == EncodingCompact)
                    {
                        SignedText = FJWSignature.SignToCompact(JwsKey);
                    }
                    else
                    {
                        // The JSON object returned by the signer is serialized to text and then
                        // disposed, even if reading Text throws.
                        SBJSON.TElJsonObject JsonObject = FJWSignature.SignToJSON(JwsKey);
                        try
                        {
                            SignedText = JsonObject.Text;
                        }
                        finally
                        {
                            object Tmp = JsonObject;
                            ValueUtilities.DisposeAndNull(ref Tmp);
                        }
                    }
                    Result = SBStrUtils.__Global.StrToUTF8(SignedText);
                }
                else
                {
                    // The raw path never embeds the data, so attached signing is refused.
                    if (!Detached)
                    {
                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Only detached signatures are supported");
                    }
                    int OutSize = 0;
                    int InputLength = Input != null ? Input.Length : 0;
                    // The same two-pass sizing as Encrypt.
                    FPublicKeyCrypto.SignDetached(Input, 0, InputLength, ref Result, 0, ref OutSize);
                    SBUtils.__Global.SetLength(ref Result, OutSize);
                    FPublicKeyCrypto.SignDetached(Input, 0, InputLength, ref Result, 0, ref OutSize);
                    SBUtils.__Global.SetLength(ref Result, OutSize);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
            return Result;
        }

        /// <summary>
        /// File variant of Sign. On the JWS path the whole source file is read into memory as the
        /// payload, and the signed text is written as UTF-8. On the raw path the library signs from
        /// stream to stream. The Detached check there runs before any file is opened, so a refused
        /// request creates no destination file.
        /// </summary>
        [MethodInfoAttribute("SignFile")]
        public void SignFile(string SourceFile, string DestFile, bool Detached)
        {
            if (InputEncoding != EncodingBinary && InputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported input encoding");
            }
            if (ValueUtilities.IsNullOrEmptyString(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The source filename is empty");
            }
            if (ValueUtilities.IsNullOrEmptyString(DestFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The destination filename is not set");
            }
            if (!File.Exists(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The source file does not exist");
            }
            InitializeCrypto(false);
            try
            {
                object Tmp;
                if (OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson)
                {
                    Stream InStream = StreamUtils.OpenReadStream(SourceFile);
                    Stream OutStream = StreamUtils.CreateWriteStream(DestFile);
                    try
                    {
                        string SignedText;
                        FJWSignature.DetachedContent = Detached;
                        FJWSignature.Payload = SBStreams.__Global.StreamReadAllFromCurrentPosition(InStream);
                        if (OutputEncoding == EncodingCompact)
                        {
                            SignedText = FJWSignature.SignToCompact(JwsKey);
                        }
                        else
                        {
                            SBJSON.TElJsonObject JsonObject = FJWSignature.SignToJSON(JwsKey);
                            try
                            {
                                SignedText = JsonObject.Text;
                            }
                            finally
                            {
                                Tmp = JsonObject;
                                ValueUtilities.DisposeAndNull(ref Tmp);
                            }
                        }
                        SBStreams.__Global.StreamWrite(OutStream, SBStrUtils.__Global.StrToUTF8(SignedText));
                    }
                    finally
                    {
                        Tmp = InStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        Tmp = OutStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                    }
                }
                else
                {
                    if (!Detached)
                    {
                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Only detached signatures are supported");
                    }
                    Stream InStream = StreamUtils.OpenReadStream(SourceFile);
                    Stream OutStream = StreamUtils.CreateWriteStream(DestFile);
                    try
                    {
                        FPublicKeyCrypto.SignDetached(InStream, OutStream, 0);
                    }
                    finally
                    {
                        Tmp = InStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        Tmp = OutStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                    }
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Stream variant of Sign. The JWS path reads the source from its current position to the
        /// end, and neither caller-owned stream is disposed.
        /// </summary>
        [MethodInfoAttribute("SignStream")]
        public void SignStream(Stream Source, Stream Dest, bool Detached)
        {
            if (InputEncoding != EncodingBinary && InputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported input encoding");
            }
            if (Source == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No input stream provided");
            }
            if (Dest == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No output stream provided");
            }
            InitializeCrypto(false);
            try
            {
                if (OutputEncoding == EncodingCompact || OutputEncoding == EncodingJson)
                {
                    FJWSignature.DetachedContent = Detached;
                    FJWSignature.Payload = SBStreams.__Global.StreamReadAllFromCurrentPosition(Source);
                    string SignedText;
                    if (OutputEncoding == EncodingCompact)
                    {
                        SignedText = FJWSignature.SignToCompact(JwsKey);
                    }
                    else
                    {
                        SBJSON.TElJsonObject JsonObject = FJWSignature.SignToJSON(JwsKey);
                        try
                        {
                            SignedText = JsonObject.Text;
                        }
                        finally
                        {
                            object Tmp = JsonObject;
                            ValueUtilities.DisposeAndNull(ref Tmp);
                        }
                    }
                    SBStreams.__Global.StreamWrite(Dest, SBStrUtils.__Global.StrToUTF8(SignedText));
                }
                else
                {
                    if (!Detached)
                    {
                        ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Only detached signatures are supported");
                    }
                    FPublicKeyCrypto.SignDetached(Source, Dest, 0);
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Verifies an attached JWS and returns its payload. Only Compact or Json input works: the
        /// bytes are decoded as UTF-8 and validated with the signature marked non-detached. Any
        /// other input encoding fails, because raw verification here exists only in detached form.
        /// ValidationResult is set from the signature, with the header store's fields passed by
        /// reference to ModeConverter.
        /// </summary>
        [MethodInfoAttribute("Verify")]
        public byte[] Verify(byte[] Input)
        {
            if (OutputEncoding != EncodingBinary && OutputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported output encoding");
            }
            InitializeCrypto(false);
            byte[] Result = default;
            try
            {
                // Because OutputEncoding is binary here, this test alone decides whether
                // InitializeCrypto took the JWS path, so FJWSignature is set in this branch.
                if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson)
                {
                    FJWSignature.DetachedContent = false;
                    string SignedText = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArray(Input));
                    FJWSignature.Validate(SignedText, JwsKey);
                    ValidationResult = ModeConverter.ValidationResult(FJWSignature, ref Headers.FProtectedHeader, ref Headers.FUnprotectedHeader);
                    Result = FJWSignature.Payload;
                }
                else
                {
                    ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Only detached signatures are supported");
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
            return Result;
        }

        /// <summary>
        /// File variant of Verify. The signed text is read whole from the source and the payload is
        /// written to the destination. On the raw branch no file is opened before the error.
        /// </summary>
        [MethodInfoAttribute("VerifyFile")]
        public void VerifyFile(string SourceFile, string DestFile)
        {
            if (OutputEncoding != EncodingBinary && OutputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported output encoding");
            }
            if (ValueUtilities.IsNullOrEmptyString(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The source filename is empty");
            }
            if (ValueUtilities.IsNullOrEmptyString(DestFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The destination filename is not set");
            }
            if (!File.Exists(SourceFile))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The source file does not exist");
            }
            InitializeCrypto(false);
            try
            {
                if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson)
                {
                    Stream InStream = StreamUtils.OpenReadStream(SourceFile);
                    Stream OutStream = StreamUtils.CreateWriteStream(DestFile);
                    try
                    {
                        FJWSignature.DetachedContent = false;
                        string SignedText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(InStream));
                        FJWSignature.Validate(SignedText, JwsKey);
                        ValidationResult = ModeConverter.ValidationResult(FJWSignature, ref Headers.FProtectedHeader, ref Headers.FUnprotectedHeader);
                        SBStreams.__Global.StreamWrite(OutStream, FJWSignature.Payload);
                    }
                    finally
                    {
                        object Tmp = InStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        Tmp = OutStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                    }
                }
                else
                {
                    ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Only detached signatures are supported");
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Stream variant of Verify. It reads the source from its current position and writes the
        /// payload to Dest without disposing either stream.
        /// </summary>
        [MethodInfoAttribute("VerifyStream")]
        public void VerifyStream(Stream Source, Stream Dest)
        {
            if (OutputEncoding != EncodingBinary && OutputEncoding != EncodingDefault)
            {
                ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Unsupported output encoding");
            }
            if (Source == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No input stream provided");
            }
            if (Dest == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No output stream provided");
            }
            InitializeCrypto(false);
            try
            {
                if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson)
                {
                    FJWSignature.DetachedContent = false;
                    string SignedText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(Source));
                    FJWSignature.Validate(SignedText, JwsKey);
                    ValidationResult = ModeConverter.ValidationResult(FJWSignature, ref Headers.FProtectedHeader, ref Headers.FUnprotectedHeader);
                    SBStreams.__Global.StreamWrite(Dest, FJWSignature.Payload);
                }
                else
                {
                    ValueUtilities.ThrowWithCode(ErrorInvalidValue, "Only detached signatures are supported");
                }
            }
            finally
            {
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Checks a detached signature against Data and stores the outcome in ValidationResult;
        /// nothing is returned. OutputEncoding is forced to Binary so that only InputEncoding
        /// selects the path, and the saved value is restored in the finally. With Compact or Json
        /// input, Data becomes the detached payload and Signature is read as UTF-8 JWS text.
        /// Otherwise the raw object checks the signature bytes over the data.
        /// </summary>
        [MethodInfoAttribute("VerifyDetached")]
        public void VerifyDetached(byte[] Data, byte[] Signature)
        {
            int SavedOutputEncoding = OutputEncoding;
            // Written to the field directly, which bypasses SetOutputEncoding and its checks.
            OutputEncoding = EncodingBinary;
            InitializeCrypto(false);
            try
            {
                if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson)
                {
                    FJWSignature.DetachedContent = true;
                    FJWSignature.Payload = SBBufferUtils.__Global.CloneArray(Data);
                    string SignedText = SBStrUtils.__Global.UTF8ToStr(Signature);
                    FJWSignature.Validate(SignedText, JwsKey);
                    ValidationResult = ModeConverter.ValidationResult(FJWSignature, ref Headers.FProtectedHeader, ref Headers.FUnprotectedHeader);
                }
                else
                {
                    int DataLength = Data != null ? Data.Length : 0;
                    int SignatureLength = Signature != null ? Signature.Length : 0;
                    // Null arrays are passed with length 0, and the library's result is converted
                    // by ModeConverter.
                    SBPublicKeyCrypto.TSBPublicKeyVerificationResult Verification = FPublicKeyCrypto.VerifyDetached(Data, 0, DataLength, Signature, 0, SignatureLength);
                    ValidationResult = ModeConverter.ValidationResult(Verification);
                }
            }
            finally
            {
                OutputEncoding = SavedOutputEncoding;
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// File variant of VerifyDetached. Both filenames are checked and both files must exist
        /// before anything is built. The JWS branch reads both files fully into memory; the raw
        /// branch hands the two open streams to the library.
        /// </summary>
        [MethodInfoAttribute("VerifyDetachedFile")]
        public void VerifyDetachedFile(string DataFile, string SignatureFile)
        {
            if (ValueUtilities.IsNullOrEmptyString(DataFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "The source filename is empty");
            }
            if (!File.Exists(DataFile))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The source file does not exist");
            }
            if (ValueUtilities.IsNullOrEmptyString(SignatureFile))
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No signature filename is specified");
            }
            if (!File.Exists(SignatureFile))
            {
                ValueUtilities.ThrowWithCode(ErrorFileNotFound, "The signature file does not exist");
            }
            // The same temporary Binary override as in VerifyDetached, restored in the finally.
            int SavedOutputEncoding = OutputEncoding;
            OutputEncoding = EncodingBinary;
            InitializeCrypto(false);
            try
            {
                object Tmp;
                if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson)
                {
                    Stream DataStream = StreamUtils.OpenReadStream(DataFile);
                    Stream SignatureStream = StreamUtils.OpenReadStream(SignatureFile);
                    try
                    {
                        FJWSignature.DetachedContent = true;
                        FJWSignature.Payload = SBBufferUtils.__Global.CloneArray(SBStreams.__Global.StreamReadAllFromCurrentPosition(DataStream));
                        string SignedText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(SignatureStream));
                        FJWSignature.Validate(SignedText, JwsKey);
                        ValidationResult = ModeConverter.ValidationResult(FJWSignature, ref Headers.FProtectedHeader, ref Headers.FUnprotectedHeader);
                    }
                    finally
                    {
                        Tmp = DataStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        Tmp = SignatureStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                    }
                }
                else
                {
                    Stream DataStream = StreamUtils.OpenReadStream(DataFile);
                    Stream SignatureStream = StreamUtils.OpenReadStream(SignatureFile);
                    try
                    {
                        SBPublicKeyCrypto.TSBPublicKeyVerificationResult Verification = FPublicKeyCrypto.VerifyDetached(DataStream, SignatureStream, 0, 0);
                        ValidationResult = ModeConverter.ValidationResult(Verification);
                    }
                    finally
                    {
                        Tmp = DataStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                        Tmp = SignatureStream;
                        ValueUtilities.DisposeAndNull(ref Tmp);
                    }
                }
            }
            finally
            {
                OutputEncoding = SavedOutputEncoding;
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// Stream variant of VerifyDetached. The JWS branch reads both streams from their current
        /// positions, and neither stream is disposed here.
        /// </summary>
        [MethodInfoAttribute("VerifyDetachedStream")]
        public void VerifyDetachedStream(Stream Data, Stream Signature)
        {
            if (Data == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No input stream provided");
            }
            if (Signature == null)
            {
                ValueUtilities.ThrowWithCode(ErrorMissingArgument, "No signature stream is provided");
            }
            int SavedOutputEncoding = OutputEncoding;
            OutputEncoding = EncodingBinary;
            InitializeCrypto(false);
            try
            {
                if (InputEncoding == EncodingCompact || InputEncoding == EncodingJson)
                {
                    FJWSignature.DetachedContent = true;
                    FJWSignature.Payload = SBBufferUtils.__Global.CloneArray(SBStreams.__Global.StreamReadAllFromCurrentPosition(Data));
                    string SignedText = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(Signature));
                    FJWSignature.Validate(SignedText, JwsKey);
                    ValidationResult = ModeConverter.ValidationResult(FJWSignature, ref Headers.FProtectedHeader, ref Headers.FUnprotectedHeader);
                }
                else
                {
                    SBPublicKeyCrypto.TSBPublicKeyVerificationResult Verification = FPublicKeyCrypto.VerifyDetached(Data, Signature, 0, 0);
                    ValidationResult = ModeConverter.ValidationResult(Verification);
                }
            }
            finally
            {
                OutputEncoding = SavedOutputEncoding;
                ReleaseCryptoObjects();
            }
        }

        /// <summary>
        /// The factory's shared instance doubles as the value converter used by GetConfig and
        /// SetConfig.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return PublicKeyCryptoFactory.Instance29;
        }

        /// <summary>
        /// The Converter argument is not used; the call goes to Open2 on
        /// ProviderSettings.ProviderFactory.Instance. UnregisterFrom mirrors this with Close2.
        /// </summary>
        public static void RegisterWith(ComponentBase.ValueConverter Converter)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterFrom(ComponentBase.ValueConverter Converter)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// Factory that reports PublicKeyCryptoFunction as its component type and creates instances
        /// with the given owner and manager.
        /// </summary>
        public class PublicKeyCryptoFactory : ProviderSettings.ProviderFactory
        {
            /// <summary>
            /// Single shared instance, created by the static constructor before first use.
            /// Register, Unregister and GetConverter all use it.
            /// </summary>
            public static readonly PublicKeyCryptoFactory Instance29;

            protected internal PublicKeyCryptoFactory()
            {
            }

            static PublicKeyCryptoFactory()
            {
                Instance29 = new PublicKeyCryptoFactory();
            }

            public override Type GetComponentType()
            {
                return typeof(PublicKeyCryptoFunction);
            }

            public override object CreateComponent(object AOwner, object AManager)
            {
                return new PublicKeyCryptoFunction(AOwner, AManager);
            }

            /// <summary>
            /// Open2 and Close2 route back to the component's static RegisterWith and
            /// UnregisterFrom, passing this factory.
            /// </summary>
            public override void Open2()
            {
                PublicKeyCryptoFunction.RegisterWith(this);
            }

            public override void Close2()
            {
                PublicKeyCryptoFunction.UnregisterFrom(this);
            }
        }
    }
}
