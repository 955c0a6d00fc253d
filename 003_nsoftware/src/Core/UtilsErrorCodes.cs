/*
 * Error code constants for utility failures, such as strings that cannot be parsed.
 */
namespace Core
{
    public class UtilsErrorCodes
    {
        public const int SB_ERROR_UTILS_UNKNOWN = 52428801;
        public const int SB_ERROR_UTILS_FAILED_TO_PARSE_STRING = 52428802;
    }
}
