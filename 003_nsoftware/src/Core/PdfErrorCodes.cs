/*
 * Twelve consecutive PDF error codes, 26214401 through 26214412, one for each failure, such as a
 * missing input file or a wrong password.
 */
namespace Core
{
    public class PdfErrorCodes
    {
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
        public const int SB_ERROR_PDF_READONLY = 26214412;
        /// <summary>
        /// FIRST and LAST equal the lowest and highest codes, so a range test between them matches
        /// all twelve.
        /// </summary>
        public const int SB_ERROR_PDF_FIRST = 26214401;
        public const int SB_ERROR_PDF_LAST = 26214412;
    }
}
