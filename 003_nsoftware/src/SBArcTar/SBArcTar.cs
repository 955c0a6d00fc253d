/*
 * Declares the tar component's compression choice, its per-entry callbacks for compression and
 * extraction, the hooks around wrapping a tar into GZip or BZip2 and unwrapping it again, and a
 * Unix file-type enum. Start events carry a ref flag that the handler can change, and
 * stream-needed events let the handler supply the stream through a ref parameter; both values go
 * back to the component that raised the event.
 */
namespace SBArcTar
{
	using System;
	using System.IO;

	/// <summary>
	/// Compression is chosen from a single value rather than a combination.
	/// </summary>
	public enum TSBTarCompressMethod
	{
		cmNone = 0,
		cmGZip = 1,
		cmBZip2 = 2
	}

	public delegate void TSBTarCompressionFinishedEvent(object Sender, TElTarArchiveDirectoryEntry Entry);
	/// <summary>
	/// The ref Compress flag comes back to the caller, so a handler can turn compression on or off
	/// for this one entry.
	/// </summary>
	public delegate void TSBTarCompressionStartEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref bool Compress);
	public delegate void TSBTarCompressionStreamNeededEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref Stream Stream);
	public delegate void TSBTarCompressionTarToBZip2FinishedEvent(object Sender);
	public delegate void TSBTarCompressionTarToBZip2StartEvent(object Sender, ref bool Compress);
	public delegate void TSBTarCompressionTarToGZipFinishedEvent(object Sender);
	public delegate void TSBTarCompressionTarToGZipStartEvent(object Sender, ref bool Compress);
	public delegate void TSBTarExtractionFinishedEvent(object Sender, TElTarArchiveDirectoryEntry Entry);
	public delegate void TSBTarExtractionMakeDirectoryEvent(object Sender, TElTarArchiveDirectoryEntry Entry);
	public delegate void TSBTarExtractionStartEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref bool Extract);
	/// <summary>
	/// Stream is ref, so the handler can hand back a stream of its own for the entry being written
	/// out.
	/// </summary>
	public delegate void TSBTarExtractionStreamNeededEvent(object Sender, TElTarArchiveDirectoryEntry Entry, ref Stream Stream);

	/// <summary>
	/// Explicit numbers 0 to 5 fix each file kind, so converting to and from integers keeps the
	/// same mapping.
	/// </summary>
	public enum TSBTarFileType
	{
		uftFIFOSpecial = 0,
		uftCharacterSpecial = 1,
		uftDirectory = 2,
		uftBlockSpecial = 3,
		uftRegularFile = 4,
		uftSymbolicLink = 5
	}

	public delegate void TSBTarUnCompressionTarFromBZip2FinishedEvent(object Sender);
	public delegate void TSBTarUnCompressionTarFromBZip2StartEvent(object Sender, ref bool Compress);
	public delegate void TSBTarUnCompressionTarFromGZipFinishedEvent(object Sender);
	public delegate void TSBTarUnCompressionTarFromGZipStartEvent(object Sender, ref bool Compress);
	/// <summary>
	/// Unlike the zip variant, Param is typed as object, so a handler must cast it to whatever the
	/// raiser passes.
	/// </summary>
	public delegate void TSBTarUserActionNeededEvent(object Sender, Int32 ForEvent, String Description, object Param, String Path, ref Int32 UserAction);
}
