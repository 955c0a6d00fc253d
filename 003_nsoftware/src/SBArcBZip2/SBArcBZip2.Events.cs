/*
 * Declares the callbacks a BZip2 archive component raises: an error report whose ref flag hands
 * back whether to continue, hooks through which a handler supplies a stream, and a user-action
 * query answered through a ref integer.
 */
namespace SBArcBZip2
{
	using System;
	using System.IO;

	public delegate void TSBBZip2ArchiveErrorEvent(object Sender, Int32 ErrorCode, String ErrorMessage, ref bool TryContinue);
	public delegate void TSBBZip2CompressionStreamNeededEvent(object Sender, ref Stream Stream);
	public delegate void TSBBZip2ExtractionStreamNeededEvent(object Sender, ref Stream Stream);
	public delegate void TSBBzip2UserActionNeededEvent(object Sender, Int32 ForEvent, String Description, String Path, ref Int32 UserAction);
}
