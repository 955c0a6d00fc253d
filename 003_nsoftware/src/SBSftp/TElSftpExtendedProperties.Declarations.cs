// Minimal declaration: the SFTP extension settings TElSftpClient holds a field of (absent from the first commit;
// nothing on the built path sets or reads them). A name only.
namespace SBSftp
{
	public class TElSftpExtendedProperties : SBBaseClasses.TSBDisposableBase
	{
	}
}
