/*
 * Reads, creates and updates a sector-based compound file held in a Stream: a header sector, a FAT
 * of 32-bit sector links, optional DIFAT sectors listing the FAT sectors, a Mini FAT and mini
 * stream for small data, and a directory of 128-byte entries forming a tree. Open and CreateNew
 * bind the Stream and build the table streams plus the SID-indexed entry array. Virtual streams
 * then call AllocateSectors/FreeSectors (or the mini variants) to grow and shrink their chains,
 * and AddFATSector when the FAT fills. Flush writes changed entries and the header back, and Close
 * flushes before tearing everything down.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SBCompoundFile
{
[SBTypes.PopulateAsyncMethods(true)]
public partial class TElCompoundFileStorage : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// The underlying data stream; null while nothing is open, and Flush does nothing in that
	/// state.
	/// </summary>
	protected internal Stream FStream;

	/// <summary>
	/// Position in FStream where the compound file starts; every header and sector position is
	/// computed relative to it, so the file can sit inside a larger stream.
	/// </summary>
	protected internal long FStreamOffset;

	/// <summary>
	/// When true, Close frees FStream; otherwise Close only drops the reference.
	/// </summary>
	protected internal bool FOwnStream;

	protected internal bool FIsReadOnly;

	/// <summary>
	/// Set whenever a header field changes; Flush rewrites the header only while it is true.
	/// </summary>
	protected internal bool FHeaderChanged;

	protected internal SBCompoundFileBase.TSBCompoundFileHeader FHeader;

	/// <summary>
	/// Sector size in bytes, 1 &lt;&lt; SectorShift (512 for version 3 files made by CreateNew,
	/// 4096 for version 4).
	/// </summary>
	protected internal int FSectorSize;

	protected internal int FMiniSectorSize;

	protected internal UInt32 FMiniSectorCutoffSize;

	/// <summary>
	/// Sector number of the last DIFAT sector in the chain, or 0xFFFFFFFE while only the header's
	/// DIFAT slots are in use; AddFATSector appends after it.
	/// </summary>
	protected internal UInt32 FDIFSectorLast;

	/// <summary>
	/// Lowest sector number known to be possibly free; AllocateSectors starts scanning from the FAT
	/// sector holding it, FreeSectors lowers it, Close resets it to 0.
	/// </summary>
	protected internal UInt32 FFirstFreeSector;

	/// <summary>
	/// Virtual streams currently open on this storage; Flush flushes each and Close frees them all.
	/// </summary>
	protected internal SBLists.ArrayList FStreamList;

	protected internal TElCompoundFileTableStream FFATStream;

	protected internal TElCompoundFileTableStream FMiniFATStream;

	protected internal TElCompoundFileDirectoryStream FDirectoryStream;

	/// <summary>
	/// Holds the data of small streams; its first sector and size are mirrored into the root entry
	/// by Flush.
	/// </summary>
	protected internal TElCompoundFileVirtualStream FMiniStream;

	protected internal TElCompoundFileStorageEntry FRootEntry;

    /// <summary>
    /// Entries indexed by SID (directory position / 128); a null slot is unused and can be handed
    /// out again by GetNewSID.
    /// </summary>
    protected internal TElCompoundFileCustomEntry[] FEntries;

	/// <summary>
	/// Returns the header's major version as read by Open or set by CreateNew.
	/// </summary>
	protected internal Int32 GetFileVersion()
	{
		Int32 Result = FHeader.MajorVersion;
		return Result;
	}

	/// <summary>
	/// Serializes FHeader into a 512-byte buffer and writes it at FStreamOffset. For version 4
	/// files only the first 512 bytes of the 4096-byte first sector are written.
	/// </summary>
	protected internal void WriteHeader()
    {
        Byte[] TempBuffer = null;
        try
        {
		FStream.Position = FStreamOffset;
        SBUtils.__Global.SetLength(ref TempBuffer,512);
		SBCompoundFileBase.__Global.GetByteArrayFromCompoundFileHeader(FHeader, ref TempBuffer, 0);
		{
			try
			{
				FStream.Write(TempBuffer, 0, (TempBuffer != null ? (Int32)TempBuffer.Length : (Int32)0));
			}
			catch(Exception E)
			{
				// If DefaultExceptionHandler returns true the original exception propagates;
				// otherwise it is replaced by a compound-file write error.
				if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				else
				{
					throw new EElCompoundFileWriteError(734485, "Failed to write header");
				}
			}
		}
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref TempBuffer);
        }
	}

	/// <summary>
	/// Loads the directory tree below ParentStorage starting at SID, using an explicit stack
	/// instead of recursion so deep or long sibling chains cannot exhaust the call stack. Each
	/// popped SID is read, turned into a storage or stream entry, attached to its parent and
	/// registered in FEntries; its siblings and, for storages, its child are then pushed.
	/// </summary>
	protected internal void ReadSiblings(TElCompoundFileStorageEntry ParentStorage, UInt32 SID)
	{
		TElCompoundFileStorage t = this;
		SBCompoundFileBase.TSBCompoundFileDirectoryEntry DirEntry;
		TElCompoundFileCustomEntry idxNew;
		Stack<KeyValuePair<TElCompoundFileStorageEntry, UInt32>> Pending = new Stack<KeyValuePair<TElCompoundFileStorageEntry, UInt32>>();
		Pending.Push(new KeyValuePair<TElCompoundFileStorageEntry, UInt32>(ParentStorage, SID));
		while(Pending.Count > 0)
		{
			KeyValuePair<TElCompoundFileStorageEntry, UInt32> Item = Pending.Pop();
			ParentStorage = Item.Key;
			SID = Item.Value;
			// UInt32.MaxValue marks an empty link, so that branch of the tree simply ends.
			if(SID == UInt32.MaxValue)
			{
				continue;
			}
			if(SID > 0xFFFFFFFA)
			{
				throw new EElCompoundFileStructureError(734507, "SID exceeds maximum limits ({0})", (Int32)SID);
			}
			// A SID already present in FEntries means the tree loops back or shares a node;
			// rejecting it keeps the traversal from running forever.
			if((UInt64)SID < (UInt64)(t.FEntries != null ? (UInt64)t.FEntries.Length : (UInt64)0) && t.FEntries[SID] != null)
			{
				throw new EElCompoundFileStructureError(734506, "Directory entry is referenced more than once ({0})", (Int32)SID);
			}
			DirEntry = new SBCompoundFileBase.TSBCompoundFileDirectoryEntry();
			// Each directory entry is 128 bytes, so SID 5 is read from directory offset 640.
			t.FDirectoryStream.Position = (Int64)((Int32)(SID * 128));
			DirEntry.Initialize();
			if(t.FDirectoryStream.Read(ref DirEntry) != 128)
			{
				throw new EElCompoundFileReadError(734480, "Failed to read directory entry ({0})", (Int32)SID);
			}
			// Type 1 is a storage (can have children), type 2 a stream; anything else, including a
			// second root (type 5), is rejected.
			if(DirEntry.ObjectType == 1)
			{
				idxNew = new TElCompoundFileStorageEntry(this);
				idxNew.Init(SID, DirEntry);
				ParentStorage.AddChild(idxNew);
			}
			else if(DirEntry.ObjectType == 2)
			{
				idxNew = new TElCompoundFileStreamEntry(this);
				idxNew.Init(SID, DirEntry);
				ParentStorage.AddChild(idxNew);
			}
			else
			{
				throw new EElCompoundFileStructureError(734506, "Invalid object type for the directory entry ({0})", (Int32)SID);
			}
			t.SetEntry(SID, idxNew);
			// The right sibling is pushed before the left one so the left subtree is popped and
			// processed first; a storage's child is pushed last and so is visited before either
			// sibling.
			Pending.Push(new KeyValuePair<TElCompoundFileStorageEntry, UInt32>(ParentStorage, DirEntry.RightSiblingID));
			Pending.Push(new KeyValuePair<TElCompoundFileStorageEntry, UInt32>(ParentStorage, DirEntry.LeftSiblingID));
			if(DirEntry.ObjectType == 1)
			{
				Pending.Push(new KeyValuePair<TElCompoundFileStorageEntry, UInt32>(idxNew as TElCompoundFileStorageEntry, DirEntry.ChildID));
			}
		}
	}

	/// <summary>
	/// Returns the lowest SID whose FEntries slot is null, or FEntries.Length when all are used (0
	/// for an empty array), so the caller must grow FEntries for that case.
	/// </summary>
	protected internal UInt32 GetNewSID()
	{
		UInt32 Result = (UInt32)0;
		while((Result < (UInt64)(FEntries != null ? (UInt64)FEntries.Length: (UInt64)0)) && FEntries[Result] != null)
		{
			Result++;
		}
		return Result;
	}

	/// <summary>
	/// Appends Count new sectors to Stream's chain by scanning the FAT for free entries (all bytes
	/// 0xFF) starting at the FAT sector holding FFirstFreeSector. Each found entry becomes the
	/// chain end (0xFFFFFFFE), the previous chain end is pointed at it, and FStream is lengthened
	/// to cover the new sector. When the FAT runs out, AddFATSector adds one. FAT sectors
	/// themselves are added only through AddFATSector, so the FAT stream is refused here.
	/// </summary>
	protected internal void AllocateSectors(TElCompoundFileVirtualStream Stream, Int32 Count)
    {
        Byte[] TempBuffer = null;
        if(Stream == FFATStream)
		{
			throw new EElCompoundFileError(734490, "Cannot allocate sectors for the FAT stream");
		}
		if(FIsReadOnly)
		{
			throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
		}
		try
		{
			Int64 SavedPosition = 0;
			UInt32 SectorOffset = 0;
			UInt32 Sector = 0;
			UInt32 Prev;
			// Prev is the current last sector of the chain, or UInt32.MaxValue when the stream has
			// no sectors yet and nothing must be linked.
			if(Stream.FSectorsCount > 0)
			{
				Prev = Stream.FSectors[Stream.FSectorsCount - 1];
			}
			else
			{
				Prev = UInt32.MaxValue;
			}
			// Number of 4-byte FAT entries per sector: 128 for 512-byte sectors, 1024 for
			// 4096-byte sectors.
			UInt32 PerSectorCount = (UInt32)(FSectorSize >> 2);
			SBUtils.__Global.SetLength(ref TempBuffer, FSectorSize);
			// Start at the FAT sector containing FFirstFreeSector: with 128 entries per sector and
			// FFirstFreeSector 300, SectorOffset is 2, the FAT is read from byte 1024, and
			// SectorOffset becomes 256, the sector number of that FAT sector's first entry.
			SectorOffset = (UInt32)(FFirstFreeSector / PerSectorCount);
			FFATStream.FPosition = (Int64)((UInt64)SectorOffset * (UInt64)FSectorSize);
			SectorOffset *= PerSectorCount;
			Sector = UInt32.MaxValue;
			while(Count > 0)
			{
				// Reaching the end of the FAT means no free entry remains, so a FAT sector is
				// added; AddFATSector moves the FAT position, hence the save and restore.
				if(FFATStream.FPosition == FFATStream.Size)
				{
					SavedPosition = FFATStream.Position;
					AddFATSector();
					FFATStream.Position = SavedPosition;
				}
				if(FFATStream.Read(TempBuffer, FSectorSize) != FSectorSize)
				{
					throw new EElCompoundFileReadError(734470, "Failed to read FAT sector ({0})", (Int32)(SectorOffset / PerSectorCount));
				}
				{
					Int32 Index = 0;
					bool NeedWriteSector = false;
					for(Index = 0; Index < (TempBuffer != null ? (Int32)TempBuffer.Length : (Int32)0); Index += 4)
					{
						if(TempBuffer[Index + 0] == 255 && TempBuffer[Index + 1] == 255 && TempBuffer[Index + 2] == 255 && TempBuffer[Index + 3] == 255)
						{
							Sector = (UInt32)(SectorOffset + (UInt32)(Index >> 2));
							SBBufferUtils.__Global.WriteDWordToByteArrayLE(0xFFFFFFFE, TempBuffer, Index);
							Stream.AddSector(Sector);
							// Values above 0xFFFFFFFA are markers, not sector numbers, so only a
							// real previous sector is linked forward.
							if(Prev <= 0xFFFFFFFA)
							{
								// If the previous entry lies in the FAT sector held in TempBuffer
								// it is patched in the buffer, because writing it directly would
								// be overwritten when the buffer is written back below.
								if(Prev >= SectorOffset && (UInt32)(Prev - SectorOffset) < (UInt32)((UInt32)PerSectorCount))
								{
									SBBufferUtils.__Global.WriteDWordToByteArrayLE(Sector, TempBuffer, (Int32)(Int64)((Int32)((UInt32)(Prev - SectorOffset)) * 4));
								}
								else
								{
									SavedPosition = FFATStream.Position;
									FFATStream.Position = (Int64)(UInt64)(Prev * 4);
									if(FFATStream.Write(Sector) != 4)
									{
										throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (Int32)Prev);
									}
									FFATStream.Position = (Int64)SavedPosition;
								}
							}
							// Sector N occupies bytes (N+1)*size to (N+2)*size after the header
							// sector, so the stream must be at least this long; e.g. sector 3 with
							// 512-byte sectors needs 2560 bytes.
							SavedPosition = FStreamOffset + (Int64)(UInt64)(Sector + 2) * FSectorSize;
							if(SBStreams.__Global.StreamSize(FStream) < SavedPosition)
							{
								// The position is pulled back before shrinking-or-growing via
								// SetLength so it does not sit past the new end.
								if(FStream.Position > SavedPosition)
								{
									FStream.Position = (Int64)SavedPosition;
								}
								FStream.SetLength(SavedPosition);
							}
							Prev = Sector;
							// The next call resumes its scan from the FAT sector holding this
							// sector, skipping the earlier full ones.
							FFirstFreeSector = (UInt32)Sector;
							NeedWriteSector = true;
							Count--;
							if(Count <= 0)
							{
								break;
							}
						}
					}
					if(NeedWriteSector)
					{
						// Read advanced the FAT position by one sector, so stepping back one
						// sector rewrites the same FAT sector that was just scanned.
						FFATStream.Position = FFATStream.Position - (Int64)((Int32)FSectorSize);
						if(FFATStream.Write(TempBuffer, FSectorSize) != FSectorSize)
						{
							throw new EElCompoundFileWriteError(734473, "Failed to write FAT sector ({0})", (Int32)(SectorOffset / PerSectorCount));
						}
					}
				}
				SectorOffset += PerSectorCount;
			}
			// Sector still equals UInt32.MaxValue only if nothing was allocated; otherwise the
			// last sector allocated is filled with zeros in the file.
			if(Sector < UInt32.MaxValue)
			{
				SBBufferUtils.__Global.FillChar(TempBuffer, (Int32)FSectorSize, (Byte)0, 0);
				FStream.Position = FStreamOffset + (Int64)(UInt64)(Sector + 1) * FSectorSize;
				try
				{
					FStream.Write(TempBuffer, 0, (Int32)FSectorSize);
				}
				catch(Exception E)
				{
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					else
					{
						throw new EElCompoundFileWriteError(734478, "Failed to write sector ({0})", (Int32)Sector);
					}
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
		}
	}

	/// <summary>
	/// Removes the last Count sectors from Stream's chain: their FAT entries are set to free
	/// (0xFFFFFFFF) and the new last sector is marked as the chain end. Count is clamped to the
	/// chain length; e.g. with 5 sectors and Count 2, entries for indices 3 and 4 are freed and
	/// index 2 becomes the end. Freeing the whole chain leaves no end marker to write.
	/// </summary>
	protected internal void FreeSectors(TElCompoundFileVirtualStream Stream, Int32 Count)
	{
		if(FIsReadOnly)
		{
			throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
		}
		if(Stream.FSectorsCount < Count)
		{
			Count = Stream.FSectorsCount;
		}
		UInt32 Emptiness = UInt32.MaxValue;
		Int32 Index = 0;
		Int32 Last = 0;
		Last = Stream.FSectorsCount - 1;
		for(Index = Stream.FSectorsCount - Count; Index <= Last; Index++)
		{
			// Keeps FFirstFreeSector at or below every freed sector so AllocateSectors scans from
			// a FAT sector that can reuse them.
			if(FFirstFreeSector > Stream.FSectors[Index])
			{
				FFirstFreeSector = (UInt32)Stream.FSectors[Index];
			}
			// Each FAT entry is 4 bytes, so sector N's entry is at FAT offset N*4.
			FFATStream.Position = (Int64)(UInt64)(Stream.FSectors[Index] * 4);
			if(FFATStream.Write(Emptiness) != 4)
			{
				throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (Int32)Stream.FSectors[Index]);
			}
		}
		Stream.FSectorsCount = (Int32)(Stream.FSectorsCount - Count);
		if(Stream.FSectorsCount > 0)
		{
			Emptiness = 0xFFFFFFFE;
			FFATStream.Position = (Int64)(UInt64)(Stream.FSectors[Stream.FSectorsCount - 1] * 4);
			if(FFATStream.Write(Emptiness) != 4)
			{
				throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (Int32)Stream.FSectors[Stream.FSectorsCount - 1]);
			}
		}
	}

	/// <summary>
	/// Mini-sector counterpart of AllocateSectors: finds free Mini FAT entries, marks each as the
	/// chain end and links the previous one to it. The scan always starts at the first Mini FAT
	/// sector. When the scan reaches the end of the Mini FAT, a sector of free entries (0xFF bytes)
	/// is written, which grows the Mini FAT, and the same buffer is then scanned. It does not
	/// change the size of the mini stream itself.
	/// </summary>
	protected internal void AllocateMiniSectors(TElCompoundFileVirtualStream Stream, Int32 Count)
	{
        Byte[] TempBuffer = null;
        if(FIsReadOnly)
		{
			throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
		}
		try
		{
			Int64 SavedPosition = 0;
			UInt32 SectorOffset = 0;
			UInt32 MiniSector = 0;
			UInt32 Prev;
			if(Stream.FSectorsCount > 0)
			{
				Prev = Stream.FSectors[Stream.FSectorsCount - 1];
			}
			else
			{
				Prev = UInt32.MaxValue;
			}
			UInt32 PerSectorCount = (UInt32)(FSectorSize >> 2);
			SBUtils.__Global.SetLength(ref TempBuffer, FSectorSize);
			FMiniFATStream.FPosition = 0;
			SectorOffset = 0;
			while(Count > 0)
			{
				// In both branches the Mini FAT position ends one sector past the buffer's sector,
				// which the rewind before the write-back relies on.
				if(FMiniFATStream.FPosition == FMiniFATStream.Size)
				{
					SBBufferUtils.__Global.FillChar(TempBuffer, (Int32)FSectorSize, (Byte)255, 0);
					if(FMiniFATStream.Write(TempBuffer, FSectorSize) != FSectorSize)
					{
						throw new EElCompoundFileWriteError(734475, "Failed to write Mini FAT sector ({0})", (Int32)(SectorOffset / PerSectorCount));
					}
				}
				else if(FMiniFATStream.Read(TempBuffer, FSectorSize) != FSectorSize)
				{
					throw new EElCompoundFileReadError(734474, "Failed to read Mini FAT sector ({0})", (Int32)(SectorOffset / PerSectorCount));
				}
				{
					Int32 Index = 0;
					bool NeedWriteSector = false;
					for(Index = 0; Index < (TempBuffer != null ? (Int32)TempBuffer.Length : (Int32)0); Index += 4)
					{
						if(TempBuffer[Index + 0] == 255 && TempBuffer[Index + 1] == 255 && TempBuffer[Index + 2] == 255 && TempBuffer[Index + 3] == 255)
						{
							MiniSector = SectorOffset + (UInt32)(Index >> 2);
							SBBufferUtils.__Global.WriteDWordToByteArrayLE(0xFFFFFFFE, TempBuffer, Index);
							Stream.AddSector(MiniSector);
							if(Prev <= 0xFFFFFFFA)
							{
								// A previous entry in the buffered Mini FAT sector is patched in
								// the buffer so the write-back does not undo it; otherwise it is
								// written directly at Prev*4.
								if(Prev >= SectorOffset && Prev - SectorOffset < PerSectorCount)
								{
									SBBufferUtils.__Global.WriteDWordToByteArrayLE(MiniSector, TempBuffer, (Int32)(Int64)((Int32)((UInt32)(Prev - SectorOffset)) * 4));
								}
								else
								{
									SavedPosition = FMiniFATStream.Position;
									FMiniFATStream.Position = (Int64)(UInt64)(Prev * 4);
									if(FMiniFATStream.Write(MiniSector) != 4)
									{
										throw new EElCompoundFileWriteError(734477, "Failed to write Mini FAT ({0})", (Int32)Prev);
									}
									FMiniFATStream.Position = (Int64)SavedPosition;
								}
							}
							Prev = MiniSector;
							NeedWriteSector = true;
							Count--;
							if(Count <= 0)
							{
								break;
							}
						}
					}
					if(NeedWriteSector)
					{
						FMiniFATStream.Position = FMiniFATStream.Position - (Int64)((Int32)FSectorSize);
						if(FMiniFATStream.Write(TempBuffer, FSectorSize) != FSectorSize)
						{
							throw new EElCompoundFileWriteError(734475, "Failed to write Mini FAT sector ({0})", (Int32)(SectorOffset / PerSectorCount));
						}
					}
				}
				SectorOffset += PerSectorCount;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
		}
	}

	/// <summary>
	/// Mini-sector counterpart of FreeSectors: frees the last Count Mini FAT entries (clamped to
	/// the chain length) and marks the new last one as the chain end. There is no free-sector hint
	/// to lower, since AllocateMiniSectors always scans from the start.
	/// </summary>
	protected internal void FreeMiniSectors(TElCompoundFileVirtualStream Stream, Int32 Count)
	{
		if(FIsReadOnly)
		{
			throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
		}
		if(Stream.FSectorsCount < Count)
		{
			Count = Stream.FSectorsCount;
		}
		UInt32 Emptiness = UInt32.MaxValue;
		Int32 Index = 0;
		Int32 Last = 0;
		Last = Stream.FSectorsCount - 1;
		for(Index = Stream.FSectorsCount - Count; Index <= Last; Index++)
		{
			FMiniFATStream.Position = (Int64)(UInt64)(Stream.FSectors[Index] * 4);
			if(FMiniFATStream.Write(Emptiness) != 4)
			{
				throw new EElCompoundFileWriteError(734477, "Failed to write Mini FAT ({0})", (Int32)Stream.FSectors[Index]);
			}
		}
		Stream.FSectorsCount = (Int32)(Stream.FSectorsCount - Count);
		if(Stream.FSectorsCount > 0)
		{
			Emptiness = 0xFFFFFFFE;
			FMiniFATStream.Position = (Int64)(UInt64)(Stream.FSectors[Stream.FSectorsCount - 1] * 4);
			if(FMiniFATStream.Write(Emptiness) != 4)
			{
				throw new EElCompoundFileWriteError(734477, "Failed to write Mini FAT ({0})", (Int32)Stream.FSectors[Stream.FSectorsCount - 1]);
			}
		}
	}


	/// <summary>
	/// Starts with an empty stream list and a zero-length entry array; the storage stays unbound
	/// until Open or CreateNew.
	/// </summary>
	public TElCompoundFileStorage() : base()
	{
		FStreamList = new SBLists.ArrayList();
		FEntries = new TElCompoundFileCustomEntry[0];
	}

	/// <summary>
	/// Close runs first so pending changes are flushed and owned streams freed before the header
	/// and list are released.
	/// </summary>
	public override void Destroy()
	{
		TElCompoundFileStorage t = this;
		t.Close();
		FHeader.Release();
		object tempObject;
		tempObject = FStreamList;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FStreamList = (SBLists.ArrayList)tempObject;
		FEntries = null;
		base.Destroy();
	}

	/// <summary>
	/// The created file is owned by the storage and freed on Close. FileShare.Read lets other
	/// readers open it while it is being written.
	/// </summary>
	public void CreateNew(string FileName, Int32 Version)
	{
		TElCompoundFileStorage t = this;
		FileStream strm = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
		t.CreateNew(strm, Version, true);
	}

	public void CreateNew(Stream Stream, Int32 Version)
	{
		TElCompoundFileStorage t = this;
		t.CreateNew(Stream, Version, false);
	}

	/// <summary>
	/// Writes a new empty compound file at the stream's current position: a zeroed first sector, a
	/// directory holding only the root entry, and the header. Version must be 3 or 4; any other
	/// value throws after Close has already run.
	/// </summary>
	public void CreateNew(Stream Stream, Int32 Version, bool OwnStream)
	{
		TElCompoundFileStorage t = this;
		SBCompoundFileBase.TSBCompoundFileDirectoryEntry RootEntryDir;
		string RootEntryName;
        Byte[] TempBuffer = null;
        SBUtils.__Global.CheckLicenseKey();
		if(SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
		{
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		}
		// Close runs before validation, so a previously open storage is closed even if this call
		// then throws.
		t.Close();
		if(Stream == null)
		{
			throw new EElCompoundFileError(734494, "No Stream Available");
		}
		if(Version != 3 && Version != 4)
		{
			throw new EElCompoundFileStructureError(734497, "Unsupported file version");
		}
		try
		{
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			FStream = Stream;
			FStreamOffset = Stream.Position;
			FOwnStream = OwnStream;
			FIsReadOnly = false;
			FHeader = new SBCompoundFileBase.TSBCompoundFileHeader();
			FHeader.Initialize();
			SBBufferUtils.__Global.SBMove(__Global.CompoundFileSignature, 0, FHeader.Signature, 0, 8);
			FHeader.MinorVersion = 0x003E;
			FHeader.MajorVersion = (UInt16)Version;
			FHeader.ByteOrder = 0xFFFE;
			// Version 3 uses 512-byte sectors (shift 9), version 4 uses 4096-byte sectors (shift
			// 12); mini sectors are 64 bytes and data under 4096 bytes is meant for the mini
			// stream.
			if(Version == 3)
			{
				FHeader.SectorShift = 9;
			}
			else
			{
				FHeader.SectorShift = 12;
			}
			FHeader.MiniSectorShift = 6;
			FHeader.MiniStreamCutoffSize = 4096;
			FSectorSize = 1 << FHeader.SectorShift;
			FMiniSectorSize = 1 << FHeader.MiniSectorShift;
			FMiniSectorCutoffSize = FHeader.MiniStreamCutoffSize;
			SBUtils.__Global.SetLength(ref TempBuffer, FSectorSize);
			try
			{
				// Reserves the header sector in the file so sector 0 of the data starts right
				// after it; the header itself is written at the end.
				FStream.Write(TempBuffer, 0, (Int32)FSectorSize);
			}
			catch(Exception E)
			{
				if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				else
				{
					throw new EElCompoundFileWriteError(734479, "Failed to write first sector");
				}
			}
			Int32 Index = 0;
			Int32 Last = 0;
			Last = (FHeader.DIFAT != null ? (Int32)FHeader.DIFAT.Length: (Int32)0) - 1;
			// All header DIFAT slots start free (UInt32.MaxValue); AddFATSector fills them in
			// order.
			for(Index = 0; Index <= Last; Index++)
			{
				FHeader.DIFAT[Index] = UInt32.MaxValue;
			}
			// 0xFFFFFFFE is the value the rest of this file treats as a chain end, so here it
			// means the DIFAT, directory and Mini FAT chains are empty.
			FHeader.FirstDIFATSector = 0xFFFFFFFE;
			FHeader.FirstDirectorySector = 0xFFFFFFFE;
			FHeader.FirstMiniFATSector = 0xFFFFFFFE;
			FDIFSectorLast = 0xFFFFFFFE;
			FFATStream = new TElCompoundFileTableStream(this);
			FMiniFATStream = new TElCompoundFileTableStream(this);
			FDirectoryStream = new TElCompoundFileDirectoryStream(this);
			FMiniStream = new TElCompoundFileVirtualStream(this);
			RootEntryDir = new SBCompoundFileBase.TSBCompoundFileDirectoryEntry();
			RootEntryDir.Initialize();
			RootEntryName = "Root Entry";
			RootEntryName.CopyTo(0, RootEntryDir.Name, 0, RootEntryName != null ? RootEntryName.Length : 0);
			// Name length is in bytes of UTF-16 including a terminating character: "Root Entry"
			// has 10 characters, giving 22.
			RootEntryDir.NameLength = (UInt16)((RootEntryName != null ? RootEntryName.Length : 0) * 2 + 2);
			RootEntryDir.ObjectType = (Byte)5;
			RootEntryDir.ColorFlag = (Byte)1;
			RootEntryDir.LeftSiblingID = UInt32.MaxValue;
			RootEntryDir.RightSiblingID = UInt32.MaxValue;
			RootEntryDir.ChildID = UInt32.MaxValue;
			RootEntryDir.StartingSector = 0xFFFFFFFE;
			// Writing the root entry is what gives the directory stream its first sector, which is
			// why the header's sector fields are read back from the streams afterwards.
			if(FDirectoryStream.Write(RootEntryDir) != 128)
			{
				throw new EElCompoundFileWriteError(734483, "Failed to write root entry");
			}
			FRootEntry = new TElCompoundFileStorageEntry(this);
			// The root's links start at the shared sentinel node rather than null, since
			// UpdateEntryLinks reads FSID through each link.
			FRootEntry.FLeftEntry = __Global.SentinelNode;
			FRootEntry.FRightEntry = __Global.SentinelNode;
			FRootEntry.FChildEntry = __Global.SentinelNode;
			FRootEntry.Init(0, RootEntryDir);
			t.SetEntry(0, FRootEntry);
			FHeader.FATSectorsCount = (UInt32)FFATStream.FSectorsCount;
			if(FDirectoryStream.FSectorsCount > 0)
			{
				FHeader.FirstDirectorySector = FDirectoryStream.FSectors[0];
			}
			// The directory sector count is only stored in the header for version 4 files; version
			// 3 leaves it unchanged.
			if(Version > 3)
			{
				FHeader.DirectorySectorsCount = (UInt32)FDirectoryStream.FSectorsCount;
			}
			FHeader.MiniFATSectorsCount = (UInt32)FMiniFATStream.FSectorsCount;
			if(FMiniFATStream.FSectorsCount > 0)
			{
				FHeader.FirstMiniFATSector = FMiniFATStream.FSectors[0];
			}
			t.WriteHeader();
			FHeaderChanged = false;
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
		}
	}

	/// <summary>
	/// The opened file is owned by the storage; read-only mode opens it with read access only, and
	/// the storage then refuses all writes.
	/// </summary>
	public void Open(string FileName, bool ReadOnly)
	{
		TElCompoundFileStorage t = this;
		t.Close();
		FileStream strm;
		if(ReadOnly)
		{
			strm = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
		}
		else
		{
			strm = new FileStream(FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
		}
		t.Open(strm, true, ReadOnly);
	}

	public void Open(Stream Stream)
	{
		TElCompoundFileStorage t = this;
		t.Open(Stream, false, false);
	}

	public void Open(Stream Stream, bool OwnStream)
	{
		TElCompoundFileStorage t = this;
		t.Open(Stream, OwnStream, false);
	}

	/// <summary>
	/// Binds an existing compound file starting at the stream's current position. The header is
	/// read and validated, the FAT sector list is rebuilt from the header DIFAT slots and the DIFAT
	/// chain, and each count is checked against the header. The Mini FAT, directory and mini stream
	/// are then initialized, and finally the whole directory tree is loaded through ReadSiblings.
	/// Any inconsistency throws a structure or read error.
	/// </summary>
	public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
	{
		TElCompoundFileStorage t = this;
		SBCompoundFileBase.TSBCompoundFileDirectoryEntry TempRootEntryDir;
		UInt32[] FATSectors;
		Byte[] TempBuffer;
		UInt32 DIFATSectorsRead = 0;
		Int32 Index = 0;
		Int32 Last = 0;
		TempRootEntryDir = new SBCompoundFileBase.TSBCompoundFileDirectoryEntry();
		FATSectors = null;
		TempBuffer = null;
		SBUtils.__Global.CheckLicenseKey();
		if(SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
		{
			throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		}
		t.Close();
		if(Stream == null)
		{
			throw new EElCompoundFileError(734494, "No Stream Available");
		}
		try
		{
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			FStream = Stream;
			FStreamOffset = Stream.Position;
			FOwnStream = OwnStream;
			FIsReadOnly = ReadOnly;
			// The header alone is 512 bytes, so anything shorter from the current position cannot
			// be a compound file.
			if (SBStreams.__Global.StreamBytesRemaining(Stream) < 512)
			{
				throw new EElCompoundFileReadError(734495, "File too small for compound file header");
			}
			t.ReadHeader();
			if(!SBBufferUtils.__Global.CompareMem(FHeader.Signature, __Global.CompoundFileSignature) && !SBBufferUtils.__Global.CompareMem(FHeader.Signature, __Global.CompoundFileSignatureBeta))
			{
				throw new EElCompoundFileStructureError(734496, "Invalid file signature");
			}
			if(FHeader.MajorVersion != 3 && FHeader.MajorVersion != 4)
			{
				throw new EElCompoundFileStructureError(734497, "Unsupported file version");
			}
			if(FHeader.ByteOrder != 0xFFFE)
			{
				throw new EElCompoundFileStructureError(734498, "Unsupported byte order");
			}
			// Shifts below 9 (512-byte sectors) or 6 (64-byte mini sectors) are rejected; larger
			// values pass these checks.
			if(FHeader.SectorShift < 9)
			{
				throw new EElCompoundFileStructureError(734499, "Invalid sector size");
			}
			if(FHeader.MiniSectorShift < 6)
			{
				throw new EElCompoundFileStructureError(734500, "Invalid mini sector size");
			}
			FSectorSize = 1 << FHeader.SectorShift;
			FMiniSectorSize = 1 << FHeader.MiniSectorShift;
			FMiniSectorCutoffSize = FHeader.MiniStreamCutoffSize;
			FFATStream = new TElCompoundFileTableStream(this);
			{
				// Only as many header DIFAT slots as the header's FAT sector count are used, so a
				// file with 3 FAT sectors reads just slots 0 to 2.
				Last = (Int32)(SBUtils.__Global.Min((Int64)(FHeader.DIFAT != null ? (Int32)FHeader.DIFAT.Length: (Int32)0), (Int64)FHeader.FATSectorsCount) - 1);
				for(Index = 0; Index <= Last; Index++)
				{
					if(FHeader.DIFAT[Index] != UInt32.MaxValue)
					{
						FFATStream.AddSector(FHeader.DIFAT[Index]);
					}
				}
			}
			FDIFSectorLast = FHeader.FirstDIFATSector;
			if(FDIFSectorLast != 0xFFFFFFFE)
			{
				SBUtils.__Global.SetLength(ref FATSectors, (Int32)(FSectorSize >> 2));
				SBUtils.__Global.SetLength(ref TempBuffer, FSectorSize);
				// Follows the DIFAT chain: each DIFAT sector holds FAT sector numbers in all but
				// its last 4-byte slot, and that last slot names the next DIFAT sector or ends the
				// chain with 0xFFFFFFFE.
				while(true)
				{
					DIFATSectorsRead++;
					// Stops a looping or oversized chain: more DIFAT sectors than the header
					// declares, or more sector bytes than the file holds, is an error.
					if(DIFATSectorsRead > FHeader.DIFATSectorsCount || (Int64)DIFATSectorsRead * FSectorSize > SBStreams.__Global.StreamSize(FStream))
					{
						throw new EElCompoundFileStructureError(734501, "Invalid number of DIFAT sectors");
					}
					// DIFAT sectors are addressed like any other sector, at (N+1)*sector size past
					// the header.
					FStream.Position = FStreamOffset + FSectorSize * (Int64)(UInt64)(FDIFSectorLast + 1);
					if(FStream.Read(TempBuffer, 0, FSectorSize) != FSectorSize)
					{
						throw new EElCompoundFileReadError(734468, "Failed to read DIFAT sector ({0})", (Int32)(FDIFSectorLast));
					}
					SBBufferUtils.__Global.SBMove(TempBuffer, 0, FATSectors, 0, FSectorSize);
					if(FATSectors != null)
					{
						for(Index = 0; Index < FATSectors.Length - 1; Index++)
						{
							if(FATSectors[Index] != UInt32.MaxValue)
							{
								FFATStream.AddSector(FATSectors[Index]);
							}
						}
					}
					if(FATSectors[(FATSectors != null ? (Int32)FATSectors.Length: (Int32)0) - 1] == 0xFFFFFFFE)
					{
						break;
					}
					t.FDIFSectorLast = FATSectors[(FATSectors != null ? (Int32)FATSectors.Length: (Int32)0) - 1];
				}
			}
			// Also catches a chain that ended early, and a header that declares DIFAT sectors
			// while FirstDIFATSector is 0xFFFFFFFE.
			if(DIFATSectorsRead != FHeader.DIFATSectorsCount)
			{
				throw new EElCompoundFileStructureError(734501, "Invalid number of DIFAT sectors");
			}
			// The FAT stream's size comes from its sector count, and it is fully built before the
			// Mini FAT and directory streams are initialized below.
			FFATStream.FSize = (Int64)((UInt64)FFATStream.FSectorsCount * (UInt64)FSectorSize);
			if(FFATStream.FSectorsCount != (Int64)FHeader.FATSectorsCount)
			{
				throw new EElCompoundFileStructureError(734502, "Invalid number of FAT sectors");
			}
			FMiniFATStream = new TElCompoundFileTableStream(this);
			FMiniFATStream.Init(FHeader.FirstMiniFATSector);
			if(FMiniFATStream.FSectorsCount != (Int64)FHeader.MiniFATSectorsCount)
			{
				throw new EElCompoundFileStructureError(734503, "Invalid number of Mini FAT sectors");
			}
			FDirectoryStream = new TElCompoundFileDirectoryStream(this);
			FDirectoryStream.Init(FHeader.FirstDirectorySector);
			// Only version 4 headers carry a directory sector count, so version 3 files skip this
			// check.
			if(FHeader.MajorVersion > 3 && FDirectoryStream.FSectorsCount != (Int64)FHeader.DirectorySectorsCount)
			{
				throw new EElCompoundFileStructureError(734504, "Invalid number of directory entry sectors");
			}
			FDirectoryStream.Position = 0;
			TempRootEntryDir.Initialize();
			if(FDirectoryStream.Read(ref TempRootEntryDir) != 128)
			{
				throw new EElCompoundFileReadError(734482, "Failed to read root entry");
			}
			// The first directory entry must be the root (type 5); its starting sector and size
			// describe the mini stream.
			if(TempRootEntryDir.ObjectType != 5)
			{
				throw new EElCompoundFileStructureError(734505, "Invalid object type for root entry");
			}
			FRootEntry = new TElCompoundFileStorageEntry(this);
			FRootEntry.FLeftEntry = __Global.SentinelNode;
			FRootEntry.FRightEntry = __Global.SentinelNode;
			FRootEntry.FChildEntry = __Global.SentinelNode;
			FRootEntry.Init(0, TempRootEntryDir);
			t.SetEntry(0, FRootEntry);
			FMiniStream = new TElCompoundFileVirtualStream(this);
			FMiniStream.Init(TempRootEntryDir.StartingSector, TempRootEntryDir.StreamSize, false);
			if(TempRootEntryDir.LeftSiblingID != UInt32.MaxValue || TempRootEntryDir.RightSiblingID != UInt32.MaxValue)
			{
				throw new EElCompoundFileStructureError(734518, "Root entry has sibling entries");
			}
			// Directory loading starts from the root's child, with the root already registered at
			// SID 0 so a reference back to it is rejected as a duplicate.
			t.ReadSiblings(FRootEntry, TempRootEntryDir.ChildID);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref FATSectors);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
		}
	}

	/// <summary>
	/// Flushes pending changes, then breaks the links between open virtual streams and their
	/// entries before freeing both, so no entry keeps a reference to a freed stream. All table
	/// streams and state are reset, and FStream is freed only if owned. Calling it when nothing is
	/// open only resets fields, since Flush returns early without a stream.
	/// </summary>
	public void Close()
	{
		TElCompoundFileStorage t = this;
		t.Flush();
		Int32 Index = 0;
		Int32 Last = 0;
		TElCompoundFileVirtualStream VirtualStream;
		Last = FStreamList.Count - 1;
		for(Index = 0; Index <= Last; Index++)
		{
			VirtualStream = FStreamList[Index] as TElCompoundFileVirtualStream;
			if(VirtualStream.FStreamEntry != null)
			{
				VirtualStream.FStreamEntry.FStream = null;
				VirtualStream.FStreamEntry = null;
			}
			VirtualStream.FStorage = null;
			object tempObject;
			tempObject = VirtualStream;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			VirtualStream = (TElCompoundFileVirtualStream)tempObject;
		}
		FStreamList.Clear();
		Last = (FEntries != null ? (Int32)FEntries.Length: (Int32)0) - 1;
		for(Index = 0; Index <= Last; Index++)
		{
			if(FEntries[Index] != null)
			{
				FEntries[Index].Free();
				FEntries[Index] = null;
			}
		}
		object tempObject2;
		tempObject2 = FEntries;
		SBUtils.__Global.SetLength(ref tempObject2, 0);
		FEntries = (TElCompoundFileCustomEntry[])tempObject2;
		FRootEntry = null;
		FFATStream = null;
		FMiniFATStream = null;
		FMiniStream = null;
		FDirectoryStream = null;
		FDIFSectorLast = 0xFFFFFFFE;
		FFirstFreeSector = 0;
		if(FOwnStream)
		{
			object tempObject3;
			tempObject3 = FStream;
			SBUtils.__Global.FreeAndNil(ref tempObject3);
			FStream = (Stream)tempObject3;
		}
		else
		{
			FStream = null;
		}
		FStreamOffset = 0;
		FOwnStream = false;
		FIsReadOnly = false;
		FHeaderChanged = false;
	}

	/// <summary>
	/// Writes all pending changes in dependency order: open streams are flushed first so the mini
	/// stream's size and chain are final. The root entry is then synced with the mini stream,
	/// sibling and child links are copied into the directory entries, and changed entries are
	/// written. Header fields are updated from the table streams last, and the header is written
	/// only if any of them changed. Read-only or unbound storages are skipped.
	/// </summary>
	public void Flush()
	{
		TElCompoundFileStorage t = this;
		if(FStream == null || FIsReadOnly)
		{
			return;
		}
		Int32 Index = 0;
		Int32 Last = 0;
		TElCompoundFileVirtualStream VirtualStream;
		Last = FStreamList.Count - 1;
		for(Index = 0; Index <= Last; Index++)
		{
			VirtualStream = FStreamList[Index] as TElCompoundFileVirtualStream;
			VirtualStream.Flush();
		}
		// The root entry records the mini stream's first sector and size; it is updated only when
		// either differs, and an empty mini stream is recorded as 0xFFFFFFFE.
		if(FRootEntry != null && FMiniStream != null && (FMiniStream.Size != FRootEntry.FDirEntry.StreamSize || (FMiniStream.FSectorsCount > 0 && FMiniStream.FSectors[0] != FRootEntry.FDirEntry.StartingSector) || (FMiniStream.FSectorsCount <= 0 && FRootEntry.FDirEntry.StartingSector != 0xFFFFFFFE)))
		{
			if(FMiniStream.FSectorsCount > 0)
			{
				FRootEntry.FDirEntry.StartingSector = FMiniStream.FSectors[0];
			}
			else
			{
				FRootEntry.FDirEntry.StartingSector = 0xFFFFFFFE;
			}
			FRootEntry.FDirEntry.StreamSize = FMiniStream.Size;
			FRootEntry.FChanged = true;
		}
		// Links must be copied before the write loop so entries whose links changed are marked
		// FChanged and written in this pass.
		t.UpdateEntryLinks();
		Last = (FEntries != null ? (Int32)FEntries.Length: (Int32)0) - 1;
		for(Index = 0; Index <= Last; Index++)
		{
			if(FEntries[Index] != null && FEntries[Index].FChanged)
			{
				// An entry beyond the directory's end first grows the directory to its offset: SID
				// 4 needs size 512 before writing bytes 512 to 639.
				if((Int32)(FEntries[Index].FSID * 128) > FDirectoryStream.Size)
				{
					FDirectoryStream.Size = (Int32)(FEntries[Index].FSID * 128);
				}
				FDirectoryStream.Position = (Int64)(((Int32)(FEntries[Index].FSID * 128)));
				if(FDirectoryStream.Write(FEntries[Index].FDirEntry) != 128)
				{
					throw new EElCompoundFileWriteError(734481, "Failed to write directory entry ({0})", (Int32)FEntries[Index].FSID);
				}
			}
		}
		// Each header field is compared before assignment so an unchanged layout does not cause a
		// header rewrite.
		if(FHeader.FATSectorsCount != FFATStream.FSectorsCount)
		{
			FHeader.FATSectorsCount = (UInt32)FFATStream.FSectorsCount;
			FHeaderChanged = true;
		}
		if(FDirectoryStream != null && FDirectoryStream.FSectorsCount > 0 && FHeader.FirstDirectorySector != FDirectoryStream.FSectors[0])
		{
			FHeader.FirstDirectorySector = FDirectoryStream.FSectors[0];
			FHeaderChanged = true;
		}
		if(FHeader.MajorVersion > 3)
		{
			if(FDirectoryStream != null && FHeader.DirectorySectorsCount != FDirectoryStream.FSectorsCount)
			{
				FHeader.DirectorySectorsCount = (UInt32)FDirectoryStream.FSectorsCount;
				FHeaderChanged = true;
			}
		}
		if(FMiniFATStream != null && FHeader.MiniFATSectorsCount != FMiniFATStream.FSectorsCount)
		{
			FHeader.MiniFATSectorsCount = (UInt32)FMiniFATStream.FSectorsCount;
			FHeaderChanged = true;
		}
		if(FMiniFATStream != null && FMiniFATStream.FSectorsCount > 0 && FHeader.FirstMiniFATSector != FMiniFATStream.FSectors[0])
		{
			FHeader.FirstMiniFATSector = FMiniFATStream.FSectors[0];
			FHeaderChanged = true;
		}
		if(FHeaderChanged)
		{
			t.WriteHeader();
			FHeaderChanged = false;
		}
	}

	/// <summary>
	/// Returns the header's major version, 3 or 4 for any storage Open accepted.
	/// </summary>
	public Int32 FileVersion
	{
		get {
			TElCompoundFileStorage t = this;
			return t.GetFileVersion();
		}
	}

	public bool IsReadOnly
	{
		get {
			return FIsReadOnly;
		}
	}

	public Int32 SectorSize
	{
		get {
			return FSectorSize;
		}
	}

	public Int32 MiniSectorSize
	{
		get {
			return FMiniSectorSize;
		}
	}

	public UInt32 MiniSectorCutoffSize
	{
		get {
			return FMiniSectorCutoffSize;
		}
	}

	public TElCompoundFileStorageEntry RootEntry
	{
		get {
			return FRootEntry;
		}
	}

	/// <summary>
	/// Adds one FAT sector at the first sector past the end of the file and records it in the first
	/// free header DIFAT slot or in the last DIFAT sector. When no slot is free, that sector
	/// instead becomes a new DIFAT sector and the FAT sector goes one sector further. Afterwards
	/// the new FAT sector is filled with free entries and its own FAT entry is marked 0xFFFFFFFD. A
	/// new DIFAT sector's entry is marked 0xFFFFFFFC. The header is flagged for rewriting.
	/// </summary>
	internal void AddFATSector()
	{
        Byte[] TempBuffer = null;
        Byte[] TempBuffer2 = null;
        Byte[] EmptySectorImage = null;
        if(FIsReadOnly)
		{
			throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
		}
		try
		{
			UInt32 FATSector = 0;
			UInt32 OldDIFATSector = UInt32.MaxValue;
			Int32 InsertPosition = -1;
			Int32 Index = 0;
			Int32 Last = 0;
			SBUtils.__Global.SetLength(ref EmptySectorImage, FSectorSize);
			SBBufferUtils.__Global.FillChar(EmptySectorImage, (Int32)FSectorSize, (Byte)255, 0);
			// First unused sector number: with FStreamOffset 0, 512-byte sectors and a 2560-byte
			// stream, (2559)/512 = 4, and sector 4 would start at byte 2560.
			FATSector = (UInt32)((SBStreams.__Global.StreamSize(FStream) - FStreamOffset - 1) / FSectorSize);
			if(FDIFSectorLast == 0xFFFFFFFE)
			{
				Last = (FHeader.DIFAT != null ? (Int32)FHeader.DIFAT.Length: (Int32)0) - 1;
				for(Index = 0; Index <= Last; Index++)
				{
					if(FHeader.DIFAT[Index] == UInt32.MaxValue)
					{
						InsertPosition = (Int32)(Index);
						break;
					}
				}
				// All header slots are taken, so this sector becomes the first DIFAT sector; the
				// InsertPosition check below then builds it.
				if(InsertPosition < 0)
				{
					FHeader.FirstDIFATSector = FATSector;
				}
				else
				{
					FHeader.DIFAT[InsertPosition] = FATSector;
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref TempBuffer2, FSectorSize);
				FStream.Position = FStreamOffset + (Int64)(UInt64)(FDIFSectorLast + 1) * FSectorSize;
				if(FStream.Read(TempBuffer2, 0, FSectorSize) != FSectorSize)
				{
					throw new EElCompoundFileReadError(734468, "Failed to read DIFAT sector ({0})", (Int32)FDIFSectorLast);
				}
				// The loop stops before the last 4-byte slot because that slot holds the link to
				// the next DIFAT sector, not a FAT sector number.
				for(Index = 0; Index < (TempBuffer2 != null ? (Int32)TempBuffer2.Length: (Int32)0) - 4; Index += 4)
				{
					if(TempBuffer2[Index + 0] == 255 && TempBuffer2[Index + 1] == 255 && TempBuffer2[Index + 2] == 255 && TempBuffer2[Index + 3] == 255)
					{
						InsertPosition = (Int32)(Index);
						break;
					}
				}
				if(InsertPosition < 0)
				{
					// No free slot: the new sector number goes into the link slot, chaining a new
					// DIFAT sector after this one.
					SBBufferUtils.__Global.WriteDWordToByteArrayLE(FATSector, TempBuffer2, (Int32)FSectorSize - 4);
				}
				else
				{
					SBBufferUtils.__Global.WriteDWordToByteArrayLE(FATSector, TempBuffer2, (Int32)(Int64)(InsertPosition));
				}
				FStream.Position = FStreamOffset + (Int64)(UInt64)(FDIFSectorLast + 1) * FSectorSize;
				try
				{
					FStream.Write(TempBuffer2, 0, (Int32)FSectorSize);
				}
				catch(Exception E)
				{
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					else
					{
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (Int32)FDIFSectorLast);
					}
				}
			}
			// A new DIFAT sector is written as all free entries with its link slot set to the
			// chain end, becoming FDIFSectorLast.
			if(InsertPosition < 0)
			{
				FHeader.DIFATSectorsCount++;
				FDIFSectorLast = FATSector;
				// Allocate new DIFAT sector
				FStream.Position = FStreamOffset + (Int64)(UInt64)(FATSector + 1) * FSectorSize;
				try
				{
					FStream.Write(EmptySectorImage, 0, (Int32)FSectorSize);
				}
				catch(Exception E)
				{
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					else
					{
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (Int32)FATSector);
					}
				}
				FStream.Position = FStreamOffset + (Int64)(UInt64)(FATSector + 2) * FSectorSize - 4;
				OldDIFATSector = 0xFFFFFFFE;
				try
				{
					SBUtils.__Global.SetLength(ref TempBuffer, 4);
					SBBufferUtils.__Global.WriteDWordToByteArrayLE(OldDIFATSector, TempBuffer, 0);
					FStream.Write(TempBuffer, 0, 4);
				}
				catch(Exception E)
				{
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					else
					{
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (Int32)FATSector);
					}
				}
				// The file has grown by the DIFAT sector, so the end-of-file sector is recomputed
				// and that next sector becomes the FAT sector, stored in the new DIFAT sector's
				// first slot.
				OldDIFATSector = FATSector;
				FATSector = (UInt32)((SBStreams.__Global.StreamSize(FStream) - FStreamOffset - 1) / FSectorSize);
				FStream.Position = FStreamOffset + (Int64)(UInt64)(OldDIFATSector + 1) * FSectorSize;
				try
				{
					SBUtils.__Global.SetLength(ref TempBuffer, 4);
					SBBufferUtils.__Global.WriteDWordToByteArrayLE(FATSector, TempBuffer, 0);
					FStream.Write(TempBuffer, 0, 4);
				}
				catch(Exception E)
				{
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					else
					{
						throw new EElCompoundFileWriteError(734469, "Failed to write DIFAT sector ({0})", (Int32)OldDIFATSector);
					}
				}
			}
			FHeaderChanged = true;
			FHeader.FATSectorsCount++;
			// The FAT stream is extended with the new sector and sized before writing, so the
			// free-entry image lands in the new sector and the entries below are addressable.
			FFATStream.Position = FFATStream.Size;
			FFATStream.AddSector(FATSector);
			FFATStream.FSize = (Int64)((UInt64)FFATStream.FSectorsCount * (UInt64)FSectorSize);
			if(FFATStream.Write(EmptySectorImage, FSectorSize) != FSectorSize)
			{
				throw new EElCompoundFileWriteError(734471, "Failed to write FAT sector ({0})", (Int32)FATSector);
			}
			FFATStream.Position = (Int64)(UInt64)(4 * FATSector);
			// FATSector is reused to hold the marker value written into the new FAT sector's own
			// entry.
			FATSector = 0xFFFFFFFD;
			if(FFATStream.Write(FATSector) != 4)
			{
				throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (Int32)FATSector);
			}
			// OldDIFATSector differs from UInt32.MaxValue only when a DIFAT sector was created in
			// this call.
			if(OldDIFATSector != UInt32.MaxValue)
			{
				FFATStream.Position = (Int64)(UInt64)(4 * OldDIFATSector);
				FATSector = 0xFFFFFFFC;
				if(FFATStream.Write(FATSector) != 4)
				{
					throw new EElCompoundFileWriteError(734473, "Failed to write FAT ({0})", (Int32)OldDIFATSector);
				}
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
			SBUtils.__Global.ReleaseArray(ref TempBuffer2);
			SBUtils.__Global.ReleaseArray(ref EmptySectorImage);
		}
	}

	/// <summary>
	/// Reads the 512-byte header at FStreamOffset and parses it into FHeader; a short read throws.
	/// Open checks for enough remaining bytes before calling it.
	/// </summary>
	internal void ReadHeader()
    {
        Byte[] TempBuffer = null;
        try
        {
		FStream.Position = FStreamOffset;
        SBUtils.__Global.SetLength(ref TempBuffer,512);

		if(FStream.Read(TempBuffer, 0, (TempBuffer != null ? (Int32)TempBuffer.Length: (Int32)0)) != (TempBuffer != null ? (Int32)TempBuffer.Length: (Int32)0))
		{
			throw new EElCompoundFileReadError(734484, "Failed to read header");
		}
		SBCompoundFileBase.__Global.GetCompoundFileHeaderFromByteArray(TempBuffer, 0, ref FHeader);
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref TempBuffer);
        }
	}

	/// <summary>
	/// Copies each entry's in-memory color and its left, right and child link targets (as SIDs)
	/// into the directory entry data, marking entries whose links changed. A color change on the
	/// root (SID 0) updates the data without marking it changed; Flush marks the root separately
	/// when the mini stream moves.
	/// </summary>
	internal void UpdateEntryLinks()
	{
		Int32 Index = 0;
		Int32 Last = 0;
		Last = (FEntries != null ? (Int32)FEntries.Length: (Int32)0) - 1;
		for(Index = 0; Index <= Last; Index++)
		{
			if(FEntries[Index] != null)
			{
				TElCompoundFileCustomEntry Entry = FEntries[Index];
				if((Int32)Entry.FColor != Entry.FDirEntry.ColorFlag)
				{
					Entry.FDirEntry.ColorFlag = (Byte)Entry.FColor;
					if(Entry.FSID != 0)
					{
						Entry.FChanged = true;
					}
				}
				if(Entry.FDirEntry.LeftSiblingID != Entry.FLeftEntry.FSID)
				{
					Entry.FDirEntry.LeftSiblingID = Entry.FLeftEntry.FSID;
					Entry.FChanged = true;
				}
				if(Entry.FDirEntry.RightSiblingID != Entry.FRightEntry.FSID)
				{
					Entry.FDirEntry.RightSiblingID = Entry.FRightEntry.FSID;
					Entry.FChanged = true;
				}
				if(Entry.FDirEntry.ChildID != Entry.FChildEntry.FSID)
				{
					Entry.FDirEntry.ChildID = Entry.FChildEntry.FSID;
					Entry.FChanged = true;
				}
			}
		}
	}
}
}
