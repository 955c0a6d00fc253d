using System;
using System.IO;

// The reader's event types and memory strategy (absent from the first commit), written from their callers
// (Pgp.TElPGPReader, Core.PgpReaderComponent).
namespace Pgp
{
	public enum TSBPGPMemoryConsumptionStrategy
	{
		mcsDefault,
		mcsGreedy
	}

	public delegate void TSBPGPArmoredEvent(object Sender, string ArmorBoundary, SBStringList.TElStringList ArmorHeaders);

	public delegate void TSBPGPCompressedEvent(object Sender);

	public delegate void TSBPGPEncryptedEvent(object Sender, byte[][] KeyIDs, short EncryptedProtection, bool PassphraseUsed);

	public delegate void TSBPGPCreateOutputStreamEvent(object Sender, string Filename, DateTime TimeStamp, ref Stream Stream, ref bool FreeOnExit);

	public delegate void TSBPGPRequestOutputFileEvent(object Sender, string Filename, DateTime TimeStamp, ref string OutputFile);

	public delegate void TSBPGPSignedEvent(object Sender, byte[][] KeyIDs, SBPGPUtils.TSBPGPSignatureType SignatureType);

	public delegate void TSBPGPProgressEvent(object Sender, long Processed, long Total, ref bool Cancel);

	public delegate void TSBPGPFileExtractionStartEvent(object Sender, string Filename, DateTime TimeStamp);

	public delegate void TSBPGPFileExtractionFinishEvent(object Sender, string Filename, DateTime TimeStamp);

	public delegate void TSBPGPMultipleFilesFoundEvent(object Sender, string TarFilename, ref bool Proceed);
}
