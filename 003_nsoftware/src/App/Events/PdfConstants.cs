/*
 * Integer constants for PDF handling: error codes, IDs, and enum-like classes for signature
 * levels, allowed changes, widget appearance, size estimation, encryption and text encoding. Most
 * classes list choices used one at a time, while PdfEncryptionPermissions and
 * PdfWidgetRenderOptions hold powers of two that can be combined into bit masks. The ClassName
 * attribute on each enum-like class carries a PDF-prefixed name that differs from the C# class
 * name.
 */
using Core;
namespace App.Events
{
    public class PdfErrorCodes
    {
        /// <summary>
        /// Error codes are consecutive, from 26214401 up to 26214411.
        /// </summary>
        public const int SB_ERROR_PDF_INPUTFILE_NOT_EXISTS = 26214401;
        public const int SB_ERROR_PDF_ENCRYPTED = 26214402;
        public const int SB_ERROR_PDF_NOT_ENCRYPTED = 26214403;
        public const int SB_ERROR_PDF_UNKNOWN_ENCRYPTION_TYPE = 26214404;
        public const int SB_ERROR_PDF_INVALID_PASSWORD = 26214405;
        public const int SB_ERROR_PDF_DECRYPTION_FAILED = 26214406;
        public const int SB_ERROR_PDF_SIGNED = 26214407;
        public const int SB_ERROR_PDF_NOT_SIGNED = 26214408;
        public const int SB_ERROR_PDF_INAPPROPRIATE_SIGNATURE = 26214409;
        public const int SB_ERROR_PDF_NOT_SUPPORTED = 26214410;
        public const int SB_ERROR_PDF_NO_TIMESTAMP_SERVER = 26214411;
    }

    public class PdfSaIds
    {
        /// <summary>
        /// Base ID 2048, with each following ID one higher, up to 2054.
        /// </summary>
        public const int SB_SA_ID_PDF_BASE = 2048;
        public const int SB_SA_ID_PDF_SIGNATURE = 2049;
        public const int SB_SA_ID_PDF_SIGNER = 2050;
        public const int SB_SA_ID_PDF_VERIFIER = 2051;
        public const int SB_SA_ID_PDF_PERMISSIONS = 2052;
        public const int SB_SA_ID_PDF_ENCRYPTOR = 2053;
        public const int SB_SA_ID_PDF_DECRYPTOR = 2054;
    }

    [ClassName("PDFSignatureLevel")]
    public class PdfSignatureLevel
    {
        /// <summary>
        /// Levels are numbered in the order Unknown, Bes, Epes, T, Lt, so comparing the numbers
        /// follows this order.
        /// </summary>
        public const int Unknown = 0;
        public const int Bes = 1;
        public const int Epes = 2;
        public const int T = 3;
        public const int Lt = 4;
    }

    [ClassName("PDFSignatureAllowedChange")]
    public class PdfSignatureAllowedChange
    {
        public const int None = 0;
        public const int FormFill = 1;
        public const int Annotations = 2;
        public const int AnyChange = 3;
    }

    [ClassName("PDFWidgetImageType")]
    public class PdfWidgetImageType
    {
        public const int None = 0;
        public const int Icon = 1;
        public const int Caption = 2;
    }

    [ClassName("PDFWidgetBackgroundStyle")]
    public class PdfWidgetBackgroundStyle
    {
        public const int None = 0;
        public const int Transparent = 1;
        public const int Opaque = 2;
    }

    [ClassName("PDFWidgetPositionAnchor")]
    public class PdfWidgetPositionAnchor
    {
        public const int TopLeft = 0;
        public const int TopRight = 1;
        public const int BottomLeft = 2;
        public const int BottomRight = 3;
        public const int Center = 4;
        public const int Custom = 5;
    }

    [ClassName("PDFSignatureSizeEstimationStrategy")]
    public class PdfSignatureSizeEstimationStrategy
    {
        public const int Fixed = 0;
        public const int Estimated = 1;
        public const int Adaptive = 2;
        public const int Automatic = 3;
    }

    [ClassName("PDFEncryptionType")]
    public class PdfEncryptionType
    {
        public const int None = 0;
        public const int Rc4 = 1;
        public const int Aes = 2;
    }

    [ClassName("PDFTextObjectEncoding")]
    public class PdfTextObjectEncoding
    {
        /// <summary>
        /// Default is 0, so an int field never assigned selects it.
        /// </summary>
        public const int Default = 0;
        public const int Unicode = 1;
        public const int Utf8 = 2;
    }

    [ClassName("PDFEncryptionPermissions")]
    public class PdfEncryptionPermissions
    {
        /// <summary>
        /// Each permission is a distinct bit, so a set is the OR of its members; example: Print |
        /// Copy | FillForms = 1 + 4 + 16 = 21, and (mask &amp; Copy) != 0 tells whether Copy is in
        /// it.
        /// </summary>
        public const int Print = 1;
        public const int Modify = 2;
        public const int Copy = 4;
        public const int ModifyAnnotations = 8;
        public const int FillForms = 16;
        public const int Accessibility = 32;
        public const int Assemble = 64;
        public const int PrintHighQuality = 128;
    }

    [ClassName("PDFWidgetRenderOptions")]
    public class PdfWidgetRenderOptions
    {
        /// <summary>
        /// None is 0 and the other options are single bits; example: Border | Background | Icon = 1
        /// + 2 + 8 = 11.
        /// </summary>
        public const int None = 0;
        public const int Border = 1;
        public const int Background = 2;
        public const int Caption = 4;
        public const int Icon = 8;
        public const int Shadow = 16;
        public const int Focus = 32;
    }
}
