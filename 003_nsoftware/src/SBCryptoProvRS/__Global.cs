/*
 * Holds the provider's fixed English error-message texts as public string constants, grouped into
 * general, key-container and vault messages. Some texts carry composite-format placeholders such
 * as {0}, to be filled with String.Format by whoever raises the error. Being const, each value is
 * copied at compile time into every assembly that references it, so an edited text reaches callers
 * only after they are rebuilt.
 */
using System;

namespace SBCryptoProvRS
{
    using System.Runtime.CompilerServices;
    /// <summary>
    /// Static, so it has no instances and no state; every member is a compile-time constant string,
    /// and nothing here formats, throws or checks anything.
    /// </summary>
    public static class __Global
    {		
		// Internal resource strings - do not localize!

		  // General
		public const string SInvalidPublicKey = "Invalid public key";
		/// <summary>
		/// Plain texts without placeholders, like this one, can be passed straight to an exception
		/// constructor; running them through String.Format is harmless unless a brace is added
		/// later, since a lone brace then makes formatting throw FormatException.
		/// </summary>
		public const string SInvalidSecretKey = "Invalid secret key";
		public const string SBufferTooSmall = "Buffer too small";
		public const string SPrimitiveOpFailed = "Primitive operation failed";
		/// <summary>
		/// One placeholder: String.Format(SUnsupportedAlgorithmInt, 7) yields "Unsupported
		/// algorithm (7)"; extra arguments are ignored, but calling with no argument throws
		/// FormatException because index 0 has nothing to fill it.
		/// </summary>
		public const string SUnsupportedAlgorithmInt = "Unsupported algorithm ({0})";
		/// <summary>
		/// Identical text to SUnsupportedAlgorithmInt, so the resulting messages read the same
		/// whichever of the two constants a caller picks.
		/// </summary>
		public const string SUnsupportedAlgorithmStr = "Unsupported algorithm ({0})";
		public const string SUnsupportedPropertyStr = "Unsupported property ({0})";
		public const string SUnknownAlgorithmProperty = "Unknown algorithm property ({0})";
		/// <summary>
		/// The placeholder takes whatever value the caller supplies, formatted with the current
		/// culture by String.Format; a numeric code of 5 appears as "CryptoAPI error 5".
		/// </summary>
		public const string SCryptoAPIError = "CryptoAPI error {0}";
		public const string SUnsupportedHashAlgorithmInt = "Unsupported hash algorithm ({0})";
		public const string SUnsupportedPropertyValue = "Unsupported property value ({0})";
		/// <summary>
		/// Whatever is passed as argument 0 appears between the parentheses, so a value of 3 gives
		/// "Unsupported InputIsHash value (3)".
		/// </summary>
		public const string SUnsupportedInputIsHashValue = "Unsupported InputIsHash value ({0})";
		public const string SUnsupportedUseAlgorithmPrefixValue = "Unsupported UseAlgorithmPrefix value ({0})";
		
		public const string SModuleInitializationFailed = "Module initialization failed ({0})";
		public const string SHashAlgorithmMismatch = "Hash algorithm mismatch ({0})";
		public const string SCannotChangeAlgorithm = "The algorithm cannot be changed";
		/// <summary>
		/// Three constants carry different wording for read-only property errors:
		/// SCannotChangeROProperty, SCannotModifyReadOnlyProperty and
		/// SFailedToModifyReadonlyProperty; code that matches on message text has to allow for each
		/// of them.
		/// </summary>
		public const string SCannotChangeROProperty = "Cannot change read-only property";
		/// <summary>
		/// Context-type messages take no argument, so the text alone names the kind of context that
		/// was expected.
		/// </summary>
		public const string SNotASymmetricCipherContext = "Not a symmetric cipher context";
		public const string SNotAHashContext = "Not a hash context";
		public const string SNotAPKIContext = "Not a public key operation context";
		public const string SNotARC4Context = "Not a RC4 context";
		public const string SNotAGOST89Context = "Not a GOST 28147-89 context";
		public const string SNotAGOST2001Context = "Not a GOST 34.10-2001 context";
		public const string SNotARSAContext = "Not a RSA context";
		public const string SNotAECDSAContext = "Not a ECDSA context";
		public const string SNotAEdDSAContext = "Not a EdDSA context";
		public const string SNotAMLDSAContext = "Not a MLDSA context";
		/// <summary>
		/// Generic clone failure; the PKCS#11 and Win32 clone messages further down have their own
		/// texts.
		/// </summary>
		public const string SCannotCloneContext = "Cannot clone a context";
		public const string SUnrecognizedPadding = "Unrecognized padding mode";
		public const string SInternalException = "Internal exception";
		public const string SNoIVInKeyMaterial = "Required IV not set in key material";
		public const string SInvalidKeyFormat = "Invalid key format";
		public const string SInvalidCipherMode = "Invalid cipher mode of operation";
		public const string SInvalidCryptoProvider = "Invalid cryptographic provider";
		public const string SCannotCompleteOperation = "Cannot complete operation";
		public const string SInterruptedByUser = "Interrupted by user";
		public const string SUnsupportedCryptoProvider = "Unsupported crypto provider";
		public const string SPublicKeyNotFound = "Public key not found";
		public const string SSecretKeyNotFound = "Secret key not found";
		public const string SBadKeyMaterial = "Bad key material";
		public const string SInvalidKeyMaterialType = "Invalid key material type";
		/// <summary>
		/// Failure texts in this run name only the operation and carry no argument, so any detail
		/// such as an error code has to be appended by the caller or carried elsewhere.
		/// </summary>
		public const string SSigningFailed = "Signing failed";
		public const string SEncryptionFailed = "Encryption failed";
		public const string SDecryptionFailed = "Decryption failed";
		public const string SKEKDerivationFailed = "KEK derivation failed";
		public const string SUnsupportedEncryptionType = "Encryption type";
		public const string SOnlyDetachedSigningSupported = "Only detached signing supported";
		public const string SInputTooLong = "Input too long";
		public const string SBadSignatureFormatting = "Bad signature formatting";
		public const string SInvalidSignature = "Invalid signature";
		public const string SCannotModifyReadOnlyProperty = "Cannot modify read-only property";
		public const string SKeyGenerationFailed = "Key generation failed";
		public const string SNotASigningAlgorithm = "Not a signing algorithm";
		public const string SFeatureNotAvailable = "Feature not available";
		public const string SFailedToModifyReadonlyProperty = "Failed to modify read-only property";
		public const string SUnsupportedKeyMaterial = "Unsupported key material";
		public const string SKeyPropertyNotSupported = "Key does not support the property";
		public const string SInvalidPadding = "Invalid symmetric cipher padding";
		public const string SKeyDecryptionFailed = "Key decryption failed";
		public const string SDriverNotFound = "Driver not found";
		public const string SUnsupportedFeature = "Unsupported feature";
		public const string SCannotClonePKCS11Context = "Cannot clone PKCS#11 context";
		public const string SCannotCloneWin32Context = "Cannot clone Win32 context";
		public const string SKeyAlreadyPrepared = "Key is already prepared";
		public const string SFailedToExportSecretKey = "Failed to export secret key";
		public const string SObjectNotFound = "Object not found";
		public const string SBadObjectType = "Bad object type";
		public const string SHandleNotFound = "Handle not found";
		public const string SMethodNotImplemented = "Method not implemented";
		public const string SPublicKeyTooLong = "Public key is too long";
		public const string SInvalidECDomainParameters = "Invalid elliptic curve domain parameters";
		public const string SUnknownEC = "Unknown elliptic curve";
		public const string SUnknownField = "Unknown elliptic curve field";
		public const string SInvalidKeyProperty = "Invalid key property";
		public const string SOperationInitializationFailed = "Operation initialization failed";
		public const string SInstantiationFailed = "Failed to instantiate the type";
		public const string SInvalidPropertyValue = "Invalid property value";
		public const string SInvalidContextDataLength = "Invalid context data length";
		public const string SUnsupportedPublicKeyFormat = "Unsupported public key format";
		public const string SCannotUnregisterDefaultProvider = "Cannot unregister the default cryptographic provider";

		/// <summary>
		/// Key-container and object-storage messages follow; none of them contains a placeholder,
		/// so each is fixed text and needs no formatting.
		/// </summary>
		public const string SContainerNotFound = "Key container not found";
		public const string SUnsupportedContainerAccessMode = "Unsupported key container access mode";
		public const string SKeyNotFromContainer = "Key does not originate from this key container object";
		public const string SNoObjectWithHandle = "Object with the provided handle was not found";
		public const string SObjectNotInitialized = "Object has not been initialized";
		public const string SObjectNotFromContainer = "Object was not acquired from this container";
		public const string SCannotCloneContainer = "Cannot clone this container";
		public const string SWrongKeyType = "Wrong key type";
		public const string SUnsupportedObjectType = "Unsupported object type";
		public const string SCannotChangeObject = "Cannot change object";
		public const string SUnsupportedContainerFormat = "Unsupported container format";
		public const string SUnsupportedProtection = "Unsupported protection";
		public const string SUnsupportedElementFormat = "Unsupported element format";
		public const string SProtectionInfoNotAvailable = "Protection information is not available";
		public const string SProtectionLocked = "Protection locked";
		public const string SElementUnprotectionFailed = "Element unprotection failed";
		public const string SNoPassword = "No password";
		public const string SElementAlreadyProtected = "Element is already protected";
		public const string SElementProtectionFailed = "Element protection failed";
		public const string SProtectionNotLocked = "Protection not locked";
		public const string SElementProtected = "Element is protected";
		public const string SElementChanged = "Element has changed and needs to be re-protected before saving";
		public const string SUnsupportedS2K = "Unsupported S2K algorithm";
		public const string SInvalidPassword = "Invalid password";
		public const string SNoFileSystemAdapter = "No file system adapter attached";
		public const string SContainerFileAlreadyExists = "Container file already exists";
		public const string SCantCreateContainerFile = "Cannot create container file";
		public const string SCantAccessContainerFile = "Cannot access container file";
		public const string SUnsupportedKeyFormat = "Unsupported key format";
		public const string SObjectProtected = "Object protected";
		public const string SNoKeyWithHandle = "No key with the provided handle found";
        public const string SProtectionCantBeChanged = "Protection cannot be changed";
		public const string SContainerNotOpened = "Container not opened";

		public const string SUnsupportedKeyType = "Unsupported key type";
		public const string SObjectReferencesExist = "There exist unreleased references to the object";

		/// <summary>
		/// Container and storage variants come in read-only and persistent pairs with otherwise
		/// matching wording, differing only in the noun.
		/// </summary>
		public const string SContainerReadOnly = "Container is read-only";
		public const string SContainerPersistent = "Container is persistent";
		public const string SStorageReadOnly = "Storage is read-only";
		public const string SStoragePersistent = "Storage is persistent";

		public const string SBadParameter = "Bad parameter";
		public const string SKeyNotExportable = "Private key cannot be exported";
		public const string SObjectAlreadyAcquired = "Object already acquired";
		public const string SObjectNotAcquired = "Object not acquired";
		public const string SObjectIsNotASecretKey = "Object is not a secret key";
		public const string SObjectIsNotAPrivateKey = "Object is not a private key";
		public const string SObjectIsNotAGenericSecret = "Object is not a generic secret key";
		public const string SCannotAccessValueForNonSymmetricKeyAlgorithm = "Cannot access value for a non-symmetric key algorithm";
		public const string SCannotAccessValueForSymmetricKeyAlgorithm = "Cannot access value for a symmetric key algorithm";
		public const string SCannotImportPublicKeyToExistingObject = "Cannot import public key to an existing key object";
		public const string SCannotImportSecretKeyToExistingObject = "Cannot import secret key to an existing key object";
		public const string SObjectIsAlreadyPersistent = "Object is already persistent";
		public const string SKeyMaterialNotInitialized = "Key material has not been initialized";
		public const string SSignatureValueTooLong = "Signature value is too long";
		public const string SCannotModifyExistingKey = "Cannot modify existing key";

		// Vault errors
		public const string SVaultNameNotSpecified = "No Key Vault name specified";
		/// <summary>
		/// The key sizes and curve names are wording only; nothing in this class ties them to any
		/// check, so the text changes only when this literal is edited.
		/// </summary>
		public const string SVaultUnsupportedRSAKeyBits = "Key Vault supports RSA keys of 2048, 3072 and 4096 bits size";
		public const string SVaultUnsupportedECKeyCurve = "Key Vault supports EC keys with P-256, P-256K, P-384 and P-521 curves";
		public const string SVaultCannotLoadCertificate = "Cannot load a certificate";
		public const string SVaultCannotImportCertificate = "Cannot import a certificate";


		/// <summary>
		/// These three take one argument each, the value being reported; for example a port of 0
		/// prints "Invalid port number specified (0)".
		/// </summary>
		public const string SVaultInvalidProtocol = "Invalid protocol specified ({0})";
		public const string SVaultInvalidHost = "Invalid host name specified ({0})";
		public const string SVaultInvalidPort = "Invalid port number specified ({0})";
		/// <summary>
		/// The curve name fills {0} as text inside the sentence rather than in parentheses, unlike
		/// most other one-argument messages here.
		/// </summary>
		public const string SVaultCurveNotSupported = "Curve {0} not supported";

		/// <summary>
		/// Three placeholders, in order Operation, Algorithm, Mode;
		/// String.Format(SNoSuitableProviderInt, a, b) throws FormatException because {2} has no
		/// argument, while three arguments fill every slot.
		/// </summary>
		public const string SNoSuitableProviderInt = "Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Mode: {2}.";
		/// <summary>
		/// Four placeholders, with Params inserted as {2} so Mode moves to {3}; arguments must
		/// follow this order, not the order of SNoSuitableProviderInt, or the Params and Mode
		/// values land in each other's slots.
		/// </summary>
		public const string SNoSuitableProviderStr = "Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Params: {2}, Mode: {3}.";

	}
}
