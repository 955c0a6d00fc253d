/*
 * Holds message texts and one integer constant for a simple SFTP client. Several messages carry %d
 * or %s placeholders.
 */
namespace SBSimpleSftp
{
	public static class __Global
	{
	//const
		public const string STextModeResumeUnsupported = "Resume is not available with ASCII transfers";
		/// <summary>
		/// The %d placeholder takes the offset value.
		/// </summary>
		public const string SResumeOffsetTooLarge = "Resume offset %d is too large";
		/// <summary>
		/// The %s placeholder takes the entry name; the destination message below follows the same
		/// pattern.
		/// </summary>
		public const string SLocalSourceNotFile = "Source entry %s exists and is not a file - can not read";
		public const string SLocalTargetNotFile = "Destination entry %s exists and is not a file - can not override";
		public const string SFailedToReadFileAttributes = "Failed to read file attributes";
		public const string SFailedToWriteFileAttributes = "Failed to write file attributes";
		public const string SMultiElementOperationCancelledIntl = "Multi-element operation cancelled (internal)";
		/// <summary>
		/// The %d placeholder takes the tunnel error code.
		/// </summary>
		public const string SSecondaryChannelError = "Command tunnel error %d";
		public const int SB_SFTP_BLOCK_REDUCER = 1124;
	//end
	}
} // namespace SBSimpleSftp
