using System;
using System.Collections.Generic;
using SBCompoundFileBase;

namespace SBCompoundFile
{
	/// <summary>
	/// A storage (directory) entry of a compound file (absent from the first commit, written from its callers).
	/// Its children are kept in directory order; after each change they are relinked as a balanced red-black
	/// tree under FChildEntry (nodes on an incomplete last level red, the others black).
	/// </summary>
	public class TElCompoundFileStorageEntry : TElCompoundFileCustomEntry
	{
		protected internal List<TElCompoundFileCustomEntry> FChildren = new List<TElCompoundFileCustomEntry>();

		public TElCompoundFileStorageEntry(TElCompoundFileStorage Storage) : base(Storage)
		{
		}

		public Guid CLSID { get { return FDirEntry.CLSID; } }

		public int Count { get { return FChildren.Count; } }

		protected internal void AddChild(TElCompoundFileCustomEntry Entry)
		{
			int Index = 0;
			while (Index < FChildren.Count && __Global.CompareDirectoryEntryNames(FChildren[Index].FName, Entry.FName) < 0)
				Index++;
			if (Index < FChildren.Count && __Global.CompareDirectoryEntryNames(FChildren[Index].FName, Entry.FName) == 0)
				throw new EElCompoundFileStructureError(734515, "Directory entry already exists ({0})", Entry.FName);
			FChildren.Insert(Index, Entry);
			Entry.FParentStorageEntry = this;
			Relink();
		}

		protected internal void DeleteChild(TElCompoundFileCustomEntry Entry, bool FreeEntry)
		{
			FChildren.Remove(Entry);
			Entry.FParentStorageEntry = null;
			Entry.FParentEntry = null;
			Relink();
			if (FreeEntry)
				Entry.Free();
		}

		void Relink()
		{
			int Depth = 0;
			while ((2 << Depth) - 1 < FChildren.Count)
				Depth++;
			bool LastLevelFull = (2 << Depth) - 1 == FChildren.Count;
			FChildEntry = Build(0, FChildren.Count - 1, 0, Depth, LastLevelFull, null);
			FChanged = true;
		}

		TElCompoundFileCustomEntry Build(int Lo, int Hi, int Level, int Depth, bool LastLevelFull, TElCompoundFileCustomEntry Parent)
		{
			if (Lo > Hi)
				return __Global.SentinelNode;
			int Mid = (Lo + Hi + 1) / 2;
			TElCompoundFileCustomEntry Node = FChildren[Mid];
			Node.FParentEntry = Parent;
			Node.FLeftEntry = Build(Lo, Mid - 1, Level + 1, Depth, LastLevelFull, Node);
			Node.FRightEntry = Build(Mid + 1, Hi, Level + 1, Depth, LastLevelFull, Node);
			Node.FColor = (byte)((Level == Depth && !LastLevelFull) ? 0 : 1);
			Node.FChanged = true;
			return Node;
		}

		TElCompoundFileCustomEntry Find(string Name)
		{
			foreach (TElCompoundFileCustomEntry Entry in FChildren)
				if (__Global.CompareDirectoryEntryNames(Entry.FName, Name) == 0)
					return Entry;
			return null;
		}

		public TElCompoundFileStreamEntry GetStream(string Name)
		{
			return Find(Name) as TElCompoundFileStreamEntry;
		}

		public TElCompoundFileStorageEntry GetSubStorage(string Name)
		{
			return Find(Name) as TElCompoundFileStorageEntry;
		}

		public bool StreamExists(string Name)
		{
			return GetStream(Name) != null;
		}

		public bool SubStorageExists(string Name)
		{
			return GetSubStorage(Name) != null;
		}

		public TElCompoundFileCustomEntry GetFirstChild()
		{
			return FChildren.Count > 0 ? FChildren[0] : null;
		}

		public TElCompoundFileCustomEntry GetNextEntry(TElCompoundFileCustomEntry Entry)
		{
			// The next sibling in the entry's own storage: callers walk a sub-storage through the root entry.
			List<TElCompoundFileCustomEntry> Siblings = Entry.FParentStorageEntry != null ? Entry.FParentStorageEntry.FChildren : FChildren;
			int Index = Siblings.IndexOf(Entry);
			return (Index >= 0 && Index + 1 < Siblings.Count) ? Siblings[Index + 1] : null;
		}

		TSBCompoundFileDirectoryEntry NewDirEntry(string Name, byte ObjectType)
		{
			if (!__Global.IsValidDirectoryEntryName(Name))
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			TSBCompoundFileDirectoryEntry DirEntry = new TSBCompoundFileDirectoryEntry();
			DirEntry.Initialize();
			Name.CopyTo(0, DirEntry.Name, 0, Name.Length);
			DirEntry.NameLength = (ushort)(Name.Length * 2 + 2);
			DirEntry.ObjectType = ObjectType;
			DirEntry.ColorFlag = 1;
			DirEntry.LeftSiblingID = UInt32.MaxValue;
			DirEntry.RightSiblingID = UInt32.MaxValue;
			DirEntry.ChildID = UInt32.MaxValue;
			DirEntry.StartingSector = ObjectType == 2 ? 0xFFFFFFFE : 0;
			return DirEntry;
		}

		void AddNew(TElCompoundFileCustomEntry Entry, TSBCompoundFileDirectoryEntry DirEntry)
		{
			uint SID = FStorage.GetNewSID();
			Entry.Init(SID, DirEntry);
			Entry.FLeftEntry = __Global.SentinelNode;
			Entry.FRightEntry = __Global.SentinelNode;
			AddChild(Entry);
			FStorage.SetEntry(SID, Entry);
			Entry.FChanged = true;
		}

		public TElCompoundFileStreamEntry CreateStream(string Name)
		{
			TElCompoundFileStreamEntry Result = new TElCompoundFileStreamEntry(FStorage);
			AddNew(Result, NewDirEntry(Name, 2));
			return Result;
		}

		public TElCompoundFileStorageEntry CreateSubStorage(string Name)
		{
			TElCompoundFileStorageEntry Result = new TElCompoundFileStorageEntry(FStorage);
			AddNew(Result, NewDirEntry(Name, 1));
			return Result;
		}

		/// <summary>Frees the stream's sectors, clears its directory record and drops the entry.</summary>
		public void DeleteStream(string Name)
		{
			TElCompoundFileStreamEntry Entry = GetStream(Name);
			if (Entry == null)
				throw new EElCompoundFileError(734516, "Stream not found ({0})", Name);
			if (FStorage.IsReadOnly)
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			TElCompoundFileVirtualStream Stream = Entry.GetVirtualStream();
			Stream.SetLength(0);
			Stream.Flush();
			Stream.Close(false);
			uint SID = Entry.FSID;
			DeleteChild(Entry, true);
			FStorage.FEntries[SID] = null;
			TSBCompoundFileDirectoryEntry Empty = new TSBCompoundFileDirectoryEntry();
			Empty.Initialize();
			Empty.LeftSiblingID = UInt32.MaxValue;
			Empty.RightSiblingID = UInt32.MaxValue;
			Empty.ChildID = UInt32.MaxValue;
			FStorage.FDirectoryStream.Position = (long)SID * 128;
			if (FStorage.FDirectoryStream.Write(Empty) != 128)
				throw new EElCompoundFileWriteError(734481, "Failed to write directory entry ({0})", (int)SID);
		}
	}

	public partial class TElCompoundFileStorage
	{
		protected internal void SetEntry(uint SID, TElCompoundFileCustomEntry Entry)
		{
			if (SID >= FEntries.Length)
				Array.Resize(ref FEntries, (int)SID + 1);
			FEntries[SID] = Entry;
		}
	}

	public partial class TElCompoundFileVirtualStream
	{
		protected internal void AddSector(uint Sector)
		{
			if (FSectorsCount >= FSectors.Length)
				Array.Resize(ref FSectors, FSectorsCount < 16 ? 16 : FSectorsCount * 2);
			FSectors[FSectorsCount++] = Sector;
		}

		/// <summary>Reads one little-endian 4-byte table value (a FAT/Mini FAT link).</summary>
		public int Read(ref uint Value)
		{
			byte[] Buf = new byte[4];
			int Result = Read(Buf, 0, 4);
			if (Result == 4)
				Value = (uint)(Buf[0] | (Buf[1] << 8) | (Buf[2] << 16) | (Buf[3] << 24));
			return Result;
		}
	}
}
