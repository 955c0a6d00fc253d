/*
 * Produces and checks JSON Web Signatures over the payload bytes in FData. Output is either the
 * compact dot-separated form or JSON, with one signature (flattened) or several (a "signatures"
 * array). Signing picks an algorithm, builds and base64url-encodes the header and payload, and
 * signs the "header.payload" text with an HMAC secret, an RSA, ECDSA or ML-DSA key, or a
 * certificate. The three encoded parts are left in FEncodedHeader, FEncodedPayload and
 * FEncodedSignature for the SignTo methods to assemble and release. Validation runs the other way:
 * ValidateString picks compact or JSON parsing, the parsers fill those same fields, and
 * ValidateParsed rebuilds the signing input, tries keys and then certificates, records headers and
 * algorithm, and decodes the payload back into FData. Because the encoded-part fields are shared
 * scratch state, one signing or validation call must finish before another starts on the same
 * instance.
 */
namespace SBJWCrypto {
    using System;

    /// <summary>
    /// The single-header fields FProtectedHeader and FUnprotectedHeader and the payload in FData
    /// are inherited. They are used alongside the per-signature header arrays declared here: the
    /// single fields serve compact and flattened signatures, the arrays serve several signatures.
    /// </summary>
    public class TElJWSignature : TElJWCryptoBase {
        
        /// <summary>
        /// Assigned to the crypto object's HashAlgorithm for ES256, ES256K, RS256 and PS256 by
        /// SetupECDSA and SetupRSASSA. It is also passed as the hash hint when a certificate has to
        /// supply the algorithm.
        /// </summary>
        private const int HashAlgorithmSHA256 = 28932;
        
        /// <summary>
        /// Chosen by SetupRSASSA for RS384 and PS384, and by SetupECDSA for ES384.
        /// </summary>
        private const int HashAlgorithmSHA384 = 28933;
        
        /// <summary>
        /// Chosen for RS512, PS512, ES512, ES512K and ESKP.
        /// </summary>
        private const int HashAlgorithmSHA512 = 28934;
        
        /// <summary>
        /// SignCalcHMACSHA hands this to CalcHMACSHA for HS256, and also for any algorithm outside
        /// the HS family.
        /// </summary>
        private const int MacAlgorithmHMACSHA256 = 29443;
        
        /// <summary>
        /// Used by SignCalcHMACSHA for HS384.
        /// </summary>
        private const int MacAlgorithmHMACSHA384 = 29444;
        
        /// <summary>
        /// Used by SignCalcHMACSHA for HS512.
        /// </summary>
        private const int MacAlgorithmHMACSHA512 = 29445;
        
        /// <summary>
        /// Assigned as the PSS mask generation algorithm for PS256 only. The PKCS#1 variants set
        /// MGFAlgorithm to 0 instead.
        /// </summary>
        private const int MGF1AlgorithmSHA256 = 516;
        
        /// <summary>
        /// Mask generation setting for PS384.
        /// </summary>
        private const int MGF1AlgorithmSHA384 = 517;
        
        /// <summary>
        /// Mask generation setting for PS512.
        /// </summary>
        private const int MGF1AlgorithmSHA512 = 518;
        
        /// <summary>
        /// Algorithm requested for signing. jwsalUnknown lets Sign take it from an "alg" header,
        /// then from the key or certificate, and finally fall back to none. Validation overwrites
        /// it with the algorithm it found.
        /// </summary>
        protected internal TSBJWSignAlgorithm FAlgorithm;
        
        /// <summary>
        /// When set, the SignTo methods leave the payload out of their output. ValidateParsed sets
        /// it when the parsed payload part is empty and then checks the signature over FData
        /// instead.
        /// </summary>
        protected internal bool FDetachedContent;
        
        protected internal SBJSON.TElJsonArray FProtectedHeaders;
        
        /// <summary>
        /// Unprotected counterpart of FProtectedHeaders. After multi-signature validation, an empty
        /// object stands in for a signature without a "header" member, so indexes stay aligned with
        /// the protected array.
        /// </summary>
        protected internal SBJSON.TElJsonArray FUnprotectedHeaders;
        
        /// <summary>
        /// Lets a jwvrNotSigned result count as success, and lets "alg":"none" through
        /// ValidateParsed instead of raising an error.
        /// </summary>
        protected internal bool FAcceptNotSigned;
        
        /// <summary>
        /// Results of the last Validate call, one entry per signature checked, exposed through
        /// ValidationResults.
        /// </summary>
        protected internal TSBJWValidationResult[] FResults;
        
        /// <summary>
        /// Algorithm of the most recently parsed signature in multi-signature validation.
        /// ValidateJSON compares every per-signature algorithm against it before publishing it.
        /// </summary>
        protected internal TSBJWSignAlgorithm FActualAlgorithm;
        
        /// <summary>
        /// Base64url header part. Sign writes it and the SignTo methods read and release it. On
        /// validation, ValidateCompact or ValidateParsedJSON fills it before ValidateParsed reads
        /// it.
        /// </summary>
        protected internal string FEncodedHeader;
        
        /// <summary>
        /// Payload part in the same flow. An empty value after parsing means the content is
        /// detached and must come from FData.
        /// </summary>
        protected internal string FEncodedPayload;
        
        /// <summary>
        /// Base64url signature part. It is empty for alg none, and the SignTo methods then omit it
        /// or leave the third compact part blank.
        /// </summary>
        protected internal string FEncodedSignature;
        
        /// <summary>
        /// True: the payload is base64url-encoded. False: the UTF-8 text of FData is used verbatim
        /// and the protected header gets "b64": false. Validation reads it back from that header,
        /// defaulting to true.
        /// </summary>
        protected internal bool FPayloadBase64;
        
        /// <summary>
        /// Lets generic typed references go through FreeAndNil, which takes a ref object. The value
        /// passes through an object temporary, and whatever FreeAndNil leaves there is cast back
        /// into the caller's variable.
        /// </summary>
        private static void FreeAndNilObject<T>(ref T Obj) where T : class {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = (T) Temp;
        }
        
        /// <summary>
        /// Maps one outcome to pass or fail. jwvrSuccess passes, jwvrNotSigned passes only when
        /// AcceptNotSigned is on, and every other value fails.
        /// </summary>
        protected internal bool IsValidationSuccess(TSBJWValidationResult AResult) {
            bool result = default;
            TSBJWValidationResult caseVar = default(TSBJWValidationResult);
            caseVar = AResult;
            switch (caseVar) {
                case TSBJWValidationResult.jwvrSuccess:
                    result = true;
                    break;
                case TSBJWValidationResult.jwvrNotSigned:
                    result = FAcceptNotSigned;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
        
        /// <summary>
        /// Passes when at least one entry passes, so a multi-signature document is accepted if any
        /// single signature checks out. For example [jwvrInvalidSignature, jwvrSuccess] passes, and
        /// [jwvrNotSigned] passes only with AcceptNotSigned set.
        /// </summary>
        protected internal bool IsValidationSuccess(TSBJWValidationResult[] Results) {
            bool result = default;
            int I = 0;
            // Null and zero-length arrays both fail here, before the loop runs.
            result = ((Results != null) ? Results.Length : 0) > 0;
            if (result) {
                result = false;
                for (I = 0; I <= Results.Length - 1; I++) {
                    if (IsValidationSuccess(Results[I])) {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Keeps the FProtectedHeaders instance created in the constructor and calls Assign on it
        /// instead of swapping the reference, so Destroy frees the object this class created.
        /// </summary>
        protected internal void SetProtectedHeaders(SBJSON.TElJsonArray Value) {
            FProtectedHeaders.Assign(Value);
        }
        
        /// <summary>
        /// Same pattern as SetProtectedHeaders, applied to the unprotected array.
        /// </summary>
        protected internal void SetUnprotectedHeadersHeaders(SBJSON.TElJsonArray Value) {
            FUnprotectedHeaders.Assign(Value);
        }
        
        /// <summary>
        /// Signs FData with a JWK and stores the encoded header, payload and signature in the
        /// F-prefixed string fields for the caller to assemble. ProtectedHeader is only read,
        /// through a copy into Header. UnprotectedHeader is passed straight to the header setters,
        /// which is why SignToJSON hands in a scratch copy rather than FUnprotectedHeader.
        /// </summary>
        protected internal void Sign(SBJSON.TElJsonObject ProtectedHeader, SBJSON.TElJsonObject UnprotectedHeader, TElJWKey Key) {
            SBJSON.TElJsonObject Header = new SBJSON.TElJsonObject();
            string SigningInput = default;
            try {
                // Work on a copy so the alg, key and b64 values added below never land in the
                // caller's protected header object.
                Header.Assign(ProtectedHeader);
                // Resolution order is: the Algorithm property, then an "alg" already present in
                // either header, then the key's own algorithm, then none. For example, with
                // FAlgorithm unknown, no "alg" and a key whose GetSignAlgorithm gives RS256, the
                // result is RS256. With no key at all it ends at none and the signature part is
                // empty.
                TSBJWSignAlgorithm Algorithm = FAlgorithm;
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown) {
                    Algorithm = __Global.ParseJWSignAlgorithm(GetStringValueFromHeaders(Header, UnprotectedHeader, null, false, "alg", SBStrUtils.__Global.EmptyString));
                }
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown && Key != null) {
                    Algorithm = Key.GetSignAlgorithm();
                }
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown) {
                    Algorithm = TSBJWSignAlgorithm.jwsalNone;
                }
                SetStringValueInHeaders(Header, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int) Algorithm]);
                UpdateHeadersFromKey(Header, UnprotectedHeader, null, Key);
                // Written again after UpdateHeadersFromKey so that, whatever that call does to the
                // headers, "alg" ends up naming the algorithm passed to SignCalc.
                SetStringValueInHeaders(Header, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int) Algorithm]);
                // The b64 flag goes into Header alone (the other two header slots are null). That
                // is the copy that becomes the protected part, so the flag is covered by the
                // signature.
                if (FPayloadBase64) {
                    FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
                }
                else {
                    SetBooleanValueInHeaders(Header, null, null, "b64", false);
                    // Unencoded payload: the UTF-8 text of FData is placed verbatim in both the
                    // signing input and the output.
                    FEncodedPayload = SBStrUtils.__Global.UTF8ToStr(FData);
                }
                // An empty protected header yields an empty first part, making the signing input
                // ".P", instead of the encoding of an empty object.
                if (Header.Count > 0) {
                    FEncodedHeader = __Global.Base64UrlEncode(Header.Write());
                }
                else {
                    FEncodedHeader = SBStrUtils.__Global.EmptyString;
                }
                // The signed bytes are the UTF-8 form of header part, a dot, and payload part,
                // e.g. "H" + "." + "P". Validation rebuilds the same string.
                SigningInput = FEncodedHeader + "." + FEncodedPayload;
                FEncodedSignature = SignCalc(SigningInput, Algorithm, Key);
            }
            finally {
                FreeAndNilObject(ref Header);
                SBUtils.__Global.ReleaseString(ref SigningInput);
            }
        }
        
        /// <summary>
        /// Certificate counterpart of the key overload. The fallback algorithm is derived from the
        /// certificate's public key algorithm, header fields come from the certificate and Chain,
        /// and signing uses the certificate's key material instead of a JWK.
        /// </summary>
        protected internal void Sign(SBJSON.TElJsonObject ProtectedHeader, SBJSON.TElJsonObject UnprotectedHeader, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) {
            SBJSON.TElJsonObject Header = new SBJSON.TElJsonObject();
            string SigningInput = default;
            try {
                Header.Assign(ProtectedHeader);
                TSBJWSignAlgorithm Algorithm = FAlgorithm;
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown) {
                    Algorithm = __Global.ParseJWSignAlgorithm(GetStringValueFromHeaders(Header, UnprotectedHeader, null, false, "alg", SBStrUtils.__Global.EmptyString));
                }
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown && Cert != null) {
                    // Only reached when neither the property nor the headers name an algorithm.
                    // The hash hint passed is always the SHA-256 constant.
                    Algorithm = __Global.ChooseJWSignAlgorithmByCertificateAlgorithm(Cert.PublicKeyAlgorithm, HashAlgorithmSHA256, false);
                }
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown) {
                    Algorithm = TSBJWSignAlgorithm.jwsalNone;
                }
                UpdateHeadersFromCert(Header, UnprotectedHeader, null, Cert, Chain);
                // Unlike the key overload, "alg" is written once, after the certificate fields
                // have been added to the headers.
                SetStringValueInHeaders(Header, UnprotectedHeader, null, "alg", __Global.SSignAlgorithmValues[(int) Algorithm]);
                if (FPayloadBase64) {
                    FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
                }
                else {
                    SetBooleanValueInHeaders(Header, null, null, "b64", false);
                    FEncodedPayload = SBStrUtils.__Global.UTF8ToStr(FData);
                }
                if (Header.Count > 0) {
                    FEncodedHeader = __Global.Base64UrlEncode(Header.Write());
                }
                else {
                    FEncodedHeader = SBStrUtils.__Global.EmptyString;
                }
                SigningInput = FEncodedHeader + "." + FEncodedPayload;
                FEncodedSignature = SignCalc(SigningInput, Algorithm, Cert);
            }
            finally {
                FreeAndNilObject(ref Header);
                SBUtils.__Global.ReleaseString(ref SigningInput);
            }
        }
        
        /// <summary>
        /// Returns the base64url signature text for SigningInput, or an empty string for none,
        /// which is how an unsigned token gets an empty third part. RS and PS both go to
        /// SignCalcRSASSA, and SetupRSASSA tells them apart by the algorithm value.
        /// </summary>
        protected internal string SignCalc(string SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            string result = default;
            byte[] Signature = default;
            byte[] SigningInputData = default;
            if (Algorithm != TSBJWSignAlgorithm.jwsalNone) {
                // The text becomes UTF-8 bytes once, and these are released in the finally block
                // whether or not the signer throws.
                SigningInputData = SBStrUtils.__Global.StrToUTF8(SigningInput);
                try {
                    switch (Algorithm) {
                        case TSBJWSignAlgorithm.jwsalHS256:
                        case TSBJWSignAlgorithm.jwsalHS384:
                        case TSBJWSignAlgorithm.jwsalHS512:
                            Signature = SignCalcHMACSHA(SigningInputData, Algorithm, Key);
                            break;
                        case TSBJWSignAlgorithm.jwsalRS256:
                        case TSBJWSignAlgorithm.jwsalRS384:
                        case TSBJWSignAlgorithm.jwsalRS512:
                            Signature = SignCalcRSASSA(SigningInputData, Algorithm, Key);
                            break;
                        case TSBJWSignAlgorithm.jwsalES256:
                        case TSBJWSignAlgorithm.jwsalES384:
                        case TSBJWSignAlgorithm.jwsalES512:
                        case TSBJWSignAlgorithm.jwsalES256K:
                        case TSBJWSignAlgorithm.jwsalES512K:
                        case TSBJWSignAlgorithm.jwsalESKP:
                            Signature = SignCalcECDSA(SigningInputData, Algorithm, Key);
                            break;
                        case TSBJWSignAlgorithm.jwsalPS256:
                        case TSBJWSignAlgorithm.jwsalPS384:
                        case TSBJWSignAlgorithm.jwsalPS512:
                            Signature = SignCalcRSASSA(SigningInputData, Algorithm, Key);
                            break;
                        case TSBJWSignAlgorithm.jwsalMLDSA65:
                        case TSBJWSignAlgorithm.jwsalMLDSA65_RSA3072_PSS_SHA512:
                        case TSBJWSignAlgorithm.jwsalMLDSA65_ECDSA_BRAINPOOLP256R1_SHA512:
                            Signature = SignCalcMLDSA(SigningInputData, Algorithm, Key);
                            break;
                    }
                }
                finally {
                    SBUtils.__Global.ReleaseArray(ref SigningInputData);
                }
                // Standard base64 of the raw signature is converted to the URL-safe alphabet used
                // in JWS, then the raw bytes are released.
                result = SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Signature, false));
                SBUtils.__Global.ReleaseArray(ref Signature);
            }
            else {
                result = SBStrUtils.__Global.EmptyString;
            }
            return result;
        }
        
        /// <summary>
        /// Converts the text to UTF-8 and signs it as data, not as a precomputed hash.
        /// </summary>
        protected internal string SignCalc(string SigningInput, TSBJWSignAlgorithm Algorithm, SBX509.TElX509Certificate Cert) {
            return SignCalc(SBStrUtils.__Global.StrToUTF8(SigningInput), false, Algorithm, Cert);
        }
        
        /// <summary>
        /// Signs with a certificate over raw input or, with InputIsHash, over a digest computed
        /// elsewhere. A dead certificate raises an error only for algorithms other than none. The
        /// key material is cast to the class each family needs, so a certificate whose key belongs
        /// to another family makes the cast throw InvalidCastException.
        /// </summary>
        protected internal string SignCalc(byte[] SigningInput, bool InputIsHash, TSBJWSignAlgorithm Algorithm, SBX509.TElX509Certificate Cert) {
            string result = default;
            byte[] Signature = default;
            if (Algorithm != TSBJWSignAlgorithm.jwsalNone) {
                if (!SBUtils.__Global.IsAlive(Cert)) {
                    throw new EElJWCryptoError("No certificate available");
                }
                switch (Algorithm) {
                    case TSBJWSignAlgorithm.jwsalRS256:
                    case TSBJWSignAlgorithm.jwsalRS384:
                    case TSBJWSignAlgorithm.jwsalRS512:
                        Signature = SignCalcRSASSA(SigningInput, InputIsHash, Algorithm, ((SBPublicKeyCrypto.TElRSAKeyMaterial) Cert.KeyMaterial));
                        break;
                    case TSBJWSignAlgorithm.jwsalES256:
                    case TSBJWSignAlgorithm.jwsalES384:
                    case TSBJWSignAlgorithm.jwsalES512:
                    case TSBJWSignAlgorithm.jwsalES256K:
                    case TSBJWSignAlgorithm.jwsalES512K:
                    case TSBJWSignAlgorithm.jwsalESKP:
                        Signature = SignCalcECDSA(SigningInput, InputIsHash, Algorithm, ((SBPublicKeyCrypto.TElECKeyMaterial) Cert.KeyMaterial));
                        break;
                    case TSBJWSignAlgorithm.jwsalPS256:
                    case TSBJWSignAlgorithm.jwsalPS384:
                    case TSBJWSignAlgorithm.jwsalPS512:
                        Signature = SignCalcRSASSA(SigningInput, InputIsHash, Algorithm, ((SBPublicKeyCrypto.TElRSAKeyMaterial) Cert.KeyMaterial));
                        break;
                    case TSBJWSignAlgorithm.jwsalMLDSA65:
                    case TSBJWSignAlgorithm.jwsalMLDSA65_RSA3072_PSS_SHA512:
                    case TSBJWSignAlgorithm.jwsalMLDSA65_ECDSA_BRAINPOOLP256R1_SHA512:
                        Signature = SignCalcMLDSA(SigningInput, InputIsHash, Algorithm, ((SBPublicKeyCrypto.TElMLDSAKeyMaterial) Cert.KeyMaterial));
                        break;
                }
                result = SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Signature, false));
                SBUtils.__Global.ReleaseArray(ref Signature);
            }
            else {
                result = SBStrUtils.__Global.EmptyString;
            }
            return result;
        }
        
        /// <summary>
        /// Signs with an ECDSA key. An imported EC key material object is used as is. Otherwise a
        /// temporary one is filled from the JWK via SaveToKeyMaterial with false, and freed
        /// afterwards even on error.
        /// </summary>
        protected internal byte[] SignCalcECDSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            byte[] result = default;
            SBPublicKeyCrypto.TElECKeyMaterial KM = default;
            if (!(Key.FImportedKey is SBPublicKeyCrypto.TElECKeyMaterial)) {
                KM = new SBPublicKeyCrypto.TElECKeyMaterial(GetCPM(), null);
                try {
                    Key.SaveToKeyMaterial(KM, false);
                    result = SignCalcECDSA(SigningInput, false, Algorithm, KM);
                }
                finally {
                    FreeAndNilObject(ref KM);
                }
            }
            else {
                result = SignCalcECDSA(SigningInput, false, Algorithm, (Key.FImportedKey as SBPublicKeyCrypto.TElECKeyMaterial));
            }
            return result;
        }
        
        /// <summary>
        /// The first SignDetached call runs with an empty buffer and SignatureLen 0. The buffer is
        /// then sized to whatever SignatureLen holds and the second call writes into it. The last
        /// SetLength trims to the final SignatureLen.
        /// </summary>
        protected internal byte[] SignCalcECDSA(byte[] SigningInput, bool InputIsHash, TSBJWSignAlgorithm Algorithm, SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial) {
            int SignatureLen = 0;
            // Constructed with the ECDSA-SHA256 identifier for every variant. SetupECDSA then
            // assigns HashAlgorithm from Algorithm.
            SBPublicKeyCrypto.TElECDSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(((byte[]) SBConstants.__Global.SB_OID_ECDSA_SHA256), null);
            byte[] result = default;
            try {
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.InputIsHash = InputIsHash;
                SetupECDSA(Crypto, Algorithm);
                SignatureLen = 0;
                SBUtils.__Global.SetLength(ref result, 0);
                Crypto.SignDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ref result, 0, ref SignatureLen);
                SBUtils.__Global.SetLength(ref result, SignatureLen);
                Crypto.SignDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ref result, 0, ref SignatureLen);
                SBUtils.__Global.SetLength(ref result, SignatureLen);
                // The output is converted with ConvertDSASignatureToRaw, sized by the curve's
                // FieldBits, because JWS carries an ECDSA signature as two fixed-width halves,
                // e.g. 32 + 32 bytes for ES256.
                result = SBDSA.__Global.ConvertDSASignatureToRaw(result, KeyMaterial.FieldBits);
            }
            finally {
                FreeAndNilObject(ref Crypto);
            }
            return result;
        }
        
        /// <summary>
        /// Computes the MAC over the signing input using the JWK's KeyValue as the secret. An
        /// algorithm outside HS256, HS384 and HS512 maps to HMAC-SHA256. Validation reuses this
        /// method to recompute the MAC.
        /// </summary>
        protected internal byte[] SignCalcHMACSHA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            byte[] result = default;
            int HashAlgorithm = default;
            switch (Algorithm) {
                case TSBJWSignAlgorithm.jwsalHS256:
                    HashAlgorithm = MacAlgorithmHMACSHA256;
                    break;
                case TSBJWSignAlgorithm.jwsalHS384:
                    HashAlgorithm = MacAlgorithmHMACSHA384;
                    break;
                case TSBJWSignAlgorithm.jwsalHS512:
                    HashAlgorithm = MacAlgorithmHMACSHA512;
                    break;
                default:
                    HashAlgorithm = MacAlgorithmHMACSHA256;
                    break;
            }
            result = CalcHMACSHA(HashAlgorithm, Key.KeyValue, SigningInput);
            return result;
        }
        
        /// <summary>
        /// Signs with an RSA key. Imported RSA key material is used directly; otherwise a temporary
        /// copy is built from the JWK and freed even if signing throws.
        /// </summary>
        protected internal byte[] SignCalcRSASSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            byte[] result = default;
            SBPublicKeyCrypto.TElRSAKeyMaterial KM = default;
            if (!(Key.FImportedKey is SBPublicKeyCrypto.TElRSAKeyMaterial)) {
                KM = new SBPublicKeyCrypto.TElRSAKeyMaterial(GetCPM(), null);
                try {
                    Key.SaveToKeyMaterial(KM, false);
                    result = SignCalcRSASSA(SigningInput, false, Algorithm, KM);
                }
                finally {
                    FreeAndNilObject(ref KM);
                }
            }
            else {
                result = SignCalcRSASSA(SigningInput, false, Algorithm, (Key.FImportedKey as SBPublicKeyCrypto.TElRSAKeyMaterial));
            }
            return result;
        }
        
        /// <summary>
        /// Covers both RSASSA-PKCS1-v1_5 (RS) and PSS (PS). SetupRSASSA sets padding type, hash,
        /// MGF and salt before the same two-call SignDetached sizing used for ECDSA. RSA output is
        /// returned unchanged, with no raw conversion.
        /// </summary>
        protected internal byte[] SignCalcRSASSA(byte[] SigningInput, bool InputIsHash, TSBJWSignAlgorithm Algorithm, SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial) {
            int SignatureLen = 0;
            SBPublicKeyCrypto.TElRSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(GetCPM(), null);
            byte[] result = default;
            try {
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.InputIsHash = InputIsHash;
                SetupRSASSA(Crypto, Algorithm);
                SignatureLen = 0;
                SBUtils.__Global.SetLength(ref result, 0);
                Crypto.SignDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ref result, 0, ref SignatureLen);
                SBUtils.__Global.SetLength(ref result, SignatureLen);
                Crypto.SignDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ref result, 0, ref SignatureLen);
                SBUtils.__Global.SetLength(ref result, SignatureLen);
            }
            finally {
                FreeAndNilObject(ref Crypto);
            }
            return result;
        }
        
        /// <summary>
        /// Signs with an ML-DSA key. Imported ML-DSA material is reused as is; otherwise a
        /// temporary one is filled from the JWK and freed afterwards.
        /// </summary>
        protected internal byte[] SignCalcMLDSA(byte[] SigningInput, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            byte[] result = default;
            SBPublicKeyCrypto.TElMLDSAKeyMaterial KM = default;
            if (!(Key.FImportedKey is SBPublicKeyCrypto.TElMLDSAKeyMaterial)) {
                KM = new SBPublicKeyCrypto.TElMLDSAKeyMaterial(GetCPM(), null);
                try {
                    Key.SaveToKeyMaterial(KM, false);
                    result = SignCalcMLDSA(SigningInput, false, Algorithm, KM);
                }
                finally {
                    FreeAndNilObject(ref KM);
                }
            }
            else {
                result = SignCalcMLDSA(SigningInput, false, Algorithm, (Key.FImportedKey as SBPublicKeyCrypto.TElMLDSAKeyMaterial));
            }
            return result;
        }
        
        /// <summary>
        /// The ML-DSA variant, including the composite ones, comes from the key material's
        /// AlgorithmOID. No hash or padding setup is done before the two-call signing.
        /// </summary>
        protected internal byte[] SignCalcMLDSA(byte[] SigningInput, bool InputIsHash, TSBJWSignAlgorithm Algorithm, SBPublicKeyCrypto.TElMLDSAKeyMaterial KeyMaterial) {
            int SignatureLen = 0;
            SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto(KeyMaterial.AlgorithmOID, null);
            byte[] result = default;
            try {
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.InputIsHash = InputIsHash;
                SignatureLen = 0;
                SBUtils.__Global.SetLength(ref result, 0);
                Crypto.SignDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ref result, 0, ref SignatureLen);
                SBUtils.__Global.SetLength(ref result, SignatureLen);
                Crypto.SignDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ref result, 0, ref SignatureLen);
                SBUtils.__Global.SetLength(ref result, SignatureLen);
            }
            finally {
                FreeAndNilObject(ref Crypto);
            }
            return result;
        }
        
        /// <summary>
        /// Chooses the hash by algorithm: ES256 and ES256K use SHA-256, ES384 uses SHA-384, and
        /// ES512, ES512K and ESKP use SHA-512. Any other value leaves HashAlgorithm as the
        /// constructor set it.
        /// </summary>
        protected internal static void SetupECDSA(SBPublicKeyCrypto.TElECDSAPublicKeyCrypto Crypto, TSBJWSignAlgorithm Algorithm) {
            switch (Algorithm) {
                case TSBJWSignAlgorithm.jwsalES256:
                    Crypto.HashAlgorithm = HashAlgorithmSHA256;
                    break;
                case TSBJWSignAlgorithm.jwsalES384:
                    Crypto.HashAlgorithm = HashAlgorithmSHA384;
                    break;
                case TSBJWSignAlgorithm.jwsalES512:
                    Crypto.HashAlgorithm = HashAlgorithmSHA512;
                    break;
                case TSBJWSignAlgorithm.jwsalES256K:
                    Crypto.HashAlgorithm = HashAlgorithmSHA256;
                    break;
                case TSBJWSignAlgorithm.jwsalES512K:
                    Crypto.HashAlgorithm = HashAlgorithmSHA512;
                    break;
                case TSBJWSignAlgorithm.jwsalESKP:
                    Crypto.HashAlgorithm = HashAlgorithmSHA512;
                    break;
            }
        }
        
        /// <summary>
        /// The first switch picks the hash from the digit suffix that RS and PS share. The second
        /// switch picks the padding scheme and its parameters.
        /// </summary>
        protected internal static void SetupRSASSA(SBPublicKeyCrypto.TElRSAPublicKeyCrypto Crypto, TSBJWSignAlgorithm Algorithm) {
            switch (Algorithm) {
                case TSBJWSignAlgorithm.jwsalRS256:
                case TSBJWSignAlgorithm.jwsalPS256:
                    Crypto.HashAlgorithm = HashAlgorithmSHA256;
                    break;
                case TSBJWSignAlgorithm.jwsalRS384:
                case TSBJWSignAlgorithm.jwsalPS384:
                    Crypto.HashAlgorithm = HashAlgorithmSHA384;
                    break;
                case TSBJWSignAlgorithm.jwsalRS512:
                case TSBJWSignAlgorithm.jwsalPS512:
                    Crypto.HashAlgorithm = HashAlgorithmSHA512;
                    break;
            }
            // PKCS#1 v1.5 uses no mask generation, hence MGFAlgorithm 0. PSS uses MGF1 with the
            // same hash and a salt as long as the hash output: PS256 gives 32 bytes, PS384 gives
            // 48, PS512 gives 64. The same settings are applied on verification, so both sides
            // agree.
            switch (Algorithm) {
                case TSBJWSignAlgorithm.jwsalRS256:
                case TSBJWSignAlgorithm.jwsalRS384:
                case TSBJWSignAlgorithm.jwsalRS512:
                    Crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                    Crypto.MGFAlgorithm = 0;
                    break;
                case TSBJWSignAlgorithm.jwsalPS256:
                case TSBJWSignAlgorithm.jwsalPS384:
                case TSBJWSignAlgorithm.jwsalPS512:
                    Crypto.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
                    switch (Algorithm) {
                        case TSBJWSignAlgorithm.jwsalPS256:
                            Crypto.MGFAlgorithm = MGF1AlgorithmSHA256;
                            Crypto.SaltSize = 32;
                            break;
                        case TSBJWSignAlgorithm.jwsalPS384:
                            Crypto.MGFAlgorithm = MGF1AlgorithmSHA384;
                            Crypto.SaltSize = 48;
                            break;
                        case TSBJWSignAlgorithm.jwsalPS512:
                            Crypto.MGFAlgorithm = MGF1AlgorithmSHA512;
                            Crypto.SaltSize = 64;
                            break;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Verifies a signature over the UTF-8 form of SigningInput with a JWK. The library outcome
        /// becomes a JWS result through the VerificationResults table, indexed by the outcome's
        /// ordinal. None counts as success here, and algorithms outside the listed families map to
        /// pkvrFailure.
        /// </summary>
        protected internal TSBJWValidationResult ValidateCalc(string SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            TSBJWValidationResult result = default;
            SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerifyResult = default;
            byte[] SigningInputData = default;
            SigningInputData = SBStrUtils.__Global.StrToUTF8(SigningInput);
            try {
                switch (Algorithm) {
                    case TSBJWSignAlgorithm.jwsalHS256:
                    case TSBJWSignAlgorithm.jwsalHS384:
                    case TSBJWSignAlgorithm.jwsalHS512:
                        VerifyResult = ValidateCalcHMACSHA(SigningInputData, Signature, Algorithm, Key);
                        break;
                    case TSBJWSignAlgorithm.jwsalRS256:
                    case TSBJWSignAlgorithm.jwsalRS384:
                    case TSBJWSignAlgorithm.jwsalRS512:
                        VerifyResult = ValidateCalcRSASSA(SigningInputData, Signature, Algorithm, Key);
                        break;
                    case TSBJWSignAlgorithm.jwsalES256:
                    case TSBJWSignAlgorithm.jwsalES384:
                    case TSBJWSignAlgorithm.jwsalES512:
                    case TSBJWSignAlgorithm.jwsalES256K:
                    case TSBJWSignAlgorithm.jwsalES512K:
                    case TSBJWSignAlgorithm.jwsalESKP:
                        VerifyResult = ValidateCalcECDSA(SigningInputData, Signature, Algorithm, Key);
                        break;
                    case TSBJWSignAlgorithm.jwsalPS256:
                    case TSBJWSignAlgorithm.jwsalPS384:
                    case TSBJWSignAlgorithm.jwsalPS512:
                        VerifyResult = ValidateCalcRSASSA(SigningInputData, Signature, Algorithm, Key);
                        break;
                    case TSBJWSignAlgorithm.jwsalMLDSA65:
                    case TSBJWSignAlgorithm.jwsalMLDSA65_RSA3072_PSS_SHA512:
                    case TSBJWSignAlgorithm.jwsalMLDSA65_ECDSA_BRAINPOOLP256R1_SHA512:
                        VerifyResult = ValidateCalcMLDSA(SigningInputData, Signature, Algorithm, Key);
                        break;
                    case TSBJWSignAlgorithm.jwsalNone:
                        VerifyResult = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
                        break;
                    default:
                        VerifyResult = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
                        break;
                }
                result = __Global.VerificationResults[((int) VerifyResult)];
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref SigningInputData);
            }
            return result;
        }
        
        /// <summary>
        /// Converts the text to UTF-8 and verifies it as data, with InputIsHash false.
        /// </summary>
        protected internal TSBJWValidationResult ValidateCalc(string SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBX509.TElX509Certificate Cert) {
            return ValidateCalc(SBStrUtils.__Global.StrToUTF8(SigningInput), false, Signature, Algorithm, Cert);
        }
        
        /// <summary>
        /// Checks run in this order: none succeeds without needing a certificate, a missing or dead
        /// certificate gives jwvrKeyNotFound, and HS algorithms give key-not-found because a
        /// certificate supplies no shared secret. The remaining families cast the certificate's key
        /// material, as in SignCalc.
        /// </summary>
        protected internal TSBJWValidationResult ValidateCalc(byte[] SigningInput, bool InputIsHash, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBX509.TElX509Certificate Cert) {
            TSBJWValidationResult result = default;
            SBPublicKeyCrypto.TSBPublicKeyVerificationResult PublicKeyVerificationResult = default;
            if (Algorithm == TSBJWSignAlgorithm.jwsalNone) {
                result = TSBJWValidationResult.jwvrSuccess;
                return result;
            }
            if (!SBUtils.__Global.IsAlive(Cert)) {
                result = TSBJWValidationResult.jwvrKeyNotFound;
                return result;
            }
            switch (Algorithm) {
                case TSBJWSignAlgorithm.jwsalHS256:
                case TSBJWSignAlgorithm.jwsalHS384:
                case TSBJWSignAlgorithm.jwsalHS512:
                    PublicKeyVerificationResult = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound;
                    break;
                case TSBJWSignAlgorithm.jwsalRS256:
                case TSBJWSignAlgorithm.jwsalRS384:
                case TSBJWSignAlgorithm.jwsalRS512:
                    PublicKeyVerificationResult = ValidateCalcRSASSA(SigningInput, InputIsHash, Signature, Algorithm, ((SBPublicKeyCrypto.TElRSAKeyMaterial) Cert.KeyMaterial));
                    break;
                case TSBJWSignAlgorithm.jwsalES256:
                case TSBJWSignAlgorithm.jwsalES384:
                case TSBJWSignAlgorithm.jwsalES512:
                case TSBJWSignAlgorithm.jwsalES256K:
                case TSBJWSignAlgorithm.jwsalES512K:
                case TSBJWSignAlgorithm.jwsalESKP:
                    PublicKeyVerificationResult = ValidateCalcECDSA(SigningInput, InputIsHash, Signature, Algorithm, ((SBPublicKeyCrypto.TElECKeyMaterial) Cert.KeyMaterial));
                    break;
                case TSBJWSignAlgorithm.jwsalPS256:
                case TSBJWSignAlgorithm.jwsalPS384:
                case TSBJWSignAlgorithm.jwsalPS512:
                    PublicKeyVerificationResult = ValidateCalcRSASSA(SigningInput, InputIsHash, Signature, Algorithm, ((SBPublicKeyCrypto.TElRSAKeyMaterial) Cert.KeyMaterial));
                    break;
                case TSBJWSignAlgorithm.jwsalMLDSA65:
                case TSBJWSignAlgorithm.jwsalMLDSA65_RSA3072_PSS_SHA512:
                case TSBJWSignAlgorithm.jwsalMLDSA65_ECDSA_BRAINPOOLP256R1_SHA512:
                    PublicKeyVerificationResult = ValidateCalcMLDSA(SigningInput, InputIsHash, Signature, Algorithm, ((SBPublicKeyCrypto.TElMLDSAKeyMaterial) Cert.KeyMaterial));
                    break;
                default:
                    PublicKeyVerificationResult = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
                    break;
            }
            result = __Global.VerificationResults[((int) PublicKeyVerificationResult)];
            return result;
        }
        
        /// <summary>
        /// Unlike signing, this always builds a fresh EC key material from the JWK, passing true to
        /// SaveToKeyMaterial. It is freed after verification even if that throws.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcECDSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            SBPublicKeyCrypto.TElECKeyMaterial KM = new SBPublicKeyCrypto.TElECKeyMaterial(GetCPM(), null);
            try {
                Key.SaveToKeyMaterial(KM, true);
                return ValidateCalcECDSA(SigningInput, false, Signature, Algorithm, KM);
            }
            finally {
                FreeAndNilObject(ref KM);
            }
        }
        
        /// <summary>
        /// Converts the raw JWS signature back with ConvertDSASignatureFromRaw, using the same
        /// FieldBits width as signing, before handing it to VerifyDetached together with the
        /// signing input.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcECDSA(byte[] SigningInput, bool InputIsHash, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial) {
            SBPublicKeyCrypto.TElECDSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(((byte[]) SBConstants.__Global.SB_OID_ECDSA_SHA256), GetCPM(), null);
            try {
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.InputIsHash = InputIsHash;
                SetupECDSA(Crypto, Algorithm);
                byte[] ASN1Signature = SBDSA.__Global.ConvertDSASignatureFromRaw(Signature, KeyMaterial.FieldBits);
                return Crypto.VerifyDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), ASN1Signature, 0, ((ASN1Signature != null) ? ASN1Signature.Length : 0));
            }
            finally {
                FreeAndNilObject(ref Crypto);
            }
        }
        
        /// <summary>
        /// An HMAC cannot be checked with a public key, so the MAC is recomputed with the same key
        /// and algorithm and compared as a whole. Any mismatch gives pkvrInvalidSignature.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcHMACSHA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            byte[] CalculatedSignature = SignCalcHMACSHA(SigningInput, Algorithm, Key);
            SBPublicKeyCrypto.TSBPublicKeyVerificationResult result = default;
            if (SBBufferUtils.__Global.CompareArrays(Signature, CalculatedSignature) == 0) {
                result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
            }
            else {
                result = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
            }
            return result;
        }
        
        /// <summary>
        /// Fills a temporary RSA key material from the JWK with true, verifies, and frees it in
        /// every case.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcRSASSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            SBPublicKeyCrypto.TElRSAKeyMaterial KM = new SBPublicKeyCrypto.TElRSAKeyMaterial(GetCPM(), null);
            try {
                Key.SaveToKeyMaterial(KM, true);
                return ValidateCalcRSASSA(SigningInput, false, Signature, Algorithm, KM);
            }
            finally {
                FreeAndNilObject(ref KM);
            }
        }
        
        /// <summary>
        /// Verifies after the same SetupRSASSA configuration used for signing, so RS and PS
        /// signatures are checked with matching padding, hash, MGF and salt.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcRSASSA(byte[] SigningInput, bool InputIsHash, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial) {
            SBPublicKeyCrypto.TElRSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(GetCPM(), null);
            try {
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.InputIsHash = InputIsHash;
                SetupRSASSA(Crypto, Algorithm);
                return Crypto.VerifyDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), Signature, 0, ((Signature != null) ? Signature.Length : 0));
            }
            finally {
                FreeAndNilObject(ref Crypto);
            }
        }
        
        /// <summary>
        /// Fills a temporary ML-DSA key material from the JWK with true, verifies, and frees it in
        /// every case.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcMLDSA(byte[] SigningInput, byte[] Signature, TSBJWSignAlgorithm Algorithm, TElJWKey Key) {
            SBPublicKeyCrypto.TElMLDSAKeyMaterial KM = new SBPublicKeyCrypto.TElMLDSAKeyMaterial(GetCPM(), null);
            try {
                Key.SaveToKeyMaterial(KM, true);
                return ValidateCalcMLDSA(SigningInput, false, Signature, Algorithm, KM);
            }
            finally {
                FreeAndNilObject(ref KM);
            }
        }
        
        /// <summary>
        /// The verifier is built from the key material's AlgorithmOID, so the variant checked
        /// follows the key rather than Algorithm.
        /// </summary>
        protected internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidateCalcMLDSA(byte[] SigningInput, bool InputIsHash, byte[] Signature, TSBJWSignAlgorithm Algorithm, SBPublicKeyCrypto.TElMLDSAKeyMaterial KeyMaterial) {
            SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto(KeyMaterial.AlgorithmOID, GetCPM(), null);
            try {
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.InputIsHash = InputIsHash;
                return Crypto.VerifyDetached(SigningInput, 0, ((SigningInput != null) ? SigningInput.Length : 0), Signature, 0, ((Signature != null) ? Signature.Length : 0));
            }
            finally {
                FreeAndNilObject(ref Crypto);
            }
        }
        
        /// <summary>
        /// Splits "header.payload.signature" into the shared encoded fields and validates it as a
        /// single signature. It always returns a one-element array. Parse and validation errors
        /// propagate as exceptions rather than becoming results.
        /// </summary>
        protected internal TSBJWValidationResult[] ValidateCompact(string Source, TElJWKey Key, TElJWKeySet KeySet, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Certs) {
            TSBJWValidationResult[] result = new TSBJWValidationResult[1];
            result[0] = TSBJWValidationResult.jwvrFailure;
            byte[] Signature;
            SBStringList.TElStringTokenizer Tokenizer = new SBStringList.TElStringTokenizer();
            try {
                // Empty tokens are kept so a detached token "H..S" yields an empty payload, which
                // ValidateParsed treats as detached content. Spaces around the parts are trimmed.
                Tokenizer.Delimiters = new string('.', 1);
                Tokenizer.TrimSpaces = true;
                Tokenizer.ReturnEmptyTokens = true;
                Tokenizer.SourceString = Source;
                // All three reads must succeed or the text is rejected as not compact. The third
                // part is read with GetRest rather than GetNext.
                if (!(Tokenizer.GetNext(ref FEncodedHeader) && Tokenizer.GetNext(ref FEncodedPayload) && Tokenizer.GetRest(ref FEncodedSignature))) {
                    throw new EElJWCryptoError("Invalid compact encoded signed JSON");
                }
                // An empty third part, as produced for alg none, becomes an empty byte array
                // instead of being decoded.
                if (SBStrUtils.__Global.StringIsEmpty(FEncodedSignature)) {
                    Signature = SBUtils.__Global.EmptyArray();
                }
                else {
                    Signature = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(FEncodedSignature));
                }
                // A null unprotected header and null arrays select the single-signature path,
                // which sets Algorithm and the single header properties.
                result[0] = ValidateParsed(Signature, null, Key, KeySet, Cert, Certs, null, null);
                // The shared encoded fields are released once ValidateParsed has used them.
                SBUtils.__Global.ReleaseArray(ref Signature);
                SBUtils.__Global.ReleaseString(ref FEncodedHeader);
                SBUtils.__Global.ReleaseString(ref FEncodedPayload);
                SBUtils.__Global.ReleaseString(ref FEncodedSignature);
            }
            finally {
                FreeAndNilObject(ref Tokenizer);
            }
            return result;
        }
        
        /// <summary>
        /// Handles three JSON shapes: a "signatures" array with several entries, one with a single
        /// entry, and the flattened form where protected, header and signature sit beside the
        /// payload. The payload is read once into FEncodedPayload and shared by every signature. A
        /// missing payload leaves it empty, which means detached content.
        /// </summary>
        protected internal TSBJWValidationResult[] ValidateJSON(SBJSON.TElJsonObject Source, TElJWKey Key, TElJWKeySet KeySet, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Certs) {
            TSBJWValidationResult[] result = new TSBJWValidationResult[0];
            TSBJWSignAlgorithm[] Algorithms = new TSBJWSignAlgorithm[0];
            int I = 0;
            FEncodedPayload = __Global.GetJSONValueIfExists(Source, "payload", SBStrUtils.__Global.EmptyString);
            SBJSON.TElJsonArray Signatures = Source.GetArrayIfExists("signatures");
            object localObj;
            if (Signatures != null) {
                // Several signatures: each one is validated into result[I] and its algorithm
                // noted, while ValidateParsed appends its headers to the two local arrays in the
                // same order.
                if (Signatures.Length > 1) {
                    localObj = result;
                    SBUtils.__Global.SetLength(ref localObj, Signatures.Length);
                    result = ((TSBJWValidationResult[]) localObj);
                    localObj = Algorithms;
                    SBUtils.__Global.SetLength(ref localObj, Signatures.Length);
                    Algorithms = ((TSBJWSignAlgorithm[]) localObj);
                    SBJSON.TElJsonArray ProtectedHeaders = new SBJSON.TElJsonArray();
                    try {
                        SBJSON.TElJsonArray UnprotectedHeaders = new SBJSON.TElJsonArray();
                        try {
                            int stop = Signatures.Length - 1;
                            I = 0;
                            if (I <= stop) {
                                do {
                                    result[I] = ValidateParsedJSON(Signatures.GetObject(I), Key, KeySet, Cert, Certs, ProtectedHeaders, UnprotectedHeaders);
                                    Algorithms[I] = FActualAlgorithm;
                                    I++;
                                } while (I != stop + 1);
                            }
                            // Headers and algorithm are published only when at least one signature
                            // passed. The algorithm is kept only if every signature used the one
                            // seen last. For example, RS256, RS256, ES256 leaves FActualAlgorithm
                            // at ES256; the first entry differs, so Algorithm becomes
                            // jwsalUnknown.
                            if (IsValidationSuccess(result)) {
                                int stop1 = Signatures.Length - 1;
                                I = 0;
                                if (I <= stop1) {
                                    do {
                                        if (Algorithms[I] != FActualAlgorithm) {
                                            FActualAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
                                            break;
                                        }
                                        I++;
                                    } while (I != stop1 + 1);
                                }
                                FAlgorithm = FActualAlgorithm;
                                // The single-header properties are emptied, and the per-signature
                                // arrays are filled via Assign from the local arrays before those
                                // are freed.
                                FProtectedHeader.Clear();
                                FProtectedHeaders.Assign(ProtectedHeaders);
                                FUnprotectedHeader.Clear();
                                FUnprotectedHeaders.Assign(UnprotectedHeaders);
                            }
                        }
                        finally {
                            FreeAndNilObject(ref UnprotectedHeaders);
                        }
                    }
                    finally {
                        FreeAndNilObject(ref ProtectedHeaders);
                    }
                }
                else {
                    localObj = result;
                    SBUtils.__Global.SetLength(ref localObj, 1);
                    result = ((TSBJWValidationResult[]) localObj);
                    result[0] = ValidateParsedJSON(Signatures.GetObject(0), Key, KeySet, Cert, Certs, null, null);
                }
            }
            else {
                localObj = result;
                SBUtils.__Global.SetLength(ref localObj, 1);
                result = ((TSBJWValidationResult[]) localObj);
                result[0] = ValidateParsedJSON(Source, Key, KeySet, Cert, Certs, null, null);
            }
            // The payload text is released for every shape; the decoded payload stays in FData.
            SBUtils.__Global.ReleaseString(ref FEncodedPayload);
            return result;
        }
        
        /// <summary>
        /// Core check for one signature, using FEncodedHeader and FEncodedPayload already set by
        /// the caller. It decodes the protected header, resolves the algorithm, rebuilds
        /// "header.payload", and tries keys then certificates until one result passes. It then
        /// records headers and algorithm in single or multi mode, and decodes the payload into
        /// FData. Signature is the decoded third part and may be empty.
        /// </summary>
        protected internal TSBJWValidationResult ValidateParsed(byte[] Signature, SBJSON.TElJsonObject UnprotectedHeader, TElJWKey Key, TElJWKeySet KeySet, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Certs, SBJSON.TElJsonArray ProtectedHeaders, SBJSON.TElJsonArray UnprotectedHeaders) {
            TSBJWValidationResult result = TSBJWValidationResult.jwvrFailure;
            string Kid = "";
            int I = 0;
            TElJWKey PreferredKey;
            TElJWKey CurrentKey;
            SBJSON.TElJsonObject Header;
            TSBJWSignAlgorithm Algorithm;
            // An absent protected part is treated as an empty header object, so "alg" must then
            // come from UnprotectedHeader.
            if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader)) {
                try {
                    Header = __Global.GetJSONObject(SBJSON.TElJsonEntity.Read(__Global.Base64UrlDecode(FEncodedHeader)), true);
                }
                catch (Exception E) {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                        SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "Base", "SBJWCrypto", "TElJWSignature", "ValidateParsed", E);
                    }
                    throw new EElJWCryptoError("Invalid encoded JSON signing/encryption header");
                }
            }
            else {
                Header = new SBJSON.TElJsonObject();
            }
            try {
                // The header lookup here passes true where Sign passes false. An "alg" that does
                // not parse is an exception rather than a failed result.
                Algorithm = __Global.ParseJWSignAlgorithm(GetStringValueFromHeaders(Header, UnprotectedHeader, null, true, "alg", SBStrUtils.__Global.EmptyString));
                if (Algorithm == TSBJWSignAlgorithm.jwsalUnknown) {
                    throw new EElJWCryptoError("Unknown signing algorithm");
                }
                if (Algorithm != TSBJWSignAlgorithm.jwsalNone) {
                    Kid = GetStringValueFromHeaders(Header, UnprotectedHeader, null, false, "kid", SBStrUtils.__Global.EmptyString);
                    // b64 is looked up in the protected header only, and defaults to true when
                    // absent.
                    FPayloadBase64 = GetBooleanValueFromHeaders(Header, null, null, false, "b64", true);
                    // An empty payload part means the content travels separately. It is taken from
                    // FData and encoded the same way the signer did, so the rebuilt input matches.
                    // For example, b64 true and FData "abc" give the payload part "YWJj".
                    if (SBStrUtils.__Global.StringIsEmpty(FEncodedPayload)) {
                        FDetachedContent = true;
                        if (FPayloadBase64) {
                            FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
                        }
                        else {
                            FEncodedPayload = SBStrUtils.__Global.UTF8ToStr(FData);
                        }
                    }
                    PreferredKey = Key;
                    I = 0;
                    for (; ; ) {
                        CurrentKey = GetKey(Kid, __Global.SignAlgKeys[(int) Algorithm], __Global.SignAlgBits[(int) Algorithm], I, PreferredKey, KeySet);
                        if (CurrentKey != null) {
                            result = ValidateCalc((FEncodedHeader + ("." + FEncodedPayload)), Signature, Algorithm, CurrentKey);
                            if (IsValidationSuccess(result)) {
                                break;
                            }
                            if (KeySet != null) {
                                if (PreferredKey == null) {
                                    I++;
                                }
                                else {
                                    PreferredKey = null;
                                }
                            }
                        }
                        else {
                            // If no key is found at index 0, the result is jwvrKeyNotFound,
                            // replacing any failure from the preferred key. A null key at a later
                            // index keeps the last failure.
                            if (I == 0) {
                                result = TSBJWValidationResult.jwvrKeyNotFound;
                            }
                            break;
                        }
                        // Without a key set there is nothing more to try, whatever the outcome.
                        if (KeySet == null) {
                            break;
                        }
                    }
                    // Certificates are consulted only when no key succeeded: first Cert, then each
                    // entry of Certs in order until one passes. An empty store adds no attempts.
                    if (!IsValidationSuccess(result)) {
                        if (SBUtils.__Global.IsAlive(Cert)) {
                            result = ValidateCalc((FEncodedHeader + ("." + FEncodedPayload)), Signature, Algorithm, Cert);
                        }
                        if (!IsValidationSuccess(result) && SBUtils.__Global.IsAlive(Certs)) {
                            int stop = Certs.Count - 1;
                            I = 0;
                            if (I <= stop) {
                                do {
                                    result = ValidateCalc((FEncodedHeader + ("." + FEncodedPayload)), Signature, Algorithm, Certs[I]);
                                    if (IsValidationSuccess(result)) {
                                        break;
                                    }
                                    I++;
                                } while (I != stop + 1);
                            }
                        }
                    }
                }
                else {
                    // None raises an exception unless AcceptNotSigned is on. In that case the
                    // result is jwvrNotSigned, which IsValidationSuccess then also accepts.
                    if (!FAcceptNotSigned) {
                        throw new EElJWCryptoError("Signing algorithm \"none\" does not allowed");
                    }
                    result = TSBJWValidationResult.jwvrNotSigned;
                }
                // Multi-signature mode, chosen by ValidateJSON passing both arrays. Clones of the
                // headers are appended, with an empty object when there is no unprotected header,
                // so both arrays keep one entry per signature. FActualAlgorithm carries the
                // algorithm back to ValidateJSON.
                if (ProtectedHeaders != null && UnprotectedHeaders != null) {
                    FActualAlgorithm = Algorithm;
                    ProtectedHeaders.Append(Header.Clone());
                    if (UnprotectedHeader != null) {
                        UnprotectedHeaders.Append(UnprotectedHeader.Clone());
                    }
                    else {
                        UnprotectedHeaders.Append(new SBJSON.TElJsonObject());
                    }
                }
                else {
                    FAlgorithm = Algorithm;
                    FProtectedHeader.Assign(Header);
                    if (UnprotectedHeader != null) {
                        FUnprotectedHeader.Assign(UnprotectedHeader);
                    }
                    else {
                        FUnprotectedHeader.Clear();
                    }
                    FProtectedHeaders.Clear();
                    FUnprotectedHeaders.Clear();
                }
                // Unless the content was detached, the payload is decoded into FData whatever the
                // validation result. For detached content, FData already holds it.
                if (!FDetachedContent) {
                    if (FPayloadBase64) {
                        FData = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(FEncodedPayload));
                    }
                    else {
                        FData = SBStrUtils.__Global.StrToUTF8(FEncodedPayload);
                    }
                }
            }
            finally {
                FreeAndNilObject(ref Header);
            }
            return result;
        }
        
        /// <summary>
        /// Moves one signature object's "protected" text into FEncodedHeader, decodes its
        /// "signature" from base64url, and takes its "header" object. The header text and signature
        /// bytes are released once ValidateParsed returns; the header object is not freed here.
        /// </summary>
        protected internal TSBJWValidationResult ValidateParsedJSON(SBJSON.TElJsonObject Source, TElJWKey Key, TElJWKeySet KeySet, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Certs, SBJSON.TElJsonArray ProtectedHeaders, SBJSON.TElJsonArray UnprotectedHeaders) {
            FEncodedHeader = __Global.GetJSONValueIfExists(Source, "protected", SBStrUtils.__Global.EmptyString);
            byte[] Signature = __Global.GetJSONByteArrayUrl(Source, "signature", false);
            SBJSON.TElJsonObject Header = Source.GetObjectIfExists("header");
            TSBJWValidationResult result = ValidateParsed(Signature, Header, Key, KeySet, Cert, Certs, ProtectedHeaders, UnprotectedHeaders);
            SBUtils.__Global.ReleaseArray(ref Signature);
            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
            return result;
        }
        
        /// <summary>
        /// Any '{' anywhere in the text selects JSON parsing, otherwise compact. For example,
        /// "{"payload":...}" goes to ValidateJSON and "H.P.S" to ValidateCompact.
        /// </summary>
        protected internal TSBJWValidationResult[] ValidateString(string Source, TElJWKey Key, TElJWKeySet Keys, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Certs) {
            TSBJWValidationResult[] result = default;
            if (SBStrUtils.__Global.StringIndexOf(Source, '{') >= 0) {
                // The parsed object lives only for the validation call and is freed even if
                // validation throws.
                SBJSON.TElJsonObject Header = __Global.GetJSONObject(SBJSON.TElJsonEntity.Read(Source), true);
                try {
                    result = ValidateJSON(Header, Key, Keys, Cert, Certs);
                }
                finally {
                    FreeAndNilObject(ref Header);
                }
            }
            else {
                result = ValidateCompact(Source, Key, Keys, Cert, Certs);
            }
            return result;
        }
        
        /// <summary>
        /// Defaults: the algorithm is resolved at signing time, the payload is base64url-encoded
        /// and attached, and alg none is rejected on validation.
        /// </summary>
        public TElJWSignature() : 
                base() {
            FAlgorithm = TSBJWSignAlgorithm.jwsalUnknown;
            FProtectedHeaders = new SBJSON.TElJsonArray();
            FUnprotectedHeaders = new SBJSON.TElJsonArray();
            FAcceptNotSigned = false;
            FDetachedContent = false;
            FPayloadBase64 = true;
        }
        
        /// <summary>
        /// Frees the two header arrays created in the constructor before the base class tears down.
        /// </summary>
        public override void Destroy() {
            FreeAndNilObject(ref FProtectedHeaders);
            FreeAndNilObject(ref FUnprotectedHeaders);
            base.Destroy();
        }
        
        /// <summary>
        /// Compact output has no unprotected header, so all header fields go into the protected
        /// part. Detached content gives "H..S" with an empty middle. The encoded fields are
        /// released after assembly.
        /// </summary>
        public string SignToCompact(TElJWKey Key) {
            string result = default;
            Sign(FProtectedHeader, null, Key);
            if (FDetachedContent) {
                result = FEncodedHeader + ("." + ("." + FEncodedSignature));
            }
            else {
                result = FEncodedHeader + ("." + (FEncodedPayload + ("." + FEncodedSignature)));
            }
            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
            SBUtils.__Global.ReleaseString(ref FEncodedPayload);
            SBUtils.__Global.ReleaseString(ref FEncodedSignature);
            return result;
        }
        
        /// <summary>
        /// Certificate variant of the compact form, with the same detached and release handling.
        /// </summary>
        public string SignToCompact(SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) {
            string result = default;
            Sign(FProtectedHeader, null, Cert, Chain);
            if (FDetachedContent) {
                result = FEncodedHeader + ("." + ("." + FEncodedSignature));
            }
            else {
                result = FEncodedHeader + ("." + (FEncodedPayload + ("." + FEncodedSignature)));
            }
            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
            SBUtils.__Global.ReleaseString(ref FEncodedPayload);
            SBUtils.__Global.ReleaseString(ref FEncodedSignature);
            return result;
        }
        
        /// <summary>
        /// Flattened JSON with one signature. FUnprotectedHeader is copied so fields Sign adds on
        /// the unprotected side stay out of the property. Members are added only when non-empty: no
        /// "payload" when detached, no "protected" for an empty header, no "header" for an empty
        /// copy, no "signature" for alg none.
        /// </summary>
        public SBJSON.TElJsonObject SignToJSON(TElJWKey Key) {
            SBJSON.TElJsonObject result = default;
            SBJSON.TElJsonObject Unprotected;
            result = new SBJSON.TElJsonObject();
            try {
                Unprotected = new SBJSON.TElJsonObject();
                try {
                    Unprotected.Assign(FUnprotectedHeader);
                    Sign(FProtectedHeader, Unprotected, Key);
                    if (!FDetachedContent) {
                        result.SetStringValue("payload", FEncodedPayload);
                    }
                    if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader)) {
                        result.SetStringValue("protected", FEncodedHeader);
                    }
                    if (Unprotected.Count > 0) {
                        result.SetObject("header", Unprotected);
                    }
                    if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature)) {
                        result.SetStringValue("signature", FEncodedSignature);
                    }
                }
                finally {
                    FreeAndNilObject(ref Unprotected);
                }
            }
            catch (Exception) {
                FreeAndNilObject(ref result);
                throw;
            }
            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
            SBUtils.__Global.ReleaseString(ref FEncodedPayload);
            SBUtils.__Global.ReleaseString(ref FEncodedSignature);
            return result;
        }
        
        /// <summary>
        /// General JSON with one entry in "signatures" per key in the set, all over the same
        /// payload. An empty set is rejected before anything is built.
        /// </summary>
        public SBJSON.TElJsonObject SignToJSON(TElJWKeySet KeySet) {
            SBJSON.TElJsonObject result = default;
            int I = 0;
            if (KeySet.Count == 0) {
                throw new EElJWCryptoError("Cannot perform the operation with empty key set");
            }
            result = new SBJSON.TElJsonObject();
            try {
                // The payload is encoded once here. Sign recomputes FEncodedPayload for each key
                // from the same FData and FPayloadBase64, so the value written stays consistent.
                if (!FDetachedContent) {
                    if (FPayloadBase64) {
                        FEncodedPayload = __Global.Base64UrlEncodeBytes(FData);
                    }
                    else {
                        FEncodedPayload = SBStrUtils.__Global.UTF8ToStr(FData);
                    }
                    result.SetStringValue("payload", FEncodedPayload);
                }
                SBJSON.TElJsonArray Signatures = new SBJSON.TElJsonArray();
                try {
                    int stop = KeySet.Count - 1;
                    I = 0;
                    if (I <= stop) {
                        do {
                            SBJSON.TElJsonObject Protected = new SBJSON.TElJsonObject();
                            try {
                                SBJSON.TElJsonObject Header;
                                if (I < FProtectedHeaders.Length) {
                                    Header = FProtectedHeaders.GetObjectIfExists(I);
                                }
                                else {
                                    Header = null;
                                }
                                if (Header == null) {
                                    Header = FProtectedHeader;
                                }
                                SBJSON.TElJsonObject Unprotected;
                                // Same index-or-fallback choice for the unprotected side, using
                                // FUnprotectedHeaders and FUnprotectedHeader.
                                if (I < FUnprotectedHeaders.Length) {
                                    Unprotected = FUnprotectedHeaders.GetObjectIfExists(I);
                                }
                                else {
                                    Unprotected = null;
                                }
                                if (Unprotected == null) {
                                    Unprotected = FUnprotectedHeader;
                                }
                                // The object named Protected receives a copy of the chosen
                                // unprotected header, is passed to Sign as the unprotected side,
                                // and is emitted as "header". The chosen protected header is
                                // passed as is, and Sign copies it.
                                Protected.Assign(Unprotected);
                                Sign(Header, Protected, KeySet.GetKey(I));
                                SBJSON.TElJsonObject Current = new SBJSON.TElJsonObject();
                                try {
                                    // Member rules match the flattened form: empty protected part,
                                    // empty header copy or empty signature leave the member out.
                                    if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader)) {
                                        Current.SetStringValue("protected", FEncodedHeader);
                                    }
                                    if (Protected.Count > 0) {
                                        Current.SetObject("header", Protected);
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature)) {
                                        Current.SetStringValue("signature", FEncodedSignature);
                                    }
                                    Signatures.Append(Current);
                                }
                                catch (Exception) {
                                    FreeAndNilObject(ref Current);
                                    throw;
                                }
                            }
                            finally {
                                FreeAndNilObject(ref Protected);
                            }
                            // Per-signature parts are released each round. The payload part is
                            // kept until all keys are done.
                            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
                            SBUtils.__Global.ReleaseString(ref FEncodedSignature);
                            I++;
                        } while (I != stop + 1);
                    }
                    result.SetArray("signatures", Signatures);
                }
                finally {
                    FreeAndNilObject(ref Signatures);
                }
                SBUtils.__Global.ReleaseString(ref FEncodedPayload);
            }
            catch (Exception) {
                FreeAndNilObject(ref result);
                throw;
            }
            return result;
        }
        
        public SBJSON.TElJsonObject SignToJSON(SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) {
            SBJSON.TElJsonObject result = default;
            SBJSON.TElJsonObject Unprotected;
            result = new SBJSON.TElJsonObject();
            try {
                Unprotected = new SBJSON.TElJsonObject();
                try {
                    Unprotected.Assign(FUnprotectedHeader);
                    Sign(FProtectedHeader, Unprotected, Cert, Chain);
                    if (!FDetachedContent) {
                        result.SetStringValue("payload", FEncodedPayload);
                    }
                    if (!SBStrUtils.__Global.StringIsEmpty(FEncodedHeader)) {
                        result.SetStringValue("protected", FEncodedHeader);
                    }
                    if (Unprotected.Count > 0) {
                        result.SetObject("header", Unprotected);
                    }
                    if (!SBStrUtils.__Global.StringIsEmpty(FEncodedSignature)) {
                        result.SetStringValue("signature", FEncodedSignature);
                    }
                }
                finally {
                    FreeAndNilObject(ref Unprotected);
                }
            }
            catch (Exception) {
                FreeAndNilObject(ref result);
                throw;
            }
            SBUtils.__Global.ReleaseString(ref FEncodedHeader);
            SBUtils.__Global.ReleaseString(ref FEncodedPayload);
            SBUtils.__Global.ReleaseString(ref FEncodedSignature);
            return result;
        }
        
        /// <summary>
        /// Serializes the flattened result with GetText and frees the intermediate object even if
        /// serialization throws.
        /// </summary>
        public string SignToJSONString(TElJWKey Key) {
            string result = default;
            SBJSON.TElJsonObject Value = SignToJSON(Key);
            try {
                result = Value.GetText();
            }
            finally {
                FreeAndNilObject(ref Value);
            }
            return result;
        }

        /// <summary>
        /// Serializes the multi-signature result built from the key set, freeing the object
        /// afterwards.
        /// </summary>
        public string SignToJSONString(TElJWKeySet KeySet) {
            string result = default;
            SBJSON.TElJsonObject Value = SignToJSON(KeySet);
            try {
                result = Value.GetText();
            }
            finally {
                FreeAndNilObject(ref Value);
            }
            return result;
        }

        /// <summary>
        /// Serializes the certificate-signed flattened result, freeing the object afterwards.
        /// </summary>
        public string SignToJSONString(SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain) {
            string result = default;
            SBJSON.TElJsonObject Value = SignToJSON(Cert, Chain);
            try {
                result = Value.GetText();
            }
            finally {
                FreeAndNilObject(ref Value);
            }
            return result;
        }
        
        /// <summary>
        /// Each Validate overload stores every per-signature result in ValidationResults and
        /// returns true when any one passes. Malformed input raises an exception instead of
        /// producing a result.
        /// </summary>
        public bool Validate(string Source, TElJWKey Key) {
            FResults = ValidateString(Source, Key, null, null, null);
            return IsValidationSuccess(FResults);
        }
        
        /// <summary>
        /// Key set only: keys are taken from the set by index, matched on kid and the algorithm's
        /// key type and size.
        /// </summary>
        public bool Validate(string Source, TElJWKeySet KeySet) {
            FResults = ValidateString(Source, null, KeySet, null, null);
            return IsValidationSuccess(FResults);
        }
        
        /// <summary>
        /// Object input skips the '{' test and goes straight to JSON handling.
        /// </summary>
        public bool Validate(SBJSON.TElJsonObject Source, TElJWKey Key) {
            FResults = ValidateJSON(Source, Key, null, null, null);
            return IsValidationSuccess(FResults);
        }
        
        public bool Validate(SBJSON.TElJsonObject Source, TElJWKeySet KeySet) {
            FResults = ValidateJSON(Source, null, KeySet, null, null);
            return IsValidationSuccess(FResults);
        }
        
        /// <summary>
        /// Only the given certificate is passed; neither a JWK nor a key set is supplied.
        /// </summary>
        public bool Validate(string Source, SBX509.TElX509Certificate Cert) {
            FResults = ValidateString(Source, null, null, Cert, null);
            return IsValidationSuccess(FResults);
        }
        
        /// <summary>
        /// Certificates of the store are tried in order until one passes.
        /// </summary>
        public bool Validate(string Source, SBCustomCertStorage.TElCustomCertStorage Certs) {
            FResults = ValidateString(Source, null, null, null, Certs);
            return IsValidationSuccess(FResults);
        }
        
        public bool Validate(SBJSON.TElJsonObject Source, SBX509.TElX509Certificate Cert) {
            FResults = ValidateJSON(Source, null, null, Cert, null);
            return IsValidationSuccess(FResults);
        }
        
        public bool Validate(SBJSON.TElJsonObject Source, SBCustomCertStorage.TElCustomCertStorage Certs) {
            FResults = ValidateJSON(Source, null, null, null, Certs);
            return IsValidationSuccess(FResults);
        }
        
        /// <summary>
        /// Forwards to the inherited data accessors. This is the FData content that is signed, and
        /// that validation fills by decoding the payload.
        /// </summary>
        public byte[] Payload {
            get {
                return GetData();
            }
            set {
                SetData(value);
            }
        }
        
        /// <summary>
        /// Represents the Payload property as a JSON object.
        /// </summary>
        public SBJSON.TElJsonObject PayloadAsJSON {
            get {
                return GetDataAsJSON();
            }
            set {
                SetDataAsJSON(value);
            }
        }
        
        /// <summary>
        /// Represents the Payload property as a string.
        /// </summary>
        public string PayloadAsString {
            get {
                return GetDataAsString();
            }
            set {
                SetDataAsString(value);
            }
        }
        
        /// <summary>
        /// The getter returns the owned array itself, so changes made through it apply directly.
        /// The setter goes through Assign.
        /// </summary>
        public SBJSON.TElJsonArray ProtectedHeaders {
            get {
                return FProtectedHeaders;
            }
            set {
                SetProtectedHeaders(value);
            }
        }
        
        /// <summary>
        /// Same ownership rule as ProtectedHeaders, for the unprotected side.
        /// </summary>
        public SBJSON.TElJsonArray UnprotectedHeaders {
            get {
                return FUnprotectedHeaders;
            }
            set {
                SetUnprotectedHeadersHeaders(value);
            }
        }
        
        /// <summary>
        /// Null until the first Validate call. Afterwards it holds one entry per signature checked.
        /// </summary>
        public TSBJWValidationResult[] ValidationResults {
            get {
                return FResults;
            }
        }
        
        /// <summary>
        /// Set before signing to force an algorithm; jwsalUnknown lets Sign choose. Validation
        /// replaces it with the algorithm found, or with jwsalUnknown when several signatures
        /// disagree.
        /// </summary>
        public TSBJWSignAlgorithm Algorithm {
            get {
                return FAlgorithm;
            }
            set {
                FAlgorithm = value;
            }
        }
        
        /// <summary>
        /// Read by the SignTo methods. Validation turns it on when the payload part is empty.
        /// </summary>
        public bool DetachedContent {
            get {
                return FDetachedContent;
            }
            set {
                FDetachedContent = value;
            }
        }
        
        /// <summary>
        /// Affects both IsValidationSuccess and whether ValidateParsed accepts alg none at all.
        /// </summary>
        public bool AcceptNotSigned {
            get {
                return FAcceptNotSigned;
            }
            set {
                FAcceptNotSigned = value;
            }
        }
        
        /// <summary>
        /// Controls signing. Validation overwrites it from the protected "b64" value of each
        /// signature that is not alg none.
        /// </summary>
        public bool PayloadBase64 {
            get {
                return FPayloadBase64;
            }
            set {
                FPayloadBase64 = value;
            }
        }
    }
}
