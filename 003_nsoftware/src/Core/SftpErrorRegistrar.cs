
/*
 * Supplies the message text for the SFTP error codes to the shared error registry, covering the
 * code range from SftpErrors.
 */
namespace Core {
	internal class SftpErrorRegistrar {

		/// <summary>
		/// Entries follow code order, FIRST first, so a new code needs its message appended here.
		/// </summary>
		public readonly static string[] ErrorMessages = {
                "Unsupported file operation", // 31457281
                "Invalid authentication type", // 31457282
		};

		public static void RegisterErrorMessages() {
			SBErrors.__Global.RegisterErrors((string[])ErrorMessages,SftpErrors.SB_ERROR_SFTP_FIRST,SftpErrors.SB_ERROR_SFTP_LAST);
		}
	}
}
