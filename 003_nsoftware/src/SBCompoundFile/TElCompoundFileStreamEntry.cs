/*
 * Ties a directory entry to one lazily created virtual stream. The stream is opened over the
 * entry's sector chain on first request and reused afterwards. Its size and first sector are
 * copied back into the directory entry when the stream is flushed.
 */
using System.IO;
using SBUtils;
using SBStreams;

namespace SBCompoundFile
{
	public class TElCompoundFileStreamEntry : TElCompoundFileCustomEntry
	{
		internal TElCompoundFileVirtualStream FStream;
		public TElCompoundFileVirtualStream Stream
		{
			get
			{
				return GetVirtualStream();
			}
		}

		/// <summary>
		/// Each call, including the first, increments the stream's instance count, so the stream
		/// detaches only after a matching number of Close calls.
		/// </summary>
		internal TElCompoundFileVirtualStream GetVirtualStream()
		{
			TElCompoundFileVirtualStream Result;
			if (FStream != null)
				Result = FStream;
			else
			{
				Result = new TElCompoundFileVirtualStream(FStorage, this);
				// The stream is opened as a mini stream when the recorded size is below
				// MiniSectorCutoffSize.
				Result.Init(FDirEntry.StartingSector, FDirEntry.StreamSize, FDirEntry.StreamSize < FStorage.MiniSectorCutoffSize);
				FStream = Result;
			}
			Result.FInstanceCount++;
			return Result;
		}

		internal void UpdateDirectoryEntry()
		{
			if (FStream == null || FStorage.IsReadOnly)
				return;
			if (FDirEntry.StreamSize != FStream.Size)
			{
				FDirEntry.StreamSize = FStream.Size;
				FChanged = true;
			}

			// An empty chain is recorded with the end-of-chain marker uint.MaxValue - 1.
			if ((FStream.FSectorsCount > 0 && FDirEntry.StartingSector != FStream.FSectors[0]) ||
				(FStream.FSectorsCount <= 0 && FDirEntry.StartingSector != (uint.MaxValue - 1)))
			{
				if (FStream.FSectorsCount > 0)
					FDirEntry.StartingSector = FStream.FSectors[0];
				else
					FDirEntry.StartingSector = uint.MaxValue - 1;
				FChanged = true;
			}
		}

		public override void Destroy()
		{
			FStream = null;
			base.Destroy();
		}

		public TElCompoundFileStreamEntry(TElCompoundFileStorage Storage) :
			base(Storage)
		{
		}
	}
}
