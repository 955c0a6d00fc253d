/*
 * Models one directory entry of a compound file: its name, SID, the raw directory record it is
 * read from and written back to, and links to parent, left, right and child entries plus a color
 * byte. The constructor sets empty defaults, and Init then loads the SID and record, decoding the
 * name from the record's UTF-16 buffer. SetName rewrites that buffer and its byte length, marks
 * the entry changed, and removes and re-adds the entry in its parent storage entry. Destroy
 * releases the record and drops every link.
 */
using System;
using SBBaseClasses;
using SBCompoundFileBase;
using SBCompoundFile;
using SBUtils;

namespace SBCompoundFile
{
	public class TElCompoundFileCustomEntry : TSBDisposableBase
	{
		internal string FName;
		protected internal TElCompoundFileStorage FStorage;
		protected internal uint FSID;
		protected internal TSBCompoundFileDirectoryEntry FDirEntry;
		protected internal TElCompoundFileStorageEntry FParentStorageEntry;
		protected internal TElCompoundFileCustomEntry FParentEntry;
		protected internal TElCompoundFileCustomEntry FLeftEntry;
		protected internal TElCompoundFileCustomEntry FRightEntry;
		protected internal TElCompoundFileCustomEntry FChildEntry;
		protected internal byte FColor;
		protected internal bool FChanged;


		/// <summary>
		/// Checks run in order: an invalid name throws even if unchanged, an identical name returns
		/// quietly, then the root entry (SID 0) and read-only storage are refused.
		/// </summary>
		internal void SetName(string Value)
		{
			if (!__Global.IsValidDirectoryEntryName(Value))
			{
				throw new EElCompoundFileError(734514, "Invalid directory entry name");
			}
			if (Value == FName)
			{
				return;
			}
			if (FSID == 0)
			{
				throw new EElCompoundFileError(734519, "Cannot change name for root entry");
			}
			if (FStorage.IsReadOnly)
			{
				throw new EElCompoundFileError(734465, "Cannot write data (storage is read-only)");
			}
			FName = Value;
			Value.CopyTo(0, FDirEntry.Name, 0, (FName != null) ? (FName.Length) : 0);
			Array.Clear(FDirEntry.Name, (FName != null) ? (FName.Length) : 0, ((FDirEntry.Name != null) ? (FDirEntry.Name.Length) : 0) - ((FName != null) ? (FName.Length) : 0));
			// The length is in bytes and counts the two-byte terminator, so a 4-character name
			// gives 4 * 2 + 2 = 10.
			FDirEntry.NameLength = (ushort) (((FName != null) ? (FName.Length) : 0) * 2 + 2);
			FChanged = true;
			if (FParentStorageEntry != null)
			{
				// Deleting and re-adding lets the parent place the entry again under its new name.
				FParentStorageEntry.DeleteChild(this, false);
				FParentStorageEntry.AddChild(this);
			}
		}


		public string Name { get { return FName; } set { SetName(value); } }


		public TElCompoundFileStorageEntry Parent { get { return FParentStorageEntry; } }


		public TElCompoundFileStorage Storage { get { return FStorage; } }


		protected internal TElCompoundFileCustomEntry(TElCompoundFileStorage Storage)
		{
			FStorage = Storage;
			FDirEntry.Initialize();
			FParentStorageEntry = null;
			FParentEntry = null;
			FLeftEntry = null;
			FRightEntry = null;
			FChildEntry = null;
			FColor = 1;
			FChanged = false;
			SBUtils.__Global.SetLength(ref FName, 0);
		}


		protected internal void Init(uint ASID, TSBCompoundFileDirectoryEntry DirEntry)
		{
			FSID = ASID;
			FDirEntry = DirEntry;
			// NameLength must be even and between 2 and 64 bytes.
			if (DirEntry.NameLength > 64 || DirEntry.NameLength < 2 || ((DirEntry.NameLength & 1) != 0))
			{
				throw new EElCompoundFileStructureError(734514, "Invalid directory entry name");
			}
			int wcLen = DirEntry.NameLength;
			if (wcLen < 4)
			{
				if (DirEntry.Name[0] == 0)
				{
					throw new EElCompoundFileStructureError(734514, "Invalid directory entry name");
				}
				wcLen += 2;
			}
			// For NameLength 10, (10 - 1) >> 1 = 4 characters, dropping the terminator; a length
			// of 2 was raised to 4 above, so a nonzero first character still yields one character.
			FName = new string(DirEntry.Name, 0, (wcLen - 1) >> 1);
			if (FStorage.FileVersion == 3)
			{
				// Version 3 files keep only the low 32 bits of the stream size.
				FDirEntry.StreamSize = FDirEntry.StreamSize & 0xFFFFFFFFL;
			}
			FChildEntry = __Global.SentinelNode;
		}


		public override void Destroy()
		{
			FDirEntry.Release();
			SBUtils.__Global.ReleaseString(ref FName);
			FStorage = null;
			FParentStorageEntry = null;
			FParentEntry = null;
			FLeftEntry = null;
			FRightEntry = null;
			FChildEntry = null;
			base.Destroy();
		}
	}
}
