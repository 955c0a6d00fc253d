/*
 * Declares the GZip archive callbacks, which report errors with a ref continue flag, request
 * streams through ref parameters and ask for user actions, together with a file-system enum
 * numbered 0 to 14 in declaration order.
 */
namespace SBArcGZip
{
	using System;
	using System.IO;

	public delegate void TSBGZipArchiveErrorEvent(object Sender, Int32 ErrorCode, String ErrorMessage, ref bool TryContinue);
	public delegate void TSBGZipCompressionStreamNeededEvent(object Sender, ref Stream Stream);
	public delegate void TSBGZipExtractionStreamNeededEvent(object Sender, ref Stream Stream);

	/// <summary>
	/// The members are numbered explicitly, so a stored or transmitted number maps back to the same
	/// member whatever order the source lists them in.
	/// </summary>
	public enum TSBGZipFileSystem
	{
		fsFAT = 0,
		fsAmiga = 1,
		fsVMS = 2,
		fsUnix = 3,
		fmVMCMS = 4,
		fsAtariTOS = 5,
		fsHPFS = 6,
		fsMacintosh = 7,
		fdZSystem = 8,
		fsCPM = 9,
		fsTOPS20 = 10,
		fsNTFS = 11,
		fsQDOS = 12,
		fsAcornRISCOS = 13,
		fsUnknown = 14
	}

	public delegate void TSBGZipUserActionNeededEvent(object Sender, Int32 ForEvent, String Description, String Path, ref Int32 UserAction);
}
