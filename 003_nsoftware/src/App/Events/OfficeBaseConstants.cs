/*
 * Integer codes for Office document handling: error codes, IDs, and enum-like classes for document
 * format, signature type and encryption type. The enum-like classes carry a ClassName attribute
 * and hold plain int constants, so nothing ties a value to its class.
 */
using Core;
namespace App.Events
{
    public class OfficeErrorCodes
    {
        /// <summary>
        /// Error codes are consecutive, from 24117249 up to 24117258, one per failure case.
        /// </summary>
        public const int SB_ERROR_OFFICE_INPUTFILE_NOT_EXISTS = 24117249;
        public const int SB_ERROR_OFFICE_UNSUPPORTED_DOCUMENT_FORMAT = 24117250;
        public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNABLE = 24117251;
        public const int SB_ERROR_OFFICE_DOCUMENT_NOT_SIGNED = 24117252;
        public const int SB_ERROR_OFFICE_DOCUMENT_ENCRYPTED = 24117253;
        public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTABLE = 24117254;
        public const int SB_ERROR_OFFICE_DOCUMENT_NOT_ENCRYPTED = 24117255;
        public const int SB_ERROR_OFFICE_DOCUMENT_UNKNOWN_ENCRYPTION = 24117256;
        public const int SB_ERROR_OFFICE_INVALID_PASSWORD = 24117257;
        public const int SB_ERROR_OFFICE_SIGNATURE_NOT_FOUND = 24117258;
    }

    public class OfficeSaIds
    {
        /// <summary>
        /// The base ID is 4352 and each following ID adds one, up to 4359.
        /// </summary>
        public const int SB_SA_ID_OFFICE_BASE = 4352;
        public const int SB_SA_ID_OFFICE_SIGNATURE = 4353;
        public const int SB_SA_ID_OFFICE_SIGNEDPART = 4354;
        public const int SB_SA_ID_OFFICE_SIGNER = 4355;
        public const int SB_SA_ID_OFFICE_VERIFIER = 4356;
        public const int SB_SA_ID_OFFICE_ENCRYPTOR = 4357;
        public const int SB_SA_ID_OFFICE_DECRYPTOR = 4358;
        public const int SB_SA_ID_OFFICE_QUICK_SIGNER = 4359;
    }

    [ClassName("OfficeDocumentFormat")]
    public class OfficeDocumentFormat
    {
        public const int Unknown = 0;
        public const int Binary = 1;
        public const int OpenXml = 2;
        public const int OpenXps = 3;
        public const int OpenDocument = 4;
    }

    /// <summary>
    /// The same names hold different numbers than in OfficeDocumentFormat, such as OpenXps 3 there
    /// and 4 here, so values of the two classes must not be swapped.
    /// </summary>
    [ClassName("OfficeSignatureType")]
    public class OfficeSignatureType
    {
        public const int None = 0;
        public const int Binary = 1;
        public const int OpenXml = 2;
        public const int OpenDocument = 3;
        public const int OpenXps = 4;
        public const int Pdf = 5;
    }

    [ClassName("OfficeEncryptionType")]
    public class OfficeEncryptionType
    {
        public const int None = 0;
        public const int Standard = 1;
        public const int Agile = 2;
        public const int Rc4 = 3;
        public const int Xor = 4;
        public const int Unknown = 5;
    }
}
