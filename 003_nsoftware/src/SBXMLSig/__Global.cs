// Moved unchanged out of SBXMLSec/SBXMLSec.cs, which stays out of the build (its PBKDF2/ConcatKDF key derivation
// methods rest on the absent TElXMLKeyInfoKeyDerivationMethod): the SBXMLSig unit's __Global (string constants, HMAC output
// lengths) that TElXMLSigner reads.
namespace SBXMLSig {
    public class __Global {
        public const string SXMLNoKeyDataAvailable = "No key data available.";
        public const string SXMLHMACKeyDataExpected = "HMAC key data expected.";
        public const string SXMLDSAKeyDataExpected = "DSA key data expected.";
        public const string SXMLRSAKeyDataExpected = "RSA key data expected.";
        public const string SXMLGOST94KeyDataExpected = "GOST R 34.10-94 key data expected.";
        public const string SXMLGOST2001KeyDataExpected = "GOST R 34.10-2001 key data expected.";
        public const string SXMLECDSAKeyDataExpected = "ECDSA key data expected";
        public const string SXMLRSAPSSParametersExpected = "RSA-PSS parameters expected";
        public const string SXMLUnsupportedHMACMethod = "HMAC method not supported.";
        public const string SXMLUnsupportedSignMethod = "Signature method not supported.";
        public const string SXMLUnsupportedSignatureAlgorithm = "Unsupported signature algorithm.";
        public const string SXMLSignatureNotLoaded = "Signature not loaded or already removed.";
        public const string SXMLNoCanon = "No canonicalization method used.";
        public const string SXMLCertUnsupportedSignMethod = "Signature method not supported for this type of the certificate.";
        public const string SXMLTooManyQualifyingProperties = "Too many QualifyingProperties elements.";
        public const string SXMLTooManySignatureProperties = "SignatureProperties element exist in more than one QualifyingProperties.";
        public const string SXMLNoSignatureProperties = "SignatureProperties element doesn\'t exist in QualifyingProperties.";
        public const string SXMLInternalError = "Internal error";
        public const string SXMLBadAsyncState = "Bad asynchronous operation state";
        public const string SXMLAsyncSignatureNotFound = "Pre-signed Signature element not found";
        public const string SXMLAsyncModeNotSupported = "Async mode is not supported for this signature method type.";
        public const string SRemoteSigningFailed = "Remote signing failed";
        public const string SFXMLTimestampFailed = "Timestamp failed ({0}).";
        /// <summary>
        /// Output lengths in bits, kept in a fixed order; the last entry repeats 160.
        /// </summary>
        internal static readonly int[] HMACOutputLengthes = { 128, 160, 224, 256, 384, 512, 160 };
    }
    public class Unit : __Global {
    }
}
