namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Seven conflict modes, from cftmOverwrite at 0 through cftmRenameExistingTarget at 6.
	/// </summary>
	public enum FTPClientConflictResolutionModes {
		cftmOverwrite,
		cftmSkip,
		cftmAppendToEnd,
		cftmResume,
		cftmOverwriteIfDiffSize,
		cftmSaveWithNewName,
		cftmRenameExistingTarget
	}
}
