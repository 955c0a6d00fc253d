/*
 * Declares the zip component's per-entry callbacks for compression and extraction, a password
 * request, a user-action query, and enums for filename origin and Unix file type. Each entry event
 * passes the directory entry in question; ref parameters such as Compress, Extract, Stream,
 * Password, Cancel and UserAction carry the handler's answer back to the raiser.
 */
namespace SBArcZip
{
	using System;
	using System.IO;

	public delegate void TSBZipCompressionFinishedEvent(object Sender, TElZipArchiveDirectoryEntry Entry);
	public delegate void TSBZipCompressionStartEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Compress);
	public delegate void TSBZipCompressionStreamNeededEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref Stream Stream);
	public delegate void TSBZipExtractionFinishedEvent(object Sender, TElZipArchiveDirectoryEntry Entry);
	public delegate void TSBZipExtractionMakeDirectoryEvent(object Sender, TElZipArchiveDirectoryEntry Entry);
	public delegate void TSBZipExtractionStartEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref bool Extract);
	public delegate void TSBZipExtractionStreamNeededEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref Stream Stream);

	/// <summary>
	/// No explicit numbers are given, so the values are 0, 1 and 2 in declaration order, and
	/// inserting a member would renumber every member after it.
	/// </summary>
	public enum TSBZipFilenameOriginPreference
	{
		fopHeader,
		fopExtension,
		fopAuto
	}

	/// <summary>
	/// Password and Cancel are both ref, so a handler can supply a password or set Cancel instead.
	/// </summary>
	public delegate void TSBZipPasswordNeededEvent(object Sender, object Param, ref String Password, ref bool Cancel);

	/// <summary>
	/// Shares numbers 0 to 5 with the tar file-type enum, except that 0 is named uftNamedPipe here,
	/// and it adds uftSocket as 6.
	/// </summary>
	public enum TSBZipUnixFileType
	{
		uftNamedPipe = 0,
		uftCharacterSpecial = 1,
		uftDirectory = 2,
		uftBlockSpecial = 3,
		uftRegularFile = 4,
		uftSymbolicLink = 5,
		uftSocket = 6
	}

	/// <summary>
	/// Param is typed as a zip directory entry, so handlers receive the entry directly without
	/// casting.
	/// </summary>
	public delegate void TSBZipUserActionNeededEvent(object Sender, Int32 ForEvent, String Description, TElZipArchiveDirectoryEntry Param, String DestPath, ref Int32 UserAction);
}
