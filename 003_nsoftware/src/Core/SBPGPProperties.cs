/*
 * Declares the numeric PGP error codes and registers a table of error message strings with a
 * global error registry under a numeric code range.
 */
namespace Core
{
    public class PgpErrorCodes
    {
        #region Error handling
        public const int SB_ERROR_PGP_FILE_NOT_EXISTS =        27262977;
        public const int SB_ERROR_PGP_INVALID_KEY =            27262978;
        public const int SB_ERROR_PGP_NO_PUBLIC_KEY =          27262979;
        public const int SB_ERROR_PGP_NO_SECRET_KEY =          27262980;
        public const int SB_ERROR_PGP_NOT_FOUND =              27262981;
        public const int SB_ERROR_PGP_OPERATION_ON_SUBKEY =    27262982;

        /// <summary>
        /// FIRST and LAST bound the contiguous range 27262977 to 27262982, so a code added after
        /// OPERATION_ON_SUBKEY also needs LAST moved.
        /// </summary>
        public const int SB_ERROR_PGP_FIRST =		SB_ERROR_PGP_FILE_NOT_EXISTS;
        public const int SB_ERROR_PGP_LAST =		SB_ERROR_PGP_OPERATION_ON_SUBKEY;
        #endregion
    }

    internal class ErrorRegistry
    {
        static public void RegisterErrors()
        {
            // The range 26214401 to 26214412 spans twelve codes, matching the twelve entries of
            // ErrorMessages, so the array and these bounds must change together.
            SBErrors.__Global.RegisterErrors(ErrorMessages, 26214401, 26214412);
        }

        public static readonly string[] ErrorMessages = {
		"The input file does not exist",
		"Cannot encrypt already encrypted file",
		"The file is not encrypted",
		"",
		"Invalid password",
		"Failed to decrypt the file",
		"The document is signed",
		"The document is not signed",
		"Cannot update this type of signature",
		"Unsupported feature or operation",
		"No timestamp server specified",
		"The component is not in edit mode"
		};
    }
}
