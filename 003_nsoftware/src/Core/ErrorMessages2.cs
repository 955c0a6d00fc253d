/*
 * Holds the text of error messages for signing, certificates, revocation checks, storage and
 * asynchronous signing, and hands the whole table with a fixed numeric code range to a global
 * registry in a single call.
 */
namespace Core {
    internal class ErrorMessages2 {
            public static void RegisterErrors() {
                // The upper bound minus the lower is 30, one less than the 31 entries in Messages,
                // so the range spans exactly one code per entry and must be kept in step when
                // messages are added or removed.
                SBErrors.__Global.RegisterErrors(Messages, 28311553, 28311583);
            }

            /// <summary>
            /// Entries are positional, so reordering them changes which text sits at each offset
            /// within the registered code range.
            /// </summary>
            public static readonly string[] Messages = {
            "The input file does not exist",
            "Data file does not exist",
            "Timestamping failed",
            "CRL error",
            "OCSP error",
            "Invalid password",
            "The slot has not been found or is empty",
            "Bad credentials",
            "Unsupported storage location",
            "Unsupported certificate format",
            "Unsupported signature type",
            "Unsupported CRL format",
            "Private key not found",
            "Signature index is out of bounds",
            "Unsupported signature level",
            "Operation not supported",
            "Asynchronous pre-signing can only produce BES and EPES signatures",
            "Asynchronous signing cannot apply timestamping on this stage",
            "Storage of this type can only contain one certificate",
            "No usable OCSP responders identified",
            "Unsupported certificate or certificate request format",
            "Unrecognized object format",
            "Wrong OCSP list structure",
            "The module has not been found",
            "The storage type does not support this feature",
            "Async document ID is empty",
            "Invalid async document ID",
            "The file is not signed",
            "",
            "",
            "No presigned data found"
        };
    }
}
