#pragma warning disable 1591

using System;

namespace KerberosClient
{
    /// <summary>
    /// Maps CryptoAPI HRESULTs in the 0x80090001 to 0x80090021 range to readable messages.
    /// </summary>
    internal class CryptoApiException : MailException
    {
        /// <summary>
        /// These values must stay in step with the cases in GetErrorMessage, because a code without
        /// a case falls back to the generic message.
        /// </summary>
        public const Int32 ErrorBadUid = unchecked((int)0x80090001);   // Bad UID.
        public const Int32 ErrorBadHash = unchecked((int)0x80090002);   // Bad Hash.
        public const Int32 ErrorBadKey = unchecked((int)0x80090003);   // Bad Key.
        public const Int32 ErrorBadLength = unchecked((int)0x80090004);   // Bad Len.
        public const Int32 ErrorBadData = unchecked((int)0x80090005);   // Bad Data.
        public const Int32 ErrorInvalidSignature = unchecked((int)0x80090006);   // Invalid Signature
        public const Int32 ErrorBadProviderVersion = unchecked((int)0x80090007);   // Bad Version of provider.
        public const Int32 ErrorInvalidAlgorithm = unchecked((int)0x80090008);   // Invalid algid
        public const Int32 ErrorInvalidFlags = unchecked((int)0x80090009);   // Invalid flags.
        public const Int32 ErrorInvalidType = unchecked((int)0x8009000A);   // Invalid type.
        public const Int32 ErrorKeyNotValidForState = unchecked((int)0x8009000B);   // Key not valid for use in specified state
        public const Int32 ErrorHashNotValidForState = unchecked((int)0x8009000C);   // Hash not valid for use in specified state
        public const Int32 ErrorKeyDoesNotExist = unchecked((int)0x8009000D);   // Key does not exist
        public const Int32 ErrorOutOfMemory = unchecked((int)0x8009000E);   // Insufficient memory available for the operation
        public const Int32 ErrorObjectAlreadyExists = unchecked((int)0x8009000F);   // Object already exists
        public const Int32 ErrorAccessDenied = unchecked((int)0x80090010);   // Access denied
        public const Int32 ErrorObjectNotFound = unchecked((int)0x80090011);   // Object was not found
        public const Int32 ErrorDataAlreadyEncrypted = unchecked((int)0x80090012);   // Data already encrypted
        public const Int32 ErrorInvalidProvider = unchecked((int)0x80090013);   // Invalid provider specified
        public const Int32 ErrorInvalidProviderType = unchecked((int)0x80090014);   // Invalid provider type specified
        public const Int32 ErrorProviderPublicKeyInvalid = unchecked((int)0x80090015);   // Providers public key invalid
        public const Int32 ErrorKeysetDoesNotExist = unchecked((int)0x80090016);   // Keyset does not exist
        public const Int32 ErrorProviderTypeNotDefined = unchecked((int)0x80090017);   // Provider type not defined
        public const Int32 ErrorProviderTypeRegisteredInvalid = unchecked((int)0x80090018);   // Provider type in registry invalind
        public const Int32 ErrorKeysetNotDefined = unchecked((int)0x80090019);   // The keyset is not defined
        public const Int32 ErrorKeysetRegisteredInvalid = unchecked((int)0x8009001A);   // Keyset in registry is invalid
        public const Int32 ErrorProviderTypeMismatch = unchecked((int)0x8009001B);   // Provider type does not match registered value
        public const Int32 ErrorSignatureFileCorrupt = unchecked((int)0x8009001C);   // Digital signature file is corrupt
        public const Int32 ErrorProviderDllInitFailed = unchecked((int)0x8009001D);   // Provider DLL failed to initialize correctly
        public const Int32 ErrorProviderDllNotFound = unchecked((int)0x8009001E);   // Provider DLL could not be found.
        public const Int32 ErrorKeysetParameterInvalid = unchecked((int)0x8009001F);   // The parameter is incorrect
        public const Int32 ErrorInternal = unchecked((int)0x80090020);  // An internal error occurred
        public const Int32 ErrorBase = unchecked((int)0x80090021);  // A base error occurred
        
        /// <summary>
        /// The message is taken from GetErrorMessage, so codes outside the table get the generic
        /// text.
        /// </summary>
        public CryptoApiException(Int32 errorCode) : base(errorCode, GetErrorMessage(errorCode))
        {
        }

        public CryptoApiException(Int32 errorCode, String message)
            : base(errorCode, message)
        {
        }

        /// <summary>
        /// This never returns null. Any code not listed returns "Unknown CryptoAPI error.".
        /// </summary>
        public static String GetErrorMessage(Int32 errorCode)
        {
            switch (errorCode)
            {
	            case ErrorBadUid: return "Bad UID.";
                case ErrorBadHash: return "Bad hash.";
                case ErrorBadKey: return "Bad key.";
                case ErrorBadLength: return "Bad length.";
                case ErrorBadData: return "Bad data.";
	            case ErrorInvalidSignature: return "Invalid signature.";
	            case ErrorBadProviderVersion: return "Bad version of provider.";
	            case ErrorInvalidAlgorithm: return "Invalid algorithm specified.";
                case ErrorInvalidFlags: return "Invalid flags specified.";
                case ErrorInvalidType: return "Invalid type specified.";
	            case ErrorKeyNotValidForState: return "Key not valid for use in specified state.";
	            case ErrorHashNotValidForState: return "Hash not valid for use in specified state.";
	            case ErrorKeyDoesNotExist: return "Key does not exist.";
                case ErrorOutOfMemory: return "Insufficient memory available for the operation.";
                case ErrorObjectAlreadyExists: return "Object already exists.";
	            case ErrorAccessDenied: return "Access denied.";
	            case ErrorObjectNotFound: return "Object was not found.";
	            case ErrorDataAlreadyEncrypted: return "Data already encrypted.";
                case ErrorInvalidProvider: return "Invalid provider specified.";
                case ErrorInvalidProviderType: return "Invalid provider type specified.";
	            case ErrorProviderPublicKeyInvalid: return "Provider's public key is invalid.";
	            case ErrorKeysetDoesNotExist: return "Keyset does not exist";
                case ErrorProviderTypeNotDefined: return "Provider type not defined.";
	            case ErrorProviderTypeRegisteredInvalid: return "Provider type as registered is invalid.";
	            case ErrorKeysetNotDefined: return "The keyset is not defined.";
	            case ErrorKeysetRegisteredInvalid: return "Keyset as registered is invalid.";
	            case ErrorProviderTypeMismatch: return "Provider type does not match registered value.";
	            case ErrorSignatureFileCorrupt: return "The digital signature file is corrupt.";
	            case ErrorProviderDllInitFailed: return "Provider DLL failed to initialize correctly.";
	            case ErrorProviderDllNotFound: return "Provider DLL could not be found.";
                case ErrorKeysetParameterInvalid: return "The keyset parameter is invalid.";
	            case ErrorInternal: return "An internal error occurred.";
	            case ErrorBase: return "A base error occurred.";
                default: return "Unknown CryptoAPI error.";
            }
        }
    }
}
