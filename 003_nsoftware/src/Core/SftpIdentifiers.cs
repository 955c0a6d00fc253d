
/*
 * Identifier constants: base 1280, then consecutive values for client, list entry and server.
 */
namespace Core {
	public class SftpIdentifiers {
		public const int SB_SA_ID_SFTP_BASE = 1280;
		public const int SB_SA_ID_SFTP_CLIENT = 1281;
		public const int SB_SA_ID_SFTP_LISTENTRY = 1282;
		public const int SB_SA_ID_SFTP_SERVER = 1283;
	}
}
