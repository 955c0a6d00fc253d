// Written from its callers: the FTP listing entry types the FTPS client compares TElFTPFileInfo.FileType with.
// The numbering is the public FTPFileTypes order (fetUnknown, fetDirectory, fetFile, fetSymlink, fetSpecial, ...), which
// Core.SecureFtpClient hands the entry type on in.
namespace SBFTPUtils
{
	public class __Global
	{
		public const short ftUnknown = 0;
		public const short ftDirectory = 1;
		public const short ftFile = 2;
		public const short ftLink = 3;
		public const short ftSpecial = 4;
		public const short ftCurrentDirectory = 5;
		public const short ftParentDirectory = 6;
	}
}
