namespace Core {
    /// <summary>
    /// Written from its callers (absent from the first commit; Core.CryptoEngine): the public mode and padding codes of the
    /// components (SymmetricCryptoModes, SymmetricCryptoPaddings) to and from the SBSymmetricCrypto enums, matched by name;
    /// a JWS validation result; the text of a JWE decryption result. A code with no counterpart raises 1048580 "Invalid value".
    /// </summary>
    public static class ModeConverter {
        static readonly SBSymmetricCrypto.TSBSymmetricCryptoMode[] Modes = {
            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB,
            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR,
            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM,
            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305,
            SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB };

        static readonly SBSymmetricCrypto.TSBSymmetricCipherPadding[] Paddings = {
            SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone, SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5,
            SBSymmetricCrypto.TSBSymmetricCipherPadding.cpANSIX923 };

        public static int GetSymmetricCryptoMode(SBSymmetricCrypto.TSBSymmetricCryptoMode value) {
            int i = System.Array.IndexOf(Modes, value);
            if (i < 0) ValueUtilities.ThrowWithCode(1048580, "Invalid value");
            return i;
        }

        public static SBSymmetricCrypto.TSBSymmetricCryptoMode SetSymmetricCryptoMode(int value) {
            if (value < 0 || value >= Modes.Length) ValueUtilities.ThrowWithCode(1048580, "Invalid value");
            return Modes[value];
        }

        public static int GetSymmetricCipherPadding(SBSymmetricCrypto.TSBSymmetricCipherPadding value) {
            int i = System.Array.IndexOf(Paddings, value);
            if (i < 0) ValueUtilities.ThrowWithCode(1048580, "Invalid value");
            return i;
        }

        public static SBSymmetricCrypto.TSBSymmetricCipherPadding SetSymmetricCipherPadding(int value) {
            if (value < 0 || value >= Paddings.Length) ValueUtilities.ThrowWithCode(1048580, "Invalid value");
            return Paddings[value];
        }

        /// <summary>The text of a mode as the KMIP server's events give it: the enum name without "cm" (CBC, ECB, GCM ...).</summary>
        public static string GetSymmetricCryptoModeStr(SBSymmetricCrypto.TSBSymmetricCryptoMode value) {
            return value.ToString().Substring(2);
        }

        /// <summary>The text of a padding as the KMIP server's events give it: the enum name without "cp" (None, PKCS5 ...).</summary>
        public static string GetSymmetricCipherPaddingStr(SBSymmetricCrypto.TSBSymmetricCipherPadding value) {
            return value.ToString().Substring(2);
        }

        /// <summary>The public-key verification result of a SignatureValidationResult code (inverse of ValidationResult).</summary>
        public static SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerificationResult(int value) {
            switch (value) {
                case 0: return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
                case 2: return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
                case 3: return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound;
                default: return SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
            }
        }

        /// <summary>A public-key verification result as the public SignatureValidationResult code (by name).</summary>
        public static int ValidationResult(SBPublicKeyCrypto.TSBPublicKeyVerificationResult value) {
            switch (value) {
                case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess: return 0;          // svtValid
                case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature: return 2; // svtCorrupted
                case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound: return 3;      // svtSignerNotFound
                default: return 4;                                                                    // svtFailure
            }
        }

        /// <summary>A JWS validation result as the public SignatureValidationResult code: valid when any signature verified, else
        /// by the first result; the parsed headers are handed back as copies (the signature object is released after this).</summary>
        public static int ValidationResult(SBJWCrypto.TElJWSignature signature, ref SBJSON.TElJsonEntity protectedHeader, ref SBJSON.TElJsonEntity unprotectedHeader) {
            SBJWCrypto.TSBJWValidationResult[] results = signature.ValidationResults;
            bool several = results != null && results.Length > 1;
            protectedHeader = SBJSON.TElJsonEntity.Read(several ? signature.ProtectedHeaders.Write() : signature.ProtectedHeader.Write());
            unprotectedHeader = SBJSON.TElJsonEntity.Read(several ? signature.UnprotectedHeaders.Write() : signature.UnprotectedHeader.Write());
            if (results == null || results.Length == 0) return 4;                                    // svtFailure
            if (System.Array.IndexOf(results, SBJWCrypto.TSBJWValidationResult.jwvrSuccess) >= 0) return 0; // svtValid
            switch (results[0]) {
                case SBJWCrypto.TSBJWValidationResult.jwvrInvalidSignature: return 2;               // svtCorrupted
                case SBJWCrypto.TSBJWValidationResult.jwvrKeyNotFound: return 3;                    // svtSignerNotFound
                case SBJWCrypto.TSBJWValidationResult.jwvrNotSigned: return 1;                      // svtUnknown
                default: return 4;                                                                  // svtFailure
            }
        }

        public static string DecryptionResult(SBJWCrypto.TSBJWDecryptionResult value) {
            switch (value) {
                case SBJWCrypto.TSBJWDecryptionResult.jwdrSuccess: return "Success";
                case SBJWCrypto.TSBJWDecryptionResult.jwdrInvalidInput: return "Invalid input";
                case SBJWCrypto.TSBJWDecryptionResult.jwdrKeyNotFound: return "Key not found";
                case SBJWCrypto.TSBJWDecryptionResult.jwdrInvalidAuthTag: return "Invalid authentication tag";
                case SBJWCrypto.TSBJWDecryptionResult.jwdrInvalidCompression: return "Invalid compression";
                default: return "Decryption failure";
            }
        }
    }
}
