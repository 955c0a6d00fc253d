
/*
 * SFTP error codes, with FIRST and LAST bounding the range registered for their messages.
 */
namespace Core {
	public class SftpErrors {
		public const int SB_ERROR_SFTP_UNSUPPORTED_FILE_OPERATION = 31457281;
		public const int SB_ERROR_SFTP_INVALID_AUTH_TYPE = 31457282;
		public const int SB_ERROR_SFTP_FIRST = SB_ERROR_SFTP_UNSUPPORTED_FILE_OPERATION;
		/// <summary>
		/// LAST must move to any new highest code.
		/// </summary>
		public const int SB_ERROR_SFTP_LAST = SB_ERROR_SFTP_INVALID_AUTH_TYPE;
	}
}
