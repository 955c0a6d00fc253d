namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Eleven file types numbered zero to ten; fetUnknown is the default.
	/// </summary>
	public enum FTPFileTypes {
		fetUnknown,
		fetDirectory,
		fetFile,
		fetSymlink,
		fetSpecial,
		fetCurrentDirectory,
		fetParentDirectory,
		fetSocket,
		fetCharDevice,
		fetBlockDevice,
		fetFIFO
	}
}
