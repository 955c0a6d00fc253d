/*
 * Error codes for SOAP operations, numbered consecutively from 0x02000001.
 */
namespace Core
{
    public class SoapErrorCodes {
        public const int SB_ERROR_SOAP_INPUTFILE_NOT_EXISTS           = 0x02000001;
        public const int SB_ERROR_SOAP_INVALID_KEY_TYPE               = 0x02000002;
        public const int SB_ERROR_SOAP_SIGNATURE_NOT_FOUND            = 0x02000003;
        public const int SB_ERROR_SOAP_UNSUPPORTED_SIGNATURE_TYPE     = 0x02000004;
        public const int SB_ERROR_SOAP_UNEXPECTED_HTTP_STATUS_CODE    = 0x02000005;
        public const int SB_ERROR_SOAP_SERVICE_FAILED                 = 0x02000006;
        /// <summary>
        /// FIRST and LAST bound 0x02000001 to 0x02000006, so a code c belongs to SOAP when FIRST
        /// &lt;= c &lt;= LAST. A new code after SERVICE_FAILED needs LAST moved with it.
        /// </summary>
        public const int SB_ERROR_SOAP_FIRST                          = SB_ERROR_SOAP_INPUTFILE_NOT_EXISTS;
        public const int SB_ERROR_SOAP_LAST                           = SB_ERROR_SOAP_SERVICE_FAILED;
    }
}
