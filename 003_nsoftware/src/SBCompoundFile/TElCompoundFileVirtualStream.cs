/*
 * Presents one compound-file stream as a seekable .NET Stream. Init walks the FAT or mini FAT
 * chain into FSectors. Small streams are then held whole in FData, while regular ones are read and
 * written in place in the storage's FStream, with runs of consecutive sectors merged into single
 * transfers. SetLength moves data between the two modes when the size crosses
 * MiniSectorCutoffSize. Flush writes FData back to mini sectors and updates the directory entry.
 * Each instance adds itself to the storage's FStreamList and removes itself on Close or Destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBUtils;
using SBStreams;

namespace SBCompoundFile
{
	public partial class TElCompoundFileVirtualStream : Stream
	{
		protected internal TElCompoundFileStorage FStorage;
		protected internal TElCompoundFileStreamEntry FStreamEntry;
		protected internal long FPosition;
		protected internal long FSize;
		/// <summary>
		/// Number of handles given out by GetVirtualStream; Close detaches only when this drops to
		/// zero.
		/// </summary>
		protected internal int FInstanceCount;

		/// <summary>
		/// Chain of sector numbers in file order, with FSectorsCount entries in use.
		/// </summary>
		protected internal uint[] FSectors;
		protected internal int FSectorsCount;

		/* Mini-stream support */
		protected internal byte[] FData;
		/// <summary>
		/// When true, the whole content lives in FData and FSectors holds mini-sector numbers.
		/// </summary>
		protected internal bool FIsMiniStream;
		protected internal bool FChanged;

		public override bool CanRead { get { return FStorage != null; } }

		public override bool CanSeek { get { return FStorage != null; } }

		public override bool CanWrite { get { return FStorage != null && !FStorage.IsReadOnly; } }

		public override long Length { get { return FSize; } }

		public long Size { get { return Length; } set { SetLength(value); } }

		public override long Position { get { return FPosition; } set { Seek(value, SeekOrigin.Begin); } }

		public bool IsMiniStream { get { return FIsMiniStream; } }

		protected internal void Init(uint Sector)
		{
			FIsMiniStream = false;
			FChanged = false;
			// Each FAT entry is 4 bytes, so a chain longer than the entry count must revisit a
			// sector; this caps the walk.
			long MaxChainLength = FStorage.FFATStream.Length / 4;
			while (Sector != uint.MaxValue - 1)
			{
				if (FSectorsCount >= MaxChainLength)
					throw new EElCompoundFileStructureError(734512, "Invalid sector chain");
				AddSector(Sector);
				// The FAT entry for Sector sits at byte Sector * 4 and holds the next sector
				// number, which overwrites Sector.
				FStorage.FFATStream.Position = Sector * 4;
				if (FStorage.FFATStream.Read(ref Sector) != 4)
					throw new EElCompoundFileReadError(734472, "Failed to read FAT ({0})", (int)Sector);
			}
			// Provisional size covering whole sectors; the three-argument overload trims it to the
			// directory size.
			FSize = FSectorsCount * FStorage.SectorSize;
		}

		protected internal void Init(uint Sector, long ASize, bool AIsMiniStream)
		{
			FIsMiniStream = AIsMiniStream;
			FChanged = false;
			if (FIsMiniStream)
			{
				long MaxChainLength = FStorage.FMiniFATStream.Length / 4;
				while (Sector != uint.MaxValue - 1)
				{
					if (FSectorsCount >= MaxChainLength)
						throw new EElCompoundFileStructureError(734512, "Invalid sector chain");
					AddSector(Sector);
					FStorage.FMiniFATStream.Position = Sector * 4;
					if (FStorage.FMiniFATStream.Read(ref Sector) != 4)
						throw new EElCompoundFileReadError(734476, "Failed to read Mini FAT ({0})", (int)Sector);
				}

				// The chain must cover the declared size, e.g. 3 mini sectors of 64 bytes allow up
				// to 192 bytes.
				if ((ASize < 0) || ((long)FSectorsCount * FStorage.MiniSectorSize < ASize))
					throw new EElCompoundFileStructureError(734513, "Stream size mismatch");

				FData = new byte[(int)ASize];
				FSize = ASize;
				int N;
				int ReadPos = 0;
				int SectNo = 0;
				while (ASize > 0)
				{
					if (SectNo >= FSectorsCount)
						throw new EElCompoundFileStructureError(734512, "Invalid stream size");
					FStorage.FMiniStream.Position = (long)FSectors[SectNo] * FStorage.MiniSectorSize;
					N = FStorage.MiniSectorSize;
					if (N > ASize)
						N = (int)ASize;
					int M = SectNo;
					// Merges physically adjacent sectors into one read: with 64-byte mini sectors,
					// chain [5,6,9] and size 150, the first read takes 128 bytes from offset 320
					// and the second takes 22 bytes from sector 9.
					while ((M + 1 < FSectorsCount) && (N + FStorage.MiniSectorSize <= ASize) && (FSectors[M] + 1 == FSectors[M + 1]))
					{
						N += FStorage.MiniSectorSize;
						M++;
					}
					if (FStorage.FMiniStream.Read(FData, ReadPos, N) != N)
						throw new EElCompoundFileReadError(734486, "Failed to read data from mini stream");
					ReadPos += N;
					ASize -= N;
					SectNo = M + 1;
				}
			}
			else
			{
				// A regular stream loads no data here; each Read fetches bytes from the storage.
				Init(Sector);
				if ((ASize < 0) || (FSize < ASize))
					throw new EElCompoundFileStructureError(734513, "Stream size mismatch");
				FSize = ASize;
			}
		}

		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}

		public TElCompoundFileVirtualStream(TElCompoundFileStorage Storage) :
			this(Storage, null)
		{
		}

		public TElCompoundFileVirtualStream(TElCompoundFileStorage Storage, TElCompoundFileStreamEntry StreamEntry)
		{
			FStorage = Storage;
			FStreamEntry = StreamEntry;
			FPosition = 0;
			FSize = 0;
			// This registration is undone by Close or Destroy.
			FStorage.FStreamList.Add(this);
			FSectorsCount = 0;
			SBUtils.__Global.SetLength(ref FData, 0);
			SBUtils.__Global.SetLength(ref FSectors, 0);
			FIsMiniStream = false;
			FChanged = false;
		}

		public virtual void Destroy()
		{
			// Unlinks from the entry so that the entry's next GetVirtualStream call builds a fresh
			// stream.
			if (SBUtils.__Global.IsAlive(FStreamEntry))
			{
				FStreamEntry.FStream = null;
				FStreamEntry = null;
			}
			if (SBUtils.__Global.IsAlive(FStorage))
			{
				FStorage.FStreamList.Remove(this);
				FStorage = null;
			}
			SBUtils.__Global.ReleaseArray(ref FData);
			SBUtils.__Global.ReleaseArray(ref FSectors);
		}

		public override void Flush()
		{
			byte[] Str1 = null;
			// Regular streams are written in place by Write, so for them Flush only updates the
			// directory entry.
			if (!FChanged || FStorage == null || FStorage.IsReadOnly)
				return;
			try
			{
				if (FIsMiniStream)
				{
					// Mini sectors needed, rounded up: 150 bytes at 64 per sector gives 3.
					int Sz = (int)((FSize + FStorage.MiniSectorSize - 1) / FStorage.MiniSectorSize);
					if (FSectorsCount < Sz)
						FStorage.AllocateMiniSectors(this, Sz - FSectorsCount);
					else if (FSectorsCount > Sz)
						FStorage.FreeMiniSectors(this, FSectorsCount - Sz);

					int ReadPos = 0;
					int SectNo = 0;
					while ((FSize - ReadPos) > 0)
					{
						if (SectNo >= FSectorsCount)
							throw new EElCompoundFileError(734512, "Invalid stream size");
						// Grows the mini stream so the target offset exists before positioning
						// there.
						if (FSectors[SectNo] * FStorage.MiniSectorSize > FStorage.FMiniStream.Size)
							FStorage.FMiniStream.Size = FSectors[SectNo] * FStorage.MiniSectorSize;
						FStorage.FMiniStream.Position = FSectors[SectNo] * FStorage.MiniSectorSize;
						Sz = FStorage.MiniSectorSize;
						if (Sz > (FSize - ReadPos))
							Sz = (int)(FSize - ReadPos);
						int M = SectNo;
						// Uses the same run merging as Init, so contiguous mini sectors are
						// written in one call.
						while ((M + 1 < FSectorsCount) && (Sz + FStorage.MiniSectorSize <= (FSize - ReadPos)) && (FSectors[M] + 1 == FSectors[M + 1]))
						{
							Sz += FStorage.MiniSectorSize;
							M++;
						}
						try
						{
							FStorage.FMiniStream.Write(FData, ReadPos, Sz);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
							throw new EElCompoundFileWriteError(734487, "Failed to write data to mini stream");
						}
						ReadPos += Sz;
						SectNo = M + 1;
					}

					// Pads the last mini sector with zeros: 150 bytes leaves 22 in the third
					// sector, so 42 zero bytes follow.
					Sz = (int)(FSize % FStorage.MiniSectorSize);
					if (Sz > 0)
					{
						Sz = FStorage.MiniSectorSize - Sz;
						Str1 = new byte[Sz];
						if (FStorage.FMiniStream.Write(Str1, Sz) != Sz)
							throw new EElCompoundFileWriteError(734487, "Failed to write data to mini stream");
					}
				}
				if (FStreamEntry != null)
					FStreamEntry.UpdateDirectoryEntry();
				FChanged = false;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Str1);
			}
		}

		public override void Close()
		{
			Close(true);
		}

		public void Close(bool FlushData)
		{
			// Flushes on every Close, even when other handles remain open.
			if (FlushData)
				Flush();
			if (FInstanceCount > 0)
			{
				FInstanceCount--;
				if (FInstanceCount > 0)
					return;
			}

			if (FStreamEntry != null)
			{
				FStreamEntry.FStream = null;
				FStreamEntry = null;
			}
			if (FStorage != null)
			{
				FStorage.FStreamList.Remove(this);
				FStorage = null;
			}
		}

		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int Res = 0;

			// Clamps reads at the end of the stream; Seek keeps FPosition within 0 to FSize.
			if (Count > FSize - FPosition)
				Count = (int)(FSize - FPosition);
			if (FIsMiniStream)
			{
				SBBufferUtils.__Global.SBMove(FData, (int)FPosition, Buffer, Offset, Count);
				FPosition += Count;
				Res = Count;
				return Res;
			}
				// Sector n begins n + 1 sectors past FStreamOffset; with 512-byte sectors, offset
				// 10 in sector 3 lies at FStreamOffset + 2058.
				long Base = FStorage.FStreamOffset + FStorage.FSectorSize;
				while (Count > 0)
				{
					int SectNo = (int)(FPosition / FStorage.FSectorSize);
					int Ofs = (int)(FPosition % FStorage.FSectorSize);

					if (SectNo >= FSectorsCount)
						return Res;
					FStorage.FStream.Position = Base + (long)FSectors[SectNo] * FStorage.FSectorSize + Ofs;

					int N = FStorage.FSectorSize - Ofs;
					if (N > Count)
						N = Count;

					int M = SectNo;
					// Extends the transfer over adjacent sectors while whole sectors remain to be
					// read.
					while ((M + 1 < FSectorsCount) && (N + FStorage.FSectorSize <= Count) && (FSectors[M] + 1 == FSectors[M + 1]))
					{
						N += FStorage.FSectorSize;
						M++;
					}
					int Rd = FStorage.FStream.Read(Buffer, Res + Offset, N);
					// Assigning Position goes through Seek, which clamps the value to FSize.
					Position = (long)(FPosition + Rd);
					Res += Rd;
					Count -= Rd;
					// A short read from the underlying stream ends the loop with the partial
					// count.
					if (Rd < N)
						return Res;
				}

				return Res;
		}

		public int Read(byte[] Buffer, int Count)
		{
			return Read(Buffer, 0, Count);
		}

		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			// Grows the stream first, so the target sectors or FData space exist before copying.
			if (FPosition + Count > FSize)
				SetLength(FPosition + Count);
			FChanged = true;
			if (FIsMiniStream)
			{
				SBBufferUtils.__Global.SBMove(Buffer, Offset, FData, (int)FPosition, Count);
				FPosition += Count;
				return;
			}
				int R = Offset;
				long Base = FStorage.FStreamOffset + FStorage.FSectorSize;
				while (Count > 0)
				{
					int SectNo = (int)(FPosition / FStorage.FSectorSize);
					int Ofs = (int)(FPosition % FStorage.FSectorSize);

					if (SectNo >= FSectorsCount)
						return;
					FStorage.FStream.Position = Base + (long)FSectors[SectNo] * FStorage.FSectorSize + Ofs;

					int N = FStorage.FSectorSize - Ofs;
					if (N > Count)
						N = Count;

					int M = SectNo;
					while ((M + 1 < FSectorsCount) && (N + FStorage.FSectorSize <= Count) && (FSectors[M] + 1 == FSectors[M + 1]))
					{
						N += FStorage.FSectorSize;
						M++;
					}
					FStorage.FStream.Write(Buffer, R, N);
					int Wrl = N;
					Position = FPosition + Wrl;
					R += Wrl;
					Count -= Wrl;
					if (Wrl < N)
						return;
				}
		}

		/// <summary>
		/// Returns 0 instead of throwing when DefaultExceptionHandler declines to rethrow;
		/// SetLength compares this count to detect failure.
		/// </summary>
		public int Write(byte[] Buffer, int Count)
		{
			try
			{
				if (Count > 0)
					Write(Buffer, 0, Count);
				return Count;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				return 0;
			}
		}

		public override long Seek(long Offset, SeekOrigin Origin)
		{
			if (Origin == SeekOrigin.Begin)
				FPosition = Offset;
			else if (Origin == SeekOrigin.Current)
				FPosition += Offset;
			else
				FPosition = FSize + Offset;
			// Out-of-range targets are clamped, not rejected: seeking to -5 gives 0, and seeking
			// past the end gives FSize.
			if (FPosition < 0)
				FPosition = 0;
			if (FPosition > FSize)
				FPosition = FSize;

			long Res = FPosition;
			return Res;
		}

		public override void SetLength(long NewSize)
		{
			long Sz;

			if (FSize == NewSize)
				return;

			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");

			FChanged = true;
			// Shrinking a regular stream below the cutoff turns it into a mini stream, and Flush
			// allocates its mini sectors later. Streams without an entry stay regular.
			if ((FStreamEntry != null) && !FIsMiniStream && (NewSize < FStorage.MiniSectorCutoffSize))
			{
				long OldPos = FPosition;

				if (NewSize > 0)
				{
					SBUtils.__Global.SetLength(ref FData, (int)FStorage.MiniSectorCutoffSize);
					Sz = NewSize;
					if (FSize < Sz)
						Sz = FSize;
					Position = 0;
					// Reads while still in regular mode, copying at most the old size.
					if (this.Read(FData, (int)Sz) != Sz)
						throw new EElCompoundFileReadError(734488, "Failed to read data from standard stream");
				}

				FStorage.FreeSectors(this, FSectorsCount);
				FSize = NewSize;
				Position = OldPos;
				FIsMiniStream = true;
			}
			else if (FIsMiniStream)
			{
				if (NewSize < FStorage.MiniSectorCutoffSize)
				{
					if (FData.Length < NewSize)
						SBUtils.__Global.SetLength(ref FData, (int)FStorage.MiniSectorCutoffSize);
					FSize = NewSize;
					// Reassigning Position clamps it to the new size.
					Position = FPosition;
				}
				else
				{
					if (FSectorsCount > 0)
						FStorage.FreeMiniSectors(this, FSectorsCount);

					// Growing past the cutoff frees the mini sectors and allocates ceil(NewSize /
					// SectorSize) regular sectors. FIsMiniStream is cleared before the copy, so
					// Write takes the sector path.
					FStorage.AllocateSectors(this, (int)((NewSize + FStorage.SectorSize - 1) / FStorage.SectorSize));
					FIsMiniStream = false;
					long OldPos = FPosition;

					// FSize still holds the old size during the copy, so writing at most FSize
					// bytes from position 0 never calls SetLength again.
					if (FSize > 0)
					{
						Sz = NewSize;
						if (FSize < Sz)
							Sz = FSize;
						Position = 0;
						if (this.Write(FData, (int)Sz) != Sz)
							throw new EElCompoundFileWriteError(734489, "Failed to write data to standard stream");
						FData = SBUtils.__Global.EmptyByteArray();
					}
					FSize = NewSize;
					Position = OldPos;
				}
			}
			else
			{
				// Sectors needed, rounded up: 1300 bytes with 512-byte sectors gives 3.
				Sz = (NewSize + FStorage.SectorSize - 1) / FStorage.SectorSize;
				FSize = NewSize;
				Position = FPosition;
				if (Sz == FSectorsCount)
					return;

				if (Sz > FSectorsCount)
					FStorage.AllocateSectors(this, (int)(Sz - FSectorsCount));
				else
					FStorage.FreeSectors(this, (int)(FSectorsCount - Sz));
			}
		}
	}
}
