/*
 * Lists the FTP operations as members numbered 0 to 13, with idle at zero.
 */
namespace nsoftware.IPWorks {

	public enum FtpActions {
		/// <summary>
		/// Every member has an explicit value, so a stored or cast int still maps to the same
		/// operation after the members are reordered.
		/// </summary>
		ftpIdle = 0,
		ftpAbort = 1,
		ftpLogon = 2,
		ftpLogoff = 3,
		ftpDownload = 4,
		ftpUpload = 5,
		ftpDeleteFile = 6,
		ftpRenameFile = 7,
		ftpListDirectory = 8,
		ftpListDirectoryLong = 9,
		ftpMakeDirectory = 10,
		ftpRemoveDirectory = 11,
		ftpAppend = 12,
		ftpStoreUnique = 13
	}

}
