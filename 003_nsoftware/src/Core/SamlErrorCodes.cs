/*
 * Defines the SAML error codes as fifteen consecutive values from 0x01D00001 to 0x01D0000F, with
 * FIRST and LAST marking the ends of that range.
 */
using SBUtils;

namespace Core {
    /// <summary>
    /// The codes are consecutive, so code minus SB_ERROR_SAML_FIRST gives the position of its
    /// message in SamlErrorTable.ErrorMessages.
    /// </summary>
    public class SamlErrorCodes {
        // Errors
        public const int SB_ERROR_SAML_INVALID_BINDING_NAME = 0x01D00001,
                SB_ERROR_SAML_INVALID_BINDING_TYPE = 0x01D00002,
                SB_ERROR_SAML_SP_BASE_DIRECTORY_NOT_SET = 0x01D00003, SB_ERROR_SAML_INVALID_PARAM = 0x01D00004,
                SB_ERROR_SAML_INVALID_DATA = 0x01D00005, SB_ERROR_SAML_NOT_LOADED = 0x01D00006,
                SB_ERROR_SAML_NOT_CREATED = 0x01D00007,
                SB_ERROR_SAML_ASSERT_WRONG_INDEX = 0x01D00008, SB_ERROR_SAML_WRONG_CONTENT_TYPE = 0x01D00009,
                SB_ERROR_SAML_CHAIN_VALIDATION_UNSUPPORTED = 0x01D0000A,
                SB_ERROR_SAML_KEY_NOT_SET = 0x01D0000B,
                SB_ERROR_SAML_INVALID_SERVICE = 0x01D0000C,
                SB_ERROR_SAML_MULTIPLE_ENDPOINTS_NOT_SUPPORTED = 0x01D0000D,
                SB_ERROR_SAML_PROCESSING_FAILED = 0x01D0000E,
                SB_ERROR_SAML_SESSION_NOT_FOUND = 0x01D0000F;
        // first and last errors
        public const int SB_ERROR_SAML_FIRST = SB_ERROR_SAML_INVALID_BINDING_NAME,
                SB_ERROR_SAML_LAST = SB_ERROR_SAML_SESSION_NOT_FOUND;
    }
}
